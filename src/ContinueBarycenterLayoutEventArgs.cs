namespace IxdaLio.DrariRix
{
	using System;
	using System.Collections;
	using IxdaLio.DrariRix.Generator;

	/// <summary>
	///     This class is not documented in the user manual.
	/// </summary>
	public class ContinueBarycenterLayoutEventArgs : EventArgs
	{
		/// <summary>
		///     Used internally for "design mode" support.
		/// </summary>
		private ContinueBarycenterLayoutEventArgs()
		{
			// This constructor leaves every reference null and is private, so public callers
			// always go through the checked constructor.
			Graph = null;
			FixedNodes = null;
			FreeNodes = null;
			Continue = false;
		}

		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		/// <param name="graph">The graph being laid out.</param>
		/// <param name="fixedNodes">nodes that are not moved during the layout process</param>
		/// <param name="freeNodes">nodes that are moved during the layout process</param>
		/// <param name="defaultContinueMode">the default continue mode of the layout</param>
		public ContinueBarycenterLayoutEventArgs( Graph graph, Hashtable fixedNodes, Hashtable freeNodes, bool defaultContinueMode )
		{
			// Graph and both node tables are required, so a handler can read them without null
			// checks.
			if ( graph == null )
			{
				throw new ArgumentNullException("graph");
			}

			if ( fixedNodes == null )
			{
				throw new ArgumentNullException("fixedNodes");
			}

			if ( freeNodes == null )
			{
				throw new ArgumentNullException("freeNodes");
			}

			Graph = graph;
			FixedNodes = fixedNodes;
			FreeNodes = freeNodes;
			// Continue starts at the layout's default, and a handler overrides it by assigning the
			// field.
			Continue = defaultContinueMode;
		}

		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		public bool Continue;
		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		public readonly Hashtable FixedNodes;
		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		public readonly Hashtable FreeNodes;
		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		public readonly Graph Graph;
	}
}
