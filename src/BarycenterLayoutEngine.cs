/*
 * Positions graph nodes with a barycenter method: a set of fixed nodes is spaced evenly by angle
 * around the layout area, and every other node starts at the area's center and is moved repeatedly
 * to the average position of its neighbours until it stops changing. The fixed set holds the
 * user's fixed elements first, then low-degree nodes until FixedElementCount is reached. The
 * InitializeLayout event may replace the layout area, and the Continue event, raised before each
 * pass, may stop the iteration early. Final positions are written to the elements, and connections
 * are then validated. FixedElementCount and LayoutAreaSize are serialized after the base state and
 * copied on clone.
 */
using IxdaLio.Serialization;
using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Generator;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	public class BarycenterLayoutEngine : ForceDirectedLayoutEngineBase, ILayoutEngine
	{
		/// <summary>
		/// The setter rejects values below 3, but Deserialize assigns this field directly without
		/// that check.
		/// </summary>
		private int fixedElementCount = 3;
		/// <summary>
		/// An empty Width or Height is computed from node sizes during each layout and is not
		/// stored back here.
		/// </summary>
		private Size2D layoutAreaSize = Size2D.Empty;

		/// <summary>
		/// The Continue event, raised before commencing calculation of the location for remaining free nodes.
		/// </summary>
		[Description("The Continue event, raised before commencing calculation of the location for remaining free nodes.")]
		public event ContinueBarycenterLayoutEventHandler Continue;

		/// <summary>
		/// The InitializeLayout event, raised before commencing calculation of the location for remaining free nodes.
		/// </summary>
		[Description("The InitializeLayout event, raised before commencing calculation of the location for remaining free nodes.")]
		public event InitializeBarycenterLayoutEventHandler InitializeLayout;

		public BarycenterLayoutEngine()
		{
		}

		public BarycenterLayoutEngine(IElementContainer container) : base(container)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected BarycenterLayoutEngine(StructuredDeserializationArchive archive) : base(archive)
		{
		}

		/// <summary>
		/// Copies go through the public setters, so a copy whose values differ raises
		/// property-change events and is marked for connection validation.
		/// </summary>
		protected override void CloneInternals(ILayoutEngine shallowCopy)
		{
			base.CloneInternals(shallowCopy);
			if (shallowCopy is BarycenterLayoutEngine)
			{
				(shallowCopy as BarycenterLayoutEngine).FixedElementCount = this.FixedElementCount;
				(shallowCopy as BarycenterLayoutEngine).LayoutAreaSize = this.LayoutAreaSize;
			}
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			// The read order must mirror Serialize: base state, version, fixed count, then area
			// size.
			base.Deserialize(archive);
			archive.ReadVersion(1, 0, 0, 0);
			this.fixedElementCount = archive.ReadInt32();
			this.layoutAreaSize = DomSerializationHelper.ReadSize2D(archive);
		}

		protected virtual void OnContinue(ContinueBarycenterLayoutEventArgs e)
		{
			if (Continue != null) Continue(this, e);
		}

		protected virtual void OnInitializeLayout(InitializeBarycenterLayoutEventArgs e)
		{
			if (InitializeLayout != null) InitializeLayout(this, e);
		}

		protected override void OnLayoutGraph(Graph graph)
		{
			// Graphs with zero or one node are left unchanged.
			if (graph.Count > 1)
			{
				GraphNodeCollection fixedNodes = new GraphNodeCollection(false);
				// Only fixed elements that map to a node in this graph count, and they keep their
				// FixedElements order.
				for (int index = 0; index < this.FixedElements.Count; index++)
				{
					GraphNode fixedNode = this.GetNodeFromElement(this.FixedElements[index]);
					if (fixedNode != null && graph.ContainsNodeID(fixedNode.ID)) fixedNodes.Add(fixedNode);
				}
				// For example, with FixedElementCount 3 and one user-fixed node found, two more
				// nodes are chosen.
				int nodesNeeded = this.FixedElementCount - fixedNodes.Count;
				if (nodesNeeded > 0)
				{
					// When fewer nodes are needed than remain, the lowest-degree ones are chosen;
					// otherwise every remaining node with an element is added in reverse graph
					// order.
					if (nodesNeeded < graph.Count - fixedNodes.Count)
					{
						// find nodes with lowest degree
						SortedList sortedNodes = new SortedList();
						foreach (GraphNode node in graph)
						{
							if (node.Element != null && !((IList)fixedNodes).Contains(node))
							{
								// SortedList keys must be unique, so a degree already present is
								// nudged past existing keys below the next whole degree. For
								// example, three nodes of degree 2 get keys 2, 2.000001 and
								// 2.000002, so ties keep graph order.
								double key = node.Degree;
								if (sortedNodes.ContainsKey(key))
								{
									for (int index = sortedNodes.IndexOfKey(key); index < sortedNodes.Count; index++)
									{
										double nextKey = (double)sortedNodes.GetKey(index);
										if (nextKey >= node.Degree + 1) break;
										key = nextKey + 0.000001;
									}
								}
								sortedNodes.Add(key, node);
							}
						}
						// The chosen nodes are re-sorted by graph index and added from the highest
						// index down, matching the reverse order of the other branch.
						SortedList sortedIndicies = new SortedList();
						for (int index = 0; index < nodesNeeded && index < sortedNodes.Count; index++)
						{
							GraphNode node = (GraphNode)sortedNodes.GetByIndex(index);
							sortedIndicies.Add(graph.IndexOf(node), node);
						}
						for (int index = sortedIndicies.Count - 1; index >= 0; index--)
						{
							GraphNode node = (GraphNode)sortedIndicies.GetByIndex(index);
							fixedNodes.Add(node);
						}
					}
					else for (int index = graph.Count - 1; index >= 0; index--)
					{
						GraphNode node = graph[index];
						if (node.Element != null && !((IList)fixedNodes).Contains(node)) fixedNodes.Add(node);
					}
				}

				Size2D layoutAreaSize = this.LayoutAreaSize;
				// Each empty dimension becomes the sum over all nodes of node size plus
				// recommended distance. For example, three nodes 1 wide with distance 0.5 give a
				// width of 4.5. Nodes without an element use Size2D.Empty as their size.
				if (layoutAreaSize.Width.IsEmpty || layoutAreaSize.Height.IsEmpty)
				{
					bool calculateWidth = layoutAreaSize.Width.IsEmpty;
					bool calculateHeight = layoutAreaSize.Height.IsEmpty;
					Size2D recommendedDistance = this.RecommendedDistance;
					foreach (GraphNode node in graph)
					{
						Size2D nodeSize = node.Element == null ? Size2D.Empty : this.GetNodeSize(node);
						if (calculateWidth) layoutAreaSize.Width += nodeSize.Width + recommendedDistance.Width;
						if (calculateHeight) layoutAreaSize.Height += nodeSize.Height + recommendedDistance.Height;
					}
				}
				Rectangle2D layoutArea = new Rectangle2D(Point2D.Empty, layoutAreaSize);
				// A handler may replace the layout area, so the returned rectangle is used from
				// here on.
				layoutArea = RaiseInitializeLayoutEvent(graph, fixedNodes, layoutArea);
				Hashtable fixedNodeLocations = new Hashtable();
				Hashtable freeNodeLocations = new Hashtable();

				double firstAngle;
				// The start angle follows LayoutDirection: 0, 90, 180, or 270 degrees for any
				// other direction.
				switch (this.LayoutDirection)
				{
					case LayoutDirection.LeftToRight:
						firstAngle = 0;
						break;
					case LayoutDirection.TopToBottom:
						firstAngle = 90;
						break;
					case LayoutDirection.RightToLeft:
						firstAngle = 180;
						break;
					default:
						firstAngle = 270;
						break;
				}
				double angle = firstAngle;
				// Fixed nodes are spaced 360/count degrees apart. For example, four nodes starting
				// at 90 get 90, 180, 270 and 0. Each point is shifted back by half the node size
				// along the angle's cosine and sine, so at 0 degrees X moves left by half the
				// width and Y is unchanged.
				foreach (GraphNode node in fixedNodes)
				{
					Angle layoutAngle = new Angle(angle, AngleUnitType.Degree);
					Point2D layoutPosition = Arc.CalculatePoint(layoutAngle, layoutArea, MeasurementUnitType.Inch);
					Size2D layoutSize = this.GetNodeSize(node);
					layoutPosition.X -= layoutSize.Width * Math.Cos(layoutAngle.Radian) / 2;
					layoutPosition.Y -= layoutSize.Height * Math.Sin(layoutAngle.Radian) / 2;
					fixedNodeLocations[node.ID] = layoutPosition;
					angle += 360.0 / fixedNodes.Count;
					if (angle >= 360) angle -= 360;
				}
				Point2D center = layoutArea.Center;
				foreach (GraphNode node in graph)
				{
					// Every node not fixed, including nodes without an element, starts at the
					// area's center.
					if (!fixedNodeLocations.Contains(node.ID)) freeNodeLocations[node.ID] = center;
				}
				while (freeNodeLocations.Count > 0)
				{
					// When a handler sets Continue to false, all free nodes are frozen at their
					// current positions and iteration ends.
					if (!RaiseContinueEvent(graph, fixedNodeLocations, freeNodeLocations, true))
					{
						foreach (object key in freeNodeLocations.Keys)
							fixedNodeLocations[key] = freeNodeLocations[key];
						break;
					}
					// Updates are written into freeNodeLocations during the pass, so later nodes
					// in the same pass already see their neighbours' new positions.
					foreach (GraphNode node in graph)
					{
						if (!fixedNodeLocations.Contains(node.ID))
						{
							Point2D oldLocation = (Point2D)freeNodeLocations[node.ID];
							MeasurementUnit locationX = MeasurementUnit.Empty;
							MeasurementUnit locationY = MeasurementUnit.Empty;
							Point2D center2 = Point2D.Empty;
							// Outgoing and incoming neighbours are summed together and divided by
							// Degree, which gives the mean of their current positions.
							foreach (GraphNode sibling in node.OutgoingConnections)
							{
								if (fixedNodeLocations.Contains(sibling.ID)) center2 = (Point2D)fixedNodeLocations[sibling.ID];
								else								 center2 = (Point2D)freeNodeLocations[sibling.ID];
								locationX += center2.X;
								locationY += center2.Y;
							}
							foreach (GraphNode sibling in node.IncomingConnections)
							{
								if (fixedNodeLocations.Contains(sibling.ID)) center2 = (Point2D)fixedNodeLocations[sibling.ID];
								else								 center2 = (Point2D)freeNodeLocations[sibling.ID];
								locationX += center2.X;
								locationY += center2.Y;
							}
							MeasurementUnit newLocationX = locationX / node.Degree;
							MeasurementUnit newLocationY = locationY / node.Degree;
							// A node settles only when its new average exactly equals its old
							// position; it is then moved to the fixed table and no longer updated.
							if (oldLocation.X == newLocationX && oldLocation.Y == newLocationY)
							{
								fixedNodeLocations[node.ID] = oldLocation;
								freeNodeLocations.Remove(node.ID);
							}
							else
							{
								freeNodeLocations[node.ID] = new Point2D(newLocationX, newLocationY);
							}
						}
					}
				}
				RaiseFinalizeLayoutEvent(graph, fixedNodeLocations);
				foreach (GraphNode node in graph)
				{
					if (fixedNodeLocations.Contains(node.ID) && node.Element != null)
					{
						Point2D nodeLocation = (Point2D)fixedNodeLocations[node.ID];
						// An element in a different container gets its location converted from
						// this container to world coordinates and then into its own container's
						// coordinates.
						if (node.Element.Container != this.Container)
						{
							nodeLocation = Container.ContainerToWorld(nodeLocation);
							nodeLocation = CoordinateConverter.WorldToContainer(node.Element, nodeLocation);
						}
						node.Element.Location = nodeLocation;
					}
				}
				// Only outgoing connections are checked, so each edge is visited once from its
				// source. When ValidateConnections is false, only edges without an element are
				// fixed.
				if (NeedToValidateConnections)
				{
					foreach (GraphNode node in graph)
					{
						if (node.Element != null)
						{
							foreach (GraphNode target in node.OutgoingConnections)
							{
								if (ValidateConnections || graph.GetEdge(node, target).Element == null)
									ValidateAndFixConnection(node, target);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Handlers can change Continue on the arguments, and that value decides whether iteration
		/// goes on.
		/// </summary>
		protected bool RaiseContinueEvent(Graph graph, Hashtable fixedNodes, Hashtable freeNodes, bool defaultContinueMode)
		{
			ContinueBarycenterLayoutEventArgs e = new ContinueBarycenterLayoutEventArgs(graph, fixedNodes, freeNodes, defaultContinueMode);
			this.OnContinue(e);
			return e.Continue;
		}

		protected Rectangle2D RaiseInitializeLayoutEvent(Graph graph, GraphNodeCollection fixedNodes, Rectangle2D layoutArea)
		{
			InitializeBarycenterLayoutEventArgs e = new InitializeBarycenterLayoutEventArgs(graph, fixedNodes, layoutArea);
			OnInitializeLayout(e);
			return e.LayoutArea;
		}

		/// <summary>
		/// After this reset, both dimensions are computed on the next layout.
		/// </summary>
		public void ResetLayoutAreaSize()
		{
			LayoutAreaSize = Size2D.Empty;
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize(archive);
			archive.WriteVersion(1, 0, 0, 0);
			// The write order must match Deserialize exactly.
			archive.Write(this.fixedElementCount);
			DomSerializationHelper.WriteSize2D(archive, this.layoutAreaSize);
		}

		[Browsable(false)]
		public override string Description
		{
			get
			{
				return "Barycenter layout engine";
			}
		}

		[Recordable(true)]
		[Description("The number of elements with fixed position on the external face of the layout area.")]
		public int FixedElementCount
		{
			get { return fixedElementCount; }
			set 
			{
				// An unchanged value does nothing; values below 3 throw before any change event is
				// raised.
				if (fixedElementCount != value)
				{
					if (value < 3) throw new ArgumentException("Number of fixed elements must not be less than 3.", "value");
					RaisePropertyChangingEvent("FixedElementCount");
					fixedElementCount = value;
					NeedToValidateConnections = true;
					RaisePropertyChangedEvent("FixedElementCount");
				}
			}
		}

		[Recordable(true)]
		[Description("The size of the layout area. The layout engine will ensure that none of the elements will be placed outside the layout area. If either Width or Height values are zero then they will be automatically calculated by the engine.")]
		public Size2D LayoutAreaSize
		{
			get { return layoutAreaSize; }
			set 
			{
				// A real change raises the changing and changed events around the assignment and
				// marks connections for validation on the next layout.
				if (layoutAreaSize != value)
				{
					RaisePropertyChangingEvent("LayoutAreaSize");
					layoutAreaSize = value;
					NeedToValidateConnections = true;
					RaisePropertyChangedEvent("LayoutAreaSize");
				}
			}
		}

		[Browsable(false)]
		public override string Name
		{
			get { return "Barycenter"; }
		}

	}
}
