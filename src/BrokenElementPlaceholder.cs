using System;
using System.Drawing;
using System.ComponentModel;
using IxdaLio.Serialization;
using IxdaLio.Utility;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// A placeholder element returned by the framework for elements of unknown type that cannot be deserialized.
	/// </summary>
	internal class BrokenElementPlaceholder : Element
	{
		[Recordable(true)]
		[Description("The element's bounding rectangle.")]
		[System.ComponentModel.Browsable(false)]
		protected Rectangle2D BoundingRectangle
		{
			get
			{
				return boundingRect;
			}
			set
			{
				// An equal rectangle raises no events at all, so handlers only see real changes.
				if (boundingRect != value)
				{
					#region Event Handler

					RaisePropertyChangingEvent("BoundingRectangle");

					RaiseSizePositionChangingEvent();

					// Set value
					boundingRect = value;

					// Call framework update action
					RaiseSizePositionChangedEvent();

					RaisePropertyChangedEvent("BoundingRectangle");

					#endregion
				}
				// Else there is no reason to update anything
			}
		}
		/// <summary>
		/// The constructors, deserialization and UnitType write this field directly, so they raise
		/// no change events.
		/// </summary>
		private Rectangle2D boundingRect;

		public BrokenElementPlaceholder()
			: base()
		{
			// Stays empty until deserialization or a Size assignment supplies a rectangle.
			boundingRect = Rectangle2D.Empty;
		}

		public BrokenElementPlaceholder(Rectangle2D boundingRect)
			: base()
		{
			this.boundingRect = boundingRect;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected BrokenElementPlaceholder(StructuredDeserializationArchive archive)
			: base(archive)
		{
		}

		protected override void CloneInternals(BaseObject shallowCopy, bool resetNontransferableData)
		{
			base.CloneInternals(shallowCopy, resetNontransferableData);
			// A copy of another type still gets base cloning but no rectangle.
			if (shallowCopy is BrokenElementPlaceholder)
				(shallowCopy as BrokenElementPlaceholder).BoundingRectangle = BoundingRectangle;
		}

		/// <summary>
		/// Deserializes the object info part for the element.
		/// </summary>
		[Description("Deserializes the object info part for the element.")]
		protected override void DeserializeObjectInfo(StructuredDeserializationArchive archive)
		{
			// Base deserialization runs first, then Cache keys are tried in this order and the
			// first match wins. Only "FrameRectangle" is taken as-is; the other keys are mapped
			// through the inverted transform. With no key at all, a default-sized rectangle at the
			// origin is used.
			base.DeserializeObjectInfo(archive);

			// Handle legacy files
			if (Cache.Contains("FrameRectangle")) // Needed for cdl version 1.0.0.1
				boundingRect = (Rectangle2D)Cache["FrameRectangle"];
			else if (Cache.Contains("FrameRectangleBounds"))
				boundingRect = GetInvertedGeometryPrimitive((Rectangle2D)Cache["FrameRectangleBounds"]).Bounds;
			else if (Cache.Contains("Bounds"))
				boundingRect = GetInvertedGeometryPrimitive((Rectangle2D)Cache["Bounds"]).Bounds;
			else if (Cache.Contains("RenderArea_None"))
				boundingRect = GetInvertedGeometryPrimitive((Rectangle2D)Cache["RenderArea_None"]).Bounds;
			else
				boundingRect = new Rectangle2D(Point2D.Empty, GetDefaultElementSizeToInitializeCoordinates());

			// Hidden in its normal state; only its frame appears when selected.
			Behavior.ShowInNormalState = ShowElementAttributes.None;
			Behavior.ShowInSelectedState = ShowElementAttributes.Frame;
		}

		protected internal override void DrawShape(IRenderEngine engine)
		{
			Rectangle2D aRect = BoundingRectangle;
			engine.Graphics.OutlineProperties.Color = Color.Red;
			engine.Graphics.OutlineProperties.Weight = LineWeight.Thick;
			Rendering.DrawRectangle(engine, aRect);
			// The two diagonals run corner to corner and form the cross over the box.
			Rendering.DrawLine(engine, new Point2D(aRect.Left, aRect.Top), new Point2D(aRect.Right, aRect.Bottom));
			Rendering.DrawLine(engine, new Point2D(aRect.Right, aRect.Top), new Point2D(aRect.Left, aRect.Bottom));
		}

		protected internal override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Attribute[] filter)
		{
			// Wraps every descriptor from the base so none can be edited through the returned
			// collection.
			return IxdaLio.Utility.ReadOnlyPropertyDescriptor.ConvertToReadOnly(base.GetProperties(context, filter));
		}

		public override bool Move(IMeasurementUnit offsetX, IMeasurementUnit offsetY)
		{
			// A zero offset on both axes skips CanMove and reports success without any change.
			if (offsetX.Value != 0 || offsetY.Value != 0)
			{
				if (!CanMove(offsetX, offsetY))
					return false;
				Point2D invertedOffset = GetInvertedVector(new Point2D(offsetX, offsetY));
				Rectangle2D aRect = BoundingRectangle;
				aRect.Offset(invertedOffset);
				// The flag is set only for this assignment and reset in finally, so an exception
				// from the setter or its handlers cannot leave it set.
				KeepCachedGeometryOnMove = true;
				try
				{
					BoundingRectangle = aRect;
				}
				finally
				{
					KeepCachedGeometryOnMove = false;
				}
			}
			return true;
		}

		protected override void OnInvalidated(EventArgs e)
		{
			// The boolean overload matches by prefix, so every key starting with these names is
			// disposed and removed, while "Bounds" is removed only by its exact key.
			RaiseRenderAreaChangingEvent();
			Cache.Remove("ElementGeometry", true);
			Cache.Remove("Bounds", false);
			Cache.Remove("HitTestArea", true);
			Cache.Remove("RenderArea", true);
			base.OnInvalidated(e);
			RaiseRenderAreaChangedEvent();
		}

		public override bool Scale(float scaleX, float scaleY, Point2D point)
		{
			// Factors of exactly 1 skip CanScale and return true unchanged; the pivot is inverted
			// before the rectangle is scaled around it.
			if (scaleX != 1 || scaleY != 1)
			{
				if (!CanScale(scaleX, scaleY, point))
					return false;
				point = GetInvertedPoint(point);
				Rectangle2D aRect = BoundingRectangle;
				aRect.Scale(scaleX, scaleY, point);
				BoundingRectangle = aRect;
			}
			return true;
		}

		protected virtual void TransformBoundingRectangle(ITransformOperation operation)
		{
			// An empty operation changes nothing; the queue is disposed once the rectangle is
			// transformed.
			if (operation.IsEmpty == false)
				using (TransformOperationQueue aQueue = new TransformOperationQueue(UnitType))
				{
					aQueue.Enqueue(operation);
					BoundingRectangle = (Rectangle2D)BoundingRectangle.Transform(aQueue);
				}
		}

		[Browsable(false)]
		[Hookable(false)]
		[Recordable(false)]
		public override Rectangle2D Bounds
		{
			get
			{
				// A disposed or disposing element returns Empty without touching the cache.
				if (Disposed || Disposing)
					return Rectangle2D.Empty;
				if (Cache.Contains("Bounds"))
					return (Rectangle2D)Cache["Bounds"];
				else
				{
					Rectangle2D aBounds = GetTransformedGeometryPrimitiveBounds(BoundingRectangle);
					// With text and non-empty margins, the paragraph's minimum bounding rectangle
					// is added, so Bounds covers the text as well as the box.
					if (Text.Length > 0 && !Style.TextProperties.Margins.IsEmpty)
					{
						// Calculate a Paragraph text
						using (ElementParagraphText aPara = new ElementParagraphText(Text, BoundingRectangle))
						{
							aPara.ProxyOwner = this;
							ParagraphText pText = aPara.GetGeometry(true)[0] as ParagraphText;
							aBounds.Union(GetTransformedGeometryPrimitiveBounds(pText.MinBoundingRectangle));
						}
					}
					// Stored as serializable, so it is written with the cache and read back by
					// DeserializeObjectInfo.
					Cache.Add("Bounds", aBounds, true);
					return aBounds;
				}
			}
		}

		/// <summary>
		/// The read-only set of flags that define built-in capabilities of this element.
		/// </summary>
		[Category("Behavior")]
		[Description("The read-only set of flags that define built-in capabilities of this element.")]
		[ReadOnly(true)]
		public override ElementCapabilities Capabilities
		{
			get
			{
				return ElementCapabilities.CanSelect | ElementCapabilities.CanShowContextMenu;
			}
		}
		
		[System.ComponentModel.Browsable(false)]
		protected internal override Rectangle2D FrameRectangle
		{
			get { return BoundingRectangle; }
		}

		[Description("The element's shape type.")]
		[Category("Behavior")]
		[System.ComponentModel.Browsable(false)]
		public override ElementShapeType ShapeType
		{
			get { return ElementShapeType.TwoDimensional; }
		}

		public override Size2D Size
		{
			get
			{
				return base.Size;
			}
			set
			{
				// Negative sizes throw before any event is raised.
				if (value.Width < MeasurementUnit.Empty || value.Height < MeasurementUnit.Empty)
					throw new ArgumentException("Element width and height must be non-negative.", "value"); // Guarantee Transform (scaling) always works correctly

				// Raise before change event
				RaisePropertyChangingEvent("Size");

				bool isOk = true;
				if (Size != value)
				{
					// Each factor is 1 when both the old and new extent are empty and 0 when only
					// one is. These factors serve only the CanScale check, because the rectangle
					// is rebuilt at the new size around its center, or at the origin when empty.
					float scaleX = (float)(!value.Width.IsEmpty && !Width.IsEmpty ? new Scale(value.Width, Width).Value : (value.Width.IsEmpty && Width.IsEmpty ? 1 : 0));
					float scaleY = (float)(!value.Height.IsEmpty && !Height.IsEmpty ? new Scale(value.Height, Height).Value : (value.Height.IsEmpty && Height.IsEmpty ? 1 : 0));
					Point2D point = GetTransformedPoint(BoundingRectangle.Center);
					if (CanScale(scaleX, scaleY, point))
					{
						if (BoundingRectangle.IsEmpty)
							BoundingRectangle = new Rectangle2D(Point2D.Empty, value);
						else
							BoundingRectangle = Rectangle2D.FromCenter(BoundingRectangle.Center, value);
					}
					else
						isOk = false;

					// Raise after change event if no change
					if (!isOk)
						RaisePropertyChangedEvent("Size");
				}

				if (isOk)
				{
					if (!value.Width.IsEmpty)
						WidthUnitType = (int)value.Width.UnitType;
					if (!value.Height.IsEmpty)
						HeightUnitType = (int)value.Height.UnitType;

					// Raise after change event if change
					RaisePropertyChangedEvent("Size");
				}
			}
		}

		public override MeasurementUnitType UnitType
		{
			get
			{
				// The unit type comes from the rectangle, and the setter updates both the base and
				// the rectangle.
				return boundingRect.GetUnitType();
			}
			set
			{
				// Raise before change event
				RaisePropertyChangingEvent("UnitType");

				base.UnitType = value;
				boundingRect.SetUnitType(value);

				// Raise after change event
				RaisePropertyChangedEvent("UnitType");
			}
		}
	}
}
