using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
 /// <summary>
 /// A type converter for interpreting MeasurementUnit objects and converting them to Strings and such.
 /// </summary>
 public class ExpandableMeasurementUnitConverter : MeasurementUnitConverter
 {
  /// <summary>
  /// The Value entry must be a boxed double and UnitType a MeasurementUnitType; anything else
  /// throws on unboxing.
  /// </summary>
  public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) 
  {
   return new MeasurementUnit((double )propertyValues["Value"],(MeasurementUnitType)propertyValues["UnitType"]);
  }

  public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
  {
   return true;
  }

  /// <summary>
  /// Shows the number first and its unit second.
  /// </summary>
  public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter) 
  {
   PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
   if (properties != null) 
   {
    // Properties not listed remain after these two.
    properties = properties.Sort(new string[] {"Value", "UnitType"});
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
