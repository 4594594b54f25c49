#region === using directives ===

using System.ComponentModel;
using System;
using System.Globalization;
using IxdaLio.DrariRix;
using IxdaLio.Utility;

#endregion

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Type descriptor converter for Style.
	/// </summary>
	public class StyleConverter : ExpandableObjectConverter
    {
		/// <summary>
		/// Converts the given object to another type.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="culture">The culture in which the data will be converted.</param>
		/// <param name="value">The object to convert.</param>
		/// <param name="destinationType">The data type to convert the object to</param>
		/// <returns>The converted object; otherwise null if the object cannot be converted.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if(destinationType != typeof(string))
			{
				// Only conversion to string is handled here; other targets go to the base
				// converter.
				return base.ConvertTo (context, culture, value, destinationType);
			}

			if(value != null && value is Style)
			{
				// The display text is the key the style has in its owning bag, which may differ
				// from the style's Name.
				StyleBag styleBag = StyleBagManager.GetStyleBag((Style)value);
				if(styleBag != null)
				{
					foreach(System.Collections.DictionaryEntry entry in styleBag)
					{
						// Entries are matched by reference, not by equality.
						if(entry.Value == value)
						{
							return (string)entry.Key;
						}
					}
				}
			}
			// A style with no bag, or not found in its bag, shows as an empty string, and so does
			// a null value.
			return string.Empty;
		}

		/// <summary>
		/// Gets a collection of properties for the type of array specified by the value parameter.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="value">An Object that specifies the type of array for which to get properties.</param>
		/// <param name="filter">An array of type Attribute that is used to filter the properties.</param>
		/// <returns>A PropertyDescriptorCollection with the properties that are exposed for this data type, 
		/// or null if there are no properties.</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
		{
			PropertyDescriptorCollection standardProperties = TypeDescriptor.GetProperties(value, filter);
			if(standardProperties != null)
			{
				// The four listed properties come first in this fixed order; any others follow
				// them.
				standardProperties = standardProperties.Sort(new string[]{"BaseStyle", "FillProperties", "OutlineProperties", "TextProperties"});
			}

			// When the parent property is read-only, every sub-property is shown read-only as
			// well.
			if(context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
			{
				return ReadOnlyPropertyDescriptor.ConvertToReadOnly(standardProperties);
			}
			else
			{
				return standardProperties;
			}
		}
    }
}
