using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Geometry2D;

/// <summary>
/// Defines a point in two dimensional space which is described by an ordered pair of coordinates (x, y).
/// In a two dimensional space the point is defined by its "x" and "y" coordinate, where the "x" coordinate
/// specifies the horizontal distance of the point from the origin, and the "y" coordinate specifies the vertical
/// distance of the point from the origin. The origin has coordinates (0, 0).
/// Measurement values of the point coordinates are expressed in the specified unit type.
/// </summary>
[TypeConverterAttribute(typeof(Point2DConverter))]
public struct Point2D
{
    #region Static fields

    /// <summary>
    /// Describes an empty Point2D instance.
    /// </summary>
    public static readonly Point2D Empty = new Point2D(MeasurementUnit.Empty, MeasurementUnit.Empty);

    #endregion

    #region Private fields

    /// <summary>
    /// Each coordinate carries its own unit type, so x and y may differ. GetUnitType reports such a
    /// point as mixed, and SetUnitType brings both coordinates to one unit. Point2D is a struct:
    /// assignment copies it, and setting X or Y on a copy, such as one read from a property, leaves
    /// the source unchanged.
    /// </summary>
    private MeasurementUnit x;
    private MeasurementUnit y;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the Point2D structure and sets the given x and y coordinates and the specified unit type of measurement.
    /// </summary>
    /// <param name="x">The measurement unit which holds the specified value of the x coordinate</param>
    /// <param name="y">The measurement unit which holds the specified value of the y coordinate</param>
    /// <exception cref="ArgumentNullException">Throws an ArgumentNullException if the specified x or y measurement unit has a null value.</exception>
    public Point2D(IMeasurementUnit x, IMeasurementUnit y)
    {
        if (x == null)
        {
            throw new ArgumentNullException("x");
        }

        if (y == null)
        {
            throw new ArgumentNullException("y");
        }

        // Only Value and UnitType are read, into new MeasurementUnit values, so later changes to
        // the passed objects do not reach this point.
        this.x = new MeasurementUnit(x.Value, x.UnitType);
        this.y = new MeasurementUnit(y.Value, y.UnitType);
    }

    /// <summary>
    /// Initializes a new instance of the Point2D structure and sets the given x and y coordinates and the specified unit type of measurement.
    /// </summary>
    /// <param name="x">The value of the x coordinate</param>
    /// <param name="y">The value of the y coordinate</param>
    /// <param name="unitType">The unit type of measurement of the coordinates</param>
    public Point2D(double x, double y, MeasurementUnitType unitType)
    {
        this.x = new MeasurementUnit(x, unitType);
        this.y = new MeasurementUnit(y, unitType);
    }

    /// <summary>
    /// Initializes a new instance of the Point2D structure and sets the given x and y coordinates and the specified unit type of measurement.
    /// </summary>
    /// <param name="point">A 2D point structure representing an ordered pair of floating point x- and y-coordinates that define a point in a two-dimensional plane</param>
    /// <param name="unitType">The unit type of measurement of the coordinates</param>
    public Point2D(PointF point, MeasurementUnitType unitType)
    {
        x = new MeasurementUnit(point.X, unitType);
        y = new MeasurementUnit(point.Y, unitType);
    }

    /// <summary>
    /// Initializes a new instance of the Point2D structure and sets the given x and y coordinates and the specified unit type of measurement
    /// converting from pixel unit.
    /// </summary>
    /// <param name="point">A 2D point structure representing an ordered pair of floating point x- and y-coordinates that define a point in a two-dimensional plane</param>
    /// <param name="dpiX">Horizontal resolution of the display device as dot-per-inch</param>
    /// <param name="dpiY">Vertical resolution of the display device as dot-per-inch</param>
    /// <param name="unitType">The unit type of measurement of the coordinates</param>
    public Point2D(PointF point, float dpiX, float dpiY, MeasurementUnitType unitType)
    {
        // dpiX applies to x and dpiY to y, because a device may have different horizontal and
        // vertical resolutions.
        x = UnitPixel.FromPixel(point.X, dpiX, unitType);
        y = UnitPixel.FromPixel(point.Y, dpiY, unitType);
    }

