/*
 * Lists an outline object's properties in a fixed order for expandable display. When the context's
 * property descriptor is a ReadOnlyPropertyDescriptor, it returns read-only copies of them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	public class OutlinePropertiesConverter : NoNameExpandableObjectConverter
	{
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter) 
		{			
			PropertyDescriptorCollection coll = TypeDescriptor.GetProperties(value, filter);
			// The names listed are ordered first, in this order; PropertyDescriptorCollection.Sort
			// places any remaining properties after them, sorted by name.
			if (coll != null) coll = coll.Sort(new string[] { "Color", "DashStyle", "StartCap", "EndCap", "Weight", "CompoundStyle", "Rounding", "JoinStyle", "EnableAntialiasing", "ShadowColor"});

            if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor) return ReadOnlyPropertyDescriptor.ConvertToReadOnly(coll);
            else return coll;
		}
	}
}
