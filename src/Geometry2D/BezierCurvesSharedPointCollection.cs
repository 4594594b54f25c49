namespace IxdaLio.DrariRix.Geometry2D
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms.Design;
	using IxdaLio.DrariRix.Measurement;
	using IxdaLio.DrariRix.Design;

	/// <summary>
	/// Represents an indexed collection of bezier curve path point objects.
	/// </summary>
	[Editor(typeof(ExtendedCollectionEditor), typeof(UITypeEditor))]
	public sealed class BezierCurvesSharedPointCollection: ExtendedCollectionBase, IList, ICollection, IEnumerable
	{
        /// <summary>
        /// The curve set whose ControlPoints are realigned when a shared point changes.
        /// </summary>
        private BezierCurves owner;
        /// <summary>
        /// Set through SetOwnerElement and returned as BaseObjectOwner, which is used to find the
        /// Document whose action recording is paused during realignment.
        /// </summary>
        private Element ownerElement;

        private BezierCurvesSharedPointCollection()
            : base(true)
        {
            this.owner = null;
        }

        /// <summary>
        /// Initialises a new instance of the BezierCurvesSharedPointCollection type.
        /// </summary>
        /// <param name="owner">The parent of the bezier curve path point collection.</param>
        public BezierCurvesSharedPointCollection(BezierCurves owner)
            : base(true)
        {
            if (owner == (BezierCurves)null)
            {
                throw new ArgumentNullException("owner");
            }
            this.owner = owner;
        }

		#region ICollection Members

		/// <summary>
		/// Adds a point to the current collection.
		/// </summary>
		/// <param name="point">The point to add.</param>
		/// <returns>The index of the newly added point or -1 if the point could not be added.</returns>
        internal int Add(BezierCurvesSharedPoint point)
		{
			return this.List.Add(point);
		}

		/// <summary>
		/// Removes all objects in the current collection.
		/// </summary>
        internal void Clear()
		{
			this.List.Clear();
		}

		/// <summary>
		/// Creates a copy of the current collection.
		/// </summary>
		/// <param name="cloneOwner">The ownero of the cloned collection.</param>
		/// <returns>A copy of the current collection.</returns>
		public BezierCurvesSharedPointCollection Clone(BezierCurves cloneOwner)
		{
			// Each point is cloned, so the copy shares no objects, carries no subscribers, and
			// belongs to cloneOwner.
			BezierCurvesSharedPointCollection clone = new BezierCurvesSharedPointCollection(cloneOwner);
			foreach (BezierCurvesSharedPoint point in this.List)
			{
				BezierCurvesSharedPoint cloneObject = (BezierCurvesSharedPoint)point.Clone();
				clone.List.Add(cloneObject);
			}
			return clone;
		}

		/// <summary>
		/// Checks for the existence of an object in the current collection.
		/// </summary>
		/// <param name="point">The point to find.</param>
		/// <returns>True if the boject was found; otherwise returns false.</returns>
		public bool Contains(BezierCurvesSharedPoint point)
		{
			return this.List.Contains(point);
		}

		/// <summary>
		/// Copies the current collection into an array.
		/// </summary>
		/// <param name="array">The array to copy the collection items to.</param>
		/// <param name="index">The starting index for the collection items.</param>
		public void CopyTo(BezierCurvesSharedPoint[] array, int index)
		{
			this.List.CopyTo(array, index);
		}

		/// <summary>
		/// Disposes of all resources used by the current instance of the type.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if (!this.Disposed)
				{
                    // Both links are dropped; base.Dispose runs from finally on every call.
                    this.owner = (BezierCurves)null;
                    this.ownerElement = (Element)null;
				}
			}
			finally
			{
				base.Dispose();
			}
		}

		/// <summary>
		/// Gets the measurement unit type of this object.
		/// </summary>
		/// <returns>The unit. If no unit type is specifically set then the current, default, unit type is returned.</returns>
		public MeasurementUnitType GetUnitType()
		{
			bool mixed;
			return this.GetUnitType(out mixed);
		}

		/// <summary>
		/// Gets the measurement unit type of this object.
		/// </summary>
		/// <param name="mixed">Indicates if there is a mix of two or more unit types.</param>
		/// <returns>The unit. If no unit type is specifically set then the current, default, unit type is returned.</returns>
		public MeasurementUnitType GetUnitType(out bool mixed)
		{
			// Same rule as the control point collection: Millimeter when empty, otherwise the
			// first item's unit, with mixed true on the first disagreement.
			MeasurementUnitType unit = MeasurementUnitType.Millimeter;
			for (int i = 0; i < this.List.Count; i++)
			{
				MeasurementUnitType current = ((BezierCurvesSharedPoint)this.List[i]).GetUnitType(out mixed);
				if (mixed || ((i > 0) && (unit != current)))
				{
					mixed = true;
					return unit;
				}
				if (i == 0)
				{
					unit = current;
				}
			}
			mixed = false;
			return unit;
		}

		/// <summary>
		/// Gets the index in the current collection of the specified object (if present).
		/// </summary>
		/// <param name="point">The point to seek.</param>
		/// <returns>The index of the object; otherwise -1 if the object is not present.</returns>
		public int IndexOf(BezierCurvesSharedPoint point)
		{
			return this.List.IndexOf(point);
		}

		/// <summary>
		/// InitializeItem is called when list is cleared.
		/// </summary>
		/// <param name="item">Item that is being initialized.</param>
		protected override void InitializeItem(object item)
		{
			base.InitializeItem(item);
			if (item is BezierCurvesSharedPoint)
			{
				BezierCurvesSharedPoint point = item as BezierCurvesSharedPoint;
				// Re-applies this point's type to the following curve's ControlPoint1.
				this.UpdateBezierCurvesControlPoints(point);
			}
		}

		/// <summary>
		/// Adds an object to the current collection at the specified index.
		/// </summary>
		/// <param name="index">The index to insert the point.</param>
		/// <param name="point">The point to add.</param>
        internal void Insert(int index, BezierCurvesSharedPoint point)
		{
			this.List.Insert(index, point);
		}

		/// <summary>
		/// Offsets all shared points in the current collection.
		/// </summary>
		/// <param name="point">The amount to offset the shared points.</param>
		public void Offset(Point2D point)
		{
			// A zero offset or an empty collection does nothing. There is no suppression flag
			// here, so each Location write can realign the following handle through
			// OnItemPropertyChanged while the loop runs.
			if (! (point.IsEmpty || (Count == 0)))
			{
				// Released in finally, so the delay always ends.
				DelayCollectionChangedEvent(true, true);
				try
				{
					for (int i = 0; i < Count; i++)
					{
						BezierCurvesSharedPoint sharedPoint = this[i];
						Point2D location = sharedPoint.Location;
						location.Offset(point);
						sharedPoint.Location = location;
					}
				}
				finally
				{
					DelayCollectionChangedEvent(false, true);
				}
			}
		}

		/// <summary>
		/// Called when a property has been changed.
		/// </summary>
		/// <param name="sender">The object raising the event.</param>
		/// <param name="e">An argument containing the name of the property.</param>
		protected override void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any property change, Location or Type, triggers realignment. Skipped while
			// deserializing and for points not in this list.
			if ((!Deserializing) && this.List.Contains(sender))
			{
				BezierCurvesSharedPoint point = (BezierCurvesSharedPoint)sender;
				this.UpdateBezierCurvesControlPoints(point);
			}

			// The base runs for every sender.
			base.OnItemPropertyChanged(sender, e);
		}

		/// <summary>
		/// Checks the validty of value being put into the collection.
		/// </summary>
		/// <param name="value">The value to check.</param>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			if (!(value is BezierCurvesSharedPoint))
			{
				throw new Exception("This collection only handles items of BezierCurvesSharedPoint type");
			}
		}

		/// <summary>
		/// Removes the item from the list at the specified index.
		/// </summary>
		/// <param name="index">The index of the item to remove from the collection.</param>
        internal void RemoveAt(int index)
		{
			this.List.RemoveAt(index);
		}

		/// <summary>
		/// Scales all shared points in the current collection.
		/// </summary>
		/// <param name="scaleX">The x scale.</param>
		/// <param name="scaleY">The y scale.</param>
		public void Scale(float scaleX, float scaleY)
		{
			this.Scale(scaleX, scaleY, Point2D.Empty);
		}

		/// <summary>
		/// Scales all shared points in the current collection.
		/// </summary>
		/// <param name="scaleX">The x scale.</param>
		/// <param name="scaleY">The y scale.</param>
		/// <param name="origin">The origin point of the scaling.</param>
		public void Scale(float scaleX, float scaleY, Point2D origin)
		{
			if (this.Count != 0)
			{
				if ((scaleX != 1.0f) || (scaleY != 1.0f))
				{
					// The queue takes this collection's unit and is disposed after use.
					using(TransformOperationQueue transforms = new TransformOperationQueue(this.GetUnitType()))
					{
						TransformScale scale = new TransformScale(scaleX, scaleY, origin);
						transforms.Enqueue(scale);
						Transform(transforms);
					}
				}
			}
		}

		/// <summary>
		/// Sets the parent element to the specified value.
		/// </summary>
		/// <param name="element">The element.</param>
		internal void SetOwnerElement(Element element)
		{
			this.ownerElement = element;
		}

		/// <summary>
		/// Sets the unit type of this object
		/// </summary>
		/// <param name="unitType">The unit to set.</param>
		/// <exception cref="UnsupportedMeasurementUnitException">The exception that is thrown when the unit type is not supported.</exception>
		public void SetUnitType(MeasurementUnitType unitType)
		{
			DelayCollectionChangedEvent(true, false);
			try
			{
				for (int i = 0; i < List.Count; i++)
				{
					((BezierCurvesSharedPoint)this.List[i]).SetUnitType(unitType);
				}
			}
			finally
			{
				DelayCollectionChangedEvent(false, false);
			}
		}

		/// <summary>
		/// Performs transforms on all shared points in the current collection.
		/// </summary>
		/// <param name="transforms">The transform operations to perform.</param>
		public void Transform(TransformOperationQueue transforms)
		{
			if (transforms == null)
			{
				throw new ArgumentNullException("transforms");
			}
			
			if (transforms.Count != 0)
			{
				DelayCollectionChangedEvent(true, true);
				try
				{
					for (int i = 0; i < Count; i++)
					{
						BezierCurvesSharedPoint sharedPoint = this[i];
						Point2D location = sharedPoint.Location;
						location = transforms.TransformPoint(location);
						sharedPoint.Location = location;
					}
				}
				finally
				{
					DelayCollectionChangedEvent(false, true);
				}
			}
		}

		/// <summary>
		/// Only the following curve's ControlPoint1 is ever rewritten; the preceding curve's
		/// ControlPoint2 is the fixed reference. Only interior shared points qualify, and i must
		/// index a control point entry.
		/// </summary>
		private void UpdateBezierCurvesControlPoints(BezierCurvesSharedPoint point)
		{
			if ((this.owner.ControlPoints != null) && (this.owner.SharedPoints != null))
			{
				int i = this.IndexOf(point);
				if ((i != 0) && (i != (Count - 1)) && (i <= (this.owner.ControlPoints.Count - 1)))
				{
					// With no owner element there is no Document, and recording is left as it is.
					Document document = this.BaseObjectOwner != null ? this.BaseObjectOwner.Root as Document : null;
					bool wasRecording = (document != null) && document.RecordingActions;
					if (document != null)
					{
						// Recording is paused so the derived handle move is not recorded as an
						// action of its own. The finally block sets RecordingActions back to
						// whatever it was before.
						document.RecordingActions = false;
					}
					try
					{
						// p2 is the handle before the shared point and p1 the handle after it.
						Point2D p2 = this.owner.ControlPoints[i - 1].ControlPoint2;
						Point2D p1 = this.owner.ControlPoints[i].ControlPoint1;
						switch (point.Type)
						{
							case BezierCurvesSharedPointType.Symmetric:
								// p1 is rewritten only if p2, the shared point and p1 are not
								// already collinear with equal arms. Example: p2 (2,1) and
								// location (5,5) give p1 (8,9).
								if (!((new Line(p2, p1).Contains(point.Location)) &&
									(new Line(p2, point.Location).Length == new Line(point.Location, p1).Length)))
								{
									this.owner.ControlPoints[i].ControlPoint1 =
										BezierCurvesSharedPoint.CalculateSymmetricLocation(p2, point.Location);
								}
								break;
							case BezierCurvesSharedPointType.Asymmetric:
								// p1 keeps its distance from the shared point and is turned to lie
								// opposite p2.
								if (!new Line(p2, p1).Contains(point.Location))
								{
									this.owner.ControlPoints[i].ControlPoint1 =
										BezierCurvesSharedPoint.CalculateAsymmetricLocation(this.owner.ControlPoints[i].ControlPoint1, p2, point.Location);
								}
								break;
							// Cubic handles move independently.
							case BezierCurvesSharedPointType.Cubic:
								//Do nothing
								break;
							default:
								throw new NotSupportedException(
									string.Format("Support for BezierCurvesSharedPointType.{0} is not implemented", point.Type));
						}
					}
					finally
					{
						if (document != null)
						{
							document.RecordingActions = wasRecording;
						}
					}
				}
			}
		}

		#endregion

		#region IList Members

		/// <summary>
		/// Gets a value indicating if the current collection is read-only.
		/// </summary>
		bool IList.IsReadOnly
		{
			// Through IList the collection reports read-only; the internal Add, Insert and
			// RemoveAt still change it.
			get { return true; }
		}

		/// <summary>
		/// Gets the parent BaseObject of this BezierCurvesSharedPoint.
		/// </summary>
		protected override BaseObject BaseObjectOwner
		{
			get
			{
				if (this.ownerElement == null)
					return null;

				return this.ownerElement;
			}
		}

		/// <summary>
		/// Gets or sets the object at the specified index in the current collection.
		/// </summary>
		public BezierCurvesSharedPoint this[int index]
		{
			get { return (BezierCurvesSharedPoint)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Gets the owner of this collection.
		/// </summary>
		[Hookable(false)]
		[Browsable(false)]
        [Recordable(false)]
		public BezierCurves Owner
		{
			get { return this.owner; }
		}

		#endregion
	}

}
