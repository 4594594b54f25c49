/*
 * Abstract base for a diagram element. It exposes about thirty instance events whose handlers sit
 * in the inherited Events list under string keys, plus one static event. It sets up default state
 * and builds its parts (behavior, plug points, resize handles, rotation points, pin point and
 * others) through virtual Build methods that derived types can override. Joining a container takes
 * two calls, AddToContainer and then AddToContainerComplete, which raise hierarchy and property
 * events around the change unless the container is being deserialized. Broadcast overloads all end
 * in one method that passes an event to the connectors attached to chosen connection points.
 */
using IxdaLio.DrariRix.Clipboard;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Library;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace IxdaLio.DrariRix
{

	[PropertyGridFriendlyTypeName("Diagram element")]
	public abstract partial class Element : BaseObject, ITraversableHierarchicalObject
	{
		/// <summary>
		/// Each instance event stores its handlers in Events under a string key, so whatever raises
		/// the event must look up the same key string; renaming a key here without changing the
		/// raiser silently disconnects every handler.
		/// </summary>
		[Category("General"), Description("The Broadcasted event will be raised when the given element receives an event that was broadcasted from another element.\nThe event handler receives an argument of type BroadcastedEventArgs containing data related to this event. The 'Source' property specifies the reference to the element that initiated the broadcasting of the event, which name is contained in 'EventName' property.\n'EventArgs' property specifies the event arguments for the broadcasted event.")]
		public event BroadcastedEventHandler	 Broadcasted { add { Events.AddHandler("Broadcasted", value); } remove { Events.RemoveHandler("Broadcasted", value);} }
		[Category("Mouse input"), Description("The Click event will be raised when the mouse pointer is over this element hit testing area and a mouse button is clicked.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler	Click { add { Events.AddHandler("Click", value); } remove { Events.RemoveHandler("Click", value);} }
		[Category("Connectivity"), Description("The Connected event will be raised after the given element got connected to another element.\nThe event handler receives an argument of type ConnectivityEventArgs containing data related to this event. The 'Element' property specifies the reference to the element that got connected to the given element.\n'ConnectionPoint' property references the connection point of the given element and 'PlugPoint' property references the plug point of the connector via which 'Element' is reachable.")]
		public event ConnectivityEventHandler	Connected { add { Events.AddHandler("Connected", value); } remove { Events.RemoveHandler("Connected", value);} }
		[Category("Connectivity"), Description("The Connecting event will be raised when the given element is about to get connected to another element.\nThe event handler receives an argument of type ConnectivityEventArgs containing data related to this element. The 'Element' property specifies the reference to the element that is about to get connected to the given element.\n'ConnectionPoint' property references the connection point of the given element and 'PlugPoint' property references the plug point of the connector via which 'Element' will be reachable.")]
		public event ConnectivityEventHandler	Connecting { add { Events.AddHandler("Connecting", value); } remove { Events.RemoveHandler("Connecting", value);} }
		/// <summary>
		/// This is a static, field-like event, unlike the others, so one set of handlers applies to
		/// every element and the delegates stay referenced by the type until they are removed.
		/// </summary>
		[Description("The ContextMenuFilter event.")]
		public static event ContextMenuFilterHandler ContextMenuFilter;
		[Category("Connectivity"), Description("The Disconnected event will be raised when the given element got disconnected from another element.\nThe event handler receives an argument of type ConnectivityEventArgs containing data related to this element. The 'Element' property specifies the reference to the element that got disconnected from the given element.\n'ConnectionPoint' property references the connection point of the given element and 'PlugPoint' property references the plug point of the connector via which 'Element' used to be reachable.")]
		public event ConnectivityEventHandler	Disconnected { add { Events.AddHandler("Disconnected", value); } remove { Events.RemoveHandler("Disconnected", value);} }
		[Category("Connectivity"), Description("The Disconnecting event will be raised when the given element is about to get disconnected from another element.\nThe event handler receives an argument of type ConnectivityEventArgs containing data related to this element. The 'Element' property specifies the reference to the element that is about to get disconnected from the given element.\n'ConnectionPoint' property references the connection point of the given element and 'PlugPoint' property references the plug point of the connector via which 'Element' used to be reachable.")]
		public event ConnectivityEventHandler	Disconnecting { add { Events.AddHandler("Disconnecting", value); } remove { Events.RemoveHandler("Disconnecting", value);} }
		[Category("Mouse input"), Description("The DoubleClick event will be raised when the mouse pointer is over this element hit testing area and a mouse button is double clicked.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler	DoubleClick { add { Events.AddHandler("DoubleClick", value); } remove { Events.RemoveHandler("DoubleClick", value);} }
		[Category("Drag and drop"), Description("The DragOver event will be raised when drag-and-drop operation is completed.\nThe event handler receives an argument of type DiagramDragEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramDragEventHandler	DragDrop { add { Events.AddHandler("DragDrop", value); } remove { Events.RemoveHandler("DragDrop", value);} }
		[Category("Drag and drop"), Description("The DragEnter event will be raised when an object is dragged into this element's bounds.\nThe event handler receives an argument of type DiagramDragEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramDragEventHandler	DragEnter { add { Events.AddHandler("DragEnter", value); } remove { Events.RemoveHandler("DragEnter", value);} }
		[Category("Drag and drop"), Description("The DragLeave event will be raised when an object is dragged out of this element's bounds.\nThe event handler receives an argument of type DiagramDragEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramDragEventHandler	DragLeave { add { Events.AddHandler("DragLeave", value); } remove { Events.RemoveHandler("DragLeave", value);} }
		[Category("Drag and drop"), Description("The DragOver event will be raised when an object is dragged over this element's bounds.\nThe event handler receives an argument of type DiagramDragEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramDragEventHandler	DragOver { add { Events.AddHandler("DragOver", value); } remove { Events.RemoveHandler("DragOver", value);} }
		[Category("Rendering"), Description("The DrawComplete event will be raised after this element is rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler	DrawComplete { add { Events.AddHandler("DrawComplete", value); } remove { Events.RemoveHandler("DrawComplete", value);} }
		[Category("Rendering"), Description("The Drawing event will be raised when this element is about to be rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler	Drawing { add { Events.AddHandler("Drawing", value); } remove { Events.RemoveHandler("Drawing", value);} }
		[Category("Status"), Description("The FinishLayout event will be raised after element has been laid out as a result of layout operation.")]
		public event LayoutEventHandler		FinishLayout { add { Events.AddHandler("FinishLayout", value); } remove { Events.RemoveHandler("FinishLayout", value);} }
		[Category("Keyboard input"), Description("The KeyDown event will be raised when a key is pressed while this element is selected.\nThe event handler receives an argument of type KeyEventArgs containing data related to this event. The 'KeyData' property specifies the value representing the key code for the key that was pressed, combined with modifier flags that indicate which combination of CTRL, SHIFT, and ALT keys were pressed at the same time. To determine whether a specific modifier key was pressed, use the 'Control', 'Shift', and 'Alt' properties.")]
		public event KeyEventHandler	KeyDown { add { Events.AddHandler("KeyDown", value); } remove { Events.RemoveHandler("KeyDown", value);} }
		[Category("Keyboard input"), Description("The KeyPress event will be raised when a key is pressed while this element is selected.\nThe KeyPress event is not raised by non-character keys; however, the non-character keys do raise the KeyDown and KeyUp events.\nThe event handler receives an argument of type KeyEventArgs containing data related to this event. The 'KeyData' property specifies the value representing the key code for the key that was pressed, combined with modifier flags that indicate which combination of CTRL, SHIFT, and ALT keys were pressed at the same time. To determine whether a specific modifier key was pressed, use the 'Control', 'Shift', and 'Alt' properties.")]
		public event KeyPressEventHandler	KeyPress { add { Events.AddHandler("KeyPress", value); } remove { Events.RemoveHandler("KeyPress", value);} }
		[Category("Keyboard input"), Description("The KeyUp event will be raised when a key is released while this element is selected.\nThe event handler receives an argument of type KeyEventArgs containing data related to this event. The 'KeyData' property specifies the value representing the key code for the key that was pressed, combined with modifier flags that indicate which combination of CTRL, SHIFT, and ALT keys were pressed at the same time. To determine whether a specific modifier key was pressed, use the 'Control', 'Shift', and 'Alt' properties.")]
		public event KeyEventHandler	KeyUp { add { Events.AddHandler("KeyUp", value); } remove { Events.RemoveHandler("KeyUp", value);} }
		[Category("Mouse input"), Description("The MouseDown event will be raised when the mouse pointer is over this element hit testing area and a mouse button is pressed.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler	MouseDown { add { Events.AddHandler("MouseDown", value); } remove { Events.RemoveHandler("MouseDown", value);} }
		[Category("Mouse input"), Description("The MouseEnter event will be raised when the mouse pointer enters this element hit testing area.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler	MouseEnter { add { Events.AddHandler("MouseEnter", value); } remove { Events.RemoveHandler("MouseEnter", value);} }
		[Category("Mouse input"), Description("The MouseHover event will be raised when the mouse pointer hovers over this element hit testing area.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler	MouseHover { add { Events.AddHandler("MouseHover", value); } remove { Events.RemoveHandler("MouseHover", value);} }
		[Category("Mouse input"), Description("The MouseLeave event will be raised when the mouse pointer leaves this element hit testing area.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler	MouseLeave { add { Events.AddHandler("MouseLeave", value); } remove { Events.RemoveHandler("MouseLeave", value);} }
		[Category("Mouse input"), Description("The MouseMove event will be raised when the mouse pointer is moved over this element hit testing area.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler	MouseMove { add { Events.AddHandler("MouseMove", value); } remove { Events.RemoveHandler("MouseMove", value);} }
		[Category("Mouse input"), Description("The MouseUp event will be raised when the mouse pointer is over this element hit testing area and a mouse button is released.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler	MouseUp { add { Events.AddHandler("MouseUp", value); } remove { Events.RemoveHandler("MouseUp", value);} }
		[Category("Mouse input"), Description("The MouseWheel event will be raised when the mouse wheel moves while this element is selected.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler	MouseWheel { add { Events.AddHandler("MouseWheel", value); } remove { Events.RemoveHandler("MouseWheel", value);} }
		[Category("Status"), Description("The RenderAreaChanged event will be raised when either size or position of this element's render area has changed.")]
		public event System.EventHandler		RenderAreaChanged { add { Events.AddHandler("RenderAreaChanged", value); } remove { Events.RemoveHandler("RenderAreaChanged", value);} }
		[Category("Status"), Description("The RenderAreaChanging event will be raised when either size or position of this element's render area is about to be changed.")]
		public event System.EventHandler		RenderAreaChanging { add { Events.AddHandler("RenderAreaChanging", value); } remove { Events.RemoveHandler("RenderAreaChanging", value);} }
		[Category("Status"), Description("The SelectedStateChanged event will be raised when either this element has been selected or deselected.")]
		public event System.EventHandler		SelectedStateChanged { add { Events.AddHandler("SelectedStateChanged", value); } remove { Events.RemoveHandler("SelectedStateChanged", value);} }
		[Category("Status"), Description("The SelectedStateChanging event will be raised when either this element is about to be selected or deselected.")]
		public event System.EventHandler		SelectedStateChanging { add { Events.AddHandler("SelectedStateChanging", value); } remove { Events.RemoveHandler("SelectedStateChanging", value);} }
		[Category("Status"), Description("The SizePositionChanged event will be raised when either size or position of this element has changed.")]
		public event System.EventHandler		SizePositionChanged { add { Events.AddHandler("SizePositionChanged", value); } remove { Events.RemoveHandler("SizePositionChanged", value);} }
		[Category("Status"), Description("The SizePositionChanging event will be raised when either size or position of this element is about to be changed.")]
		public event System.EventHandler		SizePositionChanging { add { Events.AddHandler("SizePositionChanging", value); } remove { Events.RemoveHandler("SizePositionChanging", value);} }
		[Category("Status"), Description("The StartLayout event will be raised when element is about to be laid out as a result of layout operation.")]
		public event LayoutEventHandler		StartLayout { add { Events.AddHandler("StartLayout", value); } remove { Events.RemoveHandler("StartLayout", value);} }


		/// <summary>
		/// Runs once, before the first element is created or any static member is used. Static
		/// field initializers run first, so FrameOutlineProperties is already constructed here. The
		/// settings go onto that single shared object, so the dashed line with square joins applies
		/// to the frame of every element.
		/// </summary>
		static Element()
		{
			FrameOutlineProperties.Localize (false);
			FrameOutlineProperties.DashStyle = LineDashStyle.Dash;
			FrameOutlineProperties.JoinStyle = LineJoinStyle.Square;
		}

		/// <summary>
		/// Sets the same defaults as the archive constructor, then builds the behavior and attaches
		/// the event hooks. BuildBehavior must run before HookBehaviorEvents, because that hook
		/// works on the behavior field. BuildBehavior is virtual and reads the abstract ShapeType,
		/// so a derived override runs before the derived constructor body, and it must not rely on
		/// fields that constructor sets.
		/// </summary>
		protected Element()
		{
			this.text = string.Empty;
			this.tooltip = string.Empty;
			this.angle = IxdaLio.DrariRix.Measurement.Angle.Empty;
			this.opacity = 1.0f;
			// The four unit-type fields start at -1 rather than the default 0.
			this.widthUnitType = -1;
			this.heightUnitType = -1;
			this.locationXUnitType = -1;
			this.locationYUnitType = -1;
			this.visible = true;
			this.prevLocationInContainer = IxdaLio.DrariRix.Geometry2D.Point2D.Empty;
			this.prevContainerAngle = IxdaLio.DrariRix.Measurement.Angle.Degree0;
			this.lastUsedLocation = IxdaLio.DrariRix.Geometry2D.Point2D.Empty;
			this.lastUsedSize = IxdaLio.DrariRix.Geometry2D.Size2D.Empty;
			this.behavior = this.BuildBehavior ();
			this.HookStyleEvents ();
			this.HookBehaviorEvents ();
			this.HookTransformQueueEvents ();
			this.HookPinPointEvents ();
			this.HookConnectionPointsEvents ();
			this.HookResizeHandlesEvents ();
			this.HookRotationPointsEvents ();
			this.HookControlPointsEvents ();
			this.HookPlugPointsEvents ();
			this.HookLayersEvents ();
		}

		
		/// <summary>
		/// Used when restoring from an archive. It sets the same field defaults as the
		/// parameterless constructor but calls neither BuildBehavior nor any Hook method, so none
		/// of that wiring comes from this constructor.
		/// </summary>
		[Description("Constructor.")]
		protected Element (StructuredDeserializationArchive archive)
			: base (archive)
		{
			this.text = string.Empty;
			this.tooltip = string.Empty;
			this.angle = IxdaLio.DrariRix.Measurement.Angle.Empty;
			this.opacity = 1.0f;
			this.widthUnitType = -1;
			this.heightUnitType = -1;
			this.locationXUnitType = -1;
			this.locationYUnitType = -1;
			this.visible = true;
			this.prevLocationInContainer = IxdaLio.DrariRix.Geometry2D.Point2D.Empty;
			this.prevContainerAngle = IxdaLio.DrariRix.Measurement.Angle.Degree0;
			this.lastUsedLocation = IxdaLio.DrariRix.Geometry2D.Point2D.Empty;
			this.lastUsedSize = IxdaLio.DrariRix.Geometry2D.Size2D.Empty;
		}


		/// <summary>
		/// First half of the two-step container change, called before AddToContainerComplete. While
		/// the container's object is deserializing, no events are raised. Otherwise the
		/// hierarchy-changing event is skipped when the change comes through the property mutator,
		/// but the "Container" property-changing event is still raised. OnAddToContainer runs in
		/// every case.
		/// </summary>
		internal void AddToContainer (IElementContainer container)
		{
			if (!container.Object.Deserializing)
			{
				if (!this.containerBeingChangedViaPropertyMutator)
					this.RaiseHierarchyChangingEvent ();

				this.RaisePropertyChangingEvent ("Container");
			}

			this.OnAddToContainer (container);
		}

		/// <summary>
		/// Second half of the container change. The container field is only assigned here when the
		/// change does not come through the property mutator. The ContainerChainChangedVisitor
		/// walks the graph from this element only when not deserializing. "Container"
		/// property-changed is raised only when neither flag applies, so a change made through the
		/// mutator gets a Changing event from AddToContainer but no Changed event from here.
		/// </summary>
		internal void AddToContainerComplete (IElementContainer container)
		{
			if (!this.containerBeingChangedViaPropertyMutator)
				this.container = container;

			this.OnAddToContainerComplete (container);

			if (!container.Object.Deserializing)
				new ContainerChainChangedVisitor ().VisitGraph (this);

			if (!container.Object.Deserializing && !this.containerBeingChangedViaPropertyMutator)
				this.RaisePropertyChangedEvent ("Container");
		}

		/// <summary>
		/// Uses this element as the source and sends to all of its connection points through the
		/// overload below.
		/// </summary>
		public void BroadcastEvent (string eventName, EventArgs e)
		{
			this.BroadcastEvent (this, eventName, e);
		}

		public void BroadcastEvent (ConnectionPoint[] connectionPoints, string eventName, EventArgs e)
		{
			this.BroadcastEvent (this, connectionPoints, eventName, e);
		}

		public void BroadcastEvent (ConnectionPoint connectionPoint, string eventName, EventArgs e)
		{
			this.BroadcastEvent (this, connectionPoint, eventName, e);
		}

		/// <summary>
		/// Copies the connection points into a new array, so the broadcast loops over a fixed
		/// snapshot. With zero connection points the array is empty, and the final overload returns
		/// after validation without sending anything.
		/// </summary>
		public void BroadcastEvent (Element source, string eventName, EventArgs e)
		{
			ConnectionPoint[] points = new ConnectionPoint[this.ConnectionPoints.Count];

			this.ConnectionPoints.CopyTo (points, 0);
			this.BroadcastEvent (source, points, eventName, e);
		}

		/// <summary>
		/// Checks that the single point is not null and belongs to this element before wrapping it
		/// in a one-element array, so a bad argument fails here with a message about one point.
		/// </summary>
		public void BroadcastEvent (Element source, ConnectionPoint connectionPoint, string eventName, EventArgs e)
		{
			if (connectionPoint == null)
				throw new ArgumentNullException ("connectionPoint");

			if (connectionPoint.Owner != this)
				throw new ArgumentException ("Specified connection point must belong to this element", "connectionPoint");

			ConnectionPoint[] points = new ConnectionPoint[] { connectionPoint };

			this.BroadcastEvent (source, points, eventName, e);
		}

		/// <summary>
		/// Every overload ends here. All points are validated before any event is sent, so one null
		/// or foreign point anywhere in the array means nothing is broadcast. The source then gets
		/// a veto over the whole event, and this element gets a per-point veto through its own
		/// CanBroadcastEvent. Only plug points that belong to a connector and have type Start
		/// receive RaiseBroadcastedEvent. Example: a point with two connectors attached, one by its
		/// Start plug and one by its End plug, forwards the event only to the first.
		/// </summary>
		public void BroadcastEvent (Element source, ConnectionPoint[] connectionPoints, string eventName, EventArgs e)
		{
			if (source == null)
				throw new ArgumentNullException ("source");

			if (connectionPoints == null)
				throw new ArgumentNullException ("connectionPoints");

			foreach (ConnectionPoint point in connectionPoints)
			{
				if (point == null)
					throw new ArgumentException ("Specified connection point is null", "connectionPoints");

				if (point.Owner != this)
					throw new ArgumentException ("Specified connection points must belong to this element", "connectionPoints");
			}

			// This check comes after validation on purpose: an empty array is legal and simply
			// does nothing.
			if (connectionPoints.Length == 0)
				return;

			if (!source.CanBroadcastEvent (eventName, e))
				return;

			foreach (ConnectionPoint point in connectionPoints)
			{
				// Points with no connections are skipped before the per-point CanBroadcastEvent
				// check, so that check never runs for them.
				if (point.ConnectionsCount == 0)
					continue;

				if (!this.CanBroadcastEvent (source, point, eventName, e))
					continue;

				foreach (PlugPoint connection in point.Connections)
				{
					if (connection.Owner.IsConnector && connection.Type == PlugPointType.Start)
						connection.Owner.RaiseBroadcastedEvent (source, connection, eventName, e);
				}
			}
		}

		/// <summary>
		/// Called from the base constructor. It picks the selected-state attributes from ShapeType:
		/// OneDimensional gets DefaultAttributesFor1DElementInSelectedState, and every other shape
		/// type gets the 2D set.
		/// </summary>
		protected virtual ElementBehavior BuildBehavior ()
		{
			return new ElementBehavior () { ShowInSelectedState = this.ShapeType == ElementShapeType.OneDimensional ? DefaultAttributesFor1DElementInSelectedState : DefaultAttributesFor2DElementInSelectedState };
		}

		protected virtual ConnectionPointCollection BuildConnectionPoints ()
		{
			return new ConnectionPointCollection (this);
		}

		protected virtual ControlPointCollection BuildControlPoints ()
		{
			return new ControlPointCollection (this);
		}

		/// <summary>
		/// All three checks run before anything is changed, so a template with no clipping, or with
		/// a clipping that is not an ElementClipping, leaves the element untouched.
		/// OnBuildElementFromTemplate runs first. The template's name, id and time stamp are copied
		/// only when LinkToSourceTemplate is true, and this happens before
		/// OnBuildElementFromTemplateComplete, so the completion hook already sees the link values.
		/// </summary>
		protected internal void BuildElementFromTemplate (IxdaLio.DrariRix.Library.Template template)
		{
			if (template == null)
				throw new ArgumentNullException ("template");

			if (template.DocumentClipping == null)
				throw new InvalidOperationException ("Template has no document clipping");

			if (!(template.DocumentClipping is ElementClipping))
				throw new InvalidOperationException ("Template document clipping is not an element clipping");

			this.OnBuildElementFromTemplate (template);
			
			if (this.LinkToSourceTemplate)
			{
				this.SourceTemplateName = template.Name;
				this.SourceTemplateId = template.ObjectId;
				this.SourceTemplateTimeStamp = template.TimeStamp;
			}

			this.OnBuildElementFromTemplateComplete (template);
		}

		/// <summary>
		/// The default pin point sits at MiddleCenter of the element.
		/// </summary>
		protected virtual ElementPinPoint BuildPinPoint ()
		{
			return new ElementPinPoint (this, ElementPointPositionType.MiddleCenter);
		}

		/// <summary>
		/// Builds the default pair of plug points, Start then End. The delay is switched on before
		/// the two adds and switched off in finally, so it is cleared even if an Add throws.
		/// </summary>
		protected virtual PlugPointCollection BuildPlugPoints ()
		{
			PlugPointCollection points = new PlugPointCollection (this);

			points.DelayCollectionChangedEvent (true, false);

			try
			{
				points.Add (new PlugPoint (PlugPointType.Start, ElementPointPositionType.StartPoint));
				points.Add (new PlugPoint (PlugPointType.End, ElementPointPositionType.EndPoint));
			}
			finally
			{
				points.DelayCollectionChangedEvent (false, false);
			}

			return points;
		}

		/// <summary>
		/// Builds handles only when the "Size" feature is on, based on the width and height
		/// capabilities. Both capabilities give eight handles: four corners, TopCenter and
		/// BottomCenter, MiddleLeft and MiddleRight. Height alone gives only TopCenter and
		/// BottomCenter. Width alone gives only MiddleLeft and MiddleRight. Neither capability, or
		/// the feature off, gives an empty collection.
		/// </summary>
		protected virtual ResizeHandleCollection BuildResizeHandles ()
		{
			ResizeHandleCollection handles = new ResizeHandleCollection (this);

			if (this.FeatureEnabled ("Size"))
			{
				bool vertical = ((this.Capabilities & ElementCapabilities.CanChangeHeight) == ElementCapabilities.CanChangeHeight);
				bool horizontal = ((this.Capabilities & ElementCapabilities.CanChangeWidth) == ElementCapabilities.CanChangeWidth);

				// Returning here, before the delay is switched on, means no delay needs to be
				// undone on this path.
				if (!vertical && !horizontal)
					return handles;

				handles.DelayCollectionChangedEvent (true, false);

				try
				{
					if (vertical && horizontal)
					{
						handles.Add (new ResizeHandle (ElementPointPositionType.TopLeft));
						handles.Add (new ResizeHandle (ElementPointPositionType.TopRight));
						handles.Add (new ResizeHandle (ElementPointPositionType.BottomLeft));
						handles.Add (new ResizeHandle (ElementPointPositionType.BottomRight));
					}
					
					// These blocks are not else-branches: with both capabilities, the corner block
					// and both of these run, which produces the eight handles.
					if (vertical)
					{
						handles.Add (new ResizeHandle (ElementPointPositionType.TopCenter));
						handles.Add (new ResizeHandle (ElementPointPositionType.BottomCenter));
					}

					if (horizontal)
					{
						handles.Add (new ResizeHandle (ElementPointPositionType.MiddleLeft));
						handles.Add (new ResizeHandle (ElementPointPositionType.MiddleRight));
					}
				}
				finally
				{
					handles.DelayCollectionChangedEvent (false, false);
				}
			}

			return handles;
		}

		/// <summary>
		/// Adds one rotation point at a Custom position only when both the "Rotate" feature and the
		/// CanRotate capability are present; otherwise the collection stays empty.
		/// </summary>
		protected virtual RotationPointCollection BuildRotationPoints ()
		{
			RotationPointCollection points = new RotationPointCollection (this);
			
			if (this.FeatureEnabled ("Rotate") && (this.Capabilities & ElementCapabilities.CanRotate) == ElementCapabilities.CanRotate)
			{
				points.Add (new RotationPoint (ElementPointPositionType.Custom));
			}

			return points;
		}

		/// <summary>
		/// Returns null when the element has no page or the page has no document. Otherwise it
		/// returns a share created from the document's default connector style, when this element
		/// is a connector, or from its default style.
		/// </summary>
		protected virtual Style BuildStyle ()
		{
			Style	style = null;

			if (this.Page != null && this.Page.Document != null)
				style = (this.IsConnector ? this.Page.Document.DefaultConnectorStyle : this.Page.Document.DefaultStyle).CreateShare (string.Empty);

			return style;
		}

		/// <summary>
		/// Thin internal entry point that hands the template-building steps to the overridable On
		/// hooks and passes their bool results back.
		/// </summary>
		internal bool BuildTemplateFromElement ()
		{
			return this.OnBuildTemplateFromElement ();
		}

		internal bool BuildTemplateFromElementComplete (IxdaLio.DrariRix.Library.Template template)
		{
			return this.OnBuildTemplateFromElementComplete (template);
		}

		/// <summary>
		/// Builds the hit-test area by tracing the outline with a pen of the given width. For open
		/// shapes, the width is raised to at least the Thick line weight, converted through the
		/// page's zoom level when a page exists, so thin open lines keep a usable hit area. Closed
		/// shapes keep the width they were given. The pen is disposed only after
		/// CalculateOutlineArea has returned its path.
		/// </summary>
		protected virtual GraphicsPath CalculateHitTestArea (MeasurementUnitType unitType, IMeasurementUnit penWidth, bool flatten)
		{
			MeasurementUnit		minimalPenWidth = LineWeight.Thick.Weight;

			if (this.Page != null)
				minimalPenWidth = this.Page.ZoomLevel.ZoomedToOriginal (minimalPenWidth);

			// The width floor applies only to open geometry; a closed shape's filled interior can
			// already be hit.
			if (this.HasOpenShapeGeometry () && penWidth < minimalPenWidth)
				penWidth = minimalPenWidth;

			using (Pen pen = new Pen (Color.Black, (float)MeasurementUnit.ConvertValue (penWidth, unitType)))
			{
				return this.CalculateOutlineArea (unitType, pen, flatten);
			}
		}

		/// <summary>
		/// Scales about the given point; the bool result is defined by each derived type.
		/// </summary>
		public abstract bool Scale (float scaleX, float scaleY, IxdaLio.DrariRix.Geometry2D.Point2D point);

		/// <summary>
		/// Read by BuildResizeHandles and BuildRotationPoints to decide which handles and rotation
		/// points are created.
		/// </summary>
		public abstract ElementCapabilities Capabilities { get; }
		
		/// <summary>
		/// Read by BuildBehavior while the base constructor is still running, so implementations
		/// must not depend on state that a derived constructor sets.
		/// </summary>
		public abstract ElementShapeType ShapeType { get; }

		private int activeRenderAreaChangeEventCount;
		private int activeSizePositionChangeEventCount;

		private IxdaLio.DrariRix.Measurement.Angle angle;
		private ElementBehavior			behavior;
		private bool behaviorNeedsSerialization;
		private int beingLayedOut;
		private bool bypassMoveCheck;
		private bool bypassScaleCheck;
		private ConnectionPointCollection connectionPoints;
		internal bool connectionPointsNeedSerialization;
		/// <summary>
		/// Assigned in AddToContainerComplete, except when the change comes through the property
		/// mutator.
		/// </summary>
		private IElementContainer container;
		/// <summary>
		/// When true, AddToContainer skips the hierarchy-changing event, and AddToContainerComplete
		/// neither assigns the container field nor raises "Container" property-changed.
		/// </summary>
		private bool containerBeingChangedViaPropertyMutator;
		private ControlPointCollection controlPoints;
		/// <summary>
		/// The selected-state values for 1D and 2D elements are the defaults that BuildBehavior
		/// picks from according to ShapeType.
		/// </summary>
		protected internal static readonly ShowElementAttributes DefaultAttributesFor1DElementInNormalState = ShowElementAttributes.ConnectionPoints;
		protected internal static readonly ShowElementAttributes DefaultAttributesFor1DElementInSelectedState = ShowElementAttributes.AllExceptResizing;
		protected internal static readonly ShowElementAttributes DefaultAttributesFor2DElementInNormalState = ShowElementAttributes.ConnectionPoints;
		/// <summary>
		/// The 2D selected-state default combines the pin point, rotation points, frame, resize
		/// handles, connection points, geometry control points and custom control points.
		/// </summary>
		protected internal static readonly ShowElementAttributes DefaultAttributesFor2DElementInSelectedState = ShowElementAttributes.PinPoint | ShowElementAttributes.RotationPoints | ShowElementAttributes.Frame | ShowElementAttributes.ResizeHandles | ShowElementAttributes.ConnectionPoints | ShowElementAttributes.GeometryControlPoints | ShowElementAttributes.CustomControlPoints;
		/// <summary>
		/// A single static pool shared by every element instance.
		/// </summary>
		internal static ElementGeometryGeneratorPool ElementGeometryGeneratorPool = new ElementGeometryGeneratorPool ();
		/// <summary>
		/// These frame colors and FrameOutlineProperties are public static fields, so changing them
		/// affects the frame of every element, not just one.
		/// </summary>
		public static Color FrameLastSelectedColor = Color.DarkBlue;
		public static Color FrameNormalColor = Color.DarkRed;
		public static OutlineProperties FrameOutlineProperties = new OutlineProperties ();
		private bool gettingConnectedElements;
		private int heightUnitType;
		/// <summary>
		/// Registers "Href" as a string property on the PropertyBag type once, when the class is
		/// initialized, and keeps the returned hash code as its key.
		/// </summary>
		private static readonly int HrefPropertyHashCode = IxdaLio.DrariRix.PropertyBag.RegisterProperty (typeof (IxdaLio.DrariRix.PropertyBag), "Href", typeof (string), false, false);
		private bool initializedCoordinates;
		private bool initializingStyle;
		private bool keepCachedGeometryOnMove;
		private IxdaLio.DrariRix.Geometry2D.Point2D lastUsedLocation;
		private IxdaLio.DrariRix.Geometry2D.Size2D lastUsedSize;
		private ElementLayerCollection layers;
		private int locationXUnitType;
		private int locationYUnitType;
		/// <summary>
		/// Registered the same way as Href: a string property keyed by the returned hash code.
		/// </summary>
		private static readonly int MapAreaAttributesPropertyHashCode = IxdaLio.DrariRix.PropertyBag.RegisterProperty (typeof (IxdaLio.DrariRix.PropertyBag), "MapAreaAttributes", typeof (string), false, false);
		private Layer masterLayer;
		private bool modifyingTransformQueue;
		/// <summary>
		/// Both constructors start opacity at 1.0f.
		/// </summary>
		private float opacity;
		internal bool ownsStyle;
		private int partOfBulkMove;
		private ElementPinPoint pinPoint;
		private bool pinPointNeedsSerialization;
		private PlugPointCollection plugPoints;
		internal bool plugPointsNeedSerialization;
		private bool preservePageDataOnContainerChange;
		private IElementContainer prevContainer;
		private IxdaLio.DrariRix.Measurement.Angle prevContainerAngle;
		private TransformOperationQueue prevContainerTransforms;
		private IxdaLio.DrariRix.Geometry2D.Point2D prevLocationInContainer;
		private bool propagatingConnectivityEvent;
		private Element proxyOwner;
		private Hashtable rebroadcastedEvents;
		private ResizeHandleCollection resizeHandles;
		private RotationPointCollection rotationPoints;
		internal bool selected;
		/// <summary>
		/// These three registrations create the template-link properties: the id as a Guid, the
		/// name as a string and the time stamp as a DateTime.
		/// </summary>
		private static readonly int SourceTemplateIdPropertyHashCode = IxdaLio.DrariRix.PropertyBag.RegisterProperty (typeof (IxdaLio.DrariRix.PropertyBag), "SourceTemplateId", typeof (Guid), false, false);
		private static readonly int SourceTemplateNamePropertyHashCode = IxdaLio.DrariRix.PropertyBag.RegisterProperty (typeof (IxdaLio.DrariRix.PropertyBag), "SourceTemplateName", typeof (string), false, false);
		private static readonly int SourceTemplateTimeStampPropertyHashCode = IxdaLio.DrariRix.PropertyBag.RegisterProperty (typeof (IxdaLio.DrariRix.PropertyBag), "SourceTemplateTimeStamp", typeof (System.DateTime), false, false);
		private Style style;
		private string text;
		private string tooltip;
		private IxdaLio.DrariRix.Geometry2D.TransformOperationQueue transformQueue;
		private bool updatingConnectedPlugPointsPosition;
		private bool usingTemporaryStyle;
		/// <summary>
		/// Both constructors set this to true, so a new element starts visible.
		/// </summary>
		private bool visible;
		private int widthUnitType;
	}
}
