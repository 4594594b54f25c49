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
	public sealed class LayerElementCollection : OwnedCollectionBase<Layer, Element>, IList, ICollection, IEnumerable, IInlineSerialization
	{
		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Layer that owns the collection.</param>
		public LayerElementCollection(Layer owner)
			: base(owner)
		{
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
		/// Checks the lock, the page and duplicates before an element is added.
		/// </summary>
		protected override void OnInsert(int index, object item)
		{
			if (!Deserializing && Owner != null)
			{
				Element element = item as Element;
				CheckLocked();
				if (Owner.Page != null && element.Page != null && element.Page != Owner.Page)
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
			if (!Deserializing && Owner != null)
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
			if (element != null && Owner != null && !Deserializing)
			{
				ElementLayerCollection layers = element.Layers;
				if (layers != null && !layers.Contains(Owner))
					layers.Add(Owner);
			}
		}

		/// <summary>
		/// Removes the layer from the layers of a removed element.
		/// </summary>
		protected override void ResetItem(object item)
		{
			Element element = item as Element;
			if (element != null && Owner != null && !Deserializing && element.LayerCount > 0)
			{
				ElementLayerCollection layers = element.Layers;
				if (layers != null && layers.Contains(Owner))
					layers.Remove(Owner);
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
			ReadOwner(archive);
		}

		/// <summary>
		/// Writes the owner layer after the elements.
		/// </summary>
		[Description("Serializes extra data for the collection.")]
		protected override void SerializeExtraData(StructuredSerializationArchive archive)
		{
			base.SerializeExtraData(archive);
			WriteOwner(archive);
		}

		/// <summary>
		/// Throws when the layer is locked while it belongs to a document.
		/// </summary>
		private void CheckLocked()
		{
			if (Owner.Locked && Owner.Root is Document)
				throw new Exception("The layer is locked: elements cannot be added to it or removed from it");
		}

		#endregion
	}
}
