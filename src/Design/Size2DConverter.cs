using System;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// A class for converting a 2D size to somewhere else, and also from somewhere else
	/// to a 2D size.
	/// </summary>
    public class Size2DConverter : TypeConverter
    {
        /// <summary>The default unit type used when converting values that have no unit fixed.</summary>
        private MeasurementUnitType defaultUnitType;
        /// <summary>Indicates that the <see cref="Size2DConverter.defaultUnitType" />is to be used.</summary>
        private bool useDefaultUnitType;

        /// <summary>Constructs a size 2D converter with the default unit type of measurement units.</summary>
        public Size2DConverter()
        {
            // The default unit comes from the DefaultValueAttribute on MeasurementUnit.UnitType.
            // If the attribute is missing, the enum's zero value is used.
            DefaultValueAttribute attrib = (DefaultValueAttribute)TypeDescriptor.GetProperties(typeof(MeasurementUnit))["UnitType"].Attributes[typeof(DefaultValueAttribute)];
            if (attrib != null) defaultUnitType = (MeasurementUnitType)(attrib.Value);
            // While this is false, parsing uses the unit type resolved from the context.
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
            // The culture chosen here decides both the list separator and the number format used
            // for parsing.
            CultureInfo culturePrevailing = culture != null ? culture : CultureInfo.CurrentCulture; // null means the current culture

            // Parse "<unit x>,<unit y>" to a measurement unit instance.
            string text = ((string)value).Trim();
            // The separator depends on the culture, for example "," in en-US and ";" in many
            // European cultures. Only its first character is used, so a multi-character separator
            // splits on its leading character.
            string wordBreak = culturePrevailing.TextInfo.ListSeparator; // user cultural list separator is required
            // A separator that also appears inside a number, such as a decimal comma, produces
            // more than two parts and is rejected.
            string[] units = text.Split(wordBreak[0]);
            // Empty text gives one part and also fails this check.
            if (units.Length != 2)
            {
                Size2D sizeExample = new Size2D(2, 3, MeasurementUnitType.Inch);
                throw new ArgumentException("Invalid string format: Expected two measurement unit values separated with '" + wordBreak + "' symbol. Here is an example of valid string: " + sizeExample.ToString());
            }
            // Values without explicit units take this type, either the fixed default or the type
            // from the context.
            MeasurementUnitType unitType = useDefaultUnitType ? DefaultUnitType : MeasurementUnitConverter.GetMeasurementUnitTypeFromContext(context);
            // The first part is the width and the second is the height, the same order as the
            // InstanceDescriptor arguments.
            return new Size2D(MeasurementUnit.Parse(units[0].Trim(), unitType, culturePrevailing), MeasurementUnit.Parse(units[1].Trim(), unitType, culturePrevailing));
        }

        /// <summary>Converts the given value object to the specified type. </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context. </param>
        /// <param name="culture">A <see cref="CultureInfo" />. If null is passed, the current culture is assumed. </param>
        /// <param name="value">The <see cref="object" /> to convert. </param>
        /// <param name="destinationType">The <see cref="Type" /> to convert the value parameter to. </param>
        /// <returns>An <see cref="object" /> that represents the converted value. </returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only the exact Size2D type is handled. Anything else, including null, goes to the
            // base converter.
            if (value != null && value.GetType().Equals(typeof(Size2D)))
            {
                CultureInfo prevailingCulture = culture != null ? culture : CultureInfo.CurrentCulture; // null is the current culture
                Size2D size = (Size2D)value;
                if (destinationType == typeof(string))
                {
                    MeasurementUnit width = new MeasurementUnit(size.Width.Value, size.Width.UnitType);
                    MeasurementUnit height = new MeasurementUnit(size.Height.Value, size.Height.UnitType);
                    // The output uses the same culture list separator that ConvertFrom splits on,
                    // so the text round-trips. For example, en-US gives "2 in, 3 in".
                    return String.Format("{0}{1} {2}", width.ToString(prevailingCulture), prevailingCulture.TextInfo.ListSeparator, height.ToString(prevailingCulture));
                }
                if (destinationType == typeof(InstanceDescriptor))
                    return new InstanceDescriptor(typeof(Size2D).GetConstructor(new Type[] { typeof(IMeasurementUnit), typeof(IMeasurementUnit) }), new object[] { size.Width, size.Height });
            }
            return base.ConvertTo(context, culture, value, destinationType); // throws a not supported exception
        }

        /// <summary>Gets or sets the current default unit type for this converter.</summary>
        public MeasurementUnitType DefaultUnitType
        {
            get { return defaultUnitType; }
            set { defaultUnitType = value; useDefaultUnitType = true; }
        }
    }
}
