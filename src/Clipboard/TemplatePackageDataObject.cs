namespace IxdaLio.DrariRix.Clipboard
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Diagnostics;
	using System.Windows.Forms;
	using System.Collections.Specialized;
	using IxdaLio.DrariRix.Library;
	using IxdaLio.Serialization;

	/// <summary>
	/// An IDataObject and filter for copy, cut and paste operations of templates.
	/// </summary>
	[Description("Template Package Data Object class.")]
	public class TemplatePackageDataObject : IDataObject
	{
		#region Data Format fields
		/// <summary>
		/// Used to do a clipboard lookup using the technique desired.
		/// </summary>
		[Description("The format string for the data object ID.")]
		public const string DataObjectIdFormat = "IxdaLio.TemplatePackage-DataObjectId";

		/// <summary>
		/// Used to do a clipboard lookup using the library.
		/// </summary>
		[Description("The library for this object.")]
		private Library library = null;

		/// <summary>
		/// Used to do a clipboard lookup using the library database.
		/// </summary>
		[Description("The library database for this object.")]
		private LibraryDatabase libraryDatabase = null;

		/// <summary>
		/// A data format for storing a library filename.
		/// </summary>
		[Description("The format string for the library file name.")]
		public const string LibraryFileNameFormat = "IxdaLio.TemplatePackage-LibraryFileName";

		/// <summary>
		/// A data format for storing a library ID.
		/// </summary>
		[Description("The format string for the library ID.")]
		public const string LibraryIdFormat = "IxdaLio.TemplatePackage-LibraryId";

		/// <summary>
		/// A data format for storing a process ID.
		/// </summary>
		[Description("The format string for the source process ID.")]
		public const string ProcessIdFormat = "IxdaLio.TemplatePackage-ProcessId";

		/// <summary>
		/// A data format for storing the template's reference assembly locations.
		/// </summary>
		[Description("The format string for the referenced assembly locations.")]
		public const string ReferenceAssemblyLocationsFormat = "IxdaLio.TemplatePackage-ReferenceAssemblyLocations";

		/// <summary>
		/// Used to do a clipboard lookup using the template.
		/// </summary>
		[Description("The template for this object.")]
		private Template template = null;

		/// <summary>
		/// A data format for storing the template's ID.
		/// </summary>
		[Description("The format string for the template ID.")]
		public const string TemplateIdFormat = "IxdaLio.TemplatePackage-TemplateId";

		/// <summary>
		/// Used to do a clipboard lookup using the package action.
		/// </summary>
		[Description("The template package action for this object.")]
		private TemplatePackageAction templatePackageAction = TemplatePackageAction.Unknown;

		/// <summary>
		/// A data format for storing the template package action.
		/// </summary>
		[Description("The format string for the template package action.")]
		public const string TemplatePackageActionFormat = "IxdaLio.TemplatePackage-TemplatePackageAction";

		/// <summary>
		/// Used to cache already serialized information.
		/// </summary>
		[Description("The cached object stream for the template.")]
		private byte[] templateStream = null;

		/// <summary>
		/// A data format for storing the template.
		/// </summary>
		[Description("The format string for the template stream.")]
		public const string TemplateStreamFormat = "IxdaLio.TemplatePackage-TemplateStream";

		/// <summary>
		/// The ID used for this data object.
		/// </summary>
		[Description("The object ID for this object.")]
		private long objectId = -1L;

		/// <summary>
		/// Used to do a clipboard lookup using the process Id.
		/// </summary>
		[Description("The source process ID used to determine format requirements.")]
		private int sourceProcessId = -1;
		#endregion

		#region Construction functions
		/// <summary>
		/// Constructor for making a new template package
		/// </summary>
		/// <param name="template"></param>
		/// <param name="library"></param>
		/// <param name="libraryDatabase"></param>
		/// <param name="templatePackageAction"></param>
		[Description("Constructor.")]
		private TemplatePackageDataObject(Template template, Library library, LibraryDatabase libraryDatabase, TemplatePackageAction templatePackageAction)
		{
			// The source process ID is captured first so that GetData can tell a paste in the same
			// process apart from one in another instance; SetProcessDead later resets it to -1.
			sourceProcessId = Process.GetCurrentProcess().Id;

			// add this process and clipboard ID to the clipboard
			this.objectId = ClipboardObjectTable.AddClipping(this, ((templatePackageAction == TemplatePackageAction.Cut) || (templatePackageAction == TemplatePackageAction.Copy)));

			this.template = template;
			this.library = library;
			this.libraryDatabase = libraryDatabase;
			this.templatePackageAction = templatePackageAction;
		}
		#endregion

		#region Building functions
		/// <summary>
		/// Creates a drag/drop template package
		/// </summary>
		/// <param name="template">The Template to package</param>
		/// <param name="library">The Library holding the root template being packaged.</param>
		/// <param name="libraryDatabase">The LibraryDatabase holding the Library holding the root template being packaged.</param>
		/// <returns>A template package on success, null on failure</returns>
		[Description("Builds a drag drop template package for the given template.")]
		public static IDataObject BuildDragDropTemplatePackage(Template template, Library library, LibraryDatabase libraryDatabase)
		{
			// A null library is accepted here, but GetData for LibraryIdFormat then dereferences
			// it and the caller's catch turns that into Guid.Empty.
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}

			if (libraryDatabase == null)
			{
				throw new ArgumentNullException("libraryDatabase");
			}

			// Any failure while building, including registration in the clipping table, yields
			// null rather than an exception, so drag callers must check for null.
			try
			{
				// return the drag drop data object
				return new TemplatePackageDataObject(template, library, libraryDatabase, TemplatePackageAction.Drag);
			}
			catch
			{
				// return failed packagename
				return null;
			}
		}
		#endregion

		#region Clipboard include/get/set functions
		/// <summary>
		/// Determines whether the clipboard contains a template package or not
		/// </summary>
		/// <returns>True if th clipboard contains a template package</returns>
		[Description("Determines if there is a template package on the clipboard.")]
		public static bool ClipboardContainsTemplatePackage()
		{
			try
			{
				// Clipboard access can throw when another process holds the clipboard open, so any
				// failure is reported as no package.
				return TemplatePackageDataObject.IsTemplatePackage(Clipboard.GetDataObject());
			}
			catch
			{
				return false;
			}
		}
		#endregion

		#region Interface functions
		/// <summary>
		/// Retrieves the data associated with the specified data format.
		/// </summary>
		/// <param name="format">The format to retrieve.</param>
		/// <returns>A reference to the retrived data.</returns>
		[Description("Gets the data for the given format of data requested.")]
		public object GetData(string format)
		{
			return GetData(format, true);
		}

		/// <summary>
		/// Retrieves the data associated with the specified data format.
		/// </summary>
		/// <param name="format">The format to retrieve.</param>
		/// <returns>A reference to the retrived data.</returns>
		[Description("Gets the data for the given type of data requested.")]
		public object GetData(Type format)
		{
			// Type-based lookups are not supported; every format of this object is a named string,
			// so this always returns null.
			return null;
		}

		/// <summary>
		/// Retrieves the data associated with the specified data format.
		/// </summary>
		/// <param name="format">The format to retrieve.</param>
		/// <param name="autoConvert">To automatically attempt data conversion.</param>
		/// <returns>A reference to the retrived data.</returns>
		[Description("Gets the data for the given format of data requested.")]
		public object GetData(string format, bool autoConvert)
		{
			if (format == ProcessIdFormat)
			{
				return sourceProcessId;
			}

			if (format == DataObjectIdFormat)
			{
				// Once the source process is marked dead the in-process object ID is withheld,
				// which forces readers onto the serialized template stream.
				if (sourceProcessId == -1)
				{
					return null;
				}

				return objectId;
			}

			if (format == TemplateIdFormat)
			{
				// Only the template ID is returned here; the template itself is not copied.
				return template.ObjectId;
			}

			if (format == TemplateStreamFormat)
			{
				// The serialized stream is built once on first request and cached, so later reads
				// return the same array even if the template changes afterwards.
				if (templateStream == null)
				{
					MemoryStream memoryStream = null;
					DocumentStorage documentStorage = null;
					SerializationStorage templatePackage  = null;
					DocumentFile documentFile = null;

					try
					{
						// create a new memory stream
						memoryStream = new MemoryStream();

						// create the package as a document with single page streams
						documentStorage = new DocumentStorage();
						// The storage lives entirely in memory, so the whole package ends up in
						// one byte array that can cross process boundaries.
						documentStorage.CreateStorage(memoryStream, 128, 128);
						templatePackage = new SerializationStorage(documentStorage);
						templatePackage.LastChanceHandler = new DomSerializationLastChance();
						templatePackage.ServiceProvider = new DomSerializationServiceProvider(templatePackage, templatePackage.RootFolder);

						// create the content
						documentFile = templatePackage.RootFolder.CreateFile("Package");

						// A serialization clone is saved instead of the live template and disposed
						// right after, so saving does not touch the template being edited.
						using (Template templateClone = Template.SerializationClone())
						{
							// save the content
							templatePackage.SaveObject(documentFile.Stream, templateClone);
						}
					}
					finally
					{
						// Resources are closed innermost first: file, service provider, root
						// folder, storage, then memory stream; the storage must be closed before
						// the buffer is read.
						if (documentFile != null)           {   documentFile.Close();                           }
						if (templatePackage != null)
						{
							if (templatePackage.ServiceProvider != null) {   templatePackage.ServiceProvider.Dispose();				}
							if (templatePackage.RootFolder != null)      {   templatePackage.RootFolder.Close();							}
						}
						if (documentStorage != null)        {   documentStorage.Close();                        }
						if (memoryStream != null)           {   memoryStream.Close();                           }
					}

					// GetBuffer returns the whole internal buffer, which can be longer than the
					// written length; the reader opens storage over that full array.
					templateStream = memoryStream.GetBuffer();
				}

				// return the template stream
				return templateStream;
			}

			if (format == LibraryIdFormat)
			{
				return library.ObjectId;
			}

			if (format == LibraryFileNameFormat)
			{
				return libraryDatabase.LibraryFilename;
			}

			if (format == ReferenceAssemblyLocationsFormat)
			{
				// The dependency tree is built on each request, not cached; a
				// FileNotFoundException from it is surfaced by
				// GetTemplateReferencedAssemblyLocations.
				return template.BuildDependencyTree(false);
			}

			if (format == TemplatePackageActionFormat)
			{
				return templatePackageAction;
			}

			// incompatible format specified
			return null;
		}

		/// <summary>
		/// Determines whether data stored in this instance is associated with, or can be converted to, the specified format.
		/// </summary>
		/// <param name="format">The format to check for.</param>
		/// <returns>true if the data is present in the specified format or can be converted to the specified format otherwise, false.</returns>
		[Description("Determines whether or not the given format of data is present.")]
		public bool GetDataPresent(string format)
		{
			return GetDataPresent(format, true);
		}

		/// <summary>
		/// Determines whether data stored in this instance is associated with, or can be converted to, the specified format.
		/// </summary>
		/// <param name="format">The format to check for.</param>
		/// <returns>true if the data is present in the specified format or can be converted to the specified format otherwise, false.</returns>
		[Description("Determines whether or not the given type of data is present.")]
		public bool GetDataPresent(Type format)
		{
			// Type-based presence checks always fail, matching GetData(Type).
			return false;
		}

		/// <summary>
		/// Determines whether data stored in this instance is associated with, or can be converted to, the specified format.
		/// </summary>
		/// <param name="format">The format to check for.</param>
		/// <param name="autoConvert">To automatically attempt data conversion.</param>
		/// <returns>true if the data is present in the specified format or can be converted to the specified format otherwise, false.</returns>
		[Description("Determines whether or not the given format of data is present.")]
		public bool GetDataPresent(string format, bool autoConvert)
		{
			// ProcessIdFormat is always present and acts as the marker that identifies a template
			// package.
			if (format == ProcessIdFormat)
			{
				return true;
			}

			if (format == DataObjectIdFormat)
			{
				// Must stay consistent with GetData: the object ID is offered only while the
				// source process is alive.
				return (sourceProcessId != -1);
			}

			if (format == TemplateIdFormat)
			{
				return true;
			}

			if (format == TemplateStreamFormat)
			{
				return true;
			}

			if (format == LibraryIdFormat)
			{
				return true;
			}

			if (format == LibraryFileNameFormat)
			{
				return true;
			}

			if (format == ReferenceAssemblyLocationsFormat)
			{
				return true;
			}

			if (format == TemplatePackageActionFormat)
			{
				return true;
			}

			// incompatible format specified
			return false;
		}

		/// <summary>
		/// Returns a list of all formats that data stored in this instance is associated with or can be converted to.
		/// </summary>
		/// <returns>An array of System.String containing the list of all formats for which the data stored in this instance is associated with or can be converted to.</returns>
		[Description("Gets a string array of supported formats for the data.")]
		public string[] GetFormats()
		{
			return GetFormats(true);
		}

		/// <summary>
		/// Returns a list of all formats that data stored in this instance is associated with or can be converted to.
		/// </summary>
		/// <param name="autoConvert">true to retrieve all formats that data stored in this instance is associated with or can be converted to otherwise, false to retrieve only native data formats.</param>
		/// <returns>An array of System.String containing the list of all formats for which the data stored in this instance is associated with or can be converted to.</returns>
		[Description("Gets a string array of supported formats for the data.")]
		public string[] GetFormats(bool autoConvert)
		{
			// The format list drops DataObjectIdFormat after SetProcessDead so consumers cannot
			// ask for an ID that no longer resolves.
			if (sourceProcessId == -1)
			{
				return new string[] { ProcessIdFormat, TemplateIdFormat, TemplateStreamFormat, LibraryIdFormat, LibraryFileNameFormat, ReferenceAssemblyLocationsFormat, TemplatePackageActionFormat };
			}

			return new string[] { ProcessIdFormat, DataObjectIdFormat, TemplateIdFormat, TemplateStreamFormat, LibraryIdFormat, LibraryFileNameFormat, ReferenceAssemblyLocationsFormat, TemplatePackageActionFormat };
		}

		/// <summary>
		/// Retrieves the template package action from the given data object.
		/// </summary>
		/// <param name="dataObject">The IDataObject to evaluate.</param>
		/// <returns>The template package action requested or Unknown if something went wrong.</returns>
		[Description("Gets the template package action from the given data object.")]
		public static TemplatePackageAction GetTemplatePackageAction(IDataObject dataObject)
		{
			try
			{
				if (dataObject != null)
				{
					// A missing format returns null, and unboxing null to the enum throws, which
					// the catch turns into Unknown.
					return (TemplatePackageAction) dataObject.GetData(TemplatePackageActionFormat);
				}
			}
			catch
			{
				// do nothing, let it fall out to return unknown
			}

			// unable to get template package action
			return TemplatePackageAction.Unknown;
		}

		/// <summary>
		/// Retrieves the archive filename from the given data object.
		/// </summary>
		/// <param name="dataObject">The IDataObject to evaluate.</param>
		/// <returns>The archive filename requested or an empty string if something went wrong.</returns>
		[Description("Gets the library filename from the given data object.")]
		public static string GetTemplatePackageLibraryFilename(IDataObject dataObject)
		{
			try
			{
				if (dataObject != null)
				{
					// A non-string value makes the cast throw and the method returns an empty
					// string.
					return (string) dataObject.GetData(TemplatePackageDataObject.LibraryFileNameFormat);
				}
			}
			catch
			{
				// do nothing, let is fall out to return an empty string
			}

			return string.Empty;
		}

		/// <summary>
		/// Retrieves the archive ID from the given data object.
		/// </summary>
		/// <param name="dataObject">The IDataObject to evaluate.</param>
		/// <returns>The archive ID requested or an empty ID if something went wrong.</returns>
		[Description("Gets the library ID from the given data object.")]
		public static Guid GetTemplatePackageLibraryId(IDataObject dataObject)
		{
			try
			{
				if (dataObject != null)
				{
					// GetData returns null when the library is missing or the format absent; the
					// cast then throws and Guid.Empty is returned.
					return (Guid) dataObject.GetData(TemplatePackageDataObject.LibraryIdFormat);
				}
			}
			catch
			{
				// do nothing, let is fall out to return an empty ID
			}

			return Guid.Empty;
		}

		/// <summary>
		/// This function retrieves a template from the given stream.
		/// </summary>
		/// <param name="templateStream">The stream byte array.</param>
		/// <returns>The template object or null if something went wrong.</returns>
		[Description("Gets the template object from the an object stream read from the source data object.")]
		private static Template GetTemplatePackageObject(byte[] templateStream)
		{
			MemoryStream memoryStream = null;
			DocumentStorage documentStorage = null;
			SerializationStorage serializationStorage = null;
			DocumentFile documentFile = null;
			Template template = null;

			try
			{
				// read from memory stream into storage
				memoryStream = new MemoryStream(templateStream);
				documentStorage = new DocumentStorage();
				// The byte array must hold a storage written by the TemplateStreamFormat branch of
				// GetData; other content makes OpenStorage or OpenFile throw.
				documentStorage.OpenStorage(memoryStream);

				// create the serialization storage
				serializationStorage = new SerializationStorage(documentStorage);
				serializationStorage.LastChanceHandler = new DomSerializationLastChance();
				// A deserialization service provider is used here, unlike the serialization one
				// used when writing the stream.
				serializationStorage.ServiceProvider = new DomDeserializationServiceProvider(serializationStorage, serializationStorage.RootFolder);

				// open the package stream
				documentFile = serializationStorage.RootFolder.OpenFile("Package");

				// load the template
				template = serializationStorage.LoadObject(documentFile.Stream) as Template;

				// make sure it is fully loaded
				template.EnsureDeserializationComplete();
			}
			finally
			{
				// Cleanup runs in the same order as when writing, even when loading failed.
				if (documentFile != null)               {   documentFile.Close();                               }
				if (serializationStorage != null)
				{
					if (serializationStorage.ServiceProvider != null) {   serializationStorage.ServiceProvider.Dispose();				}
					if (serializationStorage.RootFolder != null)      {   serializationStorage.RootFolder.Close();							}
				}
				if (documentStorage != null)            {   documentStorage.Close();                            }
				if (memoryStream != null)               {   memoryStream.Close();                               }
			}

			// return the template
			return template;
		}

		/// <summary>
		/// This function retrieves a template from the given object Id.
		/// </summary>
		/// <param name="objectId">The ID of the clipboard object.</param>
		/// <returns>The template object or null if something went wrong.</returns>
		[Description("Gets the template object from an object ID read from the source data object.")]
		private static Template GetTemplatePackageObject(long objectId)
		{
			// The object is looked up in this process's clipping table; an ID not in the table, or
			// one for another kind of clipping, gives null.
			TemplatePackageDataObject clipboardObject = ClipboardObjectTable.GetClippingById(objectId) as TemplatePackageDataObject;

			if (clipboardObject == null)
			{
				return null;
			}

			// The live template is returned without copying, so same-process pastes share the
			// template held by the clipping.
			return clipboardObject.Template;
		}

		/// <summary>
		/// Retrieves the template from the given data object.
		/// </summary>
		/// <param name="dataObject">The IDataObject to evaluate.</param>
		/// <returns>The template requested or null if something went wrong.</returns>
		[Description("Gets the template from the given data object.")]
		public static Template GetTemplatePackageObject(IDataObject dataObject)
		{
			Template template = null;

			try
			{
				if (dataObject == null)
				{
					// invalid clipboard data
					return null;
				}

				// check for the template package format at the defined starting point
				if (dataObject.GetDataPresent(TemplatePackageDataObject.ProcessIdFormat) == false)
				{
					// invalid template package
					return null;
				}

				// if it is our process address space, then do this
				if ((int) dataObject.GetData(ProcessIdFormat) == Process.GetCurrentProcess().Id)
				{
					return TemplatePackageDataObject.GetTemplatePackageObject((long) dataObject.GetData(DataObjectIdFormat));
				}

				// if it is not our process, then get a clone via objectstream
				template = TemplatePackageDataObject.GetTemplatePackageObject((byte[]) dataObject.GetData(TemplatePackageDataObject.TemplateStreamFormat));
			}
			catch
			{
				// do nothing, let it fall through to return null
			}

			// unable to get template object
			return template;
		}

		/// <summary>
		/// Retrieves the template ID from the given data object.
		/// </summary>
		/// <param name="dataObject">The IDataObject to evaluate.</param>
		/// <returns>The template ID requested or an empty ID if something went wrong.</returns>
		[Description("Gets the template ID from the given data object.")]
		public static Guid GetTemplatePackageTemplateId(IDataObject dataObject)
		{
			try
			{
				if (dataObject != null)
				{
					// A missing or non-Guid value makes the cast throw and Guid.Empty is returned.
					return (Guid) dataObject.GetData(TemplatePackageDataObject.TemplateIdFormat);
				}
			}
			catch
			{
				// do nothing, let is fall out to return an empty ID
			}

			return Guid.Empty;
		}

		/// <summary>
		/// Retrieves the collection of referenced assembly locations from the given data object.
		/// </summary>
		/// <param name="dataObject">The IDataObject to evaluate.</param>
		/// <returns>The template reference assembly locations collection or null if something went wrong or none were defined.</returns>
		[Description("Gets the collection of referenced assemblies from the given data object.")]
		public static StringCollection GetTemplateReferencedAssemblyLocations(IDataObject dataObject)
		{
			try
			{
				if (dataObject != null)
				{
					// A null value casts cleanly to null, so null means both "none defined" and
					// "failed".
					return (StringCollection) dataObject.GetData(TemplatePackageDataObject.ReferenceAssemblyLocationsFormat);
				}
			}
			catch (FileNotFoundException)
			{
				// rethrow this exception to report message to user
				throw;
			}
			catch
			{
				// do nothing, let is fall out to return null
			}

			return null;
		}

		/// <summary>
		/// Determines if the template package is from the current process or another application.
		/// </summary>
		/// <param name="dataObject">The IDataObject to evaluate.</param>
		/// <returns>True if from the same process, or false if not, or if something went wrong.</returns>
		[Description("Determines if the template package is from the current process or another application.")]
		public static bool IsFromCurrentProcess(IDataObject dataObject)
		{
			bool fromCurrentProcess = false;

			try
			{
				if (dataObject == null)
				{
					return false;
				}

				// check for the template package format at the defined starting point
				if (dataObject.GetDataPresent(TemplatePackageDataObject.ProcessIdFormat) == false)
				{
					return false;
				}

				// Check the process ID
				fromCurrentProcess = ((int) dataObject.GetData(TemplatePackageDataObject.ProcessIdFormat) == Process.GetCurrentProcess().Id);
			}
			catch
			{
				// do nothing, let it fall through to return false
			}

			// return result of check
			return fromCurrentProcess;
		}

		/// <summary>
		/// Determines if the given data object is a template package or not.
		/// </summary>
		/// <param name="dataObject">The IDataObject to evaluate.</param>
		/// <returns>True if a template package, or false otherwise.</returns>
		[Description("Determines if the given data object is a template package or not.")]
		public static bool IsTemplatePackage(IDataObject dataObject)
		{
			try
			{
				// check for the template package format at the defined starting point
				if ((dataObject != null) && dataObject.GetDataPresent(TemplatePackageDataObject.ProcessIdFormat))
				{
					// valid template package
					return true;
				}
			}
			catch
			{
				// do nothing, let it fall through to return false
			}

			// not a valid template package
			return false;
		}

		/// <summary>
		/// Sets the template package to the clipboard.
		/// </summary>
		/// <param name="template">The Template to put in the package.</param>
		/// <param name="library">The Library holding the root template.</param>
		/// <param name="libraryDatabase">The LibraryDatabase holding the Library holding the root template.</param>
		/// <param name="templatePackageAction">The TemplatePackageAction to stuff into the package (Copy,Cut)</param>
		/// <returns>True on success, False on failure</returns>
		[Description("Sets the template package to the clipboard.")]
		public static bool SetClipboardTemplatePackage(Template template, Library library, LibraryDatabase libraryDatabase, TemplatePackageAction templatePackageAction)
		{
			// Library may be null here as in the drag builder; only template and database are
			// required.
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}

			if (libraryDatabase == null)
			{
				throw new ArgumentNullException("libraryDatabase");
			}

			// Only Cut and Copy may go to the clipboard; Drag packages come from
			// BuildDragDropTemplatePackage.
			if ((templatePackageAction != TemplatePackageAction.Cut) && (templatePackageAction != TemplatePackageAction.Copy))
			{
				throw new ArgumentException("Invalid package action", "templatePackageAction");
			}

			try
			{
				// set the clipboard using a copy call
				Clipboard.SetDataObject(new TemplatePackageDataObject(template, library, libraryDatabase, templatePackageAction), false);

				// return success
				return true;
			}
			catch
			{
				// Clipboard failures, such as the clipboard being held by another process, are
				// reported as false and not thrown.
				return false;
			}
		}

		/// <summary>
		/// Sets the data for this data object.
		/// </summary>
		/// <param name="data">The data to set.</param>
		[Description("Sets the internal data for this object.")]
		public void SetData(object data)
		{
			// The package is read-only once built; every SetData overload throws.
			throw new Exception("SetData is not implemented");
		}

		/// <summary>
		/// Sets the data for this data object.
		/// </summary>
		/// <param name="format">The format of the data.</param>
		/// <param name="data">The data to set.</param>
		[Description("Sets the internal data for this object for the given format of data.")]
		public void SetData(string format, object data)
		{
			throw new Exception("SetData is not implemented");
		}

		/// <summary>
		/// Sets the data for this data object.
		/// </summary>
		/// <param name="format">The type of the data.</param>
		/// <param name="data">The data to set.</param>
		[Description("Sets the internal data for this object for the given type of data.")]
		public void SetData(System.Type format, object data)
		{
			throw new Exception("SetData is not implemented");
		}

		/// <summary>
		/// Sets the data for this data object.
		/// </summary>
		/// <param name="format">The format of the data.</param>
		/// <param name="autoConvert">True if the data should be converted to the desired format automatically.</param>
		/// <param name="data">The data to set.</param>
		[Description("Sets the internal data for this object for the given format of data.")]
		public void SetData(string format, bool autoConvert, object data)
		{
			throw new Exception("SetData is not implemented");
		}

		/// <summary>
		/// Sets the process as dead.
		/// </summary>
		[Description("Sets the source process as dead.")]
		public void SetProcessDead()
		{
			// After this call readers in other processes stop receiving the object ID and fall
			// back to the template stream.
			sourceProcessId = -1;
		}
		#endregion

		#region Internal properties
		/// <summary>
		/// Retrieves the Library for this object.
		/// </summary>
		[Description("The library for this object.")]
		public Library Library
		{
			get { return library; }
		}

		/// <summary>
		/// Retrieves the LibraryDatabase for this object.
		/// </summary>
		[Description("The library database for this object.")]
		public LibraryDatabase LibraryDatabase
		{
			get { return libraryDatabase; }
		}

		/// <summary>
		/// Retrieves the Template for this object.
		/// </summary>
		[Description("The template for this object.")]
		public Template Template
		{
			get { return template; }
		}

		/// <summary>
		/// Retrieves the TemplatePackageAction for this object.
		/// </summary>
		[Description("The template package action for this object.")]
		public TemplatePackageAction TemplatePackageAction
		{
			get { return templatePackageAction; }
		}
		#endregion
	}
}
