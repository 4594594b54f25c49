namespace IxdaLio.DrariRix.Design
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	/// <summary>
	/// Base of the editors of collections that refer to layers of a page (an element's layers, the
	/// layers of a hierarchical layout). Add offers the page's layers that are not in the edited
	/// collection yet; Remove only drops the reference, the layer itself is kept.
	/// </summary>
	[Description("Cross Reference Layer Collection Editor class.")]
	public class CrossReferenceLayerCollectionEditor : ExtendedCollectionEditor
	{
		[Description("The layers that may be referred to.")]
		private readonly ArrayList innerList = new ArrayList();

		[Description("The service provider of the current edit.")]
		private IServiceProvider currentProvider;

		/// <summary>
		/// Constructor.
		/// </summary>
		public CrossReferenceLayerCollectionEditor(Type type)
			: base(type)
		{
		}

		/// <summary>
		/// The layers that may be referred to, filled by <see cref="PopulateSourceCollection"/>.
		/// </summary>
		[Description("The layers that may be referred to.")]
		protected ArrayList InnerList
		{
			get { return this.innerList; }
		}

		/// <summary>
		/// Fills the source list with the layers of the given page.
		/// </summary>
		[Description("Fills the source list with the layers of the given page.")]
		protected virtual void PopulateSourceCollection(ITypeDescriptorContext context, IServiceProvider provider, Page page)
		{
			this.innerList.Clear();
			if (page != null)
				foreach (Layer layer in page.Layers)
					this.innerList.Add(layer);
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
		/// Asks the user which layers to add; nothing is created.
		/// </summary>
		protected override object CreateInstance(Type itemType)
		{
			ArrayList current = new ArrayList();
			if (this.ItemListBox != null)
			{
				foreach (object entry in this.ItemListBox.Items)
				{
					System.Reflection.PropertyInfo valueProperty = entry.GetType().GetProperty("Value");
					current.Add(valueProperty != null ? valueProperty.GetValue(entry, null) : entry);
				}
			}
			else if (this.EditedValue is IEnumerable)
			{
				foreach (object item in (IEnumerable)this.EditedValue)
					current.Add(item);
			}

			ArrayList candidates = new ArrayList();
			foreach (object candidate in this.innerList)
				if (!current.Contains(candidate))
					candidates.Add(candidate);

			if (candidates.Count == 0)
			{
				if (Environment.UserInteractive)
					MessageBox.Show("There are no more layers that can be added.", "Add", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return null;
			}

			using (CrossReferencePickerForm picker = new CrossReferencePickerForm("Add layers", candidates, new Converter<object, string>(GetDisplayText)))
			{
				IWindowsFormsEditorService service = this.currentProvider == null ? null
					: this.currentProvider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
				DialogResult result = service != null ? service.ShowDialog(picker) : picker.ShowDialog(this.CollectionEditorForm);
				if (result != DialogResult.OK)
					return null;
				return new CrossReferenceSelection(picker.SelectedObjects);
			}
		}

		/// <summary>
		/// Unpacks the layers picked in <see cref="CreateInstance"/>.
		/// </summary>
		protected override IList GetObjectsFromInstance(object instance)
		{
			if (instance is CrossReferenceSelection)
				return ((CrossReferenceSelection)instance).Objects;
			return base.GetObjectsFromInstance(instance);
		}

		/// <summary>
		/// Removing a reference leaves the layer alive.
		/// </summary>
		protected override void DestroyInstance(object instance)
		{
		}

		/// <summary>
		/// Shows the layer's name.
		/// </summary>
		protected override string GetDisplayText(object value)
		{
			if (value is BaseObject && !string.IsNullOrEmpty(((BaseObject)value).Name))
				return ((BaseObject)value).Name;
			return base.GetDisplayText(value);
		}
	}
}
