using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Geometry2D;

/// <summary>
/// Defines an elliptical arc: the part of the ellipse bounded by a rectangle that runs from the start angle
/// through the sweep angle. Angles are in degrees, measured clockwise from the x-axis to the point on the
/// ellipse, as GDI+ measures them.
/// </summary>
[TypeConverterAttribute(typeof(ArcConverter))]
[DefaultEvent("PropertyChanged")]
[DefaultProperty("BoundingRectangle")]
public class Arc : IGeometry1DPrimitive, IGeometryPrimitive, ICloneable, IInlineSerialization
{
    #region Implementation fields

    /// <summary>
    /// The arc is stored as the bounding rectangle of its ellipse plus two angles in degrees, like a Pie.
    /// Start and end points are derived from them on every read.
    /// </summary>
    private Rectangle2D boundingRect;

    [Description("The deserializing flag for deserialization.")]
    private bool deserializing;

    private float startAngle;
    private float sweepAngle;

    #endregion

    #region Construction

    /// <summary>
    /// Initializes a new instance of the Arc class with an empty bounding rectangle and zero angles.
    /// </summary>
    public Arc()
    {
        boundingRect = Rectangle2D.Empty;
        startAngle = 0;
        sweepAngle = 0;
    }

    /// <summary>
    /// Constructor used by deserialization.
    /// </summary>
    /// <param name="archive">Reference to dom archive holding serialization data</param>
    [Description("Constructor.")]
    private Arc(StructuredDeserializationArchive archive)
    {
    }

    /// <summary>
    /// Initializes a new instance of the Arc class from the bounding rectangle of its ellipse and the
    /// points where it starts and ends. The arc runs clockwise from the start point to the end point.
    /// </summary>
    /// <param name="boundingRect">The bounding rectangle of the ellipse</param>
    /// <param name="startPoint">Start point of the arc</param>
    /// <param name="endPoint">End point of the arc</param>
    public Arc(Rectangle2D boundingRect, Point2D startPoint, Point2D endPoint)
    {
        this.boundingRect = boundingRect;
        startAngle = (float)CalculateAngle(startPoint, boundingRect).Degree;
        float endAngle = (float)CalculateAngle(endPoint, boundingRect).Degree;
        sweepAngle = NormalizeSweep(endAngle - startAngle, false);
    }

    /// <summary>
    /// Initializes a new instance of the Arc class from the bounding rectangle of its ellipse and its angles.
    /// </summary>
    /// <param name="boundingRect">The bounding rectangle of the ellipse</param>
    /// <param name="startAngle">The start angle in degrees, measured clockwise from the x-axis</param>
    /// <param name="sweepAngle">The sweep angle in degrees, measured clockwise from the start angle</param>
    public Arc(Rectangle2D boundingRect, float startAngle, float sweepAngle)
    {
        this.boundingRect = boundingRect;
        this.startAngle = startAngle;
        this.sweepAngle = sweepAngle;
    }

    #endregion

    #region Events

