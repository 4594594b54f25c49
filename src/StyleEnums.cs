using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// How a line is drawn: one stroke or two parallel strokes.
	/// </summary>
	public enum LineCompoundStyle
	{
		OneLine,
		TwoLines
	}

	/// <summary>
	/// The dash pattern of a line.
	/// </summary>
	public enum LineDashStyle
	{
		Solid,
		Dash,
		Dot
	}

	/// <summary>
	/// How the segments of a line are joined.
	/// </summary>
	public enum LineJoinStyle
	{
		Square,
		Round
	}

	/// <summary>
	/// How an image fills an area. The tiling values have the numbers of
	/// <see cref="System.Drawing.Drawing2D.WrapMode"/>.
	/// </summary>
	public enum ImageWrapMode
	{
		Tile = 0,
		TileFlipX = 1,
		TileFlipY = 2,
		TileFlipXY = 3,
		Clamp = 4,
		Scaled = 5
	}

	/// <summary>
	/// The hatch pattern of a fill. Each value except None has the number of the matching
	/// <see cref="System.Drawing.Drawing2D.HatchStyle"/>, so a value casts to it directly.
	/// </summary>
	public enum HatchType
	{
		None = -1,
		Horizontal = 0,
		Vertical = 1,
		ForwardDiagonal = 2,
		BackwardDiagonal = 3,
		Cross = 4,
		DiagonalCross = 5,
		Percent05 = 6,
		Percent10 = 7,
		Percent20 = 8,
		Percent25 = 9,
		Percent30 = 10,
		Percent40 = 11,
		Percent50 = 12,
		Percent60 = 13,
		Percent70 = 14,
		Percent75 = 15,
		Percent80 = 16,
		Percent90 = 17,
		LightDownwardDiagonal = 18,
		LightUpwardDiagonal = 19,
		DarkDownwardDiagonal = 20,
		DarkUpwardDiagonal = 21,
		WideDownwardDiagonal = 22,
		WideUpwardDiagonal = 23,
		LightVertical = 24,
		LightHorizontal = 25,
		NarrowVertical = 26,
		NarrowHorizontal = 27,
		DarkVertical = 28,
		DarkHorizontal = 29,
		DashedDownwardDiagonal = 30,
		DashedUpwardDiagonal = 31,
		DashedHorizontal = 32,
		DashedVertical = 33,
		SmallConfetti = 34,
		LargeConfetti = 35,
		ZigZag = 36,
		Wave = 37,
		DiagonalBrick = 38,
		HorizontalBrick = 39,
		Weave = 40,
		Plaid = 41,
		Divot = 42,
		DottedGrid = 43,
		DottedDiamond = 44,
		Shingle = 45,
		Trellis = 46,
		Sphere = 47,
		SmallGrid = 48,
		SmallCheckerBoard = 49,
		LargeCheckerBoard = 50,
		OutlinedDiamond = 51,
		SolidDiamond = 52
	}

	/// <summary>
	/// The direction of a gradient fill.
	/// </summary>
	public enum GradientType
	{
		None,
		LeftRight,
		TopBottom,
		DiagonalLeft,
		DiagonalRight,
		Center,
		HorizontalCenter,
		VerticalCenter
	}

	/// <summary>
	/// The kind of fill of an area. Each value has an image "FillType_&lt;name&gt;.bmp" for the editor.
	/// </summary>
	public enum FillType
	{
		Solid,
		Hatch,
		Gradient,
		Image
	}

	/// <summary>
	/// The vertical alignment of text in its box.
	/// </summary>
	public enum VerticalAlignment
	{
		Top,
		Middle,
		Bottom
	}

	/// <summary>
	/// Occurs when the value of a style property changes or is about to change.
	/// </summary>
	public delegate void StylePropertyValueChangedEventHandler(object sender, StylePropertyValueChangedEventArgs e);
}
