using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;

using IxdaLio.DrariRix.Design;

namespace IxdaLio.DrariRix.Measurement
{
	/// <summary>
	/// Defines a measurement unit and related value.
	/// </summary>
	/// <remarks>
	/// Values are converted through inner units that are based on inches, and most conversions are computed with <see cref="decimal"/> arithmetic to keep precision.
	/// </remarks>
	[TypeConverter(typeof(MeasurementUnitConverter))]
	[Serializable]
	public struct MeasurementUnit: IMeasurementUnit, ICloneable, IComparable
	{
		/// <summary>
		/// Defines <see cref="MeasurementUnit"/> instance that equals zero millimiters.
		/// </summary>
		public static readonly MeasurementUnit Empty = new MeasurementUnit(0 , MeasurementUnitType.Millimeter);

		/// <summary>
		/// Inner variable that using in number values convertions.
		/// </summary>
		private readonly static double InnerUnitsPerInch = 914400;

		/// <summary>
		/// A maximum value of <see cref="MeasurementUnit"/> structure.
		/// </summary>
		public readonly static MeasurementUnit MaxValue = new MeasurementUnit(Math.Floor((double)decimal.MaxValue / (InnerUnitsPerInch * 10)), MeasurementUnitType.Inch);

		/// <summary>
		/// A minimum value of <see cref="MeasurementUnit"/> structure.
		/// </summary>
		public readonly static MeasurementUnit MinValue = new MeasurementUnit(Math.Ceiling((double)decimal.MinValue / (InnerUnitsPerInch * 10)), MeasurementUnitType.Inch);

		/// <summary>
		/// A measurement unit current value.
		/// </summary>
		[CMXmlFieldAtt]
		private double	currentValue;

		/// <summary>
		/// A measurement unit type.
		/// </summary>
		[CMXmlFieldAtt]
		private MeasurementUnitType	type;

