/*
 * Represents a 2D point whose X and Y are each a MeasurementUnitExtended, built from either
 * absolute measurements or UnitPercentage values. Equality compares both components, and the ==
 * and != operators handle nulls before they call Equals. Text conversion in both directions goes
 * through the TypeConverter registered for the type. The Parse overloads that take a default unit
 * swap in a fresh Point2DExtendedConverter carrying that unit.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Geometry2D
{
    [TypeConverter(typeof(Point2DExtendedConverter))]
    public class Point2DExtended : ICloneable
    {
        [CMXmlFieldAtt]
        private MeasurementUnitExtended x;
        [CMXmlFieldAtt]
        private MeasurementUnitExtended y;

        #region Constructors

        /// <summary>
        /// Private, so outside code reaches an empty point only through Empty, which builds one
        /// with the two-component constructor.
        /// </summary>
        private Point2DExtended()
        {
            x = MeasurementUnitExtended.Empty;
            y = MeasurementUnitExtended.Empty;
        }

        public Point2DExtended(Point2D point)
        {
            x = new MeasurementUnitExtended(point.X);
            y = new MeasurementUnitExtended(point.Y);
        }

        /// <summary>
        /// Both arguments must be non-null; each is then wrapped in a new MeasurementUnitExtended.
        /// </summary>
        public Point2DExtended(IMeasurementUnit x, IMeasurementUnit y)
        {
            if (x == null)
            {
                throw new ArgumentNullException("x");
            }
            if (y == null)
            {
                throw new ArgumentNullException("y");
            }

            this.x = new MeasurementUnitExtended(x);
            this.y = new MeasurementUnitExtended(y);
        }

        public Point2DExtended(IMeasurementUnit x, UnitPercentage y)
        {
            this.x = new MeasurementUnitExtended(x);
            this.y = new MeasurementUnitExtended(y);
        }

        /// <summary>
        /// Stores the given components as passed, without wrapping them.
        /// </summary>
        public Point2DExtended(MeasurementUnitExtended x, MeasurementUnitExtended y)
        {
            this.x = x;
            this.y = y;
        }

        public Point2DExtended(UnitPercentage x, IMeasurementUnit y)
        {
            this.x = new MeasurementUnitExtended(x);
            this.y = new MeasurementUnitExtended(y);
        }

        public Point2DExtended(UnitPercentage x, UnitPercentage y)
        {
            this.x = new MeasurementUnitExtended(x);
            this.y = new MeasurementUnitExtended(y);
        }

        #endregion

        #region Methods

        public object Clone()
        {
            // Passes the current x and y to the constructor that stores them as given.
            return (Point2DExtended)new Point2DExtended(x, y);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // If the object is not a point return false
            if (!(obj is Point2DExtended))
            {
                return false;
            }

            // Both components must match by their own Equals; the is check also accepts instances
            // of subclasses.
            return (x.Equals(((Point2DExtended)obj).x) && y.Equals(((Point2DExtended)obj).y));
        }

        public override int GetHashCode()
        {
            // Consistent with Equals, which compares the same two components. Because XOR is
            // symmetric, swapping the x and y values gives the same hash.
            return x.GetHashCode() ^ y.GetHashCode();
        }

        public static bool operator ==(Point2DExtended point1, Point2DExtended point2)
        {
            // True when both are null and false when only one is; otherwise Equals decides. The
            // object casts keep the null tests from calling this operator again.
            return ((object)point1 == null && (object)point2 == null) ||
                ((object)point1 != null && (object)point2 != null && point1.Equals(point2));
        }

        public static explicit operator Point2DExtended(Point2D point)
        {
            return new Point2DExtended(point);
        }

        public static bool operator !=(Point2DExtended point1, Point2DExtended point2)
        {
            // The exact negation of ==: both null gives false, one null gives true, and otherwise
            // the result is the negated Equals.
            if ((object)point1 == null && (object)point2 == null)
            {
                return false;
            }
            return ((object)point1 == null || (object)point2 == null || !point1.Equals(point2));
        }

        public static Point2DExtended Parse(string valueToParse)
        {
            return (Point2DExtended)TypeDescriptor.GetConverter(typeof(Point2DExtended)).ConvertFromString(valueToParse);
        }

        /// <summary>
        /// The default unit is set on a converter created for this call only, so it does not
        /// affect later or concurrent parses that pass no unit.
        /// </summary>
        public static Point2DExtended Parse(string valueToParse, MeasurementUnitType defaultUnitType)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Point2DExtended));
            // A new converter is built only when the registered one is a Point2DExtendedConverter.
            // Any other converter is used as it is, and the default unit is then not applied.
            if (converter is Point2DExtendedConverter)
                converter = new Point2DExtendedConverter { DefaultUnitTypeForAbsoluteValue = defaultUnitType };
            return (Point2DExtended)converter.ConvertFromString(valueToParse);
        }

        public static Point2DExtended Parse(string valueToParse, CultureInfo culture)
        {
            // Passes no type descriptor context, only the culture.
            return (Point2DExtended)TypeDescriptor.GetConverter(typeof(Point2DExtended)).ConvertFromString(null, culture, valueToParse);
        }

        public static Point2DExtended Parse(string valueToParse, MeasurementUnitType defaultUnitType, CultureInfo culture)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Point2DExtended));
            if (converter is Point2DExtendedConverter)
                converter = new Point2DExtendedConverter { DefaultUnitTypeForAbsoluteValue = defaultUnitType };
            return (Point2DExtended)converter.ConvertFromString(null, culture, valueToParse);
        }

        public override string ToString()
        {
            // The single-argument ConvertToString uses the current culture; ToString(CultureInfo)
            // below passes a culture explicitly.
            return TypeDescriptor.GetConverter(typeof(Point2DExtended)).ConvertToString(this);
        }
        public string ToString(CultureInfo culture)
        {
            return TypeDescriptor.GetConverter(typeof(Point2DExtended)).ConvertToString(null, culture, this);
        }

        #endregion

        #region Properties

        public static Point2DExtended Empty
        {
            // Builds a new instance on each read, so changing X or Y on one result does not affect
            // later reads of Empty.
            get { return new Point2DExtended(MeasurementUnitExtended.Empty, MeasurementUnitExtended.Empty); }
        }

        [Browsable(false)]
        public bool IsEmpty
        {
            get
            {
                // A point is empty only when both components are empty; one set component makes it
                // non-empty.
                return x.IsEmpty && y.IsEmpty;
            }
        }

        [Description("X component of the point")]
        public MeasurementUnitExtended X
        {
            get { return this.x; }
            set { x = value; }
        }

        [Description("Y component of the point")]
        public MeasurementUnitExtended Y
        {
            get { return this.y; }
            set { y = value; }
        }

        #endregion
    }
}
