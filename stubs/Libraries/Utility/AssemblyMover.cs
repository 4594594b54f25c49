// Small working replacement of the maker's IxdaLio.Utility library, written from its callers in src.
namespace IxdaLio.Utility
{
	using System;
	using System.Collections.Specialized;
	using System.IO;

	/// <summary>
	/// Copies assembly files into a folder (for example beside a library file or the application),
	/// so the types they hold can be loaded from there.
	/// </summary>
	public static class AssemblyMover
	{
		/// <summary>
		/// Copies each file into the folder unless it is already there; a file already in the
		/// folder is replaced only by a newer one. Missing source files are skipped.
		/// </summary>
		public static void CopyAssembliesToLocation(StringCollection assemblyLocations, string folder)
		{
			if (assemblyLocations == null)
				return;
			string[] files = new string[assemblyLocations.Count];
			assemblyLocations.CopyTo(files, 0);
			CopyAssembliesToLocation(files, folder);
		}

		/// <summary>
		/// Copies each file into the folder unless it is already there; a file already in the
		/// folder is replaced only by a newer one. Missing source files are skipped.
		/// </summary>
		public static void CopyAssembliesToLocation(string[] assemblyLocations, string folder)
		{
			if (assemblyLocations == null)
				return;
			if (string.IsNullOrEmpty(folder))
				throw new ArgumentNullException("folder");
			Directory.CreateDirectory(folder);
			foreach (string source in assemblyLocations)
			{
				if (string.IsNullOrEmpty(source) || !File.Exists(source))
					continue;
				string target = Path.Combine(folder, Path.GetFileName(source));
				if (string.Equals(Path.GetFullPath(source), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
					continue;
				if (File.Exists(target) && File.GetLastWriteTimeUtc(target) >= File.GetLastWriteTimeUtc(source))
					continue;
				try
				{
					File.Copy(source, target, true);
				}
				catch (IOException)
				{
					// A target that is loaded (locked) keeps its current version.
				}
			}
		}
	}
}
