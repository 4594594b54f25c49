/*
 * Marks a property with a true or false recordable flag that is fixed by the constructor and read
 * back through Recordable; only properties may carry it.
 */
namespace IxdaLio.DrariRix
{
	using System;
	using System.ComponentModel;

	[Description("Recordable Attribute class.")]	
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class RecordableAttribute : Attribute
	{
		[Description("The recordable flag.")]
		private bool recordable;

		[Description("Constructor.")]
		public RecordableAttribute(bool recordable)
		{
			this.recordable = recordable;
		}

		[Description("The recordable flag for this attribute.")]
		public bool Recordable
		{
			get { return this.recordable; }
		}
	}
}
