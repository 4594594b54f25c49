using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Polygon
    /// </summary>
    [Description("Polygon")]
    public class ElementPolygon : PolyPrimitiveElement, ITraversableHierarchicalObject
    {
        #region Protected members

        /// <summary>
        /// Internal geometry polygon.
        /// </summary>
        private Polygon polygon;
        /// <summary>
        /// Last accessed break point location on the item.
        /// </summary>
		private Point2D contextMenuBreakPointLocation;
        /// <summary>
        /// Last accessed control point on the item.
        /// </summary>
        private PolygonControlPoint contextMenuControlPoint;
        /// <summary>
        /// Last accessed side index on the item.
        /// </summary>
		private int contextMenuSideIndex;
        /// <summary>
        /// Count of closed figure points before the last polygon refresh event given.
        /// </summary>
        private int pointsCountBeforeRefresh;

        #endregion // Protected members

		#region Public methods

		/// <summary>
		/// Constructor.
		/// </summary>
		public ElementPolygon()
		{
            // -1 marks "no side picked from the context menu yet", matching the value
            // HitTestSection returns on a miss.
            contextMenuSideIndex = -1;
            contextMenuBreakPointLocation = Point2D.Empty;

            polygon = new Polygon();

            HookInternalGeometryEvents();
        }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="polygon">polygon</param>
		public ElementPolygon(Polygon polygon)
		{
            contextMenuSideIndex = -1;
            contextMenuBreakPointLocation = Point2D.Empty;

            // The given polygon is adopted, not copied, and is disposed when this element is
            // disposed.
            this.polygon = polygon;
            // Control points must exist before the events are hooked so later add/remove
            // notifications extend an existing, index-aligned list.
            UpdatePolygonControlPoints();

            HookInternalGeometryEvents();
		}

        #endregion // Public methods

        #region Protected methods

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        protected ElementPolygon(IxdaLio.Serialization.StructuredDeserializationArchive archive) : base(archive)
		{
            // The polygon is not created here; DeserializeData reads it and hooks its events.
            contextMenuSideIndex = -1;
            contextMenuBreakPointLocation = Point2D.Empty;
		}

        #endregion // Protected methods

		#region IConversionSource implementation

        /// <summary>
        /// Specifies whether the element can be converted to a closed figure (elements
        /// representing closed figures cannot be converted to closed figures).
        /// </summary>
        /// <returns>true if element can be converted to a closed figure, otherwise - false</returns>
        public override bool CanConvertToClosedFigure()
        {
            return false;
        }

        /// <summary>
        /// Specifies whether the element can be converted to an open figure.
        /// </summary>
        /// <returns>true if element can be converted to an open figure, otherwise - false</returns>
        public override bool CanConvertToOpenFigure()
        {
            if (!CanBeConverted())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds context menu items.
        /// </summary>
        /// <param name="activeObjects">active objects</param>
        /// <param name="context">element context menu</param>
        /// <param name="interactiveLogicalLocation">interactive point location in
        /// logical coordinates</param>
        /// <param name="menu">context menu</param>
        public override void CompleteContextMenu(
          IList activeObjects,
          ContextMenuContext context,
          Point2D interactiveLogicalLocation,
          ContextMenu menu)
        {
            // call the base
            base.CompleteContextMenu(
              activeObjects,
              context,
              interactiveLogicalLocation,
              menu);

            if (context == ContextMenuContext.Element)
            {
                // Records whether the base already added items, so a separator is only added when
                // both groups exist.
                bool cutDataAvailable = menu.MenuItems.Count > 0;
                int itemIndex = 0;

                // Point and side editing is offered only when exactly one object is targeted by
                // the menu.
                if(ContextMenuObjects.Count == 1)
                {
                    // hit test the control points
                    Point2D logicalPoint = CoordinateConverter.WorldToPage(this,
                      interactiveLogicalLocation);

                    ElementPoint hitElementPoint = HitTestElementPoint(
                      typeof(PolygonControlPoint),
                      logicalPoint,
                      true) as PolygonControlPoint;
                    if (hitElementPoint != null)
                    {
                        // This parses as (CanBeConverted() && Count > 3) || Count > 4. A polygon
                        // can lose a point when it has at least 4 points and can be converted, or
                        // at least 5 regardless.
                        if (CanBeConverted() &&
                          InternalPolygon.Count > 3 ||
                          InternalPolygon.Count > 4)
                        {
                            // Stored so the click handler, which runs after the menu closes, knows
                            // which point to delete.
                            contextMenuControlPoint = hitElementPoint as
                              PolygonControlPoint;

                            MenuItem deletePointMenuItem = new MenuItem(
                              "Delete point",
                              new EventHandler(
                              OnContextMenuDeleteControlPointItemClicked));
                            menu.MenuItems.Add(itemIndex,
                              deletePointMenuItem);
                            itemIndex++;
                        }
                    }
                    else
                    {
                        Point2D containerPoint =
                          CoordinateConverter.WorldToContainer(this,
                          interactiveLogicalLocation);

                        // Snaps the click onto the outline within the hit pad so the new break
                        // point lies on the side.
                        ConvertToClosestLocationOnGeometryOutline(
                          ref containerPoint,
                          GetDefaultHitTestPadSize());

                        // Undoes the element transform for the stored break location, while the
                        // transformed point is used for the page-space side hit test.
                        containerPoint = GetInvertedPoint(containerPoint);

                        logicalPoint = CoordinateConverter.ContainerToPage(this,
                          GetTransformedPoint(containerPoint));

                        int sideIndex = HitTestSection(
                          logicalPoint,
							GetDefaultHitTestPadSize());
                        if (sideIndex != -1)
                        {
                            contextMenuSideIndex = sideIndex;
                            // Both values are read later by the click handlers; they stay stale if
                            // a later menu open misses every side.
                            contextMenuBreakPointLocation = containerPoint;

                            MenuItem addPointItem = new MenuItem(
                              "Add point",
                              new EventHandler(
                              OnContextMenuAddBreakPointItemClicked));
                            menu.MenuItems.Add(itemIndex, addPointItem);
                            itemIndex++;

                            if (CanBeConverted())
                            {
                                MenuItem deleteSideItem = new MenuItem(
                                  "Delete side",
                                  new EventHandler(
                                  OnContextMenuDeleteSideItemClicked));
                                menu.MenuItems.Add(itemIndex, deleteSideItem);
                                itemIndex++;

                                // Separator between the edit items and the curve conversion items.
                                menu.MenuItems.Add(itemIndex, new MenuItem("-"));
                                itemIndex++;

                                MenuItem sideToCardinalMenuItem = new MenuItem(
                                  "Side to cardinal curve",
                                  new EventHandler(
                                  OnContextMenuSideToCardinalCurveItemClicked));
                                menu.MenuItems.Add(itemIndex,
                                  sideToCardinalMenuItem);
                                itemIndex++;

                                MenuItem sideToBezierMenuItem = new MenuItem(
                                  "Side to Bezier curve",
                                  new EventHandler(
                                  OnContextMenuSideToBezierCurveItemClicked));
                                menu.MenuItems.Add(itemIndex,
                                  sideToBezierMenuItem);
                                itemIndex++;

                                MenuItem sideToArcMenuItem = new MenuItem(
                                  "Side to arc",
                                  new EventHandler(
                                  OnContextMenuSideToArcItemClicked));
                                menu.MenuItems.Add(itemIndex, sideToArcMenuItem);
                                itemIndex ++;
                            }
                        }
                    }
                }

                // itemIndex counts the items this method inserted at the top; the separator splits
                // them from the base items that follow.
                if(cutDataAvailable && itemIndex > 0)
                {
                    menu.MenuItems.Add(itemIndex, new MenuItem("-"));
                }
            }
        }

        /// <summary>
        /// Converts the element (similar to Type.Convert()).
        /// </summary>
        /// <returns>the element converted to a closed figure</returns>
        public override Element ConvertToClosedFigure()
        {
            throw new NotSupportedException("Conversion to closed figure is not supported - element already represents closed figure");
        }

        /// <summary>
        /// Converts the element (similar to Type.Convert()).
        /// </summary>
        /// <returns>the element converted to an open figure</returns>
        public override Element ConvertToOpenFigure()
        {
            // The open figure is built from the polygon's sides; the result is a new element and
            // this one is left unchanged.
            Element result = new ElementLines(InternalPolygon.ToLines());

            // CopyInternalData may overwrite the result's selected-state display, so the converted
            // element's own value is saved and then restored.
            ShowElementAttributes attributes = result.Behavior.ShowInSelectedState;

            Element.CopyInternalData(this, result);

            result.Behavior.ShowInSelectedState = attributes;

            return result;
        }
		
		#endregion // IConversionSource implementation

        #region Serialization

        /// <summary>
        /// Deserializes the data part for the element.
        /// </summary>
        /// <param name="archive">the structured deserialization archive</param>
		[Description("Deserializes the data part for the element.")]
        protected override void DeserializeData(IxdaLio.Serialization.StructuredDeserializationArchive archive)
		{
			// call base implementation
			base.DeserializeData(archive);

			// read the version so future incompatibilities can be handled
			archive.ReadVersion(
			  (byte)1,
			  (byte)0,
			  (byte)0,
			  (byte)0);

			// If the stored object is not a Polygon, polygon becomes null; the hook then skips it,
			// but later InternalPolygon access assumes it is set.
			polygon = archive.ReadObject() as Polygon;

            // Control points must be rebuilt after loading because the Changed handler ignores
            // events while Deserializing.
            UpdatePolygonControlPoints();

            // hook the internal geometry events
            HookInternalGeometryEvents();
		}

        /// <summary>
        /// Serializes the data part for the element.
        /// </summary>
        /// <param name="archive">the structured serialization archive</param>
        [Description("Serializes the data part for the element.")]
        protected override void SerializeData(IxdaLio.Serialization.StructuredSerializationArchive archive)
		{
			// call base implementation
			base.SerializeData(archive);

			// write the version so future incompatibilities can be handled
			archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);

			// serialize internal geometry
			archive.WriteObject(polygon);
		}

        #endregion // Serialization

        #region Public methods

        /// <summary>
        /// Draws the shape for the element.
        /// </summary>
        /// <param name="engine">the render engine to use for drawing</param>
        protected internal override void DrawShape(
          IRenderEngine engine)
        {
            // Fill comes first so the outline is drawn on top of it.
            Rendering.FillGeometryPrimitive(engine, InternalPolygon);
            Rendering.DrawGeometryPrimitive(engine, InternalPolygon);
        }

        /// <summary>
        /// Does clean-up in dispose.
        /// </summary>
        protected override void ExecuteDispose()
        {
            // unhook the events
            UnhookInternalGeometryEvents();

            // Events are unhooked before disposing so disposal cannot call back into this element.
            if (polygon != null)
            {
                // dispose the geometries
                polygon.Dispose();
                polygon = null;
            }

            // free the internal reference
            contextMenuControlPoint = null;

            // do the base element clean-up
            base.ExecuteDispose();
        }

        /// <summary>
        /// Determines if an element has a section that intersects with the specified
        /// coordinates.
        /// </summary>
        /// <param name="point">logical point to test</param>
        /// <returns>hit result</returns>
        /// <remarks>
        /// The function is needed for elements that have no shape information,
        /// like lines or arcs.
        /// </remarks>
        public int HitTestSection(
            Point2D point)
        {
            // MeasurementUnit.Empty is passed to request a hit test with no padding.
            return HitTestSection(point, MeasurementUnit.Empty);
        }

        /// <summary>
        /// Determines if an element has a section that intersects with the specified
        /// coordinates.
        /// </summary>
        /// <param name="point">logical point to test</param>
        /// <param name="padWidth">optional padding width</param>
        /// <returns>hit result</returns>
        /// <remarks>
        /// The function is needed for elements that have no shape information,
        /// like lines or arcs.
        /// </remarks>
        public virtual int HitTestSection(
          Point2D point,
          IMeasurementUnit padWidth)
        {
            // An empty polygon never hits and returns -1.
            if (!InternalPolygon.IsEmpty)
            {
                // perform broad hit test
                if (!HitTest(point, padWidth))
                {
                    return -1;
                }

                // hit-test the shape
                for (int i = 0; i < InternalPolygon.Count; i++)
                {
                  Line
                    sectionLine = InternalPolygon.GetSide(i);
                  IGeometryPrimitive
                    geometry = GetTransformedGeometryPrimitive(sectionLine);

                  if (HitTestGeometryPrimitive(
                    geometry,
                    point,
                    padWidth))
                  {
                    return i;
                  }
                }
            }

            return -1;
        }

        /// <summary>
        /// Hooks the internal geometry events.
        /// </summary>
        private void HookInternalGeometryEvents()
        {
            // A null polygon is possible after deserialization or dispose.
            if(polygon != null)
            {
                polygon.CollectionChanging +=
                  new CollectionChangeEventHandler(
                  OnInternalGeometryCollectionChanging);
                polygon.CollectionChanged +=
                  new CollectionChangeEventHandler(
                  OnInternalGeometryCollectionChanged);
            }
        }

        /// <summary>
        /// Initializes the coordinates after the constructor has been executed.
        /// </summary>
        protected override void InitializeCoordinates()
        {
            // Pads the polygon to at least 3 points by repeating the last point, e.g. one point P
            // gives [P, P, P]. Each Add raises CollectionChanged, which creates a control point
            // for it.
            switch (InternalPolygon.Count)
            {
                case 0:
                    {
                        // initial case

                    } break;
                case 1:
                    {
                        // second case -
                        // add two duplicate coordinates for open polyline or open bezier
                        InternalPolygon.Add(InternalPolygon[0]);
                        InternalPolygon.Add(InternalPolygon[0]);

                    } break;
                case 2:
                    {
                        // second case - 
                        // add a duplicate coordinate for open polyline or open bezier
                        InternalPolygon.Add(InternalPolygon[1]);

                    } break;
                default:
                    {
                        // third case - do nothing

                    } break;
            }
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu Add control point item.
        /// </summary>
        /// <param name="sender">source of the element</param>
        /// <param name="e">Event arguments that provide data for the event</param>
        [Description("Handles the MenuItem Click event for the context menu Add control point item.")]
        private void OnContextMenuAddBreakPointItemClicked(
          object sender,
          EventArgs e)
        {
            PrimitiveElementFunctionality.BreakSide(
              this,
              contextMenuSideIndex,
              contextMenuBreakPointLocation,
              true);
        }


        /// <summary>
        /// Handles the MenuItem Click event for the context menu Delete control point item.
        /// </summary>
        /// <param name="sender">source of the element</param>
        /// <param name="e">Event arguments that provide data for the event</param>
        [Description("Handles the MenuItem Click event for the context menu Delete control point item.")]
        private void OnContextMenuDeleteControlPointItemClicked(
          object sender,
          EventArgs e)
        {
            PrimitiveElementFunctionality.DeletePoint(
              this,
              contextMenuControlPoint.PolygonPointIndex,
              true);
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu Delete side item.
        /// </summary>
        /// <param name="sender">source of the element</param>
        /// <param name="e">Event arguments that provide data for the event</param>
		[Description("Handles the MenuItem Click event for the context menu Delete side item.")]
        private void OnContextMenuDeleteSideItemClicked(
          object sender,
          EventArgs e)
        {
            PrimitiveElementFunctionality.DeleteSide(
              this,
              contextMenuSideIndex,
              true);
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'Side to arc' item.
        /// </summary>
        /// <param name="sender">source of the element</param>
        /// <param name="e">Event arguments that provide data for the event</param>
		[Description("Handles the MenuItem Click event for the context menu 'Side to arc' item.")]
        private void OnContextMenuSideToArcItemClicked(
          object sender,
          EventArgs e)
        {
            PrimitiveElementFunctionality.ConvertToCircularArc(
              this,
              contextMenuSideIndex,
              true);
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'Side to Bezier curve' item.
        /// </summary>
        /// <param name="sender">source of the element</param>
        /// <param name="e">Event arguments that provide data for the event</param>
		[Description("Handles the MenuItem Click event for the context menu 'Side to Bezier curve' item.")]
        private void OnContextMenuSideToBezierCurveItemClicked(
          object sender,
          EventArgs e)
        {
            PrimitiveElementFunctionality.ConvertToBezierCurve(
              this,
              contextMenuSideIndex,
              true);
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'Side to cardinal curve' item.
        /// </summary>
        /// <param name="sender">source of the element</param>
        /// <param name="e">Event arguments that provide data for the event</param>
		[Description("Handles the MenuItem Click event for the context menu 'Side to cardinal curve' item.")]
        private void OnContextMenuSideToCardinalCurveItemClicked(
          object sender,
          EventArgs e)
        {
            PrimitiveElementFunctionality.ConvertToCardinalCurve(
              this,
              contextMenuSideIndex,
              true);
        }

        /// <summary>
        /// Callback indicating that the internal geometry collection has been changed.
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event arguments</param>
        protected virtual void OnInternalGeometryCollectionChanged(
          object sender,
          CollectionChangeEventArgs e)
        {
            // While deserializing, control points are rebuilt in one pass by DeserializeData
            // instead of per event.
            if (!Deserializing)
            {
                switch (e.Action)
                {
                    // Assumes an Add always appends, so the new point's index is Count - 1.
                    case CollectionChangeAction.Add:
                        {
                            // add a new point to the end of the polygon
                            ControlPoints.Add(
                              new PolygonControlPoint(
                              InternalPolygon,
                              InternalPolygon.Count - 1));

                        } break;
                    // Assumes removal from the end: after removal the old last index equals Count,
                    // and the first control point found with that index is dropped.
                    case CollectionChangeAction.Remove:
                        {
                            // remove the item from the end of the polygon
                            for (
                              int index = ControlPoints.Count - 1;
                              index >= 0;
                              index--)
                            {
                                if (ControlPoints[index] is PolygonControlPoint)
                                {
                                    PolygonControlPoint controlPoint =
                                      (PolygonControlPoint)ControlPoints[index];
                            
                                    if (controlPoint.PolygonPointIndex ==
                                      InternalPolygon.Count)
                                    {
                                        ControlPoints.Remove(controlPoint);

                                        break;
                                    }
                                }
                            }
                        } break;
                    // Only a full refresh (null Element) whose point count changed triggers a
                    // rebuild; same-count refreshes keep the existing control points, which track
                    // by index.
                    case CollectionChangeAction.Refresh:
                        {
                            if (e.Element == null)
                            {
                                if (pointsCountBeforeRefresh != InternalPolygon.Count)
                                {
                                    // update the control points
                                    UpdatePolygonControlPoints();
                                }
                            }
                        } break;
                    default:
                        {
                            // Any other action is unexpected and throws, which surfaces the
                            // problem inside the polygon's own change notification.
                            throw new NotSupportedException(
                              string.Format(
                              "Support for CollectionChangeAction.{0} is not implemented",
                              e.Action));
                        }
                 }
             }

            // Change notifications fire even while deserializing, so listeners always see a
            // Changing/Changed pair.
            RaiseSizePositionChangedEvent();
            RaisePropertyChangedEvent("InternalPolygon");
            RaisePropertyChangedEvent("InternalGeometry");
        }

        /// <summary>
        /// Callback indicating that the internal geometry collection is changing.
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event arguments</param>
        protected virtual void OnInternalGeometryCollectionChanging(
          object sender,
          CollectionChangeEventArgs e)
        {
            // Raised in the reverse order of the Changed notifications so the events nest.
            RaisePropertyChangingEvent("InternalGeometry");
            RaisePropertyChangingEvent("InternalPolygon");

            if (!Deserializing)
            {
                if (e.Action == CollectionChangeAction.Refresh)
                {
                    if (e.Element == null)
                    {
                        // Saves the pre-refresh count so the Changed handler can tell whether a
                        // rebuild is needed.
                        pointsCountBeforeRefresh = InternalPolygon.Count;
                    }
                }
            }

            RaiseSizePositionChangingEvent();
        }

        /// <summary>
        /// Unhooks the internal geometry events.
        /// </summary>
        private void UnhookInternalGeometryEvents()
        {
            if (polygon != null)
            {
                // Removing a new delegate instance works because delegate equality compares target
                // and method.
                polygon.CollectionChanging -=
                  new CollectionChangeEventHandler(
                  OnInternalGeometryCollectionChanging);
                polygon.CollectionChanged -=
                  new CollectionChangeEventHandler(
                  OnInternalGeometryCollectionChanged);
            }
        }

        /// <summary>
        /// Updates the control points to match the internal polygon for the element.
        /// </summary>
        protected virtual void UpdatePolygonControlPoints()
        {
            // Set once the first change is made, so the delayed collection event is started at
            // most once and released in finally.
            bool collectionChangesWhilstRemoving = false;
            // Control point events are muted while the list is rebuilt so intermediate states are
            // not treated as user edits.
            UnhookControlPointsEvents();
            try
            {
                int lastIndex = -1;

                // remove item extra points
                for (int index = ControlPoints.Count - 1; index >= 0; index--)
                {

                    if (ControlPoints[index] is PolygonControlPoint)
                    {
                        PolygonControlPoint controlPoint =
                          (PolygonControlPoint)ControlPoints[index];

                        // Control points past the end of the polygon, or all of them when the
                        // polygon is null, are removed.
                        if ((InternalPolygon == null) ||
                            (controlPoint.PolygonPointIndex >= InternalPolygon.Count))
                        {
                            if (!collectionChangesWhilstRemoving)
                            {
                                ControlPoints.DelayCollectionChangedEvent(true, true);
                                collectionChangesWhilstRemoving = true;
                            }
                            ControlPoints.RemoveAt(index);
                        }
                        else
                        {
                            // Surviving points are re-pointed at the current polygon after the
                            // polygon object is replaced.
                            if (controlPoint.Geometry != InternalPolygon)
                            {
                                if (!collectionChangesWhilstRemoving)
                                {
                                    ControlPoints.DelayCollectionChangedEvent(true, true);
                                    collectionChangesWhilstRemoving = true;
                                }
                                controlPoint.Geometry = InternalPolygon;
                            }

                            // Tracks the highest surviving index. New points are added only above
                            // it, so the list is assumed to have no gaps below that index.
                            if (lastIndex < controlPoint.PolygonPointIndex)
                            {
                                lastIndex = controlPoint.PolygonPointIndex;
                            }
                        }
                    }
                }

                // add the new points
                if (InternalPolygon != null)
                {
                    // For example, surviving indices 0..2 with Count 5 add control points for 3
                    // and 4.
                    for (int index = lastIndex + 1; index < InternalPolygon.Count; index++)
                    {
                        if (!collectionChangesWhilstRemoving)
                        {
                            ControlPoints.DelayCollectionChangedEvent(true, true);
                            collectionChangesWhilstRemoving = true;
                        }
                        ControlPoints.Add(new PolygonControlPoint(InternalPolygon, index));
                    }
                }
            }
            finally
            {
                // Releases the delay so one combined change notification fires even if an
                // exception occurred.
                if (collectionChangesWhilstRemoving)
                {
                    ControlPoints.DelayCollectionChangedEvent(false, true);
                }
                HookControlPointsEvents();
            }
        }

        #endregion // Public members
		
		#region Properties

        /// <summary>
        /// Determines a user-friendly name for the element (if the element is not defined elsewhere).
        /// </summary>
        [Browsable(false)]
        public override string FriendlyTypeName
        {
            get
            {
                string result = "Polygon";
                string typename = base.FriendlyTypeName;

                // A subclass with its own friendly name keeps it; only the plain type-name default
                // becomes "Polygon".
                if (typename != this.GetType().Name)
                {
                    result = typename;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets or sets the internal geometry primitive for the element.
        /// </summary>
        [Recordable(false)]
        [Hookable(false)]
        [Browsable(false)]
        protected internal override IGeometryPrimitive InternalGeometry
        {
            get
            {
                return InternalPolygon;
            }
            set
            {
                // A non-Polygon value becomes null and the setter then throws
                // ArgumentNullException.
                InternalPolygon = value as Polygon;
            }
        }

        /// <summary>
        /// Gets or sets the internal polygon for the element.
        /// </summary>
        [Description("Geometry polygon.")]
        [Recordable(true)]
        [Category("Size and location")]
        [MergableProperty(false)]
        [Hookable(true)]
        [RecordingCollapsible(true)]
        protected internal Polygon InternalPolygon
        {
            get
            {
                return polygon;
            }
            set
            {
                // Assigning the same instance does nothing and raises no events.
                if (polygon != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    RaisePropertyChangingEvent("InternalGeometry");
                    RaisePropertyChangingEvent("InternalPolygon");
                    RaiseSizePositionChangingEvent();

                    // Unhooks the old polygon before the swap so its later events no longer reach
                    // this element.
                    UnhookInternalGeometryEvents();

                    Polygon oldPolygon = polygon;
                    polygon = value;

                    UpdatePolygonControlPoints();

                    HookInternalGeometryEvents();

                    if (oldPolygon != null)
                    {
                        // The old polygon is handed for deferred disposal instead of being
                        // disposed now, presumably because undo or recording may still reference
                        // it; it goes to the root unless this element is a proxy.
                        DisposableObjects.AddDisposableObject(
                          (ProxyOwner == null ? Root : (Element)this),
                          oldPolygon,
                          false);
                    }

                    // Cached scaling geometry belongs to the old polygon and would be wrong for
                    // the new one.
                    SavedGeometryForScaling = null;

                    RaiseSizePositionChangedEvent();
                    RaisePropertyChangedEvent("InternalPolygon");
                    RaisePropertyChangedEvent("InternalGeometry");
                }
            }
        }

        /// <summary>
        /// Gets the shape type for the element.
        /// </summary>
		[Browsable(false)]
        public override ElementShapeType ShapeType
        {
            get
            {
                return ElementShapeType.TwoDimensional;
            }
        }

		#endregion // Properties
    }
}
