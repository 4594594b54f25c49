using IxdaLio.DrariRix.Generator;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Specifies the minimum and maximum space to be allocated for a subtree or node.
	/// </summary>
	internal sealed class TreeLayoutConstraint
	{
		#region Private Data Members
		/// <summary>
		/// The the maximum allocated spae fr the node.
		/// </summary>
		private MeasurementUnit	maxRange;
		/// <summary>
		/// The minimum allocated space for the node.
		/// </summary>
		private MeasurementUnit minRange;
		/// <summary>
		/// The tree node for which the constraint is calculated.
		/// </summary>
		private TreeNode node;
		#endregion

		#region Public Functions
		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		private TreeLayoutConstraint()
		{
			// This constructor is private, so instances made outside this class always get their
			// ranges and node from the public constructor.
			this.minRange = MeasurementUnit.Empty;
			this.maxRange = MeasurementUnit.Empty;
			this.node = null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="minRange">The minimum allocated space for the node.</param>
		/// <param name="maxRange">The maximum allocated spae fr the node.</param>
		/// <param name="node">The tree node for which the constraint is calculated.</param>
		public TreeLayoutConstraint(
			MeasurementUnit minRange,
			MeasurementUnit maxRange,
			TreeNode node
		)
		{	
			// Values are stored as given: minRange is not compared with maxRange, and node may be
			// null. There are no setters, so a constraint never changes after construction.
			this.minRange = minRange;
			this.maxRange = maxRange;
			this.node = node;
		}
		#endregion
		#endregion

		#region Public Properties
		/// <summary>
		/// The the maximum allocated spae fr the node.
		/// </summary>
		public MeasurementUnit MaxRange { get { return this.maxRange; } }
		/// <summary>
		/// The minimum allocated space for the node.
		/// </summary>
		public MeasurementUnit MinRange { get { return this.minRange; } }
		/// <summary>
		/// The tree node for which the constraint is calculated.
		/// </summary>
		public TreeNode Node { get { return this.node; } }
		#endregion
	}
}
