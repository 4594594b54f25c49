/*
 * Removes each visited object from its diagram and keeps descending into children.
 */
namespace IxdaLio.DrariRix
{
	public class RemoveFromDiagramVisitor : BaseVisitor
	{
		public override bool VisitObject(BaseObject baseObject)
		{
			baseObject.RemoveFromDiagram();
			return true;
		}
	}
}
