using System;
using System.Collections;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Design
{
    ///-------------------------------------------------------------------------
    /// <summary>
    ///   This class is a GridlineOutlineProperties type converter.</summary>
    ///-------------------------------------------------------------------------
    public class GridlineOutlinePropertiesConverter : OutlinePropertiesConverter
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
            // Only Color and DashStyle are kept for grid lines, so any other outline setting is
            // hidden.
            if (properties != null)
            {
                // Allocate an array list & add the PropertyDescriptors to the List.
                ArrayList propertyList = new ArrayList();
                foreach (PropertyDescriptor propertyDescriptor in properties)
                {
                    // Add only the required properties and in the correct order.
                    if (propertyDescriptor.Name == "Color"  ||
                        propertyDescriptor.Name == "DashStyle")
                    {
                        propertyList.Add(propertyDescriptor);
                    }
                }
                // Convert the list to a property descriptor collection.
                PropertyDescriptorCollection collection = new PropertyDescriptorCollection(propertyList.ToArray(typeof(PropertyDescriptor)) as PropertyDescriptor[]);
                // Sort with a name order fixes the display as Color then DashStyle; names not
                // listed would come after them.
                String[]                        order               = new String[] { "Color", "DashStyle" };
                collection = collection.Sort(order);

                // If it is a read only property then convert to readonly.
                if (context != null && context.PropertyDescriptor is IxdaLio.Utility.ReadOnlyPropertyDescriptor)
                {
                    // A read-only parent makes the child rows read-only as well, so the line style
                    // cannot be edited through the nested rows.
                    return IxdaLio.Utility.ReadOnlyPropertyDescriptor.ConvertToReadOnly(collection);
                }
                return collection;
            }
            else
            {
                // If it is a read only property then convert to readonly.
                if (context != null && context.PropertyDescriptor is IxdaLio.Utility.ReadOnlyPropertyDescriptor)
                {
                    // This branch only runs if GetProperties returns null, in which case the base
                    // converter supplies the properties.
                    return IxdaLio.Utility.ReadOnlyPropertyDescriptor.ConvertToReadOnly(base.GetProperties(context, value, filter));
                }
                return base.GetProperties(context, value, filter);
            }
        }
    }
}
