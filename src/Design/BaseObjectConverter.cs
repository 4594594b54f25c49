/*
 * Gives BaseObject values an expandable property-grid entry. The object supplies its own property
 * list, and the entry's label is the object's Name.
 */
using System;

using System.Globalization;

using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

using IxdaLio.DrariRix.Design;

namespace IxdaLio.DrariRix.Design
{
	public class BaseObjectConverter: StaticNameExpandableObjectConverter
	{
		#region Inherited Members

		public override PropertyDescriptorCollection GetProperties( ITypeDescriptorContext context, object value, Attribute[] filter )
		{
			if( value != null && value is BaseObject )
			{
				// Lets BaseObject decide its own visible properties and their filtering.
				return ( ( BaseObject )value ).GetProperties( context, filter );
			}

			return base.GetProperties( context, value, filter );
		}

		/// <summary>
		/// Always reports support, so the grid offers an expand box for any value this converter is
		/// attached to.
		/// </summary>
		public override bool GetPropertiesSupported( ITypeDescriptorContext context )
		{
			return true;
		}

		protected override string GetStaticName( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			if( value == null || !( value is BaseObject ) )
			{
				return base.GetStaticName( context, culture, value, destinationType );
			}

			// Any value reaching this point is a BaseObject. A BaseObjectCollection gets an empty
			// label instead of its Name.
			if( value is BaseObjectCollection )
			{
				return string.Empty;
			}

			return ( ( BaseObject )value ).Name; 
		}

		#endregion
	}
}
