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
	/// Represents an indexed collection of bezier curve control point objects.
	/// </summary>
	[Editor(typeof(ExtendedCollectionEditor), typeof(UITypeEditor))]
	public sealed class BezierCurvesControlPointsCollection: ExtendedCollectionBase, IList, ICollection, IEnumerable
	{
        /// <summary>
        /// Invariant: entry i is the curve between owner.SharedPoints[i] and [i+1], with
        /// ControlPoint1 next to shared point i and ControlPoint2 next to shared point i+1. Only
        /// interior shared points have a handle on each side.
        /// </summary>
        private BezierCurves owner;
        /// <summary>
        /// True while Offset or Transform moves every point with one operation.
        /// OnItemPropertyChanged then skips mirroring, because mid-loop the neighbours are only
        /// partly moved, and they all get the same operation anyway.
        /// </summary>
        private bool transformingAllPoints;

        private BezierCurvesControlPointsCollection()
            : base(true)
        {
            this.owner = null;
        }

        /// <summary>
        /// Initialises a new instance of the BezierCurvesControlPointsCollection type.
        /// </summary>
        /// <param name="owner">The parent of the bezier curve control point collection.</param>
        public BezierCurvesControlPointsCollection(BezierCurves owner)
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
		/// <param name="controlPoints">The control point to add.</param>
		/// <returns>The index of the newly added point or -1 if the point could not be added.</returns>
        internal int Add(BezierCurvesControlPoints controlPoints)
		{
			return this.List.Add(controlPoints);
		}

		/// <summary>
		/// Removes all objects in the current collection.
		/// </summary>
        internal void Clear()
		{
			List.Clear();
		}

		/// <summary>
		/// Creates a copy of the current collection.
		/// </summary>
		/// <param name="cloneOwner">The ownero of the cloned collection.</param>
		/// <returns>A copy of the current collection.</returns>
		public BezierCurvesControlPointsCollection Clone(BezierCurves cloneOwner)
		{
			// Each item is cloned, so the copy shares no point objects with this collection,
			// carries no event subscribers, and belongs to cloneOwner.
			BezierCurvesControlPointsCollection clone = new BezierCurvesControlPointsCollection(cloneOwner);
			foreach (BezierCurvesControlPoints controlPoints in this.List)
			{
				BezierCurvesControlPoints cloneObject = (BezierCurvesControlPoints)controlPoints.Clone();
				clone.List.Add(cloneObject);
			}
			return clone;
		}

		/// <summary>
		/// Checks for the existence of an object in the current collection.
		/// </summary>
		/// <param name="controlPoints">The control points to find.</param>
		/// <returns>True if the boject was found; otherwise returns false.</returns>
		public bool Contains(BezierCurvesControlPoints controlPoints)
		{
			return this.List.Contains(controlPoints);
		}

		/// <summary>
		/// Copies the current collection into an array.
		/// </summary>
		/// <param name="array">The array to copy the collection items to.</param>
		/// <param name="index">The starting index for the collection items.</param>
		public void CopyTo(BezierCurvesControlPoints[] array, int index)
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
					// Only the owner link is dropped here; base.Dispose runs from finally on every
					// call.
					this.owner = (BezierCurves)null;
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
			// An empty collection gives Millimeter with mixed false. The first item fixes the
			// unit. A later item in another unit, or any item that is itself mixed, stops the scan
			// with mixed true and the first item's unit, so mm, mm, inch gives mm and mixed. If
			// the first item is itself mixed, Millimeter is returned, because no unit has been
			// taken yet.
			MeasurementUnitType unit = MeasurementUnitType.Millimeter;
			for (int i = 0; i < this.List.Count; i++)
			{
				MeasurementUnitType current = ((BezierCurvesControlPoints)this.List[i]).GetUnitType(out mixed);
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
			// Reached only when every item agreed; this overwrites the out value left by the last
			// item.
			mixed = false;
			return unit;
		}

		/// <summary>
		/// Gets the index in the current collection of the specified object (if present).
		/// </summary>
		/// <param name="controlPoints">The point to seek.</param>
		/// <returns>The index of the object; otherwise -1 if the object is not present.</returns>
		public int IndexOf(BezierCurvesControlPoints controlPoints)
		{
			return this.List.IndexOf(controlPoints);
		}

		/// <summary>
		/// InitializeItem is called when list is cleared.
		/// </summary>
		/// <param name="item">Item that is being initialized.</param>
		protected override void InitializeItem(object item)
		{
			base.InitializeItem(item);
			if (item is BezierCurvesControlPoints)
			{
				BezierCurvesControlPoints controlPoint = item as BezierCurvesControlPoints;
				// Re-applies mirroring around this item. At shared point index its ControlPoint1
				// is the source, and at shared point index+1 its ControlPoint2 is the source.
				int index = this.IndexOf(controlPoint);
				if (this.owner.SharedPoints != null)
				{
					if (this.owner.SharedPoints.Count > index)
					{
						BezierCurvesSharedPoint sharedPoint = this.owner.SharedPoints[index];
						this.UpdateLocationOfDependantControlPoint(sharedPoint, true);
					}
					// Needs both a shared point and a curve after this one; the last curve's
					// ControlPoint2 has no partner.
					if ((this.owner.SharedPoints.Count > (index + 1)) && (this.Count > (index + 1)))
					{
						BezierCurvesSharedPoint sharedPoint = this.owner.SharedPoints[index + 1];
						this.UpdateLocationOfDependantControlPoint(sharedPoint, false);
					}
				}
			}
		}

		/// <summary>
		/// Adds an item to the current collection at the specified index.
		/// </summary>
		/// <param name="index">The index to insert the control point.</param>
		/// <param name="controlPoints">The control point to add.</param>
        internal void Insert(int index, BezierCurvesControlPoints controlPoints)
		{
			this.List.Insert(index, controlPoints);
		}

		/// <summary>
		/// Offsets all control points in the current collection.
		/// </summary>
		/// <param name="point">The amount to offset the control points.</param>
		public void Offset(Point2D point)
		{
			// A zero offset or an empty collection does nothing and raises no events.
			if (! (point.IsEmpty || (Count == 0)))
			{
				// Released in finally, so the delay is lifted even if a setter or a listener
				// throws.
				DelayCollectionChangedEvent(true, true);
				this.transformingAllPoints = true;
				try
				{
					for (int i = 0; i < Count; i++)
					{
						BezierCurvesControlPoints controlPoint = this[i];

						// Each point is read, offset and written back through its setter, so
						// PropertyChanging and PropertyChanged fire per point.
						Point2D controlPoint1Location = controlPoint.ControlPoint1;
						controlPoint1Location.Offset(point);
						controlPoint.ControlPoint1 = controlPoint1Location;
						
						Point2D controlPoint2Location = controlPoint.ControlPoint2;
						controlPoint2Location.Offset(point);
						controlPoint.ControlPoint2 = controlPoint2Location;
					}
				}
				finally
				{
					this.transformingAllPoints = false;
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
			// Skipped while deserializing, so loaded handles keep their stored positions. Senders
			// not in this list are also ignored.
			if ((!Deserializing) && this.List.Contains(sender))
			{
				BezierCurvesControlPoints controlPoint = (BezierCurvesControlPoints)sender;
				if (!this.transformingAllPoints)
				{
					int index = this.IndexOf(controlPoint);

					// Case-insensitive match. A moved ControlPoint1 drives the preceding curve's
					// ControlPoint2 across shared point index. A moved ControlPoint2 drives the
					// next curve's ControlPoint1 across shared point index+1.
					if (string.Compare(e.PropertyName, "ControlPoint1", true) == 0)
					{
						BezierCurvesSharedPoint sharedPoint = this.owner.SharedPoints[index];
						this.UpdateLocationOfDependantControlPoint(sharedPoint, true);
					}
					else if (string.Compare(e.PropertyName, "ControlPoint2", true) == 0)
					{
						BezierCurvesSharedPoint sharedPoint = this.owner.SharedPoints[index + 1];
						this.UpdateLocationOfDependantControlPoint(sharedPoint, false);
					}
				}
			}

			// Runs for every sender, including ignored ones, so the base notification is always
			// passed on.
			base.OnItemPropertyChanged(sender, e);
		}

		/// <summary>
		/// Checks the validty of value being put into the collection.
		/// </summary>
		/// <param name="value">The value to check.</param>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			if (!(value is BezierCurvesControlPoints))
			{
				throw new Exception("This collection only handles items of BezierCurvesControlPoints type");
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
		/// Scales all control points in the current collection.
		/// </summary>
		/// <param name="scaleX">The x scale.</param>
		/// <param name="scaleY">The y scale.</param>
		public void Scale(float scaleX, float scaleY)
		{
			this.Scale(scaleX, scaleY, Point2D.Empty);
		}

		/// <summary>
		/// Scales all control points in the current collection.
		/// </summary>
		/// <param name="scaleX">The x scale.</param>
		/// <param name="scaleY">The y scale.</param>
		/// <param name="origin">The origin point of the scaling.</param>
		public void Scale(float scaleX, float scaleY, Point2D origin)
		{
			if (this.Count != 0)
			{
				// Exact float comparison: only a factor of exactly 1 on both axes is skipped.
				if ((scaleX != 1.0f) || (scaleY != 1.0f))
				{
					// The queue takes this collection's unit (see GetUnitType for mixed units) and
					// is disposed once the points are done.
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
		/// Sets the unit type of this object
		/// </summary>
		/// <param name="unitType">The unit to set.</param>
		/// <exception cref="UnsupportedMeasurementUnitException">The exception that is thrown when the unit type is not supported.</exception>
		public void SetUnitType(MeasurementUnitType unitType)
		{
			// Item SetUnitType raises no item events; only the collection-level notification is
			// held back here.
			DelayCollectionChangedEvent(true, false);
			try
			{
				for (int i = 0; i < List.Count; i++)
				{
					((BezierCurvesControlPoints)this.List[i]).SetUnitType(unitType);
				}
			}
			finally
			{
				DelayCollectionChangedEvent(false, false);
			}
		}

		/// <summary>
		/// Performs transforms on all control points in the current collection.
		/// </summary>
		/// <param name="transforms">The transform operations to perform.</param>
		public void Transform(TransformOperationQueue transforms)
		{
			if (transforms == null)
			{
				throw new ArgumentNullException("transforms");
			}
			
			// An empty queue leaves the points and events untouched.
			if (transforms.Count != 0)
			{
				DelayCollectionChangedEvent(true, true);
				this.transformingAllPoints = true;
				try
				{
					for (int i = 0; i < Count; i++)
					{
						BezierCurvesControlPoints controlPoint = this[i];

						Point2D controlPoint1Location = controlPoint.ControlPoint1;
						controlPoint1Location = transforms.TransformPoint(controlPoint1Location);
						controlPoint.ControlPoint1 = controlPoint1Location;
						
						Point2D controlPoint2Location = controlPoint.ControlPoint2;
						controlPoint2Location = transforms.TransformPoint(controlPoint2Location);
						controlPoint.ControlPoint2 = controlPoint2Location;
					}
				}
				finally
				{
					this.transformingAllPoints = false;
					DelayCollectionChangedEvent(false, true);
				}
			}
		}

		/// <summary>
		/// Makes the handle on the other side of sharedPoint follow the one just moved. When
		/// modifyControlPointInPrecedingBezierCurve is true, ControlPoints[i].ControlPoint1 is the
		/// source and ControlPoints[i-1].ControlPoint2 is rewritten. When it is false, the roles
		/// swap.
		/// </summary>
		private void UpdateLocationOfDependantControlPoint(BezierCurvesSharedPoint sharedPoint, bool modifyControlPointInPrecedingBezierCurve)
		{
			if ((this.owner.SharedPoints != null) && (this.owner.ControlPoints != null))
			{
				int i = this.owner.SharedPoints.IndexOf(sharedPoint);
				// The first and last shared points have a handle on one side only. i must also
				// index an existing control point entry.
				if ((i != 0) && (i != (this.owner.SharedPoints.Count - 1)) && (i <= (this.owner.ControlPoints.Count - 1)))
				{
					Point2D source;
					Point2D mirror;
					if (modifyControlPointInPrecedingBezierCurve)
					{
						source = this.owner.ControlPoints[i].ControlPoint1;
						mirror = this.owner.ControlPoints[i - 1].ControlPoint2;
					}
					else
					{
						source = this.owner.ControlPoints[i - 1].ControlPoint2;
						mirror = this.owner.ControlPoints[i].ControlPoint1;
					}
					switch (sharedPoint.Type)
					{
						// Cubic handles move independently.
						case BezierCurvesSharedPointType.Cubic:
							//Do nothing
							break;
						case BezierCurvesSharedPointType.Symmetric:
							// The handle is written only when the pair is not already collinear
							// through the shared point at equal distances, so a settled pair
							// raises no further events. Example: source (2,1) and shared point
							// (5,5) give (8,9).
							if (!((new Line(source, mirror).Contains(sharedPoint.Location)) && (new Line(source, sharedPoint.Location).Length == new Line(sharedPoint.Location, mirror).Length)))
							{
								if (modifyControlPointInPrecedingBezierCurve)
								{
									this.owner.ControlPoints[i - 1].ControlPoint2 = BezierCurvesSharedPoint.CalculateSymmetricLocation(source, sharedPoint.Location);
								}
								else
								{
									this.owner.ControlPoints[i].ControlPoint1 = BezierCurvesSharedPoint.CalculateSymmetricLocation(source, sharedPoint.Location);
								}
							}
							break;
						case BezierCurvesSharedPointType.Asymmetric:
							// Only direction is enforced here. The dependent handle keeps its
							// distance from the shared point and is moved onto the line from
							// source through that point, on the far side.
							if (!new Line(source, mirror).Contains(sharedPoint.Location))
							{
								if (modifyControlPointInPrecedingBezierCurve)
								{
									this.owner.ControlPoints[i - 1].ControlPoint2 = BezierCurvesSharedPoint.CalculateAsymmetricLocation(mirror, source, sharedPoint.Location);
								}
								else
								{
									this.owner.ControlPoints[i].ControlPoint1 = BezierCurvesSharedPoint.CalculateAsymmetricLocation(mirror, source, sharedPoint.Location);
								}
							}
							break;
						default:
							// A new point type has to be handled here and in
							// BezierCurvesSharedPointCollection.
							throw new NotSupportedException(string.Format("Support for BezierCurvesSharedPointType.{0} is not implemented", sharedPoint.Type));
					}
				}
			}
		}
		#endregion

		#region IList Members

		/// <summary>
		/// Gets a value indicatng if the current collection is read-only.
		/// </summary>
		bool IList.IsReadOnly
		{
			get { return true; }
		}

		/// <summary>
		/// Gets or sets the object at the specified index in the current collection.
		/// </summary>
		public BezierCurvesControlPoints this[int index]
		{
			get { return (BezierCurvesControlPoints)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Gets the owner of this collection.
		/// </summary>
		[Hookable(false)]
		[Browsable(false)]
		public BezierCurves Owner
		{
			get { return this.owner; }
		}

		#endregion
	}
}
