// Small working replacement of the maker's IxdaLio.Utility library, written from its callers in src.
namespace IxdaLio.Utility
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.IO;
	using System.Reflection;
	using IxdaLio.Serialization;

	/// <summary>Decides whether an assembly belongs in a dependency list.</summary>
	public delegate bool AssemblyFilter(Assembly assembly);

	/// <summary>
	/// Builds lists of the files of the assemblies an object or an assembly needs, for copying
	/// them along with templates and libraries. The lists hold assembly file locations.
	/// </summary>
	public static class AssemblyDependencyTree
	{
		/// <summary>
		/// Appends the assembly of <paramref name="target"/> (the target itself when it is an
		/// Assembly; else the assemblies of its type and that type's base classes), without their
		/// references. With <paramref name="throwOnMissing"/> an assembly without a file is an error.
		/// </summary>
		public static StringCollection AppendSimpleDependencyTree(object target, StringCollection assemblies, AssemblyFilter filter, bool throwOnMissing)
		{
			if (assemblies == null)
				assemblies = new StringCollection();
			if (target == null)
				return assemblies;
			Assembly assembly = target as Assembly;
			if (assembly != null)
			{
				AppendAssembly(assembly, assemblies, filter, throwOnMissing);
				return assemblies;
			}
			for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
				AppendAssembly(type.Assembly, assemblies, filter, throwOnMissing);
			return assemblies;
		}

		/// <summary>
		/// Appends the assembly and, recursively, every assembly it references that passes the
		/// filter. A reference that cannot be loaded is skipped, or with
		/// <paramref name="throwOnMissing"/> reported by a FileNotFoundException.
		/// </summary>
		public static StringCollection AppendDependencyTree(Assembly assembly, StringCollection assemblies, AssemblyFilter filter, bool throwOnMissing)
		{
			if (assemblies == null)
				assemblies = new StringCollection();
			if (assembly == null)
				return assemblies;
			HashSet<string> visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			Walk(assembly, assemblies, filter, throwOnMissing, visited);
			return assemblies;
		}

		/// <summary>
		/// The dependency list of an object graph: every type the graph stores when it is written
		/// to a structured archive, with the full trees of their assemblies.
		/// </summary>
		public static StringCollection BuildDependencyTree(object graph, AssemblyFilter filter, bool throwOnMissing)
		{
			StringCollection assemblies = new StringCollection();
			if (graph == null)
				return assemblies;
			HashSet<string> visited = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (Type type in SerializationStorage.CollectStoredTypes(graph))
				foreach (Assembly assembly in AssembliesOf(type))
					Walk(assembly, assemblies, filter, throwOnMissing, visited);
			return assemblies;
		}

		/// <summary>
		/// The filter for template and library packages: keeps assemblies that are files of their
		/// own, outside the global assembly cache, the .NET framework and this product.
		/// </summary>
		public static bool TemplateAssemblyFilter(Assembly assembly)
		{
			if (assembly == null || assembly.IsDynamic || assembly.GlobalAssemblyCache)
				return false;
			if (AssemblyLocationHelper.GetAssemblyLocation(assembly) == null)
				return false;
			string name = assembly.GetName().Name;
			if (name == "mscorlib" || name == "netstandard" || name == "System" || name.StartsWith("System.", StringComparison.Ordinal)
				|| name.StartsWith("Microsoft.", StringComparison.Ordinal) || name.StartsWith("Mono.", StringComparison.Ordinal))
				return false;
			if (name.StartsWith("IxdaLio.", StringComparison.Ordinal))
				return false;
			return true;
		}

		private static void Walk(Assembly assembly, StringCollection assemblies, AssemblyFilter filter, bool throwOnMissing, HashSet<string> visited)
		{
			if (!visited.Add(assembly.FullName))
				return;
			if (filter != null && !filter(assembly))
				return;
			AppendAssembly(assembly, assemblies, null, throwOnMissing);
			foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
			{
				Assembly referenced;
				try
				{
					referenced = AssemblyLoader.Load(reference);
				}
				catch (Exception e) when (e is FileNotFoundException || e is FileLoadException || e is BadImageFormatException)
				{
					if (throwOnMissing)
						throw new FileNotFoundException("Could not load the referenced assembly " + reference.FullName, reference.Name, e);
					continue;
				}
				Walk(referenced, assemblies, filter, throwOnMissing, visited);
			}
		}

		private static void AppendAssembly(Assembly assembly, StringCollection assemblies, AssemblyFilter filter, bool throwOnMissing)
		{
			if (filter != null && !filter(assembly))
				return;
			string location = assembly.IsDynamic ? null : AssemblyLocationHelper.GetAssemblyLocation(assembly);
			if (location == null)
			{
				if (throwOnMissing)
					throw new FileNotFoundException("The assembly " + assembly.FullName + " has no file", assembly.GetName().Name);
				return;
			}
			foreach (string existing in assemblies)
				if (string.Equals(existing, location, StringComparison.OrdinalIgnoreCase))
					return;
			assemblies.Add(location);
		}

		private static IEnumerable<Assembly> AssembliesOf(Type type)
		{
			yield return type.Assembly;
			if (type.IsGenericType)
				foreach (Type argument in type.GetGenericArguments())
					foreach (Assembly assembly in AssembliesOf(argument))
						yield return assembly;
			if (type.HasElementType)
				foreach (Assembly assembly in AssembliesOf(type.GetElementType()))
					yield return assembly;
		}
	}
}
