using System;
using IxdaLio.DrariRix.Generator;
using IxdaLio.DrariRix;
using System.Collections;


namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Provides parameters for <see cref="GraphLayoutEngineBase.OnFinalizeLayout"/>.
	/// </summary>
	public class FinalizeGraphLayoutEventArgs : EventArgs
	{
		/// <summary>
		/// Specifies the <see cref="IxdaLio.DrariRix.Generator.Graph"/> class that contains the internal information about the elements in the container.
		/// </summary>
		public readonly Graph Graph;
		/// <summary>
		/// Specifies the new locations of the elements in the container where keys are <see cref="GraphNode"/> values from the graph and the value is <see cref="IxdaLio.DrariRix.Geometry2D.Point2D"/> object.
		/// </summary>
		public readonly Hashtable NodesLocation;

		/// <summary>
		/// Initializes a new instance of the FinalizeGraphLayoutEventArgs class.
		/// </summary>
		private FinalizeGraphLayoutEventArgs()
		{
			// Private constructor leaves both fields null; only the public constructor produces
			// usable arguments, and it rejects null for either field.
			Graph = null;
			NodesLocation = null;
		}
		/// <summary>
		/// Initializes a new instance of the FinalizeGraphLayoutEventArgs class.
		/// </summary>
		/// <param name="graph">The graph created by the layout engine.</param>
		/// <param name="nodesLocation">The hashtable containing the new locations (value) of the elements in the graph (key).</param>
		/// <exception cref="ArgumentNullException">The <paramref name="graph"/> parameter is null or 
		/// the <paramref name="nodesLocation"/> parameter is null.</exception>
		public FinalizeGraphLayoutEventArgs(Graph graph, Hashtable nodesLocation)
		{
			// Both arguments are checked before any field is assigned, so a failing call never
			// yields a half-filled instance.
			if (graph == null) throw new ArgumentNullException("graph");
			if (nodesLocation == null) throw new ArgumentNullException("nodesLocation");

			Graph = graph;
			NodesLocation = nodesLocation;
		}
	}
}
