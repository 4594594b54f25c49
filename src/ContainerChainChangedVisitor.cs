/*
 * Tells each visited Element its container chain changed; every object's children are still
 * visited.
 */
namespace IxdaLio.DrariRix
{
	public class ContainerChainChangedVisitor : BaseVisitor
	{
		public override bool VisitObject(BaseObject baseObject)
		{
			if (baseObject is Element)
			{
				(baseObject as Element).ContainerChainChanged();
			}

			return true;
		}
	}
}
