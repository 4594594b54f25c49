using System;
using System.Collections;
using System.ComponentModel;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using System.ComponentModel.Design;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Converts <see cref="PageSize"/> type from one representation to another.
	/// Supports conversion to expanded and read-only expanded properties.
	/// </summary>
	public class PageSizeConverter: NoNameExpandableObjectConverter
	{
		/// <summary>
		/// Creates a System.Object that corresponds to the IxdaLio.DrariRix.PageSize properties 
		/// provided in the System.Collections.IDictionary parameter.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context. </param>
		/// <param name="propertyValues">An <see cref="IDictionary"/> of new values for the properties of 
		/// <see cref="PageSize"/> type.</param>
		/// <returns>An object of type <see cref="PageSize"/></returns>
		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			// The keys must match the property names exposed by GetProperties; a missing key makes
			// the cast throw on a null unboxing for value types.
			Size2D logicalSize = (Size2D)propertyValues["LogicalSize"];
			PageDisplaySize displaySize = (PageDisplaySize)propertyValues["DisplaySize"];
			PageOrientation orientation = (PageOrientation) propertyValues["Orientation"];
			Scale scale = (Scale)propertyValues["Scale"];
		
			PageSize ret = null;
			// The original page decides which property the user changed, so only that one drives
			// the new page.
			PageSize originalPageSize = GetPageSizeFromContext(context);
			
			if(originalPageSize != null)
			{
				// Orientation is checked first; when it changed, the other three values are taken
				// as shown and the scale is not used.
				if(originalPageSize.Orientation != orientation)
				{
					// Create page size using display size and logical size
					ret = new PageSize(displaySize, logicalSize);
					ret.Orientation = orientation;
					return ret;
				}
				else if(originalPageSize.Scale != scale)
				{
					// Create page size using new display size and scale (logical size will be calculated)
					return new PageSize(displaySize, scale);
				}
				else if(originalPageSize.LogicalSize != logicalSize)
				{
					// Create page size using new logical size and scale (display size will be calculated)
					return new PageSize(logicalSize, scale);
				}
				else
				{
					// Create page size using display size and scale. If scale's unit type doesn't 
					// correspond to size's unit type then we need to set this unit type to sizes. 
					// This will make display and logical sizes in new page be equal to corresponding 
					// sizes of the original page.
					ret = new PageSize(displaySize, scale);
					// Only the case where nothing visible changed reaches here, so the new page
					// must reproduce the old sizes.
					bool isUnitTypeDefault;
					MeasurementUnitType scaleUnitType = originalPageSize.LogicalSize.GetUnitType(out isUnitTypeDefault);
					// An explicit unit on the original logical size would otherwise be lost,
					// because the size computed from the scale carries the scale's unit.
					if(isUnitTypeDefault == false)
					{
						// This means that scale will not get unit type from logical size, so we need to 
						// assign him unit type in which logicalSize was specified.
						Size2D newSize = ret.LogicalSize;
						newSize.SetUnitType(scaleUnitType);
						// The second argument is passed as true; its meaning lies in
						// SetLogicalSize.
						ret.SetLogicalSize(newSize, true);
					}
					return ret;
				}
			}
			
			// Create page size using display size and logical size
			ret = new PageSize(displaySize, logicalSize);
			ret.Orientation = orientation;
			return ret;
		}
		
		
		/// <summary>
		/// Determines whether changing a value on this object should require calling the System.ComponentModel.TypeConverter.CreateInstance(System.Collections.IDictionary) method to create a new value.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context. </param>
		/// <returns>This base class overload of
		/// the method always returns true.</returns>
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			// Returning true makes the grid rebuild the page size through CreateInstance on every
			// sub-property edit.
			return true;
		}
		
		
		/// <summary>
		/// Gets the <see cref="PageSize"/> from object-s context. 
		/// </summary>
		/// <param name="context">Context.</param>
		/// <returns>Instance of <see cref="PageSize"/> or null value.</returns>
		protected virtual PageSize GetPageSizeFromContext(ITypeDescriptorContext context)
		{
			PageSize ret = null;
			
			// A null context or instance yields null, which sends CreateInstance down its
			// no-original path.
			if(context != null && context.Instance != null)
			{
				
				if(context.Instance is Page)
				{
					// A page in the context supplies its own page size, so the size can be edited
					// either directly or through its page.
					return ((Page)context.Instance).PageSize;
				}
				else if(context.Instance is PageSize)
				{
					ret = (PageSize)context.Instance;
				}
			}
			return ret;
		}
		
		
		/// <summary>
		/// Converts the specified value object to an expandable properties object.
		/// </summary>
		/// <param name="context">A type descriptor through which additional context can be provided.</param>
		/// <param name="value">The value to convert.</param>
		/// <param name="filter">An array of MemberAttribute objects that describe the properties for which to return values.</param>
		/// <returns>A PropertyDescriptorCollection that represents the properties of PageSize class and sorted in 
		/// appropriate sort order</returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value,  Attribute[] filter)
		{
			// Properties are read from the value itself rather than through the base converter.
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(value, filter);
			if(properties  != null)
			{
			    // Sort places the named properties first in this order; any others follow
			    // alphabetically.
			    properties  = properties.Sort(new string[]{"LogicalSize", "DisplaySize", "Orientation", "Scale"});
			}
            // Without a context there is no parent property, so nothing is made read-only.
            if(context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
            {
                return ReadOnlyPropertyDescriptor.ConvertToReadOnly(properties);
            }
			return properties;
		}
	}
}
