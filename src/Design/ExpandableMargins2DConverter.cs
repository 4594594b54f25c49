using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{

 /// <summary>
 /// A type converter for interpreting Margins objects and converting them to Strings and such.
 /// </summary>
 public class ExpandableMargins2DConverter : Margins2DConverter 
 {
 
  /// <summary>
  /// Each side is cast to IMeasurementUnit, so a grid value of any other type throws rather than
  /// being converted.
  /// </summary>
  public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) 
  {
   return new Margins2D(
    (IMeasurementUnit )propertyValues["Left"], 
    (IMeasurementUnit )propertyValues["Top"],
    (IMeasurementUnit )propertyValues["Right"],
    (IMeasurementUnit )propertyValues["Bottom"]);
  }

  public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
  {
   return true;
  }

  /// <summary>
  /// Sides are shown in the order Left, Top, Right, Bottom, matching the constructor's argument
  /// order.
  /// </summary>
  public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter) 
  {
   PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
   if (properties != null) 
   {
    // Properties not named here are kept and follow the four sides.
    properties = properties.Sort(new string[] {"Left", "Top", "Right", "Bottom"});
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
