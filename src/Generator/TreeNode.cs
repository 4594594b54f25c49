using System;
using System.Collections;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// TreeNode represents an element in hierarchical tree structure.
	/// </summary>
	public class TreeNode : IDisposable
	{
		#region Fields
		TreeNodeCollection children;
		PropertyBag customProperties;
		object data;
		Element element;
		string elementType;
		object id;
		TreeNode parent;
		string text;
		#endregion

		#region Constructors & Finalize

		/// <summary>
		/// Constructor
		/// </summary>
		public TreeNode()
		{
			text = string.Empty;
			elementType = string.Empty;
			// Children are owned by this node; the collection gets this node so it can treat the
			// node as their parent.
			children = new TreeNodeCollection(this);
		}
		/// <summary>
		/// Constructor 
		/// <seealso cref="GraphNode"/>
		/// </summary>
		/// <param name="node">The GraphNode to construct this TreeNode from. </param>
		public TreeNode(GraphNode node)
		{			
			text = string.Empty;
			elementType = string.Empty;
			if(node == null)
				throw new ArgumentNullException("node");
				
			// Children are created before CustomProperties is copied, matching the other
			// constructors.
			children = new TreeNodeCollection(this);

			// Copy values from node to this object:
			id = node.ID;
			elementType = node.ElementType;
			element = node.Element;
			text = node.Text;
			data = node.Data;
			// Properties are copied into this node's own bag, so later changes on either side do
			// not affect the other.
			node.CustomProperties.CopyProperties(CustomProperties);
		}
		/// <summary>
		/// Constructor initializing parent.
		/// <seealso cref="Parent"/>
		/// </summary>
		/// <param name="parent">Parent node</param>
		public TreeNode(TreeNode parent)
		{			
			text = string.Empty;
			elementType = string.Empty;
			// The parent is set before Children exists, so joining a tree happens while this node
			// has no children of its own.
			Parent = parent;
			children = new TreeNodeCollection(this);
		}
		/// <summary>
		/// Constructor initializing node ID.
		/// <seealso cref="ID"/>
		/// </summary>
		/// <param name="id">The unique ID of the node inside the Tree</param>
		public TreeNode(object id)
		{			
			text = string.Empty;
			elementType = string.Empty;
			if(id == null)
				throw new ArgumentNullException("id");

			this.id = id;
			children = new TreeNodeCollection(this);
		}
		/// <summary>
		/// Constructor initializing node text.
		/// <seealso cref="Text"/>
		/// </summary>
		/// <param name="text">The node text</param>
		public TreeNode(string text)
		{			
			this.text = string.Empty;
			elementType = string.Empty;
			this.text = text;
			children = new TreeNodeCollection(this);
		}
		/// <summary>
		/// Constructor initializing node ID and parent.
		/// <seealso cref="ID"/>
		/// <seealso cref="Parent"/>
		/// </summary>
		/// <param name="parent">Parent node</param>
		/// <param name="id">The unique ID of the node inside the Tree</param>
		public TreeNode(TreeNode parent, object id)
		{			
			text = string.Empty;
			elementType = string.Empty;
			if(id == null)
				throw new ArgumentNullException("id");

			this.id = id;
			Parent = parent;
			children = new TreeNodeCollection(this);
		}
		/// <summary>
		/// Constructor initializing node parent and text.
		/// <seealso cref="Parent"/>
		/// <seealso cref="Text"/>
		/// </summary>
		/// <param name="parent">Parent node</param>
		/// <param name="text">The node text</param>
		public TreeNode(TreeNode parent, string text)
		{			
			this.text = string.Empty;
			elementType = string.Empty;
			this.text = text;
			Parent = parent;
			children = new TreeNodeCollection(this);
		}
		/// <summary>
		/// Constructor initializing node ID and text.
		/// <seealso cref="ID"/>
		/// <seealso cref="Text"/>
		/// </summary>
		/// <param name="text">The node text</param>
		/// <param name="id">The unique ID of the node inside the Tree</param>
		public TreeNode(string text, object id)
		{			
			this.text = string.Empty;
			elementType = string.Empty;
			if(id == null)
				throw new ArgumentNullException("id");

			this.id = id;
			this.text = text;
			children = new TreeNodeCollection(this);
		}
		/// <summary>
		/// Constructor initializing node ID, parent and text
		/// <seealso cref="ID"/>
		/// <seealso cref="Text"/>
		/// <seealso cref="Parent"/>
		/// </summary>
		/// <param name="text">The node text</param>
		/// <param name="id">The unique ID of the node inside the Tree</param>
		/// <param name="parent">Parent node</param>
		public TreeNode(TreeNode parent, string text, object id)
		{			
			this.text = string.Empty;
			elementType = string.Empty;
			if(id == null)
				throw new ArgumentNullException("id");

			this.id = id;
			this.text = text;
			Parent = parent;
			children = new TreeNodeCollection(this);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Performs necessary cleanup actions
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
		/// Gets an array of child TreeNode objects, including all descendats
		/// </summary>
		/// <returns>Array of child TreeNode objects</returns>
		public TreeNode[] GetDescendants()
		{
			// Order is depth-first by level: a node's direct children first, then each child's
			// descendants in turn.
			return (TreeNode[])GetDescendantsInternal().ToArray(typeof(TreeNode));
		}
		/// <summary>
		/// Internally used to gets an array of Descendants
		/// </summary>
		/// <returns>Array of descendants</returns>
		private ArrayList GetDescendantsInternal()
		{
			ArrayList list = new ArrayList();
			list.AddRange(Children);
			foreach(TreeNode node in Children)
			{
				ArrayList childDescendants = node.GetDescendantsInternal();
				list.AddRange(childDescendants);
			}
			return list;
		}
		/// <summary>
		/// Determines whether the given TreeNode object is an ancestor of this object or not
		/// </summary>
		/// <param name="node">Node to verify</param>
		/// <returns><b>true</b> if the given node is an ancestor of this node, otherwise <b>false</b>.</returns>
		public bool IsAncestor(TreeNode node)
		{
			TreeNode pNode = Parent;
			while(pNode != null)
			{
				// Compares references, so a different node with the same ID is not an ancestor.
				if(pNode == node)
					return true;
				pNode = pNode.Parent;
			}
			return false;
		}
		/// <summary>
		/// Determines whether the given TreeNode object is a descendant of this object or not
		/// </summary>
		/// <param name="node">Node to verify</param>
		/// <returns><b>true</b> if the given node is a descendant of this node, otherwise <b>false</b>.</returns>
		public bool IsDescendant(TreeNode node)
		{
			if(node == null)
				throw new ArgumentNullException("node");

			// A descendant is any node that has this node as an ancestor; a node is not its own
			// descendant.
			return node.IsAncestor(this);
		}
		/// <summary>
		/// Determines whether the given TreeNode object is a sibling of this object or not
		/// </summary>
		/// <param name="node">Node to verify</param>
		/// <returns><b>true</b> if the given node is a sibling of this node, otherwise <b>false</b>.</returns>
		public bool IsSibling (TreeNode node)
		{
			// Two roots are never siblings, because both have a null parent.
			return (Parent != null && Parent == node.Parent);
		}
		/// <summary>
		/// Sorts child nodes
		/// </summary>
		/// <param name="comparer">IComparer object that determines behavior of comparison</param>
		/// <param name="recursive">Determines if sorting operation will apply recursively to all descendants</param>
		public void SortChildren(IComparer comparer, bool recursive)
		{
			if(comparer == null)
				throw new ArgumentNullException("comparer");

			// Sort self:
			if(children != null)
			{
				// Descendants are sorted before this node's own children; each list is sorted
				// independently, so the order of the steps does not change the result.
				if(recursive)
					foreach(TreeNode child in children)
						child.SortChildren(comparer, recursive);

				children.Sort(comparer);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Collection of the child TreeNodes that belong to this node, i.e. its children
		/// </summary>
		public TreeNodeCollection Children
		{
			get { return children; }
		}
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
		/// Element with which this node is associated such as generated diagramming element
		/// </summary>
		public Element Element
		{
			get { return element; }
			set { element = value; }
		}
		/// <summary>
		/// Name of the element type to be associated with this node when it is represented on a diagram
		/// <seealso cref="Element"/>
		/// </summary>
		public string ElementType
		{
			get { return elementType; }
			set { elementType = value; }
		}
		/// <summary>
		/// The unique object used to identify this element within the parent tree. Two nodes from within the same tree 
		/// may not have the same ID.
		/// </summary>
		public object ID
		{
			get 
			{ 
				// A node without an ID uses itself as its key, so nodes without IDs stay distinct
				// within a tree.
				if(id == null)
					return this;

				return id;
			}
			set 
			{
				if(id != value)
				{
					if(value != null)
					{
						Tree tree = Tree;
						// Uniqueness is checked only while the node belongs to a tree; detached
						// nodes can take any ID.
						if(tree != null && tree.ContainsNodeID(value))
							throw new ArgumentException("Specified ID is not unique within the scope of the tree that contains this node", "value");
					}
					id = value;
				}
			}
		}
		/// <summary>
		/// The TreeNode object that serves as a parent to this node (points to parent)
		/// </summary>
		public TreeNode Parent
		{
			get { return parent; }
			set 
			{
				if(parent != value)
				{
					if(value == this)
						throw new ArgumentException("Node itself is specified as its parent!", "value");

					// Rejecting descendants prevents cycles, which would make Tree and IsAncestor
					// loop forever.
					if(value != null && IsDescendant(value))
						throw new ArgumentException("Descendant of this node is specified as parent!", "value");

					// Storing original values
					Tree oldTree = Tree;
					TreeNode oldParent = parent;

					// Now the actual processing is performed:
					if(parent != null)
						parent.Children.Remove(this);

					parent = value;

					// The Contains check avoids a second add when the collection itself triggered
					// this setter.
					if(parent != null && !(parent.Children.Contains(this)))
						parent.Children.Add(this);

					Tree newTree = Tree;

					// Tree membership is updated only when the node actually moves to another
					// tree; moving within one tree needs no update.
					if(oldTree != null && newTree != oldTree)
							oldTree.RemoveNode(this, oldParent);

					if(newTree != null && newTree != oldTree)
						newTree.AddNode(this, parent);
				}
			}
		}
		/// <summary>
		/// The tree to which this node or its ancestor belongs
		/// </summary>
		public Tree Tree
		{
			get 
			{ 
				// Only roots are registered in the static Tree.Roots map; every other node finds
				// its tree by walking up to its root.
				if(Parent == null)
					return Tree.Roots[this] as Tree;

				return Parent.Tree; // As long as top level node is a member of instance of Tree class it will be accessible from any node object contained within the instance of that class
			}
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
