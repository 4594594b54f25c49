namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Defines a saved state of an <see cref="IRenderGraphics"/>: styles, transform, zoom, origin, area and opacity.
	/// </summary>
	public interface IRenderGraphicsState
	{
		/// <summary>
		/// Gets the graphics whose state is kept.
		/// </summary>
		IRenderGraphics Graphics { get; }

		/// <summary>
		/// Saves the whole state of the graphics.
		/// </summary>
		void SaveState();

		/// <summary>
		/// Puts the saved state back into the graphics.
		/// </summary>
		void RestoreState();

		/// <summary>
		/// Saves the fill properties of the graphics.
		/// </summary>
		void SaveFillProperties();

		/// <summary>
		/// Puts the saved fill properties back.
		/// </summary>
		void RestoreFillProperties();

		/// <summary>
		/// Saves the outline properties of the graphics.
		/// </summary>
		void SaveOutlineProperties();

		/// <summary>
		/// Puts the saved outline properties back.
		/// </summary>
		void RestoreOutlineProperties();

		/// <summary>
		/// Saves the text properties of the graphics.
		/// </summary>
		void SaveTextProperties();

		/// <summary>
		/// Puts the saved text properties back.
		/// </summary>
		void RestoreTextProperties();
	}
}
