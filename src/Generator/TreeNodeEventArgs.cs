using System;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// Tree node event arguments class. Provides data for events concerning tree nodes.
	/// </summary>
	public class TreeNodeEventArgs : EventArgs
	{
		#region Fields
		/// <summary>
		/// Node
		/// </summary>
		public readonly TreeNode Node;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="node">Node</param>
		public TreeNodeEventArgs(TreeNode node)
		{
			if(node == null)
				throw new ArgumentNullException("node");

			Node = node;
		}
		#endregion
	}
}
