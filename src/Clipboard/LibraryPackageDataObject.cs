namespace IxdaLio.DrariRix.Clipboard
{
	using System;
	using System.IO;
	using System.Collections.Specialized;

	using IxdaLio.Utility;
	using IxdaLio.Serialization;
	using IxdaLio.DrariRix.Library;

	/// <summary>
	/// Library Package Data Object class.
	/// </summary>
	public class LibraryPackageDataObject : System.Windows.Forms.IDataObject
	{
		/// <summary>
		/// The format string for the data object ID.
		/// </summary>
		public const string DataObjectIdFormat = "IxdaLio.LibraryPackage-DataObjectId";
		/// <summary>
		/// The format string for the library file name.
		/// </summary>
		public const string LibraryFileNameFormat = "IxdaLio.LibraryPackage-LibraryFileName";
		/// <summary>
		/// The format string for the library ID.
		/// </summary>
		public const string LibraryIdFormat = "IxdaLio.LibraryPackage-LibraryId";
		/// <summary>
		/// The format string for the library package action.
		/// </summary>
		public const string LibraryPackageActionFormat = "IxdaLio.LibraryPackage-LibraryPackageAction";
		/// <summary>
		/// The format string for the library stream.
		/// </summary>
		public const string LibraryStreamFormat = "IxdaLio.LibraryPackage-LibraryStream";
		/// <summary>
		/// The format string for the source process ID.
		/// </summary>
		public const string ProcessIdFormat = "IxdaLio.LibraryPackage-ProcessId";
		/// <summary>
		/// The format string for the referenced assembly locations.
		/// </summary>
		public const string ReferenceAssemblyLocationsFormat = "IxdaLio.LibraryPackage-ReferenceAssemblyLocations";

		/// <summary>
		/// The library for this object.
		/// </summary>
		private Library library;
		/// <summary>
		/// The library database for this object.
		/// </summary>
		private LibraryDatabase libraryDatabase;
		/// <summary>
		/// The library package action for this object.
		/// </summary>
		private LibraryPackageAction libraryPackageAction;
		/// <summary>
		/// The cached object stream for the library.
		/// </summary>
		private byte [] libraryStream;
		/// <summary>
		/// The object ID for this object.
		/// </summary>
		private long objectId = -1;
		/// <summary>
		/// The source process ID used to determine format requirements.
		/// </summary>
		private int sourceProcessId = -1;

		/// <summary>
		/// Constructor.
		/// </summary>
		private LibraryPackageDataObject(Library library, LibraryDatabase libraryDatabase, LibraryPackageAction libraryPackageAction)
		{
			// Instances come only from BuildDragDropLibraryPackage and SetClipboardLibraryPackage,
			// which check the arguments first.
			sourceProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
			// The registration flag is true for Cut and Copy and false for Drag.
			objectId = ClipboardObjectTable.AddClipping(this, (libraryPackageAction == LibraryPackageAction.Cut) || (libraryPackageAction == LibraryPackageAction.Copy));
			this.library = library;
			this.libraryDatabase = libraryDatabase;
			this.libraryPackageAction = libraryPackageAction;
		}

		/// <summary>
		/// Builds a drag drop library package for the given library.
		/// </summary>
		public static System.Windows.Forms.IDataObject BuildDragDropLibraryPackage(Library library, LibraryDatabase libraryDatabase)
		{
			if (library == null)
			{
				throw new ArgumentNullException("library");
			}

			if (libraryDatabase == null)
			{
				throw new ArgumentNullException("libraryDatabase");
			}

			try
			{
				// The arguments are checked first so they still throw, and only a failure while
				// constructing turns into null.
				return new LibraryPackageDataObject(library, libraryDatabase, LibraryPackageAction.Drag);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Determines if there is a library package on the clipboard.
		/// </summary>
		public static bool ClipboardContainsLibraryPackage()
		{
			try
			{
				return IsLibraryPackage(System.Windows.Forms.Clipboard.GetDataObject());
			}
 			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Gets the data for the given format of data requested.
		/// </summary>
		public object GetData(string format)
		{
			// This version calls the autoconvert version.
			return GetData(format, true);
		}

		/// <summary>
		/// Gets the data for the given type of data requested.
		/// </summary>
		public object GetData(Type format)
		{
			// We do not support typed format requests yet.
			return null;
		}

		/// <summary>
		/// Gets the data for the given format of data requested.
		/// </summary>
		public object GetData(string format, bool autoConvert)
		{
			// We refuse autoconvert requests.

			if (format == ProcessIdFormat)
			{
				// Provides a way to restrict to other applications during cut/copy and to determine if a cut
				// application went down. We allow dragging and dropping with in the process.

				return sourceProcessId;
			}
			else if (format == DataObjectIdFormat)
			{
				if (sourceProcessId == -1)
				{
					// since the cut/copy process went down, there is no way to retrieve the object ID since
					// there is no table available from the client side. We return a null value which simulates
					// what would be returned if there was no name data for this data object.

					// We still give the process ID so that we can determine that the process went down.

					return null;
				}
				else
				{
					return objectId;
				}
			}
			else if (format == LibraryIdFormat)
			{
				// GetLibraryPackageLibraryId reads this back as a Guid.
				return library.ObjectId;
			}
			else if (format == LibraryStreamFormat)
			{
				// The library is serialized on the first request and then cached. If saving
				// throws, nothing is cached and the next request tries again.
				if (libraryStream == null)
				{
					MemoryStream memoryStream = null;
					DocumentStorage documentStorage = null;
					SerializationStorage serializationStorage = null;
					DocumentFile file = null;

					try
					{
						memoryStream = new MemoryStream();
						documentStorage = new DocumentStorage();
						documentStorage.CreateStorage(memoryStream, 128, 128);

						serializationStorage = new SerializationStorage(documentStorage);
						serializationStorage.LastChanceHandler = new DomSerializationLastChance();
						serializationStorage.ServiceProvider = new DomSerializationServiceProvider(serializationStorage, serializationStorage.RootFolder);

						// This name must match the one opened in GetLibraryPackageObject(byte[]).
						file = serializationStorage.RootFolder.CreateFile("Package");

						// Cut/Copy to clipboard - from the context of the process that specified the cut/copy.

						using (Library packageLibrary = this.Library.SerializationClone())
						{
							serializationStorage.SaveObject(file.Stream, packageLibrary);
						}

						foreach (Guid templateId in this.Library.Templates)
						{
							using (Template packageTemplate = LibraryDatabase.GetTemplate(templateId).SerializationClone())
							{
								serializationStorage.SaveObject(file.Stream, packageTemplate);
							}
						}
					}
					finally
					{
						// Each resource is closed in reverse order of creation and only if it was
						// created.
						if (file != null)
						{
							file.Close();
						}

						if (((serializationStorage != null) && (serializationStorage.ServiceProvider != null)))
						{
							serializationStorage.ServiceProvider.Dispose();
						}

						if ((serializationStorage != null) && (serializationStorage.RootFolder != null))
						{
							serializationStorage.RootFolder.Close();
						}

						if (documentStorage != null)
						{
							documentStorage.Close();
						}

						if (memoryStream != null)
						{
							memoryStream.Close();
						}
					}

					// This line is reached only when saving succeeded.
					libraryStream = memoryStream.GetBuffer();
				}

				return libraryStream;
			}
			else if (format == LibraryFileNameFormat)
			{
				return libraryDatabase.LibraryFilename;
			}
			else if (format == ReferenceAssemblyLocationsFormat)
			{
				// This list is built fresh on every request, unlike the cached stream. Each
				// template's dependencies are appended to the collection returned for the previous
				// one, and with no templates the result is empty.
				StringCollection referenceCollection = new StringCollection();
				foreach (Guid templateId in this.Library.Templates)
				{
					referenceCollection = AssemblyDependencyTree.AppendSimpleDependencyTree(LibraryDatabase.GetTemplate(templateId), referenceCollection, new Utility.AssemblyFilter(AssemblyDependencyTree.TemplateAssemblyFilter), false);
				}
				return referenceCollection;
			}
			else if (format == LibraryPackageActionFormat)
			{
				// This is useful for the receiver to display a More/Copy cursor.

				return libraryPackageAction;
			}
			else
			{
				// Unsupported format.

				return null;
			}
		}

		/// <summary>
		/// Determines whether or not the given format of data is present.
		/// </summary>
		public bool GetDataPresent(string format)
		{
			// This version calls the autoconvert version.
			return GetDataPresent(format, true);
		}

		/// <summary>
		/// Determines whether or not the given type of data is present.
		/// </summary>
		public bool GetDataPresent(Type format)
		{
			// We do not support typed format requests yet.
			return false;
		}

		/// <summary>
		/// Determines whether or not the given format of data is present.
		/// </summary>
		public bool GetDataPresent(string format, bool autoConvert)
		{
			// The autoConvert format is not supported since we read save the stream or table directly.

			if (format == ProcessIdFormat)
			{
				// Provides a way to restrict to other applications during cut/copy and to determine if a cut
				// application went down. We allow dragging and dropping with in the process.

				return true;
			}
			else if (format == DataObjectIdFormat)
			{
				return (sourceProcessId != -1);	// if a cut/copy application goes down, we will receive the process ID but will not receive the table ID.
			}
			else
			{
				// These formats are reported present whether or not the source is alive, and only
				// the table ID depends on it.
				return ((format == LibraryIdFormat) || (format == LibraryStreamFormat) || (format == LibraryFileNameFormat) || (format == ReferenceAssemblyLocationsFormat) || (format == LibraryPackageActionFormat));
			}
		}

		/// <summary>
		/// Gets a string array of supported formats for the data.
		/// </summary>
		public string [] GetFormats()
		{
			// This version calls the autoconvert version.
			return GetFormats(true);
		}

		/// <summary>
		/// Gets a string array of supported formats for the data.
		/// </summary>
		public string [] GetFormats(bool autoConvert)
		{
			// The autoconvert version is not supported since we we read from the data object directly.

			if (sourceProcessId == -1)
			{
				return new string [] {ProcessIdFormat, LibraryIdFormat, LibraryStreamFormat, LibraryFileNameFormat, ReferenceAssemblyLocationsFormat, LibraryPackageActionFormat};
			}
			else
			{
				return new string [] {ProcessIdFormat, DataObjectIdFormat, LibraryIdFormat, LibraryStreamFormat, LibraryFileNameFormat, ReferenceAssemblyLocationsFormat, LibraryPackageActionFormat};
			}
		}

		/// <summary>
		/// Gets the library package action from the given data object.
		/// </summary>
		public static LibraryPackageAction GetLibraryPackageAction(System.Windows.Forms.IDataObject dataObject)
		{
			try
			{
				if (dataObject != null)
				{
					// Unboxing a null result to the enum throws, so an absent or foreign action
					// yields Unknown.
					return (LibraryPackageAction) dataObject.GetData(LibraryPackageActionFormat);
				}
			}
			catch
			{
			}

			return LibraryPackageAction.Unknown;
		}

		/// <summary>
		/// Gets the library filename from the given data object.
		/// </summary>
		public static string GetLibraryPackageLibraryFilename(System.Windows.Forms.IDataObject dataObject)
		{
			try
			{
				if (dataObject != null)
				{
					// A null from GetData comes back as null. string.Empty comes only from a null
					// data object or a failed cast.
					return (string) dataObject.GetData(LibraryFileNameFormat);
				}
			}
			catch
			{
			}

			return string.Empty;
		}

		/// <summary>
		/// Gets the library ID from the given data object.
		/// </summary>
		public static Guid GetLibraryPackageLibraryId(System.Windows.Forms.IDataObject dataObject)
		{
			try
			{
				if (dataObject != null)
				{
					// Unboxing null to Guid throws, so an absent ID yields Guid.Empty.
					return (Guid) dataObject.GetData(LibraryIdFormat);
				}
			}
			catch
			{
			}

			return Guid.Empty;
		}

		/// <summary>
		/// Gets the library package object from an object ID read from the source data object.
		/// </summary>
		private static LibraryPackage GetLibraryPackageObject(long objectId)
		{
			LibraryPackageDataObject libraryPackageDataObject = ClipboardObjectTable.GetClippingById(objectId) as LibraryPackageDataObject;

			if (libraryPackageDataObject == null)
			{
				return null;
			}

			// Build package.

			LibraryPackage package = new LibraryPackage();
			package.Library = libraryPackageDataObject.Library;
			// Within the same process, the package holds the source's own Library instance, with
			// templates looked up in its database at read time.
			foreach (Guid templateId in package.Library.Templates)
			{
				package.Templates.Add(libraryPackageDataObject.LibraryDatabase.GetTemplate(templateId));
			}
			return package;
		}

		/// <summary>
		/// Gets the library package from the given data object.
		/// </summary>
		public static LibraryPackage GetLibraryPackageObject(System.Windows.Forms.IDataObject dataObject)
		{
			LibraryPackage libraryPackage = null;

			try
			{
				if (dataObject == null)
				{
					return null;
				}

				if (!dataObject.GetDataPresent(ProcessIdFormat))
				{
					return null;
				}

				// When the source is this process, the package is taken from the object table by
				// ID. Otherwise it is rebuilt from the stream, and that includes a dead source,
				// whose process ID reads as -1.
				if (((int) dataObject.GetData(ProcessIdFormat)) == System.Diagnostics.Process.GetCurrentProcess().Id)
				{
					return GetLibraryPackageObject((long) dataObject.GetData(DataObjectIdFormat));
				}
				else
				{
					// Cut/Copy to clipboard - from another process or dragdrop.

					libraryPackage = GetLibraryPackageObject((byte []) dataObject.GetData(LibraryStreamFormat));
				}
			}
			catch
			{
			}

			return libraryPackage;
		}

		/// <summary>
		/// Gets the library package object from the an object stream read from the source data object.
		/// </summary>
		private static LibraryPackage GetLibraryPackageObject(byte [] libraryStream)
		{
			MemoryStream memoryStream = null;
			DocumentStorage documentStorage = null;
			SerializationStorage serializationStorage = null;
			DocumentFile file = null;
			LibraryPackage libraryPackage = null;

			try
			{
				memoryStream = new MemoryStream(libraryStream);
				documentStorage = new DocumentStorage();
				documentStorage.OpenStorage(memoryStream);

				serializationStorage = new SerializationStorage(documentStorage);
				serializationStorage.LastChanceHandler = new DomSerializationLastChance();
				serializationStorage.ServiceProvider = new DomDeserializationServiceProvider(serializationStorage, serializationStorage.RootFolder);

				file = serializationStorage.RootFolder.OpenFile("Package");

				libraryPackage = new LibraryPackage();

				libraryPackage.Library = serializationStorage.LoadObject(file.Stream) as Library;

				// One object is read per template ID of the loaded library. A template whose
				// ObjectId differs from the ID at that position is dropped, so Templates can end
				// up shorter than Library.Templates.
				foreach (Guid templateId in libraryPackage.Library.Templates)
				{
					Template packageTemplate = serializationStorage.LoadObject(file.Stream) as Template;
					packageTemplate.EnsureDeserializationComplete();

					if (packageTemplate.ObjectId == templateId)
					{
						libraryPackage.Templates.Add(packageTemplate);
					}
				}
			}
			finally
			{
				if (file != null)
				{
					file.Close();
				}

				if ((serializationStorage != null) && (serializationStorage.ServiceProvider != null))
				{
					serializationStorage.ServiceProvider.Dispose();
				}

				if ((serializationStorage != null) && (serializationStorage.RootFolder != null))
				{
					serializationStorage.RootFolder.Close();
				}

				if (documentStorage != null)
				{
					documentStorage.Close();
				}

				if (memoryStream != null)
				{
					memoryStream.Close();
				}
			}

			return libraryPackage;
		}

		/// <summary>
		/// Gets the collection of referenced assemblies from the given data object.
		/// </summary>
		public static StringCollection GetLibraryReferencedAssemblyLocations(System.Windows.Forms.IDataObject dataObject)
		{
			try
			{
				if (dataObject != null)
				{
					// The result is also null when the format is absent.
					return (StringCollection) dataObject.GetData(ReferenceAssemblyLocationsFormat);
				}
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Determines if the library package is from the current process or another application.
		/// </summary>
		public static bool IsFromCurrentProcess(System.Windows.Forms.IDataObject dataObject)
		{
			bool isFromCurrentProcess = false;

			try
			{
				if (dataObject == null)
				{
					return false;
				}

				if (!dataObject.GetDataPresent(ProcessIdFormat))
				{
					return false;
				}

				// A source marked dead reports -1, so it never counts as the current process.
				isFromCurrentProcess = (((int) dataObject.GetData(ProcessIdFormat)) == System.Diagnostics.Process.GetCurrentProcess().Id);
			}
			catch
			{
			}

			return isFromCurrentProcess;
		}

		/// <summary>
		/// Determines if the given data object is a library package or not.
		/// </summary>
		public static bool IsLibraryPackage(System.Windows.Forms.IDataObject dataObject)
		{
			try
			{
				// Only the process ID format is checked, so a package whose source is dead still
				// qualifies. This format string differs from the layer clipping one, so a
				// LayerClippingDataObject never matches here.
				if ((dataObject != null) && dataObject.GetDataPresent(ProcessIdFormat))
				{
					return true;
				}
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Sets the library package to the clipboard.
		/// </summary>
		public static bool SetClipboardLibraryPackage(Library library, LibraryDatabase libraryDatabase, LibraryPackageAction libraryPackageAction)
		{
			if (library == null)
			{
				throw new ArgumentNullException("library");
			}

			if (libraryDatabase == null)
			{
				throw new ArgumentNullException("libraryDatabase");
			}

			// Drag packages come from BuildDragDropLibraryPackage and are not placed on the
			// clipboard by this method.
			if ((libraryPackageAction != LibraryPackageAction.Cut) && (libraryPackageAction != LibraryPackageAction.Copy))
			{
				throw new ArgumentException("Invalid package action", "libraryPackageAction");
			}

			try
			{
				// Passing false keeps the data on the clipboard only while this process runs.
				System.Windows.Forms.Clipboard.SetDataObject(new LibraryPackageDataObject(library, libraryDatabase, libraryPackageAction), false);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Sets the internal data for this object.
		/// </summary>
		public void SetData(object data)
		{
			throw new Exception("SetData is not implemented");
		}

		/// <summary>
		/// Sets the internal data for this object for the given format of data.
		/// </summary>
		public void SetData(string format, object data)
		{
			throw new Exception("SetData is not implemented");
		}
	
		/// <summary>
		/// Sets the internal data for this object for the given type of data.
		/// </summary>
		public void SetData(Type format, object data)
		{
			throw new Exception("SetData is not implemented");
		}
	
		/// <summary>
		/// Sets the internal data for this object for the given format of data.
		/// </summary>
		public void SetData(string format, bool autoConvert, object data)
		{
			throw new Exception("SetData is not implemented");
		}

		/// <summary>
		/// Sets the source process as dead.
		/// </summary>
		public void SetProcessDead()
		{
			// Afterwards readers use the stream path, and the process ID is still present but
			// reads as -1.
			sourceProcessId = -1;
		}

		/// <summary>
		/// The template for this object.
		/// </summary>
		public Library Library
		{
			get
			{
				return library;
			}
		}

		/// <summary>
		/// The library database for this object.
		/// </summary>
		public LibraryDatabase LibraryDatabase
		{
			get
			{
				return libraryDatabase;
			}
		}

		/// <summary>
		/// The library package action for this object.
		/// </summary>
		public LibraryPackageAction LibraryPackageAction
		{
			get
			{
				return libraryPackageAction;
			}
		}
	}
}
