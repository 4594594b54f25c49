using System;
using IxdaLio.DrariRix;

namespace IxdaLio.Serialization
{
	/// <summary>
	/// The diagram's last chance for stored types that cannot be loaded any more (a custom
	/// element whose assembly is gone): an element is read as a BrokenElementPlaceholder, which
	/// reads the element's common data and keeps its place and size on the page.
	/// </summary>
	public class DomSerializationLastChance : ISerializationLastChance
	{
		/// <summary>
		/// Returns BrokenElementPlaceholder for a stored type that derives from Element; null for
		/// anything else.
		/// </summary>
		public Type GetSubstituteType(string assemblyName, string typeName, string[] baseTypeNames)
		{
			if (baseTypeNames == null)
				return null;
			string elementTypeName = typeof(Element).FullName;
			foreach (string baseTypeName in baseTypeNames)
			{
				if (baseTypeName == elementTypeName)
					return typeof(BrokenElementPlaceholder);
			}
			return null;
		}
	}
}
