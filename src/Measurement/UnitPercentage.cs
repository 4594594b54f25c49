namespace IxdaLio.DrariRix.Measurement {
	#region Using directives

	using System;
	using System.CodeDom;
	using System.ComponentModel;
	using System.Globalization;

	using IxdaLio.DrariRix.Design;

	#endregion Using directives

	#region UnitPercentage struct

	/// <summary>
	/// Description of UnitPercentage.
	/// </summary>
	[TypeConverter(typeof(UnitPercentageConverter))]
	[Serializable]
	public struct UnitPercentage: IComparable {
		#region Constants

		/// <summary>
		/// Precision value for compare expressions (equals + not equals).
		/// </summary>
		public const double Epsilon = 9.999E-06;

		#endregion Constants

		#region Empty

		/// <summary>
		/// Same as 'new UnitPercentage(0)'
		/// </summary>
		public static readonly UnitPercentage Empty = new UnitPercentage(0);

		#endregion Empty

		#region Fields

		/// <summary>
		/// Relative unit size.
		///
		/// Value is expressed in terms of some parent object's display area.
		///
		/// Value may be positive or negative.
		/// </summary>
		private double percentage;

		#endregion Fields

		#region Constructor

		/// <summary>
		/// Initializes the new instance of <see cref="UnitPercentage"/> struct.
		/// </summary>
		public UnitPercentage(double percentage) {
			// The value is stored as given. The type itself does not fix whether it is a fraction
			// or a number of percent.
			this.percentage = percentage;
		}

		/// <summary>
		/// Initializes the new instance of <see cref="UnitPercentage"/> struct.
		/// </summary>
		public UnitPercentage(IMeasurementUnit numerator, IMeasurementUnit denominator) {
			// When the units match, the raw values are divided directly. Otherwise both are
			// converted to millimetres. For example, 1 in over 50.8 mm gives 0.5. Both arguments
			// must be non-null.
			if(numerator.UnitType == denominator.UnitType) {
				// This is a double division, so a zero denominator gives infinity or NaN instead
				// of throwing.
				this.percentage = numerator.Value / denominator.Value;
			} else {
				// Reading both values in millimetres makes mixed units comparable, so 25.4 mm over
				// 2 in also gives 0.5.
				this.percentage = numerator.Millimeter / denominator.Millimeter;
			}
		}

		#endregion Constructor

		#region IMeasurementUnit like interface

		/// <summary>
		/// Gets indication whether this instance of UnitPercentage is empty (see <see cref="UnitPercentage.Empty"/>).
		/// </summary>
		[Browsable(false)]
		public bool IsEmpty {
			get {
				// Unlike the absolute units, emptiness here uses the tolerance, so 0.000005 counts
				// as empty.
				return (Math.Abs(this.percentage) <= Epsilon);
			}
		}

		/// <summary>
		/// Gets or sets the object value.
		/// </summary>
		[Browsable(false)]
		public double Value {
			get {
				return this.percentage;
			}
			set {
				this.percentage = value;
			}
		}

		/// <summary>Adds the current unit with adding unit value and returns new value.</summary>
		/// <param name="unitValue">Unit value to add.</param>
		/// <returns>Sum - new instance.</returns>
		public UnitPercentage AddValue(double unitValue) {
			// The addition is done in decimal for exact sums. Inputs outside decimal range, or
			// NaN, throw OverflowException.
			return new UnitPercentage((double)((decimal)this.percentage + (decimal)unitValue));
		}

		/// <summary>Subtracts the current unit with subtracting unit value and returns new value.</summary>
		/// <param name="unitValue">Unit value to add.</param>
		/// <returns>Sum - new instance.</returns>
		public UnitPercentage SubtractValue(double unitValue) {
			// Subtraction is addition of the negated value.
			return AddValue(-unitValue);
		}

		/// <summary>Divides the current unit with specified value and returns new instance.</summary>
		/// <param name="denominator">Unit value to divide.</param>
		/// <returns>Division result - new instance.</returns>
		/// <exception cref="ArgumentException">
		/// 	<para>The <paramref name="denominator"/> parameter is <c>zero</c>.</para>
		/// </exception>
		public UnitPercentage DivideValue(double denominator) {
			// An exact zero check, turning decimal's DivideByZeroException into an
			// ArgumentException.
			if(denominator == 0F) {
				throw new ArgumentException("Denominator must not be zero!", "denominator");
			}
			// Decimal division; for example, 1 / 3 gives about 0.333333 before it is converted
			// back to double.
			return new UnitPercentage((double)((decimal)this.percentage / (decimal)denominator));
		}

		/// <summary>Mutliplies the current unit with specified value and returns new instance.</summary>
		/// <param name="multiplexor">Unit value for multiplication.</param>
		/// <returns>Multiplication result - new instance.</returns>
		public UnitPercentage MultiplyValue(double multiplexor) {
			// Decimal multiplication. Large products can overflow decimal and throw.
			return new UnitPercentage((double)((decimal)this.percentage * (decimal)multiplexor));
		}

		#endregion IMeasurementUnit like interface

		#region Static methods

		public static UnitPercentage Parse(string valueToParse) {
			// Parsing goes through the registered UnitPercentageConverter, so the accepted format
			// is that converter's.
			return (UnitPercentage)TypeDescriptor.GetConverter(typeof(UnitPercentage)).ConvertFromString(valueToParse);
		}

		public static UnitPercentage Parse(string valueToParse, CultureInfo culture) {
			return (UnitPercentage)TypeDescriptor.GetConverter(typeof(UnitPercentage)).ConvertFromString(null, culture, valueToParse);
		}

		#endregion Static methods

		#region Instance methods

		#region IComparable Members

		/// <summary>
		/// Compares the specified value with the current object.
		/// </summary>
		/// <param name="obj">The specified value.</param>
		/// <returns>An integer indicating the relationship of the specified value and the current value.
		/// Specified value less than the current value + <c>epsilon</c> - the negative value is returned.
		/// Specified value more than the current value - <c>epsilon</c> - the positive value is returned.
		/// Specified value more than the current value - <c>epsilon</c> or ("EqualTo") less than the current value + <c>epsilon</c> - the <b>zero</b> is returned.</returns>
		/// <exception cref="NotSupportedException">
		/// 	<para>The <paramref name="obj"/> parameter is <see langword="null"/> or is not the same type as this instance.</para>
		/// </exception>
		/// <remarks>This method is required by <see cref="System.IComparable"/> interface.</remarks>
		public int CompareTo(object obj) {
			// Null and other types, including absolute units, throw NotSupportedException instead
			// of being ordered.
			if(!(obj is UnitPercentage)) {
				throw new NotSupportedException("Comparing to specified object type is not supported");
			}

			UnitPercentage unit = (UnitPercentage)obj;
			// Values within Epsilon of each other compare equal. For example, 0.5 and 0.500005
			// return 0.
			if(Math.Abs(this.Value - unit.Value) <= Epsilon) {
				return 0;
			}
			// Outside the tolerance only -1 or 1 is returned, which the < and > operators rely on.
			if(this.Value <= ((UnitPercentage)obj).Value) {
				return -1;
			} else {
				return 1;
			}
		}

		#endregion IComparable Members

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"></see> is equal
		/// to the current <see cref="UnitPercentage"></see>.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"></see> to compare with the current
		/// <see cref="UnitPercentage"></see>.</param>
		/// <returns><b>true</b> if the specified <see cref="System.Object"></see> is equal
		/// to the current <see cref="UnitPercentage"></see>; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj) {
			if(obj != null && (obj is UnitPercentage)) {
				UnitPercentage unitPercentage = (UnitPercentage)obj;
				// This is exact equality, with no Epsilon, so two values that compare equal by
				// CompareTo can still be unequal here.
				return (this.Value == unitPercentage.Value);
			}
			return false;
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// <b>GetHashCode</b> is suitable for use in hashing algorithms and data
		/// structures like a hash table.
		/// <see cref="System.Object.GetHashCode"></see>
		/// </summary>
		/// <returns>A hash code for the current <see cref="UnitPercentage"></see>.</returns>
		public override int GetHashCode() {
			// The hash matches the exact comparison used by Equals, so equal values give equal
			// hashes.
			return this.Value.GetHashCode();
		}

		/// <summary>
		/// Returns the string that represents this object.
		/// </summary>
		/// <returns>String that represents this object.</returns>
		public override string ToString() {
			// Text output goes through UnitPercentageConverter.
			return TypeDescriptor.GetConverter(typeof(UnitPercentage)).ConvertToString(this);
		}

		/// <summary>
		/// Returns the string that represents this object.
		/// </summary>
		/// <returns>String that represents this object.</returns>
		public string ToString(CultureInfo culture) {
			return TypeDescriptor.GetConverter(typeof(UnitPercentage)).ConvertToString(null, culture, this);
		}

		#endregion Instance methods

		#region Operators

		/// <summary>
		/// Casts the argument (of <see cref="System.Double"/>) to value of <see cref="UnitPercentage"/>.
		/// </summary>
		/// <param name="unitValue">Argument to convert.</param>
		/// <returns>Same as <c>new UnitPercentage(unitValue)</c></returns>
		public static explicit operator UnitPercentage(double unitValue) {
			return new UnitPercentage(unitValue);
		}

		/// <summary>
		/// Casts the argument (of <see cref="System.Single"/>) to value of <see cref="UnitPercentage"/>.
		/// </summary>
		/// <param name="unitValue">Argument to convert.</param>
		/// <returns>Same as <c>new UnitPercentage(unitValue)</c></returns>
		public static explicit operator UnitPercentage(float unitValue) {
			return new UnitPercentage((double)unitValue);
		}

		/// <summary>
		/// Casts the argument (of <see cref="System.Int32"/>) to value of <see cref="UnitPercentage"/>.
		/// </summary>
		/// <param name="unitValue">Argument to convert.</param>
		/// <returns>Same as <c>new UnitPercentage(unitValue)</c></returns>
		public static explicit operator UnitPercentage(int unitValue) {
			return new UnitPercentage((double)unitValue);
		}

		/// <summary>
		/// Casts the argument (of <see cref="UnitPercentage"/>) to <see cref="System.Int32"/>.
		/// </summary>
		/// <param name="unit">Argument to convert.</param>
		public static explicit operator int(UnitPercentage unit) {
			// Truncates toward zero; for example, 2.9 gives 2.
			return (int)unit.Value;
		}

		/// <summary>
		/// Casts the argument (of <see cref="UnitPercentage"/>) to <see cref="System.Single"/>.
		/// </summary>
		/// <param name="unit">Argument to convert.</param>
		public static explicit operator float(UnitPercentage unit) {
			return (float)unit.Value;
		}

		/// <summary>
		/// Casts the argument (of <see cref="UnitPercentage"/>) to <see cref="System.Double"/>.
		/// </summary>
		/// <param name="unit">Argument to convert.</param>
		public static explicit operator double(UnitPercentage unit) {
			return unit.Value;
		}

		/// <summary>
		/// Determines whether the two specified UnitPercentage have the same value. (See <see cref="Equals"/>)
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><b><c>True</c></b> when the two method parameters have the same value; otherwise, <b><c>false</c></b>.</returns>
		public static bool operator ==(UnitPercentage unit1, UnitPercentage unit2) {
			// For struct operands the boxed values are never null, so this is exact Equals and not
			// the CompareTo tolerance.
			return (((object)unit1 == null) && ((object)unit2 == null)) || (((object)unit1 != null) && ((object)unit2 != null) && (unit1.Equals(unit2) == true));
		}

		/// <summary>
		/// Determines whether the two specified UnitPercentage have different values. (See <see cref="Equals"/>)
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><c><b>True</b></c> when the two method parameters don't have the same value; otherwise, <c><b>false</b></c>.</returns>
		public static bool operator !=(UnitPercentage unit1, UnitPercentage unit2) {
			if(((object)unit1 == null) && ((object)unit2 == null)) {
				return false;
			}
			// As with ==, only the Equals branch can decide the result.
			return (((object)unit1 == null) || ((object)unit2 == null) || (unit1.Equals(unit2) == false));
		}

		/// <summary>
		/// Determines whether the specified UnitPercentage is less than another specified objectUnitPercentage.
		/// The method compares value on the left with value of the right side for additional details see <see cref="System.IComparable.CompareTo"/>.
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><b>True</b> when the left side argument value is lower as right side argument value; otherwise, <b>false</b>.</returns>
		public static bool operator <(UnitPercentage unit1, UnitPercentage unit2) {
			// Relies on CompareTo returning exactly -1.
			return unit1.CompareTo(unit2) == -1;
		}

		/// <summary>
		/// Determines whether the specified UnitPercentage is greater than another specified objectUnitPercentage.
		/// The method compares value on the left with value of the right side for additional details see <see cref="System.IComparable.CompareTo"/>.
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><b>True</b> when the left side argument value is greater as right side argument value; otherwise, <b>false</b>.</returns>
		public static bool operator >(UnitPercentage unit1, UnitPercentage unit2) {
			// Relies on CompareTo returning exactly 1.
			return unit1.CompareTo(unit2) == 1;
		}

		/// <summary>
		/// Determines whether the specified UnitPercentage is less or equal than another specified objectUnitPercentage.
		/// The method compares value on the left with value of the right side for additional details see <see cref="System.IComparable.CompareTo"/>.
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><b>True</b> when the left side argument value is less or equal as right side argument value; otherwise, <b>false</b>.</returns>
		public static bool operator <=(UnitPercentage unit1, UnitPercentage unit2) {
			// Values within Epsilon of each other count as equal.
			return unit1.CompareTo(unit2) <= 0;
		}

		/// <summary>
		/// Determines whether the specified UnitPercentage is greater or equal than another specified objectUnitPercentage.
		/// The method compares value on the left with value of the right side for additional details see <see cref="System.IComparable.CompareTo"/>.
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><b>True</b> when the left side argument value is greater or equal as right side argument value; otherwise, <b>false</b>.</returns>
		public static bool operator >=(UnitPercentage unit1, UnitPercentage unit2) {
			return unit1.CompareTo(unit2) >= 0;
		}

		/// <summary>
		/// Adds one value of UnitPercentage unit to another and returns the result as new instance of UnitPercentage.
		/// <example>For example: operation (2.0)+(5.0) returns (7.0).</example>
		/// </summary>
		/// <param name="unit1"><b>left side</b> additional unit.</param>
		/// <param name="unit2"><b>right side</b> additional unit.</param>
		/// <returns>New instance of UnitPercentage struct with value which represents added value of previous arguments.</returns>
		public static UnitPercentage operator +(UnitPercentage unit1, UnitPercentage unit2) {
			// Unlike AddValue, this adds in double, so 0.1 + 0.2 gives 0.30000000000000004.
			return new UnitPercentage(unit1.Value + unit2.Value);
		}

		/// <summary>
		/// Subtracts one value of UnitPercentage unit to another and returns the result as new instance of UnitPercentage.
		/// <example>For example: operation (7.0)-(5.0) returns (2.0).</example>
		/// </summary>
		/// <param name="unit1"><b>left side</b> unit to decrease.</param>
		/// <param name="unit2"><b>right side</b> unit to subtract.</param>
		/// <returns>New instance of UnitPercentage struct with value which represents subtracted value of previous arguments.</returns>
		public static UnitPercentage operator -(UnitPercentage unit1, UnitPercentage unit2) {
			// This subtracts in double, without the decimal path.
			return new UnitPercentage(unit1.Value - unit2.Value);
		}

		/// <summary>
		/// Divides one value of UnitPercentage unit with integer denominator and returns the result as new instance of UnitPercentage.
		/// <example>For example: operation (8.0)/(2.0) returns (4.0).</example>
		/// </summary>
		/// <param name="unit"><b>left side</b> unit to divide.</param>
		/// <param name="denominator"><b>right side</b> denominator.</param>
		/// <returns>New instance of UnitPercentage struct with value which represents divided value of previous arguments.</returns>
		public static UnitPercentage operator /(UnitPercentage unit, double denominator) {
			// A zero denominator throws ArgumentException from DivideValue.
			return unit.DivideValue(denominator);
		}

		/// <summary>
		/// Multiplies one value of UnitPercentage unit with integer multiplexor and returns the result as new instance of UnitPercentage.
		/// <example>For example: operation (2.0)*(5.0) returns (10.0).</example>
		/// </summary>
		/// <param name="unit"><b>left side</b> unit to multiplicate.</param>
		/// <param name="multiplexor"><b>right side</b> multiplexor.</param>
		/// <returns>New instance of UnitPercentage struct with value which represents multiplied value of previous arguments.</returns>
		public static UnitPercentage operator *(UnitPercentage unit, double multiplexor) {
			return unit.MultiplyValue(multiplexor);
		}

		/// <summary>
		/// Returns the value of the value of this instance with the opposite sign.
		/// </summary>
		/// <param name="unit">UnitPercentage struct instance - the right side operand of '-' operation.</param>
		/// <returns>New instance of UnitPercentage struct with value which is opposite as the value of 'unit' argument.</returns>
		public static UnitPercentage operator -(UnitPercentage unit) {
			// Negation is done directly in double.
			return new UnitPercentage(-unit.Value);
		}

		#endregion Operators
	}

	#endregion UnitPercentage struct
}
