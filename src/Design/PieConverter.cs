using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.ComponentModel.Design.Serialization;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Converts <see cref="Pie"/> from one representation to another.
	/// </summary>
    public class PieConverter: ExpandableObjectConverter
    {
        #region TypeConverter overrides

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type. 
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter. </param>
        /// <param name="destinationType">A Type that specifies the type you wish this object to be converted to.</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // String is listed explicitly because ConvertTo builds its own summary text for pies.
            return destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
        }


        /// <summary>
        /// Converts the given value object to the specified type, using the arguments provided. 
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter. </param>
        /// <param name="culture">The CultureInfo to use as the current Culture.</param>
        /// <param name="value">The Object to convert.</param>
        /// <param name="destinationType">The Type to convert the value parameter to.</param>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The exact type test leaves subclasses of Pie to the base converter.
            if (value != null && value.GetType().Equals(typeof(Pie)))
            {
                CultureInfo cInfo = culture;
                if (cInfo == null) cInfo = CultureInfo.CurrentCulture;

                Pie pie = (Pie)value;
                if (destinationType == typeof(string))
                {
                    // The culture's list separator divides the parts, e.g. ";" in cultures that
                    // use a comma as decimal mark, so numbers stay readable.
                    return String.Format("Bounds: {0}{1} Start: {2}{3} Sweep: {4}", pie.BoundingRectangle.ToString(cInfo),
                        cInfo.TextInfo.ListSeparator, pie.StartAngle.ToString(cInfo), cInfo.TextInfo.ListSeparator, pie.SweepAngle.ToString(cInfo));
                }
                else if (destinationType == typeof(InstanceDescriptor))
                {
                    // The angles are passed as floats to match the Rectangle2D, float, float
                    // constructor; a change to the angle types must be mirrored here.
                    return new InstanceDescriptor(typeof(Pie).GetConstructor(
                        new Type[]{typeof(Rectangle2D), typeof(float), typeof(float)}),
                        new object[]{pie.BoundingRectangle, pie.StartAngle, pie.SweepAngle});
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }


        /// <summary>
        /// Creates a System.Object that corresponds to the IxdaLio.DrariRix.Geometry2D.Pie 
        /// properties provided in the System.Collections.IDictionary parameter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter. </param>
        /// <param name="propertyValues">An IDictionary of new values for the properties of IxdaLio.DrariRix.Geometry2D.Pie.</param>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The angles are unboxed straight to float, so the dictionary must hold float values,
            // not doubles.
            return new Pie(new Rectangle2D((IMeasurementUnit)propertyValues["X"], 
                                           (IMeasurementUnit)propertyValues["Y"],
                                           (IMeasurementUnit)propertyValues["Width"],
                                           (IMeasurementUnit)propertyValues["Height"]),
                                           (float)propertyValues["StartAngle"],
                                           (float)propertyValues["SweepAngle"]);
        }


        /// <summary>
        /// Determines whether changing a value on this object should require 
        /// calling the TypeConverter.CreateInstance(IDictionary) method to create a new value. 
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter.</param>
        /// <returns></returns>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // True makes the grid rebuild the pie through CreateInstance after each sub-property
            // edit.
            return true;
        }


        /// <summary>
        /// Returns the properties of the pie sorted in display order.
        /// </summary>
        /// <param name="value">The pie whose properties are returned.</param>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter. </param>
        /// <param name="filter">An array of MemberAttribute objects that describe the properties for which to return values.</param>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
        {
            PropertyDescriptorCollection properties = base.GetProperties(context, value, filter);
            if(properties  != null)
            {
                // Bounds come before angles, matching the constructor argument order.
                properties  = properties.Sort(new string[]{"X", "Y", "Width", "Height", "StartAngle", "SweepAngle"});
            }
            // Without a context there is no parent property to be read-only.
            if(context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
            {
                return ReadOnlyPropertyDescriptor.ConvertToReadOnly(properties);
            }
			return properties;
        }

        #endregion
    }
}
