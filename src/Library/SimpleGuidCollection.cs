using System;
using System.Collections;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Simple Guid Collection class.
	/// </summary>
	[Description("Simple Guid Collection class.")]
	public sealed class SimpleGuidCollection : CollectionBase
	{
		/// <summary>
		/// Adds a unique ID to the collection.
		/// </summary>
		[Description("Adds a unique ID to the collection.")]
		public int Add(Guid id)
		{
			return List.Add(id);
		}

		/// <summary>
		/// Determines if a unique ID is in the collection.
		/// </summary>
		[Description("Determines if a unique ID is in the collection.")]
		public bool Contains(Guid id)
		{
			return List.Contains(id);
		}

		/// <summary>
		/// Returns the index of the unique ID in the collection.
		/// </summary>
		[Description("Returns the index of the unique ID in the collection.")]
		public int IndexOf(Guid id)
		{
			return List.IndexOf(id);
		}

		/// <summary>
		/// Inserts a unique ID in the collection at a specified index.
		/// </summary>
		[Description("Inserts a unique ID in the collection at a specified index.")]
		public void Insert(int index, Guid id)
		{
			List.Insert(index, id);
		}

		/// <summary>
		/// The Guid at a specified index.
		/// </summary>
		[Description("The Guid at a specified index.")]
		public Guid this[int index]
		{
			get
			{
				// The cast fails if a non-Guid was stored through the untyped IList interface,
				// because this class does no validation.
				return (Guid)List[index];
			}

			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Raise the CollectionChanged event.
		/// </summary>
		[Description("Raise the CollectionChanged event.")]
		private void RaiseCollectionChangedEvent(CollectionChangeAction action, object element)
		{
			if (CollectionChanged != null)
			{
				CollectionChangeEventArgs args = new CollectionChangeEventArgs(action, element);
				CollectionChanged(this, args);
			}
		}

		/// <summary>
		/// Raises the CollectionChanging event.
		/// </summary>
		[Description("Raises the CollectionChanging event.")]
		private void RaiseCollectionChangingEvent(CollectionChangeAction action, object element)
		{
			if (CollectionChanging != null)
			{
				CollectionChangeEventArgs args = new CollectionChangeEventArgs(action, element);
				CollectionChanging(this, args);
			}
		}

		/// <summary>
		/// Removes a unique ID from the collection.
		/// </summary>
		[Description("Removes a unique ID from the collection.")]
		public void Remove(Guid id)
		{
			List.Remove(id);
		}

		/// <summary>
		/// Handles the clear complete event.
		/// </summary>
		[Description("Handles the clear complete event.")]
		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			// Clear is reported as Refresh with a null element, since the removed items are not
			// listed one by one.
			RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, null);
		}

		/// <summary>
		/// Handles the insert complete event.
		/// </summary>
		[Description("Handles the insert complete event.")]
		protected override void OnInsertComplete(int index, object item)
		{
			base.OnInsertComplete(index, item);
			RaiseCollectionChangedEvent(CollectionChangeAction.Add, item);
		}

		/// <summary>
		/// Handles the remove complete event.
		/// </summary>
		[Description("Handles the remove complete event.")]
		protected override void OnRemoveComplete(int index, object item)
		{
			base.OnRemoveComplete(index, item);
			RaiseCollectionChangedEvent(CollectionChangeAction.Remove, item);
		}

		/// <summary>
		/// Handles the set complete event.
		/// </summary>
		[Description("Handles the set complete event.")]
		protected override void OnSetComplete(int index, object oldItem, object newItem)
		{
			base.OnSetComplete(index, oldItem, newItem);
			// After a set, listeners see Add for the new value and then Remove for the old one.
			// This is the reverse of the Changing order in OnSet.
			RaiseCollectionChangedEvent(CollectionChangeAction.Add, newItem);
			RaiseCollectionChangedEvent(CollectionChangeAction.Remove, oldItem);
		}

		/// <summary>
		/// The Changing events fire before the base call. A handler that throws therefore cancels
		/// the change before the list is modified.
		/// </summary>
		protected override void OnClear()
		{
			RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, null);
			base.OnClear();
		}

		protected override void OnInsert(int index, object item)
		{
			RaiseCollectionChangingEvent(CollectionChangeAction.Add, item);
			base.OnInsert(index, item);
		}

		protected override void OnRemove(int index, object item)
		{
			RaiseCollectionChangingEvent(CollectionChangeAction.Remove, item);
			base.OnRemove(index, item);
		}

		protected override void OnSet(int index, object oldItem, object newItem)
		{
			// A replacement announces Remove for the old value and then Add for the new one.
			RaiseCollectionChangingEvent(CollectionChangeAction.Remove, oldItem);
			RaiseCollectionChangingEvent(CollectionChangeAction.Add, newItem);
			base.OnSet(index, oldItem, newItem);
		}

		/// <summary>
		/// The CollectionChanged event.
		/// </summary>
		[Description("The CollectionChanged event.")]
		public event CollectionChangeEventHandler CollectionChanged;

		/// <summary>
		/// This event is raised when the collection is about to be changed.
		/// </summary>
		[Description("This event is raised when the collection is about to be changed.")]
		public event CollectionChangeEventHandler CollectionChanging;
	}
}
