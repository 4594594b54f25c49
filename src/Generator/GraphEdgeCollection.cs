using System;
using System.Collections;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// A collection of <see cref="GraphEdge"/> objects
	/// </summary>
	public class GraphEdgeCollection : CollectionBase
	{
		/// <summary>
		/// Adds an edge to the collection
		/// </summary>
		/// <param name="edge">The edge to add</param>
		/// <returns>The index of the edge</returns>
		public int Add(GraphEdge edge)
		{
			return List.Add(edge);
		}
		/// <summary>
		/// Checks whether the collection contains the given edge object
		/// </summary>
		public bool Contains(GraphEdge edge)
		{
			return List.Contains(edge);
		}
		/// <summary>
		/// Gets the index of the given edge
		/// </summary>
		public int IndexOf(GraphEdge edge)
		{
			return List.IndexOf(edge);
		}
		/// <summary>
		/// Removes the given edge from the collection
		/// </summary>
		public void Remove(GraphEdge edge)
		{
			if(List.Contains(edge))
				List.Remove(edge);
		}
		/// <summary>
		/// Only GraphEdge objects are accepted
		/// </summary>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			if(!(value is GraphEdge))
				throw new ArgumentException("GraphEdgeCollection accepts objects of type GraphEdge only", "value");
		}
		/// <summary>
		/// Gets or sets the edge at the given index
		/// </summary>
		public GraphEdge this[int index]
		{
			get { return (GraphEdge)List[index]; }
			set { List[index] = value; }
		}
	}
}
