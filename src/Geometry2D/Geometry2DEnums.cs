namespace IxdaLio.DrariRix.Geometry2D
{
	/// <summary>
	/// Specifies where the origin of a two dimensional coordinate system lies and in which directions its axes grow.
	/// </summary>
	public enum CoordinateSystem2D
	{
		/// <summary>X grows to the right and Y grows upwards (origin at the bottom left of the page).</summary>
		XMaxYMax = 0,
		/// <summary>X grows to the right and Y grows downwards (origin at the top left): the page's own coordinates.</summary>
		XMaxYMin = 1,
		/// <summary>X grows to the left and Y grows upwards (origin at the bottom right).</summary>
		XMinYMax = 2,
		/// <summary>X grows to the left and Y grows downwards (origin at the top right).</summary>
		XMinYMin = 3
	}

	/// <summary>
	/// Specifies how the control points on both sides of a shared point of bezier curves are bound together.
	/// </summary>
	public enum BezierCurvesSharedPointType
	{
		/// <summary>The control points move independently (a corner).</summary>
		Cubic = 0,
		/// <summary>The control points lie on one line at the same distance from the shared point.</summary>
		Symmetric = 1,
		/// <summary>The control points lie on one line at different distances from the shared point.</summary>
		Asymmetric = 2
	}

	/// <summary>
	/// Specifies the axes a flip transformation mirrors.
	/// </summary>
	public enum FlipType
	{
		/// <summary>No flip.</summary>
		NoFlip = 0,
		/// <summary>Mirrors the x coordinates.</summary>
		FlipX = 1,
		/// <summary>Mirrors the y coordinates.</summary>
		FlipY = 2,
		/// <summary>Mirrors both coordinates.</summary>
		FlipXY = 3
	}

	/// <summary>
	/// Specifies the direction in which the vertices of a polygon follow each other.
	/// </summary>
	public enum PolygonDirection
	{
		/// <summary>The polygon has no area, so it has no direction.</summary>
		Singular = 0,
		/// <summary>The vertices follow each other clockwise.</summary>
		Clockwise = 1,
		/// <summary>The vertices follow each other counter clockwise.</summary>
		CounterClockwise = 2
	}

	/// <summary>
	/// Specifies the kind of a polygon vertex.
	/// </summary>
	public enum PolygonVertexType
	{
		/// <summary>The kind is not known.</summary>
		Unknown = 0,
		/// <summary>The inner angle at the vertex is less than 180 degrees.</summary>
		Convex = 1,
		/// <summary>The inner angle at the vertex is more than 180 degrees.</summary>
		Concave = 2
	}
}
