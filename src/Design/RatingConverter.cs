using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Type converter of <see cref="Rating"/>: a number from 0 to 10.
	/// </summary>
	[Description("Rating Converter class.")]
	public class RatingConverter : TypeConverter
	{
		/// <summary>
		/// Strings and numbers convert to a rating.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || sourceType == typeof(double) || sourceType == typeof(int) || base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// A rating converts to a string, a number or an instance descriptor.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || destinationType == typeof(double) || destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Parses a number from 0 to 10.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is double)
				return new Rating((double)value);
			if (value is int)
				return new Rating((int)value);

			string text = value as string;
			if (text != null)
			{
				text = text.Trim();
				double number;
				if (!double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, culture ?? CultureInfo.CurrentCulture, out number))
					throw new FormatException("'" + text + "' is not a valid rating. Enter a number from 0 to 10.");
				return new Rating(number);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Formats the rating.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is Rating)
			{
				Rating rating = (Rating)value;
				if (destinationType == typeof(string))
					return rating.Value.ToString(culture ?? CultureInfo.CurrentCulture);
				if (destinationType == typeof(double))
					return rating.Value;
				if (destinationType == typeof(InstanceDescriptor))
					return new InstanceDescriptor(typeof(Rating).GetConstructor(new Type[] { typeof(double) }), new object[] { rating.Value });
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// The lowest, average and highest ratings are offered.
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Other numbers may be typed.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return false;
		}

		/// <summary>
		/// The standard values.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(new object[] { Rating.Lowest, Rating.Average, Rating.Highest });
		}
	}
}
