using System;
using System.Collections;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Design
{
    ///-------------------------------------------------------------------------
    /// <summary>
    ///   This class is a GuideOutlineProperties type converter.</summary>
    ///-------------------------------------------------------------------------
    public class GuideOutlinePropertiesConverter : OutlinePropertiesConverter
    {
        ///-------------------------------------------------------------------------
        /// <summary>
        ///   This returns the properties given an instance.</summary>
        ///
        /// <param name="context">
        ///   This is the context, typically a GridItem.</param>
        /// <param name="value">
        ///   This is the instance to get the properties from.</param>
        /// <param name="filter">
        ///   This is the array of attributes to filter on.</param>
        ///
        /// <returns>
        ///   This returns the properties or null if not found.</returns>
        ///-------------------------------------------------------------------------
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
        {
            // Get the outline properties.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
            // Guides keep Color, DashStyle and Weight; anything else the outline exposes is
            // hidden.
            if (properties != null)
            {
                // Allocate an array list & add the PropertyDescriptors to the List.
                ArrayList propertyList = new ArrayList();
                foreach (PropertyDescriptor propertyDescriptor in properties)
                {
                    // Add only the required properties and in the correct order.
                    if (propertyDescriptor.Name == "Color" ||
                        propertyDescriptor.Name == "DashStyle" ||
                        propertyDescriptor.Name == "Weight")
                    {
                        propertyList.Add(propertyDescriptor);
                    }
                }
                // Convert the list to a property descriptor collection.
                PropertyDescriptorCollection collection = new PropertyDescriptorCollection(propertyList.ToArray(typeof(PropertyDescriptor)) as PropertyDescriptor[]);
                // The order fixes the rows as Color, DashStyle, Weight, whatever order the type
                // declares them in.
                String[] order = new String[] { "Color", "DashStyle", "Weight" };
                collection = collection.Sort(order);

                // If it is a read only property then convert to readonly.
                if (context != null && context.PropertyDescriptor is IxdaLio.Utility.ReadOnlyPropertyDescriptor)
                {
                    return IxdaLio.Utility.ReadOnlyPropertyDescriptor.ConvertToReadOnly(collection);
                }
                return collection;
            }
            else
            {
                // If it is a read only property then convert to readonly.
                if (context != null && context.PropertyDescriptor is IxdaLio.Utility.ReadOnlyPropertyDescriptor)
                {
                    return IxdaLio.Utility.ReadOnlyPropertyDescriptor.ConvertToReadOnly(base.GetProperties(context, value, filter));
                }
                // This fallback is used only when TypeDescriptor returns null.
                return base.GetProperties(context, value, filter);
            }
        }
    }
}
