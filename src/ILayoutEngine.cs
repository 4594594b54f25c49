using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Defines a layout engine that arranges the elements of a container.
	/// The container forwards its changes to the engine through this interface.
	/// </summary>
	public interface ILayoutEngine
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
		/// Gets the container the engine lays out.
		/// </summary>
		IElementContainer Container { get; }
		/// <summary>
		/// Gets a value indicating whether the engine is paused.
		/// </summary>
		bool IsPaused { get; }

		/// <summary>
		/// Pauses the engine. Layout requests made while paused run on Resume.
		/// </summary>
		void Pause();
		/// <summary>
		/// Resumes the paused engine.
		/// </summary>
		void Resume();
		/// <summary>
		/// Lays out the elements of the container.
		/// </summary>
		void LayoutElements();
		/// <summary>
		/// Creates a copy of the engine for the given container.
		/// </summary>
		ILayoutEngine Clone(IElementContainer container);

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
		/// Called after two elements have been connected.
		/// </summary>
		void ElementsConnected(Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint);
		/// <summary>
		/// Called after two elements have been disconnected.
		/// </summary>
		void ElementsDisconnected(Element element, Element connectedElement, ConnectionPoint changedConnectionPoint, PlugPoint changedPlugPoint, PlugPoint affectedPlugPoint);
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
		/// Called after the container's layout direction has changed.
		/// </summary>
		void ContainerLayoutDirectionChanged();
		/// <summary>
		/// Adds the engine's commands to a context menu.
		/// </summary>
		void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu);
	}
}
