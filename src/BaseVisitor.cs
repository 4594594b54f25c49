/*
 * Drives a walk over an object graph: VisitGraph calls VisitObject on the root and only when it
 * returns true asks the root to visit its children with this same visitor, then calls LeaveObject.
 */
using System.ComponentModel;

namespace IxdaLio.DrariRix
{
	public abstract class BaseVisitor
	{
		#region Constructor
		protected BaseVisitor()
		{
		}
		#endregion


		[Description("Leaves the last visited object.")]
		public virtual void LeaveObject()
		{
		}

		public void VisitGraph(BaseObject root)
		{
			if (VisitObject(root) == true)
			{
				root.VisitChildObjects(this);
				LeaveObject();
			}
		}

		public abstract bool VisitObject( BaseObject baseObject );
	}
}
