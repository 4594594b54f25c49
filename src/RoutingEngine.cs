using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using IxdaLio.Registrar;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;
using System.Collections.Generic;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Represents abstract class that defines base implementation for routing engines
    /// that are used to determine connector's route.
    /// </summary>
    public abstract class RoutingEngineBase: IRoutingEngine, IReferenceSerialization
    {
        private IElementContainer                       container;
        [Description("The deserializing flag for deserialization.")]
        private bool                                    deserializing ;
        [Description("The unique object ID for the object.")]
        private Guid                                    objectId = Guid.Empty ;
        /// <summary>
        /// Counts nested Pause calls. The engine counts as paused while this is above zero, so
        /// every Pause needs a matching Resume.
        /// </summary>
        private int                                     pauseCounter ;
        /// <summary>
        /// Used as a set of elements whose routes were asked for while paused. The stored value is
        /// never read, and each element is stored once. Resume reroutes these entries and then
        /// clears them.
        /// </summary>
        private Hashtable                               routeRequestedDuringPause = new Hashtable();
        private RoutingGrid                             routingGrid;
        /// <summary>
        /// Set while the lines crossing a changed obstacle are being rerouted.
        /// </summary>
        private bool                                    reroutingIntersectingElements;
        /// <summary>
        /// Occurs after any object property value has been changed.
        /// </summary>
        [Description("The PropertyChanged event, raised after any object property value has been changed.")]
        public event   System.ComponentModel.PropertyChangedEventHandler PropertyChanged ;
        /// <summary>
        /// Occurs when an object property value is about to be changed.
        /// </summary>
        [Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
        public event  System.ComponentModel.PropertyChangedEventHandler PropertyChanging ;
        /// <summary>
        /// Initializes a new instance of the RoutingEngineBase class.
        /// </summary>
        protected RoutingEngineBase()
        {
            objectId = Guid.NewGuid();
        }
        /// <summary>
        /// Initializes a new instance of the RoutingEngineBase class.
        /// </summary>
        /// <param name="container">Page the routing engine belongs to.</param>
        protected RoutingEngineBase(IElementContainer container)
        {
            if(container == null)
            {
                throw new ArgumentNullException("container");
            }

            objectId = Guid.NewGuid();
            // The parameterless and archive constructors leave the container null until
            // Deserialize sets it.
            this.container = container;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="archive">The archive  used to deserialize the object. </param>
        [Description("Constructor.")]
        protected RoutingEngineBase(StructuredDeserializationArchive archive)
        {

        }
        protected virtual void CloneInternals(IRoutingEngine shallowCopy)
        {
        }
        void IRoutingEngine.AddElement(IElementContainer container, Element element)
        {
            OnAddElement(container, element);
        }
        void IRoutingEngine.ElementVisibilityChanged(Element element)
        {
            OnElementVisibilityChanged(element);
        }
        IRoutingEngine IRoutingEngine.Clone(IElementContainer container)
        {
            // Cloning needs a public constructor taking an IElementContainer. Without one the
            // clone is null. The new instance gets a fresh ObjectId and starts unpaused with no
            // grid; subclasses copy any further state in CloneInternals.
            System.Reflection.ConstructorInfo ctr = GetType().GetConstructor(new Type[] { typeof(IElementContainer) });
            if(ctr == null)
            {
                return null;
            }
            IRoutingEngine routingEngine = ctr.Invoke(new Object[] { container } ) as IRoutingEngine;
            CloneInternals(routingEngine);
            return routingEngine;
        }
        void IRoutingEngine.CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu)
        {
            OnCompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);
        }
        void IRoutingEngine.ContainerSizeChanged()
        {
            OnContainerSizeChanged();
        }
        void IRoutingEngine.ContainerSpacingChanged()
        {
            OnContainerSpacingChanged();
        }
        void IRoutingEngine.ElementPropertyChanged(Element element, PropertyChangedEventArgs e)
        {
            OnElementPropertyChanged(element, e);
        }
        void IRoutingEngine.ElementSizePositionChanged(Element element)
        {
            OnElementSizePositionChanged(element);
            // When this engine's container is itself an element that routes connectors around its
            // contents, a child's move is also reported to the parent container's engine as a move
            // of the container element. The parent can then reroute around it, and the parent's
            // engine may forward the report further up in the same way.
            if ((Container is Element) && ((Container as Element).Behavior.ConnectorRouting == ConnectorRouting.RouteAroundContainedElements))
            {
                // A container element is expected to have its own container here. A null one makes
                // the next line throw NullReferenceException.
                IElementContainer container = (Container as Element).Container;
                if (container.RoutingEngine != null)
                {
                    container.RoutingEngine.ElementSizePositionChanged(Container as Element);
                }
            }
        }
        void IRoutingEngine.RemoveElement(IElementContainer container, Element element)
        {
            OnRemoveElement(container, element);
        }
        void IRoutingEngine.UpdateElements(IElementContainer container)
        {
            OnUpdateElements(container);
        }
        /// <summary>
        /// Gets a value indicating whether the object is paused. 
        /// Paused object is not updating its state for performance reasons. 
        /// Resume needs to be called to end pause state and re-calculate routing.
        /// </summary>
        [Recordable(true)]
        [Browsable(false)]
        public bool IsPaused
        {
            get
            {
                return (pauseCounter > 0);
            }
            // Setting true twice pauses twice. Each true needs its own false before the engine is
            // unpaused.
            set
            {
                if (value)
                {
                    Pause();
                }
                else
                {
                    Resume();
                }
            }
        }

        /// <summary>
        /// Gets the owning container of the object.
        /// </summary>
        [Browsable(false)]
        [Hookable(false)]
        public IElementContainer Container
        {
            get
            {
                return container;
            }
        }
        /// <summary>
        /// Gets the page the object belongs to.
        /// </summary>
        [Hookable(false)]
        protected Page Page
        {
            get
            {
                if (Container is Page)
                {
                    return Container as Page;
                }
                else if (Container is Element)
                {
                    return (Container as Element).Page;
                }
                // Null when the container is neither a page nor an element, including when no
                // container has been set.
                return null;
            }
        }

        public abstract double GetMovementCostValue(MovementCost movementCost, PointF routeStartPoint, PointF routeEndPoint);

        /// <summary>
        /// Gets the cost value of the given distance, taking the container's layout direction into account.
        /// </summary>
        /// <param name="distance">Horizontal and vertical distance.</param>
        /// <param name="routeStartPoint">Start point of the route.</param>
        /// <param name="routeEndPoint">End point of the route.</param>
        /// <returns>The cost value of the distance.</returns>
        protected virtual double GetDistanceValue(SizeF distance, PointF routeStartPoint, PointF routeEndPoint)
        {
            LayoutDirection layoutDirection = Container.LayoutDirection;
            // A straight move along the layout axis costs half its length, so routes favour the
            // flow direction. For example, with TopToBottom, (0, 40) costs 20, while (30, 40)
            // costs 70. With LeftToRight, (0, 40) costs the full 40.
            if (distance.Width == 0f)
            {
                if (layoutDirection == LayoutDirection.TopToBottom || layoutDirection == LayoutDirection.BottomToTop)
                {
                    return distance.Height / 2f;
                }
            }
            else if (distance.Height == 0f)
            {
                if (layoutDirection == LayoutDirection.RightToLeft || layoutDirection == LayoutDirection.LeftToRight)
                {
                    return distance.Width / 2f;
                }
            }
            return distance.Width + distance.Height;
        }

        public virtual IxdaLio.DrariRix.Geometry2D.Point2DCollection GetRoute(Element routingElement, MaxLimit maxRoutingPointsCount)
        {
            if (routingElement == null)
            {
                throw new System.ArgumentNullException("routingElement");
            }
            // While paused, return a quick route that ignores obstacles and queue the element, so
            // Resume can route it properly. An element already queued is not added again.
            if (IsPaused)
            {
                if (!routeRequestedDuringPause.Contains(routingElement))
                {
                    routeRequestedDuringPause.Add(routingElement, 0);
                }
                return GetRouteWithoutConstraints(routingElement);
            }
            else
            {
                // The grid is built lazily on the first unpaused request. Until then
                // NeedUpdateRoutingGrid is true, so the On* change handlers do no work.
                if (routingGrid == null)
                {
                    routingGrid = new RoutingGrid(this);
                }

                // maxRoutingPointsCount is honoured only here. The paused path above ignores it.
                return routingGrid.GetRoute(routingElement, maxRoutingPointsCount);
            }
        }

        public virtual Point2DCollection GetRouteWithoutConstraints(Element routingElement)
        {
            if (routingElement == null)
            {
                throw new System.ArgumentNullException("routingElement");
            }
            if (routingGrid == null)
            {
                routingGrid = new RoutingGrid(this);
            }

            return routingGrid.GetRouteWithoutConstraints(routingElement);
        }

        /// <summary>
        /// Gets a value indicating whether connectors need to be routed around the element horizontally.
        /// </summary>
        /// <param name="element">Element to  test.</param>
        /// <returns>Returns true if connectors need to be routed around the element horizontally; otherwise, returns false.</returns>
        public virtual bool NeedRouteAroundHorizontally(Element element)
        {
            // DontCare elements block horizontal passage only while their container holds at most
            // 50 elements. For example, with 51 elements such elements no longer force routing
            // around, unless CanRouteThroughHorizontally reports false. RouteThroughOnlyVertically
            // also blocks horizontal passage.
            return element.Behavior.ConnectorRouting == ConnectorRouting.RouteAround ||
                element.Behavior.ConnectorRouting == ConnectorRouting.RouteThroughOnlyVertically ||
                    (element.Behavior.ConnectorRouting == ConnectorRouting.DontCare &&
                        element.Container != null && element.Container.Elements != null && element.Container.Elements.Count <= 50) ||
                            !element.CanRouteThroughHorizontally();
        }

        /// <summary>
        /// Gets a value indicating whether connectors need to be routed around the element vertically.
        /// </summary>
        /// <param name="element">Element to  test.</param>
        /// <returns>Returns true if connectors need to be routed around the element vertically; otherwise, returns false.</returns>
        public virtual bool NeedRouteAroundVertically(Element element)
        {
            // Mirror of the horizontal rule. RouteThroughOnlyHorizontally blocks vertical passage,
            // and the same 50-element limit applies to DontCare elements.
            return element.Behavior.ConnectorRouting == ConnectorRouting.RouteAround ||
                element.Behavior.ConnectorRouting == ConnectorRouting.RouteThroughOnlyHorizontally ||
                    (element.Behavior.ConnectorRouting == ConnectorRouting.DontCare &&
                        element.Container != null && element.Container.Elements != null && element.Container.Elements.Count <= 50) ||
                            !element.CanRouteThroughVertically();
        }
        /// <summary>
        /// Called after a new element has been added to the container and became visible, corresponding to the routing engine.
        /// </summary>
        /// <param name="container">Owning container of the element that was added.</param>
        /// <param name="element">Element that has been added.</param>
        protected virtual void OnAddElement(IElementContainer container, Element element)
        {
            // Only visible elements that block routes, or containers that route around their
            // contents, invalidate the grid. Other additions leave existing routes untouched.
            if (!NeedUpdateRoutingGrid && element.Visible)
            {
                if (NeedRouteAroundHorizontally(element) || NeedRouteAroundVertically(element) || 
                        (element is IElementContainer && element.Behavior.ConnectorRouting == ConnectorRouting.RouteAroundContainedElements) )
                {
                    UpdateRoutingGrid(false);
                    RerouteIntersectingElements(element);
                }
            }
        }
        /// <summary>
        /// Called if element's visibility has been changed and element became visible or not visible.
        /// </summary>
        /// <param name="element">Element whose visibility has been changed.</param>
        protected virtual void OnElementVisibilityChanged(Element element)
        {
            // Unlike the other handlers, this one does not check Visible, because the element may
            // have just become hidden and its old footprint still has to be cleared from the grid.
            if (!NeedUpdateRoutingGrid)
            {
                if (NeedRouteAroundHorizontally(element) || NeedRouteAroundVertically(element) ||
                        (element is IElementContainer && element.Behavior.ConnectorRouting == ConnectorRouting.RouteAroundContainedElements) )
                {
                    UpdateRoutingGrid(false);
                    RerouteIntersectingElements(element);
                }
            }
        }
        /// <summary>
        /// Called when a context menu is being completed.
        /// </summary>
        /// <param name="activeObjects">Active objects the menu is shown for.</param>
        /// <param name="context">Context of the menu.</param>
        /// <param name="interactiveLogicalLocation">Logical location the menu is shown at.</param>
        /// <param name="menu">Menu to complete.</param>
        protected virtual void OnCompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu)
        {

        }
        /// <summary>
        /// Called after container size has been changed.
        /// </summary>
        protected virtual void OnContainerSizeChanged()
        {

        }
        /// <summary>
        /// Called after container spacing has been changed.
        /// </summary>
        protected virtual void OnContainerSpacingChanged()
        {
            // The grid keeps obstacles inflated by the old spacing, so it is rebuilt on the next route request.
            UpdateRoutingGrid(false);
        }
        /// <summary>
        /// Called after the element's property has been changed.
        /// </summary>
        /// <param name="element">Element whose property has been changed.</param>
        /// <param name="e">PropertyChangedEventArgs that contains data about property change.</param>
        protected virtual void OnElementPropertyChanged(Element element, PropertyChangedEventArgs e)
        {
            // Only a change of the Behavior property invalidates the grid, since it holds the
            // routing mode. Nothing is rerouted here.
            if (!NeedUpdateRoutingGrid && element.Visible)
            {
                if (e.PropertyName == "Behavior")
                {
                    UpdateRoutingGrid(false);
                }
            }
        }
        /// <summary>
        /// Called after element's size or position has been changed.
        /// </summary>
        /// <param name="element">Element whose size or position has been changed.</param>
        protected virtual void OnElementSizePositionChanged(Element element)
        {
            if (!NeedUpdateRoutingGrid && element.Visible )
            {
                if (NeedRouteAroundHorizontally(element) || NeedRouteAroundVertically(element) ||
                        (element is IElementContainer && element.Behavior.ConnectorRouting == ConnectorRouting.RouteAroundContainedElements))
                {
                    UpdateRoutingGrid(false);
                    RerouteIntersectingElements(element);
                }
            }
        }
        /// <summary>
        /// Called after an object property value has been changed. This is the last method to be called related to the notification of the property change.
        /// </summary>
        /// <param name="e">Object with update event data.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Change notifications are suppressed while Deserializing is set. The same holds for
            // PropertyChanging below.
            if (!Deserializing)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, e);
                }
            }
        }
        /// <summary>
        /// Called before an object property value is about to be changed. This is the first method to be called related to the notification of the property change.
        /// </summary>
        /// <param name="e">Object with update event data.</param>
        protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
        {
            if (!Deserializing)
            {
                if (PropertyChanging != null)
                {
                    this.PropertyChanging(this, e);
                }
            }
        }
        /// <summary>
        /// Called after a new element has been removed from the container.
        /// </summary>
        /// <param name="container">Owning container of the element that was removed.</param>
        /// <param name="element">Element that has been removed.</param>
        protected virtual void OnRemoveElement(IElementContainer container, Element element)
        {
            // The check uses the removed element's own routing mode, so removing an element that
            // never blocked routes leaves the grid valid.
            if (!NeedUpdateRoutingGrid && element.Visible)
            {
                if (NeedRouteAroundHorizontally(element) || NeedRouteAroundVertically(element) ||
                        (element is IElementContainer && element.Behavior.ConnectorRouting == ConnectorRouting.RouteAroundContainedElements))
                {
                    UpdateRoutingGrid(false);
                    RerouteIntersectingElements(element);
                }
            }
        }
        /// <summary>
        /// Called whent the engine is needed to re-calculate internal state, but this might not have required to be done immediately. 
        /// For example this method is typically called on Resume.
        /// </summary>
        /// <param name="container">Container whose elements will be updated.</param>
        protected virtual void OnUpdateElements(IElementContainer container)
        {
            // Marks the grid for update without rebuilding it immediately.
            UpdateRoutingGrid(false);
        }
        /// <summary>
        /// Pauses the object. Paused object is not updating its state for performance reasons. 
        /// Resume needs to be called to end pause state and re-calculate routing.
        /// </summary>
        public virtual void Pause()
        {
            // Events fire only on the 0 to 1 transition. Nested Pause calls only raise the count,
            // so listeners see a single change for a whole nested pause.
            bool raiseEvents = (pauseCounter == 0);
            if(raiseEvents)
            {
                RaisePropertyChangingEvent("IsPaused");
            }

            pauseCounter++;

            if(raiseEvents)
            {
                RaisePropertyChangedEvent("IsPaused");
            }
        }
        /// <summary>
        /// Raises PropertyChanged event for specified property.
        /// </summary>
        /// <param name="propertyName">Name of the changed property. Empty string can be used if all properties have been changed.</param>
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanged(e);
        }
        /// <summary>
        /// Raises PropertyChanging event for specified property.
        /// </summary>
        /// <param name="propertyName">Name of the changed property. Empty string can be used if all properties have been changed.</param>
        protected void RaisePropertyChangingEvent(string propertyName)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanging(e);
        }

        private void RerouteIntersectingElements(Element element)
        {
            // Routing lines are not obstacles to one another, and a line rerouted here must not set
            // off another pass while this one runs.
            if (reroutingIntersectingElements || element is ElementRoutingLine || Container == null || Container.Elements == null)
            {
                return;
            }
            reroutingIntersectingElements = true;
            try
            {
                Rectangle2D elementBounds = element.Bounds;
                // A copy is walked, since rerouting may change the container's elements.
                foreach (Element candidate in new SimpleElementCollection(Container.Elements))
                {
                    ElementRoutingLine line = candidate as ElementRoutingLine;
                    // The same lines Resume reroutes: alive and set to reroute automatically. A
                    // line whose extent overlaps the element may cross it or detour around it.
                    if (line != null && line != element && !line.Disposed && !line.Disposing && line.RerouteAutomatically &&
                        line.Bounds.IntersectsWith(elementBounds))
                    {
                        line.Reroute(false);
                    }
                }
            }
            finally
            {
                reroutingIntersectingElements = false;
            }
        }
        /// <summary>
        /// Resumes paused object. Paused object is not updating its state for performance reasons.
        /// </summary>
        public virtual void Resume()
        {
            // Resuming an engine that is not paused throws. This also applies to setting IsPaused
            // to false on an unpaused engine.
            if(pauseCounter == 0)
            {
                throw new Exception("Engine has to be paused before getting resumed");
            }

            // Only the outermost Resume (counter going from 1 to 0) raises IsPaused events and
            // reroutes. Inner Resume calls only lower the count.
            bool raiseEvents = (pauseCounter == 1);
            if (raiseEvents)
            {
                RaisePropertyChangingEvent("IsPaused");
            }

            // The counter is lowered before the pending lines are rerouted. Any GetRoute call made
            // while rerouting therefore sees IsPaused as false and uses the routing grid instead
            // of queueing the element again.
            pauseCounter--;

            if (raiseEvents)
            {
               // Snapshot the keys so the table can be cleared before rerouting starts. Any
               // element queued during the loop is kept for the next Resume rather than wiped.
               SimpleElementCollection elements = new SimpleElementCollection(routeRequestedDuringPause.Keys);
                if (elements.Count > 0)
                {
                    routeRequestedDuringPause.Clear();
                    foreach (Element element in elements)
                    {
                        // Only routing lines that are still alive and set to reroute automatically
                        // are rerouted. Other queued elements are dropped.
                        if (element is ElementRoutingLine && !((element as ElementRoutingLine).Disposed) && !((element as ElementRoutingLine).Disposing) && ((element as ElementRoutingLine).RerouteAutomatically))
                        {
                            (element as ElementRoutingLine).Reroute(false);
                        }
                    }
                }
                RaisePropertyChangedEvent("IsPaused");
            }
        }
        /// <summary>
        /// Deserializes the object using the given context.
        /// </summary>
        /// <param name="archive">The archive used to deserialize the object. </param>
        [Description("Deserializes the object using the given context.")]
        public virtual void Deserialize(StructuredDeserializationArchive archive)
        {
            // The version written by Serialize must be accepted here. Fields must be read in the
            // order they were written: the ID, then the container.
            archive.ReadVersion((byte)1,(byte)0,(byte)0, (byte) 0);

            this.objectId = archive.ReadGuid();
            // If the stored object is not an IElementContainer, the container becomes null.
            this.container = archive.ReadObject() as IElementContainer;
        }
        /// <summary>
        /// Serializes the object using the given context.
        /// </summary>
        /// <param name="archive">The archive used to serialize the object. </param>
        [Description("Serializes the object using the given context.")]
        public virtual void Serialize(StructuredSerializationArchive archive)
        {
            archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);
            archive.Write(this.objectId);
            archive.WriteObject( this.container );
        }
        /// <summary>
        /// Gets the unique object ID for the object.
        /// </summary>
        [Browsable(false)]
        [Description("The unique object ID for the object.")]
        public Guid ObjectId
        {
            get { return this.objectId;}
        }
        /// <summary>
        /// Gets the deserializing flag for the object.
        /// </summary>
        [Browsable(false)]
        [Description("The deserializing flag for the object.")]
        public bool Deserializing
        {
            get { return this.deserializing;  }
            set { this.deserializing=value;   }
        }
        /// <summary>
        /// Gets value that indicates whether the routing grid needs to be updated because it became invalid.
        /// </summary>
        protected bool NeedUpdateRoutingGrid
        {
            get
            {
                // A missing grid counts as needing an update. Change handlers therefore skip
                // marking and rerouting until the grid exists and is valid, and a grid already
                // pending an update is not marked again.
                return (routingGrid == null || routingGrid.NeedUpdate);
            }
        }

        protected void UpdateRoutingGrid(bool updateImmediately)
        {
            // Does nothing when no grid has been built yet. The grid is created on the next route
            // request.
            if (routingGrid != null)
            {
                routingGrid.Update(updateImmediately);
            }
        }
        #region IRoutingEngine Members


        public abstract string Description
        {
            get;
        }

        public abstract string Name
        {
            get;
        }
        #endregion
    }
    /// <summary>
    /// Represents registry of routing engine types.
    /// Used to create routing engines by their names.
    /// </summary>
    public class RoutingEngines
    {
        private static Hashtable Engines;
        static RoutingEngines()
        {
            // Names are compared ignoring case under the current culture. Registering "shortest
            // path" therefore replaces "Shortest Path".
            Engines = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
            Register("Minimal Bending", typeof(MinimalBendingRoutingEngine));
            Register("Shortest Path", typeof(ShortestPathRoutingEngine));
        }
        private RoutingEngines()
        {
        }
        /// <summary>
        /// Creates an instance of the registered routing engine with the given name.
        /// </summary>
        /// <param name="name">Name of the routing engine to create an instance of. Names are not case sensitive.</param>
        /// <param name="container">Container to associate with the new routing engine's instance.</param>
        /// <returns>A new instance of the registered routing engine, or null if it's impossible to create an instance.</returns>
        public static IRoutingEngine CreateEngineInstance(string name, IElementContainer container)
        {
            // A null name makes Hashtable.Contains throw ArgumentNullException. The same applies
            // in GetRegisteredType, IsRegistered and Unregister.
            if (!Engines.Contains(name))
            {
                return null;
            }

            Type type = Engines[name] as Type;
            System.Reflection.ConstructorInfo ctr = type.GetConstructor(new Type[] { typeof(IElementContainer) });
            if (ctr == null)
            {
                return null;
            }
            // Register does not check the type. A registered type that does not implement
            // IRoutingEngine yields null here.
            return ctr.Invoke(new Object[] { container }) as IRoutingEngine;
        }
        /// <summary>
        /// Gets names of all registered routing engines.
        /// </summary>
        /// <returns>Names of all registered routing engines.</returns>
        public static string[] GetRegisteredNames()
        {
            string[] names = null;

            // The keys are copied under the lock so that a concurrent Register or Unregister
            // cannot change the count during the copy. Sorting works on the private copy
            // afterwards.
            lock (Engines)
            {
                names = new string[Engines.Count];
                Engines.Keys.CopyTo(names, 0);
            }
            Array.Sort(names);
            return names;
        }
        /// <summary>
        /// Gets a type for the registered routing engine with the given name.
        /// </summary>
        /// <param name="name">A name of the routing engine to get its type. Names are not case sensitive.</param>
        /// <returns>A type of the registered routing engine, or null if there is no registered engine with the given name.</returns>
        public static Type GetRegisteredType(string name)
        {
            if(!Engines.Contains(name))
            {
                return null;
            }

            return Engines[name] as Type;
        }
        /// <summary>
        /// Gets types for all registered routing engines.
        /// </summary>
        /// <returns>Types of all registered routing engines.</returns>
        public static Type[] GetRegisteredTypes()
        {
            lock (Engines)
            {
                Type[] types = new Type[Engines.Count];
                Engines.Values.CopyTo(types, 0);
                return types;
            }
        }
        /// <summary>
        /// Determines whether the routing engine with the given name is registered.
        /// </summary>
        /// <param name="name">Name of the routing engine to determine its registration state. Names are not case sensitive.</param>
        /// <returns>True if the routing engine with the given name is registered; otherwise, false.</returns>
        public static bool IsRegistered(string name)
        {
            return Engines.Contains(name);
        }
        /// <summary>
        /// Registers the routing engine.
        /// </summary>
        /// <param name="name">Name of the routing engine to register. Names are not case sensitive.</param>
        /// <param name="type">Type of the routing engine to register. This type must be derived from IRoutingEngine.</param>
        public static void Register(string name, Type type)
        {
            if(name == null)
            {
                throw new System.ArgumentNullException("name");
            }
            if(name.Length == 0)
            {
                throw new System.ArgumentException("Routing engine's name cannot be an empty string", "name");
            }
            if(type == null)
            {
                throw new System.ArgumentNullException("type");
            }

            lock (Engines)
            {
                // The indexer replaces an existing registration of the same name instead of
                // throwing as Hashtable.Add would.
                Engines[name] = type;
            }
        }
        /// <summary>
        /// Unregisters the routing engine, previously registered via Register method.
        /// </summary>
        /// <param name="name">Name of the routing engine to unregister.</param>
        public static void Unregister(string name)
        {
            lock (Engines)
            {
                // Removing a name that is not registered does nothing.
                Engines.Remove(name);
            }
        }
    }
}
