using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
 /// <summary>
 /// A type converter for interpreting LineCap objects and converting them to Strings and such.
 /// </summary>
 public class ExpandableLineCapConverter : LineCapConverter
 {
  /// <summary>
  /// The three casts must match the names given to Sort below; an absent key or a mismatched type
  /// throws here.
  /// </summary>
  public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) 
  {
   return new LineCap((LineCapStyle)propertyValues["Style"],(LineCapSize)propertyValues["Size"], (bool) propertyValues["Filled"]);
  }

  public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
  {
   return true;
  }

  /// <summary>
  /// Orders the cap's sub-properties as Size, Style, then Filled.
  /// </summary>
  public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter) 
  {
   PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
   if (properties != null) 
   {
    // Unlisted properties remain, appended after these three.
    properties = properties.Sort(new string[] {"Size", "Style", "Filled"});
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
