using System;
using System.Globalization;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// A class for converting a 2D points collection to a display type name other than the actual collection type.
	/// </summary>
	public class StaticNamePoint2DCollectionConverter : Point2DCollectionConverter
	{
		/// <summary>Converts the given value object to the specified type.</summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context. </param>
		/// <param name="culture">A <see cref="CultureInfo" />. If null is passed, the current culture is assumed. </param>
		/// <param name="value">The <see cref="object" /> to convert. </param>
		/// <param name="destinationType">The <see cref="Type" /> to convert the value parameter to. </param>
		/// <returns>An <see cref="object" /> that represents the converted value. </returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Strings return the friendly name and replace the Point2DCollectionConverter text.
			// Other destination types keep that converter's behavior.
			if (destinationType == typeof(string))
				return GetStaticName(context, culture, value, destinationType);
			// Non-string destinations are passed to Point2DCollectionConverter.
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets the user-friendly name given the source value and destination type.
		/// It pulls out the attributes given at declaration time and parses the array.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <param name="destinationType"></param>
		/// <returns></returns>
		protected virtual string GetStaticName(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Get the attribute. Otherwise the name of the class. Otherwise..
			object[] attributes = value.GetType().GetCustomAttributes(typeof(PropertyGridFriendlyTypeNameAttribute), false);
			// The attribute must be declared directly on the runtime type because inherit is
			// false. A null value throws at GetType.
			if (attributes.GetLength(0) > 0)
				return ((PropertyGridFriendlyTypeNameAttribute)attributes[0]).Name;
			// A collection type without the attribute shows this fixed label.
			return "(Collection)";
		}
	}
}
