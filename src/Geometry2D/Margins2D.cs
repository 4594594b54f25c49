using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Printing;
using System.Globalization;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Geometry2D
{
    /// <summary>
    /// Represents a set of four margins with different cardinal directions; built of <see cref="MeasurementUnit"/> objects.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "decimal", Justification = "Used as type to indicate the underlaying format.")]
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "byte", Justification = "Used as type to indicate the underlaying format.")]
    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "int", Justification = "Used as type to indicate the underlaying format.")]
    [TypeConverter(typeof(ExpandableMargins2DConverter))]
    public struct Margins2D
    {
        /// <summary>
        /// The four sides are stored as concrete MeasurementUnit values, so later reads do not
        /// depend on whatever IMeasurementUnit implementation the caller passed in.
        /// </summary>
        private MeasurementUnit left, top, right, bottom;
        /// <summary>
        /// Represents an empty Margins2D structure.
        /// </summary>
        public static readonly Margins2D Empty;

        /// <summary>
        /// Initializes a new instance with the specified margins.
        /// </summary>
        /// <param name="left">Left margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="top">Top margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="right">Right margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        /// <param name="bottom">Bottom margin. Use <see cref="MeasurementUnit.Empty"/> for an unspecified margin.</param>
        public Margins2D (IMeasurementUnit left, IMeasurementUnit top, IMeasurementUnit right, IMeasurementUnit bottom)
        {
            // All four sides must be non-null. An unspecified side is passed as
            // MeasurementUnit.Empty, never as null.
            if (left == null)
                throw new ArgumentNullException("left");
            if (top == null)
                throw new ArgumentNullException("top");
            if (right == null)
                throw new ArgumentNullException("right");
            if (bottom == null)
                throw new ArgumentNullException("bottom");

            // Only Value and UnitType are taken from each argument, so every side is rebuilt from
            // those two fields alone.
            this.left = new MeasurementUnit(left.Value, left.UnitType);
            this.top = new MeasurementUnit(top.Value, top.UnitType);
            this.right = new MeasurementUnit(right.Value, right.UnitType);
            this.bottom = new MeasurementUnit(bottom.Value, bottom.UnitType);
        }

        /// <summary>
        /// Initializes a new instance with the specified margins, for the specified unit type.
        /// </summary>
        /// <param name="left">Left margin.</param>
        /// <param name="top">Top margin.</param>
        /// <param name="right">Right margin.</param>
        /// <param name="bottom">Bottom margin.</param>
        /// <param name="unitType">The unit type of all specified margins.</param>
        public Margins2D (double left, double top, double right, double bottom, MeasurementUnitType unitType)
        {
            // Every side gets the same unit type. Use the IMeasurementUnit overload for sides in
            // different units.
            this.left = new MeasurementUnit(left, unitType);
            this.top = new MeasurementUnit(top, unitType);
            this.right = new MeasurementUnit(right, unitType);
            this.bottom = new MeasurementUnit(bottom, unitType);
        }

        /// <summary>
        /// Initializes a new instance with the values of the specified <see cref="System.Drawing.Printing.Margins"/> object in inches.
        /// </summary>
        /// <param name="margins">The margins to initialize this instance with.</param>
        public Margins2D(Margins margins)
        {
            // System.Drawing.Printing.Margins holds hundredths of an inch. Dividing in decimal
            // before converting to double keeps results such as 15 / 100 = 0.15 inch free of
            // binary rounding in the division step; 150 becomes 1.5 inch.
            left = new MeasurementUnit((double)((decimal)margins.Left / 100m), MeasurementUnitType.Inch);
            top = new MeasurementUnit((double)((decimal)margins.Top / 100m), MeasurementUnitType.Inch);
            right = new MeasurementUnit((double)((decimal)margins.Right / 100m), MeasurementUnitType.Inch);
            bottom = new MeasurementUnit((double)((decimal)margins.Bottom / 100m), MeasurementUnitType.Inch);
        }

        /// <summary>
        /// Gets a value indicating whether this instance represents an empty Margins2D.
        /// </summary>
        [Browsable(false)]
        public bool IsEmpty
        {
            get
            {
                // An instance counts as empty only when all four sides are empty; one specified
                // side makes it non-empty.
                return left.IsEmpty && top.IsEmpty && right.IsEmpty && bottom.IsEmpty;
            }
        }

        /// <summary>
        /// Gets or sets the left margin.
        /// </summary>
        [Description("Left margin")]
        public MeasurementUnit Left
        {
            get { return left; }
            set { left = value; }
        }

        /// <summary>
        /// Gets or sets the top margin.
        /// </summary>
        [Description("Top margin")]
        public MeasurementUnit Top
        {
            get { return top; }
            set { top = value; }
        }

        /// <summary>
        /// Gets or sets the right margin.
        /// </summary>
        [Description("Right margin")]
        public MeasurementUnit Right
        {
            get { return right; }
            set { right = value; }
        }

        /// <summary>
        /// Gets or sets the bottom margin.
        /// </summary>
        [Description("Bottom margin")]
        public MeasurementUnit Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }

        /// <summary>
        /// Converts the specified string representation of an object into a Margins2D object.
        /// </summary>
        /// <param name="valueToParse">A String representation of an absolute margins attribute.</param>
        /// <returns>A Margins2D object, that has a underlying value and unit type of the string parsed.</returns>
        public static Margins2D Parse(string valueToParse)
        {
            // Parsing goes through the TypeConverter registered on this type, so the accepted text
            // format is whatever that converter reads and writes. ToString uses the same
            // converter.
            return
                (Margins2D) TypeDescriptor.GetConverter(typeof (Margins2D)).ConvertFromString(valueToParse);
        }

        /// <summary>
        /// Converts the specified string representation of an object into a Margins2D object with specified default unit type for values without a underlying unit type.
        /// </summary>
        /// <param name="valueToParse">A String representation of an absolute margins attribute.</param>
        /// <param name="defaultUnitType">The unit type to apply if no unit type was specified in the string.</param>
        /// <returns>A Margins2D object, that has a underlying value and unit type.</returns>
        public static Margins2D Parse(string valueToParse, MeasurementUnitType defaultUnitType)
        {
            // The default unit is applied only when the registered converter is a
            // Margins2DConverter. With any other converter the defaultUnitType argument has no
            // effect.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Margins2D));
            if (converter is Margins2DConverter)
                converter = new Margins2DConverter { DefaultUnitType = defaultUnitType };

            return
                (Margins2D)converter.ConvertFromString(valueToParse);
        }

        /// <summary>
        /// Converts the specified string representation of an object in a specified culture into a Margins2D object.
        /// </summary>
        /// <param name="valueToParse">A String representation of the margins.</param>
        /// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
        /// <returns>A Margins2D object, that has a underlying value and unit type of the string parsed.</returns>
        public static Margins2D Parse(string valueToParse, CultureInfo culture)
        {
            // A null context is passed, and the given culture controls number formatting while
            // parsing.
            return (Margins2D)TypeDescriptor.GetConverter(typeof(Margins2D)).ConvertFromString(null, culture,
                                                                                               valueToParse);
        }

        /// <summary>
        /// Converts the specified string representation of an object into a Margins2D object with specified default unit type for values without a underlying unit type in a specified culture.
        /// </summary>
        /// <param name="valueToParse">A String representation of an absolute margins attribute.</param>
        /// <param name="defaultUnitType">The unit type to apply if no unit type was specified in the string.</param>
        /// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
        /// <returns>A Margins2D object, that has a underlying value and unit type.</returns>
        public static Margins2D Parse(string valueToParse, MeasurementUnitType defaultUnitType, CultureInfo culture)
        {
            // The default unit is set on the converter before parsing, because the parse call
            // itself has no unit parameter.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Margins2D));
            if (converter is Margins2DConverter)
                converter = new Margins2DConverter { DefaultUnitType = defaultUnitType };

            return (Margins2D)converter.ConvertFromString(null, culture, valueToParse);
        }

        /// <summary>
        /// Converts the values of this instance to an equivalent <see cref="System.Drawing.Printing.Margins"/> in inches.
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This method may make a more expensive convertion.")]
        public Margins ToMargins()
        {
            // Each side is converted to inches, multiplied by 100 and cast to int. The cast
            // truncates toward zero, so 1.499 in becomes 149 hundredths and -0.005 in becomes 0.
            return new Margins((int)(left.Inch * 100), (int)(right.Inch * 100), (int)(top.Inch * 100), (int)(bottom.Inch * 100));
        }

        /// <summary>
        /// Gets a value indicating the unit type used. If mixed it returns the unit type of the first specified side.
        /// </summary>
        /// <returns></returns>
        public MeasurementUnitType GetUnitType()
        {
            // The mixed flag is discarded. Callers that need to know whether the sides disagree
            // should use the overload with the out parameter.
            bool mixed;
            return GetUnitType(out mixed);
        }

        /// <summary>
        /// Gets a value indicating the unit type used. If mixed it returns the unit type of the first specified side.
        /// </summary>
        /// <param name="mixed"></param>
        /// <returns></returns>
        public MeasurementUnitType GetUnitType(out bool mixed)
        {
            MeasurementUnitType type = MeasurementUnitType.Millimeter;

            // The result is the unit type of the first non-empty side, checked in the order left,
            // top, right, bottom. When all four sides are empty, the bottom side's unit type is
            // returned.
            if (!left.IsEmpty)
                type = left.UnitType;
            else if (!top.IsEmpty)
                type = top.UnitType;
            else if (!right.IsEmpty)
                type = right.UnitType;
            else
                type = bottom.UnitType;

            // Empty sides are ignored when looking for a mix. For example, left in inches and top
            // empty gives mixed = false.
            if ((!left.IsEmpty && type != left.UnitType)
                || (!top.IsEmpty && type != top.UnitType)
                || (!right.IsEmpty && type != right.UnitType)
                || (!bottom.IsEmpty && type != bottom.UnitType))
            {
                mixed = true;
                return type;
            }
            else
            {
                mixed = false;
                return type;
            }

        }

        /// <summary>
        /// Sets the unit type of this instance.
        /// </summary>
        /// <param name="unitType">The unit type to set.</param>
        public void SetUnitType(MeasurementUnitType unitType)
        {
            // Sides already in the target unit are left untouched. Other sides are converted by
            // value, so 1 inch set to Millimeter becomes the millimeter equivalent, not the number
            // 1 relabeled.
            if (left.UnitType != unitType)
                left = new MeasurementUnit(MeasurementUnit.ConvertValue(left, unitType), unitType);
            if (top.UnitType != unitType)
                top = new MeasurementUnit(MeasurementUnit.ConvertValue(top, unitType), unitType);
            if (right.UnitType != unitType)
                right = new MeasurementUnit(MeasurementUnit.ConvertValue(right, unitType), unitType);
            if (bottom.UnitType != unitType)
                bottom = new MeasurementUnit(MeasurementUnit.ConvertValue(bottom, unitType), unitType);
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object"/> is equal to the current <see cref="Margins2D"/>.
        /// </summary>
        /// <param name="obj">The <see cref="Object"/> to compare with the current <see cref="Margins2D"/>.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Usage", "CA2231:OverloadOperatorEqualsOnOverridingValueTypeEquals")]
        public override bool Equals(object obj)
        {
            // Sides are compared one by one with MeasurementUnit.Equals, in the order left, top,
            // right, bottom.
            return (obj != null &&
                    (obj is Margins2D) &&
                    left.Equals(((Margins2D)obj).left) &&
                    top.Equals(((Margins2D)obj).top) &&
                    right.Equals(((Margins2D)obj).right) &&
                    bottom.Equals(((Margins2D)obj).bottom));
        }

        /// <summary>
        /// Gets the hash code of this object.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The four side hashes are combined with XOR. Equal sides cancel in pairs, so margins
            // with left equal to right hash the same as margins that differ only in top and
            // bottom.
            return left.GetHashCode() ^ top.GetHashCode() ^ right.GetHashCode() ^ bottom.GetHashCode();
        }

        /// <summary>
        /// Converts this instance to it's equivalent string representation.
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Cannot apply on instantiated object.")]
        public override string ToString()
        {
            // The text comes from the registered converter, so Parse(ToString()) round-trips only
            // as far as that converter allows.
            return TypeDescriptor.GetConverter(typeof(Margins2D)).ConvertToString(this);
        }

        /// <summary>
        /// Converts this instance to it's equivalent string representation using the specified culture.
        /// </summary>
        /// <param name="culture">The culture to use during conversion.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Cannot apply on instantiated object.")]
        public string ToString(CultureInfo culture)
        {
            return TypeDescriptor.GetConverter(typeof (Margins2D)).ConvertToString(null, culture, this);
        }

        /// <summary>
        /// Compares two Margins2D objects. The result specifies whether the values of the Left, Top, Right and Bottom properties of the two Margins2D objects are equal.
        /// </summary>
        /// <param name="margins1">A Margins2D object to compare.</param>
        /// <param name="margins2">A Margins2D object to compare. </param>
        /// <returns></returns>
        public static bool operator ==(Margins2D margins1, Margins2D margins2)
        {
            // Margins2D is a struct, so each boxed operand is never null. The result therefore
            // always equals margins1.Equals(margins2).
            return (ReferenceEquals(margins1, null) && ReferenceEquals(margins2, null))
                   || (!ReferenceEquals(margins1, null) && !ReferenceEquals(margins2, null) && margins1.Equals(margins2));
        }

        /// <summary>
        /// Compares two Margins2D objects. The result specifies whether the values of the Left, Top, Right and Bottom properties of the two Margins2D objects are unequal.
        /// </summary>
        /// <param name="margins1">A Margins2D object to compare.</param>
        /// <param name="margins2">A Margins2D object to compare. </param>
        /// <returns></returns>
        public static bool operator !=(Margins2D margins1, Margins2D margins2)
        {
            // This is the exact negation of the == expression, so the two operators can never both
            // be true.
            return !((ReferenceEquals(margins1, null) && ReferenceEquals(margins2, null))
                   || (!ReferenceEquals(margins1, null) && !ReferenceEquals(margins2, null) && margins1.Equals(margins2)));
        }

        static Margins2D()
        {
            // Empty is built in the static constructor from four MeasurementUnit.Empty sides, so
            // its IsEmpty is true.
            Empty = new Margins2D(MeasurementUnit.Empty, MeasurementUnit.Empty, MeasurementUnit.Empty, MeasurementUnit.Empty);
        }
    }
}