		/// <summary>
		/// An internal cached calculated number value of the internal units. Using for measurement units convertions.
		/// </summary>
		private double internalValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="MeasurementUnit"/> structure with integer <paramref name="unitValue"/> value.
		/// </summary>
		/// <param name="unitValue">A measurement value.</param>
		/// <param name="unitType">A type of the specified measurement value.</param>
		public MeasurementUnit(int	unitValue, MeasurementUnitType unitType)
		{
			currentValue = unitValue;
			this.type = unitType;
			this.internalValue = double.NaN;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MeasurementUnit"/> structure with <see cref="double"/> <paramref name="unitValue"/> value.
		/// </summary>
		/// <param name="unitValue">A measurement value.</param>
		/// <param name="unitType">A type of the specified measurement value.</param>
		public MeasurementUnit(double	unitValue, MeasurementUnitType unitType)
		{
			this.type = unitType;
			this.currentValue = unitValue;
			this.internalValue = double.NaN;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MeasurementUnit"/> structure.
		/// </summary>
		/// <param name="unit">An another measurement unit instance to initialize from.</param>
		/// <remarks>This constructor is necessary to performs measurement unit converstions from other measurement unit types.</remarks>
		public MeasurementUnit(IMeasurementUnit unit)
		{
			this.type = unit.UnitType;
			this.currentValue = unit.Value;
			this.internalValue = double.NaN;
		}

		///<summary>
		///Gets if measurement unit represents zero value.
		///</summary>
		[Browsable(false)]
		public bool IsEmpty
		{
			get
			{
				// An exact zero is treated as empty whatever the unit type, without converting it.
				if (currentValue == 0)
					return true;

				// Lengths count as empty within 9 internal units, the same tolerance CompareTo
				// uses for equality. 9 units is 9 / 36000 = 0.00025 mm. Values whose magnitude is
				// below one internal unit need to be under 0.009 instead.
				if (Math.Abs(InternalValue) >= 1)
					return Math.Abs(InternalValue) < 9;
				else
					return Math.Abs(InternalValue) < 0.009;
			}
		}

		/// <summary>
		/// Gets a measurement unit type of the measurement unit.
		/// </summary>
		[Description("Measurement unit type")]
		public MeasurementUnitType UnitType
		{
			get {return type;}
		}

                /// <summary>
                /// Gets or sets a measurement unit value.
                /// </summary>
                [Description("Measurement unit value")]
                public double Value
                {
                        get { return currentValue; }
                        set
                        {
                                if (currentValue != value)
                                {
                                        currentValue = value;
                                        internalValue = double.NaN;
                                }
                        }
                }

		/// <summary>
		/// Gets or sets value of the measurement unit converted to millimeters.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		public double Millimeter
		{
			get { return ConvertValueToMillimeter(Value, UnitType); }
			set
			{
				// Only the number changes: the millimeter value is converted into the current unit
				// type, so setting 25.4 on an Inch value stores 1.
				currentValue = ConvertValue(value, MeasurementUnitType.Millimeter, UnitType);
				internalValue = double.NaN;
			}
		}

		/// <summary>
		/// Gets or sets a value of the measurement unit converted to inches.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		public double Inch
		{
			get { return ConvertValueToInch(Value, UnitType); }
			set
			{
				// Same rule as Millimeter: the unit type is kept and the inch value is converted
				// into it.
				currentValue = ConvertValue(value, MeasurementUnitType.Inch, UnitType);
				internalValue = double.NaN;
			}
		}

		/// <summary>
		/// Gets a measurement unit value for inner usings in measurement unit convertions.
		/// </summary>
		private double InternalValue
		{
			get
			{
				// NaN marks a cache that has not been computed yet; every constructor and setter
				// that changes the value or unit type puts NaN back. Because this is a struct, the
				// computed cache is kept only in the variable the getter runs on, and a copy made
				// earlier still holds NaN.
				if (double.IsNaN(internalValue))
				{
					// Internal units are inches times 914400, so 1 mm becomes 914400 / 25.4 =
					// 36000 and 1 pt becomes 914400 / 72 = 12700. Magnitudes above 1 are rounded
					// to whole units so values reached by different paths, such as 25.4 mm and 1
					// in, cache the same number; fractions below 1 keep their digits so tiny
					// lengths do not all collapse to zero.
					internalValue = ConvertToInternalUnits(currentValue, type);
					if (Math.Abs(internalValue) > 1)
						internalValue = Math.Round(internalValue);
				}

				return internalValue;
			}
		}

		/// <summary>
		/// Gets a measurement unit value converted to pixels using defined device dpi.
		/// </summary>
		/// <param name="dpi">A dpi value of a device to display using pixel values.</param>
		/// <returns>Value of the measurement unit converted to pixels using <paramref name="dpi"/> value.</returns>
		public double GetPixel(float dpi)
		{
			// Zero or negative dpi would produce a meaningless pixel count, so it is rejected
			// before any conversion.
			if (dpi <= 0)
				throw new ArgumentException("Dpi value must be more than zero!", "dpi");

			// Pixels come from inches times dots per inch. For example, 1 in at 96 dpi gives 96
			// px, and 25.4 mm at 300 dpi gives 300 px.
			return Inch * dpi;
		}

		/// <summary>
		/// Sets measurement unit value with pixel value using defined device dpi.
		/// </summary>
		/// <param name="value">A number of pixels to set a measurement unit value.</param>
		/// <param name="dpi">A dpi value of a device.</param>
		public void SetPixel(double value, float dpi)
		{
			if (dpi <= 0)
				throw new ArgumentException("Dpi value must be more than zero!", "dpi");

			// The value is divided in decimal and then assigned through Inch, so the unit type
			// stays the same and the value is converted into it. For example, 150 px at 96 dpi
			// gives 1.5625 in.
			Inch = (double)((decimal)value / (decimal)dpi);
		}

		/// <summary>
		/// Creates new <see cref="MeasurementUnit"/> instance that is computed by addition of <see cref="MeasurementUnit"/> and <paramref name="unitValue"/>.
		/// </summary>
		/// <param name="unitValue">The <see cref="double"/> value to add.</param>
		/// <returns>A <see cref="MeasurementUnit"/> instance that is a sum of <see cref="MeasurementUnit"/> and <paramref name="unitValue"/>.</returns>
		public MeasurementUnit AddValue(double unitValue)
		{
			return AddValue(new MeasurementUnit(unitValue, UnitType));
		}

		/// <summary>
		/// Creates new <see cref="MeasurementUnit"/> instance that is computed by addition of <see cref="MeasurementUnit"/> and <paramref name="unitValue"/> specified by <paramref name="unitType"/> measurement unit type.
		/// </summary>
		/// <param name="unitValue">The <see cref="double"/> value to add.</param>
		/// <param name="unitType">A <paramref name="unitValue"/> measurement unit type.</param>
		/// <returns>A <see cref="MeasurementUnit"/> instance that is a sum of <see cref="MeasurementUnit"/> and <paramref name="unitValue"/> of <paramref name="unitType"/> measurement unit type.</returns>
		public MeasurementUnit AddValue(double unitValue, MeasurementUnitType unitType)
		{
			return AddValue(new MeasurementUnit(unitValue, unitType));
		}

		/// <summary>
		/// Creates new <see cref="MeasurementUnit"/> instance that is computed by addition of <see cref="MeasurementUnit"/> instance and <paramref name="unit"/> instance.
		/// </summary>
		/// <param name="unit">A <see cref="IMeasurementUnit"/> to add.</param>
		/// <returns>A new <see cref="MeasurementUnit"/> that is a sum of <see cref="MeasurementUnit"/> and <paramref name="unit"/>.</returns>
		/// <remarks>If <paramref name="unit"/> instance has specified measurement unit type that is different from <see cref="MeasurementUnit"/> instance measurement unit type, than <paramref name="unit"/> instance value will be converted to this <see cref="MeasurementUnit"/> instance measurement unit type.</remarks>
		IMeasurementUnit IMeasurementUnit.AddValue(IMeasurementUnit unit)
		{
			return AddValue(unit);
		}

		/// <summary>
		/// Creates new <see cref="MeasurementUnit"/> instance that is computed by addition of <see cref="MeasurementUnit"/> instance and <paramref name="unit"/> instance.
		/// </summary>
		/// <param name="unit">A <see cref="IMeasurementUnit"/> to add.</param>
		/// <returns>A new <see cref="MeasurementUnit"/> that is a sum of <see cref="MeasurementUnit"/> and <paramref name="unit"/>.</returns>
		/// <remarks>If <paramref name="unit"/> instance has specified measurement unit type that is different from <see cref="MeasurementUnit"/> instance measurement unit type, then <paramref name="unit"/> instance value will be converted to this <see cref="MeasurementUnit"/> instance measurement unit type.</remarks>
		public MeasurementUnit AddValue(IMeasurementUnit unit)
		{
			// With the same unit type the raw values are added directly. This avoids the round
			// trip through internal units and its rounding, so 1.1 mm + 2.2 mm stays in
			// millimeters without extra error.
			if (unit.UnitType == type)
				return new MeasurementUnit(Value + unit.Value, UnitType);

			// When this value is empty, the other operand is returned in its own unit type, so the
			// sum of 0 mm and 1 in is 1 in, not 25.4 mm. The result of a sum can therefore change
			// unit type.
			if (IsEmpty)
				return new MeasurementUnit(unit.Value, unit.UnitType);

			// Adding an empty operand returns this value unchanged, including any cached internal
			// value, instead of going through a conversion that would round it.
			if (unit.IsEmpty)
				return this;

			double localValue = InternalValue;
			// For another MeasurementUnit the cached, rounded internal value is reused; other
			// implementations are converted here without that rounding.
			double extValue = unit is MeasurementUnit ? ((MeasurementUnit) unit).InternalValue : ConvertToInternalUnits(unit.Value, unit.UnitType);

			// The sum is converted back into this value's unit type. For example, 10 mm + 1 in is
			// 36000 + 914400 internal units, which comes back as 35.4 mm.
			return new MeasurementUnit(ConvertFromInternalUnits(localValue + extValue, UnitType), UnitType);
		}

		///<summary>
		///Creates new <see cref="MeasurementUnit"/> that is computed by substrating of <paramref name="unitValue"/> from this measurement unit value.
		///</summary>
		///<param name="unitValue">The <see cref="double"/> value to substract.</param>
		///<returns>A new <see cref="MeasurementUnit"/> that is a result of substraction of <paramref name="unitValue"/> from this measurement unit value.</returns>
		public MeasurementUnit SubtractValue(double unitValue)
		{
			return SubtractValue(new MeasurementUnit(unitValue, UnitType));
		}

		///<summary>
		///Creates new <see cref="MeasurementUnit"/> that is computed by substrating of <see cref="double"/> value specified by <paramref name="unitValue"/> with measurement unit type <paramref name="unitType"/> from this measurement unit value.
		///</summary>
		///<param name="unitValue">The <see cref="double"/> value.</param>
		///<param name="unitType">A measurement unit type of the <see cref="double"/> value.</param>
		///<returns>A new <see cref="MeasurementUnit"/> instance that is a result of substraction of <see cref="double"/> value specified by <paramref name="unitValue" /> with measurement unit type <paramref name="unitType"/> from this measurement unit value.</returns>
		public MeasurementUnit SubtractValue(double unitValue, MeasurementUnitType unitType)
		{
			return SubtractValue(new MeasurementUnit(unitValue, unitType));
		}

		/// <summary>
		/// Creates new <see cref="MeasurementUnit"/> instance that is substraction of from <see cref="MeasurementUnit"/> instance <paramref name="unit"/> instance.
		/// </summary>
		/// <param name="unit">A <see cref="IMeasurementUnit"/> instance to substract.</param>
		/// <returns>A new <see cref="MeasurementUnit"/> instance that is substraction of <paramref name="unit"/> instance from this <see cref="MeasurementUnit"/> value.</returns>
		/// <remarks>If <paramref name="unit"/> instance has specified measurement unit type that is different from <see cref="MeasurementUnit"/> instance measurement unit type, then <paramref name="unit"/> instance value will be converted to this <see cref="MeasurementUnit"/> instance measurement unit type.</remarks>
		IMeasurementUnit IMeasurementUnit.SubtractValue(IMeasurementUnit unit)
		{
			return SubtractValue(unit);
		}

		/// <summary>
		/// Creates new <see cref="MeasurementUnit"/> instance that is substraction of from <see cref="MeasurementUnit"/> instance <paramref name="unit"/> instance.
		/// </summary>
		/// <param name="unit">A <see cref="IMeasurementUnit"/> instance to substract.</param>
		/// <returns>A new <see cref="MeasurementUnit"/> instance that is substraction of <paramref name="unit"/> instance from this <see cref="MeasurementUnit"/> value.</returns>
		/// <remarks>If <paramref name="unit"/> instance has specified measurement unit type that is different from <see cref="MeasurementUnit"/> instance measurement unit type, then <paramref name="unit"/> instance value will be converted to this <see cref="MeasurementUnit"/> instance measurement unit type.</remarks>
		public MeasurementUnit SubtractValue(IMeasurementUnit unit)
		{
			// Same-type subtraction works on raw values, for the same reason as in AddValue.
			if (unit.UnitType == type)
				return new MeasurementUnit(Value - unit.Value, UnitType);

			// An empty left operand gives the negated right operand in the right operand's own
			// unit type, so 0 mm - 1 in is -1 in.
			if (IsEmpty)
				return new MeasurementUnit(-unit.Value, unit.UnitType);

			if (unit.IsEmpty)
				return this;

			double localValue = InternalValue;
			double extValue = unit is MeasurementUnit ? ((MeasurementUnit) unit).InternalValue : ConvertToInternalUnits(unit.Value, unit.UnitType);

			// The difference is expressed in this value's unit type; for example, 1 in - 5.4 mm
			// gives 914400 - 194400 internal units, which is 0.7874 in.
			return new MeasurementUnit(ConvertFromInternalUnits(localValue - extValue, UnitType), UnitType);
		}

		/// <summary>
		/// Creates new <see cref="IMeasurementUnit"/> instance that is division of <see cref="IMeasurementUnit"/> instance on <paramref name="denominator"/> double value.
		/// </summary>
		/// <param name="denominator">A <see cref="double"/> value to divide.</param>
		/// <returns>A new <see cref="IMeasurementUnit"/> instance that is a division of <see cref="IMeasurementUnit"/> instance on <paramref name="denominator"/> double value.</returns>
		IMeasurementUnit IMeasurementUnit.DivideValue(double denominator)
		{
			return DivideValue(denominator);
		}

		/// <summary>
		/// Creates new <see cref="MeasurementUnit"/> instance that is division of <see cref="MeasurementUnit"/> instance on <paramref name="denominator"/> double value.
		/// </summary>
		/// <param name="denominator">A <see cref="double"/> value to divide.</param>
		/// <returns>A new <see cref="MeasurementUnit"/> instance that is a division of <see cref="MeasurementUnit"/> instance on <paramref name="denominator"/> double value.</returns>
		public MeasurementUnit DivideValue(double denominator)
		{
			if (denominator == 0)
				throw new ArgumentException("Denominator must not be zero!", "denominator");

			// The quotient keeps this value's unit type. Both operands pass through decimal, so a
			// value or denominator that is NaN, infinite or outside decimal range throws
			// OverflowException.
			return new MeasurementUnit((double)((decimal)Value / (decimal)denominator), type);
		}

		/// <summary>
		/// Creates new <see cref="MeasurementUnit"/> instance that is division of <see cref="MeasurementUnit"/> instance on <paramref name="denominator"/> <see cref="IMeasurementUnit"/> instance.
		/// </summary>
		/// <param name="denominator">A <see cref="IMeasurementUnit"/> value to divide.</param>
		/// <returns>A new <see cref="MeasurementUnit"/> instance that is a division of <see cref="MeasurementUnit"/> instance on <paramref name="denominator"/> <see cref="IMeasurementUnit"/> value.</returns>
		public MeasurementUnit DivideValue(IMeasurementUnit denominator)
		{
			// The zero check looks at the denominator's own raw value before any conversion. A
			// very small nonzero value that becomes zero after conversion is not caught here and
			// reaches the zero check in DivideValue(double).
			if (denominator.Value == 0)
				throw new ArgumentException("Denominator must not be zero!", "denominator");

			// The denominator is converted into this value's unit type and used as a plain number,
			// so the result is a length rather than a ratio. For example, 10 mm / 1 cm divides by
			// 10 and gives 1 mm.
			double denValue = ConvertValue(denominator, UnitType);

			return DivideValue(denValue);
		}

		/// <summary>
		/// Creates new <see cref="IMeasurementUnit"/> instance that is multiplying of <see cref="IMeasurementUnit"/> instance on <paramref name="multiplexor"/> double value.
		/// </summary>
		/// <param name="multiplexor">A <see cref="double"/> value to multiply.</param>
		/// <returns>A new <see cref="IMeasurementUnit"/> instance that is a multiplying of <see cref="IMeasurementUnit"/> instance on <paramref name="multiplexor"/> double value.</returns>
		IMeasurementUnit IMeasurementUnit.MultiplyValue(double multiplexor)
		{
			return MultiplyValue(multiplexor);
		}

		/// <summary>
		/// Creates new <see cref="MeasurementUnit"/> instance that is multiplying of <see cref="MeasurementUnit"/> instance on <paramref name="multiplexor"/> double value.
		/// </summary>
		/// <param name="multiplexor">A <see cref="double"/> value to multiply.</param>
		/// <returns>A new <see cref="MeasurementUnit"/> instance that is a multiplying of <see cref="MeasurementUnit"/> instance on <paramref name="multiplexor"/> double value.</returns>
		public MeasurementUnit MultiplyValue(double multiplexor)
		{
			// There is no check on the multiplier; zero gives a zero length of the same unit type,
			// and values outside decimal range throw OverflowException from the decimal casts.
			return new MeasurementUnit((double)((decimal)Value * (decimal)multiplexor), type);
		}

		/// <summary>
		/// Creates new <see cref="MeasurementUnit"/> instance that is multiplying of <see cref="MeasurementUnit"/> instance on <paramref name="multiplexor"/> <see cref="IMeasurementUnit"/> value.
		/// </summary>
		/// <param name="multiplexor">A <see cref="IMeasurementUnit"/> value to multiply.</param>
		/// <returns>A new <see cref="MeasurementUnit"/> instance that is a multiplying of <see cref="MeasurementUnit"/> instance on <paramref name="multiplexor"/> <see cref="IMeasurementUnit"/> value.</returns>
		public MeasurementUnit MultiplyValue(IMeasurementUnit multiplexor)
		{
			// The multiplier is taken as a number in this value's unit type: 2 cm * 1 cm
			// multiplies by 10 and gives 20 cm, not an area.
			double mulValue = ConvertValue(multiplexor, UnitType);

			return MultiplyValue(mulValue);
		}

		/// <summary>
		/// Parses <see cref="MeasurementUnit"/> value from string representation.
		/// </summary>
		/// <param name="valueToParse">A string value to parse.</param>
		/// <returns>A new <see cref="MeasurementUnit"/> instance that was parsed from <paramref name="valueToParse"/> string value.</returns>
		public static MeasurementUnit Parse(string valueToParse)
		{
			// Parsing and formatting go through the type converter registered for MeasurementUnit,
			// so the accepted text format is defined there.
			return (MeasurementUnit)TypeDescriptor.GetConverter(typeof(MeasurementUnit)).ConvertFromString(valueToParse);
		}

		/// <summary>
		/// Parses <see cref="MeasurementUnit"/> value from string representation.
		/// </summary>
		/// <param name="valueToParse">A string value to parse.</param>
		/// <param name="defaultUnitType">A measurement unit type that sets if <paramref name="valueToParse"/> does not contain measurement unit type information.</param>
		/// <returns>A new <see cref="MeasurementUnit"/> instance that was parsed from <paramref name="valueToParse"/> string value.</returns>
		public static MeasurementUnit Parse(string valueToParse, MeasurementUnitType defaultUnitType)
		{
			// DefaultUnitType is assigned only when the registered converter is a
			// MeasurementUnitConverter; with any other converter the default type argument has no
			// effect. The assignment is made on a converter created for this call only.
			TypeConverter mc = TypeDescriptor.GetConverter(typeof(MeasurementUnit));
			if (mc is MeasurementUnitConverter)
				mc = new MeasurementUnitConverter { DefaultUnitType = defaultUnitType };

			return (MeasurementUnit)mc.ConvertFromString(valueToParse);
		}

		///<summary>
		///Parses <see cref="MeasurementUnit"/> value from string representation.
		///</summary>
		///<param name="valueToParse">A string value to parse.</param>
		///<param name="culture">Meta-information about the culture that affects structure conversion. For more information, see <see cref="CultureInfo"/>.</param>
		///<returns>A new <see cref="MeasurementUnit"/> instance that was parsed from <paramref name="valueToParse"/> string value.</returns>
		public static MeasurementUnit Parse(string valueToParse, CultureInfo culture)
		{
			// A null context is passed; only the culture affects how numbers are parsed.
			return (MeasurementUnit)TypeDescriptor.GetConverter(typeof(MeasurementUnit)).ConvertFromString(null, culture, valueToParse);
		}

		///<summary>
		///Parses <see cref="MeasurementUnit"/> value from string representation.
		///</summary>
		///<param name="valueToParse">A string value to parse.</param>
		///<param name="defaultUnitType">A measurement unit type that sets if <paramref name="valueToParse"/> does not contain measurement unit type information.</param>
		///<param name="culture">Meta-information about the culture that affects structure conversion. For more information, see <see cref="CultureInfo"/>.</param>
		///<returns>A new <see cref="MeasurementUnit"/> instance that was parsed from <paramref name="valueToParse"/> string value.</returns>
		public static MeasurementUnit Parse(string valueToParse, MeasurementUnitType defaultUnitType, CultureInfo culture)
		{
			// The default type is set on the converter before parsing, so it must happen before
			// ConvertFromString for text without a unit suffix to get it.
			TypeConverter mc = TypeDescriptor.GetConverter(typeof(MeasurementUnit));
			if (mc is MeasurementUnitConverter)
				mc = new MeasurementUnitConverter { DefaultUnitType = defaultUnitType };

			return (MeasurementUnit)mc.ConvertFromString(null, culture, valueToParse);
		}

		/// <summary>
		/// Gets a short name of the specified <paramref name="unitType"/> unit type.
		/// </summary>
		/// <param name="unitType">An instance of <see cref="MeasurementUnitType"/> to get short name.</param>
		/// <returns>A short name of the specified <paramref name="unitType"/>.</returns>
		public static string UnitTypeShortName(MeasurementUnitType unitType)
		{
			// The short names here are the suffixes used in unit texts; a type not listed throws
			// NotSupportedException rather than producing an unnamed value.
			switch (unitType)
			{
				case MeasurementUnitType.Millimeter:
					return "mm";
				case MeasurementUnitType.Centimeter:
					return "cm";
				case MeasurementUnitType.Meter:
					return "m";
				case MeasurementUnitType.Kilometer:
					return "km";
				case MeasurementUnitType.Inch:
					return "in";
				case MeasurementUnitType.Foot:
					return "ft";
				case MeasurementUnitType.Mile:
					return "ml";
				case MeasurementUnitType.Pica:
					return "pic";
				case MeasurementUnitType.Point:
					return "pt";
				case MeasurementUnitType.Display:
					return "unit";
				case MeasurementUnitType.Document:
					return "doc";
				case MeasurementUnitType.Twip:
					return "twp";
				case MeasurementUnitType.Micron:
					return "um";
				case MeasurementUnitType.Millimeter100:
					return "mm100";
				case MeasurementUnitType.MillimeterThousandth:
					return "mm1000";
				case MeasurementUnitType.World:
					return "wu";
				default:
					throw new NotSupportedException("Support for specified measurement unit type is not yet implemented");
			}
		}

		///<summary>
		///Gets a name of the measuremen unit type specified by <paramref name="unitType"/> parameter.
		///</summary>
		///<param name="unitType">A measurement unit type.</param>
		///<returns>A name of the measuremen unit type specified by <paramref name="unitType"/> parameter.</returns>
		public static string UnitTypeName(MeasurementUnitType unitType)
		{
			return unitType.ToString();
		}

		///<summary>
		///Converts value from measurement unit type specified by <paramref name="unitTypeConvertFrom"/> to inner unit value.
		///</summary>
		///<param name="value">A value in measurement unit type specified by <paramref name="unitTypeConvertFrom"/>.</param>
		///<param name="unitTypeConvertFrom">A measurement unit type of a value to convert.</param>
		///<returns>A inner value that is converted from measurement unit type specified by <paramref name="unitTypeConvertFrom"/> parameter.</returns>
		///<remarks>This method internally uses <see cref="ConvertValueToInch(double,MeasurementUnitType)"/> method.</remarks>
		private static double ConvertToInternalUnits(double value, MeasurementUnitType unitTypeConvertFrom)
		{
			// Multiplying in decimal keeps the step exact, but an explicit double-to-decimal cast
			// throws OverflowException for NaN, infinity or magnitudes beyond decimal range. That
			// is why MaxValue and MinValue leave a factor of 10 of headroom under decimal.MaxValue
			// divided by 914400.
			double intValue = (double)((decimal)value * (decimal)InnerUnitsPerInch);

			// The double result of a decimal product cannot normally be infinite; these branches
			// clamp anyway so the inch conversion below always receives a finite number.
			if (double.IsPositiveInfinity(intValue)) 
				intValue = double.MaxValue;
			else if (double.IsNegativeInfinity(intValue)) 
				intValue = double.MinValue;
			
			// The value is scaled to internal units before the unit conversion. Because the
			// conversion is linear, the order does not change the result: 1 ft becomes 914400 * 12
			// = 10972800 internal units.
			return ConvertValueToInch(intValue, unitTypeConvertFrom);
		}

		///<summary>
		///Converts value from internal units to specified unit type.
		///</summary>
		///<param name="value">A value in inner units.</param>
		///<param name="unitTypeConvertTo">A measurement unit type that requeried to get value converted from inner units.</param>
		///<returns>A resulting value in <paramref name="unitTypeConvertTo"/> measurement unit type.</returns>
		///<remarks>This method internally uses <see cref="ConvertValue(double,MeasurementUnitType,MeasurementUnitType)"/> value to convert value from internal unit to requested <paramref name="unitTypeConvertTo" />.</remarks>
		private static double ConvertFromInternalUnits(double value, MeasurementUnitType unitTypeConvertTo)
		{
			// The internal value is treated as a value in inches scaled by 914400. Converting it
			// as inches to the target type and then dividing by 914400 gives the target value; for
			// example, 36000 to Millimeter gives 914400 mm / 914400 = 1 mm.
			return (double)((decimal)ConvertValue(value, MeasurementUnitType.Inch, unitTypeConvertTo) / (decimal)InnerUnitsPerInch);
		}

		///<summary>
		///Converts value specified by <paramref name="unit"/> parameter to measurement unit with type specified by <paramref name="unitTypeConvertTo"/> parameter.
		///</summary>
		///<param name="unit">A <see cref="IMeasurementUnit"/> value.</param>
		///<param name="unitTypeConvertTo">A <see cref="MeasurementUnitType"/> value to convert <paramref name="unit"/> to.</param>
		///<returns>A <see cref="MeasurementUnit"/> instance that is converted from <paramref name="unit"/> to specified <paramref name="unitTypeConvertTo"/> type.</returns>
		public static MeasurementUnit Convert(IMeasurementUnit unit, MeasurementUnitType unitTypeConvertTo)
		{
			return new MeasurementUnit(ConvertValue(unit, unitTypeConvertTo), unitTypeConvertTo);
		}

		/// <summary>
		/// Converts value from <paramref name="unit"/> measurement unit instance to measurement unit with type specified by <paramref name="unitTypeConvertTo"/> parameter.
		/// </summary>
		/// <param name="unit">A <see cref="IMeasurementUnit"/> value.</param>
		/// <param name="unitTypeConvertTo">A <see cref="MeasurementUnitType"/> value to convert <paramref name="unit"/> to.</param>
		/// <returns>Result of conversion of <paramref name="unit"/> measurement unit instance to measurement unit with type specified by <paramref name="unitTypeConvertTo"/> parameter.</returns>
		public static double ConvertValue(IMeasurementUnit unit, MeasurementUnitType unitTypeConvertTo)
		{
			// With the same type the raw value is returned as is, with no decimal round trip.
			if (unit.UnitType == unitTypeConvertTo)
				return unit.Value;

			switch (unitTypeConvertTo)
			{
				case MeasurementUnitType.Millimeter:
					// Metric targets are derived from the source's Millimeter property, imperial,
					// typographic and screen targets from its Inch property, so the source
					// implementation's own conversions decide the result.
					return unit.Millimeter;
				case MeasurementUnitType.Centimeter:
					return (double)((decimal)unit.Millimeter / 10);
				case MeasurementUnitType.Meter:
					return (double)((decimal)unit.Millimeter / 1000);
				case MeasurementUnitType.Kilometer:
					return (double)((decimal)unit.Millimeter / 1000000);
				case MeasurementUnitType.Inch:
					return unit.Inch;
				case MeasurementUnitType.Foot:
					return (double)((decimal)unit.Inch / 12);
				case MeasurementUnitType.Mile:
					// A mile is 63360 inches (5280 ft * 12 in).
					return (double)((decimal)unit.Inch / 63360);
				case MeasurementUnitType.Pica:
					// Pica is 6 per inch, Point 72, Display 75, Document 300 and Twip 1440 per
					// inch. For example, 0.5 in is 36 pt or 720 twips.
					return (double)((decimal)unit.Inch * 6);
				case MeasurementUnitType.Point:
					return (double)((decimal)unit.Inch * 72);
				case MeasurementUnitType.Display:
					return (double)((decimal)unit.Inch * 75);
				case MeasurementUnitType.Document:
					return (double)((decimal)unit.Inch * 300);
				case MeasurementUnitType.Twip:
					return (double)((decimal)unit.Inch * 1440);
				case MeasurementUnitType.Micron:
				case MeasurementUnitType.MillimeterThousandth:
					return (double)((decimal)unit.Millimeter * 1000);
				case MeasurementUnitType.Millimeter100:
					return (double)((decimal)unit.Millimeter * 100);
				case MeasurementUnitType.World:
					// A world unit is taken as one millimeter.
					return unit.Millimeter;
 
				default:
					throw new NotImplementedException(string.Format("Support for specified MeasurementUnitType.{0} is not implemented yet", unitTypeConvertTo.ToString()));
			}
		}
		
		/// <summary>
		/// Converts value from <paramref name="unitValue"/> measurement unit type to measurement unit with type specified by <paramref name="unitTypeConvertTo"/> parameter.
		/// </summary>
		/// <param name="unitValue">A <see cref="double"/> measurement unit value.</param>
		/// <param name="unitTypeConvertFrom">A <see cref="MeasurementUnitType"/> value that represents measurement unit type for <paramref name="unitValue"/> value.</param>
		/// <param name="unitTypeConvertTo">A <see cref="MeasurementUnitType"/> value to convert <paramref name="unitValue"/> to.</param>
		/// <returns>Result of convertion of <paramref name="unitValue"/> measurement unit of type <paramref name="unitTypeConvertFrom"/> to measurement unit with type specified by <paramref name="unitTypeConvertTo"/> parameter.</returns>
		public static double ConvertValue(double unitValue, MeasurementUnitType unitTypeConvertFrom, MeasurementUnitType unitTypeConvertTo)
		{
			// The same-type shortcut keeps the value free of the decimal casts below, which would
			// otherwise throw for NaN or infinite inputs.
			if (unitTypeConvertFrom == unitTypeConvertTo)
				return unitValue;

			switch (unitTypeConvertTo)
			{
				case MeasurementUnitType.Millimeter:
					return ConvertValueToMillimeter(unitValue, unitTypeConvertFrom);
				case MeasurementUnitType.Centimeter:
					// Metric targets pass through millimeters and imperial or screen targets
					// through inches, so each conversion makes at most one crossing between the
					// two systems.
					return (double)((decimal)ConvertValueToMillimeter(unitValue, unitTypeConvertFrom) / 10);
				case MeasurementUnitType.Meter:
					return (double)((decimal)ConvertValueToMillimeter(unitValue, unitTypeConvertFrom) / 1000);
				case MeasurementUnitType.Kilometer:
					return (double)((decimal)ConvertValueToMillimeter(unitValue, unitTypeConvertFrom) / 1000000);
				case MeasurementUnitType.Inch:
					return ConvertValueToInch(unitValue, unitTypeConvertFrom);
				case MeasurementUnitType.Foot:
					return (double)((decimal)ConvertValueToInch(unitValue, unitTypeConvertFrom) / 12);
				case MeasurementUnitType.Mile:
					return (double)((decimal)ConvertValueToInch(unitValue, unitTypeConvertFrom) / 63360);
				case MeasurementUnitType.Pica:
					return (double)((decimal)ConvertValueToInch(unitValue, unitTypeConvertFrom) * 6);
				case MeasurementUnitType.Point:
					return (double)((decimal)ConvertValueToInch(unitValue, unitTypeConvertFrom) * 72);
				case MeasurementUnitType.Display:
					return (double)((decimal)ConvertValueToInch(unitValue, unitTypeConvertFrom) * 75);
				case MeasurementUnitType.Document:
					return (double)((decimal)ConvertValueToInch(unitValue, unitTypeConvertFrom) * 300);
				case MeasurementUnitType.Twip:
					return (double)((decimal)ConvertValueToInch(unitValue, unitTypeConvertFrom) * 1440);
				case MeasurementUnitType.Micron:
				case MeasurementUnitType.MillimeterThousandth:
					return (double)((decimal)ConvertValueToMillimeter(unitValue, unitTypeConvertFrom) * 1000);
				case MeasurementUnitType.Millimeter100:
					return (double)((decimal)ConvertValueToMillimeter(unitValue, unitTypeConvertFrom) * 100);
				case MeasurementUnitType.World:
					return ConvertValueToMillimeter(unitValue, unitTypeConvertFrom);
 
				default:
					throw new NotImplementedException(string.Format("Support for specified MeasurementUnitType.{0} is not implemented yet", unitTypeConvertTo.ToString()));
			}
		}

		///<summary>
		///Converts value from <paramref name="unitValue"/> measurement unit type to millimeters.
		///</summary>
		///<param name="unitValue">A <see cref="double"/> measurement unit value.</param>
		///<param name="unitTypeConvertFrom">A <see cref="MeasurementUnitType"/> value that represents measurement unit type for <paramref name="unitValue"/> value.</param>
		///<returns>Result of convertion of <paramref name="unitValue"/> measurement unit of type <paramref name="unitTypeConvertFrom"/> to millimeters.</returns>
		public static double ConvertValueToMillimeter(double unitValue, MeasurementUnitType unitTypeConvertFrom)
		{
			switch (unitTypeConvertFrom)
			{
				case MeasurementUnitType.Millimeter:
					return unitValue;

				case MeasurementUnitType.Centimeter:
					return (double)((decimal)unitValue * 10);

				case MeasurementUnitType.Meter:
					return (double)((decimal)unitValue * 1000);

				case MeasurementUnitType.Kilometer:
					return (double)((decimal)unitValue * 1000000);

				case MeasurementUnitType.Inch:
					// 25.4 mm per inch is exact, so inch, foot and mile values convert without a
					// lossy factor: 1 ft gives 304.8 mm.
					return (double)((decimal)unitValue * 25.4m);

				case MeasurementUnitType.Foot:
					return (double)((decimal)unitValue * (25.4m * 12));

				case MeasurementUnitType.Mile:
					return (double)((decimal)unitValue * (25.4m * 63360));

				case MeasurementUnitType.Pica:
					// Here the product with 25.4 is taken in double before the decimal division.
					// For example, 12 pt gives 304.8 / 72 = 4.2333... mm.
					return (double)((decimal)(unitValue * 25.4) / 6);

				case MeasurementUnitType.Point:
					return (double)((decimal)(unitValue * 25.4) / 72);

				case MeasurementUnitType.Display:
					return (double)((decimal)(unitValue * 25.4) / 75);

				case MeasurementUnitType.Document:
					return (double)((decimal)(unitValue * 25.4) / 300);

				case MeasurementUnitType.Twip:
					return (double)((decimal)(unitValue * 25.4) / 1440);

				case MeasurementUnitType.Micron:
				case MeasurementUnitType.MillimeterThousandth:
					return (double)((decimal)unitValue / 1000);

				case MeasurementUnitType.Millimeter100:
					return (double)((decimal)unitValue / 100);

				case MeasurementUnitType.World:
					return unitValue;

				default:
					throw new NotImplementedException(string.Format("Support for specified MeasurementUnitType.{0} is not implemented yet", unitTypeConvertFrom.ToString()));
			}
		}

		///<summary>
		///Converts value from <paramref name="unitValue"/> measurement unit type to inches.
		///</summary>
		///<param name="unitValue">A <see cref="double"/> measurement unit value.</param>
		///<param name="unitTypeConvertFrom">A <see cref="MeasurementUnitType"/> value that represents measurement unit type for <paramref name="unitValue"/> value.</param>
		///<returns>Result of convertion of <paramref name="unitValue"/> measurement unit of type <paramref name="unitTypeConvertFrom"/> to inches.</returns>
		public static double ConvertValueToInch(double unitValue, MeasurementUnitType unitTypeConvertFrom)
		{
			switch (unitTypeConvertFrom)
			{
				case MeasurementUnitType.Millimeter:
					return (double)((decimal)unitValue / 25.4m);

				case MeasurementUnitType.Centimeter:
					// 2.54 mm per tenth of an inch; this is the same as dividing centimeters by
					// 2.54 cm per inch.
					return (double)((decimal)unitValue / (25.4m / 10));

				case MeasurementUnitType.Meter:
					// Meters are scaled to centimeters in double first (1 m to 100 cm), then
					// divided by 2.54, giving 39.37 in.
					return (double)((decimal)(unitValue * 100) / (25.4m / 10));

				case MeasurementUnitType.Kilometer:
					// 1 km is 100000 cm, which gives about 39370.08 in.
					return (double)((decimal)(unitValue * 100000) / (25.4m / 10));

				case MeasurementUnitType.Inch:
					return unitValue;

				case MeasurementUnitType.Foot:
					return (double)((decimal)unitValue * 12);

				case MeasurementUnitType.Mile:
					return (double)((decimal)unitValue * 63360);

				case MeasurementUnitType.Pica:
					return (double)((decimal)unitValue / 6);

				case MeasurementUnitType.Point:
					return (double)((decimal)unitValue / 72);

				case MeasurementUnitType.Display:
					return (double)((decimal)unitValue / 75);

				case MeasurementUnitType.Document:
					return (double)((decimal)unitValue / 300);

				case MeasurementUnitType.Twip:
					return (double)((decimal)unitValue / 1440);

				case MeasurementUnitType.Micron:
				case MeasurementUnitType.MillimeterThousandth:
					return (double)((decimal)unitValue / 25400m);

				case MeasurementUnitType.Millimeter100:
					return (double)((decimal)unitValue / 2540m);

				case MeasurementUnitType.World:
					return (double)((decimal)unitValue / 25.4m);

				default:
					throw new NotImplementedException(string.Format("Support for specified MeasurementUnitType.{0} is not implemented yet", unitTypeConvertFrom.ToString()));
			}
		}

		///<summary>
		///Converts graphics unit value with specified graphics unit to measurement unit type and value specified with created <see cref="MeasurementUnit"/> instance.
		///</summary>
		///<param name="graphicsUnitValue">A graphics unit value to convert to <see cref="MeasurementUnit"/>.</param>
		///<param name="graphics">A <see cref="Graphics"/> that sets <see cref="Graphics"/> page unit to use to convert <paramref name="graphicsUnitValue"/>.</param>
		///<param name="unitTypeConvertTo">A measurement unit type to convert graphics unit value to.</param>
		///<returns>A measurement unit value with requested type.</returns>
		public static double ConvertFromGraphicsUnitValue(double graphicsUnitValue, Graphics graphics, MeasurementUnitType unitTypeConvertTo)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics");

			// Pixel page units need the device resolution; only the horizontal dpi is used, so
			// vertical lengths on a device with different DpiX and DpiY would use the horizontal
			// resolution.
			if (graphics.PageUnit == GraphicsUnit.Pixel)
				return UnitPixel.FromPixel(graphicsUnitValue, graphics.DpiX, unitTypeConvertTo).Value;

			MeasurementUnitType unitType = unitTypeConvertTo;

			// Only Display, Point, Inch, Document and Millimeter map to a unit type; World and any
			// other page unit throw. The initial value of unitType is always replaced or an
			// exception is thrown.
			switch (graphics.PageUnit)
			{
				case GraphicsUnit.Display:
					unitType = MeasurementUnitType.Display;
					break;
				case GraphicsUnit.Point:
					unitType = MeasurementUnitType.Point;
					break;
				case GraphicsUnit.Inch:
					unitType = MeasurementUnitType.Inch;
					break;
				case GraphicsUnit.Document:
					unitType = MeasurementUnitType.Document;
					break;
				case GraphicsUnit.Millimeter:
					unitType = MeasurementUnitType.Millimeter;
					break;
				default:
					throw new NotSupportedException(string.Format("Convertion from GraphicsUnit.{0} is not supported", graphics.PageUnit));
			}

			// graphicsUnitValue is read as a value in the page unit of graphics and converted to
			// the requested type. For example, 72 with PageUnit Point and Inch requested gives 1.
			return MeasurementUnit.ConvertValue(graphicsUnitValue, unitType, unitTypeConvertTo);
		}

		/// <summary>
		/// Converts value from <paramref name="unitValue"/> measurement unit instance to measurement unit value of graphics unit.
		/// </summary>
		/// <param name="unitValue">A <see cref="IMeasurementUnit"/> value.</param>
		/// <param name="graphics">A <see cref="Graphics"/> that sets measurement unit type of the graphics.</param>
		/// <returns>Result of conversion of <paramref name="unitValue"/> measurement unit instance to measurement unit value of graphics unit.</returns>
		public static double ConvertToGraphicsUnitValue(IMeasurementUnit unitValue, Graphics graphics)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics");

			if (graphics.PageUnit == GraphicsUnit.Pixel)
				return UnitPixel.ToPixel(unitValue, graphics.DpiX).Value;

			// The starting value is replaced in every case of the switch below that does not
			// throw.
			MeasurementUnitType unitType = unitValue.UnitType;

			switch (graphics.PageUnit)
			{
				case GraphicsUnit.Display:
					unitType = MeasurementUnitType.Display;
					break;
				case GraphicsUnit.Point:
					unitType = MeasurementUnitType.Point;
					break;
				case GraphicsUnit.Inch:
					unitType = MeasurementUnitType.Inch;
					break;
				case GraphicsUnit.Document:
					unitType = MeasurementUnitType.Document;
					break;
				case GraphicsUnit.Millimeter:
					unitType = MeasurementUnitType.Millimeter;
					break;
				default:
					throw new NotSupportedException(string.Format("Convertion to GraphicsUnit.{0} is not supported", graphics.PageUnit));
			}

			// The result is the number to hand to the Graphics at its current page unit; for
			// example, 1 in under PageUnit Document gives 300.
			return MeasurementUnit.ConvertValue(unitValue, unitType);
		}

