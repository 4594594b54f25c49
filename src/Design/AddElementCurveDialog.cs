/*
 * Supplies the curve form of the add-element dialog, following the same pattern as the
 * circular-arc dialog. GetPrimaryProperties seeds StartPoint, EndPoint and ControlPoint from the
 * generated bounding rectangle. SetPrimaryProperties casts those three Point2D values back and
 * passes them to ElementCurve. The keys and types in the two methods must match.
 */
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
    internal class AddElementCurveDialog : AddPrimitiveElementDialog
    {
        public AddElementCurveDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties (new string[] {"StartPoint", "EndPoint", "ControlPoint"});
            Rectangle2D boundingRect = this.GenerateBoundingRectangle ();
            prims ["StartPoint", typeof (Point2D)] = new Point2D (boundingRect.Left, boundingRect.Top);
            prims ["EndPoint", typeof (Point2D)] = new Point2D (boundingRect.Right, boundingRect.Bottom);
            // With Left 10, Width 40, Bottom 50 and Height 20, the control point is (10 + 10, 50 -
            // 5) = (20, 45).
            prims ["ControlPoint", typeof (Point2D)] = new Point2D (boundingRect.Left + (boundingRect.Width / 4.0), boundingRect.Bottom - (boundingRect.Height / 4.0));

            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            ElementCurve res = new ElementCurve ((Point2D) primaryProperties ["StartPoint", typeof (Point2D)], (Point2D) primaryProperties ["EndPoint", typeof (Point2D)], (Point2D) primaryProperties ["ControlPoint", typeof (Point2D)]);
            return res;
        }
    }
}
