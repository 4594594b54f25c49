namespace IxdaLio.DrariRix.Actions
{
	/// <summary>
	/// The clipboard operations the clipboard functionality classes execute.
	/// </summary>
	public enum ClipboardOperation
	{
		/// <summary>Copy to the clipboard and remove.</summary>
		Cut,
		/// <summary>Copy to the clipboard.</summary>
		Copy,
		/// <summary>Insert the clipboard's content.</summary>
		Paste,
		/// <summary>Remove without touching the clipboard.</summary>
		Delete
	}
}
