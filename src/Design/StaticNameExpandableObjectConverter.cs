using System;
using System.Globalization;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// A class for converting an object to a display type name other than the the object type.
	/// </summary>
	public class StaticNameExpandableObjectConverter : ExpandableObjectConverter
	{
		/// <summary>Converts the given value object to the specified type. </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context. </param>
		/// <param name="culture">A <see cref="CultureInfo" />. If null is passed, the current culture is assumed. </param>
		/// <param name="value">The <see cref="object" /> to convert. </param>
		/// <param name="destinationType">The <see cref="Type" /> to convert the value parameter to. </param>
		/// <returns>An <see cref="object" /> that represents the converted value. </returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Any string conversion shows only the type's friendly name. Expansion in the grid
			// still comes from ExpandableObjectConverter.
			if (destinationType == typeof(string))
				return GetStaticName(context, culture, value, destinationType);
			// Other destination types keep the base behavior.
			return base.ConvertTo(context, culture, value, destinationType);
		}
	
		/// <summary>
		/// Gets the user-friendly name given the source value and destination type.
		/// It pulls out the attributes given at declaration time and parses the class.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="culture"></param>
		/// <param name="value"></param>
		/// <param name="destinationType"></param>
		/// <returns></returns>
		protected virtual string GetStaticName(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Get the attribute. Otherwise the name of the class. Otherwise..
			Type valueType = value.GetType();
			// The attribute is not inherited, so a subclass needs its own attribute. A null value
			// throws at GetType.
			object[] attributes = valueType.GetCustomAttributes(typeof(PropertyGridFriendlyTypeNameAttribute), false);
			// When more than one attribute is returned, the first one wins.
			if (attributes.GetLength(0) > 0)
				return ((PropertyGridFriendlyTypeNameAttribute)attributes[0]).Name;
			// The fallback is the short runtime type name, without namespace or generic arguments.
			return valueType.Name;
		}
	}
}
