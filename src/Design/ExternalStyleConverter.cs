using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Utility;


namespace IxdaLio.DrariRix.Design
{
  /// <summary>
 /// A type converter for interpreting Style objects and converting them to Strings and such.
 /// </summary>
 public class ExternalStyleConverter : TypeConverter
 {

  public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
  {
   if (sourceType == typeof(string))
    return true;
   else
    return base.CanConvertFrom(context, sourceType);
  }

  public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
  {
   if (destinationType == typeof(string))
    return true;
   else
    return base.CanConvertTo(context, destinationType);
  }

  public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
  {
   if (value is string)
   {
    string stringValue = ((string)value).Trim();

    // "None" maps to null, the inverse of ConvertTo; unknown names also give null and do not
    // throw.
    if (stringValue == "None")
     return null;

    Style style = null;

    //get the stylebag from the document
    StyleBag styleBag = GetStyleBagFromContext(context);
    if (styleBag != null && styleBag.Contains(stringValue))
    {
     style = styleBag[stringValue];
    }

    return style;
   }
   else
    return base.ConvertFrom(context, culture, value); // throws exception
  }

  public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
  {
   if (destinationType == typeof(string))
   {
    if (value == null)
     return "None";
    else if (value.GetType().Equals(typeof(Style)))
    {
     StyleBag styleBag = GetStyleBagFromContext(context);
     if (styleBag != null)
     {
      foreach (DictionaryEntry entry in styleBag)
      {
       // Compared by reference, so a style whose content is equal but which is a different object
       // does not match.
       if (entry.Value == value)
        return (string)entry.Key;
      }
     }
     // It might be unnamed or in a different bag, just do a last ditch effort and show the name.
     return (value as Style).Name;
    }
   }

   return base.ConvertTo(context, culture, value, destinationType);

  }

  public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
  {
   if (context == null || context.Instance == null)
    return base.GetStandardValues(context);

   ArrayList values = new ArrayList();
   // The null entry gives the drop-down its "None" choice.
   values.Add(null);

   //get the stylebag from the document

   StyleBag styleBag = GetStyleBagFromContext(context);
   if (styleBag != null)
   {
    // The styles being edited; with several selected, each is checked.
    ArrayList instances = new ArrayList();
    if (context.Instance is Style)
     instances.Add(context.Instance as Style);
    else if (context.Instance is Array)
    {
     foreach (object tmp in (context.Instance as Array))
     {
      if (tmp is Style)
       instances.Add(tmp as Style);
     }
    }

    foreach (DictionaryEntry entry in styleBag)
    {
     // skip the style if it derives from one of the instances
     Style style = entry.Value as Style;

     bool canAdd = true;

     // Do not allow circular styles.
     foreach (Style instance in instances)
     {
      // Walks each candidate's base chain; a candidate that reaches an edited style, including the
      // style itself, would create a cycle if chosen as its base.
      for (Style baseStyle = style; baseStyle != null; baseStyle = baseStyle.BaseStyle)
      {
       if (baseStyle == instance)
       {
        canAdd = false;
        break;
       }
      }

      if (canAdd == false)
       break;
     }

     if (canAdd == false)
      continue;

     values.Add(style);
    }
   }

   return new StandardValuesCollection(values);
  }

  public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
  {//true indicates that drop down will contain a list of valid values
   return true;
  }

  protected virtual StyleBag GetStyleBagFromContext(ITypeDescriptorContext context)
  {
   StyleBag styleBag = null;
   if (context == null)
    return styleBag;

   object instance = context.Instance;
   GridItem gridItem = context as GridItem;

   // Climbs through parent grid items until a value yields a style bag or the grid root is passed.
   while (instance != null)
   {
    if (instance is BaseObject)
    {
     BaseObject bo = (BaseObject)instance;
     if (bo.Root != null && bo.Root is Document)
      styleBag = ((Document)bo.Root).Styles;
    }
    else if (instance is StyleBag)
    {
     styleBag = (StyleBag)instance;
    }
    else if (instance is Style)
    {
     // The nearest style in the base chain that belongs to a bag decides the bag.
     for (Style style = (Style)instance; style != null; style = style.BaseStyle)
     {
      styleBag = StyleBagManager.GetStyleBag(style);
      if (styleBag != null)
      {
       break;
      }
     }
    }
    else if (instance is Array)
    {
     // A multi-selection must share one bag; mixed bags or a non-style item give null.
     styleBag = null;
     foreach (object s in (Array)instance)
     {
      if ((s is Style) == false)
       return null;   // array not of a single type
      for (Style style = (Style)s; style != null; style = style.BaseStyle)
      {
       StyleBag tmpStyleBag = StyleBagManager.GetStyleBag(style);
       if (tmpStyleBag != null)
       {
        if (styleBag == null)
        {
         styleBag = tmpStyleBag;
         break;
        }

        if (styleBag == tmpStyleBag)
         break;

        // There is no common stylebag for style
        styleBag = null;
        break;
       }
      }
      if (styleBag == null)
       return styleBag;
     }
     return styleBag;
    }

    if (styleBag != null)
    { // found one, we're done
     return styleBag;
    }

    if (gridItem != null)
    { // continue through parent gridItems
     instance = null;
     do
     {
      gridItem = gridItem.Parent;
      if (gridItem == null)
       break;
      instance = gridItem.Value;
     }
     while (instance == null); // keep going until a parent with a value is found
    }
    else
     break;
   }
   return styleBag;
  }


 }
}
