using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix {
	/// <summary>
	/// Summary description for ElementClosedCardinalCurve.
	/// </summary>
	[Description("Closed cardinal curve")]
	public class ElementClosedCardinalCurve: PolyPrimitiveElement,
		ITraversableHierarchicalObject, IHierarchicalObject, ICloneable {
		private Point2D contextMenuBreakPointLocation;
		private ClosedCardinalCurveControlPoint contextMenuControlPoint;
		private int contextMenuSectionIndex;
		private ClosedCardinalCurve curve;
		private int pointsCountBeforeRefresh;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ElementClosedCardinalCurve() {
			contextMenuSectionIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty;
			curve = new ClosedCardinalCurve();
			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ElementClosedCardinalCurve(ClosedCardinalCurve closedCardinalCurve) {
			contextMenuSectionIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty;
			curve = closedCardinalCurve;
			UpdateCardinalCurveControlPoints();
			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected ElementClosedCardinalCurve(StructuredDeserializationArchive archive): base(archive) {
			contextMenuSectionIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="tension">Tension value.</param>
		public ElementClosedCardinalCurve(float tension) {
			contextMenuSectionIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty;
			curve = new ClosedCardinalCurve(tension);
			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Checks whether the cardinal curve can be converted to closed figure (always false).
		/// </summary>
		/// <returns>True if the cardinal curve can be converted to closed figure; otherwise false.
		/// </returns>
		public override bool CanConvertToClosedFigure() {
			return false;
		}

		/// <summary>
		/// Checks whether the cardinal curve can be converted to open figure.
		/// </summary>
		/// <returns>True if the cardinal curve can be converted to open figure; 
		/// otherwise false.</returns>
		public override bool CanConvertToOpenFigure() {
			if (!CanBeConverted()) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Completes and displays context menu if it is needed.
		/// </summary>
		/// <param name="activeObjects">Active objects for which context menu is displayed.</param>
		/// <param name="context">Context menu context.</param>
		/// <param name="interactiveLogicalLocation">Context menu invocation logical location.
		/// </param>
		/// <param name="menu">Context menu.</param>
		public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context,
			Point2D interactiveLogicalLocation, ContextMenu menu) {
			base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);
			if (context == ContextMenuContext.Element) {
				bool addSeparatorBefore = (menu.MenuItems.Count > 0);
				int itemPosition = 0;
				if (ContextMenuObjects.Count == 1) {
					Point2D pageLocation = CoordinateConverter.WorldToPage(this, interactiveLogicalLocation);
					ClosedCardinalCurveControlPoint controlPoint = HitTestElementPoint(
						typeof(ClosedCardinalCurveControlPoint), pageLocation, true) as
						ClosedCardinalCurveControlPoint;
					if (controlPoint != null) {
						contextMenuControlPoint = controlPoint;
						MenuItem item = new MenuItem("Delete point", OnContextMenuDeleteControlPointItemClicked);
						menu.MenuItems.Add(itemPosition, item);
						itemPosition++;
					}
					else {
						// The click is snapped to the nearest outline point and mapped back
						// through the inverse transform, so the new point added later lies on the
						// curve in untransformed container coordinates.
						Point2D containerLocation = CoordinateConverter.WorldToContainer(this, interactiveLogicalLocation);
						ConvertToClosestLocationOnGeometryOutline(ref containerLocation,
							GetDefaultHitTestPadSize());
						containerLocation = GetInvertedPoint(containerLocation);
						pageLocation = CoordinateConverter.ContainerToPage(this, GetTransformedPoint(containerLocation));
						// Section index and break location are stored in fields because the menu
						// handlers run later and read them from there.
						int sectionIndex = HitTestSection(pageLocation, GetDefaultHitTestPadSize());
						if (sectionIndex != -1) {
							contextMenuSectionIndex = sectionIndex;
							contextMenuBreakPointLocation = containerLocation;
							MenuItem item = new MenuItem("Add point", OnContextMenuAddBreakPointItemClicked);
							menu.MenuItems.Add(itemPosition, item);
							itemPosition++;

							if (CanBeConverted()) {
								// Deleting a section is offered only while at least three points
								// remain.
								if (InternalCurve.Count >= 3) {
									item = new MenuItem("Delete section", OnContextMenuDeleteSectionItemClicked);
									menu.MenuItems.Add(itemPosition, item);
									itemPosition++;
								}

								menu.MenuItems.Add(itemPosition, new MenuItem("-"));
								itemPosition++;
								item = new MenuItem("Curve section to line", OnContextMenuCurveSectionToLineItemClicked);
								menu.MenuItems.Add(itemPosition, item);
								itemPosition++;

								item = new MenuItem("Curve section to arc", OnContextMenuCurveSectionToArcItemClicked);
								menu.MenuItems.Add(itemPosition, item);
								itemPosition++;

								item = new MenuItem("Curve section to Bezier curve", OnContextMenuCurveSectionToBezierCurveItemClicked);
								menu.MenuItems.Add(itemPosition, item);
								itemPosition++;
							}
						}
					}
				}

				// A separator is added after these items only if the base menu already had items
				// and this method inserted at least one.
				if (addSeparatorBefore && itemPosition > 0) {
					menu.MenuItems.Add(itemPosition, new MenuItem("-"));
				}
			}
		}

		/// <summary>
		/// Converts element to closed figure element (not supported in this case).
		/// </summary>
		/// <returns>Created element.</returns>
		public override Element ConvertToClosedFigure() {
			throw new NotSupportedException("Conversion to closed figure is not supported - element " +
				"already represents closed figure");
		}

		/// <summary>
		/// Converts element to open figure element.
		/// </summary>
		/// <returns>Created element.</returns>
		public override Element ConvertToOpenFigure() {
			// The new open curve is built from this curve's points and tension.
			Element newElement = new ElementCardinalCurve(InternalCurve.ToCardinalCurve());
			// CopyInternalData would overwrite the selected-state attributes of the new element,
			// so they are saved before and put back after.
			ShowElementAttributes previousShowAttributes = newElement.Behavior.ShowInSelectedState;
			Element.CopyInternalData(this, newElement);
			// Restore selected state attributes.
			newElement.Behavior.ShowInSelectedState = previousShowAttributes;
			return newElement;
		}

		/// <summary>
		/// Deserializes the data part for the element.
		/// </summary>
		[Description("Deserializes the data part for the element.")]
		protected override void DeserializeData(StructuredDeserializationArchive archive) {
			base.DeserializeData(archive);
			archive.ReadVersion(1, 0, 0, 0);
			// The curve is read after the base data and version, matching the write order in
			// SerializeData.
			curve = archive.ReadObject() as ClosedCardinalCurve;
			UpdateCardinalCurveControlPoints();
			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Draws element shape on the rendering engine.
		/// </summary>
		/// <param name="engine">Rendering engine.</param>
		protected internal override void DrawShape(IRenderEngine engine) {
			// Filled before the outline is drawn so the fill does not cover the outline.
			Rendering.FillGeometryPrimitive(engine, InternalCurve);
			Rendering.DrawGeometryPrimitive(engine, InternalCurve);
		}

		/// <summary>
		/// Executes the releasing of the unmanaged resources used by the disposable object.
		/// </summary>
		protected override void ExecuteDispose() {
			// Events are unhooked before disposing the curve so no handler runs on a disposed
			// curve.
			UnhookInternalGeometryEvents();
			if (curve != null) {
				curve.Dispose();
				curve = null;
			}

			contextMenuControlPoint = null;
			base.ExecuteDispose();
		}

		/// <summary>
		/// Hit test selectable point within the element sections.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <returns>Index of the section if hit test succeeds; otherwise -1.</returns>
		public int HitTestSection(Point2D point) {
			return HitTestSection(point, MeasurementUnit.Empty);
		}

		/// <summary>
		/// Hit test selectable point within the element sections.
		/// </summary>
		/// <param name="point">Point.</param>
		/// <param name="padWidth">Width of hit test region.</param>
		/// <returns>Index of the section if hit test succeeds; otherwise -1.</returns>
		public virtual int HitTestSection(Point2D point, IMeasurementUnit padWidth) {
			if (!InternalCurve.IsEmpty) {
				// Sections are tested by growing an open curve one point at a time from the first
				// two points, so the earliest section hit is found first. This needs at least two
				// points; the IsEmpty check alone does not ensure that.
				Point2DCollection closedCardinalCurveContains = new CardinalCurve(InternalCurve.Tension);
				closedCardinalCurveContains.Add(InternalCurve[0]);
				closedCardinalCurveContains.Add(InternalCurve[1]);
				for (int i = 2; i <= InternalCurve.Count; i++) {
					// On the last pass the open curve is replaced by its closed form, which adds
					// the closing section from the last point back to point 0; the open curve is
					// then disposed.
					if (i == InternalCurve.Count) {
						CardinalCurve curveIncludeEnd =
							closedCardinalCurveContains as CardinalCurve;
						closedCardinalCurveContains =
							(closedCardinalCurveContains as CardinalCurve).ToClosedCardinalCurve();
						curveIncludeEnd.Dispose();
					}
					else {
						closedCardinalCurveContains.Add(InternalCurve[i]);
					}

					IGeometryPrimitive mappedClosedCardinalCurve = GetTransformedGeometryPrimitive(
						closedCardinalCurveContains as IGeometryPrimitive);
					int sectionIndex = -1;
					if (HitTestGeometryPrimitive(mappedClosedCardinalCurve, point, padWidth)) {
						// Once the partial curve is hit, each section's bounding rectangle between
						// its end points narrows down which section holds the point. For the last
						// index of the collection the end wraps to point 0.
						for (int j = 0; j < i; j++) {
							Point2D locationFirstSection = closedCardinalCurveContains[j];
							Point2D locationEndSection = Point2D.Empty;
							if (j == (closedCardinalCurveContains.Count - 1)) {
								locationEndSection = closedCardinalCurveContains[0];
							}
							else {
								locationEndSection = closedCardinalCurveContains[j + 1];
							}

							Rectangle2D rectSectionContains = new Rectangle2D(locationFirstSection,
								new Size2D(locationEndSection.X - locationFirstSection.X,
								locationEndSection.Y - locationFirstSection.Y));
							// Normalizing keeps the width and height non-negative when the second
							// point lies left of or above the first.
							rectSectionContains = Rectangle2D.NormalizeRectangle(rectSectionContains);

							IGeometryPrimitive mappedRect = GetTransformedGeometryPrimitive(rectSectionContains);
							if (HitTestGeometryPrimitive(mappedRect, point, padWidth)) {
								sectionIndex = j;
								break;
							}
						}
					}

					// The transformed primitive is disposed only when it is a new object; if no
					// transform produced a copy it is the working curve, which is disposed
					// separately.
					if ((mappedClosedCardinalCurve is IDisposable) && (mappedClosedCardinalCurve != closedCardinalCurveContains)) {
						(mappedClosedCardinalCurve as IDisposable).Dispose();
					}

					if (sectionIndex != -1) {
						closedCardinalCurveContains.Dispose();
						return sectionIndex;
					}
				}

				closedCardinalCurveContains.Dispose();
			}

			return -1;
		}

		/// <summary>
		/// Hooks the events related to the internal geometry.
		/// </summary>
		private void HookInternalGeometryEvents() {
			// Subscriptions are made only when a curve is present; the deserialization constructor
			// leaves curve null, so DeserializeData hooks after reading the curve.
			if (curve != null) {
				curve.PropertyChanging += OnInternalGeometryPropertyChanging;
				curve.PropertyChanged += OnInternalGeometryPropertyChanged;
				curve.CollectionChanging += OnInternalGeometryCollectionChanging;
				curve.CollectionChanged += OnInternalGeometryCollectionChanged;
			}
		}

		/// <summary>
		/// Checks whether the internal geometry can be initialized.
		/// </summary>
		/// <returns>True if the internal geometry can be initialized; otherwise false.</returns>
		protected override bool NeedInitializeCoordinates() {
			return false;
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Add point' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Add point' item.")]
		private void OnContextMenuAddBreakPointItemClicked(object sender, System.EventArgs e) {
			PrimitiveElementFunctionality.BreakSection(this, contextMenuSectionIndex, contextMenuBreakPointLocation, 
				true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Curve section to arc' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Curve section to arc' item.")]
		private void OnContextMenuCurveSectionToArcItemClicked(object sender, System.EventArgs e) {
			PrimitiveElementFunctionality.ConvertToCircularArc(this, contextMenuSectionIndex, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Curve section to Bezier curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Curve section to Bezier curve' item.")]
		private void OnContextMenuCurveSectionToBezierCurveItemClicked(object sender, System.EventArgs e) {
			PrimitiveElementFunctionality.ConvertToBezierCurve(this, contextMenuSectionIndex, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Curve section to line' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Curve section to line' item.")]
		private void OnContextMenuCurveSectionToLineItemClicked(object sender, System.EventArgs e) {
			PrimitiveElementFunctionality.ConvertToLine(this, contextMenuSectionIndex, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Delete point' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Delete point' item.")]
		private void OnContextMenuDeleteControlPointItemClicked(object sender, System.EventArgs e) {
			PrimitiveElementFunctionality.DeletePoint(this, contextMenuControlPoint.CardinalCurvePointIndex, 
				true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Delete section' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Delete section' item.")]
		private void OnContextMenuDeleteSectionItemClicked(object sender, System.EventArgs e) {
			PrimitiveElementFunctionality.DeleteSection(this, contextMenuSectionIndex, true);
		}

		/// <summary>
		/// Handles internal geometry collection changed event.
		/// </summary>
		protected virtual void OnInternalGeometryCollectionChanged(object sender, CollectionChangeEventArgs e) {
			if (!Deserializing) {
				switch (e.Action) {
					case CollectionChangeAction.Add: {
							// A new point is appended at the end, so its handle gets index Count -
							// 1.
							if (InternalCurve.Count > 0) {
								ControlPoints.Add(new ClosedCardinalCurveControlPoint(InternalCurve,
									InternalCurve.Count - 1));
							}

							break;
						}

					case CollectionChangeAction.Remove: {
							for (int controlPointIndex = ControlPoints.Count - 1; controlPointIndex >= 0; 
								controlPointIndex--) {
								if (ControlPoints[controlPointIndex] is ClosedCardinalCurveControlPoint) {
									ClosedCardinalCurveControlPoint controlPoint =
									(ClosedCardinalCurveControlPoint)ControlPoints[controlPointIndex];
									// After a removal the last valid index is Count - 1, so the
									// handle whose index equals the new Count is the single one
									// left over; the loop stops after removing it.
									if (controlPoint.CardinalCurvePointIndex == InternalCurve.Count) {
										// Track down all the control points to remove.
										ControlPoints.Remove(controlPoint);
										break;
									}
								}
							}

							break;
						}

					case CollectionChangeAction.Refresh: {
							if (e.Element == null) {
								// See if any points were added or removed from the collection before and 
								// after refresh.
								if (pointsCountBeforeRefresh != InternalCurve.Count) {
									// If so, something may have happened to the internal points collection, thus the curve 
									// handle points have to be updated.
									UpdateCardinalCurveControlPoints();
								}
							}

							break;
						}

					// Any other action throws, so the change notifications below are not raised
					// for it.
					default: {
							throw new NotSupportedException(string.Format("Support for " +
								"CollectionChangeAction.{0} is not implemented", e.Action));
						}
				}
			}

			// These notifications are raised even while deserializing, when handle maintenance is
			// skipped.
			RaiseSizePositionChangedEvent();
			RaisePropertyChangedEvent("InternalCurve");
			RaisePropertyChangedEvent("InternalGeometry");
		}

		/// <summary>
		/// Handles internal geometry collection changing event.
		/// </summary>
		protected virtual void OnInternalGeometryCollectionChanging(object sender,
			CollectionChangeEventArgs e) {
			RaisePropertyChangingEvent("InternalGeometry");
			RaisePropertyChangingEvent("InternalCurve");
			if (!Deserializing && (e.Action == CollectionChangeAction.Refresh) &&
				(e.Element == null)) {
				// Saved only for a whole-collection refresh outside deserialization, for
				// comparison in the Changed handler.
				pointsCountBeforeRefresh = InternalCurve.Count;
			}

			RaiseSizePositionChangingEvent();
		}

		/// <summary>
		/// Handles internal geometry property changed event.
		/// </summary>
		protected virtual void OnInternalGeometryPropertyChanged(object sender, PropertyChangedEventArgs e) {
			RaiseSizePositionChangedEvent();
			RaisePropertyChangedEvent("InternalCurve");
			RaisePropertyChangedEvent("InternalGeometry");
		}

		/// <summary>
		/// Handles internal geometry property changing event.
		/// </summary>
		protected virtual void OnInternalGeometryPropertyChanging(object sender, PropertyChangedEventArgs e) {
			RaisePropertyChangingEvent("InternalGeometry");
			RaisePropertyChangingEvent("InternalCurve");
			RaiseSizePositionChangingEvent();
		}

		/// <summary>
		/// Serializes the data part for the element.
		/// </summary>
		[Description("Serializes the data part for the element.")]
		protected override void SerializeData(StructuredSerializationArchive archive) {
			base.SerializeData(archive);
			archive.WriteVersion(1, 0, 0, 0);
			archive.WriteObject(curve);
		}

		/// <summary>
		/// Unhooks the events related to the internal geometry.
		/// </summary>
		private void UnhookInternalGeometryEvents() {
			if (curve != null) {
				curve.PropertyChanging -= OnInternalGeometryPropertyChanging;
				curve.PropertyChanged -= OnInternalGeometryPropertyChanged;
				curve.CollectionChanging -= OnInternalGeometryCollectionChanging;
				curve.CollectionChanged -= OnInternalGeometryCollectionChanged;
			}
		}

		/// <summary>
		/// Updates cardinal curve control points collection.
		/// </summary>
		protected virtual void UpdateCardinalCurveControlPoints() {
			UnhookControlPointsEvents();
			bool eventHandlingSuspended = false;
			try {
				int lastCurvePointIndex = -1;
				// Update locations for existing control points and remove control points which are out
				// of range.
				for (int i = ControlPoints.Count - 1; i >= 0; i--) {
					if (ControlPoints[i] is ClosedCardinalCurveControlPoint) {
						ClosedCardinalCurveControlPoint pointHandlePoint =
							(ClosedCardinalCurveControlPoint)ControlPoints[i];
						// Iterates from the end so RemoveAt does not shift indexes still to be
						// visited. A handle is dropped when its point index is at or past the
						// curve count, or when there is no curve at all.
						if ((InternalCurve == null) || (pointHandlePoint.CardinalCurvePointIndex >= InternalCurve.Count)) {
							// Suspend nested collection change events - they are insgnificant in 
							// this case.
							if (!eventHandlingSuspended) {
								// The first change turns on delayed collection events, and the
								// finally block turns them off once, so listeners see one
								// notification for the whole batch instead of one per handle.
								ControlPoints.DelayCollectionChangedEvent(true, true);
								eventHandlingSuspended = true;
							}

							ControlPoints.RemoveAt(i);
						}
						else {
							if (pointHandlePoint.Geometry != InternalCurve) {
								// Suspend nested collection change events - they are insgnificant in 
								// this case.
								if (!eventHandlingSuspended) {
									ControlPoints.DelayCollectionChangedEvent(true, true);
									eventHandlingSuspended = true;
								}

								pointHandlePoint.Geometry = InternalCurve;
							}

							// Tracks the highest point index that still has a handle; the loop
							// below adds handles only above it. This assumes surviving handles
							// cover indexes 0..last without gaps.
							if (lastCurvePointIndex < pointHandlePoint.CardinalCurvePointIndex) {
								lastCurvePointIndex = pointHandlePoint.CardinalCurvePointIndex;
							}
						}
					}
				}

				// Add control points for the remaining cardinal curve points.
				if (InternalCurve != null) {
					// Example: with handles for points 0..2 and a curve of 5 points, handles are
					// created for indexes 3 and 4.
					for (int i = lastCurvePointIndex + 1; i < InternalCurve.Count; i++) {
						// Suspend nested collection change events - they are insgnificant in this case.
						if (!eventHandlingSuspended) {
							ControlPoints.DelayCollectionChangedEvent(true, true);
							eventHandlingSuspended = true;
						}

						ControlPoints.Add(new ClosedCardinalCurveControlPoint(InternalCurve, i));
					}
				}
			}
			finally {
				if (eventHandlingSuspended) {
					ControlPoints.DelayCollectionChangedEvent(false, true);
				}

				// Runs in finally so control point events are re-hooked even if an update throws.
				HookControlPointsEvents();
			}
		}

		/// <summary>
		/// Gets type of a friendly name.
		/// </summary>
		[Browsable(false)]
		public override string FriendlyTypeName {
			get {
				string friendlyName = "ClosedCardinalCurve";
				string typeName = base.FriendlyTypeName;
				// Falls back to "ClosedCardinalCurve" only when the base name is the plain type
				// name; a custom base name is kept.
				if (typeName != this.GetType().Name) {
					friendlyName = typeName;
				}

				return friendlyName;
			}
		}

		/// <summary>
		/// Geometry closed cardinal curve.
		/// </summary>
		[Recordable(true)]
		[RecordingCollapsible(true)]
		[Description("Geometry closed cardinal curve.")]
		[Hookable(true)]
		[Category("Size and location")]
		[MergableProperty(false)]
		protected internal ClosedCardinalCurve InternalCurve {
			get { return curve; }
			set {
				if (curve != value) {
					if (value == null) {
						throw new ArgumentNullException("value");
					}

					// Changing notifications go out before the old curve is unhooked; the changed
					// ones are raised only after handles are rebuilt for the new curve.
					RaisePropertyChangingEvent("InternalGeometry");
					RaisePropertyChangingEvent("InternalCurve");
					RaiseSizePositionChangingEvent();
					UnhookInternalGeometryEvents();
					ClosedCardinalCurve oldValue = curve;
					curve = value;
					UpdateCardinalCurveControlPoints();
					HookInternalGeometryEvents();
					if (oldValue != null) {
						// The old curve is handed to DisposableObjects rather than disposed at
						// once; the owner is the root unless this element has a proxy owner.
						DisposableObjects.AddDisposableObject(ProxyOwner == null ? Root : this, oldValue, false);
					}

					// Cleared because saved scaling geometry refers to the replaced curve.
					SavedGeometryForScaling = null;
					RaiseSizePositionChangedEvent();
					RaisePropertyChangedEvent("InternalCurve");
					RaisePropertyChangedEvent("InternalGeometry");
				}
			}
		}

		/// <summary>
		/// Element internal geometry.
		/// </summary>
		[Recordable(false)]
		[Hookable(false)]
		[Browsable(false)]
		protected internal override IGeometryPrimitive InternalGeometry {
			get { return InternalCurve; }
			// A value that is not a ClosedCardinalCurve becomes null and makes InternalCurve throw
			// ArgumentNullException, unless the current curve is already null.
			set { InternalCurve = value as ClosedCardinalCurve; }
		}

		/// <summary>
		/// Gets element shape type (two dimensional, one dimensional or zero dimensional).
		/// </summary>
		[Browsable(false)]
		public override ElementShapeType ShapeType {
			get { return ElementShapeType.TwoDimensional; }
		}

		/// <summary>
		/// Closed cardinal curve tension value, which must be equal to or larger than 0. A tension of 0 
		/// corresponds to infinite physical tension, forcing the curve to take the shortest route between 
		/// points (e.g. a straight line). A tension of 1 corresponds to no physical tension, allowing the 
		/// spline to take the path of least total bend. With tension values greater than 1, the curve 
		/// behaves like a compressed spring, and is pushed to take a longer path.
		/// </summary>
		[Recordable(false)]
		[Description("Closed cardinal curve tension value, which must be equal to or larger than 0. A " +
			"tension of 0 corresponds to infinite physical tension, forcing the curve to take the " +
			"shortest route between points (e.g. a straight line). A tension of 1 corresponds to no " +
			"physical tension, allowing the spline to take the path of least total bend. With tension " +
			"values greater than 1, the curve behaves like a compressed spring, and is pushed to take " +
			"a longer path.")]
		[Hookable(false)]
		[Category("Size and location")]
		public float Tension {
			get { return InternalCurve.Tension; }
			// Setting this goes to the curve, whose change events are forwarded by this element.
			set { InternalCurve.Tension = value; }
		}
	}
}
