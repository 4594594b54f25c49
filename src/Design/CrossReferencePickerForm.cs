namespace IxdaLio.DrariRix.Design
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A small dialog that lets the user pick one or more objects from a list of candidates.
	/// Used by the cross-reference collection editors for their Add button.
	/// </summary>
	[Description("Cross Reference Picker Form class.")]
	internal class CrossReferencePickerForm : Form
	{
		private ListBox candidatesListBox;
		private Button okButton;
		private Button cancelButton;
		private Label promptLabel;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="title">The caption of the dialog.</param>
		/// <param name="candidates">The objects offered.</param>
		/// <param name="getText">Gives the text shown for an object.</param>
		public CrossReferencePickerForm(string title, IList candidates, Converter<object, string> getText)
		{
			InitializeComponent();
			this.Text = title;
			foreach (object candidate in candidates)
				this.candidatesListBox.Items.Add(new Entry(candidate, getText(candidate)));
			this.okButton.Enabled = false;
		}

		/// <summary>
		/// The objects picked.
		/// </summary>
		public ArrayList SelectedObjects
		{
			get
			{
				ArrayList selected = new ArrayList();
				foreach (Entry entry in this.candidatesListBox.SelectedItems)
					selected.Add(entry.Value);
				return selected;
			}
		}

		private void InitializeComponent()
		{
			this.promptLabel = new Label();
			this.candidatesListBox = new ListBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			//
			// promptLabel
			//
			this.promptLabel.Location = new Point(8, 8);
			this.promptLabel.Size = new Size(272, 16);
			this.promptLabel.Text = "&Select the items to add:";
			//
			// candidatesListBox
			//
			this.candidatesListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.candidatesListBox.IntegralHeight = false;
			this.candidatesListBox.Location = new Point(8, 28);
			this.candidatesListBox.SelectionMode = SelectionMode.MultiExtended;
			this.candidatesListBox.Size = new Size(272, 200);
			this.candidatesListBox.SelectedIndexChanged += new EventHandler(this.OnSelectionChanged);
			this.candidatesListBox.DoubleClick += new EventHandler(this.OnCandidateDoubleClick);
			//
			// okButton, cancelButton
			//
			DialogLayout.LayOutOkCancel(this, this.okButton, this.cancelButton, 236);
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.DialogResult = DialogResult.OK;
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			//
			// CrossReferencePickerForm
			//
			this.ClientSize = new Size(288, 267);
			this.Controls.Add(this.promptLabel);
			this.Controls.Add(this.candidatesListBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.ResumeLayout(false);
		}

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			this.okButton.Enabled = this.candidatesListBox.SelectedItems.Count > 0;
		}

		private void OnCandidateDoubleClick(object sender, EventArgs e)
		{
			if (this.candidatesListBox.SelectedItems.Count > 0)
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		/// <summary>
		/// A list entry: an object and its display text.
		/// </summary>
		private sealed class Entry
		{
			public readonly object Value;
			private readonly string text;

			public Entry(object value, string text)
			{
				this.Value = value;
				this.text = text;
			}

			public override string ToString()
			{
				return this.text;
			}
		}
	}

	/// <summary>
	/// The objects picked in one Add of a cross-reference collection editor, handed from
	/// CreateInstance to GetObjectsFromInstance.
	/// </summary>
	internal sealed class CrossReferenceSelection
	{
		public readonly ArrayList Objects;

		public CrossReferenceSelection(ArrayList objects)
		{
			this.Objects = objects;
		}
	}
}