		///<summary>
		///Creates new <see cref="MeasurementUnit"/> struct that is a copy of this <see cref="MeasurementUnit"/> structure instance.
		///</summary>
		///<returns>A <see cref="MeasurementUnit"/> structure that is a copy of this <see cref="MeasurementUnit"/> structure instance.</returns>
		object ICloneable.Clone()
		{
			// The clone copies only the value and unit type; its internal value is computed again
			// when first needed.
			return new MeasurementUnit(Value, UnitType);
		}

		///<summary>
		///Compares two objects. An implementation returns an indication of the relative values of <see cref="MeasurementUnit"/> instance and <paramref name="obj"/> value.
		///</summary>
		///<param name="obj">A comparable object.</param>
		///<returns>A signed number indicating the relative values of <see cref="MeasurementUnit"/> instance and <paramref name="obj"/> parameter.
		///<list type="table"><listheader><term>Return value</term><description>Description</description></listheader>
		///<item><term>Less than zero</term><description><see cref="MeasurementUnit"/> instance is less than <paramref name="obj"/> parameter.</description></item>
		///<item><term>Zero</term><description><see cref="MeasurementUnit"/> instance is equal to <paramref name="obj"/> parameter.</description></item>
		///<item><term>Greater than zero</term><description><see cref="MeasurementUnit"/> instance is greater than <paramref name="obj"/> parameter.</description></item>
		///</list></returns>
		public int CompareTo(object obj)
		{
			// Every IMeasurementUnit can be compared; any other object type, including null,
			// throws rather than being ordered first or last.
			if (!(obj is IMeasurementUnit))
				throw new NotSupportedException("Comparing to specified object type is not supported");

			double localValue = InternalValue;
			double extValue = 0;

			if (obj is MeasurementUnit)
				extValue = ((MeasurementUnit) obj).InternalValue;
			else
				extValue = ConvertToInternalUnits(((IMeasurementUnit) obj).Value, ((IMeasurementUnit) obj).UnitType);

			// Both sides are in internal units here, so values in different unit types are
			// compared by physical length rather than by their raw numbers.
			if (localValue == extValue)
				return 0;

			// When both values are below one internal unit, the tolerance scales with the larger
			// magnitude: 9 / (int)(1000 / max). For example, max = 0.5 gives pow = 2000 and a
			// tolerance of 0.0045. Two exact zeros never get here because the equality test above
			// returns first, so max is never zero at this point.
			if (Math.Abs(localValue) < 1 && Math.Abs(extValue) < 1)
			{
				double max = Math.Max(Math.Abs(localValue), Math.Abs(extValue));
				int pow = (int)(1000 / max);

				if (Math.Abs(localValue - extValue) < 9.0 / pow)
					return 0;

				if (localValue <= extValue)
					return -1;

				return 1;
			}
			else
			{
				// Above one internal unit, differences under 9 internal units compare as equal, so
				// 25.4 mm and 1 in are equal even after rounding in either conversion. This
				// tolerance means equality is not transitive across a chain of nearly equal
				// values.
				if (Math.Abs(localValue - extValue) < 9.0)
					return 0;

				if (localValue <= extValue)
					return -1;

				return 1;
			}
		}

