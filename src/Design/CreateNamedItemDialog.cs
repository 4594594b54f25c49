namespace IxdaLio.DrariRix.Design
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Base of the dialogs that create a new named item (an extended property, a style): a name box,
	/// a drop-down list for one more choice, and OK and Cancel. OK closes the dialog only for a valid
	/// name that is not used yet.
	/// </summary>
	[Description("Create Named Item Dialog class.")]
	public abstract class CreateNamedItemDialog : Form
	{
		[Description("What the item is called in the message about a name already used.")]
		private readonly string itemKind;

		private Label nameLabel;
		private TextBox nameTextBox;
		private Label choiceLabel;
		private ComboBox choiceComboBox;
		private Button okButton;
		private Button cancelButton;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="itemKind">What the item is called, e.g. "style".</param>
		/// <param name="choiceCaption">The caption of the drop-down list.</param>
		/// <param name="title">The caption of the dialog.</param>
		private protected CreateNamedItemDialog(string itemKind, string choiceCaption, string title)
		{
			// Required for Windows Form Designer support
			InitializeComponent(choiceCaption, title);

			this.itemKind = itemKind;
		}

		/// <summary>
		/// The drop-down list of the dialog's second choice.
		/// </summary>
		private protected ComboBox ChoiceComboBox
		{
			get { return this.choiceComboBox; }
		}

		/// <summary>
		/// Puts the first unused name made of <paramref name="prefix"/> and a number from 1 on into the
		/// name box, selected.
		/// </summary>
		private protected void ProposeName(string prefix)
		{
			int index = 1;
			while (IsNameUsed(prefix + index))
				index++;
			this.nameTextBox.Text = prefix + index;
			this.nameTextBox.SelectAll();
		}

		/// <summary>
		/// Whether an item of the given name exists already.
		/// </summary>
		private protected abstract bool IsNameUsed(string name);

		/// <summary>
		/// The warning shown for a name that may not be used, or null when the name is allowed.
		/// </summary>
		private protected abstract string CheckName(string name);

		/// <summary>
		/// Creates the item of the given (allowed and unused) name.
		/// </summary>
		private protected abstract void CreateItem(string name);

		private void OnOkClick(object sender, EventArgs e)
		{
			string name = this.nameTextBox.Text.Trim();
			string warning = CheckName(name);
			if (warning != null)
			{
				MessageBox.Show(this, warning, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (IsNameUsed(name))
			{
				MessageBox.Show(this, "A " + this.itemKind + " named '" + name + "' already exists.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			CreateItem(name);
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void InitializeComponent(string choiceCaption, string title)
		{
			this.nameLabel = new Label();
			this.nameTextBox = new TextBox();
			this.choiceLabel = new Label();
			this.choiceComboBox = new ComboBox();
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
			// choiceLabel
			//
			this.choiceLabel.Location = new Point(8, 42);
			this.choiceLabel.Size = new Size(72, 16);
			this.choiceLabel.Text = choiceCaption;
			//
			// choiceComboBox
			//
			this.choiceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.choiceComboBox.Location = new Point(88, 39);
			this.choiceComboBox.Size = new Size(192, 21);
			//
			// okButton, cancelButton
			//
			DialogLayout.LayOutOkCancel(this, this.okButton, this.cancelButton, 72);
			this.okButton.Click += new EventHandler(this.OnOkClick);
			//
			// CreateNamedItemDialog
			//
			this.ClientSize = new Size(288, 103);
			this.Controls.Add(this.nameLabel);
			this.Controls.Add(this.nameTextBox);
			this.Controls.Add(this.choiceLabel);
			this.Controls.Add(this.choiceComboBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Text = title;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
