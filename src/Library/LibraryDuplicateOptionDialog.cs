/*
 * Modal dialog asking what a duplicated library should do with its template references: keep
 * pointing at the existing templates or create duplicate templates. OK and Cancel close it through
 * DialogResult, and the choice is read afterwards from Option.
 */
namespace IxdaLio.DrariRix.Library
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using IxdaLio.Utility;

	[System.ComponentModel.Description("Library Duplicate Option Dialog class.")]
    public class LibraryDuplicateOptionDialog : System.Windows.Forms.Form
	{
        [System.ComponentModel.Description("The Cancel button.")]
        private System.Windows.Forms.Button cancelButton;
        [System.ComponentModel.Description("Required designer variable.")]
        private System.ComponentModel.Container components = null;
        [System.ComponentModel.Description("The create duplicate radio button.")]
        private System.Windows.Forms.RadioButton createDuplicateRadioButton;
        [System.ComponentModel.Description("The warning label.")]
        private System.Windows.Forms.Label label;
        [System.ComponentModel.Description("The OK button.")]
        private System.Windows.Forms.Button okButton;
        [System.ComponentModel.Description("The reference existing radio button.")]
        private System.Windows.Forms.RadioButton referenceExistingRadioButton;

        [System.ComponentModel.Description("Constructor.")]
        public LibraryDuplicateOptionDialog()
		{
			InitializeComponent();
		}

        [System.ComponentModel.Description("The library duplicate option selected by the user.")]
        public LibraryDuplicateOption Option
        {
            // Maps the checked radio button to a LibraryDuplicateOption. Reference existing is
            // checked when the form is built, so the default answer is ReferenceExisting. With
            // neither button checked, a plain Exception is thrown.
            get
            {
                if (referenceExistingRadioButton.Checked)
                    return LibraryDuplicateOption.ReferenceExisting;
                if (createDuplicateRadioButton.Checked)
                    return LibraryDuplicateOption.CreateDuplicate;
                throw new Exception("Missing radio button selection");
            }
        }

        [System.ComponentModel.Description("Clean up any resources being used.")]
        protected override void Dispose( bool disposing )
		{
			// The finally block makes sure the base Form is still disposed if disposing the
			// components container throws.
			try
			{
				if( disposing )
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}

        private void InitializeComponent()
        {
            this.label = new System.Windows.Forms.Label();
            this.referenceExistingRadioButton = new System.Windows.Forms.RadioButton();
            this.createDuplicateRadioButton = new System.Windows.Forms.RadioButton();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // label
            this.label.Location = new System.Drawing.Point(8, 8);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(448, 16 * 2);
            this.label.TabIndex = 2;
            this.label.Text = "The library you are duplicating contains template references.  What action would " +
                "you like to take with the duplicate library?";
            // referenceExistingRadioButton
            this.referenceExistingRadioButton.Checked = true;
            this.referenceExistingRadioButton.Location = new System.Drawing.Point(24, 40);
            this.referenceExistingRadioButton.Name = "referenceExistingRadioButton";
            this.referenceExistingRadioButton.Size = new System.Drawing.Size(416, 16);
            this.referenceExistingRadioButton.TabIndex = 3;
            this.referenceExistingRadioButton.TabStop = true;
            this.referenceExistingRadioButton.Text = "&Reference existing templates";
            // createDuplicateRadioButton
            this.createDuplicateRadioButton.Location = new System.Drawing.Point(24, 60);
            this.createDuplicateRadioButton.Name = "createDuplicateRadioButton";
            this.createDuplicateRadioButton.Size = new System.Drawing.Size(416, 16);
            this.createDuplicateRadioButton.TabIndex = 4;
            this.createDuplicateRadioButton.Text = "Create &duplicate templates";
            // okButton
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(148, 92);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(80, 24);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "&OK";
            // cancelButton
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(236, 92);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(80, 24);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "&Cancel";
            // LibraryDuplicateOptionDialog
            this.AcceptButton = this.okButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(464, 124);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.referenceExistingRadioButton);
            this.Controls.Add(this.label);
            this.Controls.Add(this.createDuplicateRadioButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "LibraryDuplicateOptionDialog";
            this.Text = "Library Duplicate Options";
            this.ResumeLayout(false);
        }
    }
}
