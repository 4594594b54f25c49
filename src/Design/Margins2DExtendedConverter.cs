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
  /// Type converter for the <see cref="Margins2DExtended"/> class.
  /// </summary>
  public class Margins2DExtendedConverter : TypeConverter
  {
    private MeasurementUnitType defaultUnitTypeForAbsoluteValue;
    private bool useDefaultUnitTypeForAbsoluteValue;

    /// <summary>
    /// Constructor.
    /// </summary>
    public Margins2DExtendedConverter()
    {
	   DefaultValueAttribute defaultForUnitType =
        (DefaultValueAttribute)TypeDescriptor.GetProperties(typeof(MeasurementUnit))["UnitType"].Attributes[typeof(DefaultValueAttribute)];

	   if (defaultForUnitType != null)
        defaultUnitTypeForAbsoluteValue = (MeasurementUnitType)defaultForUnitType.Value;

      useDefaultUnitTypeForAbsoluteValue = false;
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
        // Splitting uses only the first separator character, the same as Margins2DConverter.
        string[] margins = str.Split(new char[] { separator[0] });
        if (margins.Length != 4)
        {
          // The message shows a plain Margins2D example, so the sample text holds absolute values
          // only, even though percentages are also accepted.
          Margins2D exampleMargins = new Margins2D(2, 3, 2, 3, MeasurementUnitType.Inch);
          throw new ArgumentException($"Invalid string format: Expected four measurement unit or percentage values separated with '{separator}' symbol. Here is an example of valid string: {exampleMargins.ToString()}");
        }

        // parse margin string values using attributes, if provided, to extract unit type
        // if unit type isn't provided within attributes, default unit type is assigned
        MeasurementUnitType unitType = useDefaultUnitTypeForAbsoluteValue ? DefaultUnitTypeForAbsoluteValue : MeasurementUnitConverter.GetMeasurementUnitTypeFromContext(context);
        // The parts are left, top, right and bottom, the same order ConvertTo writes and the
        // constructor takes.
        MeasurementUnitExtended left = MeasurementUnitExtended.Parse(margins[0].Trim(), unitType, culture);
        MeasurementUnitExtended top = MeasurementUnitExtended.Parse(margins[1].Trim(), unitType, culture);
        MeasurementUnitExtended right = MeasurementUnitExtended.Parse(margins[2].Trim(), unitType, culture);
        MeasurementUnitExtended bottom = MeasurementUnitExtended.Parse(margins[3].Trim(), unitType, culture);

        // create margins object
        return new Margins2DExtended(left, top, right, bottom);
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
      if (value != null && value.GetType().Equals(typeof(Margins2DExtended)))
      {
        if (culture == null)
          culture = CultureInfo.CurrentCulture;
        
        Margins2DExtended margins = (Margins2DExtended)value;
        if (destinationType == typeof(string))
        {
          // The parts use MeasurementUnitExtended.ToString, so percentages keep their own form and
          // parse back through MeasurementUnitExtended.Parse.
          return string.Format("{0}{1} {2}{3} {4}{5} {6}", margins.Left.ToString(culture), culture.TextInfo.ListSeparator, 
            margins.Top.ToString(culture),culture.TextInfo.ListSeparator, margins.Right.ToString(culture), 
            culture.TextInfo.ListSeparator, margins.Bottom.ToString(culture));
        }
        else if (destinationType == typeof(InstanceDescriptor))
        {
          return new InstanceDescriptor(typeof(Margins2DExtended).GetConstructor(
            new Type[] { typeof(MeasurementUnitExtended), typeof(MeasurementUnitExtended), typeof(MeasurementUnitExtended), typeof(MeasurementUnitExtended) }),
            new object[] { margins.Left, margins.Top, margins.Right, margins.Bottom });
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
    /// <summary>
    /// Gets and sets <see cref="MeasurementUnitType"/> that is used by default as current measurement unit type for this converter.
    /// </summary>
    public MeasurementUnitType DefaultUnitTypeForAbsoluteValue
	{
		get { return defaultUnitTypeForAbsoluteValue; }
		set 
	  {
		defaultUnitTypeForAbsoluteValue = value;
		// Once set, this value replaces the unit from the context for every later parse by this
		// converter.
		useDefaultUnitTypeForAbsoluteValue = true;
	  }
	}
  }
}
