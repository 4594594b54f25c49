using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;


using IxdaLio.Serialization;



namespace IxdaLio.DrariRix
{
    /// <summary>
    /// This class represents a line segment element.
    /// </summary>
    [Description("Line")]
    public class ElementLine :
        PrimitiveElement,
        ITraversableHierarchicalObject,
        IHierarchicalObject,
        ICloneable
    {
        #region ElementLine Members

        #region ElementLine Private Fields

        /// <summary>
        /// Stores the logical location used as a place to add a new break point if the user selects the context menu 'Add point' item.
        /// </summary>
        private Point2D contextMenuBreakPointLocation;

        /// <summary>
        /// Stores the internal geometry line.
        /// </summary>
        private Line line;

        #endregion ElementLine Private Fields

        #region ElementLine Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ElementLine()
        {
            this.contextMenuBreakPointLocation = Point2D.Empty;
            //
            this.line = Line.Empty;
            // Events are hooked after the line is assigned, because hooking does nothing while the
            // field is null.
            this.HookInternalGeometryEvents();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="line">The geometry line set for the element.</param>
        public ElementLine(Line line)
        {
            this.contextMenuBreakPointLocation = Point2D.Empty;
            //
            this.line = line;
            this.HookInternalGeometryEvents();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="archive">The StructuredDeserializationArchive holding the serialized data.</param>
        [Description("Constructor.")]
        protected ElementLine(StructuredDeserializationArchive archive)
            : base(archive)
        {
            // The line is not set here. It is read, and its events hooked, in DeserializeData,
            // which the base archive constructor is expected to call.
            this.contextMenuBreakPointLocation = Point2D.Empty;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="startPoint">Line start point.</param>
        /// <param name="endPoint">Line end point.</param>
        public ElementLine(Point2D startPoint, Point2D endPoint)
        {
            this.contextMenuBreakPointLocation = Point2D.Empty;
            //
            this.line = new Line(startPoint, endPoint);
            this.HookInternalGeometryEvents();
        }

        #endregion ElementLine Constructors

        #region ElementLine Public Methods

        /// <summary>
        /// Returns false since the current object does not represent a closed shape.
        /// </summary>
        /// <returns>False since the object does not represent a closed shape and thus it cannot be converted to a closed figure.</returns>
        public override bool CanConvertToClosedFigure()
        {
            return false;
        }

        /// <summary>
        /// Returns false since the current object already represents an open shape (i.e. it already is an open shape!).
        /// </summary>
        /// <returns>False since the object already represents an open shape!</returns>
        public override bool CanConvertToOpenFigure()
        {
            return false;
        }

        /// <summary>
        /// Complete the creation of the context menu object for the element.
        /// </summary>
        /// <param name="activeObjects">The current active objects of interest.</param>
        /// <param name="context">The context menu context.</param>
        /// <param name="interactiveLogicalLocation">The interactive logical location used for the hit testing.</param>
        /// <param name="menu">The current context menu object.</param>
        public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
        {
            // First perform the base implementation.
            base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);
            //
            if (context == ContextMenuContext.Element)
            {
                bool needsSeparator = menu.MenuItems.Count > 0;
                int separatorLocation = 0;
                MenuItem item = null;
                // "Add point" is offered only when this line alone is the target of the menu. A
                // break location makes no sense for a multi-selection.
                if (this.ContextMenuObjects.Count == 1 && this.CanBeConverted())
                {
                    // Compute the context menu logical location as a place to add a new break point.
                    this.contextMenuBreakPointLocation = CoordinateConverter.WorldToContainer(this, interactiveLogicalLocation);
                    // Convert the local location to the closest location on the outline - this has to be performed before converting the location
                    // to the permanent break point inverted form, since the conversion to the closest location on the outline will directly modify the point
                    // in question.
                    this.ConvertToClosestLocationOnGeometryOutline(ref this.contextMenuBreakPointLocation, this.GetDefaultHitTestPadSize());
                    // Get the inverted representation of the break point.
                    this.contextMenuBreakPointLocation = this.GetInvertedPoint(this.contextMenuBreakPointLocation);
                    // Add the context menu item which will allow the user to create a new break point.
                    item = new MenuItem("Add point", new EventHandler(this.OnContextMenuAddBreakPointItemClicked));
                    // New items are inserted from index 0, so this element's entries appear above
                    // whatever the base implementation already added. separatorLocation tracks the
                    // next insertion index.
                    menu.MenuItems.Add(separatorLocation, item);
                    separatorLocation++;
                    // Separator.
                    menu.MenuItems.Add(separatorLocation, new MenuItem("-"));
                    separatorLocation++;
                }
                // For a single target this element's own convertibility decides. For several
                // targets, any non-line object disables the conversion items. Otherwise one
                // convertible line in the set is enough to enable them.
                bool convertible = this.CanBeConverted();
                if (this.ContextMenuObjects.Count > 1)
                {
                    foreach (object obj in this.ContextMenuObjects)
                    {
                        if (!(obj is ElementLine))
                        {
                            convertible = false;
                            break;
                        }
                        else
                        {
                            // Once convertible is true this test is skipped, but the loop keeps
                            // going so that a later non-line object can still clear the flag.
                            if (!convertible && (obj as ElementLine).CanBeConverted())
                            {
                                convertible = true;
                            }
                        }
                    }
                }
                if (convertible)
                {
                    // Add 'To cardinal curve' context menu item.
                    item = new MenuItem("To cardinal curve", new EventHandler(this.OnContextMenuToCardinalCurveClicked));
                    menu.MenuItems.Add(separatorLocation, item);
                    separatorLocation++;
                    // Add 'To Bezier curve' context menu item.
                    item = new MenuItem("To Bezier curve", new EventHandler(this.OnContextMenuToBezierCurveClicked));
                    menu.MenuItems.Add(separatorLocation, item);
                    separatorLocation++;
                    // Add 'To arc' context menu item.
                    item = new MenuItem("To arc", new EventHandler(this.OnContextMenuToArcClicked));
                    menu.MenuItems.Add(separatorLocation, item);
                    separatorLocation++;
                    // Separator.
                    menu.MenuItems.Add(separatorLocation, new MenuItem("-"));
                    separatorLocation++;
                    // Add 'To connector' context menu item.
                    item = new MenuItem("To connector", new EventHandler(this.OnContextMenuToConnectorClicked));
                    menu.MenuItems.Add(separatorLocation, item);
                    separatorLocation++;
                }
                // Add a separator if needed.
                if (needsSeparator && separatorLocation > 0)
                {
                    menu.MenuItems.Add(separatorLocation, new MenuItem("-"));
                }
            }
        }

        /// <summary>
        /// Returns the closed figure converted version of the current element.
        /// </summary>
        /// <returns>The closed figure converted version of the current element.</returns>
        /// <exception cref="NotSupportedException">Thrown if the conversion to closed figure is not supported.</exception>
        public override Element ConvertToClosedFigure()
        {
            throw new NotSupportedException("Conversion to closed figure is not supported");
        }

        /// <summary>
        /// Returns the open figure converted version of the current element.
        /// </summary>
        /// <returns>The open figure converted version of the current element.</returns>
        /// <exception cref="NotSupportedException">Thrown if the conversion to open figure is not supported.</exception>
        public override Element ConvertToOpenFigure()
        {
            throw new NotSupportedException("Conversion to open figure is not supported - element already represents open figure");
        }

        #endregion ElementLine Public Methods

        #region ElementLine IOInterfaceElement Members

        /// <summary>
        /// Deserializes the data part for the element.
        /// </summary>
        /// <param name="archive">Deserialization archive object.</param>
        [Description("Deserializes the data part for the element.")]
        protected override void DeserializeData(StructuredDeserializationArchive archive)
        {
            base.DeserializeData(archive);
            //
            archive.ReadVersion(1, 0, 0, 0);
            // Read line.
            this.line = archive.ReadObject() as Line;
            //
            this.HookInternalGeometryEvents();
        }

        /// <summary>
        /// Serializes the data part for the element.
        /// </summary>
        /// <param name="archive">Serialization archive object.</param>
        [Description("Serializes the data part for the element.")]
        protected override void SerializeData(StructuredSerializationArchive archive)
        {
            base.SerializeData(archive);
            //
            archive.WriteVersion(1, 0, 0, 0);
            // Write line.
            archive.WriteObject(this.line);
        }

        #endregion ElementLine IOInterfaceElement Members

        #region ElementLine PrimitiveElement Members

        /// <summary>
        /// Draws the shape of the element.
        /// </summary>
        /// <param name="engine">The rendering engine to use.</param>
        protected internal override void DrawShape(IRenderEngine engine)
        {
            Rendering.DrawGeometryPrimitive(engine, this.InternalLine);
        }

        #endregion ElementLine PrimitiveElement Members

        #region ElementLine DisposableObject Members

        /// <summary>
        /// Disposes the encapsulated resources.
        /// </summary>
        protected override void ExecuteDispose()
        {
            // First unhook the internal geometry events (if applicable).
            this.UnhookInternalGeometryEvents();
            // Then dispose resources.
            this.line = null;
            //
            base.ExecuteDispose();
        }

        #endregion ElementLine DisposableObject Members

        #region ElementLine Private Methods

        /// <summary>
        /// Hooks some internal geometry related events.
        /// </summary>
        private void HookInternalGeometryEvents()
        {
            // This does nothing when no line is set, which is the case after disposal or when a
            // deserialized object is not a Line.
            if (this.line != null)
            {
                this.line.PropertyChanging += new PropertyChangedEventHandler(this.OnInternalGeometryPropertyChanging);
                this.line.PropertyChanged += new PropertyChangedEventHandler(this.OnInternalGeometryPropertyChanged);
            }
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'Add point' item.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The EventArgs related to this event.</param>
        [Description("Handles the MenuItem Click event for the context menu 'Add point' item.")]
        private void OnContextMenuAddBreakPointItemClicked(object sender, EventArgs e)
        {
            // The stored point was computed when the menu opened, so the break point lands where
            // the user right-clicked, not where the menu item sits.
            PrimitiveElementFunctionality.BreakLine(this, this.contextMenuBreakPointLocation, true);
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'To arc' item.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The EventArgs related to this event.</param>
        [Description("Handles the MenuItem Click event for the context menu 'To arc' item.")]
        private void OnContextMenuToArcClicked(object sender, EventArgs e)
        {
            // In case of multiple objects just call the conversion method for each applicable one.
            Guid actionInstanceId = Guid.Empty;
            bool tweakForPerformance = false;
            IElementContainer container = this.Container;
            Page p = this.Page;
            if (this.ContextMenuObjects.Count > 1)
            {
                actionInstanceId = this.DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(actionInstanceId, "Convert to circular arcs", "Convert a set of line elements to circular arc elements");
                // Only tweak for performance if this is necessary (some conditions must hold true).
                tweakForPerformance = this.ContextMenuObjects.Count > 30 || (this.ContextMenuObjects.Count > (container.Elements.Count / 2) && this.ContextMenuObjects.Count > 10);
                if (tweakForPerformance)
                {
                    // Screen updates and selection change notifications are suspended together
                    // here. They are resumed in the reverse order after the loop, so the selection
                    // event fires before the container redraws.
                    container.BeginUpdate(true, false, true);
                    p.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }
            // The cast in this foreach assumes every context menu object is an ElementLine. That
            // holds only because the menu offers this item for a multi-selection when no non-line
            // object is found. Lines that cannot be converted are skipped, not treated as errors.
            foreach (ElementLine element in this.ContextMenuObjects)
            {
                if (element.CanBeConverted())
                {
                    PrimitiveElementFunctionality.ConvertToCircularArc(element, true);
                }
            }
            // This repeats the Count check rather than testing actionInstanceId. The start event
            // and the end event of the atomic action must pair exactly, so the undo history
            // records the batch as a single step.
            if (this.ContextMenuObjects.Count > 1)
            {
                if (tweakForPerformance)
                {
                    p.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }
                // This must run after updates are resumed so the atomic action closes on a
                // refreshed container. Nothing here catches exceptions, so a conversion that
                // throws leaves both the update suspension and the atomic action open.
                ActionUtility.RaiseEndAtomicActionEvent(actionInstanceId, false);
            }
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'To Bezier curve' item.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The EventArgs related to this event.</param>
        [Description("Handles the MenuItem Click event for the context menu 'To Bezier curve' item.")]
        private void OnContextMenuToBezierCurveClicked(object sender, EventArgs e)
        {
            // In case of multiple objects just call the conversion method for each applicable one.
            Guid actionInstanceId = Guid.Empty;
            bool tweakForPerformance = false;
            IElementContainer container = this.Container;
            Page p = this.Page;
            if (this.ContextMenuObjects.Count > 1)
            {
                actionInstanceId = this.DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(actionInstanceId, "Convert to Bezier curves", "Convert a set of line elements to Bezier curve elements");
                // Only tweak for performance if this is necessary (some conditions must hold true).
                tweakForPerformance = this.ContextMenuObjects.Count > 30 || (this.ContextMenuObjects.Count > (container.Elements.Count / 2) && this.ContextMenuObjects.Count > 10);
                if (tweakForPerformance)
                {
                    container.BeginUpdate(true, false, true);
                    p.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }
            foreach (ElementLine element in this.ContextMenuObjects)
            {
                if (element.CanBeConverted())
                {
                    PrimitiveElementFunctionality.ConvertToBezierCurve(element, true);
                }
            }
            if (this.ContextMenuObjects.Count > 1)
            {
                if (tweakForPerformance)
                {
                    p.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }
                ActionUtility.RaiseEndAtomicActionEvent(actionInstanceId, false);
            }
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'To cardinal curve' item.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The EventArgs related to this event.</param>
        [Description("Handles the MenuItem Click event for the context menu 'To cardinal curve' item.")]
        private void OnContextMenuToCardinalCurveClicked(object sender, EventArgs e)
        {
            // In case of multiple objects just call the conversion method for each applicable one.
            Guid actionInstanceId = Guid.Empty;
            bool tweakForPerformance = false;
            IElementContainer container = this.Container;
            Page p = this.Page;
            if (this.ContextMenuObjects.Count > 1)
            {
                actionInstanceId = this.DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(actionInstanceId, "Convert to cardinal curves", "Convert a set of line elements to cardinal curve elements");
                // Only tweak for performance if this is necessary (some conditions must hold true).
                tweakForPerformance = this.ContextMenuObjects.Count > 30 || (this.ContextMenuObjects.Count > (container.Elements.Count / 2) && this.ContextMenuObjects.Count > 10);
                if (tweakForPerformance)
                {
                    container.BeginUpdate(true, false, true);
                    p.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }
            foreach (ElementLine element in this.ContextMenuObjects)
            {
                if (element.CanBeConverted())
                {
                    PrimitiveElementFunctionality.ConvertToCardinalCurve(element, true);
                }
            }
            if (this.ContextMenuObjects.Count > 1)
            {
                if (tweakForPerformance)
                {
                    p.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }
                ActionUtility.RaiseEndAtomicActionEvent(actionInstanceId, false);
            }
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'To connector' item.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The EventArgs related to this event.</param>
        [Description("Handles the MenuItem Click event for the context menu 'To connector' item.")]
        private void OnContextMenuToConnectorClicked(object sender, EventArgs e)
        {
            // In case of multiple objects just call the conversion method for each applicable one.
            Guid actionInstanceId = Guid.Empty;
            bool tweakForPerformance = false;
            IElementContainer container = this.Container;
            Page p = this.Page;
            if (this.ContextMenuObjects.Count > 1)
            {
                actionInstanceId = this.DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(actionInstanceId, "Convert to line connectors", "Convert a set of line elements to line connectors");
                // Only tweak for performance if this is necessary (some conditions must hold true).
                tweakForPerformance = this.ContextMenuObjects.Count > 30 || (this.ContextMenuObjects.Count > (container.Elements.Count / 2) && this.ContextMenuObjects.Count > 10);
                if (tweakForPerformance)
                {
                    container.BeginUpdate(true, false, true);
                    p.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }
            foreach (ElementLine element in this.ContextMenuObjects)
            {
                if (element.CanBeConverted())
                {
                    ConnectorFunctionality.ConvertToLineConnector(element, true);
                }
            }
            if (this.ContextMenuObjects.Count > 1)
            {
                if (tweakForPerformance)
                {
                    p.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }
                ActionUtility.RaiseEndAtomicActionEvent(actionInstanceId, false);
            }
        }

        /// <summary>
        /// Handles the internal geometry element PropertyChanged event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The PropertyChangedEventArgs related to this event.</param>
        protected virtual void OnInternalGeometryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The Changed notifications are raised in the reverse order of the Changing ones, so
            // listeners see properly nested begin and end pairs.
            this.RaiseSizePositionChangedEvent();
            this.RaisePropertyChangedEvent("InternalLine");
            this.RaisePropertyChangedEvent("InternalGeometry");
        }

        /// <summary>
        /// Handles the internal geometry element PropertyChanging event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The PropertyChangedEventArgs related to this event.</param>
        protected virtual void OnInternalGeometryPropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChangingEvent("InternalGeometry");
            this.RaisePropertyChangingEvent("InternalLine");
            this.RaiseSizePositionChangingEvent();
        }

        /// <summary>
        /// Unhooks some internal geometry related events.
        /// </summary>
        private void UnhookInternalGeometryEvents()
        {
            if (this.line != null)
            {
                this.line.PropertyChanging -= new PropertyChangedEventHandler(this.OnInternalGeometryPropertyChanging);
                this.line.PropertyChanged -= new PropertyChangedEventHandler(this.OnInternalGeometryPropertyChanged);
            }
        }

        #endregion ElementLine Private Methods

        #region ElementLine Public Properties

        /// <summary>
        /// Gets or sets the end point of the encapsulated line.
        /// </summary>
        [Description("The coordinates of the end point of the line.")]
        [Browsable(true)]
        public override Point2D EndPoint
        {
            get
            {
                return base.EndPoint;
            }

            set
            {
                base.EndPoint = value;
            }
        }

        /// <summary>
        /// The friendly name of the type.
        /// </summary>
        [Browsable(false)]
        public override string FriendlyTypeName
        {
            get
            {
                string s = "Line";
                string frinedlyName = base.FriendlyTypeName;
                // The base name is used only when it differs from the runtime type name. Otherwise
                // the fixed text "Line" is returned.
                if (frinedlyName != this.GetType().Name)
                    s = frinedlyName;
                return s;
            }
        }

        /// <summary>
        /// Gets or sets the internal geometry.
        /// </summary>
        [Hookable(false)]
        [Recordable(false)]
        [Browsable(false)]
        protected internal override IGeometryPrimitive InternalGeometry
        {
            get
            {
                return this.InternalLine;
            }

            set
            {
                // A geometry that is not a Line becomes null, and the InternalLine setter then
                // throws ArgumentNullException.
                this.InternalLine = value as Line;
            }
        }

        /// <summary>
        /// Gets or sets the encapsulated geometry line.
        /// </summary>
        [MergableProperty(false)]
        [Hookable(true)]
        [RecordingCollapsible(true)]
        [Category("Size and location")]
        [Description("Geometry line.")]
        [Recordable(true)]
        protected internal Line InternalLine
        {
            get
            {
                return this.line;
            }

            set
            {
                // Assigning the same instance is a no-op and raises no events. The null check
                // comes only after this comparison, so setting null when the line is already null
                // is silently accepted.
                if (this.line != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    // Signal the beginning of possible property changes.
                    this.RaisePropertyChangingEvent("InternalGeometry");
                    this.RaisePropertyChangingEvent("InternalLine");
                    this.RaiseSizePositionChangingEvent();
                    //
                    this.UnhookInternalGeometryEvents();
                    this.line = value;
                    this.HookInternalGeometryEvents();
                    //
                    this.SavedGeometryForScaling = null;
                    // Signal the end of possible property changes.
                    this.RaiseSizePositionChangedEvent();
                    this.RaisePropertyChangedEvent("InternalLine");
                    this.RaisePropertyChangedEvent("InternalGeometry");
                }
            }
        }

        /// <summary>
        /// Get shape type of object.
        /// </summary>
        [Browsable(false)]
        public override ElementShapeType ShapeType
        {
            get
            {
                return ElementShapeType.OneDimensional;
            }
        }

        /// <summary>
        /// The size of the element.
        /// </summary>
        [Browsable(false)]
        public override Size2D Size
        {
            get
            {
                return base.Size;
            }

            set
            {
                base.Size = value;
            }
        }

        /// <summary>
        /// Gets or sets the start point of the encapsulated line.
        /// </summary>
        [Description("The coordinates of the start point of the line.")]
        [Browsable(true)]
        public override Point2D StartPoint
        {
            get
            {
                return base.StartPoint;
            }

            set
            {
                base.StartPoint = value;
            }
        }

        #endregion ElementLine Public Properties

        #endregion ElementLine Members
    }
}
