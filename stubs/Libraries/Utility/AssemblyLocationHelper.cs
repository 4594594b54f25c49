// Small working replacement of the maker's IxdaLio.Utility library, written from its callers in src.
namespace IxdaLio.Utility
{
	using System;
	using System.IO;
	using System.Reflection;

	/// <summary>
	/// Where assemblies live on disk.
	/// </summary>
	public static class AssemblyLocationHelper
	{
		/// <summary>
		/// The file an assembly was loaded from (its code base when loaded from bytes or shadow
		/// copied); null for an in-memory assembly.
		/// </summary>
		public static string GetAssemblyLocation(Assembly assembly)
		{
			if (assembly == null)
				throw new ArgumentNullException("assembly");
			if (assembly.IsDynamic)
				return null;
			string codeBase = null;
			try
			{
				codeBase = assembly.CodeBase;
			}
			catch (NotSupportedException)
			{
			}
			if (!string.IsNullOrEmpty(codeBase))
			{
				Uri uri;
				if (Uri.TryCreate(codeBase, UriKind.Absolute, out uri) && uri.IsFile)
					return uri.LocalPath;
			}
			string location = assembly.Location;
			return string.IsNullOrEmpty(location) ? null : location;
		}

		/// <summary>The application's folder (of the entry assembly, else the domain's base).</summary>
		public static string GetAssemblyPath()
		{
			Assembly entry = Assembly.GetEntryAssembly();
			string location = entry != null ? GetAssemblyLocation(entry) : null;
			if (location != null)
				return Path.GetDirectoryName(location);
			return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
		}

		/// <summary>The folder an assembly was loaded from; null for an in-memory assembly.</summary>
		public static string GetAssemblyPath(Assembly assembly)
		{
			string location = GetAssemblyLocation(assembly);
			return location == null ? null : Path.GetDirectoryName(location);
		}
	}
}
