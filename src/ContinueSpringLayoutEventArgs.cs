namespace IxdaLio.DrariRix
{
	using System;
	using System.Collections;
	using System.Drawing;
	using IxdaLio.DrariRix.Generator;

	/// <summary>
	///     This class is not documented in the user manual.
	/// </summary>
	public class ContinueSpringLayoutEventArgs : EventArgs
	{
		/// <summary>
		///     Used internally for "design mode" support.
		/// </summary>
		private ContinueSpringLayoutEventArgs()
		{
			Graph = null;
			NodesLocation = null;
			OverallForces = PointF.Empty;
			NodesForces = null;
			IterationCount = 0;
			Continue = false;
		}

		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		/// <param name="graph">The graph being laid out.</param>
		/// <param name="nodesLocation">nodes' locations</param>
		/// <param name="overallForces">overall forces in the graph</param>
		/// <param name="nodesForces">nodes' forces</param>
		/// <param name="iterationCount">iteration count</param>
		/// <param name="defaultContinueMode">the default continue mode of the layout</param>
		public ContinueSpringLayoutEventArgs( Graph graph, Hashtable nodesLocation, PointF overallForces, Hashtable nodesForces, int iterationCount, bool defaultContinueMode )
		{
			// overallForces is a PointF value type and iterationCount an int, so only the three
			// references are checked.
			if ( graph == null )
			{
				throw new ArgumentNullException("graph");
			}
			if ( nodesLocation == null )
			{
				throw new ArgumentNullException("nodesLocation");
			}
			if ( nodesForces == null )
			{
				throw new ArgumentNullException("nodesForces");
			}

			Graph = graph;
			NodesLocation = nodesLocation;
			OverallForces = overallForces;
			NodesForces = nodesForces;
			// IterationCount is passed through as given, with no range check.
			IterationCount = iterationCount;
			// Handlers change Continue to decide whether the spring layout runs another iteration;
			// the other fields are read-only snapshots.
			Continue = defaultContinueMode;
		}

		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		public bool Continue;
		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		public readonly Graph Graph;
		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		public readonly int IterationCount;
		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		public readonly Hashtable NodesForces;
		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		public readonly Hashtable NodesLocation;
		/// <summary>
		///     This class is not documented in the user manual.
		/// </summary>
		public readonly PointF OverallForces;
	}
}
