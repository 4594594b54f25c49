using System;
using System.Collections.Generic;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Serialization;
using System.ComponentModel;
using System.Windows.Forms;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Represents simple Bezier curve.
	/// </summary>
	[Description("Simple Bezier curve")]
	public class ElementCurve: 
		PrimitiveElement,
		ITraversableHierarchicalObject
	{
		/// <summary>
		/// Point on the curve where the last context menu was opened, stored in untransformed
		/// geometry coordinates so that the 'Add point' handler can break the curve there after the
		/// menu closes.
		/// </summary>
		private Point2D contextMenuBreakPointLocation;
		private Curve curve;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ElementCurve()
		{
			this.contextMenuBreakPointLocation = Point2D.Empty;
			this.curve = Curve.Empty;

			// Subscribes to the geometry's change events so that edits made directly on the curve
			// are re-raised as element property and size changes.
			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="curve">Internal geometry curve.</param>
		public ElementCurve(Curve curve)
		{
			this.contextMenuBreakPointLocation = Point2D.Empty;
			this.curve = curve;

			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected ElementCurve(StructuredDeserializationArchive archive) : 
			base(archive)
		{
			// The curve itself is not created here; DeserializeData reads it and hooks its events,
			// so the field stays null until then.
			this.contextMenuBreakPointLocation = Point2D.Empty;
		}

		/// <summary>
		/// Constructor - constructs the curve based on the specified points.
		/// </summary>
		/// <param name="startPoint">Start point of the curve.</param>
		/// <param name="endPoint">End point of the curve.</param>
		/// <param name="controlPoint">Control point of the curve.</param>
		public ElementCurve(Point2D startPoint, Point2D endPoint, Point2D controlPoint)
		{
			this.contextMenuBreakPointLocation = Point2D.Empty;
			this.curve = new Curve(startPoint, endPoint, controlPoint);

			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Builds control points based on the current internal geometry.
		/// </summary>
		/// <returns>Control points created based on the current internal geometry.</returns>
		protected override ControlPointCollection BuildControlPoints()
		{
			ControlPointCollection cp = base.BuildControlPoints();
			cp.Add(new CurveControlPoint(this.InternalCurve));
			return cp;
		}

		/// <summary>
		/// When overridden in derived class, checks if element can be converted to closed figure.
		/// </summary>
		/// <returns>True if element can be converted to closed figure.</returns>
		public override bool CanConvertToClosedFigure()
		{
			if (!this.CanBeConverted())
				return false;
			return true;
		}

		/// <summary>
		/// When overridden in derived class, checks if element can be converted to open figure.
		/// </summary>
		/// <returns>True if element can be converted to open figure.</returns>
		public override bool CanConvertToOpenFigure()
		{
			return false;
		}

		/// <summary>
		/// Method that can be used to complete the context menu before it is displayed.
		/// </summary>
		/// <param name="activeObjects">Collection of currently selected objects.</param>
		/// <param name="context">Context menu context.</param>
		/// <param name="interactiveLogicalLocation">Interactive location within element (in model coordinates).</param>
		/// <param name="menu">Context menu - MenuItems collection may be modified.</param>
		public override void CompleteContextMenu(System.Collections.IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
		{
            base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

			if (context == ContextMenuContext.Element)
			{
                bool haveMenuItems = menu.MenuItems.Count > 0;
                int ind = 0;
                MenuItem item;
                if (this.ContextMenuObjects.Count == 1)
                {
                    // The 'Control point' toggle is offered only when the behavior shows geometry
                    // control points in the element's current state, selected or normal.
                    if (this.Selected ? ((this.Behavior.ShowInSelectedState & ShowElementAttributes.GeometryControlPoints) != 0) : ((this.Behavior.ShowInNormalState & ShowElementAttributes.GeometryControlPoints) != 0))
                    {
                        item = new MenuItem("Control point", 
                            new EventHandler(OnContextMenuControlPointItemClicked));
                        CurveControlPoint cp = this.CurveControlPoint;
                        item.Checked = cp.Visible;
                        menu.MenuItems.Add(ind, item);
                        ind++;

                        menu.MenuItems.Add(ind, new MenuItem("-"));
                        ind++;
                    }

                    if (this.CanBeConverted())
                    {
                        //store the break point location that we are updating after item is selected
                        this.contextMenuBreakPointLocation = CoordinateConverter.WorldToContainer(this, interactiveLogicalLocation);
                        this.ConvertToClosestLocationOnGeometryOutline(ref this.contextMenuBreakPointLocation, GetDefaultHitTestPadSize());
                        this.contextMenuBreakPointLocation = GetInvertedPoint(this.contextMenuBreakPointLocation);

                        item = new MenuItem("Add point", 
                            new EventHandler(OnContextMenuAddBreakPointItemClicked));
                        menu.MenuItems.Add(ind, item);
                        ind++;

                        menu.MenuItems.Add(ind, new MenuItem("-"));
                        ind++;
                    }
                }

                // With several objects selected, the conversion items appear only if every object
                // is an ElementCurve and at least one of them can be converted. A single object
                // that is not a curve hides them all.
                bool canConvert = this.CanBeConverted();
                if (this.ContextMenuObjects.Count > 1)
                {
                    foreach (object obj in this.ContextMenuObjects)
                    {
                        if (!(obj is ElementCurve))
                        {
                            canConvert = false;
                            break;
                        }

                        if (!canConvert && ((ElementCurve)obj).CanBeConverted())
                            canConvert = true;
                    }
                }

                if (canConvert)
                {
                    item = new MenuItem("To line", 
                        new EventHandler(OnContextMenuToLineClicked));
                    menu.MenuItems.Add(ind, item);
                    ind++;

                    item = new MenuItem("To arc", 
                        new EventHandler(OnContextMenuToArcClicked));
                    menu.MenuItems.Add(ind, item);
                    ind++;

                    item = new MenuItem("To Bezier curve", 
                        new EventHandler(OnContextMenuToBezierCurveClicked));
                    menu.MenuItems.Add(ind, item);
                    ind++;

                    item = new MenuItem("To cardinal curve", 
                        new EventHandler(OnContextMenuToCardinalCurveClicked));
                    menu.MenuItems.Add(ind, item);
                    ind++;
                }

                if (haveMenuItems && ind > 0)
                    menu.MenuItems.Add(ind, new MenuItem("-"));
			}
		}

		/// <summary>
		/// Converts element to closed figure and returns a new element that represents it.
		/// Some data may be lost during the process, meaning that this element may not
		/// be equivalent to the resulting element.
		/// </summary>
		/// <returns>Closed figure element created based on this element.</returns>
		public override Element ConvertToClosedFigure()
		{
			ElementPolyspline polyspline = new ElementPolyspline();
					
			// CopyInternalData also copies this element's behavior, so the polyspline's own
			// selected-state display attributes are saved first and put back afterwards.
			ShowElementAttributes sea = polyspline.Behavior.ShowInSelectedState;
			Element.CopyInternalData(this, polyspline);

			Polyspline spline = new Polyspline();
			spline.AddToTail(this.InternalCurve);
			spline.CloseFigure();
			polyspline.InternalPolyspline = spline;
			polyspline.Behavior.ShowInSelectedState = sea;

			return polyspline;
		}

		/// <summary>
		/// Converts element to open figure and returns a new element that represents it.
		/// Some data may be lost during the process, meaning that this element may not
		/// be equivalent to the resulting element.
		/// </summary>
		/// <returns>Open figure element created based on this element.</returns>
		public override Element ConvertToOpenFigure()
		{
			throw new NotSupportedException("Conversion to open figure is not supported - element already represents open figure");
		}

		/// <summary>
		/// Deserializes the data part for the element.
		/// </summary>
		/// <param name="archive">Deserialization archive that holds the data.</param>
		[Description("Deserializes the data part for the element.")]
		protected override void DeserializeData(StructuredDeserializationArchive archive)
		{
			base.DeserializeData(archive);

			// Must match the version written in SerializeData; both methods read and write the
			// version before the curve object.
			archive.ReadVersion(1, 0, 0, 0);
			this.curve = archive.ReadObject() as Curve;
			// Any ReadObject result is hooked, including null, because HookInternalGeometryEvents
			// skips a null curve.
			this.HookInternalGeometryEvents();
		}

		/// <summary>
		/// Initiates high-level drawing based on internal geometry.
		/// </summary>
		/// <param name="engine">Rendering engine.</param>
		protected internal override void DrawShape(IRenderEngine engine)
		{			
			Rendering.DrawGeometryPrimitive(engine, this.InternalCurve);
		}

		/// <summary>
		/// Internal implementation of IDisposable.Dispose()
		/// </summary>
		protected override void ExecuteDispose()
		{
			// Unhooking before the field is cleared stops the geometry from keeping this disposed
			// element alive through its event handlers.
			this.UnhookInternalGeometryEvents();
			this.curve = null;

			base.ExecuteDispose ();
		}
		
		/// <summary>
		/// Attaches event handlers to the internal geometry events.
		/// </summary>
		private void HookInternalGeometryEvents()
		{
			if (this.curve != null)
			{
				this.curve.PropertyChanging += new PropertyChangedEventHandler(this.OnInternalGeometryPropertyChanging);
				this.curve.PropertyChanged += new PropertyChangedEventHandler(this.OnInternalGeometryPropertyChanged);
			}
		}

		/// <summary>
		/// Initializes element coordinates - responsible for setting value for the particular element properties.
		/// </summary>
		protected override void InitializeCoordinates()
		{
			Size2D size = this.GetDefaultElementSizeToInitializeCoordinates();
			// The default curve is a flat line from the origin to the default width, with its
			// control point at the midpoint. For a width of 100 the points are (0,0), (100,0) and
			// (50,0).
			Curve curve = new Curve(Point2D.Empty,
				new Point2D(size.Width, IxdaLio.DrariRix.Measurement.MeasurementUnit.Empty),
				new Point2D(size.Width / 2, IxdaLio.DrariRix.Measurement.MeasurementUnit.Empty));
			this.InternalCurve = curve;
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Add point' item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event parameters.</param>
		[Description("Handles the MenuItem Click event for the context menu 'Add point' item.")]
		void OnContextMenuAddBreakPointItemClicked(object sender, EventArgs e)
		{
			// The same stored point is passed as the break point and as both neighbouring control
			// points, so the new point starts with no bend on either side.
			Actions.PrimitiveElementFunctionality.BreakCurve(this,
				this.contextMenuBreakPointLocation,
				this.contextMenuBreakPointLocation,
				this.contextMenuBreakPointLocation,
				BezierCurvesSharedPointType.Symmetric,
				true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu Control point item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event parameters.</param>
		[Description("Handles the MenuItem Click event for the context menu Control point item.")]
		void OnContextMenuControlPointItemClicked(object sender, EventArgs e)
		{			
			CurveControlPoint cp = this.CurveControlPoint;
			cp.SetVisibility(!cp.Visible);
			this.Invalidate();
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To arc' item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event parameters.</param>
		[Description("Handles the MenuItem Click event for the context menu 'To arc' item.")]
		void OnContextMenuToArcClicked(object sender, EventArgs e)
		{
            Guid hostId = Guid.Empty;
            bool method = false;
            IElementContainer container = this.Container;
            Page page = this.Page;
            if (this.ContextMenuObjects.Count > 1)
            {
                hostId = this.DiagramHostInstanceId;
                Actions.ActionUtility.RaiseStartAtomicActionEvent(hostId, "Convert to arcs", "Convert a set of curve elements to arc elements");
                // Large batches, more than 30 items or more than half of the container's elements
                // with more than 10 items, pause container updates and selection change
                // notifications. For example, 12 curves among 20 elements qualify.
                method = this.ContextMenuObjects.Count > 30 || (this.ContextMenuObjects.Count > container.Elements.Count / 2 && this.ContextMenuObjects.Count > 10);
                if (method)
                {
                    container.BeginUpdate(true, false, true);
                    page.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }
			// Every context menu object is cast to ElementCurve, so the list must hold only
			// curves. The menu offers this item only when that holds.
			foreach (ElementCurve element in this.ContextMenuObjects)
                if (element.CanBeConverted())
				    Actions.PrimitiveElementFunctionality.ConvertToArc(element, true);
            // The update pause and the atomic action are closed under the same conditions that
            // opened them, in reverse order, so undo sees one step.
            if (this.ContextMenuObjects.Count > 1)
            {
                if (method)
                {
                    page.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }
                Actions.ActionUtility.RaiseEndAtomicActionEvent(hostId, false);
            }
        }

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To Bezier curve' item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event parameters.</param>
		[Description("Handles the MenuItem Click event for the context menu 'To Bezier curve' item.")]
		void OnContextMenuToBezierCurveClicked(object sender, EventArgs e)
		{
            Guid hostId = Guid.Empty;
            bool method = false;
            IElementContainer container = this.Container;
            Page page = this.Page;
            if (this.ContextMenuObjects.Count > 1)
            {
                hostId = this.DiagramHostInstanceId;
                Actions.ActionUtility.RaiseStartAtomicActionEvent(hostId, "Convert to Bezier curves", "Convert a set of curve elements to Bezier curve elements");
                // Batch threshold as in the arc handler: more than 30 items, or more than half of
                // the container's elements and more than 10.
                method = this.ContextMenuObjects.Count > 30 || (this.ContextMenuObjects.Count > container.Elements.Count / 2 && this.ContextMenuObjects.Count > 10);
                if (method)
                {
                    container.BeginUpdate(true, false, true);
                    page.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }
			foreach (ElementCurve element in this.ContextMenuObjects)
                if (element.CanBeConverted())
				    Actions.PrimitiveElementFunctionality.ConvertToBezierCurve(element, true);
            if (this.ContextMenuObjects.Count > 1)
            {
                if (method)
                {
                    page.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }
                Actions.ActionUtility.RaiseEndAtomicActionEvent(hostId, false);
            }
        }

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To cardinal curve' item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event parameters.</param>
		[Description("Handles the MenuItem Click event for the context menu 'To cardinal curve' item.")]
		void OnContextMenuToCardinalCurveClicked(object sender, EventArgs e)
		{
            Guid hostId = Guid.Empty;
            bool method = false;
            IElementContainer container = this.Container;
            Page page = this.Page;
            if (this.ContextMenuObjects.Count > 1)
            {
                hostId = this.DiagramHostInstanceId;
                Actions.ActionUtility.RaiseStartAtomicActionEvent(hostId, "Convert to cardinal curves", "Convert a set of curve elements to cardinal curve elements");
                // Batch threshold as in the arc handler: more than 30 items, or more than half of
                // the container's elements and more than 10.
                method = this.ContextMenuObjects.Count > 30 || (this.ContextMenuObjects.Count > container.Elements.Count / 2 && this.ContextMenuObjects.Count > 10);
                if (method)
                {
                    container.BeginUpdate(true, false, true);
                    page.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }
			foreach (ElementCurve element in this.ContextMenuObjects)
                if (element.CanBeConverted())
				    Actions.PrimitiveElementFunctionality.ConvertToCardinalCurve(element, true);
            if (this.ContextMenuObjects.Count > 1)
            {
                if (method)
                {
                    page.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }
                Actions.ActionUtility.RaiseEndAtomicActionEvent(hostId, false);
            }
        }

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To line' item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event parameters.</param>
		[Description("Handles the MenuItem Click event for the context menu 'To line' item.")]
		void OnContextMenuToLineClicked(object sender, EventArgs e)
		{
            Guid hostId = Guid.Empty;
            bool method = false;
            IElementContainer container = this.Container;
            Page page = this.Page;
            if (this.ContextMenuObjects.Count > 1)
            {
                hostId = this.DiagramHostInstanceId;
                Actions.ActionUtility.RaiseStartAtomicActionEvent(hostId, "Convert to lines", "Convert a set of curve elements to line elements");
                // Batch threshold as in the arc handler: more than 30 items, or more than half of
                // the container's elements and more than 10.
                method = this.ContextMenuObjects.Count > 30 || (this.ContextMenuObjects.Count > container.Elements.Count / 2 && this.ContextMenuObjects.Count > 10);
                if (method)
                {
                    container.BeginUpdate(true, false, true);
                    page.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }
			foreach (ElementCurve element in this.ContextMenuObjects)
                if (element.CanBeConverted())
				    Actions.PrimitiveElementFunctionality.ConvertToLine((PrimitiveElement) element, true);
            if (this.ContextMenuObjects.Count > 1)
            {
                if (method)
                {
                    page.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }
                Actions.ActionUtility.RaiseEndAtomicActionEvent(hostId, false);
            }
        }

		/// <summary>
		/// Optional operation that handles the mouse event that occurred above the specified element point 
		/// associated with the element.
		/// </summary>
		/// <param name="elementPoint">Element point that receives the event.</param>
		/// <param name="eventType">Mouse event type.</param>
		/// <param name="e">Mouse event arguments.</param>
		protected override void OnElementPointMouseEvent(ElementPoint elementPoint, MouseEventType eventType, DiagramMouseEventArgs e)
		{
			if (elementPoint is PlugPoint && eventType == MouseEventType.MouseDown)
			{
                if ((e.Button == MouseButtons.Left) || (e.Button == MouseButtons.Right))
				{					
					// A left or right mouse press on a plug point always shows the control point.
					// It is never hidden here.
					this.CurveControlPoint.SetVisibility(true);
					this.Invalidate();
				}
			}
			
			base.OnElementPointMouseEvent (elementPoint, eventType, e);
		}

		/// <summary>
		/// Handles geometry PropertyChanged event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event parameters.</param>
		protected virtual void OnInternalGeometryPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The changed-side events are raised in reverse order from the changing-side events,
			// so listeners see them nested.
			this.RaiseSizePositionChangedEvent();
			this.RaisePropertyChangedEvent("InternalCurve");
			this.RaisePropertyChangedEvent("InternalGeometry");
		}

		/// <summary>
		/// Handles geometry PropertyChanging event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">Event parameters.</param>
		protected virtual void OnInternalGeometryPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			this.RaisePropertyChangingEvent("InternalGeometry");
			this.RaisePropertyChangingEvent("InternalCurve");
			this.RaiseSizePositionChangingEvent();
		}

		/// <summary>
		/// Serializes the data part for the element.
		/// </summary>
		/// <param name="archive">Serialization archive that holds the data.</param>
		[Description("Serializes the data part for the element.")]
		protected override void SerializeData(StructuredSerializationArchive archive)
		{
			base.SerializeData(archive);

			archive.WriteVersion(1, 0, 0, 0);
			archive.WriteObject(this.curve);
		}

		/// <summary>
		/// Detaches event handlers to the internal geometry events.
		/// </summary>
		private void UnhookInternalGeometryEvents()
		{
			if (this.curve != null)
			{
				this.curve.PropertyChanging -= new PropertyChangedEventHandler(this.OnInternalGeometryPropertyChanging);
				this.curve.PropertyChanged -= new PropertyChangedEventHandler(this.OnInternalGeometryPropertyChanged);
			}
		}

		/// <summary>
		/// Updates control points regarding the internal curve.
		/// </summary>
		protected virtual void UpdateCurveControlPoints()
		{
			if (this.InternalCurve != null)
			{
				// Searches from the end and updates only the last CurveControlPoint found, the
				// same one that the CurveControlPoint property returns.
				for (int i = this.ControlPoints.Count - 1; i >= 0; i--)
				{
					if (this.ControlPoints[i] is CurveControlPoint)
					{
						((CurveControlPoint) this.ControlPoints[i]).Geometry = this.InternalCurve;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets control point of the curve. The curve doesn't pass through the control point, but 
		/// it acts as a magnet, pulling the curve in its direction and influencing the way the curve bends.
		/// </summary>
		[Description("Control point of the curve. The curve doesn't pass through the control point, but "
			+ "it acts as a magnet, pulling the curve in its direction and influencing the way the curve bends.")]
		[Category("Size and location")]
		[Hookable(false)]
		[Recordable(false)]
		[BrowseInCartesianCoordinates(true)]
		public Point2D ControlPoint
		{
			// The stored control point is untransformed. Reads apply the element transform, and
			// writes apply the inverse transform.
			get { return this.GetTransformedPoint(this.InternalCurve.ControlPoint); }
			set { this.InternalCurve.ControlPoint = this.GetInvertedPoint(value); }
		}

		/// <summary>
		/// Gets curve control point.
		/// </summary>
		[Recordable(false)]
		[Browsable(false)]
		[Hookable(false)]
		protected CurveControlPoint CurveControlPoint
		{
			get
			{
				for (int i = this.ControlPoints.Count - 1; i >= 0; i--)
				{
					if (this.ControlPoints[i] is CurveControlPoint)
						return (CurveControlPoint) this.ControlPoints[i];
				}

				// Returns null when no CurveControlPoint has been built. The callers in this class
				// dereference the result without checking it.
				return null;
			}
		}

		/// <summary>
		/// Gets or sets end point. End point is specified in the coordinates specified by the logical attributes.
		/// </summary>
		[Description("The coordinates of the end point of the curve.")]
		[Browsable(true)]
		public override Point2D EndPoint
		{
			get { return base.EndPoint; }
			set { base.EndPoint = value; }
		}

		/// <summary>
		/// Gets friendly class name.
		/// </summary>
		[Browsable(false)]
		public override string FriendlyTypeName
		{
			get
			{				
				string friendlyName = "Curve";
				string internalFriendlyName = base.FriendlyTypeName;
				// A friendly name supplied by the base class replaces "Curve" only when it differs
				// from the plain type name.
				if (internalFriendlyName != GetType().Name)
					friendlyName = internalFriendlyName;

				return friendlyName;
			}
		}

		/// <summary>
		/// Gets or sets geometry curve.
		/// </summary>
		[MergableProperty(false)]
		[Description("Geometry curve.")]
		[Category("Size and location")]
		[Hookable(true)]
		[Recordable(true)]
		[RecordingCollapsible(true)]
		protected internal Curve InternalCurve
		{
			get { return this.curve; }
			set
			{
				if (this.curve != value)
				{
					// Null is refused only when it differs from the current curve. Assigning null
					// while the curve is already null does nothing.
					if (value == null)
						throw new ArgumentNullException("value");

					this.RaisePropertyChangingEvent("InternalGeometry");
					this.RaisePropertyChangingEvent("InternalCurve");
					this.RaiseSizePositionChangingEvent();
					// The old curve is unhooked before the field is swapped, so the old geometry
					// no longer forwards change events to this element.
					this.UnhookInternalGeometryEvents();
					this.curve = value;
					this.UpdateCurveControlPoints();
					this.HookInternalGeometryEvents();
					// Clears the cached geometry used for scaling, because it was based on the
					// replaced curve.
					this.SavedGeometryForScaling = null;
					this.RaiseSizePositionChangedEvent();
					this.RaisePropertyChangedEvent("InternalCurve");
					this.RaisePropertyChangedEvent("InternalGeometry");
				}
			}
		}

		/// <summary>
		/// Gets or sets geometry primitive that represents geometry of this element - without transformation.
		/// </summary>
		[Recordable(false)]
		[Browsable(false)]
		[Hookable(false)]
		protected internal override Geometry2D.IGeometryPrimitive InternalGeometry
		{
			get { return this.InternalCurve; }
			// A primitive that is not a Curve becomes null through the "as" cast, and the
			// InternalCurve setter then throws ArgumentNullException.
			set { this.InternalCurve = value as Curve; }
		}

		/// <summary>
		/// Gets element shape type.
		/// </summary>
		[Browsable(false)]
		public override ElementShapeType ShapeType
		{
			get { return ElementShapeType.OneDimensional; }
		}

		/// <summary>
		/// Gets or sets element's size.
		/// </summary>
		[Browsable(false)]
		public override Size2D Size
		{
			get { return base.Size; }
			set { base.Size = value; }
		}

		/// <summary>
		/// Gets or sets start point. Start point is specified in the coordinates specified by the logical attributes.
		/// </summary>
		[Description("The coordinates of the start point of the curve.")]
		[Browsable(true)]
		public override Point2D StartPoint
		{
			get { return base.StartPoint; }
			set { base.StartPoint = value; }
		}
	}
}
