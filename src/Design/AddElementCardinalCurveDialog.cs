using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Dialog that seeds a cardinal curve element with three points inside the suggested rectangle.
    /// </summary>
    internal class AddElementCardinalCurveDialog : AddPrimitiveElementDialog
    {
        public AddElementCardinalCurveDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties();
            Rectangle2D boundingRect = this.GenerateBoundingRectangle ();
            CardinalCurve curve = new CardinalCurve ();
            curve.Add (new Point2D (boundingRect.Left, boundingRect.Top));
            // The middle point is off the diagonal, as for the closed cardinal curve dialog.
            curve.Add (new Point2D (boundingRect.Left + (boundingRect.Width / 4.0), boundingRect.Bottom - (boundingRect.Height / 4.0)));
            curve.Add (new Point2D (boundingRect.Right, boundingRect.Bottom));
            prims ["CardinalCurve", typeof (CardinalCurve)] = curve;
            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            return new ElementCardinalCurve ((CardinalCurve) primaryProperties ["CardinalCurve", typeof (CardinalCurve)]);
        }
    }
}
