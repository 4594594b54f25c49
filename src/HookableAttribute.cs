using System;
using System.ComponentModel;

namespace IxdaLio.DrariRix {

	/// <summary>
	/// Hookable Attribute class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	[Description("Hookable Attribute class.")]
    public sealed class HookableAttribute: Attribute {
		/// <summary>
		/// The hookable flag.
		/// </summary>
		[Description("The hookable flag.")]
		private bool hookable;

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public HookableAttribute(bool hookable) {
			this.hookable = hookable;
		}

		/// <summary>
		/// The hookable flag for this attribute.
		/// </summary>
		[Description("The hookable flag for this attribute.")]
		public bool Hookable {
			get {return this.hookable;}
		}
	}
}
