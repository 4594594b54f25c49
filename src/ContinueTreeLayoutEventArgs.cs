namespace IxdaLio.DrariRix
{
	using System;
	using IxdaLio.DrariRix.Generator;

	/// <summary>
	///     This class is not documented in the user manual.
	/// </summary>
	public class ContinueTreeLayoutEventArgs : EventArgs
	{
		/// <summary>
		///     Used internally for "design mode" support.
		/// </summary>
		private ContinueTreeLayoutEventArgs()
		{
			Node = null;
			Continue = false;
		}

		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		/// <param name="node">node</param>
		/// <param name="defaultContinueMode">the default continue mode of the layout</param>
		public ContinueTreeLayoutEventArgs( TreeNode node, bool defaultContinueMode )
		{
			// The node is required; Continue defaults to the value chosen by the layout.
			if ( node == null )
			{
				throw new ArgumentNullException("node");
			}

			Node = node;
			Continue = defaultContinueMode;
		}

		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		public bool Continue;
		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		public readonly TreeNode Node;
	}
}
