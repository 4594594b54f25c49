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
	public class Style : BaseStyleProperty, ICompositeTypeStyleProperty
	{
		#region Private fields

		private FillProperties fillProperties;
		private OutlineProperties outlineProperties;
		private TextProperties textProperties;

		/// <summary>
		/// The base style, or the shared style of a share.
		/// </summary>
		private Style external;

		/// <summary>
		/// True for a share: the external style is then the shared style.
		/// </summary>
		private bool shared;

		#endregion

		#region Constructors

		public Style(string name)
			: base(name)
		{
			CreateProperties();
			InitializationCompleted = true;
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
			CreateProperties();
			InitializationCompleted = true;
		}

		private void CreateProperties()
		{
			fillProperties = new FillProperties("FillProperties", this);
			outlineProperties = new OutlineProperties("OutlineProperties", this);
			textProperties = new TextProperties("TextProperties", this);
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
				copyTo.SetExternalSource(external, false);
				StylePropertyHelper.CopyLocalValues(fillProperties.Properties, copyTo.fillProperties.Properties);
				StylePropertyHelper.CopyLocalValues(outlineProperties.Properties, copyTo.outlineProperties.Properties);
				StylePropertyHelper.CopyLocalValues(textProperties.Properties, copyTo.textProperties.Properties);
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
			while (source.shared && source.external != null)
				source = source.external;

			Style share = new Style(name);
			share.SetExternalSource(source, false);
			share.shared = true;
			return share;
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
			Unshare();
			StylePropertyHelper.Localize(Properties, replaceCurrentLocalValue);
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
			string name = (Name == mergeWith.Name || Name.Length > 0) ? Name : mergeWith.Name;
			Style merged = new Style(name);
			Style mergedExternal = (external != null) ? BaseStyle : mergeWith.BaseStyle;
			merged.SetExternalSource(mergedExternal, false);
			StylePropertyHelper.MergeLocalValues(merged.fillProperties.Properties, fillProperties.Properties, mergeWith.fillProperties.Properties);
			StylePropertyHelper.MergeLocalValues(merged.outlineProperties.Properties, outlineProperties.Properties, mergeWith.outlineProperties.Properties);
			StylePropertyHelper.MergeLocalValues(merged.textProperties.Properties, textProperties.Properties, mergeWith.textProperties.Properties);
			return merged;
		}

		public override void SetExternalSource(IStyleProperty external, bool keepLocalValue)
		{
			SetExternalSource(external as Style, keepLocalValue);
		}

		/// <summary>
		/// Sets the style this one takes its values from (the shared style of a share, otherwise
		/// the base style); without keepLocalValue the local values are cleared.
		/// </summary>
		public void SetExternalSource(Style external, bool keepLocalValue)
		{
			for (Style ancestor = external; ancestor != null; ancestor = ancestor.external)
				if (ancestor == this)
					throw new ArgumentException("A style cannot be based on itself or on a style based on it.", "external");
			bool raise = this.external != external || (!keepLocalValue && HasLocalValue);
			DelayValueChangedEvent(true, raise);
			try
			{
				this.external = external;
				if (external == null)
					shared = false;
				fillProperties.SetExternalSource(external != null ? external.fillProperties : null, keepLocalValue);
				outlineProperties.SetExternalSource(external != null ? external.outlineProperties : null, keepLocalValue);
				textProperties.SetExternalSource(external != null ? external.textProperties : null, keepLocalValue);
			}
			finally
			{
				DelayValueChangedEvent(false, raise);
			}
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

		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			Deserializing = true;
			try
			{
				base.Deserialize(archive);
				archive.ReadVersion(1, 0, 0, 0);
				SetName(archive.ReadString());
				bool isShare = archive.ReadBoolean();
				SetExternalSource(archive.ReadObject() as Style, false);
				shared = isShare && external != null;
				fillProperties.ReadLocalValues(archive);
				outlineProperties.ReadLocalValues(archive);
				textProperties.ReadLocalValues(archive);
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
			archive.Write(shared);
			archive.WriteObject(external);
			fillProperties.WriteLocalValues(archive);
			outlineProperties.WriteLocalValues(archive);
			textProperties.WriteLocalValues(archive);
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Turns a share into an ordinary style with the same look: it takes over the local values
		/// of the shared style and is based on the shared style's base style. Does nothing for a
		/// style that is not a share.
		/// </summary>
		internal void Unshare()
		{
			if (!shared)
				return;
			Style sharedStyle = external;
			shared = false;
			if (sharedStyle == null)
				return;

			DelayValueChangedEvent(true, false);
			try
			{
				StylePropertyHelper.CopyLocalValues(sharedStyle.fillProperties.Properties, fillProperties.Properties);
				StylePropertyHelper.CopyLocalValues(sharedStyle.outlineProperties.Properties, outlineProperties.Properties);
				StylePropertyHelper.CopyLocalValues(sharedStyle.textProperties.Properties, textProperties.Properties);
				SetExternalSource(sharedStyle.BaseStyle, true);
			}
			finally
			{
				DelayValueChangedEvent(false, false);
			}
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
			get { return shared ? null : external; }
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
			get { return shared ? external : null; }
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
		/// Gets whether the style holds any local value.
		/// </summary>
		[Browsable(false), Hookable(false), Recordable(false)]
		public bool HasLocalValue
		{
			get { return StylePropertyHelper.HasLocalValue(Properties); }
		}

		private IStyleProperty[] Properties
		{
			get { return new IStyleProperty[] { fillProperties, outlineProperties, textProperties }; }
		}

		#endregion
	}
}
