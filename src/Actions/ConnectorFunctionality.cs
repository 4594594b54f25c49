/*
 * Converts diagram objects between connector and element kinds: line and cardinal-curve connectors
 * into plain elements, line, curve and routing connectors into one another, and line and curve
 * elements into connectors. Every conversion builds a new object from the source's geometry,
 * copies the source's remaining data with Element.CopyInternalData, and then adjusts what must
 * differ for the target kind. When replaceOriginalElement is true, the work is bracketed by start
 * and end atomic-action events. If the source also sits on a page, the new object takes its place
 * there. Otherwise nothing is replaced and the new object is only returned.
 */
using System;

using IxdaLio.DrariRix.Geometry2D;


namespace IxdaLio.DrariRix.Actions
{
	#region Class ConnectorFunctionality
	/// <summary>
	/// This class implements the general functionalities
	/// for all the connector graphic objects.
	/// </summary>
	public sealed class ConnectorFunctionality
	{
		#region Constructor

		/// <summary>
		/// Private so the class cannot be instantiated; all its members are static.
		/// </summary>
		private ConnectorFunctionality()
		{
		}

		#endregion Constructor


		#region Extended operation methods

		/// <summary>
		/// Converts a cardinal curve connector to a cardinal curve element.
		/// </summary>
		public static ElementCardinalCurve ConvertToCardinalCurve(ConnectorCardinalCurve connector, bool replaceOriginalElement)
		{
			if (connector == null)
				throw new ArgumentNullException("connector");

			// The start event is raised only when replacing, and the matching end event closes the
			// same branch below, so a conversion that is only returned records no action.
			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent(connector.DiagramHostInstanceId, "Convert to cardinal curve", "Convert cardinal curve connector to cardinal curve element");

			// The new element is built from a clone of the connector's curve, so the two objects
			// do not hold the same curve instance.
			ElementCardinalCurve element = new ElementCardinalCurve(connector.InternalCurve.Clone() as CardinalCurve);

			// The new element's own ShowInSelectedState is saved before CopyInternalData and
			// restored afterwards, so this one setting is not taken from the connector.
			ShowElementAttributes showInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData(connector, element);
			element.Behavior.ShowInSelectedState = showInSelectedState;

			if (replaceOriginalElement)
			{
				// A connector on no page has nothing to replace, but the end event is still raised
				// to close the action opened above.
				if (connector.Page != null)
					ElementFunctionality.ReplaceElement(connector, element);

				ActionUtility.RaiseEndAtomicActionEvent(element.DiagramHostInstanceId, false);
			}

			return element;
		}

		/// <summary>
		/// Converts a line connector to a cardinal curve connector.
		/// </summary>
		public static ConnectorCardinalCurve ConvertToCardinalCurveConnector(ConnectorLine connector, bool replaceOriginalElement)
		{
			if (connector == null)
				throw new ArgumentNullException("connector");

			// Equal end points are rejected before any atomic action starts, so a rejection leaves
			// no open action.
			if (connector.StartPoint == connector.EndPoint)
				throw new ArgumentException("Cannot convert to cardinal curve connector element which start and end points are at the same coordinate.", "connector");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent(connector.DiagramHostInstanceId, "Convert to cardinal curve connector", "Convert line connector to cardinal curve connector");
			
			// The straight connector becomes a three-point curve through its midpoint. For
			// example, start (0,0) and end (10,4) give the points (0,0), (5,2) and (10,4).
			CardinalCurve internalCurve = new CardinalCurve();
			internalCurve.Add(connector.StartPoint);
			Point2D midPoint = new Line(connector.StartPoint, connector.EndPoint).CenterPoint;
			internalCurve.Add(midPoint);
			internalCurve.Add(connector.EndPoint);
			
			// The curve connector is created with tension 0.3F, the same value used for routing
			// connectors below, whereas the element conversion keeps the element's own tension.
			ConnectorCardinalCurve element = new ConnectorCardinalCurve(0.3F);
			Element.CopyInternalData(connector, element);
			// Transforms copied from the source are cleared before the curve is assigned, so the
			// connector is drawn from the points just collected with no copied transform on top.
			element.ClearTransforms();
			element.InternalCurve = internalCurve;

			if (replaceOriginalElement)
			{
				if (connector.Page != null)
					ElementFunctionality.ReplaceElement(connector, element);

				ActionUtility.RaiseEndAtomicActionEvent(element.DiagramHostInstanceId, false);
			}

			return element;
		}

		/// <summary>
		/// Converts a cardinal curve element to a cardinal curve connector element.
		/// </summary>
		public static ConnectorCardinalCurve ConvertToCardinalCurveConnector(ElementCardinalCurve element, bool replaceOriginalElement)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (element.StartPoint == element.EndPoint)
				throw new ArgumentException("Cannot convert to cardinal curve connector element which start and end points are at the same coordinate.", "element");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent(element.DiagramHostInstanceId, "Convert to cardinal curve connector", "Convert cardinal curve element to cardinal curve connector");

