using System;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// TreeGeneratorContinueEventArgs class. Used when generator.Continue event is raised.
	/// </summary>
	public class TreeGeneratorContinueEventArgs : EventArgs
	{
		#region Fields
		/// <summary>
		/// Indicates wether generation process should continue. If true, the generation will continue and 
		/// if false the generation will be stopped immeadiatelly (structure will remain as it was generated).
		/// </summary>
		public bool Continue;
		/// <summary>
		/// Node that will be generated, descendant nodes of which (CanContinue event will be raisen when this node is currently beeing 
		/// procesed) will be allowed or not to be generated depending on Continue property value.
		/// </summary>
		public readonly TreeNode Node;
		#endregion

		#region Constructor
		private TreeGeneratorContinueEventArgs()
		{
			Node = null;
			// Continue defaults to false here, but only the public constructor is reachable, and
			// it always takes the mode from the caller.
			Continue = false;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="node">Node associated with CanContinue event.</param>
		/// <param name="defaultContinueMode">Default Continue mode for generator. Indicates if generator should generate subtree unless otherwise specified.</param>
		public TreeGeneratorContinueEventArgs(TreeNode node, bool defaultContinueMode)
		{
			if(node == null)
				throw new ArgumentNullException("node");
			
			// A non-null node is required so Continue handlers always know which subtree they
			// decide on.
			Node = node;
			// The default lets generation proceed when no handler changes it, as
			// RaiseContinueEvent passes true.
			Continue = defaultContinueMode;
		}
		#endregion
	}
}
