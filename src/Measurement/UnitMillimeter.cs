namespace IxdaLio.DrariRix.Measurement {
	#region Using directives

	using System;
	using System.CodeDom;
	using System.ComponentModel;
	using System.Globalization;

	using IxdaLio.DrariRix.Design;

	#endregion Using directives

	#region UnitMillimeter struct

	/// <summary>
	/// Description of UnitMillimeter.
	/// </summary>
	[TypeConverter(typeof(MeasurementUnitConverter))]
	public struct UnitMillimeter: IMeasurementUnit, IComparable, ICloneable {
		#region Constants

		/// <summary>
		/// Precision value for compare expressions (equals + not equals).
		/// </summary>
		public const double Epsilon = 9.999E-06;

		#endregion Constants

		#region Empty

		/// <summary>
		/// Same as 'new UnitMillimeter(0)'
		/// </summary>
		public static readonly UnitMillimeter Empty = new UnitMillimeter(0);

		#endregion Empty

		#region Fields

		/// <summary>
		/// Absolute unit unitValue.
		///
		/// Value is an absolute unit unitValue. The size of this unit of measurement depends on the properties
		/// of the output device. Relative measurement units can be mixed with absolute units within the same WML document.
		///
		/// Value may be positive or negative.
		/// </summary>
		private double unitValue;

		#endregion Fields

		#region Constructor

		/// <summary>
		/// Initializes the new instance of <see cref="UnitMillimeter"/> struct.
		/// </summary>
		public UnitMillimeter(double unitValue) {
			// Any double is accepted, including negative, zero, NaN and infinity.
			this.unitValue = unitValue;
		}

		#endregion Constructor

		#region IMeasurementUnit interface

		/// <summary>
		/// Gets the measurement unit type.
		/// </summary>
		[Description("Measurement unit type")]
		public MeasurementUnitType UnitType {
			get {
				// The unit type is fixed for this struct, whatever the stored value.
				return MeasurementUnitType.Millimeter;
			}
		}

		/// <summary>
		/// Gets or sets the object value.
		/// </summary>
		[Description("Measurement unit value")]
		public double Value {
			get {
				// The stored value is in millimetres.
				return this.unitValue;
			}
			set {
				this.unitValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the unit.
		/// </summary>
		/// <remarks>Getter and setter use current <see cref="UnitType"/> value (millimeter) to determine the character of their action.</remarks>
		[Recordable(false)]
		[Browsable(false)]
		public double Millimeter {
			get {
				// Millimetre is the native unit, so no conversion takes place.
				return this.unitValue;
			}
			set {
				this.unitValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the unit.
		/// </summary>
		/// <remarks>Getter and setter use current <see cref="UnitType"/> value (millimeter) to determine the character of their action.</remarks>
		[Browsable(false)]
		[Recordable(false)]
		public double Inch {
			get {
				// The getter converts from millimetres on every read. The stored value always
				// stays in millimetres.
				return MeasurementUnit.ConvertValue(this.unitValue, MeasurementUnitType.Millimeter, MeasurementUnitType.Inch);
			}
			set {
				// The value is converted to millimetres before it is stored, so a round trip may
				// differ slightly through floating point.
				this.unitValue = MeasurementUnit.ConvertValue(value, MeasurementUnitType.Inch, MeasurementUnitType.Millimeter);
			}
		}

		/// <summary>
		/// Gets indication whether this instance of UnitMillimeter is empty (see <see cref="UnitMillimeter.Empty"/>).
		/// </summary>
		[Browsable(false)]
		bool IMeasurementUnit.IsEmpty {
			get {
				// The test is exact, unlike comparison, which uses a tolerance, so a tiny non-zero
				// value is not empty.
				return (this.unitValue == 0F);
			}
		}

		/// <summary>
		/// Returns value as number of screen pixels with given DPI.
		/// </summary>
		/// <param name="dpi">The screen resolution, in dots per inch.</param>
		public double GetPixel(float dpi) {
			// A zero or negative dpi is rejected because SetPixel divides by it and a negative
			// resolution has no meaning.
			if(dpi <= 0F) {
				throw new ArgumentException("Dpi value must be more than zero!", "dpi");
			}

			// Pixels are inches times dpi, so the stored millimetres are converted to inches
			// first. For example, 25.4 mm at 96 dpi gives 96 px.
			return (double)((decimal)this.Inch * (decimal)dpi);
		}

		/// <summary>
		/// Saves value as number of screen pixels with given DPI.
		/// </summary>
		/// <param name="unitValue">Number of screen pixels.</param>
		/// <param name="dpi">The screen resolution, in dots per inch.</param>
		public void SetPixel(double unitValue, float dpi) {
			// A zero or negative dpi is rejected before dividing.
			if(dpi <= 0F) {
				throw new ArgumentException("Dpi value must be more than zero!", "dpi");
			}

			// The result is assigned through the Inch setter, which converts back to millimetres.
			// For example, 96 px at 96 dpi stores 25.4 mm.
			this.Inch = (double)((decimal)unitValue / (decimal)dpi);
		}

		/// <summary>Adds the current unit with adding unit value and returns new value.</summary>
		/// <param name="unitValue">Unit value to add.</param>
		/// <returns>Sum - new instance.</returns>
		public UnitMillimeter AddValue(double unitValue) {
			// The addition is done in decimal so that a sum such as 0.1 + 0.2 gives 0.3 exactly.
			// Inputs that are too large for decimal, or NaN, throw OverflowException.
			return new UnitMillimeter((double)((decimal)this.unitValue + (decimal)unitValue));
		}

		/// <summary>Adds the current unit with adding unit.</summary>
		/// <param name="unitValue">Unit value to add.</param>
		/// <param name="unitType">Type of the unit value which shall be added.</param>
		/// <returns>Sum - new instance.</returns>
		public UnitMillimeter AddValue(double unitValue, MeasurementUnitType unitType) {
			// The addend is converted to millimetres before adding. For example, adding 1 with the
			// Inch type adds 25.4 mm.
			return this.AddValue(MeasurementUnit.ConvertValueToMillimeter(unitValue, unitType));
		}

		/// <summary>Adds the current unit with adding unit.</summary>
		/// <param name="unit">Unit to add.</param>
		/// <returns>Sum - new instance.</returns>
		IMeasurementUnit IMeasurementUnit.AddValue(IMeasurementUnit unit) {
			// The other unit is read in millimetres, whatever its own type, so mixed units add
			// correctly.
			return AddValue(unit.Millimeter);
		}

		/// <summary>Adds the current unit with adding unit - see <see cref="IMeasurementUnit.AddValue(double, MeasurementUnitType)"/> as well.</summary>
		/// <param name="unit">Unit to add.</param>
		/// <returns>Sum - new instance.</returns>
		public UnitMillimeter AddValue(IMeasurementUnit unit) {
			return AddValue(unit.Millimeter);
		}

		/// <summary>Subtracts the current unit with subtracting unit value and returns new value.</summary>
		/// <param name="unitValue">Unit value to add.</param>
		/// <returns>Subtraction result - new instance.</returns>
		public UnitMillimeter SubtractValue(double unitValue) {
			// Subtraction is addition of the negated value, so it has the same decimal behaviour
			// and overflow rules.
			return AddValue(-unitValue);
		}

		/// <summary>Subtracts the current unit with subtracting unit.</summary>
		/// <param name="unitValue">Unit value to subtract.</param>
		/// <param name="unitType">Type of the unit value which shall be subtracted.</param>
		/// <returns>Subtraction result - new instance.</returns>
		public UnitMillimeter SubtractValue(double unitValue, MeasurementUnitType unitType) {
			// The value is negated before conversion; the conversion is linear, so the result
			// equals subtracting the converted value.
			return AddValue(-unitValue, unitType);
		}

		/// <summary>Subtracts the current unit with subtracting unit.</summary>
		/// <param name="unit">Unit to add.</param>
		/// <returns>Sum - new instance.</returns>
		IMeasurementUnit IMeasurementUnit.SubtractValue(IMeasurementUnit unit) {
			// The other unit is read in millimetres and then negated.
			return AddValue(-unit.Millimeter);
		}

		/// <summary>Subtracts the current unit with subtracting unit - see <see cref="IMeasurementUnit.SubtractValue(double, MeasurementUnitType)"/> as well.</summary>
		/// <param name="unit">Unit to add.</param>
		/// <returns>Sum - new instance.</returns>
		public UnitMillimeter SubtractValue(IMeasurementUnit unit) {
			return AddValue(-unit.Millimeter);
		}

		/// <summary>Divides the current unit with specified denominator and returns new instance.</summary>
		/// <param name="denominator">Unit value to divide.</param>
		/// <returns>Division result - new instance.</returns>
		/// <exception cref="ArgumentException">
		/// 	<para>The <paramref name="denominator"/> parameter is <c>zero</c>.</para>
		/// </exception>
		IMeasurementUnit IMeasurementUnit.DivideValue(double denominator) {
			return DivideValue(denominator);
		}

		/// <summary>Divides the current unit with specified value and returns new instance.</summary>
		/// <param name="denominator">Unit value to divide.</param>
		/// <returns>Division result - new instance.</returns>
		/// <exception cref="ArgumentException">
		/// 	<para>The <paramref name="denominator"/> parameter is <c>zero</c>.</para>
		/// </exception>
		public UnitMillimeter DivideValue(double denominator) {
			// An exact zero check, turning decimal's DivideByZeroException into an
			// ArgumentException.
			if(denominator == 0F) {
				throw new ArgumentException("Denominator must not be zero!", "denominator");
			}
			// Decimal division keeps about 28 significant digits before the result is converted
			// back to double.
			return new UnitMillimeter((double)((decimal)this.unitValue / (decimal)denominator));
		}

		/// <summary>Mutliplies the current unit with specified value and returns new instance.</summary>
		/// <param name="multiplexor">Unit value for multiplication.</param>
		/// <returns>Multiplication result - new instance.</returns>
		IMeasurementUnit IMeasurementUnit.MultiplyValue(double multiplexor) {
			return MultiplyValue(multiplexor);
		}

		/// <summary>Mutliplies the current unit with specified value and returns new instance.</summary>
		/// <param name="multiplexor">Unit value for multiplication.</param>
		/// <returns>Multiplication result - new instance.</returns>
		public UnitMillimeter MultiplyValue(double multiplexor) {
			// Decimal multiplication. Large products can overflow decimal and throw instead of
			// producing infinity.
			return new UnitMillimeter((double)((decimal)this.unitValue * (decimal)multiplexor));
		}

		#endregion IMeasurementUnit interface

		#region Static methods

		public static UnitMillimeter Parse(string valueToParse) {
			// A converter made for this call only has its default unit set to Millimeter, so that a
			// number written without a unit is read as millimetres.
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(UnitMillimeter));
			if(converter is MeasurementUnitConverter) {
				converter = new MeasurementUnitConverter { DefaultUnitType = MeasurementUnitType.Millimeter };
			}

			// The converter returns a MeasurementUnit, so the result needs a second cast to
			// UnitMillimeter, which relies on an explicit conversion defined on MeasurementUnit.
			return (UnitMillimeter)(MeasurementUnit)converter.ConvertFromString(valueToParse);
		}

		public static UnitMillimeter Parse(string valueToParse, CultureInfo culture) {
			// This overload does not set DefaultUnitType, so a number without a unit uses the
			// registered converter's own default.
			return (UnitMillimeter)(MeasurementUnit)TypeDescriptor.GetConverter(typeof(UnitMillimeter)).ConvertFromString(null, culture, valueToParse);
		}

		#endregion Static methods

		#region Instance methods

		#region ICloneable Members

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		object ICloneable.Clone() {
			// This is a value copy; the struct holds no references.
			return new UnitMillimeter(this.Value);
		}

		#endregion ICloneable Members

		/// <summary>
		/// Compares the specified value with the current object.
		/// </summary>
		/// <param name="obj">The specified value.</param>
		/// <returns>An integer indicating the relationship of the specified value and the current value.
		/// Specified value less than the current value + <c>epsilon</c> - the negative value is returned.
		/// Specified value more than the current value - <c>epsilon</c> - the positive value is returned.
		/// Specified value more than the current value - <c>epsilon</c> or ("EqualTo") less than the current value + <c>epsilon</c> - the <b>zero</b> is returned.</returns>
		/// <exception cref="ArgumentException">
		/// 	<para>The <paramref name="obj"/> parameter is <see langword="null"/>.</para>
		/// 	<para>-or-</para>
		/// 	<para>the <paramref name="obj"/> parameter is not the same type as this instance.</para>
		/// </exception>
		/// <exception cref="InvalidCastException">
		/// 	<para>
		/// The <paramref name="obj"/> parameter is <see langword="null"/> or is not the same type as this instance.</para>
		/// </exception>
		/// <remarks>This method is required by <see cref="System.IComparable"/> interface.</remarks>
		public int CompareTo(object obj) {
			// This converts to MeasurementUnit and compares there, so the tolerance and the
			// accepted argument types are MeasurementUnit's.
			return ((MeasurementUnit)this).CompareTo(obj);
		}

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"></see> is equal
		/// to the current object.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"></see> to compare with the current
		/// object.</param>
		/// <returns><b>true</b> if the specified <see cref="System.Object"></see> is equal
		/// to the current object; otherwise, <b>false</b>.</returns>
		/// <exception cref="ArgumentNullException">The parameter <c>obj</c> is null.</exception>
		/// <remarks>This method is required by <see cref="object"/> class.</remarks>
		public override bool Equals(object obj) {
			// Equality is decided by MeasurementUnit, in line with CompareTo.
			return ((MeasurementUnit)this).Equals(obj);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// <b>GetHashCode</b> is suitable for use in hashing algorithms and data
		/// structures like a hash table.
		/// </summary>
		/// <returns>A hash code for the current object.</returns>
		/// <remarks>This method is required by <see cref="object"/> class.</remarks>
		public override int GetHashCode() {
			// The hash is built from an equivalent MeasurementUnit, so it agrees with Equals.
			MeasurementUnit obj = new MeasurementUnit(this.Value, this.UnitType);
			return obj.GetHashCode();
		}

		/// <summary>
		/// Returns the string which represents this object.
		/// </summary>
		/// <returns>String which represents this object.</returns>
		public override string ToString() {
			// Text output goes through the registered converter for UnitMillimeter.
			return TypeDescriptor.GetConverter(typeof(UnitMillimeter)).ConvertToString(this);
		}

		/// <summary>
		/// Returns the string which represents this object.
		/// </summary>
		/// <returns>String which represents this object.</returns>
		public string ToString(CultureInfo culture) {
			return TypeDescriptor.GetConverter(typeof(UnitMillimeter)).ConvertToString(null, culture, this);
		}

		#endregion Instance methods

		#region Operators

		/// <summary>
		/// Casts the argument (of <see cref="System.Double"/>) to value of <see cref="UnitMillimeter"/>.
		/// </summary>
		/// <param name="unitValue">Argument to convert.</param>
		/// <returns>Same as <c>new UnitMillimeter(unitValue)</c></returns>
		public static explicit operator UnitMillimeter(double unitValue) {
			return new UnitMillimeter(unitValue);
		}

		/// <summary>
		/// Casts the argument (of <see cref="System.Single"/>) to value of <see cref="UnitMillimeter"/>.
		/// </summary>
		/// <param name="unitValue">Argument to convert.</param>
		/// <returns>Same as <c>new UnitMillimeter(unitValue)</c></returns>
		public static explicit operator UnitMillimeter(float unitValue) {
			return new UnitMillimeter(unitValue);
		}

		/// <summary>
		/// Casts the argument (of <see cref="System.Int32"/>) to value of <see cref="UnitMillimeter"/>.
		/// </summary>
		/// <param name="unitValue">Argument to convert.</param>
		/// <returns>Same as <c>new UnitMillimeter(unitValue)</c></returns>
		public static explicit operator UnitMillimeter(int unitValue) {
			return new UnitMillimeter(unitValue);
		}

		/// <summary>
		/// Casts the argument (of <see cref="UnitMillimeter"/>) to <see cref="System.Int32"/>.
		/// </summary>
		/// <param name="unit">Argument to convert.</param>
		public static explicit operator int(UnitMillimeter unit) {
			// Truncates toward zero; for example, 2.9 mm gives 2.
			return (int)unit.Value;
		}

		/// <summary>
		/// Casts the argument (of <see cref="UnitMillimeter"/>) to <see cref="System.Single"/>.
		/// </summary>
		/// <param name="unit">Argument to convert.</param>
		public static explicit operator float(UnitMillimeter unit) {
			return (float)unit.Value;
		}

		/// <summary>
		/// Casts the argument (of <see cref="UnitMillimeter"/>) to <see cref="System.Double"/>.
		/// </summary>
		/// <param name="unit">Argument to convert.</param>
		public static explicit operator double(UnitMillimeter unit) {
			return unit.Value;
		}

		/// <summary>
		/// Determines whether the two specified UnitMillimeter have the same value. (See <see cref="Equals"/>)
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><b><c>True</c></b> when the two method parameters have the same value; otherwise, <b><c>false</c></b>.</returns>
		public static bool operator ==(UnitMillimeter unit1, UnitMillimeter unit2) {
			// For struct operands the boxed values are never null, so this reduces to Equals.
			return (((object)unit1 == null) && ((object)unit2 == null) || (((object)unit1 != null) && ((object)unit2 != null) && (unit1.Equals(unit2) == true)));
		}

		/// <summary>
		/// Determines whether the two specified UnitMillimeter have different values. (See <see cref="Equals"/>)
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><c><b>True</b></c> when the two method parameters don't have the same value; otherwise, <c><b>false</b></c>.</returns>
		public static bool operator !=(UnitMillimeter unit1, UnitMillimeter unit2) {
			if(((object)unit1 == null) && ((object)unit2 == null)) {
				return false;
			}
			// As with ==, only the Equals branch can decide the result.
			return (((object)unit1 == null) || ((object)unit2 == null) || (unit1.Equals(unit2) == false));
		}

		/// <summary>
		/// Determines whether the specified UnitMillimeter is less than another specified objectUnitMillimeter.
		/// The method compares value on the left with value of the right side for additional details see <see cref="System.IComparable.CompareTo"/>.
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><b>True</b> when the left side argument value is lower as right side argument value; otherwise, <b>false</b>.</returns>
		public static bool operator <(UnitMillimeter unit1, UnitMillimeter unit2) {
			// This tests for exactly -1, so it depends on CompareTo returning -1 and not just any
			// negative number.
			return unit1.CompareTo(unit2) == -1;
		}

		/// <summary>
		/// Determines whether the specified UnitMillimeter is greater than another specified objectUnitMillimeter.
		/// The method compares value on the left with value of the right side for additional details see <see cref="System.IComparable.CompareTo"/>.
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><b>True</b> when the left side argument value is greater as right side argument value; otherwise, <b>false</b>.</returns>
		public static bool operator >(UnitMillimeter unit1, UnitMillimeter unit2) {
			// This tests for exactly 1, so it depends on CompareTo returning 1 and not just any
			// positive number.
			return unit1.CompareTo(unit2) == 1;
		}

		/// <summary>
		/// Determines whether the specified UnitMillimeter is less or equal than another specified objectUnitMillimeter.
		/// The method compares value on the left with value of the right side for additional details see <see cref="System.IComparable.CompareTo"/>.
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><b>True</b> when the left side argument value is less or equal as right side argument value; otherwise, <b>false</b>.</returns>
		public static bool operator <=(UnitMillimeter unit1, UnitMillimeter unit2) {
			// A result of 0, meaning equal within the tolerance, counts as less than or equal.
			return unit1.CompareTo(unit2) <= 0;
		}

		/// <summary>
		/// Determines whether the specified UnitMillimeter is greater or equal than another specified objectUnitMillimeter.
		/// The method compares value on the left with value of the right side for additional details see <see cref="System.IComparable.CompareTo"/>.
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><b>True</b> when the left side argument value is greater or equal as right side argument value; otherwise, <b>false</b>.</returns>
		public static bool operator >=(UnitMillimeter unit1, UnitMillimeter unit2) {
			return unit1.CompareTo(unit2) >= 0;
		}

		/// <summary>
		/// Adds one value of UnitMillimeter unit to another and returns the result as new instance of UnitMillimeter.
		/// <example>For example: operation (2.0)+(5.0) returns (7.0).</example>
		/// </summary>
		/// <param name="unit1"><b>left side</b> additional unit.</param>
		/// <param name="unit2"><b>right side</b> additional unit.</param>
		/// <returns>New instance of UnitMillimeter struct with value which represents added value of previous arguments.</returns>
		public static UnitMillimeter operator +(UnitMillimeter unit1, UnitMillimeter unit2) {
			// The addition uses unit2's Millimeter value, which for a UnitMillimeter is the stored
			// value.
			return new UnitMillimeter(unit1.AddValue(unit2).Value);
		}

		/// <summary>
		/// Subtracts one value of UnitMillimeter unit to another and returns the result as new instance of UnitMillimeter.
		/// <example>For example: operation (7.0)-(5.0) returns (2.0).</example>
		/// </summary>
		/// <param name="unit1"><b>left side</b> unit to decrease.</param>
		/// <param name="unit2"><b>right side</b> unit to subtract.</param>
		/// <returns>New instance of UnitMillimeter struct with value which represents subtracted value of previous arguments.</returns>
		public static UnitMillimeter operator -(UnitMillimeter unit1, UnitMillimeter unit2) {
			// The subtraction uses unit2's Millimeter value, which for a UnitMillimeter is the
			// stored value.
			return new UnitMillimeter(unit1.SubtractValue(unit2).Value);
		}

		/// <summary>
		/// Divides one value of UnitMillimeter unit with integer denominator and returns the result as new instance of UnitMillimeter.
		/// <example>For example: operation (8.0)/(2.0) returns (4.0).</example>
		/// </summary>
		/// <param name="unit"><b>left side</b> unit to divide.</param>
		/// <param name="denominator"><b>right side</b> denominator.</param>
		/// <returns>New instance of UnitMillimeter struct with value which represents divided value of previous arguments.</returns>
		public static UnitMillimeter operator /(UnitMillimeter unit, double denominator) {
			// A zero denominator throws ArgumentException from DivideValue.
			return unit.DivideValue(denominator);
		}

		/// <summary>
		/// Multiplies one value of UnitMillimeter unit with integer multiplexor and returns the result as new instance of UnitMillimeter.
		/// <example>For example: operation (2.0)*(5.0) returns (10.0).</example>
		/// </summary>
		/// <param name="unit"><b>left side</b> unit to multiplicate.</param>
		/// <param name="multiplexor"><b>right side</b> multiplexor.</param>
		/// <returns>New instance of UnitMillimeter struct with value which represents multiplied value of previous arguments.</returns>
		public static UnitMillimeter operator *(UnitMillimeter unit, double multiplexor) {
			return unit.MultiplyValue(multiplexor);
		}

		/// <summary>
		/// Returns the value of the value of this instance with the opposite sign.
		/// </summary>
		/// <param name="unit">UnitMillimeter struct instance - the right side operand of '-' operation.</param>
		/// <returns>New instance of UnitMillimeter struct with value which is opposite as the value of 'unit' argument.</returns>
		public static UnitMillimeter operator -(UnitMillimeter unit) {
			// Negation is done directly in double, without the decimal path.
			return new UnitMillimeter(-unit.Value);
		}

		#endregion Operators
	}

	#endregion UnitMillimeter struct
}
