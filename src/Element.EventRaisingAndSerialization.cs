/*
 * Raises an element's change, input, connectivity and layout notifications, keeps its caches and
 * rotation angle consistent with those changes, renders it, and writes its serialized state.
 * Size/position and render-area changes are raised as Changing/Changed pairs tracked by nesting
 * counters, so the element's hook, its container and the bubbled event fire once for the outermost
 * pair only. Transform-queue handlers, page scale and zoom handlers, selection changes and
 * rotation all go through these pairs and clear the matching cache keys. Connectivity events
 * travel across chains of connector elements, and broadcast events are forwarded along plug and
 * connection points with a guard against loops. Serialization writes a fixed sequence of
 * object-info fields and rewrites a separate Data file only when the visual part is dirty or
 * storage forces it.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Xml.Schema;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Actions;
namespace IxdaLio.DrariRix
{
	public abstract partial class Element : BaseObject, ITraversableHierarchicalObject, IHierarchicalObject, ICloneable
	{
		/// <summary>
		/// Keeps the angle field in step with the rotate entries of the transform queue and closes
		/// the size/position change opened by OnTransformQueueCollectionChanging. For example, with
		/// angle 30 and a rotate of 15 added, angle becomes 45; removing that rotate brings it back
		/// to 30.
		/// </summary>
		protected virtual void OnTransformQueueCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			if (!Deserializing)
			{
				Cache.Remove("TransformMatrix", true);
				// Rotate sets modifyingTransformQueue and adds to the angle itself before
				// enqueuing, so without this check that rotation would be counted twice.
				if (!modifyingTransformQueue && CanRotate())
				{
					// Update the angle from the transformation queue
					if (e.Element is TransformRotate || (e.Action == CollectionChangeAction.Refresh && e.Element == null))
					{
						switch(e.Action)
						{
							case CollectionChangeAction.Add:
								angle += ((TransformRotate) e.Element).Angle;
								break;
							case CollectionChangeAction.Remove:
								angle -= ((TransformRotate) e.Element).Angle;
								break;
							case CollectionChangeAction.Refresh:
								// A Refresh with no element means the whole queue may have
								// changed, so the angle is rebuilt as the sum of every rotate
								// entry rather than adjusted by a delta.
								Angle totalAngle = Angle.Empty;
								foreach (ITransformOperation transformOp in TransformQueue)
								{
									if (transformOp is TransformRotate)
									{
										totalAngle += ((TransformRotate) transformOp).Angle;
									}

								}
								// The summed angle takes the unit type of the current angle, so a
								// refresh changes the value but not the unit it is shown in.
								totalAngle.UnitType = angle.UnitType;
								angle = totalAngle;
								break;
						}
						RaisePropertyChangedEvent("Angle");
					}
				}
			}

			// Runs even while deserializing, because the Changing handler always raises its half
			// and the nesting counter must stay balanced.
			RaiseSizePositionChangedEvent();

			// Same condition as in the Changing handler, so the TransformQueue property
			// notifications always come in pairs; a Refresh that names an element raises neither.
			if (e.Action != CollectionChangeAction.Refresh || e.Element == null)
			{
				RaisePropertyChangedEvent("TransformQueue");
			}
		}
		/// <summary>
		/// Opens the size/position change that OnTransformQueueCollectionChanged closes, and raises
		/// Angle changing under the same conditions the Changed handler uses when it raises Angle
		/// changed.
		/// </summary>
		protected virtual void OnTransformQueueCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			if (e.Action != CollectionChangeAction.Refresh || e.Element == null)
			{
				RaisePropertyChangingEvent("TransformQueue");
			}

			RaiseSizePositionChangingEvent();

			if (!Deserializing)
			{
				// RaiseSizePositionChangingEvent has just recorded the current location and size;
				// replacing them with the maximum values makes both look changed when the change
				// closes, so the caches are cleared instead of offset, which a pure translation
				// could not account for after a transform.
				if (KeepCachedGeometryOnMove)
				{
					lastUsedLocation = new Point2D(MeasurementUnit.MaxValue, MeasurementUnit.MaxValue);
					lastUsedSize = new Size2D(MeasurementUnit.MaxValue, MeasurementUnit.MaxValue);
				}

				if (!modifyingTransformQueue && CanRotate())
				{
					// Update the angle from the transformation queue
					if (e.Element is TransformRotate || (e.Action == CollectionChangeAction.Refresh && e.Element == null))
					{
						RaisePropertyChangingEvent("Angle");
					}
				}
			}
		}
		/// <summary>
		/// Hook for derived elements after a plug point leaves a connection point; the base does
		/// nothing.
		/// </summary>
		protected virtual void OnUnpluggedFromConnectionPoint(PlugPoint plugPoint, ConnectionPoint connectionPoint)
		{
		}
		/// <summary>
		/// Hook for derived elements before a plug point leaves a connection point; the base does
		/// nothing.
		/// </summary>
		protected virtual void OnUnpluggingFromConnectionPoint(PlugPoint plugPoint, ConnectionPoint connectionPoint)
		{
		}
		internal void PageCoordinateSystemChanged() 
		{
			OnPageCoordinateSystemChanged();
		}
		/// <summary>
		/// Wraps the scale hook in a render-area Changing/Changed pair and clears the
		/// scale-dependent caches before the hook runs. During page deserialization both halves are
		/// skipped together, so the counter stays balanced.
		/// </summary>
		internal void PageScaleChanged()
		{
            if (!Page.Deserializing)
            {
                RaiseRenderAreaChangingEvent();
                Cache.Remove("TransformMatrix", true);
                Cache.Remove("HitTestArea", true);
                Cache.Remove("ElementPointsBounds", true);
                Cache.Remove("RenderArea", true);
            }

			OnPageScaleChanged();

            if (!Page.Deserializing)
            {
                RaiseRenderAreaChangedEvent();
            }
		}
		internal void PageShadowOffsetChanged()
		{
			OnPageShadowOffsetChanged();
		}
		/// <summary>
		/// Visible element points such as line endings are sized for the zoom level, so their
		/// render area and bounds caches must be refreshed. Render-area events are raised only when
		/// points are visible in the element's current selection state; caches for the other state
		/// are still cleared.
		/// </summary>
		internal void PageZoomLevelChanged()
		{
			// Handle the case for line endings 
			bool renderAreaChanged = false;

            if (!Page.Deserializing)
            {
                switch (ShapeType)
                {
                    // Only one-dimensional shapes drop their hit test area here; other shape types
                    // keep theirs.
                    case ElementShapeType.OneDimensional :
                        // Reset the cached hit test area points 
                        Cache.Remove("HitTestArea", true);
                        break;
                }

                bool hasElementPointsForSelectedState = HasVisibleElementPoints(typeof(ElementPoint), true);
                bool hasElementPointsForNormalState = HasVisibleElementPoints(typeof(ElementPoint), false);

                if (hasElementPointsForSelectedState || hasElementPointsForNormalState)
                {
                    // Example: the element is selected but only normal-state points are visible;
                    // the Normal cache entries are removed, yet no render-area events are raised
                    // because the drawn area does not change.
                    renderAreaChanged = (Selected && hasElementPointsForSelectedState) ||
                                        (!Selected && hasElementPointsForNormalState);

                    if (renderAreaChanged)
                    {
                        RaiseRenderAreaChangingEvent();
                    }

                    // Reset the render area and the element range
                    StringCollection itemsToRemove = new StringCollection();
                    // Keys are collected first and removed afterwards so the cache is not modified
                    // while it is being enumerated.
                    foreach (DictionaryEntry cacheItem in Cache)
                    {
                        string cacheKey = (string)cacheItem.Key;
                        if (cacheKey.StartsWith("RenderArea"))
                        {
                            if ((hasElementPointsForSelectedState && cacheKey.EndsWith("Selected")) ||
                                (hasElementPointsForNormalState && cacheKey.EndsWith("Normal")))
                            {
                                itemsToRemove.Add(cacheKey);
                            }
                        }
                        else if (cacheKey.StartsWith("ElementPointsBounds"))
                        {
                            if ((hasElementPointsForSelectedState && cacheKey.EndsWith("Selected")) ||
                                (hasElementPointsForNormalState && cacheKey.EndsWith("Normal")))
                            {
                                itemsToRemove.Add(cacheKey);
                            }
                        }
                    }
                    foreach (string cacheKey in itemsToRemove)
                    {
                        Cache.Remove(cacheKey, false);
                    }
                }
            }

			OnPageZoomLevelChanged();

            // Changed is raised only when Changing was raised above, matching the render-area
            // counter.
            if (!Page.Deserializing && renderAreaChanged)
            {
                RaiseRenderAreaChangedEvent();
            }
		}
		/// <summary>
		/// Called after a plug point of this element has been connected to another element's
		/// connection point. The plug point must belong to this element and the connection point
		/// must not; the hook runs first, then connectivity is handled as a completed connect.
		/// </summary>
		internal void PluggedIntoConnectionPoint(PlugPoint plugPoint, ConnectionPoint connectionPoint)
		{
			if (plugPoint == null)
			{
				throw new ArgumentNullException("plugPoint");
			}
			if (plugPoint.Owner != this)
			{
				throw new ArgumentException("Specified plug point must be owned by this element", "plugPoint");				
			}
			if (connectionPoint == null)
			{
				throw new ArgumentNullException("connectionPoint");
			}
			if (connectionPoint.Owner == this)
			{
				throw new ArgumentException("Specified connection point cannot be owned by this element", "connectionPoint");				
			}

			OnPluggedIntoConnectionPoint(plugPoint, connectionPoint);

			HandleChangeInElementPointsConnectivity(plugPoint, connectionPoint, true, false);
		}
		/// <summary>
		/// Called before the connection; same checks as PluggedIntoConnectionPoint, then the hook
		/// and the before-the-fact connectivity handling.
		/// </summary>
		internal void PluggingIntoConnectionPoint(PlugPoint plugPoint, ConnectionPoint connectionPoint)
		{
			if (plugPoint == null)
			{
				throw new ArgumentNullException("plugPoint");
			}
			if (plugPoint.Owner != this)
			{
				throw new ArgumentException("Specified plug point must be owned by this element", "plugPoint");				
			}
			if (connectionPoint == null)
			{
				throw new ArgumentNullException("connectionPoint");
			}
			if (connectionPoint.Owner == this)
			{
				throw new ArgumentException("Specified connection point cannot be owned by this element", "connectionPoint");				
			}

			OnPluggingIntoConnectionPoint(plugPoint, connectionPoint);

			HandleChangeInElementPointsConnectivity(plugPoint, connectionPoint, true, true);
		}
		/// <summary>
		/// Sets up the graphics for drawing: style, filter and opacity unless only selection
		/// attributes are rendered, then always the element's transform matrix.
		/// </summary>
		protected virtual void PrepareToDraw(IRenderEngine engine)
		{
			lock (SyncObject)
			{
				IRenderGraphics g = engine.Graphics;
				if (!engine.RenderSelectionAttributes)
				{
					g.SetStyle(Style);
					g.Filter = Filter;

					// Cumulate opacity
					float opacity = Opacity;
					// Opacity multiplies up through parent elements and stops at the first
					// container that is not an Element. Example: 0.5 inside a group of 0.8 inside
					// a group of 0.5 gives 0.2.
					for (IElementContainer container = Container; container != null; container = container as Element != null ? ((Element) container).Container : null)
					{
						if (!(container is Element))
						{
							break;
						}

						opacity *= ((Element) container).Opacity;
					}
					g.Opacity = opacity;
				}

				System.Drawing.Drawing2D.Matrix m = GetTransformMatrix(g.UnitType);
				try
				{
					g.Transform = m;
				}
				finally
				{
					// The matrix is disposed in finally, so it is released even if assigning the
					// transform throws.
					m.Dispose();
				}
			}
		}
		/// <summary>
		/// Forwards a connect or disconnect notice from a connector to the non-connector elements
		/// at the other ends of a connector chain. Plug points on the flow side lead to connected
		/// elements: connectors recurse, other elements get the event. Connection points lead back
		/// to connectors plugged in from the opposite side, which recurse.
		/// </summary>
		private void PropagateConnectivityEventHandling(Element element, ConnectionFlow connectionFlow, PlugPoint changedPlugPoint, ConnectionPoint changedConnectionPoint, bool connecting, bool beforeFact)
		{
			if (!IsConnector)
			{
				throw new Exception("This method can be called only on an element that acts as a connector");
			}

			// Set while this connector is walking its links, so a cycle of connectors returning
			// here stops instead of recursing again; it is cleared once the walk ends so later
			// changes propagate.
			if (!propagatingConnectivityEvent)
			{
				propagatingConnectivityEvent = true;

				// Handle causality propagation based on the specified connection flow
				PlugPointType plugPointType = connectionFlow == ConnectionFlow.Outgoing ? PlugPointType.End : PlugPointType.Start;
				foreach (PlugPoint plugPoint in PlugPoints)
				{
					if (plugPoint.Type != plugPointType)
					{
						continue;
					}

					if (plugPoint.ConnectedTo != null && plugPoint.ConnectedTo.Owner != null)
					{
						Element connectedElement = plugPoint.ConnectedTo.Owner;
						if (connectedElement.IsConnector)
						{
							connectedElement.PropagateConnectivityEventHandling(element, connectionFlow, changedPlugPoint, changedConnectionPoint, connecting, beforeFact);
						}
						else
						{
							if (connecting)
							{
								if (beforeFact)
								{
									connectedElement.RaiseConnectingEvent(element, changedConnectionPoint, changedPlugPoint, plugPoint);
								}
								else
								{
									connectedElement.RaiseConnectedEvent(element, changedConnectionPoint, changedPlugPoint, plugPoint);
								}
							}
							else
							{
								if (beforeFact)
								{
									connectedElement.RaiseDisconnectingEvent(element, changedConnectionPoint, changedPlugPoint, plugPoint);
								}
								else
								{
									connectedElement.RaiseDisconnectedEvent(element, changedConnectionPoint, changedPlugPoint, plugPoint);
								}
							}
						}
					}
				}

				// Handle causality propagation based on the opposite connection flow
				plugPointType = connectionFlow == ConnectionFlow.Outgoing ? PlugPointType.Start : PlugPointType.End;
				foreach (ConnectionPoint connectionPoint in ConnectionPoints)
				{
					if (connectionPoint.ConnectionsCount == 0)
					{
						continue;
					}

					foreach (PlugPoint plugPoint in connectionPoint.Connections)
					{
						if (plugPoint.Type != plugPointType)
						{
							continue;
						}

						if (plugPoint.Owner != null && plugPoint.Owner.IsConnector)
						{
							plugPoint.Owner.PropagateConnectivityEventHandling(element, connectionFlow, changedPlugPoint, changedConnectionPoint, connecting, beforeFact);
						}
					}
				}

				propagatingConnectivityEvent = false;
			}
		}
		/// <summary>
		/// Delivers a broadcast to this element's hook, then passes it on to its own attachments
		/// when events may be raised.
		/// </summary>
		protected internal void RaiseBroadcastedEvent(Element source, ElementPoint receivingPoint, string eventName, EventArgs e)
		{
			BroadcastedEventArgs bea = new BroadcastedEventArgs(source, receivingPoint, eventName, e);
			OnBroadcasted(bea);
			if (CanRaiseEvents())
			{
				RebroadcastEvent(source, eventName, e);
			}
		}
	    /// <summary>
	    /// Input events run the element's hook first and then bubble the same arguments through the
	    /// container chain, unless CanRaiseEvents says no.
	    /// </summary>
	    public void RaiseClickEvent(DiagramMouseEventArgs e)
		{
			OnClick(e);
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "Click", e);
			}
		}
		/// <summary>
		/// Besides the hook and bubbling, a routing line that owns the affected plug point is
		/// rerouted when it reroutes automatically. The container is told only when this element is
		/// not a proxy and is finalized for that container, as in the other connectivity raisers.
		/// </summary>
		protected internal void RaiseConnectedEvent(Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
		{
			ConnectivityEventArgs cea = new ConnectivityEventArgs(connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);
			OnConnected(cea);

			if (affectedPlugPoint.Owner is ElementRoutingLine)
			{
				ElementRoutingLine connection = affectedPlugPoint.Owner as ElementRoutingLine;
				if (connection.RerouteAutomatically)
				{
					connection.Reroute(false);
				}
			}
			
			if (ProxyOwner == null && Container != null && FinalizedForContainer)
			{
				Container.ElementsConnected(this, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);	
			}
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "Connected", cea);
			}
		}
		protected internal void RaiseConnectingEvent(Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
		{
			ConnectivityEventArgs cea = new ConnectivityEventArgs(connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);
			OnConnecting(cea);
			if (ProxyOwner == null && Container != null && FinalizedForContainer)
			{
				Container.ElementsConnecting(this, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);	
			}
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "Connecting", cea);
			}
		}
		/// <summary>
		/// Static event shared by every element; nothing happens when it has no subscribers.
		/// </summary>
		[Description("Raises the ContextMenuFilter event for all element context menus.")]
		private static void RaiseContextMenuFilter(Element menuOwner, IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
		{
			if (ContextMenuFilter != null)
			{
				ContextMenuFilter(menuOwner, new ContextMenuFilterArgs(menuOwner.DiagramHostInstanceId, activeObjects, context, interactiveLogicalLocation, menu));
			}
		}
		protected internal void RaiseDisconnectedEvent(Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
		{
			ConnectivityEventArgs cea = new ConnectivityEventArgs(connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);
			OnDisconnected(cea);
			if (ProxyOwner == null && Container != null && FinalizedForContainer)
			{
				Container.ElementsDisconnected(this, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);	
			}
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "Disconnected", cea);
			}
		}
		protected internal void RaiseDisconnectingEvent(Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
		{
			ConnectivityEventArgs cea = new ConnectivityEventArgs(connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);
			OnDisconnecting(cea);
			if (ProxyOwner == null && Container != null && FinalizedForContainer)
			{
				Container.ElementsDisconnecting(this, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);
			}
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "Disconnecting", cea);
			}
		}
		public void RaiseDoubleClickEvent(DiagramMouseEventArgs e)
		{
			OnDoubleClick(e);
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "DoubleClick", e);
			}
		}
		/// <summary>
		/// Drag events only run the element's hook and are not bubbled to containers.
		/// </summary>
		public void RaiseDragDropEvent(DiagramDragEventArgs e)
		{
			OnDragDrop(e);
		}
		public void RaiseDragEnterEvent(DiagramDragEventArgs e)
		{
			OnDragEnter(e);
		}
		public void RaiseDragLeaveEvent(DiagramDragEventArgs e)
		{
			OnDragLeave(e);
		}
		public void RaiseDragOverEvent(DiagramDragEventArgs e)
		{
			OnDragOver(e);
		}
		protected void RaiseDrawCompleteEvent(IRenderEngine engine)
		{
			RenderEventArgs ea = new RenderEventArgs(engine);
			OnDrawComplete(ea);
		}
		protected void RaiseDrawingEvent(IRenderEngine engine)
		{
			RenderEventArgs ea = new RenderEventArgs(engine);
			OnDrawing(ea);
		}
		/// <summary>
		/// Clears IsBeingLayedOut after the hook runs; RaiseStartLayoutEvent sets it before its
		/// hook.
		/// </summary>
		public void RaiseFinishLayoutEvent(ILayoutEngine engine)
		{
			LayoutEventArgs lea = new LayoutEventArgs(engine);
			OnFinishLayout(lea);

			IsBeingLayedOut = false;
		}
		public void RaiseKeyDownEvent(KeyEventArgs e)
		{
			OnKeyDown(e);
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "KeyDown", e);
			}
		}
		public void RaiseKeyPressEvent(KeyPressEventArgs e)
		{
			OnKeyPress(e);
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "KeyPress", e);
			}
		}
		public void RaiseKeyUpEvent(KeyEventArgs e)
		{
			OnKeyUp(e);
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "KeyUp", e);
			}
		}
		public void RaiseMouseDownEvent(DiagramMouseEventArgs e)
		{
			OnMouseDown(e);
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "MouseDown", e);
			}
		}
		public void RaiseMouseEnterEvent(DiagramMouseEventArgs e)
		{
			OnMouseEnter(e);
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "MouseEnter", e);
			}
		}
		public void RaiseMouseHoverEvent(DiagramMouseEventArgs e)
		{
			OnMouseHover(e);
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "MouseHover", e);
			}
		}
		public void RaiseMouseLeaveEvent(DiagramMouseEventArgs e)
		{
			OnMouseLeave(e);
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "MouseLeave", e);
			}
		}
		public void RaiseMouseMoveEvent(DiagramMouseEventArgs e)
		{
			OnMouseMove(e);
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "MouseMove", e);
			}
		}
		public void RaiseMouseUpEvent(DiagramMouseEventArgs e)
		{
			OnMouseUp(e);
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "MouseUp", e);
			}
		}
		public void RaiseMouseWheelEvent(DiagramMouseEventArgs e)
		{
			OnMouseWheel(e);
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "MouseWheel", e);
			}
		}
		/// <summary>
		/// Closes one render-area change. Only when the counter returns to zero are the hook, the
		/// container and the bubbled event notified. Example: Changing, Changing, Changed, Changed
		/// moves the counter 1, 2, 1, 0 and notifies on the first and last calls only.
		/// </summary>
		protected internal void RaiseRenderAreaChangedEvent()
		{
			activeRenderAreaChangeEventCount--;
			if (activeRenderAreaChangeEventCount == 0)
			{
				OnRenderAreaChanged(EventArgs.Empty);
				if (ProxyOwner == null && Container != null && FinalizedForContainer)
				{
					Container.ElementRenderAreaChanged(this);
				}
				if (CanRaiseEvents())
				{
					BubbleEvent(this, "RenderAreaChanged", EventArgs.Empty);
				}

			}
		}
		/// <summary>
		/// Opens one render-area change; notifications go out only when no change is open yet, and
		/// every call must be matched by RaiseRenderAreaChangedEvent.
		/// </summary>
		protected internal void RaiseRenderAreaChangingEvent()
		{
			if (activeRenderAreaChangeEventCount == 0)
			{
				OnRenderAreaChanging(EventArgs.Empty);
				if (ProxyOwner == null && Container != null && FinalizedForContainer)
				{
					Container.ElementRenderAreaChanging(this);
				}
				if (CanRaiseEvents())
				{
					BubbleEvent(this, "RenderAreaChanging", EventArgs.Empty);
				}
			}
			activeRenderAreaChangeEventCount++;
		}
		/// <summary>
		/// After the notifications, closes the render-area change that
		/// RaiseSelectedStateChangingEvent opened when element points are shown differently in the
		/// normal and selected states, then invalidates the element.
		/// </summary>
		public void RaiseSelectedStateChangedEvent()
		{
			OnSelectedStateChanged(EventArgs.Empty);
			if (ProxyOwner == null && Container != null && FinalizedForContainer)
			{
				Container.ElementSelectedStateChanged(this);
			}
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "SelectedStateChanged", EventArgs.Empty);
			}

			// Handle the case for line endings 
			if (Behavior.ShowInNormalState != Behavior.ShowInSelectedState)
			{
				if (HasVisibleElementPoints(typeof(ElementPoint), false) || HasVisibleElementPoints(typeof(ElementPoint), true))
				{
					RaiseRenderAreaChangedEvent();
				}
			}

			Invalidate();
		}
		/// <summary>
		/// Opens a render-area change under the same condition RaiseSelectedStateChangedEvent uses
		/// to close it, so the two stay paired.
		/// </summary>
		public void RaiseSelectedStateChangingEvent()
		{
			OnSelectedStateChanging(EventArgs.Empty);
			if (ProxyOwner == null && Container != null && FinalizedForContainer)
			{
				Container.ElementSelectedStateChanging(this);
			}
			if (CanRaiseEvents())
			{
				BubbleEvent(this, "SelectedStateChanging", EventArgs.Empty);
			}

			Invalidate();

			// Handle the case for line endings 
			if (Behavior.ShowInNormalState != Behavior.ShowInSelectedState)
			{
				if (HasVisibleElementPoints(typeof(ElementPoint), false) || HasVisibleElementPoints(typeof(ElementPoint), true))
				{
					RaiseRenderAreaChangingEvent();
				}
			}
		}
		/// <summary>
		/// Closes one size/position change; the work runs only when the counter returns to zero.
		/// Caches are cleared unless KeepCachedGeometryOnMove is set and the element only moved:
		/// then cached geometry is offset instead. Example: recorded location (10,10), new location
		/// (15,12), same size gives an offset of (5,2). With neither location nor size changed,
		/// nothing is cleared.
		/// </summary>
		protected internal void RaiseSizePositionChangedEvent()
		{
			activeSizePositionChangeEventCount--;
			if (activeSizePositionChangeEventCount == 0)
			{
				if (!Deserializing)
				{
					bool removeCache = true;
					if (KeepCachedGeometryOnMove)
					{
						bool locationChanged = Location != lastUsedLocation;
						bool sizeChanged = Size != lastUsedSize;

						removeCache = locationChanged || sizeChanged;
						if (locationChanged && !sizeChanged)
						{
							// Don't remove; instead, offset caceh in order to avoid recaclulation
							removeCache = false;
							OffsetCachedGeometry(Location - lastUsedLocation);
						}
					}

					if (removeCache)
					{
						Cache.Remove("FrameRectangle", false);
						Cache.Remove("FrameRectangleBounds", true);
						Cache.Remove("Bounds", false);
						Cache.Remove("ElementGeometry", true);
						Cache.Remove("ElementPointsBounds", true); // This is not necessarily true, but makes using this method on 3rd party element easy
						Cache.Remove("RenderArea", true); // This is not necessarily true, but makes using this method on 3rd party element easy
						Cache.Remove("HitTestArea", true); // We need to regenerate the hit test area
					}

				}

				// Raise the size position changed event on the actual element 
				OnSizePositionChanged(EventArgs.Empty);

				// Becomes true the first time a closed change leaves a non-empty size, and stays
				// true.
				if (!initializedCoordinates)
				{
					if (!Size.IsEmpty)
					{
						initializedCoordinates = true;
					}
				}

				if (ProxyOwner == null && Container != null && FinalizedForContainer)
				{
					Container.ElementSizePositionChanged(this);
				}

				if (!Deserializing)
				{
					// Closes the render-area change opened by RaiseSizePositionChangingEvent; both
					// are skipped while deserializing.
					RaiseRenderAreaChangedEvent();
				}

				// We may need to update the GluedElementPoints collection given that it is non-serializable and 
				// therefore not part of the framework's undo/redo engine
				if (!Deserializing && !PreservePageDataOnContainerChange)
				{
					if (Application == null || (Application.CurrentInteractiveOperation != InteractiveOperation.Undo && Application.CurrentInteractiveOperation != InteractiveOperation.Redo))
					{
						NotifyGluedElementPointsPositionChanged(false);
					}
				}

				if (CanRaiseEvents())
				{
					BubbleEvent(this, "SizePositionChanged", EventArgs.Empty);
				}

				Invalidate();
			}
		}
		/// <summary>
		/// Opens one size/position change; only the first open call records the location and size,
		/// notifies, opens a render-area change and invalidates.
		/// </summary>
		protected internal void RaiseSizePositionChangingEvent()
		{
			if (activeSizePositionChangeEventCount == 0)
			{
				// Cache the coordinates of the current position and size that 
				// may have been used to calculate the cached geometry
				if (!Deserializing && KeepCachedGeometryOnMove)
				{
					lastUsedLocation = Location;
					lastUsedSize = Size;
				}

				OnSizePositionChanging(EventArgs.Empty);

				if (ProxyOwner == null && Container != null && FinalizedForContainer)
				{
					Container.ElementSizePositionChanging(this);
				}
				if (CanRaiseEvents())
				{
					BubbleEvent(this, "SizePositionChanging", EventArgs.Empty);
				}

				if (!Deserializing)
				{
					RaiseRenderAreaChangingEvent();
				}

				Invalidate();
			}
			activeSizePositionChangeEventCount++;
		}
		public void RaiseStartLayoutEvent(ILayoutEngine engine)
		{
			IsBeingLayedOut = true;

			LayoutEventArgs lea = new LayoutEventArgs(engine);
			OnStartLayout(lea);
		}
		/// <summary>
		/// Passes an event from another element to the elements attached at this element's End plug
		/// points and to connectors plugged in by Start plug points. The key built from source
		/// name, event name and argument type is held only while forwarding, so a loop returning
		/// here stops, while a later identical event is forwarded again.
		/// </summary>
		public void RebroadcastEvent(Element source, string eventName, EventArgs e)
		{
			// No need to broadcast if you are the source 
			if (source != this)
			{
				// We also need to protect against loops 
				// since we may enumerate over the same shape twice
				string currentBroadcastedEvent = source.Name + "_" + eventName + "_" + e.GetType().Name;
				if (rebroadcastedEvents == null)
				{
					rebroadcastedEvents = new Hashtable();
				}

				if (!rebroadcastedEvents.ContainsKey(currentBroadcastedEvent))
				{
					if (CanRebroadcastEvent(source, eventName, e))
					{
						rebroadcastedEvents.Add(currentBroadcastedEvent, null);

						// Rebroadcast event for all attached elements
						// Attachments at end plug points
						foreach (PlugPoint plugPoint in PlugPoints)
						{
							if (plugPoint.Type != PlugPointType.End)
							{
								continue;
							}

							if (plugPoint.ConnectedTo != null)
							{
								plugPoint.ConnectedTo.Owner.RaiseBroadcastedEvent(source, plugPoint.ConnectedTo, eventName, e);
							}
						}

						// Attachments at connection points
						foreach (ConnectionPoint connectionPoint in ConnectionPoints)
						{
							if (connectionPoint.ConnectionsCount == 0)
							{
								continue;
							}
							// Each connection point can veto forwarding separately from the
							// element-wide check above.
							if (!CanRebroadcastEvent(source, connectionPoint, eventName, e))
							{
								continue;
							}

							foreach (PlugPoint plugPoint in connectionPoint.Connections)
							{
								if (plugPoint.Owner.IsConnector && plugPoint.Type == PlugPointType.Start)
								{
									plugPoint.Owner.RaiseBroadcastedEvent(source, plugPoint, eventName, e);
								}
							}
						}
						rebroadcastedEvents.Remove(currentBroadcastedEvent);
					}
				}
			}
		}
		/// <summary>
		/// When the change comes through the Container property mutator, that path raises the
		/// notifications and sets the field; here they are raised and the field cleared only for a
		/// direct removal.
		/// </summary>
		internal void RemoveFromContainer(IElementContainer container)
		{
			if (!containerBeingChangedViaPropertyMutator)
			{
				RaisePropertyChangingEvent("Container");
				if (!containerBeingChangedViaPropertyMutator)
				{
					RaiseHierarchyChangingEvent();
				}
			}
			
			OnRemoveFromContainer(container);

			if (!containerBeingChangedViaPropertyMutator)
			{
				this.container = null;
			}

		}
		/// <summary>
		/// Runs after removal: the hook, then a visit of the element graph so attachments see the
		/// new container chain, skipped while the old container's object is deserializing, then the
		/// Changed notifications matching RemoveFromContainer.
		/// </summary>
		internal void RemoveFromContainerComplete(IElementContainer container)
		{
			OnRemoveFromContainerComplete(container);

			// Notify all local attachments of the change in container chain
			if (!container.Object.Deserializing)
			{
				ContainerChainChangedVisitor visitor = new ContainerChainChangedVisitor();
				visitor.VisitGraph(this);
			}

			if (!containerBeingChangedViaPropertyMutator)
			{
				if (!containerBeingChangedViaPropertyMutator)
				{
					RaiseHierarchyChangedEvent();
				}
				RaisePropertyChangedEvent("Container");
			}
		}
		/// <summary>
		/// Graphics state is saved before PrepareToDraw changes it and restored after Draw, so the
		/// style, opacity and transform set for this element do not carry over to what is rendered
		/// next.
		/// </summary>
		public override void Render(IRenderEngine engine)
		{
			lock (SyncObject)
			{
				engine.OnStartRendering(this);

				IRenderGraphics g = engine.Graphics;
				IRenderGraphicsState initialState = g.SaveState();

				PrepareToDraw(engine);
				Draw(engine);

				g.RestoreState(initialState);
				engine.OnFinishRendering(this);
			}
		}
		/// <summary>
		/// Clearing the angle runs inside an atomic action so it is undone as one step. An
		/// exception from the setter is caught, not rethrown, and ends the action with its failure
		/// flag set.
		/// </summary>
		public void ResetAngle()
		{
			if (Angle != Angle.Empty)
			{
				ActionUtility.RaiseStartAtomicActionEvent(DiagramHostInstanceId, "Reset Angle property", "Reset Angle property value");

				bool success = true;
				try
				{
					Angle = Angle.Empty;
				}
				catch
				{
					success = false;
				}
				finally
				{
					ActionUtility.RaiseEndAtomicActionEvent(DiagramHostInstanceId, !success);
				}
			}
		}
		public void ResetStyle()
		{
			if (style != null)
			{
				style.ClearLocalValue();
			}
		}
		/// <summary>
		/// Makes the element's style chain refer to styles stored in the document. The walk starts
		/// from the root of the shared-style chain and moves up through base styles; at each
		/// ancestor missing from the document or not the same instance as the document's, the style
		/// is reconnected.
		/// </summary>
		protected virtual void ResolveElementStyle(Document document)
		{
			StyleBag styles = document.Styles;

			// Get root shared style
			Style style = Style;
			while (style.SharedStyle != null)
			{
				style = style.SharedStyle;
			}
			
			// Walk through all ancestor styles
			for (Style ancestor = style.BaseStyle; ancestor != null; style = style.BaseStyle, ancestor = style.BaseStyle)
			{
				if (!styles.Contains(ancestor.Name) || styles[ancestor.Name] != ancestor)
				{
					style.DelayValueChangedEvent(true, false);
					try
					{
						// A missing ancestor is cloned into the document, the style now uses the
						// clone, and the walk continues upward.
						if (!styles.Contains(ancestor.Name))
						{
							// Copy the style (including inherited values) and add it to the document
							Style newStyle = ancestor.Clone() as Style;
							styles[ancestor.Name] = newStyle;
							style.SetExternalSource(newStyle, true);
							continue;
						}

						// Inline the ancestor style (if neccessary) and use the current document style as an external style from now on
						Style documentStyle = styles[ancestor.Name];
						// When the document already has a style of that name, values that differ
						// from it are first copied into the style so its appearance is kept, then
						// the document style is used and the walk stops.
						if (!ancestor.CompareValue(documentStyle))
						{
							style.LocalizeDifference(documentStyle);
						}
						style.SetExternalSource(documentStyle, true);
					}
					finally
					{
						style.DelayValueChangedEvent(false, false);
					}
					break;
				}
			}
		}
		/// <summary>
		/// Rotates around the pin point's location.
		/// </summary>
		public virtual bool Rotate(Angle angle)
		{
			return Rotate(angle, PinPoint.Location);
		}
		/// <summary>
		/// An empty angle succeeds without change and a refused rotation returns false. The angle
		/// field is updated directly and a rotate entry is enqueued while modifyingTransformQueue
		/// is set, so the queue handler does not add it again. Example: angle 10, rotate by 20
		/// gives 30 and a queued rotate of 20 around rotateAt. On failure the angle is restored and
		/// the exception rethrown, and Angle changed is still raised.
		/// </summary>
		public virtual bool Rotate(Angle angle, Point2D rotateAt)
		{
			if (angle.IsEmpty)
			{
				return true;
			}

			if (!CanRotate(angle, rotateAt))
			{
				return false;
			}

			RaisePropertyChangingEvent("Angle");

			Angle initialAngle = this.angle;
			bool success = true;

			modifyingTransformQueue = true;
			try
			{
				this.angle += angle;
				TransformQueue.Enqueue(new TransformRotate(angle, rotateAt));
			}
			catch
			{
				success = false;
				this.angle = initialAngle;
				throw;
			}
			finally
			{
				modifyingTransformQueue = false;

				RaisePropertyChangedEvent("Angle");
			}

			return success;
		}
		/// <summary>
		/// Scales around the pin point's location.
		/// </summary>
		public bool Scale(float scaleX, float scaleY)
		{
			return Scale(scaleX, scaleY, PinPoint.Location);
		}
		/// <summary>
		/// After the base part, the Data file is rewritten only when the visual part is dirty or
		/// the storage forces serialization. Any existing Data file is removed and a new one is
		/// created and flushed before SerializeData writes into it; the file is closed in finally.
		/// </summary>
		[Description("Serializes the object's dirty parts using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize(archive);
			DocumentFile newDataFile = null;
			try
			{
                if ((DirtyParts & (int)ObjectPart.Visual) == (int)ObjectPart.Visual || archive.Context.SerializationStorage.ForceSerialization)
                {
					if (archive.Context.ObjectInfoFile.Parent.ContainsFile("Data"))
					{
						archive.Context.ObjectInfoFile.Parent.RemoveFile("Data");
					}
					DocumentFolder folder = archive.Context.ObjectInfoFile.Parent;
					newDataFile = folder.CreateFile("Data");
					folder.Flush();
					StructuredSerializationArchive dataArchive = new StructuredSerializationArchive(newDataFile.Stream, archive.Context);
					SerializeData(dataArchive);
					// Clears only the visual bit, so other dirty parts are still written next
					// time.
					DirtyParts &= ~(int)ObjectPart.Visual; // Clear dirty flag for data
				}
			}
			finally
			{
				if (newDataFile != null)
				{
					newDataFile.Close();
				}
			}
		}
		[Description("Serializes the data part for the element.")]
		protected virtual void SerializeData(StructuredSerializationArchive archive)
		{
		}
		/// <summary>
		/// Writes the element's object info after a version tag, in a fixed field order; optional
		/// values are preceded by a boolean saying whether they follow, so the field order and
		/// flags together define the stream layout.
		/// </summary>
		[Description("Serializes the object info part for the element.")]
		protected override void SerializeObjectInfo(StructuredSerializationArchive archive)
		{
			base.SerializeObjectInfo(archive);
			archive.WriteVersion(1, 0, 0, 0x9);

			// A Page container is written as null; only non-page containers are stored as object
			// references.
			archive.WriteObject(container is Page ? null : container);
			// When the element owns a style that uses a shared style, only the style name and the
			// shared style are written instead of the style object.
			bool shareStyle = Style.SharedStyle != null && ownsStyle;
			archive.Write(shareStyle);
			if (shareStyle)
			{
				archive.WriteHashedString(Style.Name);
				archive.WriteObject(Style.SharedStyle);
			}
			else
			{
				archive.WriteObject(style);
			}
			archive.Write(ownsStyle);
			archive.Write(behaviorNeedsSerialization);
			if (behaviorNeedsSerialization)
			{
				archive.WriteObject(behavior);
			}

			archive.Write(text);
			archive.Write(tooltip);
			// An empty angle writes just the flag; otherwise the angle value follows.
			bool angleIsEmpty = angle.IsEmpty;
			archive.Write(angleIsEmpty);
			if (!angleIsEmpty)
			{
				DomSerializationHelper.WriteAngle(archive, angle);
			}

			bool transformQueueIsEmpty = IsTransformQueueEmpty;
			archive.Write(transformQueueIsEmpty);
			if (!transformQueueIsEmpty)
			{
				archive.WriteObject(transformQueue);
			}

			// A null layers collection and an empty one are both written as empty.
			bool layersIsEmpty = this.layers == null || this.layers.Count == 0;
			archive.Write(layersIsEmpty);
			if (!layersIsEmpty)
			{
				archive.WriteObject(this.layers);
			}

			archive.WriteObject(masterLayer);
			archive.Write(visible);

			archive.Write(pinPointNeedsSerialization);
			if (pinPointNeedsSerialization)
			{
				archive.WriteObject(
					pinPoint, 
					SerializationMethod.Copy  // Don't include the pin point into the serialization cycle so don't pass Store in here
					);
			}

			archive.Write(connectionPointsNeedSerialization);
			if (connectionPointsNeedSerialization)
			{
				archive.WriteObject(connectionPoints);
			}

			archive.Write(plugPointsNeedSerialization);
			if (plugPointsNeedSerialization)
			{
				archive.WriteObject(plugPoints);
			}

			// Unit types
			archive.Write(widthUnitType);
			archive.Write(heightUnitType);
			archive.Write(locationXUnitType);
			archive.Write(locationYUnitType);

			// Full state info
			archive.Write(usingTemporaryStyle);
			archive.Write(opacity);
		}
		/// <summary>
		/// Removes the handlers hooked on behavior; newly built delegates match the hooked ones
		/// because delegate removal compares target and method. Nothing happens when behavior is
		/// null.
		/// </summary>
		protected virtual void UnhookBehaviorEvents()
		{
			if (behavior != null)
			{
				behavior.PropertyChanging -= new PropertyChangedEventHandler(OnBehaviorPropertyChanging);
				behavior.PropertyChanged -= new PropertyChangedEventHandler(OnBehaviorPropertyChanged);	
			}
		}
	}
}
