using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

using IxdaLio.Serialization;

using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Design;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// <para>
    /// Helper collection class which contains <see cref="Element.Container"/>'s <see cref="IElementContainer.Elements"/>.
    /// </para>
    /// </summary>
    // Attributes
    [PropertyGridFriendlyTypeName("(Collection)")]
    [Editor(typeof(ElementCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public sealed class ContainerElementCollection : BaseObjectCollection, ITraversableHierarchicalObject, IList {



        #region fields
        /// <summary>
        /// An internal dictionary initialized to store elements by their names.
        /// </summary>
        private Hashtable dictionary;
        /// <summary>
        /// An element container that owns this collection.
        /// </summary>
        private IElementContainer owner;
        /// <summary>
        /// If true, internal functions are called while adding/removing/others like explicit implementation to prevent copying memory
        /// out of the internal list (also maintained by base class).
        /// </summary>
        private bool useInterfaceForInsert;
        #endregion

        #region constructors and destructor
        /// <summary>
        /// <para>
        /// Initializes a new instance of the <see cref="ContainerElementCollection"/> class. Creates an empty object.
        /// </para>
        /// </summary>
        // Public
        public ContainerElementCollection()
        {
            // The name lookup is created in every constructor. The indexer, Contains and the
            // insert and remove hooks all read it without a null check.
            dictionary = new Hashtable();
        }

        /// <summary>
        /// <para>
        /// Initializes a new instance of the <see cref="ContainerElementCollection"/> class. Creates an empty object.
        /// </para>
        /// </summary>
        /// <param name="owner">
        /// <para>
        /// The element container that will be the owner of this collection.
        /// </para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="owner"/> is <b>null</b>.
        /// </exception>
        // Public
        public ContainerElementCollection(IElementContainer owner)
        {
            // The dictionary is created before the null check, although a null owner throws
            // straight after.
            dictionary = new Hashtable();

            if (owner == null)
                throw new ArgumentNullException("owner");

            this.owner = owner;
            // The collection takes a name unique among the owner's children, so name-based lookups
            // on the owner do not clash.
            Name = ObjectNameGenerator.CreateUniqueObjectName(this, owner.Object);
        }

        /// <summary>
        /// <para>
        /// Constructor.
        /// </para>
        /// </summary>
        /// <param name="archive">
        /// <para>
        /// Archive to deserialize from.
        /// </para>
        /// </param>
        [Description("Constructor.")]
        // Private
        private ContainerElementCollection(StructuredDeserializationArchive archive) : base(archive)
        {
            // The archive does not store the name lookup. It is rebuilt as items are inserted
            // during DeserializeObjectInfo.
            dictionary = new Hashtable();
        }

        #endregion

        #region public methods
        /// <summary>
        /// <para>
        /// Adds a new element to the end of the internal collection.
        /// </para>
        /// </summary>
        /// <param name="element">
        /// <para>
        /// The element to add.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The zero-based index at which the new element is inserted.
        /// </para>
        /// </returns>
        public int Add(Element element)
        {
            // With an owner, adding goes through the container so its notification events fire.
            // Without one, the element goes straight into the list.
            if (Owner != null)
            {
                // add via element container to trigger notification events
                ElementFunctionality.AddElementToContainer(this.Owner, element, true);
            }
            else
            {
                // InsertInternal is used so that IList.Add/Insert takes the direct path instead of
                // recursing back into Add.
                InsertInternal(Count, element);
            }

            // The index is looked up after adding, because the container path does not return one.
            // This gives -1 if the container did not add the element.
            return IndexOf(element);
        }

        /// <summary>
        /// <para>
        /// Checks if the given element is included in the container.
        /// </para>
        /// </summary>
        /// <param name="element">
        /// <para>
        /// The element to check.
        /// </para>
        /// </param>
        public bool Contains(Element element)
        {
            return List.Contains(element);
        }

        /// <summary>
        /// <para>
        /// Checks if the given element is included in the container.
        /// </para>
        /// </summary>
        /// <param name="name">
        /// <para>
        /// The element name to check.
        /// </para>
        /// </param>
        public bool Contains(string name)
        {
            // This checks names only. Its accuracy depends on the dictionary being kept in step
            // through the insert, remove and rename hooks.
            return dictionary.ContainsKey(name);
        }

        /// <summary>
        /// <para>
        /// Copies the entire collection to a compatible one-dimensional array, starting at the specified index of the target array.
        /// </para>
        /// </summary>
        /// <param name="array">
        /// <para>
        /// The one-dimensional array that is the destination of the elements copied from collection. The array must
        /// have zero-based indexing.
        /// </para>
        /// </param>
        /// <param name="index">
        /// <para>
        /// The zero-based index in <paramref name="array"/> at which copying begins.
        /// </para>
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// <paramref name="array"/> is a <b>null</b> reference.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// <paramref name="index"/> is outside the range of valid indexes for <paramref name="array"/>.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <paramref name="array"/> is multidimensional.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The number of elements in the collection is greater than the available space between
        /// <paramref name="index"/> and the end of <paramref name="array"/>.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// The type of the collection cannot be cast automatically to the type of the destination <paramref name="array"/>.
        /// </para>
        /// </exception>
        public void CopyTo(Element[] array, int index)
        {
            List.CopyTo(array, index);
        }
        #endregion

        #region protected virtual methods
        /// <summary>
        /// <para>
        /// Deserializes the object info part for the collection.
        /// </para>
        /// </summary>
        /// <param name="archive">
        /// <para>
        /// The archive to deserialize from.
        /// </para>
        /// </param>
        [Description("Deserializes the object info part for the collection.")]
        // Protected
        protected override void DeserializeObjectInfo(StructuredDeserializationArchive archive)
        {
            base.DeserializeObjectInfo(archive);

            // The version must match the one written in SerializeObjectInfo.
            archive.ReadVersion(1, 0, 0, 0);

            // The owner is read before the children, because each child is finalized against it
            // below.
            owner = archive.ReadObject() as IElementContainer;

            // The count comes before the children, matching the write order in
            // SerializeObjectInfo.
            int count = archive.ReadInt32();

            // Clear up any existing child nodes to make sure we don't add new ones to the collection.
            Clear();

            // Children are appended in archive order, which keeps the z-order they were saved
            // with.
            for (int i = 0; i < count; i++)
            {
                // A record that is not an Element becomes null, and FinalizeForContainer would
                // then throw.
                Element child = archive.ReadObject() as Element;

                // The direct insert path is used so that loading does not send elements through
                // the container add logic.
                InsertInternal(Count, child);

                // Update the internal information
                child.FinalizeForContainer(owner);
            }
        }

        // Protected
        protected override void ExecuteDispose()
        {
            // The owner is cleared first, so the Clear below runs with no owner and does not send
            // removal callbacks to the container.
            owner = null;

            if (InnerList != null)
            {
                // A snapshot is taken before clearing, so the elements can still be disposed after
                // the list is emptied.
                Element[] items = new Element[Count];
                this.CopyTo(items, 0);
                Clear();

                foreach (Element element in items)
                {
                    element.Dispose();
                }
            }

            // The dictionary is released after Clear, because OnClearComplete still calls
            // dictionary.Clear.
            dictionary = null;
            base.ExecuteDispose();
        }

        /// <summary>
        /// <para>
        /// Gets a type hint that denotes what kind of type can be added to the collection at the given index.
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// Index.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The type of the child object that is expected be added to the collection at the given index.
        /// </para>
        /// </returns>
        // Overrides BaseObjectCollection.GetSupportedChildType
        public override Type GetSupportedChildType(int index)
        {
            // Only index 0 is valid. Any other index throws, because the collection holds a single
            // child type.
            if (index != 0)
                throw new ArgumentOutOfRangeException("index", index, "Only one child type is supported - Element. 'index' must be 0");

            return typeof(Element);
        }

        /// <summary>
        /// <para>
        /// Returns the zero-based index of the first occurrence of a value in the whole collection.
        /// </para>
        /// </summary>
        /// <param name="element">
        /// <para>
        /// The element to locate.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The zero-based index of the first occurrence of <paramref name="element"/> in the whole collection, if found; otherwise, -1.
        /// </para>
        /// </returns>
        // Public
        public int IndexOf(Element element)
        {
            return List.IndexOf(element);
        }

        /// <summary>
        /// <para>
        /// Events that need to be fired when an item has been added to the collection.
        /// </para>
        /// </summary>
        /// <param name="item">
        /// <para>
        /// The object that has just been added.
        /// </para>
        /// </param>
        // Protected
        protected override void InitializeItem(BaseObject item)
        {
            base.InitializeItem(item);

            // The owner is told about every new item so it can track the element.
            if ((Owner != null) && item is Element)
            {
                Element element = item as Element;
                Owner.AddElement(element);
            }
        }

        /// <summary>
        /// <para>
        /// Inserts an element into the collection at the specified 0-based index.
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The zero-based index at which <paramref name="element"/> should be inserted.
        /// </para>
        /// </param>
        /// <param name="element">
        /// <para>
        /// The element to insert.
        /// </para>
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// <paramref name="index"/> is less than zero.
        /// </para>
        /// <para>
        /// -or-
        /// </para>
        /// <para>
        /// <paramref name="index"/> is greater than <see cref="BaseObjectCollection.Count"/>.
        /// </para>
        /// </exception>
        // Public
        public void Insert(int index, Element element)
        {
            // With an owner, the insert goes through the container at the given index so its
            // events fire.
            if (Owner != null)
            {
                // add via element container to trigger notification events
                ElementFunctionality.AddElementToContainer(this.Owner, element, index, true);
            }
            else
            {
                InsertInternal(index, element);
            }
        }

        /// <summary>
        /// This sets the flag that routes IList.Add/Insert into the direct path that runs the
        /// hooks, rather than back into Add/Insert. The finally resets it even if the insert
        /// throws.
        /// </summary>
        internal void InsertInternal(int index, Element element)
        {
            useInterfaceForInsert = true;
            try
            {
                List.Insert(index, element);
            }
            finally
            {
                useInterfaceForInsert = false;
            }
        }
        /// <summary>
        /// <para>
        /// Determines whether the specified <paramref name="name"/> is unique among the child object names for the given
        /// <paramref name="obj"/>.
        /// </para>
        /// </summary>
        /// <param name="obj">
        /// <para>
        /// The object that checks for the name uniqueness among its child objects.
        /// </para>
        /// </param>
        /// <param name="name">
        /// <para>
        /// The name to check for the uniqueness.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// <b>true</b> if the specified <paramref name="name"/> is unique among the child objects of the
        /// given <paramref name="obj"/>; otherwise, <b>false</b>.
        /// </para>
        /// </returns>
        // Overrides BaseObjectCollection.IsUniqueChildObjectName
        // Public
        public override bool IsUniqueChildObjectName(BaseObject obj, string name)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            if (!(obj is Element))
            {
                throw new ArgumentException("Child object must be derived from Element class", "obj");
            }

            // An empty name is never treated as unique.
            if (name.Length == 0)
            {
                return false;
            }

            // An element that already holds the name counts as unique only when it is the same
            // object being checked.
            Element element = this[name];

            return (element == null) || (element == obj);
        }

        /// <summary>
        /// Moves the specified element to the specified index in the collection.
        /// </summary>
        /// <param name="element">Object to move.</param>
        /// <param name="newIndex">New index for the object.</param>
        public void Move(Element element, int newIndex)
        {
            base.Move(element, newIndex);
        }

        /// <summary>
        /// Moves element one position up in the collection.
        /// </summary>
        /// <param name="element">Object to move.</param>
        public void MoveBack(Element element)
        {
            base.MoveBack(element);
        }

        /// <summary>
        /// Moves object one position down in the collection.
        /// </summary>
        /// <param name="element">Object to move.</param>
        public void MoveForward(Element element)
        {
            base.MoveForward(element);
        }

        /// <summary>
        /// Moves object to the bottom position in the collection.
        /// </summary>
        /// <param name="element">Object to move.</param>
        public void MoveToBottom(Element element)
        {
            base.MoveToBottom(element);
        }

        /// <summary>
        /// Moves object one position up in the collection.
        /// </summary>
        /// <param name="element">Object to move.</param>
        public void MoveToTop(Element element)
        {
            base.MoveToTop(element);
        }

        /// <summary>
        /// <para>
        /// Called before the collection is cleared. Detaches the cleared elements from the owner container.
        /// </para>
        /// </summary>
        /// <exception cref="Exception">
        /// <para>
        /// The owner container is locked.
        /// </para>
        /// </exception>
        // Overrides BaseObjectCollection.OnClear
        // Protected
        protected override void OnClear()
        {
            // A locked owner container refuses every removal, including Clear.
            if (Owner != null && Owner.Locked)
            {
                throw new Exception("The element container that owns this collection is in locked state and therefore contained elements are not allowed to be removed");
            }

            base.OnClear();

            // While disposing, the owner is already null and the elements are disposed directly,
            // so the container callbacks are skipped.
            if (!Disposing && ClearedItems != null)
            {
                foreach (object cleared in ClearedItems)
                {
                    ((Element)cleared).RemoveFromContainer(Owner);
                }
            }
        }

        /// <summary>
        /// <para>
        /// Called after the collection has been cleared.
        /// </para>
        /// </summary>
        // Overrides BaseObjectCollection.OnClearComplete
        // Protected
        protected override void OnClearComplete()
        {
            if (!Disposing && ClearedItems != null)
            {
                foreach (object cleared in ClearedItems)
                {
                    ((Element)cleared).RemoveFromContainerComplete(Owner);
                }
            }

            // The name lookup is emptied only after the elements have been told they were removed.
            dictionary.Clear();
            base.OnClearComplete();
        }

        /// <summary>
        /// <para>
        /// Called before an item is inserted into the collection.
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The index at which the item is inserted.
        /// </para>
        /// </param>
        /// <param name="item">
        /// <para>
        /// The item to insert.
        /// </para>
        /// </param>
        // Overrides BaseObjectCollection.OnInsert
        // Protected
        protected override void OnInsert(int index, BaseObject item)
        {
            // A locked owner container refuses every insert.
            if (Owner != null && Owner.Locked)
            {
                throw new Exception("The element container that owns this collection is in locked state and therefore new elements are not allowed to be added");
            }

            base.OnInsert(index, item);

            if (Owner != null)
            {
                (item as Element).AddToContainer(Owner);
            }
        }

        /// <summary>
        /// <para>
        /// Called after an item has been inserted into the collection.
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The index at which the item has been inserted.
        /// </para>
        /// </param>
        /// <param name="item">
        /// <para>
        /// The item inserted.
        /// </para>
        /// </param>
        // Overrides BaseObjectCollection.OnInsertComplete
        // Protected
        protected override void OnInsertComplete(int index, BaseObject item)
        {
            if (Owner != null)
            {
                (item as Element).AddToContainerComplete(Owner);
            }

            // The name is registered after the container callbacks run. An item with a duplicate
            // name replaces the earlier one in the lookup.
            dictionary[item.Name] = item;
            base.OnInsertComplete(index, item);
        }

        /// <summary>
        /// <para>
        /// Officially called when an object's <see cref="BaseObject.Name"/> property has changed.
        /// </para>
        /// </summary>
        /// <param name="source">
        /// <para>
        /// The source of the event.
        /// </para>
        /// </param>
        /// <param name="e">
        /// <para>
        /// A <see cref="PropertyChangedEventArgs"/> that contains the event data.
        /// </para>
        /// </param>
        // Overrides BaseObjectCollection.OnPropertyChanged
        // Protected
        protected override void OnPropertyChanged(BaseObject source, PropertyChangedEventArgs e)
        {
            // The new name is added after the change, only for this collection's own children.
            if ((source.Parent == this) && (e.PropertyName == "Name"))
            {
                dictionary[source.Name] = source;
            }

            base.OnPropertyChanged(source, e);
        }

        /// <summary>
        /// <para>
        /// Officially called when an object's <see cref="BaseObject.Name"/> property is changing.
        /// </para>
        /// </summary>
        /// <param name="source">
        /// <para>
        /// The source of the event.
        /// </para>
        /// </param>
        /// <param name="e">
        /// <para>
        /// A <see cref="PropertyChangedEventArgs"/> that contains the event data.
        /// </para>
        /// </param>
        // Overrides BaseObjectCollection.OnPropertyChanging
        // Protected
        protected override void OnPropertyChanging(BaseObject source, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanging(source, e);

            // The old name is dropped before the change, while source.Name still holds it.
            // Together with OnPropertyChanged, this keeps the lookup in step through a rename.
            if ((e.PropertyName == "Name") && (source.Parent == this))
            {
                dictionary.Remove(source.Name);
            }
        }

        /// <summary>
        /// <para>
        /// Called before an item is removed from the collection.
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The index of the item to remove.
        /// </para>
        /// </param>
        /// <param name="item">
        /// <para>
        /// The item to remove.
        /// </para>
        /// </param>
        // Overrides BaseObjectCollection.OnRemove
        // Protected
        protected override void OnRemove(int index, BaseObject item)
        {
            // A locked owner container refuses removal.
            if (Owner != null && Owner.Locked)
            {
                throw new Exception("The element container that owns this collection is in locked state and therefore contained elements are not allowed to be removed");
            }

            base.OnRemove(index, item);

            if (Owner != null)
            {
                (item as Element).RemoveFromContainer(Owner);
            }

            // The name is dropped here, before the item actually leaves the list.
            dictionary.Remove(item.Name);
        }

        /// <summary>
        /// <para>
        /// Called when the collection item has been removed.
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The index of the item removed.
        /// </para>
        /// </param>
        /// <param name="item">
        /// <para>
        /// The item removed.
        /// </para>
        /// </param>
        // Overrides BaseObjectCollection.OnRemoveComplete
        // Protected
        protected override void OnRemoveComplete(int index, BaseObject item)
        {
            if (Owner != null)
            {
                ((Element)item).RemoveFromContainerComplete(Owner);
            }

            base.OnRemoveComplete(index, item);
        }

        /// <summary>
        /// <para>
        /// Called before an item of the collection is replaced.
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The index of the item replaced.
        /// </para>
        /// </param>
        /// <param name="oldItem">
        /// <para>
        /// The item being replaced.
        /// </para>
        /// </param>
        /// <param name="newItem">
        /// <para>
        /// The new item.
        /// </para>
        /// </param>
        // Overrides BaseObjectCollection.OnSet
        // Protected
        protected override void OnSet(int index, BaseObject oldItem, BaseObject newItem)
        {
            // A locked owner container refuses a replacement.
            if (Owner != null && Owner.Locked)
            {
                throw new Exception("The element container that owns this collection is in locked state and therefore new elements are not allowed to be added");
            }

            base.OnSet(index, oldItem, newItem);

            // The old element is detached before the new one is attached.
            if (Owner != null)
            {
                (oldItem as Element).RemoveFromContainer(Owner);
                (newItem as Element).AddToContainer(Owner);
            }
        }

        /// <summary>
        /// <para>
        /// Called after an item of the collection has been replaced.
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The index of the item replaced.
        /// </para>
        /// </param>
        /// <param name="oldItem">
        /// <para>
        /// The item that has been replaced.
        /// </para>
        /// </param>
        /// <param name="newItem">
        /// <para>
        /// The new item.
        /// </para>
        /// </param>
        // Overrides BaseObjectCollection.OnSetComplete
        // Protected
        protected override void OnSetComplete(int index, BaseObject oldItem, BaseObject newItem)
        {
            if (Owner != null)
            {
                (oldItem as Element).RemoveFromContainerComplete(Owner);
                (newItem as Element).AddToContainerComplete(Owner);
            }

            dictionary.Remove(oldItem.Name);
            dictionary[newItem.Name] = newItem;
            base.OnSetComplete(index, oldItem, newItem);
        }

        /// <summary>
        /// <para>
        /// Validates the object being passed to the collection.
        /// </para>
        /// </summary>
        /// <param name="obj">
        /// <para>
        /// The object to validate.
        /// </para>
        /// </param>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <paramref name="obj"/> is not compatible.
        /// </para>
        /// </exception>
        // Overrides BaseObjectCollection.OnValidate
        // Protected
        protected override void OnValidate(BaseObject obj)
        {
            base.OnValidate(obj);

            // Null passes this check, so only non-Element objects are rejected here.
            if ((obj != null) && !(obj is Element))
            {
                throw new ArgumentException("Object added to the ContainerElementCollection must be derived from Element type", "obj");
            }
        }

        /// <summary>
        /// <para>
        /// Removes an element from the collection.
        /// </para>
        /// </summary>
        /// <param name="element">
        /// <para>
        /// The graph object to remove.
        /// </para>
        /// </param>
        // Public
        public void Remove(Element element)
        {
            // Elements that are not in the collection are ignored, and removing them does nothing.
            if (Contains(element))
            {
                List.Remove(element);
            }
        }

        /// <summary>
        /// <para>
        /// Renders the visible elements of this collection.
        /// </para>
        /// </summary>
        /// <param name="engine">
        /// <para>
        /// Rendering engine that represents the destination surface.
        /// </para>
        /// </param>
        // Overrides BaseObject.Render
        public override void Render(IRenderEngine engine)
        {
            // Make sure this operation is thread safe so that the collection is not modified by any other thread while
            // this thread is rendering this collection.
            lock (SyncObject)
            {
                engine.OnStartRendering(this);

                // The work is done on a copy, so hidden elements can be dropped without changing
                // this collection.
                SimpleElementCollection elements = new SimpleElementCollection(this);
                // The loop runs backwards so that RemoveAt does not shift the indices still to be
                // checked.
                for (int i = elements.Count - 1; i >= 0; i--)
                {
                    Element ele = elements[i];
                    // When selection attributes are being rendered, only elements that need them
                    // are kept. Invisible elements are always dropped.
                    if ((engine.RenderSelectionAttributes && !ele.NeedRenderSelectionAttributes(engine)) || !ele.IsVisible(engine))
                    {
                        // Remove the element from the list if it must not be drawn (currently or ever)
                        elements.RemoveAt(i);
                    }
                }
                // Draw the elements
                ElementFunctionality.DrawElements(engine, elements);

                engine.OnFinishRendering(this);
            }

        }

        /// <summary>
        /// <para>
        /// Events that need to be fired when an item has been reset.
        /// </para>
        /// </summary>
        /// <param name="item">
        /// <para>
        /// The item that has been reset in the collection.
        /// </para>
        /// </param>
        // Protected
        protected override void ResetItem(BaseObject item)
        {
            // The owner is detached from the element before the base resets it.
            if ((Owner != null) && item is Element)
            {
                Element element = item as Element;
                Owner.RemoveElement(element);
            }

            base.ResetItem(item);
        }

        /// <summary>
        /// <para>
        /// Serializes the object info part for the collection.
        /// </para>
        /// </summary>
        /// <param name="archive">
        /// <para>
        /// The archive to serialize to.
        /// </para>
        /// </param>
        [Description("Serializes the object info part for the collection.")]
        // Protected
        protected override void SerializeObjectInfo(StructuredSerializationArchive archive)
        {
            base.SerializeObjectInfo(archive);

            archive.WriteVersion(1, 0, 0, 0);

            // The write order is owner, count, then each child. DeserializeObjectInfo reads in
            // exactly this order.
            archive.WriteObject(owner);
            archive.Write(Count);

            foreach (Element element in this)
            {
                archive.WriteObject(element);
            }
        }

        // Protected
        protected override void SetItems(object[] value)
        {
            bool massValueUpdatingRequired = false;

            // A bulk update is opened only if the owner is not already in one, so an outer bulk
            // update is never ended early.
            if (Owner != null && !Owner.BulkUpdate)
            {
                massValueUpdatingRequired = true;
                Owner.BeginUpdate(true, false, true);
            }

            try
            {
                base.SetItems(value);
            }
            finally
            {
                // EndUpdate runs even if SetItems throws, but only for an update opened here.
                if (massValueUpdatingRequired)
                    Owner.EndUpdate(true, false, true);
            }
        }

        // Explicit interface implementation
        /// <summary>
        /// <para>
        /// Adds an item to the <see cref="IList"/>.
        /// </para>
        /// </summary>
        /// <param name="obj">
        /// <para>
        /// The <see cref="Object"/> to add.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The position at which the object has been added.
        /// </para>
        /// </returns>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <paramref name="obj"/> is incompatible.
        /// </para>
        /// </exception>
        // Public
        // Implements IList.Add
        int IList.Add(object obj)
        {
            if ((obj != null) && !(obj is Element))
            {
                throw new ArgumentException("Object must be derived from Element type", "obj");
            }

            // Outside InsertInternal, public Add is used so that an owner container gets its
            // events.
            if (!useInterfaceForInsert)
                return this.Add(obj as Element);

            // This mirrors CollectionBase.Add, but goes to InnerList directly. The validate and
            // insert hooks run before the item is stored.
            OnValidate(obj as BaseObject);
            OnInsert(InnerList.Count, obj as BaseObject);
            int retId = InnerList.Add(obj);
            try
            {
                OnInsertComplete(retId, obj as BaseObject);
            }
            catch (Exception)
            {
                // If completion fails, the item is taken back out so the list does not keep an
                // element that was never fully added.
                InnerList.RemoveAt(retId);
                throw;
            }
            return retId;
        }

        /// <summary>
        /// <para>
        /// Inserts an item to the <see cref="IList"/> at the specified index.
        /// </para>
        /// </summary>
        /// <param name="index">
        /// <para>
        /// The zero-based index at which <paramref name="obj"/> should be inserted.
        /// </para>
        /// </param>
        /// <param name="obj">
        /// <para>
        /// The <see cref="Object"/> to insert.
        /// </para>
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para>
        /// Object <paramref name="obj"/> cannot be added because <paramref name="index"/> is less than 0
        /// or greater than Count.
        /// </para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <paramref name="obj"/> is incompatible.
        /// </para>
        /// </exception>
        // Public
        // Implements IList.Insert
        void IList.Insert(int index, object obj)
        {
            // Inserting at Count is allowed, which appends the element.
            if (index < 0 || index > InnerList.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            if ((obj != null) && !(obj is Element))
            {
                throw new ArgumentException("Object must be derived from Element type", "obj");
            }

            // Only calls from InsertInternal take the direct path. Outside calls go through Insert
            // so the container is involved.
            if (useInterfaceForInsert)
            {
                OnValidate(obj as BaseObject);
                OnInsert(index, obj as BaseObject);
                InnerList.Insert(index, obj);
                try
                {
                    OnInsertComplete(index, obj as BaseObject);
                }
                catch (Exception)
                {
                    // If completion fails, the inserted item is rolled back at the same index.
                    InnerList.RemoveAt(index);
                    throw;
                }
            }
            else
                Insert(index, obj as Element);
        }



        // Public
        // Overrides BaseObject.VisitChildObjects
        public override void VisitChildObjects(BaseVisitor visitor)
        {
            // Children are visited in list order, from index 0 upward.
            for (int i = 0; i < Count; i++)
            {
                Element e = this[i];
                visitor.VisitGraph(e);
            }
        }
        #endregion

        #region public properties
        /// <summary>
        /// <para>
        /// Gets a string that can be used as a friendly name that can be displayed to
        /// end users in the UI.
        /// </para>
        /// </summary>
        // Attributes
        [DefaultValue("Elements")]
        [Browsable(false)]
        // Overrides BaseObjectCollection.FriendlyTypeName
        public override string FriendlyTypeName { get { return "Elements"; } }

        /// <summary>
        /// <para>
        /// Indexer. Gets or sets an element at the given 0-based index.
        /// </para>
        /// </summary>
        public Element this[int index]
        {
            get { return List[index] as Element; }
            set { List[index] = value; }
        }

        /// <summary>
        /// <para>
        /// Indexer property. Gets an element with the given name.
        /// </para>
        /// </summary>
        public Element this[string name]
        {
            // A missing name returns null rather than throwing.
            get { return dictionary[name] as Element; }
        }

        /// <summary>
        /// <para>
        /// The owner element container of this collection. Setting this property will cause this container
        /// and all of its child elements to be added to the element container.
        /// </para>
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// <para>
        /// The given value is null.
        /// </para>
        /// </exception>
        // Attributes
        [Hookable(false)]
        [Recordable(false)]
        [Browsable(false)]
        // Public
        public IElementContainer Owner { get { return owner; }
            set
            {
                // Setting the same owner again does nothing and raises no events.
                if (owner != value)
                {
                    // An owner that has been set cannot be cleared through this setter. Only the
                    // parameterless constructor or disposal leaves it null.
                    if (value == null)
                        throw new ArgumentNullException("value");

                    RaisePropertyChangingEvent("Owner");
                    RaiseHierarchyChangingEvent();

                    // The name is checked against the new owner's children before the switch, and
                    // renamed to a generated unique name if it clashes.
                    if (!value.Object.IsUniqueChildObjectName(this, Name))
                    {
                        Name = ObjectNameGenerator.CreateUniqueObjectName(this, value.Object);
                    }

                    // The owner is assigned before the children are updated, so each element's
                    // Container points at the new owner.
                    owner = value;

                    foreach (BaseObject element in this)
                    {
                        ((Element)element).Container = owner;
                    }

                    RaiseHierarchyChangedEvent();
                    RaisePropertyChangedEvent("Owner");
                }
            }
        }

        /// <summary>
        /// <para>
        /// The parent of this child object. For example, sub-elements (scripts, child elements, etc.) will have
        /// their <see cref="Element"/> object as their parent. For an element, the parent will always be
        /// the element's <see cref="ElementContainerBase"/> object.
        /// </para>
        /// </summary>
        // Attributes
        [Hookable(false)]
        [Browsable(false)]
        // Overrides BaseObjectCollection.Parent
        public override BaseObject Parent { get { if (Owner != null) return Owner.Object; else return null; } }

        // Explicit interface implementation
        /// <summary>
        /// <para>
        /// A value indicating whether the <see cref="IList"/> has a fixed size. Returns <b>true</b> if the inner list
        /// has a fixed size or the owner container is locked.
        /// </para>
        /// </summary>
        // Attributes
        // Public
        // Implements  IList.IsFixedSize
        bool IList.IsFixedSize { get { return InnerList.IsFixedSize || (Owner != null && Owner.Locked); } }

        /// <summary>
        /// <para>
        /// A value indicating whether the <see cref="IList"/> is read-only. Returns <b>true</b> if the inner list
        /// is read-only or the owner container is locked.
        /// </para>
        /// </summary>
        // Attributes
        // Public
        // Implements IList.IsReadOnly
        bool IList.IsReadOnly { get { return InnerList.IsReadOnly || (Owner != null && Owner.Locked); } }
        #endregion

    }
}
