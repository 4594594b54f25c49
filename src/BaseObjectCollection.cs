using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Base for collections of BaseObject items. Every change goes through paired hooks
	/// (OnInsert/OnInsertComplete, OnRemove/OnRemoveComplete, OnSet/OnSetComplete,
	/// OnClear/OnClearComplete), which raise CollectionChanging before the change and
	/// CollectionChanged after it.
	/// </summary>
	[ Editor( typeof( ExtendedCollectionEditor ), typeof( System.Drawing.Design.UITypeEditor ) ),
	DefaultEvent( "CollectionChanged"	 ) ]
	public abstract class BaseObjectCollection : BaseObject, ICollection, IList, ITraversableHierarchicalObject, System.ICloneable
	{
		#region Instance variables

		/// <summary>
		/// Filled by OnClear only when the list was not empty, and emptied again by
		/// OnClearComplete, so it is non-null only between those two calls.
		/// </summary>
		private object[] clearedItems;
		private bool contentsBeingChanged;
		/// <summary>
		/// This is a nesting counter, not a flag. Every delay must be paired with a resume, and
		/// events come back only when the count returns to zero.
		/// </summary>
		private int delayCollectionChangedCount = 0;
		/// <summary>
		/// While an item is being added or removed, its own property events are not relayed as
		/// collection changes (see OnPropertyChanged).
		/// </summary>
		private BaseObject elementBeingAdded, elementBeingRemoved;
		private ArrayList list;

		#endregion Instance variables

		#region Events

		/// <summary>
		/// The CollectionChanged event will be raised after this collection has been changed
		/// as a result of adding or removing an item. It is also raised after a collection
		/// item has been modified.
		/// The event handler receives an argument of type CollectionChangeEventArgs containing
		/// data related to this event. The 'Action' property defines the action that specifies
		/// how the collection changed. The 'Element' property references the item in the collection
		/// that was either added, removed or modified. It can be null to signal that entire
		/// collection contents has been modified.
		/// </summary>
		[ Category("General"),
		Description(	"The CollectionChanged event will be raised after this collection has been changed " +
						"as a result of adding or removing an item. It is also raised after a collection " +
						"item has been modified.\n" +
						"The event handler receives an argument of type CollectionChangeEventArgs containing " +
						"data related to this event. The 'Action' property defines the action that specifies " +
						"how the collection changed. The 'Element' property references the item in the collection " +
						"that was either added, removed or modified. It can be null to signal that entire " +
						"collection contents has been modified." )
		]
		public event CollectionChangeEventHandler CollectionChanged
		{
			add { Events.AddHandler( "CollectionChanged", value ); }
			remove { Events.RemoveHandler( "CollectionChanged", value ); }
		}

		/// <summary>
		/// The CollectionChanging event will be raised when this collection is about to be
		/// changed as a result of adding or removing an item. It is also raised when a
		/// collection item is about to be modified.
		/// The event handler receives an argument of type CollectionChangeEventArgs containing
		/// data related to this event. The 'Action' property defines the action that specifies
		/// how the collection changed. The 'Element' property references the item in the collection
		/// that was either added, removed or modified. It can be null to signal that entire
		/// collection contents has been modified.
		/// </summary>
		[ Category("General"),
		Description(	"The CollectionChanging event will be raised when this collection is about to be " +
						"changed as a result of adding or removing an item. It is also raised when a " +
						"collection item is about to be modified.\n" +
						"The event handler receives an argument of type CollectionChangeEventArgs containing " +
						"data related to this event. The 'Action' property defines the action that specifies " +
						"how the collection changed. The 'Element' property references the item in the collection " +
						"that was either added, removed or modified. It can be null to signal that entire " +
						"collection contents has been modified." )
		]
		public event CollectionChangeEventHandler CollectionChanging
		{
			add { Events.AddHandler( "CollectionChanging", value ); }
			remove { Events.RemoveHandler( "CollectionChanging", value ); }
		}


		/// <summary>
		/// The CollectionEditingStatusChanged event will be raised when this collection
		/// has been edited in CollectionEditor.
		/// The event handler receives an argument of type CollectionEditingStatusChangedEventArgs containing
		/// data related to this event. The 'Status' property defines the current editing status.
		/// </summary>
		[ Category("General"),
		Browsable(false),
		Description(	"The CollectionEditingStatusChanged event will be raised when this collection is " +
						"edited in CollectionEditor.\n" +
						"The event handler receives an argument of type CollectionEditingStatusChangedEventArgs containing " +
						"data related to this event. The 'Status' property defines the current editing status." )
		]
		public event CollectionEditingStatusChangedEventHandler CollectionEditingStatusChanged
		{
			add { Events.AddHandler( "CollectionEditingStatusChanged", value ); }
			remove { Events.RemoveHandler( "CollectionEditingStatusChanged", value ); }
		}

		#endregion Events

		#region Constructors/destructor

		protected BaseObjectCollection() : base() {}

		/// <summary>
		/// Constructor.
		/// </summary>
		[ Description( "Constructor." ) ]
		protected BaseObjectCollection( StructuredDeserializationArchive archive ) : base( archive ) {}

		#endregion Constructors/destructor

		#region Public Methods

		/// <summary>
		/// Clears the collection.
		/// </summary>
		public virtual void Clear()
		{
			OnClear();
			InnerList.Clear();
			OnClearComplete();
		}

		/// <summary>
		/// Clones the internals of this object into the given shallow copy. The items of this
		/// collection are cloned and added to the copy.
		/// </summary>
		/// <param name="shallowCopy">The crude clone of the object.</param>
		/// <param name="resetNontransferableData">Specifies whether nontransferable data should be reset.</param>
		protected override void CloneInternals( BaseObject shallowCopy, bool resetNontransferableData )
		{
			base.CloneInternals( shallowCopy, resetNontransferableData );
			if ( !( shallowCopy is BaseObjectCollection ) )
				return;
			BaseObjectCollection collection = (BaseObjectCollection)shallowCopy;
			// Delaying turns the clear and the re-add into a single Refresh pair on the copy,
			// instead of one Add event per cloned item. The finally block makes sure the counter
			// is always decremented again.
			collection.DelayCollectionChangedEvent( true, true );
			try
			{
				collection.Clear();
				foreach ( BaseObject obj in this )
					collection.List.Add( (BaseObject)obj.Clone() );
			}
			finally
			{
				collection.DelayCollectionChangedEvent( false, true );
			}
		}

		/// <summary>
		/// Only the outermost delay and the outermost resume do any work: they record an undoable
		/// action and raise a Refresh event. Nested calls only change the counter. For example,
		/// delay, delay, resume, resume gives counts of 1, 2, 1, 0, and the Refresh events fire on
		/// the first call and the last call only.
		/// </summary>
		public void DelayCollectionChangedEvent( bool delay, bool raiseEvent )
		{
			// This tests the count before the increment, so it is true only for the first delay.
			if ( delay && !IsCollectionChangedEventDelayed )
			{
				// The action is not recorded when the parent is an Element that has a ProxyOwner.
				if ( !( Parent is Element ) || ( (Element)Parent ).ProxyOwner == null )
				{
					DelayCollectionChangedAction action = new DelayCollectionChangedAction( this, delay, raiseEvent );
					Actions.ActionUtility.RaiseStartInternalActionEvent( DiagramHostInstanceId );
					Actions.ActionUtility.RaiseEndInternalActionEvent( DiagramHostInstanceId, false, action );
				}

				// CollectionChanging is raised here, before the counter goes up. Once the counter
				// is above zero, OnCollectionChanging would suppress the event.
				if ( raiseEvent )
					RaiseCollectionChangingEvent( CollectionChangeAction.Refresh, null );
			}

			if ( delay )
				delayCollectionChangedCount++;
			else
				delayCollectionChangedCount--;

			// This tests the count after the decrement, so it is true only when the outermost
			// delay is resumed.
			if ( !delay && !IsCollectionChangedEventDelayed )
			{
				if ( raiseEvent )
					RaiseCollectionChangedEvent( CollectionChangeAction.Refresh, null );

				if ( !( Parent is Element ) || ( (Element)Parent ).ProxyOwner == null )
				{
					DelayCollectionChangedAction action = new DelayCollectionChangedAction( this, delay, raiseEvent );
					Actions.ActionUtility.RaiseStartInternalActionEvent( DiagramHostInstanceId );
					Actions.ActionUtility.RaiseEndInternalActionEvent( DiagramHostInstanceId, false, action );
				}
			}
		}

		#region class DelayCollectionChangedAction

		/// <summary>
		/// Undo record for a delay or a resume. Undo applies the opposite call, so undoing a delay
		/// resumes events and undoing a resume delays them again.
		/// </summary>
		protected sealed class DelayCollectionChangedAction : Actions.IInternalAction
		{
			private BaseObjectCollection collection;
			private bool raiseEvent, startDelay;

			public DelayCollectionChangedAction( BaseObjectCollection collection, bool startDelay, bool raiseEvent )
			{
				this.collection = collection;
				this.startDelay = startDelay;
				this.raiseEvent = raiseEvent;
			}

			#region IAction
			[ Description( "The action description for the action." ) ]
			public string ActionDescription
			{
				get
				{
					if ( startDelay )
						return "Delays generation of CollectionChanging and CollectionChanged events";
					return "Resumes generation of CollectionChanging and CollectionChanged events";
				}
			}

			[ Description( "The action name for the action." ) ]
			public string ActionName
			{
				get
				{
					if ( startDelay )
						return "Delays CollectionChanging and CollectionChanged events";
					return "Resumes CollectionChanging and CollectionChanged events";
				}
			}

			[ Description( "Logs the action to the provided log system." ) ]
			public void LogAction( Logging.ILogSystem logSystem )
			{}

			[ Description( "This is called to replay an action recorded to a journal." ) ]
			public void PlaybackAction()
			{}


			[ Description( "This is called to redo an action recorded as an undoable event." ) ]
			public void Redo()
			{
				collection.DelayCollectionChangedEvent( startDelay, raiseEvent );
			}

			[ Description( "This is called to undo an action recorded as an undoable event." ) ]
			public void Undo()
			{
				collection.DelayCollectionChangedEvent( !startDelay, raiseEvent );
			}
			#endregion IAction
		}

		#endregion class DelayCollectionChangedAction

		[ Description( "Deserializes the requested parts." ) ]
		public override void Deserialize( StructuredDeserializationArchive archive, int parts )
		{
			int savedParts = DeserializedParts;
			base.Deserialize( archive, parts );
			// Items are re-hooked only when bit 1 of DeserializedParts has just changed during
			// this call, which means the item part was loaded now.
			if ( ( savedParts & 1 ) == ( DeserializedParts & 1 ) )
				return;
			foreach ( BaseObject item in InnerList )
				HookItem( item );
		}

		/// <summary>
		/// Determines whether two objects are equal.
		/// </summary>
		/// <param name="obj">Object to compare to this instance.</param>
		/// <returns>true if the obj parameter is equal to this object, false if it does not.</returns>
		public override bool Equals( object obj )
		{
			if ( obj == null || !( obj is BaseObjectCollection ) )
				return false;
			// ArrayList.Equals is reference equality, so two distinct collections with the same
			// items compare unequal here.
			if ( !InnerList.Equals( ( (BaseObjectCollection)obj ).InnerList ) )
				return false;
			return base.Equals( obj );
		}

		/// <summary>
		/// Dispose this object
		/// </summary>

		protected override void ExecuteDispose()
		{
		    ObjectNameGenerator.ReleaseObjectDescriptor(this);
			list = null;
			clearedItems = null;
			elementBeingAdded = null;
			elementBeingRemoved = null;
			base.ExecuteDispose();
		}

		/// <summary>
		/// Returns the requested child item.
		/// </summary>
		/// <param name="index">The zero-based index of the child item.</param>
		/// <param name="type">The requested type. Must match the return value of GetSupportedChildType at index 0, otherwise an exception is thrown.</param>
		/// <returns>The requested child item.</returns>
		public override BaseObject GetChild( int index, Type type )
		{
			// Only the type returned by GetSupportedChildType(0), or a subclass of it, is
			// accepted. Any other type throws, even when the index is valid.
			if ( !( type.Equals( GetSupportedChildType( 0 ) ) || type.IsSubclassOf( GetSupportedChildType( 0 ) ) ) )
				throw new ArgumentException( string.Format( "Only one child type is supported - {0}. 'type' does not match it",
				GetSupportedChildType( 0 ).Name ) );
			return ( List[ index ] as BaseObject );
		}

		/// <summary>
		/// Returns the requested number of child items.
		/// </summary>
		/// <param name="type">The requested type. Must match the return value of GetSupportedChildType at index 0, otherwise an exception is thrown.</param>
		/// <returns>The number of items.</returns>
		public override int GetChildCount( Type type )
		{
			if ( !( type.Equals( GetSupportedChildType( 0 ) ) || type.IsSubclassOf( GetSupportedChildType( 0 ) ) ) )
				throw new ArgumentException( string.Format( "Only one child type is supported - {0}. 'type' does not match it",
				GetSupportedChildType( 0 ).Name ) );
			return Count;
		}


		/// <summary>
		/// Returns an enumerator to iterate through the items of this collection.
		/// </summary>
		/// <returns>The enumerator.</returns>
		public virtual IEnumerator GetEnumerator()
		{
			return InnerList.GetEnumerator();
		}

		/// <summary>
		/// Gets the hash code for the object.
		/// </summary>
		/// <returns>Returns an integer value that specifies the hash code for the object.</returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Returns the count of child item types supported by this object.
		/// </summary>
		/// <returns>The number of child item types supported.</returns>
		public override int GetSupportedChildTypeCount()
		{
			return 1;
		}

		/// <summary>
		/// Hooks an item.
		/// </summary>
		protected virtual void HookItem( BaseObject item )
		{}

		/// <summary>
		/// Initializes an item.
		/// </summary>
		protected virtual void InitializeItem( BaseObject item )
		{}


		/// <summary>
		/// Moves an item to a new index in the list.
		/// </summary>
		/// <param name="obj">The item to move.</param>
		/// <param name="newIndex">The new index.</param>
		protected virtual void Move( BaseObject obj, int newIndex )
		{
			Move( List.IndexOf( obj ), newIndex );
		}

		/// <summary>
		/// Moves an item to a new index in the list.
		/// </summary>
		/// <param name="oldIndex">The old index.</param>
		/// <param name="newIndex">The new index.</param>
		public virtual void Move( int oldIndex, int newIndex )
		{
			// newIndex may equal Count, which means the item goes to the end of the list.
			if ( oldIndex < 0 || oldIndex >= InnerList.Count )
				throw new ArgumentOutOfRangeException( "oldIndex" );
			if ( newIndex < 0 || newIndex > InnerList.Count )
				throw new ArgumentOutOfRangeException( "newIndex" );
			if ( oldIndex != newIndex )
			{
				Object item = List[ oldIndex ];
				// A move is reported as a Refresh with a null element, meaning the whole contents
				// changed, and not as a Remove followed by an Add.
				RaiseCollectionChangingEvent( CollectionChangeAction.Refresh, null );
				InnerList.RemoveAt( oldIndex );
				// After the removal, Count is one less than before. If newIndex was the old Count,
				// it now lies past the end and is pulled back one. For example, moving index 0 to
				// 3 in a list of 3 items inserts at 2.
				if ( oldIndex < newIndex && newIndex > Count )
					newIndex--;
				InnerList.Insert( newIndex, item );
				RaiseCollectionChangedEvent( CollectionChangeAction.Refresh, null );
			}
		}

		/// <summary>
		/// Moves an item one position in the list.
		/// </summary>
		/// <param name="obj">The item to move.</param>
		protected virtual void MoveBack( BaseObject obj )
		{
			// If obj is not in the list, IndexOf returns -1 and Move throws
			// ArgumentOutOfRangeException.
			int oldIndex = List.IndexOf( obj );
			if ( oldIndex == Count - 1 )
				return;
			Move( oldIndex, oldIndex + 1 );
		}

		/// <summary>
		/// Moves an item one position in the list.
		/// </summary>
		/// <param name="obj">The item to move.</param>
		protected virtual void MoveForward( BaseObject obj )
		{
			int oldIndex = List.IndexOf( obj );
			if ( oldIndex == 0 )
				return;
			Move( oldIndex, oldIndex - 1 );
		}

		/// <summary>
		/// Moves an item to the bottom of the list.
		/// </summary>
		/// <param name="obj">The item to move.</param>
		protected virtual void MoveToBottom( BaseObject obj )
		{
			int oldIndex = List.IndexOf( obj );
			// Passing Count relies on the end-of-list adjustment in Move.
			Move( oldIndex, Count );
		}

		/// <summary>
		/// Moves an item to the top of the list.
		/// </summary>
		/// <param name="obj">The item to move.</param>
		protected virtual void MoveToTop( BaseObject obj )
		{
			int oldIndex = List.IndexOf( obj );
			Move( oldIndex, 0 );
		}

		/// <summary>
		/// Performs additional custom processes before clearing the contents of the collection.
		/// </summary>
		protected virtual void OnClear()
		{
			RaiseCollectionChangingEvent( CollectionChangeAction.Refresh, null );
			if ( List.Count > 0 )
			{
				// The items are snapshotted before the inner list is emptied, so that
				// OnClearComplete can still call ResetItem on each one.
				clearedItems = new BaseObject[ List.Count ];
				List.CopyTo( clearedItems, 0 );
			}
			foreach ( BaseObject obj in List )
				UnhookItem( obj );
		}

		/// <summary>
		/// Performs additional custom tasks after clearing the contents of the collection.
		/// </summary>
		protected virtual void OnClearComplete()
		{
			if ( clearedItems != null )
			{
				foreach ( BaseObject item in clearedItems )
					ResetItem( item );
				clearedItems = null;
			}
			RaiseCollectionChangedEvent( CollectionChangeAction.Refresh, null );
		}

		/// <summary>
		/// Raises an event identifying that the contents of the collection has changed.
		/// </summary>
		/// <param name="source">The direct source of the event.</param>
		/// <param name="e">An CollectionChangeEventArgs that provides informaiton about the change in the contents of the collection.</param>
		protected override void OnCollectionChanged( BaseObject source, CollectionChangeEventArgs e )
		{
			// While events are delayed, nothing is raised and nothing is bubbled to the base class
			// either.
			if ( IsCollectionChangedEventDelayed )
				return;
			if ( source == this && CanRaiseEvents() )
			{
				// After the collection has been modified, the CollectionChanged event is raised.
				CollectionChangeEventHandler CollectionChanged =
				( CollectionChangeEventHandler)Events[ "CollectionChanged" ];
				if ( CollectionChanged != null )
					CollectionChanged( this, e );
			}
			base.OnCollectionChanged( source, e );
		}

		/// <summary>
		/// Raises an event identifying that the contents of the collection is about to be changed.
		/// </summary>
		/// <param name="source">The direct source of the event.</param>
		/// <param name="e">An CollectionChangeEventArgs that provides informaiton about the change in the contents of the collection.</param>
		protected override void OnCollectionChanging( BaseObject source, CollectionChangeEventArgs e )
		{
			if ( IsCollectionChangedEventDelayed )
				return;
			if ( source == this && CanRaiseEvents() )
			{
				// Before the collection is modified, the CollectionChanging event is raised.
				CollectionChangeEventHandler CollectionChanging =
				( CollectionChangeEventHandler)Events[ "CollectionChanging" ];
				if ( CollectionChanging != null )
					CollectionChanging( this, e );
			}
			base.OnCollectionChanging( source, e );
		}

		/// <summary>
		/// Raises an event identifying that the editing status of the collection has changed
		/// </summary>
		/// <param name="source">The direct source of the event.</param>
		/// <param name="e">An CollectionEditingStatusChangedEventArgs.</param>
		protected override void OnCollectionEditingStatusChanged( BaseObject source, CollectionEditingStatusChangedEventArgs e )
		{
			if ( source == this && CanRaiseEvents() )
			{
				CollectionEditingStatusChangedEventHandler CollectionEditingStatusChanged = ( CollectionEditingStatusChangedEventHandler )Events[ "CollectionEditingStatusChanged" ];
				if ( CollectionEditingStatusChanged != null )
					CollectionEditingStatusChanged( this, e );
			}
			base.OnCollectionEditingStatusChanged( source, e );
		}

		/// <summary>
		/// Performs additional custom processes before inserting a new item.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert an item.</param>
		/// <param name="item">The item to insert.</param>
		protected virtual void OnInsert( int index, BaseObject item )
		{
			// Check if the name of the item is already in the collection.
			if ( !Deserializing && item != null && !IsUniqueChildObjectName( item, item.Name ) )
			    item.Name = ObjectNameGenerator.CreateUniqueObjectName(item, (BaseObject)this);
			RaiseCollectionChangingEvent( CollectionChangeAction.Add, item );
		}

		/// <summary>
		/// Performs additional custom processes after inserting a new item at the specified index.
		/// </summary>
		/// <param name="index">The index at which the new item is inserted.</param>
		/// <param name="item">The new value of the object at index.</param>
		protected virtual void OnInsertComplete( int index, BaseObject item )
		{
			InitializeItem( item );
			HookItem( item );
			RaiseCollectionChangedEvent( CollectionChangeAction.Add, item );
		}

		/// <summary>
		/// Raises an event identifying that a property in an object, which is somehow part of the
		/// collection, has changed. This method will raise the CollectionChanged event when the
		/// conditions for such an event are true. Subclasses should override this method in order
		/// to handle PropertyChanged events only acting on objects which are indirectly part of
		/// the collection (deeper in the object hierarchy).
		/// </summary>
		/// <param name="source">The direct source of the event.</param>
		/// <param name="e">An PropertyChangedEventArgs that provides informaiton about the change in the contents of the collection.</param>
		protected override void OnPropertyChanged( BaseObject source, PropertyChangedEventArgs e )
		{
			base.OnPropertyChanged( source, e );
			// Changes to the item that is being added or removed, and changes made while the whole
			// contents is being replaced, are not reported again as a Refresh of a single item.
			if ( IsCollectionChangedEventDelayed || ContentsBeingChanged || ElementBeingAdded == source || ElementBeingRemoved == source )
				return;
			// This returns early for objects whose parent is not this collection, so the
			// List.Contains search is skipped.
			if ( source.Parent != this )
				return; // no access to list
			if ( List.Contains( source ) )
				RaiseCollectionChangedEvent( CollectionChangeAction.Refresh, source );
		}

		/// <summary>
		/// Raises an event identifying that a property in an object, which is somehow part of the
		/// collection, is about to changed. This method will raise the CollectionChanging event when
		/// the conditions for such an event are true. Subclasses should override this method in	order
		/// to handle PropertyChanging events only acting on objects which are indirectly part of the
		/// collection (deeper in the object hierarchy).
		/// </summary>
		/// <param name="source">The direct source of the event.</param>
		/// <param name="e">An PropertyChangedEventArgs that provides informaiton about the change in the contents of the collection.</param>
		protected override void OnPropertyChanging( BaseObject source, PropertyChangedEventArgs e )
		{
			// The same conditions as OnPropertyChanged decide the Refresh; the change is passed
			// up the parent chain in every case.
			if ( !( IsCollectionChangedEventDelayed || ContentsBeingChanged || ElementBeingAdded == source || ElementBeingRemoved == source )
				&& source.Parent == this // no access to list otherwise
				&& List.Contains( source ) )
				RaiseCollectionChangingEvent( CollectionChangeAction.Refresh, source );
			base.OnPropertyChanging( source, e );
		}

		/// <summary>
		/// Performs additional custom processes before removing an item.
		/// </summary>
		/// <param name="index">The zero-based index at which item can be located.</param>
		/// <param name="item">The item to remove.</param>
		protected virtual void OnRemove( int index, BaseObject item )
		{
			UnhookItem( item );
			RaiseCollectionChangingEvent( CollectionChangeAction.Remove, item );
		}

		/// <summary>
		/// Performs additional custom processes after removing an item.
		/// </summary>
		/// <param name="index">The zero-based index at which item is located.</param>
		/// <param name="item">The item to remove.</param>
		protected virtual void OnRemoveComplete( int index, BaseObject item )
		{
			ResetItem( item );
			RaiseCollectionChangedEvent( CollectionChangeAction.Remove, item );
		}

		/// <summary>
		/// Performs additional custom processes when setting a value.
		/// </summary>
		/// <param name="index">The index at which to find oldValue and at which to set newValue.</param>
		/// <param name="oldItem">The object currently at index.</param>
		/// <param name="newItem">The value to set for oldValue.</param>
		protected virtual void OnSet( int index, BaseObject oldItem, BaseObject newItem )
		{
			UnhookItem( oldItem );
			// Both items are marked until OnSetComplete, so that property events from either one
			// are not relayed as collection changes during the replacement.
			ElementBeingRemoved = oldItem;
			ElementBeingAdded = newItem;
			RaiseCollectionChangingEvent( CollectionChangeAction.Refresh, oldItem );
		}

		/// <summary>
		/// Performs additional custom processes after setting a value.
		/// </summary>
		/// <param name="index">The index at which to find oldValue and at which to set newValue.</param>
		/// <param name="oldItem">The object currently at index.</param>
		/// <param name="newItem">The value to set for oldValue.</param>
		protected virtual void OnSetComplete( int index, BaseObject oldItem, BaseObject newItem )
		{
			ResetItem( oldItem );
			InitializeItem( newItem );
			HookItem( newItem );
			ElementBeingAdded = null;
			ElementBeingRemoved = null;
			RaiseCollectionChangedEvent( CollectionChangeAction.Refresh, newItem );
		}

		/// <summary>
		/// Performs additional custom processes when validating a value.
		/// </summary>
		/// <param name="obj">The object to validate.</param>
		protected virtual void OnValidate( BaseObject obj )
		{
			if ( obj == null )
				throw new ArgumentNullException( "obj", "Null items are not allowed in the collection" );
		}

		/// <summary>
		/// Raises the CollectionChanged event.
		/// </summary>
		/// <param name="action">A CollectionChangeAction that specifies how the collection changed.</param>
		/// <param name="element">A BaseObject that specifies the value that was either added, removed or modified.</param>

		protected void RaiseCollectionChangedEvent( CollectionChangeAction action, BaseObject element )
		{
			RaiseCollectionChangedEvent( action, element, true );
		}

		/// <summary>
		/// Raises the CollectionChanged event
		/// </summary>
		/// <param name="action">A CollectionChangeAction that specifies how the collection changed.</param>
		/// <param name="element">A BaseObject that specifies the value that was either added, removed or modified.</param>
		/// <param name="bubbleEvent">Specifies whether the event 
		/// should be sent to the parent object.</param>
		protected void RaiseCollectionChangedEvent( CollectionChangeAction action, BaseObject element, bool bubbleEvent )
		{
			CollectionChangeEventArgs e = new CollectionChangeEventArgs( action, element );
			OnCollectionChanged( this, e );
			// Bubbling to the parent follows the same delay rule as the local event.
			if ( bubbleEvent && CanRaiseEvents() && !IsCollectionChangedEventDelayed )
				BubbleEvent( this, "CollectionChanged", e );
			// This resets the in-progress markers that RaiseCollectionChangingEvent set. Any
			// action other than Add, Remove or Refresh throws.
			switch ( action )
			{
				case CollectionChangeAction.Add:
					ElementBeingAdded = null;
					break;
				case CollectionChangeAction.Remove:
					ElementBeingRemoved = null;
					break;
				case CollectionChangeAction.Refresh:
					if ( element == null )
						ContentsBeingChanged = false;
					break;
				default:
					throw new NotSupportedException( string.Format( "Support for CollectionChangeAction.{0} is not implemented", action.ToString() ) );
			}
		}

		/// <summary>
		/// Raises the CollectionChanging event.
		/// </summary>
		/// <param name="action">A CollectionChangeAction that specifies how the collection changed.</param>
		/// <param name="element">A BaseObject that specifies the value that was either added, removed or modified.</param>

		protected void RaiseCollectionChangingEvent( CollectionChangeAction action, BaseObject element )
		{
			RaiseCollectionChangingEvent( action, element, true );
		}

		/// <summary>
		/// Raises the CollectionChanging event.
		/// </summary>
		/// <param name="action">A CollectionChangeAction that specifies how the collection changed.</param>
		/// <param name="element">A BaseObject that specifies the value that was either added, removed or modified.</param>
		/// <param name="bubbleEvent">Specifies whether the event 
		/// should be sent to the parent object.</param>
		protected void RaiseCollectionChangingEvent( CollectionChangeAction action, BaseObject element, bool bubbleEvent )
		{
			// Markers are set before any handler runs, so re-entrant property events during the
			// change are already filtered.
			switch ( action )
			{
				case CollectionChangeAction.Add:
					ElementBeingAdded = element;
					break;
				case CollectionChangeAction.Remove:
					ElementBeingRemoved = element;
					break;
				case CollectionChangeAction.Refresh:
					if ( element == null )
						ContentsBeingChanged = true;
					break;
				default:
					throw new NotSupportedException( string.Format( "Support for CollectionChangeAction.{0} is not implemented", action.ToString() ) );
			}
			CollectionChangeEventArgs e = new CollectionChangeEventArgs( action, element );
			OnCollectionChanging( this, e );
			if ( bubbleEvent && CanRaiseEvents() && !IsCollectionChangedEventDelayed )
				BubbleEvent( this, "CollectionChanging", e );
		}

		/// <summary>
		/// Raises the CollectionEditingStatusChanged event
		/// </summary>
		/// <param name="status">The current editing status.</param>
		protected void RaiseCollectionEditingStatusChangedEvent( CollectionEditingStatus status )
		{
			RaiseCollectionEditingStatusChangedEvent( status, true );
		}

		/// <summary>
		/// Raises the CollectionEditingStatusChanged event
		/// </summary>
		/// <param name="status">The current editing status.</param>
		/// <param name="bubbleEvent">Specifies whether the event 
		/// should be sent to the parent object.</param>
		protected void RaiseCollectionEditingStatusChangedEvent( CollectionEditingStatus status, bool bubbleEvent )
		{
			CollectionEditingStatusChangedEventArgs e = new CollectionEditingStatusChangedEventArgs( status );
			OnCollectionEditingStatusChanged( this, e );
			if ( bubbleEvent && CanRaiseEvents() )
				BubbleEvent( this, "CollectionEditingStatusChanged", e );
		}

		/// <summary>
		/// Removes the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which to remove an item.</param>
		public virtual void RemoveAt( int index )
		{
			if ( index < 0 )
				throw new ArgumentOutOfRangeException( "index" );
			// Indexing InnerList throws when index is past the end.
			BaseObject item = InnerList[ index ] as BaseObject;
			OnRemove( index, item );
			// The index is looked up again because OnRemove raises events, and handlers may have
			// reordered the list.
			index = InnerList.IndexOf( item );
			InnerList.RemoveAt( index );
			OnRemoveComplete( index, item );
		}

		/// <summary>
		/// Resets an item.
		/// </summary>
		protected virtual void ResetItem( BaseObject item )
		{}

		/// <summary>
		/// Raises the CollectionEditingStatusChanged event. Subclasses may want to override
		/// this method in order to manipulate the internal state of the collection editor according to the
		/// original value - to figure out whether the collection contents has been changed or not.
		/// </summary>
		protected virtual void SetCollectionEditingStatus( CollectionEditingStatus status )
		{
			RaiseCollectionEditingStatusChangedEvent( status );
		}

		/// <summary>
		/// Copies the specified items into the collection. The method is marked protected because setting the
		/// Item array directly should not be possible. However, deriving collections may want to overload this
		/// method as public if this functionality should be available.
		/// </summary>
		/// <param name="value">An array of BaseObject objects to copy to the collection.</param>
		protected virtual void SetItems( object[] value )
		{
			// The whole replacement is reported as one Refresh pair. Moves, removals and
			// insertions inside the try block raise no separate events.
			DelayCollectionChangedEvent( true, true );
			try
			{
				ArrayList itemsToLeave = new ArrayList();
				ArrayList itemsToInsert = new ArrayList();
				ArrayList itemsToRemove = new ArrayList();
				// Items in value that are already present stay in place, reusing their objects.
				// Items not in value are removed first, and then each position i is filled by
				// moving or inserting, so the final order matches value.
				foreach ( object item in value )
				{
					if ( InnerList.Contains( item ) )
						itemsToLeave.Add( item );
					else
						itemsToInsert.Add( item );
				}
				foreach ( object item in InnerList )
				{
					if ( !itemsToLeave.Contains( item ) )
						itemsToRemove.Add( item );
				}
				foreach ( object item in itemsToRemove )
					List.Remove( item );
				for ( int i = 0; i < value.Length; i++ )
				{
					object item = value.GetValue( i );
					if ( itemsToLeave.Contains( item ) )
						Move( List.IndexOf( item ), i );
					else
						List.Insert( i, item );
				}
			}
			finally
			{
				DelayCollectionChangedEvent( false, true );
			}
		}

		/// <summary>
		/// Copies the elements of the collection to an array.
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		void ICollection.CopyTo( Array array, int index )
		{
			InnerList.CopyTo( array, index );
		}

		/// <summary>
		/// Adds an object to the end of the collection.
		/// </summary>
		/// <param name="obj">The object to add to the collection.</param>
		int IList.Add( object obj )
		{
			if ( obj != null && !( obj is BaseObject ) )
				throw new ArgumentException( "Object must be derived from BaseObject type", "obj" );
			OnValidate( obj as BaseObject );
			OnInsert( InnerList.Count, obj as BaseObject );
			// If OnInsertComplete throws, the item is taken out again before the exception is
			// rethrown, so the list stays unchanged. The CollectionChanging event has already been
			// raised by then.
			int index = InnerList.Add( obj );
			try
			{
				OnInsertComplete( index, obj as BaseObject );
			}
			catch ( Exception )
			{
				InnerList.RemoveAt( index );
				throw;
			}
			return index;
		}

		/// <summary>
		/// Determines whether the specified BaseObject is in the collection.
		/// </summary>
		/// <param name="obj">The BaseObject object to locate in the collection.</param>
		bool IList.Contains( object obj )
		{
			return InnerList.Contains( obj );
		}

		/// <summary>
		/// Returns the zero-based index of the specified BaseObject in the collection.
		/// </summary>
		/// <param name="obj">The BaseObject for which to get the index.</param>
		int IList.IndexOf( object obj )
		{
			return InnerList.IndexOf( obj );
		}

		/// <summary>
		/// Inserts a BaseObject object into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert the BaseObject object.</param>
		/// <param name="obj">The BaseObject to insert.</param>
		void IList.Insert( int index, object obj )
		{
			if ( index < 0 || index > InnerList.Count )
				throw new ArgumentOutOfRangeException( "index" );
			if ( obj != null && !( obj is BaseObject ) )
				throw new ArgumentException( "Object must be derived from BaseObject type", "obj" );
			OnValidate( obj as BaseObject );
			OnInsert( index, obj as BaseObject );
			InnerList.Insert( index, obj );
			try
			{
				OnInsertComplete( index, obj as BaseObject );
			}
			catch ( Exception )
			{
				InnerList.RemoveAt( index );
				throw;
			}
		}

		/// <summary>
		/// Removes the first occurrence of the specified BaseObject from the collection.
		/// </summary>
		/// <param name="obj">The BaseObject to remove from the collection.</param>
		void IList.Remove( object obj )
		{
			int index = InnerList.IndexOf( obj );
			if ( index < 0 )
				throw new ArgumentException( "Object is not found in the collection", "obj" );
			OnRemove( index, obj as BaseObject );
			// The index is looked up again after OnRemove because handlers may have changed the
			// list.
			index = InnerList.IndexOf( obj );
			InnerList.RemoveAt( index );
			OnRemoveComplete( index, obj as BaseObject );
		}

		/// <summary>
		/// Unhooks all hooks for an item.
		/// </summary>
		protected virtual void UnhookItem( BaseObject item )
		{}

		#endregion Public Methods

		#region Properties

		/// <summary>
		/// Gets the list of items that was cleared in the last call to OnClear().
		/// </summary>
		[ Hookable( false ),
		Recordable( false ) ]
		protected object[] ClearedItems
		{
			get{ return clearedItems; }
		}

		[ Hookable( false ),
		Recordable( false ) ]
		protected bool ContentsBeingChanged
		{
			get{ return contentsBeingChanged; }
			set{ contentsBeingChanged = value; }
		}

		/// <summary>
		/// Gets the number of BaseObject objects contained in the collection.
		/// </summary>
		[ Browsable( false ) ]
		public virtual int Count
		{
			get
			{
				if ( list == null )
					return 0;
				return InnerList.Count;
			}
		}

		/// <summary>
		/// Gets or sets a reference to the BaseObject that is about to be added to the collection. Returns null if there is no such object.
		/// </summary>
		[ Hookable( false ),
		Recordable( false ) ]
		protected BaseObject ElementBeingAdded
		{
			get{ return elementBeingAdded; }
			set{ elementBeingAdded = value; }
		}

		/// <summary>
		/// Gets or sets a reference to the BaseObject that is about to be removed from the collection. Returns null if there is no such object.
		/// </summary>
		[ Hookable( false ),
		Recordable( false ) ]
		protected BaseObject ElementBeingRemoved
		{
			get{ return elementBeingRemoved; }
			set{ elementBeingRemoved = value; }
		}

		/// <summary>
		/// Returns the default name for an indexer property that represents a BaseCollection descendant in the object hierarchy.
		/// </summary>
		[ Browsable( false ),
		ReadOnly( true ),
		DefaultValue("Collection") ]
		public override string FunctionalSubUnitName
		{
			get{ return "Collection"; }
		}

		/// <summary>
		/// Gets the internal ArrayList that maintains the contents of the collection.
		/// </summary>
		[ Hookable( false ) ]
		protected ArrayList InnerList
		{
			get
			{
				// The list is created lazily and is never re-created after disposal begins, so it
				// may return null once the object has been disposed.
				if ( list == null && !Disposed && !Disposing )
					list = new ArrayList();
				return list;
			}
		}

		/// <summary>
		/// Returns true if CollectionChanged event is delayed, false otherwise.
		/// </summary>
		[ Browsable( false ) ]
		public bool IsCollectionChangedEventDelayed
		{
			get { return delayCollectionChangedCount > 0; }
		}

		/// <summary>
		/// Gets a value indicating whether access to the collection is synchronized.
		/// </summary>
		[ Browsable( false )
		]
		public virtual bool IsSynchronized
		{
			get
			{
				if ( list == null )
					return true;
				return InnerList.IsSynchronized;
			}
		}

		protected virtual BaseObject this[ string name ]
		{
			get
			{
				foreach ( BaseObject obj in List ) 
				{
					// Names are matched without regard to case. The first match wins, and the
					// result is null if nothing matches.
					if ( String.Compare( obj.Name, name, true ) == 0 )
						return obj;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets an IList that contains the items in the collection.
		/// </summary>
		[ Hookable( false ) ]
		protected IList List
		{
			get { return this; }
		}

		/// <summary>
		/// Gets an Object that can be used to synchronize access to the collection.
		/// </summary>
		[ Hookable( false ) ]
		[ Browsable( false ) ]
		public virtual Object SyncRoot
		{
			get { return InnerList.SyncRoot; }
		}

		/// <summary>
		/// Gets a value indicating whether the collection has a fixed size.
		/// </summary>
		bool IList.IsFixedSize
		{
			get
			{
				if ( list == null )
					return true;
				return InnerList.IsFixedSize;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the collection is read-only.
		/// Returns true while no item list has been allocated.
		/// </summary>
		bool IList.IsReadOnly
		{
			get
			{
				if ( list == null )
					return true;
				return InnerList.IsReadOnly;
			}
		}

		/// <summary>
		/// Gets or sets the BaseObject object at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the BaseObject to locate in the collection.</param>
		object IList.this[ int index ]
		{
			get
			{
				if ( index < 0 || index >= InnerList.Count )
					throw new ArgumentOutOfRangeException( "index" );
				return InnerList[ index ];
			}
			set
			{
				if ( index < 0 || index > InnerList.Count )
					throw new ArgumentOutOfRangeException( "index" );
				if ( value != null && !( value is BaseObject ) )
					throw new ArgumentException( "Value must be derived from BaseObject type", "value" );
				// Setting the index equal to Count appends the item through Add, which raises Add
				// events instead of Refresh events.
				if ( index == InnerList.Count )
				{
					List.Add( value );
					return;
				}
				OnValidate( value as BaseObject );
				BaseObject oldValue = InnerList[ index ] as BaseObject;
				OnSet( index, oldValue, value as BaseObject );
				InnerList[ index ] = value;
				try
				{
					OnSetComplete( index, oldValue, value as BaseObject );
				}
				catch ( Exception )
				{
					// If OnSetComplete throws, the old item is put back. Its hooks were already
					// removed in OnSet.
					InnerList[ index ] = oldValue;
					throw;
				}
			}
		}

		#endregion Properties
	}
}
