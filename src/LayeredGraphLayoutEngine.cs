/*
 * Computes a layered placement for a graph's nodes and moves the diagram elements there.
 * OnLayoutGraph works on a clone of the graph. It breaks cycles, assigns layers and raises
 * InitializeLayout. It then inserts dummy nodes and reorders layers, and
 * CalculateLayeredNodesLocation returns center points keyed by node ID. The clone is then
 * restored, the finalize event is raised and elements are moved, converting between containers
 * where needed. When NeedToValidateConnections is set, ValidateAndFixConnection re-glues
 * connectors to sides that suit the layout direction. Each virtual step can be overridden, but
 * each consumes the collections the previous step produced.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Drawing2D;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Generator;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Measurement;

using IxdaLio.Serialization;
using IxdaLio.ToolBox;


namespace IxdaLio.DrariRix
{
	//**************************************************************************************************************
	//
	// Class LayeredGraphLayoutEngine.
	/// <summary>
	///		A layout engine which produces the incidence graph with calculated layout.
	///		Layered drawing graph layout.
	///		The sequence of actions:
	///			1. Determining the final set of lines moving between layers.
	///			2. Determining a layer assignment for nodes.
	///			3. Ordering each layer.
	///			4. Assigning coordinates to objects.
	/// </summary>
	//
	//**************************************************************************************************************
	public abstract class LayeredGraphLayoutEngine : GraphLayoutEngineBase, ILayoutEngine
	{
		/// <summary>
		/// Backing store for AllowConnectedElementsOnSameLayer. It is passed to Graph.AssignLayers,
		/// lets the straightening pass ignore targets on a node's own layer, is copied by
		/// CloneInternals and is the one value this class adds to the archive after the base data.
		/// </summary>
		private bool allowConnectedElementsOnSameLayer;

		//---------------------------------------------------------------------------------------------------------
		// Event InitializeLayout.
		/// <summary>
		///		Raised before commencing calculation of the location for graph nodes.
		/// </summary>
		[Description( "The InitializeLayout event, raised before commencing calculation of the location for graph nodes." )]
		public event InitializeLayeredGraphLayoutEventHandler	InitializeLayout;

		//---------------------------------------------------------------------------------------------------------
		// Default constructor.
		/// <summary>
		///		Default Constructor.
		/// </summary>
		protected LayeredGraphLayoutEngine()
		{
		}

		//---------------------------------------------------------------------------------------------------------
		// Constructor.
		/// <summary>
		///		Constructor.
		/// </summary>
		/// <param name="container">An element container</param>
		protected LayeredGraphLayoutEngine( IElementContainer container ) : base( container )
		{
		}

		//---------------------------------------------------------------------------------------------------------
		// Constructor.
		/// <summary>
		///		Constructor.
		/// </summary>
		[Description( "Constructor." )]	
		protected LayeredGraphLayoutEngine( StructuredDeserializationArchive archive ) : base( archive )
		{
		}

		//---------------------------------------------------------------------------------------------------------
		// AllowConnectedElementsOnSameLayer.
		/// <summary>
		///		Determines whether to allow placing connected elements on the same layer during the layout.
		/// </summary>
		[Description( "Determines whether to allow placing connected elements on the same layer during the layout." )]
		[DefaultValue( false )]
		[Recordable( true )]
		[Category( "Behavior" )]
		public bool AllowConnectedElementsOnSameLayer
		{
			get
			{
				return allowConnectedElementsOnSameLayer;
			}
			set
			{
				// Events fire and the connection flag is raised only on a real change, so
				// assigning the current value does nothing.
				if ( allowConnectedElementsOnSameLayer != value )
				{
					RaisePropertyChangingEvent( "AllowConnectedElementsOnSameLayer" );
					allowConnectedElementsOnSameLayer = value;
					// The layering can differ under the new setting, so the next OnLayoutGraph run
					// re-validates connections.
					NeedToValidateConnections = true;
					RaisePropertyChangedEvent( "AllowConnectedElementsOnSameLayer" );
				}
			}
		}

		//---------------------------------------------------------------------------------------------------------
		// Assigning layers to graph nodes.
		/// <summary>
		///		Assigning layers to graph nodes.
		/// </summary>
		/// <param name="graph">Graph</param>
		/// <returns>A collection of the calculated layers</returns>
		protected virtual GraphLayerCollection AssignLayers( Graph graph )
		{
			// 2. Determining a layer assignment for nodes
			return graph.AssignLayers( MaxLimit.NoLimit, AllowConnectedElementsOnSameLayer );
		}

		//---------------------------------------------------------------------------------------------------------
		// Calculate layered nodes location.
		/// <summary>
		///		Calculate layered nodes location.
		/// </summary>
		/// <param name="graph">Graph</param>
		/// <param name="layers">Layers</param>
		/// <param name="dummyNodes">Dummy Nodes</param>
		/// <param name="layoutDirection">Layout Direction</param>
		/// <param name="distance">Distance between graph nodes [logical units]</param>
		protected virtual Hashtable CalculateLayeredNodesLocation( Graph graph, GraphLayerCollection layers, GraphNodeCollection dummyNodes, LayoutDirection layoutDirection, Size2D distance )
		{
			// Initialization.
			bool				updownDirection	= ( ( layoutDirection == LayoutDirection.TopToBottom ) || ( layoutDirection == LayoutDirection.BottomToTop ) );
			// Works in two passes. First it sizes every layer and the whole drawing, then places
			// nodes layer by layer inside a box centered on the graph's current bounds. Second, it
			// repeatedly nudges nodes, and blocks of their targets, along the layer axis so
			// connectors run straight. The result maps GraphNode.ID to an element center point.
			// Dummy nodes (no Element) get no entry but still take up a gap. Size2D serves as an
			// extent here: along the layer axis it accumulates, across it it takes the maximum.
			Size2D					bounds			= Size2D.Empty;
			Hashtable				layersBounds	= new Hashtable();

			// Calculate size for each layer.
			foreach ( GraphLayer layer in layers )
			{
				// In top-to-bottom and bottom-to-top layouts a layer runs along X. Its width is
				// the sum of node widths plus one distance.Width gap between neighbours, and its
				// height is the tallest node; the other directions swap the axes. Example: widths
				// 40 and 60 with distance.Width 20 give a layer width of 40 + 20 + 60 = 120.
				Size2D layerBounds = Size2D.Empty;
				foreach ( GraphNode graphNode in layer )
				{
					// Dummy nodes add no size, but after the first counted node they still add a
					// gap, matching the gap they take in the placement loop below.
					Size2D nodeBounds = ( graphNode.Element == null ? Size2D.Empty : GetNodeSize( graphNode ) );

					if ( updownDirection )
					{
						// While the running width is still empty no gap is added, so the first
						// node with a size starts the layer without a leading gap.
						if ( layerBounds.Width.IsEmpty )
							layerBounds.Width = nodeBounds.Width;
						else
							layerBounds.Width += distance.Width + nodeBounds.Width;

						if ( layerBounds.Height < nodeBounds.Height )
							layerBounds.Height = nodeBounds.Height;
					}
					else
					{
						if ( layerBounds.Height.IsEmpty )
							layerBounds.Height = nodeBounds.Height;
						else
							layerBounds.Height += distance.Height + nodeBounds.Height;

						if ( layerBounds.Width < nodeBounds.Width )
							layerBounds.Width = nodeBounds.Width;
					}
				}

				// Extents are kept per layer so the placement loop can center each layer inside
				// the full drawing.
				layersBounds[ layer ] = layerBounds;

				if ( updownDirection )
				{
					// The drawing grows across layers: each layer adds its thickness plus a
					// distance.Height gap, and the widest layer sets the other extent.
					if ( bounds.Height.IsEmpty )
						bounds.Height = layerBounds.Height;
					else
						bounds.Height += distance.Height + layerBounds.Height;

					if ( bounds.Width < layerBounds.Width )
						bounds.Width = layerBounds.Width;
				}
				else
				{
					if ( bounds.Width.IsEmpty )
						bounds.Width = layerBounds.Width;
					else
						bounds.Width += distance.Width + layerBounds.Width;

					if ( bounds.Height < layerBounds.Height )
						bounds.Height = layerBounds.Height;
				}
			}
			// The real elements' current bounds supply only a center; the new layout box bb keeps
			// that center, so the diagram stays where the elements were.
			Rectangle2D graphBounds = Rectangle2D.Empty;
			foreach ( GraphNode node in graph )
				if ( node.Element != null )
					graphBounds.Union( GetNodeBounds( node ) );

			Rectangle2D bb = Rectangle2D.FromCenter( graphBounds.Center, bounds );
			Hashtable result = new Hashtable();
			// nodesToLayers maps every node, dummies included, to its layer index; the
			// straightening pass uses it to find target layers and upstream layers.
			Hashtable nodesToLayers = new Hashtable();

			// Calculate node location.
			Point2D currentLayerLocation = Point2D.Empty;
			for ( int counter1 = 0; counter1 < layers.Count; counter1++ )
			{
				// Across the flow, the start offset centers the layer in the box: a 120-wide layer
				// in a 200-wide drawing starts at (200 - 120) / 2 = 40.
				GraphLayer	graphLayer		= layers[ counter1 ];
				Size2D			graphLayerSize	= ( Size2D )layersBounds[ graphLayer ];

				// Layer location.
				if ( updownDirection )
					currentLayerLocation.X = ( bounds.Width - graphLayerSize.Width ) / 2;
				else
					currentLayerLocation.Y = ( bounds.Height - graphLayerSize.Height ) / 2;

				// currentNodeLocation walks along the layer from that offset. Each real node
				// advances it by its own size, and every node, dummy or not, advances it by one
				// distance gap.
				Point2D currentNodeLocation = currentLayerLocation;

				for ( int counter2 = 0; counter2 < graphLayer.Count; counter2++ )
				{
					// Node.
					GraphNode graphNode = graphLayer[ counter2 ];
					nodesToLayers[ graphNode ] = counter1;

					if ( graphNode.Element != null )
					{
						// Node size.
						Size2D nodeSize = GetNodeSize( graphNode );

						// Node location.
						Point2D nodeLocation = Point2D.Empty;

						// Offsets are measured from a direction-dependent corner of bb.
						// Top-to-bottom and left-to-right use the top-left corner. Bottom-to-top
						// uses the bottom-left corner, with negative Y layer offsets.
						// Right-to-left uses the top-right corner, with negative X offsets. Adding
						// half the node size turns the corner offset into a center point, so nodes
						// line up on the leading edge of their layer rather than its middle.
						if ( layoutDirection == LayoutDirection.TopToBottom || layoutDirection == LayoutDirection.LeftToRight )
						{
							nodeLocation = bb.Location + currentNodeLocation;
							nodeLocation += new Point2D( nodeSize.Width / 2, nodeSize.Height / 2 );
						}
						else if ( layoutDirection == LayoutDirection.BottomToTop )
						{
							nodeLocation = new Point2D( bb.Left, bb.Bottom );
							nodeLocation += currentNodeLocation;
							nodeLocation += new Point2D( nodeSize.Width / 2, -nodeSize.Height / 2 );
						}
						else
						{
							nodeLocation = new Point2D( bb.Right, bb.Top );
							nodeLocation += currentNodeLocation;
							nodeLocation += new Point2D( -nodeSize.Width / 2, nodeSize.Height / 2 );
						}

						// Keyed by ID because OnLayoutGraph looks locations up by GraphNode.ID
						// after RestoreGraph has removed the dummy nodes.
						result[ graphNode.ID ] = nodeLocation;

						if ( updownDirection )
							currentNodeLocation.X += nodeSize.Width;
						else
							currentNodeLocation.Y += nodeSize.Height;
					}

					if ( updownDirection )
						currentNodeLocation.X += distance.Width;
					else
						currentNodeLocation.Y += distance.Height;
				}

				// Moving to the next layer steps along the flow axis by the layer's thickness plus
				// one gap, in the negative direction for bottom-to-top and right-to-left.
				if ( layoutDirection == LayoutDirection.TopToBottom )
					currentLayerLocation.Y += distance.Height + graphLayerSize.Height;
				else if ( layoutDirection == LayoutDirection.BottomToTop )
					currentLayerLocation.Y -= distance.Height + graphLayerSize.Height;
				else if ( layoutDirection == LayoutDirection.LeftToRight )
					currentLayerLocation.X += distance.Width + graphLayerSize.Width;
				else
					currentLayerLocation.X -= distance.Width + graphLayerSize.Width;
			}

			// layoutSpace records, per node ID, the interval along the layer axis that the node's
			// center may occupy without overlapping its neighbours (Width is the lower bound,
			// Height the upper). Nodes further down a chain read it to decide whether their
			// predecessors can shift with them.
			Hashtable layoutSpace							= new Hashtable();
			GraphLayerCollection	layerStack				= new GraphLayerCollection();
			// layerStack is the queue of layers still to be straightened. The last layer has
			// nothing after it to align to, so it is left out of the initial queue, and each sweep
			// below stops one layer before it.
			layerStack.AddRange( layers );
			layerStack.RemoveAt( layerStack.Count - 1 );
			// Holds the queue size at the end of the previous sweep. It starts one above the
			// initial size, which a shrinking queue cannot match, so the first end-of-sweep
			// comparison does not count as unchanged.
			int						previousLayerStackCount	= layerStack.Count + 1;
			// Set when any node or target block moves during the current sweep; cleared each time
			// a sweep restarts.
			bool					wereChanges				= false;

			// 4c. Post-processing aesthetic. Try to keep connectors as straight as possible.
			for ( int counter1 = 0; counter1 < layers.Count - 1; counter1++ )
			{
				// Layers dropped from the queue are skipped until a later move puts them back.
				GraphLayer graphLayer = layers[ counter1 ];
				if ( !layerStack.Contains( graphLayer ) )
					continue;

				// A layer is reprocessed only while its last pass both moved something and met a
				// node that could not be fully aligned; both flags are cleared at the start of
				// each pass.
				bool needToProcessLayer			= true;
				bool nodeCanBeVerticallyAligned	= true;
				while ( needToProcessLayer && nodeCanBeVerticallyAligned )
				{
					needToProcessLayer			= false;
					nodeCanBeVerticallyAligned	= false;

					for ( int counter2 = 0; counter2 < graphLayer.Count; counter2++ )
					{
						GraphNode graphNode = graphLayer[ counter2 ];
						if ( graphNode.Element == null )
							continue;

						// Nodes without outgoing connections have nothing to align with.
						if ( graphNode.OutgoingConnections.Count == 0 )
							continue;

						// The interval from an earlier pass is dropped first and written again
						// only if this node passes the contiguity test, so a chain walk from below
						// cannot use an outdated interval.
						if ( layoutSpace.Contains( graphNode.ID ) )
							layoutSpace.Remove( graphNode.ID );

						// The scan collects the node's real targets on one later layer.
						// nextGraphLayer is that layer, min/maxConnectionIndex bound the targets'
						// positions in it and targetNodesCount counts the accepted targets.
						GraphLayer		nextGraphLayer		= null;
						bool			possibleAlignment	= true;
						int				minConnectionIndex	= int.MaxValue;
						int				maxConnectionIndex	= int.MinValue;
						int				targetNodesCount	= 0;
						for ( int counter3 = 0; counter3 < graphNode.OutgoingConnections.Count; counter3++ )
						{
							// A connector that crosses layers starts at a dummy. The chain is
							// followed while each dummy has exactly one outgoing connection; if it
							// does not end on a real element, the node is not aligned at all.
							GraphNode neighbourGraphNode = graphNode.OutgoingConnections[ counter3 ];
							if ( neighbourGraphNode.Element == null )
							{
								while ( dummyNodes.Contains( neighbourGraphNode ) )
								{
									if ( neighbourGraphNode.OutgoingConnections.Count != 1 )
										break;

									neighbourGraphNode = neighbourGraphNode.OutgoingConnections[ 0 ];
								}

								if ( neighbourGraphNode.Element == null )
								{
									possibleAlignment = false;
									break;
								}
							}

							// A target on an earlier layer blocks alignment. A target on the same
							// layer is ignored only when AllowConnectedElementsOnSameLayer is set;
							// otherwise it blocks too.
							int neighbourLayer = ( int )nodesToLayers[ neighbourGraphNode ];
							if ( neighbourLayer <= counter1 )
							{
								if ( AllowConnectedElementsOnSameLayer && neighbourLayer == counter1 )
									continue;

								possibleAlignment = false;
								break;
							}

                            // The first accepted target fixes the layer to align to; targets
                            // landing on other layers are ignored rather than rejected.
                            if ( nextGraphLayer == null )
                            {
                                nextGraphLayer = layers[ neighbourLayer ];
                            }
                            else if ( nextGraphLayer != layers[ neighbourLayer ] )
                                continue;

							// Counts the target's predecessors on earlier layers; with more than
							// one, the target is shared and is not pulled toward this node.
							int nodeIncomingCount = 0;
							foreach ( GraphNode node in neighbourGraphNode.IncomingConnections )
								if ( ( int )nodesToLayers[ node ] < neighbourLayer )
									nodeIncomingCount++;

							if ( nodeIncomingCount > 1 )
							{
								// A shared target met after accepted ones aborts the node. A
								// shared target met first is skipped, and nextGraphLayer is
								// cleared so a later target may choose the layer again.
								if ( targetNodesCount > 0 )
								{
									possibleAlignment = false;
									break;
								}

								nextGraphLayer = null;
								continue;
							}

							// Only the targets' positions in the already ordered layer matter for
							// the contiguity test below.
							int connectionIndex = nextGraphLayer.IndexOf( neighbourGraphNode );
							minConnectionIndex = Math.Min( minConnectionIndex, connectionIndex );
							maxConnectionIndex = Math.Max( maxConnectionIndex, connectionIndex );

							targetNodesCount++;
						}

						// Alignment needs the accepted targets to sit next to each other.
						// Positions 2, 3 and 4 give 4 - 2 == 3 - 1 and pass; positions 2 and 4
						// give 2 != 1 and fail.
						if ( possibleAlignment && maxConnectionIndex - minConnectionIndex == targetNodesCount - 1 )
						{
							Point2D nodeLocation	= ( layoutDirection == LayoutDirection.LeftToRight || layoutDirection == LayoutDirection.RightToLeft ? ( Point2D )result[ graphNode.ID ] : ( Point2D )result[ graphNode.ID ] );
							// Only the coordinate along the layer axis changes in this pass: Y for
							// left-to-right and right-to-left, X otherwise.
							MeasurementUnit nodeLocationOnAxis		= ( layoutDirection == LayoutDirection.LeftToRight || layoutDirection == LayoutDirection.RightToLeft ? nodeLocation.Y : nodeLocation.X );

							// The node's own free interval: Width is the lowest and Height the
							// highest allowed center position. MinValue and MaxValue mean there is
							// no neighbour on that side.
							Size2D availableSpaceForMovingNode	= new Size2D( MeasurementUnit.MinValue, MeasurementUnit.MaxValue );
							int currentLeftNodeIndex			= graphLayer.IndexOf( graphNode ) - 1;
							while ( currentLeftNodeIndex >= 0 )
							{
								GraphNode leftGraphNode	= graphLayer[ currentLeftNodeIndex ];
								// The nearest real neighbour with a non-empty width bounds the
								// move; dummies and zero-width nodes are passed over.
								if ( leftGraphNode.Element != null && !GetNodeBounds( leftGraphNode ).Width.IsEmpty )
								{
									Point2D leftNodeLocation = ( Point2D )result[ leftGraphNode.ID ];
									// The lower bound keeps one distance gap between the two
									// boxes. Example: neighbour center 100, neighbour width 40,
									// distance 20 and own width 60 give 100 + 20 + 20 + 30 = 170.
									availableSpaceForMovingNode.Width	= ( updownDirection ? leftNodeLocation.X + GetNodeBounds( leftGraphNode ).Width / 2 + distance.Width + GetNodeBounds( graphNode ).Width / 2 : leftNodeLocation.Y + GetNodeBounds( leftGraphNode ).Height / 2 + distance.Height + GetNodeBounds( graphNode ).Height / 2 );
									break;
								}

								currentLeftNodeIndex--;
							}

							int currentRightNodeIndex	= graphLayer.IndexOf( graphNode ) + 1;
							while ( currentRightNodeIndex < graphLayer.Count )
							{
								GraphNode rightGraphNode = graphLayer[ currentRightNodeIndex ];
								if ( rightGraphNode.Element != null && !GetNodeBounds( rightGraphNode ).Width.IsEmpty )
								{
									Point2D rightNodeLocation = ( Point2D )result[ rightGraphNode.ID ];
									// Mirror of the left bound: the right neighbour's leading
									// edge, minus one gap, minus half this node's size.
									availableSpaceForMovingNode.Height	= ( updownDirection ? rightNodeLocation.X - GetNodeBounds( rightGraphNode ).Width / 2 - distance.Width - GetNodeBounds( graphNode ).Width / 2 : rightNodeLocation.Y - GetNodeBounds( rightGraphNode ).Height / 2 - distance.Height - GetNodeBounds( graphNode ).Height / 2 );
									break;
								}

								currentRightNodeIndex++;
							}
							
							// Stored before any move, so nodes in later layers can test whether
							// this node can follow a shift made further down its chain.
							layoutSpace[ graphNode.ID ]			= availableSpaceForMovingNode;

							// The free interval for the target block in nextGraphLayer, taken from
							// the nearest real nodes outside the block plus one gap.
							// alignmentSpace holds the block's own leading and trailing edges.
							Size2D updatedAvailableSpaceForMovingNode	= new Size2D( MeasurementUnit.MinValue, MeasurementUnit.MaxValue );
								
							Size2D alignmentSpace				= Size2D.Empty;
							int leftNodeIndex					= minConnectionIndex - 1;
							GraphNode topGraphNode				= nextGraphLayer[ minConnectionIndex ];
							alignmentSpace.Width				= ( updownDirection ? ( ( Point2D )result[ topGraphNode.ID ] ).X - GetNodeBounds( topGraphNode ).Width / 2 : ( ( Point2D )result[ topGraphNode.ID ] ).Y - GetNodeBounds( topGraphNode ).Height / 2 );
							while ( leftNodeIndex >= 0 )
							{
								GraphNode leftGraphNode = nextGraphLayer[ leftNodeIndex ];
								if ( leftGraphNode.Element != null && !GetNodeBounds( leftGraphNode ).Width.IsEmpty )
								{
									updatedAvailableSpaceForMovingNode.Width	= ( updownDirection ? ( ( Point2D )result[ leftGraphNode.ID ] ).X + GetNodeBounds( leftGraphNode ).Width / 2 + distance.Width : ( ( Point2D )result[ leftGraphNode.ID ] ).Y + GetNodeBounds( leftGraphNode ).Height / 2 + distance.Height );
									break;
								}

								leftNodeIndex--;
							}

							int rightNodeIndex	= maxConnectionIndex + 1;
							GraphNode bottomGraphNode	= nextGraphLayer[ maxConnectionIndex ];
							alignmentSpace.Height	= ( updownDirection ? ( ( Point2D )result[ bottomGraphNode.ID ] ).X + GetNodeBounds( bottomGraphNode ).Width / 2 : ( ( Point2D )result[ bottomGraphNode.ID ] ).Y + GetNodeBounds( bottomGraphNode ).Height / 2 );
							while ( rightNodeIndex < nextGraphLayer.Count )
							{
								GraphNode rightGraphNode = nextGraphLayer[ rightNodeIndex ];
								if ( rightGraphNode.Element != null && !GetNodeBounds( rightGraphNode ).Width.IsEmpty )
								{
									updatedAvailableSpaceForMovingNode.Height = ( updownDirection ? ( ( Point2D )result[ rightGraphNode.ID ] ).X - GetNodeBounds( rightGraphNode ).Width / 2 - distance.Width : ( ( Point2D )result[ rightGraphNode.ID ] ).Y - GetNodeBounds( rightGraphNode ).Height / 2 - distance.Height );
									break;
								}

								rightNodeIndex++;
							}

							// yy is the block's span and new_z its center, the point the node must
							// reach for straight connectors. Example: block edges 200 and 300 give
							// yy 100 and new_z 250.
							MeasurementUnit yy			= alignmentSpace.Height - alignmentSpace.Width;
							MeasurementUnit new_z		= alignmentSpace.Width + yy / 2;

							// Shrinking the block's edge limits by half its span turns them into
							// limits for the block's center; an unbounded side stays unbounded.
							// Example: a left neighbour ending at 150 with distance 20 limits the
							// edge to 170, and with yy 100 the center to 220.
							if ( updatedAvailableSpaceForMovingNode.Width != MeasurementUnit.MinValue )
								updatedAvailableSpaceForMovingNode.Width	+= yy / 2;

							if ( updatedAvailableSpaceForMovingNode.Height != MeasurementUnit.MaxValue )
								updatedAvailableSpaceForMovingNode.Height	-= yy / 2;

							// Nothing happens when the node already sits at the block center.
							if ( nodeLocationOnAxis != new_z )
							{
								// Intersection of the node's interval and the block-center
								// interval, in the same lower/upper form; a lower bound above the
								// upper bound means the two cannot meet.
								Size2D newPossibleSpace = new Size2D( availableSpaceForMovingNode.Width > updatedAvailableSpaceForMovingNode.Width ? availableSpaceForMovingNode.Width : updatedAvailableSpaceForMovingNode.Width, availableSpaceForMovingNode.Height < updatedAvailableSpaceForMovingNode.Height ? availableSpaceForMovingNode.Height : updatedAvailableSpaceForMovingNode.Height );

								bool canAlignVertically			= false;
								bool canAlignHorizontally		= false;
								MeasurementUnit newLocation					= MeasurementUnit.Empty;

								// When they can meet, both kinds of move are allowed, and the
								// target point is picked in this order: the block center, else the
								// node's current place, else the middle of the common interval.
								if ( newPossibleSpace.Width <= newPossibleSpace.Height )
								{										
									canAlignVertically	= true;
									canAlignHorizontally	= true;

									// We start from node's location.
									if ( newPossibleSpace.Width <= new_z && newPossibleSpace.Height >= new_z )
									{
										newLocation			= new_z;
									} 
									// We have to include graph structure.
									else if ( newPossibleSpace.Width <= nodeLocationOnAxis && newPossibleSpace.Height >= nodeLocationOnAxis )
									{
										newLocation			= nodeLocationOnAxis; 
									}
									// We can center node according to the free space.
									else
									{
										newLocation			= newPossibleSpace.Width + ( newPossibleSpace.Height - newPossibleSpace.Width ) / 2;
									}
								}
								else
								{
									// Without a common interval the two can only move toward each
									// other, and the layer is marked as not fully aligned.
									nodeCanBeVerticallyAligned	= true;

									// Aligning that part of route where it is possible.
									if ( updatedAvailableSpaceForMovingNode.Width != updatedAvailableSpaceForMovingNode.Height )
									{
										// If the block has room to move, it is shifted to
										// whichever of its center limits lies nearer the node's
										// interval, and the node stays put.
										canAlignHorizontally	= true;
										canAlignVertically		= false;
										if ( updatedAvailableSpaceForMovingNode.Height < availableSpaceForMovingNode.Width )
											newLocation					= updatedAvailableSpaceForMovingNode.Height;
										else
											newLocation					= updatedAvailableSpaceForMovingNode.Width;
									}
									else if ( availableSpaceForMovingNode.Width != availableSpaceForMovingNode.Height )
									{
										// Otherwise, if the node has room, it moves to the end of
										// its own interval nearest the block. When neither
										// interval has room, both flags stay false and the node
										// falls through to the no-alignment branch.
										canAlignHorizontally	= false;
										canAlignVertically		= true;

										if ( availableSpaceForMovingNode.Height < updatedAvailableSpaceForMovingNode.Width )
											newLocation					= availableSpaceForMovingNode.Height;
										else
											newLocation					= availableSpaceForMovingNode.Width;
									}
								}

								// delta is how far the node itself would move; a block-only move
								// leaves the node where it is and uses newLocation - new_z
								// instead.
								MeasurementUnit delta = newLocation - nodeLocationOnAxis;

								// Collects the real upstream nodes that must shift by delta so
								// that the incoming connectors stay straight as well.
								ArrayList reassignConnectorsLayers	= new ArrayList();

								if ( canAlignVertically && !delta.IsEmpty )
								{
									GraphNode currentConnectorToUpdate				= graphNode;
									int currentConnectorLayer						= counter1;

									// Walks upstream along single-incoming chains. It stops at a
									// node with several predecessors, at a predecessor on the same
									// layer, or at a predecessor that fans out to more than one
									// node on the current layer.
									while ( currentConnectorToUpdate.IncomingConnections.Count == 1 )
									{
										GraphNode sourceIncomingGraphNode			= currentConnectorToUpdate.IncomingConnections[ 0 ];
										int sourceLayerIndex						= ( int )nodesToLayers[ sourceIncomingGraphNode ];
										if ( currentConnectorLayer == sourceLayerIndex )
											break;

										int targetSourceNodesCount = 0;
												
										// Check for split.
										for ( int counter4 = 0; counter4 < sourceIncomingGraphNode.OutgoingConnections.Count; counter4++ )
										{
											GraphNode targetSourceIncomingGraphNode = sourceIncomingGraphNode.OutgoingConnections[ counter4 ];
											while ( targetSourceIncomingGraphNode != null && ( targetSourceIncomingGraphNode.Element == null && dummyNodes.Contains( targetSourceIncomingGraphNode ) ) )
												targetSourceIncomingGraphNode = targetSourceIncomingGraphNode.OutgoingConnections[ 0 ];

											// Dummies are passed through their first outgoing
											// connection, so the fan-out check compares the layers
											// of real targets.
											if ( ( int )nodesToLayers [ targetSourceIncomingGraphNode ] == currentConnectorLayer )
												targetSourceNodesCount++;
										}

										// On a fan-out the walk ends without failing, and the
										// nodes collected so far still move.
										if ( targetSourceNodesCount > 1 )
											break;

										currentConnectorToUpdate							= sourceIncomingGraphNode;
										currentConnectorLayer								= sourceLayerIndex;
										// Dummies on the chain are walked through but never
										// collected, so they are not moved; any other element-less
										// node stops vertical alignment.
										if ( currentConnectorToUpdate.Element == null )
										{
											if ( dummyNodes.Contains( currentConnectorToUpdate ) )
												continue;
											canAlignVertically					= false;
											break;
										}

										// A predecessor without a recorded interval was not
										// evaluated in this run or did not qualify, so its room is
										// unknown and vertical alignment is abandoned.
										if ( !layoutSpace.Contains( currentConnectorToUpdate.ID ) )
										{
											canAlignVertically					= false;
											break;
										}

										Size2D currentConnectorAvailableSpace	= ( Size2D )layoutSpace[ currentConnectorToUpdate.ID ];
										Point2D currentConnectorLocation		= ( Point2D )result[ currentConnectorToUpdate.ID ];

										// The shifted position must stay inside the predecessor's
										// stored interval: positive moves are checked against its
										// upper bound, negative ones against its lower bound.
										if ( delta > MeasurementUnit.Empty )
										{
											if ( updownDirection && currentConnectorLocation.X + delta <= currentConnectorAvailableSpace.Height || !updownDirection && currentConnectorLocation.Y + delta <= currentConnectorAvailableSpace.Height )
											{
												reassignConnectorsLayers.Add( currentConnectorToUpdate );
											}
											else
											{
												canAlignVertically					= false;
												break;
											}
										}
										else
										{
											if ( updownDirection && currentConnectorLocation.X + delta >= currentConnectorAvailableSpace.Width || !updownDirection && currentConnectorLocation.Y + delta >= currentConnectorAvailableSpace.Width )
												reassignConnectorsLayers.Add( currentConnectorToUpdate );
											else
											{
												canAlignVertically					= false;
												break;
											}
										}
									}

									// If the chain cannot follow, the node may still keep its
									// place when that lies inside the common interval; then only
									// the block moves.
									if ( !canAlignVertically && newPossibleSpace.Width <= nodeLocationOnAxis && newPossibleSpace.Height >= nodeLocationOnAxis )
									{
										newLocation		= nodeLocationOnAxis;
										delta			= MeasurementUnit.Empty;

										canAlignHorizontally		= true;
									}
								}

								// Moves are applied only when one of the two alignments survived.
								// Every move sets needToProcessLayer and wereChanges, and puts
								// back on the queue the layers whose geometry changed.
								if ( canAlignVertically || canAlignHorizontally )
								{
									// Aligning
									if ( canAlignVertically && !delta.IsEmpty )
									{
										needToProcessLayer			= true;
										wereChanges					= true;

										Point2D newLocationValue	= ( Point2D )result[ graphNode.ID ];
										if ( layoutDirection == LayoutDirection.LeftToRight || layoutDirection == LayoutDirection.RightToLeft )
											newLocationValue.Y	= newLocation;							
										else
											newLocationValue.X	= newLocation;
								
										result[ graphNode.ID ] = newLocationValue;

										// Upstream nodes shift by the same delta, and their layers
										// go back on the queue so their own predecessors can be
										// aligned again.
										foreach ( GraphNode connectedGraphNode in reassignConnectorsLayers )
										{
											Point2D connectedGraphNodeLocation = ( Point2D )result[ connectedGraphNode.ID ];
											if ( layoutDirection == LayoutDirection.LeftToRight || layoutDirection == LayoutDirection.RightToLeft )
												connectedGraphNodeLocation.Y	+= delta;
											else
												connectedGraphNodeLocation.X	+= delta;
									
											result[ connectedGraphNode.ID ]		= connectedGraphNodeLocation;

											int targetLayerIndex				= ( int )nodesToLayers[ connectedGraphNode ];
											GraphLayer targetLayer				= layers[ targetLayerIndex ];

											if ( !layerStack.Contains( targetLayer ) )
												layerStack.Add( targetLayer );
										}

										// If no upstream node moved, the layers of the node's real
										// predecessors are queued instead, following dummies back
										// through their first incoming connection.
										if ( reassignConnectorsLayers.Count == 0 )
										{
											for ( int counter4 = 0; counter4 < graphNode.IncomingConnections.Count; counter4++ )
											{
												GraphNode targetSourceIncomingGraphNode = graphNode.IncomingConnections[ counter4 ];
												while ( targetSourceIncomingGraphNode != null && ( targetSourceIncomingGraphNode.Element == null && dummyNodes.Contains( targetSourceIncomingGraphNode ) ) )
													targetSourceIncomingGraphNode = targetSourceIncomingGraphNode.IncomingConnections[ 0 ];

												if ( targetSourceIncomingGraphNode != null )
												{
													int targetLayerIndex			= ( int )nodesToLayers[ targetSourceIncomingGraphNode ];
													GraphLayer targetLayer			= layers[ targetLayerIndex ];

													if ( !layerStack.Contains( targetLayer ) )
														layerStack.Add( targetLayer );
												}
											}
										}
									}
									
									if ( canAlignHorizontally )
									{
										// The target block shifts by the distance between the
										// chosen point and its current center; every node in the
										// index range moves by the same amount, so their spacing
										// is kept.
										MeasurementUnit deltaX = newLocation - new_z;
										if ( !deltaX.IsEmpty )
										{
											needToProcessLayer = true;
											wereChanges		   = true;

											for ( int counter4 = minConnectionIndex; counter4 <= maxConnectionIndex; counter4++ )
											{
												GraphNode targetGraphNode	= nextGraphLayer[ counter4 ];
												Point2D targetGraphNodeLocation	= ( Point2D )result[ targetGraphNode.ID ];
												if ( layoutDirection == LayoutDirection.LeftToRight || layoutDirection == LayoutDirection.RightToLeft )
													targetGraphNodeLocation.Y	+= deltaX;
												else
													targetGraphNodeLocation.X	+= deltaX;

												result[ targetGraphNode.ID ]	= targetGraphNodeLocation;
											}

											int targetIndex	= ( int )nodesToLayers[ nextGraphLayer[ minConnectionIndex ] ];
											// The target layer is queued so its own successors can
											// be aligned, unless it is the last layer, which has
											// nothing after it.
											if ( targetIndex != layers.Count - 1 )
											{
												GraphLayer targetLayer	= layers[ targetIndex ];
												if ( !layerStack.Contains( targetLayer ) )
													layerStack.Add( targetLayer );
											}
										}
									}
								}
								else
								{
									// No move was possible; this flag lets the layer stay queued
									// after the pass.
									nodeCanBeVerticallyAligned = true;
								}
							}
						}
					}
				}

				// A layer leaves the queue when no node in its last pass was blocked, or when the
				// queue size has not changed since the previous sweep.
				if ( !nodeCanBeVerticallyAligned )
					layerStack.Remove( graphLayer );
				else if ( previousLayerStackCount == layerStack.Count )
					layerStack.Remove( graphLayer );

				// At the end of a sweep, a non-empty queue restarts from layer 0 (counter1 becomes
				// 0 after the increment). If the queue size is unchanged and something moved, the
				// current locations are returned at once; an empty queue lets the loop end.
				if ( counter1 == layers.Count - 2 && layerStack.Count > 0 )
				{
					counter1					= -1;
					if ( previousLayerStackCount == layerStack.Count && wereChanges )
						return result;

					previousLayerStackCount		= layerStack.Count;
					wereChanges					= false;
				}
			}
			return result;
		}
			
		//-----------------------------------------------------------------------------------------------------------
		// CloneInternals.
		/// <summary>
		///		Copy properties to cloned object.
		/// </summary>
		protected override void CloneInternals( ILayoutEngine shallowCopy )
		{
			// Assigns through the property, so the copy raises change events and marks its
			// connections for validation when its own value differs.
			base.CloneInternals( shallowCopy );
			if ( shallowCopy is LayeredGraphLayoutEngine )
			{
				LayeredGraphLayoutEngine cloned = shallowCopy as LayeredGraphLayoutEngine;
				cloned.AllowConnectedElementsOnSameLayer = AllowConnectedElementsOnSameLayer;
			}
		}

		//---------------------------------------------------------------------------------------------------------
		// ConvertToAcyclicGraph.
		/// <summary>
		///		Convert a graph to the acyclic one.
		/// </summary>
		/// <param name="graph">Graph</param>
		/// <param name="reversedEdges">Reversed Edges</param>
		/// <param name="removedDirectCycleEdges">Removed Direct Cycle Edges</param>
		protected virtual void ConvertToAcyclicGraph( Graph graph, out GraphEdgeCollection reversedEdges, out GraphEdgeCollection removedDirectCycleEdges )
		{
			// 1. Determining the final set of lines moving between layers.
			graph.ConvertToAcyclicGraph( out reversedEdges, out removedDirectCycleEdges );
		}

		//-----------------------------------------------------------------------------------------------------------
		// Deserialize.
		/// <summary>
		///		Deserialize object using given archive.
		/// </summary>
		/// <param name="archive">An archive</param>
		[Description( "Deserializes the object using the given archive." )]	
		public override void Deserialize( StructuredDeserializationArchive archive )
		{
			// Reads in the order Serialize writes: base data, version stamp, then the flag. The
			// field is set directly, so no change events fire and NeedToValidateConnections is not
			// raised.
			base.Deserialize( archive );
			archive.ReadVersion( 1, 0, 0, 0 );
			allowConnectedElementsOnSameLayer = archive.ReadBoolean();
		}
		
		//-----------------------------------------------------------------------------------------------------------
		// OnInitializeLayout.
		/// <summary>
		///		Raises the <see cref="InitializeLayout"/> event.
		/// </summary>
		/// <param name="e">An <see cref="InitializeLayeredGraphLayoutEventArgs"/> containing the event data.</param>
		protected virtual void OnInitializeLayout( InitializeLayeredGraphLayoutEventArgs e )
		{
			if ( InitializeLayout != null )
				InitializeLayout( this, e );
		}

		//---------------------------------------------------------------------------------------------------------
		// OnLayoutGraph.
		/// <summary>
		///		Layout the graph.
		/// </summary>
		protected override void OnLayoutGraph( Graph graph )
		{
			// No sense to layout only one node. All empty graphs are considered as one empty node.
			if ( graph.Count <= 1 )
				return;

			// We are going to modify nodes, so we clone the graph.
			graph = graph.Clone() as Graph;

			// 1. Determining the final set of lines moving between layers.
			GraphEdgeCollection reversedEdges;
			GraphEdgeCollection removedDirectCycleEdges;
			// Steps 1 to 4 run on the clone and each uses the previous step's output.
			// reversedEdges and removedDirectCycleEdges must survive to the end for RestoreGraph
			// and for connection validation.
			ConvertToAcyclicGraph( graph, out reversedEdges, out removedDirectCycleEdges );

			// 2. Determining a layer assignment for nodes.
			GraphEdgeCollection replacedEdges;
			// Layer indices from this collection are reused after RestoreGraph to tell same-layer
			// connections apart.
			GraphLayerCollection layers = AssignLayers( graph );

			// Raise InitializeLayout event.
			RaiseInitializeLayoutEvent( graph, layers );

			// 3. Ordering each layer.
			GraphNodeCollection dummyNodes = OptimizeGraphLayering( graph, layers, out replacedEdges );

			// 4. Assigning coordinates to nodes using minimum distance.
			Hashtable nodesLocation = CalculateLayeredNodesLocation( graph, layers, dummyNodes, LayoutDirection, RecommendedDistance );

			// Restore "dummy" nodes and all modified edges.
			RestoreGraph( graph, reversedEdges, removedDirectCycleEdges, dummyNodes, replacedEdges );

			// Raise FinalizeLayout event.
			RaiseFinalizeLayoutEvent( graph, nodesLocation );

			// Move elements.
			foreach ( GraphNode graphNode in graph )
			{
				// Only nodes that received a location and carry an element are moved, which leaves
				// out dummy nodes.
				if ( nodesLocation.Contains( graphNode.ID ) && graphNode.Element != null )
				{
					Point2D location = ( Point2D )nodesLocation[ graphNode.ID ];
					// Locations are in the engine's container; an element in another container
					// gets them converted through world coordinates first.
					if ( graphNode.Element.Container != Container )
					{
						location = Container.ContainerToWorld( location );
						location = CoordinateConverter.WorldToContainer( graphNode.Element, location );
					}
					graphNode.Element.Location = location;
				}
			}

			// Validate all connections if needed.
			if ( NeedToValidateConnections )
			{
				// Maps every layered node to its layer index so each edge can be tested for lying
				// within a single layer.
				Hashtable layersMap = new Hashtable();
				for ( int counter = 0; counter < layers.Count; counter++ )
					foreach ( GraphNode node in layers[ counter ] )
						layersMap[ node ] = counter;

				foreach ( GraphNode source in graph )
				{
					foreach ( GraphNode sink in source.OutgoingConnections )
					{
						GraphEdge edge = graph.GetEdge( source, sink );
						// The reversed and direct-cycle flags come from step 1, so connectors of
						// edges that were flipped or removed can be routed as back edges.
						if ( ValidateConnections || edge.Element == null )
							ValidateAndFixConnection( source, sink, layers, LayoutDirection, reversedEdges.Contains( edge ), removedDirectCycleEdges.Contains( edge ), ( int )layersMap[ source ] == ( int )layersMap[ sink ] );
					}
				}
			}

			graph.Dispose();
		}

		//-----------------------------------------------------------------------------------------------------------
		// OptimizeGraphLayering.
		/// <summary>
		///		Optimize graph layers.
		/// </summary>
		/// <param name="graph">Graph</param>
		/// <param name="layers">Layers</param>
		/// <returns>A collection of dummy nodes</returns>
		protected virtual GraphNodeCollection OptimizeGraphLayering( Graph graph, GraphLayerCollection layers, out GraphEdgeCollection replacedEdges )
		{
			// Dummy nodes are inserted before crossings are reduced, and together with the
			// replaced edges they are handed back so RestoreGraph can undo the insertion.
			GraphNodeCollection dummyNodes = graph.ConvertToProperLayeredGraph( layers, out replacedEdges );
			graph.ReduceEdgeCrossings( layers );
			return dummyNodes;
		}

		//-----------------------------------------------------------------------------------------------------------
		// RaiseInitializeLayout.
		/// <summary>
		///		Raises the <see cref="InitializeLayout"/> event.
		/// </summary>
		/// <param name="graph">Graph</param>
		/// <param name="layers">Layers</param>
		protected void RaiseInitializeLayoutEvent( Graph graph, GraphLayerCollection layers )
		{
			// Raised after layer assignment but before dummy insertion and ordering, so handlers
			// see the layers as AssignLayers produced them.
			InitializeLayeredGraphLayoutEventArgs e = new InitializeLayeredGraphLayoutEventArgs( graph, layers );
			OnInitializeLayout( e );
		}

		//-----------------------------------------------------------------------------------------------------------
		// Restoring Graph.
		/// <summary>
		///		Restore the source graph.
		/// </summary>
		/// <param name="graph">A graph.</param>
		/// <param name="reversedEdges">Reversed Edges</param>
		/// <param name="removedDirectCycleEdges">Removed Direct Cycle Edges</param>
		/// <param name="dummyNodes">Dummy Nodes</param>
		/// <param name="replacedEdges">Replaced Edges</param>
		protected virtual void RestoreGraph( Graph graph, GraphEdgeCollection reversedEdges, GraphEdgeCollection removedDirectCycleEdges, GraphNodeCollection dummyNodes, GraphEdgeCollection replacedEdges )
		{
			// Dummy nodes are removed first, then the edges they replaced and the direct-cycle
			// edges are added back. Reversed edges stay flipped, which is why OnLayoutGraph passes
			// a reversed flag to ValidateAndFixConnection.
			foreach ( GraphNode node in dummyNodes )
				graph.RemoveNodeID( node.ID );

			foreach ( GraphEdge edge in replacedEdges )
				graph.AddEdge( edge );

			foreach ( GraphEdge edge in removedDirectCycleEdges )
				graph.AddEdge( edge );
		}

		//-----------------------------------------------------------------------------------------------------------
		// Serialize.
		/// <summary>
		///		Serialize object using given archive.
		/// </summary>
		/// <param name="archive">An archive</param>
		[Description( "Serializes the object using the given archive." )]	
		public override void Serialize( StructuredSerializationArchive archive )
		{
			// The write order must match Deserialize exactly.
			base.Serialize( archive );
			archive.WriteVersion( 1, 0, 0, 0 );
			archive.Write( allowConnectedElementsOnSameLayer );
		}

		//-----------------------------------------------------------------------------------------------------------
		// ValidateAndFixConnection.
		/// <summary>
		///		Validate and fix connection.
		/// </summary>
		/// <param name="source">Source node</param>
		/// <param name="sink">Sink node</param>
		/// <param name="layers">Layers</param>
		/// <param name="layoutDirection">Absolute connector direction</param>
		/// <param name="reversed">True if connection was reversed</param>
		/// <param name="directCycle">True if connection caused direct cycle</param>
		/// <param name="onSameLayer">True if connection connectors on the same layer and it is necessary</param>
		protected virtual void ValidateAndFixConnection( GraphNode source, GraphNode sink, GraphLayerCollection layers, LayoutDirection layoutDirection, bool reversed, bool directCycle, bool onSameLayer )
		{
			// Re-glues one connector after layout. Edges whose element is not a connector are left
			// alone. For the others, both plug points are glued to points chosen from the layout
			// direction, the layer positions of the ends and which points are free; routing lines
			// are then set to reroute.
			IConnector connector = source.Graph.GetEdge( source, sink ).Element as IConnector;
			if ( connector == null )
				return;

			// The clone keeps reversed edges flipped, so swapping restores the connector's real
			// start and end before plug points are read.
			if ( reversed )
			{
				GraphNode swap	= sink;
				sink			= source;
				source			= swap;
			}

			// A plug already glued to some point decides the owner, so the connector stays on the
			// element it is attached to, even when that is not the node's own element.
			Element sourceOnwer			= source.Element;
			PlugPoint sourcePlugPoint	= connector.GetPlugPoint( PlugPointType.Start );
			if ( sourcePlugPoint.ConnectedTo != null )
				sourceOnwer = sourcePlugPoint.ConnectedTo.Owner;

			Element sinkOnwer			= sink.Element;
			PlugPoint sinkPlugPoint		= connector.GetPlugPoint( PlugPointType.End );
			if ( sinkPlugPoint.ConnectedTo != null )
				sinkOnwer = sinkPlugPoint.ConnectedTo.Owner;

			ConnectionPoint sourceConnectionPoint	= null;
			ConnectionPoint sinkConnectionPoint		= null;

			// Ends on the same layer just take the closest pair of points.
			if ( onSameLayer )
				ElementFunctionality.GetClosestConnectionPoints( sourceOnwer, sinkOnwer, sourcePlugPoint, sinkPlugPoint, out sourceConnectionPoint, out sinkConnectionPoint );
			else
			{
				ElementPointPositionType sourcePostion = ElementPointPositionType.MiddleCenter;
				ElementPointPositionType sinkPostion = ElementPointPositionType.MiddleCenter;

				// Across layers, a forward edge leaves from the side facing the next layer and
				// enters on the side facing back; reversed edges use the opposite sides. Example:
				// top-to-bottom gives the source BottomCenter and the sink TopCenter.
				if ( layoutDirection == LayoutDirection.LeftToRight )
				{
					sourcePostion	= ( reversed ? ElementPointPositionType.MiddleLeft : ElementPointPositionType.MiddleRight );
					sinkPostion		= ( reversed ? ElementPointPositionType.MiddleRight : ElementPointPositionType.MiddleLeft );
				}
				else if ( layoutDirection == LayoutDirection.TopToBottom )
				{
					sourcePostion	= ( reversed ? ElementPointPositionType.TopCenter : ElementPointPositionType.BottomCenter );
					sinkPostion		= ( reversed ? ElementPointPositionType.BottomCenter : ElementPointPositionType.TopCenter );
				}
				else if ( layoutDirection == LayoutDirection.RightToLeft )
				{
					sourcePostion	= ( reversed ? ElementPointPositionType.MiddleRight : ElementPointPositionType.MiddleLeft );
					sinkPostion		= ( reversed ? ElementPointPositionType.MiddleLeft : ElementPointPositionType.MiddleRight );
				}
				else if ( layoutDirection == LayoutDirection.BottomToTop )
				{
					sourcePostion	= ( reversed ? ElementPointPositionType.BottomCenter : ElementPointPositionType.TopCenter );
					sinkPostion		= ( reversed ? ElementPointPositionType.TopCenter : ElementPointPositionType.BottomCenter );
				}

				sourceConnectionPoint	= ElementFunctionality.GetClosestConnectionPoint( sourceOnwer, ConnectionPointType.Output, sourcePostion, sourcePlugPoint );
				sinkConnectionPoint		= ElementFunctionality.GetClosestConnectionPoint( sinkOnwer, ConnectionPointType.Input, sinkPostion, sinkPlugPoint );
			}

			// ValidatingConnection stays set while plugs are changed and is cleared at the end.
			ValidatingConnection	= true;
			// Back edges and direct cycles get their own side choice only when a routing engine
			// exists and the connector is an ElementRoutingLine; otherwise the points chosen above
			// are kept.
			if ( reversed || directCycle )
			{
				if ( Container.RoutingEngine != null && connector.Element is ElementRoutingLine )
				{
					bool updownDirection		= ( ( layoutDirection == LayoutDirection.TopToBottom ) || ( layoutDirection == LayoutDirection.BottomToTop ) );
					sourcePlugPoint.ConnectedTo = null;
					sinkPlugPoint.ConnectedTo = null;

					ElementPointPositionType sourcePosition = ElementPointPositionType.MiddleCenter;
					ElementPointPositionType sinkPosition = ElementPointPositionType.MiddleCenter;
					if ( !onSameLayer )
					{
						GraphLayer sourceLayer = null;
						GraphLayer sinkLayer = null;
						// Searches the layers for both ends and stops once both are found.
						foreach ( GraphLayer layer in layers )
						{
							if ( layer.Contains( source ) )
							{
								sourceLayer = layer;
								if ( sinkLayer != null )
									break;
							}
							else if ( layer.Contains( sink ) )
							{
								sinkLayer = layer;
								if ( sourceLayer != null )
									break;
							}
						}

						int sourceIndex		= sourceLayer.IndexOf( source );
						int sinkIndex		= sinkLayer.IndexOf( sink );

						// Sides are picked so the back edge runs around the outside. Ends that are
						// both first in their layers use the left side (vertical flow) or the top;
						// ends that are both last use the right or the bottom. Mixed first/last
						// ends use opposite outer sides.
						if ( sourceIndex == 0 && sinkIndex == 0 )
						{
							if ( updownDirection )	// Left
							{
								sourcePosition = ElementPointPositionType.MiddleLeft;
								sinkPosition   = ElementPointPositionType.MiddleLeft;
							}
							else	// Top
							{
								sourcePosition = ElementPointPositionType.TopCenter;
								sinkPosition   = ElementPointPositionType.TopCenter;
							}
						}
						else if ( sourceIndex == sourceLayer.Count - 1 && sinkIndex == sinkLayer.Count - 1 )
						{
							if ( updownDirection )	// Right
							{
								sourcePosition = ElementPointPositionType.MiddleRight;
								sinkPosition   = ElementPointPositionType.MiddleRight;
							}
							else	// Bottom
							{
								sourcePosition = ElementPointPositionType.BottomCenter;
								sinkPosition   = ElementPointPositionType.BottomCenter;
							}
						}
						else if ( sourceIndex == 0 && sinkIndex == sinkLayer.Count - 1 )
						{
							if ( updownDirection )
							{
								sourcePosition = ElementPointPositionType.MiddleLeft;
								sinkPosition   = ElementPointPositionType.MiddleRight;
							}
							else
							{
								sourcePosition = ElementPointPositionType.TopCenter;
								sinkPosition   = ElementPointPositionType.BottomCenter;
							}
						}
						else if ( sourceIndex == sourceLayer.Count - 1 && sinkIndex == 0 )
						{
							if ( updownDirection )
							{
								sourcePosition = ElementPointPositionType.MiddleRight;
								sinkPosition   = ElementPointPositionType.MiddleLeft;
							}
							else
							{
								sourcePosition = ElementPointPositionType.BottomCenter;
								sinkPosition   = ElementPointPositionType.TopCenter;
							}
						}
						else
						{
							// For ends inside their layers, centers are compared in the engine's
							// container coordinates, and both ends use the side on which the
							// source lies. A source at X 300 and a sink at X 100 in a vertical
							// flow both use MiddleRight.
							Point2D sourceLocation = sourceOnwer.Bounds.Center;
							Point2D sinkLocation = sinkOnwer.Bounds.Center;

							if ( sourceOnwer.Container != Container )
							{
								sourceLocation		= CoordinateConverter.ContainerToWorld( sourceOnwer, sourceLocation );
								sourceLocation		= Container.WorldToContainer( sourceLocation );
							}

							if ( sinkOnwer.Container != Container )
							{
								sinkLocation		= CoordinateConverter.ContainerToWorld( sinkOnwer, sinkLocation );
								sinkLocation		= Container.WorldToContainer( sinkLocation );
							}
							
							if ( updownDirection )
							{
								if ( sourceLocation.X > sinkLocation.X )
								{
									sourcePosition = ElementPointPositionType.MiddleRight;
									sinkPosition   = ElementPointPositionType.MiddleRight;
								}
								else
								{
									sourcePosition = ElementPointPositionType.MiddleLeft;
									sinkPosition   = ElementPointPositionType.MiddleLeft;
								}
							}
							else
							{
								if ( sourceLocation.Y > sinkLocation.Y )
								{
									sourcePosition = ElementPointPositionType.BottomCenter;
									sinkPosition   = ElementPointPositionType.BottomCenter;
								}
								else
								{
									sourcePosition = ElementPointPositionType.TopCenter;
									sinkPosition   = ElementPointPositionType.TopCenter;
								}
							}
						}
					}
					else
					{
						// On the same layer, both ends use the side facing the previous layer, for
						// example MiddleLeft for left-to-right.
						ElementPointPositionType sameLayerPosition = ElementPointPositionType.MiddleCenter;
						if ( layoutDirection == LayoutDirection.LeftToRight )
							sameLayerPosition = ElementPointPositionType.MiddleLeft;
						else if ( layoutDirection == LayoutDirection.TopToBottom )
							sameLayerPosition = ElementPointPositionType.TopCenter;
						else if ( layoutDirection == LayoutDirection.RightToLeft )
							sameLayerPosition = ElementPointPositionType.MiddleRight;
						else if ( layoutDirection == LayoutDirection.BottomToTop )
							sameLayerPosition = ElementPointPositionType.BottomCenter;

						sourcePosition	= sameLayerPosition;
						sinkPosition	= sameLayerPosition;
					}

					// Process source.
					ArrayList nonConnectedPoints = new ArrayList();
					ArrayList connectedTypePlugPointPoints = new ArrayList();
					// Candidate source points must accept output and allow gluing. Free points are
					// preferred, and points used only by other connectors' start plugs are kept as
					// a second choice.
					foreach ( ConnectionPoint cp in sourceOnwer.ConnectionPoints )
					{
						if ( ( cp.Type & ConnectionPointType.Output ) != ConnectionPointType.Output )
							continue;

						if ( !sourceOnwer.CanGlue( sourcePlugPoint, cp ) )
							continue;		//if overlappable...

						if ( cp.ConnectionsCount == 0 )
							nonConnectedPoints.Add( cp );
						else // Dirty... add connected Connectors...
						{
							bool onlyStart = true;

							foreach ( PlugPoint c in cp.Connections )
							{
								if ( c.Type == PlugPointType.End )
								{
									onlyStart = false;
									break;
								}
							}

							if ( onlyStart )
								connectedTypePlugPointPoints.Add( cp );
						}

					}
					
					// Location of the preferred position on the element.
					Point2D newLocation		= ElementPoint.CalculateLocationBasedOnPosition( sourceOnwer, sourcePosition );
					// Starting at MaxValue lets the first candidate win, so a point chosen earlier
					// in this method is kept only when there is no candidate at all.
					MeasurementUnit currentNearest = MeasurementUnit.MaxValue;
					foreach ( ConnectionPoint cp in nonConnectedPoints )
					{
						MeasurementUnit currentDistance = new Line( newLocation, cp.Location ).Length;
						if ( sourceConnectionPoint == null || currentDistance < currentNearest )
						{
							sourceConnectionPoint	= cp;
							currentNearest		= currentDistance;
						}
					}

					// Second choice: the nearest point whose existing connections are all start
					// plugs.
					if ( sourceConnectionPoint == null )
					{
						// Search minimum for Dirty
						foreach ( ConnectionPoint cp in connectedTypePlugPointPoints )
						{
							MeasurementUnit currentDistance = new Line( newLocation, cp.Location ).Length;
							if ( sourceConnectionPoint == null || currentDistance < currentNearest )
							{
								sourceConnectionPoint	= cp;
								currentNearest			= currentDistance;
							}
						}
					}

					// With no candidate and no earlier choice, GetClosestConnectionPoint decides.
					if ( sourceConnectionPoint == null )
					{
						sourceConnectionPoint = ElementFunctionality.GetClosestConnectionPoint( sourceOnwer, ConnectionPointType.Output, sourcePosition, sourcePlugPoint );
					}

					// Process sink.
					nonConnectedPoints = new ArrayList();
					connectedTypePlugPointPoints = new ArrayList();
					// The sink side mirrors the source: input points first, and as a second choice
					// points used only by end plugs.
					foreach ( ConnectionPoint cp in sinkOnwer.ConnectionPoints )
					{
						if ( ( cp.Type & ConnectionPointType.Input ) != ConnectionPointType.Input )
							continue;

						if ( !sinkOnwer.CanGlue( sinkPlugPoint, cp ) )
							continue; // if overlappable...

						if ( cp.ConnectionsCount == 0 )
							nonConnectedPoints.Add( cp );
						else // Dirty add connection points...
						{
							bool onlyZero = true;
							
							foreach ( PlugPoint c in cp.Connections )
							{
								if ( c.Type == PlugPointType.Start )
								{
									onlyZero = false;
									break;
								}
							}
							if ( onlyZero )
								connectedTypePlugPointPoints.Add( cp );
						}
					}

					// Location of the preferred position on the element.
					newLocation			= ElementPoint.CalculateLocationBasedOnPosition( sinkOnwer, sinkPosition );
					currentNearest = MeasurementUnit.MaxValue;
					foreach ( ConnectionPoint cp in nonConnectedPoints )
					{
						MeasurementUnit currentDistance = new Line( newLocation, cp.Location ).Length;
						if ( sinkConnectionPoint == null || currentDistance < currentNearest )
						{
							sinkConnectionPoint	= cp;
							currentNearest		= currentDistance;
						}
					}

					if ( sinkConnectionPoint == null )
					{
						// Search minimum for Dirty...
						foreach ( ConnectionPoint cp in connectedTypePlugPointPoints )
						{
							MeasurementUnit currentDistance = new Line( newLocation, cp.Location ).Length;
							if ( sinkConnectionPoint == null || currentDistance < currentNearest )
							{
								sinkConnectionPoint	= cp;
								currentNearest		= currentDistance;
							}
						}
					}


					if ( sinkConnectionPoint == null )
					{
						sinkConnectionPoint = ElementFunctionality.GetClosestConnectionPoint( sinkOnwer, ConnectionPointType.Input, sinkPosition, sinkPlugPoint );
					}
				}
			}

			// Both plugs are glued here on every path, including when the back-edge search changed
			// nothing.
			sourcePlugPoint.ConnectedTo = sourceConnectionPoint;
			sinkPlugPoint.ConnectedTo = sinkConnectionPoint;

			// Routing lines are flagged for automatic rerouting so their path follows the new end
			// points.
			if ( connector is ElementRoutingLine )
				( connector as ElementRoutingLine ).RerouteAutomatically = true;

			ValidatingConnection	= false;
		}
	}
}
