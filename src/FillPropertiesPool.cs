using System;
using IxdaLio.DrariRix;


namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Provides access to pool of style-related objects.
	/// </summary>
	[Serializable]
	public class FillPropertiesPool : ObjectPoolBase
	{
		/// <summary>
		/// Overridden to create and initialize new instance of fill parameters object.
		/// </summary>
		/// <returns>Return value is always new non-null instance of FillProperties.</returns>
		protected override object CreateNewInstance() { return new FillProperties(); }

		/// <summary>
		/// Provides type-safe access to an object from the pool.
		/// </summary>
		/// <returns>The object is reinitialized to avoid user errors when re-using it.</returns>
		public FillProperties GetObject() { return ObjectPool.GetObject() as FillProperties; }

		/// <summary>
		/// Overridden to reset styles properties if the object is reused.
		/// </summary>
		/// <remarks>
		/// Makes sure that the object is FillProperties. Then, if <paramref name="firstUse"/> is False, FillProperties.ClearLocalValue() is invoked to reset reused FillProperties.
		/// </remarks>
		/// <exception cref="System.Exception">The <paramref name="obj"/> parameter is not FillProperties.</exception>
		protected override void OnActivate(object obj, bool firstUse)
		{
			// Objects handed in by the base pool must be FillProperties; any other type fails on
			// activation rather than surfacing later as a null from GetObject's "as" cast.
			if (obj is FillProperties == false) throw new Exception("Wrong object type. FillPropertiesPool supports pooling of FillProperties type only.");
			// Only reused instances are reset; a fresh instance from CreateNewInstance already
			// holds default values, so clearing it on first use would be wasted work.
			if (!firstUse) (obj as FillProperties).ClearLocalValue();
		}

		/// <summary>
		/// Provides type-safe release for object back to the pool.
		/// </summary>
		/// <param name="obj">The object to be released.</param>
		/// <param name="keepInUse">Specifies if to keepInUse the object in use.</param>
		public void ReleaseObject(FillProperties obj, bool keepInUse) { ObjectPool.ReleaseObject(obj, keepInUse); }
	}
}
