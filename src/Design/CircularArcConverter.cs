/*
 * Lets designers and property grids show a CircularArc as an expandable entry with its start, end
 * and control points in that order. It formats the arc as a one-line string and describes it as a
 * three-point constructor call for designer serialization. It also builds a new arc from edited
 * child values. The key names and the constructor argument order here have to stay in step with
 * the arc's property names and its constructor signature.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Globalization;
using System.Reflection;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
    public class CircularArcConverter : ExpandableObjectConverter
    {
        #region Casting functions

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Listing InstanceDescriptor lets designer serialization request a constructor call
            // for the arc through ConvertTo.
            return destinationType == typeof(string) ||
                   destinationType == typeof(InstanceDescriptor) ||
                   base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context,
                                         CultureInfo culture,
                                         Object value,
                                         Type destinationType)
        {
            // Only the exact CircularArc type is handled; null, other types and subclasses go to
            // the base converter.
            if (value != null && value.GetType().Equals(typeof(CircularArc)))
            {
                CultureInfo ci = culture;
                // A missing culture falls back to the current culture so the separator and point
                // text are always formatted consistently.
                if (ci == null)
                {
                    ci = CultureInfo.CurrentCulture;
                }

                CircularArc ca = (CircularArc)value;
                if (destinationType == typeof(string))
                {
                    // With a semicolon list separator the result reads "Start: A; End: B; Control:
                    // C", where each letter is that point's text formatted with the chosen
                    // culture.
                    return string.Format("Start: {0}{1} End: {2}{3} Control: {4}",
                                         ca.StartPoint.ToString(ci),
                                         ci.TextInfo.ListSeparator,
                                         ca.EndPoint.ToString(ci),
                                         ci.TextInfo.ListSeparator,
                                         ca.ControlPoint.ToString(ci));
                }

                if (destinationType == typeof(InstanceDescriptor))
                {
                    // The lookup matches the constructor taking three Point2D values; the
                    // arguments must follow the same start, end, control order.
                    return new InstanceDescriptor(typeof(CircularArc).GetConstructor(new Type[] { typeof(Point2D),
                                                                                                 typeof(Point2D),
                                                                                                 typeof(Point2D)
                                                                                                }),
                                                  new Object[] {
                                                                ca.StartPoint,
                                                                ca.EndPoint,
                                                                ca.ControlPoint}
                                                 );
                }
            }
            // Covers every case the arc-specific branches above do not return from.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Keys come from the grid by property name; renaming StartPoint, EndPoint or
            // ControlPoint on the arc requires changing them here.
            return new CircularArc((Point2D)propertyValues["StartPoint"],
                                   (Point2D)propertyValues["EndPoint"],
                                   (Point2D)propertyValues["ControlPoint"]
                                  );
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // True tells the property grid to call CreateInstance with all current child values
            // whenever one point changes.
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] filter)
        {
            PropertyDescriptorCollection propertydescriptorcollection = TypeDescriptor.GetProperties(value, filter);

            if (propertydescriptorcollection != null)
            {
                string[] order = { "StartPoint", "EndPoint", "ControlPoint" };
                // Named properties lead in this order and any others follow alphabetically.
                propertydescriptorcollection = propertydescriptorcollection.Sort(order);
            }

            // A read-only parent entry passes its read-only state down to the child point entries.
            if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
            {
                return ReadOnlyPropertyDescriptor.ConvertToReadOnly(propertydescriptorcollection);
            }

            return propertydescriptorcollection;
        }
        #endregion
    }
}
