/*
 * Represents an editable polyline element whose geometry is a Lines collection of connected
 * points. Each interior point gets a LinesControlPoint, and these are kept in step with the
 * collection by handlers on its CollectionChanging and CollectionChanged events.
 * CompleteContextMenu records what the pointer hit in the contextMenu fields, and the click
 * handlers later read those fields to call PrimitiveElementFunctionality. The element can also
 * convert itself to a polygon, serialize its Lines, and build a rounded polyspline with arcs at
 * right-angle corners. The deserialization constructor leaves lines unset, so DeserializeData must
 * run to assign it, build the control points and hook the events.
 */
#region Using directives
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
#endregion

namespace IxdaLio.DrariRix {
	#region class ElementLines

	[Description("Polyline")]
	public class ElementLines : PolyPrimitiveElement, ITraversableHierarchicalObject, IHierarchicalObject, ICloneable {
		#region Protected Data

		/// <summary>
		/// Snapped point on the outline, stored by CompleteContextMenu and later read by the Add
		/// point handler; it starts as Point2D.Empty.
		/// </summary>
		private Point2D contextMenuBreakPointLocation;
		/// <summary>
		/// Control point under the pointer when the menu was built, read by the Delete point
		/// handler and cleared on dispose.
		/// </summary>
		private LinesControlPoint contextMenuControlPoint;
		/// <summary>
		/// Index of the segment under the pointer when the menu was built; -1 means no segment has
		/// been recorded.
		/// </summary>
		private int contextMenuLineIndex;
		private Lines lines;
		/// <summary>
		/// Point count captured when a whole-collection Refresh starts, compared afterwards to
		/// decide whether the control points must be rebuilt.
		/// </summary>
		private int pointsCountBeforeRefresh;

		#endregion Protected Data

		#region Public Constructors

