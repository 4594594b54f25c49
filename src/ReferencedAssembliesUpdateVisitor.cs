/*
 * Walks an object graph without acting on any object: VisitObject always returns true, so descent
 * never stops, and the constructor keeps the given flag in a field.
 */
using System.ComponentModel;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix
{
	public class ReferencedAssembliesUpdateVisitor : BaseVisitor
	{
		[Description("The locations changed flag for the visitor.")]
		private bool locationsChanged;

		public ReferencedAssembliesUpdateVisitor(bool locationsChanged)
		{
			this.locationsChanged = locationsChanged;
		}

		public override bool VisitObject(BaseObject baseObject)
		{
			return true;
		}
	}
}
