namespace IxdaLio.DrariRix
{
	using System;
	using System.ComponentModel;
	using System.Collections;
	using System.Drawing;
	using System.Reflection;
	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.DrariRix.Measurement;
	using IxdaLio.Utility;
	using Design;

	/// <summary>
	/// Base class for all elements
	/// </summary>
	public abstract partial class Element : BaseObject, ITraversableHierarchicalObject
	{
		/// <summary>
		/// Returns the bounds of the frame rectangle
		/// </summary>
		/// <returns>A <see cref="Rectangle2D"/> that contains the bounds of the frame rectangle object</returns>
		public Rectangle2D GetFrameRectangleBounds()
		{
			if (this.Cache.Contains("FrameRectangleBounds"))
			{
				return (Rectangle2D)this.Cache["FrameRectangleBounds"];
			}

			Rectangle2D frameRectangle = this.FrameRectangle;
			// When both sides are empty the rectangle is kept as it is, untransformed; only its
			// unit type is set below.
			if (!frameRectangle.Width.IsEmpty || !frameRectangle.Height.IsEmpty)
			{
				// A rectangle with only one empty side is swapped for its diagonal line, so the
				// transformed bounds still cover the segment it spans.
				if (frameRectangle.Width.IsEmpty || frameRectangle.Height.IsEmpty)
				{
					Line frameRectangleDiagonal = new Line(frameRectangle.Location, new Point2D(frameRectangle.Right, frameRectangle.Bottom));
					frameRectangle = this.GetTransformedGeometryPrimitiveBounds(frameRectangleDiagonal);
				}
				else
				{
					frameRectangle = this.GetTransformedGeometryPrimitiveBounds(frameRectangle);
				}
			}

			// The unit type is set even on the empty path, so cached bounds always carry the
			// element's unit type.
			frameRectangle.SetUnitType(this.UnitType);
			this.Cache.Add("FrameRectangleBounds", frameRectangle, true);
			return frameRectangle;
		}

		/// <summary>
		/// Returns a rectangle that the bounds of the frame rectangle after all render attributes are being applied
		/// </summary>
		/// <returns>A <see cref="Rectangle2D"/> that contains the frame render area</returns>
		protected internal Rectangle2D GetFrameRectangleRenderArea()
		{
			return this.GetFrameRectangleRenderArea(this.Selected);
		}

		/// <summary>
		/// Returns a rectangle that the bounds of the frame rectangle after all render attributes are being applied
		/// </summary>
		/// <param name="selected">An indicator specifying whether the element should be treated as selected</param>
		/// <returns>A <see cref="Rectangle2D"/> that contains the frame render area</returns>
		protected internal virtual Rectangle2D GetFrameRectangleRenderArea(bool selected)
		{
			// Selected and normal states are cached apart, because frame visibility depends on the
			// state.
			string cacheElementName = "FrameRectangleBounds_RenderArea_" + (selected ? "Selected" : "Normal");
			if (this.Cache.Contains(cacheElementName))
			{
				return (Rectangle2D)this.Cache[cacheElementName];
			}

			Rectangle2D frameRectangleRenderArea = Rectangle2D.Empty;

			// When the frame is hidden, the render area stays empty, and the empty area is cached
			// for that state.
			if (this.HasVisibleFrame(selected))
			{
				frameRectangleRenderArea = this.GetFrameRectangleBounds();
				// A frame with empty bounds is inflated by the frame pen width, converted from
				// page to container units, so a visible frame still has a render area. For
				// example, a 1 point pen grows it by 1 point on each side.
				if (frameRectangleRenderArea.IsEmpty)
				{
					MeasurementUnit penWidth = FrameOutlineProperties.Weight.Weight;
					Size2D borderDistance = new Size2D(penWidth, penWidth);
					borderDistance = CoordinateConverter.PageToContainer(this, borderDistance);
					frameRectangleRenderArea.Inflate(borderDistance);
					frameRectangleRenderArea.SetUnitType(this.UnitType);
				}
			}

			this.Cache.Add(cacheElementName, frameRectangleRenderArea, true);
			return frameRectangleRenderArea;
		}

		/// <summary>
		/// Gets the element geometry
		/// </summary>
		/// <param name="includeElementText">An indicator specifying whether the element text should be incorporated in the element geometry</param>
		/// <returns>An array of <see cref="IGeometryPrimitive"/> objects specifying the element geometry</returns>
		protected internal virtual IGeometryPrimitive[] GetGeometry(bool includeElementText)
		{
			string cacheElementName = "ElementGeometry" + (includeElementText ? "_WithText" : "");
			if (this.Cache.Contains(cacheElementName))
			{
				// The cached array is returned as a copy so callers cannot reorder or replace its
				// entries. Array.Clone is shallow, so the primitives themselves are still shared.
				return (this.Cache[cacheElementName] as IGeometryPrimitive[]).Clone() as IGeometryPrimitive[];
			}

			ElementGeometryGenerator geometryGenerator = null;
			ElementGeometryGeneratorPool objectPool = ElementGeometryGeneratorPool;
			// The generator pool is shared, so taking and returning a generator are both done
			// under a lock on the pool.
			lock (objectPool) { geometryGenerator = ElementGeometryGeneratorPool.GetObject(); }
			try
			{
				IGeometryPrimitive[] geometry = geometryGenerator.GetGeometry(this, includeElementText);
				// The cache keeps the original array and every caller gets its own copy.
				this.Cache.Add(cacheElementName, geometry, false);

				IGeometryPrimitive[] geometryCopy = geometry.Clone() as IGeometryPrimitive[];
				return geometryCopy;
			}
			finally
			{
				objectPool = ElementGeometryGeneratorPool;
				// The generator goes back to the pool even when generation throws. If generation
				// throws, nothing is cached.
				lock (objectPool) { ElementGeometryGeneratorPool.ReleaseObject(geometryGenerator, true); }
			}
		}

