/*
 * Represents a diagram connector drawn as a polyline that runs from a start point, through an
 * ordered list of intermediate routing points, to an end point. Routing points either come from
 * the container's routing engine through Reroute, or are edited directly by the bridge and
 * routing-point move methods. A direct edit made outside rerouting and deserialization switches
 * automatic rerouting off. Two flags, NeedToReroute and NeedToUpdateInternalGeometry, defer work:
 * the RoutingPoints and InternalGeometry getters reroute a visible line and rebuild its Lines
 * geometry on demand. Every change to the routing-point collection keeps the
 * RoutingBridgeControlPoint set in step, with one bridge per segment indexed 0..Count.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix {
	/// <summary>
	/// A connector line routed from its start point to its end point through a set of routing points.
	/// </summary>
	[Description("Routing line")]
	public class ElementRoutingLine : Element, ITraversableHierarchicalObject {

		#region Private fields.

		/// <summary>
		/// Backing field. Constructors, deserialization, cloning and transforms assign it directly,
		/// so none of them raise the change events or run the neighbour routing-point update that
		/// the EndPoint setter performs.
		/// </summary>
		private Point2D endPoint;
		/// <summary>
		/// Cached polyline built by GenerateInternalGeometry. Read it only through
		/// InternalGeometry, which rebuilds it when NeedToUpdateInternalGeometry is set. A replaced
		/// instance is handed to DisposableObjects rather than disposed immediately.
		/// </summary>
		private IGeometryPrimitive internalGeometry;
		/// <summary>
		/// Set when Reroute is asked to run non-forced on an invisible line. The RoutingPoints and
		/// InternalGeometry getters, GetElementPointsBounds and a Visible change then perform the
		/// deferred reroute.
		/// </summary>
		private bool needToReroute;
		private bool needToUpdateInternalGeometry;
		/// <summary>
		/// Records whether the routing engine was paused on the last Reroute call. While it stays
		/// true and the engine is still paused, further Reroute calls return at once.
		/// OnFinalizeForContainer clears it.
		/// </summary>
		private bool requestedRerouteDuringPause;
		private bool rerouteAutomatically;
		/// <summary>
		/// Re-entrancy guard for Reroute. While it is true, the collection-changing handler leaves
		/// RerouteAutomatically untouched.
		/// </summary>
		private bool rerouting;
		/// <summary>
		/// Holds only the intermediate vertices; the start and end points are not in it. n routing
		/// points give n+1 bridges (segments), indexed 0..n.
		/// </summary>
		private Point2DCollection routingPoints;
		private Point2D startPoint;

		#endregion


		#region Constructors and finalizer.

		/// <summary>
		/// Creates an empty line that reroutes on first use. Its events are hooked at once so that
		/// edits keep the control points in sync.
		/// </summary>
		public ElementRoutingLine() {
			rerouteAutomatically = true;
			routingPoints = new Point2DCollection();
			needToReroute = true;
			needToUpdateInternalGeometry = true;
			startPoint = Point2D.Empty;
			endPoint = Point2D.Empty;
			HookRoutingPointsEvents();
		}

		/// <summary>
		/// Events are not hooked here because DeserializeData replaces the collection and then
		/// hooks the new one. startPoint and endPoint are read later by DeserializeObjectInfo.
		/// </summary>
		[Description("Constructor.")]
		protected ElementRoutingLine(StructuredDeserializationArchive archive) : base(archive) {
			rerouteAutomatically = true;
			routingPoints = new Point2DCollection();
			needToReroute = true;
			needToUpdateInternalGeometry = true;
		}

		public ElementRoutingLine(Point2D startPoint, Point2D endPoint) {
			rerouteAutomatically = true;
			routingPoints = new Point2DCollection();
			needToReroute = true;
			needToUpdateInternalGeometry = true;
			this.startPoint = startPoint;
			this.endPoint = endPoint;
			HookRoutingPointsEvents();
		}

		#endregion


		#region Private methods.

		/// <summary>
		/// The RoutingPoints setter and DeserializeData call this after installing a new
		/// collection. The setter calls UnhookRoutingPointsEvents on the old collection before
		/// swapping it out.
		/// </summary>
		private void HookRoutingPointsEvents() {
			if(routingPoints != null) {
				routingPoints.CollectionChanging += new CollectionChangeEventHandler(OnRoutingPointsCollectionChanging);
				routingPoints.CollectionChanged += new CollectionChangeEventHandler(OnRoutingPointsCollectionChanged);
			}
		}

		/// <summary>
		/// Removing with a freshly created delegate works because delegates compare equal when
		/// their target and method match.
		/// </summary>
		private void UnhookRoutingPointsEvents() {
			if(routingPoints != null) {
				routingPoints.CollectionChanging -= new CollectionChangeEventHandler(OnRoutingPointsCollectionChanging);
				routingPoints.CollectionChanged -= new CollectionChangeEventHandler(OnRoutingPointsCollectionChanged);
			}
		}

		#endregion


		#region Protected methods.

		/// <summary>
		/// The XOR toggles the ForRotation flag within the default one-dimensional selection
		/// attributes, matching the absence of any rotation capability in Capabilities.
		/// RouteThrough lets other connectors be routed through this element.
		/// </summary>
		protected override ElementBehavior BuildBehavior() {
			ElementBehavior result = base.BuildBehavior();
			result.ShowInSelectedState = DefaultAttributesFor1DElementInSelectedState ^ ShowElementAttributes.ForRotation;
			result.ConnectorRouting = ConnectorRouting.RouteThrough;
			return result;
		}

		/// <summary>
		/// The order matters: index 0 is the Start plug point and index 1 is the End plug point,
		/// and GetPlugPoint indexes by that order. Changed events are held while both are added and
		/// released in the finally block.
		/// </summary>
		protected override PlugPointCollection BuildPlugPoints() {
			PlugPointCollection result = new PlugPointCollection(this);
			result.DelayCollectionChangedEvent(true, false);
			try {
				result.Add(new RoutingLinePlugPoint(PlugPointType.Start, ElementPointPositionType.StartPoint));
				result.Add(new RoutingLinePlugPoint(PlugPointType.End, ElementPointPositionType.EndPoint));
			}
			finally {
				result.DelayCollectionChangedEvent(false, false);
			}
			return result;
		}

		/// <summary>
		/// Returns InternalGeometry unchanged unless it is a Lines polyline. An absolute radius is
		/// converted from page to world units when a page exists. A relative radius is a percentage
		/// of the smaller side of the box spanned by the start and end points. Example: start
		/// (0,0), end (100,40), 25 % gives width 100 &gt; height 40, so the radius is 40 × 0.25 =
		/// 10.
		/// </summary>
		protected IGeometryPrimitive BuildRoundedRoute(MeasurementUnitExtended roundingSettings) {
			IGeometryPrimitive result = InternalGeometry;
			if(!(result is Lines)) return result;
			Lines internalGeometry = result as Lines;
			IMeasurementUnit finalRadius = MeasurementUnit.Empty;
			if(roundingSettings.IsAbsoluteValue) { 
				finalRadius = roundingSettings.AbsoluteValue;
				if(Page != null) finalRadius = Page.PageToWorld(finalRadius); 
			}
			else {
				// Only the start and end points define this box; routing points that lie outside
				// it do not affect the relative radius.
				Rectangle2D internalGeometryBounds = Rectangle2D.NormalizeRectangle(Rectangle2D.FromLTRB(StartPoint.X, StartPoint.Y, EndPoint.X, EndPoint.Y));
				if(internalGeometryBounds.Width > internalGeometryBounds.Height) finalRadius = internalGeometryBounds.Height * (roundingSettings.RelativeValue.Value / 100d);
				else finalRadius = internalGeometryBounds.Width * (roundingSettings.RelativeValue.Value / 100d);
			}
			// The key includes the radius text, so each distinct radius gets its own cached
			// spline. OnSizePositionChanged removes these entries when the line moves.
			string cacheKey = "RoundedRoute_" + finalRadius.ToString();
			if(Cache.Contains(cacheKey)) return (Polyspline)Cache[cacheKey];
			Polyspline roundedRoute = ElementLines.BuildRoundedPolyline(internalGeometry, finalRadius);
			roundedRoute.SetUnitType(UnitType);
			Cache.Add(cacheKey, roundedRoute, false);
			return roundedRoute;
		}

		/// <summary>
		/// Start, end and the reroute flag are copied straight into the copy's fields, so its
		/// setters do not reroute it. If this line's route is current, the copy receives a cloned
		/// collection through the RoutingPoints setter, which also rebuilds its control points.
		/// Otherwise the copy reroutes itself non-forced, which only marks it pending if it is
		/// invisible.
		/// </summary>
		protected override void CloneInternals(BaseObject shallowCopy, bool resetNontransferableData) {
			base.CloneInternals(shallowCopy, resetNontransferableData);
			if(shallowCopy is ElementRoutingLine) {
				ElementRoutingLine shallowCopyElement = (ElementRoutingLine)shallowCopy;
				shallowCopyElement.startPoint = startPoint;
				shallowCopyElement.endPoint = endPoint;
				shallowCopyElement.rerouteAutomatically = RerouteAutomatically;
				if(!NeedToReroute) {
					shallowCopyElement.NeedToReroute = false;
					shallowCopyElement.NeedToUpdateInternalGeometry = NeedToUpdateInternalGeometry;
					shallowCopyElement.RoutingPoints = (Point2DCollection)RoutingPoints.Clone();
				} else {
					shallowCopyElement.Reroute(false);
				}
			}
		}

		/// <summary>
		/// Adds a checked "Reroute automatically" item at the top of the element menu. With several
		/// objects selected, the item appears only when all of them are routing lines sharing the
		/// same flag. Example: two lines, one true and one false, give no item. A separator follows
		/// when the menu already had items.
		/// </summary>
		public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu) {
			base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);
			if(context == ContextMenuContext.Element) {
				bool separatorWillBePlaced = menu.MenuItems.Count > 0;
				int index = 0;
				bool automatingAvailable = true;
				bool currentRerouteMode = RerouteAutomatically;
				// With a single context object the loop is skipped and the item is always offered
				// for this line.
				if(ContextMenuObjects.Count > 1) {
					foreach(object activeObject in ContextMenuObjects) {
						if(!(activeObject is ElementRoutingLine)) {
							automatingAvailable = false;
							break;
						}
						else if(currentRerouteMode != ((ElementRoutingLine)activeObject).RerouteAutomatically) {
							automatingAvailable = false;
							break;
						}
					}
				}
				if(automatingAvailable) {
					MenuItem rerouteAutomaticallyMenuItem = new MenuItem("Reroute automatically", new EventHandler(OnContextMenuRerouteAutomaticallyClicked));
					rerouteAutomaticallyMenuItem.Checked = currentRerouteMode;
					menu.MenuItems.Add(index, rerouteAutomaticallyMenuItem);
					index += 1;
				}
				if(separatorWillBePlaced) {
					menu.MenuItems.Add(index, new MenuItem("-"));
					index += 1;
				}
			}
		}

		protected override ConnectionPoint CreateDynamicConnectionPoint(Point2D point) {
			return new RoutingLineDynamicConnectionPoint(ConnectionPointType.InputOutput, this, point, true);
		}

		/// <summary>
		/// Reads the stored routing points and keeps them as they are by clearing NeedToReroute.
		/// The geometry is rebuilt lazily and the control points are synced to the loaded points.
		/// The read order must mirror SerializeData.
		/// </summary>
		[Description("Deserializes the data part for the element.")]
		protected override void DeserializeData(StructuredDeserializationArchive archive) {
			base.DeserializeData(archive);
			archive.ReadVersion(1, 0, 0, 0);
			// The "as" cast yields null if the archive holds something else;
			// HookRoutingPointsEvents then does nothing.
			routingPoints = archive.ReadObject() as Point2DCollection;
			HookRoutingPointsEvents();
			needToReroute = false;
			needToUpdateInternalGeometry = true;
			UpdateRoutingControlPoints();
		}

		[Description("Deserializes the object info part for the element.")]
		protected override void DeserializeObjectInfo(StructuredDeserializationArchive archive) {
			base.DeserializeObjectInfo(archive);
			int shellSubVersion = archive.ReadVersion(1, 0, 0, 2);
			startPoint = DomSerializationHelper.ReadPoint2D(archive);
			endPoint = DomSerializationHelper.ReadPoint2D(archive);
			rerouteAutomatically = archive.ReadBoolean();
			if(shellSubVersion == DottedVersion.BuildVersion(1, 0, 0, 1)) archive.ReadDouble();

		}

		/// <summary>
		/// Draws the shape of the element.
		/// </summary>
		protected internal override void DrawShape(IRenderEngine engine) {
			// Draws the plain polyline when the outline has no rounding. Otherwise it draws the
			// cached rounded spline built for that rounding.
			IRenderGraphics graphics = engine.Graphics;
			MeasurementUnitExtended finalOutlineRounding = graphics.OutlineProperties == null ? MeasurementUnitExtended.Empty : graphics.OutlineProperties.Rounding;
			if(finalOutlineRounding.IsEmpty) {
				Rendering.DrawGeometryPrimitive(engine, InternalGeometry);
				return;
			}
			IGeometryPrimitive roundedRoute = BuildRoundedRoute(finalOutlineRounding);
			Rendering.DrawGeometryPrimitive(engine, roundedRoute);
		}

		/// <summary>
		/// Events are unhooked before the collection is disposed so that the disposal does not call
		/// back into this element. The geometry is disposed only if it implements IDisposable.
		/// </summary>
		protected override void ExecuteDispose() {
			UnhookRoutingPointsEvents();
			if(routingPoints != null) {
				routingPoints.Dispose();
				routingPoints = null;
			}
			if(internalGeometry != null) {
				if(internalGeometry is IDisposable) ((IDisposable)internalGeometry).Dispose();
				internalGeometry = null;
			}
			base.ExecuteDispose();
		}

		/// <summary>
		/// Builds the vertex list start, routing points, end. Example: start (0,0), routing (0,5)
		/// and (5,5), end (5,3) give a four-vertex Lines with three bridges. Reading RoutingPoints
		/// here may itself trigger a pending reroute.
		/// </summary>
		protected virtual IGeometryPrimitive GenerateInternalGeometry() {
			Lines result = new Lines();
			result.Add(StartPoint);
			result.AddRange(RoutingPoints);
			result.Add(EndPoint);
			return result;
		}

		/// <summary>
		/// Generates routing points using the assigned routing engine.</summary>
		/// <remarks>In the case no routing engine is available or it does not find a solution, an empty set of routing points is generated.</remarks>
		protected virtual Point2DCollection GenerateRoutingPoints() {
			// Asks for a constrained route first and falls back to an unconstrained one when that
			// returns null. With no engine, or no result, it returns an empty collection. The
			// caller owns the result; Reroute disposes it.
			Point2DCollection tRoutingPoints = null;
			if(Container != null && Container.RoutingEngine != null) {
				tRoutingPoints = Container.RoutingEngine.GetRoute(this, MaxLimit.NoLimit);
				if(tRoutingPoints == null) tRoutingPoints = Container.RoutingEngine.GetRouteWithoutConstraints(this); //no solution is constrained routing; generate an unconstrained one
			}
			if(tRoutingPoints == null) tRoutingPoints = new Point2DCollection(); //no solution above
			return tRoutingPoints;
		}

		/// <summary>
		/// Valid indices run from 0 to Count inclusive. Example with two routing points: 0 is
		/// start→R0, 1 is R0→R1, 2 is R1→end. With no routing points only index 0 passes the check,
		/// and it is the straight start→end line.
		/// </summary>
		public Line GetBridgeLine(int indexBridge) {
			if(indexBridge < 0 || indexBridge > RoutingPoints.Count) throw new ArgumentOutOfRangeException("indexBridge", indexBridge, string.Format("Specified index must be in 0..{0} range", RoutingPoints.Count));
			Line result = Line.Empty;
			if(RoutingPoints.Count == 0) result = new Line(StartPoint, EndPoint);
			else if(indexBridge == 0) result = new Line(StartPoint, RoutingPoints[indexBridge]);
			else if(indexBridge == RoutingPoints.Count) result = new Line(RoutingPoints[indexBridge - 1], EndPoint);
			else result = new Line(RoutingPoints[indexBridge - 1], RoutingPoints[indexBridge]);
			return result;
		}

		public Point2D GetBridgeMiddlePoint(int indexBridge) {
			return GetBridgeLine(indexBridge).CenterPoint;
		}

		/// <summary>
		/// Any pending reroute is settled first so that the bounds reflect the current route.
		/// </summary>
		public override Rectangle2D GetElementPointsBounds(Type elementPointType, bool onlyVisible, bool selected) {
			if(NeedToReroute && Visible) Reroute(true);
			return base.GetElementPointsBounds(elementPointType, onlyVisible, selected);
		}

		/// <summary>
		/// Relies on the Start-then-End order created in BuildPlugPoints.
		/// </summary>
		public PlugPoint GetPlugPoint(PlugPointType type) {
			switch(type) {
				case PlugPointType.Start:
					return PlugPoints[0];
				case PlugPointType.End:
					return PlugPoints[1];
				default: throw new NotImplementedException(string.Format("Support for PlugPointType.{0} is not implemented", type));
			}
		}

		/// <summary>
		/// Returns copies mapped through GetTransformedPoint, whereas RoutingPoints exposes the raw
		/// collection.
		/// </summary>
		public Point2D[] GetRoutingPoints() {
			Point2D[] result = new Point2D[RoutingPoints.Count];
			for(int i = 0; i < result.Length; i++) result[i] = GetTransformedPoint(RoutingPoints[i]);
			return result;
		}

		public int GetRoutingPointsCount() {
			return RoutingPoints.Count;
		}

		/// <summary>
		/// The &lt;= is deliberate: bridges run from 0 to Count, so every segment, including the
		/// one ending at EndPoint, is tested.
		/// </summary>
		public bool IntersectsWith(Rectangle2D rect) {
			for(int i = 0; i <= RoutingPoints.Count; i++) if(rect.IntersectsWith(GetBridgeLine(i))) return true;
			return false;
		}

		/// <summary>
		/// A zero offset returns true without changes, and a refused CanMove returns false. The
		/// field is cleared rather than the property, so TransformStartAndEndPoints only flags the
		/// geometry instead of rerouting. Any attempt by the collection-changing handler to switch
		/// the flag off is then a no-op, and the finally block restores the original value.
		/// </summary>
		public override bool Move(IMeasurementUnit offsetX, IMeasurementUnit offsetY) {
			if(offsetX.Value != 0 || offsetY.Value != 0) {
				if(!CanMove(offsetX, offsetY)) return false;
				Point2D negatedOffset = GetInvertedVector(new Point2D(offsetX, offsetY));
				bool currentRerouteAutomaticallyValue = rerouteAutomatically;
				if(currentRerouteAutomaticallyValue) rerouteAutomatically = false;
				try {
					TransformTranslate transform = new TransformTranslate(negatedOffset.X, negatedOffset.Y);
					TransformRoutingPoints(transform);
					TransformStartAndEndPoints(transform);
				}
				finally {
					if(currentRerouteAutomaticallyValue) rerouteAutomatically = true;
				}
			}
			return true;
		}

		/// <summary>
		/// Shifts both ends of one bridge by the offset. With no routing points it moves the whole
		/// line. For bridge 0, routing point 0 is moved with action recording suspended and
		/// StartPoint through its setter. The last bridge does the same with the last routing point
		/// and EndPoint. An inner bridge moves the two routing points it connects.
		/// </summary>
		protected void MoveBridge(int indexBridge, Point2D offset) {
			if(indexBridge < 0 || indexBridge > RoutingPoints.Count) throw new ArgumentOutOfRangeException("indexBridge", indexBridge, string.Format("Specified index must be in 0..{0} range", RoutingPoints.Count));
			if(!offset.IsEmpty) {
				if(RoutingPoints.Count == 0) Move(offset.X, offset.Y);
				else if(indexBridge == 0) {
					Document doc = Document;
					bool currentRecordingActions = false;
					if(doc != null && doc.RecordingActions) {
						currentRecordingActions = true;
						doc.RecordingActions = false;
					}
					try {
						// The point is offset on a local copy and written back through the indexer
						// so that the collection raises its change events.
						Point2D newPoint = RoutingPoints[indexBridge];
						newPoint.Offset(offset);
						RoutingPoints[indexBridge] = newPoint;
					}
					finally {
						if(currentRecordingActions) doc.RecordingActions = true;
					}
					Point2D newStartPoint = StartPoint;
					newStartPoint.Offset(offset);
					StartPoint = newStartPoint;
				}
				else if(indexBridge == RoutingPoints.Count) {
					Document doc = Document;
					bool currentRecordingActions = false;
					if(doc != null && doc.RecordingActions) {
						currentRecordingActions = true;
						doc.RecordingActions = false;
					}
					try {
						Point2D newPoint = RoutingPoints[indexBridge - 1];
						newPoint.Offset(offset);
						RoutingPoints[indexBridge - 1] = newPoint;
					}
					finally {
						if(currentRecordingActions) doc.RecordingActions = true;
					}
					Point2D newEndPoint = EndPoint;
					newEndPoint.Offset(offset);
					EndPoint = newEndPoint;
				}
				else {
					Point2D newPoint = RoutingPoints[indexBridge - 1];
					newPoint.Offset(offset);
					RoutingPoints[indexBridge - 1] = newPoint;
					newPoint = RoutingPoints[indexBridge];
					newPoint.Offset(offset);
					RoutingPoints[indexBridge] = newPoint;
				}
			}
		}

		/// <summary>
		/// When both ends may move, this is a plain bridge move. Otherwise new routing points are
		/// inserted so that the fixed end stays in place. GetBridgeLine and the middle point are
		/// read before any insertion changes the indices.
		/// </summary>
		public void MoveBridge(int indexBridge, Point2D offset, bool canMoveBridgeStartPoint, bool canMoveBridgeEndPoint, bool maintainAngles) {
			if(indexBridge < 0 || indexBridge > RoutingPoints.Count) throw new ArgumentOutOfRangeException("indexBridge", indexBridge, string.Format("Specified index must be in 0..{0} range", RoutingPoints.Count));
			if(!offset.IsEmpty) {
				if(canMoveBridgeStartPoint && canMoveBridgeEndPoint) { MoveBridge(indexBridge, offset); return; }
				Line bridgeLine = GetBridgeLine(indexBridge);
				Point2D middlePoint = GetBridgeMiddlePoint(indexBridge);
				// Without angle keeping, a single point, the bridge middle shifted by the offset,
				// is inserted, so the bridge bends into two slanted segments.
				if(!maintainAngles) {
					Point2D newMiddlePoint = middlePoint;
					newMiddlePoint.Offset(offset);
					RoutingPoints.Insert(indexBridge, newMiddlePoint);
				}
				else {
					// With both ends fixed, four points A, A+offset, B+offset, B are inserted,
					// where A and B are the centres of the bridge's two halves. Example: bridge
					// (0,0)-(8,0), offset (0,2) gives (2,0), (2,2), (6,2), (6,0), a step with
					// right angles.
					if(!canMoveBridgeStartPoint && !canMoveBridgeEndPoint) {
						Point2D firstMiddlePoint = new Line(bridgeLine.StartPoint, middlePoint).CenterPoint;
						Point2D secondMiddlePoint = new Line(middlePoint, bridgeLine.EndPoint).CenterPoint;
						RoutingPoints.Insert(indexBridge, firstMiddlePoint);
						Point2D newMiddlePoint = firstMiddlePoint;
						newMiddlePoint.Offset(offset);
						RoutingPoints.Insert(indexBridge + 1, newMiddlePoint);
						newMiddlePoint = secondMiddlePoint;
						newMiddlePoint.Offset(offset);
						RoutingPoints.Insert(indexBridge + 2, newMiddlePoint);
						RoutingPoints.Insert(indexBridge + 3, secondMiddlePoint);
					}
					else if(!canMoveBridgeStartPoint) {
						Point2D middlePoint1 = new Line(bridgeLine.StartPoint, middlePoint).CenterPoint;
						RoutingPoints.Insert(indexBridge, middlePoint1);
						RoutingPoints.Insert(indexBridge + 1, middlePoint1);
						MoveBridge(indexBridge + 2, offset);
					}
					else if(!canMoveBridgeEndPoint) {
						Point2D middlePoint1 = new Line(middlePoint, bridgeLine.EndPoint).CenterPoint;
						RoutingPoints.Insert(indexBridge, middlePoint1);
						RoutingPoints.Insert(indexBridge + 1, middlePoint1);
						MoveBridge(indexBridge, offset);
					}
				}
			}
		}

		/// <summary>
		/// Unlike bridge indices, routing-point indices run from 0 to Count-1.
		/// </summary>
		public void MoveRoutingPoint(int indexRoutingPoint, Point2D offset) {
			if(indexRoutingPoint < 0 || indexRoutingPoint >= RoutingPoints.Count) throw new ArgumentOutOfRangeException("indexRoutingPoint", indexRoutingPoint, string.Format("Specified index must be in 0..{0} range", RoutingPoints.Count - 1));
			if(!offset.IsEmpty) {
				Point2D newPoint = RoutingPoints[indexRoutingPoint];
				newPoint.Offset(offset);
				RoutingPoints[indexRoutingPoint] = newPoint;
			}
		}

		/// <summary>
		/// Normalizes route controlpoints after the first bridge controlpoint to be <see cref="Geometry2D.Point2D.Empty"/> has moved.
		/// </summary>
		/// <remarks>
		/// <seealso cref="http://www.metaeditorsforum.com/archive/index.php?t-2548.html"/>
		/// </remarks>
		/// <example>
		/// Consider the following route:
		/// <code>
		/// 0; 0
		/// 0; 5
		/// 5; 5
		/// 5; 3
		/// 0; 3  
		/// 5; 3 &lt;= moved
		/// 5; 5
		/// 0; 5 
		/// 0; 3
		/// 5; 3
		/// 5; 5
		/// 0; 5
		/// </code>
		/// NormalizeRoutingPoints() will remove unnecessary points changing the route to be:
		/// <code>
		/// 0; 0
		/// 0; 5
		/// 5; 5
		/// 5; 3
		/// 0; 3 
		/// 5; 3
		/// 5; 5
		/// 0; 5
		/// </code>
		/// </example>
		protected internal void NormalizeRoutingPoints() {
			if(RoutingPoints.Count == 0) return;
			// Change events are held for the whole pass and released in the finally block, which
			// also runs on the early return below.
			RoutingPoints.DelayCollectionChangedEvent(true, true);
			try {
				//remove routing points at the same location as either start or end point
				for(int i = -1; i < RoutingPoints.Count; i++) {
					Point2D point1 = i == -1 ? StartPoint : RoutingPoints[i];
					for(int j = RoutingPoints.Count; j > i; j--) {
						Point2D point2 = j == RoutingPoints.Count ? EndPoint : RoutingPoints[j];
						if(point1 == point2) {
							bool pointsAreCollinearForTwoCutPointsExluding = false;
							if(i >= 0 && j < RoutingPoints.Count) {
								Point2D point3 = i == 0 ? StartPoint : RoutingPoints[i - 1];
								Point2D point4 = j == RoutingPoints.Count - 1 ? EndPoint : RoutingPoints[j + 1];
								// When the points just outside the loop differ in both X and Y,
								// one of the coinciding points is kept so that a corner remains.
								// Example: S, R0=(1,1), R1=(2,1), R2=(1,1), E with S and E
								// differing in both axes removes R2 and R1 but keeps R0.
								pointsAreCollinearForTwoCutPointsExluding = point3.X != point4.X && point3.Y != point4.Y;
							}
							int eraseFromIndex = j;
							// Example of the start case: i = -1 and R1 equal to StartPoint give
							// eraseCount = 1+1+1 = 3 for indices 1, 0, -1, which removes R1 and
							// R0.
							int eraseCount = j - i - (pointsAreCollinearForTwoCutPointsExluding ? 1 : 0) + 1;
							while(eraseCount > 0) {
								if(eraseFromIndex >= 0 && eraseFromIndex < RoutingPoints.Count) RoutingPoints.RemoveAt(eraseFromIndex);
								eraseFromIndex -= 1;
								eraseCount -= 1;
							}
							break;
						}
					}
				}
				if(RoutingPoints.Count == 0) return;
				//remove collinear routing points
				int k = 0;
				do {
					Point2D point1 = k == 0 ? StartPoint : RoutingPoints[k - 1];
					Point2D middlePoint = RoutingPoints[k];
					Point2D point2 = k == RoutingPoints.Count - 1 ? EndPoint : RoutingPoints[k + 1];
					if(point1.X == point2.X || point1.Y == point2.Y) RoutingPoints.RemoveAt(k);
					else k += 1;
				}
				while(k < RoutingPoints.Count);
			}
			finally {
				RoutingPoints.DelayCollectionChangedEvent(false, true);
			}
		}

		/// <summary>
		/// A change of routing engine regenerates the route when automatic rerouting is on.
		/// </summary>
		protected override void OnContainerRoutingEngineChanged(IElementContainer container) {
			base.OnContainerRoutingEngineChanged(container);
			if(RerouteAutomatically) Reroute(false);
		}

		[Description("Handles the MenuItem Click event for the context menu 'Reroute automatically' item.")]
		private void OnContextMenuRerouteAutomaticallyClicked(object sender, EventArgs e) {
			Guid instanceId = Guid.Empty;
			bool delayedUpdateFlagChange = false;
			if(ContextMenuObjects.Count > 1) {
				instanceId = DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent(instanceId, "Change RerouteAutomatically", "Change RerouteAutomatically flag value");
				// Container updates are batched for more than 30 objects, or for more than half of
				// the container's elements when more than 10 are selected. Example: 12 of 20
				// elements gives 12 > 10 and 12 > 20/2, so updates are batched.
				delayedUpdateFlagChange = ContextMenuObjects.Count > 30 || (ContextMenuObjects.Count > Container.Elements.Count / 2 && ContextMenuObjects.Count > 10);
				if(delayedUpdateFlagChange) Container.BeginUpdate(true, false, true);
			}
			foreach(ElementRoutingLine activeObject in ContextMenuObjects) activeObject.RerouteAutomatically = !activeObject.RerouteAutomatically;
			if(ContextMenuObjects.Count > 1) {
				if(delayedUpdateFlagChange) Container.EndUpdate(true, false, true);
				ActionUtility.RaiseEndAtomicActionEvent(instanceId, false);
			}
		}

		/// <summary>
		/// On insertion into a container the line reroutes unless the container is deserializing or
		/// the current operation is an undo or redo; in those cases the recorded routing points are
		/// kept. The pause marker is reset in every case.
		/// </summary>
		protected override bool OnFinalizeForContainer(IElementContainer container) {
			bool result = base.OnFinalizeForContainer(container);
			if(!container.Object.Deserializing) {
				bool doNotReroute = Application != null && (Application.CurrentInteractiveOperation == InteractiveOperation.Undo || Application.CurrentInteractiveOperation == InteractiveOperation.Redo);
				if(!doNotReroute && RerouteAutomatically) Reroute(false);
			}
			requestedRerouteDuringPause = false;
			return result;
		}

		protected override void OnPageScaleChanged() {
			base.OnPageScaleChanged();
			if(!Deserializing && RerouteAutomatically) Reroute(false);
		}

		protected override void OnPropertyChanged(BaseObject source, PropertyChangedEventArgs e) {
			// Becoming visible with a reroute pending runs the deferred forced reroute before the
			// change is propagated.
			if(!Deserializing && source == this && NeedToReroute && Visible && e.PropertyName == "Visible") Reroute(true);
			base.OnPropertyChanged(source, e);
		}

		/// <summary>
		/// Add assumes the new point is appended. It ensures a middle control point for bridge 0
		/// exists, then adds Start and Middle control points for the new last bridge, index Count.
		/// Remove drops control points for index Count+1, which no longer exists, or drops all of
		/// them when the line has collapsed to a single point. A Refresh without an element runs a
		/// full resync. The change events below are raised even during deserialization.
		/// </summary>
		protected virtual void OnRoutingPointsCollectionChanged(object sender, CollectionChangeEventArgs e) {
			if(!Deserializing) {
				switch(e.Action) {
					case CollectionChangeAction.Add: {
							bool hasNormalCut = false;
							foreach(ControlPoint controlPoint in ControlPoints) if(controlPoint is RoutingBridgeControlPoint && ((RoutingBridgeControlPoint)controlPoint).IndexBridge == 0) { hasNormalCut = true; break; }
							if(!hasNormalCut) ControlPoints.Add(new RoutingBridgeControlPoint(0, RoutingBridgeControlPointType.Middle));
							ControlPoints.Add(new RoutingBridgeControlPoint(RoutingPoints.Count, RoutingBridgeControlPointType.Start));
							ControlPoints.Add(new RoutingBridgeControlPoint(RoutingPoints.Count, RoutingBridgeControlPointType.Middle));
						}
						break;
					case CollectionChangeAction.Remove:
						for(int i = ControlPoints.Count - 1; i >= 0; i--) {
							if(ControlPoints[i] is RoutingBridgeControlPoint) {
								RoutingBridgeControlPoint routingBridgeControlPoint = (RoutingBridgeControlPoint)ControlPoints[i];
								if(routingBridgeControlPoint.IndexBridge == RoutingPoints.Count + 1 || (StartPoint == EndPoint && RoutingPoints.Count == 0)) ControlPoints.Remove(routingBridgeControlPoint);
							}
						}
						break;
					case CollectionChangeAction.Refresh:
						if(e.Element == null) UpdateRoutingControlPoints();
						break;
					default:
						throw new NotSupportedException(string.Format("Support for CollectionChangeAction.{0} is not implemented", e.Action));
				}
				NeedToUpdateInternalGeometry = true;
			}
			RaiseSizePositionChangedEvent();
			RaisePropertyChangedEvent("RoutingPoints");
		}

		/// <summary>
		/// A direct edit made outside deserialization and outside Reroute switches automatic
		/// rerouting off, so later endpoint moves do not regenerate the route. A whole-collection
		/// refresh (Refresh with no element) leaves the flag alone.
		/// </summary>
		protected virtual void OnRoutingPointsCollectionChanging(object sender, CollectionChangeEventArgs e) {
			if(!Deserializing && !Rerouting) {
				if(!((e.Action == CollectionChangeAction.Refresh) && (e.Element == null))) RerouteAutomatically = false;
			}
			RaisePropertyChangingEvent("RoutingPoints");
			RaiseSizePositionChangingEvent();
		}

		protected override void OnSizePositionChanged(EventArgs e) {
			// Drops the cached rounded routes whenever size or position changes, because their
			// shape depends on the current points.
			if(!Deserializing) Cache.Remove("RoundedRoute", true);
			base.OnSizePositionChanged(e);
		}

		protected override void OnStyleChanged(object sender, StylePropertyValueChangedEventArgs e) {
			// A change of the Rounding style invalidates the cached bounds, geometry and render
			// area, since the drawn shape changes with the rounding.
			if(!Deserializing && e.Source.Name == "Rounding") {
				Cache.Remove("Bounds", false);
				Cache.Remove("ElementGeometry", true);
				Cache.Remove("RenderArea", true);
			}
			base.OnStyleChanged(sender, e);
		}

		/// <summary>
		/// Removes every RoutingBridgeControlPoint, walking backwards so that removals do not shift
		/// indices still to be visited. Batching starts only at the first removal and the
		/// control-point events are re-hooked in the finally block.
		/// </summary>
		protected void RemoveAllRoutingControlPoints() {
			UnhookControlPointsEvents();
			bool controlPointsDelayCollectionChangedEvent = false;
			try {
				for(int i = ControlPoints.Count - 1; i >= 0; i--) {
					if(ControlPoints[i] is RoutingBridgeControlPoint) {
						if(!controlPointsDelayCollectionChangedEvent) {
							ControlPoints.DelayCollectionChangedEvent(true, true);
							controlPointsDelayCollectionChangedEvent = true;
						}
						ControlPoints.RemoveAt(i);
					}
				}
			}
			finally {
				if(controlPointsDelayCollectionChangedEvent) ControlPoints.DelayCollectionChangedEvent(false, true);
				HookControlPointsEvents();
			}
		}

		/// <summary>
		/// Reroutes the connector and generates the internal geometry (lines), using the routing engine.
		/// </summary>
		public void Reroute() {
			Reroute(true);
		}

		/// <summary>
		/// Reroutes the connector and generates the internal geometry (lines), using the routing engine.
		/// </summary>
		/// <param name="forceRerouting">The flag of forced rerouting.</param>
		public virtual void Reroute(bool forceRerouting) {
			if(Rerouting) {
				NeedToReroute = false;
				return;
			}
			bool enginePaused = Container != null && Container.RoutingEngine != null && Container.RoutingEngine.IsPaused;
			if(requestedRerouteDuringPause && enginePaused) return; //reroute already requested during pause
			// Example: the first call during a pause stores true and proceeds, but its result is
			// discarded below. The next call during the same pause returns at the line above.
			requestedRerouteDuringPause = enginePaused;
			if(!forceRerouting && !Visible) {
				NeedToReroute = true;
				return;
			}
			else NeedToReroute = false;
			if(Container == null || Container.RoutingEngine == null) {
				if(RoutingPoints.Count == 0) {
					RaiseSizePositionChangingEvent();
					NeedToUpdateInternalGeometry = true;
					RaiseSizePositionChangedEvent();
					UpdateRoutingControlPoints();
					return;
				}
			}
			Rerouting = true;
			// Clear and AddRange run under held events, so listeners see one change. Because
			// Rerouting is true, the changing handler does not switch automatic rerouting off.
			using(Point2DCollection routingPoints = GenerateRoutingPoints()) {
				if(!enginePaused) {
					RoutingPoints.DelayCollectionChangedEvent(true, true);
					RoutingPoints.Clear();
					RoutingPoints.AddRange(routingPoints);
					RoutingPoints.DelayCollectionChangedEvent(false, true);
				}
			}
			Rerouting = false;
		}

		/// <summary>
		/// Works like Move: the pivot is mapped by GetInvertedPoint, and the reroute flag field is
		/// cleared during the transform and restored afterwards. Scale factors of 1 and 1 return
		/// true without change.
		/// </summary>
		public override bool Scale(float scaleX, float scaleY, Point2D point) {
			if(scaleX != 1 || scaleY != 1) {
				if(!CanScale(scaleX, scaleY, point)) return false;
				point = GetInvertedPoint(point);
				bool currentRerouteAutomaticallyValue = rerouteAutomatically;
				if(currentRerouteAutomaticallyValue) rerouteAutomatically = false;
				try {
					TransformScale transform = new TransformScale(scaleX, scaleY, point);
					TransformRoutingPoints(transform);
					TransformStartAndEndPoints(transform);
				}
				finally {
					if(currentRerouteAutomaticallyValue) rerouteAutomatically = true;
				}
			}
			return true;
		}

		[Description("Serializes the data part for the element.")]
		protected override void SerializeData(StructuredSerializationArchive archive) {
			base.SerializeData(archive);
			archive.WriteVersion(1, 0, 0, 0);
			archive.WriteObject(routingPoints);
		}

		[Description("Serializes the object info part for the element.")]
		protected override void SerializeObjectInfo(StructuredSerializationArchive archive) {
			base.SerializeObjectInfo(archive);
			archive.WriteVersion(1, 0, 0, 2);
			DomSerializationHelper.WritePoint2D(archive, startPoint);
			DomSerializationHelper.WritePoint2D(archive, endPoint);
			archive.Write(rerouteAutomatically);
		}

		/// <summary>
		/// Applies the operation to every routing point through a one-item queue, then flags the
		/// geometry for rebuilding.
		/// </summary>
		protected virtual void TransformRoutingPoints(ITransformOperation operation) {
			if(!operation.IsEmpty) {
				RaiseSizePositionChangingEvent();
				using(TransformOperationQueue transformQueue = new TransformOperationQueue(routingPoints.GetUnitType())) {
					transformQueue.Enqueue(operation);
					RoutingPoints.Transform(transformQueue);
				}
				NeedToUpdateInternalGeometry = true;
				RaiseSizePositionChangedEvent();
			}
		}

		/// <summary>
		/// Writes the fields directly instead of using the setters, so UpdateNeighbourRoutingPoint
		/// does not run. The line then reroutes or flags its geometry. Changed events are raised in
		/// the reverse order of the changing events.
		/// </summary>
		protected virtual void TransformStartAndEndPoints(ITransformOperation operation) {
			if(!operation.IsEmpty) {
				RaisePropertyChangingEvent("StartPoint");
				RaisePropertyChangingEvent("EndPoint");
				RaiseSizePositionChangingEvent();
				TransformOperationQueue transformQueue = new TransformOperationQueue(startPoint.GetUnitType());
				using(transformQueue) {
					transformQueue.Enqueue(operation);
					startPoint = transformQueue.TransformPoint(startPoint);
				}
				transformQueue = new TransformOperationQueue(EndPoint.GetUnitType());
				using(transformQueue) {
					transformQueue.Enqueue(operation);
					endPoint = transformQueue.TransformPoint(endPoint);
				}
				if(RerouteAutomatically) Reroute(false);
				else NeedToUpdateInternalGeometry = true;
				RaiseSizePositionChangedEvent();
				RaisePropertyChangedEvent("EndPoint");
				RaisePropertyChangedEvent("StartPoint");
			}
		}

		/// <summary>
		/// The flag is cleared first. The previous geometry is registered with DisposableObjects
		/// under Root, or under this element when it has a ProxyOwner, instead of being disposed
		/// immediately.
		/// </summary>
		protected void UpdateInternalGeometry() {
			NeedToUpdateInternalGeometry = false;
			if(internalGeometry != null && internalGeometry is IDisposable) DisposableObjects.AddDisposableObject(ProxyOwner == null ? Root : this, (IDisposable)internalGeometry, false);
			internalGeometry = GenerateInternalGeometry();
		}

		/// <summary>
		/// Runs only for manually routed lines. It shifts the routing point next to the moved
		/// endpoint so that their shared segment keeps its axis. Example: old start (0,0), new
		/// start (3,4), neighbour (0,10) shares X, so it becomes (3,10) and the segment stays
		/// vertical. Action recording is suspended during the edit.
		/// </summary>
		internal void UpdateNeighbourRoutingPoint(PlugPointType plugPointType, Point2D oldPointLocation, Point2D newPointLocation) {
			if(!RerouteAutomatically) {
				Document doc = Document;
				bool recordingActions = false;
				if(doc != null && doc.RecordingActions) {
					recordingActions = true;
					doc.RecordingActions = false;
				}
				bool currentRerouteAutomaticallyValue = rerouteAutomatically;
				if(currentRerouteAutomaticallyValue) rerouteAutomatically = false;
				try {
					if(RoutingPoints.Count > 0) {
						int index = plugPointType == PlugPointType.Start ? 0 : RoutingPoints.Count - 1;
						Point2D currentNeighbourRoutePoint = RoutingPoints[index];
						// If the neighbour already sits at the new location, no shift is made, but
						// normalization still runs.
						if(currentNeighbourRoutePoint != newPointLocation) {
							if(currentNeighbourRoutePoint.X == oldPointLocation.X) { //we are moving only one point or a point that is very close to other points
								currentNeighbourRoutePoint.Offset(new Point2D(newPointLocation.X - oldPointLocation.X, MeasurementUnit.Empty));
								RoutingPoints[index] = currentNeighbourRoutePoint;
							}
							else if(currentNeighbourRoutePoint.Y == oldPointLocation.Y) { //we are moving only one point or a point that is very close to other points
								currentNeighbourRoutePoint.Offset(new Point2D(MeasurementUnit.Empty, newPointLocation.Y - oldPointLocation.Y));
								RoutingPoints[index] = currentNeighbourRoutePoint;
							}
						}
						NormalizeRoutingPoints();
					}
					else if(StartPoint.X != EndPoint.X && StartPoint.Y != EndPoint.Y) RoutingPoints.Add(new Point2D(StartPoint.X, EndPoint.Y));
				}
				finally {
					if(currentRerouteAutomaticallyValue) rerouteAutomatically = true;
					if(recordingActions) doc.RecordingActions = true;
				}
			}
		}

		/// <summary>
		/// Removes bridge control points whose index exceeds Count, or all of them when the line
		/// has no routing points and start equals end. It then adds Start and Middle control points
		/// for each index above the highest one still present, up to Count. Index 0 gets only a
		/// Middle point. Example: Count 2 with bridge 0 present adds Start1, Middle1, Start2,
		/// Middle2.
		/// </summary>
		protected virtual void UpdateRoutingControlPoints() {
			// When there are no control points yet, the control-point events are not unhooked or
			// re-hooked around the update.
			bool delayControlPoints = ControlPoints.Count == 0; //this fixes the control points missing bug
			if(!delayControlPoints) UnhookControlPointsEvents();
			bool controlPointDelayEvent = false;
			try {
				int maxIndexBridgeControlPoint = -1;
				for(int i = ControlPoints.Count - 1; i >= 0; i--) {
					if(ControlPoints[i] is RoutingBridgeControlPoint) {
						RoutingBridgeControlPoint routingBridgeControlPoint = (RoutingBridgeControlPoint)ControlPoints[i];
						if((routingBridgeControlPoint.IndexBridge > RoutingPoints.Count) || (RoutingPoints.Count == 0 && StartPoint == EndPoint)) {
							if(!controlPointDelayEvent) {
								ControlPoints.DelayCollectionChangedEvent(true, true);
								controlPointDelayEvent = true;
							}
							ControlPoints.RemoveAt(i);
						}
						else if(maxIndexBridgeControlPoint < routingBridgeControlPoint.IndexBridge) maxIndexBridgeControlPoint = routingBridgeControlPoint.IndexBridge;
					}
				}
				if(!(RoutingPoints.Count == 0 && StartPoint == EndPoint)) {
					for(int i = maxIndexBridgeControlPoint + 1; i <= RoutingPoints.Count; i++) {
						if(!controlPointDelayEvent) {
							ControlPoints.DelayCollectionChangedEvent(true, true);
							controlPointDelayEvent = true;
						}
						if(i > 0) ControlPoints.Add(new RoutingBridgeControlPoint(i, RoutingBridgeControlPointType.Start));
						ControlPoints.Add(new RoutingBridgeControlPoint(i, RoutingBridgeControlPointType.Middle));
					}
				}
			}
			finally {
				if(controlPointDelayEvent) ControlPoints.DelayCollectionChangedEvent(false, true);
				if(!delayControlPoints) HookControlPointsEvents();
			}
		}

		#endregion


		#region Public properties.

		[Description("The read-only set of flags that define built-in capabilities of this element.")]
		[Recordable(false)]
		[ReadOnly(true)]
		[Category("Behavior")]
		public override ElementCapabilities Capabilities {
			// Rotation is absent from this capability set, in line with BuildBehavior removing the
			// rotation attribute.
			get { return ElementCapabilities.CanChangeAspectRatio | ElementCapabilities.CanChangeEndPoint | ElementCapabilities.CanChangeHeight | ElementCapabilities.CanChangeLocationX | ElementCapabilities.CanChangeLocationY | ElementCapabilities.CanChangePinPointOffsetX | ElementCapabilities.CanChangePinPointOffsetY | ElementCapabilities.CanChangeStartPoint | ElementCapabilities.CanChangeWidth | ElementCapabilities.CanCombine | ElementCapabilities.CanConvert | ElementCapabilities.CanEditText | ElementCapabilities.CanGroup | ElementCapabilities.CanSelect | ElementCapabilities.CanShowContextMenu; }
		}

		[Description("The coordinates of the routing line's end point.")]
		[Browsable(true)]
		[Hookable(false)]
		[Recordable(true)]
		public override Point2D EndPoint {
			get { return endPoint; }
			// The order is: changing events, neighbour routing-point adjustment (manual mode
			// only), then either a non-forced reroute or a geometry flag, then changed events.
			set {
				if(endPoint != value) {
					RaisePropertyChangingEvent("EndPoint");
					RaiseSizePositionChangingEvent();
					Point2D oldEndPoint = endPoint;
					endPoint = value;
					UpdateNeighbourRoutingPoint(PlugPointType.End, oldEndPoint, endPoint);
					if(RerouteAutomatically) Reroute(false);
					else NeedToUpdateInternalGeometry = true;
					RaiseSizePositionChangedEvent();
					RaisePropertyChangedEvent("EndPoint");
				}
			}
		}

		[Browsable(false)]
		public override string FriendlyTypeName {
			// Returns "RoutingLine" unless the base name differs from the runtime type name, in
			// which case the base name wins.
			get {
				string result = "RoutingLine";
				string typeName = base.FriendlyTypeName;
				if(typeName != GetType().Name) result = typeName;
				return result;
			}
		}

		[Hookable(false)]
		[Recordable(false)]
		protected IGeometryPrimitive InternalGeometry {
			// A pending reroute is run first with action recording suspended so that it is not
			// recorded. The geometry is then rebuilt if flagged. After disposal, the last field
			// value is returned, which ExecuteDispose set to null.
			get {
				if(!Disposed && !Disposing && NeedToReroute && Visible) {
					Document doc = Document;
					bool recordingActions = false;
					if(doc != null && doc.RecordingActions) {
						recordingActions = true;
						doc.RecordingActions = false;
					}
					try {
						Reroute(true);
					}
					finally {
						if(recordingActions) doc.RecordingActions = true;
					}
				}
				if(NeedToUpdateInternalGeometry && !Disposed && !Disposing) UpdateInternalGeometry();
				return internalGeometry;
			}
		}

		[Browsable(false)]
		public override Point2D Location {
			get { return base.Location; }
			set { base.Location = value; }
		}

		[Recordable(false)]
		protected bool NeedToReroute {
			get { return needToReroute; }
			set { if(needToReroute != value) needToReroute = value; }
		}

		[Recordable(false)]
		protected bool NeedToUpdateInternalGeometry {
			get { return needToUpdateInternalGeometry; }
			set { if(needToUpdateInternalGeometry != value) needToUpdateInternalGeometry = value; }
		}

		[Recordable(true)]
		[Description("Flag that specifies whether the internal geometry will automatically be regenerated each time there is an event that could result in rerouting of the connector.")]
		[Category("Behavior")]
		public bool RerouteAutomatically {
			get { return rerouteAutomatically; }
			set {
				if(rerouteAutomatically != value) {
					RaisePropertyChangingEvent("RerouteAutomatically");
					rerouteAutomatically = value;
					if(rerouteAutomatically) Reroute(false);
					RaisePropertyChangedEvent("RerouteAutomatically");
				}
			}
		}

		[Recordable(true)]
		protected internal bool Rerouting {
			get { return rerouting; }
			set {
				if(rerouting != value) {
					RaisePropertyChangingEvent("Rerouting");
					rerouting = value;
					RaisePropertyChangedEvent("Rerouting");
				}
			}
		}

		[Hookable(true)]
		[Recordable(false)]
		[MergableProperty(false)]
		[InvalidateOnChanging(true)]
		[InvalidateOnChanged(true)]
		[Browsable(false)]
		protected internal Point2DCollection RoutingPoints {
			// Performs the same lazy reroute as InternalGeometry, so any read can replace the
			// collection's contents. Null after disposal.
			get {
				if(!Disposed && !Disposing && NeedToReroute && Visible) {
					Document doc = Document;
					bool recordingActions = false;
					if(doc != null && doc.RecordingActions) {
						recordingActions = true;
						doc.RecordingActions = false;
					}
					try {
						Reroute(true);
					}
					finally {
						if(recordingActions) doc.RecordingActions = true;
					}
				}
				return routingPoints;
			}
			// Null is rejected. Control points are resynced before the new collection is hooked.
			// The old collection goes to DisposableObjects for deferred disposal. Deserialization
			// assigns the field directly and does not pass through here.
			set {
				if(routingPoints != value) {
					if(value == null) throw new ArgumentNullException("value");
					RaisePropertyChangingEvent("RoutingPoints");
					RaiseSizePositionChangingEvent();
					UnhookRoutingPointsEvents();
					Point2DCollection oldRoutingPoints = routingPoints;
					routingPoints = value;
					UpdateRoutingControlPoints();
					HookRoutingPointsEvents();
					if(oldRoutingPoints != null) DisposableObjects.AddDisposableObject(ProxyOwner == null ? Root : this, oldRoutingPoints, false);
					NeedToUpdateInternalGeometry = true;
					RaiseSizePositionChangedEvent();
					RaisePropertyChangedEvent("RoutingPoints");
				}
			}
		}

		[Browsable(false)]
		public override ElementShapeType ShapeType {
			get { return ElementShapeType.OneDimensional; }
		}

		[Browsable(false)]
		public override Size2D Size {
			get { return base.Size; }
			set { base.Size = value; }
		}

		[Description("The coordinates of the routing line's start point.")]
		[Browsable(true)]
		[Hookable(false)]
		[Recordable(true)]
		public override Point2D StartPoint {
			get { return startPoint; }
			set {
				if(startPoint != value) {
					RaisePropertyChangingEvent("StartPoint");
					RaiseSizePositionChangingEvent();
					Point2D oldStartPoint = startPoint;
					startPoint = value;
					UpdateNeighbourRoutingPoint(PlugPointType.Start, oldStartPoint, startPoint);
					if(RerouteAutomatically) Reroute(false);
					else NeedToUpdateInternalGeometry = true;
					RaiseSizePositionChangedEvent();
					RaisePropertyChangedEvent("StartPoint");
				}
			}
		}

		/// <summary>
		/// The getter derives the unit type from the start-to-end line. Besides the base call, this
		/// setter itself only sets the new unit type on the start and end points; it does not touch
		/// the routing points.
		/// </summary>
		public override MeasurementUnitType UnitType {
			get {
				bool isEmpty;
				return new Line(startPoint, endPoint).GetUnitType(out isEmpty);
			}
			set {
				RaisePropertyChangingEvent("UnitType");
				base.UnitType = value;
				startPoint.SetUnitType(value);
				endPoint.SetUnitType(value);
				RaisePropertyChangedEvent("UnitType");
			}
		}

		#endregion

	}
}
