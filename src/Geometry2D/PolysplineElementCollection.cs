using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;

using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;


namespace IxdaLio.DrariRix.Geometry2D
{
	//####################################################################
	/// <summary>The collection of Geometry1D unit elements that are part of a Polyspline primitive</summary>
	[Editor(typeof(ExtendedCollectionEditor), typeof(UITypeEditor))]
	public sealed class PolysplineElementCollection : ExtendedCollectionBase
	{
		#region Private Fields

		private Polyspline owner;
		#endregion

		//==============================================================
		/// <summary>Default constructor</summary>
		public PolysplineElementCollection() : base(true)
		{
			this.owner = null;
		}

		//==============================================================
		/// <summary>Constructor that binds the collection to the Polyspline that it belongs to</summary>
		/// <param name="owner">Polyspline that owns this collection of points</param>
		public PolysplineElementCollection(Polyspline owner) : base(true)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");

			this.owner = owner;
		}

		//==============================================================
		/// <summary>Appends the specified 1D Geometry primitive to the current collection</summary>
		/// <param name="primitive">The 1D Geometry primitive add to the current collection</param>
		internal void Add(IGeometry1DPrimitive primitive)
		{
			this.InnerList.Add(primitive);
		}

		//==============================================================
		/// <summary>Cleans up the collection of Geometry1D unit elements that are part of a Polyspline primitive</summary>
		internal void Clear()
		{
			// Clear goes through List, unlike Add and Insert which write to InnerList directly, so
			// collection change notifications and validation run here but not when items are added
			// internally.
			base.List.Clear();
		}

		//==============================================================
		/// <summary>Creates a copy of the current instance of the collection of Geometry1D unit elements that are part of a Polyspline primitive</summary>
		/// <param name="cloneOwner">Polyspline that will own this collection of Geometry1D unit elements</param>
		public PolysplineElementCollection Clone(Polyspline cloneOwner)
		{
			PolysplineElementCollection collection = new PolysplineElementCollection(cloneOwner);
			foreach (IGeometry1DPrimitive primitive in this.List)
			{
				IGeometry1DPrimitive clonedPrimitive = (IGeometry1DPrimitive)primitive.Clone();
				// Items are added through List so each clone passes OnValidate; the clones are
				// independent copies, so editing them never moves the segments of the source
				// polyspline.
				collection.List.Add(clonedPrimitive);
			}
			return collection;
		}

		//==============================================================
		/// <summary>Determines whether the set of Geometry1D unit elements which make up the Polyspline contains a specific value</summary>
		/// <param name="primitive">The 1D Geometry primitive to locate in the set of Geometry1D unit primitives which make up the Polyspline.The value can be null for reference types.</param>
		public bool Contains(IGeometry1DPrimitive primitive)
		{
			return this.List.Contains(primitive);
		}

		//==============================================================
		/// <summary>Copies the set of Geometry1D elements which make up the Polyspline primitive to a one-dimensional Array instance at the specified index.</summary>
		/// <param name="array">The one-dimensional Array that is the destination of the set of Geometry1D unit primitives which make up the Polyspline.</param>
		/// <param name="index">The index in the current ExtendedCollectionBase object at which copying begins.</param>
		public void CopyTo(IGeometry1DPrimitive[] array, int index)
		{
			this.List.CopyTo(array, index);
		}

