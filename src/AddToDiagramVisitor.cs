/*
 * Adds each visited object to its root Document and keeps descending into children.
 */
namespace IxdaLio.DrariRix
{
	public class AddToDiagramVisitor : BaseVisitor
	{
		public override bool VisitObject(BaseObject baseObject)
		{
			Document doc = baseObject.Root as Document;
			baseObject.AddToDiagram(doc);
			return true;
		}
	}
}
