using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Implements element control point - routing line bridge.
	/// </summary>
	public sealed class RoutingBridgeControlPoint : ControlPoint, IGeometryControlPoint, ICloneable
	{
		private int indexBridge;
		private RoutingBridgeControlPointType type;

		private Size2D proxyAppliedOffset = Size2D.Empty;
        private ElementRoutingLine proxyElementForInteractiveMove = null;

		/// <summary>
		/// Initializes a new instance of the RoutingBridgeControlPoint class with the specified index of routing bridge,
		/// type and position of the element point relative to the element.
		/// </summary>
		/// <param name="indexBridge">The index of routing bridge attached to this control point.</param>
		/// <param name="type">One of the RoutingBridgeControlPointType.</param>
		public RoutingBridgeControlPoint(int indexBridge, RoutingBridgeControlPointType type) : base(ElementPointPositionType.Custom)
		{
			this.indexBridge = indexBridge;
			this.type = type;
			this.FillColor = (type == RoutingBridgeControlPointType.Middle) ? Color.LightBlue : Color.LightGreen;
			this.rarelyModifiedPropertiesNeedSerialization = false;
		}

		/// <summary>
		/// Moves the bridge on the given line, which is either the real owner or its preview clone,
		/// then normalizes its routing points. Angles are kept for any line that is not a
		/// connector, and for a connector only when its container has a routing engine.
		/// </summary>
		private void ApplyOffset(ElementRoutingLine routingLine, Size2D offset)
		{
			// get maintainAngles from owner's state, unless it's connected
			bool maintainAngles = !Owner.IsConnector
				|| Owner.Container.RoutingEngine != null;

			if (this.Type == RoutingBridgeControlPointType.Middle)
			{
				this.MoveAsMiddlePoint(routingLine, offset, maintainAngles);
			}
			else
			{
				this.MoveAsStartOrEndPoint(routingLine, offset, maintainAngles);
			}

			// normalize (align to pixels horizontal and vertical lines)
			routingLine.NormalizeRoutingPoints();
		}

        /// <summary>
        /// Swaps identity with the sibling control point that currently holds the wanted index and
        /// type, so each bridge stays owned by one control point. It does nothing when the identity
        /// is unchanged.
        /// </summary>
        private void ChangeIdentification(int indexBridge, RoutingBridgeControlPointType type)
		{
			if (this.IndexBridge != indexBridge || this.Type != type)
			{
				// find another bridge control point that (to be) used this bridge
				RoutingBridgeControlPoint anotherBridge = null;
				foreach (ControlPoint cp in Owner.ControlPoints)
				{
					if (cp is RoutingBridgeControlPoint)
					{
						RoutingBridgeControlPoint bridge = (RoutingBridgeControlPoint)cp;
						if (bridge.IndexBridge == indexBridge  && bridge.Type == type)
						{
							anotherBridge = bridge;
							break;
						}
					}
				}

				// A type change comes only from a middle handle moved without angle keeping; the
				// routing point MoveBridge inserted gave the line a Start handle at the wanted index.
				if (this.Type != type)
				{
					anotherBridge.type = this.type;

					// exchange colors
					this.type = type;
					Color clr = anotherBridge.FillColor;
					anotherBridge.FillColor = this.FillColor;
					this.FillColor = clr;
				}

				// exchange indexes
				if (anotherBridge != null)
				{
					// The sibling takes over the old index, so after the swap both indexes are
					// still covered.
					anotherBridge.indexBridge = this.indexBridge;
					this.indexBridge = indexBridge;
				}
			}
		}

		/// <summary>
		/// Creates a new RoutingBridgeControlPoint with the same values as a source one.
		/// </summary>
		/// <returns>A copy of this RoutingBridgeControlPoint.</returns>
		public override object Clone()
		{
            return new RoutingBridgeControlPoint(this.IndexBridge, this.Type)
			{
				FillColor = this.FillColor,
				OutlineColor = this.OutlineColor,
				ShapeSize = this.ShapeSize,
				ShapeType = this.ShapeType,
				Locked = this.Locked,
				rarelyModifiedPropertiesNeedSerialization = this.rarelyModifiedPropertiesNeedSerialization
			};
		}

		/// <summary>
		/// Only the middle handle gets a directional cursor, chosen from the segment's normal,
		/// which is its angle plus 90 degrees. For example, a horizontal segment at 0 degrees gives
		/// a normal of 90, which falls in the 67.5 to 112.5 band and returns 2. Start and end
		/// handles always return 0.
		/// </summary>
		private int ComputeCursorIndex()
		{
			if (this.Type != RoutingBridgeControlPointType.Middle)
			{
				return ElementPointCursorHelper.MoveCursorIndex;
			}

			Angle angle = ((ElementRoutingLine)this.Owner).GetBridgeLine(this.IndexBridge).Angle
				+ Angle.Degree90;
			// The bands split the circle into 45-degree sectors centred on 0, 45, 90 and 135
			// degrees, each with its opposite direction. Shared boundaries go to the first branch
			// that matches.
			if ((angle.Degree >= 0 && angle.Degree <= 22.5)
				|| (angle.Degree >= 157.5 && angle.Degree <= 202.5)
				|| (angle.Degree >= 337.5 && angle.Degree <= 360))
			{
				return ElementPointCursorHelper.SizeWECursorIndex;
			}
			else if ((angle.Degree >= 67.5 && angle.Degree <= 112.5)
				|| (angle.Degree >= 247.5 && angle.Degree <= 292.5))
			{
				return ElementPointCursorHelper.SizeNSCursorIndex;
			}
			else if ((angle.Degree >= 112.5 && angle.Degree <= 157.5)
				|| (angle.Degree >= 292.5 && angle.Degree <= 337.5))
			{
				return ElementPointCursorHelper.SizeNESWCursorIndex;
			}
			else
			{
				return ElementPointCursorHelper.SizeNWSECursorIndex;
			}
		}

		/// <summary>
		/// Builds a dashed, half-transparent copy of the owner for live preview. Its ProxyOwner
		/// points back to the owner, so any move applied to it leaves the real line untouched.
		/// </summary>
		private ElementRoutingLine CreateProxyForInteractiveMove()
		{
			ElementRoutingLine clone = Owner.Clone() as ElementRoutingLine;
            clone.ProxyOwner = Owner;

			// apply proxy style
			Style style = new Style("ProxyElementForMove", Owner.Style);
			style.OutlineProperties.DashStyle = LineDashStyle.Dash;
			{
				Color clr = Element.FrameNormalColor;
				style.OutlineProperties.Color = clr;

				clr = style.FillProperties.Color;
				style.FillProperties.Color = Color.FromArgb(128, clr.R, clr.G, clr.B);

				clr = style.FillProperties.EndColor;
				style.FillProperties.EndColor = Color.FromArgb(128, clr.R, clr.G, clr.B);

				clr = style.TextProperties.Color;
				style.TextProperties.Color = Color.FromArgb(128, clr.R, clr.G, clr.B);
			}
			clone.Style = style;

			// Shows the geometry control points on the proxy even in its normal state, so the
			// handles stay visible during the drag.
			clone.Behavior.ShowInNormalState |= ShowElementAttributes.GeometryControlPoints;

			return clone;
		}

		/// <summary>
		/// Draws the representation of user interface of this control point on the specified render engine.
		/// </summary>
		/// <param name="engine">The render engine.</param>
		/// <param name="offset">The offset by which the object is moved from its original position.</param>
		public override void DrawTool(IRenderEngine engine, Size2D offset)
		{
			// prepare proxy element
			if (this.proxyElementForInteractiveMove == null || offset != this.proxyAppliedOffset)
			{
				// remove unused proxy
				if (this.proxyElementForInteractiveMove != null)
				{
					this.proxyElementForInteractiveMove.Style.Dispose();
					this.proxyElementForInteractiveMove.Dispose();
				}

				// prepare new proxy
				this.proxyElementForInteractiveMove = this.CreateProxyForInteractiveMove();
				if (!offset.IsEmpty)
				{
					this.ApplyOffset(this.proxyElementForInteractiveMove, offset);
				}

				this.proxyAppliedOffset = offset;
			}

			// render the element
			this.proxyElementForInteractiveMove.Render(engine);
		}

		/// <summary>
		/// Disposes the preview proxy and its own style, and resets the cached offset so the next
		/// drag rebuilds from scratch.
		/// </summary>
		public override void EndInteractiveMove()
		{
			// remove proxy
			if (this.proxyElementForInteractiveMove != null)
			{
				this.proxyElementForInteractiveMove.Style.Dispose();
				this.proxyElementForInteractiveMove.Dispose();
				this.proxyElementForInteractiveMove = null;
			}
			this.proxyAppliedOffset = Size2D.Empty;

			base.EndInteractiveMove();
		}

		/// <summary>
		/// Gets a location of the element point, which position type is set to ElementPointPositionType.Custom.
		/// </summary>
		/// <returns>Location of the element point.</returns>
		protected override Point2D GetCustomElementPointLocation()
		{
			ElementRoutingLine line = (ElementRoutingLine)Owner;
			if (this.Type == RoutingBridgeControlPointType.Middle)
			{
				return line.GetBridgeMiddlePoint(this.IndexBridge);
			}
			else
			{
				Line bridgeLine = line.GetBridgeLine(this.IndexBridge);
				return (this.Type == RoutingBridgeControlPointType.Start) ? bridgeLine.StartPoint : bridgeLine.EndPoint;
			}
		}

		/// <summary>
		/// Updates the bounding rectangle of this UI representation of control point.
		/// </summary>
		/// <param name="boundingRect">The bounding rectangle of the control point.</param>
		/// <param name="offset">The offset by which the object is moved from its original position.</param>
		/// <returns>The bounding rectangle.</returns>
		public override Rectangle2D GetToolBoundingRectangle(Rectangle2D boundingRect, Size2D offset)
		{
			// This block runs only when a proxy already exists, so the null test inside it is
			// always false. It rebuilds the proxy only when the offset has changed.
			if (this.Owner != null && this.proxyElementForInteractiveMove != null)
			{
				// prepare proxy element
				if (this.proxyElementForInteractiveMove == null || offset != this.proxyAppliedOffset)
				{
					// remove unused proxy
					if (this.proxyElementForInteractiveMove != null)
					{
						this.proxyElementForInteractiveMove.Style.Dispose();
						this.proxyElementForInteractiveMove.Dispose();
					}

					// prepare new proxy
					this.proxyElementForInteractiveMove = this.CreateProxyForInteractiveMove();
					if (!offset.IsEmpty)
					{
						this.ApplyOffset(this.proxyElementForInteractiveMove, offset);
					}

					this.proxyAppliedOffset = offset;
				}

				// get the first control point of proxy and include its area to the bounding rectangle
				IGeometryPrimitive geometry = (IGeometryPrimitive)this.proxyElementForInteractiveMove.GetRenderArea(typeof(ElementPoint));
				geometry = CoordinateConverter.ContainerToPage(this.proxyElementForInteractiveMove, geometry);
				boundingRect.Union(geometry.Bounds);
			}

			return boundingRect;
		}

		/// <summary>
		/// Moves the object by the specified offset.
		/// </summary>
		/// <param name="offset">Offset by which the object is moved from its original position.</param>
		public override void Move(Size2D offset)
		{
			if (!offset.IsEmpty)
			{
				// Owners that support the callback handle the move themselves; otherwise the
				// routing line is edited in place.
				if (this.PositionType == ElementPointPositionType.Custom && this.Owner != null && this.Owner.GetElementPointCallbackSupported(this))
				{
					this.Owner.MoveElementPointCallback(this, offset);
				}
				else
				{
					ElementRoutingLine line = (ElementRoutingLine)Owner;
					// The segment is captured before the move, because MoveBridge may insert
					// routing points and shift the indexes.
					Line bridgeBeforeMove = line.GetBridgeLine(this.IndexBridge);

					this.ApplyOffset(line, offset);

					if (this.Owner != null)
					{
						// Collection-changed events are delayed while indexes are reconciled and
						// released in the finally block, even if the search throws.
						line.RoutingPoints.DelayCollectionChangedEvent(true, true);
						try
						{
							// check if it is necessary to find bridge identification
							bool findBridge = false;
							// An index past the routing point count, or a segment that no longer
							// contains the old start point, means the bridge moved to another
							// index.
							if (line.RoutingPoints.Count < this.IndexBridge)
							{
								findBridge = true;
							}
							else
							{
								Line segment = line.GetBridgeLine(this.IndexBridge);
								if (segment != bridgeBeforeMove && !segment.Contains(bridgeBeforeMove.StartPoint))
								{
									findBridge = true;
								}
							}

							if (findBridge)
							{
								// The bound is inclusive because bridge indexes range from 0 to
								// RoutingPoints.Count; there is one more segment than there are
								// routing points.
								for(int i = 0; i <= line.RoutingPoints.Count; i++)
								{
									if(line.GetBridgeLine(i).Contains(bridgeBeforeMove.StartPoint))
									{
										this.ChangeIdentification(i, this.Type);
										break;
									}
								}
							}
						}
						finally
						{
							line.RoutingPoints.DelayCollectionChangedEvent(false, true);
						}
					}
				}
			}
		}

		private void MoveAsMiddlePoint(ElementRoutingLine routingLine, Size2D offset, bool maintainAngles)
		{
			// This projects the drag onto the segment's normal. sin gives the horizontal share and
			// cos the vertical share, so a horizontal segment at angle 0 takes only the Height
			// component, and a vertical one at 90 degrees takes only the Width component.
			if (maintainAngles)
			{
				Angle angle = routingLine.GetBridgeLine(this.IndexBridge).Angle;
				offset = new Size2D(
					offset.Width * Math.Abs(Math.Sin(angle.Radian)),
					offset.Height * Math.Abs(Math.Cos(angle.Radian)));
			}

			if (!offset.IsEmpty)
			{
				// decide whether to add new line points at the edges of line segment or not
				bool allowModifyStart = true;
				bool allowModifyEnd = true;

				// Holding Shift forbids inserting points at either end, so the segment moves
				// without adding new bends.
				if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
				{
					// constraint where we are moving gets applied
					allowModifyStart = false;
					allowModifyEnd = false;
				}
				else
				{
					// The first and last segments attach to plug points, so a connected end must
					// not gain inserted points.
					if (this.IndexBridge == 0)
					{
						PlugPoint sp = ((ElementRoutingLine)this.Owner).GetPlugPoint(PlugPointType.Start);
						if (sp != null && sp.ConnectedTo != null)
						{
							// line is connected - don't modify it
							allowModifyStart = false;
						}
					}

					if (this.IndexBridge == routingLine.RoutingPoints.Count)
					{
						PlugPoint ep = ((ElementRoutingLine)this.Owner).GetPlugPoint(PlugPointType.End);
						if (ep != null && ep.ConnectedTo != null)
						{
							// line is connected - don't modify it
							allowModifyEnd = false;
						}
					}
				}

				routingLine.MoveBridge(this.IndexBridge, (Point2D)offset, allowModifyStart, allowModifyEnd, maintainAngles);

				// Identity is fixed only on the real owner; the preview proxy has no control
				// points to swap.
				if (routingLine == this.Owner)
				{
					// When an end was not allowed to gain points, MoveBridge changes the point
					// layout, so this handle is re-pointed to the segment it now represents.
					// Without angle keeping, it becomes the start of the next segment. With angle
					// keeping, it skips the two points inserted before it when the start end was
					// kept fixed.
					if (!allowModifyStart || !allowModifyEnd)
					{
						int index = this.IndexBridge;
						RoutingBridgeControlPointType type = this.Type;
						if (!maintainAngles)
						{	// Check - maintain angle is False
							// segment end as start
							index = this.IndexBridge + 1;
							type = RoutingBridgeControlPointType.Start;
						}
						else
						{
							if (!allowModifyStart)
							{	// check if move is allowed from start
								index = this.IndexBridge + 2;
							}
							else
							{
								index = this.IndexBridge;
							}
							type = RoutingBridgeControlPointType.Middle;
						}

						this.ChangeIdentification(index, type);
					}
				}
			}
		}

		/// <summary>
		/// A corner handle joins two segments. Without angle keeping, the single routing point at
		/// the corner is moved freely. A start handle's point sits at IndexBridge - 1 and an end
		/// handle's point at IndexBridge.
		/// </summary>
		private void MoveAsStartOrEndPoint(ElementRoutingLine routingLine, Size2D offset, bool maintainAngles)
		{
			if (!maintainAngles)
			{
				if (this.Type == RoutingBridgeControlPointType.Start)
				{
					routingLine.MoveRoutingPoint(this.IndexBridge - 1, (Point2D)offset);
				}
				else
				{
					routingLine.MoveRoutingPoint(this.IndexBridge, (Point2D)offset);
				}
				return;
			}

			// With angle keeping, the two segments around the corner are each moved along their
			// own normal, so the corner follows both axes while the segments stay orthogonal.
			int index1 = this.IndexBridge - 1;
			int index2 = this.IndexBridge;
			if (this.Type == RoutingBridgeControlPointType.End)
			{
				index1++;
				index2++;
			}

			// move the first segment
			Angle angle = routingLine.GetBridgeLine(index1).Angle;
			Size2D offsetX = new Size2D(
				offset.Width * Math.Abs(Math.Sin(angle.Radian)),
				offset.Height * Math.Abs(Math.Cos(angle.Radian)));
			if (!offsetX.IsEmpty)
			{
				// decide whether to add new line point at the edges of line segment or not
				bool allowModify = true;
				if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
				{
					allowModify = false;
				}
				else if (index1 == 0)
				{
					PlugPoint sp = ((ElementRoutingLine)this.Owner).GetPlugPoint(PlugPointType.Start);
					if (sp != null && sp.ConnectedTo != null)
					{
						// line is connected - don't modify it
						allowModify = false;
					}
				}
				routingLine.MoveBridge(index1, (Point2D)offsetX, allowModify, true, maintainAngles);

				// When no points are allowed at the first segment's ends, two points are inserted,
				// so the second segment's index and this handle's index both move forward by 2.
				if (!allowModify)
				{
					// new routing points hasn been added so shift the index of the second routing point
					if (routingLine == this.Owner)
					{
						this.ChangeIdentification(this.IndexBridge + 2, this.Type);
					}
					index2 += 2;
				}
			}

			// move the second segment
			angle = routingLine.GetBridgeLine(index2).Angle;
			Size2D offsetY = new Size2D(
				offset.Width * Math.Abs(Math.Sin(angle.Radian)),
				offset.Height * Math.Abs(Math.Cos(angle.Radian)));
			if (!offsetY.IsEmpty)
			{
				// decide whether to add new line point at the edges of line segment or not
				bool allowModify = true;
				if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
				{
					allowModify = false;
				}
				else if (index2 == routingLine.RoutingPoints.Count)
				{
					PlugPoint ep = ((ElementRoutingLine)this.Owner).GetPlugPoint(PlugPointType.End);
					if (ep != null && ep.ConnectedTo != null)
					{
						// line is connected - don't modify it
						allowModify = false;
					}
				}
				routingLine.MoveBridge(index2, (Point2D)offsetY, true, allowModify, maintainAngles);
			}
		}

		/// <summary>
		/// Gets the last not normal state object cursor.
		/// </summary>
		/// <value>
		/// Either a normal cursor or null reference if last state was ControlPointState.Normal.
		/// </value>
		[Hookable(false)]
		[System.ComponentModel.Browsable(false)]
		public override Cursor ClickedCursor
		{
			get
			{
				return ElementPointCursorHelper.GetNormalCursor(this.ComputeCursorIndex());
			}
		}

		/// <summary>
		/// Gets the IGeometryControlPoint representing this control point or null if the object doesn't support this interface.
		/// </summary>
		/// <value>The reference to itself.</value>
		[Hookable(false)]
		ControlPoint IGeometryControlPoint.ControlPoint
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		/// Gets or sets the geometry primitive.
		/// </summary>
		/// <value>
		/// A null reference.
		/// </value>
		[Hookable(false)]
		[Recordable(false)]
		IGeometryPrimitive IGeometryControlPoint.Geometry
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gets the description of ControlPoint.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public override string Description
		{
			get
			{
				if (this.Type != RoutingBridgeControlPointType.Middle)
				{
					return "Routing point";
				}
				return "Routing bridge";
			}
		}

		/// <summary>
		/// Gets the size of graphical tool representing the element point.
		/// </summary>
		[Hookable(false)]
		protected override Size2D DisplaySize
		{
			get
			{
				// The middle handle is drawn 4 pixels wide and end handles 5, converted to inches
				// at the primary output device DPI.
				int dia = (this.Type == RoutingBridgeControlPointType.Middle) ? 4 : 5;
				return new Size2D(
					UnitPixel.FromPixel(dia, UnitPixel.PrimaryOutputDeviceDpiX, MeasurementUnitType.Inch),
					UnitPixel.FromPixel(dia, UnitPixel.PrimaryOutputDeviceDpiY, MeasurementUnitType.Inch));
			}
		}
		
		/// <summary>
		/// Gets the last dragged state object cursor.
		/// </summary>
		/// <value>
		/// Either a dragged cursor or null reference if last state wasn't ControlPointState.Dragged.
		/// </value>
		[Hookable(false)]
		[System.ComponentModel.Browsable(false)]
		public override Cursor DraggedCursor
		{
			get
			{
				return ElementPointCursorHelper.GetNormalCursor(this.ComputeCursorIndex());
			}
		}

		/// <summary>
		/// Gets the last hovered state object cursor.
		/// </summary>
		/// <value>
		/// Either a hover cursor or null reference if last state wasn't ControlPointState.Hovered.
		/// </value>
		[Hookable(false)]
		[System.ComponentModel.Browsable(false)]
		public override Cursor HoveredCursor
		{
			get
			{
				if (this.Enabled)
				{
					return ElementPointCursorHelper.GetHoverCursor(this.ComputeCursorIndex());
				}
				else
				{
					return Cursors.No;
				}
			}
		}

		/// <summary>
		/// Gets the index of routing bridge attached to this control point.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public int IndexBridge
		{
			get
			{
				return this.indexBridge;
			}
		}

		/// <summary>
		/// Gets the type of this control point.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public RoutingBridgeControlPointType Type
		{
			get
			{
				return this.type;
			}
		}
	}
}
