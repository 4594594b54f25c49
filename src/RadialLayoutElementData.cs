namespace IxdaLio.DrariRix
{
	using System;

	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.DrariRix.Measurement;
	using IxdaLio.DrariRix.Generator;

	/// <summary>
	/// Working data of the radial layout for one tree node: the node's size, its angular widths
	/// and the sector of the circle around its parent that it and its subtree are placed in.
	/// Angles are in degrees.
	/// </summary>
	public class RadialLayoutElementData
	{
		private double childrenAngularWidth;
		private double elementAngularWidth;
		private MeasurementUnit minDistanceToParent = MeasurementUnit.Empty;
		private readonly TreeNode node;
		private Size2D nodeSize = Size2D.Empty;
		private bool nodeSizeSet;
		private double sectorStartAngle;
		private double sectorSweepAngle;

		/// <summary>
		/// Initializes a new instance of the RadialLayoutElementData class.
		/// </summary>
		/// <param name="engine">The engine laying out the node.</param>
		/// <param name="node">The node the data describes.</param>
		public RadialLayoutElementData(RadialLayoutEngine engine, TreeNode node)
		{
			if (engine == null)
				throw new ArgumentNullException("engine");
			if (node == null)
				throw new ArgumentNullException("node");

			this.node = node;
		}

		/// <summary>
		/// Gets or sets the summed subtree angular widths of the node's visible children.
		/// </summary>
		public double ChildrenAngularWidth
		{
			get { return childrenAngularWidth; }
			set { childrenAngularWidth = value; }
		}

		/// <summary>
		/// Gets the diameter of the circle around the node's bounds (the diagonal of its size).
		/// </summary>
		public MeasurementUnit Diameter
		{
			get { return new Line(Point2D.Empty, (Point2D)NodeSize).Length; }
		}

		/// <summary>
		/// Gets the distance from the parent's centre at which the node is placed: at least
		/// <see cref="MinDistanceToParent"/>, and far enough that the node's circle fits inside
		/// the chord of its sector.
		/// </summary>
		public MeasurementUnit DistanceToParent
		{
			get
			{
				MeasurementUnit distance = MinDistanceToParent;
				double sweep = Math.Min(Math.Abs(SectorSweepAngle), 180.0);
				if (sweep > 0)
				{
					// A circle of radius r centred at distance d fits a sector of angle a when
					// d * sin(a / 2) >= r.
					double halfAngle = sweep * Math.PI / 360.0;
					MeasurementUnit fitDistance = (Diameter / 2) / Math.Sin(halfAngle);
					if (fitDistance > distance)
						distance = fitDistance;
				}
				return distance;
			}
		}

		/// <summary>
		/// Gets or sets the angular width of the node itself.
		/// </summary>
		public double ElementAngularWidth
		{
			get { return elementAngularWidth; }
			set { elementAngularWidth = value; }
		}

		/// <summary>
		/// Gets or sets the least distance between the centres of the node and its parent.
		/// </summary>
		public MeasurementUnit MinDistanceToParent
		{
			get { return minDistanceToParent; }
			set { minDistanceToParent = value; }
		}

		/// <summary>
		/// Gets or sets the size of the node's bounds. Until set, the size of the node element's bounds is used.
		/// </summary>
		public Size2D NodeSize
		{
			get
			{
				if (!nodeSizeSet && node.Element != null)
					return node.Element.Bounds.Size;
				return nodeSize;
			}
			set
			{
				nodeSize = value;
				nodeSizeSet = true;
			}
		}

		/// <summary>
		/// Gets or sets the angle the node's sector starts at.
		/// </summary>
		public double SectorStartAngle
		{
			get { return sectorStartAngle; }
			set { sectorStartAngle = value; }
		}

		/// <summary>
		/// Gets or sets the sweep of the node's sector.
		/// </summary>
		public double SectorSweepAngle
		{
			get { return sectorSweepAngle; }
			set { sectorSweepAngle = value; }
		}

		/// <summary>
		/// Gets the angular width the node's subtree needs: the larger of the node's own width
		/// and its children's.
		/// </summary>
		public double SubtreeAngularWidth
		{
			get { return Math.Max(elementAngularWidth, childrenAngularWidth); }
		}
	}
}
