/*
 * Provides a drag handle for control point 1 or 2 of one curve in a BezierCurves chain, picked by
 * elementIndex into ControlPoints. Its location is read from the geometry and mapped through the
 * owner's transform, and ApplyOffset moves the point by mapping the drag offset back the other
 * way. When an interactive move starts, the proxy element's neighbouring hidden handles are
 * switched on. While dragging, DrawTool shifts the proxy curve, draws hint lines to the shared
 * point and to the neighbouring curve's opposite control point, and then shifts the curve back.
 * Handles start hidden, and SetVisibility notifies the owner around each change.
 */
using System;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	public sealed class BezierCurvesElementControlPoint : GeometryControlPoint, ICloneable
	{
		#region Fields
		/// <summary>
		/// Either 1 or 2; the constructor rejects any other value.
		/// </summary>
		private int controlPointIndex;
		/// <summary>
		/// Index into the geometry's ControlPoints; it also selects the shared points this handle's
		/// hint lines are drawn from.
		/// </summary>
		private int elementIndex;
		/// <summary>
		/// Combined with base.Visible in the Visible getter, so both must be true for the handle to
		/// show.
		/// </summary>
		private bool visible;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes new instance of the <c>BezierCurvesElementControlPoint</c> class.
		/// </summary>
		/// <param name="geometry">2D geometry object to create control point for.</param>
		/// <param name="elementIndex">Index of Bezier curve.</param>
		/// <param name="controlPointIndex">Index of Bezier curve control point (1 or 2).</param>
		public BezierCurvesElementControlPoint(BezierCurves geometry, int elementIndex, int controlPointIndex)
			: base(geometry)
		{
			// Accepted range is 0 to Count-1; with 3 curves, indices 0, 1 and 2 pass and 3 throws.
			if (elementIndex < 0 || elementIndex > geometry.ControlPoints.Count - 1)
			{
				throw new ArgumentException("Specified Bezier curve index must be greater or equal than 0 and less than the number of curves in the owner element", "elementIndex");
			}

			if (controlPointIndex != 1 && controlPointIndex != 2)
			{
				throw new ArgumentException("Specified geometry Bezier curve control point index must be either 1 or 2", "controlPointIndex");
			}

			this.elementIndex = elementIndex;
			this.controlPointIndex = controlPointIndex;
			base.FillColor = System.Drawing.Color.LightSalmon;
			// Starts hidden; SetVisibility or the proxy setup in CreateProxyForInteractiveMove
			// turns it on.
			this.visible = false;
			
			rarelyModifiedPropertiesNeedSerialization = false;
		}
		#endregion

		protected override void ApplyOffset(IGeometryPrimitive geometry, Size2D offset)
		{
			// The offset is turned into the curve's untransformed space and added to the given
			// geometry's own point, so applying -offset afterwards undoes it.
			Size2D li = offset;

			if (Owner != null)
			{
				li = Owner.GetInvertedVector(li);
			}

			// The point is read, offset and written back, so the change reaches the curve through
			// its setter.
			if (BezierCurveControlPointIndex == 1)
			{
				Point2D p = (geometry as BezierCurves).ControlPoints[BezierCurvesElementIndex].ControlPoint1;
				p.Offset(li);
				(geometry as BezierCurves).ControlPoints[BezierCurvesElementIndex].ControlPoint1 = p;
			}
			else
			{
				Point2D p = (geometry as BezierCurves).ControlPoints[BezierCurvesElementIndex].ControlPoint2;
				p.Offset(li);
				(geometry as BezierCurves).ControlPoints[BezierCurvesElementIndex].ControlPoint2 = p;
			}
		}

		/// <summary>
		/// Builds a handle for the same geometry and indices, so the constructor's range checks run
		/// again, then copies appearance, lock state and the hidden-or-shown flag.
		/// </summary>
		public override object Clone()
		{
			return new BezierCurvesElementControlPoint(Geometry, BezierCurvesElementIndex, BezierCurveControlPointIndex)
				{
					FillColor = this.FillColor,
					OutlineColor = this.OutlineColor,
					ShapeSize = this.ShapeSize,
					ShapeType = this.ShapeType,
                    visible = this.visible,
					Locked = this.Locked,
					rarelyModifiedPropertiesNeedSerialization = this.rarelyModifiedPropertiesNeedSerialization
				};
		}

		/// <summary>
		/// The base builds the proxy with its own handles. This turns on hidden proxy handles that
		/// meet this one at a joint: for point 1 of curve k, point 2 of curve k-1; for point 2 of
		/// curve k, point 1 of curve k+1; plus the proxy's copy of this same handle. Dragging point
		/// 2 of curve 1 shows point 1 of curve 2 and point 2 of curve 1.
		/// </summary>
		protected override PrimitiveElement CreateProxyForInteractiveMove()
		{
			PrimitiveElement proxy = base.CreateProxyForInteractiveMove();
			
			foreach (ControlPoint point in proxy.ControlPoints)
			{
				// Handles that are already visible are left unchanged.
				if (point is BezierCurvesElementControlPoint && !point.Visible)
				{
					BezierCurvesElementControlPoint bcecp = point as BezierCurvesElementControlPoint;
					
					if ((this.BezierCurveControlPointIndex == 1
						&& bcecp.BezierCurveControlPointIndex == 2
						&& bcecp.BezierCurvesElementIndex == this.BezierCurvesElementIndex - 1)
						|| (this.BezierCurveControlPointIndex == 2
						&& bcecp.BezierCurveControlPointIndex == 1
						&& bcecp.BezierCurvesElementIndex == this.BezierCurvesElementIndex + 1)
						|| (this.BezierCurveControlPointIndex == bcecp.BezierCurveControlPointIndex
						&& bcecp.BezierCurvesElementIndex == this.BezierCurvesElementIndex))
					{
						bcecp.SetVisibility(true);
					}
				}
			}
			
			return proxy;
		}

		protected override void DrawNormal(IRenderGraphics graphics, Rectangle2D pointRect)
		{
			// While a proxy for interactive move exists, DrawTool draws the active hint, so no
			// inactive hint is drawn here.
			if (ProxyElementForInteractiveMove == null)
			{
				DrawVisualHint(Location, Geometry, graphics, false);
			}

			base.DrawNormal(graphics, pointRect);
		}

		public override void DrawTool(IRenderEngine engine, Size2D offset)
		{
			base.DrawTool(engine, offset);

			Point2D location = Location;
			// An empty offset skips both the shift and the shift back.
			bool ov = offset.IsEmpty;

			if (!ov)
			{
				location.Offset(offset);
			}

			// The hint is drawn from the proxy's curve, which must be an ElementBezierCurves.
			BezierCurves curve = (ProxyElementForInteractiveMove as ElementBezierCurves).InternalCurve;

			if (!ov)
			{
				// Shifts the proxy curve by the drag offset so the hint lines meet the dragged
				// position. A (5,0) offset here is undone by the (-5,0) one below, leaving the
				// proxy geometry as it was.
				ApplyOffset(curve, offset);
			}

			DrawVisualHint(location, curve, engine.Graphics, true);

			if (!ov)
			{
				ApplyOffset(curve, -offset);
			}
		}

		/// <summary>
		/// Draws in page coordinates with the graphics transform cleared, and saves and restores
		/// the graphics state around the drawing. It draws one line from this handle to its shared
		/// point, and a second from that shared point to the opposite control point of the
		/// neighbouring curve, if there is one.
		/// </summary>
		private void DrawVisualHint(Point2D location, BezierCurves curve, IRenderGraphics graphics, bool interactiveState)
		{
			if( this.Owner != null )
			{
				IRenderGraphicsState state = graphics.SaveState();
				graphics.Transform = null;

				graphics.OutlineProperties = GeometryControlPoint.HintOutlineProperties;
				graphics.OutlineProperties.Color = interactiveState ? HintActiveColor : HintInactiveColor;

				ZoomLevel zoomLevel = (ZoomLevel)graphics.ZoomLevel;

				// Above 100% zoom, the line weight is converted with ZoomedToOriginal.
				if( zoomLevel.Value > 100 )
				{
					graphics.OutlineProperties.Weight = new LineWeight( (IMeasurementUnit)zoomLevel.ZoomedToOriginal(graphics.OutlineProperties.Weight.Weight) );
				}

				Point2D drawLineStart = CoordinateConverter.ContainerToPage(Owner, location);
				// Point 1 of curve k is paired with shared point k, the start of that curve. Point
				// 2 is paired with shared point k+1, its end; for curve 2 point 2, that is shared
				// point 3.
				if (this.BezierCurveControlPointIndex == 1)
				{
					Point2D sl = curve.SharedPoints[this.BezierCurvesElementIndex].Location;
					sl = CoordinateConverter.ContainerToPage(Owner, Owner.GetTransformedPoint(sl));
					graphics.DrawLine(sl.ToPointF(graphics.UnitType), drawLineStart.ToPointF(graphics.UnitType));

					// The first curve has no previous curve, so it gets no second line.
					if (this.BezierCurvesElementIndex != 0)
					{
						Point2D cp2l = curve.ControlPoints[this.BezierCurvesElementIndex - 1].ControlPoint2;
						cp2l = CoordinateConverter.ContainerToPage(Owner, Owner.GetTransformedPoint(cp2l));
						graphics.DrawLine(sl.ToPointF(graphics.UnitType), cp2l.ToPointF(graphics.UnitType));
					}
				}
				else
				{
					Point2D sl = curve.SharedPoints[this.BezierCurvesElementIndex + 1].Location;
					sl = CoordinateConverter.ContainerToPage(Owner, Owner.GetTransformedPoint(sl));
					graphics.DrawLine(sl.ToPointF(graphics.UnitType), drawLineStart.ToPointF(graphics.UnitType));

				    // The last curve has no next curve, so it gets no second line.
				    if (this.BezierCurvesElementIndex != curve.ControlPoints.Count - 1)
				    {
						Point2D cp1l = curve.ControlPoints[this.BezierCurvesElementIndex + 1].ControlPoint1;
					  	cp1l = CoordinateConverter.ContainerToPage(Owner, Owner.GetTransformedPoint(cp1l));
					  	graphics.DrawLine(sl.ToPointF(graphics.UnitType), cp1l.ToPointF(graphics.UnitType));
				    }
				}

				graphics.RestoreState(state);
			}
		}

		/// <summary>
		/// Without an owner, the untransformed geometry point is returned.
		/// </summary>
		protected override Point2D GetCustomElementPointLocation()
		{
			Point2D point = (BezierCurveControlPointIndex == 1) ?
				Geometry.ControlPoints[BezierCurvesElementIndex].ControlPoint1 : Geometry.ControlPoints[BezierCurvesElementIndex].ControlPoint2;

			if (Owner != null)
			{
				point = Owner.GetTransformedPoint(point);
			}

			return point;
		}

		/// <summary>
		/// Does nothing when the value is unchanged. Otherwise it raises the changing event,
		/// notifies the owner before and after the change, and then raises the changed event.
		/// </summary>
		public void SetVisibility(bool visible)
		{
			if (this.visible != visible)
			{
				RaisePropertyChangingEvent("Visible");

				if (Owner != null)
				{
					Owner.ElementPointsChanging(Owner, typeof(BezierCurvesElementControlPoint), new PropertyChangedEventArgs("Visible"));
				}

				this.visible = visible;

				if (Owner != null)
				{
					Owner.ElementPointsChanged(Owner, typeof(BezierCurvesElementControlPoint), new PropertyChangedEventArgs("Visible"));
				}

				RaisePropertyChangedEvent("Visible");
			}
		}

		#region Properties
		[Browsable(false)]
		public int BezierCurveControlPointIndex
		{
			get
			{
				return controlPointIndex;
			}
		}

		[Browsable(false)]
		public int BezierCurvesElementIndex
		{
			get
			{
				return elementIndex;
			}
		}

		[Browsable(false)]
		public override string Description
		{
			get
			{
				return String.Format("Control point {0} of Bezier curve {1}", BezierCurveControlPointIndex, BezierCurvesElementIndex);
			}
		}

		[Hookable(false), Recordable(false)]
		[Browsable(false)]
		internal BezierCurves Geometry
		{
			get
			{
				return base.Geometry as BezierCurves;
			}
			set
			{
				// A null geometry is rejected before it reaches the base.
				if (value == null)
				{
					throw new ArgumentNullException("Geometry");
				}

				base.Geometry = value;
			}
		}

		[DefaultValue(true)]
		[Recordable(false)]
		[Browsable(false)]
		public override bool Visible
		{
			get
			{	
				// The base flag is checked first; a false base value hides the handle whatever the
				// local flag says.
				if (!base.Visible)
				{
					return false;
				}

				return visible;
			}
		}
		#endregion
	}
}
