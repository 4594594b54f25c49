using System;
using System.ComponentModel;
using System.Drawing;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Routing engine that produces the shortest routing paths.
    /// </summary>
    public class ShortestPathRoutingEngine : RoutingEngineBase, IRoutingEngine
    {
        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        public ShortestPathRoutingEngine()
        {
        }

        /// <summary>
        /// Constructs a new instance and sets the <paramref name="container"/> property.
        /// </summary>
        /// <param name="container">The container this routing engine belongs to.</param>
        public ShortestPathRoutingEngine(IElementContainer container)
            : base(container)
        {
        }

        #region Serialization Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="archive">The <see cref="IxdaLio.Serialization.StructuredDeserializationArchive"/> context 
        /// that contains the serialized data required to initialize
        /// the new instance.</param>
        [Description( "Constructor." )]
        protected ShortestPathRoutingEngine( StructuredDeserializationArchive archive )
            : base( archive )
        {
            // we dont have any variables
        }
        #endregion

        /// <summary>
        /// Makes a shallow copy of the given object.
        /// </summary>
        /// <param name="shallowCopy">The shallow copied object.</param>
        protected override void CloneInternals(IRoutingEngine shallowCopy)
        {
            base.CloneInternals(shallowCopy);
        }

        /// <summary>
        /// Calculates the movement cost value: the length of the path. Turns only break ties
        /// between paths of the same length.
        /// </summary>
        /// <param name="movementCost">The movement cost object.</param>
        /// <param name="routeStartPoint">The start point of the route.</param>
        /// <param name="routeEndPoint">The end point of the route.</param>
        /// <returns>The value to use in the comparison of movement costs.</returns>
        public override double GetMovementCostValue(MovementCost movementCost, PointF routeStartPoint, PointF routeEndPoint)
        {
            double distanceMovementCostValue = movementCost.Distance.Width + movementCost.Distance.Height;
            // Each turn adds a thousandth of the Manhattan span between the endpoints. No route is
            // shorter than that span, so this never outweighs a real difference in length.
            double turnsCostValue = movementCost.Turns > 0 ?
                (movementCost.Turns / 1000d) *
                (Math.Abs(routeStartPoint.X - routeEndPoint.X) +
                Math.Abs(routeStartPoint.Y - routeEndPoint.Y))
                : 0;
            return distanceMovementCostValue + turnsCostValue;
        }

        #region Cloneable Members
        /// <summary>
        /// Gets a description of this routing engine.
        /// </summary>
        /// <value>The value is a description of this routing engine.</value>
        [Browsable(false)]
        public override string Description
        {
            get
            {
                return "Produces the shortest routing path";
            }
        }
        #endregion

        /// <summary>
        /// Gets a string that represents the name of this instance.
        /// </summary>
        [Browsable(false)]
        public override string Name
        {
            get
            {
                return "Shortest Path";
            }
        }

        #region Serialization
        /// <summary>
        /// Serializes the object using the given context.
        /// </summary>
        /// <param name="archive">The <see cref="IxdaLio.Serialization.StructuredSerializationArchive"/> used for the serialization.</param>
        /// <exception cref="IxdaLio.Serialization.SerializationException">Serializing the object failed.</exception>
        [Description("Serializes the object using the given context.")]
        public override void Serialize( StructuredSerializationArchive archive )
        {
            base.Serialize( archive );
            // The version is written after the base data. Deserialize must read it in the same
            // order and with the same version.
            archive.WriteVersion(1, 0, 0, 0);
        }

        /// <summary>
        /// Deserializes the object using the given context.
        /// </summary>
        /// <param name="archive">The <see cref="IxdaLio.Serialization.StructuredDeserializationArchive"/> used for the deserialization.</param>
        /// <exception cref="IxdaLio.Serialization.SerializationException">Deserialize the object failed.</exception>
        [Description( "Deserializes the object using the given context." )]
        public override void Deserialize( StructuredDeserializationArchive archive )
        {
            base.Deserialize( archive );
            // Reads the version that Serialize wrote after the base data.
            archive.ReadVersion(1, 0, 0, 0);
        }
        #endregion
    }

}
