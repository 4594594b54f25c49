namespace IxdaLio.DrariRix.Generator {
 using System;
 using System.ComponentModel;
 using System.Windows.Forms;
 using System.Xml.Serialization;
 using System.Collections;

 /// <summary>
 /// Represents a directed graph. Includes advanced algorithms for analyzing graphs.
 /// </summary>
 public class Graph : CollectionBase, ICloneable, IDisposable {

  Cache cache;
  ArrayList clearedNodes = null;
  bool disposed = false;
  Hashtable edgesByID = new Hashtable();
  int edgeCount = 0;
  Hashtable nodesByID = new Hashtable();

  /// <summary>
  /// Adds a node to the graph.
  /// </summary>
  /// <param name="node">Node.</param>
  public void Add(GraphNode node) {
   if (!this.Contains(node)) {
    this.List.Add(node);
   }
  }

  /// <summary>
  /// Adds an edge to the graph.
  /// </summary>
  /// <param name="edge">Edge.</param>
  public void AddEdge(GraphEdge edge) {
   if (edge == null) {
    throw new ArgumentNullException("edge");
   }
   if (edge.Graph != this) {
    throw new ArgumentException("Cannot add edge - its source and sink nodes do not belong to this graph", "edge");
   }
   GraphNodeCollection outgoingConnections = edge.Source.OutgoingConnections;
   // An edge that already exists is ignored. The graph keeps at most one edge per direction
   // between two nodes, and edgeCount only grows when a new sink is actually added.
   if (!outgoingConnections.Contains(edge.Sink)) {
    // notifyGraph is switched off around the Add. The collection therefore does not report back to
    // the graph while this method updates edgesByID, edgeCount and the cache itself. It is
    // switched on again straight after.
    outgoingConnections.notifyGraph = false;
    outgoingConnections.Add(edge.Sink);
    outgoingConnections.notifyGraph = true;
    int edgeID = GetEdgeID(edge.Source, edge.Sink);
    // The edge object is stored under its direction-specific ID. Clone, the tree builders and
    // ReverseAllEdges look it up there to carry over its element, text, data and custom
    // properties.
    this.edgesByID[edgeID] = edge;
    this.edgeCount++;
    this.OnAddEdge(edge.Source, edge.Sink);
   }
  }

  /// <summary>
  /// Adds an edge between the source and sink nodes to the graph
  /// </summary>
  /// <param name="source">Source node.</param>
  /// <param name="sink">Sink node.</param>
  public void AddEdge(GraphNode source, GraphNode sink) {
   if (source == null) {
    throw new ArgumentNullException("source");
   }
   if (source.Graph != this) {
    throw new ArgumentException("Cannot add edge - given source node does not belong to this graph", "source");
   }
   if (sink == null) {
    throw new ArgumentNullException("sink");
   }
   if (sink.Graph != this) {
    throw new ArgumentException("Cannot add edge - given sink node does not belong to this graph", "sink");
   }
   GraphNodeCollection outgoingConnections = source.OutgoingConnections;
   // This overload records the connection only and stores no GraphEdge object. Later lookups then
   // find no entry in edgesByID, and callers such as Clone and GetEdge fall back to creating a
   // bare edge.
   if (!outgoingConnections.Contains(sink)) {
                outgoingConnections.notifyGraph = false;
                outgoingConnections.Add(sink);
                outgoingConnections.notifyGraph = true;
                this.edgeCount++;
                this.OnAddEdge(source, sink);
   }
  }

  /// <summary>
  /// Adds the elements of a collection to the end of the graph.
  /// </summary>
  /// <param name="collection">GraphNode or descendants.</param>
  public void AddRange(ICollection collection) {
   if (collection == null) {
    throw new ArgumentNullException("collection");
   }
   foreach (object obj in collection) {
    this.List.Add(obj);
   }
  }

  /// <summary>
  /// Creates a GraphNodeCollection with nodes sorted as the algorithm for acyclic graph layering requires and assigns them to GraphLayers
  /// </summary>
  /// <param name="nodesPerLayerLimit">Defines the maximum number of nodes for each layer</param>
  /// <param name="allowConnectedNodesOnSameLayer">Defines whether connected nodes are allowed to be placed on the same layer</param>
  /// <returns>GraphLayerCollection collection that contains GraphLayers of the acyclic graph</returns>
  public GraphLayerCollection AssignLayers(MaxLimit nodesPerLayerLimit, bool allowConnectedNodesOnSameLayer) {
   // Layering needs a topological order. The IsAcyclic check runs before any node is labelled, so
   // a cyclic graph never gets a partial set of "LabelForLayering" properties.
   if (!this.IsAcyclic) {
    throw new Exception("AssignLayers method can be called only for directed acyclic graph");
   }
   int labelIndex = 0;
   bool repeatAtSameLevel = true;
   bool exitRepeatAtSameLevel = false;
   int rootNodeCount = 0;
   int sinkNodeCount = 0;
   // The labelling runs in three phases. The first pass labels every root, meaning every node with
   // no incoming connections. The following passes label nodes whose predecessors are all
   // labelled, and they skip nodes with no outgoing connections. Once a pass labels nothing, one
   // last pass labels everything still unlabelled and counts those nodes as sinks.
   while (true) {
    // Local flag to check whether something happened at the current iteration
    bool fDidSomething = false;
    foreach (GraphNode node in this) {
     if (node.CustomProperties.HasPropertyValue("LabelForLayering")) {
      continue;
     }
     bool requirementsFullfilled = true;
     if (repeatAtSameLevel) {
      // Check for root nodes
      requirementsFullfilled = node.IncomingConnections.Count == 0;
     } else if (exitRepeatAtSameLevel) {
      // Exit directly
      requirementsFullfilled = true;
     } else {
      // Check for sink nodes and nodes with no labels among successors
      if (node.OutgoingConnections.Count == 0) {
       requirementsFullfilled = false;
      } else {
       foreach (object obj in node.IncomingConnections) {
        GraphNode predecessor = (GraphNode) obj;
        if (!predecessor.CustomProperties.HasPropertyValue("LabelForLayering")) {
         requirementsFullfilled = false;
         break;
        }
       }
      }
     }
     if (requirementsFullfilled) {
      // Label the verticle
      node.CustomProperties["LabelForLayering"] = labelIndex;
      labelIndex ++;
      fDidSomething = true;
      if (repeatAtSameLevel) {
       // 1st requirement (plus we use the counter)
       rootNodeCount ++;
      } else if (exitRepeatAtSameLevel) {
       // 2nd requirement (plus we use the counter)
       sinkNodeCount ++;
      }
     }
    }
    // The loop ends only after the final pass that labels all remaining nodes. By then every node
    // carries a label, which the array fill below relies on.
    if (exitRepeatAtSameLevel) {
     break;
    } else {
     // repeatAtSameLevel is true only for the very first pass. After it, only the predecessor rule
     // or the final pass applies.
     repeatAtSameLevel = false;
     if (!fDidSomething) {
      exitRepeatAtSameLevel = true;
     }
    }
   }
   // Create the node collection with nodes sorted as the algorithm requires
   GraphNode[] graphNodeArray = new GraphNode[this.Count];
   foreach (GraphNode graphNode in this) {
    int labeledNodeIndex = (int) graphNode.CustomProperties["LabelForLayering"];
    // The nodes are reenumerated in a reverse order
    graphNode.CustomProperties.Remove("LabelForLayering");
    // Labels run from 0 to Count-1 with no gaps, so this reverses the order. For example, with 5
    // nodes, label 0 goes to slot 4 and label 4 goes to slot 0. Roots end up at the tail of the
    // array and the last-labelled sinks at the head.
    graphNodeArray[this.Count - labeledNodeIndex - 1] = graphNode;
   }
   GraphNodeCollection sortedNodes = new GraphNodeCollection(false);
   sortedNodes.AddRange(graphNodeArray);
   /* Create GraphLayerCollection using the sortedNodes node collection
      taking into account the additional parameters */
   int limit = 0;
   bool unlimited = nodesPerLayerLimit == MaxLimit.NoLimit;
   if (unlimited) {
    // Calculate the maximum number of nodes
    int minimalNodeCount = this.Count - rootNodeCount - sinkNodeCount;
    if (minimalNodeCount > 0) {
     limit = (int)Math.Ceiling(Math.Sqrt(minimalNodeCount));
    }
    limit = Math.Max(Math.Max(limit, rootNodeCount), sinkNodeCount);
   }
   else {
    limit = nodesPerLayerLimit.Value;
   }
   GraphLayerCollection layers = new GraphLayerCollection();
   Hashtable nodeLayerTable = new Hashtable();
   // In the unlimited case, the sinks (the first sinkNodeCount entries of the reversed order) form
   // the leading layer. The roots (the last rootNodeCount entries) form the trailing layer, which
   // is inserted at index 0. The middle layers are then inserted at index 1, between these two.
   if (unlimited) {
    GraphLayer leadingLayer = new GraphLayer();
    for (int i = sinkNodeCount-1; i >= 0; i--) {
     GraphNode node = sortedNodes[i];
     ((IList) leadingLayer).Insert(0,node);
     nodeLayerTable[node] = leadingLayer;
     sortedNodes.RemoveAt(i);
    }
    layers.Add(leadingLayer);
    GraphLayer trailingLayer = new GraphLayer();
    for (int i = sortedNodes.Count-1, iTo = sortedNodes.Count - rootNodeCount; i >= iTo; i--) {
     GraphNode node = sortedNodes[i];
     ((IList) trailingLayer).Insert(0,node);
     nodeLayerTable[node] = trailingLayer;
     sortedNodes.RemoveAt(i);
    }
    layers.Insert(0,trailingLayer);
   }
   GraphLayer currentLayer = null;
   while (sortedNodes.Count > 0) {
    bool foundNode = false;
    for (int i = 0; i < sortedNodes.Count; i++) {
     GraphNode node = sortedNodes[i];
     bool nodePossibleInThisLayer = true;
     GraphNode sameLayerSuccessor = null;
     // check for successors in current layer
     foreach (GraphNode successor in node.OutgoingConnections) {
      // A node may not join the current layer if any successor has no layer yet. Because layers
      // are filled from the sink side, this keeps every edge pointing toward a layer that has
      // already been placed. A successor that is already in the current layer also blocks the
      // node, unless same-layer connections are allowed and this is the node's first such
      // successor among several outgoing ones.
      if (!nodeLayerTable.Contains(successor) || (!allowConnectedNodesOnSameLayer || sameLayerSuccessor != null || node.OutgoingConnections.Count == 1) && currentLayer != null && ((IList) currentLayer).Contains(successor)) {
       // if allowConnectedNodesOnSameLayer == false the finding of a successor in the current layer prohibits this node to be added on current layer
       nodePossibleInThisLayer = false;
       break;
      }
      if (allowConnectedNodesOnSameLayer && currentLayer != null && ((IList) currentLayer).Contains(successor)) {
       // A same-layer successor with more than one incoming connection would need several
       // neighbours next to it, so the node is pushed to a later layer instead.
       if (successor.IncomingConnections.Count > 1) {
       nodePossibleInThisLayer = false;
       break;
       }
       sameLayerSuccessor = successor;
      }
     }
     if (nodePossibleInThisLayer) {
      if (currentLayer == null) {
       currentLayer = new GraphLayer();
      }
      // When the node has a same-layer successor, the node is inserted directly before it in the
      // layer. Otherwise it goes to the front of the layer.
      int index = sameLayerSuccessor == null ? 0 : ((IList) currentLayer).IndexOf(sameLayerSuccessor);
      ((IList) currentLayer).Insert(index, node);
      nodeLayerTable[node] = currentLayer;
      sortedNodes.RemoveAt(i);
      // A layer is closed when it reaches the limit or when the last node has been placed. It goes
      // in at index 1 (unlimited) or 0 (limited), so earlier-closed layers move toward the end of
      // the collection.
      if (currentLayer.Count == limit || sortedNodes.Count == 0) {
       layers.Insert(unlimited ? 1 : 0, currentLayer);
       currentLayer = null;
      }
      foundNode = true;
      break;
     }
    }
    // Start the new graph layer if no suitable node was found
    if (!foundNode && nodeLayerTable.Count < this.Count) {
     layers.Insert(unlimited ? 1 : 0, currentLayer);
     currentLayer = null;
    }
   }

   return layers;
  }

  /// <summary>
  /// Checks whether a graph is acyclic
  /// </summary>
  /// <returns>True if the graph is acyclic. Otherwise false</returns>
  protected virtual bool CheckAcyclic() {
   // The test removes nodes from a clone, so this graph is never changed. The using block disposes
   // the clone on both return paths.
   Graph clonedGraph = this.Clone() as Graph;
   using (clonedGraph) {
    while (clonedGraph.Count > 0) {
     // Local flag to check whether al least one sink node was found
     bool succeed = false;
     // Each sweep removes every node that has no outgoing connections. If a sweep removes nothing
     // while nodes remain, every remaining node has a successor, so a cycle exists. The loop runs
     // backwards so that RemoveAt does not shift the unvisited indices.
     for (int i = clonedGraph.Count-1; i >= 0; i--) {
      GraphNode node = clonedGraph[i];
      if (node.OutgoingConnections.Count == 0) {
       clonedGraph.RemoveAt(i);
       succeed = true;
      }
     }
     if (!succeed) {
      return false;
     }
    }
    return clonedGraph.Count == 0;
   }
  }

  /// <summary>
  /// Checks if the graph is biconnected
  /// </summary>
  /// <returns>True if the graph is biconnected. Otherwise false</returns>
  protected virtual bool CheckBiconnected() {
   // Graphs with 0 or 1 nodes count as biconnected.
   if (this.Count > 1) {
    if (!this.IsConnected) {
     return false;
    }
    TreeNode rootNode = new TreeNode(this[0]);
    Tree tree = new Tree(rootNode);
    using (tree) {
     this.PopulateCheckBiconnectedTree(tree, rootNode);
     // In the DFS tree, a root with more than one child is an articulation point.
     if (rootNode.Children.Count > 1) {
      return false;
     }
     foreach (TreeNode node in tree.Nodes) {
      if (node != rootNode) {
       int number = (int) node.CustomProperties["SearchOrder"];
       foreach (TreeNode childNode in node.Children) {
        // A non-root node is an articulation point when some child's lowest reachable search order
        // (BackTrack) is not above the node's own search order.
        if ((int) childNode.CustomProperties["BackTrack"] >= number) {
         return false;
        }
       }
      }
     }
    }
   }
   return true;
  }

  /// <summary>
  /// Checks if the graph is bipartite
  /// </summary>
  /// <returns>True if the graph is bipartite. Otherwise false</returns>
  protected virtual bool CheckBipartite() {
   // A 2-node-only and 1-edge-only graphs can be considered as bipartite are bipartite
   if (this.Count <= 2) {
    return true;
   }
   if (this.EdgeCount <= 1) {
    return true;
   }
   bool bipartite = true;
   GraphCollection connectedGraphs = this.ExtractConnectedGraphs();
   // The components come from ExtractConnectedGraphs as fresh graphs. The finally block disposes
   // them even when an odd cycle returns false early.
   try {
    foreach (Graph connectedGraph in connectedGraphs) {
     int current = 0;
     TreeNode rootNode = new TreeNode(connectedGraph[0]);
     Tree tree = new Tree(rootNode);
     using (tree) {
      if (!connectedGraph.PopulateCheckBipartiteTree(tree, rootNode, current)) {
       return false;
      }
     }
    }
    return bipartite;
   }
   finally {
    foreach (Graph connectedGraph in connectedGraphs) {
     connectedGraph.Dispose();
    }
   }
  }

  /// <summary>
  /// Checks if the graph is connected
  /// </summary>
  /// <returns>True if the graph is connected. Otherwise false</returns>
  protected virtual bool CheckConnected() {
   if (this.Count <= 1) {
    return true;
   }
   return this[0].VisitNodes().Length == this.Count;
  }

  /// <summary>
  /// Checks if the graph is planar
  /// </summary>
  /// <returns>True if the graph is planar. Otherwise false</returns>
  protected virtual bool CheckPlanar() {
   bool planar = true;
   GraphCollection bicomponents = this.ExtractBiconnectedGraphs();
   try {
    foreach (Graph bicomponent in bicomponents) {

     // Skip zero- and one-edge graphs
     if (!(bicomponent.Count == 2 && bicomponent.EdgeCount == 1)) {

      // Check the Euler criterion
      if (bicomponent.Count * 3 - 6 < bicomponent.EdgeCount) {
       return false;
      }
      GraphCollection cycleComponents;
      GraphNode[] separatingCycle = bicomponent.GetSeparatingCycle(out cycleComponents);
      bool fPlanar = true;
      if (separatingCycle != null) {
       fPlanar = bicomponent.CheckPlanar(separatingCycle, cycleComponents);
      }
      // The cycle pieces are disposed here whether or not the recursive check failed. They are
      // separate from the bicomponents disposed in finally.
      foreach (Graph cycleComponent in cycleComponents) {
       cycleComponent.Dispose();
      }
      if (!fPlanar) {
       return false;
      }
     }
    }
    return planar;
   }
   finally {
    foreach (Graph bicomponent in bicomponents) {
     bicomponent.Dispose();
    }
   }
  }

  /// <remarks>Algorithm connects cycle pieces (paths having only their end nodes in the cycle) with their destinations in the cycle and all the cycle nodes in the order
  /// they appear in the cycle in a clone of the graph given and calulates whether the graph built is planar if all the cycle pieces are forced to be planted inside
  /// the cycle. Then it creates a graph where the cycle pieces are the nodes connected with edges only if their destinations alternate in the cycle. It calculates
  /// whether the new graph built on cycle pieces is bipartite and returns the result. If none of the graphs built is nonplanar then the graph is planar an we return
  /// <b>true</b>. If one of the graphs built is nonplanar, we return <b>false</b></remarks>
  private bool CheckPlanar(GraphNode[] separatingCycle, GraphCollection pieces) {
   Hashtable cycleNodes = new Hashtable (separatingCycle.Length);
   for (int i = 0; i < separatingCycle.Length; i++) {
    GraphNode cycleNode = separatingCycle[i];
    cycleNodes[cycleNode.ID] = i;
   }
   foreach (Graph piece in pieces) {
    // Skip 1-path graphs (having nodes only in the cycle)
    if (!piece.IsPath) {
     // Each piece that is not a plain path is tested on a clone that also contains the whole
     // cycle. The original edge directions come from this graph through HasEdge. If any such clone
     // is non-planar, the whole graph is reported as non-planar.
     Graph graph = piece.Clone () as Graph;
     for (int i = 0; i < separatingCycle.Length; i++) {
      GraphNode cycleLeadNode = separatingCycle[i];
      // The node following the last one is the first node of the cycle, since the cycle is closed
      GraphNode cycleTrailNode = i == separatingCycle.Length - 1 ? separatingCycle[0] : separatingCycle[i + 1];
      // Add all the cycle nodes in the piece
      if (i == 0 && !graph.ContainsNodeID(cycleLeadNode.ID)) {
       graph.Add(this.CloneNode(cycleLeadNode));
      }
      if (!graph.ContainsNodeID(cycleTrailNode.ID)) {
       graph.Add(this.CloneNode(cycleTrailNode));
      }
      // Connect cycle pieces with their destinations in the cycle
      // Find the direction of the edges
      GraphEdge edge = null;
      if (this.HasEdge(this[cycleLeadNode.ID], this[cycleTrailNode.ID])) {
       edge = new GraphEdge(graph[cycleLeadNode.ID], graph[cycleTrailNode.ID]);
      }
      else {
       edge = new GraphEdge(graph[cycleTrailNode.ID], graph[cycleLeadNode.ID]);
      }
      graph.AddEdge(edge);
     }
     bool planar = graph.CheckPlanar();
     graph.Dispose();
     if (!planar) {
      return false;
     }
    }
   }
   // Connect cycle pieces
   Graph cyclePiecesGraph = new Graph ();
   Hashtable hashedPieceNodes = new Hashtable (pieces.Count);
   foreach (Graph piece in pieces) {
    // The SortedList keeps the cycle positions of each piece in ascending order. Key and value are
    // both the position, so GetByIndex(0) and GetByIndex(Count-1) are the lowest and highest
    // positions the piece touches.
    SortedList cycleNodePositions = new SortedList ();
    foreach (GraphNode node in piece) {
     if (cycleNodes.Contains(node.ID)) {
      int index = (int) cycleNodes[node.ID];
      cycleNodePositions.Add(index, index);
     }
    }
    hashedPieceNodes[piece] = cycleNodePositions;
    GraphNode cyclePieceNode = new GraphNode (piece);
    cyclePiecesGraph.Add(cyclePieceNode);
   }
   for (int i = 0; i < pieces.Count-1; i++) {
    Graph sameGraph = pieces[i];
    SortedList sameGraphCycleNodePositions = (SortedList) hashedPieceNodes[sameGraph];
    for (int k = i+1; k < pieces.Count; k++) {
     Graph otherGraph = pieces[k];
     SortedList otherGraphCycleNodePositions = (SortedList) hashedPieceNodes[otherGraph];
     int headNodeIndex = (int) otherGraphCycleNodePositions.GetByIndex(0);
     int tailNodeIndex = (int) otherGraphCycleNodePositions.GetByIndex(otherGraphCycleNodePositions.Count-1);
     // Find whether any of the other piece nodes are between the nodes of the first one
     bool doConnect = true;
     for (int n = 0; n < sameGraphCycleNodePositions.Count; n++) {
      if (n == sameGraphCycleNodePositions.Count-1) {
       // Check for the node in-between the first and the last nodes from the node list
       int lastNodeIndex = (int) sameGraphCycleNodePositions.GetByIndex(n);
       int firstNodeIndex = (int) sameGraphCycleNodePositions.GetByIndex(0);
       doConnect = false;
       for (int j = 0; j < otherGraphCycleNodePositions.Count; j++) {
        int otherNodeIndex = (int) otherGraphCycleNodePositions.GetByIndex(j);
        if (lastNodeIndex > otherNodeIndex && firstNodeIndex < otherNodeIndex) {
         doConnect = true;
        }
       }
      }
      else {
       // Check for the node in-between succeding nodes from the node list
       int firstNodeIndex = (int) sameGraphCycleNodePositions.GetByIndex(n);
       int secondNodeIndex = (int) sameGraphCycleNodePositions.GetByIndex(n+1);
       // If the other piece fits entirely between two consecutive attachments of this piece, the
       // two do not interleave, so no edge is added.
       if (firstNodeIndex <= headNodeIndex && secondNodeIndex >= tailNodeIndex){
        doConnect = false;
        break;
       }
      }
     }
     if (doConnect) {
      // The conflict-graph nodes are created from each piece, and the lookups here use the piece
      // as the node ID.
      cyclePiecesGraph.AddEdge(cyclePiecesGraph[sameGraph], cyclePiecesGraph[otherGraph]);
     }
    }
   }
   bool isBipartite = cyclePiecesGraph.IsBipartite;
   cyclePiecesGraph.Dispose();
   return isBipartite;
  }

  /// <summary>
  /// Creates a clone of the current object
  /// </summary>
  /// <returns>The cloned object</returns>
  public virtual object Clone() {
   // Nodes are cloned first and edges second, because the edges refer to cloned nodes by ID
   // through output[...].
   Graph output = new Graph();
   foreach (GraphNode node in this) {
    GraphNode clonedNode = this.CloneNode (node);
    output.Add(clonedNode);
   }
   foreach (GraphNode node in this) {
    if (node.OutgoingConnections.Count != 0) {
     GraphNode clonedNodeOut = output[node.ID];
     foreach (GraphNode clonedNodeIn in node.OutgoingConnections) {
      GraphNode outNode = output[clonedNodeIn.ID];
      int edgeID = GetEdgeID(node, clonedNodeIn);
      // An edge with a stored GraphEdge is cloned with its element, text, data and properties. A
      // connection without one is added bare.
      if (this.edgesByID.Contains(edgeID)) {
       GraphEdge edge = this.edgesByID[edgeID] as GraphEdge;
       GraphEdge clonedEdge = this.CloneEdge (edge, clonedNodeOut, outNode);
       output.AddEdge(clonedEdge);
      }
      else {
       output.AddEdge(clonedNodeOut, outNode);
      }
     }
    }
   }
   // Cached analysis results are copied so that the clone does not recompute properties that are
   // already known.
   if (this.cache != null) {
    output.cache = this.cache.Clone() as Cache;
   }
   return output;
  }

  /// <summary>
  /// Creates a clone of the given edge object
  /// </summary>
  /// <param name="edge">The edge object to be cloned</param>
  /// <param name="clonedNodeOut">The outging node for the edge to be cloned</param>
  /// <param name="clonedNodeIn">The ingoing node for the the edge to be cloned</param>
  /// <returns>The cloned edge object</returns>
  protected virtual GraphEdge CloneEdge(GraphEdge edge, GraphNode clonedNodeOut, GraphNode clonedNodeIn) {
   GraphEdge output = new GraphEdge (clonedNodeOut, clonedNodeIn);
   output.ElementType = edge.ElementType;
   output.Element = edge.Element;
   output.Text = edge.Text;
   output.Data = edge.Data;
   edge.CustomProperties.CopyProperties(output.CustomProperties);
   return output;
  }

  /// <summary>
  /// Creates a clone of the given node object
  /// </summary>
  /// <param name="node">The node to be cloned</param>
  /// <returns>The cloned node object</returns>
  protected virtual GraphNode CloneNode(GraphNode node) {
   GraphNode output = new GraphNode();
   // The clone keeps the original ID. Code that moves between a graph and its clones relies on
   // this, such as connectedGraph[node.ID] and this[enlargingDetour[j].ID].
   output.ID = node.ID;
   output.ElementType = node.ElementType;
   output.Element = node.Element;
   output.Text = node.Text;
   output.Data = node.Data;
   node.CustomProperties.CopyProperties(output.CustomProperties);
   return output;
  }

  /// <summary>
  /// Checks whether the graph contains the given node
  /// </summary>
  /// <param name="node">The node to look for</param>
  /// <returns>True if the node was found in the graph. Otherwise false</returns>
  public bool Contains(GraphNode node) {
   return this.List.Contains(node);
  }

  /// <summary>
  /// Checks whether the node with the given unique ID is included in the graph.
  /// </summary>
  /// <param name="nodeID">Unique ID didentifying a node in the graph.</param>
  /// <returns>True if the node is included in the graph. Other wise false</returns>
  public bool ContainsNodeID(object nodeID) {
   return this.nodesByID.Contains(nodeID);
  }

  /// <remarks><i>Modified Pape algorithm</i> is used for this purpose. Nodes are added into the resulting collection by priority according to the algorithm. The higher the
  /// priority the earlier is the node added. At first a node with no outgoing connections, then a node with no ingoing connections with the highest priority
  /// are added to the resulting acyclic graph. After each removal the priorities are recalculated. Priority is calculated as difference between the number of nodes
  /// following it and the ones preceding it. If there are nodes with the same priority left, then the one with the biggest difference between Noincoming*Noutgoing and
  /// number of its to-be-removed ingoing and outgoing connections is following. Unless the algorithm diverts to the following steps: if there are no source and sink nodes
  /// left the verticle with the highest priority is checked for both: maximum number of to-be-added ingoing and outgoing nodes first and for minimum number of to-be-removed
  /// ingoing and outgoing nodes then. After that the node is added into a separate collection with the reversed sequence of enumeration.</remarks>
  /// <param name="reversedEdges">The resulting collection of reversed edges</param>
  /// <param name="removedDirectCycleEdges">The resulting collection of direct cycle edges</param>
  public void ConvertToAcyclicGraph(out GraphEdgeCollection reversedEdges, out GraphEdgeCollection removedDirectCycleEdges) {
   reversedEdges = new GraphEdgeCollection();
   removedDirectCycleEdges = new GraphEdgeCollection();
   // An already acyclic graph is returned unchanged, with both out collections empty.
   if (!this.IsAcyclic) {
    foreach (Graph connectedGraph in this.ExtractConnectedGraphs()) {
     ArrayList sequenceList = new ArrayList();
     ArrayList reversedSequenceList = new ArrayList();
     Graph inputGraph = connectedGraph.Clone() as Graph;
     // Loop for each connected graph
     while (inputGraph.Count > 0) {
      ArrayList sourceNodes = new ArrayList();
      ArrayList sinkNodes = new ArrayList();
      foreach (GraphNode node in inputGraph) {
       // Accumulate source and sink nodes at first
       if (node.OutgoingConnections.Count == 0) {
        sourceNodes.Add(node);
       }
       else if (node.IncomingConnections.Count == 0) {
        sinkNodes.Add(node);
       }
      }
      if (sourceNodes.Count == 0 && sinkNodes.Count == 0) {
       // If soure nodes and sink nodes do not exist, a node should be selected
       int priority = int.MinValue;
       int cycleSum = int.MinValue;
       GraphNode bestNode = null;
       foreach (GraphNode node in inputGraph) {
        // The maximum of successors minus number of predecessors should be maximized
        int weight = node.OutgoingConnections.Count - node.IncomingConnections.Count;
        // Find the same node on the original graph
        GraphNode otherNode = connectedGraph[node.ID];
        // Accumulate number of predecessors that are not to be removed from the new graph
        int newPredecessors = 0;
        foreach (GraphNode predecessor in otherNode.OutgoingConnections) {
         if (sequenceList.Contains(predecessor)) {
          newPredecessors ++;
         }
        }
        foreach (GraphNode successor in otherNode.IncomingConnections) {
         if (sequenceList.Contains(successor)) {
          newPredecessors ++;
         }
        }
        // Accumulate number of predecessors that are to be removed from the new graph
        int removedSuccessors = 0;
        foreach (GraphNode predecessor in otherNode.OutgoingConnections) {
         if (reversedSequenceList.Contains(predecessor)) {
          removedSuccessors ++;
         }
        }
        foreach (GraphNode successor in otherNode.IncomingConnections) {
         if (reversedSequenceList.Contains(successor)) {
          removedSuccessors ++;
         }
        }
        // Calculate priority
        weight += newPredecessors - removedSuccessors;
        // int.MinValue as the start value makes the first node always win, so bestNode is never
        // null while inputGraph has nodes.
        if (weight > priority || newPredecessors > cycleSum) {
         priority = weight;
         bestNode = node;
         cycleSum = newPredecessors;
        }
       }
       inputGraph.Remove (bestNode);
       sequenceList.Add(connectedGraph[bestNode.ID]);
      }
      else {
       foreach (GraphNode node in sourceNodes) {
        inputGraph.Remove(node);
        reversedSequenceList.Insert(0, connectedGraph[node.ID]);
       }
       foreach (GraphNode node in sinkNodes) {
        inputGraph.Remove(node);
        sequenceList.Add(connectedGraph[node.ID]);
       }
      }
     }
     inputGraph.Dispose();
     connectedGraph.Dispose();
     // Create new sequence list with ordered graph nodes
     ArrayList orderedNodes = new ArrayList (sequenceList);
     orderedNodes.AddRange(reversedSequenceList);
     // Construct the lookup table
     Hashtable nodeOrder = new Hashtable ();
     for (int i = 0; i < orderedNodes.Count; i ++) {
      nodeOrder[((GraphNode) orderedNodes[i]).ID] = i;
     }
     // Fix the graphs by reversing the edges
     for (int i = 0; i < orderedNodes.Count; i ++) {
      GraphNode node = (GraphNode) orderedNodes[i];
      foreach (GraphNode successor in node.OutgoingConnections) {
       // if found the edge oriented along the order of traveling through nodes then we leave it as it is (acyclic)
       if ((int) nodeOrder[successor.ID] < i) {
        GraphNode tempNode = this[node.ID];	// Use the original node
        GraphNode tempSuccessor = this[successor.ID];
        // Send the reversed edges into the collection instead
        if (tempSuccessor.OutgoingConnections.Contains(tempNode)) {
         // Direct cycles cannot be fixed, so store them separately
         int edgeID = GetEdgeID(tempNode, tempSuccessor);
         if (this.edgesByID.Contains(edgeID)) {
          GraphEdge edge = this.edgesByID[edgeID] as GraphEdge;
          removedDirectCycleEdges.Add(edge);
         }
         else {
          removedDirectCycleEdges.Add(new GraphEdge (tempNode, tempSuccessor));
         }
         this.RemoveEdge(tempNode, tempSuccessor);
        }
        else {
         this.ReverseEdge(tempNode, tempSuccessor);
         int edgeID = GetEdgeID(tempSuccessor, tempNode);
         if (this.edgesByID.Contains(edgeID)) {
          GraphEdge edge = this.edgesByID[edgeID] as GraphEdge;
          reversedEdges.Add(edge);
         }
         else {
          reversedEdges.Add(new GraphEdge (tempSuccessor, tempNode));
         }
        }
       }
      }
     }
    }
    // Cache the IsAcyclic value as true if graph is acyclic
    this.Cache.Add("IsAcyclic", true, false);
   }
  }

  /// <remarks>Algorithm comprises several steps: check for the edges between the layers that do not lie on the subsequent levels and put additional nodes in between;
  /// update all the layer indices and node levels to be referenced by altering properties. Return the nodes that have been inserted as a NodeCollection</remarks>
  /// <param name="replacedEdges">The collection of edges that have been removed from the graph</param>
  public GraphNodeCollection ConvertToProperLayeredGraph(GraphLayerCollection layers, out GraphEdgeCollection replacedEdges) {
   if (layers == null) {
    throw new ArgumentNullException("layers");
   }
   replacedEdges = new GraphEdgeCollection();
   // Store inserted nodes' hierarhy levels in the hashtable to be returned
   Hashtable insertedNodeLevels = new Hashtable ();
   // Create hashtable for storing node levels (depth in the layer collection)
   Hashtable levelTable = new Hashtable ();
   for (int i = 0; i < layers.Count; i ++) {
    foreach (GraphNode node in layers[i]) {
     levelTable[node] = i;
    }
   }
   // An edge from layer i that skips layers is split into a chain of new nodes, one for each layer
   // in between. The edge into the last layer needs no split.
   for (int i = 0; i < layers.Count-2; i ++) { // The last node cannot be problematic
    foreach (GraphNode node in layers[i]) {
     // Check whether the node was not the insertion created
     if (!insertedNodeLevels.Contains(node)) {
      for (int j = 0; j < node.OutgoingConnections.Count; j ++) {
       GraphNode successor = node.OutgoingConnections[j];
       // Check whether the node was not the insertion created
       if (!insertedNodeLevels.Contains(successor)) {
        int successorLevel = (int) levelTable[successor];
        // Check whether we should insert the node in the middle
        if (successorLevel != i + 1 && successorLevel != i) {
         GraphNode ancestor = node;
         // Add the nodes between the subsequent layers
         for (int k = i + 1; k < successorLevel; k ++) {
          GraphNode newNode = new GraphNode ();
          layers[k].Add(newNode);
          insertedNodeLevels[newNode] = k;
          levelTable[newNode] = k;
          this.Add(newNode);
          ancestor.OutgoingConnections.Add(newNode);
          ancestor = newNode;
         }
         // Insert successor as a node in the middle
         ancestor.OutgoingConnections.Add(successor);
         int edgeID = GetEdgeID(node, successor);
         if (this.edgesByID.Contains(edgeID)) {
          GraphEdge edge = this.edgesByID[edgeID] as GraphEdge;
          replacedEdges.Add(edge);
         }
         else {
          replacedEdges.Add(new GraphEdge (node, successor));
         }
         this.RemoveEdge(node, successor);
         // RemoveEdge shrinks the OutgoingConnections list being indexed. Stepping j back keeps
         // the next successor from being skipped. Because the chain is added before the removal,
         // the count stays the same only when the list length changes in the matching way.
         j --;
        }
       }
      }
     }
    }
   }
   if (insertedNodeLevels.Count > 0) {
    GraphNodeCollection output = new GraphNodeCollection(false);
    output.AddRange(insertedNodeLevels.Keys);
    return output;
   }
   return new GraphNodeCollection(false);
  }

  /// <summary>
  /// Copies the graph to a new array starting at a specified index.
  /// </summary>
  /// <param name="array">Nodes.</param>
  /// <param name="index">Starting index.</param>
  public void CopyTo(GraphNode[] array, int index) {
   this.List.CopyTo(array, index);
  }

  /// <summary>
  /// Cleans up unmanaged resources.
  /// </summary>
  public virtual void Dispose() {
   // Nodes and edges are disposed before the tables are dropped. disposed is set afterwards, so a
   // second call does nothing.
   if (!this.disposed) {
    if (this.nodesByID != null) {
     foreach (Object obj in this.nodesByID.Values) {
      GraphNode node = obj as GraphNode;
      node.Dispose();
     }
     this.nodesByID.Clear();
     this.nodesByID = null;
    }
    if (this.edgesByID != null) {
     foreach (Object edgeObj in this.edgesByID.Values) {
      GraphEdge edge = edgeObj as GraphEdge;
      edge.Dispose();
     }
     this.edgesByID.Clear();
     this.edgesByID = null;
    }
   }
   this.disposed = true;
  }

  /// <remarks>Works with all graphs even those being disconnected</remarks>
  /// <returns>Collection of the biconnected graphs being the componenets of the graph the calling method is called from</returns>
  public GraphCollection ExtractBiconnectedGraphs() {
   GraphCollection connectedComponents = new GraphCollection();
   GraphCollection connectedGraphs = this.ExtractConnectedGraphs();
   foreach (Graph graph in connectedGraphs) {
    ArrayList outputLabels = new ArrayList();
    TreeNode rootNode = new TreeNode(graph[0]);
    Tree tree = new Tree(rootNode);
    using (tree) {
     graph.PopulateCheckBiconnectedTree(tree, rootNode);
     int labelIndex = 0;
     graph.LabelBiconnectedComponents(tree, rootNode, outputLabels, labelIndex);
    }
    // A component with at most one label set is biconnected as a whole. It is kept as it is and
    // marked, instead of being rebuilt from edges.
    if (outputLabels.Count <= 1) {
     graph.Cache.Add("IsBiconnected", true, false);
     connectedComponents.Add(graph);
    }
    else {
     for (int i = 0; i < outputLabels.Count; i ++) {
      Graph connectedComponent = new Graph();
      foreach (GraphEdge edge in outputLabels[i] as ArrayList) {
       if (!connectedComponent.ContainsNodeID(edge.Source.ID)) {
        connectedComponent.Add(edge.Source);
       }
       if (!connectedComponent.ContainsNodeID(edge.Sink.ID)) {
        connectedComponent.Add(edge.Sink);
       }
       // Each component is rebuilt from the labelled edges. The endpoints are added once by ID,
       // and the stored direction of each edge is kept.
       connectedComponent.AddEdge(connectedComponent[edge.Source.ID], connectedComponent[edge.Sink.ID]);
      }
      connectedComponent.Cache.Add("IsConnected", true, false);
      connectedComponent.Cache.Add("IsBiconnected", true, false);
      connectedComponents.Add(connectedComponent);
     }
     // The split-up component graph is disposed, because only the rebuilt pieces are returned.
     graph.Dispose();
    }
   }
   return connectedComponents;
  }

  /// <remarks>Works with all graphs even those beiing disconnected</remarks>
  /// <returns>Collection of the conncected graphs being the componenets of this graph</returns>
  public GraphCollection ExtractConnectedGraphs() {
   GraphCollection nodes = new GraphCollection();
   Graph inputGraph = this.Clone() as Graph;
   while (inputGraph.Count > 0) {
    // VisitNodes from the first node gives that node's component. If it covers every remaining
    // node, the clone itself is the last component and is returned without copying.
    GraphNode[] visitedNodes = inputGraph[0].VisitNodes();
    if (visitedNodes.Length == inputGraph.Count) {
     inputGraph.Cache.Add("IsConnected", true, false);
     nodes.Add(inputGraph);
     return nodes;
    }
    Graph selectedNodes = new Graph ();
    foreach (GraphNode node in visitedNodes) {
     GraphNode clonedNode = inputGraph.CloneNode (node);
     selectedNodes.Add(clonedNode);
    }
    foreach (GraphNode node in visitedNodes) {
     if (node.OutgoingConnections.Count != 0) {
      GraphNode clonedNodeOut = selectedNodes[node.ID];
      foreach (GraphNode clonedNodeIn in node.OutgoingConnections) {
       GraphNode outNode = selectedNodes[clonedNodeIn.ID];
       int edgeID = GetEdgeID(node, clonedNodeIn);
       if (inputGraph.edgesByID.Contains(edgeID)) {
        GraphEdge edge = inputGraph.edgesByID[edgeID] as GraphEdge;
        GraphEdge clonedEdge = inputGraph.CloneEdge (edge, clonedNodeOut, outNode);
        selectedNodes.AddEdge(clonedEdge);
       }
       else {
        selectedNodes.AddEdge(clonedNodeOut, outNode);
       }
      }
     }
    }
    // Remove the extracted connected subgraph from the output graph
    foreach (GraphNode node in visitedNodes) {
     inputGraph.Remove(node);
    }
    selectedNodes.Cache.Add("IsConnected", true, false);
    nodes.Add (selectedNodes);
   }
   return nodes;
  }

  /// <remarks>Cycle is always found on a cliquer graph. Works only on connected graphs!!</remarks>
  /// <returns>Single cycle found in the graph or a null value if no cycle was found</returns>
  public GraphNode[] FindCycle () {
   if (!this.IsConnected) {
    throw new Exception("FindCycle method can be executed only on a connected graph. This graph is not connected.");
   }
   TreeNode rootNode = new TreeNode (this[0]);
   Tree tree = new Tree (rootNode);
   using (tree) {
    GraphNode[] cycle = this.PopulateFindCycleTree (tree, rootNode);
    return cycle;
   }
  }

  /// <remarks>Cycle is always found between the root successors. Can be executed on disconnected graphs</remarks>
  /// <returns>Single cycle found in the graph starting and the given node or a null value if no cycle was found</returns>
  public GraphNode[] FindCycle (GraphNode node) {
   if (node == null) {
    throw new ArgumentNullException("node");
   }
   TreeNode rootNode = new TreeNode (node);
   Tree tree = new Tree (rootNode);
   using (tree) {
    GraphNode[] cycle = this.PopulateFindRootCycleTree (tree, rootNode);
    return cycle;
   }
  }

  /// <remarks>Cycle is always found between the root successors. Can be executed on disconnected graphs</remarks>
  /// <returns>Single cycle found in the graph starting and the given node or a null value if no cycle was found</returns>
  public GraphNode[] FindCycle (GraphNode node, ConnectionFlow direction) {
   TreeNode rootNode = new TreeNode (node);
   Tree tree = new Tree (rootNode);
   using (tree) {
    GraphNode[] cycle = this.PopulateFindRootCycleTree (tree, rootNode, direction);
    return cycle;
   }
  }

  /// <remarks>Unconnected nodes without edges are not taken into account</remarks>
  /// <param name="container">Specifies container to be walked thought</param>
  /// <param name="onlyVisible">Specifies whether only visible nodes/edges should be considered</param>
  /// <returns>Graph collection (may be disconnected graphs collection)</returns>
  public static Graph FromDiagram(IElementContainer container, bool onlyVisible) {
   if (container == null) {
    throw new ArgumentNullException("container");
   }
   // Work for container passed as an argument
   Graph output = new Graph ();
   Hashtable edges = new Hashtable ();
   Hashtable differentEdges = new Hashtable ();
   foreach (Element element in container.Elements) {
    // Only elements with exactly two plug points are considered connectors. Elements with any
    // other count become nodes in the second loop.
    if (element.PlugPoints.Count != 2) {
     continue;
    }
    if (onlyVisible && !element.Visible) {
     continue;
    }
    PlugPoint direction1 = null;
    PlugPoint direction2 = null;
    // Find the edges differentiating them by direction
    foreach (PlugPoint plugPoint in element.PlugPoints) {
     if (plugPoint.Type == PlugPointType.Start) {
      if (plugPoint.ConnectedTo == null || plugPoint.ConnectedTo.Owner == null) {
       // A plug point that is unconnected, or connected to a hidden owner when onlyVisible is set,
       // stops the scan. The connector then yields no edge.
       break;
      }
      if (onlyVisible && !plugPoint.ConnectedTo.Owner.Visible) {
       break;
      }
      direction1 = plugPoint;
     }
     else {
      if (plugPoint.ConnectedTo == null || plugPoint.ConnectedTo.Owner == null) {
       break;
      }
      if (onlyVisible && !plugPoint.ConnectedTo.Owner.Visible) {
       break;
      }
      direction2 = plugPoint;
     }
    }
    // If both the edges are found
    if (direction1 != null && direction2 != null) {
     // The edge qualifies if both the nodes are not included into the collection
     if (direction1.ConnectedTo.Owner != direction2.ConnectedTo.Owner && !edges.Contains(direction1.ConnectedTo.Owner) && !edges.Contains(direction2.ConnectedTo.Owner)) {
      if (direction1.ConnectedTo is DynamicConnectionPoint || direction2.ConnectedTo is DynamicConnectionPoint) {
       differentEdges[element] = true;
      }
      else {
       edges[element] = direction1;  // Save the plug point the edge comes from
      }
     }
     else {
      differentEdges[element] = true; // Save the edge for later inspection
     }
    }
   }
   // Every element not taken or set aside as a connector becomes a node. This includes connectors
   // that were left unconnected.
   foreach (Element element in container.Elements) {
    if (edges.Contains(element)) {
     continue;
    }
    if (differentEdges.Contains(element)) {
     continue;
    }
    if (onlyVisible && !element.Visible) {
     continue;
    }
    GraphNode node = new GraphNode();
    node.Element = element;
    node.ID = element.Name;
    node.Text = element.Text;
    node.ID = element;
    output.Add(node);
   }
   Page page = container is Page ? container as Page : container is Element ? (container as Element).Page : null;
   SimpleElementCollection elementsInReverseOrder = new SimpleElementCollection(edges.Keys);
   if (page != null) {
    // The edges are added in reverse z-order when a page is known, so overlapping connectors are
    // processed in a fixed drawing order.
    elementsInReverseOrder = IxdaLio.DrariRix.Actions.PageFunctionality.SortElementsByReverseZOrder(page, elementsInReverseOrder);
   }
   foreach (Element element in elementsInReverseOrder) {
    PlugPoint directions1 = (PlugPoint) edges[element];
    // The sink plug point is whichever of the two plug points is not the stored source.
    PlugPoint directions2 = element.PlugPoints.IndexOf(directions1) == 0 ? element.PlugPoints[1] : element.PlugPoints[0];
    Element sourceElement = directions1.ConnectedTo.Owner;
    Element sinkElement = directions2.ConnectedTo.Owner;
    // Endpoints nested inside child elements are walked up to the ancestor that sits directly in
    // the container, so the edge attaches to a node of this graph. An endpoint with no such
    // ancestor becomes null, and the edge is dropped.
    while (sourceElement != null && sourceElement.Container != container) {
     // Work like if the edges were connected to the parental container
     sourceElement = sourceElement.Container as Element;
    }
    while (sinkElement != null && sinkElement.Container != container) {
     sinkElement = sinkElement.Container as Element;
    }
    if (sourceElement != null && sinkElement != null) {
     GraphNode sourceNode = output[sourceElement];
     GraphNode sinkNode = output[sinkElement];
     GraphEdge edge = new GraphEdge(sourceNode, sinkNode);
     edge.Element = element;
     edge.Text = element.Text;
     output.AddEdge (edge);
    }
   }
   return output;
  }

  /// <remarks>The same as a FromDiagram, but the edges are reversed (directions swapped)</remarks>
  /// <param name="container">Specifies container to be walked thought</param>
  /// <param name="onlyVisible">Specifies whether only visible nodes/edges should be considered</param>
  /// <returns>Collection of Graph containers (may be disconnected graphs collection)</returns>
  public static Graph FromDiagramReversed(IElementContainer container, bool onlyVisible) {
   Graph graph = Graph.FromDiagram (container, onlyVisible);
   graph.ReverseAllEdges ();
   return graph;
  }

  /// <remarks>Unconnected nodes without edges are not taken into account</remarks>
  /// <returns>Collection of Graph containers (may be disconnected graphs collection)</returns>
  public static Graph FromElements (SimpleElementCollection elementsForNodes, bool onlyVisible) {
   if (elementsForNodes == null) {
    throw new ArgumentNullException ("elementsForNodes");
   }
   Graph output = new Graph ();
   Hashtable edges = new Hashtable ();
   Hashtable differentEdges = new Hashtable ();
   foreach (Element element in elementsForNodes) {
    if (onlyVisible && !element.Visible) {
     continue;
    }
    bool edgeFound = false;
    bool reverseOriented = false;
    if (element.PlugPoints.Count == 2) { // Edge-only elements
     PlugPoint direction1 = null;
     PlugPoint direction2 = null;
     // Find the edges differentiating them by direction
     foreach (PlugPoint plugPoint in element.PlugPoints) {
      if (plugPoint.Type == PlugPointType.Start) {
       if (plugPoint.ConnectedTo == null || plugPoint.ConnectedTo.Owner == null || (onlyVisible && !plugPoint.ConnectedTo.Owner.Visible)) {
        break;
       }
       // An end attached to an element outside elementsForNodes stops the scan, so only edges
       // between the given elements are kept.
       if (!elementsForNodes.Contains (plugPoint.ConnectedTo.Owner)) {
        break;
       }
       direction1 = plugPoint;
      }
      else {
       if (plugPoint.ConnectedTo == null || plugPoint.ConnectedTo.Owner == null || (onlyVisible && !plugPoint.ConnectedTo.Owner.Visible)) {
        break;
       }
       if (!elementsForNodes.Contains (plugPoint.ConnectedTo.Owner)) {
        break;
       }
       direction2 = plugPoint;
      }
     }
     // If both the edges are found
     if (direction1 != null && direction2 != null) {
      edgeFound = true;
      // The edge qualifies if both the nodes are not included into the collection
      if (direction1.ConnectedTo.Owner != direction2.ConnectedTo.Owner && !edges.Contains(direction1.ConnectedTo.Owner) && !edges.Contains(direction2.ConnectedTo.Owner)) {
       if (direction1.ConnectedTo is DynamicConnectionPoint || direction2.ConnectedTo is DynamicConnectionPoint) {
        differentEdges[element] = true;
        reverseOriented = true;
       }
       else {
        edges[element] = direction1;  // Save the plug point the edge comes from
       }
      }
      else {
       differentEdges[element] = true; // Save the edge for later inspection
       reverseOriented = true;
      }
     }
    }
    // Walkthrough all connection points of vertices to find the edges as well and to make sure all the edges are registered
    if (!edgeFound && !reverseOriented) {
     // Edgeless elements
     foreach (ConnectionPoint connectionPoint in element.ConnectionPoints) {
      foreach (PlugPoint plugPoint in connectionPoint.Connections) {
       if (plugPoint.Type != PlugPointType.End) {
        Element ownerElement = plugPoint.Owner;
        if (ownerElement == null || edges.Contains(ownerElement) || differentEdges.Contains(ownerElement) || ownerElement.PlugPoints.Count != 2) {
         continue;
        }
        PlugPoint directions1 = plugPoint;
        PlugPoint directions2 = null;
        for (int i = 0; i < ownerElement.PlugPoints.Count; i++) {
         directions2 = ownerElement.PlugPoints[i];
         if (directions2 == directions1) {
          directions2 = null;
          continue;
         }
         // If an edge element is given
         if (directions2.ConnectedTo != null && directions2.ConnectedTo.Owner != null && (!onlyVisible || directions2.ConnectedTo.Owner.Visible) && elementsForNodes.Contains (directions2.ConnectedTo.Owner)) {
          break;
         }
         directions2 = null;
        }
        if (directions2 != null) {
         // An edge found through a connection point is kept only if its two ends lie on different
         // owners.
         if (directions1.ConnectedTo.Owner != directions2.ConnectedTo.Owner) {
          edges[ownerElement] = directions1;
         }
        }
       }
      }
     }
    }
   }
   foreach (Element element in elementsForNodes) {
    if (edges.Contains(element)) {
     continue;
    }
    if (differentEdges.Contains(element)) {
     continue;
    }
    if (onlyVisible && !element.Visible) {
     continue;
    }
    GraphNode node = new GraphNode();
    node.Element = element;
    node.ID = element.Name;
    node.Text = element.Text;
    node.ID = element;
    output.Add(node);
   }
   if (edges.Count > 0) {
    SimpleElementCollection elementsInReverseOrder = new SimpleElementCollection(edges.Keys);
    // The page is taken from the first edge element. The sort assumes that all edge elements lie
    // on that page.
    Page page = elementsInReverseOrder[0].Page;
    if (page != null) {
     elementsInReverseOrder = IxdaLio.DrariRix.Actions.PageFunctionality.SortElementsByReverseZOrder(page, elementsInReverseOrder);
    }
    foreach (Element element in elementsInReverseOrder) {
     PlugPoint directions1 = (PlugPoint) edges[element];
     PlugPoint directions2 = element.PlugPoints.IndexOf(directions1) == 0 ? element.PlugPoints[1] : element.PlugPoints[0];
     Element sourceElement = directions1.ConnectedTo.Owner;
     Element sinkElement = directions2.ConnectedTo.Owner;
     GraphNode sourceNode = output[sourceElement];
     GraphNode sinkNode = output[sinkElement];
     GraphEdge edge = new GraphEdge(sourceNode, sinkNode);
     edge.Element = element;
     edge.Text = element.Text;
     output.AddEdge (edge);
    }
   }
   return output;
  }

  /// <summary>
  /// The same as FromElements method, but the edges are reversed (directions swapped)
  /// </summary>
  /// <param name="elementsForNodes">Elements to build the graph from</param>
  /// <param name="onlyVisible">Specifies whether only visible nodes/edges should be considered</param>
  /// <returns>Graph with reversed edges</returns>
  public static Graph FromElementsReversed (SimpleElementCollection elementsForNodes, bool onlyVisible) {
   Graph graph = FromElements (elementsForNodes, onlyVisible);
   graph.ReverseAllEdges ();
   return graph;
  }

  /// <remarks>Algorithm does not give guarantee to have a tree with sorted child nodes. For trees with sorted child nodes the results might differ!</remarks>
  /// <returns>Tree created by BFS algorithm based on the given graph taking the given graph node as the root</returns>
  public Tree GetBFSTree (GraphNode node) {
   if (node == null) {
    throw new ArgumentNullException("node");
   }
   if (node.Graph != this) {
    throw new ArgumentException("Given node does not belong to the graph which GetBFSTree method is being executed.", "node");
   }
   TreeNode rootNode = new TreeNode (node);
   Tree tree = new Tree (rootNode);
   ArrayList rootLevel = new ArrayList ();
   rootLevel.Add (rootNode);
   this.PopulateBFSTree (tree, rootLevel);
   return tree;
  }

  /// <remarks>Algorithm does not give guarantee to have a tree with sorted child nodes. For trees with sorted child nodes the results might differ!</remarks>
  /// <param name="direction">Specifies which way to build the tree: along the outgoing connections, along the incoming connections, or both</param>
  /// <returns>Tree created by BFS algorithm based on the given graph taking the given graph node as the root</returns>
  public Tree GetBFSTree (GraphNode node, ConnectionFlow direction) {
   if (node == null) {
    throw new ArgumentNullException("node");
   }
   if (node.Graph != this) {
    throw new ArgumentException("Given node does not belong to the graph which GetBFSTree method is being executed.", "node");
   }
   TreeNode rootNode = new TreeNode (node);
   Tree tree = new Tree (rootNode);
   ArrayList rootLevel = new ArrayList ();
   rootLevel.Add (rootNode);
   this.PopulateBFSTree (tree, rootLevel, direction);
   return tree;
  }

  /// <summary>
  /// Extracts cut nodes (or 'bridges') from the given directed graph
  /// (Cut nodes are the nodes all of whose trees contain the same node)
  /// </summary>
  /// <returns>A collection of extracted cut nodes</returns>
  public virtual GraphNode[] GetCutNodes () {
   if (!this.IsConnected) {
    throw new Exception("GetCutNodes method can be executed only on a connected graph. This graph is disconnected.");
   }
   ArrayList outputNodes = new ArrayList ();
   TreeNode rootNode = new TreeNode (this[0]);
   Tree tree = new Tree (rootNode);
   using (tree) {
    this.PopulateCheckBiconnectedTree (tree, rootNode);
    foreach (TreeNode node in tree.Nodes) {
     if (node == rootNode) {
      if (rootNode.Children.Count > 1) {
       outputNodes.Add ((GraphNode) this[node.ID]);
      }
     }
     else {
      int number = (int) node.CustomProperties["SearchOrder"];
      foreach (TreeNode childNode in node.Children) {
       if ((int) childNode.CustomProperties["BackTrack"] >= number) {
        outputNodes.Add((GraphNode) this[node.ID]);
        break;
       }
      }
     }
    }
   }
   return (GraphNode[]) outputNodes.ToArray(typeof(GraphNode));
  }

  /// <remarks>Algorithm does not give guarantee to have a tree with sorted child nodes. For trees with sorted child nodes the results might differ!</remarks>
  /// <returns>Tree created by DFS algorithm based on the given graph taking the given graph node as the root</returns>
  public Tree GetDFSTree (GraphNode node) {
   if (node == null) {
    throw new ArgumentNullException("node");
   }
   if (node.Graph != this) {
    throw new ArgumentException("Given node does not belong to the graph which GetDFSTree method is being executed.", "node");
   }
   TreeNode rootNode = new TreeNode (node);
   Tree tree = new Tree (rootNode);
   this.PopulateDFSTree (tree, rootNode);
   return tree;
  }

  /// <remarks>Algorithm does not give guarantee to have a tree with sorted child nodes. For trees with sorted child nodes the results might differ!</remarks>
  /// <param name="direction">Specifies which direction to choose for building a tree: outgoing connection or incoming one</param>
  /// <returns>Tree created by DFS algorithm based on the given graph taking the given graph node as the root</returns>
  public Tree GetDFSTree (GraphNode node, ConnectionFlow direction) {
   if (node == null) {
    throw new ArgumentNullException("node");
   }
   if (node.Graph != this) {
    throw new ArgumentException("Given node does not belong to the graph which GetDFSTree method is being executed.", "node");
   }
   TreeNode rootNode = new TreeNode (node);
   Tree tree = new Tree (rootNode);
   this.PopulateDFSTree (tree, rootNode, direction);
   return tree;
  }

  /// <summary>
  /// Gets edge of the graph with given source and sink GraphNodes.
  /// </summary>
  public GraphEdge GetEdge(GraphNode source, GraphNode sink) {
            // An edge that exists only as a connection gets a GraphEdge object the first time it
            // is asked for. That object is then stored, so later calls return the same instance.
            if (!HasEdge(source,sink)) {
                return null;
            }
            int edgeID = GetEdgeID(source,sink);
            GraphEdge output = this.edgesByID[edgeID] as GraphEdge;
            if (output == null) {
                output = new GraphEdge(source,sink);
    this.edgesByID[edgeID] = output;
   }
   return output;
  }

  /// <summary>
  /// Gets the number of edge crossings by walking through all the layers of the given layer collection
  /// </summary>
  /// <param name="layers">Collection of the layers</param>
  /// <returns>Returns the edge crossing count</returns>
  public int GetEdgeCrossingCount (GraphLayerCollection layers) {
   if (layers == null) {
    throw new ArgumentNullException("layers");
   }
   return GetEdgeCrossingCount(layers, 0, layers.Count-1);
  }

  /// <summary>
  /// Gets the number of edge crossings for the given layer range
  /// </summary>
  /// <param name="layers">Collection of the layers</param>
  /// <param name="indexFirstLayer">Indicates the first layer to be considered</param>
  /// <param name="indexLastLayer">Indicates the last layer to be considered</param>
  /// <returns>Returns the edge crossing count</returns>
  public int GetEdgeCrossingCount (GraphLayerCollection layers, int indexFirstLayer, int indexLastLayer) {
   if (layers == null) {
    throw new ArgumentNullException("layers");
   }
   // Equal indexes mean there is no pair of adjacent layers to count, so the result is 0. This is
   // checked before the range checks.
   if (indexFirstLayer == indexLastLayer) {
    return 0;
   }
   if (indexFirstLayer < 0 || indexFirstLayer >= layers.Count) {
    throw new ArgumentOutOfRangeException("indexFirstLayer", "Given layer index is out of range of the layer collection");
   }
   if (indexLastLayer < 0 || indexLastLayer >= layers.Count) {
    throw new ArgumentOutOfRangeException("indexLastLayer", "Given layer index is out of range of the layer collection");
   }
		// The indexes are swapped so the loop always runs upward. Passing (5, 2) counts the same
		// pairs as passing (2, 5).
		if (indexLastLayer < indexFirstLayer) {
    int temp = indexFirstLayer;
    indexFirstLayer = indexLastLayer;
    indexLastLayer = temp;
   }
   int edgeCrossingCount = 0;
   for (int n = indexFirstLayer; n < indexLastLayer; n ++) {
    GraphLayer layer1 = layers[n];
    GraphLayer layer2 = layers[n+1];
    // The pair (n, n+1) is skipped when layer n+1 holds a single node, because no two of its nodes
    // can form a pair.
    if (layer2.Count == 1) {
     // No edge crossings for layers having only one node
     continue;
    }
    Hashtable layerNodeTable = new Hashtable ();
    for (int i = 0; i < layer1.Count; i ++) {
     GraphNode node = layer1[i];
     layerNodeTable[node] = i;
    }
    for (int i = 0; i < layer2.Count; i ++) {
     GraphNode node1 = layer2[i];
     for (int j = i + 1; j < layer2.Count; j ++) {
      GraphNode node2 = layer2[j];
      // EdgeElement crossings are calculated as the number of nodes on the next layer having their ingoing connections reverted
      foreach (GraphNode successor1 in node1.IncomingConnections) {
       if (layerNodeTable.Contains(successor1)) {
        int index1 = (int) layerNodeTable[successor1];
        foreach (GraphNode successor2 in node2.IncomingConnections) {
         if (layerNodeTable.Contains(successor2)) {
          int index2 = (int) layerNodeTable[successor2];
          if (index2 < index1) {
           edgeCrossingCount ++;
          }
         }
        }
       }
      }
     }
    }
   }
   return edgeCrossingCount;
  }

  /// <summary>
  /// Returns the unique ID (hash code) of the edge connecting the given source and sink nodes
  /// </summary>
  /// <param name="source">The source node of the edge</param>
  /// <param name="sink">The sink node of the edge</param>
  /// <returns>Returns the unique ID (hash code) of the edge</returns>
  public static int GetEdgeID (GraphNode source, GraphNode sink) {
            // When both IDs are strings, the key is the hash of "source_sink". For example, nodes
            // "A" and "B" hash the text "A_B". This key indexes edgesByID everywhere, so any
            // change here moves every stored edge out of reach.
            if (source.ID is string && sink.ID is string) {
                return ((source.ID as string) + "_" + (sink.ID as string)).GetHashCode ();
            }
            /*The below code is actually similar to the source.GetHashCode() shifted, but this approach provides better results for strings*/
            long sourceHashCode = source.ID.GetHashCode ();
            long sinkHashCode = sink.ID.GetHashCode ();
            // For non-string IDs, the source hash is shifted into the high 32 bits and the sink
            // hash is added into the low bits. The 64-bit sum is then hashed through its decimal
            // string. Swapping source and sink gives a different value, so each direction gets its
            // own key.
            return ((sourceHashCode << 32) + sinkHashCode).ToString ().GetHashCode ();
  }

  /// <remarks>Algorithm uses cyclic BSF trees in order to find a valid cycle in the graph. Cycle pieces are joint in groups and neighbouring cycle nodes are checked for the
  /// the presence of a cycle piece which might not lie completely in the graph cycle. If such a piece is discovered, the cycle is enlargened. THe procedure takes place
  /// until no enlarging cycles were found.</remarks>
  /// <param name="pieces">Out parameter: collection of cycle pieces, consists of <see cref="Graph"/> containers</param>
  /// <returns>The separating cycle is the shortest cycle in the biconnected graph such that each of the remaining paths after separation lies completely either inside or outside of the cycle. If such a cycle was not found, a null value is returned</returns>
  public GraphNode[] GetSeparatingCycle (out GraphCollection pieces) {
   GraphNode[] cycle = this.FindCycle ();
   if (cycle == null) {
    pieces = new GraphCollection();
    return null;
   }
   return this.GetSeparatingCycle (cycle, out pieces);
  }

  /// <remarks>Algorithm uses cyclic BSF trees in order to separate all the routes from the cycle and plant them inside or outside of the cycle. If computation was successful,
  /// the given cycle is a separating cycle. If not, the enlarged cycle is returned instead (is a valid cycle as well). If there are no ways to enlarge the cycle then a null
  /// value is returned and the cycle given is not a sepatating one.</remarks>
  /// <param name="cycle">The cycle to be checked. A valid cycle is an array having at least three nodes first and last of which are connected by an edge</param>
  /// <param name="pieces">Out parameter: collection of cycle pieces, consists of <see cref="Graph"/> containers</param>
  /// <returns>The separating cycle is the shortest cycle in the biconnected graph such that each of the remaining paths after separation lies completely either inside or outside of the cycle. If such a cycle was not found, a null value is returned</returns>
  public GraphNode[] GetSeparatingCycle (GraphNode[] cycle, out GraphCollection pieces) {
   if (cycle == null) {
    throw new ArgumentNullException("cycle");
   }
   if (cycle.Length < 3) {
    throw new ArgumentException("GetSeparatingCycle cannot execute - given array is not a valid cycle.", "cycle");
   }
   if (!this.IsBiconnected) {
    throw new Exception("GetSeparatingCycle method can be executed only on a biconnected graph. This graph is not biconnected.");
   }
   pieces = new GraphCollection();
   Tree tree = null;
   bool enlargingCycle;
   // Each pass labels the pieces of the current cycle. Two or more pieces make the cycle
   // separating, and it is returned. A single piece makes the loop try to enlarge the cycle with a
   // shortest detour through that piece, placed between consecutive cycle nodes. When no detour is
   // found, the method gives up and returns null.
   do {
    // Construct a hashtable from the cycle nodes
    Hashtable hashedCycle = new Hashtable ();
    for (int i = 0; i < cycle.Length; i ++) {
     GraphNode node = cycle[i];
     hashedCycle[node.ID] = i;
    }
    TreeNode rootNode = new TreeNode (cycle[0]);
    tree = new Tree (rootNode);
    // The hashtable is in fact used as an array of pointers by putting in values of edges being the heads of the cycle pieces
    Hashtable edges = new Hashtable ();
    ArrayList labelledEdges = new ArrayList ();
    int labelIndex = 0;
    using (tree) {
     this.LabelCyclePieces (tree, rootNode, hashedCycle, edges, labelledEdges, labelIndex);
    }
    // The labelled edges are grouped by LabelIndex. The edges table holds each direction-specific
    // edge once, carrying the smallest label it received.
    foreach (GraphEdge edge in edges.Values) {
     labelIndex = (int) edge.CustomProperties["LabelIndex"];
     ((ArrayList) labelledEdges[labelIndex]).Add (edge);
    }
    for (int i = 0; i < labelledEdges.Count; i ++) {
     Graph subGraph = new Graph ();
     foreach (GraphEdge edge in labelledEdges[i] as ArrayList) {
      if (!subGraph.ContainsNodeID(edge.Source.ID)) {
       subGraph.Add(edge.Source);
      }
      if (!subGraph.ContainsNodeID(edge.Sink.ID)) {
       subGraph.Add(edge.Sink);
      }
      subGraph.AddEdge(subGraph[edge.Source.ID], subGraph[edge.Sink.ID]);
     }
     subGraph.Cache.Add("IsConnected", true, false);
     pieces.Add(subGraph);
    }
    // Unless the cycle leaves exactly one piece, it is a separating cycle
    if (labelledEdges.Count != 1) {
     return cycle;
    }
    enlargingCycle = false;
    // Otherwise find the routes connecting the pieces found and including them into the cycle
    ArrayList newCycle = new ArrayList (cycle);
    Graph enlargedGraph = pieces[0];
    for (int i = 0; i < newCycle.Count; i ++) {
     GraphNode firstNode = (GraphNode) newCycle[i];
     GraphNode secondNode = (i == newCycle.Count - 1) ? (GraphNode) newCycle[0] : (GraphNode) newCycle[i + 1];
     if (enlargedGraph.ContainsNodeID(firstNode.ID) && enlargedGraph.ContainsNodeID(secondNode.ID)) {
      GraphNode[] enlargingDetour = enlargedGraph.GetShortestPath (enlargedGraph[firstNode.ID], enlargedGraph[secondNode.ID]);
      if (enlargingDetour != null) {
       for (int j = 0; j < enlargingDetour.Length; j ++) {
        // The detour nodes are inserted after position i in order. They are taken from this graph
        // by ID, because the piece graph holds its own nodes.
        newCycle.Insert(i + j + 1, this[enlargingDetour[j].ID]);
       }
       enlargingCycle = true;
       break;
      }
     }
    }
    cycle = (GraphNode[]) newCycle.ToArray (typeof(GraphNode));
    // The pieces are cleared before the next pass, because they belonged to the old cycle.
    pieces.Clear ();
   } while (enlargingCycle);
   tree.Dispose ();
   return null;
  }

  /// <remarks>Works with acyclic paths only!</remarks>
  /// <returns>Shortest path connecting the two given nodes using BSF traversal</returns>
  public GraphNode[] GetShortestPath (GraphNode start, GraphNode finish) {
   if (start == null) {
    throw new ArgumentNullException("start");
   }
   if (start.Graph != this) {
    throw new ArgumentException("Given start node does not belong to the graph which GetShortestPath method is being executed", "start");
   }
   if (finish == null) {
    throw new ArgumentNullException("finish");
   }
   if (finish.Graph != this) {
    throw new ArgumentException("Given finish node does not belong to the graph which GetShortestPath method is being executed", "finish");
   }
   if (finish == null) {
    throw new ArgumentNullException("finish");
   }
   if (start == finish) {
    throw new ArgumentException("Given finish node is the same as the start node. GetShortestPath method cannot be used to find the shortest cycle.", "finish");
   }
   ArrayList outputList = new ArrayList ();
   Tree tree = this.GetBFSTree (start);
   using (tree) {
    TreeNode foundNode = tree[finish.ID];
    if (foundNode == null) {
     return null;
    }
    // The path is rebuilt from the BFS parent links. It excludes both start and finish and holds
    // only the nodes in between. A direct neighbour therefore gives an empty array, while an
    // unreachable finish gives null.
    while (true) {
     TreeNode node = foundNode.Parent;
     if (node == tree.Root) {
      break;
     }
     GraphNode graphNode = this[node.ID];
     outputList.Insert (0, graphNode);
     foundNode = node;
    }
   }
   return (GraphNode[]) outputList.ToArray (typeof(GraphNode));
  }

  /// <remarks>Works with acyclic paths only!</remarks>
  /// <returns>Shortest path connecting the two given nodes using BSF traversal</returns>
  public GraphNode[] GetShortestPath (GraphNode start, GraphNode finish, ConnectionFlow direction) {
   if (start == null) {
    throw new ArgumentNullException("start");
   }
   if (start.Graph != this) {
    throw new ArgumentException("Given start node does not belong to the graph which GetShortestPath method is being executed", "start");
   }
   if (finish == null) {
    throw new ArgumentNullException("finish");
   }
   if (finish.Graph != this) {
    throw new ArgumentException("Given finish node does not belong to the graph which GetShortestPath method is being executed", "finish");
   }
   if (finish == null) {
    throw new ArgumentNullException("finish");
   }
   if (start == finish) {
    throw new ArgumentException("Given finish node is the same as the start node. GetShortestPath method cannot be used to find the shortest cycle.", "finish");
   }
   ArrayList outputList = new ArrayList ();
   Tree tree = this.GetBFSTree (start, direction);
   using (tree) {
    TreeNode foundNode = tree[finish.ID];
    if (foundNode == null) {
     return null;
    }
    while (true) {
     TreeNode node = foundNode.Parent;
     if (node == tree.Root) {
      break;
     }
     GraphNode graphNode = this[node.ID];
     outputList.Insert (0, graphNode);
     foundNode = node;
    }
   }
   return (GraphNode[]) outputList.ToArray (typeof(GraphNode));
  }
  /// <summary>
  /// Returns sink nodes of a graph (nodes with no outgoing connections). Isolated nodes classify as sink nodes as well.
  /// </summary>
  /// <returns>Sink nodes</returns>
  public GraphNodeCollection GetSinkNodes () {
   GraphNodeCollection sinkNodes = new GraphNodeCollection();
   foreach (GraphNode node in this) {
    if (node.OutgoingConnections.Count == 0) {
     sinkNodes.Add(node);
    }
   }
   return sinkNodes;
  }

  /// <summary>
  /// Returns source nodes of a graph (nodes with no ingoing connections)
  /// </summary>
  /// <returns>Source nodes</returns>
  public GraphNodeCollection GetSourceNodes () {
   GraphNodeCollection sourceNodes = new GraphNodeCollection();
   foreach (GraphNode node in this) {
    if (node.IncomingConnections.Count == 0) {
     sourceNodes.Add(node);
    }
   }
   return sourceNodes;
  }

  /// <summary>
  /// Checks whether the graph contains an edge between the given source and sink nodes
  /// </summary>
  /// <param name="source">The source node. Cannot be null and must belong to graph itself</param>
  /// <param name="sink">The sink node. Cannot be null and must belong to graph itself</param>
  /// <returns>True if the graph contains an edge between the given source and sink nodes. Otherwise false</returns>
  public bool HasEdge(GraphNode source, GraphNode sink) {
   if (source == null) {
    return false;
   }
   if (source.Graph != this) {
    return false;
   }
   if (sink == null) {
    return false;
   }
   if (sink.Graph != this) {
    return false;
   }
   return source.OutgoingConnections.Contains(sink);
  }

  /// <summary>
  /// Returns the index of the given node in the graph
  /// </summary>
  /// <returns>The index of the given node or -1 if the item is not found</returns>
  public int IndexOf(GraphNode node) {
   return this.List.IndexOf(node);
  }

  /// <remarks>Algorithm takes advantage of DFS search for being able to label the BICONNECTED COMPONENT EDGES</remarks>
  /// <summary>
  /// Labels a biconnected component based on a given CheckBiconnected DFS populated tree
  /// </summary>
  /// <param name="tree">A DFS populated tree used in CheckBiconnected method</param>
  /// <param name="leafNode">Set a tree leaf node to zero (must be a valid tree node object)</param>
  /// <param name="labels">An array list of vertex label</param>
  /// <param name="labelIndex">A label for a current vertex</param>
  private void LabelBiconnectedComponents(Tree tree, TreeNode leafNode, ArrayList labels, int labelIndex) {
   int number = (int) leafNode.CustomProperties["SearchOrder"];
   GraphNode node = (GraphNode) this[leafNode.ID]; // Get the corresponding original node object
   // Both directions are walked, so the components are found on the undirected form of the graph.
   ArrayList connections = new ArrayList (node.OutgoingConnections);
   // Reverse the loop for more correct edge assignments (vertex labels and edge labels) when BackTrack value is the same
   connections.AddRange(node.IncomingConnections);
   foreach (GraphNode childNode in connections) {
    TreeNode child = (TreeNode) tree[childNode.ID];
    if (leafNode.Parent == child) {
     continue;
    }
    // Check whether there is a backward edge (not a tree edge) and it is not a parent
    if (child.Parent == leafNode || number > (int) child.CustomProperties["SearchOrder"]) {
     int currentLabelIndex = labelIndex;
     GraphEdge edgeLabel = null;
     // Build an edge for label and find edge direction in the graph
     if (this.HasEdge(node, childNode)) {
      edgeLabel = new GraphEdge (new GraphNode(leafNode), new GraphNode(child));
     }
     else {
      edgeLabel = new GraphEdge (new GraphNode (child), new GraphNode(leafNode));
     }
     bool fChild = child.Parent == leafNode;
     // A child whose BackTrack does not reach above this node starts a new component. Its edge and
     // its whole subtree get a new label list.
     if (fChild && (int) child.CustomProperties["BackTrack"] >= number) {
      currentLabelIndex = labels.Count;
     }
     ArrayList labelEdges = null;
     if (currentLabelIndex == labels.Count) {
      labelEdges = new ArrayList ();
      labels.Add(labelEdges);
     }
     else {
      labelEdges = labels[currentLabelIndex] as ArrayList;
     }
     labelEdges.Add (edgeLabel);
     if (fChild) {
      this.LabelBiconnectedComponents(tree, child, labels, currentLabelIndex);
     }
    }
   }
  }

  /// <remarks>Algorithm takes advantage of CheckBiconnected method adjusting it's DFS search for being able to label the BICONNECTED COMPONENT EDGES based on a given cycle</remarks>
  /// <param name="tree">A DFS populated tree used in CheckBiconnected method</param>
  /// <param name="leafNode">Set a tree leaf node to zero (must be a valid tree node object)</param>
  /// <param name="hashedCycle">A collection of hashed cycle with key values being their position in the tree</param>
  /// <param name="edges">Hashtable with keys being the cycle pieces heads (sources and sinks that are the part of the given cycle)</param>
  /// <param name="labels">An array list of vertex labels</param>
  /// <param name="labelIndex">A label for a current vertex</param>
  private void LabelCyclePieces(Tree tree, TreeNode leafNode, Hashtable hashedCycle, Hashtable edges, ArrayList labels, int labelIndex) {
   // Set the search order for the DFS algorithm
   int number = tree.Count - 1;
   leafNode.CustomProperties["SearchOrder"] = number;
   GraphNode originalNode = this[leafNode.ID];
   // If cycle pieces are present, need to address the fact that they may have the same destination differentiating it by their direction into or out of the cycle
   bool isCycleNode = hashedCycle.Contains(leafNode.ID); // Check whether the node is a cycle node
   ArrayList connections = new ArrayList (originalNode.OutgoingConnections);
   connections.AddRange(originalNode.IncomingConnections);
   foreach (GraphNode childNode in connections) {
    TreeNode child = (TreeNode) tree[childNode.ID];
    bool childCreated = false;         // Flag that the childNode was created and, actually, was not in the tree before
    // Add a new node to the tree (sets parent is implied is necessary)
    if (child == null) {
     child = new TreeNode (childNode);
     child.Parent = leafNode;
     childCreated = true;
    }
    // Check whether A STEP MUST BE SAVED IN THE TREE
    bool isChildCycleNode = hashedCycle.Contains(childNode.ID);
    // The edge must be saved if one or more of the following conditions are satisfied:
    // 1. An edge does not connect two nodes of the cycle: !isCycleNode || !isChildCycleNode
    // 2. An edge does not connect the cycle node and it neighbour in the cycle pieces head array: 
    //    Math.Abs((int) hashedCycle[treeNode.ID] - (int) hashedCycle[child.ID]) != 1
    // 3. An edge does not connect the first and last cycle nodes that are actuallyneighbours but being enumerated at the beginning and at the end of the cycle:
    //    !((int) hashedCycle[treeNode.ID] == 0 && (int) hashedCycle[child.ID] == hashedCycle.Count-1) &&
    //    !((int) hashedCycle[child.ID] == 0 && (int) hashedCycle[treeNode.ID] == hashedCycle.Count-1)
    // Note the following implication: if all the cycle nodes are surrounded by a cycle pieces
    // neighbouring cycle nodes are not added to the tree. However, the tree does not have a child
    // being a (cycle pieces) neighbour to a cycle node. So, the necessary edge saving will be missed
    if (!isCycleNode || !isChildCycleNode || Math.Abs ((int) hashedCycle[leafNode.ID] - (int) hashedCycle[childNode.ID]) != 1 && !((int) hashedCycle[leafNode.ID] == 0 && (int) hashedCycle[childNode.ID] == hashedCycle.Count-1) && !((int) hashedCycle[childNode.ID] == 0 && (int) hashedCycle[leafNode.ID] == hashedCycle.Count-1)) {
     // Check whether a step forward (from a cycle to the cycle piece) serves as a final destination
     GraphEdge labelingEdge = null;
     if (this.HasEdge(originalNode, childNode)) {
      labelingEdge = new GraphEdge (new GraphNode(leafNode), new GraphNode(child));
     }
     else {
      labelingEdge = new GraphEdge (new GraphNode(child), new GraphNode(leafNode));
     }
     // Increment the collection index if found a final destination node
     if (isCycleNode) {
      labelIndex = labels.Count;
     }
     int edgeID = GetEdgeID (labelingEdge.Source, labelingEdge.Sink);
     // An edge can be reached from both ends. The copy already stored keeps the smaller label
     // index, so each edge ends up in a single piece.
     if (edges.Contains(edgeID)) {
      // If the edge already exists in the table, compare the indices and save the element with the smallest index if necessary
      labelingEdge = (GraphEdge) edges[edgeID];
      int index = (int) labelingEdge.CustomProperties["LabelIndex"];
      if (labelIndex < index) {
       labelingEdge.CustomProperties["LabelIndex"] = labelIndex;
      }
     }
     else {
      labelingEdge.CustomProperties["LabelIndex"] = labelIndex;
      edges[edgeID] = labelingEdge;
      // Insert the an item into the collection if necessarry
      if (labelIndex == labels.Count) {
       ArrayList cyclePiece = new ArrayList ();
       labels.Add (cyclePiece);
      }
     }
    }
    // Recursive traversal of tree nodes means that:
    // An edge between an originaNode and an childNode was saved already
    // if ended into one of the cycle
    if (childCreated) {
     this.LabelCyclePieces(tree, child, hashedCycle, edges, labels, labelIndex);
    }
   }
  }

  /// <summary>
  /// Called by a node's connection list after an edge was added through it.
  /// </summary>
  internal void ConnectionAdded(GraphNode source, GraphNode sink) {
   this.edgeCount++;
   this.OnAddEdge(source, sink);
  }

  /// <summary>
  /// Called by a node's connection list after an edge was removed through it.
  /// </summary>
  internal void ConnectionRemoved(GraphNode source, GraphNode sink) {
   if (this.edgesByID != null) {
    this.edgesByID.Remove(GetEdgeID(source, sink));
   }
   this.edgeCount--;
   this.OnRemoveEdge(source, sink);
  }

  /// <summary>
  /// Occurs when an AddEdge method action is taking place.
  /// </summary>
  /// <param name="source">Source node.</param>
  /// <param name="sink">Sink node.</param>
  protected virtual void OnAddEdge (GraphNode source, GraphNode sink) {
   // Any edge change clears all cached analysis results. Otherwise IsConnected and the other
   // cached properties could return stale values.
   this.Cache.Remove ("IsConnected");
   this.Cache.Remove ("IsBiconnected");
   this.Cache.Remove ("IsBipartite");
   this.Cache.Remove ("IsAcyclic");
   this.Cache.Remove ("IsPlanar");
  }

  /// <remarks>Remembers the nodes being cleared so that they can be detached from the graph afterwards</remarks>
  protected override void OnClear() {
   if (this.List.Count > 0) {
    if (this.clearedNodes == null) {
     this.clearedNodes = new ArrayList ();
    }
    // The nodes are remembered before the list empties, because OnClearComplete runs after the
    // items are gone and must still unregister their IDs and detach them.
    this.clearedNodes.AddRange (this.List);
   }
   base.OnClear();
  }

  /// <summary>
  /// Occurs after a graph has been cleared.
  /// </summary>
  protected override void OnClearComplete() {
   base.OnClearComplete();
   if (this.clearedNodes != null && this.clearedNodes.Count > 0) {
    foreach (GraphNode node in this.clearedNodes) {
     this.nodesByID.Remove(node.ID);
     node.RemoveFromGraph(this);
    }
    this.clearedNodes.Clear();
    this.Cache.Remove ("IsConnected");
    this.Cache.Remove ("IsBiconnected");
    this.Cache.Remove ("IsBipartite");
    this.Cache.Remove ("IsAcyclic");
    this.Cache.Remove ("IsPlanar");
   }
  }

  /// <remarks>Checks whether the given nodes have the same IDs as present in the graph or there are duplicates in the graph itself.</remarks>
  protected override void OnInsert(int index, object item) {
   // Check whether the record already exists
   base.OnInsert(index, item);
   // base.OnInsert runs before the duplicate checks. Duplicate nodes and duplicate IDs both throw,
   // so nodesByID keeps one node per ID.
   if (this.List.Contains(item)) {
    throw new ArgumentException("Duplicate nodes are not allowed to be added to the graph.", "item");
   }
   if (this.ContainsNodeID((item as GraphNode).ID)) {
    throw new ArgumentException("Nodes with duplicate IDs are not allowed to be added to the graph.", "item");
   }
  }

  /// <summary>
  /// Occurs after a node has been inserted.
  /// </summary>
  protected override void OnInsertComplete(int index, object item) {
   base.OnInsertComplete(index, item);
   GraphNode node = item as GraphNode;
   // The node is registered by ID and attached to this graph. The string indexer, ContainsNodeID
   // and the node.Graph checks all depend on this.
   this.nodesByID[node.ID] = node;
   node.AddToGraph(this);
   // Clear main node cache
   this.Cache.Remove ("IsConnected");
   this.Cache.Remove ("IsBiconnected");
   this.Cache.Remove ("IsBipartite");
   this.Cache.Remove ("IsAcyclic");
   this.Cache.Remove ("IsPlanar");
  }

  /// <summary>
  /// Occurs after a node has been removed.
  /// </summary>
  protected override void OnRemoveComplete(int index, object item) {
   base.OnRemoveComplete(index, item);
   GraphNode node = item as GraphNode;
   this.nodesByID.Remove(node.ID);
   node.RemoveFromGraph(this);
   this.Cache.Remove ("IsConnected");
   this.Cache.Remove ("IsBiconnected");
   this.Cache.Remove ("IsBipartite");
   this.Cache.Remove ("IsAcyclic");
   this.Cache.Remove ("IsPlanar");
  }

  /// <summary>
  /// Occurs when a RemoveEdge method action is taking place.
  /// </summary>
  protected virtual void OnRemoveEdge (GraphNode source, GraphNode sink) {
   this.Cache.Remove ("IsConnected");
   this.Cache.Remove ("IsBiconnected");
   this.Cache.Remove ("IsBipartite");
   this.Cache.Remove ("IsAcyclic");
   this.Cache.Remove ("IsPlanar");
  }

  /// <summary>
  /// Occurs when a graph element is being replaced.
  /// </summary>
  protected override void OnSet(int index, object oldItem, object newItem) {
   base.OnSet(index, oldItem, newItem);
   // Setting the same node into its own slot skips the duplicate checks. Those checks would
   // otherwise fail on the node itself.
   if (oldItem != newItem) {
    if (this.List.Contains(newItem)) {
     throw new ArgumentException("Duplicate nodes are not allowed to be added to the graph.", "newItem");
    }
    if (this.ContainsNodeID((newItem as GraphNode).ID)) {
     throw new ArgumentException("Nodes with duplicate IDs are not allowed to be added to the graph.", "newItem");
    }
   }
  }

  /// <summary>
  /// Occurs after a graph element has been replaced.
  /// </summary>
  protected override void OnSetComplete(int index, object oldItem, object newItem) {
   base.OnSetComplete(index, oldItem, newItem);
   GraphNode oldNode = oldItem as GraphNode;
   this.nodesByID.Remove(oldNode.ID);
   GraphNode newNode = newItem as GraphNode;
   this.nodesByID[newNode.ID] = newNode;
   oldNode.RemoveFromGraph(this);
   newNode.AddToGraph(this);
   this.Cache.Remove ("IsConnected");
   this.Cache.Remove ("IsBiconnected");
   this.Cache.Remove ("IsBipartite");
   this.Cache.Remove ("IsAcyclic");
   this.Cache.Remove ("IsPlanar");
  }

  /// <remarks>Only elements derived from <see cref="GraphNode"/> are allowed to be added to the graph</remarks>
  /// <summary>
  /// Occurs when graph validates a value.
  /// </summary>
  protected override void OnValidate(object value) {
   base.OnValidate(value);
   if (!(value is GraphNode)) {
    throw new ArgumentException ("Graph accepts objects of type GraphNode only", "value");
   }
  }

  /// <remarks>The populated tree has no sorting beyond graph build-in sorting algorithms in hash table navigation, namely <b>Queue</b></remarks>
  /// <summary>
  /// Populates <b>BFS tree</b> with leafNodes as they appear by <b>Queue</b> linked list
  /// </summary>
  /// <param name="tree">A tree to be populated with BFS method</param>
  /// <param name="leafNodes">Collection of graph leaf nodes used for recursive call, can start with any specified nodes as well</param>
  private void PopulateBFSTree(Tree tree, ArrayList leafNodes) {
   ArrayList childLevel = new ArrayList ();
   foreach (TreeNode node in leafNodes) {
    // The traversal stops as soon as the tree holds every graph node.
    if (tree.Count == this.Count) {
     break;
    }
    GraphNode graphNode = (GraphNode) this[node.ID];
    ArrayList connections = new ArrayList (graphNode.OutgoingConnections);
    connections.AddRange(graphNode.IncomingConnections);
    foreach (GraphNode childNode in connections) {
     // The parent is skipped, so the edge just used to arrive here is not followed back.
     if (node.Parent != null && childNode.ID == node.Parent.ID) {
      continue;
     }
     if (!tree.ContainsNodeID(childNode.ID)) {
      TreeNode child = new TreeNode (childNode);
      child.Parent = node;
      // Get tree edge corresponding the node
      int edgeID = graphNode.OutgoingConnections.Contains(childNode) ? GetEdgeID (graphNode, childNode) : GetEdgeID (childNode, graphNode);
      if (this.edgesByID.Contains(edgeID)) {
       GraphEdge edge = this.edgesByID[edgeID] as GraphEdge;
       TreeEdge treeEdge = tree.GetEdge (node, child);
       treeEdge.ElementType = edge.ElementType;
       treeEdge.Element = edge.Element;
       treeEdge.Text = edge.Text;
       treeEdge.Data = edge.Data;
       edge.CustomProperties.CopyProperties(treeEdge.CustomProperties);
      }
      if (tree.Count == this.Count) {
       break;
      }
      childLevel.Add (child);
     }
    }
   }
   // Each call handles one BFS level and recurses on the next, until no new children appear or
   // every node is in the tree.
   if (childLevel.Count > 0 && tree.Count < this.Count) {
    this.PopulateBFSTree (tree, childLevel);
   }
  }

  /// <summary>
  /// Populates BFS tree starting at the given leaf node along the given connections
  /// </summary>
  /// <param name="tree">The tree to be populated</param>
  /// <param name="leafNodes">Collection of graph nodes starting from where the traversal will take place</param>
  /// <param name="direction">Specifies which way to move along the nodes</param>
  private void PopulateBFSTree(Tree tree, ArrayList leafNodes, ConnectionFlow direction) {
   ArrayList childLevel = new ArrayList ();
   foreach (TreeNode node in leafNodes) {
    if (tree.Count == this.Count) {
     break;
    }
    GraphNode graphNode = (GraphNode) this[node.ID];
    foreach (GraphNode childNode in direction == ConnectionFlow.Outgoing ? graphNode.OutgoingConnections : graphNode.IncomingConnections) {
     if (!tree.ContainsNodeID (childNode.ID)) {
      TreeNode child = new TreeNode (childNode);
      child.Parent = node;
      // Get tree edge corresponding the node
      int edgeID = direction == ConnectionFlow.Outgoing ? GetEdgeID (graphNode, childNode) : GetEdgeID (childNode, graphNode);
      if (this.edgesByID.Contains (edgeID)) {
       GraphEdge edge = this.edgesByID[edgeID] as GraphEdge;
       TreeEdge treeEdge = tree.GetEdge (node, child);
       treeEdge.ElementType = edge.ElementType;
       treeEdge.Element = edge.Element;
       treeEdge.Text = edge.Text;
       treeEdge.Data = edge.Data;
       edge.CustomProperties.CopyProperties (treeEdge.CustomProperties);
      }
      if (tree.Count == this.Count) {
       break;
      }
      childLevel.Add (child);
     }
    }
   }
   if (childLevel.Count > 0 && tree.Count < this.Count) {
    this.PopulateBFSTree (tree, childLevel, direction);
   }
  }

  /// <remarks>Follows the Tarjan algorithm for populating a DFS tree in order to check for biconnectivity: each ingoing connection for a leafNode is treated as a back link so that the traversing cannot have any loops</remarks>
  /// <summary>
  /// Populates a DFS search for obtaining constructed search order and back track values to find whether the graph is biconnected. Explores the network along the outgoing connections
  /// </summary>
  /// <param name="tree">A tree to be populated with a DFS method</param>
  /// <param name="leafNode">A graph leaf node used for recursive call, can start with any specified node as well</param>
  private void PopulateCheckBiconnectedTree(Tree tree, TreeNode leafNode) {
   // Alter the search order for the DFS algorithm
   int order = tree.Count - 1;
   leafNode.CustomProperties["SearchOrder"] = order;
   int backtrack = order;
   GraphNode node = this[leafNode.ID]; // Get the corresponding graph node
   ArrayList connections = new ArrayList (node.OutgoingConnections);
   connections.AddRange (node.IncomingConnections);
   int index = 0;
   foreach (GraphNode childNode in connections) {
    if (leafNode.Parent != null && childNode.ID == leafNode.Parent.ID) {
     continue;
    }
    if (tree.ContainsNodeID (childNode.ID)) {
     // Back track
     if (backtrack > 0) {
      int childOrder = (int) tree[childNode.ID].CustomProperties["SearchOrder"];
      if (childOrder < backtrack) {
       backtrack = childOrder;
      }
     }
    }
    else {
     // Depth search
     TreeNode child = new TreeNode (childNode);
     child.Parent = leafNode;
     this.PopulateCheckBiconnectedTree (tree, child);
     if (backtrack > 0) {
      // Children are created in connection order, so the index counts only the tree children of
      // this node and matches leafNode.Children.
      int childBackTrack = (int) leafNode.Children[index].CustomProperties["BackTrack"];
      if (childBackTrack < backtrack) {
       backtrack = childBackTrack;
      }
     }
     index ++;
    }
   }
   leafNode.CustomProperties["BackTrack"] = backtrack;
  }

  /// <remarks>Algorithm has no deal with repeated edges in the connected component. Thus the multy-edges have not to be checked separately at all</remarks>
  /// <summary>
  /// Populates a DFS search in order to check whether a graph is bipartite
  /// </summary>
  /// <param name="tree">A tree to be populated with a DFS method</param>
  /// <param name="leafNode">A graph leaf node used for recursive call, can start with any specified node as well</param>
  /// <returns>True if the tree is bipartite (graph is bipartite) and false if not</returns>
  private bool PopulateCheckBipartiteTree(Tree tree, TreeNode leafNode, int colorIndex) {
   leafNode.CustomProperties["ColorIndex"] = colorIndex;
   // Toggle the value of color index
   colorIndex = colorIndex != 0 ? 0 : 1;
   GraphNode graphNode = this[leafNode.ID]; // Get the corresponding graph node
   ArrayList connections = new ArrayList (graphNode.OutgoingConnections);
   connections.AddRange (graphNode.IncomingConnections);
   foreach (GraphNode childNode in connections) {
    if (leafNode.Parent != null && childNode.ID == leafNode.Parent.ID) {
     continue;
    }
    if (tree.ContainsNodeID (childNode.ID)) {
     // Check for color equality
     if ((int) tree[childNode.ID].CustomProperties["ColorIndex"] != colorIndex) {
      // Break if the node has been already colored with the same color
      return false;
     }
    }
    else {
     // Depth search
     TreeNode child = new TreeNode (childNode);
     child.Parent = leafNode;
     if (!this.PopulateCheckBipartiteTree (tree, child, colorIndex)) {
      return false;
     }
    }
   }
   // The tree has been fully colored, no errors have been detected
   return true;
  }

  /// <remarks>Populates a DFS tree following only the outgoing connections</remarks>
  /// <summary>
  /// Populates a DFS tree with leafNodes coming as they appear by recursively calling the method
  /// </summary>
  /// <param name="tree">A tree to be populated with a DFS method</param>
  /// <param name="leafNode">A graph leaf node used for recursive call, can start with any specified node as well</param>
  private void PopulateDFSTree(Tree tree, TreeNode leafNode) {
   GraphNode graphNode = this[leafNode.ID];
   ArrayList connections = new ArrayList (graphNode.OutgoingConnections);
   connections.AddRange(graphNode.IncomingConnections);
   foreach (GraphNode childNode in connections) {
    if (tree.Count == this.Count) {
     return;
    }
    if (leafNode.Parent != null && childNode.ID == leafNode.Parent.ID) {
     continue;
    }
    if (!tree.ContainsNodeID(childNode.ID)) {
     TreeNode child = new TreeNode (childNode);
     child.Parent = leafNode;
     // Get a corresponding tree edge
     int edgeID = graphNode.OutgoingConnections.Contains(childNode) ? GetEdgeID(graphNode, childNode) : GetEdgeID(childNode, graphNode);
     if (this.edgesByID.Contains(edgeID)) {
      GraphEdge edge = this.edgesByID[edgeID] as GraphEdge;
      TreeEdge treeEdge = tree.GetEdge(leafNode, child);
      treeEdge.ElementType = edge.ElementType;
      treeEdge.Element = edge.Element;
      treeEdge.Text = edge.Text;
      treeEdge.Data = edge.Data;
      edge.CustomProperties.CopyProperties(treeEdge.CustomProperties);
     }
     this.PopulateDFSTree(tree, child);
    }
   }
  }

  /// <summary>
  /// Populates a DFS tree starting at the given leaf node along the given connections
  /// </summary>
  /// <param name="tree">The tree to be populated</param>
  /// <param name="leafNodes">Collection of graph nodes starting from where the traversal will take place</param>
  /// <param name="direction">Specifies which way to build the tree</param>
  private void PopulateDFSTree (Tree tree, TreeNode leafNode, ConnectionFlow direction) {
   GraphNode graphNode = this[leafNode.ID];
   foreach (GraphNode childNode in direction == ConnectionFlow.Outgoing ? graphNode.OutgoingConnections : graphNode.IncomingConnections) {
    if (tree.Count == this.Count) {
     return;
    }
    if (!tree.ContainsNodeID (childNode.ID)) {
     TreeNode child = new TreeNode (childNode);
     child.Parent = leafNode;
     // Get a corresponding tree edge
     int edgeID = direction == ConnectionFlow.Outgoing ? GetEdgeID (graphNode, childNode) : GetEdgeID (childNode, graphNode);
     if (this.edgesByID.Contains (edgeID)) {
      GraphEdge edge = this.edgesByID[edgeID] as GraphEdge;
      TreeEdge treeEdge = tree.GetEdge (leafNode, child);
      treeEdge.ElementType = edge.ElementType;
      treeEdge.Element = edge.Element;
      treeEdge.Text = edge.Text;
      treeEdge.Data = edge.Data;
      edge.CustomProperties.CopyProperties (treeEdge.CustomProperties);
     }
     this.PopulateDFSTree (tree, child, direction);
    }
   }
  }

  /// <remarks>Practically uses the same algorithm as CheckBiconnect method, but instead of performing all the operations the cycle is found and returned</remarks>
  /// <summary>
  /// Populates a DFS search in order to find a single cycle in the given tree. Follows only the outgoing connections of nodes.
  /// </summary>
  /// <param name="tree">A tree to be populated with a DFS method</param>
  /// <param name="leafNode">A graph leaf node used for recursive call, can start with any specified node as well</param>
  /// <returns>Null value of no cycle was found or an array of nodes forming a cycle if it has been found</returns>
  private GraphNode[] PopulateFindCycleTree (Tree tree, TreeNode leafNode) {
   GraphNode graphNode = this[leafNode.ID];	// Get a matching graph node
   ArrayList connections = new ArrayList (graphNode.OutgoingConnections);
   connections.AddRange(graphNode.IncomingConnections);
   foreach (GraphNode childNode in connections) {
    if (leafNode.Parent != null && childNode.ID == leafNode.Parent.ID) {
     continue;
    }
    if (tree.ContainsNodeID (childNode.ID)) {
     TreeNode child = tree[childNode.ID];
     // Find the cycle
     ArrayList outputList = new ArrayList ();
     // The cycle runs from the current node up through its parents to the already-visited node.
     // The array starts at that visited node and ends at the current node.
     for (TreeNode node = leafNode; node != child.Parent; node = node.Parent) {
      outputList.Insert (0, (GraphNode) this[node.ID]);
     }
     return (GraphNode[]) outputList.ToArray (typeof(GraphNode));
    }
    else {
     // Depth search
     TreeNode child = new TreeNode (childNode);
     child.Parent = leafNode;
     GraphNode[] cycle = this.PopulateFindCycleTree (tree, child);
     if (cycle != null) {
      return cycle;
     }
    }
   }
   return null;
  }

  /// <summary>
  /// Populates a DFS search in order to find a single cycle in the given tree starting at a specified tree root node. Follows only the outgoing connections of nodes.
  /// </summary>
  /// <param name="tree">A tree to be populated with a DFS method</param>
  /// <param name="leafNode">A graph leaf node used for recursive call, can start with any specified node as well</param>
  /// <returns>Null value of no cycle was found or an array of nodes forming a cycle if it has been found</returns>
  private GraphNode[] PopulateFindRootCycleTree (Tree tree, TreeNode leafNode) {
   GraphNode graphNode = this[leafNode.ID];	// Get a matching graph node
   ArrayList connections = new ArrayList (graphNode.OutgoingConnections);
   connections.AddRange(graphNode.IncomingConnections);
   foreach (GraphNode childNode in connections) {
    if (leafNode.Parent != null && childNode.ID == leafNode.Parent.ID) {
     continue;
    }
    if (tree.ContainsNodeID (childNode.ID)) {
     // Only edges leading back to the root close a cycle here. Visited non-root nodes are skipped,
     // so the cycle always passes through the starting node.
     if (childNode.ID == tree.Root.ID) {
      // Find the root cycle
      ArrayList outputList = new ArrayList ();
      for (TreeNode node = leafNode; node != null; node = node.Parent) {
       outputList.Insert (0, (GraphNode) this[node.ID]);
      }
      return (GraphNode[]) outputList.ToArray (typeof(GraphNode));
     }
     else {
      continue;
     }
    }
    else {
     // Depth search
     TreeNode child = new TreeNode (childNode);
     child.Parent = leafNode;
     GraphNode[] cycle = this.PopulateFindRootCycleTree (tree, child);
     if (cycle != null) {
      return cycle;
     }
    }
   }
   return null;
  }

  /// <summary>
  /// Populates a DFS search based on a tree cycle found by FindCycle method in order to find a single cycle in the given tree. Cycle leads all over the outgoing/incoming connections of nodes or both being oriented.
  /// </summary>
  /// <param name="tree">A tree to be populated with a DFS method</param>
  /// <param name="leafNode">A graph leaf node used for recursive call, can start with any specified node as well</param>
  /// <param name="direction">Specifies which node connection to use for building the tree</param>
  /// <returns>Null value of no cycle was found or an array of nodes forming a cycle if it has been found</returns>
  private GraphNode[] PopulateFindRootCycleTree (Tree tree, TreeNode leafNode, ConnectionFlow direction) {
   GraphNode graphNode = this[leafNode.ID];	// Get a matching graph node
   foreach (GraphNode childNode in direction == ConnectionFlow.Outgoing ? graphNode.OutgoingConnections : graphNode.IncomingConnections) {
    if (tree.ContainsNodeID(childNode.ID)) {
     if (childNode.ID == tree.Root.ID) {
      // Find the root cycle
      ArrayList outputList = new ArrayList ();
      for (TreeNode node = leafNode; node != null; node = node.Parent) {
       outputList.Insert (0, (GraphNode) this[node.ID]);
      }
      return (GraphNode[]) outputList.ToArray (typeof(GraphNode));
     }
     else {
      continue;
     }
    }
    else {
     // Depth search
     TreeNode child = new TreeNode (childNode);
     child.Parent = leafNode;
     GraphNode[] cycle = this.PopulateFindRootCycleTree (tree, child, direction);
     if (cycle != null) {
      return cycle;
     }
    }
   }
   return null;
  }

  /// <remarks>Reducing edge crossing might produce coinciding edges!</remarks>
  /// <summary>
  /// Reduces the number of edge crossings along all the layers of the layer collection
  /// </summary>
  /// <param name="layers">Collection of the drawing layers</param>
  public void ReduceEdgeCrossings(GraphLayerCollection layers) {
   if (layers == null) {
    throw new ArgumentNullException("layers");
   }
   if (layers.Count == 1) {
    // No edge crossings for the one-layer collection
    return;
   }
   // Correct invalid connections by moving successor nodes on one level once along the layers to pariticipate in reducing the number of the edges
   Hashtable sameLayerNeighbourOnLeft = new Hashtable ();
   Hashtable sameLayerNeighbourOnRight = new Hashtable ();
   // Connected nodes on the same layer are pulled next to each other. The first such predecessor
   // is placed on the left of the successor and a second one on the right. These pairings are kept
   // in the two tables and applied again after every reordering.
   for (int n = 0; n < layers.Count; n ++) {
    GraphLayer layer = layers[n];
    for (int i = 0; i < layer.Count; i ++) {
     GraphNode node = (GraphNode) layer[i];
     foreach (GraphNode successor in node.OutgoingConnections) {
      int index = ((IList) layer).IndexOf(successor);
      if (index != -1) {
       if (!sameLayerNeighbourOnLeft.Contains(successor)) {
        sameLayerNeighbourOnLeft[successor] = node;
        if (index != i + 1) {
         layer.RemoveAt(index);
         if (index < i) {
          ((IList) layer).Insert(i, successor);
          // Moving the successor to before position i shifts the current node one place right.
          // Stepping i back makes the loop look at this position again.
          i --;
         }
         else {
          ((IList) layer).Insert(i+1, successor);
         }
        }
       }
       else if (!sameLayerNeighbourOnRight.Contains(successor)) {
        sameLayerNeighbourOnRight[successor] = node;
        if (index != i - 1) {
         layer.RemoveAt(index);
         if (index < i) {
          ((IList) layer).Insert(i - 1, successor);
         }
         else {
          ((IList) layer).Insert(i, successor);
          i --;
         }
        }
       }
      }
     }
    }
   }
   // Sweeps run from both ends toward the middle, one pass downward and one pass upward each
   // round. They stop as soon as the range between the two ends has no crossings. When the indexes
   // meet on the middle layer, it is placed using the layers on both sides of it.
   for (int i = 0, j = layers.Count-1; i <= j; i ++, j --) {
    // Use the combined downward and upward movement if two mid-placed layers remain
    if (i == j) {
     this.ReduceEdgeCrossingsUsingTwoFixedLayers(layers,i-1,j+1,sameLayerNeighbourOnRight,sameLayerNeighbourOnLeft);
     break;
    }
    else {
     this.ReduceEdgeCrossingsUsingOneFixedLayer(layers,i,j,sameLayerNeighbourOnRight,sameLayerNeighbourOnLeft);
     if (this.GetEdgeCrossingCount(layers, i, j) == 0) {
      break;
     }
     this.ReduceEdgeCrossingsUsingOneFixedLayer(layers,j,i,sameLayerNeighbourOnRight,sameLayerNeighbourOnLeft);
    }
    if (this.GetEdgeCrossingCount(layers, i, j) == 0) {
     break;
    }
   }
  }

  /// <summary>
  /// Reduces the number of edge crossings by modifying the coordinates of the nodes on the first of the given layer indices by using the position of the neighbouring node (node placed directly above/below) in a given layer as a reference
  /// </summary>
  /// <param name="layers">Collection of the drawing layers</param>
  /// <param name="indexFirstLayer">Index of the layer which coordinates to be modified</param>
  /// <param name="indexLastLayer">Index of the reference layer</param>
  /// <param name="sameLayerNeighbourOnLeft">A collection of same-level neighbours placed on the left side of the nodes</param>
  /// <param name="sameLayerNeighbourOnRight">A collection of same-level neighbours placed on the right side of the nodes</param>
  private void ReduceEdgeCrossingsUsingOneFixedLayer(GraphLayerCollection layers, int indexFirstLayer, int indexLastLayer, Hashtable sameLayerNeighbourOnLeft, Hashtable sameLayerNeighbourOnRight) {
   if (layers == null) {
    throw new ArgumentNullException("layers");
   }
   if (sameLayerNeighbourOnLeft == null) {
    throw new ArgumentNullException("sameLayerNeighbourOnLeft");
   }
   if (sameLayerNeighbourOnRight == null) {
    throw new ArgumentNullException("sameLayerNeighbourOnRight");
   }
   if (indexFirstLayer == indexLastLayer || layers.Count < 2) {
    return;
   }
   if (indexFirstLayer < 0 || indexFirstLayer >= layers.Count) {
    throw new ArgumentOutOfRangeException("indexFirstLayer", "Given layer index is out of range of the layer collection");
   }
   if (indexLastLayer < 0 || indexLastLayer >= layers.Count) {
    throw new ArgumentOutOfRangeException("indexLastLayer", "Given layer index is out of range of the layer collection");
   }
   bool fDownward = indexFirstLayer < indexLastLayer;
   int iterations = Math.Abs(indexLastLayer-indexFirstLayer);
   for (int i = 0; i < iterations; i ++) {
    int layerIndex = fDownward ? indexFirstLayer + i : indexFirstLayer - i;
    GraphLayer layer = layers[layerIndex];
    GraphLayer adjacentLayer = fDownward ? layers[layerIndex+1] : layers[layerIndex-1];
    if (layer.Count == 1 || adjacentLayer.Count == 1) {
     continue;
    }
    SortedList reorderedList = new SortedList ();
    Hashtable accumulatedCoordinates = new Hashtable ();
    // Walk through all the nodes of the lower layers using the upper layer coordinates as the reference
    for (int m = 0; m < adjacentLayer.Count; m ++) {
     GraphNode baseAdjacentNode = adjacentLayer[m];
     // Accumulate a number of successors on the layer considered
     int mutualSuccessors = 0;
     for (int n = 0; n < layer.Count; n ++) {
      GraphNode baseMainNode = layer[n];
      if ((fDownward && baseAdjacentNode.IncomingConnections.Contains(baseMainNode)) || (!fDownward && baseAdjacentNode.OutgoingConnections.Contains(baseMainNode))) {
       mutualSuccessors ++;
      }
     }
     // Calculate the base location for the node (position, the midian point of successor layer positions or the element width/2 (invalid layouts))
     double baseLocation = 0.0;
     if (mutualSuccessors > 0) {
      int accumulativeIndex = 0;
      for (int i2 = 0; i2 < layer.Count; i2 ++) {
       GraphNode node2 = layer[i2];
       if ((fDownward && baseAdjacentNode.IncomingConnections.Contains(node2)) || (!fDownward && baseAdjacentNode.OutgoingConnections.Contains(node2))) {
        accumulativeIndex ++;
        // The reference position is the median of the node's neighbours in the fixed layer. For
        // example, 4 neighbours at positions 1, 3, 5, 7 reach the threshold 2.5 at the third one,
        // giving position 5.
        if (accumulativeIndex >= (mutualSuccessors + 1.0) / 2.0) {
         baseLocation = i2;
         break;
        }
       }
      }
     }
     // Nodes with the same median share one group, ordered by the mean position of their
     // neighbours. Ties go to the side with the even neighbour count. SortedList then rebuilds the
     // layer in ascending median order.
     if (reorderedList.ContainsKey(baseLocation)) {
      // Modify the base location in case several nodes might be reordered by using the data from the successors and conditions
      GraphNodeCollection reorderingNodes = reorderedList[baseLocation] as GraphNodeCollection;
      double baseAdjacentNodeLocation = 0.0;
      if (mutualSuccessors > 0) {
       foreach (GraphNode successor in fDownward ? baseAdjacentNode.IncomingConnections : baseAdjacentNode.OutgoingConnections) {
        // Ignore those nodes that do not belong to the Level in question
        if (((IList) layer).Contains(successor)) {
         baseAdjacentNodeLocation += ((IList) layer).IndexOf(successor);
        }
       }
       baseAdjacentNodeLocation /= mutualSuccessors;
      }
      accumulatedCoordinates[baseAdjacentNode] = baseAdjacentNodeLocation;
      // Find the suitable position inside a node colission group
      int j = 0;
      for (; j < reorderingNodes.Count; j ++) {
       GraphNode testingNode = reorderingNodes[j];
       // First try to get the accumulated base location value
       double nodeLocation = 0.0;
       int connectedSuccessorCount = 0; // Must be different from mutualSuccessors
       if (accumulatedCoordinates.Contains(testingNode)) {
        nodeLocation = (double) accumulatedCoordinates[testingNode];
        foreach (GraphNode successor in fDownward ? testingNode.IncomingConnections : testingNode.OutgoingConnections) {
         // Ignore those nodes that do not belong to the Level in question
         if (((IList) layer).Contains(successor)) {
          connectedSuccessorCount ++;
         }
        }
       }
       else {
        if ((fDownward && testingNode.IncomingConnections.Count > 0) || (!fDownward && testingNode.OutgoingConnections.Count > 0)) {
         foreach (GraphNode successor in fDownward ? testingNode.IncomingConnections : testingNode.OutgoingConnections) {
          // Ignore those nodes that do not belong to the Level in question
          if (((IList) layer).Contains(successor)) {
           nodeLocation += ((IList) layer).IndexOf(successor);
           connectedSuccessorCount ++;
          }
         }
         if (connectedSuccessorCount > 0) {
          nodeLocation /= connectedSuccessorCount;
         }
        }
        // Cache the calculated coordinate
        accumulatedCoordinates[testingNode] = nodeLocation;
       }
       // Make a decision
       if (nodeLocation > baseAdjacentNodeLocation || (nodeLocation == baseAdjacentNodeLocation && mutualSuccessors%2 == 1 && connectedSuccessorCount%2 == 0)) {
        break;
       }
      }
      ((IList) reorderingNodes).Insert(j, baseAdjacentNode);
     }
     else {
      GraphNodeCollection reorderingNodes = new GraphNodeCollection();
      reorderingNodes.Add(baseAdjacentNode);
      reorderedList[baseLocation] = reorderingNodes;
     }
    }
    adjacentLayer.Clear();
    for (int m = 0; m < reorderedList.Count; m ++) {
     GraphNodeCollection reorderingNodes = reorderedList.GetByIndex(m) as GraphNodeCollection;
     adjacentLayer.AddRange(reorderingNodes);
    }
    // Cache node locations in a hash table for better performance due to the subsequent edge crossing calculation
    Hashtable secondPositions = new Hashtable ();
    for (int idx = 0; idx < layer.Count; idx ++) {
     GraphNode node = layer[idx];
     secondPositions[node] = idx;
    }
    // A sweep of adjacent swaps repeats while the total crossing count keeps falling. It stops
    // once the count does not improve or reaches zero.
    int originalCrossingCount = int.MaxValue;
    bool nodesMoved;
    do {
     int possibleCrossingCount = 0;
     Hashtable edgeMoveCrossingCounts = new Hashtable ();
     for (int testing = 0; testing < adjacentLayer.Count; testing ++) {
      GraphNode testingNode = (GraphNode) adjacentLayer[testing];
      for (int m = 0; m < adjacentLayer.Count; m ++) {
       if (m == testing) {
        continue;
       }
       GraphNode moveNode = (GraphNode) adjacentLayer[m];
       // Get the pair hash code
       int idx = GetEdgeID(testingNode, moveNode);
       int treeCrossCount = 0; // Umkehrung Reversal :-)
       // Count number of reversal edge crossings
       foreach (GraphNode firstNode in fDownward ? testingNode.IncomingConnections : testingNode.OutgoingConnections) {
        if (secondPositions.Contains(firstNode)) {
         int resultIndex1 = (int) secondPositions[firstNode];
         foreach (GraphNode secondNode in fDownward ? moveNode.IncomingConnections : moveNode.OutgoingConnections) {
          if (secondPositions.Contains(secondNode)) {
           int resultIndex2 = (int) secondPositions[secondNode];
           if (resultIndex2 < resultIndex1) {
            treeCrossCount ++;
           }
          }
         }
        }
       }
       edgeMoveCrossingCounts[idx] = treeCrossCount;
       // Calculate total number of crossings after an edge has been moved
       if (m > testing) {
        possibleCrossingCount += treeCrossCount;
       }
      }
     } // Everything cashched in a crossing matrix, divided by the intervals between nodes (divide by 2 then)
     // If found the crossing counts that still need to be improved, stop and do not try to reorder anything (and vice versa)
     if (originalCrossingCount <= possibleCrossingCount || possibleCrossingCount == 0 /*Such cases should be treated as well*/) {
      break;
     }
     originalCrossingCount = possibleCrossingCount;
     nodesMoved = false;
     for (int j = 0; j < adjacentLayer.Count-1; j ++) {
      GraphNode firstNode = (GraphNode) adjacentLayer[j];
      GraphNode secondNode = (GraphNode) adjacentLayer[j+1];
      // Swap by firstNode movement (at least 2 moves should be taken into account)
      if ((int) edgeMoveCrossingCounts[GetEdgeID(firstNode, secondNode)] > (int) edgeMoveCrossingCounts[GetEdgeID(secondNode, firstNode)]) {
       adjacentLayer.RemoveAt(j);
       ((IList) adjacentLayer).Insert(j+1, firstNode);
       nodesMoved = true;
      }
     }
    } while (nodesMoved); // if nothing happened then further movement forth and back is useless
    // Resolve conflicts between the same-layer successors/neighbours
    if (sameLayerNeighbourOnRight.Count + sameLayerNeighbourOnLeft.Count > 0) {
     for (int n = 0; n < adjacentLayer.Count; n ++) {
      GraphNode movenode = (GraphNode) adjacentLayer[n];
      GraphNode placenode = sameLayerNeighbourOnRight[movenode] as GraphNode;
      if (placenode != null) {
       int index = ((IList) adjacentLayer).IndexOf(placenode);
       if (index != n - 1 && index != n + 1) {
        adjacentLayer.RemoveAt(n);
        if (index > n) {
         ((IList) adjacentLayer).Insert(index, movenode);
         n --;
        }
        else {
         ((IList) adjacentLayer).Insert(index+1, movenode);
        }
       }
      }
      else {
       placenode = sameLayerNeighbourOnLeft[movenode] as GraphNode;
       if (placenode != null) {
        int index = ((IList) adjacentLayer).IndexOf(placenode);
        if (index != n - 1 && index != n + 1) {
         adjacentLayer.RemoveAt(n);
         if (index > n) {
          ((IList) adjacentLayer).Insert(index-1, movenode);
          n --;
         }
         else {
          ((IList) adjacentLayer).Insert(index, movenode);
         }
        }
       }
      }
     }
    }
   }
  }

  /// <summary>
  /// Reduces the number of edge crossings by modifying the coordinates of the nodes on the first layer using the position of the layer cutted between the last and first ones as the reference for both the neighbouring (placed directly above the
  /// cutted layer) and successor (placed two layers above the cutted one) nodes
  /// </summary>
  /// <param name="layers">Collection of the drawing layers</param>
  /// <param name="indexFirstLayer">Index of the last layer (the layer which coordinates to be modified)</param>
  /// <param name="indexLastLayer">Index of the first layer (the layer which coordinates to be modified)</param>
  /// <param name="sameLayerNeighbourOnLeft">A collection of same-level neighbours placed on the left side of the nodes</param>
  /// <param name="sameLayerNeighbourOnRight">A collection of same-level neighbours placed on the right side of the nodes</param>
  private void ReduceEdgeCrossingsUsingTwoFixedLayers(GraphLayerCollection layers, int indexFirstLayer, int indexLastLayer, Hashtable sameLayerNeighbourOnLeft, Hashtable sameLayerNeighbourOnRight) {
   if (layers == null) {
    throw new ArgumentNullException("layers");
   }
   if (Math.Abs(indexFirstLayer - indexLastLayer) < 2 || layers.Count < 3) {
    return;
   }
   if (indexFirstLayer < 0 || indexFirstLayer >= layers.Count) {
    throw new ArgumentOutOfRangeException("indexFirstLayer", "Given layer index is out of range of the layer collection");
   }
   if (indexLastLayer < 0 || indexLastLayer >= layers.Count) {
    throw new ArgumentOutOfRangeException("indexLastLayer", "Given layer index is out of range of the layer collection");
   }
   bool fDownward = indexFirstLayer < indexLastLayer;
   // The reorder runs on the layer between the two given layers. Each node's position is the
   // average of its median in the layer before it and its median in the layer after it.
   int iterations = Math.Abs(indexLastLayer-indexFirstLayer) - 1;
   // Walk the chain of layers between the given layers and reorder the nodes of the middle layer
   for (int i = 0; i < iterations; i ++) {
    int layerIndex = fDownward ? indexFirstLayer + i : indexFirstLayer - i;
    GraphLayer layer = layers[layerIndex];
    GraphLayer adjacentLayer = fDownward ? layers[layerIndex+1] : layers[layerIndex-1];
    GraphLayer successorLayer = fDownward ? layers[layerIndex+2] : layers[layerIndex-2];
    if (adjacentLayer.Count == 1) {
     continue;
    }
    SortedList reorderedList = new SortedList ();
    Hashtable accumulatedCoordinates = new Hashtable ();
    // Walk through all the nodes of the lower two layers using the upper layer coordinates as the reference
    for (int n = 0; n < adjacentLayer.Count; n ++) {
     GraphNode baseAdjacentNode = adjacentLayer[n];
     // First calculate and remember both the number of successors for the node on the middle layer
     int forwardSuccessors = 0;
     for (int j = 0; j < successorLayer.Count; j ++) {
      GraphNode successor = (GraphNode) successorLayer[j];
      if (baseAdjacentNode.OutgoingConnections.Contains(successor)) {
       forwardSuccessors ++;
      }
     }
     int reverseSuccessors = 0;
     for (int j = 0; j < layer.Count; j ++) {
      GraphNode successor = (GraphNode) layer[j];
      if (baseAdjacentNode.IncomingConnections.Contains(successor)) {
       reverseSuccessors ++;
      }
     }
     // Calculate the base location for the node (position, the median point of successor layer positions or the element width/2 (invalid layouts))
     double baseForwardLocation = 0.0;
     if (forwardSuccessors > 0) {
      int accumulativeIndex = 0;
      for (int j = 0; j < successorLayer.Count; j ++) {
       GraphNode successor = (GraphNode) successorLayer[j];
       if (baseAdjacentNode.OutgoingConnections.Contains(successor)) {
        accumulativeIndex ++;
        if (accumulativeIndex >= (forwardSuccessors + 1.0) / 2.0) {
         baseForwardLocation = j;
         break;
        }
       }
      }
     }
     double baseReverseLocation = 0.0;
     if (reverseSuccessors > 0) {
      int accumulativeIndex = 0;
      for (int j = 0; j < layer.Count; j ++) {
       GraphNode successor = (GraphNode) layer[j];
       if (baseAdjacentNode.IncomingConnections.Contains(successor)) {
        accumulativeIndex ++;
        if (accumulativeIndex >= (reverseSuccessors + 1.0) / 2.0) {
         baseReverseLocation = j;
         break;
        }
       }
      }
     }
     // The average of the forward and reverse medians is the sort key. For example, medians 2 and
     // 5 give 3.5.
     double value = (baseForwardLocation + baseReverseLocation) / 2.0;
     if (reorderedList.ContainsKey(value)) {
      // Modify the base location in case several nodes might be reordered by using the data from the successors and conditions
      GraphNodeCollection reorderingNodes = reorderedList[value] as GraphNodeCollection;
      // Forward location
      double baseAdjacentNodeForwardLocation = 0.0;
      if (forwardSuccessors > 0) {
       foreach (GraphNode successor in baseAdjacentNode.OutgoingConnections) {
        // Ignore those nodes that do not belong to the Level in question
        if (((IList) successorLayer).Contains(successor)) {
         baseAdjacentNodeForwardLocation += ((IList) successorLayer).IndexOf(successor);
        }
       }
       baseAdjacentNodeForwardLocation /= forwardSuccessors;
      }
      // Reverse location
      double baseAdjacentNodeReverseLocation = 0.0;
      if (reverseSuccessors > 0) {
       foreach (GraphNode successor in baseAdjacentNode.IncomingConnections) {
        // Ignore those nodes that do not belong to the Level in question
        if (((IList) layer).Contains(successor)) {
         baseAdjacentNodeReverseLocation += ((IList) layer).IndexOf(successor);
        }
       }
       baseAdjacentNodeReverseLocation /= reverseSuccessors;
      }
      double baseAdjacentNodeLocation = (baseAdjacentNodeForwardLocation + baseAdjacentNodeReverseLocation) / 2.0;
      accumulatedCoordinates[baseAdjacentNode] = baseAdjacentNodeLocation;
      int j = 0;
      for (; j < reorderingNodes.Count; j ++) {
       GraphNode testingNode = reorderingNodes[j];
       double nodeForwardLocation = 0.0;
       int connectedForwardSuccessorCount = 0; // Must be different from 'forwardSuccessors'
       double nodeReverseLocation = 0.0;
       int connectedReverseSuccessorCount = 0; // Must be different from 'reverseSuccessors'
       if (accumulatedCoordinates.Contains(testingNode)) {
        nodeForwardLocation = (double) accumulatedCoordinates[testingNode];
        foreach (GraphNode successor in testingNode.OutgoingConnections) {
         // Ignore those nodes that do not belong to the Level in question
         if (((IList) successorLayer).Contains(successor)) {
          connectedForwardSuccessorCount ++;
         }
        }
        foreach (GraphNode successor in testingNode.IncomingConnections) {
         // Ignore those nodes that do not belong to the Level in question
         if (((IList) layer).Contains(successor)) {
          connectedReverseSuccessorCount ++;
         }
        }
       }
       else {
        if (testingNode.OutgoingConnections.Count > 0) {
         foreach (GraphNode successor in testingNode.OutgoingConnections) {
          // Ignore those nodes that do not belong to the Level in question
          if (((IList) successorLayer).Contains(successor)) {
           nodeForwardLocation += ((IList) successorLayer).IndexOf(successor);
           connectedForwardSuccessorCount ++;
          }
         }
         if (connectedForwardSuccessorCount > 0) {
          nodeForwardLocation /= connectedForwardSuccessorCount;
         }
        }
        if (testingNode.IncomingConnections.Count > 0) {
         foreach (GraphNode successor in testingNode.IncomingConnections) {
          // Ignore those nodes that do not belong to the Level in question
          if (((IList) layer).Contains(successor)) {
           nodeReverseLocation += ((IList) layer).IndexOf(successor);
           connectedReverseSuccessorCount ++;
          }
         }
         if (connectedReverseSuccessorCount > 0) {
          nodeReverseLocation /= connectedReverseSuccessorCount;
         }
        }
        // Calculate the value for decision making
        double nodeLocation = (nodeForwardLocation + nodeReverseLocation) / 2.0;
        accumulatedCoordinates[testingNode] = nodeLocation;
       }
       // Make a decision and break
       double nodeCalculatedLocation = (double) accumulatedCoordinates[testingNode];
       if (nodeCalculatedLocation > baseAdjacentNodeLocation || (nodeCalculatedLocation == baseAdjacentNodeLocation && ((forwardSuccessors%2 == 1 && connectedForwardSuccessorCount%2 == 0) || (reverseSuccessors%2 == 1 && connectedReverseSuccessorCount%2 == 0)))) {
        break;
       }
      }
      ((IList) reorderingNodes).Insert(j, baseAdjacentNode);
     }
     else {
      GraphNodeCollection reorderingNodes = new GraphNodeCollection();
      reorderingNodes.Add(baseAdjacentNode);
      reorderedList[value] = reorderingNodes;
     }
    }
    adjacentLayer.Clear();
    for (int i2 = 0; i2 < reorderedList.Count; i2 ++) {
     GraphNodeCollection reorderingNodes = reorderedList.GetByIndex(i2) as GraphNodeCollection;
     adjacentLayer.AddRange(reorderingNodes);
    }
    // Use a cache table instead: avoid successive IndexOf calls
    Hashtable forwardHashedCoordinates = new Hashtable ();
    for (int i2 = 0; i2 < successorLayer.Count; i2 ++) {
     GraphNode node = successorLayer[i2];
     forwardHashedCoordinates[node] = i2;
    }
    Hashtable reverseHashedCoordinates = new Hashtable ();
    for (int i2 = 0; i2 < layer.Count; i2 ++) {
     GraphNode node = layer[i2];
     reverseHashedCoordinates[node] = i2;
    }
    int originalCrossingCount = int.MaxValue;
    bool nodesMoved;
    do {
     int possibleCrossingCount = 0;
     Hashtable edgeMoveCrossingCounts = new Hashtable ();
     for (int j = 0; j < adjacentLayer.Count; j ++) {
      GraphNode testingNode = (GraphNode) adjacentLayer[j];
      for (int k = 0; k < adjacentLayer.Count; k ++) {
       if (k == j) {
        continue;
       }
       GraphNode moveNode = (GraphNode) adjacentLayer[k];
       // Get the pair hash code
       int idx = GetEdgeID(testingNode, moveNode);
       // Count number of crossings using the forward layer (two layers below)
       int forwardTreeCrossCount = 0; // Umkehrung Reversal :-)
       foreach (GraphNode firstSuccessor in testingNode.OutgoingConnections) {
        if (forwardHashedCoordinates.Contains(firstSuccessor)) {
         int resultIndex1 = (int) forwardHashedCoordinates[firstSuccessor];
         foreach (GraphNode secondSuccessor in moveNode.OutgoingConnections) {
          if (forwardHashedCoordinates.Contains(secondSuccessor)) {
           int resultIndex2 = (int) forwardHashedCoordinates[secondSuccessor];
           if (resultIndex2 < resultIndex1) {
            forwardTreeCrossCount ++;
           }
          }
         }
        }
       }
       // Count number of crossings using the current layer (one layer below)
       // From the above ensure that the previous fixed layer can always be found! (first downward, then upward relativelly to the fixed layer!!
       int reverseTreeCrossCount = 0; // Umkehrung Reversal :-)
       foreach (GraphNode firstPredecessor in testingNode.IncomingConnections) {
        if (reverseHashedCoordinates.Contains(firstPredecessor)) {
         int resultIndex1 = (int) reverseHashedCoordinates[firstPredecessor];
         foreach (GraphNode secondPredecessor in moveNode.IncomingConnections) {
          if (reverseHashedCoordinates.Contains(secondPredecessor)) {
           int resultIndex2 = (int) reverseHashedCoordinates[secondPredecessor];
           if (resultIndex2 < resultIndex1) {
            reverseTreeCrossCount ++;
           }
          }
         }
        }
       }
       // Cache
       int treeCrossCount = forwardTreeCrossCount + reverseTreeCrossCount;
       edgeMoveCrossingCounts[idx] = treeCrossCount;
       // Calculate total number of crossings after an edge has been moved
       if (k > j) {
        possibleCrossingCount += treeCrossCount;
       }
      }
     } // All cashed in a crossing matrix, divided by the intervals between nodes due to calculation (divide by 2 then)
     // If all crossing counts are less than, do not modify since we have reached the optimum.
     if (originalCrossingCount <= possibleCrossingCount || possibleCrossingCount == 0 /*Produce better results (vertical lines sometimes might appear)*/) {
      break;
     }
     originalCrossingCount = possibleCrossingCount;
     nodesMoved = false;
     for (int j = 0; j < adjacentLayer.Count-1; j ++) {
      GraphNode firstNode = (GraphNode) adjacentLayer[j];
      GraphNode secondNode = (GraphNode) adjacentLayer[j+1];
      // Swap by firstNode movement (at least 2 moves should be taken into account)
      if ((int) edgeMoveCrossingCounts[GetEdgeID(firstNode, secondNode)] > (int) edgeMoveCrossingCounts[GetEdgeID(secondNode, firstNode)]) {
       adjacentLayer.RemoveAt(j);
       ((IList) adjacentLayer).Insert(j+1, firstNode);
       nodesMoved = true;
      }
     }
    } while (nodesMoved); // If nothing happened, further movement makes no sense
    // Resolve conflicts between the same-layer successors
    if (sameLayerNeighbourOnRight.Count + sameLayerNeighbourOnLeft.Count > 0) {
     for (int j = 0; j < adjacentLayer.Count; j ++) {
      GraphNode movenode = (GraphNode) adjacentLayer[j];
      GraphNode placenode = sameLayerNeighbourOnRight[movenode] as GraphNode;
      if (placenode != null) {
       int index = ((IList) adjacentLayer).IndexOf(placenode);
       if (index != j - 1 && index != j + 1) {
        adjacentLayer.RemoveAt(j);
        if (index > j) {
         ((IList) adjacentLayer).Insert(index, movenode);
         j --;
        }
        else {
         ((IList) adjacentLayer).Insert(index+1, movenode);
        }
       }
      }
      else {
       placenode = sameLayerNeighbourOnLeft[movenode] as GraphNode;
       if (placenode != null) {
        int index = ((IList) adjacentLayer).IndexOf(placenode);
        if (index != j - 1 && index != j + 1) {
         adjacentLayer.RemoveAt(j);
         if (index > j) {
          ((IList) adjacentLayer).Insert(index-1, movenode);
          j --;
         }
         else {
          ((IList) adjacentLayer).Insert(index, movenode);
         }
        }
       }
      }
     }
    }
   }
  }

  /// <summary>
  /// Removes a node from the graph.
  /// </summary>
  /// <param name="node">Node.</param>
  public void Remove(GraphNode node) {
   if (this.Contains(node)) {
    this.List.Remove(node);
   }
  }

  /// <summary>
  /// Removes an edge from the graph.
  /// </summary>
  /// <param name="source">Source node of the edge removed</param>
  /// <param name="sink">Sink node of the edge</param>
  public void RemoveEdge(GraphNode source, GraphNode sink) {
   if (source == null) {
    throw new ArgumentNullException("source");
   }
   if (source.Graph != this) {
    throw new ArgumentException("Cannot remove edge - given source node does not belong to this graph", "source");
   }
   if (sink == null) {
    throw new ArgumentNullException("sink");
   }
   if (sink.Graph != this) {
    throw new ArgumentException("Cannot remove edge - given sink node does not belong to this graph", "sink");
   }
   GraphNodeCollection outgoingConnections = source.OutgoingConnections;
   if (outgoingConnections.Contains(sink)) {
    outgoingConnections.notifyGraph = false;
    outgoingConnections.Remove(sink);
    outgoingConnections.notifyGraph = true;
    int edgeID = GetEdgeID(source, sink);
    this.edgesByID.Remove(edgeID);
    this.edgeCount --;
    this.OnRemoveEdge(source, sink);
   }
  }

  /// <summary>
  /// Removes a node from the graph identifying it by the node ID.
  /// </summary>
  /// <param name="nodeID">Unique ID identifying a node in the graph instance.</param>
  public void RemoveNodeID(object nodeID) {
   if (this.ContainsNodeID(nodeID)) {
    this.List.Remove(this[nodeID]);
   }
  }

  /// <summary>
  /// Removes a range of nodes from the graph.
  /// </summary>
  /// <param name="index">Starting index for removal.</param>
  /// <param name="count">Number of elements to remove.</param>
  public void RemoveRange(int index, int count) {
   // Each call removes at index, because the list shifts left after every removal. The loop
   // therefore removes count items.
   for (int i = index; i < index + count; i ++) {
    this.RemoveAt(index);
   }
  }

  /// <summary>
  /// Reverses all the edges of the graph. IDs are preserved.
  /// </summary>
  public void ReverseAllEdges() {
   ArrayList edgeList = new ArrayList ();
   // All connections are collected and cleared before any reversed edge is added. Adding while
   // iterating would change the collections being enumerated and would turn edges around twice.
   foreach (GraphNode sourceNode in this) {
    foreach (GraphNode sinkNode in sourceNode.OutgoingConnections) {
     GraphEdge reversededEdge = new GraphEdge (sinkNode, sourceNode);
     int edgeID = GetEdgeID (sourceNode, sinkNode);
     GraphEdge originalEdge = this.edgesByID[edgeID] as GraphEdge;
     if (originalEdge != null) {
      reversededEdge.ElementType = originalEdge.ElementType;
      reversededEdge.Element = originalEdge.Element;
      reversededEdge.Text = originalEdge.Text;
      reversededEdge.Data = originalEdge.Data;
      originalEdge.CustomProperties.CopyProperties(reversededEdge.CustomProperties);
     }
     edgeList.Add (reversededEdge);
    }
    sourceNode.OutgoingConnections.Clear ();
   }
   foreach (GraphEdge edge in edgeList) {
    this.AddEdge (edge);
   }
  }

  /// <remarks>Modifies connections of the child node in order to match them with the parent node in an abstract sense. Parent node is not modified.</remarks>
  /// <summary>
  /// Reverses an edge of the graph, that leads from sink to source node
  /// </summary>
  /// <param name="source">Source node</param>
  /// <param name="sink">Sink node</param>
  public void ReverseEdge(GraphNode source, GraphNode sink) {
   if (!this.HasEdge(source, sink)) {
    throw new Exception("Cannot execute ReverseEdge method! There is no edge between the given nodes.");
   }
   // Reversing is refused when the opposite edge already exists, because the graph allows only one
   // edge per direction.
   if (this.HasEdge(sink, source)) {
    throw new Exception("Cannot execute ReverseEdge method! Graph already contains the edge in opposite direction between the given nodes. Multiple edges are not allowed.");
   }
   int edgeID = GetEdgeID (source, sink);
   GraphEdge originalEdge = this.edgesByID[edgeID] as GraphEdge;
   // The original edge is read from edgesByID before RemoveEdge drops its entry. The reversed edge
   // can then keep its element, text and properties.
   this.RemoveEdge (source, sink);
   if (originalEdge != null) {
    GraphEdge reversededEdge = new GraphEdge (sink, source);
    reversededEdge.ElementType = originalEdge.ElementType;
    reversededEdge.Element = originalEdge.Element;
    reversededEdge.Text = originalEdge.Text;
    reversededEdge.Data = originalEdge.Data;
    originalEdge.CustomProperties.CopyProperties(reversededEdge.CustomProperties);
    this.AddEdge (reversededEdge);
   }
   else {
    this.AddEdge (sink, source);
   }
  }

  /// <summary>
  /// Checks whether the nodes included into the layer collection either have a valid location in the layer or are not included at all. If not, the nodes are put onto the appropriate layers
  /// </summary>
  /// <param name="layers">A layer collection to be valided and fixed if necessary. Must not be null and have at least one item in it.</param>
  /// <param name="allowConnectedNodesOnSameLayer">Specifies whether nodes placed on the same layer and connected can be allowed or not</param>
  public void ValidateAndFixLayers(GraphLayerCollection layers, bool allowConnectedNodesOnSameLayer) {
   if (layers == null) {
    throw new ArgumentNullException("layers");
   }
   Hashtable levelTable = new Hashtable ();
   for (int i = 0; i < layers.Count; i ++) {
    foreach (GraphNode node in layers[i]) {
     levelTable[node] = i;
    }
   }
   // If found some nodes that are not included in the layer collection (since cycles are allowed here, possilblity of that cannot be excluded)
   if (levelTable.Count < this.Count) {
    GraphNodeCollection orphanAncestors = new GraphNodeCollection(false);
    foreach (GraphNode node in this) {
     if (!levelTable.Contains(node)) {
      orphanAncestors.Add(node);
     }
    }
    while (orphanAncestors.Count > 0) {
     for (int i = orphanAncestors.Count-1; i >= 0; i --) {
      GraphNode orphanNode = orphanAncestors[i];
      bool allAncestorsHaveLevels = true;
      int ancestorMaxLevelIndex = 0;
      foreach (GraphNode node in orphanNode.IncomingConnections) {
       if (!levelTable.Contains(node)) {
        allAncestorsHaveLevels = false;
        break;
       }
       int index = (int) levelTable[node];
       ancestorMaxLevelIndex = Math.Max(ancestorMaxLevelIndex, index);
      }
      // If all ancestors have valid levels
      if (allAncestorsHaveLevels) {
       int successorMinLevelIndex = layers.Count;
       foreach (GraphNode node in orphanNode.OutgoingConnections) {
        // The node has definitely its level
        if (levelTable.Contains(node)) {
         int index = (int) levelTable[node];
         successorMinLevelIndex = Math.Min(successorMinLevelIndex, index);
        }
       }
       // First lets assume the node is to be placed on a new layer
       int appropriateLevelIndex = layers.Count;
       // If that's not true...
       if (successorMinLevelIndex - ancestorMaxLevelIndex <= 0) {
        appropriateLevelIndex = ancestorMaxLevelIndex;
        if (orphanNode.IncomingConnections.Count > 0) {
         bool canAddOnSameLevel = allowConnectedNodesOnSameLayer;
         if(canAddOnSameLevel) {
          int connectedAncestorCount = 0;
          foreach (GraphNode ancestorNode in orphanNode.IncomingConnections) {
           if ((int) levelTable[ancestorNode] == ancestorMaxLevelIndex) {
            connectedAncestorCount ++;
            if (connectedAncestorCount > 1) {
             canAddOnSameLevel = false;
             break;
            }
           }
          }
         }
         if (!canAddOnSameLevel) {
          appropriateLevelIndex ++;
         }
        }
       }
       // If connected successors are only on one level and the total of connected ancestors on the same level is larger
       else if (successorMinLevelIndex - ancestorMaxLevelIndex == 1) {
        int ancestorCount = 0;
        int successorCount = 0;
        foreach (GraphNode ancestorNode in orphanNode.IncomingConnections) {
         if (levelTable.Contains(ancestorNode)) {
          int index = (int) levelTable[ancestorNode];
          if (index == ancestorMaxLevelIndex) {
           ancestorCount ++;
          }
          else if (index == successorMinLevelIndex) {
           successorCount ++;
          }
         }
        }
        foreach (GraphNode successorNode in orphanNode.OutgoingConnections) {
         if (levelTable.Contains(successorNode)) {
          int index = (int) levelTable[successorNode];
          if (index == ancestorMaxLevelIndex) {
           ancestorCount ++;
          }
          else if (index == successorMinLevelIndex) {
           successorCount ++;
          }
         }
        }
        if (ancestorCount < successorCount || (allowConnectedNodesOnSameLayer && ancestorCount == successorCount && ancestorCount == 1)) {
         appropriateLevelIndex = ancestorMaxLevelIndex;
        }
        else {
         appropriateLevelIndex = successorMinLevelIndex;
        }
       }
       // If there is at least one place between the layers
       else {
        // When there is a gap between the predecessors' highest layer and the successors' lowest
        // layer, the node goes in the middle, rounded up. For example, layers 1 and 4 give 1 +
        // ceil(1.5) = 3.
        appropriateLevelIndex = ancestorMaxLevelIndex + (int) Math.Ceiling((successorMinLevelIndex - ancestorMaxLevelIndex) / 2.0);
       }
       // If no layers available, create
       if (appropriateLevelIndex == layers.Count) {
        layers.Add(new GraphLayer ());
       }
       layers[appropriateLevelIndex].Add(orphanNode);
       levelTable[orphanNode] = appropriateLevelIndex;
       orphanAncestors.RemoveAt(i);
      }
     }
    }
   }
   // Refit layers that do not meet the requirement of the acceptable layer range
   bool fixCollection = false;
   // The check covers layers 0 to Count-3. An edge that stays on its layer or points backwards is
   // accepted only when it is a same-layer edge and those are allowed. Any other such edge
   // triggers a full relayout.
   for (int i = 0; i < layers.Count-2 && !fixCollection; i ++) { //[0; Count-2] because below we work with two adjacent layers accessing edges (m+0, m+1)
    GraphLayer curLayer = layers[i];
    foreach (GraphNode node in curLayer) {
     // Move on node-by-node basis
     for (int j = 0; j < node.OutgoingConnections.Count; j ++) {
      GraphNode child = node.OutgoingConnections[j];
      int myLevelIndex = (int) levelTable[child];
      // An unacceptable layer range found (fix by joining layers I and I+1 removing layer I+1)
      if (myLevelIndex <= i) {
       // Do not report the error if both nodes are on the same layer and it is allowed
       if (!allowConnectedNodesOnSameLayer || myLevelIndex != i) {
        fixCollection = true;
        break;
       }
      }
     }
     if (fixCollection) {
      break;
     }
    }
   }
   if (fixCollection) {
    // Find out the max node count of the input layers
    int nodesPerLayerLimit = 0;
    foreach (GraphLayer layer in layers) {
     nodesPerLayerLimit = Math.Max(nodesPerLayerLimit, layer.Count);
    }
    // The relayout keeps the widest existing layer as the node limit. AssignLayers throws on
    // cyclic graphs, so this path requires an acyclic graph.
    GraphLayerCollection fixedLayers = this.AssignLayers(new MaxLimit (nodesPerLayerLimit), allowConnectedNodesOnSameLayer);
    layers.Clear ();
    layers.AddRange (fixedLayers);
   }
  }

  /// <returns>Cache instance object</returns>
  protected Cache Cache {
   get {
    // The cache is created on first use, so a graph that is never analysed never allocates one.
    if (this.cache == null) {
     this.cache = new Cache ();
    }
    return this.cache;
   }
  }

  /// <value>Collection of graph nodes added in the graph which are going to be removed, or null if no nodes have been cleared yet.</value>
  protected ICollection ClearedNodes {
   get {
    return this.clearedNodes;
   }
  }

  /// <summary>
  /// Gets an indicator whether this instance is disposed.
  /// </summary>
  [Browsable(false)]
  public bool Disposed {
   get {
    return this.disposed;
   }
  }

  /// <value>Number of edges in the graph</value>
  public int EdgeCount {
   get {
    return this.edgeCount;
   }
  }

  /// <summary>
  /// Gets an indicator whether the graph is acyclic
  /// </summary>
  public bool IsAcyclic {
   get {
    if (this.Cache.Contains ("IsAcyclic")) {
     return (bool) this.Cache["IsAcyclic"];
    }
    bool result = this.CheckAcyclic();
    this.Cache.Add("IsAcyclic", result, false);
    return result;
   }
  }

  /// <summary>
  /// Gets an indicator whether the graph is biconnected
  /// </summary>
  public bool IsBiconnected {
   get {
    if (this.Cache.Contains ("IsBiconnected")) {
     return (bool) this.Cache["IsBiconnected"];
    }
    bool result = this.CheckBiconnected();
    this.Cache.Add("IsBiconnected", result, false);
    return result;
   }
  }

  /// <summary>
  /// Gets an indicator whether the graph is bipartite
  /// </summary>
  /// <remarks>Graphs with at most two nodes or at most one edge are considered bipartite. Cyclic graphs are checked for bipartitness as well</remarks>
  public bool IsBipartite {
   get {
    if (this.Cache.Contains ("IsBipartite")) {
     return (bool) this.Cache["IsBipartite"];
    }
    bool result = this.CheckBipartite();
    this.Cache.Add("IsBipartite", result, false);
    return result;
   }
  }

  /// <summary>
  /// Gets an indicator whether the graph is connected
  /// </summary>
  public bool IsConnected {
   get {
    if (this.Cache.Contains("IsConnected")) {
     return (bool) this.Cache["IsConnected"];
    }
    bool isConnected = this.CheckConnected();
    this.Cache.Add("IsConnected", isConnected, false);
    return isConnected;
   }
  }

  /// <summary>
  /// Gets an indicator whether the graph is a path (edges are not oriented)
  /// </summary>
  public bool IsPath {
   get {
    if (!this.IsTree) {
     return false;
    }
    foreach (GraphNode node in this) {
     // Degree counts both directions, so a path is a tree where no node touches more than two
     // edges.
     if (node.OutgoingConnections.Count + node.IncomingConnections.Count > 2) {
      return false;
     }
    }
    return true;
   }
  }

  /// <summary>
  /// Gets an indicator whether the graph is planar
  /// </summary>
  /// <remarks>Definition: if all the edges (also those connecting the faces of the planar graph) do not cross, then the graph is PLANAR</remarks>
  /// <remarks>For the sake of a simple constructing and documenting we suppose that Euler criterion for biconnected fragments is already examined</remarks>
  public bool IsPlanar {
   get {
    if (this.Cache.Contains ("IsPlanar")) {
     return (bool) this.Cache["IsPlanar"];
    }
    bool result = this.CheckPlanar();
    this.Cache.Add("IsPlanar", result, false);
    return result;
   }
  }

  /// <value>Use the property to find out whether the graph is a tree</value>
  public bool IsTree {
   get {
    if (!this.IsConnected) {
     return false;
    }
    // A connected graph is a tree exactly when it has Count-1 edges.
    return (this.EdgeCount == this.Count - 1);
   }
  }

  /// <summary>
  /// Gets graph node object given its stored ID
  /// </summary>
  /// <param name="nodeID">Unique ID identifying a specific node of the graph</param>
  public GraphNode this [object nodeID] {
   get {
    return this.nodesByID[nodeID] as GraphNode;
   }
  }

  /// <summary>
  /// Gets the graph node object at the specified index.
  /// </summary>
  public GraphNode this[int index] {
   get {
    return this.List[index] as GraphNode;
   }
   set {
    this.List[index] = value;
   }
  }
 }
}
