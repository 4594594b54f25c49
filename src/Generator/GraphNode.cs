using System;
using System.Collections;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// GraphNode represents a node (vertex) of a directed <see cref="Graph"/>.
	/// The node keeps the lists of the nodes it is connected to in both directions.
	/// </summary>
	public class GraphNode : IDisposable
	{
		#region Fields
		PropertyBag customProperties;
		object data;
		Element element;
		string elementType;
		Graph graph;
		object id;
		GraphNodeCollection incomingConnections;
		GraphNodeCollection outgoingConnections;
		string text;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public GraphNode()
		{
			text = string.Empty;
			elementType = string.Empty;
			outgoingConnections = new GraphNodeCollection(this, true);
			incomingConnections = new GraphNodeCollection(this, false);
		}
		/// <summary>
		/// Constructor initializing node ID.
		/// <seealso cref="ID"/>
		/// </summary>
		/// <param name="id">The unique ID of the node inside the Graph</param>
		public GraphNode(object id) : this()
		{
			if(id == null)
				throw new ArgumentNullException("id");

			this.id = id;
		}
		/// <summary>
		/// Constructor
		/// <seealso cref="TreeNode"/>
		/// </summary>
		/// <param name="node">The TreeNode to construct this GraphNode from.</param>
		public GraphNode(TreeNode node) : this()
		{
			if(node == null)
				throw new ArgumentNullException("node");

			// Copy values from node to this object:
			id = node.ID;
			elementType = node.ElementType;
			element = node.Element;
			text = node.Text;
			data = node.Data;
			node.CustomProperties.CopyProperties(CustomProperties);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Performs necessary cleanup actions. The connections are kept, so a disposed graph
		/// can still be walked.
		/// </summary>
		public virtual void Dispose()
		{
			if(customProperties != null)
			{
				customProperties.Dispose();
				customProperties = null;
			}
		}
		/// <summary>
		/// Gets all the nodes reachable from this node along connections in either direction,
		/// this node included, in breadth-first order.
		/// </summary>
		/// <returns>Array of the visited nodes</returns>
		public GraphNode[] VisitNodes()
		{
			ArrayList visited = new ArrayList();
			Hashtable seen = new Hashtable();
			visited.Add(this);
			seen[this] = true;
			for(int i = 0; i < visited.Count; i++)
			{
				GraphNode node = (GraphNode)visited[i];
				foreach(GraphNode next in node.OutgoingConnections)
					if(!seen.Contains(next))
					{
						seen[next] = true;
						visited.Add(next);
					}
				foreach(GraphNode next in node.IncomingConnections)
					if(!seen.Contains(next))
					{
						seen[next] = true;
						visited.Add(next);
					}
			}
			return (GraphNode[])visited.ToArray(typeof(GraphNode));
		}
		/// <summary>
		/// Called by the graph after the node has been added to it.
		/// </summary>
		internal void AddToGraph(Graph graph)
		{
			this.graph = graph;
		}
		/// <summary>
		/// Called by the graph after the node has been removed from it. The node's edges are
		/// removed with it.
		/// </summary>
		internal void RemoveFromGraph(Graph graph)
		{
			if(this.graph != graph)
				return;

			outgoingConnections.Clear();
			incomingConnections.Clear();
			this.graph = null;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Collection of the custom properties associated with this object
		/// </summary>
		public PropertyBag CustomProperties
		{
			get
			{
				if(customProperties == null)
					customProperties = new PropertyBag();
				return customProperties;
			}
		}
		/// <summary>
		/// Reference to a custom data this object is associated with
		/// </summary>
		public object Data
		{
			get { return data; }
			set { data = value; }
		}
		/// <summary>
		/// Number of the connections of the node in both directions
		/// </summary>
		public int Degree
		{
			get { return outgoingConnections.Count + incomingConnections.Count; }
		}
		/// <summary>
		/// Element with which this node is associated such as generated diagramming element
		/// </summary>
		public Element Element
		{
			get { return element; }
			set { element = value; }
		}
		/// <summary>
		/// Name of the element type to be associated with this node when it is represented on a diagram
		/// </summary>
		public string ElementType
		{
			get { return elementType; }
			set { elementType = value; }
		}
		/// <summary>
		/// The graph that contains this node
		/// </summary>
		public Graph Graph
		{
			get { return graph; }
		}
		/// <summary>
		/// The unique object used to identify this node within its graph. A node without an ID
		/// uses itself as its ID.
		/// </summary>
		public object ID
		{
			get
			{
				if(id == null)
					return this;
				return id;
			}
			set
			{
				if(id != value)
				{
					// Uniqueness is checked only while the node belongs to a graph.
					if(value != null && graph != null && graph.ContainsNodeID(value) && graph[value] != this)
						throw new ArgumentException("Specified ID is not unique within the scope of the graph that contains this node", "value");
					id = value;
				}
			}
		}
		/// <summary>
		/// Nodes that have edges leading to this node (predecessors)
		/// </summary>
		public GraphNodeCollection IncomingConnections
		{
			get { return incomingConnections; }
		}
		/// <summary>
		/// Nodes this node has edges leading to (successors)
		/// </summary>
		public GraphNodeCollection OutgoingConnections
		{
			get { return outgoingConnections; }
		}
		/// <summary>
		/// Node text
		/// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		#endregion
	}
}
