/*
 * A modal dialog that shows a document's info for a diagram template (title, description, author,
 * company, keywords, thumbnail) and lets the user edit it. The constructor copies the values into
 * controls and clones the keyword collection, so edits stay inside the dialog. Callers read the
 * results back through the read-only properties. The keyword button runs a standard collection
 * editor on this form's Keywords property, with the form itself acting as service provider and
 * editor service. Browse replaces the thumbnail with a chosen image scaled to 128x128.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace IxdaLio.DrariRix
{
	[Description("Diagram Template Properties class.")]
	public class DiagramTemplateProperties : Form, IWindowsFormsEditorService,
		IServiceProvider
	{
		#region Form controls

		private Label authorLabel;
		private TextBox authorTextBox;
		private Button browseButton;
		private Button cancelButton;
		private Label companyLabel;
		private TextBox companyTextBox;
		private System.ComponentModel.Container components;
		private Label descriptionLabel;
		private TextBox descriptionTextBox;
		private GroupBox groupBox;
		/// <summary>
		/// Working copy of the document's keywords. The collection editor reaches it through the
		/// Keywords property, and MakeKeywordsString renders it for display.
		/// </summary>
		private KeywordCollection keywords;
		private Button keywordsEditButton;
		private Label keywordsLabel;
		private TextBox keywordsTextBox;
		private Button okButton;
		private Label thumbnailLabel;
		private PictureBox thumbnailPictureBox;
		private Label titleLabel;
		private TextBox titleTextBox;

		#endregion

		#region Constructor

		[Description("Constructor.")]
		public DiagramTemplateProperties(Document document)
		{
			// Required for Windows Form Designer support.
			InitializeComponent();

			// Set the title.
			titleTextBox.Text = document.DocumentInfo.Title;
			// An empty title is shown as "untitled", so Title returns that text unless the user
			// clears the box.
			if(titleTextBox.Text.Length == 0)
			{
				titleTextBox.Text = "untitled";
			}

			// Set the remaining controls.
			descriptionTextBox.Text = document.DocumentInfo.Description;
			authorTextBox.Text = document.DocumentInfo.Author;
			companyTextBox.Text = document.DocumentInfo.Company;

			// Use a copy of the keywords and set the keywords text box.
			keywords = document.DocumentInfo.Keywords.Clone() as KeywordCollection;
			// Must run after the clone is assigned, because MakeKeywordsString reads the keywords
			// field.
			keywordsTextBox.Text = MakeKeywordsString();
			thumbnailPictureBox.Image = document.DocumentInfo.ThumbnailImage.Image;

			// Check for a null image.
			if(thumbnailPictureBox.Image == null)
			{
				// Get the default image.
				thumbnailPictureBox.Image = new Bitmap(
					typeof(DiagramTemplateProperties),
					"Templates.Images.DiagramTemplate.png");
			}
		}

		#endregion

		#region Event handlers

		[Description("Handles the Click event for the Browse button.")]
		private void browseButton_Click(object sender, EventArgs e)
		{
			// Create a new open file dialog.
			OpenFileDialog dialog = new OpenFileDialog();

			// Create the filter to be shown in the dialog box.
			dialog.Filter = "All image files (*.bmp;*.jpg;*.jpeg;*.gif;*.png)" +
				"|*.bmp;*.jpg;*.jpeg;*.gif;*.png" +
				"|Bitmap files (*.bmp)|*.bmp" +
				"|JPEG files (*.jpg;*.jpeg)|*.jpg;*.jpeg" +
				"|CompuServe GIF files (*.gif)|*.gif" +
				"|Portable Network Graphics files (*.png)|*.png" +
				"|Exchangeable Image files (*.exif)|*.exif" +
				"|Tag Image File Format files (*.tif;*.tiff)|*.tif;*.tiff" +
				"|Windows Icon files (*.ico)|*.ico" +
				"|Windows Metafile files (*.wmf;*.emf)|*.wmf;*.emf" +
				"|All files (*.*)|*.*";

			// Set a descriptive title.
			dialog.Title = "Choose a image file...";

			// The the dialog is okay...
			if(dialog.ShowDialog() == DialogResult.OK)
			{
				// A file that isn't a readable image makes Image.FromFile throw, and the old
				// thumbnail is kept.
				try
				{
					// Create a temporary image.
					Image image = Image.FromFile(dialog.FileName);

					// Scale the image to be 128x128.
					thumbnailPictureBox.Image = new Bitmap(image,
						new Size(128, 128));
				}
				catch(Exception ex)
				{
					// The message box appears only when a user is present, so non-interactive runs
					// are not blocked by a dialog.
					if(Environment.UserInteractive == true)
					{
						MessageBox.Show("Unable to use that image file: " +
							ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// The editor locates the collection through the Keywords property descriptor. This form is
		/// passed as the service provider so the editor can show its form through ShowDialog below.
		/// The text box is rebuilt afterwards from the keywords field.
		/// </summary>
		[Description("Handles the Click event for the keywords edit button.")]
		private void keywordsEditButton_Click(object sender, EventArgs e)
		{
			// Create a collection editor for the keywords collection.
			CollectionEditor editor = new CollectionEditor(
				typeof(KeywordCollection));

			// Get our property Keywords.
			PropertyDescriptor descriptor = TypeDescriptor.GetProperties(this)[
				"Keywords"];

			// Edit the collection.
			editor.EditValue(new DocumentPropertyTypeDescriptorContext(this,
				descriptor), this, descriptor.GetValue(this));

			// Update the text.
			keywordsTextBox.Text = MakeKeywordsString();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// For example, keywords "flow" and "chart" give "flow, chart", and an empty collection
		/// gives an empty string.
		/// </summary>
		[Description("Builds a string out of the keywords collection.")]
		private string MakeKeywordsString()
		{
			// Create a string builder.
			StringBuilder builder = new StringBuilder();

			// Iterate through the keywords.
			foreach(Keyword keyword in keywords)
			{
				// See if need to append a separator.
				if(builder.Length > 0)
				{
					builder.Append(", ");
				}

				// Append the keyword.
				builder.Append(keyword.Text);
			}

			// Return it as a string.
			return builder.ToString();
		}

		#endregion

		#region Interface implementations: IServiceProvider, IWindowsFormsEditorService

		// IServiceProvider
		[Description("Gets the given type of service.")]
		object IServiceProvider.GetService(Type serviceType)
		{
			// See what they are looking for...
			if(serviceType == typeof(IWindowsFormsEditorService))
			{
				// Only the editor service is offered, which is what the collection editor needs to
				// show its form. Every other request gets null.
				return this;
			}

			// We don't know about any other services.
			return null;
		}

		// IWindowsFormsEditorService
		[Description("Closes the current drop-down control.")]
		void IWindowsFormsEditorService.CloseDropDown()
		{
		}

		/// <summary>
		/// Drop-down requests are ignored; editing happens only through ShowDialog.
		/// </summary>
		[Description("Drops down the given control.")]
		void IWindowsFormsEditorService.DropDownControl(Control control)
		{
		}

		[Description("The given dialog for editing.")]
		DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog)
		{
			// Shows the editor's form modally and returns its result to the collection editor.
			return dialog.ShowDialog();
		}

		#endregion

		#region Public properties

		[Description("The author for the diagram template.")]
		public string Author
		{
			get
			{
				return authorTextBox.Text;
			}
		}

		[Description("The company for the diagram template.")]
		public string Company
		{
			get
			{
				return companyTextBox.Text;
			}
		}

		[Description("The description for the diagram template.")]
		public string Description
		{
			get
			{
				return descriptionTextBox.Text;
			}
		}

		/// <summary>
		/// The setter lets a replacement collection be stored; the getter hands out the dialog's
		/// working copy.
		/// </summary>
		[Description("The keywords collection for the diagram template.")]
		public KeywordCollection Keywords
		{
			set
			{
				keywords = value;
			}

			get
			{
				return keywords;
			}
		}

		/// <summary>
		/// Holds one of three images: the document's own image, the embedded default, or an image
		/// picked with Browse and scaled to 128x128.
		/// </summary>
		[Description("The thumbnail image for the diagram template.")]
		public Image Thumbnail
		{
			get
			{
				return thumbnailPictureBox.Image;
			}
		}

		[Description("The title for the diagram template.")]
		public string Title
		{
			get
			{
				return titleTextBox.Text;
			}
		}

		#endregion

		#region Windows Form Designer generated code

		[Description("Cleans up any resources being used.")]
		protected override void Dispose(bool disposing)
		{
			// base.Dispose runs in the finally block so the form is still torn down if disposing
			// the components throws.
			try
			{
				if(disposing == true)
				{
					if(components != null)
					{
						components.Dispose();
						components = null;
					}
				}
			}

			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// OK and Cancel are set as the accept and cancel buttons, so Enter and Escape close the
		/// dialog with those results. The keywords box is read-only and changes only through the
		/// edit button.
		/// </summary>
		[Description("Required method for Designer support.")]
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(
				typeof(DiagramTemplateProperties));
			okButton = new System.Windows.Forms.Button();
			cancelButton = new System.Windows.Forms.Button();
			titleLabel = new System.Windows.Forms.Label();
			titleTextBox = new System.Windows.Forms.TextBox();
			descriptionTextBox = new System.Windows.Forms.TextBox();
			descriptionLabel = new System.Windows.Forms.Label();
			groupBox = new System.Windows.Forms.GroupBox();
			keywordsEditButton = new System.Windows.Forms.Button();
			browseButton = new System.Windows.Forms.Button();
			thumbnailPictureBox = new System.Windows.Forms.PictureBox();
			authorTextBox = new System.Windows.Forms.TextBox();
			authorLabel = new System.Windows.Forms.Label();
			companyLabel = new System.Windows.Forms.Label();
			companyTextBox = new System.Windows.Forms.TextBox();
			keywordsLabel = new System.Windows.Forms.Label();
			keywordsTextBox = new System.Windows.Forms.TextBox();
			thumbnailLabel = new System.Windows.Forms.Label();
			groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.okButton.Location = new System.Drawing.Point(496, 8);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 24);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "&OK";
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancelButton.Location = new System.Drawing.Point(496, 40);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 24);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "&Cancel";
			// 
			// titleLabel
			// 
			this.titleLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.titleLabel.Location = new System.Drawing.Point(32, 28);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(84, 16);
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = "&Title:";
			this.titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// titleTextBox
			// 
			this.titleTextBox.Location = new System.Drawing.Point(120, 24);
			this.titleTextBox.Name = "titleTextBox";
			this.titleTextBox.Size = new System.Drawing.Size(240, 20);
			this.titleTextBox.TabIndex = 1;
			this.titleTextBox.Text = "";
			// 
			// descriptionTextBox
			// 
			this.descriptionTextBox.Location = new System.Drawing.Point(120, 56);
			this.descriptionTextBox.Name = "descriptionTextBox";
			this.descriptionTextBox.Size = new System.Drawing.Size(344, 20);
			this.descriptionTextBox.TabIndex = 3;
			this.descriptionTextBox.Text = "";
			// 
			// descriptionLabel
			// 
			this.descriptionLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.descriptionLabel.Location = new System.Drawing.Point(32, 60);
			this.descriptionLabel.Name = "descriptionLabel";
			this.descriptionLabel.Size = new System.Drawing.Size(84, 16);
			this.descriptionLabel.TabIndex = 2;
			this.descriptionLabel.Text = "&Description:";
			this.descriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox
			// 
			this.groupBox.Controls.Add(this.keywordsEditButton);
			this.groupBox.Controls.Add(this.browseButton);
			this.groupBox.Controls.Add(this.thumbnailPictureBox);
			this.groupBox.Controls.Add(this.titleTextBox);
			this.groupBox.Controls.Add(this.titleLabel);
			this.groupBox.Controls.Add(this.descriptionTextBox);
			this.groupBox.Controls.Add(this.descriptionLabel);
			this.groupBox.Controls.Add(this.authorTextBox);
			this.groupBox.Controls.Add(this.authorLabel);
			this.groupBox.Controls.Add(this.companyLabel);
			this.groupBox.Controls.Add(this.companyTextBox);
			this.groupBox.Controls.Add(this.keywordsLabel);
			this.groupBox.Controls.Add(this.keywordsTextBox);
			this.groupBox.Controls.Add(this.thumbnailLabel);
			this.groupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox.Location = new System.Drawing.Point(8, 8);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(480, 328);
			this.groupBox.TabIndex = 1;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Diagram Template Properties";
			// 
			// keywordsEditButton
			// 
			this.keywordsEditButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.keywordsEditButton.Location = new System.Drawing.Point(440, 152);
			this.keywordsEditButton.Name = "keywordsEditButton";
			this.keywordsEditButton.Size = new System.Drawing.Size(24, 20);
			this.keywordsEditButton.TabIndex = 12;
			this.keywordsEditButton.Text = "&...";
			this.keywordsEditButton.Click += new System.EventHandler(this.keywordsEditButton_Click);
			// 
			// browseButton
			// 
			this.browseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.browseButton.Location = new System.Drawing.Point(256, 184);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(64, 24);
			this.browseButton.TabIndex = 11;
			this.browseButton.Text = "&Browse...";
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// thumbnailPictureBox
			// 
			this.thumbnailPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.thumbnailPictureBox.Location = new System.Drawing.Point(120, 184);
			this.thumbnailPictureBox.Name = "thumbnailPictureBox";
			this.thumbnailPictureBox.Size = new System.Drawing.Size(128, 128);
			this.thumbnailPictureBox.TabIndex = 3;
			this.thumbnailPictureBox.TabStop = false;
			// 
			// authorTextBox
			// 
			this.authorTextBox.Location = new System.Drawing.Point(120, 88);
			this.authorTextBox.Name = "authorTextBox";
			this.authorTextBox.Size = new System.Drawing.Size(240, 20);
			this.authorTextBox.TabIndex = 5;
			this.authorTextBox.Text = "";
			// 
			// authorLabel
			// 
			this.authorLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.authorLabel.Location = new System.Drawing.Point(32, 92);
			this.authorLabel.Name = "authorLabel";
			this.authorLabel.Size = new System.Drawing.Size(84, 16);
			this.authorLabel.TabIndex = 4;
			this.authorLabel.Text = "&Author:";
			this.authorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// companyLabel
			// 
			this.companyLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.companyLabel.Location = new System.Drawing.Point(32, 124);
			this.companyLabel.Name = "companyLabel";
			this.companyLabel.Size = new System.Drawing.Size(84, 16);
			this.companyLabel.TabIndex = 6;
			this.companyLabel.Text = "&Company:";
			this.companyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// companyTextBox
			// 
			this.companyTextBox.Location = new System.Drawing.Point(120, 120);
			this.companyTextBox.Name = "companyTextBox";
			this.companyTextBox.Size = new System.Drawing.Size(240, 20);
			this.companyTextBox.TabIndex = 7;
			this.companyTextBox.Text = "";
			// 
			// keywordsLabel
			// 
			this.keywordsLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.keywordsLabel.Location = new System.Drawing.Point(32, 156);
			this.keywordsLabel.Name = "keywordsLabel";
			this.keywordsLabel.Size = new System.Drawing.Size(84, 16);
			this.keywordsLabel.TabIndex = 8;
			this.keywordsLabel.Text = "&Keywords:";
			this.keywordsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// keywordsTextBox
			// 
			this.keywordsTextBox.Location = new System.Drawing.Point(120, 152);
			this.keywordsTextBox.Name = "keywordsTextBox";
			this.keywordsTextBox.ReadOnly = true;
			this.keywordsTextBox.Size = new System.Drawing.Size(320, 20);
			this.keywordsTextBox.TabIndex = 9;
			this.keywordsTextBox.Text = "";
			// 
			// thumbnailLabel
			// 
			this.thumbnailLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.thumbnailLabel.Location = new System.Drawing.Point(32, 184);
			this.thumbnailLabel.Name = "thumbnailLabel";
			this.thumbnailLabel.Size = new System.Drawing.Size(84, 16);
			this.thumbnailLabel.TabIndex = 10;
			this.thumbnailLabel.Text = "&Thumbnail:";
			this.thumbnailLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// DiagramTemplateProperties
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(586, 352);
			this.Controls.Add(this.groupBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DiagramTemplateProperties";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Diagram Template";
			this.groupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
