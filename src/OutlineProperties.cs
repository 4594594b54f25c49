/*
 * Holds the ten outline settings of a shape as basic style properties, each created with this
 * object as parent in CreateProperties and exposed through a typed public property. Getters read
 * each field's Current value, while setters call PrepareLocalChange and then store into Local.
 * Each setting also has a Reset and ShouldSerialize pair, found by name through the standard
 * component model pattern, which clears or tests the local value through StylePropertyHelper using
 * the setting's name string. The Properties array lists the fields in the same order
 * CreateProperties creates them.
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
	/// Style properties for the outline (pen) of a shape: colour, dash style, caps, weight, compound and join style, rounding, antialiasing and shadow colour.
	/// </summary>
	[TypeConverter(typeof(IxdaLio.DrariRix.Design.OutlinePropertiesConverter))]
	public sealed class OutlineProperties : BasicCompositeStyleProperty<OutlineProperties>
	{
		#region Private fields

		/// <summary>
		/// The ten fields are assigned only in CreateProperties, where each gets its name and this
		/// object as parent. Those names are the same strings the Reset and ShouldSerialize methods
		/// pass to StylePropertyHelper.
		/// </summary>
		private StyleOutlineColor color;
		private StyleLineDashStyle dashStyle;
		private StyleLineCap startCap;
		private StyleLineCap endCap;
		private StyleLineWeight weight;
		private StyleLineCompoundStyle compoundStyle;
		private StyleMeasurementUnitExtended rounding;
		private StyleLineJoinStyle joinStyle;
		private StyleBoolean enableAntialiasing;
		private StyleColor shadowColor;

		#endregion

		#region Constructors

		public OutlineProperties()
			: base()
		{
		}

		public OutlineProperties(string name)
			: base(name)
		{
		}

		public OutlineProperties(string name, BaseStyleProperty parent)
			: base(name, parent)
		{
		}

		/// <summary>
		/// Chains to the name-only constructor first, so the object is fully built before external
		/// is taken as its external source with false as the second argument. The overload below
		/// does the same with a parent.
		/// </summary>
		public OutlineProperties(string name, OutlineProperties external)
			: this(name)
		{
			SetExternalSource(external, false);
		}

		public OutlineProperties(string name, BaseStyleProperty parent, OutlineProperties external)
			: this(name, parent)
		{
			SetExternalSource(external, false);
		}

		// Used when the object is read from an archive.
		private OutlineProperties(StructuredDeserializationArchive archive)
			: base(archive)
		{
		}

		/// <summary>
		/// The creation order here matches the Properties array. A new setting must be added here,
		/// to that array, and as a public property with a Reset and ShouldSerialize pair to be
		/// handled like the others.
		/// </summary>
		protected override void CreateProperties()
		{
			color = new StyleOutlineColor("Color", this);
			dashStyle = new StyleLineDashStyle("DashStyle", this);
			startCap = new StyleLineCap("StartCap", this);
			endCap = new StyleLineCap("EndCap", this);
			weight = new StyleLineWeight("Weight", this);
			compoundStyle = new StyleLineCompoundStyle("CompoundStyle", this);
			rounding = new StyleMeasurementUnitExtended("Rounding", this);
			joinStyle = new StyleLineJoinStyle("JoinStyle", this);
			enableAntialiasing = new StyleBoolean("EnableAntialiasing", this);
			shadowColor = new StyleColor("ShadowColor", this);
		}

		/// <summary>
		/// A null parent picks the name-only constructor, so the new instance has no parent;
		/// otherwise it is attached to parent under the given name.
		/// </summary>
		internal override OutlineProperties CreateInstance(string name, BaseStyleProperty parent)
		{
			return (parent != null) ? new OutlineProperties(name, parent) : new OutlineProperties(name);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Each Reset method clears only the local value named by its string, after which the
		/// getter returns whatever Current yields without it. Each ShouldSerialize returns true
		/// only while a local value is set, so a property grid or designer treats only locally set
		/// values as changed.
		/// </summary>
		public void ResetColor()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "Color");
		}

		public bool ShouldSerializeColor()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "Color");
		}

		public void ResetDashStyle()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "DashStyle");
		}

		public bool ShouldSerializeDashStyle()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "DashStyle");
		}

		public void ResetStartCap()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "StartCap");
		}

		public bool ShouldSerializeStartCap()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "StartCap");
		}

		public void ResetEndCap()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "EndCap");
		}

		public bool ShouldSerializeEndCap()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "EndCap");
		}

		public void ResetWeight()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "Weight");
		}

		public bool ShouldSerializeWeight()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "Weight");
		}

		public void ResetCompoundStyle()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "CompoundStyle");
		}

		public bool ShouldSerializeCompoundStyle()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "CompoundStyle");
		}

		public void ResetRounding()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "Rounding");
		}

		public bool ShouldSerializeRounding()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "Rounding");
		}

		public void ResetJoinStyle()
		{
			StylePropertyHelper.ClearCompositeTypePropertyLocalValue(this, "JoinStyle");
		}

		public bool ShouldSerializeJoinStyle()
		{
			return StylePropertyHelper.CompositeTypePropertyHasLocalValue(this, "JoinStyle");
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
			// A new array is built on each get, so replacing its entries leaves the fields
			// unchanged. Each entry's position follows the creation order in CreateProperties.
			get { return new IBasicTypeStyleProperty[] { color, dashStyle, startCap, endCap, weight, compoundStyle, rounding, joinStyle, enableAntialiasing, shadowColor }; }
		}

		[Description("The colour of the outline.")]
		public Color Color
		{
			get { return color.Current; }
			set
			{
				// Every setter calls PrepareLocalChange before writing Local, and writes Local
				// rather than Current. A value set here therefore counts as local for
				// ShouldSerializeColor and is removed by ResetColor.
				PrepareLocalChange();
				color.Local = value;
			}
		}

		[Description("The dash pattern of the outline.")]
		public LineDashStyle DashStyle
		{
			get { return dashStyle.Current; }
			set
			{
				PrepareLocalChange();
				dashStyle.Local = value;
			}
		}

		[Description("The cap drawn at the start of an open line.")]
		public LineCap StartCap
		{
			get { return startCap.Current; }
			set
			{
				PrepareLocalChange();
				startCap.Local = value;
			}
		}

		[Description("The cap drawn at the end of an open line.")]
		public LineCap EndCap
		{
			get { return endCap.Current; }
			set
			{
				PrepareLocalChange();
				endCap.Local = value;
			}
		}

		[Description("The thickness of the outline.")]
		public LineWeight Weight
		{
			get { return weight.Current; }
			set
			{
				PrepareLocalChange();
				weight.Local = value;
			}
		}

		[Description("Whether the outline is drawn with one or two strokes.")]
		public LineCompoundStyle CompoundStyle
		{
			get { return compoundStyle.Current; }
			set
			{
				PrepareLocalChange();
				compoundStyle.Local = value;
			}
		}

		[Description("The radius used to round the corners of the outline.")]
		public MeasurementUnitExtended Rounding
		{
			get { return rounding.Current; }
			set
			{
				PrepareLocalChange();
				rounding.Local = value;
			}
		}

		[Description("How the segments of the outline are joined.")]
		public LineJoinStyle JoinStyle
		{
			get { return joinStyle.Current; }
			set
			{
				PrepareLocalChange();
				joinStyle.Local = value;
			}
		}

		[Description("Whether the outline is drawn antialiased.")]
		public bool EnableAntialiasing
		{
			get { return enableAntialiasing.Current; }
			set
			{
				PrepareLocalChange();
				enableAntialiasing.Local = value;
			}
		}

		[Description("The colour of the outline's shadow; an empty colour draws no shadow.")]
		public Color ShadowColor
		{
			get { return shadowColor.Current; }
			// Setting Color.Empty stores an empty local value, which is not the same as
			// ResetShadowColor. The reset removes the local value altogether, so Current no longer
			// comes from it.
			set
			{
				PrepareLocalChange();
				shadowColor.Local = value;
			}
		}
		#endregion
	}
}
