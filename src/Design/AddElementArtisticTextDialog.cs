/*
 * Offers an artistic text element's text and layout rectangle as named values, and builds an
 * ElementArtisticText from the edited values. The text starts as "Text", and the layout rectangle
 * starts as the base dialog's generated bounds.
 */
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Dialog that offers text and a layout rectangle for an artistic text element.
    /// </summary>
    internal class AddElementArtisticTextDialog : AddPrimitiveElementDialog
    {
        public AddElementArtisticTextDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties (new string[] {"Text", "LayoutRectangle"});
            prims ["Text", typeof (string)] = "Text";
            prims ["LayoutRectangle", typeof (Rectangle2D)] = this.GenerateBoundingRectangle ();
            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            // Each value is read under the same name and type it was seeded with in
            // GetPrimaryProperties.
            string text = (string) primaryProperties ["Text", typeof (string)];
            Rectangle2D layoutRect = (Rectangle2D) primaryProperties ["LayoutRectangle", typeof (Rectangle2D)];
            // A null text value becomes an empty string, so the element never receives null text.
            return new ElementArtisticText (text == null ? string.Empty : text, layoutRect);
        }
    }
}