		///<summary>
		///Returns a value indicating whether this instance is equal to a specified object.
		///</summary>
		///<param name="obj">An object to compare to this instance.</param>
		///<returns>true if <paramref name="obj" /> is an instance of <see cref="IMeasurementUnit"/> and equals the value of this instance; otherwise, false.</returns>
		public override bool Equals(object obj)
		{
			// A null or non-length object is unequal rather than throwing, unlike CompareTo, which
			// throws for such arguments.
			if (obj == null || !(obj is IMeasurementUnit))
				return false;

			return CompareTo(obj) == 0;
		}

		///<summary>
		///Returns the hash code for this instance.
		///</summary>
		///<returns>A 32-bit signed integer hash code.</returns>
		public override int GetHashCode()
		{
			// The hash comes from the rounded internal value, so two values that differ by less
			// than the equality tolerance may still produce different hashes.
			return InternalValue.GetHashCode();
		}

		///<summary>
		///Converts <see cref="MeasurementUnit"/> structure to it's string representation.
		///</summary>
		///<returns>A string representation of <see cref="MeasurementUnit"/> value.</returns>
		public override string ToString()
		{
			return TypeDescriptor.GetConverter(typeof(MeasurementUnit)).ConvertToString(this);
		}

		///<summary>
		///Converts <see cref="MeasurementUnit"/> structure to it's string representation.
		///</summary>
		///<param name="culture">Meta-information about the culture that affects structure conversion. For more information, see <see cref="CultureInfo"/>.</param>
		///<returns>A string representation of <see cref="MeasurementUnit"/> value.</returns>
		public string ToString(CultureInfo culture)
		{
			return TypeDescriptor.GetConverter(typeof(MeasurementUnit)).ConvertToString(null, culture, this);
		}

