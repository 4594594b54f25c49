/*
 * Converts Angle values to and from text such as a number followed by a unit name. It also
 * converts to InstanceDescriptor so designers can emit a constructor call. Parsing splits the
 * input into a numeric part and a unit part, with defaults for whichever is missing. Formatting
 * writes the value and the unit's short name.
 */
using System;

using System.Reflection;

using System.Globalization;


using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

using IxdaLio;
using IxdaLio.ToolBox;
using IxdaLio.DrariRix.Geometry2D;

using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Provides a type converter to convert Angle objects to and from various other representations.
	/// </summary>
	public class AngleConverter: TypeConverter
	{
		#region Inherited Members

		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
		{
			return sourceType == typeof( string ) || base.CanConvertFrom( context, sourceType );
		}

		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
		{
			return destinationType == typeof( string ) || destinationType == typeof( InstanceDescriptor ) || base.CanConvertTo( context, destinationType );
		}

		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			if( value is string )
			{
				// A null culture falls back to the current culture for both number parsing and
				// unit-name case folding.
				CultureInfo currentCulture = culture;
				if( currentCulture == null )
				{
					currentCulture = CultureInfo.CurrentCulture;
				}

				string inputString = ( ( string )value ).Trim();

				AngleUnitType unitType = AngleUnitType.Degree;
				double doubleValue = 0.0D;

				// Empty or whitespace-only input skips all parsing and yields 0 in degrees. The
				// default-value attribute is not consulted in that case.
				if( inputString.Length > 0 )
				{
					int lastDigit = 0;
					// Tries every prefix and keeps the last one that parses as a double.
					// NumberStyles.Any allows trailing spaces, so for "90 x" the prefixes "9",
					// "90" and "90 " parse, and lastDigit ends as 3.
					for( int i = 0; i < inputString.Length; i++ )
					{
						double result;
						if( double.TryParse( inputString.Substring( 0, i + 1 ), NumberStyles.Any, currentCulture.NumberFormat, out result ) )
						{
							lastDigit = i + 1;
							doubleValue = result;
						}
					}

					string unitString = string.Empty;
					if( lastDigit > 0 )
					{
						if( lastDigit == inputString.Length )
						{
							unitString = string.Empty;
						}
						else
						{
							unitString = inputString.Substring( lastDigit ).Trim();
						}
					}
					else
					{
						// Input with no parsable prefix is taken whole as the unit, with the value
						// left at 0.
						unitString = inputString;
					}

					// If unit type is empty use the unit type specified in the default value attribute
					if( unitString.Length == 0 )
					{
						// With a number but no unit, the unit comes from the DefaultValueAttribute
						// on Angle's UnitType property. If that attribute is absent, degrees are
						// kept.
						DefaultValueAttribute defaultValue = ( DefaultValueAttribute )TypeDescriptor.GetProperties( typeof( Angle ) )[ "UnitType" ].Attributes[ typeof( DefaultValueAttribute ) ];
						if( defaultValue != null )
						{
							unitType = ( AngleUnitType )defaultValue.Value;
						}
					}
					else
					{
						unitString = unitString.ToUpper( currentCulture );

						Array unitTypeValues = Enum.GetValues( typeof( AngleUnitType ) );
						int i = 0;
						// Compares case-insensitively by upper-casing both sides. The first enum
						// value whose full or short name is a prefix of the unit text wins, so
						// enum order decides ties between overlapping names.
						for( ; i < unitTypeValues.Length; i++ )
						{
							AngleUnitType angleUnitType = ( AngleUnitType )unitTypeValues.GetValue( i );

							string unitTypeString = Angle.UnitTypeName( angleUnitType ).ToUpper( currentCulture );
							string unitTypeShortString = Angle.UnitTypeShortName( angleUnitType ).ToUpper( currentCulture );
							if( unitString.StartsWith( unitTypeString ) || unitString.StartsWith( unitTypeShortString ) )
							{
								unitType = angleUnitType;
								break;
							}
						}

						// Throws ArgumentException when the loop ran out without a match.
						if( i >= unitTypeValues.Length )
						{
							throw new ArgumentException( "Invalid string format: Specified string does not include valid angle unit type.");
						}
					}
				}

				return new Angle( doubleValue, unitType );
			}

			return base.ConvertFrom( context, culture, value );
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			// Handles only exact Angle instances. Other types, including null, go to the base
			// converter.
			if( value != null && ( value.GetType().Equals( typeof( Angle ) ) ) )
			{
				CultureInfo currentCulture = culture;
				if( currentCulture == null )
				{
					currentCulture = CultureInfo.CurrentCulture;
				}

				Angle angle = ( Angle )value;
				if( destinationType == typeof( string ) )
				{
					// Writes up to six decimals with trailing zeros dropped, for example 30.5
					// followed by the short unit name. ConvertFrom matches short names, so this
					// text parses back up to that rounding.
					return string.Format( "{0} {1}", angle.Value.ToString( "0.######", currentCulture.NumberFormat ), Angle.UnitTypeShortName( angle.UnitType ) );
				}

				if( destinationType == typeof( InstanceDescriptor ) )
				{
					// The designer recreates the angle through the (double, AngleUnitType)
					// constructor.
					return new InstanceDescriptor( typeof( Angle ).GetConstructor( new Type[]{ typeof( double ), typeof( AngleUnitType ) } ), new object[]{ angle.Value, angle.UnitType } );
				}
			}

			return base.ConvertTo( context, culture, value, destinationType );
		}

		#endregion
	}
}