		//==============================================================
		/// <summary>Deinitializes this instance of the collection. This is called by Dispose().</summary>
		public override void Dispose()
		{
			// Disposed is read before base.Dispose runs, so the contained primitives are disposed
			// only on the first call, even though base.Dispose marks the collection disposed.
			bool isDisposed = this.Disposed;

			base.Dispose();

			if (!isDisposed)
			{
				// Iteration happens after base.Dispose, so this relies on the base keeping its
				// items readable after disposal.
				foreach (IGeometry1DPrimitive primitive in this)
				{
					if (primitive is IDisposable)
						(primitive as IDisposable).Dispose();
				}
				this.owner = null;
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
				IGeometryPrimitive geometryPrimitive = (IGeometryPrimitive)base.InnerList[i];
				// A primitive may itself hold mixed units; in that case the scan stops at once and
				// mixed stays true. The result is the unit of the first non-empty primitive found
				// so far, or that primitive's own result if none was found.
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

			// Reached only when every non-empty primitive agrees, or when the collection is empty
			// or holds only empty primitives; the latter case returns Millimeter.
			mixed = false;
			return unitType;
		}

		//==============================================================
		/// <summary>Determines the index of a 1D Geometry primitive which make up the Polyspline specific item</summary>
		/// <param name="primitive">The 1D Geometry primitive to locate in the Polyspline.The value can be null for reference types.</param>
		public int IndexOf(IGeometry1DPrimitive primitive)
		{
			return this.List.IndexOf(primitive);
		}

		//==============================================================
		/// <summary>Inserts a 1D Geometry primitive into the collection of primitives which make up the Polyspline at the specified index.</summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="primitive">The 1D Geometry primitive to insert into the Polyspline.The value can be null for reference types.</param>
		internal void Insert(int index, IGeometry1DPrimitive primitive)
		{
			this.InnerList.Insert(index, primitive);
		}

		//==============================================================
		/// <summary>Checks whether the specified value to add to the collection of Geometry1D unit primitives is valid or not</summary>
		/// <param name="value">The 1D Geometry unit primitive value to validate</param>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);

			// Make sure the type of object to be added to the collection is appropriate
			if (!(value is IGeometry1DPrimitive))
				throw new Exception("This collection only handles items of IGeometry1DPrimitive type");
		}

		//==============================================================
		/// <summary>Removes the 1D Geometry primitive from the collection of 1D Geometry primitives that make up the Polyspline at the specified index.</summary>
		/// <param name="index">The zero-based index of the primitive to remove.</param>
		internal void RemoveAt(int index)
		{
			List.RemoveAt(index);
		}

		//==============================================================
		/// <summary>Changes the measurement unit used to measure the size properties of each of the 1D geometric primitives that make up this Polyspline</summary>
		/// <param name="unitType">Measurement unit type to use for all size properties of each and every contained geometric primitive</param>
		public void SetUnitType(MeasurementUnitType unitType)
		{
			// Change notifications are held back while every primitive converts, and the finally
			// block releases them even if a conversion throws.
			DelayCollectionChangedEvent(true, false);
			try
			{
				for (int i = 0; i < base.InnerList.Count; i++)
				{
					((IGeometry1DPrimitive)base.InnerList[i]).SetUnitType(unitType);
				}
			}
			finally
			{
				DelayCollectionChangedEvent(false, false);
			}
		}

		#region Public Properties
		//==============================================================
		/// <summary>Gets or sets the Geometry1D element at the specified zero-based index from the collection of Geometry1D unit primitives that make up the Polyspline</summary>
		/// <param name="index">The zero-based from the collection of Geometry1D unit primitives that make up the Polyspline index of the Geometry1D primitive to get or set</param>
		public IGeometry1DPrimitive this[int index]
		{
			get { return (IGeometry1DPrimitive)List[index]; }
			set
			{
				// Setting at Count would otherwise reach the underlying list, so the indexer can
				// replace items but never append one.
				if (index == Count)
					throw new NotSupportedException("The indexer property can not be used to add new items to the collection");

				// A replacement must keep both end coordinates, so the neighbouring segments and
				// the point collection stay joined at the shared vertices.
				if (value.StartPoint != this[index].StartPoint || value.EndPoint != this[index].EndPoint)
					throw new ArgumentException("Specified primitive that is replacing existing item in the collection must have the same start and end points coordinates", "value");

				// Assigning the same instance is skipped so no change event fires.
				if (this[index] != value)
					List[index] = value;
			}
		}

		#endregion
	}
}
