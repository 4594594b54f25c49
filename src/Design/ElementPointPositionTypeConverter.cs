/*
 * Offers every ElementPointPositionType value except Custom as a standard choice. The enum type
 * passed to the constructor goes to EnumConverter for the usual conversions.
 */
using System;
using System.ComponentModel;
using System.Collections;

namespace IxdaLio.DrariRix.Design
{
    public class ElementPointPositionTypeConverter : EnumConverter
    {
        public ElementPointPositionTypeConverter(Type type)
            : base(type)
        {
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList values = new ArrayList();

            // Values arrive sorted by underlying value, and the filter keeps that order.
            Array choices = Enum.GetValues(typeof(ElementPointPositionType));

            for (int i = 0; i < choices.Length; i++)
            {
                if ((ElementPointPositionType) choices.GetValue(i) != ElementPointPositionType.Custom)
                    values.Add((ElementPointPositionType) choices.GetValue(i));
            }
            return new TypeConverter.StandardValuesCollection(values);
        }
    }
}
