/*
 * Modal form listing every library in a LibraryDatabase so one can be picked for export. Items are
 * added when the form loads, each wrapping a LibraryObjectDescriptor, and SelectedLibrary returns
 * the descriptor of the chosen item. OK is enabled only while an item is selected. Because the
 * control box is hidden, the dialog closes through the buttons' DialogResult values.
 */
namespace IxdaLio.DrariRix.Library
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using IxdaLio.Utility;

	[System.ComponentModel.Description("Library Export Library Selector class.")]
    public class LibraryExportLibrarySelector : System.Windows.Forms.Form
	{
        [System.ComponentModel.Description("The cancel button.")]
        private System.Windows.Forms.Button cancelButton;
        [System.ComponentModel.Description("Required designer variable.")]
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Source of the listed libraries, read once in OnLoad.
        /// </summary>
        [System.ComponentModel.Description("The library database for the system.")]
        private LibraryDatabase libraryDatabase;
        [System.ComponentModel.Description("The library list.")]
        private System.Windows.Forms.ListBox libraryList;
        [System.ComponentModel.Description("The library list label.")]
        private System.Windows.Forms.Label libraryListLabel;
        [System.ComponentModel.Description("The ok button.")]
        private System.Windows.Forms.Button okButton;

        [System.ComponentModel.Description("Constructor.")]
        public LibraryExportLibrarySelector(LibraryDatabase libraryDatabase)
		{
			InitializeComponent();
            this.libraryDatabase = libraryDatabase;
		}

        [System.ComponentModel.Description("Handle the SelectedIndexChanged event for the library list.")]
        private void libraryList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Re-evaluated on every selection change, so OK follows the current selection.
            okButton.Enabled = libraryList.SelectedItem != null;
        }

        [System.ComponentModel.Description("Handle the Load event for the form.")]
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad (e);

            foreach (LibraryObjectDescriptor descriptor in libraryDatabase.LibraryObjects)
            {
                libraryList.Items.Add(new ExportLibraryItem(descriptor));
            }

            // Nothing is selected right after loading, so OK starts disabled until the user picks
            // a library.
            okButton.Enabled = libraryList.SelectedItem != null;
        }

        [System.ComponentModel.Description("The selected library object.")]
        public LibraryObjectDescriptor SelectedLibrary
        {
            get
            {
                // Reading this is valid only while an item is selected. With no selection,
                // SelectedItem is null and reading Descriptor throws a NullReferenceException.
                return ((ExportLibraryItem)libraryList.SelectedItem).Descriptor;
            }
        }

        [System.ComponentModel.Description("Clean up any resources being used.")]
        protected override void Dispose( bool disposing )
		{
			// The container is set to null after disposal, so a second Dispose call skips it.
			try
			{
				if( disposing )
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
				base.Dispose( disposing );
			}
		}

		[System.ComponentModel.Description("Required method for Designer support")]
		private void InitializeComponent()
		{
            this.libraryList = new System.Windows.Forms.ListBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.libraryListLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //libraryList
            this.libraryList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.libraryList.IntegralHeight = false;
            this.libraryList.Location = new System.Drawing.Point(8, 24);
            this.libraryList.Name = "libraryList";
            this.libraryList.Size = new System.Drawing.Size(376, 250);
            this.libraryList.TabIndex = 1;
            this.libraryList.SelectedIndexChanged += new System.EventHandler(this.libraryList_SelectedIndexChanged);
            //okButton
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.okButton.Location = new System.Drawing.Point(392, 8);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(96, 24);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "&OK";
            //cancelButton
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cancelButton.Location = new System.Drawing.Point(392, 40);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(96, 24);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "&Cancel";
            //libraryListLabel
            this.libraryListLabel.Location = new System.Drawing.Point(8, 8);
            this.libraryListLabel.Name = "libraryListLabel";
            this.libraryListLabel.Size = new System.Drawing.Size(360, 16);
            this.libraryListLabel.TabIndex = 0;
            this.libraryListLabel.Text = "Choose the library to export...";
            //LibraryExportLibrarySelector
            this.AcceptButton = this.okButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(496, 292);
            this.ControlBox = false;
            this.Controls.Add(this.libraryListLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.libraryList);
            this.Controls.Add(this.cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(504, 300);
            this.Name = "LibraryExportLibrarySelector";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export Library Selection";
            this.ResumeLayout(false);
        }
    }
}
