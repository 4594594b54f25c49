using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;

using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Geometry2D
{
/// <summary>Represents a closed cardinal spline: a smooth closed figure through its points, joining the last point back to the first.</summary>
public class ClosedCardinalCurve : Point2DCollection, IGeometryPrimitive, ICloneable
{
    #region ClosedCardinalCurve - private fields

    /// <summary>Always within 0 .. 3 when set through a constructor or the Tension property.</summary>
    private float tension;

    #endregion

    #region ClosedCardinalCurve - constructors

    /// <summary>This constructor creates an empty ClosedCardinalCurve with default tension 0.5.</summary>
    public ClosedCardinalCurve() : base(2)
    {
        // Keep this in step with the DefaultValue attribute on Tension.
        tension = 0.5f;
    }

    /// <summary>Constructor.</summary>
    [Description("Constructor.")]
    private ClosedCardinalCurve(StructuredDeserializationArchive archive) : base(archive)
    {
    }

    /// <summary>This constructor creates an empty ClosedCardinalCurve with the given tension.</summary>
    public ClosedCardinalCurve(float tension) : base(2)
    {
        if (tension < 0 || tension > 3)
        {
            throw new ArgumentOutOfRangeException("tension", tension, "Tension value must be within 0 .. 3 range.");
        }
        this.tension = tension;
    }

    #endregion

    #region ClosedCardinalCurve - public methods

    /// <summary>Adds the geometry (outline) of this element into the given graphics path.</summary>
    public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType)
    {
        AddToGraphicsPath(path, unitType, false);
    }

    /// <summary>Adds the geometry (outline) of this element into the given graphics path.</summary>
    /// <param name="path">Points to the GraphicsPath where the geometry of this graphic object is to be added.</param>
    /// <param name="unitType">MeasurementUnitType used for retrieving point coordinates when adding to graphics path.</param>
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
        }
        else
        {
            System.Drawing.PointF[] array = new System.Drawing.PointF[this.Count];
            CopyTo(array, unitType, 0);
            path.AddClosedCurve(array, tension);
            path.SetMarkers();
        }
    }

    /// <summary>Creates a deep copy of the ClosedCardinalCurve.</summary>
    public new object Clone()
    {
        ClosedCardinalCurve cc = new ClosedCardinalCurve(tension);
        foreach (Point2D p in this.List)
        {
            cc.InnerList.Add(p);
        }
        return cc;
    }

    /// <summary>Determines whether the given point is inside the closed curve.</summary>
    public bool Contains(Point2D point)
    {
        if (IsEmpty)
        {
            return false;
        }
        return GenericGeometry2D.Contains(this, point);
    }

    /// <summary>Determines whether the given point is inside the closed curve drawn with the given outline weight.</summary>
    public bool Contains(Point2D point, IMeasurementUnit outlineWeight)
    {
        if (IsEmpty)
        {
            return false;
        }
        return GenericGeometry2D.Contains(this, point, outlineWeight);
    }

    /// <summary>Determines whether the given point is on the curve's outline.</summary>
    public bool ContainsOnOutline(Point2D point)
    {
        if (IsEmpty)
        {
            return false;
        }
        return GenericGeometry2D.ContainsOnOutline(this, point);
    }

    /// <summary>Determines whether the given point is on the curve's outline drawn with the given weight.</summary>
    public bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
    {
        if (IsEmpty)
        {
            return false;
        }
        return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
    }

    /// <summary>Copies the values of the source ClosedCardinalCurve into this one.</summary>
    public void CopyFrom(ClosedCardinalCurve source)
    {
        base.CopyFrom(source);
        this.Tension = source.Tension;
    }

    /// <summary>Copies from the given generic geometry primitive into this object.</summary>
    void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
    {
        this.CopyFrom(primitive as ClosedCardinalCurve);
    }

    /// <summary>Returns the curve with the transformations of the queue undone, or null if they cannot be undone.</summary>
    IGeometryPrimitive IGeometryPrimitive.Invert(TransformOperationQueue transforms)
    {
        if (transforms == null)
        {
            throw new ArgumentNullException("transforms");
        }
        bool inverted;
        Point2D[] pts = new Point2D[this.Count];
        this.CopyTo(pts, 0);
        transforms.InvertPoints(pts, out inverted);
        if (inverted)
        {
            ClosedCardinalCurve cc = new ClosedCardinalCurve(this.Tension);
            for (int i = 0; i < pts.Length; i++)
            {
                cc.Add(pts[i]);
            }
            return cc;
        }
        return null;
    }

    /// <summary>Returns a new curve with the transformations of the queue applied.</summary>
    IGeometryPrimitive IGeometryPrimitive.Transform(TransformOperationQueue transforms)
    {
        if (transforms == null)
        {
            throw new ArgumentNullException("transforms");
        }
        Point2D[] pts = new Point2D[this.Count];
        this.CopyTo(pts, 0);
        transforms.TransformPoints(pts);
        ClosedCardinalCurve cc = new ClosedCardinalCurve(this.Tension);
        for (int i = 0; i < pts.Length; i++)
        {
            cc.Add(pts[i]);
        }
        return cc;
    }

    /// <summary>Deserializes the object using the given archive.</summary>
    [Description("Deserializes the object using the given archive.")]
    public override void Deserialize(StructuredDeserializationArchive archive)
    {
        base.Deserialize(archive);
        archive.ReadVersion(1, 0, 0, 0);
        this.tension = archive.ReadSingle();
    }

    /// <summary>Serializes the object using the given archive.</summary>
    [Description("Serializes the object using the given archive.")]
    public override void Serialize(StructuredSerializationArchive archive)
    {
        base.Serialize(archive);
        archive.WriteVersion(1, 0, 0, 0);
        archive.Write(tension);
    }

    /// <summary>Returns a boolean value determining whether this instance is equal to the specified one.</summary>
    public override bool Equals(object obj)
    {
        ClosedCardinalCurve curve = obj as ClosedCardinalCurve;
        if ((object)curve == null)
        {
            return false;
        }
        if (this.Tension != curve.Tension || this.Count != curve.Count)
        {
            return false;
        }
        for (int i = 0; i < this.Count; i++)
        {
            if (!this[i].Equals(curve[i]))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>Returns the hash code for this object.</summary>
    public override int GetHashCode()
    {
        return GetPointsHashCode();
    }

    /// <summary>Compares two ClosedCardinalCurve objects.</summary>
    public static bool operator ==(ClosedCardinalCurve curve1, ClosedCardinalCurve curve2)
    {
        if ((object)curve1 == null)
        {
            return (object)curve2 == null;
        }
        return curve1.Equals(curve2);
    }

    /// <summary>Compares two ClosedCardinalCurve objects.</summary>
    public static bool operator !=(ClosedCardinalCurve curve1, ClosedCardinalCurve curve2)
    {
        return !(curve1 == curve2);
    }

    /// <summary>Renders the fill of the closed curve using the given IRenderGraphics interface as output.</summary>
    public void RenderFill(IRenderGraphics graphics)
    {
        if (this.IsEmpty)
        {
            return;
        }
        System.Drawing.PointF[] array = new System.Drawing.PointF[this.Count];
        this.CopyTo(array, graphics.UnitType, 0);
        graphics.FillClosedCurve(array, tension);
    }

    /// <summary>Renders the outline of the closed curve using the given IRenderGraphics interface as output.</summary>
    public void RenderOutline(IRenderGraphics graphics)
    {
        if (this.IsEmpty)
        {
            return;
        }
        System.Drawing.PointF[] array = new System.Drawing.PointF[this.Count];
        this.CopyTo(array, graphics.UnitType, 0);
        graphics.DrawClosedCurve(array, tension);
    }

    /// <summary>Converts the closed curve to an open CardinalCurve through the same points with the same tension.</summary>
    public CardinalCurve ToCardinalCurve()
    {
        CardinalCurve curve = new CardinalCurve(tension);
        for (int i = 0; i < this.Count; i++)
        {
            curve.Add(this[i]);
        }
        return curve;
    }

    /// <summary>Converts the geometry to an Element.</summary>
    public Element ToElement()
    {
        return new ElementClosedCardinalCurve(this);
    }

    /// <summary>Converts the closed curve to a Path object.</summary>
    public Path ToPath()
    {
        return GenericGeometry2D.ConvertToPath(this, true);
    }

    /// <summary>Converts the closed curve to a closed Polyspline of the bezier curves that make it up.</summary>
    /// <remarks>
    /// A cardinal spline is a chain of cubic bezier curves: the one from point i to point i + 1 has the control points
    /// p[i] + tension / 3 * (p[i + 1] - p[i - 1]) and p[i + 1] - tension / 3 * (p[i + 2] - p[i]), the indices running round the figure.
    /// </remarks>
    public Polyspline ToPolyspline()
    {
        Polyspline polyspline = new Polyspline();
        if (IsEmpty)
        {
            return polyspline;
        }

        MeasurementUnitType unitType = GetUnitType();
        int n = this.Count;
        System.Drawing.PointF[] pts = new System.Drawing.PointF[n];
        this.CopyTo(pts, unitType, 0);
        float k = tension / 3f;
        for (int i = 0; i < n; i++)
        {
            System.Drawing.PointF prev = pts[(i + n - 1) % n];
            System.Drawing.PointF p0 = pts[i];
            System.Drawing.PointF p1 = pts[(i + 1) % n];
            System.Drawing.PointF next = pts[(i + 2) % n];
            BezierCurve segment = new BezierCurve(
                this[i],
                this[(i + 1) % n],
                new Point2D(p0.X + k * (p1.X - prev.X), p0.Y + k * (p1.Y - prev.Y), unitType),
                new Point2D(p1.X - k * (next.X - p0.X), p1.Y - k * (next.Y - p0.Y), unitType));
            if (i == n - 1)
            {
                polyspline.CloseFigure(segment);
            }
            else
            {
                polyspline.AddToTail(segment);
            }
        }
        return polyspline;
    }

    #endregion

    #region ClosedCardinalCurve - public properties

    /// <summary>Bounding rectangle of this geometry.</summary>
    [Recordable(false)]
    [Browsable(false)]
    public Rectangle2D Bounds
    {
        get
        {
            return GenericGeometry2D.GetBounds(this, Tension > 0);
        }
    }

    /// <summary>A closed cardinal curve is always a closed figure.</summary>
    [Browsable(false)]
    public bool Closed
    {
        get
        {
            return true;
        }
    }

    /// <summary>The last point of the curve, from which it closes back to the start point.</summary>
    [Browsable(false)]
    [Recordable(false)]
    [Hookable(false)]
    public Point2D EndPoint
    {
        get
        {
            if (Count == 0)
            {
                return Point2D.Empty;
            }
            return this[Count - 1];
        }
    }

    /// <summary>A Boolean value determining whether the curve has fewer than two points.</summary>
    [Browsable(false)]
    public bool IsEmpty
    {
        get
        {
            return (Count < 2);
        }
    }

    /// <summary>The first point of the curve.</summary>
    [Recordable(false)]
    [Browsable(false)]
    [Hookable(false)]
    public Point2D StartPoint
    {
        get
        {
            if (Count == 0)
            {
                return Point2D.Empty;
            }
            return this[0];
        }
    }

    /// <summary>Tension value, which must be within 0 .. 3.</summary>
    [Description("Tension value, which must be equal to or larger than 0.")]
    [DefaultValue(0.5f)]
    [Recordable(true)]
    [RecordingCollapsible(true)]
    public float Tension
    {
        get
        {
            return this.tension;
        }
        set
        {
            if (tension != value)
            {
                if (value < 0 || value > 3)
                {
                    throw new ArgumentOutOfRangeException("Tension", value, "Tension value must be within 0 .. 3 range.");
                }
                RaisePropertyChangingEvent("Tension");
                this.tension = value;
                RaisePropertyChangedEvent("Tension");
            }
        }
    }

    #endregion
}

}
