using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Diagram element (2-dimensional shape) representing a Pie (or ellipse sector, or ellipse arc).
	/// </summary>
	[Description("Pie")]
	public class ElementPie : PrimitiveElement
	{
		//---------------------------------------------------------------------
		//	private members
		//
        Pie pie;
		//
		//---------------------------------------------------------------------

		//---------------------------------------------------------------------
		//	construction & basic operations
		//

        /// <summary>
        /// Constructs a new PieElement object.
        /// </summary>
        public ElementPie()
        {
            // Pie.Empty is hooked here. If it is a shared instance, its change events also reach
            // this element.
            this.pie = Pie.Empty;
            this.HookInternalGeometryEvents();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementPie">ElementPie</see> class.
        /// </summary>
        /// <param name="pie">Pie geometry.</param>
        public ElementPie(Pie pie)
        {
            // The pie is stored by reference rather than copied, and changes to it are observed
            // through hooked events. A null pie is accepted, and then nothing is hooked.
            this.pie = pie;
            this.HookInternalGeometryEvents();
        }

        /// <summary>
        /// Constructs an instance of the <see cref="PrimitiveElement">PrimitiveElement</see> class using the supplied <see cref="StructuredDeserializationArchive">StructuredDeserializationArchive</see>.
        /// </summary>
        /// <param name="archive">A serialization archive to be used for deserialization of this object.</param>
        [Description("Constructor.")]
        protected ElementPie(StructuredDeserializationArchive archive) : base(archive)
        {
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="ElementPie">ElementPie</see> class.
        /// </summary>
        /// <param name="boundingRect">Bounding rectangle for pie.</param>
        /// <param name="startAngle">Pie's start angle.</param>
        /// <param name="sweepAngle">Pie's sweep angle.</param>
        public ElementPie(Rectangle2D boundingRect, float startAngle, float sweepAngle)
        {
            this.pie = new Pie(boundingRect, startAngle, sweepAngle);
            this.HookInternalGeometryEvents();
        }
		//
		//---------------------------------------------------------------------

        //---------------------------------------------------------------------
        //  public methods
        //
        /// <summary>
        /// Determines whether this element can be converted to a closed figure.
        /// </summary>
        /// <returns>true if the element can be converted to a closed figure, false if it cannot.</returns>
        public override bool CanConvertToClosedFigure()
        {
            return false;
        }

        /// <summary>
        /// Determines whether this element can be converted to an open figure.
        /// </summary>
        /// <returns>true if the element can be converted to an open figure, false if it cannot.</returns>
        public override bool CanConvertToOpenFigure()
        {
            return false;
        }

        /// <summary>
        /// Completes preparation of the context menu for the active element.
        /// </summary>
        /// <param name="activeObjects">The list of active objects for which the context menu was requested.</param>
        /// <param name="context">Indicates in which UI context the request for a context menu came.</param>
        /// <param name="menu">The <see cref="ContextMenu" /> object to which additional <see cref="MenuItem" />s can be added.</param>
        /// <param name="interactiveLogicalLocation">Point in logical space through which a drop line passes when a context menu is invoked through dragging.</param>
        /// <remarks>Can be used for example to add the "To closed figure"/"To open figure" commands to the context menu using the functionality provided by this class.</remarks>
        /// <requirements>
        /// <item identifier="SRSContextMenus"/>
        /// </requirements>
        public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Geometry2D.Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu)
        {
            base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

            if (context == ContextMenuContext.Element)
            {
                // setup the 'To arc' and to 'To polyline' options        
                bool setupToArcToPolyline = this.CanBeConverted();

                // check if all the elements in the context menu support conversion; if not, disable the option
                if (this.ContextMenuObjects.Count > 1)
                {
                    foreach (object o in this.ContextMenuObjects)
                    {
                        if (!(o is ElementPie))
                        {
                            setupToArcToPolyline = false;
                            break;
                        }
                        else if (!setupToArcToPolyline && (o as ElementPie).CanBeConverted())
                        {
                            setupToArcToPolyline = true;
                        }
                    }
                }
                
                if (setupToArcToPolyline)
                {
                    System.Windows.Forms.MenuItem item = null;
                    bool hasMenuItems = menu.MenuItems.Count > 0;
                    
                    item = new System.Windows.Forms.MenuItem("To arc", new EventHandler(this.OnContextMenuToArcClicked));
                    // Both items go at fixed positions 0 and 1. The separator at 2 keeps them
                    // apart from the base items, which were all present before.
                    menu.MenuItems.Add(0, item);

                    item = new System.Windows.Forms.MenuItem("To polyspline", new EventHandler(this.OnContextMenuToPolysplineClicked));
                    menu.MenuItems.Add(1, item);

                    // add the separator only if needed
                    if (hasMenuItems)
                    {
                        menu.MenuItems.Add(2, new System.Windows.Forms.MenuItem("-"));
                    }
                }
            }
        }

        /// <summary>
        /// Converts this instance to a closed figure.
        /// </summary>
        /// <returns>Closed figure within the current instance.</returns>
        public override Element ConvertToClosedFigure()
        {
            throw new NotSupportedException("Conversion to closed figure is not supported - element already represents closed figure");
        }

        /// <summary>
        /// Converts this instance to an open figure.
        /// </summary>
        /// <returns>Open figure within the current instance.</returns>
        public override Element ConvertToOpenFigure()
        {
            throw new NotSupportedException("Conversion to open figure is not supported");
        }

        /// <summary>
        /// Deserializes the data part for the element.
        /// </summary>
        /// <param name="archive">A serialization archive to be used for deserialization of the data part of this object.</param>
        /// <requirements>
        /// <links type="Implements" to="SRSSerialization"/>
        /// </requirements>
        [Description("Deserializes the data part for the element.")]
        protected override void DeserializeData(StructuredDeserializationArchive archive)
        {
            base.DeserializeData(archive);
            archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)0);

            // Gives null if the stored object is not a Pie, and then no events are hooked.
            this.pie = archive.ReadObject() as Pie;
            this.HookInternalGeometryEvents();
        }

        /// <summary>
        /// Performs element's output using the provided <see cref="IRenderEngine">IRenderEngine</see>.
        /// </summary>
        /// <param name="engine">Render engine interface for use in element's drawing.</param>
        /// <requirements>
        /// <links type="Implements" to="SRSRendering2D"/>
        /// </requirements>
        protected internal override void DrawShape(IRenderEngine engine)
        {
            // Fill first so that the outline is drawn on top of it.
            Rendering.FillGeometryPrimitive (engine, this.InternalPie);
            Rendering.DrawGeometryPrimitive (engine, this.InternalPie);
        }

        /// <summary>
        /// Called from <see cref="Element.DisposeComponent">DisposeComponent</see> method.
        /// </summary>
        protected override void ExecuteDispose()
        {
            this.UnhookInternalGeometryEvents();
            // The pie is only released, not disposed, since its ownership may be shared with
            // whoever supplied it.
            this.pie = null;
            base.ExecuteDispose();
        }

        /// <summary>
        /// Hooks the IGeometryPrimitive events.
        /// </summary>
        private void HookInternalGeometryEvents()
        {
            if (this.pie != null)
            {
                this.pie.PropertyChanging += this.OnInternalGeometryPropertyChanging;
                this.pie.PropertyChanged += this.OnInternalGeometryPropertyChanged;
            }
        }

        /// <summary>
        /// Initializes default coordinate values for this element based on the supplied parameters.
        /// </summary>
        protected override void InitializeCoordinates()
        {
            Size2D preferredSize = this.GetDefaultElementSizeToInitializeCoordinates();

            // The default pie is a 90-degree sector starting at 0, centred on the origin at the
            // preferred element size.
            this.InternalPie = new Pie(Rectangle2D.FromCenter(Point2D.Empty, preferredSize), 0, 90);
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'To arc' item.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        [Description("Handles the MenuItem Click event for the context menu 'To arc' item.")]
        private void OnContextMenuToArcClicked(object sender, EventArgs e)
        {
            Guid instanceId = Guid.Empty;
            bool containerUpdateStarted = false;
            IElementContainer container = this.Container;
            Page page = this.Page;

            if (this.ContextMenuObjects.Count > 1)
            {
                instanceId = this.DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(instanceId, "Convert to arcs", "Convert a set of pie elements to arc elements");

                // Same batching threshold as picture reset: over 30 objects, or over 10 that are
                // also more than half the container.
                containerUpdateStarted = this.ContextMenuObjects.Count > 30 || (this.ContextMenuObjects.Count > container.Elements.Count / 2 && this.ContextMenuObjects.Count > 10);
                if (containerUpdateStarted)
                {
                    container.BeginUpdate(true, false, true);
                    // Selection-change events are held back while conversion replaces elements.
                    // They are released before EndUpdate in reverse order.
                    page.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }

            // The cast relies on CompleteContextMenu offering this item only when every context
            // object is an ElementPie.
            foreach (ElementPie element in this.ContextMenuObjects)
            {
                if (element.CanBeConverted())
                {
                    PrimitiveElementFunctionality.ConvertToArc(element, true);
                }
            }

            if (this.ContextMenuObjects.Count > 1)
            {
                if (containerUpdateStarted)
                {
                    page.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }

                ActionUtility.RaiseEndAtomicActionEvent(instanceId, false);
            }
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'To polyspline' item.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        [Description("Handles the MenuItem Click event for the context menu 'To polyspline' item.")]
        private void OnContextMenuToPolysplineClicked(object sender, EventArgs e)
        {
            Guid instanceId = Guid.Empty;
            bool containerUpdateStarted = false;
            IElementContainer container = this.Container;
            Page page = this.Page;

            if (this.ContextMenuObjects.Count > 1)
            {
                instanceId = this.DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(instanceId, "Convert to polysplines", "Convert a set of pie elements to polyspline elements");

                containerUpdateStarted = this.ContextMenuObjects.Count > 30 || (this.ContextMenuObjects.Count > container.Elements.Count / 2 && this.ContextMenuObjects.Count > 10);
                if (containerUpdateStarted)
                {
                    container.BeginUpdate(true, false, true);
                    page.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }

            foreach (ElementPie element in this.ContextMenuObjects)
            {
                if (element.CanBeConverted())
                {
                    PrimitiveElementFunctionality.ConvertToPolyspline(element, true);
                }
            }
            
            if (this.ContextMenuObjects.Count > 1)
            {
                if (containerUpdateStarted)
                {
                    page.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }

                ActionUtility.RaiseEndAtomicActionEvent(instanceId, false);
            }
        }

        /// <summary>
        /// Handles the internal geometry primitive property changed event hooked to <see cref="pie"/>.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        /// <requirements>
        /// <links type="Implements" to="SRSLogging"/>
        /// </requirements>
        protected virtual void OnInternalGeometryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change inside the pie is a size or position change of the element, so the caches
            // that depend on it are told.
            this.RaiseSizePositionChangedEvent();

            this.RaisePropertyChangedEvent("InternalPie");
            this.RaisePropertyChangedEvent("InternalGeometry");
        }

        /// <summary>
        /// Handles the internal geometry primitive property changing event hooked to <see cref="pie"/>.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        /// <requirements>
        /// <links type="Implements" to="SRSLogging"/>
        /// </requirements>
        protected virtual void OnInternalGeometryPropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChangingEvent("InternalGeometry");
            this.RaisePropertyChangingEvent("InternalPie");

            this.RaiseSizePositionChangingEvent();
        }

        /// <summary>
        /// Serializes the data part for the element.
        /// </summary>
        /// <param name="archive">A serialization archive to be used for serialization of the data part of this object.</param>
        /// <requirements>
        /// <links type="Implements" to="SRSSerialization"/>
        /// </requirements>
        [Description("Serializes the data part for the element.")]
        protected override void SerializeData(StructuredSerializationArchive archive)
        {
            base.SerializeData(archive);

            archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);
            archive.WriteObject(this.pie);
        }

        /// <summary>
        /// Unhooks the IGeometryPrimitive events.
        /// </summary>
        private void UnhookInternalGeometryEvents()
        {
            if (this.pie != null)
            {
                this.pie.PropertyChanging -= this.OnInternalGeometryPropertyChanging;
                this.pie.PropertyChanged -= this.OnInternalGeometryPropertyChanged;
            }
        }
        //
        //---------------------------------------------------------------------

        //---------------------------------------------------------------------
        //  public and protected properties and member variables
        //
        /// <summary>
        /// Gets a user-friendly name for the class of element. This is generally used for command and UI generation purposes.
        /// </summary>
        [Browsable(false)]
        public override string FriendlyTypeName
        {
            get
            {
                string typeName = "Pie";
                string baseTypeName = base.FriendlyTypeName;
                if (baseTypeName != this.GetType().Name)
                {
                    // Someone else set a real typename - use it.
                    typeName = baseTypeName;
                }

                return typeName;
            }
        }

        /// <summary>
        /// See <see cref="IElementGeometry">IElementGeometry</see> for more info.
        /// </summary>
        [Recordable(false)]
        [Browsable(false)]
        [Hookable(false)]
        protected internal override IGeometryPrimitive InternalGeometry 
        {
            get
            {
                return this.InternalPie;
            }
            set
            {
                this.InternalPie = value as Pie;
            }
        }

        /// <summary>
        /// Geometry pie.
        /// </summary>
        [Description("Geometry pie.")]
        [Recordable(true)]
        [MergableProperty(false)]
        [Category("Size and location")]
        [Hookable(true)]
        [RecordingCollapsible(true)]
        protected internal Pie InternalPie
        {
            get
            {
                return this.pie;
            }
            set
            {
                // Reference comparison on the pie. The same instance assigned again causes no
                // events, even when its contents differ.
                if (this.pie != value)
                {
                    // Null is rejected only when it differs from the current pie, so assigning
                    // null while the pie is already null passes without an exception.
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    this.RaisePropertyChangingEvent("InternalGeometry");
                    this.RaisePropertyChangingEvent("InternalPie");
                    this.RaiseSizePositionChangingEvent();

                    this.UnhookInternalGeometryEvents();
                    this.pie = value;
                    this.HookInternalGeometryEvents();
                    // Cleared so that a later scale starts from the new geometry rather than a
                    // stale snapshot.
                    this.SavedGeometryForScaling = null;

                    this.RaiseSizePositionChangedEvent();
                    this.RaisePropertyChangedEvent("InternalPie");
                    this.RaisePropertyChangedEvent("InternalGeometry");
                }
            }
        }

        /// <summary>
        /// Gets the shape type of the element.
        /// </summary>
        [Browsable(false)]
        public override ElementShapeType ShapeType
        {
            get
            {
                return ElementShapeType.TwoDimensional;
            }
        }

        /// <summary>
        /// Gets the element size.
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
        /// Start angle of the pie's arc. The start angle is measured clockwise from the x-axis to the starting point of the pie's arc, and is defined in degrees.
        /// </summary>
        [Description("Start angle of the pie's arc. The start angle is measured clockwise from the x-axis to the starting point of the pie's arc, and is defined in degrees.")]
        [Category("Size and location")]
        [Recordable(false)]
        [Hookable(false)]
        public float StartAngle
        {
            get
            {
                return this.InternalPie.StartAngle;
            }
            set
            {
                // The pie is changed in place. Its hooked events raise the element's change
                // notifications instead of this setter.
                this.InternalPie.StartAngle = value;
            }
        }

        /// <summary>
        /// Sweep angle of the pie's arc. The sweep angle is measured clockwise from the start point to the end point of the pie's arc, and is defined in degrees.
        /// </summary>
        [Description("Sweep angle of the pie's arc. The sweep angle is measured clockwise from the start point to the end point of the pie's arc, and is defined in degrees.")]
        [Category("Size and location")]
        [Hookable(false)]
        [Recordable(false)]
        public float SweepAngle
        {
            get
            {
                return this.InternalPie.SweepAngle;
            }
            set
            {
                this.InternalPie.SweepAngle = value;
            }
        }
        //
        //---------------------------------------------------------------------
    }
}
