using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
 /// <summary>
 /// A type converter for interpreting Angle objects and converting them to Strings and such.
 /// </summary>
 public class ExpandableAngleConverter : AngleConverter
 {
  /// <summary>
  /// The property grid calls this with the edited sub-property values; the keys must match the
  /// names listed in GetProperties, and a missing key or a wrong type throws on the cast.
  /// </summary>
  public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) 
  {
   return new Angle((double )propertyValues["Value"],(AngleUnitType)propertyValues["UnitType"]);
  }

  public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
  {
   return true;
  }

  /// <summary>
  /// Sub-properties are shown in the order Value then UnitType rather than alphabetically.
  /// </summary>
  public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter) 
  {
   PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
   if (properties != null) 
   {
    // Sort keeps any property not named in the list, placing it after the named ones.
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
