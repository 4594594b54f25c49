using System;
using System.Collections;
using System.ComponentModel;

using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Converter for plug points; hides the Type property of locked plug points.
	/// </summary>
	public class PlugPointConverter : ElementPointConverter
	{
		/// <summary>
		/// Returns the property descriptors for data types that supports expandable properties.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
		{
			PropertyDescriptorCollection col;
			col = base.GetProperties( context, value, filter);
			// Only locked plug points lose the Type property, so the type cannot be changed
			// through the grid once locked.
			if(value is PlugPoint && (value as PlugPoint).Locked)
			{
				ArrayList al = new ArrayList(col);
				// Walking backwards keeps indexes valid while removing items.
				for(int i = al.Count - 1; i >= 0; --i)
				{
					if((al[i] as PropertyDescriptor).Name == "Type")
					{
						al.RemoveAt(i);
					}
				}
				// A new collection is built because the one returned by the base class is not
				// modified.
				col = new PropertyDescriptorCollection(al.ToArray(typeof(PropertyDescriptor)) as PropertyDescriptor[]);
			}
            // The read-only wrap is applied after removal so it covers only the remaining
            // properties.
            if(context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
            {
                return ReadOnlyPropertyDescriptor.ConvertToReadOnly(col);
            }
			return col;
		}

		/// <summary>
		/// Determines whether this objects supports properties.
		/// </summary>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
