using System;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Geometry2D;
using System.ComponentModel;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Provides a reduced more relevant set of property feedback for RulerHint color, dash style and weights.
	/// </summary>
	public class RulerHintOutlinePropertiesConverter : OutlinePropertiesConverter
	{
		/// <summary>
		/// Get the properties for the ruler hint color, dash style and weights.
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
					// Only the colour, dash style and weight rows are kept, matched by exact
					// case-sensitive name; all other outline properties are hidden.
					if (pd.Name == "Color" || pd.Name == "DashStyle" || pd.Name == "Weight")
					{
						list.Add(pd);

					}

				}
	
				PropertyDescriptorCollection descriptorList = new PropertyDescriptorCollection(list.ToArray(typeof (PropertyDescriptor)) as PropertyDescriptor[]);
				// The kept rows appear in the fixed order Color, DashStyle, Weight rather than
				// alphabetically.
				descriptorList = descriptorList.Sort(new string[] {"Color", "DashStyle", "Weight"});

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
				// When no descriptors are found, the base outline converter result is used, still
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
