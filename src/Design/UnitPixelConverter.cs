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
	/// Converts UnitPixel to and from a plain number string, and to an InstanceDescriptor for
	/// designer code.
	/// </summary>
	public class UnitPixelConverter : TypeConverter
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
				   base.CanConvertTo (context, destinationType);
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

			// A null culture falls back to the current culture for the decimal separator.
			CultureInfo formatInfo = culture;
			if(formatInfo == null)
			{
				formatInfo = CultureInfo.CurrentCulture;
			}

			// The text must be a bare number; a unit suffix such as "px" makes Parse throw.
			return new Measurement.UnitPixel(double.Parse((string)value, formatInfo.NumberFormat));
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
			// The exact type is required; derived types go to the base converter.
			if(value != null && value.GetType().Equals(typeof(Measurement.UnitPixel)))
			{
				CultureInfo formatInfo = culture;
				if(formatInfo == null)
				{
					formatInfo = CultureInfo.CurrentCulture;
				}

				Measurement.UnitPixel pixel = (Measurement.UnitPixel)value;
				if(destinationType == typeof(string))
				{
					// No unit suffix is written, so the output parses back through ConvertFrom.
					return pixel.Value.ToString(formatInfo.NumberFormat);
				}
				else if(destinationType == typeof(InstanceDescriptor))
				{
					// A constructor taking a single double must exist, or the descriptor gets a
					// null constructor.
					ConstructorInfo pixelConstructor = typeof(Measurement.UnitPixel).GetConstructor(new Type[]{typeof(double)});
					return new InstanceDescriptor(pixelConstructor, new object[]{pixel.Value});
				}
			}
			return base.ConvertTo (context, culture, value, destinationType);
		}
    }
}
