using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Geometry2D
{
   #region Using directives

   using System;
   using System.Drawing.Drawing2D;

   #endregion

   /// <summary>
   ///  Describes a basic skew (shear) operation to be used with <see cref="TransformMatrix"/>.
   /// </summary>
   public class TransformSkew : ITransformOperation, ICloneable, IInlineSerialization
   {
      [Description("The deserializing flag for deserialization.")]
      private bool deserializing;

      /// <summary> the origin point around which the transformation is to be applied </summary>
      private Point2D originPoint;

      /// <summary>Events store the event bag </summary>
      private EventBag events;

      /// <summary>The skew factor along the X-axis of the coordinate system</summary>
      private float skewX;

      /// <summary>The skew factor along the Y-axis of the coordinate system</summary>
      private float skewY;

      #region Events

      [Category("General")]
      [Description("The PropertyChanged event will be raised when there is a completed " +
                   "property change for the given diagram object.\n" +
                   "The PropertyChangedEventArgs contains a property 'PropertyName' which describes " +
                   "the property of the element that changed.")]
      public event PropertyChangedEventHandler PropertyChanged
      {
         add { Events.AddHandler("PropertyChanged", value); }
         remove { Events.RemoveHandler("PropertyChanged", value); }
      }

      [Category("General")]
      [Description("The PropertyChanging event will be raised when there is a property change " +
                   "about to happen for the given diagram object.\n" +
                   "The PropertyChangedEventArgs contains a property 'PropertyName' which describes " +
                   "the property of the element that changed.")]
      public event PropertyChangedEventHandler PropertyChanging
      {
         add { Events.AddHandler("PropertyChanging", value); }
         remove { Events.RemoveHandler("PropertyChanging", value); }
      }

      #endregion Events

      /// <summary>
      /// Initializes a new instance of <see cref="TransformSkew"/>.
      /// </summary>
      public TransformSkew()
      {
         // Zero factors give IsEmpty true for this class, because skew is empty at (0,0).
         this.skewX = 0;
         this.skewY = 0;
         this.originPoint = Point2D.Empty;
      }

      /// <summary>
      /// Constructor. Deserializes an object from the given serialization archive.
      /// </summary>
      /// <param name="archive">the serialization archive</param>
      [Description("Constructor.")]
      private TransformSkew(StructuredDeserializationArchive archive)
      { }

      /// <summary>
      /// Initializes a new instance of <see cref="TransformSkew"/>.
      /// </summary>
      /// <param name="skewX">The skew factor along the X-axis of the coordinate system.</param>
      /// <param name="skewY">The skew factor along the Y-axis of the coordinate system.</param>
      public TransformSkew(float skewX, float skewY)
      {
         this.skewX = skewX;
         this.skewY = skewY;
         this.originPoint = Point2D.Empty;
      }

      /// <summary>
      /// Initializes a new instance of <see cref="TransformSkew"/>.
      /// </summary>
      /// <param name="skewX">The skew factor along the X-axis of the coordinate system.</param>
      /// <param name="skewY">The skew factor along the Y-axis of the coordinate system.</param>
      /// <param name="originPoint">point around which the TransformSkew operation is to be performed</param>
      public TransformSkew(float skewX, float skewY, Point2D originPoint)
      {
         this.skewX = skewX;
         this.skewY = skewY;
         this.originPoint = originPoint;
      }

      #region ITransformOperation interface

      /// <summary>
      /// Adds the operation to the specified <see cref="Matrix"/> in order.
      /// </summary>
      /// <param name="matrix">a matrix object to append the given transformation</param>
      /// <param name="unitType">the measurement unit type to be used for any measurement unit conversions</param>
      public void Apply(Matrix matrix, MeasurementUnitType unitType)
      {
         // GDI+ Shear maps (x, y) to (x + skewX·y, skewY·x + y). Without an origin point, the
         // shear is about (0,0).
         if (this.originPoint.IsEmpty == true)
            matrix.Shear(this.skewX, this.skewY, MatrixOrder.Append);
         else
         {
            // The code moves the origin point to zero, shears, then moves it back. Example: origin
            // (0,10) with skewX 1 maps (0,20) to (0,10), then to (10,10), then to (10,20). The
            // point (0,10) itself does not move.
            matrix.Translate(-(float)MeasurementUnit.ConvertValue(this.originPoint.X, unitType), -(float)MeasurementUnit.ConvertValue(this.originPoint.Y, unitType), MatrixOrder.Append);
            matrix.Shear(this.skewX, this.skewY, MatrixOrder.Append);
            matrix.Translate((float)MeasurementUnit.ConvertValue(this.originPoint.X, unitType), (float)MeasurementUnit.ConvertValue(this.originPoint.Y, unitType), MatrixOrder.Append);
         }
      }

      /// <summary>
      /// Determines if this operation can merge with the given transformation operation.
      /// </summary>
      /// <param name="operation">
      /// The transformation operation on which to determine if this operation can
      /// merge with.
      /// </param>
      /// <returns>
      /// True, this operation can merge with the given operation, false otherwise.
      /// </returns>
      public bool CanMerge(ITransformOperation operation)
      {
         // The type must match exactly, so subclasses do not merge.
         if (operation.GetType().Equals(typeof(TransformSkew)) == false)
            return false;

         TransformSkew skew = (TransformSkew)operation;

         // Origins must be exactly equal for a merge, with no tolerance.
         if (skew.OriginPoint != this.OriginPoint)
            return false;
         else
            return true;
      }

      /// <summary>
      /// Creates a new <see cref="TransformSkew"/> that
      /// is a copy of the current instance.
      /// </summary>
      /// <returns>A new <see cref="TransformSkew"/> that is a copy of this instance.</returns>
      public object Clone()
      {
         // The copy is built through the constructor, so it has no event handlers.
         TransformSkew skew = new TransformSkew(this.SkewX, this.SkewY, this.OriginPoint);

         return skew;
      }

      /// <summary>
      /// Deserializes the object using the given archive.
      /// </summary>
      /// <param name="archive">the serialization archive</param>
      [Description("Deserializes the object using the given archive.")]
      public virtual void Deserialize(StructuredDeserializationArchive archive)
      {
         // read version
         archive.ReadVersion((byte)1, 0, 0, 0); // upgrade third number for minor upgrade and revision number for major upgrade

         // Deserialize the rest of the state.
         skewX = archive.ReadSingle();
         skewY = archive.ReadSingle();
         originPoint = DomSerializationHelper.ReadPoint2D(archive);
      }

      /// <summary>
      /// Returns a <see cref="ITransformOperation"/> that is inverse of the current
      /// <see cref="ITransformOperation"/>.
      /// </summary>
      /// <returns>The inverse <see cref="ITransformOperation"/>.</returns>
      public ITransformOperation Invert()
      {
         TransformSkew skew = new TransformSkew(-this.SkewX, -this.SkewY, this.OriginPoint);

         return skew;
      }

      /// <summary>
      /// Merges with the given transformation operation.
      /// </summary>
      /// <param name="operation">
      /// The transformation operation with which to merge. This must be a vaild
      /// transformation operation.
      /// </param>
      public void Merge(ITransformOperation operation)
      {
         if (this.CanMerge(operation) == false)
            throw new Exception("Merging with the specified operation is not supported");

         TransformSkew skew = (TransformSkew)operation;

         // Both changing events are raised before the fields change, and the changed events are
         // raised afterwards in reverse order, so the notifications nest.
         this.RaisePropertyChangingEvent("InternalSkewX");
         this.RaisePropertyChangingEvent("InternalSkewY");

         this.skewX += skew.SkewX;
         this.skewY += skew.SkewY;

         this.RaisePropertyChangedEvent("InternalSkewY");
         this.RaisePropertyChangedEvent("InternalSkewX");
      }

      /// <summary>
      /// Raises the PropertyChanged event.
      /// </summary>
      /// <param name="e">the PropertyChangedEventArgs containing a property 'PropertyName' which represents the property that changed</param>
      private void OnPropertyChanged(PropertyChangedEventArgs e)
      {
         // Events are suppressed while the deserializing flag is set.
         if (this.Deserializing == false)
         {
            PropertyChangedEventHandler eh = Events["PropertyChanged"] as PropertyChangedEventHandler;

            if (eh != null)
               eh(this, e);
         }
      }

      /// <summary>
      /// Raises the PropertyChanging event.
      /// </summary>
      /// <param name="e">the PropertyChangedEventArgs containing a property 'PropertyName' which represents the property that will be changing</param>
      private void OnPropertyChanging(PropertyChangedEventArgs e)
      {
         if (this.Deserializing == false)
         {
            PropertyChangedEventHandler eh = Events["PropertyChanging"] as PropertyChangedEventHandler;

            if (eh != null)
               eh(this, e);
         }
      }

      /// <summary>
      /// Raises the PropertyChanged event.
      /// </summary>
      /// <param name="propertyName">indicates the name of the property that has changed</param>
      protected void RaisePropertyChangedEvent(string propertyName)
      {
         OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
      }

      /// <summary>
      /// Raises the PropertyChanging event.
      /// </summary>
      /// <param name="propertyName">indicates the name of the property that is changing</param>
      protected void RaisePropertyChangingEvent(string propertyName)
      {
         OnPropertyChanging(new PropertyChangedEventArgs(propertyName));
      }

      /// <summary>
      /// Serializes the object using the given archive.
      /// </summary>
      /// <param name="archive">Archive.</param>
      [Description("Serializes the object using the given archive.")]
      public virtual void Serialize(StructuredSerializationArchive archive)
      {
         archive.WriteVersion((byte)1, 0, 0, 0);// upgrade third number for minor upgrade and revision number for major upgrade

         // The write order, skewX, skewY, origin, must match the read order in Deserialize.
         archive.Write(skewX);
         archive.Write(skewY);
         DomSerializationHelper.WritePoint2D(archive, originPoint);
      }

      #endregion ITransformOperation interface

      /// <summary> property for the deserializing flag</summary>
      [Browsable(false)]
      [Description("The deserializing flag for the object.")]
      public bool Deserializing
      {
         set { this.deserializing = value; }
         get { return this.deserializing; }
      }

      /// <summary> property to get and set the event bag </summary>
      [Recordable(false), Hookable(false)]
      protected virtual EventBag Events
      {
         // The event bag is created lazily on first access.
         get
         {
            if (this.events == null)
               this.events = new EventBag();

            return this.events;
         }
      }

      /// <summary> property exposing the internal origin point</summary>
      [Recordable(true)]
      private Point2D InternalOriginPoint
      {
         get { return originPoint; }
         set
         {
            this.RaisePropertyChangingEvent("InternalOriginPoint");
            this.originPoint = value;
            this.RaisePropertyChangedEvent("InternalOriginPoint");
         }
      }

      [Recordable(true)]
      private float InternalSkewX
      {
         get { return skewX; }
         set
         {
            // PropertyChanging fires before the field is assigned, so listeners can still read the
            // old value.
            this.RaisePropertyChangingEvent("InternalSkewX");
            this.skewX = value;
            this.RaisePropertyChangedEvent("InternalSkewX");
         }
      }

      [Recordable(true)]
      private float InternalSkewY
      {
         get { return skewY; }
         set
         {
            this.RaisePropertyChangingEvent("InternalSkewY");
            this.skewY = value;
            this.RaisePropertyChangedEvent("InternalSkewY");
         }
      }

      /// <summary> property exposing if this transform is empty or not</summary>
      [Hookable(false), Recordable(false)]
      public bool IsEmpty
      {
         // The comparison is exact, so only factors of exactly 0 count as empty.
         get { return SkewX == 0 && SkewY == 0; }
      }

      /// <summary> property exposing the origin point</summary>
      [Hookable(false), Recordable(false)]
      public Point2D OriginPoint
      {
         get { return this.originPoint; }
      }

      /// <summary> property exposing the internal skewX</summary>
      [Hookable(false), Recordable(false)]
      public float SkewX
      {
         get { return this.skewX; }
      }

      /// <summary> property exposing the internal skewY</summary>
      [Recordable(false), Hookable(false)]
      public float SkewY
      {
         get { return this.skewY; }
      }
   }
}
