/*
 * Supplies the plug point used on routing line elements. Cloning keeps the type, position and
 * offset and copies the appearance settings. For an interactive move it builds a proxy element
 * that is linked back to the owner, has no text and shows its plug points.
 */
using System;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
  /// <summary>
  /// Implements the plug point for the routing line element.
  /// </summary>
  public class RoutingLinePlugPoint : PlugPoint, ICloneable
  {
    #region Construction
    /// <summary>
    /// Constructor.
    /// </summary>
    [Description("Constructor.")]
    protected RoutingLinePlugPoint( StructuredDeserializationArchive archive )
      :
      base( archive )
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public RoutingLinePlugPoint( PlugPointType type, ElementPointPositionType position )
      : base( type, position )
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public RoutingLinePlugPoint( PlugPointType type, ElementPointPositionType position, Point2DExtended offset )
      : base( type, position, offset )
    {
    }
    #endregion

    #region ICloneable Members
    /// <summary>
    /// Makes a copy of the object.
    /// </summary>
    /// <returns>Returns the copy of the object.</returns>
    public override object Clone()
    {
      return new RoutingLinePlugPoint( Type, PositionType, Offset )
             {
               FillColor = this.FillColorNormal,
               OutlineColor = this.OutlineColor,
               ShapeSize = this.ShapeSize,
               ShapeType = this.ShapeType,
               Locked = Locked,
               rarelyModifiedPropertiesNeedSerialization = rarelyModifiedPropertiesNeedSerialization,
             };
    }
    #endregion

    #region PlugPoint members
    /// <summary>
    /// Creates the proxy for the interactive move.
    /// </summary>
    protected override Element CreateProxyForInteractiveMove()
    {
      // The owner is cloned unless it is a routing connector that reroutes automatically on a page
      // with more than 50 elements. With 51 elements that case gets a line; with 50 or no page it
      // gets a clone.
      bool copyOwner = !( Owner is RoutingConnector ) || !( (RoutingConnector)Owner ).RerouteAutomatically ||
                     Owner.Page == null || !( Owner.Page.Elements.Count > 50 );

      // The line runs between the owner's start and end points after GetInvertedPoint. A null
      // owner yields a null proxy.
      Element proxyElement = Owner == null ? null : ( copyOwner ? Owner.Clone() as Element : new ElementLine( Owner.GetInvertedPoint( Owner.StartPoint ), Owner.GetInvertedPoint( Owner.EndPoint ) ) );
      if( proxyElement != null )
      {
        proxyElement.ProxyOwner = Owner;
        proxyElement.Text = string.Empty;
        // The bitwise OR adds plug points to the flags already set without clearing any of them.
        proxyElement.Behavior.ShowInNormalState |= ShowElementAttributes.PlugPoints;
      }
      
      // Callers receive null when there is no owner.
      return proxyElement;
    }
    #endregion
  }
}
