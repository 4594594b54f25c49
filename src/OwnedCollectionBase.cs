namespace IxdaLio.DrariRix
{
	using System;
	using System.ComponentModel;
	using IxdaLio.Serialization;

	/// <summary>
	/// Base of the collections a page or a layer keeps of its layers or elements: it holds the
	/// owner, takes items of one type only, once each, and drops the owner when disposed.
	/// </summary>
	/// <typeparam name="TOwner">Type of the object owning the collection.</typeparam>
	/// <typeparam name="TItem">Type of the items.</typeparam>
	public abstract class OwnedCollectionBase<TOwner, TItem> : ExtendedCollectionBase
		where TOwner : BaseObject
		where TItem : class
	{
		#region Fields

		private TOwner owner; // Object owning the collection

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Object that owns the collection.</param>
		protected OwnedCollectionBase(TOwner owner)
			: base(false)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			this.owner = owner;
		}

		/// <summary>
		/// Constructor; the owner is read with the extra data (<see cref="ReadOwner"/>).
		/// </summary>
		protected OwnedCollectionBase(StructuredDeserializationArchive archive)
			: base(archive)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds an item; an item already in the collection is left in place.
		/// </summary>
		/// <param name="item">Item to add.</param>
		public virtual void Add(TItem item)
		{
			if (!InnerList.Contains(item))
				List.Add(item);
		}

		/// <summary>
		/// Tests whether an item is in the collection.
		/// </summary>
		public bool Contains(TItem item)
		{
			return InnerList.Contains(item);
		}

		/// <summary>
		/// Returns the position of an item in the collection, or -1.
		/// </summary>
		public int IndexOf(TItem item)
		{
			return InnerList.IndexOf(item);
		}

		/// <summary>
		/// Removes an item; an item that is not in the collection is ignored.
		/// </summary>
		public void Remove(TItem item)
		{
			if (InnerList.Contains(item))
				List.Remove(item);
		}

		/// <summary>
		/// Copies the items to an array.
		/// </summary>
		public void CopyTo(TItem[] array, int index)
		{
			InnerList.CopyTo(array, index);
		}

		/// <summary>
		/// Disposes the collection; the items are left as they are.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if (!Disposed)
					owner = null;
			}
			finally
			{
				base.Dispose();
			}
		}

		/// <summary>
		/// Only items of the collection's item type are taken.
		/// </summary>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			if (!(value is TItem))
				throw new Exception("This collection only handles items of " + typeof(TItem).Name + " type");
		}

		/// <summary>
		/// Reads the owner written by <see cref="WriteOwner"/> (after the items).
		/// </summary>
		protected void ReadOwner(StructuredDeserializationArchive archive)
		{
			archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)0);
			owner = archive.ReadObject() as TOwner;
		}

		/// <summary>
		/// Writes the owner after the items.
		/// </summary>
		protected void WriteOwner(StructuredSerializationArchive archive)
		{
			archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);
			archive.WriteObject(owner);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the base object owner of this collection.
		/// </summary>
		protected override BaseObject BaseObjectOwner
		{
			get { return owner; }
		}

		/// <summary>
		/// Gets the item at the given position (read-only).
		/// </summary>
		public TItem this[int index]
		{
			get { return List[index] as TItem; }
		}

		/// <summary>
		/// Gets the object that owns the collection.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		[Hookable(false)]
		public TOwner Owner
		{
			get { return owner; }
		}

		#endregion
	}
}
