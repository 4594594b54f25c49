/*
 * A fixed-size dialog with OK and Cancel buttons and a group box holding one "All" check box. The
 * public constructor builds the controls, then stores the preselected value that Value returns.
 */
using System.Windows.Forms;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Dialog class for editing the ShowElementAttributes type.
    /// </summary>
    public class ShowElementAttributesDialog : Form
    {
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.CheckBox checkBoxAll;
        private System.ComponentModel.Container components;
        private ShowElementAttributes editedValue;
        private System.Windows.Forms.GroupBox groupBox1;

        /// <summary>
        /// Skips InitializeComponent, so no controls exist; it only sets the value to None.
        /// </summary>
        private ShowElementAttributesDialog()
        {
            this.editedValue = ShowElementAttributes.None;
        }

        /// <summary>Constructs a dialog with a preselected value.</summary>
        /// <param name="editedValue">The value to preselect in the dialog.</param>
        public ShowElementAttributesDialog(ShowElementAttributes editedValue)
        {
            InitializeComponent();

            this.editedValue = editedValue;
        }

        /// <summary>
        /// Cleans up all retained resources by this dialog.
        /// </summary>
        /// <param name="disposing"><b>True</b> if disposing, <b>false</b> if finalizing.</param>
        protected override void Dispose(bool disposing) 
        {
            try 
            {
                // The container is released only on an explicit dispose, never during
                // finalization.
                if (disposing && components != null) 
                {
                    components.Dispose();
                    // Clearing the field means a repeated Dispose call skips the container.
                    components = null;
                }
            }
            finally 
            {
                // Runs even if releasing the container throws, so the form itself is always
                // disposed.
                base.Dispose(disposing);
            }
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// The buttons' DialogResult values close a ShowDialog call with OK or Cancel, and Enter
        /// and Escape trigger them through AcceptButton and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxAll = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Location = new System.Drawing.Point(312, 232);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOk.Location = new System.Drawing.Point(224, 232);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.TabIndex = 6;
            this.buttonOk.Text = "Ok";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxAll);
            this.groupBox1.Location = new System.Drawing.Point(14, 16);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(376, 200);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            // 
            // checkBoxAll
            // 
            this.checkBoxAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkBoxAll.Location = new System.Drawing.Point(16, 16);
            this.checkBoxAll.Name = "checkBoxAll";
            this.checkBoxAll.Size = new System.Drawing.Size(40, 24);
            this.checkBoxAll.TabIndex = 0;
            this.checkBoxAll.Text = "All";
            // 
            // ShowElementAttributesDialog
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(402, 266);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShowElementAttributesDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ShowElementAttributes Settings";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>Gets the edited value the user has decided upon.</summary>
        public ShowElementAttributes Value { get { return this.editedValue; } }
    }
}
