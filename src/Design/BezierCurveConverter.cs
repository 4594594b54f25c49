/*
 * Lets designers and property grids show a BezierCurve as an expandable entry with its four points
 * in a fixed order. It also renders the curve as a culture-aware one-line string and emits an
 * InstanceDescriptor so designer serialization can rebuild it through its four-point constructor.
 * CreateInstance builds a new curve from edited child values. The names used in GetProperties and
 * CreateInstance must match the curve's property names, and the point order in the
 * InstanceDescriptor must match the constructor's parameter order.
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
    public class BezierCurveConverter : ExpandableObjectConverter
    {
        #region Casting functions

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Advertising InstanceDescriptor is what lets designer code serialization ask
            // ConvertTo for a constructor call instead of persisting properties one by one.
            return destinationType == typeof(string) ||
                   destinationType == typeof(InstanceDescriptor) ||
                   base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context,
                                         CultureInfo culture,
                                         Object value,
                                         Type destinationType)
        {
            // The exact type match means a subclass of BezierCurve is not handled here and falls
            // through to the base conversion.
            if (value != null && value.GetType().Equals(typeof(BezierCurve)))
            {
                CultureInfo ci = culture;
                // A null culture falls back to the current culture, so the list separator and
                // number format are always defined.
                if (ci == null)
                {
                    ci = CultureInfo.CurrentCulture;
                }

                BezierCurve bc = (BezierCurve)value;
                if (destinationType == typeof(string))
                {
                    // With a comma list separator the result reads "Start: A, End: B, Control1: C,
                    // Control2: D", where each letter is that point's own text formatted with the
                    // same culture.
                    return string.Format(ci.NumberFormat,
                                         "Start: {0}{1} End: {2}{3} Control1: {4}{5} Control2: {6}",
                                         bc.StartPoint.ToString(ci),
                                         ci.TextInfo.ListSeparator,
                                         bc.EndPoint.ToString(ci),
                                         ci.TextInfo.ListSeparator,
                                         bc.ControlPoint1.ToString(ci),
                                         ci.TextInfo.ListSeparator,
                                         bc.ControlPoint2.ToString(ci));

                }

                if (destinationType == typeof(InstanceDescriptor))
                {
                    // The Type array picks the constructor taking four Point2D values, and the
                    // argument array must follow the same order: start, end, control 1, control 2.
                    return new InstanceDescriptor(typeof(BezierCurve).GetConstructor(new Type[] { typeof(Point2D),
                                                                                                 typeof(Point2D),
                                                                                                 typeof(Point2D),
                                                                                                 typeof(Point2D)
                                                                                                }),
                                                  new Object[] {
                                                                bc.StartPoint,
                                                                bc.EndPoint,
                                                                bc.ControlPoint1,
                                                                bc.ControlPoint2
                                                               }
                                                 );
                }
            }
            // Reached for other destination types, or when the value is null or not exactly a
            // BezierCurve.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // The dictionary is keyed by property name, so renaming a curve property without
            // updating these keys breaks rebuilding.
            return new BezierCurve((Point2D)propertyValues["StartPoint"],
                                   (Point2D)propertyValues["EndPoint"],
                                   (Point2D)propertyValues["ControlPoint1"],
                                   (Point2D)propertyValues["ControlPoint2"]
                                  );
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // Returning true makes the property grid rebuild the whole curve through
            // CreateInstance after any one point is edited.
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Object value, Attribute[] filter)
        {
            PropertyDescriptorCollection propertydescriptorcollection = TypeDescriptor.GetProperties(value, filter);

            if (propertydescriptorcollection != null)
            {
                string[] order = { "StartPoint", "EndPoint", "ControlPoint1", "ControlPoint2" };
                // Sort puts the listed names first in this order; any other properties follow
                // alphabetically.
                propertydescriptorcollection = propertydescriptorcollection.Sort(order);
            }

            // When the parent entry is itself shown through a ReadOnlyPropertyDescriptor, the
            // child collection is converted as well, so the points match their parent.
            if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
            {
                return ReadOnlyPropertyDescriptor.ConvertToReadOnly(propertydescriptorcollection);
            }

            return propertydescriptorcollection;
        }
        #endregion
    }
}
