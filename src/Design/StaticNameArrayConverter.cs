using System;
using System.Globalization;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// A class for converting an array to a display type name other than the array type.
	/// </summary>
	public class StaticNameArrayConverter : ArrayConverter
	{
		/// <summary>Converts the given value object to the specified type.</summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context. </param>
		/// <param name="culture">A <see cref="CultureInfo" />. If null is passed, the current culture is assumed. </param>
		/// <param name="value">The <see cref="object" /> to convert. </param>
		/// <param name="destinationType">The <see cref="Type" /> to convert the value parameter to. </param>
		/// <returns>An <see cref="object" /> that represents the converted value. </returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// The null check adds nothing once the type equals typeof(string). Every string
			// conversion returns the friendly name rather than the contents.
			if (destinationType == typeof(string) && destinationType != null)
				return GetStaticName(context, culture, value, destinationType);
			// Other destination types keep the ArrayConverter behavior.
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
			// The inherit argument is false, so only an attribute declared directly on the runtime
			// type counts. Subclasses do not pick up a parent's attribute. A null value throws at
			// GetType.
			if (attributes.GetLength(0) > 0)
				return ((PropertyGridFriendlyTypeNameAttribute)attributes[0]).Name;
			// An array without the attribute shows this fixed label.
			return "(Collection)";
		}
	}
}
