/*
 * Plain holder for a library descriptor that is displayed through ToString.
 */
using System.ComponentModel;
using System.Windows.Forms;
using IxdaLio.ToolBox;

namespace IxdaLio.DrariRix.Library
{
	[Description("ExportLibraryItem")]
	public class ExportLibraryItem
	{
		[Description("The library object descriptor for the library item.")]
		private LibraryObjectDescriptor descriptor;

		[Description("Constructor.")]
		public ExportLibraryItem(LibraryObjectDescriptor descriptor)
			: base()
		{
			this.descriptor = descriptor;
		}

		/// <summary>
		/// List-style controls show an item that is not a ListViewItem through ToString, so the
		/// descriptor's Title becomes the visible text; a null descriptor makes this throw.
		/// </summary>
		public override string ToString()
		{
			return this.descriptor.Title;
		}

		[Description("The Library for this export library item.")]
		public LibraryObjectDescriptor Descriptor
		{
			get	{ return descriptor;	}
		}
	};
}
