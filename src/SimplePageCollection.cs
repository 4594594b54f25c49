using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix {
    /// <summary>
    /// The simple page collection class.
    /// </summary>
    public sealed class SimplePageCollection :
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
        public SimplePageCollection() {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="page">
        /// The page to add to the simple page collection.
        /// </param>
        public SimplePageCollection(Page page) {
            // Goes through Add, so subscribers attached later never see this first page.
            Add(page);
        }
        #endregion

        #region Private constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="archive">
        /// The archive to get the simple page collection information
        /// from.
        /// </param>
        [Description(
            "Constructor.")]
        private SimplePageCollection(
            StructuredDeserializationArchive archive) {
        }
        #endregion

        #region Public constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pages">
        /// The pages to add to the simple page collection.
        /// </param>
        public SimplePageCollection(
            ICollection pages) {
            // The check is needed because a null source would fail at the foreach with a less
            // clear exception.
            if (pages == null) {
                throw new ArgumentNullException(
                    "pages");
            }
            // Each item is cast to Page. An item of another type throws InvalidCastException, and
            // the pages added before it stay in the collection.
            foreach (Page page in pages) {
                Add(page);
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Adds a page to the collection.
        /// </summary>
        /// <param name="page">
        /// The page to add.
        /// </param>
        /// <returns>
        /// Returns the index of the page in the collection. If the 
        /// collection already contains the page, the return value is 
        /// the index of the page as well.
        /// </returns>
        public Int32 Add(
            Page page) {
            // CollectionChanging is raised before the list changes. An exception thrown by a
            // handler cancels the add.
            RaiseCollectionChangingEvent(
                CollectionChangeAction.Add, 
                page);
            // Duplicates are accepted. The return value is the new last index, for example 3 when
            // the collection held 3 pages.
            Int32 value = List.Add(page);
            RaiseCollectionChangedEvent(
                CollectionChangeAction.Add, 
                page);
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
        /// Creates a copy of the simple page collection.
        /// </summary>
        /// <returns>
        /// Returns a copy of the simple page collection.
        /// </returns>
        public Object Clone() {
            // The copy is shallow, shares the Page references, and has no event subscribers.
            SimplePageCollection value =
                new SimplePageCollection();
            foreach (Page page in this) {
                value.Add(page);
            }
            return value;
        }

        /// <summary>
        /// Determines whether a page is in the collection.
        /// </summary>
        /// <param name="page">
        /// The page to look for.
        /// </param>
        /// <returns>
        /// Returns true if the page is in the collection, otherwise 
        /// returns false.
        /// </returns>
        public Boolean Contains(
            Page page) {
            // Membership is decided by Equals on Page.
            return List.Contains(page);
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
            Page[] array,
            Int32 index) {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// Deserializes the simple page collection using the given 
        /// structured deserialization archive.
        /// </summary>
        /// <param name="archive">
        /// The structured deserialization archive to get the state of the 
        /// simple page collection from.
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
                // Objects are stored uncast. A non-Page object reads back as null through the
                // indexer.
                InnerList.Add(archive.ReadObject());
            }
        }

        /// <summary>
        /// Determines the index of a page in the collection.
        /// </summary>
        /// <param name="page">
        /// The page to look for.
        /// </param>
        /// <returns>
        /// Returns the index of the page if it is in the collection, 
        /// otherwise returns -1.
        /// </returns>
        public Int32 IndexOf(
            Page page) {
            // Returns the first match found by Equals, or -1.
            return List.IndexOf(page);
        }

        /// <summary>
        /// Inserts a page in the collection at a particular index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which to insert the page.
        /// </param>
        /// <param name="page">
        /// The page to insert.
        /// </param>
        public void Insert(
            Int32 index,
            Page page) {
            RaiseCollectionChangingEvent(
                CollectionChangeAction.Add,
                page);
            // An index outside 0..Count throws here, after CollectionChanging has already been
            // raised.
            List.Insert(index, page);
            RaiseCollectionChangedEvent(
                CollectionChangeAction.Add,
                page);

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
            Page element) {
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
            Page element) {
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
        /// Removes a page from the collection.
        /// </summary>
        /// <param name="page">
        /// The page to remove.
        /// </param>
        public void Remove(
            Page page) {
            // Removing a page that is absent raises no events.
            if (Contains(page)) {
                RaiseCollectionChangingEvent(
                    CollectionChangeAction.Remove,
                    page);
                // Only the first matching occurrence is removed.
                List.Remove(page);
                RaiseCollectionChangedEvent(
                    CollectionChangeAction.Remove,
                    page);
            }
        }

        /// <summary>
        /// Removes the collection page at a particular index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the page to remove.
        /// </param>
        public new void RemoveAt(
            Int32 index) {
            // The page is fetched before removal so that both events can carry it. A bad index
            // throws here, before any event.
            Page page = this[index];
            RaiseCollectionChangingEvent(
                CollectionChangeAction.Remove,
                page);
            base.RemoveAt(index);
            RaiseCollectionChangedEvent(
                CollectionChangeAction.Remove,
                page);
        }

        /// <summary>
        /// Serializes the simple page collection using the given 
        /// structured serialization archive.
        /// </summary>
        /// <param name="archive">
        /// The structured serialization archive to place the state of the 
        /// simple page collection in.
        /// </param>
        [Description(
            "Serializes the object using the given archive.")]
        public void Serialize(
            StructuredSerializationArchive archive) {
            // This layout must mirror Deserialize: the version, then the count, then each page in
            // index order.
            archive.WriteVersion(
                1, 
                0, 
                0, 
                0);
            // Count precedes the objects so that the reader knows how many follow.
            archive.Write(Count);
            foreach (Page page in InnerList) {
                archive.WriteObject(page);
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
        /// The page at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the page.
        /// </param>
        [Description(
            "The page at the specified index.")]
        public Page this[Int32 index] {
            get {
                // A stored object that is not a Page reads back as null instead of throwing.
                return (List[index] as Page);
            }
            set {
                // Reading the current item first throws for any index outside 0..Count-1, before
                // any event.
                Page previous = this[index];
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
                // CollectionChanged follows the same rule as CollectionChanging: Refresh is
                // reported only when the reference differs.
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
