/*
 * Shapes how a Background and its fill appear in the property grid. BackgroundConverter lists Fill
 * before RenderVisibility. BackgroundFillPropertiesConverter hides ShadowColor unless the
 * background's owner, found by walking up the grid items, is a Page. Both return read-only
 * descriptors when the context's own descriptor is a ReadOnlyPropertyDescriptor.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Reflection;
using IxdaLio;
using IxdaLio.ToolBox;
using IxdaLio.Utility;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix.Design
{
	public class BackgroundConverter: NoNameExpandableObjectConverter
	{
		#region Inherited Members

		public override PropertyDescriptorCollection GetProperties( ITypeDescriptorContext context, object value, Attribute[] filter )
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( value, filter );
			if( properties != null )
			{
				properties = properties.Sort( new string[]{ "Fill", "RenderVisibility" } );
			}

			// Read-only parents propagate their state, so sub-properties of a read-only background
			// cannot be edited either.
			if( context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor )
			{
				return ReadOnlyPropertyDescriptor.ConvertToReadOnly( properties );
			}

			return properties;
		}

		#endregion
	}

	public class BackgroundFillPropertiesConverter: FillPropertiesConverter
	{
		#region Private Members

		/// <summary>
		/// Walks up the grid, starting at the parent of the context's item and skipping items whose
		/// Value is null. Once a Background has been passed, it returns the next non-null value
		/// above it. For a Page → Background → Fill chain this returns the Page. It returns null
		/// when the context is null, has no instance, or is not a GridItem, and when no owner lies
		/// above a Background.
		/// </summary>
		private object GetOwnerFromContext( ITypeDescriptorContext context )
		{
			if( context == null )
			{
				return null;
			}

			object instance = context.Instance;
			GridItem gridItem = context as GridItem;

			bool backgroundFound = false;
			while( instance != null )
			{
				if( gridItem != null )
				{
					// Clearing instance first means the loop ends when the top of the grid is
					// reached without another valued item.
					instance = null;

					do
					{
						gridItem = gridItem.Parent;
						if( gridItem == null )
						{
							break;
						}

						instance = gridItem.Value;
					}
					while( instance == null );
				}
				else
				{
					// A context that is not a GridItem has no parent chain, so the search ends
					// with null.
					instance = null;
				}

				if( instance != null && backgroundFound )
				{
					return instance;
				}

				if( instance is Background )
				{
					backgroundFound = true;
				}
			}

			return null;
		}

		#endregion

		#region Inherited Members

		public override PropertyDescriptorCollection GetProperties( ITypeDescriptorContext context, object value, Attribute[] filter )
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( value, filter );
			if( properties != null )
			{
				ArrayList newProperties = new ArrayList();

				// ShadowColor is offered only for a page's background. Every other owner, or an
				// unknown owner, loses it.
				bool isPage = ( GetOwnerFromContext( context ) is Page );
				if( isPage )
				{
					newProperties.AddRange( properties );
				}
				else
				{
					foreach( PropertyDescriptor property in properties )
					{
						if( property.Name != "ShadowColor" )
						{
							newProperties.Add( property );
						}
					}
				}

				PropertyDescriptorCollection newPropertyCollection = new PropertyDescriptorCollection( newProperties.ToArray( typeof( PropertyDescriptor ) ) as PropertyDescriptor[] );
				if( isPage )
				{
					newPropertyCollection = newPropertyCollection.Sort( new string[]{ "Type", "Color", "EndColor", "HatchType", "GradientType", "EnableGammaCorrection", "Image", "ImageWrapMode", "ShadowColor" } );
				}
				else
				{
					// This order lacks ShadowColor because it was filtered out above.
					newPropertyCollection = newPropertyCollection.Sort( new string[]{ "Type", "Color", "EndColor", "HatchType", "GradientType", "EnableGammaCorrection", "Image", "ImageWrapMode" } );
				}

				if( context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor )
				{
					return ReadOnlyPropertyDescriptor.ConvertToReadOnly( newPropertyCollection );
				}

				return newPropertyCollection;
			}

			// Used only when TypeDescriptor returned no collection. The base converter's result is
			// still made read-only when required.
			if( context != null && context.PropertyDescriptor is ReadOnlyPropertyDescriptor )
			{
				return ReadOnlyPropertyDescriptor.ConvertToReadOnly( base.GetProperties( context, value, filter ) );
			}

			return base.GetProperties( context, value, filter );
		}

		#endregion
	}
}
