using IxdaLio.DrariRix;

namespace IxdaLio.DrariRix.Design
{
    ///--------------------------------------------------------------------------------
    /// <summary>
    ///   This is a data source member property type converter for graph generators.</summary>
    ///--------------------------------------------------------------------------------
    public class GraphGeneratorDataSourceNodesMemberConverter : DiagramGeneratorDataSourceMemberConverter
    {
        ///--------------------------------------------------------------------------------
        /// <summary>
        ///   Initializes a new instance of the GraphGeneratorDataSourceNodesMemberConverter class.</summary>
        ///--------------------------------------------------------------------------------
        public GraphGeneratorDataSourceNodesMemberConverter()
            : base("DataSourceNodes")
        {
        }
    }
}
