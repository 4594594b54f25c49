namespace IxdaLio.DrariRix
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using IxdaLio.Serialization;

    /// <summary>
    /// Collection of connection point objects.
    /// </summary>
    [Editor(typeof(Design.ConnectionPointCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public sealed class ConnectionPointCollection : ExtendedCollectionBase, IList, ICollection, IEnumerable, ICloneable, IInlineSerialization
    {
        #region Fields

        /// <summary>
        /// When true, inserting, removing, clearing and replacing items all throw.
        /// </summary>
        private bool locked; // Locked flag
        private Element owner; // Element that owns the collection

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Element that owns the collection.</param>
        public ConnectionPointCollection(Element owner)
            : base(true)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            this.owner = owner;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        private ConnectionPointCollection(StructuredDeserializationArchive archive)
            : base(archive)
        {
            // Unlike ConnectionCollection, property changes on contained points refresh this
            // collection.
            RaiseRefreshOnItemPropertyChanged = true;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConnectionPointCollection()
            : base(true)
        {
            RaiseRefreshOnItemPropertyChanged = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a connection point to the collection.
        /// </summary>
        /// <param name="connectionPoint">Connection point to add.</param>
        /// <returns>Index of the connection point in the collection.</returns>
        public int Add(ConnectionPoint connectionPoint)
        {
            // A blank name is replaced only after the add succeeds, so the point's own name is in
            // the table and the generated name avoids it.
            int idx = List.Add(connectionPoint);
            if (connectionPoint.Name.Length == 0)
                connectionPoint.Name = GenerateUniqueName(connectionPoint);
            return idx;
        }

        /// <summary>
        /// Clones the object.
        /// </summary>
        /// <returns>Cloned object.</returns>
        public object Clone()
        {
            ConnectionPointCollection clone = this.owner != null ? new ConnectionPointCollection(this.owner) : new ConnectionPointCollection();
            // Unlocked while copying so the adds pass OnInsert, then the original lock state is
            // restored.
            clone.Locked = false;
            foreach (object connectionPoint in this)
            {
                // Each point is cloned without its connections, so the copy holds the same layout
                // with nothing attached.
                ConnectionPoint newPoint = (ConnectionPoint)((ConnectionPoint)connectionPoint).Clone();
                clone.Add(newPoint);
            }
            clone.Locked = this.Locked;
            return clone;
        }

        /// <summary>
        /// Checks whether the collection contains specified connection point or not.
        /// </summary>
        /// <param name="connectionPoint">Connection point to look for.</param>
        /// <returns>True if the connection point is found inside the collection, false otherwise. </returns>
        public bool Contains(ConnectionPoint connectionPoint)
        {
            return List.Contains(connectionPoint);
        }

        /// <summary>
        /// Checks whether the collection contains specified connection point or not.
        /// </summary>
        /// <param name="name">Connection point name.</param>
        /// <returns>True if the connection point is found inside the collection, false otherwise. </returns>
        public bool Contains(string name)
        {
            // Linear scan comparing names exactly and case-sensitively; an empty collection
            // returns false.
            int count = this.Count;
            for (int i = 0; i < count; ++i)
                if (this[i].Name == name)
                    return true;
            return false;
        }

        /// <summary>
        /// Copies connection points from this collection into an array.
        /// </summary>
        /// <param name="array">Destination array.</param>
        /// <param name="index">Index inside the array.</param>
        public void CopyTo(ConnectionPoint[] array, int index)
        {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// Deserializes the object using the given archive.
        /// </summary>
        /// <param name="archive">Archive from which data will be deserialized.</param>
        [Description("Deserializes the object using the given archive.")]
        public override void Deserialize(StructuredDeserializationArchive archive)
        {
            // Items are restored through InnerList, so lock checks and InitializeItem do not run.
            archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)0);
            int count = archive.ReadInt32();

            InnerList.Clear();
            for (int i = 0; i < count; ++i)
                InnerList.Add(MapDeserializedObject(archive.ReadObject()));
          
            this.DeserializeExtraData(archive);
            
            // Hook item events
            foreach(object item in InnerList)
                HookItem(item);
        }

        /// <summary>
        /// Serializes extra data for the collection.
        /// </summary>
        /// <param name="archive">Archive to read data from.</param>
        [Description("Serializes extra data for the collection.")]
        protected override void DeserializeExtraData(StructuredDeserializationArchive archive)
        {
            base.DeserializeExtraData(archive);

            int version = archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)1);
            this.owner = archive.ReadObject() as Element;

            if (version < DottedVersion.BuildVersion(1, 0, 0, 1))
                this.locked = false;
            else
                this.locked = archive.ReadBoolean();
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
                    this.owner = null;
                }
            }
            finally
            {
                base.Dispose();
            }
        }

        /// <summary>
        /// Builds names from the runtime type name plus the lowest free suffix from 1; with points
        /// named ConnectionPoint1 and ConnectionPoint2, the result is ConnectionPoint3.
        /// </summary>
        private string GenerateUniqueName(ConnectionPoint connectionPoint)
        {
            if (connectionPoint == null)
                throw new ArgumentNullException("connectionPoint");
            // Names already in use are collected once; duplicates in the table are skipped to
            // avoid an exception.
            Hashtable table = new Hashtable();
            for (int count = 0; count < this.Count; count++)
            {
                if (!table.Contains(this[count].Name))
                    table.Add(this[count].Name, null);
            }
            string baseName = connectionPoint.GetType().Name;
            int defaultSuffix = 1;
            string defaultName = String.Empty;
            do
            {
                defaultName = baseName + defaultSuffix.ToString();
                defaultSuffix++;
            }
            while (table.ContainsKey(defaultName));
            return defaultName;
        }

        /// <summary>
        /// Searches for the specified connection point and returns the zero-based index of the first occurrence within the entire collection.
        /// </summary>
        /// <param name="connectionPoint">The connection point to locate.</param>
        /// <returns>Index.</returns>
        public int IndexOf(ConnectionPoint connectionPoint)
        {
            return List.IndexOf(connectionPoint);
        }

        /// <summary>
        /// Initilizes the specified item.
        /// </summary>
        /// <param name="item">Item to initialize.</param>
        protected override void InitializeItem(object item)
        {
            base.InitializeItem(item);
            if (item is ConnectionPoint)
            {
                ConnectionPoint point = item as ConnectionPoint;
                // Owner is set through SetOwner, so the adding path does not re-enter the Owner
                // setter.
                point.SetOwner(this.Owner);
                if (point.Name.Length == 0)
                    point.Name = GenerateUniqueName(point);
            }
        }

        /// <summary>
        /// Inserts a connection point to a certain index.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="connectionPoint">Connection point to insert.</param>
        public void Insert(int index, ConnectionPoint connectionPoint)
        {
            List.Insert(index, connectionPoint);
            if (connectionPoint.Name.Length == 0)
                connectionPoint.Name = GenerateUniqueName(connectionPoint);
        }

        /// <summary>
        /// When clearing the collection, checks for locked state.
        /// </summary>
        protected override void OnClear()
        {
            if (this.Locked)
                throw new Exception("This collection is in locked state and therefore contained items are not allowed to be removed");
            base.OnClear();
        }

        /// <summary>
        /// When inserting new item to the collection, checks for locked state.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="item">Item.</param>
        protected override void OnInsert(int index, object item)
        {
            if (this.Locked)
                throw new Exception("This collection is in locked state and therefore new items are not allowed to be added");
            base.OnInsert(index, item);
        }

        /// <summary>
        /// When removing an item from the collection, checks for locked state.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="item">Item.</param>
        protected override void OnRemove(int index, object item)
        {
            if (this.Locked)
                throw new Exception("This collection is in locked state and therefore contained items are not allowed to be removed");
            base.OnRemove(index, item);
        }

        /// <summary>
        /// When assigning a new item to the collection, checks for locked state.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="oldItem">Old item.</param>
        /// <param name="newItem">New item.</param>
        protected override void OnSet(int index, object oldItem, object newItem)
        {
            if (this.Locked)
                throw new Exception("This collection is in locked state and therefore new items are not allowed to be added");
            base.OnSet(index, oldItem, newItem);
        }

        /// <summary>
        /// Validates the specified item.
        /// Allows fetching descendant items.
        /// </summary>
        /// <param name="value">The object to be validated.</param>
        protected override void OnValidate(object value)
        {
            base.OnValidate(value);
            if (!(value is ConnectionPoint))
                throw new Exception("This collection only handles items of ConnectionPoint type");
        }

        /// <summary>
        /// Removes a connection point from the collection.
        /// </summary>
        /// <param name="connectionPoint">Connection point to remove.</param>
        public void Remove(ConnectionPoint connectionPoint)
        {
            if (Contains(connectionPoint))
                List.Remove(connectionPoint);
        }

        /// <summary>
        /// When removing an existing item from the collection, resets its value.
        /// </summary>
        /// <param name="item">Item to reset.</param>
        protected override void ResetItem(object item)
        {
            if (item is ConnectionPoint)
            {
                ConnectionPoint connectionPoint = item as ConnectionPoint;
                // Only a point still owned by this element is detached; one already moved
                // elsewhere is left alone.
                if (connectionPoint.Owner == this.Owner)
                {
                    // No longer owned by this collection
                    connectionPoint.SetOwner(null);

                    // Break connections
                    if (connectionPoint.ConnectionsCount > 0)
                    {
                        // Removing a point also disconnects every plug point attached to it.
                        connectionPoint.Connections.Clear();
                    }
                }
            }
            base.ResetItem(item);
        }

        /// <summary>
        /// Serializes the object using the given archive.
        /// </summary>
        /// <param name="archive">Archive to which data will be serialized.</param>
        [Description("Serializes the object using the given archive.")]
        public override void Serialize(StructuredSerializationArchive archive)
        {
            archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);
            archive.Write(this.Count);

            // Serialize each connection point
            foreach (ConnectionPoint connectionPoint in InnerList)
            {
                // Points that have connections or are used in glue data are fully written; others
                // use the default method.
                archive.WriteObject(connectionPoint, (connectionPoint.ConnectionsCount > 0 || connectionPoint.UsedInGlueData) ? SerializationMethod.FullDump : SerializationMethod.Undefined);
            }

            // Extra data follows the items, matching the order Deserialize reads them.
            this.SerializeExtraData(archive);
        }

        /// <summary>
        /// Serializes extra data for the collection.
        /// </summary>
        /// <param name="archive">Archive to write data to.</param>
        [Description("Serializes extra data for the collection.")]
        protected override void SerializeExtraData(StructuredSerializationArchive archive)
        {
            base.SerializeExtraData(archive);
            archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)1);
            // Owner and lock are written last under their own version 1.0.0.1.
            archive.WriteObject(this.owner);
            archive.Write(this.Locked);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the BaseObject owner of this collection.
        /// </summary>
        protected override BaseObject BaseObjectOwner
        {
            get { return this.Owner; }
        }

        /// <summary>
        /// Gets the connection with the specified name (read-only).
        /// </summary>
        public ConnectionPoint this[string name]
        {
            get
            {
                int count = this.Count;
                for (int i = 0; i < count; ++i)
                {
                    ConnectionPoint point = this[i];
                    if (point.Name == name)
                        return point;
                }

                // Returns null rather than throwing when no point has that name.
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the connection point of a specific index. If the collection is locked, modifying its contents will cause an exception.
        /// </summary>
        /// <exception cref="IndexOutOfRangeException">When specified index is out of the collection bounds.</exception>
        /// <exception cref="NullReferenceException">When passed in connection point value is null.</exception>
        /// <exception cref="Exception">When collection is locked, i.e., is in read-only state.</exception>
        public ConnectionPoint this[int index] 
        {
            get { return List[index] as ConnectionPoint; }
            set 
            {
                if (Locked)
                    throw new Exception("Cannot modify the collection - it is in locked state.");
                else
                    List[index] = value;

            }
        }

        /// <summary>
        /// Flag that specifies whether the collection is in a locked state.
        /// When a collection is locked then all contained connection
        /// points are prevented from being removed and new elements are prevented from being added to the collection.
        /// </summary>
        [Recordable(true)]
        [DefaultValue(false)]
        [Category("Behavior")]
        [Description("Flag that specifies whether the collection is in a locked state. When a collection is locked then all contained connection points are prevented from being removed and new elements are prevented from being added to the collection.")]
        public bool Locked
        {
            get { return this.locked; }
            set
            {
                if (this.locked != value)
                {
                    RaisePropertyChangingEvent("Locked");
                    this.locked = value;
                    RaisePropertyChangedEvent("Locked");
                }
            }
        }

        /// <summary>
        /// Gets/sets the element that this collection is attached to.
        /// </summary>
        [Browsable(false)]
        [Recordable(false)]
        [Hookable(false)]
        public Element Owner
        {
            get { return this.owner; }
            set
            {
                if (this.owner != value)
                {
                    // Propagates to each point, whose Owner setter then moves it between the
                    // elements' collections.
                    this.owner = value;
                    // Assign new owner to all contained items, enumerating a copy because each
                    // Owner setter changes this collection
                    ConnectionPoint[] points = new ConnectionPoint[Count];
                    CopyTo(points, 0);
                    foreach (ConnectionPoint connectionPoint in points)
                    {
                        connectionPoint.Owner = this.owner;
                    }
                }
            }
        }

        bool IList.IsFixedSize
        {
            get
            {
                // A locked collection reports fixed-size and read-only through IList, so editors
                // can hide add and remove.
                return InnerList.IsFixedSize || this.Locked;
            }
        }

        bool IList.IsReadOnly
        {
            get
            {
                return InnerList.IsReadOnly || this.Locked;
            }
        }

        #endregion
    }
}
