using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Geometry2D;

/// <summary>
/// Defines a size in two dimensional space, described by a width and a height.
/// Measurement values of the width and height are expressed in the specified unit type.
/// </summary>
[TypeConverterAttribute(typeof(ExpandableSize2DConverter))]
public struct Size2D
{
    #region Static fields

    /// <summary>
    /// Describes an empty Size2D instance.
    /// </summary>
    public static readonly Size2D Empty = new Size2D(MeasurementUnit.Empty, MeasurementUnit.Empty);

    #endregion

    #region Private fields

    /// <summary>
    /// Width and height each carry their own unit type, as the coordinates of a Point2D do.
    /// </summary>
    private MeasurementUnit width;
    private MeasurementUnit height;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the Size2D structure with the given width and height.
    /// </summary>
    /// <param name="width">The measurement unit which holds the width</param>
    /// <param name="height">The measurement unit which holds the height</param>
    /// <exception cref="ArgumentNullException">Throws an ArgumentNullException if the specified width or height has a null value.</exception>
    public Size2D(IMeasurementUnit width, IMeasurementUnit height)
    {
        if (width == null)
        {
            throw new ArgumentNullException("width");
        }

        if (height == null)
        {
            throw new ArgumentNullException("height");
        }

        this.width = new MeasurementUnit(width.Value, width.UnitType);
        this.height = new MeasurementUnit(height.Value, height.UnitType);
    }

    /// <summary>
    /// Initializes a new instance of the Size2D structure with the given width and height in the specified unit type.
    /// </summary>
    /// <param name="width">The value of the width</param>
    /// <param name="height">The value of the height</param>
    /// <param name="unitType">The unit type of measurement of the values</param>
    public Size2D(double width, double height, MeasurementUnitType unitType)
    {
        this.width = new MeasurementUnit(width, unitType);
        this.height = new MeasurementUnit(height, unitType);
    }

    /// <summary>
    /// Initializes a new instance of the Size2D structure from a floating point size in the specified unit type.
    /// </summary>
    /// <param name="size">The size</param>
    /// <param name="unitType">The unit type of measurement of the size</param>
    public Size2D(SizeF size, MeasurementUnitType unitType)
    {
        width = new MeasurementUnit(size.Width, unitType);
        height = new MeasurementUnit(size.Height, unitType);
    }

    /// <summary>
    /// Initializes a new instance of the Size2D structure from an integer size in the specified unit type.
    /// </summary>
    /// <param name="size">The size</param>
    /// <param name="unitType">The unit type of measurement of the size</param>
    public Size2D(Size size, MeasurementUnitType unitType)
    {
        width = new MeasurementUnit(size.Width, unitType);
        height = new MeasurementUnit(size.Height, unitType);
    }

    /// <summary>
    /// Initializes a new instance of the Size2D structure from a size in pixels.
    /// </summary>
    /// <param name="size">The size in pixels</param>
    /// <param name="dpiX">Horizontal resolution of the display device as dot-per-inch</param>
    /// <param name="dpiY">Vertical resolution of the display device as dot-per-inch</param>
    /// <param name="unitType">The unit type of measurement of the size</param>
    public Size2D(SizeF size, float dpiX, float dpiY, MeasurementUnitType unitType)
    {
        width = UnitPixel.FromPixel(size.Width, dpiX, unitType);
        height = UnitPixel.FromPixel(size.Height, dpiY, unitType);
    }

