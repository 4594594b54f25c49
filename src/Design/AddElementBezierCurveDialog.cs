/*
 * Offers a Bezier curve element's two end points and two control points as named values, and
 * builds an ElementBezierCurve from the edited values. GetPrimaryProperties places all four points
 * on the edges of the base dialog's generated bounds. SetPrimaryProperties reads them back under
 * the same names and type.
 */
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Dialog that offers the end points and two control points for a Bezier curve element.
    /// </summary>
    internal class AddElementBezierCurveDialog : AddPrimitiveElementDialog
    {
        public AddElementBezierCurveDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties (new string[] {"StartPoint", "EndPoint", "ControlPoint1", "ControlPoint2"});
            Rectangle2D boundingRect = this.GenerateBoundingRectangle ();
            // Both end points lie on the bottom edge, at its left and right corners.
            prims ["StartPoint", typeof (Point2D)] = new Point2D (boundingRect.Left, boundingRect.Bottom);
            prims ["EndPoint", typeof (Point2D)] = new Point2D (boundingRect.Right, boundingRect.Bottom);
            // The control points sit on the top edge, a quarter in from each side, giving an arch.
            prims ["ControlPoint1", typeof (Point2D)] = new Point2D (boundingRect.Left + (boundingRect.Width / 4.0), boundingRect.Top);
            // For a rectangle from x 0 to x 80 (Width 80), the control points land at x 20 and x
            // 60.
            prims ["ControlPoint2", typeof (Point2D)] = new Point2D (boundingRect.Right - (boundingRect.Width / 4.0), boundingRect.Top);
            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            // The arguments follow the constructor order: start, end, control point 1, control
            // point 2.
            return new ElementBezierCurve ((Point2D) primaryProperties ["StartPoint", typeof (Point2D)], (Point2D) primaryProperties ["EndPoint", typeof (Point2D)], (Point2D) primaryProperties ["ControlPoint1", typeof (Point2D)], (Point2D) primaryProperties ["ControlPoint2", typeof (Point2D)]);
        }
    }
}
