/*
 * Writes a library, its chosen templates and the assemblies those templates depend on into a
 * single .libexport file. The three ExportLibrary overloads form a chain: the first asks which
 * library to export, the second asks for a file name, and the third gathers templates and
 * dependency assemblies, optionally through selector dialogs, and writes the file. Inside the
 * file, a document storage holds an ExportInfo stream that records everything in a fixed order,
 * plus one folder per packed assembly holding its module files. PackAssembly and PackFile add the
 * assembly records and raw module bytes during that write.
 */
namespace IxdaLio.DrariRix.Library
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;

    using IxdaLio.Serialization;
    using IxdaLio.Utility;

    [System.ComponentModel.Description("Library Export Handler class.")]
    internal class LibraryExportHandler
    {
        [System.ComponentModel.Description("Constructor.")]
        LibraryExportHandler()
        {
        }

        [System.ComponentModel.Description("Exports a library.")]
        internal static bool ExportLibrary(LibraryDatabase database)
        {
            // An empty database is reported as a Warning before any dialog is shown. A cancelled
            // library selector returns false.
            if (database.LibraryObjects.Count == 0)
                throw new LibraryExportException(LibraryExportSeverityType.Warning, "There are no libraries in the system to export");

            LibraryExportLibrarySelector selector = new LibraryExportLibrarySelector(database);
            if (selector.ShowDialog() != DialogResult.OK)
                return false;

            Library library = database.GetLibrary(selector.SelectedLibrary);
            // A library with no templates is likewise rejected with a Warning.
            if (library.Templates.Count == 0)
                throw new LibraryExportException(LibraryExportSeverityType.Warning, "This library has no templates to export");

            return ExportLibrary(database, library);
        }

        [System.ComponentModel.Description("Exports a given library.")]
        internal static bool ExportLibrary(LibraryDatabase database, Library library)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = "libexport";
            // Suggests the library name with the .libexport extension. A cancelled save dialog
            // returns false and writes nothing.
            saveFileDialog.FileName = library.Name + ".libexport";
            saveFileDialog.Filter = "Library Export Files (*.libexport)|*.libexport|All Files (*.*)|*.*";
            saveFileDialog.Title = "Export Library...";
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return false;

            return ExportLibrary(database, library, saveFileDialog.FileName, true);
        }

        [System.ComponentModel.Description("Exports a given library to the given filename.")]
        internal static bool ExportLibrary(LibraryDatabase database, Library library, string filename, bool showUI)
        {
            LibraryObjectCollection templatesToExport = null;
            // With showUI, the user picks the templates, and an empty pick is an Error. Without
            // it, each database template descriptor whose ObjectId the library lists is exported.
            // An empty result is not rejected in that case, and a count of zero is written.
            if (showUI)
            {
                LibraryExportTemplateSelector templateSelector = new LibraryExportTemplateSelector(database, library);
                if (templateSelector.ShowDialog() != DialogResult.OK)
                    return false;

                templatesToExport = templateSelector.SelectedTemplates;
                if (templatesToExport.Count == 0)
                    throw new LibraryExportException(LibraryExportSeverityType.Error, "Failed to export the library, no templates to export");
            }
            else
            {
                templatesToExport = new LibraryObjectCollection();
                foreach (LibraryObjectDescriptor descriptor in database.TemplateObjects)
                {
                    if (library.Templates.Contains(descriptor.ObjectId))
                        templatesToExport.Add(descriptor);
                }
            }

            // Merges every template's dependency paths from BuildDependencyTree(false) into one
            // list without repeats, so an assembly shared by two templates is packed once.
            ArrayList dependentAssemblyNames = new ArrayList();
            foreach (LibraryObjectDescriptor descriptor in templatesToExport)
            {
                Template template = database.GetTemplate(descriptor);
                foreach (string dependentAssemblyName in template.BuildDependencyTree(false))
                {
                    if (!dependentAssemblyNames.Contains(dependentAssemblyName))
                        dependentAssemblyNames.Add(dependentAssemblyName);
                }
            }

            // The assembly selector appears only when there is at least one dependency and UI is
            // allowed. Cancelling it aborts the export before the file is created.
            if (dependentAssemblyNames.Count != 0 & showUI)
            {
                LibraryExportAssemblySelector assemblySelector = new LibraryExportAssemblySelector(dependentAssemblyNames);
                if (assemblySelector.ShowDialog() != DialogResult.OK)
                    return false;

                dependentAssemblyNames = assemblySelector.SelectedAssemblyNames;
            }
            else
            {
                // Without the selector the paths are turned into AssemblyName objects here, as the
                // selector does, because the packing loop below takes AssemblyName entries.
                for (int index = 0; index < dependentAssemblyNames.Count; index++)
                    dependentAssemblyNames[index] = new AssemblyName { CodeBase = (string)dependentAssemblyNames[index] };
            }

            FileStream stream = null;
            DocumentStream docStream = null;
            DocumentStorage docStorage = null;
            SerializationStorage serStorage = null;
            DocumentFile exportInfoFile = null;
            // Stays true until the last write succeeds. An exception anywhere in the try block
            // therefore leaves the finally block to delete the partly written file.
            bool deleteFile = true;
            try
            {
                stream = File.Open(filename, FileMode.Create, FileAccess.ReadWrite);
                StringDictionary options = new StringDictionary();
                docStream = new DocumentStream();
                // The same FileStream is passed to both the document stream and the storage
                // created next.
                docStream.OpenDocumentForWriting(stream, "Diagramming.LibraryExport", DocumentDataSchema.Compact, 
                    DottedVersion.BuildVersion(1, 0, 0, 0), options);

                docStorage = new DocumentStorage();
                docStorage.CreateStorage(stream, 256, 128);
                serStorage = new SerializationStorage(docStorage);
                serStorage.LastChanceHandler = new DomSerializationLastChance();
                serStorage.ServiceProvider = new DomSerializationServiceProvider(serStorage, serStorage.RootFolder);
                // ExportInfo holds, in this order: the tag string, the serialized library clone,
                // the assembly count with one PackAssembly record per assembly, then the template
                // count and each serialized template. Anything reading the package must consume it
                // in the same order.
                exportInfoFile = serStorage.RootFolder.CreateFile("ExportInfo");
                BinaryWriter exportInfoWriter = new BinaryWriter(exportInfoFile.Stream);
                exportInfoWriter.Write("Diagramming.LibraryExport");

                // The clone is what gets serialized and then disposed by the using block, so the
                // database's own Library instance is never the one disposed.
                Library clonedLibrary = library.Clone() as Library;
                using (clonedLibrary)
                {
                    serStorage.SaveObject(exportInfoFile.Stream, clonedLibrary);
                }

                exportInfoWriter.Write(dependentAssemblyNames.Count);
                foreach (AssemblyName assemblyName in dependentAssemblyNames)
                {
                    PackAssembly(serStorage, exportInfoFile, assemblyName);
                }

                exportInfoWriter.Write(templatesToExport.Count);
                foreach (LibraryObjectDescriptor descriptor in templatesToExport)
                {
                    // Each template is saved from its SerializationClone, which the using block
                    // disposes after writing.
                    Template clonedTemplate = database.GetTemplate(descriptor).SerializationClone();
                    using (clonedTemplate)
                    {
                        serStorage.SaveObject(exportInfoFile.Stream, clonedTemplate);
                    }
                }
                deleteFile = false;
            }
            finally
            {
                // Cleanup runs innermost first: the ExportInfo file, the service provider, the
                // root folder, the storage, the document, and then the FileStream. The file is
                // deleted last, after its stream is closed.
                if (exportInfoFile != null)
                    exportInfoFile.Close();
                if (serStorage != null && serStorage.ServiceProvider != null)
                    ((IDisposable)serStorage.ServiceProvider).Dispose();
                if (serStorage != null && serStorage.RootFolder != null)
                    serStorage.RootFolder.Close();
                if (docStorage != null)
                    docStorage.Close();
                if (docStream != null)
                    docStream.CloseDocument();
                if (stream != null)
                    stream.Close();
                if (File.Exists(filename) & deleteFile)
                    File.Delete(filename);
            }
            return true;
        }

        [System.ComponentModel.Description("Packs a template into a stream using the given binary writer.")]
        private static void PackAssembly(SerializationStorage storage, DocumentFile exportInfoFile,
            AssemblyName assemblyName)
        {
            //open up the assembly
            Assembly assembly = AssemblyLoader.Load(assemblyName);
            // A new BinaryWriter is attached to the shared ExportInfo stream. It is not disposed,
            // because disposing a BinaryWriter closes the stream that later writes still use.
            BinaryWriter writer = new BinaryWriter(exportInfoFile.Stream);
            // The record holds the assembly's file name, the module count, and then each module
            // name. The module bytes go into a storage folder named after that same file name.
            string fileName = new FileInfo(assembly.Location).Name;
            writer.Write(fileName);

            //save the assembly
            DocumentFolder folder = storage.RootFolder.CreateFolder(fileName);
            Module[] assemblyModules = assembly.GetModules();
            writer.Write(assemblyModules.Length);
            foreach (Module module in assemblyModules)
            {
                writer.Write(module.Name);
                PackFile(storage, folder, module.Name, module.FullyQualifiedName);
            }
            folder.Close();
        }

        [System.ComponentModel.Description("Packs a file into the given serialization storage.")]
        private static void PackFile(SerializationStorage storage, DocumentFolder folder,
            string storageFileName, string sourceFileName)
        {
            // Writes the source length as an Int64 ahead of the bytes, then copies in 4096-byte
            // chunks. For example, a 10000-byte module is copied as 4096, 4096 and 1808 bytes.
            DocumentFile file = folder.CreateFile(storageFileName);
            BinaryWriter writer = new BinaryWriter(file.Stream);

            FileStream stream = File.OpenRead(sourceFileName);
            byte[] buffer = new byte[1024 * 4];
            long length;

            length = stream.Length;
            writer.Write(length);
            while (length > 0)
            {
                int count = buffer.Length;
                if (count > length)
                    count = (int)length;
                int read = stream.Read(buffer, 0, count);
                file.Stream.Write(buffer, 0, read);
                // Counting down by the bytes actually read allows for Read returning fewer bytes
                // than requested.
                length -= read;
            }
            stream.Close();
            file.Close();
        }
    }
}
