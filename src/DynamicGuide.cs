namespace IxdaLio.DrariRix
{
  using IxdaLio.Serialization;
  using IxdaLio.DrariRix.Design;
  using IxdaLio.DrariRix.Measurement;
  using System;
  using System.Collections;
  using System.Drawing;

  /// <summary>
  /// Represents a dynamic guide that is visible only when some of its elements is visible.
  /// </summary>
  [System.ComponentModel.TypeConverter(typeof(StaticNameObjectConverter))]
  [PropertyGridFriendlyTypeName("DynamicGuide")]
  public sealed class DynamicGuide : Guide, ICloneable, IInlineSerialization
  {
    /// <summary>
    /// Initializing constructor.
    /// </summary>
    public DynamicGuide()
    {
      // Keys and values are the same element, so the table acts as a set with no duplicates.
      elements = new Hashtable();
    }

    /// <summary>
    /// Deserialization constructor.
    /// </summary>
    [System.ComponentModel.Description("Deserialization constructor.")]
    private DynamicGuide(StructuredDeserializationArchive archive) : base(archive)
    {
      // The table must exist before Deserialize fills it.
      elements = new Hashtable();
    }

    /// <summary>
    /// Initializing constructor.
    /// </summary>
    /// <param name="element">The first element for which this guide is defined.</param>
    /// <param name="location">The location of the guide.</param>
    /// <exception cref="ArgumentNullException">Thrown when the elemet supplied is null.</exception>
    public DynamicGuide(Element element, IMeasurementUnit location) : base(location, DynamicGuideColor, false)
    {
      elements = new Hashtable();

      // The null check comes after the table is created, so the field is set even when the
      // constructor throws.
      if (element == null)
      {
        throw new ArgumentNullException("element");
      }

      // Indexer assignment rather than Add, so adding the same element twice causes no error.
      elements[element] = element;
    }

    /// <summary>
    /// Initializing constructor.
    /// </summary>
    /// <param name="element">The first element for which this guide is defined.</param>
    /// <param name="location">The location of the guide.</param>
    /// <param name="color">Color of the guide.</param>
    /// <exception cref="ArgumentNullException">Thrown when the elemet supplied is null.</exception>
    public DynamicGuide(Element element, IMeasurementUnit location, Color color) : base(location, color, false)
    {
      elements = new Hashtable();

      if (element == null)
      {
        throw new ArgumentNullException("element");
      }

      elements[element] = element;
    }

    /// <summary>
    /// Adds a new element to the set of elements that this guide has.
    /// </summary>
    /// <param name="element">Element to add to the set of elements that this guide has.</param>
    public void AddElement(Element element)
    {
      if (element == null)
      {
        throw new ArgumentNullException("element");
      }

      elements[element] = element;
    }

    /// <summary>
    /// Creates a new object that is a copy of this object.
    /// </summary>
    public override object Clone()
    {
      // Uses the parameterless constructor, so base settings other than location, color and
      // visibility are not copied.
      DynamicGuide guide = new DynamicGuide();

      guide.Location = Location;
      guide.Color = Color;
      guide.AlwaysVisible = AlwaysVisible;

      // The clone holds the same element references in a new table, so later changes to either set
      // do not affect the other.
      foreach (DictionaryEntry rec in elements)
      {
        guide.elements.Add(rec.Key, rec.Value);
      }

      return (guide);
    }

    /// <summary>
    /// Checks whether this guide is valid for a given element.
    /// </summary>
    /// <param name="element">Element to check the application of this guide on.</param>
    /// <returns>True if this guide is defined for the provdided element, false otherwise.</returns>
    /// <exception cref="ArgumentNullException">Thrown when the elemet supplied is null.</exception>
    public bool DefinedForElement(Element element)
    {
      if (element == null)
      {
        throw new ArgumentNullException("element");
      }

      return (elements.Contains(element));
    }

    /// <summary>
    /// Deserializes the object using the given archive.
    /// </summary>
    [System.ComponentModel.Description("Deserializes the object using the given archive.")]
    public override void Deserialize(StructuredDeserializationArchive archive)
    {
      base.Deserialize(archive);

      archive.ReadVersion(1, 0, 0, 0);
      // Clears the set first so deserializing an existing guide replaces its elements instead of
      // merging them.
      elements.Clear();

      int elementsCount = archive.ReadInt32();
      for (int i = 0; i < elementsCount; i++)
      {
        // Each key is stored as an object reference and is not checked as an Element here.
        object key = archive.ReadObject();

        elements[key] = key;
      }
    }

    /// <summary>
    /// Returns the number of elements that this guide supports.
    /// </summary>
    /// <returns>Returns the number of elements that this guide supports.</returns>
    public int GetElementCount()
    {
      return (elements.Count);
    }

    /// <summary>
    /// Removes an element from the set of elements that this guide supports.
    /// </summary>
    /// <param name="element">Element to remove from the set of elements that this guide supports.</param>
    /// <returns>True if this guide has any elements left in the set of elements, false otherwise.</returns>
    /// <exception cref="ArgumentNullException">Thrown when the elemet supplied is null.</exception>
    public bool RemoveElement(Element element)
    {
      if (element == null)
      {
        throw new ArgumentNullException("element");
      }

      elements.Remove(element);
      // Returns false when the set becomes empty, including when the element was not present.
      return (elements.Count > 0);
    }

    /// <summary>
    /// Resets the color of the DynamicGuide.
    /// </summary>
    public override void ResetColor()
    {
      Color = DynamicGuideColor;
    }

    /// <summary>
    /// Serializes the object using the given archive.
    /// </summary>
    [System.ComponentModel.Description("Serializes the object using the given archive.")]
    public override void Serialize(StructuredSerializationArchive archive)
    {
      base.Serialize(archive);
      archive.WriteVersion(1, 0, 0, 0);

      int elementsCount = elements.Count;
      archive.Write(elementsCount);
      // Only the keys are written, since each value is the same object as its key.
      foreach (object element in elements.Keys)
      {
        archive.WriteObject(element);
      }
    }

    /// <summary>
    /// Default color for dynamic guides.
    /// </summary>
    public static Color DynamicGuideColor = Color.FromArgb(128, Color.Gray);

    /// <summary>
    /// A set of elements for which this guide is defined; DefinedForElement tests membership by
    /// key.
    /// </summary>
    private Hashtable elements;
  }
}
