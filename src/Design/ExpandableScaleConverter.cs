using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{

 /// <summary>
 /// A type converter for interpreting Scale objects and converting them to Strings and such.
 /// </summary>
 public class ExpandableScaleConverter : ScaleConverter
 {
  /// <summary>
  /// The constructor takes ScaledUnit first and OriginalUnit second, the same order used for
  /// display.
  /// </summary>
  public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) 
  {
   return new Scale((IMeasurementUnit )propertyValues["ScaledUnit"],(IMeasurementUnit )propertyValues["OriginalUnit"]);
  }

  public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
  {
   return true;
  }

  /// <summary>
  /// Shows the scaled unit above the original unit.
  /// </summary>
  public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter) 
  {
   PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
   if (properties != null) 
   {
    // Unlisted properties are kept and follow these two.
    properties = properties.Sort(new string[] {"ScaledUnit", "OriginalUnit"});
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
