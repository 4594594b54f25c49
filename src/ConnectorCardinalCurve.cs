using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using IxdaLio.Serialization;
using IxdaLio.ToolboxCore;

using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Logging;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;


namespace IxdaLio.DrariRix
{
    /// <summary>
    /// <para>
    /// Cardinal Curve Connector  class.
    /// </para>
    /// </summary>
    // Attributes
    [Description("Cardinal curve connector")]
    public class ConnectorCardinalCurve : ElementCardinalCurve, IConnector
    {
        // Flag to indicate that the 'base.BuildContextMenu' is now executing. This enables code to distinguish 'Convert' menu item built
        // for connector from the one built for the base class.
        #region fields
        private bool buildingMenuInBaseClass;
        /// <summary>
        /// Re-entrancy guard for UpdateInternalCurve. Replacing InternalCurve and calling Rotate
        /// can raise collection changes that lead back into UpdateInternalCurve, and this flag
        /// stops that nested pass.
        /// </summary>
        private bool updatingInternalCurve;
        #endregion
        #region constructors and destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorCardinalCurve"/> class.
        /// Constructor.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This the default constructor.
        /// </para>
        /// <para>
        /// This constructor is public because the class must support IXMLSerializable and IPersistentObject interfaces.
        /// </para>
        /// </remarks>
        public ConnectorCardinalCurve()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorCardinalCurve"/> class.
        /// Constructs the object with the given source cardinal curve.
        /// </summary>
        /// <param name="cardinalCurve">
        /// <para>
        /// The source cardinal curve.
        /// </para>
        /// <para>
        /// If the source cardinal curve is less than 4 points, the tension value will not be retained and the
        /// property <see cref="ElementCardinalCurve.Tension"/> will be set to the default tension value.
        /// </para>
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// source curve is less than two points.
        /// </exception>
        public ConnectorCardinalCurve(CardinalCurve cardinalCurve) : base(cardinalCurve) { }

        /// <summary>
        /// <para>
        /// Constructor.
        /// </para>
        /// </summary>
        /// <param name="archive">
        /// <para>
        /// Archive to deserialize from.
        /// </para>
        /// </param>
        [Description("Constructor.")]
        // Protected
        protected ConnectorCardinalCurve(StructuredDeserializationArchive archive) : base(archive) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorCardinalCurve"/> class.
        /// Constructs the default cardinal curve with empty points and two points at (0, 0).
        /// </summary>
        public ConnectorCardinalCurve(float tension) : base(tension) { }
        #endregion
        #region public virtual properties
        /// <summary>
        /// <para>
        /// Angle of rotation. To rotate the element clockwise, enter a positive value. To rotate the element
        /// counterclockwise, enter a negative value. The rotation is relative to the current location of the element's <see cref="Element.PinPoint"/>.
        /// </para>
        /// </summary>
        /// <remarks>
        /// <para>
        /// This property does not get serialized, but its default value will be applied to this object while deserializing (loading).
        /// </para>
        /// </remarks>
        // Attributes
        [Category("Size and location")]
        [Description("Angle of rotation. To rotate the element clockwise, enter a positive value. To rotate the element" +
                    " counterclockwise, enter a negative value. The rotation is relative to the current location of the " +
                    "element's PinPoint.")]
        [ReadOnly(true)]
        [Hookable(false)]
        [Recordable(false)]
        // Public
        // Hides Element.Angle
        public new Angle Angle { get { return base.Angle; } set { base.Angle = value; } }
        #endregion
        #region public virtual methods
        /// <summary>
        /// <para>
        /// Builds the behavior object for this objet. The object returned is the Default behavior for this object.
        /// </para>
        /// </summary>
        /// <returns>
        /// <para>
        /// The <see cref="ElementBehavior"/> object that needs to be used as the default behavior for this element.
        /// </para>
        /// </returns>
        /// 
        // Protected
        // Overrides Element.BuildBehavior
        protected override ElementBehavior BuildBehavior()
        {
            // The base behavior is adjusted rather than replaced, so every other default still
            // comes from the base class.
            ElementBehavior behavior = base.BuildBehavior();
            // XOR toggles the rotation bit, so rotation handles are hidden only when the default
            // 1D selection attributes include ForRotation. If that default ever lacks the flag,
            // this line would turn it on instead.
            behavior.ShowInSelectedState = Element.DefaultAttributesFor1DElementInSelectedState ^ (ShowElementAttributes.ForRotation);
            // RouteThrough is set for every instance of this connector, whatever the base behavior
            // chose.
            behavior.ConnectorRouting = ConnectorRouting.RouteThrough;
            return behavior;
        }

