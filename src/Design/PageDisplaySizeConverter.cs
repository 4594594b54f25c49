using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.Security.Permissions;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Converts page sizes given either as a well-known size name or as an explicit width and
    /// height, and offers the named sizes as a drop-down list.
    /// </summary>
    public class PageDisplaySizeConverter : TypeConverter
    {
        private MeasurementUnitType defaultUnitType;
        private bool useDefaultUnitType;

        public PageDisplaySizeConverter()
        {
            DefaultValueAttribute unitTypeAttribute = (DefaultValueAttribute)TypeDescriptor.GetProperties(typeof(MeasurementUnit))["UnitType"].Attributes[typeof(System.ComponentModel.DefaultValueAttribute)];
            if (unitTypeAttribute != null)
            {
                this.defaultUnitType = (MeasurementUnitType)unitTypeAttribute.Value;
            }
            this.useDefaultUnitType = false;
        }

        /// <summary>
        /// Assigning this stops sizes without a unit from taking their unit from the edited object.
        /// </summary>
        public MeasurementUnitType DefaultUnitType
        {
            get { return this.defaultUnitType; }
            set
            {
                this.defaultUnitType = value;
                this.useDefaultUnitType = true;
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
            return destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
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
                try
                {
                    // A name is tried before dimensions. Enum.Parse also accepts numeric strings,
                    // and IsDefined rejects numbers that are not defined members. The catch relies
                    // on both failures surfacing as ArgumentException.
                    PageDisplaySizeType sizeType = (PageDisplaySizeType)Enum.Parse(typeof(PageDisplaySizeType), valueString, true);
                    if (!Enum.IsDefined(typeof(PageDisplaySizeType), sizeType)) throw new ArgumentException("PageDisplaySizeConverter - Specified string does not match predefined page display size type");
                    return new PageDisplaySize(sizeType);
                }
                catch (ArgumentException)
                {
                    try
                    {
                        // Tried second: explicit dimensions, with a missing unit taken from
                        // DefaultUnitType or from the edited object.
                        MeasurementUnitType unitType = this.useDefaultUnitType ? this.DefaultUnitType : MeasurementUnitConverter.GetMeasurementUnitTypeFromContext(context);
                        return new PageDisplaySize(Size2D.Parse(valueString, unitType, theCultureInfo));
                    }
                    catch (ArgumentException argumentException)
                    {
                        // Last resort for the form written by ConvertTo, such as a name followed
                        // by its size: only the leading name is used and the dimensions after it
                        // are ignored.
                        string[] substrings = valueString.Split(new char[] { ' ' });
                        if (substrings.Length < 2) throw new ArgumentException("Invalid string format: Expected either a well-known name for page size type or two measurement unit values for page width and height. Here is an example of valid string: " + new PageDisplaySize(PageDisplaySizeType.Legal).ToString(), argumentException);
                        PageDisplaySizeType sizeType = (PageDisplaySizeType)Enum.Parse(typeof(PageDisplaySizeType), substrings[0].Trim(), true);
                        if (!Enum.IsDefined(typeof(PageDisplaySizeType), sizeType)) throw new ArgumentException("Invalid string format: Specified string does not include valid page display size type", argumentException);
                        return new PageDisplaySize(sizeType);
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
            if (value != null && value.GetType().Equals(typeof(PageDisplaySize)))
            {
                CultureInfo theCultureInfo = culture == null ? CultureInfo.CurrentCulture : culture;
                PageDisplaySize val = (PageDisplaySize)value;

                if (destinationType == typeof(string))
                {
                    // A named size is written with its name followed by its dimensions, which
                    // ConvertFrom reads back through the last-resort branch.
                    if (val.DisplaySizeType != PageDisplaySizeType.Undefined)
                    {
                        return string.Format("{0} {1}", val.DisplaySizeType.ToString(), val.Size.ToString(theCultureInfo));
                    }
                    else
                    {
                        return val.Size.ToString(theCultureInfo);
                    }
                }
                else if (destinationType == typeof(InstanceDescriptor))
                {
                    // A named size is serialized by name alone, so its dimensions come from the
                    // constructor that takes the name rather than from stored numbers.
                    if (val.DisplaySizeType != PageDisplaySizeType.Undefined)
                    {
                        ConstructorInfo constructor = typeof(PageDisplaySize).GetConstructor(new Type[] { typeof(PageDisplaySizeType) });
                        return new InstanceDescriptor(constructor, new object[] { val.DisplaySizeType });
                    }
                    else
                    {
                        ConstructorInfo constructor = typeof(PageDisplaySize).GetConstructor(new Type[] { typeof(Size2D) });
                        return new InstanceDescriptor(constructor, new object[] { val.Size });
                    }
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            Array values = Enum.GetValues(typeof(PageDisplaySizeType));
            // Undefined is left out, which is why the capacity is one less than the enum count.
            // The SortedList orders the drop-down alphabetically by name rather than by enum
            // value.
            SortedList sizeValues = new SortedList(values.Length - 1);
            for (int i = 0; i < values.Length; i++)
            {
                PageDisplaySizeType sizeType = (PageDisplaySizeType)values.GetValue(i);
                if (sizeType != PageDisplaySizeType.Undefined)
                    sizeValues.Add(sizeType.ToString(), new PageDisplaySize(sizeType));
            }

            return new StandardValuesCollection(sizeValues.GetValueList());
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
