namespace IxdaLio.DrariRix
{
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using IxdaLio.DrariRix.Measurement;

	/// <summary>
	/// Defines the drawing surface of an <see cref="IRenderEngine"/>. All coordinates are in <see cref="UnitType"/> units;
	/// outlines use <see cref="OutlineProperties"/>, fills <see cref="FillProperties"/> and text <see cref="TextProperties"/>.
	/// A host hands in the implementation.
	/// </summary>
	public interface IRenderGraphics
	{
		/// <summary>
		/// Gets the GDI+ graphics underneath, or null when there is none.
		/// </summary>
		Graphics Graphics { get; }

		/// <summary>
		/// Gets the unit type of all coordinates passed to the drawing methods.
		/// </summary>
		MeasurementUnitType UnitType { get; }

		/// <summary>
		/// Gets the horizontal resolution as dots per inch.
		/// </summary>
		float DpiX { get; }

		/// <summary>
		/// Gets the vertical resolution as dots per inch.
		/// </summary>
		float DpiY { get; }

		/// <summary>
		/// Gets or sets the zoom level in percent.
		/// </summary>
		double ZoomLevel { get; set; }

		/// <summary>
		/// Gets or sets the opacity, from 0 (transparent) to 1 (opaque).
		/// </summary>
		float Opacity { get; set; }

		/// <summary>
		/// Gets or sets the point of the page shown at the top left corner.
		/// </summary>
		PointF Origin { get; set; }

		/// <summary>
		/// Gets or sets the visible area, in <see cref="UnitType"/> units.
		/// </summary>
		RectangleF RenderArea { get; set; }

		/// <summary>
		/// Gets or sets how the interior of closed figures is filled.
		/// </summary>
		FillMode FillMode { get; set; }

		/// <summary>
		/// Gets or sets the world transformation. The getter returns a copy and the setter copies the matrix,
		/// so callers may dispose what they pass and receive.
		/// </summary>
		Matrix Transform { get; set; }

		/// <summary>
		/// Gets or sets whether shadows are drawn.
		/// </summary>
		bool RenderShadow { get; set; }

		/// <summary>
		/// Gets or sets the offset of shadows.
		/// </summary>
		SizeF ShadowOffset { get; set; }

		/// <summary>
		/// Gets or sets the fill properties used by the fill methods. Setting them makes them the external source of the current ones.
		/// </summary>
		FillProperties FillProperties { get; set; }

		/// <summary>
		/// Gets or sets the outline properties used by the draw methods. Setting them makes them the external source of the current ones.
		/// </summary>
		OutlineProperties OutlineProperties { get; set; }

		/// <summary>
		/// Gets or sets the text properties used by the string methods. Setting them makes them the external source of the current ones.
		/// </summary>
		TextProperties TextProperties { get; set; }

		/// <summary>
		/// Gets or sets the layer filter applied to colors.
		/// </summary>
		LayerFilter Filter { get; set; }

		/// <summary>
		/// Saves the current state.
		/// </summary>
		IRenderGraphicsState SaveState();

		/// <summary>
		/// Puts a saved state back.
		/// </summary>
		void RestoreState(IRenderGraphicsState state);

		/// <summary>
		/// Makes the fill, outline and text properties of the style the current ones.
		/// </summary>
		void SetStyle(Style style);

		/// <summary>
		/// Creates graphics of the same kind that draw on the image.
		/// </summary>
		IRenderGraphics CloneFromImage(Image image);

		/// <summary>
		/// Gets whether any part of the rectangle lies in the visible area.
		/// </summary>
		bool IsVisible(RectangleF rect);

		/// <summary>Draws an arc of the ellipse bounded by the rectangle.</summary>
		void DrawArc(RectangleF rect, float startAngle, float sweepAngle);

		/// <summary>Draws a cubic bezier curve.</summary>
		void DrawBezier(PointF pt1, PointF pt2, PointF pt3, PointF pt4);

		/// <summary>Draws a series of cubic bezier curves (3n+1 points).</summary>
		void DrawBeziers(PointF[] points);

		/// <summary>Draws a closed cardinal spline.</summary>
		void DrawClosedCurve(PointF[] points, float tension);

		/// <summary>Draws a cardinal spline.</summary>
		void DrawCurve(PointF[] points, float tension);

		/// <summary>Draws an ellipse.</summary>
		void DrawEllipse(RectangleF rect);

		/// <summary>Draws an image scaled to the rectangle.</summary>
		void DrawImage(Image image, RectangleF destRect, bool highQualityInterpolation);

		/// <summary>Draws an image scaled to the rectangle with the given opacity.</summary>
		void DrawImage(Image image, RectangleF destRect, bool highQualityInterpolation, float opacity);

		/// <summary>Draws a line.</summary>
		void DrawLine(PointF pt1, PointF pt2);

		/// <summary>Draws connected lines.</summary>
		void DrawLines(PointF[] points);

		/// <summary>Draws a graphics path.</summary>
		void DrawPath(GraphicsPath path);

		/// <summary>Draws a pie.</summary>
		void DrawPie(RectangleF rect, float startAngle, float sweepAngle);

		/// <summary>Draws a polygon.</summary>
		void DrawPolygon(PointF[] points);

		/// <summary>Draws a rectangle.</summary>
		void DrawRectangle(RectangleF rect);

		/// <summary>Draws text stretched to fill the rectangle.</summary>
		void DrawScaledString(string text, RectangleF layoutRect);

		/// <summary>Draws text wrapped in the rectangle.</summary>
		void DrawString(string text, RectangleF layoutRect);

		/// <summary>Draws an image at its own size.</summary>
		void DrawUnscaledImage(Image image, PointF destLocation);

		/// <summary>Draws an image at its own size with the given opacity.</summary>
		void DrawUnscaledImage(Image image, PointF destLocation, float opacity);

		/// <summary>Fills a closed cardinal spline.</summary>
		void FillClosedCurve(PointF[] points, float tension);

		/// <summary>Fills an ellipse.</summary>
		void FillEllipse(RectangleF rect);

		/// <summary>Fills a graphics path.</summary>
		void FillPath(GraphicsPath path);

		/// <summary>Fills a pie.</summary>
		void FillPie(RectangleF rect, float startAngle, float sweepAngle);

		/// <summary>Fills a polygon.</summary>
		void FillPolygon(PointF[] points);

		/// <summary>Fills a rectangle.</summary>
		void FillRectangle(RectangleF rect);

		/// <summary>Measures text in <see cref="UnitType"/> units.</summary>
		SizeF MeasureString(string text);

		/// <summary>Measures text wrapped at the given width, in <see cref="UnitType"/> units.</summary>
		SizeF MeasureString(string text, float maxWidth);
	}
}
