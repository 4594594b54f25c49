using System;
using System.Collections;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// A collection of <see cref="Tree"/> objects (a forest)
	/// </summary>
	public class TreeCollection : CollectionBase
	{
		/// <summary>
		/// Adds a tree to the collection
		/// </summary>
		/// <param name="tree">The tree to add</param>
		/// <returns>The index of the tree</returns>
		public int Add(Tree tree)
		{
			return List.Add(tree);
		}
		/// <summary>
		/// Checks whether the collection contains the given tree
		/// </summary>
		public bool Contains(Tree tree)
		{
			return List.Contains(tree);
		}
		/// <summary>
		/// Copies the trees to an array
		/// </summary>
		public void CopyTo(Tree[] array, int index)
		{
			List.CopyTo(array, index);
		}
		/// <summary>
		/// Gets the index of the given tree
		/// </summary>
		public int IndexOf(Tree tree)
		{
			return List.IndexOf(tree);
		}
		/// <summary>
		/// Removes the given tree from the collection
		/// </summary>
		public void Remove(Tree tree)
		{
			if(List.Contains(tree))
				List.Remove(tree);
		}
		/// <summary>
		/// Only Tree objects are accepted
		/// </summary>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			if(!(value is Tree))
				throw new ArgumentException("TreeCollection accepts objects of type Tree only", "value");
		}
		/// <summary>
		/// Gets or sets the tree at the given index
		/// </summary>
		public Tree this[int index]
		{
			get { return (Tree)List[index]; }
			set { List[index] = value; }
		}
	}
}
