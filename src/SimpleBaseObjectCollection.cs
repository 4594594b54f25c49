using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix {
    /// <summary>
    /// The simple base object collection class.
    /// </summary>
    public sealed class SimpleBaseObjectCollection :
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
        public SimpleBaseObjectCollection() {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="baseObject">
        /// The base object to add to the simple base object collection.
        /// </param>
        public SimpleBaseObjectCollection(BaseObject baseObject) {
            // Goes through Add, so subscribers attached later never see this first item. Only this
            // instance's own handlers could run, and a new instance has none.
            Add(baseObject);
        }
        #endregion

        #region Private constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="archive">
        /// The archive to get the simple base object collection information
        /// from.
        /// </param>
        [Description(
            "Constructor.")]
        private SimpleBaseObjectCollection(
            StructuredDeserializationArchive archive) {
        }
        #endregion

        #region Public constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="baseObjects">
        /// The base objects collection to add to the simple base object
        /// collection.
        /// </param>
        public SimpleBaseObjectCollection(
            ICollection baseObjects) {
            // The check is needed because a null source would fail at the foreach with a less
            // clear exception.
            if (baseObjects == null) {
                throw new ArgumentNullException(
                    "baseObjects");
            }
            // Each item is cast to BaseObject. An item of another type throws
            // InvalidCastException, and the items added before it stay in the collection.
            foreach (BaseObject baseObject in baseObjects) {
                Add(baseObject);
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Adds a base object to the collection.
        /// </summary>
        /// <param name="baseObject">
        /// The base object to add.
        /// </param>
        /// <returns>
        /// Returns the index of the base object in the collection. If the 
        /// collection already contains the base object, the return value is 
        /// the index of the base object as well.
        /// </returns>
        public Int32 Add(
            BaseObject baseObject) {
            // CollectionChanging is raised before the list is touched, so a handler sees the old
            // contents. An exception thrown there cancels the add.
            RaiseCollectionChangingEvent(
                CollectionChangeAction.Add, 
                baseObject);
            // Going through List runs the CollectionBase insert hooks. Duplicates are not
            // rejected, so adding the same object twice stores it twice. The return value is the
            // new last index, for example 3 when the collection held 3 items.
            Int32 value = List.Add(baseObject);
            // CollectionChanged is raised only after the store succeeded, so handlers see the item
            // in place.
            RaiseCollectionChangedEvent(
                CollectionChangeAction.Add, 
                baseObject);
            return value;
        }

        /// <summary>
        /// Removes all the elements from the collection.
        /// </summary>
        public new void Clear() {
            // An empty collection raises no events at all. Otherwise one Refresh pair with a null
            // element stands for the whole clear, not one Remove per item.
            if (Count != 0) {
                RaiseCollectionChangingEvent(
                    CollectionChangeAction.Refresh, 
                    null);
                // base.Clear empties the list with no per-item Remove events.
                base.Clear();
                RaiseCollectionChangedEvent(
                    CollectionChangeAction.Refresh,
                    null);
            }
        }

        /// <summary>
        /// Creates a copy of the simple base object collection.
        /// </summary>
        /// <returns>
        /// Returns a copy of the simple base object collection.
        /// </returns>
        public Object Clone() {
            // The copy is shallow: it holds the same BaseObject references. It starts with no
            // event subscribers, and its Deserializing flag is false.
            SimpleBaseObjectCollection value =
                new SimpleBaseObjectCollection();
            foreach (BaseObject baseObject in this) {
                value.Add(baseObject);
            }
            return value;
        }

        /// <summary>
        /// Determines whether a base object is in the collection.
        /// </summary>
        /// <param name="baseObject">
        /// The base object to look for.
        /// </param>
        /// <returns>
        /// Returns true if the base object is in the collection, otherwise 
        /// returns false.
        /// </returns>
        public Boolean Contains(
            BaseObject baseObject) {
            // Lookup uses Equals, so an overridden Equals on BaseObject decides membership.
            return List.Contains(baseObject);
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
            BaseObject[] array,
            Int32 index) {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// Deserializes the simple base object collection using the given 
        /// structured deserialization archive.
        /// </summary>
        /// <param name="archive">
        /// The structured deserialization archive to get the state of the 
        /// simple base object collection from.
        /// </param>
        [Description(
            "Deserializes the object using the given archive.")]
        public void Deserialize(
            StructuredDeserializationArchive archive) {
            // The version, the count and then the objects must be read in the same order that
            // Serialize writes them. Changing the written layout needs a new version number here
            // and in Serialize.
            archive.ReadVersion(
                1, 
                0, 
                0, 
                0);
            // The count comes from the archive and drives the loop below. A count of 0 leaves the
            // collection empty.
            Int32 count = archive.ReadInt32();
            // InnerList bypasses the CollectionBase hooks and this class's events. Loading
            // therefore raises nothing, whatever the Deserializing flag is set to.
            InnerList.Clear();
            for (Int32 i = 0; i < count; i++) {
                // Each object is stored as the archive returns it, with no BaseObject cast at this
                // point. A wrong type only shows up later, when the indexer's "as" cast yields
                // null.
                InnerList.Add(archive.ReadObject());
            }
        }

        /// <summary>
        /// Determines the index of a base object in the collection.
        /// </summary>
        /// <param name="baseObject">
        /// The base object to look for.
        /// </param>
        /// <returns>
        /// Returns the index of the base object if it is in the collection, 
        /// otherwise returns -1.
        /// </returns>
        public Int32 IndexOf(
            BaseObject baseObject) {
            // Returns the first match found by Equals, or -1. Later duplicates are not reported.
            return List.IndexOf(baseObject);
        }

        /// <summary>
        /// Inserts a base object in the collection at a particular index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which to insert the base object.
        /// </param>
        /// <param name="baseObject">
        /// The base object to insert.
        /// </param>
        public void Insert(
            Int32 index,
            BaseObject baseObject) {
            // Insert reports Add in the same way as Add does, so subscribers cannot tell an append
            // from an insert by the action alone.
            RaiseCollectionChangingEvent(
                CollectionChangeAction.Add,
                baseObject);
            // An index outside 0..Count throws here, after CollectionChanging has already been
            // raised but before CollectionChanged.
            List.Insert(index, baseObject);
            RaiseCollectionChangedEvent(
                CollectionChangeAction.Add,
                baseObject);

        }

        /// <summary>
        /// Removes a base object from the collection.
        /// </summary>
        /// <param name="baseObject">
        /// The base object to remove.
        /// </param>
        public void Remove(
            BaseObject baseObject) {
            // Removing an object that is absent is a silent no-op and raises no events.
            if (Contains(baseObject)) {
                RaiseCollectionChangingEvent(
                    CollectionChangeAction.Remove,
                    baseObject);
                // Only the first matching occurrence is removed when the object is stored more
                // than once.
                List.Remove(baseObject);
                RaiseCollectionChangedEvent(
                    CollectionChangeAction.Remove,
                    baseObject);
            }
        }

        /// <summary>
        /// Removes the collection base object at a particular index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the base object to remove.
        /// </param>
        public new void RemoveAt(
            Int32 index) {
            // The item is fetched before removal so that both events can carry it. An index out of
            // range throws here, before any event is raised.
            BaseObject baseObject = this[index];
            RaiseCollectionChangingEvent(
                CollectionChangeAction.Remove,
                baseObject);
            base.RemoveAt(index);
            RaiseCollectionChangedEvent(
                CollectionChangeAction.Remove,
                baseObject);
        }

        /// <summary>
        /// Serializes the simple base object collection using the given 
        /// structured serialization archive.
        /// </summary>
        /// <param name="archive">
        /// The structured serialization archive to place the state of the 
        /// simple base object collection in.
        /// </param>
        [Description(
            "Serializes the object using the given archive.")]
        public void Serialize(
            StructuredSerializationArchive archive) {
            // This layout must mirror Deserialize: the version, then the count, then each object
            // in index order.
            archive.WriteVersion(
                1, 
                0, 
                0, 
                0);
            // Count is written first so that the reader knows how many objects follow.
            archive.Write(Count);
            // Iterating InnerList writes the stored references directly, including any duplicates
            // and nulls.
            foreach (BaseObject baseObject in InnerList) {
                archive.WriteObject(baseObject);
            }
        }
        #endregion

        #region Private methods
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
            BaseObject element) {
            // Both raise helpers are silent while Deserializing is true, so the owner can set the
            // flag around a bulk load to mute subscribers.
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
            BaseObject element) {
            // This check mirrors the one in the changed-event helper. A change applied while the
            // flag is set is never reported later, either.
            if (!Deserializing && 
                CollectionChanging != null) {
                CollectionChangeEventArgs e = 
                    new CollectionChangeEventArgs(
                    action, 
                    element);
                CollectionChanging(this, e);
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
            
            // Nothing here resets the flag automatically. Whoever sets it to true must set it back
            // to false, or every later edit stays unreported.
            set {
                deserializing = value;
            }
        }

        /// <summary>
        /// The base object at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the base object.
        /// </param>
        [Description(
            "The base object at the specified index.")]
        public BaseObject this[Int32 index] {
            get {
                // The "as" cast turns a stored object that is not a BaseObject into null instead
                // of throwing.
                return (List[index] as BaseObject);
            }
            set {
                // Reading the current item first throws ArgumentOutOfRangeException for any index
                // outside 0..Count-1, before any event is raised.
                BaseObject previous = this[index];
                if (index == Count) {
                    RaiseCollectionChangingEvent(
                        CollectionChangeAction.Add, 
                        value);
                }
                else if (previous != value) {
                    // Replacing an item with a different reference reports Refresh and passes the
                    // new value. Assigning the same reference raises no changing event.
                    RaiseCollectionChangingEvent(
                        CollectionChangeAction.Refresh,
                        value);
                }
                List[index] = value;
                // A write at index Count reports Add to CollectionChanged, as the changing event
                // does. Other slots report Refresh only when the reference differs.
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
