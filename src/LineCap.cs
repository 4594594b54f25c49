using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Collections;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix 
{
    /// <summary>
    /// Represents a Line cap for the Line class.
    /// </summary>
    /// http://msdn.microsoft.com/en-us/library/system.drawing.drawing2d.adjustablearrowcap.aspx
    /// /// <seealso cref="LineCapStyle"/>
    [TypeConverter(typeof(ExpandableLineCapConverter))]
    public struct LineCap : ICloneable
    {
        /// <summary>
        /// Represents a pre-defined flat line cap.
        /// </summary>
        public readonly static LineCap Flat = new LineCap(LineCapStyle.Flat, LineCapSize.Medium, true);
        /// <summary>
        /// Represents a pre-defined arrow line cap.
        /// </summary>
        public readonly static LineCap ArrowFilled = new LineCap(LineCapStyle.Arrow, LineCapSize.Medium, true);
        /// <summary>
        /// Represents a pre-defined arrow line cap.
        /// </summary>
        public readonly static LineCap ArrowHollow = new LineCap(LineCapStyle.Arrow, LineCapSize.Medium, false);
        /// <summary>
        /// Represents a pre-defined circle line cap.
        /// </summary>
        public readonly static LineCap CircleFilled = new LineCap(LineCapStyle.Circle, LineCapSize.Medium, true);
        /// <summary>
        /// Represents a pre-defined circle line cap.
        /// </summary>
        public readonly static LineCap CircleHollow = new LineCap(LineCapStyle.Circle, LineCapSize.Medium, false);
        /// <summary>
        /// Represents a pre-defined diamond line cap.
        /// </summary>
        public readonly static LineCap DiamondFilled = new LineCap(LineCapStyle.Diamond, LineCapSize.Medium, true);
        /// <summary>
        /// Represents a pre-defined diamond line cap.
        /// </summary>
        public readonly static LineCap DiamondHollow = new LineCap(LineCapStyle.Diamond, LineCapSize.Medium, false);
        /// <summary>
        /// Represents a pre-defined triangle line cap.
        /// </summary>
        public readonly static LineCap TriangleFilled = new LineCap(LineCapStyle.Triangle, LineCapSize.Medium, true);
        /// <summary>
        /// Represents a pre-defined triangle line cap.
        /// </summary>
        public readonly static LineCap TriangleHollow = new LineCap(LineCapStyle.Triangle, LineCapSize.Medium, false);
        /// <summary>
        /// Represents a pre-defined square line cap.
        /// </summary>
        public readonly static LineCap SquareFilled = new LineCap(LineCapStyle.Square, LineCapSize.Medium, true);
        /// <summary>
        /// Represents a pre-defined square line cap.
        /// </summary>
        public readonly static LineCap SquareHollow = new LineCap(LineCapStyle.Square, LineCapSize.Medium, false);
        /// <summary>
        /// Represents a pre-defined tee line cap.
        /// </summary>
        public readonly static LineCap Tee = new LineCap(LineCapStyle.Tee, LineCapSize.Medium, true);
        /// <summary>
        /// Cache of generated GDI+ caps, keyed first by this LineCap value and then by a
        /// zoom/pen-width key. Entries are never removed, so every distinct zoom and pen width
        /// combination stays in memory for the life of the process.
        /// </summary>
        private readonly static Hashtable GeneratedCustomLineCaps = new Hashtable();

        private LineCapStyle style;
        private LineCapSize size;
        private bool filled;

        /// <summary>
        /// Creates a new line cap.
        /// </summary>
        /// <param name="style">Line cap's style, which determines its shape.</param>
        /// <param name="size">Line cap's relative size.</param>
        /// <param name="filled">Determines if the shape that represents the line cap is filled or is hollow.</param>
        public LineCap(LineCapStyle style, LineCapSize size, bool filled)
        {
            this.style = style;
            this.size = size;
            this.filled = filled;
        }
        /// <summary>
        /// Gets line cap's style, which deterimines its shape.
        /// </summary>
        [Description("Line cap's style, which determines its shape.")]
        public LineCapStyle Style
        {
            get
            {
                return this.style;
            }
        }
        /// <summary>
        /// Gets line cap's relative size.
        /// </summary>
        [Description("Line cap's relative size.")]
        public LineCapSize Size
        {
            get
            {
                return this.size;
            }
        }
        /// <summary>
        /// Determines if the shape that represents the line cap is filled or is hollow.
        /// </summary>
        [Description("Determines if the shape that represents the line cap is filled or is hollow.")]
        public bool Filled
        {
            get
            {
                return this.filled;
            }
        }

        #region Marshalling Methods
        ///<summary>
        /// Converts <paramref name="valueToParse"/> to <see cref="LineCap"/>, which uses the
        /// settings in the current regional settings. (The current culture's <see cref="CultureInfo.NumberFormat"/> and
        /// <see cref="CultureInfo.TextInfo" />. This method's behavior is similar to the behavior of <c>int.Parse(string)</c>.
        ///</summary>
        /// <param name="valueToParse">String that specifies the line cap.</param>
        /// <returns>Returns the line cap from <paramref name="valueToParse"/>.</returns>
        public static LineCap Parse(string valueToParse)
        {
            return (LineCap) TypeDescriptor.GetConverter(typeof(LineCap)).ConvertFromString(valueToParse);
        }///<summary>
        /// Converts <paramref name="valueToParse"/> to a <see cref="LineCap"/>, which uses the specified
        /// <paramref name="culture"/> settings. This method's behavior is similar
        /// to the behavior of <c>int.Parse(string, IFormatProvider)</c>.
        ///</summary>
        /// <param name="valueToParse">String that specifies the line cap.</param>
        /// <param name="culture">The culture settings to use to resolve the <paramref name="valueToParse"/>.</param>
        /// <returns>Returns the line cap from <paramref name="valueToParse"/>.</returns>
        public static LineCap Parse(string valueToParse, CultureInfo culture)
        {
            return (LineCap) TypeDescriptor.GetConverter(typeof(LineCap)).ConvertFromString(null, culture, valueToParse);
        }

        ///<summary>
        /// Creates a duplicate copy of this object.
        ///</summary>
        /// <returns>The cloned object, which is a copy of this object.</returns>
        public object Clone()
        {
            return new LineCap(this.Style, this.Size, this.Filled);
        }

        /// <summary>
        /// Determines whether the given line cap is equal to this line cap. Uses standard equality checks.
        /// </summary>
        /// <param name="obj">The line cap to compare to.</param>
        /// <returns>True if this line cap is equal to the specified <paramref name="obj"/> value; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (!(obj is LineCap)) return false;
            LineCap typedObj = (LineCap) obj;
            return this.Size == typedObj.Size && this.Style == typedObj.Style && this.Filled == typedObj.Filled;

        }
        /// <summary>
        /// Gets the hash code for this line cap.
        /// </summary>
        /// <returns>The hash code for this line cap.</returns>
        /// <remarks>
        /// The hash code returned is based on the size, the style and the filled flag.
        /// </remarks>
        public override int GetHashCode()
        {
            // XOR of the three field hashes. Equal caps always hash alike, which the cache in
            // GetCustomLineCap needs.
            return this.Size.GetHashCode() ^ this.Style.GetHashCode() ^ this.Filled.GetHashCode();
        }
        ///<summary>
        /// Returns a string representation of the value of the current instance. The string
        /// returned uses the current regional settings. (The current culture's <see cref="CultureInfo.NumberFormat"/> and
        /// <see cref="CultureInfo.TextInfo" />.
        ///</summary>
        ///<returns>String representation of the value of the current instance.</returns>
        public override string ToString()
        {
            return TypeDescriptor.GetConverter(typeof(LineCap)).ConvertToString(this);
        }
        ///<summary>
        /// Returns a string representation of the value of the current instance using
        /// the specified <paramref name="culture"/> settings.
        ///</summary>
        /// <param name="culture">The culture settings to use.</param>
        ///<returns>String representation of the value of the current instance.</returns>
        public string ToString(CultureInfo culture)
        {
            return TypeDescriptor.GetConverter(typeof(LineCap)).ConvertToString(null, culture, this);
        }
        #endregion

        /// <summary>
        /// Calculates the relative size using the default zoom (ie 100 percent) and default pen width (ie 1 point).
        /// </summary>
        /// <returns>The relative size of the line cap.</returns>
        public SizeF CalculateRelativeSize()
        {
            return CalculateRelativeSize(new ZoomLevel(PredefinedZoomValue.Zoom_100), UnitPixel.FromPixel(1, MeasurementUnitType.Point));
        }

        /// <summary>
        /// Calculates the relative size based on the specified zoom-level and pen-width.
        /// </summary>
        /// <param name="zoomLevel">The current zoom level.</param>
        /// <param name="penWidth">The width of the pen drawing the line.</param>
        /// <returns>The relative size of the line cap.</returns>
        public SizeF CalculateRelativeSize(ZoomLevel zoomLevel, IMeasurementUnit penWidth)
        {
            float width = 0;
            float height = 0;
            // Base cap dimensions in the cap's own units: filled shapes start at 4 and hollow
            // shapes at 7. Tee overrides both below.
            float cap_length = Filled ? 4 : 7;
            float cap_height = Filled ? 4 : 7;
            if (this.Style == LineCapStyle.Tee)
            {
                cap_length = 12;
                cap_height = 1;
            }
            // Arrow and triangle are 1.5 times as tall as they are long, so a hollow arrow starts
            // at 7 by 10.5.
            if (this.Style == LineCapStyle.Arrow || this.Style == LineCapStyle.Triangle)
                cap_height = cap_height * 1.5f;

            if (this.Style == LineCapStyle.Tee)
            {
                // this corrects the tee size when the default pen width is increased.
                Scale scale = new Scale(UnitPixel.FromPixel(1, penWidth.UnitType), penWidth);
                // Only the part of the tee above 3 scales with the pen. For example, with a pen
                // twice the 1-pixel base, 3 + (12 - 3) * 2 = 21.
                cap_length = 3 + (cap_length - 3) * (float) scale.Value;
            }
            else if (this.Filled)
            {
                // corrects the size when the zoom amount is increased.
                // we take zooming in consideration and not as well pen concerns since
                // a filled shape take them both into account.
                cap_height = 1 + (cap_height - 1) * (float) zoomLevel.Value / 100;
                cap_length = 1 + (cap_length - 1) * (float) zoomLevel.Value / 100;
            }
            else
            {
                // corrects the size when the pen size is increased.
                // we use pen sizes and not as well zoom level, since
                // default cap lines (non-filled) take as well zooming into
                // account and that might cause cropping.
                Scale scale = new Scale(UnitPixel.FromPixel(1, penWidth.UnitType), penWidth);
                // Only the part above 1.5 scales with the pen. For example, a hollow circle with a
                // pen at twice the base becomes 1.5 + 5.5 * 2 = 12.5.
                cap_height = 1.5f + (cap_height - 1.5f) * (float) scale.Value;
                cap_length = 1.5f + (cap_length - 1.5f) * (float) scale.Value;
            }

            // Size multiplies both dimensions by 2/4, 3/4, 1, 5/4 or 6/4. A size value not listed
            // here throws, so a new enum member needs a case here.
            switch (this.Size)
            {
                case LineCapSize.VerySmall:
                    width = 2 * cap_length / 4;
                    height = 2 * cap_height / 4;
                    break;
                case LineCapSize.Small:
                    width = 3 * cap_length / 4;
                    height = 3 * cap_height / 4;
                    break;
                case LineCapSize.Medium:
                    width = cap_length;
                    height = cap_height;
                    break;
                case LineCapSize.Large:
                    width = 5 * cap_length / 4;
                    height = 5 * cap_height / 4;
                    break;
                case LineCapSize.ExtraLarge:
                    width = 6 * cap_length / 4;
                    height = 6 * cap_height / 4;
                    break;
                default:
                    throw new NotImplementedException(string.Format("Support for LineCapSize.{0} not implemented", this.Size));
            }
            return new SizeF(width, height);
        }
        /// <summary>
        /// Gets the custom line cap. This version calls the version that takes in an argument.
        /// This version uses the default zoom (ie 100 percent) and default pen width (ie 1 point). 
        /// /// <seealso cref="GetCustomLineCap(ZoomLevel, IMeasurementUnit)"/>
        /// </summary>
        /// <returns>The corresponding CustomLineCap.</returns>
        public CustomLineCap GetCustomLineCap()
        {
            return GetCustomLineCap(new ZoomLevel(PredefinedZoomValue.Zoom_100), UnitPixel.FromPixel(1, MeasurementUnitType.Point));
        }

        /// <summary>
        /// This is the logic to create the custom line cap as big as we need it to be,
        /// based on current zoom and pen width. If we have been here already then we load
        /// it from our buffer.
        /// </summary>
        /// <param name="zoomLevel">The current zoom level.</param>
        /// <param name="penWidth">The width of the pen drawing the line.</param>
        /// <returns>The corresponding CustomLineCap.</returns>
        public CustomLineCap GetCustomLineCap(ZoomLevel zoomLevel, IMeasurementUnit penWidth)
        {
            Hashtable table = null;

            // Zoom is scaled by 1E4 so that the pen width in inches, normally well under 1E4,
            // rarely collides with a neighbouring zoom value. For example, zoom 150 with a 0.0139
            // inch pen gives 1500000.0139.
            double key = zoomLevel.Value * 1E4 + penWidth.Inch;
            // The outer table is locked only while it is read and written. The inner per-cap table
            // is read without a lock and written under its own lock, so two threads can each build
            // a cap for the same key, and the last write wins.
            lock (GeneratedCustomLineCaps)
            {
                if (GeneratedCustomLineCaps.Contains(this))
                {
                    table = (Hashtable) GeneratedCustomLineCaps[this];
                }
            }
            // A cached CustomLineCap is returned as the same shared instance on every call, so
            // callers must not dispose it or change its properties.
            if (table != null && table.Contains(key))
            {
                return table[key] as CustomLineCap;
            }
            if (table == null)
            {
                table = new Hashtable();
                lock (GeneratedCustomLineCaps)
                {
                    GeneratedCustomLineCaps[this] = table;
                }
            }

            SizeF relative_size = CalculateRelativeSize(zoomLevel, penWidth);
            float width = relative_size.Width;
            float height = relative_size.Height;

            CustomLineCap startCap = null;
            switch (this.Style)
            {
                case LineCapStyle.Square:
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        path.AddRectangle(new RectangleF(-width / 2, -height / 2, width, height));
                        if (Filled)
                        {
                            startCap = new CustomLineCap(path, null);
                        }
                        else
                        {
                            startCap = new CustomLineCap(null, path);
                            // For hollow caps the base inset moves the line's end back by half the
                            // height so that the stroke does not run through the outline.
                            startCap.BaseInset = height / 2;
                        }
                        startCap.BaseCap = System.Drawing.Drawing2D.LineCap.Square;
                    }
                    break;
                case LineCapStyle.Circle:
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        path.AddEllipse(-width / 2, -height / 2, width, height);
                        if (Filled)
                        {
                            startCap = new CustomLineCap(path, null);
                        }
                        else
                        {
                            startCap = new CustomLineCap(null, path);
                            startCap.BaseInset = height / 2;
                        }
                        startCap.BaseCap = System.Drawing.Drawing2D.LineCap.Round;
                    }
                    break;
                case LineCapStyle.Triangle:
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        double angle = Angle.ConvertValue(60, AngleUnitType.Degree, AngleUnitType.Radian);
                        // The side points' y is divided by sin 60° so the polygon stands in for an
                        // equilateral outline. The apex sits at y = -1, just past the line end.
                        PointF[] Pts = { new PointF(0, -1), new PointF(width / 2, (height / 2) / (float) Math.Sin(angle)), new PointF(-width / 2, (height / 2) / (float) Math.Sin(angle)) };
                        path.AddPolygon(Pts);
                        using (Matrix matrix = new Matrix())
                        {
                            // Shifts the triangle back by half its height so that it sits centred
                            // on the line end, matching the other shapes.
                            matrix.Translate(0, -height / 2, MatrixOrder.Append);
                            path.Transform(matrix);
                        }

                        if (Filled)
                        {
                            startCap = new CustomLineCap(path, null);
                        }
                        else
                        {
                            startCap = new CustomLineCap(null, path);
                            startCap.BaseInset = height / 2;
                        }
                        startCap.BaseCap = System.Drawing.Drawing2D.LineCap.Triangle;
                    }
                    break;
                case LineCapStyle.Diamond:
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        path.AddRectangle(new RectangleF(0, 0, width, height));
                        using (Matrix matrix = new Matrix())
                        {
                            // we offset the path * note that the distance between the actual y of the diamond apex needs to be
                            // transformed into the hypotenuse length for the rotated diamond shape; we need this because the custom line
                            // takes as the width what we see as the height of the path...
                            double angle = Angle.ConvertValue(45, AngleUnitType.Degree, AngleUnitType.Radian);
                            matrix.Rotate(45, MatrixOrder.Append);
                            // After the 45° rotation, the offset along y is divided by sin 45° so
                            // that it matches the rotated geometry of the square.
                            matrix.Translate(0, -height / 2 / (float) Math.Sin(angle), MatrixOrder.Append);
                            path.Transform(matrix);
                        }
                        if (Filled)
                        {
                            startCap = new CustomLineCap(path, null);
                        }
                        else
                        {
                            // the width of a diamond traces the corners...
                            startCap = new CustomLineCap(null, path);
                            // The inset is half the diagonal of the width-by-height rectangle. For
                            // example, width 4 and height 4 give sqrt(4 + 4) ≈ 2.83.
                            startCap.BaseInset = (float) Math.Sqrt((width * width / 4f) + (height * height / 4f));
                        }
                        startCap.BaseCap = System.Drawing.Drawing2D.LineCap.Square;
                    }
                    break;
                case LineCapStyle.Arrow:
                    startCap = new AdjustableArrowCap(width, height, Filled);
                    startCap.BaseInset = height / 2; // start the arrow outside the end of the line.
                    break;
                case LineCapStyle.Tee:
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        PointF[] Pts = { new PointF(width / 2, 0), new PointF(-width / 2, 0) };
                        path.AddLines(Pts);
                        startCap = new CustomLineCap(null, path);
                    }
                    break;
                default:
                    throw new NotImplementedException(string.Format("Support for LineCapStyle.{0} not implemented", this.Style));
            }

            if (Filled && Style != LineCapStyle.Tee)
            {
                // helps to reduce the size as we zoom in, works well for non tee-line caps...
                if (zoomLevel.Value > 100)
                {
                    // avoids the default size when the zoom level is over 100%
                    startCap.WidthScale = 100 / (float) zoomLevel.Value;
                }
            }

            // The cap is stored after it is fully configured, so a cache hit returns the same
            // setup as a freshly built cap.
            lock (table)
            {
                table[key] = startCap;
            }
            return startCap;
        }

        /// <summary>
        /// Determines whether the specified LineCap structures are equal.
        /// </summary>
        /// <param name="lineCap1">The first LineCap structure.</param>
        /// <param name="lineCap2">The second LineCap structure.</param>
        /// <returns>True if <paramref name="lineCap1"/> equals <paramref name="lineCap2"/> (both are null, or both are not null and equal); otherwise, false.</returns>
        public static bool operator ==(LineCap lineCap1, LineCap lineCap2)
        {
            // Boxing a struct never yields null, so in practice this reduces to Equals.
            return (((object)lineCap1) == null && ((object)lineCap2) == null) || (((object)lineCap1) != null && ((object)lineCap2) != null && lineCap1.Equals(lineCap2));
        }

        /// <summary>
        /// Determines whether the specified LineCap structures are not equal.
        /// </summary>
        /// <param name="lineCap1">The first LineCap structure.</param>
        /// <param name="lineCap2">The second LineCap structure.</param>
        /// <returns>True if <paramref name="lineCap1"/> does not equal <paramref name="lineCap2"/>; otherwise, false.</returns>
        public static bool operator !=(LineCap lineCap1, LineCap lineCap2)
        {
            if (((object)lineCap1) == null && ((object)lineCap2) == null)
                return false;
            else if (((object)lineCap1) == null || ((object)lineCap2) == null)
                return true;
            else
                return !lineCap1.Equals(lineCap2);
        }
    }
}
