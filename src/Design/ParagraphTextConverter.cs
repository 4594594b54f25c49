using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Drawing;
using System.ComponentModel.Design.Serialization;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Converts <see cref="ParagraphText"/> from one representation to another.
	/// </summary>
    public class ParagraphTextConverter: ExpandableObjectConverter
    {
        #region TypeConverter overrides

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type. 
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter.</param>
        /// <param name="destinationType">A Type that specifies the type you wish this object to be converted to.</param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
        }

		
        /// <summary>
        /// Converts the given value object to the specified type, using the arguments provided. 
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter.</param>
        /// <param name="culture">The CultureInfo to use as the current Culture.</param>
        /// <param name="value">The Object to convert.</param>
        /// <param name="destinationType">The Type to convert the value parameter to.</param>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // An exact type match is required, so subclasses of ParagraphText fall through to the
            // base converter.
            if (value != null && value.GetType().Equals(typeof(ParagraphText)))
            {
                CultureInfo cInfo = culture;
                if (cInfo == null) cInfo = CultureInfo.CurrentCulture;

                ParagraphText paragraph = (ParagraphText)value;
				if(destinationType == typeof(string))
				{
					// The culture only affects the bounds; the text is inserted as is, so quotes
					// in it are not escaped.
					return String.Format("Text: '{0}' Bounds: {1}", paragraph.Text, paragraph.BoundingRectangle.ToString(cInfo));
				}
                else if (destinationType == typeof(InstanceDescriptor))
                {
                    // The constructor signature here must exist on ParagraphText, otherwise
                    // GetConstructor returns null and code generation fails.
                    return new InstanceDescriptor(typeof(ParagraphText).GetConstructor(
                        new Type[]{typeof(string), typeof(Font), typeof(Scale), typeof(StringFormat), typeof(Rectangle2D)}),
						new object[]{paragraph.Text, paragraph.Font, paragraph.FontScale, paragraph.Format, paragraph.BoundingRectangle});
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
		
        /// <summary>
        /// Creates a System.Object that corresponds to the IxdaLio.DrariRix.Geometry2D.ParagraphText 
		/// properties provided in the System.Collections.IDictionary parameter.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter.</param>
        /// <param name="propertyValues">An IDictionary of new values for the properties 
		/// of IxdaLio.DrariRix.Geometry2D.ParagraphText .</param>
        /// <returns>Instance of IxdaLio.DrariRix.Geometry2D.ParagraphText</returns>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
			// Like the serialized form, this path passes FontScale, so an edit in the grid keeps
			// the scale.
			return new ParagraphText( (string)propertyValues["Text"],
				                      (Font)propertyValues["Font"],
                                      (Scale)propertyValues["FontScale"],
                                      (StringFormat)propertyValues["Format"],
                     new Rectangle2D( (IMeasurementUnit)propertyValues["X"],
                                      (IMeasurementUnit)propertyValues["Y"],
                                      (IMeasurementUnit)propertyValues["Width"],
                                      (IMeasurementUnit)propertyValues["Height"]));
        }


        /// <summary>
        /// Determines whether changing a value on this object 
        /// should require calling the TypeConverter.CreateInstance(IDictionary) 
        /// method to create a new value. 
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter.</param>
        /// <returns>This method overrides ExpandableObjectConverter.</returns>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // True makes every sub-property edit rebuild the paragraph through CreateInstance.
            return true;
        }


        /// <summary>
        /// Returns whether this object supports properties. 
        /// </summary>
        /// <param name="value">value will always be the same type that is returned by ConvertTo. </param>
        /// <param name="context">An ITypeDescriptorContext that specifies the context for this type converter.</param>
        /// <param name="filter">An array of MemberAttribute objects that describe the properties for which to return values.</param>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
        {
            PropertyDescriptorCollection properties = base.GetProperties(context, value, filter);
            if(properties  != null)
            {
                // Properties not in this list follow after the listed ones.
                properties  = properties.Sort(new string[]{"Text", "Font", "FontScale", "Format", "X", "Y", "Width", "Height"});
            }
            // Without a context there is no parent; a parent read-only descriptor makes all
            // children read-only too.
            if(context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
            {
                return ReadOnlyPropertyDescriptor.ConvertToReadOnly(properties);
            }
			return properties;
        }

        #endregion
    }
}
