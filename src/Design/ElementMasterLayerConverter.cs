using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Provides a type converter to convert Layer objects to and from other representations.
	/// </summary>
    public class ElementMasterLayerConverter : TypeConverter
    {
		/// <summary>
		/// Gets a value indicating whether this converter can convert
		/// an object in the given source type to the native type
		/// of the converter using the context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="sourceType">A Type that represents the type you want to convert from.</param>
		/// <returns>true if this converter can perform the conversion;  otherwise, false.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Returns whether this converter can convert the object to the specified type, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="destinationType">A Type that represents the type you want to convert to.</param>
		/// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts the given string to a Layer object.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="culture">Culture to be used in conversion.</param>
		/// <param name="value">The value to convert.</param>
		/// <returns>An Object that represents the converted value.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (!(value is string)) return base.ConvertFrom(context, culture, value);
			string s = (string) value;

			// An empty string or "None" in any letter case means no master layer, matching the
			// "None" that ConvertTo writes for null.
			if (s.Length == 0 || String.Compare(s, "None", true) == 0) return null;

			if (context != null && context.Instance != null)
			{
				Page page = ElementConverterHelper.GetPageFromContext(context);
				if (page != null)
				{
					// Layer names are matched case-insensitively, and the first match wins when
					// two names differ only by case.
					foreach (Layer l in page.Layers)
						if (String.Compare(l.Name, s, true) == 0) return l;
				}
			}

			// An unknown name throws ArithmeticException, the same as the container converter.
			throw new ArithmeticException("Unknown Layer object name!");
		}

		/// <summary>
		/// Converts the given object to string.
		/// </summary>
		/// <param name="context">A formatter context.</param>
		/// <param name="culture">Culture to be used in conversion.</param>
		/// <param name="value">The value to convert.</param>
		/// <param name="destinationType">The Type to convert the value parameter to.</param>
		/// <returns>An Object that represents the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && (value == null || value is Layer))
			{
				if (value == null) return ("None");
				return (((Layer)value).Name);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Returns a collection of standard values returned from System.ComponentModel.TypeConverter.GetStandardValues().
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <returns>A System.ComponentModel.TypeConverter.StandardValuesCollection that holds a standard set of valid values, or null if the data type does not support a standard set of values.</returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
			{
				ArrayList layerList = new ArrayList();
				// Null goes first so "None" is always a choice.
				layerList.Add(null);
				if (context.Instance is Element)
				{
					Element e = (Element) context.Instance;
					// For a single element only its own layers are offered, since a master layer
					// must be one the element belongs to.
					for (int i=0; i < e.LayerCount; i++) layerList.Add(e.Layers[i]);
					return (new StandardValuesCollection(layerList));
				}

				if (context.Instance is System.Array)
				{
					Page page = ElementConverterHelper.GetPageFromContext(context);
					if (page != null)
					{
						// For several selected items, a layer is offered only if every item is an
						// Element that belongs to it; one non-element rules out every layer.
						foreach (Layer l in page.Layers)
						{
							bool addLayer = true;
							foreach (object o in (Array) context.Instance)
							{
								if (o is Element)
								{
									if (((Element)o).LayerCount == 0 || !((Element)o).Layers.Contains(l))
									{
										addLayer = false;
										break;
									}
								}
								else addLayer = false;
							}
							if (addLayer) layerList.Add(l);
						}
					}

					return (new StandardValuesCollection(layerList));
				}
			}
			return (base.GetStandardValues(context));
		}

		/// <summary>
		/// Returns whether this object supports a standard set of values
		/// that can be picked from a list, using the specified context.
		/// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <returns>true if System.ComponentModel.TypeConverter.GetStandardValues should be called
		/// to find a common set of values the object supports; otherwise, false. The default
		/// implementation for System.ComponentModel.TypeConverter.GetStandardValuesSupported
		/// will return false. If you want to implement a standard values picker for your object,
		/// you need only override your type converter's
		/// System.ComponentModel.TypeConverter.GetStandardValues and
		/// System.ComponentModel.TypeConverter.GetStandardValuesSupported method and
		/// have it return true.</returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
