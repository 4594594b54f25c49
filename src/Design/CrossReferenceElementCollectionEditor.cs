namespace IxdaLio.DrariRix.Design
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	/// <summary>
	/// Base of the editors of collections that refer to elements held elsewhere (selection, layer
	/// members, fixed elements). Add offers the elements of the source collection that are not in
	/// the edited collection yet; Remove only drops the reference, the element itself is kept.
	/// </summary>
	[Description("Cross Reference Element Collection Editor class.")]
	public class CrossReferenceElementCollectionEditor : ExtendedCollectionEditor
	{
		[Description("The elements that may be referred to.")]
		private readonly ArrayList sourceCollection = new ArrayList();

		[Description("The service provider of the current edit.")]
		private IServiceProvider currentProvider;

		/// <summary>
		/// Constructor.
		/// </summary>
		public CrossReferenceElementCollectionEditor(Type type)
			: base(type)
		{
		}

		/// <summary>
		/// The elements that may be referred to, filled by <see cref="PopulateSourceCollection"/>.
		/// </summary>
		[Description("The elements that may be referred to.")]
		protected IList SourceCollection
		{
			get { return this.sourceCollection; }
		}

		/// <summary>
		/// Fills the source collection with the elements of the given container, and with the
		/// elements of nested containers too when <paramref name="includeNested"/> is set.
		/// </summary>
		[Description("Fills the source collection with the elements of the given container.")]
		protected virtual void PopulateSourceCollection(ITypeDescriptorContext context, IServiceProvider provider, IElementContainer container, bool includeNested)
		{
			this.sourceCollection.Clear();
			if (container != null)
				AppendElements(container, includeNested);
		}

		private void AppendElements(IElementContainer container, bool includeNested)
		{
			foreach (Element element in container.Elements)
			{
				this.sourceCollection.Add(element);
				if (includeNested && element is IElementContainer)
					AppendElements((IElementContainer)element, true);
			}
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
		/// Asks the user which source elements to add; nothing is created.
		/// </summary>
		protected override object CreateInstance(Type itemType)
		{
			ArrayList candidates = new ArrayList();
			IList current = GetCurrentItems();
			foreach (object candidate in this.sourceCollection)
				if (!current.Contains(candidate) && (itemType == null || itemType.IsInstanceOfType(candidate)))
					candidates.Add(candidate);

			if (candidates.Count == 0)
			{
				if (Environment.UserInteractive)
					MessageBox.Show("There are no more elements that can be added.", "Add", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return null;
			}

			using (CrossReferencePickerForm picker = new CrossReferencePickerForm("Add elements", candidates, new Converter<object, string>(GetDisplayText)))
			{
				if (ShowPicker(picker) != DialogResult.OK)
					return null;
				return new CrossReferenceSelection(picker.SelectedObjects);
			}
		}

		/// <summary>
		/// Unpacks the elements picked in <see cref="CreateInstance"/>.
		/// </summary>
		protected override IList GetObjectsFromInstance(object instance)
		{
			if (instance is CrossReferenceSelection)
				return ((CrossReferenceSelection)instance).Objects;
			return base.GetObjectsFromInstance(instance);
		}

		/// <summary>
		/// Removing a reference leaves the element alive.
		/// </summary>
		protected override void DestroyInstance(object instance)
		{
		}

		/// <summary>
		/// Shows the element's name.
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
