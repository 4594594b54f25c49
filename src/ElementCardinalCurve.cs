/*
 * Models an editable open cardinal-spline element that owns one CardinalCurve. Changes to that
 * curve's point list are mirrored into CardinalCurveControlPoint entries in ControlPoints, and the
 * curve's change notifications are re-raised as this element's InternalCurve, InternalGeometry and
 * size/position events. The context menu builder hit-tests the click against control points and
 * curve sections, then stages the hit point, section index and break location in fields. The menu
 * handlers later pass those staged values to PrimitiveElementFunctionality or
 * ConnectorFunctionality. Every path that installs a curve (the constructors that take or create
 * one, deserialization and the InternalCurve setter) hooks the curve's events, and the setter and
 * disposal unhook them first.
 */
namespace IxdaLio.DrariRix
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	using IxdaLio.DrariRix.Actions;
	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.DrariRix.Measurement;
	using IxdaLio.Serialization;

	// Defines an element shaped as a cardinal spline through a set of points with a given tension.
	[Description("Cardinal curve")]
	public class ElementCardinalCurve : PolyPrimitiveElement
	{
		// Context menu data temporary staging.
		private Point2D contextMenuBreakPointLocation;
		/// <summary>
		/// Set only when a right-click hits a control point, and read later by the 'Delete point'
		/// handler; cleared on dispose.
		/// </summary>
		private CardinalCurveControlPoint contextMenuControlPoint;
		/// <summary>
		/// Section index found by HitTestSection when the menu was built, with -1 meaning none has
		/// been staged; the section handlers read it, so the menu must be built before they run.
		/// </summary>
		private int contextMenuSectionIndex;
		
		// Internal geometry data.
		private CardinalCurve curve;
		/// <summary>
		/// Point count captured when the curve announces a Refresh with no element, compared after
		/// the refresh to decide whether control points must be rebuilt.
		/// </summary>
		private int pointsCountBeforeRefresh;	

		#region Construction and finalization

		/// <summary>
		/// Hooks the new curve so that later point additions create control points through
		/// OnInternalGeometryCollectionChanged.
		/// </summary>
		public ElementCardinalCurve()
		{
			contextMenuSectionIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty; 
			curve = new CardinalCurve();
			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Control points are built from the supplied curve before its events are hooked; the curve
		/// is then owned by this element and is disposed in ExecuteDispose.
		/// </summary>
		public ElementCardinalCurve(CardinalCurve cardinalCurve)
		{
			contextMenuSectionIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty; 
			curve = cardinalCurve;
			UpdateCardinalCurveControlPoints();
			HookInternalGeometryEvents();
		}

		// Only for deserialization purposes.
		[Description("Constructor.")]
		protected ElementCardinalCurve(StructuredDeserializationArchive archive) : base(archive)
		{
			// The curve is not assigned here; DeserializeData reads it, syncs control points and
			// hooks its events.
			contextMenuSectionIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty; 
		}

		// <param name="tension">The tension must be non-negative.</param>
		public ElementCardinalCurve(float tension)
		{
			contextMenuSectionIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty; 
			// The tension is held by the curve itself, which the Tension property reads and
			// writes.
			curve = new CardinalCurve(tension);
			HookInternalGeometryEvents();
		}

		#endregion

		#region Overrideable methods
		#region Behavior factory method

		protected override ElementBehavior BuildBehavior()
		{
			// ShowElementAttributes.All overrides whatever selected-state setting the base
			// behavior chose.
			ElementBehavior behavior = base.BuildBehavior();
			// Make this line resizeable.
			behavior.ShowInSelectedState = ShowElementAttributes.All;
			return behavior;
		}

		#endregion
		#region 'Can' methods

		public override bool CanConvertToClosedFigure()
		{
			if (!CanBeConverted())
			{
				return false;
			}
			// Requires at least three points, e.g. a two-point curve cannot be closed even when
			// CanBeConverted is true.
			return InternalCurve.Count > 2;
		}

		public override bool CanConvertToOpenFigure()
		{
			// This element is already open, and ConvertToOpenFigure throws to match this answer.
			return false;
		}

		#endregion

		public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
		{
			base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

			if (context == ContextMenuContext.Element)
			{
				// Captured before anything is inserted, so the trailing separator is added only
				// when the menu already held items from the base class.
				bool appendSeparator = menu.MenuItems.Count > 0;
				// Items are inserted at itemIndex rather than appended, so this element's entries
				// appear at the top of the menu in the order they are added.
				int itemIndex = 0;

				// Point and section editing is offered only when the menu targets a single object.
				if (ContextMenuObjects.Count == 1)
				{
					// The control point hit test works in page coordinates, so the world location
					// is converted first.
					Point2D containerLocation = CoordinateConverter.WorldToPage(this, interactiveLogicalLocation);
				
					// Hit test a point.					
					CardinalCurveControlPoint cardinalCurvePoint = HitTestElementPoint(typeof(CardinalCurveControlPoint), containerLocation, true) as CardinalCurveControlPoint;
				
					if (cardinalCurvePoint != null)
					{
						// Staged for OnContextMenuDeleteControlPointItemClicked, which reads its
						// CardinalCurvePointIndex when the item is clicked.
						contextMenuControlPoint = cardinalCurvePoint;

						MenuItem item = new MenuItem("Delete point", new EventHandler(OnContextMenuDeleteControlPointItemClicked));
						menu.MenuItems.Add(itemIndex, item);
						itemIndex++;
					}
					else 
					{
						// Snaps the click onto the nearest outline location in container
						// coordinates, passes it through GetInvertedPoint and keeps that as the
						// break location, then maps it back with GetTransformedPoint and
						// ContainerToPage for the section hit test, so a click slightly off the
						// curve can still find a section.
						Point2D pt = CoordinateConverter.WorldToContainer(this, interactiveLogicalLocation);
						
						ConvertToClosestLocationOnGeometryOutline(ref pt, GetDefaultHitTestPadSize());
						pt = GetInvertedPoint(pt);
						containerLocation = CoordinateConverter.ContainerToPage(this, GetTransformedPoint(pt));

						// Hit test a section or a point.
						int sectionIndex = HitTestSection(containerLocation, GetDefaultHitTestPadSize());

						if (sectionIndex != -1)
						{
							contextMenuSectionIndex = sectionIndex;
							contextMenuBreakPointLocation = pt;

							MenuItem item = new MenuItem("Add point", new EventHandler(OnContextMenuAddBreakPointItemClicked));
							menu.MenuItems.Add(itemIndex, item);
							itemIndex ++;

							if (CanBeConverted())
							{
								// These entries need at least three points, e.g. a two-point curve
								// offers only 'Add point'.
								if (InternalCurve.Count >= 3)										
								{
									item = new MenuItem("Delete section", new EventHandler(OnContextMenuDeleteSectionItemClicked));
									menu.MenuItems.Add(itemIndex, item);
									itemIndex++;

									menu.MenuItems.Add(itemIndex, new MenuItem("-"));
									itemIndex++;

									item = new MenuItem("Curve section to line", new EventHandler(OnContextMenuCurveSectionToLineItemClicked));
									menu.MenuItems.Add(itemIndex, item);
									itemIndex++;

									item = new MenuItem("Curve section to arc", new EventHandler(OnContextMenuCurveSectionToArcItemClicked));
									menu.MenuItems.Add(itemIndex, item);
									itemIndex++;

									item = new MenuItem("Curve section to Bezier curve", new EventHandler(OnContextMenuCurveSectionToBezierCurveItemClicked));
									menu.MenuItems.Add(itemIndex, item);
									itemIndex++;
								}
							}
						}
					}
				}

				// For a single object the connector entry depends only on this element: it must be
				// convertible and its start and end points must differ.
				bool enableToConnector = this.CanBeConverted() && this.StartPoint != this.EndPoint;
				// With several objects, any object that is not an ElementCardinalCurve disables
				// the entry outright; otherwise it is enabled when this element or at least one
				// other is convertible with distinct end points. OnContextMenuToConnectorClicked
				// casts every object to ElementCardinalCurve, which relies on this check.
				if (ContextMenuObjects.Count > 1)
				{
					foreach (object obj in ContextMenuObjects)
					{
						if (!(obj is ElementCardinalCurve))
						{
							enableToConnector = false;
							break;
						}
						if (!enableToConnector && (obj as ElementCardinalCurve).CanBeConverted() && (obj as ElementCardinalCurve).StartPoint != (obj as ElementCardinalCurve).EndPoint)
						{
							enableToConnector = true;
						}
					}
				}
				if (enableToConnector)
				{
					menu.MenuItems.Add(itemIndex, new MenuItem("-"));
					itemIndex ++;

					MenuItem item = new MenuItem("To connector", new EventHandler(OnContextMenuToConnectorClicked));
					menu.MenuItems.Add(itemIndex, item);
					itemIndex ++;
				}

				// itemIndex above zero means this method inserted something, so the separator
				// lands right after its own items.
				if ((appendSeparator) && (itemIndex > 0))
				{
					menu.MenuItems.Add(itemIndex, new MenuItem("-"));
				}
			}
		}

		public override Element ConvertToClosedFigure()
		{
			Element element = new ElementClosedCardinalCurve(InternalCurve.ToClosedCardinalCurve());
			// The new element's ShowInSelectedState is saved before CopyInternalData and restored
			// after it, so data copied from this open curve does not overwrite the closed
			// element's own setting.
			ShowElementAttributes state = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData(this, element);
			element.Behavior.ShowInSelectedState = state;
			return element;
		}

		public override Element ConvertToOpenFigure()
		{
			throw new NotSupportedException("Conversion to open figure is not supported - element already represents open figure");
		}

		#region Serialization and deserialization methods

		// Overrides DeserializeData method.
		[Description("Deserializes the data part for the element.")]
		protected override void DeserializeData(StructuredDeserializationArchive archive)
		{
			// Call the base class method.
			base.DeserializeData(archive);

			// Read version.
			archive.ReadVersion(
				1, 0, 0, 0);

			// Deserialize specific data.
			curve = archive.ReadObject() as CardinalCurve;

			// Update the control points.
			UpdateCardinalCurveControlPoints();

			// Hook internal curve events.
			HookInternalGeometryEvents();
		}

		#endregion
		#region Rendering

		protected internal override void DrawShape(IRenderEngine engine)
		{
			Rendering.DrawGeometryPrimitive(engine, InternalCurve);
		}

		#endregion
		#region Disposing

		// Disposes object resources.
		protected override void ExecuteDispose()
		{
			// Unhook internal geometry events.
			UnhookInternalGeometryEvents();

			// Delete internal geometry. The internal geometry should never be shared or kept by others.
			if (curve != null)
			{
				// Handlers were detached above, so this element no longer reacts to the curve;
				// nulling the field makes later hook and unhook calls skip it.
				curve.Dispose();
				curve = null;
			}

			// Cleanup context menu data.
			this.contextMenuControlPoint = null;

			// Call the base class method.
			base.ExecuteDispose();
		}

		#endregion
		#region Hit testing methods

		public int HitTestSection(Point2D point)
		{
			// Same search as the overload below with MeasurementUnit.Empty as the pad width; the
			// context menu passes GetDefaultHitTestPadSize() instead.
			return HitTestSection(point, MeasurementUnit.Empty);
		}

		/// <summary>
		/// Returns the index j of the section between points j and j+1 that the point hits, or -1
		/// when the curve is empty or missed. A prefix curve grows one point at a time; once a
		/// prefix is hit, the bounding rectangles of its segments are tested in order and the first
		/// hit wins. Example: with four points and a click between points 1 and 2, the three-point
		/// prefix is the first hit, and the result is 1 unless segment 0's rectangle also contains
		/// the click.
		/// </summary>
		public virtual int HitTestSection(Point2D point, IMeasurementUnit padWidth)
		{
			if (!InternalCurve.IsEmpty)
			{	
				// First test if the point is coming through the complete geometry.
				if (!HitTest(point, padWidth))
				{
					// Early reject against the whole curve, so the per-prefix work only runs for
					// points already on the curve.
					return -1;
				}
				
				// Check convenient case first.
				if (InternalCurve.Count == 2)
				{
					// A two-point curve has a single section, so no narrowing is needed.
					return 0;
				}
				
				// We need to have a temporary cardinal curve in order to hit test only small regions. Otherwise the hit test
				// within closed geometry region is always succedded.
				CardinalCurve clone = new CardinalCurve(InternalCurve.Tension);
				// The prefix copies the element's tension so it is built the same way as the real
				// curve.
				clone.Add(InternalCurve[0]);
				clone.Add(InternalCurve[1]);

				CardinalCurve temporaryGeometry = clone;

				using (temporaryGeometry)
				{
					for (int i = 2; i < InternalCurve.Count; i ++)
					{
						temporaryGeometry.Add(InternalCurve[i]);

						// The prefix is in local coordinates, so it is transformed like the
						// element before hit testing.
						IGeometryPrimitive transformedGeometry = GetTransformedGeometryPrimitive(temporaryGeometry);
						
						int result = -1;
						if (HitTestGeometryPrimitive(transformedGeometry, point, padWidth))
						{
							// A prefix with i+1 points has i segments, indexes 0 to i-1, so j+1
							// never runs past the prefix.
							for (int j = 0; j < i; j ++)
							{
								Point2D startPoint = temporaryGeometry[j];
								Point2D endPoint = temporaryGeometry[j + 1];

								Rectangle2D segmentRectangle = new Rectangle2D(
									startPoint, new Size2D(endPoint.X - startPoint.X, endPoint.Y - startPoint.Y));
								// Normalizing gives a segment that runs right-to-left or
								// bottom-to-top a positive size, e.g. points (10,5) and (4,2)
								// yield origin (4,2) and size 6 by 3.
								segmentRectangle = Rectangle2D.NormalizeRectangle(segmentRectangle);

								IGeometryPrimitive segmentTransformedGeometry = GetTransformedGeometryPrimitive(segmentRectangle);
						
								if (HitTestGeometryPrimitive(segmentTransformedGeometry, point, padWidth))
								{
									result = j;
									break;
								}
							}
						}

						// Only a new object returned by GetTransformedGeometryPrimitive is
						// disposed here; the prefix itself is disposed by the using block.
						if (transformedGeometry is IDisposable && transformedGeometry != temporaryGeometry)
						{
							(transformedGeometry as IDisposable).Dispose();
						}

						if (result != -1)
						{
							return result;
						}
					}
				}
			}
			return -1;
		}
		
		#endregion

		#region Events hooking methods

		/// <summary>
		/// Hook and Unhook use the same four handlers, and a fresh delegate for the same method and
		/// target removes the earlier one because delegates compare by method and target; both skip
		/// a null curve.
		/// </summary>
		private void HookInternalGeometryEvents()
		{
			if (curve != null)
			{
				curve.PropertyChanging += new PropertyChangedEventHandler(OnInternalGeometryPropertyChanging);
				curve.PropertyChanged += new PropertyChangedEventHandler(OnInternalGeometryPropertyChanged);
				curve.CollectionChanging += new CollectionChangeEventHandler(OnInternalGeometryCollectionChanging);
				curve.CollectionChanged += new CollectionChangeEventHandler(OnInternalGeometryCollectionChanged);
			}
		}

		#endregion

		// Common complex operation that must be done on derived class creation.
		protected override void InitializeCoordinates()
		{
			// Get current initialization size of element.
			Size2D elementSizeToInit = GetDefaultElementSizeToInitializeCoordinates();

			// Create control points in a local coordinate system.
			CardinalCurve cardinalCurve = new CardinalCurve();
			// Three points along the x-axis: a default width of 100 gives (0,0), (50,0) and
			// (100,0), and one control point at index 1 once the setter syncs.
			cardinalCurve.Add(Point2D.Empty);
			cardinalCurve.Add(new Point2D(elementSizeToInit.Width / 2, MeasurementUnit.Empty));
			cardinalCurve.Add(new Point2D(elementSizeToInit.Width, MeasurementUnit.Empty));

			// Assigning through the property rather than the field raises change events, syncs
			// control points, hooks the curve and hands any previous curve to DisposableObjects.
			this.InternalCurve = cardinalCurve;
		}

		[Description("Handles the MenuItem Click event for the context menu 'Add point' item.")]
		private void OnContextMenuAddBreakPointItemClicked(object sender, System.EventArgs e)
		{
			// Uses the section index and break location staged when the menu was built.
			PrimitiveElementFunctionality.BreakSection(this, contextMenuSectionIndex, contextMenuBreakPointLocation, true);
		}

		[Description("Handles the MenuItem Click event for the context menu 'Curve section to arc' item.")]
		private void OnContextMenuCurveSectionToArcItemClicked(object sender, System.EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToCircularArc(this, contextMenuSectionIndex, true);
		}

		[Description("Handles the MenuItem Click event for the context menu 'Curve section to Bezier curve' item.")]
		private void OnContextMenuCurveSectionToBezierCurveItemClicked(object sender, System.EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToBezierCurve(this, contextMenuSectionIndex, true);
		}

		[Description("Handles the MenuItem Click event for the context menu 'Curve section to line' item.")]
		private void OnContextMenuCurveSectionToLineItemClicked(object sender, System.EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToLine(this, contextMenuSectionIndex, true);
		}

		[Description("Handles the MenuItem Click event for the context menu 'Delete point' item.")]
		private void OnContextMenuDeleteControlPointItemClicked(object sender, System.EventArgs e)
		{
			// This item is added only in the branch that also sets contextMenuControlPoint.
			PrimitiveElementFunctionality.DeletePoint(this, contextMenuControlPoint.CardinalCurvePointIndex, true);
		}

		[Description("Handles the MenuItem Click event for the context menu 'Delete section' item.")]
		private void OnContextMenuDeleteSectionItemClicked(object sender, System.EventArgs e)
		{
			PrimitiveElementFunctionality.DeleteSection(this, contextMenuSectionIndex, true);
		}

		[Description("Handles the MenuItem Click event for the context menu 'To connector' item.")]
		private void OnContextMenuToConnectorClicked(object sender, System.EventArgs e)
		{
			// A single element keeps Guid.Empty and no event delay, and is converted without an
			// atomic action wrapper.
			Guid newActionId = Guid.Empty;
			bool temporaryDelayCollectionChanged = false;
			IElementContainer container = Container;
			Page page = this.Page;

			if (ContextMenuObjects.Count > 1)
			{
				newActionId = DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent(newActionId, "Convert to cardinal curve connectors", "Convert a set of cardinal curve elements to connectors");

				// Events are delayed for more than 30 objects, or for more than 10 objects that
				// also exceed half the container's elements; e.g. 12 of 20 elements delays, 12 of
				// 30 does not.
				temporaryDelayCollectionChanged = (ContextMenuObjects.Count > 30) || ((ContextMenuObjects.Count > container.Elements.Count / 2) && (ContextMenuObjects.Count > 10));
				if (temporaryDelayCollectionChanged)
				{
					container.BeginUpdate(true, false, true);
					page.SelectedElements.DelayCollectionChangedEvent(true, true);
				}
			}
		
			// Elements that are not convertible or whose start and end points coincide are
			// skipped, matching the menu enablement test.
			foreach (ElementCardinalCurve element in ContextMenuObjects)
			{
				if (element.CanBeConverted() && element.StartPoint != element.EndPoint)
				{
					ConnectorFunctionality.ConvertToCardinalCurveConnector(element, true);
				}
			}

			if (ContextMenuObjects.Count > 1)
			{
				// Delayed events are released in reverse order of setup before the atomic action
				// ends.
				if (temporaryDelayCollectionChanged)
				{
					page.SelectedElements.DelayCollectionChangedEvent(false, true);
					container.EndUpdate(true, false, true);
				}
				ActionUtility.RaiseEndAtomicActionEvent(newActionId, false);
			}
		}

		// Handles the InternalGeometry collection changed event.
		protected virtual void OnInternalGeometryCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			// While deserializing, control points are left alone because DeserializeData rebuilds
			// them after reading the curve; change events are still raised below.
			if (!Deserializing)
			{
				switch (e.Action)
				{		
					case CollectionChangeAction.Add :
					{			
						// Every Add is treated as an append: the former last point, now at Count -
						// 2, becomes interior and gets a control point, e.g. going from 3 to 4
						// points adds one for index 2. Nothing is added while there are two or
						// fewer points.
						if (InternalCurve.Count > 2)
						{
							ControlPoints.Add(new CardinalCurveControlPoint(InternalCurve, InternalCurve.Count - 2));
						}
						break;
					}
					case CollectionChangeAction.Remove :
					{			
						// After a removal the point at Count - 1 is now the last one, so its
						// control point is dropped; the scan stops at the first match from the
						// end.
						for (int i = ControlPoints.Count - 1; i >= 0; i--)
						{
							if (ControlPoints[i] is CardinalCurveControlPoint)
							{
								CardinalCurveControlPoint cardinalCurveControlPoint = (CardinalCurveControlPoint) ControlPoints[i];
								if (cardinalCurveControlPoint.CardinalCurvePointIndex == InternalCurve.Count - 1)
								{
									ControlPoints.Remove(cardinalCurveControlPoint);
									break;
								}
							}
						}			
						break;
					}
					case CollectionChangeAction.Refresh :
					{
						// If internal geometry is reset/refreshed without a related event (for example, 
						// by setting internal geometry to an empty geometry) then synchronize control points.
						if ((e.Element == null) && (pointsCountBeforeRefresh != InternalCurve.Count))
						{
							UpdateCardinalCurveControlPoints();
						}
						break;
					}
					default : 
					{
						// Other actions throw before any change events are raised below.
						throw new NotSupportedException(string.Format(
							"Support for CollectionChangeAction.{0} is not implemented", e.Action));
					}
				}
			}

			// Raised after control points are synced, so listeners see the element with its
			// control points already matching the curve.
			RaiseSizePositionChangedEvent();
			RaisePropertyChangedEvent("InternalCurve");
			RaisePropertyChangedEvent("InternalGeometry");
		}

		// Handles the InternalGeometry collection changing event.
		protected virtual void OnInternalGeometryCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			// These changing events fire before the curve changes and pair with the changed events
			// raised in OnInternalGeometryCollectionChanged.
			RaisePropertyChangingEvent("InternalGeometry");
			RaisePropertyChangingEvent("InternalCurve");

			// If internal geometry is reset/refreshed without a related event (for example, 
			// by setting internal geometry to an empty geometry) then synchronize control points.
			if (!Deserializing && e.Action == CollectionChangeAction.Refresh && e.Element == null)			
			{
				pointsCountBeforeRefresh = InternalCurve.Count;
			}

			RaiseSizePositionChangingEvent();
		}

		// Handles the InternalGeometry property changed event.
		protected virtual void OnInternalGeometryPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaiseSizePositionChangedEvent();
			RaisePropertyChangedEvent("InternalCurve");
			RaisePropertyChangedEvent("InternalGeometry");
		}

		// Handles the InternalGeometry property changing event.
		protected virtual void OnInternalGeometryPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangingEvent("InternalGeometry");
			RaisePropertyChangingEvent("InternalCurve");
			RaiseSizePositionChangingEvent();
		}

		#region Serialization and deserialization methods

		// Overrides SerializeData method.
		[Description("Serializes the data part for the element.")]
		protected override void SerializeData(StructuredSerializationArchive archive)
		{
			base.SerializeData(archive);

			// Serialize data.
			archive.WriteVersion(1, 0, 0, 0);
			archive.WriteObject(curve);
		}

		#endregion

		#region Events unhooking methods

		private void UnhookInternalGeometryEvents()
		{
			if (curve != null)
			{
				curve.PropertyChanging -= new PropertyChangedEventHandler(OnInternalGeometryPropertyChanging);
				curve.PropertyChanged -= new PropertyChangedEventHandler(OnInternalGeometryPropertyChanged);
				curve.CollectionChanging -= new CollectionChangeEventHandler(OnInternalGeometryCollectionChanging);
				curve.CollectionChanged -= new CollectionChangeEventHandler(OnInternalGeometryCollectionChanged);
			}
		}

		#endregion

		// Synchronizes the control points list with internal spline geometry data.
		protected virtual void UpdateCardinalCurveControlPoints()
		{
			// Control point events are unhooked during the sync and hooked again in finally, even
			// if a step throws; collection change events are delayed only once something actually
			// changes and are released in finally.
			UnhookControlPointsEvents();
			
			bool temporaryDelayCollectionChanged = false;
			try
			{
				// Highest index still covered; starting at 0 means the adding loop begins at index
				// 1, so index 0 and the last index never get a control point here.
				int maxCardinalCurvePointIndex = 0;

				// Remove excessive control polygon points.	
				for (int i = ControlPoints.Count - 1; i >= 0; i--)
				{
					if (ControlPoints[i] is CardinalCurveControlPoint)
					{
						CardinalCurveControlPoint cardinalCurvePoint = (CardinalCurveControlPoint) ControlPoints[i];
						// Control points at or beyond the last index, or all of them when there is
						// no curve, are removed; e.g. shrinking from 5 to 3 points removes those
						// for indexes 2 and 3 and keeps index 1.
						if (InternalCurve == null || cardinalCurvePoint.CardinalCurvePointIndex >= InternalCurve.Count - 1)
						{		
							if (!temporaryDelayCollectionChanged)
							{
								ControlPoints.DelayCollectionChangedEvent(true, true);
								temporaryDelayCollectionChanged = true;
							}

							ControlPoints.RemoveAt(i);
						}
						else
						{
							// If control point geometry does not correspond to geometry.
							if (cardinalCurvePoint.Geometry != InternalCurve)
							{				
								// A kept control point still pointing at a replaced curve is moved
								// to the current one with its index unchanged.
								if (!temporaryDelayCollectionChanged)
								{
									ControlPoints.DelayCollectionChangedEvent(true, true);
									temporaryDelayCollectionChanged = true;
								}
								
								// Update it.
								cardinalCurvePoint.Geometry = InternalCurve;
							}
							
							if (maxCardinalCurvePointIndex < cardinalCurvePoint.CardinalCurvePointIndex)
							{
								maxCardinalCurvePointIndex = cardinalCurvePoint.CardinalCurvePointIndex;
							}
						}
					}
				}

				if (InternalCurve != null)
				{
					// Adds the indexes above the highest kept one up to Count - 2; e.g. 5 points
					// with none kept adds indexes 1, 2 and 3.
					for (int i = maxCardinalCurvePointIndex + 1; i < InternalCurve.Count - 1; i++)
					{
						if (!temporaryDelayCollectionChanged)
						{
							ControlPoints.DelayCollectionChangedEvent(true, true);
							temporaryDelayCollectionChanged = true;
						}

						ControlPoints.Add(new CardinalCurveControlPoint(InternalCurve, i));
					}
				}
			}
			finally 
			{
				if (temporaryDelayCollectionChanged)
				{
					ControlPoints.DelayCollectionChangedEvent(false, true);
				}

				HookControlPointsEvents();
			}
		}

		#endregion

		
		// Gets the user friendly type name.
		[Browsable(false)]
		public override string FriendlyTypeName
		{
			get
			{
				// Returns "CardinalCurve" unless the base reports a name different from the
				// runtime type name, in which case that name is used.
				string friendlyTypeName = "CardinalCurve";
				string typeName = base.FriendlyTypeName;
				if (typeName != GetType().Name)
				{
					friendlyTypeName = typeName;
				}
				return friendlyTypeName;
			}
		}

		// Gets/sets geometry cardinal curve.
		[Category("Size and location")]
		[RecordingCollapsible(true)]
		[MergableProperty(false)]
		[Description("Geometry cardinal curve.")]
		[Hookable(true)]
		[Recordable(true)]
		protected internal CardinalCurve InternalCurve
		{
			get
			{
				return curve;
			}
			set
			{
				// Note: This can cause reentry - then internal geometry is Empty 
				//       (since it is not assigned deserialized value yet).
				if (curve != value)
				{	
					// The null check sits inside the inequality test, so assigning null while the
					// field is already null does nothing instead of throwing.
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}

					RaisePropertyChangingEvent("InternalGeometry");
					RaisePropertyChangingEvent("InternalCurve");
					RaiseSizePositionChangingEvent();
	
					// The old curve's handlers are removed before the swap, control points are
					// retargeted to the new curve, and only then is the new curve hooked.
					UnhookInternalGeometryEvents();
					CardinalCurve oldCurve = curve;
					curve = value;
					UpdateCardinalCurveControlPoints();
					HookInternalGeometryEvents();				

					// Never allow two elements to share the same geometry.
					if (oldCurve != null)
					{
						// The old curve is not disposed here but handed to DisposableObjects,
						// registered under Root when there is no ProxyOwner and under this element
						// otherwise.
						DisposableObjects.AddDisposableObject(
							(ProxyOwner == null) ? Root : (object) this, oldCurve, false);
					}
					
					// Discard previous aspect-ratio-related values. 
					SavedGeometryForScaling = null;

					RaiseSizePositionChangedEvent();
					RaisePropertyChangedEvent("InternalCurve");
					RaisePropertyChangedEvent("InternalGeometry");
				}
			}
		}

		// Gets/sets geometry element (polyprimitive, polygon,...) of the element.
		[Recordable(false)]
		[Hookable(false)]
		[Browsable(false)]
		protected internal override IGeometryPrimitive InternalGeometry
		{
			get
			{
				return InternalCurve;
			}
			set
			{
				// A geometry of another type becomes null through the cast, which the
				// InternalCurve setter rejects with ArgumentNullException while a curve is set.
				InternalCurve = value as CardinalCurve;
			}
		}

		// Gets the shape type - hints to derived element shape type.
		[Browsable(false)]
		public override ElementShapeType ShapeType
		{
			get
			{
				return ElementShapeType.OneDimensional;
			}
		}

		// Gets/sets the cardinal curve tension.
		[Category("Size and location")]
		[Hookable(false)]
		[Recordable(true)]
		[Description("Cardinal curve tension value, which must be equal to or larger than 0. A tension of 0 corresponds to infinite physical tension, forcing the curve to take the shortest route between points (e.g. a straight line). A tension of 1 corresponds to no physical tension, allowing the spline to take the path of least total bend. With tension values greater than 1, the curve behaves like a compressed spring, and is pushed to take a longer path.")]
		public float Tension
		{
			get
			{
				// The value lives on the internal curve, so replacing InternalCurve also replaces
				// the tension with the new curve's.
				return InternalCurve.Tension;
			}
			set
			{
				InternalCurve.Tension = value;
			}
		}
	}
}
