using System;
using System.Collections;
using System.ComponentModel;

using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Type converter of connection points: the element point properties, without Type once the point is locked.
	/// </summary>
	[Description("Connection Point Converter class.")]
	public class ConnectionPointConverter : ElementPointConverter
	{
		/// <summary>
		/// Gets the properties of the connection point.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
		{
			PropertyDescriptorCollection col = base.GetProperties(context, value, filter);
			// A locked connection point keeps its type.
			if (col != null && value is ConnectionPoint && (value as ConnectionPoint).Locked)
			{
				ArrayList al = new ArrayList(col);
				for (int i = al.Count - 1; i >= 0; --i)
				{
					if ((al[i] as PropertyDescriptor).Name == "Type")
						al.RemoveAt(i);
				}
				col = new PropertyDescriptorCollection(al.ToArray(typeof(PropertyDescriptor)) as PropertyDescriptor[]);
			}
			if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
				return ReadOnlyPropertyDescriptor.ConvertToReadOnly(col);
			return col;
		}

		/// <summary>
		/// The converter gives properties.
		/// </summary>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
