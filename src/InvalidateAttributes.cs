using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Indicates whether the current property requires invalidating the control when that property is changed.
	/// By default this attribute is assigned to each property of type BaseObject or derived
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Property, Inherited=true, AllowMultiple=false)]
	public class InvalidateOnChangedAttribute : Attribute
	{
		#region Private constructor
		/// <summary>
		/// This private constructor prevents foolish programmers from using default constructor
		/// </summary>
		private InvalidateOnChangedAttribute()
		{
			// The private parameterless constructor forces every use to state the flag, as in
			// [InvalidateOnChanged(true)].
			invalidate = false;
		}
		#endregion

		#region Public constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public InvalidateOnChangedAttribute(bool invalidate)
		{
			// The flag is kept as given; false marks a property whose change does not require
			// invalidating the control.
			this.invalidate = invalidate;
		}
		#endregion

		#region Private members
		private bool invalidate;
		#endregion

		#region Public properties
		/// <summary>
		/// Obtains the invalidate flag
		/// </summary>
		public bool Invalidate
		{
			get
			{
				return invalidate;
			}
			set
			{
				invalidate = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Indicates whether the current property requires invalidating the control when that property is being changed.
	/// By default this attribute is not assigned to any property
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Property, Inherited=true, AllowMultiple=false)]
	public class InvalidateOnChangingAttribute : Attribute
	{
		#region Private constructor
		/// <summary>
		/// This private constructor prevents foolish programmers from using default constructor
		/// </summary>
		private InvalidateOnChangingAttribute()
		{
			// As with InvalidateOnChanged, the attribute can only be applied with an explicit
			// flag.
			invalidate = false;
		}
		#endregion

		#region Public constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public InvalidateOnChangingAttribute(bool invalidate)
		{
			this.invalidate = invalidate;
		}
		#endregion

		#region Private members
		private bool invalidate;
		#endregion

		#region Public properties
		/// <summary>
		/// Obtains the invalidate flag
		/// </summary>
		public bool Invalidate
		{
			get
			{
				return invalidate;
			}
			set
			{
				invalidate = value;
			}
		}
		#endregion
	}

}
