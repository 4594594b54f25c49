// Stands in for the view or application that hosts a diagram: what a caller of the library hands in
// through Document.Application (IxdaLio.DrariRix.IDiagramHost). Plain values the caller sets.
namespace IxdaLio.DrariRix.Host
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.DrariRix.Library;

	/// <summary>
	/// A plain <see cref="IDiagramHost"/>: every member is a value the caller sets. Invalidations are counted.
	/// </summary>
	public class DiagramHost : IDiagramHost
	{
		private Guid instanceId = Guid.NewGuid();
		private InteractiveOperation currentInteractiveOperation = InteractiveOperation.None;
		private bool canRecordActions;
		private bool showRulers = true;
		private bool showGrid = true;
		private bool showGuides = true;
		private string primaryRenderDeviceName = "Screen";
		private ContentAlignment pageAlignment = ContentAlignment.TopLeft;
		private Point2D viewOffset = Point2D.Empty;
		private ShowElementAttributes showElementAttributes = ShowElementAttributes.None;
		private LibraryDatabase libraryDatabase;
		private IApplicationFunctionality applicationFunctionality = new HostFunctionality();
		private int invalidationCount;
		private BaseObject lastInvalidatedObject;

		/// <summary>
		/// Raised after a diagram object has been invalidated.
		/// </summary>
		public event EventHandler Invalidated;

		/// <summary>
		/// Gets or sets the id of the host (a new Guid by default).
		/// </summary>
		public Guid InstanceId
		{
			get { return instanceId; }
			set { instanceId = value; }
		}

		/// <summary>
		/// Gets or sets the interactive operation in progress (None by default).
		/// </summary>
		public InteractiveOperation CurrentInteractiveOperation
		{
			get { return currentInteractiveOperation; }
			set { currentInteractiveOperation = value; }
		}

		/// <summary>
		/// Gets or sets whether the host records actions for undo and redo (false by default).
		/// </summary>
		public bool CanRecordActions
		{
			get { return canRecordActions; }
			set { canRecordActions = value; }
		}

		/// <summary>
		/// Gets or sets whether rulers are shown (true by default).
		/// </summary>
		public bool ShowRulers
		{
			get { return showRulers; }
			set { showRulers = value; }
		}

		/// <summary>
		/// Gets or sets whether the grid is shown (true by default).
		/// </summary>
		public bool ShowGrid
		{
			get { return showGrid; }
			set { showGrid = value; }
		}

		/// <summary>
		/// Gets or sets whether guides are shown (true by default).
		/// </summary>
		public bool ShowGuides
		{
			get { return showGuides; }
			set { showGuides = value; }
		}

		/// <summary>
		/// Gets or sets the name of the device the view paints with ("Screen" by default).
		/// </summary>
		public string PrimaryRenderDeviceName
		{
			get { return primaryRenderDeviceName; }
			set { primaryRenderDeviceName = value; }
		}

		/// <summary>
		/// Gets or sets how a page is aligned in the view (top left by default).
		/// </summary>
		public ContentAlignment PageAlignment
		{
			get { return pageAlignment; }
			set { pageAlignment = value; }
		}

		/// <summary>
		/// Gets or sets the extra offset of the aligned page (empty by default).
		/// </summary>
		public Point2D ViewOffset
		{
			get { return viewOffset; }
			set { viewOffset = value; }
		}

		/// <summary>
		/// Gets or sets the element attributes shown (none by default).
		/// </summary>
		public ShowElementAttributes ShowElementAttributes
		{
			get { return showElementAttributes; }
			set { showElementAttributes = value; }
		}

		/// <summary>
		/// Gets or sets the template library of the host (null by default).
		/// </summary>
		public LibraryDatabase LibraryDatabase
		{
			get { return libraryDatabase; }
			set { libraryDatabase = value; }
		}

		/// <summary>
		/// Gets or sets the enabled features. By default a <see cref="HostFunctionality"/> that enables
		/// every feature until the caller disables some; null also enables everything.
		/// </summary>
		public IApplicationFunctionality ApplicationFunctionality
		{
			get { return applicationFunctionality; }
			set { applicationFunctionality = value; }
		}

		/// <summary>
		/// Gets the number of invalidations received since creation or the last <see cref="ResetInvalidations"/>.
		/// </summary>
		public int InvalidationCount
		{
			get { return invalidationCount; }
		}

		/// <summary>
		/// Gets the object of the last invalidation, or null.
		/// </summary>
		public BaseObject LastInvalidatedObject
		{
			get { return lastInvalidatedObject; }
		}

		/// <summary>
		/// Sets the invalidation count back to zero.
		/// </summary>
		public void ResetInvalidations()
		{
			invalidationCount = 0;
			lastInvalidatedObject = null;
		}

		/// <summary>
		/// Counts the invalidation and raises <see cref="Invalidated"/>.
		/// </summary>
		public virtual void OnDiagramObjectInvalidated(BaseObject baseObject)
		{
			invalidationCount++;
			lastInvalidatedObject = baseObject;
			if (Invalidated != null)
				Invalidated(baseObject, EventArgs.Empty);
		}
	}

	/// <summary>
	/// A plain <see cref="IApplicationFunctionality"/>: every feature is enabled except those disabled by the caller.
	/// </summary>
	public class HostFunctionality : IApplicationFunctionality
	{
		private HashSet<string> disabled = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Disables a feature.
		/// </summary>
		public void Disable(string unitName, string subUnitName, string featureName)
		{
			disabled.Add(Key(unitName, subUnitName, featureName));
		}

		/// <summary>
		/// Enables a feature disabled before.
		/// </summary>
		public void Enable(string unitName, string subUnitName, string featureName)
		{
			disabled.Remove(Key(unitName, subUnitName, featureName));
		}

		/// <summary>
		/// Tells whether a feature is enabled: true unless it was disabled.
		/// </summary>
		public bool FeatureEnabled(string unitName, string subUnitName, string featureName)
		{
			return !disabled.Contains(Key(unitName, subUnitName, featureName));
		}

		private static string Key(string unitName, string subUnitName, string featureName)
		{
			return (unitName ?? "") + "/" + (subUnitName ?? "") + "/" + (featureName ?? "");
		}
	}
}
