// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;

	/// <summary>
	/// A cache of the types of "primed" assemblies, found by a hash of their full names, so a
	/// stored type name binds quickly and still binds when the assembly's version or name changed.
	/// </summary>
	public static class TypeHashDescriptor
	{
		private static readonly object sync = new object();
		private static readonly Dictionary<int, List<Type>> typesByHash = new Dictionary<int, List<Type>>();
		private static readonly HashSet<Assembly> primed = new HashSet<Assembly>();

		/// <summary>Adds the types of the assembly to the cache (once per assembly).</summary>
		public static void PrimeAssemblyCache(Assembly assembly)
		{
			if (assembly == null)
				throw new ArgumentNullException("assembly");
			Type[] types;
			lock (sync)
			{
				if (!primed.Add(assembly))
					return;
			}
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types;
			}
			lock (sync)
			{
				foreach (Type type in types)
				{
					if (type == null || type.FullName == null)
						continue;
					int hash = GetTypeHash(type.FullName);
					List<Type> bucket;
					if (!typesByHash.TryGetValue(hash, out bucket))
						typesByHash[hash] = bucket = new List<Type>();
					bucket.Add(type);
				}
			}
		}

		/// <summary>The stable hash of a full type name (FNV-1a over its UTF-16 code units).</summary>
		public static int GetTypeHash(string fullTypeName)
		{
			unchecked
			{
				uint hash = 2166136261u;
				foreach (char c in fullTypeName)
				{
					hash = (hash ^ (byte)c) * 16777619u;
					hash = (hash ^ (byte)(c >> 8)) * 16777619u;
				}
				return (int)hash;
			}
		}

		/// <summary>The primed type with that full name, or null.</summary>
		public static Type FindType(string fullTypeName)
		{
			if (string.IsNullOrEmpty(fullTypeName))
				return null;
			lock (sync)
			{
				List<Type> bucket;
				if (!typesByHash.TryGetValue(GetTypeHash(fullTypeName), out bucket))
					return null;
				foreach (Type type in bucket)
					if (type.FullName == fullTypeName)
						return type;
			}
			return null;
		}
	}
}