			// The element's transform is applied to a clone of its curve. If a different curve
			// comes back, the clone is no longer needed and is disposed; otherwise the clone is
			// itself the transformed curve and is kept.
			CardinalCurve originalCurve = element.InternalCurve.Clone() as CardinalCurve;
			CardinalCurve transformedCurve = element.GetTransformedGeometryPrimitive(originalCurve) as CardinalCurve;
			if (transformedCurve != originalCurve)
				originalCurve.Dispose();

			// The tension is read from the element's curve, so the connector keeps the element's
			// curvature setting.
			ConnectorCardinalCurve connector = new ConnectorCardinalCurve(element.InternalCurve.Tension);

			ShowElementAttributes showInSelectedState = connector.Behavior.ShowInSelectedState;
			Element.CopyInternalData(element, connector);

			// The transform is now baked into transformedCurve, so the transforms CopyInternalData
			// brought over are cleared to stop them being applied a second time.
			connector.ClearTransforms();
			connector.Behavior.ShowInSelectedState = showInSelectedState;
			// Both element-to-connector conversions set RouteThrough routing.
			connector.Behavior.ConnectorRouting = ConnectorRouting.RouteThrough;

			// A connector with no end cap is given a medium arrow, while a cap of any other style
			// is kept as copied.
			if (connector.Style.OutlineProperties.EndCap.Style == LineCapStyle.None)
				connector.Style.OutlineProperties.EndCap = new LineCap(LineCapStyle.Arrow, LineCapSize.Medium, true);

			// The curve is assigned after ClearTransforms, so it stays in the coordinates computed
			// above.
			connector.InternalCurve = transformedCurve;

			if (replaceOriginalElement)
			{
				if (element.Page != null)
					ElementFunctionality.ReplaceElement(element, connector);

				ActionUtility.RaiseEndAtomicActionEvent(connector.DiagramHostInstanceId, false);
			}

			return connector;
		}

		/// <summary>
		/// Converts a routing connector to a cardinal curve connector.
		/// </summary>
		public static ConnectorCardinalCurve ConvertToCardinalCurveConnector(RoutingConnector connector, bool replaceOriginalElement)
		{
			if (connector == null)
				throw new ArgumentNullException("connector");
			
			if (connector.StartPoint == connector.EndPoint)
				throw new ArgumentException("Cannot convert to cardinal curve connector element which start and end points are at the same coordinate.", "connector");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent(connector.DiagramHostInstanceId, "Convert to cardinal curve connector", "Convert routing connector to cardinal curve connector");

			// The curve passes through the start point, every routing point in order, and then the
			// end point. A route with two bends therefore gives a four-point curve.
			CardinalCurve internalCurve = new CardinalCurve();
			internalCurve.Add(connector.StartPoint);
			internalCurve.AddRange(connector.RoutingPoints);
			internalCurve.Add(connector.EndPoint);

			ConnectorCardinalCurve element = new ConnectorCardinalCurve(0.3F);
			Element.CopyInternalData(connector, element);
			element.ClearTransforms();
			element.InternalCurve = internalCurve;

			if (replaceOriginalElement)
			{
				if (connector.Page != null)
					ElementFunctionality.ReplaceElement(connector, element);

				ActionUtility.RaiseEndAtomicActionEvent(element.DiagramHostInstanceId, false);
			}

			return element;
		}

		/// <summary>
		/// Converts a line connector to a line element.
		/// </summary>
		public static ElementLine ConvertToLine(ConnectorLine connector, bool replaceOriginalElement)
		{
			if (connector == null)
				throw new ArgumentNullException("connector");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent(connector.DiagramHostInstanceId, "Convert to line", "Convert line connector to line element");

			ElementLine element = new ElementLine(connector.StartPoint, connector.EndPoint);

			ShowElementAttributes showInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData(connector, element);
			// The line element takes only the connector's end points, and the transforms copied
			// from the connector are dropped.
			element.ClearTransforms();
			element.Behavior.ShowInSelectedState = showInSelectedState;

			if (replaceOriginalElement)
			{
				if (connector.Page != null)
					ElementFunctionality.ReplaceElement(connector, element);

				ActionUtility.RaiseEndAtomicActionEvent(element.DiagramHostInstanceId, false);
			}

			return element;
		}

