using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Collection editor for Point2D collection.
	/// </summary>
	public class Point2DCollectionEditor : ExtendedCollectionEditor
	{
		#region Fields

		/// <summary>
		/// If this variable is set to <b>true</b> then last collection editing operation will be discarded.
		/// </summary>
		private bool discardChanges = false;


		/// <summary>
		/// Original (unedited) collection of points.
		/// </summary>
		private object[] originalData = null;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="type">Type of an item for this collection.</param>
		public Point2DCollectionEditor(Type type) : base(type)
		{
		}
		
		#endregion

		#region ExtendedCollectionEditor overrides

		/// <summary>
		/// Create new collection item type that corresponds to this collection editor
		/// </summary>
		protected override Type CreateCollectionItemType()
		{
			// The collection editor only calls CreateInstance for Point2D items when this type is
			// reported.
			return typeof(Point2D);// If value type is not Point2D then CreateInstance will not be called at all
		}


		/// <summary>
		/// Creates a new instance of the specified collection item type.
		/// </summary>
		/// <param name="itemType">The type of item to create.</param>
		/// <returns>
		/// A new instance of the specified object.
		/// </returns>
		protected override object CreateInstance(Type itemType)
		{
			if(itemType == typeof(Point2D))
			{
				// New points start as Point2D.Empty.
				return Point2D.Empty;
			}
			return base.CreateInstance (itemType);
		}


		/// <summary>
		/// Edits the specified object's value using the editor style indicated by the System.Drawing.Design.UITypeEditor.GetEditStyle```1 method.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
		/// <param name="provider">A service provider object through which editing services may be obtained.</param>
		/// <param name="value">The object to edit.</param>
		/// <returns></returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if(value != null)
			{
				// The items are saved before editing so a rejected edit can be restored in
				// SetItems.
				this.originalData = base.GetItems(value);
			}
			// The editor reopens while SetItems flags a discard, so the user keeps editing until
			// the minimum count is met or the result is accepted.
			do
			{
				// The flag is cleared before each pass; only SetItems sets it again.
				this.discardChanges = false;
				value = base.EditValue (context, provider, value);
			}while(discardChanges);
			// The saved items are cleared once editing ends so they are not reused by a later
			// edit.
			this.originalData = null;
			return value;
		}


		/// <summary>
		/// Gets minimum number of points which must stay in edited value.
		/// </summary>
		/// <param name="editValue">Instance of collection property that is being edited.</param>
		/// <returns>Default implementation returns zero if 
		/// <paramref name="editValue"/> is not <b>Point2DCollection</b> and returns 
		/// number of items that must stay in this collection.</returns>
		protected virtual int GetMinNumberOfPointsForEditedValue(object editValue)
		{
			if(editValue != null && editValue is Point2DCollection)
			{
				// Any other collection type has no minimum, so all of its points may be removed.
				return ((Point2DCollection)editValue).MinNumberOfPointsInEditor;
			}
			return 0;
		}

		/// <summary>
		/// Sets a new set of items on the editValue object.
		/// </summary>
		/// <param name="editValue">An object representing the collection being edited.</param>
		/// <param name="value">An object array of new items to set in the collection.</param>
		/// <returns></returns>
		protected override object SetItems(object editValue, object[] value)
		{
			if(editValue != null)
			{
				// A null item array counts as zero points, e.g. with a minimum of 2 it is
				// rejected.
				int newItemsCount = ( value == null)?(0):(value.Length);
				int minItemsCount = GetMinNumberOfPointsForEditedValue(editValue);
				if(newItemsCount < minItemsCount)
				{
					// The message is shown only in interactive sessions so a non-interactive host
					// is not blocked by a dialog.
					if(System.Environment.UserInteractive)
					{
						MessageBox.Show("The edited collection must have at least " + minItemsCount.ToString() + 
							" points. The changes will be discarded.",
							"DorneNor", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					// The original items are written back, so the collection returns to its state
					// before editing.
					value = this.originalData;
					this.discardChanges = true;
				}
			}
			return base.SetItems (editValue, value);
		}
		#endregion
	}
}
