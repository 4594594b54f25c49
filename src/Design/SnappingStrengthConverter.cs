using System;
using System.ComponentModel;
using IxdaLio.DrariRix;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// A class for converting snapping strength to various desired representations.
	/// </summary>
	public class SnappingStrengthConverter : NoNameExpandableObjectConverter
	{
		/// <summary>
		/// Overrides ExpandableObjectConverter. Builds a list of properties, one for each snapping option
		/// except "None" and "All".
		/// </summary>
		/// <param name="context"></param>
		/// <param name="value"></param>
		/// <param name="filter"></param>
		/// <returns></returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
		{
            // get the snapping options
            string[] names = Enum.GetNames(typeof(SnappingOptions));
            // Names and values come in the same ascending order, so index i matches.
            Array values = Enum.GetValues(typeof(SnappingOptions));
            // The array size assumes that SnappingOptions contains both None and All exactly once.
            // If either is missing, the last write overruns the array. If two names share a value,
            // a slot stays null.
            PropertyDescriptor[] all = new PropertyDescriptor[names.Length - 2];
			// actual counts the filled slots and ends at names.Length - 2 when both members are
			// skipped.
			int actual = 0;
			
            // Create a "property descriptor" for each of those
            for (int i = 0; i < names.Length; i++)
            {
                SnappingOptions type = (SnappingOptions)values.GetValue(i);
				switch (type)
				{
					// None and All are skipped because they are combinations rather than single
					// options that have a distance.
					case SnappingOptions.None: continue;
					case SnappingOptions.All: continue;
				}
                all[actual++] = new SnappingStrengthPropertyDescriptor(type);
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
	/// A class encapsulating a property description for use by a snapping strength property editor.
	/// </summary>
	internal class SnappingStrengthPropertyDescriptor : PropertyDescriptor 
	{
		/// <summary>
		/// This field holds the option whose strength the row reads and writes.
		/// </summary>
		private SnappingOptions type;

		/// <summary>Constructs the property descriptor for a property and a specific snapping option.</summary>
		/// <param name="snappingOptions">The snapping option</param>
		public SnappingStrengthPropertyDescriptor(SnappingOptions snappingOptions) : base(snappingOptions.ToString(), null) 
		{ 
			// The row name comes from the enum member's name, set in the base constructor.
			type = snappingOptions;
		}

		/// <summary>Returns whether resetting the component's value will change its value.</summary>
		/// <param name="component">The component to test for resettability. </param>
		/// <returns><b>True</b> if resetting the component changes its value, <b>false</b> otherwise.</returns>
		public override bool CanResetValue(object component) 
		{
			// Reset is offered only when this option's strength differs from its default.
			return !((SnappingStrength)component).IsDefault(type);
		}

		/// <summary>Gets the value of the component this property is bound to.</summary>
		/// <param name="component">The component with the property for which to retrieve the value.</param>
		/// <returns>The snapping strength for the snapping type described by this descriptor.</returns>
		public override object GetValue(object component) 
		{ 
			// The indexer returns the strength, and PropertyType reports it as an int.
			return ((SnappingStrength)component)[type];
		}

		/// <summary>Resets the value for this property of the component.</summary>
		/// <param name="component">The component with the property value that is to be reset to the default value. </param>
		public override void ResetValue(object component) 
		{ 
			((SnappingStrength)component).ResetDefault(type);
			// Listeners are notified after a reset so that the grid shows the default.
			OnValueChanged(component, EventArgs.Empty);
		}

		/// <summary>Sets the value of the component to a different value.</summary>
		/// <param name="component">The component with the property value that is to be set. </param>
		/// <param name="newValue">The new value.</param>
		public override void SetValue(object component, object newValue) 
		{ 
			((SnappingStrength)component)[type] = (int)newValue;
			// newValue must be a boxed int. Any other type throws on the unboxing cast.
			OnValueChanged(component, EventArgs.Empty);
		}

		/// <summary>Indicates whether the value of the component changes. If <b>false</b>, the component hides the value using the Visible property.</summary>
		/// <param name="component">The component object for which to test the property.</param>
		/// <returns><b>True</b> if the value of the property should be persisted, <b>false</b> if the property should not be persisted.</returns>
		public override bool ShouldSerializeValue(object component) 
		{
			// Returning false keeps these rows from being persisted individually.
			return false;
		}

		/// <summary>Gets the type of the component this property is bound to.</summary>
		[Description("The type of component that can use this descriptor.")]
		public override Type ComponentType { get { return typeof(SnappingStrength); } }

		/// <summary>Gets the description for the core attributes descriptors.</summary>
		[Description("The description for the property descriptor.")]
		public override String Description 
		{ 
			// The text names the option taken from the enum member's name.
			get { return "The distance in pixels that must be traveled during an interactive move operation to remove the diagram object from its current location (snapped to " + type.ToString() + ")."; }
		}

		/// <summary>Gets a value indicating whether this property is read-only.</summary>
		[Description("The is-read-only flag for the property for this descriptor.")]
		public override bool IsReadOnly { get { return false; } }

		/// <summary>Gets the type of the property for this descriptor.</summary>
		[Description("The type for the property for this descriptor.")]
		public override Type PropertyType { get { return typeof(int); } }
	}
}
