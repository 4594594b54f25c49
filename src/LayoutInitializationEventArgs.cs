/*
 * Event argument classes passed when a barycenter, layered or spring graph layout starts, each
 * carrying the graph and the data that layout works from. The public constructors reject a null
 * graph and a null companion collection and store both as given. The private parameterless
 * constructors set everything to null or empty.
 */
using System;
using System.Collections;
using IxdaLio.DrariRix.Generator;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix {
	public class InitializeBarycenterLayoutEventArgs: EventArgs {
		public readonly GraphNodeCollection FixedNodes;
		public readonly Graph Graph;
		/// <summary>
		/// Not readonly, unlike the other fields, so the layout area can be reassigned after
		/// construction; an empty rectangle is accepted.
		/// </summary>
		public Rectangle2D LayoutArea;

		private InitializeBarycenterLayoutEventArgs() {
			this.Graph = null;
			this.FixedNodes = null;
			this.LayoutArea = Rectangle2D.Empty;
		}

		public InitializeBarycenterLayoutEventArgs(Graph graph, GraphNodeCollection fixedNodes, Rectangle2D layoutArea) {
			if (graph == null) throw new ArgumentNullException("graph");
			if (fixedNodes == null) throw new ArgumentNullException("fixedNodes");

			this.Graph = graph;
			this.FixedNodes = fixedNodes;
			this.LayoutArea = layoutArea;
		}
	}

	/// <summary>
	/// Passed when a layered graph layout starts: the graph and its layers. Both arguments are required.
	/// </summary>
	public class InitializeLayeredGraphLayoutEventArgs: EventArgs {
		public readonly Graph Graph;
		public readonly GraphLayerCollection Layers;

		private InitializeLayeredGraphLayoutEventArgs() {
			this.Graph = null;
			this.Layers = null;
		}

		public InitializeLayeredGraphLayoutEventArgs(Graph graph, GraphLayerCollection layers) {
			if (graph == null) throw new ArgumentNullException("graph");
			if (layers == null) throw new ArgumentNullException("layers");

			this.Graph = graph;
			this.Layers = layers;
		}
	}

	public class InitializeSpringLayoutEventArgs: EventArgs {
		public readonly Graph Graph;
		public readonly Hashtable NodesLocation;
		
		private InitializeSpringLayoutEventArgs() {
			this.Graph = null;
			this.NodesLocation = null;
		}

		/// <summary>
		/// The hashtable of node locations is stored as given, not copied.
		/// </summary>
		public InitializeSpringLayoutEventArgs(Graph graph, Hashtable nodesLocation) {
			if (graph == null) throw new ArgumentNullException("graph");
			if (nodesLocation == null) throw new ArgumentNullException("nodesLocation");

			this.Graph = graph;
			this.NodesLocation = nodesLocation;
		}
	}
}