		///<summary>
		///Converts <see cref="MeasurementUnit"/> structure to the <see cref="UnitMillimeter"/> structure instance.
		///</summary>
		///<param name="unit">A measurement unit value.</param>
		///<returns>A <see cref="UnitMillimeter"/> instance that was converted from <see cref="MeasurementUnit"/>.</returns>
		public static implicit operator UnitMillimeter(MeasurementUnit unit)
		{
			// The conversion produces a millimeter value computed directly from the stored value
			// rather than from the rounded internal value.
			return new UnitMillimeter(ConvertValueToMillimeter(unit.Value, unit.UnitType));
		}

		///<summary>
		///Converts <see cref="UnitMillimeter"/> structure instance to the <see cref="MeasurementUnit"/> structure.
		///</summary>
		///<param name="unit">A <see cref="IMeasurementUnit"/>.</param>
		///<returns>A <see cref="MeasurementUnit"/> instance that was converted from <see cref="UnitMillimeter"/>.</returns>
		public static implicit operator MeasurementUnit(UnitMillimeter unit)
		{
			return new MeasurementUnit(unit.Value, unit.UnitType);
		}

		///<summary>
		///Converts <see cref="MeasurementUnit"/> structure to the <see cref="UnitInch"/> structure instance.
		///</summary>
		///<param name="unit">A measurement unit value.</param>
		///<returns>A <see cref="UnitInch"/> instance that was converted from <see cref="MeasurementUnit"/>.</returns>
		public static implicit operator UnitInch(MeasurementUnit unit)
		{
			return new UnitInch(ConvertValueToInch(unit.Value, unit.UnitType));
		}

