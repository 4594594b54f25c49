#region Using

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Serialization.Formatters.Soap;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

#endregion

namespace IxdaLio.DrariRix
{
	/// <summary> 
	/// Pages describe the content that is shown (or printed) to the user.
	/// </summary> 
	public partial class Page : BaseObject, IElementContainer, ITraversableHierarchicalObject
	{
		#region Overriden Public methods

		/// <summary>
		/// Overrides the base version and serializes the page specific data.
		/// </summary>
		[Description("Serializes the object info part for the page.")]
		protected override void SerializeObjectInfo(StructuredSerializationArchive archive)
		{
			// The base class writes its part first, so a reader must consume the base part before
			// the page fields, which follow in the fixed order below.
			base.SerializeObjectInfo(archive);

			// Write version
			archive.WriteVersion(1, 0, 0, 9);

			// Write the stored-in document
			archive.WriteObject(document);

			// The enum is written as its integer value, so reordering or renumbering
			// CoordinateSystem2D members changes the meaning of stored pages.
			archive.Write((int)coordinateSystem);

			// Optional members are written as a boolean flag followed by the object only when the
			// flag is true, so the reader must test the flag before reading the object.
			bool psSer = needsSerialization.Contains("PageSize");
			archive.Write(psSer);
			if (psSer)
				archive.WriteObject(pageSize);

			archive.WriteObject(pageView);
			archive.Write((int)pageUnitType);

			// Serialize Background.
			bool gridSer = needsSerialization.Contains("Background");
			archive.Write(gridSer);
			if (gridSer)
				archive.WriteObject(background);

			// Serialize Border.
			gridSer = needsSerialization.Contains("Border");
			archive.Write(gridSer);
			if (gridSer)
				archive.WriteObject(border);

			// The shadow offset has no flag and is always written, unlike the optional members
			// around it.
			DomSerializationHelper.WriteSize2D(archive, shadowOffset);

			// Serialize Rulers.
			gridSer = needsSerialization.Contains("HorizontalRuler");
			archive.Write(gridSer);
			if (gridSer)
				archive.WriteObject(horzRuler);

			gridSer = needsSerialization.Contains("VerticalRuler");
			archive.Write(gridSer);
			if (gridSer)
				archive.WriteObject(vertRuler);

			// Serialize Grids.
			gridSer = needsSerialization.Contains("HorizontalGrid");
			archive.Write(gridSer);
			if (gridSer)
				archive.WriteObject(horzGrid);

			gridSer = needsSerialization.Contains("VerticalGrid");
			archive.Write(gridSer);
			if (gridSer)
				archive.WriteObject(vertGrid);

			// write the snap to value
			archive.Write((int)snapTo);

			// Serialize Guides.
			gridSer = needsSerialization.Contains("HorizontalGuides");
			archive.Write(gridSer);
			if (gridSer)
				archive.WriteObject(horzGuides);

			gridSer = needsSerialization.Contains("VerticalGuides");
			archive.Write(gridSer);
			if (gridSer)
				archive.WriteObject(vertGuides);

			//Outline Properties
			gridSer = needsSerialization.Contains("GuideOutlineProperties");
			archive.Write(gridSer);
			if (gridSer)
				archive.WriteObject(guideOutlineProperties);

			// SnappingStrength
			gridSer = needsSerialization.Contains("SnappingStrength");
			archive.Write(gridSer);
			if (gridSer)
				archive.WriteObject(snappingStrength);

			// SnappingPoints
			gridSer = needsSerialization.Contains("SnappingPoints");
			archive.Write(gridSer);
			if (gridSer)
				archive.WriteObject(snappingPoints);

			// Write the new layout direction
			archive.Write((int)layoutDirection);

			// Write the new Spacing opject
			gridSer = needsSerialization.Contains("Spacing");
			archive.Write(gridSer);
			if (gridSer)
				archive.WriteObject(spacing);

			// Write flag to check if multiple elements
			archive.Write(allowMultipleElementSelections);
		}