		/// <summary>
		/// Starts with an empty collection, so there are no interior points and no control points
		/// to build before the events are hooked.
		/// </summary>
		public ElementLines() {
			contextMenuLineIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty;
			lines = new Lines();
			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Stores the given collection itself, then builds control points before hooking, so the
		/// build raises no geometry events through this element.
		/// </summary>
		public ElementLines(Lines lines) {
			contextMenuLineIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty;
			this.lines = lines;
			UpdateLinesControlPoints();
			HookInternalGeometryEvents();
		}

		#endregion Public Constructors

		#region Protected Constructors and Initialization (consider Dispose)

		[Description("Constructor.")]
		protected ElementLines(StructuredDeserializationArchive archive) : base(archive) {
			contextMenuLineIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty;
		}

		#endregion Protected Constructors and Initialization (consider Dispose)

		#region Pubic Methods and Operators

		/// <summary>
		/// A selected polyline shows all of its attributes.
		/// </summary>
		protected override ElementBehavior BuildBehavior() {
			ElementBehavior behavior = base.BuildBehavior();
			behavior.ShowInSelectedState = ShowElementAttributes.All;
			return behavior;
		}

		/// <summary>
		/// Returns an empty polyspline for an empty polyline and copies a single line unchanged.
		/// Otherwise, any line whose rounded angle is not a multiple of 90 degrees is added as it
		/// is. An axis-aligned line is trimmed at each end that meets another axis-aligned line
		/// with a different angle, and an arc fills the gap left at its end corner.
		/// </summary>
		public static Polyspline BuildRoundedPolyline(Lines polyline, IMeasurementUnit rounding) {
			Polyspline result = new Polyspline();
			if (!polyline.IsEmpty) {
				if (polyline.LineCount == 1) {
					result.AddToTail(polyline.GetLine(0));
				}
				else {
					for (int i = 0; i < polyline.LineCount; i++) {
						Line line = polyline.GetLine(i);
						Angle angle = line.Angle;

						// Degrees are rounded before the test, so 89.6 counts as 90 (axis-aligned)
						// while 45 does not.
						if ((int)(Math.Round(angle.Degree)) % 90 != 0) {
							result.AddToTail(line);
						}
						else {
							Point2D startLinePoint = line.StartPoint;
							Point2D endLinePoint = line.EndPoint;
							if (i > 0) {
								Line prevLine = polyline.GetLine(i - 1);
								Angle prevLAngle = prevLine.Angle;
								// The previous line must also be axis-aligned with a different
								// rounded angle; two consecutive segments at the same angle form
								// no corner and are left untrimmed.
								if ((int)(Math.Round(prevLAngle.Degree)) % 90 == 0 && Math.Round(prevLAngle.Degree) != Math.Round(angle.Degree)) {
									// Each corner builds its own unit from the caller's value, so
									// clamping at one corner never shrinks the radius used at the
									// next.
									MeasurementUnit roundingValue = new MeasurementUnit(rounding.Value, rounding.UnitType);
									if (roundingValue > prevLine.Length / 2) roundingValue = prevLine.Length / 2;
									if (roundingValue > line.Length / 2) roundingValue = line.Length / 2;
									// Moves the start forward along this line's own direction by
									// the clamped radius, matching the trim that the previous
									// iteration applied to the previous line's end.
									startLinePoint.X = startLinePoint.X + roundingValue * Math.Cos(angle.Radian);
									startLinePoint.Y = startLinePoint.Y + roundingValue * Math.Sin(angle.Radian);
								}
							}

							CircularArc circularArc = null;
							if (i < polyline.LineCount - 1) {
								Line nextLine = polyline.GetLine(i + 1);
								Angle nextLAngle = nextLine.Angle;
								if ((int)(Math.Round(nextLAngle.Degree)) % 90 == 0 && Math.Round(nextLAngle.Degree) != Math.Round(angle.Degree)) {
									MeasurementUnit roundingValue = new MeasurementUnit(rounding.Value, rounding.UnitType);
									if (roundingValue > nextLine.Length / 2) roundingValue = nextLine.Length / 2;
									if (roundingValue > line.Length / 2) roundingValue = line.Length / 2;
									// The end corner is rounded only when the clamped radius is
									// more than 2 pixels; otherwise the line keeps its full end
									// and no arc is added.
									if (UnitPixel.ToPixel(roundingValue).Value > 2) {
										// The end point moves back along this line and the next
										// line's start moves forward along the next line; the arc
										// joins these two points.
										endLinePoint.X = endLinePoint.X - roundingValue * Math.Cos(angle.Radian);
										endLinePoint.Y = endLinePoint.Y - roundingValue * Math.Sin(angle.Radian);
										Point2D nextStartLinePoint = nextLine.StartPoint;
										nextStartLinePoint.X = nextStartLinePoint.X + roundingValue * Math.Cos(nextLAngle.Radian);
										nextStartLinePoint.Y = nextStartLinePoint.Y + roundingValue * Math.Sin(nextLAngle.Radian);
										// The box's opposite corners lie one more radius beyond
										// each trimmed point, and it is normalized so that its
										// left and top are the smaller coordinates.
										Rectangle2D arcBox = Rectangle2D.NormalizeRectangle(Rectangle2D.FromLTRB(
											endLinePoint.X - roundingValue * Math.Cos(angle.Radian),
											endLinePoint.Y - roundingValue * Math.Sin(angle.Radian),
											nextStartLinePoint.X + roundingValue * Math.Cos(nextLAngle.Radian),
											nextStartLinePoint.Y + roundingValue * Math.Sin(nextLAngle.Radian)));
										// The rounded sine and cosine give each line's axis
										// direction, and each pair of directions picks the angle
										// within the box of the arc's third point. Example: a line
										// heading +x (cos 1) followed by one heading -y (sin -1)
										// selects 45 degrees. Pairs not listed keep 0 degrees.
										Angle startAngle = Angle.Degree0;
										if (Math.Round(Math.Sin(angle.Radian)) == -1 && Math.Round(Math.Cos(nextLAngle.Radian)) == 1 ||
											Math.Round(Math.Cos(angle.Radian)) == -1 && Math.Round(Math.Sin(nextLAngle.Radian)) == 1) {
											startAngle = Angle.Degree225;
										}
										else if (Math.Round(Math.Cos(angle.Radian)) == 1 && Math.Round(Math.Sin(nextLAngle.Radian)) == 1 ||
											Math.Round(Math.Sin(angle.Radian)) == -1 && Math.Round(Math.Cos(nextLAngle.Radian)) == -1) {
											startAngle = Angle.Degree315;
										}
										else if (Math.Round(Math.Sin(angle.Radian)) == 1 && Math.Round(Math.Cos(nextLAngle.Radian)) == -1 ||
											Math.Round(Math.Cos(angle.Radian)) == 1 && Math.Round(Math.Sin(nextLAngle.Radian)) == -1) {
											startAngle = Angle.Degree45;
										}
										else if (Math.Round(Math.Cos(angle.Radian)) == -1 && Math.Round(Math.Sin(nextLAngle.Radian)) == -1 ||
											Math.Round(Math.Sin(angle.Radian)) == 1 && Math.Round(Math.Cos(nextLAngle.Radian)) == 1) {
											startAngle = Angle.Degree135;
										}
										// The arc passes through the trimmed end, the next line's
										// trimmed start and the point computed on the box at
										// startAngle.
										circularArc = new CircularArc(endLinePoint, nextStartLinePoint, Arc.CalculatePoint(startAngle, arcBox, line.GetUnitType()));
									}
								}
							}

							// The trimmed line goes in first and its end arc after it, so the
							// spline follows the path order.
							result.AddToTail(new Line(startLinePoint, endLinePoint));
							if (circularArc != null) result.AddToTail(circularArc);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Closing needs at least two segments, since a single segment cannot enclose an area.
		/// </summary>
		public override bool CanConvertToClosedFigure() {
			if (!CanBeConverted()) return false;
			return InternalLines.LineCount > 1;
		}

		public override bool CanConvertToOpenFigure() {
			return false;
		}

		public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu) {
			base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

			// ElementClouds adds these items itself, with handlers that keep the clouds type.
			if (context == ContextMenuContext.Element && !(this is ElementClouds)) {
				// Recorded before anything is inserted, so it shows whether the base class already
				// added items that need separating from the ones added here.
				bool addSeparator = menu.MenuItems.Count > 0;
				// Items are inserted from index 0 upward, so they appear at the top of the menu in
				// the order they are added.
				int nextItemIndex = 0;

				if (ContextMenuObjects.Count == 1) {
					Point2D pagePointer = CoordinateConverter.WorldToPage(this, interactiveLogicalLocation);

					if (HitTestElementPoint(typeof(LinesControlPoint), pagePointer, true) is LinesControlPoint controlPoint) {
						// Deleting a point is offered when the element can be converted or has
						// more than three points.
						if (CanBeConverted() || InternalLines.Count > 3) {
							contextMenuControlPoint = controlPoint;
							MenuItem item = new MenuItem(
								"Delete point", new EventHandler(OnContextMenuDeleteControlPointItemClicked));
							menu.MenuItems.Add(nextItemIndex, item);
							nextItemIndex++;
						}
					}
					else {
						Point2D logicalPointer = CoordinateConverter.WorldToContainer(this, interactiveLogicalLocation);
						// The pointer is snapped to the nearest point on the outline, and the
						// snapped point is then passed through GetInvertedPoint. The segment test
						// below uses that same point mapped back through GetTransformedPoint, so
						// the stored location and the tested segment agree.
						ConvertToClosestLocationOnGeometryOutline(ref logicalPointer, GetDefaultHitTestPadSize());
						logicalPointer = GetInvertedPoint(logicalPointer);

						pagePointer = CoordinateConverter.ContainerToPage(this, GetTransformedPoint(logicalPointer));
						int lineIndex = HitTestSection(pagePointer, GetDefaultHitTestPadSize());
						if (lineIndex != -1) {
							// Both values are kept for the click handlers, which run only after
							// this method has returned.
							contextMenuLineIndex = lineIndex;
							contextMenuBreakPointLocation = logicalPointer;
							MenuItem item = new MenuItem(
								"Add point", new EventHandler(OnContextMenuAddBreakPointItemClicked));
							menu.MenuItems.Add(nextItemIndex, item);
							nextItemIndex++;

							if (CanBeConverted()) {
								if (InternalLines.LineCount > 1) {
									item = new MenuItem(
										"Delete line", new EventHandler(OnContextMenuDeleteLineItemClicked));
									menu.MenuItems.Add(nextItemIndex, item);
									nextItemIndex++;
								}

								// Divides the point and line editing items from the conversion
								// items.
								menu.MenuItems.Add(nextItemIndex, new MenuItem("-"));
								nextItemIndex++;

								item = new MenuItem("Line to cardinal curve",
									new EventHandler(OnContextMenuLineToCardinalCurveItemClicked));
								menu.MenuItems.Add(nextItemIndex, item);
								nextItemIndex++;

								item = new MenuItem("Line to Bezier curve",
									new EventHandler(OnContextMenuLineToBezierCurveItemClicked));
								menu.MenuItems.Add(nextItemIndex, item);
								nextItemIndex++;

								item = new MenuItem("Line to arc",
									new EventHandler(OnContextMenuLineToArcItemClicked));
								menu.MenuItems.Add(nextItemIndex, item);
								nextItemIndex++;
							}
						}
					}
				}

				// Adds a trailing separator between the items inserted here and the base items
				// that now follow them.
				if (addSeparator && nextItemIndex > 0) {
					menu.MenuItems.Add(nextItemIndex, new MenuItem("-"));
				}
			}
		}

		public override Element ConvertToClosedFigure() {
			if (InternalLines.LineCount < 2)
				throw new NotSupportedException("Conversion to closed figure is not supported");

			// The polygon is built from the same points, and CopyInternalData then brings this
			// element's data across.
			Element closedFigureElement = new ElementPolygon(InternalLines.ToPolygon());
			ShowElementAttributes behaviorShowInSelectedState = closedFigureElement.Behavior.ShowInSelectedState;
			CopyInternalData(this, closedFigureElement);
			// Restores the polygon's own selected-state setting, replacing whatever
			// CopyInternalData put there.
			closedFigureElement.Behavior.ShowInSelectedState = behaviorShowInSelectedState;

			return closedFigureElement;
		}

		public override Element ConvertToOpenFigure() {
			throw new NotSupportedException("Conversion to open figure is not supported - element already represents open figure");
		}

		#endregion Pubic Methods and Operators

		#region Inherited Protected Methods

		[Description("Deserializes the data part for the element.")]
		protected override void DeserializeData(StructuredDeserializationArchive archive) {
			base.DeserializeData(archive);
			// The version read must match the one written in SerializeData, and it must come
			// before the object.
			archive.ReadVersion(1, 0, 0, 0);

			// If the object read is not a Lines, the result is null; UpdateLinesControlPoints then
			// removes every line control point, and hooking is skipped.
			lines = archive.ReadObject() as Lines;
			UpdateLinesControlPoints();
			HookInternalGeometryEvents();
		}

		protected internal override void DrawShape(IRenderEngine engine) {
			Rendering.DrawGeometryPrimitive(engine, InternalLines);
		}

		protected override void ExecuteDispose() {
			// Handlers are removed before the collection is disposed, so its disposal does not
			// call back into this element.
			UnhookInternalGeometryEvents();
			
			if (lines != null) {
				lines.Dispose();
				lines = null;
			}

			contextMenuControlPoint = null;
			
			base.ExecuteDispose();
		}

		public int HitTestSection(Point2D point) {
			return HitTestSection(point, MeasurementUnit.Empty);
		}

		/// <summary>
		/// Returns -1 when the collection is empty or the point misses the whole element. Otherwise
		/// it returns the first segment whose transformed shape contains the point, so at a shared
		/// vertex the lower index wins.
		/// </summary>
		public virtual int HitTestSection(Point2D point, IMeasurementUnit padWidth) {
			if (!InternalLines.IsEmpty) {
				if (!HitTest(point, padWidth)) return -1;

				for (int i = 0; i < InternalLines.LineCount; i++) {
					Line line = InternalLines.GetLine(i);
					IGeometryPrimitive testLine = GetTransformedGeometryPrimitive(line);
					if (HitTestGeometryPrimitive(testLine, point, padWidth)) 
						return i;
				}
			}
			return -1;
		}

		private void HookInternalGeometryEvents() {
			if (lines != null) {
				lines.CollectionChanging += new CollectionChangeEventHandler(OnInternalGeometryCollectionChanging);
				lines.CollectionChanged += new CollectionChangeEventHandler(OnInternalGeometryCollectionChanged);
			}
		}

		/// <summary>
		/// Builds a horizontal two-point segment of the default width. It is assigned through
		/// InternalLines so that the change events, hooks and control points all follow.
		/// </summary>
		protected override void InitializeCoordinates() {
			Size2D size = GetDefaultElementSizeToInitializeCoordinates();
			Lines lines = new Lines();
			lines.Add(Point2D.Empty);
			lines.Add(new Point2D(size.Width, MeasurementUnit.Empty));
			InternalLines = lines;
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu Add control point item.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[Description("Handles the MenuItem Click event for the context menu Add control point item.")]
		private void OnContextMenuAddBreakPointItemClicked(object sender, EventArgs e) {
			// The line index and location come from CompleteContextMenu.
			PrimitiveElementFunctionality.BreakLine(this, contextMenuLineIndex, contextMenuBreakPointLocation, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu Delete control point item.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[Description("Handles the MenuItem Click event for the context menu Delete control point item.")]
		private void OnContextMenuDeleteControlPointItemClicked(object sender, EventArgs e) {
			// Deletes the point whose index the control point recorded when the menu was built.
			PrimitiveElementFunctionality.DeletePoint(this, contextMenuControlPoint.LinesConnectionPointIndex, true);
		}

		[Description("Handles the MenuItem Click event for the context menu Delete line item.")]
		private void OnContextMenuDeleteLineItemClicked(object sender, EventArgs e) {
			PrimitiveElementFunctionality.DeleteLine(this, contextMenuLineIndex, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Line to arc' item.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[Description("Handles the MenuItem Click event for the context menu 'Line to arc' item.")]
		private void OnContextMenuLineToArcItemClicked(object sender, EventArgs e) {
			PrimitiveElementFunctionality.ConvertToCircularArc(this, contextMenuLineIndex, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Line to Bezier curve' item.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[Description("Handles the MenuItem Click event for the context menu 'Line to Bezier curve' item.")]
		private void OnContextMenuLineToBezierCurveItemClicked(object sender, EventArgs e) {
			PrimitiveElementFunctionality.ConvertToBezierCurve(this, contextMenuLineIndex, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Line to cardinal curve' item.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[Description("Handles the MenuItem Click event for the context menu 'Line to cardinal curve' item.")]
		private void OnContextMenuLineToCardinalCurveItemClicked(object sender, EventArgs e) {
			PrimitiveElementFunctionality.ConvertToCardinalCurve(this, contextMenuLineIndex, true);
		}

		/// <summary>
		/// During deserialization the control points and cache are left alone, but the change
		/// events are still raised.
		/// </summary>
		protected virtual void OnInternalGeometryCollectionChanged(object sender, CollectionChangeEventArgs e) {
			if (!Deserializing) {
				switch (e.Action) {
					case CollectionChangeAction.Add:
						// An Add is treated as an append: the old last point becomes interior.
						// Example: after the add there are 3 points, so point 1 gets a control
						// point.
						if (InternalLines.Count > 2) {
							ControlPoints.Add(new LinesControlPoint(InternalLines, InternalLines.Count - 2));
						}
						break;
					case CollectionChangeAction.Remove:
						// A Remove drops the control point whose index equals the new Count - 1,
						// which is no longer interior. Example: going from 4 points to 3 removes
						// the control point for index 2.
						for (int i = ControlPoints.Count - 1; i >= 0; i--) {
							if (ControlPoints[i] is LinesControlPoint) {
								LinesControlPoint linesControlPoint = (LinesControlPoint)ControlPoints[i];
								if (linesControlPoint.LinesConnectionPointIndex == InternalLines.Count - 1) {
									ControlPoints.Remove(linesControlPoint);
									break;
								}
							}
						}
						break;
					case CollectionChangeAction.Refresh:
						// Only a whole-collection refresh that changed the point count triggers a
						// rebuild; a refresh with the same count keeps the existing control
						// points.
						if (e.Element == null && pointsCountBeforeRefresh != InternalLines.Count) {
							UpdateLinesControlPoints();
						}
						break;
					default:
						throw new NotSupportedException(string.Format(
							"Support for CollectionChangeAction.{0} is not implemented", e.Action));
				}
				// Drops the cached transformed points so they are computed again from the changed
				// geometry.
				this.Cache.Remove("LinesTransformedPoints");
			}
			RaiseSizePositionChangedEvent();
			RaisePropertyChangedEvent("InternalLines");
			RaisePropertyChangedEvent("InternalGeometry");
		}

		protected virtual void OnInternalGeometryCollectionChanging(object sender, CollectionChangeEventArgs e) {
			// The changing events are raised in the reverse order of the changed events, so the
			// two pairs nest.
			RaisePropertyChangingEvent("InternalGeometry");
			RaisePropertyChangingEvent("InternalLines");
			if (!Deserializing && e.Action == CollectionChangeAction.Refresh && e.Element == null) {
				// Captured here so the changed handler can compare the counts after the refresh.
				pointsCountBeforeRefresh = InternalLines.Count;
			}
			RaiseSizePositionChangingEvent();
		}

		[Description("Serializes the data part for the element.")]
		protected override void SerializeData(StructuredSerializationArchive archive) {
			base.SerializeData(archive);
			archive.WriteVersion(1, 0, 0, 0);

			archive.WriteObject(lines);
		}

		private void UnhookInternalGeometryEvents() {

			if (lines != null) {
				lines.CollectionChanging -= new CollectionChangeEventHandler(OnInternalGeometryCollectionChanging);
				lines.CollectionChanged -= new CollectionChangeEventHandler(OnInternalGeometryCollectionChanged);
			}
		}

		/// <summary>
		/// Keeps one control point for each interior point, indexes 1 to Count - 2. A backward pass
		/// removes control points that are out of range or point to a missing collection, repoints
		/// the rest to the current collection, and tracks the highest index kept. The missing
		/// indexes above that are then added. Example: with 5 points and existing control points 1
		/// and 2, only index 3 is added.
		/// </summary>
		protected virtual void UpdateLinesControlPoints() {
			UnhookControlPointsEvents();
			bool delayedEvent = false;
			try {
				int lastControlPointIndex = 0;
				for (int i = ControlPoints.Count - 1; i >= 0; i--) {
					if (ControlPoints[i] is LinesControlPoint) {
						LinesControlPoint linesControlPoint = (LinesControlPoint)ControlPoints[i];
						if (InternalLines == null || linesControlPoint.LinesConnectionPointIndex >= InternalLines.Count - 1) {
							if (!delayedEvent) {
								// Collection events are delayed only once something actually
								// changes. The finally block resumes them and rehooks the control
								// point events even if an exception occurs.
								ControlPoints.DelayCollectionChangedEvent(true, true);
								delayedEvent = true;
							}
							ControlPoints.RemoveAt(i);
						}
						else {
							if (linesControlPoint.Geometry != InternalLines) {
								if (!delayedEvent) {
									ControlPoints.DelayCollectionChangedEvent(true, true);
									delayedEvent = true;
								}
								linesControlPoint.Geometry = InternalLines;
							}
							if (lastControlPointIndex < linesControlPoint.LinesConnectionPointIndex) {
								lastControlPointIndex = linesControlPoint.LinesConnectionPointIndex;
							}
						}
					}
				}

				if (InternalLines != null) {
					for (int i = lastControlPointIndex + 1; i < InternalLines.Count - 1; i++) {
						if (!delayedEvent) {
							ControlPoints.DelayCollectionChangedEvent(true, true);
							delayedEvent = true;
						}
						ControlPoints.Add(new LinesControlPoint(InternalLines, i));
					}
				}
			}
			finally {
				if (delayedEvent) {
					ControlPoints.DelayCollectionChangedEvent(false, true);
				}
				HookControlPointsEvents();
			}
		}

		#endregion Inherited Protected Methods

		#region Protected Properties

		[Browsable(false)]
		public override string FriendlyTypeName {
			get {
				const string TypeName = "Polyline";
				string friendlyTypeName = base.FriendlyTypeName;
				// A type name supplied by the base class wins; "Polyline" is used only when the
				// base returns the bare class name.
				if (friendlyTypeName != GetType().Name) {
					return friendlyTypeName;
				}
				return TypeName;
			}
		}

		[Browsable(false)]
		[Recordable(false)]
		[Hookable(false)]
		protected internal override IGeometryPrimitive InternalGeometry {
			get { return InternalLines; }
			// A value that is not a Lines becomes null, which the InternalLines setter rejects
			// with ArgumentNullException.
			set { InternalLines = value as Lines; }
		}

		[RecordingCollapsible(true)]
		[Description("Collection of connected geometry lines.")]
		[Hookable(true)]
		[Recordable(true)]
		[Category("Size and location")]
		[MergableProperty(false)]
		protected internal Lines InternalLines {
			get { return lines; }
			set {
				// Assigning the same collection does nothing, so no events are raised.
				if (lines != value) {
					if (value == null)
						throw new ArgumentNullException("value");

					RaisePropertyChangingEvent("InternalGeometry");
					RaisePropertyChangingEvent("InternalLines");
					RaiseSizePositionChangingEvent();
					this.Cache.Remove("LinesTransformedPoints");

					// The old collection is unhooked before the swap, and the new one is hooked
					// only after the control points are rebuilt, so the rebuild raises no geometry
					// events.
					UnhookInternalGeometryEvents();
					Lines oldLines = lines;
					lines = value;
					UpdateLinesControlPoints();
					HookInternalGeometryEvents();
					if (oldLines != null) {
						// The old collection is not disposed here. It is handed to
						// DisposableObjects, registered under Root when there is no ProxyOwner and
						// under this element otherwise.
						DisposableObjects.AddDisposableObject(ProxyOwner == null ? Root : this, oldLines, false);
					}
					// Cleared so that later scaling does not use geometry saved from the old
					// collection.
					SavedGeometryForScaling = null;

					RaiseSizePositionChangedEvent();
					RaisePropertyChangedEvent("InternalLines");
					RaisePropertyChangedEvent("InternalGeometry");
				}
			}
		}

		[Browsable(false)]
		public override ElementShapeType ShapeType {
			get { return ElementShapeType.OneDimensional; }
		}

		#endregion Protected Properties
	}

	#endregion class ElementLines
}
