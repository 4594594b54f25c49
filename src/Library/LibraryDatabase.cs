using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using IxdaLio.Serialization;
using IxdaLio.ToolBox;
using IxdaLio.ToolboxCore;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Library
{
    /// <summary>
    /// This class represents the whole library database.
    /// </summary>
    [Description("Library Database class.")]
    public sealed class LibraryDatabase : IDisposable
    {
        /// <summary>
        /// This event is raised when the library collection has been changed.
        /// </summary>
        [Description("This event is raised when the library collection has been changed.")]
        public event CollectionChangeEventHandler LibraryCollectionChanged;

        /// <summary>
        /// This event is raised when the library collection is about to be changed.
        /// </summary>
        [Description("This event is raised when the library collection is about to be changed.")]
        public event CollectionChangeEventHandler LibraryCollectionChanging;

        /// <summary>
        /// This event is raised when a library property has been changed.
        /// </summary>
        [Description("This event is raised when a library property has been changed.")]
        public event PropertyChangedEventHandler LibraryPropertyChanged;

        /// <summary>
        /// This event is raised when a library property is about to be changed.
        /// </summary>
        [Description("This event is raised when a library property is about to be changed.")]
        public event PropertyChangedEventHandler LibraryPropertyChanging;

        /// <summary>
        /// This event is raised when the template collection has been changed.
        /// </summary>
        [Description("This event is raised when the template collection has been changed.")]
        public event CollectionChangeEventHandler TemplateCollectionChanged;

        /// <summary>
        /// This event is raised when the template collection is about to be changed.
        /// </summary>
        [Description("This event is raised when the template collection is about to be changed.")]
        public event CollectionChangeEventHandler TemplateCollectionChanging;

        /// <summary>
        /// This event is raised when a template property has been changed.
        /// </summary>
        [Description("This event is raised when a template property has been changed.")]
        public event PropertyChangedEventHandler TemplatePropertyChanged;

        /// <summary>
        /// This event is raised when a template property is about to be changed.
        /// </summary>
        [Description("This event is raised when a template property is about to be changed.")]
        public event PropertyChangedEventHandler TemplatePropertyChanging;

        /// <summary>
        /// The library access for the database.
        /// </summary>
        [Description("The library access for the database.")]
        LibraryAccess access;

        /// <summary>
        /// The document storage for the library data file.
        /// </summary>
        [Description("The document storage for the library data file.")]
        DocumentStorage documentStorage;

        /// <summary>
        /// The document stream for the library database file.
        /// </summary>
        [Description("The document stream for the library database file.")]
        DocumentStream documentStream;

        /// <summary>
        /// Internal change to library GUID collection in process.
        /// </summary>
        [Description("Internal change to library GUID collection in process.")]
        bool internalLibraryChange;

        /// <summary>
        /// Internal change to template GUID collection in process.
        /// </summary>
        [Description("Internal change to template GUID collection in process.")]
        bool internalTemplateChange;

        /// <summary>
        /// The Libraries document file for the library data file.
        /// </summary>
        [Description("The Libraries document file for the library data file.")]
        DocumentFile librariesFile;

        /// <summary>
        /// The library collection.
        /// </summary>
        [Description("The library collection.")]
        LibraryObjectCollection libraryCollection;

        /// <summary>
        /// The library map of unique ID to library object instance.
        /// </summary>
        [Description("The library map of unique ID to library object instance.")]
        Hashtable libraryMap;

        /// <summary>
        /// The source filename for the original library file.
        /// </summary>
        [Description("The source filename for the original library file.")]
        string sourceFilename;

        /// <summary>
        /// The serialization storage for the library data file.
        /// </summary>
        [Description("The serialization storage for the library data file.")]
        SerializationStorage storage;

        /// <summary>
        /// The file stream for the library database file.
        /// </summary>
        [Description("The file stream for the library database file.")]
        FileStream stream;

        /// <summary>
        /// The template collection.
        /// </summary>
        [Description("The template collection.")]
        LibraryObjectCollection templateCollection;

        /// <summary>
        /// The template map of unique ID to template object instance.
        /// </summary>
        [Description("The template map of unique ID to template object instance.")]
        Hashtable templateMap;

        /// <summary>
        /// The Templates document file for the library data file.
        /// </summary>
        [Description("The Templates document file for the library data file.")]
        DocumentFile templatesFile;

        /// <summary>
        /// The filename for the temporary library file.
        /// </summary>
        [Description("The filename for the temporary library file.")]
        string temporaryFilename;

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public LibraryDatabase(string libraryFilename) : this(libraryFilename, true, LibraryAccess.Normal)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public LibraryDatabase(string libraryFilename, bool allowLibraryCreation) : this(libraryFilename, allowLibraryCreation, LibraryAccess.Normal)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public LibraryDatabase(string libraryFilename, bool allowLibraryCreation, LibraryAccess access)
        {
            // Construct the class
            templateMap = new Hashtable();

            // Save the file access
            this.access = access;

            // Check for the library file to be created or loaded
            if (!File.Exists(libraryFilename))
            {
                // Check for an unknown library with library creation disabled
                if (allowLibraryCreation == false)
                    throw new FileNotFoundException("Library database file not found");

                // Create a new library
                CreateLibraryDatabase(libraryFilename);
            }

            // Open the library database
            OpenLibraryDatabase(libraryFilename);

            // Listen for library collection change events
            libraryCollection.CollectionChanging += new CollectionChangeEventHandler(libraryCollection_CollectionChanging);
            // Change handlers are attached only after the descriptors are loaded, so reading the
            // file raises no public collection events. From here on, the handlers reject any
            // change made without the matching internal flag.
            libraryCollection.CollectionChanged += new CollectionChangeEventHandler(libraryCollection_CollectionChanged);
            templateCollection.CollectionChanging += new CollectionChangeEventHandler(templateCollection_CollectionChanging);
            templateCollection.CollectionChanged += new CollectionChangeEventHandler(templateCollection_CollectionChanged);
        }

        /// <summary>
        /// Adds a library to the library database.
        /// </summary>
        [Description("Adds a library to the library database.")]
        public void AddLibrary(Library library)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Check for the library present with the same Guid
            if (libraryCollection.Contains(library.ObjectId))
                throw new Exception("Library was already found in the library database");

            // Check for existing library with the same name and different Guid present
            int index = libraryCollection.IndexOf(library.Name);
            // A second library may not share a name with an existing one. The same-ID case is
            // already rejected above, so any name match here is a conflict.
            if (index != (-1) && libraryCollection[index].ObjectId != library.ObjectId)
                throw new Exception("A library with that name already exists in the system");

            // Add to library map
            libraryMap.Add(library.ObjectId, library);

            // Add library descriptor
            internalLibraryChange = true;
            // The map entry above is added before this call on purpose. Collection event
            // subscribers that call GetLibrary then receive this instance, rather than a storage
            // load that would return null, because the library object has not been saved yet.
            libraryCollection.Add(new LibraryObjectDescriptor(library));
            internalLibraryChange = false;

            // Hook events for library
            HookLibraryEvents(library);

            // Change library file
            SaveLibrariesFileChanges();

            // Refresh for changes on the library
            storage.RootFolder.Refresh();

            // Save library object
            storage.SaveReferenceObject(library);

            // Flush stream for current changes
            storage.RootFolder.Flush();
            // Flushes the storage structure first and then the file stream, so the descriptor list
            // and the object data reach the working file together.
            stream.Flush();
        }

        /// <summary>
        /// Adds a template to the library database.
        /// </summary>
        [Description("Adds a template to the library database.")]
        public void AddTemplate(Template template)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Check for the template present with the same Guid
            if (templateCollection.Contains(template.ObjectId))
                throw new Exception("Template was already found in the library database");

            // Check for existing template with the same name and different Guid present
            int index = templateCollection.IndexOf(template.Name);
            // Template names are unique across the whole database, not per library.
            if (index != (-1) && templateCollection[index].ObjectId != template.ObjectId)
                throw new Exception("A template with that name already exists in the system");

            // Ensure the template is marked as dirty so all parts are serialized
            Template.MakeDirtyForSerialization(template);

            // Add to template map
            templateMap.Add(template.ObjectId, template);

            // Add template descriptor
            internalTemplateChange = true;
            // As with libraries, the template is in the map before subscribers hear of the new
            // descriptor. The template folder itself is written only after this.
            templateCollection.Add(new LibraryObjectDescriptor(template));
            internalTemplateChange = false;

            // Hook events for template
            HookTemplateEvents(template);

            // Change templates file
            SaveTemplatesFileChanges();

            // Refresh for changes on the library
            storage.RootFolder.Refresh();

            // Save template object
            storage.SaveStructuredObject(template);

            // Flush stream for current changes
            storage.RootFolder.Flush();
            // Same flush order as for libraries: storage structure first, then the underlying file
            // stream.
            stream.Flush();
        }

        /// <summary>
        /// Closes the library database.
        /// </summary>
        [Description("Closes the library database.")]
        public void Close()
        {
            // Check for never opened
            if (stream == null)
                return;

            // Closes in reverse order of opening: inner document files, then storage, then the
            // document layers, then the file stream. Each field is nulled, so a second Close or
            // Dispose finds a null stream and returns at once.
            if (templatesFile != null)
                templatesFile.Close();
            templatesFile = null;

            if (librariesFile != null)
                librariesFile.Close();
            librariesFile = null;

            if (storage != null)
                storage.RootFolder.Close();
            storage = null;

            if (documentStorage != null)
                documentStorage.Close();
            documentStorage = null;

            if (documentStream != null)
                documentStream.CloseDocument();
            documentStream = null;

            if (stream != null)
                stream.Close();
            stream = null;

            // Event handlers are removed before the fields are cleared, so the collections cannot
            // call back into a closed database.
            if (libraryCollection != null)
            {
                libraryCollection.CollectionChanging -= new CollectionChangeEventHandler(libraryCollection_CollectionChanging);
                libraryCollection.CollectionChanged -= new CollectionChangeEventHandler(libraryCollection_CollectionChanged);
                libraryCollection = null;
            }

            if (templateCollection != null)
            {
                templateCollection.CollectionChanging -= new CollectionChangeEventHandler(templateCollection_CollectionChanging);
                templateCollection.CollectionChanged -= new CollectionChangeEventHandler(templateCollection_CollectionChanged);
                templateCollection = null;
            }

            // Each loaded library is unhooked before disposal. Any property events raised while it
            // is disposed therefore never reach the save handlers, whose storage is already gone.
            if (libraryMap != null)
            {
                foreach (DictionaryEntry entry in libraryMap)
                {
                    Library library = entry.Value as Library;

                    UnhookLibraryEvents(library);
                    library.Dispose();
                }
                libraryMap = null;
            }

            // Templates are unhooked before disposal for the same reason as libraries.
            if (templateMap != null)
            {
                foreach (DictionaryEntry entry in templateMap)
                {
                    Template template = entry.Value as Template;

                    UnhookTemplateEvents(template);
                    template.Dispose();
                }
                templateMap = null;
            }

            // Check for read-only mode
            if (this.access == LibraryAccess.ReadOnly)
                return;

            // Reopen source file and erase and update within the file
            FileAttributes originalAttributes = File.GetAttributes(sourceFilename);

            // Copies the temporary working file back over the original until it succeeds or the
            // user declines. The loop ends only through the break below. Any other exception type
            // leaves the loop and propagates. When the user declines, or the session is not
            // interactive, the changes are lost and the temporary file is left in the temp folder.
            for (; ; )
            {
                try
                {
                    // Overwrites the original with the working copy. Deleting the copy is best
                    // effort, so a locked temporary file does not undo a copy that has already
                    // succeeded.
                    File.Copy(temporaryFilename, sourceFilename, true);
                    try { File.Delete(temporaryFilename); }
                    catch { }
                    // Restores the attributes read before the loop. A read-only flag cleared for
                    // the retry below is set again here, so the original keeps its read-only state
                    // after it is updated.
                    File.SetAttributes(sourceFilename, originalAttributes);
                }
                catch (IOException)
                {
                    // An IOException here usually means another process holds the original open.
                    // Any answer other than No retries the copy, so the user can close the file
                    // and try again as many times as needed.
                    if (Environment.UserInteractive && MessageBox.Show("The original library is currently open.\r\n\r\nDo you wish to overwrite the original library file?\r\n\r\nIf yes, please close the library file and click 'Yes'.\r\n\r\nIf not, the changes to the libraries will be lost.", "DorneNor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
                    {
                        continue;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // This retry is offered only when the original really carries the read-only
                    // attribute and the session is interactive. An access failure for any other
                    // reason falls through to the break, and the changes are dropped.
                    if (SystemInformation.UserInteractive && ((originalAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) && (Environment.UserInteractive && MessageBox.Show("The original library is read-only.\r\n\r\nDo you wish to overwrite the read-only file?\r\n\r\nIf not, the changes to the libraries will be lost", "DorneNor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No))
                    {
                        // Clears only the read-only bit and keeps the other attributes. The copy
                        // above can then overwrite the file, and the successful pass restores the
                        // full original attribute set.
                        File.SetAttributes(sourceFilename, originalAttributes & ~FileAttributes.ReadOnly);
                        continue;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Creates a new library.
        /// </summary>
        [Description("Creates a new library.")]
        public bool CreateLibrary()
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Creation is delegated to the handler only after the read-only check, so every
            // creation path is refused on a read-only database.
            return LibraryCreationHandler.CreateLibrary(this);
        }

        /// <summary>
        /// Creates a new library with the given title.
        /// </summary>
        [Description("Creates a new library with the given title.")]
        public bool CreateLibrary(string title)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            return LibraryCreationHandler.CreateLibrary(this, title);
        }

        /// <summary>
        /// Creates a new library with the given name and title.
        /// </summary>
        [Description("Creates a new library with the given name and title.")]
        public bool CreateLibrary(string name, string title)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            return LibraryCreationHandler.CreateLibrary(this, name, title);
        }

        /// <summary>
        /// Creates an empty library database.
        /// </summary>
        [Description("Creates an empty library database.")]
        void CreateLibraryDatabase(string libraryFilename)
        {
            FileStream fileStream = null;
            DocumentStream documentStream = null;
            DocumentStorage documentStorage = null;
            SerializationStorage storage = null;
            DocumentFile librariesFile = null;
            DocumentFile templatesFile = null;

            try
            {
                // Create a new file
                fileStream = File.Create(libraryFilename);

                // Write a new document stream
                documentStream = new DocumentStream();
                // This file type string and schema are exactly what InternalOpenLibraryDatabase
                // checks. Changing either makes newly created files fail to open.
                documentStream.OpenDocumentForWriting(fileStream, "Diagramming.LibraryDatabase", DocumentDataSchema.SerializationStorage_1, DottedVersion.BuildVersion(1, 0, 0, 0), new StringDictionary());

                // Open the document storage
                documentStorage = new DocumentStorage();
                documentStorage.CreateStorage(fileStream, 128, 128);

                // Open the serialization storage
                storage = new SerializationStorage(documentStorage);
                storage.LastChanceHandler = new DomSerializationLastChance();

                // Create the libraries file
                librariesFile = storage.RootFolder.CreateFile("Libraries");
                // A zero descriptor count. The open path reads this as an Int32 and then loads
                // zero descriptors.
                new BinaryWriter(librariesFile.Stream).Write(0);	// Empty

                // Create the templates file
                templatesFile = storage.RootFolder.CreateFile("Templates");
                // The templates file starts with a zero count as well, so a new database opens
                // with empty collections.
                new BinaryWriter(templatesFile.Stream).Write(0);	// Empty
            }
            finally
            {
                // Releases whatever was created, in reverse order, even if a step failed. The
                // constructor then reopens the file through the normal path.
                if (templatesFile != null)
                    templatesFile.Close();
                if (librariesFile != null)
                    librariesFile.Close();
                if (storage != null)
                    storage.RootFolder.Close();
                if (documentStorage != null)
                    documentStorage.Close();
                if (documentStream != null)
                    documentStream.CloseDocument();
                if (fileStream != null)
                    fileStream.Close();
            }
        }

        /// <summary>
        /// Disposes of the library database cleanly.
        /// </summary>
        [Description("Disposes of the library database cleanly.")]
        public void Dispose()
        {
            this.Close();
        }

        /// <summary>
        /// Duplicates the given library to the library database.
        /// </summary>
        [Description("Duplicates the given library to the library database.")]
        public bool DuplicateLibrary(Library library)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Duplication is refused on read-only access before the handler runs.
            return LibraryDuplicateHandler.DuplicateLibrary(this, library);
        }

        /// <summary>
        /// Duplicates the given template to the given library.
        /// </summary>
        [Description("Duplicates the given template to the given library.")]
        public bool DuplicateTemplate(Library library, Template template)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            return TemplateDuplicateHandler.DuplicateTemplate(this, library, template);
        }

        /// <summary>
        /// Exports a library.
        /// </summary>
        [Description("Exports a library.")]
        public bool ExportLibrary()
        {
            // Export only reads data, so it is allowed under read-only access.
            return LibraryExportHandler.ExportLibrary(this);
        }

        /// <summary>
        /// Exports a given library.
        /// </summary>
        [Description("Exports a given library.")]
        public bool ExportLibrary(Library library)
        {
            return LibraryExportHandler.ExportLibrary(this, library);
        }

        /// <summary>
        /// Exports a given library to the given filename.
        /// </summary>
        [Description("Exports a given library to the given filename.")]
        public bool ExportLibrary(Library library, string filename)
        {
            return LibraryExportHandler.ExportLibrary(this, library, filename, true);
        }

        /// <summary>
        /// Exports a given library to the given filename.
        /// </summary>
        [Description("Exports a given library to the given filename.")]
        public bool ExportLibrary(Library library, string filename, bool showUI)
        {
            return LibraryExportHandler.ExportLibrary(this, library, filename, showUI);
        }

        /// <summary>
        /// Gets a library from the library database by the library collection index.
        /// </summary>
        [Description("Gets a library from the library database by the library collection index.")]
        public Library GetLibrary(LibraryObjectDescriptor descriptor)
        {
            // Sanity check for type support
            if (descriptor.Type != LibraryObjectType.Library)
                throw new Exception("Tried to get a library with a non-library descriptor");

            // The descriptor's type is checked first, so a template descriptor can never be
            // resolved through the library map.
            return this.GetLibrary(descriptor.ObjectId);
        }

        /// <summary>
        /// Gets a library from the library database by the library GUID.
        /// </summary>
        [Description("Gets a library from the library database by the library GUID.")]
        public Library GetLibrary(Guid libraryId)
        {
            // Check for the library not found in database
            if (!libraryCollection.Contains(libraryId))
                throw new Exception("Library was not found in the library database");

            // Check for library already read from database
            if (libraryMap.ContainsKey(libraryId))
                return libraryMap[libraryId] as Library;

            // Refresh for any changes in the library
            storage.RootFolder.Refresh();

            // Sanity check for the library having a library file in the library
            if (!storage.RootFolder.ContainsFile(libraryId.ToString()) == true)
                return null;

            // Get library object
            Library library;

            try
            {
                // Any load failure is treated as a missing library. The descriptor stays in the
                // collection, but null is returned and nothing is cached, so a later call tries
                // the load again.
                library = storage.GetObject(libraryId, SerializationMethod.Reference) as Library;
            }
            catch (Exception)
            {
                library = null;
            }

            // Sanity check for not loaded by mistake
            if (library == null)
                return null;

            // Add to library map
            libraryMap.Add(libraryId, library);

            // Hook library events
            HookLibraryEvents(library);

            // Add descriptor to collection object
            libraryCollection[libraryId].SetLibraryObject(library);

            // Done
            return library;
        }

        /// <summary>
        /// Gets a library from the library database by the library collection index.
        /// </summary>
        [Description("Gets a library from the library database by the library collection index.")]
        public Library GetLibrary(int index)
        {
            // Throws for an index out of range in the collection. It can still return null when
            // the library's data is missing or unreadable.
            return this.GetLibrary(libraryCollection[index]);
        }

        /// <summary>
        /// Gets a library from the library database by the library collection index.
        /// </summary>
        [Description("Gets a library from the library database by the library collection index.")]
        public  Library GetLibrary(string name)
        {
            // Get the index
            int index = libraryCollection.IndexOf(name);

            // Check for library not found
            if (index == -1)
                throw new Exception("Library with the given name not found in the library collection");

            // Name lookup goes through the descriptor collection, so only libraries listed in the
            // database can be found by name.
            return this.GetLibrary(index);
        }

        /// <summary>
        /// Gets the drag effect for a library package drop with the given keys and allowed effects.
        /// </summary>
        [Description("Gets the drag effect for a library package drop with the given keys and allowed effects.")]
        public DragDropEffects GetLibraryPackageDragEffect(IDataObject dataObject, DragKeyStates keys, DragDropEffects allowedEffects)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                return DragDropEffects.None;

            // Read-only access reports no allowed drop effect instead of throwing, so drag
            // feedback simply shows that a drop is refused.
            return LibraryDropHandler.GetLibraryPackageDragEffect(this, dataObject, keys, allowedEffects);
        }

        /// <summary>
        /// Gets a template from the library database by the template collection index.
        /// </summary>
        [Description("Gets a template from the library database by the template collection index.")]
        public Template GetTemplate(LibraryObjectDescriptor descriptor)
        {
            // Sanity check for type support
            if (descriptor.Type != LibraryObjectType.Template)
                throw new Exception("Tried to get a template with a non-template descriptor");

            // Rejects non-template descriptors before looking up by ID.
            return this.GetTemplate(descriptor.ObjectId);
        }

        /// <summary>
        /// Gets a template from the library database by the template GUID.
        /// </summary>
        [Description("Gets a template from the library database by the template GUID.")]
        public Template GetTemplate(Guid templateId)
        {
            // Check for the template not found in database
            if (templateCollection.Contains(templateId) == false)
                throw new Exception("Template was not found in the library database");

            // Check for template already read from database
            if (templateMap.ContainsKey(templateId))
                return templateMap[templateId] as Template;

            // Refresh for any changes in the library
            storage.RootFolder.Refresh();

            // Sanity check for the template having a template folder in the library
            if (storage.RootFolder.ContainsFolder(templateId.ToString()) == false)
                return null;

            // Get template object
            Template template;

            try
            {
                // Load an object of any format
                template = storage.GetObject(templateId, SerializationMethod.Structured) as Template;
            }
            catch
            {
                // Report error condition
                if (Environment.UserInteractive)
                    MessageBox.Show("The template with the ID of '" + templateId.ToString() + "' seems to be corrupted in the library.\r\n\r\nIt will be excluded from the system.", "DorneNor", MessageBoxButtons.OK, MessageBoxIcon.Error);

                // A template that fails to load is reported once per attempt and returned as null.
                // Its descriptor stays listed, so a later call repeats the attempt and the
                // message.
                template = null;
            }

            // Sanity check for not loaded by mistake
            if (template == null)
                return null;

            // Add to template map
            templateMap.Add(templateId, template);

            // Hook template events
            HookTemplateEvents(template);

            // Add descriptor to collection object
            templateCollection[templateId].SetTemplateObject(template);

            // Done
            return template;
        }

        /// <summary>
        /// Gets a template from the library database by the template collection index.
        /// </summary>
        [Description("Gets a template from the library database by the template collection index.")]
        public Template GetTemplate(int index)
        {
            // The index is a position in the template descriptor collection. Null is returned when
            // the template data cannot be loaded.
            return this.GetTemplate(templateCollection[index]);
        }

        /// <summary>
        /// Gets a template from the template database by the template collection index.
        /// </summary>
        [Description("Gets a template from the template database by the template collection index.")]
        public Template GetTemplate(string name)
        {
            // Get the index
            int index = templateCollection.IndexOf(name);

            // Check for template not found
            if (index == -1)
                throw new Exception("Template with the given name not found in the template collection");

            // Resolves the name to a collection index first. An unknown name throws instead of
            // returning null.
            return this.GetTemplate(index);
        }

        /// <summary>
        /// Gets the drag effect for a template package drop with the given keys and allowed effects.
        /// </summary>
        [Description("Gets the drag effect for a template package drop with the given keys and allowed effects.")]
        public DragDropEffects GetTemplatePackageDragEffect(Library library, IDataObject dataObject, DragKeyStates keys, DragDropEffects allowedEffects)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                return DragDropEffects.None;

            // Read-only access also reports no effect for template drops.
            return TemplateDropHandler.GetTemplatePackageDragEffect(this, library, dataObject, keys, allowedEffects);
        }

        /// <summary>
        /// Handles a library package drop.
        /// </summary>
        [Description("Handles a library package drop.")]
        public bool HandleLibraryPackageDrop(IDataObject dataObject, DragDropEffects dropEffect)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Performing the drop is a modification, so it throws under read-only access, unlike
            // the drag-effect query.
            return LibraryDropHandler.HandleLibraryPackageDrop(this, dataObject, dropEffect);
        }

        /// <summary>
        /// Handles a library package paste.
        /// </summary>
        [Description("Handles a library package paste.")]
        public bool HandleLibraryPackagePaste(IDataObject dataObject)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Pasting is refused under read-only access before the handler is reached.
            return LibraryPasteHandler.HandleLibraryPackagePaste(this, dataObject);
        }

        /// <summary>
        /// Handles a template package drop.
        /// </summary>
        [Description("Handles a template package drop.")]
        public bool HandleTemplatePackageDrop(Library library, IDataObject dataObject, DragDropEffects dropEffect)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            return TemplateDropHandler.HandleTemplatePackageDrop(this, library, dataObject, dropEffect);
        }

        /// <summary>
        /// Handles a template package paste.
        /// </summary>
        [Description("Handles a template package paste.")]
        public bool HandleTemplatePackagePaste(Library library, IDataObject dataObject)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            return TemplatePasteHandler.HandleTemplatePackagePaste(this, library, dataObject);
        }

        /// <summary>
        /// Hooks to the library events for the given library.
        /// </summary>
        [Description("Hooks to the library events for the given library.")]
        void HookLibraryEvents(Library library)
        {
            // Every loaded or added library is hooked once. Each hook must be matched by
            // UnhookLibraryEvents before the library is dropped or disposed.
            library.PropertyChanging += new PropertyChangedEventHandler(library_PropertyChanging);
            library.PropertyChanged += new PropertyChangedEventHandler(library_PropertyChanged);
        }

        /// <summary>
        /// Hooks to the template events for the given template.
        /// </summary>
        [Description("Hooks to the template events for the given template.")]
        void HookTemplateEvents(Template template)
        {
            // Template hooks are paired with UnhookTemplateEvents in RemoveTemplate and in Close.
            template.PropertyChanging += new PropertyChangedEventHandler(template_PropertyChanging);
            template.PropertyChanged += new PropertyChangedEventHandler(template_PropertyChanged);
        }

        /// <summary>
        /// Imports an exported library.
        /// </summary>
        [Description("Imports an exported library.")]
        public bool ImportLibrary()
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Import adds libraries, so it is refused on read-only access.
            return LibraryImportHandler.ImportLibrary(this);
        }

        /// <summary>
        /// Imports an exported library.
        /// </summary>
        [Description("Imports an exported library.")]
        public bool ImportLibrary(string filename)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            return LibraryImportHandler.ImportLibrary(this, filename, true);
        }

        /// <summary>
        /// Imports an exported library.
        /// </summary>
        [Description("Imports an exported library.")]
        public bool ImportLibrary(string filename, bool showUI)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            return LibraryImportHandler.ImportLibrary(this, filename, showUI);
        }

        /// <summary>
        /// Does the work of opening the library database file.
        /// </summary>
        [Description("Does the work of opening the library database file.")]
        void InternalOpenLibraryDatabase(string libraryFilename)
        {
            // Open the file under the given access level
            stream = File.Open(libraryFilename, FileMode.Open, access == LibraryAccess.ReadOnly ? FileAccess.Read : FileAccess.ReadWrite, FileShare.Read);

            // Open the document stream
            documentStream = new DocumentStream();
            documentStream.OpenDocumentForReading(stream);

            // Sanity check file type
            if (documentStream.IsRawFile == true)
                throw new Exception("Invalid file format for library database");

            // Sanity check file format
            if (documentStream.Header.FileType != "Diagramming.LibraryDatabase")
                throw new Exception("File is not a library database file");

            // Check data schema for version supported
            if (!(documentStream.Header.DataSchema == DocumentDataSchema.SerializationStorage_1))
                throw new Exception("Failed to load file, unsupported document data schema");

            // Open the document storage
            documentStorage = new DocumentStorage();
            documentStorage.OpenStorage(stream);

            // Open the document storage
            storage = new SerializationStorage(documentStorage);
            storage.LastChanceHandler = new DomSerializationLastChance();
            // Assembly lookup for stored objects also searches the folder of the original library
            // file. It does not search the temp folder, which is why the source filename is
            // recorded before the working copy is opened.
            storage.PrivateAssemblyLocations.Add(Path.GetDirectoryName(this.LibraryFilename));

            // Open the libraries file
            librariesFile = storage.RootFolder.OpenFile("Libraries");

            // Load the library descriptors
            int libraryCount = new BinaryReader(this.librariesFile.Stream).ReadInt32();

            // Marks the load as internal, so the guarded collection accepts the descriptors read
            // from the file.
            internalLibraryChange = true;

            // Reads exactly the stored count. A zero written at creation yields an empty
            // collection.
            for (int i = 0; i < libraryCount; i++)
            {
                // Load a library descriptor
                libraryCollection.Add(storage.LoadObject(this.librariesFile.Stream) as LibraryObjectDescriptor);
            }

            internalLibraryChange = false;

            // Open the templates file
            templatesFile = storage.RootFolder.OpenFile("Templates");

            // Load the template descriptor count
            int templateCount = new BinaryReader(this.templatesFile.Stream).ReadInt32();

            internalTemplateChange = true;

            // Reads the stored number of template descriptors in the order they were saved.
            for (int i = 0; i < templateCount; i++)
            {
                // Load a template descriptor
                templateCollection.Add(storage.LoadObject(this.templatesFile.Stream) as LibraryObjectDescriptor);
            }

            internalTemplateChange = false;
        }

        /// <summary>
        /// Handles the PropertyChanged event for the libraries.
        /// </summary>
        [Description("Handles the PropertyChanged event for the libraries.")]
        void library_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Check for the library present
            if (libraryCollection.Contains((sender as Library).ObjectId))
            {
                // Set the library object
                libraryCollection[(sender as Library).ObjectId].SetLibraryObject(sender as Library);

                // Save library descriptor for changes in the object
                SaveLibrariesFileChanges();
            }

            // Save library object
            storage.RootFolder.Refresh();
            // The library object is saved even if its descriptor is no longer listed. The
            // descriptor list is rewritten only when the library is still present.
            storage.SaveReferenceObject(sender as Library);
            storage.RootFolder.Flush();
            stream.Flush();

            // Raise PropertyChanged for the library
            RaiseLibraryPropertyChanged(sender, e.PropertyName);
        }

        /// <summary>
        /// Handles the PropertyChanging event for the libraries.
        /// </summary>
        [Description("Handles the PropertyChanging event for the libraries.")]
        void library_PropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Check for attempting to change name
            if (e.PropertyName == "Name" && sender is Library)
            {
                // Check for existing library with the same name and different Guid present
                Library library = sender as Library;
                // PendingName holds the proposed name before it is applied. Throwing here vetoes
                // the rename, and the Changing event below is then never raised.
                int index = libraryCollection.IndexOf(library.PendingName);
                if (index != (-1) && libraryCollection[index].ObjectId != library.ObjectId)
                    throw new Exception("A library with that name already exists in the system");
            }

            // Raise PropertyChanging for the library
            RaiseLibraryPropertyChanging(sender, e.PropertyName);
        }

        /// <summary>
        /// Handles the CollectionChanged event for the library collection.
        /// </summary>
        [Description("Handles the CollectionChanged event for the library collection.")]
        void libraryCollection_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            // Changes are permitted only while this class sets the flag around its own Add or
            // Remove. A caller editing the publicly exposed LibraryObjects collection gets an
            // exception instead of an unsaved change.
            if (!internalLibraryChange)
                throw new Exception("Library collection changed by external source");

            // Raise CollectionChanged for the library collection
            RaiseLibraryCollectionChanged(e.Element, e.Action);
        }

        /// <summary>
        /// Handles the CollectionChanging event for the library collection.
        /// </summary>
        [Description("Handles the CollectionChanging event for the library collection.")]
        void libraryCollection_CollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            // The same guard applies before the change. It vetoes outside edits before they reach
            // the collection.
            if (!internalLibraryChange)
                throw new Exception("Library collection changed by external source");

            // Raise CollectionChanging for the library collection
            RaiseLibraryCollectionChanging(e.Element, e.Action);
        }

        /// <summary>
        /// Loads the requested template parts from the library database.
        /// </summary>
        [Description("Loads the requested template parts from the library database.")]
        public bool LoadTemplateParts(Template template, int parts)
        {
            // Check for the template not found in database
            if (templateCollection.Contains(template.ObjectId) == false)
                throw new Exception("Template was not found in the library database");

            // Refresh for any changes in the library
            storage.RootFolder.Refresh();

            // Sanity check for the template having a template folder in the library
            if (storage.RootFolder.ContainsFolder(template.ObjectId.ToString()) == false)
                return false;

            // Load failures are reported as false, without a message. The template keeps whatever
            // parts it already held.
            try
            {
                storage.LoadObjectParts(template, parts);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the library database system.
        /// </summary>
        [Description("Opens the library database system.")]
        void OpenLibraryDatabase(string libraryFilename)
        {
            // Create the library collection
            libraryCollection = new LibraryObjectCollection();
            libraryMap = new Hashtable();

            // Create the template collection
            templateCollection = new LibraryObjectCollection();
            templateMap = new Hashtable();

            // Read-only access opens the original file in place. Every other access mode works on
            // a temporary copy, which Close writes back over the original.
            if (this.access == LibraryAccess.ReadOnly)
            {
                // Check for problem reading the file
                try
                {
                    // Open the library database
                    sourceFilename = libraryFilename;
                    InternalOpenLibraryDatabase(libraryFilename);
                }
                catch (IOException exception)
                {
                    // Report problem condition
                    if (Environment.UserInteractive)
                        MessageBox.Show("The library file is currently open.\r\n\r\nThe library file must not be open when starting the application.", "DorneNor", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // Return failure to initialize library
                    Close();

                    // Rethrow
                    throw exception;
                }
                catch (Exception exception)
                {
                    // Return failure to initialize library
                    Close();

                    // Rethrow
                    throw exception;
                }
            }
            else
            {
                // Cleanup stray files
                foreach (string filename in Directory.GetFiles(Path.GetDirectoryName(libraryFilename), "deleteMe_*"))
                {
                    // Removes leftover deleteMe_* files from the library's own folder. Files that
                    // are still locked are skipped silently, and the cleanup is tried again on the
                    // next open.
                    try { File.Delete(filename); }
                    catch { }
                }

                // Check for problem reading the file
                try
                {
                    // Find the next available temporary filename
                    string path = Path.GetTempPath();
                    // Picks the first free name from LibTemp.0 to LibTemp.31999 in the user's temp
                    // folder. For example, with LibTemp.0 and LibTemp.1 present, LibTemp.2 is
                    // used. If every name is taken, the last candidate is kept, and the copy below
                    // fails with an IOException because it does not overwrite.
                    for (int i = 0; i < 32000; i++)
                    {
                        // Try to make a library filename
                        temporaryFilename = Path.Combine(path, String.Format("LibTemp.{0}", i));

                        // Check for unused file
                        if (!File.Exists(temporaryFilename))
                            break;
                    }

                    // Remember the original filename
                    sourceFilename = libraryFilename;

                    // Make a copy of the original source file
                    File.Copy(sourceFilename, temporaryFilename, false);

                    // Reset readonly flag on copy
                    File.SetAttributes(temporaryFilename, File.GetAttributes(temporaryFilename) & ~FileAttributes.ReadOnly);

                    // Open the library database on the temporary file
                    InternalOpenLibraryDatabase(temporaryFilename);
                }
                catch (IOException exception)
                {
                    // Report problem condition
                    if (Environment.UserInteractive)
                        MessageBox.Show("The library file is currently open.\r\n\r\nThe library file must not be open when starting the application.", "DorneNor", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // Return failure to initialize library
                    Close();

                    // Rethrow
                    throw exception;
                }
                catch (Exception exception)
                {
                    // Return failure to initialize library
                    Close();

                    // Rethrow
                    throw exception;
                }
            }
        }

        /// <summary>
        /// Raises the LibraryCollectionChanged event.
        /// </summary>
        [Description("Raises the LibraryCollectionChanged event.")]
        void RaiseLibraryCollectionChanged(object element, CollectionChangeAction action)
        {
            // Collection events report this database as the sender. Property events below report
            // the library or template itself.
            if (LibraryCollectionChanged != null)
            {
                // Raise the LibraryCollectionChanged event
                CollectionChangeEventArgs args = new CollectionChangeEventArgs(action, element);
                LibraryCollectionChanged(this, args);
            }
        }

        /// <summary>
        /// Raises the LibraryCollectionChanging event.
        /// </summary>
        [Description("Raises the LibraryCollectionChanging event.")]
        void RaiseLibraryCollectionChanging(object element, CollectionChangeAction action)
        {
            if (LibraryCollectionChanging != null)
            {
                // Raise the LibraryCollectionChanging event
                CollectionChangeEventArgs args = new CollectionChangeEventArgs(action, element);
                LibraryCollectionChanging(this, args);
            }
        }

        /// <summary>
        /// Raises the LibraryPropertyChanged event.
        /// </summary>
        [Description("Raises the LibraryPropertyChanged event.")]
        void RaiseLibraryPropertyChanged(object library, string propertyName)
        {
            if (LibraryPropertyChanged != null)
            {
                // Raise the LibraryPropertyChanged event
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                // The sender is the changed library, not the database, so listeners can act on the
                // object directly.
                LibraryPropertyChanged(library, args);
            }
        }

        /// <summary>
        /// Raises the LibraryPropertyChanging event.
        /// </summary>
        [Description("Raises the LibraryPropertyChanging event.")]
        void RaiseLibraryPropertyChanging(object library, string propertyName)
        {
            if (LibraryPropertyChanging != null)
            {
                // Raise the LibraryPropertyChanging event
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                LibraryPropertyChanging(library, args);
            }
        }

        /// <summary>
        /// Raises the TemplateCollectionChanged event.
        /// </summary>
        [Description("Raises the TemplateCollectionChanged event.")]
        void RaiseTemplateCollectionChanged(object element, CollectionChangeAction action)
        {
            if (TemplateCollectionChanged != null)
            {
                // Raise the TemplateCollectionChanged event
                CollectionChangeEventArgs args = new CollectionChangeEventArgs(action, element);
                TemplateCollectionChanged(this, args);
            }
        }

        /// <summary>
        /// Raises the TemplateCollectionChanging event.
        /// </summary>
        [Description("Raises the TemplateCollectionChanging event.")]
        void RaiseTemplateCollectionChanging(object element, CollectionChangeAction action)
        {
            if (TemplateCollectionChanging != null)
            {
                // Raise the TemplateCollectionChanging event
                CollectionChangeEventArgs args = new CollectionChangeEventArgs(action, element);
                TemplateCollectionChanging(this, args);
            }
        }

        /// <summary>
        /// Raises the TemplatePropertyChanged event.
        /// </summary>
        [Description("Raises the TemplatePropertyChanged event.")]
        void RaiseTemplatePropertyChanged(object template, string propertyName)
        {
            if (TemplatePropertyChanged != null)
            {
                // Raise the TemplatePropertyChanged event
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                // The sender is the changed template, not the database.
                TemplatePropertyChanged(template, args);
            }
        }

        /// <summary>
        /// Raises the TemplatePropertyChanging event.
        /// </summary>
        [Description("Raises the TemplatePropertyChanging event.")]
        void RaiseTemplatePropertyChanging(object template, string propertyName)
        {
            if (TemplatePropertyChanging != null)
            {
                // Raise the TemplatePropertyChanging event
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                TemplatePropertyChanging(template, args);
            }
        }

        /// <summary>
        /// Removes a library from the library database.
        /// </summary>
        [Description("Removes a library from the library database.")]
        public void RemoveLibrary(Library library)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Check for the library not found in database
            if (!libraryCollection.Contains(library.ObjectId))
                throw new Exception("Library was not found in the library database");

            // Remove library descriptor
            internalLibraryChange = true;
            // The descriptor is removed before the map entry and the stored file. Collection event
            // subscribers therefore no longer see the library listed while its data still exists.
            libraryCollection.Remove(library.ObjectId);
            internalLibraryChange = false;

            // Remove from library map
            if (libraryMap.ContainsKey(library.ObjectId))
                libraryMap.Remove(library.ObjectId);

            // Unhook events for library
            UnhookLibraryEvents(library);

            // Change library file
            SaveLibrariesFileChanges();

            // Refresh for changes on the library
            storage.RootFolder.Refresh();

            // Check for object stored in library
            if (storage.RootFolder.ContainsFile(library.ObjectId.ToString()) == true)
            {
                // Remove library file
                storage.RootFolder.RemoveFile(library.ObjectId.ToString());
            }

            // Flush stream for current changes
            storage.RootFolder.Flush();
            stream.Flush();
        }

        /// <summary>
        /// Removes a library from the library database.
        /// </summary>
        [Description("Removes a library from the library database.")]
        public void RemoveLibraryById(Guid libraryId)
        {
            // Get library by ID
            Library library = GetLibrary(libraryId);

            // Remove the library if it was found
            if (library != null)
            {
                // RemoveLibrary unhooks the events first, so disposing afterwards cannot trigger a
                // save. GetLibrary throws for an ID that is not listed, and returns null when the
                // data cannot be loaded, in which case nothing is removed.
                RemoveLibrary(library);
                library.Dispose();
            }
        }

        /// <summary>
        /// Removes a template from the library database.
        /// </summary>
        [Description("Removes a template from the library database.")]
        public void RemoveTemplate(Template template)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Check for the template not found in database
            if (!templateCollection.Contains(template.ObjectId))
                throw new Exception("Template was not found in the library database");

            // Remove template descriptor
            internalTemplateChange = true;
            templateCollection.Remove(template.ObjectId);
            internalTemplateChange = false;

            // Remove from template map
            if (templateMap.ContainsKey(template.ObjectId))
                templateMap.Remove(template.ObjectId);

            // Unhook events for template
            UnhookTemplateEvents(template);

            // Change templates file
            templatesFile.Stream.Position = 0;
            // The layout is an Int32 count followed by that many serialized descriptors. For
            // example, three templates write 3 and then three descriptors from position 0.
            new BinaryWriter(templatesFile.Stream).Write(templateCollection.Count);
            foreach (LibraryObjectDescriptor descriptor in templateCollection)
                storage.SaveObject(templatesFile.Stream, descriptor);
            templatesFile.Flush();

            // Refresh for changes on the library
            storage.RootFolder.Refresh();

            // Check for object stored in library
            if (storage.RootFolder.ContainsFolder(template.ObjectId.ToString()) == true)
            {
                // Remove the template folder
                storage.RootFolder.RemoveFolder(template.ObjectId.ToString());
            }

            // Flush stream for current changes
            storage.RootFolder.Flush();
            stream.Flush();
        }

        /// <summary>
        /// Removes a template from the library database.
        /// </summary>
        [Description("Removes a template from the library database.")]
        public void RemoveTemplateById(Guid templateId)
        {
            // Get template
            Template template = GetTemplate(templateId);

            // Remove the template if it was found
            if (template != null)
            {
                // The template is removed and unhooked before it is disposed. An ID whose data
                // cannot be loaded leaves its descriptor in place.
                RemoveTemplate(template);
                template.Dispose();
            }
        }

        /// <summary>
        /// Saves changes to the Libraries file.
        /// </summary>
        [Description("Saves changes to the Libraries file.")]
        void SaveLibrariesFileChanges()
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Save to the libraries file
            librariesFile.Stream.Position = 0;
            // Rewrites the whole descriptor list from the start each time: the count first, then
            // each descriptor in collection order. Opening reads it back in that same order.
            new BinaryWriter(librariesFile.Stream).Write(libraryCollection.Count);
            foreach (LibraryObjectDescriptor descriptor in libraryCollection)
                storage.SaveObject(librariesFile.Stream, descriptor);
            librariesFile.Flush();
        }

        /// <summary>
        /// Saves changes to the Templates file.
        /// </summary>
        [Description("Saves changes to the Templates file.")]
        void SaveTemplatesFileChanges()
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Uses the same count-then-descriptors layout as the libraries file. Position is reset
            // so the list replaces the old one rather than being appended.
            templatesFile.Stream.Position = 0;
            new BinaryWriter(templatesFile.Stream).Write(templateCollection.Count);
            foreach (LibraryObjectDescriptor descriptor in templateCollection)
                storage.SaveObject(templatesFile.Stream, descriptor);
            templatesFile.Flush();
        }

        /// <summary>
        /// Handles the PropertyChanged event for the templates.
        /// </summary>
        [Description("Handles the PropertyChanged event for the templates.")]
        void template_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Check not in batch editing
            if (!(sender as Template).BatchEditInProgress)
            {
                // Check for the template present
                if (templateCollection.Contains((sender as Template).ObjectId))
                {
                    // Set the template object
                    templateCollection[(sender as Template).ObjectId].SetTemplateObject(sender as Template);

                    // Save template descriptor for changes in the object
                    SaveTemplatesFileChanges();
                }

                // Save template object
                storage.RootFolder.Refresh();
                // Skipped entirely while a batch edit is in progress. The Changed event below is
                // still raised, so listeners see each change while storage is written only on a
                // change outside the batch.
                storage.SaveStructuredObject(sender as Template);
                storage.RootFolder.Flush();
                stream.Flush();
            }

            // Raise PropertyChanged for the template
            RaiseTemplatePropertyChanged(sender, e.PropertyName);
        }

        /// <summary>
        /// Handles the PropertyChanging event for the templates.
        /// </summary>
        [Description("Handles the PropertyChanging event for the templates.")]
        void template_PropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            // Sanity check
            if (this.access == LibraryAccess.ReadOnly)
                throw new Exception("Tried to modify a read-only access library database");

            // Check for attempting to change name
            if (e.PropertyName == "Name" && sender is Template)
            {
                // Check for existing template with the same name and different Guid present
                Template template = sender as Template;
                // Templates use the same veto: a proposed name already held by a different
                // template throws before the change takes effect.
                int index = templateCollection.IndexOf(template.PendingName);
                if (index != (-1) && templateCollection[index].ObjectId != template.ObjectId)
                    throw new Exception("A template with that name already exists in the system");
            }

            // Raise PropertyChanging for the template
            RaiseTemplatePropertyChanging(sender, e.PropertyName);
        }

        /// <summary>
        /// Handles the CollectionChanged event for the template GUID collection.
        /// </summary>
        [Description("Handles the CollectionChanged event for the template GUID collection.")]
        void templateCollection_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            // Template descriptors follow the same rule as the library collection. Only changes
            // wrapped in the internal flag are allowed.
            if (!internalTemplateChange)
                throw new Exception("Template GUID collection changed by external source");

            // Raise CollectionChanged for the template collection
            RaiseTemplateCollectionChanged(e.Element, e.Action);
        }

        /// <summary>
        /// Handles the CollectionChanging event for the template GUID collection.
        /// </summary>
        [Description("Handles the CollectionChanging event for the template GUID collection.")]
        void templateCollection_CollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            // Vetoes outside edits to the template descriptors before they are applied.
            if (!internalTemplateChange)
                throw new Exception("Template GUID collection changed by external source");

            // Raise CollectionChanging for the template collection
            RaiseTemplateCollectionChanging(e.Element, e.Action);
        }

        /// <summary>
        /// Unhooks from the library events for the given library.
        /// </summary>
        [Description("Hooks from the library events for the given library.")]
        void UnhookLibraryEvents(Library library)
        {
            // Detaches both handlers. After this, property changes on the library are neither
            // saved nor forwarded.
            library.PropertyChanging -= new PropertyChangedEventHandler(library_PropertyChanging);
            library.PropertyChanged -= new PropertyChangedEventHandler(library_PropertyChanged);
        }

        /// <summary>
        /// Unhooks from the template events for the given template.
        /// </summary>
        [Description("Hooks from the template events for the given template.")]
        void UnhookTemplateEvents(Template template)
        {
            // Detaches template handlers, so changes are no longer saved or forwarded.
            template.PropertyChanging -= new PropertyChangedEventHandler(template_PropertyChanging);
            template.PropertyChanged -= new PropertyChangedEventHandler(template_PropertyChanged);
        }

        /// <summary>
        /// The library filename for the library file.
        /// </summary>
        [Description("The library filename for the library file.")]
        public string LibraryFilename
        {
            // Holds the original file path, not the temporary working copy.
            get { return this.sourceFilename; }
        }

        /// <summary>
        /// The collection of library unique ID's for the libraries in the system.
        /// </summary>
        [Description("The collection of library unique ID's for the libraries in the system.")]
        public LibraryObjectCollection LibraryObjects
        {
            // Exposed for reading. Adding to or removing from this collection outside the database
            // throws.
            get { return this.libraryCollection; }
        }

        /// <summary>
        /// The collection of template unique ID's for the templates in the system.
        /// </summary>
        [Description("The collection of template unique ID's for the templates in the system.")]
        public LibraryObjectCollection TemplateObjects
        {
            // Exposed for reading. Direct edits to this collection are rejected by the change
            // handlers.
            get { return this.templateCollection; }
        }
    }
}