		///<summary>
		///Converts <see cref="UnitInch"/> structure instance to the <see cref="MeasurementUnit"/> structure.
		///</summary>
		///<param name="unit">An inch value.</param>
		///<returns>A <see cref="MeasurementUnit"/> instance that was converted from <see cref="UnitInch"/>.</returns>
		public static implicit operator MeasurementUnit(UnitInch unit)
		{
			return new MeasurementUnit(unit.Value, unit.UnitType);
		}

		///<summary>
		///Compares<see cref="MeasurementUnit"/>with<see cref="IMeasurementUnit"/>values.
		///</summary>
		///<param name="unit1">A <see cref="MeasurementUnit"/> value to compare.</param>
		///<param name="unit2">A <see cref="IMeasurementUnit"/> value to compare.</param>
		///<returns><c>true</c> if <paramref name="unit1"/> parameter is equal to<paramref name="unit2"/>parameter by measurement unit with the measurement unit and by the value with the value, otherwise<c>false</c></returns>
		///<remarks>If <paramref name="unit2"/>has different measurement unit type than<paramref name="unit1"/>, than <paramref name="unit2"/>will be converted to <paramref name="unit1"/>measurement unit for value comparison.</remarks>
		public static bool operator ==(MeasurementUnit unit1, IMeasurementUnit unit2)
		{
			// A MeasurementUnit converted to object is a boxed struct and is never null, so only
			// the interface operand can make the null branches true. The other operand is copied
			// into a MeasurementUnit so the tolerance in CompareTo applies.
			return ((object)unit1 == null && unit2 == null) || ((object)unit1 != null && unit2 != null &&  unit1.Equals(new MeasurementUnit(unit2.Value, unit2.UnitType)));
		}

		///<summary>
		///Compares<see cref="IMeasurementUnit"/>with<see cref="MeasurementUnit"/>values.
		///</summary>
		///<param name="unit1">A <see cref="IMeasurementUnit"/> value to compare.</param>
		///<param name="unit2">A <see cref="MeasurementUnit"/> value to compare.</param>
		///<returns><c>true</c> if <paramref name="unit1"/> parameter is equal to <paramref name="unit2"/>parameter by measurement unit with the measurement unit and by the value with the value, otherwise<c>false</c></returns>
		///<remarks>If <paramref name="unit1"/>has different measurement unit type than <paramref name="unit2"/>, than <paramref name="unit1"/>will be converted to <paramref name="unit2"/>measurement unit for value comparison.</remarks>
		public static bool operator ==(IMeasurementUnit unit1, MeasurementUnit unit2)
		{
			// Both null is equal, exactly one null is unequal; otherwise equality follows the
			// tolerant CompareTo through Equals.
			if (unit1 == null && (object)unit2 == null)
				return true;

			if (unit1 == null || (object)unit2 == null)
				return false;

			MeasurementUnit calcUnit1 = new MeasurementUnit(unit1.Value, unit1.UnitType);

			return calcUnit1.Equals(unit2);
		}

		///<summary>
		///Compares<see cref="MeasurementUnit"/>with<see cref="MeasurementUnit"/>values.
		///</summary>
		///<param name="unit1">A <see cref="MeasurementUnit"/> value to compare.</param>
		///<param name="unit2">A <see cref="MeasurementUnit"/> value to compare.</param>
		///<returns><c>true</c> if <paramref name="unit1" /> parameter is equal to <paramref name="unit2"/> parameter by measurement unit with the measurement unit and by the value with the value, otherwise<c>false</c></returns>
		///<remarks>If <paramref name="unit1"/>has different measurement unit type than <paramref name="unit2"/>, than <paramref name="unit1"/>will be converted to <paramref name="unit2"/>measurement unit for value comparison.</remarks>
		public static bool operator ==(MeasurementUnit unit1, MeasurementUnit unit2)
		{
			return ((object)unit1 == null && (object)unit2 == null) || ((object)unit1 != null && (object)unit2 != null && unit1.Equals(unit2));
		}

		///<summary>
		///Compares<see cref="MeasurementUnit"/>with<see cref="IMeasurementUnit"/>values.
		///</summary>
		///<param name="unit1">A <see cref="MeasurementUnit"/> value to compare.</param>
		///<param name="unit2">A <see cref="IMeasurementUnit"/> value to compare.</param>
		///<returns><c>true</c> if <paramref name="unit1" /> parameter is not equal to <paramref name="unit2"/> parameter by measurement unit or by the value, otherwise<c>false</c></returns>
		///<remarks>If <paramref name="unit2"/>has different measurement unit type than <paramref name="unit1"/>, than <paramref name="unit2"/>will be converted to <paramref name="unit1"/>measurement unit for value comparison.</remarks>
		public static bool operator !=(MeasurementUnit unit1, IMeasurementUnit unit2)
		{
			// This mirrors operator == so that != is always its exact negation, including for null
			// operands.
			if ((object)unit1 == null && unit2 == null)
				return false;

			return (object)unit1 == null || unit2 == null || unit1.Equals(new MeasurementUnit(unit2.Value, unit2.UnitType)) == false;
		}

