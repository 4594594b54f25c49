using System;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Specifies an element point that is based on a geometry primitive.
	/// </summary>
	public abstract class GeometryControlPoint : ControlPoint, IGeometryControlPoint
	{
		/// <summary>
		/// Specifies the color to be used when drawing hints for active points.
		/// </summary>
		public static Color HintActiveColor;
		/// <summary>
		/// Specifies the color to be used when drawing hints for inactive points.
		/// </summary>
		public static Color HintInactiveColor;
		/// <summary>
		/// Specifies the style to be used when drawing hints for active points.
		/// </summary>
		public static OutlineProperties HintOutlineProperties;

		private IGeometryPrimitive geometry = null;
		private PrimitiveElement proxyElementForInteractiveMove;

		/// <summary>
		/// Initializes the static hint colors and outline style.
		/// </summary>
		static GeometryControlPoint()
		{
			// Alpha 192 of 255 draws hints mostly opaque, so the shape beneath still shows through
			// a little.
			HintActiveColor = Color.FromArgb(192, Color.Black);
			HintInactiveColor = Color.FromArgb(192, Color.LightSalmon);
			HintOutlineProperties = new OutlineProperties();
			// Called before the hint styles are set so these values stay on this shared static
			// instance.
			HintOutlineProperties.Localize(false);
			HintOutlineProperties.DashStyle = LineDashStyle.Dot;
			HintOutlineProperties.JoinStyle = LineJoinStyle.Square;
			HintOutlineProperties.EnableAntialiasing = true;
		}

		/// <summary>
		/// Initializes a new instance of the GeometryControlPoint class.
		/// </summary>
		/// <param name="geometry">The geometry primitive linked to the element point.</param>
		/// <exception cref="System.ArgumentNullException">The geometry parameter is null.</exception>
		protected GeometryControlPoint(IGeometryPrimitive geometry) : base(ElementPointPositionType.Custom)
		{
			if (geometry == null) throw new ArgumentNullException("geometry");
			this.geometry = geometry;
		}

		/// <summary>
		/// Applies a given offset to the given geometry.
		/// </summary>
		/// <param name="geometry">The primitive to be modified with the offset.</param>
		/// <param name="offset">The offset to be applied.</param>
		protected abstract void ApplyOffset(IGeometryPrimitive geometry, Size2D offset);

		/// <summary>
		/// Allows the element point to create its proxy object to support interactive move.
		/// </summary>
		/// <remarks>By default, the Geometry object is cloned and considered active.
		/// The point that is in interactive move is contained within a parent of GeometryControlPoint type.
		/// Custom implementation may return null, in this case the point is in interactive move, but no proxy is shown.</remarks>
		protected virtual PrimitiveElement CreateProxyForInteractiveMove()
		{
			// The proxy is drawn from a clone, so dragging changes only the copy until the move is
			// committed through Move.
			PrimitiveElement proxy = (Geometry.Clone() as IGeometryPrimitive).ToElement() as PrimitiveElement;
			proxy.ProxyOwner = this.Owner;
			// hide the text (which is not movable) when shape polyline's internal geometry is not the set as visual
			if ((Owner is ElementPolyspline) && (Geometry != (Owner as ElementPolyspline).InternalGeometry)) proxy.Text = string.Empty;
			//
			proxy.Behavior.ShowInNormalState |= ShowElementAttributes.GeometryControlPoints;
			return proxy;
		}

		/// <summary>
		/// Overridden to provide drawing of interactive tools associated with the point.
		/// </summary>
		public override void DrawTool(IRenderEngine engine, Size2D offset)
		{
			// DrawTool shifts the proxy by the offset, renders it, then shifts it back, so the
			// proxy is left where it was after every draw.
			if (ProxyElementForInteractiveMove == null) return;
			bool applyOffset = !offset.IsEmpty;
			if (applyOffset)
			{
				ApplyOffset(ProxyElementForInteractiveMove.InternalGeometry, offset);
			}
			//
			ProxyElementForInteractiveMove.Render(engine);
			//
			if (applyOffset)
			{
				// The opposite offset undoes the earlier shift; drawing the same proxy repeatedly
				// does not add up offsets.
				ApplyOffset(ProxyElementForInteractiveMove.InternalGeometry, -offset);
			}
		}

		/// <summary>
		/// See <see cref="ElementPoint.EndInteractiveMove()"/>.
		/// </summary>
		public override void EndInteractiveMove()
		{
			if (proxyElementForInteractiveMove != null)
			{
				// The style built in StartInteractiveMove belongs to the proxy and is disposed
				// together with it.
				proxyElementForInteractiveMove.Style.Dispose();
				proxyElementForInteractiveMove.Dispose();
				proxyElementForInteractiveMove = null;
			}
			base.EndInteractiveMove();
		}

		/// <summary>
		/// Overridden to compute the bounding rectangle of tools provided for interactive move of the point.
		/// </summary>
		public override Rectangle2D GetToolBoundingRectangle(Rectangle2D boundingRect, Size2D offset)
		{
			if (Owner != null && ProxyElementForInteractiveMove != null)
			{
				bool applyOffset = !offset.IsEmpty;
				if (applyOffset) ApplyOffset(ProxyElementForInteractiveMove.InternalGeometry, offset);
				//
				IGeometryPrimitive geometry = ProxyElementForInteractiveMove.GetRenderArea(typeof(ElementPoint)) as IGeometryPrimitive;
				// Bounds are converted to page coordinates so the union matches the rectangle
				// passed in.
				geometry = CoordinateConverter.ContainerToPage(ProxyElementForInteractiveMove, geometry) as IGeometryPrimitive;
				boundingRect.Union(geometry.Bounds);
				//
				if (applyOffset) ApplyOffset(ProxyElementForInteractiveMove.InternalGeometry, -offset);
			}
			return boundingRect;
		}

		/// <summary>
		/// See <see cref="ElementPoint.Move(Size2D)"/>.
		/// </summary>
		public override void Move(Size2D offset)
		{
			if (!offset.IsEmpty)
			{
				// An owner that supports the callback makes the change itself; otherwise the
				// offset is applied straight to the geometry.
				if (this.PositionType == ElementPointPositionType.Custom && Owner != null && Owner.GetElementPointCallbackSupported(this))
				{
					Owner.MoveElementPointCallback(this, offset);
				}
				else
				{
					ApplyOffset(geometry, offset);
				}
			}
		}

		/// <summary>
		/// See <see cref="ElementPoint.StartInteractiveMove()"/>.
		/// </summary>
		public override void StartInteractiveMove()
		{
			base.StartInteractiveMove();
			//
			if (Owner != null)
			{
				proxyElementForInteractiveMove = CreateProxyForInteractiveMove();
				if (proxyElementForInteractiveMove == null) return;
				Style style = new Style("ProxyElementForMove", Owner.Style);
				style.OutlineProperties.DashStyle = LineDashStyle.Dash;
				Color color = Element.FrameNormalColor;
				style.OutlineProperties.Color = color;
				color = style.FillProperties.Color;
				// Alpha 128 of 255 draws the proxy about half transparent, keeping the original
				// RGB, so the shape under it stays visible during the drag.
				style.FillProperties.Color = System.Drawing.Color.FromArgb(128, color.R, color.G, color.B);
				color = style.FillProperties.EndColor;
				style.FillProperties.EndColor = System.Drawing.Color.FromArgb(128, color.R, color.G, color.B);
				color = style.TextProperties.Color;
				style.TextProperties.Color = System.Drawing.Color.FromArgb(128, color.R, color.G, color.B);
				proxyElementForInteractiveMove.Style = style;
			}
		}

		// --- Proeprties ---
		/// <summary>
		/// See <see cref="IGeometryControlPoint.ControlPoint"/>.
		/// </summary>
		[Hookable(false)]
		ControlPoint IGeometryControlPoint.ControlPoint { get { return this; } }

		/// <summary>
		/// Identifies the sub-function name that is assigned to this connection point.
		/// </summary>	
		public string NamedFF
		{
			set; get;
		}

		/// <summary>
		/// See <see cref="IGeometryControlPoint.Geometry"/>.
		/// </summary>
		[Hookable(false)]
		[Recordable(false)]
		public IGeometryPrimitive Geometry
		{
			get { return geometry; }
			set
			{
				if (geometry != value)
				{
					geometry = value;
				}
			}
		}

		/// <summary>
		/// Gets the instance of an element that defines the visualization of the element point when in interactive move.
		/// </summary>
		[Hookable(false)]
		protected PrimitiveElement ProxyElementForInteractiveMove { get { return proxyElementForInteractiveMove; } }
	}
}
