using System;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Provides a type converter to convert Curve objects to and from various 
    /// other representations.
    /// </summary>
    public class CurveConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">A formatter context. This object can be used to get additional information about the environment this converter is being called from. This may be null, so you should always check. Also, properties on the context object may also return null.</param>
        /// <param name="destinationType">A Type that represents the type you want to convert to.</param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor) ||
                base.CanConvertTo(context, destinationType));
        }

        /// <summary>
        /// Converts the given object to string.
        /// </summary>
        /// <param name="context">A formatter context.</param>
        /// <param name="culture">Culture to be used in conversion.</param>
        /// <param name="value">The Curve to convert.</param>
        /// <param name="destinationType">The Type to convert the value parameter to.</param>
        /// <returns>An Object that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only an exact Curve is handled here; a subclass or null falls through to the base
            // converter, so a derived curve is never described as three points.
            if (value != null && value.GetType().Equals(typeof(Curve)))
            {
                // A null culture falls back to the current culture, so the points and the list
                // separator always come from one culture.
                CultureInfo ci = culture;
                if (ci == null) ci = CultureInfo.CurrentCulture;

                Curve curve = (Curve)value;
                if (destinationType == typeof(string))
                {
                    // The list separator follows the culture (a comma in en-US, a semicolon in
                    // many European cultures), so the text matches the culture that formatted the
                    // numbers.
                    return (string.Format("Start: {0}{1} End: {2}{3} Control: {4}", 
                        curve.StartPoint.ToString(ci), ci.TextInfo.ListSeparator, 
                        curve.EndPoint.ToString(ci), ci.TextInfo.ListSeparator, 
                        curve.ControlPoint.ToString(ci)));
                }
                if (destinationType == typeof(InstanceDescriptor))
                {
                    // The designer serializer emits a call to the three-point constructor, so its
                    // argument order must stay StartPoint, EndPoint, ControlPoint.
                    return new InstanceDescriptor(typeof(Curve).GetConstructor(new Type[] { typeof(Point2D), typeof(Point2D), typeof(Point2D) }),
                        new object[] { curve.StartPoint, curve.EndPoint, curve.ControlPoint} );
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Creates an instance of the Type that this ITypeDescriptorContext converter is associated with, using the specified context, given a set of property values for the object.
        /// </summary>
        /// <param name="context">A formatter context. This object can be used to get additional information about the environment this converter is being called from. This may be null, so you should always check. Also, properties on the context object may also return null.</param>
        /// <param name="propertyValues">An IDictionary of new property values.</param>
        /// <returns>An Object representing the new Type, or null if the Type could not be created. The default implementation of this method will return null.</returns>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The grid passes every expanded sub-property under its property name; renaming any
            // Curve property breaks these lookups and the casts.
            return new Curve(
                (Point2D) propertyValues["StartPoint"],
                (Point2D) propertyValues["EndPoint"],
                (Point2D) propertyValues["ControlPoint"]);
		}
	
        /// <summary>
        /// Determines whether changing a value on this object should require a call to the CreateInstance method to create a new value.
        /// </summary>
        /// <param name="context">A formatter context. This object can be used to get additional information about the environment this converter is being called from. This may be null, so you should always check. Also, properties on the context object may also return null.</param>
        /// <returns>true if changing a property on this object requires a call to CreateInstance to create a new value; otherwise, false. The default implementation of this method will return false for all instances.</returns>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // Returning true makes the grid rebuild a new Curve through CreateInstance whenever
            // one point changes, instead of changing the existing instance.
            return true;
        }

        /// <summary>
        /// Gets a collection of properties for the type of array specified by the value parameter, using the specified context and attributes.
        /// </summary>
        /// <param name="context">A formatter context.</param>
        /// <param name="value">An Object that specifies the type of array for which to get properties.</param>
        /// <param name="filter">An array of type Attribute that is used as a filter.</param>
        /// <returns>A PropertyDescriptorCollection with the properties that are exposed for an array.</returns>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] filter)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(value, filter);
            if (props != null)
            {
                // Sorting by an explicit name list keeps the grid in start, end, control order
                // rather than alphabetical order.
                props = props.Sort(new string[] { "StartPoint", "EndPoint", "ControlPoint" });
            }

            // Without a context there is no parent property. A read-only parent property makes
            // every child read-only too.
            if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
            {
                return ReadOnlyPropertyDescriptor.ConvertToReadOnly(props);
            }
            else
            {
                return props;
            }
        }
    }
}
