using IxdaLio.DrariRix;

namespace IxdaLio.DrariRix.Design
{
    ///--------------------------------------------------------------------------------
    /// <summary>
    ///   This is a data source member property type converter for graph generators.</summary>
    ///--------------------------------------------------------------------------------
    public class GraphGeneratorDataSourceEdgesMemberConverter : DiagramGeneratorDataSourceMemberConverter
    {
        ///--------------------------------------------------------------------------------
        /// <summary>
        ///   Initializes a new instance of the GraphGeneratorDataSourceEdgesMemberConverter class.</summary>
        ///--------------------------------------------------------------------------------
        public GraphGeneratorDataSourceEdgesMemberConverter()
            : base("DataSourceEdges")
        {
        }
    }
}
