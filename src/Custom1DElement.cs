using System.ComponentModel;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Defines a custom 1D element which gives nice default behaviors for custom 1D shaped diagram elements.
    /// </summary>
    public abstract class Custom1DElement : Element
    {
        /// <summary>
        /// The end point for the line.
        /// </summary>
        private Point2D endPoint;

        /// <summary>
        /// The start point for the line.
        /// </summary>
        private Point2D startPoint;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected Custom1DElement()
        {
            // A blank element starts with both points empty so its line has no length until points
            // are assigned.
            startPoint = Point2D.Empty;
            endPoint = Point2D.Empty;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected Custom1DElement(StructuredDeserializationArchive archive) : base(archive)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected Custom1DElement(Point2D startPoint, Point2D endPoint)
        {
            // Points are stored as given, without inversion through the element transform, unlike
            // the property setters.
            this.startPoint = startPoint;
            this.endPoint = endPoint;
        }

        /// <summary>
        /// Clones the data from this object to a blank object of the same type.
        /// </summary>
        protected override void CloneInternals(BaseObject shallowCopy, bool resetNontransferableData)
        {
            // Base state is copied first so the geometry set below lands on an object whose
            // transform is already in place.
            base.CloneInternals(shallowCopy, resetNontransferableData);
            
            // Geometry is copied only when the target is also a one-dimensional element; other
            // targets keep only base data.
            if (shallowCopy is Custom1DElement)
            {
                Custom1DElement clonedObject = (Custom1DElement)shallowCopy;

                // Clone the geometry information.
                clonedObject.StartPoint = this.StartPoint;
                // Copying through the public properties reads transformed points and stores them
                // inverted again, so the clone keeps the same local points when it shares the
                // transform.
                clonedObject.EndPoint = this.EndPoint;
            }
        }

        /// <summary>
        /// Deserializes the object info part for the element.
        /// </summary>
        protected override void DeserializeObjectInfo(StructuredDeserializationArchive archive)
        {
            base.DeserializeObjectInfo(archive);
            // The version and the two points must be read in the same order SerializeObjectInfo
            // writes them.
            archive.ReadVersion(1, 0, 0, 0);
            startPoint = DomSerializationHelper.ReadPoint2D(archive);
            endPoint = DomSerializationHelper.ReadPoint2D(archive);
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

                // The offset is given in diagram space and turned into local space before it is
                // applied to the stored points.
                Point2D offset = GetInvertedVector(new Point2D(offsetX, offsetY));
                TransformTranslate transform = new TransformTranslate(offset.X, offset.Y);
                TransformStartAndEndPoints(transform);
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

                // The scale origin comes in diagram space and must be taken into local space, like
                // the stored points.
                point = GetInvertedPoint(point);
                TransformScale transform = new TransformScale(scaleX, scaleY, point);
                TransformStartAndEndPoints(transform);
            }

            return true;
        }

        /// <summary>
        /// Serializes the object info part for the element.
        /// </summary>
        protected override void SerializeObjectInfo(StructuredSerializationArchive archive)
        {
            base.SerializeObjectInfo(archive);
            // Field order here defines the file layout; DeserializeObjectInfo reads it back in
            // this order.
            archive.WriteVersion(1, 0, 0, 0);
            DomSerializationHelper.WritePoint2D(archive, startPoint);
            DomSerializationHelper.WritePoint2D(archive, endPoint);
        }

        /// <summary>
        /// Performs a transformation on the element's start and end points.
        /// </summary>
        /// <param name="operation">The operation to perform on the start and end points</param>
        protected virtual void TransformStartAndEndPoints(ITransformOperation operation)
        {
            // An empty operation raises no change events at all.
            if (!operation.IsEmpty)
            {
                // Changing events fire in start, end, size order and changed events in the reverse
                // order, so the pairs nest.
                RaisePropertyChangingEvent("StartPoint");
                RaisePropertyChangingEvent("EndPoint");
                RaiseSizePositionChangingEvent();

                // Each point gets its own queue built with that point's unit type.
                using (TransformOperationQueue transform = new TransformOperationQueue(startPoint.GetUnitType()))
                {
                    transform.Enqueue(operation);
                    startPoint = transform.TransformPoint(startPoint);
                }

                using (TransformOperationQueue transform = new TransformOperationQueue(EndPoint.GetUnitType()))
                {
                    transform.Enqueue(operation);
                    endPoint = transform.TransformPoint(endPoint);
                }

                RaiseSizePositionChangedEvent();
                RaisePropertyChangedEvent("EndPoint");
                RaisePropertyChangedEvent("StartPoint");
            }
        }
        
        #region Element Overrides
        /// <summary>
        /// The read-only set of flags that define built-in capabilities of this element.
        /// </summary>
        [Description("The read-only set of flags that define built-in capabilities of this element."),
        ReadOnly(true), Category("Behavior")]
        public override ElementCapabilities Capabilities
        {
            get { return ElementCapabilities.CanDoAll; }
        }
        
        /// <summary>
        /// The coordinates of the element's end point.
        /// </summary>
        [Description("The coordinates of the element's end point."),
        Browsable(true), Category("Size and location"),
        Hookable(false), Recordable(true)]
        public override Point2D EndPoint
        {
            // The stored point is local; callers see it through the element transform, and the
            // setter inverts it back.
            get { return GetTransformedPoint(endPoint); }
            set
            {
                Point2D inverted = GetInvertedPoint(value);
                // Comparison is in local space, so a value that maps onto the same stored point
                // raises no events.
                if (endPoint != inverted)
                {
                    RaisePropertyChangingEvent("EndPoint");
                    RaiseSizePositionChangingEvent();
                    
                    endPoint = inverted;
                    
                    RaiseSizePositionChangedEvent();
                    RaisePropertyChangedEvent("EndPoint");
                }
            }
        }

        /// <summary>
        /// The element's shape type.
        /// </summary>
        [Description("The element's shape type."),
        Browsable(false), Category("Behavior")]
        public override ElementShapeType ShapeType { get { return ElementShapeType.OneDimensional; } }
        
        /// <summary>
        /// The element's width and height.
        /// </summary>
        [Browsable(false)]
        public override Size2D Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }
        
        /// <summary>
        /// The coordinates of the element's start point.
        /// </summary>
        [Description("The coordinates of the element's start point."),
        Browsable(true), Category("Size and location"),
        Hookable(false), Recordable(true)]
        public override Point2D StartPoint
        {
            get { return GetTransformedPoint(startPoint); }
            set
            {
                Point2D inverted = GetInvertedPoint(value);
                if (startPoint != inverted)
                {
                    RaisePropertyChangingEvent("StartPoint");
                    RaiseSizePositionChangingEvent();
                    
                    startPoint = inverted;
                    
                    RaiseSizePositionChangedEvent();
                    RaisePropertyChangedEvent("StartPoint");
                }
            }
        }

        /// <summary>
        /// the element's measurement unit.
        /// </summary>
        public override MeasurementUnitType UnitType
        {
            get
            {
                bool convert;
                // The unit type is derived from the line through both points instead of a stored
                // field.
                return new Line(startPoint, endPoint).GetUnitType(out convert);
            }
            set
            {
                RaisePropertyChangingEvent("UnitType");
                
                base.UnitType = value;
                
                // Both points take the new unit type after the base does, inside one
                // changing/changed pair.
                startPoint.SetUnitType(value);
                endPoint.SetUnitType(value);

                RaisePropertyChangedEvent("UnitType");
            }
        }
        #endregion
    }
}
