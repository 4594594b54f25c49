namespace IxdaLio.DrariRix.Measurement {
	#region Using directives

	using System;
	using System.ComponentModel;
	using System.Globalization;

	using IxdaLio.DrariRix.Design;

	#endregion Using directives

	#region MeasurementUnitExtended class

	/// <summary>
	/// One value which contains either absolute or relative ("percents") measurement unit.
	///
	/// <see cref="IxdaLio.DrariRix.Design.MeasurementUnitConverter"/>
	/// </summary>
	[TypeConverter(typeof(MeasurementUnitExtendedConverter))]
	[Serializable]
	public struct MeasurementUnitExtended: ICloneable {
		#region Empty

		/// <summary>
		/// Same as 'new MeasurementUnit(0)'
		/// </summary>
		public static readonly MeasurementUnitExtended Empty = new MeasurementUnitExtended((IMeasurementUnit)MeasurementUnit.Empty);

		#endregion Empty

		#region Fields

		/// <summary>
		/// Either <see cref="IMeasurementUnit"/> or <see cref="UnitPercentage"/>.
		/// </summary>
		[CMXmlFieldAtt]
		private object internalValue;

		#endregion Fields

		#region Constructor

		/// <summary>
		/// Constructor using absolute measurement unit
		/// </summary>
		/// <param name="unitValue">The value which specifies unit type. It may be of type <see cref="IMeasurementUnit"/>.</param>
		public MeasurementUnitExtended(IMeasurementUnit unitValue) {
			// A null unit is rejected here, so an instance built through this constructor always
			// holds a non-null value and IsAbsoluteValue stays meaningful.
			if(unitValue == null) {
				throw new ArgumentNullException("unitValue");
			}

			// The interface reference is stored as given; AbsoluteValue later copies it into a
			// MeasurementUnit when it is some other IMeasurementUnit.
			this.internalValue = unitValue;
		}

		/// <summary>
		/// Constructor using percents
		/// </summary>
		/// <param name="unitValue">The value which specifies unit type. It must be - <see cref="UnitPercentage"/>.</param>
		public MeasurementUnitExtended(UnitPercentage unitValue) {
			// No null check is needed because UnitPercentage is a struct; boxing it into the
			// object field makes IsAbsoluteValue false.
			this.internalValue = unitValue;
		}

		#endregion Constructor

		#region Properties

		/// <summary>
		/// Gets indication whether this instance of <see cref="MeasurementUnitExtended"/> is empty (see <see cref="MeasurementUnitExtended.Empty"/>).
		/// </summary>
		[Browsable(false)]
		public bool IsEmpty {
			get {
				// Each branch uses its own emptiness rule: the absolute value's IsEmpty, or the
				// percentage test that treats anything within Epsilon of zero as empty.
				return IsAbsoluteValue ? AbsoluteValue.IsEmpty : RelativeValue.IsEmpty;
			}
		}

		/// <summary>
		/// Gets indication whether this instance of <see cref="MeasurementUnitExtended"/> contains absolute value.
		/// </summary>
		[Browsable(false)]
		public bool IsAbsoluteValue {
			get {
				// A default-constructed struct has a null field, so this is false and the instance
				// is treated as relative; RelativeValue then fails when it unboxes null.
				return (internalValue is IMeasurementUnit);
			}
		}

		/// <summary>
		/// Gets or sets absolute value of this measurement unit.
		/// </summary>
		[Description("Absolute value")]
		[Browsable(false)]
		[Recordable(false)]
		[System.Xml.Serialization.XmlIgnore]
		public MeasurementUnit AbsoluteValue {
			get {
				if(!IsAbsoluteValue) {
					throw new InvalidOperationException("This object value is defined in relative units (percents)");
				}

				// A stored MeasurementUnit is returned directly, without building a new instance.
				if(internalValue is MeasurementUnit) {
					return (MeasurementUnit)internalValue;
				}

				// Any other IMeasurementUnit, such as UnitInch or UnitMillimeter, is turned into a
				// MeasurementUnit with the same value and unit type, so callers always receive one
				// type.
				IMeasurementUnit sourceMeasurementUnit = (IMeasurementUnit)this.internalValue;
				return new MeasurementUnit(sourceMeasurementUnit.Value, sourceMeasurementUnit.UnitType);
			}
			set {
				// Setting this switches the instance to absolute even if it held a percentage
				// before.
				internalValue = value;
			}
		}

		/// <summary>
		/// Gets or sets relative (percents) value of this measurement unit.
		/// </summary>
		[Description("Relative value")]
		[Browsable(false)]
		[Recordable(false)]
		[System.Xml.Serialization.XmlIgnore]
		public UnitPercentage RelativeValue {
			get {
				if(IsAbsoluteValue) {
					throw new InvalidOperationException("This object value is defined in absolute units (measurement units like inches or millimeters)");
				}
				// The getter throws only when the value is absolute; every other case falls
				// through to this unboxing cast.
				return (UnitPercentage)internalValue;
			}
			set {
				// Setting this switches the instance to relative even if it held an absolute unit
				// before.
				internalValue = value;
			}
		}

		/// <summary>
		/// Gets or sets internal value of this measurement unit - either <see cref="IMeasurementUnit"/> or <see cref="UnitPercentage"/>.
		/// </summary>
		[Description("Internal value")]
		[Browsable(false)]
		public object Value {
			get {
				return internalValue;
			}
			set {
				if(value == null) {
					throw new ArgumentNullException("value");
				}
				// Only these two kinds are accepted, which keeps IsAbsoluteValue and the two typed
				// getters consistent with whatever is stored.
				if(!(value is IMeasurementUnit) && !(value is UnitPercentage)) {
					throw new InvalidOperationException("The specified value must be defined in either absolute units (measurement units like inches or millimeters) or relative units (percents)");
				}

				internalValue = value;
			}
		}

		#endregion Properties

		#region Methods

		#region Static methods

		/// <summary>
		/// Parsing goes through the registered TypeConverter, so the accepted text formats are
		/// whatever MeasurementUnitExtendedConverter supports.
		/// </summary>
		public static MeasurementUnitExtended Parse(string valueToParse) {
			return (MeasurementUnitExtended)TypeDescriptor.GetConverter(typeof(MeasurementUnitExtended)).ConvertFromString(valueToParse);
		}

		public static MeasurementUnitExtended Parse(string valueToParse, MeasurementUnitType defaultUnitType) {
			// The converter's default unit is set only when the registered converter is
			// MeasurementUnitExtendedConverter; any other converter parses with its own defaults.
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(MeasurementUnitExtended));
			if(converter is MeasurementUnitExtendedConverter) {
				MeasurementUnitExtendedConverter ownConverter = new MeasurementUnitExtendedConverter();
				ownConverter.DefaultUnitTypeForAbsoluteValue = defaultUnitType;
				converter = ownConverter;
			}

			return (MeasurementUnitExtended)converter.ConvertFromString(valueToParse);
		}

		public static MeasurementUnitExtended Parse(string valueToParse, CultureInfo culture) {
			// A null context is passed, and the culture controls how numbers are read.
			return (MeasurementUnitExtended)TypeDescriptor.GetConverter(typeof(MeasurementUnitExtended)).ConvertFromString(null, culture, valueToParse);
		}

		public static MeasurementUnitExtended Parse(string valueToParse, MeasurementUnitType defaultUnitType, CultureInfo culture) {
			// Same as the overload without a culture, but the text is read with the given culture.
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(MeasurementUnitExtended));
			if(converter is MeasurementUnitExtendedConverter) {
				MeasurementUnitExtendedConverter ownConverter = new MeasurementUnitExtendedConverter();
				ownConverter.DefaultUnitTypeForAbsoluteValue = defaultUnitType;
				converter = ownConverter;
			}

			return (MeasurementUnitExtended)converter.ConvertFromString(null, culture, valueToParse);
		}

		#endregion Static methods

		#region Instance methods

		#region ICloneable Members

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		object ICloneable.Clone() {
			if(IsAbsoluteValue) {
				// The absolute value is copied through AbsoluteValue, so the clone always holds a
				// MeasurementUnit even when the source held a UnitInch or UnitMillimeter.
				return new MeasurementUnitExtended((IMeasurementUnit)this.AbsoluteValue);
			}
			return new MeasurementUnitExtended(this.RelativeValue);
		}

		#endregion ICloneable Members

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"></see> is equal
		/// to the current <see cref="MeasurementUnitExtended"></see>.
		/// </summary>
		/// <param name="obj">The <see cref="System.Object"></see> to compare with the current
		/// <see cref="MeasurementUnitExtended"></see> instance.</param>
		/// <returns><b>true</b> if the specified <see cref="System.Object"></see> is equal
		/// to the current <see cref="MeasurementUnitExtended"></see>; otherwise, <b>false</b>.</returns>
		public override bool Equals(object obj) {
			if(obj == null || !(obj is MeasurementUnitExtended)) {
				return false;
			}

			MeasurementUnitExtended sourceUnit = (MeasurementUnitExtended)obj;
			// An absolute value never equals a relative one, even when the numbers match.
			if(sourceUnit.IsAbsoluteValue != this.IsAbsoluteValue) {
				return false;
			}

			// Value here is the object field, so equality depends on the stored type's Equals.
			// That type may be a MeasurementUnit, another IMeasurementUnit or a UnitPercentage,
			// and the percentage Equals has no tolerance.
			return object.Equals(this.Value, sourceUnit.Value);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// <b>GetHashCode</b> is suitable for use in hashing algorithms and data
		/// structures like a hash table.
		/// <see cref="System.Object.GetHashCode"></see>
		/// </summary>
		/// <returns>A hash code for the current <see cref="MeasurementUnitExtended"></see>.</returns>
		public override int GetHashCode() {
			// The hash comes from the stored object, so it stays consistent with Equals.
			return this.Value == null ? 0 : this.Value.GetHashCode();
		}

		/// <summary>
		/// Returns the string that represents this object.
		/// </summary>
		/// <returns>String that represents this object.</returns>
		public override string ToString() {
			return TypeDescriptor.GetConverter(typeof(MeasurementUnitExtended)).ConvertToString(this);
		}

		/// <summary>
		/// Returns the string that represents this object.
		/// </summary>
		/// <returns>String that represents this object.</returns>
		public string ToString(CultureInfo culture) {
			return TypeDescriptor.GetConverter(typeof(MeasurementUnitExtended)).ConvertToString(null, culture, this);
		}

		#endregion Instance methods

		#endregion Methods

		#region Operators

		/// <summary>
		/// Casts the argument (of <see cref="MeasurementUnit"/>) to value of <see cref="MeasurementUnitExtended"/>.
		/// </summary>
		/// <param name="unit">Argument to convert.</param>
		/// <returns>Same as <c>new MeasurementUnitExtended((IMeasurementUnit)unit)</c></returns>
		/// <exception cref="System.ArgumentNullException">
		/// 	<para>The <paramref name="unit"/> parameter is <see langword="null"/>.</para>
		/// </exception>
		public static explicit operator MeasurementUnitExtended(MeasurementUnit unit) {
			// Casting to object boxes the argument; the check throws only if MeasurementUnit is a
			// reference type and the argument is null.
			if((object)unit == null) {
				throw new ArgumentNullException("unit");
			}
			return new MeasurementUnitExtended((IMeasurementUnit)unit);
		}

		/// <summary>
		/// Determines whether the two specified struct have the same value. (See <see cref="Equals"/>)
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><b><c>True</c></b> when the two method parameters have the same value; otherwise, <b><c>false</c></b>.</returns>
		public static bool operator ==(MeasurementUnitExtended unit1, MeasurementUnitExtended unit2) {
			// For a struct, the boxed operands are never null, so this reduces to
			// unit1.Equals(unit2).
			return (((object)unit1 == null) && ((object)unit2 == null)) || (((object)unit1 != null) && ((object)unit2 != null) && (unit1.Equals(unit2)));
		}

		/// <summary>
		/// Determines whether the two specified struct have different values. (See <see cref="Equals"/>)
		/// </summary>
		/// <param name="unit1"><b>left side</b> argument.</param>
		/// <param name="unit2"><b>right side</b> argument.</param>
		/// <returns><c><b>True</b></c> when the two method parameters don't have the same value; otherwise, <c><b>false</b></c>.</returns>
		public static bool operator !=(MeasurementUnitExtended unit1, MeasurementUnitExtended unit2) {
			if(((object)unit1 == null) && ((object)unit2 == null)) {
				return false;
			}
			// As with ==, the null branches cannot fire for struct operands, so this is the
			// negation of Equals.
			return ((object)unit1 == null) || ((object)unit2 == null) || ((unit1.Equals(unit2) == false));
		}

		#endregion Operators
	}

	#endregion MeasurementUnitExtended class
}
