/*
 * Modal form that lists, as check boxes, the assemblies a library export depends on, so the user
 * can choose which ones to pack. It takes assembly paths as strings and loads each one when the
 * form loads to build its entry. It hands back the checked entries as AssemblyName objects through
 * SelectedAssemblyNames. OK is enabled only while at least one item is checked.
 */
namespace IxdaLio.DrariRix.Library
{
	using System;
    using System.Collections;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;

	using IxdaLio.Utility;

	[System.ComponentModel.Description("Library Export Assembly Selector class.")]
    public class LibraryExportAssemblySelector : System.Windows.Forms.Form
	{
        [System.ComponentModel.Description("The assembly list view.")]
        private System.Windows.Forms.ListView assemblyList;
        [System.ComponentModel.Description("The assembly list label.")]
        private System.Windows.Forms.Label assemblyListLabel;
        /// <summary>
        /// Assembly paths supplied by the caller. They are read only in OnLoad and are not kept in
        /// step with the list afterwards.
        /// </summary>
        [System.ComponentModel.Description("The array of assembly names.")]
        private ArrayList assemblyNames;
        [System.ComponentModel.Description("The cancel button.")]
        private System.Windows.Forms.Button cancelButton;
        [System.ComponentModel.Description("Required designer variable.")]
        private System.ComponentModel.Container components = null;
        [System.ComponentModel.Description("The item column header for the assembly list.")]
        private System.Windows.Forms.ColumnHeader itemColumnHeader;
        [System.ComponentModel.Description("The ok button.")]
        private System.Windows.Forms.Button okButton;

        [System.ComponentModel.Description("Constructor.")]
        public LibraryExportAssemblySelector(ArrayList assemblyNames)
		{
			InitializeComponent();
            this.assemblyNames = assemblyNames;
		}

        [System.ComponentModel.Description("Handle the ItemChecked event for the assembly list.")]
        void assemblyList_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
        {
            // Disables OK whenever every item is unchecked, so the dialog cannot be accepted
            // through OK with an empty selection.
            okButton.Enabled = assemblyList.CheckedItems.Count > 0;
        }

        [System.ComponentModel.Description("Handle the Load event for the form.")]
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad (e);

            foreach (string assemblyName in assemblyNames)
            {
                // Each path is loaded through AssemblyLoader using AssemblyName.CodeBase, so the
                // item can be built from the loaded assembly's AssemblyName. Items start checked,
                // so by default every dependency is exported.
                Assembly assembly = AssemblyLoader.Load(new AssemblyName { CodeBase = assemblyName });
                ExportAssemblyItem item = new ExportAssemblyItem(assembly.GetName());
                item.Checked = true;
                assemblyList.Items.Add(item);
            }
            okButton.Enabled = assemblyList.CheckedItems.Count > 0;
        }

        [System.ComponentModel.Description("The ArrayList of selected assembly name objects.")]
        public ArrayList SelectedAssemblyNames
        {
            get
            {
                // Builds a new list from the currently checked items on each read. Before the form
                // has loaded, the list is empty.
                ArrayList names = new ArrayList();
                foreach (object item in assemblyList.CheckedItems)
                    names.Add(((ExportAssemblyItem)item).AssemblyName);

                return names;
            }
        }

        [System.ComponentModel.Description("Clean up any resources being used.")]
        protected override void Dispose( bool disposing )
		{
			try
			{
				if (disposing)
				{
					if (components != null) 
					{
						components.Dispose();
                        // Clearing the field makes a second Dispose call skip the container.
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
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.assemblyListLabel = new System.Windows.Forms.Label();
            this.assemblyList = new System.Windows.Forms.ListView();
            this.itemColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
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
            //assemblyListLabel
            this.assemblyListLabel.Location = new System.Drawing.Point(8, 8);
            this.assemblyListLabel.Name = "assemblyListLabel";
            this.assemblyListLabel.Size = new System.Drawing.Size(360, 16);
            this.assemblyListLabel.TabIndex = 0;
            this.assemblyListLabel.Text = "Choose the type &assemblies to export...";
            //assemblyList
            this.assemblyList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.assemblyList.CheckBoxes = true;
            this.assemblyList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.itemColumnHeader});
            this.assemblyList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.assemblyList.Location = new System.Drawing.Point(8, 24);
            this.assemblyList.Name = "assemblyList";
            this.assemblyList.Size = new System.Drawing.Size(376, 256);
            this.assemblyList.TabIndex = 1;
            this.assemblyList.View = System.Windows.Forms.View.Details;
            this.assemblyList.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.assemblyList_ItemChecked);
            //itemColumnHeader
            this.itemColumnHeader.Text = "Items";
            this.itemColumnHeader.Width = 356;
            //LibraryExportAssemblySelector
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(496, 292);
            this.ControlBox = false;
            this.Controls.Add(this.assemblyList);
            this.Controls.Add(this.assemblyListLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(504, 300);
            this.Name = "LibraryExportAssemblySelector";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export Assembly Selection";
            this.ResumeLayout(false);
        }
    }
}
