/*
 * A modal dialog is shown when an incoming library's id is new but its name matches a library in
 * the database. It offers to replace that library, give the incoming one a new name or merge into
 * the existing one. The constructor sets the prompt for a paste, drop or import, and after the
 * dialog closes Option maps the checked radio button to a LibraryNameMergeOption.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IxdaLio.DrariRix.Library;

[Description("Library Name Merge Option Dialog class.")]
public class LibraryNameMergeOptionDialog : Form
{
    [Description("The Cancel button.")]
    private Button cancelButton;

    [Description("Required designer variable.")]
    private Container components;

    [Description("The create new radio button.")]
    private RadioButton createNewNameRadioButton;

    [Description("The warning label.")]
    private Label label;

    [Description("The OK button.")]
    private Button okButton;

    [Description("The replace existing radio button.")]
    private RadioButton replaceExistingRadioButton;

    [Description("The use existing radio button.")]
    private RadioButton useExistingRadioButton;

    /// <summary>
    /// Unlike the id-clash dialog, all three choices are always shown and replace stays checked by
    /// default.
    /// </summary>
    [Description("Constructor.")]
    public LibraryNameMergeOptionDialog(LibraryMergeAction action)
    {
        InitializeComponent();

        // Any other action value keeps the designer's wording about a dropped library.
        switch (action)
        {
            case LibraryMergeAction.Paste:
                label.Text
                    = "The library you pasted has a name that exists in the database.  What action would you like to take?";

                break;

            case LibraryMergeAction.Drop:
                label.Text
                    = "The library you dropped has a name that exists in the database.  What action would you like to take?";

                break;

            case LibraryMergeAction.Import:
                label.Text
                    = "The library you imported has a name that exists in the database.  What action would you like to take?";

                break;
        }
    }

    /// <summary>
    /// Tested in the order replace, new name, use existing; an exception is thrown if none is
    /// checked.
    /// </summary>
    [Description("The library name merge option selected by the user.")]
    public LibraryNameMergeOption Option
    {
        get
        {
            if (replaceExistingRadioButton.Checked) return LibraryNameMergeOption.ReplaceExisting;

            if (createNewNameRadioButton.Checked) return LibraryNameMergeOption.CreateNewName;

            if (useExistingRadioButton.Checked) return LibraryNameMergeOption.UseExisting;

            throw new Exception("Missing radio button selection");
        }
    }

    /// <summary>
    /// Disposes the components container only when disposing, with the base call kept in finally so
    /// it runs even if that fails.
    /// </summary>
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

    // Required method for Designer support - do not modify
    // the contents of this method with the code editor
    private void InitializeComponent()
    {
        label = new Label();
        replaceExistingRadioButton = new RadioButton();
        createNewNameRadioButton = new RadioButton();
        useExistingRadioButton = new RadioButton();
        okButton = new Button();
        cancelButton = new Button();
        SuspendLayout();

        label.Location = new Point(8, 8);
        label.Name = "label";
        label.Size = new Size(448, 32);
        label.TabIndex = 2;
        label.Text
            = "The library you dropped has a name that exists in the database.  What action would you like to take?";

        replaceExistingRadioButton.Checked = true;
        replaceExistingRadioButton.Location = new Point(24, 40);
        replaceExistingRadioButton.Name = "replaceExistingRadioButton";
        replaceExistingRadioButton.Size = new Size(416, 16);
        replaceExistingRadioButton.TabIndex = 3;
        replaceExistingRadioButton.TabStop = true;
        replaceExistingRadioButton.Text = "&Replace the exiting library (existing library will be lost)";

        createNewNameRadioButton.Location = new Point(24, 60);
        createNewNameRadioButton.Name = "createNewNameRadioButton";
        createNewNameRadioButton.Size = new Size(416, 16);
        createNewNameRadioButton.TabIndex = 4;
        createNewNameRadioButton.Text = "Create a &new library name (existing library will not be affected)";

        useExistingRadioButton.Location = new Point(24, 80);
        useExistingRadioButton.Name = "useExistingRadioButton";
        useExistingRadioButton.Size = new Size(416, 16);
        useExistingRadioButton.TabIndex = 5;
        useExistingRadioButton.Text
            = "&Use the existing library (existing library will be merged with dropped library)";

        okButton.DialogResult = DialogResult.OK;
        okButton.Location = new Point(148, 112);
        okButton.Name = "okButton";
        okButton.Size = new Size(80, 24);
        okButton.TabIndex = 0;
        okButton.Text = "&OK";

        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(236, 112);
        cancelButton.Name = "cancelButton";
        cancelButton.Size = new Size(80, 24);
        cancelButton.TabIndex = 1;
        cancelButton.Text = "&Cancel";

        AcceptButton = okButton;
        AutoScaleBaseSize = new Size(5, 13);
        CancelButton = cancelButton;
        ClientSize = new Size(464, 142);
        Controls.Add(okButton);
        Controls.Add(replaceExistingRadioButton);
        Controls.Add(label);
        Controls.Add(createNewNameRadioButton);
        Controls.Add(useExistingRadioButton);
        Controls.Add(cancelButton);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Name = "LibraryNameMergeOptionDialog";
        Text = "Library Name Merge Options";
        ResumeLayout(false);
    }
}
