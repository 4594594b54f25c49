using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Conversion and editing interface for collections of Point2D values. 
	/// </summary>
	public class Point2DCollectionConverter: CollectionConverter
	{
		/// <summary>
		/// Gets a collection of properties for the type of array specified by the value parameter, using the specified context and attributes. 
		/// Default implementation returns null if context does not contain information about an element
		/// and returns full list of properties if context contains information about corresponding element.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="value">An object that specifies the type of array for which to get properties.</param>
		/// <param name="filter">An array of type Attribute that is used as a filter.</param>
		/// <returns></returns>
		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] filter)
		{
		    // Each list item becomes its own grid row named by its index.
		    if(value != null && value is IList)
		    {
				IElementContainer container = null;
				bool isValueInCartesianCoordinates = false;
				// When the list is shown in Cartesian coordinates, each item descriptor is wrapped
				// with the same container so it is shown the same way.
				if(context != null && context.PropertyDescriptor != null && context.PropertyDescriptor is ValueInCartesianCoordinatesPropertyDescriptor)
				{
					isValueInCartesianCoordinates = true;
					container = ((ValueInCartesianCoordinatesPropertyDescriptor)context.PropertyDescriptor).Container;
				}

		        IList collection = (IList)value;
                PropertyDescriptor[] descriptors = new PropertyDescriptor[collection.Count];
                ArrayList indexes = new ArrayList();
                for(int i = 0; i < collection.Count; ++i)
                {
                    // This constructor throws if an item is not a Point2D, so the list must hold
                    // only Point2D values.
                    PropertyDescriptor descr = new Point2DCollectionPropertyDescriptor(collection, i);
					if(isValueInCartesianCoordinates)
					{
						descr = new ValueInCartesianCoordinatesPropertyDescriptor(container, descr);
					}
                    descriptors[i] = descr;
                    // Names match the descriptor names "[0]", "[1]" and so on.
                    indexes.Add(String.Format("[{0}]", i));
                }
				
		        PropertyDescriptorCollection ret = new PropertyDescriptorCollection(descriptors);
				// Sorting by the explicit index list keeps numeric order; a plain name sort would
				// place "[10]" before "[2]".
				ret = ret.Sort((string[])indexes.ToArray(typeof(string)));
				if(context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
				{
					return ReadOnlyPropertyDescriptor.ConvertToReadOnly(ret);
				}
		        return ret;
		    }
			// Values that are not lists fall back to the base collection handling, still honouring
			// a read-only parent.
			if(context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor)
			{
				return ReadOnlyPropertyDescriptor.ConvertToReadOnly(base.GetProperties(context, value, filter));
			}
		    return base.GetProperties(context, value, filter);
		}


		/// <summary>
		/// Determines whether this object supports properties. By default, this is true.
		/// </summary>
		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
