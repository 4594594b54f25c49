/*
 * Stores per-type overrides of which snapping targets apply, and falls back to a shared table of
 * built-in defaults for any SnappingPointType that has no override. Reads go through the typed
 * indexer, which checks the instance table first and the static defaults second. Writes, removals
 * and clears raise CollectionChanging just before the table changes and CollectionChanged just
 * after, unless Deserializing is set. The IDictionary members expose only the overrides, so
 * counts, keys and enumeration never include defaults. Serialize and Deserialize use the same
 * layout of version, count and Int32 pairs, and Deserialize fills the table without raising
 * events.
 */
namespace IxdaLio.DrariRix
{
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;

  using IxdaLio.DrariRix.Design;
  using IxdaLio.Serialization;

  [TypeConverter(typeof(SnappingPointsConverter))]
  [Editor(typeof(NoEditor), typeof(System.Drawing.Design.UITypeEditor))]
  public sealed class SnappingPoints : IDictionary, ICloneable, IInlineSerialization
  {
    /// <summary>
    /// Built-in options per snapping point type, filled once by the static constructor; nothing in
    /// this class writes to it afterwards, and the indexer reads it whenever an instance has no
    /// override for a type.
    /// </summary>
    private static Hashtable DefaultSnappingPoints;

    [Description("The deserializing flag for deserialization.")]
    private bool deserializing = false;

    public event System.ComponentModel.CollectionChangeEventHandler CollectionChanged = null;

    public event System.ComponentModel.CollectionChangeEventHandler CollectionChanging = null;

    /// <summary>
    /// Per-instance overrides keyed by SnappingPointType with boxed SnappingOptions values; a type
    /// missing here counts as default.
    /// </summary>
    private Hashtable snappingPoints;

    static SnappingPoints()
    {
      SnappingPoints.DefaultSnappingPoints = new Hashtable();
      lock(DefaultSnappingPoints)
      {
        // All seven types snap to dynamic guides, grid, guides and rulers; connection points add
        // plug points, plug points add connection points and element geometry, and control points
        // add element geometry.
        DefaultSnappingPoints[SnappingPointType.ConnectionPoints] = SnappingOptions.DynamicGuide | SnappingOptions.Grid | SnappingOptions.Guide | SnappingOptions.PlugPoint | SnappingOptions.Ruler;
        DefaultSnappingPoints[SnappingPointType.PinPoint] = SnappingOptions.DynamicGuide | SnappingOptions.Grid | SnappingOptions.Guide | SnappingOptions.Ruler;
        DefaultSnappingPoints[SnappingPointType.PlugPoints] = SnappingOptions.ConnectionPoint | SnappingOptions.DynamicGuide | SnappingOptions.ElementGeometry | SnappingOptions.Grid | SnappingOptions.Guide | SnappingOptions.Ruler;
        DefaultSnappingPoints[SnappingPointType.ControlPoints] = SnappingOptions.DynamicGuide | SnappingOptions.ElementGeometry | SnappingOptions.Grid | SnappingOptions.Guide | SnappingOptions.Ruler;
        DefaultSnappingPoints[SnappingPointType.FrameBottomRight] = SnappingOptions.DynamicGuide | SnappingOptions.Grid | SnappingOptions.Guide | SnappingOptions.Ruler;
        DefaultSnappingPoints[SnappingPointType.FrameTopLeft] = SnappingOptions.DynamicGuide | SnappingOptions.Grid | SnappingOptions.Guide | SnappingOptions.Ruler;
        DefaultSnappingPoints[SnappingPointType.FrameCenter] = SnappingOptions.DynamicGuide | SnappingOptions.Grid | SnappingOptions.Guide | SnappingOptions.Ruler;
      }
    }

    public SnappingPoints()
    {
      snappingPoints = new Hashtable();
    }

    /// <summary>
    /// Reads nothing from the archive and only prepares an empty override table, so entries come
    /// solely from Deserialize.
    /// </summary>
    private SnappingPoints(StructuredDeserializationArchive archive)
    {
      snappingPoints = new Hashtable();
    }

