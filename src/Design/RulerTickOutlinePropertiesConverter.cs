using System;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Geometry2D;
using System.ComponentModel;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Provides a reduced more relevant set of property feedback for RulerTick color and weights.
	/// </summary>
	public class RulerTickOutlinePropertiesConverter : OutlinePropertiesConverter
	{
		/// <summary>
		/// Get the properties for the ruler tick color and weights.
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
					// Only Color and Weight are kept, matched by exact case-sensitive name; dash
					// style and the other outline properties are hidden.
					if (pd.Name == "Color" || pd.Name == "Weight")
					{
						list.Add(pd);

					}

				}
	
				PropertyDescriptorCollection descriptorList = new PropertyDescriptorCollection(list.ToArray(typeof (PropertyDescriptor)) as PropertyDescriptor[]);
				// Rows are shown in the order Color, then Weight.
				descriptorList = descriptorList.Sort(new string[] {"Color", "Weight"});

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