		/// <summary>
		/// Get hit test area for this element
		/// The hit test area depends on the current transformations and can not be cached
		/// </summary>
		/// <param name="unitType">The measurement unit type</param>
		/// <param name="penWidth">The pen width</param>
		/// <param name="flatten">A flag indicating whether curves should be flattened</param>
		/// <returns>The hit test area</returns>
		public System.Drawing.Drawing2D.GraphicsPath GetHitTestArea(MeasurementUnitType unitType, IMeasurementUnit penWidth, bool flatten)
		{
			// The key holds the unit type, the pen width and the flatten flag, so each combination
			// is cached on its own.
			string cacheElementName = "HitTestArea_" + unitType.ToString() + "_" + penWidth.ToString() + (flatten ? "_F" : "");
			if (this.Cache.Contains(cacheElementName))
			{
				return (System.Drawing.Drawing2D.GraphicsPath)this.Cache[cacheElementName];
			}

			System.Drawing.Drawing2D.GraphicsPath hitTestArea = this.CalculateHitTestArea(unitType, penWidth, flatten);

			this.Cache.Add(cacheElementName, hitTestArea, false);
			return hitTestArea;
		}
		
		/// <summary>
		/// Returns an inverted geometry primitive
		/// </summary>
		/// <param name="primitive">The primitive to invert</param>
		/// <returns>A new instance of <see cref="IGeometryPrimitive"/>.</returns>
		public IGeometryPrimitive GetInvertedGeometryPrimitive(IGeometryPrimitive primitive)
		{
			if (primitive == null) throw new ArgumentNullException("primitive");
			// When the transform queue is empty, the same primitive instance is returned
			// unchanged.
			if (!this.IsTransformQueueEmpty) primitive = primitive.Invert(this.TransformQueue);
			return primitive;
		}

		/// <summary>
		/// Inverts the specified point according to the inverted transform queue of this element.
		/// </summary>
		/// <param name="point">The <see cref="Point2D"/> to be tested.</param>
		/// <returns>A <see cref="Point2D"/> that represents the specified point with the inverted transform queue of this element applied.</returns>
		public Point2D GetInvertedPoint(Point2D point)
		{
			if (!this.IsTransformQueueEmpty)
			{
				bool success;
				// The success flag is ignored. The point is returned whatever InvertPoint
				// produced.
				point = this.TransformQueue.InvertPoint(point, out success);
			}

			return point;
		}

		/// <summary>
		/// Inverts the specified vector according to the inverted transform queue of this element.
		/// </summary>
		/// <param name="point">The <see cref="Point2D"/> to be tested.</param>
		/// <returns>A <see cref="Point2D"/> that represents the specified point with the inverted transform queue of this element applied.</returns>
		public Point2D GetInvertedVector(Point2D point)
		{
			if (!this.IsTransformQueueEmpty)
			{
				bool success;
				point = this.TransformQueue.InvertVector(point, out success);
			}

			return point;
		}

		/// <summary>
		/// Inverts the specified vector according to the inverted transform queue of this element.
		/// </summary>
		/// <param name="vector">The <see cref="Size2D"/> to be tested.</param>
		/// <returns>A <see cref="Size2D"/> that represents the specified vector with the inverted transform queue of this element applied.</returns>
		public Size2D GetInvertedVector(Size2D vector)
		{
			return (Size2D)this.GetInvertedVector((Point2D)vector);
		}

		/// <summary>
		/// Gets the effective element outline weight.
		/// </summary>
		/// <returns>The outline weight in the element coordinate space measurement unit type.</returns>
		public MeasurementUnit GetOutlineWeight()
		{
			if (this.Cache.Contains("OutlineWeight"))
			{
				return (MeasurementUnit)this.Cache["OutlineWeight"];
			}

			// Measure the element outline weight in the element coordinate space 
			MeasurementUnit pageOutlineWeight = this.Style.OutlineProperties.Weight.Weight;
			// The weight comes from the style and is cached without any conversion.
			this.Cache.Add("OutlineWeight", pageOutlineWeight, true);

			return pageOutlineWeight;
		}

		/// <summary>
		/// Returns a collection of properties for the requested object, using the specified attributes as a filter.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="filter">An array of attributes to use as a filter.</param>
		/// <returns>A <see cref="PropertyDescriptorCollection"/> with the properties that match the specified filter.</returns>
		protected internal override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Attribute[] filter)
		{
			PropertyDescriptorCollection basePropertyDescriptors = base.GetProperties(context, filter);

			ArrayList properties = new ArrayList();
			properties.AddRange(basePropertyDescriptors);

			// The loop walks backwards and replaces entries in place. Descriptors that are already
			// read-only are left as they are.
			for (int i = properties.Count - 1; i >= 0; i--)
			{
				PropertyDescriptor property = properties[i] as PropertyDescriptor;
				if (property is ReadOnlyPropertyDescriptor)
				{
					continue;
				}

				bool readonlyPropertyDescriptor = false;
				switch (property.Name)
				{
					case "Text":
						if (!this.CanEditText())
						{
							readonlyPropertyDescriptor = true;
						}
						break;

					case "Location":
						// Location becomes read-only only when movement is blocked on both axes.
						// If either axis can still move, it stays editable.
						if (!this.CanMoveX() && !this.CanMoveY())
						{
							readonlyPropertyDescriptor = true;
						}
						break;

					case "Angle":
						if (!this.CanRotate())
						{
							readonlyPropertyDescriptor = true;
						}
						break;

					case "Size":
						// Size follows the same rule: it is read-only only when neither axis can
						// scale.
						if (!this.CanScaleX() && !this.CanScaleY())
						{
							readonlyPropertyDescriptor = true;
						}
						break;
				}

				if (readonlyPropertyDescriptor)
				{
					properties[i] = new ReadOnlyPropertyDescriptor(property);
				}
			}

			// The list is copied to an array because PropertyDescriptorCollection is built from an
			// array.
			PropertyDescriptor[] propertyCollectionItems = new PropertyDescriptor[properties.Count];
			properties.CopyTo(propertyCollectionItems, 0);

			return new PropertyDescriptorCollection(propertyCollectionItems);
		}

