using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Geometry2D
{
    /// <summary>
    /// Represents a set of four margins with different cardinal directions, built of <see cref="MeasurementUnitExtended"/> objects.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "decimal", Justification = "Used as type to indicate the underlaying format.")]
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "byte", Justification = "Used as type to indicate the underlaying format.")]
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Used as type to indicate the underlaying format.")]
    [TypeConverter(typeof(ExpandableMargins2DExtendedConverter))]
    public class Margins2DExtended : ICloneable
    {
        /// <summary>
        /// Each side may hold either an absolute measurement or a percentage, which is the
        /// difference from Margins2D.
        /// </summary>
        private MeasurementUnitExtended  left, top, right, bottom;

        /// <summary>
        /// Initializes a new instance with the specified margins derived from a absolute Margins2D.
        /// </summary>
        /// <param name="margins">The absolute Margins2D to derive from.</param>
        public Margins2DExtended (Margins2D margins)
        {
            // Each side of the struct is wrapped in its own MeasurementUnitExtended, so the result
            // holds only absolute values.
            left = new MeasurementUnitExtended(margins.Left);
            top = new MeasurementUnitExtended(margins.Top);
            right = new MeasurementUnitExtended(margins.Right);
            bottom = new MeasurementUnitExtended(margins.Bottom);
        }

        /// <summary>
        /// Initializes a new instance with no values.
        /// </summary>
        public Margins2DExtended ()
        {
        }

        /// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(IMeasurementUnit left, IMeasurementUnit top, IMeasurementUnit right, IMeasurementUnit bottom)
        {
            // Every side given as IMeasurementUnit must be non-null. The UnitPercentage overloads
            // below check only their IMeasurementUnit parameters.
            if (left == null)
                throw new ArgumentNullException("left");
            if (top == null)
                throw new ArgumentNullException("top");
            if (right == null)
                throw new ArgumentNullException("right");
            if (bottom == null)
                throw new ArgumentNullException("bottom");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }

        /// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(IMeasurementUnit left, IMeasurementUnit top, IMeasurementUnit right, UnitPercentage bottom)
        {
            if (left == null)
                throw new ArgumentNullException("left");
            if (top == null)
                throw new ArgumentNullException("top");
            if (right == null)
                throw new ArgumentNullException("right");

            // The bottom side is built from a percentage, while the other three sides are
            // absolute.
            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }
        /// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(IMeasurementUnit left, IMeasurementUnit top, UnitPercentage right, IMeasurementUnit bottom)
        {
            if (left == null)
                throw new ArgumentNullException("left");
            if (top == null)
                throw new ArgumentNullException("top");
            if (bottom == null)
                throw new ArgumentNullException("bottom");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }
        /// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(IMeasurementUnit left, IMeasurementUnit top, UnitPercentage right, UnitPercentage bottom)
        {
            if (left == null)
                throw new ArgumentNullException("left");
            if (top == null)
                throw new ArgumentNullException("top");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }
        /// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">bottom margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(IMeasurementUnit left, UnitPercentage top, IMeasurementUnit right, IMeasurementUnit bottom)
        {
            if (left == null)
                throw new ArgumentNullException("left");
            if (right == null)
                throw new ArgumentNullException("right");
            if (right == null)
                throw new ArgumentNullException("bottom");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }
        /// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom in percentage margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(IMeasurementUnit left, UnitPercentage top, IMeasurementUnit right, UnitPercentage bottom)
        {
            if (left == null)
                throw new ArgumentNullException("left");
            if (right == null)
                throw new ArgumentNullException("right");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }
        /// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(IMeasurementUnit left, UnitPercentage top, UnitPercentage right, IMeasurementUnit bottom)
        {
            if (left == null)
                throw new ArgumentNullException("left");
            if (bottom == null)
                throw new ArgumentNullException("bottom");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }
        /// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(IMeasurementUnit left, UnitPercentage top, UnitPercentage right, UnitPercentage bottom)
        {
            if (left == null)
                throw new ArgumentNullException("left");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }
        /// <summary>
        /// Initializes a new instance with the specified extended margins.
        /// </summary>
        /// <param name="left">Left margin.</param>
        /// <param name="top">Top margin.</param>
        /// <param name="right">Right margin.</param>
        /// <param name="bottom">Bottom margin.</param>
        public Margins2DExtended(MeasurementUnitExtended left, MeasurementUnitExtended top, MeasurementUnitExtended right, MeasurementUnitExtended bottom)
        {
            // The given objects are stored as they are, with no null check and no wrapping. Clone
            // relies on this constructor.
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
        }
        /// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(UnitPercentage left, IMeasurementUnit top, IMeasurementUnit right, IMeasurementUnit bottom)
        {
            if (top == null)
                throw new ArgumentNullException("top");
            if (right == null)
                throw new ArgumentNullException("right");
            if (right == null)
                throw new ArgumentNullException("bottom");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }

        /// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(UnitPercentage left, IMeasurementUnit top, IMeasurementUnit right, UnitPercentage bottom)
        {
            if (top == null)
                throw new ArgumentNullException("top");
            if (right == null)
                throw new ArgumentNullException("right");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }

        /// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(UnitPercentage left, IMeasurementUnit top, UnitPercentage right, UnitPercentage bottom)
        {
            if (top == null)
                throw new ArgumentNullException("top");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }

		/// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(UnitPercentage left, IMeasurementUnit top, UnitPercentage right, IMeasurementUnit bottom)
        {
            if (top == null)
                throw new ArgumentNullException("top");
            if (bottom == null)
                throw new ArgumentNullException("bottom");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }

		/// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(UnitPercentage left, UnitPercentage top, IMeasurementUnit right, IMeasurementUnit bottom)
        {
            if (bottom == null)
                throw new ArgumentNullException("bottom");
            if (bottom == null)
                throw new ArgumentNullException("bottom");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }
		
		/// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(UnitPercentage left, UnitPercentage top, IMeasurementUnit right, UnitPercentage bottom)
        {
            if (right == null)
                throw new ArgumentNullException("right");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }
		
		/// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(UnitPercentage left, UnitPercentage top, UnitPercentage right, IMeasurementUnit bottom)
        {
            if (bottom == null)
                throw new ArgumentNullException("bottom");

            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }

		/// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin in percentage. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2DExtended(UnitPercentage left, UnitPercentage top, UnitPercentage right, UnitPercentage bottom)
        {
            // All four sides are percentages, and no argument is checked for null.
            this.left = new MeasurementUnitExtended(left);
            this.top = new MeasurementUnitExtended(top);
            this.right = new MeasurementUnitExtended(right);
            this.bottom = new MeasurementUnitExtended(bottom);
        }

        /// <summary>
        /// Creates a new Margins2DExtended that is a copy of the current instance.
        /// </summary>
        /// <returns>A new copy of this instance.</returns>
        public object Clone()
		{
            // The current side objects are passed to the storing constructor, so the copy holds
            // the same side values as this instance.
            return new Margins2DExtended(left, top, right, bottom);
        }
        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="Margins2DExtended"/>.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="Margins2DExtended"/>.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Usage", "CA2231:OverloadOperatorEqualsOnOverridingValueTypeEquals")]
        public override bool Equals(object obj)
        {
            // Sides are compared one by one with MeasurementUnitExtended.Equals. Only another
            // Margins2DExtended can compare equal.
            return (obj != null &&
                    (obj is Margins2DExtended) &&
                    left.Equals(((Margins2DExtended)obj).left) &&
                    top.Equals(((Margins2DExtended)obj).top) &&
                    right.Equals(((Margins2DExtended)obj).right) &&
                    bottom.Equals(((Margins2DExtended)obj).bottom));
        }
        /// <summary>
        /// Gets the hash code of this object.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The same XOR scheme as Margins2D is used, so sides with equal hashes cancel in
            // pairs.
            return left.GetHashCode() ^ top.GetHashCode() ^ right.GetHashCode() ^ bottom.GetHashCode();
        }
        /// <summary>
        /// Compares two Margins2DExtended objects. The result specifies whether the values of the Left, Top, Right and Bottom properties of the two Margins2DExtended objects are equal.
        /// </summary>
        /// <param name="margins1">A Margins2DExtended object to compare.</param>
        /// <param name="margins2">A Margins2DExtended object to compare. </param>
        /// <returns></returns>
        public static bool operator ==(Margins2DExtended margins1, Margins2DExtended margins2)
        {
            // Two null references are equal. A null and a non-null operand are unequal. Otherwise
            // the result follows Equals.
            return (ReferenceEquals(margins1, null) && ReferenceEquals(margins2, null))
                   || (!ReferenceEquals(margins1, null) && !ReferenceEquals(margins2, null) && margins1.Equals(margins2));
        }
        /// <summary>
        /// Explicitly converts the specified Margins2D to Margins2DExtended.
        /// </summary>
        /// <param name="margins">The margins to convert.</param>
        /// <returns>A Margins2DExtended object derived from the specified Margins2D object.</returns>
        public static explicit operator Margins2DExtended(Margins2D margins)
		{
            // The conversion is explicit and always yields absolute sides, because it delegates to
            // the Margins2D constructor.
            return new Margins2DExtended(margins);
        }
        /// <summary>
        /// Compares two Margins2DExtended objects. The result specifies whether the values of the Left, Top, Right and Bottom properties of the two Margins2DExtended objects are unequal.
        /// </summary>
        /// <param name="margins1">A Margins2DExtended object to compare.</param>
        /// <param name="margins2">A Margins2DExtended object to compare. </param>
        /// <returns></returns>
        public static bool operator !=(Margins2DExtended margins1, Margins2DExtended margins2)
        {
            // This mirrors ==. Both null gives false, exactly one null gives true, and otherwise
            // the result is the negation of Equals.
            if (ReferenceEquals(margins1, null) && ReferenceEquals(margins2, null))
				return false;
            else
                return ReferenceEquals(margins1, null) || ReferenceEquals(margins2, null) || !margins1.Equals(margins2);
        }
        /// <summary>
        /// Converts the specified string representation of an object into a corresponding <see cref="Margins2DExtended"/> object.
        /// </summary>
        /// <param name="valueToParse">The string to parse.</param>
        /// <returns>A Margins2DExtended object, that has a underlying value and unit type of the string parsed.</returns>
        public static Margins2DExtended Parse(string valueToParse)
		{
            return
                (Margins2DExtended)TypeDescriptor.GetConverter(typeof(Margins2DExtended)).ConvertFromString(valueToParse);
        }
        /// <summary>
        /// Converts the specified string representation of an object into an <see cref="Margins2DExtended"/> object using a specified default unit type.
        /// </summary>
        /// <param name="valueToParse">The string to parse.</param>
        /// <param name="defaultUnitType">The default unit type used for measurement units without a unit type specified.</param>
        /// <returns>A Margins2DExtended object, that has a underlying value and unit type.</returns>
        public static Margins2DExtended Parse(string valueToParse, MeasurementUnitType defaultUnitType)
        {
            // Only absolute values without a unit take the default unit type. Percentage values
            // are not affected by this property.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Margins2DExtended));
            if (converter is Margins2DExtendedConverter)
                converter = new Margins2DExtendedConverter { DefaultUnitTypeForAbsoluteValue = defaultUnitType };

            return
                (Margins2DExtended)converter.ConvertFromString(valueToParse);
        }
        /// <summary>
        /// Converts the specified string representation of an object into an <see cref="Margins2DExtended"/> object using a specified culture.
        /// </summary>
        /// <param name="valueToParse">The string to parse.</param>
        /// <param name="culture">The culture to use for parsing.</param>
        /// <returns>A Margins2DExtended object, that has a underlying value and unit type of the string parsed.</returns>
        public static Margins2DExtended Parse(string valueToParse, CultureInfo culture)
        {
            // A null context is passed, and the given culture controls number formatting while
            // parsing.
            return (Margins2DExtended)TypeDescriptor.GetConverter(typeof(Margins2DExtended)).ConvertFromString(null, culture, valueToParse);
        }
        /// <summary>
        /// Converts the specified string representation of an object into an <see cref="Margins2DExtended"/> object using a specified default unit type and a specified culture.
        /// </summary>
        /// <param name="valueToParse">The string to parse.</param>
        /// <param name="defaultUnitType">The default unit type used for measurement units without a unit type specified.</param>
        /// <param name="culture">The culture to use for parsing.</param>
        /// <returns>A Margins2DExtended object, that has a underlying value and unit type.</returns>
        public static Margins2DExtended Parse(string valueToParse, MeasurementUnitType defaultUnitType, CultureInfo culture)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Margins2DExtended));
            if (converter is Margins2DExtendedConverter)
                converter = new Margins2DExtendedConverter { DefaultUnitTypeForAbsoluteValue = defaultUnitType };

            return (Margins2DExtended)converter.ConvertFromString(null, culture, valueToParse);
        }
        /// <summary>
        /// Converts this instance to it's equivalent string representation.
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Cannot apply on instantiated object.")]
        public override string ToString()
        {
            return TypeDescriptor.GetConverter(typeof(Margins2DExtended)).ConvertToString(this);
        }
        /// <summary>
        /// Converts this instance to it's equivalent string representation using the specified culture.
        /// </summary>
        /// <param name="culture">The culture to use during conversion.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification="Cannot apply on instantiated object.")]
        public string ToString(CultureInfo culture)
        {
            return TypeDescriptor.GetConverter(typeof(Margins2DExtended)).ConvertToString(null, culture, this);
        }

        #region Properties

        /// <summary>
        /// Gets or sets the bottom margin.
        /// </summary>
        [Description("Bottom margin.")]
        public MeasurementUnitExtended Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }
        /// <summary>
        /// Represents an empty Margins2DExtended.
        /// </summary>
        public static Margins2DExtended Empty
        {
            // A new instance is created on every call, so changing the sides of one Empty result
            // does not affect later ones.
            get { return new Margins2DExtended(MeasurementUnitExtended.Empty, MeasurementUnitExtended.Empty, MeasurementUnitExtended.Empty, MeasurementUnitExtended.Empty); }
        }
        /// <summary>
        /// Gets a value indicating whether this instance represents an empty Margins2DExtended.
        /// </summary>
        [Browsable(false)]
        public bool IsEmpty
        {
            get
            {
                // An instance counts as empty only when all four sides report IsEmpty.
                return left.IsEmpty && top.IsEmpty && right.IsEmpty && bottom.IsEmpty;
            }
        }
        /// <summary>
        /// Gets or sets the left margin.
        /// </summary>
        [Description("Left margin.")]
        public MeasurementUnitExtended Left
        {
            get { return left; }
            set { left = value; }
        }
        /// <summary>
        /// Gets or sets the right margin.
        /// </summary>
        [Description("Right margin.")]
        public MeasurementUnitExtended Right
        {
            get { return right; }
            set { right = value; }
        }
        /// <summary>
        /// Gets or sets the top margin.
        /// </summary>
        [Description("Top margin.")]
        public MeasurementUnitExtended Top
        {
            get { return top; }
            set { top = value; }
        }

        #endregion Properties
    }
}
