/*
 * Keeps two spacing sizes in a property bag, one between elements and one between an element and a
 * connector line, and computes a default for either one whenever no explicit value is stored. The
 * default depends on the owning container. With no owner it is empty; otherwise the owner's page
 * picks imperial or metric templates, which are passed through the page scale and tagged with the
 * page's unit type. Serialization writes the base bag, then a version, then the owner, and
 * Deserialize reads them back in the same order.
 */
namespace IxdaLio.DrariRix
{
  using System.Collections;
  using System.ComponentModel;
  using IxdaLio.DrariRix.Geometry2D;
  using IxdaLio.Serialization;
  using IxdaLio.DrariRix.Measurement;
  using IxdaLio.DrariRix.Design;

  public sealed class Spacing : PropertyBag
  {
    /// <summary>
    /// RegisterProperty returns the hash codes that identify the two properties in the bag; static
    /// field initializers run before the static constructor body, so these codes are ready when the
    /// template instances below are filled.
    /// </summary>
    private static readonly int BetweenElementAndConnectorHashCode = PropertyBag.RegisterProperty(typeof(Spacing), "BetweenElementAndConnector", typeof(Size2D), false, true);

    private static readonly int BetweenElementsHashCode = PropertyBag.RegisterProperty(typeof(Spacing), "BetweenElements", typeof(Size2D), false, true);

    /// <summary>
    /// Template holding inch defaults, used for pages in non-metric units and when the owner has no
    /// page.
    /// </summary>
    private static Spacing ImperialDefaultValues;

    /// <summary>
    /// Container whose page decides the default units and scale; when it is null, both getters
    /// return Size2D.Empty for unset values.
    /// </summary>
    private IElementContainer owner;

    private static Hashtable propertyHashMapping;

    /// <summary>
    /// Template holding millimetre defaults, used for pages in World, Millimeter, Centimeter or
    /// Meter units.
    /// </summary>
    private static Spacing WorldDefaultValues;

    [Description("Constructor.")]
    static Spacing()
    {
      // Maps hash codes built from the name "IxdaLio.Spacing" to the hash codes of the
      // current type, so property bags saved under that name still load into the right properties.
      Spacing.propertyHashMapping = new Hashtable();

      string[] properties = new string[]{"BetweenElements", "BetweenElementAndConnector"};
      lock(propertyHashMapping)
      {
        foreach(string property in properties)
          propertyHashMapping.Add(PropertyBag.GeneratePropertyHashCode("IxdaLio.Spacing", property), PropertyBag.GeneratePropertyHashCode(typeof(Spacing), property));
      }
      // The templates have no owner, so each getter here returns Size2D.Empty; every assignment
      // therefore differs from it and is stored explicitly, which is what GetDefaultValue later
      // indexes.
      ImperialDefaultValues = new Spacing();
      ImperialDefaultValues.BetweenElements = new Size2D(new UnitInch(0.5), new UnitInch(0.5));
      ImperialDefaultValues.BetweenElementAndConnector = new Size2D(new UnitInch(0.25), new UnitInch(0.25));

      WorldDefaultValues = new Spacing();
      WorldDefaultValues.BetweenElements = new Size2D(new UnitMillimeter(15), new UnitMillimeter(15));
      WorldDefaultValues.BetweenElementAndConnector = new Size2D(new UnitMillimeter(7), new UnitMillimeter(7));
    }

    public Spacing():
      base(true)
    {
      owner = null;
    }

    public Spacing(IElementContainer container):
      base(true)
    {
      owner = container;
    }

    [Description("Constructor.")]
    private Spacing(StructuredDeserializationArchive archive):
      base(archive)
    {
    }

    [Description("Deserializes the object using the given archive.")]
    public override void Deserialize(StructuredDeserializationArchive archive)
    {
      base.Deserialize(archive);
      archive.ReadVersion(1, 0, 0, 0);
      owner = archive.ReadObject() as IElementContainer;
    }

