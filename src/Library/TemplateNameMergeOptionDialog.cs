/*
 * Dialog shown when a pasted or dropped template has a name already in the database. It offers to
 * replace the existing template, give the incoming one a new name, or use the existing one. The
 * constructor only chooses the label wording from the action, so all three choices always stay
 * visible. Callers check the DialogResult set by OK or Cancel and then read Option.
 */
namespace IxdaLio.DrariRix.Library
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Template Name Merge Option Dialog class.
	/// </summary>
	[Description("Template Name Merge Option Dialog class.")]
	public class TemplateNameMergeOptionDialog : System.Windows.Forms.Form
	{
		#region Constructor, destructor, and Load

		[Description("Constructor.")]
		public TemplateNameMergeOptionDialog(TemplateMergeAction action)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Actions other than Paste and Drop keep the designer text, which uses the dropped
			// wording.
			switch (action)
			{
				case TemplateMergeAction.Paste:
					label.Text = "The template you pasted has a name that exists in the database.  What action would you like to take?";
					break;

				case TemplateMergeAction.Drop:
					label.Text = "The template you dropped has a name that exists in the database.  What action would you like to take?";
					break;
			}
		}

		#endregion

		#region Disposal

		/// <summary>
		/// Disposes the designer container when disposing explicitly, and calls base.Dispose in
		/// finally so the form is released even if that step throws.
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
		[Description("Required method for Designer support.")]
		private void InitializeComponent()
		{
			this.label = new System.Windows.Forms.Label();
			this.replaceExistingRadioButton = new System.Windows.Forms.RadioButton();
			this.createNewNameRadioButton = new System.Windows.Forms.RadioButton();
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
			this.label.Text = "The template you dropped has a name that exists in the database.  What action woul" +
			  "d you like to take?";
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
			// createNewNameRadioButton
			// 
			this.createNewNameRadioButton.Location = new System.Drawing.Point(24, 60);
			this.createNewNameRadioButton.Name = "createNewNameRadioButton";
			this.createNewNameRadioButton.Size = new System.Drawing.Size(416, 16);
			this.createNewNameRadioButton.TabIndex = 4;
			this.createNewNameRadioButton.Text = "Create a &new template name (existing template will not be affected)";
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
			// TemplateNameMergeOptionDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(464, 144);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.replaceExistingRadioButton);
			this.Controls.Add(this.label);
			this.Controls.Add(this.createNewNameRadioButton);
			this.Controls.Add(this.useExistingRadioButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "TemplateNameMergeOptionDialog";
			this.Text = "Template Name Merge Options";
			this.ResumeLayout(false);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Replace starts checked in the designer, so this returns ReplaceExisting unless the user
		/// picks another option. The final throw happens only if no button is checked.
		/// </summary>
		[Description("The template name merge option selected by the user.")]
		public TemplateNameMergeOption Option
		{
			get
			{
				if (replaceExistingRadioButton.Checked)
					return TemplateNameMergeOption.ReplaceExisting;
				else if (createNewNameRadioButton.Checked)
					return TemplateNameMergeOption.CreateNewName;
				else if (useExistingRadioButton.Checked)
					return TemplateNameMergeOption.UseExisting;
				else 
					throw new Exception("Missing radio button selection");
			}
		}

		#endregion

		#region Private Members

		[Description("The Cancel button.")]
		private System.Windows.Forms.Button cancelButton;
		[Description("Required designer variable.")]
		private System.ComponentModel.Container components;
		/// <summary>
		/// Maps to TemplateNameMergeOption.CreateNewName in Option.
		/// </summary>
		[Description("The create new name radio button.")]
		private System.Windows.Forms.RadioButton createNewNameRadioButton;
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
