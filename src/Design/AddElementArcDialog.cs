/*
 * Offers an arc element's bounding rectangle, start angle and sweep angle as named values, and
 * builds an ElementArc from the edited values. GetPrimaryProperties fills the rectangle from the
 * base dialog's generated bounds and fixes the two angles. SetPrimaryProperties reads the three
 * values back under the same names and types.
 */
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Dialog that offers a bounding rectangle and start and sweep angles for an arc element.
    /// </summary>
    internal class AddElementArcDialog : AddPrimitiveElementDialog
    {
        public AddElementArcDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties (new string[] {"BoundingRectangle", "StartAngle", "SweepAngle"});
            prims ["BoundingRectangle", typeof (Rectangle2D)] = this.GenerateBoundingRectangle ();
            // A quarter arc, as for the pie dialog.
            prims ["StartAngle", typeof (float)] = 0.0F;
            prims ["SweepAngle", typeof (float)] = 90.0F;
            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            Rectangle2D boundingRect = (Rectangle2D) primaryProperties ["BoundingRectangle", typeof (Rectangle2D)];
            // Both angles are seeded and read as float. The casts here must match the types used
            // in GetPrimaryProperties.
            float startAngle = (float) primaryProperties ["StartAngle", typeof (float)];
            float sweepAngle = (float) primaryProperties ["SweepAngle", typeof (float)];
            return new ElementArc (boundingRect, startAngle, sweepAngle);
        }
    }
}
