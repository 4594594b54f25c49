// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	/// <summary>
	/// Maps assembly and type names stored by earlier releases to the names of this release.
	/// This replacement knows no earlier names: every name it is given is taken as current and
	/// comes back unchanged.
	/// </summary>
	public static class TypeMappingHelper
	{
		/// <summary>Maps a stored assembly name to the current one.</summary>
		public static string MapAssemblyFromDundasToBravotor(string assemblyName)
		{
			return assemblyName;
		}

		/// <summary>Maps a stored full type name to the current one.</summary>
		public static string MapTypeFromDundasToBravotor(string typeName)
		{
			return typeName;
		}
	}
}
