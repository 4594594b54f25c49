namespace IxdaLio.DrariRix
{
	using System;
	using System.Drawing;
	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.DrariRix.Library;

	/// <summary>
	/// The view or application that hosts a diagram. A caller hands it to the library through
	/// <see cref="Document.Application"/>; every object of the document reads it through
	/// <see cref="BaseObject.Application"/>. Without a host (null) the library uses its defaults.
	/// A host that also implements <see cref="System.ComponentModel.ISynchronizeInvoke"/> receives
	/// the object timers on its own thread.
	/// </summary>
	public interface IDiagramHost
	{
		/// <summary>
		/// Identifies the host; change recording events are routed by this id.
		/// </summary>
		Guid InstanceId { get; }

		/// <summary>
		/// The interactive operation the host is performing (for example an undo or a redo).
		/// </summary>
		InteractiveOperation CurrentInteractiveOperation { get; }

		/// <summary>
		/// Whether the host currently records actions for undo and redo.
		/// </summary>
		bool CanRecordActions { get; }

		/// <summary>
		/// Whether the rulers are shown on the primary render device.
		/// </summary>
		bool ShowRulers { get; }

		/// <summary>
		/// Whether the grid is shown.
		/// </summary>
		bool ShowGrid { get; }

		/// <summary>
		/// Whether the guides are shown.
		/// </summary>
		bool ShowGuides { get; }

		/// <summary>
		/// The name of the render device the host paints its view with (for example "Screen").
		/// </summary>
		string PrimaryRenderDeviceName { get; }

		/// <summary>
		/// How a page is aligned inside the view.
		/// </summary>
		ContentAlignment PageAlignment { get; }

		/// <summary>
		/// The extra offset of the aligned page in view coordinates.
		/// </summary>
		Point2D ViewOffset { get; }

		/// <summary>
		/// The element attributes shown on the elements (none, some or all).
		/// </summary>
		ShowElementAttributes ShowElementAttributes { get; }

		/// <summary>
		/// The template library the host works with, or null.
		/// </summary>
		LibraryDatabase LibraryDatabase { get; }

		/// <summary>
		/// The features the host enables, or null when everything is enabled.
		/// </summary>
		IApplicationFunctionality ApplicationFunctionality { get; }

		/// <summary>
		/// Called when a diagram object has been invalidated and its view must be repainted.
		/// </summary>
		/// <param name="baseObject">The invalidated object.</param>
		void OnDiagramObjectInvalidated(BaseObject baseObject);
	}

	/// <summary>
	/// The features a host enables, by unit, sub-unit and feature name.
	/// </summary>
	public interface IApplicationFunctionality
	{
		/// <summary>
		/// Tells whether a feature is enabled.
		/// </summary>
		/// <param name="unitName">The functional unit (for example "Diagram").</param>
		/// <param name="subUnitName">The functional sub-unit (for example "Layer").</param>
		/// <param name="featureName">The feature (for example "Edit").</param>
		/// <returns>True when the feature is enabled.</returns>
		bool FeatureEnabled(string unitName, string subUnitName, string featureName);
	}

	/// <summary>
	/// The interactive operation a host is performing.
	/// </summary>
	public enum InteractiveOperation
	{
		/// <summary>No particular operation.</summary>
		None,
		/// <summary>An undo is being performed.</summary>
		Undo,
		/// <summary>A redo is being performed.</summary>
		Redo
	}
}
