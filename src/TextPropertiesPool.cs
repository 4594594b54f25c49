using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Pool based text description.
	/// </summary>
	public class TextPropertiesPool : ObjectPoolBase
	{
		/// <summary>
		/// Allocate a new text description.
		/// </summary>
		/// <returns>The text description object.</returns>
		protected override object CreateNewInstance()
		{
			return new TextProperties();
		}

		/// <summary>
		/// Get an object from the pool.
		/// </summary>
		/// <returns>The object obtained from pool.</returns>
		public TextProperties GetObject()
		{
			// "as" yields null instead of throwing if the pool returns an object of another type,
			// so callers may receive null.
			return ObjectPool.GetObject() as TextProperties;
		}

		/// <summary>
		/// Actions to be performed when the object is retrieved from the pool.
		/// </summary>
		/// <param name="obj">The object obtained from the pool.</param>
		/// <param name="firstUse">Indicate whether this is the first use.</param>
		protected override void OnActivate (
			object obj,
			bool firstUse
		)
		{
			// The type is checked on every activation, first use included, so a foreign object in
			// the pool fails here before its values are cleared.
			if (!(obj is TextProperties))
				throw new Exception (
					"Wrong object type. TextPropertiesPool supports pooling of TextProperties type only.");
			
			// A reused TextProperties still holds its previous local values, so
			// they are cleared here.
			if (!firstUse)
				(obj as TextProperties).ClearLocalValue();
		}
		
		/// <summary>
		/// Set the specified text description as unused.
		/// </summary>
		/// <param name="obj">The object whose usage has to be set.</param>
		/// <param name="keepInUse">Specify whether to remove this object from being
		/// pooled and to keep it in our out of scope object list.</param>
		public void ReleaseObject (
			TextProperties obj,
			bool keepInUse
		)
		{
			ObjectPool.ReleaseObject (obj, keepInUse);
		}
	}
}
