using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// An object that knows its parent in the object hierarchy.
	/// </summary>
	public interface IHierarchicalObject
	{
		/// <summary>
		/// Gets the parent object, or null at the root.
		/// </summary>
		IHierarchicalObject Parent { get; }
	}
}
