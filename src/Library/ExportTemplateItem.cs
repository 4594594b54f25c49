/*
 * List view item that shows a template descriptor's Title and keeps the descriptor for retrieval.
 */
using System.ComponentModel;
using System.Windows.Forms;
using IxdaLio.ToolBox;

namespace IxdaLio.DrariRix.Library
{
	[Description("ExportTemplateItem")]
	public class ExportTemplateItem
		: ListViewItem
	{
		[Description("The library object descriptor for the template item.")]
		private LibraryObjectDescriptor descriptor;

		[Description("Constructor.")]
		public ExportTemplateItem(LibraryObjectDescriptor descriptor)
			: base()
		{
			this.descriptor = descriptor;

			// The title is copied once at construction, so later changes to the descriptor's Title
			// are not reflected in the item.
			Text = this.descriptor.Title;
		}

		[Description("The library object descriptor for this export template item.")]
		public LibraryObjectDescriptor Descriptor
		{
			get	{ return descriptor;	}
		}
	};
}
