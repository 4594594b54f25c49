using System;
using IxdaLio.DrariRix.Generator;
using IxdaLio.DrariRix;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;
using System.Collections;
using System.ComponentModel;


namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Performs layout of the elements in the Page/ElementContainer using a Flow Chart algorithm.
	/// </summary>
	public class FlowChartLayoutEngine : LayeredGraphLayoutEngine, ILayoutEngine
	{
		/// <summary>
		/// Initializes a new instance of the FlowChartLayoutEngine class.
		/// </summary>
		protected FlowChartLayoutEngine() : base() {}
		/// <summary>
		/// Initializes a new instance of the FlowChartLayoutEngine class.
		/// </summary>
		/// <param name="container">The container that supports layout through this layout engine.</param>
		public FlowChartLayoutEngine(IElementContainer container) : base(container) {}
		/// <summary>
		/// Initializes a new instance of the FlowChartLayoutEngine class.
		/// </summary>
		/// <param name="archive">The archive containing serialization information for the layout engine.</param>
		[Description("Constructor.")]
		protected FlowChartLayoutEngine(StructuredDeserializationArchive archive) : base(archive) {}

		/// <summary>
		/// See base class.
		/// </summary>
		protected override GraphLayerCollection AssignLayers(Graph graph)
		{
			GraphLayerCollection layers = new GraphLayerCollection();
			//
			GraphNodeCollection candidateNodes = graph.GetSourceNodes();
			// Maps each node to the index its layer will get in "layers"; a node present here is
			// already placed and must not be placed again.
			Hashtable nodeToLayerIndex = new Hashtable();	// GraphNode, int
			//
			while (candidateNodes.Count > 0)
			{
				GraphLayer layer = new GraphLayer();
				// Collects the next layer's candidates: targets whose every incoming source has
				// already been placed.
				GraphNodeCollection tempCandidateNodes = new GraphNodeCollection(false);
				//
				bool insertAfterProgenitor = false;
				// Records, for a node pulled onto the current layer, the same-layer source it
				// follows; used to insert it right after that source on the repeat pass.
				Hashtable nodeToProgenitor = new Hashtable();	// GraphNode, GraphNode
				// Each source may pull at most one target onto its own layer; this blocks a second
				// one.
				Hashtable progenitorToAssociate = new Hashtable();	// GraphNode, GraphNode
				bool repeat = true;
				while (repeat)
				{
					//
					// Include qualified nodes in layer
					//
					for (int index = 0; index < candidateNodes.Count; index++)
					{
						GraphNode candidateNode = candidateNodes[index];
						if (!nodeToLayerIndex.Contains(candidateNode))
						{
							// On the repeat pass, nodes pulled onto this layer are re-placed right
							// after their progenitor so connected pairs sit next to each other.
							if (insertAfterProgenitor)
							{
								GraphNode progenitor = nodeToProgenitor[candidateNode] as GraphNode;
								int insertIndex = layer.IndexOf(progenitor) + 1;
								layer.Insert(insertIndex, candidateNode);
							}
							else
							{
								layer.Add(candidateNode);
							}
							// The layer index is layers.Count because the current layer is
							// appended only after this loop ends.
							nodeToLayerIndex[candidateNode] = layers.Count;
						}
						//
						foreach (GraphNode targetNode in candidateNode.OutgoingConnections)
						{
							//
							// Check state of target node and determine if it can be included in the same layer
							//
							if (!tempCandidateNodes.Contains(targetNode))
							{
								bool targetOnLowerLayer = true;
								foreach (GraphNode sourceNode in targetNode.IncomingConnections)
								{
									// check that the incoming node was already assigned to a layer
									if (!nodeToLayerIndex.Contains(sourceNode))
									{
										targetOnLowerLayer = false;
										break;
									}
								}
								// A target with any source still unplaced waits; it becomes a
								// candidate on a later layer once all its sources are placed.
								if (targetOnLowerLayer) tempCandidateNodes.Add(targetNode);
							}
						} // for each outgoing connection
					} // for each source node
					repeat = false;
					//
					// Special case:
					// Iterate over the candidate nodes to see if there is a connection between nodes on the same layer.
					// If yes, add target node to current layer after the source and associate the two.
					//
					if (AllowConnectedElementsOnSameLayer && !insertAfterProgenitor)
					{
						candidateNodes.Clear();
						// Walks backwards so RemoveAt(candidateIndex) does not shift entries not
						// yet visited.
						for (int candidateIndex = tempCandidateNodes.Count - 1; candidateIndex >= 0; candidateIndex--)
						{
							GraphNode candidateNode = tempCandidateNodes[candidateIndex];
							//
							bool includeNodeOnThisLayer = false;
							int nodesFromThisLayer = 0;
							GraphNode sourceNodeFromThisLayer = null;
							foreach (GraphNode sourceNode in candidateNode.IncomingConnections)
							{
								if (layer.Contains(sourceNode))
								{
									// A source with only one outgoing edge keeps its target on the
									// next layer, so single chains still flow downwards.
									if (sourceNode.OutgoingConnections.Count == 1)
									{
										includeNodeOnThisLayer = false;
										break;
									}
									if (progenitorToAssociate.Contains(sourceNode))
									{
										includeNodeOnThisLayer = false;
										break;
									}
									nodesFromThisLayer++;
									if (nodesFromThisLayer == 1)
									{
										includeNodeOnThisLayer = true;
										sourceNodeFromThisLayer = sourceNode;
									}
									else if (nodesFromThisLayer > 1)
									{
										// A target fed by two or more sources on this layer cannot
										// follow a single progenitor, so it stays for the next
										// layer.
										includeNodeOnThisLayer = false;
										break;
									}
								}
							} // foreach source node
							//
							if (includeNodeOnThisLayer)
							{
								layer.Add(candidateNode);
								nodeToLayerIndex[candidateNode] = layers.Count;
								// Pulled nodes become the candidates of one more pass so their own
								// outgoing targets are examined as well.
								candidateNodes.Insert(0, candidateNode);
								tempCandidateNodes.RemoveAt(candidateIndex);
								nodeToProgenitor[candidateNode] = sourceNodeFromThisLayer;
								progenitorToAssociate[sourceNodeFromThisLayer] = candidateNode;
							}
						}
						// The special case runs at most once per layer, because
						// insertAfterProgenitor is now true; the loop repeats only if some node
						// was pulled.
						repeat = (candidateNodes.Count > 0);
						insertAfterProgenitor = true;
					}
				} // while (repeat)
				//
				if (layer.Count > 0) layers.Add(layer);
				// Unplaced candidates carry over; the outer loop ends when a layer yields no
				// further candidates.
				candidateNodes = tempCandidateNodes;
			} // while (candidateNodes.Count > 0)
			//
			return layers;
		}

		/// <summary>
		/// See base class.
		/// </summary>
		protected override void CloneInternals(ILayoutEngine shallowCopy)
		{
			base.CloneInternals(shallowCopy);
		}

		/// <summary>
		/// See base class.
		/// </summary>
		protected override void ConvertToAcyclicGraph(Graph graph, out GraphEdgeCollection reversedEdges, out GraphEdgeCollection removedDirectCycleEdges)
		{
			base.ConvertToAcyclicGraph(graph, out reversedEdges, out removedDirectCycleEdges);
			foreach (GraphEdge reversedEdge in reversedEdges)
			{
				// Reversed edges are dropped from the graph rather than kept reversed, so they
				// take no part in layering; RestoreGraph adds them back afterwards.
				graph.RemoveEdge(reversedEdge.Source, reversedEdge.Sink);
			}
		}

		/// <summary>
		/// See base class.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize(archive);
			// The version must match the one written in Serialize, after the base data.
			archive.ReadVersion(1, 0, 0, 0);
		}

		/// <summary>
		/// See base class.
		/// </summary>
		protected override void RestoreGraph(Graph graph, GraphEdgeCollection reversedEdges, GraphEdgeCollection removedDirectCycleEdges, GraphNodeCollection dummyNodes, GraphEdgeCollection replacedEdges)
		{
			//
			// Restore main graph
			//
			base.RestoreGraph(graph, reversedEdges, removedDirectCycleEdges, dummyNodes, replacedEdges);
			//
			// Reversed edges
			//
			foreach (GraphEdge reversedEdge in reversedEdges)
			{
				// Puts back the edges removed in ConvertToAcyclicGraph, after the base class has
				// restored the rest of the graph.
				graph.AddEdge(reversedEdge);
			}
		}

		/// <summary>
		/// See base class.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize(archive);
			// Written after the base data; Deserialize reads it in the same order.
			archive.WriteVersion(1, 0, 0, 0);
		}

		/// <summary>
		/// See base class.
		/// </summary>
		[Browsable(false)]
		public override string Description { get { return "Flow Chart layout engine"; } }
		/// <summary>
		/// See base class.
		/// </summary>
		[Browsable(false)]
		public override string Name { get { return "Flowchart"; } }
	}
}
