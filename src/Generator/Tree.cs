using System;
using System.Collections;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// Tree represents a hierarchy of <see cref="TreeNode"/> objects under one root node.
	/// The tree indexes its nodes by their IDs and keeps the <see cref="TreeEdge"/> objects
	/// that join parents and children.
	/// </summary>
	public class Tree : IDisposable, ICloneable
	{
		#region Fields
		/// <summary>
		/// Trees by their root nodes. A node without a parent finds its tree here.
		/// </summary>
		internal static readonly Hashtable Roots = Hashtable.Synchronized(new Hashtable());

		bool disposed;
		Hashtable edges = new Hashtable();
		ArrayList nodes = new ArrayList();
		Hashtable nodesByID = new Hashtable();
		TreeNode root;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor. The root node and all its descendants become the nodes of the tree.
		/// </summary>
		/// <param name="root">The root node of the tree; it may not have a parent.</param>
		public Tree(TreeNode root)
		{
			if(root == null)
				throw new ArgumentNullException("root");

			if(root.Parent != null)
				throw new ArgumentException("The root node of a tree may not have a parent", "root");

			if(Roots.Contains(root))
				throw new ArgumentException("The given node is already the root of another tree", "root");

			this.root = root;
			AddNode(root, null);
			Roots[root] = this;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Adds the given node and its descendants to the tree's index.
		/// Called when the node joins the tree through its <see cref="TreeNode.Parent"/>.
		/// </summary>
		/// <param name="node">The node that joined the tree</param>
		/// <param name="parent">The new parent of the node</param>
		internal void AddNode(TreeNode node, TreeNode parent)
		{
			ArrayList subtree = new ArrayList();
			CollectSubtree(node, subtree);
			foreach(TreeNode item in subtree)
			{
				TreeNode existing = nodesByID[item.ID] as TreeNode;
				if(existing != null && existing != item)
					throw new ArgumentException("Node ID is not unique within the scope of the tree", "node");
			}
			foreach(TreeNode item in subtree)
			{
				if(!nodesByID.Contains(item.ID))
					nodes.Add(item);
				nodesByID[item.ID] = item;
			}
		}
		/// <summary>
		/// Creates a deep copy of the tree. The copy keeps the IDs, texts, elements, data and
		/// custom properties of the nodes and edges.
		/// </summary>
		/// <returns>The copy of the tree</returns>
		public virtual object Clone()
		{
			Hashtable copies = new Hashtable();
			TreeNode rootCopy = CloneSubtree(root, copies);
			Tree output = new Tree(rootCopy);
			foreach(TreeEdge edge in edges.Values)
			{
				TreeNode parentCopy = copies[edge.Parent] as TreeNode;
				TreeNode childCopy = copies[edge.Child] as TreeNode;
				if(parentCopy == null || childCopy == null)
					continue;

				TreeEdge edgeCopy = output.GetEdge(parentCopy, childCopy);
				if(edgeCopy == null)
					continue;
				edgeCopy.ElementType = edge.ElementType;
				edgeCopy.Element = edge.Element;
				edgeCopy.Text = edge.Text;
				edgeCopy.Data = edge.Data;
				edge.CustomProperties.CopyProperties(edgeCopy.CustomProperties);
			}
			return output;
		}
		/// <summary>
		/// Copies the given node and its descendants, building the same hierarchy
		/// </summary>
		private static TreeNode CloneSubtree(TreeNode node, Hashtable copies)
		{
			TreeNode copy = new TreeNode(node.ID);
			copy.Text = node.Text;
			copy.ElementType = node.ElementType;
			copy.Element = node.Element;
			copy.Data = node.Data;
			node.CustomProperties.CopyProperties(copy.CustomProperties);
			copies[node] = copy;
			foreach(TreeNode child in node.Children)
				CloneSubtree(child, copies).Parent = copy;
			return copy;
		}
		/// <summary>
		/// Lists the given node and all its descendants, parents before children
		/// </summary>
		private static void CollectSubtree(TreeNode node, ArrayList list)
		{
			list.Add(node);
			// Children is null while a node is still being constructed.
			if(node.Children != null)
				foreach(TreeNode child in node.Children)
					CollectSubtree(child, list);
		}
		/// <summary>
		/// Determines whether the tree contains a node with the given ID
		/// </summary>
		/// <param name="id">Node ID</param>
		/// <returns><b>true</b> if the tree contains a node with the given ID</returns>
		public bool ContainsNodeID(object id)
		{
			if(id == null)
				return false;
			return nodesByID.Contains(id);
		}
		/// <summary>
		/// Performs necessary cleanup actions: the tree is unregistered and its nodes and edges are disposed.
		/// </summary>
		public virtual void Dispose()
		{
			if(disposed)
				return;

			if(root != null && Roots[root] == this)
				Roots.Remove(root);

			foreach(TreeNode node in nodes)
				node.Dispose();
			foreach(TreeEdge edge in edges.Values)
				edge.Dispose();
			edges.Clear();
			disposed = true;
		}
		/// <summary>
		/// Builds trees from the elements of the given container: the connected elements form a
		/// graph, and each tree follows the connectors from their start to their end.
		/// </summary>
		/// <param name="container">The container whose elements are used</param>
		/// <param name="onlyVisible">Whether only visible elements are taken into account</param>
		/// <returns>Collection of trees covering all the nodes</returns>
		public static TreeCollection FromDiagram(IElementContainer container, bool onlyVisible)
		{
			Graph graph = Graph.FromDiagram(container, onlyVisible);
			TreeCollection output = FromGraph(graph);
			graph.Dispose();
			return output;
		}
		/// <summary>
		/// The same as <see cref="FromDiagram"/>, but the trees follow the connectors from their end to their start.
		/// </summary>
		/// <param name="container">The container whose elements are used</param>
		/// <param name="onlyVisible">Whether only visible elements are taken into account</param>
		/// <returns>Collection of trees covering all the nodes</returns>
		public static TreeCollection FromDiagramReversed(IElementContainer container, bool onlyVisible)
		{
			Graph graph = Graph.FromDiagramReversed(container, onlyVisible);
			TreeCollection output = FromGraph(graph);
			graph.Dispose();
			return output;
		}
		/// <summary>
		/// Splits the graph into trees: in each connected part the node with the fewest incoming
		/// and the most outgoing connections becomes a root, the nodes reached from it along
		/// outgoing connections form its tree, and the rest is split the same way.
		/// </summary>
		private static TreeCollection FromGraph(Graph graph)
		{
			TreeCollection output = new TreeCollection();
			foreach(Graph connectedGraph in graph.ExtractConnectedGraphs())
			{
				while(connectedGraph.Count > 0)
				{
					int maxPriority = int.MinValue;
					GraphNode root = null;
					foreach(GraphNode node in connectedGraph)
					{
						// Incoming connections outweigh outgoing ones, so a node nothing leads to is preferred.
						int priority = node.OutgoingConnections.Count - node.IncomingConnections.Count * 10000;
						if(maxPriority < priority)
						{
							maxPriority = priority;
							root = node;
						}
					}

					Tree tree = connectedGraph.GetDFSTree(root, ConnectionFlow.Outgoing);
					output.Add(tree);
					if(tree.Count == connectedGraph.Count)
						break;

					foreach(TreeNode node in tree.Nodes)
						connectedGraph.RemoveNodeID(node.ID);
				}
				connectedGraph.Dispose();
			}
			return output;
		}
		/// <summary>
		/// Gets the edge joining the given parent and child nodes. The edge object is created the
		/// first time it is asked for and the same object is returned afterwards.
		/// </summary>
		/// <param name="parent">The parent node</param>
		/// <param name="child">The child node</param>
		/// <returns>The edge, or <b>null</b> if the child is not a child of the parent in this tree</returns>
		public TreeEdge GetEdge(TreeNode parent, TreeNode child)
		{
			if(parent == null || child == null)
				return null;
			if(child.Parent != parent || nodesByID[child.ID] != child)
				return null;

			TreeEdge edge = edges[child] as TreeEdge;
			if(edge == null || edge.Parent != parent)
			{
				edge = new TreeEdge(parent, child);
				edges[child] = edge;
			}
			return edge;
		}
		/// <summary>
		/// Removes the given node and its descendants from the tree's index.
		/// Called when the node leaves the tree through its <see cref="TreeNode.Parent"/>.
		/// </summary>
		/// <param name="node">The node that left the tree</param>
		/// <param name="oldParent">The former parent of the node</param>
		internal void RemoveNode(TreeNode node, TreeNode oldParent)
		{
			ArrayList subtree = new ArrayList();
			CollectSubtree(node, subtree);
			foreach(TreeNode item in subtree)
			{
				if(nodesByID[item.ID] == item)
					nodesByID.Remove(item.ID);
				nodes.Remove(item);
				edges.Remove(item);
			}
			if(node == root)
			{
				if(Roots[root] == this)
					Roots.Remove(root);
				root = null;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Number of the nodes in the tree
		/// </summary>
		public int Count
		{
			get { return nodes.Count; }
		}
		/// <summary>
		/// Whether the tree has no nodes
		/// </summary>
		public bool IsEmpty
		{
			get { return nodes.Count == 0; }
		}
		/// <summary>
		/// All the nodes of the tree, in the order they joined it
		/// </summary>
		public ICollection Nodes
		{
			get { return ArrayList.ReadOnly(nodes); }
		}
		/// <summary>
		/// The root node of the tree
		/// </summary>
		public TreeNode Root
		{
			get { return root; }
		}
		/// <summary>
		/// Gets the node with the given ID, or <b>null</b> if the tree has no such node
		/// </summary>
		public TreeNode this[object id]
		{
			get
			{
				if(id == null)
					return null;
				return nodesByID[id] as TreeNode;
			}
		}
		#endregion
	}
}