		#endregion Overriden Public methods

		#region BaseCustomSerializable Protected methods

		protected void UnhookActiveLayersEvents()
		{
			if (activeLayers != null)
			{
				activeLayers.CollectionChanging -= OnActiveLayersCollectionChanging;
				activeLayers.CollectionChanged -= OnActiveLayersCollectionChanged;
			}
		}

		protected void UnhookBackgroundEvents()
		{
			if (background != null)
			{
				background.PropertyChanging -= OnBackgroundPropertyChanging;
				background.PropertyChanged -= OnBackgroundPropertyChanged;
			}
		}

		protected void UnhookBorderEvents()
		{
			if (border != null)
			{
				border.PropertyChanging -= OnBorderPropertyChanging;
				border.PropertyChanged -= OnBorderPropertyChanged;
			}
		}

		protected void UnhookElementsEvents()
		{
			if (elements != null)
			{
				elements.CollectionChanging -= OnElementsCollectionChanging;
				elements.CollectionChanged -= OnElementsCollectionChanged;
			}
		}

		protected void UnhookGuideOutlinePropertiesEvents()
		{
			if (guideOutlineProperties != null)
			{
				guideOutlineProperties.ValueChanging -= OnGuideOutlinePropertiesChanging;
				guideOutlineProperties.ValueChanged -= OnGuideOutlinePropertiesChanged;
			}
		}

		protected void UnhookHorizontalGridEvents()
		{
			if (horzGrid != null)
			{
				horzGrid.PropertyChanging -= OnHorizontalGridPropertyChanging;
				horzGrid.PropertyChanged -= OnHorizontalGridPropertyChanged;
			}
		}

		protected void UnhookHorizontalGuidesEvents()
		{
			if (horzGuides != null)
			{
				horzGuides.CollectionChanging -= OnHorizontalGuidesCollectionChanging;
				horzGuides.CollectionChanged -= OnHorizontalGuidesCollectionChanged;
			}
		}

		protected void UnhookHorizontalRulerEvents()
		{
			if (horzRuler != null)
			{
				horzRuler.PropertyChanging -= OnHorizontalRulerPropertyChanging;
				horzRuler.PropertyChanged -= OnHorizontalRulerPropertyChanged;
			}
		}

		protected void UnhookLayersEvents()
		{
			if (layers != null)
			{
				layers.CollectionChanging -= OnLayersCollectionChanging;
				layers.CollectionChanged -= OnLayersCollectionChanged;
			}
		}

		protected void UnhookLayoutEngineEvents()
		{
			if (layoutEngine is LayoutEngineBase)
			{
				((LayoutEngineBase)layoutEngine).PropertyChanging -= OnLayoutEnginePropertyChanging;
				((LayoutEngineBase)layoutEngine).PropertyChanged -= OnLayoutEnginePropertyChanged;
			}
		}

		protected void UnhookPageSizeEvents()
		{
			if (pageSize != null)
			{
				pageSize.PropertyChanging -= OnPageSizePropertyChanging;
				pageSize.PropertyChanged -= OnPageSizePropertyChanged;
			}
		}

		protected void UnhookPageViewEvents()
		{
			if (pageView != null)
			{
				pageView.PropertyChanging -= OnPageViewPropertyChanging;
				pageView.PropertyChanged -= OnPageViewPropertyChanged;
			}
		}

		protected void UnhookRoutingEngineEvents()
		{
			if (routingEngine is RoutingEngineBase)
			{
				((RoutingEngineBase)routingEngine).PropertyChanging -= OnRoutingEnginePropertyChanging;
				((RoutingEngineBase)routingEngine).PropertyChanged -= OnRoutingEnginePropertyChanged;
			}
		}

