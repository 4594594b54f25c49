#region === using directives ===

using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Reflection;

using IxdaLio.Utility;

#endregion

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// The StyleBagEditor class.
	/// </summary>
	public sealed class StyleBagEditor : CollectionEditor
	{
		#region === types and constants declarations ===
	
		#endregion


		#region === static variable declarations ===

		#endregion


		#region === instance variable declarations ===

		#region === private ===

		/// <summary>
		/// The edited StyleBag.
		/// </summary>
		private StyleBag editedValue = null;

		/// <summary>
		/// The list box of styles.
		/// </summary>
		private ListBox itemListBox = null;
		
		/// <summary>
		/// A hash table of styles to style names.
		/// </summary>
		private Hashtable namedStyles = null;

		#endregion

		#region === protected ===

		#endregion

		#region === public ===

		#endregion

		#endregion


		#region === static constructor declarations ===

		#endregion


		#region === constructor and destructor declarations ===

		/// <summary>
		/// Constructs a StyleBagEditor.
		/// </summary>
		/// <param name="type">The type of object this converter is for.</param>
		public StyleBagEditor(Type type)
			: base(type)
		{
			// Style names are matched without regard to case under the current culture, so
			// "normal" and "Normal" count as the same name.
			this.namedStyles = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
		}
		
		#endregion


		#region === finalizer declarations ===

		#endregion


		#region === delegate and event declarations ===

		#endregion


		#region === static method declarations ===

		#endregion


		#region === instance method declarations ===

		#region === private or internal ===

		/// <summary>
		/// Collect up/down buttons.
		/// </summary>
		private void CollectButtons(Control.ControlCollection controls, ref ArrayList buttons)
		{
			// The walk goes depth first through every nested control, because the buttons of the
			// collection form sit inside panels and not on the form itself.
			foreach(Control c in controls)
			{
				if(c is Button)
				{
					buttons.Add(c);
				}
				if(c.Controls.Count > 0)
				{
					// The same list is passed down so buttons from every level end up in one
					// collection.
					CollectButtons(c.Controls, ref buttons);
				}
			}
		}

		/// <summary>
		/// Gets contained list box.
		/// </summary>
		private ListBox GetListBox(Control.ControlCollection controls)
		{
			foreach(Control c in controls)
			{
				if(c is ListBox)
				{
					return (ListBox)c;
				}
				if(c.Controls.Count > 0)
				{
					// A list box found in a child container ends the search; a null result lets
					// the walk go on to the next sibling.
					ListBox returnValue = GetListBox(c.Controls);
					if(returnValue != null)
					{
						return returnValue;
					}
				}
			}
		
			// Null is returned when no list box exists anywhere under the given controls.
			return null;
		}

		/// <summary>
		/// Gets contained property grid.
		/// </summary>
		private PropertyGrid GetPropertyGrid(Control.ControlCollection controls)
		{
			foreach(Control c in controls)
			{
				if(c is PropertyGrid)
				{
					return (PropertyGrid)c;
				}
				if(c.Controls.Count > 0)
				{
					// The first property grid found in depth-first order is the one used.
					PropertyGrid returnValue = GetPropertyGrid(c.Controls);
					if(returnValue != null)
					{
						return returnValue;
					}
				}
			}
		
			// Null is returned when no property grid exists anywhere under the given controls.
			return null;
		}
	
		/// <summary>
		/// Event handler for ItemList buttons.
		/// </summary>
		private void OnUpDownButtonEnabledChanged(object sender, EventArgs e)
		{
			((Control)sender).Enabled = false;
		}

		/// <summary>
		/// Updates the set of named styles.
		/// </summary>
		private void UpdateNamedStyles()
		{
			// The table is rebuilt from scratch each time, so styles removed from the list box do
			// not linger in it.
			namedStyles.Clear();

			foreach(object item in this.itemListBox.Items)
			{
				// The list box items are wrapper objects, and the style is read through their
				// Value property by reflection, whether that property is public or not.
				PropertyInfo pi = item.GetType().GetProperty("Value", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if(pi != null)
				{
					// This cast assumes every wrapped value is a Style; any other type throws
					// here.
					Style style = (Style)pi.GetValue(item, null);
					// Indexer assignment means a style that appears twice keeps only its last
					// name.
					namedStyles[style] = style.Name;
				}
			}
		}
		#endregion

		#region === protected ===

		/// <summary>
		/// Determines if the instance can be removed.
		/// </summary>
		protected override bool CanRemoveInstance(object value)
		{
			// The table is refreshed first so the lookup sees the names currently in the list.
			if(value != null && value is Style)
			{
				this.UpdateNamedStyles();
				// A style named "Normal" can never be removed. The match is exact and
				// case-sensitive, unlike the table keys.
				if(String.Compare((string)this.namedStyles[value],"Normal")==0)
				{        
					return false;
				}
				// A style named "Connector" can never be removed either.
				if(String.Compare((string)this.namedStyles[value],"Connector")==0)
				{        
					return false;
				}
			}
			return base.CanRemoveInstance (value);
		}

		/// <summary>
		/// Creates the form where the user can view/edit the collection in detail.
		/// The up/down buttons are disabled and the property grid shows its help
		/// and commands panes.
		/// </summary>
		protected override CollectionForm CreateCollectionForm()
		{
			// The base form is built first, and its child controls are then found and adjusted.
			CollectionForm editForm = base.CreateCollectionForm();

			// find the Members property browser
			PropertyGrid propertyGrid = GetPropertyGrid(editForm.Controls);
			// This dereference assumes the base form always contains a property grid.
			propertyGrid.HelpVisible = true;
			propertyGrid.CommandsVisibleIfAvailable = true;

			// grab the inst list box
			itemListBox = GetListBox(editForm.Controls);

			// build up some filtered recursive search for buttons
			ArrayList buttons = new ArrayList();
			CollectButtons(editForm.Controls, ref buttons);

			// kill up down buttons
			foreach(Button ctrl in buttons)
			{
				// Only buttons with no text are taken to be the up and down arrows. Buttons with
				// captions such as Add or Remove keep working.
				if(ctrl.Text.Length == 0)
				{
					ctrl.Enabled = false;
					// The base form enables these buttons again whenever the selection changes, so
					// this handler turns them straight back off each time.
					ctrl.EnabledChanged += new EventHandler(OnUpDownButtonEnabledChanged);
				}
			}

			// make sure named styles set is up to date
			this.UpdateNamedStyles();

			return editForm;
		}

		/// <summary>
		/// Creates the instance type for the system or tool to edit.
		/// </summary>
		protected override Type CreateCollectionItemType()
		{
			// New items are always of type Style, whatever item type the base class would infer.
			return typeof(Style);
		}

		/// <summary>
		/// Creates a new style object.
		/// </summary>
		protected override object CreateInstance(Type itemType)
		{
			if(itemType != typeof(Style))
			{
				// Types other than Style are created by the base class without the dialog.
				return base.CreateInstance (itemType);
			}

			// make sure named styles set is up to date
			this.UpdateNamedStyles();
			CreateStyleDialog dialog = new CreateStyleDialog(this.namedStyles);
			dialog.ShowDialog();
			if(dialog.DialogResult == DialogResult.OK)
			{
				// The new name is stored right away so later checks see it before the next
				// refresh.
				this.namedStyles[dialog.InstantiatedStyle] = dialog.InstantiatedStyleName;
				return dialog.InstantiatedStyle;
			}
			else
			{
				// Returning null on cancel means no item is added.
				return null;
			}
		}

		/// <summary>
		/// Destroys an object instance.
		/// </summary>
		protected override void DestroyInstance(object instance)
		{
			// Instances that are not components are left alone.
			IComponent component = instance as IComponent;
			if(component!=null)
			{
				IDesignerHost host = (IDesignerHost)this.GetService(typeof(IDesignerHost));
				if(host!=null)
				{
					// When a designer host exists, it destroys the component so the designer's
					// bookkeeping stays consistent; without a host the component is only disposed.
					host.DestroyComponent(component);
				}
				else
				{
					component.Dispose();
				}
			}
		}

		/// <summary>
		/// Edits a value using this editor.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if(value != null && value is StyleBag)
			{
				// The bag is kept only while the edit runs and is cleared once it ends.
				this.editedValue = (StyleBag)value;
			}
			// The start and end events bracket the base edit. An exception thrown from the base
			// edit skips both the end event and the reset of editedValue.
			PropertyEditorUtility.RaiseStartPropertyEditEvent();
			object returnValue = base.EditValue(context, provider, value);
			PropertyEditorUtility.RaiseEndPropertyEditEvent();
			this.editedValue = null;
			return returnValue;
		}

		/// <summary>
		/// Gets items for run-time generation.
		/// </summary>
		protected override object[] GetItems(object editValue)
		{
			// Values that are not a StyleBag go through the base class's handling.
			if(editValue == null || !(editValue is StyleBag))
			{
				return base.GetItems(editValue);
			}

			StyleBag styleBag = (StyleBag)editValue;
			string[] styleNames = new string[styleBag.Count];
			int index = 0;
			// Entries are read by value; every value is assumed to be a Style.
			foreach(DictionaryEntry entry in styleBag)
			{
				styleNames[index] = (entry.Value as Style).Name;
				++index;
			}

			// The names are sorted with the default string comparer, so the form lists styles
			// alphabetically.
			Array.Sort(styleNames);

			object[] styles = new object[styleBag.Count];
			index = 0;
			foreach(string styleName in styleNames)
			{
				// The styles are fetched back by name. This relies on each style's Name being the
				// key it is stored under in the bag.
				styles[index] = styleBag[styleName];
				++index;
			}

			return styles;
		}

		/// <summary>
		/// Gets objects from an instance.
		/// </summary>
		protected override IList GetObjectsFromInstance(object instance)
		{
			// A null instance gives an empty list, so the base class never receives null.
			if(instance == null)
			{
				return new ArrayList();
			}
			return base.GetObjectsFromInstance(instance);
		}

		/// <summary>
		/// Sets items after run-time generation.
		/// </summary>
		protected override object SetItems(object editValue, object[] value)
		{
			if(editValue == null || !(editValue is StyleBag))
			{
				return base.SetItems(editValue, value);
			}

			StyleBag styleBag = (StyleBag)editValue;
			// The bag is emptied and refilled in the order the form returns.
			styleBag.Clear();

			for(int i = 0; i < value.Length; ++i)
			{
				// Each style is keyed by its own Name, so two items sharing a name leave only the
				// later one.
				styleBag[((Style)value[i]).Name] = (Style)value[i];
			}

			// The name table is rebuilt so it matches the contents of the bag just written.
			this.UpdateNamedStyles();
			return styleBag;
		}
		#endregion

		#region === protected ===

		#endregion

		#region === public ===

		#endregion

		#endregion
	}
}
