using System;
using System.ComponentModel;
using System.Drawing;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Style properties for the fill (brush) of a shape: fill type, colours, hatch, gradient, image and shadow colour.
	/// </summary>
	/// <remarks>
	/// Each value is kept in a basic style property held in a field named after the property with
	/// its first letter lower-cased (see <see cref="StylePropertyHelper"/>). A value is either
	/// local or taken from the matching property of the external source.
	/// </remarks>
	[TypeConverter(typeof(IxdaLio.DrariRix.Design.FillPropertiesConverter))]
	public sealed class FillProperties : BaseStyleProperty, ICompositeTypeStyleProperty
	{
		#region Private fields

		private StyleFillType type;
		private StyleFillColor color;
		private StyleFillEndColor endColor;
		private StyleHatchType hatchType;
		private StyleGradientType gradientType;
		private StyleBoolean enableGammaCorrection;
		private StyleImage image;
		private StyleWrapMode imageWrapMode;
		private StyleColor shadowColor;

		/// <summary>
		/// The properties this one inherits its values from, or null.
		/// </summary>
		private FillProperties external;

		#endregion

		#region Constructors

		public FillProperties()
			: base()
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		public FillProperties(string name)
			: base(name)
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		public FillProperties(string name, BaseStyleProperty parent)
			: base(name, parent)
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		public FillProperties(string name, FillProperties external)
			: this(name)
		{
			SetExternalSource(external, false);
		}

		public FillProperties(string name, BaseStyleProperty parent, FillProperties external)
			: this(name, parent)
		{
			SetExternalSource(external, false);
		}

		/// <summary>
		/// Constructor used when the object is read from an archive; Deserialize restores the rest.
		/// </summary>
		private FillProperties(StructuredDeserializationArchive archive)
			: base(archive)
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		private void CreateProperties()
		{
			type = new StyleFillType("Type", this);
			color = new StyleFillColor("Color", this);
			endColor = new StyleFillEndColor("EndColor", this);
			hatchType = new StyleHatchType("HatchType", this);
			gradientType = new StyleGradientType("GradientType", this);
			enableGammaCorrection = new StyleBoolean("EnableGammaCorrection", this);
			image = new StyleImage("Image", this);
			imageWrapMode = new StyleWrapMode("ImageWrapMode", this);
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
			FillProperties clone = (Parent == null) ? new FillProperties(Name) : new FillProperties(Name, Parent);
			CopyValue(clone);
			return clone;
		}

		/// <summary>
		/// Returns true when every value in effect equals the one of the given properties.
		/// </summary>
		public bool CompareValue(FillProperties other)
		{
			if (other == null)
				throw new ArgumentNullException("other");
			return StylePropertyHelper.CompareValues(Properties, other.Properties);
		}

		/// <summary>
		/// Copies only the local values (and local flags) to the given properties; their external
		/// source is left as it is.
		/// </summary>
		public void CopyLocalValue(FillProperties copyTo)
		{
			if (copyTo == null)
				throw new ArgumentNullException("copyTo");
			copyTo.PrepareLocalChange();
			StylePropertyHelper.CopyLocalValues(Properties, copyTo.Properties);
		}

		/// <summary>
		/// Copies the external source and the local values to the given properties.
		/// </summary>
		public void CopyValue(FillProperties copyTo)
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
		public void LocalizeDifference(FillProperties other)
		{
			if (other == null)
				throw new ArgumentNullException("other");
			PrepareLocalChange();
			StylePropertyHelper.LocalizeDifference(Properties, other.Properties);
		}

		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
		{
			return Merge((FillProperties)mergeWith, parent);
		}

		/// <summary>
		/// Returns new properties holding the local values of both; where both are local this side wins.
		/// </summary>
		public FillProperties Merge(FillProperties mergeWith, BaseStyleProperty parent)
		{
			string name = (Name == mergeWith.Name || Name.Length > 0) ? Name : mergeWith.Name;
			FillProperties merged = (parent != null) ? new FillProperties(name, parent) : new FillProperties(name);
			merged.SetExternalSource(external != null ? external : mergeWith.external, false);
			StylePropertyHelper.MergeLocalValues(merged.Properties, Properties, mergeWith.Properties);
			return merged;
		}

		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
		{
			SetExternalSource(external as FillProperties, keepLocalValue);
		}

		/// <summary>
		/// Sets the properties this one inherits from; without keepLocalValue the local values are cleared.
		/// </summary>
		public void SetExternalSource(FillProperties external, bool keepLocalValue)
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

		public void ResetType()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "Type");
		}

		public bool ShouldSerializeType()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "Type");
		}

		public void ResetColor()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "Color");
		}

		public bool ShouldSerializeColor()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "Color");
		}

		public void ResetEndColor()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "EndColor");
		}

		public bool ShouldSerializeEndColor()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "EndColor");
		}

		public void ResetHatchType()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "HatchType");
		}

		public bool ShouldSerializeHatchType()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "HatchType");
		}

		public void ResetGradientType()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "GradientType");
		}

		public bool ShouldSerializeGradientType()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "GradientType");
		}

		public void ResetEnableGammaCorrection()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "EnableGammaCorrection");
		}

		public bool ShouldSerializeEnableGammaCorrection()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "EnableGammaCorrection");
		}

		public void ResetImage()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "Image");
		}

		public bool ShouldSerializeImage()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "Image");
		}

		public void ResetImageWrapMode()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "ImageWrapMode");
		}

		public bool ShouldSerializeImageWrapMode()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "ImageWrapMode");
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
				SetExternalSource(archive.ReadObject() as FillProperties, false);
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
		public FillProperties ExternalSource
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
			get { return new IBasicTypeStyleProperty[] { type, color, endColor, hatchType, gradientType, enableGammaCorrection, image, imageWrapMode, shadowColor }; }
		}

		[Description("The kind of fill: solid, hatch, gradient or image.")]
		[Editor(typeof(IxdaLio.DrariRix.Design.StyleFillTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public FillType Type
		{
			get { return type.Current; }
			set
			{
				PrepareLocalChange();
				type.Local = value;
			}
		}

		[Description("The fill colour; the start colour of a gradient and the foreground of a hatch.")]
		public Color Color
		{
			get { return color.Current; }
			set
			{
				PrepareLocalChange();
				color.Local = value;
			}
		}

		[Description("The end colour of a gradient and the background of a hatch.")]
		public Color EndColor
		{
			get { return endColor.Current; }
			set
			{
				PrepareLocalChange();
				endColor.Local = value;
			}
		}

		[Description("The hatch pattern used by a hatch fill.")]
		[Editor(typeof(IxdaLio.DrariRix.Design.StyleHatchTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public HatchType HatchType
		{
			get { return hatchType.Current; }
			set
			{
				PrepareLocalChange();
				hatchType.Local = value;
			}
		}

		[Description("The direction of a gradient fill.")]
		[Editor(typeof(IxdaLio.DrariRix.Design.StyleGradientTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public GradientType GradientType
		{
			get { return gradientType.Current; }
			set
			{
				PrepareLocalChange();
				gradientType.Local = value;
			}
		}

		[Description("Whether gamma correction is applied to a gradient fill.")]
		public bool EnableGammaCorrection
		{
			get { return enableGammaCorrection.Current; }
			set
			{
				PrepareLocalChange();
				enableGammaCorrection.Local = value;
			}
		}

		[Description("The image used by an image fill.")]
		public ImageDescriptor Image
		{
			get { return image.Current; }
			set
			{
				PrepareLocalChange();
				image.Local = value;
			}
		}

		[Description("How the image of an image fill covers the area.")]
		public ImageWrapMode ImageWrapMode
		{
			get { return imageWrapMode.Current; }
			set
			{
				PrepareLocalChange();
				imageWrapMode.Local = value;
			}
		}

		[Description("The colour of the fill's shadow; an empty colour draws no shadow.")]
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
