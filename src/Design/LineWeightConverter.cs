using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
  /// <summary>
  /// TypeConverter for the <see cref="LineWeight" /> class.
  /// </summary>
  public class LineWeightConverter : TypeConverter
  {
    private MeasurementUnitType defaultUnitType;
    private bool useDefaultUnitType;

    /// <summary>
    /// Constructor.
    /// </summary>
    public LineWeightConverter()
    {
      // The fallback unit comes from the DefaultValue on MeasurementUnit.UnitType; the indexer
      // gives null if that property does not exist.
      DefaultValueAttribute att =
        (DefaultValueAttribute)TypeDescriptor.GetProperties(typeof(MeasurementUnit))["UnitType"].Attributes[typeof(DefaultValueAttribute)];

      if (att != null)
        defaultUnitType = (MeasurementUnitType)att.Value;

      // Until DefaultUnitType is set, the unit is taken from the property context on each parse.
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
        try
        {
          // try to parse string as one the predefined line weight types
          // plain numbers are measurements, not underlying values of the predefined types
          if (str.Length > 0 && (char.IsDigit(str[0]) || str[0] == '-' || str[0] == '+'))
            throw new ArgumentException("Invalid string format: Specified string does not match predefined line weight type.");
          LineWeightType weightType = (LineWeightType)Enum.Parse(typeof(LineWeightType), str, true);
          if (!Enum.IsDefined(typeof(LineWeightType), weightType))
            throw new ArgumentException("Invalid string format: Specified string does not match predefined line weight type.");

          // "Custom" names no weight by itself; it is rejected here so the text is parsed as a
          // measurement instead.
          if (weightType == LineWeightType.Custom)
            throw new ArgumentException("Invalid string format: Cannot use 'Custom' keyword.");

          return new LineWeight(weightType);
        }
        catch (ArgumentException)
        {
          // Any text that is not a named weight, numbers included, ends up here; errors from
          // MeasurementUnit.Parse are not caught and reach the caller.
          MeasurementUnitType unitType = useDefaultUnitType ? DefaultUnitType : MeasurementUnitConverter.GetMeasurementUnitTypeFromContext(context);
          // cannot parse as predefined weight type, try to parse as custom weight
          return new LineWeight(MeasurementUnit.Parse(str, unitType, culture));
        }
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
      if (value != null && value.GetType().Equals(typeof(LineWeight)))
      {
        if (culture == null)
          culture = CultureInfo.CurrentCulture;
        
        LineWeight lineWeight = (LineWeight)value;

        // Custom weights are written as measurements and named weights as their names, so each
        // form parses back through the matching branch of ConvertFrom.
        if (lineWeight.Type == LineWeightType.Custom)
        {
          if (destinationType == typeof(string))
          {
            // Copied into a MeasurementUnit so the text is formatted with
            // MeasurementUnit.ToString(culture), the format that Parse reads.
            MeasurementUnit measurement = new MeasurementUnit(lineWeight.Weight.Value, lineWeight.Weight.UnitType);
            return measurement.ToString(culture);
          }
          else if (destinationType == typeof(InstanceDescriptor))
          {
            return new InstanceDescriptor(typeof(LineWeight).GetConstructor(
              new Type[] { typeof(IMeasurementUnit) }),
              new object[] { lineWeight.Weight });
          }
        }
        else
        {
          if (destinationType == typeof(string))
          {
            return lineWeight.Type.ToString();
          }
          else if (destinationType == typeof(InstanceDescriptor))
          {
            return new InstanceDescriptor(typeof(LineWeight).GetConstructor(
              new Type[] { typeof(LineWeightType) }),
              new object[] { lineWeight.Type });
          }
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }

    /// <summary>
    /// Returns whether this object supports a standard set of values that can be picked from a list.
    /// </summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext" /> that specifies the context of the operation.</param>
    /// <returns>Always <b>true</b> because the property can be displayed as a drop down list that contains standard values.</returns>
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      return true;
    }

    /// <summary>
    /// Returns a collection of standard values for the data type this validator is designed for.
    /// </summary>
    /// <param name="context">An <see cref="ITypeDescriptorContext" /> that specifies the context of the operation.</param>
    /// <returns>a <see cref="StandardValuesCollection" /> that holds a standard set of valid values.</returns>
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      ArrayList list = new ArrayList();
      Array values = Enum.GetValues(typeof(LineWeightType));
      for (int i = 0; i < values.Length; i++)
      {
        // Custom is left out because it cannot be parsed by name and carries no weight of its own.
        if ((LineWeightType)values.GetValue(i) != LineWeightType.Custom)
          list.Add(new LineWeight((LineWeightType)values.GetValue(i)));
      }
      return new StandardValuesCollection(list);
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
        // Setting the property, even to its current value, makes it override the unit taken from
        // the context.
        useDefaultUnitType = true;
      }
    }
  }
}
