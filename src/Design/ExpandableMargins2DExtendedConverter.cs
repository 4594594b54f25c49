/*
 * Lets a designer expand a Margins2DExtended value into its four sides and rebuild it from them.
 * GetProperties lists the sides as child entries, read-only when the parent descriptor is
 * read-only, and CreateInstance builds a new value from their edited values.
 */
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
 public class ExpandableMargins2DExtendedConverter : Margins2DExtendedConverter 
 {
  /// <summary>
  /// The dictionary keys must match the property names sorted in GetProperties so that edited sides
  /// round-trip.
  /// </summary>
  public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues) 
  {
   return new Margins2DExtended(
    (MeasurementUnitExtended)propertyValues["Left"], 
    (MeasurementUnitExtended)propertyValues["Top"],
    (MeasurementUnitExtended)propertyValues["Right"],
    (MeasurementUnitExtended)propertyValues["Bottom"]);
  }

  /// <summary>
  /// True tells the designer to rebuild the whole value through CreateInstance after a side is
  /// edited.
  /// </summary>
  public override bool GetCreateInstanceSupported(ITypeDescriptorContext context) 
  {
   return true;
  }

  public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter) 
  {
   PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
   if (properties != null) 
   {
    // Listed names come first in this order; any others follow alphabetically.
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
