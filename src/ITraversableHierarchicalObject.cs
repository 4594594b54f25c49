using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// An object whose children can be walked by type: first the supported child types, then the
	/// children of each type.
	/// </summary>
	public interface ITraversableHierarchicalObject
	{
		/// <summary>
		/// Gets the child at the given index among the children of the given type.
		/// </summary>
		ITraversableHierarchicalObject GetChild(int index, Type type);

		/// <summary>
		/// Gets the number of children of the given type.
		/// </summary>
		int GetChildCount(Type type);

		/// <summary>
		/// Gets the supported child type at the given index.
		/// </summary>
		Type GetSupportedChildType(int index);

		/// <summary>
		/// Gets the number of supported child types.
		/// </summary>
		int GetSupportedChildTypeCount();
	}
}
