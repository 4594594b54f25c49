namespace IxdaLio.DrariRix
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using IxdaLio.DrariRix.Geometry2D;
    using IxdaLio.Serialization;

    /// <summary>
    /// Element point that represents a connection point. 
    /// Such element points can be connected to other element point - plug points.
    /// Connected element points allow interelements communication.
    /// </summary>
    [TypeConverter(typeof(Design.ConnectionPointConverter))]
    public class ConnectionPoint : ElementPoint, ICloneable
    {
        #region Fields

        private ConnectionCollection connections; // Connected plug points
        private MaxLimit connectionsLimit; // Maximum number of plug points that can be connected
        private string name;
        private ConnectionPointType type;
        private bool visible;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        protected ConnectionPoint(StructuredDeserializationArchive archive)
            : base(archive)
        {
            // Defaults are set before the archive is read so fields absent from older versions
            // keep sensible values.
            this.connectionsLimit = MaxLimit.NoLimit;
            this.name = String.Empty;
            this.visible = true;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConnectionPoint()
        {
            this.connectionsLimit = MaxLimit.NoLimit;
            this.name = String.Empty;
            this.visible = true;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Connection point type.</param>
        /// <param name="position">Position point.</param>
        public ConnectionPoint(ConnectionPointType type, ElementPointPositionType position)
            : base(position)
        {
            this.connectionsLimit = MaxLimit.NoLimit;
            this.name = String.Empty;
            this.visible = true;

            this.type = type;

            this.OutlineColor = Color.RoyalBlue;
            this.ShapeType = ElementPointShapeType.Cross;
            // An offset-free point with default looks marks its rarely changed visual properties
            // as not needing to be saved.
            this.rarelyModifiedPropertiesNeedSerialization = false;

            // Only hooks if a collection already exists; the Connections getter hooks the one it
            // creates lazily.
            HookConnectionsEvents();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Connection point type.</param>
        /// <param name="position">Position point.</param>
        /// <param name="offset">Element point offset.</param>
        public ConnectionPoint(ConnectionPointType type, ElementPointPositionType position, Point2DExtended offset)
            : base(position, offset)
        {
            this.connectionsLimit = MaxLimit.NoLimit;
            this.name = String.Empty;
            this.visible = true;

            this.type = type;

            this.OutlineColor = Color.RoyalBlue;
            this.ShapeType = ElementPointShapeType.Cross;
            // A non-empty offset counts as a rarely modified property, so it forces those
            // properties to be saved.
            this.rarelyModifiedPropertiesNeedSerialization = !offset.IsEmpty;

            HookConnectionsEvents();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Connection point type.</param>
        /// <param name="position">Position point.</param>
        /// <param name="name">Connection point name.</param>
        public ConnectionPoint(ConnectionPointType type, ElementPointPositionType position, string name)
            : base(position)
        {
            this.connectionsLimit = MaxLimit.NoLimit;
            // Initialized empty first and then overwritten, so the name is set before any hook
            // runs.
            this.name = String.Empty;
            this.visible = true;

            this.type = type;
            this.name = name;

            this.OutlineColor = Color.RoyalBlue;
            this.ShapeType = ElementPointShapeType.Cross;
            this.rarelyModifiedPropertiesNeedSerialization = false;

            HookConnectionsEvents();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Connection point type.</param>
        /// <param name="position">Position point.</param>
        /// <param name="offset">Element point offset.</param>
        /// <param name="name">Connection point name.</param>
        public ConnectionPoint(ConnectionPointType type, ElementPointPositionType position, Point2DExtended offset, string name)
            : base(position, offset)
        {
            this.connectionsLimit = MaxLimit.NoLimit;
            this.name = String.Empty;
            this.visible = true;

            this.type = type;
            this.name = name;

            this.OutlineColor = Color.RoyalBlue;
            this.ShapeType = ElementPointShapeType.Cross;
            this.rarelyModifiedPropertiesNeedSerialization = !offset.IsEmpty;

            HookConnectionsEvents();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Tests whether the element point can be moved by the specified amount.
        /// </summary>
        /// <param name="offset">Specifies amount of move - can be modified and on output contain an actual amount the element point can be moved by.</param>
        /// <param name="allowAdjustingOffset">A flag that specifies whether 'offset' can be adjusted upon calling this method. When 'false', 'offset' will contain exactly desired amount to move on calling this method.</param>
        /// <returns>True if the element point can be moved, false otherwise.</returns>
        public override bool CanMove(ref Size2D offset, bool allowAdjustingOffset)
        {
            // A locked point, or one whose connection limit is reached (Enabled is false), can
            // never be moved.
            if (Locked)
                return false;
            else if (!this.Enabled)
                return false;
            else
            {
                // Allow moving the connection point only when owner supports moving it
                if (PositionType == ElementPointPositionType.Custom
                    && this.Owner != null
                    && this.Owner.GetElementPointCallbackSupported(this))
                    return this.Owner.CanMoveElementPointCallback(this, ref offset, allowAdjustingOffset);
                else
                    return (Control.ModifierKeys & Keys.Alt) == Keys.Alt; // By default, allow moving the connection point only when Alt key is pressed
            }
        }

        /// <summary>
        /// Clones the object.
        /// </summary>
        /// <returns>Cloned object.</returns>
        public override object Clone()
        {
            // Connections are not cloned; the copy starts with no plug points attached and no
            // owner.
            ConnectionPoint connectionPoint = new ConnectionPoint(this.Type, this.PositionType, (Point2DExtended)this.Offset.Clone(), this.Name);
            connectionPoint.FillColor = this.FillColor;
            connectionPoint.OutlineColor = this.OutlineColor;
            connectionPoint.ShapeSize = this.ShapeSize;
            connectionPoint.ShapeType = this.ShapeType;
            // Set before any connections exist, so the rule that the limit must be at least
            // ConnectionsCount cannot fail here.
            connectionPoint.ConnectionsLimit = this.ConnectionsLimit;
            // Uses SetVisibility because Visible has no setter.
            connectionPoint.SetVisibility(this.visible);
            connectionPoint.Locked = this.Locked;
            connectionPoint.rarelyModifiedPropertiesNeedSerialization = this.rarelyModifiedPropertiesNeedSerialization;

            return connectionPoint;
        }

        /// <summary>
        /// Deserializes the object using the given archive.
        /// </summary>
        /// <param name="archive">Archive from which data will be read.</param>
        [Description("Deserializes the object using the given archive.")]
        public override void Deserialize(StructuredDeserializationArchive archive)
        {
            base.Deserialize(archive);

            int version = archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)3);
            this.type = (ConnectionPointType)archive.ReadInt32();

            this.connectionsLimit = DomSerializationHelper.ReadMaxLimit(archive);

            if (version < DottedVersion.BuildVersion(1, 0, 0, 2))
                this.connections = archive.ReadObject() as ConnectionCollection;
            else // If no connections allovated, nothing saved to archive
            {
                // The flag is true when nothing was saved, so connections stay null and are
                // created lazily on demand.
                if (!archive.ReadBoolean())
                    this.connections = archive.ReadObject() as ConnectionCollection;
            }

            if (version < DottedVersion.BuildVersion(1, 0, 0, 1))
                this.name = String.Empty;
            else
                this.name = archive.ReadString();

            if (version < DottedVersion.BuildVersion(1, 0, 0, 3))
                this.visible = true;
            else
                this.visible = archive.ReadBoolean();

            // Old archives had no flag, so the need to save visuals is inferred from non-default
            // colour or shape.
            if (version < DottedVersion.BuildVersion(1, 0, 0, 2))
            {
                if (!this.rarelyModifiedPropertiesNeedSerialization)
                    this.rarelyModifiedPropertiesNeedSerialization = (this.OutlineColor != Color.RoyalBlue) || ((int)this.ShapeType != 0); // default shape is cross
            }
            else
            {
                // Newer archives saved nothing for default visuals, so the defaults are reapplied
                // here.
                if (!this.rarelyModifiedPropertiesNeedSerialization)
                {
                    this.OutlineColor = Color.RoyalBlue; // Default
                    this.ShapeType = ElementPointShapeType.Cross; // Default
                    this.rarelyModifiedPropertiesNeedSerialization = false;
                }
            }

            // The collection may have just been read, so its events are hooked only after all
            // fields are restored.
            HookConnectionsEvents();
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
                    // Unhooks before disposing the collection so its events cannot call back into
                    // this point.
                    UnhookConnectionsEvents();

                    if (this.connections != null)
                    {
                        this.connections.Dispose();
                        this.connections = null;
                    }
                }
            }
            finally
            {
                base.Dispose();
            }
        }

        /// <summary>
        /// Callers must unhook the old collection before hooking a new one, or handlers are
        /// attached twice.
        /// </summary>
        void HookConnectionsEvents()
        {
            if (this.connections != null)
            {
                this.connections.CollectionChanging += new CollectionChangeEventHandler(OnConnectionsCollectionChanging);
                this.connections.CollectionChanged += new CollectionChangeEventHandler(OnConnectionsCollectionChanged);
            }
        }

        /// <summary>
        /// Raises CollectionChanged event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">CollectionChangeEventArgs object.</param>
        protected virtual void OnConnectionsCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            RaisePropertyChangedEvent("Connections");
        }

        /// <summary>
        /// Raises CollectionChanging event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">CollectionChangeEventArgs object.</param>
        protected virtual void OnConnectionsCollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            RaisePropertyChangingEvent("Connections");
        }

        /// <summary>
        /// Resets ConnectionsLimit to its default value.
        /// </summary>
        public void ResetConnectionsLimit()
        {
            this.ConnectionsLimit = MaxLimit.NoLimit;
        }

        /// <summary>
        /// Serializes the object using the given archive.
        /// </summary>
        /// <param name="archive">Archive to which data will be written.</param>
        [Description("Serializes the object using the given archive.")]
        public override void Serialize(StructuredSerializationArchive archive)
        {
            base.Serialize(archive);
            archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)3);
            archive.Write((int)this.type);
            DomSerializationHelper.WriteMaxLimit(archive, this.connectionsLimit);

            bool dontSerializeConnections = (this.connections == null || this.connections.Count == 0); // no need to carry this information over to other domain.
            archive.Write(dontSerializeConnections);
            if (!dontSerializeConnections)
                archive.WriteObject(this.connections);

            archive.Write(this.name);
            archive.Write(this.visible);
        }

        /// <summary>
        /// Sets visibility of the connection point.
        /// </summary>
        /// <param name="visible">Visibility flag.</param>
        public void SetVisibility(bool visible)
        {
            // Events fire only when the value actually changes.
            if (this.visible != visible)
            {
                RaisePropertyChangingEvent("Visible");
                this.visible = visible;
                RaisePropertyChangedEvent("Visible");
            }
        }

        /// <summary>
        /// Removing with a new delegate works because delegates to the same method on the same
        /// target compare equal.
        /// </summary>
        void UnhookConnectionsEvents()
        {
            if (this.connections != null)
            {
                this.connections.CollectionChanging -= new CollectionChangeEventHandler(OnConnectionsCollectionChanging);
                this.connections.CollectionChanged -= new CollectionChangeEventHandler(OnConnectionsCollectionChanged);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the cursor that is used when use is clicking on the element point (read-only).
        /// </summary>
        [Browsable(false)]
        [Hookable(false)]
        public override Cursor ClickedCursor
        {
            get
            {
                if (this.Enabled)
                    return ElementPointCursorHelper.Move;
                else
                    return Cursors.No;
            }
        }

        /// <summary>
        /// The collection of plug points that are connected to this connection point.
        /// </summary>
        /// <exception cref="ArgumentNullException">When assigned a null value.</exception>
        /// <exception cref="Exception">When element point is in locked state.</exception>
        [Recordable(false)]
        [Browsable(false)]
        [Category("Data")]
        [Description("The collection of plug points that are connected to this connection point.")]
        [MergableProperty(false)]
        [Hookable(false)]
        public ConnectionCollection Connections
        {
            get
            {
                // Created on first read so points without connections carry no collection.
                if (this.connections == null)
                {
                    this.connections = new ConnectionCollection(this);
                    HookConnectionsEvents();
                }
                return this.connections;
            }
            set
            {
                if (this.connections != value)
                {
                    // Null and locked are checked only when the value differs, so reassigning the
                    // current collection always succeeds.
                    if (value == null)
                        throw new ArgumentNullException("value");
                    else if (Locked)
                        throw new Exception("Cannot modify connections collection - connection point is in locked state.");

                    RaisePropertyChangingEvent("Connections");

                    UnhookConnectionsEvents();
                    // The old collection is handed to the element or its root for later disposal
                    // instead of being disposed here, so undo does not keep it.
                    if (this.connections != null && Owner != null)
                        DisposableObjects.AddDisposableObject(Owner.ProxyOwner == null ? Owner.Root : Owner, this.connections, false); // Called Dispose so don't allow UndoStack to store it

                    this.connections = value;

                    HookConnectionsEvents();

                    RaisePropertyChangedEvent("Connections");
                }
            }
        }

        /// <summary>
        /// Gets the number of plug points connected to this connection point (read-only).
        /// </summary>
        [Browsable(false)]
        [Recordable(false)]
        [MergableProperty(false)]
        [Hookable(false)]
        public int ConnectionsCount
        {
            get
            {
                // Reads the field directly so counting never creates the lazy collection.
                if (this.connections != null)
                    return this.connections.Count;
                else
                    return 0;
            }
        }

        /// <summary>
        /// The maximum number of plug points that can be connected to this connection point.
        /// </summary>
        /// <exception cref="Exception">When cannot modify the connections limit: either a new value conflicts with currenly connected plug points, or element point is in locked state.</exception>
        [Recordable(true)]
        [Category("Behavior")]
        [Description("The maximum number of plug points that can be connected to this connection point.")]
        public MaxLimit ConnectionsLimit
        {
            get
            {
                return this.connectionsLimit;
            }
            set
            {
                if (this.connectionsLimit != value)
                {
                    // A limit below the current plug point count is rejected; for example, with 3
                    // connected, a limit of 2 throws.
                    if (Locked)
                        throw new Exception("Cannot modify connections limit - connection point is in locked state.");
                    else if (value < ConnectionsCount)
                        throw new Exception("Cannot modify connections limit - specified value is less than a number of existing connections.");

                    RaisePropertyChangingEvent("ConnectionsLimit");
                    this.connectionsLimit = value;
                    RaisePropertyChangedEvent("ConnectionsLimit");
                }
            }
        }

        /// <summary>
        /// Overrides description of the element points in order to insert the connection point type there.
        /// </summary>
        [Browsable(false)]
        public override string Description
        {
            get { return String.Format("{0} - {1}", this.Name, this.Type); }
        }

        /// <summary>
        /// Gets the cursor that is used when use is holding the left mouse button on the element point (read-only).
        /// </summary>
        [Hookable(false)]
        [Browsable(false)]
        public override Cursor DraggedCursor
        {
            get
            {
                if (this.Enabled)
                    return ElementPointCursorHelper.Move;
                else
                    return Cursors.No;
            }
        }

        /// <summary>
        /// Gets a flag that specifies whether this element point is enabled (read-only).
        /// A disabled element point cannot be moved.
        /// </summary>
        [Browsable(false)]
        public override bool Enabled
        {
            get
            {
                // A missing collection means zero connections, and a point counts as enabled while
                // the limit exceeds the count; with a limit of 2 and 2 plugs it is disabled.
                return this.connections == null ||
                    this.connectionsLimit > this.connections.Count;
            }
        }

        /// <summary>
        /// Gets the cursor that is used when use is hovering over the element point (read-only).
        /// </summary>
        [Hookable(false)]
        [Browsable(false)]
        public override Cursor HoveredCursor
        {
            get
            {
                if (this.Enabled)
                    return ElementPointCursorHelper.MoveHover;
                else
                    return Cursors.No;
            }
        }

        /// <summary>
        /// Connection point name.
        /// </summary>
        /// <remarks>
        /// Connection point name must be unique within the scope of an element that owns this 
        /// connection point.
        /// </remarks>
        /// <exception cref="ArgumentException">When assigned an invalid name that is not unique within the owner.</exception>
        /// <exception cref="Exception">When element point is in locked state.</exception>
        [Recordable(true)]
        [Category("Data")]
        [Description("Connection point name.")]
        [MergableProperty(false)]
        public string Name
        {
            get { return this.name; }
            set 
            {
                // An identical name skips both the lock check and the uniqueness check.
                if (this.name != value)
                {
                    if (Locked)
                        throw new Exception("Cannot modify name - connection point is in locked state.");
                    else if (Owner != null
                        && Owner.ConnectionPoints.Contains(value))
                        throw new ArgumentException("Invalid name. Connection point name must be unique within the scope of the element that owns this connection point.", "value");

                    RaisePropertyChangingEvent("Name");
                    this.name = value;
                    RaisePropertyChangedEvent("Name");
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the element that owns the element point.
        /// null value indicates that the element point is not owned by any element.
        /// </summary>
        /// <exception cref="Exception">When element point can't be reassigned to the specified owner.</exception>
        [Recordable(false)]
        [Browsable(false)]
        [Hookable(false)]
        public override Element Owner
        {
            get
            {
                return base.Owner;
            }
            set
            {
                if (base.Owner != value)
                {
                    // Holds the previous owner; the getter already returns base.Owner, which is
                    // changed on the next line.
                    Element nOwner = Owner;
                    // The new owner is stored before collection updates, so the collections see
                    // the changed owner when they run.
                    base.Owner = value;

                    // Removing from the old collection runs its ResetItem, which skips clearing
                    // the owner because the owner no longer matches.
                    if (nOwner != null)
                        nOwner.ConnectionPoints.Remove(this); // Remove from current owner first, so 'SetOwner' wouldn't be called again

                    // The Contains check stops re-adding when the owner was set by the collection
                    // itself during insertion.
                    if (Owner != null
                        && !Owner.ConnectionPoints.Contains(this))
                        Owner.ConnectionPoints.Add(this);
                }
            }
        }

        /// <summary>
        /// Connection point type.
        /// </summary>
        /// <exception cref="Exception">When element point is in locked state.</exception>
        [Recordable(true)]
        [Category("Behavior")]
        [DefaultValue(3)]
        [Description("Connection point type.")]
        public ConnectionPointType Type
        {
            get { return this.type; }
            set 
            {
                if (this.type != value)
                {
                    if (Locked)
                        throw new Exception("Cannot modify type - connection point is in locked state.");

                    RaisePropertyChangingEvent("Type");
                    this.type = value;
                    RaisePropertyChangedEvent("Type");
                }
            }
        }

        /// <summary>
        /// Abstract property that specifies whether the element point is visible on screen.
        /// </summary>
        [Browsable(false)]
        public override bool Visible
        {
            get
            {
                // An unowned point is never shown, whatever its own flag says.
                if (Owner == null)
                    return false;
                return this.visible;
            }
        }

        #endregion
    }
}
