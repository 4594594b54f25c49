/*
 * Supplies the circular-arc form of the add-element dialog. GetPrimaryProperties derives three
 * named Point2D values, a start, an end and a control point, from the rectangle returned by
 * GenerateBoundingRectangle. SetPrimaryProperties reads the same three keys back and builds an
 * ElementCircularArc from them. The key strings and the Point2D type must therefore match exactly
 * between the two methods.
 */
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
    internal class AddElementCircularArcDialog : AddPrimitiveElementDialog
    {
        public AddElementCircularArcDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties (new string[] {"StartPoint", "EndPoint", "ControlPoint"});
            Rectangle2D boundingRect = this.GenerateBoundingRectangle ();
            prims ["StartPoint", typeof (Point2D)] = new Point2D (boundingRect.Left, boundingRect.Top);
            prims ["EndPoint", typeof (Point2D)] = new Point2D (boundingRect.Right, boundingRect.Bottom);
            // The control point lies a quarter of the width right of Left and a quarter of the
            // height short of Bottom. For example, Left 0, Width 100, Bottom 80 and Height 80 give
            // (25, 60), which keeps it off the start-to-end diagonal.
            prims ["ControlPoint", typeof (Point2D)] = new Point2D (boundingRect.Left + (boundingRect.Width / 4.0), boundingRect.Bottom - (boundingRect.Height / 4.0));

            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            // Each value is cast straight to Point2D, so a value stored under one of these keys
            // with a different type would make the cast throw instead of yielding a point.
            ElementCircularArc res = new ElementCircularArc ((Point2D) primaryProperties ["StartPoint", typeof (Point2D)], (Point2D) primaryProperties ["EndPoint", typeof (Point2D)], (Point2D) primaryProperties ["ControlPoint", typeof (Point2D)]);
            return res;
        }
    }
}
