using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix {
    /// <summary>
    /// The simple element collection class.
    /// </summary>
    public sealed class SimpleElementCollection :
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
        public SimpleElementCollection() {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="element">
        /// The element to add to the simple element collection.
        /// </param>
        public SimpleElementCollection(Element element) {
            // Goes through Add, so subscribers attached later never see this first element.
            Add(element);
        }
        #endregion

        #region Private constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="archive">
        /// The archive to get the simple element collection information 
        /// from.
        /// </param>
        [Description(
            "Constructor.")]
        private SimpleElementCollection(
            StructuredDeserializationArchive archive) {
        }
        #endregion

        #region Public constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="elements">
        /// The elements to add to the simple element collection.
        /// </param>
        public SimpleElementCollection(
            ICollection elements) {
            // The check is needed because a null source would fail at the foreach with a less
            // clear exception.
            if (elements == null) {
                throw new ArgumentNullException(
                    "elements");
            }
            // Each item is cast to Element. An item of another type throws InvalidCastException,
            // and the items added before it stay in the collection.
            foreach (Element element in elements) {
                Add(element);
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Adds an element to the collection.
        /// </summary>
        /// <param name="element">
        /// The element to add.
        /// </param>
        /// <returns>
        /// Returns the index of the element in the collection. If the 
        /// collection already contains the element, the return value is 
        /// the index of the element as well.
        /// </returns>
        public Int32 Add(
            Element element) {
            // CollectionChanging is raised before the list is touched, so a handler sees the old
            // contents. An exception thrown there cancels the add.
            RaiseCollectionChangingEvent(
                CollectionChangeAction.Add, 
                element);
            // Duplicates are accepted. The return value is the new last index, for example 3 when
            // the collection held 3 elements.
            Int32 value = List.Add(element);
            RaiseCollectionChangedEvent(
                CollectionChangeAction.Add, 
                element);
            return value;
        }

        /// <summary>
        /// Adds elements to the collection.
        /// </summary>
        /// <param name="elements">
        /// The elements to add.
        /// </param>
        public void AddRange(
            ICollection elements) {
            // Fails before anything is added, so a null argument leaves the collection unchanged.
            if (elements == null) {
                throw new ArgumentNullException(
                    "elements");
            }
            // Each element is added on its own, so subscribers get one Add pair per element rather
            // than a single batch event. A failure part way through keeps the elements already
            // added.
            foreach (Element element in elements) {
                Add(element);
            }
        }

        /// <summary>
        /// Removes all the elements from the collection.
        /// </summary>
        public new void Clear() {
            // An empty collection raises no events at all. Otherwise one Refresh pair with a null
            // element stands for the whole clear.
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
        /// Creates a copy of the simple element collection.
        /// </summary>
        /// <returns>
        /// Returns a copy of the simple element collection.
        /// </returns>
        public Object Clone() {
            // The copy is shallow, shares the Element references, and has no event subscribers.
            SimpleElementCollection value =
                new SimpleElementCollection();
            foreach (Element element in this) {
                value.Add(element);
            }
            return value;
        }

        /// <summary>
        /// Determines whether an element is in the collection.
        /// </summary>
        /// <param name="element">
        /// The element to look for.
        /// </param>
        /// <returns>
        /// Returns true if the element is in the collection, otherwise 
        /// returns false.
        /// </returns>
        public Boolean Contains(
            Element element) {
            // Membership is decided by Equals on Element.
            return List.Contains(element);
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
            Element[] array,
            Int32 index) {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// Deserializes the simple element collection using the given 
        /// structured deserialization archive.
        /// </summary>
        /// <param name="archive">
        /// The structured deserialization archive to get the state of the 
        /// simple element collection from.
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
            // The count comes from the archive. A count of 0 leaves the collection empty.
            Int32 count = archive.ReadInt32();
            // Writing to InnerList bypasses the CollectionBase hooks and this class's events, so
            // loading raises nothing.
            InnerList.Clear();
            for (Int32 i = 0; i < count; i++) {
                // Objects are stored uncast. A non-Element object reads back as null through the
                // indexer.
                InnerList.Add(archive.ReadObject());
            }
        }

        /// <summary>
        /// Determines the index of an element in the collection.
        /// </summary>
        /// <param name="element">
        /// The element to look for.
        /// </param>
        /// <returns>
        /// Returns the index of the element if it is in the collection, 
        /// otherwise returns -1.
        /// </returns>
        public Int32 IndexOf(
            Element element) {
            // Returns the first match found by Equals, or -1.
            return List.IndexOf(element);
        }

        /// <summary>
        /// Inserts an element in the collection at a particular index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which to insert the element.
        /// </param>
        /// <param name="element">
        /// The element to insert.
        /// </param>
        public void Insert(
            Int32 index,
            Element element) {
            // Insert reports Add, the same action that Add uses.
            RaiseCollectionChangingEvent(
                CollectionChangeAction.Add,
                element);
            // An index outside 0..Count throws here, after CollectionChanging has already been
            // raised.
            List.Insert(index, element);
            RaiseCollectionChangedEvent(
                CollectionChangeAction.Add,
                element);
        }

        /// <summary>
        /// Inserts elements in the collection at a particular index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which to insert the elements.
        /// </param>
        /// <param name="elements">
        /// The elements to insert.
        /// </param>
        public void InsertRange(
            Int32 index,
            ICollection elements) {
            // Fails before anything is inserted, so a null argument leaves the collection
            // unchanged.
            if (elements == null) {
                throw new ArgumentNullException(
                    "elements");
            }
            foreach (Element element in elements) {
                // Advancing the index keeps the source order. For example, inserting A,B,C at
                // index 2 places them at 2, 3 and 4.
                Insert(index, element);
                index++;
            }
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
            Element element) {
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
            Element element) {
            // This mirrors the changed-event helper. Nothing is queued for later while events are
            // muted.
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
        /// Removes an element from the collection.
        /// </summary>
        /// <param name="element">
        /// The element to remove.
        /// </param>
        public void Remove(
            Element element) {
            // Removing an element that is absent raises no events.
            if (Contains(element)) {
                RaiseCollectionChangingEvent(
                    CollectionChangeAction.Remove,
                    element);
                // Only the first matching occurrence is removed.
                List.Remove(element);
                RaiseCollectionChangedEvent(
                    CollectionChangeAction.Remove,
                    element);
            }
        }

        /// <summary>
        /// Removes the collection element at a particular index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the element to remove.
        /// </param>
        public new void RemoveAt(
            Int32 index) {
            // The element is fetched before removal so that both events can carry it. A bad index
            // throws here, before any event.
            Element element = this[index];
            RaiseCollectionChangingEvent(
                CollectionChangeAction.Remove,
                element);
            base.RemoveAt(index);
            RaiseCollectionChangedEvent(
                CollectionChangeAction.Remove,
                element);
        }

        /// <summary>
        /// Removes a range of elements from the collection.
        /// </summary>
        /// <param name="index">
        /// The zero-based starting index of the elements to remove.
        /// </param>
        /// <param name="count">
        /// The number of items to remove.
        /// </param>
        public void RemoveRange(
            Int32 index, 
            Int32 count) {
            // The loop bound is fixed at the start, so it runs count times. Each pass removes at
            // the same index, because later items shift down. For example, index 2 and count 3
            // remove the original items 2, 3 and 4, and each removal raises its own Remove pair. A
            // count of 0 or less removes nothing.
            for (Int32 i = index; i < (index + count); i++) {
                RemoveAt(index);
            }
        }

        /// <summary>
        /// Serializes the simple element collection using the given 
        /// structured serialization archive.
        /// </summary>
        /// <param name="archive">
        /// The structured serialization archive to place the state of the 
        /// simple element collection in.
        /// </param>
        [Description(
            "Serializes the object using the given archive.")]
        public void Serialize(
            StructuredSerializationArchive archive) {
            // This layout must mirror Deserialize: the version, then the count, then each element
            // in index order.
            archive.WriteVersion(
                1, 
                0, 
                0, 
                0);
            // Count precedes the objects so that the reader knows how many follow.
            archive.Write(Count);
            foreach (Element element in InnerList) {
                archive.WriteObject(element);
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
            
            // Nothing resets this flag automatically. The caller that sets it to true must clear
            // it again.
            set {
                deserializing = value;
            }
        }

        /// <summary>
        /// The element at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the element.
        /// </param>
        [Description(
            "The element at the specified index.")]
        public Element this[Int32 index] {
            get {
                // A stored object that is not an Element reads back as null instead of throwing.
                return (List[index] as Element);
            }
            set {
                // Reading the current item first throws for any index outside 0..Count-1, before
                // any event.
                Element previous = this[index];
                if (index == Count) {
                    RaiseCollectionChangingEvent(
                        CollectionChangeAction.Add, 
                        value);
                }
                else if (previous != value) {
                    // Unlike the changed event below, the changing event passes the element being
                    // replaced, not the new one.
                    RaiseCollectionChangingEvent(
                        CollectionChangeAction.Refresh,
                        previous);
                }
                List[index] = value;
                // CollectionChanged mirrors CollectionChanging: any slot reports Refresh only when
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