		///<summary>
		///Compares<see cref="IMeasurementUnit"/>with<see cref="MeasurementUnit"/>values.
		///</summary>
		///<param name="unit1">A <see cref="IMeasurementUnit"/> value to compare.</param>
		///<param name="unit2">A <see cref="MeasurementUnit"/> value to compare.</param>
		///<returns><c>true</c> if <paramref name="unit1" /> parameter is not equal to <paramref name="unit2"/> parameter by measurement unit or by the value, otherwise<c>false</c></returns>
		///<remarks>If <paramref name="unit1"/>has different measurement unit type than <paramref name="unit2"/>, than <paramref name="unit1"/>will be converted to <paramref name="unit2" />measurement unit for value comparison.</remarks>
		public static bool operator !=(IMeasurementUnit unit1, MeasurementUnit unit2)
		{
			if (unit1 == null && (object)unit2 == null)
				return false;

			if (unit1 == null || (object)unit2 == null)
				return true;

			MeasurementUnit calcUnit1 = new MeasurementUnit(unit1.Value, unit1.UnitType);

			return calcUnit1.Equals(unit2) == false;
		}

		///<summary>
		///Compares<see cref="MeasurementUnit"/>with<see cref="MeasurementUnit"/>values.
		///</summary>
		///<param name="unit1">A <see cref="MeasurementUnit"/> value to compare.</param>
		///<param name="unit2">A <see cref="MeasurementUnit"/> value to compare.</param>
		///<returns><c>true</c> if <paramref name="unit1"/> parameter is not equal to <paramref name="unit2"/> parameter by measurement unit or by the value, otherwise<c>false</c></returns>
		///<remarks>If <paramref name="unit1"/>has different measurement unit type than <paramref name="unit2"/>, than <paramref name="unit1"/>will be converted to <paramref name="unit2"/>measurement unit for value comparison.</remarks>
		public static bool operator !=(MeasurementUnit unit1, MeasurementUnit unit2)
		{
			if ((object)unit1 == null && (object)unit2 == null)
				return false;

			return (object)unit1 == null || (object)unit2 == null || unit1.Equals(unit2) == false;
		}

		///<summary>
		///Returns a value indicating whether a specified <see cref="MeasurementUnit"/>instance value is less than another specified <see cref="IMeasurementUnit"/> instance value.
		///</summary>
		///<param name="unit1">A <see cref="MeasurementUnit"/> to compare.</param>
		///<param name="unit2">A <see cref="IMeasurementUnit"/> to compare.</param>
		///<returns>true if the <paramref name="unit1" /> is less than the <paramref name="unit2"/>; otherwise, false.</returns>
		///<remarks>If <paramref name="unit2"/>has different measurement unit type than <paramref name="unit1"/>, than <paramref name="unit2"/>will be converted to <paramref name="unit1"/>measurement unit for comparing.</remarks>
		public static bool operator <(MeasurementUnit unit1, IMeasurementUnit unit2)
		{
			if ((object)unit1 == null)
				return false;

			// A null right operand makes any value count as less, and a null left operand is never
			// less. CompareTo returns only -1, 0 or 1, so the test against -1 is complete.
			return unit2 == null || unit1.CompareTo(new MeasurementUnit(unit2.Value, unit2.UnitType)) == -1;
		}

		///<summary>
		///Returns a value indicating whether a specified <see cref="IMeasurementUnit"/> instance value is less than another specified <see cref="MeasurementUnit"/> instance value.
		///</summary>
		///<param name="unit1">A <see cref="IMeasurementUnit"/> to compare.</param>
		///<param name="unit2">A <see cref="MeasurementUnit"/> to compare.</param>
		///<returns>true if the <paramref name="unit1" /> is less than the <paramref name="unit2"/>; otherwise, false.</returns>
		///<remarks>If <paramref name="unit1"/>has different measurement unit type than <paramref name="unit2"/>, than <paramref name="unit1"/>will be converted to <paramref name="unit2"/>measurement unit for comparing.</remarks>
		public static bool operator <(IMeasurementUnit unit1, MeasurementUnit unit2)
		{
			// Values within the equality tolerance are never less or greater than each other.
			if (unit1 == null)
				return false;

			if ((object)unit2 == null)
				return true;

			MeasurementUnit calcUnit1 = new MeasurementUnit(unit1.Value, unit1.UnitType);

			return calcUnit1.CompareTo(unit2) == -1;
		}

		///<summary>
		///Returns a value indicating whether a specified <see cref="MeasurementUnit"/> instance value is less than another specified <see cref="MeasurementUnit"/> instance value.
		///</summary>
		///<param name="unit1">A <see cref="MeasurementUnit"/> to compare.</param>
		///<param name="unit2">A <see cref="MeasurementUnit"/> to compare.</param>
		///<returns>true if the <paramref name="unit1" /> is less than the <paramref name="unit2"/>; otherwise, false.</returns>
		///<remarks>If <paramref name="unit1"/>has different measurement unit type than <paramref name="unit2" />, than <paramref name="unit1"/>will be converted to <paramref name="unit2"/>measurement unit for comparing.</remarks>
		public static bool operator <(MeasurementUnit unit1, MeasurementUnit unit2)
		{
			if ((object)unit1 == null)
				return false;

			return (object)unit2 == null || unit1.CompareTo(unit2) == -1;
		}

		///<summary>
		///Returns a value indicating whether a <see cref="MeasurementUnit"/> instance value is greater than another <see cref="IMeasurementUnit"/> instance value.
		///</summary>
		///<param name="unit1">A <see cref="MeasurementUnit"/> to compare.</param>
		///<param name="unit2">A <see cref="IMeasurementUnit"/> to compare.</param>
		///<returns>true if the <paramref name="unit1" /> is greater than the <paramref name="unit2"/>; otherwise, false.</returns>
		///<remarks>If <paramref name="unit2" /> has different measurement unit type than <paramref name="unit1"/>, than <paramref name="unit2"/>will be converted to <paramref name="unit1"/>measurement unit for comparing.</remarks>
		public static bool operator >(MeasurementUnit unit1, IMeasurementUnit unit2)
		{
			if ((object)unit1 == null)
				return false;

			return unit2 == null || unit1.CompareTo(new MeasurementUnit(unit2.Value, unit2.UnitType)) == 1;
		}

		///<summary>
		///Returns a value indicating whether a <see cref="IMeasurementUnit"/> instance value is greater than another <see cref="MeasurementUnit"/> instance value.
		///</summary>
		///<param name="unit1">A <see cref="IMeasurementUnit"/> to compare.</param>
		///<param name="unit2">A <see cref="MeasurementUnit"/> to compare.</param>
		///<returns>true if the <paramref name="unit1"/> is greater than the <paramref name="unit2"/>; otherwise, false.</returns>
		///<remarks>If <paramref name="unit1"/>has different measurement unit type than <paramref name="unit2"/>, than <paramref name="unit1"/>will be converted to <paramref name="unit2" />measurement unit for comparing.</remarks>
		public static bool operator >(IMeasurementUnit unit1, MeasurementUnit unit2)
		{
			if (unit1 == null)
				return false;

			if ((object)unit2 == null)
				return true;

			MeasurementUnit calcUnit1 = new MeasurementUnit(unit1.Value, unit1.UnitType);

			return calcUnit1.CompareTo(unit2) == 1;
		}

		///<summary>
		///Returns a value indicating whether a <see cref="MeasurementUnit"/> instance value is greater than another <see cref="MeasurementUnit"/> instance value.
		///</summary>
		///<param name="unit1">A <see cref="MeasurementUnit"/> to compare.</param>
		///<param name="unit2">A <see cref="MeasurementUnit"/> to compare.</param>
		///<returns>true if the <paramref name="unit1" /> is greater than the <paramref name="unit2"/>; otherwise, false.</returns>
		///<remarks>If <paramref name="unit2"/>has different measurement unit type than <paramref name="unit1" />, than <paramref name="unit2"/>will be converted to <paramref name="unit1"/>measurement unit for comparing.</remarks>
		public static bool operator >(MeasurementUnit unit1, MeasurementUnit unit2)
		{
			if ((object)unit1 == null)
				return false;

			return (object)unit2 == null || unit1.CompareTo(unit2) == 1;
		}

		///<summary>
		///Returns a value indicating whether a specified <see cref="MeasurementUnit"/> instance value is less or equal than another specified <see cref="IMeasurementUnit"/> instance value.
		///</summary>
		///<param name="unit1">A <see cref="MeasurementUnit"/> to compare.</param>
		///<param name="unit2">A <see cref="IMeasurementUnit"/> to compare.</param>
		///<returns>true if the <paramref name="unit1"/> is less than or equal to the <paramref name="unit2"/>; otherwise, false.</returns>
		///<remarks>If <paramref name="unit2"/>has different measurement unit type than <paramref name="unit1"/>, than <paramref name="unit2"/>will be converted to <paramref name="unit1"/>measurement unit for comparing.</remarks>
		public static bool operator <=(MeasurementUnit unit1, IMeasurementUnit unit2)
		{
			// Here null counts as less than or equal to anything, and nothing non-null is less
			// than or equal to null.
			if ((object)unit1 == null)
				return true;

			if (unit2 == null)
				return false;

			return unit1.CompareTo(new MeasurementUnit(unit2.Value, unit2.UnitType)) <= 0;

		}
		///<summary>
		///Returns a value indicating whether a specified <see cref="IMeasurementUnit"/> instance value is less or equal than another specified <see cref="MeasurementUnit"/> instance value.
		///</summary>
		///<param name="unit1">A <see cref="IMeasurementUnit"/> to compare.</param>
		///<param name="unit2">A <see cref="MeasurementUnit"/> to compare.</param>
		///<returns>true if the <paramref name="unit1"/> is less than or equal to the <paramref name="unit2"/>; otherwise, false.</returns>
		///<remarks>If <paramref name="unit1"/>has different measurement unit type than <paramref name="unit2"/>, than <paramref name="unit1"/>will be converted to <paramref name="unit2"/>measurement unit for comparing.</remarks>
		public static bool operator <=(IMeasurementUnit unit1, MeasurementUnit unit2)
		{
			if (unit1 == null)
				return true;

			if ((object)unit2 == null)
				return false;

			MeasurementUnit calcUnit1 = new MeasurementUnit(unit1.Value, unit1.UnitType);

			return calcUnit1.CompareTo(unit2) <= 0;

		}

