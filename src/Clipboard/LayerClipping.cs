using System;
using System.ComponentModel;
using System.Collections;

using IxdaLio.DrariRix.Actions;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Clipboard
{
	/// <summary>
	/// Layer Clipping class.
	/// </summary>
	[Description("Layer Clipping class.")]
	public class LayerClipping : DocumentClipping, ICloneable
	{
		/// <summary>
		/// The layer clipping data collection of layers for this clipping.
		/// </summary>
		[Description("The layer clipping data collection of layers for this clipping.")]
		LayerClippingDataCollection layers;

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public LayerClipping() : base(DocumentClippingType.Layer)
		{}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected LayerClipping(StructuredDeserializationArchive archive) : base(archive)
		{}

		/// <summary>
		/// Checks whether copying the selections or active portions from the document is allowed.
		/// </summary>
		[Description("Checks whether copying the selections or active portions from the document is allowed.")]
		public override bool CanCopyFromDocument(Document document)
		{
			// Layer clippings are built only from explicit layers through CopyLayer, CutLayer and
			// their plural forms; the document-level operations are always refused.
			return false;
		}

		/// <summary>
		/// Checks whether copying the layer is allowed.
		/// </summary>
		[Description("Checks whether copying the layer is allowed.")]
		public static bool CanCopyLayer(Layer layer)
		{
			if (layer == null)
				return false;

			return true;
		}
		/// <summary>
		/// Checks whether copying the layers is allowed.
		/// </summary>
		[Description("Checks whether copying the layers is allowed.")]
		public static bool CanCopyLayers(SimpleLayerCollection layers)
		{
			if (layers == null)
				return false;

			// An empty collection is refused, so a copy never produces a clipping with no layers.
			if (layers.Count == 0)
				return false;

			foreach (Layer layer in layers)
			{
				if (!CanCopyLayer(layer))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Checks whether cutting the selections or active portions from the document is allowed.
		/// </summary>
		[Description("Checks whether cutting the selections or active portions from the document is allowed.")]
		public override bool CanCutFromDocument(Document document)
		{
			return false;
		}

		/// <summary>
		/// Checks whether cutting the layer is allowed.
		/// </summary>
		[Description("Checks whether cutting the layer is allowed.")]
		public static bool CanCutLayer(Layer layer)
		{
			if (layer == null)
				return false;

			// Locked layers can be copied, but they cannot be cut or deleted.
			if (layer.Locked)
				return false;

			return true;
		}
		/// <summary>
		/// Checks whether cutting the layers is allowed.
		/// </summary>
		[Description("Checks whether cutting the layers is allowed.")]
		public static bool CanCutLayers(SimpleLayerCollection layers)
		{
			if (layers == null)
				return false;

			if (layers.Count == 0)
				return false;

			foreach (Layer layer in layers)
			{
				if (!CanCutLayer(layer))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Checks whether the selections or active portions can be deleted from the document.
		/// </summary>
		[Description("Checks whether the selections or active portions can be deleted from the document.")]
		public override bool CanDeleteFromDocument(Document document)
		{
			return false;
		}

		/// <summary>
		/// Checks whether deleting the layer is allowed.
		/// </summary>
		[Description("Checks whether deleting the layer is allowed.")]
		public static bool CanDeleteLayer(Layer layer)
		{
			if (layer == null)
				return false;

			if (layer.Locked)
				return false;

			return true;
		}
		/// <summary>
		/// Checks whether deleting the layers is allowed.
		/// </summary>
		[Description("Checks whether deleting the layers is allowed.")]
		public static bool CanDeleteLayers(SimpleLayerCollection layers)
		{
			if (layers == null)
				return false;

			if (layers.Count == 0)
				return false;

			foreach (Layer layer in layers)
			{
				if (!CanDeleteLayer(layer))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Checks whether the clipping can be pasted to the document.
		/// </summary>
		[Description("Checks whether the clipping can be pasted to the document.")]
		public override bool CanPasteToDocument(Document document)
		{
			if (document == null)
				return false;

			return CanPasteToPage(document.ActivePage);
		}
		/// <summary>
		/// Checks whether the clipping can be pasted to the page.
		/// </summary>
		[Description("Checks whether the clipping can be pasted to the page.")]
		public virtual bool CanPasteToPage(Page page)
		{
			if (page == null)
				return false;

			if (page.Document == null)
				return false;

			// A clipping that has never been filled, or was cleared by DeleteLayer, cannot be
			// pasted.
			if (layers == null)
				return false;

			return true;
		}

		/// <summary>
		/// Implements ICloneable.Clone to allow cloning of document clippings.
		/// </summary>
		[Description("Implements ICloneable.Clone to allow cloning of document clippings.")]
		public override object Clone()
		{
			LayerClipping clipping = new LayerClipping();
			// The clone always gets a non-null collection, even when the source is empty, so a
			// clone of an unfilled clipping becomes pasteable with zero layers.
			clipping.layers = new LayerClippingDataCollection();
			if (layers != null)
			{
				foreach (LayerClippingData layer in layers)
 				{
					clipping.layers.Add(layer.Clone() as LayerClippingData);
				}
			}
			return clipping;
		}

		/// <summary>
		/// Copies the selections or active portions from the document.
		/// </summary>
		[Description("Copies the selections or active portions from the document.")]
		public override void CopyFromDocument(Document document)
		{
			throw new InvalidOperationException("Cannot copy layer clipping from document");
		}
		/// <summary>
		/// Copies the given layer from the document.
		/// </summary>
		[Description("Copies the given layer from the document.")]
		public virtual void CopyLayer(Layer layer)
		{
			if (!CanCopyLayer(layer))
				throw new InvalidOperationException("Cannot copy layer clipping using layer");

			// Copying replaces any earlier contents rather than appending to them.
			layers = new LayerClippingDataCollection();
			layers.Add(layer.GetClippingData());
		}
		/// <summary>
		/// Copies the layers.
		/// </summary>
		[Description("Copies the layers.")]
		public virtual void CopyLayers(SimpleLayerCollection layers)
		{
			if (!CanCopyLayers(layers))
				throw new InvalidOperationException("Cannot copy layer clipping using layers");

			this.layers = new LayerClippingDataCollection();
			foreach (Layer layer in layers)
				this.layers.Add(layer.GetClippingData());
		}

		/// <summary>
		/// Cuts the selections or active portions from the document.
		/// </summary>
		[Description("Cuts the selections or active portions from the document.")]
		public override void CutFromDocument(Document document)
		{
			throw new InvalidOperationException("Cannot cut layer clipping from document");
		}
		/// <summary>
		/// Cuts the given layer from the document.
		/// </summary>
		[Description("Cuts the given layer from the document.")]
		public virtual void CutLayer(Layer layer)
		{
			if (!CanCutLayer(layer))
				throw new InvalidOperationException("Cannot cut layer clipping using layer");

			this.layers = new LayerClippingDataCollection();
			SimpleLayerCollection cutLayers = new SimpleLayerCollection();
			// The clipping data is captured before the layer is deleted, so the clipping keeps the
			// layer's content.
			this.layers.Add(layer.GetClippingData());
			cutLayers.Add(layer);
			PageFunctionality.DeleteLayers(cutLayers);
		}
		/// <summary>
		/// Cuts the layers.
		/// </summary>
		[Description("Cuts the layers.")]
		public virtual void CutLayers(SimpleLayerCollection layers)
		{
			if (!CanCutLayers(layers))
				throw new InvalidOperationException("Cannot cut layer clipping using layers");

			this.layers = new LayerClippingDataCollection();
			foreach (Layer layer in layers)
				this.layers.Add(layer.GetClippingData());
			// All layers are checked before anything is captured or deleted, so one locked layer
			// stops the whole cut.
			PageFunctionality.DeleteLayers(layers);
		}

		/// <summary>
		/// Deletes the selections or active portions from the document.
		/// </summary>
		[Description("Deletes the selections or active portions from the document.")]
		public override void DeleteFromDocument(Document document)
		{
			throw new InvalidOperationException("Cannot delete layer clipping from document");
		}
		/// <summary>
		/// Deletes the given layer from the document.
		/// </summary>
		[Description("Deletes the given layer from the document.")]
		public virtual void DeleteLayer(Layer layer)
		{
			if (!CanDeleteLayer(layer))
				throw new InvalidOperationException("Cannot delete layer clipping using layer");

			// Deleting also empties this clipping, leaving it unpasteable until it is copied
			// again.
			this.layers = null;
			// Setting Page to null is what detaches the layer from its page.
			layer.Page = null;
		}
		/// <summary>
		/// Deletes the layers.
		/// </summary>
		[Description("Deletes the layers.")]
		public virtual void DeleteLayers(SimpleLayerCollection layers)
		{
			if (!CanDeleteLayers(layers))
				throw new InvalidOperationException("Cannot delete layer clipping using layers");

			this.layers = null;
			foreach (Layer layer in layers)
				layer.Page = null;
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			// The base data is read first, then the version. This order must match Serialize
			// exactly.
			base.Deserialize (archive);

			// Read the version.
			archive.ReadVersion(1, 0, 0, 0);

			// Read the layer clipping data.
			if (archive.ReadBoolean() == true)
			{
				// The count is present only when the flag is true; a false flag leaves layers
				// null, so an unfilled clipping survives the round trip.
				int count = archive.ReadInt32();

				layers = new LayerClippingDataCollection();
				for (int index = 0; index < count; index++)
					layers.Add(archive.ReadObject() as LayerClippingData);
			}
		}

		/// <summary>
		/// Pastes the clipping to the document.
		/// </summary>
		[Description("Pastes the clipping to the document.")]
		public override ArrayList PasteToDocument(Document document)
		{
			if (!CanPasteToDocument(document))
				throw new InvalidOperationException("Cannot paste layer clipping to document");

			// The paste starts at position zero on the active page.
			int index = 0;
			return PasteToPage(document.ActivePage, ref index);
		}
		/// <summary>
		/// Pastes the clipping to the page.
		/// </summary>
		[Description("Pastes the clipping to the page.")]
		public virtual ArrayList PasteToPage(Page page, ref int index)
		{
			if (!CanPasteToPage(page))
				throw new InvalidOperationException("Cannot paste layer clipping to page");

			// Turn off updates.
			page.Layers.DelayCollectionChangedEvent(true, true);

			ArrayList pastedLayers = new ArrayList();
			try
			{
				foreach (LayerClippingData layer in layers)
					pastedLayers.Add(layer.Paste(page, ref index));
			}
			finally
			{
				// Turn on updates.
				page.Layers.DelayCollectionChangedEvent(false, true);
			}

			return pastedLayers;
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize (archive);

			// Write the version.
			archive.WriteVersion(1, 0, 0, 0);

			// Write the layer clipping data.
			archive.Write(layers != null);
			if (layers != null)
			{
				archive.Write(layers.Count);
				foreach (LayerClippingData layer in layers)
					archive.WriteObject(layer);
			}
		}

		/// <summary>
		/// The LayerClippingDataCollection of layers for this clipping.
		/// </summary>
		[Description("The LayerClippingDataCollection of layers for this clipping.")]
		[MergableProperty(false)]
		public LayerClippingDataCollection Layers
		{
			get
			{
				return layers;
			}
		}
	}
}