		protected void UnhookSelectedElementsEvents()
		{
			if (selectedElements != null)
			{
				selectedElements.CollectionChanging -= OnSelectedElementsCollectionChanging;
				selectedElements.CollectionChanged -= OnSelectedElementsCollectionChanged;
			}
		}

		protected void UnhookSnappingEvents()
		{
			if (snappingPoints != null)
			{
				snappingPoints.CollectionChanging -= OnSnappingPointsCollectionChanging;
				snappingPoints.CollectionChanged -= OnSnappingPointsCollectionChanged;
			}

			if (snappingStrength != null)
			{
				snappingStrength.CollectionChanging -= OnSnappingStrengthCollectionChanging;
				snappingStrength.CollectionChanged -= OnSnappingStrengthCollectionChanged;
			}
		}

		protected void UnhookSpacingEvents()
		{
			if (spacing != null)
			{
				spacing.PropertyChanging -= OnSpacingPropertyChanging;
				spacing.PropertyChanged -= OnSpacingPropertyChanged;
			}
		}

		protected void UnhookVerticalGridEvents()
		{
			if (vertGrid != null)
			{
				vertGrid.PropertyChanging -= OnVerticalGridPropertyChanging;
				vertGrid.PropertyChanged -= OnVerticalGridPropertyChanged;
			}
		}

		protected void UnhookVerticalGuidesEvents()
		{
			if (vertGuides != null)
			{
				vertGuides.CollectionChanging -= OnVerticalGuidesCollectionChanging;
				vertGuides.CollectionChanged -= OnVerticalGuidesCollectionChanged;
			}
		}

