using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Globalization;
using IxdaLio.DrariRix.Design;

namespace IxdaLio.DrariRix.Measurement
{
	/// <summary>
	/// Represents angle with assigned angle unit type, value of angle as well as derived degree and radian type values.
	/// </summary>
	[TypeConverterAttribute(typeof(IxdaLio.DrariRix.Design.AngleConverter))]
	public struct Angle : IComparable
	{
		#region Angle value constants
		/// <summary>
		///  Empty <see cref="Angle"/>. All properties are set to zero.
		/// </summary>
		public static readonly Angle Empty = new Angle(0.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 0
		/// </summary>
		public static readonly Angle Degree0 = new Angle(0.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 15
		/// </summary>
		public static readonly Angle Degree15 = new Angle(15.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 30
		/// </summary>
		public static readonly Angle Degree30 = new Angle(30.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 45
		/// </summary>
		public static readonly Angle Degree45 = new Angle(45.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 60
		/// </summary>
		public static readonly Angle Degree60 = new Angle(60.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 75
		/// </summary>
		public static readonly Angle Degree75 = new Angle(75.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 90
		/// </summary>
		public static readonly Angle Degree90 = new Angle(90.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 105
		/// </summary>
		public static readonly Angle Degree105 = new Angle(105.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 120
		/// </summary>
		public static readonly Angle Degree120 = new Angle(120.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 135
		/// </summary>
		public static readonly Angle Degree135 = new Angle(135.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 150
		/// </summary>
		public static readonly Angle Degree150 = new Angle(150.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 165
		/// </summary>
		public static readonly Angle Degree165 = new Angle(165.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 180
		/// </summary>
		public static readonly Angle Degree180 = new Angle(180.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 195
		/// </summary>
		public static readonly Angle Degree195 = new Angle(195.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 210
		/// </summary>
		public static readonly Angle Degree210 = new Angle(210.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 225
		/// </summary>
		public static readonly Angle Degree225 = new Angle(225.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 240
		/// </summary>
		public static readonly Angle Degree240 = new Angle(240.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 255
		/// </summary>
		public static readonly Angle Degree255 = new Angle(255.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 270
		/// </summary>
		public static readonly Angle Degree270 = new Angle(270.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 285
		/// </summary>
		public static readonly Angle Degree285 = new Angle(285.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 300
		/// </summary>
		public static readonly Angle Degree300 = new Angle(300.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 315
		/// </summary>
		public static readonly Angle Degree315 = new Angle(315.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 330
		/// </summary>
		public static readonly Angle Degree330 = new Angle(330.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 345
		/// </summary>
		public static readonly Angle Degree345 = new Angle(345.0, AngleUnitType.Degree);

		/// <summary>
		///  <see cref="Angle"/> with degree value of 360
		/// </summary>
		public static readonly Angle Degree360 = new Angle(360.0, AngleUnitType.Degree);

		/// <summary>
		/// Epsilon used in Angle comparison routines.
		/// The constant has been found experimentally to guaranee a good precision in geometric calculations.
		/// </summary>
		public const double Epsilon = 0.0009999; // precision = 4 decimal digits, so we apply a conservative Epsilon just below 0.001
		#endregion

		/// <summary>
		/// Kept in the unit given by type. The constructor and the Value setter fold it into [0,
		/// 360) degrees where AdjustValue manages to.
		/// </summary>
		private double angle; // angle value
		private AngleUnitType type; // angle unit type

		/// <summary>
		/// Constructor. Takes both value and type.
		/// </summary>
		/// <param name="angleValue">Angle value.</param>
		/// <param name="angleUnitType">Angle unit type.</param>
		public Angle(double angleValue, AngleUnitType angleUnitType)
		{
			this.angle = angleValue;
			this.type = angleUnitType;
			// Normalizes on construction, so new Angle(-30, Degree).Value is 330.
			AdjustValue();
		}

		/// <summary>
		/// Flag indicating whether this Angle is empty.
		/// </summary>
		[Browsable(false)]
		public Boolean IsEmpty
		{
			get
			{
				if (Math.Round(this.Degree) % 360 == 0)
				{
					// Within Epsilon of 0, 360 or -360 degrees counts as empty. The rounding test
					// above quickly rules out anything not near a multiple of 360.
					return ((Math.Abs(this.Degree) <= Epsilon) || (Math.Abs(this.Degree - 360) <= Epsilon) || (Math.Abs(this.Degree + 360) <= Epsilon));
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Angle value.
		/// </summary>
		[Description("Angle value")]
		public double Value
		{
			get
			{
				return angle;
			}
			set
			{
				// Normalization runs only when the value actually changes.
				if (angle != value)
				{
					angle = value;
					this.AdjustValue();
				}
			}
		}

		/// <summary>
		/// Angle unit type.
		/// </summary>
		[ DefaultValue(AngleUnitType.Degree)]
		[Description("Angle unit type")]
		public AngleUnitType UnitType
		{
			get
			{
				return type;
			}
			set
			{
				// Changes the unit without converting the value, so 90 degrees becomes 90 radians.
				type = value;
			}
		}

		/// <summary>
		/// Angle value in degrees.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		public double Degree
		{
			get
			{
				return Angle.ConvertValue(angle, type, AngleUnitType.Degree);
			}
			set
			{
				// Unlike Value, the Degree and Radian setters do not call AdjustValue, so they can
				// store values outside the normal range.
				angle = Angle.ConvertValue(value, AngleUnitType.Degree, type);
			}
		}

		/// <summary>
		/// Angle value in radians.
		/// </summary>
		[Recordable(false)]
		[Browsable(false)]
		public double Radian
		{
			get
			{
				return Angle.ConvertValue(angle, type, AngleUnitType.Radian);
			}
			set
			{
				angle = Angle.ConvertValue(value, AngleUnitType.Radian, type);
			}
		}

		/// <summary>
		/// Adjusts angle value to known range. 
		/// </summary>
		private void AdjustValue()
		{
			bool cmb_angle_value = false;
			// Range folding is done in degrees whatever the stored unit is.
			double dAngleInDegree = ConvertValue(this, AngleUnitType.Degree);
			if (dAngleInDegree < 0)
			{
				// Integer division truncates toward zero. For -390: (int)-390 / 360 = -1, so 360 -
				// 390 + 360 = 330.
				dAngleInDegree = 360 + dAngleInDegree - (360 * ((int)dAngleInDegree / 360));
				cmb_angle_value = true;
			}
			else if (dAngleInDegree >= 360)
			{
				// For 400: 400 / 360 = 1, so 400 - 360 = 40.
				dAngleInDegree -= (360 * ((int)dAngleInDegree / 360));
				cmb_angle_value = true;
			}

			// The value is written back only when folded, so in-range values avoid a lossy round
			// trip through unit conversion.
			if (cmb_angle_value)
			{
				angle = ConvertValue(dAngleInDegree, AngleUnitType.Degree, this.UnitType);
			}
		}

		/// <summary>
		/// Add value to existing value.
		/// </summary>
		/// <param name="angleValue">Angle value to be added.</param>
		/// <returns>Angle result value.</returns>
		public Angle AddValue(double angleValue)
		{
			// The sum is computed in decimal. Casting NaN, an infinity or a double outside the
			// decimal range throws OverflowException. The result is normalized: 350 + 20 degrees
			// gives 10.
			decimal myAngle = (decimal)angle;
			decimal mySum = myAngle + (decimal)angleValue;
			return new Angle((double)mySum, type);
		}

		/// <summary>
		/// Add value to existing value.
		/// </summary>
		/// <param name="angleValue">Angle value to be added.</param>
		/// <param name="angleUnitType">Angle unit type.</param>
		/// <returns>Angle result value.</returns>
		public Angle AddValue(double angleValue, AngleUnitType angleUnitType)
		{
			return AddValue(ConvertValue(angleValue, angleUnitType, this.type));
		}

		/// <summary>
		/// Add angle to existing angle.
		/// </summary>
		/// <param name="angle">Angle to be added.</param>
		/// <returns>Angle result value.</returns>
		public Angle AddValue(Angle angle)
		{
			// An argument in another unit is converted into this angle's unit, and the result
			// keeps this angle's unit.
			if (angle.UnitType == this.UnitType)
			{
				return AddValue(angle.Value);
			}
			else
			{
				switch (this.UnitType)
				{
					case AngleUnitType.Degree:
						return AddValue(angle.Degree);

					case AngleUnitType.Radian:
						return AddValue(angle.Radian);

					default:
						throw new NotImplementedException(string.Format(
							"Support for AngleUnitType.{0} is not implemented", this.UnitType));
				}
			}
		}

		/// <summary>
		/// Subtract value from existing value.
		/// </summary>
		/// <param name="angleValue">Angle value to be subtracted.</param>
		/// <returns>Angle result value.</returns>
		public Angle SubtractValue(double angleValue)
		{
			return AddValue(-angleValue);
		}

		/// <summary>
		/// Subtract value from existing value.
		/// </summary>
		/// <param name="angleValue">Angle value to be subtracted.</param>
		/// <param name="angleUnitType">Angle unit type.</param>
		/// <returns>Angle result value.</returns>
		public Angle SubtractValue(double angleValue, AngleUnitType angleUnitType)
		{
			return AddValue(-angleValue, angleUnitType);
		}

		/// <summary>
		///  Subtract Angle from existing Angle.
		/// </summary>
		/// <param name="angle">Angle to be subtracted.</param>
		/// <returns>Angle result value.</returns>
		public Angle SubtractValue(Angle angle)
		{
			// The negated angle is normalized before adding. For 10 - 30 degrees: -30 becomes 330,
			// and 10 + 330 = 340.
			return AddValue(new Angle(-angle.Value, angle.UnitType));
		}

		/// <summary>
		/// Divides value with denominator.
		/// </summary>
		/// <param name="denominator">Denominator.</param>
		/// <returns>Anlge result value.</returns>
		public Angle DivideValue(double denominator)
		{
			// This turns a zero divisor into an ArgumentException before the decimal division
			// runs.
			if (denominator == 0.0)
			{
				throw new System.ArgumentException("Denominator must not be zero!", "denominator");
			}

			decimal myAngle = (decimal)angle;
			// The quotient is normalized, so halving 300 degrees gives 150.
			decimal myQuotient = myAngle / (decimal)denominator;
			return new Angle((double)myQuotient, type);
		}

		/// <summary>
		/// Multiples angle with multiplexor.
		/// </summary>
		/// <param name="multiplexor">Multiplexor.</param>
		/// <returns>Angle result.</returns>
		public Angle MultiplyValue(double multiplexor)
		{
			decimal myAngle = (decimal)angle;
			// Casting to decimal throws OverflowException for NaN, infinities or values outside
			// the decimal range.
			decimal myProduct = myAngle * (decimal)multiplexor;
			return new Angle((double)myProduct, type);
		}

		/// <summary>
		/// Converts the value to Angle. 
		/// </summary>
		/// <param name="valueToParse">String to be converted.</param>
		/// <returns>Converted Angle.</returns>
		public static Angle Parse(string valueToParse)
		{
			// Parsing is delegated to the type converter named in the attribute on this struct.
			return (Angle)System.ComponentModel.TypeDescriptor.GetConverter(typeof(Angle))
				.ConvertFromString(valueToParse);
		}

		/// <summary>
		/// Converts the value to Angle using Culture information. 
		/// </summary>
		/// <param name="valueToParse">String to be converted.</param>
		/// <param name="culture">Culture info.</param>
		/// <returns>Converted Angle.</returns>
		public static Angle Parse(string valueToParse, System.Globalization.CultureInfo culture)
		{
			return (Angle)System.ComponentModel.TypeDescriptor.GetConverter(typeof(Angle))
				.ConvertFromString(null, culture, valueToParse);
		}

		/// <summary>
		/// Converts angle type value to angle unit type short string.
		/// </summary>
		/// <param name="angleUnitType">Angle unit type.</param>
		/// <returns>String short type of angle.</returns>
		public static string UnitTypeShortName(AngleUnitType angleUnitType)
		{
			switch (angleUnitType)
			{
				case AngleUnitType.Degree:
					return "deg";
				case AngleUnitType.Radian:
					return "rad";
				default:
					throw new NotImplementedException(string.Format(
						"Support for AngleUnitType.{0} is not implemented", angleUnitType));
			}
		}

		/// <summary>
		/// Converts angle unit type value to alue name.
		/// </summary>
		/// <param name="angleUnitType">Angle unit type.</param>
		/// <returns>String type of angle.</returns>
		public static string UnitTypeName(AngleUnitType angleUnitType)
		{
			return angleUnitType.ToString();
		}

		/// <summary>
		/// Converts one unit type to another.
		/// </summary>
		/// <param name="angle">Angle value.</param>
		/// <param name="angleUnitTypeConvertTo">Unit type to convert to.</param>
		/// <returns>Converted angle value.</returns>
		public static double ConvertValue(Angle angle, AngleUnitType angleUnitTypeConvertTo)
		{
			switch (angleUnitTypeConvertTo)
			{
				case AngleUnitType.Degree:
					return angle.Degree;
				case AngleUnitType.Radian:
					return angle.Radian;

				default:
					throw new NotImplementedException(string.Format(
						"Support for AngleUnitType.{0} is not implemented", angleUnitTypeConvertTo));
			}
		}

		/// <summary>
		/// Convert from general value but type.
		/// </summary>
		/// <param name="angleValue">Angle value.</param>
		/// <param name="angleUnitTypeConvertFrom">Angle unit type.</param>
		/// <param name="angleUnitTypeConvertTo">Angle unit type to convert to.</param>
		/// <returns>Angle value in converted unit type.</returns>
		public static double ConvertValue(double angleValue, AngleUnitType angleUnitTypeConvertFrom,
			AngleUnitType angleUnitTypeConvertTo)
		{
			// Returns early when the units are the same, so no conversion rounding happens.
			if (angleUnitTypeConvertFrom == angleUnitTypeConvertTo)
			{
				return angleValue;
			}

			switch (angleUnitTypeConvertFrom)
			{
				case AngleUnitType.Degree:
					// The product is taken in double and the division in decimal. For example, 180
					// degrees gives π radians.
					return (double)((decimal)(angleValue * Math.PI) / 180);

				case AngleUnitType.Radian:
					// The same order applies in the other direction: π radians gives 180 degrees.
					return (double)((decimal)(angleValue * 180) / (decimal)Math.PI);

				default:
					throw new NotImplementedException(string.Format(
						"Support for AngleUnitType.{0} is not implemented", angleUnitTypeConvertFrom));
			}
		}

		/// <summary>
		/// object comparisons:
		/// compares, if minuend angle is smaller, bigger or same than subtrahend
		/// </summary>
		/// <param name="obj">value to compare to</param>
		/// <returns>
		/// -1 if less than
		///  1 if greater then
		///  0 if equal
		/// </returns>
		public int CompareTo(object obj)
		{
			double dThis = 0, dThat = 0;

			// Anything other than an Angle, including null, throws instead of being ordered.
			if (!(obj is Angle))
			{
				throw new System.NotSupportedException("Comparing to specified object type is not supported");
			}

            Angle objAngle = (Angle)obj;

			// With equal units the raw values are compared, so the Epsilon tolerance is applied in
			// that unit, which is far looser for radians. With mixed units both sides are compared
			// in degrees.
			if (this.UnitType == objAngle.UnitType)
			{
				dThis = this.Value;
                Angle angle = (Angle)obj;
                dThat = angle.Value;
			}
			else
			{
				dThis = this.Degree;
                dThat = ((Angle)obj).Degree;
			}

			// Negative values are shifted by one turn, so -10 compares as 350.
			if (dThis < 0) dThis = 360 + dThis;
			if (dThat < 0) dThat = 360 + dThat;
			// Differences up to Epsilon count as equal. This tolerance is not transitive: 0,
			// 0.0006 and 0.0012 give 0≈0.0006 and 0.0006≈0.0012, but 0 < 0.0012.
			if (Math.Abs(dThis - dThat) <= Epsilon)
			{
				return 0;  // equal
			}
			else if (dThis <= dThat)
			{
				return -1; // this is smaller than that
			}
			else
			{
				return 1; // this is greater than that
			}
		}

		/// <summary>
		/// Override method for Equals to compare two Angles until 4-th decimal position
		/// </summary>
		/// <param name="obj">object to be compared to Angle.</param>
		/// <returns>true or false.</returns>
		public override bool Equals(object obj)
		{
			// Equality is tolerance-based, through CompareTo.
			return (obj != null && obj is Angle && CompareTo(obj) == 0);
		}

		/// <summary>
		/// Override method for GetHashCode.
		/// </summary>
		/// <returns>A hash code for the current <see cref="T:IxdaLio.DrariRix.Measurement.Angle"></see>.</returns>
		public override int GetHashCode()
		{
			// Equality is tolerance-based and not transitive, so all angles share one hash code.
			return 0;
		}

		/// <summary>
		/// override method for ToString.
		/// </summary>
		/// <returns>A <see cref="System.String">System.String</see> that represents the current <see cref="T:Angle"></see>.</returns>
		public override string ToString()
		{
			return System.ComponentModel.TypeDescriptor.GetConverter(typeof(Angle)).ConvertToString(this);
		}

		/// <summary>
		/// Override method for ToString with culture information.
		/// </summary>
		/// <param name="culture"><see cref="System.Globalization.CultureInfo"></see>Culture info.</param>
		/// <returns>A <see cref="System.String">System.String</see> that represents the current <see cref="T:Angle"></see>.</returns>
		public string ToString(System.Globalization.CultureInfo culture)
		{
			return System.ComponentModel.TypeDescriptor.GetConverter(typeof(Angle)).ConvertToString(null, culture, this);
		}
		#region Overloaded operators

		/// <summary>
		/// Overloaded operator ==
		/// </summary>
		/// <param name="angle1">Angle 1.</param>
		/// <param name="angle2">Angle 2.</param>
		public static bool operator ==(Angle angle1, Angle angle2)
		{
			if (((object)angle1 == null) && ((object)angle2 == null))
			{
				return true;
			}
			else if (((object)angle1 != null) && ((object)angle2 != null))
			{
				// A boxed struct is never null, so the result comes from the tolerance-based
				// Equals.
				return angle1.Equals(angle2);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Overloaded operator !=
		/// </summary>
		/// <param name="angle1">Angle 1.</param>
		/// <param name="angle2">Angle 2.</param>
		public static bool operator !=(Angle angle1, Angle angle2)
		{
			if (((object)angle1 == null) && ((object)angle2 == null))
			{
				return false;
			}
			else if (((object)angle1 != null) && ((object)angle2 != null))
			{
				return !angle1.Equals(angle2);
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Overloaded operator &lt;
		/// </summary>
		/// <param name="angle1">Angle 1.</param>
		/// <param name="angle2">Angle 2.</param>
		public static bool operator <(Angle angle1, Angle angle2)
		{
			// The < and > operators test for the exact -1 or 1 that CompareTo returns, so values
			// within Epsilon are neither less nor greater.
			return (angle1.CompareTo(angle2) == -1);
		}

		/// <summary>
		/// Overloaded operator &gt;
		/// </summary>
		/// <param name="angle1">Angle 1.</param>
		/// <param name="angle2">Angle 2.</param>
		public static bool operator >(Angle angle1, Angle angle2)
		{
			return (angle1.CompareTo(angle2) == 1);
		}

		/// <summary>
		/// Overloaded operator &lt;=
		/// </summary>
		/// <param name="angle1">Angle 1.</param>
		/// <param name="angle2">Angle 2.</param>
		public static bool operator <=(Angle angle1, Angle angle2)
		{
			return (angle1.CompareTo(angle2) != 1);
		}

		/// <summary>
		/// Overloaded operator &gt;=
		/// </summary>
		/// <param name="angle1">Angle 1.</param>
		/// <param name="angle2">Angle 2.</param>
		public static bool operator >=(Angle angle1, Angle angle2)
		{
			return (angle1.CompareTo(angle2) != -1);
		}

		/// <summary>
		/// Overloaded operator +
		/// </summary>
		/// <param name="angle1">Angle 1.</param>
		/// <param name="angle2">Angle 2.</param>
		public static Angle operator +(Angle angle1, Angle angle2)
		{
			return angle1.AddValue(angle2);
		}

		/// <summary>
		/// Overloaded operator -
		/// </summary>
		/// <param name="angle1">Angle 1.</param>
		/// <param name="angle2">Angle 2.</param>
		public static Angle operator -(Angle angle1, Angle angle2)
		{
			return angle1.SubtractValue(angle2);
		}

		/// <summary>
		/// Overloaded operator /
		/// </summary>
		/// <param name="angle">Angle.</param>
		/// <param name="denominator">Denominator.</param>
		public static Angle operator /(Angle angle, double denominator)
		{
			return angle.DivideValue(denominator);
		}

		/// <summary>
		/// Overloaded operator *
		/// </summary>
		/// <param name="angle">Angle.</param>
		/// <param name="multiplexor">Multiplexor.</param>
		public static Angle operator *(Angle angle, double multiplexor)
		{
			return angle.MultiplyValue(multiplexor);
		}

		/// <summary>
		/// Overloaded operator -, negation
		/// </summary>
		/// <param name="angle">Angle.</param>
		public static Angle operator -(Angle angle)
		{
			// Negation normalizes the result, so -(30 degrees) gives 330 degrees.
			return new Angle(-angle.Value, angle.UnitType);
		}
		#endregion
	}
}
