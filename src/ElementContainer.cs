/*
 * Implements an abstract diagram element that owns a collection of child elements and keeps
 * everything that depends on them consistent: cached geometry and render areas, a hit-testing
 * grid, routing and layout engines, spacing and layout direction inherited from the parent
 * container, and conversion between the container's own space and the page. Children report
 * changes through the explicit IElementContainer methods. Those methods walk up the chain of
 * ancestor containers to raise render-area events and drop stale cache entries, then forward the
 * change to the grid and engines. BeginUpdate and EndUpdate nest through a counter, and while it
 * is above zero ancestor notification and normalization are held back until the outermost
 * EndUpdate. Scaling, moving and normalizing reposition the children, and a snapshot of sizes and
 * locations lets a container scaled to zero width or height be rebuilt.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;

using IxdaLio.Utility;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Library;
using IxdaLio.DrariRix.Clipboard;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Describes an element that is a container for other elements
    /// and coordinates the work with contained elements.
    /// </summary>
    abstract public class ElementContainer : Element, IElementContainer
    {
        #region Private Fields

        private bool allowEmptyContainer;
        /// <summary>
        /// Nesting depth of Move, Scale, Rotate and FlipX/FlipY/FlipXY calls on this container.
        /// Each of them raises it before calling into the base transform and lowers it afterwards.
        /// CloneInternals and DeserializeObjectInfo reset it to 0.
        /// </summary>
        private int applyingTransforms = 0;
        /// <summary>
        /// Position and size of the container in its parent's space. Children are placed relative
        /// to its Location, which is why GetGeometry, ContainerToWorld and WorldToContainer add or
        /// subtract BoundingRectangle.Location.
        /// </summary>
        private Rectangle2D boundingRect = Rectangle2D.Empty;
        /// <summary>
        /// Child currently under the pointer during a drag. OnDragEnter and OnDragOver set it, and
        /// it is cleared after it receives DragLeave or DragDrop.
        /// </summary>
        private Element dropTrargetElement;
        private ContainerElementCollection elements;
        /// <summary>
        /// Cleared only while CalculateOutlineArea and the base part of GetRenderArea run, so that
        /// GetGeometry returns just the container's own geometry instead of merging in the
        /// children.
        /// </summary>
        private bool geometryIncludesContainedElements = true;
        /// <summary>
        /// Created lazily by the HitTestingGrid getter. Several methods read this field directly
        /// and skip grid updates while it is still null.
        /// </summary>
        private HitTestingGrid hitTestingGrid;
        private LayoutDirection layoutDirection = LayoutDirection.TopToBottom;
        /// <summary>
        /// Stays null until it is assigned, read from an archive, or built by the LayoutEngine
        /// getter through BuildLayoutEngine.
        /// </summary>
        private ILayoutEngine layoutEngine;
        private bool locked;
        /// <summary>
        /// Set when NormalizeBoundingRectangle is asked to run during a bulk update. The outermost
        /// EndUpdate then performs the postponed normalization, and NormalizeBoundingRectangle
        /// clears the flag in its finally block.
        /// </summary>
        private bool needNormalizeAfterBulkUpdate;
        /// <summary>
        /// Re-entrance guard for NormalizeBoundingRectangle. Moving the children can lead back into
        /// a normalization request while one is still running.
        /// </summary>
        private bool normalizingBoundingRectangle;
        private IRoutingEngine routingEngine;
        /// <summary>
        /// Child-to-Point2D locations saved by Scale alongside the sizes. It has no entry for the
        /// container itself.
        /// </summary>
        private Hashtable savedLocationsForScaling;
        /// <summary>
        /// Size2D snapshot saved by Scale before the first resize. It holds one entry for the
        /// container's bounding size and one entry for each child's size. The Size setter uses it
        /// to rebuild a container collapsed to zero width or height. Adding or removing a child,
        /// finishing a bulk update, or a successful nonzero resize discards it.
        /// </summary>
        private Hashtable savedSizesForScaling;
        private Spacing spacing;
        /// <summary>
        /// Bulk-update nesting depth. BulkUpdate is true while it is above zero, and only the
        /// 0-to-1 and 1-to-0 transitions raise the BulkUpdate property events.
        /// </summary>
        private int updateCount;
        /// <summary>
        /// While true, each LayoutDirection read copies the parent's direction into
        /// layoutDirection. An explicit set clears this flag, and ResetLayoutDirection turns it
        /// back on.
        /// </summary>
        private bool useContainerLayoutDirection = true;
        /// <summary>
        /// While true, each Spacing read copies the parent's spacing values into this container's
        /// spacing object. An explicit set, or any property change on that object, clears it, and
        /// ResetSpacing turns it back on.
        /// </summary>
        private bool useContainerSpacing = true;

        #endregion //Private Fields

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected ElementContainer()
			: base()
		{

            // Each constructor creates the collection and a spacing object bound to this
            // container. The layout engine is not built here; the LayoutEngine getter builds it on
            // first access.
            this.elements = new ContainerElementCollection(this);
            this.spacing = new Spacing(this as IElementContainer);

            // The routing engine type is registered under its Name. RoutingStyle can later
            // recreate an engine of that kind from the name through
            // RoutingEngines.CreateEngineInstance.
            routingEngine = BuildRoutingEngine();
            if (routingEngine != null)
                RoutingEngines.Register(routingEngine.Name, routingEngine.GetType());

            // Subscribes this container to engine and spacing change events.
            // HookLayoutEngineEvents does nothing at this point because layoutEngine is still
            // null.
            HookLayoutEngineEvents();
            HookRoutingEngineEvents();
            HookSpacingEvents();
		}

        /// <summary>
        /// Initializes a new instance of the Container with the specified bounds 
        /// </summary>
        protected ElementContainer(Rectangle2D boundingRect)
			: base()
		{
            // Same setup as the default constructor, with the bounding rectangle preset before the
            // collection and engines are created.
            this.boundingRect = boundingRect;

            this.elements = new ContainerElementCollection(this);
            this.spacing = new Spacing(this as IElementContainer);

            routingEngine = BuildRoutingEngine();
            if (routingEngine != null)
                RoutingEngines.Register(routingEngine.Name, routingEngine.GetType());

            HookLayoutEngineEvents();
            HookRoutingEngineEvents();
            HookSpacingEvents();
		}

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        protected ElementContainer
        (
            StructuredDeserializationArchive archive
        )
            : base(archive)
        {   
        }

		#endregion //Constructors

		#region Public Methods

        /// <summary>
        /// Dissolves the container.
        /// </summary>
        public abstract void Dissolve();

        /// <summary>
        /// Convenience form that pauses routing and layout and delays the Elements
        /// collection-changed events. Pair it with the parameterless EndUpdate, which resumes all
        /// three.
        /// </summary>
        public void BeginUpdate()
        {
            BeginUpdate(true, true, true);
        }

        /// <summary>
        /// Indicates to the element that the bulk update process has started.
        /// </summary>
        /// <param name="pauseRoutingEngine">A flag that specifies if routing should be paused.</param>
        /// <param name="pauseLayoutEngine">A flag that specifies if layout should be paused.</param>
        /// <param name="delayContentsUpdateEvents">A flag that specifies if updates should be delayed.</param>
        public virtual void BeginUpdate(bool pauseRoutingEngine, bool pauseLayoutEngine, bool delayContentsUpdateEvents)
        {
            // Only the outermost call, made while the counter is still 0, invalidates, notifies
            // ancestors and raises the BulkUpdate property events. Nested calls only raise the
            // counter and repeat the page, delay and pause requests below.
            bool increasingCounter = updateCount == 0;

            if (increasingCounter)
            {
                if (!delayContentsUpdateEvents)
                    Invalidate();

                //Check if any container up the chain is in the bulk update mode
                //and notifies it that at least this one is about start the bulk update
                //and change size/position of this element
                for (
                        ElementContainer containerElement = this;
                        containerElement != null &&
                            !containerElement.Deserializing &&
                            !containerElement.BulkUpdate;
                        containerElement = containerElement.Container as ElementContainer
                    )
                {
                    // The walk starts at this container, which is not yet batching. It climbs
                    // while each ancestor is neither deserializing nor already in bulk update, so
                    // an ancestor that is already batching, and every container above it, receives
                    // no RenderAreaChanging from this call.
                    containerElement.RaiseRenderAreaChangingEvent();
                }
                RaisePropertyChangingEvent("BulkUpdate");
            }
            // The counter rises between the Changing and Changed BulkUpdate events, so listeners
            // see BulkUpdate false before the change and true after it.
            updateCount++;
            if (increasingCounter)
                RaisePropertyChangedEvent("BulkUpdate");

            // Every call, nested or not, also opens one bulk level on the page with nothing paused
            // or delayed. EndUpdate closes it the same way, which is one reason every BeginUpdate
            // needs a matching EndUpdate.
            if (Page != null)
                Page.BeginUpdate(false, false, false);

            // Delay and pause requests are forwarded on every call, not only the outermost one.
            // EndUpdate resumes each engine only while its IsPaused reports true.
            if (delayContentsUpdateEvents)
                Elements.DelayCollectionChangedEvent(true, true);
            if (pauseRoutingEngine && null != RoutingEngine)
                RoutingEngine.Pause();
            if (pauseLayoutEngine && null != LayoutEngine)
                LayoutEngine.Pause();
        }

        ///<summary>
        /// Builds a layout engine for this container.
        ///</summary>
        ///<returns>The new layout engine.</returns>
        protected virtual ILayoutEngine BuildLayoutEngine()
        {
            // The base container supplies no layout engine. A derived type overrides this to
            // return one, and the LayoutEngine getter then registers its type by Name and hooks
            // its events.
            return null;
        }

        /// <summary>
        /// Build a routing engine for this container.
        /// </summary>
        /// <returns>The new routing engine.</returns>
        protected virtual IRoutingEngine BuildRoutingEngine()
        {
            // Unless a derived type overrides this, each container receives a
            // MinimalBendingRoutingEngine bound to itself from both regular constructors.
            return new MinimalBendingRoutingEngine(this);
        }

        #region Geometry

        /// <summary>
        /// Calculates outline area of the element.
        /// </summary>
        /// <param name="unitType">The unit type in which the geometry will be calculated.</param>
        /// <param name="pen">Pen to be used in outline geometry calculations.</param>
        /// <param name="flatten">The flatten flag.</param>
        /// <returns>The outline area geometry.</returns>
        protected override GraphicsPath CalculateOutlineArea(MeasurementUnitType unitType, Pen pen, bool flatten)
        {
            //Need to pretend that container doesn't include other elements for the outline calculation
            //because outline area calculations must not include contained elements.
            this.geometryIncludesContainedElements = false;
            // The flag is cleared so that any GetGeometry call made by the base calculation
            // returns only the container's own shape. The flag is set back as soon as the base
            // returns.
            GraphicsPath gp = base.CalculateOutlineArea(unitType, pen, flatten);
            this.geometryIncludesContainedElements = true;
            return gp;
        }

        #endregion

        /// <summary>
        /// Returns a value indicating if this container and all its contained elements
        /// can be combined with the other elements of the <see cref="Page"/>.
        /// </summary>
        /// <returns><see langword="true"/> if this container and all its contained elements
        /// can be combined with the other elements of the <see cref="Page"/>,
        /// <see langword="false"/> otherwise.</returns>
        public override bool CanBeCombined()
        {
            //Checks if this container can be combined with other elements
            if (!base.CanBeCombined())
                return false;

            // and checks if all contained elements also can be combined
            foreach (Element element in Elements)
            {
                // A child that cannot be combined blocks the whole container. When the container
                // has a non-empty Angle, any ElementPicture child blocks it as well.
                if (!element.CanBeCombined())
                    return false;
                if (!Angle.IsEmpty)
                    if (element is ElementPicture)
                        return false;
            }

            return true;
        }

        /// <summary>
        /// Clears data related to the <see cref="IxdaLio.DrariRix.Page"/> that the container is on.
        /// </summary>
        protected internal override void ClearPageData()
        {
            // Base page data is cleared first. The children are left alone while the page is being
            // deserialized.
            base.ClearPageData();

            //Checks if the page is being deserialized
            if (!Page.Deserializing)
            {
                //Checks contained elements to see if they also need to 
                //have their page data cleared
                for (int i = Elements.Count - 1; i >= 0; i--)
                {
                    // A child's ClearPageData can change the collection, so the loop runs
                    // backwards. It clamps i to the last valid index whenever the count has
                    // dropped below it.
                    Elements[i].ClearPageData();
                    if (i >= Elements.Count)
                        i = Elements.Count - 1;
                }
            }
        }

        /// <summary>
        /// Clones and adds the element to the specified container.
        /// </summary>
        /// <param name="element">The element to clone and add.</param>
        /// <returns>The newly created element.</returns>
        public virtual Element CloneElementToContainer(Element element)
        {
            // The clone goes to the end of Elements when the source is on the same page and
            // CompareZOrder against its container is positive. When the source sits directly on a
            // Page, the comparison is made against the element itself instead. Every other case
            // with an Element or Page container inserts at index 0, and a source in any other kind
            // of container keeps the end position.
            int index = Elements.Count;
            if (element.Container is Element)
            {
                if ((Page == element.Page) && (CompareZOrder(element.Container as Element) > 0))
                    index = Elements.Count;
                else
                    index = 0;
            }
            else if (element.Container is Page)
            {
                if ((Page == element.Page) && (CompareZOrder(element) > 0))
                    index = Elements.Count;
                else
                    index = 0;
            }
            // PasteToContainer receives the chosen index by reference and can update it while
            // inserting the clipping data.
            return element.GetClippingData().PasteToContainer(this, ref index);
        }

        /// <summary>
        /// Clones the properties into the specified element for the Clone method.
        /// </summary>
        /// <param name="shallowCopy">The element, which is a clone of the original object.</param>
        /// <param name="resetNontransferableData">A flag that specifies if not transferable data that can not be processed should be initialized to default values.</param>
        protected override void CloneInternals(BaseObject shallowCopy, bool resetNontransferableData)
        {
            // After the base copy, each container-owned object is rebuilt or cloned for the copy:
            // collection, scaling snapshot, spacing, engines and grid.
            base.CloneInternals(shallowCopy, resetNontransferableData);

            if (shallowCopy is ElementContainer)
            {
                ElementContainer copy = (ElementContainer)shallowCopy;

                // The copy is unlocked while its collection and engines are replaced, and it
                // receives this container's lock state back at the end.
                copy.Locked = false;

                // The copy takes this container's rectangle and drops its cached conversion
                // queues, which are built from the rectangle's width and height.
                copy.boundingRect = BoundingRectangle;
                copy.Cache.Remove("ContainerToCartesianTransforms");
                copy.Cache.Remove("CartesianToContainerTransforms");

                if (elements != null)
                {
                    copy.RaisePropertyChangingEvent("Elements");
                    // The collection the copy currently holds is handed to DisposableObjects
                    // rather than disposed here. It is filed under the copy's Root, or under the
                    // copy itself when the copy has a ProxyOwner.
                    if (copy.elements != null)
                        DisposableObjects.AddDisposableObject(copy.ProxyOwner == null ? copy.Root : copy, copy.elements, false);
                    // The cloned collection's Owner is pointed at the copy so that the new
                    // collection belongs to it, not to this container.
                    copy.elements = (ContainerElementCollection)this.elements.Clone();
                    copy.elements.Owner = copy;
                    copy.RaisePropertyChangedEvent("Elements");
                }
                if (savedSizesForScaling != null)
                {
                    copy.RaisePropertyChangingEvent("SavedSizesForScaling");
                    Hashtable tempSizes = new Hashtable();
                    // Entries are matched between original and copy through the Elements name
                    // indexer, so the mapping depends on each child keeping a unique name through
                    // the clone. The copy's own entry keeps this container's saved bounding size.
                    tempSizes[copy] = (Size2D)savedSizesForScaling[this];
                    foreach (Element element in this.Elements)
                    {
                        Element copyElement = copy.Elements[element.Name];
                        tempSizes[copyElement] = (Size2D)savedSizesForScaling[element];
                    }
                    copy.savedSizesForScaling = tempSizes;
                    copy.RaisePropertyChangedEvent("SavedSizesForScaling");
                }
                if (savedLocationsForScaling != null)
                {
                    copy.RaisePropertyChangingEvent("SavedLocationsForScaling");
                    // The locations table has no entry for the container itself, matching what
                    // Scale stores.
                    Hashtable tempLocations = new Hashtable();
                    foreach (Element element in this.Elements)
                    {
                        Element copyElement = copy.Elements[element.Name];
                        tempLocations[copyElement] = (Point2D)savedLocationsForScaling[element];
                    }
                    copy.savedLocationsForScaling = tempLocations;
                    copy.RaisePropertyChangedEvent("SavedLocationsForScaling");
                }
                // The setter ends with useContainerLayoutDirection false in every case, so the
                // copy keeps this direction instead of following its parent.
                copy.LayoutDirection = this.layoutDirection;

                copy.RaisePropertyChangingEvent("Spacing");
                if (copy.spacing != null)
                    DisposableObjects.AddDisposableObject(copy.ProxyOwner == null ? copy.Root : copy, copy.spacing, false);
                // Spacing is read through the property, so an inherited value is refreshed from
                // the parent before it is cloned. The copy then owns its spacing rather than
                // inheriting it.
                copy.spacing = (Spacing)this.Spacing.Clone();
                copy.spacing.Owner = copy;
                copy.useContainerSpacing = false;
                copy.RaisePropertyChangedEvent("Spacing");

                // Engines are cloned against the copy and assigned through the setters. The
                // setters unhook the old engine, notify finalized children, register the new type
                // and hook the new engine. A null layout engine leaves the copy's getter free to
                // build one later.
                if (layoutEngine != null)
                    copy.LayoutEngine = layoutEngine.Clone(copy);
                else
                    copy.LayoutEngine = null;
                if (routingEngine != null)
                    copy.RoutingEngine = routingEngine.Clone(copy);
                else
                    copy.RoutingEngine = null;

                // Any grid the copy still references is disposed and dropped. The HitTestingGrid
                // getter builds a fresh one for the copy when it is first needed.
                if (copy.hitTestingGrid != null)
                {
                    copy.hitTestingGrid.Dispose();
                    copy.hitTestingGrid = null;
                }

                copy.Locked = locked;
                copy.applyingTransforms = 0;
            }
        }

        /// <summary>
        /// A part of the IxdaLio.DrariRix.Elements.Element.GetContextMenu implementation
        /// for the element-specific actions, settings or other data.
        /// </summary>
        /// <param name="activeObjects">The list of current active objects.</param>
        /// <param name="context">The context of the IxdaLio.DrariRix.Elements.Element.GetContextMenu call.</param>
        /// <param name="interactiveLogicalLocation">The interactive diagram location.</param>
        /// <param name="menu">Te context menu.</param>
        public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
        {
            base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

            // New items are inserted at the top of the menu, with magicIndex marking the next
            // insert position. For example, when all objects are containers and conversion is
            // possible, Normalize lands at 0, a separator at 1 and To shape at 2. If the base had
            // already added items, a further separator at 3 divides them from those items.
            bool menuHasItems = menu.MenuItems.Count > 0;
            MenuItem item = null;
            int magicIndex = 0;

            bool allContainers = true;
            bool convertToShapeEnabled = CanBeConverted();

            // With one context object, allContainers stays true and To shape depends only on this
            // container. With several, a single non-container disables both items, while any
            // convertible container enables To shape.
            if (ContextMenuObjects.Count > 1)
            {
                foreach (Object obj in ContextMenuObjects)
                {
                    if (!(obj is ElementContainer))
                    {
                        allContainers = false;
                        convertToShapeEnabled = false;
                        break;
                    }

                    if (!convertToShapeEnabled && ((ElementContainer)obj).CanBeConverted())
                        convertToShapeEnabled = true;
                }
            }

            if (allContainers)
            {
                item = new MenuItem("Normalize bounding rectangle", new EventHandler(OnContextMenuNormalizeItemClicked));
                menu.MenuItems.Add(magicIndex, item);
                magicIndex++;
            }
            if (convertToShapeEnabled)
            {
                if (allContainers)
                {
                    item = new MenuItem("-");
                    menu.MenuItems.Add(magicIndex, item);
                    magicIndex++;
                }

                item = new MenuItem("To &shape", new EventHandler(OnContextMenuToShapeClicked));
                menu.MenuItems.Add(magicIndex, item);
                magicIndex++;
            }

            if (menuHasItems && magicIndex > 0)
                menu.MenuItems.Add(magicIndex, new MenuItem("-"));
        }

        #region IElementContainer implementation

        void IElementContainer.AddElement(Element element)
        {
            // The ancestor chain is collected outermost first, starting at this container. It
            // stops at the first container that is deserializing, has delayed collection events,
            // or is a Group that normalizes automatically. An invisible element leaves the list
            // empty, so no render-area events are raised for it.
            SimpleElementCollection containerList = new SimpleElementCollection();
            if (!Deserializing)
            {
                if (element.Visible)
                {
                    for
                    (
                        ElementContainer container = this;
                        container != null && !container.Deserializing &&
                            !container.Elements.IsCollectionChangedEventDelayed &&
                            !(container is Group && ((Group)container).NormalizeAutomatically);
                        container = container.Container as ElementContainer
                    )
                        containerList.Insert(0, container);
                }
                foreach (ElementContainer container in containerList)
                {
                    // Each listed container announces the change and drops its cached bounds,
                    // point bounds, render area and geometry, all of which the new child makes
                    // stale.
                    container.RaiseRenderAreaChangingEvent();
                    //Invalidates the render area of the container
                    container.Cache.Remove("Bounds", false);
                    container.Cache.Remove("ElementPointsBounds", true);
                    container.Cache.Remove("RenderArea", true);
                    container.Cache.Remove("ElementGeometry", true);
                }
                // The scaling snapshot is discarded because it has no entry for the new child.
                // While collection events are delayed it is kept, and the outermost EndUpdate
                // discards it instead.
                if (!Elements.IsCollectionChangedEventDelayed)
                {
                    SavedLocationsForScaling = null;
                    SavedSizesForScaling = null;
                }
            }
            // The derived-type hook runs between the Changing and Changed notifications of the
            // listed ancestors.
            OnAddElement(element);

            //These actions should always be taken no matter what - 
            //these are needed for the modeling and the diagram to remain consistent
            if (!Deserializing)
            {
                // The grid and both engines learn of the element even when it is invisible. Only
                // RenderAreaChanged is limited to the listed ancestors.
                if (hitTestingGrid != null)
                    hitTestingGrid.AddElement(element);
                if (routingEngine != null)
                    routingEngine.AddElement(this, element);
                if (layoutEngine != null)
                    layoutEngine.AddElement(this, element);
                foreach (ElementContainer container in containerList)
                    container.RaiseRenderAreaChangedEvent();
            }
        }

        IGeometryPrimitive IElementContainer.CartesianToContainer(IGeometryPrimitive primitive)
        {
            // A null queue means the page coordinate system needs no flip, or the container has no
            // page or is disposed. In those cases the primitive is returned unchanged.
            TransformOperationQueue transforms = CartesianToContainerTransforms;
            if (transforms != null)
            {
                primitive = primitive.Transform(transforms);
                // A disposable result of the transform is registered with DisposableObjects under
                // this element's Root.
                if (primitive is IDisposable)
                    DisposableObjects.AddDisposableObject(this.Root, primitive as IDisposable, true);
            }
            return primitive;
        }

        /// <summary>
        /// Points use TransformPoint, rectangles use Transform and sizes use TransformVector. All
        /// of them follow the same rule: no queue, no change.
        /// </summary>
        Point2D IElementContainer.CartesianToContainer(Point2D point)
        {
            TransformOperationQueue transforms = CartesianToContainerTransforms;
            if (null == transforms)
                return point;
            else
                return transforms.TransformPoint(point);
        }

        Rectangle2D IElementContainer.CartesianToContainer(Rectangle2D rect)
        {
            TransformOperationQueue transforms = CartesianToContainerTransforms;
            if (null == transforms)
                return rect;
            else
                return (Rectangle2D)rect.Transform(transforms);
        }

        Size2D IElementContainer.CartesianToContainer(Size2D size)
        {
            TransformOperationQueue transforms = CartesianToContainerTransforms;
            if (null == transforms)
                return size;
            else
                return (Size2D)transforms.TransformVector(size);
        }

        IGeometryPrimitive IElementContainer.ContainerToCartesian(IGeometryPrimitive primitive)
        {
            // Uses the queue that maps this container's space back to the Cartesian system, with
            // the same null and disposal rules as CartesianToContainer.
            TransformOperationQueue transforms = ContainerToCartesianTransforms;
            if (transforms != null)
            {
                primitive = primitive.Transform(transforms);
                if (primitive is IDisposable)
                    DisposableObjects.AddDisposableObject(this.Root, primitive as IDisposable, true);
            }
            return primitive;
       }

        Point2D IElementContainer.ContainerToCartesian(Point2D point)
        {
            // Same structure as the Cartesian-to-container overloads, using the opposite queue.
            TransformOperationQueue transforms = ContainerToCartesianTransforms;
            if (null == transforms)
                return point;
            else
                return transforms.TransformPoint(point);
        }

        Rectangle2D IElementContainer.ContainerToCartesian(Rectangle2D rect)
        {
            TransformOperationQueue transforms = ContainerToCartesianTransforms;
            if (null == transforms)
                return rect;
            else
                return (Rectangle2D)rect.Transform(transforms);
        }

        Size2D IElementContainer.ContainerToCartesian(Size2D size)
        {
            TransformOperationQueue transforms = ContainerToCartesianTransforms;
            if (null == transforms)
                return size;
            else
                return (Size2D)transforms.TransformVector(size);
        }

        IGeometryPrimitive IElementContainer.ContainerToWorld(IGeometryPrimitive primitive)
        {
            // Converts outward from child space. The bounding location is added, this container's
            // own transforms are applied, and then CoordinateConverter continues up the chain. The
            // input is cloned before offsetting so the caller's primitive is left as it was.
            IGeometryPrimitive shiftedPrimitive = primitive;
            //If the bounding rectangle is offset then the transform must also be offset
            if (!BoundingRectangle.Location.IsEmpty)
            {
                shiftedPrimitive = primitive.Clone() as IGeometryPrimitive;
                shiftedPrimitive.Offset(BoundingRectangle.Location);
            }

            IGeometryPrimitive transformedPrimitive = GetTransformedGeometryPrimitive(shiftedPrimitive);
            IGeometryPrimitive worldPrimitive = CoordinateConverter.ContainerToWorld(this, transformedPrimitive);

            //Dispose temporary points created during conversion
            if (transformedPrimitive is IDisposable && transformedPrimitive != shiftedPrimitive && transformedPrimitive != worldPrimitive)
                (transformedPrimitive as IDisposable).Dispose();
            if (shiftedPrimitive is IDisposable && shiftedPrimitive != primitive && shiftedPrimitive != worldPrimitive)
                (shiftedPrimitive as IDisposable).Dispose();

            return worldPrimitive;
        }

        Point2D IElementContainer.ContainerToWorld(Point2D point)
        {
            //If the bounding rectangle is offset then the transform must also be offset
            point.Offset(BoundingRectangle.Location);

            // Same order as the primitive overload: offset by the bounding location, apply this
            // container's transforms, then convert onward.
            Point2D transformedPoint = GetTransformedPoint(point);
            return CoordinateConverter.ContainerToWorld(this, transformedPoint);
        }

        Size2D IElementContainer.ContainerToWorld(Size2D size)
        {
            // Sizes skip the location offset, since a displacement is independent of the origin.
            // Only this container's transforms and the outer conversion apply.
            Size2D transformedSize = GetTransformedVector(size);
            return CoordinateConverter.ContainerToWorld(this, transformedSize);
        }

        void IElementContainer.ElementRenderAreaChanged(Element element)
        {
            // The derived hook runs first. The grid and ancestors are then updated only for a
            // direct child that is not keeping its page data while switching containers.
            OnElementRenderAreaChanged(element);

            if (!Deserializing && element.Container == this && !element.PreservePageDataOnContainerChange)
            {
                if (hitTestingGrid != null)
                    hitTestingGrid.ElementRenderAreaChanged(element);
                RaiseRenderAreaChangedEvent();
            }
        }

        void IElementContainer.ElementRenderAreaChanging(Element element)
        {
            // Mirrors the Changed handler in reverse order. The container's own event and the grid
            // update come before the derived hook, so listeners see Changing before any derived
            // work.
            if (!Deserializing && element.Container == this && !element.PreservePageDataOnContainerChange)
            {
                RaiseRenderAreaChangingEvent();
                if (hitTestingGrid != null)
                    hitTestingGrid.ElementRenderAreaChanging(element);
            }

            OnElementRenderAreaChanging(element);
        }

        void IElementContainer.ElementsConnected(Element element, Element connectedElement,
            ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
        {
            // Connecting and disconnecting notifications reach only the derived hooks. The layout
            // engine hears only completed connections and disconnections.
            OnElementsConnected(element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);

            //Notify layout engine of the change after all the events have been fired
            //because it applies the changes to the whole container and its elements
            //and takes a while to run.
            if (!Deserializing && layoutEngine != null)
            {
                layoutEngine.ElementsConnected(element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);
            }
        }

        void IElementContainer.ElementsConnecting(Element element, Element connectedElement,
            ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
        {
            // Only the derived hook is called. No cache, grid or engine work is done before a
            // connection is made.
            OnElementsConnecting(element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);
        }

        void IElementContainer.ElementsDisconnected(Element element, Element connectedElement,
            ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
        {
            OnElementsDisconnected(element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);

            //Notify layout engine of the change after all the events have been fired
            //because it applies the changes to the whole container and its elements
            //and takes a while to run.
            if (!Deserializing && layoutEngine != null)
            {
                layoutEngine.ElementsDisconnected(element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);
            }
        }

        void IElementContainer.ElementsDisconnecting(Element element, Element connectedElement,
            ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
        {
            // Only the derived hook is called before a disconnection.
            OnElementsDisconnecting(element, connectedElement, changedConnectionPoint, changedPlugPoint, affectedPlugPoint);
        }

        void IElementContainer.ElementSelectedStateChanged(Element element)
        {
            // True when the child's normal and selected display settings differ and it has visible
            // element points for either value of the flag. In that case, cached areas that include
            // contained elements may change when its selection changes.
            bool RenAndNormalChangingVisibility = (element.Behavior.ShowInNormalState != element.Behavior.ShowInSelectedState)
                && (element.HasVisibleElementPoints(typeof(ElementPoint), true) || element.HasVisibleElementPoints(typeof(ElementPoint), false));
            SimpleElementCollection containerList = new SimpleElementCollection();
            Hashtable invalidateContainers = new Hashtable();
            Hashtable renAreaContainers = new Hashtable();

            // Walks from this container outward, innermost first, and stops at a container that is
            // deserializing or in bulk update. Caches are cleared during the walk, but events wait
            // until the derived hook has run.
            for
            (
                ElementContainer container = this;
                container != null && !container.Deserializing &&
                    !container.BulkUpdate;
                container = container.Container as ElementContainer
            )
            {
                containerList.Add(container);

                // Compares only the Frame bit of the two states; other option bits are
                // ignored.
                bool RenNormalChangingVisibility = ((container.Behavior.ShowInSelectedState & ShowElementAttributes.Frame) !=
                    (container.Behavior.ShowInNormalState & ShowElementAttributes.Frame));

                if (RenNormalChangingVisibility)
                {
                    container.Cache.Remove("FrameRectangleBounds_RenderArea_Normal", false);
                    invalidateContainers[container] = true;
                }

                if (RenAndNormalChangingVisibility || RenNormalChangingVisibility)
                {
                    StringCollection caches = new StringCollection();
                    bool selectedState = container.Selected;

                    // Only keys for the container's current state are removed. For example, a
                    // selected container drops keys ending in WithContainedElements_Selected,
                    // which include those built by GetRenderArea and GetElementPointsBounds.
                    // Normal-state RenderArea keys are also dropped when its frame visibility
                    // differs between states.
                    string cacheSearchString = "WithContainedElements_" + (selectedState ? "Selected" : "Normal");

                    foreach (DictionaryEntry cacheEntry in container.Cache)
                    {
                        string name = (string)cacheEntry.Key;

                        if (name.EndsWith(cacheSearchString))
                            caches.Add(name);
                        else if (RenNormalChangingVisibility)
                        {
                            if (name.StartsWith("RenderArea") && name.EndsWith("Normal"))
                                caches.Add(name);
                        }
                    }

                    // Removal waits until enumeration has finished, so the cache is not changed
                    // while it is being enumerated.
                    foreach (string cacheKey in caches)
                        container.Cache.Remove(cacheKey, false);

                    renAreaContainers[container] = true;
                }
            }

            OnElementSelectedStateChanged(element);

            // Events go out innermost first, in the order the list was built. Invalidation follows
            // only for containers whose Frame visibility differs between states.
            foreach (ElementContainer container in containerList)
            {
                if (renAreaContainers.Contains(container))
                    container.RaiseRenderAreaChangedEvent();
                if (invalidateContainers.Contains(container))
                    container.Invalidate();
            }
        }

        void IElementContainer.ElementSelectedStateChanging(Element element)
        {
            // Unlike the Changed handler, this list is outermost first, so RenderAreaChanging
            // reaches the topmost non-batching ancestor before the inner ones.
            SimpleElementCollection containerList = new SimpleElementCollection();

            for
            (
                ElementContainer container = this;
                container != null && !container.Deserializing &&
                    !container.BulkUpdate;
                container = container.Container as ElementContainer
            )
            {
                containerList.Insert(0, container);
            }

            bool RenAndNormalChangingVisibility = (element.Behavior.ShowInNormalState != element.Behavior.ShowInSelectedState)
                && (element.HasVisibleElementPoints(typeof(ElementPoint), true) || element.HasVisibleElementPoints(typeof(ElementPoint), false));

            foreach (ElementContainer container in containerList)
            {
                // As in the Changed handler, only the Frame bit of the two display states is
                // compared.
                bool RenSelectedChangingVisibility = ((container.Behavior.ShowInSelectedState & ShowElementAttributes.Frame) !=
                    (container.Behavior.ShowInNormalState & ShowElementAttributes.Frame));

                if (RenSelectedChangingVisibility)
                    container.Invalidate();

                if (RenAndNormalChangingVisibility || RenSelectedChangingVisibility)
                    container.RaiseRenderAreaChangingEvent();
            }

            OnElementSelectedStateChanging(element);
        }

        void IElementContainer.ElementSizePositionChanged(Element element)
        {
            SimpleElementCollection containerList = new SimpleElementCollection();
            // Nothing is collected for an invisible element, for an element of another container,
            // or for one keeping page data across a container change. The walk also stops at a
            // deserializing, bulk-updating or automatically normalizing Group ancestor.
            if (!Deserializing && element.Container == this && !element.PreservePageDataOnContainerChange && element.Visible)
            {
                for
                (
                    ElementContainer container = this;
                    container != null && !container.Deserializing &&
                        !container.BulkUpdate &&
                        !(container is Group && ((Group)container).NormalizeAutomatically);
                    container = container.Container as ElementContainer
                )
                {
                    containerList.Add(container);
                    //Invalidates the render area of the container
                    container.Cache.Remove("Bounds", false);

                    // Any cache key containing WithContainedPrimitives is cleared too. The keys
                    // are collected first so the cache is not changed while being enumerated.
                    StringCollection withPrimitivesKeys = new StringCollection();
                    foreach (DictionaryEntry cacheEntry in container.Cache)
                    {
                        string key = (string)cacheEntry.Key;
                        if (key.IndexOf("WithContainedPrimitives") != -1)
                            withPrimitivesKeys.Add(key);
                    }
                    foreach (string key in withPrimitivesKeys)
                        container.Cache.Remove(key, false);
                }
            }

            OnElementSizePositionChanged(element);

            //These actions should always be taken no matter what - 
            //these are needed for the modeling and the diagram to remain consistent
            if (!Deserializing && element.Container == this && !element.PreservePageDataOnContainerChange)
            {
                // The engines are told about the move even for an invisible child, because the
                // Visible check guards only the ancestor events above.
                if (RoutingEngine != null)
                    RoutingEngine.ElementSizePositionChanged(element);
                if (LayoutEngine != null)
                    LayoutEngine.ElementSizePositionChanged(element);
                foreach (ElementContainer container in containerList)
                    container.RaiseRenderAreaChangedEvent();
            }
        }

        void IElementContainer.ElementSizePositionChanging(Element element)
        {
            // Ancestors are listed outermost first, so the outer render areas announce the change
            // before the inner ones.
            if (!Deserializing && element.Container == this && !element.PreservePageDataOnContainerChange)
            {
                SimpleElementCollection containerList = new SimpleElementCollection();
                for
                (
                    ElementContainer container = this;
                    container != null && !container.Deserializing &&
                        !container.BulkUpdate &&
                        !(container is Group && ((Group)container).NormalizeAutomatically);
                    container = container.Container as ElementContainer
                )
                    containerList.Insert(0, container);

                foreach (ElementContainer container in containerList)
                    container.RaiseRenderAreaChangingEvent();
            }

            OnElementSizePositionChanging(element);
        }

        void IElementContainer.ElementVisibilityChanged(Element element)
        {
            SimpleElementCollection containerList = new SimpleElementCollection();
            // Visibility itself is what changed, so the element's Visible flag is not part of this
            // guard, and neither is PreservePageDataOnContainerChange.
            if (!Deserializing && element.Container == this)
            {
                for
                (
                    ElementContainer container = this;
                    container != null && !container.Deserializing &&
                        !container.BulkUpdate &&
                        !(container is Group && ((Group)container).NormalizeAutomatically);
                    container = container.Container as ElementContainer
                )
                {
                    containerList.Add(container);
                    // A selected child under an unselected ancestor makes that ancestor invalidate
                    // itself here and again after the engines and grid have been told.
                    if (element.Selected && !container.Selected)
                        container.Invalidate();

                    //Invalidates the render area of the container
                    container.Cache.Remove("Bounds", false);

                    StringCollection withPrimitivesKeys = new StringCollection();
                    foreach (DictionaryEntry cacheEntry in container.Cache)
                    {
                        string key = (string)cacheEntry.Key;
                        if (key.IndexOf("WithContainedPrimitives") != -1)
                            withPrimitivesKeys.Add(key);
                    }
                    foreach (string key in withPrimitivesKeys)
                        container.Cache.Remove(key, false);
                }
            }

            OnElementVisibilityChanged(element);

            //These actions should always be taken no matter what - 
            //these are needed for the modeling and the diagram to remain consistent
            if (!Deserializing && element.Container == this)
            {
                // The grid is updated here as well as both engines, unlike the size and position
                // handler.
                if (RoutingEngine != null)
                    RoutingEngine.ElementVisibilityChanged(element);
                if (LayoutEngine != null)
                    LayoutEngine.ElementVisibilityChanged(element);
                if (hitTestingGrid != null)
                    hitTestingGrid.ElementVisibilityChanged(element);

                foreach (ElementContainer container in containerList)
                {
                    container.RaiseRenderAreaChangedEvent();
                    if (element.Selected && !container.Selected)
                        container.Invalidate();
                }
            }
        }

        void IElementContainer.ElementVisibilityChanging(Element element)
        {
            if (!Deserializing && element.Container == this)
            {
                // Ancestors are listed outermost first and announce the coming change before the
                // derived hook runs.
                SimpleElementCollection containerList = new SimpleElementCollection();

                for
                (
                    ElementContainer container = this;
                    container != null && !container.Deserializing &&
                        !container.BulkUpdate &&
                        !(container is Group && ((Group)container).NormalizeAutomatically);
                    container = container.Container as ElementContainer
                )
                {
                    containerList.Insert(0, container);
                }

                foreach (ElementContainer container in containerList)
                {
                    container.RaiseRenderAreaChangingEvent();
                }
            }
            OnElementVisibilityChanging(element);
        }

        void IElementContainer.RemoveElement(Element element)
        {
            // Same structure as AddElement: ancestors outermost first, cached areas dropped, the
            // snapshot discarded unless events are delayed, the derived hook, then the grid,
            // engines and RenderAreaChanged.
            SimpleElementCollection containerList = new SimpleElementCollection();
            if (!Deserializing)
            {
                if (element.Visible)
                {
                    for
                    (
                        ElementContainer container = this;
                        container != null && !container.Deserializing &&
                            !container.Elements.IsCollectionChangedEventDelayed &&
                            !(container is Group && ((Group)container).NormalizeAutomatically);
                        container = container.Container as ElementContainer
                    )
                        containerList.Insert(0, container);
                }
                foreach (ElementContainer container in containerList)
                {
                    container.RaiseRenderAreaChangingEvent();
                    //Invalidates the render area of the container
                    container.Cache.Remove("Bounds", false);
                    container.Cache.Remove("ElementPointsBounds", true);
                    container.Cache.Remove("RenderArea", true);
                    container.Cache.Remove("ElementGeometry", true);
                }
                if (!Elements.IsCollectionChangedEventDelayed)
                {
                    SavedLocationsForScaling = null;
                    SavedSizesForScaling = null;
                }
            }
            OnRemoveElement(element);

            //These actions should always be taken no matter what - 
            //these are needed for the modeling and the diagram to remain consistent
            if (!Deserializing)
            {
                if (hitTestingGrid != null)
                    hitTestingGrid.RemoveElement(element);
                if (routingEngine != null)
                    routingEngine.RemoveElement(this, element);
                if (layoutEngine != null)
                    layoutEngine.RemoveElement(this, element);
                foreach (ElementContainer container in containerList)
                    container.RaiseRenderAreaChangedEvent();
            }
        }

        IGeometryPrimitive IElementContainer.WorldToContainer(IGeometryPrimitive primitive)
        {
            // Reverses ContainerToWorld. CoordinateConverter brings the primitive into this
            // container's parent space, inverted transforms undo this container's own transforms,
            // and the bounding location is subtracted last.
            IGeometryPrimitive convertedPrimitive = CoordinateConverter.WorldToContainer(this, primitive);
            IGeometryPrimitive inversePrimitive = GetInvertedGeometryPrimitive(convertedPrimitive);
            IGeometryPrimitive inverseShiftedPrimitive = inversePrimitive;
            //If the bounding rectangle is offset then the transform must also be offset
            //This could opt to make a clone of the point in certain conditions (I.E. the converted primitive,
            //but is opting to make a clone all the time. (Risk is low because this does not happen often)
            if (!BoundingRectangle.Location.IsEmpty)
            {
                // A clone is taken only when the earlier steps handed back the caller's own
                // object, so the offset never changes the input.
                if (inverseShiftedPrimitive == primitive)
                    inverseShiftedPrimitive = primitive.Clone() as IGeometryPrimitive;
                inverseShiftedPrimitive.Offset(-BoundingRectangle.Location);
            }

            //Dispose temporary points
            if (convertedPrimitive is IDisposable && convertedPrimitive != primitive && convertedPrimitive != inversePrimitive)
                (convertedPrimitive as IDisposable).Dispose();
            // Intermediates that are neither the converted, inverted nor returned object are
            // disposed. When a step returns its argument, nothing is freed twice.
            if (inversePrimitive is IDisposable && inversePrimitive != convertedPrimitive && inversePrimitive != inverseShiftedPrimitive)
                (inversePrimitive as IDisposable).Dispose();

            return inverseShiftedPrimitive;
        }

        Point2D IElementContainer.WorldToContainer(Point2D point)
        {
            // Point form of the same order: outer conversion, inverted transforms, then
            // subtraction of the bounding location.
            Point2D convertedPoint = CoordinateConverter.WorldToContainer(this, point);
            convertedPoint = GetInvertedPoint(convertedPoint);
            convertedPoint.Offset(-BoundingRectangle.Location);
            return convertedPoint;
        }

        Size2D IElementContainer.WorldToContainer(Size2D size)
        {
            // Sizes skip the location shift, as in ContainerToWorld.
            Size2D convertedSize = CoordinateConverter.WorldToContainer(this, size);
            convertedSize = GetInvertedVector(convertedSize);
            return convertedSize;
        }

        #endregion //IElementContainer implementation

        /// <summary>
        /// Deserializes the object info part for the element.
        /// </summary>
        [Description("Deserializes the object info part for the element.")]
        protected override void DeserializeObjectInfo
        (
            StructuredDeserializationArchive archive
        )
        {
            base.DeserializeObjectInfo(archive);

            // The archive version gates each field group. The read order must stay identical to
            // SerializeObjectInfo, which writes version 1.0.0.4.
            int version = archive.ReadVersion
            (
                1, 0, 0, 4
            );

            if (version >= DottedVersion.BuildVersion(1, 0, 0, 3))
                routingEngine = archive.ReadObject() as IRoutingEngine;
            else
                routingEngine = BuildRoutingEngine();

            // The engine is paused while the rest of the container is read and resumed after
            // Locked.
            if (null != RoutingEngine)
                RoutingEngine.Pause();

            elements = archive.ReadObject() as ContainerElementCollection;
            boundingRect = DomSerializationHelper.ReadRectangle2D(archive);

            if (version < DottedVersion.BuildVersion(1, 0, 0, 1))
            {
                savedSizesForScaling = null;
                savedLocationsForScaling = null;
            }
            else
            {
                // The count includes the container's own size entry. With 3 children the stored
                // count is 4, so i runs -1, 0, 1, 2. Index -1 reads the container size, and each
                // other index reads a size and a location for Elements[i], so the children must
                // already have been read in the same order.
                int count = archive.ReadInt32();
                if (count > 0)
                {
                    savedSizesForScaling = new Hashtable();
                    savedLocationsForScaling = new Hashtable();
                    for(int i = -1; i < count -1; i++)
                    {
                        if (i == -1)
                            savedSizesForScaling[this] = DomSerializationHelper.ReadSize2D(archive);
                        else
                        {
                            Element element = Elements[i];
                            savedSizesForScaling[element] = DomSerializationHelper.ReadSize2D(archive);
                            savedLocationsForScaling[element] = DomSerializationHelper.ReadPoint2D(archive);
                        }
                    }
                }
                else
                {
                    savedSizesForScaling = null;
                    savedLocationsForScaling = null;
                }
            }
            if (version < DottedVersion.BuildVersion(1, 0, 0, 2))
            {
                useContainerLayoutDirection = true;
                layoutDirection = LayoutDirection.TopToBottom;

                useContainerSpacing = true;
                spacing = new Spacing(this);
            }
            else
            {
                layoutEngine = archive.ReadObject() as ILayoutEngine;

                useContainerLayoutDirection = archive.ReadBoolean();
                if (useContainerLayoutDirection == false || version < DottedVersion.BuildVersion(1, 0, 0, 4))
                    layoutDirection = (LayoutDirection)archive.ReadInt32();
                else
                    layoutDirection = LayoutDirection.TopToBottom;
                if (version == DottedVersion.BuildVersion(1, 0, 0, 2))
                {
                    bool deletedRoutingEngineSnapToGridPoints = archive.ReadBoolean();
                    int deletedRoutingEngineGapSize = archive.ReadInt32();
                    if (deletedRoutingEngineGapSize == 1)
                        //old default routing engine - assigns new one based on new serialized var
                        RoutingEngine = null;
                }

                useContainerSpacing = archive.ReadBoolean();
                if (useContainerSpacing == false || version < DottedVersion.BuildVersion(1, 0, 0, 4))
                    spacing = (Spacing)archive.ReadObject();
                else
                    spacing = new Spacing(this);
            }

            // Locked is the last field in every version.
            locked = archive.ReadBoolean();
            if (null != RoutingEngine)
                RoutingEngine.Resume();

            // Transform nesting restarts at 0 for the freshly read container.
            applyingTransforms = 0;

            // Events are hooked only now, after the engines and spacing read from the archive have
            // replaced whatever the fields held before.
            HookLayoutEngineEvents();
            HookRoutingEngineEvents();
            HookSpacingEvents();
        }

        public void EndUpdate()
        {
            // Resumes routing, layout and collection events, matching the parameterless
            // BeginUpdate.
            EndUpdate(true, true, true);
        }

        /// <summary>
        /// Indicates to the element that the bulk update process has ended.
        /// </summary>
        /// <param name="resumeRoutingEngine">A flag that specifies if routing should be resumed.</param>
        /// <param name="resumeLayoutEngine">A flag that specifies if layout should be resumed.</param>
        /// <param name="resumeContentsUpdateEvents">A flag that specifies if updates should be resumed.</param>
        public virtual void EndUpdate(bool resumeRoutingEngine, bool resumeLayoutEngine, bool resumeContentsUpdateEvents)
        {
            // True only for the call that closes the outermost level, when the counter is about to
            // go from 1 to 0.
            bool decreasingCounter = updateCount == 1;

            // The grid is rebuilt at that point only if routing and contents events are both being
            // resumed.
            if (decreasingCounter & resumeRoutingEngine)
            {
                if (resumeContentsUpdateEvents && hitTestingGrid != null)
                    hitTestingGrid.UpdateGrid(true);
            }
            // Engines are resumed on any level whenever they report being paused, even before the
            // outermost level closes.
            if (resumeLayoutEngine && LayoutEngine != null && LayoutEngine.IsPaused)
                LayoutEngine.Resume();
            if (resumeRoutingEngine && RoutingEngine != null && RoutingEngine.IsPaused)
                RoutingEngine.Resume();

            if (resumeContentsUpdateEvents)
                Elements.DelayCollectionChangedEvent(false, true);

            // Closes the page level opened by the matching BeginUpdate.
            if (this.Page != null)
                this.Page.EndUpdate(false, false, false);

            if (decreasingCounter)
                RaisePropertyChangingEvent("BulkUpdate");
            // The counter drops between the BulkUpdate Changing and Changed events, mirroring
            // BeginUpdate.
            updateCount--;
            if (decreasingCounter)
            {
                RaisePropertyChangedEvent("BulkUpdate");
                // Leaving bulk mode discards the scaling snapshot. This includes one that
                // AddElement or RemoveElement kept while collection events were delayed.
                SavedLocationsForScaling = null;
                SavedSizesForScaling = null;

                //Check if any container up the chain is in the bulk update mode
                for
                (
                    ElementContainer container = this;
                    container != null && !container.Deserializing &&
                         !container.BulkUpdate;
                    container = container.Container as ElementContainer
                )
                {
                    // This container is no longer batching, so the walk starts with it. It climbs
                    // until an ancestor is still batching or deserializing, and drops cached
                    // bounds, hit area, geometry, render area and point bounds so the next query
                    // recomputes them.
                    container.Cache.Remove("Bounds", false);
                    container.Cache.Remove("HitTestArea", true);
                    container.Cache.Remove("ElementGeometry", true);
                    container.Cache.Remove("RenderArea", true);
                    container.Cache.Remove("ElementPointsBounds", true);

                    container.RaiseRenderAreaChangedEvent();
                }
                // A normalization requested during the bulk update runs now, with invisible
                // elements excluded.
                if (this.needNormalizeAfterBulkUpdate)
                    this.NormalizeBoundingRectangle(false);

                // When contents events were not resumed by this call, the container still
                // invalidates itself once at the outermost end.
                if (!resumeContentsUpdateEvents)
                    Invalidate();
            }
        }

        /// <summary>
        /// A part of the IxdaLio.DrariRix.Elements.Element.Dispose implementation
        /// for the element-specific disposal and destruction.
        /// </summary>
        protected override void ExecuteDispose()
        {
            // Handlers are detached first, while the fields still reference the objects they were
            // attached to.
            UnhookLayoutEngineEvents();
            UnhookRoutingEngineEvents();
            UnhookSpacingEvents();

            // The collection and spacing are disposed outright, unlike CloneInternals, which hands
            // replaced ones to DisposableObjects.
            if (elements != null)
            {
                elements.Dispose();
                elements = null;
            }
            savedSizesForScaling = null;
            savedLocationsForScaling = null;
            if (spacing != null)
            {
                spacing.Dispose();
                spacing = null;
            }
            if (layoutEngine != null)
            {
                // Engines are disposed only when they implement IDisposable, but the fields are
                // cleared either way.
                if (layoutEngine is IDisposable)
                    (layoutEngine as IDisposable).Dispose();
                layoutEngine = null;
            }
            if (routingEngine != null)
            {
                if (routingEngine is IDisposable)
                    (routingEngine as IDisposable).Dispose();
                routingEngine = null;
            }
            if (hitTestingGrid != null)
            {
                hitTestingGrid.Dispose();
                hitTestingGrid = null;
            }
            // Base disposal runs last, after every container-owned object has been released.
            base.ExecuteDispose();
        }

        #region Transforms

        public override bool FlipX(Point2D point)
        {
            // Each Flip, Rotate, Move and Scale override brackets the base work with the
            // applyingTransforms counter.
            applyingTransforms++;
            bool success = base.FlipX(point);
            applyingTransforms--;
            return success;
        }

        public override bool FlipXY(Point2D point)
        {
            applyingTransforms++;
            bool success = base.FlipXY(point);
            applyingTransforms--;
            return success;
        }

        public override bool FlipY(Point2D point)
        {
            applyingTransforms++;
            bool success = base.FlipY(point);
            applyingTransforms--;
            return success;
        }

        #endregion //Transforms

        #region IHierarchicalObject implementation

        public override BaseObject GetChild(int index, Type type)
        {
            // Elements is exposed as the only child object. It is available under
            // ContainerElementCollection or a subclass type with index 0, and any other type or
            // index throws ArgumentOutOfRangeException.
            if (!type.Equals(typeof(ContainerElementCollection))
                && !type.IsSubclassOf(typeof(ContainerElementCollection)))
                throw new ArgumentOutOfRangeException("type", type,
                    "Specified type does not match supported types for children objects");
            if (index != 0)
                throw new ArgumentOutOfRangeException("index", index, "Only one child object of ContainerElementCollection type. 'index' must be 0");
            return Elements;
        }

        public override int GetChildCount(Type type)
        {
            if (!type.Equals(typeof(ContainerElementCollection))
                && !type.IsSubclassOf(typeof(ContainerElementCollection)))
                throw new ArgumentOutOfRangeException("type", type,
                    "Specified type does not match supported types for children objects.");
            // Any supported type reports exactly one child, the Elements collection.
            return 1;
        }

        #endregion //IHierarchicalObject implementation

        protected virtual ResizeChildren GetContainedElementResizeOption(Element element)
        {
            // Translates a child's ResizeInGroup setting into the ResizeChildren mode that Scale
            // uses. UseParentSettings takes this container's own ResizeChildren, and an unmapped
            // value throws NotImplementedException.
            switch (element.Behavior.ResizeInGroup)
            {
                case ResizeInGroup.RepositionXNoChangeY:
                    return ResizeChildren.RepositionXNoChangeY;
                case ResizeInGroup.NoChangeXScaleY:
                    return ResizeChildren.NoChangeXScaleY;
                case ResizeInGroup.NoChangeXRepositionY:
                    return ResizeChildren.NoChangeXRepositionY;
                case ResizeInGroup.Scale:
                    return ResizeChildren.Scale;
                case ResizeInGroup.Reposition:
                    return ResizeChildren.Reposition;
                case ResizeInGroup.UseParentSettings:
                    return this.Behavior.ResizeChildren;
                case ResizeInGroup.NoChange:
                    return ResizeChildren.NoChange;
                case ResizeInGroup.ScaleXRepositionY:
                    return ResizeChildren.ScaleXRepositionY;
                case ResizeInGroup.ScaleXNoChangeY:
                    return ResizeChildren.ScaleXNoChangeY;
                case ResizeInGroup.RepositionXScaleY:
                    return ResizeChildren.RepositionXScaleY;
                default:
                    throw new NotImplementedException(string.Format("Support for ResizeInGroup.{0} not implemented", element.Behavior.ResizeInGroup));
            }
        }

        /// <summary>
        /// Gets bounds of all element points of the specific type of this element including the contained elements.
        /// </summary>
        /// <param name="elementPointType">The type of element points to get the bounds for.</param>
        /// <param name="onlyVisible">A flag that specifies if only visible element points should be used for calculations.</param>
        /// <param name="selected">The selected state. Specify, if the element point count should be calculated in the selected state or a normal state.</param>
        /// <returns>The element points bounds for a selected or a normal state of the element depending on the <paramref name="selected"/> parameter.</returns>
        public override Rectangle2D GetElementPointsBounds(Type elementPointType, bool onlyVisible, bool selected)
        {
            if (elementPointType == null)
                throw new ArgumentNullException("elementPointType");

            // The key records type, state and visibility mode. For example, type ElementPoint with
            // onlyVisible true and selected false gives
            // ElementPointsBounds_ElementPoint_WithContainedElements_Normal, while onlyVisible
            // false ends in _All whatever selected is.
            String cacheKey = "ElementPointsBounds_" + elementPointType.Name + "_WithContainedElements_" + (onlyVisible ? (selected ? "Selected" : "Normal") : "All");

            //First of all the cache is checked
            if (Cache.Contains(cacheKey))
                return (Rectangle2D)Cache[cacheKey];

            // Starts from the container's own point bounds and unions each visible child's bounds.
            // Each child's bounds are mapped from that child's space to the world and back into
            // this container's space.
            Rectangle2D bounds = base.GetElementPointsBounds(elementPointType, onlyVisible, selected);

            foreach (Element element in Elements)
            {
                if (!element.Visible)
                    continue;
                IGeometryPrimitive primitive = (IGeometryPrimitive)element.GetElementPointsBounds(elementPointType, onlyVisible);
                // A child whose point bounds have an empty size contributes nothing, so a child
                // without points does not stretch the result to its origin.
                if (!primitive.Bounds.Size.IsEmpty)
                {
                    primitive = CoordinateConverter.ContainerToWorld(element, primitive);
                    primitive = CoordinateConverter.WorldToContainer(this, primitive);
                    bounds.Union(primitive.Bounds);
                }
            }
            // The result stays cached until selection, add, remove, or the end of a bulk update
            // drops ElementPointsBounds entries.
            Cache.Add(cacheKey, bounds, true);
            return bounds;
        }

        /// <summary>
        /// Returns a collection of elements within the container that intersect a specified rectangle.
        /// These elements can include this container and other containers.
        /// </summary>
        /// <param name="bounds">The bounds for which elements intersected should be returned.</param>
        /// <param name="partialOK">Flag that dictates if elements should be included if they only
        /// partially intersect with the bounds or be excluded unless they are entirely contained within the bounds.</param>
        /// <returns>A SimpleElementCollection that contains collection of elements within the container that intersect a
        /// specified bounds.</returns>
        public SimpleElementCollection GetElementsByBounds(Rectangle2D bounds, bool partialOK)
        {
            // Works in page coordinates: the container's render area and each child's bounds are
            // converted to the page before being compared with bounds.
            SimpleElementCollection foundElements = new SimpleElementCollection();
            Rectangle2D renArea = GetRenderArea();
            renArea = CoordinateConverter.ContainerToPage(this, renArea).Bounds;

            // When the bounds enclose the container's whole render area, every child is returned,
            // visible or not, without further checks.
            if (bounds.Contains(renArea))
                return new SimpleElementCollection(Elements);

            IList list = Elements;
            // The HitTestingGrid getter creates a grid on first use, so the candidates come from
            // the grid's list for these bounds.
            if (HitTestingGrid != null)
                list = HitTestingGrid.GetElementsForHitTesting(bounds);

            for (int i = 0; i < list.Count; i++)
            {
                Element element = (Element)list[i];

                //Obtains the rectangular bounds of the container and its contents
                Rectangle2D rect = CoordinateConverter.ContainerToPage(element, element.Bounds).Bounds;
                // partialOK accepts any overlap. Otherwise the child's page-space bounds must lie
                // entirely inside.
                if ((partialOK && bounds.IntersectsWith(rect)) || bounds.Contains(rect))
                    foundElements.Add(element);
            }

            return foundElements;
        }

        /// <summary>
        /// Returns this container primitive (no transforms) with the container's transform primitives added.
        /// </summary>
        /// <returns>The array of geometry for top-level primitives for this container.</returns>
        protected internal override IGeometryPrimitive[] GetGeometry(bool includeElementText)
        {
            // With the flag cleared, only the container's own geometry is returned, and it is not
            // cached.
            if (!geometryIncludesContainedElements)
                return base.GetGeometry(includeElementText);
            // Keys differ by text inclusion, for example
            // ElementGeometry_WithText_WithContainedElements versus
            // ElementGeometry_WithContainedElements.
            string cacheKey = "ElementGeometry" + (includeElementText ? "_WithText" : "") + "_WithContainedElements";
            // Array.Clone is shallow, so callers get a new array that holds the same primitive
            // objects as the cache.
            if (this.Cache.Contains(cacheKey))
                return ((this.Cache[cacheKey] as IGeometryPrimitive[]).Clone()) as IGeometryPrimitive[];

            ArrayList list = new ArrayList();

            //Collects geometry from contained elements
            foreach (Element element in elements)
            {
                if (element.Visible)
                {
                    // Each child's primitives are cloned first, so the transforms and offsets
                    // below never change the objects the child handed out.
                    IGeometryPrimitive[] geometry = element.GetGeometry(includeElementText);
                    for (int i = 0; i < geometry.Length; i++)
                    {
                        IGeometryPrimitive primitive = geometry[i];
                        geometry[i] = primitive.Clone() as IGeometryPrimitive;
                    }
                    Point2D boundingLocation = BoundingRectangle.Location;
                    // Children are placed relative to the bounding location. Each primitive
                    // therefore gets the child's transforms and then that location, which brings
                    // it into the same space as the container's own geometry. A pre-transform
                    // clone is disposed when transforming produced a new object.
                    if (!boundingLocation.IsEmpty || !element.IsTransformQueueEmpty)
                    {
                        for (int i = 0; i < geometry.Length; i++)
                        {
                            IGeometryPrimitive originalGeometry = geometry[i];
                            IGeometryPrimitive transformedGeometry = element.GetTransformedGeometryPrimitive(originalGeometry);

                            if (!boundingLocation.IsEmpty)
                                transformedGeometry.Offset(boundingLocation);

                            geometry[i] = transformedGeometry;
                            if (originalGeometry is IDisposable && originalGeometry != transformedGeometry)
                                (originalGeometry as IDisposable).Dispose();
                        }
                    }
                    list.AddRange(geometry);
                }
            }

            //Collects geometry from background
            IGeometryPrimitive[] containerGeometry = base.GetGeometry(includeElementText);
            // The container's own geometry follows the children's in the returned array.
            list.AddRange(containerGeometry);

            IGeometryPrimitive[] array = new IGeometryPrimitive[list.Count];
            if (list.Count > 0)
                list.CopyTo(array, 0);
            this.Cache.Add(cacheKey, array, false);
            return array.Clone() as IGeometryPrimitive[];
        }

        protected internal override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, Attribute[] filter)
        {
            ArrayList list = new ArrayList(base.GetProperties(context, filter));

            // Walks backwards so that RemoveAt does not shift entries still to be checked.
            // Elements is hidden while the container is locked, and each engine property is hidden
            // when the engine is null or has no properties for the filter.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                PropertyDescriptor property = list[i] as PropertyDescriptor;
                bool hide = false;
                if (property.Name == "Elements")
                {
                    if (Locked)
                        hide = true;
                }
                else if (property.Name == "LayoutEngine")
                {
                    hide = LayoutEngine == null;
                    if (LayoutEngine != null)
                        hide = TypeDescriptor.GetProperties(LayoutEngine, filter).Count == 0;
                }
                else if (property.Name == "RoutingEngine")
                {
                    hide = RoutingEngine == null;
                    if (RoutingEngine != null)
                        hide = TypeDescriptor.GetProperties(RoutingEngine, filter).Count == 0;
                }
                if (hide)
                    list.RemoveAt(i);
            }
            return new PropertyDescriptorCollection(list.ToArray(typeof(PropertyDescriptor)) as PropertyDescriptor[]);
        }

        /// <summary>
        /// Gets the render area of the element for the specific type of the element point and state.
        /// </summary>
        /// <param name="elementPointType">The type of element points to get the render area for.</param>
        /// <param name="selected">The selected state. Specify, if the element's render area should
        /// be calculated in the selected state or a normal state.</param>
        /// <returns>The render area for the selected or normal state of the element
        /// depending on the <paramref name="selected"/> parameter.</returns>
        public override Rectangle2D GetRenderArea(Type elementPointType, bool selected)
        {
            String cacheKey;
            // A null type uses one fixed key for both states. Otherwise the key follows the
            // pattern RenderArea_ElementPoint_WithContainedElements_Selected.
            if (elementPointType == null)
                cacheKey = "RenderArea_None_WithContainedElements";
            else
                cacheKey = "RenderArea_" + elementPointType.Name + "_WithContainedElements_" + (selected ? "Selected" : "Normal");

            //First of all the cache is checked
            if (Cache.Contains(cacheKey))
                return (Rectangle2D)Cache[cacheKey];

            // The flag is cleared so the base render area covers only the container's own
            // geometry. The children are added separately below.
            geometryIncludesContainedElements = false;
            Rectangle2D bounds = base.GetRenderArea(elementPointType, selected);
            geometryIncludesContainedElements = true;

            foreach (Element element in elements)
            {
                if (!element.Visible)
                    continue;
                // Unlike GetElementPointsBounds, an empty child area is not skipped before the
                // union.
                IGeometryPrimitive primitive = (IGeometryPrimitive)element.GetRenderArea(elementPointType);
                primitive = CoordinateConverter.ContainerToWorld(element, primitive);
                primitive = CoordinateConverter.WorldToContainer(this, primitive);
                bounds.Union(primitive.Bounds);
            }
            // The result stays cached until a selection, add, remove or bulk-update end drops
            // RenderArea entries.
            Cache.Add(cacheKey, bounds, true);
            return bounds;
        }

        public override Type GetSupportedChildType(int index)
        {
            // Only index 0 is valid, and it always names ContainerElementCollection.
            if (index != 0)
                throw new ArgumentOutOfRangeException("index", index, "Only 1 child type is supported. 'index' must be 0.");
            return typeof(ContainerElementCollection);
        }

        public override int GetSupportedChildTypeCount()
        {
            return 1;
        }

        protected bool HasMultipleSelectedElements()
        {
            // Counts visible children that are selected or that contain a selected descendant, and
            // returns as soon as the count reaches 2. For example, one selected child plus a
            // container holding a selected element gives true.
            int containedElementCount = 0;
            foreach (Element element in Elements)
            {
                if (!element.Visible)
                    continue;
                if (element.Selected || (element is ElementContainer && (element as ElementContainer).HasSelectedElement()))
                {
                    containedElementCount++;
                    if (containedElementCount > 1)
                        return true;
                }
            }
            return false;
        }

        protected internal override bool HasOpenShapeGeometry()
        {
            // True as soon as one visible child reports open geometry. The container's own shape
            // is not consulted.
            foreach (Element element in Elements)
            {
                if (element.Visible)
                    if (element.HasOpenShapeGeometry())
                        return true;
            }
            return false;
        }

        public bool HasSelectedElement()
        {
            // Searches visible children depth-first through nested containers, returning at the
            // first selected one.
            foreach (Element element in Elements)
            {
                if (!element.Visible)
                    continue;
                if (element.Selected)
                    return true;
                if (element is ElementContainer && (element as ElementContainer).HasSelectedElement())
                    return true;
            }
            return false;
        }

        public override bool HasVisibleFrame(bool selected)
        {
            // When asked about the normal state while a descendant is selected, the frame counts
            // as visible if it is visible in either state.
            if (selected || !HasSelectedElement())
                return base.HasVisibleFrame(selected);

            return base.HasVisibleFrame(selected) || base.HasVisibleFrame(!selected);
        }

        public override bool HitTest(Point2D point, IMeasurementUnit padWidth)
        {
            // Works in page coordinates: the render area is converted with ContainerToPage before
            // testing.
            if (!Visible)
                return false;

            //Checks if the point is within the render area
            IGeometryPrimitive renderArea = (IGeometryPrimitive)GetRenderArea();
            renderArea = CoordinateConverter.ContainerToPage(this, renderArea);
            // With a positive pad width, a square twice that width on each side, centered on the
            // point, only has to overlap the render-area bounds; a pad of 2 tests a 4 by 4 square.
            // Otherwise the point must lie inside the render area itself.
            if (padWidth.Value > 0)
            {
                Rectangle2D padRect = Rectangle2D.FromCenter(point, new Size2D(padWidth.MultiplyValue(2), padWidth.MultiplyValue(2)));
                if (!renderArea.Bounds.IntersectsWith(padRect))
                    return false;
            }
            else if (!renderArea.Contains(point))
                return false;
            
            //Checks hit testing of the contained elements first
            if (HitTestContainedElement(point, padWidth) != null)
                return true;

            // and hit test it if the point is within the bounds of the container and not in any contained element
            return base.HitTest(point, padWidth);
        }

        public Element HitTestContainedElement(Point2D point)
        {
            // Pad width Empty makes each child's HitTest fall back to exact containment when its
            // value is not positive.
            return HitTestContainedElement(point, MeasurementUnit.Empty);
        }

        /// <summary>
        /// Returns element within the element container which bounds hit tests specified point or null if no containded element was found.
        /// </summary>
        /// <param name="point">The point to hit test.</param>
        /// <returns>Element class descendant which bounds hit tested the specified point.</returns>
        public virtual Element HitTestContainedElement(Point2D point, IMeasurementUnit padWidth)
        {
            // Candidates from the grid are not checked for visibility here, while the full
            // Elements list is filtered by Visible. The first child in list order that reports a
            // hit is returned.
            ICollection list = null;
            bool checkVisible = false;
            if (HitTestingGrid != null)
                list = HitTestingGrid.GetElementsForHitTesting(point, padWidth);
            else
            {
                list = Elements;
                checkVisible = true;
            }

            foreach (Element element in list)
            {
                if (!checkVisible || element.Visible)
                    if (element.HitTest(point, padWidth))
                        return element;
            }
            return null;
        }

        protected void HookLayoutEngineEvents()
        {
            // Only engines derived from LayoutEngineBase expose these events, so other
            // ILayoutEngine implementations are not watched. Each hook must be balanced by
            // UnhookLayoutEngineEvents before the field is replaced, or the old engine keeps
            // calling this container.
            if (layoutEngine is LayoutEngineBase)
            {
                (layoutEngine as LayoutEngineBase).PropertyChanging +=
                    new PropertyChangedEventHandler(OnLayoutEnginePropertyChanging);
                (layoutEngine as LayoutEngineBase).PropertyChanged +=
                    new PropertyChangedEventHandler(OnLayoutEnginePropertyChanged);

            }
        }

        protected void HookRoutingEngineEvents()
        {
            // Same pattern for RoutingEngineBase. The RoutingEngine setter unhooks before
            // replacing the field and hooks afterwards.
            if (routingEngine is RoutingEngineBase)
            {
                (routingEngine as RoutingEngineBase).PropertyChanging +=
                    new PropertyChangedEventHandler(OnRoutingEnginePropertyChanging);
                (routingEngine as RoutingEngineBase).PropertyChanged +=
                    new PropertyChangedEventHandler(OnRoutingEnginePropertyChanged);
            }
        }

        protected void HookSpacingEvents()
        {
            // The Spacing getter unhooks and rehooks around its copy from the parent, so changes
            // made by inheritance do not reach OnSpacingPropertyChanged.
            if (spacing != null)
            {
                spacing.PropertyChanging += new PropertyChangedEventHandler(OnSpacingPropertyChanging);
                spacing.PropertyChanged += new PropertyChangedEventHandler(OnSpacingPropertyChanged);
            }
        }

        #region Transforms

        public override bool Move(IMeasurementUnit offsetX, IMeasurementUnit offsetY)
        {
            // A zero offset on both axes succeeds without moving anything. Otherwise CanMove can
            // refuse, and then nothing moves.
            if (offsetX.Value != 0 || offsetY.Value != 0)
            {
                if (!CanMove(offsetX, offsetY))
                    return false;
                applyingTransforms++;

                // The offset is mapped through the inverse of this container's transforms so it
                // applies to the untransformed bounding rectangle. Children move with it because
                // they are positioned relative to its location.
                Point2D offset = GetInvertedVector(new Point2D(offsetX, offsetY));
                Rectangle2D boundingRect = BoundingRectangle;
                boundingRect.Offset(offset);
                // KeepCachedGeometryOnMove is held only while the rectangle is assigned, and the
                // finally block clears it even if the setter throws.
                KeepCachedGeometryOnMove = true;
                try
                {
                    BoundingRectangle = boundingRect;
                }
                finally
                {
                    KeepCachedGeometryOnMove = false;
                }

                applyingTransforms--;
            }
            return true;
        }

        #endregion //Transforms

        public override bool NeedRenderSelectionAttributes(IRenderEngine engine)
        {
            // True if the container itself, or any visible child, needs selection attributes
            // rendered.
            if (base.NeedRenderSelectionAttributes(engine))
                return true;

            foreach (Element element in Elements)
                if (element.Visible && element.NeedRenderSelectionAttributes(engine))
                    return true;
            return false;
        }

        public virtual void NormalizeBoundingRectangle(bool includeInvisibleElements)
        {
            // The guard keeps a normalization that is already running from starting a nested one.
            if (!NormalizingBoundingRectangle)
            {
                // During a bulk update the work is deferred to the outermost EndUpdate.
                if (this.BulkUpdate)
                {
                    this.needNormalizeAfterBulkUpdate = true;
                    return;
                }
                // The whole normalization is reported as one atomic action, closed in the finally
                // block below.
                ActionUtility.RaiseStartAtomicActionEvent(DiagramHostInstanceId, "Normalize bounding rectangle", "Normalizes bounding rectangle of the container");
                NormalizingBoundingRectangle = true;
                bool success = true;
                try
                {
                    // The new rectangle is the union of child bounds in child space, shifted by
                    // the current location. For example, with the rectangle at (10, 10) and
                    // children spanning (5, 5) to (50, 50), newRect becomes (15, 15) sized 45 by
                    // 45. The offset is then (-5, -5), so a child at (5, 5) moves to (0, 0) and
                    // keeps its page position.
                    Rectangle2D newRect = Rectangle2D.Empty;
                    // The unit type comes from the page when the rectangle is still empty and a
                    // page exists; otherwise it comes from the rectangle.
                    MeasurementUnitType unitType = BoundingRectangle.IsEmpty && Page != null ? Page.PageUnitType : BoundingRectangle.GetUnitType();
                    foreach (Element element in Elements)
                    {
                        if (includeInvisibleElements || element.Visible)
                        {
                            Rectangle2D rect = element.Bounds;
                            newRect.Union(rect);
                        }
                    }
                    newRect.SetUnitType(unitType);
                    newRect.Offset(BoundingRectangle.Location);
                    if (BoundingRectangle != newRect)
                    {
                        Size2D offset = new Size2D(BoundingRectangle.X - newRect.X, BoundingRectangle.Y - newRect.Y);
                        RaisePropertyChangingEvent("BoundingRectangle");
                        RaiseSizePositionChangingEvent();
                        // The rectangle is swapped before the children are moved. If moving
                        // throws, the old rectangle is restored before the exception continues.
                        Rectangle2D savedRect = boundingRect;
                        try
                        {
                            boundingRect = newRect;
                            OffsetContents(offset);
                        }
                        catch
                        {
                            boundingRect = savedRect;
                            throw;
                        }
                        finally
                        {
                            // Conversion queues depend on the rectangle size and are dropped in
                            // every outcome, before the Changed events.
                            Cache.Remove("ContainerToCartesianTransforms");
                            Cache.Remove("CartesianToContainerTransforms");
                            RaiseSizePositionChangedEvent();
                            RaisePropertyChangedEvent("BoundingRectangle");
                        }
                    }
                }
                catch
                {
                    success = false;
                    throw;
                }
                finally
                {
                    // The atomic action ends with its failure flag true when an exception escaped.
                    NormalizingBoundingRectangle = false;
                    this.needNormalizeAfterBulkUpdate = false;
                    ActionUtility.RaiseEndAtomicActionEvent(DiagramHostInstanceId, !success);
                }
            }
        }

        protected virtual void OffsetContents(Size2D offset)
        {
            // Moves every child, visible or not, by the same offset inside a bulk update. That
            // bulk update pauses routing but not layout and delays collection events. Children
            // carry IsPartOfBulkMove for the whole batch and BypassMoveCheck for each move, and
            // finally blocks clear both flags.
            if (!offset.IsEmpty)
            {
                BeginUpdate(true, false, true);
                foreach (Element subElement in Elements)
                    subElement.IsPartOfBulkMove = true;
                try
                {
                    foreach (Element element in Elements)
                    {
                        element.BypassMoveCheck = true;
                        try
                        {
                            element.Move(offset.Width, offset.Height);
                        }
                        finally
                        {
                            element.BypassMoveCheck = false;
                        }
                    }
                }
                finally
                {
                    foreach (Element subElement in Elements)
                        subElement.IsPartOfBulkMove = false;
                    EndUpdate(true, false, true);
                }
            }
        }

        /// <summary>
        /// Called after the collection element has been added to its IxdaLio.DrariRix.Elements.ContainerElementCollection.
        /// </summary>
        /// <param name="element"></param>
        protected virtual void OnAddElement(Element element)
        {
        }

        /// <summary>
        /// A part of the Element.BuildElementFromTemplate implementation
        /// that will be called in derived classes to process type-specific transformation.
        /// </summary>
        /// <param name="template">The source of the build process.</param>
        protected override void OnBuildElementFromTemplate(Template template)
        {
            // The template must hold an ElementClipping. A single source element whose type is a
            // base of this type is left to the base implementation.
            ElementClipping clipping = template.DocumentClipping as ElementClipping;

            //This code is needed only if the element that this element is built from is also an element container
            if (clipping.Elements.Count == 1 && this.GetType().IsSubclassOf(clipping.Elements[0].Element.GetType()))
            {
                base.OnBuildElementFromTemplate(template);
                return;
            }

            // The container is unlocked temporarily so its children can be cleared and replaced,
            // and the previous lock state is restored at the end.
            bool wasLocked = Locked;
            Locked = false;

            //Unlike a regular element which can be simply changed from one object type to another with support of a type converter,
            //a container cannot be changed to a shape automatically because all contained elements
            //would need to be created already as well as the entire structure of contained elements
            Elements.Clear();
            // The clipping is pasted at the end of the page's elements, and each pasted element is
            // then moved into this container.
            int index = Page.Elements.Count;
            foreach (Element element in clipping.PasteToPage(Page, ref index))
            {
                ElementFunctionality.AddElementToContainer(this, element);
            }

            // Only an empty tooltip is filled. The template description is preferred, then its
            // title, then the template name.
            if (Tooltip.Length == 0)
            {
                if (template.TemplateInfo.Description != null && template.TemplateInfo.Description.Length > 0)
                    Tooltip = template.TemplateInfo.Description;
                else if (template.TemplateInfo.Title != null && template.TemplateInfo.Title.Length > 0)
                    Tooltip = template.TemplateInfo.Title;
                else
                    Tooltip = template.Name;
            }

            Locked = wasLocked;
        }

        /// <summary>
        /// A part of the IxdaLio.DrariRix.Library.Template.CheckCanAssignToTemplate implementation
        /// that will be called in derived classes to process type-specific check.
        /// </summary>
        /// <param name="template">The templeate to verify against.</param>
        /// <param name="message">The human readable message that describes the reason for failed check.</param>
        /// <returns><see langword="true"/> if this element can be assigned to the template, 
        /// <see langword="false"/> otherwise.</returns>
        protected override bool OnCheckCanAssignToTemplate(Template template, out string message)
        {
            // Any template is accepted except the single-base-type case, which the base
            // implementation decides.
            message = null;

            ElementClipping clipping = template.DocumentClipping as ElementClipping;
            //This code is needed only if the element that this element is built from is also an element container
            if (clipping.Elements.Count == 1 && this.GetType().IsSubclassOf(clipping.Elements[0].Element.GetType()))
                return base.OnCheckCanAssignToTemplate(template, out message);

            return true;
        }

        protected override void OnClick(DiagramMouseEventArgs e)
        {
            // The container handles the event first and then forwards it to the first child hit at
            // the point, if any. Double click, mouse down, move, up and hover follow the same
            // pattern.
            base.OnClick(e);
            Element element = HitTestContainedElement(e.DiagramPoint);
            if (element != null)
                element.RaiseClickEvent(e);
        }

        protected override void OnCollectionChanged(BaseObject source, CollectionChangeEventArgs e)
        {
            base.OnCollectionChanged(source, e);
            // A Refresh with a null Element means the whole collection was reset. It invalidates
            // the container and makes the grid and both engines rebuild their data from Elements.
            // A single Add only invalidates the new element.
            if (!Deserializing && source == Elements)
            {
                if (e.Action == CollectionChangeAction.Remove || (e.Action == CollectionChangeAction.Refresh && e.Element == null))
                    Invalidate();
                else if (e.Action == CollectionChangeAction.Add)
                    ((Element)e.Element).Invalidate();

                if (e.Action == CollectionChangeAction.Refresh && e.Element == null)
                {
                    //Reset all internal data and global data structures
                    if (null != hitTestingGrid)
                        hitTestingGrid.UpdateElements();
                    if (null != routingEngine)
                        routingEngine.UpdateElements(this);
                    if (null != layoutEngine)
                        layoutEngine.UpdateElements(this);
                }
            }

            // Elements property events are raised for every change except a Refresh naming one
            // element, and this happens even while deserializing.
            if (source == Elements)
            {
                if (e.Action != CollectionChangeAction.Refresh || e.Element == null)
                    RaisePropertyChangedEvent("Elements");
            }
        }

        protected override void OnCollectionChanging(BaseObject source, CollectionChangeEventArgs e)
        {
            // Same rule as OnCollectionChanged, so every Changing has a matching Changed.
            if (source == Elements)
            {
                if (e.Action != CollectionChangeAction.Refresh || e.Element == null)
                    RaisePropertyChangingEvent("Elements");
            }
            base.OnCollectionChanging(source, e);
        }

        /// <summary>
        /// Called when the container layout direction has been changed for this element.
        /// </summary>
        /// <param name="container">The container instance.</param>
        protected override void OnContainerLayoutDirectionChanged(IElementContainer container)
        {
            base.OnContainerLayoutDirectionChanged(container);

            // The parent's direction change is passed on only when this container follows its
            // parent's direction. A container with its own direction keeps the change from its
            // children.
            if (!Deserializing && useContainerLayoutDirection && Elements.Count > 0)
            {
                foreach (Element element in Elements)
                    if (element.FinalizedForContainer)
                        element.ContainerLayoutDirectionChanged(container);
            }
        }

        /// <summary>
        /// Called when the container layout direction is about to change for this element.
        /// </summary>
        /// <param name="container">The container instance.</param>
        protected override void OnContainerLayoutDirectionChanging(IElementContainer container)
        {
            base.OnContainerLayoutDirectionChanging(container);

            // Same condition as the Changed handler, so children get Changing and Changed as a
            // pair.
            if (!Deserializing && useContainerLayoutDirection && Elements.Count > 0)
            {
                foreach (Element element in Elements)
                    if (element.FinalizedForContainer)
                        element.ContainerLayoutDirectionChanging(container);
            }
        }

        protected override void OnContainerSizePositionChanged(IElementContainer container)
        {
            base.OnContainerSizePositionChanged(container);

            // A size or position change in the parent reaches finalized children and the grid. The
            // Changing counterpart reaches children only.
            if (!Deserializing)
            {
                if (Elements.Count > 0)
                {
                    foreach (Element element in Elements)
                        if (element.FinalizedForContainer)
                        element.ContainerSizePositionChanged(container);
                }
                if (hitTestingGrid != null)
                    hitTestingGrid.ContainerSizePositionChanged();
            }
        }

        protected override void OnContainerSizePositionChanging(IElementContainer container)
        {
            base.OnContainerSizePositionChanging(container);

            if (!Deserializing)
            {
                foreach (Element element in Elements)
                    if (element.FinalizedForContainer)
                        element.ContainerSizePositionChanging(container);
            }
        }

        protected override void OnContainerTransformQueueChanged(IElementContainer container)
        {
            base.OnContainerTransformQueueChanged(container);
            // A transform-queue change in the parent is passed to every finalized child, which
            // keeps nested conversions in step.
            if (!Deserializing)
            {
                foreach (Element element in Elements)
                    if (element.FinalizedForContainer)
                        element.ContainerTransformQueueChanged(container);
            }
        }

        protected override void OnContainerTransformQueueChanging(IElementContainer container)
        {
            base.OnContainerTransformQueueChanging(container);

            if (!Deserializing)
            {
                foreach (Element element in Elements)
                    if (element.FinalizedForContainer)
                        element.ContainerTransformQueueChanging(container);
            }
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'Normalize bounding rectangle' item.
        /// </summary>
        [Description("Handles the MenuItem Click event for the context menu 'Normalize bounding rectangle' item.")]
        void OnContextMenuNormalizeItemClicked(object sender, EventArgs e)
        {
            // A single container normalizes without a surrounding action. Several are wrapped in
            // one atomic action.
            Guid diagramHostInstanceId = Guid.Empty;
            bool requestBulkChanges = false;

            if (ContextMenuObjects.Count > 1)
            {
                diagramHostInstanceId = this.DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(diagramHostInstanceId, "Normalize bounding rectangle", "Normalizes bounding rectangle of the containers");
                // Bulk mode is used for more than 30 objects, or for more than half the
                // container's elements when that is also more than 10. With 40 elements, 15
                // selected gives no bulk mode, while 25 selected does.
                requestBulkChanges = ContextMenuObjects.Count > 30 || (ContextMenuObjects.Count > Container.Elements.Count / 2 && ContextMenuObjects.Count > 10);
                if (requestBulkChanges)
                    Container.BeginUpdate(true, false, true);
            }

            foreach (Object element in ContextMenuObjects)
                ((ElementContainer)element).NormalizeBoundingRectangle(false);

            if (ContextMenuObjects.Count > 1)
            {
                if (requestBulkChanges)
                    Container.EndUpdate(true, false, true);
                ActionUtility.RaiseEndAtomicActionEvent(diagramHostInstanceId, false);
            }
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'To shape' item.
        /// </summary>
        [Description("Handles the MenuItem Click event for the context menu 'To shape' item.")]
        void OnContextMenuToShapeClicked(object sender, EventArgs e)
        {
            Guid diagramHostInstanceId = Guid.Empty;
            bool requestBulkChanges = false;
            // The container and page are read before the loop and reused afterwards to close the
            // bulk update and the selection delay.
            IElementContainer container = this.Container;
            Page page = this.Page;

            if (ContextMenuObjects.Count > 1)
            {
                diagramHostInstanceId = this.DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(diagramHostInstanceId, "Convert to shape elements", "Convert element containers to shape elements");
                // Same threshold as the normalize handler. In bulk mode the page's selection
                // events are also delayed, and they are released before the container's bulk
                // update ends.
                requestBulkChanges = ContextMenuObjects.Count > 30 || (ContextMenuObjects.Count > container.Elements.Count / 2 && ContextMenuObjects.Count > 10);
                if (requestBulkChanges)
                {
                    container.BeginUpdate(true, false, true);
                    page.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }

            foreach (Object element in ContextMenuObjects)
                ElementFunctionality.ConvertToShape((ElementContainer)element, true);

            if (ContextMenuObjects.Count > 1)
            {
                if (requestBulkChanges)
                {
                    page.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }
                ActionUtility.RaiseEndAtomicActionEvent(diagramHostInstanceId, false);
            }
        }

        protected override void OnDoubleClick(DiagramMouseEventArgs e)
        {
            base.OnDoubleClick(e);
            Element element = HitTestContainedElement(e.DiagramPoint);
            if (element != null)
                element.RaiseDoubleClickEvent(e);
        }

        protected override void OnDragDrop(DiagramDragEventArgs e)
        {
            base.OnDragDrop(e);

            // The drop goes to the child tracked during the drag, and tracking ends there.
            if (dropTrargetElement != null)
            {
                dropTrargetElement.RaiseDragDropEvent(e);
                dropTrargetElement = null;
            }
        }

        protected override void OnDragEnter(DiagramDragEventArgs e)
        {
            base.OnDragEnter(e);
            // Tracks the child under the pointer when the drag enters the container.
            dropTrargetElement = HitTestContainedElement(e.DiagramPoint);
            if (dropTrargetElement != null)
                dropTrargetElement.RaiseDragEnterEvent(e);
        }

        protected override void OnDragLeave(DiagramDragEventArgs e)
        {
            base.OnDragLeave(e);

            // Leaving the container also takes the drag out of the tracked child.
            if (dropTrargetElement != null)
            {
                dropTrargetElement.RaiseDragLeaveEvent(e);
                dropTrargetElement = null;
            }
        }

        protected override void OnDragOver(DiagramDragEventArgs e)
        {
            base.OnDragOver(e);

            Element newDropTargetElement = HitTestContainedElement(e.DiagramPoint);
            // When the pointer moves onto a different child, the old one gets DragLeave and the
            // new one DragEnter before DragOver is forwarded.
            if (dropTrargetElement != newDropTargetElement)
            {
                if (dropTrargetElement != null)
                    dropTrargetElement.RaiseDragLeaveEvent(e);
                dropTrargetElement = newDropTargetElement;
                if (dropTrargetElement != null)
                    dropTrargetElement.RaiseDragEnterEvent(e);
            }

            if (dropTrargetElement != null)
                dropTrargetElement.RaiseDragOverEvent(e);
        }

        protected virtual void OnElementRenderAreaChanged(Element element)
        {
        }

        protected virtual void OnElementRenderAreaChanging(Element element)
        {
        }

        protected virtual void OnElementsConnected(Element element, Element connectedElement,
            ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
        {
        }

        protected virtual void OnElementsConnecting(Element element, Element connectedElement,
            ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
        {
        }

        protected virtual void OnElementsDisconnected(Element element, Element connectedElement,
            ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
        {
        }

        protected virtual void OnElementsDisconnecting(Element element, Element connectedElement,
            ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint)
        {
        }

        protected virtual void OnElementSelectedStateChanged(Element element)
        {
        }

        protected virtual void OnElementSelectedStateChanging(Element element)
        {
        }

        protected virtual void OnElementSizePositionChanged(Element element)
        {
        }

        protected virtual void OnElementSizePositionChanging(Element element)
        {
        }

        protected virtual void OnElementVisibilityChanged(Element element)
        {
        }

        protected virtual void OnElementVisibilityChanging(Element element)
        {
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Keyboard events go to every child, not only the one under the pointer. Mouse wheel
            // events do the same.
            foreach (Element element in Elements)
                element.RaiseKeyDownEvent(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            foreach (Element element in Elements)
                element.RaiseKeyPressEvent(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            foreach (Element element in Elements)
                element.RaiseKeyUpEvent(e);
        }

        protected virtual void OnLayoutEnginePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Finalized children hear the engine change before the container's own LayoutEngine
            // Changed event. The Changing handler raises the container's event first, so the two
            // notifications nest.
            if (!Deserializing)
            {
                foreach (Element element in Elements)
                    if (element.FinalizedForContainer)
                        element.ContainerLayoutEnginePropertyChanged(this, e);
            }
            RaisePropertyChangedEvent("LayoutEngine");
        }

        protected virtual void OnLayoutEnginePropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            // The container's Changing event comes before the children's, mirroring the order in
            // the Changed handler.
            RaisePropertyChangingEvent("LayoutEngine");
            if (!Deserializing)
            {
                foreach (Element element in Elements)
                    if (element.FinalizedForContainer)
                        element.ContainerLayoutEnginePropertyChanging(this, e);
            }
        }

        protected override void OnMouseDown(DiagramMouseEventArgs e)
        {
            base.OnMouseDown(e);
            Element element = HitTestContainedElement(e.DiagramPoint);
            if (element != null)
                element.RaiseMouseDownEvent(e);
        }

        protected override void OnMouseEnter(DiagramMouseEventArgs e)
        {
            // Enter and leave are not forwarded to children; only events with a hit point are.
            base.OnMouseEnter(e);
        }

        protected override void OnMouseHover(DiagramMouseEventArgs e)
        {
            base.OnMouseHover(e);
            Element element = HitTestContainedElement(e.DiagramPoint);
            if (element != null)
                element.RaiseMouseHoverEvent(e);
        }

        protected override void OnMouseLeave(DiagramMouseEventArgs e)
        {
            base.OnMouseLeave(e);
        }

        protected override void OnMouseMove(DiagramMouseEventArgs e)
        {
            base.OnMouseMove(e);
            Element element = HitTestContainedElement(e.DiagramPoint);
            if (element != null)
                element.RaiseMouseMoveEvent(e);
        }

        protected override void OnMouseUp(DiagramMouseEventArgs e)
        {
            base.OnMouseUp(e);
            Element element = HitTestContainedElement(e.DiagramPoint);
            if (element != null)
                element.RaiseMouseUpEvent(e);
        }

        protected override void OnMouseWheel(DiagramMouseEventArgs e)
        {
            base.OnMouseWheel(e);
            foreach (Element element in Elements)
                element.RaiseMouseWheelEvent(e);
        }

        protected override void OnPageCoordinateSystemChanged()
        {
            // Cached conversion queues depend on the page coordinate system, so they are dropped
            // before the base handler and the children run and are rebuilt from the new system.
            // Nothing is dropped while the page is deserializing.
            if (!this.Page.Deserializing)
            {
                Cache.Remove("ContainerToCartesianTransforms");
                Cache.Remove("CartesianToContainerTransforms");
            }

            base.OnPageCoordinateSystemChanged();

            if (!this.Page.Deserializing)
            {
                foreach (Element element in Elements)
                    element.PageCoordinateSystemChanged();
            }
        }

        protected override void OnPageScaleChanged()
        {
            base.OnPageScaleChanged();

            // The grid is updated first, then every child, and both are skipped while the page is
            // deserializing.
            if (!this.Page.Deserializing)
            {
                if (hitTestingGrid != null)
                    hitTestingGrid.PageScaleChanged();
                foreach (Element element in Elements)
                    element.PageScaleChanged();
            }
        }

        protected override void OnPageZoomLevelChanged()
        {
            base.OnPageZoomLevelChanged();

            // Same order as the scale handler: grid first, then every child.
            if (!this.Page.Deserializing)
            {
                if (hitTestingGrid != null)
                    hitTestingGrid.PageZoomLevelChanged();
                foreach (Element element in Elements)
                    element.PageZoomLevelChanged();
            }
        }

        protected override void OnPropertyChanged(BaseObject source, PropertyChangedEventArgs e)
        {
            // Property changes of direct children go to both engines before the base handler runs.
            if (!Deserializing && source is Element && (source as Element).Container == this)
            {
                if (routingEngine != null)
                    routingEngine.ElementPropertyChanged(source as Element, e);
                if (layoutEngine != null)
                    layoutEngine.ElementPropertyChanged(source as Element, e);
            }
            base.OnPropertyChanged(source, e);
        }

        protected virtual void OnRemoveElement(Element element)
        {
        }

        protected override void OnRemoveFromContainer(IElementContainer container)
        {
            // Leaving a container drops cached conversion queues unless the old container is
            // deserializing.
            if (!container.Object.Deserializing)
            {
                Cache.Remove("ContainerToCartesianTransforms");
                Cache.Remove("CartesianToContainerTransforms");
            }
            base.OnRemoveFromContainer(container);
        }

        protected virtual void OnRoutingEnginePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Same nesting as the layout-engine handlers: children first, then the container's own
            // RoutingEngine event.
            if (!Deserializing)
            {
                foreach (Element element in Elements)
                    if (element.FinalizedForContainer)
                        element.ContainerRoutingEnginePropertyChanged(this, e);
            }
            RaisePropertyChangedEvent("RoutingEngine");
        }

        protected virtual void OnRoutingEnginePropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChangingEvent("RoutingEngine");
            if (!Deserializing)
            {
                foreach (Element element in Elements)
                    if (element.FinalizedForContainer)
                        element.ContainerRoutingEnginePropertyChanging(this, e);
            }
        }

        protected override void OnSizePositionChanged(EventArgs e)
        {
            base.OnSizePositionChanged(e);
            // After a resize or move, finalized children, both engines and the grid are notified.
            // Routing and layout receive ContainerSizeChanged.
            if (!Deserializing)
            {
                if (Elements.Count > 0)
                {
                    foreach (Element element in Elements)
                        if (element.FinalizedForContainer)
                            element.ContainerSizePositionChanged(this);
                }
                if (routingEngine != null)
                    routingEngine.ContainerSizeChanged();
                if (layoutEngine != null)
                    layoutEngine.ContainerSizeChanged();
                if (hitTestingGrid != null)
                    hitTestingGrid.ContainerSizePositionChanged();
            }
        }

        protected override void OnSizePositionChanging(EventArgs e)
        {
            // Children hear Changing before the base raises the container's own event.
            if (!Deserializing && Elements.Count > 0)
            {
                foreach (Element element in Elements)
                    if (element.FinalizedForContainer)
                        element.ContainerSizePositionChanging(this);
            }
            base.OnSizePositionChanging(e);
        }

        protected virtual void OnSpacingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Deserializing)
            {
                // Any property change on the spacing object makes this container own its spacing.
                // The Spacing getter unhooks these handlers while copying from the parent, so
                // inheritance alone does not trip this.
                useContainerSpacing = false;
                if (routingEngine != null)
                    routingEngine.ContainerSpacingChanged();
                if (layoutEngine != null)
                    layoutEngine.ContainerSpacingChanged();

                // Only a change to BetweenElementAndConnector, with a routing engine present,
                // reroutes the routing lines that reroute automatically.
                if (e.PropertyName == "BetweenElementAndConnector" && routingEngine != null)
                {
                    //We need to reroute all the connection lines in contained elements 
                    //if spacing between element and connector changes to give engine a chance to create new routes
                    //taking the new spacing into account.
                    foreach (Element element in Elements)
                    {
                        if (element is ElementRoutingLine)
                        {
                            ElementRoutingLine routingLine = element as ElementRoutingLine;
                            if (routingLine.RerouteAutomatically)
                                routingLine.Reroute(false);
                        }
                    }
                }
            }
            RaisePropertyChangedEvent("Spacing");
        }

        protected virtual void OnSpacingPropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChangingEvent("Spacing");
        }

        protected override void OnTransformQueueCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            base.OnTransformQueueCollectionChanged(sender, e);

            // A change to this container's own transform queue is passed to every finalized child.
            if (!Deserializing && Elements.Count > 0)
            {
                foreach (Element element in Elements)
                    if (element.FinalizedForContainer)
                        element.ContainerTransformQueueChanged(this);
            }
        }

        protected override void OnTransformQueueCollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            // Children hear Changing before the base handler raises the container's own
            // notification.
            if (!Deserializing && Elements.Count > 0)
            {
                foreach (Element element in Elements)
                    if (element.FinalizedForContainer)
                        element.ContainerTransformQueueChanging(this);
            }
            base.OnTransformQueueCollectionChanging(sender, e);
        }

        public override void Render(IRenderEngine engine)
        {
            // The whole render runs under SyncObject.
            lock (SyncObject)
            {
                IList list = Elements;

                //Normalizes the render area to page coordinate system of the page as it may be zoomed
                Rectangle2D renderArea = new Rectangle2D(engine.Graphics.RenderArea, engine.Graphics.UnitType);
                Rectangle2D containerRenderArea = GetRenderArea();
                containerRenderArea = CoordinateConverter.ContainerToPage(this, containerRenderArea).Bounds;

                // Use hit testing grid only if the whole container does not appear in the render area
                if (!renderArea.Contains(containerRenderArea) && HitTestingGrid != null)
                    list = HitTestingGrid.GetElementsForHitTesting(renderArea);

                // Children are drawn from the last list entry to the first, and the container's
                // own rendering comes after all of them.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    Element element = (Element)list[i];
                    // In a selection-attribute pass, children that need no selection attributes
                    // are skipped.
                    if (engine.RenderSelectionAttributes)
                    {
                        if (!element.NeedRenderSelectionAttributes(engine))
                            continue;
                    }
                    if (!element.IsVisible(engine))
                        continue;
                    element.Render(engine);
                }

                base.Render(engine);
            }
        }

        public void ResetLayoutDirection()
        {
            // Returns to following the parent. The stored layoutDirection keeps its last value
            // until the getter overwrites it.
            if (!useContainerLayoutDirection)
            {
                RaisePropertyChangingEvent("LayoutDirection");
                useContainerLayoutDirection = true;
                RaisePropertyChangedEvent("LayoutDirection");
            }
        }

        public void ResetSpacing()
        {
            // Returns to following the parent's spacing. The next Spacing read copies the parent's
            // values into this container's spacing object.
            if (!useContainerSpacing)
            {
                RaisePropertyChangingEvent("Spacing");
                useContainerSpacing = true;
                RaisePropertyChangedEvent("Spacing");
            }
        }

        #region Transforms

        public override bool Rotate(Angle angle, Point2D rotateAt)
        {
            // Counter bracket only; the rotation itself is done by the base.
            applyingTransforms++;
            bool success = base.Rotate(angle, rotateAt);
            applyingTransforms--;
            return success;
        }

        #endregion //Transforms

        #region Transforms

        public override bool Scale(float scaleX, float scaleY, Point2D point)
        {
            // A factor of 1 on both axes succeeds without touching anything.
            if (scaleX == 1 && scaleY == 1)
                return true;

            if (CanScale(scaleX, scaleY, point))
            {
                // The snapshot is taken only when none exists and the container has nonzero width
                // and height, so it records the last non-collapsed state for the Size setter to
                // restore.
                if ((SavedSizesForScaling == null && SavedLocationsForScaling == null) &&
                    !Width.IsEmpty &&
                    !Height.IsEmpty)
                {
                    Hashtable sizes = new Hashtable();
                    Hashtable locations = new Hashtable();
                    sizes[this] = BoundingRectangle.Size;
                    foreach (Element element in Elements)
                    {
                        sizes[element] = element.Size;
                        locations[element] = element.Location;
                    }
                    SavedSizesForScaling = sizes;
                    SavedLocationsForScaling = locations;
                }

                applyingTransforms++;

                bool success = true;
                // Routing is paused, layout is not, and collection events are delayed. Every child
                // is flagged as part of a bulk move until the loop ends.
                BeginUpdate(true, false, true);
                foreach (Element element in Elements)
                    element.IsPartOfBulkMove = true;

                Rectangle2D containerRect = BoundingRectangle;
                // The container rectangle scales about the given point mapped into the
                // untransformed space.
                containerRect.Scale(scaleX, scaleY, GetInvertedPoint(point));
                BoundingRectangle = containerRect;

                foreach (Element element in Elements)
                {
                    element.BypassMoveCheck = true;
                    element.BypassScaleCheck = true;
                    try
                    {
                        // The child's mode decides which of its size axes scale and which position
                        // axes follow the container. NoChange leaves the child untouched.
                        ResizeChildren resize = GetContainedElementResizeOption(element);
                        bool scaleElementX = false, scaleElementY = false, moveX = false, moveY = false;

                        switch (resize)
                        {
                            case ResizeChildren.Scale:
                                scaleElementX = true;
                                scaleElementY = true;
                                moveX = true;
                                moveY = true;
                                break;
                            case ResizeChildren.Reposition:
                                moveX = true;
                                moveY = true;
                                break;
                            case ResizeChildren.RepositionXNoChangeY:
                                moveX = true;
                                break;
                            case ResizeChildren.NoChangeXScaleY:
                                scaleElementY = true;
                                moveY = true;
                                break;
                            case ResizeChildren.NoChangeXRepositionY:
                                moveY = true;
                                break;
                            case ResizeChildren.ScaleXRepositionY:
                                scaleElementX = true;
                                moveX = true;
                                moveY = true;
                                break;
                            case ResizeChildren.ScaleXNoChangeY:
                                scaleElementX = true;
                                moveX = true;
                                break;
                            case ResizeChildren.RepositionXScaleY:
                                scaleElementY = true;
                                moveX = true;
                                moveY = true;
                                break;
                            case ResizeChildren.NoChange:
                                break;
                            default:
                                throw new NotImplementedException(string.Format("Support for ResizeInGroup.{0} not implemented", resize));
                        }

                        if (scaleElementX || scaleElementY || moveX || moveY)
                        {
                            // x and y scale the child's own size, and x1 and y1 further down scale
                            // its position.
                            float x = scaleElementX ? scaleX : 1;
                            float y = scaleElementY ? scaleY : 1;
                            if (x != 1 || y != 1)
                            {
                                // An untransformed child scales about its bounds center, and its
                                // result joins success.
                                if (element.IsTransformQueueEmpty)
                                    success &= element.Scale(x, y, element.Bounds.Center);
                                else
                                {
                                    // For a transformed child with unequal factors, (scaleX - 1,
                                    // scaleY - 1) is passed through the child's inverted
                                    // transforms and re-signed so that growth stays growth, then 1
                                    // is added back. For example, scaleX 2 and scaleY 1 on a child
                                    // whose transforms swap the axes give a vector near (0, 1)
                                    // after sign correction. The child then scales by 1 along X
                                    // and 2 along Y.
                                    if (System.Math.Abs(x - y) > 0.000001f)
                                    {
                                        Size2D tempScale = new Size2D(scaleX - 1, scaleY - 1, MeasurementUnitType.Inch);
                                        tempScale = element.GetInvertedVector(tempScale);
                                        float factorX = (float)tempScale.Width.Inch;
                                        float factorY = (float)tempScale.Height.Inch;
                                        if (factorX < 0 && ((x > 1 && y >= 1) || (x >= 1 && y > 1))
                                           || factorX > 0 && ((x < 1 && y <= 1) || (x <= 1 && y < 1)))
                                            factorX = -factorX;
                                        if (factorY < 0 && ((x > 1 && y >= 1) || (x >= 1 && y > 1))
                                           || factorY > 0 && ((x < 1 && y <= 1) || (x <= 1 && y < 1)))
                                            factorY = -factorY;
                                        x = factorX + 1;
                                        y = factorY + 1;
                                    }

                                    // The child's transforms are removed so the scale acts on its
                                    // raw shape. They are enqueued again afterwards in their
                                    // original order.
                                    ITransformOperation[] containedElementTransforms = new ITransformOperation[element.TransformQueue.Count];
                                    element.TransformQueue.CopyTo(containedElementTransforms, 0);
                                    element.ClearTransforms();

                                    Point2D center = element.Bounds.Center;
                                    bool isEmpty;
                                    center = element.TransformQueue.InvertPoint(center, out isEmpty);

                                    element.Scale(x, y, center);

                                    foreach (ITransformOperation transform in containedElementTransforms)
                                        element.TransformQueue.Enqueue(transform);
                                }
                            }


                            float x1 = moveX ? scaleX : 1;
                            float y1 = moveY ? scaleY : 1;
                            // The position scales about the container's own origin. In
                            // RepositionXNoChangeY mode with scaleX 2, a child whose transformed
                            // frame center is at (30, 40) goes to (60, 40) and so moves by (30,
                            // 0).
                            Point2D point1 = element.GetTransformedPoint(element.FrameRectangle.Center);
                            using (TransformOperationQueue transformer = new TransformOperationQueue(point1.GetUnitType()))
                            {
                                transformer.Enqueue(new TransformScale(x1, y1, Point2D.Empty));
                                Point2D newPoint = transformer.TransformPoint(point1);

                                element.Move(newPoint.X - point1.X, newPoint.Y - point1.Y);
                            }
                        }
                    }
                    finally
                    {
                        element.BypassMoveCheck = false;
                        element.BypassScaleCheck = false;
                    }
                }
                // The bulk-move flags are cleared, then routing and collection events resume.
                foreach (Element element in Elements)
                    element.IsPartOfBulkMove = false;
                EndUpdate(true, false, true);
                applyingTransforms--;
                return success;
            }
            return false;
        }

        #endregion //Transforms

        /// <summary>
        /// Selects all the elements in the container that are within the bounds supplied.
        /// </summary>
        /// <param name="bounds">The bounds to check for.</param>
        public void SelectElementsByBounds(Rectangle2D bounds)
        {
            // Visible-only selection.
            SelectElementsByBounds(bounds, true);
        }

        /// <summary>
        /// Selects all the elements in the container that are within the bounds supplied.
        /// </summary>
        /// <param name="bounds">The bounds to check for.</param>
        /// <param name="onlyVisible">if <see langword="true"/> no invisible elements will be selected. </param>
        public void SelectElementsByBounds(Rectangle2D bounds, bool onlyVisible)
        {
            // Selection goes through Page.SelectedElements, so a page is required.
            if (this.Page == null)
                throw new Exception("This element container must be on a page for this method to be executed");

            SimpleElementCollection foundElements = new SimpleElementCollection();

            IList list = Elements;
            Rectangle2D renArea = GetRenderArea();
            renArea = CoordinateConverter.ContainerToPage(this, renArea).Bounds;
            // hitTestGrid is true unless the bounds cover the whole container. When they do cover
            // it, every child is taken without a containment test.
            bool hitTestGrid = (!bounds.Contains(renArea));
            bool onlyVisibleInList = onlyVisible;
            // The grid is used only for visible-only selection, and its results skip the Visible
            // check.
            if (hitTestGrid && onlyVisible && this.HitTestingGrid != null)
            {
                list = this.HitTestingGrid.GetElementsForHitTesting(bounds);
                onlyVisibleInList = false;
            }
            // Walks backwards and skips children that are already selected or cannot be selected.
            // When the page disallows multiple selection, the first match ends the search.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                Element element = (Element)list[i];

                if (!onlyVisibleInList || element.Visible)
                {
                    if (!element.Selected && element.CanSelect())
                    {
                        bool contained = true;

                        if (hitTestGrid)
                        {
                            //Checks if the element is contained in the bounds
                            // Obtains the rectangular bounds of the container and its contents
                            Rectangle2D rect = CoordinateConverter.ContainerToPage(element, element.Bounds).Bounds;
                            // Children are compared in page space, and only those lying fully
                            // inside the bounds are selected.
                            if (!bounds.Contains(rect))
                                contained = false;
                        }

                        if (contained)
                        {
                            foundElements.Add(element);
                            if (!this.Page.AllowMultipleElementSelections)
                                break;
                        }
                    }
                }
            }

            if (foundElements.Count > 0)
            {
                // SelectedElements events are held back during a multi-element add and released
                // afterwards in a finally block.
                bool multipleElementsToAdd = foundElements.Count > 1;
                if (multipleElementsToAdd)
                    this.Page.SelectedElements.DelayCollectionChangedEvent(true, true);
                
                try
                {
                    this.Page.SelectedElements.AddRange(foundElements);
                }
                finally
                {
                    if (multipleElementsToAdd)
                        this.Page.SelectedElements.DelayCollectionChangedEvent(false, true);
                }
            }
        }

        /// <summary>
        /// Serializes the object info part for the element.
        /// </summary>
        [Description("Serializes the object info part for the element.")]
        protected override void SerializeObjectInfo
        (
            StructuredSerializationArchive archive
        )
        {
            base.SerializeObjectInfo(archive);

            // The field order here is the contract that DeserializeObjectInfo reads back for
            // version 1.0.0.4.
            archive.WriteVersion
            (
                1, 0, 0, 4
            );

            archive.WriteObject(routingEngine);
            archive.WriteObject(elements);
            DomSerializationHelper.WriteRectangle2D(archive, boundingRect);
            // The count is the number of entries in SavedSizesForScaling, which includes the
            // container itself. The loop writes that size at i = -1, then a size and location for
            // Elements[0] through Elements[count - 2], so the snapshot must hold one entry per
            // current child.
            int count = SavedSizesForScaling == null ? 0 : SavedSizesForScaling.Count;
            archive.Write(count);
            for (int i = -1; i < count - 1; i++)
            {
                if (i == -1)
                    DomSerializationHelper.WriteSize2D(archive, (Size2D)SavedSizesForScaling[this]);
                else
                {
                    Element element = Elements[i];
                    DomSerializationHelper.WriteSize2D(archive, (Size2D)SavedSizesForScaling[element]);
                    DomSerializationHelper.WritePoint2D(archive, (Point2D)SavedLocationsForScaling[element]);
                }
            }
            archive.WriteObject(layoutEngine);
            archive.Write(useContainerLayoutDirection);
            // The direction and spacing are written only when owned; an inherited one is rebuilt
            // from the parent on load.
            if (useContainerLayoutDirection == false)
                archive.Write((int)layoutDirection);
            archive.Write(useContainerSpacing);
            if (useContainerSpacing == false)
                archive.WriteObject(spacing);
            archive.Write(locked);
        }

        protected void UnhookLayoutEngineEvents()
        {
            // Removing a handler uses a new delegate for the same method and target. Delegate
            // equality matches it to the one added by the hook.
            if (layoutEngine is LayoutEngineBase)
            {
                (layoutEngine as LayoutEngineBase).PropertyChanging -=
                    new PropertyChangedEventHandler(OnLayoutEnginePropertyChanging);
                (layoutEngine as LayoutEngineBase).PropertyChanged -=
                    new PropertyChangedEventHandler(OnLayoutEnginePropertyChanged);
            }
        }

        protected void UnhookRoutingEngineEvents()
        {
            if (routingEngine is RoutingEngineBase)
            {
                (routingEngine as RoutingEngineBase).PropertyChanging -=
                    new PropertyChangedEventHandler(OnRoutingEnginePropertyChanging);
                (routingEngine as RoutingEngineBase).PropertyChanged -=
                    new PropertyChangedEventHandler(OnRoutingEnginePropertyChanged);
            }
        }

        protected void UnhookSpacingEvents()
        {
            if (spacing != null)
            {
                spacing.PropertyChanging -= new PropertyChangedEventHandler(OnSpacingPropertyChanging);
                spacing.PropertyChanged -= new PropertyChangedEventHandler(OnSpacingPropertyChanged);
            }
        }

        public override void VisitChildObjects(BaseVisitor visitor)
        {
            // Visiting descends into Elements only; the engines and spacing are not visited.
            visitor.VisitGraph(Elements);
        }
        #endregion //Public Methods

        #region Public Properties

        /// <summary>
        /// When not allowed, the container cannot be empty and empty containers will be dissolved on
        /// when other elements are removed.
        /// </summary>
        [Recordable(true)]
        [Browsable(false)]
        [ReadOnly(true)]
        public bool AllowEmpty
        {
            get
            {
                return allowEmptyContainer;
            }
            set
            {
                if (value != AllowEmpty)
                {
                    RaisePropertyChangingEvent("AllowEmpty");
                    allowEmptyContainer = value;
                    RaisePropertyChangedEvent("AllowEmpty");
                }
            }
        }

        [Recordable(true)]
        [Category("Size and location")]
        [Browsable(false)]
        [Description("Bounding rectangle, which determines the size and location of this element.")]
        [RecordingCollapsible(true)]
        protected Rectangle2D BoundingRectangle
        {
            get
            {
                return boundingRect;
            }
            set
            {
                // Setting a different rectangle drops the cached conversion queues, which are
                // built from its width and height. This happens between the size-position Changing
                // and Changed events.
                if (boundingRect != value)
                {
                    RaisePropertyChangingEvent("BoundingRectangle");
                    RaiseSizePositionChangingEvent();
                    boundingRect = value;
                    Cache.Remove("ContainerToCartesianTransforms");
                    Cache.Remove("CartesianToContainerTransforms");
                    RaiseSizePositionChangedEvent();
                    RaisePropertyChangedEvent("BoundingRectangle");
                }
            }
        }

        [Recordable(true)]
        [Browsable(false)]
        public virtual bool BulkUpdate
        {
            get
            {
                return updateCount > 0;
            }
            set
            {
                // Setting true opens one bulk level with nothing paused or delayed, and setting
                // false closes one. It acts as a counter, so each true needs a matching false.
                if (value)
                    BeginUpdate(false, false, false);
                else
                    EndUpdate(false, false, false);
            }
        }

        /// <summary>
        /// Read-only. Capabilities of this element.
        /// </summary>
        [Recordable(false)]
        [Category("Behavior")]
        [Description("The read-only set of flags that define built-in capabilities of this element.")]
        [ReadOnly(true)]
        public override ElementCapabilities Capabilities
        {
            get
            {
                // Any child at an angle other than 0, 90, 180 or 270 degrees removes aspect-ratio
                // changes. XOR flips that bit of CanDoAll and clears it when CanDoAll includes it.
                ElementCapabilities capabilities = ElementCapabilities.CanDoAll;

                foreach (Element element in Elements)
                {
                    if (element.Angle != Angle.Degree0 && element.Angle != Angle.Degree90 &&
                        element.Angle != Angle.Degree180 && element.Angle != Angle.Degree270)
                        return (capabilities ^ ElementCapabilities.CanChangeAspectRatio);
                }

                return capabilities;
            }
        }

        /// <summary>
        /// Gets the queue of the transforms that produce coordinate converion from the Cartesian coordinate system
        /// to this container coordinate system.
        /// </summary>
        [Hookable(false)]
        protected TransformOperationQueue CartesianToContainerTransforms
        {
            get
            {
                // No queue is returned without a page or after disposal, and those null results
                // are not cached.
                if (Page == null || Disposed || Disposing)
                    return null;

                //First of all the cache is checked - this speeds up general element resizing
                if (Cache.Contains("CartesianToContainerTransforms"))
                    return (TransformOperationQueue)Cache["CartesianToContainerTransforms"];

                TransformOperationQueue transform = null;

                // Uses the svg transformation details here:
                // http://www.w3.org/TR/SVG/coords.html especially
                // http://www.w3.org/TR/2000/REC-DOM-Level-2-Views-20001113/coords.html#ViewParams

                CoordinateSystem2D coordinateSystem = Page.CoordinateSystem;
                // Only three coordinate systems get a queue. Any other leaves transform null,
                // which is cached too, so conversions return their input unchanged until the cache
                // entry is dropped.
                switch (coordinateSystem)
                {
                    case CoordinateSystem2D.XMaxYMax:
                        {
                            transform = new TransformOperationQueue(Page.PageUnitType);

                            TransformTranslate translateBoundingRect = new TransformTranslate(MeasurementUnit.Empty, -BoundingRectangle.Height);
                            transform.Enqueue(translateBoundingRect);

                            TransformFlip flip = new TransformFlip(FlipType.FlipY);
                            transform.Enqueue(flip);
                            break;
                        }
                    case CoordinateSystem2D.XMinYMax:
                        {
                            transform = new TransformOperationQueue(Page.PageUnitType);

                            TransformTranslate translateBoundingRect = new TransformTranslate(-BoundingRectangle.Width, -BoundingRectangle.Height);
                            transform.Enqueue(translateBoundingRect);

                            TransformFlip flip = new TransformFlip(FlipType.FlipXY);
                            transform.Enqueue(flip);
                            break;
                        }
                    case CoordinateSystem2D.XMinYMin:
                        {
                            transform = new TransformOperationQueue(Page.PageUnitType);

                            TransformTranslate translateBoundingRect = new TransformTranslate(-BoundingRectangle.Width, MeasurementUnit.Empty);
                            transform.Enqueue(translateBoundingRect);

                            TransformFlip flip = new TransformFlip(FlipType.FlipX);
                            transform.Enqueue(flip);
                            break;
                        }
                }

                //Adds the result to the cache
                Cache.Add("CartesianToContainerTransforms", transform, false);

                return transform;
            }
        }

        /// <summary>
        /// Gets the queue of the transforms that produce coordinate converion from this container coordinate system
        /// to the Cartesian coordinate system.
        /// </summary>
        [Hookable(false)]
        protected TransformOperationQueue ContainerToCartesianTransforms
        {
            get
            {
                if (Page == null || Disposed || Disposing)
                    return null;

                // First of all the cache is checked - this speeds up general element resizing 
                if (Cache.Contains("ContainerToCartesianTransforms"))
                    return (TransformOperationQueue)Cache["ContainerToCartesianTransforms"];

                TransformOperationQueue transform = null;

                // Uses the svg transformation details here:
                // http://www.w3.org/TR/SVG/coords.html especially
                // http://www.w3.org/TR/2000/REC-DOM-Level-2-Views-20001113/coords.html#ViewParams

                CoordinateSystem2D coordinateSystem = Page.CoordinateSystem;
                // Each case applies the flip and then the opposite translation of the matching
                // case in CartesianToContainerTransforms, so the two queues undo each other. If
                // FlipY negates Y, with height 100 a Cartesian y of 30 becomes -70 and then 70
                // there, and this queue maps 70 back to -70 and then to 30.
                switch (coordinateSystem)
                {
                    case CoordinateSystem2D.XMaxYMax:
                        {
                            transform = new TransformOperationQueue(Page.PageUnitType);
                            TransformFlip flip = new TransformFlip(FlipType.FlipY);
                            transform.Enqueue(flip);

                            TransformTranslate translateBoundingRect = new TransformTranslate(MeasurementUnit.Empty, BoundingRectangle.Height);
                            transform.Enqueue(translateBoundingRect);

                            break;
                        }
                    case CoordinateSystem2D.XMinYMax:
                        {
                            transform = new TransformOperationQueue(Page.PageUnitType);
                            TransformFlip flip = new TransformFlip(FlipType.FlipXY);
                            transform.Enqueue(flip);

                            TransformTranslate translateBoundingRect = new TransformTranslate(BoundingRectangle.Width, BoundingRectangle.Height);
                            transform.Enqueue(translateBoundingRect);

                            break;
                        }
                    case CoordinateSystem2D.XMinYMin:
                        {
                            transform = new TransformOperationQueue(Page.PageUnitType);
                            TransformFlip flip = new TransformFlip(FlipType.FlipX);
                            transform.Enqueue(flip);

                            TransformTranslate translateBoundingRect = new TransformTranslate(BoundingRectangle.Width, MeasurementUnit.Empty);
                            transform.Enqueue(translateBoundingRect);
                            break;
                        }
                }

                //Adds the result to the cache
                Cache.Add("ContainerToCartesianTransforms", transform, false);

                return transform;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the container is dissolved when it becomes empty.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public abstract bool DissolveWhenEmpty
        {
            get;
        }

        BaseObject IElementContainer.Object
        {
            get
            {
                return this;
            }
        }

        [Category("Data")]
        [Description("The collection of elements contained within this element.")]
        [Editor(typeof(IxdaLio.DrariRix.Design.GroupElementCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Hookable(true)]
        [MergableProperty(false)]
        [TypeConverter(typeof(IxdaLio.DrariRix.Design.StaticNameObjectConverter))]
        public ContainerElementCollection Elements
        {
            get
            {
                return elements;
            }
        }

        // used to implement hit testing
        [Browsable(false)]
        [Hookable(false)]
        [Recordable(false)]
        protected internal override Rectangle2D FrameRectangle
        {
            get
            {
                // The frame is the bounding rectangle, and Scale reads its center to reposition
                // children.
                return BoundingRectangle;
            }
        }

        /// <summary>
        /// Gets the hit testing grid attached to this container.
        /// </summary>
        [Browsable(false)]
        [Hookable(false)]
        public HitTestingGrid HitTestingGrid
        {
            get
            {
                // Every read creates the grid if needed, so checks on this property never see
                // null.
                if (hitTestingGrid == null)
                    hitTestingGrid = new HitTestingGrid((IElementContainer)this);

                return hitTestingGrid;
            }
        }

        [Recordable(true)]
        [Category("Layout")]
        [Description("The direction in which diagram elements will be laid out.")]
        public LayoutDirection LayoutDirection
        {
            get
            {
                // While inheriting, each read copies the parent's direction into the field. The
                // field therefore holds the last inherited value.
                if (useContainerLayoutDirection && Container != null)
                    layoutDirection = Container.LayoutDirection;
                return layoutDirection;
            }
            set
            {
                // The setter also runs while inheriting, so assigning the current value still
                // detaches the container from its parent's direction.
                if (this.layoutDirection != value || useContainerLayoutDirection == true)
                {
                    RaisePropertyChangingEvent("LayoutDirection");

                    // Finalized children get Changing before the field changes. After it changes,
                    // the layout engine is notified first and then the children.
                    if (!Deserializing)
                    {
                        foreach (Element element in Elements)
                            if (element.FinalizedForContainer)
                                element.ContainerLayoutDirectionChanging(this);
                    }

                    layoutDirection = value;
                    useContainerLayoutDirection = false;

                    if (!Deserializing)
                    {
                        if (null != layoutEngine)
                            layoutEngine.ContainerLayoutDirectionChanged();

                        foreach (Element element in Elements)
                            if (element.FinalizedForContainer)
                                element.ContainerLayoutDirectionChanged(this);
                    }

                    RaisePropertyChangedEvent("LayoutDirection");
                }
            }
        }

        [Description("Layout engine. Used to layout elements in the container according to the type of layout engine and layout properties.")]
        [TypeConverter(typeof(IxdaLio.DrariRix.Design.NoNameExpandableObjectConverter))]
        [Category("Layout")]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [Hookable(true)]
        [Recordable(false)]
        [XmlIgnore()]
        public ILayoutEngine LayoutEngine
        {
            get
            {
                // While BuildLayoutEngine returns null, each read calls it again, and the hook
                // call does nothing.
                if (layoutEngine == null && !Disposed && !Disposing)
                {
                    layoutEngine = BuildLayoutEngine();
                    if (layoutEngine != null)
                        LayoutEngines.Register(layoutEngine.Name, layoutEngine.GetType());
                    HookLayoutEngineEvents();
                }
                return layoutEngine;
            }
            set
            {
                if (value != layoutEngine)
                {
                    RaisePropertyChangingEvent("LayoutEngine");

                    // The old engine is unhooked before the field changes. Finalized children hear
                    // Changing with the old engine in place and Changed with the new one.
                    UnhookLayoutEngineEvents();
                    if (!Deserializing)
                    {
                        foreach (Element element in Elements)
                            if (element.FinalizedForContainer)
                                element.ContainerLayoutEngineChanging(this);
                    }
                    layoutEngine = value;
                    if (layoutEngine != null)
                        LayoutEngines.Register(layoutEngine.Name, layoutEngine.GetType());
                    if (!Deserializing)
                    {
                        foreach (Element element in Elements)
                            if (element.FinalizedForContainer)
                                element.ContainerLayoutEngineChanged(this);
                    }
                    HookLayoutEngineEvents();

                    RaisePropertyChangedEvent("LayoutEngine");
                }
            }
        }

        [Category("Layout")]
        [Description("Sets the style for how the shapes will be laid out in this container.")]
        [TypeConverter(typeof(IxdaLio.DrariRix.Design.LayoutStyleConverter))]
        [Browsable(true)]
        [Hookable(false)]
        [Recordable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string LayoutStyle
        {
            get
            {
                if (layoutEngine != null)
                    return layoutEngine.Name;

                return "None";
            }
            set
            {
                // None, null and empty all mean no layout engine. Any other name creates an engine
                // through LayoutEngines.CreateEngineInstance.
                if (value != LayoutStyle)
                {
                    RaisePropertyChangingEvent("LayoutStyle");

                    if (value == null || value.Length == 0 || value == "None")
                        LayoutEngine = null;
                    else
                    {
                        ILayoutEngine engine = LayoutEngines.CreateEngineInstance(value, this);
                        LayoutEngine = engine;

                        // disable routing if using force directed
                        if (engine is ForceDirectedLayoutEngineBase || engine is RadialLayoutEngine)
                            RoutingStyle = "None";
                    }

                    RaisePropertyChangedEvent("LayoutStyle");
                }
            }
        }

        /// <summary>Indicates whether the container is in a locked state.</summary>
        [Category("Behavior")]
        [Description("Flag that specifies whether the container is in a locked state. When a container is locked then all contained elements are prevented from being removed or repositioned relative to each other (they can still change their position if the element is resized). Also, new elements are prevented from being added to the locked container.")]
        [RefreshProperties(RefreshProperties.All)]
        [Recordable(true)]
        virtual public bool Locked
        {
            get
            {
                return locked;
            }
            set
            {
                if (locked != value)
                {
                    RaisePropertyChangingEvent("Locked");
                    locked = value;
                    RaisePropertyChangedEvent("Locked");
                }
            }
        }

        [Browsable(false)]
        [Recordable(false)]
        public override bool NeedRenderShadow
        {
            get
            {
                // A disposed container reports no shadow. Otherwise the answer is true if the
                // container itself or any visible child needs a shadow.
                if (Disposed || Disposing)
                    return false;
                if (base.NeedRenderShadow)
                    return true;

                foreach (Element element in elements)
                    if (element.Visible && element.NeedRenderShadow)
                        return true;
                return false;
            }
        }

        [Recordable(true)]
        protected bool NormalizingBoundingRectangle
        {
            get
            {
                return normalizingBoundingRectangle;
            }
            set
            {
                // Changes raise property events, as for the other recorded properties.
                if (value != normalizingBoundingRectangle)
                {
                    RaisePropertyChangingEvent("NormalizingBoundingRectangle");
                    normalizingBoundingRectangle = value;
                    RaisePropertyChangedEvent("NormalizingBoundingRectangle");
                }
            }
        }

        [Description("Routing engine. Used to generate a route for connectors that are set to be routed automatically.")]
        [TypeConverter(typeof(IxdaLio.DrariRix.Design.NoNameExpandableObjectConverter))]
        [Category("Layout")]
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(true)]
        [Hookable(true)]
        [Recordable(false)]
        [XmlIgnore()]
        public IRoutingEngine RoutingEngine
        {
            get
            {
                return routingEngine;
            }
            set
            {
                if (value != routingEngine)
                {
                    // The old engine is unhooked before the field changes, and the new engine's
                    // type is registered by Name so RoutingStyle can recreate it.
                    RaisePropertyChangingEvent("RoutingEngine");

                    UnhookRoutingEngineEvents();

                    if (!Deserializing)
                    {
                        foreach (Element element in Elements)
                            if (element.FinalizedForContainer)
                                element.ContainerRoutingEngineChanging(this);
                    }
                    routingEngine = value;
                    if (routingEngine != null)
                        RoutingEngines.Register(routingEngine.Name, routingEngine.GetType());
                    if (!Deserializing)
                    {
                        foreach (Element element in Elements)
                            if (element.FinalizedForContainer)
                                element.ContainerRoutingEngineChanged(this);
                    }

                    HookRoutingEngineEvents();

                    RaisePropertyChangedEvent("RoutingEngine");
                }
            }
        }

        [Category("Layout")]
        [Description("Sets the style for how the connectors will be routed on this page.")]
        [TypeConverter(typeof(IxdaLio.DrariRix.Design.RoutingStyleConverter))]
        [Browsable(true)]
        [Hookable(false)]
        [Recordable(true)]
        [RefreshProperties(RefreshProperties.All)]
        public string RoutingStyle
        {
            get
            {
                if (RoutingEngine != null)
                    return RoutingEngine.Name;

                return "None";
            }
            set
            {
                // None, null and empty all remove the routing engine. Any other name creates one
                // through RoutingEngines.CreateEngineInstance.
                if (value != RoutingStyle)
                {
                    RaisePropertyChangingEvent("RoutingStyle");

                    if (value == null || value.Length == 0 || value == "None")
                        RoutingEngine = null;
                    else
                    {
                        IRoutingEngine engine = RoutingEngines.CreateEngineInstance(value, this);
                        RoutingEngine = engine;
                    }

                    RaisePropertyChangedEvent("RoutingStyle");
                }
            }
        }

        [Recordable(true)]
        [Hookable(false)]
        protected Hashtable SavedLocationsForScaling
        {
            get
            {
                return savedLocationsForScaling;
            }
            set
            {
                // The setters compare references, so assigning a new table always raises events
                // even if its contents match.
                if (savedLocationsForScaling != value)
                {
                    RaisePropertyChangingEvent("SavedLocationsForScaling");
                    savedLocationsForScaling = value;
                    RaisePropertyChangedEvent("SavedLocationsForScaling");
                }
            }
        }

        [Recordable(true)]
        [Hookable(false)]
        protected Hashtable SavedSizesForScaling
        {
            get
            {
                return savedSizesForScaling;
            }
            set
            {
                if (savedSizesForScaling != value)
                {
                    RaisePropertyChangingEvent("SavedSizesForScaling");
                    savedSizesForScaling = value;
                    RaisePropertyChangedEvent("SavedSizesForScaling");
                }
            }
        }

        [Browsable(false)]
        [Recordable(false)]
        public override ElementShapeType ShapeType
        {
            get
            {
                // Containers report a two-dimensional shape type whatever their children are.
                return ElementShapeType.TwoDimensional;
            }
        }

        public override Size2D Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                bool savePreviousSize = false;

                if (Size != value)
                {
                    // When a snapshot exists and width or height is currently empty, the container
                    // and every child are first restored to the saved sizes and locations,
                    // centered on the current center. Only then does base.Size apply the new size.
                    if (SavedSizesForScaling != null && SavedLocationsForScaling != null &&
                        (Width.IsEmpty ||
                        Height.IsEmpty))
                    {
                        Rectangle2D prevBounds = BoundingRectangle;
                        BoundingRectangle = Rectangle2D.FromCenter(prevBounds.Center, (Size2D)SavedSizesForScaling[this]);
                        foreach (Element element in Elements)
                        {
                            element.BypassMoveCheck = true;
                            element.BypassScaleCheck = true;
                            try
                            {
                                element.Size = (Size2D)SavedSizesForScaling[element];
                                element.Location = (Point2D)SavedLocationsForScaling[element];
                            }
                            finally
                            {
                                element.BypassMoveCheck = false;
                                element.BypassScaleCheck = false;
                            }
                        }
                    }

                    // A nonempty target size allows the snapshot to be discarded after the resize.
                    savePreviousSize = !value.Width.IsEmpty && !value.Height.IsEmpty;
                }

                base.Size = value;

                // The snapshot is dropped only once the container and at least one child have
                // nonzero width and height. Otherwise it stays for a later restore.
                if (savePreviousSize)
                {
                    if (!Width.IsEmpty && !Height.IsEmpty)
                    {
                        foreach (Element element in Elements)
                        {
                            if (!element.Size.Width.IsEmpty && !element.Size.Height.IsEmpty)
                            {
                                SavedSizesForScaling = null;
                                SavedLocationsForScaling = null;
                                break;
                            }
                        }
                    }
                }
            }
        }

        [Hookable(true)]
        [Category("Layout")]
        [Description("Set of properties that determines the recommended distances between elements in the container. These are used by the layout and routing engines.")]
        [Recordable(true)]
        public Spacing Spacing
        {
            get
            {
                // While inheriting, the parent's values are copied into this container's own
                // spacing object with the change handlers detached, so the copy does not clear
                // useContainerSpacing.
                if (useContainerSpacing && Container != null)
                {
                    UnhookSpacingEvents();
                    Container.Spacing.CopyProperties(spacing);
                    HookSpacingEvents();
                }
                return spacing;
            }
            set
            {
                // Null throws. The previous spacing object is handed to DisposableObjects, and
                // both engines are told about the change unless the container is deserializing.
                if (spacing != value || useContainerSpacing == true)
                {
                    if (value == null)
                        throw new ArgumentNullException("value");

                    RaisePropertyChangingEvent("Spacing");

                    UnhookSpacingEvents();
                    if (spacing != null && spacing != value)
                        DisposableObjects.AddDisposableObject(ProxyOwner == null ? Root : this, spacing, false);
                    spacing = value;
                    useContainerSpacing = false;
                    if (!Deserializing)
                    {
                        if (null != routingEngine)
                            routingEngine.ContainerSpacingChanged();
                        if (null != layoutEngine)
                            layoutEngine.ContainerSpacingChanged();
                    }
                    HookSpacingEvents();

                    RaisePropertyChangedEvent("Spacing");
                }
            }
        }

        /// <summary>
        /// Gets or sets the measurement units type for the element structure.
        /// </summary>
        /// <seealso cref="MeasurementUnitType"/>
        public override MeasurementUnitType UnitType
        {
            get
            {
                return base.UnitType;
            }
            set
            {
                // Converts the bounding rectangle and every child to the new unit type, with
                // collection events delayed around the loop.
                RaisePropertyChangingEvent("UnitType");
                base.UnitType = value;
                boundingRect.SetUnitType(value);
                Elements.DelayCollectionChangedEvent(true, true);
                foreach (Element element in Elements)
                    element.UnitType = value;
                Elements.DelayCollectionChangedEvent(false, true);
                RaisePropertyChangedEvent("UnitType");
            }
        }
		#endregion //Public Properties
	}
}
