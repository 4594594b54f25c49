/*
 * Holds integer strength overrides per snapping option over a shared table of defaults, and
 * answers the strongest and weakest strength within a combination of options. The typed indexer is
 * the single read and write path. It rejects None and All, reads an override or else the static
 * default, and raises CollectionChanging and CollectionChanged around each effective change unless
 * Deserializing is set. GetMaxStrength and GetMinStrength walk every declared SnappingOptions
 * value and read through that indexer, so they see overrides and defaults alike. Serialization
 * writes a version, a count and option-strength Int32 pairs, and Deserialize rebuilds the
 * overrides without raising events.
 */
namespace IxdaLio.DrariRix
{
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Drawing.Design;
  using IxdaLio.Serialization;
  using IxdaLio.DrariRix.Design;

  [TypeConverter(typeof(SnappingStrengthConverter))]
  [Editor(typeof(NoEditor), typeof(UITypeEditor))]
  public sealed class SnappingStrength : IDictionary, ICloneable, IInlineSerialization
  {
    /// <summary>
    /// Default strength per single option, set once in the static constructor; only single flags
    /// have entries, and nothing in this class writes to it later.
    /// </summary>
    private static Hashtable DefaultSnappingStrength;

    [Description("The deserializing flag for deserialization.")]
    private bool deserializing = false;

    public event System.ComponentModel.CollectionChangeEventHandler CollectionChanged = null;

    public event System.ComponentModel.CollectionChangeEventHandler CollectionChanging = null;

    /// <summary>
    /// Per-instance overrides keyed by SnappingOptions flags with boxed int strengths; options
    /// missing here use the default.
    /// </summary>
    private Hashtable snappingStrength;

    static SnappingStrength()
    {
      SnappingStrength.DefaultSnappingStrength = new Hashtable();
      lock(DefaultSnappingStrength)
      {
        SnappingStrength.DefaultSnappingStrength[SnappingOptions.ElementGeometry] = 12;
        SnappingStrength.DefaultSnappingStrength[SnappingOptions.Grid] = 3;
        SnappingStrength.DefaultSnappingStrength[SnappingOptions.Ruler] = 3;
        SnappingStrength.DefaultSnappingStrength[SnappingOptions.Guide] = 10;
        SnappingStrength.DefaultSnappingStrength[SnappingOptions.DynamicGuide] = 8;
        SnappingStrength.DefaultSnappingStrength[SnappingOptions.ConnectionPoint] = 12;
        SnappingStrength.DefaultSnappingStrength[SnappingOptions.PlugPoint] = 5;
        SnappingStrength.DefaultSnappingStrength[SnappingOptions.ControlPoint] = 5;
      }
    }

    public SnappingStrength()
    {
      snappingStrength = new Hashtable();
    }

    /// <summary>
    /// Reads nothing from the archive and only prepares an empty override table, so entries come
    /// solely from Deserialize.
    /// </summary>
    private SnappingStrength(StructuredDeserializationArchive archive)
    {
      snappingStrength = new Hashtable();
    }

    /// <summary>
    /// Copies only the override entries; event handlers and the Deserializing flag stay with the
    /// original instance.
    /// </summary>
    public object Clone()
    {
      SnappingStrength snappingStrength = new SnappingStrength();
      foreach (DictionaryEntry entry in this.snappingStrength)
        snappingStrength.snappingStrength.Add(entry.Key, entry.Value);
      return snappingStrength;
    }

    [Description("Deserializes the object using the given archive.")]
    public void Deserialize(StructuredDeserializationArchive archive)
    {
      archive.ReadVersion(1, 0, 0, 0);
      int count = archive.ReadInt32();
      // Existing overrides are replaced, not merged; adding straight to the table bypasses the
      // indexer, so None or All keys are not rejected, no events fire, and a repeated key makes
      // Hashtable.Add throw ArgumentException.
      snappingStrength.Clear();
      for(int i = 0; i < count; ++i)
      {
        // Values are stored boxed as int, which is the type the indexer unboxes when reading.
        SnappingOptions key = (SnappingOptions) archive.ReadInt32();
        int strength = archive.ReadInt32();
        snappingStrength.Add(key, strength);
      }
    }

