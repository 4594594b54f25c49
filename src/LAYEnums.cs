using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Direction in which layout engines arrange elements and along which routed connectors prefer to run.
	/// </summary>
	public enum LayoutDirection
	{
		/// <summary>Elements flow from the top down.</summary>
		TopToBottom,
		/// <summary>Elements flow from the bottom up.</summary>
		BottomToTop,
		/// <summary>Elements flow from left to right.</summary>
		LeftToRight,
		/// <summary>Elements flow from right to left.</summary>
		RightToLeft
	}

	/// <summary>
	/// Specifies how routed connectors treat an element.
	/// </summary>
	public enum ConnectorRouting
	{
		/// <summary>The element is an obstacle only while its container holds few elements.</summary>
		DontCare,
		/// <summary>Connectors may pass through the element.</summary>
		RouteThrough,
		/// <summary>Connectors are routed around the element.</summary>
		RouteAround,
		/// <summary>Connectors may pass through the element horizontally only.</summary>
		RouteThroughOnlyHorizontally,
		/// <summary>Connectors may pass through the element vertically only.</summary>
		RouteThroughOnlyVertically,
		/// <summary>Connectors are routed around the elements the container element holds.</summary>
		RouteAroundContainedElements
	}

	/// <summary>
	/// Specifies how a tree layout arranges the children of a node.
	/// </summary>
	public enum ChildrenArrangementType
	{
		/// <summary>Children are placed side by side in a row across the layout direction.</summary>
		Row,
		/// <summary>Children are stacked in a column along the layout direction.</summary>
		Column
	}

	/// <summary>
	/// Specifies how a tree layout aligns a parent node against its children.
	/// </summary>
	public enum ParentAlignment
	{
		/// <summary>The parent is aligned with the near edge of its children.</summary>
		Near,
		/// <summary>The parent is centered over its children.</summary>
		Center,
		/// <summary>The parent is aligned with the far edge of its children.</summary>
		Far
	}

	/// <summary>
	/// Position of a bridge control point on a routed connector's segment.
	/// </summary>
	public enum RoutingBridgeControlPointType
	{
		/// <summary>The point drags the first segment.</summary>
		Start,
		/// <summary>The point drags an inner segment.</summary>
		Middle,
		/// <summary>The point drags the last segment.</summary>
		End
	}
}
