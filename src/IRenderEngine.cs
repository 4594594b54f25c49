namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Defines a rendering engine: the device that documents, pages, layers and elements render through.
	/// A host hands in the implementation.
	/// </summary>
	public interface IRenderEngine
	{
		/// <summary>
		/// Gets the graphics that drawing calls go to.
		/// </summary>
		IRenderGraphics Graphics { get; }

		/// <summary>
		/// Gets the name of the device, such as "Screen" or "Printer", that decides visibility through <see cref="RenderVisibility"/>.
		/// </summary>
		string DeviceName { get; }

		/// <summary>
		/// Gets or sets whether selection attributes of elements are rendered.
		/// </summary>
		bool RenderSelectionAttributes { get; set; }

		/// <summary>
		/// Gets the object being rendered: the last one passed to <see cref="OnStartRendering"/> and not yet finished.
		/// </summary>
		BaseObject CurrentObject { get; }

		/// <summary>
		/// Creates an engine of the same kind that draws on other graphics.
		/// </summary>
		IRenderEngine CloneEngine(IRenderGraphics graphics);

		/// <summary>
		/// Called by an object when it starts rendering itself.
		/// </summary>
		void OnStartRendering(BaseObject obj);

		/// <summary>
		/// Called by an object when it has finished rendering itself.
		/// </summary>
		void OnFinishRendering(BaseObject obj);
	}
}
