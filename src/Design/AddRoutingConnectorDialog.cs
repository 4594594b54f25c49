/*
 * Supplies the add-element dialog for a RoutingConnector. It seeds a start and an end point at
 * opposite corners of the default rectangle, then builds the connector from the two edited points.
 */
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
	internal class AddRoutingConnectorDialog: AddPrimitiveElementDialog
	{	
		public AddRoutingConnectorDialog( ContainerElementCollection collection ): base( collection )
		{
		}

		#region Protected Members

		protected internal override ElementPrimaryProperties GetPrimaryProperties()
		{
			// The array orders the grid rows. Its names must match the keys used below and in
			// SetPrimaryProperties.
			ElementPrimaryProperties primaryProperties = new ElementPrimaryProperties( new string[]{ "StartPoint", "EndPoint" } );

			Rectangle2D rectangle2D = GenerateBoundingRectangle();
			// Start at the top-left corner and end at the bottom-right, so the default connector
			// runs along the rectangle's diagonal.
			primaryProperties[ "StartPoint", typeof( Point2D ) ] = new Point2D( ( IMeasurementUnit )rectangle2D.Left, ( IMeasurementUnit )rectangle2D.Top );
			primaryProperties[ "EndPoint", typeof( Point2D ) ] = new Point2D( ( IMeasurementUnit )rectangle2D.Right, ( IMeasurementUnit )rectangle2D.Bottom );

			return primaryProperties;
		}

		protected internal override Element SetPrimaryProperties( ElementPrimaryProperties primaryProperties )
		{
			// The casts throw if a bag entry is not a Point2D. buttonOk_Click catches that and
			// reports it.
			return new RoutingConnector( ( Point2D )primaryProperties[ "StartPoint", typeof( Point2D ) ], ( Point2D )primaryProperties[ "EndPoint", typeof( Point2D ) ] ); 
		}

		#endregion
	}
}
