/*
 * Keeps an ordered list of template IDs. Adding, inserting, removing, clearing and setting an
 * element pass through the CollectionBase hooks, which raise CollectionChanging before the change
 * and CollectionChanged after it. Guids are stored boxed and compared by value, so Contains,
 * IndexOf and Remove match equal IDs. Nothing stops the same ID from being added twice.
 */
using System;
using System.Collections;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Library
{
	[Description("Library Template Collection class.")]
	public sealed class LibraryTemplateCollection : CollectionBase
	{
        [Description("The CollectionChanged event.")]
        public event CollectionChangeEventHandler CollectionChanged;

		[Description("This event is raised when the collection is about to be changed.")]
		public event CollectionChangeEventHandler CollectionChanging;

		[Description("Adds a template reference.")]
        public int Add(Guid templateId) 
		{
			// The Guid is boxed when stored, and the call returns its index; this raises both
			// events through OnInsert and OnInsertComplete.
			return List.Add(templateId);
		}

		[Description("Check for a template reference.")]
		public bool Contains(Guid templateId)
		{
			// A boxed Guid's Equals compares values, so a separately created Guid with the same
			// value is found.
			return List.Contains(templateId);
		}

		[Description("Returns the index of a template reference.")]
        public int IndexOf(Guid templateId)
		{
			return List.IndexOf(templateId);
		}

		[Description("Inserts a template reference.")]
        public void Insert(int index, Guid templateId)
		{
			List.Insert(index, templateId);
		}

		protected override void OnClear() 
		{
			// A clear affects no single element, so it is reported as Refresh with a null element.
			RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, null);
			base.OnClear();
		}

		[Description("Handles the clear complete event.")]
		protected override void OnClearComplete() 
		{
			base.OnClearComplete();
			RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, null);
		}	

		protected override void OnInsert(int index, Object item) 
		{
			// This runs before the Guid is stored, so a handler that throws from
			// CollectionChanging stops the insert.
			RaiseCollectionChangingEvent(CollectionChangeAction.Add, item);
			base.OnInsert(index, item);
		}

		[Description("Handles the insert complete event.")]
		protected override void OnInsertComplete(int index, Object item) 
		{
			base.OnInsertComplete(index, item);
			RaiseCollectionChangedEvent(CollectionChangeAction.Add, item);
		}

		protected override void OnRemove(int index, Object item) 
		{
			RaiseCollectionChangingEvent(CollectionChangeAction.Remove, item);
			base.OnRemove(index, item);
		}

		[Description("Handles the remove complete event.")]
		protected override void OnRemoveComplete(int index, Object item) 
		{
			base.OnRemoveComplete(index, item);
			RaiseCollectionChangedEvent(CollectionChangeAction.Remove, item);
		}

		protected override void OnSet(int index, Object oldItem, Object newItem) 
		{
			// A replacement is reported as one Refresh, not as a Remove and an Add: Changing
			// carries the old Guid and Changed carries the new one.
			RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, oldItem);
			base.OnSet(index, oldItem, newItem);
		}

		[Description("Handles the set complete event.")]
		protected override void OnSetComplete(int index, Object oldItem, Object newItem) 
		{
			base.OnSetComplete(index, oldItem, newItem);
			RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, newItem);
		}	
        
		[Description("Raise the CollectionChanged event.")]
		private void RaiseCollectionChangedEvent(CollectionChangeAction action, Object element)
		{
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

		[Description("Removes a template reference.")]
        public void Remove(Guid templateId)
		{
			// CollectionBase throws ArgumentException when the Guid is absent; only the first
			// equal entry is removed.
			List.Remove(templateId);
		}

		[Description("The template reference at the specified index.")]
		public Guid this[int index]
		{
			get 
			{
				// The unboxing cast throws InvalidCastException if a non-Guid value was stored
				// through the untyped IList interface.
				return (Guid) List[index];
			}
			set 
			{
				List[index] = value;
			}
		}
	}
}
