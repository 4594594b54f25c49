#region === using directives ===

using System;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;

#endregion

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Class ValueInCartesianCoordinatesPropertyDescriptor.
	/// </summary>
	internal sealed class ValueInCartesianCoordinatesPropertyDescriptor : PropertyDescriptor
	{
		#region === instance variable declarations ===

		/// <summary>
		/// The Container where the value is taken.
		/// </summary>
		private IElementContainer container;

		/// <summary>
		/// The property descriptor to wrap.
		/// </summary>
		private PropertyDescriptor descriptor;

		#endregion

		#region === constructor and destructor declarations ===

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ValueInCartesianCoordinatesPropertyDescriptor(IElementContainer container, PropertyDescriptor descriptor) : base(descriptor)
		{
			// Both arguments are required; a null throws before anything is stored.
			if(container == null)
			{
				throw new ArgumentNullException("container");
			}
			if(descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}
			this.container = container;
			this.descriptor = descriptor;
		}

		#endregion

		#region === instance method overrides ===

		/// <summary>
		/// When overridden in a derived class, returns whether resetting an object changes its value.
		/// </summary>
		public override bool CanResetValue(object component)
		{
			return descriptor.CanResetValue(component);
		}

		/// <summary>
		/// When overridden in a derived class, gets the value of the component this PropertyDescriptor is bound to.
		/// </summary>
		public override object GetValue(object component)
		{
			// The wrapped property holds container coordinates, and values are shown in Cartesian
			// coordinates. SetValue maps them back the other way.
			object returnValue = descriptor.GetValue(component);
			if(returnValue is Point2D)
			{
				return container.ContainerToCartesian((Point2D)returnValue);
			}
			else if(returnValue is Size2D)
			{
				return container.ContainerToCartesian((Size2D)returnValue);
			}
			else if(returnValue is Rectangle2D)
			{
				return container.ContainerToCartesian((Rectangle2D)returnValue);
			}
			else if(returnValue is IGeometryPrimitive)
			{
				// Other types pass through unchanged.
				returnValue = container.ContainerToCartesian((IGeometryPrimitive)returnValue);
			}
			return returnValue;
		}

		/// <summary>
		/// When overridden in a derived class, resets the value for this property of the component to the default value.
		/// </summary>
		public override void ResetValue(object component)
		{
			descriptor.ResetValue(component);
		}

		/// <summary>
		/// When overridden in a derived class, sets the value of the component to a different value.
		/// </summary>
		public override void SetValue(object component, object value)
		{
			// Values typed in Cartesian coordinates are mapped back to container coordinates
			// before being stored. The type checks must match those in GetValue so a round trip
			// keeps the value.
			if(value is Point2D)
			{
				value = container.CartesianToContainer((Point2D)value);
			}
			else if(value is Size2D)
			{
				value = container.CartesianToContainer((Size2D)value);
			}
			else if(value is Rectangle2D)
			{
				value = container.CartesianToContainer((Rectangle2D)value);
			}
			else if(value is IGeometryPrimitive)
			{
				value = container.CartesianToContainer((IGeometryPrimitive)value);
			}
			
			descriptor.SetValue(component, value);
		}

		/// <summary>
		/// When overridden in a derived class, determines a value indicating whether the value of this property needs to be persisted.
		/// </summary>
		public override bool ShouldSerializeValue(object component)
		{
			return descriptor.ShouldSerializeValue(component);
		}

		/// <summary>
		/// When overridden in a derived class, gets the type of the component this PropertyDescriptor is bound to.
		/// </summary>
		public override Type ComponentType
		{
			get
			{
				// This returns the type of the wrapped descriptor itself, not the type of the
				// component.
				return descriptor.GetType();
			}
		}

		/// <summary>
		/// Gets the container where the value is taken.
		/// </summary>
		public IElementContainer Container
		{
			get
			{
				return container;
			}
		}

		/// <summary>
		/// When overridden in a derived class, gets a value indicating whether this property is read-only.
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				return descriptor.IsReadOnly;
			}
		}

		/// <summary>
		/// When overridden in a derived class, gets the type of the property.
		/// </summary>
		public override Type PropertyType
		{
			get
			{
				return descriptor.PropertyType;
			}
		}

		#endregion
	}
}