    /// <summary>
    /// Initializes a new instance of the Size2D structure from a size in the units of the graphics context.
    /// </summary>
    /// <param name="size">The size in graphics units</param>
    /// <param name="graphics">Graphics context giving the source unit and resolution</param>
    /// <param name="unitType">The unit type of measurement of the size</param>
    /// <exception cref="ArgumentNullException">Throws an ArgumentNullException if the specified graphics context is null.</exception>
    public Size2D(SizeF size, Graphics graphics, MeasurementUnitType unitType)
    {
        if (graphics == null)
        {
            throw new ArgumentNullException("graphics");
        }

        if (graphics.PageUnit == GraphicsUnit.Pixel)
        {
            width = UnitPixel.FromPixel(size.Width, graphics.DpiX, unitType);
            height = UnitPixel.FromPixel(size.Height, graphics.DpiY, unitType);
        }
        else
        {
            width = new MeasurementUnit(MeasurementUnit.ConvertFromGraphicsUnitValue(size.Width, graphics, unitType), unitType);
            height = new MeasurementUnit(MeasurementUnit.ConvertFromGraphicsUnitValue(size.Height, graphics, unitType), unitType);
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets a value indicating whether the size is empty: both width and height are zero.
    /// </summary>
    [Browsable(false)]
    public bool IsEmpty
    {
        get { return width.IsEmpty && height.IsEmpty; }
    }

    /// <summary>
    /// Gets or sets the width.
    /// </summary>
    [Description("Width of the size")]
    public MeasurementUnit Width
    {
        get { return width; }
        set { width = value; }
    }

    /// <summary>
    /// Gets or sets the height.
    /// </summary>
    [Description("Height of the size")]
    public MeasurementUnit Height
    {
        get { return height; }
        set { height = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Converts the structure into a floating point size in the specified unit type.
    /// </summary>
    /// <param name="unitType">The unit type of measurement of the result</param>
    /// <returns>Converted size</returns>
    public SizeF ToSizeF(MeasurementUnitType unitType)
    {
        return new SizeF((float)MeasurementUnit.ConvertValue(width, unitType), (float)MeasurementUnit.ConvertValue(height, unitType));
    }

    /// <summary>
    /// Converts the structure into a size in pixels.
    /// </summary>
    /// <param name="dpiX">Horizontal resolution of the display device as dot-per-inch</param>
    /// <param name="dpiY">Vertical resolution of the display device as dot-per-inch</param>
    /// <returns>Converted size</returns>
    public SizeF ToSizeF(float dpiX, float dpiY)
    {
        return new SizeF((float)UnitPixel.ToPixel(width, dpiX).Value, (float)UnitPixel.ToPixel(height, dpiY).Value);
    }

    /// <summary>
    /// Converts the structure into a size in the units of the graphics context.
    /// </summary>
    /// <param name="graphics">Graphics context giving the target unit and resolution</param>
    /// <returns>Converted size</returns>
    public SizeF ToSizeF(Graphics graphics)
    {
        if (graphics == null)
        {
            throw new ArgumentNullException("graphics");
        }

        if (graphics.PageUnit == GraphicsUnit.Pixel)
        {
            return ToSizeF(graphics.DpiX, graphics.DpiY);
        }

        return new SizeF((float)MeasurementUnit.ConvertToGraphicsUnitValue(width, graphics), (float)MeasurementUnit.ConvertToGraphicsUnitValue(height, graphics));
    }

    /// <summary>
    /// Gets the unit type of measurement of the size.
    /// </summary>
    /// <returns>The unit type of measurement of the size</returns>
    public MeasurementUnitType GetUnitType()
    {
        bool mixed;
        return GetUnitType(out mixed);
    }

    /// <summary>
    /// Gets the unit type of measurement of the size and sets "mixed" if width and height use different unit types.
    /// </summary>
    public MeasurementUnitType GetUnitType(out bool mixed)
    {
        // As for Point2D: the width's unit is used unless the width is empty, and only a non-empty
        // value with another unit makes the size mixed.
        MeasurementUnitType unitType;
        if (!width.IsEmpty)
        {
            unitType = width.UnitType;
        }
        else
        {
            unitType = height.UnitType;
        }

        mixed = (!width.IsEmpty && unitType != width.UnitType) || (!height.IsEmpty && unitType != height.UnitType);
        return unitType;
    }

    /// <summary>
    /// Sets the unit type of measurement of the size, converting the values so the size stays the same.
    /// </summary>
    /// <param name="unitType">The unit type of measurement to set</param>
    public void SetUnitType(MeasurementUnitType unitType)
    {
        if (width.UnitType != unitType)
        {
            width = new MeasurementUnit(MeasurementUnit.ConvertValue(width, unitType), unitType);
        }

        if (height.UnitType != unitType)
        {
            height = new MeasurementUnit(MeasurementUnit.ConvertValue(height, unitType), unitType);
        }
    }

    /// <summary>
    /// Converts a string into a size, using the specified default unit type for values given without a unit.
    /// </summary>
    /// <param name="valueToParse">String to convert</param>
    /// <param name="defaultUnitType">Default unit of measurement</param>
    /// <param name="culture">Culture information</param>
    /// <returns>Converted size</returns>
    public static Size2D Parse(string valueToParse, MeasurementUnitType defaultUnitType, CultureInfo culture)
    {
        TypeConverter converter = TypeDescriptor.GetConverter(typeof(Size2D));
        if (converter is Size2DConverter)
        {
            converter = new Size2DConverter { DefaultUnitType = defaultUnitType };
        }

        return (Size2D)converter.ConvertFromString(null, culture, valueToParse);
    }

    /// <summary>
    /// Tests if the object is equivalent to the current instance.
    /// </summary>
    /// <param name="obj">Value to compare</param>
    /// <returns>true if the object is a size equal to the current instance; otherwise, false</returns>
    public override bool Equals(object obj)
    {
        if (obj is Size2D)
        {
            return width.Equals(((Size2D)obj).width) && height.Equals(((Size2D)obj).height);
        }

        return false;
    }

    /// <summary>
    /// Gets the hash code for the size.
    /// </summary>
    /// <returns>Hash code for the size</returns>
    public override int GetHashCode()
    {
        return width.GetHashCode() ^ height.GetHashCode();
    }

    /// <summary>
    /// Converts the structure into a string.
    /// </summary>
    /// <returns>Converted string</returns>
    public override string ToString()
    {
        return TypeDescriptor.GetConverter(typeof(Size2D)).ConvertToString(this);
    }

    /// <summary>
    /// Converts the structure into a string using the specified culture.
    /// </summary>
    /// <param name="culture">Culture information</param>
    /// <returns>Converted string</returns>
    public string ToString(CultureInfo culture)
    {
        return TypeDescriptor.GetConverter(typeof(Size2D)).ConvertToString(null, culture, this);
    }

    /// <summary>
    /// Equality operator.
    /// </summary>
    public static bool operator ==(Size2D size1, Size2D size2)
    {
        return size1.Equals(size2);
    }

    /// <summary>
    /// Inequality operator.
    /// </summary>
    public static bool operator !=(Size2D size1, Size2D size2)
    {
        return !size1.Equals(size2);
    }

    /// <summary>
    /// Unary negation of a size.
    /// </summary>
    public static Size2D operator -(Size2D size)
    {
        return new Size2D(-size.width, -size.height);
    }

    /// <summary>
    /// Subtraction operator: width from width and height from height.
    /// </summary>
    public static Size2D operator -(Size2D size1, Size2D size2)
    {
        return new Size2D(size1.width - size2.width, size1.height - size2.height);
    }

    /// <summary>
    /// Addition operator: width to width and height to height.
    /// </summary>
    public static Size2D operator +(Size2D size1, Size2D size2)
    {
        return new Size2D(size1.width + size2.width, size1.height + size2.height);
    }

    /// <summary>
    /// Converts a size to a point: the width becomes x and the height becomes y.
    /// </summary>
    public static implicit operator Point2D(Size2D size)
    {
        return new Point2D(size);
    }

    /// <summary>
    /// Converts a point to a size: x becomes the width and y becomes the height.
    /// </summary>
    public static implicit operator Size2D(Point2D point)
    {
        return new Size2D(point.X, point.Y);
    }

    #endregion
}
