using System;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.ComponentModel;
using System.Xml.Serialization;

using IxdaLio.Serialization;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Geometry2D
{
/// <summary>The CircularArc class represents an arc (circular) or line.</summary>
[TypeConverterAttribute(typeof(CircularArcConverter))]
[DefaultEvent("PropertyChanged")]
public class CircularArc : IGeometry1DPrimitive, IGeometryPrimitive, ICloneable, IInlineSerialization
{
    #region CircularArc - private fields

    /// <summary>The control point of the circular arc.</summary>
    private Point2D controlPoint;

    /// <summary>The deserializing flag for deserialization.</summary>
    [Description("The deserializing flag for deserialization.")]
    private bool deserializing;

    /// <summary>The end point of the circular arc.</summary>
    private Point2D endPoint;

    /// <summary>The geometry as it translates to an Arc.</summary>
    private Arc geometryAsArc;

    /// <summary>The geometry as it translates to a Line.</summary>
    private Line geometryAsLine;

    /// <summary>The internal geometry state.</summary>
    private bool geometryDirty;

    /// <summary>The start point of the circular arc.</summary>
    private Point2D startPoint;

    #endregion

    #region CircularArc - events

    /// <summary>The PropertyChanged event, raised after any object property value has been changed.</summary>
    [Description("The PropertyChanged event, raised after any object property value has been changed.")]
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>The PropertyChanging event, raised when any object property value is about to be changed.</summary>
    [Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanging;

    #endregion

    #region CircularArc - constructors

    /// <summary>This is the default constructor of CircularArc.</summary>
    public CircularArc()
    {
        // The cache starts dirty so the first use of InternalGeometry builds the arc or line from
        // the points.
        this.geometryDirty = true;
        this.geometryAsArc = Arc.Empty;
        this.geometryAsLine = Line.Empty;
        this.startPoint = Point2D.Empty;
        this.endPoint = Point2D.Empty;
        this.controlPoint = Point2D.Empty;
        this.InvalidateInternalGeometry();
    }

    /// <summary>Constructor.</summary>
    [Description("Constructor.")]
    private CircularArc(StructuredDeserializationArchive archive)
    {
        // Only the cache is primed here; the points are left for Deserialize to fill.
        geometryDirty = true;
        geometryAsArc = Arc.Empty;
        geometryAsLine = Line.Empty;
    }

    /// <summary>This is the complete constructor of CircularArc.</summary>
    public CircularArc(Point2D startPoint, Point2D endPoint, Point2D controlPoint)
    {
        this.geometryDirty = true;
        this.geometryAsArc = Arc.Empty;
        this.geometryAsLine = Line.Empty;
        this.startPoint = startPoint;
        this.endPoint = endPoint;
        this.controlPoint = controlPoint;
        this.InvalidateInternalGeometry();
    }

    #endregion

    #region CircularArc - public methods

    /// <summary>Appends the geometry (outline) of this element into the given graphics path.</summary>
    /// <param name="path">Points to the GraphicsPath where the geometry of this graphic object is to be added.</param>
    /// <param name="unitType">MeasurementUnitType used to retrieve point coordinates when adding to graphics path.</param>
    public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType)
    {
        this.AddToGraphicsPath(path, unitType, false);
    }

    /// <summary>Appends the geometry (outline) of this element into the given graphics path.</summary>
    /// <param name="path">Points to the GraphicsPath where the geometry of this graphic object is to be added.</param>
    /// <param name="unitType">MeasurementUnitType used to retrieve point coordinates when adding to graphics path.</param>
    /// <param name="flatten">If True, flattens the geometry adding segments rather than curves.</param>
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
        // Non-flattened output comes from the cached Arc. It comes from a Line instead when the
        // three points did not yield a usable circle.
        InternalGeometry.AddToGraphicsPath(path, unitType, false);
    }

    /// <summary>Creates a deep copy of the CircularArc.</summary>
    public object Clone()
    {
        // The copy starts with a dirty cache and no event subscribers.
        return new CircularArc(this.startPoint, this.endPoint, this.controlPoint);
    }

    /// <summary>Determines whether the given point is inside this geometric element.</summary>
    /// <returns>True if the given point is inside the graphic element, False otherwise.</returns>
    public bool Contains(Point2D point)
    {
        if (IsEmpty)
        {
            return false;
        }
        return GenericGeometry2D.Contains(this, point);
    }

    /// <summary>Determines whether the given point is inside this geometric element.</summary>
    /// <param name="outlineWeight">Weight (width) of the element's outline (for open figures only).</param>
    /// <returns>True if the given point is inside the graphic element, False otherwise.</returns>
    public bool Contains(Point2D point, IMeasurementUnit outlineWeight)
    {
        if (IsEmpty)
        {
            return false;
        }
        return GenericGeometry2D.Contains(this, point, outlineWeight);
    }

    /// <summary>Determines whether the given point is on this geometric element's outline.</summary>
    /// <returns>True if the given point is on the element's outline, False otherwise.</returns>
    public bool ContainsOnOutline(Point2D point)
    {
        if (IsEmpty)
        {
            return false;
        }
        return GenericGeometry2D.ContainsOnOutline(this, point);
    }

    /// <summary>Determines whether the specified point is on this element's outline.</summary>
    /// <param name="outlineWeight">Weight (width) of the element's outline (for open figures only).</param>
    /// <returns>True if the given point is on the element's outline, False otherwise.</returns>
    public bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
    {
        if (IsEmpty)
        {
            return false;
        }
        return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
    }

    /// <summary>Copies the source CircularArc value to this instance.</summary>
    public void CopyFrom(CircularArc source)
    {
        if (source == null)
        {
            throw new ArgumentNullException("source");
        }
        // Copying onto itself is skipped. Each point goes through its property, so every point
        // that differs raises its own event pair and invalidates the cache.
        if (source != this)
        {
            this.StartPoint = source.StartPoint;
            this.EndPoint = source.EndPoint;
            this.ControlPoint = source.ControlPoint;
        }
    }

    /// <summary>
    /// Copies from the given generic geometry primitive into this object.
    /// </summary>
    void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
    {
        this.CopyFrom(primitive as CircularArc);
    }

    /// <summary>Deserializes the object using the given archive.</summary>
    [Description("Deserializes the object using the given archive.")]
    public virtual void Deserialize(StructuredDeserializationArchive archive)
    {
        // Read order must mirror Serialize: version, start, end, control. Fields are set directly,
        // so no change events fire.
        archive.ReadVersion(1, 0, 0, 0);
        this.startPoint = DomSerializationHelper.ReadPoint2D(archive);
        this.endPoint = DomSerializationHelper.ReadPoint2D(archive);
        this.controlPoint = DomSerializationHelper.ReadPoint2D(archive);
        // Required because the fields bypassed their setters. Without it, a cached arc built from
        // the old points would survive.
        this.InvalidateInternalGeometry();
    }

    /// <summary>Returns a boolean value determining whether this instance is equal to the specified one.</summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        if (!(obj is CircularArc))
        {
            return false;
        }
        CircularArc arc = (CircularArc)obj;
        // Points compare exactly, so swapping start and end gives an unequal arc even though the
        // same points are used.
        return (((this.startPoint.Equals(arc.startPoint) && this.endPoint.Equals(arc.endPoint)) && this.controlPoint.Equals(arc.controlPoint)));
    }

    /// <summary>Returns the hash code for this object.</summary>
    public override int GetHashCode()
    {
        // XOR is order-independent, so arcs with swapped points share a hash. Equal arcs always
        // hash alike.
        return (this.startPoint.GetHashCode() ^ this.endPoint.GetHashCode()) ^ this.controlPoint.GetHashCode();
    }

    /// <summary>Gets the measurement unit type that was used to define the coordinate data in this geometry.</summary>
    /// <returns>Integer expressing the measurement unit type.</returns>
    public MeasurementUnitType GetUnitType()
    {
        bool mixed;
        return this.GetUnitType(out mixed);
    }

    /// <summary>Gets the measurement unit type that was used to define the coordinate data in this geometry.</summary>
    /// <param name="mixed">Returns True if multiple measurement unit types are being used for defining each value in this element.</param>
    /// <returns>Integer expressing the measurement unit type.</returns>
    public MeasurementUnitType GetUnitType(out bool mixed)
    {
        MeasurementUnitType type = startPoint.GetUnitType(out mixed);
        if (!mixed)
        {
            MeasurementUnitType type2 = endPoint.GetUnitType(out mixed);
            if (mixed)
            {
                return type;
            }
            // An empty start point takes the end point's unit type instead of reporting a mix. An
            // empty end point is not compared against the start.
            if (startPoint.IsEmpty)
            {
                type = type2;
            }
            else if ((!endPoint.IsEmpty) && (type2 != type))
            {
                mixed = true;
                return type;
            }
            type2 = controlPoint.GetUnitType(out mixed);
            if (mixed)
            {
                return type;
            }
            if (endPoint.IsEmpty)
            {
                return type2;
            }
            // A non-empty control point whose type differs from the one found so far marks the
            // data as mixed.
            if ((!controlPoint.IsEmpty) && (type2 != type))
            {
                mixed = true;
                return type;
            }
        }
        return type;
    }

    /// <summary>Invalidates the internal geometry of this object, so that the arc or line is recreated from the points of this circular arc.</summary>
    protected void InvalidateInternalGeometry()
    {
        // Both cached shapes must be cleared. InternalGeometry returns the line whenever it is
        // non-empty, so a stale fallback line would hide a newly valid arc.
        this.geometryDirty = true;
        this.geometryAsArc = Arc.Empty;
        this.geometryAsLine = Line.Empty;
    }

    /// <summary>Determines if the geometry is inverted by using the given transform operation queue, and 
    /// if so, returns its inversed version.</summary>
    /// <param name="transforms">The TransformOperationQueue storing the operations to check.</param>
    /// <returns>The CircularArc in inverted form (if applicable), or null.</returns>
    /// <remarks>When inverting, this method does not detect that the transform is creating a reflection 
    /// and does not compensate for it.</remarks>
    public IGeometryPrimitive Invert(TransformOperationQueue transforms)
    {
        if (transforms == null)
        {
            throw new ArgumentNullException("transforms");
        }
        // Using the given transformation queue, transform all this element's point data.
        bool inverted;
        // The order start, end, control matches the constructor used below.
        Point2D[] pts = new Point2D[] { startPoint, endPoint, controlPoint };
        transforms.InvertPoints(pts, out inverted);
        if (inverted)
        {
            // Create a new transformed circular arc.
            return new CircularArc(pts[0], pts[1], pts[2]);
        }
        // The points were not inverted, so return null.
        return null;
    }

    /// <summary>This method moves the curve by the values in the given pair of coordinates.</summary>
    public void Offset(Point2D point)
    {
        // An empty offset is skipped, so no events fire.
        if (point.IsEmpty)
        {
            return;
        }
        Point2D tempStart = this.startPoint;
        tempStart.Offset(point);
        // Each moved point is stored through its property, so the cache is invalidated and change
        // events are raised, one pair per point.
        this.StartPoint = tempStart;
        Point2D tempEnd = this.endPoint;
        tempEnd.Offset(point);
        this.EndPoint = tempEnd;
        Point2D tempCtrl = this.controlPoint;
        tempCtrl.Offset(point);
        this.ControlPoint = tempCtrl;
    }

    /// <summary>Raises the PropertyChanged event for this object.</summary>
    protected virtual void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Events are suppressed while Deserializing is set; the same applies to PropertyChanging
        // below.
        if (!Deserializing)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
    }

    /// <summary>Raises the PropertyChanging event for this object.</summary>
    protected virtual void OnPropertyChanging(System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (!Deserializing)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, e);
            }
        }
    }

    /// <summary>Compares two CircularArc objects.</summary>
    public static bool operator ==(CircularArc arc1, CircularArc arc2)
    {
        return ((((object) arc1) == null && ((object) arc2) == null) || ((((object) arc1) != null && ((object) arc2) != null) && arc1.Equals(arc2)));
    }

    /// <summary>Compares two CircularArc objects.</summary>
    public static bool operator !=(CircularArc arc1, CircularArc arc2)
    {
        if (((object) arc1) == null && ((object) arc2) == null)
        {
            return false;
        }
        return ((((object) arc1) == null || ((object) arc2) == null) || !arc1.Equals(arc2));
    }

    /// <summary>Raises the PropertyChanged event for the specified property name.</summary>
    protected void RaisePropertyChangedEvent(string propertyName)
    {
        System.ComponentModel.PropertyChangedEventArgs args = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
        OnPropertyChanged(args);
    }

    /// <summary>Raises the PropertyChanging event for the specified property name.</summary>
    protected void RaisePropertyChangingEvent(string propertyName)
    {
        System.ComponentModel.PropertyChangedEventArgs args = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
        OnPropertyChanging(args);
    }

    /// <summary>Renders the fill of this graphic object using the given IRenderGraphics interface as output.</summary>
    public void RenderFill(IRenderGraphics graphics)
    {
        if (IsEmpty)
        {
            return;
        }
        InternalGeometry.RenderFill(graphics);
    }

    /// <summary>Renders the outline of this graphic object using the given IRenderGraphics interface as output.</summary>
    public void RenderOutline(IRenderGraphics graphics)
    {
        if (IsEmpty)
        {
            return;
        }
        InternalGeometry.RenderOutline(graphics);
    }

    /// <summary>Reverses the start and end points of data in this geometry primitive, returning the reversed version.</summary>
    /// <returns>The reversed version of this geometry.</returns>
    public IGeometry1DPrimitive ReverseStartAndEndPoints()
    {
        return new CircularArc(this.endPoint, this.startPoint, this.controlPoint);
    }

    /// <summary>Applies a scale factor on all points in this object.</summary>
    /// <param name="scaleX">Scale factor in the X direction.</param>
    /// <param name="scaleY">Scale factor in the Y direction.</param>
    public void Scale(float scaleX, float scaleY)
    {
        this.Scale(scaleX, scaleY, Point2D.Empty);
    }

    /// <summary>Applies a scale factor on all points in this object.</summary>
    /// <param name="scaleX">Scale factor in the X direction.</param>
    /// <param name="scaleY">Scale factor in the Y direction.</param>
    /// <param name="origin">Scaling origin or center point.</param>
    public void Scale(float scaleX, float scaleY, Point2D origin)
    {
        // A 1:1 scale or an empty arc leaves the points unchanged and raises no events.
        if (scaleX != 1 || scaleY != 1)
        {
            if (!IsEmpty)
            {
                // The generic routine returns a new scaled primitive, and its points are copied
                // back through the setters.
                CircularArc arc = (CircularArc)GenericGeometry2D.Scale(this, scaleX, scaleY, origin);
                this.StartPoint = arc.StartPoint;
                this.EndPoint = arc.EndPoint;
                this.ControlPoint = arc.ControlPoint;
            }
        }
    }

    /// <summary>Serializes the object using the given archive.</summary>
    [Description("Serializes the object using the given archive.")]
    public virtual void Serialize(StructuredSerializationArchive archive)
    {
        // Write serialization version.
        archive.WriteVersion(1, 0, 0, 0);
        // Write points.
        DomSerializationHelper.WritePoint2D(archive, startPoint);
        // Point order must stay in step with Deserialize.
        DomSerializationHelper.WritePoint2D(archive, endPoint);
        DomSerializationHelper.WritePoint2D(archive, controlPoint);
    }

    /// <summary>Converts the measurement unit type (MUT) of the points in this geometry to the desired MUT.</summary>
    public void SetUnitType(MeasurementUnitType unitType)
    {
        startPoint.SetUnitType(unitType);
        endPoint.SetUnitType(unitType);
        controlPoint.SetUnitType(unitType);
    }

    /// <summary>Converts the CircularArc to an Arc.</summary>
    /// <returns>An Arc object.</returns>
    public Arc ToArc()
    {
        // Reading this builds the cache if needed. A degenerate arc is turned into an Arc through
        // its Line.
        IGeometry1DPrimitive primitive = this.InternalGeometry;
        if (!(primitive is Arc))
        {
            return ((Line)primitive).ToArc();
        }
        // The cached arc is handed out through Clone, not directly.
        return (Arc)primitive.Clone();
    }

    /// <summary>Converts the CircularArc to a BezierCurve.</summary>
    /// <returns>A BezierCurve object.</returns>
    public BezierCurve ToBezierCurve()
    {
        return new BezierCurve(this.startPoint, this.endPoint, this.controlPoint, this.controlPoint);
    }

    /// <summary>Converts the CircularArc to a CardinalCurve.</summary>
    /// <returns>A CardinalCurve object.</returns>
    public CardinalCurve ToCardinalCurve()
    {
        // The start, control, end order makes the curve pass through the control point between the
        // two ends, at the default tension 0.5.
        return new CardinalCurve() { startPoint, controlPoint, endPoint };
    }

    /// <summary>Converts the CircularArc to a Curve.</summary>
    /// <returns>A Curve object.</returns>
    public Curve ToCurve()
    {
        return new Curve(this.startPoint, this.endPoint, this.controlPoint);
    }

    /// <summary>Converts the geometry to an Element.</summary>
    /// <returns>An Element containing the geometry of this object.</returns>
    public Element ToElement()
    {
        return new ElementCircularArc(this);
    }

    /// <summary>Converts the geometry to a Line.</summary>
    /// <returns>A Line object.</returns>
    public Line ToLine()
    {
        // The chord from start to end; the control point is dropped.
        return new Line(this.startPoint, this.endPoint);
    }

    /// <summary>Converts the CircularArc object into a Path object.</summary>
    /// <param name="closeFigure">If true, closes the figure before its end.</param>
    /// <returns>A Path object.</returns>
    public Path ToPath(bool closeFigure)
    {
        return GenericGeometry2D.ConvertToPath(this, closeFigure);
    }

    /// <summary>Converts the geometry to a Polyspline.</summary>
    /// <returns>A Polyspline object.</returns>
    public Polyspline ToPolyspline()
    {
        return GenericGeometry2D.ConvertToPolyspline(this);
    }

    /// <summary>Gets a string representation of this instance.</summary>
    public override string ToString()
    {
        // Formatting goes through CircularArcConverter, which is registered by the TypeConverter
        // attribute on this class.
        return TypeDescriptor.GetConverter(typeof(CircularArc)).ConvertToString(this);
    }

    /// <summary>Gets a string representation of this instance.</summary>
    public string ToString(CultureInfo culture)
    {
        return TypeDescriptor.GetConverter(typeof(CircularArc)).ConvertToString(null, culture, this);
    }

    /// <summary>Transforms this geometry primitive by using the given transform operation queue.</summary>
    /// <param name="transforms">The TransformOperationQueue storing the operations to check.</param>
    /// <returns>A new transformed CircularArc primitive.</returns>
    public IGeometryPrimitive Transform(TransformOperationQueue transforms)
    {
        if (transforms == null)
        {
            throw new ArgumentNullException("transforms");
        }
        // Transform all this element's point data (including some data in other units).
        Point2D[] pts = new Point2D[] { startPoint, endPoint, controlPoint };
        // Transformed in a local array, so this arc is unchanged and a new one is always returned.
        transforms.TransformPoints(pts);
        // Create a new transformed circular arc.
        return new CircularArc(pts[0], pts[1], pts[2]);
    }

    #endregion

    #region CircularArc - public properties

    /// <summary>The bounding rectangle of this object.</summary>
    [Browsable(false)]
    [Recordable(false)]
    public Rectangle2D Bounds
    {
        get
        {
            // The flag is false only when the points collapse to a line.
            return GenericGeometry2D.GetBounds(this, !FormsLine);
        }
    }

    /// <summary>Gets a value indicating whether this geometry represents a closed figure.</summary>
    [Browsable(false)]
    public bool Closed
    {
        get
        {
            return false;
        }
    }

    /// <summary>Control point of the circular arc.</summary>
    [Description("Control point of the circular arc.")]
    [Recordable(true)]
    [RecordingCollapsible(true)]
    public Point2D ControlPoint
    {
        get
        {
            return this.controlPoint;
        }
        set
        {
            if (this.controlPoint != value)
            {
                RaisePropertyChangingEvent("ControlPoint");
                this.controlPoint = value;
                // Invalidated before PropertyChanged so handlers that read the geometry see the
                // new shape.
                InvalidateInternalGeometry();
                RaisePropertyChangedEvent("ControlPoint");
            }
        }
    }

    /// <summary>The deserializing flag for the object.</summary>
    /// <remarks>While this flag is set, no property change events are raised.</remarks>
    [Description("The deserializing flag for the object.")]
    [Browsable(false)]
    public bool Deserializing
    {
        get
        {
            return this.deserializing;
        }
        set
        {
            this.deserializing = value;
        }
    }

    /// <summary>Returns an empty circular arc.</summary>
    public static CircularArc Empty
    {
        get
        {
            // A new instance on every call, so changing the result never affects other users of
            // Empty.
            return new CircularArc(Point2D.Empty, Point2D.Empty, Point2D.Empty);
        }
    }

    /// <summary>End point of the circular arc.</summary>
    [Description("End point of the circular arc.")]
    [Recordable(true)]
    [RecordingCollapsible(true)]
    public Point2D EndPoint
    {
        get
        {
            return this.endPoint;
        }
        set
        {
            if (this.endPoint != value)
            {
                RaisePropertyChangingEvent("EndPoint");
                this.endPoint = value;
                // Same order as ControlPoint: invalidate first, then notify.
                InvalidateInternalGeometry();
                RaisePropertyChangedEvent("EndPoint");
            }
        }
    }

    /// <summary>Boolean flag determining whether the geometry is an arc (False) or a line (True).</summary>
    [Browsable(false)]
    public bool FormsLine
    {
        get
        {
            // Reading this builds the cached geometry if it is dirty.
            return (InternalGeometry is Line);
        }
    }

    /// <summary>Internal geometry based on arc, or line.</summary>
    [Hookable(true)]
    protected IGeometry1DPrimitive InternalGeometry
    {
        get
        {
            if (this.geometryDirty)
            {
                try
                {
                    // Calculate circle parameters.
                    Point2D pt = GenericGeometry2D.CalculateCenterPoint(this.startPoint, this.endPoint, this.controlPoint);
                    // Twice the center-to-start distance, which is the side of the square holding
                    // the circle. With center (0,0) and start (5,0) it is 10, giving a 10 x 10 box
                    // from (-5,-5).
                    MeasurementUnit radius = new Line(pt, this.startPoint).Length * 2;
                    // The chord divided by that side. An empty ratio is routed to the catch below
                    // and yields a line.
                    MeasurementUnit tangent = new Line(this.startPoint, this.endPoint).Length / radius;
                    // When points are aligned, the tangent will be zero.
                    // If so, an exception is thrown and a line is set.
                    if (tangent.IsEmpty)
                    {
                        throw new Exception();
                    }
                    // Create a rectangle that will contain the circle.
                    Rectangle2D circle = Rectangle2D.FromCenter(pt, new Size2D(radius, radius));
                    // All points are now converted to the angles they depict
                    // in the imaginary circle containing the arc.
                    float start = (float)Arc.CalculateAngle(this.startPoint, circle).Degree;
                    float end = (float)Arc.CalculateAngle(this.endPoint, circle).Degree;
                    float control = (float)Arc.CalculateAngle(this.controlPoint, circle).Degree;
                    // If the start angle is larger than the end angle,
                    // another angle should be added to the smaller one.
                    if (start > end)
                    {
                        // Example: start 300, end 60, control 10. Control becomes 370 and end
                        // becomes 420, so the control lies between them and the sweep is +120.
                        // With control 200 it stays outside 300..420, and the sweep becomes 120 -
                        // 360 = -240, going the other way round through 200.
                        if (control <= end)
                        {
                            control += 360;
                        }
                        end += 360;
                    }
                    // If the control point is between start and end angles, draw
                    // from start to end in ascending order; otherwise do it descending.
                    bool ascending = (start <= control) && (end >= control);
                    float startAngle = start;
                    // A positive sweep runs from start through the control point to end with
                    // increasing angle, and a negative one goes the other way, so the arc always
                    // passes the control point. Example: start 30, end 90, control 180 gives 60 -
                    // 360 = -300.
                    float sweepAngle = end - start;
                    if (!ascending)
                    {
                        sweepAngle -= 360;
                    }
                    this.geometryAsArc = new Arc(circle, startAngle, sweepAngle);
                }
                catch
                {
                    // Sometimes a circular arc will be too small, and degenerate into a line.
                    // This passage is to prevent that exception from being thrown.
                    geometryAsLine = new Line(this.startPoint, this.endPoint);
                }
                // Any exception above, not only the deliberate one, leaves geometryAsArc empty and
                // falls back to the straight line. The cache is marked clean even then, so that
                // line is reused until a point changes.
                geometryDirty = false;
            }
            // The line is non-empty only after that fallback, because every invalidation clears
            // it.
            if (!geometryAsLine.IsEmpty)
            {
                return geometryAsLine;
            }
            return geometryAsArc;
        }
    }

    /// <summary>A boolean value determining whether the figure is empty or not.</summary>
    [Browsable(false)]
    public bool IsEmpty
    {
        get
        {
            // Empty only when all three points are empty. One set point is enough for drawing and
            // hit-testing to proceed.
            return (((this.startPoint.IsEmpty && this.endPoint.IsEmpty) && this.controlPoint.IsEmpty));
        }
    }

    /// <summary>Start point of the circular arc.</summary>
    [Recordable(true)]
    [RecordingCollapsible(true)]
    [Description("Start point of the circular arc.")]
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
                RaisePropertyChangingEvent("StartPoint");
                this.startPoint = value;
                // Same order as ControlPoint: invalidate first, then notify.
                InvalidateInternalGeometry();
                RaisePropertyChangedEvent("StartPoint");
            }
        }
    }

    #endregion
}

}
