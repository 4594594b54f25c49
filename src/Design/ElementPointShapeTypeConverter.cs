/*
 * Offers every ElementPointShapeType value except Custom as a standard choice. The constructor's
 * type argument goes to EnumConverter for the usual conversions.
 */
using System;
using System.ComponentModel;
using System.Collections;

namespace IxdaLio.DrariRix.Design
{
    public class ElementPointShapeTypeConverter : EnumConverter
    {
        public ElementPointShapeTypeConverter(Type type)
            : base(type)
        {
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList values = new ArrayList();

            // Values arrive sorted by underlying value, and only Custom is dropped.
            Array choices = Enum.GetValues(typeof(ElementPointShapeType));

            for (int i = 0; i < choices.Length; i++)
            {
                if ((ElementPointShapeType)choices.GetValue(i) != ElementPointShapeType.Custom)
                    values.Add((ElementPointShapeType)choices.GetValue(i));
            }
            return new TypeConverter.StandardValuesCollection(values);
        }
    }
}
