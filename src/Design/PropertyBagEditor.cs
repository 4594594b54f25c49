using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// This class supports editing of PropertyBag instances.
	/// </summary>
	public class PropertyBagEditor : ExtendedCollectionEditor
	{
		/// <summary>
		/// Set in EditValue before the base editor runs; CanRemoveInstance, CreateCollectionForm
		/// and CreateInstance read it during that edit.
		/// </summary>
		private PropertyBag editedValue = null;
		/// <summary>
		/// Holds the sorted editable items of a fixed-size bag so OnAfterFinishEditing can write
		/// them back.
		/// </summary>
		private object[] fixedSizePropertyBagItems = null;
		/// <summary>
		/// An empty or null title lets CreateCollectionForm derive the caption from the edited
		/// type.
		/// </summary>
		private string title;

		/// <summary>
		/// The constructor for the object
		/// </summary>
		/// <param name="type"></param>
		public PropertyBagEditor(Type type): base(type)
		{
			this.title = string.Empty;
		}

		/// <summary>
		/// A constructor for the object, for use with a title override.
		/// </summary>
		/// <param name="type" />
		/// <param name="title" />
		protected PropertyBagEditor(Type type, string title): base(type)
		{
			this.title = string.Empty;
			this.title = title;
		}

		/// <summary>
		/// Determines if the removeInstance method of the collection editor can be invoked for the specified value.
		/// </summary>
		/// <param name="value">The instance of the collection to check.</param>
		/// <returns>true if the instance can be removed from the collection; otherwise, false.</returns>
		protected override bool CanRemoveInstance(object value)
		{
			// An entry is removable only if it is flagged removable and does not shadow a declared
			// property of the bag type.
			if (value != null && value is PropertyBagEntryDescriptor)
			{
				PropertyBagEntryDescriptor descriptor = (PropertyBagEntryDescriptor)value;
				if (!descriptor.IsRemovable)
					return false;

				// editedValue must already be set by EditValue when this runs.
				if (editedValue.GetType().GetProperty(descriptor.Name) != null)
					return false;
			}

			return base.CanRemoveInstance (value);
		}

		/// <summary>
		/// Create the form that this collection editor uses.
		/// </summary>
		/// <returns>Returns a new instance of a CollectionForm.</returns>
		protected override System.ComponentModel.Design.CollectionEditor.CollectionForm CreateCollectionForm()
		{
			CollectionForm form = base.CreateCollectionForm();

			if (form != null)
			{
				// An explicit title wins over the type-based caption.
				if (this.title != null && this.title.Length > 0)
				{
					form.Text = this.title;
					return form;
				}

				if (editedValue != null)
				{
					// For example, a bag of type ShapeProperties yields the caption
					// "ShapeProperties Editor".
					form.Text = editedValue.GetType().Name + " Editor";
				}
			}

			return form;
		}

		/// <summary>
		/// When overridden in a derived class, creates a new instance of the collection item type for this collection.
		/// </summary>
		/// <returns>A new instance of the collection item Type.</returns>
		protected override System.Type CreateCollectionItemType()
		{
			return typeof(PropertyBagEntryDescriptor);
		}

		/// <summary>
		/// Creates a new instance of the specified collection item type.
		/// </summary>
		/// <param name="itemType" />
		/// <returns>
		/// A new instance of the specified object.
		/// </returns>
		protected override object CreateInstance(Type itemType) 
		{
			// Other item types use the default creation; entries are built through a dialog bound
			// to the bag being edited.
			if (itemType != typeof(PropertyBagEntryDescriptor))
			{
				return base.CreateInstance (itemType);
			}
						
			CreateExtendedPropertyDialog dlg = new CreateExtendedPropertyDialog (editedValue);
			dlg.ShowDialog();
			if (dlg.DialogResult == DialogResult.OK)
			{
				return dlg.InstantiatedExtendedProperty;
			}

			// Returning null when the dialog is cancelled means no item is added.
			return null;
		}
		
		/// <summary>
		/// Edits the specified value using the specified context and control.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that represents the context in which the value is being edited.</param>
		/// <param name="provider">An IServiceProvider that can be used to obtain additional runtime services.</param>
		/// <param name="value">An instance of the value being edited.</param>
		/// <returns>The new value of the object. If the value of the object has not changed, this should return the same object it was passed.</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Collapses the expanded child rows first so they do not keep showing values the
			// editor is about to change.
			if (context is GridItem && ((GridItem)context).GridItems != null)
			{
				foreach (GridItem i in ((GridItem)context).GridItems)
				{
					i.Expanded = false;
				}
			}
			
			// Only bags are edited; any other value is returned unchanged and the dialog is not
			// shown.
			if (value != null && value is PropertyBag)
			{
				editedValue = (PropertyBag) value;
				return base.EditValue (context, provider, value);
			}

			return value;
		}

		/// <summary>
		/// Retrieves an array containing the items of the collection.
		/// </summary>
		/// <param name="editValue">The collection to get the items from.</param>
		/// <returns>An array of the collection's items.</returns>
		protected override object[] GetItems(object editValue)
		{
			object[] items = base.GetItems(editValue);

			// Only editable entries are listed; SetItems puts the hidden ones back when the edit
			// is saved.
			if (editValue is PropertyBag)
			{
				ArrayList list = new ArrayList();
				foreach (PropertyBagEntryDescriptor item in items)
				{
					if (item.IsEditable)
					{
						list.Add(item);
					}
				}

				if (list.Count != items.Length)
				{
					items = new object[list.Count];
					list.CopyTo(items, 0);
				}

				// Sorting relies on the entries being comparable; the order shown is this sorted
				// order, not the stored one.
				Array.Sort(items);

				// A fixed-size list cannot be rebuilt by the base editor, so the listed items are
				// kept for re-applying later.
				if (((IList)editValue).IsFixedSize)
				{
					fixedSizePropertyBagItems = items;
				}
			}

			return items;
		}

		/// <summary>
		/// Invoked by the EditValue method. This is useful for performing cleanup operations that require both 
		/// the UI service and the editor executing. The DisplayEditor method's return value is converted to the 
		/// return value of the EditValue method. The default implementation of this method passes the input 
		/// value back through the DisplayEditor method.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
		/// <param name="value">The object to modify.</param>
		/// <param name="discardChanges">If ture then any collection editor modifications are currently in progress should be discarded.</param>
		/// <returns>The object passed in, if the object has not changed, or a new instance of the collection.</returns>
		protected override object OnAfterFinishEditing(ITypeDescriptorContext context, object value, bool discardChanges)
		{
			// Fixed-size bags get the kept items written back only when the edit is accepted; a
			// cancelled edit leaves the bag untouched.
			if (!discardChanges && value is PropertyBag && ((IList)value).IsFixedSize)
			{
				this.SetItems (value, fixedSizePropertyBagItems);
			}

			return base.OnAfterFinishEditing (context, value, discardChanges);
		}

		/// <summary>
		/// Sets the specified array as the items of the collection.
		/// </summary>
		/// <param name="editValue">The collection to set the items in.</param>
		/// <param name="value">The array of items to set in the collection.</param>
		/// <returns>Returns the editValue object.</returns>
		protected override object SetItems(object editValue, object[] value)
		{
			// The non-editable entries left out by GetItems are appended after the edited ones so
			// saving never drops them.
			if (editValue is PropertyBag)
			{
				object[] items = ((PropertyBag)editValue).GetItems();
				ArrayList list = new ArrayList();
				foreach (PropertyBagEntryDescriptor item in items)
				{
					if (!item.IsEditable)
					{
						list.Add (item);
					}
				}

				if (list.Count > 0)
				{
					// For example, 4 edited items and 2 hidden entries produce 6 items, the hidden
					// ones at indexes 4 and 5.
					object[] newItems = new object[value.Length + list.Count];
					value.CopyTo (newItems, 0);

					list.CopyTo (newItems, value.Length);

					return base.SetItems (editValue, newItems);
				}
			}

			return base.SetItems(editValue, value);
		}
		/// <summary>
		/// Gets a value indicating whether items were attempted to be rearranged (moved up or down) from the order in which they were
		/// returned by GetItems(Object), false otherwise. DictionaryEditor does not allow items to be rearranged.
		/// </summary>
		protected override bool CanChangeItemsOrder
		{
			// Items always appear sorted in GetItems, so reordering is blocked.
			get { return false; }
		}
	}

}
