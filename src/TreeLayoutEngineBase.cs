#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using IxdaLio.Serialization;
using IxdaLio.ToolboxCore;
using IxdaLio.Utility;

using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Generator;
using TreeNode = IxdaLio.DrariRix.Generator.TreeNode;

#endregion

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Serves as a base class for objects that arrange the elements inside a container according to
	/// a tree-hierarchy. This base class does not implement any actual layout spec, and must be subclassed for that.
	/// </summary>
	public abstract class TreeLayoutEngineBase : LayoutEngineBase, IDisposable
	{
		#region Class TreeLayoutEngineBase data members

		private Hashtable				boundsNodes;
		private TreeNode				contextMenuNode;
		private bool					disposed = false;
		private Hashtable				edgeElements;
		private bool					internalDataIsDirty;
		private bool					layingOutTree;
		private Hashtable				nodeElements;
		private bool					reversed;
		private TreeCollection			trees;

		#endregion

		#region Event handling methods

		/// <summary>
		/// The Continue event, raised before commencing the layout of diagramming elements for a subtree.
		/// </summary>
		[Description("The Continue event, raised before commencing the layout of diagramming elements for a subtree.")]
		public event ContinueTreeLayoutEventHandler			Continue;

		#endregion

		#region Class TreeLayoutEngineBase overridables

		/// <summary>
		/// Lays out the diagramming elements which represent the subtree under the given node.
		/// </summary>
		protected abstract void								OnLayoutSubtree(TreeNode node);
		/// <summary>
		/// Does any extra operations, if needed, in order to ensure that a the layout engine's connection specs are maintained
		/// for a given connection between the element which represents the parent node and the element which represents
		/// the child node. 
		/// </summary>
		protected abstract void							ValidateAndFixConnection(TreeNode parent,
			TreeNode child, LayoutDirection layoutDirection);

		#endregion

		#region Class TreeLayoutEngineBase public methods

		/// <summary>
		/// Initializes a new instance of the <see cref="TreeLayoutEngineBase"/> class.
		/// </summary>
		protected										TreeLayoutEngineBase()
		{
			trees = new TreeCollection();
			nodeElements = new Hashtable();
			edgeElements = new Hashtable();
			internalDataIsDirty = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TreeLayoutEngineBase"/> class.
		/// </summary>
		protected										TreeLayoutEngineBase(IElementContainer container) : base(container)
		{
			trees = new TreeCollection();
			nodeElements = new Hashtable();
			edgeElements = new Hashtable();
			internalDataIsDirty = true;
		}

		public void	LayoutSubtree(Element element)
		{
			TreeNode node = GetNodeFromElement(element);
			if (node != null)
				LayoutSubtree(node);
		}


		#endregion

		#region Class TreeLayoutEngineBase protected methods

		/// <summary>
		/// Initializes a new instance of the <see cref="TreeLayoutEngineBase"/> class.
		/// </summary>
		[Description("Constructor.")]
		protected										TreeLayoutEngineBase(StructuredDeserializationArchive archive) : base(archive)
		{
			trees = new TreeCollection();
			nodeElements = new Hashtable();
			edgeElements = new Hashtable();
			internalDataIsDirty = true;
		}

		/// <summary>
		/// Applies the computed locations to the related nodes' underlying elements.
		/// </summary>
		protected void									ApplyNodesLocations()
		{
			// Copy the keys into an array first so the loop walks a fixed snapshot and never
			// enumerates the hashtable itself while the element moves below run.
			TreeNode[] nodes = new TreeNode[boundsNodes.Keys.Count];
			boundsNodes.Keys.CopyTo(nodes, 0);
			foreach (TreeNode node in nodes)
			{
				Point2D element_center = node.Element.Bounds.Center;
				Point2D location_in_element_container = GetNodeLocation(node);

                // Computed locations are in this container's coordinates. An element held by a
                // nested container has to be mapped through world coordinates into its own
                // container before the offset is taken.
                if (node.Element.Container != Container)
				{
					Point2D location_in_world_coordinates = Container.ContainerToWorld(location_in_element_container);
					location_in_element_container = CoordinateConverter.WorldToContainer(node.Element, 
						location_in_world_coordinates);
				}

				// We can now calculate the translation vector in element's container coordinates
				Point2D translation_vector = location_in_element_container - element_center;
				// A node that is already in place is skipped, so it raises no start or finish
				// layout events.
				if (!translation_vector.IsEmpty)
				{
					node.Element.RaiseStartLayoutEvent(this);
					// The start and finish layout events bracket the move, so handlers can tell a
					// layout move from a user move.
					node.Element.Move(translation_vector.X, translation_vector.Y);
					node.Element.RaiseFinishLayoutEvent(this);
				}
			}
		}

		/// <summary>
		/// Overridden to clone all the object's internal settings (as opposed to user-settings)
		/// to a target object.
		/// </summary>
		protected override void							CloneInternals(ILayoutEngine shallowCopy)
		{
			base.CloneInternals (shallowCopy);

			// Only Reversed is copied here. Everything else comes from the base clone.
			if (shallowCopy is TreeLayoutEngineBase)
				(shallowCopy as TreeLayoutEngineBase).Reversed = Reversed;
		}


		/// <summary>
		/// Builds the internal data structures.
		/// </summary>
		protected virtual TreeCollection				BuildInternalData()
		{
			// Reversed selects how connector direction maps to parent and child when the trees are
			// built from the container.
			return (Reversed ? Tree.FromDiagramReversed(Container, true) : Tree.FromDiagram(Container, true));
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public override void								Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize (archive);
			if (archive.ReadVersion(1, 0, 0, 1) > DottedVersion.BuildVersion(1, 0, 0, 0))
				reversed = archive.ReadBoolean ();
			// The trees depend on Reversed and on the loaded container, so they are rebuilt on
			// next use.
			MarkInternalDataDirty ();
		}

		/// <summary>
		/// Clears the object's data structures.
		/// </summary>
		public virtual void Dispose()
		{
			// A second Dispose call does nothing, because the data is cleared only once.
			if (!disposed)
				ResetInternalData();
			disposed = true;
		}

		/// <summary>
		/// Returns the rectangle which bounds all of the nodes in the subtree under the given node.
		/// The bounding rectangle is in the current container's world coordinates system.
		/// </summary>
		protected Rectangle2D							GetDescendantNodesBounds(TreeNode node)
		{
			Rectangle2D bounds = Rectangle2D.Empty;

			// Only visible nodes that have an element count. If there are none, the result stays
			// Rectangle2D.Empty.
			TreeNode[] all_descendants = node.GetDescendants();
			foreach(TreeNode descendant in all_descendants)
			{
				if (descendant.Element != null && descendant.Element.Visible)
					bounds.Union(GetNodeBounds(descendant));
			}

			return bounds;
		}

		/// <summary>
		/// Returns the <see cref="TreeEdge"/> which represents a diagramming element's connectors.
		/// </summary>
		public TreeEdge									GetEdgeFromElement(Element element)
		{
			return (TreeEdge)EdgeElements[element];
		}
		/// <summary>
		/// Returns the <see cref="TreeEdge"/> which represents the diagramming elements' connectors between the two given elements.
		/// </summary>
		public TreeEdge									GetEdgeFromElements(Element element1, Element element2)
		{
			TreeNode	node1 = GetNodeFromElement(element1);
			TreeNode	node2 = GetNodeFromElement(element2);
			if (node1 != null && node2 != null)
			{
				Tree tree  = node1.Tree;
				// A connector edge exists only between a direct parent and child, and the two
				// elements may be given in either order. Siblings or more distant relatives return
				// null.
				if (node2.Parent == node1)
					return tree.GetEdge(node1, node2);
				else if (node1.Parent == node2)
					return tree.GetEdge(node2, node1);
			}
			return null;
		}

		/// <summary>
		/// Returns the bounds of the given node.
		/// The bounding rectangle is in the current container's world coordinates system.
		/// </summary>
		protected Rectangle2D							GetNodeBounds(TreeNode node)
		{
			// During a layout this table is the working copy of every node's bounds. MoveNode
			// changes only this copy, and ApplyNodesLocations later writes it to the elements. The
			// table exists only while a layout is running.
			if (boundsNodes.Contains(node))
				return (Rectangle2D)boundsNodes[node];

            IGeometryPrimitive node_bounds = node.Element.Bounds;
            if (node.Element.Container != Container)
			{
                // Bounds of an element in a nested container are mapped out through world
                // coordinates and back into this container, so all nodes share one coordinate
                // system.
                node_bounds = CoordinateConverter.ContainerToWorld(node.Element, node_bounds);
				node_bounds = Container.WorldToContainer(node_bounds);
			}

			Rectangle2D b = node_bounds.Bounds;
			boundsNodes[node] = b;
			return b;
		}
		/// <summary>
		/// Returns the <see cref="TreeNode"/> which represents a diagramming element.
		/// </summary>
		public TreeNode									GetNodeFromElement(Element element)
		{
			return (TreeNode)NodeElements[element];
		}

		/// <summary>
		/// Returns the location of the given node.
		/// The location is in the current container's world coordinates system.
		/// </summary>
		protected Point2D								GetNodeLocation(TreeNode node)
		{
			return GetNodeBounds(node).Center;
		}

		/// <summary>
		/// Returns the size of the given node.
		/// </summary>
		protected Size2D								GetNodeSize(TreeNode node)
		{
			return GetNodeBounds(node).Size;
		}

		/// <summary>
		/// Lays out the diagramming elements which represent the subtree under the given node.
		/// </summary>
		public void										LayoutSubtree(TreeNode node)
		{
			if (node == null)
				throw new ArgumentNullException("node");
			if (node.Element == null)
				throw new ArgumentException("Given node does not have an associated element", "node");
			if (node.Element.Container != Container)
				throw new ArgumentException("Element which represents the given node must belong to the container that employs this layout engine", "node");

			// While paused, a subtree request falls back to the full LayoutElements path instead
			// of laying out only this node.
			if (IsPaused)
			{
				LayoutElements();
				return;
			}

			Container.BeginUpdate(true, false, true);
			// Only the outermost call creates the bounds table. A call nested inside
			// OnLayoutElements finds it already there, so it leaves applying locations and
			// validating to its caller and does not apply them twice.
			bool creating_bounds = false;
			try
			{
				if (boundsNodes == null)
				{
					boundsNodes = new Hashtable();
					creating_bounds = true;
				}

				if (internalDataIsDirty)
				{
					// Rebuilding creates new TreeNode objects, so the node passed in becomes
					// stale. It is looked up again through its element.
					Element root_element = node.Element;
					SetInternalData(BuildInternalData());
					node = this.GetNodeFromElement(root_element);
				}

				// While this flag is set, the container events raised by the layout do not mark
				// the trees dirty. Without it, the layout would invalidate its own data.
				LayingOutTree = true;
				OnLayoutSubtree (node);
			}
			finally
			{
				// Reset even when the layout throws, so later changes still mark the trees dirty.
				LayingOutTree = false;
				bool needToInvalidate = false;
				if (creating_bounds)
				{
					needToInvalidate = true;

					// This runs in finally, so locations computed before an exception are still
					// applied. The same holds for the bounds table being released.
					ApplyNodesLocations();

					if (NeedToValidateConnections)
						ValidateAndFixConnections(node, LayoutDirection);

					boundsNodes = null;
				}
				Container.EndUpdate(true, false, true);
				// Invalidation happens after EndUpdate so the redraw sees the final element
				// positions.
				if (needToInvalidate)
					Container.Object.Invalidate();
			}
		}

		/// <summary>
		/// Marks the internal data as dirty, requesting a rebuild of that data on next operation.
		/// </summary>
		protected void									MarkInternalDataDirty()
		{
			internalDataIsDirty = true;
		}

		/// <summary>
		/// Moves all of the nodes (excluding the given parent node) in the subtree under the given node by an offset.
		/// </summary>
		protected void									MoveDescendantNodes(TreeNode node, Point2D offset)
		{
			TreeNode[] all_descendants = node.GetDescendants();
			foreach(TreeNode descendant in all_descendants)
			{
				if (descendant.Element != null && descendant.Element.Visible)
					MoveNode(descendant, offset, false);
			}
		}
		/// <summary>
		/// Moves a node by an offset. If moveDescendants is set to true, all its descendants are moved as well.
		/// </summary>
		protected virtual void							MoveNode(TreeNode node, Point2D offset, bool moveDescendants)
		{
			Rectangle2D d = GetNodeBounds(node);
			d.Offset(offset);
			boundsNodes[node] = d;
			if (moveDescendants)
				MoveDescendantNodes(node, offset);
		}

		/// <summary>
		/// Handles the AddElement event raised by the associated container.
		/// Overridden to invalidate the layout engine's internal data structures.
		/// </summary>
		protected override void							OnAddElement(IElementContainer container, Element element)
		{
			base.OnAddElement(container, element);

			if (!LayingOutTree && !ValidatingConnection)
				MarkInternalDataDirty();
		}

		/// <summary>
		/// Handles the 'completion' of the context menu construction, which is raised when the container is about
		/// to display the context menu to the user.
		/// </summary>
		protected override void							OnCompleteContextMenu(IList activeObjects, ContextMenuContext context,
			Point2D interactiveLogicalLocation, ContextMenu menu)
		{
			base.OnCompleteContextMenu (activeObjects, context, interactiveLogicalLocation, menu);

			if (context == ContextMenuContext.Element)
			{
				// Cleared on every element menu, so a stale node from an earlier menu is never used
				// by the click handlers.
				contextMenuNode = null;

				MenuItem item = null;
				// A separator is needed only when other items already follow the inserted ones.
				bool	addSeparator = (menu.MenuItems.Count > 0);
				int index = 0;
				if (activeObjects.Count == 1 && activeObjects[0] is Element)
				{
					Element element = (Element)activeObjects[0];
					TreeNode node = GetNodeFromElement(element);
					contextMenuNode = node;
					if (node != null && node.Parent != null)
					{
						// Up is offered only when the node has a previous sibling, and down only
						// when it has a next one. A root or an only child gets no items.
						int i = node.Parent.Children.IndexOf(node);
						bool addMoveUp = (i > 0);
						bool addMoveDown = (i < node.Parent.Children.Count - 1);
						if (addMoveUp || addMoveDown)
						{
							if (addMoveUp)
							{
								item = new CoolMenuItem("Move &up in hierarchy", new EventHandler(OnContextMenuMoveUpClicked));
								// Insertion starts at index 0, so these items come first. After
								// the loop, index equals the number of items added.
								menu.MenuItems.Add(index++, item);
							}
							if (addMoveDown)
							{
								item = new CoolMenuItem("Move &down in hierarchy", new EventHandler(OnContextMenuMoveDownClicked));
								menu.MenuItems.Add(index++, item);
							}
						}
					}
				}

				if (addSeparator && index > 0)
					menu.MenuItems.Add(index, new MenuItem("-"));
			}
		}

		/// <summary>
		/// Overridden to indicate that all of the connections should be validated
		/// when the container has been flipped.
		/// </summary>
		protected override void							OnContainerLayoutDirectionChanged()
		{
			base.OnContainerLayoutDirectionChanged ();

			NeedToValidateConnections = true;
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Move down in hierarchy' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Move down in hierarchy' item.")]
		protected virtual void							OnContextMenuMoveDownClicked(object sender, EventArgs e)
		{
			TreeNode parentNode, firstNode;
			int		 indexOfFirstNode;
			parentNode = ContextMenuNode;
			indexOfFirstNode = parentNode.Parent.Children.IndexOf(parentNode);
			firstNode = parentNode.Parent.Children[indexOfFirstNode + 1];
			Element edge1 = parentNode.Tree.GetEdge(parentNode.Parent, parentNode).Element;
			Element edge2 = parentNode.Tree.GetEdge(parentNode.Parent, firstNode).Element;
			// The swap happens only when both connectors share a container. Otherwise the command
			// does nothing and records no undo action.
			if (edge1.Container == edge2.Container)
			{
				// Raise the start atomic action event
				BaseObject diagObject = Container.Object;
				ActionUtility.RaiseStartAtomicActionEvent(diagObject.DiagramHostInstanceId,
					"Move down in hierarchy", "Move node down in hierarchy of its siblings");

				// If the try block fails, the flag stays false and the end event is raised with
				// cancel set, so the atomic action is rolled back.
				bool operationSucceeded = false;
				try
				{
					// Inside the edge's container, move located element
					int indexOfElement = edge1.Container.Elements.IndexOf(edge1);
					int indexOfElementAboveIt = edge1.Container.Elements.IndexOf(edge2);

					// This swaps the two connectors in the element list. For example, with edge1
					// at 3 and edge2 at 5, moving edge2 to 3 pushes edge1 to 4, and then moving
					// edge1 to 5 completes the swap. Sibling order changes through the connectors'
					// order, and the relayout below shows the result.
					edge1.Container.Elements.Move(edge2, indexOfElement);
					edge1.Container.Elements.Move(edge1, indexOfElementAboveIt);

					// Laying out from the parent repositions both swapped siblings and their
					// subtrees.
					LayoutSubtree(parentNode.Parent);
					operationSucceeded = true;
				}
				finally
				{
					// Raise the end atomic action event
					ActionUtility.RaiseEndAtomicActionEvent(diagObject.DiagramHostInstanceId, !operationSucceeded);
				}
			}
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Move up in hierarchy' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Move up in hierarchy' item.")]
		protected virtual void							OnContextMenuMoveUpClicked(object sender, EventArgs e)
		{
			TreeNode parentNode, secondNode;
			int		 indexOfFirstNode;
			
			parentNode = ContextMenuNode;
			indexOfFirstNode = parentNode.Parent.Children.IndexOf(parentNode);
			secondNode = parentNode.Parent.Children[indexOfFirstNode - 1];
			Element edge1 = parentNode.Tree.GetEdge(parentNode.Parent, parentNode).Element;
			Element edge2 = parentNode.Tree.GetEdge(parentNode.Parent, secondNode).Element;
			if (edge1.Container == edge2.Container)
			{
				// Raise the start atomic action event
				BaseObject diagObject = Container.Object;
				ActionUtility.RaiseStartAtomicActionEvent(diagObject.DiagramHostInstanceId,
					"Move up in hierarchy", "Move node up in hierarchy of its siblings");

				bool operationSucceeded = false;
				try
				{
					// Inside the edge's container, move located element
					int indexOfElement = edge1.Container.Elements.IndexOf(edge1);
					int indexOfElementAboveIt = edge1.Container.Elements.IndexOf(edge2);

					
					// This is the mirror of move down. For example, with edge1 at 5 and edge2 at
					// 3, moving edge1 to 3 pushes edge2 to 4, and then moving edge2 to 5 completes
					// the swap.
					edge1.Container.Elements.Move(edge1, indexOfElementAboveIt);
					edge1.Container.Elements.Move(edge2, indexOfElement);

					LayoutSubtree(parentNode.Parent);
					operationSucceeded = true;
				}
				finally
				{
					// Raise the end atomic action event
					ActionUtility.RaiseEndAtomicActionEvent(diagObject.DiagramHostInstanceId, !operationSucceeded);
				}
			}
		}

		/// <summary>
		/// Handles the Continue event.
		/// </summary>
		protected virtual void							OnContinue(ContinueTreeLayoutEventArgs e)
		{
			if (Continue != null)
				Continue(this, e);
		}

		/// <summary>
		/// Handles the connection of two elements.
		/// This method is called by the associated container.
		/// Overridden to invalidate the layout engine's various data structures.
		/// </summary>
		/// <param name="element">The element contained by the associated container.</param>
		/// <param name="connectedElement">The element contained by the associated container, connected to the element.</param>
		/// <param name="changedConnectionPoint">The changed connection point of the element.</param>
		/// <param name="changedPlugPoint">The changed plug point of the connected element.</param>
		/// <param name="affectedPlugPoint">The affected plug points of the element, or <see cref="PlugPoint.Empty"/> if there are none.</param>
		protected override void							OnElementsConnected(Element element,
			Element connectedElement, ConnectionPoint changedConnectionPoint,
			PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
		{
			base.OnElementsConnected(element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);

			if (!LayingOutTree && !ValidatingConnection)
				MarkInternalDataDirty();
		}

		/// <summary>
		/// Handles the disconnection of two elements.
		/// This method is called by the associated container.
		/// Overridden to invalidate the layout engine's various data structures.
		/// </summary>
		/// <param name="element">The element contained by the associated container.</param>
		/// <param name="connectedElement">The element contained by the associated container, connected to the element.</param>
		/// <param name="changedConnectionPoint">The changed connection point of the element.</param>
		/// <param name="changedPlugPoint">The changed plug point of the connected element.</param>
		/// <param name="affectedPlugPoint">The affected plug points of the element, or <see cref="PlugPoint.Empty"/> if there are none.</param>
		protected override void							OnElementsDisconnected(Element element,
			Element connectedElement, ConnectionPoint changedConnectionPoint,
			PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
		{
			base.OnElementsDisconnected(element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);

			if (!LayingOutTree && !ValidatingConnection)
				MarkInternalDataDirty();
		}

		/// <summary>
		/// Handles the ElementVisibilityChanged event raised by the given element.
		/// Overridden to invalidate the layout engine's internal data structures.
		/// </summary>
		protected override void							OnElementVisibilityChanged(Element element)
		{
			base.OnElementVisibilityChanged(element);

			if (!LayingOutTree && !ValidatingConnection)
				MarkInternalDataDirty();
		}

		/// <summary>
		/// Layout the diagram according to the layout engine's specification.
		/// </summary>
		protected override void							OnLayoutElements()
		{
			boundsNodes = new Hashtable();
			try
			{
				// The trees are snapshotted because LayoutSubtree may rebuild the internal data
				// and replace the tree collection while this loop runs.
				Tree[] all_trees = new Tree[Trees.Count];
				Trees.CopyTo(all_trees, 0);
				foreach (Tree tree in all_trees)
				{
					// A tree whose root has no element is skipped, since LayoutSubtree rejects
					// such a node.
					if (tree.Root.Element != null)
						LayoutSubtree(tree.Root);
				}
			}
			finally
			{
				ApplyNodesLocations();
				if (NeedToValidateConnections)
				{
					// This reads the field, so validation runs over the trees as they are after
					// any rebuild made during the layout.
					foreach (Tree tree in trees)
					{
						if (tree.Root.Element != null)
							ValidateAndFixConnections(tree.Root, LayoutDirection);
					}
				}
				boundsNodes = null;
				// The flag is cleared only after a full layout. A subtree layout validates its own
				// subtree but leaves the flag set.
				NeedToValidateConnections = false;
			}
		}
		/// <summary>
		/// Handles the RemoveElement event raised by the associated container.
		/// Overridden to invalidate the layout engine's internal data structures.
		/// </summary>
		protected override void							OnRemoveElement(IElementContainer container, Element element)
		{
			base.OnRemoveElement(container, element);

			if (!LayingOutTree && !ValidatingConnection)
				MarkInternalDataDirty();
		}

		/// <summary>
		/// Handles the UpdateElements event raised by the associated container.
		/// Overridden to invalidate the layout engine's internal data structures.
		/// </summary>
		protected override void							OnUpdateElements(IElementContainer container)
		{
			base.OnUpdateElements(container);

			if (!LayingOutTree && !ValidatingConnection)
				MarkInternalDataDirty();
		}

		/// <summary>
		/// Raises the Continue event.
		/// </summary>
		protected bool									RaiseContinueEvent(TreeNode root, bool defaultContinueMode)
		{
			ContinueTreeLayoutEventArgs e = new ContinueTreeLayoutEventArgs(root, defaultContinueMode);
			OnContinue(e);
			return e.Continue;
		}
		/// <summary>
		/// Clears the object's data structures.
		/// </summary>
		protected virtual void							ResetInternalData()
		{
			// Trees are disposed before the collections are cleared, so no node or edge stays
			// reachable through the element maps.
			foreach (Tree tree in trees)
				tree.Dispose();

			trees.Clear();
			nodeElements.Clear();
			edgeElements.Clear();
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public override void								Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize (archive);

			archive.WriteVersion(1, 0, 0, 1);
			archive.Write (reversed);
		}

		/// <summary>
		/// Sets the internal connectivity data structure.
		/// </summary>
		public virtual void								SetInternalData(TreeCollection trees)
		{
			if (trees == null)
				throw new ArgumentNullException("trees");

			ResetInternalData();

			// The collection passed in is held directly and becomes owned by this engine, which
			// later disposes its trees.
			this.trees = trees;
			foreach (Tree tree in this.trees)
			{
				foreach (TreeNode node in tree.Nodes)
				{
					// Nodes without an element are kept in the trees but cannot be looked up by
					// element. Only their edges are also left out of the edge map.
					if (node.Element != null)
					{
						nodeElements[node.Element] = node;
						foreach (TreeNode child in node.Children)
						{
							TreeEdge edge = tree.GetEdge(node, child);
							// An edge that has no connector element is not mapped.
							// ValidateAndFixConnections treats it as needing a fix.
							if (edge.Element != null)
								edgeElements[edge.Element] = edge;
						}
					}
				}
			}

			internalDataIsDirty = false;
			// Freshly built trees may have connectors that do not match the layout specs, so a
			// check is requested.
			NeedToValidateConnections = true;
		}

		/// <summary>
		/// Validates and fixes all of the connection of a subtree of elements which correspond to the
		/// given subtree of nodes.
		/// </summary>
		protected void									ValidateAndFixConnections(TreeNode rootSubtree, LayoutDirection layoutDirection)
		{
			foreach (TreeNode child in rootSubtree.Children)
			{
				// Each connection is checked when ValidateConnections is set, or when the edge has
				// no connector element at all. Recursion always continues into the child,
				// whichever case applies.
				if (ValidateConnections || rootSubtree.Tree.GetEdge(rootSubtree, child).Element == null)
					ValidateAndFixConnection(rootSubtree, child, layoutDirection);
				ValidateAndFixConnections(child, layoutDirection);
			}
		}

		#endregion

		#region Class TreeLayoutEngineBase public properties

		/// <summary>
		/// Returns the node associated with the element for which the context menu was last completed.
		/// </summary>
		[Hookable(false)]
		protected TreeNode ContextMenuNode
		{
			get { return contextMenuNode; }
		}

		/// <summary>
		/// Returns whether the object has been disposed.
		/// </summary>
		[Browsable(false)]
		public bool										Disposed
		{
			get {return disposed;}
		}

		/// <summary>
		/// Returns the hashtable which maps an element to its associated tree edge.
		/// </summary>
		[Hookable(false)]
		protected Hashtable								EdgeElements
		{
			get
			{
				if (internalDataIsDirty)
					SetInternalData(BuildInternalData());
				return edgeElements;
			}
		}

		/// <summary>
		/// Returns or sets whether the trees are currently being laid out.
		/// </summary>
		protected bool									LayingOutTree
		{
			get {return layingOutTree;}
			set {layingOutTree = value;}
		}

		/// <summary>
		/// Automatically checks if the layout is flipped.
		/// </summary>
		protected override LayoutDirection				LayoutDirection
		{
			get
			{
				LayoutDirection direction = base.LayoutDirection;
				// Reversed trees grow the opposite way, so each direction maps to its opposite.
				// For example, TopToBottom becomes BottomToTop. Any other direction value throws.
				if (Reversed)
				{
					switch (direction)
					{
						case LayoutDirection.BottomToTop:
							return LayoutDirection.TopToBottom;
						case LayoutDirection.LeftToRight:
							return LayoutDirection.RightToLeft;
						case LayoutDirection.RightToLeft:
							return LayoutDirection.LeftToRight;
						case LayoutDirection.TopToBottom:
							return LayoutDirection.BottomToTop;
						default:
							throw new NotImplementedException(string.Format("Support for LayoutDirection.{0} is not implemented", direction));
					}
				}
				else return base.LayoutDirection;
			}
		}

		/// <summary>
		/// Returns the hashtable which maps an element to its associated node.
		/// </summary>
		[Hookable(false)]
		protected Hashtable								NodeElements
		{
			get
			{
				if (internalDataIsDirty)
					SetInternalData(BuildInternalData());
				return nodeElements;
			}
		}

		/// <summary>
		/// Determines whether to treat all connectors as if they were reversed.
		/// Set this flag to true when laying out a tree where connectors are directed
		/// from child nodes to parent nodes.
		/// </summary>
		[Recordable(true)]
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Determines whether to treat all connectors as if they were reversed. Set this flag to true when laying out a tree where connectors are directed from child nodes to parent nodes.")]
		public virtual bool								Reversed
		{
			get {return reversed;}
			set
			{
				// Setting the same value does nothing, so no change events fire and no rebuild is
				// requested.
				if (reversed != value)
				{
					RaisePropertyChangingEvent ("Reversed");

					reversed = value;
					// Reversing changes which end of each connector is the parent, so the trees
					// must be rebuilt and every connection rechecked.
					MarkInternalDataDirty();
					NeedToValidateConnections = true;

					RaisePropertyChangedEvent ("Reversed");
				}
			}
		}

		/// <summary>
		/// Accesses the collection of trees of nodes built by the layout engine based on the abstract
		/// connectivity data in the associated container.
		/// </summary>
		[Hookable(false)]
		protected TreeCollection						Trees
		{
			get
			{
				// Reading Trees, NodeElements or EdgeElements rebuilds stale data on demand, so
				// callers always see trees that match the container.
				if (internalDataIsDirty)
					SetInternalData(BuildInternalData());
				return trees;
			}
		}

		#endregion
	}
}
