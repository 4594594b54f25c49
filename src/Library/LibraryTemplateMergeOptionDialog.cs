/*
 * A form that asks what to do with a library template that already exists in the database: replace
 * it, create a new one, use the existing one, or skip it, with an option to apply the choice to
 * all. The OK and Cancel buttons set the form's DialogResult. Callers can disable Cancel through
 * AllowCancel beforehand and read Option and ApplyToAll afterward. The constructor replaces the
 * generic label text with one that names the template.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace IxdaLio.DrariRix.Library
{
    [Description("Library Template Merge Option Dialog class.")]
    public class LibraryTemplateMergeOptionDialog : Form {
		[Description("The apply to all check box.")]
		private System.Windows.Forms.CheckBox applyToAllCheckBox;
		[Description("The Cancel button.")]
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		[Description("Required designer variable.")]
		private System.ComponentModel.Container components = null;
		[Description("The create new radio button.")]
		private System.Windows.Forms.RadioButton createNewRadioButton;
		[Description("The warning label.")]
		private System.Windows.Forms.Label label;
		[Description("The OK button.")]
		private System.Windows.Forms.Button okButton;
		[Description("The replace existing radio button.")]
		private System.Windows.Forms.RadioButton replaceExistingRadioButton;
		[Description("The skip radio button.")]
		private System.Windows.Forms.RadioButton skipRadioButton;
		[Description("The use existing radio button.")]
		private System.Windows.Forms.RadioButton useExistingRadioButton;

		[Description("Constructor.")]
		public LibraryTemplateMergeOptionDialog(string templateName) {
			InitializeComponent();
			// This must run after InitializeComponent, which sets a generic label text that is
			// overwritten here.
			label.Text = string.Format("The library contains the {0} template which exists in the database.  What action would you like to take?", templateName);
		}

   		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		[Description("Clean up any resources being used.")]
		protected override void Dispose( bool disposing ) {
			// The try/finally makes base.Dispose run even if disposing the components throws.
			try {
				if( disposing ) {
					if (components != null) {
						components.Dispose();
						components = null;
					}
				}
			}
			finally {
				base.Dispose( disposing );
			}
		}

		private void InitializeComponent() {
			this.label = new System.Windows.Forms.Label();
			this.replaceExistingRadioButton = new System.Windows.Forms.RadioButton();
			this.createNewRadioButton = new System.Windows.Forms.RadioButton();
			this.useExistingRadioButton = new System.Windows.Forms.RadioButton();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.skipRadioButton = new System.Windows.Forms.RadioButton();
			this.applyToAllCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.Location = new System.Drawing.Point(8, 8);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(448, 32);
			this.label.TabIndex = 2;
			this.label.Text = "The library contains a template that exists in the database.  What action would yo" +
				"u like to take?";
			// 
			// replaceExistingRadioButton
			// 
			this.replaceExistingRadioButton.Checked = true;
			this.replaceExistingRadioButton.Location = new System.Drawing.Point(24, 40);
			this.replaceExistingRadioButton.Name = "replaceExistingRadioButton";
			this.replaceExistingRadioButton.Size = new System.Drawing.Size(416, 16);
			this.replaceExistingRadioButton.TabIndex = 3;
			this.replaceExistingRadioButton.TabStop = true;
			this.replaceExistingRadioButton.Text = "&Replace the exiting template (existing template will be lost)";
			// 
			// createNewRadioButton
			// 
			this.createNewRadioButton.Location = new System.Drawing.Point(24, 60);
			this.createNewRadioButton.Name = "createNewRadioButton";
			this.createNewRadioButton.Size = new System.Drawing.Size(416, 16);
			this.createNewRadioButton.TabIndex = 4;
			this.createNewRadioButton.Text = "Create a &new template (existing template will not be affected)";
			// 
			// useExistingRadioButton
			// 
			this.useExistingRadioButton.Location = new System.Drawing.Point(24, 80);
			this.useExistingRadioButton.Name = "useExistingRadioButton";
			this.useExistingRadioButton.Size = new System.Drawing.Size(416, 16);
			this.useExistingRadioButton.TabIndex = 5;
			this.useExistingRadioButton.Text = "&Use the existing template (existing template will not be affected)";
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(148, 160);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 24);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "&OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(236, 160);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 24);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "&Cancel";
			// 
			// skipRadioButton
			// 
			this.skipRadioButton.Location = new System.Drawing.Point(24, 100);
			this.skipRadioButton.Name = "skipRadioButton";
			this.skipRadioButton.Size = new System.Drawing.Size(416, 16);
			this.skipRadioButton.TabIndex = 6;
			this.skipRadioButton.Text = "&Skip this template (library will no longer reference this template)";
			// 
			// applyToAllCheckBox
			// 
			this.applyToAllCheckBox.Location = new System.Drawing.Point(24, 128);
			this.applyToAllCheckBox.Name = "applyToAllCheckBox";
			this.applyToAllCheckBox.Size = new System.Drawing.Size(88, 16);
			this.applyToAllCheckBox.TabIndex = 7;
			this.applyToAllCheckBox.Text = "&Apply to All";
			// 
			// LibraryTemplateMergeOptionDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(464, 192);
			this.Controls.Add(this.applyToAllCheckBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.replaceExistingRadioButton);
			this.Controls.Add(this.label);
			this.Controls.Add(this.createNewRadioButton);
			this.Controls.Add(this.useExistingRadioButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.skipRadioButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "LibraryTemplateMergeOptionDialog";
			this.Text = "Library Template Merge Options";
			this.ResumeLayout(false);
		}
       
		[Description("The allow 'Cancel' flag for the dialog.")]
        public bool AllowCancel
		{
			set 
			{
				// This only enables or disables the button; the property has no getter.
				this.cancelButton.Enabled = value;
			}
		}

		[Description("The apply to all flag selected by the user.")]
        public bool ApplyToAll
		{
			get 
			{
				return this.applyToAllCheckBox.Checked;
			}
		}

		[Description("The library template merge option selected by the user.")]
        public LibraryTemplateMergeOption Option
		{
			get 
            {
				// Replace is checked by default in InitializeComponent, and the four radio buttons
				// share the form as their container, so normally exactly one is checked. They are
				// tested in order.
				if (this.replaceExistingRadioButton.Checked) 
                {
					return LibraryTemplateMergeOption.ReplaceExisting;
				}
				if (this.createNewRadioButton.Checked) 
                {
					return LibraryTemplateMergeOption.CreateNew;
				}
				if (this.useExistingRadioButton.Checked)
                {
					return LibraryTemplateMergeOption.UseExisting;
				}
				// This throws only when none of the four buttons is checked; otherwise Skip is the
				// remaining choice.
				if (!this.skipRadioButton.Checked) 
                {
					throw new Exception("Missing radio button selection");
				}
				return LibraryTemplateMergeOption.Skip;
			}
        }
	}
}
