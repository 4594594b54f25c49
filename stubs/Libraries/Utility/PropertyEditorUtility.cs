// Small working replacement of the maker's IxdaLio.Utility library, written from its callers in src.
namespace IxdaLio.Utility
{
	using System;

	/// <summary>
	/// Tells a host that a property editor (a modal UI type editor) starts or ends, so it can
	/// suspend work that would interfere meanwhile.
	/// </summary>
	public static class PropertyEditorUtility
	{
		private static int editDepth;

		/// <summary>Raised when a property editor opens.</summary>
		public static event EventHandler StartPropertyEdit;

		/// <summary>Raised when a property editor closes.</summary>
		public static event EventHandler EndPropertyEdit;

		/// <summary>True while at least one property editor is open.</summary>
		public static bool IsEditing
		{
			get { return editDepth > 0; }
		}

		/// <summary>Marks the start of a property edit.</summary>
		public static void RaiseStartPropertyEditEvent()
		{
			editDepth++;
			EventHandler handler = StartPropertyEdit;
			if (handler != null)
				handler(null, EventArgs.Empty);
		}

		/// <summary>Marks the end of a property edit.</summary>
		public static void RaiseEndPropertyEditEvent()
		{
			if (editDepth > 0)
				editDepth--;
			EventHandler handler = EndPropertyEdit;
			if (handler != null)
				handler(null, EventArgs.Empty);
		}
	}
}
