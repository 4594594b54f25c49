/*
 * ParagraphText is a text primitive whose text is laid out inside a bounding rectangle using a
 * font, a font scale and a StringFormat. It takes its text and bounding rectangle from TextBlock.
 * Each property setter raises changing and changed events, and OnPropertyChanged marks the cached
 * tight bounds stale. MinBoundingRectangle recomputes those bounds lazily by measuring the text
 * with GDI+, and AddToGraphicsPath uses them for hit testing. Transforms without rotation or flip
 * keep the result a ParagraphText with a new rectangle; other transforms turn the text into a
 * glyph outline Path.
 */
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
	[DefaultEvent("PropertyChanged")]
	[DefaultProperty("Text")]
	[TypeConverter(typeof(ParagraphTextConverter))]
	public class ParagraphText : TextBlock, IGeometry2DPrimitive, IGeometryPrimitive, ICloneable, IDisposable
	{
		private bool disposed;

		private Font font;

		private Scale fontScale;

		private StringFormat format;

		private Rectangle2D minBoundingRect;

		private bool needUpdateMinBounds;

		[Browsable(false)]
		public bool Disposed
		{
			get
			{
				return this.disposed;
			}
		}

		public static ParagraphText Empty
		{
			get
			{
				// Each call builds a new instance with its own font and cloned format, so callers
				// can change or dispose it freely.
				return new ParagraphText(string.Empty, new Font(FontFamily.GenericSansSerif, 10f), IxdaLio.DrariRix.Scale.NoScale, StringFormat.GenericDefault.Clone() as StringFormat, Rectangle2D.Empty);
			}
		}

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
				// Assigning the current value raises no events. Null is rejected only when it
				// differs from the current font.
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

		[Hookable(false)]
		[Browsable(false)]
		[Recordable(true)]
		public Scale FontScale
		{
			get
			{
				return this.fontScale;
			}
			set
			{
				if (this.fontScale != value)
				{
					base.RaisePropertyChangingEvent("FontScale");
					this.fontScale = value;
					base.RaisePropertyChangedEvent("FontScale");
				}
			}
		}

		[RecordingCollapsible(true)]
		[Hookable(false)]
		[Browsable(false)]
		[Recordable(true)]
		[Description("The object's string format.")]
		public StringFormat Format
		{
			get
			{
				return this.format;
			}
			set
			{
				if (this.format != value)
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					base.RaisePropertyChangingEvent("Format");
					if (this.format != null)
					{
						// The replaced format is handed to DisposableObjects instead of being
						// disposed here.
						DisposableObjects.AddDisposableObject(this, this.format, false);
					}
					this.format = value;
					base.RaisePropertyChangedEvent("Format");
				}
			}
		}

		[Browsable(false)]
		[Recordable(false)]
		public Rectangle2D MinBoundingRectangle
		{
			get
			{
				// The tight rectangle is cached and rebuilt only after a property change has set
				// the flag.
				if (this.NeedUpdateMinBounds)
				{
					this.NeedUpdateMinBounds = false;
					Rectangle2D boundingRectangle = this.BoundingRectangle;
					// Measurement runs at the font scale, so the layout box is enlarged by the
					// scale around its center first and shrunk back afterwards.
					float single = (float)this.FontScale.Value;
					boundingRectangle.Scale(single, single, this.BoundingRectangle.Center);
					Size2D empty = boundingRectangle.Size;
					SizeF layoutSize = empty.ToSizeF(MeasurementUnitType.Point);
					// The small bitmap only supplies a Graphics context; PageUnit is set to points
					// so the measured size matches layoutSize.
					using (Bitmap bitmap = new Bitmap(10, 10))
					{
						using (Graphics graphic = System.Drawing.Graphics.FromImage(bitmap))
						{
							graphic.PageUnit = GraphicsUnit.Point;
							try
							{
								SizeF measuredSize = graphic.MeasureString(this.Text, this.Font, layoutSize, this.Format);
								Rectangle2D measuredRect = boundingRectangle;
								measuredRect.Width = new MeasurementUnit(measuredSize.Width, MeasurementUnitType.Point);
								measuredRect.Height = new MeasurementUnit(measuredSize.Height, MeasurementUnitType.Point);
								empty = measuredRect.Size;
							}
							catch (ArgumentException)
							{
								// If measuring throws, the full scaled rectangle is used, so
								// nothing is trimmed.
								empty = boundingRectangle.Size;
							}
						}
					}
					// When the text is narrower than the box, the box is trimmed to the text width
					// and moved to match the alignment. Near alignment keeps the left edge. For
					// example, a 200 pt box with 120 pt of text and Center alignment moves right
					// by 40 and becomes 120 wide.
					if (empty.Width < boundingRectangle.Width)
					{
						switch (this.Format.Alignment)
						{
							case StringAlignment.Center:
							{
								boundingRectangle.Offset(new Point2D((IMeasurementUnit)((boundingRectangle.Width - empty.Width) / 2d), MeasurementUnit.Empty));
								break;
							}
							case StringAlignment.Far:
							{
								boundingRectangle.Offset(new Point2D((IMeasurementUnit)(boundingRectangle.Width - empty.Width), MeasurementUnit.Empty));
								break;
							}
						}
						boundingRectangle.Width = empty.Width;
					}
					// Vertical trimming works the same way and uses LineAlignment to choose which
					// edge stays.
					if (empty.Height < boundingRectangle.Height)
					{
						switch (this.Format.LineAlignment)
						{
							case StringAlignment.Center:
							{
								boundingRectangle.Offset(new Point2D(MeasurementUnit.Empty, (IMeasurementUnit)((boundingRectangle.Height - empty.Height) / 2d)));
								break;
							}
							case StringAlignment.Far:
							{
								boundingRectangle.Offset(new Point2D(MeasurementUnit.Empty, (IMeasurementUnit)(boundingRectangle.Height - empty.Height)));
								break;
							}
						}
						boundingRectangle.Height = empty.Height;
					}
					// Scaling by the inverse of FontScale about the same center maps the measured
					// box back to layout space.
					float single1 = (float)this.FontScale.Invert().Value;
					boundingRectangle.Scale(single1, single1, this.BoundingRectangle.Center);
					boundingRectangle.SetUnitType(this.BoundingRectangle.GetUnitType());
					this.minBoundingRect = boundingRectangle;
					// Intersecting keeps the cached rectangle inside BoundingRectangle.
					this.minBoundingRect.Intersect(this.BoundingRectangle);
				}
				return this.minBoundingRect;
			}
		}

		[Recordable(false)]
		protected bool NeedUpdateMinBounds
		{
			get
			{
				return this.needUpdateMinBounds;
			}
			set
			{
				this.needUpdateMinBounds = value;
			}
		}

		/// <summary>
		/// Unlike the text constructors, this constructor and the parameterless one leave font and
		/// format unassigned.
		/// </summary>
		[Description("Constructor.")]
		private ParagraphText(StructuredDeserializationArchive archive) : base(archive)
		{
			this.minBoundingRect = Rectangle2D.Empty;
			this.needUpdateMinBounds = true;
		}

		public ParagraphText() : base()
		{
			this.minBoundingRect = Rectangle2D.Empty;
			this.needUpdateMinBounds = true;
		}

		public ParagraphText(string text, Rectangle2D boundingRect) : base(text, boundingRect)
		{
			this.minBoundingRect = Rectangle2D.Empty;
			this.needUpdateMinBounds = true;
			this.font = new Font(FontFamily.GenericSansSerif, 10f);
			this.fontScale = IxdaLio.DrariRix.Scale.NoScale;
			// The shared GenericDefault format is cloned so that Dispose frees only this
			// instance's copy.
			this.format = StringFormat.GenericDefault.Clone() as StringFormat;
		}

		public ParagraphText(string text, Font font, Scale fontScale, StringFormat format, Rectangle2D boundingRect) : base(text, boundingRect)
		{
			this.minBoundingRect = Rectangle2D.Empty;
			this.needUpdateMinBounds = true;
			if (font == null)
			{
				throw new ArgumentNullException("font");
			}
			if (format == null)
			{
				throw new ArgumentNullException("format");
			}
			// The font and format are stored as given, not copied. Dispose will dispose this
			// format instance.
			this.font = font;
			this.fontScale = fontScale;
			this.format = format;
		}

		public override void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType, bool flatten)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			// The hit-test path is the cached tight rectangle, not the glyph outlines. It is read
			// through MinBoundingRectangle, so it is recomputed when out of date.
			path.AddRectangle(this.MinBoundingRectangle.ToRectangleF(unitType));
			path.SetMarkers();
		}

		public object Clone()
		{
			// The font is shared but the format is cloned, because Dispose disposes the format and
			// not the font.
			return new ParagraphText(this.Text, this.Font, this.FontScale, this.Format.Clone() as StringFormat, this.BoundingRectangle);
		}

		public override bool Contains(Point2D point, IMeasurementUnit outlineWeight)
		{
			// An empty paragraph never reports a hit.
			if (this.IsEmpty)
			{
				return false;
			}
			return GenericGeometry2D.Contains(this, point, outlineWeight);
		}

		public override bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
		{
			if (this.IsEmpty)
			{
				return false;
			}
			return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
		}

		public void CopyFrom(ParagraphText source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			if (source != this)
			{
				// Assigning through the properties raises change events, which also marks the
				// tight bounds stale.
				this.BoundingRectangle = source.BoundingRectangle;
				this.Text = source.Text;
				this.Font = source.Font;
				this.FontScale = source.FontScale;
				this.Format = source.Format.Clone() as StringFormat;
			}
		}

		void IxdaLio.DrariRix.Geometry2D.IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
		{
			// The as cast gives null for any other primitive type, so CopyFrom throws
			// ArgumentNullException.
			this.CopyFrom(primitive as ParagraphText);
		}

		public virtual void Dispose()
		{
			// Only the format is disposed. The font is left alone because clones and copies may
			// share it.
			if (!this.disposed && this.format != null)
			{
				this.format.Dispose();
				this.format = null;
			}
			this.disposed = true;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (!(obj is ParagraphText))
			{
				return false;
			}
			ParagraphText paragraphText = (ParagraphText)obj;
			if (!this.BoundingRectangle.Equals(paragraphText.BoundingRectangle) || !(this.Text == paragraphText.Text) || !(this.FontScale == paragraphText.FontScale) || this.Font != paragraphText.Font)
			{
				return false;
			}
			if (this.Format == null && paragraphText.Format == null)
			{
				return true;
			}
			if (this.Format == null || paragraphText.Format == null)
			{
				return false;
			}
			return this.Format.Equals(paragraphText.Format);
		}

		public override int GetHashCode()
		{
			// The hash uses only the bounding rectangle and text. Equals compares both, so objects
			// that are equal get the same hash.
			if (this.Text == null)
			{
				return this.BoundingRectangle.GetHashCode();
			}
			return this.BoundingRectangle.GetHashCode() ^ this.Text.GetHashCode();
		}

		public void Inflate(Size2D size)
		{
			this.BoundingRectangle = Rectangle2D.Inflate(this.BoundingRectangle, size);
		}

		public static ParagraphText Inflate(ParagraphText text, Size2D size)
		{
			return new ParagraphText(text.Text, text.Font, text.FontScale, text.Format.Clone() as StringFormat, Rectangle2D.Inflate(text.BoundingRectangle, size));
		}

		public IGeometryPrimitive Invert(TransformOperationQueue transforms)
		{
			if (transforms == null)
			{
				throw new ArgumentNullException("transforms");
			}
			// If the inverse transform still yields a rectangle, the text stays a ParagraphText;
			// otherwise it falls back to an outline path.
			IGeometryPrimitive geometryPrimitive = this.BoundingRectangle.Invert(transforms);
			if (!(geometryPrimitive is Rectangle2D))
			{
				Path path = this.ToPath(false);
				// The temporary path is disposed once its inverted result has been returned.
				using (path)
				{
					return path.Invert(transforms);
				}
			}
			return new ParagraphText(this.Text, this.Font, this.FontScale, this.Format.Clone() as StringFormat, (Rectangle2D)geometryPrimitive);
		}

		public void Offset(Point2D point)
		{
			Rectangle2D boundingRectangle = this.BoundingRectangle;
			boundingRectangle.Offset(point);
			this.BoundingRectangle = boundingRectangle;
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// During deserialization, property changes do not mark the bounds stale; the
			// constructor has already set the flag.
			if (!this.Deserializing)
			{
				this.NeedUpdateMinBounds = true;
			}
			base.OnPropertyChanged(e);
		}

		public static bool operator ==(ParagraphText text1, ParagraphText text2)
		{
			// Two null references compare equal, and a single null compares unequal; otherwise
			// Equals decides.
			if ((object)text1 == null && (object)text2 == null)
			{
				return true;
			}
			if ((object)text1 == null || (object)text2 == null)
			{
				return false;
			}
			return text1.Equals(text2);
		}

		public static bool operator !=(ParagraphText text1, ParagraphText text2)
		{
			if ((object)text1 == null && (object)text2 == null)
			{
				return false;
			}
			if ((object)text1 == null || (object)text2 == null)
			{
				return true;
			}
			return !text1.Equals(text2);
		}

		public virtual void RenderFill(IRenderGraphics graphics)
		{
			// Null or empty text draws nothing. Only the text and the bounding rectangle, in the
			// graphics unit, are passed to DrawString.
			if (this.Text != null && this.Text.Length != 0)
			{
				graphics.DrawString(this.Text, this.BoundingRectangle.ToRectangleF(graphics.UnitType));
			}
		}

		public virtual void RenderOutline(IRenderGraphics graphics)
		{
			// Drawing the outline draws the same text as drawing the fill.
			this.RenderFill(graphics);
		}

		public void Scale(float scaleX, float scaleY)
		{
			// With this overload, scaling happens about Point2D.Empty.
			this.Scale(scaleX, scaleY, Point2D.Empty);
		}

		public void Scale(float scaleX, float scaleY, Point2D origin)
		{
			// If both factors are 1, or the paragraph is empty, the bounding rectangle is left
			// unchanged.
			if ((scaleX != 1f || scaleY != 1f) && !this.IsEmpty)
			{
				Rectangle2D boundingRectangle = this.BoundingRectangle;
				boundingRectangle.Scale(scaleX, scaleY, origin);
				this.BoundingRectangle = boundingRectangle;
			}
		}

		public ArtisticText ToArtisticText()
		{
			// Only text, font and rectangle carry over; FontScale and Format are dropped.
			return new ArtisticText(this.Text, this.Font, this.BoundingRectangle);
		}

		public Element ToElement()
		{
			return new ElementParagraphText(this);
		}

		public Path ToPath(bool closeFigure)
		{
			// Winding fill mode makes overlapping glyph contours fill solid.
			GraphicsPath graphicsPath = new GraphicsPath(FillMode.Winding);
			using (graphicsPath)
			{
				// The font size is divided by the scale value, so a 12 pt font with a scale value
				// of 2 gives 6 pt glyphs in the outline.
				float single = (float)this.FontScale.Value;
				graphicsPath.AddString(this.Text, this.Font.FontFamily, (int)this.Font.Style, this.Font.SizeInPoints / single, this.BoundingRectangle.ToRectangleF(MeasurementUnitType.Point), this.Format);
				if (closeFigure)
				{
					graphicsPath.CloseFigure();
				}
				// The outline is built in points and then converted to this primitive's unit type.
				// The GraphicsPath is disposed when the using block ends.
				Path path = new Path(graphicsPath, MeasurementUnitType.Point, true);
				path.SetUnitType(this.GetUnitType());
				return path;
			}
		}

		public override string ToString()
		{
			return TypeDescriptor.GetConverter(typeof(ParagraphText)).ConvertToString(this);
		}

		public string ToString(CultureInfo culture)
		{
			return TypeDescriptor.GetConverter(typeof(ParagraphText)).ConvertToString(null, culture, this);
		}

		public IGeometryPrimitive Transform(TransformOperationQueue transforms)
		{
			if (transforms == null)
			{
				throw new ArgumentNullException("transforms");
			}
			Matrix currentCompositeMatrix = transforms.CurrentCompositeMatrix;
			// Without rotation or flip, the transformed rectangle stays axis-aligned, so the cast
			// to Rectangle2D below holds and the text stays editable.
			if (!GenericGeometry2D.MatrixHasRotation(currentCompositeMatrix) && !GenericGeometry2D.MatrixHasFlip(currentCompositeMatrix))
			{
				IGeometryPrimitive geometryPrimitive = this.BoundingRectangle.Transform(transforms);
				return new ParagraphText(this.Text, this.Font, this.FontScale, this.Format.Clone() as StringFormat, (Rectangle2D)geometryPrimitive);
			}
			// Rotated or flipped text becomes its glyph outline, and the temporary path is
			// disposed after it is transformed.
			Path path = this.ToPath(false);
			using (path)
			{
				return path.Transform(transforms);
			}
		}

		IMeasurementUnit IxdaLio.DrariRix.Geometry2D.IGeometry2DPrimitive.Height
		{
			get
			{
				return (IMeasurementUnit)this.Height;
			}
			set
			{
				// The incoming unit is rebuilt as a MeasurementUnit, keeping both its value and
				// its unit type.
				this.Height = new MeasurementUnit(value.Value, value.UnitType);
			}
		}

		IMeasurementUnit IxdaLio.DrariRix.Geometry2D.IGeometry2DPrimitive.Width
		{
			get
			{
				return (IMeasurementUnit)this.Width;
			}
			set
			{
				this.Width = new MeasurementUnit(value.Value, value.UnitType);
			}
		}
	}
}
