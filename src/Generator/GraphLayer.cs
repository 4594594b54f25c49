using System;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// A layer of a layered graph: the nodes placed on one level, in their order across the level
	/// </summary>
	public class GraphLayer : GraphNodeCollection
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public GraphLayer() : base(false)
		{
		}
	}
}
