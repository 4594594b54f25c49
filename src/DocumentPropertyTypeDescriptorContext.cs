/*
 * Supplies an ITypeDescriptorContext for one property of a DiagramTemplateProperties object, so
 * type converters and editors can look up services and report edits. Each service lookup is passed
 * to the designer through its IServiceProvider interface. Change notifications go to the
 * IComponentChangeService found that way, with the designer as the changed instance and the stored
 * descriptor as the member.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.ComponentModel.Design;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Document Property Type Descriptor Context class.
	/// </summary>
	[Description("Document Property Type Descriptor Context class.")]
	internal class DocumentPropertyTypeDescriptorContext : ITypeDescriptorContext
	{
		[Description("The properties editor for this context.")]
		private DiagramTemplateProperties designer;

		[Description("The property descriptor for this context.")]
		private PropertyDescriptor propertyDescriptor;

		[Description("Constructor.")]
		public DocumentPropertyTypeDescriptorContext(
			DiagramTemplateProperties designer,	
			PropertyDescriptor propertyDescriptor)
		{
			this.designer = designer;
			this.propertyDescriptor = propertyDescriptor;
		}

		[Description("The property descriptor for this context.")]
		public PropertyDescriptor PropertyDescriptor
		{
			get
			{
				return this.propertyDescriptor;
			}
		}

		[Description("The component change service for this context.")]
		private IComponentChangeService ComponentChangeService
		{
			get
			{
				// This is looked up again on every access and may be null; callers then skip the
				// notification.
				return (IComponentChangeService) this.GetService(typeof (IComponentChangeService));
			}
		}

		[Description("Gets the service for the given service type.")]
		public object GetService(Type serviceType)
		{
			// The designer must implement IServiceProvider, or this cast throws
			// InvalidCastException.
			IServiceProvider serviceProvider = (IServiceProvider) this.designer;
			return serviceProvider.GetService(serviceType);
		}

		[Description("Handles the ComponentChanged event.")]
		void ITypeDescriptorContext.OnComponentChanged()
		{
			if (this.ComponentChangeService != null)
				this.ComponentChangeService.OnComponentChanged(this.Instance, (MemberDescriptor) this.PropertyDescriptor, null, null);
		}

		[Description("Handles the ComponentChanging event.")]
		bool ITypeDescriptorContext.OnComponentChanging()
		{
			if (this.ComponentChangeService != null)
			{
				try
				{
					this.ComponentChangeService.OnComponentChanging(this.Instance, (MemberDescriptor) this.PropertyDescriptor);
				}
				catch (CheckoutException ex)
				{
					// A canceled checkout returns false, which tells the caller to abandon the
					// edit. Any other checkout failure propagates.
					if (ex == CheckoutException.Canceled)
						return false;
					throw ex;
				}
			}
			// When no change service exists or it raises no objection, the edit may go ahead.
			return true;
		}

		[Description("The instance for this context.")]
		public object Instance
		{
			get
			{
				return this.designer;
			}
		}

		[Description("The container for this context.")]
		IContainer ITypeDescriptorContext.Container
		{
			get
			{
				// No container is offered, so consumers must rely on GetService instead.
				return (IContainer) null;
			}
		}
	}
}
