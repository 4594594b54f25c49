// Stands in for the render engine a caller hands in (IxdaLio.DrariRix.IRenderEngine): a plain device
// named "Image" over an IRenderGraphics, plus a helper that renders a Page to a bitmap or PNG file.
namespace IxdaLio.DrariRix.Host
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Imaging;
	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.DrariRix.Measurement;

	/// <summary>
	/// A render engine over an <see cref="IRenderGraphics"/> (normally an <see cref="ImageRenderGraphics"/>).
	/// It keeps the stack of objects being rendered, so <see cref="CurrentObject"/> is the innermost one.
	/// </summary>
	public sealed class ImageRenderEngine : IRenderEngine
	{
		/// <summary>
		/// The device name of this engine.
		/// </summary>
		public const string ImageDeviceName = "Image";

		private IRenderGraphics graphics;
		private string deviceName;
		private bool renderSelectionAttributes;
		private List<BaseObject> renderingStack = new List<BaseObject>();

		/// <summary>
		/// Creates an engine named "Image" drawing on the graphics.
		/// </summary>
		public ImageRenderEngine(IRenderGraphics graphics)
			: this(graphics, ImageDeviceName)
		{
		}

		/// <summary>
		/// Creates an engine with the given device name drawing on the graphics.
		/// </summary>
		public ImageRenderEngine(IRenderGraphics graphics, string deviceName)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics");

			this.graphics = graphics;
			this.deviceName = deviceName ?? ImageDeviceName;
		}

		public IRenderGraphics Graphics
		{
			get { return graphics; }
		}

		public string DeviceName
		{
			get { return deviceName; }
		}

		public bool RenderSelectionAttributes
		{
			get { return renderSelectionAttributes; }
			set { renderSelectionAttributes = value; }
		}

		public BaseObject CurrentObject
		{
			get { return renderingStack.Count == 0 ? null : renderingStack[renderingStack.Count - 1]; }
		}

		/// <summary>
		/// Gets how many objects are being rendered (the depth of the stack).
		/// </summary>
		public int RenderingDepth
		{
			get { return renderingStack.Count; }
		}

		public IRenderEngine CloneEngine(IRenderGraphics graphics)
		{
			ImageRenderEngine clone = new ImageRenderEngine(graphics, deviceName);
			clone.renderSelectionAttributes = renderSelectionAttributes;
			return clone;
		}

		public void OnStartRendering(BaseObject obj)
		{
			renderingStack.Add(obj);
		}

		/// <summary>
		/// Pops the object and anything started after it that was not finished.
		/// </summary>
		public void OnFinishRendering(BaseObject obj)
		{
			int index = renderingStack.LastIndexOf(obj);
			if (index >= 0)
				renderingStack.RemoveRange(index, renderingStack.Count - index);
		}
	}

	/// <summary>
	/// Renders a page to a bitmap through <see cref="ImageRenderEngine"/> and <see cref="ImageRenderGraphics"/>.
	/// </summary>
	public static class PageImageRenderer
	{
		/// <summary>
		/// Renders the page at 100% zoom and 96 dpi and saves it as a PNG file.
		/// </summary>
		public static void RenderToPng(Page page, string fileName)
		{
			RenderToPng(page, fileName, 96f, 100);
		}

		/// <summary>
		/// Renders the page at the given dpi and zoom level (percent) and saves it as a PNG file.
		/// </summary>
		public static void RenderToPng(Page page, string fileName, float dpi, double zoomLevel)
		{
			using (Bitmap bitmap = Render(page, dpi, zoomLevel))
				bitmap.Save(fileName, ImageFormat.Png);
		}

		/// <summary>
		/// Renders the page into a new bitmap sized from the page display size, the dpi and the zoom level (percent).
		/// The render area is the page display rectangle, the origin its top left corner, the background white.
		/// </summary>
		public static Bitmap Render(Page page, float dpi, double zoomLevel)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			if (dpi <= 0)
				throw new ArgumentOutOfRangeException("dpi", dpi, "The dpi must be greater than zero.");
			if (zoomLevel <= 0)
				throw new ArgumentOutOfRangeException("zoomLevel", zoomLevel, "The zoom level must be greater than zero.");

			MeasurementUnitType unitType = page.PageUnitType;
			Rectangle2D display = page.DisplayRectangle;
			double zoom = zoomLevel / 100.0;
			int width = Math.Max(1, (int)Math.Ceiling(display.Width.Inch * dpi * zoom));
			int height = Math.Max(1, (int)Math.Ceiling(display.Height.Inch * dpi * zoom));

			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			bitmap.SetResolution(dpi, dpi);
			try
			{
				using (ImageRenderGraphics graphics = new ImageRenderGraphics(bitmap, unitType))
				{
					graphics.Graphics.Clear(Color.White);
					RectangleF area = display.ToRectangleF(unitType);
					graphics.RenderArea = area;
					graphics.Origin = area.Location;
					graphics.ZoomLevel = zoomLevel;

					ImageRenderEngine engine = new ImageRenderEngine(graphics);
					engine.RenderSelectionAttributes = false;
					page.Render(engine);
				}
			}
			catch
			{
				bitmap.Dispose();
				throw;
			}
			return bitmap;
		}
	}
}
