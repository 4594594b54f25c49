// Stands in for the render device a caller hands in (IxdaLio.DrariRix.IRenderGraphics): a plain
// drawing surface over the System.Drawing.Graphics of an image, device name "Image".
namespace IxdaLio.DrariRix.Host
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Text;
	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.DrariRix.Measurement;

	/// <summary>
	/// Draws on an image through GDI+. Coordinates come in <see cref="UnitType"/> units; each call maps them to
	/// pixels with the element <see cref="Transform"/>, then translate(-<see cref="Origin"/>), then a scale by
	/// <see cref="ZoomLevel"/>/100 and unit-to-pixel at the image dpi. Pens, brushes and fonts are made from the
	/// current outline, fill and text properties.
	/// </summary>
	public sealed class ImageRenderGraphics : IRenderGraphics, IDisposable
	{
		private Image image;
		private Graphics graphics;
		private Bitmap measureImage = new Bitmap(1, 1);
		private Graphics measureGraphics;
		private MeasurementUnitType unitType;
		private float dpiX;
		private float dpiY;
		private double zoomLevel = 100;
		private float opacity = 1;
		private PointF origin = PointF.Empty;
		private RectangleF renderArea = RectangleF.Empty;
		private FillMode fillMode = FillMode.Alternate;
		private Matrix transform = new Matrix();
		private bool renderShadow;
		private SizeF shadowOffset = SizeF.Empty;
		private FillProperties fillProperties = new FillProperties();
		private OutlineProperties outlineProperties = new OutlineProperties();
		private TextProperties textProperties = new TextProperties();
		private LayerFilter filter;
		private bool disposed;

		/// <summary>
		/// Creates graphics drawing on the image, with coordinates in the given unit type.
		/// </summary>
		public ImageRenderGraphics(Image image, MeasurementUnitType unitType)
		{
			if (image == null)
				throw new ArgumentNullException("image");

			this.image = image;
			this.unitType = unitType;
			dpiX = image.HorizontalResolution > 0 ? image.HorizontalResolution : 96f;
			dpiY = image.VerticalResolution > 0 ? image.VerticalResolution : 96f;
			graphics = System.Drawing.Graphics.FromImage(image);
			graphics.PageUnit = GraphicsUnit.Pixel;
			measureImage.SetResolution(dpiX, dpiY);
			measureGraphics = System.Drawing.Graphics.FromImage(measureImage);
			measureGraphics.PageUnit = GraphicsUnit.Point;
		}

		/// <summary>
		/// Gets the image drawn on.
		/// </summary>
		public Image Image
		{
			get { return image; }
		}

		#region Properties

		public Graphics Graphics { get { return graphics; } }

		public MeasurementUnitType UnitType { get { return unitType; } }

		public float DpiX { get { return dpiX; } }

		public float DpiY { get { return dpiY; } }

		public double ZoomLevel
		{
			get { return zoomLevel; }
			set
			{
				if (value <= 0)
					throw new ArgumentOutOfRangeException("value", value, "The zoom level must be greater than zero.");
				zoomLevel = value;
			}
		}

		public float Opacity
		{
			get { return opacity; }
			set { opacity = Math.Max(0f, Math.Min(1f, value)); }
		}

		public PointF Origin
		{
			get { return origin; }
			set { origin = value; }
		}

		public RectangleF RenderArea
		{
			get { return renderArea; }
			set { renderArea = value; }
		}

		public FillMode FillMode
		{
			get { return fillMode; }
			set { fillMode = value; }
		}

		public Matrix Transform
		{
			get { return transform.Clone(); }
			set
			{
				transform.Dispose();
				transform = value == null ? new Matrix() : value.Clone();
			}
		}

		public bool RenderShadow
		{
			get { return renderShadow; }
			set { renderShadow = value; }
		}

		public SizeF ShadowOffset
		{
			get { return shadowOffset; }
			set { shadowOffset = value; }
		}

		public FillProperties FillProperties
		{
			get { return fillProperties; }
			set { fillProperties.SetExternalSource(value, false); }
		}

		public OutlineProperties OutlineProperties
		{
			get { return outlineProperties; }
			set { outlineProperties.SetExternalSource(value, false); }
		}

		public TextProperties TextProperties
		{
			get { return textProperties; }
			set { textProperties.SetExternalSource(value, false); }
		}

		public LayerFilter Filter
		{
			get { return filter; }
			set { filter = value; }
		}

		#endregion

		#region State and style

		public IRenderGraphicsState SaveState()
		{
			RenderGraphicsState state = new RenderGraphicsState(this);
			state.SaveState();
			return state;
		}

		public void RestoreState(IRenderGraphicsState state)
		{
			state.RestoreState();
			if (state is IDisposable)
				(state as IDisposable).Dispose();
		}

		public void SetStyle(Style style)
		{
			if (style != null && style.SharedStyle != null)
				style = style.SharedStyle;

			FillProperties = style == null ? null : style.FillProperties;
			OutlineProperties = style == null ? null : style.OutlineProperties;
			TextProperties = style == null ? null : style.TextProperties;
		}

		public IRenderGraphics CloneFromImage(Image image)
		{
			ImageRenderGraphics clone = new ImageRenderGraphics(image, unitType);
			clone.zoomLevel = zoomLevel;
			clone.opacity = opacity;
			clone.origin = origin;
			clone.renderArea = renderArea;
			clone.fillMode = fillMode;
			clone.filter = filter;
			clone.fillProperties.SetExternalSource(fillProperties, false);
			clone.outlineProperties.SetExternalSource(outlineProperties, false);
			clone.textProperties.SetExternalSource(textProperties, false);
			return clone;
		}

		/// <summary>
		/// True when the render area is empty (no culling) or the rectangle, moved by the element transform, touches it.
		/// </summary>
		public bool IsVisible(RectangleF rect)
		{
			if (renderArea.IsEmpty)
				return true;

			PointF[] corners = { rect.Location, new PointF(rect.Right, rect.Top), new PointF(rect.Right, rect.Bottom), new PointF(rect.Left, rect.Bottom) };
			transform.TransformPoints(corners);
			RectangleF bounds = Bounds(corners);
			return bounds.Left <= renderArea.Right && bounds.Right >= renderArea.Left
				&& bounds.Top <= renderArea.Bottom && bounds.Bottom >= renderArea.Top;
		}

		#endregion

		#region Draw

		// Outlines are drawn in a pre-scaled space where one unit is about one pixel at 100% zoom (see Prepare):
		// GDI+ sizes line caps in pen widths of at least one world unit, far too big for inch or metre units.

		public void DrawArc(RectangleF rect, float startAngle, float sweepAngle)
		{
			using (Pen pen = Prepare()) graphics.DrawArc(pen, S(rect), startAngle, sweepAngle);
		}

		public void DrawBezier(PointF pt1, PointF pt2, PointF pt3, PointF pt4)
		{
			using (Pen pen = Prepare()) graphics.DrawBezier(pen, S(pt1), S(pt2), S(pt3), S(pt4));
		}

		public void DrawBeziers(PointF[] points)
		{
			using (Pen pen = Prepare()) graphics.DrawBeziers(pen, S(points));
		}

		public void DrawClosedCurve(PointF[] points, float tension)
		{
			using (Pen pen = Prepare()) graphics.DrawClosedCurve(pen, S(points), tension, fillMode);
		}

		public void DrawCurve(PointF[] points, float tension)
		{
			using (Pen pen = Prepare()) graphics.DrawCurve(pen, S(points), tension);
		}

		public void DrawEllipse(RectangleF rect)
		{
			using (Pen pen = Prepare()) graphics.DrawEllipse(pen, S(rect));
		}

		public void DrawLine(PointF pt1, PointF pt2)
		{
			using (Pen pen = Prepare()) graphics.DrawLine(pen, S(pt1), S(pt2));
		}

		public void DrawLines(PointF[] points)
		{
			using (Pen pen = Prepare()) graphics.DrawLines(pen, S(points));
		}

		public void DrawPath(GraphicsPath path)
		{
			using (Pen pen = Prepare())
			using (GraphicsPath scaled = (GraphicsPath)path.Clone())
			using (Matrix m = new Matrix())
			{
				float k = PixelsPerUnit();
				m.Scale(k, k);
				scaled.Transform(m);
				graphics.DrawPath(pen, scaled);
			}
		}

		public void DrawPie(RectangleF rect, float startAngle, float sweepAngle)
		{
			rect = S(rect);
			using (Pen pen = Prepare()) graphics.DrawPie(pen, rect.X, rect.Y, rect.Width, rect.Height, startAngle, sweepAngle);
		}

		public void DrawPolygon(PointF[] points)
		{
			using (Pen pen = Prepare()) graphics.DrawPolygon(pen, S(points));
		}

		public void DrawRectangle(RectangleF rect)
		{
			rect = S(rect);
			using (Pen pen = Prepare()) graphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
		}

		#endregion

		#region Fill

		public void FillClosedCurve(PointF[] points, float tension)
		{
			ApplyTransform();
			using (Brush brush = CreateBrush(Bounds(points))) graphics.FillClosedCurve(brush, points, fillMode, tension);
		}

		public void FillEllipse(RectangleF rect)
		{
			ApplyTransform();
			using (Brush brush = CreateBrush(rect)) graphics.FillEllipse(brush, rect);
		}

		public void FillPath(GraphicsPath path)
		{
			ApplyTransform();
			using (Brush brush = CreateBrush(path.GetBounds())) graphics.FillPath(brush, path);
		}

		public void FillPie(RectangleF rect, float startAngle, float sweepAngle)
		{
			ApplyTransform();
			using (Brush brush = CreateBrush(rect)) graphics.FillPie(brush, rect.X, rect.Y, rect.Width, rect.Height, startAngle, sweepAngle);
		}

		public void FillPolygon(PointF[] points)
		{
			ApplyTransform();
			using (Brush brush = CreateBrush(Bounds(points))) graphics.FillPolygon(brush, points, fillMode);
		}

		public void FillRectangle(RectangleF rect)
		{
			ApplyTransform();
			using (Brush brush = CreateBrush(rect)) graphics.FillRectangle(brush, rect);
		}

		#endregion

		#region Images

		public void DrawImage(Image image, RectangleF destRect, bool highQualityInterpolation)
		{
			DrawImage(image, destRect, highQualityInterpolation, 1f);
		}

		public void DrawImage(Image image, RectangleF destRect, bool highQualityInterpolation, float opacity)
		{
			if (image == null || renderShadow)
				return;

			// Images are drawn in the pre-scaled space (one unit about one pixel at 100% zoom), through the
			// whole-pixel rectangle overload: libgdiplus draws nothing through the parallelogram overload.
			float k = PixelsPerUnit();
			ApplyTransform(k);
			graphics.InterpolationMode = highQualityInterpolation ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
			Rectangle dest = Rectangle.Round(new RectangleF(destRect.X * k, destRect.Y * k, destRect.Width * k, destRect.Height * k));
			using (ImageAttributes attributes = new ImageAttributes())
			{
				ColorMatrix matrix = new ColorMatrix();
				matrix.Matrix33 = opacity * this.opacity;
				attributes.SetColorMatrix(matrix);
				graphics.DrawImage(image, dest, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
			}
		}

		public void DrawUnscaledImage(Image image, PointF destLocation)
		{
			DrawUnscaledImage(image, destLocation, 1f);
		}

		/// <summary>
		/// Draws the image at its own physical size (pixels at its own resolution), converted to <see cref="UnitType"/>.
		/// </summary>
		public void DrawUnscaledImage(Image image, PointF destLocation, float opacity)
		{
			if (image == null)
				return;

			float resX = image.HorizontalResolution > 0 ? image.HorizontalResolution : dpiX;
			float resY = image.VerticalResolution > 0 ? image.VerticalResolution : dpiY;
			float width = (float)MeasurementUnit.ConvertValue(image.Width / resX, MeasurementUnitType.Inch, unitType);
			float height = (float)MeasurementUnit.ConvertValue(image.Height / resY, MeasurementUnitType.Inch, unitType);
			DrawImage(image, new RectangleF(destLocation, new SizeF(width, height)), false, opacity);
		}

		#endregion

		#region Text

		public void DrawString(string text, RectangleF layoutRect)
		{
			if (string.IsNullOrEmpty(text))
				return;

			layoutRect = ApplyMargins(layoutRect);
			if (layoutRect.Width <= 0 || layoutRect.Height <= 0)
				return;

			// Text is laid out in a pre-scaled space where one unit is about one pixel at 100% zoom: GDI+ lays
			// out text poorly at the tiny sizes of inch or metre world units.
			float k = PixelsPerUnit();
			ApplyTransform(k);
			RectangleF scaledRect = new RectangleF(layoutRect.X * k, layoutRect.Y * k, layoutRect.Width * k, layoutRect.Height * k);
			Color background = textProperties.BackgroundColor;
			if (!renderShadow && !background.IsEmpty && background.A > 0)
			{
				using (Brush back = new SolidBrush(Fade(background)))
					graphics.FillRectangle(back, scaledRect);
			}

			using (Font font = CreateFont(k))
			using (StringFormat format = textProperties.GetStringFormat())
			using (Brush brush = new SolidBrush(TextColor()))
			{
				graphics.TextRenderingHint = textProperties.EnableAntialiasing ? TextRenderingHint.AntiAlias : TextRenderingHint.SingleBitPerPixelGridFit;
				graphics.DrawString(text, font, brush, scaledRect, format);
			}
		}

		/// <summary>
		/// Draws the text outline stretched so that its bounds fill the rectangle.
		/// </summary>
		public void DrawScaledString(string text, RectangleF layoutRect)
		{
			if (string.IsNullOrEmpty(text) || layoutRect.Width <= 0 || layoutRect.Height <= 0)
				return;

			ApplyTransform();
			Font source = textProperties.Font ?? SystemFonts.DefaultFont;
			using (GraphicsPath path = new GraphicsPath())
			using (StringFormat format = textProperties.GetStringFormat())
			using (Brush brush = new SolidBrush(TextColor()))
			{
				path.AddString(text, source.FontFamily, (int)source.Style, 100f, PointF.Empty, format);
				RectangleF bounds = path.GetBounds();
				if (bounds.Width <= 0 || bounds.Height <= 0)
					return;

				using (Matrix fit = new Matrix())
				{
					fit.Translate(layoutRect.X, layoutRect.Y);
					fit.Scale(layoutRect.Width / bounds.Width, layoutRect.Height / bounds.Height);
					fit.Translate(-bounds.X, -bounds.Y);
					path.Transform(fit);
				}
				graphics.SmoothingMode = textProperties.EnableAntialiasing ? SmoothingMode.AntiAlias : SmoothingMode.None;
				graphics.FillPath(brush, path);
			}
		}

		public SizeF MeasureString(string text)
		{
			using (StringFormat format = textProperties.GetStringFormat())
				return FromPoints(measureGraphics.MeasureString(text, textProperties.Font ?? SystemFonts.DefaultFont, PointF.Empty, format));
		}

		public SizeF MeasureString(string text, float maxWidth)
		{
			float width = (float)MeasurementUnit.ConvertValue(maxWidth, unitType, MeasurementUnitType.Point);
			using (StringFormat format = textProperties.GetStringFormat())
				return FromPoints(measureGraphics.MeasureString(text, textProperties.Font ?? SystemFonts.DefaultFont, new SizeF(width, float.MaxValue), format));
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Sets the GDI+ transform: element transform, shadow offset, translate(-Origin), then zoom and unit-to-pixel scale.
		/// </summary>
		private void ApplyTransform()
		{
			ApplyTransform(1f);
		}

		/// <summary>
		/// Sets the GDI+ transform for coordinates given multiplied by <paramref name="prescale"/>.
		/// </summary>
		private void ApplyTransform(float prescale)
		{
			double inchesPerUnit = MeasurementUnit.ConvertValueToInch(1, unitType);
			float zoom = (float)(zoomLevel / 100.0);
			using (Matrix m = transform.Clone())
			{
				if (prescale != 1f)
					m.Scale(1f / prescale, 1f / prescale, MatrixOrder.Prepend);
				if (renderShadow)
					m.Translate(shadowOffset.Width, shadowOffset.Height, MatrixOrder.Append);
				m.Translate(-origin.X, -origin.Y, MatrixOrder.Append);
				m.Scale((float)(inchesPerUnit * dpiX) * zoom, (float)(inchesPerUnit * dpiY) * zoom, MatrixOrder.Append);
				graphics.Transform = m;
			}
		}

		/// <summary>
		/// Applies the transform and makes a pen from the outline properties.
		/// </summary>
		private Pen Prepare()
		{
			float k = PixelsPerUnit();
			ApplyTransform(k);
			OutlineProperties o = outlineProperties;
			Color color = renderShadow ? o.ShadowColor : o.Color;
			if (!renderShadow && filter != null && !filter.ForegroundColor.IsEmpty)
				color = filter.ForegroundColor;

			LineWeight weight = o.Weight;
			float width = weight.IsEmpty ? 0f : (float)MeasurementUnit.ConvertValue(weight.Weight, unitType) * k;
			Pen pen = new Pen(Fade(color), width);
			switch (o.DashStyle)
			{
				case LineDashStyle.Dash: pen.DashStyle = DashStyle.Dash; break;
				case LineDashStyle.Dot: pen.DashStyle = DashStyle.Dot; break;
			}
			pen.LineJoin = o.JoinStyle == LineJoinStyle.Round ? LineJoin.Round : LineJoin.Miter;
			if (o.CompoundStyle == LineCompoundStyle.TwoLines)
				pen.CompoundArray = new float[] { 0f, 1f / 3f, 2f / 3f, 1f };
			if (!weight.IsEmpty)
			{
				ZoomLevel zoom = new ZoomLevel(zoomLevel);
				if (o.StartCap.Style != LineCapStyle.None && o.StartCap.Style != LineCapStyle.Flat)
					pen.CustomStartCap = o.StartCap.GetCustomLineCap(zoom, weight.Weight);
				if (o.EndCap.Style != LineCapStyle.None && o.EndCap.Style != LineCapStyle.Flat)
					pen.CustomEndCap = o.EndCap.GetCustomLineCap(zoom, weight.Weight);
			}
			graphics.SmoothingMode = o.EnableAntialiasing ? SmoothingMode.AntiAlias : SmoothingMode.None;
			return pen;
		}

		/// <summary>
		/// Makes a brush from the fill properties for a figure with the given bounds.
		/// </summary>
		private Brush CreateBrush(RectangleF bounds)
		{
			FillProperties f = fillProperties;
			graphics.SmoothingMode = outlineProperties.EnableAntialiasing ? SmoothingMode.AntiAlias : SmoothingMode.None;
			if (renderShadow)
				return new SolidBrush(Fade(f.ShadowColor));

			Color color = f.Color;
			Color endColor = f.EndColor;
			if (filter != null && !filter.BackgroundColor.IsEmpty)
				color = endColor = filter.BackgroundColor;
			color = Fade(color);
			endColor = Fade(endColor);

			switch (f.Type)
			{
				case FillType.Hatch:
					if (f.HatchType != HatchType.None && Enum.IsDefined(typeof(HatchStyle), (int)f.HatchType))
						return new HatchBrush((HatchStyle)(int)f.HatchType, color, endColor);
					break;

				case FillType.Gradient:
					if (bounds.Width > 0 && bounds.Height > 0 && f.GradientType != GradientType.None)
						return CreateGradientBrush(f.GradientType, bounds, color, endColor, f.EnableGammaCorrection);
					break;

				case FillType.Image:
					Image fillImage = f.Image == null ? null : f.Image.Image;
					if (fillImage != null && bounds.Width > 0 && bounds.Height > 0)
						return CreateTextureBrush(fillImage, f.ImageWrapMode, bounds);
					break;
			}
			return new SolidBrush(color);
		}

		private static Brush CreateGradientBrush(GradientType type, RectangleF bounds, Color color, Color endColor, bool gamma)
		{
			if (type == GradientType.Center)
			{
				GraphicsPath path = new GraphicsPath();
				path.AddEllipse(bounds);
				PathGradientBrush radial = new PathGradientBrush(path);
				radial.CenterColor = color;
				radial.SurroundColors = new Color[] { endColor };
				path.Dispose();
				return radial;
			}

			float angle = 0f;
			switch (type)
			{
				case GradientType.TopBottom: case GradientType.HorizontalCenter: angle = 90f; break;
				case GradientType.DiagonalLeft: angle = 45f; break;
				case GradientType.DiagonalRight: angle = 135f; break;
			}
			LinearGradientBrush linear = new LinearGradientBrush(bounds, color, endColor, angle);
			linear.GammaCorrection = gamma;
			if (type == GradientType.HorizontalCenter || type == GradientType.VerticalCenter)
				linear.SetBlendTriangularShape(0.5f);
			return linear;
		}

		/// <summary>
		/// An image brush: tiled at the image's own physical size, or stretched over the bounds for Scaled.
		/// </summary>
		private Brush CreateTextureBrush(Image fillImage, ImageWrapMode wrapMode, RectangleF bounds)
		{
			WrapMode mode = wrapMode == ImageWrapMode.Scaled ? WrapMode.Clamp : (WrapMode)(int)wrapMode;
			TextureBrush brush = new TextureBrush(fillImage, mode);
			brush.TranslateTransform(bounds.X, bounds.Y);
			if (wrapMode == ImageWrapMode.Scaled)
			{
				brush.ScaleTransform(bounds.Width / fillImage.Width, bounds.Height / fillImage.Height);
			}
			else
			{
				float resX = fillImage.HorizontalResolution > 0 ? fillImage.HorizontalResolution : dpiX;
				float resY = fillImage.VerticalResolution > 0 ? fillImage.VerticalResolution : dpiY;
				brush.ScaleTransform((float)MeasurementUnit.ConvertValue(1.0 / resX, MeasurementUnitType.Inch, unitType),
					(float)MeasurementUnit.ConvertValue(1.0 / resY, MeasurementUnitType.Inch, unitType));
			}
			return brush;
		}

		/// <summary>
		/// The number of pixels in one <see cref="UnitType"/> unit at 100% zoom.
		/// </summary>
		private float PixelsPerUnit()
		{
			return (float)(MeasurementUnit.ConvertValueToInch(1, unitType) * dpiX);
		}

		/// <summary>
		/// A font of the text properties sized in world units (<see cref="UnitType"/> units times <paramref name="prescale"/>),
		/// so that it follows zoom and transform.
		/// </summary>
		private Font CreateFont(float prescale)
		{
			Font font = textProperties.Font ?? SystemFonts.DefaultFont;
			float size = (float)MeasurementUnit.ConvertValue(font.SizeInPoints, MeasurementUnitType.Point, unitType) * prescale;
			return new Font(font.FontFamily, size, font.Style, GraphicsUnit.World);
		}

		private Color TextColor()
		{
			if (renderShadow)
				return Fade(textProperties.ShadowColor);
			if (filter != null && !filter.ForegroundColor.IsEmpty)
				return Fade(filter.ForegroundColor);
			return Fade(textProperties.Color);
		}

		/// <summary>
		/// Applies the current opacity to a color's alpha.
		/// </summary>
		private Color Fade(Color color)
		{
			if (opacity >= 1f)
				return color;
			return Color.FromArgb((int)Math.Round(color.A * opacity), color);
		}

		/// <summary>
		/// Cuts the text margins off the layout rectangle (absolute margins in units, relative in percent of the size).
		/// </summary>
		private RectangleF ApplyMargins(RectangleF rect)
		{
			Margins2DExtended margins = textProperties.Margins;
			if (margins == null || margins.IsEmpty)
				return rect;

			float left = Margin(margins.Left, rect.Width);
			float top = Margin(margins.Top, rect.Height);
			float right = Margin(margins.Right, rect.Width);
			float bottom = Margin(margins.Bottom, rect.Height);
			if (left + right >= rect.Width || top + bottom >= rect.Height)
				return RectangleF.Empty;

			return new RectangleF(rect.X + left, rect.Y + top, rect.Width - left - right, rect.Height - top - bottom);
		}

		private float Margin(MeasurementUnitExtended margin, float length)
		{
			if (margin.IsAbsoluteValue)
				return (float)MeasurementUnit.ConvertValue(margin.AbsoluteValue, unitType);
			return (float)margin.RelativeValue.Value * length / 100;
		}

		private PointF S(PointF point)
		{
			float k = PixelsPerUnit();
			return new PointF(point.X * k, point.Y * k);
		}

		private PointF[] S(PointF[] points)
		{
			PointF[] scaled = new PointF[points.Length];
			for (int i = 0; i < points.Length; i++)
				scaled[i] = S(points[i]);
			return scaled;
		}

		private RectangleF S(RectangleF rect)
		{
			float k = PixelsPerUnit();
			return new RectangleF(rect.X * k, rect.Y * k, rect.Width * k, rect.Height * k);
		}

		private SizeF FromPoints(SizeF size)
		{
			return new SizeF((float)MeasurementUnit.ConvertValue(size.Width, MeasurementUnitType.Point, unitType),
				(float)MeasurementUnit.ConvertValue(size.Height, MeasurementUnitType.Point, unitType));
		}

		private static RectangleF Bounds(PointF[] points)
		{
			if (points == null || points.Length == 0)
				return RectangleF.Empty;

			float left = points[0].X, top = points[0].Y, right = left, bottom = top;
			foreach (PointF p in points)
			{
				left = Math.Min(left, p.X);
				top = Math.Min(top, p.Y);
				right = Math.Max(right, p.X);
				bottom = Math.Max(bottom, p.Y);
			}
			return RectangleF.FromLTRB(left, top, right, bottom);
		}

		#endregion

		/// <summary>
		/// Releases the GDI+ graphics, the transform and the style properties. The image stays with its owner.
		/// </summary>
		public void Dispose()
		{
			if (disposed)
				return;

			disposed = true;
			graphics.Dispose();
			measureGraphics.Dispose();
			measureImage.Dispose();
			transform.Dispose();
			fillProperties.Dispose();
			outlineProperties.Dispose();
			textProperties.Dispose();
		}
	}
}
