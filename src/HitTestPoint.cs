using System;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// The directions in which the neighbours of a hit test candidate are analyzed next.
	/// </summary>
	[Flags]
	public enum HitTestDirection
	{
		None = 0,
		Top = 1,
		Bottom = 2,
		Left = 4,
		Right = 8,
		TopLeft = 16,
		TopRight = 32,
		BottomLeft = 64,
		BottomRight = 128,
		All = Top | Bottom | Left | Right | TopLeft | TopRight | BottomLeft | BottomRight
	}

	/// <summary>
	/// A candidate location in the search for the closest point on an element's outline: its
	/// location, the pad width left for it, and the directions to step into from it.
	/// </summary>
	internal class HitTestPoint
	{
		private Point2D location;
		private MeasurementUnit padWidth;
		private HitTestDirection nextAnalyzedLocations;

		public HitTestPoint(Point2D location, MeasurementUnit padWidth, HitTestDirection nextAnalyzedLocations)
		{
			this.location = location;
			this.padWidth = padWidth;
			this.nextAnalyzedLocations = nextAnalyzedLocations;
		}

		public Point2D Location
		{
			get { return location; }
		}

		public MeasurementUnit PadWidth
		{
			get { return padWidth; }
		}

		public HitTestDirection NextAnalyzedLocations
		{
			get { return nextAnalyzedLocations; }
		}
	}
}
