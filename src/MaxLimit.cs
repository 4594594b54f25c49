using System;
using System.ComponentModel;
using System.Globalization;
using IxdaLio.DrariRix.Design;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Represents a max limit of a specific type of elements.
    /// </summary>
    [TypeConverter(typeof(MaxLimitConverter))]
    public struct MaxLimit : IComparable
    {
        /// <summary>
        /// Represents a max limit with infinit content.
        /// </summary>
        public readonly static MaxLimit NoLimit = new MaxLimit(true);

        private int maxLimitValue;
        private bool infinite;

        /// <summary>
        /// Used only by NoLimit. An infinite limit stores 0 as its value, so Value alone cannot
        /// tell infinite apart from a limit of 0.
        /// </summary>
        private MaxLimit(bool infinite)
        {
            this.maxLimitValue = 0;
            this.infinite = infinite;
        }
        /// <summary>
        /// Creates a new instance with specified max value.
        /// </summary>
        public MaxLimit(int maxLimitValue)
        {
            this.maxLimitValue = maxLimitValue;
            this.infinite = false;
        }

        /// <summary>
        /// Gets or sets the max value.
        /// </summary>
        [Browsable(false)]
        public int Value
        {
            get
            {
                return this.maxLimitValue;
            }
            set
            {
                this.maxLimitValue = value;
            }
        }
        /// <summary>
        /// Gets a value indicating whether the max value of the instance is infinit.
        /// </summary>
        [Browsable(false)]
        public bool IsInfinite
        {
            get
            {
                return this.infinite;
            }
        }

        #region Marshalling Methods
        ///<summary>
        /// Converts <paramref name="valueToParse"/> to <see cref="MaxLimit"/>, which uses the
        /// settings in the current regional settings. (The current culture's <see cref="CultureInfo.NumberFormat"/> and
        /// <see cref="CultureInfo.TextInfo" />. This method's behavior is similar to the behavior of <c>int.Parse(string)</c>.
        ///</summary>
        /// <param name="valueToParse">String that specifies the max limit.</param>
        /// <returns>Returns the max limit from <paramref name="valueToParse"/>.</returns>
        public static MaxLimit Parse(string valueToParse)
        {
            return (MaxLimit)TypeDescriptor.GetConverter(typeof(MaxLimit)).ConvertFromString(valueToParse);
        }

        ///<summary>
        /// Converts <paramref name="valueToParse"/> to a <see cref="MaxLimit"/>, which uses the specified
        /// <paramref name="culture"/> settings. This method's behavior is similar
        /// to the behavior of <c>int.Parse(string, IFormatProvider)</c>.
        ///</summary>
        /// <param name="valueToParse">String that specifies the max limit.</param>
        /// <param name="culture">The culture settings to use to resolve the <paramref name="valueToParse"/>.</param>
        /// <returns>Returns the max limit from <paramref name="valueToParse"/>.</returns>
        public static MaxLimit Parse(string valueToParse, CultureInfo culture)
        {
            return (MaxLimit)TypeDescriptor.GetConverter(typeof(MaxLimit)).ConvertFromString(null, culture, valueToParse);
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Compares this instance to a specified <paramref name="obj"/> and returns an indication of their relative values. 
        /// </summary>
        /// <param name="obj">An <see cref="object"/> to compare to, or a null reference (Nothing in Visual Basic).</param>
        /// <returns>A signed number indicating the relative values of this instance and the value
        /// parameter. A 0 indicates both values are infinite or their value is equal. A -1 a indicate that
        /// this instance's value is less than <paramref name="obj"/>'s value or the value of this instance is not
        /// infinite and <paramref name="obj"/> value is infinite. And finally 1 indicates that this instance's value
        /// is greater than the value of <paramref name="obj"/> or the value of this instance is infinite and <paramref name="obj"/>'s
        /// value is not infinite.</returns>
        public int CompareTo(object obj)
        {
            // Only MaxLimit can be compared. Null or any other type throws, unlike the usual
            // IComparable contract, where null compares as less.
            if (!(obj is MaxLimit))
                throw new NotSupportedException("Comparing to specified object type is not supported");
            MaxLimit max = (MaxLimit)obj;
            // Infinite is above every finite value and equal to another infinite value.
            if (max.IsInfinite && this.IsInfinite) return 0;
            if (max.IsInfinite) return -1;
            if (!this.IsInfinite)
            {
                // The values are ints, so this check matches exact equality only.
                if (Math.Abs(this.Value - max.Value) <= double.Epsilon) return 0;
                if (this.Value <= max.Value) return -1;
            }
            // This is reached when this instance is infinite and the other is finite, or when both
            // are finite and this value is greater.
            return 1;
        }
        /// <summary>
        /// Determines whether the given <see cref="MaxLimit"/> is equal to this <see cref="MaxLimit"/>. Uses standard equality checks.
        /// </summary>
        /// <param name="obj">The <see cref="MaxLimit"/> to compare to.</param>
        /// <returns>True if this <see cref="MaxLimit"/> is equal to the specified <paramref name="obj"/> value; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // Equality uses CompareTo, so two infinite limits are always equal.
            return obj != null && obj is MaxLimit && this.CompareTo(obj) == 0;
        }
        /// <summary>
        /// Gets the hash code for this <see cref="MaxLimit"/>.
        /// </summary>
        /// <returns>The hash code for this <see cref="MaxLimit"/>.</returns>
        /// <remarks>
        /// The hash code returned is based on the <see cref="MaxLimit"/>'s value.
        /// </remarks>
        public override int GetHashCode()
        {
            // NoLimit hashes the same as a finite limit of 0, but the two are not equal, which is
            // allowed.
            return this.Value.GetHashCode();
        }
        ///<summary>
        /// Returns a string representation of the value of the current instance. The string
        /// returned uses the current regional settings. (The current culture's <see cref="CultureInfo.NumberFormat"/> and
        /// <see cref="CultureInfo.TextInfo" />.
        ///</summary>
        ///<returns>String representation of the value of the current instance.</returns>
        public override string ToString()
        {
            return TypeDescriptor.GetConverter(typeof(MaxLimit)).ConvertToString(this);
        }
        ///<summary>
        /// Returns a string representation of the value of the current instance using
        /// the specified <paramref name="culture"/> settings.
        ///</summary>
        /// <param name="culture">The culture settings to use.</param>
        ///<returns>String representation of the value of the current instance.</returns>
        public string ToString(CultureInfo culture)
        {
            return TypeDescriptor.GetConverter(typeof(MaxLimit)).ConvertToString(null, culture, this);
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="System.Int32"/> to <see cref="IxdaLio.DrariRix.MaxLimit"/>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The result of the conversion.</returns>
        public static implicit operator MaxLimit(int value)
        {
            // An implicit int always produces a finite limit. The only infinite value is NoLimit.
            return new MaxLimit(value);
        }

        #endregion

        #region Operators
        /// <summary>
        /// Determines whether the first specified <paramref name="maxLimit1"/> value is equal
        /// to the second specified value <paramref name="maxLimit2"/>.
        /// </summary>
        /// <param name="maxLimit1">The first item to compare.</param>
        /// <param name="maxLimit2">The second item to compare.</param>
        /// <returns>True if the values are equal; otherwise, false.</returns>
        public static bool operator ==(MaxLimit maxLimit1, MaxLimit maxLimit2)
        {
            return maxLimit1.Equals(maxLimit2);
        }

        /// <summary>
        /// Determines whether the first specified <paramref name="maxLimit1"/> value is not equal
        /// to the second specified value <paramref name="maxLimit2"/>.
        /// </summary>
        /// <param name="maxLimit1">The first item to compare.</param>
        /// <param name="maxLimit2">The second item to compare.</param>
        /// <returns>True if the values are not equal; otherwise, false.</returns>
        public static bool operator !=(MaxLimit maxLimit1, MaxLimit maxLimit2)
        {
            return !maxLimit1.Equals(maxLimit2);
        }

        /// <summary>
        /// Determines whether the first specified <paramref name="maxLimit1"/> value is less
        /// than the second specified value <paramref name="maxLimit2"/>.
        /// </summary>
        /// <param name="maxLimit1">The first item to compare.</param>
        /// <param name="maxLimit2">The second item to compare.</param>
        /// <returns>True if <paramref name="maxLimit1"/> is less <paramref name="maxLimit2"/>; otherwise, false.</returns>
        public static bool operator <(MaxLimit maxLimit1, MaxLimit maxLimit2)
        {
            // CompareTo returns only -1, 0 or 1, so testing for exact values is enough.
            return maxLimit1.CompareTo(maxLimit2) == -1;
        }

        /// <summary>
        /// Determines whether the first specified <paramref name="maxLimit1"/> value is greater
        /// than the second specified value <paramref name="maxLimit2"/>.
        /// </summary>
        /// <param name="maxLimit1">The first item to compare.</param>
        /// <param name="maxLimit2">The second item to compare.</param>
        /// <returns>True if <paramref name="maxLimit1"/> is greater than <paramref name="maxLimit2"/>; otherwise, false.</returns>
        public static bool operator >(MaxLimit maxLimit1, MaxLimit maxLimit2)
        {
            return maxLimit1.CompareTo(maxLimit2) == 1;
        }

        /// <summary>
        /// Determines whether the first specified <paramref name="maxLimit1"/> value is less than or equal to
        /// the second specified value <paramref name="maxLimit2"/>.
        /// </summary>
        /// <param name="maxLimit1">The first item to compare.</param>
        /// <param name="maxLimit2">The second item to compare.</param>
        /// <returns>True if <paramref name="maxLimit1"/> is less than or equal to <paramref name="maxLimit2"/>; otherwise, false.</returns>
        public static bool operator <=(MaxLimit maxLimit1, MaxLimit maxLimit2)
        {
            return maxLimit1.CompareTo(maxLimit2) <= 0;
        }

        /// <summary>
        /// Determines whether the first specified <paramref name="maxLimit1"/> value is greater than
        /// or equal to the second specified <paramref name="maxLimit2"/> value.
        /// </summary>
        /// <param name="maxLimit1">The first item to compare.</param>
        /// <param name="maxLimit2">The second item to compare.</param>
        /// <returns>True if <paramref name="maxLimit1"/> is greater than or equal to <paramref name="maxLimit2"/>; otherwise, false.</returns>
        public static bool operator >=(MaxLimit maxLimit1, MaxLimit maxLimit2)
        {
            return maxLimit1.CompareTo(maxLimit2) >= 0;
        }
        #endregion
    }

}
