using System;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// Graph edge joins a source graph node and a sink graph node
	/// </summary>
	public class GraphEdge : IDisposable
	{
		#region Fields
		PropertyBag customProperties;
		object data;
		Element element;
		string elementType;
		GraphNode sink;
		GraphNode source;
		string text;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="source">The node the edge leads from</param>
		/// <param name="sink">The node the edge leads to</param>
		public GraphEdge(GraphNode source, GraphNode sink)
		{
			text = string.Empty;
			elementType = string.Empty;
			if(source == null)
				throw new ArgumentNullException("source");

			if(sink == null)
				throw new ArgumentNullException("sink");

			this.source = source;
			this.sink = sink;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Performs necessary cleanup actions
		/// </summary>
		public virtual void Dispose()
		{
			if(customProperties != null)
			{
				customProperties.Dispose();
				customProperties = null;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Collection of the custom properties associated with this object
		/// </summary>
		public PropertyBag CustomProperties
		{
			get
			{
				if(customProperties == null)
					customProperties = new PropertyBag();
				return customProperties;
			}
		}
		/// <summary>
		/// Reference to a custom data this object is associated with
		/// </summary>
		public object Data
		{
			get { return data; }
			set { data = value; }
		}
		/// <summary>
		/// Element with which this edge is associated such as generated connector
		/// </summary>
		public Element Element
		{
			get { return element; }
			set { element = value; }
		}
		/// <summary>
		/// Name of the element type to be associated with this edge when it is represented on a diagram
		/// </summary>
		public string ElementType
		{
			get { return elementType; }
			set { elementType = value; }
		}
		/// <summary>
		/// The graph that contains both the source and the sink nodes, or <b>null</b> if they are in different graphs
		/// </summary>
		public Graph Graph
		{
			get { return (source.Graph == sink.Graph) ? source.Graph : null; }
		}
		/// <summary>
		/// The unique ID of the edge within its graph
		/// </summary>
		public int ID
		{
			get { return Graph.GetEdgeID(source, sink); }
		}
		/// <summary>
		/// The sink node of the edge
		/// </summary>
		public GraphNode Sink
		{
			get { return sink; }
		}
		/// <summary>
		/// The source node of the edge
		/// </summary>
		public GraphNode Source
		{
			get { return source; }
		}
		/// <summary>
		/// Edge text
		/// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		#endregion
	}
}
