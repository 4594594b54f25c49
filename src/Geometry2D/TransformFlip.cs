using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;


namespace IxdaLio.DrariRix.Geometry2D
{
	/// <summary>
	/// Represents flip transformation operation.
	/// </summary>
    public sealed class TransformFlip : ITransformOperation, ICloneable, IInlineSerialization
	{
		#region Attributes

		/// <summary>
		/// The deserializing flag for deserialization.
		/// </summary>
		[Description("The deserializing flag for deserialization.")]
		private bool deserializing = false;

        /// <summary>
		/// EventBag for documenting events.
		/// </summary>
		private EventBag events;
		/// <summary>
		/// Origin point for flip operation.
		/// </summary>
		private Point2D originPoint;
		/// <summary>
		/// True flip type (axis)
		/// </summary>
		private FlipType type;

		#endregion

		#region Events and Delegates

		/// <summary>
		/// The <see cref="PropertyChanged"/> event will be raised when there is a completed property change for the given diagram object.
		/// <para>The PropertyChangedEventArgs contains a property 'PropertyName' which describes the property of the element that changed.</para>
		/// </summary>
		[Category("General")]
		[Description("The PropertyChanged event will be raised when there is a completed property change for the given diagram object.\nThe PropertyChangedEventArgs contains a property 'PropertyName' which describes the property of the element that changed.")]
		public event PropertyChangedEventHandler PropertyChanged
		{
			// Handlers are stored in the lazily created EventBag under a string key, so no bag is
			// allocated until the first subscription.
			add
			{
				Events.AddHandler("PropertyChanged", value);
			}
			remove
			{
				Events.RemoveHandler("PropertyChanged", value);
			}
		}
		/// <summary>
		/// The <see cref="PropertyChanging"/> event will be raised when there is a property change about to happen for the given diagram object.
		/// <para>The <see cref="PropertyChangedEventArgs"/> contains a property 'PropertyName' which describes the property of the element that changed.</para>
		/// </summary>
		[Category("General")]
		[Description("The PropertyChanging event will be raised when there is a property change about to happen for the given diagram object.\nThe PropertyChangedEventArgs contains a property 'PropertyName' which describes the property of the element that changed.")]
		public event PropertyChangedEventHandler PropertyChanging
		{
			add
			{
				Events.AddHandler("PropertyChanging", value);
			}
			remove
			{
				Events.RemoveHandler("PropertyChanging", value);
			}
		}

		#endregion

		#region Construction and Destruction

		/// <summary>
		/// Initializes a new instance of TransformFlip class that flips along X axis.
		/// </summary>
		public TransformFlip()
		{
			// With no origin, Apply mirrors around the coordinate origin of the matrix space.
			type = FlipType.FlipX;
			originPoint = Point2D.Empty;
		}

