using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Converts text into a MeasurementUnitExtended that holds either an absolute length or a
    /// percentage.
    /// </summary>
    public class MeasurementUnitExtendedConverter : TypeConverter
    {
        private MeasurementUnitType defaultUnitTypeForAbsoluteValue;
        private bool useDefaultUnitTypeForAbsoluteValue;

        public MeasurementUnitExtendedConverter()
        {
            DefaultValueAttribute unitTypeAttribute = (DefaultValueAttribute)TypeDescriptor.GetProperties(typeof(MeasurementUnit))["UnitType"].Attributes[typeof(System.ComponentModel.DefaultValueAttribute)];
            if (unitTypeAttribute != null)
            {
                this.defaultUnitTypeForAbsoluteValue = (MeasurementUnitType)unitTypeAttribute.Value;
            }
            this.useDefaultUnitTypeForAbsoluteValue = false;
        }

        public MeasurementUnitType DefaultUnitTypeForAbsoluteValue
        {
            get { return this.defaultUnitTypeForAbsoluteValue; }
            // Assigning this stops lengths without a unit from taking their unit from the edited
            // object.
            set
            {
                this.defaultUnitTypeForAbsoluteValue = value;
                this.useDefaultUnitTypeForAbsoluteValue = true;
            }
        }

        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="sourceType">A Type that represents the type you want to convert from.</param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A Type that represents the type you want to convert to.</param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">A CultureInfo. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The Object to convert.</param>
        /// <exception cref="System.ArgumentException">
        ///   The conversion cannot be performed.
        /// </exception>
        /// <returns>An Object that represents the converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                CultureInfo theCultureInfo = culture == null ? CultureInfo.CurrentCulture : culture;
                string valueString = ((string)value).Trim();
                MeasurementUnitType unitType = MeasurementUnitType.Millimeter;
                if (this.useDefaultUnitTypeForAbsoluteValue) unitType = this.DefaultUnitTypeForAbsoluteValue;
                else unitType = MeasurementUnitConverter.GetMeasurementUnitTypeFromContext(context);

                // The length is tried first, so text accepted by both parsers becomes a length.
                // Any failure of the length parse falls through to the percentage parse, and if
                // both fail the error from the percentage parse is the inner exception.
                try
                {
                    return new MeasurementUnitExtended(MeasurementUnit.Parse(valueString, unitType, theCultureInfo));
                }
                catch
                {
                    try
                    {
                        return new MeasurementUnitExtended(UnitPercentage.Parse(valueString, theCultureInfo));
                    }
                    catch (Exception ex)
                    {
                        throw new ArgumentException("Invalid string format: Expected either a measurement unit or percentage value.", ex);
                    }
                }
            }
            else
            {
                return base.ConvertFrom(context, culture, value);
            }
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">A CultureInfo. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The Object to convert.</param>
        /// <param name="destinationType">The Type to convert the value parameter to.</param>
        /// <exception cref="System.ArgumentException">
        ///   Thrown if the conversion cannot be performed.
        /// </exception>
        /// <returns>An Object that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Matches the exact type only, so a subclass of MeasurementUnitExtended is passed to
            // the base converter.
            if (value != null && value.GetType().Equals(typeof(MeasurementUnitExtended)))
            {
                CultureInfo theCultureInfo = culture == null ? CultureInfo.CurrentCulture : culture;
                MeasurementUnitExtended val = (MeasurementUnitExtended)value;
                if (destinationType == typeof(string))
                {
                    // Formats with the converter of the wrapped value's own runtime type, so
                    // lengths and percentages each keep their own text form.
                    return TypeDescriptor.GetConverter(val.Value.GetType()).ConvertToString(context, theCultureInfo, val.Value); ;
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
