/*
 * Wraps a chain of connected Bezier curves as a one-dimensional diagram element and keeps the
 * element's ControlPoints list in step with the curve's control points and shared points. Every
 * path that installs a curve (constructors, DeserializeData, the InternalCurve setter) sets the
 * curve, rebuilds the handles with UpdateBezierCurvesControlPoints, then hooks the curve's change
 * events. Those events are relayed as element property and size/position change events, and they
 * add or remove handles one at a time. CompleteContextMenu records what lies under the mouse in
 * the contextMenu fields, and the click handlers later act on that stored state. Points are also
 * exposed as one flat, fixed-length list through IExposeGeometryPoints, and the element converts
 * to a closed polyspline.
 */
#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
using IxdaLio.Utility;

#endregion Using directives

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Connected Bezier curves.
	/// </summary>
	[Description("Connected Bezier curves")]
	public class ElementBezierCurves : PrimitiveElement, ITraversableHierarchicalObject, IHierarchicalObject, ICloneable, IExposeGeometryPoints
	{
		#region Fields

		/// <summary>
		/// The contextMenu fields hold what CompleteContextMenu found under the mouse, so that a
		/// click handler running later knows which curve, endpoint, shared point or location to act
		/// on. They are only meaningful for the menu that was last built.
		/// </summary>
		private Point2D contextMenuBreakPointLocation;
		private int contextMenuCurveIndex;
		private ElementPointPositionType contextMenuEndpointType;
		private BezierCurvesSharedControlPoint contextMenuSharedControlPoint;
		/// <summary>
		/// Count of InternalCurve.ControlPoints taken when a whole-collection Refresh starts. After
		/// the Refresh, the handles are rebuilt only if the count changed.
		/// </summary>
		private int controlPointsCountBeforeRefresh;
		/// <summary>
		/// The geometry this element draws. The setter, the constructors and DeserializeData
		/// replace it, and each of them hooks the change events of the new curve.
		/// </summary>
		private BezierCurves curve;
		/// <summary>
		/// Created lazily by the Points getter and dropped on dispose.
		/// </summary>
		private ElementGeometryPoints points;
		/// <summary>
		/// Same role as controlPointsCountBeforeRefresh, but for InternalCurve.SharedPoints.
		/// </summary>
		private int sharedPointsCountBeforeRefresh;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public ElementBezierCurves()
		{
			contextMenuEndpointType = ElementPointPositionType.StartPoint;
			// -1 means no curve section has been picked from a context menu yet.
			contextMenuCurveIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty;
			curve = IxdaLio.DrariRix.Geometry2D.BezierCurves.Empty;
			// Marks this element as the owner of the shared points before any handles are built
			// for them.
			curve.SharedPoints.SetOwnerElement(this);
			// The handles are built first and the curve events are hooked afterwards. Every
			// constructor that takes a curve, and DeserializeData, follow this same order.
			UpdateBezierCurvesControlPoints();
			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ElementBezierCurves(BezierCurve curve)
		{
			contextMenuEndpointType = ElementPointPositionType.StartPoint;
			contextMenuCurveIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty;
			// Wraps the single curve in a new collection. The bezierCurves overload below keeps
			// the passed instance itself.
			this.curve = new BezierCurves(curve);
			this.curve.SharedPoints.SetOwnerElement(this);
			UpdateBezierCurvesControlPoints();
			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ElementBezierCurves(BezierCurves bezierCurves)
		{
			contextMenuEndpointType = ElementPointPositionType.StartPoint;
			contextMenuCurveIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty;
			curve = bezierCurves;
			curve.SharedPoints.SetOwnerElement(this);
			UpdateBezierCurvesControlPoints();
			HookInternalGeometryEvents();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected ElementBezierCurves(StructuredDeserializationArchive archive) : base(archive)
		{
			// Leaves curve unset. DeserializeData reads it from the archive, then builds the
			// handles and hooks the events.
			contextMenuEndpointType = ElementPointPositionType.StartPoint;
			contextMenuCurveIndex = -1;
			contextMenuBreakPointLocation = Point2D.Empty;
		}

		#endregion Constructors

		#region Methods

		protected override ElementBehavior BuildBehavior()
		{
			ElementBehavior behavior = base.BuildBehavior();
			// Showing every attribute in the selected state includes GeometryControlPoints, which
			// the context menu checks before it offers the control-point items.
			behavior.ShowInSelectedState = ShowElementAttributes.All;
			return behavior;
		}

		/// <summary>
		/// Determines if the element can be converted to closed figure.
		/// </summary>
		public override bool CanConvertToClosedFigure()
		{
			// Closing the curves depends only on CanBeConverted.
			if (!CanBeConverted())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Determines if the element can be converted to open figure.
		/// </summary>
		public override bool CanConvertToOpenFigure()
		{
			// The element is already an open figure, so it never offers this conversion.
			// ConvertToOpenFigure throws for the same reason.
			return false;
		}

		/// <summary>
		/// Completes the context menu for the element or set of selected elements.
		/// </summary>
		/// <param name="activeObjects">The list with the currently active object(s).</param>
		/// <param name="context">The context for the current context menu.</param>
		/// <param name="interactiveLogicalLocation">The mouse position in interactive logical coordinates.</param>
		/// <param name="menu">The menu to be completed.</param>
		public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
		{
			base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

			// Adds items only for the element context, and only when exactly one object is
			// targeted. Each item is inserted at menuItemIndex, counting up from 0, so these items
			// appear above whatever the base call added.
			if (context == ContextMenuContext.Element)
			{
				MenuItem menuItem = null;

				// A trailing separator is needed only if the base call already put items in the
				// menu.
				bool addSeperator = menu.MenuItems.Count > 0;
				int menuItemIndex = 0;
				if (ContextMenuObjects.Count == 1)
				{
					Point2D pageLocation = CoordinateConverter.WorldToPage(this, interactiveLogicalLocation);
					// First case: the mouse is on the start or end plug point. Only that case
					// offers the toggle for the control handle next to that endpoint.
					PlugPoint plugPoint = HitTestElementPoint(typeof(PlugPoint), pageLocation, true) as PlugPoint;
					if (plugPoint != null &&
						(plugPoint.PositionType == ElementPointPositionType.StartPoint ||
						plugPoint.PositionType == ElementPointPositionType.EndPoint))
					{
						// The toggle appears only if control points are shown in the element's
						// current state, which is either selected or normal.
						if ((Selected && (Behavior.ShowInSelectedState & ShowElementAttributes.GeometryControlPoints) != 0) ||
							(!Selected && (Behavior.ShowInNormalState & ShowElementAttributes.GeometryControlPoints) != 0))
						{
							BezierCurvesElementControlPoint bezierPoint = GetBezierControlPoint(plugPoint.PositionType);
							if (bezierPoint != null)
							{
								// Remembered for OnContextMenuControlPointItemClicked, which looks
								// the handle up again from this endpoint type.
								contextMenuEndpointType = plugPoint.PositionType;
								menuItem = new MenuItem("Control point", new EventHandler(OnContextMenuControlPointItemClicked));
								menuItem.Checked = bezierPoint.Visible;
								menu.MenuItems.Add(menuItemIndex, menuItem);
								menuItemIndex++;
							}
						}
					}
					else
					{
						// Second case: the mouse is on an interior shared point. This case offers
						// delete, the paired handle toggle and the three shared point types. The
						// types are shown as radio items checked from the point's current Type.
						BezierCurvesSharedControlPoint sharedControlPoint = HitTestElementPoint(typeof(BezierCurvesSharedControlPoint), pageLocation, true) as BezierCurvesSharedControlPoint;
						if (sharedControlPoint != null)
						{
							// Stored so the delete, type-change and handle-toggle handlers act on
							// this same shared point.
							contextMenuSharedControlPoint = sharedControlPoint;
							menuItem = new MenuItem("Delete point", new EventHandler(OnContextMenuDeleteSharedPointItemClicked));
							menu.MenuItems.Add(menuItemIndex, menuItem);
							menuItemIndex++;
							menu.MenuItems.Add(menuItemIndex, new MenuItem("-"));
							menuItemIndex++;
							if ((Selected && (Behavior.ShowInSelectedState & ShowElementAttributes.GeometryControlPoints) != 0) ||
								(!Selected && (Behavior.ShowInNormalState & ShowElementAttributes.GeometryControlPoints) != 0))
							{
								menuItem = new MenuItem("Control points", new EventHandler(OnContextMenuSharedPointControlPointsItemClicked));
								// Handle 1 stands for the pair. The toggle handler sets handle 2
								// to match it, so both handles carry the same visibility.
								BezierCurvesElementControlPoint bezierPoint = GetBezierControlPoint(sharedControlPoint.BezierCurvesSharedPointIndex, 1);
								menuItem.Checked = bezierPoint.Visible;
								menu.MenuItems.Add(menuItemIndex, menuItem);
								menuItemIndex++;
							}

							menu.MenuItems.Add(menuItemIndex, new MenuItem("-"));
							menuItemIndex++;
							BezierCurvesSharedPoint sharedPoint = InternalCurve.SharedPoints[sharedControlPoint.BezierCurvesSharedPointIndex];
							menuItem = new MenuItem("Symmetric", new EventHandler(OnContextMenuSymmetricSharedPointClicked));
							menuItem.Checked = (sharedPoint.Type == BezierCurvesSharedPointType.Symmetric);
							menuItem.RadioCheck = menuItem.Checked;
							menu.MenuItems.Add(menuItemIndex, menuItem);
							menuItemIndex++;
							menuItem = new MenuItem("Asymmetric", new EventHandler(OnContextMenuAsymmetricSharedPointClicked));
							menuItem.Checked = (sharedPoint.Type == BezierCurvesSharedPointType.Asymmetric);
							menuItem.RadioCheck = menuItem.Checked;
							menu.MenuItems.Add(menuItemIndex, menuItem);
							menuItemIndex++;
							menuItem = new MenuItem("Cubic", new EventHandler(OnContextMenuCubicSharedPointClicked));
							menuItem.Checked = (sharedPoint.Type == BezierCurvesSharedPointType.Cubic);
							menuItem.RadioCheck = menuItem.Checked;
							menu.MenuItems.Add(menuItemIndex, menuItem);
							menuItemIndex++;
						}
						else
						{
							// Third case: the mouse is on the outline itself. The section under it
							// can be split, deleted or converted.
							if (CanBeConverted())
							{
								Point2D containerLocation = CoordinateConverter.WorldToContainer(this, interactiveLogicalLocation);
								// Snaps the clicked container point onto the nearest point of the
								// outline, within the default hit-test pad.
								ConvertToClosestLocationOnGeometryOutline(ref containerLocation, GetDefaultHitTestPadSize());
								// The snapped point is stored in untransformed geometry
								// coordinates, which is the form BreakCurve receives. It is
								// transformed back to page coordinates only so the section under
								// it can be hit-tested.
								containerLocation = GetInvertedPoint(containerLocation);
								pageLocation = CoordinateConverter.ContainerToPage(this, GetTransformedPoint(containerLocation));
								int sectionIndex = HitTestSection(pageLocation, GetDefaultHitTestPadSize());
								if (sectionIndex != -1)
								{
									contextMenuCurveIndex = sectionIndex;
									contextMenuBreakPointLocation = containerLocation;
									menuItem = new MenuItem("Add point", new EventHandler(OnContextMenuAddBreakPointItemClicked));
									menu.MenuItems.Add(menuItemIndex, menuItem);
									menuItemIndex++;
									// Deleting is offered only when at least one curve would
									// remain.
									if (InternalCurve.CurveCount > 1)
									{
										menuItem = new MenuItem("Delete curve", new EventHandler(OnContextMenuDeleteCurveItemClicked));
										menu.MenuItems.Add(menuItemIndex, menuItem);
										menuItemIndex++;
									}
									menu.MenuItems.Add(menuItemIndex, new MenuItem("-"));
									menuItemIndex++;
									menuItem = new MenuItem("Curve to line", new EventHandler(OnContextMenuCurveToLineItemClicked));
									menu.MenuItems.Add(menuItemIndex, menuItem);
									menuItemIndex++;
									menuItem = new MenuItem("Curve to arc", new EventHandler(OnContextMenuCurveToArcItemClicked));
									menu.MenuItems.Add(menuItemIndex, menuItem);
									menuItemIndex++;
									menuItem = new MenuItem("Curve to cardinal curve", new EventHandler(OnContextMenuCurveToCardinalCurveItemClicked));
									menu.MenuItems.Add(menuItemIndex, menuItem);
									menuItemIndex++;
								}
							}
						}
					}
				}

				// Puts a separator between this element's items and the base items, and only when
				// both groups exist.
				if (addSeperator && menuItemIndex > 0)
				{
					menu.MenuItems.Add(menuItemIndex, new MenuItem("-"));
				}
			}
		}

		public override Element ConvertToClosedFigure()
		{
			ElementPolyspline poly = new ElementPolyspline();
			// Saved before CopyInternalData runs and restored afterwards, so the new polyspline
			// keeps the selected-state display setting it had on construction.
			ShowElementAttributes savedAttributes = poly.Behavior.ShowInSelectedState;
			CopyInternalData(this, poly);
			Polyspline polyspline = new Polyspline();
			polyspline.AddToTail(InternalCurve);
			// Closing the figure joins the end of the last curve back to the start of the first
			// one.
			polyspline.CloseFigure();
			poly.InternalPolyspline = polyspline;
			poly.Behavior.ShowInSelectedState = savedAttributes;
			return poly;
		}

		public override Element ConvertToOpenFigure()
		{
			throw new NotSupportedException("Conversion to open figure is not supported - element already represents open figure");
		}

		#region IExposeGeometryPoints Members

		int IExposeGeometryPoints.AddPoint(Point2D point)
		{
			// The number of points is fixed by the curve count. Points are added and removed
			// through the context menu operations, not through this interface.
			throw new NotSupportedException("Adding or removing geometry points is not supported");
		}

		void IExposeGeometryPoints.ClearPoints()
		{
			throw new NotSupportedException("Adding or removing geometry points is not supported");
		}

		void IExposeGeometryPoints.CopyPointsTo(Point2D[] array, int index)
		{
			// Copies the points in transformed coordinates.
			BezierCurves curves = GetTransformedGeometryPrimitive(InternalCurve) as BezierCurves;
			curves.CopyTo(array, index);
			// Only a copy made by GetTransformedGeometryPrimitive is disposed; the element's own
			// curve is left alone.
			if (curves != InternalCurve)
				curves.Dispose();
		}

		/// <summary>
		/// Flat point order: start point, then for each curve its ControlPoint1, its ControlPoint2
		/// and its end point. Index 0 and the last index go through the StartPoint and EndPoint
		/// properties. Every other index is read from the internal curve and then transformed.
		/// </summary>
		Point2D IExposeGeometryPoints.GetPoint(int index)
		{
			if (index == 0)
			{
				return StartPoint;
			}
			else if (index == ((IExposeGeometryPoints) this).PointsCount - 1)
			{
				return EndPoint;
			}
			else
			{
				// Example with 2 curves (7 points): index 3 falls in curve 0 and (3-1)%3=2 gives
				// its EndPoint. Index 4 gives (4-4)/3+1=1 and (4-1)%3=0, so curve 1's
				// ControlPoint1. Index 5 gives curve 1's ControlPoint2.
				int curveIndex = index < 4 ? 0 : (index - 4) / 3 + 1;
				BezierCurve curve = InternalCurve.GetCurve(curveIndex);
				Point2D point = Point2D.Empty;
				switch ((index - 1) % 3)
				{
					case 0:
						point = curve.ControlPoint1;
						break;
					case 1:
						point = curve.ControlPoint2;
						break;
					case 2:
						point = curve.EndPoint;
						break;
				}
				return GetTransformedPoint(point);
			}
		}

		IEnumerator IExposeGeometryPoints.GetPointsEnumerator()
		{
			// Returns an enumerator over a snapshot array, so later edits to the element do not
			// show up in an enumeration already in progress.
			Point2D[] points = new Point2D[((IExposeGeometryPoints) this).PointsCount];
			((IExposeGeometryPoints) this).CopyPointsTo(points, 0);
			Point2DCollection points2D = new Point2DCollection(points, 0);
			return points2D.GetEnumerator();
		}

		void IExposeGeometryPoints.InsertPoint(int index, Point2D point)
		{
			throw new NotSupportedException("Adding or removing geometry points is not supported");
		}

		void IExposeGeometryPoints.RemovePoint(int index)
		{
			throw new NotSupportedException("Adding or removing geometry points is not supported");
		}

		/// <summary>
		/// Uses the same index mapping as GetPoint. The incoming point is in transformed
		/// coordinates and is inverted back before it is stored in the internal curve.
		/// </summary>
		void IExposeGeometryPoints.SetPoint(int index, Point2D point)
		{
			if (index == 0)
			{
				StartPoint = point;
				return;
			}
			else if (index == ((IExposeGeometryPoints) this).PointsCount - 1)
			{
				EndPoint = point;
				return;
			}
			int curveIndex = index < 4 ? 0 : (index - 4) / 3 + 1;
			BezierCurve curve = InternalCurve.GetCurve(curveIndex);
			// Undoes the element transform, the reverse of the GetTransformedPoint call in
			// GetPoint.
			point = GetInvertedPoint(point);
			switch ((index - 1) % 3)
			{
				case 0:
					InternalCurve.ControlPoints[curveIndex].ControlPoint1 = point;
					break;
				case 1:
					InternalCurve.ControlPoints[curveIndex].ControlPoint2 = point;
					break;
				case 2:
					// A curve's end point is stored as the next shared point. For example, index 3
					// (end of curve 0) writes SharedPoints[1], the point that curve 0 shares with
					// curve 1.
					InternalCurve.SharedPoints[curveIndex + 1].Location = point;
					break;
			}
		}

		#endregion IExposeGeometryPoints Members

		/// <summary>
		/// Deserializes the data part for the element.
		/// </summary>
		[Description("Deserializes the data part for the element.")]
		protected override void DeserializeData(StructuredDeserializationArchive archive)
		{
			base.DeserializeData(archive);
			// Reads the same version and then the same object that SerializeData writes; the two
			// must stay in that order.
			archive.ReadVersion(1, 0, 0, 0);
			curve = archive.ReadObject() as BezierCurves;
			// The curve was just replaced from the archive. The handles are rebuilt against it
			// before its events are hooked, matching the constructors.
			UpdateBezierCurvesControlPoints();
			HookInternalGeometryEvents();
		}

		protected internal override void DrawShape(IRenderEngine engine)
		{
			Rendering.DrawGeometryPrimitive(engine, InternalCurve);
		}

		protected override void ExecuteDispose()
		{
			// The events are unhooked before disposing, so no change notification from the curve
			// reaches an element that is being torn down.
			UnhookInternalGeometryEvents();
			if (curve != null)
			{
				curve.Dispose();
				curve = null;
			}
			points = null;
			contextMenuSharedControlPoint = null;
			base.ExecuteDispose();
		}

		/// <summary>
		/// Finds the handle next to an endpoint: ControlPoint1 of curve 0 for the start,
		/// ControlPoint2 of the last curve for the end. It searches from the end of ControlPoints
		/// and returns null if no handle matches.
		/// </summary>
		internal BezierCurvesElementControlPoint GetBezierControlPoint(ElementPointPositionType endpointType)
		{
			for (int i = ControlPoints.Count - 1; i >= 0; i--)
			{
				if (ControlPoints[i] is BezierCurvesElementControlPoint)
				{
					BezierCurvesElementControlPoint bezierPoint = (BezierCurvesElementControlPoint) ControlPoints[i];
					if (endpointType == ElementPointPositionType.StartPoint)
					{
						if (bezierPoint.BezierCurveControlPointIndex == 1 && bezierPoint.BezierCurvesElementIndex == 0)
						{
							return bezierPoint;
						}
					}
					else if (endpointType == ElementPointPositionType.EndPoint)
					{
						if (bezierPoint.BezierCurveControlPointIndex == 2 && bezierPoint.BezierCurvesElementIndex == InternalCurve.CurveCount - 1)
						{
							return bezierPoint;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Only interior shared points (1 to CurveCount-1) have a handle pair. Handle 1 is
		/// ControlPoint2 of the curve before the shared point, and handle 2 is ControlPoint1 of the
		/// curve after it. For example, shared point 2 maps to curve 1's ControlPoint2 and curve
		/// 2's ControlPoint1. Returns null if no handle matches.
		/// </summary>
		internal BezierCurvesElementControlPoint GetBezierControlPoint(int indexSharedPoint, int indexControlPoint)
		{
			if (indexSharedPoint < 1 || indexSharedPoint >= InternalCurve.CurveCount)
			{
				throw new ArgumentOutOfRangeException("indexSharedPoint", indexSharedPoint, "Shared point index must be more or equal 1 and less than number of curves in the element.");
			}
			if (indexControlPoint != 1 && indexControlPoint != 2)
			{
				throw new ArgumentOutOfRangeException("indexControlPoint", indexControlPoint, "Control point index must be either 1 or 2.");
			}
			for (int i = ControlPoints.Count - 1; i >= 0; i--)
			{
				if (ControlPoints[i] is BezierCurvesElementControlPoint)
				{
					BezierCurvesElementControlPoint bezierPoint = (BezierCurvesElementControlPoint) ControlPoints[i];
					if (indexControlPoint == 1)
					{
						if (bezierPoint.BezierCurveControlPointIndex == 2 && bezierPoint.BezierCurvesElementIndex == indexSharedPoint - 1)
						{
							return bezierPoint;
						}
					}
					else if (indexControlPoint == 2)
					{
						if (bezierPoint.BezierCurveControlPointIndex == 1 && bezierPoint.BezierCurvesElementIndex == indexSharedPoint)
						{
							return bezierPoint;
						}
					}
				}
			}
			return null;
		}

		protected internal override IGeometryPrimitive[] GetGeometry(bool includeElementText)
		{
			// Geometry with text and geometry without text are cached under separate keys.
			string cacheKey = "ElementGeometry" + (includeElementText ? "_WithText" : string.Empty);
			if (Cache.Contains(cacheKey))
			{
				// Callers get a shallow copy of the cached array, so replacing entries in the
				// result cannot change the cache.
				return (Cache[cacheKey] as IGeometryPrimitive[]).Clone() as IGeometryPrimitive[];
			}
			IGeometryPrimitive[] results = new IGeometryPrimitive[] { InternalGeometry.Clone() as IGeometryPrimitive };
			// Without text, the result is just a clone of the curve.
			if (!includeElementText || Text.Length == 0)
			{
				Cache.Add(cacheKey, results, false);
				return results.Clone() as IGeometryPrimitive[];
			}
			ArrayList data = new ArrayList(results);
			ElementParagraphText paragraph = new ElementParagraphText(Text, FrameRectangle);
			using (paragraph)
			{
				paragraph.ProxyOwner = this;
				IGeometryPrimitive[] elementTextGeometry = paragraph.GetGeometry(true);
				for (int i = 0; i < elementTextGeometry.Length; i++)
				{
					IGeometryPrimitive geometryPrimitive = elementTextGeometry[i];
					// Disposable text primitives are cloned so the results do not depend on
					// objects owned by the paragraph, which is disposed when this block ends.
					if (geometryPrimitive is IDisposable)
					{
						elementTextGeometry[i] = geometryPrimitive.Clone() as IGeometryPrimitive;
					}
				}
				// The text geometry is placed before the curve in the result.
				data.InsertRange(0, elementTextGeometry);
			}
			IGeometryPrimitive[] geometry = new IGeometryPrimitive[data.Count];
			if (data.Count > 0)
			{
				data.CopyTo(geometry, 0);
			}
			Cache.Add(cacheKey, geometry, false);
			return geometry.Clone() as IGeometryPrimitive[];
		}

		/// <summary>
		/// Determines which section is hit by the specified point.
		/// </summary>
		public int HitTestSection(Point2D point)
		{
			return HitTestSection(point, MeasurementUnit.Empty);
		}

		/// <summary>
		/// Determines which section is hit by the specified point.
		/// </summary>
		public virtual int HitTestSection(Point2D point, IMeasurementUnit padWidth)
		{
			// Returns the index of the first curve whose transformed geometry is hit, or -1. The
			// whole element is hit-tested first, so the per-curve loop runs only when the point is
			// on the element at all.
			if (InternalCurve.IsEmpty)
			{
				return -1;
			}

			if (!HitTest(point, padWidth))
			{
				return -1;
			}
			for (int i = 0; i < InternalCurve.CurveCount; i++)
			{
				BezierCurve curve = InternalCurve.GetCurve(i);
				IGeometryPrimitive geometryPrimitive = GetTransformedGeometryPrimitive(curve);
				if (HitTestGeometryPrimitive(geometryPrimitive, point, padWidth) == true)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Hooks the internal geometry events.
		/// </summary>
		private void HookInternalGeometryEvents()
		{
			// Every curve event is forwarded to this element. UnhookInternalGeometryEvents must
			// remove the same six handlers.
			if (curve != null)
			{
				curve.PropertyChanging += new PropertyChangedEventHandler(OnInternalGeometryPropertyChanging);
				curve.PropertyChanged += new PropertyChangedEventHandler(OnInternalGeometryPropertyChanged);
				curve.ControlPoints.CollectionChanging += new CollectionChangeEventHandler(OnInternalGeometryControlPointsCollectionChanging);
				curve.ControlPoints.CollectionChanged += new CollectionChangeEventHandler(OnInternalGeometryControlPointsCollectionChanged);
				curve.SharedPoints.CollectionChanging += new CollectionChangeEventHandler(OnInternalGeometrySharedPointsCollectionChanging);
				curve.SharedPoints.CollectionChanged += new CollectionChangeEventHandler(OnInternalGeometrySharedPointsCollectionChanged);
			}
		}

		protected override bool NeedInitializeCoordinates()
		{
			// The element's coordinates come entirely from its curve.
			return false;
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Add point' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Add point' item.")]
		private void OnContextMenuAddBreakPointItemClicked(object sender, EventArgs e)
		{
			// Splits the stored section at the stored location. All three location arguments are
			// the same point, so the new break point starts with both of its handles on top of it,
			// and its type is Symmetric.
			PrimitiveElementFunctionality.BreakCurve(this, contextMenuCurveIndex, this.contextMenuBreakPointLocation, contextMenuBreakPointLocation, contextMenuBreakPointLocation, BezierCurvesSharedPointType.Symmetric, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu Asymmetric shared point item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu Asymmetric shared point item.")]
		private void OnContextMenuAsymmetricSharedPointClicked(object sender, EventArgs e)
		{
			// Wraps the change in one atomic action. The end call gets true when the assignment
			// threw, because success is still false at that point.
			ActionUtility.RaiseStartAtomicActionEvent(DiagramHostInstanceId, "Change Shared Point Type", "Change the shared point type to asymmetrical");
			bool success = false;
			try
			{
				InternalCurve.SharedPoints[contextMenuSharedControlPoint.BezierCurvesSharedPointIndex].Type = BezierCurvesSharedPointType.Asymmetric;
				success = true;
			}
			finally
			{
				ActionUtility.RaiseEndAtomicActionEvent(DiagramHostInstanceId, !success);
			}
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu Control point item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu Control point item.")]
		private void OnContextMenuControlPointItemClicked(object sender, EventArgs e)
		{
			BezierCurvesElementControlPoint bezierPoint = GetBezierControlPoint(contextMenuEndpointType);
			// Toggles the endpoint handle chosen when the menu was built, then repaints.
			bezierPoint.SetVisibility(!bezierPoint.Visible);
			Invalidate();
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu Cubic shared point item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu Cubic shared point item.")]
		private void OnContextMenuCubicSharedPointClicked(object sender, EventArgs e)
		{
			ActionUtility.RaiseStartAtomicActionEvent(DiagramHostInstanceId, "Change Shared Point Type", "Change the shared point type to cubic");
			bool success = false;
			try
			{
				InternalCurve.SharedPoints[contextMenuSharedControlPoint.BezierCurvesSharedPointIndex].Type = BezierCurvesSharedPointType.Cubic;
				success = true;
			}
			finally
			{
				ActionUtility.RaiseEndAtomicActionEvent(DiagramHostInstanceId, !success);
			}
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Curve to arc' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Curve to arc' item.")]
		private void OnContextMenuCurveToArcItemClicked(object sender, EventArgs e)
		{
			// The conversion helpers receive the section index stored by CompleteContextMenu.
			PrimitiveElementFunctionality.ConvertToCircularArc(this, contextMenuCurveIndex, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Curve to cardinal curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Curve to cardinal curve' item.")]
		private void OnContextMenuCurveToCardinalCurveItemClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToCardinalCurve(this, contextMenuCurveIndex, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Curve to line' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Curve to line' item.")]
		private void OnContextMenuCurveToLineItemClicked(object sender, EventArgs e)
		{
			PrimitiveElementFunctionality.ConvertToLine(this, contextMenuCurveIndex, true);
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Delete curve' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Delete curve' item.")]
		private void OnContextMenuDeleteCurveItemClicked(object sender, EventArgs e)
		{
			// Deleting runs as one atomic action. The end call gets true when DeleteCurve threw.
			ActionUtility.RaiseStartAtomicActionEvent(DiagramHostInstanceId, "Delete Curve", "Delete the curve from the curves");
			bool success = false;
			try
			{
				PrimitiveElementFunctionality.DeleteCurve(this, contextMenuCurveIndex, true);
				success = true;
			}
			finally
			{
				ActionUtility.RaiseEndAtomicActionEvent(DiagramHostInstanceId, !success);
			}
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Delete point' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Delete point' item.")]
		private void OnContextMenuDeleteSharedPointItemClicked(object sender, EventArgs e)
		{
			ActionUtility.RaiseStartAtomicActionEvent(DiagramHostInstanceId, "Delete Shared Point Type", "Delete the shared point from the curve");
			bool success = false;
			try
			{
				// Removes the shared point stored by CompleteContextMenu, as one atomic action.
				PrimitiveElementFunctionality.DeletePoint(this, contextMenuSharedControlPoint.BezierCurvesSharedPointIndex, true);
				success = true;
			}
			finally
			{
				ActionUtility.RaiseEndAtomicActionEvent(DiagramHostInstanceId, !success);
			}
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'Control points' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'Control points' item.")]
		private void OnContextMenuSharedPointControlPointsItemClicked(object sender, EventArgs e)
		{
			BezierCurvesElementControlPoint bezierPoint = GetBezierControlPoint(contextMenuSharedControlPoint.BezierCurvesSharedPointIndex, 1);
			// Toggles handle 1 and then copies its new visibility to handle 2, so the pair ends up
			// in the same state even if the two handles differed before.
			bezierPoint.SetVisibility(!bezierPoint.Visible);

			BezierCurvesElementControlPoint bezierPoint2 = GetBezierControlPoint(contextMenuSharedControlPoint.BezierCurvesSharedPointIndex, 2);
			bezierPoint2.SetVisibility(bezierPoint.Visible);
			Invalidate();
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu Symmetric shared point item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu Symmetric shared point item.")]
		private void OnContextMenuSymmetricSharedPointClicked(object sender, EventArgs e)
		{
			ActionUtility.RaiseStartAtomicActionEvent(DiagramHostInstanceId, "Change Shared Point Type", "Change the shared point type to symmetrical");
			bool success = false;
			try
			{
				InternalCurve.SharedPoints[contextMenuSharedControlPoint.BezierCurvesSharedPointIndex].Type = BezierCurvesSharedPointType.Symmetric;
				success = true;
			}
			finally
			{
				ActionUtility.RaiseEndAtomicActionEvent(DiagramHostInstanceId, !success);
			}
		}

		protected override void OnElementPointMouseEvent(ElementPoint elementPoint, MouseEventType eventType, DiagramMouseEventArgs e)
		{
			if (eventType == MouseEventType.MouseDown)
			{
				// Pressing the left or the right button on an endpoint or a shared point always
				// shows the handles next to it, before the base class handles the event.
				if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
				{
					if (elementPoint is PlugPoint &&
						(elementPoint.PositionType == ElementPointPositionType.StartPoint ||
						elementPoint.PositionType == ElementPointPositionType.EndPoint))
					{
						BezierCurvesElementControlPoint bezierPoint = GetBezierControlPoint(elementPoint.PositionType);
						bezierPoint.SetVisibility(true);
						Invalidate();
					}
					else if (elementPoint is BezierCurvesSharedControlPoint)
					{
						int sharedPointIndex = ((BezierCurvesSharedControlPoint) elementPoint).BezierCurvesSharedPointIndex;
						BezierCurvesElementControlPoint bezierPoint1 = GetBezierControlPoint(sharedPointIndex, 1);
						BezierCurvesElementControlPoint bezierPoint2 = GetBezierControlPoint(sharedPointIndex, 2);
						bezierPoint1.SetVisibility(true);
						bezierPoint2.SetVisibility(true);
						Invalidate();
					}
				}
			}
			base.OnElementPointMouseEvent(elementPoint, eventType, e);
		}

		protected virtual void OnInternalGeometryControlPointsCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			if (!Deserializing)
			{
				switch (e.Action)
				{
					case CollectionChangeAction.Add:
						// The curve adds control point entries only at the end, so the new entry
						// has index Count-1 and gets one handle for each of its two control
						// points.
						ControlPoints.Add(new BezierCurvesElementControlPoint(InternalCurve, InternalCurve.ControlPoints.Count - 1, 1));
						ControlPoints.Add(new BezierCurvesElementControlPoint(InternalCurve, InternalCurve.ControlPoints.Count - 1, 2));
						break;

					case CollectionChangeAction.Remove:
						// Handle events are unhooked and collection change events are held back
						// while stale handles are removed. The finally block restores both, even
						// if a removal throws.
						UnhookControlPointsEvents();
						bool delayStarted = false;
						try
						{
							for (int i = ControlPoints.Count - 1; i >= 0; i--)
							{
								if (ControlPoints[i] is BezierCurvesElementControlPoint)
								{
									BezierCurvesElementControlPoint elementControlPoint = (BezierCurvesElementControlPoint) ControlPoints[i];
									// After a removal the collection is one shorter, so handles
									// whose index equals the new Count belonged to the removed
									// last entry. For example, 3 entries become 2, and the handles
									// with index 2 go.
									if (elementControlPoint.BezierCurvesElementIndex == InternalCurve.ControlPoints.Count)
									{
										if (!delayStarted)
										{
											ControlPoints.DelayCollectionChangedEvent(true, true);
											delayStarted = true;
										}
										ControlPoints.Remove(elementControlPoint);
									}
								}
							}
						}
						finally
						{
							if (delayStarted)
							{
								ControlPoints.DelayCollectionChangedEvent(false, true);
							}
							HookControlPointsEvents();
						}
						break;

					case CollectionChangeAction.Refresh:
						// A whole-collection Refresh rebuilds all handles, but only if the count
						// differs from the one recorded in the Changing handler.
						if (e.Element == null && controlPointsCountBeforeRefresh != InternalCurve.ControlPoints.Count)
						{
							UpdateBezierCurvesControlPoints();
						}
						break;

					default:
						// Insert and other actions are not mapped to handle changes and throw.
						throw new NotSupportedException(string.Format("Support for CollectionChangeAction.{0} is not implemented", e.Action));
				}
			}
			// These notifications run even while deserializing.
			RaiseSizePositionChangedEvent();
			RaisePropertyChangedEvent("InternalCurve");
			RaisePropertyChangedEvent("InternalGeometry");
		}

		protected virtual void OnInternalGeometryControlPointsCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("InternalGeometry");
			RaisePropertyChangingEvent("InternalCurve");
			if (!Deserializing)
			{
				if (e.Action == CollectionChangeAction.Refresh && e.Element == null)
				{
					// Records the count before the Refresh, so the Changed handler can tell
					// whether the handles need a rebuild.
					controlPointsCountBeforeRefresh = InternalCurve.ControlPoints.Count;
				}
			}
			RaiseSizePositionChangingEvent();
		}

		protected virtual void OnInternalGeometryPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaiseSizePositionChangedEvent();
			RaisePropertyChangedEvent("InternalCurve");
			RaisePropertyChangedEvent("InternalGeometry");
		}

		protected virtual void OnInternalGeometryPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangingEvent("InternalGeometry");
			RaisePropertyChangingEvent("InternalCurve");
			RaiseSizePositionChangingEvent();
		}

		protected virtual void OnInternalGeometrySharedPointsCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			if (!Deserializing)
			{
				switch (e.Action)
				{
					case CollectionChangeAction.Add:
						// Shared points 0 and Count-1 are the start and end points and never get a
						// handle. Once a third point is appended, the point before it becomes
						// interior. For example, going from 2 to 3 points gives index 1 a handle.
						if (InternalCurve.SharedPoints.Count > 2)
						{
							ControlPoints.Add(new BezierCurvesSharedControlPoint(InternalCurve, InternalCurve.SharedPoints.Count - 2));
						}
						break;

					case CollectionChangeAction.Remove:
						UnhookControlPointsEvents();
						bool delayStarted = false;
						try
						{
							for (int i = ControlPoints.Count - 1; i >= 0; i--)
							{
								if (ControlPoints[i] is BezierCurvesSharedControlPoint)
								{
									BezierCurvesSharedControlPoint elementControlPoint = (BezierCurvesSharedControlPoint) ControlPoints[i];
									// After a removal, the handle at index Count-1 now sits on the
									// new end point and is dropped. For example, 4 points become
									// 3, the handle at 2 is removed and the handle at 1 stays.
									if (elementControlPoint.BezierCurvesSharedPointIndex == InternalCurve.SharedPoints.Count - 1)
									{
										if (!delayStarted)
										{
											ControlPoints.DelayCollectionChangedEvent(true, true);
											delayStarted = true;
										}
										ControlPoints.Remove(elementControlPoint);
									}
								}
							}
						}
						finally
						{
							if (delayStarted)
							{
								ControlPoints.DelayCollectionChangedEvent(false, true);
							}
							HookControlPointsEvents();
						}
						break;

					case CollectionChangeAction.Refresh:
						if (e.Element == null && sharedPointsCountBeforeRefresh != InternalCurve.SharedPoints.Count)
						{
							UpdateBezierCurvesControlPoints();
						}
						break;

					default:
						throw new NotSupportedException(string.Format("Support for CollectionChangeAction.{0} is not implemented", e.Action));
				}
			}
			RaiseSizePositionChangedEvent();
			RaisePropertyChangedEvent("InternalCurve");
			RaisePropertyChangedEvent("InternalGeometry");
		}

		protected virtual void OnInternalGeometrySharedPointsCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("InternalGeometry");
			RaisePropertyChangingEvent("InternalCurve");
			RaiseSizePositionChangingEvent();
			if (!Deserializing)
			{
				if (e.Action == CollectionChangeAction.Refresh && e.Element == null)
				{
					// Records the shared point count before a Refresh, for the comparison in the
					// Changed handler.
					sharedPointsCountBeforeRefresh = InternalCurve.SharedPoints.Count;
				}
			}
		}

		/// <summary>
		/// Serializes the data part for the element.
		/// </summary>
		[Description("Serializes the data part for the element.")]
		protected override void SerializeData(StructuredSerializationArchive archive)
		{
			base.SerializeData(archive);
			// DeserializeData reads the same version and then the curve, in this order.
			archive.WriteVersion(1, 0, 0, 0);
			archive.WriteObject(curve);
		}

		private void UnhookInternalGeometryEvents()
		{
			if (curve != null)
			{
				curve.PropertyChanging -= new PropertyChangedEventHandler(OnInternalGeometryPropertyChanging);
				curve.PropertyChanged -= new PropertyChangedEventHandler(OnInternalGeometryPropertyChanged);
				curve.ControlPoints.CollectionChanging -= new CollectionChangeEventHandler(OnInternalGeometryControlPointsCollectionChanging);
				curve.ControlPoints.CollectionChanged -= new CollectionChangeEventHandler(OnInternalGeometryControlPointsCollectionChanged);
				curve.SharedPoints.CollectionChanging -= new CollectionChangeEventHandler(OnInternalGeometrySharedPointsCollectionChanging);
				curve.SharedPoints.CollectionChanged -= new CollectionChangeEventHandler(OnInternalGeometrySharedPointsCollectionChanged);
			}
		}

		/// <summary>
		/// Reconciles the element's handles with the current curve in two passes. A backward pass
		/// removes handles whose index no longer exists, points the remaining handles at the
		/// current curve, and records the highest index kept. A forward pass then appends handles
		/// for every index above that. Collection change events are held back from the first change
		/// until the finally block.
		/// </summary>
		protected virtual void UpdateBezierCurvesControlPoints()
		{
			UnhookControlPointsEvents();
			bool delayStarted = false;
			try
			{
				// -1 means no curve handle is kept yet, so the appends start at index 0. Shared
				// handles start from 0 because shared point 0 is the start point and has no
				// handle.
				int lastCurveControlPointAdded = -1;
				int lastCurveSharedPointAdded = 0;
				for (int i = ControlPoints.Count - 1; i >= 0; i--)
				{
					if (ControlPoints[i] is BezierCurvesElementControlPoint)
					{
						BezierCurvesElementControlPoint elementControlPoint = (BezierCurvesElementControlPoint) ControlPoints[i];
						if (InternalCurve == null || elementControlPoint.BezierCurvesElementIndex >= InternalCurve.ControlPoints.Count)
						{
							if (!delayStarted)
							{
								ControlPoints.DelayCollectionChangedEvent(true, true);
								delayStarted = true;
							}
							ControlPoints.RemoveAt(i);
							// The item at i was just removed, so the shared-point check below is
							// skipped for this index.
							continue;
						}
						else
						{
							if (elementControlPoint.Geometry != InternalCurve)
							{
								if (!delayStarted)
								{
									ControlPoints.DelayCollectionChangedEvent(true, true);
									delayStarted = true;
								}
								elementControlPoint.Geometry = InternalCurve;
							}
							if (lastCurveControlPointAdded < elementControlPoint.BezierCurvesElementIndex)
							{
								lastCurveControlPointAdded = elementControlPoint.BezierCurvesElementIndex;
							}
						}
					}
					if (ControlPoints[i] is BezierCurvesSharedControlPoint)
					{
						BezierCurvesSharedControlPoint elementControlPoint = (BezierCurvesSharedControlPoint) ControlPoints[i];
						// Valid shared handles are 1 to Count-2; the last shared point is the end
						// point.
						if (InternalCurve == null || elementControlPoint.BezierCurvesSharedPointIndex >= InternalCurve.SharedPoints.Count - 1)
						{
							if (!delayStarted)
							{
								ControlPoints.DelayCollectionChangedEvent(true, true);
								delayStarted = true;
							}
							ControlPoints.RemoveAt(i);
						}
						else
						{
							if (elementControlPoint.Geometry != InternalCurve)
							{
								if (!delayStarted)
								{
									ControlPoints.DelayCollectionChangedEvent(true, true);
									delayStarted = true;
								}
								elementControlPoint.Geometry = InternalCurve;
							}
							if (lastCurveSharedPointAdded < elementControlPoint.BezierCurvesSharedPointIndex)
							{
								lastCurveSharedPointAdded = elementControlPoint.BezierCurvesSharedPointIndex;
							}
						}
					}
				}
				if (InternalCurve != null)
				{
					for (int i = lastCurveControlPointAdded + 1; i < InternalCurve.ControlPoints.Count; i++)
					{
						if (!delayStarted)
						{
							ControlPoints.DelayCollectionChangedEvent(true, true);
							delayStarted = true;
						}
						ControlPoints.Add(new BezierCurvesElementControlPoint(InternalCurve, i, 1));
						ControlPoints.Add(new BezierCurvesElementControlPoint(InternalCurve, i, 2));
					}

					// Example: 3 curves with 4 shared points get shared handles 1 and 2. Each
					// curve control point entry gets two handles, one for ControlPoint1 and one
					// for ControlPoint2.
					for (int i = lastCurveSharedPointAdded + 1; i < InternalCurve.SharedPoints.Count - 1; i++)
					{
						if (!delayStarted)
						{
							ControlPoints.DelayCollectionChangedEvent(true, true);
							delayStarted = true;
						}
						ControlPoints.Add(new BezierCurvesSharedControlPoint(InternalCurve, i));
					}
				}
			}
			finally
			{
				if (delayStarted)
				{
					ControlPoints.DelayCollectionChangedEvent(false, true);
				}
				HookControlPointsEvents();
			}
		}

		#endregion Methods

		#region Properties

		int IExposeGeometryPoints.MinNumberOfPointsInEditor
		{
			get
			{
				return 0;
			}
		}

		int IExposeGeometryPoints.PointsCount
		{
			get
			{
				// 4 points for the first curve and 3 for each curve after it, because each
				// following curve reuses the previous end point. For example, 3 curves give 10
				// points.
				return 4 + (InternalCurve.CurveCount - 1) * 3;
			}
		}

		bool IExposeGeometryPoints.PointsSynchronized
		{
			get
			{
				return false;
			}
		}

		object IExposeGeometryPoints.PointsSyncRoot
		{
			get
			{
				return this;
			}
		}

		[Browsable(false)]
		public override string FriendlyTypeName
		{
			get
			{
				string friendlyTypeName = "BezierCurves";
				string baseName = base.FriendlyTypeName;
				// The base name is used when it differs from the plain type name; otherwise the
				// result is "BezierCurves".
				if (baseName != GetType().Name)
				{
					friendlyTypeName = baseName;
				}
				return friendlyTypeName;
			}
		}

		/// <summary>
		/// Collection of connected geometry Bezier curves.
		/// </summary>
		[Hookable(true)]
		[RecordingCollapsible(true)]
		[MergableProperty(false)]
		[Category("Size and location")]
		[Description("Collection of connected geometry Bezier curves.")]
		[Recordable(true)]
		protected internal BezierCurves InternalCurve
		{
			get
			{
				return curve;
			}
			set
			{
				// Assigning the current curve again does nothing, so a null value throws only when
				// it would replace an existing curve.
				if (curve != value)
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					RaisePropertyChangingEvent("InternalGeometry");
					RaisePropertyChangingEvent("InternalCurve");
					RaiseSizePositionChangingEvent();
					// The old curve is unhooked before it is swapped, then the new curve gets the
					// same sequence as in the constructors: owner, handles, then events.
					UnhookInternalGeometryEvents();
					BezierCurves savedCurve = curve;
					curve = value;
					curve.SharedPoints.SetOwnerElement(this);
					UpdateBezierCurvesControlPoints();
					HookInternalGeometryEvents();
					if (savedCurve != null)
					{
						// The old curve is not disposed here. It is registered for later disposal
						// with the root element, or with this element when a ProxyOwner is set.
						DisposableObjects.AddDisposableObject((ProxyOwner == null) ? Root : (this as Element), savedCurve, false);
					}
					// Scaling state saved for the previous geometry no longer applies to the new
					// curve.
					SavedGeometryForScaling = null;
					RaiseSizePositionChangedEvent();
					RaisePropertyChangedEvent("InternalCurve");
					RaisePropertyChangedEvent("InternalGeometry");
				}
			}
		}

		[Browsable(false)]
		[Recordable(false)]
		[Hookable(false)]
		protected internal override IGeometryPrimitive InternalGeometry
		{
			get
			{
				return InternalCurve;
			}
			set
			{
				// A value that is not a BezierCurves becomes null, so the InternalCurve setter
				// throws ArgumentNullException unless the curve is already null.
				InternalCurve = value as BezierCurves;
			}
		}

		/// <summary>
		/// Collection of points that define the geometry of the connected Bezier curves.
		/// </summary>
		[Category("Size and location")]
		[MergableProperty(false)]
		[Editor(typeof(IxdaLio.DrariRix.Design.ReadOnlyPoint2DCollectionEditor), typeof(UITypeEditor))]
		[Hookable(false)]
		[Recordable(false)]
		[Description("Collection of points that define the geometry of the connected Bezier curves.")]
		[TypeConverter(typeof(IxdaLio.DrariRix.Design.StaticNamePoint2DCollectionConverter))]
		[BrowseInCartesianCoordinates(true)]
		public ElementGeometryPoints Points
		{
			get
			{
				if (points == null)
				{
					// The wrapper is created on first access.
					points = new ElementGeometryPoints(this, true);
				}
				return points;
			}
		}

		[Browsable(false)]
		public override ElementShapeType ShapeType
		{
			get
			{
				return ElementShapeType.OneDimensional;
			}
		}

		#endregion Properties
	}
}
