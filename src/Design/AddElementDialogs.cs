/*
 * Groups the remaining add-element dialogs, each a subclass of AddPrimitiveElementDialog that
 * overrides the same pair of methods. GetPrimaryProperties turns the rectangle from
 * GenerateBoundingRectangle into named, typed default values. SetPrimaryProperties reads those
 * same names and types back and constructs the matching Element. The ellipse and rectangle dialogs
 * split the rectangle into four MeasurementUnit values. The line, lines and polygon dialogs seed
 * points, while the text, picture and pie dialogs add non-geometric defaults. SetPrimaryProperties
 * in the picture dialog is the only method here that can return null instead of an element.
 */
using System;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Edits the ellipse through its bounding box, exposed as four separate values rather than one
    /// Rectangle2D.
    /// </summary>
    internal class AddElementEllipseDialog : AddPrimitiveElementDialog
    {
        public AddElementEllipseDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties (new string[] {"X", "Y", "Width", "Height"});
            Rectangle2D boundingRect = this.GenerateBoundingRectangle ();
            // X, Y, Width and Height are taken from the generated rectangle and stored as
            // MeasurementUnit. SetPrimaryProperties reads each of them back under exactly this
            // type.
            prims ["X", typeof (MeasurementUnit)] = boundingRect.X;
            prims ["Y", typeof (MeasurementUnit)] = boundingRect.Y;
            prims ["Width", typeof (MeasurementUnit)] = boundingRect.Width;
            prims ["Height", typeof (MeasurementUnit)] = boundingRect.Height;
            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            MeasurementUnit x = (MeasurementUnit) primaryProperties ["X", typeof (MeasurementUnit)];
            MeasurementUnit y = (MeasurementUnit) primaryProperties ["Y", typeof (MeasurementUnit)];
            MeasurementUnit width = (MeasurementUnit) primaryProperties ["Width", typeof (MeasurementUnit)];
            MeasurementUnit height = (MeasurementUnit) primaryProperties ["Height", typeof (MeasurementUnit)];
            // The rectangle is rebuilt from the four values as they currently stand, so a change
            // to any one of them moves or resizes the ellipse.
            Rectangle2D rect = new Rectangle2D (x, y, width, height);
            ElementEllipse res = new ElementEllipse (rect);
            return res;
        }
    }

    /// <summary>
    /// Seeds a single straight segment running from the top-left corner to the bottom-right corner
    /// of the generated rectangle.
    /// </summary>
    internal class AddElementLineDialog : AddPrimitiveElementDialog
    {
        public AddElementLineDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties (new string[] {"StartPoint", "EndPoint"});
            Rectangle2D boundingRect = this.GenerateBoundingRectangle ();
            prims ["StartPoint", typeof (Point2D)] = new Point2D (boundingRect.Left, boundingRect.Top);
            prims ["EndPoint", typeof (Point2D)] = new Point2D (boundingRect.Right, boundingRect.Bottom);

            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            // Both endpoints are cast directly to Point2D and passed in start-then-end order to
            // ElementLine.
            ElementLine res = new ElementLine ((Point2D) primaryProperties ["StartPoint", typeof (Point2D)], (Point2D) primaryProperties ["EndPoint", typeof (Point2D)]);
            return res;
        }
    }

    /// <summary>
    /// Keeps the whole Lines collection under one key, so its points form one value instead of
    /// separate named points. It starts with the same two-point diagonal as the line dialog.
    /// </summary>
    internal class AddElementLinesDialog : AddPrimitiveElementDialog
    {
        public AddElementLinesDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties();
            Rectangle2D boundingRect = this.GenerateBoundingRectangle ();
            Lines lines = new Lines();
            lines.Add (new Point2D (boundingRect.Left, boundingRect.Top));
            lines.Add (new Point2D (boundingRect.Right, boundingRect.Bottom));
            prims ["Lines", typeof (Lines)] = lines;
            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            Lines lines = (Lines) primaryProperties ["Lines", typeof (Lines)];
            // The Lines object read back is attached through the InternalLines initializer instead
            // of a constructor argument.
            ElementLines elementLines = new ElementLines() { InternalLines = lines };
            return elementLines;
        }
    }

    /// <summary>
    /// Seeds a paragraph-text element whose layout rectangle is the generated bounding rectangle.
    /// </summary>
    internal class AddElementParagraphTextDialog : AddPrimitiveElementDialog
    {
        public AddElementParagraphTextDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties (new string[] {"Text", "LayoutRectangle"});
            prims ["LayoutRectangle", typeof (Rectangle2D)] = this.GenerateBoundingRectangle ();
            // The literal "{text}" serves as the default text, so the new element has visible
            // content before the text is changed.
            prims ["Text", typeof (string)] = "{text}";
            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            Rectangle2D layoutRect = (Rectangle2D) primaryProperties ["LayoutRectangle", typeof (Rectangle2D)];
            // The text is cast to string and passed with the layout rectangle. Both keys must
            // match those written in GetPrimaryProperties.
            ElementParagraphText res = new ElementParagraphText ((string) primaryProperties ["Text", typeof (string)], layoutRect);
            return res;
        }
    }

    /// <summary>
    /// Unlike the other dialogs, this one cannot build its element from defaults alone, because the
    /// image starts out empty.
    /// </summary>
    internal class AddElementPictureDialog : AddPrimitiveElementDialog
    {
        public AddElementPictureDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties();
            prims ["RenderRectangle", typeof (Rectangle2D)] = this.GenerateBoundingRectangle ();
            // Image is deliberately seeded as null. SetPrimaryProperties refuses to create a
            // picture until a non-null image has been supplied under this key.
            prims ["Image", typeof (System.Drawing.Image)] = null;
            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            Rectangle2D renderingRect = (Rectangle2D) primaryProperties ["RenderRectangle", typeof (Rectangle2D)];
            System.Drawing.Image image = (System.Drawing.Image) primaryProperties ["Image", typeof (System.Drawing.Image)];
            // An element is produced only when an image is present. It is drawn into the render
            // rectangle.
            if (image != null)
            {
                ElementPicture res = new ElementPicture (image, renderingRect);
                return res;
            }
            else
            {
                // The error box appears only when Environment.UserInteractive is true. In a
                // non-interactive process the method still returns null, but without any message.
                if (Environment.UserInteractive)
                {
                    System.Windows.Forms.MessageBox.Show ("Picture element must have a valid image associated with it.\n\nEdit Image property in the Property Grid.", "Add Element Result", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                // A null return means no element was created, so callers must handle null rather
                // than assume an Element.
                return null;
            }
        }
    }

    /// <summary>
    /// Seeds a pie from the generated rectangle with a start angle of 0 and a sweep of 90.
    /// </summary>
    internal class AddElementPieDialog : AddPrimitiveElementDialog
    {
        public AddElementPieDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties();
            prims ["BoundingRectangle", typeof (Rectangle2D)] = this.GenerateBoundingRectangle ();
            prims ["StartAngle", typeof (float)] = 0.0F;
            // The angles are stored as float literals because SetPrimaryProperties unboxes them
            // with (float). Storing a double here, such as 90.0 without the F suffix, would make
            // that unboxing cast throw.
            prims ["SweepAngle", typeof (float)] = 90.0F;

            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            Rectangle2D boundingRect = (Rectangle2D) primaryProperties ["BoundingRectangle", typeof (Rectangle2D)];
            // The boxed values must already be float, since unboxing allows no numeric conversion.
            float startAngle = (float) primaryProperties ["StartAngle", typeof (float)];
            float sweepAngle = (float) primaryProperties ["SweepAngle", typeof (float)];
            ElementPie res = new ElementPie (boundingRect, startAngle, sweepAngle);
            return res;
        }
    }

    /// <summary>
    /// Seeds a three-vertex polygon held as one Polygon value under a single key.
    /// </summary>
    internal class AddElementPolygonDialog : AddPrimitiveElementDialog
    {
        public AddElementPolygonDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties();
            Rectangle2D boundingRect = this.GenerateBoundingRectangle ();
            Polygon polygon = new Polygon ();
            polygon.Add (new Point2D (boundingRect.Left, boundingRect.Top));
            // The middle vertex sits a quarter of the width in from Left and a quarter of the
            // height short of Bottom. With Left 0, Width 8, Bottom 8 and Height 8 it is (2, 6),
            // which keeps the three vertices from falling on one straight line.
            polygon.Add (new Point2D (boundingRect.Left + (boundingRect.Width / 4.0), boundingRect.Bottom - (boundingRect.Height / 4.0)));
            polygon.Add (new Point2D (boundingRect.Right, boundingRect.Bottom));
            prims ["Polygon", typeof (Polygon)] = polygon;
            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            Polygon polygon = (Polygon) primaryProperties ["Polygon", typeof (Polygon)];

            // The polygon read back is attached through the InternalPolygon initializer rather
            // than a constructor.
            ElementPolygon elementPolygon = new ElementPolygon () { InternalPolygon = polygon };
            return elementPolygon;
        }
    }

    /// <summary>
    /// Follows the same four-value scheme as the ellipse dialog, but builds an ElementRectangle
    /// from the rebuilt Rectangle2D.
    /// </summary>
    internal class AddElementRectangleDialog : AddPrimitiveElementDialog
    {
        public AddElementRectangleDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override AddPrimitiveElementDialog.ElementPrimaryProperties GetPrimaryProperties ()
        {
            AddPrimitiveElementDialog.ElementPrimaryProperties prims = new AddPrimitiveElementDialog.ElementPrimaryProperties (new string[] {"X", "Y", "Width", "Height"});
            Rectangle2D boundingRect = this.GenerateBoundingRectangle ();
            prims ["X", typeof (MeasurementUnit)] = boundingRect.X;
            prims ["Y", typeof (MeasurementUnit)] = boundingRect.Y;
            prims ["Width",  typeof (MeasurementUnit)] = boundingRect.Width;
            prims ["Height",  typeof (MeasurementUnit)] = boundingRect.Height;
            return prims;
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            MeasurementUnit x =  (MeasurementUnit) primaryProperties ["X", typeof (MeasurementUnit)];
            MeasurementUnit y = (MeasurementUnit) primaryProperties ["Y", typeof (MeasurementUnit)];
            MeasurementUnit width = (MeasurementUnit) primaryProperties ["Width", typeof (MeasurementUnit)];
            MeasurementUnit height = (MeasurementUnit) primaryProperties ["Height", typeof (MeasurementUnit)];
            // The four MeasurementUnit values are recombined in x, y, width, height order, which
            // is the order in which Rectangle2D receives them.
            Rectangle2D rect = new Rectangle2D (x, y, width, height);
            ElementRectangle res = new ElementRectangle (rect);
            return res;
        }
    }
}
