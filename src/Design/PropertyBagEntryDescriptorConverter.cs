using System;
using System.ComponentModel;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// This class provides translations for conversions to and from PropertyBagEntryDescriptor instances.
	/// </summary>
	public class PropertyBagEntryDescriptorConverter : StaticNameExpandableObjectConverter
	{
		/// <summary>
		/// Returns a collection of properties for the type of array specified by the value
		/// parameter, using the specified context and attributes.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="value"></param>
		/// <param name="filter"></param>
		/// <returns>A System.ComponentModel.PropertyDescriptorCollection with the
		/// properties that are exposed for this data type, or a null reference
		/// (Nothing in Visual Basic) if there are no properties.
		/// </returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, System.Attribute[] filter)
		{
			// Non-entry values take the base behaviour, still made read-only under a read-only
			// parent.
			if (value == null || !(value is PropertyBagEntryDescriptor))
			{
				if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor) 
				{
					return ReadOnlyPropertyDescriptor.ConvertToReadOnly(base.GetProperties(context, value, filter));
				} 
				else 
				{
					return base.GetProperties(context, value, filter);
				}
			}

			PropertyBagEntryDescriptor descriptor = (PropertyBagEntryDescriptor) value;
			PropertyDescriptorCollection originalDescriptors = TypeDescriptor.GetProperties(value, filter);
			PropertyDescriptor[] descs = new PropertyDescriptor[originalDescriptors.Count];
			originalDescriptors.CopyTo(descs, 0);

			// The reflected "Value" property is replaced, matched without regard to case, so the
			// grid edits it with the entry's own type rather than the declared one; only the first
			// match is replaced.
			for (int pass = 0; pass < descs.Length; ++pass) 
			{
				if (string.Compare(descs[pass].Name, "Value", true) == 0) 
				{
					descs[pass] = new PropertyBagEntryValuePropertyDescriptor(descriptor);
					break;
				}
			}

			// A read-only parent makes every child read-only, including the substituted Value.
			if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor) 
			{
				return ReadOnlyPropertyDescriptor.ConvertToReadOnly(descs);
			} 
			else 
			{
				return new PropertyDescriptorCollection(descs);
			}
		}

		/// <summary>
		/// Indicates whether this object supports properties using the
		/// specified context.
		/// </summary>
		/// <param name="context"></param>
		/// <returns>true if System.ComponentModel.TypeConverter.GetProperties(System.Object)
		/// should be called to find the properties of this object; otherwise, false.
		/// </returns>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Retrives the name of the supplied object that is intended to be used as
		/// a static, never changing name for the object, such as the name of a type.
		/// Only derived classes use this, and should be careful to only return a name
		/// that is truly static as there is a cache in place that makes use of it.
		/// </summary>
		/// <param name="context">A System.ComponentModel.ITypeDescriptorContext that represents the context in which the
		/// resource is used.
		/// </param>
		/// <param name="culture">The System.Globalization.CultureInfo to use as the current culture.</param>
		/// <param name="value">The System.Object to convert.</param>
		/// <param name="destinationType">The System.Type to convert the value parameter to.</param>
		/// <returns>The name of the supplied object. If the object doesn't support getting a name,
		/// a null reference (Nothing in Visulal Basic) is returned.
		/// </returns>
		protected override string GetStaticName(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
		{
			// The entry name serves as its static label; it is expected never to change while
			// cached.
			if (value != null && value is PropertyBagEntryDescriptor)
			{
				return ((PropertyBagEntryDescriptor)value).Name;
			}
			return base.GetStaticName(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Summary description for PropertyBagEntryValuePropertyDescriptor.
	/// </summary>
	public class PropertyBagEntryValuePropertyDescriptor : PropertyDescriptor
	{
		/// <summary>
		/// All reads and writes go to this entry, whatever component the grid passes in.
		/// </summary>
		private PropertyBagEntryDescriptor entry;

		/// <summary>
		/// The constructor for the object.
		/// </summary>
		/// <param name="entry"></param>
		public PropertyBagEntryValuePropertyDescriptor(PropertyBagEntryDescriptor entry): base("Value", new Attribute[0])
		{
			// A null entry is rejected at construction so GetValue and SetValue never need to
			// check.
			if (entry == null) 
			{
				throw new ArgumentNullException("entry");
			}
			this.entry = entry;
		}

		/// <summary>
		/// When overridden in a derived class, returns whether resetting an object changes its value.
		/// </summary>
		/// <param name="component">The component to test for reset capability.</param>
		/// <returns>true if resetting the component changes its value, otherwise false.</returns>
		public override bool CanResetValue(object component)
		{
			return false;
		}

		/// <summary>
		/// When overridden in a derived class, gets the current value of the property on a component.
		/// </summary>
		/// <param name="component">The component with the property for which to retrieve the value.</param>
		/// <returns>The value of a property for a given component.</returns>
		public override object GetValue(object component)
		{
			// The component argument is ignored; the value always comes from the bound entry.
			return this.entry.Value;
		}

		/// <summary>
		/// When overridden in a derived class, resets the value for this property of the component to the default value.
		/// </summary>
		/// <param name="component">The component with the property value that is to be reset to the default value.</param>
		public override void ResetValue(object component)
		{
			// Reset is never offered, since CanResetValue returns false.
			throw new NotSupportedException("PropertyDescriptor.ResetValue method is not implemented");
		}

		/// <summary>
		/// When overridden in a derived class, sets the value of the component to a different value.
		/// </summary>
		/// <param name="component">The component with the property value that is to be set.</param>
		/// <param name="value">The new value.</param>
		public override void SetValue(object component, object value)
		{
			this.entry.Value = value;
			// Raising ValueChanged lets listeners such as the grid refresh after the entry
			// changes.
			OnValueChanged(component, EventArgs.Empty);
		}

		/// <summary>
		/// When overridden in a derived class, determines a value indicating whether the value of this property needs to be persisted.
		/// </summary>
		/// <param name="component">The component to test for persistence.</param>
		/// <returns>true if the property should be persisted, otherwise false.</returns>
		public override bool ShouldSerializeValue(object component)
		{
			// Returning false means designer serialization never writes this value through this
			// descriptor.
			return false;
		}

		/// <summary>
		/// When overridden in a derived class, gets the type of the component this PropertyDescriptor is bound to.
		/// </summary>
		public override System.Type ComponentType
		{
			get { return null; }
		}

		/// <summary>
		/// When overridden in a derived class, gets a value indicating whether this property is read-only.
		/// </summary>
		public override bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// When overridden in a derived class, gets the type of the property.
		/// </summary>
		public override System.Type PropertyType
		{
			// The entry's declared type picks the editor and converter the grid uses for the
			// value.
			get { return entry.Type; }
		}
	}
}
