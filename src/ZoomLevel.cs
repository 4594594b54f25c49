using System;
using System.ComponentModel;

using System.Drawing;

using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>Represents a zoom level of a visual object.</summary>
	/// <remarks>
	/// <para>The <see cref="ZoomLevel"/> class represents the zoom level of a visual object.
	/// 100 means no zooming; 200 means 200% zoom rate; 50 means half size zoom.
	/// Conversion from original unit space to zoomed unit space are also implemented in this class.</para>
	/// </remarks>
	/// <seealso cref="IMeasurementUnit"/>
	/// <seealso cref="MeasurementUnit"/>
	/// <seealso cref="Point2D"/>
	/// <seealso cref="Rectangle2D"/>
	/// <seealso cref="Size2D"/>
	[TypeConverter(typeof(ZoomLevelConverter))]
	[DefaultProperty("Value")]
	public class ZoomLevel : IComparable, ICloneable
	{
		/// <summary>The precision to be used when comparing zoom levels</summary>
		public const double Epsilon = 9.999e-05;

		/// <summary>
		/// Holds the zoom in percent, so 100 means no scaling; never negative once a public
		/// constructor has run. Zero is allowed and every conversion then returns the matching
		/// Empty value.
		/// </summary>
		private double zoomLevelValue;

		#region Construction
		/// <summary>
		/// The zero value set here is only a starting point; the public constructors are the only
		/// places shown that set a real value.
		/// </summary>
		private ZoomLevel()
		{
			zoomLevelValue = 0;
		}

		/// <summary>Creates a new instance of <see cref="ZoomLevel"/> class using the specified zoom level mode.</summary>
		/// <param name="predefinedZoomValue">One of <see cref="PredefinedZoomValue"/> enumeration.</param>
		public ZoomLevel(PredefinedZoomValue predefinedZoomValue)
		{
			// Zoom_Custom maps to a zoom of 0 in GetZoomValue, which would quietly produce a zero
			// zoom, so it is rejected here.
			if (predefinedZoomValue == PredefinedZoomValue.Zoom_Custom)
			{
				throw new NotSupportedException("PredefinedZoomValue.Zoom_Custom cannot be specified in this constructor!");
			}
			zoomLevelValue = ZoomLevel.GetZoomValue(predefinedZoomValue);
		}

		/// <summary>Create a new instance of the <see cref="ZoomLevel"/> class.</summary>
		/// <param name="zoomLevelValue">A double value that must not be negative.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		///		Zoom level value must not be negative.
		/// </exception>
		public ZoomLevel(double zoomLevelValue)
		{
			// Only negative values are rejected; zero passes, and any caller may supply it through
			// the implicit conversions from double and int.
			if (zoomLevelValue < 0.0f)
			{
				throw new ArgumentOutOfRangeException("zoomLevelValue", zoomLevelValue, "Zoom level value must be larger than 0");
			}
			this.zoomLevelValue = zoomLevelValue;
		}
		#endregion // Construction

        /// <summary>Creates a copy of this object.</summary>
        /// <returns>A copy of this object.</returns>
        public object Clone()
        {
            // Goes through the public constructor, so the copy holds the same value and passes the
            // same non-negative check.
            return new ZoomLevel(this.Value);
        }

		#region IComparable members
		/// <summary>Implements the IComparable interface, comparison using this method affects the Equals, operators == and !=.</summary>
		/// <param name="obj">The object to be compared with.</param>
		/// <returns>0 if this equals object; -1 if this smaller then object; 1 if this larger then object.</returns>
		public int CompareTo(object obj)
		{
			// A null argument also fails this test, so CompareTo(null) throws instead of returning
			// 1 as the usual IComparable convention would.
			if (!(obj is ZoomLevel))
			{
				throw new NotSupportedException("Comparing to specified object type is not supported");
			}
			else
			{
				// Values within Epsilon count as equal, so 100 and 100.00005 compare as 0. This
				// tolerance means equality is not transitive: 100, 100.00009 and 100.00018 chain
				// as equal pairwise, but the first and last do not.
				if (Math.Abs(zoomLevelValue - ((ZoomLevel)obj).zoomLevelValue) <= ZoomLevel.Epsilon)
				{
					return 0;
				}
				else
				{
					// The values are known to differ by more than Epsilon at this point, so the
					// equal case of <= cannot occur and the result is a strict -1.
					if (this.zoomLevelValue <= ((ZoomLevel)obj).zoomLevelValue)
					{
						return -1;
					}
					else
					{
						return 1;
					}
				}
			}
		}
		#endregion

		#region Overridden CommonDocumentObject Members
		/// <summary>Determines whether the specified object is equal to this instance.</summary>
		/// <param name="obj">The object to be compared with.</param>
		/// <returns><b>true</b> if the object is a <see cref="ZoomLevel"/> with an equal value, otherwise <b>false</b>.</returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			else
			{
				if (obj is ZoomLevel)
				{
					// Equals shares the Epsilon tolerance through CompareTo, while GetHashCode
					// hashes the exact value, so two levels can be equal yet have different hash
					// codes. Keep this in mind before using ZoomLevel as a hashtable key.
					return this.CompareTo(obj) == 0;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>Returns the hash code for this object.</summary>
		/// <returns>The hash code for this object, calculated from the zoom level value.</returns>
		public override int GetHashCode()
		{
			return this.zoomLevelValue.GetHashCode();
		}
		#endregion

		#region Overridden System.Object Members
		/// <summary>Returns the string representations of this instance.</summary>
		/// <returns>String representations of this instance.</returns>
		/// <remarks>The string is formatted using the current culture.</remarks>
		public override string ToString()
		{
			// Formatting is handed to ZoomLevelConverter, so ToString, Parse and designer display
			// all follow the same format and culture rules.
			return TypeDescriptor.GetConverter(typeof(ZoomLevel)).ConvertToString(this);
		}

		/// <summary>Returns the string representations of this instance.</summary>
		/// <param name="culture">Culture of this instance.</param>
		/// <returns>String representations of this instance.</returns>
		public string ToString(System.Globalization.CultureInfo culture)
		{
			return TypeDescriptor.GetConverter(typeof(ZoomLevel)).ConvertToString(null, culture, this);
		}

		#endregion

		#region Static Helper methods
		/// <summary>Determines the predefined zoom value with the specified zoom value.</summary>
		/// <param name="zoomValue">The double zoom value.</param>
		/// <returns>Finds the best predefined zoom value mode for the specific custom zoom value.</returns>
		protected static PredefinedZoomValue GetPredefinedZoomValue(double zoomValue)
		{
			// Exact floating-point comparison is used here, not Epsilon, so 99.99999 maps to
			// Zoom_Custom even though it compares equal to 100.
			if (zoomValue == 10)
			{
				return PredefinedZoomValue.Zoom_10;
			}
			else if (zoomValue == 25)
			{
				return PredefinedZoomValue.Zoom_25;
			}
			else if (zoomValue == 50)
			{
				return PredefinedZoomValue.Zoom_50;
			}
			else if (zoomValue == 75)
			{
				return PredefinedZoomValue.Zoom_75;
			}
			else if (zoomValue == 100)
			{
				return PredefinedZoomValue.Zoom_100;
			}
			else if (zoomValue == 150)
			{
				return PredefinedZoomValue.Zoom_150;
			}
			else if (zoomValue == 200)
			{
				return PredefinedZoomValue.Zoom_200;
			}
			else if (zoomValue == 300)
			{
				return PredefinedZoomValue.Zoom_300;
			}
			else if (zoomValue == 400)
			{
				return PredefinedZoomValue.Zoom_400;
			}
			else if (zoomValue == 600)
			{
				return PredefinedZoomValue.Zoom_600;
			}
			else
			{
				return PredefinedZoomValue.Zoom_Custom;
			}
		}

		/// <summary>Retrieves the zoom value associated with a predefined zoom mode</summary>
		/// <param name="predefinedZoomValue">One of <see cref="PredefinedZoomValue"/> enumeration values.</param>
		/// <returns>The zoom value associated with a predefined zoom mode.</returns>
		public static double GetZoomValue(PredefinedZoomValue predefinedZoomValue)
		{
			double zoomValue;
			switch (predefinedZoomValue)
			{
				// Zoom_Custom has no fixed value and returns 0, which the enum constructor
				// refuses. Values not listed in the switch throw NotSupportedException.
				case PredefinedZoomValue.Zoom_Custom:
				{
					zoomValue = 0;
					break;
				}
				case PredefinedZoomValue.Zoom_10:
				{
					zoomValue = 10;
					break;
				}
				case PredefinedZoomValue.Zoom_25:
				{
					zoomValue = 25;
					break;
				}
				case PredefinedZoomValue.Zoom_50:
				{
					zoomValue = 50;
					break;
				}
				case PredefinedZoomValue.Zoom_75:
				{
					zoomValue = 75;
					break;
				}
				case PredefinedZoomValue.Zoom_100:
				{
					zoomValue = 100;
					break;
				}
				case PredefinedZoomValue.Zoom_150:
				{
					zoomValue = 150;
					break;
				}
				case PredefinedZoomValue.Zoom_200:
				{
					zoomValue = 200;
					break;
				}
				case PredefinedZoomValue.Zoom_300:
				{
					zoomValue = 300;
					break;
				}
				case PredefinedZoomValue.Zoom_400:
				{
					zoomValue = 400;
					break;
				}
				case PredefinedZoomValue.Zoom_600:
				{
					zoomValue = 600;
					break;
				}
				default:
				{
					throw new NotSupportedException(String.Format("Support for the specified PredefinedZoomValue.{0} is not implemented", predefinedZoomValue.ToString()));
				}
			}
			return zoomValue;
		}
		#endregion // Static Helper methods

		#region Operators
		/// <summary>The equal to ( == ) operator.</summary>
		/// <param name="zoomLevel1">First instance of <see cref="ZoomLevel"/> to compare.</param>
		/// <param name="zoomLevel2">Second instance of <see cref="ZoomLevel"/> to compare.</param>
		/// <returns>Returns true if the instance zoomLevel1 is equal to zoomLevel2.</returns>
		public static bool operator==(ZoomLevel zoomLevel1, ZoomLevel zoomLevel2)
		{
			// Object.Equals is used instead of == so the check does not recurse into this
			// operator.
			if (!Object.Equals(zoomLevel1, null))
			{
				return zoomLevel1.Equals(zoomLevel2);
			}
			else
			{
				if (!Object.Equals(zoomLevel2, null))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		/// <summary>The greater than ( &gt; ) operator.</summary>
		/// <param name="zoomLevel1">First instance of <see cref="ZoomLevel"/> to compare.</param>
		/// <param name="zoomLevel2">Second instance of <see cref="ZoomLevel"/> to compare.</param>
		/// <returns>Returns true if the instance zoomLevel1 is greater than zoomLevel2.</returns>
		public static bool operator>(ZoomLevel zoomLevel1, ZoomLevel zoomLevel2)
		{
			// Here == resolves to this class's own operator, which handles nulls without
			// recursion. A null sorts below any instance: null > x is false and x > null is true.
			if (zoomLevel1 == null)
			{
				return false;
			}
			else
			{
				if (zoomLevel2 == null)
				{
					return true;
				}

				return zoomLevel1.CompareTo(zoomLevel2) == 1;
			}
		}

		/// <summary>The greater than or equal to ( &gt;= ) operator.</summary>
		/// <param name="zoomLevel1">First instance of <see cref="ZoomLevel"/> to compare.</param>
		/// <param name="zoomLevel2">Second instance of <see cref="ZoomLevel"/> to compare.</param>
		/// <returns>Returns true if the instance zoomLevel1 is greater than or equal to zoomLevel2.</returns>
		public static bool operator>=(ZoomLevel zoomLevel1, ZoomLevel zoomLevel2)
		{
			// Because the right-hand null is tested first, null >= null is true, which matches
			// null <= null.
			if (zoomLevel2 == null)
			{
				return true;
			}
			else
			{
				if (zoomLevel1 == null)
				{
					return false;
				}

				return zoomLevel1.CompareTo(zoomLevel2) >= 0;
			}
		}

		/// <summary>Implicitly converts a ZoomLevel object to a floating-point number.</summary>
		/// <param name="zoomLevel">ZoomLevel Object</param>
		/// <returns>double value</returns>
		public static implicit operator double(ZoomLevel zoomLevel)
		{
			// A null ZoomLevel throws NullReferenceException here; there is no null-to-number
			// mapping.
			return zoomLevel.Value;
		}

		/// <summary>Implicitly converts a floating-point number to a ZoomLevel object.</summary>
		/// <param name="value">Double value.</param>
		/// <returns>ZoomLevel instance initialed with value.</returns>
		public static implicit operator ZoomLevel(double value)
		{
			// A negative value throws ArgumentOutOfRangeException even though the conversion is
			// implicit, so a plain assignment of a literal can throw.
			return new ZoomLevel(value);
		}

		/// <summary>Implicitly converts an integer to a ZoomLevel object.</summary>
		/// <param name="value">Integer value.</param>
		/// <returns>ZoomLevel instance initialed with value.</returns>
		public static implicit operator ZoomLevel(int value)
		{
			return new ZoomLevel(value);
		}

		/// <summary>The not equal to ( != ) operator.</summary>
		/// <param name="zoomLevel1">First instance of <see cref="ZoomLevel"/> to compare.</param>
		/// <param name="zoomLevel2">Second instance of <see cref="ZoomLevel"/> to compare.</param>
		/// <returns>Returns true if the instance zoomLevel1 is not equal to zoomLevel2.</returns>
		public static bool operator!=(ZoomLevel zoomLevel1, ZoomLevel zoomLevel2)
		{
			// This mirrors operator== exactly: two nulls are equal, and a null is never equal to
			// an instance.
			if (!Object.Equals(zoomLevel1, null))
			{
				return !zoomLevel1.Equals(zoomLevel2);
			}

			return !Object.Equals(zoomLevel2, null);
		}

		/// <summary>The less than ( &lt; ) operator.</summary>
		/// <param name="zoomLevel1">First instance of <see cref="ZoomLevel"/> to compare.</param>
		/// <param name="zoomLevel2">Second instance of <see cref="ZoomLevel"/> to compare.</param>
		/// <returns>Returns true if the instance zoomLevel1 is less than zoomLevel2.</returns>
		public static bool operator<(ZoomLevel zoomLevel1, ZoomLevel zoomLevel2)
		{
			// The mirror image of operator>: a null sorts below any instance, so null < x is true
			// and x < null is false; null < null is false.
			if (zoomLevel1 == null)
			{
				return zoomLevel2 != null;
			}
			else
			{
				if (zoomLevel2 == null)
				{
					return false;
				}

				// Relies on CompareTo returning exactly -1 or 1 rather than any negative or
				// positive number.
				return zoomLevel1.CompareTo(zoomLevel2) == -1;
			}
		}

		/// <summary>The less than or equal to ( &lt;= ) operator.</summary>
		/// <param name="zoomLevel1">First instance of <see cref="ZoomLevel"/> to compare.</param>
		/// <param name="zoomLevel2">Second instance of <see cref="ZoomLevel"/> to compare.</param>
		/// <returns>Returns true if the instance zoomLevel1 is less than or equal to zoomLevel2.</returns>
		public static bool operator<=(ZoomLevel zoomLevel1, ZoomLevel zoomLevel2)
		{
			// null <= x is always true, as a null sorts below any instance and equals null.
			if (zoomLevel1 == null)
			{
				return true;
			}
			else
			{
				if (zoomLevel2 == null)
				{
					return false;
				}

				return zoomLevel1.CompareTo(zoomLevel2) <= 0;
			}
		}
		#endregion

		#region Conversions

		/// <summary>Converts original point to zoomed point according to the current zoom level</summary>
		/// <param name="point">The point to be converted</param>
		/// <returns>An instance of <see cref="Point2D"/> that represents the converted point.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public Point2D OriginalToZoomed(Point2D point)
		{
			// The 100% check comes first so the input is returned unchanged, with no float
			// rounding from the multiply.
			if (this.NoZooming)
			{
				return point;
			}
			else
			{
				// A zero zoom would collapse all geometry and makes the reverse conversion divide
				// by zero, so it returns Empty instead.
				if (Math.Abs(Value) <= Epsilon)
				{
					return Point2D.Empty;
				}
				else
				{
					return new Point2D(OriginalToZoomed(point.X), OriginalToZoomed(point.Y));
				}
			}
		}

		/// <summary>Converts original rectangle to zoomed rectangle according to the current zoom level</summary>
		/// <param name="rect">The rectangle to be converted</param>
		/// <returns>An instance of <see cref="Rectangle2D"/> that represents the converted rectangle.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public Rectangle2D OriginalToZoomed(Rectangle2D rect)
		{
			if (NoZooming)
			{
				return rect;
			}
			else
			{
				if (Math.Abs(Value) <= Epsilon)
				{
					return Rectangle2D.Empty;
				}
				else
				{
					return new Rectangle2D(OriginalToZoomed(rect.Location), OriginalToZoomed(rect.Size));
				}
			}
		}

		/// <summary>Converts original size to zoomed size according to the current zoom level</summary>
		/// <param name="size">The size to be converted</param>
		/// <returns>An instance of <see cref="Size2D"/> that represents the converted size.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public Size2D OriginalToZoomed(Size2D size)
		{
			if (NoZooming)
			{
				return size;
			}
			else
			{
				if (Math.Abs(Value) <= Epsilon)
				{
					return Size2D.Empty;
				}
				else
				{
					return new Size2D(OriginalToZoomed(size.Width), OriginalToZoomed(size.Height));
				}
			}
		}

		/// <summary>Converts original measurement unit to zoomed measurement unit according to the current zoom level</summary>
		/// <param name="unit">The measurement unit to be converted</param>
		/// <returns>An instance of <see cref="IMeasurementUnit"/> that represents the converted unit.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public IMeasurementUnit OriginalToZoomed(IMeasurementUnit unit)
		{
			if (NoZooming)
			{
				return unit;
			}
			else
			{
				if (Math.Abs(Value) <= Epsilon)
				{
					return MeasurementUnit.Empty;
				}
				else
				{
					// The percent becomes a factor, for example 150 gives 1.5, so 10 units becomes
					// 15. This path delegates to the unit's own MultiplyValue.
					return unit.MultiplyValue(zoomLevelValue / 100.0F);
				}
			}
		}

		/// <summary>Converts original measurement unit to zoomed measurement unit according to the current zoom level.</summary>
		/// <param name="unit">The measurement unit to be converted</param>
		/// <returns>An instance of <see cref="MeasurementUnit"/> that represents the converted unit.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public MeasurementUnit OriginalToZoomed(MeasurementUnit unit)
		{
			if (NoZooming)
			{
				return unit;
			}
			else
			{
				if (Math.Abs(Value) <= Epsilon)
				{
					return MeasurementUnit.Empty;
				}
				else
				{
					return unit * (zoomLevelValue / 100.0F);
				}
			}
		}

		/// <summary>Converts original point to zoomed point according to the current zoom level and the zooming base point.</summary>
		/// <param name="point">The point to be converted</param>
		/// <param name="origin">The zooming base point</param>
		/// <returns>An instance of <see cref="Point2D"/> that represents the converted point.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public Point2D OriginalToZoomed(Point2D point, Point2D origin)
		{
			if (NoZooming)
			{
				return point;
			}
			else
			{
				if (Math.Abs(Value) <= Epsilon)
				{
					return Point2D.Empty;
				}
				else
				{
					// The scaling happens around origin, not around 0. With origin (10,10), point
					// (20,10) and zoom 200, the offset (10,0) becomes (20,0) and the result is
					// (30,10).
					Size2D offset = new Size2D(point.X - origin.X, point.Y - origin.Y);
					Point2D result = origin;
					// Offset changes the local copy, so the caller's origin stays untouched as
					// long as Point2D is a value type.
					result.Offset((Point2D)OriginalToZoomed(offset));
					return result;
				}
			}
		}

		/// <summary>Converts original rectangle to zoomed rectangle according to the current zoom level and the zooming base point.</summary>
		/// <param name="rect">The rectangle to be converted</param>
		/// <param name="origin">The zooming base point</param>
		/// <returns>An instance of <see cref="Rectangle2D"/> that represents the converted rectangle.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public Rectangle2D OriginalToZoomed(Rectangle2D rect, Point2D origin)
		{
			if (NoZooming)
			{
				return rect;
			}
			else
			{
				if (Math.Abs(Value) <= Epsilon)
				{
					return Rectangle2D.Empty;
				}
				else
				{
					// Only the location is scaled around origin; the size has no position, so it
					// is scaled plainly.
					return new Rectangle2D(OriginalToZoomed(rect.Location, origin), OriginalToZoomed(rect.Size));
				}
			}
		}

		/// <summary>Converts string to ZoomLevel.</summary>
		/// <param name="valueToParse">String to convert to ZoomLevel instance.</param>
		/// <returns>ZoomLevel</returns>
		public static ZoomLevel Parse(string valueToParse)
		{
			TypeConverter zoomLevelConverter = TypeDescriptor.GetConverter(typeof(ZoomLevel));
			return (ZoomLevel)zoomLevelConverter.ConvertFromString(valueToParse);
		}

		/// <summary>Converts string to ZoomLevel.</summary>
		/// <param name="valueToParse">String to convert to ZoomLevel instance.</param>
		/// <param name="culture">Culture to be used.</param>
		/// <returns>ZoomLevel</returns>
		public static ZoomLevel Parse(string valueToParse, System.Globalization.CultureInfo culture)
		{
			TypeConverter zoomLevelConverter = TypeDescriptor.GetConverter(typeof(ZoomLevel));
			return (ZoomLevel)zoomLevelConverter.ConvertFromString(null, culture, valueToParse);
		}

		/// <summary>Converts a zoomed point to original point according to the current zoom level</summary>
		/// <param name="point">The point to be converted</param>
		/// <returns>An instance of <see cref="Point2D"/> that represents the converted point.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public Point2D ZoomedToOriginal(Point2D point)
		{
			if (NoZooming)
			{
				return point;
			}
			else
			{
				if (Math.Abs(Value) <= Epsilon)
				{
					return Point2D.Empty;
				}
				else
				{
					return new Point2D(ZoomedToOriginal(point.X), ZoomedToOriginal(point.Y));
				}
			}
		}

		/// <summary>Converts a zoomed rectangle to original rectangle according to the current zoom level</summary>
		/// <param name="rect">The rectangle to be converted</param>
		/// <returns>An instance of <see cref="Rectangle2D"/> that represents the converted rectangle.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public Rectangle2D ZoomedToOriginal(Rectangle2D rect)
		{
			if (NoZooming)
			{
				return rect;
			}
			else
			{
				if (Math.Abs(Value) <= Epsilon)
				{
					return Rectangle2D.Empty;
				}
				else
				{
					return new Rectangle2D(ZoomedToOriginal(rect.Location), ZoomedToOriginal(rect.Size));
				}
			}
		}

		/// <summary>Converts a zoomed size to original measurement size according to the current zoom level</summary>
		/// <param name="size">The size to be converted</param>
		/// <returns>An instance of <see cref="Size2D"/> that represents the converted size.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public Size2D ZoomedToOriginal(Size2D size)
		{
			if (NoZooming)
			{
				return size;
			}
			else
			{
				if (Math.Abs(Value) <= Epsilon)
				{
					return Size2D.Empty;
				}
				else
				{
					return new Size2D(ZoomedToOriginal(size.Width), ZoomedToOriginal(size.Height));
				}
			}
		}

		/// <summary>Converts a zoomed measurement unit to original measurement unit according to the current zoom level</summary>
		/// <param name="unit">The measurement unit to be converted</param>
		/// <returns>An instance of <see cref="IMeasurementUnit"/> that represents the converted unit.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public IMeasurementUnit ZoomedToOriginal(IMeasurementUnit unit)
		{
			if (NoZooming)
			{
				return unit;
			}
			else
			{
				if (Math.Abs(Value) <= Epsilon)
				{
					return MeasurementUnit.Empty;
				}
				else
				{
					// This is the inverse of OriginalToZoomed: zoom 200 gives a factor of 0.5, so
					// 30 zoomed units become 15 original units. The Epsilon guard above keeps the
					// divisor away from zero.
					return unit.MultiplyValue(100.0F / zoomLevelValue);
				}
			}
		}

		/// <summary>Converts a zoomed measurement unit to original measurement unit according to the current zoom level</summary>
		/// <param name="unit">The measurement unit to be converted</param>
		/// <returns>An instance of <see cref="MeasurementUnit"/> that represents the converted unit.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public MeasurementUnit ZoomedToOriginal(MeasurementUnit unit)
		{
			if (NoZooming)
			{
				return unit;
			}
			else
			{
				if (Math.Abs(Value) <= Epsilon)
				{
					return MeasurementUnit.Empty;
				}
				else
				{
					return unit * (100.0F / zoomLevelValue);
				}
			}
		}

		/// <summary>Converts a zoomed point to original point according to the current zoom level and the zooming base point.</summary>
		/// <param name="point">The point to be converted</param>
		/// <param name="origin">The zooming base point</param>
		/// <returns>An instance of <see cref="Point2D"/> that represents the converted point.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public Point2D ZoomedToOriginal(Point2D point, Point2D origin)
		{
			if (NoZooming)
			{
				return point;
			}
			else
			{
				if (Math.Abs(Value) <= Epsilon)
				{
					return Point2D.Empty;
				}
				else
				{
					// This reverses the origin-based zoom. With origin (10,10), point (30,10) and
					// zoom 200, the offset (20,0) becomes (10,0) and the result is (20,10).
					Size2D offset = new Size2D(point.X - origin.X, point.Y - origin.Y);
					Point2D result = origin;
					result.Offset((Point2D)ZoomedToOriginal(offset));
					return result;
				}
			}
		}

		/// <summary>Converts a zoomed rectangle to original rectangle according to the current zoom level and the zooming base point.</summary>
		/// <param name="rect">The rectangle to be converted</param>
		/// <param name="origin">The zooming base point</param>
		/// <returns>An instance of <see cref="Rectangle2D"/> that represents the converted rectangle.</returns>
		/// <seealso cref="Point2D"/>
		/// <seealso cref="IMeasurementUnit"/>
		/// <seealso cref="MeasurementUnit"/>
		/// <seealso cref="Size2D"/>
		/// <seealso cref="Rectangle2D"/>
		public Rectangle2D ZoomedToOriginal(Rectangle2D rect, Point2D origin)
		{
			if (NoZooming)
			{
				return rect;
			}
			else
			{
				if (Math.Abs(Value) <= Epsilon)
				{
					return Rectangle2D.Empty;
				}
				else
				{
					return new Rectangle2D(ZoomedToOriginal(rect.Location, origin), ZoomedToOriginal(rect.Size));
				}
			}
		}

		#endregion

		#region Properties

		/// <summary>Checks if zooming level is in 100% mode or not.</summary>
		[Browsable(false)]
		public bool NoZooming
		{
			get
			{
				// Uses the same Epsilon tolerance as CompareTo, so a value within Epsilon of 100
				// skips scaling altogether.
				return Math.Abs(Value - 100.0) <= ZoomLevel.Epsilon;
			}
		}

		/// <summary>Retrieves the predefined zoom mode for this zoom level.</summary>
		/// <value>One of the <see cref="PredefinedZoomValue"/> enumeration values.</value>
		[Browsable(false)]
		public PredefinedZoomValue PredefinedZoomValue
		{
			get
			{
				// An exact match is required, so values within Epsilon of a preset still come back
				// as Zoom_Custom.
				return ZoomLevel.GetPredefinedZoomValue(zoomLevelValue);
			}
		}

		/// <summary>Gets the zooming magnification.</summary>
		[Browsable(false)]
		public double Value
		{
			get
			{
				return zoomLevelValue;
			}
		}

		#endregion // Properties
	}
}
