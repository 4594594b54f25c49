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
	/// <remarks>
	/// Each value is kept in a basic style property held in a field named after the property with
	/// its first letter lower-cased (see <see cref="StylePropertyHelper"/>). A value is either
	/// local or taken from the matching property of the external source.
	/// </remarks>
	[TypeConverter(typeof(IxdaLio.DrariRix.Design.TextPropertiesConverter))]
	public sealed class TextProperties : BaseStyleProperty, ICompositeTypeStyleProperty
	{
		#region Private fields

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

		/// <summary>
		/// The properties this one inherits its values from, or null.
		/// </summary>
		private TextProperties external;

		#endregion

		#region Constructors

		public TextProperties()
			: base()
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		public TextProperties(string name)
			: base(name)
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		public TextProperties(string name, BaseStyleProperty parent)
			: base(name, parent)
		{
			CreateProperties();
			InitializationCompleted = true;
		}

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

		/// <summary>
		/// Constructor used when the object is read from an archive; Deserialize restores the rest.
		/// </summary>
		private TextProperties(StructuredDeserializationArchive archive)
			: base(archive)
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		private void CreateProperties()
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

		#endregion

		#region Public methods

		public override void ClearLocalValue()
		{
			bool raise = HasLocalValue;
			DelayValueChangedEvent(true, raise);
			try
			{
				StylePropertyHelper.ClearLocalValues(Properties);
			}
			finally
			{
				DelayValueChangedEvent(false, raise);
			}
		}

		/// <summary>
		/// Creates a copy with the same name, parent, external source and local values.
		/// </summary>
		public override object Clone()
		{
			TextProperties clone = (Parent == null) ? new TextProperties(Name) : new TextProperties(Name, Parent);
			CopyValue(clone);
			return clone;
		}

		/// <summary>
		/// Returns true when every value in effect equals the one of the given properties.
		/// </summary>
		public bool CompareValue(TextProperties other)
		{
			if (other == null)
				throw new ArgumentNullException("other");
			return StylePropertyHelper.CompareValues(Properties, other.Properties);
		}

		/// <summary>
		/// Copies only the local values (and local flags) to the given properties; their external
		/// source is left as it is.
		/// </summary>
		public void CopyLocalValue(TextProperties copyTo)
		{
			if (copyTo == null)
				throw new ArgumentNullException("copyTo");
			copyTo.PrepareLocalChange();
			StylePropertyHelper.CopyLocalValues(Properties, copyTo.Properties);
		}

		/// <summary>
		/// Copies the external source and the local values to the given properties.
		/// </summary>
		public void CopyValue(TextProperties copyTo)
		{
			if (copyTo == null)
				throw new ArgumentNullException("copyTo");
			copyTo.DelayValueChangedEvent(true, true);
			try
			{
				copyTo.SetExternalSource(external, true);
				StylePropertyHelper.CopyLocalValues(Properties, copyTo.Properties);
			}
			finally
			{
				copyTo.DelayValueChangedEvent(false, true);
			}
		}

		public override void Dispose()
		{
			if (!Disposed)
			{
				StylePropertyHelper.Dispose(Properties);
				external = null;
			}
			base.Dispose();
		}

		public override void Localize(bool replaceCurrentLocalValue)
		{
			PrepareLocalChange();
			StylePropertyHelper.Localize(Properties, replaceCurrentLocalValue);
		}

		/// <summary>
		/// Makes local every inherited value that differs from the given properties.
		/// </summary>
		public void LocalizeDifference(TextProperties other)
		{
			if (other == null)
				throw new ArgumentNullException("other");
			PrepareLocalChange();
			StylePropertyHelper.LocalizeDifference(Properties, other.Properties);
		}

		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
		{
			return Merge((TextProperties)mergeWith, parent);
		}

		/// <summary>
		/// Returns new properties holding the local values of both; where both are local this side wins.
		/// </summary>
		public TextProperties Merge(TextProperties mergeWith, BaseStyleProperty parent)
		{
			string name = (Name == mergeWith.Name || Name.Length > 0) ? Name : mergeWith.Name;
			TextProperties merged = (parent != null) ? new TextProperties(name, parent) : new TextProperties(name);
			merged.SetExternalSource(external != null ? external : mergeWith.external, false);
			StylePropertyHelper.MergeLocalValues(merged.Properties, Properties, mergeWith.Properties);
			return merged;
		}

		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
		{
			SetExternalSource(external as TextProperties, keepLocalValue);
		}

		/// <summary>
		/// Sets the properties this one inherits from; without keepLocalValue the local values are cleared.
		/// </summary>
		public void SetExternalSource(TextProperties external, bool keepLocalValue)
		{
			if (external == this)
				throw new ArgumentException("Style properties cannot inherit from themselves.", "external");
			bool raise = this.external != external || (!keepLocalValue && HasLocalValue);
			DelayValueChangedEvent(true, raise);
			try
			{
				this.external = external;
				StylePropertyHelper.SetExternalSources(Properties, external != null ? external.Properties : null, keepLocalValue);
			}
			finally
			{
				DelayValueChangedEvent(false, raise);
			}
		}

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
			StringFormat format = new StringFormat(StringFormat.GenericTypographic);
			format.Alignment = HorizontalAlignment;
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
			if (Wrap)
				format.FormatFlags &= ~StringFormatFlags.NoWrap;
			else
				format.FormatFlags |= StringFormatFlags.NoWrap;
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

		#region Serialization

		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			Deserializing = true;
			try
			{
				base.Deserialize(archive);
				archive.ReadVersion(1, 0, 0, 0);
				SetName(archive.ReadString());
				SetExternalSource(archive.ReadObject() as TextProperties, false);
				ReadLocalValues(archive);
			}
			finally
			{
				Deserializing = false;
			}
		}

		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize(archive);
			archive.WriteVersion(1, 0, 0, 0);
			archive.Write(Name);
			archive.WriteObject(external);
			WriteLocalValues(archive);
		}

		/// <summary>
		/// Reads the local values written by WriteLocalValues.
		/// </summary>
		internal void ReadLocalValues(StructuredDeserializationArchive archive)
		{
			StylePropertyHelper.ReadLocalValues(archive, Properties);
		}

		/// <summary>
		/// Writes the local values; the owner of these properties writes their external source.
		/// </summary>
		internal void WriteLocalValues(StructuredSerializationArchive archive)
		{
			StylePropertyHelper.WriteLocalValues(archive, Properties);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// A style that shares another style holds no values of its own: before a value of it
		/// becomes local it takes over the values of the shared style (see <see cref="Style.SharedStyle"/>).
		/// </summary>
		private void PrepareLocalChange()
		{
			Style style = Parent as Style;
			if (style != null)
				style.Unshare();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the properties this one inherits its values from, or null.
		/// </summary>
		[Browsable(false), Hookable(false), Recordable(false)]
		public TextProperties ExternalSource
		{
			get { return external; }
		}

		/// <summary>
		/// Gets whether any value is local.
		/// </summary>
		[Browsable(false), Hookable(false), Recordable(false)]
		public bool HasLocalValue
		{
			get { return StylePropertyHelper.HasLocalValue(Properties); }
		}

		/// <summary>
		/// The basic properties in a fixed order.
		/// </summary>
		internal IBasicTypeStyleProperty[] Properties
		{
			get { return new IBasicTypeStyleProperty[] { font, color, backgroundColor, horizontalAlignment, verticalAlignment, trimming, margins, wrap, enableAntialiasing, shadowColor }; }
		}

		[Description("The font of the text.")]
		public Font Font
		{
			get { return font.Current; }
			set
			{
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
