/*
 * Tree node that shows one custom element type. It is labelled with the type's FriendlyName, or
 * its TypeName when FriendlyName is empty, and it shows a placeholder label and icon when the type
 * is null.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using IxdaLio.ToolBox;
using IxdaLio.ToolBox.Utility;

namespace IxdaLio.DrariRix.Library
{
	[Description("Instance Type Item class.")]
	internal class ElementTypeNode
			: TreeNode
	{
		[Description("The custom element type for the node.")]
		private CustomElementType elementType;
	
		[Description("Constructor.")]
		public ElementTypeNode(CustomElementType elementType)
			: base()
		{
			this.elementType = elementType;

			// A null type is allowed and is shown as a placeholder. The method returns early so
			// that no type members are touched.
			if (this.elementType == null)
			{
				this.Text = "- no element type -";
				ImageIndex = (int)TypeAssemblyManagerImageIndex.NoElementType;
				SelectedImageIndex = (int)TypeAssemblyManagerImageIndex.NoElementType;
				return;
			}

			// FriendlyName must be non-null here, because Length is read on it directly.
			if (this.elementType.FriendlyName.Length != 0)
			{
				this.Text = this.elementType.FriendlyName;
			}
			else
			{
				this.Text = this.elementType.TypeName;
			}

			// The same index is used for both states, so the icon does not change when the node is
			// selected.
			ImageIndex = (int)TypeAssemblyManagerImageIndex.ElementType;
			SelectedImageIndex = (int)TypeAssemblyManagerImageIndex.ElementType;
		}

		[Description("The CustomElementType for this node.")]
		public CustomElementType ElementType
		{
			get	{ return elementType;	}
		}
	};
}
