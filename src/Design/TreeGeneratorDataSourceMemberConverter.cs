#region === using directives ===


#endregion

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// The TreeGeneratorDataSourceMemberConverter class.
	/// </summary>
	public class TreeGeneratorDataSourceMemberConverter : DiagramGeneratorDataSourceMemberConverter
	{
		#region === instance method declarations ===

		#region === constructor and destructor declarations ===

		/// <summary>
		/// Default constructor.
		/// </summary>
		public TreeGeneratorDataSourceMemberConverter()
			: base("DataSource")
		{
		}

		#endregion

		#endregion
	}
}
