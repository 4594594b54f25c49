/*
 * Carries a diagram object, and optionally a second associated object, through the Windows Forms
 * clipboard. Each instance registers itself in ClipboardObjectTable on construction and gets an
 * object ID back. A paste in the same process reads the process ID and object ID formats and takes
 * the live objects from that table. A paste from another process, or after SetProcessDead, asks
 * for the stream formats instead: a clone is saved into an in-memory structured storage under a
 * file named "Package", and the bytes are cached on first request. The static helpers wrap
 * clipboard reads and turn any exception into false, null or -1.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

using IxdaLio.Serialization;
using System.Windows.Forms;

namespace IxdaLio.DrariRix.Clipboard {
	// DiagramPackageDataObject class

	#region DiagramPackageDataObject class

	[Description("Diagram Package Data Object class.")]
	public class DiagramPackageDataObject : IDataObject {

		/// <summary>
		/// Optional second object; it is null when the one-object constructor is used. Every
		/// associated format in GetData, GetDataPresent and GetFormats is answered only while this
		/// is non-null.
		/// </summary>
		[Description("The associated base object for this object.")]
		private BaseObject											associatedBaseObject;

		/// <summary>
		/// Null until the associated stream format is first requested, then reused for every later
		/// request. Later changes to the associated object are not re-serialized.
		/// </summary>
		[Description("The cached object stream for the associated base object.")]
		private	byte[]												associatedBaseObjectStream;

		/// <summary>
		/// Format names are compared with string equality in GetData and GetDataPresent, so reader
		/// and writer must use exactly these texts.
		/// </summary>
		[Description("The format string for the associated base object stream.")]
		public const string											AssociatedBaseObjectStreamFormat = "IxdaLio.DiagramPackage-AssociatedBaseObjectStream";

		[Description("The format string for the associated base object type.")]
		public const string											AssociatedBaseObjectTypeFormat = "IxdaLio.DiagramPackage-AssociatedBaseObjectType";

		[Description("The base object for this object.")]
		private BaseObject											baseObject;

		/// <summary>
		/// Filled once by GetData on the first request for BaseObjectStreamFormat. If serialization
		/// throws, it stays null and the next request tries again.
		/// </summary>
		[Description("The cached object stream for the base object.")]
		private	byte[]												baseObjectStream;

		[Description("The format string for the base object stream.")]
		public const string											BaseObjectStreamFormat = "IxdaLio.DiagramPackage-BaseObjectStream";
										
		[Description("The format string for the base object type.")]
		public const string											BaseObjectTypeFormat = "IxdaLio.DiagramPackage-BaseObjectType";

		[Description("The format string for the data object ID.")]
		public const string											DataObjectIdFormat = "IxdaLio.DiagramPackage-DataObjectId";

		/// <summary>
		/// The type IDs 1 to 4 are what the two type formats return; -1 means the object is null or
		/// none of the four classes.
		/// </summary>
		[Description("The document object type ID.")]
		public const int											DocumentObjectType = 1;

		[Description("The element object type ID.")]
		public const int											ElementObjectType = 4;

		[Description("The layer object type ID.")]
		public const int											LayerObjectType = 3;

		/// <summary>
		/// Key into ClipboardObjectTable returned by AddClipping; the in-process paste path looks
		/// the live instance up with it.
		/// </summary>
		[Description("The object ID for this object.")]
		private	long												objectId;

		[Description("The page object type ID.")]
		public const int											PageObjectType = 2;

		[Description("The format string for the source process ID.")]
		public const string											ProcessIdFormat = "IxdaLio.DiagramPackage-ProcessId";

		/// <summary>
		/// Holds the creating process's ID; -1 marks the source as dead, which hides
		/// DataObjectIdFormat and forces readers onto the stream formats.
		/// </summary>
		[Description("The source process ID used to determine format requirements.")]
		private	int													sourceProcessId;


		// DiagramPackageDataObject

		#region DiagramPackageDataObject(BaseObject baseObject, bool clipboardDataObject)

		[Description("Constructor.")]
		public DiagramPackageDataObject(BaseObject baseObject, bool clipboardDataObject) {

			// Initialize
			sourceProcessId = -1;
			objectId = -1;

			// Set source process ID
			sourceProcessId = Process.GetCurrentProcess().Id;

			// Add to clipboard table
			objectId = ClipboardObjectTable.AddClipping(this, clipboardDataObject);

			// Cache associated objects
			this.baseObject = baseObject;
		}

		#endregion
		#region DiagramPackageDataObject(BaseObject baseObject, BaseObject associatedBaseObject, bool clipboardDataObject)

		/// <summary>
		/// Same steps as the one-object constructor, but it also keeps the associated object, which
		/// turns on the two associated formats. Like the other constructor, it adds this instance
		/// to the table before the object fields are assigned.
		/// </summary>
		[Description("Constructor.")]
		public DiagramPackageDataObject(BaseObject baseObject, BaseObject associatedBaseObject, bool clipboardDataObject) {

			// Initialize
			sourceProcessId = -1;
			objectId = -1;

			// Set source process ID
			sourceProcessId = Process.GetCurrentProcess().Id;

			// Add to clipboard table
			objectId = ClipboardObjectTable.AddClipping(this, clipboardDataObject);

			// Cache associated objects
			this.baseObject = baseObject;
			this.associatedBaseObject = associatedBaseObject;
		}

		#endregion


		// DiagramPackageUtilities

		#region ClipboardContainsDiagramPackage()

		[Description("Determines if there is a diagram package on the clipboard.")]
		public static bool ClipboardContainsDiagramPackage() {
			// Any exception from reading the clipboard is swallowed, so a busy or failing
			// clipboard reports no package.
			try {

				// Return is the clipboard's data object is a diagram package
				return IsDiagramPackage(System.Windows.Forms.Clipboard.GetDataObject());
			}	
			catch {
			}

			return false;
		}

		#endregion
		#region SetClipboardDiagramPackage(BaseObject baseObject, BaseObject associatedObject)

		/// <summary>
		/// Builds a data object with clipboardDataObject set to true and places it on the clipboard
		/// with copy set to false, so Windows Forms does not keep the data once the application
		/// exits. The instance is already in ClipboardObjectTable before SetDataObject runs, even
		/// if that call then fails.
		/// </summary>
		[Description("Sets the diagram package to the clipboard.")]
		public static bool SetClipboardDiagramPackage(BaseObject baseObject, BaseObject associatedObject) {
			try {

				// Initialize
				DiagramPackageDataObject	dataObject;

				// Check for associated object
				if (associatedObject != null) {
					// The choice between constructors depends only on whether an associated object
					// was given.
					dataObject = new DiagramPackageDataObject(baseObject, associatedObject, true);
				}
				else {
					dataObject = new DiagramPackageDataObject(baseObject, true);
				}

				// Set data object to the clipboard
				System.Windows.Forms.Clipboard.SetDataObject(dataObject, false);
				// True means SetDataObject returned without throwing; any exception from
				// construction or the clipboard gives false.
				return true;
			}	
			catch {
			}

			return false;
		}

		#endregion


		// IDataObject

		#region GetData(string format)

		[Description("Gets the data for the given format of data requested.")]
        public object GetData(string format) {

			// Return results
			return GetData(format, true);

		}

		#endregion
		#region GetData(Type format)

		/// <summary>
		/// Type-based requests are never answered; callers must use the string formats.
		/// </summary>
		[Description("Gets the data for the given type of data requested.")]
        public object GetData(Type format) {

			// Not supported
			return null;
		}

		#endregion
		#region GetData(string format, bool autoConvert)

		/// <summary>
		/// Checks the formats in a fixed order: process ID, object ID, base type, base stream, then
		/// the associated formats only when an associated object exists. autoConvert is ignored,
		/// and any unknown format gives null.
		/// </summary>
		[Description("Gets the data for the given format of data requested.")]
        public object GetData(string format, bool autoConvert) {

            // Check format for proces ID
            if (format == ProcessIdFormat) {

				// Boxed int; after SetProcessDead this is -1, which never equals a running
				// process's ID, so readers take the stream path.
				return sourceProcessId;
            }

			// Check format for object ID
            if (format == DataObjectIdFormat) {

				// Check for process id
				if (sourceProcessId == -1) {
					// Once the source is marked dead the object ID is withheld, because the table
					// lookup is no longer meant to be used.
					return null;
				}

				// Returned as a boxed long; the static readers unbox it with a long cast.
				return objectId;
			}

			// Check format for source data object type
			if (format == BaseObjectTypeFormat) {
				// The checks run from Document down to Element and the first match wins. A null
				// BaseObject fails every "is" test and falls through to -1.
				if (BaseObject is Document) {
					return DocumentObjectType;
				}
				if (BaseObject is Page) {
					return PageObjectType;
				}
				if (BaseObject is Layer) {
					return LayerObjectType;
				}
				if (BaseObject is Element) {
					return ElementObjectType;
				}

				return -1;
			}
			
			// Check format for source data object stream
			if (format == BaseObjectStreamFormat) {

				// Check for a cached stream
				if (baseObjectStream == null) {

					// Initialize
					MemoryStream			stream = null;
					// The locals are declared outside the try so that the finally block can close
					// whichever of them were created before a failure.
					DocumentStorage			storage = null;
					SerializationStorage	serializationStorage = null;
					DocumentFile			documentFile = null;

					try {

						// Open a temporary storage buffer
						stream = new MemoryStream();
						storage = new DocumentStorage();
						// Creates a fresh storage inside the empty memory stream. The reader later
						// opens the same bytes with OpenStorage.
						storage.CreateStorage(stream, 128, 128);

						// Open storage
						serializationStorage = new SerializationStorage(storage);
						serializationStorage.LastChanceHandler = new DomSerializationLastChance();
						// The serialization service provider is tied to the root folder; the
						// finally block disposes it before the folder is closed.
						serializationStorage.ServiceProvider = new DomSerializationServiceProvider(serializationStorage, serializationStorage.RootFolder);

						// Create a storage
						documentFile = serializationStorage.RootFolder.CreateFile("Package");

						// Save object
						if (BaseObject is Element) {
							// An Element inside an ElementContainer is cloned, and the clone's
							// Location is converted with ContainerToWorld so that the package
							// carries world coordinates. The original element keeps its
							// container-relative location.
							Element element = BaseObject.Clone() as Element;
							if ((BaseObject as Element).Container is ElementContainer) {
								element.Location = (BaseObject as Element).Container.ContainerToWorld((BaseObject as Element).Location);
							}
							serializationStorage.SaveObject(documentFile.Stream, element);	
						}
						else {
							// Non-element objects are cloned and saved without any coordinate
							// change.
							serializationStorage.SaveObject(documentFile.Stream, BaseObject.Clone());
						}
					}
					finally {

						// Clean up
						if (documentFile != null) {
							// Cleanup goes from the innermost object outward: file, service
							// provider, root folder, storage, then stream. An exception from the
							// try still propagates after this runs.
							documentFile.Close();
						}
						if (serializationStorage != null && serializationStorage.ServiceProvider != null) {
							serializationStorage.ServiceProvider.Dispose();
						}
						if (serializationStorage != null && serializationStorage.RootFolder != null) {
							serializationStorage.RootFolder.Close();
						}
						if (storage != null) {
							storage.Close();
						}
						if (stream != null) {
							stream.Close();
						}
					}

					// Cache stream
					baseObjectStream = stream.GetBuffer();
				}

				// The cached array comes from MemoryStream.GetBuffer, which returns the stream's
				// whole internal buffer; it can be longer than the bytes actually written.
				return baseObjectStream;
			}

			// Without an associated object, both associated formats fall through to null, which
			// matches GetDataPresent returning false for them.
			if (AssociatedBaseObject != null) {

				// Check format for source data object type
				if (format == AssociatedBaseObjectTypeFormat) {
					// The same first-match order as the base type check, applied to the associated
					// object.
					if (AssociatedBaseObject is Document) {
						return DocumentObjectType;
					}
					if (AssociatedBaseObject is Page) {
						return PageObjectType;
					}
					if (AssociatedBaseObject is Layer) {
						return LayerObjectType;
					}
					if (AssociatedBaseObject is Element) {
						return ElementObjectType;
					}

					return -1;
				}
			
				// Check format for source data object stream
				if (format == AssociatedBaseObjectStreamFormat) {

					// Check for a cached stream
					if (associatedBaseObjectStream == null) {
						// The same storage steps as the base stream, except that the associated
						// object is saved as a plain clone with no world-coordinate conversion.
						MemoryStream			stream = null;
						DocumentStorage			storage = null;
						SerializationStorage	serializationStorage = null;
						DocumentFile			documentFile = null;

						try {

							// Open a temporary storage buffer
							stream = new MemoryStream();
							storage = new DocumentStorage();
							storage.CreateStorage(stream, 128, 128);

							// Open storage
							serializationStorage = new SerializationStorage(storage);
							serializationStorage.LastChanceHandler = new DomSerializationLastChance();
							serializationStorage.ServiceProvider = new DomSerializationServiceProvider(serializationStorage, serializationStorage.RootFolder);

							// Create a storage
							documentFile = serializationStorage.RootFolder.CreateFile("Package");

							// Save object
							serializationStorage.SaveObject(documentFile.Stream, AssociatedBaseObject.Clone());
						}
						finally {

							// Clean up
							if (documentFile != null) {
								// The close order matches the base stream cleanup.
								documentFile.Close();
							}
							if (serializationStorage != null && serializationStorage.ServiceProvider != null) {
								serializationStorage.ServiceProvider.Dispose();
							}
							if (serializationStorage != null && serializationStorage.RootFolder != null) {
								serializationStorage.RootFolder.Close();
							}
							if (storage != null) {
								storage.Close();
							}
							if (stream != null) {
								stream.Close();
							}
						}

						// Cache stream
						associatedBaseObjectStream = stream.GetBuffer();
					}

					// The cached bytes are returned on every later request, even if the associated
					// object has changed since.
					return associatedBaseObjectStream;
				}
			}

			return null;
		}

		#endregion
		#region GetDataPresent(string format)

		/// <summary>
		/// autoConvert is passed as true, but the overload ignores it.
		/// </summary>
		[Description("Determines whether or not the given format of data is present.")]
        public bool GetDataPresent(string format) {
			
			// Return results
			return GetDataPresent(format, true);
		}

		#endregion
		#region GetDataPresent(Type format)

		[Description("Determines whether or not the given type of data is present.")]
        public bool GetDataPresent(Type format) {

			// Not supported
			return false;
		}

		#endregion
		#region GetDataPresent(string format, bool autoConvert)

		/// <summary>
		/// Mirrors GetData: the process ID and both base formats are always reported present,
		/// whether or not BaseObject is set. The object ID is present only while the process is not
		/// marked dead.
		/// </summary>
		[Description("Determines whether or not the given format of data is present.")]
        public bool GetDataPresent(string format, bool autoConvert) {

            // Check format for proces ID
            if (format == ProcessIdFormat) {

				// Always present
                return true;
            }

			// Check format for object ID
            if (format == DataObjectIdFormat) {

				// Check for process id
				return !(sourceProcessId == -1);
			}

			// Check format for source data object type
			if (format == BaseObjectTypeFormat) {

				// Always present
                return true;
			}

			// Check format for source data object stream
			if (format == BaseObjectStreamFormat) {

				// Always present
                return true;
			}

			// The associated formats exist only when the source instance was built with an
			// associated object.
			if (AssociatedBaseObject != null) {

				// Check format for source data object type
				if (format == AssociatedBaseObjectTypeFormat) {
					return true;
				}
				if (format == AssociatedBaseObjectStreamFormat) {
					return true;
				}
			}

			return false;
		}

		#endregion
		#region GetDiagramPackageAssociatedObject(byte[] baseObjectStream)

		/// <summary>
		/// The reverse of the stream write in GetData: it opens the existing storage over the
		/// bytes, installs a deserialization service provider, opens "Package" and loads the
		/// object. A loaded object that is not a BaseObject gives null. Exceptions are not caught
		/// here and reach the public caller's catch.
		/// </summary>
		[Description("Gets the base object from the an object stream read from the source data object.")]
		private static BaseObject GetDiagramPackageAssociatedObject(byte[] baseObjectStream) {

			// Initialize
			MemoryStream			stream = null;
			DocumentStorage			storage = null;
			SerializationStorage	serializationStorage = null;
			DocumentFile			documentFile = null;
			BaseObject				baseObject = null;

			try {

				// Open a temporary storage buffer
				stream = new MemoryStream(baseObjectStream);
				storage = new DocumentStorage();
				// OpenStorage reads a storage that is already in the bytes, where the writer used
				// CreateStorage.
				storage.OpenStorage(stream);

				// Open storage
				serializationStorage = new SerializationStorage(storage);
				serializationStorage.LastChanceHandler = new DomSerializationLastChance();
				// A deserialization provider is used here, in contrast to the serialization
				// provider the writer installs.
				serializationStorage.ServiceProvider = new DomDeserializationServiceProvider(serializationStorage, serializationStorage.RootFolder);

				// Open document file
				documentFile = serializationStorage.RootFolder.OpenFile("Package");

				// Load object from file
				baseObject = serializationStorage.LoadObject(documentFile.Stream) as BaseObject;
			}
			finally {

				// Clean up
				if (documentFile != null) {
					// The same inner-to-outer cleanup as the writer; it runs even when loading
					// throws.
					documentFile.Close();
				}
				if (serializationStorage != null && serializationStorage.ServiceProvider != null) {
					serializationStorage.ServiceProvider.Dispose();
				}
				if (serializationStorage != null && serializationStorage.RootFolder != null) {
					serializationStorage.RootFolder.Close();
				}
				if (storage != null) {
					storage.Close();
				}
				if (stream != null) {
					stream.Close();
				}
			}

			return baseObject;
		}

		#endregion
		#region GetDiagramPackageAssociatedObject(long objectId)

		/// <summary>
		/// In-process path: returns the live associated object held by the registered instance, not
		/// a copy. An unknown ID, or an entry of another type, gives null.
		/// </summary>
		[Description("Gets the base object from an object ID read from the source data object.")]
		private static BaseObject GetDiagramPackageAssociatedObject(long objectId) {

			// Get the diagram package clipping
			DiagramPackageDataObject dataObject = ClipboardObjectTable.GetClippingById(objectId) as DiagramPackageDataObject;
			if (dataObject == null) {
				return null;
			}

			return dataObject.AssociatedBaseObject;
		}
		
		#endregion
		#region GetDiagramPackageAssociatedObject(IDataObject dataObject)

		/// <summary>
		/// Chooses between the table and the stream by comparing the stored process ID with the
		/// current one. For example, a package whose source was marked dead reports -1, which never
		/// matches, so the bytes are deserialized. A missing format makes a cast or unbox throw,
		/// and the catch turns that into null.
		/// </summary>
		[Description("Gets the associated base object from the given data object.")]
		public static BaseObject GetDiagramPackageAssociatedObject(IDataObject dataObject) {

			// Initialize
			BaseObject associatedObject = null;

			try {

				// Check data object
				if (dataObject == null) {
					return null;
				}

				// Make sure its present
				if (!dataObject.GetDataPresent(ProcessIdFormat)) {
					return null;
				}

				// Check for current process
				if ((int)dataObject.GetData(ProcessIdFormat) == Process.GetCurrentProcess().Id) {

					// Get object from table
					return GetDiagramPackageAssociatedObject((long)dataObject.GetData(DataObjectIdFormat));
				}

				// Load object
				associatedObject = GetDiagramPackageAssociatedObject((byte[])dataObject.GetData(AssociatedBaseObjectStreamFormat));
			}	
			catch {
			}

			return associatedObject;
		}

		#endregion
		#region GetDiagramPackageAssociatedObjectType(IDataObject dataObject)

		/// <summary>
		/// Returns -1 for a null data object, a missing format or any exception; otherwise it
		/// returns whichever type ID the source reported, including -1.
		/// </summary>
		[Description("Gets the package associated object type ID from the given data object.")]
		public static int GetDiagramPackageAssociatedObjectType(IDataObject dataObject) {

			// Initialize
			int		type = -1;

			try {

				// Check data object
				if (dataObject == null) {
					return -1;
				}

				// Make sure its present
				if (!dataObject.GetDataPresent(AssociatedBaseObjectTypeFormat)) {
					return -1;
				}

				// Read type
				type = (int)dataObject.GetData(AssociatedBaseObjectTypeFormat);
			}	
			catch {
			}

			return type;
		}

		#endregion
		#region GetDiagramPackageObject(byte[] baseObjectStream)

		/// <summary>
		/// Same reading steps as the associated-object overload, used for the base stream;
		/// exceptions are left to GetDiagramPackageObject(IDataObject) to catch.
		/// </summary>
		[Description("Gets the base object from the an object stream read from the source data object.")]
		private static BaseObject GetDiagramPackageObject(byte[] baseObjectStream) {

			// Initialize
			MemoryStream			stream = null;
			DocumentStorage			storage = null;
			SerializationStorage	serializationStorage = null;
			DocumentFile			documentFile = null;
			BaseObject				baseObject = null;

			try {

				// Open a temporary storage buffer
				stream = new MemoryStream(baseObjectStream);
				storage = new DocumentStorage();
				storage.OpenStorage(stream);

				// Open storage
				serializationStorage = new SerializationStorage(storage);
				serializationStorage.LastChanceHandler = new DomSerializationLastChance();
				serializationStorage.ServiceProvider = new DomDeserializationServiceProvider(serializationStorage, serializationStorage.RootFolder);

				// Open package file
				documentFile = serializationStorage.RootFolder.OpenFile("Package");

				// Load object from file
				baseObject = serializationStorage.LoadObject(documentFile.Stream) as BaseObject;
			}
			finally {

				// Clean up
				if (documentFile != null) {
					documentFile.Close();
				}
				if (serializationStorage != null && serializationStorage.ServiceProvider != null) {
					serializationStorage.ServiceProvider.Dispose();
				}
				if (serializationStorage != null && serializationStorage.RootFolder != null) {
					serializationStorage.RootFolder.Close();
				}
				if (storage != null) {
					storage.Close();
				}
				if (stream != null) {
					stream.Close();
				}
			}

			return baseObject;
		}

		#endregion
		#region GetDiagramPackageObject(long objectId)

		/// <summary>
		/// Returns the same BaseObject instance that the copying code passed in, so an in-process
		/// paste sees that object's current state.
		/// </summary>
		[Description("Gets the base object from an object ID read from the source data object.")]
		private static BaseObject GetDiagramPackageObject(long objectId) {

			// Get the diagram package clipping
			DiagramPackageDataObject dataObject = ClipboardObjectTable.GetClippingById(objectId) as DiagramPackageDataObject;
			if (dataObject == null) {
				return null;
			}

			return dataObject.BaseObject;
		}
		
		#endregion
		#region GetDiagramPackageObject(IDataObject dataObject)

		/// <summary>
		/// Uses the same process-ID test as the associated reader. Same-process reads use the table
		/// and object ID; others deserialize BaseObjectStreamFormat. Any exception along either
		/// path gives null.
		/// </summary>
		[Description("Gets the base object from the given data object.")]
		public static BaseObject GetDiagramPackageObject(IDataObject dataObject) {

			// Initialize
			BaseObject baseObject = null;

			try {

				// Check data object
				if (dataObject == null) {
					return null;
				}

				// Make sure its present
				if (!dataObject.GetDataPresent(ProcessIdFormat)) {
					return null;
				}

				// Check for current process
				if ((int)dataObject.GetData(ProcessIdFormat) == Process.GetCurrentProcess().Id) {

					// Get object from table
					return GetDiagramPackageObject((long)dataObject.GetData(DataObjectIdFormat));
				}

				// Load object
				baseObject = GetDiagramPackageObject((byte[])dataObject.GetData(BaseObjectStreamFormat));
			}	
			catch {
			}

			return baseObject;
		}

		#endregion
		#region GetDiagramPackageObjectType(IDataObject dataObject)

		/// <summary>
		/// The source reports the base type format as always present, so for a package -1 comes
		/// from a null or unknown object, or from an exception while reading.
		/// </summary>
		[Description("Gets the package object type ID from the given data object.")]
		public static int GetDiagramPackageObjectType(IDataObject dataObject) {

			// Initialize
			int		type = -1;

			try {

				// Check data object
				if (dataObject == null) {
					return -1;
				}

				// Make sure its present
				if (!dataObject.GetDataPresent(BaseObjectTypeFormat)) {
					return -1;
				}

				// Read type
				type = (int)dataObject.GetData(BaseObjectTypeFormat);
			}	
			catch {
			}

			return type;
		}

		#endregion
		#region GetFormats()

		[Description("Gets a string array of supported formats for the data.")]
		public string[] GetFormats() {

			// Return results
			return GetFormats(true);
		}

		#endregion
		#region GetFormats(bool autoConvert)

		/// <summary>
		/// Builds one of four lists. The associated formats are added only with an associated
		/// object, and DataObjectIdFormat is left out once the process is marked dead. The process
		/// ID and base formats are always listed.
		/// </summary>
		[Description("Gets a string array of supported formats for the data.")]
		public string[] GetFormats(bool autoConvert) {

			// Check for a linked object
			if (AssociatedBaseObject != null) {

				// Check process
				if (sourceProcessId == -1) {
					return new string[] {
						ProcessIdFormat,
						BaseObjectTypeFormat,
						BaseObjectStreamFormat,
						AssociatedBaseObjectTypeFormat,
						AssociatedBaseObjectStreamFormat
					};
				}

				// Array of formats
				return new string[] {
					ProcessIdFormat,
					DataObjectIdFormat,
					BaseObjectTypeFormat,
					BaseObjectStreamFormat,
					AssociatedBaseObjectTypeFormat,
					AssociatedBaseObjectStreamFormat
				};
			}

			// Check process
			if (sourceProcessId == -1) {
				return new string[] {
					ProcessIdFormat,
					BaseObjectTypeFormat,
					BaseObjectStreamFormat
				};
			}

			// Array of all supported formats for this object
			return new string[] {
				ProcessIdFormat,
				DataObjectIdFormat,
				BaseObjectTypeFormat,
				BaseObjectStreamFormat
			};
		}

		#endregion
		#region HasAssociatedBaseObject(IDataObject dataObject)

		/// <summary>
		/// Counts as having an associated object whenever the reported type is not -1. An
		/// associated object outside the four known classes also reports -1, so it gives false.
		/// </summary>
		[Description("Determines if the diagram package has an associated base object.")]
		public static bool HasAssociatedBaseObject(IDataObject dataObject) {
			try {

				// Verify
				if (dataObject != null) {

					// Return whether or not the object type is not -1
					return !(GetDiagramPackageAssociatedObjectType(dataObject) == -1);
				}
			}	
			catch {
			}

			return false;
		}

		#endregion
		#region IsDiagramPackage(IDataObject dataObject)

		/// <summary>
		/// Recognizes a package only by the presence of the process ID format; the other formats
		/// are not checked here.
		/// </summary>
		[Description("Determines if the given data object is a diagram package or not.")]
		public static bool IsDiagramPackage(IDataObject dataObject) {
			try {

				// Check data object
				if (dataObject != null && dataObject.GetDataPresent(ProcessIdFormat)) {
					return true;
				}
			}	
			catch {
			}

			return false;
		}

		#endregion
		#region IsFromCurrentProcess(IDataObject dataObject)

		/// <summary>
		/// False for null, a missing process ID format, an exception, or a source marked dead,
		/// whose reported ID of -1 never matches.
		/// </summary>
		[Description("Determines if the diagram package is from the current process or another application.")]
		public static bool IsFromCurrentProcess(IDataObject dataObject) {

			// Initialize
			bool	currentProcess = false;

			try {

				// Check data object
				if (dataObject == null) {
					return false;
				}

				// Make sure its present
				if (!dataObject.GetDataPresent(ProcessIdFormat)) {
					return false;
				}

				// Check process ID
				currentProcess = ((int)dataObject.GetData(ProcessIdFormat) == Process.GetCurrentProcess().Id);
			}	
			catch {
			}

			return currentProcess;
		}

		#endregion


		// IDataObject

		#region SetData(object data)

		[Description("Sets the internal data for this object.")]
		public void SetData(object data) {

			// Check data
			throw new Exception("SetData is not implemented");

		}

		#endregion
		#region SetData(string format, object data)

		/// <summary>
		/// Every SetData overload throws, so the data exposed by this object is fixed by its
		/// constructor arguments.
		/// </summary>
		[Description("Sets the internal data for this object for the given format of data.")]
		public void SetData(string format, object data) {
		
			// Check data
			throw new Exception("SetData is not implemented");
		}

		#endregion
		#region SetData(Type format, object data)

		[Description("Sets the internal data for this object for the given type of data.")]
		public void SetData(Type format, object data) {
		
			// Check data
			throw new Exception("SetData is not implemented");
		}

		#endregion
		#region SetData(string format, bool autoConvert, object data)

		[Description("Sets the internal data for this object for the given format of data.")]
		public void SetData(string format, bool autoConvert, object data) {

			// Check data
			throw new Exception("SetData is not implemented");
		}

		#endregion
		#region SetProcessDead()

		/// <summary>
		/// Sets the process ID to -1. From then on DataObjectIdFormat disappears from GetFormats
		/// and GetDataPresent, GetData returns null for it, and readers use the serialized streams
		/// instead of the table.
		/// </summary>
		[Description("Sets the source process as dead.")]
		public void SetProcessDead() {

			// Set to default id
			sourceProcessId = -1;

		}

		#endregion


		// DiagramPackageDataObject

		#region AssociatedBaseObject

		[Description("The associated base object for this object.")]
		public BaseObject AssociatedBaseObject {

			// Methods

			#region AssociatedBaseObject { get; }

			get {
				// Returns the stored reference itself; in-process pastes receive this exact
				// instance.
				return associatedBaseObject;
			}

			#endregion

		}
		#endregion
		#region BaseObject

		[Description("The base object for this object.")]
		public BaseObject BaseObject {

			// Methods

			#region BaseObject { get; }

			get {
				return baseObject;
			}

			#endregion

		}
		#endregion
	}

	#endregion

}
