using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Defines a routing engine that computes the routes of routed connectors in a container.
	/// The container forwards its changes to the engine through this interface.
	/// </summary>
	public interface IRoutingEngine
	{
		/// <summary>
		/// Gets the name the engine is registered under.
		/// </summary>
		string Name { get; }
		/// <summary>
		/// Gets the description of the engine.
		/// </summary>
		string Description { get; }
		/// <summary>
		/// Gets the container the engine routes in.
		/// </summary>
		IElementContainer Container { get; }
		/// <summary>
		/// Gets a value indicating whether the engine is paused.
		/// </summary>
		bool IsPaused { get; }

		/// <summary>
		/// Pauses the engine. Routes asked for while paused are recomputed on Resume.
		/// </summary>
		void Pause();
		/// <summary>
		/// Resumes the paused engine.
		/// </summary>
		void Resume();
		/// <summary>
		/// Creates a copy of the engine for the given container.
		/// </summary>
		IRoutingEngine Clone(IElementContainer container);

		/// <summary>
		/// Called after an element has been added to the container.
		/// </summary>
		void AddElement(IElementContainer container, Element element);
		/// <summary>
		/// Called after an element has been removed from the container.
		/// </summary>
		void RemoveElement(IElementContainer container, Element element);
		/// <summary>
		/// Called when the engine needs to re-read the container's elements.
		/// </summary>
		void UpdateElements(IElementContainer container);
		/// <summary>
		/// Called after an element's size or position has changed.
		/// </summary>
		void ElementSizePositionChanged(Element element);
		/// <summary>
		/// Called after an element has been shown or hidden.
		/// </summary>
		void ElementVisibilityChanged(Element element);
		/// <summary>
		/// Called after an element's property has changed.
		/// </summary>
		void ElementPropertyChanged(Element element, PropertyChangedEventArgs e);
		/// <summary>
		/// Called after the container's size has changed.
		/// </summary>
		void ContainerSizeChanged();
		/// <summary>
		/// Called after the container's spacing has changed.
		/// </summary>
		void ContainerSpacingChanged();
		/// <summary>
		/// Adds the engine's commands to a context menu.
		/// </summary>
		void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu);

		/// <summary>
		/// Computes the route of the given routed element around the obstacles.
		/// </summary>
		/// <returns>The route's points, or null if no route was found.</returns>
		Point2DCollection GetRoute(Element routingElement, MaxLimit maxRoutingPointsCount);
		/// <summary>
		/// Computes a simple route of the given routed element that ignores the obstacles.
		/// </summary>
		Point2DCollection GetRouteWithoutConstraints(Element routingElement);
	}
}
