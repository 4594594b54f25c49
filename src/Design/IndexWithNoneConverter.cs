using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Base of the converters of an index into a list where -1 means "none". The text of -1 is
	/// "(none)"; the other indices are shown as "index - name" when the item has a name.
	/// </summary>
	[Description("Index With None Converter class.")]
	public abstract class IndexWithNoneConverter : Int32Converter
	{
		/// <summary>
		/// The text of index -1.
		/// </summary>
		public const string NoneText = "(none)";

		/// <summary>
		/// Gets the list indexed (null when not known).
		/// </summary>
		protected abstract IList GetItems(ITypeDescriptorContext context);

		/// <summary>
		/// Parses "(none)", a number, or "number - name".
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text != null)
			{
				text = text.Trim();
				if (text.Length == 0 || string.Compare(text, NoneText, StringComparison.OrdinalIgnoreCase) == 0)
					return -1;
				int dash = text.IndexOf(" - ", StringComparison.Ordinal);
				if (dash > 0)
					text = text.Substring(0, dash);
				return base.ConvertFrom(context, culture, text);
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Formats -1 as "(none)" and other indices with the item's name.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string) && value is int)
			{
				int index = (int)value;
				if (index == -1)
					return NoneText;
				IList items = GetItems(context);
				if (items != null && index >= 0 && index < items.Count && items[index] is BaseObject)
				{
					string name = ((BaseObject)items[index]).Name;
					if (!string.IsNullOrEmpty(name))
						return index.ToString(culture ?? CultureInfo.CurrentCulture) + " - " + name;
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// The valid indices are offered when the list is known.
		/// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return GetItems(context) != null;
		}

		/// <summary>
		/// Only the offered indices are valid.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// The standard values: -1 and every index of the list.
		/// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			IList items = GetItems(context);
			int count = items == null ? 0 : items.Count;
			object[] values = new object[count + 1];
			values[0] = -1;
			for (int i = 0; i < count; i++)
				values[i + 1] = i;
			return new StandardValuesCollection(values);
		}
	}
}
