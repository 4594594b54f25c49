using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// This class provides translations for conversions between dynamic property instances.
	/// </summary>
	public class PropertyBagConverter : NoNameExpandableObjectConverter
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
		public override PropertyDescriptorCollection GetProperties
			(ITypeDescriptorContext context, object value, Attribute[] filter)
		{
			// A bag exposes its declared CLR properties plus one dynamic descriptor per editable
			// entry that does not share a name with a declared property.
			if (value != null && value is PropertyBag)
			{
				PropertyBag propertyBag = (PropertyBag)value;
				PropertyDescriptorCollection originalDescriptors = TypeDescriptor.GetProperties(value, filter);
				ArrayList dynamicDescriptorList = new ArrayList();
				foreach (PropertyBagEntryDescriptor entry in propertyBag.GetItems())
				{
					// Entries whose name matches a real property are skipped so the grid never
					// shows the same name twice; non-editable entries stay hidden.
					if (value.GetType().GetProperty(entry.Name) == null && entry.IsEditable)
						dynamicDescriptorList.Add(new DynamicPropertyDescriptor(propertyBag, entry));
				}

				// With no dynamic entries the reflected collection is returned as is, avoiding a
				// copy.
				if (dynamicDescriptorList.Count == 0) 
				{
					if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor) 
					{
						return ReadOnlyPropertyDescriptor.ConvertToReadOnly(originalDescriptors);
					} 
					else 
					{
						return originalDescriptors;
					}
				}
				// Declared properties come first, dynamic ones follow; for example 3 declared and
				// 2 dynamic entries give an array of 5 with the dynamic ones at indexes 3 and 4.
				PropertyDescriptor[] descs = new PropertyDescriptor[originalDescriptors.Count + dynamicDescriptorList.Count];
				originalDescriptors.CopyTo(descs, 0);
				dynamicDescriptorList.CopyTo(descs, originalDescriptors.Count);

				// When the parent grid item is read-only, every child descriptor is wrapped
				// read-only too, so nested values cannot be edited through it.
				if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor) 
				{
					return ReadOnlyPropertyDescriptor.ConvertToReadOnly(descs);
				} 
				else 
				{
					return new PropertyDescriptorCollection(descs);
				}
			} 
			else
			{
				// Non-bag values fall back to the base expandable behaviour, still honouring a
				// read-only parent.
				if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor) 
				{
					return ReadOnlyPropertyDescriptor.ConvertToReadOnly(base.GetProperties(context, value, filter));
				} 
				else 
				{
					return base.GetProperties(context, value, filter);
				}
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
			// Always true so the grid offers expansion even for bags with no entries.
			return true;
		}
	}
}
