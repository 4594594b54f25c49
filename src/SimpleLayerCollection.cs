using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix {
    /// <summary>
    /// The simple layer collection class.
    /// </summary>
    public sealed class SimpleLayerCollection :
        CollectionBase,
        ICloneable,
        IInlineSerialization {
        #region Private class members
        /// <summary>
        /// The deserializing flag for deserialization.
        /// </summary>
        [Description(
            "The deserializing flag for deserialization.")]
        private Boolean deserializing;
        #endregion

        #region Public events
        /// <summary>
        /// The collection changed event for the collection.
        /// </summary>
        public event CollectionChangeEventHandler CollectionChanged;

        /// <summary>
        /// The collection changing event for the collection.
        /// </summary>
        public event CollectionChangeEventHandler CollectionChanging;
        #endregion

        #region Public constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public SimpleLayerCollection() {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="layer">
        /// The layer to add to the simple layer collection.
        /// </param>
        public SimpleLayerCollection(Layer layer) {
            // Goes through Add, so subscribers attached later never see this first layer.
            Add(layer);
        }
        #endregion

        #region Private constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="archive">
        /// The archive to get the simple layer collection information
        /// from.
        /// </param>
        [Description(
            "Constructor.")]
        private SimpleLayerCollection(
            StructuredDeserializationArchive archive) {
        }
        #endregion

        #region Public constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="layers">
        /// The layers to add to the simple layer collection.
        /// </param>
        public SimpleLayerCollection(
            ICollection layers) {
            // The check is needed because a null source would fail at the foreach with a less
            // clear exception.
            if (layers == null) {
                throw new ArgumentNullException(
                    "layers");
            }
            // Each item is cast to Layer. An item of another type throws InvalidCastException, and
            // the layers added before it stay in the collection.
            foreach (Layer layer in layers) {
                Add(layer);
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Adds a layer to the collection.
        /// </summary>
        /// <param name="layer">
        /// The layer to add.
        /// </param>
        /// <returns>
        /// Returns the index of the layer in the collection. If the 
        /// collection already contains the layer, the return value is 
        /// the index of the layer as well.
        /// </returns>
        public Int32 Add(
            Layer layer) {
            // CollectionChanging is raised before the list changes. An exception thrown by a
            // handler cancels the add.
            RaiseCollectionChangingEvent(
                CollectionChangeAction.Add, 
                layer);
            // Duplicates are accepted. The return value is the new last index, for example 3 when
            // the collection held 3 layers.
            Int32 value = List.Add(layer);
            RaiseCollectionChangedEvent(
                CollectionChangeAction.Add, 
                layer);
            return value;
        }

        /// <summary>
        /// Removes all the elements from the collection.
        /// </summary>
        public new void Clear() {
            // An empty collection raises no events. Otherwise one Refresh pair with a null element
            // covers the whole clear.
            if (Count != 0) {
                RaiseCollectionChangingEvent(
                    CollectionChangeAction.Refresh, 
                    null);
                base.Clear();
                RaiseCollectionChangedEvent(
                    CollectionChangeAction.Refresh,
                    null);
            }
        }

        /// <summary>
        /// Creates a copy of the simple layer collection.
        /// </summary>
        /// <returns>
        /// Returns a copy of the simple layer collection.
        /// </returns>
        public Object Clone() {
            // The copy is shallow, shares the Layer references, and has no event subscribers.
            SimpleLayerCollection value =
                new SimpleLayerCollection();
            foreach (Layer layer in this) {
                value.Add(layer);
            }
            return value;
        }

        /// <summary>
        /// Determines whether a layer is in the collection.
        /// </summary>
        /// <param name="layer">
        /// The layer to look for.
        /// </param>
        /// <returns>
        /// Returns true if the layer is in the collection, otherwise 
        /// returns false.
        /// </returns>
        public Boolean Contains(
            Layer layer) {
            // Membership is decided by Equals on Layer.
            return List.Contains(layer);
        }

        /// <summary>
        /// Copies a collection to an array, starting at a particular index.
        /// </summary>
        /// <param name="array">
        /// The one-dimensional array that is the destination of the elements 
        /// copied from collection. The array must have zero-based indexing.
        /// </param>
        /// <param name="index">
        /// The zero-based index in array at which copying begins.
        /// </param>
        public void CopyTo(
            Layer[] array,
            Int32 index) {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// Deserializes the simple layer collection using the given 
        /// structured deserialization archive.
        /// </summary>
        /// <param name="archive">
        /// The structured deserialization archive to get the state of the 
        /// simple layer collection from.
        /// </param>
        [Description(
            "Deserializes the object using the given archive.")]
        public void Deserialize(
            StructuredDeserializationArchive archive) {
            // The version, the count and then the objects must be read in the same order that
            // Serialize writes them. A layout change needs a new version number in both places.
            archive.ReadVersion(
                1, 
                0, 
                0, 
                0);
            Int32 count = archive.ReadInt32();
            // Writing to InnerList bypasses the CollectionBase hooks and this class's events, so
            // loading raises nothing.
            InnerList.Clear();
            for (Int32 i = 0; i < count; i++) {
                // Objects are stored uncast. A non-Layer object reads back as null through the
                // indexer.
                InnerList.Add(archive.ReadObject());
            }
        }

        /// <summary>
        /// Determines the index of a layer in the collection.
        /// </summary>
        /// <param name="layer">
        /// The layer to look for.
        /// </param>
        /// <returns>
        /// Returns the index of the layer if it is in the collection, 
        /// otherwise returns -1.
        /// </returns>
        public Int32 IndexOf(
            Layer layer) {
            // Returns the first match found by Equals, or -1.
            return List.IndexOf(layer);
        }

        /// <summary>
        /// Inserts a layer in the collection at a particular index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which to insert the layer.
        /// </param>
        /// <param name="layer">
        /// The layer to insert.
        /// </param>
        public void Insert(
            Int32 index,
            Layer layer) {
            RaiseCollectionChangingEvent(
                CollectionChangeAction.Add,
                layer);
            // An index outside 0..Count throws here, after CollectionChanging has already been
            // raised.
            List.Insert(index, layer);
            RaiseCollectionChangedEvent(
                CollectionChangeAction.Add,
                layer);

        }

        /// <summary>
        /// Raises the collection changed event for the collection.
        /// </summary>
        /// <param name="action">
        /// The action to complete before raising the collection changed event.
        /// </param>
        /// <param name="element">
        /// The element to raise the collection changed event with.
        /// </param>
        private void RaiseCollectionChangedEvent(
            CollectionChangeAction action,
            Layer element) {
            // Both raise helpers are silent while Deserializing is true.
            if (!Deserializing && 
                CollectionChanged != null) {
                CollectionChangeEventArgs e = 
                    new CollectionChangeEventArgs(
                    action, 
                    element);
                CollectionChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the collection changing event for the collection.
        /// </summary>
        /// <param name="action">
        /// The action to complete before raising the collection changing event.
        /// </param>
        /// <param name="element">
        /// The element to raise the collection changing event with.
        /// </param>
        private void RaiseCollectionChangingEvent(
            CollectionChangeAction action,
            Layer element) {
            if (!Deserializing && 
                CollectionChanging != null) {
                CollectionChangeEventArgs e = 
                    new CollectionChangeEventArgs(
                    action, 
                    element);
                CollectionChanging(this, e);
            }
        }

        /// <summary>
        /// Removes a layer from the collection.
        /// </summary>
        /// <param name="layer">
        /// The layer to remove.
        /// </param>
        public void Remove(
            Layer layer) {
            // Removing a layer that is absent raises no events.
            if (Contains(layer)) {
                RaiseCollectionChangingEvent(
                    CollectionChangeAction.Remove,
                    layer);
                // Only the first matching occurrence is removed.
                List.Remove(layer);
                RaiseCollectionChangedEvent(
                    CollectionChangeAction.Remove,
                    layer);
            }
        }

        /// <summary>
        /// Removes the collection layer at a particular index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the layer to remove.
        /// </param>
        public new void RemoveAt(
            Int32 index) {
            // The layer is fetched before removal so that both events can carry it. A bad index
            // throws here, before any event.
            Layer layer = this[index];
            RaiseCollectionChangingEvent(
                CollectionChangeAction.Remove,
                layer);
            base.RemoveAt(index);
            RaiseCollectionChangedEvent(
                CollectionChangeAction.Remove,
                layer);
        }

        /// <summary>
        /// Serializes the simple layer collection using the given 
        /// structured serialization archive.
        /// </summary>
        /// <param name="archive">
        /// The structured serialization archive to place the state of the 
        /// simple layer collection in.
        /// </param>
        [Description(
            "Serializes the object using the given archive.")]
        public void Serialize(
            StructuredSerializationArchive archive) {
            // This layout must mirror Deserialize: the version, then the count, then each layer in
            // index order.
            archive.WriteVersion(
                1, 
                0, 
                0, 
                0);
            // Count precedes the objects so that the reader knows how many follow.
            archive.Write(Count);
            foreach (Layer layer in InnerList) {
                archive.WriteObject(layer);
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        /// The deserializing flag for the object.
        /// </summary>
        [Browsable(false)]
        [Description(
            "The deserializing flag for the object.")]
        public Boolean Deserializing {
            get {
                return deserializing;
            }
            
            // Nothing resets this flag automatically. The caller that sets it must clear it again.
            set {
                deserializing = value;
            }
        }

        /// <summary>
        /// The layer at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the layer.
        /// </param>
        [Description(
            "The layer at the specified index.")]
        public Layer this[Int32 index] {
            get {
                // A stored object that is not a Layer reads back as null instead of throwing.
                return (List[index] as Layer);
            }
            set {
                // Reading the current item first throws for any index outside 0..Count-1, before
                // any event.
                Layer previous = this[index];
                if (index == Count) {
                    RaiseCollectionChangingEvent(
                        CollectionChangeAction.Add, 
                        value);
                }
                else if (previous != value) {
                    RaiseCollectionChangingEvent(
                        CollectionChangeAction.Refresh,
                        value);
                }
                List[index] = value;
                // CollectionChanged mirrors CollectionChanging: a slot reports Refresh only when
                // the reference differs.
                if (index == Count) {
                    RaiseCollectionChangedEvent(
                        CollectionChangeAction.Add,
                        value);
                }
                else if (previous != value) {
                    RaiseCollectionChangedEvent(
                        CollectionChangeAction.Refresh,
                        value);
                }
            }
        }
        #endregion
    }
}
