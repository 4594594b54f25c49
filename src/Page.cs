/*
 * Defines part of a diagram page. It registers the page's mouse, keyboard, activation,
 * drag-and-drop and rendering events under string keys in an inherited event store. Default
 * appearance and snapping settings are set in three constructors, and a static constructor builds
 * the crossbar-box style once for every page. Dynamic guides come from element bounds and
 * connection points: BuildDynamicGuides clears the guide collections and calls AddDynamicGuides
 * for each element, which in turn calls AddDynamicGuide so that elements at the same location
 * share one guide. Attaching to a document is split into AddToDocument and AddToDocumentComplete.
 * BeginUpdate keeps a nesting count so BulkUpdate notifications fire only on the outermost call,
 * and it pauses whichever routing and layout engines are present.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Soap;
using System.Drawing;
using IxdaLio;
using IxdaLio.Utility;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// The Page class represents a diagram page

	/// </summary>
	[PropertyGridFriendlyTypeName("Diagram page")]
	public partial class Page : BaseObject, IElementContainer, ITraversableHierarchicalObject, ICloneable
	{
		private ActiveLayerCollection activeLayers;
		private bool allowMultipleElementSelections;
		private Background background;
		private Border border;
		private CoordinateSystem2D coordinateSystem;
		/// <summary>
		/// Starts as Rectangle2D.Empty in each of the three constructors.
		/// </summary>
		private Rectangle2D deletedElementBounds;
		/// <summary>
		/// Owning document. It is assigned only in AddToDocumentComplete, and only when
		/// documentBeingChanged is false, so both phases of attaching compare the incoming document
		/// against the previous value.
		/// </summary>
		private Document document;
		/// <summary>
		/// When true, AddToDocument and AddToDocumentComplete still call their On... hooks but
		/// raise no Document or hierarchy events, and AddToDocumentComplete leaves the document
		/// field as it was.
		/// </summary>
		private bool documentBeingChanged;
		private ElementContainer dropTargetContainer;
		private ContainerElementCollection elements;
		private OutlineProperties guideOutlineProperties;
		private HitTestingGrid hitTestingGrid;
		/// <summary>
		/// Guides in these collections are looked up by location, and one DynamicGuide can hold
		/// several elements that share that location.
		/// </summary>
		private GuideCollection horzDynamicGuides;
		private Grid horzGrid;
		private GuideCollection horzGuides;
		private Ruler horzRuler;
		private SimpleElementCollection lastSelectedElements;
		private PageSize lastUsedPageSize;
		private PageLayerCollection layers;
		private LayoutDirection layoutDirection;
		private ILayoutEngine layoutEngine;
		private bool needNormalizePadAreaAfterBulkUpdate;
		private Hashtable needsSerialization;
		private bool needUpdatePageBoundingRectangleAfterBulkUpdate;
		private PageSize pageSize;
		private MeasurementUnitType pageUnitType;
		private PageView pageView;
		private IRoutingEngine routingEngine;
		private SelectedElementCollection selectedElements;
		/// <summary>
		/// Fixed value of 20, visible to derived classes and to the assembly; being const, it is
		/// compiled into the code that uses it, so changing it requires rebuilding that code.
		/// </summary>
		protected internal const int SelectedElementThreshold = 20;
		private Size2D shadowOffset;
		private SnappingPoints snappingPoints;
		private SnappingStrength snappingStrength;
		private SnappingOptions snapTo;
		private Spacing spacing;
		/// <summary>
		/// Nesting depth of BeginUpdate calls; zero means no bulk update is open, and the
		/// BulkUpdate property events fire only when the count moves up from zero.
		/// </summary>
		private int updateCount;
		private bool useSelectedElementThreshold;
		private GuideCollection vertDynamicGuides;
		private Grid vertGrid;
		private GuideCollection vertGuides;
		private Ruler vertRuler;

		/// <summary>
		/// The mouse click event on the page.
		/// </summary>
		[Category("Mouse input")]
		[Description("The Click event will be raised when the mouse pointer is over this diagram page and a mouse button is clicked.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler Click
		{
			// Handlers are kept in the inherited Events store under the event's name as a string
			// key, so the code that raises the event must look it up with the identical string;
			// every event below follows the same pattern.
			add{Events.AddHandler("Click", value);}
			remove{Events.RemoveHandler("Click", value);}
		}

		/// <summary>
		/// The activated event on the page.
		/// </summary>
		[Category("General")]
		[Description("The Activated event will be raised after the page has become the active page in the document.")]
		public event EventHandler Activated
		{
			add{Events.AddHandler("Activated", value);}
			remove{Events.RemoveHandler("Activated", value);}
		}

		/// <summary>
		/// The activating event on the page.
		/// </summary>
		[Category("General")]
		[Description("The Activating event will be raised when the page is about to become the active page in the document.")]
		public event EventHandler Activating
		{
			add{Events.AddHandler("Activating", value);}
			remove{Events.RemoveHandler("Activating", value);}
		}


		/// <summary>
		/// The ContextMenuFilter event.
		/// </summary>
		[Description("The ContextMenuFilter event.")]
		public static event ContextMenuFilterHandler ContextMenuFilter;

		/// <summary>
		/// The deactivated event on the page.
		/// </summary>
		[Category("General")]
		[Description("The Deactivated event will be raised after the page looses its status as the active page in the document.")]
		public event EventHandler Deactivated
		{
			add{Events.AddHandler("Deactivated", value);}
			remove{Events.RemoveHandler("Deactivated", value);}
		}

		/// <summary>
		/// The deactivating event on the page.
		/// </summary>
		[Category("General")]
		[Description("The Deactivating event will be raised for the active page in the document before other page becomes active.")]
		public event EventHandler Deactivating
		{
			add{Events.AddHandler("Deactivating", value);}
			remove{Events.RemoveHandler("Deactivating", value);}
		}

		/// <summary>
		/// The mouse double-click event on the page.
		/// </summary>
		[Category("Mouse input")]
		[Description("The DoubleClick event will be raised when the mouse pointer is over this diagram page and a mouse button is double clicked.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler DoubleClick
		{
			add{Events.AddHandler("DoubleClick", value);}
			remove{Events.RemoveHandler("DoubleClick", value);}
		}

		/// <summary>
		/// A drag-and-drop event for the page.
		/// </summary>
		[Category("Drag and drop")]
		[Description("The DragOver event will be raised when drag-and-drop operation is completed.\nThe event handler receives an argument of type DiagramDragEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramDragEventHandler DragDrop
		{
			add{Events.AddHandler("DragDrop", value);}
			remove{Events.RemoveHandler("DragDrop", value);}
		}

		/// <summary>
		/// A drag-and-drop event for the page.
		/// </summary>
		[Category("Drag and drop")]
		[Description("The DragEnter event will be raised when an object is dragged into this diagram page's bounds.\nThe event handler receives an argument of type DiagramDragEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramDragEventHandler DragEnter
		{
			add{Events.AddHandler("DragEnter", value);}
			remove{Events.RemoveHandler("DragEnter", value);}
		}

		/// <summary>
		/// A drag-and-drop event for the page.
		/// </summary>
		[Category("Drag and drop")]
		[Description("The DragLeave event will be raised when an object is dragged out of this diagram page's bounds.\nThe event handler receives an argument of type DiagramDragEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramDragEventHandler DragLeave
		{
			add{Events.AddHandler("DragLeave", value);}
			remove{Events.RemoveHandler("DragLeave", value);}
		}

		/// <summary>
		/// A drag-and-drop event for the page.
		/// </summary>
		[Category("Drag and drop")]
		[Description("The DragOver event will be raised when an object is dragged over this diagram page's bounds.\nThe event handler receives an argument of type DiagramDragEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramDragEventHandler DragOver
		{
			add{Events.AddHandler("DragOver", value);}
			remove{Events.RemoveHandler("DragOver", value);}
		}

		/// <summary>
		/// Raised after the page background has been rendered.
		/// </summary>
		[Category("Rendering")]
		[Description("The DrawBackgroundComplete event will be raised after the background of this diagram page is rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawBackgroundComplete
		{
			// Rendering hooks come in separately keyed pairs: DrawingBackground before the
			// background is rendered and DrawBackgroundComplete after it, and likewise for
			// gridlines, guides, each ruler and the crossbar box.
			add{Events.AddHandler("DrawBackgroundComplete", value);}
			remove{Events.RemoveHandler("DrawBackgroundComplete", value);}
		}

		/// <summary>
		/// Raised after the page gridlines have been rendered.

		/// </summary>
		[Category("Rendering")]
		[Description("The DrawGridlinesComplete event will be raised after the gridlines for this diagram page are rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawGridlinesComplete
		{
			add{Events.AddHandler("DrawGridlinesComplete", value);}
			remove{Events.RemoveHandler("DrawGridlinesComplete", value);}
		}

		/// <summary>
		/// Raised after the page guides have been rendered.
		/// </summary>
		[Category("Rendering")]
		[Description("The DrawGuidesComplete event will be raised after the guides for this diagram page are rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawGuidesComplete
		{
			add{Events.AddHandler("DrawGuidesComplete", value);}
			remove{Events.RemoveHandler("DrawGuidesComplete", value);}
		}

		/// <summary>
		/// Raised after the horizontal ruler of the page has been rendered.
		/// </summary>
		[Category("Rendering")]
		[Description("The DrawHorizontalRulerComplete event will be raised after the horizontal ruler for this diagram page is rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawHorizontalRulerComplete
		{
			add{Events.AddHandler("DrawHorizontalRulerComplete", value);}
			remove{Events.RemoveHandler("DrawHorizontalRulerComplete", value);}
		}

		/// <summary>
		/// Raised when the page background is about to be rendered.
		/// </summary>
		[Category("Rendering")]
		[Description("The DrawingBackground event will be raised when the background of this diagram page is about to be rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawingBackground
		{
			add{Events.AddHandler("DrawingBackground", value);}
			remove{Events.RemoveHandler("DrawingBackground", value);}
		}

		/// <summary>
		/// Raised when the page gridlines are about to be rendered.
		/// </summary>
		[Category("Rendering")]
		[Description("The DrawingGridlines event will be raised when the gridlines for this diagram page are about to be rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawingGridlines
		{
			add{Events.AddHandler("DrawingGridlines", value);}
			remove{Events.RemoveHandler("DrawingGridlines", value);}
		}

		/// <summary>
		/// Raised when the page guides are about to be rendered.
		/// </summary>
		[Category("Rendering")]
		[Description("The DrawingGuides event will be raised when the guides for this diagram page are about to be rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawingGuides
		{
			add{Events.AddHandler("DrawingGuides", value);}
			remove{Events.RemoveHandler("DrawingGuides", value);}
		}

		/// <summary>
		/// Raised when the horizontal ruler of the page is about to be rendered.
		/// </summary>
		[Category("Rendering")]
		[Description("The DrawingHorizontalRuler event will be raised when the horizontal ruler for this diagram page is about to be rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawingHorizontalRuler
		{
			add{Events.AddHandler("DrawingHorizontalRuler", value);}
			remove{Events.RemoveHandler("DrawingHorizontalRuler", value);}
		}

		/// <summary>
		/// Raised when the crossbar box that is formed where the vertical and horizontal page rulers meet is about to be rendered.
		/// </summary>
		[Category("Rendering")]
		[Description("The DrawingRulersCrossbarBoxCrossbarBox event will be raised when the crossbar that is formed between horizontal and vertical rulers is about to be rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine'property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawingRulersCrossbarBox
		{
			add{Events.AddHandler("DrawingRulersCrossbarBox", value);}
			remove{Events.RemoveHandler("DrawingRulersCrossbarBox", value);}
		}

		/// <summary>
		/// Raised when the vertical ruler of the page is about to be rendered.
		/// </summary>
		[Category("Rendering")]
		[Description("The DrawingVerticalRuler event will be raised when the vertical ruler for this diagram page is about to be rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawingVerticalRuler
		{
			add{Events.AddHandler("DrawingVerticalRuler", value);}
			remove{Events.RemoveHandler("DrawingVerticalRuler", value);}
		}

		/// <summary>
		/// Raised after the crossbar box that is formed where the vertical and horizontal page rulers meet has been rendered.
		/// </summary>
		[Category("Rendering")]
		[Description("The DrawRulersCrossbarBoxComplete event will be raised after the crossbar that is formed between horizontal and vertical rulers is rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine'property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawRulersCrossbarBoxComplete
		{
			add{Events.AddHandler("DrawRulersCrossbarBoxComplete", value);}
			remove{Events.RemoveHandler("DrawRulersCrossbarBoxComplete", value);}
		}

		/// <summary>
		/// Raised after the vertical ruler of the page has been rendered.
		/// </summary>
		[Category("Rendering")]
		[Description("The DrawVerticalRulerComplete event will be raised after the vertical ruler for this diagram page is rendered.\nThe event handler receives an argument of type RenderEventArgs containing data related to this event. The 'Engine' property references the object that provides rendering infrastructure.")]
		public event RenderEventHandler DrawVerticalRulerComplete
		{
			add{Events.AddHandler("DrawVerticalRulerComplete", value);}
			remove{Events.RemoveHandler("DrawVerticalRulerComplete", value);}
		}

		/// <summary>
		/// Keydown event.
		/// </summary>
		[Category("Keyboard input")]
		[Description("The KeyDown event will be raised when a key is pressed while this diagram page is active.\nThe event handler receives an argument of type KeyEventArgs containing data related to this event. The 'KeyData' property specifies the value representing the key code for the key that was pressed, combined with modifier flags that indicate which combination of CTRL, SHIFT, and ALT keys were pressed at the same time. To determine whether a specific modifier key was pressed, use the 'Control', 'Shift', and 'Alt' properties.")]
		public event KeyEventHandler KeyDown
		{
			// Keyboard events use the standard Windows Forms handler types, while the mouse and
			// drag events use the diagram-specific handler types that carry the point in page
			// coordinates.
			add{Events.AddHandler("KeyDown", value);}
			remove{Events.RemoveHandler("KeyDown", value);}
		}

		/// <summary>
		/// Keypress event; does not raised by non-character keys.
		/// </summary>
		[Category("Keyboard input")]
		[Description("The KeyPress event will be raised when a key is pressed while this diagram page is active.\nThe KeyPress event is not raised by non-character keys; however, the non-character keys do raise the KeyDown and KeyUp events.\nThe event handler receives an argument of type KeyEventArgs containing data related to this event. The 'KeyData' property specifies the value representing the key code for the key that was pressed, combined with modifier flags that indicate which combination of CTRL, SHIFT, and ALT keys were pressed at the same time. To determine whether a specific modifier key was pressed, use the 'Control', 'Shift', and 'Alt' properties.")]
		public event KeyPressEventHandler KeyPress
		{
			add{Events.AddHandler("KeyPress", value);}
			remove{Events.RemoveHandler("KeyPress", value);}
		}

		/// <summary>
		/// Keyup event.
		/// </summary>
		[Category("Keyboard input")]
		[Description("The KeyUp event will be raised when a key is released while this diagram page is active.\nThe event handler receives an argument of type KeyEventArgs containing data related to this event. The 'KeyData' property specifies the value representing the key code for the key that was pressed, combined with modifier flags that indicate which combination of CTRL, SHIFT, and ALT keys were pressed at the same time. To determine whether a specific modifier key was pressed, use the 'Control', 'Shift', and 'Alt' properties.")]
		public event KeyEventHandler KeyUp
		{
			add{Events.AddHandler("KeyUp", value);}
			remove{Events.RemoveHandler("KeyUp", value);}
		}

		/// <summary>
		/// Mousedown event handler for this page.
		/// </summary>
		[Category("Mouse input")]
		[Description("The MouseDown event will be raised when the mouse pointer is over this diagram page and a mouse button is pressed.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler MouseDown
		{
			add{Events.AddHandler("MouseDown", value);}
			remove{Events.RemoveHandler("MouseDown", value);}
		}

		/// <summary>
		/// Mouseenter event for this page.
		/// </summary>
		[Category("Mouse input")]
		[Description("The MouseEnter event will be raised when the mouse pointer enters this diagram page.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler MouseEnter
		{
			add{Events.AddHandler("MouseEnter", value);}
			remove{Events.RemoveHandler("MouseEnter", value);}
		}

		/// <summary>
		/// Mousehover event for this page.
		/// </summary>
		[Category("Mouse input")]
		[Description("The MouseHover event will be raised when the mouse pointer hovers over this diagram page.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler MouseHover
		{
			add{Events.AddHandler("MouseHover", value);}
			remove{Events.RemoveHandler("MouseHover", value);}
		}

		/// <summary>
		/// Mouseleave event for this page.
		/// </summary>
		[Category("Mouse input")]
		[Description("The MouseLeave event will be raised when the mouse pointer leaves this diagram page.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler MouseLeave
		{
			add{Events.AddHandler("MouseLeave", value);}
			remove{Events.RemoveHandler("MouseLeave", value);}
		}

		/// <summary>
		/// Mousemove event handler for this page.
		/// </summary>
		[Category("Mouse input")]
		[Description("The MouseMove event will be raised when the mouse pointer is moved over this diagram page.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler MouseMove
		{
			add{Events.AddHandler("MouseMove", value);}
			remove{Events.RemoveHandler("MouseMove", value);}
		}

		/// <summary>
		/// Mouseup event for this page.
		/// </summary>
		[Category("Mouse input")]
		[Description("The MouseUp event will be raised when the mouse pointer is over this diagram page and a mouse button is released.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler MouseUp
		{
			add{Events.AddHandler("MouseUp", value);}
			remove{Events.RemoveHandler("MouseUp", value);}
		}

		/// <summary>
		/// MouseWheel event handler for this page.
		/// </summary>
		[Category("Mouse input")]
		[Description("The MouseWheel event will be raised when the mouse wheel moves while this diagram page is active.\nThe event handler receives an argument of type DiagramMouseEventArgs containing data related to this event. The 'DiagramPoint' property specifies the mouse position in page coordinates.")]
		public event DiagramMouseEventHandler MouseWheel
		{
			add{Events.AddHandler("MouseWheel", value);}
			remove{Events.RemoveHandler("MouseWheel", value);}
		}

		/// <summary>
		/// This field is initialized by the static constructor.
		/// </summary>
		public static Border RulersCrossbarBoxBorder;

		/// <summary>
		/// This field is initialized by the static constructor.
		/// </summary>
		public static TextProperties RulersCrossbarBoxTextProperties;


		/// <summary>
		/// Runs once, before Page is first used, and builds the crossbar-box style shared by all
		/// pages; the fields are public and static, so a change to them affects every page at once.
		/// </summary>
		static Page()
		{
			RulersCrossbarBoxBorder = new Border();
			RulersCrossbarBoxBorder.Type = BorderType.CustomIndividual;
			// An empty colour on the left and top edges leaves only the right and bottom edges
			// drawn, both in solid black with square joins.
			RulersCrossbarBoxBorder.Left.Color = System.Drawing.Color.Empty;
			RulersCrossbarBoxBorder.Top.Color = System.Drawing.Color.Empty;
			RulersCrossbarBoxBorder.Right.Color = System.Drawing.Color.Black;
			RulersCrossbarBoxBorder.Right.DashStyle = LineDashStyle.Solid;
			RulersCrossbarBoxBorder.Right.JoinStyle = LineJoinStyle.Square;
			RulersCrossbarBoxBorder.Bottom.Color = System.Drawing.Color.Black;
			RulersCrossbarBoxBorder.Bottom.DashStyle = LineDashStyle.Solid;
			RulersCrossbarBoxBorder.Bottom.JoinStyle = LineJoinStyle.Square;

			RulersCrossbarBoxTextProperties = new TextProperties();
			// The font is reset before the other settings; the text is then centred both ways,
			// trimmed per character, with no background colour and no margins.
			RulersCrossbarBoxTextProperties.ResetFont();
			RulersCrossbarBoxTextProperties.HorizontalAlignment = StringAlignment.Center;
			RulersCrossbarBoxTextProperties.VerticalAlignment = VerticalAlignment.Middle;
			RulersCrossbarBoxTextProperties.Trimming = StringTrimming.Character;
			RulersCrossbarBoxTextProperties.BackgroundColor = System.Drawing.Color.Empty;
			RulersCrossbarBoxTextProperties.Margins = Margins2DExtended.Empty;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public Page()
		{
			// These defaults are repeated verbatim in the other two constructors, so a change to
			// any default must be made in all three: a 0.25 inch shadow offset in each direction,
			// snapping to connection points, dynamic guides, grid, guides and ruler, top-to-bottom
			// layout, and multiple selection allowed.
			coordinateSystem = Geometry2D.CoordinateSystem2D.XMaxYMin;
			background = new Background(true);
			border = new Border(false);
			guideOutlineProperties = new OutlineProperties("GuideOutline");
			shadowOffset = new Size2D(new UnitInch(.25), new UnitInch(.25));
			snapTo = SnappingOptions.ConnectionPoint | SnappingOptions.DynamicGuide | SnappingOptions.Grid | SnappingOptions.Guide | SnappingOptions.Ruler;
			snappingStrength = new SnappingStrength();
			snappingPoints = new SnappingPoints();
			layoutDirection = IxdaLio.DrariRix.LayoutDirection.TopToBottom;
			allowMultipleElementSelections = true;
			deletedElementBounds = Geometry2D.Rectangle2D.Empty;
			needsSerialization = new Hashtable();

			// Inch is used when no unit is given; the overload that takes a MeasurementUnitType
			// differs from this constructor only in this assignment.
			pageUnitType = MeasurementUnitType.Inch;

			// Runs after every default above has been assigned.
			InstantiateFields();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="pageUnitType">Specifies the measurement unit to be used for this page.</param>
		public Page(MeasurementUnitType pageUnitType)
		{
			coordinateSystem = Geometry2D.CoordinateSystem2D.XMaxYMin;
			background = new Background(true);
			border = new Border(false);
			guideOutlineProperties = new OutlineProperties("GuideOutline");
			shadowOffset = new Size2D(new UnitInch(.25), new UnitInch(.25));
			snapTo = SnappingOptions.ConnectionPoint | SnappingOptions.DynamicGuide | SnappingOptions.Grid | SnappingOptions.Guide | SnappingOptions.Ruler;
			snappingStrength = new SnappingStrength();
			snappingPoints = new SnappingPoints();
			layoutDirection = IxdaLio.DrariRix.LayoutDirection.TopToBottom;
			allowMultipleElementSelections = true;
			deletedElementBounds = Geometry2D.Rectangle2D.Empty;
			needsSerialization = new Hashtable();

			// The this qualifier is needed because the parameter has the same name as the field.
			this.pageUnitType = pageUnitType;

			InstantiateFields();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected Page(StructuredDeserializationArchive archive) : base(archive)
		{
			// The deserialization constructor passes the archive to the base and sets the same
			// defaults, but it assigns no pageUnitType and does not call InstantiateFields.
			coordinateSystem = Geometry2D.CoordinateSystem2D.XMaxYMin;
			background = new Background(true);
			border = new Border(false);
			guideOutlineProperties = new OutlineProperties("GuideOutline");
			shadowOffset = new Size2D(new UnitInch(.25), new UnitInch(.25));
			snapTo = SnappingOptions.ConnectionPoint | SnappingOptions.DynamicGuide | SnappingOptions.Grid | SnappingOptions.Guide | SnappingOptions.Ruler;
			snappingStrength = new SnappingStrength();
			snappingPoints = new SnappingPoints();
			layoutDirection = IxdaLio.DrariRix.LayoutDirection.TopToBottom;
			allowMultipleElementSelections = true;
			deletedElementBounds = Geometry2D.Rectangle2D.Empty;
			needsSerialization = new Hashtable();
		}

		/// <summary>
		/// This method is invoked by the dynamic guide update logic and should not be invoked by the developer.
		/// </summary>
		protected void AddDynamicGuide(GuideCollection guides, Element element, MeasurementUnit location)
		{
			// The as cast yields null both when the entry at this exact location is null and when
			// it is not a DynamicGuide; in either case a new guide is created below.
			DynamicGuide g = guides[location] as DynamicGuide;
			// Adding to the existing guide means elements aligned at the same coordinate share one
			// DynamicGuide instead of each getting its own.
			if(g != null)
				g.AddElement(element);
			else
			{
				// The new guide starts out holding just this element at the given location.
				g = new DynamicGuide(element, location);
				guides.Add(g);
			}
		}

		/// <summary>
		/// This method is invoked by the dynamic guides logic and should not be invoked by the developer.
		/// </summary>
		protected internal void AddDynamicGuides(Element element)
		{
			// A null element throws ArgumentNullException before any guide collection is touched.
			if(element == null) throw new ArgumentNullException("element");

			if(element is RoutingConnector)
				return;	// don't track dynamic guides for routing connectors

			// Element.Bounds is passed through CoordinateConverter.ContainerToWorld, and the
			// bounds of the result, together with its centre, supply every guide location below.
			Rectangle2D elementBounds = CoordinateConverter.ContainerToWorld(element, element.Bounds).Bounds;
			Point2D center = elementBounds.Center;
			// This must run before ConnectionPoints is read on the next line; its return value is
			// not used.
			element.GetDefaultElementSizeToInitializeCoordinates();	// build connection points, if any
			// An element without connection points adds no guides. Each connection point
			// contributes one location to VerticalDynamicGuides and one to
			// HorizontalDynamicGuides.
			if(element.ConnectionPoints.Count > 0)
				foreach(ConnectionPoint connectionPoint in element.ConnectionPoints)
					switch(connectionPoint.PositionType)
					{
						// VerticalDynamicGuides receives a Y value (top, centre Y or bottom, plus
						// the Y offset), and HorizontalDynamicGuides receives an X value; position
						// types not listed add nothing. Example: bounds left 1, top 2, right 3,
						// bottom 4 give a centre of (2, 3), so a MiddleRight point with offset
						// (0.1, 0.2) adds 3.2 to the vertical collection and 3.1 to the horizontal
						// one.
						case ElementPointPositionType.TopLeft:
							AddDynamicGuide(VerticalDynamicGuides,   element, elementBounds.Top    + connectionPoint.Offset.Y.AbsoluteValue);
							AddDynamicGuide(HorizontalDynamicGuides, element, elementBounds.Left   + connectionPoint.Offset.X.AbsoluteValue);
							break;
						case ElementPointPositionType.TopCenter:
							AddDynamicGuide(VerticalDynamicGuides,   element, elementBounds.Top    + connectionPoint.Offset.Y.AbsoluteValue);
							AddDynamicGuide(HorizontalDynamicGuides, element, center.X             + connectionPoint.Offset.X.AbsoluteValue);
							break;
						case ElementPointPositionType.TopRight:
							AddDynamicGuide(VerticalDynamicGuides,   element, elementBounds.Top    + connectionPoint.Offset.Y.AbsoluteValue);
							AddDynamicGuide(HorizontalDynamicGuides, element, elementBounds.Right  + connectionPoint.Offset.X.AbsoluteValue);
							break;
						case ElementPointPositionType.BottomLeft:
							AddDynamicGuide(VerticalDynamicGuides,   element, elementBounds.Bottom + connectionPoint.Offset.Y.AbsoluteValue);
							AddDynamicGuide(HorizontalDynamicGuides, element, elementBounds.Left   + connectionPoint.Offset.X.AbsoluteValue);
							break;
						case ElementPointPositionType.BottomCenter:
							AddDynamicGuide(VerticalDynamicGuides,   element, elementBounds.Bottom + connectionPoint.Offset.Y.AbsoluteValue);
							AddDynamicGuide(HorizontalDynamicGuides, element, center.X             + connectionPoint.Offset.X.AbsoluteValue);
							break;
						case ElementPointPositionType.BottomRight:
							AddDynamicGuide(VerticalDynamicGuides,   element, elementBounds.Bottom + connectionPoint.Offset.Y.AbsoluteValue);
							AddDynamicGuide(HorizontalDynamicGuides, element, elementBounds.Right  + connectionPoint.Offset.X.AbsoluteValue);
							break;
						case ElementPointPositionType.MiddleLeft:
							AddDynamicGuide(VerticalDynamicGuides,   element, center.Y             + connectionPoint.Offset.Y.AbsoluteValue);
							AddDynamicGuide(HorizontalDynamicGuides, element, elementBounds.Left   + connectionPoint.Offset.X.AbsoluteValue);
							break;
						case ElementPointPositionType.MiddleCenter:
							AddDynamicGuide(VerticalDynamicGuides,   element, center.Y             + connectionPoint.Offset.Y.AbsoluteValue);
							AddDynamicGuide(HorizontalDynamicGuides, element, center.X             + connectionPoint.Offset.X.AbsoluteValue);
							break;
						case ElementPointPositionType.MiddleRight:
							AddDynamicGuide(VerticalDynamicGuides,   element, center.Y             + connectionPoint.Offset.Y.AbsoluteValue);
							AddDynamicGuide(HorizontalDynamicGuides, element, elementBounds.Right  + connectionPoint.Offset.X.AbsoluteValue);
							break;
					}
		}

		/// <summary>
		/// First phase of attaching to a document. It raises the Changing events and calls
		/// OnAddToDocument but leaves the field unchanged, so AddToDocumentComplete, called with
		/// the same document, passes the same inequality check; passing the document already held
		/// does nothing.
		/// </summary>
		internal void AddToDocument(Document document)
		{
			if(this.document != document)
			{
				if(!documentBeingChanged)
				{
					// Property Changing is raised before hierarchy Changing here, and
					// AddToDocumentComplete raises the matching Changed events in reverse order,
					// hierarchy first, so the two pairs of notifications nest.
					RaisePropertyChangingEvent("Document");
					RaiseHierarchyChangingEvent();
				}

				OnAddToDocument(document);
			}
		}

		/// <summary>
		/// Second phase: the field is assigned before OnAddToDocumentComplete runs, so that hook
		/// already sees the new document, and only then are the Changed events raised.
		/// </summary>
		internal void AddToDocumentComplete(Document document)
		{
			if(this.document != document)
			{
				// With documentBeingChanged set, the field is not assigned here, so it keeps its
				// old value after both phases.
				if(!documentBeingChanged)
					this.document = document;

				OnAddToDocumentComplete(document);

				if(!documentBeingChanged)
				{
					RaiseHierarchyChangedEvent();
					RaisePropertyChangedEvent("Document");
				}
			}
		}

		/// <summary>
		/// Must be called before a sequence of operations on a page.
		/// </summary>
		public void BeginUpdate()
		{
			// Shorthand that pauses both engines and delays collection-changed events.
			BeginUpdate(true, true, true);
		}

		/// <summary>
		/// Must be called before a sequence of operations on a page.
		/// </summary>
		public void BeginUpdate(bool pauseRoutingEngine, bool pauseLayoutEngine, bool delayContentsUpdateEvents)
		{
			// first is captured before the increment, so only the outermost of nested calls raises
			// the BulkUpdate events. Example: two nested calls take updateCount from 0 to 1 with
			// both events, then from 1 to 2 with neither.
			bool first = updateCount == 0;

			// Collection-changed delaying is applied on every call that asks for it, nested or
			// not, not only on the first.
			if(delayContentsUpdateEvents)
				Elements.DelayCollectionChangedEvent(true, true);

			// The increment sits between the Changing and Changed notifications, so the count is
			// still zero while Changing is raised and already one when Changed is raised.
			if(first)
				RaisePropertyChangingEvent("BulkUpdate");

			updateCount++;

			if(first)
				RaisePropertyChangedEvent("BulkUpdate");


			// Each engine is paused only when requested and present; a null engine, such as the
			// one BuildLayoutEngine returns by default, is skipped. Pausing happens on every call,
			// including nested ones.
			if(pauseRoutingEngine && RoutingEngine != null)
				RoutingEngine.Pause();

			if(pauseLayoutEngine && LayoutEngine != null)
				LayoutEngine.Pause();
		}

		/// <summary>
		/// This method is invoked by the dynamic guides logic and should not be invoked by the developer.
		/// </summary>
		protected void BuildDynamicGuides()
		{
			// Clearing first is required: AddDynamicGuide adds elements to any guide already at
			// the same location, so rebuilding without it would call AddElement again for elements
			// already registered.
			RemoveAllDynamicGuides();

			// Only elements whose Behavior.DynamicGuides flag is set are added, and
			// AddDynamicGuides also skips routing connectors.
			foreach(Element element in Elements)
				if(element.Behavior.DynamicGuides)
					AddDynamicGuides(element);
		}

		/// <summary>
		/// Builds an instance of a class implementing ILayoutEngine that will be used by default for this page.
		/// Override in derived classes to plug in a different layout engine.
		/// </summary>
		/// <returns>The layout engine to be used; the default implementation returns null (no layout engine).</returns>
		protected virtual ILayoutEngine BuildLayoutEngine()
		{
			// Returning null means the page has no layout engine; BeginUpdate checks for null
			// before pausing it.
			return null;
		}

		/// <summary>
		/// Builds an instance of a class implementing IRoutingEngine that will be used by default for this page.
		/// Override in derived classes to plug in a different routing engine.
		/// </summary>
		/// <returns>The routing engine to be used; the default implementation builds a MinimalBendingRoutingEngine engine.</returns>
		protected virtual IRoutingEngine BuildRoutingEngine()
		{
			// Each call creates a new MinimalBendingRoutingEngine that is given this page.
			return new MinimalBendingRoutingEngine(this);
		}
	}
}
