using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.ComponentModel;

using IxdaLio.Serialization;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Geometry2D
{
/// <summary>
/// The Curve class represents a simple curve from a start point to an end point, bent towards one control point:
/// a cubic bezier curve whose two control points are both that point.
/// </summary>
[TypeConverterAttribute(typeof(CurveConverter))]
[DefaultEvent("PropertyChanged")]
public class Curve : IGeometry1DPrimitive, IGeometryPrimitive, ICloneable, IInlineSerialization
{
    #region Curve - private fields

    /// <summary>The control point of the curve.</summary>
    private Point2D controlPoint;

    /// <summary>The deserializing flag for deserialization.</summary>
    [Description("The deserializing flag for deserialization.")]
    private bool deserializing;

    /// <summary>The end point of the curve.</summary>
    private Point2D endPoint;

    /// <summary>The start point of the curve.</summary>
    private Point2D startPoint;

    #endregion

    #region Curve - events

    /// <summary>The PropertyChanged event, raised after any object property value has been changed.</summary>
    [Description("The PropertyChanged event, raised after any object property value has been changed.")]
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>The PropertyChanging event, raised when any object property value is about to be changed.</summary>
    [Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
    public event PropertyChangedEventHandler PropertyChanging;

    #endregion

    #region Curve - constructors

    /// <summary>This is the default constructor of Curve: all its points are empty.</summary>
    public Curve()
    {
        this.startPoint = Point2D.Empty;
        this.endPoint = Point2D.Empty;
        this.controlPoint = Point2D.Empty;
    }

    /// <summary>Constructor.</summary>
    [Description("Constructor.")]
    private Curve(StructuredDeserializationArchive archive)
    {
    }

    /// <summary>Creates a curve from its start point, end point and control point.</summary>
    public Curve(Point2D startPoint, Point2D endPoint, Point2D controlPoint)
    {
        this.startPoint = startPoint;
        this.endPoint = endPoint;
        this.controlPoint = controlPoint;
    }

    #endregion

    #region Curve - public methods

    /// <summary>Adds the curve into the given graphics path.</summary>
    public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType)
    {
        this.AddToGraphicsPath(path, unitType, false);
    }

    /// <summary>Adds the curve into the given graphics path.</summary>
    /// <param name="path">Points to the GraphicsPath where the geometry is to be added.</param>
    /// <param name="unitType">MeasurementUnitType used for retrieving point coordinates.</param>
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
        PointF control = controlPoint.ToPointF(unitType);
        path.AddBezier(startPoint.ToPointF(unitType), control, control, endPoint.ToPointF(unitType));
        path.SetMarkers();
    }

    /// <summary>Creates a copy of the curve, without event handlers.</summary>
    public object Clone()
    {
        return new Curve(this.startPoint, this.endPoint, this.controlPoint);
    }

    /// <summary>Determines whether the given point is inside the figure of the curve.</summary>
    public bool Contains(Point2D point)
    {
        if (IsEmpty)
        {
            return false;
        }
        return GenericGeometry2D.Contains(this, point);
    }

    /// <summary>Determines whether the given point is inside the figure of the curve drawn with the given weight.</summary>
    public bool Contains(Point2D point, IMeasurementUnit outlineWeight)
    {
        if (IsEmpty)
        {
            return false;
        }
        return GenericGeometry2D.Contains(this, point, outlineWeight);
    }

    /// <summary>Determines whether the given point is on the curve.</summary>
    public bool ContainsOnOutline(Point2D point)
    {
        if (IsEmpty)
        {
            return false;
        }
        return GenericGeometry2D.ContainsOnOutline(this, point);
    }

    /// <summary>Determines whether the given point is on the curve drawn with the given weight.</summary>
    public bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
    {
        if (IsEmpty)
        {
            return false;
        }
        return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
    }

    /// <summary>Copies the points of the source curve into this one.</summary>
    public void CopyFrom(Curve source)
    {
        if (source == null)
        {
            throw new ArgumentNullException("source");
        }
        if (source != this)
        {
            this.StartPoint = source.StartPoint;
            this.EndPoint = source.EndPoint;
            this.ControlPoint = source.ControlPoint;
        }
    }

    void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
    {
        this.CopyFrom(primitive as Curve);
    }

    /// <summary>Deserializes the object using the given archive.</summary>
    [Description("Deserializes the object using the given archive.")]
    public virtual void Deserialize(StructuredDeserializationArchive archive)
    {
        archive.ReadVersion(1, 0, 0, 0);
        this.startPoint = DomSerializationHelper.ReadPoint2D(archive);
        this.endPoint = DomSerializationHelper.ReadPoint2D(archive);
        this.controlPoint = DomSerializationHelper.ReadPoint2D(archive);
    }

    /// <summary>Serializes the object using the given archive.</summary>
    [Description("Serializes the object using the given archive.")]
    public virtual void Serialize(StructuredSerializationArchive archive)
    {
        archive.WriteVersion(1, 0, 0, 0);
        DomSerializationHelper.WritePoint2D(archive, startPoint);
        DomSerializationHelper.WritePoint2D(archive, endPoint);
        DomSerializationHelper.WritePoint2D(archive, controlPoint);
    }

    /// <summary>Determines whether the object is a curve with the same points.</summary>
    public override bool Equals(object obj)
    {
        Curve curve = obj as Curve;
        if ((object)curve == null)
        {
            return false;
        }
        return this.startPoint.Equals(curve.startPoint) && this.endPoint.Equals(curve.endPoint) && this.controlPoint.Equals(curve.controlPoint);
    }

    /// <summary>Returns the hash code for this object.</summary>
    public override int GetHashCode()
    {
        return this.startPoint.GetHashCode() ^ this.endPoint.GetHashCode() ^ this.controlPoint.GetHashCode();
    }

    /// <summary>Gets the unit type of the curve's points.</summary>
    public MeasurementUnitType GetUnitType()
    {
        bool mixed;
        return this.GetUnitType(out mixed);
    }

    /// <summary>Gets the unit type of the curve's points and whether they mix unit types.</summary>
    public MeasurementUnitType GetUnitType(out bool mixed)
    {
        // The first non-empty point decides the unit type; any other non-empty point in another
        // unit type makes the curve mixed.
        Point2D[] points = new Point2D[] { startPoint, endPoint, controlPoint };
        MeasurementUnitType type = startPoint.GetUnitType(out mixed);
        bool found = false;
        foreach (Point2D point in points)
        {
            bool pointMixed;
            MeasurementUnitType pointType = point.GetUnitType(out pointMixed);
            if (pointMixed)
            {
                mixed = true;
                return found ? type : pointType;
            }
            if (point.IsEmpty)
            {
                continue;
            }
            if (!found)
            {
                type = pointType;
                found = true;
            }
            else if (pointType != type)
            {
                mixed = true;
                return type;
            }
        }
        mixed = false;
        return type;
    }

    /// <summary>Converts the unit type of the points of the curve.</summary>
    public void SetUnitType(MeasurementUnitType unitType)
    {
        startPoint.SetUnitType(unitType);
        endPoint.SetUnitType(unitType);
        controlPoint.SetUnitType(unitType);
    }

    /// <summary>Returns the curve with the transformations of the queue undone, or null if they cannot be undone.</summary>
    public IGeometryPrimitive Invert(TransformOperationQueue transforms)
    {
        if (transforms == null)
        {
            throw new ArgumentNullException("transforms");
        }
        bool inverted;
        Point2D[] pts = new Point2D[] { startPoint, endPoint, controlPoint };
        transforms.InvertPoints(pts, out inverted);
        if (inverted)
        {
            return new Curve(pts[0], pts[1], pts[2]);
        }
        return null;
    }

    /// <summary>Returns a new curve with the transformations of the queue applied.</summary>
    public IGeometryPrimitive Transform(TransformOperationQueue transforms)
    {
        if (transforms == null)
        {
            throw new ArgumentNullException("transforms");
        }
        Point2D[] pts = new Point2D[] { startPoint, endPoint, controlPoint };
        transforms.TransformPoints(pts);
        return new Curve(pts[0], pts[1], pts[2]);
    }

    /// <summary>Moves all the points of the curve by the given offset.</summary>
    public void Offset(Point2D point)
    {
        if (point.IsEmpty)
        {
            return;
        }
        Point2D tempStart = this.startPoint;
        tempStart.Offset(point);
        this.StartPoint = tempStart;
        Point2D tempEnd = this.endPoint;
        tempEnd.Offset(point);
        this.EndPoint = tempEnd;
        Point2D tempCtrl = this.controlPoint;
        tempCtrl.Offset(point);
        this.ControlPoint = tempCtrl;
    }

    /// <summary>Scales the curve about the origin of the coordinates.</summary>
    public void Scale(float scaleX, float scaleY)
    {
        this.Scale(scaleX, scaleY, Point2D.Empty);
    }

    /// <summary>Scales the curve about the given point.</summary>
    public void Scale(float scaleX, float scaleY, Point2D origin)
    {
        if ((scaleX != 1 || scaleY != 1) && !IsEmpty)
        {
            Curve curve = (Curve)GenericGeometry2D.Scale(this, scaleX, scaleY, origin);
            this.StartPoint = curve.StartPoint;
            this.EndPoint = curve.EndPoint;
            this.ControlPoint = curve.ControlPoint;
        }
    }

    /// <summary>Renders the fill of the figure closed by the curve's chord.</summary>
    public void RenderFill(IRenderGraphics graphics)
    {
        if (IsEmpty)
        {
            return;
        }
        using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
        {
            this.AddToGraphicsPath(path, graphics.UnitType);
            graphics.FillPath(path);
        }
    }

    /// <summary>Renders the curve.</summary>
    public void RenderOutline(IRenderGraphics graphics)
    {
        if (IsEmpty)
        {
            return;
        }
        PointF control = controlPoint.ToPointF(graphics.UnitType);
        graphics.DrawBezier(startPoint.ToPointF(graphics.UnitType), control, control, endPoint.ToPointF(graphics.UnitType));
    }

    /// <summary>Returns the curve running from its end point to its start point.</summary>
    public IGeometry1DPrimitive ReverseStartAndEndPoints()
    {
        return new Curve(this.endPoint, this.startPoint, this.controlPoint);
    }

    /// <summary>Gets the point of the curve halfway along its parameter: (start + 6 control + end) / 8.</summary>
    private Point2D MiddlePoint
    {
        get
        {
            MeasurementUnitType unitType = GetUnitType();
            PointF s = startPoint.ToPointF(unitType);
            PointF e = endPoint.ToPointF(unitType);
            PointF c = controlPoint.ToPointF(unitType);
            return new Point2D((s.X + 6.0 * c.X + e.X) / 8.0, (s.Y + 6.0 * c.Y + e.Y) / 8.0, unitType);
        }
    }

    /// <summary>Converts the curve to the elliptical arc of the circle through its start point, middle point and end point.</summary>
    public Arc ToArc()
    {
        return ToCircularArc().ToArc();
    }

    /// <summary>Converts the curve to a BezierCurve with both control points at the control point.</summary>
    public BezierCurve ToBezierCurve()
    {
        return new BezierCurve(this.startPoint, this.endPoint, this.controlPoint, this.controlPoint);
    }

    /// <summary>Converts the curve to a cardinal curve through its start point, middle point and end point.</summary>
    public CardinalCurve ToCardinalCurve()
    {
        return new CardinalCurve() { startPoint, MiddlePoint, endPoint };
    }

    /// <summary>Converts the curve to the circular arc through its start point, middle point and end point.</summary>
    public CircularArc ToCircularArc()
    {
        return new CircularArc(this.startPoint, this.endPoint, MiddlePoint);
    }

    /// <summary>Converts the geometry to an Element.</summary>
    public Element ToElement()
    {
        return new ElementCurve(this);
    }

    /// <summary>Converts the curve to the line from its start point to its end point.</summary>
    public Line ToLine()
    {
        return new Line(this.startPoint, this.endPoint);
    }

    /// <summary>Converts the curve into a Path object.</summary>
    public Path ToPath(bool closeFigure)
    {
        return GenericGeometry2D.ConvertToPath(this, closeFigure);
    }

    /// <summary>Converts the curve to a Polyspline holding it as its only segment.</summary>
    public Polyspline ToPolyspline()
    {
        return GenericGeometry2D.ConvertToPolyspline(this);
    }

    /// <summary>Returns a string that represents the curve.</summary>
    public override string ToString()
    {
        return TypeDescriptor.GetConverter(typeof(Curve)).ConvertToString(this);
    }

    /// <summary>Returns a string that represents the curve, in the given culture.</summary>
    public string ToString(CultureInfo culture)
    {
        return TypeDescriptor.GetConverter(typeof(Curve)).ConvertToString(null, culture, this);
    }

    /// <summary>Compares two curves.</summary>
    public static bool operator ==(Curve curve1, Curve curve2)
    {
        if ((object)curve1 == null)
        {
            return (object)curve2 == null;
        }
        return curve1.Equals(curve2);
    }

    /// <summary>Compares two curves.</summary>
    public static bool operator !=(Curve curve1, Curve curve2)
    {
        return !(curve1 == curve2);
    }

    /// <summary>Raises the PropertyChanged event.</summary>
    protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        if (!Deserializing && PropertyChanged != null)
        {
            PropertyChanged(this, e);
        }
    }

    /// <summary>Raises the PropertyChanging event.</summary>
    protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
    {
        if (!Deserializing && PropertyChanging != null)
        {
            PropertyChanging(this, e);
        }
    }

    /// <summary>Raises the PropertyChanged event for the named property.</summary>
    protected void RaisePropertyChangedEvent(string propertyName)
    {
        OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>Raises the PropertyChanging event for the named property.</summary>
    protected void RaisePropertyChangingEvent(string propertyName)
    {
        OnPropertyChanging(new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region Curve - public properties

    /// <summary>Describes an empty curve. A new instance is returned on every read.</summary>
    public static Curve Empty
    {
        get
        {
            return new Curve(Point2D.Empty, Point2D.Empty, Point2D.Empty);
        }
    }

    /// <summary>Bounding rectangle of the curve.</summary>
    [Browsable(false)]
    [Recordable(false)]
    public Rectangle2D Bounds
    {
        get
        {
            return GenericGeometry2D.GetBounds(this, true);
        }
    }

    /// <summary>A curve is an open figure.</summary>
    [Browsable(false)]
    public bool Closed
    {
        get
        {
            return false;
        }
    }

    /// <summary>Control point of the curve.</summary>
    [Description("Control point of the curve.")]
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
                RaisePropertyChangedEvent("ControlPoint");
            }
        }
    }

    /// <summary>The deserializing flag for the object.</summary>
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

    /// <summary>End point of the curve.</summary>
    [Description("End point of the curve.")]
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
                RaisePropertyChangedEvent("EndPoint");
            }
        }
    }

    /// <summary>Gets whether the curve is empty: all its points are empty.</summary>
    [Browsable(false)]
    public bool IsEmpty
    {
        get
        {
            return this.startPoint.IsEmpty && this.endPoint.IsEmpty && this.controlPoint.IsEmpty;
        }
    }

    /// <summary>Start point of the curve.</summary>
    [Description("Start point of the curve.")]
    [Recordable(true)]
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
                RaisePropertyChangingEvent("StartPoint");
                this.startPoint = value;
                RaisePropertyChangedEvent("StartPoint");
            }
        }
    }

    #endregion
}

}