    /// <summary>
    /// Initializes a new instance of the Point2D structure and sets the given x and y coordinates and the specified unit type of measurement
    /// converting from graphics unit using the specified graphics context.
    /// </summary>
    /// <param name="point">A 2D point structure representing an ordered pair of floating point x- and y-coordinates that define a point in a two-dimensional plane</param>
    /// <param name="graphics">Graphics context used to get source unit conversion factor and optional fallback display resolution</param>
    /// <param name="unitType">The unit type of measurement of the coordinates</param>
    /// <exception cref="ArgumentNullException">Throws an ArgumentNullException if the specified graphics context is null.</exception>
    public Point2D(PointF point, Graphics graphics, MeasurementUnitType unitType)
    {
        if (graphics == null)
        {
            throw new ArgumentNullException("graphics");
        }

        // Convert from pixel
        if (graphics.PageUnit == GraphicsUnit.Pixel)
        {
            // In pixel page units the dpi values of the graphics decide the size of a pixel. Other
            // page units are converted through the graphics context's own unit.
            x = UnitPixel.FromPixel(point.X, graphics.DpiX, unitType);
            y = UnitPixel.FromPixel(point.Y, graphics.DpiY, unitType);
        }
        else
        {
            x = new MeasurementUnit(MeasurementUnit.ConvertFromGraphicsUnitValue(point.X, graphics, unitType), unitType);
            y = new MeasurementUnit(MeasurementUnit.ConvertFromGraphicsUnitValue(point.Y, graphics, unitType), unitType);
        }
    }

    /// <summary>
    /// Initializes a new instance of the Point2D structure using a size instance.
    /// </summary>
    /// <param name="size">A 2D size structure</param>
    public Point2D(Size2D size)
    {
        // The size's width becomes x and its height becomes y, each keeping its own unit.
        x = size.Width;
        y = size.Height;
    }
    #endregion
    #region Properties

    /// <summary>
    /// Gets a value indicating whether the point is empty.
    /// </summary>
    [Browsable(false)]
    public bool IsEmpty
    {
        // Both coordinates must be empty; a point with only one empty coordinate is not empty.
        get { return x.IsEmpty && y.IsEmpty; }
    }

    /// <summary>
    /// Gets or sets the X component of the point.
    /// </summary>
    [Description("X component of the point")]
    public MeasurementUnit X
    {
        get { return x; }
        set { x = value; }
    }

    /// <summary>
    /// Gets or sets the Y coordinate of the point.
    /// </summary>
    [Description("Y component of the point")]
    public MeasurementUnit Y
    {
        get { return y; }
        set { y = value; }
    }

    #endregion
    #region Methods

    /// <summary>
    /// Converts the structure into a point.
    /// </summary>
    /// <param name="unitType">The unit type of measurement expressing the target value</param>
    /// <returns>Converted value</returns>
    public PointF ToPointF(MeasurementUnitType unitType)
    {
        // Each coordinate is converted to unitType on its own, so even a mixed-unit point yields a
        // PointF in one unit. The values are narrowed to float.
        return new PointF((float)MeasurementUnit.ConvertValue(x, unitType), (float)MeasurementUnit.ConvertValue(y, unitType));
    }

    /// <summary>
    /// Converts the structure into a point converting into pixel unit of measurement.
    /// </summary>
    /// <param name="dpiX">Horizontal resolution of the display device as dot-per-inch</param>
    /// <param name="dpiY">Vertical resolution of the display device as dot-per-inch</param>
    /// <returns>Converted point</returns>
    public PointF ToPointF(float dpiX, float dpiY)
    {
        return new PointF((float)UnitPixel.ToPixel(x, dpiX).Value, (float)UnitPixel.ToPixel(y, dpiY).Value);
    }

    /// <summary>
    /// Converts the structure into a point using the dpi information in the specified graphics context if necessary.
    /// </summary>
    /// <param name="graphics">Graphics context used to get target unit conversion factor and fallback display resolution</param>
    /// <returns>Converted point</returns>
    public PointF ToPointF(Graphics graphics)
    {
        if (graphics == null)
        {
            throw new ArgumentNullException("graphics");
        }

        // Convert to pixel
        if (graphics.PageUnit == GraphicsUnit.Pixel)
        {
            // In pixel page units the dpi overload is used, with the device's own dpi for each
            // axis.
            return ToPointF(graphics.DpiX, graphics.DpiY);
        }

        return new PointF((float)MeasurementUnit.ConvertToGraphicsUnitValue(x, graphics), (float)MeasurementUnit.ConvertToGraphicsUnitValue(y, graphics));
    }

