/*
 * An abstract point attached to a diagram element, which works out its location from a position
 * type and an optional offset. It also draws itself as a small marker, tests hits and moves,
 * raises mouse and property events, and saves and loads its own state. Location is rebuilt on
 * every read: CalculateLocationBasedOnPosition gives an anchor on the owner, and
 * CalculateOffsetFromPosition adds the offset vector. FrameRectangle, Bounds, HitTest and Render
 * all build on that location. Move runs the other way: it inverts the owner's transforms and
 * stores the result as a new absolute offset. Serialize and Deserialize share a versioned layout
 * in which the appearance values are written only when the
 * rarelyModifiedPropertiesNeedSerialization flag is set, and that flag is set by the appearance
 * and Locked setters.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Display object's point on which a diagram shape could attach or used for other type of diagram elements. Some
	/// of the properties are recordable and so their value changes could be recorded.
	/// </summary>
	[TypeConverter(typeof(ElementPointConverter))]
	public abstract class ElementPoint : ICloneable, IDisposable, IReferenceSerialization, IInlineSerialization
	{
		#region Fields

		/// <summary>
		/// While this is true, CanRaiseEvents returns false, so no Click, mouse or property event
		/// handler runs. It is set only through the Deserializing property.
		/// </summary>
		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;
		/// <summary>
		/// Set by Dispose. Once it is true, the Events getter no longer creates a new EventBag.
		/// </summary>
		private bool disposed; // has object been disposed of
		/// <summary>
		/// Created on first use by the Events getter, so a point that never has a subscriber never
		/// allocates a bag.
		/// </summary>
		private EventBag events;
		/// <summary>
		/// Saved only when rarelyModifiedPropertiesNeedSerialization is true. Otherwise the
		/// constructor default stays in force after a load.
		/// </summary>
		[CMXmlFieldCondAtt("rarelyModifiedPropertiesNeedSerialization")]
		private Color fillColor;	            // fill color
		/// <summary>
		/// One instance is shared by every element point. Render assigns it to the graphics and
		/// overwrites its Color with the point being drawn, so its colour always reflects the last
		/// point rendered.
		/// </summary>
		public static FillProperties FillProperties;    // fill properties used by the element point
		[CMXmlFieldCondAtt("rarelyModifiedPropertiesNeedSerialization")]
		private bool locked;                    // object locked or not
		/// <summary>
		/// Each constructor except the archive constructor gives a new Guid. Deserialize restores
		/// it only in reference-dictionary mode.
		/// </summary>
		[Description("The unique object ID for the object.")]
		[CMXmlFieldAtt]
		private Guid objectId;					// unique object ID
		/// <summary>
		/// Each axis holds either an absolute length or a percentage of the origin rectangle. An
		/// Empty value means Location adds nothing to the anchor.
		/// </summary>
		[CMXmlFieldAtt]
		private Point2DExtended offset;				    // position offset relative to the element PositionType, absolute or realtive value to element points origin rectangle
		[CMXmlFieldCondAtt("rarelyModifiedPropertiesNeedSerialization")]
		private Color outlineColor;             // outline color
		/// <summary>
		/// Shared like FillProperties. Its dash, join and antialias settings come from the static
		/// constructor, and Render sets its colour for each point.
		/// </summary>
		public static OutlineProperties OutlineProperties; // outline properties used by the pin point
		/// <summary>
		/// A null owner makes Location return Point2D.Empty and skips every owner coordinate
		/// conversion in this class.
		/// </summary>
		[CMXmlFieldAttRef]
		private Element owner;               // element instance that user this point
		/// <summary>
		/// Drawn by DrawPadLock in place of the shape when Enabled is false. It stays null-checked
		/// because the draw is skipped when it is null.
		/// </summary>
		private static Bitmap PadLockBitmap; // the pad lock bitmap, shown when element point is disabled
		[CMXmlFieldAtt]
		private ElementPointPositionType positionType;	// position of the point
		/// <summary>
		/// Serialize writes the outline colour, fill colour, shape type, shape size and locked
		/// state only when this is true. The conditional field attributes above refer to it by
		/// name.
		/// </summary>
		internal bool rarelyModifiedPropertiesNeedSerialization;
		[CMXmlFieldCondAtt("rarelyModifiedPropertiesNeedSerialization")]
		private ElementPointShapeSize shapeSize;		// shape size
		[CMXmlFieldCondAtt("rarelyModifiedPropertiesNeedSerialization")]
		private ElementPointShapeType shapeType;		// shape type
		/// <summary>
		/// Only read and written through the internal UsedInGlueData property; nothing else in this
		/// class uses it.
		/// </summary>
		private bool usedInGlueData;

		#endregion // Fields

		#region Constructors and destructors

		/// <summary>
		/// Runs once per process. It loads the padlock image from a resource located relative to
		/// this type's namespace and sets up the shared outline and fill properties that every
		/// instance's Render reuses.
		/// </summary>
		static ElementPoint()
		{
			PadLockBitmap = new Bitmap(typeof(ElementPoint), "Object_Model.Element.Point.Images.Locked.bmp");

			if (PadLockBitmap != null)
			{
				// Magenta pixels are made transparent so only the padlock shape covers the point.
				PadLockBitmap.MakeTransparent(Color.Magenta);
			}

            // The shared outline is solid, square-joined and antialiased. Only its colour and
            // weight change later, in Render.
            OutlineProperties = new OutlineProperties();
			OutlineProperties.Localize(false);
			OutlineProperties.DashStyle = LineDashStyle.Solid;
			OutlineProperties.JoinStyle = LineJoinStyle.Square;
			OutlineProperties.EnableAntialiasing = true;

			FillProperties = new FillProperties();
			FillProperties.Localize(false);
			// The fill type is fixed to solid. Render supplies the colour for each point.
			FillProperties.Type = FillType.Solid;
		}

		public ElementPoint()
		{
			// These appearance defaults are the same ones Deserialize compares against when it
			// decides whether an old archive can drop back to the compact form.
			this.outlineColor = Color.Black;
            this.fillColor = Color.LightBlue;
            this.shapeType = ElementPointShapeType.Diamond;
			this.shapeSize = ElementPointShapeSize.Medium;
			this.objectId = Guid.Empty;

			this.objectId = Guid.NewGuid();
			this.owner = null;
			this.positionType = ElementPointPositionType.TopLeft;
			this.offset = Point2DExtended.Empty;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		protected ElementPoint(ElementPointPositionType positionType)
		{
			// Uses the caller's position type with no owner and an empty offset, so Location stays
			// Empty until an owner is set.
			this.outlineColor = Color.Black;
            this.fillColor = Color.LightBlue;
            this.shapeType = ElementPointShapeType.Diamond;
			this.shapeSize = ElementPointShapeSize.Medium;
            this.objectId = Guid.Empty;
            
			this.objectId = Guid.NewGuid();
			this.positionType = positionType;
			this.offset = Point2DExtended.Empty;
			this.owner = null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected ElementPoint(StructuredDeserializationArchive archive)
		{
			// Sets only the appearance defaults and an Empty id. The position type, offset and
			// owner keep their type defaults until Deserialize reads them from the archive.
			this.outlineColor = Color.Black;
            this.fillColor = Color.LightBlue;
            this.shapeType = ElementPointShapeType.Diamond;
			this.shapeSize = ElementPointShapeSize.Medium;
			this.objectId = Guid.Empty;
		}

		/// <summary>
		/// Intitializing constructor.
		/// </summary>
		/// <param name="owner">element owner.</param>
		/// <param name="positionType">the element point position type.</param>
		protected ElementPoint(Element owner, ElementPointPositionType positionType)
		{
			// Appearance defaults are applied before the owner check, but an exception still
			// leaves no usable object.
			this.outlineColor = Color.Black;
            this.fillColor = Color.LightBlue;
            this.shapeType = ElementPointShapeType.Diamond;
            this.shapeSize = ElementPointShapeSize.Medium;
            this.objectId = Guid.Empty;
            // A null owner is rejected here. In contrast, the owner-less constructors and SetOwner
            // accept null.
            if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			this.objectId = Guid.NewGuid();
			this.positionType = positionType;
			this.offset = Point2DExtended.Empty;
			this.owner = owner;
		}

		/// <summary>
		/// Intitializing constructor.
		/// </summary>
		/// <param name="positionType">the element point position type.</param>
		/// <param name="offset">offset in logical units in relation to the position defined trough the position type property</param>
		protected ElementPoint(ElementPointPositionType positionType, Point2DExtended offset)
		{
			// The caller supplies the offset directly, so a relative or absolute offset can exist
			// before any owner does.
			this.outlineColor = Color.Black;
            this.fillColor = Color.LightBlue;
            this.shapeType = ElementPointShapeType.Diamond;
            this.shapeSize = ElementPointShapeSize.Medium;
            this.objectId = Guid.Empty;
            this.objectId = Guid.NewGuid();
			this.positionType = positionType;
			this.offset = offset;
			this.owner = null;
		}

		/// <summary>
		/// Intitializing constructor.
		/// </summary>
		/// <param name="owner">element owner.</param>
		/// <param name="positionType">the element point position type.</param>
		/// <param name="offset">offset in logical units in relation to the position defined trough the position type property</param>
		protected ElementPoint(Element owner, ElementPointPositionType positionType, Point2DExtended offset)
		{
			// Combines a required owner with a caller-supplied offset and position type, and
			// throws ArgumentNullException when the owner is null.
			this.outlineColor = Color.Black;
			this.fillColor = Color.LightBlue;
			this.shapeType = ElementPointShapeType.Diamond;
            this.shapeSize = ElementPointShapeSize.Medium;
            this.objectId = Guid.Empty;
            if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			this.objectId = Guid.NewGuid();
			this.positionType = positionType;
			this.offset = offset;
			this.owner = owner;
		}

		#endregion // Constructors and destructors

		#region Methods

		/// <summary>
		/// Returns the marker size in inches. A fixed pixel count for each shape is converted using
		/// the primary output device's DPI, so the marker keeps the same pixel size on that device.
		/// For example, at 96 DPI a Circle of 7 pixels is 7/96 inch, about 0.073 inch.
		/// </summary>
		public static Size2D CalculateDisplaySize(ElementPointShapeType shapeType, ElementPointShapeSize shapeSize)
		{
			Size2D size = Size2D.Empty;

			switch (shapeType)
			{
				case ElementPointShapeType.Cross:
					size = new Size2D(UnitPixel.FromPixel(5, UnitPixel.PrimaryOutputDeviceDpiX,
                        MeasurementUnitType.Inch), UnitPixel.FromPixel(5, UnitPixel.PrimaryOutputDeviceDpiY,
                        MeasurementUnitType.Inch));
					break;
				case ElementPointShapeType.Circle:
		            size = new Size2D(UnitPixel.FromPixel(7, UnitPixel.PrimaryOutputDeviceDpiX,
                        MeasurementUnitType.Inch), UnitPixel.FromPixel(7, UnitPixel.PrimaryOutputDeviceDpiY,
                        MeasurementUnitType.Inch));
			        break;
				case ElementPointShapeType.Square:
		            size = new Size2D(UnitPixel.FromPixel(6, UnitPixel.PrimaryOutputDeviceDpiX,
                        MeasurementUnitType.Inch), UnitPixel.FromPixel(6, UnitPixel.PrimaryOutputDeviceDpiY,
                        MeasurementUnitType.Inch));
			        break;
				case ElementPointShapeType.Diamond:
		            size = new Size2D(UnitPixel.FromPixel(6, UnitPixel.PrimaryOutputDeviceDpiX,
                        MeasurementUnitType.Inch), UnitPixel.FromPixel(6, UnitPixel.PrimaryOutputDeviceDpiY,
                        MeasurementUnitType.Inch));
			        break;
				case ElementPointShapeType.CrossedCircle:
		            size = new Size2D(UnitPixel.FromPixel(7, UnitPixel.PrimaryOutputDeviceDpiX,
                        MeasurementUnitType.Inch), UnitPixel.FromPixel(7, UnitPixel.PrimaryOutputDeviceDpiY,
                        MeasurementUnitType.Inch));
			        break;
				case ElementPointShapeType.CrossedSquare:
		            size = new Size2D(UnitPixel.FromPixel(9, UnitPixel.PrimaryOutputDeviceDpiX,
                        MeasurementUnitType.Inch), UnitPixel.FromPixel(9, UnitPixel.PrimaryOutputDeviceDpiY,
                        MeasurementUnitType.Inch));
			        break;
				// Custom leaves the size Empty, so a custom-shaped point has zero display size
				// unless a derived type overrides DisplaySize.
				case ElementPointShapeType.Custom:
					break;
				// An enum value not listed above throws instead of falling back to a default size.
				default:
					throw new NotImplementedException(string.Format(
						"Support for specified ElementPointShapeType.{0} is not implemented", shapeType.ToString()));
			}

			// Small scales both sides by 3/4 and Large by 1.5, while Medium and Custom keep the
			// base size. For example, a 6-pixel Square becomes 4.5 pixels when Small and 9 pixels
			// when Large.
			switch (shapeSize)
			{
				case ElementPointShapeSize.Small:
					size.Width = size.Width * 3.0 / 4.0;
					size.Height = size.Height * 3.0 / 4.0;
					break;
				case ElementPointShapeSize.Medium:
				case ElementPointShapeSize.Custom:
					break;
				case ElementPointShapeSize.Large:
					size.Width = size.Width * 1.5;
					size.Height = size.Height * 1.5;
					break;
				default:
					throw new NotImplementedException(string.Format(
						"Support for specified ElementPointShapeSize.{0} is not implemented", shapeSize.ToString()));
			}

			return size;
		}

		/// <summary>
		/// Takes the device-based DisplaySize, converts it from the zoomed size with
		/// ZoomedToOriginal, and then maps it from page to world units through the owner. Render
		/// uses this, and so does FrameRectangle, which in turn feeds Bounds and HitTest.
		/// </summary>
		protected Size2D CalculateFrameSize(ZoomLevel zoomLevel)
		{
			Size2D size = this.DisplaySize;

			// Ok, we want to zoom the size
			size = zoomLevel.ZoomedToOriginal(size);

			// Now, we need to transform this size from the page to the world coordinates
            if (Owner != null)
            {
                // Without an owner, the size stays in page units because there is no page-to-world
                // mapping to apply.
                size = CoordinateConverter.PageToWorld(Owner, size); // transform size from page to world coordinates
            }

			return size;
		}

		/// <summary>
		/// Returns the anchor the offset is added to. The nine rectangle positions are read from
		/// OriginRectangle and then passed through the owner's GetTransformedPoint. StartPoint,
		/// EndPoint, PinPoint and Custom are taken from the owner as they are and are not
		/// transformed.
		/// </summary>
		protected virtual Point2D CalculateLocationBasedOnPosition()
		{
			// This guard also protects every Owner dereference in the switch below.
			if (Owner == null)
			{
				return Point2D.Empty;
			}

			Rectangle2D elementOriginRectangle = this.OriginRectangle;
			Point2D location = Point2D.Empty;
			bool transposeCoords = true;

			// Example: for an origin rectangle at (10,20) with size 40×30, TopCenter gives
			// (30,20), MiddleRight gives (50,35) and BottomRight gives (50,50), all before the
			// owner transform.
			switch (this.positionType)
			{
				case ElementPointPositionType.TopLeft:
					location = elementOriginRectangle.Location;
					break;
				case ElementPointPositionType.TopCenter:
					location = new Point2D(elementOriginRectangle.Location.X + elementOriginRectangle.Size.Width / 2.0,
						elementOriginRectangle.Location.Y);
					break;
				case ElementPointPositionType.TopRight:
					location = new Point2D(elementOriginRectangle.Location.X + elementOriginRectangle.Size.Width,
						elementOriginRectangle.Location.Y);
					break;
				case ElementPointPositionType.MiddleLeft:
					location = new Point2D(elementOriginRectangle.Location.X,
						elementOriginRectangle.Location.Y + elementOriginRectangle.Size.Height / 2.0);
					break;
				case ElementPointPositionType.MiddleCenter:
					location = new Point2D(elementOriginRectangle.Location.X +  elementOriginRectangle.Size.Width / 2.0, 
						elementOriginRectangle.Location.Y + elementOriginRectangle.Size.Height / 2.0);
					break;
				case ElementPointPositionType.MiddleRight:
					location = new Point2D(elementOriginRectangle.Location.X + elementOriginRectangle.Size.Width,
						elementOriginRectangle.Location.Y + elementOriginRectangle.Size.Height / 2.0);
					break;
				case ElementPointPositionType.BottomLeft:
					location = new Point2D(elementOriginRectangle.Location.X,
						elementOriginRectangle.Location.Y + elementOriginRectangle.Size.Height);
					break;
				case ElementPointPositionType.BottomCenter:
					location = new Point2D(elementOriginRectangle.Location.X + elementOriginRectangle.Size.Width / 2.0,
						elementOriginRectangle.Location.Y + elementOriginRectangle.Size.Height);
					break;
				case ElementPointPositionType.BottomRight:
					location = new Point2D(elementOriginRectangle.Location.X + elementOriginRectangle.Size.Width,
						elementOriginRectangle.Location.Y + elementOriginRectangle.Size.Height);
					break;
				// The owner's start, end and pin points are already in final coordinates, so
				// applying the transform again would move them twice.
				case ElementPointPositionType.StartPoint:
					location = this.Owner.StartPoint;
					transposeCoords = false;
					break;
				case ElementPointPositionType.EndPoint:
					location = this.Owner.EndPoint;
					transposeCoords = false;
					break;
				case ElementPointPositionType.PinPoint:
					location = this.Owner.PinPoint.Location;
					transposeCoords = false;
					break;
				// A Custom point either asks the owner through GetElementPointLocationCallback, or
				// falls back to GetCustomElementPointLocation, which throws in this base class. A
				// derived type that allows Custom without owner support must therefore override
				// that method.
				case ElementPointPositionType.Custom:
					transposeCoords = false;
					if (!owner.GetElementPointCallbackSupported(this))
					{
						location = GetCustomElementPointLocation();
					}
					else
					{
						location = Owner.GetElementPointLocationCallback(this);
					}

					break;
				default:
					throw new NotImplementedException(string.Format(
						"Support for specified ElementPointPositionType.{0} is not implemented", this.positionType.ToString()));
			}

			// Only the rectangle-based anchors reach this point with transposeCoords still true.
			if (transposeCoords)
			{
				// we might need to transform the point
				location = Owner.GetTransformedPoint(location);
			}

			return location;
		}

		/// <summary>
		/// A static version for an element without an ElementPoint instance. It builds each anchor
		/// relative to (0,0) and then shifts it by the rectangle's location, and it reads
		/// ElementPointsOriginRectangle directly instead of the virtual OriginRectangle.
		/// </summary>
		public static Point2D CalculateLocationBasedOnPosition(Element element, ElementPointPositionType positionType)
		{
			if (element == null)
			{
				return Point2D.Empty;
			}

			Rectangle2D elementOriginRectangle = element.ElementPointsOriginRectangle;
			Point2D location = Point2D.Empty;
			bool transposeCoords = true;

			switch (positionType)
			{
				case ElementPointPositionType.TopLeft:
				{
					// TopLeft is just the rectangle's location. With a rectangle at (10,20) and
					// size 40×30, BottomCenter would be (20,30) shifted to (30,50).
					location = Point2D.Empty;
					location.Offset(elementOriginRectangle.Location);
					break;
				}
				case ElementPointPositionType.TopCenter:
				{
					location = new Point2D((elementOriginRectangle.Size.Width / 2.0), MeasurementUnit.Empty);
					location.Offset(elementOriginRectangle.Location);
					break;
				}
				case ElementPointPositionType.TopRight:
				{
					location = new Point2D(elementOriginRectangle.Size.Width, MeasurementUnit.Empty);
					location.Offset(elementOriginRectangle.Location);
					break;
				}
				case ElementPointPositionType.MiddleLeft:
				{
					location = new Point2D(MeasurementUnit.Empty, elementOriginRectangle.Size.Height / 2.0);
					location.Offset(elementOriginRectangle.Location);
					break;
				}
				case ElementPointPositionType.MiddleCenter:
				{
					location = new Point2D(elementOriginRectangle.Size.Width / 2.0, elementOriginRectangle.Size.Height / 2.0);
					location.Offset(elementOriginRectangle.Location);
					break;
				}
				case ElementPointPositionType.MiddleRight:
				{
					location = new Point2D(elementOriginRectangle.Size.Width, elementOriginRectangle.Size.Height / 2.0);
					location.Offset(elementOriginRectangle.Location);
					break;
				}
				case ElementPointPositionType.BottomLeft:
				{
					location = new Point2D(MeasurementUnit.Empty, elementOriginRectangle.Size.Height);
					location.Offset(elementOriginRectangle.Location);
					break;
				}
				case ElementPointPositionType.BottomCenter:
				{
					location = new Point2D(elementOriginRectangle.Size.Width / 2.0, elementOriginRectangle.Size.Height);
					location.Offset(elementOriginRectangle.Location);
					break;
				}
				case ElementPointPositionType.BottomRight:
				{
					location = new Point2D(elementOriginRectangle.Size.Width, elementOriginRectangle.Size.Height);
					location.Offset(elementOriginRectangle.Location);
					break;
				}
				case ElementPointPositionType.StartPoint:
					location = element.StartPoint;
					transposeCoords = false;
					break;
				case ElementPointPositionType.EndPoint:
					location = element.EndPoint;
					transposeCoords = false;
					break;
				case ElementPointPositionType.PinPoint:
					location = element.PinPoint.Location;
					transposeCoords = false;
					break;
				// Custom has no case here, so passing it throws NotImplementedException, unlike
				// the instance method.
				default:
					throw new NotImplementedException(string.Format(
						"Support for specified ElementPointPositionType.{0} is not implemented", positionType.ToString()));
			}

			if (transposeCoords)
			{
				// we might need to transform the point
				location = element.GetTransformedPoint(location);
			}

			return location;
		}

		/// <summary>
		/// Converts the stored offset into a vector in the owner's transformed frame. Each axis is
		/// handled on its own: an absolute value is used as it is, and a relative value is a
		/// percentage of the origin rectangle's matching side. Location then adds this vector to
		/// the anchor.
		/// </summary>
		protected virtual Size2D CalculateOffsetFromPosition()
		{
			Size2D offsetInWorld = Size2D.Empty;
			Rectangle2D elementOriginRectangle = this.OriginRectangle;

			// Calculate abs offset
			if (this.Offset.X.IsAbsoluteValue == true)
			{
				// Example: X relative 25% of a width of 40 gives 10. Y absolute 5 gives 5. The
				// vector (10,5) is then transformed by the owner.
				offsetInWorld.Width = this.Offset.X.AbsoluteValue;
			}
			else
			{
				// Convert relative to absolute
				UnitPercentage percentValue = this.Offset.X.RelativeValue;
				// The percentage is divided by 100, so 100% moves the point the full width of the
				// origin rectangle.
				offsetInWorld.Width = elementOriginRectangle.Width * (percentValue.Value / 100.0);
			}

			if (this.Offset.Y.IsAbsoluteValue == true)
			{
				offsetInWorld.Height = this.Offset.Y.AbsoluteValue;
			}
			else
			{
				// Convert relative to absolute
				UnitPercentage percentValue = this.Offset.Y.RelativeValue;
				offsetInWorld.Height = elementOriginRectangle.Height * (percentValue.Value / 100.0);
			}

            // This uses GetTransformedVector rather than a point transform, so the owner's
            // rotation or scale is applied but the translation is not added a second time.
            if (Owner != null)
            {
                offsetInWorld = Owner.GetTransformedVector(offsetInWorld);
            }

			return offsetInWorld;
		}

		/// <summary>
		/// Check of we can move the point with the specified offsets.
		/// </summary>
		/// <param name="offset">the offsets we want to move the element point with.
		/// The offsets are proposed initially, but the user has the ability to modify
		/// them if provided logic for moving point is implemented accordingly.</param>
		/// <param name="allowAdjustingOffset">true if user is allowed to modify the offset value</param>
		public virtual bool CanMove(ref Size2D offset, bool allowAdjustingOffset)
		{
			// A locked or disabled point can never be moved, whatever its position type.
			if (this.Locked == true)
			{
				return false;
			}

			if (this.Enabled == false)
			{
				return false;
			}

			// A point is movable when it is not Custom, has no owner, or its owner does not
			// support callbacks. Otherwise the owner decides through CanMoveElementPointCallback,
			// which gets the offset by ref and may change it when allowAdjustingOffset permits.
			return (this.PositionType != ElementPointPositionType.Custom || Owner == null || !Owner.GetElementPointCallbackSupported(this)) ||
			       Owner.CanMoveElementPointCallback(this, ref offset, allowAdjustingOffset);
		}

		/// <summary>
		/// Determines if object returned by this property supports raising events.
		/// </summary>
		protected virtual bool CanRaiseEvents()
		{
			// The checks run in order: this point's own flag, then the owner's deserializing flag,
			// then the document's RaiseEvents setting. If any link in the owner, page and document
			// chain is missing, events are allowed.
			if (this.Deserializing == true)
			{
				return false;
			}
			if (this.Owner != null)
			{
				if (this.Owner.Deserializing == true)
				{
					return false;
				}
				Page page = this.Owner.Page;
				if (page != null)
				{
					Document document = page.Document;
					if (document != null)
					{
						return document.RaiseEvents;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Complete dynamically built context menu.
		/// </summary>
		/// <param name="activeObjects"></param>
		/// <param name="context"></param>
		/// <param name="interactiveLogicalLocation"></param>
		/// <param name="menu"></param>
        // ReSharper disable once UnusedParameter.Global
		public virtual void CompleteContextMenu(IList activeObjects, ContextMenuContext context,
			Point2D interactiveLogicalLocation, ContextMenu menu)
		{
		}

		/// <summary>
		/// Deserialize the object.
		/// </summary>
		/// <param name="archive">archive the data for the object is stored at or read from</param>
		[Description("Deserializes the object using the given archive.")]
		public virtual void Deserialize(StructuredDeserializationArchive archive)
		{
			int documentVersion = archive.ReadVersion(1, 0, 0, 2);

			if (archive.Context.SerializationMethod == SerializationMethod.UsingReferenceDictionary)
			{
				// In other serialization modes a fresh Guid is issued, so the loaded point gets a
				// new identity rather than the archived one.
				this.objectId = archive.ReadGuid();
			}
			else
			{
				this.objectId = Guid.NewGuid();
			}

			// The owner is read as an object reference. Anything that is not an Element becomes
			// null through the as cast.
			this.owner = archive.ReadObject() as Element;
			// The position type is stored as an Int32 and cast back to the enum, mirroring
			// Serialize.
			this.positionType = (ElementPointPositionType) archive.ReadInt32();

			if (documentVersion < DottedVersion.BuildVersion(1, 0, 0, 2))
			{
				// Read offset value
				this.offset = DomSerializationHelper.ReadPoint2DExtended( archive );
			}
			else
			{
				// Get if offset value is empty
				bool isOffsetEmpty = archive.ReadBoolean();

				// Read offset value if not empty
				if (isOffsetEmpty == false)
				{
					// In the current layout a false flag means an offset value follows. A true
					// flag means nothing was written and the offset is reset to Empty.
					this.offset = DomSerializationHelper.ReadPoint2DExtended( archive );
				}
				else
				{
					this.offset = Point2DExtended.Empty;
				}
			}

			if (documentVersion < DottedVersion.BuildVersion(1, 0, 0, 2))
			{
				// For older versions ensure all archived properties are loaded
				this.rarelyModifiedPropertiesNeedSerialization = true;
			}
			else
			{
				this.rarelyModifiedPropertiesNeedSerialization = archive.ReadBoolean();
			}

			if (this.rarelyModifiedPropertiesNeedSerialization == true)
			{
				// The outline colour, fill colour, shape type, shape size and locked state are
				// read in the same order Serialize writes them.
				this.outlineColor = archive.ReadColor();
				this.fillColor = archive.ReadColor();
				this.shapeType = (ElementPointShapeType) archive.ReadInt32();
				this.shapeSize = (ElementPointShapeSize) archive.ReadInt32();

				if (documentVersion < DottedVersion.BuildVersion(1, 0, 0, 1))
				{
					this.locked = false;
				}
				else
				{
					this.locked = archive.ReadBoolean();
				}
			}

			// The flag was forced to true only to read an old archive. It is cleared again only when
			// every value read equals the constructor default, so the next save writes the compact
			// form, unless an appearance setter sets it later.
			if (documentVersion < DottedVersion.BuildVersion(1, 0, 0, 2) &&
				this.outlineColor == Color.Black && this.fillColor == Color.LightBlue &&
				this.shapeType == ElementPointShapeType.Diamond &&
				this.shapeSize == ElementPointShapeSize.Medium && this.locked == false)
			{
				this.rarelyModifiedPropertiesNeedSerialization = false;
			}
		}

		/// <summary>
		/// Only drops the owner reference and marks the object as disposed. Calling it again has no
		/// further effect, and it does not clear existing event subscriptions.
		/// </summary>
		public virtual void Dispose()
		{
			if (!this.disposed)
			{
				this.owner = null;
			}

			this.disposed = true;
		}

		/// <summary>
		/// Every Draw helper converts the rectangle into the graphics' unit type and uses whatever
		/// outline and fill properties are currently set on the graphics, which Render prepares.
		/// Filling comes before outlining so the outline stays on top.
		/// </summary>
		public static void DrawCircle(IRenderGraphics graphics, Rectangle2D pointRect)
		{
			System.Drawing.RectangleF rect = pointRect.ToRectangleF(graphics.UnitType);
			graphics.FillEllipse(rect);
			graphics.DrawEllipse(rect);
		}

		/// <summary>
		/// The cross uses two corner-to-corner lines only and is never filled, so FillColor has no
		/// visible effect for this shape.
		/// </summary>
		public static void DrawCross(IRenderGraphics graphics, Rectangle2D pointRect)
		{
			RectangleF rect = pointRect.ToRectangleF(graphics.UnitType);
			graphics.DrawLine(rect.Location, new PointF(rect.Right, rect.Bottom));
			graphics.DrawLine(new PointF(rect.Right, rect.Top), new PointF(rect.Left, rect.Bottom));
		}

		/// <summary>
		/// After the filled, outlined circle, it adds one vertical and one horizontal line through
		/// the centre of the rectangle.
		/// </summary>
		public static void DrawCrossedCircle(IRenderGraphics graphics, Rectangle2D pointRect)
		{
			System.Drawing.RectangleF rect = pointRect.ToRectangleF(graphics.UnitType);
			graphics.FillEllipse(rect);
			graphics.DrawEllipse(rect);
			graphics.DrawLine(new PointF(rect.Left + rect.Width / 2.0f, rect.Top), new PointF(rect.Left + rect.Width / 2.0f, rect.Bottom));
			graphics.DrawLine(new PointF(rect.Left, rect.Top + rect.Height / 2.0f), new PointF(rect.Right, rect.Top + rect.Height / 2.0f));
		}

		/// <summary>
		/// A filled, outlined square with both diagonals, the same lines DrawCross uses.
		/// </summary>
		public static void DrawCrossedSquare(IRenderGraphics graphics, Rectangle2D pointRect)
		{
			System.Drawing.RectangleF rect = pointRect.ToRectangleF(graphics.UnitType);
			graphics.FillRectangle(rect);
			graphics.DrawRectangle(rect);
			graphics.DrawLine(rect.Location, new PointF(rect.Right, rect.Bottom));
			graphics.DrawLine(new PointF(rect.Right, rect.Top), new PointF(rect.Left, rect.Bottom));
		}

		/// <summary>
		/// Draws a square rotated 45 degrees about its own centre. It does this by temporarily
		/// setting a transform that is the current one plus the rotation, so any existing origin or
		/// scaling still applies.
		/// </summary>
		public static void DrawDiamond(IRenderGraphics graphics, Rectangle2D pointRect)
		{
			Matrix oldTransform = graphics.Transform;
			Matrix tempMatrix = null;

			// The centre is taken in graphics units before the transform changes, so it matches
			// the coordinates RotateAt expects.
			PointF centerPoint = pointRect.Center.ToPointF(graphics.UnitType);

			if (oldTransform != null)
			{
				tempMatrix = oldTransform.Clone();
			}
			else
			{
				tempMatrix = new Matrix();
			}


			// Rotating a square by 45 degrees makes it reach out to its diagonal, which is why
			// Bounds widens Diamond frames.
			tempMatrix.RotateAt(45.0f, centerPoint);

			graphics.Transform = tempMatrix;

			System.Drawing.RectangleF rect = pointRect.ToRectangleF(graphics.UnitType);
			graphics.FillRectangle(rect);
			graphics.DrawRectangle(rect);

			// The previous transform is put back before the temporary matrices are disposed, so
			// later drawing is not left rotated.
			graphics.Transform = oldTransform;
			if (tempMatrix != null)
			{
				tempMatrix.Dispose();
			}
			if (oldTransform != null)
			{
				oldTransform.Dispose();
			}
		}

		/// <summary>
		/// A disabled point shows the padlock image instead of its shape. Derived types can
		/// override this to draw something else.
		/// </summary>
		protected virtual void DrawDisabled(IRenderGraphics graphics, Rectangle2D pointRect)
		{
			DrawPadLock(graphics, pointRect);
		}

		/// <summary>
		/// Dispatches on ShapeType to the static helpers. Custom draws nothing here, so a custom
		/// point shows up only when a derived type overrides this method.
		/// </summary>
		protected virtual void DrawNormal(IRenderGraphics graphics, Rectangle2D pointRect)
		{
			switch (ShapeType)
			{
				case ElementPointShapeType.Cross:
					DrawCross(graphics, pointRect);
					break;
				case ElementPointShapeType.Circle:
					DrawCircle(graphics, pointRect);
					break;
				case ElementPointShapeType.Square:
					DrawSquare(graphics, pointRect);
					break;
				case ElementPointShapeType.Diamond:
					DrawDiamond(graphics, pointRect);
					break;
				case ElementPointShapeType.CrossedCircle:
					DrawCrossedCircle(graphics, pointRect);
					break;
				case ElementPointShapeType.CrossedSquare:
					DrawCrossedSquare(graphics, pointRect);
					break;
				case ElementPointShapeType.Custom:
					// Do not draw anything because we override this method in derived
					// class where we can handle drawing of custom element points
					break;
				default:
					throw new NotImplementedException(string.Format("Support for specified ElementPointShapeType.{0} is not implemented", ShapeType.ToString()));
			}
		}

		/// <summary>
		/// Sizes the padlock from the bitmap's own pixel size and resolution, expressed in the unit
		/// type of the rectangle's centre, and centres it on that rectangle. The rectangle's own
		/// size is ignored. Nothing is drawn when the bitmap is null.
		/// </summary>
		public static void DrawPadLock(IRenderGraphics graphics, Rectangle2D boundingRect)
		{
			if (PadLockBitmap != null)
			{
				Point2D center = boundingRect.Center;
				Size2D size = new Size2D(
					UnitPixel.FromPixel(PadLockBitmap.PhysicalDimension.Width, PadLockBitmap.HorizontalResolution, center.GetUnitType()),
					UnitPixel.FromPixel(PadLockBitmap.PhysicalDimension.Height, PadLockBitmap.VerticalResolution, center.GetUnitType()));

				ZoomLevel zoomLevel = new ZoomLevel(graphics.ZoomLevel);
				// Away from 100% zoom, the size is converted with ZoomedToOriginal, the same way
				// CalculateFrameSize does for shapes. At exactly 100% the size is left unchanged.
				if (zoomLevel.Value != 100.0)
				{
					size = zoomLevel.ZoomedToOriginal(size);
				}

				Rectangle2D rect = Rectangle2D.FromCenter(center, size);
				graphics.DrawImage(PadLockBitmap, rect.ToRectangleF(graphics.UnitType), true);
			}
		}

		public static void DrawSquare(IRenderGraphics graphics, Rectangle2D pointRect)
		{
			System.Drawing.RectangleF rect = pointRect.ToRectangleF(graphics.UnitType);
			graphics.FillRectangle(rect);
			graphics.DrawRectangle(rect);
		}

		/// <summary>
		/// Renders the element tool at the given location
		/// </summary>
		/// <param name="engine">render engine to use</param>
		/// <param name="offset">offsets to apply when rendering</param>
		public virtual void DrawTool(IRenderEngine engine, Size2D offset)
		{
			// Draws the point displaced by the given offset, leaving the point's stored state
			// unchanged. It saves the graphics state, moves the origin by the offset converted
			// from container to page units, applies the owner's transform, renders, and restores
			// the state. Nothing is drawn without an owner.
			if (this.Owner != null)
			{
				IRenderGraphics graphics = engine.Graphics;

				// Save graphics state
				IRenderGraphicsState startState = graphics.SaveState();

				// Transform the offset if we have a valid owner
				if (Owner != null)
				{
					offset = CoordinateConverter.ContainerToPage(Owner, offset);
				}

				System.Drawing.SizeF offsetInUnits = offset.ToSizeF(graphics.UnitType);
				
				// Set the origin at that of the tool
				System.Drawing.PointF origin = graphics.Origin;
				// The offset in graphics units is subtracted from the current origin, so only the
				// origin moves and the point's own coordinates stay as Render computes them.
				System.Drawing.PointF newOrigin = new System.Drawing.PointF(origin.X - offsetInUnits.Width, 
					origin.Y - offsetInUnits.Height);
				graphics.Origin = newOrigin;

				// Set transform to match that of the owner
                if (this.Owner != null)
                {
                    System.Drawing.Drawing2D.Matrix transformMatrix = this.Owner.GetTransformMatrix(graphics.UnitType);
                    // The using block disposes the matrix returned by the owner right after it is
                    // assigned to the graphics.
                    using (transformMatrix)
                    {
                        graphics.Transform = transformMatrix;
                    }
                }

				Render(engine);

				// Restore graphics state
				graphics.RestoreState(startState);
			}
		}

		/// <summary>
		/// An empty virtual hook. The base class does nothing when an interactive move ends.
		/// </summary>
		public virtual void EndInteractiveMove()
		{
		}

		/// <summary>
		/// Calculates custom element point location depending on offset
		/// and other properties
		/// </summary>
		/// <returns>calculated element point location in point logical units
		/// relative to the position defined trough the position type property</returns>
		protected virtual Point2D GetCustomElementPointLocation()
		{
			// Reached from CalculateLocationBasedOnPosition only for Custom points whose owner
			// does not handle the location callback.
			throw new NotSupportedException("GetCustomElementPointLocation must be " +
				"implemented in the type that allows its position type to be set as ElementPointPositionType.Custom");
		}

		/// <summary>
		/// Gets the bounding rectangle for the specified element tool
		/// </summary>
		/// <param name="boundingRect">reference rectangle used internally to make the calculation
		/// in the proper coordinates system</param>
		/// <param name="offset">offset to use in the calculation</param>
		/// <returns>bounding rectangle for the specified tool at the given offset</returns>
		public virtual Rectangle2D GetToolBoundingRectangle(Rectangle2D boundingRect, Size2D offset)
		{
            // Use the offset if we have a valid owner
            if (this.Owner != null)
            {
	            // Without an owner, the rectangle passed in is returned unchanged. With one, it is
	            // replaced entirely: Bounds is shifted by the offset, converted from container to
	            // page coordinates, and then inflated by the owner's outline weight in both
	            // directions.
	            IGeometryPrimitive geom = Bounds;
	            geom.Offset(offset);
                if (this.Owner != null)
                {
                    geom = CoordinateConverter.ContainerToPage(Owner, geom); // transform from container to page coordinates  
                }

                boundingRect = geom.Bounds;
                if (this.Owner != null)
                {
                    MeasurementUnit weight = Owner.GetOutlineWeight();
                    boundingRect.Inflate(new Size2D(weight, weight));
                }
            }

			return boundingRect;
		}

		/// <summary>
		/// Checks if there are registered event handlers for the specified event name
		/// </summary>
		/// <param name="eventName">name of the event to check</param>
		public bool HasEventHandler(string eventName)
		{
			// Goes through the Events getter, which creates the bag if it does not exist yet.
			return this.Events.HasEventHandler(eventName);
		}

		/// <summary>
		/// The page point is brought into container coordinates, the space Bounds uses, and then
		/// tested with zero tolerance. The hit area is Bounds, which for Diamond and Custom shapes
		/// is the widened square, not the exact shape.
		/// </summary>
		public virtual bool HitTest(IxdaLio.DrariRix.Geometry2D.Point2D point)
		{
            if (this.Owner != null)
            {
                point = CoordinateConverter.PageToContainer(Owner, point);
            }

			return this.Bounds.Contains(point, MeasurementUnit.Empty);
		}

		public virtual void Move(Size2D offset)
		{
			// A Custom point whose owner supports callbacks is moved entirely by the owner through
			// MoveElementPointCallback, and this point's offset is left untouched.
			if ((this.PositionType == ElementPointPositionType.Custom) &&
                Owner != null && Owner.GetElementPointCallbackSupported(this))
			{
				// Special custom position type
				// Call element owner, he has to handle position change
				Owner.MoveElementPointCallback(this, offset);
				return;
			}

			// Set the offset
			Size2D offsetInWorld = offset;
            // The drag delta and the current offset are both inverted into the element's
            // untransformed coordinates so they can be added in the same space.
            if (Owner != null)
            {
                offsetInWorld = Owner.GetInvertedVector(offsetInWorld); // transform it to the element coordinate system
            }

            // CalculateOffsetFromPosition returns a transformed vector, so it is inverted back
            // here. Example: a relative X of 25% on a width of 40 gives 10, and a delta of 3
            // stores an absolute X of 13. After any move the offset is always absolute.
            Size2D oldOffsetInWorld = CalculateOffsetFromPosition();
            if (Owner != null)
            {
                oldOffsetInWorld = Owner.GetInvertedVector(oldOffsetInWorld); // transform it to the element coordinate system
            }

			// The Offset setter throws when the point is Locked, so callers are expected to check
			// CanMove first.
			this.Offset = new Point2DExtended(oldOffsetInWorld.Width + offsetInWorld.Width, 
				oldOffsetInWorld.Height + offsetInWorld.Height);
		}

		/// <summary>
		/// Each On* method looks up its delegate in the EventBag by a string key. That key must
		/// match the one used in the matching event's add and remove accessors, or subscribers are
		/// never called. While CanRaiseEvents is false, no handler runs.
		/// </summary>
		protected virtual void OnClick(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents() == true)
			{
				DiagramMouseEventHandler handler = this.Events["Click"] as DiagramMouseEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		protected virtual void OnDoubleClick(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents() == true)
			{
				DiagramMouseEventHandler handler = this.Events["DoubleClick"] as DiagramMouseEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		protected virtual void OnMouseDown(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents() == true)
			{
				DiagramMouseEventHandler handler = this.Events["MouseDown"] as DiagramMouseEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		protected virtual void OnMouseEnter(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents() == true)
			{
				DiagramMouseEventHandler handler = this.Events["MouseEnter"] as DiagramMouseEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		protected virtual void OnMouseHover(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents() == true)
			{
				DiagramMouseEventHandler handler = this.Events["MouseHover"] as DiagramMouseEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		protected virtual void OnMouseLeave(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents() == true)
			{
				DiagramMouseEventHandler handler = this.Events["MouseLeave"] as DiagramMouseEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		protected virtual void OnMouseMove(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents() == true)
			{
				DiagramMouseEventHandler handler = this.Events["MouseMove"] as DiagramMouseEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		protected virtual void OnMouseUp(DiagramMouseEventArgs e)
		{
			if (this.CanRaiseEvents() == true)
			{
				DiagramMouseEventHandler handler = this.Events["MouseUp"] as DiagramMouseEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		/// <summary>
		/// Fires after a property has been assigned. Setters call RaisePropertyChangedEvent only
		/// when the value actually differs.
		/// </summary>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (this.CanRaiseEvents() == true)
			{
				PropertyChangedEventHandler handler = this.Events["PropertyChanged"] as PropertyChangedEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		/// <summary>
		/// Fires before the assignment and uses the same PropertyChangedEventHandler delegate and
		/// args types as PropertyChanged, just under a different key.
		/// </summary>
		protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
		{
			if (this.CanRaiseEvents() == true)
			{
				PropertyChangedEventHandler handler = this.Events["PropertyChanging"] as PropertyChangedEventHandler;
				if (handler != null)
				{
					handler(this, e);
				}
			}
		}

		/// <summary>
		/// Local subscribers are notified first, then the owner through ElementPointMouseEvent with
		/// the matching MouseEventType. The owner is notified even when CanRaiseEvents blocks the
		/// local handlers, because that check lives only in OnClick.
		/// </summary>
		public void RaiseClickEvent(DiagramMouseEventArgs e)
		{
			this.OnClick(e);
            if (this.Owner != null)
            {
                this.Owner.ElementPointMouseEvent(this, MouseEventType.Click, e);
            }
        }

        public void RaiseDoubleClickEvent(DiagramMouseEventArgs e)
        {
            this.OnDoubleClick( e );
            if (this.Owner != null)
			{
				this.Owner.ElementPointMouseEvent(this, MouseEventType.DoubleClick, e);
			}
        }

		/// <summary>
		/// Follows the same two-step pattern as RaiseClickEvent: local handlers, then the owner.
		/// </summary>
		public void RaiseMouseDownEvent(DiagramMouseEventArgs e)
		{
			this.OnMouseDown( e );
			if (this.Owner != null)
			{
				this.Owner.ElementPointMouseEvent(this, MouseEventType.MouseDown, e);
			}
		}

		public void RaiseMouseEnterEvent(DiagramMouseEventArgs e)
		{
			this.OnMouseEnter( e );
			if (this.Owner != null)
			{
				this.Owner.ElementPointMouseEvent(this, MouseEventType.MouseEnter, e);
			}
		}

		public void RaiseMouseHoverEvent(DiagramMouseEventArgs e)
		{
			this.OnMouseHover( e );
			if (this.Owner != null)
			{
				this.Owner.ElementPointMouseEvent(this, MouseEventType.MouseHover, e);
			}
		}

		public void RaiseMouseLeaveEvent(DiagramMouseEventArgs e)
		{
			this.OnMouseLeave( e );
			if (this.Owner != null)
			{
				this.Owner.ElementPointMouseEvent(this, MouseEventType.MouseLeave, e);
			}
		}

		public void RaiseMouseMoveEvent(DiagramMouseEventArgs e)
		{
			this.OnMouseMove( e );
			if (this.Owner != null)
			{
				this.Owner.ElementPointMouseEvent(this, MouseEventType.MouseMove, e);
			}
		}

		public void RaiseMouseUpEvent(DiagramMouseEventArgs e)
		{
			this.OnMouseUp( e );
			if (this.Owner != null)
			{
				this.Owner.ElementPointMouseEvent(this, MouseEventType.MouseUp, e);
			}
		}

		/// <summary>
		/// Used by the setters as a pair: the Changing event is raised before the field is written
		/// and the Changed event after it.
		/// </summary>
		protected void RaisePropertyChangedEvent(string propertyName)
		{
			PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
			this.OnPropertyChanged(args);
		}

		protected void RaisePropertyChangingEvent(string propertyName)
		{
			PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
			this.OnPropertyChanging(args);
		}

		/// <summary>
		/// Renders the element point on the specified render engine.
		/// </summary>
		/// <param name="engine">The render engine to use for drawing.</param>
		public void Render(IRenderEngine engine)
		{
			// Locking on this point prevents two renders of the same instance from running at
			// once. The static outline and fill objects are still shared by all instances.
			lock (this)
			{
				IRenderGraphics graphics = engine.Graphics;

				// The shared properties are assigned and then have their Color overwritten with
				// this point's colours, so each render recolours the shared objects.
				graphics.OutlineProperties = OutlineProperties;
				graphics.OutlineProperties.Color = OutlineColor;
				graphics.FillProperties = FillProperties;
				graphics.FillProperties.Color = FillColor;

				// The frame size is computed for the graphics' own zoom level rather than the
				// page's, so it matches the surface being drawn.
				Size2D size = CalculateFrameSize(new ZoomLevel(graphics.ZoomLevel));
				// Location is in the owner's transformed coordinates. Inverting it gives an
				// untransformed centre, which is then mapped from world to page coordinates.
				Point2D location = Location;
			    if (Owner != null)
			    {
			        location = Owner.GetInvertedPoint(location);
			    }

				Rectangle2D pointRect = Rectangle2D.FromCenter(location, size);

                if (Owner != null)
                {
                    if (Owner.Page != null)
                    {
                        pointRect = Owner.Page.WorldToPage(pointRect);
                    }
                }

				// Calculate lineWeight
				ZoomLevel zoomLevel = (ZoomLevel) graphics.ZoomLevel;
				// Above 100% zoom, the outline weight is converted with ZoomedToOriginal. At or
				// below 100%, it is left unchanged.
				if (zoomLevel.Value > 100.0)
				{
					graphics.OutlineProperties.Weight = new LineWeight(zoomLevel.ZoomedToOriginal(
						graphics.OutlineProperties.Weight.Weight));
				}

				// Enabled is abstract, so each derived type decides when the padlock replaces the
				// shape.
				if (this.Enabled == false)
				{
					DrawDisabled(graphics, pointRect);
				}
				else
				{
					DrawNormal(graphics, pointRect);
				}
			}
		}

		public void ResetOffset()
		{
			// Goes through the Offset setter, so it throws when the point is Locked and raises the
			// property events only if the offset was not already Empty.
			this.Offset = Point2DExtended.Empty;
		}

		/// <summary>
		/// Serializes the object.
		/// </summary>
		/// <param name="archive">The archive storeage to use for serializing.</param>
		[Description("Serializes the object using the given archive.")]
		public virtual void Serialize(StructuredSerializationArchive archive)
		{
			// Always writes version 1.0.0.2. Deserialize must read the fields below in the same
			// order.
			archive.WriteVersion(1, 0, 0, 2);

			// Check if we need to save the id
			if (archive.Context.SerializationMethod == SerializationMethod.UsingReferenceDictionary)
			{
				// The id is written only in reference-dictionary mode, matching Deserialize, which
				// otherwise assigns a new Guid.
				archive.Write(this.objectId);
			}

			// The owner is written as an object reference, and the position type as its Int32
			// value.
			archive.WriteObject(this.owner);
			archive.Write((int) this.positionType);

			// Write if offset value is empty
			bool emptyOffset = this.offset.IsEmpty;
			// A true flag means the offset is Empty and no offset data follows.
			archive.Write(emptyOffset); 

			// Only write offset value if not empty
			if (!emptyOffset)
			{
				DomSerializationHelper.WritePoint2DExtended(archive, this.offset);
			}

			// Write out if rarely modified properties need serialization
			archive.Write(this.rarelyModifiedPropertiesNeedSerialization);

			// When the flag is false, the five appearance values are left out and a later load
			// keeps the constructor defaults.
			if (this.rarelyModifiedPropertiesNeedSerialization == true)
			{
				archive.Write(this.outlineColor);
				archive.Write(this.fillColor);
				archive.Write((int) this.shapeType);
				archive.Write((int) this.shapeSize);
				archive.Write(this.locked);
			}
		}

		/// <summary>
		/// Sets the value of the Owner property without effecting undo-redo journal.
		/// </summary>
		protected internal virtual void SetOwner(Element owner)
		{
			// Compares by reference and raises the Changing and Changed events only on a real
			// change. Unlike the constructors that take an owner, it accepts null, and it skips
			// the Locked check.
			if (ReferenceEquals(this.owner, owner) == false)
			{
				RaisePropertyChangingEvent("Owner");
				this.owner = owner;
				RaisePropertyChangedEvent("Owner");
			}
		}

		public virtual void StartInteractiveMove()
		{
		}

        [Browsable(false)]
        [Recordable(false)]
        public Rectangle2D Bounds
        {
            // Starts from FrameRectangle, which is in the owner's untransformed space, and ends
            // with the bounds of that rectangle after the owner's transform.
            get
            {
                Rectangle2D bounds = this.FrameRectangle;
                // For Diamond and Custom shapes, the bounds become a square whose side equals the
                // frame's diagonal, which covers the 45-degree rotation. A 6×6 frame gives a
                // square of about 8.49 on each side around the same centre.
                if ((this.ShapeType == ElementPointShapeType.Diamond) || (this.ShapeType==ElementPointShapeType.Custom) )
                {
                    MeasurementUnit diagonalWidth = new Line(new Point2D(bounds.Left, bounds.Top),
                        new Point2D(bounds.Right, bounds.Bottom)).Length;
                    bounds = Rectangle2D.FromCenter(bounds.Center, new Size2D(diagonalWidth, diagonalWidth));
                }
                if (Owner != null)
                {
					bounds = Owner.GetTransformedGeometryPrimitive(bounds).Bounds;
                }

                return bounds;
            }
        }

        [Browsable(false)]
        public virtual bool CanCopyDuringDrag
        {
            get
            {
                // The base type does not allow copying during a drag, so DraggedCopyCursor is not
                // expected to be read for it.
                return false;
            }
        }

		/// <summary>
		/// Gets or sets the deserializing flag for the object.
		/// </summary>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
			// A plain flag with no events. CanRaiseEvents reads it to silence every event while
			// loading.
			get { return this.deserializing; }
			set { this.deserializing = value; }
		}

		protected virtual Size2D DisplaySize
		{
			get
			{
				// Derived types can override this to give Custom shapes a size, since
				// CalculateDisplaySize returns Empty for them.
				return CalculateDisplaySize(this.ShapeType, this.ShapeSize);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this object has been disposed.
		/// </summary>
		[Browsable(false)]
		public bool Disposed
		{
			get
			{
				return this.disposed;
			}
		}

		[Browsable(false)]
		public virtual Cursor DraggedCopyCursor
		{
			get
			{
                // The base getter always throws, so only derived types that override it can supply
                // a cursor.
                throw new Exception("Missing dragged copy cursor");
			}
		}

		/// <summary>
		/// Gets the handler where event subscription is stored.
		/// </summary>
		[Recordable(false)]
		[Hookable(false)]
		protected virtual EventBag Events
		{
			get
			{
				// After disposal no bag is created, so this returns null if none existed before
				// Dispose.
				if (this.events == null && this.Disposed == false)
				{
					this.events = new EventBag();
				}
				return this.events;
			}
		}

		[Recordable(true)]
		[Category("Appearance")]
		[Description("Fill color used when rendering the visual representation of the element point.")]
		public virtual Color FillColor
		{
			get { return this.fillColor; }
			set
			{
				// Setting the same colour again does nothing. Any real change sets the
				// serialization flag, and it stays set even if the colour is later changed back to
				// the default.
				if (this.fillColor != value)
				{
					RaisePropertyChangingEvent("FillColor");
					this.fillColor = value;
					this.rarelyModifiedPropertiesNeedSerialization = true;
					RaisePropertyChangedEvent("FillColor");
				}
			}
		}

		[Browsable(false)]
		[Recordable(false)]
		public Rectangle2D FrameRectangle
		{
			get
			{
				// Uses the owner page's zoom, or 100% when there is no owner or page. The centre
				// is Location inverted through the owner, which gives a rectangle in the owner's
				// untransformed space.
				Size2D size = CalculateFrameSize(
					((this.Owner != null && Owner.Page!=null) ? Owner.Page.ZoomLevel : new ZoomLevel(100.0)));
                return Rectangle2D.FromCenter((Owner != null ? Owner.GetInvertedPoint(Location) : Location), size);

			}
		}

		[Browsable(false)]
		[Hookable(false)]
		[Category("Size and location")]
		[ReadOnly(true)]
		[Description("Element point's location. It is calculated based on values of ElementPoint.PositionType and ElementPoint.Offset properties.")]
		public virtual Point2D Location
		{
			get
			{
				// Recomputed on every read from the current owner geometry, position type and
				// offset, so it follows the owner without being stored. When the offset is Empty,
				// the anchor is returned unchanged.
				Point2D loc = CalculateLocationBasedOnPosition();
				if (this.Offset.IsEmpty == false)
				{
					Size2D offsetWorld = CalculateOffsetFromPosition();
					loc.Offset(offsetWorld);
				}

				return loc;
			}
		}

		[Recordable(true)]
		[Category("Behavior")]
		[RefreshProperties(RefreshProperties.All)]
		[Description("Specifies whether the element point is in a locked state. When an element point is locked then its position type and offset cannot be modified.")]
		public bool Locked
		{
			get { return this.locked; }
			set
			{
				// Changing the locked state also sets the serialization flag, because locked is
				// saved in the same block as the appearance values.
				if (this.locked != value)
				{
					RaisePropertyChangingEvent("Locked");
					this.locked = value;
					this.rarelyModifiedPropertiesNeedSerialization = true;
					RaisePropertyChangedEvent("Locked");
				}
			}
		}

		/// <summary>
		/// Gets the value of the unique object ID for the object.
		/// </summary>
		[Browsable(false)]
		[Description("The unique object ID for the object.")]
		public Guid ObjectId
		{
			// Read-only here. It changes only in the constructors and in Deserialize.
			get { return this.objectId; }
		}

		[Category("Size and location")]
		[Hookable(false)]
		[Recordable(true)]
		[RecordingCollapsible(true)]
		[Description("The absolute or relative offset that is used for calculating the element point's location by applying it to the coordinates of the point that corresponds to the ElementPoint.PositionType location. If the offset is defined as a relative value then the size of the element frame rectangle is used to convert the relative value to an absolute value.")]
		public virtual Point2DExtended Offset
		{
			get { return this.offset; }
			set
			{
				// Both the equality check and the Locked check happen before any event, so a
				// locked point can still be "set" to its current value without throwing.
				if (this.offset != value)
				{
					if (this.Locked == true)
					{
						throw new Exception("Cannot modify position point - element point is in locked state.");
					}

					RaisePropertyChangingEvent("Offset");
					this.offset = value;
					RaisePropertyChangedEvent("Offset");
				}
			}
		}

		[Recordable(false)]
		protected virtual Rectangle2D OriginRectangle
		{
			// Derived types can supply a different rectangle. With no owner, both anchors and
			// relative offsets resolve against an Empty rectangle.
			get { return Owner != null ? Owner.ElementPointsOriginRectangle : Rectangle2D.Empty; }
		}

		[Recordable(true)]
		[Category("Appearance")]
		[Description("Outline color used when rendering the visual representation of the element point.")]
		public virtual Color OutlineColor
		{
			get { return this.outlineColor; }
			set
			{
				// Follows the same pattern as FillColor: no event on equal values, and the
				// serialization flag is set on any change.
				if (this.outlineColor != value)
				{
					RaisePropertyChangingEvent("OutlineColor");
					this.outlineColor = value;
					this.rarelyModifiedPropertiesNeedSerialization = true;
					RaisePropertyChangedEvent("OutlineColor");
				}
			}
		}

		[Browsable(false)]
		[Hookable(false)]
		[Recordable(false)]
		public virtual Element Owner
		{
			get { return this.owner; }
			// The setter goes through SetOwner, so replacing the owner raises the Owner property
			// events but ignores Locked.
			set { this.SetOwner(value); }
		}

		[Recordable(true)]
		[Category("Size and location")]
		[TypeConverter(typeof(ElementPointPositionTypeConverter))]
		[Description("The element point's position, relative to the element's start/end points or origin rectangle (usually the frame rectangle of the element).")]
		public virtual ElementPointPositionType PositionType
		{
			get { return this.positionType; }
			set
			{
				// Unlike the appearance setters, this does not touch the serialization flag,
				// because the position type is always serialized.
				if (this.positionType != value)
				{
					if (this.Locked == true)
					{
						throw new Exception("Cannot modify position point - element point is in locked state.");
					}
					RaisePropertyChangingEvent("PositionType");
					this.positionType = value;
					RaisePropertyChangedEvent("PositionType");
				}
			}
		}

		[Recordable(true)]
		[Category("Appearance")]
		[TypeConverter(typeof(ElementPointShapeSizeConverter))]
		[Description("Size of the shape that represents the element point.")]
		public virtual ElementPointShapeSize ShapeSize
		{
			get { return this.shapeSize; }
			set
			{
				// Changing the size changes DisplaySize, and with it the frame, the bounds and the
				// hit area.
				if (this.shapeSize != value)
				{
					RaisePropertyChangingEvent("ShapeSize");
					this.shapeSize = value;
					this.rarelyModifiedPropertiesNeedSerialization = true;
					RaisePropertyChangedEvent("ShapeSize");
				}
			}
		}

		[Recordable(true)]
		[Category("Appearance")]
		[TypeConverter(typeof(ElementPointShapeTypeConverter))]
		[Description("Shape type of the element point.")]
		public virtual ElementPointShapeType ShapeType
		{
			get { return this.shapeType; }
			set
			{
				// Changing the shape type also changes DisplaySize and whether Bounds is widened
				// to the diagonal.
				if (this.shapeType != value)
				{
					RaisePropertyChangingEvent("ShapeType");
					this.shapeType = value;
					this.rarelyModifiedPropertiesNeedSerialization = true;
					RaisePropertyChangedEvent("ShapeType");
				}
			}
		}

		[Browsable(false)]
		[Recordable(false)]
		[Hookable(false)]
		internal bool UsedInGlueData
		{
			// Internal only, with no events and no serialization.
			get { return this.usedInGlueData; }
			set { this.usedInGlueData = value; }
		}

		#endregion // Methods and properties

		#region Events

		/// <summary>The Click event, raised when element point is clicked.</summary>
		public event DiagramMouseEventHandler Click
		{
			// Each event stores its handler under a string key that the matching On* method uses
			// to look it up.
			add { this.Events.AddHandler("Click", value); }
			remove { this.Events.RemoveHandler("Click", value); }
		}

		/// <summary>The DoubleClick event, raised when element point is double clicked.</summary>
		public event DiagramMouseEventHandler DoubleClick
		{
			add { this.Events.AddHandler("DoubleClick", value); }
			remove { this.Events.RemoveHandler("DoubleClick", value); }
		}

		/// <summary>The MouseDown event, raised when mouse cursor is over the element point and mouse buttons are pressed.</summary>
		public event DiagramMouseEventHandler MouseDown
		{
			add { this.Events.AddHandler("MouseDown", value); }
			remove { this.Events.RemoveHandler("MouseDown", value); }
		}

		/// <summary>The MouseEnter event, raised when election point has been entered.</summary>
		public event DiagramMouseEventHandler MouseEnter
		{
			add { this.Events.AddHandler("MouseEnter", value); }
			remove { this.Events.RemoveHandler("MouseEnter", value); }
		}

		/// <summary>The MouseHover event, raised when mouse cursor is over the element point.</summary>
		public event DiagramMouseEventHandler MouseHover
		{
			add { this.Events.AddHandler("MouseHover", value); }
			remove { this.Events.RemoveHandler("MouseHover", value); }
		}

		/// <summary>The MouseLeave event, raised when mouse cursor leaved the element point.</summary>
		public event DiagramMouseEventHandler MouseLeave
		{
			add { this.Events.AddHandler("MouseLeave", value); }
			remove { this.Events.RemoveHandler("MouseLeave", value); }
		}

		/// <summary>The MouseMove event, raised when mouse cursor is moved over the element point.</summary>
		public event DiagramMouseEventHandler MouseMove
		{
			add { this.Events.AddHandler("MouseMove", value); }
			remove { this.Events.RemoveHandler("MouseMove", value); }
		}

		/// <summary>The MouseUp event, raised when user has released the mouse buttons while cursor is over the element point.</summary>
		public event DiagramMouseEventHandler MouseUp
		{
			add { this.Events.AddHandler("MouseUp", value); }
			remove { this.Events.RemoveHandler("MouseUp", value); }
		}

		/// <summary>The PropertyChanged event, raised after any object property value has been changed.</summary>
		[Description("The PropertyChanged event, raised after any object property value has been changed.")]
		public event PropertyChangedEventHandler PropertyChanged
		{
			// Handlers receive the property name passed to RaisePropertyChangedEvent by the
			// setters and by SetOwner.
			add { this.Events.AddHandler("PropertyChanged", value); }
			remove { this.Events.RemoveHandler("PropertyChanged", value); }
		}

		/// <summary>The PropertyChanging event, raised when any object property value is about to be changed.</summary>
		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event PropertyChangedEventHandler PropertyChanging
		{
			add { this.Events.AddHandler("PropertyChanging", value); }
			remove { this.Events.RemoveHandler("PropertyChanging", value); }
		}

		#endregion // Events

		#region ICloneable Members

		/// <summary>
		/// Each concrete point type provides its own copy.
		/// </summary>
		public abstract object Clone();

        public abstract Cursor ClickedCursor { get; }
        public abstract string Description { get; }
        public abstract Cursor DraggedCursor { get; }
        /// <summary>
        /// Decides whether Render draws the shape or the padlock, and whether CanMove lets the
        /// point move.
        /// </summary>
        public abstract bool Enabled { get; }
        public abstract Cursor HoveredCursor { get; }
        public abstract bool Visible { get; }

		#endregion // ICloneable Members
	}
}
