using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;

using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{    
	/// <summary>
	/// Diagram page size is defined by its logical (world) and display (page) sizes.
	/// Logical size is used to describe the 'real world' size of the elements on the page; 
	/// display size is used to convert the actual logical size into the display coordinates of any output device.
	/// The ratio between two sizes is represented by the Scale.
	/// </summary>
	[TypeConverterAttribute(typeof(IxdaLio.DrariRix.Design.PageSizeConverter))]
	[DefaultEvent("PropertyChanged")]
	public sealed class PageSize : ICloneable, IInlineSerialization
	{
		#region Public fields and members

		/// <summary>
		/// Page's Display Size with maximal width and height that is supported in the diagram engine.
		/// </summary>
		public static readonly Size2D MaxDisplaySize = new Size2D(new MeasurementUnit(300, MeasurementUnitType.Foot), new MeasurementUnit(300, MeasurementUnitType.Foot));

		/// <summary>
		/// Maximal scale value that is supported in the diagram engine.
		/// </summary>
		public static readonly Scale MaxScaleValue = new Scale(50000, 1);

		/// <summary>
		/// Minimal scale value that is supported in the diagram engine.
		/// </summary>
		public static readonly Scale MinScaleValue = new Scale(1, 1000000);

		#endregion

		#region Private fields and members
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
		/// The deserializing flag for deserialization.
		/// </summary>
		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;

		/// <summary>
		/// Display size of the page: contains actual width and height of the page in display coordinates. Display Size = Logical Size / Scale.
		/// </summary>
		private PageDisplaySize displaySize;

		/// <summary>
		/// Logical size of the page: contains actual size of the page in world coordinates. Logical Size = Display Size * Scale.
		/// </summary>
		private Size2D logicalSize;

		/// <summary>
		/// Scale of the page that is used to convert logical size to the display one. Scale = Logical Size / Display Size.
		/// </summary>
		private Scale scale;

		#endregion

		#region Properties		

		/// <summary>
		/// The deserializing flag for the object.
		/// </summary>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
			get { return this.deserializing; }
			// Setting this to true silences both PropertyChanging and PropertyChanged until it is
			// cleared.
			set { this.deserializing = value; }
		}

		/// <summary>
		/// Size of the page in page coordinates. Page coordinates are used to describe the size and location of the diagram elements on any rendering device such as Display or Printer.\nNote that Logical Size = Display Size * Scale.
		/// </summary>
		[Hookable(false)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Description("Size of the page in page coordinates. Page coordinates are used to describe the size and location of the diagram elements on any rendering device such as Display or Printer.\nNote that Logical Size = Display Size * Scale.")]		
		public PageDisplaySize DisplaySize
		{
			get { return this.displaySize; }
		}

		/// <summary>
		/// Page's orientation, which is determined from the current page width and height. Changing this property value will result in the swapping of the page width and height values.
		/// </summary>
		[Hookable(false)]
		[RefreshProperties(RefreshProperties.Repaint)]		
		[Recordable(false)]
		[Description("Page's orientation, which is determined from the current page width and height. Changing this property value will result in the swapping of the page width and height values.")]
		public PageOrientation Orientation
		{
			get
			{
				// Only width strictly less than height counts as Portrait, so a square page
				// reports Landscape.
				if (this.LogicalSize.Width < this.LogicalSize.Height)
				{
					return PageOrientation.Portrait;
				}
				else
				{
					return PageOrientation.Landscape;
				}
			}
			set
			{
				if (value != this.Orientation)
				{
					// Swaps the logical width and height and recalculates the display size,
					// keeping the scale. For a square page the swapped size compares equal, so
					// SetLogicalSize returns early and Orientation stays Landscape.
					this.SetLogicalSize(new Size2D(this.LogicalSize.Height, this.LogicalSize.Width), false);
				}
			}
		}

		/// <summary>
		/// Page size in world coordinates. World coordinates are used to describe the real size and location of the diagram elements.\nNote that Logical Size = Display Size * Scale.
		/// </summary>
		[Hookable(false)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Description("Page size in world coordinates. World coordinates are used to describe the real size and location of the diagram elements.\nNote that Logical Size = Display Size * Scale.")]		
		public Size2D LogicalSize
		{
			get { return this.logicalSize; }
		}

		/// <summary>
		/// Page's scale that is defined as the ratio between its logical and display sizes. It is displayed in 'display' : 'logical' format. E.g. '1 in : 1 ft' scale value means that 1 foot in logical size will be converted to 1 inch on display; '1 : 1' scale means that logical and page coordinates are the same.
		/// </summary>
		[Hookable(false)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Description("Page's scale that is defined as the ratio between its logical and display sizes. It is displayed in 'display' : 'logical' format. E.g. '1 in : 1 ft' scale value means that 1 foot in logical size will be converted to 1 inch on display; '1 : 1' scale means that logical and page coordinates are the same.")]		
		public Scale Scale
		{
			get { return this.scale; }
		}

		#endregion
			
		#region Constructor
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public PageSize() 
		{
			// The default instance holds empty sizes and NoScale, which the validating
			// constructors would reject. Setters compare against these values on first use.
			this.logicalSize = Size2D.Empty;
			this.displaySize = PageDisplaySize.Empty;
			this.scale = Scale.NoScale;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="archive">The StructuredDeserializationArchive archive to be used for deserialization.</param>
		[Description("Constructor.")]
		private PageSize(StructuredDeserializationArchive archive)
		{
		}

		/// <summary>
		/// Initializes a new instance of the HostedDiagramEngine.Data.PageSize class.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Logical size must have non-zero positive values for its width and height components.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Scale must have positive value.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Scale cannot be set lower than Maximal Scale Value.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Scale cannot be set higher than Minimal Scale Value.</exception>
		/// <param name="logicalSize">Size of the page in world coordinates.</param>
		/// <param name="scale">Scale value that is to be used to convert logical size to the display one.</param>
		public PageSize(Size2D logicalSize, Scale scale)
		{
			if (logicalSize.Width <= MeasurementUnit.Empty || logicalSize.Height <= MeasurementUnit.Empty)
			{
				throw new ArgumentOutOfRangeException("logicalSize", logicalSize, "Logical size must have non-zero positive values for its width and height components");
			}
			// Rejects a non-positive ratio and a unit on either side that is not greater than
			// MeasurementUnit.Empty.
			if (scale.Value <= 0 || scale.OriginalUnit <= MeasurementUnit.Empty || scale.ScaledUnit <= MeasurementUnit.Empty)
			{
				throw new ArgumentOutOfRangeException("scale", scale, "Scale must have positive value");
			}
			// The accepted scales lie from MinScaleValue (1 : 1000000) to MaxScaleValue (50000 :
			// 1), bounds included, using Scale's comparison operators.
			if (scale > MaxScaleValue)
			{
				throw new ArgumentOutOfRangeException("scale", scale, "Scale cannot be set lower than " + MaxScaleValue.ToString());
			}
			if (scale < MinScaleValue)
			{
				throw new ArgumentOutOfRangeException("scale", scale, "Scale cannot be set higher than " + MinScaleValue.ToString());
			}

			this.logicalSize = logicalSize;
			this.scale = scale;

			// The display size is derived, not checked against the arguments. CalculateDisplaySize
			// throws NotSupportedException if the result is not positive or exceeds
			// MaxDisplaySize, so this constructor can fail with valid-looking input.
			this.displaySize = this.CalculateDisplaySize();
		}

		/// <summary>
		/// Initializes a new instance of the HostedDiagramEngine.Data.PageSize class.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Logical size must have non-zero positive values for its width and height components.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Display size must have positive values for its width and height and it must not exceed Maximal Display Size.</exception>
		/// <param name="displaySize">Display size of the page.</param>
		/// <param name="logicalSize">Size of the page in world coordinates.</param>
		public PageSize(PageDisplaySize displaySize, Size2D logicalSize)
		{
			if (logicalSize.Width <= MeasurementUnit.Empty || logicalSize.Height <= MeasurementUnit.Empty)
			{
				throw new ArgumentOutOfRangeException("logicalSize", logicalSize, "Logical size must have non-zero positive values for its width and height components");
			}
			if (displaySize.Size.Width <= MeasurementUnit.Empty || displaySize.Size.Height <= MeasurementUnit.Empty || displaySize.Size.Width > MaxDisplaySize.Width || displaySize.Size.Height > MaxDisplaySize.Height)
			{
				throw new ArgumentOutOfRangeException("displaySize", displaySize, "Display size must have positive values for its width and height and it must not exceed " + MaxDisplaySize.ToString());
			}
			
			this.logicalSize = logicalSize;
			this.displaySize = displaySize;

			// The scale is derived from both sizes. It throws NotSupportedException when the width
			// and height ratios differ or the result falls outside MinScaleValue..MaxScaleValue.
			this.scale = this.CalculateScale();
		}

		/// <summary>
		/// Initializes a new instance of the HostedDiagramEngine.Data.PageSize class.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Display size must have positive values for its width and height and it must not exceed Maximal Display Size.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Scale must have positive value.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Scale cannot be set lower than Maximal Scale Value.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Scale cannot be set higher than Minimal Scale Value.</exception>
		/// <param name="displaySize">Display size of the page.</param>
		/// <param name="scale">Scale value that is to be used to convert logical size to the display one.</param>
		public PageSize(PageDisplaySize displaySize, Scale scale)
		{
			if (displaySize.Size.Width <= MeasurementUnit.Empty || displaySize.Size.Height <= MeasurementUnit.Empty || displaySize.Size.Width > MaxDisplaySize.Width || displaySize.Size.Height > MaxDisplaySize.Height)
			{
				throw new ArgumentOutOfRangeException("displaySize", displaySize, "Display size must have positive values for its width and height and it must not exceed " + MaxDisplaySize.ToString());
			}
			if (scale.Value <= 0 || scale.OriginalUnit <= MeasurementUnit.Empty || scale.ScaledUnit <= MeasurementUnit.Empty)
			{
				throw new ArgumentOutOfRangeException("scale", scale, "Scale must have positive value");
			}
			if (scale > MaxScaleValue)
			{
				throw new ArgumentOutOfRangeException("scale", scale, "Scale cannot be set lower than " + MaxScaleValue.ToString());
			}
			if (scale < MinScaleValue)
			{
				throw new ArgumentOutOfRangeException("scale", scale, "Scale cannot be set higher than " + MinScaleValue.ToString());
			}

			this.displaySize = displaySize;
			this.scale = scale;

			// The logical size is derived from display size and scale. No limit is checked on the
			// result.
			this.logicalSize = this.CalculateLogicalSize();			
		}
		
		#endregion

		#region Private methods
				
		/// <summary>
		/// Calculates page display size based on its logical size and scale.
		/// </summary>
		/// <exception cref="NotSupportedException">Calculated value must have positive width and height and it must not exceed Maximal Display Size.</exception>
		private PageDisplaySize CalculateDisplaySize()
		{
			Size2D result = this.scale.OriginalToScaled(this.logicalSize);
			// OriginalToScaled leaves the result in the original unit type when the units differ.
			// It is converted so the display size is expressed in the scale's display unit.
			if (this.scale.OriginalUnit.UnitType != this.scale.ScaledUnit.UnitType)
			{
				result.SetUnitType(this.scale.ScaledUnit.UnitType);
			}
			// This applies the same bounds as the public setters' display-size check, because a
			// derived display size can grow past MaxDisplaySize when the scale changes.
			if (result.Width <= MeasurementUnit.Empty || result.Height <= MeasurementUnit.Empty || result.Width > MaxDisplaySize.Width || result.Height > MaxDisplaySize.Height)
			{
				throw new NotSupportedException("Calculated display size: " + result.ToString() + "\r\nCalculated value must have positive width and height and it must not exceed " + MaxDisplaySize.ToString());
			}

			return new PageDisplaySize(result);
		}
		
		/// <summary>
		/// Calculates page logical size based on its display size and scale.
		/// </summary>
		private Size2D CalculateLogicalSize()
		{
			// The display size is handled as a plain Size2D so the scale can convert it back.
			Size2D result = (Size2D)this.displaySize;
			result = this.scale.ScaledToOriginal(result);
			// Converts back to the scale's original unit type, so the logical size is expressed in
			// world units rather than display units.
			if (this.scale.OriginalUnit.UnitType != this.scale.ScaledUnit.UnitType)
			{
				result.SetUnitType(this.scale.OriginalUnit.UnitType);				
			}
			return result;
		}

		/// <summary>
		/// Calculates page scale based on its logical and display sizes.
		/// </summary>
		/// <exception cref="NotSupportedException">Different ratio between logical and display size in different dimensions is not supported.</exception>
		/// <exception cref="NotSupportedException">Scale value cannot be set higher than Maximal Scale Value.</exception>
		/// <exception cref="NotSupportedException">Scale value cannot be set lower than Minimal Scale Value.</exception>
		private Scale CalculateScale()
		{
			Size2D displaySize = (Size2D)this.displaySize;
			Scale widthScale = new Scale(displaySize.Width, this.logicalSize.Width);
			Scale heightScale = new Scale(displaySize.Height, this.logicalSize.Height);
			// Width and height each give their own ratio, and their values may differ by at most
			// 0.009999; anything beyond that throws. The height ratio is used only for this check,
			// and the width ratio becomes the page scale.
			if (Math.Abs(widthScale.Value - heightScale.Value) > 0.009999)
			{
				throw new NotSupportedException("Different ratio between logical and display size in different dimensions is not supported!");
			}
			if (widthScale > MaxScaleValue)
			{
				throw new NotSupportedException("Calculated scale " + widthScale.ToString() + "\r\nScale value cannot be set lower than " + MaxScaleValue.ToString());
			}
			if (widthScale < MinScaleValue)
			{
				throw new NotSupportedException("Calculated scale " + widthScale.ToString() + "\r\nScale value  cannot be set higher than " + MinScaleValue.ToString());
			}

			// The width ratio is returned unchanged, so its units are those of the display and
			// logical widths.
			return widthScale;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Sets display size and recalculates logical size or scale depending on <b>lockLogicalSize</b> argument value. 
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Display size must have positive values for its width and height and it must not exceed Maximal Display Size.</exception>
		/// <param name="displaySize">Display size of the page to be set.</param>
		/// <param name="lockLogicalSize">If <b>true</b>, logical size value won't be changed when the display size is recalculated. Scale value will instead be updated.</param>
		public void SetDisplaySize(PageDisplaySize displaySize, bool lockLogicalSize) 
		{
			// Setting an equal value is a no-op, with no validation and no events.
			if (this.displaySize == displaySize)
			{
				return;				
			}
			if (displaySize.Size.Width <= MeasurementUnit.Empty || displaySize.Size.Height <= MeasurementUnit.Empty || displaySize.Size.Width > MaxDisplaySize.Width || displaySize.Size.Height > MaxDisplaySize.Height)
			{
				throw new ArgumentOutOfRangeException("displaySize", displaySize, "Display size must have positive values for its width and height and it must not exceed " + MaxDisplaySize.ToString());
			}
			this.RaisePropertyChangingEvent("DisplaySize");
			
			PageDisplaySize tempDisplaySize = this.displaySize;
			// The new display size is stored before the calculation because CalculateScale and
			// CalculateLogicalSize read the fields. The previous value is kept so it can be
			// restored if the calculation throws.
			this.displaySize = displaySize;

			if (lockLogicalSize)
			{
				try
				{
					Scale newScale = this.CalculateScale();
					if(this.scale != newScale)
					{
						this.RaisePropertyChangingEvent("Scale");
						this.scale = newScale;
						this.RaisePropertyChangedEvent("Scale");
					}
				}
				catch
				{
					// Restores the previous display size and raises Changed, so the Changing
					// already raised for DisplaySize always gets its matching Changed before the
					// exception is rethrown.
					this.displaySize = tempDisplaySize;
					this.RaisePropertyChangedEvent("DisplaySize");
					throw;
				}
			}
			else
			{
				try
				{
					Size2D newLogicalSize = this.CalculateLogicalSize();
					if (this.logicalSize != newLogicalSize)
					{
						this.RaisePropertyChangingEvent("LogicalSize");
						MeasurementUnitType unitType = this.logicalSize.GetUnitType(out bool identical);
						if (!identical)
						{
							newLogicalSize.SetUnitType(unitType);
						}
						this.logicalSize = newLogicalSize;
						this.RaisePropertyChangedEvent("LogicalSize");
					}					
				}
				catch
				{
					this.displaySize = tempDisplaySize;
					this.RaisePropertyChangedEvent("DisplaySize");
					throw;
				}
			}
			// DisplaySize Changed is raised last, so any Scale or LogicalSize events fall inside
			// the DisplaySize Changing/Changed pair.
			this.RaisePropertyChangedEvent("DisplaySize");
		}
		
		/// <summary>
		/// Sets logical size and recalculates display size or scale depending on <b>lockPageDisplaySize</b> argument value. 
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Logical size must have non-zero positive values for its width and height components.</exception>		
		/// <param name="logicalSize">Logical size of the page to be set.</param>
		/// <param name="lockPageDisplaySize">If <b>true</b>, display size value won't be changed when the logical size is recalculated. Scale value will instead be changed.</param>
		public void SetLogicalSize(Size2D logicalSize, bool lockPageDisplaySize) 
		{
			if (this.logicalSize == logicalSize)
			{
				// The sizes compare equal, but a component may be held in another unit type. Only
				// that component is replaced to take the caller's unit type: no events are raised
				// and nothing is recalculated.
				if (logicalSize.Width.UnitType != this.logicalSize.Width.UnitType)
				{
					this.logicalSize.Width = logicalSize.Width;
				}				
				if (logicalSize.Height.UnitType != this.logicalSize.Height.UnitType)
				{
					this.logicalSize.Height = logicalSize.Height;
				}
				return;
			}
			if (logicalSize.Width <= MeasurementUnit.Empty || logicalSize.Height <= MeasurementUnit.Empty)
			{
				throw new ArgumentOutOfRangeException("logicalSize", logicalSize, "Logical size must have non-zero positive values for its width and height components");
			}

			this.RaisePropertyChangingEvent("LogicalSize");
			Size2D tempLogicalSize = this.logicalSize;	
			this.logicalSize = logicalSize;

			if (lockPageDisplaySize)
			{
				try
				{
					// The display size is locked, so the new logical size changes the ratio. It
					// throws if the width and height ratios of the new logical size and the
					// current display size disagree.
					Scale newScale = this.CalculateScale();
					if (this.scale != newScale)
					{
						this.RaisePropertyChangingEvent("Scale");
						this.scale = newScale;
						this.RaisePropertyChangedEvent("Scale");
					}
				}
				catch
				{
					this.logicalSize = tempLogicalSize;
					this.RaisePropertyChangedEvent("LogicalSize");
					throw;
				}
			}
			else
			{
				try
				{
					// The scale is locked, so the display size follows the new logical size. It
					// throws if the result exceeds MaxDisplaySize.
					PageDisplaySize newDisplaySize = this.CalculateDisplaySize();
					if (this.displaySize != newDisplaySize)
					{
						this.RaisePropertyChangingEvent("DisplaySize");
						this.displaySize = newDisplaySize;
						this.RaisePropertyChangedEvent("DisplaySize");
					}
				}
				catch
				{
					this.logicalSize = tempLogicalSize;
					this.RaisePropertyChangedEvent("LogicalSize");
					throw;
				}
			}
			this.RaisePropertyChangedEvent("LogicalSize");
		}

		/// <summary>
		/// Sets scale and recalculates logical or display size depending on <b>lockPageDisplaySize</b> argument value. 
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Scale must have positive value.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Scale cannot be set lower than Maximal Scale Value.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Scale cannot be set higher than Minimal Scale Value.</exception>
		/// <param name="scale">Scale value that is to be used to convert logical size to the display one.</param>
		/// <param name="lockPageDisplaySize">If <b>true</b>, display size value won't be changed when the scale is recalculated. Scale logical size will instead be updated.</param>
		public void SetScale(Scale scale, bool lockPageDisplaySize) 		
		{
			// Setting an equal scale returns before validation, so no events are raised.
			if (this.scale == scale)
			{
				return;				
			}
			if (scale.Value <= 0 || scale.OriginalUnit <= MeasurementUnit.Empty || scale.ScaledUnit <= MeasurementUnit.Empty)
			{
				throw new ArgumentOutOfRangeException("scale", scale, "Scale must have positive value");
			}
			if (scale > MaxScaleValue)
			{
				throw new ArgumentOutOfRangeException("scale", scale, "Scale cannot be set lower than " + MaxScaleValue.ToString());
			}
			if (scale < MinScaleValue)
			{
				throw new ArgumentOutOfRangeException("scale", scale, "Scale cannot be set higher than " + MinScaleValue.ToString());
			}

			this.RaisePropertyChangingEvent("Scale");
			Scale tempScale = this.scale;
			this.scale = scale;

			if (lockPageDisplaySize)
			{
				try
				{
					// The display size is locked, so the logical size is rescaled.
					Size2D newLogicalSize = this.CalculateLogicalSize();
					if (this.logicalSize != newLogicalSize)
					{
						this.RaisePropertyChangingEvent("LogicalSize");
						this.logicalSize = newLogicalSize;
						this.RaisePropertyChangedEvent("LogicalSize");
					}
				}
				catch
				{
					this.scale = tempScale;
					this.RaisePropertyChangedEvent("Scale");
					throw;
				}
			}
			else
			{
				try
				{
					// The logical size is kept, so the display size is rescaled and may exceed
					// MaxDisplaySize, which throws.
					PageDisplaySize newDisplaySize = this.CalculateDisplaySize();
					if (this.displaySize != newDisplaySize)
					{
						this.RaisePropertyChangingEvent("DisplaySize");
						this.displaySize = newDisplaySize;
						this.RaisePropertyChangedEvent("DisplaySize");
					}
				}
				catch
				{
					this.scale = tempScale;
					this.RaisePropertyChangedEvent("Scale");
					throw;
				}
			}			
			this.RaisePropertyChangedEvent("Scale");
		}

		#endregion

		#region Reflection methods

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		private void RaisePropertyChangedEvent(string propertyName)
		{
			// While Deserializing is true, both events are suppressed. This lets Deserialize and
			// bulk loads assign fields silently.
			if(!this.Deserializing && PropertyChanged != null)
			{
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
				PropertyChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the PropertyChanging event.
		/// </summary>
		private void RaisePropertyChangingEvent(string propertyName)
		{
			// PropertyChanging uses PropertyChangedEventArgs because the event is declared with
			// PropertyChangedEventHandler.
			if(!this.Deserializing && PropertyChanging != null)
			{
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
				PropertyChanging(this, e);
			}
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Returns the cloned instance of the object.
		/// </summary>
		public object Clone()
		{
			// Starts from the parameterless constructor and overwrites all three fields. Display
			// size and scale go through Clone; logical size is assigned as is. Event subscribers
			// and the Deserializing flag are not carried over.
			return new PageSize
			{
				displaySize = (PageDisplaySize)this.displaySize.Clone(),
				logicalSize = this.logicalSize,
				scale = (Scale)this.scale.Clone()
			};
		}

		#endregion
		#region IInlineSerialization Members

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			// The write order is logical size, display size, then scale. Deserialize reads in the
			// same order, so the two must change together.
			archive.WriteVersion(1, 0, 0, 0);
			DomSerializationHelper.WriteSize2D(archive, this.logicalSize);
			DomSerializationHelper.WritePageDisplaySize(archive, this.displaySize);
			archive.WriteObject(this.scale);
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			archive.ReadVersion(1, 0, 0, 0);
 			// The fields are assigned directly, without the range checks, recalculation or change
 			// events of the setters.
 			this.logicalSize = DomSerializationHelper.ReadSize2D(archive);
			this.displaySize = DomSerializationHelper.ReadPageDisplaySize(archive);
			// The "as" cast yields null when the stored object is not a Scale.
			this.scale = archive.ReadObject() as Scale;
		}

		#endregion

		public override string ToString()
		{
			return string.Format("Logical size: {0}, Display size: {1}, Scale: {2}", logicalSize, displaySize, scale);
		}
	}
}
