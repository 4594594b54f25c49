// Small working replacement of the maker's IxdaLio.Utility library, written from its callers in src.
namespace IxdaLio.Utility
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// Wraps a property descriptor so the property shows as read-only (in a property grid, and
	/// to code that checks for this type); setting its value is refused.
	/// </summary>
	public class ReadOnlyPropertyDescriptor : PropertyDescriptor
	{
		private readonly PropertyDescriptor inner;

		/// <summary>Wraps the given descriptor.</summary>
		public ReadOnlyPropertyDescriptor(PropertyDescriptor inner)
			: base(inner, new Attribute[] { ReadOnlyAttribute.Yes })
		{
			this.inner = inner;
		}

		/// <summary>The wrapped descriptor.</summary>
		public PropertyDescriptor InnerDescriptor { get { return inner; } }

		public override Type ComponentType { get { return inner.ComponentType; } }
		public override bool IsReadOnly { get { return true; } }
		public override Type PropertyType { get { return inner.PropertyType; } }
		public override TypeConverter Converter { get { return inner.Converter; } }
		public override bool CanResetValue(object component) { return false; }
		public override object GetValue(object component) { return inner.GetValue(component); }
		public override void ResetValue(object component) { throw new NotSupportedException("The property " + Name + " is read-only"); }
		public override void SetValue(object component, object value) { throw new NotSupportedException("The property " + Name + " is read-only"); }
		public override bool ShouldSerializeValue(object component) { return inner.ShouldSerializeValue(component); }

		/// <summary>
		/// Sub-properties are read-only too.
		/// </summary>
		public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
		{
			return ConvertToReadOnly(inner.GetChildProperties(instance, filter));
		}

		/// <summary>A collection of the same properties, each read-only.</summary>
		public static PropertyDescriptorCollection ConvertToReadOnly(PropertyDescriptorCollection properties)
		{
			if (properties == null)
				return null;
			PropertyDescriptor[] array = new PropertyDescriptor[properties.Count];
			properties.CopyTo(array, 0);
			return ConvertToReadOnly(array);
		}

		/// <summary>A collection of the same properties, each read-only.</summary>
		public static PropertyDescriptorCollection ConvertToReadOnly(PropertyDescriptor[] properties)
		{
			if (properties == null)
				return null;
			PropertyDescriptor[] result = new PropertyDescriptor[properties.Length];
			for (int i = 0; i < properties.Length; i++)
			{
				PropertyDescriptor property = properties[i];
				result[i] = property == null || property is ReadOnlyPropertyDescriptor ? property : new ReadOnlyPropertyDescriptor(property);
			}
			return new PropertyDescriptorCollection(result);
		}
	}
}
