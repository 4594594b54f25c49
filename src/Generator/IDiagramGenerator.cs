using System;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// Implemented by components that generate diagramming elements from a data source.
	/// </summary>
	public interface IDiagramGenerator
	{
		/// <summary>
		/// Gets a value indicating whether the generator holds data bound from its data source.
		/// </summary>
		bool BoundToDataSource { get; }
		/// <summary>
		/// Binds the generator to its data source.
		/// </summary>
		/// <returns><b>true</b> if the binding succeeded.</returns>
		bool DataBind();
		/// <summary>
		/// Generates diagramming elements into the given container.
		/// </summary>
		/// <param name="container">The container that receives the elements.</param>
		/// <returns><b>true</b> if the generation succeeded.</returns>
		bool Generate(IElementContainer container);
		/// <summary>
		/// Drops the data bound from the data source.
		/// </summary>
		void ResetDataBind();
	}
}
