using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Type converter of <see cref="MaxLimit"/>: a whole number, or "No limit" for <see cref="MaxLimit.NoLimit"/>.
	/// </summary>
	[Description("Max Limit Converter class.")]
	public class MaxLimitConverter : TypeConverter
	{
		/// <summary>
		/// The text of the infinite limit.
		/// </summary>
		public const string NoLimitText = "No limit";

		/// <summary>
		/// Strings and numbers convert to a limit.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || sourceType == typeof(int) || base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// A limit converts to a string, a number or an instance descriptor.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || destinationType == typeof(int) || destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Parses "No limit" (also "Infinite", "Unlimited" or an empty text) or a whole number.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is int)
				return new MaxLimit((int)value);

			string text = value as string;
			if (text != null)
			{
				text = text.Trim();
				if (text.Length == 0
					|| string.Compare(text, NoLimitText, StringComparison.OrdinalIgnoreCase) == 0
					|| string.Compare(text, "Infinite", StringComparison.OrdinalIgnoreCase) == 0
					|| string.Compare(text, "Unlimited", StringComparison.OrdinalIgnoreCase) == 0)
					return MaxLimit.NoLimit;
				try
				{
					return new MaxLimit(int.Parse(text, NumberStyles.Integer, culture ?? CultureInfo.CurrentCulture));
				}
				catch (FormatException ex)
				{
					throw new FormatException("'" + text + "' is not a valid limit. Enter a whole number or '" + NoLimitText + "'.", ex);
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Formats the limit.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value is MaxLimit)
			{
				MaxLimit limit = (MaxLimit)value;
				if (destinationType == typeof(string))
					return limit.IsInfinite ? NoLimitText : limit.Value.ToString(culture ?? CultureInfo.CurrentCulture);
				if (destinationType == typeof(int))
					return limit.IsInfinite ? int.MaxValue : limit.Value;
				if (destinationType == typeof(InstanceDescriptor))
				{
					if (limit.IsInfinite)
						return new InstanceDescriptor(typeof(MaxLimit).GetField("NoLimit", BindingFlags.Public | BindingFlags.Static), null);
					return new InstanceDescriptor(typeof(MaxLimit).GetConstructor(new Type[] { typeof(int) }), new object[] { limit.Value });
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// "No limit" is offered in the drop-down.
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Numbers may be typed too.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return false;
		}

		/// <summary>
		/// The standard values: no limit.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(new object[] { MaxLimit.NoLimit });
		}
	}
}
