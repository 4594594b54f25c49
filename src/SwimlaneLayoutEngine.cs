namespace IxdaLio.DrariRix{
	/// <summary>
	/// An implementation of the swimlane layout engine interface. This algorithm is an extension of layered layout manner.
	/// The elements present in a graph are partitioned into lanes (horizontal or vertical). They are placed into the 
	/// lanes with respect to precedence constraints, in that case the elements present in the first lane do not have 
	/// any incoming connection. The elements at the end of each lane are related to the elements at the beginning of 
	/// the next one. This layout engine provides an option to set the number of elements which will be contained per lane. 
	/// However, lanes with variable size of of elements are also allowed. The lanes are placed at a fixed distance from each
	/// other. This algorithm is really good when your diagram contains process stream like entities. 
	/// </summary>
	public class SwimlaneLayoutEngine: TreeLayoutEngineBase, ILayoutEngine
	{
		/// <summary>
		/// The maximum number of elements per lane.
		/// </summary>
		private int elementsPerLane;

		/// <summary>
		/// Constructor. The layout engine is not attached to any IElementContainer.
		/// </summary>
		public SwimlaneLayoutEngine(): base()
		{
			// The default of 4 matches the DefaultValue(4) attribute on ElementsPerLane.
			this.elementsPerLane = 4;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="container">The container whose elements will be laid out by this layout engine.</param>
		public SwimlaneLayoutEngine(IElementContainer container): base(container)
		{
			this.elementsPerLane = 4;
		}

		/// <summary>
		/// Constructor.
		/// </summary>		
		/// <param name="archive">The archive from which the object is to be deserialized.</param> 
		[System.ComponentModel.Description("Constructor.")]
		protected SwimlaneLayoutEngine(IxdaLio.Serialization.StructuredDeserializationArchive archive): base(archive)
		{
			this.elementsPerLane = 4;
		}

		/// <summary>
		/// Creates a forest containing trees which correspond to all the graph nodes visible in the diagram.
		/// </summary>
		protected override Generator.TreeCollection BuildInternalData()
		{
			Generator.TreeCollection treeCollection = new Generator.TreeCollection();
			Generator.Graph graph = (this.Reversed) ? 
				Generator.Graph.FromDiagramReversed(this.Container, true): Generator.Graph.FromDiagram(this.Container, true);

			//Extract all the connected graphs from the given graph.
			foreach(Generator.Graph connectedGraph in graph.ExtractConnectedGraphs())
			{
				ConnectionFlow firstConnectionType = ConnectionFlow.Outgoing;
				do
				{
					//Find the most outgoing connected graph node from the current graph and make it a root.
					int maxPriority = int.MinValue;
					Generator.GraphNode root = null;
					foreach(Generator.GraphNode gn in connectedGraph)
					{
						// Incoming connections are weighted by 10000, so a node with fewer
						// incoming connections always wins; outgoing counts only break ties. For
						// example, 3 out and 0 in gives 3, while 5 out and 1 in gives -9995.
						int priority = (firstConnectionType == ConnectionFlow.Outgoing)? (gn.OutgoingConnections.Count - gn.IncomingConnections.Count * 10000): 
							(gn.IncomingConnections.Count - gn.OutgoingConnections.Count * 10000);

						// The strict comparison keeps the first node found when priorities tie.
						if(maxPriority < priority)
						{
							maxPriority = priority;
							root = gn;
						}
					}

					//Perform a DFS from the root. Add the new tree to the tree collection.
					Generator.Tree treeFromRoot = connectedGraph.GetDFSTree(root, firstConnectionType);
					// Each pass makes one tree. The loop ends only when a tree covers every node
					// that remains, because visited nodes are removed after each pass.
					treeCollection.Add(treeFromRoot);

					//If the tree contains all the nodes then continue with the next connected graph.
					if(treeFromRoot.Count == connectedGraph.Count)
					{
						break;
					}

					//Remove all the visited nodes from the graph.
					foreach(Generator.TreeNode treeNode in treeFromRoot.Nodes)
					{
						connectedGraph.RemoveNodeID(treeNode.ID);
					}

					//Reverse the connection flow and continue.
					firstConnectionType = (firstConnectionType == ConnectionFlow.Outgoing)? ConnectionFlow.Incoming: ConnectionFlow.Outgoing;
				}
				while(true);

				connectedGraph.Dispose();
			}
			graph.Dispose();

			return treeCollection;
		}

		/// <summary>
		/// Configures the given shallow copy cloned from this object.
		/// </summary>
		/// <param name="shallowCopy">A shallow copy of this object.</param>
		protected override void CloneInternals(ILayoutEngine shallowCopy)
		{
			base.CloneInternals(shallowCopy);

			if(shallowCopy is SwimlaneLayoutEngine)
			{
				(shallowCopy as SwimlaneLayoutEngine).ElementsPerLane = this.ElementsPerLane;
			}
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>		
		/// <param name="archive">The archive from which the object is to be deserialized.</param>
		[System.ComponentModel.Description("Deserializes the object using the given archive.")]
		public override void Deserialize(IxdaLio.Serialization.StructuredDeserializationArchive archive)
		{
			base.Deserialize(archive);
			// The read order must match Serialize: first the base data, then the version, then
			// elementsPerLane.
			archive.ReadVersion(1, 0, 0, 0);			
			this.elementsPerLane = archive.ReadInt32();
		}

		/// <summary>
		/// Gets the position and bounds of the given element. The element might belongs to the child containers of the current one.
		/// In that case, we need to convert the element position and bounds to the coordinate system of the current element container.
		/// </summary>
		/// <param name="element">An element.</param>
		/// <param name="elementLocation">This is an output parameter containing the position of the given element in the coordinate
		/// system of the current element container.</param>
		/// <param name="elementBounds">This is an output parameter containing the bounds of the given element in the coordinate
		/// system of the current element container.</param>
		private void GetElementCoordinates(Element element, out Geometry2D.Point2D elementLocation, out Geometry2D.Rectangle2D elementBounds)
		{
			elementLocation = element.Location;
			elementBounds = element.Bounds;
			//If the element container of the given element is other than the current one, then we need to convert its coordinates
			//to the current coordinate system. 
			if(element.Container != this.Container)
			{
				// Location and bounds are taken to world space through the element's own
				// container, then into this container's space, so that elements in nested
				// containers can be compared.
				elementLocation = CoordinateConverter.ContainerToWorld(element, elementLocation);
				elementLocation = Container.WorldToContainer(elementLocation);	
				Geometry2D.IGeometryPrimitive bounds = elementBounds;
				bounds = CoordinateConverter.ContainerToWorld(element, bounds);
				bounds = this.Container.WorldToContainer(bounds);
				elementBounds = bounds.Bounds;
			}
		}

		/// <summary>
		/// Sets the distances between the elements of a path originates from the root of a tree. An event layout gets fired before 
		/// laying out an element of the tree. The element remains unchaned if the event has been canceled either by other listeners 
		/// or the root itself. This event is useful if we want to preserve the bounds and position of certain elements during the 
		/// automatic layout operation.
		/// </summary>
		/// <param name="path">A path of a tree. It represents the all the tree nodes from its root to a leaf.</param>
		/// <param name="layoutDirection">The direction along which the elements are to be placed.</param>
		/// <param name="distanceBetweenElements">The distance between the elements along the given direction.</param>
		/// <param name="elementsPerLane">The maximum number of elements per lane.</param>
		protected virtual void LayoutPath(Generator.Tree path, LayoutDirection layoutDirection, Geometry2D.Size2D distanceBetweenElements, int
			elementsPerLane)
		{
			if(!path.IsEmpty)
			{
				//Extract all the valid elements from the nodes of the path.
				Generator.TreeNode currentTreeNode = path.Root;
				if(this.RaiseContinueEvent(currentTreeNode, true))
				{
					// With TopToBottom or BottomToTop, each lane is a column that grows along Y,
					// and new lanes move right along X.
					bool horizontal = layoutDirection == IxdaLio.DrariRix.LayoutDirection.TopToBottom || layoutDirection == IxdaLio.DrariRix.LayoutDirection.BottomToTop;
					bool startingLocationTopLeft = layoutDirection == IxdaLio.DrariRix.LayoutDirection.TopToBottom || layoutDirection == IxdaLio.DrariRix.LayoutDirection.LeftToRight;
					SimpleElementCollection elements = new SimpleElementCollection();
					// Only the first child of each node is followed, so the elements form a single
					// path from the root. The path stops at a node with no element.
					while(true)
					{
						if(currentTreeNode.Element == null)
						{
							break;
						}

						elements.Add(currentTreeNode.Element);
						if(currentTreeNode.Children.Count <= 0)
						{
							break;
						}

						currentTreeNode = currentTreeNode.Children[0];
					}

					int elementCount = elements.Count;
					// The first element (index 0) is the anchor and keeps its position; each later
					// element is placed relative to one already placed.
					for(int i = 1; i < elementCount; i++)
					{
						Element currentElement = elements[i];

						//Fire the start element layout event.
						currentElement.RaiseStartLayoutEvent(this);

						Geometry2D.Size2D currentElementSize = currentElement.Size;
						Geometry2D.Point2D currentElementLocation = currentElement.Location;	
						Element previousElement = null;

						bool elementsOnDifferentLanes = false;
						// Every index that is a multiple of elementsPerLane starts a new lane.
						// With 4 per lane, indices 4 and 8 start the second and third lanes.
						if(i % elementsPerLane == 0)
						{
							//The element will come in a new lane.
							elementsOnDifferentLanes = true;

							//Get the previous element which is present exactly ElementsPerLane indices before the current element.
							previousElement = elements[i - elementsPerLane];
							Geometry2D.Point2D previousElementLocation;
							Geometry2D.Rectangle2D previousElementBounds;
							this.GetElementCoordinates(previousElement, out previousElementLocation, out previousElementBounds);

							if(elementsPerLane == 1)
							{
								//There will be only one element per lane.
								if(horizontal)	
								{
									currentElementLocation.Y = previousElementLocation.Y;
								}
								else
								{
									currentElementLocation.X = previousElementLocation.X;
								}
							}
							else
							{
								//There will be multiple elements per lane.
								if(horizontal)
								{
									if(startingLocationTopLeft)
									{
										// The element's edge lines up with the previous lane's
										// start edge: its centre is half its height inside the
										// previous element's top.
										currentElementLocation.Y = previousElementBounds.Top + currentElementSize.Height / 2;
									}
									else
									{
										currentElementLocation.Y = previousElementBounds.Bottom - currentElementSize.Height / 2;
									}
								}
								else
								{
									if(startingLocationTopLeft)
									{
										currentElementLocation.X = previousElementBounds.Left + currentElementSize.Width / 2;
									}
									else
									{
										currentElementLocation.X = previousElementBounds.Right - currentElementSize.Width / 2;
									}
								}
							}

							if(horizontal)
							{
								// The lane gap is measured from the previous lane's start element.
								// For example, Right 100, distance 20 and width 40 give X = 140.
								currentElementLocation.X = previousElementBounds.Right + distanceBetweenElements.Width + currentElementSize.Width / 2;
							}
							else
							{
								currentElementLocation.Y = previousElementBounds.Bottom + distanceBetweenElements.Height + currentElementSize.Height / 2;
							}
						}
						else
						{
							//The element will come in current lane.
							previousElement = elements[i - 1];
							Geometry2D.Point2D previousElementLocation;
							Geometry2D.Rectangle2D previousElementBounds;
							this.GetElementCoordinates(previousElement, out previousElementLocation, out previousElementBounds);

							if(horizontal)
							{
								if(startingLocationTopLeft)
								{
									currentElementLocation.Y = previousElementBounds.Bottom + distanceBetweenElements.Height + currentElementSize.Height / 2;
								}
								else
								{
									currentElementLocation.Y = previousElementBounds.Top - distanceBetweenElements.Height - currentElementSize.Height / 2;
								}

								// Inside a lane, elements share the previous element's X and step
								// by the distance plus half their size. For example, Bottom 50,
								// distance 20 and height 30 give Y = 85.
								currentElementLocation.X = previousElementLocation.X;
							}
							else
							{
								if(startingLocationTopLeft)
								{
									currentElementLocation.X = previousElementBounds.Right + distanceBetweenElements.Width + currentElementSize.Width / 2;
								}
								else
								{
									currentElementLocation.X = previousElementBounds.Left - distanceBetweenElements.Width - currentElementSize.Width / 2;
								}

								currentElementLocation.Y = previousElementLocation.Y;
							}
						}		
										
						//Convert the calculated location to the coordinate system of the container of the current element.
						//The element then will be moved to this new location which won't impair the layout.
						if(currentElement.Container != this.Container)
						{
							// The location is computed in this container's coordinates, so it is
							// converted back before being assigned to an element in a nested
							// container.
							currentElementLocation = this.Container.ContainerToWorld(currentElementLocation);
							currentElementLocation = CoordinateConverter.WorldToContainer(currentElement, currentElementLocation);
						}
				
						//Set the location of the current element to the calculated location.
						currentElement.Location = currentElementLocation;		

						//Check whether we need to align the incoming connection of the current element or not, if yes then align the connection.
						if(this.NeedToValidateConnections)
						{
							currentTreeNode = this.GetNodeFromElement(currentElement);
							// Unless all connections are to be validated, only edges without a
							// connector element are fixed.
							if(this.ValidateConnections || currentTreeNode.Tree.GetEdge(currentTreeNode.Parent, currentTreeNode).Element == null)
							{
								this.ValidateAndFixConnection(currentTreeNode.Parent, currentTreeNode, layoutDirection, elementsOnDifferentLanes);
							}
						}

						//Fire the finish element layout event.
						currentElement.RaiseFinishLayoutEvent(this);
					}
				}
			}
		}

		/// <summary>
		/// Called by this layout engine for each node while laying out recursively.
		/// </summary>
		/// <param name="node">A tree node.</param>
		protected override void OnLayoutSubtree(Generator.TreeNode node)
		{
			// The whole tree is laid out as one path no matter which node is passed in.
			this.LayoutPath(node.Tree, this.LayoutDirection, this.RecommendedDistance, this.ElementsPerLane);
		}
		
		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>		
		/// <param name="archive">The archive in which the object is to be serialized.</param>
		[System.ComponentModel.Description("Serializes the object using the given archive.")]
		public override void Serialize(IxdaLio.Serialization.StructuredSerializationArchive archive)
		{
			base.Serialize(archive);			
			archive.WriteVersion(1, 0, 0, 0);
			archive.Write(this.elementsPerLane);
		}

		/// <summary>
		/// Validates the given tree and fixes the connection between the parent and the child elements in accordance with 
		/// the given layout direction. Needs to be overrided by the derived classes if they need to fix connections.
		/// </summary>
		/// <param name="parent">The parent of the child.</param>
		/// <param name="child">The child whose connection with its parent is to be validated and fixed.</param>
		/// <param name="layoutDirection">The direction in which the elements in the tree are laid out.</param>
		protected override void ValidateAndFixConnection(Generator.TreeNode parent, Generator.TreeNode child, LayoutDirection layoutDirection)
		{
		}

		/// <summary>
		/// Validates the given tree and fixes the connection between the parent and the child elements in accordance with 
		/// the given layout direction and the given element location condition (different lane or same lane).
		/// </summary>
		/// <param name="parent">The parent of the child.</param>
		/// <param name="child">The child whose connection with its parent is to be validated and fixed.</param>
		/// <param name="layoutDirection">The direction in which the elements in the tree are laid out.</param>
		/// <param name="elementsOnDifferentLanes">A flag indicating whether the parent and child elements are located at 
		/// the same lane or not.</param>
		protected void ValidateAndFixConnection(Generator.TreeNode parent, Generator.TreeNode child, LayoutDirection layoutDirection, 
			bool elementsOnDifferentLanes)
		{
			IConnector ic = parent.Tree.GetEdge(parent, child).Element as IConnector;
			if(ic != null)
			{
				Element parentElement = parent.Element;
				// When Reversed, the graph was built with its edges flipped, so the parent sits at
				// the connector's target end.
				PlugPoint parentPlugPoint = ic.GetPlugPoint((this.Reversed)? PlugPointType.End: PlugPointType.Start);
				if(parentPlugPoint.ConnectedTo != null)
				{
					// If the plug is already attached, the attached element is used, because it
					// may not be the tree node's own element.
					parentElement = parentPlugPoint.ConnectedTo.Owner;
				}

				Element childElement = child.Element;
				PlugPoint childPlugPoint = ic.GetPlugPoint((this.Reversed)? PlugPointType.Start: PlugPointType.End);
				if(childPlugPoint.ConnectedTo != null)
				{
					childElement = childPlugPoint.ConnectedTo.Owner;
				}

				ElementPointPositionType parentElementPointPositionType = ElementPointPositionType.MiddleCenter;
				ElementPointPositionType childElementPointPositionType = ElementPointPositionType.MiddleCenter;				
				// Connections that cross to a new lane use the sides facing the neighbouring lane,
				// not the sides used inside a lane.
				switch(layoutDirection)
				{
					case IxdaLio.DrariRix.LayoutDirection.LeftToRight:
						if(!elementsOnDifferentLanes)
						{
							parentElementPointPositionType = ElementPointPositionType.MiddleRight;
							childElementPointPositionType = ElementPointPositionType.MiddleLeft;
						}
						else
						{
							parentElementPointPositionType = ElementPointPositionType.BottomCenter;
							childElementPointPositionType = ElementPointPositionType.TopCenter;
						}
						break;
					case IxdaLio.DrariRix.LayoutDirection.TopToBottom:
						if(!elementsOnDifferentLanes)
						{
							parentElementPointPositionType = ElementPointPositionType.BottomCenter;
							childElementPointPositionType = ElementPointPositionType.TopCenter;
						}
						else
						{
							parentElementPointPositionType = ElementPointPositionType.MiddleRight;
							childElementPointPositionType = ElementPointPositionType.MiddleLeft;
						}
						break;
					case IxdaLio.DrariRix.LayoutDirection.RightToLeft:
						if(!elementsOnDifferentLanes)
						{
							parentElementPointPositionType = ElementPointPositionType.MiddleLeft;
							childElementPointPositionType = ElementPointPositionType.MiddleRight;
						}
						else
						{
							parentElementPointPositionType = ElementPointPositionType.BottomCenter;
							childElementPointPositionType = ElementPointPositionType.TopCenter;
						}
						break;
					case IxdaLio.DrariRix.LayoutDirection.BottomToTop:
						if(!elementsOnDifferentLanes)
						{
							parentElementPointPositionType = ElementPointPositionType.TopCenter;
							childElementPointPositionType = ElementPointPositionType.BottomCenter;
						}
						else
						{
							parentElementPointPositionType = ElementPointPositionType.MiddleRight;
							childElementPointPositionType = ElementPointPositionType.MiddleLeft;
						}
						break;
				}				

				ConnectionPoint cp1 = Actions.ElementFunctionality.GetClosestConnectionPoint(parentElement, ConnectionPointType.Output, parentElementPointPositionType, parentPlugPoint);
				ConnectionPoint cp2 = Actions.ElementFunctionality.GetClosestConnectionPoint(childElement, ConnectionPointType.Input, childElementPointPositionType, childPlugPoint);
				
				// ValidatingConnection is set while the plug points are reattached and reset
				// afterwards. No try/finally is used, so an exception leaves it set.
				this.ValidatingConnection = true;
				parentPlugPoint.ConnectedTo = cp1;
				childPlugPoint.ConnectedTo = cp2;

				if(ic is ElementRoutingLine)
				{
					(ic as ElementRoutingLine).RerouteAutomatically = true;
				}
				this.ValidatingConnection = false;
			}
		}

		/// <summary>
		/// Gets the description of this layout engine.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public override string Description
		{
			get
			{
				return "Swimlane layout engine";
			}
		}

		/// <summary>
		/// Gets/Sets the maximum number of elements per lane. 
		/// </summary>
		/// <exception cref="System.ArgumentException">This exception is thrown if the elements per lane is set to zero or 
		/// negative value.</exception>
		[System.ComponentModel.DefaultValue(4)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("The maximum number of elements allowed per lane.")]
		[Recordable(true)]
		public int ElementsPerLane
		{
			get
			{
				return this.elementsPerLane;
			}
			set
			{
				if(this.elementsPerLane != value)
				{
					// The check runs only when the value changes, so a value of zero is rejected;
					// LayoutPath divides by this number with %.
					if(value <= 0)
					{
						throw new System.ArgumentException("Elements per lane value cannot be set to zero or negative value.", "value"); 
					}

					RaisePropertyChangingEvent("ElementsPerLane");
					this.elementsPerLane = value;
					// Changing the lane size moves elements between lanes, so connections must be
					// aligned again.
					this.NeedToValidateConnections = true;
					RaisePropertyChangedEvent("ElementsPerLane");
				}
			}
		}

		/// <summary>
		/// Gets the name of this layout engine.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public override string Name
		{
			get
			{
				return "Swimlane";
			}
		}
	}
}
