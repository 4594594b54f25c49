using System;
using System.ComponentModel;
using System.Globalization;
using System.ComponentModel.Design.Serialization;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Converstion for <see cref="Point2DExtended"/> objects. 
	/// Converter assumes default measurement unit type specified in MeasurementUnit type unless and until the 
	/// property DefaultUnitTypeForAbsoluteValue is set for the Point2D property specifying a default 
	/// unit type for an absolute values.
	/// </summary>
	public class Point2DExtendedConverter : TypeConverter
	{
		#region Fields

		/// <summary>
		/// True if default unit type has been set for absolute values.
		/// </summary>
		private bool useDefaultUnitTypeForAbsoluteValue;

		/// <summary>
		/// Default unit type for absolute values.
		/// </summary>
		private MeasurementUnitType defaultUnitTypeForAbsoluteValue;
		#endregion

		#region Constructor

		/// <summary>
		/// Default constructor
		/// </summary>
		public Point2DExtendedConverter()
		{
			// The default unit type comes from MeasurementUnit's UnitType DefaultValue attribute;
			// without it the enum's zero value stays.
			DefaultValueAttribute attrDefault = 
				(DefaultValueAttribute)(TypeDescriptor.GetProperties(typeof(MeasurementUnit))["UnitType"].Attributes[typeof(DefaultValueAttribute)]);
			if(attrDefault != null)
			{
				this.defaultUnitTypeForAbsoluteValue = (MeasurementUnitType)attrDefault.Value;
			}
			// Until DefaultUnitTypeForAbsoluteValue is set, parsing takes the unit type from the
			// context.
			this.useDefaultUnitTypeForAbsoluteValue = false;
		}

		#endregion

		/// <summary>
		/// Returns whether this converter can convert an object of the given type to the type of 
		/// this converter, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter.</param>
		/// <param name="sourceType">A Type that specifies the type you wish to convert to a Point2DExtended object from.</param>
		/// <returns></returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}


		/// <summary>
		/// Returns whether this converter can convert the object to the specified type. 
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter.</param>
		/// <param name="destinationType">A Type that specifies the type you wish this object to be converted to.</param>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}


		/// <summary>
		/// Converts the given object to the type of this converter, using the specified context and culture information.
		/// Conversion is implemented to get Point2D.X and Point2D.Y properties using the specified culture and 
		/// join them with delimiter.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter.</param>
		/// <param name="culture">The CultureInfo to use as the current culture.</param>
		/// <param name="value">The Object to convert.</param>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if(value is string)
			{
				CultureInfo cInfo = culture;
				if (cInfo == null) cInfo = CultureInfo.CurrentCulture;

				string s = ((string)value).Trim();
				// Use the default separator for list.
				string separator = cInfo.TextInfo.ListSeparator;

				// Only the first character of the list separator splits the text.
				string[] strings = s.Split(separator[0]);
				// Exactly two parts are required; any other count is rejected with an example.
				if(strings.Length != 2)
				{
					// The example is a plain Point2D, used only for the error message.
					Point2D point = new Point2D(2.0, 3.0, MeasurementUnitType.Inch);
					throw new ArgumentException("Invalid string format: Expected two measurement unit or percentage values " + 
						"separated with '" + separator + "' symbol. Here is an example of valid string: " +
						point.ToString());
				}

				MeasurementUnitType unitType;
				if(this.useDefaultUnitTypeForAbsoluteValue)
				{
					unitType = this.DefaultUnitTypeForAbsoluteValue;
				}
				else
				{
					// The unit type applies to values without an explicit unit; how percentages
					// are treated is up to MeasurementUnitExtended.Parse.
					unitType = MeasurementUnitConverter.GetMeasurementUnitTypeFromContext(context);
				}
				// Each coordinate is parsed as MeasurementUnitExtended, so it may be an absolute
				// or a percentage value.
				return new Point2DExtended(MeasurementUnitExtended.Parse(strings[0].Trim(), unitType, cInfo), 
					MeasurementUnitExtended.Parse(strings[1].Trim(), unitType, cInfo));
			}
			return base.ConvertFrom (context, culture, value);
		}

		/// <summary>
		/// Converts the given value object to the specified type, using the arguments provided. 
		/// Conversion is implemented to convert Point2D.X and Point2D.Y to strings using the given culture info
		/// and their concatenation. By default 'x_string' and 'y_string' strings are concatenated 
		/// with ListSeparator property of culture info. CultureInfo.CurrentCulture is used if <paramref name="culture"/>
		/// is set to null.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter.</param>
		/// <param name="culture">The CultureInfo to use as the current culture.</param>
		/// <param name="value">The Object to convert.</param>
		/// <param name="destinationType">The Type to convert the value parameter to.</param>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if(value != null && value.GetType().Equals(typeof(Point2DExtended)) )
			{
				CultureInfo cInfo = culture;
				if(cInfo == null) cInfo = CultureInfo.CurrentCulture;

				Point2DExtended point = (Point2DExtended)value;
				if( destinationType == typeof(string))
				{
					// Coordinates are formatted directly with the culture; the trailing space is
					// trimmed when parsed back.
					return String.Format( "{0}{1} {2}", point.X.ToString(cInfo), cInfo.TextInfo.ListSeparator, point.Y.ToString(cInfo));
				}
				else if(destinationType == typeof(InstanceDescriptor))
				{
					// The constructor taking two MeasurementUnitExtended values must exist on
					// Point2DExtended.
					return new InstanceDescriptor(typeof(Point2DExtended).GetConstructor(
						new Type[]{typeof(MeasurementUnitExtended), typeof(MeasurementUnitExtended)}), new object[]{point.X, point.Y});
				}
			}
			return base.ConvertTo (context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets and sets default unit type for absolute value of Point2D object.
		/// </summary>
		public MeasurementUnitType DefaultUnitTypeForAbsoluteValue
		{
			get
			{
				return this.defaultUnitTypeForAbsoluteValue;
			}
			set
			{
				this.defaultUnitTypeForAbsoluteValue = value;
				// Once set, the context unit type is no longer used for parsing by this converter.
				this.useDefaultUnitTypeForAbsoluteValue = true;
			}
		}
	}

	
}
