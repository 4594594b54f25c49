#region === using directives ===

using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

using System.Globalization;
using System.Reflection;

using System.Windows.Forms;

#endregion

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Class ZoomLevelConverter.
	/// </summary>
	public class ZoomLevelConverter : TypeConverter
	{
		/// <summary>
		/// Returns true if this converter can convert from the provided source type.
		/// </summary>
		/// <param name="context">The formatting context.</param>
		/// <param name="sourceType">The source type.</param>
		/// True if this convert can convert from the provided source type.
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Only strings are accepted beyond what the base converter supports.
			return (sourceType == typeof(string)) ||
				   base.CanConvertFrom (context, sourceType);
		}

		/// <summary>
		/// Returns true if this converter can convert to the provided source type.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="destinationType"></param>
		/// <returns>destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType)</returns>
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
		/// The converted object; otherwise null if the object cannot be converted.
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if(!(value is string))
			{
				return base.ConvertFrom(context, culture, value);
			}

			CultureInfo formatInfo = culture;
			if(formatInfo == null)
			{
				formatInfo = CultureInfo.CurrentCulture;
			}

			// Surrounding whitespace is trimmed and every percent symbol removed, so " 150 % "
			// gives 150. Text that does not parse throws.
			string percentStr = ((string)value).Trim();			
			string percentSymbol = formatInfo.NumberFormat.PercentSymbol;
			
			return new ZoomLevel(
				double.Parse(percentStr.Replace(percentSymbol, ""), formatInfo.NumberFormat));
		}

		/// <summary>
		/// Converts the given object to another type.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="culture">The culture in which the data will be converted.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The data type to convert the object to.</param>
		/// The converted object; otherwise null if the object cannot be converted.
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Only the exact ZoomLevel type is converted here.
			if(value != null && value.GetType().Equals(typeof(ZoomLevel)))
			{
				CultureInfo formatInfo = culture;
				if(formatInfo == null)
				{
					formatInfo = CultureInfo.CurrentCulture;
				}

				ZoomLevel zoom = (ZoomLevel)value;
				if(destinationType == typeof(string))
				{
					// At most four decimals are written with no trailing zeros: 33.333333 becomes
					// "33.3333%" and 100 becomes "100%". The round trip can therefore lose
					// precision.
					return string.Format(
						"{0}{1}",
						zoom.Value.ToString("0.####", formatInfo.NumberFormat),
						formatInfo.NumberFormat.PercentSymbol);
				}
				else if(destinationType == typeof(InstanceDescriptor))
				{
					// Designer serialization needs a ZoomLevel constructor that takes one double.
					ConstructorInfo zoomConstructor = typeof(ZoomLevel).GetConstructor(new Type[]{typeof(double)});
					return new InstanceDescriptor(zoomConstructor, new object[]{zoom.Value});
				}
			}
			return base.ConvertTo (context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets a collection of standard values for the data type.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// An StandardValuesCollection that contains a standard set of valid values, or null if the data type does not support a standard set of values.
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Every predefined zoom value is offered except Zoom_Custom, in enum order.
			ArrayList list = new ArrayList();
			Array values = Enum.GetValues(typeof(PredefinedZoomValue));
			for(int i = 0; i < values.Length; ++i)
			{
				PredefinedZoomValue zoom = (PredefinedZoomValue)values.GetValue(i);

				// don't want this one
				if(zoom == PredefinedZoomValue.Zoom_Custom)
				{
					continue;
				}
				list.Add(new ZoomLevel(zoom));
			}
			return new StandardValuesCollection(list);
		}

		/// <summary>
		/// Gets a value indicating whether this object supports a standard set of values that can be picked from a list.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// true if supports standard values.
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// The list is not exclusive, so typed values outside it are still accepted.
			return true;
		}
	}
}
