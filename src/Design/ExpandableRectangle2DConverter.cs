using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
 /// <summary>
 /// A type converter for interpreting Rectangle2D objects and converting them to Strings and such.
 /// </summary>
 public class ExpandableRectangle2DConverter : Rectangle2DConverter 
 {

  /// <summary>
  /// The argument order X, Y, Width, Height matches the order given to Sort below.
  /// </summary>
  public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) 
  {
   return new Rectangle2D(
    (IMeasurementUnit )propertyValues["X"],
    (IMeasurementUnit )propertyValues["Y"],
    (IMeasurementUnit )propertyValues["Width"],
    (IMeasurementUnit )propertyValues["Height"]);
  }

  public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
  {
   return true;
  }

  /// <summary>
  /// Shows position before size in the grid.
  /// </summary>
  public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter) 
  {
   PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
   if (properties != null) 
   {
    // Unlisted properties are appended after the four named ones.
    properties = properties.Sort(new string[] {"X", "Y", "Width", "Height"});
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
