/*
 * List view item that displays an assembly's simple name and keeps its AssemblyName for later
 * retrieval.
 */
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using IxdaLio.ToolBox;

namespace IxdaLio.DrariRix.Library
{
	[Description("ExportAssemblyItem")]
	public class ExportAssemblyItem
		: ListViewItem
	{
		[Description("The assembly name for the assembly item.")]
		private AssemblyName assemblyName;

		[Description("Constructor.")]
		public ExportAssemblyItem(AssemblyName assemblyName)
			: base()
		{
			this.assemblyName = assemblyName;

			// The text is set only once, and the AssemblyName must be non-null here.
			Text = this.assemblyName.Name;
		}

		[Description("The AssemblyName for this export assembly item.")]
		public AssemblyName AssemblyName
		{
			get	{ return assemblyName;	}
		}
	};
}
