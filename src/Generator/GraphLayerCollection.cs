using System;
using System.Collections;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// A collection of <see cref="GraphLayer"/> objects, ordered from the first level to the last
	/// </summary>
	public class GraphLayerCollection : CollectionBase
	{
		/// <summary>
		/// Adds a layer to the collection
		/// </summary>
		/// <param name="layer">The layer to add</param>
		/// <returns>The index of the layer</returns>
		public int Add(GraphLayer layer)
		{
			return List.Add(layer);
		}
		/// <summary>
		/// Adds the layers of another collection to the end of this collection
		/// </summary>
		public void AddRange(GraphLayerCollection layers)
		{
			if(layers == null)
				throw new ArgumentNullException("layers");

			foreach(GraphLayer layer in new ArrayList(layers))
				Add(layer);
		}
		/// <summary>
		/// Checks whether the collection contains the given layer
		/// </summary>
		public bool Contains(GraphLayer layer)
		{
			return List.Contains(layer);
		}
		/// <summary>
		/// Gets the index of the given layer
		/// </summary>
		public int IndexOf(GraphLayer layer)
		{
			return List.IndexOf(layer);
		}
		/// <summary>
		/// Inserts a layer at the given index
		/// </summary>
		public void Insert(int index, GraphLayer layer)
		{
			List.Insert(index, layer);
		}
		/// <summary>
		/// Removes the given layer from the collection
		/// </summary>
		public void Remove(GraphLayer layer)
		{
			if(List.Contains(layer))
				List.Remove(layer);
		}
		/// <summary>
		/// Only GraphLayer objects are accepted
		/// </summary>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			if(!(value is GraphLayer))
				throw new ArgumentException("GraphLayerCollection accepts objects of type GraphLayer only", "value");
		}
		/// <summary>
		/// Gets or sets the layer at the given index
		/// </summary>
		public GraphLayer this[int index]
		{
			get { return (GraphLayer)List[index]; }
			set { List[index] = value; }
		}
	}
}