		///<summary>
		///Returns a value indicating whether a specified <see cref="MeasurementUnit"/> instance value is less or equal than another specified <see cref="MeasurementUnit"/> instance value.
		///</summary>
		///<param name="unit1">A <see cref="MeasurementUnit"/> to compare.</param>
		///<param name="unit2">A <see cref="MeasurementUnit"/> to compare.</param>
		///<returns>true if the <paramref name="unit1"/> is less than or equal to the <paramref name="unit2"/>; otherwise, false.</returns>
		///<remarks>If <paramref name="unit2"/>has different measurement unit type than <paramref name="unit1"/>, than <paramref name="unit2"/>will be converted to <paramref name="unit1"/>measurement unit for comparing.</remarks>
		public static bool operator <=(MeasurementUnit unit1, MeasurementUnit unit2)
		{
			if ((object)unit1 == null)
				return true;

			if ((object)unit2 == null)
				return false;

			// Copying the right operand drops its cached internal value, which is computed again
			// during CompareTo.
			return unit1.CompareTo(new MeasurementUnit(unit2.Value, unit2.UnitType)) <= 0;

		}

		///<summary>
		///Returns a value indicating whether a specified <see cref="MeasurementUnit"/> instance value is greater or equal than another specified <see cref="IMeasurementUnit"/> instance value.
		///</summary>
		///<param name="unit1">A <see cref="MeasurementUnit"/> to compare.</param>
		///<param name="unit2">A <see cref="IMeasurementUnit"/> to compare.</param>
		///<returns>true if the <paramref name="unit1"/> is greater than or equal to the <paramref name="unit2"/>; otherwise, false.</returns>
		///<remarks>If <paramref name="unit2"/>has different measurement unit type than <paramref name="unit1"/>, than <paramref name="unit2"/> will be converted to <paramref name="unit1"/>measurement unit for comparing.</remarks>
		public static bool operator >=(MeasurementUnit unit1, IMeasurementUnit unit2)
		{
			// The null checks are in the opposite order from <=: a null right operand makes the
			// result true even when the left is null.
			if (unit2 == null)
				return true;

			if ((object)unit1 == null)
				return false;

			// The interface operand is passed directly; CompareTo converts non-MeasurementUnit
			// implementations without the rounding applied to the cache.
			return unit1.CompareTo(unit2) >= 0;

		}

		///<summary>
		///Returns a value indicating whether a specified <see cref="IMeasurementUnit"/> instance value is greater or equal than another specified <see cref="MeasurementUnit"/> instance value.
		///</summary>
		///<param name="unit1">A <see cref="IMeasurementUnit"/> to compare.</param>
		///<param name="unit2">A <see cref="MeasurementUnit"/> to compare.</param>
		///<returns>true if the <paramref name="unit1"/> is greater than or equal to the <paramref name="unit2"/>; otherwise, false.</returns>
		///<remarks>If <paramref name="unit1"/>has different measurement unit type than <paramref name="unit2"/>, than <paramref name="unit1"/>will be converted to <paramref name="unit2"/>measurement unit for comparing.</remarks>
		public static bool operator >=(IMeasurementUnit unit1, MeasurementUnit unit2)
		{
			if ((object)unit2 == null)
				return true;

			if (unit1 == null)
				return false;

			MeasurementUnit calcUnit1 = new MeasurementUnit(unit1.Value, unit1.UnitType);

			return calcUnit1.CompareTo(unit2) >= 0;

		}

		///<summary>
		///Returns a value indicating whether a specified <see cref="MeasurementUnit"/> instance value is greater or equal than another specified <see cref="MeasurementUnit"/> instance value.
		///</summary>
		///<param name="unit1">A <see cref="MeasurementUnit"/> to compare.</param>
		///<param name="unit2">A <see cref="MeasurementUnit"/> to compare.</param>
		///<returns>true if the <paramref name="unit1"/> is greater than or equal to the <paramref name="unit2"/>; otherwise, false.</returns>
		///<remarks>If <paramref name="unit2"/>has different measurement unit type than <paramref name="unit1"/>, than <paramref name="unit2"/>will be converted to <paramref name="unit1"/>measurement unit for comparing.</remarks>
		public static bool operator >=(MeasurementUnit unit1, MeasurementUnit unit2)
		{
			if ((object)unit2 == null)
				return true;

			if ((object)unit1 == null)
				return false;

			return unit1.CompareTo(unit2) >= 0;
		}

		/// <summary>
		/// Arithmetic operators throw on null operands instead of treating them as zero; the sum is
		/// expressed in the left operand's unit type, except when that operand is empty.
		/// </summary>
		public static MeasurementUnit operator +(MeasurementUnit unit1, IMeasurementUnit unit2)
		{
			if ((object)unit1 == null)
				throw new ArgumentNullException("unit1");

			if (unit2 == null)
				throw new ArgumentNullException("unit2");

			return unit1.AddValue(unit2);
		}

		public static MeasurementUnit operator +(IMeasurementUnit unit1, MeasurementUnit unit2)
		{
			if (unit1 == null)
				throw new ArgumentNullException("unit1");

			if ((object)unit2 == null)
				throw new ArgumentNullException("unit2");

			// The right operand is used as the base here, so the result takes the MeasurementUnit
			// operand's unit type rather than the left operand's.
			return unit2.AddValue(unit1);
		}

		public static MeasurementUnit operator +(MeasurementUnit unit1, MeasurementUnit unit2)
		{
			if ((object)unit1 == null)
				throw new ArgumentNullException("unit1");

			if ((object)unit2 == null)
				throw new ArgumentNullException("unit2");

			return unit1.AddValue((IMeasurementUnit)unit2);
		}

		public static MeasurementUnit operator -(MeasurementUnit unit1, IMeasurementUnit unit2)
		{
			if ((object)unit1 == null)
				throw new ArgumentNullException("unit1");

			if (unit2 == null)
				throw new ArgumentNullException("unit2");

			return unit1.SubtractValue(unit2);
		}

		public static MeasurementUnit operator -(IMeasurementUnit unit1, MeasurementUnit unit2)
		{
			if (unit1 == null)
				throw new ArgumentNullException("unit1");

			if ((object)unit2 == null)
				throw new ArgumentNullException("unit2");

			// The left operand is copied into a MeasurementUnit first so that subtraction keeps
			// the left operand's unit type and order.
			MeasurementUnit calcUnit1 = new MeasurementUnit(unit1.Value, unit1.UnitType);

			return calcUnit1.SubtractValue((IMeasurementUnit)unit2);
		}

		public static MeasurementUnit operator -(MeasurementUnit unit1, MeasurementUnit unit2)
		{
			if ((object)unit1 == null)
				throw new ArgumentNullException("unit1");

			if ((object)unit2 == null)
				throw new ArgumentNullException("unit2");

			return unit1.SubtractValue((IMeasurementUnit)unit2);
		}

		public static MeasurementUnit operator /(MeasurementUnit unit, double denominator)
		{
			if ((object)unit == null)
				throw new ArgumentNullException("unit");

			return unit.DivideValue(denominator);
		}

		public static MeasurementUnit operator /(MeasurementUnit unit, MeasurementUnit denominator)
		{
			if ((object)unit == null)
				throw new ArgumentNullException("unit");

			if ((object)denominator == null)
				throw new ArgumentNullException("denominator");

			// As in DivideValue(IMeasurementUnit), the denominator becomes a plain number in the
			// left operand's unit type; a denominator of zero is rejected by DivideValue(double).
			double denValue = ConvertValue((IMeasurementUnit)denominator, unit.UnitType);

			return unit.DivideValue(denValue);
		}

		public static MeasurementUnit operator *(MeasurementUnit unit, double multiplexor)
		{
			if ((object)unit == null)
				throw new ArgumentNullException("unit");

			return unit.MultiplyValue(multiplexor);
		}

		public static MeasurementUnit operator *(double multiplexor, MeasurementUnit unit)
		{
			if ((object)unit == null)
				throw new ArgumentNullException("unit");

			return unit.MultiplyValue(multiplexor);
		}

		public static MeasurementUnit operator *(MeasurementUnit unit, MeasurementUnit multiplexor)
		{
			if ((object)unit == null)
				throw new ArgumentNullException("unit");

			if ((object)multiplexor == null)
				throw new ArgumentNullException("multiplexor");

			// The right operand is converted to a plain number in the left operand's unit type, so
			// 2 in * 2.54 cm multiplies by 1 and gives 2 in.
			double mulValue = ConvertValue((IMeasurementUnit)multiplexor, unit.UnitType);

			return unit.MultiplyValue(mulValue);
		}

		///<summary>
		///Creates new <see cref="MeasurementUnit"/> structure instance that contains negated measurement unit value from the source value.
		///</summary>
		///<param name="unit">A <see cref="MeasurementUnit"/> structure instance to copy source measurement unit value and it's negation.</param>
		///<returns>A <see cref="MeasurementUnit"/> structure instance that contains negated value from the sourcce <paramref name="unit"/> value.</returns>
		public static MeasurementUnit operator -(MeasurementUnit unit)
		{
			if ((object)unit == null)
				throw new ArgumentNullException("unit");

			// Negation keeps the unit type and flips only the sign; an empty value stays empty.
			return new MeasurementUnit(-unit.Value, unit.UnitType);
		}
	}
}
