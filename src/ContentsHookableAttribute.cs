using System;
using System.ComponentModel;
using System.Security.Permissions;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// <para>
	/// Contents Hookable Attribute class.
	/// </para>
	/// </summary>
	/// <remarks>
	/// <para>
	/// This attribute can only be used for class types.
	/// </para>
	/// <para>
	/// If this attribute is applied, then the same <see cref="HookableAttribute"/> is also applied to all the
	/// properties of the type for which this attribute is specified.
	/// </para>
	/// </remarks>
	[Description("Contents Hookable Attribute class.")]
	// Attributes
	[AttributeUsage(AttributeTargets.Class)]
	// Public
	public sealed class ContentsHookableAttribute : Attribute
	{
		#region fields
		/// <summary>
		/// This value is read back through Hookable. The attribute holds nothing else.
		/// </summary>
		[Description("The hookable flag.")]
		// Private
		private bool hookable;
		#endregion
		#region constructors and destructor
		[Description("Constructor.")]
		// Public
		public ContentsHookableAttribute(bool hookable)
		{
			// The flag is fixed at construction, because the property has no setter.
			this.hookable = hookable;
		}
		#endregion
		#region public properties
		[Description("The hookable flag for this attribute.")]
		public bool Hookable { get {return hookable;} }
		#endregion
	}
}
