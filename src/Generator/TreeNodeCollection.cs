using System;
using System.Collections;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// The children of a <see cref="TreeNode"/>. Adding a node to the collection makes the owner
	/// its parent, and removing it detaches it, in step with <see cref="TreeNode.Parent"/>.
	/// </summary>
	public class TreeNodeCollection : CollectionBase
	{
		readonly TreeNode owner;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="owner">The node whose children the collection holds</param>
		public TreeNodeCollection(TreeNode owner)
		{
			if(owner == null)
				throw new ArgumentNullException("owner");

			this.owner = owner;
		}

		/// <summary>
		/// Adds a child node. The owner becomes the node's parent.
		/// </summary>
		/// <param name="node">The node to add</param>
		/// <returns>The index of the node</returns>
		public int Add(TreeNode node)
		{
			if(node == null)
				throw new ArgumentNullException("node");

			// The Parent setter moves the node here (calling Add again) and updates the trees.
			if(node.Parent != owner)
			{
				node.Parent = owner;
				return InnerList.IndexOf(node);
			}
			if(!InnerList.Contains(node))
				return InnerList.Add(node);
			return InnerList.IndexOf(node);
		}
		/// <summary>
		/// Checks whether the given node is a child in this collection
		/// </summary>
		public bool Contains(TreeNode node)
		{
			return InnerList.Contains(node);
		}
		/// <summary>
		/// Copies the nodes to an array
		/// </summary>
		public void CopyTo(TreeNode[] array, int index)
		{
			InnerList.CopyTo(array, index);
		}
		/// <summary>
		/// Gets the index of the given child node
		/// </summary>
		public int IndexOf(TreeNode node)
		{
			return InnerList.IndexOf(node);
		}
		/// <summary>
		/// Removes a node from the list. The <see cref="TreeNode.Parent"/> setter calls this while
		/// it moves the node and updates the trees itself; to detach a node, set its Parent.
		/// </summary>
		/// <param name="node">The node to remove</param>
		public void Remove(TreeNode node)
		{
			InnerList.Remove(node);
		}
		/// <summary>
		/// Sorts the children
		/// </summary>
		/// <param name="comparer">Comparer of TreeNode objects</param>
		public void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
		}
		/// <summary>
		/// Makes the owner the parent of a node inserted through the IList interface
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			TreeNode node = (TreeNode)value;
			if(node.Parent != owner)
				node.Parent = owner;
		}
		/// <summary>
		/// Detaches the removed node from the owner
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			TreeNode node = (TreeNode)value;
			if(node.Parent == owner)
				node.Parent = null;
		}
		/// <summary>
		/// Detaches all the cleared nodes from the owner
		/// </summary>
		protected override void OnClear()
		{
			base.OnClear();
			// The Parent setter takes each node out of this list and out of the tree.
			foreach(TreeNode node in new ArrayList(InnerList))
				node.Parent = null;
		}
		/// <summary>
		/// Only TreeNode objects are accepted
		/// </summary>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			if(!(value is TreeNode))
				throw new ArgumentException("TreeNodeCollection accepts objects of type TreeNode only", "value");
		}
		/// <summary>
		/// Gets the child node at the given index
		/// </summary>
		public TreeNode this[int index]
		{
			get { return (TreeNode)InnerList[index]; }
		}
	}
}
