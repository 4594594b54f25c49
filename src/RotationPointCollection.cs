using System;
using System.ComponentModel;
using System.Drawing.Design;

using IxdaLio.DrariRix.Design;

using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Defines the type of the collection of rotation points.
	/// </summary>
	[
	ContentsHookable(false),
	Editor(typeof(ExtendedCollectionEditor), typeof(UITypeEditor))
	]
	public sealed class RotationPointCollection : ExtendedCollectionBase, ICloneable
	{
		private Element owner;

		/// <summary>
		/// Creates a new instance of this type.
		/// </summary>
		/// <param name="owner">The owner of this collection.</param>
		public RotationPointCollection(Element owner) : base(false)
		{
			// A collection built this way must have an owner, because items take it in
			// InitializeItem.
			if (owner == null)
				throw new ArgumentNullException("owner");

			this.owner = owner;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="archive">The archive to retrieve information from.</param>
		[Description("Constructor.")]
		private RotationPointCollection(StructuredDeserializationArchive archive) : base(archive) 
		{
			// Refresh on item property changes is turned off here, but not in the owner
			// constructor.
			RaiseRefreshOnItemPropertyChanged = false;
		}

		/// <summary>
		/// Creates a new instance of this type.
		/// </summary>
		public RotationPointCollection() : base(false) 
		{
			RaiseRefreshOnItemPropertyChanged = false;
		}

		#region Public methods
		/// <summary>
		/// Adds an item to the list.
		/// </summary>
		/// <param name="rotationPoint">The item to be added to the list.</param>
		/// <returns>The index at which the item has been added.</returns>
		public int Add(RotationPoint rotationPoint)
		{	
			return List.Add(rotationPoint);
		}

		/// <summary>
		/// Creates a copy of this collection.
		/// </summary>
		/// <returns>A copy of this collection.</returns>
		public Object Clone()
		{
			RotationPointCollection newCollection = owner != null ? new RotationPointCollection(owner) : new RotationPointCollection();

			foreach (Object rotationPoint in this)
			{
				// Each point is cloned before being added, so the copy owns its own points and
				// InitializeItem gives each one the owner.
				RotationPoint newRotationPoint = (RotationPoint) ((RotationPoint) rotationPoint).Clone();
				newCollection.Add(newRotationPoint);
			}

			return newCollection;
		}

		/// <summary>
		/// Determines whether the collection contains a specific point.
		/// </summary>
		/// <param name="rotationPoint">The point to locate in the collection.</param>
		/// <returns>True if the point is in the collection, false if not.</returns>
		public bool Contains(RotationPoint rotationPoint)
		{
			return List.Contains(rotationPoint);
		}

		/// <summary>
		/// Copies a portion of the collection to a specific one dimensional array, starting at the specified array index.
		/// </summary>
		/// <param name="array">One dimensional array copied from the collection.</param>
		/// <param name="index">The zero-based index in the target array at which copying begins.</param>
		public void CopyTo(RotationPoint[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Serializes extra data for the collection.
		/// </summary>
		/// <param name="archive">The archive to serialize to.</param>
		[Description("Serializes extra data for the collection.")]
		protected override void DeserializeExtraData(StructuredDeserializationArchive archive)
		{
			base.DeserializeExtraData (archive);

			// The version value is read here but not checked.
			int	version = archive.ReadVersion(1, 0, 0, 0);

			// Restores the owner written by SerializeExtraData. A value that is not an Element
			// leaves the owner null.
			owner	= archive.ReadObject() as Element;
		}

		/// <summary>
		/// Disposes the object and frees resources for the Garbage Collector.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if (!this.Disposed)
				{
					owner = null;
				}
			}
			finally
			{
				base.Dispose ();
			}
		}

		/// <summary>
		/// Determines the index of a specific point in the collection.
		/// </summary>
		/// <param name="rotationPoint">The point to locate in the collection.</param>
		/// <returns>The index of the point in the collection if found, otherwise -1.</returns>
		public int IndexOf(RotationPoint rotationPoint)
		{
			return List.IndexOf(rotationPoint);
		}

		/// <summary>
		/// Performs additional custom processes after inserting a new element into the Collection instance.
		/// </summary>
		/// <param name="item">The new value of the element at index.</param>
		protected override void InitializeItem(object item)
		{
			base.InitializeItem (item);

			// Items get the collection's owner when added; ResetItem clears it when they are
			// removed.
			if (item is RotationPoint)
			{
				((RotationPoint) item).SetOwner(this.Owner);
			}
		}

		/// <summary>
		/// Inserts an element into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="rotationPoint">The point to insert.</param>
		public void Insert(int index, RotationPoint rotationPoint)
		{
			List.Insert(index, rotationPoint);
		}

		/// <summary>
		/// Performs additional custom processes when validating a value.
		/// </summary>
		/// <param name="value">The object to validate. </param>
		/// <exception cref="System.Exception">Always thrown as this collection only handles items of type <see cref="RotationPoint"/> type.</exception>
		protected override void OnValidate(object value)
		{
			base.OnValidate (value);

			// Rejects anything but RotationPoint, including null, so the typed indexer and casts
			// always see RotationPoint items.
			if (value is RotationPoint == false)
				throw new Exception("This collection only handles items of "+typeof(RotationPoint).Name+" type");
		}

		/// <summary>
		/// Removes the first occurrence of a specific point from the collection.
		/// </summary>
		/// <param name="rotationPoint">The point to remove from the collection.</param>
		public void Remove(RotationPoint rotationPoint)
		{
			// The Contains check makes removing a point that is not present do nothing.
			if (Contains(rotationPoint))
				List.Remove(rotationPoint);
		}

		/// <summary>
		/// Performs additional custom processes before removing an element from the Collection instance.
		/// </summary>
		/// <param name="item">The element to remove from the Collection instance. </param>
		protected override void ResetItem(object item)
		{
			if (item is RotationPoint)
			{
				RotationPoint rotationPoint = item as RotationPoint;

				// The owner is cleared only if it is still this collection's owner, so a point
				// already moved to another element keeps its new owner.
				if (rotationPoint.Owner == this.Owner)
					rotationPoint.SetOwner(null);
			}

			base.ResetItem (item);
		}

		/// <summary>
		/// Serializes extra data for the collection.
		/// </summary>
		/// <param name="archive">The archive to serialize to.</param>
		[Description("Serializes extra data for the collection.")]
		protected override void SerializeExtraData(StructuredSerializationArchive archive)
		{
			base.SerializeExtraData (archive);

			byte	version = 1;
			archive.WriteVersion(version, 0, 0, 0);

			archive.WriteObject(owner);
		}

		#endregion

		#region Public properties
		/// <summary>
		/// Gets the owner of this collection.
		/// </summary>
		protected override BaseObject BaseObjectOwner
		{
			get
			{
				return this.Owner;
			}
		}

		/// <summary>
		/// Gets the point located in the collection under the specified index.
		/// </summary>
		public RotationPoint this[int index] 
		{
			get { return List[index] as RotationPoint; }
			set { List[index] = value; }
		}
	
		/// <summary>
		/// Gets or sets the owner of this collection.
		/// </summary>
		[Browsable(false), Recordable(false), Hookable(false)]
		public Element Owner
		{
			get
			{
				return owner;
			}
			set
			{
				if (owner != value)
				{
					owner = value;

					// Pushes the new owner to each point. Each point's Owner setter then moves it
					// into the new owner's list, so a copy of the list is enumerated.
					RotationPoint[] points = new RotationPoint[Count];
					CopyTo(points, 0);
					foreach (RotationPoint rotationPoint in points)
					{
						rotationPoint.Owner = owner;
					}
				}
			}
		}
		#endregion
	}
}
