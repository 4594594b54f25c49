using System;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// A new type converter for scales.
    /// </summary>
    public class ScaleConverter : TypeConverter
    {
        /// <summary>The default unit type used when converting values that have no unit fixed.</summary>
        private MeasurementUnitType defaultUnitType;
        /// <summary>Indicates that the <see cref="ScaleConverter.defaultUnitType" />is to be used.</summary>
        private bool useDefaultUnitType;

        /// <summary>Constructs a scale converter with the default unit type of measurement units.</summary>
        public ScaleConverter()
        {
            // The constructor reads the unit type from the DefaultValueAttribute on
            // MeasurementUnit.UnitType. If that attribute is absent, defaultUnitType keeps the
            // enum's zero value.
            DefaultValueAttribute attrib = (DefaultValueAttribute)TypeDescriptor.GetProperties(typeof(MeasurementUnit))["UnitType"].Attributes[typeof(DefaultValueAttribute)];
            if (attrib != null) defaultUnitType = (MeasurementUnitType)(attrib.Value);
            // Until DefaultUnitType is assigned, parsing takes the unit type from the descriptor
            // context and not from defaultUnitType.
            useDefaultUnitType = false;
        }

        /// <summary>Returns whether a conversion can be peformed from a source type.</summary>
        /// <param name="context">The format context.</param>
        /// <param name="sourceType">The source type.</param>
        /// <returns><b>True</b> if a conversion is possible, <b>false</b> otherwise.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom(context, sourceType);
	    }

        /// <summary>Returns whether this converter can convert the object to the specified type. </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context. </param>
        /// <param name="destinationType">A <see cref="Type" /> that represents the type you want to convert to. </param>
        /// <returns><b>True</b> if the conversion can be performed, <b>false</b> if the conversion cannot be performed.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string)) return true;
            if (destinationType == typeof(InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>Converts the given object to the type of this converter. </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context. </param>
        /// <param name="culture">The <see cref="CultureInfo" /> to use as the current culture. </param>
        /// <param name="value">The <see cref="object" /> to convert.</param>
        /// <returns>The converted <see cref="object" />.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string))
                return base.ConvertFrom(context, culture, value);
            // A null culture falls back to the current culture. The same culture is passed to both
            // MeasurementUnit.Parse calls, so decimal separators are read consistently.
            CultureInfo culturePrevailing = culture != null ? culture : CultureInfo.CurrentCulture; // null means the current culture

            // Parse "<unit 2>:<unit 1>" to a measurement unit instance.
            string text = ((string)value).Trim();
            string wordBreak = ":"; // the two units are separated by a ':'
            // Only the first character of the separator is used for splitting. Text with no ':' or
            // with more than one ':' fails the count check below.
            string[] units = text.Split(wordBreak[0]);
            if (units.Length != 2)
                throw new ArgumentException("Invalid string format: Expected two values separated with '" + wordBreak + "' symbol. Here is examples of valid string: " + (new Scale(new UnitMillimeter(1), new UnitInch(1))).ToString());
            // Units that carry no explicit unit type in the text take this type, either the fixed
            // default or the one resolved from the context.
            MeasurementUnitType unitType = useDefaultUnitType ? DefaultUnitType : MeasurementUnitConverter.GetMeasurementUnitTypeFromContext(context);
            // The text side before ':' becomes the first constructor argument. This matches the
            // InstanceDescriptor order (ScaledUnit, OriginalUnit), so text and code serialization
            // agree on which side is scaled.
            return new Scale(MeasurementUnit.Parse(units[0].Trim(), unitType, culturePrevailing), MeasurementUnit.Parse(units[1].Trim(), unitType, culturePrevailing));
        }

        /// <summary>Converts the given value object to the specified type. </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context. </param>
        /// <param name="culture">A <see cref="CultureInfo" />. If null is passed, the current culture is assumed. </param>
        /// <param name="value">The <see cref="object" /> to convert. </param>
        /// <param name="destinationType">The <see cref="Type" /> to convert the value parameter to. </param>
        /// <returns>An <see cref="object" /> that represents the converted value. </returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // This is an exact type match, so subclasses of Scale go to the base converter.
            if (value != null && value.GetType().Equals(typeof(Scale)))
            {
                CultureInfo prevailingCulture = culture != null ? culture : CultureInfo.CurrentCulture; // null is the current culture
                Scale scale = (Scale)value;
                if (destinationType == typeof(string))
                {
                    string separator = ":";
                    MeasurementUnit original = new MeasurementUnit(scale.OriginalUnit.Value, scale.OriginalUnit.UnitType);
                    MeasurementUnit scaled = new MeasurementUnit(scale.ScaledUnit.Value, scale.ScaledUnit.UnitType);
                    // Mixed unit types are printed with their units and without reduction, for
                    // example "1 mm : 1 in" in scaled:original order.
                    if (original.UnitType != scaled.UnitType)
                        return String.Format("{0} {1} {2}", scaled.ToString(prevailingCulture), separator, original.ToString(prevailingCulture));
                    // Same unit types: show a plain ratio with the smaller side normalized to 1.
                    if (scaled.Value > original.Value)
                        return String.Format("{0} {1} {2}", (scaled.Value / original.Value).ToString(prevailingCulture.NumberFormat), separator, (1d).ToString(prevailingCulture.NumberFormat));
                    // This branch covers scaled <= original. Example: scaled 2, original 10 prints
                    // "1 : 5", and equal values print "1 : 1". A zero scaled value divides by
                    // zero, and the double result is infinity or NaN.
                    return String.Format("{0} {1} {2}", (1d).ToString(prevailingCulture.NumberFormat), separator, (original.Value / scaled.Value).ToString(prevailingCulture.NumberFormat));
                }
                if (destinationType == typeof(InstanceDescriptor))
                    return new InstanceDescriptor(typeof(Scale).GetConstructor(new Type[] { typeof(IMeasurementUnit), typeof(IMeasurementUnit) }), new object[] { scale.ScaledUnit, scale.OriginalUnit });
            }
            return base.ConvertTo(context, culture, value, destinationType); // throws a not supported exception
        }

        /// <summary>Gets or sets the current default unit type for this converter.</summary>
        public MeasurementUnitType DefaultUnitType
        {
            get { return defaultUnitType; }
            // Setting the property, even to the current value, switches parsing permanently to
            // this fixed unit type.
            set { defaultUnitType = value; useDefaultUnitType = true; }
        }
    }
}
