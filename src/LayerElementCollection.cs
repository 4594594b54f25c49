namespace IxdaLio.DrariRix
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using IxdaLio.Serialization;

	/// <summary>
	/// The elements referenced by a layer. It is the other side of <see cref="Element.Layers"/>:
	/// adding an element here adds the layer to the element's layers, and removing it removes
	/// the layer. While the layer belongs to a document and is locked, elements can be neither
	/// added nor removed.
	/// </summary>
	[ContentsHookable(false)]
	[Editor(typeof(Design.LayerElementCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public sealed class LayerElementCollection : ExtendedCollectionBase, IList, ICollection, IEnumerable, IInlineSerialization
	{
		#region Fields

		private Layer owner; // Layer owning the collection

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Layer that owns the collection.</param>
		public LayerElementCollection(Layer owner)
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
		private LayerElementCollection(StructuredDeserializationArchive archive)
			: base(archive)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds an element to the layer; an element already on the layer is left in place.
		/// </summary>
		/// <param name="element">Element to add.</param>
		public void Add(Element element)
		{
			if (!InnerList.Contains(element))
				List.Add(element);
		}

		/// <summary>
		/// Tests whether an element is on the layer.
		/// </summary>
		public bool Contains(Element element)
		{
			return InnerList.Contains(element);
		}

		/// <summary>
		/// Returns the position of an element in the collection, or -1.
		/// </summary>
		public int IndexOf(Element element)
		{
			return InnerList.IndexOf(element);
		}

		/// <summary>
		/// Removes an element from the layer; an element that is not on the layer is ignored.
		/// </summary>
		public void Remove(Element element)
		{
			if (InnerList.Contains(element))
				List.Remove(element);
		}

		/// <summary>
		/// Copies the elements to an array.
		/// </summary>
		public void CopyTo(Element[] array, int index)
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
		/// Only elements can be referenced by a layer.
		/// </summary>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			if (!(value is Element))
				throw new Exception("This collection only handles items of Element type");
		}

		/// <summary>
		/// Checks the lock, the page and duplicates before an element is added.
		/// </summary>
		protected override void OnInsert(int index, object item)
		{
			if (!Deserializing && owner != null)
			{
				Element element = item as Element;
				CheckLocked();
				if (owner.Page != null && element.Page != null && element.Page != owner.Page)
					throw new Exception("Element is not on the same Page as the layer it is getting added to");
				if (InnerList.Contains(element))
					throw new Exception("Specified element is already on the layer. Duplicates are not allowed");
			}
			base.OnInsert(index, item);
		}

		/// <summary>
		/// Checks the lock before an element is removed.
		/// </summary>
		protected override void OnRemove(int index, object item)
		{
			if (!Deserializing && owner != null)
				CheckLocked();
			base.OnRemove(index, item);
		}

		/// <summary>
		/// Adds the layer to the layers of an added element.
		/// </summary>
		protected override void InitializeItem(object item)
		{
			base.InitializeItem(item);
			Element element = item as Element;
			if (element != null && owner != null && !Deserializing)
			{
				ElementLayerCollection layers = element.Layers;
				if (layers != null && !layers.Contains(owner))
					layers.Add(owner);
			}
		}

		/// <summary>
		/// Removes the layer from the layers of a removed element.
		/// </summary>
		protected override void ResetItem(object item)
		{
			Element element = item as Element;
			if (element != null && owner != null && !Deserializing && element.LayerCount > 0)
			{
				ElementLayerCollection layers = element.Layers;
				if (layers != null && layers.Contains(owner))
					layers.Remove(owner);
			}
			base.ResetItem(item);
		}

		/// <summary>
		/// Reads the owner layer after the elements.
		/// </summary>
		[Description("Deserializes extra data for the collection.")]
		protected override void DeserializeExtraData(StructuredDeserializationArchive archive)
		{
			base.DeserializeExtraData(archive);
			archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)0);
			owner = archive.ReadObject() as Layer;
		}

		/// <summary>
		/// Writes the owner layer after the elements.
		/// </summary>
		[Description("Serializes extra data for the collection.")]
		protected override void SerializeExtraData(StructuredSerializationArchive archive)
		{
			base.SerializeExtraData(archive);
			archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);
			archive.WriteObject(owner);
		}

		/// <summary>
		/// Throws when the layer is locked while it belongs to a document.
		/// </summary>
		private void CheckLocked()
		{
			if (owner.Locked && owner.Root is Document)
				throw new Exception("The layer is locked: elements cannot be added to it or removed from it");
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
		/// Gets the element at the given position (read-only).
		/// </summary>
		public Element this[int index]
		{
			get { return List[index] as Element; }
		}

		/// <summary>
		/// Gets the layer that owns the collection.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		[Hookable(false)]
		public Layer Owner
		{
			get { return owner; }
		}

		#endregion
	}
}
