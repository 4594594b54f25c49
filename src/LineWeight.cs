using System;
using System.ComponentModel;
using System.Globalization;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Represents a line weight unit.
    /// </summary>
    /// <seealso cref="LineWeightType"/>
    /// <seealso cref="IxdaLio.DrariRix.Measurement.IMeasurementUnit"/>
    [TypeConverter(typeof(LineWeightConverter))]
    public struct LineWeight
    {

        #region Static predefined variables
        /// <summary>
        /// Represents an uninitialized line weight object.
        /// </summary>
        public readonly static LineWeight Empty = new LineWeight(IxdaLio.DrariRix.Measurement.MeasurementUnit.Empty);
        /// <summary>
        /// Represent a normal line weight.
        /// </summary>
        public readonly static LineWeight Normal = new LineWeight(LineWeightType.Normal);
        /// <summary>
        /// Represent a thick line weight.
        /// </summary>
        public readonly static LineWeight Thick = new LineWeight(LineWeightType.Thick);
        /// <summary>
        /// Represent a thin line weight.
        /// </summary>
        public readonly static LineWeight Thin = new LineWeight(LineWeightType.Thin);
        #endregion

        private MeasurementUnit customWeight;
        private LineWeightType type;
        /// <summary>
        /// Creates an instance with custom weight.
        /// </summary>
        /// <param name="weight">Weight value for this instance. The measurement unit is used as passed.</param>
        public LineWeight(IMeasurementUnit weight)
        {
            // The weight is copied into a new MeasurementUnit, so later changes to the passed
            // object do not affect this instance.
            this.type = LineWeightType.Custom;
            this.customWeight = new MeasurementUnit(weight.Value, weight.UnitType);
        }
        /// <summary>
        /// Creates an instance with the specific predefined line weight. This constructor cannot be used to create instances with custom weight.
        /// Use constructor overload with <see cref="IMeasurementUnit"/> parameter.
        /// </summary>
        /// <param name="type">Line weight type.</param>
        /// <seealso cref="PredefinedLineWeight"/>
        public LineWeight(LineWeightType type)
        {
            // Custom weights need a value, so they must come through the IMeasurementUnit
            // constructor.
            if (type == LineWeightType.Custom)
                throw new NotSupportedException("LineWeightType.Custom cannot be specified in this constructor!");
            this.type = type;
            // Predefined types keep customWeight empty. Their value comes from
            // PredefinedLineWeight each time Weight is read.
            this.customWeight = MeasurementUnit.Empty;
        }

        /// <summary>
        /// Gets a value indicating whether the weight is 0 or not. In contrast to <see cref="LineWeight.Empty"/>, this
        /// may have been assigned a type or a measurement unit.
        /// </summary>
        [Browsable(false)]
        public bool IsEmpty
        {
            get
            {
                // Predefined types are never empty: Normal, Thin and Thick map to 1, 0.5 and 5
                // points. Only a custom weight of zero, or Empty, reports true.
                return this.Weight.Value == 0;
            }
        }
        /// <summary>
        /// Gets line weight in measurement units.
        /// </summary>
        /// <seealso cref="PredefinedLineWeight"/>
        [Description("Line weight in measurement units")]
        [Browsable(false)]
        public MeasurementUnit Weight
        {
            get
            {
                return CalculateWeight();
            }
        }
        /// <summary>
        /// Gets line weight type. This can be either a pre-defined or custom weight.
        /// </summary>
        [Description("Line weight type. This can be either a pre-defined or custom weight.")]
        [Browsable(false)]
        public LineWeightType Type
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// Gets measurement unit for the predefined line weight types.
        /// </summary>
        /// <param name="type">The predefined line weight type.</param>
        /// <returns>The measurement unit for the specified <paramref name="type"/>.</returns>
        public static MeasurementUnit PredefinedLineWeight(LineWeightType type)
        {
            switch (type)
            {
                case LineWeightType.Custom:
                    throw new NotSupportedException("LineWeightType.Custom cannot be used as a parameter for this method");
                case LineWeightType.Normal:
                    return UnitPixel.FromPixel(1, MeasurementUnitType.Point);
                case LineWeightType.Thin:
                    return UnitPixel.FromPixel(0.5, MeasurementUnitType.Point);
                case LineWeightType.Thick:
                    return UnitPixel.FromPixel(5, MeasurementUnitType.Point);
                default:
                    throw new NotImplementedException(string.Format("Support for LineWeightType.{0} is not implemented", type.ToString()));
            }
        }
        /// <summary>
        /// The weight is resolved on each read instead of being stored.
        /// </summary>
        private MeasurementUnit CalculateWeight()
        {
            if (this.type == LineWeightType.Custom)
                return customWeight;
            else
                return PredefinedLineWeight(this.type);

        }

        #region Marshalling Methods
        ///<summary>
        /// Converts <paramref name="valueToParse"/> to <see cref="LineWeight"/>, which uses the
        /// settings in the current regional settings. (The current culture's <see cref="CultureInfo.NumberFormat"/> and
        /// <see cref="CultureInfo.TextInfo" />. This method's behavior is similar to the behavior of <c>int.Parse(string)</c>.
        ///</summary>
        /// <remarks>
        /// The <see cref="MeasurementUnitType"/> <c>valueToParse</c> ends with must be the default measurement unit in the
        /// current regional setting (typically in millimeters).
        /// </remarks>
        /// <param name="valueToParse">String that specifies the dimension.</param>
        /// <returns>Returns the dimension from <paramref name="valueToParse"/>.</returns>
        public static LineWeight Parse(string valueToParse)
        {
            return (LineWeight)TypeDescriptor.GetConverter(typeof(LineWeight)).ConvertFromString(valueToParse);
        }

        ///<summary>
        /// Converts <paramref name="valueToParse"/> to <see cref="LineWeight"/>, which uses the
        /// settings in the current regional settings. (The current culture's <see cref="CultureInfo.NumberFormat"/> and
        /// <see cref="CultureInfo.TextInfo" />. This method's behavior is similar to the behavior of <c>int.Parse(string)</c>.
        ///</summary>
        /// <param name="valueToParse">String that specifies the dimension.</param>
        /// <param name="defaultUnitType"><see cref="MeasurementUnitType"/> to use when the <paramref name="valueToParse"/> is not followed
        /// by any <see cref="MeasurementUnitType"/> key.</param>
        /// <returns>Returns the dimension from <paramref name="valueToParse"/>.</returns>
        public static LineWeight Parse(string valueToParse, MeasurementUnitType defaultUnitType)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(LineWeight));
            // DefaultUnitType is set on a converter instance created for this call only,
            // so it does not carry over to later Parse calls.
            if (converter is LineWeightConverter)
                converter = new LineWeightConverter { DefaultUnitType = defaultUnitType };
            return (LineWeight)converter.ConvertFromString(valueToParse);
        }

        ///<summary>
        /// Converts <paramref name="valueToParse"/> to a <see cref="LineWeight"/>, which uses the specified
        /// <paramref name="culture"/> settings. This method's behavior is similar
        /// to the behavior of <c>int.Parse(string, IFormatProvider)</c>.
        ///</summary>
        /// <param name="valueToParse">String that specifies the dimension.</param>
        /// <param name="culture">The culture settings to use to resolve the <paramref name="valueToParse"/> into a measurement unit.</param>
        /// <returns>Returns the dimension from <paramref name="valueToParse"/>.</returns>
        public static LineWeight Parse(string valueToParse, CultureInfo culture)
        {
            return (LineWeight)TypeDescriptor.GetConverter(typeof(LineWeight)).ConvertFromString(null, culture, valueToParse);
        }
        ///<summary>
        /// Converts <paramref name="valueToParse"/> to a <see cref="LineWeight"/>, which uses the specified
        /// <paramref name="culture"/> settings. This method's behavior is similar
        /// to the behavior of <c>int.Parse(string, IFormatProvider)</c>.
        ///</summary>
        /// <param name="valueToParse">String that specifies the dimension.</param>
        /// <param name="defaultUnitType"><see cref="MeasurementUnitType"/> to use when the <paramref name="valueToParse"/> is not followed
        /// by any <see cref="MeasurementUnitType"/> key.</param>
        /// <param name="culture">The culture settings to use to resolve the <paramref name="valueToParse"/> into a measurement unit.</param>
        /// <returns>Returns the dimension from <paramref name="valueToParse"/>.</returns>
        public static LineWeight Parse(string valueToParse, MeasurementUnitType defaultUnitType, CultureInfo culture)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(LineWeight));
            if (converter is LineWeightConverter)
                converter = new LineWeightConverter { DefaultUnitType = defaultUnitType };
            return (LineWeight)converter.ConvertFromString(null, culture, valueToParse);
        }

        /// <summary>
        /// Determines whether the given line weight is equal to this line weight. Uses standard equality checks.
        /// </summary>
        /// <param name="obj">The line weight to compare to.</param>
        /// <returns>True if this line weight is equal to the specified <paramref name="obj"/> value; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (!(obj is LineWeight)) return false;
            LineWeight typedObj = (LineWeight)obj;
            if (this.type != typedObj.type) return false;
            // Two predefined weights of the same type are equal whatever their customWeight holds.
            // Custom weights compare by their measurement unit.
            return type == LineWeightType.Custom ? this.customWeight == typedObj.customWeight : true;
        }
        /// <summary>
        /// Gets the hash code for this line weight.
        /// </summary>
        /// <returns>The hash code for this line weight.</returns>
        /// <remarks>
        /// The hash code returned is based on the custom weight and the line weight type.
        /// </remarks>
        public override int GetHashCode()
        {
            // For predefined types customWeight is always Empty, so the hash depends on the type
            // alone, which stays consistent with Equals.
            return (customWeight.GetHashCode() ^ type.GetHashCode());
        }
        ///<summary>
        /// Returns a string representation of the value of the current instance. The string
        /// returned uses the current regional settings. (The current culture's <see cref="CultureInfo.NumberFormat"/> and
        /// <see cref="CultureInfo.TextInfo" />.
        ///</summary>
        ///<returns>String representation of the value of the current instance.</returns>
        public override string ToString()
        {
            return TypeDescriptor.GetConverter(typeof(LineWeight)).ConvertToString(this);
        }
        ///<summary>
        /// Returns a string representation of the value of the current instance using
        /// the specified <paramref name="culture"/> settings.
        ///</summary>
        /// <param name="culture">The culture settings to use.</param>
        ///<returns>String representation of the value of the current instance.</returns>
        public string ToString(CultureInfo culture)
        {
            return TypeDescriptor.GetConverter(typeof(LineWeight)).ConvertToString(null, culture, this);
        }
        #endregion

        /// <summary>
        /// Determines whether the specified <see cref="LineWeight"/> structures are equal.
        /// </summary>
        /// <param name="lineWeight1">The first <see cref="LineWeight"/> structure.</param>
        /// <param name="lineWeight2">The second <see cref="LineWeight"/> structure.</param>
        /// <returns>True if <paramref name="lineWeight1"/> equals <paramref name="lineWeight2"/> (both are null, or both are not null and equal); otherwise, false.</returns>
        public static bool operator ==(LineWeight lineWeight1, LineWeight lineWeight2)
        {
            return (((object)lineWeight1) == null && ((object)lineWeight2) == null) || (((object)lineWeight1) != null && ((object)lineWeight2) != null && lineWeight1.Equals(lineWeight2));
        }

        /// <summary>
        /// Determines whether the specified <see cref="LineWeight"/> structures are not equal.
        /// </summary>
        /// <param name="lineWeight1">The first <see cref="LineWeight"/> structure.</param>
        /// <param name="lineWeight2">The second <see cref="LineWeight"/> structure.</param>
        /// <returns>True if <paramref name="lineWeight1"/> does not equal <paramref name="lineWeight2"/>; otherwise, false.</returns>
        public static bool operator !=(LineWeight lineWeight1, LineWeight lineWeight2)
        {
            if (((object)lineWeight1) == null && ((object)lineWeight2) == null)
                return false;
            else if (((object)lineWeight1) == null || ((object)lineWeight2) == null)
                return true;
            else
                return !lineWeight1.Equals(lineWeight2);
        }
    }
}
