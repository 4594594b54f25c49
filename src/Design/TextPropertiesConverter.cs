#region === using directives ===

using System;
using System.ComponentModel;
using IxdaLio.DrariRix;
using IxdaLio.Utility;

#endregion

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Type descriptor converter for TextProperties.
	/// </summary>
	public class TextPropertiesConverter : NoNameExpandableObjectConverter
    {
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
				// These properties are shown in this order; any properties not listed come after
				// them.
				standardProperties = standardProperties.Sort(new string[]{"Font", "Color", "BackgroundColor"
																			, "HorizontalAlignment", "VerticalAlignment", "Trimming","Margins"
																			, "Wrap", "EnableAntialiasing","ShadowColor"});
			}

			// A read-only parent property makes all of these sub-properties read-only.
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
