/*
 * Exposes one device's visibility flag on a RenderVisibility object as a boolean property. The
 * device name is both the property's name and the key used to read, write, reset and test the flag
 * against its default.
 */
using System;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Design
{
    internal class DevicePropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// Device name, also given to the base constructor as the property name, with no
        /// attributes.
        /// </summary>
        string device;

        public DevicePropertyDescriptor(string device)
            : base(device, null)
        {
            this.device = device;
        }

        /// <summary>
        /// Reset is offered only while the device's flag differs from its default, the same test
        /// ShouldSerializeValue uses.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return (!(component as RenderVisibility).IsDefault(device));
        }

        public override object GetValue(object component)
        {
            // The component must be a RenderVisibility; every member casts it with as and uses the
            // result directly.
            return ((component as RenderVisibility)[device]);
        }

        public override void ResetValue(object component)
        {
            (component as RenderVisibility).ResetDefault(device);
            // Raises ValueChanged so listeners see the restored default.
            OnValueChanged(component, EventArgs.Empty);
        }

        /// <summary>
        /// newValue must be a bool, as it is cast straight to one.
        /// </summary>
        public override void SetValue(object component, object newValue)
        {
            (component as RenderVisibility)[device] = (bool)newValue;
            OnValueChanged(component, EventArgs.Empty);
        }

        /// <summary>
        /// Only flags that differ from their default are persisted.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return (!(component as RenderVisibility).IsDefault(device));
        }

        [DescriptionAttribute("The type of component that can use this descriptor.")]
        public override Type ComponentType
        {
            get { return (typeof(RenderVisibility)); }
        }

        [DescriptionAttribute("The description for the descriptor.")]
        public override string Description
        {
            get { return "Render visibility for the " + device + " device."; }
        }

        [DescriptionAttribute("The is-read-only flag for the property for this descriptor.")]
        public override bool IsReadOnly
        {
            get { return false; }
        }

        [DescriptionAttribute("The type for the property for this descriptor.")]
        public override Type PropertyType
        {
            get { return typeof(bool); }
        }
    }
}
