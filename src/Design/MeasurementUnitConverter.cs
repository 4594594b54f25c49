/*
 * Converts between strings and MeasurementUnit values for property editing, and into
 * InstanceDescriptor so a designer can serialize a value as a constructor call. ConvertFrom splits
 * the text into the longest prefix that parses as a number plus the remaining unit text. It then
 * resolves that unit text by scoring exact and prefix matches against each unit's full and short
 * names. With no unit text, it uses an assigned DefaultUnitType or else the unit found by
 * GetMeasurementUnitTypeFromContext, which this document's other converters also call. ConvertTo
 * writes the number with at most six decimals, followed by the short unit name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// String conversion is culture-aware: a null culture means the current culture, and both
    /// parsing and unit-name uppercasing use it.
    /// </summary>
    public class MeasurementUnitConverter : TypeConverter
    {
        /// <summary>
        /// Seeded from the DefaultValueAttribute on MeasurementUnit.UnitType, but ConvertFrom only
        /// reads it after the DefaultUnitType setter has run.
        /// </summary>
        private MeasurementUnitType defaultUnitType;
        /// <summary>
        /// Becomes true only in the DefaultUnitType setter and is never reset, so once a default is
        /// assigned the context lookup is no longer used for unitless input.
        /// </summary>
        private bool useDefaultUnitType;

        public MeasurementUnitConverter()
        {
            // If the UnitType property carries no DefaultValueAttribute, the field keeps the
            // enum's zero value.
            DefaultValueAttribute unitTypeAttribute = (DefaultValueAttribute)TypeDescriptor.GetProperties(typeof(MeasurementUnit))["UnitType"].Attributes[typeof(System.ComponentModel.DefaultValueAttribute)];
            if (unitTypeAttribute != null)
            {
                this.defaultUnitType = (MeasurementUnitType)unitTypeAttribute.Value;
            }
            // Keeping this false makes unitless input resolve its unit from the edit context
            // rather than from the attribute default read above.
            this.useDefaultUnitType = false;
        }

        public MeasurementUnitType DefaultUnitType
        {
            get { return this.defaultUnitType; }
            set
            {
                this.defaultUnitType = value;
                this.useDefaultUnitType = true;
            }
        }

        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="sourceType">A Type that represents the type you want to convert from.</param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="destinationType">A Type that represents the type you want to convert to.</param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // InstanceDescriptor support lets designer code serialization rebuild the value
            // through the (double, MeasurementUnitType) constructor.
            return destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">A CultureInfo. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The Object to convert.</param>
        /// <exception cref="System.ArgumentException">
        ///  Thrown if the conversion cannot be performed.
        /// </exception>
        /// <returns>An Object that represents the converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Non-string input is left to the base TypeConverter, which throws
            // NotSupportedException for types it cannot handle.
            if (!(value is string))
            {
                return base.ConvertFrom(context, culture, value);
            }

            CultureInfo theCultureInfo = culture == null ? CultureInfo.CurrentCulture : culture;
            string valueString = ((string)value).Trim();
            // An empty or all-whitespace string skips all parsing and yields 0 with Millimeter,
            // without consulting the default or the context.
            double v = 0;
            MeasurementUnitType unitType = MeasurementUnitType.Millimeter;
            if (valueString.Length > 0)
            {
                int parseEndIndex = 0;
                // Every prefix length is tried, and the last one that parses wins, so
                // parseEndIndex marks the longest numeric prefix. NumberStyles.Any accepts
                // trailing spaces, so with the invariant culture, "12.5 cm" parses up to "12.5 "
                // (5 characters), v = 12.5 and the unit text is "cm". Each attempt builds a new
                // substring, so the cost grows quadratically with the input length.
                for (int i = 0; i < valueString.Length; i++)
                {
                    double parsedV;
                    if (double.TryParse(valueString.Substring(0, i + 1), System.Globalization.NumberStyles.Any, theCultureInfo.NumberFormat, out parsedV))
                    {
                        parseEndIndex = i + 1;
                        v = parsedV;
                    }
                }
                string unitTypeString = string.Empty;
                // With no parsable prefix at all, v stays 0 and the whole string is treated as
                // unit text.
                if (parseEndIndex > 0)
                {
                    if (parseEndIndex == valueString.Length)
                    {
                        unitTypeString = string.Empty;
                    }
                    else
                    {
                        unitTypeString = valueString.Substring(parseEndIndex).Trim();
                    }
                }
                else
                {
                    unitTypeString = valueString;
                }
                // A bare number takes the unit from the assigned default or, failing that, from
                // the object being edited.
                if (unitTypeString.Length == 0)
                {
                    if (this.useDefaultUnitType)
                    {
                        unitType = this.DefaultUnitType;
                    }
                    else
                    {
                        unitType = GetMeasurementUnitTypeFromContext(context);
                    }
                }
                else
                {
                    unitTypeString = unitTypeString.Trim();
                    // Both ends are already trimmed, so a space found here lies inside the unit
                    // text, for example "cm x", and is rejected.
                    if (unitTypeString.IndexOf(" ") > 0) throw new ArgumentException("Invalid string format: Specified string does not include valid measurement unit type.");
                    unitTypeString = unitTypeString.ToUpper(theCultureInfo);
                    // Each unit type is scored in enum order. An exact full-name match scores 100
                    // and ends the loop, and an exact short-name match scores 90. Otherwise a
                    // shared leading run scores 4 points per character against the full name and 2
                    // points per character against the short name. Because the comparisons are
                    // strict, an earlier unit keeps ties. For example, 3 leading characters shared
                    // with a full name score 12, which beats 5 shared with another unit's short
                    // name (10).
                    Array unitTypeValues = System.Enum.GetValues(typeof(MeasurementUnitType));
                    int i = 0;
                    int mostMatchingSymbolCount = 0;
                    for (; i < unitTypeValues.Length; i++)
                    {
                        MeasurementUnitType utType = (MeasurementUnitType)unitTypeValues.GetValue(i);
                        string utName = MeasurementUnit.UnitTypeName(utType).ToUpper(theCultureInfo);
                        string utShortName = MeasurementUnit.UnitTypeShortName(utType).ToUpper(theCultureInfo);
                        if (unitTypeString == utName)
                        {
                            unitType = utType;
                            mostMatchingSymbolCount = 100;
                        }
                        if (unitTypeString == utShortName && mostMatchingSymbolCount < 90)
                        {
                            unitType = utType;
                            mostMatchingSymbolCount = 90;
                        }
                        int matchingSymbolCount = GetNumberOfMatchingSymbols(utName, unitTypeString);
                        if (mostMatchingSymbolCount < 4 * matchingSymbolCount)
                        {
                            unitType = utType;
                            mostMatchingSymbolCount = 4 * matchingSymbolCount;
                        }
                        matchingSymbolCount = GetNumberOfMatchingSymbols(utShortName, unitTypeString);
                        if (mostMatchingSymbolCount < 2 * matchingSymbolCount)
                        {
                            unitType = utType;
                            mostMatchingSymbolCount = 2 * matchingSymbolCount;
                        }
                        // Only an exact full-name match stops the search early; an exact
                        // short-name match can still be replaced by a later full-name match.
                        if (mostMatchingSymbolCount == 100) break;
                    }
                    // The score stays 0 only when no unit name, full or short, starts with the
                    // text's first character, so any text sharing a first letter with some name is
                    // accepted as that unit.
                    if (i >= unitTypeValues.Length && mostMatchingSymbolCount == 0) throw new ArgumentException("Invalid string format: Specified string does not include valid measurement unit type.");
                }
            }

            return new MeasurementUnit(v, unitType);
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
        /// <param name="culture">A CultureInfo. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The Object to convert.</param>
        /// <param name="destinationType">The Type to convert the value parameter to.</param>
        /// <exception cref="System.ArgumentException">
        ///   Thrown if the conversion cannot be performed.
        /// </exception>
        /// <returns>An Object that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The interface is looked up by its name, so any type implementing IMeasurementUnit is
            // accepted and copied into a MeasurementUnit first.
            if (value != null && value.GetType().GetInterface("IMeasurementUnit") != null)
            {
                CultureInfo theCultureInfo = culture == null ? CultureInfo.CurrentCulture : culture;
                IMeasurementUnit val = (IMeasurementUnit)value;
                MeasurementUnit mu = new MeasurementUnit(val.Value, val.UnitType);

                if (destinationType == typeof(string))
                {
                    // An empty unit is written as the bare number. The "0.######" format keeps at
                    // most six decimals and drops trailing zeros, so 2.5 gives "2.5" and 1/3 gives
                    // "0.333333".
                    if (mu.IsEmpty)
                    {
                        return mu.Value.ToString("0.######", theCultureInfo.NumberFormat);
                    }
                    else
                    {
                        string unitTypeString = MeasurementUnit.UnitTypeShortName(mu.UnitType);
                        // Writes the number, a space, then the short name, the form ConvertFrom
                        // splits back apart.
                        return string.Format("{0} {1}", mu.Value.ToString("0.######", theCultureInfo.NumberFormat), unitTypeString);
                    }
                }
                else if (destinationType == typeof(InstanceDescriptor))
                {
                    ConstructorInfo constructor = typeof(MeasurementUnit).GetConstructor(new Type[] { typeof(double), typeof(MeasurementUnitType) });
                    return new InstanceDescriptor(constructor, new object[] { mu.Value, mu.UnitType });
                }
            }
            // Unsupported destination types, and values not implementing IMeasurementUnit, fall
            // through to the base converter.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// The result starts as Millimeter and is replaced by the UnitType DefaultValueAttribute
        /// when present; that value is returned whenever nothing in the context supplies a unit.
        /// </summary>
        public static MeasurementUnitType GetMeasurementUnitTypeFromContext(ITypeDescriptorContext context)
        {
            MeasurementUnitType defaultUnitType = MeasurementUnitType.Millimeter;
            DefaultValueAttribute unitTypeAttribute = (DefaultValueAttribute)TypeDescriptor.GetProperties(typeof(MeasurementUnit))["UnitType"].Attributes[typeof(System.ComponentModel.DefaultValueAttribute)];
            if (unitTypeAttribute != null)
            {
                defaultUnitType = (MeasurementUnitType)unitTypeAttribute.Value;
            }

            if (context == null) return defaultUnitType;
            object currContext = context.Instance;
            // A property-grid item also serves as the context, which lets the loop climb to parent
            // grid items when the edited instance gives no unit.
            System.Windows.Forms.GridItem gridItem = context as System.Windows.Forms.GridItem;
            while (currContext != null)
            {
                if (currContext is BaseObject)
                {
                    BaseObject currObj = (BaseObject)currContext;
                    // Climbs the Parent chain until it reaches an Element (its UnitType), a Page
                    // (its PageUnitType), or a Document that has an active page.
                    while (currObj != null)
                    {
                        if (currObj is Element) return ((Element)currObj).UnitType;
                        else if (currObj is Page) return ((Page)currObj).PageUnitType;
                        else if (currObj is Document && ((Document)currObj).ActivePage != null) return ((Document)currObj).ActivePage.PageUnitType;
                        else currObj = currObj.Parent;
                    }
                    return defaultUnitType;
                }
                else if (currContext is IGeometryPrimitive)
                {
                    bool isAngleType = false;
                    // A geometry primitive reports its own unit; the angle flag it returns is
                    // ignored here.
                    return ((IGeometryPrimitive)currContext).GetUnitType(out isAngleType);
                }
                else if (currContext is ElementPoint)
                {
                    ElementPoint pt = (ElementPoint)currContext;
                    if (pt.Owner != null && pt.Owner.Page != null) defaultUnitType = pt.Owner.Page.PageUnitType;
                    return defaultUnitType;
                }
                else if (currContext is Array)
                {
                    Page owningPage = null;
                    // For a multi-selection, the unit of the page shared by all elements is used.
                    // The scan stops at the first non-Element, so only elements before it count;
                    // an empty array, mixed pages, or a first element without a page give the
                    // default.
                    foreach (object val in (Array)currContext)
                    {
                        if (!(val is Element)) break;
                        if (owningPage == null)
                        {
                            owningPage = ((Element)val).Page;
                            if (owningPage == null) break;
                        }
                        else if (owningPage != ((Element)val).Page)
                        {
                            owningPage = null;
                            break;
                        }
                    }
                    if (owningPage != null) defaultUnitType = owningPage.PageUnitType;
                    return defaultUnitType;
                }
                else if (gridItem != null)
                {
                    // Clearing currContext first makes the outer loop end if no ancestor grid item
                    // has a non-null value; otherwise that ancestor's value is examined next.
                    currContext = null;
                    do
                    {
                        gridItem = gridItem.Parent;
                        if (gridItem == null) break;
                        currContext = gridItem.Value;
                    } while (currContext == null);
                }
                else currContext = null;
            }

            return defaultUnitType;
        }

        /// <summary>
        /// Returns the length of the common leading run, compared case-sensitively, which is why
        /// ConvertFrom uppercases both strings; for example, "CEN" and "CENTIMETER" give 3, and an
        /// empty string gives 0.
        /// </summary>
        public static int GetNumberOfMatchingSymbols(string string1, string string2)
        {
            int i = 0;
            for (; i < string1.Length && i < string2.Length && string1[i] == string2[i]; i++) ;
            return i;
        }
    }
}
