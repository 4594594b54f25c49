namespace IxdaLio.DrariRix
{
	using System.ComponentModel;
	using System.Drawing;
	using IxdaLio.DrariRix.Design;
	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.DrariRix.Measurement;

	/// <summary>
	///     Describes a curve control point element point.
	/// </summary>
	public sealed class CurveControlPoint : GeometryControlPoint, System.ICloneable
	{
		/// <summary>
		///     Public constructor.
		/// </summary>
		/// <param name="geometry">The curve geometry.</param>
		public CurveControlPoint( Curve geometry )
			: base( geometry )
		{
			visible   = true;
			FillColor = Color.LightSalmon;

			rarelyModifiedPropertiesNeedSerialization = false;
		}

		/// <summary>
		///     Applies an offset to the specified geometry object.
		/// </summary>
		/// <param name="geometry">The geometry object</param>
		/// <param name="offset">The offset.</param>
		protected override void ApplyOffset( IGeometryPrimitive geometry, Size2D offset )
		{
			// The drag offset is inverted through the owner's transform so it is applied in the
			// curve's untransformed coordinates.
			Size2D inverseOffset = offset;
			
			if ( Owner != null )
			{
				inverseOffset = Owner.GetInvertedVector( inverseOffset );
			}

			Point2D pt = ( geometry as Curve ).ControlPoint;
			// The control point is read, moved and written back, so the change reaches the curve
			// through the ControlPoint setter.
			pt.Offset( (Point2D)inverseOffset );
			(geometry as Curve).ControlPoint = pt;
		}

		#region ICloneable Members

		/// <summary>
		///     Creates a deep copy of the curve control point.
		/// </summary>
		public override object Clone()
		{
			// The clone shares this point's curve geometry rather than copying it.
			CurveControlPoint cloned = new CurveControlPoint(this.Geometry);
			cloned.FillColor = this.FillColor;
			cloned.OutlineColor = this.OutlineColor;
			cloned.ShapeSize = this.ShapeSize;
			cloned.ShapeType = this.ShapeType;
			// The internal visibility flag is copied through SetVisibility, which also raises the
			// Visible change events.
			cloned.SetVisibility(this.visible);
			cloned.Locked = this.Locked;
			cloned.rarelyModifiedPropertiesNeedSerialization = this.rarelyModifiedPropertiesNeedSerialization; 
			return cloned;
		}

		#endregion

		/// <summary>
		///     Draws a normal hint based on the point type.
		/// </summary>
		protected override void DrawNormal( IRenderGraphics graphics, Rectangle2D pointRect )
		{
			//If curve control point is attached to a moving element
			//then the hint is not drawn here.
			if ( ProxyElementForInteractiveMove == null )
			{
				DrawVisualHint( this.Location, Geometry, graphics, false );
			}

			base.DrawNormal( graphics, pointRect );
		}

		/// <summary>
		///     Draws the tool hint.
		/// </summary>
		/// <param name="engine">The render engine to use.</param>
		/// <param name="offset">The hint offset.</param>
		public override void DrawTool( IRenderEngine engine, Size2D offset )
		{
			base.DrawTool( engine, offset );

			Point2D loc = this.Location;
			loc.Offset( (Point2D)offset );

			// This assumes ProxyElementForInteractiveMove is an ElementCurve while a tool hint is
			// drawn; otherwise the cast yields null.
			DrawVisualHint( loc, (ProxyElementForInteractiveMove as ElementCurve).InternalCurve, engine.Graphics, true);
		}

		/// <summary>
		///     Draws a visual cue to indicate where the control point is
		/// </summary>
		/// <param name="location">The control point location.</param>
		/// <param name="curve">The curve the hint is drawn for.</param>
		/// <param name="graphics">Graphics used for drawing.</param>
		/// <param name="interactiveState">True if the hint is drawn during interaction.</param>
		private void DrawVisualHint( Point2D location, Curve curve, IRenderGraphics graphics, bool interactiveState)
		{
			if ( Owner != null )
			{
				IRenderGraphicsState state = graphics.SaveState();
				
				// The transform is cleared so the lines can be drawn straight in page coordinates
				// computed by CoordinateConverter.
				graphics.Transform = null;

				graphics.OutlineProperties = HintOutlineProperties;
				graphics.OutlineProperties.Color = interactiveState? HintActiveColor : HintInactiveColor;
				
				ZoomLevel zoom = (ZoomLevel)graphics.ZoomLevel;
				// Above 100% zoom, the line weight is converted back to its unzoomed value so the
				// hint does not get thicker as the zoom grows. Example: a weight zoomed to 2 at
				// 200% comes back to 1.
				if ( zoom.Value > 100.0 )
				{
					graphics.OutlineProperties.Weight = new LineWeight( (IMeasurementUnit)zoom.ZoomedToOriginal( graphics.OutlineProperties.Weight.Weight ) );
				}

				Point2D controlPoint = CoordinateConverter.ContainerToPage( Owner, location );

				Point2D startPoint = curve.StartPoint;				
				//Hint that curve control point can change
				//even if curve itself is fixed, so transform!
				startPoint = CoordinateConverter.ContainerToPage( Owner, Owner.GetTransformedPoint( startPoint ) );

				Point2D endPoint = curve.EndPoint;
				endPoint = CoordinateConverter.ContainerToPage( Owner, Owner.GetTransformedPoint( endPoint ) );
				
				// The two lines run from each end of the curve to the control point.
				graphics.DrawLine( startPoint.ToPointF( graphics.UnitType ), controlPoint.ToPointF( graphics.UnitType ) );
				graphics.DrawLine( endPoint.ToPointF( graphics.UnitType ),   controlPoint.ToPointF( graphics.UnitType ) );

				// Restoring the state undoes the transform and outline changes made above.
				graphics.RestoreState( state );
			}
		}

		/// <summary>
		///     Gets the location for the control point.
		/// </summary>
		/// <returns>The location.</returns>
		protected override Point2D GetCustomElementPointLocation()
		{
			Point2D location = Geometry.ControlPoint;

			if ( Owner != null )
			{
				// The untransformed control point is moved into the owner's transformed space, to
				// match the start and end points used in the hint.
				location = Owner.GetTransformedPoint( location );
			}

			return location;
		}

		/// <summary>
		///     Sets the visibility state for the point.
		/// </summary>
		/// <param name="visible">The new visible state.</param>
		public void SetVisibility( bool visible )
		{
			if ( this.visible != visible )
			{
				// The order is: property changing, owner changing, assign, owner changed, property
				// changed. Both events are raised only when the value actually differs.
				RaisePropertyChangingEvent( "Visible" );

				if ( Owner != null )
				{
					Owner.ElementPointsChanging( Owner, typeof( CurveControlPoint ), new System.ComponentModel.PropertyChangedEventArgs( "Visible" ) );
				}

				this.visible = visible;

				if ( Owner != null )
				{
					Owner.ElementPointsChanged( Owner, typeof( CurveControlPoint ), new System.ComponentModel.PropertyChangedEventArgs( "Visible" ) );
				}

				RaisePropertyChangedEvent( "Visible" );
			}
		}

		/// <summary>
		///     Gets the description of this curve point.
		/// </summary>
		/// <returns>The string "Curve control point".</returns>
		[Browsable( false )]
		public override string Description
		{
			get { return "Curve control point"; }
		}

		/// <summary>
		///     Gets/set the curve geometry.
		/// </summary>
		[Hookable( false )]
		[Browsable( false )]
		[Recordable(false)]
		internal Curve Geometry
		{
			get
			{
				return base.Geometry as Curve;
			}
			set
			{
				// A null geometry is refused, since the getter and the drawing code dereference
				// it.
				if ( value == null )
				{
					throw new System.ArgumentNullException("Geometry");
				}

				base.Geometry = value;
			}
		}

		/// <summary>
		///     Gets a value indicating whether the ElementPoint is visible.
		/// </summary>
		/// <returns>True if the element point is visible, otherwise false.</returns>
		[Recordable(false)]
		[Browsable( false )]
		[DefaultValue( true )]
		public override bool Visible
		{
			get
			{
				// The point is visible only if the base class allows it and the local flag is also
				// set.
				if ( ! base.Visible )
				{
					return false;
				}

				return visible;
			}
		}

		private bool visible;
	}
}
