/*
 * Groups nine style values for a shape's fill into one composite property. CreateProperties builds
 * each child under a fixed name with this object as its parent, and Properties returns the
 * children in that same order. Each public property reads its child's Current value. On set, it
 * first calls PrepareLocalChange and then stores the value in the child's Local value. Every
 * property has a Reset and ShouldSerialize pair, the naming pattern the .NET designer uses to
 * reset a value and to decide whether to persist it. Both methods of a pair go through
 * StylePropertyHelper with the child's name.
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
	/// Style properties for the fill (brush) of a shape: fill type, colours, hatch, gradient, image and shadow colour.
	/// </summary>
	[TypeConverter(typeof(IxdaLio.DrariRix.Design.FillPropertiesConverter))]
	public sealed class FillProperties : BasicCompositeStyleProperty<FillProperties>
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

		#endregion

		#region Constructors

		public FillProperties()
			: base()
		{
		}

		public FillProperties(string name)
			: base(name)
		{
		}

		public FillProperties(string name, BaseStyleProperty parent)
			: base(name, parent)
		{
		}

		public FillProperties(string name, FillProperties external)
			: this(name)
		{
			// Links this property to another FillProperties only after this(name) has finished.
			// Both external constructors pass false as the second argument.
			SetExternalSource(external, false);
		}

		public FillProperties(string name, BaseStyleProperty parent, FillProperties external)
			: this(name, parent)
		{
			// Same order as the constructor above, with a parent: the base is built first and the
			// external source is set last.
			SetExternalSource(external, false);
		}

		// Used when the object is read from an archive.
		private FillProperties(StructuredDeserializationArchive archive)
			: base(archive)
		{
		}

		/// <summary>
		/// These are the only assignments of the nine child fields, since no constructor body here
		/// sets them. Each name string here is the one that the Reset and ShouldSerialize methods
		/// below pass to StylePropertyHelper.
		/// </summary>
		protected override void CreateProperties()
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

		internal override FillProperties CreateInstance(string name, BaseStyleProperty parent)
		{
			// Picks the constructor by parent. A null parent gives FillProperties(name), and any
			// other parent gives FillProperties(name, parent). No external source is set on the
			// new instance.
			return (parent != null) ? new FillProperties(name, parent) : new FillProperties(name);
		}

		#endregion

		#region Public methods

		public void ResetType()
		{
			// The designer finds ResetType and ShouldSerializeType by name, so the property grid
			// can reset Type. The string must stay equal to the name given in CreateProperties,
			// here "Type", and the same holds for every pair below.
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "Type");
		}

		public bool ShouldSerializeType()
		{
			// Returns true only when the helper reports a local value for "Type". Otherwise the
			// designer leaves Type out when it persists the object.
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

		#region Properties

		/// <summary>
		/// The basic properties in a fixed order.
		/// </summary>
		internal override IBasicTypeStyleProperty[] Properties
		{
			// A new array is built on each read, so changing it does not replace any field. The
			// order matches CreateProperties, so a new child must be added both there and here.
			get { return new IBasicTypeStyleProperty[] { type, color, endColor, hatchType, gradientType, enableGammaCorrection, image, imageWrapMode, shadowColor }; }
		}

		[Description("The kind of fill: solid, hatch, gradient or image.")]
		[Editor(typeof(IxdaLio.DrariRix.Design.StyleFillTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public FillType Type
		{
			get { return type.Current; }
			set
			{
				// Every setter calls PrepareLocalChange before writing Local. A new setter should
				// keep that order.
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
