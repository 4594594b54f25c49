// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Reflection;
	using IxdaLio.Utility;

	/// <summary>
	/// Binds stored (assembly, type) names to types: the exact assembly, the loaded assemblies,
	/// the primed type cache, the storage's private assembly folders, the storage's service
	/// provider and, last, its last-chance handler.
	/// </summary>
	internal static class TypeResolver
	{
		private static readonly object sync = new object();
		private static readonly Dictionary<string, Type> cache = new Dictionary<string, Type>(StringComparer.Ordinal);

		public static Type Resolve(SerializationStorage storage, string assemblyName, string typeName, string[] baseTypeNames, bool useLastChance)
		{
			if (string.IsNullOrEmpty(typeName))
				return null;
			string key = assemblyName + "|" + typeName;
			Type type;
			lock (sync)
			{
				if (cache.TryGetValue(key, out type))
					return type;
			}

			type = Bind(assemblyName, typeName);
			if (type == null && storage != null)
			{
				type = LoadFromFolders(storage, assemblyName, typeName);
				if (type == null && storage.ServiceProvider != null)
					type = storage.ServiceProvider.ResolveType(assemblyName, typeName);
			}
			if (type != null)
			{
				lock (sync)
					cache[key] = type;
				return type;
			}

			if (useLastChance && storage != null && storage.LastChanceHandler != null)
				return storage.LastChanceHandler.GetSubstituteType(assemblyName, typeName, baseTypeNames ?? new string[0]);
			return null;
		}

		private static Type Bind(string assemblyName, string typeName)
		{
			Type type = null;
			if (!string.IsNullOrEmpty(assemblyName))
			{
				try
				{
					type = Type.GetType(typeName + ", " + assemblyName, false);
				}
				catch (Exception e) when (e is FileLoadException || e is BadImageFormatException || e is ArgumentException)
				{
				}
			}
			if (type == null)
				type = SerializationServices.BindToType(assemblyName, typeName, AppDomain.CurrentDomain.GetAssemblies());
			if (type == null)
				type = TypeHashDescriptor.FindType(typeName);
			if (type == null)
			{
				string mappedAssembly = TypeMappingHelper.MapAssemblyFromDundasToBravotor(assemblyName);
				string mappedType = TypeMappingHelper.MapTypeFromDundasToBravotor(typeName);
				if (mappedAssembly != assemblyName || mappedType != typeName)
					type = Bind(mappedAssembly, mappedType);
			}
			return type;
		}

		private static Type LoadFromFolders(SerializationStorage storage, string assemblyName, string typeName)
		{
			if (string.IsNullOrEmpty(assemblyName))
				return null;
			AssemblyLoader.PushLocations(storage.PrivateAssemblyLocations);
			try
			{
				Assembly assembly = AssemblyLoader.Load(new AssemblyName(assemblyName));
				return assembly.GetType(typeName, false);
			}
			catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is BadImageFormatException || e is ArgumentException)
			{
				return null;
			}
			finally
			{
				AssemblyLoader.PopLocations();
			}
		}
	}
}
