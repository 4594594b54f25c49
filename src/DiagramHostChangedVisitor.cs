/*
 * Calls DiagramHostChanged on each visited object and always descends into children.
 */
namespace IxdaLio.DrariRix
{
	public class DiagramHostChangedVisitor : BaseVisitor
	{
		public override bool VisitObject(BaseObject baseObject)
		{
			baseObject.DiagramHostChanged();
			return true;
		}
	}
}