		/// <summary>
		/// Returns the bounds of the render area of this element with the default element point type
		/// </summary>
		/// <returns>A <see cref="Rectangle2D"/> object specifying the render area of this element</returns>
		public Rectangle2D GetRenderArea()
		{
			return this.GetRenderArea(null);
		}

		/// <summary>
		/// Returns the bounds of the render area of this element with the specified element point type
		/// </summary>
		/// <param name="elementPointType">The type that specifies the element points to include in the render area</param>
		/// <returns>A <see cref="Rectangle2D"/> object specifying the render area of this element</returns>
		public Rectangle2D GetRenderArea(Type elementPointType)
		{
			return this.GetRenderArea(elementPointType, this.Selected);
		}

		/// <summary>
		/// Returns the bounds of the render area of this element with the specified element point type
		/// </summary>
		/// <param name="elementPointType">The type that specifies the element points to include in the render area</param>
		/// <param name="selected">An indicator specifying whether the element should be treated as selected</param>
		/// <returns>A <see cref="Rectangle2D"/> object specifying the render area of this element</returns>
		public virtual Rectangle2D GetRenderArea(Type elementPointType, bool selected)
		{
			string cacheElementName;
			if (elementPointType == null)
			{
				cacheElementName = "RenderArea_None";
			}
			else
			{
				cacheElementName = "RenderArea_" + elementPointType.Name + "_" + (selected ? "Selected" : "Normal");
			}

			if (this.Cache.Contains(cacheElementName))
			{
				return (Rectangle2D)this.Cache[cacheElementName];
			}

			Rectangle2D renderArea = Rectangle2D.Empty;

			// A typed render area starts from the cached "RenderArea_None" area, so the outline,
			// caps, bounds and shadow are only measured once for all point types and selection
			// states.
			if (cacheElementName != "RenderArea_None" && this.Cache.Contains("RenderArea_None"))
			{
				renderArea = (Rectangle2D)this.Cache["RenderArea_None"];
			}
			else
			{
				// The outline is measured in points with a GDI+ pen, and the result is converted
				// back to this element's unit type before caching.
				MeasurementUnitType unitType = MeasurementUnitType.Point;
				MeasurementUnit penWidth = this.GetOutlineWeight();
				// Without a page the caps are measured at a 100 zoom level.
				ZoomLevel zoomLevel = this.Page != null ? this.Page.ZoomLevel : new ZoomLevel(100);

				// GDI+ pen widths are floats, so the width is converted to points first.
				Pen pen = new Pen(Color.Black, (float)MeasurementUnit.ConvertValue(penWidth, unitType));
				// Custom caps are only set for non-flat caps, because they enlarge the widened
				// outline path.
				if (this.Style.OutlineProperties.StartCap.Style != LineCapStyle.Flat)
				{
					pen.CustomStartCap = this.Style.OutlineProperties.StartCap.GetCustomLineCap(zoomLevel, penWidth);
				}
				if (this.Style.OutlineProperties.EndCap.Style != LineCapStyle.Flat)
				{
					pen.CustomEndCap = this.Style.OutlineProperties.EndCap.GetCustomLineCap(zoomLevel, penWidth);
				}

				using (pen)
				{
					using (System.Drawing.Drawing2D.GraphicsPath outlinePath = this.CalculateOutlineArea(unitType, pen, true))
					{
						using (Path outlineGeometryPath = new Path(outlinePath, unitType, true))
						{
							Path outlineRenderPath = CoordinateConverter.PageToContainer(this, outlineGeometryPath) as Path;
							renderArea.Union(outlineRenderPath.Bounds);
							// PageToContainer may hand back the same instance. That one is
							// disposed by the enclosing using, so only a separate result is
							// disposed here.
							if (outlineRenderPath != outlineGeometryPath)
							{
								outlineRenderPath.Dispose();
							}
						}
					}
				}

				if (this.Style.OutlineProperties.StartCap.Style != LineCapStyle.Flat)
				{
					SizeF capRelativeSize = this.Style.OutlineProperties.StartCap.CalculateRelativeSize(zoomLevel, penWidth);
					double capRelativeMaxSize = Math.Max(capRelativeSize.Width, capRelativeSize.Height);
					// The cap box is a square with a side of penWidth times the larger relative
					// cap dimension times 2. For example, pen 2 with relative size 3 x 1.5 gives a
					// 12 x 12 square centred on the line end.
					Size2D borderDistance = new Size2D(penWidth * capRelativeMaxSize * 2, penWidth * capRelativeMaxSize * 2);
					borderDistance = CoordinateConverter.PageToContainer(this, borderDistance);
					Rectangle2D capRectangle = Rectangle2D.FromCenter(this.StartPoint, borderDistance);
					renderArea.Union(capRectangle);
				}

				if (this.Style.OutlineProperties.EndCap.Style != LineCapStyle.Flat)
				{
					SizeF capRelativeSize = this.Style.OutlineProperties.EndCap.CalculateRelativeSize(zoomLevel, penWidth);
					double capRelativeMaxSize = Math.Max(capRelativeSize.Width, capRelativeSize.Height);
					Size2D borderDistance = new Size2D(penWidth * capRelativeMaxSize * 2, penWidth * capRelativeMaxSize * 2);
					borderDistance = CoordinateConverter.PageToContainer(this, borderDistance);
					Rectangle2D capRectangle = Rectangle2D.FromCenter(this.EndPoint, borderDistance);
					renderArea.Union(capRectangle);
				}

				Rectangle2D boundsRect = this.Bounds;

				renderArea.Union(boundsRect);

				if (this.Page != null)
				{
					// No shadow is added when the element has no page, when the offset is empty,
					// or when the element needs no shadow rendering.
					if (!this.Page.ShadowOffset.IsEmpty && this.NeedRenderShadow)
					{
						Size2D shadowOffset = this.Page.ShadowOffset;
						shadowOffset = CoordinateConverter.PageToContainer(this, shadowOffset);

						// The shadow only grows the area on the side its offset points to. An
						// offset of (-3, 4) moves the left edge by -3 and the bottom edge by 4,
						// and leaves the right and top edges unchanged.
						if (shadowOffset.Width < MeasurementUnit.Empty)
						{
							renderArea = Rectangle2D.FromLTRB(renderArea.Left + shadowOffset.Width, renderArea.Top, renderArea.Right, renderArea.Bottom);
						}
						else
						{
							renderArea = Rectangle2D.FromLTRB(renderArea.Left, renderArea.Top, renderArea.Right + shadowOffset.Width, renderArea.Bottom);
						}
						if (shadowOffset.Height < MeasurementUnit.Empty)
						{
							renderArea = Rectangle2D.FromLTRB(renderArea.Left, renderArea.Top + shadowOffset.Height, renderArea.Right, renderArea.Bottom);
						}
						else
						{
							renderArea = Rectangle2D.FromLTRB(renderArea.Left, renderArea.Top, renderArea.Right, renderArea.Bottom + shadowOffset.Height);
						}
					}
				}
				renderArea.SetUnitType(this.UnitType);
				// The base area is stored under "RenderArea_None" when a typed key was asked for.
				// When the null-type key was asked for, the final Cache.Add below stores it under
				// that same key.
				if (cacheElementName != "RenderArea_None")
				{
					this.Cache.Add("RenderArea_None", renderArea, true);
				}
			}

			// The frame and the element points depend on the point type and the selection state,
			// so they are added on top of the shared base area and only cached under the typed
			// key.
			if (elementPointType != null)
			{
				// Add the frame rectangle render area
				Rectangle2D frameRectangleRenderArea = this.GetFrameRectangleRenderArea(selected);
				renderArea.Union(frameRectangleRenderArea);

				// Add the element points render area
				Rectangle2D elementPointsRenderArea = this.GetElementPointsBounds(elementPointType, true, selected);
				renderArea.Union(elementPointsRenderArea);
			}

			this.Cache.Add(cacheElementName, renderArea, true);
			return renderArea;
		}

