// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	using System;
	using System.Reflection;

	/// <summary>
	/// Type binding helpers for the .NET formatters and the archives.
	/// </summary>
	public static class SerializationServices
	{
		/// <summary>
		/// Finds a type by its full name in the given assemblies: first in the assembly whose
		/// simple name matches <paramref name="assemblyName"/> (a simple or full display name),
		/// then in any of them. Null when none has it.
		/// </summary>
		public static Type BindToType(string assemblyName, string typeName, Assembly[] assemblies)
		{
			if (string.IsNullOrEmpty(typeName) || assemblies == null)
				return null;
			string simpleName = SimpleName(assemblyName);
			if (simpleName != null)
			{
				foreach (Assembly assembly in assemblies)
				{
					if (assembly == null || !string.Equals(assembly.GetName().Name, simpleName, StringComparison.OrdinalIgnoreCase))
						continue;
					Type type = assembly.GetType(typeName, false);
					if (type != null)
						return type;
				}
			}
			foreach (Assembly assembly in assemblies)
			{
				if (assembly == null)
					continue;
				Type type = assembly.GetType(typeName, false);
				if (type != null)
					return type;
			}
			return null;
		}

		internal static string SimpleName(string assemblyName)
		{
			if (string.IsNullOrEmpty(assemblyName))
				return null;
			int comma = assemblyName.IndexOf(',');
			return (comma >= 0 ? assemblyName.Substring(0, comma) : assemblyName).Trim();
		}
	}
}
