/*
 * Adds property-grid support for Arc and ArtisticText. Both expand into sub-properties in a fixed
 * order. They rebuild a new instance from edited sub-values through CreateInstance and describe a
 * constructor call for designer serialization. ArcConverter also prints and parses a labelled text
 * form whose fields are split by the culture's list separator. ArtisticTextConverter only produces
 * text and cannot parse it back.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using IxdaLio;
using IxdaLio.ToolBox;
using IxdaLio.Utility;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Design
{
	public class ArcConverter: ExpandableObjectConverter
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
				CultureInfo currentCulture = culture;
				if( currentCulture == null )
				{
					currentCulture = CultureInfo.CurrentCulture;
				}

				string text = ( ( string )value ).Trim();
				string separator = currentCulture.TextInfo.ListSeparator;
				// Splits on the separator followed by " Start" rather than the first separator,
				// because the bounds text itself contains separators. With "," the input "Bounds:
				// B, Start: 10, Sweep: 90" gives "Bounds: B" and then "Start: 10, Sweep: 90". If
				// the label is missing, IndexOf returns -1 and Substring throws.
				string boundsString = text.Substring( 0, text.IndexOf( separator + " Start" ) );
				// The extra 1 skips the single space that ConvertTo writes after each separator.
				text = text.Substring( boundsString.Length + separator.Length + 1 );
				
				Rectangle2D bounds = Rectangle2D.Parse( boundsString.Replace( "Bounds: ", string.Empty ).Trim(), currentCulture );

				string startString = text.Substring( 0, text.IndexOf( separator + " Sweep" ) );
				text = text.Substring( startString.Length + separator.Length + 1 );
				
				// Angles are parsed as float with the culture's number format, matching how
				// ConvertTo prints them.
				float startAngle = float.Parse( startString.Replace( "Start: ", string.Empty ).Trim(), currentCulture.NumberFormat );
				string sweepString = text;
				float sweepAngle = float.Parse( sweepString.Replace( "Sweep: ", string.Empty ).Trim(), currentCulture.NumberFormat );

				return new Arc( bounds, startAngle, sweepAngle );
			}
			return base.ConvertFrom( context, culture, value );
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			if( value != null && ( value.GetType().Equals( typeof( Arc ) ) ) )
			{
				CultureInfo currentCulture = culture;
				if( currentCulture == null )
				{
					currentCulture = CultureInfo.CurrentCulture;
				}

				Arc arc = ( Arc )value;
				if( destinationType == typeof( string ) )
				{
					// Writes exactly the labels and the separator-plus-space layout that
					// ConvertFrom expects, so the text round-trips.
					return string.Format( "Bounds: {0}{1} Start: {2}{3} Sweep: {4}",
						arc.BoundingRectangle.ToString( currentCulture ),
						currentCulture.TextInfo.ListSeparator,
						arc.StartAngle.ToString( currentCulture ),
						currentCulture.TextInfo.ListSeparator,
						arc.SweepAngle.ToString( currentCulture ) );
				}

				if( destinationType == typeof( InstanceDescriptor ) )
				{
					// Designers recreate the arc through the (Rectangle2D, float, float)
					// constructor.
					return new InstanceDescriptor( typeof( Arc ).GetConstructor( new Type[]{ typeof( Rectangle2D ), typeof( float ), typeof( float ) } ), new object[]{ arc.BoundingRectangle, arc.StartAngle, arc.SweepAngle } );
				}
			}
			return base.ConvertTo( context, culture, value, destinationType );
		}

		/// <summary>
		/// Builds a fresh Arc from the grid's sub-values. StartAngle and SweepAngle must be boxed
		/// floats, and X, Y, Width and Height must be IMeasurementUnit values, or the casts throw.
		/// </summary>
		public override object CreateInstance( ITypeDescriptorContext context, IDictionary propertyValues )
		{
			return new Arc( new Rectangle2D( ( IMeasurementUnit )propertyValues[ "X" ], ( IMeasurementUnit )propertyValues[ "Y" ], ( IMeasurementUnit )propertyValues[ "Width" ], ( IMeasurementUnit )propertyValues[ "Height" ] ), ( float )propertyValues[ "StartAngle" ], ( float )propertyValues[ "SweepAngle" ] );
		}

		/// <summary>
		/// Returning true makes the grid call CreateInstance after each sub-property edit instead
		/// of changing the existing object.
		/// </summary>
		public override bool GetCreateInstanceSupported( ITypeDescriptorContext context )
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties( ITypeDescriptorContext context, object value, Attribute[] filter )
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( value, filter );
			if( properties != null )
			{
				// Lists the bounds fields first, then the angles, matching the order
				// CreateInstance reads them.
				properties = properties.Sort( new string[]{ "X", "Y", "Width", "Height", "StartAngle", "SweepAngle" } );
			}
			if( context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor )
			{
				return ReadOnlyPropertyDescriptor.ConvertToReadOnly( properties );
			}
			return properties;
		}

		#endregion
	}

	public class ArtisticTextConverter: ExpandableObjectConverter
	{
		#region Inherited Members

		/// <summary>
		/// Offers no string parsing, so an artistic text cannot be typed as text in the grid.
		/// String output is handled in ConvertTo.
		/// </summary>
		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
		{
			return destinationType == typeof( InstanceDescriptor ) || base.CanConvertTo( context, destinationType );
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			if( value != null && ( value.GetType().Equals( typeof( ArtisticText ) ) ) )
			{
				CultureInfo currentCulture = culture;
				if( currentCulture == null )
				{
					currentCulture = CultureInfo.CurrentCulture;
				}

				ArtisticText artisticText = ( ArtisticText )value;
				if( destinationType == typeof( string ) )
				{
					// The text is wrapped in single quotes, and this form is display-only because
					// no ConvertFrom reads it.
					return string.Format( "Text: '{0}' Bounds: {1}", artisticText.Text, artisticText.BoundingRectangle.ToString( currentCulture ) );
				}

				if( destinationType == typeof( InstanceDescriptor ) )
				{
					// Designers recreate the value through the (string, Font, Rectangle2D)
					// constructor.
					return new InstanceDescriptor( typeof( ArtisticText ).GetConstructor( new Type[]{ typeof( string ), typeof( Font ), typeof( Rectangle2D ) } ), new object[]{ artisticText.Text, artisticText.Font, artisticText.BoundingRectangle } );
				}
			}
			return base.ConvertTo( context, culture, value, destinationType );
		}

		public override object CreateInstance( ITypeDescriptorContext context, IDictionary propertyValues )
		{
			// Text and Font are cast directly, so the grid must supply a string and a Font under
			// those names.
			return new ArtisticText( ( string )propertyValues[ "Text" ], ( Font )propertyValues[ "Font" ], new Rectangle2D( ( IMeasurementUnit )propertyValues[ "X" ], ( IMeasurementUnit )propertyValues[ "Y" ], ( IMeasurementUnit )propertyValues[ "Width" ], ( IMeasurementUnit )propertyValues[ "Height" ] ) );
		}

		public override bool GetCreateInstanceSupported( ITypeDescriptorContext context )
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties( ITypeDescriptorContext context, object value, Attribute[] filter )
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( value, filter );
			if( properties != null )
			{
				// Lists the content properties first, then the four bounds fields.
				properties = properties.Sort( new string[]{ "Text", "Font", "X", "Y", "Width", "Height" } );
			}
			if( context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor )
			{
				return ReadOnlyPropertyDescriptor.ConvertToReadOnly( properties );
			}
			return properties;
		}

		#endregion
	}
}
