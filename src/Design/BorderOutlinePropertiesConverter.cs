using System;
using System.ComponentModel;
using System.Collections;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// A class derived from the OutlinePropertiesConverter to hide the inappropriate outline properties
    /// when using borders, properties such as StartCap, EndCap, JoinStyle, Rounding and ShadowColor.
	/// </summary>
	public class BorderOutlinePropertiesConverter : OutlinePropertiesConverter
    {
		/// <summary>
		/// Removes cap, join, rounding and shadow settings, which do not apply to borders, and
		/// fixes the order of the rest.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
		{
            PropertyDescriptorCollection propertydescriptorcollection = TypeDescriptor.GetProperties(value, filter);

            if (propertydescriptorcollection != null)
            {
                ArrayList propertyList = new ArrayList();
                foreach (PropertyDescriptor pd in propertydescriptorcollection)
                {
                    // Every property except these five passes through, so new outline properties
                    // show up here without change.
                    if (pd.Name != "StartCap" &&
                        pd.Name != "EndCap" &&
                        pd.Name != "JoinStyle" &&
                        pd.Name != "Rounding" &&
                        pd.Name != "ShadowColor")
                    {
                        propertyList.Add(pd);
                    }
                }
                PropertyDescriptorCollection newPropertyDescriptorCollection = new PropertyDescriptorCollection((propertyList.ToArray(typeof(PropertyDescriptor))) as PropertyDescriptor[]);

                // Names missing from this list are placed after the listed ones.
                string[] order = {"Color", "DashStyle", "Weight", "CompoundStyle", "EnableAntialiasing" }; 
                newPropertyDescriptorCollection = newPropertyDescriptorCollection.Sort(order);

                // HACK ALERT:
                // check for context of Readonly Type. If it is readonly, change all of the TypeConverters and
                // Editors of the propertydescriptors to Readonly. This will stop all of the ellipses and dropdowns
                // from displaying on the propertygrid.
                if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
                {
                    return ReadOnlyPropertyDescriptor.ConvertToReadOnly(newPropertyDescriptorCollection);
                }

                return newPropertyDescriptorCollection;

            }

            // HACK ALERT:
            // check for context of Readonly Type. If it is readonly, change all of the TypeConverters and
            // Editors of the propertydescriptors to Readonly. This will stop all of the ellipses and dropdowns
            // from displaying on the propertygrid.
            if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
            {
                // A null collection defers to the parent converter, still locking the result when
                // the field is read-only.
                return ReadOnlyPropertyDescriptor.ConvertToReadOnly(base.GetProperties(context, value, filter));
            }

            return base.GetProperties(context, value, filter);
        }
	}
}
