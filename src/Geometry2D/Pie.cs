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
/// Defines a pie.
/// </summary>
[TypeConverterAttribute(typeof(PieConverter))]
[DefaultEvent("PropertyChanged")]
[DefaultProperty("BoundingRectangle")]
public class Pie : IGeometry2DPrimitive, IGeometryPrimitive, ICloneable, IInlineSerialization
{
    #region Implementation fields

    /// <summary>
    /// The pie is stored as a bounding rectangle plus two angles in degrees. Start and end points
    /// are never stored; they are derived through Arc on every read, so they always follow the
    /// current rectangle and angles.
    /// </summary>
    private Rectangle2D boundingRect;

    [Description("The deserializing flag for deserialization.")]
    private bool deserializing;

    private float startAngle;
    private float sweepAngle;

    #endregion

    #region Construction

    /// <summary>
    /// Initializes a new instance of the pie class.
    /// Bounding rectangle is empty. StartAngle and SweepAngle are 0.
    /// </summary>
    public Pie()
    {
        boundingRect = Rectangle2D.Empty;
        startAngle = 0;
        sweepAngle = 0;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="archive">Reference to dom archive holding serialization data</param>
    [Description("Constructor.")]
    private Pie(StructuredDeserializationArchive archive)
    {
    }

    /// <summary>
    /// Initializes a new instance of the Pie class.
    /// The pie is defined by the bounding rectangle and by the start and end points
    /// of the equivalent elliptical arc.
    /// </summary>
    /// <param name="boundingRect">The bounding rectangle of the pie</param>
    /// <param name="startPoint">Start point of the arc</param>
    /// <param name="endPoint">End point of the arc</param>
    public Pie(Rectangle2D boundingRect, Point2D startPoint, Point2D endPoint)
    {
        this.boundingRect = boundingRect;
        // The two points are used only to derive the angles through Arc and are not kept
        // afterwards.
        var arc = new Arc(boundingRect, startPoint, endPoint);
        startAngle = arc.StartAngle;
        sweepAngle = arc.SweepAngle;
    }

    /// <summary>
    /// Initializes a new instance of the Pie class.
    /// The pie is defined by the bounding rectangle and by startAngle and sweepAngle.
    /// </summary>
    /// <param name="boundingRect">The bounding rectangle of the pie</param>
    /// <param name="startAngle">
    /// The starting angle of the pie in degrees, measured clockwise from the x-axis to the starting point of the pie's arc.
    /// </param>
    /// <param name="sweepAngle">
    /// The sweep angle of the arc in degrees. The sweep angle is measured clockwise from the starting point of the arc.
    /// </param>
    public Pie(Rectangle2D boundingRect, float startAngle, float sweepAngle)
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
    #region IGeometry2DPrimitive Members

    /// <summary>
    /// Gets or sets a bounding rectangle.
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
                // Changing is raised before the field is written and Changed after it, so handlers
                // see the old value first and the new one second. Assigning an equal value raises
                // neither event.
                RaisePropertyChangingEvent("BoundingRectangle");
                boundingRect = value;
                RaisePropertyChangedEvent("BoundingRectangle");
            }
        }
    }

    /// <summary>
    /// Gets the <see cref="Rectangle2D"/> structure that encloses this pie
    /// without the defining edges. Use Rectangle2D.Inflate if you want to
    /// enlarge the bounding rectangle to include also the edging width.
    /// </summary>
    [Recordable(false)]
    [Browsable(false)]
    public Rectangle2D Bounds
    {
        get { return GenericGeometry2D.GetBounds(this, true); }
    }

    /// <summary>
    /// Gets or sets the height of the geometric primitive.
    /// </summary>
    IMeasurementUnit IGeometry2DPrimitive.Height
    {
        get { return Bounds.Height; }
        set
        {
            if (((IGeometry2DPrimitive)this).Height != value)
            {
                // The ratio stays 0 unless both the new and the current height are non-zero, so
                // the Scale is never built from a zero height.
                float ratio = 0;
                if (value.Value != 0 && ((IGeometry2DPrimitive)this).Height.Value != 0)
                {
                    ratio = (float)new Scale(value, ((IGeometry2DPrimitive)this).Height).Value;
                }

                // Scaling is about the current center, so the pie grows or shrinks evenly above
                // and below it. The x factor of 1 leaves the width as it is.
                var point = Bounds.Center;
                using var transforms = new TransformOperationQueue(GetUnitType());
                transforms.Enqueue(new TransformScale(1, ratio, point));
                // Transform returns a new pie and leaves this one as it was. Its values are copied
                // back through the properties, so each one that changed raises its own events, in
                // the order rectangle, start, sweep.
                var pie = (Pie)Transform(transforms);
                BoundingRectangle = pie.BoundingRectangle;
                StartAngle = pie.StartAngle;
                SweepAngle = pie.SweepAngle;
            }
        }
    }

    /// <summary>
    /// Gets or sets the width of the geometric primitive.
    /// </summary>
    IMeasurementUnit IGeometry2DPrimitive.Width
    {
        get { return Bounds.Width; }
        set
        {
            if (((IGeometry2DPrimitive)this).Width != value)
            {
                // Same as the Height setter with the axes swapped: only the x factor changes, and
                // scaling is about the center.
                float ratio = 0;
                if (value.Value != 0 && ((IGeometry2DPrimitive)this).Width.Value != 0)
                {
                    ratio = (float)new Scale(value, ((IGeometry2DPrimitive)this).Width).Value;
                }

                var point = Bounds.Center;
                using var transforms = new TransformOperationQueue(GetUnitType());
                transforms.Enqueue(new TransformScale(ratio, 1, point));
                var pie = (Pie)Transform(transforms);
                BoundingRectangle = pie.BoundingRectangle;
                StartAngle = pie.StartAngle;
                SweepAngle = pie.SweepAngle;
            }
        }
    }
    #endregion
    #region IInlineSerialization Members

    /// <summary>
    /// The deserializing flag for the object.
    /// </summary>
    [Browsable(false)]
    [Description("The deserializing flag for the object.")]
    public bool Deserializing
    {
        // While this is true, OnPropertyChanging and OnPropertyChanged raise nothing.
        get { return deserializing; }
        set { deserializing = value; }
    }

    /// <summary>
    /// Deserializes the object using the given archive.
    /// </summary>
    /// <param name="archive">Reference to the archive used for deserialization</param>
    [Description("Deserializes the object using the given archive.")]
    public virtual void Deserialize(StructuredDeserializationArchive archive)
    {
        int versionRead = archive.ReadVersion(1, 0, 0, 1);
        // Fields are set directly rather than through the setters, so loading raises no change
        // events.
        boundingRect = DomSerializationHelper.ReadRectangle2D(archive);

        if (versionRead < DottedVersion.BuildVersion(1, 0, 0, 1))
        {
            startAngle = (float)DomSerializationHelper.ReadAngle(archive).Degree;
            sweepAngle = (float)DomSerializationHelper.ReadAngle(archive).Degree;
        }
        else
        {
            startAngle = (float)archive.ReadDouble();
            sweepAngle = (float)archive.ReadDouble();
        }
    }

    /// <summary>
    /// Determines whether the specified <see cref="Object"/> is equivalent to the pie.
    /// </summary>
    /// <param name="obj">The Object to test</param>
    /// <returns>true if value is a Pie structure with the same dimensions as this Pie structure; otherwise, false</returns>
    public override bool Equals(Object obj)
    {
        // Check for null return not true
        if (obj == null)
        {
            return false;
        }

        // Check obj is the same type of this pie
        if (!(obj is Pie))
        {
            return false;
        }

        // Check for members equality
        var pie = (Pie)obj;
        // Angles are compared exactly as floats, so 90 and 90.0001 differ, and so do 0 and 360
        // even though they name the same direction.
        return boundingRect.Equals(pie.boundingRect) && startAngle == pie.startAngle && sweepAngle == pie.sweepAngle;
    }

    /// <summary>
    /// Gets the hash code for the pie.
    /// </summary>
    /// <returns>The hash code for the pie.</returns>
    public override int GetHashCode()
    {
        // bitwise xor the hash codes of bounding rectangle, startAngle and sweepAngle
        return boundingRect.GetHashCode() ^ startAngle.GetHashCode() ^ sweepAngle.GetHashCode();
    }

    /// <summary>
    /// Gets the unit type of measurement of the pie.
    /// </summary>
    /// <returns>The unit type of measurement of the pie</returns>
    public MeasurementUnitType GetUnitType()
    {
        bool mixed;
        return GetUnitType(out mixed);
    }

    /// <summary>
    /// Gets the unit type of measurement of the pie and reports whether
    /// the bounding rectangle uses mixed unit types.
    /// </summary>
    /// <param name="mixed">Set to true if different unit types are used</param>
    /// <returns>The unit type of measurement of the pie</returns>
    public MeasurementUnitType GetUnitType(out bool mixed)
    {
        // Only the rectangle carries units; the angles are plain degrees and play no part here.
        return boundingRect.GetUnitType(out mixed);
    }

    /// <summary>
    /// Resizes the bounding rectangle to include also the edging width of the primitive.
    /// </summary>
    /// <param name="size">The size the rectangle should be enlarged by</param>
    public void Inflate(Size2D size)
    {
        BoundingRectangle = Rectangle2D.Inflate(boundingRect, size);
    }

    /// <summary>
    /// Resizes the specified pie to include also the edging width of the primitive.
    /// </summary>
    /// <param name="pie">Pie to inflate</param>
    /// <param name="size">The size the rectangle should be enlarged by</param>
    public static Pie Inflate(Pie pie, Size2D size)
    {
        // Returns a new pie and leaves the given one unchanged; the angles are copied as they are.
        return new Pie(Rectangle2D.Inflate(pie.boundingRect, size), pie.startAngle, pie.sweepAngle);
    }

    /// <summary>
    /// Invert a pie.
    /// </summary>
    /// <param name="transforms">Defines the invert operation.</param>
    /// <returns>An output element if the inverse of the composite transformation matrix does exist; otherwise, null.</returns>
    /// <exception cref="ArgumentNullException">Throws ArgumentNullException if the "transforms parameter is null.</exception>
    public IGeometryPrimitive Invert(TransformOperationQueue transforms)
    {
        if (transforms == null)
        {
            throw new ArgumentNullException("transforms");
        }

        // Matrix.Invert works in place, so the inversion is done on a clone, which is disposed
        // when the block ends.
        Matrix matrix = transforms.CurrentCompositeMatrix.Clone();
        using (matrix)
        {
            // A singular matrix, such as one scaling an axis by zero, has no inverse; null is
            // returned instead of throwing.
            if (!matrix.IsInvertible)
            {
                return null;
            }

            matrix.Invert();
            // A rotated or flipped pie can no longer be described by an axis-aligned rectangle and
            // clockwise angles. It is therefore turned into a flattened polyspline and that is
            // inverted, so the result is not a Pie.
            if (GenericGeometry2D.MatrixHasRotation(matrix) || GenericGeometry2D.MatrixHasFlip(matrix))
            {
                using var polyspline = ToPolyspline();
                return polyspline.Flatten(GetUnitType()).Invert(transforms);
            }

            // Without rotation or flip only the rectangle is inverted, and the angles are kept as
            // they are.
            return new Pie((Rectangle2D)BoundingRectangle.Invert(transforms), StartAngle, SweepAngle);
        }
    }

    /// <summary>
    /// Offsets the pie by the specified offset.
    /// </summary>
    /// <param name="point">The amount to offset</param>
    public void Offset(Point2D point)
    {
        // The offset is applied to a local copy and assigned back through BoundingRectangle, so
        // the change events are raised.
        var rect = boundingRect;
        rect.Offset(point);
        BoundingRectangle = rect;
    }

    /// <summary>
    /// Raises the PropertyChanged event.
    /// </summary>
    /// <param name="e">A ProperyChangedEvent instance</param>
    protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        // Events are muted while deserializing, so loading an object does not report edits.
        if (!Deserializing && PropertyChanged != null)
        {
            PropertyChanged(this, e);
        }
    }

    /// <summary>
    /// Raises the PropertyChanging event.
    /// </summary>
    /// <param name="e">A ProperyChangingEvent instance</param>
    protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
    {
        if (!Deserializing && PropertyChanging != null)
        {
            PropertyChanging(this, e);
        }
    }

    /// <summary>
    /// Equality operator compares two pies to see if they exact same equal value.
    /// </summary>
    /// <param name="pie1">The first pie to compare</param>
    /// <param name="pie2">The second pie to compare</param>
    /// <returns>True if the pies are identical/equal; otherwise false</returns>
    public static bool operator ==(Pie pie1, Pie pie2)
    {
        // If both are null, or both are same instance, return true
        if ((object)pie1 == null && (object)pie2 == null)
        {
            return true;
        }

        // The casts to object make these null tests reference comparisons; using == on Pie here
        // would call this operator again and recurse.
        return ((object)pie1 != null && (object)pie2 != null && pie1.Equals(pie2));
    }

    /// <summary>
    /// Inequality operator compares two pies to see if they not the same or equal value.
    /// </summary>
    /// <param name="pie1">The first pie to compare</param>
    /// <param name="pie2">The second pie to compare</param>
    /// <returns>True if the pies are not identical/equal; otherwise false</returns>
    public static bool operator !=(Pie pie1, Pie pie2)
    {
        // If both are null, or both are same instance, return false
        if ((object)pie1 == null && (object)pie2 == null)
        {
            return false;
        }

        return ((object)pie1 == null || (object)pie2 == null || !pie1.Equals(pie2));
    }

    /// <summary>
    /// Raises the PropertyChanged event with the given parameters.
    /// </summary>
    /// <param name="propertyName">The name of the property changed</param>
    protected void RaisePropertyChangedEvent(string propertyName)
    {
        var e = new PropertyChangedEventArgs(propertyName);
        OnPropertyChanged(e);
    }

    /// <summary>
    /// Raises the PropertyChanging event with the given parameters.
    /// </summary>
    /// <param name="propertyName">The name of the property changed</param>
    protected void RaisePropertyChangingEvent(string propertyName)
    {
        var e = new PropertyChangedEventArgs(propertyName);
        OnPropertyChanging(e);
    }

    /// <summary>
    /// Paints the fill color and pattern of the primitive object
    /// using the render graphics hardware abstraction layer implementation.
    /// </summary>
    /// <param name="graphics">IRenderGraphics implementation</param>
    public void RenderFill(IRenderGraphics graphics)
    {
        // The rectangle is converted to the unit type of the graphics target; the angles are
        // passed on unchanged, in degrees.
        graphics.FillPie(boundingRect.ToRectangleF(graphics.UnitType), startAngle, sweepAngle);
    }

    /// <summary>
    /// Paints the outline the primitive object
    /// using the render graphics hardware abstraction layer implementation.
    /// </summary>
    /// <param name="graphics">IRenderGraphics implementation</param>
    public void RenderOutline(IRenderGraphics graphics)
    {
        graphics.DrawPie(boundingRect.ToRectangleF(graphics.UnitType), startAngle, sweepAngle);
    }

    /// <summary>
    /// Applies the specified scale to the primitive geometry adjusting the left, top, right, and bottom edges.
    /// </summary>
    /// <param name="scaleX">Scale factor for X axis</param>
    /// <param name="scaleY">Scale factor for Y axis</param>
    public void Scale(float scaleX, float scaleY)
    {
        // This overload scales about Point2D.Empty.
        Scale(scaleX, scaleY, Point2D.Empty);
    }

    /// <summary>
    /// Applies the specified scale to the primitive geometry adjusting the left, top, right, and bottom edges.
    /// </summary>
    /// <param name="scaleX">X-axis scale</param>
    /// <param name="scaleY">Y-axis scale</param>
    /// <param name="origin">Origin of scaling</param>
    public void Scale(float scaleX, float scaleY, Point2D origin)
    {
        // Factors of 1 and 1, or an empty pie, change nothing and raise no event. Only the
        // rectangle is scaled; the angles stay the same.
        if (scaleX != 1.0f || scaleY != 1.0f)
        {
            if (!IsEmpty)
            {
                Rectangle2D rect = boundingRect;
                rect.Scale(scaleX, scaleY, origin);
                BoundingRectangle = rect;
            }
        }
    }

    /// <summary>
    /// Serializes the object using the given archive.
    /// </summary>
    /// <param name="archive">Reference to the archive used for serialization</param>
    [Description("Serializes the object using the given archive.")]
    public virtual void Serialize(StructuredSerializationArchive archive)
    {
        archive.WriteVersion(1, 0, 0, 1);
        DomSerializationHelper.WriteRectangle2D(archive, boundingRect);
        archive.Write((double)startAngle);
        archive.Write((double)sweepAngle);
    }

    /// <summary>
    /// Sets the unit type of measurement of the pie.
    /// It is important to set the same unit type of measurement of the pie
    /// otherwise operations like transformation could generate wrong results.
    /// </summary>
    /// <param name="unitType">The unit type of measurement to set</param>
    public void SetUnitType(MeasurementUnitType unitType)
    {
        // The field is changed directly, so no change events are raised; the angles are untouched.
        boundingRect.SetUnitType(unitType);
    }

    /// <summary>
    /// Converts this primitive to a arc defining the relative elliptical arc.
    /// </summary>
    /// <returns>Equivalent arc</returns>
    public Arc ToArc()
    {
        return new Arc(boundingRect, startAngle, sweepAngle);
    }

    /// <summary>
    /// Converts this pie to an Element.
    /// </summary>
    /// <returns>A ElementPie instance that resembles the current pie instance</returns>
    public Element ToElement()
    {
        return new ElementPie(this);
    }

    /// <summary>
    /// Converts this pie to a path.
    /// </summary>
    /// <returns>Equivalent path</returns>
    public Path ToPath()
    {
        // Return the converted geometry
        return GenericGeometry2D.ConvertToPath(this, false);
    }

    /// <summary>
    /// Converts this primitive to a polyspline defining the relative 2D shape.
    /// </summary>
    /// <returns>Equivalent polyspline</returns>
    public Polyspline ToPolyspline()
    {
        var polyspline = new Polyspline();

        // The figure runs from the arc's end point to the center, then from the center to the
        // start point. It is closed by the arc from start to end, which joins back to the first
        // point. The caller owns and disposes the returned polyspline.
        var rf = boundingRect.Center;
        polyspline.AddToTail(new Line(this.EndPoint, rf));
        polyspline.AddToTail(new Line(rf, StartPoint));
        polyspline.CloseFigure(ToArc());
        return polyspline;
    }

    /// <summary>
    /// Returns a System.String that represents the pie.
    /// </summary>
    /// <returns>A System.String that represents the pie</returns>
    public override string ToString()
    {
        // The text form comes from the PieConverter named in the attribute on this class.
        return TypeDescriptor.GetConverter(typeof(Pie)).ConvertToString(this);
    }

    /// <summary>
    /// Returns a System.string that represents the pie.
    /// </summary>
    /// <param name="culture">Culture information</param>
    /// <returns>A System.String that represents the pie</returns>
    public string ToString(CultureInfo culture)
    {
        return TypeDescriptor.GetConverter(typeof(Pie)).ConvertToString(null, culture, this);
    }

    /// <summary>
    /// Applies the specified geometric transformation to the primitive.
    /// </summary>
    /// <param name="transforms">Defines the geometric transformation to apply</param>
    /// <returns>Transformed primitive</returns>
    /// <exception cref="System.ArgumentNullException">Throws ArgumentNullException if the "transforms" parameter is null.</exception>
    public IGeometryPrimitive Transform(TransformOperationQueue transforms)
    {
        if (transforms == null)
        {
            throw new ArgumentNullException("transforms");
        }

        // The composite matrix is only read here. With rotation or flip the pie becomes a
        // flattened polyspline, as in Invert. Otherwise a new Pie is built with the transformed
        // rectangle and the same angles. This instance is never changed.
        Matrix matrix = transforms.CurrentCompositeMatrix;
        if (GenericGeometry2D.MatrixHasRotation(matrix) || GenericGeometry2D.MatrixHasFlip(matrix))
        {
            using var polyspline = ToPolyspline();
            return polyspline.Flatten(GetUnitType()).Transform(transforms);
        }

        return new Pie((Rectangle2D)BoundingRectangle.Transform(transforms), StartAngle, SweepAngle);
    }

    #endregion
    #region Properties

    /// <summary>
    /// Describes an empty pie.
    /// </summary>
    public static Pie Empty
    {
        // A new instance is returned on every read, so changing one returned pie never affects
        // another.
        get { return new Pie(Rectangle2D.Empty, 0, 0); }
    }

    /// <summary>
    /// Gets or sets the end point of the arc.
    /// </summary>
    [Hookable(false)]
    [Recordable(false)]
    [Browsable(false)]
    public Point2D EndPoint
    {
        get
        {
            Arc arc = new Arc(boundingRect, startAngle, sweepAngle);
            return arc.EndPoint;
        }
        set
        {
            // The arc is rebuilt from the current values and given the new end point. Only its
            // sweep is copied back; the start angle and rectangle stay as they are.
            Arc arc = new Arc(boundingRect, startAngle, sweepAngle);
            arc.EndPoint = value;
            SweepAngle = arc.SweepAngle;
        }
    }

    /// <summary>
    /// Gets a value indicating whether the pie is empty.
    /// </summary>
    [Browsable(false)]
    public bool IsEmpty => boundingRect.IsEmpty;

    /// <summary>
    /// Gets or sets the start angle of the pie's arc.
    /// </summary>
    [Recordable(true)]
    [RecordingCollapsible(true)]
    [Description("Start angle of the pie's arc. The start angle is measured clockwise from the x-axis to the starting point of the pie's arc and it is defined in degrees.")]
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
    /// Gets or sets the start point of the arc.
    /// </summary>
    [Hookable(false)]
    [Recordable(false)]
    [Browsable(false)]
    public Point2D StartPoint
    {
        get
        {
            Arc arc = new Arc(boundingRect, startAngle, sweepAngle);
            return arc.StartPoint;
        }
        set
        {
            // Only the start angle is copied back from the arc; the stored sweep angle is not
            // changed.
            Arc arc = new Arc(boundingRect, startAngle, sweepAngle);
            arc.StartPoint = value;
            StartAngle = arc.StartAngle;
        }
    }

    /// <summary>
    /// Gets or sets the sweep angle of the pie's arc.
    /// </summary>
    [Recordable(true)]
    [RecordingCollapsible(true)]
    [Description("Sweep angle of the pie's arc. The sweep angle is measured clockwise from the start point to the end point of the pie's arc and it is defined in degrees.")]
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

    #endregion

    #region ICloneable Members

    public object Clone()
    {
        // The copy starts with no event handlers and with Deserializing false.
        return new Pie(boundingRect, startAngle, sweepAngle);
    }

    #endregion

    #region IGeometryPrimitive Members

    /// <summary>
    /// Determines whether the specified point is contained within the pie.
    /// Using test point as source point, it performs a ray-tracing from the source 
    /// to the right until reaching infinite point. Counting the number of intersections 
    /// between the ray and the segments of the pie, if the number of intersections is even, 
    /// then the point is outside of the pie, otherwise the point is inside.
    /// </summary>
    /// <param name="point">Point to test</param>
    /// <returns>true if test point is inside outline, otherwise false.</returns>
    public bool Contains(Point2D point)
    {
        // An empty rectangle never contains a point, whatever the angles.
        if (IsEmpty)
        {
            return false;
        }

        return GenericGeometry2D.Contains(this, point);
    }

    /// <summary>
    /// Determines whether the specified point is contained within the pie's outline
    /// using the given outline weight. Using test point as source point, it performs
    /// a ray-tracing from the source to the right until reaching infinite point. Counting
    /// the number of intersections between the ray and the segments of the pie, if the
    /// number of intersections is even, then the point is outside of the pie, otherwise the point is inside.
    /// </summary>
    /// <param name="point">Point to test</param>
    /// <param name="outlineWeight">Outline weight</param>
    /// <returns>true if test point is inside outline, otherwise false.</returns>
    public bool Contains(Point2D point, IMeasurementUnit outlineWeight)
    {
        if (IsEmpty)
        {
            return false;
        }

        return GenericGeometry2D.Contains(this, point, outlineWeight);
    }

    /// <summary>
    /// Determines whether the specified point is contained on the pie's outline.
    /// </summary>
    /// <param name="point">Point to test</param>
    /// <returns>true if test point is on outline, otherwise false.</returns>
    public bool ContainsOnOutline(Point2D point)
    {
        if (IsEmpty)
        {
            return false;
        }

        return GenericGeometry2D.ContainsOnOutline(this, point);
    }

    /// <summary>
    /// Determines whether the specified point is contained on the primitive's outline
    /// using the given outline weight.
    /// </summary>
    /// <param name="point">Point to test</param>
    /// <param name="outlineWeight">Outline weight</param>
    /// <returns>true if test point is on outline, otherwise false.</returns>
    public bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
    {
        if (IsEmpty)
        {
            return false;
        }

        return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
    }

    /// <summary>
    /// Copies the specified pie in the current instance.
    /// </summary>
    /// <param name="source">Source</param>
    public void CopyFrom(Pie source)
    {
        if (source == null)
        {
            throw new ArgumentNullException("source");
        }

        // The comparison is by value, so a source equal to this changes nothing. Values go through
        // the setters in the order rectangle, start, sweep. A handler reacting to the rectangle
        // change therefore still sees the old angles.
        if (source != this)
        {
            this.BoundingRectangle = source.BoundingRectangle;
            this.StartAngle = source.StartAngle;
            this.SweepAngle = source.SweepAngle;
        }
    }

    public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType)
    {
        // Adds the pie without flattening.
        AddToGraphicsPath(path, unitType, false);
    }

    /// <summary>
    /// Adds a recorded path representing this primitive to the specified path.
    /// </summary>
    /// <param name="path">GraphicsPath instance to fill</param>
    /// <param name="unitType">The type of unit (document unit) used to resolve measure</param>
    /// <param name="flatten">Specifies to flatten curve by approximating its Bezier splines with line segments</param>
    public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType, bool flatten)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }

        // An empty pie adds nothing to the path, not even a marker.
        if (!IsEmpty)
        {
            if (flatten)
            {
                // The flattened case returns here, before the SetMarkers call below.
                GenericGeometry2D.AddToGraphicsPathAndFlatten(this, path, unitType);
                return;
            }

            // If the bounding rectangle has one dimension empty the the pie is a line
            if (boundingRect.Width.IsEmpty || boundingRect.Height.IsEmpty)
            {
                // With zero width or height the pie has no area, so a straight segment from the
                // top-left to the bottom-right corner is added and the angles play no part. For
                // example, a rectangle at (10, 20) with width 0 and height 5 gives a line from
                // (10, 20) to (10, 25).
                Point2D endPoint = new Point2D(boundingRect.Right, boundingRect.Bottom);
                path.AddLine(boundingRect.Location.ToPointF(unitType), endPoint.ToPointF(unitType));
            }
            else
            {
                RectangleF rect = boundingRect.ToRectangleF(unitType);
                // GDI+ measures these angles in degrees clockwise from the x-axis, the same
                // convention as StartAngle and SweepAngle.
                path.AddPie(rect.Left, rect.Top, rect.Width, rect.Height, this.startAngle, this.sweepAngle);
            }

            // The marker ends this pie's section of the path, so figures added later to the same
            // path can be told apart.
            path.SetMarkers();
        }
    }

    void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
    {
        // A primitive that is not a Pie becomes null here and so raises ArgumentNullException for
        // "source".
        CopyFrom(primitive as Pie);
    }

    #endregion
}
