using System;
using System.ComponentModel;
using System.Collections;

using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Shows only the border settings that apply to the current border type and hides the rest.
	/// </summary>
	public class BorderConverter : NoNameExpandableObjectConverter
	{
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
		{
            PropertyDescriptorCollection propertydescriptorcollection = TypeDescriptor.GetProperties(value, filter);

            // Anything that is not a Border keeps the full, unsorted collection and is only locked
            // when read-only.
            if (propertydescriptorcollection != null && value is Border)
            {
                Border border = value as Border;
                ArrayList propertyList = new ArrayList();
                PropertyDescriptorCollection newPropertyDescriptorCollection = null;

                //builds a new PropertyDescriptorCollection based upon the type of border
                // and sorts the array
                if (border.Type == BorderType.CustomAllSame)
                {
                    // Filtering by name means a renamed property on Border silently drops out of
                    // the grid rather than failing.
                    foreach (PropertyDescriptor pd in propertydescriptorcollection)
                    {
                        if (pd.Name == "Type" ||
                            pd.Name == "All")
                        {
                            propertyList.Add(pd);
                        }
                    }
                    newPropertyDescriptorCollection = new PropertyDescriptorCollection((propertyList.ToArray(typeof(PropertyDescriptor))) as PropertyDescriptor[]);
                    string[] order = { "Type", "All"};
                    newPropertyDescriptorCollection = newPropertyDescriptorCollection.Sort(order);
                }
                else if (border.Type == BorderType.CustomIndividual)
                {
                    foreach (PropertyDescriptor pd in propertydescriptorcollection)
                    {
                        if (pd.Name == "Type" ||
                            pd.Name == "Left" ||
                            pd.Name == "Top" ||
                            pd.Name == "Right" ||
                            pd.Name == "Bottom")
                        {
                            propertyList.Add(pd);
                        }
                    }
                    newPropertyDescriptorCollection = new PropertyDescriptorCollection((propertyList.ToArray(typeof(PropertyDescriptor))) as PropertyDescriptor[]);
                    string[] order = { "Type", "Left", "Right", "Top", "Bottom" };
                    newPropertyDescriptorCollection = newPropertyDescriptorCollection.Sort(order);
                }
                else if (border.Type == BorderType.None)
                {
                    foreach (PropertyDescriptor pd in propertydescriptorcollection)
                    {
                        if (pd.Name == "Type")
                        {
                            propertyList.Add(pd);
                        }
                    }
                    newPropertyDescriptorCollection = new PropertyDescriptorCollection((propertyList.ToArray(typeof(PropertyDescriptor))) as PropertyDescriptor[]);
                }
                else
                {
                    foreach (PropertyDescriptor pd in propertydescriptorcollection)
                    {
                        // Changing Type changes which branch runs, so the grid must refresh the
                        // child list for the new set to appear.
                        if (pd.Name == "Type" || pd.Name == "Color")
                        {
                            propertyList.Add(pd);
                        }
                    }
                    newPropertyDescriptorCollection = new PropertyDescriptorCollection((propertyList.ToArray(typeof(PropertyDescriptor))) as PropertyDescriptor[]);
                    string[] order = {"Type", "Color"};
                    newPropertyDescriptorCollection = newPropertyDescriptorCollection.Sort(order);
                }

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
                return ReadOnlyPropertyDescriptor.ConvertToReadOnly(propertydescriptorcollection);
            }

            return propertydescriptorcollection;
		}
	}
}
