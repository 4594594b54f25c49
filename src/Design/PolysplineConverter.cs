using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Converter for polysplines; sorts their properties in display order.
	/// </summary>
	public class PolysplineConverter: NoNameExpandableObjectConverter
	{
		/// <summary>
		/// Returns property description collection for this object type
		/// </summary>
		/// <param name="context">ITypeDescriptorContext event arguments.</param>
		/// <param name="value">Object for which * descriptors should be produced.</param>
		/// <param name="filter">properties attributes</param>
		/// <returns></returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] filter)
		{
			// Properties come from the value itself, not from the base converter.
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
			if(properties  != null)
			{
			    // Points come before Elements in the grid; other properties follow.
			    properties  = properties.Sort(new string[]{"Points", "Elements"});
			}
            // Without a context there is no parent; a read-only parent makes every child read-only.
            if(context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
            {
                return ReadOnlyPropertyDescriptor.ConvertToReadOnly(properties);
            }
			return properties;
		}
	}
}
