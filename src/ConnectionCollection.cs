namespace IxdaLio.DrariRix
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using IxdaLio.Serialization;

    /// <summary>
    /// Collection of plug points connected to a connection point.
    /// </summary>
    [ContentsHookable(false)]
    [Editor(typeof(Design.ExtendedCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public sealed class ConnectionCollection : ExtendedCollectionBase, IList, ICollection, IEnumerable, ICloneable, IInlineSerialization
    {
        #region Fields

        /// <summary>
        /// Stays null when built by the parameterless constructor until deserialization restores
        /// it; the limit, page and type checks in OnInsert read through it.
        /// </summary>
        private ConnectionPoint connectionPoint; // Connection point owner of this collection

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConnectionCollection()
            : base(false)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connectionPoint">Connection point that owns this collection.</param>
        public ConnectionCollection(ConnectionPoint connectionPoint)
            : base(false)
        {
            // The owner is required here because every insert check and BaseObjectOwner go through
            // it.
            if (connectionPoint == null)
                throw new ArgumentNullException("connectionPoint");

            this.connectionPoint = connectionPoint;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        private ConnectionCollection(StructuredDeserializationArchive archive)
            : base(archive)
        {
            // Plug points are not expected to refresh this collection when one of their properties
            // changes; the connection point collection sets the opposite.
            RaiseRefreshOnItemPropertyChanged = false;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a plug point to the collection.
        /// </summary>
        /// <param name="plugPoint">Plug point to add to the collection.</param>
        public void Add(PlugPoint plugPoint)
        {
            // Goes through List rather than InnerList so OnValidate and OnInsert run and the
            // limit, page, duplicate and type rules are enforced.
            List.Add(plugPoint);
        }

        /// <summary>
        /// Clones the object.
        /// </summary>
        /// <returns>Cloned object.</returns>
        public object Clone()
        {
            // The clone shares the same owner and the same plug point instances; only the list
            // itself is new.
            ConnectionCollection collection = connectionPoint != null ? new ConnectionCollection(connectionPoint) : new ConnectionCollection();

            // Uses InnerList so the insert checks are skipped; otherwise the duplicate and limit
            // rules could reject plug points that are already validly connected.
            foreach (PlugPoint plugPoint in List)
                collection.InnerList.Add(plugPoint);

            // Items added through InnerList bypass the normal hooking, so they are hooked
            // explicitly.
            foreach (object item in collection.InnerList) // Hook events
                collection.HookItem(item);

            return collection;
        }

        /// <summary>
        /// Tests whether the specified plug point is contained in the collection.
        /// </summary>
        /// <param name="plugPoint">Plug point to test.</param>
        /// <returns>True if the specified plug point is contained in the collection, false otherwise.</returns>
        public bool Contains(PlugPoint plugPoint)
        {
            return InnerList.Contains(plugPoint);
        }

        /// <summary>
        /// Copies all items in the collection to a specified array.
        /// </summary>
        /// <param name="array">An array to which the collection will be copied.</param>
        /// <param name="index">An index in the array at which copying will begin.</param>
        public void CopyTo(PlugPoint[] array, int index)
        {
            InnerList.CopyTo(array, index);
        }

        /// <summary>
        /// Serializes extra data for the collection.
        /// </summary>
        /// <param name="archive">Archive to read data from.</param>
        [Description("Serializes extra data for the collection.")]
        protected override void DeserializeExtraData(StructuredDeserializationArchive archive)
        {
            base.DeserializeExtraData(archive);
            archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)0);
            // A missing or non-connection-point object leaves the owner null rather than throwing.
            this.connectionPoint = archive.ReadObject() as ConnectionPoint;
        }

        /// <summary>
        /// Disposes the object and frees resources.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (!Disposed)
                {
                    // Drops the owner reference only on the first dispose; repeat calls still
                    // reach base.Dispose.
                    this.connectionPoint = null;
                }
            }
            finally
            {
                base.Dispose();
            }
        }

        /// <summary>
        /// Searches for the specified value and returns the zero-based index of the first occurrence within the entire collection.
        /// </summary>
        /// <param name="plugPoint">An object to locate.</param>
        /// <returns>Index.</returns>
        public int IndexOf(PlugPoint plugPoint)
        {
            return InnerList.IndexOf(plugPoint);
        }

        /// <summary>
        /// Initilizes the specified item.
        /// </summary>
        /// <param name="item">Item to initialize.</param>
        protected override void InitializeItem(object item)
        {
            base.InitializeItem(item);
            // Every accepted plug point is pointed back at this collection's connection point, so
            // ConnectedTo and membership stay in step.
            if (item is PlugPoint)
                (item as PlugPoint).ConnectedTo = this.Owner;
        }

        /// <summary>
        /// Occurs when inserting a new item to the collection.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="item">New item.</param>
        protected override void OnInsert(int index, object item)
        {
            // While deserializing, items are restored as saved, so limit, page, duplicate and type
            // checks are skipped.
            if (!this.Deserializing && (item is PlugPoint))
            {
                // Check the connections limit
                if (this.Owner.ConnectionsLimit <= Count)
                    throw new Exception("Cannot add new plug point to the collection. The limit for maximum number of plug points connected to the connection point has been reached.");

                // A non-PlugPoint item never reaches this branch, and OnValidate rejects it
                // anyway.
                PlugPoint plugPoint = item as PlugPoint;

                // Check if we are adding plug points from different Pages, those should not be connected together
                if (this.Owner.Owner != null
                    && this.Owner.Owner.Page != plugPoint.Owner.Page)
                    throw new Exception("Owner of the specified plug point is not on the same Page as the element that owns the connection point to which the plug point is getting connected to");

                // The same plug point may appear at most once; a second add throws instead of
                // counting twice toward the limit.
                if (List.Contains(plugPoint))
                    throw new Exception("Specified plug point is already in this collection. Duplicates are not allowed");

                // Check type compatibility
                if (!PlugPoint.CheckConnectionPointTypeCompatibility(plugPoint.Type, this.Owner.Type))
                    throw new Exception("PlugPoint and connection point types are incompatible");
            }
            // Base runs only after every check has passed, so a rejected item never enters the
            // list.
            base.OnInsert(index, item);
        }

        /// <summary>
        /// Validates the specified item.
        /// Allows fetching descendant items.
        /// </summary>
        /// <param name="value">The object to be validated.</param>
        protected override void OnValidate(object value)
        {
            base.OnValidate(value);
            if (!(value is PlugPoint))
                throw new Exception("This collection only handles items of PlugPoint type");
        }

        /// <summary>
        /// Removes the specified plug point from the collection.
        /// </summary>
        /// <param name="plugPoint">Plug point to remove from the collection.</param>
        public void Remove(PlugPoint plugPoint)
        {
            // Removing a plug point that is not present is a silent no-op.
            if (Contains(plugPoint))
                List.Remove(plugPoint);
        }

        /// <summary>
        /// When removing an existing item from the collection, resets its value.
        /// </summary>
        /// <param name="item">Item.</param>
        protected override void ResetItem(object item)
        {
            // Break connections
            if (item is PlugPoint)
            {
                PlugPoint plugPoint = item as PlugPoint;

                // Clears ConnectedTo only when it still points here, so a plug point that has
                // already moved to another connection point keeps its new link.
                if (plugPoint.ConnectedTo == this.Owner)
                    plugPoint.ConnectedTo = null;
            }
            base.ResetItem(item);
        }

        /// <summary>
        /// Serializes extra data for the collection.
        /// </summary>
        /// <param name="archive">Archive to write data to.</param>
        [Description("Serializes extra data for the collection.")]
        protected override void SerializeExtraData(StructuredSerializationArchive archive)
        {
            base.SerializeExtraData(archive);
            // Written before the owner so DeserializeExtraData can check the version first; both
            // must change together.
            archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);
            archive.WriteObject(this.connectionPoint);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the base object owner of this collection.
        /// </summary>
        protected override BaseObject BaseObjectOwner
        {
            // Resolves to the element owning the connection point, or null when either link is
            // missing.
            get
            {
                // Find owner
                if (Owner == null)
                    return null;
                return Owner.Owner;
            }
        }

        /// <summary>
        /// Gets the plug point by index (read-only).
        /// </summary>
        public PlugPoint this[int index]
        { get { return List[index] as PlugPoint; } }

        /// <summary>
        /// Gets the connection point that owns this collection.
        /// </summary>
        [Browsable(false)]
        [Recordable(false)]
        [Hookable(false)]
        public ConnectionPoint Owner
        { get { return this.connectionPoint; } }
        #endregion
    }
}
