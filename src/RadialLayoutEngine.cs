/*
 * Arranges a tree of diagram elements radially: each visible node gets an angular sector around
 * its parent and is placed at its own distance along the middle of that sector. OnLayoutSubtree
 * runs the passes in a fixed order. It rebuilds the per-node data and gives the root a 360-degree
 * sector. It then collects each node's own angular width top-down and sums children's widths
 * bottom-up. Next it splits each parent's sector among its visible children in proportion to their
 * subtree widths, widens narrow sectors, and finally moves the nodes. Every pass shares layoutData
 * and skips children that have no element or are not visible.
 */
namespace IxdaLio.DrariRix
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.ComponentModel;

	using IxdaLio.Serialization;
	using IxdaLio.DrariRix.Actions;
	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.DrariRix.Measurement;
	using IxdaLio.DrariRix.Generator;

	public class RadialLayoutEngine : TreeLayoutEngineBase, ILayoutEngine
	{
		/// <summary>
		/// Maps each visible TreeNode to its RadialLayoutElementData; it is cleared and refilled at
		/// the start of every OnLayoutSubtree, so values never carry over between layouts.
		/// </summary>
		private Hashtable layoutData;

		public RadialLayoutEngine()
		{
			this.layoutData = new Hashtable();
		}

		public RadialLayoutEngine(IElementContainer container) : base(container)
		{
			this.layoutData = new Hashtable();
		}
		[Description("Constructor.")] 
		protected RadialLayoutEngine(StructuredDeserializationArchive archive) : base(archive)
		{
			layoutData = new Hashtable();
		}

		/// <summary>
		/// A top-down pass run after CollectChildrenSectorAngle. When a node's sector is under 180
		/// degrees, the span given to its children is widened by an arcsine margin on each side and
		/// re-split by subtree width. Otherwise the children keep the sectors already assigned, but
		/// the recursion still descends into them.
		/// </summary>
		private void AdjustChildrenSectorAngle(TreeNode node)
		{
			if (node.Children.Count != 0)
			{
				// fit children into their parent sector
				RadialLayoutElementData parentData = this.layoutData[node] as RadialLayoutElementData;
				double parentSector = parentData.SectorSweepAngle;
				double childrenAngularWidth = 0;
				foreach (TreeNode child in node.Children)
				{
					if (child.Element != null && child.Element.Visible)
					{
						RadialLayoutElementData childData = this.layoutData[child] as RadialLayoutElementData;
						childrenAngularWidth += childData.SubtreeAngularWidth;
					}
				}
				if (childrenAngularWidth != 0)
				{
					double dStartAngleDecrease = 0;
					double dSweepAngleIncrease = 0;
					double startAngle;

					// Example: a 90-degree sector with a 14.5-degree margin grows to 119 degrees,
					// and the children start 14.5 degrees before the parent's start angle; the
					// total is capped at 360.
					if (parentSector < 180)
					{
						MeasurementUnit maxDistance = this.CalculateDistanceToFurthestDescendant(node);
						MeasurementUnit parentSize = parentData.Diameter / 2;
						// Margin is asin(parent radius / distance to furthest descendant).
						// Example: radius 0.5 in and distance 2 in give asin(0.25), about 14.5
						// degrees, added on each side. The ratio is capped at 1 so Asin always
						// returns a number.
						Angle margin = new Angle(Math.Asin(Math.Min(1.0, (parentSize.Inch ) / (maxDistance.Inch))), AngleUnitType.Radian);
						double dMarginSweepAngle = Math.Abs(margin.Degree);

						dStartAngleDecrease += dMarginSweepAngle;
						dSweepAngleIncrease += dMarginSweepAngle;
						if (dStartAngleDecrease + dSweepAngleIncrease > 0)
						{
							parentSector += dStartAngleDecrease + dSweepAngleIncrease;
							if (parentSector > 360)
								parentSector = 360;
						}
					}
					startAngle = parentData.SectorStartAngle - dStartAngleDecrease;
					for (int i = 0; i < node.Children.Count; i++)
					{
						TreeNode child = node.Children[ i ];
						if (child.Element != null && child.Element.Visible)
						{
							if (dStartAngleDecrease + dSweepAngleIncrease > 0)
							{
								RadialLayoutElementData childData = this.layoutData[child] as RadialLayoutElementData;
								double childAngularWidth = childData.SubtreeAngularWidth;

								if (childrenAngularWidth == 0)
									childData.SectorSweepAngle = parentSector / node.Children.Count;
								else
									if (childAngularWidth != childrenAngularWidth)
										childData.SectorSweepAngle = (parentSector * childAngularWidth) / childrenAngularWidth;
									else
										childData.SectorSweepAngle = parentSector;
								childData.SectorStartAngle = startAngle;
								startAngle += childData.SectorSweepAngle;
								// Wraps the running start angle once, so 350 plus a 30-degree
								// sweep gives 20.
								if (startAngle >= 360)
									startAngle -= 360;
							}
							this.AdjustChildrenSectorAngle(child);
						}
					}
				}
			}
		}

		/// <summary>
		/// Sums SubtreeAngularWidth over the visible children; the result depends only on those
		/// stored widths.
		/// </summary>
		private double CalculateChildrenAngularWidth(TreeNode node, Size2D distance)
		{
			double childrenAngularWidth = 0;

			foreach (TreeNode child in node.Children)
			{
				if (child.Element != null && child.Element.Visible)
				{
					RadialLayoutElementData childData = this.layoutData[child] as RadialLayoutElementData;
					childrenAngularWidth += childData.SubtreeAngularWidth;
				}
			}
			return childrenAngularWidth;
		}

		/// <summary>
		/// Recursively adds each visible child's DistanceToParent to that child's own
		/// furthest-descendant distance and keeps the largest sum; a node with no visible children
		/// yields MeasurementUnit.Empty.
		/// </summary>
		private MeasurementUnit CalculateDistanceToFurthestDescendant(TreeNode node)
		{
			MeasurementUnit maxDistance = MeasurementUnit.Empty;

			foreach (TreeNode child in node.Children)
			{
				if (child.Element != null && child.Element.Visible)
				{
					MeasurementUnit distance = (this.layoutData[child] as RadialLayoutElementData).DistanceToParent + CalculateDistanceToFurthestDescendant(child);

					if (distance > maxDistance)
						maxDistance = distance;
				}
			}
			return maxDistance;
		}

		/// <summary>
		/// Depth counts the steps up to the root, so the root has depth 0. Example: a diameter of 1
		/// in at depth 1 with a distance vector 2 in long gives 1 / (2 * 2) = 0.25; with an empty
		/// distance the result is 1 / 2 = 0.5.
		/// </summary>
		private double CalculateElementAngularWidth(TreeNode node, Size2D distance)
		{
			RadialLayoutElementData layoutData = this.layoutData[node] as RadialLayoutElementData;
			TreeNode parent = node.Parent;
			int depth = 0;

			while (parent != null)
			{
				parent = parent.Parent;
				depth += 1;
			}
			MeasurementUnit nodeSize = new Line(Point2D.Empty, (Point2D)distance).Length;

			if (nodeSize.IsEmpty)
				return layoutData.Diameter.Inch / (depth + 1);
			else
				return layoutData.Diameter.Inch / ((depth + 1) * nodeSize.Inch);
		}

		/// <summary>
		/// A post-order walk: each child's subtree is processed before that child's
		/// ChildrenAngularWidth is set, so values fill from the leaves up. The starting node's own
		/// value is not set here.
		/// </summary>
		private void CollectChildrenAngularWidth(TreeNode node, Size2D distance)
		{
			foreach (TreeNode child in node.Children)
			{
				if (child.Element != null && child.Element.Visible)
				{
					this.CollectChildrenAngularWidth(child, distance);
					(this.layoutData[child] as RadialLayoutElementData).ChildrenAngularWidth = CalculateChildrenAngularWidth(child, distance);
				}
			}
		}

		/// <summary>
		/// Splits a parent's sector among its visible children in proportion to
		/// SubtreeAngularWidth, then recurses. Example: a 360-degree parent with child widths 1 and
		/// 3 gives sweeps of 90 and 270. An only child, or children whose widths are all zero, get
		/// an equal share, except that a root with one child gets 270.
		/// </summary>
		private void CollectChildrenSectorAngle(TreeNode node, Size2D distance)
		{
			if (node.Children.Count != 0)
			{
				double parentSector;
				double childrenAngularWidth = 0;
				double startAngle;

				// fit children into their parent sector
				foreach (TreeNode child in node.Children)
				{
					if (child.Element != null && child.Element.Visible)
					{
						RadialLayoutElementData childData = this.layoutData[child] as RadialLayoutElementData;
						childrenAngularWidth += childData.SubtreeAngularWidth;
					}
				}

				RadialLayoutElementData parentData = this.layoutData[node] as RadialLayoutElementData;

				parentSector = parentData.SectorSweepAngle;
				startAngle = parentData.SectorStartAngle;
				for (int i = 0; i < node.Children.Count; i++)
				{
					TreeNode child = node.Children[ i ];
					if (child.Element != null && child.Element.Visible)
					{
						RadialLayoutElementData childData = this.layoutData[child] as RadialLayoutElementData;
						double childAngularWidth = childData.SubtreeAngularWidth;

						if (childrenAngularWidth == 0 || node.Children.Count == 1)  // in other words either parent is leaf(has no childern) or has only one childeren
						{
							if (node.Parent == null && node.Children.Count == 1)  // in other words node is root and has only one child
								childData.SectorSweepAngle = 270; // because you want and angle >  180 to prevent jagged ednges of connector lines
							else
								childData.SectorSweepAngle = parentSector / node.Children.Count;
						}
						else
							if (childAngularWidth != childrenAngularWidth)
								childData.SectorSweepAngle = (parentSector * childAngularWidth) / childrenAngularWidth;
							else
								childData.SectorSweepAngle = parentSector;
						// Only the first child of a full-circle parent is re-anchored, centering
						// its sector on the layout direction: 0 for LeftToRight, 90 for
						// TopToBottom, 180 for RightToLeft, 270 otherwise. Example: a 90-degree
						// sweep left to right starts at -45, so the next sibling starts at 45.
						if (i == 0 && parentSector == 360)
							startAngle = (this.LayoutDirection == LayoutDirection.LeftToRight ? 0 : (this.LayoutDirection == LayoutDirection.TopToBottom) ? 90 : (this.LayoutDirection == LayoutDirection.RightToLeft) ? 180 : 270) - childData.SectorSweepAngle / 2;
						childData.SectorStartAngle = startAngle;
						startAngle += childData.SectorSweepAngle;
						if (startAngle >= 360)
							startAngle -= 360;
						this.CollectChildrenSectorAngle(child, distance);
					}
				}
			}
		}

		/// <summary>
		/// Each child's minimum distance is the parent's radius plus the length of the distance
		/// vector plus the child's radius. Example: a parent 1 in wide, a 2 in distance and a child
		/// 0.5 in wide give 0.5 + 2 + 0.25 = 2.75 in.
		/// </summary>
		private void CollectIndividualAngularWidth(TreeNode node, Size2D distance)
		{
			MeasurementUnit parentSize = (this.layoutData[node] as RadialLayoutElementData).Diameter / 2;
			MeasurementUnit minDistance = parentSize + new Line(Point2D.Empty, (Point2D)distance).Length;

			foreach (TreeNode child in node.Children)
			{
				if (child.Element != null && child.Element.Visible)
				{
					RadialLayoutElementData childData = this.layoutData[child] as RadialLayoutElementData;
					childData.NodeSize = GetNodeBounds(child).Size;
					childData.MinDistanceToParent = minDistance + childData.Diameter / 2;
					childData.ElementAngularWidth = CalculateElementAngularWidth(child, distance);
					this.CollectIndividualAngularWidth(child, distance);
				}
			}
		}

		[Description("Deserializes the object using the given archive.")] 
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize(archive);
			// Reads the version marker written by Serialize; it must come after base.Deserialize
			// to mirror the write order.
			archive.ReadVersion(1, 0, 0, 0);
		}

		/// <summary>
		/// Returns the next sibling. After the last sibling of a root child it wraps to the root's
		/// first child, or returns null if the root has only that child. Deeper down it walks
		/// forward from the parent, skipping nodes without children, and returns null if the walk
		/// comes back to the parent.
		/// </summary>
		private TreeNode GetNextNode(TreeNode node)
		{
			TreeNode parent = node.Parent;

			if (parent == null)
				return null;

			int index = parent.Children.IndexOf(node);

			if (index < parent.Children.Count - 1)
				// next sibling
				return parent.Children[ index + 1 ];
			else
				// parent's closest sibling
			{
				if (parent.Parent == null)
				{
					if (parent.Children.Count == 1)
						return null;
					else
						return parent.Children[ 0 ];
				}
				else
				{
					TreeNode grandparentClosestSibling = GetNextNode(parent);

					while (grandparentClosestSibling != null && grandparentClosestSibling.Children.Count == 0)
					{
						grandparentClosestSibling = GetNextNode(grandparentClosestSibling);
						if (grandparentClosestSibling == parent)
							return null;
					}
					if (grandparentClosestSibling != null)
						return grandparentClosestSibling;
					else
						return null;
				}
			}
		}

		/// <summary>
		/// Mirrors GetNextNode in the other direction: previous sibling, a wrap to the root's last
		/// child, or a backward walk from the parent that skips childless nodes.
		/// </summary>
		private TreeNode GetPreviousNode(TreeNode node)
		{
			TreeNode parent = node.Parent;

			if (parent == null)
				return null;

			int index = parent.Children.IndexOf(node);

			if (index > 0)
				// previous sibling
				return parent.Children[ index - 1 ];
			else
				// parent's closest sibling
			{
				if (parent.Parent == null)
				{
					if (parent.Children.Count == 1)
						return null;
					else
						return parent.Children[ parent.Children.Count - 1 ];
				}
				else
				{
					TreeNode grandparentClosestSibling = GetPreviousNode(parent);

					while (grandparentClosestSibling != null && grandparentClosestSibling.Children.Count == 0)
					{
						grandparentClosestSibling = GetPreviousNode(grandparentClosestSibling);
						if (grandparentClosestSibling == parent)
							return null;
					}
					if (grandparentClosestSibling != null)
						return grandparentClosestSibling;
					else
						return null;
				}
			}
		}

		/// <summary>
		/// Places each visible child at the parent's current location plus DistanceToParent along
		/// its sector's middle angle. Example: start 0 and sweep 90 give 45 degrees, so a distance
		/// of 2 in offsets the child by about (1.414, 1.414). Nothing is laid out when
		/// RaiseContinueEvent declines the parent.
		/// </summary>
		protected virtual void LayoutChildren(TreeNode parent, LayoutDirection layoutDirection, Size2D distance)
		{
			if (!(parent.Element == null || parent.Children.Count == 0) && this.RaiseContinueEvent(parent, true))
			{
				RadialLayoutElementData parentData = this.layoutData[parent] as RadialLayoutElementData;
				Point2D nodeLocation = GetNodeLocation(parent);

				for (int i = 0; i < parent.Children.Count; i++)
				{
					TreeNode child = parent.Children[ i ];

					if (child.Element != null && child.Element.Visible)
					{
						child.Element.RaiseStartLayoutEvent(this);
						Point2D childNodeLocation = GetNodeLocation(child);
						Point2D alignedChildNodeLocation = childNodeLocation;

						RadialLayoutElementData childData = this.layoutData[child] as RadialLayoutElementData;
						Angle sectorMiddleAngle = new Angle(childData.SectorStartAngle + childData.SectorSweepAngle / 2, AngleUnitType.Degree);

						MeasurementUnit distanceToParent = childData.DistanceToParent;

						alignedChildNodeLocation.X = nodeLocation.X + distanceToParent * Math.Cos(sectorMiddleAngle.Radian);
						alignedChildNodeLocation.Y = nodeLocation.Y + distanceToParent * Math.Sin(sectorMiddleAngle.Radian);
						// MoveNode takes an offset, so the target is turned into a delta from the
						// child's current location. The child's own children are laid out only
						// after it has moved, because they are placed relative to its new
						// location.
						this.MoveNode(child, alignedChildNodeLocation - childNodeLocation, false);
						this.LayoutChildren(child, layoutDirection, distance);
						child.Element.RaiseFinishLayoutEvent(this);
					}
				}
			}
		}

		protected override void OnContainerSpacingChanged()
		{
			base.OnContainerSpacingChanged();

			this.NeedToValidateConnections = true;
		}

		protected override void OnElementSizePositionChanged(Element element)
		{
			base.OnElementSizePositionChanged(element);
			// Changes that arrive while LayingOutTree is set, or for elements outside the tree,
			// leave the flag unchanged.
			if (!this.LayingOutTree && this.GetNodeFromElement(element) != null)
				this.NeedToValidateConnections = true;
		}

		/// <summary>
		/// Sector data is always computed for the whole tree from its root, but only the given
		/// node's descendants are moved.
		/// </summary>
		protected override void OnLayoutSubtree(TreeNode node)
		{
			Size2D distance = this.RecommendedDistance;

			// initialize layout data for tree
			this.layoutData.Clear();
			Tree tree = node.Tree;

			foreach (TreeNode treeNode in tree.Nodes)
			{
				if (treeNode.Element != null && treeNode.Element.Visible)
				{
					RadialLayoutElementData layoutElementData = new RadialLayoutElementData(this, treeNode);
					// Only the root gets a preset 360-degree sweep and its NodeSize here; other
					// nodes receive NodeSize in CollectIndividualAngularWidth.
					if (tree.Root == treeNode)
					{
						layoutElementData.NodeSize = this.GetNodeBounds(treeNode).Size;
						layoutElementData.SectorSweepAngle = 360;
					}
					this.layoutData[treeNode] = layoutElementData;
				}
			}

			// collect all elements angular width (angular width is calculated based on the size of item and distance specified)
			this.CollectIndividualAngularWidth(tree.Root, distance);

			// once individual angular widths are collected, calculate cumultative angular widths of subtrees starting from the bottom up (children angular widths)
			// to preserve node relations and provide enough space when child subtree is larger than its parent, and there is a relationship between items on the same level of a tree
			this.CollectChildrenAngularWidth(tree.Root, distance);

			// The sector passes run only after both width passes. AdjustChildrenSectorAngle must
			// follow CollectChildrenSectorAngle because it reads and rewrites the sectors that
			// pass assigned.
			this.CollectChildrenSectorAngle(tree.Root, distance);
			this.AdjustChildrenSectorAngle(tree.Root);
			node.Element.RaiseStartLayoutEvent(this);
			this.LayoutChildren(node, this.LayoutDirection, distance);
			node.Element.RaiseFinishLayoutEvent(this);
		}

		[Description("Serializes the object using the given archive.")] 
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize(archive);
			archive.WriteVersion(1, 0, 0, 0);
		}

		protected override void ValidateAndFixConnection(TreeNode parent, TreeNode child, LayoutDirection layoutDirection)
		{
			IConnector connector = parent.Tree.GetEdge(parent, child).Element as IConnector;

			if (connector != null)
			{
				ConnectionPoint connectionPoint1;
				ConnectionPoint connectionPoint2;
				Element element1 = parent.Element;
				// Which connector end counts as the parent's end depends on Reversed.
				PlugPoint thisPlugPoint = connector.GetPlugPoint(this.Reversed ? PlugPointType.End : PlugPointType.Start);
				// If that end is already plugged in, the element owning its connection point is
				// used in place of the tree node's element.
				if (thisPlugPoint.ConnectedTo != null)
					element1 = thisPlugPoint.ConnectedTo.Owner;

				Element element2 = child.Element;
				PlugPoint thatPlugPoint = connector.GetPlugPoint(this.Reversed ? PlugPointType.Start : PlugPointType.End);
				if (thatPlugPoint.ConnectedTo != null)
					element2 = thatPlugPoint.ConnectedTo.Owner;

				ElementFunctionality.GetClosestConnectionPoints(element1, element2, thisPlugPoint, thatPlugPoint, out connectionPoint1, out connectionPoint2);

				this.ValidatingConnection = true;

				thisPlugPoint.ConnectedTo = connectionPoint1;
				thatPlugPoint.ConnectedTo = connectionPoint2;

				if (connector is ElementRoutingLine)
					(connector as ElementRoutingLine).RerouteAutomatically = true;
				this.ValidatingConnection = false;
			}
		}

		#region -- ILayoutEngine Members --
		[Browsable(false)]
		public override string Description
		{
			get
			{
				return "Radial layout engine for laying out connected elements that form trees";
			}
		}
		[Browsable(false)]
		public override string Name
		{
			get
			{
				return "Radial";
			}
		}
		#endregion
	}
}
