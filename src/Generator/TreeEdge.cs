using System;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// Tree edge joins parent tree node and its child node<br />
	/// </summary>
	public class TreeEdge : IDisposable
	{
		#region Fields
		/// <summary>
		/// Child and parent are non-null whenever the public constructors or the setters assign
		/// them; the protected constructor leaves both null for derived types.
		/// </summary>
		TreeNode child;
		PropertyBag customProperties;
		object data;
		Element element;
		string elementType;
		TreeNode parent;
		string text;
		#endregion

		#region Constructor & Destructor
		/// <summary>
		/// Default constructor
		/// </summary>
		protected TreeEdge()
		{
			// Text starts empty rather than null, so readers of Text get a string until a caller
			// assigns one.
			text = string.Empty;
		}
		/// <summary>
		/// Constructor
		/// <seealso cref="Child"/>
		/// <seealso cref="Parent"/>
		/// </summary>
		/// <param name="parent">The parent node</param>
		/// <param name="child">The child node</param>
		public TreeEdge(TreeNode parent, TreeNode child)
		{			
			text = string.Empty;
			if(parent == null)
				throw new ArgumentNullException("parent");

			if(child == null)
				throw new ArgumentNullException("child");

			this.parent = parent;			
			this.child = child;
		}
		/// <summary>
		/// Constructor
		/// <seealso cref="Child"/>
		/// <seealso cref="Parent"/>
		/// <seealso cref="Text"/>
		/// </summary>
		/// <param name="parent">The parent node</param>
		/// <param name="child">The child node</param>
		/// <param name="text">The edge text</param>
		public TreeEdge(TreeNode parent, TreeNode child, string text)
		{
			// Text is set to empty first so the field has a value even if an argument check below
			// throws.
			this.text = string.Empty;
			if(parent == null)
				throw new ArgumentNullException("parent");

			if(child == null)
				throw new ArgumentNullException("child");

			this.parent = parent;			
			this.child = child;
			this.text = text;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Performs necessary cleanup actions
		/// </summary>
		public virtual void Dispose()
		{
			// The property bag exists only if CustomProperties was ever read, so an edge whose bag
			// was never touched has nothing to release.
			if(customProperties != null)
			{
				customProperties.Dispose();
				// Clearing the field means a later read of CustomProperties creates a fresh, empty
				// bag instead of returning the disposed one.
				customProperties = null;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// The TreeNode object that serves as the child, or target, node in edge 
		/// </summary>
		public TreeNode Child
		{
			get { return child; }
			set
			{
				if(value == null)
					throw new ArgumentNullException("value");

				child = value;				
			}
		}
		/// <summary>
		/// Collection of the custom properties associated with this object
		/// </summary>
		public PropertyBag CustomProperties
		{
			get
			{
				// The bag is created on first read, so edges without custom properties never
				// allocate one.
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
		/// Element with which this edge is associated such as generated diagramming element
		/// </summary>
		public Element Element
		{
			get { return element; }
			set { element = value; }
		}
		/// <summary>
		/// Name of the element type to be associated with this edge when it is represented on a diagram
		/// <seealso cref="Element"/>
		/// </summary>
		public string ElementType
		{
			get { return elementType; }
			set { elementType = value; }
		}
		/// <summary>
		/// The TreeNode object that serves as the parent, or source, node in edge 
		/// </summary>
		public TreeNode Parent
		{
			get { return parent; }
			set 
			{
				if(value == null)
					throw new ArgumentNullException("value");

				parent = value;				
			}
		}
		/// <summary>
		/// Edge text
		/// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		#endregion
	}

	/// <summary>
	/// Tree edge event arguments class. Provides data for events concerning tree edges.
	/// </summary>
	public class TreeEdgeEventArgs : EventArgs
	{
		#region Fields
		/// <summary>
		/// Edge
		/// </summary>
		public readonly TreeEdge Edge;
		#endregion

		#region Constructor
		/// <summary>
		/// Kept private so every event argument carries a non-null edge.
		/// </summary>
		private TreeEdgeEventArgs()
		{
			Edge = null;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="edge">Edge</param>
		public TreeEdgeEventArgs(TreeEdge edge)
		{
			if(edge == null)
				throw new ArgumentNullException("edge");

			Edge = edge;
		}
		#endregion
	}
}
