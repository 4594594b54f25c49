using System;
using System.ComponentModel;
using System.Globalization;
using System.ComponentModel.Design.Serialization;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Conversion to and back for <see cref="Point2D"/> .
	/// Assumes default measurement unit type of a MeasurementUnit type unless and until a user sets the property 
	/// DefaultUnitType which sets a different default unit type for the Point2D property .
	/// </summary>
	public class Point2DConverter : TypeConverter
	{
		#region Fields

		/// <summary>
		///  True if default unit type has been set.
		/// </summary>
		private bool useDefaultUnitType;

		/// <summary>
		/// Default unit type.
		/// </summary>
		private MeasurementUnitType defaultUnitType;
		#endregion

		#region Constructor

		/// <summary>
		/// Public constructor
		/// </summary>
		public Point2DConverter()
		{
			// The default unit type is read from MeasurementUnit's UnitType DefaultValue
			// attribute; without it the enum's zero value is used.
			DefaultValueAttribute attrDefault = 
				(DefaultValueAttribute)(TypeDescriptor.GetProperties(typeof(MeasurementUnit))["UnitType"].Attributes[typeof(DefaultValueAttribute)]);
			if(attrDefault != null)
			{
				this.defaultUnitType = (MeasurementUnitType)attrDefault.Value;
			}
			// Until DefaultUnitType is set, parsing takes the unit type from the context.
			this.useDefaultUnitType = false;
		}

		#endregion

		
		/// <summary>
		/// Returns whether this converter can convert an object of the given type 
		/// to the type of this converter, using the specified context. 
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that specifies the context for this
		/// Type converter.</param>
		/// <param name="sourceType">A Type that specifies the type you wish to convert to a Point2D object from.</param>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}


		/// <summary>
		/// Returns whether this converter can convert the object to the specified type. 
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that specifies the context for this 
		/// Type converter.</param>
		/// <param name="destinationType">A Type that specifies the type you wish this object to be converted to.</param>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}


		/// <summary>
		/// Converts the given object to the type of this converter, using the specified context and culture information. 
		/// Conversion is implemented to get Point2D.X and Point2D.Y properties using the specified culture 
		/// and separate them with delimiter
		/// </summary>
		/// <remarks>
		/// Value of default delimiter is obtained by CultureInfo.TextInfo.ListSeparator. By default in 
		/// CultureInfo.InstalledUICulture this delimiter is a comma symbol ','. Because MeasurementUnit 
		/// contains comma symbol too. Use some other delimiter in culture_info, if you want to 
		/// convert collections to string values.
		/// </remarks>
		/// <param name="context">An ITypeDescriptorContext that specifies the context for this Type converter.</param>
		/// <param name="culture">The CultureInfo to use as the current culture.</param>
		/// <param name="value">The Object to convert.</param>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if(value is string)
			{
				CultureInfo cInfo = culture;
				if (cInfo == null) cInfo = CultureInfo.CurrentCulture;

				// Input is trimmed so surrounding spaces do not create empty parts.
				string s = ((string)value).Trim();
				// Use the default separator for list.
				string separator = cInfo.TextInfo.ListSeparator;

				// Only the first character of the list separator is used, e.g. "1 in; 2 in" splits
				// on ';'.
				string[] strings = s.Split(separator[0]);
				// Exactly two parts are required; a value that itself contains the separator makes
				// more parts and is rejected.
				if(strings.Length != 2)
				{
					// The example point is built only to show a valid format in the error message.
					Point2D point = new Point2D(2.0, 3.0, MeasurementUnitType.Inch);
					throw new ArgumentException("Invalid string format: Expected two measurement unit values " + 
						"separated with '" + separator + "' symbol. Here is an example of valid string: " +
						point.ToString());
				}

				MeasurementUnitType unitType;
				if(this.useDefaultUnitType)
				{
					unitType = this.DefaultUnitType;
				}
				else
				{
					// With no set default, the unit for values without an explicit unit comes from
					// the context.
					unitType = MeasurementUnitConverter.GetMeasurementUnitTypeFromContext(context);
				}
				// Each part is parsed with the chosen unit type as a fallback.
				return new Point2D(MeasurementUnit.Parse(strings[0].Trim(), unitType, cInfo), 
					MeasurementUnit.Parse(strings[1].Trim(), unitType, cInfo));
			}
			return base.ConvertFrom (context, culture, value);
		}


		/// <summary>
		/// Converts the given value object to the specified type, using the arguments provided. 
		/// Conversion is implemented to convert Point2D.X and Point2D.Y using given culture 
		/// and their concatenation. By default 'x_string' and 'y_string' strings are concatenated 
		/// with ListSeparator property of culature info. CultureInfo.CurrentCulture is used 
		/// if <paramref name="culture"/> is set to null.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter.</param>
		/// <param name="culture">The CultureInfo to use as the current culture.</param>
		/// <param name="value">The Object to convert.</param>
		/// <param name="destinationType">The Type to convert the value parameter to.</param>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if(value != null && value.GetType().Equals(typeof(Point2D)) )
			{
				CultureInfo cInfo = culture;
				if(cInfo == null) cInfo = CultureInfo.CurrentCulture;

				Point2D point = (Point2D)value;
				if( destinationType == typeof(string))
				{
					// The coordinates are copied into MeasurementUnit values so their ToString
					// uses the given culture.
					MeasurementUnit x = new MeasurementUnit( point.X.Value, point.X.UnitType);
					MeasurementUnit y = new MeasurementUnit( point.Y.Value, point.Y.UnitType);
					// The space after the separator is removed by the Trim in ConvertFrom, so
					// output can be parsed back.
					return String.Format( "{0}{1} {2}", x.ToString(cInfo), cInfo.TextInfo.ListSeparator, y.ToString(cInfo));
				}
				else if(destinationType == typeof(InstanceDescriptor))
				{
					// The constructor taking two IMeasurementUnit values must exist or
					// serialization fails.
					return new InstanceDescriptor(typeof(Point2D).GetConstructor(
						new Type[]{typeof(IMeasurementUnit), typeof(IMeasurementUnit)}), new object[]{point.X, point.Y});
				}
			}
			return base.ConvertTo (context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets and sets the default unit type for a Point2D value.
		/// </summary>
		public MeasurementUnitType DefaultUnitType
		{
			get
			{
				return this.defaultUnitType;
			}
			set
			{
				this.defaultUnitType = value;
				// Setting the property switches parsing from the context unit to this value
				// permanently for this converter.
				this.useDefaultUnitType = true;
			}
		}
	}
}
