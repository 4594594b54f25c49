using System;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Geometry2D;
using System.ComponentModel;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Provides a reduced more relevant set of property feedback for RulerLabel font and color.
	/// </summary>
	public class RulerLabelTextPropertiesConverter :TextPropertiesConverter
	{
		/// <summary>
		/// Get the properties for the ruler label color and font.
		/// </summary>
		/// <param name="context" />
		/// <param name="value" />
		/// <param name="filter" />
		/// <returns></returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
		{
			PropertyDescriptorCollection propertyDescriptors = TypeDescriptor.GetProperties(value, filter);

			if (propertyDescriptors != null)
			{
				System.Collections.ArrayList list = new System.Collections.ArrayList();
				foreach (PropertyDescriptor pd in propertyDescriptors)
				{
					// Only Font and Color are kept, matched by exact case-sensitive name; other
					// text properties are hidden.
					if (pd.Name == "Font" || pd.Name == "Color")
					{
						list.Add(pd);
					}

				}
	
				PropertyDescriptorCollection descriptorList = new PropertyDescriptorCollection(list.ToArray(typeof (PropertyDescriptor)) as PropertyDescriptor[]);
				// Rows are shown in the order Font, then Color.
				descriptorList = descriptorList.Sort(new string[] {"Font", "Color"});

				// A read-only parent turns the reduced set read-only as well.
				if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor) 
				{
					return ReadOnlyPropertyDescriptor.ConvertToReadOnly(descriptorList);
				} 
				else 
				{
					return descriptorList;
				}
			}
			else
			{
				// When no descriptors are found, the base text converter result is used, still
				// honouring a read-only parent.
				if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor) 
				{
					return ReadOnlyPropertyDescriptor.ConvertToReadOnly(base.GetProperties(context, value, filter));
				} 
				else 
				{
					return base.GetProperties(context, value, filter);
				}
			}
		}
	}
}
