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
   ///  Describes a basic translation operation to be used with <see cref="TransformMatrix"/>.
   /// </summary>
   public class TransformTranslate : ITransformOperation, ICloneable, IInlineSerialization
   {
      [Description("The deserializing flag for deserialization.")]
      private bool deserializing;
      /// <summary> Events store the event bag </summary>
      private EventBag events;

      /// <summary>The horizontal offset</summary>
      private MeasurementUnit offsetX;

      /// <summary>The vertical offset</summary>
      private MeasurementUnit offsetY;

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
      /// Initializes a new instance of <see cref="TransformTranslate"/>.
      /// </summary>
      public TransformTranslate()
      {
         this.offsetX = MeasurementUnit.Empty;
         this.offsetY = MeasurementUnit.Empty;
      }

      /// <summary>
      /// Initializes a new instance of <see cref="TransformTranslate"/>.
      /// </summary>
      /// <param name="offsetPoint">offset point for translation along X and Y axis</param>
      public TransformTranslate(Point2D offsetPoint)
      {
         // Each offset keeps the unit it had in the point. Conversion happens only when Apply
         // runs.
         this.offsetX = offsetPoint.X;
         this.offsetY = offsetPoint.Y;
      }

      /// <summary>
      /// Constructor. Deserializes an object from the given serialization archive.
      /// </summary>
      /// <param name="archive">the serialization archive</param>
      [Description("Constructor.")]
      private TransformTranslate(StructuredDeserializationArchive archive)
      { }

      /// <summary>
      /// Initializes a new instance of <see cref="TransformTranslate"/>.
      /// </summary>
      /// <param name="offsetX">The horizontal offset.</param>
      /// <param name="offsetY">The vertical offset.</param>
      public TransformTranslate(IMeasurementUnit offsetX, IMeasurementUnit offsetY)
      {
         // New MeasurementUnit values are built from the value and unit type, so the operation
         // holds its own values rather than the objects passed in.
         this.offsetX = new MeasurementUnit(offsetX.Value, offsetX.UnitType);
         this.offsetY = new MeasurementUnit(offsetY.Value, offsetY.UnitType);
      }

      #region ITransformOperation interface

      /// <summary>
      /// Adds the operation to the specified <see cref="Matrix"/> in order.
      /// </summary>
      /// <param name="matrix">a matrix object to append the given transformation</param>
      /// <param name="unitType">the measurement unit type to be used for any measurement unit conversions</param>
      public void Apply(Matrix matrix, MeasurementUnitType unitType)
      {
         // Offsets are converted into the caller's unit type at apply time. Example: an offset
         // stored in one unit is turned into the matrix's unit before being appended. A
         // translation has no origin point.
         matrix.Translate((float)MeasurementUnit.ConvertValue(this.offsetX, unitType), (float)MeasurementUnit.ConvertValue(this.offsetY, unitType), MatrixOrder.Append);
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
         // Any two translations can merge, because offsets add regardless of where they are
         // applied.
         if (operation.GetType().Equals(typeof(TransformTranslate)) == false)
            return false;
         else
            return true;
      }

      /// <summary>
      /// Creates a new <see cref="TransformTranslate"/> that
      /// is a copy of the current instance.
      /// </summary>
      /// <returns>A new <see cref="TransformTranslate"/> that is a copy of this instance.</returns>
      public object Clone()
      {
         // The copy is built from the stored offsets and starts with no event handlers.
         TransformTranslate translation = new TransformTranslate(this.offsetX, this.offsetY);

         return translation;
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
         offsetX = DomSerializationHelper.ReadMeasurementUnit(archive);
         offsetY = DomSerializationHelper.ReadMeasurementUnit(archive);
      }

      /// <summary>
      /// Returns a <see cref="ITransformOperation"/> that is inverse of the current
      /// <see cref="ITransformOperation"/>.
      /// </summary>
      /// <returns>The inverse <see cref="ITransformOperation"/>.</returns>
      public ITransformOperation Invert()
      {
         // Negated offsets undo this translation.
         TransformTranslate translation = new TransformTranslate(-this.offsetX, -this.offsetY);

         return translation;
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

         TransformTranslate translation = (TransformTranslate)operation;

         // Both changing events are raised before the offsets change, and the changed events are
         // raised afterwards in reverse order, so the notifications nest.
         this.RaisePropertyChangingEvent("InternalOffsetX");
         this.RaisePropertyChangingEvent("InternalOffsetY");

         // Offsets add through the MeasurementUnit operator. Example: 5 plus 3 gives 8. Both
         // fields are written directly, so the setters raise no extra events.
         this.offsetX += translation.offsetX;
         this.offsetY += translation.offsetY;

         this.RaisePropertyChangedEvent("InternalOffsetY");
         this.RaisePropertyChangedEvent("InternalOffsetX");
      }

      /// <summary>
      /// Raises the PropertyChanged event.
      /// </summary>
      /// <param name="e">the PropertyChangedEventArgs containing a property 'PropertyName' which represents the property that changed</param>
      private void OnPropertyChanged(PropertyChangedEventArgs e)
      {
         // Events are suppressed while the deserializing flag is set, so loading is not recorded.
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

         // The write order, offsetX then offsetY, must match the read order in Deserialize.
         DomSerializationHelper.WriteMeasurementUnit(archive, this.offsetX);
         DomSerializationHelper.WriteMeasurementUnit(archive, this.offsetY);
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

      [Recordable(true)]
      private MeasurementUnit InternalOffsetX
      {
         get { return this.offsetX; }
         set
         {
            // PropertyChanging fires before the assignment, so listeners can still read the old
            // offset.
            this.RaisePropertyChangingEvent("InternalOffsetX");
            this.offsetX = value;
            this.RaisePropertyChangedEvent("InternalOffsetX");
         }
      }

      [Recordable(true)]
      private MeasurementUnit InternalOffsetY
      {
         get { return this.offsetY; }
         set
         {
            this.RaisePropertyChangingEvent("InternalOffsetY");
            this.offsetY = value;
            this.RaisePropertyChangedEvent("InternalOffsetY");
         }
      }

      /// <summary> property exposing if this transform is empty or not</summary>
      [Hookable(false), Recordable(false)]
      public bool IsEmpty
      {
         // The operation is empty only when both offsets are empty. A single nonzero axis still
         // moves shapes.
         get { return this.offsetX.IsEmpty && this.offsetY.IsEmpty; }
      }

      /// <summary> property exposing the internal offset in X direction</summary>
      [Hookable(false), Recordable(false)]
      public MeasurementUnit OffsetX
      {
         get { return this.offsetX; }
      }

      /// <summary> property exposing the internal offset in Y direction</summary>
      [Hookable(false), Recordable(false)]
      public MeasurementUnit OffsetY
      {
         get { return this.offsetY; }
      }
   }
}
