namespace IxdaLio.DrariRix
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using IxdaLio.DrariRix.Actions;
	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.DrariRix.Measurement;
	using IxdaLio.Serialization;

	/// <summary>
	/// Represents a bezier curve element.
	/// </summary>
	[Description("Bezier curve")]
	public class ElementBezierCurve : PrimitiveElement, ITraversableHierarchicalObject, ICloneable
	{
		/// <summary>
		/// Location at which a point is added from the context menu.
		/// </summary>
		private Point2D contextMenuBreakPointLocation;

		/// <summary>
		/// Geometry Bezier curve.
		/// </summary>
		private BezierCurve curve;

		#region Constructors

		/// <summary>
		/// Custom constructor - initializes all members to default values
		/// </summary>
		public ElementBezierCurve()
		{
			this.contextMenuBreakPointLocation = Point2D.Empty;
			this.curve = BezierCurve.Empty;

			this.HookInternalGeometryEvents();
		}

		/// <summary>
		/// Custom constructor - Accepts a <see cref="BezierCurve"/>
		/// </summary>
		/// <param name="bezierCurve"><see cref="BezierCurve"/></param>
		public ElementBezierCurve(BezierCurve bezierCurve)
		{
			this.contextMenuBreakPointLocation = Point2D.Empty;
			this.curve = bezierCurve;

			this.HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="archive"><see cref="StructuredDeserializationArchive"/></param>
		[Description("Constructor.")]
		protected ElementBezierCurve(StructuredDeserializationArchive archive)
			: base(archive)
		{
			// The curve is read and hooked in DeserializeData, which the base constructor is
			// expected to call, so it is not assigned here.
			this.contextMenuBreakPointLocation = Point2D.Empty;
		}

		/// <summary>
		/// Constructor - Creates a Bezier curve, based on the specified points.
		/// </summary>
		/// <param name="startPoint">Start point</param>
		/// <param name="endPoint">End point</param>
		/// <param name="controlPoint1">Control point 1</param>
		/// <param name="controlPoint2">Control point 2</param>
		public ElementBezierCurve(Point2D startPoint, Point2D endPoint, Point2D controlPoint1, Point2D controlPoint2)
		{
			this.contextMenuBreakPointLocation = Point2D.Empty;
			this.curve = new BezierCurve(startPoint, endPoint, controlPoint1, controlPoint2);

			this.HookInternalGeometryEvents();
		}
		#endregion Constructors

		/// <summary>
		/// Creeates a new control poitns collection containing all allowed control points for the elemnet.
		/// </summary>
		/// <returns>Returns a new control poitns collection</returns>
		protected override ControlPointCollection BuildControlPoints()
		{
			// call base to obtain a collection with all base control points
			ControlPointCollection controlPoints = base.BuildControlPoints();
			// to the base control points we add the Bezier curve control points
			BezierCurveControlPoint bezierCurveControlPoint = new BezierCurveControlPoint(this.InternalCurve, 1);
			controlPoints.Add(bezierCurveControlPoint);

			bezierCurveControlPoint = new BezierCurveControlPoint(this.InternalCurve, 2);
			controlPoints.Add(bezierCurveControlPoint);

			return controlPoints;
		}

		/// <summary>
		/// Indicates whether the element can be converted to closed figure shape.
		/// An element might not be possible to be converted in certain circumstances.
		/// Typically the return value is true if <see cref="Element.ShapeType"/> equals
		/// <see cref="ElementShapeType.OneDimensional" />.
		/// </summary>
		/// <returns>Returns true if the element can be converted to closed-figure shape.</returns>
		public override bool CanConvertToClosedFigure()
		{
			if (!this.CanBeConverted())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Indicates whether the element can be converted to closed figure shape.
		/// An element might not be possible to be converted in certain circumstances.
		/// Typically the return value is true if <see cref="Element.ShapeType"/> equals
		/// <see cref="ElementShapeType.OpenFigure" />.
		/// </summary>
		/// <returns>If we are already dealing with an open figure - return false</returns>
		public override bool CanConvertToOpenFigure()
		{
			return false;
		}

		/// <summary>
		/// Completes context menu and adds new items to the context menu depending on the context.
		/// </summary>
		/// <param name="activeObjects">List of active (selected) objects. The list contains <see cref="Element"/> type of objects.</param>
		/// <param name="context">
		/// Specifies the new context menu enumeration type in which the Elements draw method will be called.
		/// </param>
		/// <param name="interactiveLogicalLocation">
		/// In screen world - Specifies the left and upper coordinates of the new location of the
		/// element.
		/// </param>
		/// <param name="menu">The <see cref="ContextMenu"/> object to complete and to parametrize.</param>
		public override void CompleteContextMenu(System.Collections.IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
		{
			base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

			if (context == ContextMenuContext.Element)
			{
				MenuItem item = null;
				// This records whether the base class already added items, so a trailing separator
				// is added only when both the base items and the items added here exist.
				bool first = menu.MenuItems.Count > 0;
				int position = 0;
				bool canConvertEach = false;

				if (this.ContextMenuObjects.Count == 1)
				{
					// The control point toggles are offered only when the current state, selected
					// or normal, shows geometry control points.
					if ((this.Selected && (this.Behavior.ShowInSelectedState & ShowElementAttributes.GeometryControlPoints) != 0) ||
						(!this.Selected && (this.Behavior.ShowInNormalState & ShowElementAttributes.GeometryControlPoints) != 0))
					{
						item = new MenuItem("Control point 1", new EventHandler(this.OnContextMenuControlPoint1ItemClicked));
						item.Checked = this.BezierControlPoint1.Visible;
						// Items are inserted at a running position so this element's entries
						// appear before the base items, in the order they are added.
						menu.MenuItems.Add(position, item);
						position++;

						item = new MenuItem("Control point 2", new EventHandler(this.OnContextMenuControlPoint2ItemClicked));
						item.Checked = this.BezierControlPoint2.Visible;
						menu.MenuItems.Add(position, item);
						position++;

						menu.MenuItems.Add(position, new MenuItem("-"));
						position++;
					}

					if (this.CanBeConverted())
					{
						// The click location is stored in container coordinates and snapped to the
						// nearest point on the outline within the hit-test pad. It is then
						// inverted into untransformed geometry space so that BreakCurve receives a
						// point on the internal curve.
						this.contextMenuBreakPointLocation = CoordinateConverter.WorldToContainer(this, interactiveLogicalLocation);
						this.ConvertToClosestLocationOnGeometryOutline(ref this.contextMenuBreakPointLocation, this.GetDefaultHitTestPadSize());
						this.contextMenuBreakPointLocation = this.GetInvertedPoint(this.contextMenuBreakPointLocation);

						item = new MenuItem("Add point", new EventHandler(this.OnContextMenuAddBreakPointItemClicked));
						menu.MenuItems.Add(position, item);
						position++;

						menu.MenuItems.Add(position, new MenuItem("-"));
						position++;
					}
				}

				// This seeds the flag from this element, so a single selection shows the
				// conversion items only when this curve itself can be converted.
				canConvertEach = this.CanBeConverted();
				if (this.ContextMenuObjects.Count > 1)
				{
					// Any non Bezier element in the selection hides the conversion items entirely.
					// Otherwise the items appear when at least one selected curve can be
					// converted, because the foreach handlers skip the curves that cannot.
					foreach (object eachObject in this.ContextMenuObjects)
					{
						if (!(eachObject is ElementBezierCurve))
						{
							canConvertEach = false;
							break;
						}
						else if (!canConvertEach && (eachObject as ElementBezierCurve).CanBeConverted())
						{
							canConvertEach = true;
						}
					}
				}

				if (canConvertEach)
				{
					item = new MenuItem("To line", new EventHandler(this.OnContextMenuToLineClicked));
					menu.MenuItems.Add(position, item);
					position++;

					item = new MenuItem("To curve", new EventHandler(this.OnContextMenuToCurveClicked));
					menu.MenuItems.Add(position, item);
					position++;

					item = new MenuItem("To cardinal curve", new EventHandler(this.OnContextMenuToCardinalCurveClicked));
					menu.MenuItems.Add(position, item);
					position++;
				}

				if (first && position > 0)
				{
					menu.MenuItems.Add(position, new MenuItem("-"));
				}
			}
		}

		/// <summary>
		/// Converts the current element to closed figure. Returns the converted shape,
		/// or null if the conversion failed.
		/// </summary>
		/// <returns>
		/// Returns the new element that results from the shape conversion, or null if
		/// the conversion failed.
		/// </returns>
		public override Element ConvertToClosedFigure()
		{
			ElementPolyspline polyspline = new ElementPolyspline();
			// The show attributes for the selected state are saved before CopyInternalData
			// overwrites them, and restored afterwards so the polyspline keeps its own defaults.
			ShowElementAttributes attributesInSelectedState = polyspline.Behavior.ShowInSelectedState;

			// First copy all the internal data from this object to the new one
			Element.CopyInternalData(this, polyspline);

			Polyspline spline = new Polyspline();
			// The curve is wrapped in a single segment polyspline and closed, joining its end
			// point back to its start.
			spline.AddToTail(this.InternalCurve);
			spline.CloseFigure();
			polyspline.InternalPolyspline = spline;

			// Restore the initial show attributes
			polyspline.Behavior.ShowInSelectedState = attributesInSelectedState;
			return polyspline;
		}

		/// <summary>
		/// Converts the current element to an open figure. If the conversion fails - throws an exception.
		/// </summary>
		/// <returns>Returns the new element that results from the shape conversion</returns>
		/// <exception cref="NotSupportedException">Conversion to open figure is not supported - element already represents open figure</exception>
		public override Element ConvertToOpenFigure()
		{
			throw new NotSupportedException("Conversion to open figure is not supported - element already represents open figure");
		}

		/// <summary>
		/// Deserializes the data part for the element.
		/// </summary>
		/// <param name="archive"><see cref="StructuredDeserializationArchive"/></param>
		[Description("Deserializes the data part for the element.")]
		protected override void DeserializeData(StructuredDeserializationArchive archive)
		{
			base.DeserializeData(archive);

			// Version 1.0.0.0
			archive.ReadVersion(1, 0, 0, 0);
			this.curve = archive.ReadObject() as BezierCurve;
			// The events are hooked directly on the field because DeserializeData bypasses the
			// InternalCurve setter.
			this.HookInternalGeometryEvents();
		}

		/// <summary>
		/// Virtual draw which serves eackh element to perform its own draw (shape).
		/// </summary>
		/// <param name="engine"><see cref="IRenderEngine"/></param>
		protected internal override void DrawShape(IRenderEngine engine)
		{
			Rendering.DrawGeometryPrimitive(engine, this.InternalCurve);
		}

		/// <summary>
		/// Invoked when the element is being disposed.
		/// </summary>
		protected override void ExecuteDispose()
		{
			this.UnhookInternalGeometryEvents();
			// The events are unhooked before the curve reference is dropped, so the curve no
			// longer holds this element through its handlers.
			this.curve = null;
			base.ExecuteDispose();
		}

		/// <summary>
		/// Hooks to the <see cref="BezierCurve.PropertyChanging"/> and <see cref="BezierCurve.PropertyChanged"/> events.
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
		/// After constructing the element call this function to initialize BezierCurve so that
		///	it fits the element size.
		/// </summary>
		protected override void InitializeCoordinates()
		{
			Size2D elementSize = this.GetDefaultElementSizeToInitializeCoordinates();

			// The default curve is a flat segment from 0 to the width, with its control points at
			// a quarter and three quarters. For example, a width of 100 gives control points at 25
			// and 75 on the zero axis.
			BezierCurve newBezierCurve = new BezierCurve(
				Point2D.Empty,
				new Point2D(elementSize.Width, MeasurementUnit.Empty),
				new Point2D(elementSize.Width / 4d, MeasurementUnit.Empty),
				new Point2D((3d * elementSize.Width) / 4d, MeasurementUnit.Empty));

			this.InternalCurve = newBezierCurve;
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Add point' item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		[Description("Handles the MenuItem Click event for the context menu 'Add point' item.")]
		private void OnContextMenuAddBreakPointItemClicked(object sender, EventArgs e)
		{
			// The stored location is passed as the break point and as both neighbouring control
			// points. The new point therefore starts with zero-length handles of the symmetric
			// type.
			PrimitiveElementFunctionality.BreakCurve(this, this.contextMenuBreakPointLocation, this.contextMenuBreakPointLocation, this.contextMenuBreakPointLocation, BezierCurvesSharedPointType.Symmetric, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu Control point 1 item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		[Description("Handles the MenuItem Click event for the context menu Control point 1 item.")]
		private void OnContextMenuControlPoint1ItemClicked(object sender, EventArgs e)
		{
			this.BezierControlPoint1.SetVisibility(!this.BezierControlPoint1.Visible);
			this.Invalidate();
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu Control point 2 item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		[Description("Handles the MenuItem Click event for the context menu Control point 2 item.")]
		private void OnContextMenuControlPoint2ItemClicked(object sender, EventArgs e)
		{
			this.BezierControlPoint2.SetVisibility(!this.BezierControlPoint2.Visible);
			this.Invalidate();
		}		

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To cardinal curve' item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		[Description("Handles the MenuItem Click event for the context menu 'To cardinal curve' item.")]
		private void OnContextMenuToCardinalCurveClicked(object sender, EventArgs e)
		{
			Guid atomicActionId = Guid.Empty;
			bool deferEvents = false;
			IElementContainer containerElement = this.Container;
			Page page = this.Page;

			// Archive in case this is a multiple selection change
			if (this.ContextMenuObjects.Count > 1)
			{
				atomicActionId = this.DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent(atomicActionId, "Convert to cardinal curves", "Convert a set of Bezier curve elements to cardinal curve elements");
				// Batch conversions run as one atomic action keyed by the host instance id, so
				// they undo as a single step. Events are deferred only for large batches: more
				// than 30 items, or more than 10 that also exceed half of the container's
				// elements. For example, 12 selected out of 20 elements defers, while 12 out of 30
				// does not.
				deferEvents = this.ContextMenuObjects.Count > 30 || ((this.ContextMenuObjects.Count > containerElement.Elements.Count / 2) && this.ContextMenuObjects.Count > 10);
				if (deferEvents)
				{
					containerElement.BeginUpdate(true, false, true);
					page.SelectedElements.DelayCollectionChangedEvent(true, true);
				}
			}

			// The cast in this foreach assumes every context menu object is an ElementBezierCurve.
			// CompleteContextMenu only offers this item when that holds for a multiple selection.
			foreach (ElementBezierCurve elementBezierCurve in this.ContextMenuObjects)
			{
				if (elementBezierCurve.CanBeConverted())
				{
					PrimitiveElementFunctionality.ConvertToCardinalCurve(elementBezierCurve, true);
				}
			}

			// The end calls mirror the start block and must run in reverse order: release the
			// selection event delay first, then end the container update, then close the atomic
			// action.
			if (this.ContextMenuObjects.Count > 1)
			{
				if (deferEvents)
				{
					page.SelectedElements.DelayCollectionChangedEvent(false, true);
					containerElement.EndUpdate(true, false, true);
				}

				ActionUtility.RaiseEndAtomicActionEvent(atomicActionId, false);
			}
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To curve' item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		[Description("Handles the MenuItem Click event for the context menu 'To curve' item.")]
		private void OnContextMenuToCurveClicked(object sender, EventArgs e)
		{
			Guid atomicActionId = Guid.Empty;
			bool deferEvents = false;
			IElementContainer containerElement = this.Container;
			Page page = this.Page;

			// Archive in case this is a multiple selection change
			if (this.ContextMenuObjects.Count > 1)
			{
				atomicActionId = this.DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent(atomicActionId, "Convert to simle Bezier curves", "Convert a set of Bezier curve elements to simple Bezier curve elements");
				deferEvents = this.ContextMenuObjects.Count > 30 || ((this.ContextMenuObjects.Count > containerElement.Elements.Count / 2) && this.ContextMenuObjects.Count > 10);
				if (deferEvents)
				{
					containerElement.BeginUpdate(true, false, true);
					page.SelectedElements.DelayCollectionChangedEvent(true, true);
				}
			}

			foreach (ElementBezierCurve elementBezierCurve in this.ContextMenuObjects)
			{
				if (elementBezierCurve.CanBeConverted())
				{
					PrimitiveElementFunctionality.ConvertToCurve(elementBezierCurve, true);
				}
			}

			if (this.ContextMenuObjects.Count > 1)
			{
				if (deferEvents)
				{
					page.SelectedElements.DelayCollectionChangedEvent(false, true);
					containerElement.EndUpdate(true, false, true);
				}

				ActionUtility.RaiseEndAtomicActionEvent(atomicActionId, false);
			}
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To line' item.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		[Description("Handles the MenuItem Click event for the context menu 'To line' item.")]
		private void OnContextMenuToLineClicked(object sender, EventArgs e)
		{
			Guid atomicActionId = Guid.Empty;
			bool deferEvents = false;
			IElementContainer containerElement = this.Container;
			Page page = this.Page;

			// Archive in case this is a multiple selection change
			if (this.ContextMenuObjects.Count > 1)
			{
				atomicActionId = this.DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent(atomicActionId, "Convert to line elements", "Convert a set of Bezier curve elements to line elements");
				deferEvents = this.ContextMenuObjects.Count > 30 || ((this.ContextMenuObjects.Count > containerElement.Elements.Count / 2) && this.ContextMenuObjects.Count > 10);
				if (deferEvents)
				{
					containerElement.BeginUpdate(true, false, true);
					page.SelectedElements.DelayCollectionChangedEvent(true, true);
				}
			}

			foreach (ElementBezierCurve elementBezierCurve in this.ContextMenuObjects)
			{
				if (elementBezierCurve.CanBeConverted())
				{
					PrimitiveElementFunctionality.ConvertToLine(elementBezierCurve, true);
				}
			}

			if (this.ContextMenuObjects.Count > 1)
			{
				if (deferEvents)
				{
					page.SelectedElements.DelayCollectionChangedEvent(false, true);
					containerElement.EndUpdate(true, false, true);
				}

				ActionUtility.RaiseEndAtomicActionEvent(atomicActionId, false);
			}
		}

		/// <summary>
		/// Called when the an element point receives event (moused entered/left, mouse dragged, etc)
		/// </summary>
		/// <param name="elementPoint"><see cref="ElementPoint"/> the event was invoked on.</param>
		/// <param name="eventType">Specifies the event type.</param>
		/// <param name="e"><see cref="DiagramMouseEventArgs"/></param>
		protected override void OnElementPointMouseEvent(ElementPoint elementPoint, MouseEventType eventType, DiagramMouseEventArgs e)
		{
			if (elementPoint is PlugPoint && eventType == MouseEventType.MouseDown)
			{
				if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
				{
					// Pressing the left or right button on a plug point reveals the matching
					// control point: the start plug point shows control point 1, the end one control
					// point 2.
					if (((PlugPoint)elementPoint).Type == PlugPointType.Start)
					{
						this.BezierControlPoint1.SetVisibility(true);
					}
					else
					{
						this.BezierControlPoint2.SetVisibility(true);
					}

					this.Invalidate();
				}
			}

			base.OnElementPointMouseEvent(elementPoint, eventType, e);
		}

		/// <summary>
		/// Occurs after the <see cref="InternalCurve"/> has changed.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="PropertyChangedEventArgs"/> that contains the event data.</param>
		protected virtual void OnInternalGeometryPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			this.RaiseSizePositionChangedEvent();

			this.RaisePropertyChangedEvent("InternalCurve");
			this.RaisePropertyChangedEvent("InternalGeometry");
		}

		/// <summary>
		/// Occurs before the <see cref="InternalCurve"/> has changed.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="PropertyChangedEventArgs"/> that contains the event data.</param>
		protected virtual void OnInternalGeometryPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			// The order of these changing events is the reverse of the changed events, so
			// listeners see the notifications nested.
			this.RaisePropertyChangingEvent("InternalGeometry");
			this.RaisePropertyChangingEvent("InternalCurve");
			this.RaiseSizePositionChangingEvent();
		}

		/// <summary>
		/// Serializes the data part for the element.
		/// </summary>
		/// <param name="archive"><see cref="StructuredSerializationArchive"/></param>
		[Description("Serializes the data part for the element.")]
		protected override void SerializeData(StructuredSerializationArchive archive)
		{
			base.SerializeData(archive);

			// Version 1.0.0.0
			archive.WriteVersion(1, 0, 0, 0);
			// The write order must match DeserializeData.
			archive.WriteObject(this.curve);
		}

		/// <summary>
		/// Unhooks to the <see cref="BezierCurve.PropertyChanging"/> and <see cref="BezierCurve.PropertyChanged"/> events.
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
		/// Updates Bezier curve control points.
		/// </summary>
		protected virtual void UpdateBezierCurveControlPoints()
		{
			this.UnhookControlPointsEvents();

			bool deferringCollectionEvents = false;
			try
			{
				if (this.InternalCurve != null)
				{
					// Every BezierCurveControlPoint is rebound to the new curve. Collection events
					// are delayed only when at least one is found, so a single notification fires
					// afterwards.
					for (int index = this.ControlPoints.Count - 1; index >= 0; index--)
					{
						if (this.ControlPoints[index] is BezierCurveControlPoint)
						{
							if (!deferringCollectionEvents)
							{
								this.ControlPoints.DelayCollectionChangedEvent(true, true);
								deferringCollectionEvents = true;
							}

							((BezierCurveControlPoint)this.ControlPoints[index]).Geometry = this.InternalCurve;
						}
					}
				}
			}
			finally
			{
				// This runs in the finally block, so a failing rebind still releases the delay and
				// re-hooks the control point events.
				if (deferringCollectionEvents)
				{
					this.ControlPoints.DelayCollectionChangedEvent(false, true);
				}

				this.HookControlPointsEvents();
			}
		}

		#region Properties

		/// <summary>
		/// Gets the Bezier curve control point one
		/// </summary>
		[Browsable(false), Hookable(false), Recordable(false)]
		protected BezierCurveControlPoint BezierControlPoint1
		{
			get
			{
				// Reverse loop to count down to the last control point to multiple object deselect in order to keep the focused point intact
				for (int index = this.ControlPoints.Count - 1; index >= 0; index--)
				{
					if (this.ControlPoints[index] is BezierCurveControlPoint)
					{
						BezierCurveControlPoint controlPoint = (BezierCurveControlPoint)this.ControlPoints[index];
						if (controlPoint.BezierCurveControlPointIndex == 1)
						{
							return controlPoint;
						}
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Returns the Bezier curve control point two
		/// </summary>
		[Browsable(false), Hookable(false), Recordable(false)]
		protected BezierCurveControlPoint BezierControlPoint2
		{
			get
			{
				// Reverse loop to count down to the last control point to multiple object deselect in order to keep the focused point intact
				for (int index = this.ControlPoints.Count - 1; index >= 0; index--)
				{
					if (this.ControlPoints[index] is BezierCurveControlPoint)
					{
						BezierCurveControlPoint controlPoint = (BezierCurveControlPoint)this.ControlPoints[index];
						if (controlPoint.BezierCurveControlPointIndex == 2)
						{
							return controlPoint;
						}
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Gets/sets the first control point of the Bezier curve.
		/// </summary>
		[Hookable(false), Recordable(false), Category("Size and location"), BrowseInCartesianCoordinates(true), Description("First control point of the Bezier curve. The curve doesn't pass through the control point, but it acts as a magnet, pulling the curve in its direction and influencing the way the curve bends.")]
		public Point2D ControlPoint1
		{
			get
			{
				// Control points are stored untransformed. The getter applies the element
				// transform, and the setter inverts it.
				return this.GetTransformedPoint(this.InternalCurve.ControlPoint1);
			}

			set
			{
				this.InternalCurve.ControlPoint1 = this.GetInvertedPoint(value);
			}
		}

		/// <summary>
		/// Gets/sets the second control point of the Bezier curve.
		/// </summary>
		[Hookable(false), Recordable(false), Category("Size and location"), BrowseInCartesianCoordinates(true), Description("Second control point of the Bezier curve. The curve doesn't pass through the control point, but it acts as a magnet, pulling the curve in its direction and influencing the way the curve bends.")]
		public Point2D ControlPoint2
		{
			get
			{
				return this.GetTransformedPoint(this.InternalCurve.ControlPoint2);
			}

			set
			{
				this.InternalCurve.ControlPoint2 = this.GetInvertedPoint(value);
			}
		}

		/// <summary>
		/// Gets/sets the end point of the Bezier curve.
		/// </summary>
		[Category("Size and location"), Description("The coordinates of the end point of the Bezier curve."), Browsable(true)]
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
		/// Gets a value indicating the friendly type name
		/// </summary>
		[Browsable(false)]
		public override string FriendlyTypeName
		{
			get
			{
				string friendlyName = "BezierCurve";
				string superFriendlyName = base.FriendlyTypeName;
				// The base name is used only when it differs from the runtime type name, which
				// lets a more specific friendly name win.
				if (superFriendlyName != this.GetType().Name)
				{
					friendlyName = superFriendlyName;
				}

				return friendlyName;
			}
		}

		/// <summary>
		/// Geometry Bezier curve
		/// </summary>
		[Description("Geometry Bezier curve."), MergableProperty(false), RecordingCollapsible(true), Category("Size and location"), Hookable(true), Recordable(true)]
		protected internal BezierCurve InternalCurve
		{
			get
			{
				return this.curve;
			}

			set
			{
				// Assigning the same instance does nothing. Null is rejected only when it differs
				// from the current curve.
				if (this.curve != value)
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}

					this.RaisePropertyChangingEvent("InternalGeometry");
					this.RaisePropertyChangingEvent("InternalCurve");
					this.RaiseSizePositionChangingEvent();

					// The old curve must be unhooked before the field is replaced, or its events
					// would keep calling into this element and its change notifications would
					// still fire.
					this.UnhookInternalGeometryEvents();

					this.curve = value;
					this.UpdateBezierCurveControlPoints();

					this.HookInternalGeometryEvents();
					this.RaiseSizePositionChangedEvent();

					// The cached scaling geometry belongs to the old curve, so it is cleared to
					// force recalculation.
					this.SavedGeometryForScaling = null;
					this.RaisePropertyChangedEvent("InternalCurve");
					this.RaisePropertyChangedEvent("InternalGeometry");
				}
			}
		}

		/// <summary>
		/// Gets the internal geometry primitive.
		/// </summary>
		[Recordable(false), Browsable(false), Hookable(false)]
		protected override internal IGeometryPrimitive InternalGeometry
		{
			get
			{
				return this.InternalCurve;
			}

			set
			{
				// A geometry that is not a BezierCurve becomes null here, and the InternalCurve
				// setter then throws ArgumentNullException.
				this.InternalCurve = value as BezierCurve;
			}
		}

		/// <summary>
		/// This element is a one-dimensional thing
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
		/// Gets/sets the size of the element.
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
		/// Gets/sets the start point of the Bezier curve.
		/// </summary>
		[Description("The coordinates of the start point of the Bezier curve."), Browsable(true)]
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

		#endregion Properties
	}
}
