using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace IxdaLio.DrariRix.Geometry2D
{
    /// <summary>
    /// TransformOperationQueue is a concrete queue of ITransformOperation interfaces which are applicable
    /// to transforming point and vector coordinates stored in Point2D structures.
    /// </summary>
    public sealed class TransformOperationQueue : Queue, IList, ICloneable, IDisposable, IInlineSerialization
	{
		#region Events and Delegates

		/// <summary>
		/// Occurs after the list changes or an item in the list changes.
		/// </summary>
		public event CollectionChangeEventHandler CollectionChanged;

		/// <summary>
		/// The <see cref="CollectionChanging"/> event, raised when any object property value is about to be changed.
		/// </summary>
		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event CollectionChangeEventHandler CollectionChanging;

        #endregion

        #region Attributes

        /// <summary>
        /// The deserializing flag for deserialization.
        /// </summary>
        [Description("The deserializing flag for deserialization.")]
        private bool deserializing;

	    /// <summary>
		/// Flag signifying that this object has been disposed.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Last operation that was enqueued through the <see cref="TransformOperationQueue.Enqueue(ITransformOperation)"/> method.
		/// </summary>
		private ITransformOperation lastQueuedOperation;
        /// <summary>
        /// Current "aggregated" transformation matir.
        /// </summary>
        private Matrix matrix;
        /// <summary>
        /// Undelying measurement unit type
        /// </summary>
        private MeasurementUnitType unitType;

		#endregion

		#region Construction and Destruction

		/// <summary>
		/// Initializes a new instance of TransformOperationQueue class.
		/// </summary>
		public TransformOperationQueue()
		{
			matrix = new Matrix();
			unitType = MeasurementUnitType.Millimeter;
		}

		/// <summary>
		/// Initializes a new instance of TransformOperationQueue class.
		/// </summary>
		public TransformOperationQueue(MeasurementUnitType defaultUnitType)
		{
			matrix = new Matrix();
			unitType = defaultUnitType;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		private TransformOperationQueue(StructuredDeserializationArchive archive)
		{
			// Unit type and contents are filled in by Deserialize. Only the matrix is created
			// here, so later calls have a target.
			matrix = new Matrix();
		}

		#endregion

		#region Public Methods

		#region IICollection

		/// <summary>
		/// Clears the TransformOperationQueue.
		/// </summary>
		public override void Clear()
		{
			if (Count != 0)
			{
				// A single Refresh pair covers the whole clear, instead of one Remove per
				// operation.
				RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, null);
				foreach (ITransformOperation operation in this)
				{
					// Handlers are removed before the items leave the queue, so later edits to an
					// operation no longer rebuild this matrix.
					UnhookTransformOperation(operation);
				}
				base.Clear();
				lastQueuedOperation = null;

				// The old native matrix is freed before it is replaced, and the fresh identity
				// matches the empty queue.
				if (matrix != null) matrix.Dispose();
				matrix = new Matrix();
				RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, null);
			}
		}

		/// <summary>
		/// Creates a deep copy of this transform operation queue.
		/// </summary>
		/// <returns>Clone of this transform operation queue.</returns>
		public override object Clone()
		{
			TransformOperationQueue transformOperationQueue = new TransformOperationQueue(unitType);

			foreach (ITransformOperation operation in this)
			{
				// Enqueue on the copy may merge neighbouring clones, so the clone's contents can
				// be shorter than the source.
				transformOperationQueue.Enqueue(operation.Clone() as ITransformOperation);
			}

			if (transformOperationQueue.matrix != null) transformOperationQueue.matrix.Dispose();
			// The source matrix replaces the one built by Enqueue, so the clone holds exactly the
			// current composite.
			transformOperationQueue.matrix = matrix.Clone();

			// The last item is recorded so later merges act on the clone's own tail operation.
			transformOperationQueue.lastQueuedOperation = transformOperationQueue.Count == 0 ? null : transformOperationQueue.ToArray()[transformOperationQueue.Count - 1];
			return transformOperationQueue;
		}

		/// <summary>
		/// Copies the TransformOperationQueue array to a one dimensional
		/// array of ITransformOperation objects starting at a specific index.
		/// </summary>
		/// <param name="array">TransformOperationQueue array to be copied.</param>
		/// <param name="index">Starting index.</param>
		public void CopyTo(ITransformOperation[] array, int index)
		{
			base.CopyTo(array, index);
		}

		/// <summary>
		/// Removes and returns the object at the beginning of the TransformOperationQueue.
		/// </summary>
		/// <returns>The dequeued ITransformOperation object.</returns>
		public override object Dequeue()
		{
			// Peek throws on an empty queue, so Dequeue on an empty queue fails before any event
			// is raised.
			ITransformOperation operation = Peek();
			UnhookTransformOperation(operation);
			RaiseCollectionChangingEvent(CollectionChangeAction.Remove, operation);
			base.Dequeue();
			// The matrix is rebuilt from the remaining items because removing the first factor
			// cannot be undone by appending.
			RebuildCompositeMatrix();
			if (Count == 0)
			{
				lastQueuedOperation = null;
			}

			RaiseCollectionChangedEvent(CollectionChangeAction.Remove, operation);
			return operation;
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
            unitType = (MeasurementUnitType)archive.ReadInt32();

            // The count is read before Clear, so the archive position stays in step with the
            // written layout.
            int count = archive.ReadInt32();
            
            Clear();

            for (int i = 0; i < count; i++)
            {
                // Enqueue may merge adjacent operations, so Count after the loop can be less than
                // the count read.
                Enqueue(archive.ReadObject() as ITransformOperation);
            }

            if (Count > 0)
            {
                lastQueuedOperation = ToArray()[Count - 1];

                RebuildCompositeMatrix();
            }
            else
            {
                lastQueuedOperation = null;

                if (matrix != null)
                {
                    matrix.Dispose();
                }

                matrix = new Matrix();
            }
        }

		/// <summary>
		/// Releases all resources used by this TransformOperationQueue.
		/// </summary>
		public void Dispose()
		{
			if (!disposed)
			{
				foreach (ITransformOperation operation in this)
				{
					UnhookTransformOperation(operation);
				}

				if (matrix != null)
				{
					matrix.Dispose();
					matrix = null;
				}
			}
			disposed = true;
		}

		/// <summary>
		/// Adds a ITransformOperation to the end of the TransformOperationQueue.
		/// </summary>
		/// <param name="operation">ITransformOperation object to be added to the end of the TransformOperationQueue.</param>
		public void Enqueue(ITransformOperation operation)
		{
			// A mergeable operation is folded into the tail and is not stored. Its own object is
			// never hooked, and the matrix is updated by the tail's change events.
			if (lastQueuedOperation != null && lastQueuedOperation.CanMerge(operation))
			{
				lastQueuedOperation.Merge(operation);
				// If the merge cancelled to the identity, the tail is dropped so the queue holds
				// no empty operations.
				FlushEmptyLastOperation();

				return;
			}

			RaiseCollectionChangingEvent(CollectionChangeAction.Add, operation);
			base.Enqueue(operation);
			lastQueuedOperation = operation;
			// Append order means each new operation is applied after all earlier ones, so the
			// matrix stays equal to the queue's operations in sequence.
			operation.Apply(matrix, unitType);
			RaiseCollectionChangedEvent(CollectionChangeAction.Add, operation);
			// The handler is attached only after the Changed event, so listeners of this event
			// never see a matrix rebuilt from the operation's own events.
			HookTransformOperation(operation);
		}

		/// <summary>
		/// Adds a ITransformOperation to the end of the TransformOperationQueue.
		/// </summary>
		/// <param name="obj">ITransformOperation object to be added to the end of the TransformOperationQueue.</param>
		public override void Enqueue(object obj)
		{
			Enqueue((ITransformOperation)obj);
		}

		/// <summary>
		/// Helper method for deleting duplicate last operation in the transform list.
		/// </summary>
		private void FlushEmptyLastOperation()
		{
			if (lastQueuedOperation != null && lastQueuedOperation.IsEmpty)
			{
				if (Count == 1)
				{
					// Dequeue handles unhooking, the matrix rebuild and resetting the tail for the
					// single-item case.
					Dequeue();
				}
				else
				{
					RaiseCollectionChangingEvent(CollectionChangeAction.Remove, lastQueuedOperation);
					ITransformOperation[] operations = ToArray();

					UnhookTransformOperation(lastQueuedOperation);
					// The queue is rebuilt without the last item, because the base Queue can only
					// remove from the front.
					base.Clear();
					for (int i = 0; i < operations.Length - 1; i++)
					{
						base.Enqueue(operations[i]);
					}
					RaiseCollectionChangedEvent(CollectionChangeAction.Remove, lastQueuedOperation);

					// There is no matrix rebuild here. The merge's changed event already rebuilt
					// the matrix with the empty operation acting as identity.
					lastQueuedOperation = operations.Length > 1 ? operations[operations.Length - 2] : null;
				}
			}
		}

		/// <summary>
		/// Gets the current composite matrix in the desired measurement unit type.
		/// </summary>
		/// <param name="unitType">Desired measurement unit type.</param>
		/// <returns>Composite matrix.</returns>
		public Matrix GetCompositeMatrix(MeasurementUnitType unitType)
		{
			// Translations are stored in unitType, so a different unit requires re-applying every
			// operation. The cached unit changes as a side effect.
			if (this.unitType != unitType)
			{
				this.unitType = unitType;
				RebuildCompositeMatrix();
            }

            // The matrix returned here is the one this object owns. It is replaced and disposed on
            // later rebuilds.
            return matrix;
        }

	    /// <summary>
	    /// Hook up to the specified operation.
	    /// </summary>
	    /// <param name="operation">Operation.</param>
	    private void HookTransformOperation(ITransformOperation operation)
		{
			operation.PropertyChanging += operation_PropertyChanging;
			operation.PropertyChanged += operation_PropertyChanged;
		}

		/// <summary>
		/// Applies inverted transformations contained in this queue onto the
		/// specified point.
		/// </summary>
		/// <param name="point">Point to be inverted.</param>
		/// <param name="isInvertible">Indicates whether the composite matrix is invertible.</param>
		/// <returns>Inverted point.</returns>
		public Point2D InvertPoint(Point2D point, out bool isInvertible)
		{
			Point2D[] points = new Point2D[] { point };
			InvertPoints(points, out isInvertible);
			return points[0];
		}

		/// <summary>
		/// Converts the specified Point2D array using the inverted composite transformation matrix.
		/// </summary>
		/// <param name="points">Undelying array.</param>
		/// <param name="isInvertible">Indicates whether the composite matrix is invertible.</param>
		public void InvertPoints(Point2D[] points, out bool isInvertible)
		{
			InvertPoints(points, 0, out isInvertible);
		}

		/// <summary>
		/// Converts the specified Point2D array using the inverted composite transformation matrix.
		/// </summary>
		/// <param name="points">Undelying array.</param>
		/// <param name="index">Starting index.</param>
		/// <param name="isInvertible">Indicates whether the composite matrix is invertible.</param>
		public void InvertPoints(Point2D[] points, int index, out bool isInvertible)
		{
			// After Dispose the matrix is null. The points are then left unchanged and reported as
			// invertible.
			if (matrix == null)
			{
				isInvertible = true;
				return;
			}

			isInvertible = matrix.IsInvertible;
			if (isInvertible)
			{
				// An index equal to the length gives an empty working array, which GDI+ transforms
				// as nothing.
				int length = points.GetLength(0);
				if (length < index)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				if (length != 0)
				{
					PointF[] array = new PointF[length - index];
					for (int i = index; i < length; i++)
					{
						array[i - index] = points[i].ToPointF(unitType);
					}

					// A copy is inverted so the stored composite remains the forward transform.
					using (Matrix matrix = this.matrix.Clone() as Matrix)
					{
						matrix.Invert();
						matrix.TransformPoints(array);
					}

					for (int j = index; j < length; j++)
					{
						Point2D point2D = points[j];
						// Results come back in the queue's unit and are converted back into each
						// coordinate's own unit, so the caller's units are kept.
						points[j] = new Point2D(
							new MeasurementUnit(MeasurementUnit.ConvertValue(array[j - index].X,
							unitType,point2D.X.UnitType), point2D.X.UnitType),
							new MeasurementUnit(MeasurementUnit.ConvertValue(array[j - index].Y,
							unitType,point2D.Y.UnitType), point2D.Y.UnitType));
					}
				}
			}
		}

		/// <summary>
		/// Inverts transformations contained in this queue onto the
		/// specified vector.
		/// </summary>
		/// <param name="point">Vector to be inverted.</param>
		/// <param name="isInvertible">Indicates whether the composite matrix is invertible.</param>
		/// <returns>Converted point.</returns>
		public Point2D InvertVector(Point2D point, out bool isInvertible)
		{
			Point2D[] points = new Point2D[] { point };
			InvertVectors(points, out isInvertible);
			return points[0];
		}

		/// <summary>
		/// Converts the specified array of vector Point2D using the inverted composite transformation matrix.
		/// </summary>
		/// <param name="points">Undelying array.</param>
		/// <param name="isInvertible">Indicates whether the composite matrix is invertible.</param>
		public void InvertVectors(Point2D[] points, out bool isInvertible)
		{
			InvertVectors(points, 0, out isInvertible);
		}

		/// <summary>
		/// Converts the specified array of vector Point2D using the inverted composite transformation matrix.
		/// </summary>
		/// <param name="points">Undelying array.</param>
		/// <param name="index">Starting index.</param>
		/// <param name="isInvertible">Indicates whether the composite matrix is invertible.</param>
		public void InvertVectors(Point2D[] points, int index, out bool isInvertible)
		{
			if (matrix == null)
			{
				isInvertible = true;
				return;
			}

			isInvertible = matrix.IsInvertible;
			if (isInvertible)
			{
				int length = points.GetLength(0);
				if (length < index)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				if (length != 0)
				{
					PointF[] array = new PointF[length - index];
					for (int i = index; i < length; i++)
					{
						array[i - index] = points[i].ToPointF(unitType);
					}

					// TransformVectors ignores the translation part, so inverting a vector undoes
					// only scale, rotation and flip.
					using (Matrix matrix = this.matrix.Clone() as Matrix)
					{
						matrix.Invert();
						matrix.TransformVectors(array);
					}
					for (int j = index; j < length; j++)
					{
						Point2D point2D = points[j];
						points[j] = new Point2D(
							new MeasurementUnit(MeasurementUnit.ConvertValue(array[j - index].X,
							unitType,point2D.X.UnitType), point2D.X.UnitType),
							new MeasurementUnit(MeasurementUnit.ConvertValue(array[j - index].Y,
							unitType,point2D.Y.UnitType), point2D.Y.UnitType));
					}
				}
			}
		}

        /// <summary>
        /// Raises a completed property change.
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void operation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change inside a hooked operation can alter its factor anywhere in the chain, so
            // the whole matrix is rebuilt.
            RebuildCompositeMatrix();
            RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, sender as ITransformOperation);
        }

        /// <summary>
        /// Raises a property change about to happen.
        /// </summary>
        /// <param name="sender">The event sender object.</param>
        /// <param name="e">Event arguments.</param>
        private void operation_PropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, sender as ITransformOperation);
        }

        /// <summary>
        /// Returns the first ITransformOperation object in the TransformOperationQueue without removing it.
        /// </summary>
        /// <returns>First ITransformOperation object in the TransformOperationQueue.</returns>
        public ITransformOperation Peek()
		{
			return (ITransformOperation)base.Peek();
		}

		/// <summary>
		/// Raises collection changed event.
		/// </summary>
		/// <param name="action">Collection change action.</param>
		/// <param name="operation">Transform operation that triggered the event.</param>
		private void RaiseCollectionChangedEvent(CollectionChangeAction action, ITransformOperation operation)
		{
			// Events are suppressed while deserializing, the same as in the operations.
			if (!Deserializing && CollectionChanged != null)
			{
				CollectionChangeEventArgs ccre = new CollectionChangeEventArgs(action, operation);
				CollectionChanged(this, ccre);
			}
		}

		/// <summary>
		/// Raises collection changing event.
		/// </summary>
		/// <param name="action">Collection change action.</param>
		/// <param name="operation">Transform operation that triggered the event.</param>
		private void RaiseCollectionChangingEvent(CollectionChangeAction action, ITransformOperation operation)
		{
			if (!Deserializing && CollectionChanging != null)
			{
				CollectionChangeEventArgs ccre = new CollectionChangeEventArgs(action, operation);
				CollectionChanging(this, ccre);
			}
		}

		/// <summary>
		/// Rebuilds the composite matrix from the ground up.
		/// </summary>
		private void RebuildCompositeMatrix()
		{
			// Every rebuild frees the native handle of the old matrix, so a reference taken
			// earlier from CurrentCompositeMatrix is no longer usable.
			if (matrix != null) matrix.Dispose();
			matrix = new Matrix();

			foreach (ITransformOperation item in this)
			{
				item.Apply(matrix, unitType);
			}
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			archive.WriteVersion(1, 0, 0, 0);

            archive.Write((int)unitType);

            // The count written is the stored count after merges, so Deserialize reads exactly
            // this many objects.
            archive.Write(Count);

            foreach (ITransformOperation item in this)
            {
                archive.WriteObject(item);
            }
        }

		#endregion

		#region IList

		/// <summary>
		/// Adds a ITransformOperation to the end of the TransformOperationQueue.
		/// </summary>
		/// <param name="value">ITransformOperation object to be added to the end of the TransformOperationQueue.</param>
		/// <returns>TransformOperationQueue index of the added object.</returns>
		int IList.Add(object value)
		{
			Enqueue(value);
			// When the value merges into the tail, Count does not grow, and the index returned is
			// that of the tail.
			return Count - 1;
		}

		/// <summary>
		/// Gets the TransformOperationQueue index of a specific
		/// object in the TransformOperationQueue.
		/// </summary>
		/// <param name="value">Object for which to retrieve index.</param>
		/// <returns>TransformOperationQueue index of the specified object, if found; -1 otherwise.</returns>
		int IList.IndexOf(object value)
		{
			int index = 0;
			foreach (object obj in this)
			{
				// Reference equality is used, so an equal but distinct operation is not found.
				if (obj == value)
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// Inserts a ITransformOperation object to the TransformOperationQueue.
		/// </summary>
		/// <param name="index">TransformOperationQueue index for the new ITransformOperation object.</param>
		/// <param name="value">New ITransformOperation object.</param>
		void IList.Insert(int index, object value)
		{
			if (index < 0 || index > Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			if (value == null || !(value is ITransformOperation))
			{
				throw new ArgumentException("This queue can accept only ITransformOperation objects", "value");
			}

			if (index == Count)
			{
				// Appending goes through Enqueue, so it can merge into the tail like any other
				// add.
				Enqueue(value);
			}
			else
			{
				RaiseCollectionChangingEvent(CollectionChangeAction.Add, value as ITransformOperation);
				ITransformOperation[] array = new ITransformOperation[Count];
				CopyTo(array, 0);
				base.Clear();

				for (int i = 0; i < array.Length; i++)
				{
					// Insertion in the middle never merges and does not change
					// lastQueuedOperation.
					if (i == index)
					{
						base.Enqueue(value);
					}
					base.Enqueue(array[i]);
				}

				RebuildCompositeMatrix();
				RaiseCollectionChangedEvent(CollectionChangeAction.Add, value as ITransformOperation);
				HookTransformOperation(value as ITransformOperation);
			}
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the TransformOperationQueue.
		/// </summary>
		/// <param name="value">ITransformOperation object to remove the TransformOperationQueue.</param>
		void IList.Remove(object value)
		{
			int index = (this as IList).IndexOf(value);
			if (index == -1)
			{
				throw new ArgumentException("object not found in collection", "value");
			}
			(this as IList).RemoveAt(index);
		}

		/// <summary>
		/// Removes the ITransformOperation object at a specified index in the TransformOperationQueue.
		/// </summary>
		/// <param name="index">Index of a ITransformOperation object to be removed.</param>
		void IList.RemoveAt(int index)
		{
			if (index < 0 || index >= Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			if (index == 0)
			{
				Dequeue();
			}
			else
			{
				// The indexer walks the queue, so removing at an index costs O(n) before the
				// rebuild.
				ITransformOperation operation = (this as IList)[index] as ITransformOperation;
				UnhookTransformOperation(operation);
				RaiseCollectionChangingEvent(CollectionChangeAction.Remove, operation);
				ITransformOperation[] operations = new ITransformOperation[Count];
				CopyTo(operations, 0);
				base.Clear();
				for (int i = 0; i < operations.Length; i++)
				{
					if (i != index)
					{
						base.Enqueue(operations[i]);
					}
				}

				// The tail is re-pointed so the next Enqueue merges against the real last item.
				if (operation == lastQueuedOperation)
				{
					if (Count == 0)
					{
						lastQueuedOperation = null;
					}
					else
					{
						lastQueuedOperation = (this as IList)[Count - 1] as ITransformOperation;
					}
				}

				RebuildCompositeMatrix();
				RaiseCollectionChangedEvent(CollectionChangeAction.Remove, operation);
			}
		}

		/// <summary>
		/// Copies elements of the TransformOperationQueue to a new array.
		/// </summary>
		/// <returns>ITransformOperation array containing copies of the TransformOperationQueue elements.</returns>
		public ITransformOperation[] ToArray()
		{
			ITransformOperation[] result = new ITransformOperation[Count];
			// The base ToArray returns object[], so it is copied into a typed array of the same
			// order, oldest first.
			base.ToArray().CopyTo(result, 0);
			return result;
		}

		/// <summary>
		/// Applies transformations contained in this queue onto the
		/// specified point.
		/// </summary>
		/// <param name="point">Point to be transformed.</param>
		/// <returns>Converted point.</returns>
		public Point2D TransformPoint(Point2D point)
		{
			Point2D[] points = new Point2D[] { point };
			TransformPoints(points);
			return points[0];
		}

		/// <summary>
		/// Converts the specified Point2D array using the composite transformation matrix.
		/// </summary>
		/// <param name="points">Undelying array.</param>
		public void TransformPoints(Point2D[] points)
		{
			TransformPoints(points, 0);
		}

		/// <summary>
		/// Converts the specified Point2D array using the composite transformation matrix.
		/// </summary>
		/// <param name="points">Undelying array.</param>
		/// <param name="index">Starting  index.</param>
		public void TransformPoints(Point2D[] points, int index)
		{
			int length = points.GetLength(0);
			if (length < index)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			if (length != 0)
			{
				PointF[] array = new PointF[length - index];
				for (int i = index; i < length; i++)
				{
					array[i - index] = points[i].ToPointF(unitType);
				}
				// The forward transform uses the live matrix; after Dispose it is null and this
				// call throws.
				matrix.TransformPoints(array);
				for (int j = index; j < length; j++)
				{
					Point2D point2D = points[j];
					points[j] = new Point2D(
						new MeasurementUnit(MeasurementUnit.ConvertValue(array[j - index].X,
						unitType,point2D.X.UnitType), point2D.X.UnitType),
						new MeasurementUnit(MeasurementUnit.ConvertValue(array[j - index].Y,
						unitType,point2D.Y.UnitType), point2D.Y.UnitType));
				}
			}
		}

		/// <summary>
		/// Applies transformations contained in this queue onto the
		/// specified vector.
		/// </summary>
		/// <param name="point">Vector to be transformed.</param>
		/// <returns>Converted point.</returns>
		public Point2D TransformVector(Point2D point)
		{
			Point2D[] points = new Point2D[] { point };
			TransformVectors(points);
			return points[0];
		}

		/// <summary>
		/// Converts the specified array of vector Point2D using the composite transformation matrix.
		/// </summary>
		/// <param name="points">Undelying array.</param>
		public void TransformVectors(Point2D[] points)
		{
			TransformVectors(points, 0);
		}

		/// <summary>
		/// Converts the specified array of vector Point2D using the composite transformation matrix.
		/// </summary>
		/// <param name="points">Undelying array.</param>
		/// <param name="index">Starting index.</param>
		public void TransformVectors(Point2D[] points, int index)
		{
			int length = points.GetLength(0);
			if (length < index)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			if (length != 0)
			{
				PointF[] array = new PointF[length - index];
				for (int i = index; i < length; i++)
				{
					array[i - index] = points[i].ToPointF(unitType); 
				}
				// Vectors are transformed without the translation, so a flip about an origin acts
				// on them like a flip about (0,0).
				matrix.TransformVectors(array);
				for (int j = index; j < length; j++)
				{
					Point2D point2D = points[j];
					points[j] = new Point2D(
						new MeasurementUnit(MeasurementUnit.ConvertValue(array[j - index].X,
						unitType,point2D.X.UnitType), point2D.X.UnitType),
						new MeasurementUnit(MeasurementUnit.ConvertValue(array[j - index].Y,
						unitType,point2D.Y.UnitType), point2D.Y.UnitType));
				}
			}
		}

		/// <summary>
		/// Unhook the specified operation.
		/// </summary>
		/// <param name="operation">Operation.</param>
		private void UnhookTransformOperation(ITransformOperation operation)
		{
			operation.PropertyChanging -= operation_PropertyChanging;
			operation.PropertyChanged -= operation_PropertyChanged;
		}

		#endregion

		#endregion

		#region Properties

		/// <summary>
		/// Gets composite transformation matrix.
		/// </summary>
		[Browsable(false)]
		[Hookable(false)]
		public Matrix CurrentCompositeMatrix
		{
			get
			{
				return matrix;
			}
		}

		/// <summary>
		/// Gets the current translations measurement unit type.
		/// </summary>
		[Browsable(false)]
		public MeasurementUnitType CurrentTranslationMeasurementUnitType
		{
			get
			{
				return unitType;
			}
			set
			{
				// Setting the same unit skips the rebuild. A different unit re-applies every
				// operation with translations in that unit.
				if (unitType != value)
				{
					unitType = value;
					RebuildCompositeMatrix();
				}
			}
		}

		/// <summary>
		/// The deserializing flag for the object.
		/// </summary>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
			get
			{
				return this.deserializing;
			}
			set
			{
				this.deserializing = value;
			}
		}

		#region IList

		/// <summary>
		/// Gets a value indicating whether TransformOperationQueue has a fixed size.
		/// </summary>
		bool IList.IsFixedSize
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the TransformOperationQueue is read-only.
		/// </summary>
		bool IList.IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the ITransformOperation at a specific index in the
		/// TransformOperationQueue.
		/// </summary>
		object IList.this[int index]
		{
			get
			{
				if (index < 0 || index >= Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				int i = 0;
				foreach (object obj in this)
				{
					if (i == index)
					{
						return obj;
					}
					i++;
				}
				throw new ArgumentOutOfRangeException("index");
			}
			set
			{
				if (index < 0 || index > Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				if (value == null || !(value is ITransformOperation))
				{
					throw new ArgumentException("This queue can accept only ITransformOperation objects", "value");
				}
				if (index == Count)
				{
					Enqueue(value);
				}
				else
				{
					// The value replaces the old item at the same position, so the old item's
					// handlers are detached and the new item is hooked here.
					ITransformOperation operation = (this as IList)[index] as ITransformOperation;
					if (operation != value)
					{
						UnhookTransformOperation(operation);
						RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, operation);
						ITransformOperation[] operations = new ITransformOperation[Count];
						CopyTo(operations, 0);
						base.Clear();
						foreach (ITransformOperation op in operations)
						{
							if (op == operation)
							{
								base.Enqueue(value);
							}
							else
							{
								base.Enqueue(op);
							}
						}

						if (operation == lastQueuedOperation)
						{
							lastQueuedOperation = value as ITransformOperation;
						}

						RebuildCompositeMatrix();
						RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, value as ITransformOperation);
						HookTransformOperation(value as ITransformOperation);
					}
				}
			}
		}

		#endregion

        #endregion
    }
}