    /// <summary>
    /// Gets the unit type of measurement of the point.
    /// </summary>
    /// <returns>The unit type of measurement of the point</returns>
    public MeasurementUnitType GetUnitType()
    {
        bool mixed;
        return GetUnitType(out mixed);
    }

    /// <summary>
    /// Gets the unit type of measurement of the point and sets it in the "mixed" out parameter
    /// if it is different for the point coordinates.
    /// </summary>
    public MeasurementUnitType GetUnitType(out bool mixed)
    {
        // The unit of x is used unless x is empty, in which case y's unit is used. Mixed is set
        // only when a non-empty coordinate has a different unit. For example, x = 10 mm with y
        // empty gives Millimeter and not mixed. Both coordinates empty gives y's unit and not
        // mixed.
        MeasurementUnitType unitType = MeasurementUnitType.Millimeter;
        if (!x.IsEmpty)
        {
            unitType = x.UnitType;
        }
        else
        {
            unitType = y.UnitType;
        }

        if ((!x.IsEmpty && unitType != x.UnitType) || (!y.IsEmpty && unitType != y.UnitType))
        {
            mixed = true;
            return unitType;
        }

        mixed = false;
        return unitType;
    }

    /// <summary>
    /// Sets the unit type of measurement of the point.
    /// It is important set the same unit type of measurement of the point, otherwise operations like transformation could generate wrong results.
    /// </summary>
    /// <param name="unitType">The unit type of measurement to set</param>
    public void SetUnitType(MeasurementUnitType unitType)
    {
        // Only a coordinate whose unit differs is converted. Its value is recalculated so the
        // position stays the same, just expressed in the new unit.
        if (x.UnitType != unitType)
        {
            x = new MeasurementUnit(MeasurementUnit.ConvertValue(x, unitType), unitType);
        }

        if (y.UnitType != unitType)
        {
            y = new MeasurementUnit(MeasurementUnit.ConvertValue(y, unitType), unitType);
        }
    }

    /// <summary>
    /// Offsets the point by the specified offset in both coordinates.
    /// </summary>
    /// <param name="offsetValue">Offset value</param>
    public void Offset(Point2D offsetValue)
    {
        // Offset point
        x = x.AddValue(offsetValue.x);
        y = y.AddValue(offsetValue.y);
    }

    /// <summary>
    /// Converts a string into a point.
    /// </summary>
    /// <param name="valueToParse">String to convert</param>
    /// <returns>Converted point</returns>
    public static Point2D Parse(string valueToParse)
    {
        return (Point2D)TypeDescriptor.GetConverter(typeof(Point2D)).ConvertFromString(valueToParse);
    }

    /// <summary>
    /// Converts a string into a point and sets default unit of measurement if not specified.
    /// </summary>
    /// <param name="valueToParse">String to convert</param>
    /// <param name="defaultUnitType">Default unit of measurement</param>
    /// <returns>Converted point</returns>
    public static Point2D Parse(string valueToParse, MeasurementUnitType defaultUnitType)
    {
        TypeConverter converter = TypeDescriptor.GetConverter(typeof(Point2D));
        // DefaultUnitType is set only when the registered converter is a Point2DConverter, and
        // applies to coordinates given without a unit. Any other converter parses without it.
        if (converter is Point2DConverter)
        {
            converter = new Point2DConverter { DefaultUnitType = defaultUnitType };
        }

        return (Point2D)converter.ConvertFromString(valueToParse);
    }

    /// <summary>
    /// Converts a string into a point using the specified information about the format
    /// of the string and the way to convert the coordinates expressions.
    /// </summary>
    /// <param name="valueToParse">String to convert</param>
    /// <param name="culture">Culture information</param>
    /// <returns>Converted point</returns>
    public static Point2D Parse(string valueToParse, CultureInfo culture)
    {
        // The culture decides the number format used when reading the coordinates.
        return (Point2D)TypeDescriptor.GetConverter(typeof(Point2D)).ConvertFromString(null, culture, valueToParse);
    }

    /// <summary>
    /// Converts a string into a point using the specified information about the format
    /// the current native language support, the way to convert the coordinates expressions
    /// and sets default unit of measurement if not specified.
    /// </summary>
    /// <param name="valueToParse">String to convert</param>
    /// <param name="defaultUnitType">Default unit of measurement</param>
    /// <param name="culture">Culture information</param>
    /// <returns>Converted point</returns>
    public static Point2D Parse(string valueToParse, MeasurementUnitType defaultUnitType, CultureInfo culture)
    {
        TypeConverter converter = TypeDescriptor.GetConverter(typeof(Point2D));
        if (converter is Point2DConverter)
        {
            converter = new Point2DConverter { DefaultUnitType = defaultUnitType };
        }

        return (Point2D)converter.ConvertFromString(null, culture, valueToParse);
    }

