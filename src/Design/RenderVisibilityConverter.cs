/*
 * Builds the property list a property grid shows for a RenderVisibility value: one
 * DevicePropertyDescriptor per registered rendering device name, then the value's own reflected
 * properties. The list is sorted so that DefaultVisibility comes first and the devices follow, and
 * it is made read-only when reached through a ReadOnlyPropertyDescriptor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Design;
using IxdaLio.ToolboxCore;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// This class provides the property translations for RenderVisibility instances.
	/// </summary>
	public class RenderVisibilityConverter : NoNameExpandableObjectConverter
	{
		/// <summary>
		/// The constructor for the object.
		/// </summary>
		public RenderVisibilityConverter()
		{
		}

		/// <summary>
		/// A descriptor collection containing all available registered visibility devices are returned.
		/// </summary>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter) 
		{
			PropertyDescriptorCollection propertyDescriptors = TypeDescriptor.GetProperties(value, filter);
			// Sized for both sources; the shared index fills device descriptors first, then the
			// reflected ones after them.
			PropertyDescriptor[] descriptors = new PropertyDescriptor[RenderingDevices.Devices.Count + propertyDescriptors.Count];
			int pass = 0;
			foreach (string device in RenderingDevices.Devices)
			{
				descriptors[pass++] = new DevicePropertyDescriptor (device);
			}
			
			foreach (PropertyDescriptor pd in propertyDescriptors)
			{
				descriptors[pass++] = pd;
			}

			PropertyDescriptorCollection descriptorList = new PropertyDescriptorCollection(descriptors);

			if (descriptorList != null)
			{
				// Slot 0 is reserved for DefaultVisibility, so the device names are copied
				// starting at index 1. For devices A and B, the sorted order is DefaultVisibility,
				// A, B, then the remaining properties alphabetically.
				string[] names = new string[RenderingDevices.Devices.Count + 1];

				names[0] = "DefaultVisibility";
				RenderingDevices.Devices.CopyTo (names, 1);

				descriptorList = descriptorList.Sort(names);
			}

			if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor) 
			{
				return ReadOnlyPropertyDescriptor.ConvertToReadOnly(descriptorList);
			} 
			else 
			{
				return descriptorList;
			}
		}
	}
}
