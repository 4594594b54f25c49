using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Specifies how densely the ticks of a ruler are subdivided.
	/// </summary>
	public enum RulerSubdivisionStyle
	{
		/// <summary>Only the major ticks are drawn.</summary>
		None = 0,
		/// <summary>Few minor ticks between the major ticks.</summary>
		Sparse = 1,
		/// <summary>The usual number of minor ticks.</summary>
		Normal = 2,
		/// <summary>Many minor ticks between the major ticks.</summary>
		Fine = 3
	}

	/// <summary>
	/// Specifies the direction in which the values of a ruler grow.
	/// </summary>
	public enum RulerDirection
	{
		/// <summary>The values grow from the near edge to the far edge.</summary>
		NearToFar = 0,
		/// <summary>The values grow from the far edge to the near edge.</summary>
		FarToNear = 1
	}

	/// <summary>
	/// Specifies how the distance between grid lines is chosen.
	/// </summary>
	public enum GridSpacingStyle
	{
		/// <summary>No grid lines.</summary>
		None = 0,
		/// <summary>Few grid lines.</summary>
		Sparse = 1,
		/// <summary>The usual number of grid lines.</summary>
		Normal = 2,
		/// <summary>Many grid lines.</summary>
		Fine = 3,
		/// <summary>Grid lines at a fixed interval.</summary>
		Fixed = 4
	}

	/// <summary>
	/// Specifies the kind of a border.
	/// </summary>
	public enum BorderType
	{
		/// <summary>No border.</summary>
		None = 0,
		/// <summary>A solid line.</summary>
		Solid = 1,
		/// <summary>A dashed line.</summary>
		Dashed = 2,
		/// <summary>A dotted line.</summary>
		Dotted = 3,
		/// <summary>Two solid lines.</summary>
		Double = 4,
		/// <summary>A border that looks sunken.</summary>
		Inset = 5,
		/// <summary>A border that looks raised.</summary>
		Outset = 6,
		/// <summary>One custom style used for all sides.</summary>
		CustomAllSame = 7,
		/// <summary>A custom style for each side.</summary>
		CustomIndividual = 8
	}

	/// <summary>
	/// Specifies the weight of a line.
	/// </summary>
	public enum LineWeightType
	{
		/// <summary>A thin line.</summary>
		Thin = 0,
		/// <summary>A line of normal weight.</summary>
		Normal = 1,
		/// <summary>A thick line.</summary>
		Thick = 2,
		/// <summary>A line of custom weight.</summary>
		Custom = 3
	}

	/// <summary>
	/// Specifies the shape of a line cap.
	/// </summary>
	public enum LineCapStyle
	{
		/// <summary>No cap.</summary>
		None = 0,
		/// <summary>A flat cap.</summary>
		Flat = 1,
		/// <summary>A square cap.</summary>
		Square = 2,
		/// <summary>An arrow.</summary>
		Arrow = 3,
		/// <summary>A circle.</summary>
		Circle = 4,
		/// <summary>A diamond.</summary>
		Diamond = 5,
		/// <summary>A tee.</summary>
		Tee = 6,
		/// <summary>A triangle.</summary>
		Triangle = 7
	}

	/// <summary>
	/// Specifies the size of a line cap relative to the line weight.
	/// </summary>
	public enum LineCapSize
	{
		/// <summary>Very small.</summary>
		VerySmall = 0,
		/// <summary>Small.</summary>
		Small = 1,
		/// <summary>Medium.</summary>
		Medium = 2,
		/// <summary>Large.</summary>
		Large = 3,
		/// <summary>Extra large.</summary>
		ExtraLarge = 4
	}

	/// <summary>
	/// Specifies the kind of the points of an element that snap.
	/// </summary>
	public enum SnappingPointType
	{
		/// <summary>The connection points.</summary>
		ConnectionPoints = 0,
		/// <summary>The control points.</summary>
		ControlPoints = 1,
		/// <summary>The top left corner of the frame.</summary>
		FrameTopLeft = 2,
		/// <summary>The center of the frame.</summary>
		FrameCenter = 3,
		/// <summary>The bottom right corner of the frame.</summary>
		FrameBottomRight = 4,
		/// <summary>The pin point.</summary>
		PinPoint = 5,
		/// <summary>The plug points.</summary>
		PlugPoints = 6
	}

	/// <summary>
	/// Specifies the targets a point snaps to.
	/// </summary>
	[Flags]
	public enum SnappingOptions
	{
		/// <summary>Snaps to nothing.</summary>
		None = 0,
		/// <summary>Snaps to the geometry of elements.</summary>
		ElementGeometry = 1,
		/// <summary>Snaps to the grid.</summary>
		Grid = 2,
		/// <summary>Snaps to the ruler subdivisions.</summary>
		Ruler = 4,
		/// <summary>Snaps to the guides.</summary>
		Guide = 8,
		/// <summary>Snaps to the dynamic guides.</summary>
		DynamicGuide = 16,
		/// <summary>Snaps to connection points.</summary>
		ConnectionPoint = 32,
		/// <summary>Snaps to plug points.</summary>
		PlugPoint = 64,
		/// <summary>Snaps to control points.</summary>
		ControlPoint = 128,
		/// <summary>Snaps to every target.</summary>
		All = ElementGeometry | Grid | Ruler | Guide | DynamicGuide | ConnectionPoint | PlugPoint | ControlPoint
	}
}
