using System;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// An object that contains elements (a page or a container element): it holds them, converts
	/// coordinates between itself, the page (world) and the cartesian system, runs the layout and
	/// routing engines and is told of changes in its elements.
	/// </summary>
	public interface IElementContainer
	{
		#region Elements

		/// <summary>
		/// Gets the elements held by the container.
		/// </summary>
		ContainerElementCollection Elements { get; }

		/// <summary>
		/// Gets the container as a diagram object.
		/// </summary>
		BaseObject Object { get; }

		/// <summary>
		/// Gets or sets whether the container may stay when it has no elements left.
		/// </summary>
		bool AllowEmpty { get; set; }

		/// <summary>
		/// Gets whether the container is in bulk update mode.
		/// </summary>
		bool BulkUpdate { get; }

		/// <summary>
		/// Gets whether the container dissolves when its last element is removed.
		/// </summary>
		bool DissolveWhenEmpty { get; }

		/// <summary>
		/// Gets whether the container is locked.
		/// </summary>
		bool Locked { get; }

		void AddElement(Element element);

		void RemoveElement(Element element);

		Element CloneElementToContainer(Element element);

		/// <summary>
		/// Dissolves the container, moving its elements to its own container.
		/// </summary>
		void Dissolve();

		/// <summary>
		/// Starts bulk update mode; engines and contents events can be paused.
		/// </summary>
		void BeginUpdate(bool pauseRoutingEngine, bool pauseLayoutEngine, bool delayContentsUpdateEvents);

		/// <summary>
		/// Ends bulk update mode started by BeginUpdate.
		/// </summary>
		void EndUpdate(bool resumeRoutingEngine, bool resumeLayoutEngine, bool resumeContentsUpdateEvents);

		#endregion

		#region Layout and routing

		ILayoutEngine LayoutEngine { get; }

		IRoutingEngine RoutingEngine { get; }

		LayoutDirection LayoutDirection { get; }

		Spacing Spacing { get; }

		#endregion

		#region Coordinate conversions

		IGeometryPrimitive CartesianToContainer(IGeometryPrimitive primitive);
		Point2D CartesianToContainer(Point2D point);
		Rectangle2D CartesianToContainer(Rectangle2D rect);
		Size2D CartesianToContainer(Size2D size);

		IGeometryPrimitive ContainerToCartesian(IGeometryPrimitive primitive);
		Point2D ContainerToCartesian(Point2D point);
		Rectangle2D ContainerToCartesian(Rectangle2D rect);
		Size2D ContainerToCartesian(Size2D size);

		IGeometryPrimitive ContainerToWorld(IGeometryPrimitive primitive);
		Point2D ContainerToWorld(Point2D point);
		Size2D ContainerToWorld(Size2D size);

		IGeometryPrimitive WorldToContainer(IGeometryPrimitive primitive);
		Point2D WorldToContainer(Point2D point);
		Size2D WorldToContainer(Size2D size);

		#endregion

		#region Notifications from the elements

		void ElementRenderAreaChanged(Element element);
		void ElementRenderAreaChanging(Element element);
		void ElementSelectedStateChanged(Element element);
		void ElementSelectedStateChanging(Element element);
		void ElementSizePositionChanged(Element element);
		void ElementSizePositionChanging(Element element);
		void ElementVisibilityChanged(Element element);
		void ElementVisibilityChanging(Element element);

		void ElementsConnected(Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint);
		void ElementsConnecting(Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint);
		void ElementsDisconnected(Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint);
		void ElementsDisconnecting(Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint);

		#endregion
	}
}
