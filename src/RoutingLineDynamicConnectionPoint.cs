using System;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
  /// <summary>
  /// Implements the dynamic connection point for the routing line elements.
  /// </summary>
  public class RoutingLineDynamicConnectionPoint : DynamicConnectionPoint, ICloneable
  {
    /// <summary>
    /// Position along the owner line as a percentage of its total length, from 0 at the start point
    /// to 100 at the end point, so the point follows the line when it is reshaped.
    /// </summary>
    UnitPercentage relativeDistanceFromStart;

    /// <summary>
    /// Constructor.
    /// </summary>
    [Description("Constructor.")]
    protected RoutingLineDynamicConnectionPoint( StructuredDeserializationArchive archive )
      : base( archive )
    {

    }

    /// <summary> 
    /// Constructor.
    /// </summary>
    public RoutingLineDynamicConnectionPoint()
      : base( null )
    {

    }

    /// <summary> 
    /// Constructor.
    /// </summary>
    public RoutingLineDynamicConnectionPoint( ConnectionPointType type, Element owner, Point2D location, bool dissolveWhenNoConnections )
      : base( type, ElementPointPositionType.Custom, dissolveWhenNoConnections )
    {
      // The owner must be set first, because InitializeRelativeDistance casts Owner to
      // ElementRoutingLine and walks its segments.
      SetOwner( owner );
      InitializeRelativeDistance( location );
    }

    /// <summary> 
    /// Constructor.
    /// </summary>
    public RoutingLineDynamicConnectionPoint( ConnectionPointType type, Element owner, Point2D location, string name, bool dissolveWhenNoConnections )
      : base( type, ElementPointPositionType.Custom, name, dissolveWhenNoConnections )
    {
      SetOwner( owner );
      InitializeRelativeDistance( location );
    }

    #region ICloneable Members

    /// <summary>
    /// Makes a copy of the object.
    /// </summary>
    /// <returns>Returns the copy of the object.</returns>
    public override object Clone()
    {
      // The constructor recomputes the percentage from the current location; it is then
      // overwritten with the stored value so the copy keeps exactly the same percentage.
      return new RoutingLineDynamicConnectionPoint( base.Type, this.Owner, this.Location, this.Name, this.DissolveWhenNoConnections )
             {
               FillColor = this.FillColor,
               OutlineColor = this.OutlineColor,
               ShapeSize = this.ShapeSize,
               ShapeType = this.ShapeType,
               ConnectionsLimit = this.ConnectionsLimit,
               AllowNoConnections = this.AllowNoConnections,
               relativeDistanceFromStart = this.relativeDistanceFromStart,
               Locked = Locked,
               rarelyModifiedPropertiesNeedSerialization = rarelyModifiedPropertiesNeedSerialization,
             };
    }

    #endregion

    #region ICustomSerializable Members

    /// <summary>
    /// Deserializes the object using the given archive.
    /// </summary>
    /// <param name="archive">The deserialization archive.</param>
    [Description("Deserializes the object using the given archive.")]
    public override void Deserialize( StructuredDeserializationArchive archive )
    {
      base.Deserialize( archive );

      // The version is read after the base data and before the percentage, matching the order
      // written in Serialize.
      archive.ReadVersion( 1, 0, 0, 0 );

      relativeDistanceFromStart = DomSerializationHelper.ReadUnitPercentage( archive );
    }

    /// <summary>
    /// Serializes the object using the given archive.
    /// </summary>
    /// <param name="archive">The serialization archive.</param>
    [Description("Serializes the object using the given archive.")]
    public override void Serialize( StructuredSerializationArchive archive )
    {
      base.Serialize( archive );

      archive.WriteVersion( 1, 0, 0, 0 );
      // Must stay in the same order as Deserialize reads it.
      DomSerializationHelper.WriteUnitPercentage( archive, relativeDistanceFromStart );
    }

    #endregion

    #region DynamicConnectionPoint members
    /// <summary>
    /// Returns the description of the object.
    /// </summary>
    [Browsable( false )]
    public override string Description
    {
      get
      {
        return string.Format( "Dynamic connection point - {0}", Type );
      }
    }

    /// <summary>
    /// Calculates the location of the dynamic connection point.
    /// </summary>
    /// <returns>Returns the location of the dynamic connection point.</returns>
    protected override Point2D GetCustomElementPointLocation()
    {
      ElementRoutingLine routinLine = (ElementRoutingLine)Owner;

      MeasurementUnit totalLength = MeasurementUnit.Empty;

      // A line with N routing points has N + 1 segments; GetBridgeLine is indexed from 0 to N.
      int linesCount = routinLine.RoutingPoints.Count + 1;
      for( int idx = 0; idx < linesCount; idx++ )
      {
        Line bridgeLine = routinLine.GetBridgeLine( idx );
        totalLength += bridgeLine.Length;
      }

      // For example, a 200-unit line at 25% gives 50 units from the start.
      MeasurementUnit absoluteDistanceFromStart = totalLength * ( RelativeDistanceFromStart.Value / 100 );

      totalLength = MeasurementUnit.Empty;
      for( int idx = 0; idx < linesCount; idx++ )
      {
        Line bridgeLine = routinLine.GetBridgeLine( idx );
        totalLength += bridgeLine.Length;

        // Stop at the first segment whose running total reaches the target distance. The last
        // segment is also accepted, so rounding past the end still returns a point.
        if( totalLength >= absoluteDistanceFromStart || idx == linesCount - 1 )
        {
          // This is how far the target lies back from this segment's end point. It is negative if
          // the target overshoots the last segment, which places the point beyond the end.
          MeasurementUnit deflection = totalLength - absoluteDistanceFromStart;
          Angle elementAngle = bridgeLine.Angle;

          // Step back from the end point along the segment's direction. For example, an end at
          // (100,0), an angle of 0 and a deflection of 30 give (70,0).
          return new Point2D( bridgeLine.EndPoint.X - Math.Cos( elementAngle.Radian ) * deflection,
                              bridgeLine.EndPoint.Y - Math.Sin( elementAngle.Radian ) * deflection );
        }
      }

      // This line is reached only if there are no segments at all, which cannot happen while
      // linesCount is at least 1.
      throw new Exception( "Failed to calculate the location for the routing line dynamic connection point" );
    }

    /// <summary>
    /// Initializes the relative distance from the start of the routing line element from the given absolute location.
    /// </summary>
    /// <param name="location">The absolute location.</param>
    protected void InitializeRelativeDistance( Point2D location )
    {
      ElementRoutingLine routinLine = (ElementRoutingLine)Owner;

      // Calculate the absolute distance from the start of the line to the connection point.

      MeasurementUnit totalLength = MeasurementUnit.Empty;
      MeasurementUnit length = MeasurementUnit.Empty;

      int linesCount = routinLine.RoutingPoints.Count + 1;
      bool connectionFound = false;

      for( int idx = 0; idx < linesCount; idx++ )
      {
        Line bridgeLine = routinLine.GetBridgeLine( idx );
        totalLength += bridgeLine.Length;

        // Only the first segment containing the location counts. After a match the loop keeps
        // running only to finish summing the total length.
        if( !connectionFound )
        {
          if( bridgeLine.Contains( location ) )
          {
            length += new Line( bridgeLine.StartPoint, location ).Length;
            connectionFound = true;
          }
          else
          {
            // Until a match is found, the distance is the full length of all preceding segments.
            // If no segment contains the location, it ends up equal to the total, which is 100%.
            length = totalLength;
          }
        }
      }

      // The length is scaled by 100 so the value is a percentage. For example, 50 out of 200 gives
      // 25.
      relativeDistanceFromStart = new UnitPercentage( length * 100, totalLength );
    }

    /// <summary>
    /// Gets the relative distance from start.
    /// </summary>
    protected UnitPercentage RelativeDistanceFromStart
    {
      get
      {
        return relativeDistanceFromStart;
      }
    }
    #endregion                                    
  }
}
