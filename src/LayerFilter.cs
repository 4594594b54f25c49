namespace IxdaLio.DrariRix
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using IxdaLio.DrariRix.Design;
	using IxdaLio.Serialization;

	/// <summary>
	/// Presentation filter of a layer: the foreground and background colours applied to the
	/// elements of the layer. <see cref="Color.Empty"/> means the colour is not filtered.
	/// </summary>
	[TypeConverter(typeof(NoNameExpandableObjectConverter))]
	[DefaultEvent("PropertyChanged")]
	[PropertyGridFriendlyTypeName("Layer Filter")]
	public sealed class LayerFilter : ICloneable, IInlineSerialization
	{
		/// <summary>
		/// Constructor. Both colours are left unfiltered.
		/// </summary>
		public LayerFilter()
		{
			foregroundColor = Color.Empty;
			backgroundColor = Color.Empty;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		[Description("Constructor.")]
		private LayerFilter(StructuredDeserializationArchive archive)
		{
		}

		#region ICloneable members

		/// <summary>
		/// Clones the filter; event handlers are not copied.
		/// </summary>
		public object Clone()
		{
			LayerFilter clone = new LayerFilter();
			clone.foregroundColor = foregroundColor;
			clone.backgroundColor = backgroundColor;
			return clone;
		}

		#endregion

		#region IInlineSerialization members

		/// <summary>
		/// Serializes the object using the given archive
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);
			archive.Write(foregroundColor);
			archive.Write(backgroundColor);
		}

		/// <summary>
		/// Deserializes the object using the given archive
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)0);
			foregroundColor = archive.ReadColor();
			backgroundColor = archive.ReadColor();
		}

		/// <summary>
		/// The deserializing flag for the object
		/// </summary>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
			get { return deserializing; }
			set { deserializing = value; }
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Foreground colour applied to the elements of the layer (outlines and text).
		/// </summary>
		[Recordable(true)]
		[Description("Foreground colour applied to the elements of the layer. Empty means not filtered.")]
		public Color ForegroundColor
		{
			get { return foregroundColor; }
			set
			{
				if (foregroundColor != value)
				{
					RaisePropertyChangingEvent("ForegroundColor");
					foregroundColor = value;
					RaisePropertyChangedEvent("ForegroundColor");
				}
			}
		}

		/// <summary>
		/// Background colour applied to the elements of the layer (fills).
		/// </summary>
		[Recordable(true)]
		[Description("Background colour applied to the elements of the layer. Empty means not filtered.")]
		public Color BackgroundColor
		{
			get { return backgroundColor; }
			set
			{
				if (backgroundColor != value)
				{
					RaisePropertyChangingEvent("BackgroundColor");
					backgroundColor = value;
					RaisePropertyChangedEvent("BackgroundColor");
				}
			}
		}

		#endregion

		#region Private members

		private Color foregroundColor;

		private Color backgroundColor;

		private bool deserializing;

		#endregion

		#region Events

		/// <summary>
		/// The PropertyChanged event
		/// </summary>
		[Description("The PropertyChanged event, raised after any object property value has been changed.")]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The PropertyChanging event
		/// </summary>
		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event PropertyChangedEventHandler PropertyChanging;

		private void RaisePropertyChangedEvent(string propertyName)
		{
			if (!Deserializing && PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		private void RaisePropertyChangingEvent(string propertyName)
		{
			if (!Deserializing && PropertyChanging != null)
				PropertyChanging(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
