/*
 * Modal dialog that asks what to do with a pasted or dropped template that already exists in the
 * database: replace it, create a new one, or use the existing one. The constructor picks the label
 * wording from the action. When replacing is not allowed, it hides the Replace radio button and
 * shifts the remaining controls up. The OK and Cancel buttons set DialogResult, and callers then
 * read Option to learn which radio button was checked.
 */
namespace IxdaLio.DrariRix.Library
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Template Merge Option Dialog class.
	/// </summary>
	[Description("Template Merge Option Dialog class.")]
	public class TemplateMergeOptionDialog : System.Windows.Forms.Form
	{
		#region Constructor, destructor, and Load

		[Description("Constructor.")]
		public TemplateMergeOptionDialog(TemplateMergeAction action, bool allowReplace)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Any action other than Paste or Drop keeps the designer's default text, which uses
			// the dropped wording.
			switch (action)
			{
				case TemplateMergeAction.Paste:
					label.Text = "The template you have pasted exists in the database.  What action would you like to take?";
					break;

				case TemplateMergeAction.Drop:
					label.Text = "The template you have dropped exists in the database.  What action would you like to take?";
					break;
			}

			//
			// Remove the Replace option if not allowed.
			//
			if (!allowReplace)
			{
				replaceExistingRadioButton.Visible = false;
				// delta is the spacing between adjacent radio buttons. With the designer layout it
				// is 60 - 40 = 20 pixels, and every control below the hidden button moves up by
				// that amount.
				int delta = createNewRadioButton.Top - replaceExistingRadioButton.Top;

				// Each remaining button takes the slot of the one above it: useExisting moves from
				// 80 to 60 and createNew from 60 to 40. This line must come first, because the
				// next line overwrites createNew's location.
				useExistingRadioButton.Location = createNewRadioButton.Location;
				createNewRadioButton.Location = replaceExistingRadioButton.Location;
				// Replace is checked by default in the designer. The check moves to Create new so
				// the hidden button cannot stay selected, and Option then never returns
				// ReplaceExisting.
				replaceExistingRadioButton.Checked = false;
				createNewRadioButton.Checked = true;

				// The buttons move from 112 to 92 and the form shrinks by the same 20 pixels, so
				// no empty band is left at the bottom.
				okButton.Location = new Point(okButton.Left, okButton.Top - delta);
				cancelButton.Location = new Point(cancelButton.Left, cancelButton.Top - delta);

				this.Size = new Size(this.Width, this.Height - delta);
			}
		}

		#endregion

		#region Disposal

		/// <summary>
		/// Releases the designer container only on explicit disposal. base.Dispose runs in finally
		/// so the form's own resources are released even if that step throws.
		/// </summary>
		[Description("Clean up any resources being used.")]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
						components = null;
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label = new System.Windows.Forms.Label();
			this.replaceExistingRadioButton = new System.Windows.Forms.RadioButton();
			this.createNewRadioButton = new System.Windows.Forms.RadioButton();
			this.useExistingRadioButton = new System.Windows.Forms.RadioButton();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.Location = new System.Drawing.Point(8, 8);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(448, 32);
			this.label.TabIndex = 2;
			this.label.Text = "The template you have dropped exists in the database.  What action would you like" +
			" to take?";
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
			this.okButton.Location = new System.Drawing.Point(148, 112);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 24);
			this.okButton.TabIndex = 0;
			this.okButton.Text = "&OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(236, 112);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 24);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = "&Cancel";
			// 
			// TemplateMergeOptionDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(464, 144);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.replaceExistingRadioButton);
			this.Controls.Add(this.label);
			this.Controls.Add(this.createNewRadioButton);
			this.Controls.Add(this.useExistingRadioButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TemplateMergeOptionDialog";
			this.Text = "Template Merge Options";
			this.ResumeLayout(false);

		}

		#endregion

		#region Public properties

		/// <summary>
		/// Checks Replace, then Create new, then Use existing, and returns the first one that is
		/// checked. It throws a plain Exception only if none of them is checked.
		/// </summary>
		[Description("The template merge option selected by the user.")]
		public TemplateMergeOption Option
		{
			get
			{
				if (replaceExistingRadioButton.Checked)
					return TemplateMergeOption.ReplaceExisting;
				else if (createNewRadioButton.Checked)
					return TemplateMergeOption.CreateNew;
				else if (useExistingRadioButton.Checked)
					return TemplateMergeOption.UseExisting;
				else 
					throw new Exception("Missing radio button selection");
			}
		}

		#endregion

		#region Private members

		[Description("Required designer variable.")]
		private System.ComponentModel.Container components;

		[Description("The Cancel button.")]
		private System.Windows.Forms.Button cancelButton;
		[Description("The create new radio button.")]
		private System.Windows.Forms.RadioButton createNewRadioButton;
		[Description("The warning label.")]
		private System.Windows.Forms.Label label;
		[Description("The OK button.")]
		private System.Windows.Forms.Button okButton;
		[Description("The replace existing radio button.")]
		private System.Windows.Forms.RadioButton replaceExistingRadioButton;
		[Description("The use existing radio button.")]
		private System.Windows.Forms.RadioButton useExistingRadioButton;

		#endregion
	}
}
