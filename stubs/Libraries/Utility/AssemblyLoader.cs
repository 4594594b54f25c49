// Small working replacement of the maker's IxdaLio.Utility library, written from its callers in src.
namespace IxdaLio.Utility
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.IO;
	using System.Reflection;

	/// <summary>
	/// Loads assemblies by name or file, also searching a stack of private folders (for example
	/// the folder of a library file) that callers push around their work. While folders are
	/// pushed, the dependencies of loaded assemblies are found there too.
	/// </summary>
	public static class AssemblyLoader
	{
		private static readonly object sync = new object();
		private static readonly List<StringCollection> locations = new List<StringCollection>();

		static AssemblyLoader()
		{
			AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
		}

		/// <summary>Adds folders to search until the matching PopLocations.</summary>
		public static void PushLocations(StringCollection folders)
		{
			lock (sync)
				locations.Add(folders ?? new StringCollection());
		}

		/// <summary>Removes the folders pushed last.</summary>
		public static void PopLocations()
		{
			lock (sync)
			{
				if (locations.Count == 0)
					throw new InvalidOperationException("No assembly locations were pushed");
				locations.RemoveAt(locations.Count - 1);
			}
		}

		/// <summary>
		/// Loads an assembly given by display name or by file path. A name is looked for among
		/// the loaded assemblies, then by the runtime, then in the pushed folders.
		/// </summary>
		public static Assembly Load(string assembly)
		{
			if (string.IsNullOrEmpty(assembly))
				throw new ArgumentNullException("assembly");
			if (LooksLikePath(assembly))
				return LoadFile(assembly);
			return Load(new AssemblyName(assembly));
		}

		/// <summary>
		/// Loads an assembly given by name, or by file when only its CodeBase is set.
		/// </summary>
		public static Assembly Load(AssemblyName name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			if (string.IsNullOrEmpty(name.Name) && !string.IsNullOrEmpty(name.CodeBase))
				return LoadFile(CodeBaseToPath(name.CodeBase));

			Assembly loaded = FindLoaded(name);
			if (loaded != null)
				return loaded;
			try
			{
				return Assembly.Load(name);
			}
			catch (FileNotFoundException)
			{
			}
			catch (FileLoadException)
			{
			}
			string file = FindInLocations(name.Name);
			if (file == null && !string.IsNullOrEmpty(name.CodeBase))
				file = CodeBaseToPath(name.CodeBase);
			if (file == null || !File.Exists(file))
				throw new FileNotFoundException("Could not load the assembly " + name.FullName, name.Name);
			return LoadFile(file);
		}

		private static Assembly LoadFile(string path)
		{
			string full = Path.GetFullPath(path);
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				string location = assembly.IsDynamic ? null : AssemblyLocationHelper.GetAssemblyLocation(assembly);
				if (location != null && string.Equals(Path.GetFullPath(location), full, StringComparison.OrdinalIgnoreCase))
					return assembly;
			}
			if (!File.Exists(full))
				throw new FileNotFoundException("Could not find the assembly file " + full, full);
			return Assembly.LoadFrom(full);
		}

		private static Assembly FindLoaded(AssemblyName name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				AssemblyName candidate = assembly.GetName();
				if (!string.Equals(candidate.Name, name.Name, StringComparison.OrdinalIgnoreCase))
					continue;
				if (name.Version == null || candidate.Version == null || candidate.Version >= name.Version)
					return assembly;
			}
			return null;
		}

		private static string FindInLocations(string simpleName)
		{
			if (string.IsNullOrEmpty(simpleName))
				return null;
			lock (sync)
			{
				for (int i = locations.Count - 1; i >= 0; i--)
				{
					foreach (string folder in locations[i])
					{
						if (string.IsNullOrEmpty(folder))
							continue;
						foreach (string extension in new string[] { ".dll", ".exe" })
						{
							string file = Path.Combine(folder, simpleName + extension);
							if (File.Exists(file))
								return file;
						}
					}
				}
			}
			return null;
		}

		private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			AssemblyName name;
			try
			{
				name = new AssemblyName(args.Name);
			}
			catch (ArgumentException)
			{
				return null;
			}
			Assembly loaded = FindLoaded(name);
			if (loaded != null)
				return loaded;
			string file = FindInLocations(name.Name);
			return file == null ? null : Assembly.LoadFrom(file);
		}

		private static bool LooksLikePath(string value)
		{
			return value.IndexOf(Path.DirectorySeparatorChar) >= 0 || value.IndexOf(Path.AltDirectorySeparatorChar) >= 0
				|| value.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || value.EndsWith(".exe", StringComparison.OrdinalIgnoreCase);
		}

		private static string CodeBaseToPath(string codeBase)
		{
			Uri uri;
			if (Uri.TryCreate(codeBase, UriKind.Absolute, out uri) && uri.IsFile)
				return uri.LocalPath;
			return codeBase;
		}
	}
}