    /// <summary>
    /// Tests if the object is equivalent to the current instance.
    /// </summary>
    /// <param name="obj">Value to compare</param>
    /// <returns>true if the object is a the same as the current instance; otherwise, false</returns>
    public override bool Equals(object obj)
    {
        // Check the object is not null
        if (obj != null)
        {
            if (obj is Point2D)
            {
                // Each coordinate is compared only with the same axis of the other point, through
                // MeasurementUnit.Equals. A null or non-Point2D object is never equal.
                return x.Equals(((Point2D)obj).x) && y.Equals(((Point2D)obj).y);
            }
        }

        return false;
    }

    /// <summary>
    /// Gets the hash code for the point.
    /// </summary>
    /// <returns>Hash code for the point</returns>
    public override int GetHashCode()
    {
        // XOR is symmetric, so (a, b) and (b, a) share a hash code. Points that are equal by
        // Equals still always hash alike.
        return x.GetHashCode() ^ y.GetHashCode();
    }

    /// <summary>
    /// Converts the structure into a string.
    /// </summary>
    /// <returns>Converted string</returns>
    public override string ToString()
    {
        // The text form comes from the Point2DConverter named in the attribute on this type.
        return TypeDescriptor.GetConverter(typeof(Point2D)).ConvertToString(this);
    }

    /// <summary>
    /// Converts the structure into a string using information about the format
    /// the current native language support and the way to convert the coordinates expressions.
    /// </summary>
    /// <param name="culture">Culture information</param>
    /// <returns>Converted string</returns>
    public string ToString(CultureInfo culture)
    {
        return TypeDescriptor.GetConverter(typeof(Point2D)).ConvertToString(null, culture, this);
    }

    /// <summary>
    /// Equality operator.
    /// </summary>
    /// <param name="point1">First point to compare</param>
    /// <param name="point2">Second point to compare</param>
    /// <returns>true if point1 and point2 are identical; otherwise, false</returns>
    public static bool operator ==(Point2D point1, Point2D point2)
    {
        // If both are null or both same instance return true
        if (point1 == null && point2 == null)
        {
            return true;
        }

        return (point1 != null && point2 != null && point1.Equals(point2));
    }

    /// <summary>
    /// Inequality operator.
    /// </summary>
    /// <param name="point1">First point to compare</param>
    /// <param name="point2">Second point to compare</param>
    /// <returns>true if point1 and point two are different; otherwise, false</returns>
    public static bool operator !=(Point2D point1, Point2D point2)
    {
        // If both are null, or both are same instance return false
        if (point1 == null && point2 == null)
        {
            return false;
        }

        return (point1 == null || point2 == null || !point1.Equals(point2));
    }

    /// <summary>
    /// Unary negation of a point.
    /// </summary>
    /// <param name="point">Point from which changing sign</param>
    /// <returns>Point with changed sign</returns>
    public static Point2D operator -(Point2D point)
    {
        // Negation and arithmetic work coordinate by coordinate through the MeasurementUnit
        // operators. The results pass through the IMeasurementUnit constructor and are copied
        // there.
        return new Point2D(-point.x, -point.y);
    }

    /// <summary>
    /// Subtraction operator for point.
    /// </summary>
    /// <param name="point1">Left hand side operand</param>
    /// <param name="point2">Right hand side operand</param>
    /// <returns>Result of subtraction</returns>
    public static Point2D operator -(Point2D point1, Point2D point2)
    {
        // x is combined only with x and y only with y.
        return new Point2D(point1.x - point2.x, point1.y - point2.y);
    }

    /// <summary>
    /// Addition operator for point.
    /// </summary>
    /// <param name="point1">Left hand side operand</param>
    /// <param name="point2">Right hand side operand</param>
    /// <returns>Point with the sum of the numerical parts of left hand side point and right hand side point</returns>
    public static Point2D operator +(Point2D point1, Point2D point2)
    {
        return new Point2D(point1.x + point2.x, point1.y + point2.y);
    }

    #endregion
}
