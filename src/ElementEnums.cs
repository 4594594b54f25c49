using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// The element attributes (frame and interactive points) shown for an element
	/// in its normal or selected state.
	/// </summary>
	[Flags]
	public enum ShowElementAttributes
	{
		/// <summary>Nothing is shown.</summary>
		None = 0,
		/// <summary>The selection frame.</summary>
		Frame = 1,
		/// <summary>The resize handles.</summary>
		ResizeHandles = 2,
		/// <summary>The rotation points.</summary>
		RotationPoints = 4,
		/// <summary>The pin point.</summary>
		PinPoint = 8,
		/// <summary>The connection points.</summary>
		ConnectionPoints = 16,
		/// <summary>The plug points.</summary>
		PlugPoints = 32,
		/// <summary>The control points that edit the element geometry.</summary>
		GeometryControlPoints = 64,
		/// <summary>The custom control points.</summary>
		CustomControlPoints = 128,
		/// <summary>Every kind of control point.</summary>
		AllControlPoints = GeometryControlPoints | CustomControlPoints,
		/// <summary>The attributes used for resizing.</summary>
		ForResizing = Frame | ResizeHandles,
		/// <summary>The attributes used for rotating.</summary>
		ForRotation = RotationPoints | PinPoint,
		/// <summary>Every kind of element point.</summary>
		AllPoints = ResizeHandles | RotationPoints | PinPoint | ConnectionPoints | PlugPoints | AllControlPoints,
		/// <summary>Everything.</summary>
		All = Frame | AllPoints,
		/// <summary>Everything except the attributes used for resizing.</summary>
		AllExceptResizing = All & ~ForResizing
	}

	/// <summary>
	/// What an element is able to do. An element reports its capabilities; the user can
	/// further restrict them with <see cref="Protection"/>.
	/// </summary>
	[Flags]
	public enum ElementCapabilities
	{
		/// <summary>No capability.</summary>
		None = 0,
		/// <summary>The X location can change.</summary>
		CanChangeLocationX = 0x1,
		/// <summary>The Y location can change.</summary>
		CanChangeLocationY = 0x2,
		/// <summary>The location can change.</summary>
		CanChangeLocation = CanChangeLocationX | CanChangeLocationY,
		/// <summary>The width can change.</summary>
		CanChangeWidth = 0x4,
		/// <summary>The height can change.</summary>
		CanChangeHeight = 0x8,
		/// <summary>The size can change.</summary>
		CanChangeSize = CanChangeWidth | CanChangeHeight,
		/// <summary>The aspect ratio can change.</summary>
		CanChangeAspectRatio = 0x10,
		/// <summary>The start point can change.</summary>
		CanChangeStartPoint = 0x20,
		/// <summary>The end point can change.</summary>
		CanChangeEndPoint = 0x40,
		/// <summary>The X offset of the pin point can change.</summary>
		CanChangePinPointOffsetX = 0x80,
		/// <summary>The Y offset of the pin point can change.</summary>
		CanChangePinPointOffsetY = 0x100,
		/// <summary>The pin point offset can change.</summary>
		CanChangePinPointOffset = CanChangePinPointOffsetX | CanChangePinPointOffsetY,
		/// <summary>The element can rotate.</summary>
		CanRotate = 0x200,
		/// <summary>The element can flip horizontally.</summary>
		CanFlipX = 0x400,
		/// <summary>The element can flip vertically.</summary>
		CanFlipY = 0x800,
		/// <summary>The element can flip both ways.</summary>
		CanFlipXY = CanFlipX | CanFlipY,
		/// <summary>The element can be selected.</summary>
		CanSelect = 0x1000,
		/// <summary>The element can show a context menu.</summary>
		CanShowContextMenu = 0x2000,
		/// <summary>The element can take part in a group.</summary>
		CanGroup = 0x4000,
		/// <summary>The element can be combined into a shape.</summary>
		CanCombine = 0x8000,
		/// <summary>The element can be converted to another element type.</summary>
		CanConvert = 0x10000,
		/// <summary>The element text can be edited.</summary>
		CanEditText = 0x20000,
		/// <summary>The start of the element can connect.</summary>
		ConnectableAtStart = 0x40000,
		/// <summary>The end of the element can connect.</summary>
		ConnectableAtEnd = 0x80000,
		/// <summary>Every capability.</summary>
		CanDoAll = CanChangeLocation | CanChangeSize | CanChangeAspectRatio | CanChangeStartPoint | CanChangeEndPoint |
			CanChangePinPointOffset | CanRotate | CanFlipXY | CanSelect | CanShowContextMenu | CanGroup | CanCombine |
			CanConvert | CanEditText | ConnectableAtStart | ConnectableAtEnd
	}

	/// <summary>
	/// What the user protects an element from.
	/// </summary>
	[Flags]
	public enum Protection
	{
		/// <summary>Not protected.</summary>
		None = 0,
		/// <summary>The X location is protected.</summary>
		LocationX = 0x1,
		/// <summary>The Y location is protected.</summary>
		LocationY = 0x2,
		/// <summary>The location is protected.</summary>
		Location = LocationX | LocationY,
		/// <summary>The width is protected.</summary>
		Width = 0x4,
		/// <summary>The height is protected.</summary>
		Height = 0x8,
		/// <summary>The size is protected.</summary>
		Size = Width | Height,
		/// <summary>The aspect ratio is protected.</summary>
		AspectRatio = 0x10,
		/// <summary>The start point is protected.</summary>
		StartPoint = 0x20,
		/// <summary>The end point is protected.</summary>
		EndPoint = 0x40,
		/// <summary>The X offset of the pin point is protected.</summary>
		PinPointOffsetX = 0x80,
		/// <summary>The Y offset of the pin point is protected.</summary>
		PinPointOffsetY = 0x100,
		/// <summary>The pin point offset is protected.</summary>
		PinPointOffset = PinPointOffsetX | PinPointOffsetY,
		/// <summary>Protected from rotation.</summary>
		FromRotation = 0x200,
		/// <summary>Protected from horizontal flipping.</summary>
		FromFlippingX = 0x400,
		/// <summary>Protected from vertical flipping.</summary>
		FromFlippingY = 0x800,
		/// <summary>Protected from flipping both ways.</summary>
		FromFlippingXY = FromFlippingX | FromFlippingY,
		/// <summary>Protected from selection.</summary>
		FromSelection = 0x1000,
		/// <summary>Protected from showing the context menu.</summary>
		FromShowingContextMenu = 0x2000,
		/// <summary>Protected from grouping.</summary>
		FromGroup = 0x4000,
		/// <summary>Protected from ungrouping.</summary>
		FromUngroup = 0x8000,
		/// <summary>Protected from being combined.</summary>
		FromCombination = 0x10000,
		/// <summary>Protected from conversion.</summary>
		FromConversion = 0x20000,
		/// <summary>Protected from deletion.</summary>
		FromDeletion = 0x40000,
		/// <summary>Protected from text editing.</summary>
		FromEditingText = 0x80000
	}

	/// <summary>Which end of a connector a plug point sits on.</summary>
	public enum PlugPointType
	{
		/// <summary>The start of the connector (the source side).</summary>
		Start,
		/// <summary>The end of the connector (the target side).</summary>
		End
	}

	/// <summary>The direction of the connections a connection point accepts.</summary>
	[Flags]
	public enum ConnectionPointType
	{
		/// <summary>Accepts incoming connections (the end plug of a connector).</summary>
		Input = 1,
		/// <summary>Accepts outgoing connections (the start plug of a connector).</summary>
		Output = 2,
		/// <summary>Accepts both.</summary>
		InputOutput = Input | Output
	}

	/// <summary>The direction of a connection seen from an element.</summary>
	public enum ConnectionFlow
	{
		/// <summary>Connections coming into the element.</summary>
		Incoming,
		/// <summary>Connections going out of the element.</summary>
		Outgoing
	}

	/// <summary>The dimensionality of an element shape.</summary>
	public enum ElementShapeType
	{
		/// <summary>A line-like element (lines, curves, connectors, open figures).</summary>
		OneDimensional,
		/// <summary>A box-like element (shapes, nodes, text, closed figures).</summary>
		TwoDimensional
	}

	/// <summary>The shape an element point is drawn with.</summary>
	public enum ElementPointShapeType
	{
		/// <summary>A diamond.</summary>
		Diamond,
		/// <summary>A square.</summary>
		Square,
		/// <summary>A circle.</summary>
		Circle,
		/// <summary>A cross.</summary>
		Cross,
		/// <summary>A circle with a cross.</summary>
		CrossedCircle,
		/// <summary>A square with a cross.</summary>
		CrossedSquare,
		/// <summary>Drawn by the point itself.</summary>
		Custom
	}

	/// <summary>The display size of an element point.</summary>
	public enum ElementPointShapeSize
	{
		/// <summary>Small.</summary>
		Small,
		/// <summary>Medium.</summary>
		Medium,
		/// <summary>Large.</summary>
		Large,
		/// <summary>Given by the point's custom size.</summary>
		Custom
	}

	/// <summary>How elements are aligned to each other.</summary>
	public enum ElementAlignment
	{
		/// <summary>Left edges.</summary>
		Left,
		/// <summary>Horizontal centres.</summary>
		Center,
		/// <summary>Right edges.</summary>
		Right,
		/// <summary>Top edges.</summary>
		Top,
		/// <summary>Vertical middles.</summary>
		Middle,
		/// <summary>Bottom edges.</summary>
		Bottom,
		/// <summary>Pin points on one horizontal line.</summary>
		HorizontalPinpoint,
		/// <summary>Pin points on one vertical line.</summary>
		VerticalPinpoint,
		/// <summary>Equal horizontal spacing.</summary>
		EqualHorizontal,
		/// <summary>Equal vertical spacing.</summary>
		EqualVertical
	}

	/// <summary>The flip applied to elements.</summary>
	public enum ElementFlip
	{
		/// <summary>Horizontal flip.</summary>
		FlipX,
		/// <summary>Vertical flip.</summary>
		FlipY,
		/// <summary>Flip both ways.</summary>
		FlipXY
	}

	/// <summary>The direction elements are moved in.</summary>
	public enum ElementMove
	{
		/// <summary>Along X.</summary>
		MoveX,
		/// <summary>Along Y.</summary>
		MoveY,
		/// <summary>Along both axes.</summary>
		MoveXY
	}

	/// <summary>The dimension made the same for several elements.</summary>
	public enum ElementSize
	{
		/// <summary>The width.</summary>
		SizeX,
		/// <summary>The height.</summary>
		SizeY,
		/// <summary>Both.</summary>
		SizeXY
	}
}
