/*
 * Presents one PropertyBag entry as an editable property. Reads come from the entry and ignore the
 * component argument. Writes update the entry and then the bag under the entry's name and type, so
 * both hold the same value.
 */
using System;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Design
{
    public class DynamicPropertyDescriptor : PropertyDescriptor
    {
        private PropertyBagEntryDescriptor entry;
        private PropertyBag propertyBag;

        /// <summary>
        /// The entry's name becomes the property name, with an empty attribute list.
        /// </summary>
        public DynamicPropertyDescriptor(PropertyBag propertyBag, PropertyBagEntryDescriptor entry)
            : base(entry.Name, new Attribute[0])
        {
            if (propertyBag == null)
            {
                throw new ArgumentNullException("propertyBag");
            }

            if (entry == null)
            {
                throw new ArgumentNullException("entry");
            }

            this.propertyBag = propertyBag;
            this.entry = entry;
        }

        /// <summary>
        /// No reset is offered, in line with ResetValue, which throws.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override Type ComponentType
        {
            get { return null; }
        }

        public override object GetValue(object component)
        {
            return entry.Value;
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override Type PropertyType
        {
            get { return entry.Type; }
        }

        public override void ResetValue(object component)
        {
            throw new NotSupportedException("PropertyDescriptor.ResetValue method is not implemented");
        }

        public override void SetValue(object component, object value)
        {
            entry.Value = value;
            // Stores the value in the bag under both the name and the type.
            propertyBag[entry.Name, entry.Type] = entry.Value;

            OnValueChanged(component, EventArgs.Empty);
        }

        /// <summary>
        /// Returns false for every value, so designers never persist it.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
