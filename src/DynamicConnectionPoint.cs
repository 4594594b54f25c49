namespace IxdaLio.DrariRix
{
  using System;
  using IxdaLio.Serialization;
  using IxdaLio.DrariRix.Geometry2D;

  /// <summary>
  /// Represents a dynamic connection point on the element. Dynamic connection points are connection points that can be
  /// removed as soon as their last connections are removed. They can be locked and them they cannot get removed.
  /// </summary>
  /// 
  public class DynamicConnectionPoint : ConnectionPoint, ICloneable
  {
    private bool allowNoConnections;
    private bool dissolveWhenNoConnections;

    /// <summary>
    /// Deserialization constructor.
    /// </summary>
    [System.ComponentModel.Description("Constructor.")]
    protected DynamicConnectionPoint(StructuredDeserializationArchive archive) : base(archive)
    {
    }

    /// <summary>
    /// Initializing default constructor for this dynamic connection point.
    /// </summary>
    public DynamicConnectionPoint() : base()
    {
    }

    /// <summary>
    /// Initializes a new instance of the DynamicConnectionPoint class.
    /// </summary>
    /// <param name="type">Type of new connection point.</param>
    /// <param name="position">Position of the new connection point.</param>
    /// <param name="dissolveWhenNoConnections">Flag that specifies whether the dynamic connection point should be
    /// removed from parent connection points collection when it has no connections in it.</param>
    public DynamicConnectionPoint(ConnectionPointType type, ElementPointPositionType position, bool dissolveWhenNoConnections) : base (type, position)
    {
      this.dissolveWhenNoConnections = dissolveWhenNoConnections;
    }

    /// <summary>
    /// Initializes a new instance of the DynamicConnectionPoint class.
    /// </summary>
    /// <param name="type">Type of new connection point.</param>
    /// <param name="position">Position of the new connection point.</param>
    /// <param name="offset">Offset of the new connection point.</param>
    /// <param name="dissolveWhenNoConnections">Flag that specifies whether the dynamic connection point should be
    /// removed from parent connection points collection when it has no connections in it.</param>
    /// <exception cref="ArgumentNullException">Thrown when the offset supplied is null.</exception>
    public DynamicConnectionPoint(ConnectionPointType type, ElementPointPositionType position, Point2DExtended offset, bool dissolveWhenNoConnections) 
      :
      base(type, position, offset)
    {
      this.dissolveWhenNoConnections = dissolveWhenNoConnections;
    }

    /// <summary>
    /// Initializes a new instance of the DynamicConnectionPoint class.
    /// </summary>
    /// <param name="type">Type of new connection point.</param>
    /// <param name="position">Position of the new connection point.</param>
    /// <param name="name">Name of the dynamic connection point.</param>
    /// <param name="dissolveWhenNoConnections">Flag that specifies whether the dynamic connection point should be
    /// removed from parent connection points collection when it has no connections in it.</param>
    public DynamicConnectionPoint(ConnectionPointType type, ElementPointPositionType position, string name, bool dissolveWhenNoConnections) 
      :
      base(type, position, name)
    {
      this.dissolveWhenNoConnections = dissolveWhenNoConnections;
    }

    /// <summary>
    /// Initializes a new instance of the DynamicConnectionPoint class.
    /// </summary>
    /// <param name="type">Type of new connection point.</param>
    /// <param name="position">Position of the new connection point.</param>
    /// <param name="offset">Offset of the new connection point.</param>
    /// <param name="name">Name of the dynamic connection point.</param>
    /// <param name="dissolveWhenNoConnections">Flag that specifies whether the dynamic connection point should be
    /// removed from parent connection points collection when it has no connections in it.</param>
    /// <exception cref="ArgumentNullException">Thrown when the offset supplied is null.</exception>
    public DynamicConnectionPoint(ConnectionPointType type, ElementPointPositionType position, Point2DExtended offset, 
      string name, bool dissolveWhenNoConnections) 
      :
      base(type, position, offset, name)
    {
      this.dissolveWhenNoConnections = dissolveWhenNoConnections;
    }

    /// <summary>
    /// Overriden method that clones the dynamic connection point.
    /// </summary>
    public override object Clone()
    {
      // The offset is cloned so the copy does not share it; the listed properties are copied one
      // by one after construction.
      return new DynamicConnectionPoint(Type, PositionType, (Point2DExtended)Offset.Clone(), DissolveWhenNoConnections)
      {
        FillColor = FillColor,
        OutlineColor = OutlineColor,
        ShapeSize = ShapeSize,
        ShapeType = ShapeType,
        ConnectionsLimit = ConnectionsLimit,
        Name = Name,
        AllowNoConnections = AllowNoConnections,
        Locked = Locked,
        rarelyModifiedPropertiesNeedSerialization = rarelyModifiedPropertiesNeedSerialization
      };
    }

    /// <summary>
    /// Deserializes the object using the given archive.
    /// </summary>
    [System.ComponentModel.Description("Deserializes the object using the given archive.")]
    public override void Deserialize(StructuredDeserializationArchive archive)
    {
      base.Deserialize(archive);

      int version = archive.ReadVersion(1, 0, 0, 1);

      // Older archives stored neither flag, so the point dissolves when unconnected and does not
      // allow having no connections.
      if (version < DottedVersion.BuildVersion(1, 0, 0, 1))
      {
        dissolveWhenNoConnections = true;
        allowNoConnections = false;
      }
      else
      {
        // Read order must match Serialize: dissolve flag, then allow flag.
        dissolveWhenNoConnections = archive.ReadBoolean();
        allowNoConnections = archive.ReadBoolean();
      }
    }

    /// <summary>
    /// Dissolves the dynamic connection point by removing it from the connection points of the Owner.
    /// </summary>
    protected virtual void Dissolve()
    {
      // remove this connection point from the owner's connection points collection
      if (Owner != null)
      {
        // Removes this point from the owner's collection; a point with no owner is left unchanged.
        Owner.ConnectionPoints.Remove(this);
      }
    }

    /// <summary>
    /// Method called when the ConnectionsCollection changes.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">A CollectionChangeEvent that contains the event data.</param>
    protected override void OnConnectionsCollectionChanged(object sender, System.ComponentModel.CollectionChangeEventArgs e)
    {
      base.OnConnectionsCollectionChanged(sender, e);
    }

    /// <summary>
    /// Serializes the object using the given archive.
    /// </summary>
    [System.ComponentModel.Description("Serializes the object using the given archive.")]
    public override void Serialize(StructuredSerializationArchive archive)
    {
      base.Serialize(archive);
      archive.WriteVersion(1, 0, 0, 1);
      archive.Write(dissolveWhenNoConnections);
      archive.Write(allowNoConnections);
    }

    /// <summary>
    /// Gets or sets whether the connection point is allowed to not have any connections by user.
    /// </summary>
    [System.ComponentModel.ReadOnly(true)]
    [Recordable(false)]
    [System.ComponentModel.Browsable(false)]
    protected internal bool AllowNoConnections 
    {
      get { return (allowNoConnections); }
      set 
      {
        // Events are raised only for a real change, with the changing event before the assignment
        // and the changed event after it.
        if (value != allowNoConnections)
        {
          RaisePropertyChangingEvent("AllowNoConnections");
          allowNoConnections = value; 
          RaisePropertyChangedEvent("AllowNoConnections");
        }
      }
    }

    /// <summary>
    /// Specifies whether this dynamic connection point should be removed from the Owner DynamicElement when there are no
    /// connections in it.
    /// </summary>
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(false)]
    protected bool DissolveWhenNoConnections
    {
      get { return (dissolveWhenNoConnections); }
    }

    /// <summary>
    /// Gets or sets the side of the dynamic element which this connection point belongs to.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public override ElementPointPositionType PositionType 
    { 
      get { return (base.PositionType); }
      set { base.PositionType = value; } 
    }
  }
}
