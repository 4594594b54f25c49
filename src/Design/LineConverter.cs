using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Converts Line values to and from "Start: p1&lt;sep&gt; End: p2", where the separator is the
	/// culture's list separator, and exposes StartPoint and EndPoint as expandable subproperties.
	/// </summary>
	public class LineConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Determines whether this converter can convert an object of the given type to the type of this converter, using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="sourceType">A <see cref="Type" /> that represents the type you want to convert from.</param>
		/// <returns><b>true</b> if this converter can perform the conversion.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Determines whether this converter can convert the object to the specified type, using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="destinationType">A <see cref="Type" /> that represents the type you want to convert to.</param>
		/// <returns><b>true</b> if this converter can perform the conversion.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts the specified object to the converter's native type.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">A <see cref="CultureInfo" />. If <b>null</b> is passed, the current culture is assumed.</param>
		/// <param name="value">The <see cref="Object" /> to convert.</param>
		/// <returns>An <see cref="Object" /> that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				if(culture == null)
					culture = CultureInfo.CurrentCulture;
				string str = ((string)value).Trim();

				// The list separator must be the same one ConvertTo writes, or the " End" marker
				// will not be found.
				string separator = culture.TextInfo.ListSeparator;
				// If the separator followed by " End" is missing, IndexOf returns -1 and Substring
				// throws.
				string startPointStr = str.Substring(0, str.IndexOf(separator + " End"));
				// Skips the separator and the single space written after it. For example, with ","
				// the end part begins right at "End:".
				string endPointStr = str.Substring(startPointStr.Length + separator.Length + 1);
				// Point2D uses the same culture, so a separator like ";" leaves commas free for
				// decimals.
				Point2D startPoint = Point2D.Parse(startPointStr.Replace("Start: ", "").Trim(), culture);
				Point2D endPoint = Point2D.Parse(endPointStr.Replace("End: ", "").Trim(), culture);
				return new Line(startPoint, endPoint);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Converts the given value object to the specified type, using the specified context and culture information.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="culture">A <see cref="CultureInfo" />. If <b>null</b> is passed, the current culture is assumed.</param>
		/// <param name="value">The <see cref="Object" /> to convert.</param>
		/// <param name="destinationType">The <see cref="Type" /> to convert the <b>value</b> parameter to.</param>
		/// <returns>An <see cref="Object" /> that represents the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value != null && value.GetType().Equals(typeof(Line)))
			{
				if(culture == null)
					culture = CultureInfo.CurrentCulture;

				Line l = (Line)value;
				if (destinationType == typeof(string))
				{
					return string.Format("Start: {0}{1} End: {2}", l.StartPoint.ToString(culture), culture.TextInfo.ListSeparator, l.EndPoint.ToString(culture));
				}
				else if (destinationType == typeof(InstanceDescriptor))
				{
					return new InstanceDescriptor(typeof(Line).GetConstructor(
						new Type[] { typeof(Point2D), typeof(Point2D) }),
						new object[] { l.StartPoint, l.EndPoint });
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Creates an instance of the <see cref="Line"/> class from set of previously obtained property values.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <param name="propertyValues">An <see cref="IDictionary" /> of new property values.</param>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The dictionary must hold both keys with Point2D values; a missing key gives null,
			// and the cast then fails for a value type or passes null to the constructor.
			return new Line((Point2D)propertyValues["StartPoint"], (Point2D)propertyValues["EndPoint"]);
		}

		/// <summary>
		/// Determines whether changing a value created by using the <see cref="CreateInstance"/> method requires a call to the <b>CreateInstance</b> method to create a new value.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
		/// <returns>Always <b>true</b> because the <see cref="Line" /> object is immutable.</returns>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			// Editing a subproperty rebuilds the whole Line through CreateInstance instead of
			// setting the property on the existing Line.
			return true;
		}

		/// <summary>
		/// Retrieves the set of properties for this type of object. This method does not support property filtering and might ignore <i>attributes</i>.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context that can be used to extract additional information about the environment from which this converter is invoked. This parameter or properties of this parameter can be <b>null</b>.</param>
		/// <param name="value">An <see cref="Object"/> of the type to retrieve properties for.</param>
		/// <param name="filter">An array of type <see cref="Attribute" /> to use as a filter.</param>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
		{
			PropertyDescriptorCollection baseProps = TypeDescriptor.GetProperties(value, filter);
			if (baseProps != null)
				baseProps = baseProps.Sort(new string[] { "StartPoint", "EndPoint" });
			// When the parent property is itself read-only, its subproperties are wrapped so they
			// cannot be edited either.
			if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
				return ReadOnlyPropertyDescriptor.ConvertToReadOnly(baseProps);
			return baseProps;
		}
	}
}