		/// <summary>
		/// Returns the type of the child at the specified index
		/// </summary>
		/// <param name="index">The index of the supported child type to get</param>
		/// <returns>The type of the child at the specified index</returns>
		public override Type GetSupportedChildType(int index)
		{
			// Elements have no child types, so any index is refused; GetSupportedChildTypeCount
			// returns 0 to match.
			throw new NotSupportedException("No children");
		}

		/// <summary>
		/// Returns the number of supported child objects in this object hierarchy
		/// </summary>
		/// <returns>The number of supported child objects</returns>
		public override int GetSupportedChildTypeCount()
		{
			return 0;
		}

		/// <summary>
		/// Returns the top level container
		/// </summary>
		/// <returns>The top level container</returns>
		protected IElementContainer GetTopContainer()
		{
			IElementContainer topContainer = null;

			Element element = this;
			while (element != null)
			{
				// The walk stops at the first container that is not an element. If this element
				// has no container, the result is null.
				topContainer = element.Container;
				element = topContainer as Element;
			}

			return topContainer;
		}

		/// <summary>
		/// Returns a transformed geometry primitive according to the transform queue of this element
		/// </summary>
		/// <param name="primitive">The primitive to transform</param>
		/// <returns>A new instance of <see cref="IGeometryPrimitive"/> if the primitive has been transformed, 
		/// otherwise if no transformation has been made then the original instance is returned</returns>
		public IGeometryPrimitive GetTransformedGeometryPrimitive(IGeometryPrimitive primitive)
		{
			if (primitive == null) throw new ArgumentNullException("primitive");
			if (!this.IsTransformQueueEmpty) primitive = primitive.Transform(this.TransformQueue);
			return primitive;
		}