    /// <summary>
    /// Copies only the override entries into a new instance; event handlers and the Deserializing
    /// flag are not carried over, and both instances keep reading the same static defaults.
    /// </summary>
    public object Clone()
    {
      SnappingPoints snappingPoints = new SnappingPoints();
      foreach (DictionaryEntry entry in this.snappingPoints)
        snappingPoints.snappingPoints.Add(entry.Key, entry.Value);
      return snappingPoints;
    }

    [Description("Deserializes the object using the given archive.")]
    public void Deserialize(StructuredDeserializationArchive archive)
    {
      // Reads the layout Serialize writes: version, entry count, then key and options as two Int32
      // values per entry.
      archive.ReadVersion(1, 0, 0, 0);
      int count = archive.ReadInt32();
      // Existing overrides are replaced, not merged; adding straight to the table skips the
      // indexer, so no change events fire, and a key repeated in the archive makes Hashtable.Add
      // throw ArgumentException.
      snappingPoints.Clear();
      for(int i = 0; i < count; ++i)
      {
        SnappingPointType key = (SnappingPointType) archive.ReadInt32();
        SnappingOptions snappingOptions = (SnappingOptions) archive.ReadInt32();
        snappingPoints.Add(key, snappingOptions);
      }
    }

    /// <summary>
    /// True only when no override is stored, even if a stored override equals the default value.
    /// </summary>
    public bool IsDefault(SnappingPointType snappingPointType)
    {
      return !snappingPoints.Contains(snappingPointType);
    }

    /// <summary>
    /// Both raisers stay silent while Deserializing is true or no handler is attached; callers
    /// raise Changing just before and Changed just after mutating the table, with the same action
    /// and entry.
    /// </summary>
    private void RaiseCollectionChangedEvent(CollectionChangeAction action, object entry)
    {
      if(!Deserializing && (CollectionChanged != null))
      {
        CollectionChangeEventArgs args = new CollectionChangeEventArgs(action, entry);
        CollectionChanged(this, args);
      }
    }

    private void RaiseCollectionChangingEvent(CollectionChangeAction action, object entry)
    {
      if(!Deserializing && (CollectionChanging != null))
      {
        CollectionChangeEventArgs args = new CollectionChangeEventArgs(action, entry);
        CollectionChanging(this, args);
      }
    }

    /// <summary>
    /// Removing the override makes the indexer return the static default again; the reported entry
    /// carries the override value read before removal, and nothing happens when no override exists.
    /// </summary>
    public void ResetDefault(SnappingPointType snappingPointType)
    {
      if(snappingPoints.Contains(snappingPointType))
      {
        SnappingOptions options = this[snappingPointType];
        DictionaryEntry entry = new DictionaryEntry(snappingPointType, options);

        RaiseCollectionChangingEvent(CollectionChangeAction.Remove, entry);
        snappingPoints.Remove(snappingPointType);
        RaiseCollectionChangedEvent(CollectionChangeAction.Remove, entry);
      }
    }

    [Description("Serializes the object using the given archive.")]
    public void Serialize(StructuredSerializationArchive archive)
    {
      // Entries follow Hashtable enumeration order, which is not fixed, so readers must not depend
      // on their order.
      archive.WriteVersion(1, 0, 0, 0);
      archive.Write(snappingPoints.Count);
      foreach(DictionaryEntry entry in snappingPoints)
      {
        archive.Write((int) entry.Key);
        archive.Write((int) entry.Value);
      }
    }

    void ICollection.CopyTo(Array array, int index)
    {
      snappingPoints.CopyTo(array, index);
    }

    /// <summary>
    /// Routes through the indexer, so an existing key is overwritten instead of throwing as
    /// Hashtable.Add would, and a value equal to the current effective value stores nothing.
    /// </summary>
    void IDictionary.Add(object key, object value)
    {
      this[(SnappingPointType) key] = (SnappingOptions) value;
    }

