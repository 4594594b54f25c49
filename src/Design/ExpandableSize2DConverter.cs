using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
 /// <summary>
 /// A type converter for interpreting Size2D objects and converting them to Strings and such.
 /// </summary>
 public class ExpandableSize2DConverter : Size2DConverter
 {
  /// <summary>
  /// The type is fully qualified because this file does not import the Measurement namespace.
  /// </summary>
  public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) 
  {
   return new Size2D(
    (IxdaLio.DrariRix.Measurement.IMeasurementUnit )propertyValues["Width"],
    (IxdaLio.DrariRix.Measurement.IMeasurementUnit )propertyValues["Height"]);
  }

  public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
  {
   return true;
  }

  /// <summary>
  /// Shows Width before Height, with unlisted properties after them.
  /// </summary>
  public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter) 
  {
   PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
   if (properties != null) 
   {
    // Sort keeps names missing from this list.
    properties = properties.Sort(new string[] {"Width", "Height"});
   }

   // If the parent property descriptor is ReadOnly, then all props are readonly
   //
   if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
    return ReadOnlyPropertyDescriptor.ConvertToReadOnly(properties);

   return properties;
  }

  public override bool GetPropertiesSupported(ITypeDescriptorContext context) 
  {
   return true;
  }

 }
}
