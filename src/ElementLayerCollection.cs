using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// The layers an element is assigned to. It is kept in step with the layers' own element
	/// collections: adding a layer here adds the element to the layer, and removing it removes the
	/// element from the layer.
	/// </summary>
	[Editor(typeof(IxdaLio.DrariRix.Design.ElementLayerCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public sealed class ElementLayerCollection : CollectionBase, IDisposable, IInlineSerialization
	{
		#region Private fields

		private Element owner;
		private bool deserializing;
		private bool disposed;

		#endregion

		#region Events

		/// <summary>
		/// Raised after the collection has changed.
		/// </summary>
		public event CollectionChangeEventHandler CollectionChanged;

		/// <summary>
		/// Raised before the collection changes.
		/// </summary>
		public event CollectionChangeEventHandler CollectionChanging;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates an empty collection of the layers of the given element.
		/// </summary>
		public ElementLayerCollection(Element owner)
		{
			this.owner = owner;
		}

		[Description("Constructor.")]
		private ElementLayerCollection(StructuredDeserializationArchive archive)
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Assigns the element to the layer. Returns the index of the layer; a layer already in
		/// the collection is not added twice.
		/// </summary>
		public int Add(Layer layer)
		{
			if (layer == null)
				throw new ArgumentNullException("layer");
			int index = List.IndexOf(layer);
			if (index >= 0)
				return index;
			RaiseCollectionChangingEvent(CollectionChangeAction.Add, layer);
			index = InnerList.Add(layer);
			try
			{
				AddOwnerToLayer(layer);
			}
			catch
			{
				InnerList.RemoveAt(index);
				throw;
			}
			RaiseCollectionChangedEvent(CollectionChangeAction.Add, layer);
			return index;
		}

		/// <summary>
		/// Removes the element from all its layers.
		/// </summary>
		public new void Clear()
		{
			if (Count == 0)
				return;
			RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, null);
			Layer[] layers = new Layer[Count];
			InnerList.CopyTo(layers);
			InnerList.Clear();
			foreach (Layer layer in layers)
				RemoveOwnerFromLayer(layer);
			RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, null);
		}

		public bool Contains(Layer layer)
		{
			return InnerList.Contains(layer);
		}

		public void CopyTo(Layer[] array, int index)
		{
			InnerList.CopyTo(array, index);
		}

		/// <summary>
		/// Releases the collection without touching the layers; used when the element is disposed.
		/// </summary>
		public void Dispose()
		{
			if (!disposed)
			{
				InnerList.Clear();
				CollectionChanged = null;
				CollectionChanging = null;
				owner = null;
				disposed = true;
			}
		}

		public int IndexOf(Layer layer)
		{
			return InnerList.IndexOf(layer);
		}

		/// <summary>
		/// Removes the element from the layer; a layer not in the collection is ignored.
		/// </summary>
		public void Remove(Layer layer)
		{
			int index = InnerList.IndexOf(layer);
			if (index >= 0)
				RemoveAt(index);
		}

		/// <summary>
		/// Removes the element from the layer at the given index.
		/// </summary>
		public new void RemoveAt(int index)
		{
			Layer layer = this[index];
			RaiseCollectionChangingEvent(CollectionChangeAction.Remove, layer);
			InnerList.RemoveAt(index);
			try
			{
				RemoveOwnerFromLayer(layer);
			}
			catch
			{
				InnerList.Insert(index, layer);
				throw;
			}
			RaiseCollectionChangedEvent(CollectionChangeAction.Remove, layer);
		}

		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			archive.ReadVersion(1, 0, 0, 0);
			owner = archive.ReadObject() as Element;
			int count = archive.ReadInt32();
			InnerList.Clear();
			for (int i = 0; i < count; i++)
			{
				Layer layer = archive.ReadObject() as Layer;
				if (layer != null)
					InnerList.Add(layer);
			}
		}

		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			archive.WriteVersion(1, 0, 0, 0);
			archive.WriteObject(owner);
			archive.Write(Count);
			foreach (Layer layer in InnerList)
				archive.WriteObject(layer);
		}

		#endregion

		#region Private methods

		private void AddOwnerToLayer(Layer layer)
		{
			if (owner != null && !Deserializing && !layer.Elements.Contains(owner))
				layer.Elements.Add(owner);
		}

		private void RemoveOwnerFromLayer(Layer layer)
		{
			if (owner != null && !Deserializing && layer.Elements.Contains(owner))
				layer.Elements.Remove(owner);
		}

		private void RaiseCollectionChangedEvent(CollectionChangeAction action, Layer layer)
		{
			if (!Deserializing && CollectionChanged != null)
				CollectionChanged(this, new CollectionChangeEventArgs(action, layer));
		}

		private void RaiseCollectionChangingEvent(CollectionChangeAction action, Layer layer)
		{
			if (!Deserializing && CollectionChanging != null)
				CollectionChanging(this, new CollectionChangeEventArgs(action, layer));
		}

		#endregion

		#region Properties

		[Browsable(false)]
		public bool Deserializing
		{
			get { return deserializing || (owner != null && owner.Deserializing); }
			set { deserializing = value; }
		}

		/// <summary>
		/// Gets the element whose layers these are.
		/// </summary>
		[Browsable(false)]
		public Element Owner
		{
			get { return owner; }
		}

		public Layer this[int index]
		{
			get { return (Layer)InnerList[index]; }
		}

		#endregion
	}
}
