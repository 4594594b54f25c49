namespace IxdaLio.DrariRix.Geometry2D
{
    #region Using directives

    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using IxdaLio.DrariRix.Design;
    using IxdaLio.DrariRix.Measurement;
    using IxdaLio.Serialization;

    #endregion

    /// <summary>
    ///		Represents a segment between two endpoints.
    /// </summary>
    [TypeConverter(typeof(LineConverter))]
    [DefaultEvent("PropertyChanged")]
    public class Line : IGeometry1DPrimitive, ICloneable, IInlineSerialization
    {
        #region Public interface

        #region Constructor

        public Line()
        {
            this.startPoint = Point2D.Empty;
            this.endPoint = Point2D.Empty;
        }

        [Description("Constructor.")]
        private Line(StructuredDeserializationArchive archive)
        {
        }

        public Line(Point2D startPoint, Point2D endPoint)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }

        public Line(
            PointF startPoint, 
            PointF endPoint, 
            MeasurementUnitType unitType)
        {
            this.startPoint = new Point2D(startPoint, unitType);
            this.endPoint = new Point2D(endPoint, unitType);
        }

        public Line(
            IMeasurementUnit startX, 
            IMeasurementUnit startY, 
            IMeasurementUnit endX, 
            IMeasurementUnit endY)
        {
            this.startPoint = new Point2D(startX, startY);
            this.endPoint = new Point2D(endX, endY);
        }

        public Line(
            double startX, 
            double startY, 
            double endX, 
            double endY, 
            MeasurementUnitType unitType)
        {
            this.startPoint = new Point2D(startX, startY, unitType);
            this.endPoint = new Point2D(endX, endY, unitType);
        }

        #endregion

        #region Methods

        /// <summary>Adds the geometric description of the current geometry primitive
        /// to an instance of the System.Drawing.Graphics.GraphicsPath class.</summary>
        /// <param name="path">Instance of the System.Drawing.Drawing2D.GraphicsPath class.</param>
        /// <param name="unitType">The unit type of the points.</param>
        public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType)
        {
            this.AddToGraphicsPath(path, unitType, false);
        }

        /// <summary>Adds the geometric description of the current geometry primitive
        /// to an instance of the System.Drawing.Graphics.GraphicsPath class.</summary>
        /// <param name="path">Instance of the System.Drawing.Drawing2D.GraphicsPath class.</param>
        /// <param name="unitType">The unit type of the points.</param>
        /// <param name="flatten">If true it will add flatten curves and flatten arcs.</param>
        public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType, bool flatten)
        {
            // A null path throws even when the line is empty.
            if (path == null)
                throw new ArgumentNullException("path");

            // An empty line adds nothing, not even a marker. A line with only one empty endpoint
            // is not empty and is added.
            if (!this.IsEmpty)
            {
                path.AddLine(
                    this.startPoint.ToPointF(unitType), 
                    this.endPoint.ToPointF(unitType));

                // The marker ends this segment's section of the path, so each primitive can be
                // told apart with a GraphicsPathIterator.
                path.SetMarkers();
            }
        }

        /// <summary>Creates an exact copy of this object.</summary>
        /// <returns>The Object this method creates, cast as an object.</returns>
        public object Clone()
        {
            // The copy has the same endpoints but none of the event handlers, and its
            // Deserializing flag is cleared.
            return new Line(this.startPoint, this.endPoint);
        }

        /// <summary>Determines whether the specified line is contained 
        /// within this line by measuring dimensions.</summary>
        /// <param name="line">Line to test against.</param>
        /// <returns>true if line is contained within this line; otherwise, false.</returns>
        public bool Contains(Line line)
        {
            // Both endpoints of the other line must lie on this line; a null line throws
            // NullReferenceException.
            return this.Contains(line.startPoint) && this.Contains(line.endPoint);
        }

        /// <summary>Determines whether the specified point is contained 
        /// within this line by measuring dimensions.</summary>
        /// <param name="point">Point to test against.</param>
        /// <returns>true if point is contained within this line; otherwise, false.</returns>
        public bool Contains(Point2D point)
        {
            // An empty line contains no point.
            if (this.IsEmpty)
                return false;

            return GenericGeometry2D.Contains(this, point);
        }

        /// <summary>Determines whether the specified point is contained 
        /// within this line within the limits of the outline weight by measuring dimensions.</summary>
        /// <param name="point">Point to test against.</param>
        /// <param name="outlineWeight">The measurement unit of the weight of the outline.</param>
        /// <returns>true if point is contained within this line; otherwise, false.</returns>
        public bool Contains(Point2D point, IMeasurementUnit outlineWeight)
        {
            if (this.IsEmpty)
                return false;

            return GenericGeometry2D.Contains(this, point, outlineWeight);
        }

        /// <summary>Determines whether the specified point is contained 
        /// within the outline of the line by measuring dimensions.</summary>
        /// <param name="point">Point to test against.</param>
        /// <returns>true if point is contained within the outline of line; otherwise, false.</returns>
        public bool ContainsOnOutline(Point2D point)
        {
            if (this.IsEmpty)
                return false;

            return GenericGeometry2D.ContainsOnOutline(this, point);
        }

        /// <summary>Determines whether the specified point is contained 
        /// within the outline of the line within the limits of the outline weight by measuring dimensions.</summary>
        /// <param name="point">Point to test against.</param>
        /// <param name="outlineWeight">The measurement unit of the weight of the outline.</param>
        /// <returns>true if point is contained within the outline of line; otherwise, false.</returns>
        public bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
        {
            if (this.IsEmpty)
                return false;

            return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
        }

        /// <summary>Copies the specified source's properties to the current object.</summary>
        /// <param name="source">Source to be copied.</param>
        public void CopyFrom(Line source)
        {
            // The overloaded == handles null here. Through IGeometryPrimitive.CopyFrom, a
            // primitive that is not a Line arrives as null and also throws ArgumentNullException.
            if (source == (Line)null)
                throw new ArgumentNullException("source");

            // != compares values, so copying an equal line does nothing and raises no events.
            if (source != this)
            {
                // Assigning through the properties raises Changing and Changed for each endpoint
                // in turn, so handlers of the start-point events see the new start with the old
                // end.
                this.StartPoint = source.StartPoint;
                this.EndPoint = source.EndPoint;
            }
        }

        void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
        {
            this.CopyFrom(primitive as Line);
        }

        /// <summary>
        /// A segment encloses no area, so there is nothing to fill.
        /// </summary>
        void IGeometryPrimitive.RenderFill(IRenderGraphics graphics)
        {
            // Nothing to do.
        }

        /// <summary>Deserializes the object using the given archive.</summary>
        [Description("Deserializes the object using the given archive.")]
        public virtual void Deserialize(StructuredDeserializationArchive archive)
        {
            // Read the version number.
            archive.ReadVersion(1, 0, 0, 0);

            // Reads the start point and then the end point, in the same order and version that
            // Serialize writes. The fields are set directly, so no change events are raised.
            this.startPoint = DomSerializationHelper.ReadPoint2D(archive);
            this.endPoint = DomSerializationHelper.ReadPoint2D(archive);
        }

        /// <summary>Determines whether the specified object instances are considered equal.</summary>
        /// <param name="obj">The object to compare to the current instance.</param>
        /// <returns>true if obj is the same instance or if both instances have identical values; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) 
                return false;

            if (!(obj is Line))
                return false;

            Line line = (Line)obj;

            return this.startPoint.Equals(line.startPoint) 
                && this.endPoint.Equals(line.endPoint);
        }

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // Reversed lines hash alike but are not equal. The hash follows the current points, so
            // a line must not change while it is stored as a key in a hashed collection.
            return this.startPoint.GetHashCode() ^ this.endPoint.GetHashCode();
        }

        /// <summary>Gets the unit type of the current object.</summary>
        /// <returns>The unit type of the current object.</returns>
        public MeasurementUnitType GetUnitType()
        {
            bool mixed;
            return this.GetUnitType(out mixed);
        }

        /// <summary>Gets the unit type of the current object.</summary>
        /// <param name="mixed">Mixed unit types found flag.</param>
        /// <returns>The unit type of the current object.</returns>
        public MeasurementUnitType GetUnitType(out bool mixed)
        {
            // If the start point is itself mixed, its type is returned at once with mixed set.
            MeasurementUnitType startUnitType = this.startPoint.GetUnitType(out mixed);

            if (!mixed)
            {
                MeasurementUnitType endUnitType = this.endPoint.GetUnitType(out mixed);

                // A mixed end point reports mixed, but the start point's type is still returned.
                if (mixed)
                    return startUnitType;

                // An empty start point does not count, so the end point's type is returned.
                if (this.startPoint.IsEmpty)
                    return endUnitType;

                // An empty end point does not count either. Two non-empty points of different
                // types report mixed and return the start point's type.
                if (!this.endPoint.IsEmpty && endUnitType != startUnitType)
                {
                    mixed = true;
                    return startUnitType;
                }
            }

            return startUnitType;
        }

        /// <summary>
        ///		Determines whether the specified line intersects with this line.
        /// </summary>
        /// <param name="line">Line to test.</param>
        /// <returns>
        ///		true if the line intersects with this line; otherwise, false.
        /// </returns>
        public bool IntersectsWith(Line line)
        {
            Point2D intersectionPoint;
            return this.IntersectsWith(line, out intersectionPoint);
        }

        /// <summary>
        ///		Determines whether the specified line intersects with this line.
        /// </summary>
        /// <param name="line">Line to test.</param>
        /// <param name="intersectionPoint">Intersection point of the lines.</param>
        /// <returns>
        ///		true if the line intersects with this line; otherwise, false.
        /// </returns>
        public bool IntersectsWith(Line line, out Point2D intersectionPoint)
        {
            // Every early false return leaves intersectionPoint as Empty.
            intersectionPoint = Point2D.Empty;

            if (this.IsEmpty)
                return false;

            // The endpoint checks run before the slope math. They catch segments that touch, or
            // that overlap along the same line; the slope branch cannot report those because equal
            // slopes return false. The point reported is the first match in this order: other
            // start, other end, own start, own end.
            if (this.Contains(line.startPoint))
            {
                intersectionPoint = line.startPoint;
                return true;
            }

            if (this.Contains(line.endPoint))
            {
                intersectionPoint = line.endPoint;
                return true;
            }

            if (line.Contains(this.startPoint))
            {
                intersectionPoint = this.startPoint;
                return true;
            }

            if (line.Contains(this.endPoint))
            {
                intersectionPoint = this.endPoint;
                return true;
            }

            bool vertical1 = this.startPoint.X == this.endPoint.X;
            bool vertical2 = line.startPoint.X == line.endPoint.X;

            // Two vertical segments are parallel. If they overlapped, one endpoint would lie on
            // the other segment and the checks above would already have returned true.
            if (vertical1 && vertical2)
                return false;

            double x;
            double y;

            if (vertical1)
            {
                x = this.startPoint.X.Millimeter;
                
                // The slope is divided in decimal, so a millimetre value outside the decimal range
                // makes the cast throw OverflowException. Example: (0,0)-(10,5) gives m2 = 0.5 and
                // t2 = 5 - 0.5 * 10 = 0.
                double m2 = (double)((decimal)(line.startPoint.Y - line.endPoint.Y).Millimeter 
                    / (decimal)(line.startPoint.X - line.endPoint.X).Millimeter);
                
                double t2 = (line.endPoint.Y - m2 * line.endPoint.X).Millimeter;

                y = m2 * x + t2;
            }
            else if (vertical2)
            {
                x = line.startPoint.X.Millimeter;

                double m1 = (double)((decimal)(this.startPoint.Y - this.endPoint.Y).Millimeter 
                    / (decimal)(this.startPoint.X - this.endPoint.X).Millimeter);

                double t1 = (this.endPoint.Y - m1 * this.endPoint.X).Millimeter;

                y = m1 * x + t1;
            }
            else
            {
                double m1 = (double)((decimal)(this.startPoint.Y - this.endPoint.Y).Millimeter 
                    / (decimal)(this.startPoint.X - this.endPoint.X).Millimeter);

                double t1 = (this.endPoint.Y - m1 * this.endPoint.X).Millimeter;

                double m2 = (double)((decimal)(line.startPoint.Y - line.endPoint.Y).Millimeter 
                    / (decimal)(line.startPoint.X - line.endPoint.X).Millimeter);

                double t2 = (line.endPoint.Y - m2 * line.endPoint.X).Millimeter;

                // Equal slopes mean the lines are parallel or collinear. Collinear overlap was
                // already handled by the endpoint checks, so there is no single crossing point.
                // The comparison is exact.
                if (m1 == m2)
                    return false;

                // This is where the two infinite lines cross, in millimetres. Example: this line
                // (0,0)-(10,10) gives m1 = 1 and t1 = 0; the other line (0,10)-(10,0) gives m2 =
                // -1 and t2 = 10; so x = (10 - 0) / (1 + 1) = 5 and y = 5.
                x = (double)((decimal)(t2 - t1) / (decimal)(m1 - m2));
                y = m1 * x + t1;
            }

            // The result is always in millimetres, whatever unit the endpoints use.
            intersectionPoint = new Point2D(
                new UnitMillimeter(x), 
                new UnitMillimeter(y));

            // The crossing must lie on both segments. When it does not, false is returned but
            // intersectionPoint still holds the computed crossing rather than Empty.
            return this.Contains(intersectionPoint) && line.Contains(intersectionPoint);
        }

        /// <summary>
        /// Returns null when the queue cannot invert the points; this line is never changed.
        /// </summary>
        public IGeometryPrimitive Invert(TransformOperationQueue transforms)
        {
            if (transforms == null)
                throw new ArgumentNullException("transforms");

            bool succeeded;
            Point2D[] points = new Point2D[] { this.startPoint, this.endPoint };
            transforms.InvertPoints(points, out succeeded);

            if (succeeded)
                return new Line(points[0], points[1]);
            else
                return null;
        }

        public void Offset(Point2D point)
        {
            // An empty offset is a no-op. Otherwise each endpoint goes through its setter, raising
            // a pair of change events per endpoint.
            if (!point.IsEmpty)
            {
                Point2D newPoint = this.startPoint;
                newPoint.Offset(point);
                this.StartPoint = newPoint;

                newPoint = this.endPoint;
                newPoint.Offset(point);
                this.EndPoint = newPoint;
            }
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Both events are suppressed while Deserializing is true.
            if (!this.Deserializing && this.PropertyChanged != null)
                this.PropertyChanged(this, e);
        }

        protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
        {
            if (!this.Deserializing && this.PropertyChanging != null)
                this.PropertyChanging(this, e);
        }

        public static bool operator ==(Line line1, Line line2)
        {
            // Casting to object compares references and keeps this operator from calling itself.
            // Two nulls are equal, one null is not, and otherwise values are compared.
            if (((object)line1 == null) && ((object)line2 == null))
                return true;
            else if (((object)line1 != null) && ((object)line2 != null))
                return (line1.Equals(line2));

            return false;
        }

        public static bool operator !=(Line line1, Line line2)
        {
            if (((object)line1 == null) && ((object)line2 == null))
                return false;
            else if (((object)line1 != null) && ((object)line2 != null))
                return (!line1.Equals(line2));

            return true;
        }

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            this.OnPropertyChanged(e);
        }

        protected void RaisePropertyChangingEvent(string propertyName)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            this.OnPropertyChanging(e);
        }

        /// <summary>Renders the outline of the line.</summary>
        /// <param name="graphics">The graphics object the line is drawn on.</param>
        public void RenderOutline(IRenderGraphics graphics)
        {
            graphics.DrawLine(
                this.startPoint.ToPointF(graphics.UnitType),
                this.endPoint.ToPointF(graphics.UnitType));
        }

        public IGeometry1DPrimitive ReverseStartAndEndPoints()
        {
            return new Line(this.endPoint, this.startPoint);
        }

        /// <summary>Scales the object with the center as origin.</summary>
        /// <param name="scaleX">The value for the scale in X.</param>
        /// <param name="scaleY">The value for the scale in Y.</param>
        public void Scale(float scaleX, float scaleY)
        {
            Scale(scaleX, scaleY, Point2D.Empty);
        }

        /// <summary>Scales the object.</summary>
        /// <param name="scaleX">The value for the scale in X.</param>
        /// <param name="scaleY">The value for the scale in Y.</param>
        /// <param name="origin">The origin (fixed point).</param>
        public void Scale(float scaleX, float scaleY, Point2D origin)
        {
            // A scale of 1 in both directions, or an empty line, changes nothing and raises no
            // events.
            if (scaleX != 1 || scaleY != 1)
            {
                if (!this.IsEmpty)
                {
                    // Whatever GenericGeometry2D.Scale returns is cast to Line; any other type
                    // throws InvalidCastException.
                    Line line = (Line)GenericGeometry2D.Scale(this, scaleX, scaleY, origin);
                    this.StartPoint = line.StartPoint;
                    this.EndPoint = line.EndPoint;
                }
            }
        }

        /// <summary>Serializes the object using the given archive.</summary>
        [Description("Serializes the object using the given archive.")]
        public virtual void Serialize(StructuredSerializationArchive archive)
        {
            // Write the version number.
            archive.WriteVersion(1, 0, 0, 0);

            // The order and version must stay in step with Deserialize.
            DomSerializationHelper.WritePoint2D(archive, this.startPoint);
            DomSerializationHelper.WritePoint2D(archive, this.endPoint);
        }

        /// <summary>Sets the unit type of the nodes.</summary>
        /// <param name="unitType">The unit type.</param>
        public void SetUnitType(MeasurementUnitType unitType)
        {
            // Acts on the fields directly, so no change events are raised.
            this.startPoint.SetUnitType(unitType);
            this.endPoint.SetUnitType(unitType);
        }

        /// <summary>Converts the current line to an arc.</summary>
        /// <returns>A new arc.</returns>
        public Arc ToArc()
        {
            Rectangle2D rect = Rectangle2D.NormalizeRectangle(Rectangle2D.FromLTRB(
                this.startPoint.X, this.startPoint.Y, this.endPoint.X, this.endPoint.Y));
            Point2D center = rect.Center;

            float sweepAngle = 180;
            // The base angle is the direction from the centre to the (Right, Bottom) corner,
            // converted from radians to degrees. A zero-width box gives 90 degrees without
            // dividing by zero; a zero height gives atan(0) = 0.
            float startAngle = rect.Width.IsEmpty ? 90 :
                (float)Angle.ConvertValue(
                Math.Atan((rect.Bottom - center.Y).Millimeter / (rect.Right - center.X).Millimeter), 
                AngleUnitType.Radian, 
                AngleUnitType.Degree);

            // The base angle is mirrored to the corner where the start point sits: at Right only
            // it becomes 360 - a, at Bottom only 180 - a, and at neither 180 + a. Example: start
            // (0,0) and end (4,4) mm give a = atan(2 / 2) = 45, and a start at neither Right nor
            // Bottom gives 225.
            if (this.startPoint.X != rect.Right || this.startPoint.Y != rect.Bottom)
            {
                if (this.startPoint.X == rect.Right)
                    startAngle = 360 - startAngle;
                else if (this.startPoint.Y == rect.Bottom)
                    startAngle = 180 - startAngle;
                else
                    startAngle = 180 + startAngle;
            }

            // Width and height are both the full segment length, so the bounding shape is a
            // circle.
            IMeasurementUnit radius = new Line(this.startPoint, this.endPoint).Length;
            return new Arc(Rectangle2D.FromCenter(center, new Size2D(radius, radius)), startAngle, sweepAngle);
        }

        /// <summary>
		///		Converts the current line to a bezier curve.
		/// </summary>
		/// <returns>A new bezier curve.</returns>
		public BezierCurve ToBezierCurve()
		{
			// All four points lie on the segment, so the curve stays straight.
			Point2D linePoint = this.CenterPoint;
			return new BezierCurve(this.startPoint, this.endPoint, linePoint, linePoint);
		}

        /// <summary>
		///		Converts the current line to a cardinal curve.
		/// </summary>
		/// <returns>A new cardinal curve.</returns>
		public CardinalCurve ToCardinalCurve()
		{
			CardinalCurve curve = new CardinalCurve();
			curve.Add(this.startPoint);
			curve.Add(this.CenterPoint);
			curve.Add(this.endPoint);
			return curve;
		}

        /// <summary>
		///		Converts the current line to a circular arc.
		/// </summary>
		/// <returns>A new circular arc.</returns>
		public CircularArc ToCircularArc()
		{
			return new CircularArc(this.startPoint, this.endPoint, this.CenterPoint);
		}

        /// <summary>
		///		Converts the current line to a curve.
		/// </summary>
		/// <returns>A new curve.</returns>
		public Curve ToCurve()
		{
			return new Curve(this.startPoint, this.endPoint, this.CenterPoint);
		}

        /// <summary>
		///		Converts the current line to an element.
		/// </summary>
		/// <returns>A new element.</returns>
		public Element ToElement()
		{
            return new ElementLine(this);
		}

        /// <summary>
		///		Converts the current line to a path.
		/// </summary>
		/// <returns>A new path.</returns>
		public Path ToPath()
		{
            return GenericGeometry2D.ConvertToPath(this, false);
		}

        /// <summary>
		///		Converts the current line to a polyspline.
		/// </summary>
		/// <returns>A new polyspline.</returns>
		public Polyspline ToPolyspline()
		{
			return GenericGeometry2D.ConvertToPolyspline(this);
		}

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the object.</returns>
        public override string ToString()
        {
            return TypeDescriptor.GetConverter(typeof(Line)).ConvertToString(this);
        }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <param name="culture">CultureInfo object to format the string.</param>
        /// <returns>A string that represents the object.</returns>
        public string ToString(System.Globalization.CultureInfo culture)
        {
            return TypeDescriptor.GetConverter(typeof(Line)).ConvertToString(null, culture, this);
        }

        /// <summary>
        /// Always returns a new Line and leaves this one unchanged.
        /// </summary>
        public IGeometryPrimitive Transform(TransformOperationQueue transforms)
        {
            if (transforms == null)
                throw new ArgumentNullException("transforms");

            Point2D[] points = new Point2D[] { this.startPoint, this.endPoint };
            transforms.TransformPoints(points);
            return new Line(points[0], points[1]);
        }
        #endregion

        #region Public Properties

        [Browsable(false)]
        [Hookable(false)]
        public Angle Angle
        {
            get
            {
                // A zero-length line has no direction, so 0 degrees is returned.
                if (this.Length.IsEmpty)
                    return Angle.Degree0;

                Rectangle2D rect = Rectangle2D.NormalizeRectangle(
                    Rectangle2D.FromCenter(this.startPoint, new Size2D(
                    this.endPoint.X - this.startPoint.X, this.endPoint.Y - this.startPoint.Y)));

                return Arc.CalculateAngle(this.endPoint, rect);
            }
        }

        [Recordable(false)]
        [Browsable(false)]
        public Rectangle2D Bounds
        {
            get
            {
                return GenericGeometry2D.GetBounds(this, false);
            }
        }

        [Browsable(false)]
        [Hookable(false)]
        public Point2D CenterPoint
        {
            get
            {
                // The centre of the normalized box is the segment midpoint; for example,
                // (0,0)-(10,4) gives (5,2).
                return Rectangle2D.NormalizeRectangle(Rectangle2D.FromLTRB(this.startPoint.X, 
                    this.startPoint.Y, this.endPoint.X, this.endPoint.Y)).Center;
            }
        }

        [Browsable(false)]
        public bool Closed
        {
            get
            {
                return false;
            }
        }

        /// <summary>The deserializing flag for the object.</summary>
        [Description("The deserializing flag for the object.")]
        [Browsable(false)]
        public bool Deserializing
        {
            get { return deserializing; }
            set { this.deserializing = value; }
        }

        public static Line Empty
        {
            get
            {
                // Returns a new instance on each call, so changing the returned line never affects
                // later reads of Empty.
                return new Line(Point2D.Empty, Point2D.Empty);
            }
        }

        /// <summary>The end point of the line.</summary>
        [RecordingCollapsible(true)]
        [Description("End point of the line.")]
        [Recordable(true)]
        public Point2D EndPoint
        {
            get
            {
                return this.endPoint;
            }
            set
            {
                // Setting an equal point raises nothing. Changing fires before the field is
                // written and Changed fires after.
                if (this.endPoint != value)
                {
                    this.RaisePropertyChangingEvent("EndPoint");
                    this.endPoint = value;
                    this.RaisePropertyChangedEvent("EndPoint");
                }
            }
        }

        [Browsable(false)]
        public bool IsEmpty
        {
            get
            {
                // Both endpoints must be Empty for the line to count as empty.
                return this.startPoint.IsEmpty && this.endPoint.IsEmpty;
            }
        }

        [Hookable(false)]
        [Browsable(false)]
        public MeasurementUnit Length
        {
            get
            {
                MeasurementUnit diffX = MeasurementUnit.Empty;

                // The differences are taken as larger minus smaller, so they are never negative.
                if (this.startPoint.X < this.endPoint.X)
                    diffX = this.endPoint.X - this.startPoint.X;
                else
                    diffX = this.startPoint.X - this.endPoint.X;

                MeasurementUnit diffY = MeasurementUnit.Empty;

                if (this.startPoint.Y < this.endPoint.Y)
                    diffY = this.endPoint.Y - this.startPoint.Y;
                else
                    diffY = this.startPoint.Y - this.endPoint.Y;

                // Both differences are brought to the line's unit type before squaring; when units
                // are mixed, that is the start point's type. Example: (0,0)-(3,4) mm gives sqrt(9
                // + 16) = 5 mm.
                MeasurementUnitType type = this.GetUnitType();

                diffX = new MeasurementUnit(MeasurementUnit.ConvertValue(diffX, type), type);
                diffY = new MeasurementUnit(MeasurementUnit.ConvertValue(diffY, type), type);

                return new MeasurementUnit(Math.Sqrt(MeasurementUnit.ConvertValue(
                    diffX * diffX + diffY * diffY, type)), type);
            }
        }

        /// <summary>The start point of the line.</summary>
        [Recordable(true)]
        [Description("Starting point of the line.")]
        [RecordingCollapsible(true)]
        public Point2D StartPoint
        {
            get
            {
                return this.startPoint;
            }
            set
            {
                if (this.startPoint != value)
                {
                    this.RaisePropertyChangingEvent("StartPoint");
                    this.startPoint = value;
                    this.RaisePropertyChangedEvent("StartPoint");
                }
            }
        }

        #endregion

        #region Events

        /// <summary>The PropertyChanged event, raised after any object property value has been changed.</summary>
        [Description("The PropertyChanged event, raised after any object property value has been changed.")]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The PropertyChanging event, raised when any object property value is about to be changed.</summary>
        [Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
        public event PropertyChangedEventHandler PropertyChanging;

        #endregion

        #endregion

        #region Private fields

        /// <summary>The deserializing flag for deserialization.</summary>
        [Description("The deserializing flag for deserialization.")]
        private bool deserializing = false;

        /// <summary>End point of the line.</summary>
        private Point2D endPoint;

        /// <summary>Starting point of the line.</summary>
        private Point2D startPoint;

        #endregion
    }
}
