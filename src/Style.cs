using System;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// The visual presentation of an element: its fill, outline and text properties.
	/// </summary>
	/// <remarks>
	/// A style takes every value it does not hold locally from its base style. A share (made by
	/// <see cref="CreateShare(string)"/>) holds no values at all and shows those of its shared
	/// style; the first local value written to a share turns it into an ordinary style that keeps
	/// the shared style's look: it takes over the shared style's local values and the shared
	/// style's base style.
	/// </remarks>
	[TypeConverter(typeof(IxdaLio.DrariRix.Design.StyleConverter))]
	public class Style : CompositeStyleProperty<Style>
	{
		#region Private fields

		private FillProperties fillProperties;
		private OutlineProperties outlineProperties;
		private TextProperties textProperties;

		/// <summary>
		/// True for a share: the external style is then the shared style.
		/// </summary>
		private bool shared;

		#endregion

		#region Constructors

		public Style(string name)
			: base(name)
		{
		}

		public Style(string name, Style baseStyle)
			: this(name)
		{
			if (baseStyle != null)
				SetExternalSource(baseStyle, false);
		}

		/// <summary>
		/// Constructor used when the style is read from an archive; Deserialize restores the rest.
		/// </summary>
		protected Style(StructuredDeserializationArchive archive)
			: base(archive)
		{
		}

		protected override void CreateProperties()
		{
			fillProperties = new FillProperties("FillProperties", this);
			outlineProperties = new OutlineProperties("OutlineProperties", this);
			textProperties = new TextProperties("TextProperties", this);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Creates a copy of the style: same name, base or shared style and local values.
		/// </summary>
		public override object Clone()
		{
			Style clone = new Style(Name);
			CopyValue(clone);
			return clone;
		}

		/// <summary>
		/// Returns true when every value in effect equals the one of the given style.
		/// </summary>
		public bool CompareValue(Style style)
		{
			if (style == null)
				throw new ArgumentNullException("style");
			return fillProperties.CompareValue(style.fillProperties)
				&& outlineProperties.CompareValue(style.outlineProperties)
				&& textProperties.CompareValue(style.textProperties);
		}

		/// <summary>
		/// Copies the base or shared style and the local values to the given style.
		/// </summary>
		public void CopyValue(Style copyTo)
		{
			if (copyTo == null)
				throw new ArgumentNullException("copyTo");
			if (copyTo == this)
				return;
			copyTo.DelayValueChangedEvent(true, true);
			try
			{
				copyTo.shared = false;
				copyTo.SetExternalSource(External, false);
				CopyLocalValues(this, copyTo);
				copyTo.shared = shared;
			}
			finally
			{
				copyTo.DelayValueChangedEvent(false, true);
			}
		}

		/// <summary>
		/// Creates a share of this style with the same name.
		/// </summary>
		public Style CreateShare()
		{
			return CreateShare(Name);
		}

		/// <summary>
		/// Creates a share of this style: a style with the given name that shows this style's
		/// values until a value of it is set. A share of a share shares the same style.
		/// </summary>
		public Style CreateShare(string name)
		{
			Style source = this;
			while (source.shared && source.External != null)
				source = source.External;

			Style share = new Style(name);
			share.SetExternalSource(source, false);
			share.shared = true;
			return share;
		}

		/// <summary>
		/// Makes local every inherited value that differs from the given style, so the style keeps
		/// its look when it is based on that style.
		/// </summary>
		public void LocalizeDifference(Style style)
		{
			if (style == null)
				throw new ArgumentNullException("style");
			fillProperties.LocalizeDifference(style.fillProperties);
			outlineProperties.LocalizeDifference(style.outlineProperties);
			textProperties.LocalizeDifference(style.textProperties);
		}

		public override IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent)
		{
			return Merge((Style)mergeWith);
		}

		/// <summary>
		/// Returns a new style holding the local values of both; where both are local this side wins.
		/// </summary>
		public Style Merge(Style mergeWith)
		{
			Style merged = new Style(GetMergedName(mergeWith));
			Style mergedExternal = (External != null) ? BaseStyle : mergeWith.BaseStyle;
			merged.SetExternalSource(mergedExternal, false);
			StylePropertyHelper.MergeLocalValues(merged.fillProperties.Properties, fillProperties.Properties, mergeWith.fillProperties.Properties);
			StylePropertyHelper.MergeLocalValues(merged.outlineProperties.Properties, outlineProperties.Properties, mergeWith.outlineProperties.Properties);
			StylePropertyHelper.MergeLocalValues(merged.textProperties.Properties, textProperties.Properties, mergeWith.textProperties.Properties);
			return merged;
		}

		public void ResetBaseStyle()
		{
			BaseStyle = null;
		}

		public bool ShouldSerializeBaseStyle()
		{
			return BaseStyle != null;
		}

		public override string ToString()
		{
			return Name;
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Reads the share flag, the base or shared style and the local values.
		/// </summary>
		protected override void DeserializeValues(StructuredDeserializationArchive archive)
		{
			bool isShare = archive.ReadBoolean();
			SetExternalSource(archive.ReadObject() as Style, false);
			shared = isShare && External != null;
			fillProperties.ReadLocalValues(archive);
			outlineProperties.ReadLocalValues(archive);
			textProperties.ReadLocalValues(archive);
		}

		/// <summary>
		/// Writes the share flag, the base or shared style and the local values.
		/// </summary>
		protected override void SerializeValues(StructuredSerializationArchive archive)
		{
			archive.Write(shared);
			archive.WriteObject(External);
			fillProperties.WriteLocalValues(archive);
			outlineProperties.WriteLocalValues(archive);
			textProperties.WriteLocalValues(archive);
		}

		#endregion

		#region Protected and internal methods

		/// <summary>
		/// The external style (the shared style of a share, otherwise the base style) must not be
		/// this style nor a style based on it.
		/// </summary>
		protected override void CheckExternalSource(Style external)
		{
			for (Style ancestor = external; ancestor != null; ancestor = ancestor.External)
				if (ancestor == this)
					throw new ArgumentException("A style cannot be based on itself or on a style based on it.", "external");
		}

		/// <summary>
		/// A style without an external style is no share.
		/// </summary>
		protected override void OnExternalSourceSet()
		{
			if (External == null)
				shared = false;
		}

		/// <summary>
		/// A share becomes an ordinary style before a value of it becomes local.
		/// </summary>
		internal override void PrepareLocalChange()
		{
			Unshare();
		}

		/// <summary>
		/// Turns a share into an ordinary style with the same look: it takes over the local values
		/// of the shared style and is based on the shared style's base style. Does nothing for a
		/// style that is not a share.
		/// </summary>
		internal void Unshare()
		{
			if (!shared)
				return;
			Style sharedStyle = External;
			shared = false;
			if (sharedStyle == null)
				return;

			DelayValueChangedEvent(true, false);
			try
			{
				CopyLocalValues(sharedStyle, this);
				SetExternalSource(sharedStyle.BaseStyle, true);
			}
			finally
			{
				DelayValueChangedEvent(false, false);
			}
		}

		/// <summary>
		/// Copies the local values of the fill, outline and text properties of one style to another.
		/// </summary>
		private static void CopyLocalValues(Style source, Style destination)
		{
			StylePropertyHelper.CopyLocalValues(source.fillProperties.Properties, destination.fillProperties.Properties);
			StylePropertyHelper.CopyLocalValues(source.outlineProperties.Properties, destination.outlineProperties.Properties);
			StylePropertyHelper.CopyLocalValues(source.textProperties.Properties, destination.textProperties.Properties);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the style this one takes the values it does not hold from. A share has no
		/// base style; setting one makes it an ordinary style.
		/// </summary>
		[Category("General")]
		[Description("The style this style takes the values it does not define from.")]
		[TypeConverter(typeof(IxdaLio.DrariRix.Design.ExternalStyleConverter))]
		public Style BaseStyle
		{
			get { return shared ? null : External; }
			set
			{
				if (value != BaseStyle)
				{
					if (shared)
						Unshare();
					SetExternalSource(value, true);
				}
			}
		}

		/// <summary>
		/// Gets the style this share shows, or null when the style is not a share.
		/// </summary>
		[Browsable(false), Hookable(false), Recordable(false)]
		public Style SharedStyle
		{
			get { return shared ? External : null; }
		}

		[Category("Appearance")]
		[Description("The fill properties of the style.")]
		public FillProperties FillProperties
		{
			get { return fillProperties; }
		}

		[Category("Appearance")]
		[Description("The outline properties of the style.")]
		public OutlineProperties OutlineProperties
		{
			get { return outlineProperties; }
		}

		[Category("Appearance")]
		[Description("The text properties of the style.")]
		public TextProperties TextProperties
		{
			get { return textProperties; }
		}

		/// <summary>
		/// The fill, outline and text properties.
		/// </summary>
		internal override IStyleProperty[] ContainedProperties
		{
			get { return new IStyleProperty[] { fillProperties, outlineProperties, textProperties }; }
		}

		#endregion
	}
}