        /// <summary>
        /// <para>
        /// Creates the plug points collection object for this element. Derived classes must override
        /// this method to create its own list of plug points.
        /// </para>
        /// </summary>
        /// <returns>
        /// <para>
        /// The list of plug points cloned from this Element.
        /// </para>
        /// </returns>
        // Protected
        // Overrides Element.BuildPlugPoints
        protected override PlugPointCollection BuildPlugPoints()
        {
            PlugPointCollection plugPoints = new PlugPointCollection(this);

            // Change notification is held back while both plug points are added, so listeners see
            // one change rather than a half-built list with only a start point.
            plugPoints.DelayCollectionChangedEvent(true, false);

            // The finally block re-enables notification even when an Add throws, so the collection
            // is never left with its events held back.
            try
            {
                // GetPlugPoint depends on this order: index 0 must be the start plug point and
                // index 1 the end plug point.
                plugPoints.Add(new ConnectorCardinalCurvePlugPoint(PlugPointType.Start, ElementPointPositionType.StartPoint));
                plugPoints.Add(new ConnectorCardinalCurvePlugPoint(PlugPointType.End, ElementPointPositionType.EndPoint));
            }
            finally
            {
                plugPoints.DelayCollectionChangedEvent(false, false);
            }

            return plugPoints;
        }

        // Public
        // Overrides Element.CanGlueDynamically
        public override bool CanGlueDynamically() { return false; }

