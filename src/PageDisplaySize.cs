using System;

using System.ComponentModel;
using System.Globalization;

using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
  /// <summary>
  /// Represents the size of a 2D graphical page.
  /// </summary>
  [TypeConverter(typeof(PageDisplaySizeConverter))]
  public class PageDisplaySize : ICloneable
  {
    #region Private Fields

    /// <summary>
    /// Holds an explicit size; for a preset it starts Empty and is filled from the preset table on
    /// the first read of Size.
    /// </summary>
    private Size2D size;
    /// <summary>
    /// Fixed means the size is free; any other value names a preset whose size comes from
    /// PredefinedSize.
    /// </summary>
    private PageDisplaySizeType type;

    #endregion Private Fields

    #region Private Properties

    /// <summary>
    /// Default constructor.
    /// </summary>
    private PageDisplaySize()
    {
      // Empty size with Fixed type; this constructor is private, so outside code cannot build a
      // Fixed instance without a size.
      this.size = Size2D.Empty;
      this.type = PageDisplaySizeType.Fixed;
    }

    #endregion Private Properties

    #region Private Methods

    /// <summary>
    /// Calculates the size of the presets.
    /// </summary>
    /// <returns></returns>
    private Size2D CalculateSize()
    {
      // For Fixed the stored size is returned unchanged, even when it is Empty.
      Size2D s = this.size;
      if (type != PageDisplaySizeType.Fixed)
        s = PredefinedSize(type);
      return s;
    }

    #endregion Private Methods

    #region Public Methods

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="size"></param>
    public PageDisplaySize(Size2D size)
    {
      // A size that exactly matches a preset is stored as that preset, so new PageDisplaySize(210
      // mm x 297 mm) reports A4 rather than Fixed.
      this.type = PredefinedType(size);
      this.size = size;
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="type"></param>
    public PageDisplaySize(PageDisplaySizeType type)
    {
      // Fixed has no preset size to look up, so a Fixed instance must come from the Size2D
      // constructor.
      if (type == PageDisplaySizeType.Fixed)
        throw new NotSupportedException("PageDisplaySizeType.Fixed " +
            "cannot be specified in this constructor!");
      this.type = type;
      // Left Empty so the Size getter fills it in lazily from the preset table.
      this.size = Size2D.Empty;
    }

    /// <summary>
    /// Clones the size preset.
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
      // Fixed copies the explicit size; a preset is rebuilt from its type alone, so the clone
      // starts again with an Empty cached size.
      if (this.DisplaySizeType == PageDisplaySizeType.Fixed)
        return new PageDisplaySize(this.Size);
      return new PageDisplaySize(this.DisplaySizeType);
    }

    /// <summary>
    /// Determines whether the specified object is equal to the current object.
    /// </summary>
    /// <param name="obj">The object to compare with the current object. </param>
    /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
    public override bool Equals(object obj)
    {
      if (obj == null || !(obj is PageDisplaySize))
        return false;
      // Compares through Size, so a preset compares equal whether or not its size has been read.
      return (type == ((PageDisplaySize)obj).type
          && this.Size == ((PageDisplaySize)obj).Size);
    }

    /// <summary>
    /// Provides a unique hash number for the object.
    /// </summary>
    /// <returns>A unique code for the object.</returns>
    public override int GetHashCode()
    {
      // Uses the same two values as Equals, so equal objects give equal hash codes.
      return (this.type.GetHashCode() ^ this.Size.GetHashCode());
    }

    /// <summary>
    /// Compares for equality.
    /// </summary>
    /// <param name="size1">The first PageDisplaySize object.</param>
    /// <param name="size2">The second PageDisplaySize object.</param>
    /// <returns>True if the objects are equal in value, false otherwise.</returns>
    public static bool operator ==(PageDisplaySize size1, PageDisplaySize size2)
    {
      // Two null references are equal; one null reference is never equal to a non-null one.
      return (((object)size1 == null && (object)size2 == null) ||
          ((object)size1 != null && (object)size2 != null && size1.Equals(size2)));
    }

    /// <summary>
    /// Converts this object into a Size2D object.
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    public static explicit operator Size2D(PageDisplaySize size)
    {
      return size.Size;
    }

    /// <summary>
    /// Compares for inequality.
    /// </summary>
    /// <param name="size1">The first PageDisplaySize object.</param>
    /// <param name="size2">The second PageDisplaySize object.</param>
    /// <returns>True if the objects are not equal in value, false otherwise.</returns>
    public static bool operator !=(PageDisplaySize size1, PageDisplaySize size2)
    {
      // Kept as the exact negation of operator ==, with the same null handling.
      if ((object)size1 == null && (object)size2 == null)
        return false;
      return ((object)size1 == null || (object)size2 == null || !size1.Equals(size2));
    }

    /// <summary>
    /// Parses a valueToParse of type string into object of type PageDisplaySize.
    /// </summary>
    /// <param name="valueToParse"></param>
    /// <returns></returns>
    public static PageDisplaySize Parse(string valueToParse)
    {
      return (PageDisplaySize)TypeDescriptor.GetConverter(
          typeof(PageDisplaySize)).ConvertFromString(valueToParse);
    }

    /// <summary>
    /// Parses a valueToParse of type string into object of type PageDisplaySize.
    /// </summary>
    /// <param name="valueToParse"></param>
    /// <param name="defaultUnitType"></param>
    /// <returns></returns>
    public static PageDisplaySize Parse(string valueToParse,
        MeasurementUnitType defaultUnitType)
    {
      // The default unit is set on a converter instance created for this call only.
      TypeConverter control = TypeDescriptor.GetConverter(typeof(PageDisplaySize));
      if (control is PageDisplaySizeConverter)
        control = new PageDisplaySizeConverter { DefaultUnitType = defaultUnitType };
      return (PageDisplaySize)control.ConvertFromString(valueToParse);
    }

    /// <summary>
    /// Parses a valueToParse of type string into object of type PageDisplaySize.
    /// </summary>
    /// <param name="valueToParse"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public static PageDisplaySize Parse(string valueToParse, CultureInfo culture)
    {
      return (PageDisplaySize)TypeDescriptor.GetConverter(
          typeof(PageDisplaySize)).ConvertFromString(null, culture, valueToParse);
    }

    /// <summary>
    /// Parses a valueToParse of type string into object of type PageDisplaySize.
    /// </summary>
    /// <param name="valueToParse"></param>
    /// <param name="defaultUnitType"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public static PageDisplaySize Parse(string valueToParse,
        MeasurementUnitType defaultUnitType, CultureInfo culture)
    {
      TypeConverter control = TypeDescriptor.GetConverter(typeof(PageDisplaySize));
      if (control is PageDisplaySizeConverter)
        control = new PageDisplaySizeConverter { DefaultUnitType = defaultUnitType };
      return (PageDisplaySize)control.ConvertFromString(null, culture, valueToParse);
    }

    /// <summary>
    /// Provides the Size2D given a type of preset.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static Size2D PredefinedSize(PageDisplaySizeType type)
    {
      // Each preset keeps the unit it is defined in: paper sizes measured in inches use inches,
      // and ISO and the other metric sizes use millimetres.
      switch (type)
      {
        // Fixed size has no predefined value
        case PageDisplaySizeType.Fixed:
          // Fixed sizes are free and have no table entry; callers must handle Fixed before calling
          // this method.
          throw new NotSupportedException("PageDisplaySizeType.Fixed " +
              "cannot be used as a parameter for this method");

        #region Default Sizes

        // Letter size
        case PageDisplaySizeType.Letter:
          return new Size2D(new UnitInch(8.5),
              new UnitInch(11));

        // Ledger size
        case PageDisplaySizeType.Ledger:
          return new Size2D(new UnitInch(17),
              new UnitInch(11));

        // Legal size
        case PageDisplaySizeType.Legal:
          return new Size2D(new UnitInch(8.5),
              new UnitInch(14));

        // Executive size
        case PageDisplaySizeType.Executive:
          return new Size2D(new UnitInch(7.25),
              new UnitInch(13));

        // A3
        case PageDisplaySizeType.A3:
          return new Size2D(new UnitMillimeter(297),
              new UnitMillimeter(420));

        // A4
        case PageDisplaySizeType.A4:
          return new Size2D(new UnitMillimeter(210),
              new UnitMillimeter(297));

        // A5
        case PageDisplaySizeType.A5:
          return new Size2D(new UnitMillimeter(148),
              new UnitMillimeter(210));

        // B4
        case PageDisplaySizeType.B4:
          return new Size2D(new UnitMillimeter(250),
              new UnitMillimeter(353));

        // B5
        case PageDisplaySizeType.B5:
          return new Size2D(new UnitMillimeter(176),
              new UnitMillimeter(250));

        // Folio
        case PageDisplaySizeType.Folio:
          return new Size2D(new UnitInch(8.5),
              new UnitInch(13));

        // APlus
        case PageDisplaySizeType.APlus:
          return new Size2D(new UnitMillimeter(227),
              new UnitMillimeter(356));

        // BPlus
        case PageDisplaySizeType.BPlus:
          return new Size2D(new UnitMillimeter(305),
              new UnitMillimeter(487));

        // A4Plus
        case PageDisplaySizeType.A4Plus:
          // A4Plus is narrower in height than A4 (210 x 230 mm against 210 x 297 mm).
          return new Size2D(new UnitMillimeter(210),
              new UnitMillimeter(230));

        // A3Extra
        case PageDisplaySizeType.A3Extra:
          return new Size2D(new UnitMillimeter(322),
              new UnitMillimeter(445));

        // A5Extra
        case PageDisplaySizeType.A5Extra:
          return new Size2D(new UnitMillimeter(174),
              new UnitMillimeter(235));

        //A2
        case PageDisplaySizeType.A2:
          return new Size2D(new UnitMillimeter(420),
              new UnitMillimeter(594));

        // A6
        case PageDisplaySizeType.A6:
          return new Size2D(new UnitMillimeter(105),
              new UnitMillimeter(148));

        #endregion Default Sizes

        #region Rotated Sizes

        // Letter rotated size
        case PageDisplaySizeType.LetterRotated:
          // Each rotated preset is its portrait preset with width and height swapped, for example
          // Letter 8.5 x 11 in becomes 11 x 8.5 in.
          return new Size2D(new UnitInch(11),
              new UnitInch(8.5));

        // A3 rotated size
        case PageDisplaySizeType.A3Rotated:
          return new Size2D(new UnitMillimeter(420),
              new UnitMillimeter(297));

        // A4 rotated size
        case PageDisplaySizeType.A4Rotated:
          return new Size2D(new UnitMillimeter(297),
              new UnitMillimeter(210));

        // A5 rotated size
        case PageDisplaySizeType.A5Rotated:
          return new Size2D(new UnitMillimeter(210),
              new UnitMillimeter(148));

        // A6 rotated size
        case PageDisplaySizeType.A6Rotated:
          return new Size2D(new UnitMillimeter(148),
              new UnitMillimeter(105));

          #endregion Rotated Sizes
      }
      // Reached for any enum value that has no case here, so adding a PageDisplaySizeType requires
      // adding a size case too.
      throw new NotImplementedException(string.Format("There is "
          + "no implementation for retrieval of size value for '{0}'", type.ToString()));
    }

    /// <summary>
    /// Provides the type of preset given a size.
    /// </summary>
    /// <param name="size"></param>
    /// <returns></returns>
    public static PageDisplaySizeType PredefinedType(Size2D size)
    {
      // Presets are checked in enum order and the first one whose size matches is returned;
      // equality relies on the Size2D == operator, including how it treats the units.
      Array a = Enum.GetValues(typeof(PageDisplaySizeType));
      for (int i = 0; i < a.Length; i++)
      {
        PageDisplaySizeType type = (PageDisplaySizeType)a.GetValue(i);
        // Skipped because PredefinedSize throws for Fixed.
        if (type == PageDisplaySizeType.Fixed)
          continue;
        if (PredefinedSize(type) == size)
          return type;
      }
      // No preset matched, which includes the Empty size.
      return PageDisplaySizeType.Fixed;
    }

    /// <summary>
    /// Returns a string representation of the object.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return TypeDescriptor.GetConverter(typeof(PageDisplaySize)).ConvertToString(this);
    }

    /// <summary>
    /// Returns a string representation of the object.
    /// </summary>
    /// <param name="culture"></param>
    /// <returns></returns>
    public string ToString(CultureInfo culture)
    {
      return TypeDescriptor.GetConverter(typeof(PageDisplaySize)).ConvertToString(null, culture, this);
    }

    #endregion Public Methods

    #region Public Properties

    /// <summary>
    /// Gets the type of the size preset.
    /// </summary>
    [Browsable(false)]
    public PageDisplaySizeType DisplaySizeType
    {
      get { return this.type; }
    }

    /// <summary>
    /// Gets a PageDisplaySize object that have no size.
    /// </summary>
    public static PageDisplaySize Empty
    {
      // Returns a new instance on every read, so changes to one instance cannot affect another.
      get { return new PageDisplaySize(Size2D.Empty); }
    }

    /// <summary>
    /// Gets whether the object instance represents an empty display
    /// size having no size.
    /// </summary>
    [Browsable(false)]
    public bool IsEmpty
    {
      // For a preset this reads through Size, so it reports false even before the cached size has
      // been filled in.
      get { return this.Size.IsEmpty; }
    }

    /// <summary>
    /// Gets the size value of the size preset.
    /// </summary>
    [Description("Page display size")]
    [Hookable(false)]
    public Size2D Size
    {
      get
      {
        // Lazy fill: only an Empty field is recomputed; for Fixed the result is still Empty, so
        // the check runs again on every read.
        if (this.size.IsEmpty)
          this.size = CalculateSize();
        return this.size;
      }
    }

    #endregion Public Properties
  }
}
