using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Security.Permissions;

using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;


namespace IxdaLio.DrariRix.Geometry2D
{
	/// <summary>The collection of 2D points that are part of a Polyspline primitive</summary>
	[ContentsHookable(false)]
	[TypeConverter(typeof(Point2DCollectionConverter))]
	[Editor(typeof(ExtendedCollectionEditor), typeof(UITypeEditor))]
	public sealed class PolysplinePointCollection : ExtendedCollectionBase
	{
		#region Private Fields

		// Polyspline that owns this collection of 2D points
		private Polyspline owner;
		#endregion

		//==============================================================
		/// <summary>Default constructor</summary>
		public PolysplinePointCollection() : base(false)
		{
			this.owner = null;
		}

		//==============================================================
		/// <summary>Constructor that binds the collection to the Polyspline that it belongs to</summary>
		/// <param name="owner">Polyspline that owns this collection of points</param>
		public PolysplinePointCollection(Polyspline owner) : base(false)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");

			this.owner = owner;
		}

		//==============================================================
		/// <summary>Appends the point defined by the right Point2D operand to the current collection</summary>
		/// <param name="point">The Point2D to add to the collection</param>
		internal int Add(Point2D point)
		{
			// Adding, inserting, removing or clearing points is rejected while the owner is
			// closed, so the closed loop keeps its vertex count. These members, and the indexer,
			// assume an owner was bound; a collection made with the default constructor has none.
			if (this.owner.Closed)
				throw new NotSupportedException("Adding new points to closed polyspline is not supported");

			return this.List.Add(point);
		}

		//==============================================================
		/// <summary>Cleans up the collection of 2D points</summary>
		internal void Clear()
		{
			if (this.owner.Closed)
				throw new NotSupportedException("Deleting all points in closed polyspline is not supported");

			this.List.Clear();
		}

		//==============================================================
		/// <summary>Creates a copy of the current instance of the collection of 2D points</summary>
		/// <param name="cloneOwner">Polyspline that will own this collection of 2D points</param>
		public PolysplinePointCollection Clone(Polyspline cloneOwner)
		{
			PolysplinePointCollection collection = new PolysplinePointCollection(cloneOwner);
			foreach (Point2D point in this.List)
			{
				// Points go straight into InnerList, bypassing validation and change events, since
				// the values come from a collection that already holds only Point2D items.
				collection.InnerList.Add(point);
			}
			return collection;
		}

		//==============================================================
		/// <summary>Copies the 2D points which make up the Polyspline primitive to a one-dimensional Array instance at the specified index.</summary>
		/// <param name="array">The one-dimensional Array that is the destination of the points which make up the Polyspline.</param>
		/// <param name="index">The index in the current ExtendedCollectionBase object at which copying begins.</param>
		public void CopyTo(Point2D[] array, int index)
		{
			this.List.CopyTo(array, index);
		}

		//============================================================
		/// <summary>
		/// Copies the set of 2D points that make up the Polyspline into the specified one-dimensional array, beginning storing data at the specified index in this array</summary>
		/// <param name="array">Array to copy 2D points which make up the Polyspline primitive</param>
		/// <param name="unitType">Measurement unit type used to convert coordinate values of the points from double to floating-point format</param>
		/// <param name="index">Zero-based index where the points should be copied to in the input array</param>
		public void CopyTo(PointF[] array, MeasurementUnitType unitType, int index)
		{
			// No bounds check is made: the array needs at least index + Count slots, otherwise an
			// index exception is thrown partway through the copy.
			foreach (Point2D point in this.List)
			{
				array[index] = point.ToPointF(unitType);
				index ++;
			}
		}