		/// <summary>
		/// Returns the bounds of the transformed geometry primitive according to the transform queue of this element
		/// </summary>
		/// <param name="primitive">The primitive to perform the transformation on</param>
		/// <returns>A <see cref="Rectangle2D"/> containing the transformed primitive bounds</returns>
		protected Rectangle2D GetTransformedGeometryPrimitiveBounds(IGeometryPrimitive primitive)
		{
			if (primitive == null) throw new ArgumentNullException("primitive");

			IGeometryPrimitive transformedPrimitive = this.GetTransformedGeometryPrimitive(primitive);
			Rectangle2D bounds = transformedPrimitive.Bounds;
			// Only a new instance made by the transform is disposed; the caller's primitive is
			// left untouched.
			if (transformedPrimitive is IDisposable && transformedPrimitive != primitive)
			{
				(transformedPrimitive as IDisposable).Dispose();
			}
			return bounds;
		}

		/// <summary>
		/// Returns the bounds of several transformed geometry primitive according to the transform queue of this element
		/// </summary>
		/// <param name="primitives">The primitives to perform the transformation on</param>
		/// <returns>A <see cref="Rectangle2D"/> containing the transformed primitive bounds</returns>
		protected internal Rectangle2D GetTransformedGeometryPrimitivesBounds(IGeometryPrimitive[] primitives)
		{
			if (primitives == null) throw new ArgumentNullException("primitives");
			// An empty array gives empty bounds, and a single primitive skips building a path.
			if (primitives.Length == 0) return Rectangle2D.Empty;
			if (primitives.Length == 1) return this.GetTransformedGeometryPrimitiveBounds(primitives[0]);

			// Several primitives are joined into one path, so the queue is applied once and the
			// bounds cover the union.
			using (System.Drawing.Drawing2D.GraphicsPath gdiPath = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding))
			{
				using (Path geomPath = new Path(gdiPath, this.UnitType, true))
				{
					foreach (IGeometryPrimitive primitive in primitives) geomPath.Add(primitive);
					Path transPath = this.GetTransformedGeometryPrimitive(geomPath) as Path;
					// The bounds are read from the flattened path.
					Path flatPath = transPath.Flatten();
					// The transform may return the same path. Only a separate result is disposed
					// here, and geomPath is disposed by its using.
					if (transPath != geomPath)
					{
						transPath.Dispose();
					}
					using (flatPath)
					{
						Rectangle2D bounds = flatPath.Bounds;
						bounds.SetUnitType(this.UnitType);
						return bounds;
					}
				}
			}
		}

		/// <summary>
		/// Transforms the specified point according to the transform queue of this element.
		/// </summary>
		/// <param name="point">The <see cref="Point2D"/> to be tested.</param>
		/// <returns>A <see cref="Point2D"/> that represents the specified point with the transform queue of this element applied.</returns>
		public Point2D GetTransformedPoint(Point2D point)
		{
			if (!this.IsTransformQueueEmpty)
			{
				point = this.TransformQueue.TransformPoint(point);
			}

			return point;
		}

		/// <summary>
		/// Transforms the specified vector according to the transform queue of this element.
		/// </summary>
		/// <param name="point">The <see cref="Point2D"/> to be tested.</param>
		/// <returns>A <see cref="Point2D"/> that represents the specified point with the transform queue of this element applied.</returns>
		public Point2D GetTransformedVector(Point2D point)
		{
			if (!this.IsTransformQueueEmpty)
			{
				point = this.TransformQueue.TransformVector(point);
			}

			return point;
		}

		/// <summary>
		/// Transforms the specified vector according to the transform queue of this element.
		/// </summary>
		/// <param name="vector">The <see cref="Size2D"/> to be tested.</param>
		/// <returns>A <see cref="Size2D"/> that represents the specified vector with the transform queue of this element applied.</returns>
		public Size2D GetTransformedVector(Size2D vector)
		{
			return (Size2D)this.GetTransformedVector((Point2D)vector);
		}

		/// <summary>
		/// Returns the cumulated transformation matrix for the specified element
		/// </summary>
		/// <param name="unitType">The measurement unit type to return the matrix as</param>
		/// <returns>A <see cref="Matrix"/> that contains the cumulative transformation matrix of this element</returns>
		public System.Drawing.Drawing2D.Matrix GetTransformMatrix(MeasurementUnitType unitType)
		{
			string cacheElementName = "TransformMatrix_" + unitType.ToString();
			if (this.Cache.Contains(cacheElementName))
			{
				// A cached matrix is handed out as a clone so callers cannot change or dispose the
				// cached one.
				return ((System.Drawing.Drawing2D.Matrix)this.Cache[cacheElementName]).Clone();
			}

			System.Drawing.Drawing2D.Matrix matrix = null;
			if (this.IsTransformQueueEmpty)
			{
				matrix = new System.Drawing.Drawing2D.Matrix();
			}
			else
			{
				// The composite matrix is cloned because it belongs to the transform queue, and
				// the steps below change or dispose this matrix.
				matrix = this.TransformQueue.GetCompositeMatrix(unitType).Clone();
			}

			// A nested element's matrix is local to its parent frame, so the parent frame location
			// is appended as a translation.
			if (this.Container is Element)
			{
				PointF elementLocation = (this.Container as Element).FrameRectangle.Location.ToPointF(unitType);
				matrix.Translate(elementLocation.X, elementLocation.Y, System.Drawing.Drawing2D.MatrixOrder.Append);
			}

			if (this.Page != null)
			{
				// Get the page location in the world coordinate space
				Size2D matrixOffset = new Size2D(matrix.OffsetX, matrix.OffsetY, unitType);

				// Convert the location from world to page coordinates
				Size2D world2PageOffset = this.Page.WorldToPage(matrixOffset);
				// The matrix is only rebuilt when the page maps the offset to a different value.
				// The linear part is kept, and only the translation is replaced with the page
				// offset.
				if (world2PageOffset != matrixOffset)
				{
					System.Drawing.Drawing2D.Matrix originalMatrix = matrix;
					matrix = new System.Drawing.Drawing2D.Matrix(matrix.Elements[0], matrix.Elements[1], matrix.Elements[2], matrix.Elements[3], (float)world2PageOffset.Width.Value, (float)world2PageOffset.Height.Value);
					// The replaced matrix is disposed here because nothing else refers to it after
					// the swap.
					originalMatrix.Dispose();
				}
			}

			// The parent's full matrix is appended after this element's own one. Through this
			// recursion the result holds every ancestor up to the top container.
			if (this.Container is Element)
			{
				// GetTransformMatrix always returns a clone, so the parent's copy is disposed here
				// and the parent's cached matrix is left intact.
				using (System.Drawing.Drawing2D.Matrix elementCompositeMatrix = (this.Container as Element).GetTransformMatrix(unitType))
				{
					matrix.Multiply(elementCompositeMatrix, System.Drawing.Drawing2D.MatrixOrder.Append);
				}
			}

			// The cache keeps this instance and the caller gets a clone. Callers own the returned
			// matrix and must dispose it.
			this.Cache.Add(cacheElementName, matrix, false);
			return matrix.Clone();
		}

		/// <summary>
		/// Returns the z-order index of this attribute
		/// </summary>
		/// <returns>An integer value indicating the z-order index</returns>
		public int GetZOrder()
		{
			return this.GetZOrder(this.Page);
		}
		
		/// <summary>
		/// Returns the z-order index of this attribute
		/// </summary>
		/// <returns>An integer value indicating the z-order index</returns>
		public virtual int GetZOrder(IElementContainer container)
		{
			if (container == null) throw new ArgumentNullException("container");
			// An element without a container has no z-order.
			if (this.Container == null) throw new Exception("This object must be defined within the scope of an element container object");

			// The z-order is the index in the element list of the container that was passed in.
			// When this element is nested deeper, the parent's index is used.
			if (this.Container == container) return (this.Container.Elements.IndexOf(this));

			// Walking up stops with an exception at a non-element container that is not the one
			// asked for.
			if (!(this.Container is Element)) throw new Exception("This element is outside of the scope of the specified container");
			return (this.Container as Element).GetZOrder(container);
		}

		/// <summary>
		/// Glues the element point to the connection point if possible
		/// </summary>
		/// <param name="plugPoint">The plug point to connect.</param>
		/// <param name="connectionPoint">The connection point to connect to.</param>
		public virtual bool Glue(ElementPoint plugPoint, ElementPoint connectionPoint)
		{
			if (this.CanGlue(plugPoint, connectionPoint))
			{
				// Only a PlugPoint can be glued to a ConnectionPoint. Any other pairing returns
				// false even when CanGlue allows it.
				if (plugPoint is PlugPoint && connectionPoint is ConnectionPoint)
				{
					(plugPoint as PlugPoint).ConnectedTo = connectionPoint as ConnectionPoint;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Glues the specified plug point to this element by adding a dynamic connection point
		/// </summary>
		/// <param name="plugPoint">The plug point to glue.</param>
		/// <returns>The connection point created if the glue was successful.</returns>
		public virtual ElementPoint GlueDynamically(ElementPoint plugPoint)
		{
			if (!this.CanGlueDynamically(plugPoint))
			{
				return null;
			}

			// Transform the location to the container coordinate system
			Point2D plugPointLocation = plugPoint.Location;
			// The plug location is local to its owner's container. It is lifted to world space and
			// then brought into this element's container space, where the new connection point
			// lives.
			plugPointLocation = CoordinateConverter.ContainerToWorld(plugPoint.Owner, plugPointLocation);
			plugPointLocation = CoordinateConverter.WorldToContainer(this, plugPointLocation);

			// Add the dynamic connection point
			ConnectionPoint connectionPoint = this.CreateDynamicConnectionPoint(plugPointLocation);
			// A null from CreateDynamicConnectionPoint means no point could be made, and nothing
			// has been added yet.
			if (connectionPoint == null)
			{
				return null;
			}
			// The point must be in ConnectionPoints before gluing, because Glue checks CanGlue
			// against it.
			this.ConnectionPoints.Add(connectionPoint);

			// Complete the glue
			if (!this.Glue(plugPoint, connectionPoint))
			{
				// When the glue fails, the dynamic point is removed again, so a failed attempt
				// leaves ConnectionPoints unchanged.
				this.ConnectionPoints.Remove(connectionPoint);
				return null;
			}

			return connectionPoint;
		}

		/// <summary>
		/// Handles changed in element points connectivity.
		/// </summary>
		/// <param name="plugPoint">The plug point going to connect.</param>
		/// <param name="connectionPoint">The connection point going to be the target of the connection.</param>
		/// <param name="connecting">A value indicating whether to raise the connecting event.</param>
		/// <param name="beforeFact">A value indicating whether this event should be raised before or after the connectivity fact change.</param>
		private static void HandleChangeInElementPointsConnectivity(PlugPoint plugPoint, ConnectionPoint connectionPoint, bool connecting, bool beforeFact)
		{
			Element plugPointOwner = plugPoint.Owner;
			Element connectionPointOwner = connectionPoint.Owner;

			//
			// Note that we always end up connecting plug point owners only
			// Connection point owners are always end points, that is
			// non-connectable
			//

			if (plugPointOwner.IsConnector)
			{
				// An inward plug looks for inward elements on the connection side and outward
				// elements on the far side. An outward plug uses the reverse.
				ConnectionFlow innerConnectionFlow = (plugPoint.Type == PlugPointType.End) ? ConnectionFlow.Incoming : ConnectionFlow.Outgoing;
				SimpleElementCollection plugPointOwnerConnectedElements = connectionPointOwner.GetConnectedElements(plugPointOwner, innerConnectionFlow, false);
				SimpleElementCollection connectionPointOwnerConnectedElements = null;
				// When both owners are connectors, events are passed along both chains to the end
				// nodes, rather than being raised on the connection point owner.
				if (connectionPointOwner.IsConnector)
				{
					ConnectionFlow outerConnectionFlow = (plugPoint.Type == PlugPointType.End) ? ConnectionFlow.Outgoing : ConnectionFlow.Incoming;
					connectionPointOwnerConnectedElements = plugPointOwner.GetConnectedElements(connectionPointOwner, outerConnectionFlow, false);

					// Link owner is the plug point owner
					// Connected element is the connection point owner

					// Propagate to end nodes origins
					foreach (Element plugPointOwnerConnectedElement in plugPointOwnerConnectedElements)
					{
						connectionPointOwner.PropagateConnectivityEventHandling(plugPointOwnerConnectedElement, outerConnectionFlow, plugPoint, connectionPoint, connecting, beforeFact);
					}
				}
				else
				{
					// A plain shape is itself the only end node on its side.
					connectionPointOwnerConnectedElements = new SimpleElementCollection(connectionPointOwner);

					// Link owner is the plug point owner
					// Connected element is the connection point owner

					// Raise events locally
					foreach (Element plugPointOwnerConnectedElement in plugPointOwnerConnectedElements)
					{
						// The connecting flag chooses connect or disconnect, and beforeFact
						// chooses the "-ing" event over the "-ed" event.
						if (connecting)
						{
							if (beforeFact)
							{
								connectionPointOwner.RaiseConnectingEvent(plugPointOwnerConnectedElement, connectionPoint, plugPoint, plugPoint);
							}
							else
							{
								connectionPointOwner.RaiseConnectedEvent(plugPointOwnerConnectedElement, connectionPoint, plugPoint, plugPoint);
							}
						}
						else
						{
							if (beforeFact)
							{
								connectionPointOwner.RaiseDisconnectingEvent(plugPointOwnerConnectedElement, connectionPoint, plugPoint, plugPoint);
							}
							else
							{
								connectionPointOwner.RaiseDisconnectedEvent(plugPointOwnerConnectedElement, connectionPoint, plugPoint, plugPoint);
							}
						}
					}
				}

				// Propagate to end nodes destinations
				foreach (Element connectionPointOwnerConnectedElement in connectionPointOwnerConnectedElements)
				{
					plugPointOwner.PropagateConnectivityEventHandling(connectionPointOwnerConnectedElement, innerConnectionFlow, plugPoint, connectionPoint, connecting, beforeFact);
				}
			}
		}

		/// <summary>
		/// Returns a flag indicating whether this element has a completly open shape
		/// </summary>
		/// <returns>A flag indicating whether this element has a completly open shape</returns>
		protected internal virtual bool HasOpenShapeGeometry()
		{
			// One-dimensional elements count as open without their geometry being built.
			bool hasOpenShapeGeometry = (this.ShapeType == ElementShapeType.OneDimensional);

			if (!hasOpenShapeGeometry)
			{
				IGeometryPrimitive[] primitives = this.GetGeometry(false);
				foreach (IGeometryPrimitive primitive in primitives)
				{
					// Otherwise one open 1D primitive is enough to make the shape open.
					if ((primitive is IGeometry1DPrimitive) && ((primitive as IGeometry1DPrimitive).Closed == false))
					{
						return true;
					}
				}
			}
			return hasOpenShapeGeometry;
		}

		/// <summary>
		/// Returns an indicator specifying whether any element ponts is visible
		/// </summary>
		/// <returns>True if any element points are visible; otherwise, false.</returns>
		public bool HasVisibleElementPoints()
		{
			return this.HasVisibleElementPoints(typeof(ElementPoint));
		}

		/// <summary>
		/// Returns an indicator specifying whether element ponts of the specified type is visible
		/// </summary>
		/// <param name="elementPointType">The type of element points to query</param>
		/// <returns>True if element points of the specified type is visible; otherwise, false.</returns>
		public bool HasVisibleElementPoints(Type elementPointType)
		{
			return this.HasVisibleElementPoints(elementPointType, this.Selected);
		}

		/// <summary>
		/// Returns an indicator specifying whether element ponts of the specified type is visible
		/// </summary>
		/// <param name="elementPointType">The type of element points to query</param>
		/// <returns>True if element points of the specified type is visible; otherwise, false.</returns>
		public virtual bool HasVisibleElementPoints(Type elementPointType, bool selected)
		{
			if (elementPointType == null) throw new ArgumentNullException("elementPointType");

			string cacheElementName = "HasVisibleElementPoints_" + elementPointType.Name + (selected ? "_Selected" : "_Normal");
			if (this.Cache.Contains(cacheElementName))
			{
				return (bool)this.Cache[cacheElementName];
			}

			// AllPoints is the master gate. When it is off, false is cached at once and no point
			// collection is walked.
			bool visible = (selected ? (this.Behavior.ShowInSelectedState & ShowElementAttributes.AllPoints) != 0 : (this.Behavior.ShowInNormalState & ShowElementAttributes.AllPoints) != 0);
			if (!visible)
			{
				this.Cache.Add(cacheElementName, visible, true);
				return visible;
			}

			// Asking for the ElementPoint type matches every group below.
			bool myType = (elementPointType == typeof(ElementPoint));
			visible = false;

			if (selected ? (this.Behavior.ShowInSelectedState & ShowElementAttributes.ConnectionPoints) != 0 : (this.Behavior.ShowInNormalState & ShowElementAttributes.ConnectionPoints) != 0)
			{
				// The requested type matches a group when it is the group's type, a base type of
				// it, or a type derived from it.
				if ((myType == true) || (elementPointType == typeof(ConnectionPoint)) || typeof(ConnectionPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(ConnectionPoint)))
				{
					foreach (ConnectionPoint connectionPoint in this.ConnectionPoints)
					{
						if (connectionPoint.Visible == true)
						{
							visible = true;
							break;
						}
					}
				}
			}

			// Each group is only checked while nothing visible has been found, so the first
			// visible point ends the search.
			if (visible == false)
			{
				if (selected ? (this.Behavior.ShowInSelectedState & ShowElementAttributes.ResizeHandles) != 0 : (this.Behavior.ShowInNormalState & ShowElementAttributes.ResizeHandles) != 0)
				{
					if ((myType == true) || (elementPointType == typeof(ResizeHandle)) || typeof(ResizeHandle).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(ResizeHandle)))
					{
						foreach (ResizeHandle resizeHandle in this.ResizeHandles)
						{
							if (resizeHandle.Visible == true)
							{
								visible = true;
								break;
							}
						}
					}
				}
			}

			if (visible == false)
			{
				if (selected ? (this.Behavior.ShowInSelectedState & ShowElementAttributes.RotationPoints) != 0 : (this.Behavior.ShowInNormalState & ShowElementAttributes.RotationPoints) != 0)
				{
					if ((myType == true) || (elementPointType == typeof(RotationPoint)) || typeof(RotationPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(RotationPoint)))
					{
						foreach (RotationPoint rotationPoint in this.RotationPoints)
						{
							if (rotationPoint.Visible == true)
							{
								visible = true;
								break;
							}
						}
					}
				}
			}

			if (visible == false)
			{
				if (selected ? (this.Behavior.ShowInSelectedState & ShowElementAttributes.PinPoint) != 0 : (this.Behavior.ShowInNormalState & ShowElementAttributes.PinPoint) != 0)
				{
					if ((myType == true) || (elementPointType == typeof(ElementPinPoint)) || typeof(ElementPinPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(ElementPinPoint)))
					{
						if (this.PinPoint.Visible == true)
						{
							visible = true;
						}
					}
				}
			}

			if (visible == false)
			{
				if (selected ? (this.Behavior.ShowInSelectedState & ShowElementAttributes.PlugPoints) != 0 : (this.Behavior.ShowInNormalState & ShowElementAttributes.PlugPoints) != 0)
				{
					if ((myType == true) || (elementPointType == typeof(PlugPoint)) || typeof(PlugPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(PlugPoint)))
					{
						foreach (PlugPoint plugPoint in this.PlugPoints)
						{
							if (plugPoint.Visible == true)
							{
								visible = true;
								break;
							}
						}
					}
				}
			}

			if (visible == false)
			{
				// The control points part
				if (selected ? (this.Behavior.ShowInSelectedState & ShowElementAttributes.AllControlPoints) != 0 : (this.Behavior.ShowInNormalState & ShowElementAttributes.AllControlPoints) != 0)
				{
					if ((myType == true) || (elementPointType == typeof(ControlPoint)) || typeof(ControlPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(ControlPoint)))
					{
						bool showCustomControlPoints = selected ? (this.Behavior.ShowInSelectedState & ShowElementAttributes.CustomControlPoints) != 0 : (this.Behavior.ShowInNormalState & ShowElementAttributes.CustomControlPoints) != 0;
						bool showGeometryControlPoints = selected ? (this.Behavior.ShowInSelectedState & ShowElementAttributes.GeometryControlPoints) != 0 : (this.Behavior.ShowInNormalState & ShowElementAttributes.GeometryControlPoints) != 0;

						foreach (ControlPoint controlPoint in this.ControlPoints)
						{
							// Geometry control points and custom control points are shown by
							// separate flags. A point counts only when the flag for its kind is
							// set.
							bool geometryControlPoint = controlPoint is IGeometryControlPoint;
							if ((showGeometryControlPoints && geometryControlPoint) || (showCustomControlPoints && !geometryControlPoint))
							{
								if (controlPoint.Visible == true)
								{
									visible = true;
									break;
								}
							}
						}
					}
				}
			}

			// The result is cached per point type name and selection state.
			this.Cache.Add(cacheElementName, visible, true);
			return visible;
		}

		/// <summary>
		/// Returns an indicator specifying whether the frame rectangle is visible
		/// </summary>
		/// <returns>True if the frame rectangle is visible; otherwise, false.</returns>
		public bool HasVisibleFrame()
		{
			return this.HasVisibleFrame(this.Selected);
		}

		/// <summary>
		/// Returns an indicator specifying whether the frame rectangle is visible
		/// </summary>
		/// <param name="selected">An indicator specifying whether the element should be treated as selected</param>
		/// <returns>True if the frame rectangle is visible; otherwise, false.</returns>
		public virtual bool HasVisibleFrame(bool selected)
		{
			// The frame is visible only when every bit of Frame is set in the mask for the given
			// state.
			return selected ? (this.Behavior.ShowInSelectedState & ShowElementAttributes.Frame) == ShowElementAttributes.Frame : (this.Behavior.ShowInNormalState & ShowElementAttributes.Frame) == ShowElementAttributes.Frame;
		}
	}
}
