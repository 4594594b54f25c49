using System;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Control point for fixed-sized Bezier curves.
	/// </summary>
	public sealed class BezierCurveControlPoint : GeometryControlPoint, ICloneable
	{
		#region Fields
		/// <summary>
		/// Bezier curve control point index (1 or 2).
		/// </summary>
		private int controlPointIndex;

		/// <summary>
		/// Visibility flag.
		/// </summary>
		private bool visible;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes new instance of the <c>BezierCurveControlPoint</c> class.
		/// </summary>
		/// <param name="geometry">2D geometry object to create control point for.</param>
		/// <param name="controlPointIndex">Index of Bezier curve control point (1 or 2).</param>
		public BezierCurveControlPoint(BezierCurve geometry, int controlPointIndex)
			: base(geometry)
		{
			// Index 1 edits ControlPoint1 and is tied to the start point; index 2 edits
			// ControlPoint2 and is tied to the end point.
			if (controlPointIndex != 1 && controlPointIndex != 2)
			{
				throw new ArgumentException("Specified geometry Bezier curve control point index must be either 1 or 2", "controlPointIndex");
			}

			this.controlPointIndex = controlPointIndex;
			this.visible = true;

			base.FillColor = System.Drawing.Color.LightSalmon;
			// Newly created points do not mark the rarely modified properties for serialization.
			rarelyModifiedPropertiesNeedSerialization = false;
		}
		#endregion

		protected override void ApplyOffset(IGeometryPrimitive geometry, Size2D offset)
		{
			Size2D li = offset;
			
			if (Owner != null)
			{
				// The drag offset is in container space; it is turned into the curve's
				// untransformed space before being applied.
				li = Owner.GetInvertedVector(li);
			}

			if (BezierCurveControlPointIndex == 1)
			{
				Point2D p = (geometry as BezierCurve).ControlPoint1;
				p.Offset(li);
				(geometry as BezierCurve).ControlPoint1 = p;
			}
			else
			{
				Point2D p = (geometry as BezierCurve).ControlPoint2;
				p.Offset(li);
				(geometry as BezierCurve).ControlPoint2 = p;
			}
		}

		public override object Clone()
		{
			BezierCurveControlPoint newPoint = new BezierCurveControlPoint(Geometry, BezierCurveControlPointIndex);
			newPoint.FillColor = FillColor;
			newPoint.OutlineColor = OutlineColor;
			newPoint.ShapeSize = ShapeSize;
			newPoint.ShapeType = ShapeType;
			
			// SetVisibility is used so the owner receives the usual change notifications.
			newPoint.SetVisibility(visible);
			newPoint.Locked = Locked;
			newPoint.rarelyModifiedPropertiesNeedSerialization = rarelyModifiedPropertiesNeedSerialization;
			
			return newPoint;
		}

		protected override void DrawNormal(IRenderGraphics graphics, Rectangle2D pointRect)
		{
			// The idle hint is not drawn while dragging; DrawTool draws the active hint instead.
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
			location.Offset(offset);

			// DrawTool expects a proxy from an interactive move; with none this cast gives null.
			DrawVisualHint(location,
				(ProxyElementForInteractiveMove as ElementBezierCurve).InternalCurve, engine.Graphics, true);
		}

		private void DrawVisualHint(Point2D location, BezierCurve curve, IRenderGraphics graphics, bool interactiveState)
		{
			if( this.Owner != null )
			{
				IRenderGraphicsState state = graphics.SaveState();
				// The hint line is drawn in page coordinates, so any current transform is cleared
				// and restored afterwards.
				graphics.Transform = null;

				graphics.OutlineProperties = GeometryControlPoint.HintOutlineProperties;
				graphics.OutlineProperties.Color = interactiveState ? HintActiveColor : HintInactiveColor;

				ZoomLevel zoomLevel = (ZoomLevel)graphics.ZoomLevel;

				// Above 100% zoom the weight is scaled back, so the guide line keeps its thickness
				// on screen.
				if( zoomLevel.Value > 100 )
				{
					graphics.OutlineProperties.Weight = new LineWeight( (IMeasurementUnit)zoomLevel.ZoomedToOriginal(graphics.OutlineProperties.Weight.Weight) );
				}

				// The guide line joins the control point to its own curve end point.
				Point2D drawLineStart = (this.BezierCurveControlPointIndex == 1) ? curve.StartPoint : curve.EndPoint;
				drawLineStart = CoordinateConverter.ContainerToPage(this.Owner, this.Owner.GetTransformedPoint(drawLineStart));
				Point2D drawLineEnd = CoordinateConverter.ContainerToPage(this.Owner, location);
				
				graphics.DrawLine(drawLineStart.ToPointF(graphics.UnitType), drawLineEnd.ToPointF(graphics.UnitType));

				graphics.RestoreState(state);
			}
		}

		protected override Point2D GetCustomElementPointLocation()
		{
			Point2D point = (BezierCurveControlPointIndex == 1) ? Geometry.ControlPoint1 : Geometry.ControlPoint2;

			if (Owner != null)
			{
				point = Owner.GetTransformedPoint(point);
			}
			return point;
		}

		public void SetVisibility(bool visible)
		{
			if (this.visible != visible)
			{
				RaisePropertyChangingEvent("Visible");

				if (Owner != null)
				{
					Owner.ElementPointsChanging(Owner, typeof(BezierCurveControlPoint), new PropertyChangedEventArgs("Visible"));
				}

				this.visible = visible;

				if (Owner != null)
				{
					Owner.ElementPointsChanged(Owner, typeof(BezierCurveControlPoint), new PropertyChangedEventArgs("Visible"));
				}

				RaisePropertyChangedEvent("Visible");
			}
		}

		#region Properties
		/// <summary>
		/// Gets Bezier curve control point index (1 or 2) of control point.
		/// </summary>
		[Browsable(false)]
		public int BezierCurveControlPointIndex
		{
			get
			{
				return controlPointIndex;
			}
		}
		
		/// <summary>
		/// Gets descriptive name of point.
		/// </summary>
		/// <remarks>This property returns <c>Bezier curve control point n</c> text value
		/// where <c>n</c> is this instance's Bezier curve control point index.</remarks>
		[Browsable(false)]
		public override string Description
		{
			get
			{
				return String.Format("Bezier curve control point {0}", BezierCurveControlPointIndex.ToString());
			}
		}

		/// <summary>
		/// Gets or sets 2D geometry object assotiated with control point. Can be used internally only.
		/// </summary>
		[Hookable(false), Recordable(false)]
		[Browsable(false)]
		internal BezierCurve Geometry
		{
			get
			{
				return base.Geometry as BezierCurve;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Geometry");
				}

				base.Geometry = value;
			}
		}

		/// <summary>
		/// Gets the visibility flag of this point. The costum workbech may use this property to
		/// change the appearence of a point (f.ex. draw wider lines or color it diferently).
		/// This property returns <c>True</c> if the current mode is edit mode and respective
		/// attribute of this point is True.
		/// </summary>
		[DefaultValue(true)]
		[Recordable(false)]
		[Browsable(false)]
		public override bool Visible
		{
			get
			{	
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
