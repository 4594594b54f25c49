using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
 /// <summary>
 /// A type converter for interpreting Point2D objects and converting them to Strings and such.
 /// </summary>
 public class ExpandablePoint2DConverter : Point2DConverter 
 {
  /// <summary>
  /// Builds a new point from the two edited coordinates; a missing key or a wrong type throws.
  /// </summary>
  public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) 
  {
   return new Point2D(
    (IMeasurementUnit )propertyValues["X"],
    (IMeasurementUnit )propertyValues["Y"]);
  }

  public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
  {
   return true;
  }

  /// <summary>
  /// Orders the coordinates as X then Y.
  /// </summary>
  public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter) 
  {
   PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
   if (properties != null) 
   {
    // Unlisted properties remain, after X and Y.
    properties = properties.Sort(new string[] {"X", "Y"});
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
