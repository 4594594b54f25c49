using System;
using System.Collections;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// A collection of <see cref="GraphNode"/> objects. A collection owned by a node holds its
	/// outgoing or incoming connections: changing it adds or removes the edges, keeps the list of
	/// the other direction in step and tells the graph, unless <see cref="notifyGraph"/> is off.
	/// </summary>
	public class GraphNodeCollection : CollectionBase
	{
		#region Fields
		/// <summary>
		/// When set, changes of a node's connections are reported to the graph that contains the node.
		/// Graph.AddEdge and Graph.RemoveEdge switch it off while they do that work themselves.
		/// </summary>
		internal bool notifyGraph = true;
		ArrayList clearedNodes;
		bool outgoing;
		GraphNode owner;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public GraphNodeCollection()
		{
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="notifyGraph">Whether changes of the collection are reported to the graph of its owner node</param>
		public GraphNodeCollection(bool notifyGraph)
		{
			this.notifyGraph = notifyGraph;
		}
		/// <summary>
		/// Constructor of a node's connection list
		/// </summary>
		/// <param name="owner">The node that owns the list</param>
		/// <param name="outgoing"><b>true</b> for the outgoing connections, <b>false</b> for the incoming ones</param>
		internal GraphNodeCollection(GraphNode owner, bool outgoing)
		{
			this.owner = owner;
			this.outgoing = outgoing;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Adds a node to the collection. A node's connection list holds each node only once.
		/// </summary>
		/// <param name="node">The node to add</param>
		/// <returns>The index of the node</returns>
		public int Add(GraphNode node)
		{
			if(owner != null && List.Contains(node))
				return List.IndexOf(node);
			return List.Add(node);
		}
		/// <summary>
		/// Adds the nodes of a collection to the end of this collection.
		/// </summary>
		/// <param name="collection">GraphNode objects</param>
		public void AddRange(ICollection collection)
		{
			if(collection == null)
				throw new ArgumentNullException("collection");

			// A copy is walked, so adding a collection to itself is safe.
			foreach(object obj in new ArrayList(collection))
				Add((GraphNode)obj);
		}
		/// <summary>
		/// Checks whether the collection contains the given node
		/// </summary>
		public bool Contains(GraphNode node)
		{
			return List.Contains(node);
		}
		/// <summary>
		/// Copies the nodes to an array
		/// </summary>
		public void CopyTo(GraphNode[] array, int index)
		{
			List.CopyTo(array, index);
		}
		/// <summary>
		/// Gets the index of the given node
		/// </summary>
		public int IndexOf(GraphNode node)
		{
			return List.IndexOf(node);
		}
		/// <summary>
		/// Inserts a node at the given index
		/// </summary>
		public void Insert(int index, GraphNode node)
		{
			List.Insert(index, node);
		}
		/// <summary>
		/// Removes the given node from the collection
		/// </summary>
		public void Remove(GraphNode node)
		{
			if(List.Contains(node))
				List.Remove(node);
		}
		/// <summary>
		/// Connects the owner with the given node in the other direction's list and tells the graph.
		/// </summary>
		private void Link(GraphNode node)
		{
			GraphNodeCollection mirror = outgoing ? node.IncomingConnections : node.OutgoingConnections;
			if(!mirror.InnerList.Contains(owner))
				mirror.InnerList.Add(owner);

			if(notifyGraph)
			{
				GraphNode source = outgoing ? owner : node;
				GraphNode sink = outgoing ? node : owner;
				if(source.Graph != null && source.Graph == sink.Graph)
					source.Graph.ConnectionAdded(source, sink);
			}
		}
		/// <summary>
		/// Disconnects the owner from the given node in the other direction's list and tells the graph.
		/// </summary>
		private void Unlink(GraphNode node)
		{
			GraphNodeCollection mirror = outgoing ? node.IncomingConnections : node.OutgoingConnections;
			mirror.InnerList.Remove(owner);

			if(notifyGraph)
			{
				GraphNode source = outgoing ? owner : node;
				GraphNode sink = outgoing ? node : owner;
				if(source.Graph != null && source.Graph == sink.Graph)
					source.Graph.ConnectionRemoved(source, sink);
			}
		}
		/// <summary>
		/// Remembers the nodes being cleared so their connections can be undone afterwards
		/// </summary>
		protected override void OnClear()
		{
			base.OnClear();
			if(owner != null && InnerList.Count > 0)
				clearedNodes = new ArrayList(InnerList);
		}
		/// <summary>
		/// Undoes the connections to the cleared nodes
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			if(clearedNodes != null)
			{
				ArrayList nodes = clearedNodes;
				clearedNodes = null;
				foreach(GraphNode node in nodes)
					Unlink(node);
			}
		}
		/// <summary>
		/// Connects the inserted node
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			if(owner != null)
				Link((GraphNode)value);
		}
		/// <summary>
		/// Disconnects the removed node
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			if(owner != null)
				Unlink((GraphNode)value);
		}
		/// <summary>
		/// Reconnects a replaced node
		/// </summary>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			if(owner != null && oldValue != newValue)
			{
				Unlink((GraphNode)oldValue);
				Link((GraphNode)newValue);
			}
		}
		/// <summary>
		/// Only GraphNode objects are accepted
		/// </summary>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			if(!(value is GraphNode))
				throw new ArgumentException("GraphNodeCollection accepts objects of type GraphNode only", "value");
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the node at the given index
		/// </summary>
		public GraphNode this[int index]
		{
			get { return (GraphNode)List[index]; }
			set { List[index] = value; }
		}
		#endregion
	}
}
