/*
 * Shows text for editing in a resizable modal dialog with OK and Cancel. The constructor turns
 * every line break into CRLF, so that lone LF breaks also show as separate lines. Callers read
 * EditedText after the dialog returns.
 */
namespace IxdaLio.DrariRix.Design
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// The modal dialog of the <see cref="MultilineTextEditor"/>: a multiline text box with OK and Cancel.
	/// </summary>
	[Description("Multiline Text Editor Form class.")]
	public class MultilineTextEditorForm : Form
	{
		[Description("The text box holding the edited text.")]
		private TextBox textBox;
		[Description("The OK button.")]
		private Button okButton;
		[Description("The Cancel button.")]
		private Button cancelButton;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="text">The text to edit.</param>
		public MultilineTextEditorForm(string text)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// Line breaks of any kind are shown as proper lines.
			this.textBox.Text = text == null ? string.Empty : text.Replace("\r\n", "\n").Replace("\n", "\r\n");
			// Puts the caret after the last character instead of selecting the text; for "a\r\nbc"
			// that is 5.
			this.textBox.SelectionStart = this.textBox.TextLength;
		}

		/// <summary>
		/// The text as edited.
		/// </summary>
		[Description("The text as edited.")]
		public string EditedText
		{
			get { return this.textBox.Text; }
		}

		/// <summary>
		/// Setting CancelButton lets Escape close the form with DialogResult.Cancel, while the OK
		/// button closes it through its own DialogResult.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBox = new TextBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			//
			// textBox
			//
			this.textBox.AcceptsReturn = true;
			this.textBox.AcceptsTab = true;
			this.textBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.textBox.Location = new Point(8, 8);
			this.textBox.Multiline = true;
			this.textBox.ScrollBars = ScrollBars.Both;
			this.textBox.Size = new Size(376, 216);
			this.textBox.WordWrap = false;
			//
			// okButton
			//
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new Point(228, 232);
			this.okButton.Size = new Size(75, 23);
			this.okButton.Text = "OK";
			//
			// cancelButton
			//
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(309, 232);
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.Text = "Cancel";
			//
			// MultilineTextEditorForm
			//
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(392, 263);
			this.Controls.Add(this.textBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.MinimumSize = new Size(240, 160);
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Text Editor";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