    /// <summary>
    /// Returns the highest effective strength among the declared options that share a bit with the
    /// argument, skipping None and All. For Grid | Guide with no overrides, Grid gives 3 and Guide
    /// gives 10, so the result is 10; an argument that shares no bit with any option returns the
    /// starting 0.
    /// </summary>
    public int GetMaxStrength(SnappingOptions snappingOptions)
    {
      int maxStrength = 0;
      Array options = Enum.GetValues(typeof(SnappingOptions));
      for(int i = 0; i < options.Length; i++)
      {
        SnappingOptions current = (SnappingOptions) options.GetValue(i);

        switch(current)
        {
          case SnappingOptions.None:
            continue;
          case SnappingOptions.All:
            continue;
        }

        // A bitwise test, so a combined argument matches each flag it contains, and each match is
        // read through the indexer to pick up overrides.
        if((snappingOptions & current) != SnappingOptions.None)
        {
          int strength = this[current];
          if(strength > maxStrength)
            maxStrength = strength;
        }
      }
      return maxStrength;
    }

    /// <summary>
    /// Mirrors GetMaxStrength but starts from int.MaxValue and keeps the lowest value; for Grid |
    /// Guide the result is 3.
    /// </summary>
    public int GetMinStrength(SnappingOptions snappingOptions)
    {
      int minStrength = int.MaxValue;
      Array options = Enum.GetValues(typeof(SnappingOptions));
      for(int i = 0; i < options.Length; i++)
      {
        SnappingOptions current = (SnappingOptions)options.GetValue(i);

        switch(current)
        {
          case SnappingOptions.None:
            continue;
          case SnappingOptions.All:
            continue;
        }

        if((snappingOptions & current) != SnappingOptions.None)
        {
          int strength = this[current];
          if(strength < minStrength)
            minStrength = strength;
        }
      }
      // If nothing matched, the sentinel int.MaxValue is still in place and 0 is returned instead,
      // so an empty selection gives 0 from both this method and GetMaxStrength.
      return (minStrength == int.MaxValue ? 0 :minStrength);
    }

    /// <summary>
    /// True only when no override is stored, even if a stored override equals the default.
    /// </summary>
    public bool IsDefault(SnappingOptions snappingOptions)
    {
      return !snappingStrength.Contains(snappingOptions);
    }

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
    /// Dropping the override makes the indexer fall back to the static default; the reported entry
    /// carries the value that was removed.
    /// </summary>
    public void ResetDefault(SnappingOptions snappingOptions)
    {
      if(snappingStrength.Contains(snappingOptions))
      {
        int strength = this[snappingOptions];
        DictionaryEntry entry = new DictionaryEntry(snappingOptions, strength);

        RaiseCollectionChangingEvent(CollectionChangeAction.Remove, entry);
        snappingStrength.Remove(snappingOptions);
        RaiseCollectionChangedEvent(CollectionChangeAction.Remove, entry);
      }
    }

    [Description("Serializes the object using the given archive.")]
    public void Serialize(StructuredSerializationArchive archive)
    {
      // Pairs follow Hashtable enumeration order, which is not fixed; Deserialize reads them in
      // whatever order they were written.
      archive.WriteVersion(1, 0, 0, 0);
      archive.Write(snappingStrength.Count);
      foreach(DictionaryEntry entry in snappingStrength)
      {
        archive.Write((int) entry.Key);
        archive.Write((int) entry.Value);
      }
    }

    void ICollection.CopyTo(Array array, int index)
    {
      snappingStrength.CopyTo(array, index);
    }

    /// <summary>
    /// Routes through the indexer, so an existing key is overwritten instead of throwing, a None or
    /// All key throws ArgumentException, and the boxed value must be an int for the cast to
    /// succeed.
    /// </summary>
    void IDictionary.Add(object key, object value)
    {
      this[(SnappingOptions) key] = (int) value;
    }

