/*
 * Keeps an ordered list of library object descriptors and finds them by instance, by object ID, or
 * by name ignoring case. Every add, insert, remove, clear and indexer assignment passes through
 * CollectionBase's On* hooks. This class overrides those hooks to raise CollectionChanging before
 * each change and CollectionChanged after it. The ID and name lookups scan from the start and stop
 * at the first match. The Guid and string overloads of Remove and of the indexer are built on
 * IndexOf and throw ArgumentOutOfRangeException when nothing matches.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Library
{
    [Description("Library Object Collection class.")]
	public sealed class LibraryObjectCollection : CollectionBase
	{
        [Description("The CollectionChanged event.")]
        public event CollectionChangeEventHandler CollectionChanged;

        [Description("This event is raised when the collection is about to be changed.")]
		public event CollectionChangeEventHandler CollectionChanging;

        [Description("Adds a library object descriptor to the collection.")]
        public int Add(LibraryObjectDescriptor descriptor) 
		{
			// List.Add goes through OnInsert and OnInsertComplete, so both events fire, and it
			// returns the position the descriptor was stored at.
			return List.Add(descriptor);
		}

		[Description("Determines if a library object descriptor is in the collection.")]
        public bool Contains(LibraryObjectDescriptor descriptor)
		{
			// This matches with the descriptor's Equals, not by ObjectId or Name; use the Guid or
			// string overloads to match by content.
			return List.Contains(descriptor);
		}

		[Description("Determines if a library object ID is in the collection.")]
        public bool Contains(Guid objectId)
		{
			foreach (LibraryObjectDescriptor descriptor in this) 
			{
				// The scan returns at the first match, so a later descriptor with the same ID
				// changes nothing.
				if (descriptor.ObjectId == objectId) 
				{
					return true;
				}
			}
			return false;
		}

		[Description("Determines if a library object name is in the collection.")]
        public bool Contains(string name)
		{
			foreach (LibraryObjectDescriptor descriptor in this) 
			{
				// The comparison ignores case, so "Main" matches "MAIN"; String.Compare treats two
				// nulls as equal, so a null name matches a descriptor whose Name is null.
				if (String.Compare(descriptor.Name, name, true) == 0) 
				{
					return true;
				}
			}
			return false;
		}

		[Description("Returns the index of the library object descriptor in the collection.")]
        public int IndexOf(LibraryObjectDescriptor descriptor)
		{
			return List.IndexOf(descriptor);
		}

		[Description("Returns the index of the library object ID in the collection.")]
        public int IndexOf(Guid objectId)
		{
			// An indexed loop is used so the position can be returned; -1 is the not-found value
			// that the Remove overloads and indexers test for.
			for (int index = 0; index < this.Count; index++) 
			{
				if (this[index].ObjectId == objectId) 
				{
					return index;
				}
			}
			return -1;
		}

		[Description("Returns the index of the library object name in the collection.")]
        public int IndexOf(string name)
		{
			for (int index = 0; index < this.Count; index++) 
			{
				if (String.Compare(this[index].Name, name, true) == 0) 
				{
					return index;
				}
			}
			return -1;
		}

		[Description("Inserts a library object descriptor in the collection at a specified index.")]
        public void Insert(int index, LibraryObjectDescriptor descriptor)
		{
			// The index may range from 0 to Count inclusive; CollectionBase throws
			// ArgumentOutOfRangeException outside that range, before any event fires.
			List.Insert(index, descriptor);
		}

		[Description("Handles the Clear event when the list is cleared.")]
		protected override void OnClear() 
		{
			// A clear involves no single item, so it is reported as Refresh with a null element;
			// Changing fires before the base clears, so handlers still see the old contents.
			RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, null);
			base.OnClear();
		}

		[Description("Handles the ClearComplete event when the list is cleared.")]
		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			// Changed fires only after the base hook, when the list is already empty.
			RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, null);
		}	

		[Description("Handles the Insert event when an item is added/inserted.")]
		protected override void OnInsert(int index, Object item) 
		{
			// CollectionBase calls this before storing the item, so a handler that throws from
			// CollectionChanging stops the insert.
			RaiseCollectionChangingEvent(CollectionChangeAction.Add, item);
			base.OnInsert(index, item);
		}

		[Description("Handles the InsertComplete event when an item is added/inserted.")]
		protected override void OnInsertComplete(int index, Object item)
		{
			base.OnInsertComplete(index, item);
			RaiseCollectionChangedEvent(CollectionChangeAction.Add, item);
		}

		[Description("Handles the Remove event when an item is removed.")]
		protected override void OnRemove(int index, Object item) 
		{
			RaiseCollectionChangingEvent(CollectionChangeAction.Remove, item);
			base.OnRemove(index, item);
		}

		[Description("Handles the RemoveComplete event when an item is removed.")]
		protected override void OnRemoveComplete(int index, Object item) 
		{
			base.OnRemoveComplete(index, item);
			RaiseCollectionChangedEvent(CollectionChangeAction.Remove, item);
		}

		[Description("Handles the Set event when an item is changed.")]
		protected override void OnSet(int index, object oldItem, object newItem) 
		{
			// One replacement is announced as two pending changes: Remove of the old item, then
			// Add of the new one.
			RaiseCollectionChangingEvent(CollectionChangeAction.Remove, oldItem);
			RaiseCollectionChangingEvent(CollectionChangeAction.Add, newItem);
			base.OnSet(index, oldItem, newItem);
		}

		[Description("Handles the SetComplete event when an item is changed.")]
		protected override void OnSetComplete(int index, object oldItem, object newItem) 
		{
			base.OnSetComplete(index, oldItem, newItem);
			// The completed notifications come in the opposite order: Add of the new item first,
			// then Remove of the old one.
			RaiseCollectionChangedEvent(CollectionChangeAction.Add, newItem);
			RaiseCollectionChangedEvent(CollectionChangeAction.Remove, oldItem);
		}
        
		[Description("Raise the CollectionChanged event.")]
		private void RaiseCollectionChangedEvent(CollectionChangeAction action, Object element)
		{
			// With no subscribers the event field is null and invoking it would throw, so the args
			// are only built when someone listens.
			if (CollectionChanged != null) 
			{
				CollectionChangeEventArgs args = new CollectionChangeEventArgs(action, element);
				CollectionChanged(this, args);
			}
		}

		[Description("Raises the CollectionChanging event.")]
		private void RaiseCollectionChangingEvent(CollectionChangeAction action, Object element)
		{
			if (CollectionChanging != null) 
			{
				CollectionChangeEventArgs args = new CollectionChangeEventArgs(action, element);
				CollectionChanging(this, args);
			}
		}

		[Description("Removes a library object descriptor from the collection.")]
        public void Remove(LibraryObjectDescriptor descriptor)
		{
			// CollectionBase throws ArgumentException when the descriptor is absent, not the
			// ArgumentOutOfRangeException of the ID and name overloads.
			List.Remove(descriptor);
		}

		[Description("Removes a library object ID from the collection.")]
		public void Remove(Guid objectID)
		{
			// This removes only the first descriptor with this ID; any duplicates after it stay.
			int index = this.IndexOf(objectID);
			if (index == -1)
			{
				throw new ArgumentOutOfRangeException("objectID", 
													  "Object ID not found in the library object list.");
			}
			// RemoveAt still passes through OnRemove and OnRemoveComplete, so both events fire.
			this.List.RemoveAt(index);
		}

        [Description("Removes a library object name from the collection.")]
        public void Remove(string name)
		{
			// The name match ignores case and takes the first hit, as in IndexOf(string).
			int index = this.IndexOf(name);
			if (index == -1)
			{
				throw new ArgumentOutOfRangeException("name", 
													  "Object name not found in the library object list.");
			}
			List.RemoveAt(index);
		}

		[Description("The LibraryObjectDescriptor with the specified object name.")]
		public LibraryObjectDescriptor this[string name]
		{
			get
			{
				// This indexer is read-only; to replace an entry, use the int indexer at the
				// position IndexOf returns.
				int index = this.IndexOf(name);
				if (index == -1)
				{
					throw new ArgumentOutOfRangeException("name", 
														  "Object name not found in the library object list.");
				}
				// The `as` cast yields null, not an exception, if the stored element is not a
				// descriptor.
				return List[index] as LibraryObjectDescriptor;
			}
		}
        
		[Description("The LibraryObjectDescriptor with the specified object ID.")]
		public LibraryObjectDescriptor this[Guid objectId]
		{
			get
			{
				int index = this.IndexOf(objectId);
				if (index == -1)
				{
					throw new ArgumentOutOfRangeException("objectId", 
														  "Object ID not found in the library object list.");
				}
				return List[index] as LibraryObjectDescriptor;
			}
		}

		[Description("The LibraryObjectDescriptor at a specified index.")]
        public LibraryObjectDescriptor this[int index]
		{
			get
			{
				return List[index] as LibraryObjectDescriptor;
			}
			set 
			{
				// One assignment goes through OnSet and OnSetComplete, so it raises two Changing
				// and two Changed events.
				List[index] = value;
			}
		}
	}
}
