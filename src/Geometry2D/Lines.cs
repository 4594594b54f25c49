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
    ///		Represents a graphics primitive connecting multple points with a collection of interconnecting lines.
    /// </summary>
    public class Lines : Point2DCollection, IGeometry1DPrimitive, ICloneable
	{
        #region Public interface

        #region Constructors

        /// <summary>Creates a new instance of the polyline object.</summary>
        public Lines() : base(2)
        {
        }

        /// <summary>Creates a new instance of the polyline object and initializes an object
        /// from the specified archive.</summary>
        /// <param name="archive">Structured deserialization archive.</param>
        [Description("Constructor.")]
        private Lines(StructuredDeserializationArchive archive) : base(archive)
        {
        }

        public Lines(Point2D[] array, int index) : base(array, index, 2)
        {
        }

        public Lines(PointF[] array, MeasurementUnitType unitType, int index) : base(array, unitType, index, 2)
        {
        }

        public Lines(PointF[] array, float dpiX, float dpiY, int index) : base(array, dpiX, dpiY, index, 2)
        {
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
        /// <param name="flatten">If true it will add flatten curves (beziercurve).</param>
        public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType, bool flatten)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            // Needs at least two points. The points are converted to the requested unit and added
            // as one connected figure.
            if (!this.IsEmpty)
            {
                PointF[] points = new PointF[this.Count];
                this.CopyTo(points, unitType, 0);
                path.AddLines(points);

                // The marker ends this polyline's section of the path.
                path.SetMarkers();
            }
        }

        /// <summary>Divides the polyline into two.</summary>
        /// <param name="index">Index number of the first point.</param>
        /// <param name="breakPoint">The point to use for the break point.</param>
        public void BreakLine(int index, Point2D breakPoint)
        {
            if (index < 0 || index >= this.LineCount)
                throw new ArgumentOutOfRangeException("index");

            // The index is a segment index from 0 to LineCount - 1. The point is inserted after
            // it, splitting that segment in two. Example: A,B,C with BreakLine(0, P) gives
            // A,P,B,C.
            this.Insert(index + 1, breakPoint);
        }

        /// <summary>Creates an exact copy of this object.</summary>
        /// <returns>The Object this method creates, cast as an object.</returns>
        public object Clone()
        {
            Lines result = new Lines();

            foreach (Point2D point in this.List)
                result.InnerList.Add(point);

            return result;
        }

        /// <summary>Collapses lines into one.</summary>
        /// <param name="indexFirstLine">Index number of the first point.</param>
        /// <param name="indexLastLine">Index number of the last point.</param>
        public void CollapseLines(int indexFirstLine, int indexLastLine)
        {
            // Equal indices return at once, before any range check.
            if (indexFirstLine != indexLastLine)
            {
                if (indexFirstLine < 0 || indexFirstLine >= this.LineCount)
                    throw new ArgumentOutOfRangeException("indexFirstLine");

                if (indexLastLine < 0 || indexLastLine >= this.LineCount)
                    throw new ArgumentOutOfRangeException("indexLastLine");

                if (indexLastLine < indexFirstLine)
                    throw new ArgumentException("indexLastLine must be larger than indexFirstLine");

                // Removes the indexLastLine - indexFirstLine points that follow indexFirstLine;
                // each removal shifts the next point into the same slot. Example: P0..P5 with
                // CollapseLines(1,3) removes P2 and P3, leaving P0,P1,P4,P5, and segment 1 now
                // runs from P1 to P4.
                for (int i = 0; i < indexLastLine - indexFirstLine; i++)
                    this.List.RemoveAt(indexFirstLine + 1);
            }
        }

        /// <summary>Determines whether the specified point is contained 
        /// within these lines by measuring dimensions.</summary>
        /// <param name="point">Point to test against.</param>
        /// <returns>true if point is contained within these lines; otherwise, false.</returns>
        public bool Contains(Point2D point)
        {
            if (this.IsEmpty)
                return false;

            return GenericGeometry2D.Contains(this, point);
        }

        /// <summary>Determines whether the specified point is contained 
        /// within these lines within the limits of the outline weight by measuring dimensions.</summary>
        /// <param name="point">Point to test against.</param>
        /// <param name="outlineWeight">The measurement unit of the weight of the outline.</param>
        /// <returns>true if point is contained within these lines; otherwise, false.</returns>
        public bool Contains(Point2D point, IMeasurementUnit outlineWeight)
        {
            if (this.IsEmpty)
                return false;

            return GenericGeometry2D.Contains(this, point, outlineWeight);
        }

        /// <summary>Determines whether the specified point is contained 
        /// within the outline of these lines by measuring dimensions.</summary>
        /// <param name="point">Point to test against.</param>
        /// <returns>true if point is contained within the outline of these lines; otherwise, false.</returns>
        public bool ContainsOnOutline(Point2D point)
        {
            if (this.IsEmpty)
                return false;

            return GenericGeometry2D.ContainsOnOutline(this, point);
        }

        /// <summary>Determines whether the specified point is contained 
        /// within the outline of these lines within the limits of the outline weight by measuring dimensions.</summary>
        /// <param name="point">Point to test against.</param>
        /// <param name="outlineWeight">The measurement unit of the weight of the outline.</param>
        /// <returns>true if point is contained within the outline of these lines; otherwise, false.</returns>
        public bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
        {
            if (this.IsEmpty)
                return false;

            return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
        }

        /// <summary>Copies the specified source's properties to the current object.</summary>
        /// <param name="source">Source to be copied.</param>
        public void CopyFrom(Lines source)
        {
            // The overloaded == handles null. Through IGeometryPrimitive.CopyFrom, a primitive
            // that is not a Lines arrives as null and throws ArgumentNullException.
            if (source == (Lines)null)
                throw new ArgumentNullException("source");

            base.CopyFrom(source);
        }

        void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
        {
            this.CopyFrom(primitive as Lines);
        }

        IGeometryPrimitive IGeometryPrimitive.Invert(TransformOperationQueue transforms)
        {
            if (transforms == null)
                throw new ArgumentNullException("transforms");

            bool succeeded;
            Point2D[] points = new Point2D[this.Count];
            this.CopyTo(points, 0);
            transforms.InvertPoints(points, out succeeded);

            // Returns null when the points cannot be inverted; this polyline is never changed.
            if (!succeeded)
                return null;

            Lines result = new Lines();

            for (int i = 0; i < points.Length; i++)
                result.Add(points[i]);

            return result;
        }

        IGeometryPrimitive IGeometryPrimitive.Transform(TransformOperationQueue transforms)
        {
            if (transforms == null)
                throw new ArgumentNullException("transforms");

            Point2D[] points = new Point2D[this.Count];
            this.CopyTo(points, 0);
            // Always builds a new polyline and leaves this one unchanged.
            transforms.TransformPoints(points);

            Lines result = new Lines();

            for (int i = 0; i < points.Length; i++)
                result.Add(points[i]);

            return result;
        }

        /// <summary>Determines whether the specified object instances are considered equal.</summary>
        /// <param name="obj">The object to compare to the current instance.</param>
        /// <returns>true if obj is the same instance or if both instances have identical values; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) 
                return false;

            if (!(obj is Lines))
                return false;

            Lines lines = (Lines)obj;

            // Points are compared in order, so a reversed polyline is not equal.
            if (this.Count != lines.Count)
                return false;

            for (int i = 0; i < this.Count; i++)
            {
                if (!this[i].Equals(lines[i]))
                    return false;
            }

            return true;
        }

        /// <summary>Returns the hash code for this instance.</summary>
        /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
        public override int GetHashCode()
        {
            return GetPointsHashCode();
        }

        /// <summary>Gets the line defined by the two points specified by
        /// the specified line index.</summary>
        /// <param name="index">The index of the line.</param>
        /// <returns>A new line.</returns>
        public Line GetLine(int index)
        {
            if (index < 0 || index >= this.LineCount)
                throw new ArgumentOutOfRangeException("index");

            // Segment i runs from point i to point i + 1. The returned Line is a separate object,
            // so setting its points does not write back here.
            return new Line(this[index], this[index + 1]);
        }

        public static bool operator ==(Lines polyline1, Lines polyline2)
        {
            if (((object)polyline1 == null) && ((object)polyline2 == null))
                return true;
            else if (((object)polyline1 != null) && ((object)polyline2 != null))
                return (polyline1.Equals(polyline2));

            return false;
        }

        public static bool operator !=(Lines polyline1, Lines polyline2)
        {
            if (((object)polyline1 == null) && ((object)polyline2 == null))
                return false;
            else if (((object)polyline1 != null) && ((object)polyline2 != null))
                return (!polyline1.Equals(polyline2));

            return true;
        }

        /// <summary>Removes the line from the polyline.</summary>
        /// <param name="indexLine">The index of the line to be removed.</param>
        public void RemoveLine(int indexLine)
        {
            if (indexLine < 0 || indexLine >= this.LineCount)
                throw new ArgumentOutOfRangeException("indexLine");

            // Removing segment i drops its start point, which joins the previous point straight to
            // the next one; for the last segment the end point is dropped instead. Example:
            // A,B,C,D with RemoveLine(1) gives A,C,D, and RemoveLine(2) gives A,B,C.
            if (indexLine == this.LineCount - 1)
                this.List.RemoveAt(indexLine + 1);
            else
                this.List.RemoveAt(indexLine);
        }

        /// <summary>Renders the area enclosed by the points.</summary>
        /// <param name="graphics">The graphics object the area is filled on.</param>
        public void RenderFill(IRenderGraphics graphics)
        {
            if (!this.IsEmpty)
            {
                PointF[] points = new PointF[this.Count];
                this.CopyTo(points, graphics.UnitType, 0);
                // Fills the area spanned by the points even though Closed reports false.
                graphics.FillPolygon(points);
            }
        }

        /// <summary>Renders the outline of the lines.</summary>
        /// <param name="graphics">The graphics object the lines are drawn on.</param>
        public void RenderOutline(IRenderGraphics graphics)
        {
            if (!this.IsEmpty)
            {
                PointF[] points = new PointF[this.Count];
                this.CopyTo(points, graphics.UnitType, 0);
                graphics.DrawLines(points);
            }
        }

        public IGeometry1DPrimitive ReverseStartAndEndPoints()
        {
            Lines result = new Lines();

            // Builds a new polyline in reverse order and leaves this one unchanged.
            for (int i = this.Count - 1; i >= 0; i--)
                result.Add(this[i]);

            return result;
        }

        /// <summary>
        ///		Converts the current lines to a cardinal curve.
        /// </summary>
        /// <returns>A new cardinal curve.</returns>
        public CardinalCurve ToCardinalCurve()
        {
            CardinalCurve result = new CardinalCurve();

            for (int i = 0; i < this.Count; i++)
                result.Add(this[i]);

            // A single segment gets its midpoint inserted, giving three points, as
            // Line.ToCardinalCurve does.
            if (this.Count == 2)
            {
                Point2D linePoint = new Line(this.StartPoint, this.EndPoint).CenterPoint;
                result.Insert(1, linePoint);
            }

            return result;
        }

        /// <summary>
		///		Converts the current polyline to an element.
		/// </summary>
		/// <returns>A new element.</returns>
		public Element ToElement()
		{
            return new ElementLines(this);
		}

        /// <summary>
		///		Converts the current lines to a path.
		/// </summary>
		/// <param name="closeFigure">Closes the figure.</param>
		/// <returns>A new path.</returns>
		public Path ToPath(bool closeFigure)
		{
			return GenericGeometry2D.ConvertToPath(this, closeFigure);
		}

        /// <summary>
		///		Converts the current lines to a polygon.
		/// </summary>
		/// <returns>A new polygon.</returns>
		public Polygon ToPolygon()
		{
			Polygon polygon = new Polygon();

			for (int i = 0; i < this.Count; i++)
			{
				// The final point is dropped only when there are more than three points and the
				// polyline returns to its start, so the polygon does not repeat its first vertex.
				// Example: A,B,C,A gives A,B,C, while A,B,A keeps all three points.
				if (i != this.Count - 1 || this.Count <= 3 || this.StartPoint != this.EndPoint)
					polygon.Add(this[i]);
			}

			return polygon;
		}

        /// <summary>
		///		Converts the current polyline to a polyspline.
		/// </summary>
		/// <returns>A new polyspline.</returns>
		public Polyspline ToPolyspline()
		{
			Polyspline polyspline = new Polyspline();

			// Appends one Line per segment, in order; fewer than two points give an empty
			// polyspline.
			for (int i = 0; i < this.LineCount; i++)
			{
				Line line = this.GetLine(i);
				polyspline.AddToTail(line);
			}

			return polyspline;
		}
        #endregion

        #region Public Properties

        /// <summary>The bounds of the geometry primitive.</summary>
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
        public bool Closed
        {
            get
            {
                // Always false, even when the last point equals the first.
                return false;
            }
        }

        /// <summary>Gets or sets the end point of the line.</summary>
        [Hookable(false)]
        [Browsable(false)]
        [Recordable(false)]
        public Point2D EndPoint
        {
            get
            {
                if (this.Count == 0)
                    return Point2D.Empty;

                // LineCount equals the last index; with a single point, this is also the start
                // point.
                return this[this.LineCount];
            }
            set
            {
                // On an empty collection, both index 0 and index 1 receive the value, so start and
                // end coincide.
                if (this.Count == 0)
                {
                    this[0] = value;
                    this[1] = value;
                }
                else
                {
                    this[this.LineCount] = value;
                }
            }
        }

        /// <summary>Determines whether this object has less than one line.</summary>
        [Browsable(false)]
        public bool IsEmpty
        {
            get
            {
                // Fewer than two points, including exactly one, form no segment.
                return this.LineCount < 1;
            }
        }

        /// <summary>The number of lines within the lines.</summary>
        [Browsable(false)]
        public int LineCount
        {
            get
            {
                // Zero points give zero lines rather than -1.
                if (this.Count == 0)
                    return 0;

                return this.Count - 1;
            }
        }

        /// <summary>Gets or sets the start point of the line.</summary>
        [Hookable(false)]
        [Browsable(false)]
        [Recordable(false)]
        public Point2D StartPoint
        {
            get
            {
                if (this.Count == 0)
                    return Point2D.Empty;

                return this[0];
            }
            set
            {
                // On an empty collection, both index 0 and index 1 receive the value, so start and
                // end coincide.
                if (this.Count == 0)
                {
                    this[0] = value;
                    this[1] = value;
                }
                else
                {
                    this[0] = value;
                }
            }
        }

        #endregion

        #endregion
    }
}
