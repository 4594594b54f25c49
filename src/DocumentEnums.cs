namespace IxdaLio.DrariRix
{
	using System;

	/// <summary>
	/// The context a context menu is completed in (see <see cref="BaseObject.CompleteContextMenu"/>).
	/// </summary>
	public enum ContextMenuContext
	{
		/// <summary>No particular context.</summary>
		None,
		/// <summary>The menu of a diagram element.</summary>
		Element,
		/// <summary>The menu of a diagram element as seen on the diagram surface.</summary>
		DiagramElement,
		/// <summary>The menu of an element of the diagram surface.</summary>
		DiagramSurfaceElement,
		/// <summary>The menu of the active element.</summary>
		ActiveElement,
		/// <summary>The menu of the selected object.</summary>
		SelectedObject,
		/// <summary>The menu of any object.</summary>
		Object,
		/// <summary>The menu of the root of the diagram.</summary>
		Root,
		/// <summary>The menu of the document.</summary>
		Document,
		/// <summary>The menu of the logical canvas (the page area).</summary>
		LogicalCanvas,
		/// <summary>The menu of the workspace shown while the mouse hovers over it.</summary>
		WorkspaceMouseHover,
		/// <summary>The menu of a layout view.</summary>
		LayoutView,
		/// <summary>The menu of a header.</summary>
		Header,
		/// <summary>A generic context menu.</summary>
		ContextMenu
	}

	/// <summary>
	/// Position of an element point (control point, connection point, plug point, pin point...)
	/// relative to its owner element.
	/// </summary>
	public enum ElementPointPositionType
	{
		/// <summary>Top left corner of the element.</summary>
		TopLeft,
		/// <summary>Middle of the top side.</summary>
		TopCenter,
		/// <summary>Top right corner.</summary>
		TopRight,
		/// <summary>Middle of the left side.</summary>
		MiddleLeft,
		/// <summary>Center of the element.</summary>
		MiddleCenter,
		/// <summary>Middle of the right side.</summary>
		MiddleRight,
		/// <summary>Bottom left corner.</summary>
		BottomLeft,
		/// <summary>Middle of the bottom side.</summary>
		BottomCenter,
		/// <summary>Bottom right corner.</summary>
		BottomRight,
		/// <summary>The start point of the element.</summary>
		StartPoint,
		/// <summary>The end point of the element.</summary>
		EndPoint,
		/// <summary>The pin point of the element.</summary>
		PinPoint,
		/// <summary>A position computed by the point or its owner.</summary>
		Custom,
		/// <summary>A position chosen automatically.</summary>
		Auto
	}

	/// <summary>
	/// Predefined page display sizes. <c>Undefined</c> and <c>UserDefined</c> are other names of
	/// <c>Fixed</c>: a size that is not one of the predefined ones.
	/// </summary>
	public enum PageDisplaySizeType
	{
		/// <summary>A free size, with no predefined value.</summary>
		Fixed,
		/// <summary>Same as <see cref="Fixed"/>.</summary>
		Undefined = Fixed,
		/// <summary>Same as <see cref="Fixed"/>.</summary>
		UserDefined = Fixed,
		/// <summary>Letter, 8.5 x 11 in.</summary>
		Letter,
		/// <summary>Letter rotated, 11 x 8.5 in.</summary>
		LetterRotated,
		/// <summary>Legal, 8.5 x 14 in.</summary>
		Legal,
		/// <summary>Ledger, 17 x 11 in.</summary>
		Ledger,
		/// <summary>Executive, 7.25 x 13 in.</summary>
		Executive,
		/// <summary>Folio, 8.5 x 13 in.</summary>
		Folio,
		/// <summary>A2, 420 x 594 mm.</summary>
		A2,
		/// <summary>A3, 297 x 420 mm.</summary>
		A3,
		/// <summary>A3 rotated.</summary>
		A3Rotated,
		/// <summary>A3 extra, 322 x 445 mm.</summary>
		A3Extra,
		/// <summary>A4, 210 x 297 mm.</summary>
		A4,
		/// <summary>A4 rotated.</summary>
		A4Rotated,
		/// <summary>A4 plus, 210 x 230 mm.</summary>
		A4Plus,
		/// <summary>A5, 148 x 210 mm.</summary>
		A5,
		/// <summary>A5 rotated.</summary>
		A5Rotated,
		/// <summary>A5 extra, 174 x 235 mm.</summary>
		A5Extra,
		/// <summary>A6, 105 x 148 mm.</summary>
		A6,
		/// <summary>A6 rotated.</summary>
		A6Rotated,
		/// <summary>B4, 250 x 353 mm.</summary>
		B4,
		/// <summary>B5, 176 x 250 mm.</summary>
		B5,
		/// <summary>A plus (super A), 227 x 356 mm.</summary>
		APlus,
		/// <summary>B plus (super B), 305 x 487 mm.</summary>
		BPlus
	}

	/// <summary>
	/// Orientation of a page.
	/// </summary>
	public enum PageOrientation
	{
		/// <summary>Height not smaller than width.</summary>
		Portrait,
		/// <summary>Width greater than height.</summary>
		Landscape
	}

	/// <summary>
	/// How the zoom of a page view is chosen.
	/// </summary>
	public enum PageZoomOption
	{
		/// <summary>No zoom option.</summary>
		None,
		/// <summary>The zoom level stays as set.</summary>
		Constant,
		/// <summary>The zoom fits the whole page in the view.</summary>
		WholePage,
		/// <summary>The zoom fits the page width in the view.</summary>
		PageWidth
	}

	/// <summary>
	/// Predefined zoom values, in ascending order; <see cref="Zoom_Custom"/> is any other value.
	/// </summary>
	public enum PredefinedZoomValue
	{
		/// <summary>10 %.</summary>
		Zoom_10,
		/// <summary>25 %.</summary>
		Zoom_25,
		/// <summary>50 %.</summary>
		Zoom_50,
		/// <summary>75 %.</summary>
		Zoom_75,
		/// <summary>100 %.</summary>
		Zoom_100,
		/// <summary>150 %.</summary>
		Zoom_150,
		/// <summary>200 %.</summary>
		Zoom_200,
		/// <summary>300 %.</summary>
		Zoom_300,
		/// <summary>400 %.</summary>
		Zoom_400,
		/// <summary>600 %.</summary>
		Zoom_600,
		/// <summary>A value that is not one of the predefined ones.</summary>
		Zoom_Custom
	}

	/// <summary>
	/// Connector style of the documents saved before the routing engines (version 1.0.0.7 and
	/// older); stored as an int.
	/// </summary>
	public enum ConnectorStyle
	{
		/// <summary>Straight connectors (no routing); any other stored value means routed.</summary>
		Straight
	}

	/// <summary>
	/// The mouse event an element point reports to its owner.
	/// </summary>
	public enum MouseEventType
	{
		/// <summary>Click.</summary>
		Click,
		/// <summary>Double click.</summary>
		DoubleClick,
		/// <summary>Mouse button pressed.</summary>
		MouseDown,
		/// <summary>Mouse entered.</summary>
		MouseEnter,
		/// <summary>Mouse hovers.</summary>
		MouseHover,
		/// <summary>Mouse left.</summary>
		MouseLeave,
		/// <summary>Mouse moved.</summary>
		MouseMove,
		/// <summary>Mouse button released.</summary>
		MouseUp
	}

	/// <summary>
	/// Status of a document build.
	/// </summary>
	public enum DocumentBuildStatus
	{
		/// <summary>The build is in progress.</summary>
		BuildProgressing
	}

	/// <summary>
	/// The file picker modes a favorites location is valid in.
	/// </summary>
	[Flags]
	public enum DiagramModeUsageFlags
	{
		/// <summary>In no mode.</summary>
		None = 0,
		/// <summary>When picking diagrams.</summary>
		Diagram = 1,
		/// <summary>When picking diagram templates.</summary>
		DiagramTemplate = 2
	}

	/// <summary>
	/// Status of a collection editing session.
	/// </summary>
	public enum CollectionEditingStatus
	{
		/// <summary>The editing has started.</summary>
		EditingStarted,
		/// <summary>The editing has finished and was accepted.</summary>
		EditingFinishedOk,
		/// <summary>The editing has finished and was cancelled.</summary>
		EditingFinishedCancel
	}
}
