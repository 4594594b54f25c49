using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace IxdaLio.DrariRix.Geometry2D
{
	/// <summary>
	/// Text on one figure that is stretched to fill its bounding rectangle, without wrapping.
	/// </summary>
	[DefaultEvent("PropertyChanged")]
	[DefaultProperty("Text")]
	[TypeConverter(typeof(ArtisticTextConverter))]
	public class ArtisticText : TextBlock, IGeometry2DPrimitive, IGeometryPrimitive, ICloneable
	{
		private Font font;

		/// <summary>
		/// Constructor used by deserialization; the font comes from the owner's style.
		/// </summary>
		[Description("Constructor.")]
		private ArtisticText(StructuredDeserializationArchive archive) : base(archive)
		{
			this.font = new Font(FontFamily.GenericSansSerif, 10f);
		}

		/// <summary>
		/// Initializes an artistic text with its text, font and bounding rectangle.
		/// </summary>
		public ArtisticText(string text, Font font, Rectangle2D boundingRect) : base(text, boundingRect)
		{
			if (font == null)
			{
				throw new ArgumentNullException("font");
			}
			this.font = font;
		}

		/// <summary>
		/// Describes an empty artistic text. A new instance is returned on every read.
		/// </summary>
		public static ArtisticText Empty
		{
			get
			{
				return new ArtisticText(string.Empty, new Font(FontFamily.GenericSansSerif, 10f), Rectangle2D.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the font whose glyphs are stretched over the rectangle.
		/// </summary>
		[Hookable(false)]
		[Description("The object's font.")]
		[Recordable(true)]
		public Font Font
		{
			get
			{
				return this.font;
			}
			set
			{
				if (this.font != value)
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					base.RaisePropertyChangingEvent("Font");
					this.font = value;
					base.RaisePropertyChangedEvent("Font");
				}
			}
		}

		/// <summary>
		/// Builds the outline of the glyphs, in the given unit type, stretched so that their bounds fill the rectangle.
		/// Returns an empty path when there is no text.
		/// </summary>
		private GraphicsPath CreateGlyphPath(MeasurementUnitType unitType)
		{
			GraphicsPath glyphs = new GraphicsPath(FillMode.Winding);
			if (string.IsNullOrEmpty(this.Text) || this.IsEmpty)
			{
				return glyphs;
			}
			using (StringFormat format = StringFormat.GenericTypographic.Clone() as StringFormat)
			{
				format.FormatFlags |= StringFormatFlags.NoWrap;
				glyphs.AddString(this.Text, this.font.FontFamily, (int)this.font.Style, this.font.SizeInPoints, PointF.Empty, format);
			}
			RectangleF source = glyphs.GetBounds();
			RectangleF target = this.BoundingRectangle.ToRectangleF(unitType);
			if (source.Width > 0 && source.Height > 0)
			{
				using (Matrix matrix = new Matrix())
				{
					// The glyph bounds are moved to the origin, stretched to the rectangle's size and
					// moved to its place (matrix operations apply last-first with the default order).
					matrix.Translate(target.X, target.Y);
					matrix.Scale(target.Width / source.Width, target.Height / source.Height);
					matrix.Translate(-source.X, -source.Y);
					glyphs.Transform(matrix);
				}
			}
			return glyphs;
		}

		public override void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType, bool flatten)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			using (GraphicsPath glyphs = this.CreateGlyphPath(unitType))
			{
				if (glyphs.PointCount == 0)
				{
					return;
				}
				if (flatten)
				{
					glyphs.Flatten();
				}
				path.AddPath(glyphs, false);
				path.SetMarkers();
			}
		}

		public object Clone()
		{
			// The clone shares the Font instance, as ParagraphText clones do.
			return new ArtisticText(this.Text, this.Font, this.BoundingRectangle);
		}

		public override bool Contains(Point2D point, IMeasurementUnit outlineWeight)
		{
			if (this.IsEmpty)
			{
				return false;
			}
			// Hits count anywhere within the stretched text, so the layout rectangle decides.
			return this.BoundingRectangle.Contains(point, outlineWeight);
		}

		public override bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
		{
			if (this.IsEmpty || string.IsNullOrEmpty(this.Text))
			{
				return false;
			}
			return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
		}

		public void CopyFrom(ArtisticText source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			if (source != this)
			{
				this.BoundingRectangle = source.BoundingRectangle;
				this.Text = source.Text;
				this.Font = source.Font;
			}
		}

		void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
		{
			this.CopyFrom(primitive as ArtisticText);
		}

		public override bool Equals(object obj)
		{
			ArtisticText artisticText = obj as ArtisticText;
			if ((object)artisticText == null)
			{
				return false;
			}
			// Font is compared by reference, as for ParagraphText.
			return this.BoundingRectangle.Equals(artisticText.BoundingRectangle) && this.Text == artisticText.Text && this.Font == artisticText.Font;
		}

		public override int GetHashCode()
		{
			if (this.Text == null)
			{
				return this.BoundingRectangle.GetHashCode();
			}
			return this.BoundingRectangle.GetHashCode() ^ this.Text.GetHashCode();
		}

		public IGeometryPrimitive Invert(TransformOperationQueue transforms)
		{
			if (transforms == null)
			{
				throw new ArgumentNullException("transforms");
			}
			IGeometryPrimitive geometryPrimitive = this.BoundingRectangle.Invert(transforms);
			if (!(geometryPrimitive is Rectangle2D))
			{
				using (Path path = this.ToPath(false))
				{
					return path.Invert(transforms);
				}
			}
			return new ArtisticText(this.Text, this.Font, (Rectangle2D)geometryPrimitive);
		}

		public void Offset(Point2D point)
		{
			Rectangle2D boundingRectangle = this.BoundingRectangle;
			boundingRectangle.Offset(point);
			this.BoundingRectangle = boundingRectangle;
		}

		public static bool operator ==(ArtisticText text1, ArtisticText text2)
		{
			if ((object)text1 == null)
			{
				return (object)text2 == null;
			}
			return text1.Equals(text2);
		}

		public static bool operator !=(ArtisticText text1, ArtisticText text2)
		{
			return !(text1 == text2);
		}

		public virtual void RenderFill(IRenderGraphics graphics)
		{
			if (!string.IsNullOrEmpty(this.Text))
			{
				graphics.DrawScaledString(this.Text, this.BoundingRectangle.ToRectangleF(graphics.UnitType));
			}
		}

		public virtual void RenderOutline(IRenderGraphics graphics)
		{
			// Text has no separate outline, so the outline pass draws the same text as the fill.
			this.RenderFill(graphics);
		}

		public void Scale(float scaleX, float scaleY)
		{
			this.Scale(scaleX, scaleY, Point2D.Empty);
		}

		public void Scale(float scaleX, float scaleY, Point2D origin)
		{
			if ((scaleX != 1f || scaleY != 1f) && !this.IsEmpty)
			{
				Rectangle2D boundingRectangle = this.BoundingRectangle;
				boundingRectangle.Scale(scaleX, scaleY, origin);
				this.BoundingRectangle = boundingRectangle;
			}
		}

		public Element ToElement()
		{
			return new ElementArtisticText(this);
		}

		/// <summary>
		/// Converts the stretched glyphs to a path in the unit type of the text.
		/// </summary>
		public Path ToPath(bool closeFigure)
		{
			using (GraphicsPath graphicsPath = this.CreateGlyphPath(MeasurementUnitType.Point))
			{
				if (closeFigure && graphicsPath.PointCount > 0)
				{
					graphicsPath.CloseFigure();
				}
				Path path = new Path(graphicsPath, MeasurementUnitType.Point, true);
				path.SetUnitType(this.GetUnitType());
				return path;
			}
		}

		public override string ToString()
		{
			return TypeDescriptor.GetConverter(typeof(ArtisticText)).ConvertToString(this);
		}

		public string ToString(CultureInfo culture)
		{
			return TypeDescriptor.GetConverter(typeof(ArtisticText)).ConvertToString(null, culture, this);
		}

		public IGeometryPrimitive Transform(TransformOperationQueue transforms)
		{
			if (transforms == null)
			{
				throw new ArgumentNullException("transforms");
			}
			Matrix currentCompositeMatrix = transforms.CurrentCompositeMatrix;
			// Translation and plain scaling keep the rectangle a rectangle; rotation or flipping
			// turn the text into its outline path.
			if (!GenericGeometry2D.MatrixHasRotation(currentCompositeMatrix) && !GenericGeometry2D.MatrixHasFlip(currentCompositeMatrix))
			{
				return new ArtisticText(this.Text, this.Font, (Rectangle2D)this.BoundingRectangle.Transform(transforms));
			}
			using (Path path = this.ToPath(false))
			{
				return path.Transform(transforms);
			}
		}

		IMeasurementUnit IGeometry2DPrimitive.Height
		{
			get
			{
				return this.Height;
			}
			set
			{
				this.Height = new MeasurementUnit(value.Value, value.UnitType);
			}
		}

		IMeasurementUnit IGeometry2DPrimitive.Width
		{
			get
			{
				return this.Width;
			}
			set
			{
				this.Width = new MeasurementUnit(value.Value, value.UnitType);
			}
		}
	}
}
