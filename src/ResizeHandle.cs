/*
 * Lets an element be resized by dragging handles placed at its corners and edge midpoints: the
 * side opposite the dragged handle stays fixed, and the frame is rebuilt around it. Each drag
 * offset is first passed through the owner's inverted vector and turned into a new frame by
 * CalculateScaledFrame. That frame feeds three paths: DrawTool draws it as an outline,
 * GetToolBoundingRectangle returns its page bounds, and Move writes it back to the owner's size
 * and location. The cursor properties pick a resize-direction cursor from the handle's transformed
 * direction. Enabled and Visible decide from the owner's capabilities, its protections and the
 * point's rectangles whether the handle can be used or shown. The Owner setter keeps the owner's
 * ResizeHandles collection in step with the handle.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using IxdaLio.ToolboxCore;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// This class represents a resize handle that can be used
	/// by an Element to resize itself.
	/// </summary>
	public class ResizeHandle: ElementPoint, ICloneable
    {
		/// <summary>
		/// Constructor.
		/// </summary>
		public ResizeHandle(ElementPointPositionType position): base(position)
        {
            // The defaults are a light fill, a circular shape and
            // rarelyModifiedPropertiesNeedSerialization cleared. Clone builds through the offset
            // constructor and then overwrites all three with the source handle's values.
            FillColor = Color.FromArgb(240, 240, 240);
            ShapeType = ElementPointShapeType.Circle;
            rarelyModifiedPropertiesNeedSerialization = false;
        }

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected ResizeHandle(StructuredDeserializationArchive archive): base(archive)
		{
		}

		/// <summary>
		/// Empty Constructor.
		/// </summary>
		[Description("Empty Constructor.")]
		public ResizeHandle()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ResizeHandle(ElementPointPositionType position, Point2DExtended offset): base(position, offset)
        {
            // Same three defaults as the position-only constructor; the archive and empty
            // constructors assign none of them.
            FillColor = Color.FromArgb(240, 240, 240);
            ShapeType = ElementPointShapeType.Circle;
            rarelyModifiedPropertiesNeedSerialization = false;
        }
		/// <summary>
		/// Returns the frame the owner would have after this handle is dragged by offset. The edge
		/// or corner opposite the handle is the anchor and stays put, and the size changes only
		/// along the axes the handle controls. The aspect ratio is enforced when required, and the
		/// top-left is then derived back from the anchor and the final size. Negative sizes are
		/// mirrored or collapsed, and each value is converted to the owner's unit types. Without an
		/// owner the result is Rectangle2D.Empty.
		/// </summary>
		private Rectangle2D CalculateScaledFrame(Size2D offset)
        {
            if (Owner == null)
            {
                return Rectangle2D.Empty;
            }
            // The offset goes through Owner.GetInvertedVector, the counterpart of the
            // GetTransformedVector call Move applies to the result. size must keep the original
            // dimensions, because the ratio step divides new values by old ones.
            offset = Owner.GetInvertedVector(offset);
            Rectangle2D frameRectangle = Owner.FrameRectangle;
            Size2D size = frameRectangle.Size;
            Size2D scaledSize = size;
            Point2D scaledLocation = Point2D.Empty;
            // Edge handles keep the aspect ratio only when the owner cannot change it; every
            // corner case below forces keepRatio to true, whatever the owner allows.
            bool keepRatio = !Owner.CanChangeAspectRatio();

            // Left and top handles subtract the offset, because moving them left or up enlarges
            // the frame; right and bottom handles add it. scaledLocation is set to the anchor on
            // the opposite side. Example: BottomRight on a 100x50 frame with offset (10, 5) gives
            // 110x55, anchored at the frame's top-left. MiddleLeft with offset (-10, 0) gives
            // 110x50, anchored at the middle of the right edge.
            switch (PositionType)
            {
                case ElementPointPositionType.TopLeft:
                    {
                        // AR keep
                        keepRatio = true;
                        scaledSize.Width -= offset.Width;
                        scaledSize.Height -= offset.Height;
                        scaledLocation = new Point2D(frameRectangle.Right, frameRectangle.Bottom);
                        break;
                    }
                case ElementPointPositionType.TopCenter:
                    {
                        scaledSize.Height -= offset.Height;
                        scaledLocation = new Point2D(frameRectangle.Center.X, frameRectangle.Bottom);
                        break;
                    }
                case ElementPointPositionType.TopRight:
                    {
                        // AR keep
                        keepRatio = true;
                        scaledSize.Width += offset.Width;
                        scaledSize.Height -= offset.Height;
                        scaledLocation = new Point2D(frameRectangle.Left, frameRectangle.Bottom);
                        break;
                    }
                case ElementPointPositionType.MiddleLeft:
                    {
                        scaledSize.Width -= offset.Width;
                        scaledLocation = new Point2D(frameRectangle.Right, frameRectangle.Center.Y);
                        break;
                    }
                case ElementPointPositionType.MiddleRight:
                    {
                        scaledSize.Width += offset.Width;
                        scaledLocation = new Point2D(frameRectangle.Left, frameRectangle.Center.Y);
                        break;
                    }
                case ElementPointPositionType.BottomLeft:
                    {
                        // AR keep
                        keepRatio = true;
                        scaledSize.Width -= offset.Width;
                        scaledSize.Height += offset.Height;
                        scaledLocation = new Point2D(frameRectangle.Right, frameRectangle.Top);
                        break;
                    }
                case ElementPointPositionType.BottomCenter:
                    {
                        scaledSize.Height += offset.Height;
                        scaledLocation = new Point2D(frameRectangle.Center.X, frameRectangle.Top);
                        break;
                    }
                case ElementPointPositionType.BottomRight:
                    {
                        // AR keep
                        keepRatio = true;
                        scaledSize.Width += offset.Width;
                        scaledSize.Height += offset.Height;
                        scaledLocation = new Point2D(frameRectangle.Left, frameRectangle.Top);
                        break;
                    }
                default:
                    {
                        // Custom and any other position have no anchor, so DrawTool,
                        // GetToolBoundingRectangle and Move reach this throw for them. Move avoids
                        // it only when the owner accepts a Custom handle through its callback.
                        throw (new NotImplementedException(String.Format("Support for ElementPointPositionType.{0} not implemented", PositionType)));
                    }
            }

            // xf and yf are the Scale values of new against old width and height. Each stays 0
            // when either its old or its new dimension is empty. When they differ, TopCenter and
            // BottomCenter let the height drive the width, and every other position lets the width
            // drive the height. Example: TopRight on 100x50 with offset (20, 0) gives 120x50, xf
            // 1.2 and yf 1, so the height becomes 50 * 1.2 = 60.
            if (keepRatio)
            {
                float xf = 0;
                float yf = 0;
                if (!size.Width.IsEmpty)
                {
                    if (!scaledSize.Width.IsEmpty)
                    {
                        xf = (float)(new Scale(scaledSize.Width, size.Width)).Value;
                    }
                }
                if (!size.Height.IsEmpty)
                {
                    if (!scaledSize.Height.IsEmpty)
                    {
                        yf = (float)(new Scale(scaledSize.Height, size.Height)).Value;
                    }
                }
                if (xf != yf)
                {
                    // A width dragged to exactly empty leaves xf at 0, so with the ratio kept the
                    // height is set to size.Height * 0 as well.
                    if (PositionType == ElementPointPositionType.TopCenter ||
                        PositionType == ElementPointPositionType.BottomCenter)
                    {
                        scaledSize.Width = size.Width * yf;
                        xf = yf;
                    }
                    else
                    {
                        scaledSize.Height = size.Height * xf;
                        yf = xf;
                    }

                }
            }
            // The anchor is turned into the top-left corner using the size after the ratio step.
            // The full size is subtracted along axes where the anchor lies on the far side, and
            // half of it on centred axes. Example: TopLeft anchored at (100, 50) with a 60x30 size
            // gives a top-left of (40, 20). MiddleRight anchored at (0, 25) with a 120x60 size
            // gives (0, -5).
            Point2D scaledRectLocation = scaledLocation;

            switch (PositionType)
            {
                case ElementPointPositionType.TopLeft:
                    {
                        scaledRectLocation.X -= scaledSize.Width;
                        scaledRectLocation.Y -= scaledSize.Height;
                        break;
                    }
                case ElementPointPositionType.TopCenter:
                    {
                        scaledRectLocation.X -= scaledSize.Width / 2;
                        scaledRectLocation.Y -= scaledSize.Height;
                        break;
                    }
                case ElementPointPositionType.TopRight:
                    {
                        scaledRectLocation.Y -= scaledSize.Height;
                        break;
                    }
                case ElementPointPositionType.MiddleLeft:
                    {
                        scaledRectLocation.X -= scaledSize.Width;
                        scaledRectLocation.Y -= scaledSize.Height / 2;
                        break;
                    }
                case ElementPointPositionType.MiddleRight:
                    {
                        scaledRectLocation.Y -= scaledSize.Height / 2;
                        break;
                    }
                case ElementPointPositionType.BottomLeft:
                    {
                        scaledRectLocation.X -= scaledSize.Width;
                        break;

                    }
                case ElementPointPositionType.BottomCenter:
                    {
                        scaledRectLocation.X -= scaledSize.Width / 2;
                        break;
                    }
                // BottomRight is anchored at the frame's top-left already, so no adjustment is
                // needed.
                case ElementPointPositionType.BottomRight:
                    {
                        break;
                    }
                default:
                    {
                        throw (new NotImplementedException(String.Format("Support for ElementPointPositionType.{0} not implemented", PositionType)));
                    }
            }

            // A negative width means the handle crossed its anchor. If the owner can move along X,
            // the frame is mirrored: the width turns positive and the left edge shifts left by it.
            // Example: TopLeft anchored at X 100 with width -20 has its left at 120 after the step
            // above, and ends spanning 100 to 120. BottomRight anchored at 0 with width -20 ends
            // spanning -20 to 0. Otherwise the width is set to MeasurementUnit.Empty.
            if (scaledSize.Width < MeasurementUnit.Empty)
            {
                if (Owner.CanMoveX())
                {
                    scaledSize.Width = -scaledSize.Width;
                    scaledRectLocation.X -= scaledSize.Width;
                }
                else
                {
                    scaledSize.Width = MeasurementUnit.Empty;
                }
            }
            // Height follows the same rule using CanMoveY, mirroring the frame above or below the
            // anchor.
            if (scaledSize.Height < MeasurementUnit.Empty)
            {
                if (Owner.CanMoveY())
                {
                    scaledSize.Height = -scaledSize.Height;
                    scaledRectLocation.Y -= scaledSize.Height;
                }
                else
                {
                    scaledSize.Height = MeasurementUnit.Empty;
                }
            }
            // Adjust size and location type of the element to match width unit.
            if (Owner.WidthUnitType != -1)
            {
                MeasurementUnitType unitType = (MeasurementUnitType)Owner.WidthUnitType;
                scaledSize.Width = new MeasurementUnit(MeasurementUnit.ConvertValue(scaledSize.Width, unitType), unitType);
            }
            if (Owner.HeightUnitType != -1)
            {
                MeasurementUnitType unitType = (MeasurementUnitType)Owner.HeightUnitType;
                scaledSize.Height = new MeasurementUnit(MeasurementUnit.ConvertValue(scaledSize.Height, unitType), unitType);
            }


            // As with width and height, a location unit type of -1 leaves the coordinate
            // unconverted. This runs after the mirroring above, so the final top-left is what gets
            // re-expressed.
            if (Owner.LocationXUnitType != -1)
            {
                MeasurementUnitType unitType = (MeasurementUnitType)Owner.LocationXUnitType;
                scaledRectLocation.X = new MeasurementUnit(MeasurementUnit.ConvertValue(scaledRectLocation.X, unitType), unitType);
            }
            if (Owner.LocationYUnitType != -1)
            {
                MeasurementUnitType unitType = (MeasurementUnitType)Owner.LocationYUnitType;
                scaledRectLocation.Y = new MeasurementUnit(MeasurementUnit.ConvertValue(scaledRectLocation.Y, unitType), unitType);
            }

            return (new Rectangle2D(scaledRectLocation, scaledSize));
        }

		/// <summary>
		/// Returns horizontal and vertical scale factors for dragging this handle by offset, and
		/// through origin the fixed point they scale about. The per-position size changes match
		/// CalculateScaledFrame. The ratios, however, come from Owner.Size, and the anchor comes
		/// from OriginRectangle mapped through Owner.GetTransformedPoint. Without an owner it
		/// returns (1, 1) and an empty origin.
		/// </summary>
		private PointF CalculateScaleFactors(Size2D offset, out Point2D origin)
        {
            origin = Point2D.Empty;

            if (Owner == null)
            {
                return (new PointF(1.0F, 1.0F));
            }
            offset = Owner.GetInvertedVector(offset);
            Size2D size = Owner.Size;
            Size2D scaledSize = size;
            bool keepRatio = !Owner.CanChangeAspectRatio();

            switch (PositionType)
            {
                case ElementPointPositionType.TopLeft:
                    {
                        // AR keep
                        keepRatio = true;
                        scaledSize.Width -= offset.Width;
                        scaledSize.Height -= offset.Height;
                        origin = new Point2D(OriginRectangle.Right, OriginRectangle.Bottom);
                        break;
                    }
                case ElementPointPositionType.TopCenter:
                    {
                        scaledSize.Height -= offset.Height;
                        origin = new Point2D(OriginRectangle.Center.X, OriginRectangle.Bottom);
                        break;
                    }
                case ElementPointPositionType.TopRight:
                    {
                        // AR keep
                        keepRatio = true;
                        scaledSize.Width += offset.Width;
                        scaledSize.Height -= offset.Height;
                        origin = new Point2D(OriginRectangle.Left, OriginRectangle.Bottom);
                        break;
                    }
                case ElementPointPositionType.MiddleLeft:
                    {
                        scaledSize.Width -= offset.Width;
                        origin = new Point2D(OriginRectangle.Right, OriginRectangle.Center.Y);
                        break;
                    }
                case ElementPointPositionType.MiddleRight:
                    {
                        scaledSize.Width += offset.Width;
                        origin = new Point2D(OriginRectangle.Left, OriginRectangle.Center.Y);
                        break;
                    }
                case ElementPointPositionType.BottomLeft:
                    {
                        // AR keep
                        keepRatio = true;
                        scaledSize.Width -= offset.Width;
                        scaledSize.Height += offset.Height;
                        origin = new Point2D(OriginRectangle.Right, OriginRectangle.Top);
                        break;
                    }
                case ElementPointPositionType.BottomCenter:
                    {
                        scaledSize.Height += offset.Height;
                        origin = new Point2D(OriginRectangle.Center.X, OriginRectangle.Top);
                        break;
                    }
                case ElementPointPositionType.BottomRight:
                    {
                        //AR keep
                        keepRatio = true;
                        scaledSize.Width += offset.Width;
                        scaledSize.Height += offset.Height;
                        origin = new Point2D(OriginRectangle.Left, OriginRectangle.Top);
                        break;
                    }
                default:
                    {
                        throw (new NotImplementedException(String.Format("Support for ElementPointPositionType.{0} not implemented", PositionType)));
                    }
            }

            // The origin is mapped only after the switch, so every case builds it from
            // OriginRectangle's edges first.
            origin = Owner.GetTransformedPoint(origin);

            // As in CalculateScaledFrame, a factor stays 0 when the old or new dimension is empty.
            float xf = 0;
            float yf = 0;
            if (!size.Width.IsEmpty)
            {
                if (!scaledSize.Width.IsEmpty)
                {
                    xf = (float)(new Scale(scaledSize.Width, size.Width)).Value;
                }
            }
            if (!size.Height.IsEmpty)
            {
                if (!scaledSize.Height.IsEmpty)
                {
                    yf = (float)(new Scale(scaledSize.Height, size.Height)).Value;
                }
            }
            // With the ratio kept, yf is replaced by xf whichever position is dragged. Example:
            // BottomRight on 100x50 with offset (20, 0) gives xf 1.2 and yf 1, returned as (1.2,
            // 1.2).
            if ((keepRatio) && (xf != yf))
            {
                yf = xf;
            }


            return (new PointF(xf, yf));
        }
		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public override object Clone()
        {
            // The clone gets the same position and offset, plus copies of the fill and outline
            // colours, shape size and type, lock state and
            // rarelyModifiedPropertiesNeedSerialization. Owner is not among the copied members.
            return (
                new ResizeHandle(PositionType, Offset)
                {
                    FillColor = FillColor,
                    OutlineColor = OutlineColor,
                    ShapeSize = ShapeSize,
                    ShapeType = ShapeType,
                    Locked = Locked,
                    rarelyModifiedPropertiesNeedSerialization = rarelyModifiedPropertiesNeedSerialization
                });
        }
		/// <summary>
		/// Picks the resize cursor from the direction the handle points. Each position gives a unit
		/// vector in the page's unit type: x is -1 for left and 1 for right, y is -1 for top and 1
		/// for bottom. The vector is passed through the owner's transform and converted to world
		/// coordinates, so the cursor follows where the handle actually points. Owner.Page is read
		/// without a null check. The cursor properties call this only when Enabled is true, and
		/// Enabled is false without an owner.
		/// </summary>
		private int ComputeCursorIndex()
        {
            Size2D size = Size2D.Empty;
            MeasurementUnitType unitType = Owner.Page.PageUnitType;

            switch (this.PositionType)
            {
                case ElementPointPositionType.TopLeft:
                    {
                        size = new Size2D(-1, -1, unitType);
                        break;
                    }
                case ElementPointPositionType.TopCenter:
                    {
                        size = new Size2D(0, -1, unitType);
                        break;
                    }
                case ElementPointPositionType.TopRight:
                    {
                        size = new Size2D(1, -1, unitType);
                        break;
                    }
                case ElementPointPositionType.MiddleLeft:
                    {
                        size = new Size2D(-1, 0, unitType);
                        break;
                    }
                case ElementPointPositionType.MiddleRight:
                    {
                        size = new Size2D(1, 0, unitType);
                        break;
                    }
                case ElementPointPositionType.BottomLeft:
                    {
                        size = new Size2D(-1, 1, unitType);
                        break;
                    }
                case ElementPointPositionType.BottomCenter:
                    {
                        size = new Size2D(0, 1, unitType);
                        break;
                    }
                case ElementPointPositionType.BottomRight:
                    {
                        size = new Size2D(1, 1, unitType);
                        break;
                    }
                default:
                    {
                        // Custom and other positions have no direction and get the move cursor.
                        return (ElementPointCursorHelper.MoveCursorIndex);
                    }
            }

            size = CoordinateConverter.ContainerToWorld(Owner, Owner.GetTransformedVector(size));
            float x = (float)size.Width.Value;
            float y = (float)size.Height.Value;

            // The horizontal cursor wins when |y| is below |x| times sin 30°, that is, below half
            // of |x|. Example: a transformed vector (1, 0.4) gives west-east. (1, 0.6) fails both
            // this test and the vertical one, and falls through to the diagonal checks.
            if ((x >= 0) && ((Math.Abs(y) < x * Math.Sin(Angle.Degree30.Radian))) ||
                (x <= 0) && ((Math.Abs(y) < -x * Math.Sin(Angle.Degree30.Radian))))
            {
                return (ElementPointCursorHelper.SizeWECursorIndex);
            }
            // The vertical test mirrors the horizontal one with x and y swapped, so (0.3, 1) gives
            // north-south.
            if ((y >= 0) && (Math.Abs(x) < y * Math.Sin(Angle.Degree30.Radian)) ||
                (y <= 0) && (Math.Abs(x) < -y * Math.Sin(Angle.Degree30.Radian)))
            {
                return (ElementPointCursorHelper.SizeNSCursorIndex);
            }
            // Opposite signs mean a bottom-left or top-right direction, since positive y is the
            // bottom in the vectors above. Same signs, or a zero vector, give the other diagonal.
            if (((x > 0) && (y < 0)) ||
                ((x < 0) && (y > 0)))
            {
                return (ElementPointCursorHelper.SizeNESWCursorIndex);
            }
            return (ElementPointCursorHelper.SizeNWSECursorIndex);
        }
		/// <summary>
		/// Draws the tool within an element.
		/// </summary>
		/// <param name="engine">The rendering engine.</param>
		/// <param name="offset">The offset of the element container.</param>
		public override void DrawTool(IRenderEngine engine, Size2D offset)
        {
            // Draws the frame this drag would produce as an outline. The graphics state is saved
            // first and restored at the end, so the outline colour and weight set here do not
            // carry over to later drawing.
            if (Owner != null)
            {
                IRenderGraphics gfx = engine.Graphics;
                MeasurementUnitType unitType = gfx.UnitType;
                IRenderGraphicsState state = gfx.SaveState();

                IGeometryPrimitive geom = (CalculateScaledFrame(offset) as IGeometryPrimitive);
                // The scaled frame is passed through the owner's transform and then converted from
                // container to page coordinates. GetToolBoundingRectangle takes the same two
                // steps, so the drawn outline and the reported bounds start from the same
                // geometry.
                if (!geom.IsEmpty)
                {
                    // Transform from container to page
                    geom = Owner.GetTransformedGeometryPrimitive(geom);
                    geom = CoordinateConverter.ContainerToPage(Owner, geom);

                    // Set outline properties
                    gfx.OutlineProperties = Element.FrameOutlineProperties;
                    gfx.OutlineProperties.Color = Element.FrameNormalColor;
                    // Above a zoom level of 100, the outline weight is replaced by its
                    // ZoomedToOriginal value; at 100 or below, the frame outline weight is used as
                    // set.
                    ZoomLevel zoomLevel = (ZoomLevel)gfx.ZoomLevel;
                    if (zoomLevel.Value > 100.0)
                    {
                        gfx.OutlineProperties.Weight = new LineWeight((MeasurementUnit)zoomLevel.ZoomedToOriginal(gfx.OutlineProperties.Weight.Weight));
                    }
                    geom.RenderOutline(gfx);
                }
                gfx.RestoreState(state);
            }
        }
		/// <summary>
		/// Returns the bounding rectangle of the tool within an element.
		/// </summary>
		/// <param name="boundingRect">The bounding rectangle of the element.</param>
		/// <param name="offset">The offset of the element container.</param>
		/// <returns>The tool bounding rectangle.</returns>
		public override Rectangle2D GetToolBoundingRectangle(Rectangle2D boundingRect, Size2D offset)
        {
            // Returns the page-space bounds of the outline DrawTool draws. The incoming
            // boundingRect matters only when there is no owner and the base class handles it;
            // otherwise it is replaced.
            if (Owner == null)
            {
                return (base.GetToolBoundingRectangle(boundingRect, offset));
            }
            IGeometryPrimitive geom = (CalculateScaledFrame(offset) as IGeometryPrimitive);
            geom = Owner.GetTransformedGeometryPrimitive(geom);
            boundingRect = CoordinateConverter.ContainerToPage(Owner, geom).Bounds;

            // Calculate the outline weight associated with the resize handle
            MeasurementUnit weight = Element.FrameOutlineProperties.Weight.Weight;
            // The bounds grow by the frame outline weight, so the stroke drawn along the frame
            // edges is covered and not only the bare geometry.
            Size2D inflation = new Size2D(weight, weight);
            boundingRect.Inflate(inflation);

            return (boundingRect);
        }
		/// <summary>
		///     Moves the element point in the container delta size.
		/// </summary>
		/// <param name="offset">The size offset to apply to the element container.</param>
		public override void Move(Size2D offset)
        {
            // Custom handles hand the drag to the owner when it supports a callback for this
            // point. Every other handle computes the scaled frame and applies it as a new size
            // followed by a move.
            if (Owner != null)
            {
                if ((PositionType == ElementPointPositionType.Custom) &&
                    (Owner.GetElementPointCallbackSupported(this)))
                {
                    Owner.MoveElementPointCallback(this, offset);
                }
                else
                {
                    // Move the owner accordingly
                    Rectangle2D scaledFrame = CalculateScaledFrame(offset);

                    // The scale and move bypass flags stay raised only while Size and Move run.
                    // The finally block lowers them even when either call throws, so later edits
                    // see them cleared.
                    Owner.BypassScaleCheck = true;
                    Owner.BypassMoveCheck = true;
                    try
                    {
                        Point2D loc = scaledFrame.Location;
                        Size2D scaledsize = scaledFrame.Size;

                        // Size is set before the location delta is read, so the delta is measured
                        // against FrameRectangle as it stands after resizing. The delta is then
                        // mapped through Owner.GetTransformedVector, because the frame was
                        // computed from the inverted offset. Example: a new top-left of (40, 20)
                        // against a current one of (50, 20) moves the owner by (-10, 0) before
                        // transformation.
                        Owner.Size = scaledsize;
                        Point2D topLeftCorner = loc - Owner.FrameRectangle.Location;
                        topLeftCorner = Owner.GetTransformedVector(topLeftCorner);
                        Owner.Move(topLeftCorner.X, topLeftCorner.Y);
                    }
                    finally
                    {
                        Owner.BypassMoveCheck = false;
                        Owner.BypassScaleCheck = false;
                    }
                }
            }
        }
		#region Properties
		/// <summary>
		/// Gets a value indicating whether the element can be copied during drag and drop, cut or copy.
		/// </summary>
		/// <value>Boolean flag.</value> 
		[Hookable(false), Browsable(false)]
        public override bool CanCopyDuringDrag
        {
            get
            {
                return (true);
            }
        }
        
		/// <summary>
		///     Gets the cursor to use when the element point has been clicked.
		/// </summary>
		/// <value>
		///     The normal cursor when point has been clicked.
		/// </value>
		[Browsable(false), Hookable(false)]
        public override Cursor ClickedCursor
        {
            get
            {
				// A disabled handle shows Cursors.No. Because of the ternary, ComputeCursorIndex
				// runs only when Enabled holds, and so always with an owner. The dragged, copy and
				// hovered cursors follow the same pattern with their own cursor sets.
				return (Enabled ? ElementPointCursorHelper.GetNormalCursor(ComputeCursorIndex()) : Cursors.No);
            }
        }
		/// <summary>
		/// Gets the element point description.
		/// </summary>
		/// <value>The element point description.</value>
		[Browsable(false)]
        public override string Description
        {
            get
            {
                return ("Resize handle");
            }
        }
        
		/// <summary>
		///     Gets the cursor to use when the element point has been dragged with copy.
		/// </summary>
		/// <value>
		///     The normal cursor when point has been dragged with copy.
		/// </value>
		[Browsable(false), Hookable(false)]
        public override Cursor DraggedCopyCursor
        {
            get
            {
                return (Enabled ? ElementPointCursorHelper.GetCopyCursor(ComputeCursorIndex()) : Cursors.No);
            }
        }
		/// <summary>
		///     Gets the cursor to use when the element point has been dragged.
		/// </summary>
		/// <value>
		///     The normal cursor when point has been dragged.
		/// </value>
		[Browsable(false), Hookable(false)]
        public override Cursor DraggedCursor
        {
            get
            {
                return (Enabled ? ElementPointCursorHelper.GetNormalCursor(ComputeCursorIndex()) : Cursors.No);
            }
        }
		/// <summary>
		/// Gets a value indicating whether th element point is enabled.
		/// </summary>
		/// <value>Boolean flag.</value>
		[Browsable(false)]
        public override bool Enabled
        {
            // Without an owner the handle is disabled. Otherwise each position lists what its drag
            // changes. The owner must pass CheckCapabilities for that set, and CheckProtection
            // must report none of the matching protections.
            get
            {
                if (Owner == null)
                {
                    return (false);
                }
                ElementCapabilities capabilities;
                Protection protection;

                // Left and top handles include location changes, because their opposite edge is
                // the anchor and dragging them moves the frame's top-left. Right and bottom
                // handles change only width or height. BottomRight and any unlisted position use
                // the full-size set.
                switch (PositionType)
                {
                    case ElementPointPositionType.TopLeft:
                        capabilities = ElementCapabilities.CanChangeHeight |
                            ElementCapabilities.CanChangeLocationX |
                            ElementCapabilities.CanChangeLocationY |
                            ElementCapabilities.CanChangeWidth;
                        protection = Protection.Height | Protection.LocationX |
                            Protection.LocationY | Protection.Width;
                        break;
                    case ElementPointPositionType.TopCenter:
                        capabilities = ElementCapabilities.CanChangeHeight |
                            ElementCapabilities.CanChangeLocationY;
                        protection = Protection.Height | Protection.LocationY;
                        break;
                    case ElementPointPositionType.TopRight:
                        capabilities = ElementCapabilities.CanChangeHeight |
                            ElementCapabilities.CanChangeLocationY |
                            ElementCapabilities.CanChangeWidth;
                        protection = Protection.Height | Protection.LocationY | Protection.Width;
                        break;
                    case ElementPointPositionType.MiddleLeft:
                        capabilities = ElementCapabilities.CanChangeLocationX |
                            ElementCapabilities.CanChangeWidth;
                        protection = Protection.LocationX | Protection.Width;
                        break;
                    case ElementPointPositionType.MiddleRight:
                        capabilities = ElementCapabilities.CanChangeWidth;
                        protection = Protection.Width;
                        break;
                    case ElementPointPositionType.BottomLeft:
                        capabilities = ElementCapabilities.CanChangeHeight |
                            ElementCapabilities.CanChangeLocationX |
                            ElementCapabilities.CanChangeWidth;
                        protection = Protection.Height | Protection.LocationX | Protection.Width;
                        break;
                    case ElementPointPositionType.BottomCenter:
                        capabilities = ElementCapabilities.CanChangeHeight;
                        protection = Protection.Height;
                        break;
                    case ElementPointPositionType.BottomRight:
                        capabilities = ElementCapabilities.CanChangeSize;
                        protection = Protection.Size;
                        break;
                    default:
                        capabilities = ElementCapabilities.CanChangeSize;
                        protection = Protection.Size;
                        break;
                }
                if (!Owner.CheckCapabilities(capabilities, false))
                {
                    return (false);
                }
                if (Owner.Behavior.CheckProtection(protection, true))
                {
                    return (false);
                }
                return (true);
            }
        }
		/// <summary>
		///     Gets the cursor to use when the cursor hovers the element point.
		/// </summary>
		/// <value>
		///     The normal cursor when hovering the element point.
		/// </value>
		[Browsable(false), Hookable(false)]
        public override Cursor HoveredCursor
        {
            get
            {
				return (Enabled ? ElementPointCursorHelper.GetHoverCursor(ComputeCursorIndex()) : Cursors.No);
            }
        }
		/// <summary>
		///     Gets or sets the owner of the element point.
		/// </summary>
		/// <value>
		///     An <b>Element</b> or null references.
		/// </value>
		[Hookable(false), Recordable(false), Browsable(false)]
        public override Element Owner
        {
            get
            {
                return (base.Owner);
            }
            set
            {
                // Only a real change of owner does anything, so assigning the same owner again
                // neither removes nor re-adds the handle.
                if (!ReferenceEquals(base.Owner, value))
                {
                    // The old owner is captured before base.Owner changes, so the handle can still
                    // be taken out of its ResizeHandles. ResizeHandleCollection.Remove does
                    // nothing for a handle it does not hold.
                    Element oldOwner = Owner;
                    base.Owner = value;
                    if (oldOwner != null)
                    {
                        oldOwner.ResizeHandles.Remove(this);
                    }
                    // The Contains check prevents a second entry when the new owner's collection
                    // already holds this handle.
                    if ((Owner != null) && (!Owner.ResizeHandles.Contains(this)))
                    {
                        Owner.ResizeHandles.Add(this);
                    }
                }
            }
        }
		/// <summary>
		/// Gets a value indicating whether the element point is visible.
		/// </summary>
		/// <value>Boolean flag.</value>
		[Browsable(false)]
        public override bool Visible
        {
            get
            {
                if (Owner == null)
                {
                    return (false);
                }
                bool visible = true;
                Rectangle2D originRectangle = OriginRectangle;
                Rectangle2D frameRectangle = FrameRectangle;

                // When OriginRectangle is at least three times this point's FrameRectangle in both
                // width and height, every handle is shown, regardless of Enabled. Example: a 30x30
                // origin with 10x10 frames shows all handles, while a 25x30 origin fails the width
                // test.
                if ((originRectangle.Width >= (frameRectangle.Width * 3)) &&
                    (originRectangle.Height >= (frameRectangle.Height * 3)))
                {
                    return (visible);
                }
                // Below that size, corner handles are hidden, and edge and other handles are shown
                // only while Enabled.
                if ((PositionType == ElementPointPositionType.TopLeft) ||
                    (PositionType == ElementPointPositionType.BottomLeft) ||
                    (PositionType == ElementPointPositionType.TopRight) ||
                    (PositionType == ElementPointPositionType.BottomRight))
                {
                    return (false);
                }
                return (Enabled);
            }
        }
        #endregion
    }

}