    /// <summary>
    /// The PropertyChanged event, raised after any object property value has been changed.
    /// </summary>
    [Description("The PropertyChanged event, raised after any object property value has been changed.")]
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The PropertyChanging event, raised when any object property value is about to be changed.
    /// </summary>
    [Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
    public event PropertyChangedEventHandler PropertyChanging;

    #endregion

    #region Static members

    /// <summary>
    /// Describes an empty arc. A new instance is returned on every read.
    /// </summary>
    public static Arc Empty
    {
        get { return new Arc(Rectangle2D.Empty, 0, 0); }
    }

    /// <summary>
    /// Calculates the angle of a point seen from the center of the rectangle, in degrees clockwise from the x-axis.
    /// For a point on the ellipse bounded by the rectangle this is the angle that GDI+ uses for arcs and pies.
    /// </summary>
    /// <param name="point">The point</param>
    /// <param name="rect">The bounding rectangle of the ellipse</param>
    /// <returns>The angle, from 0 up to 360 degrees</returns>
    public static Angle CalculateAngle(Point2D point, Rectangle2D rect)
    {
        MeasurementUnitType unitType = rect.GetUnitType();
        PointF center = rect.Center.ToPointF(unitType);
        PointF pt = point.ToPointF(unitType);
        double dx = (double)pt.X - center.X;
        double dy = (double)pt.Y - center.Y;
        if (dx == 0 && dy == 0)
        {
            return Angle.Empty;
        }

        return new Angle(Math.Atan2(dy, dx) * 180.0 / Math.PI, AngleUnitType.Degree);
    }

    /// <summary>
    /// Calculates the point of the ellipse bounded by the rectangle that lies at the given angle from its center.
    /// </summary>
    /// <param name="angle">The angle, clockwise from the x-axis</param>
    /// <param name="rect">The bounding rectangle of the ellipse</param>
    /// <param name="unitType">The unit type of the result</param>
    /// <returns>The point on the ellipse</returns>
    public static Point2D CalculatePoint(Angle angle, Rectangle2D rect, MeasurementUnitType unitType)
    {
        RectangleF rf = rect.ToRectangleF(unitType);
        double a = rf.Width / 2.0;
        double b = rf.Height / 2.0;
        double t = ToParametric(angle.Radian, a, b);
        return new Point2D(rf.X + a + a * Math.Cos(t), rf.Y + b + b * Math.Sin(t), unitType);
    }

    /// <summary>
    /// Converts the angle of a point seen from the center (polar angle) to the parameter of the ellipse
    /// x = a cos t, y = b sin t at that point.
    /// </summary>
    private static double ToParametric(double polarRadians, double a, double b)
    {
        return Math.Atan2(a * Math.Sin(polarRadians), b * Math.Cos(polarRadians));
    }

    /// <summary>
    /// Brings a sweep into one turn, keeping its direction: 0 up to 360 for a clockwise sweep, -360 up to 0 for a counter clockwise one.
    /// </summary>
    private static float NormalizeSweep(double sweep, bool counterClockwise)
    {
        sweep = sweep % 360.0;
        if (counterClockwise)
        {
            if (sweep > 0)
                sweep -= 360.0;
        }
        else if (sweep < 0)
        {
            sweep += 360.0;
        }
        return (float)sweep;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the bounding rectangle of the ellipse.
    /// </summary>
    [Recordable(true)]
    [Browsable(false)]
    [RecordingCollapsible(true)]
    public Rectangle2D BoundingRectangle
    {
        get { return boundingRect; }
        set
        {
            if (boundingRect != value)
            {
                RaisePropertyChangingEvent("BoundingRectangle");
                boundingRect = value;
                RaisePropertyChangedEvent("BoundingRectangle");
            }
        }
    }

    /// <summary>
    /// Gets or sets the x coordinate of the bounding rectangle.
    /// </summary>
    [Description("X coordinate of the bounding rectangle of the ellipse")]
    public MeasurementUnit X
    {
        get { return boundingRect.X; }
        set
        {
            Rectangle2D rect = boundingRect;
            rect.X = value;
            BoundingRectangle = rect;
        }
    }

    /// <summary>
    /// Gets or sets the y coordinate of the bounding rectangle.
    /// </summary>
    [Description("Y coordinate of the bounding rectangle of the ellipse")]
    public MeasurementUnit Y
    {
        get { return boundingRect.Y; }
        set
        {
            Rectangle2D rect = boundingRect;
            rect.Y = value;
            BoundingRectangle = rect;
        }
    }

    /// <summary>
    /// Gets or sets the width of the bounding rectangle.
    /// </summary>
    [Description("Width of the bounding rectangle of the ellipse")]
    public MeasurementUnit Width
    {
        get { return boundingRect.Width; }
        set
        {
            Rectangle2D rect = boundingRect;
            rect.Width = value;
            BoundingRectangle = rect;
        }
    }

    /// <summary>
    /// Gets or sets the height of the bounding rectangle.
    /// </summary>
    [Description("Height of the bounding rectangle of the ellipse")]
    public MeasurementUnit Height
    {
        get { return boundingRect.Height; }
        set
        {
            Rectangle2D rect = boundingRect;
            rect.Height = value;
            BoundingRectangle = rect;
        }
    }

    /// <summary>
    /// Gets or sets the start angle in degrees, measured clockwise from the x-axis.
    /// </summary>
    [Recordable(true)]
    [RecordingCollapsible(true)]
    [Description("Start angle of the arc. The start angle is measured clockwise from the x-axis to the starting point of the arc and it is defined in degrees.")]
    public float StartAngle
    {
        get { return startAngle; }
        set
        {
            if (startAngle != value)
            {
                RaisePropertyChangingEvent("StartAngle");
                startAngle = value;
                RaisePropertyChangedEvent("StartAngle");
            }
        }
    }

    /// <summary>
    /// Gets or sets the sweep angle in degrees, measured clockwise from the start angle.
    /// </summary>
    [Recordable(true)]
    [RecordingCollapsible(true)]
    [Description("Sweep angle of the arc. The sweep angle is measured clockwise from the start point to the end point of the arc and it is defined in degrees.")]
    public float SweepAngle
    {
        get { return sweepAngle; }
        set
        {
            if (sweepAngle != value)
            {
                RaisePropertyChangingEvent("SweepAngle");
                sweepAngle = value;
                RaisePropertyChangedEvent("SweepAngle");
            }
        }
    }

    /// <summary>
    /// Gets or sets the start point of the arc. Setting it moves the start angle to the angle of the point
    /// and keeps the end point where it is.
    /// </summary>
    [Hookable(false)]
    [Recordable(false)]
    [Browsable(false)]
    public Point2D StartPoint
    {
        get { return CalculatePoint(new Angle(startAngle, AngleUnitType.Degree), boundingRect, GetUnitType()); }
        set
        {
            float endAngle = startAngle + sweepAngle;
            bool full = Math.Abs(sweepAngle) >= 360;
            float newStart = (float)CalculateAngle(value, boundingRect).Degree;
            float newSweep = full ? sweepAngle : NormalizeSweep(endAngle - newStart, sweepAngle < 0);
            StartAngle = newStart;
            SweepAngle = newSweep;
        }
    }

    /// <summary>
    /// Gets or sets the end point of the arc. Setting it changes the sweep angle so the arc ends at the angle
    /// of the point, sweeping in the same direction as before.
    /// </summary>
    [Hookable(false)]
    [Recordable(false)]
    [Browsable(false)]
    public Point2D EndPoint
    {
        get { return CalculatePoint(new Angle(startAngle + sweepAngle, AngleUnitType.Degree), boundingRect, GetUnitType()); }
        set
        {
            float endAngle = (float)CalculateAngle(value, boundingRect).Degree;
            SweepAngle = NormalizeSweep(endAngle - startAngle, sweepAngle < 0);
        }
    }

    /// <summary>
    /// Gets whether the arc makes a full turn, so its end point meets its start point.
    /// </summary>
    [Browsable(false)]
    public bool Closed
    {
        get { return Math.Abs(sweepAngle) >= 360; }
    }

    /// <summary>
    /// Gets the rectangle that encloses the arc itself (not the whole ellipse).
    /// </summary>
    [Recordable(false)]
    [Browsable(false)]
    public Rectangle2D Bounds
    {
        get { return GenericGeometry2D.GetBounds(this, true); }
    }

    /// <summary>
    /// Gets a value indicating whether the arc is empty.
    /// </summary>
    [Browsable(false)]
    public bool IsEmpty
    {
        get { return boundingRect.IsEmpty; }
    }

    /// <summary>
    /// The deserializing flag for the object.
    /// </summary>
    [Browsable(false)]
    [Description("The deserializing flag for the object.")]
    public bool Deserializing
    {
        get { return deserializing; }
        set { deserializing = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Adds the arc to a graphics path.
    /// </summary>
    public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType)
    {
        AddToGraphicsPath(path, unitType, false);
    }

    /// <summary>
    /// Adds the arc to a graphics path, optionally flattened to line segments.
    /// </summary>
    /// <param name="path">GraphicsPath instance to fill</param>
    /// <param name="unitType">The type of unit used to resolve measures</param>
    /// <param name="flatten">Specifies to flatten the curve by approximating it with line segments</param>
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

        if (flatten)
        {
            GenericGeometry2D.AddToGraphicsPathAndFlatten(this, path, unitType);
            return;
        }

        if (boundingRect.Width.IsEmpty || boundingRect.Height.IsEmpty)
        {
            // A flat ellipse has no curve: the arc runs straight between its end points.
            path.AddLine(StartPoint.ToPointF(unitType), EndPoint.ToPointF(unitType));
        }
        else
        {
            path.AddArc(boundingRect.ToRectangleF(unitType), startAngle, sweepAngle);
        }

        path.SetMarkers();
    }

    /// <summary>
    /// Creates a copy of the arc, without event handlers.
    /// </summary>
    public object Clone()
    {
        return new Arc(boundingRect, startAngle, sweepAngle);
    }

    /// <summary>
    /// Determines whether the specified point is contained within the arc's figure.
    /// </summary>
    public bool Contains(Point2D point)
    {
        if (IsEmpty)
        {
            return false;
        }

        return GenericGeometry2D.Contains(this, point);
    }

    /// <summary>
    /// Determines whether the specified point is contained within the arc's figure drawn with the given outline weight.
    /// </summary>
    public bool Contains(Point2D point, IMeasurementUnit outlineWeight)
    {
        if (IsEmpty)
        {
            return false;
        }

        return GenericGeometry2D.Contains(this, point, outlineWeight);
    }

    /// <summary>
    /// Determines whether the specified point lies on the arc.
    /// </summary>
    public bool ContainsOnOutline(Point2D point)
    {
        if (IsEmpty)
        {
            return false;
        }

        return GenericGeometry2D.ContainsOnOutline(this, point);
    }

    /// <summary>
    /// Determines whether the specified point lies on the arc drawn with the given outline weight.
    /// </summary>
    public bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
    {
        if (IsEmpty)
        {
            return false;
        }

        return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
    }

    /// <summary>
    /// Copies the specified arc in the current instance.
    /// </summary>
    /// <param name="source">Source</param>
    public void CopyFrom(Arc source)
    {
        if (source == null)
        {
            throw new ArgumentNullException("source");
        }

        if (source != this)
        {
            BoundingRectangle = source.BoundingRectangle;
            StartAngle = source.StartAngle;
            SweepAngle = source.SweepAngle;
        }
    }

    void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
    {
        CopyFrom(primitive as Arc);
    }

    /// <summary>
    /// Gets the unit type of measurement of the arc.
    /// </summary>
    public MeasurementUnitType GetUnitType()
    {
        bool mixed;
        return GetUnitType(out mixed);
    }

    /// <summary>
    /// Gets the unit type of measurement of the arc and whether the bounding rectangle mixes unit types.
    /// </summary>
    public MeasurementUnitType GetUnitType(out bool mixed)
    {
        return boundingRect.GetUnitType(out mixed);
    }

    /// <summary>
    /// Sets the unit type of measurement of the arc.
    /// </summary>
    public void SetUnitType(MeasurementUnitType unitType)
    {
        boundingRect.SetUnitType(unitType);
    }

    /// <summary>
    /// Offsets the arc by the specified offset.
    /// </summary>
    public void Offset(Point2D point)
    {
        Rectangle2D rect = boundingRect;
        rect.Offset(point);
        BoundingRectangle = rect;
    }

    /// <summary>
    /// Scales the arc about the origin of the coordinates.
    /// </summary>
    public void Scale(float scaleX, float scaleY)
    {
        Scale(scaleX, scaleY, Point2D.Empty);
    }

    /// <summary>
    /// Scales the arc about the given point. The end points follow the scaled ellipse.
    /// </summary>
    public void Scale(float scaleX, float scaleY, Point2D origin)
    {
        if ((scaleX != 1.0f || scaleY != 1.0f) && !IsEmpty)
        {
            Arc arc = GenericGeometry2D.Scale(this, scaleX, scaleY, origin) as Arc;
            if (arc != null)
            {
                CopyFrom(arc);
            }
            else
            {
                // A negative factor mirrors the arc, which Transform gives as another primitive; the
                // ellipse is scaled and the angles are kept.
                Rectangle2D rect = boundingRect;
                rect.Scale(scaleX, scaleY, origin);
                BoundingRectangle = rect;
            }
        }
    }

    /// <summary>
    /// Applies the specified geometric transformation to the arc.
    /// </summary>
    /// <param name="transforms">Defines the geometric transformation to apply</param>
    /// <returns>Transformed primitive: an arc, or a flattened polyspline when the transformation rotates or mirrors</returns>
    public IGeometryPrimitive Transform(TransformOperationQueue transforms)
    {
        if (transforms == null)
        {
            throw new ArgumentNullException("transforms");
        }

        Matrix matrix = transforms.CurrentCompositeMatrix;
        if (GenericGeometry2D.MatrixHasRotation(matrix) || GenericGeometry2D.MatrixHasFlip(matrix))
        {
            using var polyspline = ToPolyspline();
            return polyspline.Flatten(GetUnitType()).Transform(transforms);
        }

        Rectangle2D rect = (Rectangle2D)boundingRect.Transform(transforms);
        Point2D[] points = new Point2D[] { StartPoint, EndPoint };
        transforms.TransformPoints(points);
        return FromTransformedPoints(rect, points[0], points[1]);
    }

    /// <summary>
    /// Undoes the specified geometric transformation on the arc.
    /// </summary>
    /// <param name="transforms">Defines the transformation to undo</param>
    /// <returns>The inverted primitive, or null if the transformation cannot be inverted</returns>
    public IGeometryPrimitive Invert(TransformOperationQueue transforms)
    {
        if (transforms == null)
        {
            throw new ArgumentNullException("transforms");
        }

        using (Matrix matrix = transforms.CurrentCompositeMatrix.Clone())
        {
            if (!matrix.IsInvertible)
            {
                return null;
            }

            matrix.Invert();
            if (GenericGeometry2D.MatrixHasRotation(matrix) || GenericGeometry2D.MatrixHasFlip(matrix))
            {
                using var polyspline = ToPolyspline();
                return polyspline.Flatten(GetUnitType()).Invert(transforms);
            }
        }

        Rectangle2D rect = (Rectangle2D)boundingRect.Invert(transforms);
        bool inverted;
        Point2D[] points = new Point2D[] { StartPoint, EndPoint };
        transforms.InvertPoints(points, out inverted);
        if (!inverted)
        {
            return null;
        }

        return FromTransformedPoints(rect, points[0], points[1]);
    }

    /// <summary>
    /// Builds the arc of a transformed ellipse whose end points were transformed with it. A scaling that
    /// differs between the axes changes the angles of the end points, so they are measured again.
    /// </summary>
    private Arc FromTransformedPoints(Rectangle2D rect, Point2D start, Point2D end)
    {
        float newStart = (float)CalculateAngle(start, rect).Degree;
        float newSweep = sweepAngle;
        if (Math.Abs(sweepAngle) < 360)
        {
            float newEnd = (float)CalculateAngle(end, rect).Degree;
            newSweep = NormalizeSweep(newEnd - newStart, sweepAngle < 0);
        }

        return new Arc(rect, newStart, newSweep);
    }

    /// <summary>
    /// Returns the same arc running from its end point back to its start point.
    /// </summary>
    public IGeometry1DPrimitive ReverseStartAndEndPoints()
    {
        return new Arc(boundingRect, startAngle + sweepAngle, -sweepAngle);
    }

    /// <summary>
    /// Draws the arc. An arc is an open line and has nothing to fill.
    /// </summary>
    public void RenderFill(IRenderGraphics graphics)
    {
    }

    /// <summary>
    /// Draws the arc using the render graphics hardware abstraction layer implementation.
    /// </summary>
    public void RenderOutline(IRenderGraphics graphics)
    {
        if (IsEmpty)
        {
            return;
        }

        if (boundingRect.Width.IsEmpty || boundingRect.Height.IsEmpty)
        {
            graphics.DrawLine(StartPoint.ToPointF(graphics.UnitType), EndPoint.ToPointF(graphics.UnitType));
        }
        else
        {
            graphics.DrawArc(boundingRect.ToRectangleF(graphics.UnitType), startAngle, sweepAngle);
        }
    }

    /// <summary>
    /// Converts the arc to a cubic bezier curve that approximates it.
    /// </summary>
    public BezierCurve ToBezierCurve()
    {
        MeasurementUnitType unitType = GetUnitType();
        RectangleF rf = boundingRect.ToRectangleF(unitType);
        double a = rf.Width / 2.0;
        double b = rf.Height / 2.0;
        double cx = rf.X + a;
        double cy = rf.Y + b;

        // The ellipse is x = cx + a cos t, y = cy + b sin t. The parameter runs from t0 to t1 in the
        // direction of the sweep; the control points lie on the tangents at k times the derivative.
        double t0 = ToParametric(startAngle * Math.PI / 180.0, a, b);
        double dt;
        if (Math.Abs(sweepAngle) >= 360)
        {
            dt = Math.Sign(sweepAngle) * 2 * Math.PI;
        }
        else
        {
            double t1 = ToParametric((startAngle + sweepAngle) * Math.PI / 180.0, a, b);
            dt = t1 - t0;
            if (sweepAngle >= 0)
            {
                while (dt < 0) dt += 2 * Math.PI;
            }
            else
            {
                while (dt > 0) dt -= 2 * Math.PI;
            }
        }

        double tEnd = t0 + dt;
        double k = 4.0 / 3.0 * Math.Tan(dt / 4.0);
        double x0 = cx + a * Math.Cos(t0), y0 = cy + b * Math.Sin(t0);
        double x3 = cx + a * Math.Cos(tEnd), y3 = cy + b * Math.Sin(tEnd);
        double x1 = x0 - k * a * Math.Sin(t0), y1 = y0 + k * b * Math.Cos(t0);
        double x2 = x3 + k * a * Math.Sin(tEnd), y2 = y3 - k * b * Math.Cos(tEnd);

        return new BezierCurve(
            new Point2D(x0, y0, unitType),
            new Point2D(x3, y3, unitType),
            new Point2D(x1, y1, unitType),
            new Point2D(x2, y2, unitType));
    }

    /// <summary>
    /// Converts the arc to a cardinal curve through its start point, its middle point and its end point.
    /// </summary>
    public CardinalCurve ToCardinalCurve()
    {
        return new CardinalCurve() { StartPoint, MiddlePoint, EndPoint };
    }

    /// <summary>
    /// Gets the point of the arc halfway through its sweep.
    /// </summary>
    private Point2D MiddlePoint
    {
        get { return CalculatePoint(new Angle(startAngle + sweepAngle / 2, AngleUnitType.Degree), boundingRect, GetUnitType()); }
    }

    /// <summary>
    /// Converts the arc to the circular arc through its start point, its middle point and its end point.
    /// </summary>
    public CircularArc ToCircularArc()
    {
        return new CircularArc(StartPoint, EndPoint, MiddlePoint);
    }

    /// <summary>
    /// Converts the arc to a curve with the same end points that passes through the arc's middle point.
    /// </summary>
    public Curve ToCurve()
    {
        // A curve bends to its control point C as the bezier S, C, C, E, whose middle is
        // (S + 6C + E) / 8; solving for the arc's middle point M gives C = (8M - S - E) / 6.
        MeasurementUnitType unitType = GetUnitType();
        PointF s = StartPoint.ToPointF(unitType);
        PointF e = EndPoint.ToPointF(unitType);
        PointF m = MiddlePoint.ToPointF(unitType);
        Point2D control = new Point2D((8.0 * m.X - s.X - e.X) / 6.0, (8.0 * m.Y - s.Y - e.Y) / 6.0, unitType);
        return new Curve(StartPoint, EndPoint, control);
    }

    /// <summary>
    /// Converts the arc to the pie of the same ellipse and angles.
    /// </summary>
    public Pie ToPie()
    {
        return new Pie(boundingRect, startAngle, sweepAngle);
    }

    /// <summary>
    /// Converts the arc to the line from its start point to its end point.
    /// </summary>
    public Line ToLine()
    {
        return new Line(StartPoint, EndPoint);
    }

    /// <summary>
    /// Converts the arc to an Element.
    /// </summary>
    public Element ToElement()
    {
        return new ElementArc(this);
    }

    /// <summary>
    /// Converts the arc to a polyspline holding it as its only segment.
    /// </summary>
    public Polyspline ToPolyspline()
    {
        return GenericGeometry2D.ConvertToPolyspline(this);
    }

    /// <summary>
    /// Converts the arc to a path.
    /// </summary>
    public Path ToPath(bool closeFigure)
    {
        return GenericGeometry2D.ConvertToPath(this, closeFigure);
    }

    /// <summary>
    /// Determines whether the specified object is an arc with the same rectangle and angles.
    /// </summary>
    public override bool Equals(object obj)
    {
        Arc arc = obj as Arc;
        if ((object)arc == null)
        {
            return false;
        }

        return boundingRect.Equals(arc.boundingRect) && startAngle == arc.startAngle && sweepAngle == arc.sweepAngle;
    }

    /// <summary>
    /// Gets the hash code for the arc.
    /// </summary>
    public override int GetHashCode()
    {
        return boundingRect.GetHashCode() ^ startAngle.GetHashCode() ^ sweepAngle.GetHashCode();
    }

    /// <summary>
    /// Returns a string that represents the arc.
    /// </summary>
    public override string ToString()
    {
        return TypeDescriptor.GetConverter(typeof(Arc)).ConvertToString(this);
    }

    /// <summary>
    /// Returns a string that represents the arc, in the given culture.
    /// </summary>
    public string ToString(CultureInfo culture)
    {
        return TypeDescriptor.GetConverter(typeof(Arc)).ConvertToString(null, culture, this);
    }

    /// <summary>
    /// Equality operator.
    /// </summary>
    public static bool operator ==(Arc arc1, Arc arc2)
    {
        if ((object)arc1 == null)
        {
            return (object)arc2 == null;
        }

        return arc1.Equals(arc2);
    }

    /// <summary>
    /// Inequality operator.
    /// </summary>
    public static bool operator !=(Arc arc1, Arc arc2)
    {
        return !(arc1 == arc2);
    }

    /// <summary>
    /// Raises the PropertyChanged event.
    /// </summary>
    protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        if (!Deserializing && PropertyChanged != null)
        {
            PropertyChanged(this, e);
        }
    }

    /// <summary>
    /// Raises the PropertyChanging event.
    /// </summary>
    protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
    {
        if (!Deserializing && PropertyChanging != null)
        {
            PropertyChanging(this, e);
        }
    }

    /// <summary>
    /// Raises the PropertyChanged event for the named property.
    /// </summary>
    protected void RaisePropertyChangedEvent(string propertyName)
    {
        OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Raises the PropertyChanging event for the named property.
    /// </summary>
    protected void RaisePropertyChangingEvent(string propertyName)
    {
        OnPropertyChanging(new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region IInlineSerialization Members

    /// <summary>
    /// Serializes the object using the given archive.
    /// </summary>
    [Description("Serializes the object using the given archive.")]
    public virtual void Serialize(StructuredSerializationArchive archive)
    {
        archive.WriteVersion(1, 0, 0, 0);
        DomSerializationHelper.WriteRectangle2D(archive, boundingRect);
        archive.Write((double)startAngle);
        archive.Write((double)sweepAngle);
    }

    /// <summary>
    /// Deserializes the object using the given archive.
    /// </summary>
    [Description("Deserializes the object using the given archive.")]
    public virtual void Deserialize(StructuredDeserializationArchive archive)
    {
        archive.ReadVersion(1, 0, 0, 0);
        boundingRect = DomSerializationHelper.ReadRectangle2D(archive);
        startAngle = (float)archive.ReadDouble();
        sweepAngle = (float)archive.ReadDouble();
    }

    #endregion
}
