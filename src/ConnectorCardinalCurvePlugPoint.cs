using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using IxdaLio.Serialization;

using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Logging;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Connector Cardinal curve path plug point class.
    /// </summary>
    /// <remarks>
    /// Serializer requires a public default constructor which sets the Owner property to the correct value
    /// since this plug point has to refer to this Owner's start point or end point.
    /// </remarks>
    // Attributes
    public class ConnectorCardinalCurvePlugPoint : PlugPoint, ICloneable
    {
        #region constructors and destructor
        /// <summary>
        /// <para>
        /// Constructor.
        /// </para>
        /// </summary>
        /// <param name="archive">
        /// <para>
        /// Archive to deserialize from.
        /// </para>
        /// </param>
        [Description("Constructor.")]
        // Protected
        protected ConnectorCardinalCurvePlugPoint(StructuredDeserializationArchive archive) : base(archive) { }

        /// <summary>
        /// <para>
        /// Initializes a new instance of the <see cref="ConnectorCardinalCurvePlugPoint"/> class.
        /// </para>
        /// </summary>
        // Public
        public ConnectorCardinalCurvePlugPoint() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorCardinalCurvePlugPoint"/> class.
        /// </summary>
        /// <param name="type">
        /// <para>
        /// The <see cref="PlugPointType"/> enum that identifies the plug point within the element.
        /// </para>
        /// </param>
        /// <param name="position">
        /// <para>
        /// The <see cref="ElementPointPositionType"/> enum that determines the current position type of the plug point.
        /// </para>
        /// </param>
        // Public
        public ConnectorCardinalCurvePlugPoint(PlugPointType type, ElementPointPositionType position) : base(type, position) { }

        /// <summary>
        /// <para>
        /// Initializes a new instance of the <see cref="ConnectorCardinalCurvePlugPoint"/> class.
        /// </para>
        /// </summary>
        /// <param name="type">
        /// <para>
        /// The <see cref="PlugPointType"/> enum that identifies the plug point within the element.
        /// </para>
        /// </param>
        /// <param name="position">
        /// <para>
        /// The <see cref="ElementPointPositionType"/> enum that determines the current position type of the plug point.
        /// </para>
        /// </param>
        /// <param name="offset">
        /// <para>
        /// The offset of the plug point from the position specified by the <paramref name="position"/> argument.
        /// </para>
        /// <para>
        /// If the offset is set to <see cref="Point2DExtended.Empty"/>, the plug point's location will be the same
        /// as the position given in the <paramref name="position"/> argument.
        /// </para>
        /// </param>
        // Public
        public ConnectorCardinalCurvePlugPoint(PlugPointType type, ElementPointPositionType position, Point2DExtended offset) : base(type, position, offset) { }
        #endregion

        #region public methods

        /// <summary>
        /// Checks if moving this plug point is allowed.
        /// </summary>
        /// <param name="offset">
        /// The size offset for the movement.
        /// </param>
        /// <param name="allowAdjustingOffset">
        /// If true, the offset is reset to empty when the move would make the connector shorter than one pixel.
        /// </param>
        public override bool CanMove(ref Size2D offset, bool allowAdjustingOffset)
        {
            // The base rules are checked first. A move only goes on to the length test if the base
            // allows it.
            if (base.CanMove(ref offset, allowAdjustingOffset))
            {
                // These are local copies of the end points. Offsetting them only tests the move;
                // Owner is not changed.
                Point2D startPoint = Owner.StartPoint;
                Point2D endPoint = Owner.EndPoint;

                if (this.Type == PlugPointType.Start)
                {
                    startPoint.Offset((Point2D)offset);
                }
                else
                {
                    endPoint.Offset((Point2D)offset);
                }

                // The move is accepted only if the connector stays at least one pixel long. A move
                // that would collapse it below that is refused.
                if (UnitPixel.ToPixel((new Line(startPoint, endPoint)).Length).Value >= 1)
                {
                    return true;
                }

                // The caller may ask for a zeroed offset, so the refused move becomes a no-op
                // instead of an error.
                if (allowAdjustingOffset)
                {
                    offset = Size2D.Empty;
                }
            }

            return false;
        }

        /// <summary>
        /// <para>
        /// Creates a copy of this <see cref="PlugPoint"/> object.
        /// </para>
        /// </summary>
        /// <returns>
        /// <para>
        /// A copy of this <see cref="PlugPoint"/> object (a new object).
        /// </para>
        /// </returns>
        /// <seealso cref="PlugPoint.Assign"/>
        // Public
        public override object Clone()
        {
            // The clone keeps the type, position and offset, and copies the display and lock
            // settings. Owner is not copied, so the clone is not yet attached.
            return new ConnectorCardinalCurvePlugPoint(Type, PositionType, Offset) { FillColor = this.FillColorNormal, OutlineColor = this.OutlineColor,
                ShapeSize = this.ShapeSize, ShapeType = this.ShapeType, Locked = this.Locked, rarelyModifiedPropertiesNeedSerialization = this.rarelyModifiedPropertiesNeedSerialization};
        }

        /// <summary>
        /// <para>
        /// Creates a proxy object for the source <see cref="PlugPoint"/> object used for interactive move.
        /// </para>
        /// </summary>
        /// <returns>
        /// <para>
        /// Proxy object.
        /// </para>
        /// </returns>
        /// <remarks>
        /// <para>
        /// The object returned from this method always has a <see cref="Element.ProxyOwner"/> set
        /// to the source <see cref="PlugPoint.Owner"/> object.
        /// </para>
        /// </remarks>
        // Protected
        protected override Element CreateProxyForInteractiveMove()
        {
            Element proxy = null;
            // Without an owner there is nothing to preview, and null is returned.
            if (this.Owner != null)
            {
                // A straight line between the internal curve's end points stands in as the drag
                // preview. The cast assumes the owner is an ElementCardinalCurve.
                proxy = new ElementLine(((ElementCardinalCurve)this.Owner).InternalCurve.StartPoint, ((ElementCardinalCurve)this.Owner).InternalCurve.EndPoint);
                proxy.ProxyOwner = this.Owner;
                // The proxy text is cleared so the preview does not show a label.
                proxy.Text = String.Empty;
                // Plug points are shown in the normal state so the moving end stays visible during
                // the drag.
                proxy.Behavior.ShowInNormalState |= ShowElementAttributes.PlugPoints;
            }
            return proxy;
        }
        #endregion
    }
}
