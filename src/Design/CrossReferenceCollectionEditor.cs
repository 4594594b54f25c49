namespace IxdaLio.DrariRix.Design
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	/// <summary>
	/// Base of the editors of collections that refer to objects held elsewhere (elements, layers).
	/// Add offers the objects of the source list that are not in the edited collection yet; Remove
	/// only drops the reference, the object itself is kept.
	/// </summary>
	[Description("Cross Reference Collection Editor class.")]
	public abstract class CrossReferenceCollectionEditor : ExtendedCollectionEditor
	{
		[Description("The objects that may be referred to.")]
		private readonly ArrayList sources = new ArrayList();

		[Description("The plural name of the objects, shown by the Add dialog.")]
		private readonly string itemsName;

		[Description("The service provider of the current edit.")]
		private IServiceProvider currentProvider;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">The type of the collection edited.</param>
		/// <param name="itemsName">The plural name of the objects referred to, e.g. "elements".</param>
		private protected CrossReferenceCollectionEditor(Type type, string itemsName)
			: base(type)
		{
			this.itemsName = itemsName;
		}

		/// <summary>
		/// The objects that may be referred to.
		/// </summary>
		private protected ArrayList Sources
		{
			get { return this.sources; }
		}

		/// <summary>
		/// Whether a source object not in the edited collection yet may be offered for an item of
		/// the given type. Every such object is offered by default.
		/// </summary>
		private protected virtual bool IsOffered(object candidate, Type itemType)
		{
			return true;
		}

		/// <summary>
		/// Keeps the service provider for the Add dialog.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			this.currentProvider = provider;
			try
			{
				return base.EditValue(context, provider, value);
			}
			finally
			{
				this.currentProvider = null;
			}
		}

		/// <summary>
		/// Asks the user which source objects to add; nothing is created.
		/// </summary>
		protected override object CreateInstance(Type itemType)
		{
			ArrayList candidates = new ArrayList();
			IList current = GetCurrentItems();
			foreach (object candidate in this.sources)
				if (!current.Contains(candidate) && IsOffered(candidate, itemType))
					candidates.Add(candidate);

			if (candidates.Count == 0)
			{
				if (Environment.UserInteractive)
					MessageBox.Show("There are no more " + this.itemsName + " that can be added.", "Add", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return null;
			}

			using (CrossReferencePickerForm picker = new CrossReferencePickerForm("Add " + this.itemsName, candidates, new Converter<object, string>(GetDisplayText)))
			{
				if (ShowPicker(picker) != DialogResult.OK)
					return null;
				return new CrossReferenceSelection(picker.SelectedObjects);
			}
		}

		/// <summary>
		/// Unpacks the objects picked in <see cref="CreateInstance"/>.
		/// </summary>
		protected override IList GetObjectsFromInstance(object instance)
		{
			if (instance is CrossReferenceSelection)
				return ((CrossReferenceSelection)instance).Objects;
			return base.GetObjectsFromInstance(instance);
		}

		/// <summary>
		/// Removing a reference leaves the object alive.
		/// </summary>
		protected override void DestroyInstance(object instance)
		{
		}

		/// <summary>
		/// Shows the object's name.
		/// </summary>
		protected override string GetDisplayText(object value)
		{
			if (value is BaseObject && !string.IsNullOrEmpty(((BaseObject)value).Name))
				return ((BaseObject)value).Name;
			return base.GetDisplayText(value);
		}

		private IList GetCurrentItems()
		{
			ArrayList items = new ArrayList();
			if (this.ItemListBox != null)
			{
				// The list box holds the form's own wrappers; their Value property is the item.
				foreach (object entry in this.ItemListBox.Items)
				{
					System.Reflection.PropertyInfo valueProperty = entry.GetType().GetProperty("Value");
					items.Add(valueProperty != null ? valueProperty.GetValue(entry, null) : entry);
				}
			}
			else if (this.EditedValue is IEnumerable)
			{
				foreach (object item in (IEnumerable)this.EditedValue)
					items.Add(item);
			}
			return items;
		}

		private DialogResult ShowPicker(Form picker)
		{
			IWindowsFormsEditorService service = this.currentProvider == null ? null
				: this.currentProvider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (service != null)
				return service.ShowDialog(picker);
			return picker.ShowDialog(this.CollectionEditorForm);
		}
	}
}
