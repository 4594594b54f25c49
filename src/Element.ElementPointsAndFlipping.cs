using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Security;
using System.Security.Permissions;
using System.Xml.Serialization;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Represents a diagram element (can contains other elements if supports the IElementContainer interface).
	/// </summary>
	public abstract partial class Element : BaseObject, ITraversableHierarchicalObject
	{
		#region DrawText

		protected internal virtual void DrawText(IRenderEngine engine)
		{
			// The caption is skipped during the shadow pass and when the text is empty.
			if (!engine.Graphics.RenderShadow && Text.Length != 0)
			{
				Rectangle2D frameRectangle = this.FrameRectangle;

				// Only box shapes let the text box grow past the frame. Other shapes draw the
				// caption clipped to the frame as it stands.
				if (this.ShapeType == ElementShapeType.TwoDimensional)
				{
					Size2D textSize = frameRectangle.Size;

					MeasurementUnit minTextWidth = frameRectangle.Width;
					// The average glyph width of the alphabet sets the narrowest wrap width, so a
					// very thin frame still fits about one character per line. Without it, text
					// would wrap after every glyph. For example, if the 52 letters measure 260
					// units, a frame narrower than 5 units is widened to 5.
					string minWidthText = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
					MeasurementUnit minWidth = Rendering.MeasureString(engine, minWidthText).Width
						/ (double)minWidthText.Length;
					if (minTextWidth < minWidth)
						minTextWidth = minWidth;

					Size2D strSize = Rendering.MeasureString(engine, Text, minTextWidth);
					// The box grows only vertically here, and it is anchored by the vertical
					// alignment, so the edge the text is aligned to stays fixed.
					if (textSize.Height < strSize.Height)
					{
						textSize.Height = strSize.Height;

						switch (this.Style.TextProperties.VerticalAlignment)
						{
							case VerticalAlignment.Top:
								frameRectangle = new Rectangle2D(frameRectangle.Location, textSize);
								break;

							case VerticalAlignment.Middle:
								frameRectangle = Rectangle2D.FromCenter(frameRectangle.Center, textSize);
								break;

							case VerticalAlignment.Bottom:
								frameRectangle = new Rectangle2D(
									new Point2D(
										frameRectangle.X,
										frameRectangle.Bottom - textSize.Height),
									textSize);
								break;
						}
					}

					// If the wrapped text is at least as wide as the box, the box takes the text's
					// width and is re-centred horizontally. This keeps the vertical position
					// chosen above.
					if (textSize.Width <= strSize.Width) // <= because of rounding errors
					{
						textSize.Width = strSize.Width;
						frameRectangle = Rectangle2D.FromCenter(frameRectangle.Center, textSize);
					}
				}

				Rendering.DrawString(engine, this.Text, frameRectangle);
			}
		}

		#endregion

		#region ElementPointMouseEvent

		internal void ElementPointMouseEvent(ElementPoint elementPoint, MouseEventType eventType, DiagramMouseEventArgs e)
		{
			this.OnElementPointMouseEvent(elementPoint, eventType, e);
		}

		#endregion

		#region ElementPointsChanged

		/// <summary>
		/// Handles the ElementChanged event.
		/// </summary>
		/// <param name="element"></param>
		/// <param name="type"></param>
		/// <param name="e"></param>
		/// <exception cref="ArgumentNullException">If the specified return type is a null reference.</exception>
		protected internal void ElementPointsChanged(Element element, Type type, EventArgs e)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			bool renderAreaChanged = false;

			// Visibility is sampled before and after the cache is cleared, so a change in either
			// direction (points appearing or disappearing) invalidates the render area. The first
			// pair of calls may come from the cache; the second pair is always recomputed.
			if (!this.Deserializing && element == this)
			{
				bool prevVisibleSelected = this.HasVisibleElementPoints(type, true);
				bool prevVisibleNormal = this.HasVisibleElementPoints(type, false);
				string cacheKey = "HasVisibleElementPoints_" + type.Name;
				this.Cache.Remove(cacheKey + "_Selected", false);
				this.Cache.Remove(cacheKey + "_Normal", false);
				// Bounds and visibility for the base ElementPoint type cover every point kind, so
				// a change to any specific type must also drop the ElementPoint entries.
				if (type != typeof(ElementPoint))
				{
					cacheKey = "HasVisibleElementPoints_" + typeof(ElementPoint).Name;
					this.Cache.Remove(cacheKey + "_Selected", false);
					this.Cache.Remove(cacheKey + "_Normal", false);
				}
				bool visibleSelected = this.HasVisibleElementPoints(type, true);
				bool visibleNormal = this.HasVisibleElementPoints(type, false);

				if (prevVisibleSelected || prevVisibleNormal ||
					visibleSelected || visibleNormal)
				{
					// The render area changes only if the points were or are visible in the
					// element's current state. For example, a change to points shown only when
					// selected does not affect an unselected element.
					renderAreaChanged = (this.Selected && (prevVisibleSelected || visibleSelected)) ||
						(!this.Selected && (prevVisibleNormal || visibleNormal));
					// The changing event is raised before the cached bounds are removed, so
					// handlers can still read the old area. The matching changed event is raised
					// at the end, after the parent has been notified.
					if (renderAreaChanged)
						this.RaiseRenderAreaChangingEvent();

					cacheKey = "ElementPointsBounds_" + type.Name + "_All";
					this.Cache.Remove(cacheKey, false);
					if (type != typeof(ElementPoint))
					{
						cacheKey = "ElementPointsBounds_" + typeof(ElementPoint).Name + "_All";
						this.Cache.Remove(cacheKey, false);
					}

					if (prevVisibleSelected || visibleSelected)
					{
						cacheKey = "ElementPointsBounds_" + type.Name + "_Selected";
						this.Cache.Remove(cacheKey, false);
						cacheKey = "RenderArea_" + type.Name + "_Selected";
						this.Cache.Remove(cacheKey, false);
						if (type != typeof(ElementPoint))
						{
							cacheKey = "ElementPointsBounds_" + typeof(ElementPoint).Name + "_Selected";
							this.Cache.Remove(cacheKey, false);
							cacheKey = "RenderArea_" + typeof(ElementPoint).Name + "_Selected";
							this.Cache.Remove(cacheKey, false);
						}
					}
					if (prevVisibleNormal || visibleNormal)
					{
						cacheKey = "ElementPointsBounds_" + type.Name + "_Normal";
						this.Cache.Remove(cacheKey, false);
						cacheKey = "RenderArea_" + type.Name + "_Normal";
						this.Cache.Remove(cacheKey, false);
						if (type != typeof(ElementPoint))
						{
							cacheKey = "ElementPointsBounds_" + typeof(ElementPoint).Name + "_Normal";
							this.Cache.Remove(cacheKey, false);
							cacheKey = "RenderArea_" + typeof(ElementPoint).Name + "_Normal";
							this.Cache.Remove(cacheKey, false);
						}
					}
				}
			}

			if (element == this)
				this.OnElementPointsChanged(type, e);

			// A proxy-owned element does not propagate to its container; only elements with no
			// proxy owner bubble the change up the Element hierarchy.
			if (this.ProxyOwner == null)
			{
				IElementContainer container = this.Container;
				Element elem = container as Element;
				if (elem != null)
					elem.ElementPointsChanged(element, type, e);
			}

			if (renderAreaChanged)
				this.RaiseRenderAreaChangedEvent();

			if (!this.Deserializing && element == this)
			{
				PropertyChangedEventArgs pce = e as PropertyChangedEventArgs;
				if (pce != null && pce.PropertyName == "Visible")
					this.Invalidate();
			}
		}

		#endregion

		#region ElementPointsChanging

		/// <summary>
		/// Handles the ElementChanging event.
		/// </summary>
		/// <param name="element"></param>
		/// <param name="type"></param>
		/// <param name="e"></param>
		protected internal void ElementPointsChanging(Element element, Type type, EventArgs e)
		{
			if (!this.Deserializing && element == this)
			{
				PropertyChangedEventArgs pce = e as PropertyChangedEventArgs;
				if (pce != null && pce.PropertyName == "Visible")
					this.Invalidate();
			}

			if (this.ProxyOwner == null)
			{
				IElementContainer container = this.Container;
				Element elem = container as Element;
				if (elem != null)
					elem.ElementPointsChanging(element, type, e);
			}

			if (element == this)
				this.OnElementPointsChanging(type, e);
		}

		#endregion

		#region ExecuteDispose

		/// <summary>
		/// Does the real object disposing.
		/// </summary>
		protected override void ExecuteDispose()
		{
			this.UnhookStyleEvents();
			this.UnhookBehaviorEvents();
			this.UnhookTransformQueueEvents();
			this.UnhookPinPointEvents();
			this.UnhookConnectionPointsEvents();
			this.UnhookResizeHandlesEvents();
			this.UnhookRotationPointsEvents();
			this.UnhookControlPointsEvents();
			this.UnhookPlugPointsEvents();
			this.UnhookLayersEvents();

			// The element removes itself from its container only when the container is not being
			// disposed as well. Otherwise the container's collection would be modified while it is
			// being torn down.
			if (container != null)
			{
				if (!container.Object.Disposing)
					container.Elements.Remove(this);

				container = null;
			}
			if (layers != null)
			{
				layers.Dispose();
				layers = null;
			}
			masterLayer = null;
			proxyOwner = null;

			if (style != null)
			{
				// The style is disposed only when this element owns it; a shared style is just
				// released.
				if (ownsStyle)
					style.Dispose();

				ownsStyle = false;
				style = null;
			}
			if (behavior != null)
			{
				behavior.Dispose();
				behavior = null;
			}
			if (transformQueue != null)
			{
				transformQueue.Dispose();
				transformQueue = null;
			}
			if (pinPoint != null)
			{
				pinPoint.Dispose();
				pinPoint = null;
			}
			if (connectionPoints != null)
			{
				// Each point is disposed before the collection that holds it.
				foreach (ConnectionPoint connPoint in connectionPoints)
					connPoint.Dispose();

				connectionPoints.Dispose();
				connectionPoints = null;
			}
			if (plugPoints != null)
			{
				foreach (PlugPoint plugPoint in plugPoints)
					plugPoint.Dispose();

				plugPoints.Dispose();
				plugPoints = null;
			}
			if (controlPoints != null)
			{
				foreach (ControlPoint ctrlPoint in controlPoints)
					ctrlPoint.Dispose();

				controlPoints.Dispose();
				controlPoints = null;
			}
			if (resizeHandles != null)
			{
				foreach (ResizeHandle resHandle in resizeHandles)
					resHandle.Dispose();

				resizeHandles.Dispose();
				resizeHandles = null;
			}
			if (rotationPoints != null)
			{
				foreach (RotationPoint rotPoint in rotationPoints)
					rotPoint.Dispose();

				rotationPoints.Dispose();
				rotationPoints = null;
			}

			this.rebroadcastedEvents = null;
			prevContainer = null;
			if (prevContainerTransforms != null)
			{
				prevContainerTransforms.Dispose();
				prevContainerTransforms = null;
			}

			// The base class is disposed last, after all handlers are unhooked and all members
			// released.
			base.ExecuteDispose();
		}

		#endregion

		#region FinalizeForContainer

		internal bool FinalizeForContainer(IElementContainer container)
		{
			// Action recording is turned off while the element is finalized for its container, so
			// this setup does not enter the document's action history. The finally block turns
			// recording back on even if finalization throws.
			Document doc = null;
			if (container is Page)
				doc = (container as Page).Document;
			else if (container is ElementContainer)
				doc = (container as ElementContainer).Document;
			if (doc != null)
				doc.RecordingActions = false;

			bool ret = false;
			try
			{
				ret = this.OnFinalizeForContainer(container);
			}
			finally
			{
				if (doc != null)
					doc.RecordingActions = true;
			}

			// The hierarchy change is raised only when the element really ended up in this
			// container, the container is not deserializing, and the change was not made through
			// the property mutator.
			if (!container.Object.Deserializing && this.Container == container && !this.containerBeingChangedViaPropertyMutator)
				this.RaiseHierarchyChangedEvent();

			return ret;
		}

		#endregion

		#region FlipX

		/// <summary>
		/// Flips element horizontally about the pin point location (the x-axis value).
		/// </summary>
		/// <returns>True if the element is successfully flipped; otherwise False.</returns>
		public virtual bool FlipX()
		{
			return this.FlipX(this.PinPoint.Location);
		}

		/// <summary>
		/// Flips element horizontally about the specified point (the x-axis value).
		/// </summary>
		/// <returns>True if the element is successfully flipped; otherwise False.</returns>
		public virtual bool FlipX(Point2D point)
		{
			if (!this.CanFlipX(point))
				return false;

			// The flag marks that the queue is being changed from inside the element, for the
			// duration of the enqueue. It is cleared right after, but not inside a finally block.
			this.modifyingTransformQueue = true;
			this.TransformQueue.Enqueue(new TransformFlip(FlipType.FlipX, point));
			this.modifyingTransformQueue = false;
			return true;
		}

		#endregion

		#region FlipXY

		/// <summary>
		/// Flips element horizontally and vertically (180 degree rotation) about the pin point location.
		/// </summary>
		/// <returns>True if the element is successfully flipped; otherwise False.</returns>
		public virtual bool FlipXY()
		{
			return this.FlipXY(this.PinPoint.Location);
		}

		/// <summary>
		/// Flips element horizontally and vertically (180 degree rotation) about the specified point.
		/// </summary>
		/// <returns>True if the element is successfully flipped; otherwise False.</returns>
		public virtual bool FlipXY(Point2D point)
		{
			if (!this.CanFlipXY(point))
				return false;

			this.modifyingTransformQueue = true;
			this.TransformQueue.Enqueue(new TransformFlip(FlipType.FlipXY, point));
			this.modifyingTransformQueue = false;
			return true;
		}

		#endregion

		#region FlipY

		/// <summary>
		/// Flips element vertically about the pin point location (the y-axis value).
		/// </summary>
		/// <returns>True if the element is successfully flipped; otherwise False.</returns>
		public virtual bool FlipY()
		{
			return this.FlipY(this.PinPoint.Location);
		}

		/// <summary>
		/// Flips element vertically about the specified point (the y-axis value).
		/// </summary>
		/// <returns>True if the element is successfully flipped; otherwise False.</returns>
		public virtual bool FlipY(Point2D point)
		{
			if (!this.CanFlipY(point))
				return false;

			this.modifyingTransformQueue = true;
			this.TransformQueue.Enqueue(new TransformFlip(FlipType.FlipY, point));
			this.modifyingTransformQueue = false;
			return true;
		}

		#endregion

		#region GetChild

		/// <summary>
		/// Gets the child at the specified index.
		/// </summary>
		/// <param name="index">Zero-based index.</param>
		/// <param name="type">Type of children to get.</param>
		public override BaseObject GetChild(int index, Type type)
		{
			throw new NotSupportedException("No children");
		}

		#endregion

		#region GetChildCount

		/// <summary>
		/// Gets the number of direct children.
		/// </summary>
		/// <param name="type">Type of children to count.</param>
		/// <returns>The number of direct children or -1 if unknown.</returns>
		public override int GetChildCount(Type type)
		{
			throw new NotSupportedException("No children");
		}

		#endregion

		#region GetClippingData

		public virtual ElementClippingData GetClippingData()
		{
			// The clipping data works on its own element instance. Its transforms, angle and
			// location are converted to world space by taking in every ancestor's transform queue
			// and angle, from the nearest container outward.
			ElementClippingData retVal = new ElementClippingData(this);

			Element result = retVal.Element;
			result.modifyingTransformQueue = true;
			try
			{
				for (Element parent = this.Container as Element; parent != null; parent = parent.Container as Element)
				{
					if (!parent.IsTransformQueueEmpty)
					{
						foreach (ITransformOperation transform in parent.TransformQueue)
							result.TransformQueue.Enqueue(transform.Clone() as ITransformOperation);
					}
					result.angle += parent.Angle;
				}
			}
			finally
			{
				result.modifyingTransformQueue = false;
			}
			// Setting the world location must not be rejected by move checks, so they are bypassed
			// for this one assignment only.
			result.BypassMoveCheck = true;
			try
			{
				result.Location = CoordinateConverter.ContainerToWorld(this, this.Location);
			}
			finally
			{
				result.BypassMoveCheck = false;
			}
			// The copy keeps no link to a previous container, so it cannot restore transforms from
			// one.
			result.prevContainer = null;
			if (result.prevContainerTransforms != null)
			{
				result.prevContainerTransforms.Dispose();
				result.prevContainerTransforms = null;
			}

			return retVal;
		}

		#endregion

		#region GetClosestElementPoint

		/// <summary>
		/// Gets the neareast element point of the specified type to the specified point.
		/// </summary>
		/// <param name="elementPointType">Element point type.</param>
		/// <param name="point">Source point.</param>
		/// <param name="onlyVisible"></param>
		/// <returns></returns>
		public ElementPoint GetClosestElementPoint(Type elementPointType, Point2D point, bool onlyVisible)
		{
			if (elementPointType == null)
				throw new ArgumentNullException("elementPointType");

			// For the base type with onlyVisible, the search stops early when no point of any kind
			// is visible.
			if (elementPointType == typeof(ElementPoint) && onlyVisible && !this.HasVisibleElementPoints(elementPointType))
				return null;

			bool selectedElementThresholdExceeded = false;
			// On a page with more than 20 selected elements and the threshold enabled, the visible
			// control, pin, rotation and resize points of a selected element are not hit.
			// Connection and plug points are still searched.
			if (this.Selected && this.Page != null && this.Page.UseSelectedElementThreshold && this.Page.SelectedElements.Count > Page.SelectedElementThreshold)
				selectedElementThresholdExceeded = true;

			ElementPoint retVal = null;
			MeasurementUnit minLength = MeasurementUnit.MaxValue;
			// The page point is converted to the container's space, because the point locations
			// compared below are in that space.
			point = CoordinateConverter.PageToContainer(this, point);

			// A kind is searched when the requested type is that kind, a base of it, or derived
			// from it. Each candidate must then match the requested type or derive from it.
			if (elementPointType == typeof(ControlPoint) || typeof(ControlPoint).IsSubclassOf(elementPointType) ||
				elementPointType.IsSubclassOf(typeof(ControlPoint)))
			{
				if ((onlyVisible && !selectedElementThresholdExceeded && this.HasVisibleElementPoints(typeof(ControlPoint))) ||
					!onlyVisible)
				{
					bool showCustomPoints = true;
					bool showGeomPoints = true;
					if (onlyVisible)
					{
						showCustomPoints = this.Selected ?
							(this.Behavior.ShowInSelectedState & ShowElementAttributes.CustomControlPoints) != 0 :
							(this.Behavior.ShowInNormalState & ShowElementAttributes.CustomControlPoints) != 0;
						showGeomPoints = this.Selected ?
							(this.Behavior.ShowInSelectedState & ShowElementAttributes.GeometryControlPoints) != 0 :
							(this.Behavior.ShowInNormalState & ShowElementAttributes.GeometryControlPoints) != 0;
					}

					foreach (ControlPoint ctrlPoint in this.ControlPoints)
					{
						bool isVisible = true;
						if (onlyVisible)
						{
							bool isGeomPoint = ctrlPoint is IGeometryControlPoint;
							// A control point counts as visible only if its category (geometry or
							// custom) is shown in the current selected or normal state, and the
							// point itself is Visible.
							if ((showGeomPoints && isGeomPoint) || (showCustomPoints && !isGeomPoint))
								isVisible = ctrlPoint.Visible;
							else
								isVisible = false;
						}

						if (isVisible)
						{
							if (elementPointType == ctrlPoint.GetType() || ctrlPoint.GetType().IsSubclassOf(elementPointType))
							{
								MeasurementUnit length = new Line(point, ctrlPoint.Location).Length;
								// Strict less-than keeps the first point found at equal distance.
								// Earlier kinds win ties: control, plug, pin, rotation, resize,
								// then connection points.
								if (length < minLength)
								{
									minLength = length;
									retVal = ctrlPoint;
								}
							}
						}
					}
				}
			}

			if (elementPointType == typeof(PlugPoint) || typeof(PlugPoint).IsSubclassOf(elementPointType) ||
				elementPointType.IsSubclassOf(typeof(PlugPoint)))
			{
				if ((onlyVisible && this.HasVisibleElementPoints(typeof(PlugPoint))) ||
					!onlyVisible)
				{
					foreach (PlugPoint plugPoint in this.PlugPoints)
					{
						if (!onlyVisible || plugPoint.Visible)
						{
							if (elementPointType == plugPoint.GetType() || plugPoint.GetType().IsSubclassOf(elementPointType))
							{
								MeasurementUnit length = new Line(point, plugPoint.Location).Length;
								if (length < minLength)
								{
									minLength = length;
									retVal = plugPoint;
								}
							}
						}
					}
				}
			}

			if (elementPointType == typeof(ElementPinPoint) || typeof(ElementPinPoint).IsSubclassOf(elementPointType) ||
				elementPointType.IsSubclassOf(typeof(ElementPinPoint)))
			{
				if ((onlyVisible && !selectedElementThresholdExceeded && this.HasVisibleElementPoints(typeof(ElementPinPoint))) ||
					!onlyVisible)
				{
					if (elementPointType == this.PinPoint.GetType() || this.PinPoint.GetType().IsSubclassOf(elementPointType))
					{
						MeasurementUnit length = new Line(point, this.PinPoint.Location).Length;
						if (length < minLength)
						{
							minLength = length;
							retVal = this.PinPoint;
						}
					}
				}
			}
			if (elementPointType == typeof(RotationPoint) || typeof(RotationPoint).IsSubclassOf(elementPointType) ||
				elementPointType.IsSubclassOf(typeof(RotationPoint)))
			{
				if ((onlyVisible && !selectedElementThresholdExceeded && this.HasVisibleElementPoints(typeof(RotationPoint))) ||
					!onlyVisible)
				{
					foreach (RotationPoint rotPoint in this.RotationPoints)
					{
						if (!onlyVisible || rotPoint.Visible)
						{
							if (elementPointType == rotPoint.GetType() || rotPoint.GetType().IsSubclassOf(elementPointType))
							{
								MeasurementUnit length = new Line(point, rotPoint.Location).Length;
								if (length < minLength)
								{
									minLength = length;
									retVal = rotPoint;
								}
							}
						}
					}
				}
			}
			if (elementPointType == typeof(ResizeHandle) || typeof(ResizeHandle).IsSubclassOf(elementPointType) ||
				elementPointType.IsSubclassOf(typeof(ResizeHandle)))
			{
				if ((onlyVisible && !selectedElementThresholdExceeded && this.HasVisibleElementPoints(typeof(ResizeHandle))) ||
					!onlyVisible)
				{
					foreach (ResizeHandle resHandle in this.ResizeHandles)
					{
						if (!onlyVisible || resHandle.Visible)
						{
							if (elementPointType == resHandle.GetType() || resHandle.GetType().IsSubclassOf(elementPointType))
							{
								MeasurementUnit length = new Line(point, resHandle.Location).Length;
								if (length < minLength)
								{
									minLength = length;
									retVal = resHandle;
								}
							}
						}
					}
				}
			}

			if (elementPointType == typeof(ConnectionPoint) || typeof(ConnectionPoint).IsSubclassOf(elementPointType) ||
				elementPointType.IsSubclassOf(typeof(ConnectionPoint)))
			{
				// This is the last kind searched, so returning early here yields the best match
				// found among the kinds before it.
				if (onlyVisible && !this.HasVisibleElementPoints(typeof(ConnectionPoint)))
					return retVal;

				foreach (ConnectionPoint connPoint in this.ConnectionPoints)
				{
					if (!onlyVisible || connPoint.Visible)
					{
						if (elementPointType == connPoint.GetType() || connPoint.GetType().IsSubclassOf(elementPointType))
						{
							MeasurementUnit length = new Line(point, connPoint.Location).Length;
							if (length < minLength)
							{
								minLength = length;
								retVal = connPoint;
							}
						}
					}
				}
			}

			return retVal;
		}

		#endregion

		#region GetConnectedElements

		/// <summary>
		/// Gets the set of elements connected to the specified connection flow on connection points (both incoming and outgoing).
		/// </summary>
		/// <param name="connectionFlow">Connection flow on the current element.</param>
		/// <param name="onlyDirectConnections">Denotes if to search connections through connectors or only directly.</param>
		/// <returns>A collection of elements connected to this element.</returns>
		public SimpleElementCollection GetConnectedElements(ConnectionFlow connectionFlow, bool onlyDirectConnections)
		{
			SimpleElementCollection retVal = new SimpleElementCollection();

			// This guard stops endless recursion through connector cycles. A re-entrant call
			// returns an empty collection. The flag is not reset if an exception is thrown.
			if (!this.gettingConnectedElements)
			{
				this.gettingConnectedElements = true;

				// A connection point whose Type includes the matching In or Out flag is included,
				// so points that carry both flags count for either flow.
				ConnectionPointType connPointType = (connectionFlow == ConnectionFlow.Incoming) ?
					ConnectionPointType.Input : ConnectionPointType.Output;
				foreach (ConnectionPoint connPoint in this.ConnectionPoints)
				{
					if ((connPoint.Type & connPointType) != 0)
					{
						foreach (Element elem in this.GetConnectedElements(
							connPoint, connectionFlow, onlyDirectConnections))
						{
							if (!retVal.Contains(elem))
								retVal.Add(elem);
						}
					}
				}

				this.gettingConnectedElements = false;
			}

			return retVal;
		}

		/// <summary>
		/// Gets the set of elements connected to the specified connection flow on the specified connection point.
		/// </summary>
		/// <param name="connectionPoint">Connection point on the current element.</param>
		/// <param name="connectionFlow">Connection flow on the current element.</param>
		/// <param name="onlyDirectConnections">Denotes if to search connections through connectors or only directly.</param>
		/// <returns>A collection of elements connected to the specified connection point.</returns>
		public SimpleElementCollection GetConnectedElements(
			ConnectionPoint connectionPoint, ConnectionFlow connectionFlow, bool onlyDirectConnections)
		{
			if (connectionPoint == null)
				throw new ArgumentNullException("connectionPoint");

			SimpleElementCollection retVal = new SimpleElementCollection();

			if (connectionPoint.ConnectionsCount != 0)
			{
				foreach (PlugPoint plugPoint in connectionPoint.Connections)
				{
					// Only connectors are followed from a connection point. A plug of a
					// non-connector element attached here is ignored.
					if (plugPoint.Owner.IsConnector)
					{
						// A connector's Begin plug on this point means the flow goes outgoing from
						// this element; an End plug means it comes incoming.
						ConnectionFlow connFlow = plugPoint.Type == PlugPointType.Start ?
							ConnectionFlow.Outgoing : ConnectionFlow.Incoming;
						if (connFlow == connectionFlow)
						{
							foreach (Element elem in this.GetConnectedElements(
								plugPoint.Owner, connectionFlow, onlyDirectConnections))
							{
								if (!retVal.Contains(elem))
									retVal.Add(elem);
							}
						}
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Gets the set of elements connected to the specified connection flow on the specified connector.
		/// </summary>
		/// <param name="connector">Connector.</param>
		/// <param name="connectionFlow">Connection flow.</param>
		/// <param name="onlyDirectConnections">
		/// True to find connected elements through connectors; otherwise false.
		/// </param>
		/// <returns>A collection of elements connected to the specified connector.</returns>
		protected SimpleElementCollection GetConnectedElements(Element connector, ConnectionFlow connectionFlow,
			bool onlyDirectConnections)
		{
			if (connector == null)
				throw new ArgumentNullException("connector");
			if (!connector.IsConnector)
				throw new ArgumentException("Specified element must act as a connector", "connector");

			SimpleElementCollection retVal = new SimpleElementCollection();

			foreach (PlugPoint plugPoint in connector.PlugPoints)
			{
				// For an incoming flow the element at the connector's Begin end is collected, and
				// for an outgoing flow the element at its End end.
				if (connectionFlow == ConnectionFlow.Incoming && plugPoint.Type != PlugPointType.Start)
					continue;
				if (connectionFlow == ConnectionFlow.Outgoing && plugPoint.Type != PlugPointType.End)
					continue;

				if (plugPoint.ConnectedTo != null && plugPoint.ConnectedTo.Owner != null)
				{
					// When a connector is plugged into another connector, the search continues
					// through it only if searching through connectors is allowed. The recursion
					// becomes direct-only once it reaches a connector that is this element.
					if (plugPoint.ConnectedTo.Owner.IsConnector)
					{
						// If plugPoint.ConnectedTo.Owner
						// is a real reference to elem,
						// we do not need to search through connectors
						if (!onlyDirectConnections)
						{
							foreach (Element elem in connector.GetConnectedElements(
								plugPoint.ConnectedTo.Owner, connectionFlow, plugPoint.ConnectedTo.Owner == this))
							{
								if (!retVal.Contains(elem))
									retVal.Add(elem);
							}
						}
					}
					else if (!retVal.Contains(plugPoint.ConnectedTo.Owner))
						retVal.Add(plugPoint.ConnectedTo.Owner);
				}
			}
			// Connectors that have their own connection points are also followed through those
			// points.
			if (!onlyDirectConnections)
			{
				foreach (Element elem in connector.GetConnectedElements(
					connectionFlow, onlyDirectConnections))
				{
					if (!retVal.Contains(elem))
						retVal.Add(elem);
				}
			}

			return retVal;
		}

		#endregion

		#region GetDefaultElementSizeToInitializeCoordinates

		/// <summary>
		/// Gets the size which should be applied when initializing element coordinates from template, XML file, etc.
		/// </summary>
		/// <returns></returns>
		public virtual Size2D GetDefaultElementSizeToInitializeCoordinates()
		{
			// Imperial is the default when there is no page or the page uses a non-metric unit.
			// Only centimetre and millimetre units select the metric size of 30 × 25 mm instead of
			// 1.25 × 1 in.
			bool imperial = true;
			Page page = this.Page;
			if (page != null)
			{
				MeasurementUnitType unitType = page.PageUnitType;
				if (unitType == MeasurementUnitType.Centimeter || unitType == MeasurementUnitType.Millimeter ||
					unitType == MeasurementUnitType.Millimeter100 || unitType == MeasurementUnitType.MillimeterThousandth)
					imperial = false;
			}

			Size2D retVal = new Size2D(
				imperial ?
					(MeasurementUnit)new MeasurementUnit(1.25, MeasurementUnitType.Inch) :
					(MeasurementUnit)new MeasurementUnit(30, MeasurementUnitType.Millimeter),
				imperial ?
					(MeasurementUnit)new MeasurementUnit(1, MeasurementUnitType.Inch) :
					(MeasurementUnit)new MeasurementUnit(25, MeasurementUnitType.Millimeter));

			if (page != null)
			{
				// The default size is given at drawing scale, so it is converted through the page
				// scale and then expressed in the page unit.
				retVal = page.PageSize.Scale.ScaledToOriginal(retVal);
				retVal.SetUnitType(page.PageUnitType);
			}

			return retVal;
		}

		#endregion

		#region GetDefaultHitTestPadSize

		/// <summary>
		/// Gets a size of hit area (added to the total outline thickness of the element) used for hit testing
		/// (when executing HitTest*() or GetElementsAtPoint()).
		/// </summary>
		/// <returns>
		/// A value which has all width dimensions zero if no testing distance should be added to the
		/// default testing area, or positive value if you need a specific distance from the current
		/// element type to use in the hit testing. You can return negative width value to shrink
		/// the default testing area, however it is not recommended because it should be computed
		/// carefully from the complete element's geometry.
		/// </returns>
		/// <remarks>
		/// Note that in this method you do NOT need to take the total outline thickness in account,
		/// because it is added automatically and in accord with the size of zoomed source.
		/// </remarks>
		public virtual MeasurementUnit GetDefaultHitTestPadSize()
		{
			// The pad is 2 pixels, expressed in points, plus the outline weight.
			return UnitPixel.FromPixel(2, MeasurementUnitType.Point) + this.GetOutlineWeight();
		}

		#endregion

		#region GetElementPointCallbackSupported

		public virtual bool GetElementPointCallbackSupported(ElementPoint elementPoint)
		{
			return false;
		}

		#endregion

		#region GetElementPointLocationCallback

		/// <summary>
		/// Gets location of element's point based on given element point (see remarks).
		/// </summary>
		/// <param name="elementPoint">
		/// Element point to get location for. It can be any element point of this element (including ConnectionPoint).
		/// </param>
		/// <returns>Location of an element point</returns>
		/// <remarks>
		/// The user uses CallbackProperty class to specify the type of this method
		/// and pass it as show in the example below:
		/// </remarks>
		/// <exception cref="NotSupportedException">
		/// When an element point's position type is type of ElementPointPositionType.Custom
		/// and this method is not implemented.
		/// </exception>
		/// <example>
		/// MyElementPointLocationCallback[] dynamicProperties = new MyElementPointLocationCallback[]
		/// {
		///   new MyElementPointLocationCallback(GetElementPointLocationCallback),
		/// };
		/// 
		/// protected override Point2D GetElementPointLocationCallback(
		///   ElementPoint elementPoint)
		/// {
		///   ConnectionPoint connPoint = elementPoint as ConnectionPoint;
		///   if (connPoint == this.InConnectionPoint) // or connPoint.Type == ConnectionPointType.In
		///     return new Point2D(this.Width, 0);
		///   if (connPoint == this.OutConnectionPoint) // or connPoint.Type == ConnectionPointType.Out
		///     return new Point2D(0, 0);
		///   return Point2D.Empty;
		/// }
		/// </example>
		public virtual Point2D GetElementPointLocationCallback(ElementPoint elementPoint)
		{
			throw new NotSupportedException("GetElementPointLocationCallback must be implemented in " +
				"the type that exposes element points which position type is defined as ElementPointPositionType.Custom");
		}

		#endregion

		#region GetElementPointsBounds

		/// <summary>
		/// Gets a bounds of the element point rectangle.
		/// </summary>
		/// <returns></returns>
		public Rectangle2D GetElementPointsBounds()
		{
			return this.GetElementPointsBounds(typeof(ElementPoint), true);
		}

		/// <summary>
		/// Gets a bounds of the element point rectangle.
		/// </summary>
		/// <param name="onlyVisible"></param>
		/// <returns></returns>
		public Rectangle2D GetElementPointsBounds(bool onlyVisible)
		{
			return this.GetElementPointsBounds(typeof(ElementPoint), onlyVisible);
		}

		/// <summary>
		/// Gets a bounds of the element point rectangle.
		/// </summary>
		/// <param name="elementPointType"></param>
		/// <returns></returns>
		public Rectangle2D GetElementPointsBounds(Type elementPointType)
		{
			return this.GetElementPointsBounds(elementPointType, true);
		}

		/// <summary>
		/// Gets a bounds of the element point rectangle.
		/// </summary>
		/// <param name="elementPointType"></param>
		/// <param name="onlyVisible"></param>
		/// <returns></returns>
		public Rectangle2D GetElementPointsBounds(Type elementPointType, bool onlyVisible)
		{
			return this.GetElementPointsBounds(elementPointType, onlyVisible, this.Selected);
		}
		
		/// <summary>
		/// Gets a bounds of the element point rectangle.
		/// </summary>
		/// <param name="elementPointType"></param>
		/// <param name="onlyVisible"></param>
		/// <param name="selected"></param>
		/// <returns></returns>
		public virtual Rectangle2D GetElementPointsBounds(Type elementPointType, bool onlyVisible, bool selected)
		{
			if (elementPointType == null)
				throw new ArgumentNullException("elementPointType");

			// The cache key combines the point type and visibility mode. An example is
			// "ElementPointsBounds_ControlPoint_Selected". ElementPointsChanged removes these
			// exact keys, so both must be changed together.
			string cacheKey = "ElementPointsBounds_" + elementPointType.Name + "_" +
				(onlyVisible ? (selected ? "Selected" : "Normal") : "All");
			if (this.Cache.Contains(cacheKey))
				return (Rectangle2D)this.Cache[cacheKey];

			// An empty result is cached as well, including when nothing is visible.
			Rectangle2D retVal = Rectangle2D.Empty;

			if ((!onlyVisible || this.HasVisibleElementPoints(elementPointType, selected)))
			{
				bool elementPointsAreVisible = false;

				bool isElementPointType = (elementPointType == typeof(ElementPoint));
				Rectangle2D originRect = this.ElementPointsOriginRectangle;

				if (isElementPointType || elementPointType == typeof(ElementPinPoint) ||
					typeof(ElementPinPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(ElementPinPoint)))
				{
					if ((!onlyVisible || this.HasVisibleElementPoints(typeof(ElementPinPoint), selected)))
					{
						ElementPinPoint pinPoint = this.PinPoint;
						if (elementPointType == pinPoint.GetType() || pinPoint.GetType().IsSubclassOf(elementPointType))
						{
							elementPointsAreVisible = true;
							// The pin point and connection points are added only when their
							// position is custom or offset. In the default position they lie on
							// the origin rectangle, which is covered below anyway.
							if (pinPoint.PositionType == ElementPointPositionType.Custom ||
								!pinPoint.Offset.IsEmpty)
							{
								Point2D invLoc = GetInvertedPoint(pinPoint.Location);
								// Points lying inside the origin rectangle (checked in
								// untransformed space) are already inside the padded rectangle
								// added below.
								if (!originRect.Contains(invLoc))
									retVal.Union(pinPoint.Bounds);
							}
						}
					}
				}
				if (isElementPointType || elementPointType == typeof(RotationPoint) ||
					typeof(RotationPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(RotationPoint)))
				{
					if ((!onlyVisible || this.HasVisibleElementPoints(typeof(RotationPoint), selected)))
					{
						elementPointsAreVisible = this.RotationPoints.Count > 0;

						// For a non-box shape with the pin centred and no offset, the rotation
						// points are assumed to lie inside the padded rectangle and are not
						// checked one by one.
						if (this.ShapeType == ElementShapeType.TwoDimensional || // always pass if the shape type is box
							this.PinPoint.PositionType != ElementPointPositionType.MiddleCenter || // always pass if the pin point position type is not at the center
							!this.PinPoint.Offset.IsEmpty) // always pass if the pin point offset is not empty
						{
							foreach (RotationPoint rotPoint in this.RotationPoints)
							{
								if (elementPointType == rotPoint.GetType() || rotPoint.GetType().IsSubclassOf(elementPointType))
								{
									if (!onlyVisible || rotPoint.Visible)
									{
										Point2D invLoc = GetInvertedPoint(rotPoint.Location);
										if (!originRect.Contains(invLoc))
											retVal.Union(rotPoint.Bounds);
									}
								}
							}
						}
					}
				}
				if (isElementPointType || elementPointType == typeof(ConnectionPoint) ||
					typeof(ConnectionPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(ConnectionPoint)))
				{
					if ((!onlyVisible || this.HasVisibleElementPoints(typeof(ConnectionPoint), selected)))
					{
						foreach (ConnectionPoint connPoint in this.ConnectionPoints)
						{
							if (elementPointType == connPoint.GetType() || connPoint.GetType().IsSubclassOf(elementPointType))
							{
								if (!onlyVisible || connPoint.Visible)
								{
									elementPointsAreVisible = true;
									if (connPoint.PositionType == ElementPointPositionType.Custom ||
										!connPoint.Offset.IsEmpty)
									{
										Point2D invLoc = GetInvertedPoint(connPoint.Location);
										if (!originRect.Contains(invLoc))
											retVal.Union(connPoint.Bounds);
									}
								}
							}
						}
					}
				}
				if (isElementPointType || elementPointType == typeof(ControlPoint) ||
					typeof(ControlPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(ControlPoint)))
				{
					if ((!onlyVisible || this.HasVisibleElementPoints(typeof(ControlPoint), selected)))
					{
						bool showCustomPoints = !onlyVisible || (selected ?
							(this.Behavior.ShowInSelectedState & ShowElementAttributes.CustomControlPoints) != 0 :
							(this.Behavior.ShowInNormalState & ShowElementAttributes.CustomControlPoints) != 0);
						bool showGeomPoints = !onlyVisible || (selected ?
							(this.Behavior.ShowInSelectedState & ShowElementAttributes.GeometryControlPoints) != 0 :
							(this.Behavior.ShowInNormalState & ShowElementAttributes.GeometryControlPoints) != 0);

						foreach (ControlPoint ctrlPoint in this.ControlPoints)
						{
							bool isGeomPoint = ctrlPoint is IGeometryControlPoint;
							if ((showGeomPoints && isGeomPoint) || (showCustomPoints && !isGeomPoint))
							{
								elementPointsAreVisible = true;
								if (elementPointType == ctrlPoint.GetType() || ctrlPoint.GetType().IsSubclassOf(elementPointType))
								{
									if (!onlyVisible || ctrlPoint.Visible)
									{
										Point2D invLoc = GetInvertedPoint(ctrlPoint.Location);
										if (!originRect.Contains(invLoc))
											retVal.Union(ctrlPoint.Bounds);
									}
								}
							}
						}
					}
				}

				// Resize handles and plug points add no bounds of their own. They only make the
				// padded origin rectangle count when no other kind already did.
				if (!elementPointsAreVisible)
				{
					if (isElementPointType || elementPointType == typeof(ResizeHandle) ||
						typeof(ResizeHandle).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(ResizeHandle)))
					{
						if ((!onlyVisible || this.HasVisibleElementPoints(typeof(ResizeHandle), selected)))
						{
							elementPointsAreVisible = true;
						}
					}
				}
				if (!elementPointsAreVisible)
				{
					if (isElementPointType || elementPointType == typeof(PlugPoint) ||
						typeof(PlugPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(PlugPoint)))
					{
						if ((!onlyVisible || this.HasVisibleElementPoints(typeof(PlugPoint), selected)))
						{
							elementPointsAreVisible = true;
						}
					}
				}

				if (elementPointsAreVisible)
				{
					Size2D originRectSize = originRect.Size;
					// The 15-pixel pad is applied at screen size. The size is converted to page
					// units, zoomed, padded on each axis, then unzoomed and converted back, so the
					// margin stays about 15 pixels at any zoom.
					originRectSize = CoordinateConverter.ContainerToPage(this, originRectSize);
					if (this.Page != null)
						originRectSize = this.Page.ZoomLevel.OriginalToZoomed(originRectSize);
					originRectSize.Width += UnitPixel.FromPixel(15, this.UnitType);
					originRectSize.Height += UnitPixel.FromPixel(15, this.UnitType);
					if (this.Page != null)
						originRectSize = this.Page.ZoomLevel.ZoomedToOriginal(originRectSize);
					originRectSize = CoordinateConverter.PageToContainer(this, originRectSize);

					Rectangle2D addRect = Rectangle2D.FromCenter(originRect.Center, originRectSize);
					addRect = this.GetTransformedGeometryPrimitiveBounds(addRect);
					retVal.Union(addRect);
				}

				retVal.SetUnitType(this.UnitType);
			}
			this.Cache.Add(cacheKey, retVal, true);
			return retVal;
		}

		#endregion
	}
}
