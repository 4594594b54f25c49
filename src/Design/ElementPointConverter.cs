using System;
using System.ComponentModel;
using System.Collections;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Provides a type converter that exposes the properties of element points,
	/// hiding the offset and position type of locked points.
	/// </summary>
	public class ElementPointConverter : NoNameExpandableObjectConverter
	{
		/// <summary>
		/// Gets a collection of properties for the type of array specified by the value parameter, using the specified context and attributes.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="value">An Object that specifies the type of array for which to get properties.</param>
		/// <param name="filter">An array of type Attribute that is used as a filter.</param>
		/// <returns>A PropertyDescriptorCollection with the properties that are exposed for an array.</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] filter)
		{
            PropertyDescriptorCollection props = base.GetProperties(context, value, filter);
            // A locked point hides Offset and PositionType, so only its remaining properties can
            // be edited.
            if (value is ElementPoint && (value as ElementPoint).Locked)
            {
                ArrayList properties = new ArrayList(props);
                // Walks backward so RemoveAt does not shift items that have not been checked yet.
                for (int i = properties.Count - 1; i >= 0; i--)
                {
                    PropertyDescriptor p = properties[i] as PropertyDescriptor;
                    if (p.Name == "Offset" || p.Name == "PositionType") properties.RemoveAt(i);
                }
                props = new PropertyDescriptorCollection(properties.ToArray(typeof(PropertyDescriptor)) as PropertyDescriptor[]);
            }
            // Without a context there is no parent property; a read-only parent property makes
            // every child read-only.
            if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
            {
                return ReadOnlyPropertyDescriptor.ConvertToReadOnly(props);
            }
            else
            {
                return props;
            }
		}

		/// <summary>
		/// Gets a value indicating whether this object supports properties, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <returns>true if System.ComponentModel.TypeConverter.GetProperties should be called to find the properties of this object; otherwise, false. The default implementation always returns false.</returns>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