    /// <summary>
    /// Reports one Refresh with a null element instead of a Remove per entry, and raises nothing
    /// when the table is empty.
    /// </summary>
    void IDictionary.Clear()
    {
      if(snappingStrength.Count > 0)
      {
        RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, null);
        snappingStrength.Clear();
        RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, null);
      }
    }

    bool IDictionary.Contains(object key)
    {
      return snappingStrength.Contains(key);
    }

    IDictionaryEnumerator IDictionary.GetEnumerator()
    {
      return snappingStrength.GetEnumerator();
    }

    void IDictionary.Remove(object key)
    {
      // A missing key does nothing; for an existing key, the entry reported to both events holds
      // the strength being removed.
      if (snappingStrength.ContainsKey(key))
      {
        SnappingOptions snappingOptions = (SnappingOptions)key;
        int strength = this[snappingOptions];
        DictionaryEntry entry = new DictionaryEntry(snappingOptions, strength);
        RaiseCollectionChangingEvent(CollectionChangeAction.Remove, entry);
        snappingStrength.Remove(key);
        RaiseCollectionChangedEvent(CollectionChangeAction.Remove, entry);
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return ((IEnumerable)snappingStrength).GetEnumerator();
    }

    [Description("The deserializing flag for the object.")]
    [Browsable(false)]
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
    /// The only validated entry point: None and All are rejected with ArgumentException on both get
    /// and set, matching how the min and max scans skip them.
    /// </summary>
    public int this[SnappingOptions snappingOptions]
    {
      set
      {
        if(snappingOptions == SnappingOptions.None || snappingOptions == SnappingOptions.All)
          throw new ArgumentException("Snapping strength for " + snappingOptions.ToString() + " cannot be set.", "snappingOptions");
        // Compares with the effective value, so setting Grid to 3 with no override stores nothing
        // and raises nothing; writing a default over an existing override keeps it stored and
        // reports Refresh.
        if(this[snappingOptions] != value)
        {
          bool add = !snappingStrength.ContainsKey(snappingOptions);
          DictionaryEntry entry = new DictionaryEntry(snappingOptions, value);

          // A new key reports Add and a replaced override reports Refresh, both with the new
          // strength.
          RaiseCollectionChangingEvent(add ? CollectionChangeAction.Add : CollectionChangeAction.Refresh, entry);
          snappingStrength[snappingOptions] = value;
          RaiseCollectionChangedEvent(add ? CollectionChangeAction.Add : CollectionChangeAction.Refresh, entry);
        }
      }
      get
      {
        if(snappingOptions == SnappingOptions.None || snappingOptions == SnappingOptions.All)
          throw new ArgumentException("Snapping strength for " + snappingOptions.ToString() + " cannot be set.", "snappingOptions");
        if(snappingStrength.ContainsKey(snappingOptions))
          return (int) snappingStrength[snappingOptions];
        return (int) DefaultSnappingStrength[snappingOptions];
      }
    }

    /// <summary>
    /// Counts only stored overrides, not options answered from the defaults.
    /// </summary>
    int ICollection.Count
    {
      get { return snappingStrength.Count; }
    }

    bool ICollection.IsSynchronized
    {
      get { return snappingStrength.IsSynchronized; }
    }

    object ICollection.SyncRoot
    {
      get { return snappingStrength.SyncRoot; }
    }

    bool IDictionary.IsFixedSize
    {
      get { return snappingStrength.IsFixedSize; }
    }

    bool IDictionary.IsReadOnly
    {
      get { return snappingStrength.IsReadOnly; }
    }

    object IDictionary.this[object key]
    {
      set { this[(SnappingOptions) key] = (int) value; }
      get { return this[(SnappingOptions) key]; }
    }

    ICollection IDictionary.Keys
    {
      get {return snappingStrength.Keys; }
    }

    ICollection IDictionary.Values
    {
      get { return snappingStrength.Values; }
    }
  }
}
