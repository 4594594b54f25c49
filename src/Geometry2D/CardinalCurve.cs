using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;

using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Geometry2D
{
/// <summary>Represents the CardinalCurve class.</summary>
public class CardinalCurve : Point2DCollection, IGeometry1DPrimitive, IGeometryPrimitive, ICloneable
{
    #region CardinalCurve - private fields

    /// <summary>
    /// Always within 0 .. 3 when set through a constructor or the Tension property. Deserialize
    /// assigns it directly from the archive.
    /// </summary>
    private float tension;

    #endregion

    #region CardinalCurve - constructors

    /// <summary>This constructor creates an empty CardinalCurve with default tension 0.5.</summary>
    public CardinalCurve() : base(2)
    {
        // Keep this in step with the DefaultValue attribute on Tension. Property grids use that
        // attribute to decide whether the value shows as changed and what Reset restores.
        tension = 0.5f;
    }

    /// <summary>Constructor.</summary>
    [Description("Constructor.")]
    private CardinalCurve(StructuredDeserializationArchive archive) : base(archive)
    {
    }

    /// <summary>This constructor creates an empty CardinalCurve with the given tension.</summary>
    public CardinalCurve(float tension) : base(2)
    {
        // Both ends of the range are accepted, and at 0 GDI+ draws straight segments between the
        // points. The same check guards every constructor that takes a tension and the Tension
        // setter.
        if (tension < 0 || tension > 3)
        {
            throw new ArgumentOutOfRangeException("tension", tension, "Tension value must be within 0 .. 3 range.");
        }
        this.tension = tension;
    }

    /// <summary>This constructor creates a cardinal curve from the given array of points, filling its entire length.</summary>
    public CardinalCurve(Point2D[] array, int index, float tension) : base(array, index, 2)
    {
        if (tension < 0 || tension > 3)
        {
            throw new ArgumentOutOfRangeException("tension", tension, "Tension value must be within 0 .. 3 range.");
        }
        this.tension = tension;
    }

    /// <summary>This constructor creates a cardinal curve from the given array of points, filling its entire length.</summary>
    /// <remarks>Points coordinates are interpreted as being defined in the given unit type.</remarks>
    public CardinalCurve(System.Drawing.PointF[] array, MeasurementUnitType unitType, int index, float tension) : base(array, unitType, index, 2)
    {
        if (tension < 0 || tension > 3)
        {
            throw new ArgumentOutOfRangeException("tension", tension, "Tension value must be within 0 .. 3 range.");
        }
        this.tension = tension;
    }

    /// <summary>This constructor creates a cardinal curve from the given array of points, filling its entire length.</summary>
    /// <remarks>Points coordinates are interpreted as being defined in the given DPI horizontal and vertical values.</remarks>
    public CardinalCurve(System.Drawing.PointF[] array, float dpiX, float dpiY, int index, float tension) : base(array, dpiX, dpiY, index, 2)
    {
        if (tension < 0 || tension > 3)
        {
            throw new ArgumentOutOfRangeException("tension", tension, "Tension value must be within 0 .. 3 range.");
        }
        this.tension = tension;
    }

    #endregion

    #region CardinalCurve - public methods

    /// <summary>Adds the geometry (outline) of this element into the given graphics path.</summary>
    /// <param name="path">Points to the GraphicsPath where the geometry of this graphic object is to be added.</param>
    /// <param name="unitType">MeasurementUnitType used for retrieving point coordinates when adding to graphics path.</param>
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
        // Fewer than two points cannot form a curve, so nothing is added to the path.
        if (IsEmpty)
        {
            return;
        }
        if (flatten)
        {
            // Flattening approximates the curve with line segments through the shared generic
            // routine instead of handing the tension to GDI+.
            GenericGeometry2D.AddToGraphicsPathAndFlatten(this, path, unitType);
        }
        else
        {
            System.Drawing.PointF[] array = new System.Drawing.PointF[this.Count];
            // Coordinates are converted into the requested unit type so the path matches the
            // caller's graphics units.
            CopyTo(array, unitType, 0);
            path.AddCurve(array, tension);
            // Marks the end of this curve so an iterator over a shared path can separate it from
            // figures added later.
            path.SetMarkers();
        }
    }

    /// <summary>Creates a deep copy of the CardinalCurve.</summary>
    public object Clone()
    {
        CardinalCurve cc = new CardinalCurve(tension);
        // Points are read from List and written straight to InnerList, filling the copy without
        // going through its public Add.
        foreach (Point2D p in this.List)
        {
            cc.InnerList.Add(p);
        }
        return cc;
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

    /// <summary>Determines whether the given point is on this curve's outline.</summary>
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

    /// <summary>Copies the values of the source CardinalCurve into this CardinalCurve.</summary>
    public void CopyFrom(CardinalCurve source)
    {
        base.CopyFrom(source);
        this.Tension = source.Tension;
    }

    /// <summary>
    /// Copies from the given generic geometry primitive into this object.
    /// </summary>
    void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
    {
        this.CopyFrom(primitive as CardinalCurve);
    }

    /// <summary>Determines if the geometry is inverted by using the given transform operation queue, and 
    /// if so, returns its inversed version.</summary>
    /// <param name="transforms">The TransformOperationQueue storing the operations to check.</param>
    /// <returns>The CardinalCurve in inverted form (if applicable), or null.</returns>
    /// <remarks>When inverting, this method does not detect that the transform is creating a reflection 
    /// and does not compensate for it.</remarks>
    IGeometryPrimitive IGeometryPrimitive.Invert(TransformOperationQueue transforms)
    {
        if (transforms == null)
        {
            throw new ArgumentNullException("transforms");
        }
        // Using the given transformation queue, transform all this element's point data.
        bool inverted;
        Point2D[] pts = new Point2D[this.Count];
        this.CopyTo(pts, 0);
        // Works on the copied array in place and reports whether inversion was possible, so this
        // curve's own points are never changed.
        transforms.InvertPoints(pts, out inverted);
        if (inverted)
        {
            // Create a new transformed curve.
            CardinalCurve cc = new CardinalCurve(this.Tension);
            for (int i = 0; i < pts.Length; i++)
            {
                cc.Add(pts[i]);
            }
            return cc;
        }
        // Null means the queue reported no inversion.
        return null;
    }

    /// <summary>Transforms this geometry primitive by using the given transform operation queue.</summary>
    /// <param name="transforms">The TransformOperationQueue storing the operations to apply.</param>
    /// <returns>A new transformed CardinalCurve primitive.</returns>
    IGeometryPrimitive IGeometryPrimitive.Transform(TransformOperationQueue transforms)
    {
        if (transforms == null)
        {
            throw new ArgumentNullException("transforms");
        }
        // Transform all this element's point data (including some data in other units).
        Point2D[] pts = new Point2D[this.Count];
        this.CopyTo(pts, 0);
        // The transform is applied to the copy, so this curve stays as it was. The result is
        // always a new curve with the same tension.
        transforms.TransformPoints(pts);
        // Create a new transformed curve.
        CardinalCurve cc = new CardinalCurve(this.Tension);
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
        // Must mirror Serialize: base collection data first, then the version, then tension as a
        // single-precision value.
        archive.ReadVersion(1, 0, 0, 0);
        this.tension = archive.ReadSingle();
    }

    /// <summary>Returns a boolean value determining whether this instance is equal to the specified one.</summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        if (!(obj is CardinalCurve))
        {
            return false;
        }
        CardinalCurve curve = (CardinalCurve)obj;
        // Tension is compared exactly as a float before the points. Points are then compared in
        // order, so a reversed curve is not equal.
        if (this.Tension != curve.Tension)
        {
            return false;
        }
        if (this.Count != curve.Count)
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
        // Tension is not mixed into the hash, so curves differing only in tension may share one.
        return GetPointsHashCode();
    }

    /// <summary>Compares two CardinalCurve objects.</summary>
    public static bool operator ==(CardinalCurve curve1, CardinalCurve curve2)
    {
        // Casting to object compares references and avoids calling this operator recursively
        // during the null checks.
        return ((((object) curve1) == null && ((object) curve2) == null) || ((((object) curve1) != null && ((object) curve2) != null) && curve1.Equals(curve2)));
    }

    /// <summary>Compares two CardinalCurve objects.</summary>
    public static bool operator !=(CardinalCurve curve1, CardinalCurve curve2)
    {
        if (((object) curve1) == null && ((object) curve2) == null)
        {
            return false;
        }
        // Always the negation of ==: two nulls are equal, one null is unequal, and otherwise
        // Equals decides.
        return ((((object) curve1) == null || ((object) curve2) == null) || !curve1.Equals(curve2));
    }

    /// <summary>Renders the fill of this graphic object using the given IRenderGraphics interface as output.</summary>
    public void RenderFill(IRenderGraphics graphics)
    {
        if (this.IsEmpty)
        {
            return;
        }
        // Winding fill mode fills regions where the curve crosses itself instead of leaving
        // alternating holes.
        GraphicsPath path = new GraphicsPath(FillMode.Winding);
        using (path)
        {
            this.AddToGraphicsPath(path, graphics.UnitType);
            graphics.FillPath(path);
        }
    }

    /// <summary>Renders the outline of this graphic object using the given IRenderGraphics interface as output.</summary>
    public void RenderOutline(IRenderGraphics graphics)
    {
        if (this.IsEmpty)
        {
            return;
        }
        System.Drawing.PointF[] array = new System.Drawing.PointF[this.Count];
        this.CopyTo(array, graphics.UnitType, 0);
        // Drawn directly rather than through a path. Passing the same tension as AddToGraphicsPath
        // keeps outline and fill on the same spline.
        graphics.DrawCurve(array, tension);
    }

    /// <summary>Reverses the start and end points of data in this geometry primitive, returning the reversed version.</summary>
    /// <returns>The reversed version of this geometry.</returns>
    public IGeometry1DPrimitive ReverseStartAndEndPoints()
    {
        CardinalCurve cc = new CardinalCurve(this.Tension);
        // Walks from the last point to the first. Tension is kept, so only the point order
        // changes.
        for (int i = this.Count - 1; i >= 0; i--)
        {
            cc.Add(this[i]);
        }
        return cc;
    }

    /// <summary>Serializes the object using the given archive.</summary>
    [Description("Serializes the object using the given archive.")]
    public override void Serialize(StructuredSerializationArchive archive)
    {
        // Order must match Deserialize: base data first, then the version, then tension.
        base.Serialize(archive);
        // Write serialization version.
        archive.WriteVersion(1, 0, 0, 0);
        // Write tension value.
        archive.Write(tension);
    }

    /// <summary>Converts the CardinalCurve to a ClosedCardinalCurve.</summary>
    /// <returns>A ClosedCardinalCurve object.</returns>
    public ClosedCardinalCurve ToClosedCardinalCurve()
    {
        ClosedCardinalCurve curve = new ClosedCardinalCurve(tension);
        for (int i = 0; i < this.Count; i++)
        {
            // Points and tension carry over, and closing the figure is left to
            // ClosedCardinalCurve.
            curve.Add(this[i]);
        }
        return curve;
    }

    /// <summary>Converts the geometry to an Element.</summary>
    /// <returns>An Element containing the geometry of this object.</returns>
    public Element ToElement()
    {
        return new ElementCardinalCurve(this);
    }

    /// <summary>Converts the CardinalCurve object to a Lines object.</summary>
    /// <returns>A Lines object.</returns>
    public Lines ToLines()
    {
        Lines lines = new Lines();
        for (int i = 0; i < this.Count; i++)
        {
            // Only the points carry over; tension is dropped.
            lines.Add(this[i]);
        }
        return lines;
    }

    /// <summary>Converts the CardinalCurve object to a Path object.</summary>
    /// <param name="closeFigure">If true, closes the figure before its end.</param>
    /// <returns>A Path object.</returns>
    public Path ToPath(bool closeFigure)
    {
        return GenericGeometry2D.ConvertToPath(this, closeFigure);
    }

    /// <summary>Converts the CardinalCurve object to a Polyspline object.</summary>
    /// <returns>A Polyspline object.</returns>
    public Polyspline ToPolyspline()
    {
        return GenericGeometry2D.ConvertToPolyspline(this);
    }

    #endregion

    #region CardinalCurve - public properties

    /// <summary>Bounding rectangle of this geometry.</summary>
    [Recordable(false)]
    [Browsable(false)]
    public Rectangle2D Bounds
    {
        get
        {
            // The flag is false only at zero tension, where the curve runs straight between its
            // points.
            return GenericGeometry2D.GetBounds(this, Tension > 0);
        }
    }

    /// <summary>Determines whether this geometry represents a closed figure.</summary>
    [Browsable(false)]
    public bool Closed
    {
        get
        {
            return false;
        }
    }

    /// <summary>Terminal point of the Cardinal curve.</summary>
    [Browsable(false)]
    [Recordable(false)]
    [Hookable(false)]
    public Point2D EndPoint
    {
        get
        {
            // An empty curve reports Point2D.Empty instead of indexing at -1.
            if (Count == 0)
            {
                return Point2D.Empty;
            }
            return this[Count - 1];
        }
        set
        {
            if (Count == 0)
            {
                this[0] = value;
                this[1] = value;
                return;
            }
            // With a single point, this also replaces the start point.
            this[Count - 1] = value;
        }
    }

    /// <summary>
    /// A Boolean value determining whether the collection is empty or not.
    /// </summary>
    [Browsable(false)]
    public bool IsEmpty
    {
        get
        {
            // A single point counts as empty, so drawing, hit-testing and path building all skip
            // it.
            return (Count < 2);
        }
    }

    /// <summary>Start point of the Cardinal curve.</summary>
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
        set
        {
            if (Count == 0)
            {
                this[0] = value;
                this[1] = value;
                return;
            }
            // With a single point, this also replaces the end point.
            this[0] = value;
        }
    }

    /// <summary>Tension value, which must be equal to or larger than 0.</summary>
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
            // Assigning the current value returns early without validating or raising events.
            if (tension != value)
            {
                if (value < 0 || value > 3)
                {
                    // Thrown before any event, so listeners never see a change that is then
                    // rejected.
                    throw new ArgumentOutOfRangeException("Tension", value, "Tension value must be within 0 .. 3 range.");
                }
                // PropertyChanging fires before the field changes and PropertyChanged after it, so
                // listeners can read both the old and the new value.
                RaisePropertyChangingEvent("Tension");
                this.tension = value;
                RaisePropertyChangedEvent("Tension");
            }
        }
    }

    #endregion
}

}