		/// <summary>
		/// Converts a cardinal curve connector to a line connector.
		/// </summary>
		public static ConnectorLine ConvertToLineConnector(ConnectorCardinalCurve connector, bool replaceOriginalElement)
		{
			if (connector == null)
				throw new ArgumentNullException("connector");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent(connector.DiagramHostInstanceId, "Convert to line connector", "Convert cardinal curve connector to line connector");

			// Only the curve's end points survive; its intermediate points are dropped, leaving
			// the straight segment between them.
			ConnectorLine element = new ConnectorLine(connector.StartPoint, connector.EndPoint);

			Element.CopyInternalData(connector, element);
			element.ClearTransforms();

			if (replaceOriginalElement)
			{
				if (connector.Page != null)
					ElementFunctionality.ReplaceElement(connector, element);

				ActionUtility.RaiseEndAtomicActionEvent(element.DiagramHostInstanceId, false);
			}

			return element;
		}

		/// <summary>
		/// Converts a line element to a line connector.
		/// </summary>
		public static ConnectorLine ConvertToLineConnector(ElementLine element, bool replaceOriginalElement)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent(element.DiagramHostInstanceId, "Convert to line connector", "Convert line element to line connector");

			ConnectorLine connector = new ConnectorLine(element.StartPoint, element.EndPoint);

			// Uses the same save-and-restore of ShowInSelectedState as the curve-element
			// conversion, followed by RouteThrough routing and a default arrow end cap.
			ShowElementAttributes showInSelectedState = connector.Behavior.ShowInSelectedState;
			Element.CopyInternalData(element, connector);

			connector.ClearTransforms();
			connector.Behavior.ShowInSelectedState = showInSelectedState;
			connector.Behavior.ConnectorRouting = ConnectorRouting.RouteThrough;

			if (connector.Style.OutlineProperties.EndCap.Style == LineCapStyle.None)
				connector.Style.OutlineProperties.EndCap = new LineCap(LineCapStyle.Arrow, LineCapSize.Medium, true);

			if (replaceOriginalElement)
			{
				if (element.Page != null)
					ElementFunctionality.ReplaceElement(element, connector);

				ActionUtility.RaiseEndAtomicActionEvent(connector.DiagramHostInstanceId, false);
			}

			return connector;
		}

		/// <summary>
		/// Converts a routing connector to a line connector.
		/// </summary>
		public static ConnectorLine ConvertToLineConnector(RoutingConnector connector, bool replaceOriginalElement)
		{
			if (connector == null)
				throw new ArgumentNullException("connector");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent(connector.DiagramHostInstanceId, "Convert to line connector", "Convert routing connector to line connector");

			// Only the start and end points are kept; the routing points are discarded.
			ConnectorLine element = new ConnectorLine(connector.StartPoint, connector.EndPoint);

			Element.CopyInternalData(connector, element);
			element.ClearTransforms();

			if (replaceOriginalElement)
			{
				if (connector.Page != null)
					ElementFunctionality.ReplaceElement(connector, element);

				ActionUtility.RaiseEndAtomicActionEvent(element.DiagramHostInstanceId, false);
			}

			return element;
		}


		/// <summary>
		/// Converts a cardinal curve connector to a routing connector.
		/// </summary>
		public static RoutingConnector ConvertToRoutingConnector(ConnectorCardinalCurve connector, bool replaceOriginalElement)
		{
			if (connector == null)
				throw new ArgumentNullException("connector");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent(connector.DiagramHostInstanceId, "Convert to routing connector", "Convert cardinal curve connector to routing connector");

			// The routing connector starts with only the curve's end points; its route is computed
			// by Reroute once it sits on a page.
			RoutingConnector element = new RoutingConnector(connector.StartPoint, connector.EndPoint);

			Element.CopyInternalData(connector, element);
			element.ClearTransforms();

			if (replaceOriginalElement)
			{
				if (connector.Page != null)
				{
					ElementFunctionality.ReplaceElement(connector, element);
					// Rerouting happens only after ReplaceElement has placed the connector on the
					// page, so a connector returned without replacement is not rerouted here.
					element.Reroute(false);
				}

				ActionUtility.RaiseEndAtomicActionEvent(element.DiagramHostInstanceId, false);
			}

			return element;
		}

		/// <summary>
		/// Converts a line connector to a routing connector.
		/// </summary>
		public static RoutingConnector ConvertToRoutingConnector(ConnectorLine connector, bool replaceOriginalElement)
		{
			if (connector == null)
				throw new ArgumentNullException("connector");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent(connector.DiagramHostInstanceId, "Convert to routing connector", "Convert line connector to routing connector");

			RoutingConnector element = new RoutingConnector(connector.StartPoint, connector.EndPoint);

			Element.CopyInternalData(connector, element);
			element.ClearTransforms();

			if (replaceOriginalElement)
			{
				if (connector.Page != null)
				{
					ElementFunctionality.ReplaceElement(connector, element);
					element.Reroute(false);
				}

				ActionUtility.RaiseEndAtomicActionEvent(element.DiagramHostInstanceId, false);
			}

			return element;
		}

		#endregion
	}
	#endregion Class ConnectorFunctionality
}
