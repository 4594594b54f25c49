using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using IxdaLio.DrariRix.Design;

namespace IxdaLio.DrariRix.Measurement
{
	/// <summary>
	/// Symbolizes a pixel length.
	/// </summary>
	[TypeConverter(typeof(UnitPixelConverter))]
	public struct UnitPixel : IComparable
	{
		#region CONST
		/// <summary>
		/// Epsilon is used to determine if two floating point values are considered equal.
		/// We can't compare floating point values with straight equality tests due to 
		/// floating point rounding errors.
		/// </summary>
		public const double Epsilon = 0.0009999;
		#endregion

		#region Static Members
		/// <summary>
		/// Shared static measurement with unit value of 0.0
		/// </summary>
		public static readonly UnitPixel Empty = new UnitPixel(0.0);

		/// <summary>
		/// Holds the horizontal output device resolution to avoid querying it over and over again.
		/// </summary>
		private static float primaryOutputDeviceDpiX = -1;

		/// <summary>
		/// Holds the vertical output device resolution to avoid querying it over and over again.
		/// </summary>
		private static float primaryOutputDeviceDpiY = -1;
		#endregion

		#region Variables
		/// <summary>
		/// The physical unit value
		/// </summary>
		private double unitValue;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the UnitPixel class.
		/// </summary>
		/// <param name="unitValue">Value in this unit.</param>
		public UnitPixel(double unitValue)
		{
			this.unitValue = unitValue;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the horizontal resolution of the output device for a Graphics object.
		/// </summary>
		public static float PrimaryOutputDeviceDpiX
		{
			// -1 marks the resolution as not yet queried, so the first read of either property
			// fills both fields in one query.
			get
			{
				// Determine pixel resolution if not done so far
				if (primaryOutputDeviceDpiX == -1)
				{
					// Both X and Y are filled together here, so the Y getter will not query again
					// after this.
					DeterminePrimaryOutputDeviceDpi();
				}
				return primaryOutputDeviceDpiX;
			}
		}


		/// <summary>
		/// Gets the vertical resolution of the output device for a Graphics object.
		/// </summary>
		public static float PrimaryOutputDeviceDpiY
		{
			get
			{
				// Determine pixel resolution if not done so far
				if (primaryOutputDeviceDpiY == -1)
				{
					DeterminePrimaryOutputDeviceDpi();
				}
				return primaryOutputDeviceDpiY;
			}
		}

		/// <summary>
		/// Gets or sets the value in pixel.
		/// </summary>
		[Browsable(false)]
		public double Value
		{
			get { return unitValue; }
			set { unitValue = value; }
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Queries a Graphics object for the horizontal and vertical resolution and stores them to field variables.
		/// </summary>
		private static void DeterminePrimaryOutputDeviceDpi()
		{
			// Read horizontal and vertical resolution
			using (Bitmap bmp = new Bitmap(5, 5))
			using (Graphics graphics = Graphics.FromImage(bmp))
			{
				// Both values come from a Graphics made for a new in-memory Bitmap, not from a
				// printer or a particular window. This is the resolution the Bitmap was created
				// with.
				primaryOutputDeviceDpiX = graphics.DpiX;
				primaryOutputDeviceDpiY = graphics.DpiY;
			}
		}

		/// <summary>
		/// Converts the specified unit to pixel unit. The unit parameter defines which unit should be converted.
		/// </summary>
		/// <param name="unit">Unit to convert</param>
		/// <param name="dpi">Resolution to use for conversion</param>
		/// <returns>Value in pixel units.</returns>
		public static UnitPixel ToPixel(IMeasurementUnit unit, float dpi)
		{
			// The IMeasurementUnit does the conversion; this only wraps the resulting pixel count.
			return new UnitPixel(unit.GetPixel(dpi));
		}

		/// <summary>
		/// Converts the specified unit to pixel unit. The unit parameter defines which unit should be converted.
		/// </summary>
		/// <param name="unit">Unit to convert</param>
		/// <returns>Value in pixel units.</returns>
		public static UnitPixel ToPixel(IMeasurementUnit unit)
		{
			// Only the horizontal resolution is used. Vertical lengths converted through this
			// overload are also scaled by DpiX.
			return UnitPixel.ToPixel(unit, UnitPixel.PrimaryOutputDeviceDpiX);
		}

		/// <summary>
		/// Converts the specified pixel value to a new measurement unit object.
		/// </summary>
		/// <param name="unitValue">Pixel value to convert</param>
		/// <param name="dpi">Resolution to use for conversion</param>
		/// <param name="unitTypeConvertTo">Units to which value should be converted to</param>
		/// <returns>Value in the requested unit representation.</returns>
		public static MeasurementUnit FromPixel(double unitValue, float dpi, MeasurementUnitType unitTypeConvertTo)
		{
			// The value 0 is overwritten at once by SetPixel; only the unit type matters here.
			MeasurementUnit unit = new MeasurementUnit(0, unitTypeConvertTo);
			unit.SetPixel(unitValue, dpi);
			return unit;
		}

		/// <summary>
		/// Converts the specified pixel value to a new measurement unit object.
		/// </summary>
		/// <param name="unitValue">Pixel value to convert</param>
		/// <param name="unitTypeConvertTo">Units to which value should be converted to</param>
		/// <returns>Value in the requested unit representation.</returns>
		public static MeasurementUnit FromPixel(double unitValue, MeasurementUnitType unitTypeConvertTo)
		{
			// Like ToPixel, this uses the horizontal resolution for every direction.
			return FromPixel(unitValue, UnitPixel.PrimaryOutputDeviceDpiX, unitTypeConvertTo);
		}
		#endregion

		#region AddValue(), SubtractValue()
		/// <summary>
		/// Adds the value.
		/// </summary>
		/// <param name="unitValue">The unit value.</param>
		public UnitPixel AddValue(double unitValue)
		{
			// The sum is done in decimal so values such as 0.1 + 0.2 come out as exactly 0.3
			// rather than 0.30000000000000004. A double to decimal cast keeps at most 15
			// significant digits, and it throws OverflowException for NaN, infinity, or magnitudes
			// beyond the decimal range.
			return new UnitPixel((double)((decimal)this.unitValue + (decimal)unitValue));
		}

		/// <summary>
		/// Subtracts the value.
		/// </summary>
		/// <param name="unitValue">The unit value.</param>
		public UnitPixel SubtractValue(double unitValue)
		{
			// Subtraction goes through the same decimal path, with the same precision and overflow
			// rules as AddValue.
			return AddValue(-unitValue);
		}

		/// <summary>
		/// Divides the value.
		/// </summary>
		/// <param name="denominator">Denominator</param>
		public UnitPixel DivideValue(double denominator)
		{
			// Zero is rejected up front with an ArgumentException; decimal division by zero would
			// otherwise throw DivideByZeroException.
			if (denominator == 0.0)
			{
				throw new ArgumentException("Denominator must not be zero!", "denominator");
			}
			// Decimal division, so 1 / 3 gives 0.333333333333333 after the cast back to double.
			// Operands outside the decimal range throw OverflowException.
			return new UnitPixel((double)((decimal)unitValue / (decimal)denominator));
		}

		/// <summary>
		/// Multiplies the value.
		/// </summary>
		/// <param name="multiplexor">Multiplexor</param>
		public UnitPixel MultiplyValue(double multiplexor)
		{
			// Decimal multiplication, with the same 15-digit rounding and overflow rules as
			// AddValue.
			return new UnitPixel((double)((decimal)unitValue * (decimal)multiplexor));
		}
		#endregion

		#region Parsing
		/// <summary>
		/// Parses an unit string.
		/// </summary>
		/// <param name="valueToParse">The value to parse.</param>
		/// <returns>Measurement unit</returns>
		public static UnitPixel Parse(string valueToParse)
		{
			// Parsing uses the UnitPixelConverter attached to this struct by the TypeConverter
			// attribute, with that converter's default culture handling.
			return (UnitPixel)TypeDescriptor.GetConverter(typeof(UnitPixel)).ConvertFromString(valueToParse);
		}

		/// <summary>
		/// Parses an unit string.
		/// </summary>
		/// <param name="valueToParse">The value to parse.</param>
		/// <param name="culture">The culture to use for values to string conversion.</param>
		/// <returns>Measurement unit</returns>
		public static UnitPixel Parse(string valueToParse, CultureInfo culture)
		{
			// The culture is passed straight to the converter, so decimal separators follow it.
			return (UnitPixel)TypeDescriptor.GetConverter(typeof(UnitPixel)).ConvertFromString(null, culture, valueToParse);
		}
		#endregion Parsing

		#region IComparable Implementation
		/// <summary>
		/// Compares two measurement units.
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <returns>
		/// 	<list type="table">
		/// 		<listheader>
		/// 			<term>&lt;0</term>
		/// 			<term>The instance is less than another.</term>
		/// 		</listheader>
		/// 		<item>
		/// 			<term>=0</term>
		/// 			<term>The instance is equal to another.</term>
		/// 		</item>
		/// 		<item>
		/// 			<term>&gt;0</term>
		/// 			<term>The instance is greater than another.</term>
		/// 		</item>
		/// 	</list></returns>
		public int CompareTo(object obj)
		{
			// Convert to an unit to campare
			if (!(obj is UnitPixel))
			{
				// Any other type, including null and boxed doubles, is refused rather than
				// coerced.
				throw new NotSupportedException("Comparing to specified object type is not supported");
			}
			UnitPixel unit = (UnitPixel)obj;

			// Check if pixel values are equal
			if (Math.Abs(Value - unit.Value) <= Epsilon)
			{
				return 0;
			}

			// Compare two units
			return Value <= ((UnitPixel)obj).Value
				? -1
				: 1;
		}
		#endregion IComparable

		#region Object Overrides

		/// <summary>
		/// Checks if two objects equals.
		/// </summary>
		/// <param name="obj">The obj.</param>
		/// <returns>True if objects are equal.</returns>
		public override bool Equals(object obj)
		{
			// Equals uses exact double equality without Epsilon, so it stays consistent with
			// GetHashCode.
			if (obj != null && obj is UnitPixel)
			{
				UnitPixel unit = (UnitPixel)obj;
				return Value == unit.Value;
			}

			return false;
		}

		/// <summary>
		/// Gets the hash code.
		/// </summary>
		/// <returns>The hash value generated for this instance.</returns>
		public override int GetHashCode()
		{
			// Hashing the raw double matches the exact comparison in Equals.
			return Value.GetHashCode();
		}

		/// <summary>
		/// Converts the unit to a human-readable string.
		/// </summary>
		/// <returns>A string that represents the object instance.</returns>
		public override string ToString()
		{
			// Formatting goes through UnitPixelConverter, so ToString and Parse share one text
			// format.
			return TypeDescriptor.GetConverter(typeof(UnitPixel)).ConvertToString(this);
		}

		/// <summary>
		/// Converts the unit to a human-readable string with specified culture.
		/// </summary>
		/// <param name="culture">The culture to use for unit to string conversion.</param>
		/// <returns>Unit string in a specified culture format or InvariantCulture if null value was given.</returns>
		public string ToString(CultureInfo culture)
		{
			return TypeDescriptor.GetConverter(typeof(UnitPixel)).ConvertToString(null, culture, this);
		}
		#endregion

		#region Explicit Conversions
		/// <summary>
		/// Convert double to the measurement unit.
		/// </summary>
		/// <param name="unitValue">Measurement unit.</param>
		/// <returns>Measurement unit</returns>
		public static explicit operator UnitPixel(double unitValue)
		{
			return new UnitPixel(unitValue);
		}

		/// <summary>
		/// Convert float to the measurement unit.
		/// </summary>
		/// <param name="unitValue">Measurement unit.</param>
		/// <returns>Measurement unit</returns>
		public static explicit operator UnitPixel(float unitValue)
		{
			return new UnitPixel(unitValue);
		}

		/// <summary>
		/// Convert int to the measurement unit.
		/// </summary>
		/// <param name="unitValue">Measurement unit.</param>
		/// <returns>Measurement unit</returns>
		public static explicit operator UnitPixel(int unitValue)
		{
			return new UnitPixel(unitValue);
		}

		/// <summary>
		/// Convert measurement unit to int value.
		/// </summary>
		/// <param name="unit">Measurement unit.</param>
		/// <returns>Int value.</returns>
		public static explicit operator int(UnitPixel unit)
		{
			// The cast to int truncates toward zero: 2.9 becomes 2 and -2.9 becomes -2.
			return (int)unit.Value;
		}

		/// <summary>
		/// Convert measurement unit to float value.
		/// </summary>
		/// <param name="unit">Measurement unit.</param>
		/// <returns>Float value.</returns>
		public static explicit operator float(UnitPixel unit)
		{
			// Precision beyond float's roughly 7 significant digits is lost here.
			return (float)unit.Value;
		}

		/// <summary>
		/// Convert measurement unit to double value.
		/// </summary>
		/// <param name="unit">Measurement unit.</param>
		/// <returns>Double value.</returns>
		public static explicit operator double(UnitPixel unit)
		{
			return unit.Value;
		}
		#endregion Explicit Conversions

		#region Binary Operator Overloads
		/// <summary>
		/// Equal operator.
		/// </summary>
		/// <param name="unit1">First unit in operation.</param>
		/// <param name="unit2">Second unit in operation.</param>
		/// <returns>True if units are considered equal.</returns>
		public static bool operator ==(UnitPixel unit1, UnitPixel unit2)
		{
			// Equality delegates to Equals, which uses exact comparison, not Epsilon.
			return (unit1 == null && unit2 == null) || (unit1 != null && unit2 != null && unit1.Equals(unit2));
		}

		/// <summary>
		/// Not equal operator.
		/// </summary>
		/// <param name="unit1">First unit in operation.</param>
		/// <param name="unit2">Second unit in operation.</param>
		/// <returns>True if units are considered not equal.</returns>
		public static bool operator !=(UnitPixel unit1, UnitPixel unit2)
		{
			return !((unit1 == null && unit2 == null) || (unit1 != null && unit2 != null && unit1.Equals(unit2)));
		}

		/// <summary>
		/// Less than operator.
		/// </summary>
		/// <param name="unit1">First unit in operation.</param>
		/// <param name="unit2">Second unit in operation.</param>
		/// <returns>True if first unit is less than second.</returns>
		public static bool operator <(UnitPixel unit1, UnitPixel unit2)
		{
			// This relies on CompareTo returning exactly -1. Values within Epsilon of each other
			// are neither less nor greater.
			return unit1.CompareTo(unit2) == -1;
		}

		/// <summary>
		/// Greater than operator.
		/// </summary>
		/// <param name="unit1">First unit in operation.</param>
		/// <param name="unit2">Second unit in operation.</param>
		/// <returns>True if first unit is greater than second.</returns>
		public static bool operator >(UnitPixel unit1, UnitPixel unit2)
		{
			// This relies on CompareTo returning exactly 1.
			return unit1.CompareTo(unit2) == 1;
		}

		/// <summary>
		/// Less than or equal operator.
		/// </summary>
		/// <param name="unit1">First unit in operation.</param>
		/// <param name="unit2">Second unit in operation.</param>
		/// <returns>True if first unit is less than or equal to a second.</returns>
		public static bool operator <=(UnitPixel unit1, UnitPixel unit2)
		{
			// This includes values within Epsilon above unit2, because CompareTo returns 0 for
			// them.
			return unit1.CompareTo(unit2) <= 0;
		}

		/// <summary>
		/// Greater than or equal operator.
		/// </summary>
		/// <param name="unit1">First unit in operation.</param>
		/// <param name="unit2">Second unit in operation.</param>
		/// <returns>True if first unit is greater than or equal to a second.</returns>
		public static bool operator >=(UnitPixel unit1, UnitPixel unit2)
		{
			// This includes values within Epsilon below unit2.
			return unit1.CompareTo(unit2) >= 0;
		}

		/// <summary>
		/// Add two units.
		/// </summary>
		/// <param name="unit1">First unit in operation.</param>
		/// <param name="unit2">Second unit in operation.</param>
		/// <returns>Result unit after operation.</returns>
		public static UnitPixel operator +(UnitPixel unit1, UnitPixel unit2)
		{
			// The operator adds in plain double arithmetic, unlike AddValue, which goes through
			// decimal. The two paths can differ in the last digits.
			return new UnitPixel(
				unit1.unitValue + unit2.Value);
		}

		/// <summary>
		/// Subtract two units.
		/// </summary>
		/// <param name="unit1">First unit in operation.</param>
		/// <param name="unit2">Second unit in operation.</param>
		/// <returns>Result unit after operation.</returns>
		public static UnitPixel operator -(UnitPixel unit1, UnitPixel unit2)
		{
			// Plain double subtraction, unlike SubtractValue.
			return new UnitPixel(
				unit1.unitValue - unit2.Value);
		}

		/// <summary>
		/// Divide units.
		/// </summary>
		/// <param name="unit">First unit in operation.</param>
		/// <param name="denominator">Denominator</param>
		/// <returns>Result unit after operation.</returns>
		public static UnitPixel operator /(UnitPixel unit, double denominator)
		{
			// This routes through DivideValue, so zero throws ArgumentException and the arithmetic
			// is decimal.
			return unit.DivideValue(denominator);
		}

		/// <summary>
		/// Multiply units.
		/// </summary>
		/// <param name="unit">Unit in operation.</param>
		/// <param name="multiplexor">Multiplexor</param>
		/// <returns>Result unit after operation.</returns>
		public static UnitPixel operator *(UnitPixel unit, double multiplexor)
		{
			// This routes through MultiplyValue and its decimal arithmetic.
			return unit.MultiplyValue(multiplexor);
		}
		#endregion

		#region Unary operators
		/// <summary>
		/// Unary minus operation on unit.
		/// </summary>
		/// <param name="unit">Unit in operation.</param>
		/// <returns>Negated unit.</returns>
		public static UnitPixel operator -(UnitPixel unit)
		{
			return new UnitPixel(-unit.Value);
		}
		#endregion
	} // struct UnitPixel
} // namespace IxdaLio.DrariRix.Measurement
