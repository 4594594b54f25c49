using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Generator;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// The spring layout engine class represents layout engine with at forces applied to graph nodes.
	/// This is one of the most common layout engines. It provides straight edges between nodes allowing viewer to easily see the structure of the relations that are in place between elements.
	/// </summary>
	public class SpringLayoutEngine : ForceDirectedLayoutEngineBase, ILayoutEngine
	{
		private Hashtable edgesStiffness;
		private MaxLimit iterationsLimit;
		private Hashtable nodesRepulsion;
		private float repulsion;
		private float stiffness;
		#region Spring layout events

		/// <summary>
		/// The Continue event, raised before commencing calculation of the forces on graph nodes.
		/// </summary>
		[Description("The Continue event, raised before commencing calculation of the forces on graph nodes.")]
		public event ContinueSpringLayoutEventHandler Continue;

		/// <summary>
		/// The InitializeLayout event, raised before commencing calculation of the location for graph nodes.
		/// </summary>
		[Description("The InitializeLayout event, raised before commencing calculation of the location for graph nodes.")]
		public event InitializeSpringLayoutEventHandler InitializeLayout;
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		public SpringLayoutEngine() : base()
		{
			this.stiffness = 1.0F;
			this.repulsion = 1.0F;
			this.iterationsLimit = MaxLimit.NoLimit;
			this.nodesRepulsion = new Hashtable();
			this.edgesStiffness = new Hashtable();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public SpringLayoutEngine(IElementContainer container) : base(container)
		{
			this.stiffness = 1.0F;
			this.repulsion = 1.0F;
			this.iterationsLimit = MaxLimit.NoLimit;
			this.nodesRepulsion = new Hashtable();
			this.edgesStiffness = new Hashtable();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected SpringLayoutEngine(StructuredDeserializationArchive archive) : base(archive)
		{
			this.stiffness = 1.0F;
			this.repulsion = 1.0F;
			this.iterationsLimit = MaxLimit.NoLimit;
			this.nodesRepulsion = new Hashtable();
			this.edgesStiffness = new Hashtable();
		}

		#region Spring layout protected methods

		/// <summary>
		/// Calculates attraction force between two graph nodes.
		/// </summary>
		/// <param name="node">First graph node.</param>
		/// <param name="edge">Graph edge connecting the nodes.</param>
		/// <param name="stiffness">Stiffness of the string spring representation that is created between given graph nodesAfterLayout.</param>
		/// <param name="distance">Distance between given graph nodesAfterLayout.</param>
		/// <param name="distanceBetweenBounds">Distance between bounds of the given graph nodesAfterLayout.</param>
		/// <param name="lengthBetweenBounds">Length between nodes.</param>
		/// <param name="desiredLengthBetweenBounds">Desired length between graph nodes.</param>
		/// <param name="unitType">Measurement unit type that is used.</param>
		protected virtual PointF CalculateAttractionForce(GraphNode node, GraphEdge edge, float stiffness, SizeF distance, SizeF distanceBetweenBounds, float lengthBetweenBounds, float desiredLengthBetweenBounds, MeasurementUnitType unitType)
		{
			// Attraction only pulls nodes together when the gap between their bounds is greater
			// than the desired length. Overlapping or close nodes get none.
			if(stiffness == 0.0F) return PointF.Empty;
			if(lengthBetweenBounds <= 0) return PointF.Empty;
			//use ideal node spacing
			if(desiredLengthBetweenBounds >= lengthBetweenBounds) return PointF.Empty;

			//calculate attraction force
			float force = (float)(stiffness * (Math.Pow((lengthBetweenBounds-desiredLengthBetweenBounds), 2) / Math.Pow(lengthBetweenBounds, 2)));
			PointF value = new PointF(force, force);
			value.X *= distanceBetweenBounds.Width / lengthBetweenBounds;
			value.Y *= distanceBetweenBounds.Height / lengthBetweenBounds;
			
			//make it negative 
			if(distance.Width > 0) value.X = -value.X;
			if(distance.Height > 0) value.Y = -value.Y;
			
			return value;
		}

		/// <summary>
		/// Calculates layout data between two given graph nodes.
		/// </summary>
		/// <param name="node1">First graph node.</param>
		/// <param name="node2">Second graph node.</param>
		/// <param name="location1">Location of the first graph node.</param>
		/// <param name="location2">Location of the second graph node.</param>
		/// <param name="desiredDistance">Desired distance between two graph nodes.</param>
		/// <param name="unitType">Measurement unit type that is used.</param>
		private SpringLayoutData CalculateLayoutData(GraphNode node1, GraphNode node2, PointF location1, PointF location2, SizeF desiredDistance, MeasurementUnitType unitType)
		{
			SpringLayoutData value = new SpringLayoutData();

			SizeF distance = new SizeF(location1.X - location2.X, location1.Y - location2.Y);
			SizeF lnodeSize = (node1.Element == null) ? SizeF.Empty : GetNodeSize(node1).ToSizeF(unitType);
			SizeF rnodeSize = (node2.Element == null) ? SizeF.Empty : GetNodeSize(node2).ToSizeF(unitType);
			SizeF distanceBetweenBounds = SizeF.Empty;
			
			// The gap is measured between the bounds: the centre distance minus half of each size.
			// A negative value means the boxes overlap on that axis.
			if(distance.Width < 0)
			{
				distanceBetweenBounds.Width = -distance.Width - (lnodeSize.Width + rnodeSize.Width)/2.0F;
			} 
			else
			{
				distanceBetweenBounds.Width = distance.Width - (lnodeSize.Width + rnodeSize.Width)/2.0F;
			}
			
			if(distance.Height < 0)
			{
				distanceBetweenBounds.Height = -distance.Height - (lnodeSize.Height + rnodeSize.Height)/2.0F;
			}
			else
			{
				distanceBetweenBounds.Height = distance.Height - (lnodeSize.Height + rnodeSize.Height)/2.0F;
			}
			
			float desiredLength = (desiredDistance.Width > desiredDistance.Height) ? desiredDistance.Width : desiredDistance.Height;
			float length = 0.0F;
			// When the boxes overlap on one axis only, the gap on the other axis is used alone,
			// and the overlapping axis adds no direction.
			if(distanceBetweenBounds.Width <= 0 && distanceBetweenBounds.Height > 0) 
			{
				length = distanceBetweenBounds.Height;
				distanceBetweenBounds.Width = 0.0F;
			}
			else if(distanceBetweenBounds.Height <= 0 && distanceBetweenBounds.Width > 0)
			{
				length = distanceBetweenBounds.Width;
				distanceBetweenBounds.Height = 0.0F;
			}
			else
			{
				length = (float)Math.Sqrt(distanceBetweenBounds.Width*distanceBetweenBounds.Width + distanceBetweenBounds.Height*distanceBetweenBounds.Height);
				// When the boxes overlap on both axes, a negative length marks the overlap, and
				// the direction is cleared. CalculateRepulsionForce turns this negative length
				// into a larger desired length.
				if(distanceBetweenBounds.Width < 0 && distanceBetweenBounds.Height < 0)
				{
					length = -length;
					distanceBetweenBounds.Width = 0;
					distanceBetweenBounds.Height = 0;
				}
			}
				
			value.Distance = distance;
			value.DistanceBetweenBounds = distanceBetweenBounds;
			value.LengthBetweenBounds = length;

			float lrepulsion = this.Repulsion;
			// A per-element "Repulsion" extended property overrides the engine value. A value that
			// cannot be converted falls back to the engine value. Either result is cached for the
			// run.
			if(!(this.nodesRepulsion.Contains(node1.ID)))
			{
				if(node1.Element != null && node1.Element.ExtendedProperties.HasPropertyValue("Repulsion"))
				{
					try
					{
						lrepulsion = (float)Convert.ToDouble(node1.Element.ExtendedProperties["Repulsion"]);
					}
					catch
					{}
				}
				this.nodesRepulsion[node1.ID] = lrepulsion;
			}
			else
			{
				lrepulsion = (float)this.nodesRepulsion[node1.ID];
			}
			
			float rrepulsion = this.Repulsion;
			if(!(this.nodesRepulsion.Contains(node2.ID)))
			{
				if(node2.Element != null && node2.Element.ExtendedProperties.HasPropertyValue("Repulsion"))
				{
					try
					{
						rrepulsion = (float)Convert.ToDouble(node2.Element.ExtendedProperties["Repulsion"]);
					}
					catch
					{}
				}
				this.nodesRepulsion[node2.ID] = rrepulsion;
			}
			else
			{
				rrepulsion = (float)this.nodesRepulsion[node2.ID];
			}
			
			//calculate repulsion force
			float nodesRepulsion = (lrepulsion + rrepulsion)/2.0F;
			PointF repulsionForce = CalculateRepulsionForce(node1, node2, nodesRepulsion, distance, distanceBetweenBounds, length, desiredLength, unitType);
			value.RepulsionForce = repulsionForce;

			// get graph instance
			Graph graph = node1.Graph;

			// find connection with given nodesAfterLayout
			GraphEdge edge = null;

			// The graph may store the edge in either direction, so both are checked.
			if(graph.HasEdge(node1, node2)) 
			{
				edge = graph.GetEdge(node1, node2);
			} 
			else if(graph.HasEdge(node2, node1)) 
			{
				edge = graph.GetEdge(node2, node1);
			}

			// calculate attraction force
			if(edge != null) 
			{
				float edgeStiffness = this.Stiffness;
				// A per-edge "Stiffness" extended property overrides the engine value, using the
				// same fallback and caching as repulsion.
				if(!(this.edgesStiffness.Contains(edge.ID)))
				{
					if(edge.Element != null && edge.Element.ExtendedProperties.HasPropertyValue("Stiffness"))
					{
						try
						{
							edgeStiffness = (float)Convert.ToDouble(edge.Element.ExtendedProperties["Stiffness"]);
						}
						catch
						{}
					}
					this.edgesStiffness[edge.ID] = edgeStiffness;
				}
				else
				{
					edgeStiffness = (float)this.edgesStiffness[edge.ID];
				}

                //calculate attraction force
                PointF attractionForce = CalculateAttractionForce(node1, edge, edgeStiffness, distance, distanceBetweenBounds, length, desiredLength, unitType);
                value.AttractionForce = attractionForce;
            }

			return value;
		}

		/// <summary>
		/// Calculates repulsion force between two graph nodes.
		/// </summary>
		/// <param name="node1">First graph node</param>
		/// <param name="node2">Second graph node.</param>
		/// <param name="repulsion">Repulsionn factor.</param>
		/// <param name="distance">Distance between given graph nodesAfterLayout.</param>
		/// <param name="distanceBetweenBounds">Distance between bounds of the given graph nodesAfterLayout.</param>
		/// <param name="lengthBetweenBounds">Length between nodes.</param>
		/// <param name="desiredLengthBetweenBounds">Desired length between graph nodes.</param>
		/// <param name="unitType">Measurement unit type that is used.</param>
		protected virtual PointF CalculateRepulsionForce(GraphNode node1, GraphNode node2, float repulsion, SizeF distance, SizeF distanceBetweenBounds, float lengthBetweenBounds, float desiredLengthBetweenBounds, MeasurementUnitType unitType)
		{
			if(repulsion == 0.0F) return PointF.Empty;
			// Overlap is turned into extra desired spacing: with desired 10 and length -4, desired
			// becomes 14 and length becomes 0, which gives the full force.
			if(lengthBetweenBounds < 0)
			{
				desiredLengthBetweenBounds -= lengthBetweenBounds;
				lengthBetweenBounds = 0;
			}

			
			//calculate repulsion force
			if(desiredLengthBetweenBounds <= 0) return PointF.Empty;
			float force = repulsion;
			// Beyond the desired length the force falls off as the inverse square. Below it, the
			// force rises from 0.25 * repulsion up to repulsion at contact. Example: with length
			// equal to desired, both branches give 0.25 * repulsion.
			if(lengthBetweenBounds >= desiredLengthBetweenBounds)
			{
				force *= (float)(0.25 * Math.Pow(desiredLengthBetweenBounds, 2) / Math.Pow(lengthBetweenBounds, 2));
			}
			else
			{
				force *= (float)(1 - 0.75 * Math.Pow(lengthBetweenBounds, 2) / Math.Pow(desiredLengthBetweenBounds, 2));
			}
			
			PointF value = new PointF(force, force);
			
			// At zero length the direction is undefined. Both components keep the full force, and
			// their signs come from distance alone.
			if(lengthBetweenBounds != 0)
			{
				value.X *= distanceBetweenBounds.Width / lengthBetweenBounds;
				value.Y *= distanceBetweenBounds.Height / lengthBetweenBounds;
			}
			//dont need to make it positive - (nodesAfterLayout repulse each other)
			if(distance.Width < 0) value.X = -value.X;
			if(distance.Height < 0) value.Y = -value.Y;
			
			return value;
		}

		/// <summary>
		/// Clones internal layout engine properties.
		/// </summary>
		/// <param name="shallowCopy">Layout engine copy that is being created.</param>
		protected override void CloneInternals(ILayoutEngine shallowCopy)
		{
			base.CloneInternals(shallowCopy);

			if(shallowCopy is SpringLayoutEngine)
			{
				(shallowCopy as SpringLayoutEngine).Stiffness = this.Stiffness;
				(shallowCopy as SpringLayoutEngine).Repulsion = this.Repulsion;
				(shallowCopy as SpringLayoutEngine).IterationsLimit = this.IterationsLimit;
			}
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize (archive);
			int version = archive.ReadVersion(1, 0, 0, 1);
			this.stiffness = archive.ReadSingle();
			this.repulsion = archive.ReadSingle();
			if(version < DottedVersion.BuildVersion(1, 0, 0, 1))
			{
				archive.ReadSingle();
			}
			this.iterationsLimit = DomSerializationHelper.ReadMaxLimit(archive);
		}

		protected virtual void OnContinue(ContinueSpringLayoutEventArgs e)
		{
			if(this.Continue != null) this.Continue(this, e);
		}

		protected virtual void OnInitializeLayout(InitializeSpringLayoutEventArgs e)
		{
			if(this.InitializeLayout != null) this.InitializeLayout(this, e);
		}

		/// <summary>
		/// Performs the actual layout of the given graph.
		/// </summary>
		/// <param name="graph">Graph to perform layout of.</param>
		protected override void OnLayoutGraph(Graph graph)
		{
			if(graph.Count <= 1) return;
			// target graph
			// preamble
			MeasurementUnitType unitType = (this.Container is Page) ? (this.Container as Page).PageUnitType : (this.Container is Element) ? (this.Container as Element).UnitType : MeasurementUnitType.Millimeter;
			SizeF recommendedDistance = this.RecommendedDistance.ToSizeF(unitType);
			Hashtable nodesLocation = new Hashtable();
			foreach(GraphNode node in graph) 
			{
				// Nodes without an element have no location of their own and are seeded at the
				// origin, so they count toward the "all nodes coincide" check below.
				if(node.Element == null)
				{
					nodesLocation[node.ID] = Point2D.Empty;
				}
				else
				{
					Point2D location = GetNodeLocation(node);
					nodesLocation[node.ID] = location;
				}
			}

			// If every node starts at the same point, all distances are zero and no force can
			// separate them, so the nodes are first spread on a grid.
			bool allAtSamePoint = true;
			PointF location2F = ((Point2D)nodesLocation[graph[0].ID]).ToPointF(unitType);
			for(int i = 1; i < graph.Count;i++)
			{
				PointF nodeLocation = ((Point2D)nodesLocation[graph[i].ID]).ToPointF(unitType);
				if(location2F != nodeLocation)
				{
					allAtSamePoint = false;
					break;
				}
			}
			if(allAtSamePoint)
			{
				// Example with 10 nodes: rowLen = 3 and colLen = 10/3 + 0 = 3. With 9 nodes,
				// colLen = 9/3 + 1 = 4. rowLen is at least 1 because graph.Count is at least 2
				// here.
				int rowLen = (int)Math.Sqrt(graph.Count);
				int colLen = graph.Count / rowLen + (graph.Count % rowLen == 0 ? 1 : 0);
				location2F = PointF.Empty;
				for(int i = 0; i < graph.Count;i++)
				{
					GraphNode node = graph[i];
					SizeF size;
					if(node.Element != null)
					{
						size = GetNodeSize(node).ToSizeF(unitType);
					}
					else
					{
						size = SizeF.Empty;
					}
					// The stored location is the node centre, so half the node size is added to
					// the running top-left cursor.
					nodesLocation[node.ID] = new Point2D(new PointF(location2F.X + size.Width / 2.0F, location2F.Y + size.Height / 2.0F), unitType);

					
					int rowResult = (i+1) % rowLen;
					int colResult = (i+1) / rowLen;
					if(rowResult != 0)
					{						
						// Each following node in a row is shifted a little right and down, in
						// proportion to its place in the row, so that no two nodes line up
						// exactly.
						location2F.X += recommendedDistance.Width + size.Width + ((recommendedDistance.Width * rowResult) / rowLen);
						location2F.Y += ((recommendedDistance.Height * rowResult) / rowLen);						
					}
					else
					{
						// When a row ends, the next row starts below the first node of the row
						// just finished. i - rowLen + 1 is at least 0 here because (i+1) is a
						// multiple of rowLen.
						GraphNode leftMostNode = graph[i-rowLen+1];
						SizeF leftMostNodeSize;
						if(leftMostNode.Element != null)
						{
							leftMostNodeSize = GetNodeSize(leftMostNode).ToSizeF(unitType);
						}
						else
						{
							leftMostNodeSize = SizeF.Empty;
						}
						location2F.X = ((recommendedDistance.Width * colResult) / colLen);
						location2F.Y = ((Point2D)nodesLocation[leftMostNode.ID]).ToPointF(unitType).Y + leftMostNodeSize.Height/2.0F + recommendedDistance.Height + (recommendedDistance.Height * colResult) / colLen;
					}

					
				}    				
			}
			RaiseInitializeLayoutEvent(graph, nodesLocation);

			// algorithm variables
			Hashtable forces = new Hashtable();
			PointF overall = PointF.Empty, previousOverall = overall;

			// Per-node repulsion and per-edge stiffness are cached by ID for one layout run only.
			// Clearing them here makes changes to element properties take effect on the next run.
			this.nodesRepulsion.Clear();
			this.edgesStiffness.Clear();

			// calculation counters
			int iteration = 0, limit = 0;
			if(this.IterationsLimit.IsInfinite)
			{
				limit = int.MaxValue;
			}
			else
			{
				limit = this.IterationsLimit.Value;
			}
			//iterate
			SizeF epsilon = new SizeF(0.001F * (graph.Count + graph.EdgeCount), 0.001F * (graph.Count + graph.EdgeCount));
			// The step scale starts at the recommended distance. It falls back to 1 when that
			// distance is zero or negative, so that nodes can still move.
			SizeF effectiveness = new SizeF((recommendedDistance.Width <= 0) ? 1.0F : recommendedDistance.Width, (recommendedDistance.Height <= 0) ? 1.0F : recommendedDistance.Height);
			do 
			{
				// iteration
				iteration++;

				// layout data
				Hashtable layout = new Hashtable();

				// forces
				previousOverall = overall;
				overall = PointF.Empty;

				// iterate nodesAfterLayout and compute forces
				foreach(GraphNode node in graph) 
				{
					// node location
					PointF location = ((Point2D)nodesLocation[node.ID]).ToPointF(unitType);

					// node force
					PointF force = PointF.Empty;

					// compute the force if there is associated element
					if(node.Element != null && !IsFixedElement(node.Element)) 
					{
						// compute forces from all other graph nodesAfterLayout
						for(int i = 0; i < graph.Count;i++)
						{
							GraphNode innerNode = graph[i];
							// skip self
							if(innerNode == node)
								continue;

							// key index
							bool swap = (node.ID.GetHashCode() > innerNode.ID.GetHashCode());
							double index = swap ? Graph.GetEdgeID(innerNode, node) : Graph.GetEdgeID(node, innerNode);

							// recover layout data
							SpringLayoutData data = layout[index] as SpringLayoutData;
							if(data == null) 
							{
								// compute new layout data
								PointF otherLocation = ((Point2D)nodesLocation[innerNode.ID]).ToPointF(unitType);
								data = CalculateLayoutData(node, innerNode, location, otherLocation, recommendedDistance, unitType);
								// save data or reverse data
								if(!swap) 
								{
									// A stored entry is always oriented from the node with the
									// lower hash toward the node with the higher hash.
									layout[index] = data;
								} 
								else 
								{
									layout[index] = ReverseLayoutData(data);
								}
							}
							else if(swap)
							{
								// reverse available data
								data = ReverseLayoutData(data);
							}
							// add force
							force.X += data.AttractionForce.X + data.RepulsionForce.X;
							force.Y += data.AttractionForce.Y + data.RepulsionForce.Y;
						}
					}
					forces[node.ID] = force;
					overall.X += Math.Abs(force.X);
					overall.Y += Math.Abs(force.Y);
				}
				
				// adjust effectiveness after the first iteration

				if(iteration > 1) 
				{
					// When the total force grows, the system is overshooting, so the step is
					// shrunk by the ratio of old to new force. Example: a recommended width of 10,
					// previousOverall.X of 4, overall.X of 8 and Stiffness + Repulsion of 2 give a step
					// width of 5.
					if(overall.X > previousOverall.X) 
					{
						effectiveness.Width = ((recommendedDistance.Width <= 0) ? 1.0F : recommendedDistance.Width) * (previousOverall.X / overall.X);
						// This divides by Stiffness + Repulsion. Both can legally be zero, and then
						// the division is skipped.
						if(this.Stiffness+this.Repulsion > 0)
						effectiveness.Width *= 2.0F/(this.Stiffness+this.Repulsion);							
					}

					if(overall.Y > previousOverall.Y) 
					{
						effectiveness.Height = ((recommendedDistance.Height <= 0) ? 1.0F : recommendedDistance.Height) * (previousOverall.Y / overall.Y);
						if(this.Stiffness+this.Repulsion > 0)
							effectiveness.Height *= 2.0F/(this.Stiffness+this.Repulsion);
					}
				}
				
				// apply forces
				foreach(GraphNode node in graph) 
				{
					// find nodes position
					PointF location = ((Point2D)nodesLocation[node.ID]).ToPointF(unitType);
					PointF force = (PointF)forces[node.ID];

					// A node with zero force keeps its location. This covers fixed nodes and nodes
					// without an element.
					if(force.IsEmpty) 
					{
						continue;
					}

					// Forces are normalised by the total over all nodes, so one step moves a node
					// by at most effectiveness. Totals below 1 are not enlarged.
					location.X += effectiveness.Width * force.X / ((overall.X > 1) ? overall.X : 1);
					location.Y += effectiveness.Height * force.Y / ((overall.Y > 1) ? overall.Y : 1);
					nodesLocation[node.ID] = new Point2D( location, unitType);

					
				}
			} 
			while(RaiseContinueEvent(graph, nodesLocation, overall, forces, iteration, ((iteration <= limit) && ((overall.X >= epsilon.Width || overall.Y >= epsilon.Height) && ((effectiveness.Width != 0 || overall.Y >= epsilon.Height) && (effectiveness.Height != 0 || overall.X >= epsilon.Width)) && !((overall.X < epsilon.Width * graph.Count / 2.0F) && (overall.Y < epsilon.Height * graph.Count / 2.0F) && (Math.Abs((float)(overall.X - previousOverall.X)) < epsilon.Width) && (Math.Abs((float)(overall.Y - previousOverall.Y)) < epsilon.Height))))));
			
			RaiseFinalizeLayoutEvent(graph, nodesLocation);
			// update nodesAfterLayout
			foreach(GraphNode node in graph) 
			{
				if(node.Element != null && nodesLocation.Contains(node.ID) && !IsFixedElement(node.Element)) 
				{
					Point2D oldLocation = GetNodeLocation(node);
					Point2D p = (Point2D)nodesLocation[node.ID];
					PointF location = p.ToPointF(unitType);
					// Move takes an offset, not a target position, so the change from the current
					// location is computed first.
					Point2D newLocation = p - oldLocation;

					if(!newLocation.IsEmpty) 
					{
						// The offset is computed in this container's coordinates. An element held
						// in another container needs it mapped through world coordinates into its
						// own.
						if(node.Element.Container != this.Container)
						{
							newLocation = this.Container.ContainerToWorld(newLocation);
							newLocation = CoordinateConverter.WorldToContainer( node.Element, newLocation);
						}
                        
						node.Element.Move(newLocation.X,newLocation.Y);			
					}
				}
			}
			
			//correct connection locations
			if(NeedToValidateConnections) 
			{
				foreach(GraphNode node in graph) 
				{
					foreach(GraphNode connectedNode in node.OutgoingConnections) 
					{
						// Connections are repaired for edges that have no element. All edges are
						// repaired when ValidateConnections is set.
						if(ValidateConnections || graph.GetEdge(node, connectedNode).Element == null)
						{
							ValidateAndFixConnection(node, connectedNode);
						}
					}
				}
			}

		}

		/// <summary>
		/// Raises Continue event, calling all attached event handlers.
		/// </summary>
		/// <param name="graph">Graph of undirected edges.</param>
		/// <param name="nodesLocation">Hash table of graph nodesAfterLayout and their locations.</param>
		/// <param name="overallForces">Aggregated forces applied on graph nodesAfterLayout.</param>
		/// <param name="nodesForces">Hash table containing forces applied on graph nodesAfterLayout.</param>
		/// <param name="iterationCount">Number of iterations executed within layout algorithm.</param>
		/// <param name="defaultContinueMode">Preferred mode of algorithm operation, true specifying that algorithm should continue, and false that it has to stop operation.</param>
		protected bool RaiseContinueEvent(Graph graph, Hashtable nodesLocation, PointF overallForces, Hashtable nodesForces, int iterationCount, bool defaultContinueMode)
		{
			ContinueSpringLayoutEventArgs e = new ContinueSpringLayoutEventArgs(graph, nodesLocation, overallForces, nodesForces, iterationCount, defaultContinueMode);
			OnContinue(e);
			return e.Continue;
		}

		/// <summary>
		/// Raises InitializeLayout event, calling all attached event handlers.
		/// </summary>
		/// <param name="graph">Graph that is being initialized.</param>
		/// <param name="nodesLocation">Hash table containing graph nodesAfterLayout and their locations.</param>
		protected void RaiseInitializeLayoutEvent(Graph graph, Hashtable nodesLocation)
		{
			InitializeSpringLayoutEventArgs e = new InitializeSpringLayoutEventArgs(graph, nodesLocation);
			OnInitializeLayout(e);
		}


		/// <summary>
		/// Resets the IterationsLimit property to its default value.
		/// </summary>
		public void ResetIterationsLimit()
		{
			this.IterationsLimit = MaxLimit.NoLimit;
		}

		/// <summary>
		/// Reserses the layout data between two graph nodes.
		/// </summary>
		private SpringLayoutData ReverseLayoutData(SpringLayoutData layoutData)
		{
			SpringLayoutData generatedObject = new SpringLayoutData();

			generatedObject.Distance = new SizeF(-layoutData.Distance.Width, -layoutData.Distance.Height);
			generatedObject.DistanceBetweenBounds = new SizeF(-layoutData.DistanceBetweenBounds.Width, -layoutData.DistanceBetweenBounds.Height);
			generatedObject.Length = -layoutData.Length;
			generatedObject.LengthBetweenBounds = -layoutData.LengthBetweenBounds;
			generatedObject.AttractionForce = new PointF(-layoutData.AttractionForce.X, -layoutData.AttractionForce.Y);
			generatedObject.RepulsionForce = new PointF(-layoutData.RepulsionForce.X, -layoutData.RepulsionForce.Y);

			return generatedObject;
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize (archive);
			// This write order must match Deserialize: version, stiffness, repulsion, then the
			// iterations limit.
			archive.WriteVersion(1, 0, 0, 1);
			archive.Write(this.stiffness);
			archive.Write(this.repulsion);
			DomSerializationHelper.WriteMaxLimit(archive, this.iterationsLimit);
		}
		#endregion

		#region Spring layout private classes

		protected sealed class SpringLayoutData
		{
            public PointF AttractionForce
            {
                get { return this.attractionForce; }
                set { this.attractionForce = value; }
            }

            public SizeF Distance
            {
                get { return this.distance; }
                set { this.distance = value; }
            }

            public SizeF DistanceBetweenBounds
            {
                get { return this.distanceBetweenBounds; }
                set { this.distanceBetweenBounds = value; }
            }

            public float Length
            {
                get { return this.length; }
                set { this.length = value; }
            }

            public float LengthBetweenBounds
            {
                get { return this.lengthBetweenBounds; }
                set { this.lengthBetweenBounds = value; }
            }

            public PointF RepulsionForce
            {
                get { return this.repulsionForce; }
                set { this.repulsionForce = value; }
            }

            #region Fields
            private PointF attractionForce = PointF.Empty;

			private SizeF distance = SizeF.Empty;

			private SizeF distanceBetweenBounds = SizeF.Empty;

            private float length;

            private float lengthBetweenBounds;

            private PointF repulsionForce = PointF.Empty;
            #endregion
        }
		#endregion

		#region Spring layout public properties

		/// <summary>
		/// The maximum number of iterations that layout algorithm should execute. In the case with large number of nodes the Spring Layout calculation may take significant number of iterations to finish its work. This property can be used to control the maximum number of iterations.
		/// </summary>
		[Recordable(true)]
		[Description("The maximum number of iterations that layout algorithm should execute. In the case with large number of nodes the Spring Layout calculation may take significant number of iterations to finish its work. This property can be used to control the maximum number of iterations.")]
		[Category("Behavior")]
		public MaxLimit IterationsLimit
		{
			get
			{
				return this.iterationsLimit;
			}
			set
			{
				if(this.iterationsLimit != value)
				{
					// A finite limit must be positive. NoLimit is the only way to remove the cap.
					if(!value.IsInfinite && value.Value <= 0)
					{
						throw new ArgumentException("Iterations limit cannot be set to zero or negative value.", "value");
					}

					RaisePropertyChangingEvent("IterationsLimit");
					this.iterationsLimit = value;
					this.NeedToValidateConnections = true;
					RaisePropertyChangedEvent("IterationsLimit");
				}
			}
		}

		[Browsable(false)]
		public override string Description
		{
			get
			{
				return "Spring layout engine";
			}
		}

		[Browsable(false)]
		public override string Name
		{
			get
			{
				return "Spring";
			}
		}

		/// <summary>
		/// The electrical repulsion factor which affects the strength with which two nodes repel each other. The larger this value the bigger tendency for placing the nodes further from each other.
		/// </summary>
		[Recordable(true)]
		[DefaultValue(1.0)]
		[Description("The electrical repulsion factor which affects the strength with which two nodes repel each other. The larger this value the bigger tendency for placing the nodes further from each other.")]
		public float Repulsion
		{
			get
			{
				return this.repulsion;
			}
			set
			{
				if(this.repulsion != value)
				{
					if(value < 0)
					{
						throw new ArgumentException("Electrical repulsion cannot be set to negative value.", "value");
					}
					RaisePropertyChangingEvent("Repulsion");
					this.repulsion = value;
					this.NeedToValidateConnections = true;
					RaisePropertyChangedEvent("Repulsion");
				}
			}
		}

		/// <summary>
		/// The string stiffness value which affects the strength with which two connected nodes are attracted to each other. The larger this value the bigger tendency for connected nodes to be placed at the Spacing.BetweenElements distance from each other.
		/// </summary>
		[Recordable(true)]
		[DefaultValue(1.0)]
		[Description("The string stiffness value which affects the strength with which two connected nodes are attracted to each other. The larger this value the bigger tendency for connected nodes to be placed at the Spacing.BetweenElements distance from each other.")]
		public float Stiffness
		{
			get
			{
				return this.stiffness;
			}
			set
			{
				if(this.stiffness != value)
				{
					if(value < 0)
					{
						throw new ArgumentException("Spring stiffness cannot be set to negative value.", "value");
					}
					RaisePropertyChangingEvent("Stiffness");
					this.stiffness = value;
					this.NeedToValidateConnections = true;
					RaisePropertyChangedEvent("Stiffness");
				}
			}
		}

        #endregion
    }
}
