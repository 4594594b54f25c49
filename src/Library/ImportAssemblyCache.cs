/*
 * Unpacks type assemblies from library export storage into a hidden cache folder beside the
 * library file. Each assembly is copied into the library folder when it is missing there or the
 * copy there has an older file version. It is then loaded from the library folder and its element
 * and instance types are registered with the TypeAssemblyManager for that location.
 * UnpackImportAssemblies drives the work, reading the export info stream in order and unpacking
 * each assembly through UnpackAssembly and UnpackFile. Every name taken from the export data
 * passes through CombineWithinFolder. Dispose deletes the cache folder.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Specialized;
using IxdaLio.ToolBox;
using IxdaLio.Utility;
using IxdaLio.Serialization;
using IxdaLio.Registrar;

namespace IxdaLio.DrariRix.Library
{
	[Description("Import Assembly Cache class.")]
	public class ImportAssemblyCache
			: IDisposable
	{
		[Description("The application folder for the import.")]
		private string libraryLocation;
		[Description("The temporary cache folder for the import.")]
		private string tempCacheFolder;

		[Description("Constructor.")]
		public ImportAssemblyCache( string libraryLocation )
			: base()
		{
			// The argument is a file path; only its directory is kept, and both the cache folder
			// and the copied modules go there.
			this.libraryLocation = Path.GetDirectoryName(libraryLocation);

			// Find an unused temp cache folder in the application folder.
			for (int index = 0; index < int.MaxValue; index++)
			{
				// The first free index is used. For example, if _AsmCache.0 and _AsmCache.1
				// already exist, the cache becomes _AsmCache.2.
				this.tempCacheFolder = Path.Combine(this.libraryLocation, string.Format("_AsmCache.{0}", index));
				if (!Directory.Exists(this.tempCacheFolder))
				{
					break;
				}
			}
			// Make sure the temporary cache folder exists.
			Directory.CreateDirectory(this.tempCacheFolder);
			// Make sure the temporary cache folder is hidden.
			File.SetAttributes(this.tempCacheFolder, File.GetAttributes(this.tempCacheFolder) | FileAttributes.Hidden);
		}

		[Description("Copies all the modules for an assembly in a given source folder to the given destination folder.")]
		private void CopyAssemblyModules( string sourceFolder )
		{
			// Copy the assembly and module files to the application folder.
			foreach (string sourceFileName in Directory.GetFiles(sourceFolder))
			{
				// Every file in the source folder is copied, not just the assembly, and each lands
				// directly in the library folder under its own file name.
				string destinationFileName = Path.Combine(this.libraryLocation, Path.GetFileName(sourceFileName));
				if (File.Exists(destinationFileName))
				{
					// Handle the problem of files that are in use.
					// To do that we try to move the destination file out of the way.
					// If a failure occurs here we shouldn't be able to overwrite or
					// ever successfully load the destination file (in use), so we let
					// the exception go out.
					int extraIndex = 0;
					// Candidate names are tried in turn: deleteMe_A.dll first, then
					// deleteMe_0_A.dll, deleteMe_1_A.dll and so on, because extraIndex is
					// post-incremented starting at 0.
					string tempHideFileName = Path.Combine(this.libraryLocation, "deleteMe_" + Path.GetFileName(sourceFileName));
					while (File.Exists(tempHideFileName))
					{
						tempHideFileName = Path.Combine(this.libraryLocation, "deleteMe_" + extraIndex++ + "_" + Path.GetFileName(sourceFileName));
					}

					File.Move(destinationFileName, tempHideFileName);
					try
					{
						File.SetAttributes(tempHideFileName, File.GetAttributes(tempHideFileName) | FileAttributes.Hidden);
					}
					catch
					{
						// Never mind...
					}
				}
				// Overwrite is true, although the existing file has normally been moved aside just
				// above.
				System.IO.File.Copy( sourceFileName, destinationFileName, true);
			}
		}

		[Description("Disposes of the resources used by this object.")]
		public virtual void Dispose()
		{
			// Remove the temporary assembly cache folder by deleting recursively.
			if (Directory.Exists(this.tempCacheFolder))
			{
				try
				{
					// Deletion failures are ignored, so a file that is still locked can leave the
					// cache folder behind.
					Directory.Delete(this.tempCacheFolder, true);
				}
				catch
				{
					// Never mind...
				}
			}
		}

		[Description("Unpacks an element type assembly and all it's modules.")]
		private string UnpackAssembly( SerializationStorage storage, DocumentFile exportInfoFile)
		{
			// The reader continues from the stream's current position, so the fields must be read
			// in exactly the order they were written: name, module count, then that many module
			// file names.
			BinaryReader exportInfoReader = new BinaryReader( exportInfoFile.Stream);

			string assemblyName = exportInfoReader.ReadString();
			DocumentFolder modulesFolder = storage.RootFolder.OpenFolder( assemblyName);

			// The assembly name comes from the export data, so it is checked to resolve inside the
			// cache folder before any folder is created.
			string destFolder = CombineWithinFolder( this.tempCacheFolder, assemblyName);

			Directory.CreateDirectory( destFolder);

			int moduleCount = exportInfoReader.ReadInt32();
			for (int index = 0; index < moduleCount; index++)
			{
				string moduleFileName = exportInfoReader.ReadString();
				this.UnpackFile( storage, modulesFolder, moduleFileName, CombineWithinFolder( destFolder, moduleFileName));
			}

			// The returned path is the module whose file name equals the stored assembly name; the
			// caller treats that file as the assembly to version-check and load.
			return CombineWithinFolder( destFolder, assemblyName);
		}

		[Description("Combines a folder and a name from the export data, requiring the result to lie within the folder.")]
		private static string CombineWithinFolder( string baseFolder, string name)
		{
			// The trailing separator keeps a sibling such as "_AsmCache.10" from passing as inside
			// "_AsmCache.1".
			string basePath = Path.GetFullPath( baseFolder).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string combined = Path.Combine( baseFolder, name);
			// Both paths are fully resolved first, so ".." segments and rooted names are caught.
			// For example, "..\x.dll" under "C:\Lib\_AsmCache.0" resolves to "C:\Lib\x.dll", fails
			// the prefix test and throws.
			if (!Path.GetFullPath( combined).StartsWith( basePath, StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidDataException( string.Format( "The export data contains an invalid file name: {0}", name));
			}
			return combined;
		}

		[Description("Unpacks a file from the library export data.")]
		private void UnpackFile( SerializationStorage storage, DocumentFolder folder, string storageFileName, string destinationFileName)
		{
			DocumentFile file = folder.OpenFile( storageFileName);
			BinaryReader reader = new BinaryReader( file.Stream);
			
			FileStream fs = File.Create( destinationFileName);

			byte[] buffer = new byte[4096];

			// Each stored file begins with an Int64 byte length, and the raw bytes follow it on
			// the same stream.
			long length = reader.ReadInt64();
			while (length > 0)
			{
				// Reads are made in chunks of at most 4096 bytes. For example, a length of 10000
				// is read as 4096, 4096 and 1808 bytes, and short reads are handled because length
				// is reduced by bytesRead.
				int bytesToRead = buffer.Length;
				if (bytesToRead > length)
				{
					bytesToRead = (int)length;
				}
				int bytesRead = file.Stream.Read( buffer, 0, bytesToRead);
				if (bytesRead == 0)
				{
					throw new EndOfStreamException( string.Format( "The export data for {0} is shorter than its stored length.", storageFileName));
				}
				fs.Write( buffer, 0, bytesRead);
				length -= bytesRead;
			}

			fs.Close();

			file.Close();
		}

		[Description("Unpacks the import assemblies for a library import operation.")]
		internal void UnpackImportAssemblies( SerializationStorage storage, DocumentFile exportInfoFile )
		{
			BinaryReader exportInfoReader = new BinaryReader(exportInfoFile.Stream);

			// The stream starts with an Int32 assembly count; each UnpackAssembly call then
			// consumes one assembly's record from the same stream.
			int typeAssemblyCount = exportInfoReader.ReadInt32();

			StringCollection assemblyFfileNames = new StringCollection();

			// Unpack all the assemblies into the temporary cache in the application folder.
			for (int assemblyIndex = 0; assemblyIndex < typeAssemblyCount; assemblyIndex++)
			{
				assemblyFfileNames.Add( UnpackAssembly( storage, exportInfoFile));
			}

			// The manager registered for the library location is reused. If none exists, a new one
			// is created and registered, so later lookups for that location return the same
			// manager.
			TypeAssemblyManager typeAssemblyManager = RegistrationManager.GetRegistryComponents(libraryLocation)["TypeAssemblyManager"] as TypeAssemblyManager;
			if (typeAssemblyManager == null)
			{
				typeAssemblyManager = new TypeAssemblyManager();
				RegistrationManager.AddRegistryComponent( libraryLocation, typeAssemblyManager);
			}

			foreach (string assemblyFileName in assemblyFfileNames)
			{
				string sourceFolder = Path.GetDirectoryName(assemblyFileName);

				Assembly assembly = null;

				// Does a file already exist in the target directory?
				if (File.Exists(Path.Combine(this.libraryLocation, Path.GetFileName(assemblyFileName))))
				{
					// Compare version strings to see if we should replace the existing files...
					FileVersionInfo sourceFileVersion = FileVersionInfo.GetVersionInfo(assemblyFileName);
					FileVersionInfo destinationFileVersion = FileVersionInfo.GetVersionInfo(Path.Combine(this.libraryLocation, Path.GetFileName(assemblyFileName)));
					Version sourceVersion = new Version(sourceFileVersion.FileVersion);
					Version destinationVersion = new Version(destinationFileVersion.FileVersion);
					if (destinationVersion < sourceVersion)
					{
						CopyAssemblyModules( sourceFolder);
					}
				}
				else
				{
					CopyAssemblyModules( sourceFolder);
				}

				// The assembly is always loaded from the library folder, not from the cache, so it
				// is the kept copy when the existing version was equal or newer.
				assembly = AssemblyLoader.Load( new AssemblyName{CodeBase = Path.Combine(this.libraryLocation, Path.GetFileName(assemblyFileName))});
				TypeHashDescriptor.PrimeAssemblyCache( assembly);

				// Create type assembly import info entry.
				ElementTypeAssembly typeAssembly = new ElementTypeAssembly();
				typeAssembly.LoadFromAssembly( assembly, null);
				// An existing name is replaced through the indexer rather than with Add, which
				// would throw on a duplicate; the dictionary's set hooks then move Owner from the
				// old entry to the new one.
				if (typeAssemblyManager.TypeAssemblies.Contains( typeAssembly.AssemblyName))
				{
					typeAssemblyManager.TypeAssemblies[typeAssembly.AssemblyName] = typeAssembly;
				}
				else
				{
					typeAssemblyManager.TypeAssemblies.Add( typeAssembly.AssemblyName, typeAssembly);
				}
			}
		}
	};
}
