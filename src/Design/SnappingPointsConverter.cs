using System;
using System.ComponentModel;
using IxdaLio.DrariRix;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// A class for converting snapping points to various desired representations.
	/// </summary>
	public class SnappingPointsConverter : NoNameExpandableObjectConverter
	{
        /// <summary>
		/// Overrides ExpandableObjectConverter. Builds a list of properties, one for each snapping point type.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="value"></param>
		/// <param name="filter"></param>
		/// <returns></returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
		{
            // get the snapping point types
            string[] names = Enum.GetNames(typeof(SnappingPointType));
            // GetNames and GetValues both return entries in ascending value order, so index i
            // pairs a name with its value.
            Array values = Enum.GetValues(typeof(SnappingPointType));
            // There is one row per enum member. Adding a member to SnappingPointType adds a row
            // automatically.
            PropertyDescriptor[] all = new PropertyDescriptor[names.Length];
			
            // Create a "property descriptor" for each of those
            for (int i = 0; i < names.Length; i++)
            {
                SnappingPointType type = (SnappingPointType)values.GetValue(i);
                all[i] = new SnappingPointsPropertyDescriptor(type);
            }

            // Add the descriptors to a collection
            PropertyDescriptorCollection c = new PropertyDescriptorCollection(all);
			// A read-only parent row makes every child row read-only. Without a context there
			// is no parent row.
			if (context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
				return ReadOnlyPropertyDescriptor.ConvertToReadOnly(c);
			else
				return c;
		}
	}

	/// <summary>
	/// A class encapsulating a property description for use by a snapping points property editor.
	/// </summary>
	internal class SnappingPointsPropertyDescriptor : PropertyDescriptor 
	{
		/// <summary>
		/// This field names the enum member that the row reads and writes on the SnappingPoints
		/// instance.
		/// </summary>
		private SnappingPointType snappingPointType;

        /// <summary>Constructs the property descriptor for a property and a specific snapping point type.</summary>
        /// <param name="snappingPointType">The snapping point type</param>
		public SnappingPointsPropertyDescriptor(SnappingPointType snappingPointType) : base(snappingPointType.ToString(), null) 
        { 
            // The property name is the enum member's name, so renaming a member renames the grid
            // row.
            this.snappingPointType = snappingPointType;
        }

        /// <summary>Returns whether resetting the component's value will change its value.</summary>
        /// <param name="component">The component to test for resettability. </param>
        /// <returns><b>True</b> if resetting the component changes its value, <b>false</b> otherwise.</returns>
        public override bool CanResetValue(object component) 
        {
            // Reset is offered only when this point type differs from its default.
            return !((SnappingPoints)component).IsDefault(snappingPointType);
        }

        /// <summary>Gets the value of the component this property is bound to.</summary>
        /// <param name="component">The component with the property for which to retrieve the value.</param>
        /// <returns>The snapping options of the snapping point described by this descriptor.</returns>
        public override object GetValue(object component) 
        { 
            // The component is cast directly. Any object other than SnappingPoints throws
            // InvalidCastException.
            return ((SnappingPoints)component)[snappingPointType];
        }

        /// <summary>Resets the value for this property of the component.</summary>
        /// <param name="component">The component with the property value that is to be reset to the default value. </param>
        public override void ResetValue(object component) 
        { 
            ((SnappingPoints)component).ResetDefault(snappingPointType);
            // Listeners are notified after a reset so that the grid refreshes.
            OnValueChanged(component, EventArgs.Empty);
        }

        /// <summary>Sets the value of the component to a different value.</summary>
        /// <param name="component">The component with the property value that is to be set. </param>
        /// <param name="newValue">The new value.</param>
        public override void SetValue(object component, object newValue) 
        { 
            ((SnappingPoints)component)[snappingPointType] = (SnappingOptions)newValue;
            // The new value must be a boxed SnappingOptions. Any other type throws on the cast.
            OnValueChanged(component, EventArgs.Empty);
        }

        /// <summary>Indicates whether the value of the component changes. If <b>false</b>, the component hides the value using the Visible property.</summary>
        /// <param name="component">The component object for which to test the property.</param>
        /// <returns><b>True</b> if the value of the property should be persisted, <b>false</b> if the property should not be persisted.</returns>
        public override bool ShouldSerializeValue(object component) 
        {
            // Returning false keeps the rows from being persisted individually. Persisting the
            // whole SnappingPoints object is left to its own property.
            return false;
        }

        /// <summary>Gets the type of the component this property is bound to.</summary>
        [Description("The type of component that can use this descriptor.")]
        public override Type ComponentType { get { return typeof(SnappingPoints); } }

        /// <summary>Gets the description for the core attributes descriptors.</summary>
        [Description("The description for the property descriptor.")]
        public override String Description 
        { 
            // The description is built from the enum member's name, so each row reads differently.
            get { return "Snapping options that determine the snapping behavior of the element's " + snappingPointType.ToString()
                         + " during an interactive move operation."; }
        }

        /// <summary>Gets a value indicating whether this property is read-only.</summary>
        [Description("The is-read-only flag for the property for this descriptor.")]
        public override bool IsReadOnly { get { return false; } }

        /// <summary>Gets the type of the property for this descriptor.</summary>
        [Description("The type for the property for this descriptor.")]
        public override Type PropertyType { get { return typeof(SnappingOptions); } }
    }
}
