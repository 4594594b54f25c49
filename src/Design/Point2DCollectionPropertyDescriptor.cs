using System;
using System.Collections;
using System.ComponentModel;

using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Descriptor for property inside Point2D collection.
	/// </summary>
	public sealed class Point2DCollectionPropertyDescriptor: PropertyDescriptor
	{
		#region Fields

		/// <summary>
		/// Collection.
		/// </summary>
		private IList collection;

		/// <summary>
		/// Index.
		/// </summary>
		private int index;

		#endregion

		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="index"></param>
		public Point2DCollectionPropertyDescriptor(IList collection, int index):
			base("[" + index.ToString() + "]", null)
		{// Note: null will be passed as argument 'attrs' to parent class.
			// The name is built from the index before these checks run.
			if(collection == null)
			{
				throw new ArgumentNullException("collection");
			}
			if(index < 0 || index >= collection.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			// Only the item at this index is checked; later writes are checked again in SetValue.
			if( ! (collection[index] is Point2D))
			{
				throw new ArgumentException("Collection must contain Point2D values", "collection");
			}
			this.collection = collection;
			this.index = index;
		}
		
		/// <summary>
		/// Returns whether resetting an object changes its value.
		/// </summary>
		/// <param name="component">The component to test for reset capability.</param>
		/// <returns></returns>
		public override bool CanResetValue(object component)
		{
			return false;
		}
		

		/// <summary>
		/// Gets the current value of the property for a collection that contains 
		/// Point2D object on a component.
		/// </summary>
		/// <param name="component">The component containing the collection with Point2D type item 
		/// for which to retrieve the value.</param>
		/// <returns>The value of the property. </returns>
		public override object GetValue(object component)
		{
			// The component is only tested to be a collection; the value always comes from the
			// collection given to the constructor.
			if(component != null && component is ICollection)
			{
				return this.collection[this.index];
			}
			return null;
		}
		
		/// <summary>
		/// Resets the value for this property of the component.
		/// </summary>
		/// <param name="component">The component with the array with Point2D elements for which to reset the value.</param>
		public override void ResetValue(object component)
		{
			throw new NotSupportedException("PropertyDescriptor.ResetValue method is not implemented");
		}

		
		/// <summary>
		/// Sets the value of the item inside the array with Point2D objects with <b>index</b> 
		/// specified in the constructor.
		/// </summary>
		/// <param name="component">The component with the array with Point2D objects for 
		/// which to set the item with <b>index</b> specified.</param>
		/// <param name="value">The new value.</param>
		public override void SetValue(object component, object value)
		{
			if(component != null && component is ICollection)
			{
				// Null or non-Point2D values are rejected so the list keeps only points.
				if(value == null || !(value is Point2D))
				{
					throw new ArgumentException("Specified value must have Point2D type", "value");
				}
                
				// The write goes to the stored list by index, so the index must still be valid if
				// the list changed size after construction.
				this.collection[this.index] = value;
				// Raising ValueChanged lets the grid refresh after the point is replaced.
				OnValueChanged(component, EventArgs.Empty);
			}
		}

		
		/// <summary>
		/// Determines whether value change persistence must be enabled.
		/// </summary>
		public override bool ShouldSerializeValue(object component)
		{
			// False keeps item rows out of code generation; the whole collection is serialized
			// instead.
			return false;
		}


		/// <summary>
		/// When overridden in a derived class, gets the type of the component this property is bound to.
		/// </summary>
		public override Type ComponentType
		{
			get
			{
				return this.collection.GetType();
			}
		}
		
		
		/// <summary>
		/// When overridden in a derived class, gets a value indicating whether this property is read-only.
		/// </summary>
		public override bool IsReadOnly
		{
			get
			{
				// No attributes are passed to the base constructor, so this is false unless a
				// wrapping descriptor adds ReadOnly.
				return Attributes.Contains(ReadOnlyAttribute.Yes);
			}
		}


		/// <summary>
		/// When overridden in a derived class, gets the type of the property.
		/// </summary>
		public override Type PropertyType
		{
			get
			{
				return typeof(Point2D);
			}
		}

		
	}
}