    /// <summary>
    /// Takes the page from the owner itself, or from the owning element's page; without a page, the
    /// inch template is used with Inch as the unit and no scaling. For example, a page in
    /// Centimeter units takes the 15 mm and 7 mm template values, passes them through the page
    /// scale's ScaledToOriginal, and tags the result with Centimeter.
    /// </summary>
    private Size2D GetDefaultValue(int propertyHashCode)
    {
      if(owner == null)
        return Size2D.Empty;

      Page page = (Owner is Page)? (Owner as Page) : (Owner as Element).Page;
      bool isImperial = true;
      MeasurementUnitType destinationUnitType = MeasurementUnitType.Inch;

      if(page != null)
      {
        destinationUnitType = page.PageUnitType;
        // Only these four units choose metric templates; any other page unit keeps the imperial
        // ones.
        switch(destinationUnitType)
        {
          case MeasurementUnitType.World:
          case MeasurementUnitType.Millimeter:
          case MeasurementUnitType.Centimeter:
          case MeasurementUnitType.Meter:
            isImperial = false;
            break;
        }
      }
      Size2D defaultValue = (Size2D) ((isImperial)?ImperialDefaultValues[propertyHashCode]:WorldDefaultValues[propertyHashCode]);
      if(page != null)
        defaultValue = page.PageSize.Scale.ScaledToOriginal(defaultValue);
      defaultValue.SetUnitType(destinationUnitType);

      return defaultValue;
    }

    /// <summary>
    /// Returns a Spacing with no owner; this method does not set one.
    /// </summary>
    protected override PropertyBag InstantiateShallowCopy()
    {
      return new Spacing();
    }

    [Description("Attempts to map a hash code from an old value to a new value for fixed size property bags.")]
    protected override int MapFixedSizeHashCode(int hashCode)
    {
      // Hash codes found in the mapping table take precedence; any other code falls through to the
      // base mapping.
      lock(propertyHashMapping)
      {
        if(propertyHashMapping.ContainsKey(hashCode))
          return (int) propertyHashMapping[hashCode];
      }
      return base.MapFixedSizeHashCode(hashCode);
    }

    [Description("Serializes the object using the given archive.")]
    public override void Serialize(StructuredSerializationArchive archive)
    {
      base.Serialize(archive);
      archive.WriteVersion(1, 0, 0, 0);
      // The owner is written as an object after the base bag, so Deserialize must read the base
      // first, then the version, then the owner; an owner read back that is not an
      // IElementContainer becomes null.
      archive.WriteObject(owner);
    }

    [Description("The horizontal and vertical distance between element bounds and connector line.")]
    [Recordable(true)]
    public Size2D BetweenElementAndConnector
    {
      set
      {
        // Assigning a value equal to the computed default to an unset property stores nothing, so
        // the property keeps following the page's units and scale; once a value is stored, every
        // later assignment replaces it.
        if(Contains(BetweenElementAndConnectorHashCode) || value != BetweenElementAndConnector)
          this[BetweenElementAndConnectorHashCode] = value;
      }
      get
      {
        if(Contains(BetweenElementAndConnectorHashCode))
          return (Size2D)this[BetweenElementAndConnectorHashCode];
        return GetDefaultValue(BetweenElementAndConnectorHashCode);
      }
    }

    [Description("The horizontal and vertical distance between element bounds.")]
    [Recordable(true)]
    public Size2D BetweenElements
    {
      set
      {
        // Same rule as BetweenElementAndConnector: the default is stored only once an explicit
        // value already exists.
        if (Contains(BetweenElementsHashCode) || value != BetweenElements)
          this[BetweenElementsHashCode] = value;
      }
      get
      {
        if (Contains(BetweenElementsHashCode))
          return (Size2D)this[BetweenElementsHashCode];
        return GetDefaultValue(BetweenElementsHashCode);
      }
    }

    [Hookable(false)]
    [Recordable(false)]
    internal new IElementContainer Owner
    {
      set
      {
        owner = value;
      }
      get
      {
        return owner;
      }
    }
  }
}
