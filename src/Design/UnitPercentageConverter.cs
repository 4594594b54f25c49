#region === using directives ===

using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

#endregion

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Converts UnitPercentage to and from a string with the culture's percent symbol, and to an
	/// InstanceDescriptor so designer code can build the value from its double.
	/// </summary>
	public class UnitPercentageConverter : TypeConverter
	{
		/// <summary>
		/// Returns true if this converter can convert from the provided source type.
		/// </summary>
		/// <param name="context">The formatting context.</param>
		/// <param name="sourceType">The source type.</param>
		/// <returns>True if this convert can convert from the provided source type.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return (sourceType == typeof(string)) ||
				   base.CanConvertFrom (context, sourceType);
		}

		/// <summary>
		/// Returns true if this converter can convert to the provided source type.
		/// </summary>
		/// <param name="context">The formatting context.</param>
		/// <param name="destinationType">The destination type.</param>
		/// <returns>True if this convert can convert to the provided destination type.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return (destinationType == typeof(string)) ||
				   (destinationType == typeof(InstanceDescriptor)) ||
				   base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts the given object to another type.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="culture">The culture in which conversion is to occur.</param>
		/// <param name="value">The object to convert.</param>
		/// <returns>The converted object; otherwise null if the object cannot be converted.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if(!(value is string))
			{
				return base.ConvertFrom(context, culture, value);
			}

			// With no culture given, the current culture is used, so the same text can parse
			// differently on other machines.
			CultureInfo formatInfo = culture;
			if(formatInfo == null)
			{
				formatInfo = CultureInfo.CurrentCulture;
			}

			string percentStr = (string)value;			
			// Every percent symbol is removed before parsing, so "50%" and "50" both give 50.
			// Input that does not parse, or null, throws from double.Parse.
			string percentSymbol = formatInfo.NumberFormat.PercentSymbol;
			
			return new Measurement.UnitPercentage(
				double.Parse(percentStr.Replace(percentSymbol, ""), formatInfo.NumberFormat));
		}

		/// <summary>
		/// Converts the given object to another type.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="culture">The culture in which the data will be converted.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The data type to convert the object to.</param>
		/// <returns>The converted object; otherwise null if the object cannot be converted.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Only the exact UnitPercentage type is handled; subclasses go to the base converter.
			if(value != null && value.GetType().Equals(typeof(Measurement.UnitPercentage)))
			{
				CultureInfo formatInfo = culture;
				if(formatInfo == null)
				{
					formatInfo = CultureInfo.CurrentCulture;
				}

				Measurement.UnitPercentage percentage = (Measurement.UnitPercentage)value;
				if(destinationType == typeof(string))
				{
					// The value is written as-is with the symbol after it, for example 50 becomes
					// "50%" in an invariant-style culture. The culture's percent pattern is not
					// applied.
					return string.Format(formatInfo.NumberFormat, "{0}{1}", percentage.Value.ToString(formatInfo.NumberFormat), formatInfo.NumberFormat.PercentSymbol);
				}
				else if(destinationType == typeof(InstanceDescriptor))
				{
					// Serialization relies on a public constructor taking one double.
					ConstructorInfo percentageConstructor = typeof(Measurement.UnitPercentage).GetConstructor(new Type[]{typeof(double)});
					return new InstanceDescriptor(percentageConstructor, new object[]{percentage.Value});
				}
			}
			return base.ConvertTo (context, culture, value, destinationType);
		}
    }
}
