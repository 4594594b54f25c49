using System;
using System.ComponentModel;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
 /// <summary>
 /// Converter, based on ExpandableObjectConverter, that allows specifying the Fill properties we want the user to see and in the desired order in the property editor.
      /// </summary>
 public class FillPropertiesConverter : NoNameExpandableObjectConverter
 {
  /// <summary>
  /// Lists fill settings in a fixed order, with Type first; any other properties keep their place
  /// after ShadowColor.
  /// </summary>
  public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter) 
  {
   PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
   if (properties != null) 
   {
    properties = properties.Sort(new string[] {"Type", "Color", "EndColor", "HatchType", "GradientType", "EnableGammaCorrection", "Image", "ImageWrapMode", "ShadowColor"});
   }

   // If the parent property descriptor is ReadOnly, then all props are readonly
   //
   if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
    return ReadOnlyPropertyDescriptor.ConvertToReadOnly(properties);

   return properties;
  }
 }
}
