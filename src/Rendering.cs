using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Implements the rendering (drawing).
	/// </summary>
	public sealed class Rendering
	{
		#region Private Fields

		internal static TextProperties WatermarkTextProperties;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialize class <see cref="IxdaLio.DrariRix.Rendering"/>.
		/// </summary>
		static Rendering()
		{
			// These shared watermark text settings are created once per process and used by every
			// render.
			WatermarkTextProperties = new TextProperties();
			WatermarkTextProperties.ResetFont();
			WatermarkTextProperties.HorizontalAlignment = StringAlignment.Far;
			WatermarkTextProperties.VerticalAlignment = VerticalAlignment.Bottom;
			WatermarkTextProperties.Trimming = StringTrimming.Character;
			// The watermark color and its shadow are partly transparent, so content under the
			// watermark stays visible.
			WatermarkTextProperties.Color = Color.FromArgb(65, 0, 0, 175);
			WatermarkTextProperties.ShadowColor = Color.FromArgb(75, 200, 200, 200);
			WatermarkTextProperties.BackgroundColor = System.Drawing.Color.Empty;
			WatermarkTextProperties.Margins = IxdaLio.DrariRix.Geometry2D.Margins2DExtended.Empty;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="IxdaLio.DrariRix.Rendering"/>.
		/// </summary>
		private Rendering()
		{
		}

		#endregion

		#region Methods

		#region Public Static Methods

		// Arcs

		/// <summary>
		/// Draws an arc.
		/// </summary>
		public static void DrawArc(IRenderEngine engine, Rectangle2D rect, float startAngle, float sweepAngle)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			// Every drawing call follows the same order: document units to page units, then page
			// units to the graphics unit. Skipping a step would place shapes in the wrong space.
			rect = WorldToPage(engine, rect);

			engine.Graphics.DrawArc(ToGraphicsUnit(engine, rect), startAngle, sweepAngle);
		}

		// Beziers

		/// <summary>
		/// Draws a Bezier spline defined by the end points and control points.
		/// </summary>
		/// <param name="engine">Rendering engine.</param>
		/// <param name="pt1">End point1.</param>
		/// <param name="pt2">Control point1.</param>
		/// <param name="pt3">Control point2.</param>
		/// <param name="pt4">End point2.</param>
		public static void DrawBezier(IRenderEngine engine, Point2D pt1, Point2D pt2, Point2D pt3, Point2D pt4)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			pt1 = WorldToPage(engine, pt1);
			pt2 = WorldToPage(engine, pt2);
			pt3 = WorldToPage(engine, pt3);
			pt4 = WorldToPage(engine, pt4);

			// All four points must go through the same conversion, or the control points would be
			// misplaced against the end points.
			engine.Graphics.DrawBezier(ToGraphicsUnit(engine, pt1), ToGraphicsUnit(engine, pt2), ToGraphicsUnit(engine, pt3), ToGraphicsUnit(engine, pt4));
		}

		/// <summary>
		/// Draws a series of Bezier splines from an array of points.
		/// </summary>
		public static void DrawBeziers(IRenderEngine engine, Point2D[] points)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}
			// The array is converted as a whole. The count rules of the underlying Beziers call
			// still apply to the result.
			points = WorldToPage(engine, points);

			engine.Graphics.DrawBeziers(ToGraphicsUnit(engine, points));
		}

		// Curves

		/// <summary>
		/// Draws a closed curve defined by an array of points.
		/// </summary>
		public static void DrawClosedCurve(IRenderEngine engine, Point2D[] points, float tension)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}
			points = WorldToPage(engine, points);

			engine.Graphics.DrawClosedCurve(ToGraphicsUnit(engine, points), tension);
		}

		/// <summary>
		/// Draws a curve defined by an array of points.
		/// </summary>
		public static void DrawCurve(IRenderEngine engine, Point2D[] points, float tension)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}
			points = WorldToPage(engine, points);

			engine.Graphics.DrawCurve(ToGraphicsUnit(engine, points), tension);
		}

		// Ellipses

		/// <summary>
		/// Draws an ellipse specified by a bounding rectangle.
		/// </summary>
		public static void DrawEllipse(IRenderEngine engine, Rectangle2D rect)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			rect = WorldToPage(engine, rect);

			engine.Graphics.DrawEllipse(ToGraphicsUnit(engine, rect));
		}

		// Geometry

		/// <summary>
		/// Renders the outline of specified primitive.
		/// </summary>
		public static void DrawGeometryPrimitive(IRenderEngine engine, IGeometryPrimitive primitive)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (primitive == null)
			{
				throw new ArgumentNullException("primitive");
			}
			// Keep the caller's reference so that, after drawing, a converted copy can be told
			// apart from the original.
			IGeometryPrimitive source = primitive;
			primitive = WorldToPage(engine, primitive);

			primitive.RenderOutline(engine.Graphics);

			// The converted primitive is disposed only when WorldToPage returned a new object.
			// When no page is found, the caller's own primitive comes back and must stay alive for
			// the caller.
			if (primitive is IDisposable && (Object)primitive != (Object)source)
			{
				(primitive as IDisposable).Dispose(); 
			}
		}

		// Images

		/// <summary>
		/// Draws an image at the given rectangle coordinates.
		/// </summary>
		public static void DrawImage(IRenderEngine engine, Image image, Rectangle2D destRect, bool highQualityInterpolation)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			// Only the destination rectangle is converted. The image itself keeps its own pixel
			// size and is scaled by the Graphics call.
			destRect = WorldToPage(engine, destRect);

			engine.Graphics.DrawImage(image, ToGraphicsUnit(engine, destRect), highQualityInterpolation);
		}

		/// <summary>
		/// Draws an image with the given opacity at the given rectangle coordinates.
		/// </summary>
		public static void DrawImage(IRenderEngine engine, Image image, Rectangle2D destRect, bool highQualityInterpolation, float opacity)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			destRect = WorldToPage(engine, destRect);

			engine.Graphics.DrawImage(image, ToGraphicsUnit(engine, destRect), highQualityInterpolation, opacity);
		}

		// Lines

		/// <summary>
		/// Draws a line connecting two points.
		/// </summary>
		public static void DrawLine(IRenderEngine engine, Point2D pt1, Point2D pt2)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			pt1 = WorldToPage(engine, pt1);
			pt2 = WorldToPage(engine, pt2);

			engine.Graphics.DrawLine(ToGraphicsUnit(engine, pt1), ToGraphicsUnit(engine, pt2));
		}

		/// <summary>
		/// Draws a series of line segments that connect an array of points.
		/// </summary>
		public static void DrawLines(IRenderEngine engine, Point2D[] points)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}
			points = WorldToPage(engine, points);

			engine.Graphics.DrawLines(ToGraphicsUnit(engine, points));
		}

		// Pies

		/// <summary>
		/// Draws a pie shape, which is defined by an ellipse and two radial lines.
		/// </summary>
		public static void DrawPie(IRenderEngine engine, Rectangle2D rect, float startAngle, float sweepAngle)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			rect = WorldToPage(engine, rect);

			engine.Graphics.DrawPie(ToGraphicsUnit(engine, rect), startAngle, sweepAngle);
		}

		// Polygons

		/// <summary>
		/// Draws a polygon defined by an array of points.
		/// </summary>
		public static void DrawPolygon(IRenderEngine engine, Point2D[] points)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}
			points = WorldToPage(engine, points);

			engine.Graphics.DrawPolygon(ToGraphicsUnit(engine, points));
		}

		// Rectangles

		/// <summary>
		/// Draws a rectangle specified by the given bounds.
		/// </summary>
		public static void DrawRectangle(IRenderEngine engine, Rectangle2D rect)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			rect = WorldToPage(engine, rect);

			engine.Graphics.DrawRectangle(ToGraphicsUnit(engine, rect));
		}

		// Strings

		/// <summary>
		/// Draws specified text on specified layout rectanle w/o wordwrap.
		/// </summary>
		public static void DrawScaledString(IRenderEngine engine, String text, Rectangle2D layoutRect)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			layoutRect = WorldToPage(engine, layoutRect);

			engine.Graphics.DrawScaledString(text, ToGraphicsUnit(engine, layoutRect));
		}

		/// <summary>
		/// Draws specified text on specified layout rectanle.
		/// </summary>
		public static void DrawString(IRenderEngine engine, String text, Rectangle2D layoutRect)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			layoutRect = WorldToPage(engine, layoutRect);

			engine.Graphics.DrawString(text, ToGraphicsUnit(engine, layoutRect));
		}

		// Images

		/// <summary>
		/// Draws a specified image without scaling.
		/// </summary>
		public static void DrawUnscaledImage(IRenderEngine engine, Image image, Point2D destLocation)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			// Only the location is converted, because the image is drawn at its own size.
			destLocation = WorldToPage(engine, destLocation);

			engine.Graphics.DrawUnscaledImage(image, ToGraphicsUnit(engine, destLocation));
		}

		/// <summary>
		/// Draws a specified image without scaling with specified opacity.
		/// </summary>
		public static void DrawUnscaledImage(IRenderEngine engine, Image image, Point2D destLocation, float opacity)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			destLocation = WorldToPage(engine, destLocation);

			engine.Graphics.DrawUnscaledImage(image, ToGraphicsUnit(engine, destLocation), opacity);
		}

		/// <summary>
		/// Renders watermark within specified rectangle.
		/// </summary>
		internal static void DrawWatermark(IRenderEngine engine, Rectangle2D rect)
		{
		}


		// Closed Curves

		/// <summary>
		/// Fills the interior of a closed curve defined by an array of points.
		/// </summary>
		public static void FillClosedCurve(IRenderEngine engine, Point2D[] points, float tension)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}
			points = WorldToPage(engine, points);

			engine.Graphics.FillClosedCurve(ToGraphicsUnit(engine, points), tension);
		}

		/// <summary>
		/// Fills the interior of an ellipse defined by a bounding rectangle.
		/// </summary>
		public static void FillEllipse(IRenderEngine engine, Rectangle2D rect)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			rect = WorldToPage(engine, rect);

			engine.Graphics.FillEllipse(ToGraphicsUnit(engine, rect));
		}

		/// <summary>
		/// Renders the fill of specified primitive.
		/// </summary>
		public static void FillGeometryPrimitive(IRenderEngine engine, IGeometryPrimitive primitive)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (primitive == null)
			{
				throw new ArgumentNullException("primitive");
			}
			IGeometryPrimitive source = primitive;
			primitive = WorldToPage(engine, primitive);

			primitive.RenderFill(engine.Graphics);

			// Same ownership rule as in DrawGeometryPrimitive: dispose only the page-unit copy,
			// never the primitive the caller passed in.
			if (primitive is IDisposable && (Object)primitive != (Object)source)
			{
				(primitive as IDisposable).Dispose(); 
			}
		}

		/// <summary>
		/// Fills the interior of a pie section defined by an ellipse and two radial lines.
		/// </summary>
		public static void FillPie(IRenderEngine engine, Rectangle2D rect, float startAngle, float sweepAngle)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			rect = WorldToPage(engine, rect);

			engine.Graphics.FillPie(ToGraphicsUnit(engine, rect), startAngle, sweepAngle);
		}

		/// <summary>
		/// Fills the interior of a polygon defined by an array of points.
		/// </summary>
		public static void FillPolygon(IRenderEngine engine, Point2D[] points)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}
			points = WorldToPage(engine, points);

			engine.Graphics.FillPolygon(ToGraphicsUnit(engine, points));
		}

		// Rectangles

		/// <summary>
		/// Fills the interior of a rectangle with a brush.
		/// </summary>
		public static void FillRectangle(IRenderEngine engine, Rectangle2D rect)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			rect = WorldToPage(engine, rect);

			engine.Graphics.FillRectangle(ToGraphicsUnit(engine, rect));
		}

		#region Converters

		/// <summary>
		/// Converts given point from the graphics unit to real dimensioner.
		/// </summary>
		private static Point2D FromGraphicsUnit(IRenderEngine engine, PointF point)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			// The value is tagged with the graphics unit, so later conversions know its source
			// unit.
			return new Point2D(point, engine.Graphics.UnitType);
		}

		/// <summary>
		/// Converts given rectangle from the graphics unit to real dimensioner.
		/// </summary>
		private static Rectangle2D FromGraphicsUnit(IRenderEngine engine, RectangleF rect)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			return new Rectangle2D(rect, engine.Graphics.UnitType);
		}

		/// <summary>
		/// Converts given size from the graphics unit to real dimensioner.
		/// </summary>
		private static Size2D FromGraphicsUnit(IRenderEngine engine, SizeF size)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			return new Size2D(size, engine.Graphics.UnitType);
		}

		/// <summary>
		/// Converts given value from the graphics unit to real dimensioner.
		/// </summary>
		private static IMeasurementUnit FromGraphicsUnit(IRenderEngine engine, Single value)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			return new MeasurementUnit(value, engine.Graphics.UnitType);
		}

		/// <summary>
		/// Converts given array of points from the graphics unit to real dimensioner.
		/// </summary>
		private static Point2D[] FromGraphicsUnit(IRenderEngine engine, PointF[] points)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}
			// The result has the same length and order as the input, so an empty array gives an
			// empty array.
			Point2D[] result = new Point2D[points.Length];
			for (Int32 i = 0; i < points.Length; i++)
			{
				result[i] = new Point2D(points[i], engine.Graphics.UnitType);
			}
			return result;
		}

		/// <summary>
		/// Gets current page or null depending on given rendering engine.
		/// </summary>
		private static Page GetPageFromRenderingContext(IRenderEngine engine)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			// The page is found in three ways: the current object is a page, it is an element that
			// knows its page, or the parent chain is walked upward. If none of these yields a
			// page, the result is null.
			BaseObject obj = engine.CurrentObject;
			if (obj is Page)
			{
				return obj as Page;
			}
			if (obj is Element)
			{
				return (obj as Element).Page;
			}
			// The walk starts from the parent, because the current object itself was already
			// checked above.
			while (obj != null)
			{
				obj = obj.Parent;
				if (obj is Page)
				{
					return obj as Page;
				}
			}
			// A null page means every WorldToPage/PageToWorld helper returns its input unchanged,
			// so coordinates are used as given.
			return null;
		}

		/// <summary>
		/// Measures a specified string when drawn using specified font.
		/// </summary>
		public static Size2D MeasureString(IRenderEngine engine, String text)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			// The measured size comes back in the graphics unit and is turned back into document
			// units, so callers work in the same space they draw in.
			Size2D result = FromGraphicsUnit(engine, engine.Graphics.MeasureString(text));

			return PageToWorld(engine, result);
		}

		/// <summary>
		/// Measures a specified string when drawn using specified font.
		/// </summary>
		public static Size2D MeasureString(IRenderEngine engine, String text, IMeasurementUnit maxWidth)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			// The maximum width goes through the same document-to-page-to-graphics chain as drawn
			// text, so wrapping during measurement matches drawing.
			maxWidth = WorldToPage(engine, maxWidth);

			Single size = ToGraphicsUnit(engine, maxWidth);
			Size2D result = FromGraphicsUnit(engine, engine.Graphics.MeasureString(text, size));
			
			return PageToWorld(engine, result);
		}

		/// <summary>
		/// Converts given primitive from the page units to the document units.
		/// </summary>
		private static IGeometryPrimitive PageToWorld(IRenderEngine engine, IGeometryPrimitive primitive)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			Page page = GetPageFromRenderingContext(engine);

			if (page != null)
			{
				return page.PageToWorld(primitive);
			}

			return primitive;
		}

		/// <summary>
		/// Converts given point from the page units to the document units.
		/// </summary>
		private static Point2D PageToWorld(IRenderEngine engine, Point2D point)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			Page page = GetPageFromRenderingContext(engine);

			if (page != null)
			{
				return page.PageToWorld(point);
			}

			return point;
		}

		/// <summary>
		/// Converts given size from the page units to the document units.
		/// </summary>
		private static Size2D PageToWorld(IRenderEngine engine, Size2D size)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			Page page = GetPageFromRenderingContext(engine);

			if (page != null)
			{
				return page.PageToWorld(size);
			}

			return size;
		}

		/// <summary>
		/// Converts given value from the page units to the document units.
		/// </summary>
		private static IMeasurementUnit PageToWorld(IRenderEngine engine, IMeasurementUnit value)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			Page page = GetPageFromRenderingContext(engine);

			if (page != null)
			{
				return page.PageToWorld(value);
			}

			return value;
		}

		/// <summary>
		/// Converts given array of points from the page units to the document units.
		/// </summary>
		private static Point2D[] PageToWorld(IRenderEngine engine, Point2D[] points)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}
			Page page = GetPageFromRenderingContext(engine);

			if (page != null)
			{
				return page.PageToWorld(points);
			}

			return points;
		}

		#endregion

		/// <summary>
		/// Renders given primitive with emboss-like border of the given color and width.
		/// </summary>
		public static void RenderWithEmbossedBorder(IRenderEngine engine, IGeometryPrimitive primitive, Color borderColor, MeasurementUnit borderWidth)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (primitive == null)
			{
				throw new ArgumentNullException("primitive");
			}
			// Only one-dimensional primitives report an open state. Other primitives are taken as
			// closed.
			if (primitive is IGeometry1DPrimitive && !(primitive as IGeometry1DPrimitive).Closed)
			{
				throw new ArgumentException("Given primitive must respresent closed shape!", "primitive");
			}
			// The fill and outline are drawn before any early return, so the shape itself always
			// appears even when no border effect can be produced.
			FillGeometryPrimitive(engine, primitive);
			DrawGeometryPrimitive(engine, primitive);

			// The geometry generator engine only collects shapes. The gradient border is
			// raster-only, so it is skipped there.
			if (engine is ElementGeometryGenerator)
				return;

			Graphics graphics = engine.Graphics.Graphics;
			// Without a GDI+ Graphics behind the engine the gradient cannot be painted, so only
			// the plain shape drawn above remains.
			if (graphics == null)
			{
				return;
			}
			Rectangle2D size = primitive.Bounds;
			// A zero-width or zero-height bounds cannot carry a path gradient, so the effect is
			// skipped.
			if (size.Width.IsEmpty || size.Height.IsEmpty)
			{
				return;
			}
			// Prepare size
			size.SetUnitType(engine.Graphics.UnitType);
			// The border is clamped per axis to just under half the bounds. Otherwise the inner
			// focus area would shrink to nothing or turn negative. For example, a 30-unit-wide
			// shape with a 20-unit border gets 15 units minus one pixel horizontally.
			MeasurementUnit width = borderWidth;
			if (width >= size.Width / 2.0)
			{
				width = size.Width / 2.0 - UnitPixel.FromPixel(1, engine.Graphics.UnitType);
			}
			MeasurementUnit height = borderWidth;
			if (height >= size.Height / 2.0)
			{
				height = size.Height / 2.0 - UnitPixel.FromPixel(1, engine.Graphics.UnitType);
			}
			// After clamping, very small shapes can end up with zero or negative border widths,
			// and then no emboss is drawn.
			if (width.Value <= 0 || height.Value <= 0)
			{
				return;
			}

			// Prepare emboss shape
			GraphicsPath path = new GraphicsPath(FillMode.Winding);
			using (path)
			{
				// The path is built from the original primitive in graphics units, not from the
				// page-converted copy used by Fill/DrawGeometryPrimitive above.
				primitive.AddToGraphicsPath(path, engine.Graphics.UnitType, false);

				// The focus scales size the inner transparent region relative to the full bounds,
				// so the border color shows only in the band of the given width along the edge.
				Single wscale = (Single)new Scale(size.Width - 2 * width, size.Width).Value; 
				Single hscale = (Single)new Scale(size.Height - 2 * height, size.Height).Value;

				// Emboss-like brush
				PathGradientBrush brush = new PathGradientBrush(path);
				using (brush)
				{
					// The center is transparent and the edge takes the border color, so the
					// gradient darkens toward the outline and leaves the already drawn fill
					// visible in the middle.
					brush.CenterColor = Color.Transparent;
					brush.SurroundColors = new Color[] { borderColor };
					// The gradient center is the bounds center, converted with the live Graphics,
					// so it matches the path coordinates.
					brush.CenterPoint = size.Center.ToPointF(graphics);
					brush.FocusScales = new PointF(wscale, hscale);

					graphics.FillPath(brush, path);
				}
			}
		}

		/// <summary>
		/// Renders given primitive with shadow of the given color and offset.
		/// </summary>
		public static void RenderWithShadow(IRenderEngine engine, IGeometryPrimitive primitive, Color shadowColor, Size2D shadowOffset)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (primitive == null)
			{
				throw new ArgumentNullException("primitive");
			}
			// An open outline has no interior to shade, so it is rejected before anything is
			// drawn.
			if (primitive is IGeometry1DPrimitive && !(primitive as IGeometry1DPrimitive).Closed)
			{
				throw new ArgumentException("Given primitive must respresent closed shape!", "primitive");
			}

			// Every early exit still draws the shape without a shadow, so callers always get the
			// primitive rendered.
			if (engine is ElementGeometryGenerator)
			{
				FillGeometryPrimitive(engine, primitive);
				DrawGeometryPrimitive(engine, primitive);
				return;
			}

			Graphics graphics = engine.Graphics.Graphics;
			if (graphics == null)
			{
				FillGeometryPrimitive(engine, primitive);
				DrawGeometryPrimitive(engine, primitive);
				return;
			}
			Rectangle2D size = primitive.Bounds;

			if (size.Width.IsEmpty || size.Height.IsEmpty)
			{
				FillGeometryPrimitive(engine, primitive);
				DrawGeometryPrimitive(engine, primitive);
				return;
			}
			// Prepare size
			size.SetUnitType(engine.Graphics.UnitType);
			// The shadow is drawn from an offset clone so the caller's primitive keeps its
			// position for the final fill and outline.
			IGeometryPrimitive offsetPrim = primitive.Clone() as IGeometryPrimitive;
			offsetPrim.Offset((Point2D)shadowOffset);
			// The bounds are shifted by the same offset so the gradient center sits in the middle
			// of the shadow shape.
			size.Offset((Point2D)shadowOffset);

			GraphicsPath path = new GraphicsPath(FillMode.Winding);
			using (path)
			{
				offsetPrim.AddToGraphicsPath(path, engine.Graphics.UnitType, false);

				// Shadow-like brush
				PathGradientBrush brush = new PathGradientBrush(path);
				using (brush)
				{
					// This is the inverse of the emboss: the shadow color is at the center and
					// fades to transparent at the edge, giving a soft border.
					brush.CenterColor = shadowColor;
					brush.SurroundColors = new Color[] { Color.Transparent };
					brush.CenterPoint = size.Center.ToPointF(graphics);
					// Along an axis where the shape is not larger than twice the offset, the focus
					// scale falls back to zero, so the gradient fades from the center line.
					Single wscale = size.Width > 2 * shadowOffset.Width ? 
						(Single)new Scale(size.Width - 2 * shadowOffset.Width, size.Width).Value : 0.0f;
					Single hscale = size.Height > 2 * shadowOffset.Height ? 
						(Single)new Scale(size.Height - 2 * shadowOffset.Height, size.Height).Value : 0.0f;
					brush.FocusScales = new PointF(wscale, hscale);

					graphics.FillPath(brush, path);
				}
			}

			// The clone is disposed here because this method created it. The caller's primitive is
			// left untouched.
			if (offsetPrim is IDisposable)
			{
				(offsetPrim as IDisposable).Dispose();
			}

			// The shape is drawn last so that it sits on top of its shadow. Drawing it first would
			// let the shadow cover it.
			FillGeometryPrimitive(engine, primitive);
			DrawGeometryPrimitive(engine, primitive);
		}

		#region Converters

		/// <summary>
		/// Converts value from real unit to graphics unit.
		/// </summary>
		private static PointF[] ToGraphicsUnit(IRenderEngine engine, Point2D[] points)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}
			// The result has one converted point per input point, in the same order, and an empty
			// input gives an empty output.
			PointF[] result = new PointF[points.Length];
			for (Int32 i = 0; i < points.Length; i++)
			{
				result[i] = points[i].ToPointF(engine.Graphics.UnitType);
			}
			return result;
		}

		/// <summary>
		/// Converts value from real unit to graphics unit.
		/// </summary>
		private static PointF ToGraphicsUnit(IRenderEngine engine, Point2D point)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			return point.ToPointF(engine.Graphics.UnitType);
		}

		/// <summary>
		/// Converts value from real unit to graphics unit.
		/// </summary>
		private static RectangleF ToGraphicsUnit(IRenderEngine engine, Rectangle2D rect)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			return rect.ToRectangleF(engine.Graphics.UnitType);
		}

		/// <summary>
		/// Converts value from real unit to graphics unit.
		/// </summary>
		private static SizeF ToGraphicsUnit(IRenderEngine engine, Size2D size)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			return size.ToSizeF(engine.Graphics.UnitType);
		}

		/// <summary>
		/// Converts value from real unit to graphics unit.
		/// </summary>
		private static Single ToGraphicsUnit(IRenderEngine engine, IMeasurementUnit value)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			// Any unit is converted into the current graphics unit, so the float passed to GDI+ is
			// in the same unit as the points.
			return (Single)MeasurementUnit.ConvertValue(value, engine.Graphics.UnitType);
		}

		/// <summary>
		/// Converts value from document units to page units.
		/// </summary>
		private static IGeometryPrimitive WorldToPage(IRenderEngine engine, IGeometryPrimitive primitive)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (primitive == null)
			{
				throw new ArgumentNullException("primitive");
			}
			// If no page is in the current context, the primitive is returned as is. Callers
			// compare references to decide whether to dispose it.
			Page page = GetPageFromRenderingContext(engine);

			if (page != null)
			{
				return page.WorldToPage(primitive);
			}

			return primitive;
		}

		/// <summary>
		/// Converts value from document units to page units.
		/// </summary>
		private static Point2D WorldToPage(IRenderEngine engine, Point2D point)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			Page page = GetPageFromRenderingContext(engine);

			if (page != null)
			{
				return page.WorldToPage(point);
			}

			return point;
		}

		/// <summary>
		/// Converts value from document units to page units.
		/// </summary>
		private static Rectangle2D WorldToPage(IRenderEngine engine, Rectangle2D rect)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			Page page = GetPageFromRenderingContext(engine);

			if (page != null)
			{
				return page.WorldToPage(rect);
			}

			return rect;
		}

		/// <summary>
		/// Converts value from document units to page units.
		/// </summary>
		private static Size2D WorldToPage(IRenderEngine engine, Size2D size)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			Page page = GetPageFromRenderingContext(engine);

			if (page != null)
			{
				return page.WorldToPage(size);
			}

			return size;
		}

		/// <summary>
		/// Converts value from document units to page units.
		/// </summary>
		private static IMeasurementUnit WorldToPage(IRenderEngine engine, IMeasurementUnit value)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			Page page = GetPageFromRenderingContext(engine);

			if (page != null)
			{
				return page.WorldToPage(value);
			}

			return value;
		}

		/// <summary>
		/// Converts value from document units to page units.
		/// </summary>
		private static Point2D[] WorldToPage(IRenderEngine engine, Point2D[] points)
		{
			if (engine == null)
			{
				throw new ArgumentNullException("engine");
			}
			if (points == null)
			{
				throw new ArgumentNullException("points");
			}
			Page page = GetPageFromRenderingContext(engine);

			if (page != null)
			{
				return page.WorldToPage(points);
			}

			return points;
		}

		#endregion

		#endregion

		#endregion
	}
}
