/*
 * Lists the position types offered for a pin point. Custom and PinPoint are left out, so neither
 * can be picked from the list.
 */
using System;
using System.ComponentModel;
using System.Collections;

namespace IxdaLio.DrariRix.Design
{
    public class ElementPinPointPositionTypeConverter : EnumConverter
    {
        public ElementPinPointPositionTypeConverter(Type type)
            : base(type)
        {
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            ArrayList values = new ArrayList();

            // The enum is fixed here. Enum.GetValues returns its values sorted by underlying
            // value, and the list keeps that order.
            Array choices = Enum.GetValues(typeof(ElementPointPositionType));

            for (int i = 0; i < choices.Length; i++)
            {
                // Each value is kept unless it is Custom or PinPoint.
                if ((ElementPointPositionType)choices.GetValue(i) != ElementPointPositionType.Custom &&
                    (ElementPointPositionType)choices.GetValue(i) != ElementPointPositionType.PinPoint)
                    values.Add((ElementPointPositionType)choices.GetValue(i));
            }
            return new TypeConverter.StandardValuesCollection(values);
        }
    }
}
