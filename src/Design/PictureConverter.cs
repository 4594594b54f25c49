using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.Drawing;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Converts <see cref="Picture"/> from one representation to another.
	/// </summary>
    public class PictureConverter: ExpandableObjectConverter
    {
        #region TypeConverter overrides

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type. 
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter.</param>
        /// <param name="destinationType">A Type that specifies the type you wish this object to be converted to. </param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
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
            // Only an exact Picture type is handled; derived types fall to the base converter.
            if (value != null && value.GetType().Equals(typeof(Picture)))
            {
                CultureInfo cInfo = culture;
                if (cInfo == null) cInfo = CultureInfo.CurrentCulture;
                
                Picture pie = (Picture)value;
                // No string form is produced here, so string conversion uses the base type name.
                if (destinationType == typeof(InstanceDescriptor))
                {
                    // GetConstructor returns null if Picture has no constructor taking exactly
                    // these two types, and serialization then fails.
                    return new InstanceDescriptor(typeof(Picture).GetConstructor(
                        new Type[]{typeof(ImageDescriptor), typeof(Rectangle2D)}),
                        new object[]{pie.Image, pie.BoundingRectangle});
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }


        /// <summary>
        /// Creates a System.Object that corresponds to the IxdaLio.DrariRix.Geometry2D.Picture 
        /// properties provided in the System.Collections.IDictionary parameter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter. </param>
        /// <param name="propertyValues">An IDictionary of new values for the properties of IxdaLio.DrariRix.Geometry2D.Picture</param>
        /// <returns></returns>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The third constructor argument is always 1 here, so any other value held by the
            // edited picture is not carried over.
            return new Picture((ImageDescriptor)propertyValues["Image"],
                 new Rectangle2D((IMeasurementUnit)propertyValues["X"],
                                 (IMeasurementUnit)propertyValues["Y"],
                                 (IMeasurementUnit)propertyValues["Width"],
                                 (IMeasurementUnit)propertyValues["Height"]), 1);
        }


        /// <summary>
        /// Determines whether changing a value on this object should require 
        /// calling the TypeConverter.CreateInstance(IDictionary) method to 
        /// create a new value. 
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter. </param>
        /// <returns></returns>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // True makes the grid rebuild the picture through CreateInstance after each
            // sub-property edit.
            return true;
        }


        /// <summary>
        /// Returns the properties of the picture sorted in display order.
        /// </summary>
        /// <param name="value">The picture whose properties are returned.</param>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter. </param>
        /// <param name="filter">An array of MemberAttribute objects that describe the properties for which to return values. </param>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
        {
            PropertyDescriptorCollection properties = base.GetProperties(context, value, filter);
            if(properties  != null)
            {
                // Image comes first, then the bounds in the same order CreateInstance reads them.
                properties  = properties.Sort(new string[]{"Image", "X", "Y", "Width", "Height"});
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