		//============================================================
		/// <summary>
		/// Copies the set of 2D points that make up the Polyspline into the specified one-dimensional array, beginning storing data at the specified index in this array</summary>
		/// <param name="array">Array to copy 2D points which make up the Polyspline primitive</param>
		/// <param name="dpiX">Horizontal resolution per inch to assume when converting point coordinates values from inches to floating -point format</param>
		/// <param name="dpiY">Vertical resolution per inch to assume when converting point coordinates values from inches to floating -point format</param>
		/// <param name="index">Zero-based index where the points should be copied to in the input array</param>
		public void CopyTo(PointF[] array, float dpiX, float dpiY, int index)
		{
			foreach (Point2D point in this.List)
			{
				array[index] = point.ToPointF(dpiX, dpiY);
				index++;
			}
		}

		//==============================================================
		/// <summary>Deserializes extra data for the collection.</summary>
		[Description("Serializes extra data for the collection.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			// The version check runs first; items follow as a count and then that many points,
			// which is the layout Serialize writes.
			archive.ReadVersion(1, 0, 0, 0);

			// Read collection items:
			int items = archive.ReadInt32();
			// Existing points are replaced rather than appended. The raw InnerList is used so that
			// loading raises no per-item change events, and items are hooked afterwards in a
			// separate pass.
			this.InnerList.Clear();
			for (int i = 0; i < items; i++)
			{
				this.InnerList.Add(DomSerializationHelper.ReadPoint2D(archive));
			}

			// Hook-up collection items:
			foreach (object item in this.InnerList)
			{
				this.HookItem(item);
			}
		}

		//==============================================================
		/// <summary>Deinitializes this instance of the collection. This is called by Dispose().</summary>
		public override void Dispose()
		{
			try
			{
				if (!this.Disposed)
				{
					// The owner is released first, and base.Dispose still runs if that step
					// throws.
					this.owner = null;
				}
			}
			finally
			{
				base.Dispose();
			}
		}

		//==============================================================
		/// <summary>Gets the single measurement unit type that is common for all geometric primitives in this collection</summary>
		/// <returns>Common measurement unit type shared by all geometric primitives in this collection or MeasurementUnitType.Millimeter if the collection is empty or contains only empty geometric primitives or contains primitives with different measurement unit types in which case you can check the "mixed" input argument</returns>
		public MeasurementUnitType GetUnitType()
		{
			bool mixed;
			return this.GetUnitType(out mixed);
		}

		//==============================================================
		/// <summary>Gets the single measurement unit type that is common for all geometric primitives in this collection or the flag indicating that the collection contains several primitives with different measurement unit types</summary>
		/// <param name="mixed">Flag indicating the collection contains several geometric primitives with different measurement unit types when True</param>
		/// <returns>Common measurement unit type shared by all geometric primitives in this collection or MeasurementUnitType.Millimeter if the collection is empty or contains only empty geometric primitives or contains primitives with different measurement unit types in which case you can check the "mixed" input argument</returns>
		public MeasurementUnitType GetUnitType(out bool mixed)
		{
			MeasurementUnitType unitType = MeasurementUnitType.Millimeter;
			bool primitiveFound = false;
			for (int i = 0; i < base.InnerList.Count; i++)
			{
				Point2D geometryPrimitive = (Point2D)base.InnerList[i];
				MeasurementUnitType primitiveUnitType = geometryPrimitive.GetUnitType(out mixed);
				if (mixed)
				{
					if (primitiveFound)
						return unitType;
					return primitiveUnitType;
				}
				else if (primitiveFound && !geometryPrimitive.IsEmpty && unitType != primitiveUnitType)
				{
					mixed = true;
					return unitType;
				}
				else if (!primitiveFound && !geometryPrimitive.IsEmpty)
				{
					unitType = primitiveUnitType;
					primitiveFound = true;
				}
			}

			mixed = false;
			return unitType;
		}

		//==============================================================
		/// <summary>Inserts a Point2D into the collection at the specified index.</summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="point">The Point2D to insert into the Polyspline.The value can be null for reference types.</param>
		internal void Insert(int index, Point2D point)
		{
			if (this.owner.Closed)
				throw new NotSupportedException("Adding new points to closed polyspline is not supported");

			this.List.Insert(index, point);
		}

		//==============================================================
		/// <summary>Checks whether the specified value to add to the collection is valid or not</summary>
		/// <param name="value">The Point2D value to validate</param>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);

			// Make sure the type of object to be added to the collection is appropriate
			if (!(value is Point2D))
				throw new Exception("This collection only handles items of Point2D type");
		}

