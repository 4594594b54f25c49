/*
 * Offers every ElementPointShapeSize value except Custom as a standard choice. The constructor's
 * type argument goes to EnumConverter for the usual conversions.
 */
using System;
using System.ComponentModel;
using System.Collections;

namespace IxdaLio.DrariRix.Design
{
    public class ElementPointShapeSizeConverter : EnumConverter
    {
        public ElementPointShapeSizeConverter(Type type)
            : base(type)
        {
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList values = new ArrayList();

            // Values arrive sorted by underlying value, and only Custom is dropped.
            Array choices = Enum.GetValues(typeof(ElementPointShapeSize));

            for (int i = 0; i < choices.Length; i++)
            {
                if ((ElementPointShapeSize)choices.GetValue(i) != ElementPointShapeSize.Custom)
                    values.Add((ElementPointShapeSize)choices.GetValue(i));
            }
            return new TypeConverter.StandardValuesCollection(values);
        }
    }
}
