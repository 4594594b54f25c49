/*
 * Lays out connected elements as a tree and then re-attaches the connectors between parents and
 * children. For each subtree, OnLayoutSubtree first places the children one level away from their
 * parent in LayoutDirection, with each child's own subtree finished before the child is moved. It
 * then records the edges of every placed node in sorted constraint lists. Last, it compacts row
 * siblings toward the first-placed one and re-aligns parents against their children, and the
 * constraints keep moved nodes at least one spacing from others. Alignment and arrangement come
 * from the engine's two properties unless a node's custom or extended properties override them,
 * and the constraint lists and node sets live only for one layout pass, kept in step by MoveNode.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using IxdaLio.DrariRix.Generator;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{

	public class TreeLayoutEngine : TreeLayoutEngineBase, ILayoutEngine
	{
		/// <summary>
		/// Sorted constraint lists keyed by an edge coordinate; each key maps to an ArrayList of
		/// TreeLayoutConstraint entries holding a node and the span it blocks on the other axis. A
		/// pass allocates only one pair: left/right for top-to-bottom and bottom-to-top layouts,
		/// top/bottom for the other two. The unused pair stays null and every user checks for that.
		/// </summary>
		private SortedList topConstraints;
		private SortedList bottomConstraints;
		private SortedList leftConstraints;
		private SortedList rightConstraints;
		/// <summary>
		/// Nodes placed during the current pass, used as a set with the value true; building
		/// constraints, compaction and alignment ignore any node not in it. Null outside a layout
		/// pass.
		/// </summary>
		private Hashtable laidOutNodes;
		/// <summary>
		/// Nodes whose edges are currently registered in the constraint lists, so a node is never
		/// registered twice and MoveNode knows which nodes to re-register after moving them.
		/// </summary>
		private Hashtable nodesWithConstraints;
		private ParentAlignment  parentAlignment;
		private ChildrenArrangementType  childrenArrangement;

		/// <summary>
		/// Engine-wide alignment for every parent; a node can override it with a ParentAlignment
		/// custom or extended property, resolved in GetLayoutProperties.
		/// </summary>
		[DefaultValue(ParentAlignment.Center)]
		[Recordable(true)]
		[Description("Determines the alignment of parent elements relative to the rectangle that bounds its children elements.")]
		public ParentAlignment ParentAlignment
		{
			get
			{
				return parentAlignment;
			}
			set
			{		
				// The guard keeps the change events and revalidation from firing when the value
				// does not change.
				if (parentAlignment != value)
				{
					RaisePropertyChangingEvent( "ParentAlignment" );
					parentAlignment = value;
					// The connection points chosen in ValidateAndFixConnection depend on
					// alignment, so connectors are flagged for revalidation.
					NeedToValidateConnections = true;
					RaisePropertyChangedEvent( "ParentAlignment" );
				}
			}
		}

		/// <summary>
		/// Engine-wide arrangement, overridable per node through a ChildrenArrangement custom or
		/// extended property.
		/// </summary>
		[DefaultValue(ChildrenArrangementType.Row)]
		[Recordable(true)]
		[Description("Specifies how to layout the children elements relative to its parent element.")]
		public ChildrenArrangementType ChildrenArrangement
		{
			get
			{
				return childrenArrangement;
			}
			set
			{		
				if (childrenArrangement != value)
				{
					RaisePropertyChangingEvent( "ChildrenArrangement" );
					childrenArrangement = value;
					// Arrangement also decides which side of a child its connector enters, so
					// connectors are flagged again.
					NeedToValidateConnections = true;
					RaisePropertyChangedEvent( "ChildrenArrangement" );
				}
			}
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		public TreeLayoutEngine() : base()
		{
			// Center matches the DefaultValue attribute on ParentAlignment.
			this.parentAlignment = IxdaLio.DrariRix.ParentAlignment.Center;
		}

		public TreeLayoutEngine(IElementContainer container) : base(container)
		{
			this.parentAlignment = IxdaLio.DrariRix.ParentAlignment.Center;		
		}

		/// <summary>
		/// Replaces the passed-in engine-wide values with per-node settings named ParentAlignment
		/// and ChildrenArrangement, where the node's CustomProperties win over its element's
		/// ExtendedProperties. A stored value may be the enum itself, an int, or a name string
		/// parsed with Enum.Parse. Any other type leaves the value as passed, and a conversion that
		/// throws, such as an unknown name, restores it. An int is cast without checking that it
		/// names a defined member.
		/// </summary>
		protected virtual void GetLayoutProperties(TreeNode node, ref ParentAlignment alignment, ref ChildrenArrangementType childrenArrangementType)
		{
			// Kept so a failed conversion can put back the caller's value.
			ParentAlignment oldAlignment = alignment;
			ChildrenArrangementType oldChildrenArrangement = childrenArrangementType;

			object alignmentValue = null;
			object childrenArrangementValue = null;

			if (node.CustomProperties.HasPropertyValue("ParentAlignment"))
			{
				alignmentValue = node.CustomProperties["ParentAlignment"];
			}
			else
				if (node.Element.ExtendedProperties.HasPropertyValue("ParentAlignment"))
				{
					alignmentValue = node.Element.ExtendedProperties["ParentAlignment"];
				}

			if (node.CustomProperties.HasPropertyValue("ChildrenArrangement"))
			{
				childrenArrangementValue = node.CustomProperties["ChildrenArrangement"];
			}
			else
				if (node.Element.ExtendedProperties.HasPropertyValue("ChildrenArrangement"))
				{
					childrenArrangementValue = node.Element.ExtendedProperties["ChildrenArrangement"];
				}

			if (alignmentValue != null)
			{
				try
				{
					if (alignmentValue is ParentAlignment || alignmentValue is int)
						alignment = (ParentAlignment)alignmentValue;
					else if (alignmentValue is string)
						alignment = (ParentAlignment)Enum.Parse(typeof(ParentAlignment), (string)alignmentValue);
				}
				catch
				{
					alignment = oldAlignment;
				}																
			}

			if (childrenArrangementValue != null)
			{
				try
				{
					if (childrenArrangementValue is ChildrenArrangementType || childrenArrangementValue is int)
						childrenArrangementType = (ChildrenArrangementType)childrenArrangementValue;
					else if (childrenArrangementValue is string)
						childrenArrangementType = (ChildrenArrangementType)Enum.Parse(typeof(ChildrenArrangementType), (string)childrenArrangementValue);
				}
				catch
				{
					childrenArrangementType = oldChildrenArrangement;
				}												
			}
		}

		/// <summary>
		/// Re-attaches the connector that forms the tree edge between parent and child to
		/// connection points that suit the layout. The parent side faces its children along the
		/// layout direction. The child side faces back, chosen from the direction and, for column
		/// arrangement, the parent alignment. Nothing happens when the edge element is not an
		/// IConnector.
		/// </summary>
		protected override void ValidateAndFixConnection(TreeNode parent, TreeNode child, LayoutDirection layoutDirection)
		{
			PlugPoint parentConnector;
			PlugPoint childConnector;
			Element parentElement;
			Element childElement;
			IConnector treeEdge;
			ParentAlignment parentAlignment;
			ChildrenArrangementType childrenArrangementType;

			treeEdge = parent.Tree.GetEdge(parent, child).Element as IConnector;

			if (treeEdge != null)
			{
				parentAlignment = this.ParentAlignment;
				childrenArrangementType = this.ChildrenArrangement;

				GetLayoutProperties(parent, ref parentAlignment, ref childrenArrangementType);				

				parentElement = parent.Element;
				// With Reversed set, the connector's End plug point sits on the parent and its
				// Start on the child.
				parentConnector = treeEdge.GetPlugPoint(Reversed ? PlugPointType.End : PlugPointType.Start);

				// When the plug point is already attached, the element owning its current
				// connection point is used, which may differ from the node's element.
				if (parentConnector.ConnectedTo != null)
					parentElement = parentConnector.ConnectedTo.Owner;

				childElement = child.Element;
				childConnector = treeEdge.GetPlugPoint(Reversed ? PlugPointType.Start : PlugPointType.End);

				if (childConnector.ConnectedTo != null)
					childElement = childConnector.ConnectedTo.Owner;

				// MiddleCenter stays the child's preferred point for any arrangement value other
				// than Row or Column.
				ElementPointPositionType parentConnectionPointPositionType = ElementPointPositionType.MiddleCenter;
				ElementPointPositionType childConnectionPointPositionType = ElementPointPositionType.MiddleCenter;

				// The parent always leaves from the side facing its children; in Row arrangement
				// the child is entered on the opposite side, straight across.
				switch (layoutDirection)
				{								
					case LayoutDirection.LeftToRight:
					{
						parentConnectionPointPositionType = ElementPointPositionType.MiddleRight;

						switch (childrenArrangementType)
						{
							case ChildrenArrangementType.Row:                                            
																
								childConnectionPointPositionType = ElementPointPositionType.MiddleLeft;																		
								break;
												
							// A column puts the children at larger Y for Near and smaller Y for
							// Far relative to the parent's center, so they are entered at
							// TopCenter or BottomCenter. With Center they sit on the parent's axis
							// and are entered at MiddleLeft.
							case ChildrenArrangementType.Column:																		
								switch (parentAlignment)
								{
									case ParentAlignment.Near:
										childConnectionPointPositionType = ElementPointPositionType.TopCenter;																		
										break;

									case ParentAlignment.Center:
										childConnectionPointPositionType = ElementPointPositionType.MiddleLeft;																		
										break;

									case ParentAlignment.Far:									
										childConnectionPointPositionType = ElementPointPositionType.BottomCenter;																		
										break;
								}
								break;
						}						
						break;
					}
					case LayoutDirection.TopToBottom:
					{
						parentConnectionPointPositionType = ElementPointPositionType.BottomCenter;

						switch (childrenArrangementType)
						{
							case ChildrenArrangementType.Row:		
								childConnectionPointPositionType = ElementPointPositionType.TopCenter;																		
								break;
						
							// Near puts the column at larger X than the parent's center, so
							// children are entered at MiddleLeft; Far mirrors this with
							// MiddleRight.
							case ChildrenArrangementType.Column:																			
								switch (parentAlignment)
								{
									case ParentAlignment.Near:
										childConnectionPointPositionType = ElementPointPositionType.MiddleLeft;																		
										break;

									case ParentAlignment.Center:
										childConnectionPointPositionType = ElementPointPositionType.TopCenter;																		
										break;

									case ParentAlignment.Far:				
										childConnectionPointPositionType = ElementPointPositionType.MiddleRight;																		
										break;
								}
							break;
						}							
						break;
					}
					// Mirror of LeftToRight with the left and right sides swapped.
					case LayoutDirection.RightToLeft:
					{					
						parentConnectionPointPositionType = ElementPointPositionType.MiddleLeft;

						switch (childrenArrangementType)
						{
							case ChildrenArrangementType.Row:																			
								childConnectionPointPositionType = ElementPointPositionType.MiddleRight;																		
								break;
												
							case ChildrenArrangementType.Column:															
								switch (parentAlignment)
								{
									case ParentAlignment.Near:
										childConnectionPointPositionType = ElementPointPositionType.TopCenter;		
			
										break;

									case ParentAlignment.Center:
										childConnectionPointPositionType = ElementPointPositionType.MiddleRight;		
			
										break;

									case ParentAlignment.Far:									
										childConnectionPointPositionType = ElementPointPositionType.BottomCenter;		
			
										break;
								}
							break;
						}
						break;
					}
					// Mirror of TopToBottom with the top and bottom sides swapped.
					case LayoutDirection.BottomToTop:
					{
					
						parentConnectionPointPositionType = ElementPointPositionType.TopCenter;

						switch (childrenArrangementType)
						{
							case ChildrenArrangementType.Row:																			
								childConnectionPointPositionType = ElementPointPositionType.BottomCenter;																		
								break;
						
							case ChildrenArrangementType.Column:																					
								switch (parentAlignment)
								{
									case ParentAlignment.Near:
										childConnectionPointPositionType = ElementPointPositionType.MiddleLeft;																		
										break;

									case ParentAlignment.Center:
										childConnectionPointPositionType = ElementPointPositionType.BottomCenter;																		
										break;

									case ParentAlignment.Far:									
										childConnectionPointPositionType = ElementPointPositionType.MiddleRight;																		
										break;
								}
							break;
						}
						break;
					}
				}

				// Each end first looks for a point of its preferred position type; the result is
				// compared with that type below, since it may carry a different one.
				ConnectionPoint parentConnectionPoint = ElementFunctionality.GetClosestConnectionPoint( parentElement, 
					ConnectionPointType.Output,
					parentConnectionPointPositionType,
					parentConnector );

				ConnectionPoint childConnectionPoint = ElementFunctionality.GetClosestConnectionPoint( childElement, 
					ConnectionPointType.Input,
					childConnectionPointPositionType,
					childConnector );
				
				
				// When neither end got its preferred point, the pair of points closest to each
				// other is chosen. When only one end missed, that end takes the point nearest the
				// other end's location, so a good match at one end is kept.
				if (parentConnectionPoint.PositionType != parentConnectionPointPositionType && 
					childConnectionPoint.PositionType != childConnectionPointPositionType)
					ElementFunctionality.GetClosestConnectionPoints( parentElement, 
																		childElement, 
																		parentConnector, 
																		childConnector,
																		out parentConnectionPoint,
																		out childConnectionPoint);
					
				else if (parentConnectionPoint.PositionType != parentConnectionPointPositionType)
					parentConnectionPoint = ElementFunctionality.GetClosestConnectionPoint( parentElement, 
																							ConnectionPointType.Output,
																							childConnectionPoint.Location,
																							parentConnector );
				else if (childConnectionPoint.PositionType != childConnectionPointPositionType)							
					childConnectionPoint = ElementFunctionality.GetClosestConnectionPoint( childElement, 
																							ConnectionPointType.Input,
																							parentConnectionPoint.Location,
																							childConnector );				

				// The flag is true only while the two plug points are re-attached and rerouting is
				// switched on.
				ValidatingConnection = true;
				parentConnector.ConnectedTo = parentConnectionPoint;				
				childConnector.ConnectedTo = childConnectionPoint;

				// Only routing lines get automatic rerouting switched on; other connector types
				// are left as they are.
				if (treeEdge is ElementRoutingLine)
					(treeEdge as ElementRoutingLine).RerouteAutomatically = true;
				
				ValidatingConnection = false;

			}
		}

		/// <summary>
		/// Registers a node's edge at coordinate value, blocking the span rangeMin to rangeMax on
		/// the other axis. Several nodes can share an edge coordinate, so each key holds a list,
		/// created on first use.
		/// </summary>
		private void AddConstraint(SortedList constraints, TreeNode node, MeasurementUnit value, MeasurementUnit rangeMin, MeasurementUnit rangeMax)
		{
			if (!constraints.Contains(value))
			{
				constraints.Add( value, new ArrayList() );
			}
			((ArrayList)(constraints[value])).Add( new TreeLayoutConstraint( rangeMin, rangeMax, node ) );
		}		

		/// <summary>
		/// Removes the node's entry only when the key and both range ends equal those it was added
		/// with. Callers must therefore pass the same bounds and distance used when it was built,
		/// which is why MoveNode removes before a move and rebuilds after. An emptied list drops
		/// its key, so searches over the keys do not land on empty entries.
		/// </summary>
		private void RemoveConstraint(SortedList constraints, TreeNode node, MeasurementUnit value, MeasurementUnit rangeMin, MeasurementUnit rangeMax)
		{
			if (constraints.Contains(value))
			{
				ArrayList list = (ArrayList)(constraints[value]);

				// Walks backwards so RemoveAt does not shift entries still to be checked.
				for (int i = list.Count - 1; i >= 0; i--)
				{					
					TreeLayoutConstraint constraint = (TreeLayoutConstraint)(list[i]);

					if (constraint.Node == node && constraint.MinRange == rangeMin && constraint.MaxRange == rangeMax)					
					{
						list.RemoveAt(i);
						
						if (list.Count == 0)
						{							
							constraints.Remove(value);
							break;
						}
					}				
				}				
			}
		}

		/// <summary>
		/// Registers each child, and with recursive each descendant, but not node itself, so the
		/// root of a layout is not registered here.
		/// </summary>
		protected void BuildConstraintsForChildren(TreeNode node, LayoutDirection layoutDirection, Size2D distance, bool recursive)
		{
			foreach (TreeNode child in node.Children)
			{
				BuildConstraintsForNode(child, layoutDirection, distance);

				if (recursive)
					BuildConstraintsForChildren(child, layoutDirection, distance, recursive);			
			}
		}

		/// <summary>
		/// Registers the node's two edges on the axis along which siblings spread, using its
		/// current bounds. Nothing is added for a node not laid out in this pass, for one already
		/// registered, or when the matching constraint pair is not allocated.
		/// </summary>
		protected void BuildConstraintsForNode(TreeNode node, LayoutDirection layoutDirection, Size2D distance)
		{
			if (!laidOutNodes.Contains(node))
				return;

			if (nodesWithConstraints.Contains(node))
				return;

			// True for top-to-bottom and bottom-to-top layouts, where siblings spread along X, so
			// their left and right edges are the ones that can collide.
			bool horizontalDirection = layoutDirection == LayoutDirection.TopToBottom || layoutDirection == LayoutDirection.BottomToTop;

			if (horizontalDirection && (leftConstraints == null || rightConstraints == null))
				return;

			if (!horizontalDirection && (topConstraints == null || bottomConstraints == null))
				return;

			// Each span is widened by half the level spacing at both ends. Example: bounds Left
			// 10, Right 50, Top 0, Bottom 20 with distance.Height 30 give a left key 10 and a
			// right key 50, each spanning -15 to 35. A node up to half the spacing beyond the box
			// therefore still counts as overlapping.
			MeasurementUnit constraintOffset = horizontalDirection ? distance.Height / 2 : distance.Width / 2;
			Rectangle2D bounds = GetNodeBounds(node);
			
			if (horizontalDirection)
			{				
				AddConstraint( leftConstraints,
								node,
								bounds.Left, 
								bounds.Top - constraintOffset,
								bounds.Bottom + constraintOffset );
				AddConstraint( rightConstraints,
								node,
								bounds.Right,
								bounds.Top - constraintOffset, 
								bounds.Bottom + constraintOffset );
			}
			else
			{				
				AddConstraint( topConstraints,
								node,
								bounds.Top,
								bounds.Left - constraintOffset,
								bounds.Right + constraintOffset);
				AddConstraint( bottomConstraints,
								node,
								bounds.Bottom,
								bounds.Left - constraintOffset,
								bounds.Right + constraintOffset );				
			}					
			
			// Marks the node so MoveNode re-registers it and a second build for it is ignored.
			nodesWithConstraints[node] = true;
		}

		/// <summary>
		/// Removes entries for the children, and with recursive all descendants, walking them in
		/// the same order as BuildConstraintsForChildren.
		/// </summary>
		protected void RemoveConstraintsForChildren(TreeNode node, LayoutDirection layoutDirection, Size2D distance, bool recursive)
		{
			foreach (TreeNode child in node.Children)
			{
				RemoveConstraintsForNode(child, layoutDirection, distance);

				if (recursive)
					RemoveConstraintsForChildren(child, layoutDirection, distance, recursive);			
			}
		}

		/// <summary>
		/// Must run before the node's bounds change, since the keys and ranges to remove are
		/// rebuilt from the current bounds and must match exactly. The distance must also equal the
		/// one used to build them.
		/// </summary>
		protected void RemoveConstraintsForNode(TreeNode node, LayoutDirection layoutDirection, Size2D distance)
		{
			if (!nodesWithConstraints.Contains(node))
				return;

			bool horizontalDirection = layoutDirection == LayoutDirection.TopToBottom || layoutDirection == LayoutDirection.BottomToTop;

			if (horizontalDirection && (leftConstraints == null || rightConstraints == null))
				return;

			if (!horizontalDirection && (topConstraints == null || bottomConstraints == null))
				return;

			// The mark is cleared only after both null checks pass; if the pair is missing, the
			// method returns earlier and the node stays marked.
			nodesWithConstraints.Remove(node);

			MeasurementUnit constraintOffset = horizontalDirection ? distance.Height / 2 : distance.Width / 2;
			Rectangle2D bounds = GetNodeBounds(node);
			
			if (horizontalDirection)
			{				
				RemoveConstraint( leftConstraints,
								node,
								bounds.Left, 
								bounds.Top - constraintOffset,
								bounds.Bottom + constraintOffset );
				RemoveConstraint( rightConstraints,
								node,
								bounds.Right,
								bounds.Top - constraintOffset, 
								bounds.Bottom + constraintOffset );
			}
			else
			{				
				RemoveConstraint( topConstraints,
								node,
								bounds.Top,
								bounds.Left - constraintOffset,
								bounds.Right + constraintOffset);
				RemoveConstraint( bottomConstraints,
								node,
								bounds.Bottom,
								bounds.Left - constraintOffset,
								bounds.Right + constraintOffset );				
			}														
		}


		/// <summary>
		/// Places the parent's visible children one level away from it and returns the union of
		/// their footprints, each including its subtree. It returns Rectangle2D.Empty when nothing
		/// is placed or a RaiseContinueEvent handler returns false. Children are visited by
		/// placement order, not list index. The first placed child is the anchor: the first child
		/// for Near, the last for Far, the middle for Center. Each later child goes next to a
		/// sibling already placed. With recursive, each child's subtree is laid out before the
		/// child is moved.
		/// </summary>
		protected virtual Rectangle2D LayoutChildren(TreeNode parent, LayoutDirection layoutDirection, Size2D distance, bool recursive)
		{
			if (parent.Element == null || !parent.Element.Visible)
				return Rectangle2D.Empty;

			if (parent.Children.Count == 0)
				return Rectangle2D.Empty;

			bool hasVisibleChildren = false;

			foreach (TreeNode siblingNode in parent.Children)
				if (siblingNode.Element != null && siblingNode.Element.Visible)
				{
					hasVisibleChildren = true;
					break;
				}

			if (!hasVisibleChildren)
				return Rectangle2D.Empty;
			
			if (!RaiseContinueEvent(parent, true))
				return Rectangle2D.Empty;	

			ParentAlignment	parentAlignment = this.ParentAlignment;
			ChildrenArrangementType childrenArrangementType = this.ChildrenArrangement;

			GetLayoutProperties(parent, ref parentAlignment, ref childrenArrangementType);

			bool horizontalDirection = layoutDirection == LayoutDirection.TopToBottom || layoutDirection == LayoutDirection.BottomToTop;
			Rectangle2D rect = Rectangle2D.Empty;			
			// Locations are treated as centers: the formulas below add or subtract half sizes from
			// them.
			Point2D parentLocation = GetNodeLocation(parent);
			Size2D parentSize = GetNodeSize(parent);
			
			// Layoutear cada uno de los elementos hijos
			for (int i = 0; i < parent.Children.Count; i++)
			{
				TreeNode childNode = GetChildNodeFromOrderIndex(parent, i, parentAlignment, childrenArrangementType);
				Point2D point;
				Rectangle2D extendedRect;
				Rectangle2D bounds;
				Point2D center;
				Size2D childSize;
				
				
				if (childNode.Element == null || !childNode.Element.Visible)
					continue;				
				
				childNode.Element.RaiseStartLayoutEvent( this );

				// Layoutear los hijos de este hijo
				if (recursive)
				{
					// Lays out the child's own subtree first; the rectangle it returns widens the
					// child's footprint to cover that subtree.
					extendedRect = LayoutChildren(childNode, layoutDirection, distance, recursive);
				}
				else
				{
					// Without recursion the descendants stay where they are and only their current
					// extent is taken into the footprint.
					extendedRect = GetDescendantNodesBounds(childNode);
				}

				// center and childSize are measured on the child plus its subtree, so the spacing
				// below keeps whole subtrees apart.
				bounds = GetNodeBounds(childNode);
				bounds.Union(extendedRect);
				center = bounds.Center;
				childSize = bounds.Size;

				point = center;
				switch (childrenArrangementType)
				{
					case ChildrenArrangementType.Row:
					{
						if (horizontalDirection)
						{
							// Across levels the gap is distance.Height. Example: parent center Y
							// 100 and height 40, distance 30, footprint height 60 give Y = 100 +
							// 20 + 30 + 30 = 180, so the footprint's top at 150 sits 30 below the
							// parent's bottom at 120.
							if (layoutDirection == LayoutDirection.TopToBottom)
								point.Y = parentLocation.Y + parentSize.Height / 2 + distance.Height + childSize.Height / 2;
							else
								point.Y = parentLocation.Y - parentSize.Height / 2 - distance.Height - childSize.Height / 2;

							// Near and Far center the anchor on the parent, as does Center for an
							// odd count. For an even count Center shifts the anchor half a gap to
							// the smaller-X side so the middle pair straddles the parent. Example:
							// 4 children of width 40 with distance.Width 20 give X = parent - 10 -
							// 20, leaving the anchor's right edge 10 left of the parent's center.
							if (i == 0)
							{
								switch (parentAlignment)
								{
									case ParentAlignment.Near:
										point.X = parentLocation.X;
									break;

									case ParentAlignment.Center:
										if (parent.Children.Count % 2 == 0)
											point.X = parentLocation.X - distance.Width / 2 - childSize.Width / 2;
										else
											point.X = parentLocation.X;
										break;

									case ParentAlignment.Far:
										point.X = parentLocation.X;
										break;
								}
							}
							else
							{										

								// Chooses the placed sibling to sit beside and the side. Near goes
								// to the larger-X side of order i-1 and Far to the smaller-X side;
								// when right is true the child goes to the smaller-X side. Center
								// alternates: even orders go to the smaller side of order i-2, odd
								// orders to the larger side of i-2, and order 1 to the larger side
								// of the anchor. With 5 children, orders 0 to 4 map to list
								// indexes 2, 3, 1, 4, 0, which keeps list order from smaller to
								// larger X.
								bool right = true;
								int signToUse = -1;
								switch (parentAlignment)
								{
									case ParentAlignment.Near:
										signToUse = i - 1;										
										right = false;
										break;
									case ParentAlignment.Center:
										if (i % 2 == 0)
										{
											right = true;
											signToUse = i - 2;
										}
										else
										{
											right = false;
											if (i == 1)
												signToUse = 0;
											else
												signToUse = i - 2;
										}
										break;
									case ParentAlignment.Far:
										signToUse = i - 1;
										right = true;
										break;
								}

                                TreeNode siblingNode = GetChildNodeFromOrderIndex(parent, signToUse, parentAlignment, childrenArrangementType);
								
								// The sibling's footprint includes its descendants at their
								// current positions, which already moved with it.
								Rectangle2D siblingBounds = GetNodeBounds(siblingNode);
								siblingBounds.Union(GetDescendantNodesBounds(siblingNode));
								Point2D siblingCenter = siblingBounds.Center;
								Size2D siblingSize = siblingBounds.Size;

								if (right)											
									point.X = siblingCenter.X - siblingSize.Width / 2 - distance.Width - childSize.Width / 2;
								else
									point.X = siblingCenter.X + siblingSize.Width / 2 + distance.Width + childSize.Width / 2;
							}
						}
						else
						{
							// Same scheme with the axes swapped: the level offset is along X and
							// siblings spread along Y.
							if (layoutDirection == LayoutDirection.LeftToRight)
								point.X = parentLocation.X + parentSize.Width / 2 + distance.Width + childSize.Width / 2;
							else
								point.X = parentLocation.X - parentSize.Width / 2 - distance.Width - childSize.Width / 2;

							if (i == 0)
							{
								switch (parentAlignment)
								{
									case ParentAlignment.Near:
										point.Y = parentLocation.Y;
									break;

									case ParentAlignment.Center:
										if (parent.Children.Count % 2 == 0)
											point.Y = parentLocation.Y - distance.Height / 2 - childSize.Height / 2;
										else
											point.Y = parentLocation.Y;
										break;

									case ParentAlignment.Far:
										point.Y = parentLocation.Y;
										break;
								}
							}
							else
							{										

								// When bottom is true the child goes to the smaller-Y side of the
								// sibling.
								bool bottom = true;
								int signToUse = -1;
								switch (parentAlignment)
								{
									case ParentAlignment.Near:
										signToUse = i - 1;										
										bottom = false;
										break;
									case ParentAlignment.Center:
										if (i % 2 == 0)
										{
											bottom = true;
											signToUse = i - 2;
										}
										else
										{
											bottom = false;
											if (i == 1)
												signToUse = 0;
											else
												signToUse = i - 2;
										}
										break;
									case ParentAlignment.Far:
										signToUse = i - 1;
										bottom = true;
										break;
								}

                                TreeNode siblingNode = GetChildNodeFromOrderIndex(parent, signToUse, parentAlignment, childrenArrangementType);
								
								Rectangle2D siblingBounds = GetNodeBounds(siblingNode);
								siblingBounds.Union(GetDescendantNodesBounds(siblingNode));
								Point2D siblingCenter = siblingBounds.Center;
								Size2D siblingSize = siblingBounds.Size;

								if (bottom)											
									point.Y = siblingCenter.Y - siblingSize.Height / 2 - distance.Height - childSize.Height / 2;
								else
									point.Y = siblingCenter.Y + siblingSize.Height / 2 + distance.Height + childSize.Height / 2;
							}
						}
						break;
					}
					case ChildrenArrangementType.Column:
					{						
						// A column stacks the children one after another in the layout direction,
						// all at one cross offset. Near shifts them half a gap plus half their
						// width to the larger-X side of the parent's center, Far to the smaller-X
						// side, and Center keeps them on it.
						if (horizontalDirection)
						{
							switch (parentAlignment)
							{
								case ParentAlignment.Near:
									point.X = parentLocation.X + distance.Width / 2 + childSize.Width / 2;
									break;

								case ParentAlignment.Center:
									point.X = parentLocation.X;
									break;

								case ParentAlignment.Far:
									point.X = parentLocation.X - distance.Width / 2 - childSize.Width / 2;
									break;
							}

							// The first child goes one gap past the parent. Each later child goes
							// one gap past the previous list sibling, measured from that sibling's
							// descendant extent when it has one, otherwise from the sibling node,
							// so the sibling's subtree is cleared.
							if (i == 0)
							{								
								if (layoutDirection == LayoutDirection.TopToBottom)								
									point.Y = parentLocation.Y + parentSize.Height / 2 + distance.Height + childSize.Height / 2;
								else
									point.Y = parentLocation.Y - parentSize.Height / 2 - distance.Height - childSize.Height / 2;
								
							}
							else
							{								
								TreeNode siblingNode = GetChildNodeFromOrderIndex(parent, i - 1, parentAlignment, childrenArrangementType);
								Point2D siblingParentLocation = GetNodeLocation(siblingNode);
								Size2D siblingParentSize = GetNodeSize(siblingNode);
								Rectangle2D siblingRect = GetDescendantNodesBounds(siblingNode);
								
								if (layoutDirection == LayoutDirection.TopToBottom)
								{
									// An empty height means no descendant extent, so the sibling
									// node's own edge is used.
									if (siblingRect.Height.IsEmpty)
										point.Y = siblingParentLocation.Y + siblingParentSize.Height / 2 + distance.Height + childSize.Height / 2;
									else
										point.Y = siblingRect.Bottom + distance.Height + childSize.Height / 2;
								}
								else
								{
									if (siblingRect.Height.IsEmpty)
										point.Y = siblingParentLocation.Y - siblingParentSize.Height / 2 - distance.Height - childSize.Height / 2;
									else 
										point.Y = siblingRect.Top - distance.Height - childSize.Height / 2;
								}
							}							
						}
						else
						{														
							// Vertical-axis counterpart: the cross offset is along Y and the
							// stacking runs along X.
							switch (parentAlignment)
							{
								case ParentAlignment.Near:
									point.Y = parentLocation.Y + distance.Height / 2 + childSize.Height / 2;
									break;

								case ParentAlignment.Center:
									point.Y = parentLocation.Y;
									break;

								case ParentAlignment.Far:
									point.Y = parentLocation.Y - distance.Height / 2 - childSize.Height / 2;
									break;
							}

							if (i == 0)
							{								
								if (layoutDirection == LayoutDirection.LeftToRight)								
									point.X = parentLocation.X + parentSize.Width / 2 + distance.Width + childSize.Width / 2;
								else
									point.X = parentLocation.X - parentSize.Width / 2 - distance.Width - childSize.Width / 2;
								
							}
							else
							{								
								TreeNode siblingNode = GetChildNodeFromOrderIndex(parent, i - 1, parentAlignment, childrenArrangementType);
								Point2D siblingParentLocation = GetNodeLocation(siblingNode);
								Size2D siblingParentSize = GetNodeSize(siblingNode);
								Rectangle2D siblingRect = GetDescendantNodesBounds(siblingNode);
								
								if (layoutDirection == LayoutDirection.LeftToRight)
								{
									if (siblingRect.Width.IsEmpty)
										point.X = siblingParentLocation.X + siblingParentSize.Width / 2 + distance.Width + childSize.Width / 2;
									else
										point.X = siblingRect.Right + distance.Width + childSize.Width / 2;
								}
								else
								{
									if (siblingRect.Width.IsEmpty)
										point.X = siblingParentLocation.X - siblingParentSize.Width / 2 - distance.Width - childSize.Width / 2;
									else 
										point.X = siblingRect.Left - distance.Width - childSize.Width / 2;
								}
							}
						}
						break;
					}
				}

				// Turns the target center into a move offset for the whole footprint. Example:
				// current center (50, 40) and target (120, 180) give (70, 140), applied to the
				// child and its descendants.
				Point2D newLocation = point - center;

				MoveNode(childNode, newLocation, true);
				// The footprint is shifted by the same offset instead of being measured again,
				// then added to the returned rectangle.
				bounds.Offset(newLocation);
				rect.Union(bounds);							

				childNode.Element.RaiseFinishLayoutEvent( this );

				// Only from here on is the child taken into constraints, compaction and parent
				// alignment.
				laidOutNodes[childNode] = true;
			}

			// rect stays empty when every child was skipped as invisible; otherwise the parent is
			// aligned here against its placed children.
			if (!rect.IsEmpty)
			{
				// Non-recursive because each nested LayoutChildren call already aligned its own
				// parent, so alignment runs bottom-up as the recursion unwinds.
				AlignParent(parent, layoutDirection, distance, false);
			}

			// Covers the children and their subtrees only; the caller unions it with the parent's
			// own bounds.
			return rect;
		}

		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{				
			// Base data is written first; Deserialize reads in the same order: base, version,
			// alignment, arrangement.
			base.Serialize (archive);

			archive.WriteVersion(1,0,0,0);
			// Both enums are stored as their int values.
			archive.Write( (int)parentAlignment );
			archive.Write( (int)childrenArrangement );
		}

		[Description("Constructor.")]
		protected TreeLayoutEngine(StructuredDeserializationArchive archive) : base (archive)
		{		
			// Holds until Deserialize overwrites it with the stored value.
			this.parentAlignment = IxdaLio.DrariRix.ParentAlignment.Center;		
		}

		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize(archive);

			archive.ReadVersion(1,0,0,0);			
			parentAlignment = (ParentAlignment)archive.ReadInt32();
			childrenArrangement = (ChildrenArrangementType)archive.ReadInt32();						
		}

		/// <summary>
		/// Moves the parent alone, without its descendants, along the axis on which siblings spread
		/// so it lines up with its laid-out children. Near matches left or top edges, Center
		/// matches centers and Far matches right or bottom edges. For a non-root parent the move is
		/// shortened to keep one spacing from the nearest registered edge ahead, and dropped when
		/// no room remains. With recursive, the children are aligned first.
		/// </summary>
		protected virtual void AlignParent( TreeNode parent, LayoutDirection layoutDirection, Size2D distance, bool recursive )
		{
			if (parent.Element == null || !parent.Element.Visible)
				return;

			if (parent.Children.Count == 0)
				return;

			bool hasVisibleChildren = false;

			foreach (TreeNode siblingNode in parent.Children)
				if (siblingNode.Element != null && siblingNode.Element.Visible)
				{
					hasVisibleChildren = true;
					break;
				}

			if (!hasVisibleChildren)
				return;

			ParentAlignment	parentAlignment = this.ParentAlignment;
			ChildrenArrangementType childrenArrangementType = ChildrenArrangement;

			GetLayoutProperties(parent, ref parentAlignment, ref childrenArrangementType);

			// Layoutear los hijos de cada uno de los elementos hijos
			if (recursive)
			{
				for (int i = 0; i < parent.Children.Count; i++)
				{
					TreeNode childNode = GetChildNodeFromOrderIndex(parent, i, parentAlignment, childrenArrangementType);

					if (!laidOutNodes.Contains(childNode))
						continue;

					childNode.Element.RaiseStartLayoutEvent( this );									
					AlignParent(childNode, layoutDirection, distance, recursive);
					childNode.Element.RaiseFinishLayoutEvent( this );
				}
			}
			
			bool horizontalDirection = layoutDirection == LayoutDirection.TopToBottom || layoutDirection == LayoutDirection.BottomToTop;
			Rectangle2D childBounds = Rectangle2D.Empty;;
			Rectangle2D parentBounds;
			MeasurementUnit rawOffset;
			MeasurementUnit nodeOffset;
			MeasurementUnit currentOffset;

			for (int j = 0; j < parent.Children.Count; j++)
			{
				TreeNode childNode = parent.Children[j];

				if (!laidOutNodes.Contains(childNode))
					continue;

				// Only the children's own bounds are united, not their subtrees, so the parent
				// lines up with the nodes directly under it.
				childBounds.Union( GetNodeBounds(childNode) );					
				
			}

			// The union is given the parent element's unit type before it is compared with the
			// parent's bounds.
			childBounds.SetUnitType( parent.Element.UnitType );			

			parentBounds = GetNodeBounds(parent);
			nodeOffset = MeasurementUnit.Empty;
			rawOffset = MeasurementUnit.Empty;						
			
			switch (parentAlignment)
			{
				case ParentAlignment.Near:
					nodeOffset = horizontalDirection ? parentBounds.Left : parentBounds.Top;					
					rawOffset = horizontalDirection ? childBounds.Left : childBounds.Top;					
					// Column Near put the children's leading edges half a gap past the parent's
					// center, so the target for the parent's edge is pulled back by half the gap
					// plus half the parent's size. Example: children Left 110, distance.Width 20,
					// parent width 60 give 110 - 10 - 30 = 70, a Left that puts the parent's
					// center at 100.
					if (childrenArrangementType == ChildrenArrangementType.Column)
						rawOffset -= horizontalDirection ? distance.Width / 2 + parentBounds.Width / 2 : distance.Height / 2 + parentBounds.Height / 2;
					break;

				case ParentAlignment.Center:
					nodeOffset = horizontalDirection ? parentBounds.Center.X : parentBounds.Center.Y;
					rawOffset = horizontalDirection ? childBounds.Center.X : childBounds.Center.Y;
					break;

				case ParentAlignment.Far:
					nodeOffset = horizontalDirection ? parentBounds.Right : parentBounds.Bottom;
					rawOffset = horizontalDirection ? childBounds.Right : childBounds.Bottom;
					// Far mirrors the Near correction on the trailing edge.
					if (childrenArrangementType == ChildrenArrangementType.Column)
						rawOffset += horizontalDirection ? distance.Width / 2 + parentBounds.Width / 2 : distance.Height / 2 + parentBounds.Height / 2;
					break;
			}
			// A positive offset moves the parent toward larger coordinates.
			currentOffset = rawOffset - nodeOffset;

			// Forzo el alineamiento
			if (!currentOffset.IsEmpty)
			{
				SortedList constraints = null;
								
				if (horizontalDirection)					
				{
					// Moving toward smaller coordinates the parent can hit right or bottom edges
					// of nodes on that side; moving toward larger ones it can hit left or top
					// edges.
					constraints = currentOffset < MeasurementUnit.Empty ? rightConstraints : leftConstraints;
				}
				else
				{
					constraints = currentOffset < MeasurementUnit.Empty ? bottomConstraints : topConstraints;
				}  

				// Si se mueve hacia la izquierda debe comprobar que no tenga nada a su derecha; si se mueve hacia la derecha debe comprobar que no tenga nada a su izquierda		
				if (parent.Parent != null && constraints != null && constraints.Count > 0)
				{
					// Obtengo lo cercano que puede estar este nodo de los nodos que esten hacia el lado que se esta ajustando
					MeasurementUnit proximateNodeOffset = MeasurementUnit.Empty;
					MeasurementUnit proximateNodeRangeMin = MeasurementUnit.Empty;
					MeasurementUnit proximateNodeRangeMax = MeasurementUnit.Empty;
					MeasurementUnit paddingOffset = MeasurementUnit.Empty;

					// The parent's leading edge in the direction of travel is compared with the
					// keys, and its span on the other axis is tested against each range. The
					// padding is the sibling spacing.
					if (horizontalDirection)
					{
						paddingOffset = distance.Width;
						proximateNodeOffset = currentOffset > MeasurementUnit.Empty ? parentBounds.Right : parentBounds.Left;
						proximateNodeRangeMin = parentBounds.Top;
						proximateNodeRangeMax = parentBounds.Bottom;
					}
					else
					{
						paddingOffset = distance.Height;
						proximateNodeOffset = currentOffset > MeasurementUnit.Empty ? parentBounds.Bottom : parentBounds.Top;
						proximateNodeRangeMin = parentBounds.Left;
						proximateNodeRangeMax = parentBounds.Right;
					}

					ArrayList values = new ArrayList(constraints.Keys);

					int index;

					// A miss is complemented to the insertion point, the index of the first key
					// larger than the leading edge.
					index = values.BinarySearch(proximateNodeOffset);

					if (index < 0)
						index = ~index;

					// Scans keys ahead of the leading edge, nearest first; the first key holding a
					// constraint that reaches decides, and keys farther away are not looked at.
					if (currentOffset > MeasurementUnit.Empty)					
					{						
						for (; index < constraints.Count; index++)
						{
							MeasurementUnit value = (MeasurementUnit)(constraints.GetKey(index));
							ArrayList list = (ArrayList)(constraints.GetByIndex(index));
							bool found = false;									

							foreach (TreeLayoutConstraint constraint in list)
							{
								bool reaches = parent != constraint.Node && !(constraint.MinRange > proximateNodeRangeMin) && !(constraint.MaxRange < proximateNodeRangeMin)
									|| !(constraint.MinRange > proximateNodeRangeMax) && !(constraint.MaxRange < proximateNodeRangeMax)
									|| !(constraint.MinRange < proximateNodeRangeMin) && !(constraint.MaxRange > proximateNodeRangeMax);

								if (!reaches) // Si el delimitador no alcanza, puede pasar por encima del mismo
									continue;

								// Room left before the spacing would be broken. Example: parent
								// Right 100 wanting +40 with padding 20; a reaching edge at 130
								// gives 10, so the parent moves only 10. An edge at 110 gives -10
								// and the parent is not moved at all.
								MeasurementUnit offset = value - proximateNodeOffset - paddingOffset;																


								if (offset < currentOffset)
								{
									currentOffset = offset;
									if (currentOffset <= MeasurementUnit.Empty)
										return;

								}

								found = true;
								break;
							}						

							if (found)
								break;
						}
					}
					else
					{
						// Steps back to the last key below the insertion point, the nearest edge
						// behind the leading edge.
						index--;

						for (; index >= 0; index--)
						{
							MeasurementUnit value = (MeasurementUnit)(constraints.GetKey(index));
							ArrayList list = (ArrayList)(constraints.GetByIndex(index));
							bool found = false;

							foreach (TreeLayoutConstraint constraint in list)
							{
								bool reaches = parent != constraint.Node && !(constraint.MinRange > proximateNodeRangeMin) && !(constraint.MaxRange < proximateNodeRangeMin)
									|| !(constraint.MinRange > proximateNodeRangeMax) && !(constraint.MaxRange < proximateNodeRangeMax)
									|| !(constraint.MinRange < proximateNodeRangeMin) && !(constraint.MaxRange > proximateNodeRangeMax);

								if (!reaches) // Si el delimitador no alcanza, puede pasar por encima del mismo
									continue;

								// Mirror of the positive case: padding is added, and a clamp at
								// zero or beyond cancels the move.
								MeasurementUnit offset = value - proximateNodeOffset + paddingOffset;																

								if (offset > currentOffset)
								{
									currentOffset = offset;
									if (currentOffset >= MeasurementUnit.Empty)
										return;

								}

								found = true;
								break;
							}							

							if (found)
								break;
						}
					}
				}

				// Only the axis on which siblings spread changes; moveDescendants false leaves the
				// children where they were placed.
				MeasurementUnit toMoveX = horizontalDirection ? currentOffset : MeasurementUnit.Empty;
				MeasurementUnit toMoveY = horizontalDirection ? MeasurementUnit.Empty : currentOffset;

				MoveNode(parent, new Point2D(toMoveX, toMoveY), false);
			}					
		}

		/// <summary>
		/// Pulls each row child, with its subtree, toward the siblings placed before it until one
		/// spacing is left to the nearest registered edge in its way, then re-aligns the parent.
		/// With recursive, each child's own children are compacted first, so subtrees are tight
		/// before they move. Children of a column parent are not moved here, though their own
		/// children still are, and neither is an anchor child or any child whose direction comes
		/// back as zero.
		/// </summary>
		protected virtual void CompactChildren( TreeNode parent, LayoutDirection layoutDirection, Size2D distance, bool recursive )
		{
			if (parent.Element == null || !parent.Element.Visible)
				return;

			if (parent.Children.Count == 0)
				return;

			ParentAlignment	parentAlignment = this.ParentAlignment;
			ChildrenArrangementType childrenArrangementType = ChildrenArrangement;

			GetLayoutProperties(parent, ref parentAlignment, ref childrenArrangementType);

			bool horizontalDirection = layoutDirection == LayoutDirection.TopToBottom || layoutDirection == LayoutDirection.BottomToTop;
			// Padding is the sibling spacing: distance.Width when siblings spread along X,
			// distance.Height otherwise.
			MeasurementUnit padding = MeasurementUnit.Empty;

			if (horizontalDirection)		
				padding = distance.Width;					
			else		
				padding = distance.Height;

			// Set once any child was laid out; without one the parent is not re-aligned.
			bool found = false;
			
			// Layoutear cada uno de los elementos hijos
			for (int i = 0; i < parent.Children.Count; i++)
			{
				TreeNode childNode = GetChildNodeFromOrderIndex(parent, i, parentAlignment, childrenArrangementType);
				
				if (!laidOutNodes.Contains(childNode))
					continue;

				found = true;				
				
				childNode.Element.RaiseStartLayoutEvent( this );				
				
				if (recursive)
					CompactChildren(childNode, layoutDirection, distance, recursive);

				if (childrenArrangementType == ChildrenArrangementType.Column) // Si esta en column no compacta los hermanos en forma paralela a la trayectoria
				{
					childNode.Element.RaiseFinishLayoutEvent( this );
					continue;
				}

				// +1 moves toward larger coordinates, -1 toward smaller ones, and 0 leaves the
				// child in place.
				int offsetDir = GetNodeOffsetDirection(childNode); 

				if (offsetDir == 0)
				{
					childNode.Element.RaiseFinishLayoutEvent( this );
					continue;
				}

				bool offsetPositive = offsetDir == 1;
							
				SortedList constraints = null;
							
				if (horizontalDirection)					
				{
					// Moving toward larger coordinates meets the left or top edges of nodes ahead,
					// and moving toward smaller ones their right or bottom edges.
					constraints = offsetPositive ? leftConstraints : rightConstraints;					
				}
				else
				{
					constraints = offsetPositive ? topConstraints : bottomConstraints;					
				}
                
                if (constraints == null || constraints.Count == 0)
                {
                    childNode.Element.RaiseFinishLayoutEvent( this );
                    continue;
                }
                
                
                // Nearest gap over the child and all its laid-out descendants. Passing the child
                // as excludeScope skips edges from its own subtree, which moves along with it.
                MeasurementUnit offset =  CalculateDistanceToConstraints(childNode, constraints, null, childNode, layoutDirection, offsetPositive);
                                
                // MaxValue or MinValue come back when nothing in the way was found, and then the
                // child stays. Otherwise the spacing is taken off. Example: moving toward smaller
                // X with a gap of -50 and padding 20 gives -30, a move of 30 to the smaller side.
                if (offset != MeasurementUnit.MaxValue && offset != MeasurementUnit.MinValue)
				{
					offset -= offsetPositive ? padding : -padding;
					
					// Moves only toward the siblings; zero or a value on the other side means the
					// child is already at or inside the spacing.
					if (offsetPositive && offset > MeasurementUnit.Empty || !offsetPositive && offset < MeasurementUnit.Empty)
					{
                        MeasurementUnit toMoveX = horizontalDirection ? offset : MeasurementUnit.Empty;
						MeasurementUnit toMoveY = horizontalDirection ? MeasurementUnit.Empty : offset;

						MoveNode(childNode, new Point2D(toMoveX, toMoveY), true);
					}
				}

				childNode.Element.RaiseFinishLayoutEvent( this );
			}

			// Compaction may have shifted children, so the parent is aligned with them again.
			if (found)
				AlignParent(parent, layoutDirection, distance, false);
		}

		/// <summary>
		/// Gives the direction in which compaction moves a node toward its parent's anchor child:
		/// +1 for larger coordinates, -1 for smaller ones. It returns 0 for a root, for the anchor
		/// of a row and for a Center-aligned column. In a Center row, even orders lie on the
		/// smaller side and move up while odd ones move down. Near rows grow toward larger
		/// coordinates, so they move back; Far rows do the reverse.
		/// </summary>
		private int GetNodeOffsetDirection(TreeNode node)
		{
			TreeNode parent = node.Parent;

			if (parent == null)
				return 0;

			ParentAlignment parentAlignment = this.ParentAlignment;
			ChildrenArrangementType childrenArrangementType = ChildrenArrangement;

			GetLayoutProperties(parent, ref parentAlignment, ref childrenArrangementType);

			int orderIndex = GetChildNodeOrderIndex(node, parent, parentAlignment, childrenArrangementType);

			if (orderIndex == 0 && childrenArrangementType != ChildrenArrangementType.Column)
				return 0;

			bool positive = true;

			switch (childrenArrangementType)
			{
				case ChildrenArrangementType.Row:
				{
					switch (parentAlignment)
					{
						case ParentAlignment.Near:
							positive = false;
							break;

						case ParentAlignment.Center:
							positive = orderIndex % 2 == 0;
							break;

						case ParentAlignment.Far:
							positive = true;
							break;
					}
					break;
				}

				case ChildrenArrangementType.Column:
				{
					switch (parentAlignment)
					{
						case ParentAlignment.Near:
							positive = false;
							break;

						case ParentAlignment.Center:
							return 0;

						case ParentAlignment.Far:
							positive = true;
							break;
					}
					break;
				}
			}

			return positive ? 1 : -1;
		}

        /// <summary>
        /// Returns the signed gap from the node, or any laid-out descendant, to its nearest
        /// reaching constraint in the direction of travel. It keeps the smallest value when moving
        /// positive and the largest when moving negative, so the sentinel MaxValue or MinValue
        /// survives only when no node in the subtree finds one.
        /// </summary>
        private MeasurementUnit CalculateDistanceToConstraints(TreeNode node, SortedList constraints, TreeNode includeScope, TreeNode excludeScope, LayoutDirection layoutDirection, bool offsetPositive)
        {
            MeasurementUnit distance;

            GetClosestConstraint(node, constraints, includeScope, excludeScope, layoutDirection, offsetPositive, out distance);
            
            foreach (TreeNode child in node.Children)
            {
                if (!laidOutNodes.Contains(child))
                    continue;

                MeasurementUnit childDistance = CalculateDistanceToConstraints(child, constraints, includeScope, excludeScope, layoutDirection, offsetPositive);

                if (offsetPositive && childDistance < distance || !offsetPositive && childDistance > distance)
                    distance = childDistance;
            }

            return distance;
        }


		/// <summary>
		/// Finds the nearest key at or beyond the node's leading edge in the direction of travel
		/// that holds an entry which reaches the node and passes the scope filters. It returns that
		/// entry and sets distance to key minus edge. When nothing qualifies it returns null, and
		/// distance stays MaxValue when moving positive or MinValue when moving negative.
		/// </summary>
		private TreeLayoutConstraint GetClosestConstraint(TreeNode node, SortedList constraints, TreeNode includeScope, TreeNode excludeScope, LayoutDirection layoutDirection, bool offsetPositive, out MeasurementUnit distance)
		{
			distance = offsetPositive ? MeasurementUnit.MaxValue : MeasurementUnit.MinValue;
            
			bool horizontalDirection = layoutDirection == LayoutDirection.TopToBottom || layoutDirection == LayoutDirection.BottomToTop;
			Rectangle2D bounds = GetNodeBounds(node);
			MeasurementUnit nodeOffset = MeasurementUnit.Empty;
			MeasurementUnit nodeRangeMin = MeasurementUnit.Empty;
			MeasurementUnit nodeRangeMax = MeasurementUnit.Empty;

			if (horizontalDirection)
			{
				nodeOffset = offsetPositive ? bounds.Right : bounds.Left;
				nodeRangeMin = bounds.Top;
				nodeRangeMax = bounds.Bottom;
			}
			else
			{
				nodeOffset = offsetPositive ? bounds.Bottom : bounds.Top;
				nodeRangeMin = bounds.Left;
				nodeRangeMax = bounds.Right;
			}

			ArrayList values = new ArrayList(constraints.Keys);

			int index;

			// An exact hit starts at that key, so the distance can be zero. Otherwise the search
			// starts at the first larger key when moving positive and at the last smaller key when
			// moving negative.
			index = values.BinarySearch(nodeOffset);

			if (index < 0)
			{
				index = ~index;

				if (!offsetPositive)
					index--;
			}
			
			
			// The start index falls outside when no key lies in the direction of travel; moving
			// negative with every key larger than the edge gives -1.
			if (index >= 0 && index < constraints.Count)
			{
				while (true)
				{		
					MeasurementUnit value = (MeasurementUnit)(constraints.GetKey(index));
					ArrayList list = (ArrayList)(constraints.GetByIndex(index));									

					foreach (TreeLayoutConstraint constraint in list)
					{
						// The node's own edges are skipped, and so are entries outside
						// includeScope or inside excludeScope when a scope and an entry node are
						// set.
						if (node == constraint.Node)
							continue;
						
						if (includeScope != null && constraint.Node != null && !includeScope.IsDescendant(constraint.Node))
							continue;

						if (excludeScope != null && constraint.Node != null && excludeScope.IsDescendant(constraint.Node))
							continue;

						// The spans overlap when the constraint range covers the node's start,
						// covers its end, or lies wholly within the node's span.
						bool reaches = !(constraint.MinRange > nodeRangeMin) && !(constraint.MaxRange < nodeRangeMin)
							|| !(constraint.MinRange > nodeRangeMax) && !(constraint.MaxRange < nodeRangeMax)
							|| !(constraint.MinRange < nodeRangeMin) && !(constraint.MaxRange > nodeRangeMax);

						if (!reaches) // Si el delimitador no alcanza, puede pasar por encima del mismo
							continue;

						distance = value - nodeOffset;																
					
						return constraint;
					}
					
					// No entry at this key reaches, so the next key in the direction of travel is
					// tried until the list runs out.
					index += offsetPositive ? 1 : -1;

					if (index < 0 || index >= constraints.Count)
						break;
				}
			}

			return null;
		}

		/// <summary>
		/// Maps a child's list index to its placement order, the inverse of
		/// GetChildNodeFromOrderIndex. Near and Column keep list order, Far reverses it, and Center
		/// starts in the middle and alternates outward. Example with 4 children: list indexes 0, 1,
		/// 2, 3 get orders 2, 0, 1, 3. Any other arrangement or alignment value yields -1.
		/// </summary>
		private int GetChildNodeOrderIndex( TreeNode node, TreeNode parent, ParentAlignment alignment, ChildrenArrangementType childrenArrangementType )
		{
			int index = parent.Children.IndexOf(node); 
			int orderIndex = -1;
			int count = parent.Children.Count;
			
			switch (childrenArrangementType)
			{
				case ChildrenArrangementType.Row:
				{					
					switch (alignment)
					{
						case ParentAlignment.Near:
						{
							return index;
						}
						case ParentAlignment.Center:
						{							
							if (count % 2 == 0) // Par
							{								
								if (index < count / 2)
									return count - 2 * index - 2;
								else
									return 2 * index - count + 1;
							}
							else
							{								
								if (index < (count + 1) / 2)
									return count - 2 * index - 1;
								else
									return 2 * index - count;
							}
						}
						case ParentAlignment.Far:
						{													
							return count - index - 1;
						}
					}
					break;
				}

				case ChildrenArrangementType.Column:
				{
					return index;					
				}				
			}
			
			return orderIndex;
		}

        /// <summary>
        /// Maps a placement order back to a list index and returns that child. For Center with an
        /// odd count, even orders go to the smaller side of the middle and odd orders to the larger
        /// side. Example with 5 children: order 3 gives (5 + 3) / 2 = 4 and order 4 gives (5 - 4 -
        /// 1) / 2 = 0. Each branch fixes the numerator's parity as even, so the integer division is
        /// exact.
        /// </summary>
        private TreeNode GetChildNodeFromOrderIndex( TreeNode parent, int indexOrder, ParentAlignment alignment, ChildrenArrangementType childrenArrangementType )
		{
			int index = -1;
			int orderIndex = indexOrder; 			
			int count = parent.Children.Count;
			
			switch (childrenArrangementType)
			{
				case ChildrenArrangementType.Row:
				{					
					switch (alignment)
					{
						case ParentAlignment.Near:
						{
							index = indexOrder;
							break;
						}
						case ParentAlignment.Center:
						{							
							if (count % 2 == 0) // Par
							{
								if (orderIndex % 2 == 0)
									index = (count - orderIndex) / 2  - 1;
								else
									index = (count + orderIndex - 1) / 2;
							}
							else
							{
								if (orderIndex % 2 == 0)
									index = (count - orderIndex - 1) / 2;
								else
									index = (count + orderIndex) / 2;
							}

							break;
						}
						case ParentAlignment.Far:
						{													
							index = count - orderIndex - 1;
							break;
						}
					}
					break;
				}

				case ChildrenArrangementType.Column:
				{
					index = orderIndex;					
					break;
				}				
			}			
			
			return parent.Children[index];
		}

		/// <summary>
		/// Keeps the constraint lists in step with movement: a registered node's entries are
		/// removed at its old bounds and rebuilt at its new ones, since RemoveConstraint only finds
		/// entries by the exact bounds they were built from. It uses the LayoutDirection and
		/// RecommendedDistance properties, which must match those the constraints were built with.
		/// </summary>
		protected override void MoveNode(TreeNode node, Point2D offset, bool moveDescendants)
		{
			// Outside a layout pass the set is null and moves skip all constraint bookkeeping.
			bool isConstrainedNode = nodesWithConstraints != null ? nodesWithConstraints.Contains(node) : false;
			
			if (isConstrainedNode)
			{
				RemoveConstraintsForNode(node, LayoutDirection, RecommendedDistance);				
			}
			
			base.MoveNode (node, offset, moveDescendants);

			if (isConstrainedNode)
			{
				BuildConstraintsForNode(node, LayoutDirection, RecommendedDistance);				
			}
		}
		
		/// <summary>
		/// Creates the pass state for a full layout, only the constraint pair that matches the
		/// direction, before calling the base, and discards it in finally even when the base
		/// throws. While this state exists, OnLayoutSubtree reuses it instead of creating and
		/// releasing its own, apart from clearing the constraint lists for a root node.
		/// </summary>
		protected override void OnLayoutElements()
		{
			LayoutDirection layoutDirection = LayoutDirection;
			bool horizontalDirection = layoutDirection == LayoutDirection.TopToBottom || layoutDirection == LayoutDirection.BottomToTop;

			laidOutNodes = new Hashtable();

			if (horizontalDirection)
			{
				leftConstraints = new SortedList();
				rightConstraints = new SortedList();
			}
			else
			{
				topConstraints = new SortedList();
				bottomConstraints = new SortedList();
			}												
            
			nodesWithConstraints = new Hashtable();

			try
			{
				base.OnLayoutElements();				
			}
			finally
			{
				laidOutNodes = null;

				if (horizontalDirection)
				{
					leftConstraints = null;
					rightConstraints = null;
				}
				else
				{
					topConstraints = null;
					bottomConstraints = null;
				}																
				nodesWithConstraints = null;
			}
		}

		/// <summary>
		/// Lays out one subtree in three ordered steps: place children recursively, register the
		/// edges of every laid-out descendant, then compact and re-align. Constraints are built
		/// after placement because BuildConstraintsForNode ignores nodes not yet laid out, and
		/// compaction needs them in place. Each piece of pass state is created here only when
		/// absent, and flags record which pieces this call owns, so finally releases only those.
		/// </summary>
		protected override void OnLayoutSubtree(TreeNode node)
		{
			// A leaf has nothing to lay out, and no layout events are raised for it.
			if (node.Children.Count == 0)
				return;

			// Remembered so a root can be moved back after layout.
			Point2D orinalLocation = GetNodeLocation(node);
			LayoutDirection layoutDirection = LayoutDirection;
			bool primaryLayout = false;
			bool horizontalDirection = layoutDirection == LayoutDirection.TopToBottom || layoutDirection == LayoutDirection.BottomToTop;
			bool topmostLayout = false;

			if (laidOutNodes == null)
			{
				laidOutNodes = new Hashtable();
				primaryLayout = true;
			}

			if (horizontalDirection)
			{
				if (leftConstraints == null && rightConstraints == null)
				{
					leftConstraints = new SortedList();
					rightConstraints = new SortedList();
					topmostLayout = true;					
				}
				else if (node.Parent == null)
				{
					// A root that reuses existing lists starts from empty ones, so nothing
					// registered earlier blocks its layout.
					leftConstraints.Clear();
					rightConstraints.Clear();
				}
			}
			else
			{
				if (topConstraints == null && bottomConstraints == null)
				{
					topConstraints = new SortedList();
					bottomConstraints = new SortedList();
					topmostLayout = true;					
				}
				else if (node.Parent == null)
				{
					topConstraints.Clear();
					bottomConstraints.Clear();
				}
			}

			bool primaryNodeConstraintsLayout = false;

			if (nodesWithConstraints == null)
			{
				nodesWithConstraints = new Hashtable();
				primaryNodeConstraintsLayout = true;
			}

			node.Element.RaiseStartLayoutEvent( this );
			try
			{
				Size2D distance = RecommendedDistance;
				
				LayoutChildren(node, layoutDirection, distance, true);				
				BuildConstraintsForChildren(node, layoutDirection, distance, true);
				CompactChildren(node, layoutDirection, distance, true);
			}
			finally
			{
				TreeNode tree = node;	
				
				// For a root the whole tree is moved back by its drift, so the root keeps its
				// original location. Example: a root moved from (100, 50) to (130, 50) gets a
				// change of (-30, 0). This runs in finally, so it also runs when the layout
				// throws.
				if (tree.Parent == null)
				{
					Point2D newLocation = GetNodeLocation(node);
					Point2D change = orinalLocation - newLocation;

					if (!change.IsEmpty)
					{
						this.MoveNode(tree, change, true);
					}
				}

				node.Element.RaiseFinishLayoutEvent( this );
				
				// State is released only by the call that created it, so an enclosing
				// OnLayoutElements or outer call keeps using what it allocated.
				if (primaryLayout)
				{
					laidOutNodes = null;
				}

				if (topmostLayout)
				{
					if (horizontalDirection)
					{
						leftConstraints = null;
						rightConstraints = null;
					}
					else
					{
						topConstraints = null;
						bottomConstraints = null;
					}
				}

				if (primaryNodeConstraintsLayout)
				{
					nodesWithConstraints = null;
				}
			}
		}

		[Browsable(false)]
		public override string Description
		{
			get
			{
				return "Engine for laying out connected elements that form trees";
			}
		}
	
		[Browsable(false)]
		public override string Name
		{
			get
			{
				return "Tree";
			}
		}
	}
}
