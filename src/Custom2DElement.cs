using System;
using System.ComponentModel;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Defines a custom 2D element which gives nice default behaviors for custom 2D shaped diagram elements.
    /// </summary>
    public abstract class Custom2DElement : Element
    {
        /// <summary>
        /// The bounding rectangle for the element.
        /// </summary>
        private Rectangle2D boundingRect;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected Custom2DElement()
        {
            // A blank element has an empty bounding rectangle; the Size setter treats that case as
            // placing at the origin.
            boundingRect = Rectangle2D.Empty;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected Custom2DElement(Rectangle2D boundingRect)
        {
            // The rectangle is stored as given, without the inversion applied in Move and Scale.
            this.boundingRect = boundingRect;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected Custom2DElement(StructuredDeserializationArchive archive) : base(archive)
        {
        }

        /// <summary>
        /// Clones the data from this object to a blank object of the same type.
        /// </summary>
        protected override void CloneInternals(BaseObject shallowCopy, bool resetNontransferableData)
        {
            base.CloneInternals(shallowCopy, resetNontransferableData);
            
            if (shallowCopy is Custom2DElement)
            {
                Custom2DElement clonedObject = (Custom2DElement)shallowCopy;

                // Clone the geometry information.
                clonedObject.BoundingRectangle = this.BoundingRectangle;
            }
        }

        /// <summary>
        /// Deserializes the object info part for the element.
        /// </summary>
        protected override void DeserializeObjectInfo(StructuredDeserializationArchive archive)
        {
            base.DeserializeObjectInfo(archive);
            // Must mirror SerializeObjectInfo: version first, then the rectangle.
            archive.ReadVersion(1, 0, 0, 0);
            boundingRect = DomSerializationHelper.ReadRectangle2D(archive);
        }

        /// <summary>
        /// Moves an object by the given offset.
        /// </summary>
        /// <param name="offsetX">The offset to the object's X axis</param>
        /// <param name="offsetY">The offset to the object's Y axis</param>
        /// <returns>Returns true if the object moves</returns>
        public override bool Move(IMeasurementUnit offsetX, IMeasurementUnit offsetY)
        {
            // A zero offset on both axes skips the work and still reports success.
            if (offsetX.Value != 0 || offsetY.Value != 0)
            {
                if (!CanMove(offsetX, offsetY))
                    return false;

                // The offset is given in diagram space and turned into local space before
                // offsetting the rectangle.
                Point2D offset = GetInvertedVector(new Point2D(offsetX, offsetY));
                
                Rectangle2D newBounds = this.BoundingRectangle;
                newBounds.Offset(offset);
                // The flag is set only for the duration of the assignment and cleared in finally,
                // even if a change handler throws.
                KeepCachedGeometryOnMove = true;
                try
                {
                    this.BoundingRectangle = newBounds;
                }
                finally
                {
                    KeepCachedGeometryOnMove = false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Scales the object by the given amount.
        /// </summary>
        /// <param name="scaleX">The ratio to scale the X axis</param>
        /// <param name="scaleY">The ratio to scale the Y axis</param>
        /// <param name="point">The point to perform the scaling upon</param>
        /// <returns>Returns true if the object can scale</returns>
        public override bool Scale(float scaleX, float scaleY, Point2D point)
        {
            // A scale of 1 on both axes is a no-op and reports success without asking CanScale.
            if (scaleX != 1.0f || scaleY != 1.0f)
            {
                if (!CanScale(scaleX, scaleY, point))
                    return false;

                // The scale origin is moved into local space to match the stored rectangle.
                point = GetInvertedPoint(point);
                Rectangle2D newBounds = this.BoundingRectangle;
                newBounds.Scale(scaleX, scaleY, point);
                this.BoundingRectangle = newBounds;
            }

            return true;
        }

        /// <summary>
        /// Serializes the object info part for the element.
        /// </summary>
        protected override void SerializeObjectInfo(StructuredSerializationArchive archive)
        {
            base.SerializeObjectInfo(archive);
            archive.WriteVersion(1,0,0,0);
            DomSerializationHelper.WriteRectangle2D(archive, boundingRect);
        }

        /// <summary>
        /// Performs a transformation on the element's bounding rectangle.
        /// </summary>
        /// <param name="operation">The operation to perform on the bounding rectangle</param>
        protected virtual void TransformBoundingRectangle(ITransformOperation operation)
        {
            if (!operation.IsEmpty)
            {
                // The queue uses the element's current unit type for the whole rectangle.
                using (TransformOperationQueue transform = new TransformOperationQueue(this.UnitType))
                {
                    transform.Enqueue(operation);
                    BoundingRectangle = (Rectangle2D)BoundingRectangle.Transform(transform);
                }
            }
        }
        
        #region Element Overrides
        /// <summary>
        /// The read-only set of flags that define built-in capabilities of this element.
        /// </summary>
        [Description("The read-only set of flags that define built-in capabilities of this element."),
        Category("Behavior"), Recordable(false)]
        public override ElementCapabilities Capabilities
        {
            get { return ElementCapabilities.CanDoAll; }
        }

        /// <summary>
        /// The element's bounding rectangle.
        /// </summary>
        [Description("The element's bounding rectangle."),
        Browsable(false), Recordable(true)]
        protected Rectangle2D BoundingRectangle
        {
            get { return boundingRect; }
            set
            {
                // Equal values raise no events.
                if (boundingRect != value)
                {
                    RaisePropertyChangingEvent("BoundingRectangle");
                    RaiseSizePositionChangingEvent();
                    
                    boundingRect = value;
                    
                    RaiseSizePositionChangedEvent();
                    RaisePropertyChangedEvent("BoundingRectangle");
                }
            }
        }
        
        /// <summary>
        /// The element's bounding rectangle.
        /// </summary>
        [Browsable(false), Recordable(false), Hookable(false)]
        protected internal override Rectangle2D FrameRectangle { get { return BoundingRectangle; } }
        
        /// <summary>
        /// The element's shape type.
        /// </summary>
        [Description("The element's shape type."),
        Browsable(false), Recordable(false), Category("Behavior")]
        public override ElementShapeType ShapeType { get { return ElementShapeType.TwoDimensional; } }
        
        /// <summary>
        /// The element's width and height.
        /// </summary>
        public override Size2D Size
        {
            get { return base.Size; }
            set
            {
                // Negative width or height is rejected before any change event is raised.
                if ((value.Width < MeasurementUnit.Empty) || 
                    (value.Height < MeasurementUnit.Empty))
                    throw new ArgumentException("Element width and height must be non-negative.", "value");
                    
                RaisePropertyChangingEvent("Size");
                bool changed = true;
                
                // An equal size still raises the changing and changed events and updates the unit
                // types below.
                if (Size != value)
                {
                    // Scale to the new size
                    float scaleX = value.Width.IsEmpty || Width.IsEmpty ?
                        ((value.Width.IsEmpty && Width.IsEmpty) ? 1 : 0) : (float)new Scale(value.Width, Width).Value;
                    float scaleY = value.Height.IsEmpty || Height.IsEmpty ?
                        ((value.Height.IsEmpty && Height.IsEmpty) ? 1 : 0) : (float)new Scale(value.Height, Height).Value;

                    // The scale check is made about the current center, which is where the resized
                    // rectangle stays.
                    Point2D oldCenter = GetTransformedPoint(BoundingRectangle.Center);
                    bool success = false;
                    // If both axes cannot scale, each axis alone is tried, width first, and the
                    // refused axis keeps its old size.
                    if (CanScale(scaleX, scaleY, oldCenter))
                        success = true;
                    else
                    {
                        // If we couldn't scale by both, then try at least one
                        if (CanScale(scaleX, 1, oldCenter))
                        {
                            value.Height = Size.Height;
                            scaleY = 1;
                            success = true;
                        }
                        else if (CanScale(1, scaleY, oldCenter))
                        {
                            value.Width = Size.Width;
                            scaleX = 1;
                            success = true;
                        }
                    }

                    if (success)
                    {
                        // An empty rectangle is anchored at the empty point rather than centered.
                        if (BoundingRectangle.IsEmpty)
                            BoundingRectangle = new Rectangle2D(Point2D.Empty, value);
                        else
                            BoundingRectangle = Rectangle2D.FromCenter(BoundingRectangle.Center, value);
                    }
                    else
                        changed = false;

                    // When no axis could scale, the changed event is still raised so the changing
                    // event has its pair.
                    if (!changed)
                        RaisePropertyChangedEvent("Size");
                }

                if (changed)
                {
                    // Adjust the internal measurement units
                    if (!value.Width.IsEmpty)
                        WidthUnitType = (int)value.Width.UnitType;
                    if (!value.Height.IsEmpty)
                        HeightUnitType = (int)value.Height.UnitType;
                    
                    RaisePropertyChangedEvent("Size");
                }
            }
        }

        /// <summary>
        /// the element's measurement unit.
        /// </summary>
        public override MeasurementUnitType UnitType
        {
            get { return boundingRect.GetUnitType(); }
            set
            {
                RaisePropertyChangingEvent("UnitType");
                
                base.UnitType = value;
                // The rectangle takes the new unit type after the base, inside one
                // changing/changed pair.
                boundingRect.SetUnitType(value);

                RaisePropertyChangedEvent("UnitType");
            }
        }
        #endregion
    }
}
