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
   ///  Describes a basic scale operation to be used with <see cref="TransformMatrix"/>.
   /// </summary>
   public class TransformScale : ITransformOperation, ICloneable, IInlineSerialization
   {
      [Description("The deserializing flag for deserialization.")]
      private bool deserializing;

      /// <summary> Events store the event bag </summary>
      private EventBag events;

      /// <summary> the origin point around which the transformation is to be applied </summary>
      private Point2D originPoint;

      /// <summary>The scale factor along the X-axis of the coordinate system</summary>
      private float scaleX;

      /// <summary>The scale factor along the Y-axis of the coordinate system</summary>
      private float scaleY;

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
      /// Initializes a new instance of <see cref="TransformScale"/>.
      /// </summary>
      public TransformScale()
      {
         // IsEmpty is true only when both factors are 1, so an instance made with this constructor
         // is empty and leaves points where they are under Apply.
         this.scaleX = 1;
         this.scaleY = 1;
         this.originPoint = Point2D.Empty;
      }

      /// <summary>
      /// Constructor. Deserializes an object from the given serialization archive.
      /// </summary>
      /// <param name="archive">the serialization archive</param>
      [Description("Constructor.")]
      private TransformScale(StructuredDeserializationArchive archive)
      { }

      /// <summary>
      /// Initializes a new instance of <see cref="TransformScale"/>.
      /// </summary>
      /// <param name="scaleX">The scale factor along the X-axis of the coordinate system.</param>
      /// <param name="scaleY">The scale factor along the Y-axis of the coordinate system.</param>
      public TransformScale(float scaleX, float scaleY)
      {
         this.scaleX = scaleX;
         this.scaleY = scaleY;
         this.originPoint = Point2D.Empty;
      }

      /// <summary>
      /// Initializes a new instance of <see cref="TransformScale"/>.
      /// </summary>
      /// <param name="scaleX">The scale factor along the X-axis of the coordinate system.</param>
      /// <param name="scaleY">The scale factor along the Y-axis of the coordinate system.</param>
      /// <param name="originPoint">point around which the TransformScale operation is to be performed</param>
      public TransformScale(float scaleX, float scaleY, Point2D originPoint)
      {
         this.scaleX = scaleX;
         this.scaleY = scaleY;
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
         // Without an origin point, the scaling is about the coordinate origin (0,0) of the matrix
         // space.
         if (this.originPoint.IsEmpty == true)
            matrix.Scale(this.scaleX, this.scaleY, MatrixOrder.Append);
         else
         {
            // The code moves the origin point to zero, scales, then moves it back. Example: origin
            // (10,10) with factor 2 maps (15,10) to (5,0), then to (10,0), then to (20,10).
            // Reordering the Append steps would scale about a different point.
            matrix.Translate(-(float)MeasurementUnit.ConvertValue(this.originPoint.X, unitType), -(float)MeasurementUnit.ConvertValue(this.originPoint.Y, unitType), MatrixOrder.Append);
            matrix.Scale(this.scaleX, this.scaleY, MatrixOrder.Append);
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
         if (operation.GetType().Equals(typeof(TransformScale)) == false)
            return false;

         TransformScale scale = (TransformScale)operation;

         // Origins must be exactly equal. Unlike rotation, there is no one-pixel tolerance here.
         if (scale.OriginPoint != this.OriginPoint)
            return false;
         else
            return true;
      }

      /// <summary>
      /// Creates a new <see cref="TransformScale"/> that
      /// is a copy of the current instance.
      /// </summary>
      /// <returns>A new <see cref="TransformScale"/> that is a copy of this instance.</returns>
      public object Clone()
      {
         // The copy is built through the public constructor, so it has no event handlers.
         TransformScale scale = new TransformScale(this.ScaleX, this.ScaleY, this.OriginPoint);

         return scale;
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
         scaleX = archive.ReadSingle();
         scaleY = archive.ReadSingle();
         originPoint = DomSerializationHelper.ReadPoint2D(archive);
      }

      /// <summary>
      /// Returns a <see cref="ITransformOperation"/> that is inverse of the current
      /// <see cref="ITransformOperation"/>.
      /// </summary>
      /// <returns>The inverse <see cref="ITransformOperation"/>.</returns>
      public ITransformOperation Invert()
      {
         // Each factor is replaced by its reciprocal. Example: (2, 0.5) becomes (0.5, 2). Float
         // division by a zero factor gives infinity rather than throwing.
         TransformScale scale = new TransformScale(1 / this.ScaleX, 1 / this.ScaleY, this.OriginPoint);

         return scale;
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

         TransformScale scale = (TransformScale)operation;

         // Both changing events are raised before either field changes, and the changed events are
         // raised afterwards in reverse order, so each pair of notifications encloses the other.
         this.RaisePropertyChangingEvent("InternalScaleX");
         this.RaisePropertyChangingEvent("InternalScaleY");

         // Scalings about the same origin compose by multiplication. Example: 2 merged with 3
         // gives 6. The fields are written directly, so the setters do not raise a second set of
         // events.
         this.scaleX *= scale.ScaleX;
         this.scaleY *= scale.ScaleY;

         this.RaisePropertyChangedEvent("InternalScaleY");
         this.RaisePropertyChangedEvent("InternalScaleX");
      }

      /// <summary>
      /// Raises the PropertyChanged event.
      /// </summary>
      /// <param name="e">the PropertyChangedEventArgs containing a property 'PropertyName' which represents the property that changed</param>
      private void OnPropertyChanged(PropertyChangedEventArgs e)
      {
         // While a load is in progress, no events are raised, so restored values are not reported
         // as edits.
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

         // The write order, scaleX, scaleY, origin, must match the read order in Deserialize.
         archive.Write(this.scaleX);
         archive.Write(this.scaleY);
         DomSerializationHelper.WritePoint2D(archive, this.originPoint);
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
      private float InternalScaleX
      {
         get { return this.scaleX; }
         set
         {
            // PropertyChanging fires before the field is assigned, so listeners can still capture
            // the old factor.
            this.RaisePropertyChangingEvent("InternalScaleX");
            this.scaleX = value;
            this.RaisePropertyChangedEvent("InternalScaleX");
         }
      }

      [Recordable(true)]
      private float InternalScaleY
      {
         get { return this.scaleY; }
         set
         {
            this.RaisePropertyChangingEvent("InternalScaleY");
            this.scaleY = value;
            this.RaisePropertyChangedEvent("InternalScaleY");
         }
      }

      /// <summary> property exposing if this transform is empty or not</summary>
      [Recordable(false), Hookable(false)]
      public bool IsEmpty
      {
         // The comparison is exact, so 0.99999 is not treated as empty.
         get { return ScaleX == 1f && ScaleY == 1; }
      }

      /// <summary> property exposing the origin point</summary>
      [Recordable(false), Hookable(false)]
      public Point2D OriginPoint
      {
         get { return this.originPoint; }
      }

      /// <summary> property exposing the internal scaleX</summary>
      [Recordable(false), Hookable(false)]
      public float ScaleX
      {
         get { return this.scaleX; }
      }

      /// <summary> property exposing the internal scaleY</summary>
      [Recordable(false), Hookable(false)]
      public float ScaleY
      {
         get { return this.scaleY; }
      }
   }
}
