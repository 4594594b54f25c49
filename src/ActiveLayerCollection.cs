namespace IxdaLio.DrariRix
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using IxdaLio.Serialization;

	/// <summary>
	/// The active layers of a page (<see cref="Layer.Active"/>). New elements placed on the page
	/// are added to every active layer that is not locked.
	/// </summary>
	[ContentsHookable(false)]
	public sealed class ActiveLayerCollection : ExtendedCollectionBase, IList, ICollection, IEnumerable, IInlineSerialization
	{
		#region Fields

		private Page owner; // Page owning the collection

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Page that owns the collection.</param>
		public ActiveLayerCollection(Page owner)
			: base(false)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			this.owner = owner;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		private ActiveLayerCollection(StructuredDeserializationArchive archive)
			: base(archive)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Makes a layer of the page active; a layer already active is left in place.
		/// </summary>
		/// <param name="layer">Layer to activate.</param>
		public void Add(Layer layer)
		{
			if (!InnerList.Contains(layer))
				List.Add(layer);
		}

		/// <summary>
		/// Tests whether a layer is active.
		/// </summary>
		public bool Contains(Layer layer)
		{
			return InnerList.Contains(layer);
		}

		/// <summary>
		/// Returns the position of a layer in the collection, or -1.
		/// </summary>
		public int IndexOf(Layer layer)
		{
			return InnerList.IndexOf(layer);
		}

		/// <summary>
		/// Makes a layer inactive; a layer that is not active is ignored.
		/// </summary>
		public void Remove(Layer layer)
		{
			if (InnerList.Contains(layer))
				List.Remove(layer);
		}

		/// <summary>
		/// Copies the active layers to an array.
		/// </summary>
		public void CopyTo(Layer[] array, int index)
		{
			InnerList.CopyTo(array, index);
		}

		/// <summary>
		/// Disposes the collection.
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
		/// Only layers of the owner page can be active.
		/// </summary>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			if (!(value is Layer))
				throw new Exception("This collection only handles items of Layer type");
		}

		/// <summary>
		/// Checks the layer belongs to the page before it is made active.
		/// </summary>
		protected override void OnInsert(int index, object item)
		{
			if (!Deserializing)
			{
				Layer layer = item as Layer;
				if (owner != null && layer.Page != owner)
					throw new Exception("Only a layer of the page can be made active on the page");
				if (InnerList.Contains(layer))
					throw new Exception("Specified layer is already active. Duplicates are not allowed");
			}
			base.OnInsert(index, item);
		}

		/// <summary>
		/// Reads the owner page after the layers.
		/// </summary>
		[Description("Deserializes extra data for the collection.")]
		protected override void DeserializeExtraData(StructuredDeserializationArchive archive)
		{
			base.DeserializeExtraData(archive);
			archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)0);
			owner = archive.ReadObject() as Page;
		}

		/// <summary>
		/// Writes the owner page after the layers.
		/// </summary>
		[Description("Serializes extra data for the collection.")]
		protected override void SerializeExtraData(StructuredSerializationArchive archive)
		{
			base.SerializeExtraData(archive);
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
		/// Gets the active layer at the given position (read-only).
		/// </summary>
		public Layer this[int index]
		{
			get { return List[index] as Layer; }
		}

		/// <summary>
		/// Gets the page that owns the collection.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		[Hookable(false)]
		public Page Owner
		{
			get { return owner; }
		}

		#endregion
	}
}