    /// <summary>
    /// Reports a single Refresh with a null element instead of one Remove per entry, and raises
    /// nothing when there are no overrides.
    /// </summary>
    void IDictionary.Clear()
    {
      if(snappingPoints.Count > 0)
      {
        RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, null);
        snappingPoints.Clear();
        RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, null);
      }
    }

    bool IDictionary.Contains(object key)
    {
      return snappingPoints.Contains(key);
    }

    IDictionaryEnumerator IDictionary.GetEnumerator()
    {
      return snappingPoints.GetEnumerator();
    }

    void IDictionary.Remove(object key)
    {
      // Change events fire only when an override exists; the captured entry holds the value being
      // removed.
      if(snappingPoints.ContainsKey(key))
      {
        SnappingPointType snappingPointType = (SnappingPointType) key;
        SnappingOptions options = this[snappingPointType];
        DictionaryEntry entry = new DictionaryEntry(snappingPointType, options);
        RaiseCollectionChangingEvent(CollectionChangeAction.Remove, entry);
        snappingPoints.Remove(key);
        RaiseCollectionChangedEvent(CollectionChangeAction.Remove, entry);
      }
      snappingPoints.Remove(key);
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return ((IEnumerable)snappingPoints).GetEnumerator ();
    }

    [Browsable(false)]
    [Description("The deserializing flag for the object.")]
    public bool Deserializing
    {
      set
      {
        deserializing = value;
      }
      get
      {
        return deserializing;
      }
    }

    /// <summary>
    /// Typed access that the IDictionary members route through; reading returns the override if one
    /// exists, else the static default.
    /// </summary>
    public SnappingOptions this[SnappingPointType snappingPointType]
    {
      set
      {
        // Compares with the effective value, so assigning the default to a type with no override
        // stores nothing and raises no events; for example, setting PinPoint to DynamicGuide |
        // Grid | Guide | Ruler leaves IsDefault true. Once an override exists, writing the default
        // back keeps it stored as an override with a Refresh.
        if(this[snappingPointType] != value)
        {
          bool add = !this.snappingPoints.ContainsKey(snappingPointType);
          DictionaryEntry entry = new DictionaryEntry(snappingPointType, value);
          // A new key reports Add and a replaced override reports Refresh; both events carry the
          // new value.
          RaiseCollectionChangingEvent(add ? CollectionChangeAction.Add : CollectionChangeAction.Refresh, entry);
          this.snappingPoints[snappingPointType] = value;
          RaiseCollectionChangedEvent(add ? CollectionChangeAction.Add : CollectionChangeAction.Refresh, entry);
        }
      }
      get
      {
        if(snappingPoints.ContainsKey(snappingPointType))
          return (SnappingOptions) snappingPoints[snappingPointType];
        return (SnappingOptions) DefaultSnappingPoints[snappingPointType];
      }
    }

    /// <summary>
    /// Counts only stored overrides, not types answered from the defaults.
    /// </summary>
    int ICollection.Count
    {
      get
      {
        return snappingPoints.Count;
      }
    }

    bool ICollection.IsSynchronized
    {
      get
      {
        return snappingPoints.IsSynchronized;
      }
    }

    object ICollection.SyncRoot
    {
      get
      {
        return snappingPoints.SyncRoot;
      }
    }

    bool IDictionary.IsFixedSize
    {
      get
      {
        return snappingPoints.IsFixedSize;
      }
    }

    bool IDictionary.IsReadOnly
    {
      get
      {
        return snappingPoints.IsReadOnly;
      }
    }

    object IDictionary.this[object key]
    {
      set
      {
        this[(SnappingPointType) key] = (SnappingOptions) value;
      }
      get
      {
        return this[(SnappingPointType) key];
      }
    }

    ICollection IDictionary.Keys
    {
      get
      {
        return snappingPoints.Keys;
      }
    }

    ICollection IDictionary.Values
    {
      get
      {
        return snappingPoints.Values;
      }
    }
  }
}
