using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Defines a rotation resize point.
	/// </summary>
	public sealed class RotationPoint : ElementPoint, ICloneable
	{
		#region Public Static Properties

		/// <summary>
		/// Gets the outline properties of the drawing helper.
		/// </summary>
		public static OutlineProperties HintOutlineProperties = new OutlineProperties();

		#endregion

		/// <summary>
		/// Configures the shared hint pen once for every rotation point. DrawTool changes its dash
		/// style and weight while drawing, so these are only starting values.
		/// </summary>
		static RotationPoint()
		{
			HintOutlineProperties.Localize(false);
			HintOutlineProperties.Color = Color.FromArgb(192, Color.Black);
			HintOutlineProperties.DashStyle = LineDashStyle.Dash;
			HintOutlineProperties.JoinStyle = LineJoinStyle.Square;
			HintOutlineProperties.EnableAntialiasing = true;
		}

		#region Constructors and Destructor

		/// <summary>
		/// Creates a new instance of this type.
		/// </summary>
		public RotationPoint() : base() {  }

		/// <summary>
		/// Creates a new instance of this type.
		/// </summary>
		/// <param name="position">The position type of the point.</param>
		public RotationPoint(ElementPointPositionType position)
			: base(position)
		{
			// Empty makes the first size change compare against a zero size, so the visibility
			// check in OnOwnerSizePositionChanged sees the old size as below the threshold.
			lastSavedOriginRectangleSize = Size2D.Empty;
			FillColor = Color.LightGreen;
			ShapeType = ElementPointShapeType.Circle;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="archive">The archive to retrieve information from.</param>
		[Description("Constructor.")]
		private RotationPoint(StructuredDeserializationArchive archive)
			: base(archive) 
		{
			// Deserialized points start with no saved size; Deserialize then hooks the owner
			// events that fill it in.
			lastSavedOriginRectangleSize = Size2D.Empty;
		}

		/// <summary>
		/// Creates a new instance of this type.
		/// </summary>
		/// <param name="position">The position type of the point.</param>
		/// <param name="offset">The coordinates of the custom position type.</param>
		public RotationPoint(ElementPointPositionType position, Point2DExtended offset)
			: base(position, offset)
		{
			lastSavedOriginRectangleSize = Size2D.Empty;
			FillColor = Color.LightGreen;
			ShapeType = ElementPointShapeType.Circle;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns></returns>
		public override Object Clone()
		{
			// Built through the position and offset constructor, so the copy gets the default fill
			// and shape before the source values overwrite them. The owner and any preview
			// geometry are not copied.
			RotationPoint RotationPoint = new RotationPoint(this.PositionType, this.Offset);
			RotationPoint.FillColor = this.FillColor;
			RotationPoint.OutlineColor = this.OutlineColor;
			RotationPoint.ShapeSize = this.ShapeSize;
			RotationPoint.ShapeType = this.ShapeType;
			RotationPoint.Locked = this.Locked;
			RotationPoint.rarelyModifiedPropertiesNeedSerialization = this.rarelyModifiedPropertiesNeedSerialization;

			return RotationPoint;
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		/// <param name="archive">The archive to use for deserialization</param>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize (archive);
			// The base deserialization sets the owner, so the size handlers can only be attached
			// after it runs.
			HookOwnerEvents();
		}

		/// <summary>
		/// Disposes the object and frees resources for the Garbage Collector.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if (!this.Disposed)
				{
					// Unhooked first so the owner's events no longer reach a disposed point.
					UnhookOwnerEvents();

					if (shapeRotatedElement != null)
					{
						shapeRotatedElement.Dispose();
						shapeRotatedElement = null;
					}

					if (frameRotatedElement != null)
					{
						if (frameRotatedElement is IDisposable)
						{
							(frameRotatedElement as IDisposable).Dispose();
						}
						frameRotatedElement = null;
					}
				}
			}
			finally
			{
				base.Dispose ();
			}
		}

		/// <summary>
		/// Draws the tool on the specified engine.
		/// </summary>
		/// <param name="engine">The RenderEngine object that represents the context to draw on.</param>
		/// <param name="offset">Tool offset.</param>
		public override void DrawTool(IRenderEngine engine, Size2D offset)
		{
			if (Owner == null)
				return;

			Point2D	elementPoint = this.Location;
			Point2D	drawingPoint = elementPoint;
			drawingPoint.Offset(offset);
			Point2D	fixedPoint = this.Owner.PinPoint.Location;

			// Angle swept at the pivot from the handle's current location to the dragged location.
			// The preview, guides and snap emphasis all follow from it.
			Angle	rotationAngle = GenericGeometry2D.CalculateAngle(fixedPoint, elementPoint, drawingPoint);
			Angle	finalAngle = this.Owner.Angle + rotationAngle;
			IRenderGraphics	graphics = engine.Graphics;
			MeasurementUnitType unitType = graphics.UnitType;
			// Everything below changes the transform and outline settings on the shared graphics,
			// so the state is saved here and restored at the end.
			IRenderGraphicsState	state = graphics.SaveState();

			// A zero angle draws no preview, only the guides.
			if (rotationAngle.IsEmpty == false)
			{
				if (shapeRotatedElement != null)
				{
					// Transforms are cleared before and after rendering so the rotation of one
					// frame does not add to the next, or stay on the copy.
					shapeRotatedElement.ClearTransforms();
					shapeRotatedElement.Rotate(rotationAngle, CoordinateConverter.ContainerToPage(this.Owner, this.Owner.Location));
					shapeRotatedElement.Render(engine);
					shapeRotatedElement.ClearTransforms();
				}
				else if (frameRotatedElement != null)
				{
					TransformOperationQueue transformQueue = new TransformOperationQueue(unitType);
                        
					using (transformQueue)
					{
						TransformRotate rotate = new TransformRotate(rotationAngle, CoordinateConverter.ContainerToPage(this.Owner, this.Owner.Location));
						transformQueue.Enqueue(rotate);

						System.Drawing.Drawing2D.Matrix matrix = transformQueue.GetCompositeMatrix(unitType);
						graphics.Transform = matrix;
					}

					// This sets the color on the shared frame outline object itself, so later
					// users of Element.FrameOutlineProperties see it.
					graphics.OutlineProperties = Element.FrameOutlineProperties;
					graphics.OutlineProperties.Color = Element.FrameNormalColor;

					frameRotatedElement.RenderOutline(graphics);
				}
			}
			
			ZoomLevel zoom = (ZoomLevel)graphics.ZoomLevel;

			// The guides are drawn in page coordinates without the preview rotation.
			graphics.Transform = null;
			graphics.OutlineProperties = HintOutlineProperties;
			
			// Above 100% zoom the weight is scaled back so the hint lines keep about the same
			// width on screen.
			if(zoom.Value > 100)
			{
				graphics.OutlineProperties.Weight = new LineWeight(zoom.ZoomedToOriginal(LineWeight.Normal.Weight));
			}

			graphics.OutlineProperties.DashStyle = LineDashStyle.Solid;
			elementPoint	= CoordinateConverter.ContainerToPage(this.Owner, elementPoint);
			drawingPoint	= CoordinateConverter.ContainerToPage(this.Owner, drawingPoint);
			fixedPoint		= CoordinateConverter.ContainerToPage(this.Owner, fixedPoint);
			graphics.DrawLine(fixedPoint.ToPointF(unitType), drawingPoint.ToPointF(unitType));

			// Radius of the guide circle is the pivot-to-handle distance before the drag, so the
			// circle shows the path the handle follows.
			MeasurementUnit	radius = (new Line(elementPoint, fixedPoint)).Length;
			graphics.OutlineProperties.DashStyle = LineDashStyle.Dash;
			Rectangle2D		rect = Rectangle2D.FromLTRB(
				fixedPoint.X - radius,
				fixedPoint.Y - radius,
				fixedPoint.X + radius,
				fixedPoint.Y + radius);

			graphics.DrawEllipse(rect.ToRectangleF(unitType));
			
			Element element = this.Owner.Container as Element;
			Angle	totalAngle = Angle.Degree0;

			// Adds up the angles of all enclosing elements so the horizontal and vertical guides
			// line up with the container's axes rather than the page's.
			while (element != null)
			{
				totalAngle += element.Angle;
				element = element.Container as Element;
			}

			if (totalAngle.IsEmpty == false)
			{
				System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
				using (matrix)
				{
					matrix.RotateAt((float)totalAngle.Degree, fixedPoint.ToPointF(unitType), MatrixOrder.Append);
					graphics.Transform = matrix;
				}
			}

			// The horizontal guide turns solid and thick when the final angle rounds to 0 or 180
			// degrees, showing the shape is level. For example, 179.6 rounds to 180.
			if (Math.Round(finalAngle.Degree) == 0 ||
				Math.Round(finalAngle.Degree) == 180)
			{
				graphics.OutlineProperties.DashStyle = LineDashStyle.Solid;
				graphics.OutlineProperties.Weight = new LineWeight(LineWeightType.Thick);
			}
			else
			{
				graphics.OutlineProperties.DashStyle = LineDashStyle.Dash;
				graphics.OutlineProperties.Weight = new LineWeight(LineWeightType.Normal);
			}

			if (zoom.Value > 100)
			{
				// Applied after the thick/normal choice, because setting that choice replaces any
				// earlier zoom scaling.
				graphics.OutlineProperties.Weight = new LineWeight(zoom.ZoomedToOriginal(graphics.OutlineProperties.Weight.Weight));
			}
			
			// The guide lines run twice the radius each way from the pivot, so they cross the
			// whole circle.
			Point2D	point1 = new Point2D(fixedPoint.X - radius * 2, fixedPoint.Y);
			Point2D	point2 = new Point2D(fixedPoint.X + radius * 2, fixedPoint.Y);
			graphics.DrawLine(point1.ToPointF(unitType), point2.ToPointF(unitType));

			// The vertical guide is emphasized the same way at 90 and 270 degrees.
			if (Math.Round(finalAngle.Degree) == 90 ||
				Math.Round(finalAngle.Degree) == 270)
			{
				graphics.OutlineProperties.DashStyle = LineDashStyle.Solid;
				graphics.OutlineProperties.Weight = new LineWeight(LineWeightType.Thick);
			}
			else
			{
				graphics.OutlineProperties.DashStyle = LineDashStyle.Dash;
				graphics.OutlineProperties.Weight = new LineWeight(LineWeightType.Normal);
			}

			if (zoom.Value > 100)
			{
				graphics.OutlineProperties.Weight = new LineWeight(zoom.ZoomedToOriginal(graphics.OutlineProperties.Weight.Weight));
			}

			Point2D	point3 = new Point2D(fixedPoint.X, fixedPoint.Y - radius * 2);
			Point2D	point4 = new Point2D(fixedPoint.X, fixedPoint.Y + radius * 2);
			graphics.DrawLine(point3.ToPointF(unitType), point4.ToPointF(unitType));
			graphics.RestoreState(state);
		}

		/// <summary>
		/// Ends moving elemen point interactively.
		/// </summary>
		public override void EndInteractiveMove()
		{
			// Drops the preview geometry made in StartInteractiveMove so the next drag builds a
			// new one.
			if (shapeRotatedElement != null)
			{
				shapeRotatedElement.Dispose();
				shapeRotatedElement = null;
			}

			if (frameRotatedElement != null)
			{
				if (frameRotatedElement is IDisposable)
				{
					(frameRotatedElement as IDisposable).Dispose();
				}
				frameRotatedElement = null;
			}

			base.EndInteractiveMove ();
		}

		/// <summary>
		/// Gets element point location in the coordinate system of the owner container if the position type is custom.
		/// </summary>
		protected override Point2D GetCustomElementPointLocation()
		{
			if (this.Owner == null)
				return	 Point2D.Empty;

			// The handle is placed on a circle around the owner's pivot, at the owner's current
			// angle.
			Point2D		point = this.Owner.PinPoint.Location;

			Rectangle2D originRect = this.OriginRectangle;
			MeasurementUnit	rotationPointDistance;

			// With zero width and height there is no distance to use, so the handle sits on the
			// pivot itself.
			if (!originRect.Width.IsEmpty ||
				!originRect.Height.IsEmpty)
			{
				// Radius is 3/8 of the origin width. For example, a width of 80 gives 30.
				rotationPointDistance = originRect.Width * 0.375;
			}
			else
				return point;

			Size2D	frameSize = CalculateFrameSize(this.Owner != null && this.Owner.Page != null ? 
				this.Owner.Page.ZoomLevel : new ZoomLevel(100));

			// Lower limit of two frame widths keeps the handle clear of the pivot on narrow
			// shapes. For example, a 12-wide frame gives at least 24.
			if (rotationPointDistance < frameSize.Width * 2)
			{
				rotationPointDistance = frameSize.Width * 2;
			}

			// The arc goes from 0 to the owner's angle, so its end point is the handle location at
			// radius rotationPointDistance.
			Arc		arc = new Arc(Rectangle2D.FromCenter(point, new Size2D(
				rotationPointDistance * 2, rotationPointDistance * 2)), 0, (float)this.Owner.Angle.Degree);

			return	arc.EndPoint;
		}

		/// <summary>
		/// Gets tool bounding rectangle in the coordinate system of the page.
		/// </summary>
		/// <param name="boundingRect">Bounding rectangle</param>
		/// <param name="offset">Tool offset.</param>
		public override Rectangle2D GetToolBoundingRectangle(Rectangle2D boundingRect, Size2D offset)
		{
			// With no drag preview the base bounds are used.
			if (Owner == null || (shapeRotatedElement == null && frameRotatedElement == null))
				return base.GetToolBoundingRectangle (boundingRect, offset);
			IGeometryPrimitive geometry = shapeRotatedElement != null ? 
				shapeRotatedElement.GetRenderArea(typeof(ElementPoint)) as IGeometryPrimitive : frameRotatedElement.Bounds;
			boundingRect = CoordinateConverter.ContainerToPage(shapeRotatedElement != null ? 
				shapeRotatedElement : this.Owner, geometry).Bounds;

            Point2D pinPoint = this.Owner.PinPoint.Location;
            Point2D point = this.Location;
            Point2D point2 = this.Location;
            point2.Offset(offset);

            Angle rotationAngle = GenericGeometry2D.CalculateAngle(pinPoint, point, point2);

            pinPoint = CoordinateConverter.ContainerToPage(this.Owner, pinPoint);
            point = CoordinateConverter.ContainerToPage(this.Owner, point);
            point2 = CoordinateConverter.ContainerToPage(this.Owner, point2);

			TransformOperationQueue transformQueue = new TransformOperationQueue();
                        
			using (transformQueue)
			{
				TransformRotate rotate = new TransformRotate(rotationAngle, CoordinateConverter.ContainerToPage(this.Owner, this.Owner.Location));
				transformQueue.Enqueue(rotate);

				// The preview bounds are rotated by the same drag angle DrawTool uses, so the
				// region covers what was drawn.
				boundingRect = boundingRect.Transform(transformQueue).Bounds;
			}

            // A square of side four times the radius covers the guide lines, which reach two radii
            // from the pivot in each direction.
            MeasurementUnit	rotationPointDistance = (new Line(point, pinPoint)).Length * 4;

            Rectangle2D rotationPointRect = Rectangle2D.FromCenter(pinPoint, new Size2D(
                rotationPointDistance, rotationPointDistance));
            Rectangle2D elementRect = Rectangle2D.NormalizeRectangle(Rectangle2D.FromLTRB(pinPoint.X, pinPoint.Y, point2.X, point2.Y));
            Rectangle2D unionRect = Rectangle2D.Union(rotationPointRect, elementRect, boundingRect.GetUnitType());
            boundingRect.Union(unionRect);

			return boundingRect;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Attachs handlers to owner events.
		/// </summary>
		private void HookOwnerEvents()
		{
			if (this.Owner != null)
			{
				this.Owner.SizePositionChanging += new EventHandler(OnOwnerSizePositionChanging);
				this.Owner.SizePositionChanged += new EventHandler(OnOwnerSizePositionChanged);
			}
		}

		/// <summary>
		/// Moves the tool to a new location.
		/// </summary>
		/// <param name="offset">Tool offset.</param>
		public override void Move(Size2D offset)
		{
			if (Owner != null)
			{
				// Owners that handle custom points themselves receive the raw offset, and the
				// rotation code here is skipped.
				if (PositionType == ElementPointPositionType.Custom &&
					Owner.GetElementPointCallbackSupported(this))
				{
					Owner.MoveElementPointCallback(this, offset);
				}
				else
				{
					Point2D elementPoint = this.Location;
					Point2D drawingPoint = elementPoint;
					drawingPoint.Offset(offset);

					Angle rotationAngle = GenericGeometry2D.CalculateAngle(this.Owner.PinPoint.Location, elementPoint, drawingPoint);

					//Quantize by 1 degree.

					if (this.Owner.Angle.UnitType == AngleUnitType.Radian)
					{
						double initialAngle = this.Owner.Angle.Degree;
						double finalAngle = Angle.ConvertValue(rotationAngle, AngleUnitType.Degree);
						finalAngle = Math.Round(initialAngle + finalAngle);
						// The subtraction goes through Decimal to avoid binary rounding left over
						// in the degree step.
						rotationAngle = new Angle((double)((Decimal)finalAngle - (Decimal)initialAngle), AngleUnitType.Degree);
					}
                        
                    // An angle that rounds to zero gives no Rotate call.
                    if(!rotationAngle.IsEmpty)
						this.Owner.Rotate(rotationAngle);
				}
			}
		}

		private Size2D	lastSavedOriginRectangleSize;

		/// <summary>
		/// Called when the owner position and/or size has changed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnOwnerSizePositionChanged(object sender, EventArgs e)
		{
			Size2D currentSize = this.OriginRectangle.Size;
			// Visibility is re-announced only when the size crosses the threshold in either
			// direction: width four frame widths and height two frame heights. The same rule is
			// used in Visible.
			if (currentSize != lastSavedOriginRectangleSize)
			{
				Rectangle2D frameRect = this.FrameRectangle;
				if (((currentSize.Width < frameRect.Width * 4 ||
					currentSize.Height < frameRect.Height * 2) &&
					(lastSavedOriginRectangleSize.Width >= frameRect.Width * 4 &&
					lastSavedOriginRectangleSize.Height >= frameRect.Width * 2)) ||
					((lastSavedOriginRectangleSize.Width < frameRect.Width * 4 ||
					lastSavedOriginRectangleSize.Height < frameRect.Height * 2) &&
					(currentSize.Width >= frameRect.Width * 4 &&
					currentSize.Height >= frameRect.Width * 2)))
				{
					this.Owner.ElementPointsChanging(this.Owner, typeof(RotationPoint), new PropertyChangedEventArgs("Visible"));
					this.Owner.ElementPointsChanged(this.Owner, typeof(RotationPoint), new PropertyChangedEventArgs("Visible"));
				}
			}
		}

		/// <summary>
		/// Called when the owner position and/or size is about to change.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnOwnerSizePositionChanging(object sender, EventArgs e)
		{
			// Stores the size before the change for OnOwnerSizePositionChanged to compare.
			lastSavedOriginRectangleSize = this.OriginRectangle.Size;
		}

		/// <summary>
		/// Sets the owner of the object to value.
		/// </summary>
		/// <param name="owner">New owner.</param>
		protected internal override void SetOwner(Element owner)
		{
			// Unhooks from the old owner before the base changes it, then hooks the new one, so
			// handlers are never left on a former owner.
			UnhookOwnerEvents();
			base.SetOwner (owner);
			HookOwnerEvents();
		}

		/// <summary>
		/// Starts moving element point interactively.
		/// </summary>
		public override void StartInteractiveMove()
		{
			base.StartInteractiveMove();

			// Pictures, and shapes whose geometry has more than 7 items, are previewed as a
			// transformed frame outline. Other shapes are previewed as a full copy.
			if (Owner is ElementPicture || Owner.GetGeometry(false).Length > 7)
			{
				frameRotatedElement = this.Owner.GetTransformedGeometryPrimitive(this.Owner.FrameRectangle);
				frameRotatedElement = CoordinateConverter.ContainerToPage(this.Owner, frameRotatedElement);
			}
			else
			{
				shapeRotatedElement = new Shape();
				shapeRotatedElement.Combine(new SimpleElementCollection(Owner), false, false);

				foreach (ShapePrimitive primitive in shapeRotatedElement.Primitives)
				{
					// Primitives without their own style get a clone, so changing them below does
					// not affect a style shared with the shape.
					if (primitive.Style == null)
					{
						primitive.Style = shapeRotatedElement.Style.Clone() as Style;
					}
					primitive.Style.OutlineProperties.DashStyle = LineDashStyle.Dash;
					Color color = Element.FrameNormalColor;
					primitive.Style.OutlineProperties.Color = color;
					color = primitive.Style.FillProperties.Color;
					// Alpha 128 makes the fill, gradient end and text half transparent, so the
					// original shows through the preview.
					primitive.Style.FillProperties.Color = Color.FromArgb(128, color.R, color.G, color.B);
					color = primitive.Style.FillProperties.EndColor;
					primitive.Style.FillProperties.EndColor = Color.FromArgb(128, color.R, color.G, color.B);
					color = primitive.Style.TextProperties.Color;
					primitive.Style.TextProperties.Color = Color.FromArgb(128, color.R, color.G, color.B);
				}
				// The copy is scaled by the page scale about the origin so it matches the page
				// units used when it is rendered.
				float scaleX = (float)Owner.Page.PageSize.Scale.Value;
				float scaleY = (float)Owner.Page.PageSize.Scale.Value;
				shapeRotatedElement.Scale(scaleX, scaleY, Point2D.Empty);
			}
		}

		/// <summary>
		/// Removes previously attached handlers to owner events.
		/// </summary>
		private void UnhookOwnerEvents()
		{
			if (Owner != null)
			{
				Owner.SizePositionChanging -= new EventHandler(OnOwnerSizePositionChanging);
				Owner.SizePositionChanged -= new EventHandler(OnOwnerSizePositionChanged);
			}
		}

		private IxdaLio.DrariRix.Geometry2D.IGeometryPrimitive frameRotatedElement;
		private Shape shapeRotatedElement = null;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets value indicating whether it is possible to copy point during drag-and-drop operation.
		/// </summary>
		[Browsable(false), Hookable(false)]
		public override bool CanCopyDuringDrag
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets the cursor when the point is clicked.
		/// </summary>
		[Browsable(false), Hookable(false)]
		public override Cursor ClickedCursor
		{
			get
			{
				return (Enabled ? ElementPointCursorHelper.Rotate : Cursors.No);
			}
		}

		/// <summary>
		/// Gets the description of the point.
		/// </summary>
		[Browsable(false)]
		public override string Description
		{
			get
			{
				return "Rotation point";
			}
		}

		/// <summary>
		/// Gets the cursor when the element point is dragged and is copied on drag-and-drop operation.
		/// </summary>
		[Browsable(false), Hookable(false)]
		public override Cursor DraggedCopyCursor
		{
			get
			{
				return (Enabled ? ElementPointCursorHelper.RotateCopy : Cursors.No);
			}
		}

		/// <summary>
		/// Gets the cursor when the element point is dragged.
		/// </summary>
		[Browsable(false), Hookable(false)]
		public override Cursor DraggedCursor
		{
			get
			{
				return (Enabled ? ElementPointCursorHelper.Rotate : Cursors.No);
			}
		}
		
		/// <summary>
		/// Gets value indicating whether the resize point functionality is enabled i.e. when using it.
		/// </summary>
		[Browsable(false)]
		public override bool Enabled
		{
			get
			{
				if (Owner == null)
					return false;

				if (!Owner.CanRotate())
					return false;

				return true;
			}
		}

		/// <summary>
		/// Gets the cursor when the point is hovered.
		/// </summary>
		[Browsable(false), Hookable(false)]
		public override Cursor HoveredCursor
		{
			get
			{
				return (Enabled ? ElementPointCursorHelper.RotateHover : Cursors.No);
			}
		}

		/// <summary>
		/// Gets or sets the owner of the object
		/// </summary>
		[Browsable(false), Recordable(false), Hookable(false)]
		public override Element Owner
		{
			get
			{
				return base.Owner;
			}
			set
			{
				if (base.Owner != value)
				{
					// The old owner is read before the base setter replaces it, so this point can
					// be removed from the old owner's list.
					Element oldOwner = this.Owner;

					base.Owner = value;

					if (oldOwner != null)
					{
						oldOwner.RotationPoints.Remove(this);
					}

					// The Contains check keeps the point from being added twice when the
					// collection itself set the owner.
					if (this.Owner != null &&
						!this.Owner.RotationPoints.Contains(this))
					{
						this.Owner.RotationPoints.Add(this);
					}
				}
			}
		}

		/// <summary>
		/// Gets value indicating whether the element point is visible.
		/// </summary>
		[Browsable(false)]
		public override bool Visible
		{
			get
			{
				if (Owner == null || Owner.Page == null)
					return false;

				bool visible = true;

				// The user could hide all of the resize handles, in which case
				// the design needs nibs to be able to resize it, so we force
				// making the rotate point visible.

				if (Owner.HasVisibleElementPoints(typeof(ResizeHandle)))
				{
					Rectangle2D originRect = OriginRectangle;
					Rectangle2D frameRect = FrameRectangle;

					// Shown only when the origin is at least four frame widths wide and two frame
					// heights high.
					visible = (originRect.Width >= frameRect.Width * 4 &&
								originRect.Height >=frameRect.Height * 2) && visible;
				}

				return visible;
			}
		}
		#endregion
	}
}
