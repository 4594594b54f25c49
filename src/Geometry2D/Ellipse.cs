using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Geometry2D
{
    /// <summary>
    /// 	<para>
    /// Instances of this class are used to represent ellipses.
    /// </para>
    /// </summary>
    [TypeConverter(typeof(ExpandableEllipseConverter))]
    [DefaultProperty("BoundingRectangle")]
    [DefaultEvent("PropertyChanged")]
    public class Ellipse : IGeometry2DPrimitive, IGeometryPrimitive, ICloneable, IInlineSerialization
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Ellipse()
        {
            // An empty bounding rectangle makes IsEmpty true, so path building, hit testing and
            // Scale skip the ellipse until a rectangle is set.
            boundingRect = Rectangle2D.Empty;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Ellipse(Rectangle2D boundingRect)
        {
            // The rectangle is stored as given, with no normalisation and no change events.
            this.boundingRect = boundingRect;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        private Ellipse(StructuredDeserializationArchive archive)
        {
        }

        /// <summary>
        /// 	<para>
        /// Adds a ellipse to the end of a <see cref="GraphicsPath"/> 
        /// using the specified unit type.
        /// </para>
        /// </summary>
        /// <param name="path">
        /// 	<para>
        /// The object that represents the system path to add this object to.
        /// </para>
        /// </param>
        /// <param name="unitType">
        /// 	<para>
        /// The <see cref="MeasurementUnitType"/> to be used to calculate 
        /// results in this method.
        /// </para>
        /// </param>
        public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType)
        {
            AddToGraphicsPath(path, unitType, false);
        }

        /// <summary>
        /// 	<para>
        /// Adds a ellipse to the end of a <see cref="GraphicsPath"/> 
        /// using the specified unit type.
        /// </para>
        /// </summary>
        /// <param name="path">
        /// 	<para>
        /// The object that represents the system path to add this object to.
        /// </para>
        /// </param>
        /// <param name="unitType">
        /// 	<para>
        /// The <see cref="MeasurementUnitType"/> to be used to calculate 
        /// results in this method.
        /// </para>
        /// </param>
        /// <param name="flatten">
        /// 	<para>
        /// Identifies whether to flatten the ellipse or not.
        /// </para>
        /// </param>
        public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType, bool flatten)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            // An empty ellipse adds nothing and sets no marker, so the path's figure count is
            // unchanged.
            if (IsEmpty)
            {
                return;
            }
            if (flatten)
            {
                // The helper calls back into this method with flatten false, so the marker below
                // is not added on this branch.
                GenericGeometry2D.AddToGraphicsPathAndFlatten(this, path, unitType);
                return;
            }
            // A zero width or height leaves no area for an ellipse, so the degenerate bounding
            // rectangle's own path is added instead. This matches the Line that ToPolyspline
            // produces for the same case.
            if (Width.IsEmpty || Height.IsEmpty)
            {
                boundingRect.AddToGraphicsPath(path, unitType, flatten);
            }
            else
            {
                path.AddEllipse(boundingRect.ToRectangleF(unitType));
            }
            // Marks the end of this ellipse's figure, so readers of the path such as a
            // GraphicsPathIterator can separate it from figures added before or after.
            path.SetMarkers();
        }

        /// <summary>
        /// 	<para>
        /// Creates a copy of this <see cref="Ellipse"/> object.
        /// </para>
        /// </summary>
        /// <returns>
        /// 	<para>
        /// A copy of this <see cref="Ellipse"/> object.
        /// </para>
        /// </returns>
        public object Clone()
        {
            // Only the rectangle carries over. Event subscribers and the Deserializing flag start
            // fresh on the clone.
            return new Ellipse(this.boundingRect);
        }

        /// <summary>
        /// 	<para>
        /// Identifies whether the ellipse contains the specified point or not.
        /// Hit testing thickness here is 2 points.
        /// </para>
        /// </summary>
        /// <param name="point">
        /// 	<para>
        /// The point to check if the ellipse contains it or not.
        /// </para>
        /// </param>
        public bool Contains(Point2D point)
        {
            // The default hit thickness of 2 points is applied by GenericGeometry2D.Contains.
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.Contains(this, point);
        }

        /// <summary>
        /// 	<para>
        /// Identifies whether the shape contains the specified point or not.
        /// Hit testing thickness here is specified by the outlineWeight parameter.
        /// </para>
        /// </summary>
        /// <param name="point">
        /// 	<para>
        /// The point to check if the shape contains it or not.
        /// </para>
        /// </param>
        /// <param name="outlineWeight">
        /// 	<para>
        /// The value representing the thicknesses of the shape outline.
        /// </para>
        /// </param>
        public bool Contains(Point2D point, IMeasurementUnit outlineWeight)
        {
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.Contains(this, point, outlineWeight);
        }

        /// <summary>
        /// 	<para>
        /// Identifies whether the ellipse contains the specified point on the outline or not.
        /// Hit testing thickness here is 2 pixels.
        /// </para>
        /// </summary>
        /// <param name="point">
        /// 	<para>
        /// The point to check if the ellipse contains it or not.
        /// </para>
        /// </param>
        public bool ContainsOnOutline(Point2D point)
        {
            // The default outline thickness is 2 pixels expressed in points.
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.ContainsOnOutline(this, point);
        }

        /// <summary>
        /// 	<para>
        /// Identifies whether the shape contains the specified point on the outline or not.
        /// Hit testing thickness here is specified by the outlineWeight parameter.
        /// </para>
        /// </summary>
        /// <param name="point">
        /// 	<para>
        /// The point to check if the shape contains it or not.
        /// </para>
        /// </param>
        /// <param name="outlineWeight">
        /// 	<para>
        /// The value representing the thicknesses of the shape outline.
        /// </para>
        /// </param>
        public bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
        {
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
        }

        /// <summary>
        /// 	<para>
        /// Copies the specified <see cref="Ellipse"/> object onto this one.
        /// </para>
        /// </summary>
        /// <param name="source">
        /// 	<para>
        /// The source to copy from.
        /// </para>
        /// </param>
        public void CopyFrom(Ellipse source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            // Copying onto itself does nothing and raises no events.
            if (source == this)
            {
                return;
            }
            // Assigning through the property raises change events only if the rectangle differs.
            this.BoundingRectangle = source.BoundingRectangle;
        }

        /// <summary>
        /// 	<para>
        /// Copies the specified <see cref="IGeometryPrimitive"/> object onto this one.
        /// </para>
        /// </summary>
        /// <param name="primitive">
        /// 	<para>
        /// The source to copy from.
        /// </para>
        /// </param>
        void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
        {
            // A primitive that is not an Ellipse becomes null here, so this throws
            // ArgumentNullException rather than InvalidCastException.
            CopyFrom(primitive as Ellipse);
        }

        /// <summary>
        /// 	<para>
        /// Deserializes the object using the given archive.
        /// </para>
        /// </summary>
        /// <param name="archive">
        /// 	<para>
        /// The serialization archive to deserialize this object from.
        /// </para>
        /// </param>
        [Description("Deserializes the object using the given archive.")]
        public virtual void Deserialize(StructuredDeserializationArchive archive)
        {
            // Must mirror Serialize: the version first, then the rectangle, in that order.
            archive.ReadVersion(1, 0, 0, 0);
            // Written straight to the field, so no change events fire whatever the value of
            // Deserializing.
            boundingRect = DomSerializationHelper.ReadRectangle2D(archive);
        }

        /// <summary>
        /// Indicates if a specified object is equal to the Ellipse.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // A subclass instance compares equal to an Ellipse with the same rectangle. Only the
            // bounding rectangle takes part in the comparison, never the event subscribers.
            return obj is Ellipse && boundingRect.Equals(((Ellipse)obj).boundingRect);
        }

        /// <summary>
        /// Returns the hashcode for the Ellipse.
        /// </summary>
        public override int GetHashCode()
        {
            // Consistent with Equals, since both use only the bounding rectangle. Changing the
            // rectangle of an ellipse held as a hash key changes its hash.
            return boundingRect.GetHashCode();
        }

        /// <summary>
        /// 	<para>
        /// Gets the unit type in which the object was created.
        /// </para>
        /// </summary>
        public MeasurementUnitType GetUnitType()
        {
            bool dummyMixed;
            // The mixed flag is discarded. Callers that must know whether X, Y, Width and Height
            // use different units should call the overload below.
            return GetUnitType(out dummyMixed);
        }

        /// <summary>
        /// 	<para>
        /// Gets the unit type in which the object was created.
        /// </para>
        /// </summary>
        /// <param name="mixed">
        /// 	<para>
        /// When this method returns, contains boolean value indicating 
        /// if the object is mixed by more than one unit type;
        /// </para>
        /// 	<para>
        /// otherwise false.
        /// </para>
        /// 	<para>
        /// This parameter is passed uninitialized.
        /// </para>
        /// </param>
        public MeasurementUnitType GetUnitType(out bool mixed)
        {
            return boundingRect.GetUnitType(out mixed);
        }

        public void Inflate(Size2D size)
        {
            // Goes through the property, so change events fire when the inflated rectangle
            // differs.
            BoundingRectangle = Rectangle2D.Inflate(boundingRect, size);
        }

        public static Ellipse Inflate(Ellipse ellipse, Size2D size)
        {
            // Leaves the given ellipse unchanged and returns a new one. A null ellipse throws
            // NullReferenceException.
            return new Ellipse(Rectangle2D.Inflate(ellipse.boundingRect, size));
        }

        public IGeometryPrimitive Invert(TransformOperationQueue transforms)
        {
            if (transforms == null)
            {
                throw new ArgumentNullException("transforms");
            }
            // Matrix.Invert works in place, so the queue's composite matrix is cloned first, and
            // the using block disposes the clone.
            Matrix totalTr = transforms.CurrentCompositeMatrix.Clone();
            using (totalTr)
            {
                if (!totalTr.IsInvertible)
                {
                    // A singular transform, for example a zero scale on one axis, has no inverse,
                    // so null is returned instead of throwing.
                    return null;
                }
                totalTr.Invert();
                // A rotated or sheared ellipse no longer fits an axis-aligned bounding rectangle,
                // so the result is a flattened polyspline rather than an Ellipse.
                if (GenericGeometry2D.MatrixHasRotation(totalTr))
                {
                    using (Polyspline ellipseAsPolySpline = ToPolyspline())
                    {
                        return ellipseAsPolySpline.Flatten(GetUnitType()).Invert(transforms);
                    }
                }
                else
                {
                    // Without rotation, the inverted bounding rectangle still describes the
                    // ellipse exactly.
                    return new Ellipse((Rectangle2D)this.BoundingRectangle.Invert(transforms));
                }
            }
        }

        /// <summary>
        /// 	<para>
        /// Offsets the Ellipse using a specified offset.
        /// </para>
        /// </summary>
        /// <param name="point">
        /// 	<para>
        /// The offset point, shifting both X and Y coordinates of the Ellipse.
        /// </para>
        /// </param>
        public void Offset(Point2D point)
        {
            Rectangle2D rect = this.boundingRect;
            rect.Offset(point);
            // Assigning through the property rather than the field is what raises PropertyChanging
            // and PropertyChanged.
            this.BoundingRectangle = rect;
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Events are suppressed while Deserializing is true.
            if (!this.Deserializing && PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
        {
            if (!this.Deserializing && PropertyChanging != null)
            {
                PropertyChanging(this, e);
            }
        }

        /// <summary>
        /// 	<para>
        /// Determines whether one <see cref="Ellipse"/> is logical equals to 
        /// another one or not.
        /// </para>
        /// </summary>
        /// <param name="ellipse1">
        /// 	<para>
        /// First ellipse.
        /// </para>
        /// </param>
        /// <param name="ellipse2">
        /// 	<para>
        /// Second ellipse.
        /// </para>
        /// </param>
        public static bool operator ==(Ellipse ellipse1, Ellipse ellipse2)
        {
            // The object casts force a reference comparison; using == on Ellipse here would call
            // this operator again and recurse. Two nulls are equal, and one null is never equal to
            // an ellipse.
            return (((object)ellipse1 == null) && ((object)ellipse2 == null)) || (((object)ellipse1 != null) && ((object)ellipse2 != null) && ellipse1.Equals(ellipse2));
        }

        /// <summary>
        /// 	<para>
        /// Determines whether one <see cref="Ellipse"/> is logical differs to 
        /// another one or not.
        /// </para>
        /// </summary>
        /// <param name="ellipse1">
        /// 	<para>
        /// First ellipse.
        /// </para>
        /// </param>
        /// <param name="ellipse2">
        /// 	<para>
        /// Second ellipse.
        /// </para>
        /// </param>
        public static bool operator !=(Ellipse ellipse1, Ellipse ellipse2)
        {
            // Exact negation of operator ==.
            return ((((object)ellipse1 != null) || ((object)ellipse2 != null)) && (((object)ellipse1 == null) || ((object)ellipse2 == null) || !ellipse1.Equals(ellipse2)));
        }

        public static Ellipse Parse(string valueToParse)
        {
            // The text format is defined by the ExpandableEllipseConverter named in the
            // TypeConverter attribute. ToString uses the same converter, so parsing and formatting
            // stay in step.
            return (Ellipse)TypeDescriptor.GetConverter(typeof(Ellipse)).ConvertFromString(valueToParse);
        }

        public static Ellipse Parse(string valueToParse, System.Globalization.CultureInfo culture)
        {
            return (Ellipse)TypeDescriptor.GetConverter(typeof(Ellipse)).ConvertFromString(null, culture, valueToParse);
        }

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanged(e);
        }

        protected void RaisePropertyChangingEvent(string propertyName)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanging(e);
        }

        public void RenderFill(IRenderGraphics graphics)
        {
            // Converted into the target graphics' unit type so the rectangle lines up with its
            // coordinate space.
            graphics.FillEllipse(boundingRect.ToRectangleF(graphics.UnitType));
        }

        public void RenderOutline(IRenderGraphics graphics)
        {
            graphics.DrawEllipse(boundingRect.ToRectangleF(graphics.UnitType));
        }

        /// <summary>
        /// 	<para>
        /// Scales the ellipse size by the specified amount of units relatively to the origin of coordinates. 
        /// </para>
        /// </summary>
        /// <param name="scaleX">
        /// 	<para>
        /// Scale for X-axis size.
        /// </para>
        /// </param>
        /// <param name="scaleY">
        /// 	<para>
        /// Scale for Y-axis size.
        /// </para>
        /// </param>
        public void Scale(float scaleX, float scaleY)
        {
            Scale(scaleX, scaleY, Point2D.Empty);
        }

        /// <summary>
        /// 	<para>
        /// Scales the ellipse size by the specified amount of units relatively to the specified point. 
        /// </para>
        /// </summary>
        /// <param name="scaleX">
        /// 	<para>
        /// Scale for X-axis size.
        /// </para>
        /// </param>
        /// <param name="scaleY">
        /// 	<para>
        /// Scale for Y-axis size.
        /// </para>
        /// </param>
        /// <param name="origin">
        /// 	<para>
        /// The point of origin to scale the ellipse size relatively to.
        /// </para>
        /// </param>
        public void Scale(float scaleX, float scaleY, Point2D origin)
        {
            // Factors of 1 on both axes, or an empty ellipse, leave the rectangle untouched and
            // raise no events.
            if (scaleX != 1 || scaleY != 1)
            {
                if (!IsEmpty)
                {
                    Rectangle2D rect = this.boundingRect;
                    rect.Scale(scaleX, scaleY, origin);
                    this.BoundingRectangle = rect;
                }
            }
        }

        /// <summary>
        /// 	<para>
        /// Serializes the object using the given archive.
        /// </para>
        /// </summary>
        /// <param name="archive">
        /// 	<para>
        /// The serialization archive to serialize this object to.
        /// </para>
        /// </param>
        [Description("Serializes the object using the given archive.")]
        public virtual void Serialize(StructuredSerializationArchive archive)
        {
            // Must match the version that Deserialize reads.
            archive.WriteVersion(1, 0, 0, 0);
            DomSerializationHelper.WriteRectangle2D(archive, boundingRect);
        }

        public void SetUnitType(MeasurementUnitType unitType)
        {
            // Acts on the field directly, so a unit type change raises no change events.
            this.boundingRect.SetUnitType(unitType);
        }

        public Element ToElement()
        {
            return new ElementEllipse(this);
        }

        public Path ToPath()
        {
            return GenericGeometry2D.ConvertToPath(this, false);
        }

        public Polyspline ToPolyspline()
        {
            // The caller owns the returned Polyspline; Invert and Transform dispose it with using.
            Polyspline result = new Polyspline();
            if (!boundingRect.Width.IsEmpty)
            {
                if (!boundingRect.Height.IsEmpty)
                {
                    // Two half arcs, 0 to 180 and 180 to 360 degrees, trace the full ellipse, and
                    // the second one closes the figure.
                    Arc arc1 = new Arc(boundingRect, 0, 180);
                    Arc arc2 = new Arc(boundingRect, 180, 180);
                    result.AddToTail(arc1);
                    result.CloseFigure(arc2);
                    return result;
                }
            }
            // With an empty width or height, or an empty rectangle, the ellipse is represented by
            // the diagonal from Location to (Right, Bottom). With zero width this is a vertical
            // segment.
            Line line = new Line(boundingRect.Location, new Point2D(boundingRect.Right, boundingRect.Bottom));
            result.AddToTail(line);
            return result;
        }

        public override string ToString()
        {
            return (TypeDescriptor.GetConverter(typeof(Ellipse)).ConvertToString(this) as string);
        }

        public string ToString(System.Globalization.CultureInfo culture)
        {
            return (TypeDescriptor.GetConverter(typeof(Ellipse)).ConvertToString(null, culture, this) as string);
        }

        public IGeometryPrimitive Transform(TransformOperationQueue transforms)
        {
            if (transforms == null)
            {
                throw new ArgumentNullException("transforms");
            }
            IGeometryPrimitive transformed;
            // Checked on the composite matrix before transforming. Rotation or shear turns the
            // result into a flattened polyspline instead of an Ellipse.
            if (GenericGeometry2D.MatrixHasRotation(transforms.CurrentCompositeMatrix))
            {
                using (Polyspline ellipseAsPolySpline = ToPolyspline())
                {
                    // Flattening uses the ellipse's own unit type, so segment precision matches
                    // its coordinates.
                    transformed = ellipseAsPolySpline.Flatten(this.GetUnitType()).Transform(transforms);
                }
            }
            else
            {
                // The transformed bounding rectangle becomes the new ellipse's rectangle; this
                // object is left unchanged.
                transformed = new Ellipse((Rectangle2D)this.BoundingRectangle.Transform(transforms));
            }
            return transformed;
        }

        /// <summary>
        /// 	<para>
        /// Gets or sets the bounding rectangle of the ellipse.
        /// </para>
        /// </summary>
        /// <value>
        /// 	<para>
        /// A <see cref="Rectangle2D"/> value defining bounding 
        /// rectangle of the ellipse.
        /// </para>
        /// </value>
        [Recordable(true)]
        [Browsable(false)]
        [RecordingCollapsible(true)]
        public Rectangle2D BoundingRectangle
        {
            get
            {
                return boundingRect;
            }
            set
            {
                // Equal assignments raise no events. Changing fires before the field is written
                // and Changed after it, so Changing handlers still read the old rectangle.
                if (boundingRect != value)
                {
                    RaisePropertyChangingEvent("BoundingRectangle");
                    boundingRect = value;
                    RaisePropertyChangedEvent("BoundingRectangle");
                }
            }
        }

        IMeasurementUnit IGeometry2DPrimitive.Height
        {
            get
            {
                return Height;
            }
            set
            {
                // A new MeasurementUnit is built from the interface value's Value and UnitType. A
                // null value throws NullReferenceException.
                this.Height = new MeasurementUnit(value.Value, value.UnitType);
            }
        }

        IMeasurementUnit IGeometry2DPrimitive.Width
        {
            get
            {
                return Width;
            }
            set
            {
                // Same conversion as Height; a null value throws NullReferenceException.
                this.Width = new MeasurementUnit(value.Value, value.UnitType);
            }
        }

        /// <summary>
        /// 	<para>
        /// Gets the ellipse bounding rectangle.
        /// </para>
        /// </summary>
        /// <value>
        /// 	<para>
        /// A <see cref="IxdaLio.DrariRix.Geometry2D.Rectangle2D"/> value defining 
        /// bounding rectangle of the shape.
        /// </para>
        /// </value>
        [Hookable(false)]
        [Browsable(false)]
        Rectangle2D IGeometryPrimitive.Bounds
        {
            get
            {
                return boundingRect;
            }
        }

        /// <summary>
        /// 	<para>
        /// The deserializing flag for the object.
        /// </para>
        /// </summary>
        /// <value>
        /// 	<para>
        /// Returns true is the object is deserializing 
        /// ; otherwise false.
        /// </para>
        /// </value>
        [Browsable(false)]
        [Description("The deserializing flag for the object.")]
        public bool Deserializing
        {
            get
            {
                return deserializing;
            }
            set
            {
                deserializing = value;
            }
        }

        /// <summary>
        /// 	<para>
        /// Gets an instance of the class representing an empty ellipse.
        /// </para>
        /// </summary>
        /// <value>
        /// 	<para>
        /// An instance of the class representing an empty ellipse.
        /// </para>
        /// </value>
        public static Ellipse Empty
        {
            get
            {
                // Each read returns a new instance, so changing it never affects other users of
                // Empty.
                return new Ellipse(Rectangle2D.Empty);
            }
        }

        /// <summary>
        /// 	<para>
        /// Gets or sets the ellipse bounding rectangle's height.
        /// </para>
        /// </summary>
        /// <value>
        /// 	<para>
        /// A <see cref="MeasurementUnit"/> value defining the bounding rectangle's height.
        /// </para>
        /// </value>
        [Hookable(false)]
        [Recordable(false)]
        [Description("Ellipse bounding rectangle's height.")]
        public MeasurementUnit Height
        {
            get
            {
                return boundingRect.Height;
            }
            set
            {
                // Reports "BoundingRectangle" as the changed property, because only that property
                // is recordable. Width, X and Y do the same.
                if (Height != value)
                {
                    RaisePropertyChangingEvent("BoundingRectangle");
                    boundingRect.Height = value;
                    RaisePropertyChangedEvent("BoundingRectangle");
                }
            }
        }

        /// <summary>
        /// 	<para>
        /// Gets a value indicating whether the ellipse bounding rectangle is empty.
        /// </para>
        /// </summary>
        /// <value>
        /// 	<para>
        /// Returns true if the bounding rectangle is empty; otherwise false.
        /// </para>
        /// </value>
        [Browsable(false)]
        public bool IsEmpty
        {
            get
            {
                return boundingRect.IsEmpty;
            }
        }

        /// <summary>
        /// 	<para>
        /// Gets or sets the ellipse bounding rectangle's width.
        /// </para>
        /// </summary>
        /// <value>
        /// 	<para>
        /// A <see cref="MeasurementUnit"/> value defining the bounding rectangle's width.
        /// </para>
        /// </value>
        [Hookable(false)]
        [Recordable(false)]
        [Description("Ellipse bounding rectangle's width.")]
        public MeasurementUnit Width
        {
            get
            {
                return boundingRect.Width;
            }
            set
            {
                if (Width != value)
                {
                    RaisePropertyChangingEvent("BoundingRectangle");
                    boundingRect.Width = value;
                    RaisePropertyChangedEvent("BoundingRectangle");
                }
            }
        }

        /// <summary>
        /// 	<para>
        /// Gets or sets the ellipse X-coordinate.
        /// </para>
        /// </summary>
        /// <value>
        /// 	<para>
        /// A <see cref="MeasurementUnit"/> value defining the X-coordinate of the top/left corner 
        /// of the ellipse' bounding rectangle.
        /// </para>
        /// </value>
        [Hookable(false)]
        [Recordable(false)]
        [Description("X-coordinate of the top/left corner of the ellipse' bounding rectangle.")]
        public MeasurementUnit X
        {
            get
            {
                return boundingRect.X;
            }
            set
            {
                if (X != value)
                {
                    RaisePropertyChangingEvent("BoundingRectangle");
                    boundingRect.X = value;
                    RaisePropertyChangedEvent("BoundingRectangle");
                }
            }
        }

        /// <summary>
        /// 	<para>
        /// Gets or sets the ellipse Y-coordinate.
        /// </para>
        /// </summary>
        /// <value>
        /// 	<para>
        /// A <see cref="MeasurementUnit"/> value defining the Y-coordinate of the top/left corner 
        /// of the ellipse' bounding rectangle.
        /// </para>
        /// </value>
        [Hookable(false)]
        [Recordable(false)]
        [Description("Y-coordinate of the top/left corner of the ellipse' bounding rectangle.")]
        public MeasurementUnit Y
        {
            get
            {
                return boundingRect.Y;
            }
            set
            {
                if (Y != value)
                {
                    RaisePropertyChangingEvent("BoundingRectangle");
                    boundingRect.Y = value;
                    RaisePropertyChangedEvent("BoundingRectangle");
                }
            }
        }

        /// <summary>
        /// 	<para>
        /// The PropertyChanged event, raised after any object property value has been changed.
        /// </para>
        /// </summary>
        [Description("The PropertyChanged event, raised after any object property value has been changed.")]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 	<para>
        /// The PropertyChanging event, raised when any object property value is about to be changed.
        /// </para>
        /// </summary>
        [Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
        public event PropertyChangedEventHandler PropertyChanging;

        /// <summary>
        /// 	<para>
        /// The deserializing flag for deserialization.
        /// </para>
        /// </summary>
        [Description("The deserializing flag for deserialization.")]
        private bool deserializing;
        /// <summary>
        /// The only geometric state of the ellipse: geometry, equality and serialization all go
        /// through this rectangle.
        /// </summary>
        private Rectangle2D boundingRect;
    }
}
