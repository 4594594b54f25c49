using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace IxdaLio.DrariRix.Geometry2D
{
	/// <summary>
	/// The base of the text primitives: a text laid out in a bounding rectangle.
	/// Derived classes decide how the text fills the rectangle and what figure it adds to a graphics path.
	/// </summary>
	[DefaultEvent("PropertyChanged")]
	[DefaultProperty("Text")]
	public abstract class TextBlock : IInlineSerialization
	{
		private string text;

		private Rectangle2D boundingRect;

		private bool deserializing;

		/// <summary>
		/// The PropertyChanged event, raised after any object property value has been changed.
		/// </summary>
		[Description("The PropertyChanged event, raised after any object property value has been changed.")]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The PropertyChanging event, raised when any object property value is about to be changed.
		/// </summary>
		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event PropertyChangedEventHandler PropertyChanging;

		/// <summary>
		/// Initializes an empty text block: no text and an empty rectangle.
		/// </summary>
		protected TextBlock()
		{
			this.text = string.Empty;
			this.boundingRect = Rectangle2D.Empty;
		}

		/// <summary>
		/// Constructor used by deserialization; the values are read by <see cref="Deserialize"/>.
		/// </summary>
		[Description("Constructor.")]
		protected TextBlock(StructuredDeserializationArchive archive)
		{
			this.text = string.Empty;
			this.boundingRect = Rectangle2D.Empty;
		}

		/// <summary>
		/// Initializes a text block with its text and bounding rectangle.
		/// </summary>
		protected TextBlock(string text, Rectangle2D boundingRect)
		{
			this.text = text;
			this.boundingRect = boundingRect;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		[Description("The object's text.")]
		[Recordable(true)]
		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				if (this.text != value)
				{
					this.RaisePropertyChangingEvent("Text");
					this.text = value;
					this.RaisePropertyChangedEvent("Text");
				}
			}
		}

		/// <summary>
		/// Gets or sets the rectangle the text is laid out in.
		/// </summary>
		[Browsable(false)]
		[Recordable(true)]
		[RecordingCollapsible(true)]
		public Rectangle2D BoundingRectangle
		{
			get
			{
				return this.boundingRect;
			}
			set
			{
				if (this.boundingRect != value)
				{
					this.RaisePropertyChangingEvent("BoundingRectangle");
					this.boundingRect = value;
					this.RaisePropertyChangedEvent("BoundingRectangle");
				}
			}
		}

		/// <summary>
		/// Gets or sets the x coordinate of the bounding rectangle.
		/// </summary>
		[Description("X coordinate of the text rectangle")]
		public MeasurementUnit X
		{
			get
			{
				return this.boundingRect.X;
			}
			set
			{
				Rectangle2D rect = this.boundingRect;
				rect.X = value;
				this.BoundingRectangle = rect;
			}
		}

		/// <summary>
		/// Gets or sets the y coordinate of the bounding rectangle.
		/// </summary>
		[Description("Y coordinate of the text rectangle")]
		public MeasurementUnit Y
		{
			get
			{
				return this.boundingRect.Y;
			}
			set
			{
				Rectangle2D rect = this.boundingRect;
				rect.Y = value;
				this.BoundingRectangle = rect;
			}
		}

		/// <summary>
		/// Gets or sets the width of the bounding rectangle.
		/// </summary>
		[Description("Width of the text rectangle")]
		public MeasurementUnit Width
		{
			get
			{
				return this.boundingRect.Width;
			}
			set
			{
				Rectangle2D rect = this.boundingRect;
				rect.Width = value;
				this.BoundingRectangle = rect;
			}
		}

		/// <summary>
		/// Gets or sets the height of the bounding rectangle.
		/// </summary>
		[Description("Height of the text rectangle")]
		public MeasurementUnit Height
		{
			get
			{
				return this.boundingRect.Height;
			}
			set
			{
				Rectangle2D rect = this.boundingRect;
				rect.Height = value;
				this.BoundingRectangle = rect;
			}
		}

		/// <summary>
		/// Gets the bounds of the text block: its layout rectangle.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		public Rectangle2D Bounds
		{
			get
			{
				return this.boundingRect;
			}
		}

		/// <summary>
		/// Gets whether the text block is empty: its rectangle is empty.
		/// </summary>
		[Browsable(false)]
		public bool IsEmpty
		{
			get
			{
				return this.boundingRect.IsEmpty;
			}
		}

		/// <summary>
		/// The deserializing flag for the object. While it is set, no change events are raised.
		/// </summary>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
			get
			{
				return this.deserializing;
			}
			set
			{
				this.deserializing = value;
			}
		}

		#endregion

		#region Geometry

		/// <summary>
		/// Adds the figure of the text block to a graphics path.
		/// </summary>
		public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType)
		{
			this.AddToGraphicsPath(path, unitType, false);
		}

		/// <summary>
		/// Adds the figure of the text block to a graphics path, optionally flattened.
		/// </summary>
		public abstract void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType, bool flatten);

		/// <summary>
		/// Determines whether the point lies in the text block, with the default hit testing thickness of 2 points.
		/// </summary>
		public bool Contains(Point2D point)
		{
			return this.Contains(point, new MeasurementUnit(2, MeasurementUnitType.Point));
		}

		/// <summary>
		/// Determines whether the point lies in the text block's rectangle widened by the outline weight.
		/// </summary>
		public virtual bool Contains(Point2D point, IMeasurementUnit outlineWeight)
		{
			if (this.IsEmpty)
			{
				return false;
			}
			return this.boundingRect.Contains(point, outlineWeight);
		}

		/// <summary>
		/// Determines whether the point lies on the outline of the text block, with the default thickness of 2 pixels.
		/// </summary>
		public bool ContainsOnOutline(Point2D point)
		{
			return this.ContainsOnOutline(point, UnitPixel.FromPixel(2, MeasurementUnitType.Point));
		}

		/// <summary>
		/// Determines whether the point lies on the outline of the text block's rectangle drawn with the outline weight.
		/// </summary>
		public virtual bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
		{
			if (this.IsEmpty)
			{
				return false;
			}
			return this.boundingRect.ContainsOnOutline(point, outlineWeight);
		}

		/// <summary>
		/// Gets the unit type of the bounding rectangle.
		/// </summary>
		public MeasurementUnitType GetUnitType()
		{
			bool mixed;
			return this.GetUnitType(out mixed);
		}

		/// <summary>
		/// Gets the unit type of the bounding rectangle and whether it mixes unit types.
		/// </summary>
		public MeasurementUnitType GetUnitType(out bool mixed)
		{
			return this.boundingRect.GetUnitType(out mixed);
		}

		/// <summary>
		/// Sets the unit type of the bounding rectangle, keeping its size and place.
		/// </summary>
		public void SetUnitType(MeasurementUnitType unitType)
		{
			this.boundingRect.SetUnitType(unitType);
		}

		/// <summary>
		/// Converts the text block to a polyspline along its rectangle.
		/// </summary>
		public Polyspline ToPolyspline()
		{
			return this.boundingRect.ToPolyspline();
		}

		#endregion

		#region Events

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (!this.Deserializing && this.PropertyChanged != null)
			{
				this.PropertyChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the PropertyChanging event.
		/// </summary>
		protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
		{
			if (!this.Deserializing && this.PropertyChanging != null)
			{
				this.PropertyChanging(this, e);
			}
		}

		/// <summary>
		/// Raises the PropertyChanged event for the named property.
		/// </summary>
		protected void RaisePropertyChangedEvent(string propertyName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Raises the PropertyChanging event for the named property.
		/// </summary>
		protected void RaisePropertyChangingEvent(string propertyName)
		{
			this.OnPropertyChanging(new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		#region IInlineSerialization Members

		/// <summary>
		/// Serializes the text and the rectangle. The font and format come from the style of the owner.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public virtual void Serialize(StructuredSerializationArchive archive)
		{
			archive.WriteVersion(1, 0, 0, 0);
			archive.Write(this.text != null ? this.text : string.Empty);
			DomSerializationHelper.WriteRectangle2D(archive, this.boundingRect);
		}

		/// <summary>
		/// Deserializes the text and the rectangle.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public virtual void Deserialize(StructuredDeserializationArchive archive)
		{
			archive.ReadVersion(1, 0, 0, 0);
			this.text = archive.ReadString();
			this.boundingRect = DomSerializationHelper.ReadRectangle2D(archive);
		}

		#endregion
	}
}
