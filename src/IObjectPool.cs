using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// A pool of reusable objects.
	/// </summary>
	public interface IObjectPool
	{
		/// <summary>
		/// Takes an object from the pool, creating one when none is free.
		/// </summary>
		object GetObject();

		/// <summary>
		/// Releases an object; with keepInUse it is kept in the pool for reuse, otherwise dropped.
		/// </summary>
		void ReleaseObject(object obj, bool keepInUse);
	}
}