		protected void UnhookVerticalRulerEvents()
		{
			if (vertRuler != null)
			{
				vertRuler.PropertyChanging -= OnVerticalRulerPropertyChanging;
				vertRuler.PropertyChanged -= OnVerticalRulerPropertyChanged;
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Updates the page's bounding rectangle by combining it with the specified rectangle.
		/// </summary>
		public virtual void UpdatePageBoundingRectangle(Rectangle2D rect, CombineMode combineMode)
		{
			// Ignore empty rectangles that specify a CombineMode.Union operation.
			if (rect.Size.IsEmpty && combineMode == CombineMode.Union)
				return;

			// pageView must be non-null here; it is also written back at the end for every mode
			// that does not throw.
			Rectangle2D res = pageView.PageBoundingRectangle;
			switch (combineMode)
			{
				case CombineMode.Replace:
					// Replaces the existing region with the new rectangle.
					res = rect;
					break;

				case CombineMode.Intersect:
					throw new NotSupportedException("CombineMode.Intersect is not supported");

				case CombineMode.Union:
					if (!rect.IsEmpty)
					{
						// Deflates the current page bounding rectangle minus a page margin size.
						Margins2D pageMargins = CalculatePageMargins(true);
						// The stored rectangle includes the page margins; they are stripped so the
						// union works on content bounds, then added back. For example, bounds
						// (0,0,100,100) with 10 margins deflate to (10,10,90,90); union with
						// (50,50,120,80) gives (10,10,120,90), which inflates to (0,0,130,100).
						res.Deflate(pageMargins);

						// Unions the rectangles and inflates the result by the page margin size.
						res = Rectangle2D.FromLTRB(
							res.Left > rect.Left ? rect.Left : res.Left,
							res.Top > rect.Top ? rect.Top : res.Top,
							res.Right < rect.Right ? rect.Right : res.Right,
							res.Bottom < rect.Bottom ? rect.Bottom : res.Bottom);
						res.Inflate(pageMargins);
					}
					break;

				case CombineMode.Xor:
					throw new NotSupportedException("CombineMode.Xor is not supported");

				case CombineMode.Exclude:
					// Calculates a new page rectangle if the bounding rectangle is located on the 
					// edge of the current bounding rectangle.
					if (!rect.IsEmpty)
					{
						// Deflates the current page bounding rectangle minus a page margin size.
						Margins2D pageMargins = CalculatePageMargins(true);
						res.Deflate(pageMargins);

						// Calculates the new page bounding rect if the original rectangle was
						// located on the edge of the bounding rectangle.
						if (res.Top == rect.Top ||
							res.Left == rect.Left ||
							res.Bottom == rect.Bottom ||
							res.Right == rect.Right)
						{
							// The rebuilt rectangle replaces res as it stands and is not inflated
							// by the margins here.
							res = CalculatePageBoundingRectangle();
						}
						else
						{
							// Inflate by the page margin.
							res.Inflate(pageMargins);
						}
					}
					break;

				case CombineMode.Complement:
					throw new NotSupportedException("CombineMode.Complement is not supported");

				default:
					throw new NotSupportedException(
						string.Format("Support for CombineMode.{0} is not implemented",
						combineMode.ToString()));
			}

			pageView.PageBoundingRectangle = res;
		}

		#endregion

		#region ITraversableHierarchicalObject Implementations

		/// <summary>
		/// Allows this object to visit it's child objects.
		/// </summary>
		public override void VisitChildObjects(BaseVisitor visitor)
		{
			visitor.VisitGraph(this.Layers);
			visitor.VisitGraph(Elements);
		}

		#endregion

		#region IPageConverter Implementation

		public Point2D[] WorldToPage(Point2D[] points)
		{
			if (points == null)
				throw new ArgumentNullException("points");

			// The float cast makes a scale that is 1 only after rounding to float count as no
			// scaling; the input array itself is then returned, so callers must not assume they
			// get a copy.
			if ((float)PageSize.Scale.Value == 1.0f)
				return points;

			Point2D[] res = new Point2D[points.Length];
			for (int i = 0; i < points.Length; i++)
				res[i] = PageSize.Scale.OriginalToScaled(points[i]);

			return res;
		}

		public IGeometryPrimitive WorldToPage(IGeometryPrimitive primitive)
		{
			// Scale the primitive.
			float scale = (float)PageSize.Scale.Value;
			// The primitive is cloned before scaling so the caller's geometry is left untouched;
			// when the scale is 1 the same instance is returned.
			if (scale != 1.0f)
			{
				IGeometryPrimitive res = (IGeometryPrimitive)primitive.Clone();
				// Scaling is about Point2D.Empty, so page coordinates grow or shrink away from the
				// origin.
				res.Scale(scale, scale, Point2D.Empty);
				return res;
			}

			return primitive;
		}

		public Point2D WorldToPage(Point2D point)
		{
			return PageSize.Scale.OriginalToScaled(point);
		}

		public Rectangle2D WorldToPage(Rectangle2D rect)
		{
			return PageSize.Scale.OriginalToScaled(rect);
		}

		public Size2D WorldToPage(Size2D size)
		{
			return PageSize.Scale.OriginalToScaled(size);
		}

		public IMeasurementUnit WorldToPage(IMeasurementUnit value)
		{
			return PageSize.Scale.OriginalToScaled(value);
		}

		public MeasurementUnit WorldToPage(MeasurementUnit value)
		{
			return PageSize.Scale.OriginalToScaled(value);
		}

		#endregion

		#region IElementContainer Members

		[Browsable(false)]
		[ReadOnly(true)]
		[Recordable(false)]
		bool IElementContainer.AllowEmpty
		{
			// A page may always exist with no elements; the setter ignores assignments.
			get { return true; }
			set { }
		}

		[Browsable(false)]
		[ReadOnly(true)]
		bool IElementContainer.DissolveWhenEmpty
		{
			// A page is never dissolved when its last element is removed.
			get { return false; }
		}

		bool IElementContainer.Locked
		{
			get { return false; }
		}

		[Hookable(false)]
		BaseObject IElementContainer.Object
		{
			get { return this; }
		}

		#endregion

		#region Properties

		/// <summary> 
		/// Collection of layers that are marked as active for this page.
		/// If a layer is active then adding an element to the layer's page
		/// will result in that element automatically being referenced by the
		/// active layer.
		/// </summary>
		[Recordable(false)]
		[Hookable(true)]
		[Category("Data")]
		[Description("Collection of layers that are marked as active for this page.\nIf a layer is active then adding an element to the layer's page will result in that element automatically being referenced by the active layer.")]
		[MergableProperty(false)]
		public ActiveLayerCollection ActiveLayers
		{
			get
			{
				// The collection is created lazily, and never after disposal has begun, so this
				// getter can return null on a disposed page.
				if ((activeLayers == null) && !Disposed && !Disposing)
				{
					activeLayers = new ActiveLayerCollection(this);
					// Events are hooked once at creation; UnhookActiveLayersEvents must be called
					// before the field is replaced or discarded.
					HookActiveLayersEvents();
				}

				return activeLayers;
			}
		}

		/// <summary>
		/// Gets or sets the flag to allow multiple element selections on the page.
		/// </summary>
		[Browsable(false)]
		[Recordable(true)]
		[Description("The flag to allow multiple element selections on the page.")]
		public bool AllowMultipleElementSelections
		{
			get { return allowMultipleElementSelections; }
			set
			{
				if (value != this.AllowMultipleElementSelections)
				{
					RaisePropertyChangingEvent("AllowMultipleElementSelections");
					// Assign the value
					allowMultipleElementSelections = value;

					// Clean up the selected elements colllection if multiple selections 
					// has been turned off
					if (!allowMultipleElementSelections && SelectedElements.Count > 1)
					{
						// Delaying the change notification only pays off when more than one item
						// is removed; with exactly two selected, a single removal raises its own
						// event.
						bool useBulkUpdate = SelectedElements.Count > 2;

						if (useBulkUpdate)
							SelectedElements.DelayCollectionChangedEvent(true, true);

						// The finally block ensures delayed notifications are resumed even if
						// RemoveRange throws, otherwise the collection would stay muted.
						try
						{
							SelectedElements.RemoveRange(1, SelectedElements.Count - 1);
						}
						finally
						{
							if (useBulkUpdate)
								SelectedElements.DelayCollectionChangedEvent(false, true);
						}
					}
					RaisePropertyChangedEvent("AllowMultipleElementSelections");
				}
			}
		}

		/// <summary>
		/// Presentation properties that determine how the page's background is rendered.
		/// </summary>
		[Hookable(true)]
		[Recordable(true)]
		[InvalidateOnChanged(true)]
		[Category("Appearance")]
		[Description("Presentation properties that determine how the page's background is rendered.")]
		public Background Background
		{
			get { return background; }
			set
			{
				if (background != value)
				{
					if (value == null)
						throw new ArgumentNullException("value");

					RaisePropertyChangingEvent("Background");
					// Handlers are detached from the old instance before replacement so it no
					// longer raises page events.
					UnhookBackgroundEvents();

					// The old background is handed to the root's disposable list rather than
					// disposed at once, since it may still be referenced elsewhere.
					if (background != null)
						DisposableObjects.AddDisposableObject(Root, background, false);

					background = value;

					// While deserializing, the value comes from the archive, so it is not flagged
					// for writing; only user changes mark it to be serialized.
					if (!Deserializing)
						needsSerialization["Background"] = true;

					HookBackgroundEvents();
					RaisePropertyChangedEvent("Background");
				}
			}
		}

		/// <summary>
		/// Presentation properties that determine how the page's border is rendered.
		/// </summary>
		[Hookable(true)]
		[Recordable(true)]
		[Category("Appearance")]
		[Description("Presentation properties that determine how the page's border is rendered.")]
		[InvalidateOnChanged(true)]
		public Border Border
		{
			get { return border; }
			set
			{
				if (border != value)
				{
					if (value == null)
						throw new ArgumentNullException("value");

					RaisePropertyChangingEvent("Border");
					UnhookBorderEvents();

					if (border != null)
						DisposableObjects.AddDisposableObject(Root, border, false);

					border = value;

					if (!Deserializing)
						needsSerialization["Border"] = true;

					HookBorderEvents();
					// The border affects the page margins, so the bounding rectangle is
					// recalculated and replaced after the new border is hooked.
					UpdatePageBoundingRectangle(CalculatePageBoundingRectangle(), CombineMode.Replace);

					RaisePropertyChangedEvent("Border");
				}
			}
		}

		/// <summary> 
		/// When set to true events for adding and removing diagram elements are 
		/// not passed up to interested external applications. 
		/// This is particularly useful when loading the graph into the diagram.
		/// </summary> 
		[Recordable(true)]
		[MarkDocumentDirty(false)]
		[Browsable(false)]
		public virtual bool BulkUpdate
		{
			// updateCount is maintained by BeginUpdate and EndUpdate, so every true assignment
			// must be matched by a false one to end the bulk update.
			get { return updateCount > 0; }
			set
			{
				if (value)
					BeginUpdate(false, false, false);
				else
					EndUpdate(false, false, false);
			}
		}

		/// <summary>
		/// Gets the transform operation queue to use when transforming coordinates from
		/// the Cartesian coordinate system to the container's coordinate system. by 
		/// TransformPoints()
		/// </summary>
		[Hookable(false)]
		protected TransformOperationQueue CartesianToContainerTransforms
		{
			get
			{
				if (Disposed || Disposing)
					return null;

				// The queue depends on CoordinateSystem and the page's logical size; the
				// CoordinateSystem setter clears this entry, so a stale queue is avoided only
				// through that path.
				if (Cache.Contains("CartesianToContainerTransforms"))
					return (TransformOperationQueue)Cache["CartesianToContainerTransforms"];

				// Create the operation queue unique to this Cartesian coordinate system.
				TransformOperationQueue res = null;
				// XMaxYMin is not listed here, so no queue is built for it and null is cached and
				// returned.
				switch (CoordinateSystem)
				{
					case Geometry2D.CoordinateSystem2D.XMaxYMax:
						// Output queue - Add the corresponding operations in order
						res = new TransformOperationQueue(PageUnitType);
						// Translate from the bottom to upper left
						TransformTranslate translateUR =
							new TransformTranslate(
								MeasurementUnit.Empty,
								-PageSize.LogicalSize.Height);
						// Translation must come before the flip: moving by minus the height then
						// flipping Y maps a y of 0 to the page height. For a height of 100, y = 30
						// becomes -70, then 70.
						res.Enqueue(translateUR);
						// Flip around the horizontal axis
						TransformFlip flipHorzXaxis = new TransformFlip(FlipType.FlipY);
						res.Enqueue(flipHorzXaxis);
						break;

					case Geometry2D.CoordinateSystem2D.XMinYMax:
						// Output queue - Add the corresponding operations in order
						res = new TransformOperationQueue(PageUnitType);
						// Translate from the bottom right to upper right
						TransformTranslate translateUL =
							new TransformTranslate(
							-PageSize.LogicalSize.Width,
							-PageSize.LogicalSize.Height);
						res.Enqueue(translateUL);
						// Rotate 180 degrees
						TransformFlip flipXY = new TransformFlip(FlipType.FlipXY);
						res.Enqueue(flipXY);
						break;

					case Geometry2D.CoordinateSystem2D.XMinYMin:
						// Output queue - Add the corresponding operations to the output queue
						res = new TransformOperationQueue(PageUnitType);
						// Translate from the lower right to lower left
						TransformTranslate translateDR =
							new TransformTranslate(
							-PageSize.LogicalSize.Width,
							MeasurementUnit.Empty);
						res.Enqueue(translateDR);
						// Flip around the vertical axis
						TransformFlip flipVertYaxis = new TransformFlip(FlipType.FlipX);
						res.Enqueue(flipVertYaxis);
						break;
				}

				// A null result is cached too, so the lookup above returns null without
				// rebuilding.
				Cache.Add("CartesianToContainerTransforms", res, false);
				return res;
			}
		}

		/// <summary>
		/// Gets the transform operation queue to use when transforming coordinates from
		/// the container's coordinate system to the Cartesian coordinate system. by 
		/// TransformPoints()
		/// </summary>
		[Hookable(false)]
		protected TransformOperationQueue ContainerToCartesianTransforms
		{
			get
			{
				if (Disposed || Disposing)
					return null;

				if (Cache.Contains("ContainerToCartesianTransforms"))
					return (TransformOperationQueue)Cache["ContainerToCartesianTransforms"];

				// Create the operation queue unique to this Cartesian coordinate system.
				TransformOperationQueue res = null;
				// As with the other queue, XMinYMin has no case and yields null.
				switch (CoordinateSystem)
				{
					case Geometry2D.CoordinateSystem2D.XMaxYMax:
						// This is the exact inverse of the queue above, so the operations run in
						// reverse order: flip first, then translate by the height. For a height of
						// 100, y = 70 becomes -70, then 30.
						res = new TransformOperationQueue(PageUnitType);
						TransformFlip flipHorzXaxis = new TransformFlip(FlipType.FlipY);
						res.Enqueue(flipHorzXaxis);
						TransformTranslate translateUR =
							new TransformTranslate(
							MeasurementUnit.Empty,
							PageSize.LogicalSize.Height);
						res.Enqueue(translateUR);
						break;

					case Geometry2D.CoordinateSystem2D.XMinYMax:
						// Output queue - Add the corresponding operations in order
						res = new TransformOperationQueue(PageUnitType);
						TransformFlip flipXY = new TransformFlip(FlipType.FlipXY);
						res.Enqueue(flipXY);

						// Translate from the top right to page
						TransformTranslate translateUL =
							new TransformTranslate(
							PageSize.LogicalSize.Width,
							PageSize.LogicalSize.Height);
						res.Enqueue(translateUL);
						break;

					case Geometry2D.CoordinateSystem2D.XMinYMin:
						// Output queue - Add the corresponding operations in order
						res = new TransformOperationQueue(PageUnitType);
						TransformFlip flipVertYaxis = new TransformFlip(FlipType.FlipX);
						res.Enqueue(flipVertYaxis);

						// Translate from the lower left to page
						TransformTranslate translateDR =
							new TransformTranslate(
							PageSize.LogicalSize.Width,
							MeasurementUnit.Empty);
						res.Enqueue(translateDR);
						break;
				}

				Cache.Add("ContainerToCartesianTransforms", res, false);
				return res;
			}
		}

		/// <summary>
		/// Coordinate system of the page. Used to specify Cartesian coordinates, 
		/// which are special coordinates only available to Page objects. Determines
		/// the origin and direction of the coordinate system.
		/// </summary>
		[Category("Rulers and grids")]
		[Recordable(true)]
		[Description("Coordinate system of the page. Used to specify Cartesian coordinates, which are special coordinates only available to Page objects. Determines the origin and direction of the coordinate system.")]
		[DefaultValue(Geometry2D.CoordinateSystem2D.XMaxYMin)]
		[InvalidateOnChanged(true)]
		public CoordinateSystem2D CoordinateSystem
		{
			get { return coordinateSystem; }

			set
			{
				if (coordinateSystem != value)
				{
					RaisePropertyChangingEvent("CoordinateSystem");
					coordinateSystem = value;

					// Remove the transform operations from the cache. They will lazily 
					// be recreated when they are needed.
					if (!Deserializing)
					{
						Cache.Remove("ContainerToCartesianTransforms");
						Cache.Remove("CartesianToContainerTransforms");

						// Update all elements, so they perform a rebuild of the cached transforms
						foreach (Element element in Elements)
							element.PageCoordinateSystemChanged();
					}
					RaisePropertyChangedEvent("CoordinateSystem");
				}
			}
		}

		/// <summary> 
		/// Gets the bounding rectangle around the display not including the background
		/// and border. This is the null region. The Point2D Empty is top left.
		/// This is the area used by controls to draw the selector handles around.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		[Hookable(false)]
		public Rectangle2D DisplayRectangle
		{
			get
			{
				if (pageSize == null)
					return Rectangle2D.Empty;

				return new Rectangle2D(Point2D.Empty, pageSize.DisplaySize.Size);
			}
		}

		/// <summary>
		/// Gets or sets the root document object.
		/// </summary>
		[Recordable(false)]
		[Browsable(false)]
		[Hookable(false)]
		public Document Document
		{
			get { return document; }
			set
			{
				// documentBeingChanged guards against reentry, because adding or removing the page
				// from Pages can set Document again on this same page.
				if (!documentBeingChanged && document != value)
				{
					documentBeingChanged = true;

					// Collection notifications on the old document are held while the changing
					// event is raised, so listeners do not see an intermediate state.
					if (document != null)
						document.Pages.DelayCollectionChangedEvent(true, false);

					try
					{
						RaisePropertyChangingEvent("Document");
					}
					finally
					{
						if (document != null)
							document.Pages.DelayCollectionChangedEvent(false, false);
					}
					RaiseHierarchyChangingEvent();
					Document oldDocument = document;
					try
					{
						// The page is removed from the old document before the field changes, and
						// added to the new one only if not already present, which avoids duplicate
						// entries.
						if (document != null)
							document.Pages.Remove(this);

						document = value;

						if ((document != null) && !document.Pages.Contains(this))
							document.Pages.Add(this);
					}
					catch
					{
						// On failure the previous document is restored and the page re-added to
						// it, then the exception is rethrown.
						document = oldDocument;

						if ((document != null) && !document.Pages.Contains(this))
							document.Pages.Add(this);

						throw;
					}
					finally
					{
						// The changed events run in finally, so they are raised even after a
						// failure and rollback.
						RaiseHierarchyChangedEvent();

						if (document != null)
							document.Pages.DelayCollectionChangedEvent(true, false);

						try
						{
							RaisePropertyChangedEvent("Document");
						}
						finally
						{
							if (document != null)
								document.Pages.DelayCollectionChangedEvent(false, false);
						}

						// The reentry guard is cleared last so that nested assignments triggered
						// by the events above are still ignored.
						documentBeingChanged = false;
					}
				}
			}
		}

		/// <summary>
		/// An external object has requested that this page be the target of a drop.
		/// This object will fire event that will attempt to find the container below
		/// the mouse as the drag enters it. This property will be set.
		/// </summary>
		[Recordable(false)]
		[Hookable(false)]
		[Browsable(false)]
		public ElementContainer DropTargetContainer
		{
			get { return dropTargetContainer; }
			set
			{
				if (dropTargetContainer != value)
				{
					RaisePropertyChangingEvent("DropTargetContainer");

					// Assign the value
					dropTargetContainer = value;

					RaisePropertyChangedEvent("DropTargetContainer");
				}
			}
		}

		/// <summary> 
		/// Collection of diagram elements that piece together the diagram.
		/// </summary> 
		[Category("Data")]
		[TypeConverter(typeof(StaticNameObjectConverter))]
		[Description("Collection of diagram elements that belong to the page.")]
		[Hookable(true)]
		[Recordable(false)]
		[MergableProperty(false)]
		public ContainerElementCollection Elements { get => elements; }

		/// <summary>
		/// Gets the name used for this type of object.
		/// </summary>
		[DefaultValue("Page")]
		[Browsable(false)]
		[ReadOnly(true)]
		public override string FunctionalSubUnitName
		{
			get { return "Page"; }
		}
        #endregion
    }
}
