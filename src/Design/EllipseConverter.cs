using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Type converter of <see cref="Ellipse"/>: the text is "Bounds: rectangle", where the rectangle
	/// uses the <see cref="Rectangle2D"/> text form; designer code uses the Rectangle2D constructor.
	/// </summary>
	[Description("Ellipse Converter class.")]
	public class EllipseConverter : ExpandableObjectConverter
	{
		private const string BoundsPrefix = "Bounds:";

		/// <summary>
		/// Strings convert to an ellipse.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// An ellipse converts to a string or an instance descriptor.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(string) || destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Parses "Bounds: rectangle" (the prefix is optional).
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text != null)
			{
				text = text.Trim();
				if (text.StartsWith(BoundsPrefix, StringComparison.OrdinalIgnoreCase))
					text = text.Substring(BoundsPrefix.Length).Trim();
				Rectangle2D bounds = (Rectangle2D)TypeDescriptor.GetConverter(typeof(Rectangle2D)).ConvertFrom(context, culture, text);
				return new Ellipse(bounds);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Formats the ellipse, or describes its construction.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// The exact type test leaves subclasses of Ellipse to the base converter.
			if (value != null && value.GetType().Equals(typeof(Ellipse)))
			{
				CultureInfo cInfo = culture == null ? CultureInfo.CurrentCulture : culture;
				Ellipse ellipse = (Ellipse)value;
				if (destinationType == typeof(string))
					return BoundsPrefix + " " + ellipse.BoundingRectangle.ToString(cInfo);
				if (destinationType == typeof(InstanceDescriptor))
					return new InstanceDescriptor(typeof(Ellipse).GetConstructor(new Type[] { typeof(Rectangle2D) }),
						new object[] { ellipse.BoundingRectangle });
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