		/// <summary>
		/// Initializes a new instance of TransformFlip class with the specified flip type.
		/// </summary>
		public TransformFlip(FlipType type)
		{
			this.type = type;
			originPoint = Point2D.Empty;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		private TransformFlip(StructuredDeserializationArchive archive)
		{
		}

		/// <summary>
		/// Initializes a new instance of TransformFlip class with the specified flip type and origin point.
		/// </summary>
		public TransformFlip(FlipType type, Point2D originPoint)
		{
			this.type = type;
			this.originPoint = originPoint;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Applies operation to matrix.
		/// </summary>
		/// <param name="matrix">Matrix.</param>
		public void Apply(Matrix matrix, MeasurementUnitType unitType)
		{
			// Each FlipType maps to a diagonal matrix of ±1 scales with no translation, so the
			// result is its own inverse.
			Matrix flipMatrix = null;

			switch (type)
			{
				case FlipType.NoFlip:
					flipMatrix = new Matrix(1, 0, 0, 1, 0, 0);
					break;
				case FlipType.FlipX:
					flipMatrix = new Matrix(-1, 0, 0, 1, 0, 0);
					break;
				case FlipType.FlipY:
					flipMatrix = new Matrix(1, 0, 0, -1, 0, 0);
					break;
				case FlipType.FlipXY:
					flipMatrix = new Matrix(-1, 0, 0, -1, 0, 0);
					break;
				default:
					// Enum values outside the four known cases fail here, before the target matrix
					// is touched.
					throw new NotImplementedException(string.Format("Support for FlipType.{0} not implemented", type)); 
			}
			
			// An empty origin skips the translate steps, so the flip happens about (0,0) of the
			// current space.
			if (originPoint.IsEmpty)
			{
				matrix.Multiply(flipMatrix, MatrixOrder.Append);
			}
			else
			{
				// Translate, flip, translate back mirrors about the origin point. For example,
				// FlipX with origin X = 10 maps x = 12 to -(12 - 10) + 10 = 8. The origin is
				// converted to the matrix's unit, because the matrix translations are in that
				// unit.
				matrix.Translate(-(float)MeasurementUnit.ConvertValue(originPoint.X, unitType), -(float)MeasurementUnit.ConvertValue(originPoint.Y, unitType), MatrixOrder.Append);
				matrix.Multiply(flipMatrix, MatrixOrder.Append);
				matrix.Translate((float)MeasurementUnit.ConvertValue(originPoint.X, unitType), (float)MeasurementUnit.ConvertValue(originPoint.Y, unitType), MatrixOrder.Append);
			}

			// The temporary GDI+ matrix holds a native handle, so it is disposed here instead of
			// being left to the finalizer.
			if (flipMatrix != null)
			{
				flipMatrix.Dispose();
			}
		}

		/// <summary>
		/// Determines whether the specified <see cref="TransformFlip"/> can 
		/// be merged with this object.
		/// </summary>
		/// <param name="operation">The right side operand of the merge operation.</param>
		/// <returns>True if the operation can be merged, false otherwise.</returns>
		public bool CanMerge(ITransformOperation operation)
		{
			// The exact runtime type must match. A subclass would fail this test, although the
			// class is sealed anyway.
			if (!operation.GetType().Equals(typeof(TransformFlip)))
			{
				return false;
			}

			// Two flips combine into one flip only when they share a mirror point; flips about
			// different origins also translate, which FlipType cannot express.
			if (((TransformFlip)operation).OriginPoint != OriginPoint)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns a clone of this object.
		/// </summary>
		/// <returns>Clone of this object.</returns>
		public object Clone()
		{
			return new TransformFlip(Type, OriginPoint);
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
		    // Read the version value nad 4 immutable versions for future backward compatibility.
		    archive.ReadVersion(1, 0, 0, 0);

		    // Read the properties.
		    type = (FlipType)archive.ReadInt32();

		    // The origin is read after the type to follow the order written by Serialize.
		    originPoint = DomSerializationHelper.ReadPoint2D(archive);
		}

		/// <summary>
		/// Inverts this operation.
		/// </summary>
		public ITransformOperation Invert()
		{
			// Every flip is self-inverse, so the inverse is an equal copy.
			return Clone() as ITransformOperation;
		}

		/// <summary>
		/// Merges specific transform flip with this object.
		/// </summary>
		/// <param name="operation">The right side operand of the merge operation.</param>
		public void Merge(ITransformOperation operation)
		{
			// Callers are expected to check CanMerge first; the same test here guards against a
			// different type or origin.
			if (!CanMerge(operation))
			{
				throw new Exception("Merging with the specified operation is not supported");
			}

			TransformFlip tf = operation as TransformFlip;

			// Equal flips cancel out: X then X gives NoFlip. The queue then removes the emptied
			// operation through IsEmpty.
			if (Type == tf.Type)
			{
				// Setting InternalType rather than the field raises the changing and changed
				// events, so a hooked queue rebuilds its matrix.
				InternalType = FlipType.NoFlip;
			}
			else if (tf.Type != FlipType.NoFlip)
			{
				if (Type == FlipType.NoFlip)
				{
					InternalType = tf.Type;
				}
				else if (Type == FlipType.FlipX)
				{
					if (tf.Type == FlipType.FlipY)
					{
						InternalType = FlipType.FlipXY;
					}
					else if (tf.Type == FlipType.FlipXY)
					{
						InternalType = FlipType.FlipY;
					}
				}
				else if (Type == FlipType.FlipY)
				{
					if (tf.Type == FlipType.FlipX)
					{
						InternalType = FlipType.FlipXY;
					}
					else if (tf.Type == FlipType.FlipXY)
					{
						InternalType = FlipType.FlipX;
					}
				}
				else if (Type == FlipType.FlipXY)
				{
					if (tf.Type == FlipType.FlipX)
					{
						InternalType = FlipType.FlipY;
					}
					else if (tf.Type == FlipType.FlipY)
					{
						InternalType = FlipType.FlipX;
					}
				}
			}
		}

        #endregion

        #region Protected Methods

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// Notifications are suppressed while the Deserializing flag is set, so a partly read
			// state is never reported.
			if (!Deserializing)
			{
				PropertyChangedEventHandler handler = Events["PropertyChanged"] as PropertyChangedEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		/// <summary>
		/// Raises the PropertyChanging event.
		/// </summary>
		private void OnPropertyChanging(PropertyChangedEventArgs e)
		{
			if (!Deserializing)
			{
				PropertyChangedEventHandler handler = Events["PropertyChanging"] as PropertyChangedEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

        #endregion

        #region Private Methods

        /// <summary>
        /// Raises a completed property change.
        /// </summary>
        /// <param name="propertyName">The property that is changing.</param>
        private void RaisePropertyChangedEvent(string propertyName)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Raises a property change about to happen.
		/// </summary>
		/// <param name="propertyName">The property that is changing.</param>
		private void RaisePropertyChangingEvent(string propertyName)
		{
			OnPropertyChanging(new PropertyChangedEventArgs(propertyName));
		}

        #endregion

        #region IInlineSerializable

        /// <summary>
        /// Serializes the object using the given archive.
        /// </summary>
        [Description("Serializes the object using the given archive.")]
        public void Serialize(StructuredSerializationArchive archive)
        {
            // The field order must match Deserialize: version, type as Int32, then the origin
            // point.
            archive.WriteVersion(1, 0, 0, 0);
            archive.Write((int)type);

            DomSerializationHelper.WritePoint2D(archive, originPoint);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The deserializing flag for the object.
        /// </summary>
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

        #endregion

        #region Private Properties

        [Hookable(false)]
		[Recordable(false)]
		private EventBag Events
		{
			get 
			{ 
				if (events == null)
				{
					events = new EventBag();
				}
				return events;
			} 
		}

        [Recordable(true)]
		private Point2D InternalOriginPoint
		{
			get
			{
				return originPoint;
			}
			set
			{
				// Changing is raised before the field is written and Changed after it, so
				// listeners can see the old and the new value.
				RaisePropertyChangingEvent("InternalOriginPoint");
				originPoint = value;
				RaisePropertyChangedEvent("InternalOriginPoint");
			}
		}

        [Recordable(true)]
		private FlipType InternalType
		{
			get
			{
				return type;
			}
			set
			{
				RaisePropertyChangingEvent("InternalType");
				type = value;
				RaisePropertyChangedEvent("InternalType");
			}
		}

        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether the transformation is empty (identity transformation).
        /// </summary>
        [Hookable(false)]
		[Recordable(false)]
		public bool IsEmpty
		{
			get
			{
				// NoFlip is the identity, so FlipY merged with FlipY reports empty and can be
				// removed.
				return Type == FlipType.NoFlip;
			}
		}

        /// <summary>
        /// Gets the origin point for flip operation.
        /// </summary>
        [Hookable(false)]
		[Recordable(false)]
		public Point2D OriginPoint
		{
			get
			{
				return originPoint;
			}
		}

        /// <summary>
        /// Gets the flip type.
        /// </summary>
        [Hookable(false)]
		[Recordable(false)]
		public FlipType Type
		{
			get
			{
				return type;
			}
		}

		#endregion
	}
}
