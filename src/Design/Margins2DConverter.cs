using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
  /// <summary>
  /// Type converter for the <see cref="Margins2D"/> class.
  /// </summary>
  public class Margins2DConverter : TypeConverter
  {
    private MeasurementUnitType defaultUnitType;
    private bool useDefaultUnitType;

    /// <summary>
    /// Constructor.
    /// </summary>
    public Margins2DConverter()
    {
      DefaultValueAttribute att =
        (DefaultValueAttribute)TypeDescriptor.GetProperties(typeof(MeasurementUnit))["UnitType"].Attributes[typeof(DefaultValueAttribute)];

      if (att != null)
        defaultUnitType = (MeasurementUnitType)att.Value;

      useDefaultUnitType = false;
    }
    
    /// <summary>
    /// Determines whether this converter can convert an object of the given type to the type of this converter, using the specified context.
    /// </summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
    /// <param name="sourceType">A <see cref="Type" /> that represents the type you want to convert from.</param>
    /// <returns><b>true</b> if this converter can perform the conversion.</returns>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    /// <summary>
    /// Determines whether this converter can convert the object to the specified type, using the specified context.
    /// </summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
    /// <param name="destinationType">A <see cref="Type" /> that represents the type you want to convert to.</param>
    /// <returns><b>true</b> if this converter can perform the conversion.</returns>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      return destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
    }

    /// <summary>
    /// Converts the specified object to the converter's native type.
    /// </summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
    /// <param name="culture">A <see cref="CultureInfo" />. If <b>null</b> is passed, the current culture is assumed.</param>
    /// <param name="value">The <see cref="Object" /> to convert.</param>
    /// <returns>An <see cref="Object" /> that represents the converted value.</returns>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string)
      {
        if (culture == null)
          culture = CultureInfo.CurrentCulture;
        string str = ((string)value).Trim();

        // four margins should be specified; separator is default list separator (Example: 3in, 6 in, 3in, 6in)
        string separator = culture.TextInfo.ListSeparator;
        // Only the first character of the separator is used, so a multi-character list separator
        // leaves its trailing characters in each part.
        string[] margins = str.Split(new char[] { separator[0] });
        // Exactly four parts are required, in the order left, top, right, bottom.
        if (margins.Length != 4)
        {
          // The margins object is built only so its ToString text can appear in the error message.
          Margins2D exampleMargins = new Margins2D(2, 3, 2, 3, MeasurementUnitType.Inch);
          throw new ArgumentException("Invalid string format: Expected four measurement unit values separated with '" + separator + 
            "' symbol. Here is an example of valid string: " + exampleMargins.ToString());
        }

        // parse margin string values using attributes, if provided, to extract unit type
        // if unit type isn't provided within attributes, default unit type is assigned
        MeasurementUnitType unitType = useDefaultUnitType ? DefaultUnitType : MeasurementUnitConverter.GetMeasurementUnitTypeFromContext(context);
        IMeasurementUnit left = MeasurementUnit.Parse(margins[0].Trim(), unitType, culture);
        IMeasurementUnit top = MeasurementUnit.Parse(margins[1].Trim(), unitType, culture);
        IMeasurementUnit right = MeasurementUnit.Parse(margins[2].Trim(), unitType, culture);
        IMeasurementUnit bottom = MeasurementUnit.Parse(margins[3].Trim(), unitType, culture);

        // create margins object
        return new Margins2D(left, top, right, bottom);
      }
      return base.ConvertFrom(context, culture, value);
    }

    /// <summary>
    /// Converts the given value object to the specified type, using the specified context and culture information.
    /// </summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
    /// <param name="culture">A <see cref="CultureInfo" />. If <b>null</b> is passed, the current culture is assumed.</param>
    /// <param name="value">The <see cref="Object" /> to convert.</param>
    /// <param name="destinationType">The <see cref="Type" /> to convert the <b>value</b> parameter to.</param>
    /// <returns>An <see cref="Object" /> that represents the converted value.</returns>
    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (value != null && value.GetType().Equals(typeof(Margins2D)))
      {
        if (culture == null)
          culture = CultureInfo.CurrentCulture;
        
        Margins2D margins = (Margins2D)value;
        if (destinationType == typeof(string))
        {
          // Copied into MeasurementUnit so the text is formatted the way MeasurementUnit.Parse
          // expects it.
          MeasurementUnit left = new MeasurementUnit(margins.Left.Value, margins.Left.UnitType);
          MeasurementUnit top = new MeasurementUnit(margins.Top.Value, margins.Top.UnitType);
          MeasurementUnit right = new MeasurementUnit(margins.Right.Value, margins.Right.UnitType);
          MeasurementUnit bottom = new MeasurementUnit(margins.Bottom.Value, margins.Bottom.UnitType);
          // Each separator is followed by a space, for example "2in, 3in, 2in, 3in"; ConvertFrom
          // trims each part, so the space is harmless.
          return string.Format("{0}{1} {2}{3} {4}{5} {6}", left.ToString(culture), culture.TextInfo.ListSeparator, 
            top.ToString(culture), culture.TextInfo.ListSeparator, right.ToString(culture), culture.TextInfo.ListSeparator, 
            bottom.ToString(culture));
        }
        else if (destinationType == typeof(InstanceDescriptor))
        {
          // Argument order must match the constructor, which takes left, top, right and bottom.
          return new InstanceDescriptor(typeof(Margins2D).GetConstructor(
            new Type[] { typeof(IMeasurementUnit), typeof(IMeasurementUnit), typeof(IMeasurementUnit), typeof(IMeasurementUnit) }),
            new object[] { margins.Left, margins.Top, margins.Right, margins.Bottom });
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    /// <summary>
    /// Gets and sets <see cref="MeasurementUnitType"/> that is used by default as current measurement unit type for this converter.
    /// </summary>
    public MeasurementUnitType DefaultUnitType
    {
        get { return defaultUnitType; }
        set 
      {
        defaultUnitType = value;
        useDefaultUnitType = true;
      }
    }
  }
}
