namespace IxdaLio.DrariRix.Design
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Dialog of the <see cref="StyleBagEditor"/> that creates a new named style, optionally based on an existing one.
	/// </summary>
	[Description("Create Style Dialog class.")]
	public class CreateStyleDialog : Form
	{
		private const string NoBaseStyle = "(none)";

		[Description("The styles already present, mapped to their names.")]
		private Hashtable namedStyles;
		[Description("The style created.")]
		private Style instantiatedStyle;
		[Description("The name of the style created.")]
		private string instantiatedStyleName;

		private Label nameLabel;
		private TextBox nameTextBox;
		private Label baseStyleLabel;
		private ComboBox baseStyleComboBox;
		private Button okButton;
		private Button cancelButton;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="namedStyles">The styles already present (keys) with their names (values).</param>
		public CreateStyleDialog(Hashtable namedStyles)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			this.namedStyles = namedStyles == null ? new Hashtable() : namedStyles;

			this.baseStyleComboBox.Items.Add(NoBaseStyle);
			ArrayList names = new ArrayList();
			foreach (DictionaryEntry entry in this.namedStyles)
				if (entry.Key is Style && entry.Value is string)
					names.Add(new StyleEntry((Style)entry.Key, (string)entry.Value));
			names.Sort();
			foreach (StyleEntry entry in names)
				this.baseStyleComboBox.Items.Add(entry);
			this.baseStyleComboBox.SelectedIndex = 0;

			this.nameTextBox.Text = ProposeName();
			this.nameTextBox.SelectAll();
		}

		/// <summary>
		/// The style created (null until OK is clicked).
		/// </summary>
		[Description("The style created.")]
		public Style InstantiatedStyle
		{
			get { return this.instantiatedStyle; }
		}

		/// <summary>
		/// The name of the style created.
		/// </summary>
		[Description("The name of the style created.")]
		public string InstantiatedStyleName
		{
			get { return this.instantiatedStyleName; }
		}

		private bool IsNameUsed(string name)
		{
			foreach (object usedName in this.namedStyles.Values)
				if (usedName is string && string.Compare((string)usedName, name, StringComparison.CurrentCultureIgnoreCase) == 0)
					return true;
			return false;
		}

		private string ProposeName()
		{
			int index = 1;
			while (IsNameUsed("Style" + index))
				index++;
			return "Style" + index;
		}

		private void OnOkClick(object sender, EventArgs e)
		{
			string name = this.nameTextBox.Text.Trim();
			if (name.Length == 0)
			{
				MessageBox.Show(this, "Please enter a name for the style.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (IsNameUsed(name))
			{
				MessageBox.Show(this, "A style named '" + name + "' already exists.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			StyleEntry baseEntry = this.baseStyleComboBox.SelectedItem as StyleEntry;
			this.instantiatedStyle = baseEntry == null ? new Style(name) : new Style(name, baseEntry.Style);
			this.instantiatedStyleName = name;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void InitializeComponent()
		{
			this.nameLabel = new Label();
			this.nameTextBox = new TextBox();
			this.baseStyleLabel = new Label();
			this.baseStyleComboBox = new ComboBox();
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
			// baseStyleLabel
			//
			this.baseStyleLabel.Location = new Point(8, 42);
			this.baseStyleLabel.Size = new Size(72, 16);
			this.baseStyleLabel.Text = "&Based on:";
			//
			// baseStyleComboBox
			//
			this.baseStyleComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.baseStyleComboBox.Location = new Point(88, 39);
			this.baseStyleComboBox.Size = new Size(192, 21);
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
			// CreateStyleDialog
			//
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(288, 103);
			this.Controls.Add(this.nameLabel);
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.baseStyleLabel);
			this.Controls.Add(this.baseStyleComboBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Create Style";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// A style in the base style list.
		/// </summary>
		private sealed class StyleEntry : IComparable
		{
			public readonly Style Style;
			private readonly string name;

			public StyleEntry(Style style, string name)
			{
				this.Style = style;
				this.name = name;
			}

			public int CompareTo(object obj)
			{
				return string.Compare(this.name, ((StyleEntry)obj).name, StringComparison.CurrentCultureIgnoreCase);
			}

			public override string ToString()
			{
				return this.name;
			}
		}
	}
}
