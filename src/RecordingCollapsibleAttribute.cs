/*
 * Marks a property with a true or false collapsible flag for recording that is fixed by the
 * constructor and read back through Collapsible; only properties may carry it.
 */
namespace IxdaLio.DrariRix
{
	using System;
	using System.ComponentModel;

	[Description("Recording Collapsible Attribute class.")]	
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class RecordingCollapsibleAttribute : Attribute
	{
		[Description("The collapsible flag.")]
		private bool collapsible;

		[Description("Constructor.")]
		public RecordingCollapsibleAttribute(bool collapsible)
		{
			this.collapsible = collapsible;
		}

		[Description("The collapsible flag for this attribute.")]
		public bool Collapsible
		{
			get { return this.collapsible; }
		}
	}
}
