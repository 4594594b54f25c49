/*
 * Tree node that shows one template instance type. It is labelled with the type's FriendlyName, or
 * its TypeName when FriendlyName is empty, and it shows a placeholder label and icon when the type
 * is null.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using IxdaLio.ToolBox;

namespace IxdaLio.DrariRix.Library
{
	[Description("Instance Type Node class.")]
	internal class InstanceTypeNode
			: TreeNode
	{
		[Description("The template instance type for the node.")]
		private TemplateInstanceType instanceType;

		[Description("Constructor.")]
		public InstanceTypeNode( TemplateInstanceType instanceType)
			: base()
		{
			this.instanceType = instanceType;

			// A null type is allowed and is shown as a placeholder. The method returns early so
			// that no type members are read.
			if (this.instanceType == null)
			{
				this.Text = "- no instance type -";
				ImageIndex = (int)TypeAssemblyManagerImageIndex.NoTemplateInstanceType;
				SelectedImageIndex = (int)TypeAssemblyManagerImageIndex.NoTemplateInstanceType;
				return;
			}

			// FriendlyName must be non-null here, because its Length is read directly.
			if (this.instanceType.FriendlyName.Length != 0)
			{
				this.Text = this.instanceType.FriendlyName;
			}
			else
			{
				this.Text = this.instanceType.TypeName;
			}

			// Using the same index for both states keeps the icon unchanged when the node is
			// selected.
			ImageIndex = (int)TypeAssemblyManagerImageIndex.TemplateInstanceType;
			SelectedImageIndex = (int)TypeAssemblyManagerImageIndex.TemplateInstanceType;
		}

		[Description("The TemplateInstanceType for this node.")]
		public TemplateInstanceType InstanceType
		{
			get	{ return instanceType;	}
		}
	};
}
