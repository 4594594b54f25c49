namespace IxdaLio.DrariRix {
  using System;
  using System.ComponentModel;
  using System.Drawing.Design;
  using System.Collections;

  using IxdaLio.Serialization;
  using System.Xml;
  using System.Xml.Schema;
  using System.Xml.Serialization;
  using IxdaLio.DrariRix.Design;

  /// <summary>
  /// RenderVisibility is a property value that provides valuable <see cref="RenderingDevices"/> specific visibility information for an object.
  /// Since most objects are most likely not be part of the <see cref="RenderingDevices"/>, and these objects may be visible for some of those devices, this
  /// class provides a collection of visibilites, one for each <see cref="RenderingDevices"/> that is relevant/applicable for the object. The default visibility
  /// applies to all devices that do not have their individual visibilities set.
  /// </summary>
  [Editor(typeof(NoEditor), typeof(UITypeEditor))]
  [DefaultEvent("CollectionChanged")]
  [TypeConverter(typeof(RenderVisibilityConverter))]
  public sealed class RenderVisibility : IDictionary, ICloneable, IInlineSerialization, IXmlSerializable {
    /// <summary>
    /// Event raised when this collection has been modified.
    /// </summary>
    public event CollectionChangeEventHandler CollectionChanged;

    /// <summary>
    /// Event raised when this collection is about to be modified.
    /// </summary>
    public event CollectionChangeEventHandler CollectionChanging;

    /// <summary>
    /// False unless given to the constructor, set through DefaultVisibility, or read back from an
    /// archive or XML.
    /// </summary>
    private bool defaultVisibility; 

    [Description("The deserializing flag for deserialization.")]
    private bool deserializing = false;

    /// <summary>
    /// The PropertyChanged event, raised after any object property value has been changed.
    /// </summary>
    [Description("The PropertyChanged event, raised after any object property value has been changed.")]
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The PropertyChanging event, raised when any object property value is about to be changed.
    /// </summary>
    [Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanging;

    /// <summary>
    /// Maps device name to its explicit visibility; devices absent here fall back to
    /// defaultVisibility.
    /// </summary>
    private Hashtable visibility;

    /// <summary>
    /// Constructor.
    /// </summary>
    public RenderVisibility() {
      visibility = new Hashtable();
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    [Description("Constructor.")]
    private RenderVisibility(StructuredDeserializationArchive archive) {
      // Leaves the default false and the table empty.
      visibility = new Hashtable();
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="defaultVisibility">The default visibility.</param>
    public RenderVisibility(bool defaultVisibility) {
      visibility = new Hashtable();
      this.defaultVisibility = defaultVisibility;
    }

    /// <summary>
    /// Returns a copy of this object.
    /// </summary>
    /// <returns>A copy of this object.</returns>
    public object Clone() {
      // Event handlers and the Deserializing flag are not carried over; only the default and the
      // entries are copied.
      RenderVisibility result = new RenderVisibility(this.defaultVisibility);
      result.visibility.Clear();
      foreach (DictionaryEntry entry in this.visibility) {
        result.visibility.Add(entry.Key, entry.Value);
      }
      return result;
    }

    /// <summary>
    /// Deserializes the object using the given archive.
    /// </summary>
    /// <param name="archive">The archive that is to be used for deserialization.</param>
    [Description("Deserializes the object using the given archive.")]
    public void Deserialize(StructuredDeserializationArchive archive) {
      // The read order must mirror Serialize: version, count, count name/flag pairs, then the
      // default.
      int version = archive.ReadVersion(1, 0, 0, 1);
      int length = archive.ReadInt32();
      this.visibility.Clear();
      for (int index = 0; index < length; index++) {
        string renderDeviceName;
        if (version >= DottedVersion.BuildVersion(1, 0, 0, 1)) {
          renderDeviceName = archive.ReadHashedString();
        } else {
          renderDeviceName = archive.ReadString();
        }
        this.visibility.Add(renderDeviceName, archive.ReadBoolean());
        // Names met in the archive but not yet registered are added to the shared device list, so
        // later lookups and ResetDefault() see them.
        if (!RenderingDevices.Devices.Contains(renderDeviceName)) {
          RenderingDevices.Devices.Add(renderDeviceName); //directly adding to the collection will bypass any events and is intentionally done that way
        }
      }
      // The default comes after all pairs because Serialize writes it last; reading it earlier
      // would misalign every following value.
      this.defaultVisibility = archive.ReadBoolean();
    }

    XmlSchema IXmlSerializable.GetSchema() {
      // Returning null is what IXmlSerializable expects of GetSchema.
      return (null);
    }

    void IXmlSerializable.ReadXml(XmlReader reader) {
      // Steps past the wrapping start element so the next element read is "default".
      reader.Read();

      string currParam = reader.ReadElementString("default");
      // Convert.ToBoolean accepts "True" or "False" in any case, which is what bool.ToString
      // writes, and throws FormatException on anything else.
      this.defaultVisibility = Convert.ToBoolean(currParam);

      reader.MoveToContent();
      bool hasItems = !reader.IsEmptyElement;
      reader.ReadStartElement("visibility");
      // Each pass consumes one whole item, and MoveToContent skips whitespace so the loop stops on
      // the closing "visibility" tag.
      while (hasItems && reader.NodeType != XmlNodeType.EndElement) {
        reader.ReadStartElement("item");

        string property = reader.ReadElementString("key");
        string value = reader.ReadElementString("value");

        reader.ReadEndElement();
        reader.MoveToContent();

        // Hashtable.Add throws if the same key appears twice.
        this.visibility.Add(property, Convert.ToBoolean(value));
      }
      if (hasItems) {
        reader.ReadEndElement();
      }
      reader.ReadEndElement();
    }

    void IXmlSerializable.WriteXml(XmlWriter writer) {
      // Element order must match ReadXml: "default" first, then the "visibility" list.
      writer.WriteElementString("default", this.defaultVisibility.ToString());

      writer.WriteStartElement("visibility");
      foreach (object key in this.visibility.Keys) {
        object entry = this.visibility[key];
        writer.WriteStartElement("item");
        writer.WriteElementString("key", key.ToString());
        writer.WriteElementString("value", entry.ToString());
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }

    /// <summary>
    /// Returns this collection's enumerator.
    /// </summary>
    /// <returns>The System.Collections.IEnumerator for this collection.</returns>
    public IEnumerator GetEnumerator() {
      return this.visibility.GetEnumerator();
    }

    /// <summary>
    /// Determine if the visibility for the specified RenderDevice is default.
    /// </summary>
    /// <param name="renderDeviceName">The name of the the RenderDevice for which to determine if its visibility is the default one.</param>
    /// <returns>True indicates that the given RenderDevice's visibility is default, false otherwise.</returns>
    public bool IsDefault(string renderDeviceName) {
      // Only reports whether an entry of its own exists. If DefaultVisibility is changed later, an
      // entry can equal the new default and still return false.
      return !visibility.Contains(renderDeviceName);
    }

    /// <summary>
    /// Raises the CollectionChanged event.
    /// </summary>
    /// <param name="action">The action that has taken place.</param>
    /// <param name="entry">Dictionary entry that was changed.</param>
    private void RaiseCollectionChangedEvent(CollectionChangeAction action, object entry) {
      // All event raising is suppressed while Deserializing is true.
      if (!this.Deserializing) {
        if (this.CollectionChanged != null) {
          CollectionChangeEventArgs args = new CollectionChangeEventArgs(action, entry);
          this.CollectionChanged(this, args);
        }
      }
    }

    /// <summary>
    /// Raises the CollectionChanging event.
    /// </summary>
    /// <param name="action">The action that is about to take place.</param>
    /// <param name="entry">Dictionary entry that is to be changed.</param>
    private void RaiseCollectionChangingEvent(CollectionChangeAction action, object entry) {
      if (!this.Deserializing) {
        if (this.CollectionChanging != null) {
          CollectionChangeEventArgs args = new CollectionChangeEventArgs(action, entry);
          this.CollectionChanging(this, args);
        }
      }
    }

    /// <summary>
    /// Raises the PropertyChanged event.
    /// </summary>
    /// <param name="entryName">The name of the RenderVisibility entry that has changed.</param>
    private void RaisePropertyChangedEvent(string entryName) {
      if (!this.Deserializing) {
        if (this.PropertyChanged != null) {
          System.ComponentModel.PropertyChangedEventArgs args = new System.ComponentModel.PropertyChangedEventArgs(entryName);
          this.PropertyChanged(this, args);
        }
      }
    }

    /// <summary>
    /// Raises the PropertyChanging event.
    /// </summary>
    /// <param name="entryName">The name of the RenderVisibility entry for which the property is to change.</param>
    private void RaisePropertyChangingEvent(string entryName) {
      if (!this.Deserializing) {
        if (this.PropertyChanging != null) {
          System.ComponentModel.PropertyChangedEventArgs args = new System.ComponentModel.PropertyChangedEventArgs(entryName);
          this.PropertyChanging(this, args);
        }
      }
    }

    /// <summary>
    /// Resets all visibilities for render devices to the default.
    /// </summary>
    public void ResetDefault() {
      RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, null);
      // Walks the shared device list, not this object's keys, so only entries whose names are
      // registered there are removed.
      foreach (string renderDeviceName in RenderingDevices.Devices) {
        if (!IsDefault(renderDeviceName)) {
          RaisePropertyChangingEvent(renderDeviceName);
          visibility.Remove(renderDeviceName);
          RaisePropertyChangedEvent(renderDeviceName);
        }
      }
      RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, null);
    }

    /// <summary>
    /// Sets the visibility for the specified RenderDevice to the default.
    /// </summary>
    /// <param name="renderDeviceName">The name of the the RenderDevice for which to reset its visibility to the default.</param>
    public void ResetDefault(string renderDeviceName) {
      if (visibility.Contains(renderDeviceName)) {
        // The value is captured before removal so both events carry the removed entry.
        bool entryValue = this[renderDeviceName];
        DictionaryEntry entry = new DictionaryEntry(renderDeviceName, entryValue);
        RaiseCollectionChangingEvent(CollectionChangeAction.Remove, entry);
        RaisePropertyChangingEvent(renderDeviceName);
        visibility.Remove(renderDeviceName);
        RaisePropertyChangedEvent(renderDeviceName);
        RaiseCollectionChangedEvent(CollectionChangeAction.Remove, entry);
      }
    }

    /// <summary>
    /// Serializes the object using the given archive.
    /// </summary>
    /// <param name="archive">The archive that is to be used for serialization.</param>
    [Description("Serializes the object using the given archive.")]
    public void Serialize(StructuredSerializationArchive archive) {
      archive.WriteVersion(1, 0, 0, 1);
      archive.Write(visibility.Count);
      foreach (DictionaryEntry entry in visibility) {
        // Keys are always strings here because every path that adds an entry casts or reads the
        // key as a string.
        archive.WriteHashedString(entry.Key as string);
        archive.Write((bool)entry.Value);
      }
      archive.Write(defaultVisibility);
    }

    /// <summary>
    /// Copies its entries to an Array.
    /// </summary>
    /// <param name="array">An Array that is the destination of the System.Collections.DictionaryEntry objects copied from System.Collections.IDictionary.</param>
    /// <param name="index">The zero-based index in array at which copying begins.</param>
    void ICollection.CopyTo(Array array, int index) {
      visibility.CopyTo(array, index);
    }

    /// <summary>
    /// Adds the visibility value for the given RenderDevice to the collection.
    /// </summary>
    /// <param name="key">The name of <see cref="IxdaLio.DrariRix.RenderingDevice"/> for which to add an visibility value.</param>
    /// <param name="value">The association between the <see cref="IxdaLio.DrariRix.RenderingDevice"/> and its visibility.</param>
    void IDictionary.Add(object key, object value) {
      this[(string)key] = (bool)value;
    }

    /// <summary>
    /// Removes all elements from the the System.Collections.IDictionary.
    /// </summary>
    void IDictionary.Clear() {
      // An empty collection raises no events; otherwise a single Refresh with a null entry covers
      // every removed key.
      if (this.visibility.Count > 0) {
        this.RaiseCollectionChangingEvent(CollectionChangeAction.Refresh, null);
        this.visibility.Clear();
        this.RaiseCollectionChangedEvent(CollectionChangeAction.Refresh, null);
      }
    }

    /// <summary>
    /// Determines whether the System.Collections.IDictionary contains the specific key.
    /// </summary>
    /// <param name="key">The key to locate within the System.Collections.IDictionary.</param>
    /// <returns>True if the System.Collections.IDictionary object contains an element with the key; otherwise, false.</returns>
    bool IDictionary.Contains(object key) {
      return this.visibility.Contains(key);
    }

    IDictionaryEnumerator IDictionary.GetEnumerator() {
      return this.visibility.GetEnumerator();
    }

    /// <summary>
    /// Removes the entry with the specified key from the System.Collections.IDictionary.
    /// </summary>
    /// <param name="key">The key of the element to remove.</param>
    void IDictionary.Remove(object key) {
      if (this.visibility.ContainsKey(key)) {
        string renderDeviceName = (string)key;
        // Reads the value before removal so the event carries the old entry. Unlike ResetDefault,
        // this raises only collection events, not property events.
        bool entryValue = this[renderDeviceName];
        DictionaryEntry entry = new DictionaryEntry(renderDeviceName, entryValue);
        this.RaiseCollectionChangingEvent(CollectionChangeAction.Remove, entry);
        visibility.Remove(key);
        this.RaiseCollectionChangedEvent(CollectionChangeAction.Remove, entry);
      }
    }

    /// <summary>
    /// The default visibility for the render devices. This value will be used for any device unless it has its visibility flag explicitly set by a user.
    /// </summary>
    [Description("The default visibility for the render devices. This value will be used for any device unless it has its visibility flag explicitly set by a user.")]
    public bool DefaultVisibility {
      get { return this.defaultVisibility; }
      // Only property events named "DefaultVisibility" are raised, yet the effective value changes
      // for every device without its own entry.
      set {
        if (value != this.DefaultVisibility) {
          this.RaisePropertyChangingEvent("DefaultVisibility");
          this.defaultVisibility = value;
          this.RaisePropertyChangedEvent("DefaultVisibility");
        }
      }
    }

    /// <summary>
    /// The deserializing flag for the object.
    /// </summary>
    [Browsable(false)]
    [Description("The deserializing flag for the object.")]
    public bool Deserializing {
      get { return this.deserializing; }
      set { this.deserializing = value; }
    }

    /// <summary>
    /// Gets or sets the visibility for the specified render device.
    /// </summary>
    /// <param name="renderDeviceName">The name of the <see cref="RenderingDevice"/> for which to access the visibility.</param>
    public bool this[string renderDeviceName] {
      get {
        if (this.visibility.Contains(renderDeviceName)) {
          return (bool)this.visibility[renderDeviceName];
        } else {
          return this.defaultVisibility;
        }
      } set {
        // The device is registered even when the value ends up unchanged.
        if (!RenderingDevices.Devices.Contains(renderDeviceName)) {
          RenderingDevices.Devices.Add(renderDeviceName); //directly adding to the collection will bypass any events and is intentionally done that way
        }
        // Compares with the effective value, so setting a device to the current default adds no
        // entry and raises no event. Example: default true, setting "A" to true stores nothing;
        // setting "A" to false adds an entry and raises Add.
        if (this[renderDeviceName] != value) {
          // A device with no entry of its own reports Add, and one that already has an entry
          // reports Refresh.
          bool add = !this.visibility.ContainsKey(renderDeviceName);
          DictionaryEntry entry = new DictionaryEntry(renderDeviceName, value);
          this.RaiseCollectionChangingEvent(add ? CollectionChangeAction.Add : CollectionChangeAction.Refresh, entry);
          this.RaisePropertyChangingEvent(renderDeviceName);
          this.visibility[renderDeviceName] = value;
          this.RaisePropertyChangedEvent(renderDeviceName);
          this.RaiseCollectionChangedEvent(add ? CollectionChangeAction.Add : CollectionChangeAction.Refresh, entry);
        }
      }
    }

    /// <summary>
    /// Gets the number of elements contained in this collection.
    /// </summary>
    int ICollection.Count {
      get { return this.visibility.Count; }
    }

    /// <summary>
    /// Gets a value indicating whether access to this collection is synchronized (thread safe).
    /// </summary>
    bool ICollection.IsSynchronized {
      get { return this.visibility.IsSynchronized; }
    }

    /// <summary>
    /// Gets an object that can be used to synchronize access to the <see cref="ICollection"/>.
    /// </summary>
    object ICollection.SyncRoot {
      get { return this.visibility.SyncRoot; }
    }

    /// <summary>
    /// Gets a value indicating whether the System.Collections.IDictionary object has a fixed size.
    /// </summary>
    bool IDictionary.IsFixedSize {
      get { return this.visibility.IsFixedSize; }
    }

    /// <summary>
    /// Gets a value indicating whether the System.Collections.IDictionary object is read-only.
    /// </summary>
    bool IDictionary.IsReadOnly {
      get { return this.visibility.IsReadOnly; }
    }

    /// <summary>
    /// Gets or sets the element with the specified key.
    /// </summary>
    /// <param name="key">The key of the element to get or set.</param>
    /// <returns>The visibility of the element to get or set.</returns>
    object IDictionary.this[object key] {
      // Casts throw for a non-string key. An absent key yields the default rather than null,
      // unlike a plain Hashtable.
      get { return this[(string)key]; }
      // A value that is not a bool throws on the cast.
      set { this[(string)key] = (bool)value; }
    }

    /// <summary>
    /// Gets an System.Collections.ICollection object containing the keys of the System.Collections.IDictionary object.
    /// </summary>
    ICollection IDictionary.Keys {
      get { return this.visibility.Keys; }
    }

    /// <summary>
    /// Gets an System.Collections.ICollection object containing the visibilities of the System.Collections.IDictionary object.
    /// </summary>
    ICollection IDictionary.Values {
      get { return this.visibility.Values; }
    }
  }
}
