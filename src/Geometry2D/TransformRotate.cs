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
   ///  Describes a basic rotation operation to be used with <see cref="TransformMatrix"/>.
   /// </summary>
   public class TransformRotate : ITransformOperation, ICloneable, IInlineSerialization
   {
      [Description("The deserializing flag for deserialization.")]
      private bool deserializing;
      private IxdaLio.DrariRix.Measurement.Angle angle;
      /// <summary> Events store the event bag </summary>
      private EventBag events;
      /// <summary> the origin point around which the transformation is to be applied </summary>
      private Point2D originPoint;

      #region Events

      [Category("General")]
      [Description("The PropertyChanged event will be raised when there is a completed " +
                   "property change for the given diagram object.\n" +
                   "The PropertyChangedEventArgs contains a property 'PropertyName' which describes " +
                   "the property of the element that changed.")]
      public event PropertyChangedEventHandler PropertyChanged
      {
         // Handlers are stored under the key "PropertyChanged", which must match the key looked up
         // in OnPropertyChanged.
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
      /// Initializes a new instance of <see cref="TransformRotate"/>.
      /// </summary>
      public TransformRotate()
      {
         this.angle = IxdaLio.DrariRix.Measurement.Angle.Empty;
         this.originPoint = Point2D.Empty;
      }

      /// <summary>
      /// Initializes a new instance of <see cref="TransformRotate"/>.
      /// </summary>
      /// <param name="angle">angle of rotation</param>
      public TransformRotate(IxdaLio.DrariRix.Measurement.Angle angle)
      {
         this.angle = angle;
         this.originPoint = Point2D.Empty;
      }

      /// <summary>
      /// Constructor. Deserializes an object from the given serialization archive.
      /// </summary>
      /// <param name="archive">the serialization archive</param>
      [Description("Constructor.")]
      private TransformRotate(StructuredDeserializationArchive archive)
      { }

      /// <summary>
      /// Initializes a new instance of <see cref="TransformRotate"/>.
      /// </summary>
      /// <param name="angle">angle of rotation</param>
      /// <param name="originPoint">point around which the rotation operation is to be performed</param>
      public TransformRotate(IxdaLio.DrariRix.Measurement.Angle angle, Point2D originPoint)
      {
         this.angle = angle;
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
         // Whole turns (0, ±360, 720 and so on) count as empty, so the matrix is left untouched
         // and no temporary matrix is created.
         if (this.IsEmpty == true)
            return;

         Matrix matrixRotate;
         float cos;
         float sin;

         // Radian and Degree are both read from the same Angle, so the exact values below and the
         // trigonometric ones describe the same rotation.
         double rad = Angle.Radian;

         cos = (float)Math.Cos(rad);
         sin = (float)Math.Sin(rad);

         // Quarter turns get exact values because Math.Cos(π/2) gives about 6e-17, not 0, which
         // would leave a tiny residue in the matrix. Only whole degree values are matched, so 90.7
         // keeps its computed values. Opposite-sign pairs such as -90 and 270 give the same rotation.
         switch (Math.Round(Angle.Degree) == Angle.Degree ? (int)Angle.Degree : 0)
         {
            case -270:
            case 90:
               cos = 0;
               sin = 1;
               break;

            case -180:
            case 180:
               cos = -1;
               sin = 0;
               break;

            case -90:
            case 270:
               cos = 0;
               sin = -1;
               break;

            default:
               break;
         }

         // GDI+ uses row vectors, so this maps (x, y) to (x·cos − y·sin, x·sin + y·cos). With y
         // pointing down, a positive angle turns clockwise on screen.
         matrixRotate = new Matrix(cos, sin, -sin, cos, 0, 0);

         // To rotate about the origin point, the code moves that point to zero, rotates, then
         // moves it back. Each step uses Append, so the three steps run in this order after
         // whatever the matrix already holds. Example: origin (10,0) at 90° moves (20,0) to
         // (10,0), then to (0,10), then to (10,10).
         if (this.originPoint.IsEmpty == false)
         {
            // The origin is converted into the caller's unit type, so the offset matches the units
            // the rest of the matrix is built in.
            matrix.Translate(-(float)MeasurementUnit.ConvertValue(this.originPoint.X, unitType), -(float)MeasurementUnit.ConvertValue(this.originPoint.Y, unitType), MatrixOrder.Append);
            matrix.Multiply(matrixRotate, MatrixOrder.Append);
            matrix.Translate((float)MeasurementUnit.ConvertValue(this.originPoint.X, unitType), (float)MeasurementUnit.ConvertValue(this.originPoint.Y, unitType), MatrixOrder.Append);
         }
         else
         {
            matrix.Multiply(matrixRotate, MatrixOrder.Append);
         }

         // Matrix wraps a GDI+ handle, so the temporary is disposed once its values have been
         // copied into the target by Multiply.
         if (matrixRotate != null)
            matrixRotate.Dispose();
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
         // The type must match exactly, so a subclass never merges with this class or the other
         // way round.
         if (operation.GetType().Equals(typeof(TransformRotate)) == false)
            return false;

         TransformRotate rotation = (TransformRotate)operation;

         // Origins that differ by less than one pixel are still treated as the same centre.
         // Example: origins 0.3 px apart merge, origins 1.5 px apart do not.
         if (rotation.OriginPoint != this.OriginPoint)
         {
            Line distanceBetweenPoints = new Line(rotation.OriginPoint, this.OriginPoint);
            return UnitPixel.ToPixel(distanceBetweenPoints.Length).Value < 1.0;
         }
         else
            return true;
      }

      /// <summary>
      /// Creates a new <see cref="TransformRotate"/> that
      /// is a copy of the current instance.
      /// </summary>
      /// <returns>A new <see cref="TransformRotate"/> that is a copy of this instance.</returns>
      public object Clone()
      {
         // Clone builds a new operation from the angle and origin, so the copy starts with no
         // event handlers and the deserializing flag cleared.
         TransformRotate rotation = new TransformRotate(this.Angle, this.OriginPoint);

         return rotation;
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
         angle = DomSerializationHelper.ReadAngle(archive);
         originPoint = DomSerializationHelper.ReadPoint2D(archive);
      }

      /// <summary>
      /// Returns a <see cref="ITransformOperation"/> that is inverse of the current
      /// <see cref="ITransformOperation"/>.
      /// </summary>
      /// <returns>The inverse <see cref="ITransformOperation"/>.</returns>
      public ITransformOperation Invert()
      {
         // Rotating back by the negated angle about the same origin undoes this rotation.
         TransformRotate rotation = new TransformRotate(-this.Angle, this.OriginPoint);

         return rotation;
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

         TransformRotate rotation = (TransformRotate)operation;

         // The angles add because two rotations about one centre compose additively. Example: 30°
         // merged with 45° gives 75°. The sum is set through InternalAngle so the changing and
         // changed events fire and the edit can be recorded. This operation's origin is kept.
         this.InternalAngle = this.Angle + rotation.Angle;
      }

      /// <summary>
      /// Raises the PropertyChanged event.
      /// </summary>
      /// <param name="e">the PropertyChangedEventArgs containing a property 'PropertyName' which represents the property that changed</param>
      private void OnPropertyChanged(PropertyChangedEventArgs e)
      {
         // While a load is in progress, no events are raised, so restoring state is not reported
         // as an edit.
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
         // The write order, angle then origin, must match the read order in Deserialize, because
         // the archive holds no field names.
         archive.WriteVersion((byte)1, 0, 0, 0);// upgrade third number for minor upgrade and revision number for major upgrade

         DomSerializationHelper.WriteAngle(archive, angle);
         DomSerializationHelper.WritePoint2D(archive, originPoint);
      }
      #endregion ITransformOperation interface

      /// <summary> property exposing the angle</summary>
      [Hookable(false), Recordable(false)]
      public IxdaLio.DrariRix.Measurement.Angle Angle
      {
         get { return this.angle; }
      }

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
         // The event bag is created on first use, so an operation with no subscribers never
         // allocates one.
         get
         {
            if (this.events == null)
               this.events = new EventBag();

            return this.events;
         }
      }

      /// <summary> property exposing the internal angle</summary>
      [Recordable(true)]
      private Angle InternalAngle
      {
         get { return angle; }
         set
         {
            // PropertyChanging fires before the field is assigned, so listeners can still read the
            // old value.
            this.RaisePropertyChangingEvent("InternalAngle");
            this.angle = value;
            this.RaisePropertyChangedEvent("InternalAngle");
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

      /// <summary> property exposing if this transform is empty or not</summary>
      [Hookable(false), Recordable(false)]
      public bool IsEmpty
      {
         get
         {
            // A degree value within about 0.001 of a whole number is rounded before the test for
            // whole turns. Example: 359.9995 rounds to 360 and counts as empty, while 359.5 does
            // not.
            if (Math.Abs((Math.Round(Angle.Degree) - Angle.Degree)) <= 0.0009999)
               return ((int)Math.Round(Angle.Degree) % 360 == 0);
            else
               return false;
         }
      }

      /// <summary> property exposing the origin point</summary>
      [Hookable(false), Recordable(false)]
      public Point2D OriginPoint
      {
         get { return this.originPoint; }
      }
   }
}
