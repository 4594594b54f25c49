/*
 * Expandable-object converter that returns an empty static name for every value and context.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace IxdaLio.DrariRix.Design
{
	public class NoNameExpandableObjectConverter : StaticNameExpandableObjectConverter
	{
		protected override string GetStaticName(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return string.Empty;
		}
	}
}
