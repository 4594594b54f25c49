using System;
using System.Collections;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// A collection of <see cref="Graph"/> objects
	/// </summary>
	public class GraphCollection : CollectionBase
	{
		/// <summary>
		/// Adds a graph to the collection
		/// </summary>
		/// <param name="graph">The graph to add</param>
		/// <returns>The index of the graph</returns>
		public int Add(Graph graph)
		{
			return List.Add(graph);
		}
		/// <summary>
		/// Adds the graphs of another collection to the end of this collection
		/// </summary>
		public void AddRange(GraphCollection graphs)
		{
			if(graphs == null)
				throw new ArgumentNullException("graphs");

			foreach(Graph graph in new ArrayList(graphs))
				Add(graph);
		}
		/// <summary>
		/// Checks whether the collection contains the given graph
		/// </summary>
		public bool Contains(Graph graph)
		{
			return List.Contains(graph);
		}
		/// <summary>
		/// Gets the index of the given graph
		/// </summary>
		public int IndexOf(Graph graph)
		{
			return List.IndexOf(graph);
		}
		/// <summary>
		/// Removes the given graph from the collection
		/// </summary>
		public void Remove(Graph graph)
		{
			if(List.Contains(graph))
				List.Remove(graph);
		}
		/// <summary>
		/// Only Graph objects are accepted
		/// </summary>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			if(!(value is Graph))
				throw new ArgumentException("GraphCollection accepts objects of type Graph only", "value");
		}
		/// <summary>
		/// Gets or sets the graph at the given index
		/// </summary>
		public Graph this[int index]
		{
			get { return (Graph)List[index]; }
			set { List[index] = value; }
		}
	}
}
