/*
 * Holds the ten basic text style values of a style and turns them into drawing settings. Each
 * public property reads the field's Current value and writes its Local value, calling
 * PrepareLocalChange first. Each Reset and ShouldSerialize pair clears or tests one local value by
 * name through StylePropertyHelper. GetStringFormat builds a StringFormat from the values in
 * effect, and Properties lists the fields in a fixed order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Style properties for how text is drawn: font, colours, alignment, trimming, margins, wrapping, antialiasing and shadow colour.
	/// </summary>
	[TypeConverter(typeof(IxdaLio.DrariRix.Design.TextPropertiesConverter))]
	public sealed class TextProperties : BasicCompositeStyleProperty<TextProperties>
	{
		#region Private fields

		/// <summary>
		/// Each field holds a local value and a Current value, which is the one the public property
		/// returns; the fields are created by CreateProperties, not here.
		/// </summary>
		private StyleFont font;
		private StyleTextColor color;
		private StyleColor backgroundColor;
		private StyleStringAlignment horizontalAlignment;
		private StyleVerticalAlignment verticalAlignment;
		private StyleStringTrimming trimming;
		private StyleMargins2DExtended margins;
		private StyleBoolean wrap;
		private StyleBoolean enableAntialiasing;
		private StyleColor shadowColor;

		#endregion

		#region Constructors

		public TextProperties()
			: base()
		{
		}

		public TextProperties(string name)
			: base(name)
		{
		}

		public TextProperties(string name, BaseStyleProperty parent)
			: base(name, parent)
		{
		}

		/// <summary>
		/// The given external source supplies every value this instance holds no local value for.
		/// </summary>
		public TextProperties(string name, TextProperties external)
			: this(name)
		{
			SetExternalSource(external, false);
		}

		public TextProperties(string name, BaseStyleProperty parent, TextProperties external)
			: this(name, parent)
		{
			SetExternalSource(external, false);
		}

		// Used when the object is read from an archive.
		private TextProperties(StructuredDeserializationArchive archive)
			: base(archive)
		{
		}

		/// <summary>
		/// Each name given here is also the text passed to StylePropertyHelper by the matching
		/// Reset and ShouldSerialize methods and the name of the public property, so keep all three
		/// equal when renaming.
		/// </summary>
		protected override void CreateProperties()
		{
			font = new StyleFont("Font", this);
			color = new StyleTextColor("Color", this);
			backgroundColor = new StyleColor("BackgroundColor", this);
			horizontalAlignment = new StyleStringAlignment("HorizontalAlignment", this);
			verticalAlignment = new StyleVerticalAlignment("VerticalAlignment", this);
			trimming = new StyleStringTrimming("Trimming", this);
			margins = new StyleMargins2DExtended("Margins", this);
			wrap = new StyleBoolean("Wrap", this);
			enableAntialiasing = new StyleBoolean("EnableAntialiasing", this);
			shadowColor = new StyleColor("ShadowColor", this);
		}

		/// <summary>
		/// Uses the constructor that takes a parent only when a parent is given, so a null parent
		/// gives a standalone instance.
		/// </summary>
		internal override TextProperties CreateInstance(string name, BaseStyleProperty parent)
		{
			return (parent != null) ? new TextProperties(name, parent) : new TextProperties(name);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Reset and ShouldSerialize methods follow the System.ComponentModel naming pattern:
		/// ShouldSerializeFont is true only while Font has a local value, and ResetFont clears that
		/// value so Font shows the external source's font again.
		/// </summary>
		public void ResetFont()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "Font");
		}

		public bool ShouldSerializeFont()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "Font");
		}

		/// <summary>
		/// Creates a StringFormat for drawing text with these properties: alignments, trimming and
		/// wrapping. The caller disposes it.
		/// </summary>
		public StringFormat GetStringFormat()
		{
			// Copies GenericTypographic rather than starting empty, so the typographic settings
			// are kept and only the fields below change.
			StringFormat format = new StringFormat(StringFormat.GenericTypographic);
			format.Alignment = HorizontalAlignment;
			// Maps the vertical alignment to StringFormat.LineAlignment: Top gives Near, Bottom
			// gives Far, and Middle or any other value gives Center.
			switch (VerticalAlignment)
			{
				case VerticalAlignment.Top:
					format.LineAlignment = StringAlignment.Near;
					break;
				case VerticalAlignment.Bottom:
					format.LineAlignment = StringAlignment.Far;
					break;
				default:
					format.LineAlignment = StringAlignment.Center;
					break;
			}
			format.Trimming = Trimming;
			// Only the NoWrap bit is set or cleared, so the other flags copied from
			// GenericTypographic stay as they are; for example, Wrap false adds NoWrap and the
			// text stays on one line.
			if (Wrap)
				format.FormatFlags &= ~StringFormatFlags.NoWrap;
			else
				format.FormatFlags |= StringFormatFlags.NoWrap;
			// A new StringFormat is created on every call, so each call returns a separate object
			// for the caller to dispose.
			return format;
		}

		public void ResetColor()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "Color");
		}

		public bool ShouldSerializeColor()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "Color");
		}

		public void ResetBackgroundColor()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "BackgroundColor");
		}

		public bool ShouldSerializeBackgroundColor()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "BackgroundColor");
		}

		public void ResetHorizontalAlignment()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "HorizontalAlignment");
		}

		public bool ShouldSerializeHorizontalAlignment()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "HorizontalAlignment");
		}

		public void ResetVerticalAlignment()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "VerticalAlignment");
		}

		public bool ShouldSerializeVerticalAlignment()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "VerticalAlignment");
		}

		public void ResetTrimming()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "Trimming");
		}

		public bool ShouldSerializeTrimming()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "Trimming");
		}

		public void ResetMargins()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "Margins");
		}

		public bool ShouldSerializeMargins()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "Margins");
		}

		public void ResetWrap()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "Wrap");
		}

		public bool ShouldSerializeWrap()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "Wrap");
		}

		public void ResetEnableAntialiasing()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "EnableAntialiasing");
		}

		public bool ShouldSerializeEnableAntialiasing()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "EnableAntialiasing");
		}

		public void ResetShadowColor()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "ShadowColor");
		}

		public bool ShouldSerializeShadowColor()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "ShadowColor");
		}

		#endregion

		#region Properties

		/// <summary>
		/// The basic properties in a fixed order.
		/// </summary>
		internal override IBasicTypeStyleProperty[] Properties
		{
			// Style passes these arrays to StylePropertyHelper to copy and merge local values
			// between two instances, so both sides come from this same order; a new field has to
			// be added here as well.
			get { return new IBasicTypeStyleProperty[] { font, color, backgroundColor, horizontalAlignment, verticalAlignment, trimming, margins, wrap, enableAntialiasing, shadowColor }; }
		}

		[Description("The font of the text.")]
		public Font Font
		{
			// Returns the value in effect: the local font if one is set, otherwise the one from
			// the external source.
			get { return font.Current; }
			set
			{
				// PrepareLocalChange runs before Local is written, so the owner is ready for a
				// local value before it is stored; every setter below keeps this order.
				PrepareLocalChange();
				font.Local = value;
			}
		}

		[Description("The colour of the text.")]
		public Color Color
		{
			get { return color.Current; }
			set
			{
				PrepareLocalChange();
				color.Local = value;
			}
		}

		/// <summary>
		/// An empty colour means no background is drawn, so setting Color.Empty locally turns off a
		/// background from the external source.
		/// </summary>
		[Description("The colour behind the text; an empty colour draws no background.")]
		public Color BackgroundColor
		{
			get { return backgroundColor.Current; }
			set
			{
				PrepareLocalChange();
				backgroundColor.Local = value;
			}
		}

		[Description("The horizontal alignment of the text.")]
		public StringAlignment HorizontalAlignment
		{
			get { return horizontalAlignment.Current; }
			set
			{
				PrepareLocalChange();
				horizontalAlignment.Local = value;
			}
		}

		[Description("The vertical alignment of the text.")]
		public VerticalAlignment VerticalAlignment
		{
			get { return verticalAlignment.Current; }
			set
			{
				PrepareLocalChange();
				verticalAlignment.Local = value;
			}
		}

		[Description("How text that does not fit is trimmed.")]
		public StringTrimming Trimming
		{
			get { return trimming.Current; }
			set
			{
				PrepareLocalChange();
				trimming.Local = value;
			}
		}

		[Description("The margins between the text and its box.")]
		public Margins2DExtended Margins
		{
			get { return margins.Current; }
			set
			{
				PrepareLocalChange();
				margins.Local = value;
			}
		}

		[Description("Whether the text wraps to the width of its box.")]
		public bool Wrap
		{
			get { return wrap.Current; }
			set
			{
				PrepareLocalChange();
				wrap.Local = value;
			}
		}

		[Description("Whether the text is drawn antialiased.")]
		public bool EnableAntialiasing
		{
			get { return enableAntialiasing.Current; }
			set
			{
				PrepareLocalChange();
				enableAntialiasing.Local = value;
			}
		}

		/// <summary>
		/// As with BackgroundColor, an empty colour turns the shadow off.
		/// </summary>
		[Description("The colour of the text's shadow; an empty colour draws no shadow.")]
		public Color ShadowColor
		{
			get { return shadowColor.Current; }
			set
			{
				PrepareLocalChange();
				shadowColor.Local = value;
			}
		}
		#endregion
	}
}
