using System;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// An attribute type for providing friendly type names for objects
	/// that might pass through a System.Windows.Forms.PropertyGrid control.
	/// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class, Inherited = false, AllowMultiple = false)]   
	public class PropertyGridFriendlyTypeNameAttribute : Attribute
	{
		private string name;

		/// <summary>
		/// Private so the attribute can only be applied with a name.
		/// </summary>
		private PropertyGridFriendlyTypeNameAttribute() 
		{
			this.name = string.Empty;
		}

		/// <summary>
		/// Creates a new PropertyGridFriendlyTypeNameAttribute using
		/// the specified type name.
		/// </summary>
		/// <param name="name">The type name for an object instance.</param>
		public PropertyGridFriendlyTypeNameAttribute(string name)
		{
			// Stored as given; a null name is not rejected.
			this.name = name;
		}

		/// <summary>
		/// Retrieves or sets the friendly type name for an object instance.
		/// </summary>
		public string Name 
		{
			get 
			{ 
				return this.name; 
			}
			set 
			{ 
				this.name = value; 
			}
		}
	}
}
