/*
 * A modal dialog asks what to do when a pasted, dropped or imported library has the same object id
 * as one in the database, offering to replace it, create a new one or use the existing one. The
 * constructor sets the prompt for the action and, when replacing is not allowed, hides that choice
 * and closes the gap. After the dialog closes, Option reports which radio button is checked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IxdaLio.DrariRix.Library;

[Description("Library Merge Option Dialog class.")]
public class LibraryMergeOptionDialog : Form
{
    [Description("The Cancel button.")]
    private Button cancelButton;

    [Description("Required designer variable.")]
    private Container components;

    [Description("The create new radio button.")]
    private RadioButton createNewRadioButton;

    [Description("The warning label.")]
    private Label label;

    [Description("The OK button.")]
    private Button okButton;

    [Description("The replace existing radio button.")]
    private RadioButton replaceExistingRadioButton;

    [Description("The use existing radio button.")]
    private RadioButton useExistingRadioButton;

    /// <summary>
    /// The prompt depends on action; any other action value keeps the designer's wording about a
    /// dropped library.
    /// </summary>
    [Description("Constructor.")]
    public LibraryMergeOptionDialog(LibraryMergeAction action, bool allowReplace)
    {
        InitializeComponent();

        switch (action)
        {
            case LibraryMergeAction.Paste:
                label.Text
                    = "The library you have pasted exists in the database.  What action would you like to take?";
                break;

            case LibraryMergeAction.Drop:
                label.Text
                    = "The library you have dropped exists in the database.  What action would you like to take?";
                break;

            case LibraryMergeAction.Import:
                label.Text
                    = "The library you have imported exists in the database.  What action would you like to take?";
                break;
        }

        // Replace is checked by default, so hiding it moves the check to create new. The two
        // remaining options move up one row, and the buttons and form rise by the row spacing: 60
        // - 40 = 20, so the buttons go from y 112 to 92 and the form loses 20 pixels.
        if (!allowReplace)
        {
            replaceExistingRadioButton.Visible = false;

            var shift = createNewRadioButton.Top - replaceExistingRadioButton.Top;

            useExistingRadioButton.Location = createNewRadioButton.Location;
            createNewRadioButton.Location = replaceExistingRadioButton.Location;

            replaceExistingRadioButton.Checked = false;
            createNewRadioButton.Checked = true;

            okButton.Location = new Point(okButton.Left, okButton.Top - shift);
            cancelButton.Location = new Point(cancelButton.Left, cancelButton.Top - shift);

            Size = new Size(Width, Height - shift);
        }
    }

    [Description("The library merge option selected by the user.")]
    public LibraryMergeOption Option
    {
        get
        {
            // Tested in the order replace, create new, use existing; an exception is thrown if
            // none is checked.
            if (replaceExistingRadioButton.Checked) return LibraryMergeOption.ReplaceExisting;

            if (createNewRadioButton.Checked) return LibraryMergeOption.CreateNew;

            if (useExistingRadioButton.Checked) return LibraryMergeOption.UseExisting;

            throw new Exception("Missing radio button selection");
        }
    }

    /// <summary>
    /// Disposes the components container only when disposing, and always calls the base in finally.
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

    /// <summary>
    /// Three radio buttons sit 20 pixels apart from y 40, with replace checked. OK and Cancel serve
    /// as the accept and cancel buttons and close the form with their DialogResult.
    /// </summary>
    private void InitializeComponent()
    {
        label = new Label();
        replaceExistingRadioButton = new RadioButton();
        createNewRadioButton = new RadioButton();
        useExistingRadioButton = new RadioButton();
        okButton = new Button();
        cancelButton = new Button();
        SuspendLayout();

        label.Location = new Point(8, 8);
        label.Name = "label";
        label.Size = new Size(448, 32);
        label.TabIndex = 2;
        label.Text
            = "The library you have dropped exists in the database.  What action would you like to take?";

        replaceExistingRadioButton.Checked = true;
        replaceExistingRadioButton.Location = new Point(24, 40);
        replaceExistingRadioButton.Name = "replaceExistingRadioButton";
        replaceExistingRadioButton.Size = new Size(416, 16);
        replaceExistingRadioButton.TabIndex = 3;
        replaceExistingRadioButton.TabStop = true;
        replaceExistingRadioButton.Text = "&Replace the exiting library (existing library will be lost)";

        createNewRadioButton.Location = new Point(24, 60);
        createNewRadioButton.Name = "createNewRadioButton";
        createNewRadioButton.Size = new Size(416, 16);
        createNewRadioButton.TabIndex = 4;
        createNewRadioButton.Text = "Create a &new library (existing library will not be affected)";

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
        Controls.Add(createNewRadioButton);
        Controls.Add(useExistingRadioButton);
        Controls.Add(cancelButton);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Name = "LibraryMergeOptionDialog";
        Text = "Library Merge Options";
        ResumeLayout(false);
    }
}