		//==============================================================
		/// <summary>Removes the Point2D at the specified index.</summary>
		/// <param name="index">The zero-based index of the point to remove.</param>
		internal void RemoveAt(int index)
		{
			if (this.owner.Closed)
				throw new NotSupportedException("Deleting a points from closed polyspline is not supported");

			this.List.RemoveAt(index);
		}

		//==============================================================
		/// <summary>Serializes extra data for the collection.</summary>
		[Description("Serializes extra data for the collection.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			archive.WriteVersion(1, 0, 0, 0);

			// Write collection items:
			archive.Write(this.Count);
			foreach (Point2D item in this)
			{
				DomSerializationHelper.WritePoint2D(archive, item);
			}
		}

		//==============================================================
		/// <summary>Changes the measurement unit used to measure the size properties of each of the points that make up this Polyspline</summary>
		/// <param name="unitType">Measurement unit type to use for all coordinate values of each and every contained Point2D</param>
		public void SetUnitType(MeasurementUnitType unitType)
		{
			DelayCollectionChangedEvent(true, false);
			try
			{
				for (int i = 0; i < base.InnerList.Count; i++)
				{
					// The point is written back after SetUnitType, which means the conversion is
					// treated as acting on a copy and must be stored in the list again; removing
					// the write-back could silently lose it.
					Point2D item = (Point2D)base.InnerList[i];
					item.SetUnitType(unitType);
					base.InnerList[i] = item;
				}
			}
			finally
			{
				DelayCollectionChangedEvent(false, false);
			}
		}

		#region Public Properties
		//==============================================================
		/// <summary>The end point of the poly-spline</summary>
		[Recordable(false)]
		[Browsable(false)]
		[Hookable(false)]
		public Point2D EndPoint
		{
			get
			{
				if (this.Count == 0)
					return Point2D.Empty;

				return this[this.Count - 1];
			}
			set
			{
				if (this.Count == 0)
					throw new NotSupportedException("Cannot modify the EndPoint property value for empty collection");

				this[this.Count - 1] = value;
			}
		}

		//==============================================================
		/// <summary>Gets or sets the Point2D at the specified zero-based index from the collection of points that make up the Polyspline</summary>
		/// <param name="index">The zero-based from the collection of points that make up the Polyspline index of the Point2D to get or set</param>
		public Point2D this[int index]
		{
			get { return (Point2D)List[index]; }
			set
			{
				if (index == Count)
					throw new NotSupportedException("Indexer property cannot be used to add new items to this collection");

				// Only a real change is processed. Each trial edit below runs on a clone of the
				// adjacent segment, so segments that would reject or adjust the point are probed
				// without altering the shape.
				if (this[index] != value)
				{
					Point2D newValue = value;
					// On an open spline the first vertex belongs only to the first segment, and
					// the last vertex only to the last one; the point is accepted as those
					// segments adjust it.
					if (index == 0 && !this.owner.Closed)
					{
						IGeometry1DPrimitive startPrimitive = (IGeometry1DPrimitive)this.owner.Elements[0].Clone();
						startPrimitive.StartPoint = newValue;
						newValue = startPrimitive.StartPoint;
						if (startPrimitive is System.IDisposable)
							(startPrimitive as System.IDisposable).Dispose();
					}
					else if (index == this.Count - 1 && !this.owner.Closed)
					{
						IGeometry1DPrimitive endPrimitive = (IGeometry1DPrimitive)this.owner.Elements[this.owner.Elements.Count - 1].Clone();
						endPrimitive.EndPoint = newValue;
						newValue = endPrimitive.EndPoint;
						if (endPrimitive is System.IDisposable)
							(endPrimitive as System.IDisposable).Dispose();
					}
					else
					{
						IGeometry1DPrimitive firstPrimitive = null;
						IGeometry1DPrimitive secondPrimitive = null;
						// On a closed spline vertex 0 joins the last segment back to the first.
						// Every other interior vertex i joins segment i-1 to segment i.
						if (index == 0 && this.owner.Closed)
						{
							firstPrimitive = (IGeometry1DPrimitive)this.owner.Elements[this.owner.Elements.Count - 1].Clone();
							secondPrimitive = (IGeometry1DPrimitive)this.owner.Elements[index].Clone();
						}
						else
						{
							firstPrimitive = (IGeometry1DPrimitive)this.owner.Elements[index - 1].Clone();
							secondPrimitive = (IGeometry1DPrimitive)this.owner.Elements[index].Clone();
						}
						firstPrimitive.EndPoint = newValue;
						secondPrimitive.StartPoint = newValue;
						// When the two segments disagree on the joint, the value is chosen so they
						// stay connected. If both moved the point, the current vertex is kept. If
						// only one moved it, the adjusted value is used, the one the other segment
						// accepted unchanged.
						if (firstPrimitive.EndPoint != secondPrimitive.StartPoint)
						{
							if (firstPrimitive.EndPoint != newValue && secondPrimitive.StartPoint != newValue)
							{
								newValue = this[index];
							}
							else if (firstPrimitive.EndPoint != newValue)
							{
								newValue = firstPrimitive.EndPoint;
							}
							else
							{
								newValue = secondPrimitive.StartPoint;
							}
						}
						else
						{
							newValue = secondPrimitive.StartPoint;
						}
						if (firstPrimitive is System.IDisposable)
							(firstPrimitive as System.IDisposable).Dispose();
						if (secondPrimitive is System.IDisposable)
							(secondPrimitive as System.IDisposable).Dispose();
					}
					// After adjustment the value may equal the current vertex; in that case
					// nothing is written.
					if (this[index] != newValue)
					{
						// Element events are held while the vertex and both adjoining segment ends
						// are updated together, so listeners never see a joint where the segments
						// are split apart.
						this.owner.Elements.DelayCollectionChangedEvent(true, true);
						try
						{
							List[index] = newValue;
							if (index == 0 && !this.owner.Closed)
							{
								this.owner.Elements[0].StartPoint = newValue;
							}
							else if (index == this.Count - 1 && !this.owner.Closed)
							{
								this.owner.Elements[this.owner.Elements.Count - 1].EndPoint = newValue;
							}
							else if (index == 0 && this.owner.Closed)
							{
								this.owner.Elements[this.owner.Elements.Count - 1].EndPoint = newValue;
								this.owner.Elements[index].StartPoint = newValue;
							}
							else
							{
								this.owner.Elements[index - 1].EndPoint = newValue;
								this.owner.Elements[index].StartPoint = newValue;
							}
						}
						finally
						{
							this.owner.Elements.DelayCollectionChangedEvent(false, true);
						}
					}
				}
			}
		}

		//==============================================================
		/// <summary>The start point of the poly-line</summary>
		[Recordable(false)]
		[Hookable(false)]
		[Browsable(false)]
		public Point2D StartPoint
		{
			get
			{
				if (this.Count == 0)
					return Point2D.Empty;

				return this[0];
			}
			set
			{
				// Setting an end vertex on an empty collection throws, although reading it returns
				// Point2D.Empty. Both setters go through the indexer, so the same joining rules
				// apply.
				if (this.Count == 0)
					throw new NotSupportedException("Cannot modify the StartPoint property value for empty collection");

				this[0] = value;
			}
		}

		#endregion
	}
}
