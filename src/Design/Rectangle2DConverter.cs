using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;
using System.Drawing.Design;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// This class provides for the conversion between string to Rectangle2D instances.
	/// </summary>
	public class Rectangle2DConverter : TypeConverter
	{
		#region Fields
		/// <summary>
		/// The default unit type to use when converting MeasurementUnit values coming in
		/// from the ITypeDescriptionContext.
		/// </summary>
		private MeasurementUnitType defaultUnitType;
		private bool useDefaultUnitType;
		#endregion

		#region Constructor
		/// <summary>
		/// Creates the converted for the Rectangle2D type.
		/// </summary>
		public Rectangle2DConverter()
		{
			// The unit type defaults to whatever DefaultValue attribute MeasurementUnit.UnitType
			// declares; the indexer throws if that property is absent.
			DefaultValueAttribute defaultAttr = 
				(DefaultValueAttribute) TypeDescriptor.GetProperties(typeof(MeasurementUnit))["UnitType"].Attributes[typeof(DefaultValueAttribute)];
			if (defaultAttr != null)
				this.defaultUnitType = (MeasurementUnitType) defaultAttr.Value;
			// Until DefaultUnitType is set, the unit is taken from the context on each conversion.
			this.useDefaultUnitType = false;
		}
		#endregion

		#region Base Class Overrides
		/// <summary>
		/// Retrieves whether the conversion for the supplied source type
		/// is supported.
		/// </summary>
		/// <param name="context">A System.ComponentModel.ITypeDescriptorContext that represents the context in which the
		/// resource is used.
		/// </param>
		/// <param name="sourceType">A System.Type that represents the type you want to convert from.</param>
		/// <returns>true if the context is null reference (Nothing in Visual Basic) or
		/// has a non-null instance that can be converted from the specified value.
		/// </returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
		{
			return sourceType == typeof(string) ||
			       base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Indicates whether this converter can convert an object to the given destination
		/// type using the context.
		/// </summary>
		/// <param name="context">An System.ComponentModel.ITypeDescriptorContext that provides
		/// a format context.
		/// </param>
		/// <param name="destinationType">A Type that represents the type you want to convert to</param>
		/// <returns>true if the type converter can convert the specified type; otherwise, false.</returns>
		public override bool CanConvertTo(
		    ITypeDescriptorContext context, 
		    Type destinationType) 
		{
			return destinationType == typeof(string) ||
			       destinationType == typeof(InstanceDescriptor) ||
			       base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts the specified value object to an Rectangle2D.
		/// </summary>
		/// <param name="context">A System.ComponentModel.ITypeDescriptorContext that represents the context in which the
		/// resource is used.
		/// </param>
		/// <param name="culture">The System.Globalization.CultureInfo to use as the current culture</param>
		/// <param name="value">The System.Object to convert</param>
		/// <returns></returns>
		public override object ConvertFrom(
		    ITypeDescriptorContext context,
		    CultureInfo culture,
		    object value)
		{
		    if (value is string)
		    {
				CultureInfo current = culture;
				if (current == null) {
					current = CultureInfo.CurrentCulture;
			    }
					
				string text = ((string) value).Trim();
				// Only the first character of the culture list separator is used to split, so a
				// separator of more than one character is not fully matched.
				string[] numbers = text.Split(current.TextInfo.ListSeparator[0]);
					
				// Exactly four parts are required: x, y, width, height; any other count throws
				// with a sample string built from a 2 by 1.5 inch rectangle.
				if (numbers.Length != 4)
				{
					Rectangle2D example = new Rectangle2D(0, 0, 2.0, 1.5, MeasurementUnitType.Inch);
					throw new ArgumentException("Invalid string format: Expected two pairs of measurement unit values " +
						                        "separated with '" + current.TextInfo.ListSeparator + "' symbol. " +
												"These values should represent coordinates for rectangles top/left corner " +
												"and rectangle's width and height respectively. " +
												"Here is an example of valid string: " +  
                                                example.ToString());
				}
							
				// Unit-less numbers get this unit; setting DefaultUnitType fixes it for this
				// converter instance.
				MeasurementUnitType unitType = (useDefaultUnitType ? DefaultUnitType : MeasurementUnitConverter.GetMeasurementUnitTypeFromContext(context));
				MeasurementUnit x = MeasurementUnit.Parse(numbers[0].Trim(), unitType, current);
				MeasurementUnit y = MeasurementUnit.Parse(numbers[1].Trim(), unitType, current);
				MeasurementUnit width = MeasurementUnit.Parse(numbers[2].Trim(), unitType, current);
				MeasurementUnit height = MeasurementUnit.Parse(numbers[3].Trim(), unitType, current);
				
				// With a list separator of ",", "1in, 2in, 3in, 4in" gives a rectangle at (1in,
				// 2in) with width 3in and height 4in.
				return new Rectangle2D(new Point2D(x, y), new Size2D(width, height));
		    }
		    return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the given value object to the specified destination type.
		/// </summary>
		/// <param name="context">An System.ComponentModel.ITypeDescriptorContext that provides
		/// a format context.
		/// </param>
		/// <param name="culture">The System.Globalization.CultureInfo to use as the current culture</param>
		/// <param name="value">The System.Object to convert</param>
		/// <param name="destinationType">The System.Type to convert the value parameter to</param>
		/// <returns>An object that represents the converted value.</returns>
		public override object ConvertTo(
		    ITypeDescriptorContext context,
		    CultureInfo culture, 
		    object value, 
		    Type destinationType)
		{
		    // Only the exact Rectangle2D type is handled here; subclasses fall through to the base
		    // conversion.
		    if (value != null && value.GetType().Equals(typeof(Rectangle2D)))
		    {
				CultureInfo current = culture;
				if (current == null) {
					current = CultureInfo.CurrentCulture;
				}
			    Rectangle2D destRect = (Rectangle2D) value;
			    if (destinationType == typeof(string)) 
			    {
					// The output puts a space after each separator; ConvertFrom trims every part,
					// so the text parses back.
					return string.Format("{0}{1} {2}{3} {4}{5} {6}", 
						destRect.X.ToString(current), 
						current.TextInfo.ListSeparator,
						destRect.Y.ToString(current),
						current.TextInfo.ListSeparator,
						destRect.Width.ToString(current),
						current.TextInfo.ListSeparator,
						destRect.Height.ToString(current));
			    }
			    if (destinationType == typeof(InstanceDescriptor)) 
			    {
	
					// The descriptor relies on a Rectangle2D constructor taking four
					// IMeasurementUnit values in the order x, y, width, height.
					ConstructorInfo ctor = typeof(Rectangle2D).GetConstructor(
						new Type[] { typeof(IMeasurementUnit),typeof(IMeasurementUnit),typeof(IMeasurementUnit),typeof(IMeasurementUnit) } );
					return new InstanceDescriptor (ctor, new object[] { destRect.X, destRect.Y,destRect.Width, destRect.Height });
			    }
		    }
		    return base.ConvertTo(context, culture, value, destinationType);
		}

		#endregion
		
		#region Properties
		/// <summary>
		/// Gets/Sets the unit type to use for conversions when a unit-less
		/// numeric value is passed in from the TypeDescriptorContext.
		/// </summary>
		public MeasurementUnitType DefaultUnitType 
		{
			get { return this.defaultUnitType; }
			// Setting the property also switches ConvertFrom off the context unit type for the
			// life of this converter.
			set { this.defaultUnitType = value; useDefaultUnitType = true; }
		}
		#endregion 
		
	}
}
