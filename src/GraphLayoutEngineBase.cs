using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Generator;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// This class provides base functionality for layout engines that
	/// operate on the diagram graph.
	/// Subclasses should implement the <see cref="OnLayoutGraph"/> method to
	/// provide the logic for laying out <see cref="Graph"/> objects.
	/// </summary>
	public abstract class GraphLayoutEngineBase : LayoutEngineBase, IDisposable
	{
		private Hashtable boundsNodes;
		private bool disposed;
		private Hashtable edgeElements = new Hashtable();
		private GraphCollection graphs = new GraphCollection();
		private bool internalDataIsDirty = true;
		private bool layingOutGraph;
		private Hashtable nodeElements = new Hashtable();

		/// <summary>
		/// Called to lay out a single connected graph.
		/// </summary>
		/// <param name="graph">Graph to layout.</param>
		protected abstract void OnLayoutGraph(Graph graph);

		/// <summary>
		/// The FinalizeLayout event, raised after locations for graph nodes were
		/// calculated but before they are applied to the respective diagramming
		/// elements.
		/// </summary>
		[Description("The FinalizeLayout event, raised after locations for graph nodes were calculated but before they are applied to the respective diagramming elements.")]
		public event FinalizeGraphLayoutEventHandler FinalizeLayout;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected GraphLayoutEngineBase()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="container">
		/// The diagram to layout.
		/// </param>
		protected GraphLayoutEngineBase(IElementContainer container) :
			base(container)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected GraphLayoutEngineBase(StructuredDeserializationArchive archive) :
			base(archive)
		{
		}

		/// <summary>
		/// Gets whether this object is disposed.
		/// </summary>
		[Browsable(false)]
		public bool Disposed
		{
			get
			{
				return disposed;
			}
		}

		[Hookable(false)]
		protected Hashtable EdgeElements
		{
			get
			{
				// Lazy rebuild: the first read after any change rebuilds graphs, node map and edge
				// map together, keeping the three consistent.
				if (internalDataIsDirty)
					SetInternalData(BuildInternalData());
				return edgeElements;
			}
		}

		[Hookable(false)]
		protected GraphCollection Graphs
		{
			get
			{
				if (internalDataIsDirty)
					SetInternalData(BuildInternalData());
				return graphs;
			}
		}

		/// <summary>
		/// Gets or sets whether a graph is currently being laid out.
		/// </summary>
		protected bool LayingOutGraph
		{
			get
			{
				return layingOutGraph;
			}
			set
			{
				layingOutGraph = value;
			}
		}

		[Hookable(false)]
		protected Hashtable NodeElements
		{
			get
			{
				if (internalDataIsDirty)
					SetInternalData(BuildInternalData());
				return nodeElements;
			}
		}

		/// <summary>
		/// Called to build internal data; provides a chance for derived classes
		/// to override the default implementation.
		/// </summary>
		/// <returns>
		/// Internal data represented as a collection of graphs, one graph per connected sub-graph.
		/// </returns>
		/// <remarks>
		/// The default implementation builds a graph from the target container and
		/// extracts its connected sub-graphs.
		/// </remarks>
		protected virtual GraphCollection BuildInternalData()
		{
			// The full diagram graph is only a source for the connected parts and is disposed
			// here; the returned parts are what the engine keeps.
			using (Graph graph = Graph.FromDiagram(Container, true))
			{
				return graph.ExtractConnectedGraphs();
			}
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize(archive);
			archive.ReadVersion(1, 0, 0, 0);
			// Loaded settings may not match the cached graphs, so they are rebuilt on next access.
			MarkInternalDataDirty();
		}

		/// <summary>
		/// Disposes this object and releases all references to GDI+ and other resources.
		/// </summary>
		public virtual void Dispose()
		{
			// Releasing the graphs only once makes repeated Dispose calls harmless.
			if (!disposed)
				ResetInternalData();
			disposed = true;
		}

		/// <summary>
		/// Returns the graph edge corresponding to the specified element.
		/// </summary>
		public GraphEdge GetEdgeFromElement(Element element)
		{
			GraphEdge ret = EdgeElements[element] as GraphEdge;
			return ret;
		}

		/// <summary>
		/// Returns an edge of the specified elements.
		/// </summary>
		/// <param name="element1">One element of the connection.</param>
		/// <param name="element2">The other element of the connection.</param>
		/// <returns>
		/// An edge of the specified elements, or a <see langword="null"/>
		/// <b>Nothing</b> if no connection exists between the specified
		/// elements; returns <see langword="null"/> <b>Nothing</b> if one
		/// of the elements is not a graph node.
		/// </returns>
		public GraphEdge GetEdgeFromElements(Element element1, Element element2)
		{
			GraphNode node1 = GetNodeFromElement(element1);
			GraphNode node2 = GetNodeFromElement(element2);
			if (node1 != null && node2 != null)
			{
				Graph graph1 = node1.Graph;
				// The graph is directed, so both orientations are tried; only node1's graph is
				// searched, and nodes in different graphs share no edge.
				if (graph1.HasEdge(node1, node2))
					return graph1.GetEdge(node1, node2);
				else if (graph1.HasEdge(node2, node1))
					return graph1.GetEdge(node2, node1);
			}
			return null;
		}

		/// <summary>
		/// Gets a node's world-relative bounds rectangle.
		/// </summary>
		protected Rectangle2D GetNodeBounds(GraphNode node)
		{
			// Bounds are memoized per node for one layout pass; the cache only exists while
			// LayoutGraph or OnLayoutElements runs, so calling this outside a pass finds it null
			// and throws.
			if (boundsNodes.Contains(node))
				return (Rectangle2D)boundsNodes[node];
			else
			{
				IGeometryPrimitive geometry = node.Element.Bounds;
				// Elements owned by a nested container have bounds in that container's
				// coordinates; they are converted through world space into this engine's container
				// so all nodes share one frame.
				if (node.Element.Container != Container)
				{
					geometry = CoordinateConverter.ContainerToWorld(node.Element, geometry);
					geometry = Container.WorldToContainer(geometry);
				}
				Rectangle2D bounds = geometry.Bounds;
				boundsNodes[node] = bounds;
				return bounds;
			}
		}

		/// <summary>
		/// Returns the graph node corresponding to the specified element.
		/// </summary>
		/// <param name="element">Element whose graph node will be returned.</param>
		/// <returns>
		/// The graph node corresponding to the specified element, or a <see langword="null"/>
		/// <b>Nothing</b> if the given element has no corresponding graph node.
		/// </returns>
		public GraphNode GetNodeFromElement(Element element)
		{
			GraphNode ret = NodeElements[element] as GraphNode;
			return ret;
		}

		/// <summary>
		/// Gets a node's location in the diagram.
		/// </summary>
		protected Point2D GetNodeLocation(GraphNode node)
		{
			return GetNodeBounds(node).Center;
		}

		/// <summary>
		/// Gets a node's size in the diagram.
		/// </summary>
		protected Size2D GetNodeSize(GraphNode node)
		{
			return GetNodeBounds(node).Size;
		}

		/// <summary>
		/// Applies the current layout engine to the given elements.
		/// </summary>
		/// <param name="elements">
		/// Elements to be layout out; each object in this collection must be owned
		/// by the container associated with this layout engine.
		/// </param>
		public void LayoutElements(SimpleElementCollection elements)
		{
			if (elements == null)
				throw new ArgumentNullException("elements");
			if (elements.Count == 0)
				return;
			Hashtable hash = new Hashtable();
			foreach (Element element in elements)
			{
				if (element.Container != Container)
					throw new ArgumentException("Given collection contains an element that does not belong to the container associated with this layout engine.", "elements");
				hash[element] = element;
			}
			//
			//	Remove graph nodes from internal data for elements no longer
			//	in the given collection:
			//
			foreach (Element element in Container.Elements)
			{
				if (!hash.Contains(element))
				{
					GraphNode node = GetNodeFromElement(element);
					if (node != null)
						node.Graph.Remove(node);
				}
			}
			//
			//	Check whether any modified internal graph is disconnected;
			//	if so, recreate a new set of graphs:
			//
			bool dirty = false;
			// Removing nodes can split a graph into pieces; any non-empty graph that is no longer
			// connected forces a rebuild of the collection.
			foreach (Graph graph in Graphs)
			{
				if (graph.Count != 0 && !graph.IsConnected)
				{
					dirty = true;
					break;
				}
			}
			if (dirty)
			{
				// Empty graphs are dropped, connected ones are cloned and split ones are broken
				// into their connected parts, so every graph passed on is connected.
				GraphCollection newGraphs = new GraphCollection();
				foreach (Graph graph in Graphs)
				{
					if (graph.Count != 0)
					{
						if (graph.IsConnected)
							newGraphs.Add(graph.Clone() as Graph);
						else
							newGraphs.AddRange(graph.ExtractConnectedGraphs());
					}
				}
				// The graphs being read here are disposed inside this call, so newGraphs must not
				// hold them; connected ones are cloned before that for this reason.
				SetInternalData(newGraphs);
			}
			//
			//	Layout elements:
			LayoutElements();
			//
			//	Refresh graphs from current diagram data:
			MarkInternalDataDirty();
		}

		/// <summary>
		/// Applies the current layout engine to the given graph node structure.
		/// </summary>
		/// <param name="graph">Graph to layout.</param>
		public void LayoutGraph(Graph graph)
		{
			if (graph == null)
				throw new ArgumentNullException("graph");
			// While paused, the call is routed to the general LayoutElements path and the given
			// graph is not laid out directly.
			if (IsPaused)
			{
				this.LayoutElements();
				return;
			}
			// Batches diagram updates so elements moved during layout do not each trigger their
			// own update; EndUpdate in finally keeps it balanced even on failure.
			Container.BeginUpdate(true, false, true);
			bool releaseNodesCache = false;
			// Creates the bounds cache only if no outer pass already did; then only the call that
			// created it clears it, so a nested call leaves its caller's cache alone.
			if (boundsNodes == null)
			{
				boundsNodes = new Hashtable();
				releaseNodesCache = true;
			}
			try
			{
				// While set, element and connection notifications do not mark the data dirty, so
				// moving elements during layout does not discard the graphs being used.
				LayingOutGraph = true;
				GraphCollection subgraphs = null;
				bool releaseSubgraphs = false;
				// OnLayoutGraph always receives a connected graph; a disconnected one is split,
				// and the split parts belong to this method and are disposed after use.
				if (graph.IsConnected)
				{
					subgraphs = new GraphCollection();
					subgraphs.Add(graph);
				}
				else
				{
					subgraphs = graph.ExtractConnectedGraphs();
					releaseSubgraphs = true;
				}
				foreach (Graph instance in subgraphs)
				{
					foreach (GraphNode node in instance)
					{
						if (node.Element != null)
							node.Element.RaiseStartLayoutEvent(this);
					}
					this.OnLayoutGraph(instance);
					foreach (GraphNode node in instance)
					{
						if (node.Element != null)
							node.Element.RaiseFinishLayoutEvent(this);
					}
					if (releaseSubgraphs)
						instance.Dispose();
				}
			}
			finally
			{
				// Reset even when the layout throws, so later changes still mark the data dirty.
				LayingOutGraph = false;
				if (releaseNodesCache)
					boundsNodes = null;
				Container.EndUpdate(true, false, true);
			}
		}

		/// <summary>
		/// Marks the internal layout engine data as dirty.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method marks the value of internal data structure as dirty; the
		/// next time internal data is accessed, it is going to be computed again.
		/// </para>
		/// </remarks>
		protected void MarkInternalDataDirty()
		{
			internalDataIsDirty = true;
		}

		/// <summary>
		/// Called when an element has been added to the container.
		/// </summary>
		/// <param name="container">Owner element container.</param>
		/// <param name="element">Newly added element.</param>
		protected override void OnAddElement(IElementContainer container, Element element)
		{
			base.OnAddElement(container, element);
			// Changes made while laying out or validating connections come from the engine itself
			// and do not invalidate its graphs.
			if (!LayingOutGraph && !ValidatingConnection)
				MarkInternalDataDirty();
		}

		/// <summary>
		/// Called when the container's layout direction has changed.
		/// </summary>
		protected override void OnContainerLayoutDirectionChanged()
		{
			base.OnContainerLayoutDirectionChanged();
			// Connections are validated again rather than the graphs being rebuilt.
			NeedToValidateConnections = true;
		}

		/// <summary>
		/// Called when two elements have been connected in the container.
		/// </summary>
		protected override void OnElementsConnected(
			Element element,
			Element connectedElement,
			ConnectionPoint changedConnectionPoint,
			PlugPoint changedPlugPoint,
			PlugPoint affectedPlugPoint)
		{
			base.OnElementsConnected(
				element,
				connectedElement,
				changedConnectionPoint,
				changedPlugPoint,
				affectedPlugPoint);
			if (!LayingOutGraph && !ValidatingConnection)
				MarkInternalDataDirty();
		}

		/// <summary>
		/// Called when two elements have been disconnected in the container.
		/// </summary>
		protected override void OnElementsDisconnected(
			Element element,
			Element connectedElement,
			ConnectionPoint changedConnectionPoint,
			PlugPoint changedPlugPoint,
			PlugPoint affectedPlugPoint)
		{
			base.OnElementsDisconnected(
				element,
				connectedElement,
				changedConnectionPoint,
				changedPlugPoint,
				affectedPlugPoint);
			if (!LayingOutGraph && !ValidatingConnection)
				MarkInternalDataDirty();
		}

		/// <summary>
		/// Called after an element was shown or hidden.
		/// </summary>
		/// <remarks>
		/// The event is triggered after the visibility of the element object has changed, which means that
		/// the value of the element's <see cref="Element.Visible"/> property changed that value.
		/// </remarks>
		protected override void OnElementVisibilityChanged(Element element)
		{
			base.OnElementVisibilityChanged(element);
			if (!LayingOutGraph && !ValidatingConnection)
				MarkInternalDataDirty();
		}

		/// <summary>
		/// Raises the FinalizeLayout event.
		/// </summary>
		/// <param name="e">
		/// FinalizeGraphLayoutEventArgs that contains the
		/// event data.
		/// </param>
		protected virtual void OnFinalizeLayout(FinalizeGraphLayoutEventArgs e)
		{
			if (FinalizeLayout != null)
				FinalizeLayout(this, e);
		}

		/// <summary>
		/// Called to re-layout elements.
		/// </summary>
		protected override void OnLayoutElements()
		{
			// Each full pass starts with an empty bounds cache, so sizes and locations read are
			// current; LayoutGraph then keeps using this cache instead of making its own.
			boundsNodes = new Hashtable();
			try
			{
				//
				//	Treat the diagram as a graph; use each node's adjacency information
				//	to recurse and place the node.
				//
				//	Since one diagram might consist of several graphs (e.g. component diagram),
				//	layout each graph separately:
				//
				foreach (Graph graph in Graphs)
					LayoutGraph(graph);
			}
			finally
			{
				boundsNodes = null;
				// Cleared in finally, so the validation flag resets even when a graph fails to lay
				// out.
				NeedToValidateConnections = false;
			}
		}

		/// <summary>
		/// Called when an element has been removed from the container.
		/// </summary>
		/// <param name="container">Owner element container.</param>
		/// <param name="element">Element being removed.</param>
		protected override void OnRemoveElement(IElementContainer container, Element element)
		{
			base.OnRemoveElement(container, element);
			if (!LayingOutGraph && !ValidatingConnection)
				MarkInternalDataDirty();
		}

		/// <summary>
		/// Called when the given container has been updated from its
		/// internal state.
		/// </summary>
		/// <param name="container">
		/// Container that has just been updated.
		/// </param>
		protected override void OnUpdateElements(IElementContainer container)
		{
			base.OnUpdateElements(container);
			if (!LayingOutGraph && !ValidatingConnection)
				MarkInternalDataDirty();
		}

		/// <summary>
		/// Raises the FinalizeLayout event.
		/// </summary>
		protected void RaiseFinalizeLayoutEvent(Graph graph, Hashtable nodesLocation)
		{
			FinalizeGraphLayoutEventArgs e = new FinalizeGraphLayoutEventArgs(graph, nodesLocation);
			OnFinalizeLayout(e);
		}

		/// <summary>
		/// Resets the internal data collections.
		/// </summary>
		/// <remarks>
		/// This method disposes all internal graphs and clears the internal collections.
		/// </remarks>
		protected virtual void ResetInternalData()
		{
			foreach (Graph graph in graphs)
				graph.Dispose();
			graphs.Clear();
			nodeElements.Clear();
			edgeElements.Clear();
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize(archive);
			archive.WriteVersion(1, 0, 0, 0);
		}

		/// <summary>
		/// Sets internal graph data.
		/// </summary>
		/// <param name="graphs">
		/// New internal data.
		/// </param>
		/// <remarks>
		/// <para>This method can be called to replace the internal layout
		/// engine data with complete graph structures rather than allowing
		/// the layout engine to recompute it on its own; the layout engine
		/// will not perform a handshaking with the diagram model as to whether
		/// its internal data is consistent with the exposed data.
		/// </para>
		/// </remarks>
		public virtual void SetInternalData(GraphCollection graphs)
		{
			if (graphs == null)
				throw new ArgumentNullException("graphs");
			// Disposes the graphs currently held before the new collection takes their place, so a
			// caller must not pass the collection already held here: its graphs would be disposed
			// and then kept.
			ResetInternalData();
			this.graphs = graphs;
			//
			//	Refresh hash tables from current internal data:
			//
			foreach (Graph graph in this.graphs)
			{
				foreach (GraphNode node in graph)
				{
					if (node.Element != null)
					{
						// Only nodes that carry an element are indexed, and an edge is indexed
						// only when its own element is set; nodes and edges without an element can
						// still be laid out but cannot be looked up.
						nodeElements[node.Element] = node;
						// Each edge is reached once, from its source node, so a directed edge is
						// indexed under its source only.
						foreach (GraphNode succ in node.OutgoingConnections)
						{
							GraphEdge edge = graph.GetEdge(node, succ);
							if (edge.Element != null)
								edgeElements[edge.Element] = edge;
						}
					}
				}
			}
			// Cleared only after both maps are filled; the lazy getters test this flag, so
			// clearing it earlier would let them return half-built maps.
			internalDataIsDirty = false;
			// New graph data means element connections may no longer match it, so they are flagged
			// for validation again.
			NeedToValidateConnections = true;
		}
	}
}
