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
	/// <remarks>
	/// Each value is kept in a basic style property held in a field named after the property with
	/// its first letter lower-cased (see <see cref="StylePropertyHelper"/>). A value is either
	/// local or taken from the matching property of the external source.
	/// </remarks>
	[TypeConverter(typeof(IxdaLio.DrariRix.Design.OutlinePropertiesConverter))]
	public sealed class OutlineProperties : BaseStyleProperty, ICompositeTypeStyleProperty
	{
		#region Private fields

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

		/// <summary>
		/// The properties this one inherits its values from, or null.
		/// </summary>
		private OutlineProperties external;

		#endregion

		#region Constructors

		public OutlineProperties()
			: base()
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		public OutlineProperties(string name)
			: base(name)
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		public OutlineProperties(string name, BaseStyleProperty parent)
			: base(name, parent)
		{
			CreateProperties();
			InitializationCompleted = true;
		}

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

		/// <summary>
		/// Constructor used when the object is read from an archive; Deserialize restores the rest.
		/// </summary>
		private OutlineProperties(StructuredDeserializationArchive archive)
			: base(archive)
		{
			CreateProperties();
			InitializationCompleted = true;
		}

		private void CreateProperties()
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
			OutlineProperties clone = (Parent == null) ? new OutlineProperties(Name) : new OutlineProperties(Name, Parent);
			CopyValue(clone);
			return clone;
		}

		/// <summary>
		/// Returns true when every value in effect equals the one of the given properties.
		/// </summary>
		public bool CompareValue(OutlineProperties other)
		{
			if (other == null)
				throw new ArgumentNullException("other");
			return StylePropertyHelper.CompareValues(Properties, other.Properties);
		}

		/// <summary>
		/// Copies only the local values (and local flags) to the given properties; their external
		/// source is left as it is.
		/// </summary>
		public void CopyLocalValue(OutlineProperties copyTo)
		{
			if (copyTo == null)
				throw new ArgumentNullException("copyTo");
			copyTo.PrepareLocalChange();
			StylePropertyHelper.CopyLocalValues(Properties, copyTo.Properties);
		}

		/// <summary>
		/// Copies the external source and the local values to the given properties.
		/// </summary>
		public void CopyValue(OutlineProperties copyTo)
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
		public void LocalizeDifference(OutlineProperties other)
		{
			if (other == null)
				throw new ArgumentNullException("other");
			PrepareLocalChange();
			StylePropertyHelper.LocalizeDifference(Properties, other.Properties);
		}

		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
		{
			return Merge((OutlineProperties)mergeWith, parent);
		}

		/// <summary>
		/// Returns new properties holding the local values of both; where both are local this side wins.
		/// </summary>
		public OutlineProperties Merge(OutlineProperties mergeWith, BaseStyleProperty parent)
		{
			string name = (Name == mergeWith.Name || Name.Length > 0) ? Name : mergeWith.Name;
			OutlineProperties merged = (parent != null) ? new OutlineProperties(name, parent) : new OutlineProperties(name);
			merged.SetExternalSource(external != null ? external : mergeWith.external, false);
			StylePropertyHelper.MergeLocalValues(merged.Properties, Properties, mergeWith.Properties);
			return merged;
		}

		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
		{
			SetExternalSource(external as OutlineProperties, keepLocalValue);
		}

		/// <summary>
		/// Sets the properties this one inherits from; without keepLocalValue the local values are cleared.
		/// </summary>
		public void SetExternalSource(OutlineProperties external, bool keepLocalValue)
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
				SetExternalSource(archive.ReadObject() as OutlineProperties, false);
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
		public OutlineProperties ExternalSource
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
			get { return new IBasicTypeStyleProperty[] { color, dashStyle, startCap, endCap, weight, compoundStyle, rounding, joinStyle, enableAntialiasing, shadowColor }; }
		}

		[Description("The colour of the outline.")]
		public Color Color
		{
			get { return color.Current; }
			set
			{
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
			set
			{
				PrepareLocalChange();
				shadowColor.Local = value;
			}
		}
		#endregion
	}
}
