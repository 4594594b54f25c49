/*
 * Offers a line connector's start and end points as named values and turns the edited values back
 * into a connector. GetPrimaryProperties seeds both points from the bounding rectangle the base
 * dialog generates. SetPrimaryProperties reads them back under the same names and types to build
 * the ConnectorLine.
 */
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Dialog that offers the start and end points of a line connector.
    /// </summary>
    internal class AddConnectorLineDialog : AddPrimitiveElementDialog
    {
        public AddConnectorLineDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            // The names given here are the keys SetPrimaryProperties reads. Renaming a key on only
            // one side breaks the lookup.
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties (new string[] {"StartPoint", "EndPoint"});
            Rectangle2D boundingRect = this.GenerateBoundingRectangle ();
            // The connector runs diagonally across the generated bounds.
            prims ["StartPoint", typeof (Point2D)] = new Point2D (boundingRect.Left, boundingRect.Top);
            prims ["EndPoint", typeof (Point2D)] = new Point2D (boundingRect.Right, boundingRect.Bottom);
            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            return new ConnectorLine ((Point2D) primaryProperties ["StartPoint", typeof (Point2D)], (Point2D) primaryProperties ["EndPoint", typeof (Point2D)]);
        }
    }
}