        // Public
        // Overrides ElementCardinalCurve.CompleteContextMenu
        public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
        {
            // 'buildingMenuInBaseClass' flag needs to be set into all the objects, not just the 'mainSelectedElement'
            // base.CompleteContextMenu will pass activeObjects to all the element types in the selection
            foreach (object activeObj in activeObjects)
            {
                // This flag hides CanConvert in Capabilities while the base builds its menu. It
                // must be set on every selected connector, because the base queries each one, not
                // only this instance.
                if (activeObj is ConnectorCardinalCurve)
                    ((ConnectorCardinalCurve)activeObj).buildingMenuInBaseClass = true;
            }

            // Call the base object's implementation first for common items
            base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

            // The flag is cleared after the base call. If the base throws, the flag stays set and
            // CanConvert stays hidden on those connectors until another menu build clears it.
            foreach (object activeObj in activeObjects)
            {
                if (activeObj is ConnectorCardinalCurve)
                {
                    ((ConnectorCardinalCurve)activeObj).buildingMenuInBaseClass = false;
                }
            }

            // The convert, delete-point and rotate changes below apply only to the element's own
            // menu. Other contexts get only the base items.
            if (context == ContextMenuContext.Element)
            {
                // Now build the rest

                // Convert menu item
                ////////////////////////////////////////////////////////////////////////////////////
                MenuItem mi = null;
                // The convert items are inserted from the top, and pos tracks the next slot so
                // they keep the order shown.
                int pos = 0;

                // This is captured before anything is inserted, so the trailing separator is only
                // added when base items follow the convert group.
                bool itemsInMenu = menu.MenuItems.Count > 0;

                // With one object, only this connector's own CanBeConverted decides.
                bool okToCreate = CanBeConverted();
                // With several objects, the menu is offered only when every one is this connector
                // type and at least one of them can be converted.
                if (ContextMenuObjects.Count > 1)
                {
                    foreach (object ctxtMObj in ContextMenuObjects)
                    {
                        if (!(ctxtMObj is ConnectorCardinalCurve))
                        {
                            // Any other element type in the selection hides the convert items
                            // entirely.
                            okToCreate = false;
                            break;
                        }

                        // Once okToCreate is true, later connectors are not asked. The loop only
                        // keeps going to check their types.
                        if (okToCreate == false)
                        {
                            if (((ConnectorCardinalCurve)ctxtMObj).CanBeConverted())
                                okToCreate = true;
                        }
                    }
                }

                if (okToCreate)
                {
                    mi = new MenuItem("To routing connector", new EventHandler(OnContextMenuToRoutingConnectorClicked));

                    menu.MenuItems.Add(pos, mi);
                    pos += 1;

                    mi = new MenuItem("To line connector", new EventHandler(OnContextMenuToLineConnectorClicked));

                    menu.MenuItems.Add(pos, mi);
                    pos += 1;

                    menu.MenuItems.Add(pos, new MenuItem("-"));
                    pos += 1;

                    mi = new MenuItem("To cardinal curve", new EventHandler(OnContextMenuToCardinalCurveClicked));

                    menu.MenuItems.Add(pos, mi);
                    pos += 1;
                }



                // This separator divides the convert group from base items already in the menu.
                // Without base items or convert items, no separator is added.
                if (itemsInMenu && pos > 0)
                {
                    menu.MenuItems.Add(pos, new MenuItem("-"));
                    pos += 1;
                }
                ////////////////////////////////////////////////////////////////////////////////////

                // Check if the connector can take the delete point.
                if (this.InternalCurve.Count == 3)
                {
                    // With exactly 3 internal curve points, the base "Delete point" item is
                    // removed, so a connector can't be reduced below that. Matching is by the
                    // displayed text.
                    MenuItem deletePointMenu = null;

                    foreach (MenuItem mItem in menu.MenuItems)
                    {
                        if (mItem.Text == "Delete point")
                        {
                            deletePointMenu = mItem;
                            break;
                        }
                    }
                    if (deletePointMenu != null)
                    {
                        // Removing an item can leave separators next to each other or at the ends.
                        // CleanMenu is called to tidy them.
                        menu.MenuItems.Remove(deletePointMenu);
                        MenuHelper.CleanMenu(menu);
                    }
                }

                // Disable all the rotate menu items.
                foreach (MenuItem mnuItem in menu.MenuItems)
                {
                    // Rotation of a connector follows its end points, so the base Rotate submenu
                    // entries stay visible but are disabled. Only the first item with this text is
                    // handled.
                    if (mnuItem.Text == "Rotate")
                    {
                        foreach (MenuItem item in mnuItem.MenuItems)
                            item.Enabled = false;

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// <para>
        /// Gets the plug point of the given plug point type.
        /// </para>
        /// </summary>
        /// <param name="type">
        /// <para>
        /// Plug point type.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// The requested plug point.
        /// </para>
        /// </returns>
        public PlugPoint GetPlugPoint(PlugPointType type)
        {
            // These index lookups depend on the order set in BuildPlugPoints. Any other plug point
            // type throws NotImplementedException.
            switch (type)
            {
                case PlugPointType.Start:
                    return PlugPoints[0];
                case PlugPointType.End:
                    return PlugPoints[1];
                default:
                    throw new NotImplementedException(string.Format("Support for PlugPointType.{0} is not implemented", type));
            }
        }
        #endregion
        #region event handlers

        /// <summary>
        /// <para>
        /// Handles the <c>MenuItem.Click</c> event for the context menu 'To cardinal curve' item.
        /// </para>
        /// </summary>
        /// <param name="sender">
        /// <para>
        /// The event sender object.
        /// </para>
        /// </param>
        /// <param name="e">
        /// <para>
        /// The event arguments.
        /// </para>
        /// </param>
        [Description("Handles the MenuItem Click event for the context menu 'To cardinal curve' item.")]
        private void OnContextMenuToCardinalCurveClicked(object sender, EventArgs e)
        {
            // Raise ActionStarted and ActionFinished events
            Guid transactionId = Guid.Empty;
            // This is true only when bulk updating was started here. The same flag decides whether
            // EndUpdate and the delayed event are released afterwards.
            bool valueMassPropertyUpdatingToggled = false;

            IElementContainer container = Container;
            Page page = Page;

            // A single conversion raises no atomic action and no bulk update. The grouping is only
            // for multi-selection.
            if (ContextMenuObjects.Count > 1)
            {
                transactionId = DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(transactionId,
                    "Convert to cardinal curves",
                    "Convert a set of cardinal curve connectors to cardinal curve elements");

                // Bulk mode is used for more than 30 objects, or for more than 10 objects that are
                // also over half the container's elements. For example, 12 of 20 elements gives 12
                // > 10 and 12 > 10.0, so bulk mode is on; 12 of 40 gives 12 > 20.0 false, so it is
                // off.
                valueMassPropertyUpdatingToggled = (ContextMenuObjects.Count > 30 ||
                    ContextMenuObjects.Count > ((float)container.Elements.Count / 2) && ContextMenuObjects.Count > 10);

                if (valueMassPropertyUpdatingToggled)
                {
                    // Container updates and selection change events are both held back so that
                    // converting many connectors fires one refresh instead of one per element.
                    container.BeginUpdate(true, false, true);
                    page.SelectedElements.DelayCollectionChangedEvent(true, true);
                }

            }

            // The cast to ConnectorCardinalCurve assumes the menu was only offered when all
            // context objects are this type, which CompleteContextMenu enforces.
            foreach (ConnectorCardinalCurve element in ContextMenuObjects)
            {
                // Objects that cannot be converted are skipped quietly, so a mixed selection
                // converts only the ones that can be.
                if (element.CanBeConverted())
                    ConnectorFunctionality.ConvertToCardinalCurve(element, true);
            }

            if (ContextMenuObjects.Count > 1)
            {
                if (valueMassPropertyUpdatingToggled)
                {
                    // Releasing happens in reverse order of acquisition: the selection events
                    // first, then the container update. There is no try/finally here, so if a
                    // conversion throws, both stay held.
                    page.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }

                // The end event uses the same id as the start event so the conversions group into
                // one undoable action.
                ActionUtility.RaiseEndAtomicActionEvent(transactionId, false);
            }
        }

        /// <summary>
        /// <para>
        /// Handles the <c>MenuItem.Click</c> event for the context menu 'To line connector' item.
        /// </para>
        /// </summary>
        /// <param name="sender">
        /// <para>
        /// The event sender object.
        /// </para>
        /// </param>
        /// <param name="e">
        /// <para>
        /// The event's arguments.
        /// </para>
        /// </param>
        [Description("Handles the MenuItem Click event for the context menu 'To line connector' item.")]
        private void OnContextMenuToLineConnectorClicked(object sender, EventArgs e)
        {
            // Raise ActionStarted and ActionFinished events
            Guid transactionId = Guid.Empty;
            // See the cardinal curve handler. The same bulk-update threshold and release rules
            // apply here.
            bool valueMassPropertyUpdatingToggled = false;

            IElementContainer container = Container;
            Page page = Page;

            // Only multi-selection is wrapped in an atomic action. A single conversion runs
            // without the start and end events.
            if (ContextMenuObjects.Count > 1)
            {
                transactionId = DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(transactionId,
                    "Convert to line connectors",
                    "Convert a set of cardinal curve connectors to line connectors");

                // This uses the same threshold as the other convert handlers: more than 30, or
                // more than 10 that are also over half the container.
                valueMassPropertyUpdatingToggled = (ContextMenuObjects.Count > 30 ||
                    ContextMenuObjects.Count > ((float)container.Elements.Count / 2) && ContextMenuObjects.Count > 10);

                if (valueMassPropertyUpdatingToggled)
                {
                    container.BeginUpdate(true, false, true);
                    page.SelectedElements.DelayCollectionChangedEvent(true, true);
                }

            }

            // Each element is checked on its own. Ones that cannot be converted are left in place.
            foreach (ConnectorCardinalCurve element in ContextMenuObjects)
            {
                if (element.CanBeConverted())
                    ConnectorFunctionality.ConvertToLineConnector(element, true);
            }

            // This must mirror the start block above so that every BeginUpdate and delayed event
            // is matched.
            if (ContextMenuObjects.Count > 1)
            {
                if (valueMassPropertyUpdatingToggled)
                {
                    page.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }

                ActionUtility.RaiseEndAtomicActionEvent(transactionId, false);
            }
        }

        /// <summary>
        /// <para>
        /// Handles the <c>MenuItem.Click</c> event for the context menu 'To routing connector' item.
        /// </para>
        /// </summary>
        /// <param name="sender">
        /// <para>
        /// The event sender object.
        /// </para>
        /// </param>
        /// <param name="e">
        /// <para>
        /// The event's argument.
        /// </para>
        /// </param>
        [Description("Handles the MenuItem Click event for the context menu 'To routing connector' item.")]
        private void OnContextMenuToRoutingConnectorClicked(object sender, EventArgs e)
        {
            // An empty id is only replaced when an atomic action is actually started.
            Guid transactionId = Guid.Empty;
            bool valueMassPropertyUpdatingToggled = false;

            IElementContainer container = Container;
            Page page = Page;

            // Only multi-selection is grouped into one atomic action.
            if (ContextMenuObjects.Count > 1)
            {
                transactionId = DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(transactionId,
                    "Convert to routing connectors",
                    "Convert a set of cardinal curve connectors to routing connectors");

                // This uses the same bulk-update threshold as the other convert handlers.
                valueMassPropertyUpdatingToggled = (ContextMenuObjects.Count > 30 ||
                    ContextMenuObjects.Count > ((float)container.Elements.Count / 2) && ContextMenuObjects.Count > 10);

                if (valueMassPropertyUpdatingToggled)
                {
                    container.BeginUpdate(true, false, true);
                    page.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }

            // Elements that cannot be converted are skipped.
            foreach (ConnectorCardinalCurve element in ContextMenuObjects)
            {
                if (element.CanBeConverted())
                    ConnectorFunctionality.ConvertToRoutingConnector(element, true);
            }

            // The release order mirrors the acquisition order above.
            if (ContextMenuObjects.Count > 1)
            {
                if (valueMassPropertyUpdatingToggled)
                {
                    page.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }
                ActionUtility.RaiseEndAtomicActionEvent(transactionId, false);
            }
        }

        /// <summary>
        /// <para>
        /// Handles changes of the internal geometry collection.
        /// </para>
        /// </summary>
        /// <param name="sender">
        /// <para>
        /// The event sender object.
        /// </para>
        /// </param>
        /// <param name="e">
        /// <para>
        /// The event arguments.
        /// </para>
        /// </param>
        // Protected
        protected override void OnInternalGeometryCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            // The base handler runs first so its own state is current before the curve is
            // normalized.
            base.OnInternalGeometryCollectionChanged(sender, e);

            // Only a whole-collection Refresh with no single element triggers normalization.
            // Per-point edits and loading from an archive keep the stored points as they are.
            if (!Deserializing && e.Action == CollectionChangeAction.Refresh && e.Element == null)
            {
                UpdateInternalCurve();
            }
        }

        /// <summary>
        /// Rotation is moved out of the points before the base recomputes control points, so they
        /// are computed from the normalized curve.
        /// </summary>
        protected override void UpdateCardinalCurveControlPoints()
        {
            UpdateInternalCurve();
            base.UpdateCardinalCurveControlPoints();
        }

        private void UpdateInternalCurve()
        {
            if (!updatingInternalCurve)
            {
                updatingInternalCurve = true;

                // This is the angle at the start point between a horizontal ray of the same length
                // and the end point. For start (0,0) and end (0,5), the reference point is (5,0),
                // which gives the chord's tilt from horizontal.
                Angle angle = GenericGeometry2D.CalculateAngle(
                    this.InternalCurve.StartPoint,
                    new Point2D(InternalCurve.StartPoint.X + ((new Line(InternalCurve.StartPoint, InternalCurve.EndPoint)).Length), InternalCurve.StartPoint.Y),
                    InternalCurve.EndPoint);

                // An empty angle means the chord is already horizontal, and the points are left
                // untouched.
                if (!angle.IsEmpty)
                {
                    // Existing transforms are cleared so the rotation applied below replaces them
                    // rather than adding to them.
                    ClearTransforms();

                    // Undo the rotation on the internal curve points and apply it to the element instead.
                    TransformOperationQueue tq = new TransformOperationQueue();

                    using (tq)
                    {
                        tq.Enqueue(new TransformRotate(angle, this.InternalCurve.StartPoint));

                        bool revert;

                        // The points are copied into an array because InvertPoints changes them in
                        // place, and InternalCurve is then swapped as a whole.
                        Point2D[] ctrlPoints = new Point2D[this.InternalCurve.Count];

                        this.InternalCurve.CopyTo(ctrlPoints, 0);

                        // Inverting the rotation puts the start and end points on a horizontal
                        // line in the curve's own coordinates.
                        tq.InvertPoints(ctrlPoints, out revert);

                        // The tension is kept from the old curve. The second argument is passed as
                        // 0.
                        CardinalCurve curve = new CardinalCurve(ctrlPoints, 0, this.InternalCurve.Tension);
                        this.InternalCurve = curve;

                        // The angle taken off the points is applied to the element, so the drawn
                        // shape stays where it was.
                        Rotate(angle, this.StartPoint);
                    }
                }

                updatingInternalCurve = false;
            }
        }
        #endregion
        #region public virtual properties
        /// <summary>
        /// CanFlipXY is always removed for this connector. CanConvert is removed only while the
        /// base builds its menu, so the connector can add its own convert items instead.
        /// </summary>
        public override ElementCapabilities Capabilities
        {
            get
            {
                ElementCapabilities capabilities = base.Capabilities;
                if (buildingMenuInBaseClass)
                {
                    // This is checked before the XOR so that an unset flag is not turned on.
                    if ((capabilities & ElementCapabilities.CanConvert) == ElementCapabilities.CanConvert)
                        capabilities ^= ElementCapabilities.CanConvert;
                }
                if ((capabilities & ElementCapabilities.CanFlipXY) == ElementCapabilities.CanFlipXY)
                    capabilities ^= ElementCapabilities.CanFlipXY;

                return capabilities;
            }
        }
        // Attributes
        [Hookable(false)]
        // Interface IConnector
        Element IConnector.Element { get { return this; } }

        /// <summary>
        /// <para>
        /// End point of the line.
        /// </para>
        /// </summary>
        /// <remarks>
        /// <para>
        /// This property does not get serialized, but its default value will be applied to this object while deserializing (loading).
        /// </para>
        /// </remarks>
        // Attributes
        [Browsable(false)]
        // Overrides ElementPath.EndPoint
        public override Point2D EndPoint
        {
            get
            {
                return base.EndPoint;
            }
            set
            {
                // The current end point is read first, because the scale and angle are measured
                // against the old chord.
                Point2D endPoint = EndPoint;

                if (endPoint != value)
                {
                    // Start and end points that are the same would give a zero-length chord with
                    // no angle, so this is rejected.
                    if (value == StartPoint)
                        throw new ArgumentException("Cardinal curve connector does not support setting the same end point coordinates as start point coordinates.", "value");

                    // The angle at the start point from the old end point to the new one. The
                    // element is rotated about the start point by this amount.
                    Angle angle = GenericGeometry2D.CalculateAngle(StartPoint, endPoint, value);
                    MeasurementUnit sourceLength = new Line(StartPoint, endPoint).Length;
                    MeasurementUnit targetLength = new Line(StartPoint, value).Length;

                    // If either length is empty, no ratio can be formed, so only the rotation is
                    // applied.
                    if (!sourceLength.IsEmpty && !targetLength.IsEmpty)
                    {
                        // The ratio is new length over old length. For example, if the chord grows
                        // from 50 to 100, the factor is 2 and the element is stretched along its
                        // local X axis only.
                        float scaleFactor = (float)((Scale)((new Scale(targetLength, sourceLength)))).Value;

                        if (scaleFactor != 1.0)
                        {
                            // The check is made about EndPoint while the scale is applied about
                            // StartPoint.
                            if (this.CanScale(scaleFactor, 1, EndPoint))
                                this.Scale(scaleFactor, 1, StartPoint);
                        }
                    }

                    // Scaling happens first and rotation second, so the stretch is along the
                    // unrotated chord before it is turned toward the new end point.
                    if (!angle.IsEmpty)
                    {
                        if (this.CanRotate(angle, StartPoint))
                            Rotate(angle, StartPoint);
                    }
                }
            }
        }

        /// <summary>
        /// <para>
        /// A string that can be used as a friendly name that can be displayed to
        /// end users in the UI.
        /// </para>
        /// </summary>
        /// <returns>
        /// <para>
        /// A string that denotes the type name of the actual element and can be used
        /// in the UI.
        /// </para>
        /// </returns>
        // Attributes
        [Browsable(false)]
        // Overrides ElementCardinalCurve.FriendlyTypeName
        public override string FriendlyTypeName
        {
            get
            {
                // The base name is replaced only when the base reports the plain cardinal curve
                // name, so names from derived types are kept.
                string text = "CardinalCurveConnector";
                string tmp = base.FriendlyTypeName;
                if (tmp != "CardinalCurve")
                    text = tmp;
                return text;
            }
        }

        /// <summary>
        /// <para>
        /// Start point of the line.
        /// </para>
        /// </summary>
        /// <remarks>
        /// <para>
        /// This property does not get serialized, but its default value will be applied to this object while deserializing (loading).
        /// </para>
        /// </remarks>
        // Attributes
        [Browsable(false)]
        // Overrides ElementPath.StartPoint
        public override Point2D StartPoint
        {
            get
            {
                return base.StartPoint;
            }
            set
            {
                // This mirrors the EndPoint setter with the roles swapped. The fixed point is the
                // end point.
                Point2D startPoint = StartPoint;

                if (startPoint != value)
                {
                    // A start point that matches the end point would collapse the chord, so it is
                    // rejected.
                    if (value == EndPoint)
                        throw new ArgumentException("Cardinal curve connector does not support setting the same start point coordinates as end point coordinates.", "value");

                    // The angle at the end point from the old start point to the new one.
                    Angle angle = GenericGeometry2D.CalculateAngle(EndPoint, startPoint, value);
                    MeasurementUnit sourceLength = new Line(EndPoint, startPoint).Length;
                    MeasurementUnit targetLength = new Line(EndPoint, value).Length;

                    if (!sourceLength.IsEmpty && !targetLength.IsEmpty)
                    {
                        // The factor is new length over old length, measured from the end point.
                        // For example, 30 to 15 gives 0.5.
                        float scaleFactor = (float)((Scale)((new Scale(targetLength, sourceLength)))).Value;

                        if (scaleFactor != 1.0)
                        {
                            // Scaling and its check both use EndPoint as the anchor, so the end
                            // point stays where it is.
                            if (this.CanScale(scaleFactor, 1, EndPoint))
                                this.Scale(scaleFactor, 1, EndPoint);
                        }
                    }

                    // Rotation follows scaling, so the shortened or lengthened chord is then
                    // turned onto the new start point.
                    if (!angle.IsEmpty)
                    {
                        if (this.CanRotate(angle, EndPoint))
                            Rotate(angle, EndPoint);
                    }
                }
            }
        }
        #endregion
    }
}
