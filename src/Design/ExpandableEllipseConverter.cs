using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
 
 
 /// <summary>
 /// A type converter for interpreting Ellipse objects and converting them to Strings and such.
 /// </summary>
 public class ExpandableEllipseConverter : EllipseConverter 
 {
  /// <summary>
  /// Rebuilds the ellipse from its bounding rectangle, since the grid edits X, Y, Width and Height
  /// as separate values.
  /// </summary>
  public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) 
  {
   return new Ellipse(new Rectangle2D(
    (IMeasurementUnit )propertyValues["X"],
    (IMeasurementUnit )propertyValues["Y"],
    (IMeasurementUnit )propertyValues["Width"],
    (IMeasurementUnit )propertyValues["Height"]));
  }

  public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
  {
   return true;
  }

  /// <summary>
  /// Lists the bounding values in reading order so position comes before size.
  /// </summary>
  public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter) 
  {
   PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
   if (properties != null) 
   {
    // Names not in this list stay in the result, after the four named ones.
    properties = properties.Sort(new string[] {"X", "Y", "Width", "Height"});
   }

   // If the parent property descriptor is ReadOnly, then all props are readonly
   //
   if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
    return ReadOnlyPropertyDescriptor.ConvertToReadOnly(properties);

   return properties;
  }

  /// <summary>
  /// True makes the grid show an expand box for the ellipse.
  /// </summary>
  public override bool GetPropertiesSupported(ITypeDescriptorContext context)
  {
   return true;
  }

 }

}
