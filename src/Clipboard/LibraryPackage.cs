namespace IxdaLio.DrariRix.Clipboard
{
	using System.Collections;

	using IxdaLio.DrariRix.Library;

	/// <summary>
	/// Library Package class.
	/// </summary>
	public class LibraryPackage
	{
		/// <summary>
		/// The library for this library package.
		/// </summary>
		private Library library;

		/// <summary>
		/// The library for this library package.
		/// </summary>
		public Library Library
		{
			get
			{
				return library;
			}
			set
			{
				library = value;
			}
		}

		/// <summary>
		/// The collection of associated templates for this library package.
		/// </summary>
		private ArrayList templates = new ArrayList();

		/// <summary>
		/// The collection of associated templates for this library package.
		/// </summary>
		public ArrayList Templates
		{
			get
			{
				// The list is created once and never replaced, and the clipboard readers fill it
				// by adding to it directly.
				return templates;
			}
		}
	}
}
