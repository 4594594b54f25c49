using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;
using System.Windows.Forms;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Design;

namespace IxdaLio.DrariRix
{
    #region Page partial class
    public partial class Page : BaseObject, IElementContainer
    {
        #region Event triggers.
        /// <summary>
        /// Occurs when the horizontal guides collection has been changed.
        /// </summary>
        protected virtual void OnHorizontalGuidesCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            // Loading a file does not mark the part dirty, so a freshly loaded page is not treated
            // as changed.
            if (!(Deserializing))
            {
                needsSerialization["HorizontalGuides"] = true;
            }

            RaisePropertyChangedEvent("HorizontalGuides");
        }

        /// <summary>
        /// Occurs when the horizontal guides collection is changing.
        /// </summary>
        protected virtual void OnHorizontalGuidesCollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            RaisePropertyChangingEvent("HorizontalGuides");
        }

        /// <summary>
        /// Occurs when the horizontal ruler property has changed.
        /// </summary>
        protected virtual void OnHorizontalRulerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(Deserializing))
            {
                needsSerialization["HorizontalRuler"] = true;

                // Only ruler visibility or height changes move the page's bounding rectangle; the
                // property name comparison ignores case.
                if (string.Compare(e.PropertyName, "RenderVisibility", true) == 0 ||
					string.Compare(e.PropertyName, "Height", true) == 0)
                {
                    UpdatePageBoundingRectangle(CalculatePageBoundingRectangle(), System.Drawing.Drawing2D.CombineMode.Replace);
                }
            }

            RaisePropertyChangedEvent("HorizontalRuler");
        }

        /// <summary>
        /// Occurs when the horizontal ruler property is changing.
        /// </summary>
        protected virtual void OnHorizontalRulerPropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChangingEvent("HorizontalRuler");
        }

        /// <summary>
        /// Raises the <see cref="KeyDown"/> event.
        /// </summary>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        protected virtual void OnKeyDown(KeyEventArgs e)
        {
            // Handlers are looked up in the event list by name, so the key must match the one the
            // event's add accessor uses.
            if (this.CanRaiseEvents())
            {
                KeyEventHandler handler = this.Events["KeyDown"] as KeyEventHandler;
                if (handler != null)
                    handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="KeyPress"/> event.
        /// </summary>
        /// <param name="e">The <see cref="KeyPressEventArgs"/> instance containing the event data.</param>
        protected virtual void OnKeyPress(KeyPressEventArgs e)
        {
            if (this.CanRaiseEvents())
            {
                KeyPressEventHandler handler = this.Events["KeyPress"] as KeyPressEventHandler;
                if (handler != null)
                    handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="KeyUp"/> event.
        /// </summary>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        protected virtual void OnKeyUp(KeyEventArgs e)
        {
            if (this.CanRaiseEvents())
            {
                KeyEventHandler handler = this.Events["KeyUp"] as KeyEventHandler;
                if (handler != null)
                    handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the layers collection has been changed.
        /// </summary>
        protected virtual void OnLayersCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            RaisePropertyChangedEvent("Layers");
        }

        /// <summary>
        /// Occurs when the layers collection is changing.
        /// </summary>
        protected virtual void OnLayersCollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            RaisePropertyChangingEvent("Layers");
        }

        /// <summary>
        /// Occurs when the layout engine property has changed.
        /// </summary>
        protected virtual void OnLayoutEnginePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(Deserializing))
            {
                // Each Elements item is cast to Element, so anything else in the collection would
                // throw an InvalidCastException.
                foreach (object slave in Elements)
                {
                    ((Element)slave).ContainerLayoutEnginePropertyChanged(this, e);
                }
            }

            RaisePropertyChangedEvent("LayoutEngine");
        }

        /// <summary>
        /// Occurs when the layout engine property is changing.
        /// </summary>
        protected virtual void OnLayoutEnginePropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            // The page's changing event is raised before the elements are notified; in the changed
            // handler the order is reversed and elements are updated first.
            RaisePropertyChangingEvent("LayoutEngine");
            if (!(Deserializing))
            {
                foreach (object slave in Elements)
                {
                    ((Element)slave).ContainerLayoutEnginePropertyChanging(this, e);
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseDown"/> event.
        /// </summary>
        /// <param name="e">The <see cref="DiagramMouseEventArgs"/> instance containing the event data.</param>
        protected virtual void OnMouseDown(DiagramMouseEventArgs e)
        {
            if (this.CanRaiseEvents())
            {
                DiagramMouseEventHandler handler = this.Events["MouseDown"] as DiagramMouseEventHandler;
                if (handler != null)
                    handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseEnter"/> event.
        /// </summary>
        /// <param name="e">The <see cref="DiagramMouseEventArgs"/> instance containing the event data.</param>
        protected virtual void OnMouseEnter(DiagramMouseEventArgs e)
        {
            if (this.CanRaiseEvents())
            {
                DiagramMouseEventHandler handler = this.Events["MouseEnter"] as DiagramMouseEventHandler;
                if (handler != null)
                    handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseHover"/> event.
        /// </summary>
        /// <param name="e">The <see cref="DiagramMouseEventArgs"/> instance containing the event data.</param>
        protected virtual void OnMouseHover(DiagramMouseEventArgs e)
        {
            if (this.CanRaiseEvents())
            {
                DiagramMouseEventHandler handler = this.Events["MouseHover"] as DiagramMouseEventHandler;
                if (handler != null)
                    handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseLeave"/> event.
        /// </summary>
        /// <param name="e">The <see cref="DiagramMouseEventArgs"/> instance containing the event data.</param>
        protected virtual void OnMouseLeave(DiagramMouseEventArgs e)
        {
            if (this.CanRaiseEvents())
            {
                DiagramMouseEventHandler handler = this.Events["MouseLeave"] as DiagramMouseEventHandler;
                if (handler != null)
                    handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseMove"/> event.
        /// </summary>
        /// <param name="e">The <see cref="DiagramMouseEventArgs"/> instance containing the event data.</param>
        protected virtual void OnMouseMove(DiagramMouseEventArgs e)
        {
            if (this.CanRaiseEvents())
            {
                DiagramMouseEventHandler handler = this.Events["MouseMove"] as DiagramMouseEventHandler;
                if (handler != null)
                    handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseUp"/> event.
        /// </summary>
        /// <param name="e">The <see cref="DiagramMouseEventArgs"/> instance containing the event data.</param>
        protected virtual void OnMouseUp(DiagramMouseEventArgs e)
        {
            if (this.CanRaiseEvents())
            {
                DiagramMouseEventHandler handler = this.Events["MouseUp"] as DiagramMouseEventHandler;
                if (handler != null)
                    handler(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseWheel"/> event.
        /// </summary>
        /// <param name="e">The <see cref="DiagramMouseEventArgs"/> instance containing the event data.</param>
        protected virtual void OnMouseWheel(DiagramMouseEventArgs e)
        {
            if (this.CanRaiseEvents())
            {
                DiagramMouseEventHandler handler = this.Events["MouseWheel"] as DiagramMouseEventHandler;
                if (handler != null)
                    handler(this, e);
            }
        }

        /// <summary>
        /// Occurs when the page size property has changed.
        /// </summary>
        protected virtual void OnPageSizePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(Deserializing))
            {
                needsSerialization["PageSize"] = true;

                if (e.PropertyName == "DisplaySize")
                {
                    // During a bulk update the bounding rectangle and pad-area work is deferred
                    // through flags, so it runs once after the bulk update instead of on every
                    // size change.
                    if (!BulkUpdate)
                    {
                        UpdatePageBoundingRectangle(CalculatePageBoundingRectangle(), System.Drawing.Drawing2D.CombineMode.Replace);

                        this.PageView.NormalizePadArea();
                    }
                    else
                    {
                        needUpdatePageBoundingRectangleAfterBulkUpdate = true;
                        needNormalizePadAreaAfterBulkUpdate = true;
                    }
                }
                else if (e.PropertyName == "Scale")
                {
                    PageFunctionality.ClearCache(new SimpleElementCollection(Elements), true);
                }
                else if (e.PropertyName == "LogicalSize")
                {
                    // Both cached transform directions depend on the logical size and are dropped
                    // together so neither can be used stale.
                    this.Cache.Remove("ContainerToCartesianTransforms");
                    this.Cache.Remove("CartesianToContainerTransforms");
                }

                // Engines are told about a size change only when the logical size really differs
                // from the snapshot, not for every PageSize property notification.
                if (lastUsedPageSize.LogicalSize != this.PageSize.LogicalSize)
                {
                    if (this.routingEngine != null)
                    {
                        this.routingEngine.ContainerSizeChanged();
                    }

                    if (this.layoutEngine != null)
                    {
                        this.layoutEngine.ContainerSizeChanged();
                    }
                }

                // A scale change invalidates the hit-testing grid and every element's
                // scale-dependent state; the cache for Scale notifications was already cleared
                // above.
                if (lastUsedPageSize.Scale != this.PageSize.Scale)
                {
                    if (this.hitTestingGrid != null)
                    {
                        this.hitTestingGrid.PageScaleChanged();
                    }

                    foreach (object slave in Elements)
                    {
                        ((Element)slave).PageScaleChanged();
                    }
                }
            }

            RaisePropertyChangedEvent("PageSize");
        }

        /// <summary>
        /// Occurs when the page size property is changing.
        /// </summary>
        protected virtual void OnPageSizePropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            if (!(Deserializing))
            {
                // Captured before the change so the changed handler can tell which parts actually
                // differ. It is not captured while deserializing, and the changed handler also
                // skips its comparison then, so the two stay in step.
                lastUsedPageSize = this.PageSize.Clone() as PageSize;
            }
            RaisePropertyChangingEvent("PageSize");
        }

        /// <summary>
        /// Occurs when the page view property has changed.
        /// </summary>
        protected virtual void OnPageViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ZoomLevel")
            {
                // The zoom notification goes out before the elements are updated, and it is raised
                // on the page for changes made on its view.
                base.RaisePropertyChangedEvent("ZoomLevel");

                if (!(Deserializing))
                {
                    // Batches the redraws caused by per-element zoom updates; finally makes
                    // EndUpdate run even when an element throws or the early return is taken.
                    BeginUpdate(true, false, false);

                    try
                    {
                        if (this.hitTestingGrid != null)
                        {
                            this.hitTestingGrid.PageZoomLevelChanged();
                        }

                        foreach (object slave in Elements)
                        {
                            ((Element)slave).PageZoomLevelChanged();
                        }

                        // Returns inside try so the finally still runs EndUpdate; the ZoomOption
                        // branch is never reached from here.
                        return;
                    }
                    finally
                    {
                        EndUpdate(true, false, false);
                    }
                }
            }
            else if (e.PropertyName == "ZoomOption")
            {
                base.RaisePropertyChangedEvent("ZoomOption");
            }
        }
       
        /// <summary>
        /// Occurs when the page view property is changing.
        /// </summary>
        protected virtual void OnPageViewPropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ZoomLevel")
            {
                base.RaisePropertyChangingEvent("ZoomLevel");
                
                return;
            }

            if (e.PropertyName == "ZoomOption")
            {
                base.RaisePropertyChangingEvent("ZoomOption");

                return;
            }
        }
        
        /// <summary>
        /// Occurs when a page's property changes.
        /// </summary>
        protected override void OnPropertyChanged(BaseObject source, PropertyChangedEventArgs e)
        {
            if (!Deserializing)
            {
                if (source is Element && ((Element)source).Container == this)
                {
                    if (this.routingEngine != null)
                    {
                        this.routingEngine.ElementPropertyChanged(
                            source as Element,
                            e);
                    }

                    if (this.layoutEngine != null)
                    {
                        this.layoutEngine.ElementPropertyChanged(
                            source as Element,
                            e);
                    }
                }
            }

            base.OnPropertyChanged(source, e);
        }

        /// <summary>
        /// Occurs when an element is removed from the page.
        /// </summary>
        /// <param name="element">The element that was removed.</param>
        protected virtual void OnRemoveElement(Element element)
        {
        }

        /// <summary>
        /// Occurs after a page has been removed from the document.
        /// </summary>
        protected virtual void OnRemoveFromDocument(Document document)
        {
            // Only the active page needs a replacement. Removing the first page moves to index 1,
            // which is the following page only if this page is still in the list; any other page
            // falls back to index 0.
            if (!document.Deserializing && document.ActivePage == this)
            {
                int activePageIndex = document.Pages.IndexOf(this);

                if (activePageIndex == 0)
                {
                    if (document.Pages.Count == 1)
                    {
                        // The last remaining page leaves the document with no active page.
                        document.ActivePage = null;
                    }
                    else
                    {
                        document.ActivePageIndex = activePageIndex + 1;
                    }
                }
                else
                {
                    document.ActivePageIndex = 0;
                }
            }
        }

        /// <summary>
        /// Occurs after a page has been removed from the document, i.e. when the IsSortedChanged event is about to be raised for the page's document.
        /// </summary>
        protected virtual void OnRemoveFromDocumentComplete(Document document)
        {
        }

        /// <summary>
        /// Occurs when the routing engine property has changed.
        /// </summary>
        protected virtual void OnRoutingEnginePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(Deserializing))
            {
                foreach (object slave in Elements)
                {
                    ((Element)slave).ContainerRoutingEnginePropertyChanged(this, e);
                }
            }

            this.RaisePropertyChangedEvent("RoutingEngine");
        }

        /// <summary>
        /// Occurs when the routing engine property is changing.
        /// </summary>
        protected virtual void OnRoutingEnginePropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            // Same order as the layout engine: the page reports changing first, then each element
            // is notified.
            RaisePropertyChangingEvent("RoutingEngine");
            if (!(Deserializing))
            {
                foreach (object slave in Elements)
                {
                    ((Element)slave).ContainerRoutingEnginePropertyChanging(this, e);
                }
            }
        }

        /// <summary>
        /// Occurs when the selected elements collection has been changed.
        /// </summary>
        protected virtual void OnSelectedElementsCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            if (!(Deserializing))
            {
                // A Refresh with no element is raised for bulk changes, such as the delayed event
                // used by SelectElementsByBounds; single adds and removes fall through to the
                // branches below.
                if (e.Action == CollectionChangeAction.Refresh && e.Element == null)
                {
                    int currentCount = SelectedElements.Count;
                    int prevCount = lastSelectedElements.Count;

                    // Switches to threshold mode only when more than one element was added at once
                    // and the total passes SelectedElementThreshold. With a threshold of 10, going
                    // from 3 to 12 selected turns it on, but going from 11 to 12 does not.
                    if ((currentCount - prevCount) > 1 && currentCount > SelectedElementThreshold &&
                        !UseSelectedElementThreshold)
                    {
                        UseSelectedElementThreshold = true;

                        // Elements that were selected before the switch are invalidated when they
                        // show all points, so they repaint in the reduced threshold style.
                        foreach (Element element in lastSelectedElements)
                        {
                            if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.AllPoints) != 0)
                            {
                                element.Invalidate();
                            }
                        }
                    }
                    else if (currentCount == 0)
                    {
                        // Threshold mode stays on until the selection is emptied by a bulk
                        // refresh; removing elements one by one never clears it.
                        UseSelectedElementThreshold = false;
                    }
                }
                else if (e.Action == CollectionChangeAction.Add && SelectedElements.Count > 1 && 
                    SelectedElements.IndexOf((Element)e.Element) == (SelectedElements.Count - 1))
                {
                    SelectedElements[SelectedElements.Count - 2].Invalidate();
                }
                else if (e.Action == CollectionChangeAction.Remove && SelectedElements.Count > 0)
                {
                    // After a removal the new last element is invalidated so it can repaint in the
                    // last-selected style.
                    SelectedElements[SelectedElements.Count - 1].Invalidate();
                }
            }

            // Cleared even while deserializing, so a later changed event without a matching
            // changing event would find null here.
            lastSelectedElements = null;

            RaisePropertyChangedEvent("SelectedElements");
        }

        /// <summary>
        /// Occurs when the selected elements collection is changing.
        /// </summary>
        protected virtual void OnSelectedElementsCollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            RaisePropertyChangingEvent("SelectedElements");
            // Snapshots the selection before the change so the changed handler can compare old and
            // new counts; the changed handler sets this back to null, so it is only valid between
            // a changing and changed pair.
            lastSelectedElements = new SimpleElementCollection(SelectedElements);
        }

        /// <summary>
        /// Occurs when the snapping points collection has been changed.
        /// </summary>
        protected virtual void OnSnappingPointsCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            if (!(Deserializing))
            {
                needsSerialization["SnappingPoints"] = true;
            }

            RaisePropertyChangedEvent("SnappingPoints");
        }

        /// <summary>
        /// Occurs when the snapping points collection is changing.
        /// </summary>
        protected virtual void OnSnappingPointsCollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            RaisePropertyChangingEvent("SnappingPoints");
        }

        /// <summary>
        /// Occurs when the snapping strength collection has been changed.
        /// </summary>
        protected virtual void OnSnappingStrengthCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            if (!(Deserializing))
            {
                needsSerialization["SnappingStrength"] = true;
            }
            RaisePropertyChangedEvent("SnappingStrength");
        }

        /// <summary>
        /// Occurs when the snapping strength collection is changing.
        /// </summary>
        protected virtual void OnSnappingStrengthCollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            RaisePropertyChangingEvent("SnappingStrength");
        }

        /// <summary>
        /// Occurs when the spacing property has changed.
        /// </summary>
        protected virtual void OnSpacingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(Deserializing))
            {
                needsSerialization["Spacing"] = true;

                if (e.PropertyName == "BetweenElements")
                {
                    // Dynamic guides depend on element spacing; the changing handler already
                    // removed them, so they are rebuilt here from the new value.
                    BuildDynamicGuides();
                }

                if (routingEngine != null)
                {
                    routingEngine.ContainerSpacingChanged();
                }

                if (this.layoutEngine != null)
                {
                    this.layoutEngine.ContainerSpacingChanged();
                }

                // A change to connector spacing reroutes only lines that reroute automatically,
                // and only when a routing engine exists.
                if (e.PropertyName ==  "BetweenElementAndConnector" && routingEngine != null)
                {
                    foreach (Element element in this.Elements)
                    {
                        if (element is ElementRoutingLine)
                        {
                            ElementRoutingLine elementRoutingLine = (ElementRoutingLine)element;

                            if (elementRoutingLine.RerouteAutomatically)
                            {
                                elementRoutingLine.Reroute(false);
                            }
                        }
                    }
                }
            }

            RaisePropertyChangedEvent("Spacing");
        }

        /// <summary>
        /// Occurs when the spacing property is changing.
        /// </summary>
        protected virtual void OnSpacingPropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            if (!(Deserializing))
            {
                if (e.PropertyName == "BetweenElements")
                {
                    // Clears guides built with the old spacing; the changed handler rebuilds them
                    // with the new value.
                    RemoveAllDynamicGuides();
                }
            }

            RaisePropertyChangingEvent("Spacing");
        }

        /// <summary>
        /// Occurs when the vertical grid property has changed.
        /// </summary>
        protected virtual void OnVerticalGridPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(Deserializing))
            {
                needsSerialization["VerticalGrid"] = true;
            }

            RaisePropertyChangedEvent("VerticalGrid");
        }

        /// <summary>
        /// Occurs when the vertical grid property is changing.
        /// </summary>
        protected virtual void OnVerticalGridPropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChangingEvent("VerticalGrid");
        }

        /// <summary>
        /// Occurs when the vertical guides collection has been changed.
        /// </summary>
        protected virtual void OnVerticalGuidesCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            if (!(Deserializing))
            {
                needsSerialization["VerticalGuides"] = true;
            }

            RaisePropertyChangedEvent("VerticalGuides");
        }

        /// <summary>
        /// Occurs when the vertical guides collection is changing.
        /// </summary>
        protected virtual void OnVerticalGuidesCollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            RaisePropertyChangingEvent("VerticalGuides");
        }

        /// <summary>
        /// Occurs when the vertical ruler property has changed.
        /// </summary>
        protected virtual void OnVerticalRulerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(Deserializing))
            {
                needsSerialization["VerticalRuler"] = true;

                // Same rule as the horizontal ruler: only visibility or height changes require a
                // new bounding rectangle.
                if (string.Compare(e.PropertyName, "RenderVisibility", true) == 0 ||
					string.Compare(e.PropertyName, "Height", true) == 0)
                {
                    UpdatePageBoundingRectangle(CalculatePageBoundingRectangle(), System.Drawing.Drawing2D.CombineMode.Replace);
                }
            }

            RaisePropertyChangedEvent("VerticalRuler");
        }

        /// <summary>
        /// Occurs when the vertical ruler property is changing.
        /// </summary>
        protected virtual void OnVerticalRulerPropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChangingEvent("VerticalRuler");
        }

		#endregion

        #region Page to world conversion.
        /// <summary>
        /// Converts a geometry primitive from page coordinates to world coordinates.
        /// </summary>
        /// <param name="primitive">The primitive to convert.</param>
        public IGeometryPrimitive PageToWorld(IGeometryPrimitive primitive)
        {
            // At scale 1 the original primitive is returned, not a copy, so callers must not
            // change it; otherwise a scaled clone is returned.
            if (this.PageSize.Scale.Value != 1.0)
            {
                // World size is the page size times the inverted scale. With a scale of 0.5, the
                // factor is 2, so a 10-unit page line becomes 20 world units.
                float factor = (float)this.PageSize.Scale.Invert().Value;
                IGeometryPrimitive scaledPrimitive = (IGeometryPrimitive)primitive.Clone();
                // Scaling is about the origin, so positions scale along with sizes.
                scaledPrimitive.Scale(factor, factor, Point2D.Empty);
                return scaledPrimitive;
            }

            return primitive;
        }

        /// <summary>
        /// Converts a point from page coordinates to world coordinates.
        /// </summary>
        /// <param name="point">The point to convert.</param>
        public Point2D PageToWorld(Point2D point)
        {
            return this.PageSize.Scale.ScaledToOriginal(point);
        }

        /// <summary>
        /// Converts an array of points from page coordinates to world coordinates.
        /// </summary>
        /// <param name="points">The points to convert.</param>
        public Point2D[] PageToWorld(Point2D[] points)
        {
            if (points == null)
            {
                throw new ArgumentNullException("points");
            }

            // At scale 1 the input array itself is returned, so changing the result changes the
            // caller's array.
            if (this.PageSize.Scale.Value == 1.0)
            {
                return points;
            }

            Point2D[] worldPoints = new Point2D[points.Length];

            for (int i = 0; i < points.Length; i++)
            {
                worldPoints[i] = this.PageSize.Scale.ScaledToOriginal(points[i]);
            }

            return worldPoints;
        }

        /// <summary>
        /// Converts a rectangle from page coordinates to world coordinates.
        /// </summary>
        /// <param name="rect">The rectangle to convert.</param>
        public Rectangle2D PageToWorld(Rectangle2D rect)
        {
            return this.PageSize.Scale.ScaledToOriginal(rect);
        }

        /// <summary>
        /// Converts a size from page coordinates to world coordinates.
        /// </summary>
        /// <param name="size">The size to convert.</param>
        public Size2D PageToWorld(Size2D size)
        {
            return this.PageSize.Scale.ScaledToOriginal(size);
        }

        /// <summary>
        /// Converts a measurement value from page coordinates to world coordinates.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        public IMeasurementUnit PageToWorld(IMeasurementUnit value)
        {
            return this.PageSize.Scale.ScaledToOriginal(value);
        }

        /// <summary>
        /// Converts a measurement value from page coordinates to world coordinates.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        public MeasurementUnit PageToWorld(MeasurementUnit value)
        {
            return this.PageSize.Scale.ScaledToOriginal(value);
        }
        #endregion

        #region Event raisers.
        /// <summary>
        /// Raises the <see cref="Activated"/> event.
        /// </summary>
        public void RaiseActivatedEvent()
        {
            RaiseActivatedEvent(true);
        }

        /// <summary>
        /// Raises the <see cref="Activated"/> event.
        /// </summary>
        public void RaiseActivatedEvent(bool bubbleEvent)
        {
            this.OnActivated(EventArgs.Empty);

            // The local handler always runs; bubbling to containers happens only when requested
            // and when events can be raised.
            if (bubbleEvent && this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "Activated", EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="Activating"/> event.
        /// </summary>
        public void RaiseActivatingEvent()
        {
            RaiseActivatingEvent(true);
        }

        /// <summary>
        /// Raises the <see cref="Activating"/> event.
        /// </summary>
        public void RaiseActivatingEvent(bool bubbleEvent)
        {
            this.OnActivating(EventArgs.Empty);

            if (bubbleEvent && this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "Activating", EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="Click"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DiagramMouseEventArgs"/> object.</param>
        public void RaiseClickEvent(DiagramMouseEventArgs e)
        {
            this.OnClick(e);

            if (this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "Click", e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ContextMenuFilter"/> event for all page context menus.
        /// </summary>
        /// <param name="menuOwner">The menu owner</param>
        /// <param name="activeObjects">The active objects (can be <see cref="Document"/>, <see cref="Diagram"/> or <see cref="Element"/> objects).</param>
        /// <param name="context">The context menu context.</param>
        /// <param name="interactiveLogicalLocation">The last logical position of mouse.</param>
        /// <param name="menu">The context menu</param>
        [Description("Raises the ContextMenuFilter event for all page context menus.")]
        private static void RaiseContextMenuFilter(Page menuOwner, IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
        {
            if (ContextMenuFilter != null)
            {
                // The static event is shared by all pages, so the host instance id in the
                // arguments tells handlers which host the menu belongs to.
                ContextMenuFilter(menuOwner, new ContextMenuFilterArgs(menuOwner.DiagramHostInstanceId, activeObjects, context, interactiveLogicalLocation, menu));
            }
        }

        /// <summary>
        /// Raises the <see cref="Deactivated"/> event.
        /// </summary>
        public void RaiseDeactivatedEvent()
        {
            RaiseDeactivatedEvent(true);
        }

        /// <summary>
        /// Raises the <see cref="Deactivated"/> event.
        /// </summary>
        public void RaiseDeactivatedEvent(bool bubbleEvent)
        {
            this.OnDeactivated(EventArgs.Empty);

            if (bubbleEvent && this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "Deactivated", EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="Deactivating"/> event.
        /// </summary>
        public void RaiseDeactivatingEvent()
        {
            RaiseDeactivatingEvent(true);
        }

        /// <summary>
        /// Raises the <see cref="Deactivating"/> event.
        /// </summary>
        public void RaiseDeactivatingEvent(bool bubbleEvent)
        {
            this.OnDeactivating(EventArgs.Empty);

            if (bubbleEvent && this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "Deactivating", EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="DoubleClick"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DiagramMouseEventArgs"/> object.</param>
        public void RaiseDoubleClickEvent(DiagramMouseEventArgs e)
        {
            this.OnDoubleClick(e);

            if (this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "DoubleClick", e);
            }
        }

        /// <summary>
        /// Raises the <see cref="DragDrop"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DiagramDragEventArgs"/> object.</param>
        public void RaiseDragDropEvent(DiagramDragEventArgs e)
        {
            this.OnDragDrop(e);
        }

        /// <summary>
        /// Raises the <see cref="DragEnter"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DiagramDragEventArgs"/> object.</param>
        public void RaiseDragEnterEvent(DiagramDragEventArgs e)
        {
            this.OnDragEnter(e);
        }

        /// <summary>
        /// Raises the <see cref="DragLeave"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DiagramDragEventArgs"/> object.</param>
        public void RaiseDragLeaveEvent(DiagramDragEventArgs e)
        {
            this.OnDragLeave(e);
        }

        /// <summary>
        /// Raises the <see cref="DragOver"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DiagramDragEventArgs"/> object.</param>
        public void RaiseDragOverEvent(DiagramDragEventArgs e)
        {
            this.OnDragOver(e);
        }

        /// <summary>
        /// Raises the <see cref="DrawBackgroundComplete"/> event.
        /// </summary>
        protected void RaiseDrawBackgroundCompleteEvent(IRenderEngine engine)
        {
            RenderEventArgs e = new RenderEventArgs(engine);

            this.OnDrawBackgroundComplete(e);
        }

        /// <summary>
        /// Raises the <see cref="DrawGridlinesComplete"/> event.
        /// </summary>
        protected void RaiseDrawGridlinesCompleteEvent(IRenderEngine engine)
        {
            RenderEventArgs e = new RenderEventArgs(engine);

            this.OnDrawGridlinesComplete(e);
        }

        /// <summary>
        /// Raises the <see cref="DrawGuidesComplete"/> event.
        /// </summary>
        protected void RaiseDrawGuidesCompleteEvent(IRenderEngine engine)
        {
            RenderEventArgs e = new RenderEventArgs(engine);

            this.OnDrawGuidesComplete(e);
        }

        /// <summary>
        /// Raises the <see cref="DrawHorizontalRulerComplete"/> event.
        /// </summary>
        protected void RaiseDrawHorizontalRulerCompleteEvent(IRenderEngine engine)
        {
            RenderEventArgs e = new RenderEventArgs(engine);

            this.OnDrawHorizontalRulerComplete(e);
        }

        /// <summary>
        /// Raises the <see cref="DrawingBackground"/> event.
        /// </summary>
        protected void RaiseDrawingBackgroundEvent(IRenderEngine engine)
        {
            RenderEventArgs e = new RenderEventArgs(engine);

            this.OnDrawingBackground(e);
        }

        /// <summary>
        /// Raises the <see cref="DrawingGridlines"/> event.
        /// </summary>
        protected void RaiseDrawingGridlinesEvent(IRenderEngine engine)
        {
            RenderEventArgs e = new RenderEventArgs(engine);

            this.OnDrawingGridlines(e);
        }

        /// <summary>
        /// Raises the <see cref="DrawingGuides"/> event.
        /// </summary>
        protected void RaiseDrawingGuidesEvent(IRenderEngine engine)
        {
            RenderEventArgs e = new RenderEventArgs(engine);

            this.OnDrawingGuides(e);
        }

        /// <summary>
        /// Raises the <see cref="DrawingHorizontalRuler"/> event.
        /// </summary>
        protected void RaiseDrawingHorizontalRulerEvent(IRenderEngine engine)
        {
            RenderEventArgs e = new RenderEventArgs(engine);

            this.OnDrawingHorizontalRuler(e);
        }

        /// <summary>
        /// Raises the <see cref="DrawingRulersCrossbarBox"/> event.
        /// </summary>
        protected void RaiseDrawingRulersCrossbarBoxEvent(IRenderEngine engine)
        {
            RenderEventArgs e = new RenderEventArgs(engine);

            this.OnDrawingRulersCrossbarBox(e);
        }

        /// <summary>
        /// Raises the <see cref="DrawingVerticalRuler"/> event.
        /// </summary>
        protected void RaiseDrawingVerticalRulerEvent(IRenderEngine engine)
        {
            RenderEventArgs e = new RenderEventArgs(engine);

            this.OnDrawingVerticalRuler(e);
        }

        /// <summary>
        /// Raises the <see cref="DrawRulersCrossbarBoxComplete"/> event.
        /// </summary>
        protected void RaiseDrawRulersCrossbarBoxCompleteEvent(IRenderEngine engine)
        {
            RenderEventArgs e = new RenderEventArgs(engine);

            this.OnDrawRulersCrossbarBoxComplete(e);
        }

        /// <summary>
        /// Raises the <see cref="DrawVerticalRulerComplete"/> event.
        /// </summary>
        protected void RaiseDrawVerticalRulerCompleteEvent(IRenderEngine engine)
        {
            RenderEventArgs e = new RenderEventArgs(engine);

            this.OnDrawVerticalRulerComplete(e);
        }

        /// <summary>
        /// Raises the <see cref="KeyDown"/> event.
        /// </summary>
        /// <param name="e">A <see cref="KeyEventArgs"/> object.</param>
        public void RaiseKeyDownEvent(KeyEventArgs e)
        {
            this.OnKeyDown(e);

            if (this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "KeyDown", e);
            }
        }

        /// <summary>
        /// Raises the <see cref="KeyPress"/> event.
        /// </summary>
        /// <param name="e">A <see cref="KeyPressEventArgs"/> object.</param>
        public void RaiseKeyPressEvent(KeyPressEventArgs e)
        {
            this.OnKeyPress(e);

            if (this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "KeyPress", e);
            }
        }

        /// <summary>
        /// Raises the <see cref="KeyUp"/> event.
        /// </summary>
        /// <param name="e">A <see cref="KeyEventArgs"/> object.</param>
        public void RaiseKeyUpEvent(KeyEventArgs e)
        {
            this.OnKeyUp(e);

            if (this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "KeyUp", e);
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseDown"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DiagramMouseEventArgs"/> object.</param>
        public void RaiseMouseDownEvent(DiagramMouseEventArgs e)
        {
            this.OnMouseDown(e);

            if (this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "MouseDown", e);
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseEnter"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DiagramMouseEventArgs"/> object.</param>
        public void RaiseMouseEnterEvent(DiagramMouseEventArgs e)
        {
            this.OnMouseEnter(e);

            if (this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "MouseEnter", e);
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseHover"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DiagramMouseEventArgs"/> object.</param>
        public void RaiseMouseHoverEvent(DiagramMouseEventArgs e)
        {
            this.OnMouseHover(e);

            if (this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "MouseHover", e);
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseLeave"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DiagramMouseEventArgs"/> object.</param>
        public void RaiseMouseLeaveEvent(DiagramMouseEventArgs e)
        {
            this.OnMouseLeave(e);

            if (this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "MouseLeave", e);
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseMove"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DiagramMouseEventArgs"/> object.</param>
        public void RaiseMouseMoveEvent(DiagramMouseEventArgs e)
        {
            this.OnMouseMove(e);

            if (this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "MouseMove", e);
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseUp"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DiagramMouseEventArgs"/> object.</param>
        public void RaiseMouseUpEvent(DiagramMouseEventArgs e)
        {
            this.OnMouseUp(e);

            if (this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "MouseUp", e);
            }
        }

        /// <summary>
        /// Raises the <see cref="MouseWheel"/> event.
        /// </summary>
        /// <param name="e">A <see cref="DiagramMouseEventArgs"/> object.</param>
        public void RaiseMouseWheelEvent(DiagramMouseEventArgs e)
        {
            this.OnMouseWheel(e);

            if (this.CanRaiseEvents())
            {
                this.BubbleEvent(this, "MouseWheel", e);
            }
        }
        #endregion

        /// <summary>
        /// Refreshes element selections for the page by fixing various inconsistencies.
        /// </summary>
        protected virtual void RefreshElementSelections()
        {
            // Remove invalid selected elements.
            int i = 0;

            // Indexes by position rather than foreach because items are removed while walking; i
            // only advances when the current item stays, so the element that slides into slot i
            // after a removal is checked next.
            while (i < this.SelectedElements.Count)
            {
                if (this.SelectedElements[i].Page != this)
                {
                    // Removing raises the selection changing and changed handlers for each stale
                    // element, so each removal refreshes the previous-selection snapshot and may
                    // invalidate the last remaining selected element.
                    this.SelectedElements.Remove(this.SelectedElements[i]);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Removes all dynamic guides.
        /// </summary>
        protected void RemoveAllDynamicGuides()
        {
            this.HorizontalDynamicGuides.Clear();
            this.VerticalDynamicGuides.Clear();
        }

        /// <summary>
        /// Removes an element from a location of a guide.
        /// </summary>
        /// <param name="guides"></param>
        /// <param name="element"></param>
        /// <param name="location"></param>
        protected void RemoveDynamicGuide(GuideCollection guides, Element element, MeasurementUnit location)
        {
            // Indexes the guide collection by exact location, so the value must match the one used
            // when the guide was added.
            DynamicGuide dynamicGuide = guides[location] as DynamicGuide;

            if (dynamicGuide != null)
            {
                // When RemoveElement reports false, the guide itself is removed from the
                // collection. A missing guide, or one of another type, is ignored.
                if (!dynamicGuide.RemoveElement(element))
                {
                    guides.Remove(dynamicGuide);
                }
            }
        }

        /// <summary>
        /// Removes the element from every dynamic guide that is defined for it.
        /// </summary>
        /// <param name="element">The element to remove from its dynamic guides.</param>
        protected internal void RemoveDynamicGuides(Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // The guides are found by the element they hold, so those that AddDynamicGuides put at
            // its connection points are all left, whatever their locations. A guide that holds no
            // element any more is removed, as in RemoveDynamicGuide.
            foreach (GuideCollection guides in new GuideCollection[] { HorizontalDynamicGuides, VerticalDynamicGuides })
            {
                for (int i = guides.Count - 1; i >= 0; i--)
                {
                    DynamicGuide dynamicGuide = guides[i] as DynamicGuide;

                    if (dynamicGuide != null && dynamicGuide.DefinedForElement(element) && !dynamicGuide.RemoveElement(element))
                    {
                        guides.Remove(dynamicGuide);
                    }
                }
            }
        }

        /// <summary>
        /// Occurs before a page is removed from a document.
        /// </summary>
        internal void RemoveFromDocument(Document document)
        {
            // The Document property events and the reference reset are skipped while
            // documentBeingChanged is set, so that outer operation keeps ownership of the document
            // field and its notifications.
            if (!documentBeingChanged)
            {
            	RaisePropertyChangingEvent("Document");
            	RaiseHierarchyChangingEvent();
            }

			// Runs before the document reference is cleared, so overrides can still reach the
			// document through this.document.
			OnRemoveFromDocument(document);

			if (!documentBeingChanged)
			{
            	this.document = null;
			}
        }

        /// <summary>
        /// Occurs after a page has been removed from a document, i.e. when the IsSortedChanged event of the document is about to be raised.
        /// </summary>
        internal void RemoveFromDocumentComplete(Document document)
        {
			OnRemoveFromDocumentComplete(document);

			// The changed events mirror the changing events in RemoveFromDocument, in reverse
			// order: hierarchy first, then Document.
			if (!documentBeingChanged)
			{
            	RaiseHierarchyChangedEvent();
            	RaisePropertyChangedEvent("Document");
			}
        }

        /// <summary>
        /// Helps to paint the page along with entire child connector hierarchy. 
        /// </summary>
        /// <param name="engine">A <see cref="IRenderEngine"/> which implements the drawing method.</param>
        public override void Render(IRenderEngine engine)
        {
            // Rendering holds SyncObject so the page is not changed mid-draw by code that takes
            // the same lock.
            lock (SyncObject)
            {
                engine.OnStartRendering(this);

                // Drawing order sets the layering: background, grid and guides under the contents,
                // rulers on top.
                DrawBackground(engine);

                DrawGridlines(engine);

                DrawGuides(engine);

                DrawContents(engine);

                DrawRulers(engine);

                engine.OnFinishRendering(this);
            }
        }

        /// <summary>
        /// Selects multiple elements that are within a given bounds. If two or more elements are
        /// found, <see cref="AllowMultipleElementSelections"/> property determines
        /// whether all found elements or only the first element will be selected.
        /// </summary>
        /// <param name="bounds">A <see cref="Rectangle2D"/> value indicating the bounds of the
        /// entire selection area. Default uses page coordinate system.</param>
        public void SelectElementsByBounds(Rectangle2D bounds)
        {
            SelectElementsByBounds(bounds, true);
        }

        /// <summary>
        /// Selects multiple elements that are within a given bounds. If two or more elements are
        /// found, <see cref="AllowMultipleElementSelections"/> property determines
        /// whether all found elements or only the first element will be selected.
        /// </summary>
        /// <param name="bounds">A <see cref="Rectangle2D"/> value indicating the bounds of the
        /// entire selection area. Default uses page coordinate system.</param>
        /// <param name="onlyVisible">If true, only visible <see cref="Element"/>s are considered for
        /// selecting.</param>
        public void SelectElementsByBounds(Rectangle2D bounds, bool onlyVisible)
        {
            // Select all controls in the controls collection.
            SimpleElementCollection elementsToSelect = new SimpleElementCollection();

            // Determine elements for hit testing.
            IList elements = Elements;
            bool useOnlyVisible = onlyVisible;

            // The hit-testing grid already returns only visible candidates in the bounds, so the
            // per-element visibility check is turned off for its results.
            if (onlyVisible && HitTestingGrid != null)
            {
                elements = HitTestingGrid.GetElementsForHitTesting(bounds);
                useOnlyVisible = false;
            }

            // Loop through all elements in reversed z-order.
            for (int i = elements.Count - 1; i >= 0; i--)
            {
                Element element = (Element)elements[i];

                // Skip if element is invisible.
                if (useOnlyVisible &&
                    !element.Visible)
                {
                    continue;
                }

                // Skip element if it is already selected or cannot be selected.
                if (element.Selected ||
                    !element.CanSelect())
                {
                    continue;
                }

                // Check the location of the element. Ignore a rotation.
                Rectangle2D elementBounds = WorldToPage(element.Bounds);

                // Check if entire control is inside the selection rectangle.
                if (bounds.Contains(elementBounds))
                {
                    elementsToSelect.Add(element);

                    if (!AllowMultipleElementSelections)
                    {
                        break;
                    }
                }
            }

            // Select elements that are inside the selection bounds.
            if (elementsToSelect.Count > 0)
            {
                // For more than one element, the changed notification is delayed into a single
                // event, which then reaches the threshold logic as a bulk refresh.
                bool needBulkDisplayUpdate = (elementsToSelect.Count > 1);

                if (needBulkDisplayUpdate)
                {
                    SelectedElements.DelayCollectionChangedEvent(true, true);
                }

                try
                {
                    SelectedElements.AddRange(elementsToSelect);
                }
                finally
                {
                    // The delay is always lifted, even if AddRange throws, so the selection
                    // collection never stays muted.
                    if (needBulkDisplayUpdate)
                    {
                        SelectedElements.DelayCollectionChangedEvent(false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Serializes the object's dirty parts using the given archive.
        /// </summary>
        [Description("Serializes the object's dirty parts using the given archive.")]
        public override void Serialize(IxdaLio.Serialization.StructuredSerializationArchive archive)
        {
            base.Serialize(archive);

            Serialization.DocumentFile file = null;

            try
            {
                // The Collections part is written only when bit 2 of DirtyParts is set or
                // serialization is forced; the bit is cleared after a successful write.
                if ((DirtyParts & 2) == 2 ||
                    archive.Context.SerializationStorage.ForceSerialization)
                {
                    // The old Collections file is deleted before a new one is created, so the part
                    // is replaced and not appended to.
                    if (archive.Context.ObjectInfoFile.Parent.ContainsFile("Collections"))
                    {
                        archive.Context.ObjectInfoFile.Parent.RemoveFile("Collections");
                    }

                    Serialization.DocumentFolder folder = archive.Context.ObjectInfoFile.Parent;
                    file = folder.CreateFile("Collections");
                    folder.Flush();

                    Serialization.StructuredSerializationArchive args = new Serialization.StructuredSerializationArchive(file.Stream, archive.Context);

                    SerializeCollections(args);

                    DirtyParts = DirtyParts & ~2;
                }
            }
            finally
            {
                // The file is closed even when writing the collections fails; in that case the
                // dirty bit stays set, so the next save tries again.
                if (file != null)
                {
                    file.Close();
                }
            }
        }

        /// <summary>
        /// Serializes the collections part for the page.
        /// </summary>
        [Description("Serializes the collections part for the page.")]
        protected virtual void SerializeCollections(IxdaLio.Serialization.StructuredSerializationArchive archive)
        {
            // The order written after this version marker (routing engine, elements, layers,
            // active layers, layout engine) is the order the reader must follow.
            archive.WriteVersion(1, 0, 0, 2);

            archive.WriteObject(routingEngine);

            archive.WriteObject(elements);
            archive.WriteObject(layers);
            archive.WriteObject(activeLayers);

            archive.WriteObject(layoutEngine);
        }
    }
    #endregion
}
