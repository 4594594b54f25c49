/*
 * Modal dialog that lets the user pick which registered template instance type, or none, a
 * template should use. On load it fetches the types registered for the library's folder and builds
 * each one to read its attribute. It fills a tree grouped by company and preselects the template's
 * current type. The OK button closes the dialog with OK by default; its click handler first builds
 * and constructs the chosen type and checks that it can be assigned, resetting DialogResult to
 * stop the close when a check fails. Callers read SelectedInstanceType after the dialog returns.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using IxdaLio.Utility;
using IxdaLio.Registrar;

namespace IxdaLio.DrariRix.Library
{
	[Description("This class is used to provide a UI to assign an instance type to a template.")]
	public class TemplateInstanceTypeEditor : System.Windows.Forms.Form
	{
		[Description("The Cancel button for the dialog.")]
		private System.Windows.Forms.Button cancelButton;

		[Description("Required system component.")]
		private System.ComponentModel.IContainer components = null;

		[Description("The library database for the custom element.")]
		private LibraryDatabase database;

		/// <summary>
		/// When true, the load handler adds no node for choosing no instance type; it stays false
		/// with the two-argument constructor.
		/// </summary>
		private bool excludeNoInstanceOption;

		[Description("The image list for the instance type list.")]
		private System.Windows.Forms.ImageList imageList;

		[Description("The instance type tree view.")]
		private System.Windows.Forms.TreeView instanceTreeView;

		[Description("The instance type label for the dialog.")]
		private System.Windows.Forms.Label instanceTypeLabel;

		[Description("The OK button for the dialog.")]
		private System.Windows.Forms.Button okButton;

		[Description("The template to have a template instance type assigned to.")]
		private Template template;

		[Description("Constructor.")]
		public TemplateInstanceTypeEditor(LibraryDatabase database, Template template)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// InitializeComponent runs first because it creates imageList, which the image loading
			// below fills.
			this.database = database;
			this.template = template;

			// Load the images.
			this.imageList.Images.Add(new Bitmap(typeof(TemplateInstanceTypeEditor), "Images.Company.png"));
			// Images are added in a fixed order, so their list positions act as image indexes:
			// company at 0, which company nodes use, then none, custom element and template
			// instance type at 1, 2 and 3.
			this.imageList.Images.Add(new Bitmap(typeof(TemplateInstanceTypeEditor), "Images.None.png"));
			this.imageList.Images.Add(new Bitmap(typeof(TemplateInstanceTypeEditor), "Images.CustomElementType.png"));
			this.imageList.Images.Add(new Bitmap(typeof(TemplateInstanceTypeEditor), "Images.TemplateInstanceType.png"));
		}

		[Description("Constructor.")]
		public TemplateInstanceTypeEditor(LibraryDatabase database, Template template, bool excludeNoInstanceOption)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			this.database = database;
			this.template = template;
			this.excludeNoInstanceOption = excludeNoInstanceOption;

			// Load the images.
			this.imageList.Images.Add(new Bitmap(typeof(TemplateInstanceTypeEditor), "Images.Company.png"));
			this.imageList.Images.Add(new Bitmap(typeof(TemplateInstanceTypeEditor), "Images.None.png"));
			this.imageList.Images.Add(new Bitmap(typeof(TemplateInstanceTypeEditor), "Images.CustomElementType.png"));
			this.imageList.Images.Add(new Bitmap(typeof(TemplateInstanceTypeEditor), "Images.TemplateInstanceType.png"));
		}

		[Description("Handles the AfterSelect event for the instance type tree view.")]
		private void instanceTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Company nodes are plain TreeNodes, so OK is enabled only while an InstanceTypeNode,
			// the none entry included, is selected.
			this.okButton.Enabled = ((this.instanceTreeView.SelectedNode as InstanceTypeNode) != null);
		}

		[Description("Handles the Click event for the OK button.")]
		private void okButton_Click(object sender, EventArgs e)
		{
			// Build the template type.
			if (SelectedInstanceType != null)
			{
				// When SelectedInstanceType is null, no checks run and the dialog closes with OK.
				try
				{
					// The selection's InstanceType becomes the descriptor's type name and its
					// TypeName becomes the instance name; BuildType uses only the assembly and
					// type names.
					TemplateInstanceTypeDescriptor descriptor = new TemplateInstanceTypeDescriptor(SelectedInstanceType.Owner.AssemblyName, SelectedInstanceType.InstanceType, SelectedInstanceType.TypeName);
					Type type = descriptor.BuildType();
					// Any exception from loading the type or invoking its parameterless
					// constructor lands in the catch below.
					Element element = type.GetConstructor(Type.EmptyTypes).Invoke(new object[] {}) as Element;

					if (element == null)
					{
						if (Environment.UserInteractive)
						{
							MessageBox.Show("Unable to invoke the constructor to build an element object", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}

						// okButton has DialogResult OK, so setting DialogResult to None here keeps
						// the dialog open for another choice.
						this.DialogResult = DialogResult.None;
					}
					else
					{
						string violation;

						if (!element.CheckCanAssignToTemplate(this.template, out violation))
						{
							if (Environment.UserInteractive)
							{
								MessageBox.Show("Unable to assign this type to the template:\n\n" + violation + ".", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
							}

							this.DialogResult = DialogResult.None;
						}
						else if (type.IsSubclassOf(typeof(Shape)))
						{
							// Shape-derived types need an explicit Yes; with no interactive user
							// to ask, they are refused.
							if (Environment.UserInteractive)
							{
								if (MessageBox.Show("This template instance type is derived from Shape.\n\nWhen assigned to a template, any business logic in the templates elements will be lost when the template is created in a document.\n\nAre you sure you wish to use this type with this template?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
								{
									this.DialogResult = DialogResult.None;
								}
							}
							else
							{
								this.DialogResult = DialogResult.None;
							}
						}
					}
				}
				catch (Exception exception)
				{
					if (Environment.UserInteractive)
					{
						MessageBox.Show("Failed to load the template instance type:\n\n" + exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}

					this.DialogResult = DialogResult.None;
				}
			}
		}

		[Description("Handle the Form's Load event to initialize the dialog.")]
		private void TemplateInstanceTypeEditor_Load(object sender, EventArgs e)
		{
			// current holds the most recently added InstanceTypeNode, so it can be selected when
			// it matches the template.
			InstanceTypeNode current = null;

			// Set the none element into the tree.
			if (!excludeNoInstanceOption)
			{
				// The none entry is added first, so it is Nodes[0] and becomes the fallback
				// selection below.
				current = new InstanceTypeNode(null);
				this.instanceTreeView.Nodes.Add(current);
				if (this.template.InstanceType == null)
				{
					this.instanceTreeView.SelectedNode = current;
				}
			}

			// Get the types registered with the library.
			TypeAssemblyManager typeAssemblyManager = (RegistrationManager.GetRegistryComponents(Path.GetDirectoryName(this.database.LibraryFilename))["TypeAssemblyManager"]) as TypeAssemblyManager;
			// The component is looked up by the library file's folder. When none is registered, a
			// new TypeAssemblyManager is created and registered there, so later lookups find it.
			if (typeAssemblyManager == null)
			{
				typeAssemblyManager = new TypeAssemblyManager();
				RegistrationManager.AddRegistryComponent(Path.GetDirectoryName(this.database.LibraryFilename), typeAssemblyManager);
			}

			TemplateInstanceTypeCollection instanceTypes = typeAssemblyManager.GetTemplateInstanceTypes();
			Hashtable companies = new Hashtable();
			foreach (TemplateInstanceType templateInstanceType in instanceTypes)
			{
				TemplateInstanceTypeDescriptor descriptor = new TemplateInstanceTypeDescriptor(templateInstanceType.Owner.AssemblyName, templateInstanceType.InstanceType, templateInstanceType.TypeName);

				try
				{
					object[] attributes = descriptor.BuildType().GetCustomAttributes(typeof(TemplateInstanceTypeAttribute), true);
					// Exactly one TemplateInstanceTypeAttribute, inherited ones included, is
					// required; otherwise the catch below reports the type and it is left out of
					// the tree.
					if ((attributes == null) || (attributes.Length != 1))
					{
						throw new Exception("Missing template instance type attribute");
					}

					string company = (attributes[0] as TemplateInstanceTypeAttribute).Company;

					// Find the company note the element should be added under.
					TreeNode companyNode = null;
					// companies maps each company string to its root node, so types with the same
					// company share a node; for example, two types from company X and one from Y
					// give two root nodes with two children and one child.
					if (companies.ContainsKey(company))
					{
						companyNode = companies[company] as TreeNode;
					}
					else
					{
						companyNode = new TreeNode(company);
						companyNode.ImageIndex = 0;
						companyNode.SelectedImageIndex = 0;
						this.instanceTreeView.Nodes.Add(companyNode);
						companies.Add(company, companyNode);
					}

					current = new InstanceTypeNode(templateInstanceType);
					companyNode.Nodes.Add(current);

					// Matching compares the assembly name, and the template's stored type name
					// against the entry's InstanceType, the same pair the descriptor above was
					// built from.
					if ((this.template.InstanceType != null) && (this.template.InstanceType.AssemblyName == templateInstanceType.Owner.AssemblyName) && (this.template.InstanceType.TypeName == templateInstanceType.InstanceType))
					{
						this.instanceTreeView.SelectedNode = current;
						companyNode.Expand();
					}
				}
				catch (FileNotFoundException exception)
				{
					// A failure skips only this type, and the loop continues with the next one.
					MessageBox.Show("Could not build the template instance type " + templateInstanceType.FriendlyName + "\n\n" + exception.Message + "\n\nThe " + exception.FileName + " assembly must be in the application's folder", "Error loading template instance type", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
				catch (Exception exception)
				{
					MessageBox.Show("Could not build the template instance type " + templateInstanceType.FriendlyName + "\n\n" + exception.Message, "Error loading template instance type", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}

			// Set the selection to the first node if none exists.
			if ((this.instanceTreeView.Nodes.Count > 0) && (this.instanceTreeView.SelectedNode == null))
			{
				// The fallback is the first root node. When the none entry is excluded this is a
				// company node, so OK stays disabled until a type is picked.
				this.instanceTreeView.SelectedNode = this.instanceTreeView.Nodes[0];
			}

			// Update the dialog buttons.
			this.okButton.Enabled = ((this.instanceTreeView.SelectedNode as InstanceTypeNode) != null);
		}

		[Description("The TemplateInstanceType for the selected instance type item.")]
		public TemplateInstanceType SelectedInstanceType
		{
			get
			{
				// Returns null for a company node or no selection; otherwise it returns the node's
				// own InstanceType.
				if ((this.instanceTreeView.SelectedNode as InstanceTypeNode) == null)
				{
					return null;
				}
				return (this.instanceTreeView.SelectedNode as InstanceTypeNode).InstanceType;
			}
		}

		#region Dispose

		[Description("Cleans up any resources being used.")]
		protected override void Dispose(bool disposing)
		{
			try
			{
				// If we disposed of our resources
				if (disposing)
				{
					// components is disposed once and set to null, so a repeated Dispose skips it.
					if (this.components != null)
					{
						this.components.Dispose();
						this.components = null;
					}
				}
			}
			finally
			{
				// Reverse all changes to our parent
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.instanceTypeLabel = new System.Windows.Forms.Label();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.instanceTreeView = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			//
			// okButton
			//
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.okButton.Location = new System.Drawing.Point(290, 8);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 26);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "&OK";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			//
			// cancelButton
			//
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancelButton.Location = new System.Drawing.Point(290, 40);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 26);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "&Cancel";
			//
			// instanceTypeLabel
			//
			this.instanceTypeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.instanceTypeLabel.Location = new System.Drawing.Point(8, 8);
			this.instanceTypeLabel.Name = "instanceTypeLabel";
			this.instanceTypeLabel.Size = new System.Drawing.Size(272, 16);
			this.instanceTypeLabel.TabIndex = 0;
			this.instanceTypeLabel.Text = "&Select an instance type for this template:";
			//
			// imageList
			//
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			//
			// instanceTreeView
			//
			this.instanceTreeView.ImageIndex = 0;
			this.instanceTreeView.ImageList = this.imageList;
			this.instanceTreeView.Location = new System.Drawing.Point(12, 27);
			this.instanceTreeView.Name = "instanceTreeView";
			this.instanceTreeView.SelectedImageIndex = 0;
			this.instanceTreeView.Size = new System.Drawing.Size(272, 217);
			this.instanceTreeView.TabIndex = 4;
			this.instanceTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.instanceTreeView_AfterSelect);
			//
			// TemplateInstanceTypeEditor
			//
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(378, 256);
			this.ControlBox = false;
			this.Controls.Add(this.instanceTreeView);
			this.Controls.Add(this.instanceTypeLabel);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TemplateInstanceTypeEditor";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Template Instance Type";
			this.Load += new System.EventHandler(this.TemplateInstanceTypeEditor_Load);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
