/*
 * A small fixed dialog lets the user type a library's friendly name, optionally pre-filled, which
 * is read back through FriendlyName after the dialog closes.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace IxdaLio.DrariRix.Library;

[Description("Library Name Editor class.")]
public class LibraryNameEditor : Form
{
    [Description("The cancel button for the editor.")]
    private Button cancelButton;

    [Description("Required designer variable.")]
    private Container components;

    [Description("The name edit label for the editor.")]
    private Label friendlyNameLabel;

    [Description("The name text box for the editor.")]
    private TextBox friendlyNameTextBox;

    [Description("The ok button for the editor.")]
    private Button okButton;

    /// <summary>
    /// Without a name, the text box keeps the designer's default text, Library.
    /// </summary>
    [Description("Constructor.")]
    public LibraryNameEditor()
    {
        InitializeComponent();
    }

    [Description("Constructor.")]
    public LibraryNameEditor(string name)
    {
        InitializeComponent();

        friendlyNameTextBox.Text = name;
    }

    /// <summary>
    /// Reads the text box directly, so it returns the current text whichever button closed the
    /// dialog.
    /// </summary>
    [Description("The name from the editor.")]
    public string FriendlyName => friendlyNameTextBox.Text;

    [Description("Clean up any resources being used.")]
    protected override void Dispose(bool disposing)
    {
        try
        {
            if (disposing)
            {
                if (components != null) components.Dispose();

                components = null;
            }
        }
        finally
        {
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// OK and Cancel close the form with their DialogResult; the form is centred on screen and
    /// cannot be resized, maximized or minimized.
    /// </summary>
    [Description("Required method for Designer support")]
    private void InitializeComponent()
    {
        okButton = new Button();
        cancelButton = new Button();
        friendlyNameLabel = new Label();
        friendlyNameTextBox = new TextBox();
        SuspendLayout();

        okButton.DialogResult = DialogResult.OK;
        okButton.FlatStyle = FlatStyle.System;
        okButton.Location = new System.Drawing.Point(376, 8);
        okButton.Name = "okButton";
        okButton.TabIndex = 2;
        okButton.Text = "&OK";

        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.FlatStyle = FlatStyle.System;
        cancelButton.Location = new System.Drawing.Point(376, 40);
        cancelButton.Name = "cancelButton";
        cancelButton.TabIndex = 3;
        cancelButton.Text = "&Cancel";

        friendlyNameLabel.Location = new System.Drawing.Point(8, 8);
        friendlyNameLabel.Name = "friendlyNameLabel";
        friendlyNameLabel.Size = new System.Drawing.Size(96, 20);
        friendlyNameLabel.TabIndex = 0;
        friendlyNameLabel.Text = "&Friendly Name:";
        friendlyNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

        friendlyNameTextBox.Location = new System.Drawing.Point(112, 8);
        friendlyNameTextBox.Name = "friendlyNameTextBox";
        friendlyNameTextBox.Size = new System.Drawing.Size(256, 20);
        friendlyNameTextBox.TabIndex = 1;
        friendlyNameTextBox.Text = "Library";

        AcceptButton = okButton;
        AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        CancelButton = cancelButton;
        ClientSize = new System.Drawing.Size(456, 72);
        Controls.Add(friendlyNameTextBox);
        Controls.Add(friendlyNameLabel);
        Controls.Add(okButton);
        Controls.Add(cancelButton);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "LibraryNameEditor";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Enter Library Name";
        ResumeLayout(false);
    }
}
