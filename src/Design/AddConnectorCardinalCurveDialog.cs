using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Dialog that seeds a cardinal curve connector with three points inside the suggested rectangle.
    /// The points are offered as by <see cref="AddElementCardinalCurveDialog"/>; only the element built differs.
    /// </summary>
    internal class AddConnectorCardinalCurveDialog : AddElementCardinalCurveDialog
    {
        public AddConnectorCardinalCurveDialog (ContainerElementCollection collection)
            : base (collection)
        {
        }

        protected internal override Element SetPrimaryProperties (AddPrimitiveElementDialog.ElementPrimaryProperties primaryProperties)
        {
            return new ConnectorCardinalCurve ((CardinalCurve) primaryProperties ["CardinalCurve", typeof (CardinalCurve)]);
        }
    }
}
