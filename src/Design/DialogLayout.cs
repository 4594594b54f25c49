namespace IxdaLio.DrariRix.Design
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Layout shared by the small dialogs of the design editors, which are 288 pixels wide.
	/// </summary>
	internal static class DialogLayout
	{
		/// <summary>
		/// Places the OK and Cancel buttons side by side at the right of the given row, makes them the
		/// dialog's accept and cancel buttons, and shows the dialog as a modal box centred on its parent.
		/// </summary>
		/// <param name="dialog">The dialog.</param>
		/// <param name="okButton">The OK button.</param>
		/// <param name="cancelButton">The Cancel button; it closes the dialog with <see cref="DialogResult.Cancel"/>.</param>
		/// <param name="top">The top of the buttons' row.</param>
		public static void LayOutOkCancel(Form dialog, Button okButton, Button cancelButton, int top)
		{
			okButton.Location = new Point(124, top);
			okButton.Size = new Size(75, 23);
			okButton.Text = "OK";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Location = new Point(205, top);
			cancelButton.Size = new Size(75, 23);
			cancelButton.Text = "Cancel";
			dialog.AcceptButton = okButton;
			dialog.CancelButton = cancelButton;
			dialog.MaximizeBox = false;
			dialog.MinimizeBox = false;
			dialog.ShowInTaskbar = false;
			dialog.StartPosition = FormStartPosition.CenterParent;
		}
	}
}
