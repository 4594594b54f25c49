using System;
using System.Collections;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.ComponentModel.Design;
using System.Windows.Forms;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// This class supports editing of Point2DCollection instances.
	/// </summary>
	public class ReadOnlyPoint2DCollectionEditor: Point2DCollectionEditor
	{
		#region Constructor
		/// <summary>
		///			This class supports editing of Point2DCollection instances.
		/// </summary>
		/// <param name="type"></param>
		public ReadOnlyPoint2DCollectionEditor(Type type): base(type)
		{
		}
		#endregion //Constructor

		#region Base Class Overrides
		/// <summary>
		/// Determines if the removeInstance method of the collection editor can be invoked for the specified value.
		/// </summary>
		/// <param name="value">The instance of the collection to check.</param>
		/// <returns>true if the instance can be removed from the collection; otherwise, false.</returns>
		protected override bool CanRemoveInstance(object value)
		{
			//Removing is not allowed
			return false;
		}

		/// <summary>
		/// Create the form that this collection editor uses.
		/// </summary>
		/// <returns>Returns a new instance of a CollectionForm.</returns>
		protected override System.ComponentModel.Design.CollectionEditor.CollectionForm CreateCollectionForm()
		{
			// The base form still holds Add and Remove buttons; they are found by caption and
			// disabled.
			CollectionForm form = base.CreateCollectionForm();

			ArrayList buttons = new ArrayList();
			CollectButtons(form.Controls, ref buttons);

			foreach (Button button in buttons)
			{
				// Matching on caption endings assumes the button text ends in "Add" or "Remove".
				if (button.Text.EndsWith("Add") || button.Text.EndsWith("Remove"))
				{
					button.Enabled = false;
					// The base form turns these buttons back on as the selection changes, so the
					// handler disables them again each time.
					button.EnabledChanged += new EventHandler(OnAddRemoveButtonEnabledChanged);
				}
			}
			
			return form;
		}
		#endregion //Base Class Overrides

		#region Instance creation
		/// <summary>
		/// Creates a new instance of the specified collection item type.
		/// </summary>
		/// <param name="itemType" />
		/// <returns>
		/// A new instance of the specified object.
		/// </returns>
		protected override object CreateInstance(System.Type itemType) 
		{
			// do nothing! Canot create instances in read only collection!
			return null;
		}
		#endregion Instance creation
	
		#region Event Handlers
		/// <summary>
		/// Disables any Add or Remove button that becomes enabled, keeping the collection read-only
		/// for its whole lifetime.
		/// </summary>
		private void OnAddRemoveButtonEnabledChanged(object sender, EventArgs e)
		{
			if (sender is System.Windows.Forms.Button)
			{
				Button button = ((Button)sender);

				if (button.Text.EndsWith("Add") || button.Text.EndsWith("Remove"))
				{
					if (button.Enabled)
					{
						button.Enabled = false;
					}
				}
			}
		}
		#endregion //Event Handlers
	}
}
