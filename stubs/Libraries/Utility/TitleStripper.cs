// Small working replacement of the maker's IxdaLio.Utility library, written from its callers in src.
namespace IxdaLio.Utility
{
	using System.Windows.Forms;

	/// <summary>
	/// Gives a message box caption from a host window's title, without the document part.
	/// </summary>
	public static class TitleStripper
	{
		/// <summary>
		/// The title of the control's top-level window, cut before a " - " document suffix and
		/// before any bracketed part; the product name when there is no title.
		/// </summary>
		public static string GetStrippedTitle(Control control)
		{
			string title = null;
			if (control != null)
			{
				Control top = control.TopLevelControl ?? control;
				title = top.Text;
			}
			if (title != null)
			{
				int bracket = title.IndexOf('[');
				if (bracket >= 0)
					title = title.Substring(0, bracket);
				int dash = title.IndexOf(" - ");
				if (dash >= 0)
					title = title.Substring(0, dash);
				title = title.Trim().TrimEnd('-', '*').Trim();
			}
			if (string.IsNullOrEmpty(title))
				title = Application.ProductName;
			return title;
		}
	}
}
