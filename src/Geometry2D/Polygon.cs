/*
 * Treats a Point2DCollection as a closed polygon, where the last point joins back to the first and
 * index arithmetic wraps modulo Count. Fewer than three points count as empty: containment, path
 * and render calls then return early or false, while BreakSide and GetSide throw. GetVertexType
 * builds on GetDirection and GetArea, and IsConvex calls GetVertexType for each vertex. The
 * interface Transform and Invert return new polygons. The inherited Scale, used by the Width and
 * Height setters, changes this polygon in place.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Geometry2D
{
    public class Polygon : Point2DCollection, IGeometry2DPrimitive, IGeometryPrimitive, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Every public constructor passes 3 as the editor minimum; the private archive constructor
        /// leaves it at the default of 0.
        /// </summary>
        public Polygon() : base(3)
        {
        }

        [Description("Constructor.")]
        Polygon(StructuredDeserializationArchive archive) : base(archive)
        {
        }

        public Polygon(Point2D[] array, int index) : base(array, index, 3)
        {
        }

        public Polygon(PointF[] array, MeasurementUnitType unitType, int index) :
          base(array, unitType, index, 3)
        {
        }

        public Polygon(PointF[] array, float dpiX, float dpiY, int index) :
          base(array, dpiX, dpiY, index, 3)
        {
        }

        #endregion

        #region Geometric Methods

        public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType)
        {
            AddToGraphicsPath(path, unitType, false);
        }

        /// <summary>
        /// Converts the points to PointF in unitType and adds them as one closed figure; SetMarkers
        /// then marks the end of that figure as a section boundary in the path. A polygon with
        /// fewer than three points adds nothing.
        /// </summary>
        public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType, bool flatten)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            if (IsEmpty)
            {
                return;
            }

            PointF[] points = new PointF[this.Count];
            this.CopyTo(points, unitType, 0);
            path.AddPolygon(points);
            path.SetMarkers();
        }

        /// <summary>
        /// Inserts breakPoint right after point index, so side index, from point index to the next
        /// point, becomes two sides meeting at breakPoint. For the last index the insert lands at
        /// Count, so the new point sits on the closing side before the wrap back to point 0.
        /// </summary>
        public void BreakSide(int index, Point2D breakPoint)
        {
            if (IsEmpty)
            {
                throw new Exception("This polygon is empty");
            }
            List.Insert(index + 1, breakPoint);
        }

        /// <summary>
        /// Hides the base Clone so the copy is a Polygon. Because Polygon lists ICloneable again,
        /// ICloneable.Clone also maps here, while a call through a Point2DCollection variable still
        /// reaches the base version.
        /// </summary>
        public new object Clone()
        {
            Polygon cloned = new Polygon();
            foreach (Point2D point in this.List)
            {
                cloned.InnerList.Add(point);
            }
            return cloned;
        }

        /// <summary>
        /// Removes the points strictly inside the run of sides from indexFirstSide to
        /// indexLastSide, so those sides merge into one side from point indexFirstSide to point
        /// indexLastSide + 1; equal indices change nothing. Example with 6 points: sides 1 to 3
        /// remove points 2 and 3, leaving 0, 1, 4, 5. When indexLastSide &lt; indexFirstSide the
        /// run wraps: sides 4 to 1 first remove point 5, then take index 0 twice to remove points 0
        /// and 1, leaving 2, 3, 4.
        /// </summary>
        public void CollapseSides(int indexFirstSide, int indexLastSide)
        {
            if (indexFirstSide != indexLastSide)
            {
                if (indexLastSide < indexFirstSide)
                {
                    for (int i = this.Count - indexFirstSide - 1; i > 0; i--)
                    {
                        List.RemoveAt(indexFirstSide + 1);
                    }
                    for (int i2 = 0; i2 <= indexLastSide; i2++)
                    {
                        List.RemoveAt(0);
                    }
                }
                else
                {
                    for (int i = 0; i < indexLastSide - indexFirstSide; i++)
                    {
                        List.RemoveAt(indexFirstSide + 1);
                    }
                }
            }
        }

        public bool Contains(Point2D point)
        {
            // Polygons with fewer than three points return false here, before GenericGeometry2D is
            // called; the other containment checks do the same.
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.Contains(this, point);
        }

        public bool Contains(Point2D point, IMeasurementUnit outlineWeight)
        {
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.Contains(this, point, outlineWeight);
        }

        public bool ContainsOnOutline(Point2D point)
        {
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.ContainsOnOutline(this, point);
        }

        public bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
        {
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
        }

        public void CopyFrom(Polygon source)
        {
            base.CopyFrom(source);
        }

        void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
        {
            // as Polygon turns any other primitive type into null, which the base CopyFrom rejects
            // with an ArgumentNullException for source.
            this.CopyFrom(primitive as Polygon);
        }

        /// <summary>
        /// Unlike the inherited Transform, this leaves the polygon unchanged and returns a new
        /// Polygon built from a transformed copy of its points. It always returns a new polygon,
        /// even when the queue is empty.
        /// </summary>
        IGeometryPrimitive IGeometryPrimitive.Transform(TransformOperationQueue transforms)
        {
            if (transforms == null)
            {
                throw new ArgumentNullException("transforms");
            }

            Point2D[] points = new Point2D[this.Count];
            this.CopyTo(points, 0);
            transforms.TransformPoints(points);
            Polygon polygon = new Polygon();
            for (int i = 0; i < points.Length; i++)
            {
                polygon.Add(points[i]);
            }
            return polygon;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // If the object is not a polygon return false
            if (!(obj is Polygon))
            {
                return false;
            }
            Polygon otherPolygon = (Polygon)obj;

            // If the polygons do not have the same number of points return false
            if (this.Count != otherPolygon.Count)
            {
                return false;
            }

            // If the polygons do not have the same points return false
            for (int i = 0; i < this.Count; i++)
            {
                if (!this[i].Equals(otherPolygon[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Get the area of the polygon (in square millimeters).
        /// </summary>
        /// <returns>The area of the polygon (in square millimeters).</returns>
        public double GetArea()
        {
            return GetArea(MeasurementUnitType.Millimeter);
        }

        /// <summary>
        /// Get the area of the polygon (in square <paramref name="unitType" />.
        /// </summary>
        /// <param name="unitType">The <see cref="MeasurementUnitType" /> to be used.</param>
        /// <returns>The area of the polygon (in square <paramref name="unitType" />.</returns>
        public double GetArea(MeasurementUnitType unitType)
        {
            // Shoelace sum over each side from point i to the wrapped next point; the halved
            // result is signed by point order. Example: (0,0),(1,0),(1,1),(0,1) give side terms 0,
            // 1, 1, 0, so the sum 2 halves to 1, and the reverse order gives -1. With no points
            // the loop is skipped and 0 is returned.
            MeasurementUnit localResult = new MeasurementUnit(0, unitType);
            for (int i = 0; i < this.Count; ++i)
            {
                int j = (i + 1) % this.Count;
                localResult += this[i].X * this[j].Y;
                localResult -= this[i].Y * this[j].X;
            }

            return localResult.Value / 2;
        }

        /// <summary>
        /// Votes over every corner. For points i, j = i+1 and k = i+2, all wrapped, the cross
        /// product of edges i→j and j→k adds 1 to count when positive and subtracts 1 when
        /// negative. More positive turns give Clockwise, more negative turns give CounterClockwise,
        /// and a tie gives Singular, as do no points or only collinear ones. Example:
        /// (0,0),(1,0),(1,1),(0,1) scores +1 at all four corners, so count 4 means Clockwise;
        /// GetArea gives +1 for the same order.
        /// </summary>
        public PolygonDirection GetDirection()
        {
            int count = 0;

            for (int i = 0; i < this.Count; i++)
            {
                int j = (i + 1) % this.Count;
                int k = (i + 2) % this.Count;
                MeasurementUnit z = (this[j].X - this[i].X) * (this[k].Y - this[j].Y);
                z -= (this[j].Y - this[i].Y) * (this[k].X - this[j].X);

                // A zero cross product (collinear points) counts as neither turn.
                if (z.Value > 0)
                {
                    count++;
                }
                else if (z.Value < 0)
                {
                    count--;
                }
            }

            if (count > 0)
            {
                return PolygonDirection.Clockwise;
            }
            else if (count < 0)
            {
                return PolygonDirection.CounterClockwise;
            }

            return PolygonDirection.Singular;
        }

        /// <summary>
        /// Equals compares points, and the hash is built from the same points in order, so equal
        /// polygons hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return GetPointsHashCode();
        }

        public Line GetSide(int index)
        {
            if (IsEmpty)
            {
                throw new Exception("This polygon is empty");
            }
            if (index == this.Count - 1)
            {
                return new Line(EndPoint, StartPoint);
            }
            else
            {
                return new Line(this[index], this[index + 1]);
            }
        }

        /// <summary>
        /// Compares the signed area of the triangle a vertex forms with its wrapped neighbours
        /// against the polygon's direction; a Singular polygon gives Unknown. In a Clockwise
        /// polygon a positive triangle area is Convex, in a CounterClockwise one a negative area
        /// is, and a zero area from collinear neighbours is Concave in both. Example: in the square
        /// above, vertex 1 forms (0,0),(1,0),(1,1) with area 0.5, so it is Convex. index must lie
        /// in 0..Count-1.
        /// </summary>
        public PolygonVertexType GetVertexType(int index)
        {
            PolygonDirection direction = this.GetDirection();

            if (direction == PolygonDirection.Singular)
            {
                return PolygonVertexType.Unknown;
            }

            int previousIndex = index - 1 < 0 ? this.Count - 1 : index - 1;
            int nextIndex = (index + 1) % this.Count;
            Polygon tempPolygon = new Polygon(new Point2D[] { this[previousIndex], this[index], this[nextIndex] }, 0);
            double tempNonSingularArea = tempPolygon.GetArea();

            if (direction == PolygonDirection.CounterClockwise)
            {
                if (tempNonSingularArea >= 0)
                {
                    return PolygonVertexType.Concave;
                }
                else
                {
                    return PolygonVertexType.Convex;
                }
            }
            else
            {
                if (tempNonSingularArea <= 0)
                {
                    return PolygonVertexType.Concave;
                }
                else
                {
                    return PolygonVertexType.Convex;
                }
            }
        }

        /// <summary>
        /// Returns null when InvertPoints reports that the queue could not be inverted; otherwise
        /// it returns a new Polygon from the inverted copy and leaves this one unchanged.
        /// </summary>
        public IGeometryPrimitive Invert(TransformOperationQueue transforms)
        {
            if (transforms == null)
            {
                throw new ArgumentNullException("transforms");
            }

            bool inverted;
            Point2D[] points = new Point2D[this.Count];
            this.CopyTo(points, 0);
            transforms.InvertPoints(points, out inverted);
            if (!inverted)
            {
                return null;
            }
            Polygon polygon = new Polygon();
            for (int i = 0; i < points.Length; i++)
            {
                polygon.Add(points[i]);
            }
            return polygon;
        }

        /// <summary>
        /// A Singular polygon returns false. Each GetVertexType call recomputes GetDirection over
        /// all points, so the loop does work proportional to Count squared.
        /// </summary>
        public static bool IsConvex(Polygon polygon)
        {
            if (polygon.GetDirection() == PolygonDirection.Singular)
            {
                return false;
            }

            for (int i = 0; i < polygon.Count; i++)
            {
                if (polygon.GetVertexType(i) == PolygonVertexType.Concave)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A Singular polygon counts as self-intersecting. Each side i→i+1 is tested against every
        /// other side except itself and the two sides that share an endpoint with it. In a triangle
        /// all other sides are skipped, so only the Singular check can return true. Each
        /// non-adjacent pair is tested twice, once from each side.
        /// </summary>
        public static bool IsSelfIntersecting(Polygon polygon)
        {
            if (polygon.GetDirection() == PolygonDirection.Singular)
            {
                return true;
            }

            for (int i = 0; i < polygon.Count; i++)
            {
                int nextIndex = (i + 1) % polygon.Count;
                int previousIndex = (i - 1 < 0) ? polygon.Count - 1 : i - 1;
                Line currentLine = new Line(polygon[i], polygon[nextIndex]);

                for (int j = 0; j < polygon.Count; j++)
                {
                    if (j == i || j == nextIndex || j == previousIndex)
                    {
                        continue;
                    }

                    int nextIndex2 = (j + 1) % polygon.Count;
                    Line lineToCheck = new Line(polygon[j], polygon[nextIndex2]);

                    if (currentLine.IntersectsWith(lineToCheck))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool operator ==(Polygon polygon1, Polygon polygon2)
        {
            // Null-aware: both null are equal and one null is not; otherwise Equals compares the
            // points in order.
            return ((object)polygon1 == null && (object)polygon2 == null) ||
                ((object)polygon1 != null && (object)polygon2 != null && polygon1.Equals(polygon2));
        }

        public static bool operator !=(Polygon polygon1, Polygon polygon2)
        {
            if ((object)polygon1 == null && (object)polygon2 == null)
            {
                return false;
            }
            return ((object)polygon1 == null || (object)polygon2 == null || !polygon1.Equals(polygon2));
        }

        /// <summary>
        /// Points are converted to the graphics object's own unit type before filling. Polygons
        /// with fewer than three points draw nothing, and RenderOutline follows the same steps.
        /// </summary>
        public void RenderFill(IRenderGraphics graphics)
        {
            if (IsEmpty)
            {
                return;
            }

            PointF[] points = new PointF[this.Count];
            this.CopyTo(points, graphics.UnitType, 0);
            graphics.FillPolygon(points);
        }

        public void RenderOutline(IRenderGraphics graphics)
        {
            if (IsEmpty)
            {
                return;
            }

            PointF[] points = new PointF[this.Count];
            this.CopyTo(points, graphics.UnitType, 0);
            graphics.DrawPolygon(points);
        }

        /// <summary>
        /// Copies the points in order into a new curve; the polygon itself is unchanged.
        /// </summary>
        public ClosedCardinalCurve ToClosedCardinalCurve()
        {
            ClosedCardinalCurve closedCurve = new ClosedCardinalCurve();
            for (int i = 0; i < this.Count; i++)
            {
                closedCurve.Add(this[i]);
            }

            return closedCurve;
        }

        public Element ToElement()
        {
            return new ElementPolygon(this);
        }

        /// <summary>
        /// Adds each point in order; no extra copy of the first point is appended at the end.
        /// </summary>
        public Lines ToLines()
        {
            Lines lines = new Lines();
            for (int i = 0; i < this.Count; i++)
            {
                lines.Add(this[i]);
            }

            return lines;
        }

        public Path ToPath()
        {
            return GenericGeometry2D.ConvertToPath(this, false);
        }

        /// <summary>
        /// GetSide supplies sides 0 through Count-2. The closing side from EndPoint back to
        /// StartPoint is not added in the loop, and CloseFigure is called afterwards.
        /// </summary>
        public Polyspline ToPolyspline()
        {
            Polyspline polyspline = new Polyspline();
            for (int i = 0; i < this.Count - 1; i++)
            {
                Line side = GetSide(i);
                polyspline.AddToTail(side);
            }
            polyspline.CloseFigure();

            return polyspline;
        }

        #endregion

        #region Properties

        // Readonly.
        [Recordable(false)]
        [Browsable(false)]
        public Rectangle2D Bounds
        {
            // Recomputed from the points on every read, including each Width or Height read.
            get
            {
                return GenericGeometry2D.GetBounds(this, false);
            }
        }

        IMeasurementUnit IGeometry2DPrimitive.Height
        {
            get { return (IMeasurementUnit)Bounds.Height; }
            set
            {
                // Avoid too many calculation when value and height are identical
                if ((object)((IGeometry2DPrimitive)this).Height == (object)value)
                {
                    return;
                }
                // Calculation will fail if resizing to/from a zero size.
                if ((value.Value == 0) || (((IGeometry2DPrimitive)this).Height.Value == 0))
                {
                    return;
                }

                // The factor from value and the current height is applied to Y only, with 1 for X,
                // around the bounds centre. The inherited Scale rewrites the points in place.
                float factor = (float)new Scale(value, ((IGeometry2DPrimitive)this).Height).Value;
                Point2D polygonCenter = Bounds.Center;
                this.Scale(1, factor, polygonCenter);
            }
        }

        IMeasurementUnit IGeometry2DPrimitive.Width
        {
            get { return (IMeasurementUnit)Bounds.Width; }
            set
            {
                // Avoid too many calculation when value and width are identical
                if ((object)((IGeometry2DPrimitive)this).Width == (object)value)
                {
                    return;
                }

                // Calculation will fail if resizing to/from a zero size.
                if ((value.Value == 0) || (((IGeometry2DPrimitive)this).Width.Value == 0))
                {
                    return;
                }

                // Mirrors the Height setter with the axes swapped: X scales by the factor and Y by
                // 1, around the bounds centre.
                float factor = (float)new Scale(value, ((IGeometry2DPrimitive)this).Width).Value;
                Point2D polygonCenter = Bounds.Center;
                this.Scale(factor, 1, polygonCenter);
            }
        }

        [Hookable(false)]
        [Browsable(false)]
        [Recordable(false)]
        public Point2D EndPoint
        {
            // Returns Point2D.Empty when there are no points, else the last point, which GetSide
            // pairs with StartPoint for the closing side.
            get
            {
                if (Count == 0)
                {
                    return Point2D.Empty;
                }
                else
                {
                    return this[Count - 1];
                }
            }
            set
            {
                if (Count == 0)
                {
                    this[0] = value;
                    this[1] = value;
                }
                else
                {
                    this[Count - 1] = value;
                }
            }
        }

        [Browsable(false)]
        public bool IsEmpty
        {
            // Fewer than three points cannot enclose an area, so the polygon counts as empty and
            // most geometric and render methods return early.
            get { return Count < 3; }
        }

        [Browsable(false)]
        [Hookable(false)]
        [Recordable(false)]
        public Point2D StartPoint
        {
            get
            {
                if (Count == 0)
                {
                    return Point2D.Empty;
                }
                else
                {
                    return this[0];
                }
            }
            set
            {
                if (Count == 0)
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
    }
}
