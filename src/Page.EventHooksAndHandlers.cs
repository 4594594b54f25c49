using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix {
    #region Public Class Page

    /// <summary>
    /// Represents a <see cref="BaseObject"/> that stores a collection of <see cref="Element"/> instances
    /// and provides properties for setting instance-level size, measurement unit, and style attributes.
    /// </summary>
    public partial class Page : BaseObject, IElementContainer
    {
        /// <summary>
        /// Returns the child collection of the specified type at the specified index.
        /// </summary>
        /// <param name="index">Index of the child; must be 0.</param>
        /// <param name="type">Type of the child collection.</param>
        public override BaseObject GetChild (int index, Type type) {
            // Subclasses of the collection type are accepted too, so derived collection types
            // resolve to the same single child.
            if ( type.Equals(typeof(ContainerElementCollection)) || type.IsSubclassOf(typeof(ContainerElementCollection)) ) {
                // There is exactly one elements collection, so only index 0 is valid.
                if ( index != 0 ) {
                    throw new ArgumentOutOfRangeException("index", index, "Only one child object of ContainerElementCollection type. 'index' must be 0");
                }

                return Elements;
            }

            if ( type.Equals(typeof(PageLayerCollection)) || type.IsSubclassOf(typeof(PageLayerCollection)) ) {
                if ( index != 0 ) {
                    throw new ArgumentOutOfRangeException("index", index, "Only one child object of PageLayerCollection type. 'index' must be 0");
                }

                return Layers;
            }

            // Any type other than the two collection types is rejected, so callers must ask for
            // one of the types from GetSupportedChildType.
            throw new ArgumentOutOfRangeException("type", type, "Specified type does not match supported types for children objects");
        }

        /// <summary>
        /// Returns the number of child objects of the specified type.
        /// </summary>
        /// <param name="type">Type of the child collection.</param>
        public override int GetChildCount (Type type) {
            // Both supported child types have exactly one instance, so the count is 1 for either
            // of them.
            bool isElements = type.Equals(typeof(ContainerElementCollection)) || type.IsSubclassOf(typeof(ContainerElementCollection));
            bool isLayers = type.Equals(typeof(PageLayerCollection)) || type.IsSubclassOf(typeof(PageLayerCollection));

            if ( !isElements && !isLayers ) {
                throw new ArgumentOutOfRangeException("type", type, "Specified type does not match supported types for children objects");
            }

            return 1;
        }

        /// <summary>
        /// Returns the clipping data of this page.
        /// </summary>
        public virtual PageClippingData GetClippingData () {
            return new PageClippingData(this);
        }

        /// <summary>
        /// Returns the elements that lie within the specified bounds.
        /// </summary>
        /// <param name="bounds">Bounds in page coordinates.</param>
        /// <param name="partialOK">Whether elements that only intersect the bounds are included.</param>
        public SimpleElementCollection GetElementsByBounds (Rectangle2D bounds, bool partialOK) {
            SimpleElementCollection result = new SimpleElementCollection();

            IList list = Elements;
            if ( HitTestingGrid != null ) {
                list = HitTestingGrid.GetElementsForHitTesting(bounds);
            }

            // When a hit-testing grid exists, only its candidates near the bounds are scanned
            // instead of every element; the grid result is expected to be a superset of the
            // matches.
            for ( int i = 0; i < list.Count; i++ ) {
                Element element = (Element)list[i];
                // Element bounds are in world coordinates, so they are converted to page
                // coordinates before being compared with the page-space bounds argument.
                Rectangle2D elementBounds = WorldToPage(element.Bounds);

                // Full containment always qualifies; intersection alone qualifies only when
                // partialOK is true. For bounds (0,0,10,10) and an element at (5,5,10,10), the
                // element is returned only with partialOK.
                if ( (partialOK && bounds.IntersectsWith(elementBounds)) || bounds.Contains(elementBounds) ) {
                    result.Add(element);
                }
            }

            return result;
        }

        protected internal override PropertyDescriptorCollection GetProperties (ITypeDescriptorContext context, Attribute[] filter) {
            ArrayList properties = new ArrayList(base.GetProperties(context, filter));

            // The loop runs backwards so that RemoveAt does not shift the indexes still to be
            // visited.
            for ( int i = properties.Count - 1; i >= 0; i-- ) {
                PropertyDescriptor property = properties[i] as PropertyDescriptor;
                bool remove = false;

                // LayoutEngine is hidden from the property grid when there is no engine or when
                // the engine has no properties passing the filter, so no empty expandable node is
                // shown.
                if ( property.Name == "LayoutEngine" ) {
                    remove = LayoutEngine == null || TypeDescriptor.GetProperties(LayoutEngine, filter).Count == 0;
                }
                else if ( property.Name == "RoutingEngine" ) {
                    remove = RoutingEngine == null || TypeDescriptor.GetProperties(RoutingEngine, filter).Count == 0;
                }

                if ( remove ) {
                    properties.RemoveAt(i);
                }
            }

            return new PropertyDescriptorCollection((PropertyDescriptor[])properties.ToArray(typeof(PropertyDescriptor)));
        }

        /// <summary>
        /// Returns the minor tick interval of the ruler with the specified orientation at 100% zoom.
        /// </summary>
        /// <param name="orientation">Orientation of the ruler.</param>
        public MeasurementUnit GetRulerGridUnit (Orientation orientation) {
            // Any orientation other than Vertical selects the horizontal ruler.
            Ruler ruler = orientation == Orientation.Vertical ? VerticalRuler : HorizontalRuler;
            // The interval is always taken at 100% zoom, so the grid unit does not change with the
            // current view zoom, but it does follow the page scale.
            return ruler.GetMinorTickInterval(new ZoomLevel(PredefinedZoomValue.Zoom_100), PageSize.Scale);
        }

        /// <summary>
        /// Returns the supported child type at the specified index.
        /// </summary>
        /// <param name="index">Index of the child type; 0 or 1.</param>
        public override Type GetSupportedChildType (int index) {
            // The index order here, with elements at 0 and layers at 1, has to match
            // GetSupportedChildTypeCount.
            switch ( index ) {
                case 0:
                    return typeof(ContainerElementCollection);
                case 1:
                    return typeof(PageLayerCollection);
                default:
                    throw new ArgumentOutOfRangeException("index", index, "Only 2 child types are supported. 'index' must be either 0 or 1");
            }
        }

        /// <summary>
        /// Returns the number of supported child types.
        /// </summary>
        public override int GetSupportedChildTypeCount () {
            return 2;
        }

        /// <summary>
        /// Returns the first element under the specified point.
        /// </summary>
        /// <param name="point">Point to test.</param>
        public Element HitTestContainedElement (Point2D point) {
            // MeasurementUnit.Empty means no padding, so only an exact hit counts.
            return HitTestContainedElement(point, MeasurementUnit.Empty);
        }

        /// <summary>
        /// Returns the first element under the specified point, using the specified padding.
        /// </summary>
        /// <param name="point">Point to test.</param>
        /// <param name="padWidth">Padding around the elements.</param>
        public virtual Element HitTestContainedElement (Point2D point, IMeasurementUnit padWidth) {
            ICollection candidates = Elements;
            bool checkVisibility = true;

            // The grid path turns the visibility check off, so the grid is relied on to return
            // only elements that may be hit; the plain Elements path checks Visible itself.
            if ( HitTestingGrid != null ) {
                candidates = HitTestingGrid.GetElementsForHitTesting(point, padWidth);
                checkVisibility = false;
            }

            // The first match in collection order wins, so the order of Elements (or of the grid
            // candidates) decides which overlapping element is returned.
            foreach ( Element element in candidates ) {
                if ( (!checkVisibility || element.Visible) && element.HitTest(point, padWidth) ) {
                    return element;
                }
            }

            // Null means no element lies under the point, padding included.
            return null;
        }

        protected void HookActiveLayersEvents () {
            if ( activeLayers != null ) {
                activeLayers.CollectionChanging += new CollectionChangeEventHandler(OnActiveLayersCollectionChanging);
                activeLayers.CollectionChanged += new CollectionChangeEventHandler(OnActiveLayersCollectionChanged);
            }
        }

        protected void HookBackgroundEvents () {
            if ( background != null ) {
                background.PropertyChanging += new PropertyChangedEventHandler(OnBackgroundPropertyChanging);
                background.PropertyChanged += new PropertyChangedEventHandler(OnBackgroundPropertyChanged);
            }
        }


        protected void HookBorderEvents () {
            if ( border != null ) {
                border.PropertyChanging += new PropertyChangedEventHandler(OnBorderPropertyChanging);
                border.PropertyChanged += new PropertyChangedEventHandler(OnBorderPropertyChanged);
            }
        }

        protected void HookElementsEvents () {
            if ( elements != null ) {
                elements.CollectionChanging += new CollectionChangeEventHandler(OnElementsCollectionChanging);
                elements.CollectionChanged += new CollectionChangeEventHandler(OnElementsCollectionChanged);
            }
        }

        protected void HookGuideOutlinePropertiesEvents () {
            if ( guideOutlineProperties != null ) {
                guideOutlineProperties.ValueChanging += new StylePropertyValueChangedEventHandler(OnGuideOutlinePropertiesChanging);
                guideOutlineProperties.ValueChanged += new StylePropertyValueChangedEventHandler(OnGuideOutlinePropertiesChanged);
            }
        }

        protected void HookHorizontalGridEvents () {
            if ( horzGrid != null ) {
                horzGrid.PropertyChanging += new PropertyChangedEventHandler(OnHorizontalGridPropertyChanging);
                horzGrid.PropertyChanged += new PropertyChangedEventHandler(OnHorizontalGridPropertyChanged);
            }
        }

        protected void HookHorizontalGuidesEvents () {
            if ( horzGuides != null ) {
                horzGuides.CollectionChanging += new CollectionChangeEventHandler(OnHorizontalGuidesCollectionChanging);
                horzGuides.CollectionChanged += new CollectionChangeEventHandler(OnHorizontalGuidesCollectionChanged);
            }
        }

        protected void HookHorizontalRulerEvents () {
            if ( horzRuler != null ) {
                horzRuler.PropertyChanging += new PropertyChangedEventHandler(OnHorizontalRulerPropertyChanging);
                horzRuler.PropertyChanged += new PropertyChangedEventHandler(OnHorizontalRulerPropertyChanged);
            }
        }

        protected void HookLayersEvents () {
            if ( layers != null ) {
                layers.CollectionChanging += new CollectionChangeEventHandler(OnLayersCollectionChanging);
                layers.CollectionChanged += new CollectionChangeEventHandler(OnLayersCollectionChanged);
            }
        }

        /// <summary>
        /// The type test covers both null and engines that do not derive from LayoutEngineBase,
        /// because only that base exposes the change events.
        /// </summary>
        protected void HookLayoutEngineEvents () {
            if ( layoutEngine is LayoutEngineBase ) {
                ((LayoutEngineBase)layoutEngine).PropertyChanging += new PropertyChangedEventHandler(OnLayoutEnginePropertyChanging);
                ((LayoutEngineBase)layoutEngine).PropertyChanged += new PropertyChangedEventHandler(OnLayoutEnginePropertyChanged);
            }
        }

        protected void HookPageSizeEvents () {
            if ( pageSize != null ) {
                pageSize.PropertyChanging += new PropertyChangedEventHandler(OnPageSizePropertyChanging);
                pageSize.PropertyChanged += new PropertyChangedEventHandler(OnPageSizePropertyChanged);
            }
        }

        protected void HookPageViewEvents () {
            if ( pageView != null ) {
                pageView.PropertyChanging += new PropertyChangedEventHandler(OnPageViewPropertyChanging);
                pageView.PropertyChanged += new PropertyChangedEventHandler(OnPageViewPropertyChanged);
            }
        }

        protected void HookRoutingEngineEvents () {
            // Same as the layout engine: only RoutingEngineBase engines are hooked, and null is
            // skipped.
            if ( routingEngine is RoutingEngineBase ) {
                ((RoutingEngineBase)routingEngine).PropertyChanging += new PropertyChangedEventHandler(OnRoutingEnginePropertyChanging);
                ((RoutingEngineBase)routingEngine).PropertyChanged += new PropertyChangedEventHandler(OnRoutingEnginePropertyChanged);
            }
        }

        protected void HookSelectedElementsEvents () {
            if ( selectedElements != null ) {
                selectedElements.CollectionChanging += new CollectionChangeEventHandler(OnSelectedElementsCollectionChanging);
                selectedElements.CollectionChanged += new CollectionChangeEventHandler(OnSelectedElementsCollectionChanged);
            }
        }

        /// <summary>
        /// The two snapping collections are hooked separately, because either one may be null on
        /// its own.
        /// </summary>
        protected void HookSnappingEvents () {
            if ( snappingPoints != null ) {
                snappingPoints.CollectionChanging += new CollectionChangeEventHandler(OnSnappingPointsCollectionChanging);
                snappingPoints.CollectionChanged += new CollectionChangeEventHandler(OnSnappingPointsCollectionChanged);
            }

            if ( snappingStrength != null ) {
                snappingStrength.CollectionChanging += new CollectionChangeEventHandler(OnSnappingStrengthCollectionChanging);
                snappingStrength.CollectionChanged += new CollectionChangeEventHandler(OnSnappingStrengthCollectionChanged);
            }
        }

        protected void HookSpacingEvents () {
            if ( spacing != null ) {
                spacing.PropertyChanging += new PropertyChangedEventHandler(OnSpacingPropertyChanging);
                spacing.PropertyChanged += new PropertyChangedEventHandler(OnSpacingPropertyChanged);
            }
        }

        protected void HookVerticalGridEvents () {
            if ( vertGrid != null ) {
                vertGrid.PropertyChanging += new PropertyChangedEventHandler(OnVerticalGridPropertyChanging);
                vertGrid.PropertyChanged += new PropertyChangedEventHandler(OnVerticalGridPropertyChanged);
            }
        }

        protected void HookVerticalGuidesEvents () {
            if ( vertGuides != null ) {
                vertGuides.CollectionChanging += new CollectionChangeEventHandler(OnVerticalGuidesCollectionChanging);
                vertGuides.CollectionChanged += new CollectionChangeEventHandler(OnVerticalGuidesCollectionChanged);
            }
        }

        protected void HookVerticalRulerEvents () {
            if ( vertRuler != null ) {
                vertRuler.PropertyChanging += new PropertyChangedEventHandler(OnVerticalRulerPropertyChanging);
                vertRuler.PropertyChanged += new PropertyChangedEventHandler(OnVerticalRulerPropertyChanged);
            }
        }

        /// <summary>
        /// Reserved method. Initializes collections exposed by this page. For example, elements and layers.
        /// </summary>
        /// <remarks>
        /// Called from the <see cref="InstantiateFields"/> method.
        /// </remarks>
        protected virtual void InitializeCollections () {
            elements = new ContainerElementCollection(this);
            layers = new PageLayerCollection(this);
        }

        /// <summary>
        /// Reserved method. Initializes presentation properties exposed by this page. For example, guide color and border.
        /// </summary>
        /// <remarks>
        /// Called from the <see cref="InstantiateFields"/> method.
        /// </remarks>
        protected virtual void InitializePresentationProperties () {
            // These assignments run before HookBackgroundEvents, so the defaults do not mark
            // Background as needing serialization.
            background.Fill.Type = FillType.Solid;
            background.Fill.Color = Color.White;
            background.Fill.ShadowColor = Color.FromArgb(128, Color.Gray);

            border.Type = BorderType.Solid;
            border.Color = Color.FromArgb(255, 125, 125, 125);

            // Border, grids and rulers are turned on for the "Screen" render target only, so other
            // targets keep the visibility they already have.
            border.RenderVisibility["Screen"] = true;

            // Localize(false) is applied before the dash, join and color values are set.
            guideOutlineProperties.Localize(false);
            guideOutlineProperties.DashStyle = LineDashStyle.Dash;
            guideOutlineProperties.JoinStyle = LineJoinStyle.Square;
            guideOutlineProperties.Color = Color.FromArgb(192, Color.DarkRed);
            guideOutlineProperties.EnableAntialiasing = true;

            horzGrid.RenderVisibility["Screen"] = true;
            vertGrid.RenderVisibility["Screen"] = true;

            horzRuler.RenderVisibility["Screen"] = true;
            vertRuler.RenderVisibility["Screen"] = true;

            horzRuler.LabelTextProperties.VerticalAlignment = VerticalAlignment.Bottom;
            // CustomIndividual lets each side have its own color. Empty colors hide three sides,
            // so the horizontal ruler shows only its bottom edge next to the page.
            horzRuler.Border.Type = BorderType.CustomIndividual;
            horzRuler.Border.Left.Color = Color.Empty;
            horzRuler.Border.Top.Color = Color.Empty;
            horzRuler.Border.Right.Color = Color.Empty;
            horzRuler.Border.Bottom.Color = Color.FromArgb(255, 125, 125, 125);
            horzRuler.Border.Bottom.DashStyle = LineDashStyle.Solid;
            horzRuler.Border.Bottom.JoinStyle = LineJoinStyle.Square;

            vertRuler.LabelTextProperties.VerticalAlignment = VerticalAlignment.Top;
            // For the vertical ruler, only the right edge, next to the page, is drawn.
            vertRuler.Border.Type = BorderType.CustomIndividual;
            vertRuler.Border.Left.Color = Color.Empty;
            vertRuler.Border.Top.Color = Color.Empty;
            vertRuler.Border.Bottom.Color = Color.Empty;
            vertRuler.Border.Right.Color = Color.FromArgb(255, 125, 125, 125);
            vertRuler.Border.Right.DashStyle = LineDashStyle.Solid;
            vertRuler.Border.Right.JoinStyle = LineJoinStyle.Square;
        }

        /// <summary>
        /// Reserved method. Initializes size properties exposed by this page. For example, page view size and extents.
        /// </summary>
        /// <remarks>
        /// Called from the <see cref="InstantiateFields"/> method.
        /// </remarks>
        protected virtual void InitializeSizeProperties () {
            // The default page is Letter size with no scale. The page view below takes its extents
            // from this size, so the size has to be created first.
            pageSize = new PageSize(new PageDisplaySize(PageDisplaySizeType.Letter), Scale.NoScale);

            pageView = new PageView(this, new Rectangle2D(Point2D.Empty, pageSize.DisplaySize.Size), pageSize.DisplaySize.Size);

            // The bounding rectangle is set after the view exists, because it is stored on the
            // view.
            pageView.PageBoundingRectangle = CalculatePageBoundingRectangle();
        }

        /// <summary>
        /// Instantiates fields based on the page unit of measurement, invokes initialization on derived classes,
        ///  and hooks up events.
        /// </summary>
        protected virtual void InstantiateFields () {
            // Rulers and grids are built with pageUnitType, so that field has to be set before
            // this method runs.
            horzRuler = new Ruler(pageUnitType);
            vertRuler = new Ruler(pageUnitType);

            horzGrid = new Grid(pageUnitType);
            vertGrid = new Grid(pageUnitType);

            horzGuides = new GuideCollection();
            vertGuides = new GuideCollection();

            horzDynamicGuides = new GuideCollection();
            vertDynamicGuides = new GuideCollection();

            spacing = new Spacing(this);

            // The routing engine is built before the collections. When one is created, its type is
            // registered under its name.
            routingEngine = BuildRoutingEngine();

            if ( routingEngine != null ) {
                RoutingEngines.Register(routingEngine.Name, routingEngine.GetType());
            }

            // Collections are created before the size properties, because
            // CalculatePageBoundingRectangle, called from InitializeSizeProperties, reads the page
            // contents.
            InitializeCollections();

            InitializeSizeProperties();

            // The presentation defaults are applied before any Hook call, so setting them raises
            // no page change events and marks nothing for serialization.
            InitializePresentationProperties();

            // Hooking comes last, after every field exists. Each Hook method skips a null field,
            // so any field still null here stays unhooked until it is hooked again later.
            HookElementsEvents();
            HookLayersEvents();

            HookPageSizeEvents();
            HookPageViewEvents();

            HookBackgroundEvents();
            HookBorderEvents();

            HookSpacingEvents();

            HookGuideOutlinePropertiesEvents();

            HookHorizontalRulerEvents();
            HookVerticalRulerEvents();

            HookHorizontalGridEvents();
            HookVerticalGridEvents();

            HookHorizontalGuidesEvents();
            HookVerticalGuidesEvents();

            HookActiveLayersEvents();
            HookSelectedElementsEvents();

            HookLayoutEngineEvents();
            HookRoutingEngineEvents();

            HookSnappingEvents();
        }

        /// <summary>
        /// Invalidates the background.
        /// </summary>
        public void InvalidateBackground () {
            // With no actual state change, the Changing/Changed pair is raised only so listeners
            // repaint the background.
            RaisePropertyChangingEvent("Background");

            RaisePropertyChangedEvent("Background");
        }

        /// <summary>
        /// Indicates that the Page has been activated.
        /// </summary>
        /// <param name="e">Provides event data.</param>
        protected virtual void OnActivated (EventArgs e) {
            // Every event raiser checks CanRaiseEvents first, so all events are suppressed while
            // the base object disallows raising them.
            if ( CanRaiseEvents() ) {
                // Handlers are stored in the Events list under string keys, and the key must match
                // the one used by the matching add/remove accessor.
                EventHandler activated = (EventHandler)(Events["Activated"]);
                if ( activated != null ) {
                    activated(this, e);
                }
            }
        }

        /// <summary>
        /// Indicates that the Page instance is about to be activated.
        /// </summary>
        /// <param name="e">Provides event data.</param>
        protected virtual void OnActivating (EventArgs e) {
            if ( CanRaiseEvents() ) {
                EventHandler activating = (EventHandler)(Events["Activating"]);
                if ( activating != null ) {
                    activating(this, e);
                }
            }
        }


        /// <summary>
        /// This method notifies the page that one or more items have been added or removed from the ActiveLayers collection.
        /// </summary>
        /// <param name="sender">The source of the event (the ActiveLayers collection).</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnActiveLayersCollectionChanged (object sender, CollectionChangeEventArgs e) {
            RaisePropertyChangedEvent("ActiveLayers");
        }

        /// <summary>
        /// This method notifies the page that one or more items will be added or removed from the ActiveLayers collection.
        /// </summary>
        /// <param name="sender">The source of the event (the ActiveLayers collection).</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnActiveLayersCollectionChanging (object sender, CollectionChangeEventArgs e) {
            RaisePropertyChangingEvent("ActiveLayers");
        }

        protected virtual void OnAddElement (Element element) {

        }

        /// <summary>
        /// Called after a Page has been added to a document.
        /// </summary>
        /// <param name="document">Document that the Page is being added to.</param>
        /// <remarks>
        /// <para>
        /// Derived classes can override this method to perform additional processing when
        /// a Page instance is added to a <see cref="Document"/> instance.<br /> <br />
        /// </para>
        /// </remarks>
        /// <seealso cref="OnAddToDocumentComplete"/>
        protected virtual void OnAddToDocument (Document document) {

        }

        /// <summary>
        /// Called after a Page has been added to a document and all child objects have been notified.
        /// </summary>
        /// <param name="document">Document that the Page is being added to.</param>
        /// <remarks>
        /// <para>
        /// Derived classes can override this method to perform additional processing when
        /// a Page instance is added to a <see cref="Document"/> instance and all
        /// elements it contains have been notified.<br /> <br />
        /// </para>
        /// </remarks>
        /// <seealso cref="OnAddToDocument"/>
        protected virtual void OnAddToDocumentComplete (Document document) {

        }

        /// <summary>
        /// This method notifies the page that a property has changed within the Background class instance.
        /// </summary>
        /// <param name="sender">The source of the event (the Background class instance).</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnBackgroundPropertyChanged (object sender, PropertyChangedEventArgs e) {
            // Changes applied while deserializing are not marked for serialization, so only
            // changes made after load are treated as non-default.
            if ( !Deserializing ) {
                needsSerialization["Background"] = true;
            }

            RaisePropertyChangedEvent("Background");
        }

        /// <summary>
        /// This method notifies the page that a property is about to change within the Background class instance.
        /// </summary>
        /// <param name="sender">The source of the event (the Background class instance).</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnBackgroundPropertyChanging (object sender, PropertyChangedEventArgs e) {
            RaisePropertyChangingEvent("Background");
        }

        /// <summary>
        /// This method notifies the page that a property has changed within the Border class instance.
        /// </summary>
        /// <param name="sender">The source of the event (the Border class instance).</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnBorderPropertyChanged (object sender, PropertyChangedEventArgs e) {
            if ( !Deserializing ) {
                needsSerialization["Border"] = true;

                // A border change can change the page extents, so the bounding rectangle is fully
                // recalculated (Replace) instead of merged.
                UpdatePageBoundingRectangle(CalculatePageBoundingRectangle(), CombineMode.Replace);
            }

            RaisePropertyChangedEvent("Border");
        }

        /// <summary>
        /// This method notifies the page that a property is about to change within the Border class instance.
        /// </summary>
        /// <param name="sender">The source of the event (the Border class instance).</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnBorderPropertyChanging (object sender, PropertyChangedEventArgs e) {
            RaisePropertyChangingEvent("Border");
        }

        /// <summary>
        /// Called when the user clicks the mouse over the PageView.
        /// </summary>
        /// <param name="e">Diagram-specific mouse event arguments.</param>
        protected virtual void OnClick (DiagramMouseEventArgs e) {
            if ( CanRaiseEvents() ) {
                DiagramMouseEventHandler click = (DiagramMouseEventHandler)(Events["Click"]);
                if ( click != null ) {
                    click(this, e);
                }
            }
        }

        protected override void OnCollectionChanged (BaseObject source, CollectionChangeEventArgs e) {
            base.OnCollectionChanged(source, e);

            // Invalidation and engine updates are skipped during deserialization, but the property
            // changed events below are still raised.
            if ( !Deserializing && source == Elements ) {
                // A removal, or a full refresh (Refresh with no element), invalidates the whole
                // page, because the removed area is no longer covered by any element. An add only
                // invalidates the new element.
                if ( e.Action == CollectionChangeAction.Remove || (e.Action == CollectionChangeAction.Refresh && e.Element == null) ) {
                    Invalidate();
                }
                else if ( e.Action == CollectionChangeAction.Add ) {
                    ((Element)e.Element).Invalidate();
                }

                // Only a full refresh resynchronizes the hit-testing grid and the routing and
                // layout engines with the element set.
                if ( e.Action == CollectionChangeAction.Refresh && e.Element == null ) {
                    if ( hitTestingGrid != null ) {
                        hitTestingGrid.UpdateElements();
                    }

                    if ( routingEngine != null ) {
                        routingEngine.UpdateElements(this);
                    }

                    if ( layoutEngine != null ) {
                        layoutEngine.UpdateElements(this);
                    }
                }
            }


            if ( source == Elements ) {
                // A Refresh for a single element raises no page-level Elements/Layers change.
                // Every other action, and a full refresh, does.
                if ( e.Action != CollectionChangeAction.Refresh || e.Element == null ) {
                    RaisePropertyChangedEvent("Elements");
                }
            }
            else if ( source == Layers ) {
                if ( e.Action != CollectionChangeAction.Refresh || e.Element == null ) {
                    RaisePropertyChangedEvent("Layers");
                }
            }
        }

        protected override void OnCollectionChanging (BaseObject source, CollectionChangeEventArgs e) {
            if ( source == Elements ) {
                // The filter matches OnCollectionChanged, so every page-level Changing event is
                // paired with a Changed event.
                if ( e.Action != CollectionChangeAction.Refresh || e.Element == null ) {
                    RaisePropertyChangingEvent("Elements");
                }
            }
            else if ( source == Layers ) {
                if ( e.Action != CollectionChangeAction.Refresh || e.Element == null ) {
                    RaisePropertyChangingEvent("Layers");
                }
            }

            // The base handler runs after the page has raised its Changing event, which is the
            // reverse of the order in OnCollectionChanged.
            base.OnCollectionChanging(source, e);
        }

        /// <summary>
        /// Indicates that the Page has been deactivated.
        /// </summary>
        /// <param name="e">Provides event data.</param>
        protected virtual void OnDeactivated (EventArgs e) {
            if ( CanRaiseEvents() ) {
                EventHandler deactivated = (EventHandler)(Events["Deactivated"]);
                if ( deactivated != null ) {
                    deactivated(this, e);
                }
            }
        }

        /// <summary>
        /// Indicates that the Page instance is about to be deactivated.
        /// </summary>
        /// <param name="e">Provides event data.</param>
        protected virtual void OnDeactivating (EventArgs e) {
            if ( CanRaiseEvents() ) {
                EventHandler deactivating = (EventHandler)(Events["Deactivating"]);
                if ( deactivating != null ) {
                    deactivating(this, e);
                }
            }
        }

        /// <summary>
        /// Called when the user double-clicks the mouse over the PageView.
        /// </summary>
        protected virtual void OnDoubleClick (DiagramMouseEventArgs e) {
            if ( CanRaiseEvents() ) {
                DiagramMouseEventHandler doubleClick = (DiagramMouseEventHandler)(Events["DoubleClick"]);
                if ( doubleClick != null ) {
                    doubleClick(this, e);
                }
            }
        }

        /// <summary>
        /// Called when the user completes something has been dropped into the PageView.
        /// </summary>
        protected virtual void OnDragDrop (DiagramDragEventArgs e) {
            if ( CanRaiseEvents() ) {
                DiagramDragEventHandler dragDrop = (DiagramDragEventHandler)(Events["DragDrop"]);
                if ( dragDrop != null ) {
                    dragDrop(this, e);
                }
            }
        }

        /// <summary>
        /// Called when the user drags an object into the PageView's client area.
        /// </summary>
        protected virtual void OnDragEnter (DiagramDragEventArgs e) {
            if ( CanRaiseEvents() ) {
                DiagramDragEventHandler dragEnter = (DiagramDragEventHandler)(Events["DragEnter"]);
                if ( dragEnter != null ) {
                    dragEnter(this, e);
                }
            }
        }

        /// <summary>
        /// Called when the user drags an object out of the PageView's client area.
        /// </summary>
        protected virtual void OnDragLeave (DiagramDragEventArgs e) {
            if ( CanRaiseEvents() ) {
                DiagramDragEventHandler dragLeave = (DiagramDragEventHandler)(Events["DragLeave"]);
                if ( dragLeave != null ) {
                    dragLeave(this, e);
                }
            }
        }

        /// <summary>
        /// Called when the user drags a selected object over the PageView.
        /// </summary>
        protected virtual void OnDragOver (DiagramDragEventArgs e) {
            if ( CanRaiseEvents() ) {
                DiagramDragEventHandler dragOver = (DiagramDragEventHandler)(Events["DragOver"]);
                if ( dragOver != null ) {
                    dragOver(this, e);
                }
            }
        }

        /// <summary>
        /// Called after the PageView completes the rendering the background.
        /// </summary>
        protected virtual void OnDrawBackgroundComplete (RenderEventArgs e) {
            if ( CanRaiseEvents() ) {
                RenderEventHandler drawBackgroundComplete = (RenderEventHandler)(Events["DrawBackgroundComplete"]);
                if ( drawBackgroundComplete != null ) {
                    drawBackgroundComplete(this, e);
                }
            }
        }

        /// <summary>
        /// Called after the PageView completes the rendering the gridlines.
        /// </summary>
        protected virtual void OnDrawGridlinesComplete (RenderEventArgs e) {
            if ( CanRaiseEvents() ) {
                RenderEventHandler drawGridlinesComplete = (RenderEventHandler)(Events["DrawGridlinesComplete"]);
                if ( drawGridlinesComplete != null ) {
                    drawGridlinesComplete(this, e);
                }
            }
        }

        /// <summary>
        /// Called after the PageView completes the rendering the guides.
        /// </summary>
        protected virtual void OnDrawGuidesComplete (RenderEventArgs e) {
            if ( CanRaiseEvents() ) {
                RenderEventHandler drawGuidesComplete = (RenderEventHandler)(Events["DrawGuidesComplete"]);
                if ( drawGuidesComplete != null ) {
                    drawGuidesComplete(this, e);
                }
            }
        }

        /// <summary>
        /// Called after the PageView completes the rendering the horizontal ruler.
        /// </summary>
        protected virtual void OnDrawHorizontalRulerComplete (RenderEventArgs e) {
            if ( CanRaiseEvents() ) {
                RenderEventHandler drawHorizontalRulerComplete = (RenderEventHandler)(Events["DrawHorizontalRulerComplete"]);
                if ( drawHorizontalRulerComplete != null ) {
                    drawHorizontalRulerComplete(this, e);
                }
            }
        }

        /// <summary>
        /// Called when the PageView is rendering the background.
        /// </summary>
        protected virtual void OnDrawingBackground (RenderEventArgs e) {
            if ( CanRaiseEvents() ) {
                RenderEventHandler drawingBackground = (RenderEventHandler)(Events["DrawingBackground"]);
                if ( drawingBackground != null ) {
                    drawingBackground(this, e);
                }
            }
        }

        /// <summary>
        /// Called when the PageView is rendering the gridlines.
        /// </summary>
        protected virtual void OnDrawingGridlines (RenderEventArgs e) {
            if ( CanRaiseEvents() ) {
                RenderEventHandler drawingGridlines = (RenderEventHandler)(Events["DrawingGridlines"]);
                if ( drawingGridlines != null ) {
                    drawingGridlines(this, e);
                }
            }
        }

        /// <summary>
        /// Called when the the PageView is rendering the guides.
        /// </summary>
        protected virtual void OnDrawingGuides (RenderEventArgs e) {
            if ( CanRaiseEvents() ) {
                RenderEventHandler drawingGuides = (RenderEventHandler)(Events["DrawingGuides"]);
                if ( drawingGuides != null ) {
                    drawingGuides(this, e);
                }
            }
        }

        /// <summary>
        /// Called when the the PageView is rendering the horizontal ruler.
        /// </summary>
        protected virtual void OnDrawingHorizontalRuler (RenderEventArgs e) {
            if ( CanRaiseEvents() ) {
                RenderEventHandler drawingHorizontalRuler = (RenderEventHandler)(Events["DrawingHorizontalRuler"]);
                if ( drawingHorizontalRuler != null ) {
                    drawingHorizontalRuler(this, e);
                }
            }
        }

        /// <summary>
        /// Called when the PageView is rendering the crossbar box.
        /// </summary>
        protected virtual void OnDrawingRulersCrossbarBox (RenderEventArgs e) {
            if ( CanRaiseEvents() ) {
                RenderEventHandler drawingRulersCrossbarBox = (RenderEventHandler)(Events["DrawingRulersCrossbarBox"]);
                if ( drawingRulersCrossbarBox != null ) {
                    drawingRulersCrossbarBox(this, e);
                }
            }
        }


        /// <summary>
        /// Called when the PageView is rendering the vertical ruler.
        /// </summary>
        protected virtual void OnDrawingVerticalRuler (RenderEventArgs e) {
            if ( CanRaiseEvents() ) {
                RenderEventHandler drawingVerticalRuler = (RenderEventHandler)(Events["DrawingVerticalRuler"]);
                if ( drawingVerticalRuler != null ) {
                    drawingVerticalRuler(this, e);
                }
            }
        }

        /// <summary>
        /// Called after the PageView completes the rendering the crossbar box.
        /// </summary>
        protected virtual void OnDrawRulersCrossbarBoxComplete (RenderEventArgs e) {
            if ( CanRaiseEvents() ) {
                RenderEventHandler drawRulersCrossbarBoxComplete = (RenderEventHandler)(Events["DrawRulersCrossbarBoxComplete"]);
                if ( drawRulersCrossbarBoxComplete != null ) {
                    drawRulersCrossbarBoxComplete(this, e);
                }
            }
        }

        /// <summary>
        /// Called after the PageView completes the rendering the vertical ruler.
        /// </summary>
        protected virtual void OnDrawVerticalRulerComplete (RenderEventArgs e) {
            if ( CanRaiseEvents() ) {
                RenderEventHandler drawVerticalRulerComplete = (RenderEventHandler)(Events["DrawVerticalRulerComplete"]);
                if ( drawVerticalRulerComplete != null ) {
                    drawVerticalRulerComplete(this, e);
                }
            }
        }

        /// <summary>
        /// This method notifies the Page instance that a specific Element instance in its Elements collection has changed its render area.
        /// </summary>
        /// <param name="element">Element that changed its render area.</param>
        protected virtual void OnElementRenderAreaChanged (Element element) {
            // Hidden elements, and elements that keep their page data on a container change, do
            // not grow the page bounds.
            if ( !Deserializing && !element.PreservePageDataOnContainerChange && element.Visible ) {
                // During a bulk update the recalculation is deferred, and only a flag is set. This
                // avoids many union operations; the flag is expected to be acted on when the bulk
                // update ends.
                if ( !BulkUpdate ) {
                    Rectangle2D area = WorldToPage(element.GetRenderArea(typeof(ElementPoint)));
                    // A union can only grow the bounds. A shape that shrinks leaves the bounds at
                    // their old size until a Replace recalculation is made.
                    UpdatePageBoundingRectangle(area, CombineMode.Union);
                }
                else {
                    needUpdatePageBoundingRectangleAfterBulkUpdate = true;
                }
            }
        }

        /// <summary>
        /// This method notifies the Page instance that a specific Element instance in its Elements collection will change its render area.
        /// </summary>
        /// <param name="element">Element that will change its render area.</param>
        protected virtual void OnElementRenderAreaChanging (Element element) {
        }

        /// <summary>
        /// This method notifies the Page instance that one or more items have been added to or removed from its Elements collection.
        /// </summary>
        /// <param name="sender">The source of the event (the Elements collection).</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnElementsCollectionChanged (object sender, CollectionChangeEventArgs e) {
            if ( !Deserializing ) {
                // During a bulk update the per-item bounds maintenance is skipped and flagged for
                // a later recalculation.
                if ( BulkUpdate ) {
                    needUpdatePageBoundingRectangleAfterBulkUpdate = true;
                }
                else {
                    Rectangle2D area = Rectangle2D.Empty;
                    CombineMode combineMode = CombineMode.Union;

                    // e.Element is null for a full refresh, so element is dereferenced only in the
                    // Add and Remove cases.
                    Element element = e.Element as Element;

                    switch ( e.Action ) {
                        case CollectionChangeAction.Add:
                            if ( !element.PreservePageDataOnContainerChange && element.Visible ) {
                                combineMode = CombineMode.Union;
                                area = element.GetRenderArea(typeof(ElementPoint));
                                area = WorldToPage(area);
                            }
                            break;
                        case CollectionChangeAction.Remove:
                            if ( !element.PreservePageDataOnContainerChange && element.Visible ) {
                                combineMode = CombineMode.Exclude;
                                // The render area of a removed element can no longer be queried
                                // reliably, so the area captured in OnElementsCollectionChanging
                                // before removal is used.
                                area = deletedElementBounds;
                            }
                            break;
                        case CollectionChangeAction.Refresh:
                            if ( e.Element == null ) {
                                // A full refresh recomputes the bounds from scratch and refreshes
                                // the selections, because the whole element set may have changed.
                                combineMode = CombineMode.Replace;

                                area = CalculatePageBoundingRectangle();

                                RefreshElementSelections();
                            }
                            break;
                        default:
                            // Any other action is rejected, so the collection must raise only Add,
                            // Remove or Refresh.
                            throw new NotSupportedException(string.Format("Support for CollectionChangeAction.{0} is not implemented", e.Action.ToString()));
                    }

                    // When the element is skipped, area stays Rectangle2D.Empty, and it is still
                    // passed to UpdatePageBoundingRectangle with the current mode.
                    UpdatePageBoundingRectangle(area, combineMode);
                }
            }
        }

        /// <summary>
        /// This method notifies the Page instance that one or more items will be removed from its Elements collection.
        /// </summary>
        /// <param name="sender">The source of the event (the Elements collection).</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnElementsCollectionChanging (object sender, CollectionChangeEventArgs e) {
            // This guard matches the Changed handler. A capture is made only when the Changed
            // handler will use it, since both skip deserialization and bulk update.
            if ( !Deserializing && !BulkUpdate ) {
                if ( e.Action == CollectionChangeAction.Remove ) {
                    Element element = (Element)e.Element;
                    // The visibility test is missing here, but the Changed handler checks Visible
                    // before using deletedElementBounds, so a captured area for a hidden element
                    // goes unused.
                    if ( !element.PreservePageDataOnContainerChange ) {
                        Rectangle2D area = WorldToPage(element.GetRenderArea(typeof(ElementPoint)));
                        // Only one area is kept, so each removal must be followed by its Changed
                        // event before the next removal starts.
                        deletedElementBounds = area;
                    }
                }
            }
        }


        /// <summary>
        /// Reserved method. Notifies the Page instance that one or more Element instances may be connected to elements.
        /// </summary>
        protected virtual void OnElementsConnected (Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint) {

        }

        /// <summary>
        /// Reserved method. Notifies the Page instance that one or more Element instances will be connected to elements.
        /// </summary>
        protected virtual void OnElementsConnecting (Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint) {

        }

        /// <summary>
        /// Reserved method. Notifies the Page instance that one or more Element instances may be disconnected from elements.
        /// </summary>
        protected virtual void OnElementsDisconnected (Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint) {

        }

        /// <summary>
        /// Reserved method. Notifies the Page instance that one or more Element instances will be disconnected from elements.
        /// </summary>
        protected virtual void OnElementsDisconnecting (Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint) {

        }

        /// <summary>
        /// This method notifies the Page instance that a specific Element instance in its Elements collection has changed its selected state.
        /// </summary>
        /// <param name="element">Element that changed its selected state.</param>
        protected virtual void OnElementSelectedStateChanged (Element element) {
        }

        /// <summary>
        /// This method notifies the Page instance that a specific Element instance in its Elements collection will change its selected state.
        /// </summary>
        /// <param name="element">Element that will change its selected state.</param>
        protected virtual void OnElementSelectedStateChanging (Element element) {
        }

        /// <summary>
        /// This method notifies the Page instance that a specific Element instance in its Elements collection has changed its size or position.
        /// </summary>
        /// <param name="element">Element that changed its size or position.</param>
        protected virtual void OnElementSizePositionChanged (Element element) {
        }

        /// <summary>
        /// This method notifies the Page instance that a specific Element instance in its Elements collection will change its size or position.
        /// </summary>
        /// <param name="element">Element that will change its size or position.</param>
        protected virtual void OnElementSizePositionChanging (Element element) {


        }

        /// <summary>
        /// This method notifies the Page instance that a specific Element instance in its Elements collection has changed its visible state.
        /// </summary>
        /// <param name="element">Element that changed its visible state.</param>
        protected virtual void OnElementVisibilityChanged (Element element) {
        }

        /// <summary>
        /// This method notifies the Page instance that a specific Element instance in its Elements collection may change its visible state.
        /// </summary>
        /// <param name="element">Element that may change its visible state.</param>
        protected virtual void OnElementVisibilityChanging (Element element) {
        }

        /// <summary>
        /// This method notifies the page that a property has changed within the OutlineProperties class instance used to render guides.
        /// </summary>
        /// <param name="sender">The source of the event (the OutlineProperties class instance).</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnGuideOutlinePropertiesChanged (object sender, StylePropertyValueChangedEventArgs e) {
            // Same rule as for the background: edits made while loading are not flagged for
            // serialization.
            if ( !Deserializing ) {
                needsSerialization["GuideOutlineProperties"] = true;
            }

            RaisePropertyChangedEvent("GuideOutlineProperties");
        }

        /// <summary>
        /// This method notifies the page that a property is about to change within the OutlineProperties class instance used to render guides.
        /// </summary>
        /// <param name="sender">The source of the event (the OutlineProperties class instance).</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnGuideOutlinePropertiesChanging (object sender, StylePropertyValueChangedEventArgs e) {
            RaisePropertyChangingEvent("GuideOutlineProperties");
        }

        /// <summary>
        /// This method notifies the page that a property has changed within the HorizontalGrid class instance.
        /// </summary>
        /// <param name="sender">The source of the event (the HorizontalGrid class instance).</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnHorizontalGridPropertyChanged (object sender, PropertyChangedEventArgs e) {
            // Grid edits after load mark HorizontalGrid for serialization, then page listeners are
            // notified.
            if ( !Deserializing ) {
                needsSerialization["HorizontalGrid"] = true;
            }

            RaisePropertyChangedEvent("HorizontalGrid");
        }

        /// <summary>
        /// This method notifies the page that a property is about to change within the HorizontalGrid class instance.
        /// </summary>
        /// <param name="sender">The source of the event (the HorizontalGrid class instance).</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnHorizontalGridPropertyChanging (object sender, PropertyChangedEventArgs e) {
            RaisePropertyChangingEvent("HorizontalGrid");
        }
    }

    #endregion
}
