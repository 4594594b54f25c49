namespace IxdaLio.DrariRix.Design
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Dialog of the <see cref="PropertyBagEditor"/> that creates a new extended property (name and type) for a property bag.
	/// </summary>
	[Description("Create Extended Property Dialog class.")]
	public class CreateExtendedPropertyDialog : Form
	{
		/// <summary>The value types an extended property can have.</summary>
		private static readonly Type[] valueTypes = new Type[]
		{
			typeof(string), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal),
			typeof(bool), typeof(DateTime), typeof(Color), typeof(Font)
		};

		[Description("The property bag the property is created for.")]
		private PropertyBag propertyBag;
		[Description("The descriptor of the property created.")]
		private PropertyBagEntryDescriptor instantiatedExtendedProperty;

		private Label nameLabel;
		private TextBox nameTextBox;
		private Label typeLabel;
		private ComboBox typeComboBox;
		private Button okButton;
		private Button cancelButton;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="propertyBag">The property bag the property is created for.</param>
		public CreateExtendedPropertyDialog(PropertyBag propertyBag)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			this.propertyBag = propertyBag;
			foreach (Type type in valueTypes)
				this.typeComboBox.Items.Add(new TypeEntry(type));
			this.typeComboBox.SelectedIndex = 0;

			int index = 1;
			while (IsNameUsed("Property" + index))
				index++;
			this.nameTextBox.Text = "Property" + index;
			this.nameTextBox.SelectAll();
		}

		/// <summary>
		/// The descriptor of the property created (null until OK is clicked).
		/// </summary>
		[Description("The descriptor of the property created.")]
		public PropertyBagEntryDescriptor InstantiatedExtendedProperty
		{
			get { return this.instantiatedExtendedProperty; }
		}

		private bool IsNameUsed(string name)
		{
			if (this.propertyBag == null)
				return false;
			if (this.propertyBag.GetType().GetProperty(name) != null)
				return true;
			foreach (string usedName in this.propertyBag.GetPropertyNames())
				if (string.Compare(usedName, name, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			return false;
		}

		private static bool IsValidName(string name)
		{
			if (name.Length == 0 || !(char.IsLetter(name[0]) || name[0] == '_'))
				return false;
			foreach (char c in name)
				if (!char.IsLetterOrDigit(c) && c != '_')
					return false;
			return true;
		}

		private void OnOkClick(object sender, EventArgs e)
		{
			string name = this.nameTextBox.Text.Trim();
			if (!IsValidName(name))
			{
				MessageBox.Show(this, "The name must start with a letter and hold only letters, digits and underscores.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (IsNameUsed(name))
			{
				MessageBox.Show(this, "A property named '" + name + "' already exists.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			Type type = ((TypeEntry)this.typeComboBox.SelectedItem).Type;
			object value = null;
			if (type == typeof(string))
				value = string.Empty;
			else if (type.IsValueType)
				value = Activator.CreateInstance(type);

			Type containerType = this.propertyBag == null ? typeof(PropertyBag) : this.propertyBag.GetType();
			this.instantiatedExtendedProperty = new PropertyBagEntryDescriptor(containerType, name, type, true, true, value);
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void InitializeComponent()
		{
			this.nameLabel = new Label();
			this.nameTextBox = new TextBox();
			this.typeLabel = new Label();
			this.typeComboBox = new ComboBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			//
			// nameLabel
			//
			this.nameLabel.Location = new Point(8, 12);
			this.nameLabel.Size = new Size(72, 16);
			this.nameLabel.Text = "&Name:";
			//
			// nameTextBox
			//
			this.nameTextBox.Location = new Point(88, 9);
			this.nameTextBox.Size = new Size(192, 20);
			//
			// typeLabel
			//
			this.typeLabel.Location = new Point(8, 42);
			this.typeLabel.Size = new Size(72, 16);
			this.typeLabel.Text = "&Type:";
			//
			// typeComboBox
			//
			this.typeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.typeComboBox.Location = new Point(88, 39);
			this.typeComboBox.Size = new Size(192, 21);
			//
			// okButton
			//
			this.okButton.Location = new Point(124, 72);
			this.okButton.Size = new Size(75, 23);
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.OnOkClick);
			//
			// cancelButton
			//
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(205, 72);
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.Text = "Cancel";
			//
			// CreateExtendedPropertyDialog
			//
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(288, 103);
			this.Controls.Add(this.nameLabel);
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.typeLabel);
			this.Controls.Add(this.typeComboBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Create Extended Property";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// A type in the type list.
		/// </summary>
		private sealed class TypeEntry
		{
			public readonly Type Type;

			public TypeEntry(Type type)
			{
				this.Type = type;
			}

			public override string ToString()
			{
				return this.Type.Name;
			}
		}
	}
}
