/*
 * Shows a modal dialog that lists a library's templates as check boxes, so the user can choose
 * which ones to export. The constructor stores the database and the library. On load, each
 * template ID in the library is looked up in the database and added as a checked item. The check
 * handler and the two selection buttons update OK, Select All and Select None from the checked
 * count, and the caller reads SelectedTemplates after the dialog closes.
 */
using System;
using System.Media;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Library Export Template Selector class.
	/// </summary>
	[Description("Library Export Template Selector class.")]
	public class LibraryExportTemplateSelector : Form
	{
		#region Generated code

		[Description("The template list label.")]
		private System.Windows.Forms.Label templateListLabel;
		[Description("The cancel button.")]
		private System.Windows.Forms.Button cancelButton;
		[Description("The ok button.")]
		private System.Windows.Forms.Button okButton;
		[Description("Required designer variable.")]
		private Container components = null;
		[Description("The item column header for the list view.")]
		private System.Windows.Forms.ColumnHeader itemColumnHeader;
		[Description("The list view for the templates.")]
		private System.Windows.Forms.ListView templateList;
        private System.Windows.Forms.Button bSelectAll;
        private System.Windows.Forms.Button bSelectNone;

        [Description("The library for the library export.")]
        private Library library;
        [Description("The system library database.")]
        private LibraryDatabase libraryDatabase;

		[Description("Required method for Designer support")]
		private void InitializeComponent()
		{
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.templateListLabel = new System.Windows.Forms.Label();
            this.templateList = new System.Windows.Forms.ListView();
            this.itemColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.bSelectAll = new System.Windows.Forms.Button();
            this.bSelectNone = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.okButton.Location = new System.Drawing.Point(392, 8);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(96, 24);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "&OK";
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cancelButton.Location = new System.Drawing.Point(392, 40);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(96, 24);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "&Cancel";
            // 
            // templateListLabel
            // 
            this.templateListLabel.Location = new System.Drawing.Point(8, 8);
            this.templateListLabel.Name = "templateListLabel";
            this.templateListLabel.Size = new System.Drawing.Size(360, 16);
            this.templateListLabel.TabIndex = 0;
            this.templateListLabel.Text = "Choose the &templates to export...";
            // 
            // templateList
            // 
            this.templateList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.templateList.CheckBoxes = true;
            this.templateList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.itemColumnHeader});
            this.templateList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.templateList.Location = new System.Drawing.Point(8, 24);
            this.templateList.Name = "templateList";
            this.templateList.Size = new System.Drawing.Size(376, 256);
            this.templateList.TabIndex = 1;
            this.templateList.View = System.Windows.Forms.View.Details;
            this.templateList.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.templateList_ItemChecked);
            // 
            // itemColumnHeader
            // 
            this.itemColumnHeader.Text = "Items";
            this.itemColumnHeader.Width = 356;
            // 
            // bSelectAll
            // 
            this.bSelectAll.Location = new System.Drawing.Point(392, 176);
            this.bSelectAll.Name = "bSelectAll";
            this.bSelectAll.Size = new System.Drawing.Size(96, 24);
            this.bSelectAll.TabIndex = 4;
            this.bSelectAll.Text = "Select All";
            this.bSelectAll.Click += new System.EventHandler(this.bSelectAll_Click);
            // 
            // bSelectNone
            // 
            this.bSelectNone.Location = new System.Drawing.Point(392, 208);
            this.bSelectNone.Name = "bSelectNone";
            this.bSelectNone.Size = new System.Drawing.Size(96, 24);
            this.bSelectNone.TabIndex = 5;
            this.bSelectNone.Text = "Select None";
            this.bSelectNone.Click += new System.EventHandler(this.bSelectNone_Click);
            // 
            // LibraryExportTemplateSelector
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(496, 292);
            this.ControlBox = false;
            this.Controls.Add(this.bSelectNone);
            this.Controls.Add(this.bSelectAll);
            this.Controls.Add(this.templateList);
            this.Controls.Add(this.templateListLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(504, 300);
            this.Name = "LibraryExportTemplateSelector";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export Template Selection";
            this.ResumeLayout(false);

        }

        #endregion
        
		/// <summary>
		/// Only stores the two references; the list is filled in OnLoad, so it is empty until the
		/// form is shown.
		/// </summary>
		[Description("Constructor.")]
		public LibraryExportTemplateSelector(LibraryDatabase libraryDatabase, Library library)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            this.libraryDatabase = libraryDatabase;
            this.library = library;
		}

		#region Selection Result Properties

		/// <summary>
		/// Builds a new collection on each read from the items checked at that moment, adding each
		/// item's Descriptor in list order; with nothing checked the collection is empty.
		/// </summary>
		[Description("The StringCollection of selected template names.")]
		public LibraryObjectCollection SelectedTemplates
		{
			get
			{
				LibraryObjectCollection ret = new LibraryObjectCollection();

				foreach (ExportTemplateItem item in this.templateList.CheckedItems)
				{
					ret.Add(item.Descriptor);
				}

				return ret;
			}
		}

		#endregion
	
		#region Clean up

		[Description("Clean up any resources being used.")]
		protected override void Dispose( bool disposing)
		{	
			try
			{
				if( disposing )
				{
					if (components != null)
					{
						components.Dispose();
						components = null;
					}
				};
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion

        #region Event Handlers

	    [Description("Handle the Load event for the form.")]
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

            // Every template starts checked, so by default the whole library is selected for
            // export.
            foreach (Guid item in library.Templates)
            {
                ExportTemplateItem exportTemplateItem = new ExportTemplateItem(libraryDatabase.TemplateObjects[item]);
                exportTemplateItem.Checked = true;

                this.templateList.Items.Add(exportTemplateItem);
            }

            //turn ok button on
            okButton.Enabled = this.templateList.CheckedItems.Count > 0;

            // Once loading has checked everything, Select None is enabled and Select All is
            // disabled; for an empty library all three start disabled, since 0 > 0 and 0 < 0 are
            // both false.
            bSelectNone.Enabled = this.templateList.CheckedItems.Count > 0;
            bSelectAll.Enabled = this.templateList.CheckedItems.Count < library.Templates.Count;
        }

        /// <summary>
        /// Checks every item, then sets the button states directly for the all-checked case.
        /// </summary>
        private void bSelectAll_Click(object sender, EventArgs e)
        {
            foreach (ExportTemplateItem item in this.templateList.Items)
            {
                item.Checked = true;
            }

            this.bSelectAll.Enabled = false;
            this.bSelectNone.Enabled = true;
            this.okButton.Enabled = true;
        }

        /// <summary>
        /// Unchecks every item, then sets the button states for the none-checked case, which leaves
        /// OK disabled.
        /// </summary>
        private void bSelectNone_Click(object sender, EventArgs e)
        {
            foreach (ExportTemplateItem item in this.templateList.Items)
            {
                item.Checked = false;
            }

            this.bSelectAll.Enabled = true;
            this.bSelectNone.Enabled = false;
            this.okButton.Enabled = false;
        }

        /// <summary>
        /// Recomputes the three button states from the checked count on every change; e.g. with 5
        /// templates and 3 checked, OK, Select None and Select All are all enabled, since 3 &gt; 0
        /// and 3 &lt; 5.
        /// </summary>
        [Description("Handle the ItemCheck event for the template list.")]
		private void templateList_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
            //turn ok button on
            okButton.Enabled = this.templateList.CheckedItems.Count > 0;

            bSelectNone.Enabled = this.templateList.CheckedItems.Count > 0;
            bSelectAll.Enabled = this.templateList.CheckedItems.Count < library.Templates.Count;
        }

		#endregion
	}
}
