using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Logging;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// A base collection class for the extended collection system.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This class is a base collection class for collections within the framework. This class extends the standard
    /// <see cref="CollectionBase">collection base</see> class to provide you with more capabilities when using the
    /// class engine. When using the builder, you can easily derive all your extended collections from this base
    /// class.
    /// </para>
    /// <para>
    /// Objects derived from this class have extended event handling systems and serialization capabilities. The
    /// methods that usually need to be overridden are the <see cref="SerializeExtraData"/> and
    /// <see cref="DeserializeExtraData"/> methods, which allow you to serialize extra data about the collection.
    /// There are also several other methods that can be overridden to provide you with greater control over
    /// eventing within the collection.
    /// </para>
    /// </remarks>
    [DefaultEvent( "CollectionChanged" )]
    public abstract class ExtendedCollectionBase : CollectionBase, IList, ICollection, IEnumerable, IDisposable,
                                                   IInlineSerialization
    {
        #region constructors and destructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="archive">
        /// The <see cref="StructuredDeserializationArchive"/> to read the object from.
        /// </param>
        [Description( "Constructor." )]
        protected ExtendedCollectionBase( StructuredDeserializationArchive archive )
        {
            // intentionally does nothing else
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="raiseRefreshOnItemPropertyChanged">
        /// The flag that indicates if the collection should raise refresh on item property changed.
        /// </param>
        protected ExtendedCollectionBase( bool raiseRefreshOnItemPropertyChanged )
        {
            // Only this constructor sets the flag. The archive constructor leaves it false, so
            // items read by Deserialize stay unhooked unless a subclass sets
            // RaiseRefreshOnItemPropertyChanged before Deserialize runs.
            this.raiseRefreshOnItemPropertyChanged = raiseRefreshOnItemPropertyChanged;
        }

        #endregion constructors and destructors

        #region fields

        /// <summary>
        /// The elements removed during a Clear call.
        /// </summary>
        private ArrayList clearedElements;

        /// <summary>
        /// The type of object managed by this collection.
        /// </summary>
        private Type collectionItemType;

        /// <summary>
        /// The number of pending delays of the collection changed events.
        /// </summary>
        private int delayCollectionChangedCount;

        /// <summary>
        /// The deserializing flag.
        /// </summary>
        [Description( "The deserializing flag for deserialization." )]
        private bool deserializing;

        /// <summary>
        /// Whether this instance was disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Whether refreshes are raised when items raise property changing/changed events.
        /// </summary>
        private bool raiseRefreshOnItemPropertyChanged;

        #endregion fields

        #region events

        /// <summary>
        /// Action that delays or resumes the collection changed events.
        /// </summary>
        protected sealed class DelayCollectionChangedAction : IInternalAction
        {
            /// <summary>
            /// The action keeps the collection it toggles and the arguments of the call that
            /// recorded it, so undo and redo can replay that call later.
            /// </summary>
            private ExtendedCollectionBase collection;
            private bool raiseEvent;
            private bool startDelay;

            /// <summary>
            /// Undo inverts startDelay and redo repeats it. raiseEvent is kept as given so a
            /// replayed call raises the same events as the recorded one.
            /// </summary>
            public DelayCollectionChangedAction( ExtendedCollectionBase collection, bool startDelay,
                                                 bool raiseEvent )
            {
                this.collection = collection;
                this.startDelay = startDelay;
                this.raiseEvent = raiseEvent;
            }

            #region IAction Members

            #region IInternalAction Members

            [Description( "The action description for the action." )]
            public string ActionDescription
            {
                get
                {
                    if (startDelay) {
                        return "Delays generation of CollectionChanging and CollectionChanged events";
                    }
                    return "Resumes generation of CollectionChanging and CollectionChanged events";
                }
            }

            [Description( "The action name for the action." )]
            public string ActionName
            {
                get
                {
                    if (startDelay) {
                        return "Delays CollectionChanging and CollectionChanged events";
                    }
                    return "Resumes CollectionChanging and CollectionChanged events";
                }
            }

            /// <summary>
            /// Only undo and redo have any effect. Logging and journal playback ignore this action.
            /// </summary>
            [Description( "Logs the action to the provided log system." )]
            public void LogAction( ILogSystem logSystem )
            {
                // does nothing
            }

            [Description( "This is called to replay an action recorded to a journal." )]
            public void PlaybackAction()
            {
                // does nothing
            }

            [Description( "This is called to redo an action recorded as an undoable event." )]
            public void Redo()
            {
                // Redo repeats the recorded call. A recorded start delays again, and a recorded
                // end resumes and raises the Refresh.
                collection.DelayCollectionChangedEvent( startDelay, raiseEvent );
            }

            [Description( "This is called to undo an action recorded as an undoable event." )]
            public void Undo()
            {
                // Over a bulk edit, undo runs in reverse order. Undoing the end action delays
                // first, the item changes are then undone silently, and undoing the start action
                // resumes and raises one Refresh.
                collection.DelayCollectionChangedEvent( !startDelay, raiseEvent );
            }

            #endregion IInternalAction Members

            #endregion IAction Members
        }

        #region CollectionChanged

        /// <summary>
        /// Called when the collection is changed.
        /// </summary>
        /// <remarks>This event raised when collection changes have occurred.</remarks>
        public event CollectionChangeEventHandler CollectionChanged;

        #endregion CollectionChanged

        #region CollectionChanging

        /// <summary>
        /// This event is raised when the collection is about to change. Note that it is not possible to cancel a
        /// collection change on the collection class; use a collection editor to cancel a collection change.
        /// </summary>
        public event CollectionChangeEventHandler CollectionChanging;

        #endregion CollectionChanging

        #region CollectionEditingStatusChanged

        /// <summary>
        /// This event is raised to provide a collection editor with information about the state of a collection
        /// editing session.
        /// </summary>
        public event CollectionEditingStatusChangedEventHandler CollectionEditingStatusChanged;

        #endregion CollectionEditingStatusChanged

        #region PropertyChanged

        /// <summary>
        /// The PropertyChanged event, raised after any object property value has been changed.
        /// </summary>
        [Description( "The PropertyChanged event, raised after any object property value has been changed." )]
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion PropertyChanged

        #region PropertyChanging

        /// <summary>
        /// The PropertyChanging event, raised when any object property value is about to be changed.
        /// </summary>
        [Description( "The PropertyChanging event, raised when any object property value is about to be changed." )]
        public event PropertyChangedEventHandler PropertyChanging;

        #endregion PropertyChanging

        #endregion events

        #region functions

        #region public

        #region AddRange

        /// <summary>
        /// Adds a collection into another collection.
        /// </summary>
        /// <param name="collection">
        /// The <see cref="ICollection"/> to add.
        /// </param>
        public void AddRange( System.Collections.ICollection collection )
        {
            // A null source throws before anything is added. After that, an exception from one
            // item leaves the earlier items in the collection.
            if (collection == null)
                throw new ArgumentNullException( "collection" );

            // Adding through List rather than InnerList runs the insert hooks. Each item is
            // initialized, hooked and reported on its own unless events are delayed.
            foreach (object item in collection)
                List.Add( item );
        }

        #endregion AddRange

        #region DelayCollectionChangedEvent

        /// <summary>
        /// Pauses or resumes propagation of CollectionChanging and CollectionChanged events.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This needs to be called prior to doing any sort of mass collection change in order to inhibit the
        /// firing of the events. Note that a DelayCollectionChangedEvent (begin, end) pair should always be
        /// enclosed inside a (BeginChange, EndChange) pair in order to insure that all events properly fire at
        /// the end of the change.
        /// </para>
        /// <para>
        /// This method fires the CollectionChanging event before starting the delay and the CollectionChanged
        /// event upon ending the delay. Either firings does nothing if either the current collection event delay
        /// count is greater than zero or if the raiseEvent flag is false.
        /// </para>
        /// </remarks>
        /// <param name="delay">
        /// the flag that indicates if the collection changed event should be delayed.
        /// </param>
        /// <param name="raiseEvent">the flg that indicates if the CollectionChanged event should be raised.</param>
        public void DelayCollectionChangedEvent( bool delay, bool raiseEvent )
        {
            // raise CollectionChanging event here.
            if (delay && !IsCollectionChangedEventDelayed && raiseEvent) {
                // The start is recorded as an internal action so undo can replay it. Nothing is
                // recorded without an owner, or when the owner is an Element that has a
                // ProxyOwner.
                if (BaseObjectOwner != null) {
                    if ( !(BaseObjectOwner is Element) || ((Element)BaseObjectOwner).ProxyOwner == null )
                    {
                        DelayCollectionChangedAction delayAction =
                            new DelayCollectionChangedAction( this, delay, raiseEvent );

                        ActionUtility.RaiseStartInternalActionEvent( BaseObjectOwner.DiagramHostInstanceId );
                        ActionUtility.RaiseEndInternalActionEvent( BaseObjectOwner.DiagramHostInstanceId, false,
                                                                   delayAction );
                    }
                }

                // Raised while the count is still zero. After the increment below,
                // OnCollectionChanging would drop it.
                RaiseCollectionChangingEvent( CollectionChangeAction.Refresh, null );
            }

            // The count rises for every start and falls for every end, whatever raiseEvent is, so
            // calls must come in pairs. It is not clamped, and only a count above zero suppresses
            // events.
            if (delay)
                delayCollectionChangedCount++;
            else
                delayCollectionChangedCount--;

            // Only the end that brings the count back to zero raises the Refresh. With nested
            // pairs, a count going from 2 to 1 raises nothing. Events dropped during the delay are
            // not replayed, so this Refresh is the only notice of them.
            if (!delay && !IsCollectionChangedEventDelayed && raiseEvent) {
                // Raised after the decrement, since OnCollectionChanged drops it while the count
                // is above zero.
                RaiseCollectionChangedEvent( CollectionChangeAction.Refresh, null );

                // The end is recorded as its own internal action, so undo finds one start and one
                // end action around the item changes recorded between them.
                if (BaseObjectOwner != null) {
                    if ( !(BaseObjectOwner is Element) || ((Element)BaseObjectOwner).ProxyOwner == null )
                    {
                        DelayCollectionChangedAction delayAction =
                            new DelayCollectionChangedAction( this, delay, raiseEvent );

                        ActionUtility.RaiseStartInternalActionEvent( BaseObjectOwner.DiagramHostInstanceId );
                        ActionUtility.RaiseEndInternalActionEvent( BaseObjectOwner.DiagramHostInstanceId, false,
                                                                   delayAction );
                    }
                }
            }
        }

        #endregion DelayCollectionChangedEvent

        #region Deserialize

        /// <summary>
        /// Deserializes the object using the given archive.
        /// </summary>
        /// <param name="archive">
        /// The <see cref="StructuredDeserializationArchive"/> to read the object from.
        /// </param>
        [Description( "Deserializes the object using the given archive." )]
        public virtual void Deserialize( StructuredDeserializationArchive archive )
        {
            // read the version number
            archive.ReadVersion( 1, 0, 0, 0 );

            // read the number of elements stored in the archive
            int size = archive.ReadInt32();

            // deserialize each element in the stream
            InnerList.Clear();
            // The layout must match Serialize: version, count, that many objects, then the
            // subclass's extra data. Items go straight into InnerList, so no insert events,
            // InitializeItem calls or per-item hooking happen while reading.
            for (int index = 0; index < size; index++) {
                // Each object passes through MapDeserializedObject and the mapped value is what is
                // stored. The object handed to it may be null.
                InnerList.Add( MapDeserializedObject( archive.ReadObject() ) );
            }

            // Extra data is read after the items and before hooking, the same position at which
            // Serialize writes it.
            DeserializeExtraData( archive );

            // hook up to all the items in this collection
            foreach (object item in InnerList) {
                // Hooking runs for every stored item, including any a subclass added in
                // DeserializeExtraData. It does nothing unless RaiseRefreshOnItemPropertyChanged
                // is set.
                HookItem( item );
            }
        }

        #region DeserializeExtraData

        /// <summary>
        /// Deserializes extra data for the collection.
        /// </summary>
        /// <param name="archive">The <see cref="StructuredDeserializationArchive"/> to read from.</param>
        [Description( "Serializes extra data for the collection." )]
        protected virtual void DeserializeExtraData( StructuredDeserializationArchive archive )
        {
            // default implementation does nothing
            // this is intentional
        }

        #endregion DeserializeExtraData

        #endregion Deserialize

        #region IDisposable Members

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        public virtual void Dispose()
        {
            // Unhooking runs only on the first call. The items stay in the collection and are not
            // disposed.
            if (!disposed) {
                // remove this class as a listener for all items in this collection
                foreach (object gdo in this) {
                    UnhookItem( gdo );
                }
            }

            disposed = true;
        }

        #endregion IDisposable Members

        #region Move

        /// <summary>
        /// Moves an item from an old index to a new index.
        /// </summary>
        /// <param name="oldIndex">
        /// The old index of the item to be moved.
        /// </param>
        /// <param name="newIndex">
        /// The new index for the item to be moved.
        /// </param>
        public virtual void Move( int oldIndex, int newIndex )
        {
            // The move goes through InnerList, so no insert or remove hooks run. The item keeps
            // its hooks, is neither reset nor initialized again, and only a Refresh pair is
            // raised. Equal indexes raise nothing.
            if (oldIndex != newIndex) {
                object item = InnerList[ oldIndex ];

                RaiseCollectionChangingEvent( CollectionChangeAction.Refresh, null );

                // Removing first shifts later items down by one. With 5 items, Move(1, 5) leaves
                // Count at 4; newIndex 5 is greater than 4 and becomes 4, so the item goes to the
                // end. Move(1, 3) inserts at 3 as given. Other out-of-range indexes make InnerList
                // throw.
                InnerList.RemoveAt( oldIndex );
                if (oldIndex < newIndex && newIndex > Count)
                    newIndex--;
                InnerList.Insert( newIndex, item );

                RaiseCollectionChangedEvent( CollectionChangeAction.Refresh, null );
            }
        }

        #endregion Move

        #region RaiseCollectionChangedEvent

        /// <summary>
        /// Raises the collection changed event.
        /// </summary>
        /// <param name="action">
        /// The collection change action to be reported through the event.
        /// </param>
        /// <param name="element">
        /// The element affected by the collection change.
        /// </param>
        protected void RaiseCollectionChangedEvent( CollectionChangeAction action, object element )
        {
            // Goes through the virtual OnCollectionChanged, so delay and deserializing suppression
            // apply to every caller.
            CollectionChangeEventArgs e = new CollectionChangeEventArgs( action, element );
            OnCollectionChanged( e );
        }

        #endregion RaiseCollectionChangedEvent

        #region RaiseCollectionChangingEvent

        /// <summary>
        /// Raises the collection changing event.
        /// </summary>
        /// <param name="action">
        /// The collection change action to be reported through the event.
        /// </param>
        /// <param name="element">
        /// The element affected by the collection change.
        /// </param>
        protected void RaiseCollectionChangingEvent( CollectionChangeAction action, object element )
        {
            CollectionChangeEventArgs e = new CollectionChangeEventArgs( action, element );
            OnCollectionChanging( e );
        }

        #endregion RaiseCollectionChangingEvent

        #region RaiseCollectionEditingStatusChangedEvent

        /// <summary>
        /// Raises the collection editing status changed event.
        /// </summary>
        /// <param name="status">
        /// The collection editing status change to be reported through the event.
        /// </param>
        protected void RaiseCollectionEditingStatusChangedEvent( CollectionEditingStatus status )
        {
            // Editing status events are not held back by the delay count, only by the
            // deserializing flag.
            CollectionEditingStatusChangedEventArgs e = new CollectionEditingStatusChangedEventArgs( status );
            OnCollectionEditingStatusChanged( e );
        }

        #endregion RaiseCollectionEditingStatusChangedEvent

        #region RaisePropertyChangedEvent

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        /// <param name="propertyName">The name of the property of this object that has changed.</param>
        protected void RaisePropertyChangedEvent( string propertyName )
        {
            // Property events ignore the delay count and are dropped only while deserializing.
            PropertyChangedEventArgs e = new PropertyChangedEventArgs( propertyName );
            OnPropertyChanged( e );
        }

        #endregion RaisePropertyChangedEvent

        #region RaisePropertyChangingEvent

        /// <summary>
        /// Raises the property changing event.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property of this object that is going to change.
        /// </param>
        protected void RaisePropertyChangingEvent( string propertyName )
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs( propertyName );
            OnPropertyChanging( e );
        }

        #endregion RaisePropertyChangingEvent

        #region RemoveRange

        /// <summary>
        /// Removes the given range from the collection.
        /// </summary>
        /// <param name="index">Zero based index to start removing items.</param>
        /// <param name="count">The number of items to remove.</param>
        public void RemoveRange( int index, int count )
        {
            // Removes at the same index each time because every removal shifts the later items
            // down. Index 2 with count 3 removes the items first at 2, 3 and 4. Each removal
            // raises its own events unless a delay is active, and a count of zero or less removes
            // nothing.
            for (int i = index; i < index + count; i++)
                RemoveAt( index );
        }

        #endregion RemoveRange

        #region Serialize

        /// <summary>
        /// Serializes the object using the given archive.
        /// </summary>
        /// <param name="archive">The <see cref="StructuredSerializationArchive"/> to write to.</param>
        [Description( "Serializes the object using the given archive." )]
        public virtual void Serialize( StructuredSerializationArchive archive )
        {
            // write the version number
            archive.WriteVersion( 1, 0, 0, 0 );

            // write the number of elements stored in the collection
            archive.Write( Count );

            // iterate through each serializable object in the collection
            foreach (object obj in InnerList) {
                // Objects are written in list order after the count, and Deserialize reads back
                // exactly that many.
                archive.WriteObject( obj );
            }

            // Extra data follows the items. An override of SerializeExtraData must write exactly
            // what the matching DeserializeExtraData reads.
            SerializeExtraData( archive );
        }

        #region SerializeExtraData

        /// <summary>
        /// Serializes extra data for the collection.
        /// </summary>
        /// <param name="archive">The <see cref="StructuredSerializationArchive"/> to write to.</param>
        [Description( "Serializes extra data for the collection." )]
        protected virtual void SerializeExtraData( StructuredSerializationArchive archive )
        {
            // default does nothing
            // this is intentional
        }

        #endregion SerializeExtraData

        #endregion Serialize

        #region SetCollectionEditingStatus

        /// <summary>
        /// Sets the collection editing status. This method is called internally by the collection editor to let the
        /// collection know the state of the editing session.
        /// </summary>
        /// <param name="status">The new collection editing status.</param>
        protected virtual void SetCollectionEditingStatus( CollectionEditingStatus status )
        {
            RaiseCollectionEditingStatusChangedEvent( status );
        }

        #endregion SetCollectionEditingStatus

        #region SetItems

        /// <summary>
        /// Sets the items to an array of objects.
        /// </summary>
        /// <param name="value">the values to be set into the list of objects.</param>
        protected virtual void SetItems( object[] value )
        {
            // The whole update runs inside one delay, so listeners see a single Changing and a
            // single Changed Refresh instead of one pair per step. The finally ends the delay even
            // when a step throws. value must not be null.
            DelayCollectionChangedEvent( true, true );
            try {
                // Value types compare by value, so they are replaced wholesale: clear, then add in
                // order. CollectionItemType is object when no Item or Items property is found,
                // which takes the reference path below.
                if (CollectionItemType.IsValueType) {
                    Clear();

                    for (int j = 0; j < value.Length; j++) {
                        List.Add( value[ j ] );
                    }
                }
                else {
                    // build a list of those things we know we want to keep (things that are already in the list).
                    ArrayList keep = new ArrayList();
                    // build a list of things we don't already have in the list.
                    ArrayList add = new ArrayList();
                    // List.Contains goes through IList.Contains below, so geometry primitives
                    // match by reference. keep and add themselves use ArrayList.Contains, which
                    // calls Equals.
                    foreach (object item in value) {
                        if (List.Contains( item ))
                            keep.Add( item );
                        else
                            add.Add( item );
                    }


                    // now, get the ones that we already have that aren't in our keep list... these need
                    // to be removed.
                    ArrayList remove = new ArrayList();
                    // Whatever is in the list but not in keep is taken out with List.Remove, which
                    // unhooks and resets it.
                    foreach (object item in List) {
                        if (!keep.Contains( item ))
                            remove.Add( item );
                    }

                    // remove the things in the remove list from the main list.
                    foreach (object item in remove) {
                        List.Remove( item );
                    }

                    // loop through the value array and set the items accordingly
                    for (int index = 0; index < value.Length; index++) {
                        // Placing each item of value at its own index leaves the list in the order
                        // of value. Kept items are moved without being unhooked, and new items are
                        // inserted, so they are initialized and hooked. With list A B C and value
                        // C A D: B is removed, C moves from 1 to 0, A is already at 1, and D is
                        // inserted at 2.
                        object item = value.GetValue( index );
                        if (keep.Contains( item )) // this is something we already have.. move it in the list
                            Move( List.IndexOf( item ), index );
                        else
                            // the item must be new... just insert it into the list
                            List.Insert( index, item );
                    }
                }
            }
            finally {
                // Ends the delay and raises the one Refresh pair. raiseEvent matches the start so
                // the count pairs up.
                DelayCollectionChangedEvent( false, true );
            }
        }

        #endregion SetItems

        #region IList Members

        /// <summary>
        /// Determines whether an object exists within the collection.
        /// </summary>
        /// <remarks>
        /// It makes no sense to call an object derived from an element to determine if the object exists within
        /// the inner list. The normal implementation relys on the objects .Equals implementation, which is not
        /// overridden on the element class. This will ignore any aggregates in the element and will explode with
        /// an exception once the aggregates are disposed.
        /// </remarks>
        /// <param name="item">item to looked(checked) for within the collection.</param>
        /// <returns>true if the collection contains an object; otherwise, false.</returns>
        bool IList.Contains( object item )
        {
            // Reference-type geometry primitives are matched by identity, not by Equals. Boxed
            // value types that implement the interface still go through InnerList.Contains.
            if (item is IxdaLio.DrariRix.Geometry2D.IGeometryPrimitive && !item.GetType().IsValueType) {
                for (int i = 0; i < Count; i++) {
                    if (InnerList[ i ] == item)
                        return true;
                }

                return false;
            }

            return InnerList.Contains( item );
        }

        /// <summary>
        /// The index of this item within the collection.
        /// </summary>
        /// <remarks>
        /// It makes no sense to call an object derived from an element to determine the index of the object within
        /// the inner list. The normal implementation relys on the objects .Equals implementation, which is not
        /// overridden for the element. This will ignore any aggregates in the element and will explode with an
        /// exception once the aggregates are disposed.
        /// </remarks>
        /// <param name="item">The given item to determine the index for.</param>
        /// <returns>The index for the given object within the collection.</returns>
        int IList.IndexOf( object item )
        {
            // Same identity rule as Contains. Returns -1 when the item is absent.
            if (item is IxdaLio.DrariRix.Geometry2D.IGeometryPrimitive && !item.GetType().IsValueType) {
                for (int i = 0; i < Count; i++) {
                    if (InnerList[ i ] == item)
                        return i;
                }

                return -1;
            }

            return InnerList.IndexOf( item );
        }

        #endregion IList Members

        #endregion public

        #region protected

        #region GetCollectionItemType

        /// <summary>
        /// Gets the type of object managed by this collection.
        /// </summary>
        /// <returns>The <see cref="Type"/> for the item type managed by this collection.</returns>
        protected virtual Type GetCollectionItemType()
        {
            // Looks for a public property named Item or Items, the name C# gives an indexer by
            // default, and takes whichever GetProperties lists first. Without one the type is
            // object. CollectionItemType caches the result, so this runs once per instance.
            foreach (PropertyInfo pi in GetType().GetProperties()) {
                if (pi.Name == "Item" || pi.Name == "Items")
                    return pi.PropertyType;
            }
            return typeof(object);
        }

        #endregion GetCollectionItemType

        #region HookItem

        /// <summary>
        /// Hooks all events for the given item.
        /// </summary>
        /// <param name="item">
        /// The item to hook events for.
        /// </param>
        protected virtual void HookItem( object item )
        {
            // Events are found by name through reflection, so any item exposing them is hooked. A
            // pair is hooked only when both of its events exist. AddEventHandler throws if an
            // event's delegate type is not PropertyChangedEventHandler or
            // CollectionChangeEventHandler. Null items are skipped, and so is everything while the
            // flag is off.
            if (item != null && raiseRefreshOnItemPropertyChanged) {
                // hook the PropertyChanging and PropertyChanged events
                EventInfo ei1 = item.GetType().GetEvent( "PropertyChanging" );
                EventInfo ei2 = item.GetType().GetEvent( "PropertyChanged" );
                if (ei1 != null && ei2 != null) {
                    ei1.AddEventHandler( item, new PropertyChangedEventHandler( OnItemPropertyChanging ) );
                    ei2.AddEventHandler( item, new PropertyChangedEventHandler( OnItemPropertyChanged ) );
                }

                // hook the CollectionChanging and CollectionChanged events
                EventInfo ei3 = item.GetType().GetEvent( "CollectionChanging" );
                EventInfo ei4 = item.GetType().GetEvent( "CollectionChanged" );
                if (ei3 != null && ei4 != null) {
                    ei3.AddEventHandler( item, new CollectionChangeEventHandler( OnItemCollectionChanging ) );
                    ei4.AddEventHandler( item, new CollectionChangeEventHandler( OnItemCollectionChanged ) );
                }
            }
        }

        #endregion HookItem

        #region InitializeItem

        /// <summary>
        /// Initializes an item that was newly created or set within the collection.
        /// </summary>
        /// <param name="item">The item that was created or set.</param>
        protected virtual void InitializeItem( object item )
        {
            // default does nothing
            // this is intentional
        }

        #endregion InitializeItem

        #region MapDeserializedObject

        /// <summary>
        /// <para>
        /// Maps a deserialized object prior to inserting it into the collection. This is used to map deserialized
        /// objects, which will contain everything except aggregated data, into the appropriate object form, such
        /// as translating an ordinary element into an aggregate.
        /// </para>
        /// <para>
        /// The default implementation of this simply returns the object as it is.
        /// </para>
        /// </summary>
        /// <param name="deserializedObject">
        /// The deserialized object to map into something else, usually an Element. This may be null at times.
        /// </param>
        /// <returns>
        /// The mapped object is returned. In most cases, there is no mapping done and the given object is
        /// returned.
        /// </returns>
        [Description( "Attempts to map a deserialized object prior to inserting it into the collection." )]
        protected virtual object MapDeserializedObject( object deserializedObject )
        {
            // default implementation simply returns the object
            // this is intentional
            return deserializedObject;
        }

        #endregion MapDeserializedObject

        #region OnClear

        /// <summary>
        /// The Clear routine is overridden and will raise event for CollectionChanged.
        /// </summary>
        protected override void OnClear()
        {
            // CollectionBase.Clear calls this before emptying InnerList and OnClearComplete after.
            // An empty collection raises nothing here and leaves clearedElements empty, so
            // OnClearComplete raises nothing either.
            if (List.Count != 0) {
                // One item is reported as a Remove of that item; more than one is reported as a
                // Refresh with no element. OnClearComplete uses the same rule for Changed.
                if (List.Count == 1)
                    RaiseCollectionChangingEvent( CollectionChangeAction.Remove, List[ 0 ] );
                else
                    RaiseCollectionChangingEvent( CollectionChangeAction.Refresh, null );

                if (List.Count > 0) {
                    if (clearedElements == null)
                        clearedElements = new ArrayList();
                    // The items are copied before the list is emptied so OnClearComplete can reset
                    // them and report the removal.
                    clearedElements.AddRange( List );
                }

                foreach (object item in List) {
                    // Unhooked before removal, as OnRemove does for single items.
                    UnhookItem( item );
                }

                base.OnClear();
            }
        }

        #endregion OnClear

        #region OnClearComplete

        /// <summary>
        /// Called on collection clear.
        /// </summary>
        protected override void OnClearComplete()
        {
            base.OnClearComplete();

            if (clearedElements != null && clearedElements.Count > 0) {
                int count = clearedElements.Count;
                foreach (object item in clearedElements) {
                    // ResetItem runs for every cleared item before the Changed event, as in
                    // OnRemoveComplete.
                    ResetItem( item );
                }

                if (count == 1)
                    RaiseCollectionChangedEvent( CollectionChangeAction.Remove, clearedElements[ 0 ] );
                else
                    RaiseCollectionChangedEvent( CollectionChangeAction.Refresh, null );

                // Emptied only after the event, so CollectionChanged handlers can still read
                // ClearedElements.
                clearedElements.Clear();
            }
        }

        #endregion OnClearComplete

        #region OnCollectionChanged

        /// <summary>
        /// This routine will raise event for CollectionChanged.
        /// </summary>
        /// <param name="e">A <see cref="CollectionChangeEventArgs">CollectionChangeEventArgs</see> that contains the event data.</param>
        protected virtual void OnCollectionChanged( CollectionChangeEventArgs e )
        {
            // While delayed or deserializing, events are dropped, not queued. The end of a delay
            // raises one Refresh instead.
            if (!IsCollectionChangedEventDelayed && !deserializing && CollectionChanged != null)
                CollectionChanged( this, e );
        }

        #endregion OnCollectionChanged

        #region OnCollectionChanging

        /// <summary>
        /// This routine will raise event for CollectionChanging.
        /// </summary>
        /// <param name="e">A <see cref="CollectionChangeEventArgs">CollectionChangeEventArgs</see> that contains the event data.</param>
        protected virtual void OnCollectionChanging( CollectionChangeEventArgs e )
        {
            // the CollectionChanging event is never cancelable
            if (!IsCollectionChangedEventDelayed && !deserializing && CollectionChanging != null)
                CollectionChanging( this, e );
        }

        #endregion OnCollectionChanging

        #region OnCollectionEditingStatusChanged

        /// <summary>
        /// This routine will raise event for CollectionEditingStatusChanged.
        /// </summary>
        /// <param name="e">A<see cref="CollectionEditingStatusChangedEventHandler">CollectionEditingStatusChangedEventHandler</see> that contains the event data.</param>
        protected virtual void OnCollectionEditingStatusChanged( CollectionEditingStatusChangedEventArgs e )
        {
            if (!deserializing && CollectionEditingStatusChanged != null)
                CollectionEditingStatusChanged( this, e );
        }

        #endregion OnCollectionEditingStatusChanged

        #region OnInsert

        /// <summary>
        /// The OnInsert is overridden and will raise event for CollectionChanged.
        /// </summary>
        /// <param name="index">The zero-based index for the item to insert.</param>
        /// <param name="item">The object to insert.</param>
        protected override void OnInsert( int index, object item )
        {
            // Raised before CollectionBase adds the item, so handlers see the list without it.
            RaiseCollectionChangingEvent( CollectionChangeAction.Add, item );

            base.OnInsert( index, item );
        }

        #endregion OnInsert

        #region OnInsertComplete

        /// <summary>
        /// Called on completion of the insert.
        /// </summary>
        /// <param name="index">The zero-based index for the item that was inserted.</param>
        /// <param name="item">The object that was inserted.</param>
        protected override void OnInsertComplete( int index, object item )
        {
            // If this method throws, CollectionBase takes the inserted item back out.
            base.OnInsertComplete( index, item );

            // The item is initialized, then hooked, then reported, so Changed handlers see an
            // initialized and hooked item.
            InitializeItem( item );
            HookItem( item );

            RaiseCollectionChangedEvent( CollectionChangeAction.Add, item );
        }

        #endregion OnInsertComplete

        #region OnItemCollectionChanged

        /// <summary>
        /// This routine will raise the CollectionChanged event in parent's collection when any of it's child element's
        /// CollectionChanged event is raised.
        /// </summary>
        /// <param name="sender">Child element's which raised the CollectionChanged event.</param>
        /// <param name="e">A <see cref="CollectionChangeEventArgs">CollectionChangeEventArgs</see> that contains the event data.</param>
        protected virtual void OnItemCollectionChanged( object sender, CollectionChangeEventArgs e )
        {
            // We re-raise the event

            // this test is to make sure the item that raised the event is still in the collection properly
            if (List.Contains( sender )) {
                // The item's own action and element are not passed on. Every forwarded change
                // becomes a Refresh naming the sender, and the containment check scans the list
                // once per event.
                RaiseCollectionChangedEvent( CollectionChangeAction.Refresh, sender );
            }
        }

        #endregion OnItemCollectionChanged

        #region OnItemCollectionChanging

        /// <summary>
        /// This routine will raise CollectionChanging event in parent's collection when any of it's child element's
        ///  CollectionChanging event is raised.
        /// </summary>
        /// <param name="sender">Child element's which raised the CollectionChanging event.</param>
        /// <param name="e">A <see cref="CollectionChangeEventArgs">CollectionChangeEventArgs</see> that contains the event data.</param>
        protected virtual void OnItemCollectionChanging( object sender, CollectionChangeEventArgs e )
        {
            // We re-raise the event

            // this test is to make sure the item that raised the event is still in the collection properly
            if (List.Contains( sender )) {
                // Same forwarding rule as OnItemCollectionChanged: a Refresh naming the sender,
                // only while it is still in the list.
                RaiseCollectionChangingEvent( CollectionChangeAction.Refresh, sender );
            }
        }

        #endregion OnItemCollectionChanging

        #region OnItemPropertyChanged

        /// <summary>
        /// This routine will raise CollectionChanged event in parent collection when any of it's child element's
        /// PropertyChanged event is raised.
        /// </summary>
        /// <param name="sender">Child element's which raised the PropertyChanged event.</param>
        /// <param name="e">A <see cref="PropertyChangedEventArgs">PropertyChangedEventArgs</see> that contains the event data.</param>
        protected virtual void OnItemPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // We re-raise the event

            // this test is to make sure the item that raised the event is still in the collection properly
            if (List.Contains( sender ))
                RaiseCollectionChangedEvent( CollectionChangeAction.Refresh, sender );
        }

        #endregion OnItemPropertyChanged

        #region OnItemPropertyChanging

        /// <summary>
        /// This routine will raise CollectionChanging event in parent collection when any of it's child element's
        /// PropertyChanging event is raised.
        /// </summary>
        /// <param name="sender">Child element's which raised the PropertyChanging event.</param>
        /// <param name="e">A <see cref="PropertyChangedEventArgs">PropertyChangedEventArgs</see> that contains the event data.</param>
        protected virtual void OnItemPropertyChanging( object sender, PropertyChangedEventArgs e )
        {
            // We re-raise the event

            // this test is to make sure the item that raised the event is still in the collection properly
            if (List.Contains( sender ))
                RaiseCollectionChangingEvent( CollectionChangeAction.Refresh, sender );
        }

        #endregion OnItemPropertyChanging

        #region OnPropertyChanged

        /// <summary>
        /// This routine will raise PropertyChanged event.
        /// </summary>
        /// <param name="e">A <see cref="PropertyChangedEventArgs">PropertyChangedEventArgs</see> that contains the event data.</param>
        protected virtual void OnPropertyChanged( PropertyChangedEventArgs e )
        {
            if (!deserializing && PropertyChanged != null)
                PropertyChanged( this, e );
        }

        #endregion OnPropertyChanged

        #region OnPropertyChanging

        /// <summary>
        /// This routine will raise PropertyChanging event.
        /// </summary>
        /// <param name="e">A <see cref="PropertyChangedEventArgs">PropertyChangedEventArgs</see> that contains the event data.</param>
        protected virtual void OnPropertyChanging( PropertyChangedEventArgs e )
        {
            if (!deserializing && PropertyChanging != null)
                PropertyChanging( this, e );
        }

        #endregion OnPropertyChanging

        #region OnRemove

        /// <summary>
        /// The OnRemove is overridden and will raise event for CollectionChanged.
        /// </summary>
        /// <param name="index">The zero-based index for the item to remove.</param>
        /// <param name="item">The object to remove.</param>
        protected override void OnRemove( int index, object item )
        {
            // Unhooked before Changing is raised, so the item's own events during removal are no
            // longer forwarded.
            UnhookItem( item );

            RaiseCollectionChangingEvent( CollectionChangeAction.Remove, item );

            base.OnRemove( index, item );
        }

        #endregion OnRemove

        #region OnRemoveComplete

        /// <summary>
        /// Called on completion of the remove.
        /// </summary>
        /// <param name="index">The zero-based index for the item that was removed.</param>
        /// <param name="item">The object that was removed.</param>
        protected override void OnRemoveComplete( int index, object item )
        {
            base.OnRemoveComplete( index, item );

            // ResetItem runs after the item has left InnerList and before Changed is raised.
            ResetItem( item );

            RaiseCollectionChangedEvent( CollectionChangeAction.Remove, item );
        }

        #endregion OnRemoveComplete

        #region OnSet

        /// <summary>
        /// The OnSet is overridden and will raise event for collection changed.
        /// </summary>
        /// <param name="index">The zero-based index of <c>oldItem</c>.</param>
        /// <param name="oldItem">The object to replace.</param>
        /// <param name="newItem">Replacement object, -or- null.</param>
        protected override void OnSet( int index, object oldItem, object newItem )
        {
            // The old item is unhooked, and the Changing Refresh names the old item. The Changed
            // Refresh in OnSetComplete names the new one.
            UnhookItem( oldItem );

            RaiseCollectionChangingEvent( CollectionChangeAction.Refresh, oldItem );

            base.OnSet( index, oldItem, newItem );
        }

        #endregion OnSet

        #region OnSetComplete

        /// <summary>
        /// This routine will hook new item's and raise completion of OnSet event.
        /// </summary>
        /// <param name="index">The zero-based index for the item that was inserted.</param>
        /// <param name="oldItem">The object that was replaced.</param>
        /// <param name="newItem">The object that replaced the old one.</param>
        protected override void OnSetComplete( int index, object oldItem, object newItem )
        {
            base.OnSetComplete( index, oldItem, newItem );

            // The old item is reset and the new one initialized and hooked, the same steps as a
            // remove followed by an insert.
            ResetItem( oldItem );

            InitializeItem( newItem );
            HookItem( newItem );

            RaiseCollectionChangedEvent( CollectionChangeAction.Refresh, newItem );
        }

        #endregion OnSetComplete

        #region ResetItem

        /// <summary>
        /// Called when an item is removed from the collection.
        /// </summary>
        /// <param name="item">The item being removed from the collection.</param>
        protected virtual void ResetItem( object item )
        {
            // default does nothing
            // this is intentional
        }

        #endregion ResetItem

        #region UnhookItem

        /// <summary>
        /// Unhooks all events for the give item.
        /// </summary>
        /// <param name="item">
        /// the item to unhook all events for.
        /// </param>
        protected virtual void UnhookItem( object item )
        {
            // Removes the same handlers HookItem adds. A new delegate matches because delegates
            // compare by target and method. The flag is tested now, not when the item was hooked,
            // so change RaiseRefreshOnItemPropertyChanged only while the collection holds no
            // items.
            if (item != null && raiseRefreshOnItemPropertyChanged) {
                // unhook the PropertyChanging and PropertyChanged events
                EventInfo ei1 = item.GetType().GetEvent( "PropertyChanging" );
                EventInfo ei2 = item.GetType().GetEvent( "PropertyChanged" );
                if (ei1 != null && ei2 != null) {
                    ei1.RemoveEventHandler( item, new PropertyChangedEventHandler( OnItemPropertyChanging ) );
                    ei2.RemoveEventHandler( item, new PropertyChangedEventHandler( OnItemPropertyChanged ) );
                }

                // unhook the CollectionChanging and CollectionChanged events
                EventInfo ei3 = item.GetType().GetEvent( "CollectionChanging" );
                EventInfo ei4 = item.GetType().GetEvent( "CollectionChanged" );
                if (ei3 != null && ei4 != null) {
                    ei3.RemoveEventHandler( item, new CollectionChangeEventHandler( OnItemCollectionChanging ) );
                    ei4.RemoveEventHandler( item, new CollectionChangeEventHandler( OnItemCollectionChanged ) );
                }
            }
        }

        #endregion UnhookItem

        #endregion protected

        #endregion functions

        #region properties

        #region public

        #region BaseObjectOwner

        /// <summary>
        /// The base object owner for this collection.
        /// </summary>
        /// <remarks>
        /// This is used internally by the collection to record delays of the collection events as internal
        /// actions. If the object owner is null, no action is recorded.
        /// </remarks>
        [Hookable( false )]
        protected virtual BaseObject BaseObjectOwner
        {
            // The base returns null, so only subclasses that override this record delay actions.
            get { return null; }
        }

        #endregion BaseObjectOwner

        #region Capacity

        /// <summary>
        /// Gets and sets the size of the array that the inner list is being held in.
        /// </summary>
        [Browsable( false )]
        public new int Capacity
        {
            get { return base.Capacity; }
            set { base.Capacity = value; }
        }

        #endregion Capacity

        #region ClearedElements

        /// <summary>
        /// ClearedElements collection represents collection of elements removed during Clear call.
        /// </summary>
        [Hookable( false )]
        [Recordable( false )]
        protected ICollection ClearedElements
        {
            get { return clearedElements; }
        }

        #endregion ClearedElements

        #region CollectionItemType

        /// <summary>
        /// Gets the type of object managed by this collection.
        /// </summary>
        [Hookable( false )]
        [Recordable( false )]
        protected Type CollectionItemType
        {
            get
            {
                // Computed on first use and cached. GetCollectionItemType is not consulted again,
                // so an override must give a fixed answer.
                if (collectionItemType == null)
                    collectionItemType = GetCollectionItemType();
                return collectionItemType;
            }
        }

        #endregion CollectionItemType

        #region Count

        /// <summary>
        /// Gets the count of elements actually contained in the list.
        /// </summary>
        [Browsable( false )]
        public new int Count
        {
            get { return base.Count; }
        }

        #endregion Count

        #region Deserializing

        /// <summary>
        /// The deserializing flag for the object.
        /// </summary>
        [Description( "The deserializing flag for the object." )]
        [Browsable( false )]
        public bool Deserializing
        {
            get { return deserializing; }
            // Deserialize does not set this itself. While it is true, every event this collection
            // raises is dropped.
            set { deserializing = value; }
        }

        #endregion Deserializing

        #region Disposed

        /// <summary>
        /// Property that specifies whether this instance was disposed.
        /// </summary>
        [Browsable( false )]
        public bool Disposed
        {
            get { return disposed; }
        }

        #endregion Disposed

        #region IsCollectionChangedEventDelayed

        /// <summary>
        /// Determines if all events should be suppressed while changing this collection.
        /// </summary>
        [Browsable( false )]
        public bool IsCollectionChangedEventDelayed
        {
            get { return delayCollectionChangedCount > 0; }
        }

        #endregion IsCollectionChangedEventDelayed

        #endregion public

        #region protected

        #region RaiseRefreshOnItemPropertyChanged

        /// <summary>
        /// Determines if the collection object should raise refreshes when items within the collection raise
        /// property changing/changed events.
        /// </summary>
        [Hookable( false )]
        [Recordable( false )]
        protected bool RaiseRefreshOnItemPropertyChanged
        {
            get { return raiseRefreshOnItemPropertyChanged; }
            // Items already hooked are neither hooked nor unhooked when this changes; only later
            // HookItem and UnhookItem calls see the new value.
            set { raiseRefreshOnItemPropertyChanged = value; }
        }

        #endregion RaiseRefreshOnItemPropertyChanged

        #endregion protected

        #endregion properties
    }
}
