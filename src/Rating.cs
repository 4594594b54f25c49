/*
 * Holds a rating as a double limited to 0 through 10. Parsing and formatting go through the
 * TypeConverter that TypeDescriptor finds for the type, and ordering goes through CompareTo, which
 * the relational operators reuse. The default struct value is 0, which equals Lowest.
 */
namespace IxdaLio.DrariRix
{
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using IxdaLio.DrariRix.Design;

	/// <summary>
	/// Rating represents rating value stored as decimal number within 0 .. 10 range.
	/// </summary>
	[TypeConverter(typeof(RatingConverter))]
	public struct Rating : IComparable
	{
		double ratingValue;

		public static readonly Rating Lowest = new Rating(0);
		public static readonly Rating Highest = new Rating(10);
		public static readonly Rating Average = new Rating(5);

		/// <summary>
		/// Creates new instance of Rating class.
		/// </summary>
		/// <param name="ratingValue">Decimal number in 0 .. 10 range. if outside of this range, an exception is to be thrown.</param>
		public Rating(double ratingValue)
		{
			// Both ends are allowed: 0 and 10 pass, while 10.01 throws.
			if (ratingValue < 0 || ratingValue > 10)
				throw new ArgumentOutOfRangeException("ratingValue", ratingValue, "Rating value must be within 0 .. 10 range");
			this.ratingValue = ratingValue;
		}

		[Browsable(false)]
		public double Value
		{
			set 
			{
				// The setter enforces the same range rule as the constructor.
				if (value < 0 || value > 10)
					throw new ArgumentOutOfRangeException("RatingValue", value, "Rating value must be within 0 .. 10 range");
				ratingValue = value;
			}
			get { return ratingValue; }
		}

		public static Rating Parse(string valueToParse)
		{
			// Uses the converter registered for Rating and passes no explicit culture; the
			// overload below passes the given culture.
			TypeConverter tc = TypeDescriptor.GetConverter(typeof(Rating));
			return (Rating)tc.ConvertFromString(valueToParse);
		}

		public static Rating Parse(string valueToParse, CultureInfo culture)
		{
			TypeConverter tc = TypeDescriptor.GetConverter(typeof(Rating));
			return (Rating)tc.ConvertFromString(null, culture, valueToParse);
		}

		public int CompareTo(object obj)
		{
			// Any other argument, including null, throws instead of returning an order.
			if (!(obj is Rating))
				throw new NotSupportedException("Comparing to specified object type is not supported");

			Rating rating = (Rating)obj;

			// Values count as equal only when they differ by at most double.Epsilon, the smallest
			// positive double, so 5.0 against 5.0000001 returns -1.
			if (Math.Abs(this.Value - rating.Value) <= double.Epsilon)
				return 0;
			else
				if (this.Value <= rating.Value)
				return -1;
			else
				return 1;
		}

		public override bool Equals(object obj)
		{
			// Null or non-Rating arguments give false before CompareTo could throw.
			return
				(obj != null) &&
				(obj is Rating) &&
				(this.CompareTo(obj) == 0);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public override string ToString()
		{
			TypeConverter tc = TypeDescriptor.GetConverter(typeof(Rating));
			return tc.ConvertToString(this);
		}

		public string ToString(CultureInfo culture)
		{
			TypeConverter tc = TypeDescriptor.GetConverter(typeof(Rating));
			return tc.ConvertToString(null, culture, this);
		}

		#region Operators

		public static bool operator == (Rating rating1, Rating rating2)
		{
			return
				(rating1 == null && rating2 == null) ||
				(rating1 != null && rating2 != null && rating1.Equals(rating2));
		}

		public static bool operator != (Rating rating1, Rating rating2)
		{
			if (rating1 == null && rating2 == null)
				return false;
			return
				(rating1 == null || rating2 == null) ||
				!rating1.Equals(rating2);
		}

		public static bool operator < (Rating rating1, Rating rating2)
		{
			// CompareTo returns only -1, 0 or 1, so testing for exactly -1 or 1 covers every case.
			return rating1.CompareTo(rating2) == -1;
		}

		public static bool operator > (Rating rating1, Rating rating2)
		{
			return rating1.CompareTo(rating2) == 1;
		}

		public static bool operator <= (Rating rating1, Rating rating2)
		{
			return rating1.CompareTo(rating2) <= 0;
		}

		public static bool operator >= (Rating rating1, Rating rating2)
		{
			return rating1.CompareTo(rating2) >= 0;
		}

		#endregion
	}
}
