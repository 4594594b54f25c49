/*
 * Supplies the closed cardinal curve form of the add-element dialog. GetPrimaryProperties builds a
 * three-point ClosedCardinalCurve from the generated bounding rectangle and stores the whole curve
 * under a single key. SetPrimaryProperties reads that key back and places the curve into a new
 * ElementClosedCardinalCurve. The key name and the ClosedCardinalCurve type link the two methods
 * and must stay identical in both.
 */
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
    internal class AddElementClosedCardinalCurveDialog : AddPrimitiveElementDialog
    {
        public AddElementClosedCardinalCurveDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties();
            Rectangle2D boundingRect = this.GenerateBoundingRectangle ();
            // The seed points are the top-left corner, a point a quarter in from Left and a
            // quarter of the height short of Bottom, and the bottom-right corner. This is the same
            // layout the polygon dialog uses.
            ClosedCardinalCurve curve = new ClosedCardinalCurve ();
            curve.Add (new Point2D (boundingRect.Left, boundingRect.Top));
            curve.Add (new Point2D (boundingRect.Left + (boundingRect.Width / 4.0), boundingRect.Bottom - (boundingRect.Height / 4.0)));
            curve.Add (new Point2D (boundingRect.Right, boundingRect.Bottom));
            prims ["ClosedCardinalCurve", typeof (ClosedCardinalCurve)] = curve;
            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            ClosedCardinalCurve closedCardinalCurve = (ClosedCardinalCurve) primaryProperties ["ClosedCardinalCurve", typeof (ClosedCardinalCurve)];
            // The curve read back is attached through the InternalCurve initializer rather than
            // through a constructor argument.
            ElementClosedCardinalCurve elementClosedCardinalCurve = new ElementClosedCardinalCurve () { InternalCurve = closedCardinalCurve };
            return elementClosedCardinalCurve;
        }
    }
}
