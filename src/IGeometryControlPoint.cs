using System;

using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// A control point that edits a point of a geometry primitive.
	/// </summary>
	public interface IGeometryControlPoint
	{
		/// <summary>The control point itself.</summary>
		ControlPoint ControlPoint { get; }

		/// <summary>The geometry primitive the point belongs to.</summary>
		IGeometryPrimitive Geometry { get; set; }
	}
}
