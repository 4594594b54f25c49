/*
 * Imports a library export file into a library database, optionally asking the user how to resolve
 * clashes. The first ImportLibrary overload picks a file with an open dialog and passes it to the
 * filename overload. That overload copies a read-only file to a writable temporary file, opens the
 * document stream and rejects anything but a structured library export.
 * ImportStructuredLibraryExport then reads the ExportInfo entry in sequence and merges the library
 * and each template into the database, matching by ID first and then by name. A false result means
 * the user cancelled; format problems surface as LibraryImportException.
 */
using System;
using System.IO;
using System.Media;
using System.Windows.Forms;
using System.ComponentModel;

using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Library Import Handler class.
	/// </summary>
	[Description("Library Import Handler class.")]
	internal class LibraryImportHandler
	{
		#region Construction

		/// <summary>
		/// Private, so the type is used only through its static methods.
		/// </summary>
		[Description("Constructor.")]
		private LibraryImportHandler()
		{
		}

		#endregion

		#region Library Import

		[Description("Imports an exported library.")]
		internal static bool ImportLibrary(LibraryDatabase database)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.DefaultExt = "libexport";
			dialog.FileName = "*.libexport";
			dialog.Filter = "Library Export Files (*.libexport)|*.libexport|All Files (*.*)|*.*";
			dialog.Title = "Import Library...";
			// Cancelling the file dialog returns false without touching the database.
			if (dialog.ShowDialog() != DialogResult.OK)
				return false;

			return ImportLibrary(database, dialog.FileName, true);
		}

		[Description("Imports an exported library.")]
		internal static bool ImportLibrary(LibraryDatabase database, string filename, bool showUI)
		{
			FileStream stream = null;
			DocumentStream documentStream = null;
			string tempFilename = null;

			try
			{
				// File.Open below requests read-write access, which throws on a read-only file, so
				// such a file is first copied to a writable temporary file.
				FileAttributes info = File.GetAttributes(filename);
				if ((info & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					Random rnd = new Random(unchecked((int) DateTime.Now.Ticks));
					do
					{
						// The name is relative to the current directory; rnd.Next(999) gives 0 to
						// 998, so 42 yields tempLibEx42.tmp, and the loop draws again while that
						// name exists.
						tempFilename = "tempLibEx" + rnd.Next(999).ToString("###") + ".tmp";
					} while (File.Exists(tempFilename) == true);

					// With overwrite false, the copy throws rather than replace a file that
					// appeared after the existence check.
					File.Copy(filename, tempFilename, false);
					File.SetAttributes(tempFilename, File.GetAttributes(tempFilename) & ~FileAttributes.ReadOnly);

					filename = tempFilename;
				}

				stream = File.Open(filename, FileMode.Open, FileAccess.ReadWrite);

				documentStream = new DocumentStream();
				documentStream.OpenDocumentForReading(stream);

				// The checks go from general to specific: not a document container, then the wrong
				// file type, then the binary schema rejected by name, then any other
				// non-structured schema.
				if (documentStream.IsRawFile)
					throw new LibraryImportException(LibraryImportSeverityType.Error, "Invalid file format for library export");
				if (documentStream.Header.FileType != "Diagramming.LibraryExport")
					throw new LibraryImportException(LibraryImportSeverityType.Error, 
						"Failed to load library export, file is not a library export file");
				if (documentStream.Header.DataSchema == DocumentDataSchema.NetBinary)
					throw new LibraryImportException(LibraryImportSeverityType.Error, 
						"Deserialization of .NET serialized library exports is no longer supported");
				if (documentStream.Header.DataSchema != DocumentDataSchema.Structured)
					throw new LibraryImportException(LibraryImportSeverityType.Error, 
						"Failed to load file, unsupported library export data schema");

				// False here means the user cancelled a merge dialog; the finally block still
				// closes the streams and removes the temporary copy.
				if (!LibraryImportHandler.ImportStructuredLibraryExport(database, documentStream, stream, showUI))
					return false;
			}
			finally
			{
				// This cleanup also runs when an exception escapes; the document is closed before
				// its underlying stream, and the temporary copy is deleted last.
				if (documentStream != null)
					documentStream.CloseDocument();
                if (stream != null)
                    stream.Close();

				if (tempFilename != null)
					File.Delete(tempFilename);
			}

			return true;
		}

		[Description("Imports structured serialized library export data.")]
		private static bool ImportStructuredLibraryExport(LibraryDatabase database, DocumentStream documentStream, Stream stream, bool showUI)
		{
			if (documentStream.Header.SchemaVersion != DottedVersion.BuildVersion(1, 0, 0, 0))
				throw new LibraryImportException(LibraryImportSeverityType.Error, 
					"Failed to load file, unsupported library export data schema version");

			SerializationStorage serializationStorage = null;
			DocumentStorage documentStorage = null;
			DocumentFile exportInfoFile = null;

			try
			{
				documentStorage = new DocumentStorage();
				// The storage is opened over the same file stream the document header was read
				// from.
				documentStorage.OpenStorage(stream);

				serializationStorage = new SerializationStorage(documentStorage);
				serializationStorage.LastChanceHandler = new DomSerializationLastChance();
				serializationStorage.ServiceProvider = new DomDeserializationServiceProvider(serializationStorage, serializationStorage.RootFolder);

				// ExportInfo is read in the order it was written: type tag, library, and later the
				// template count and templates. infoReader and LoadObject share one stream
				// position, so reordering any read misaligns the rest.
				exportInfoFile = serializationStorage.RootFolder.OpenFile("ExportInfo");
				BinaryReader infoReader = new BinaryReader(exportInfoFile.Stream);
				if (infoReader.ReadString() != "Diagramming.LibraryExport")
					throw new LibraryImportException(LibraryImportSeverityType.Error, "Failed to load file, invalid stored file type");

				Library library = serializationStorage.LoadObject(exportInfoFile.Stream) as Library;
				// The loaded library's template list is emptied, so only templates accepted by the
				// loop below get listed in it.
				library.Templates.Clear();

				// A clash is checked by ObjectId first and only then by Name, so a library with
				// the same ID but a different name goes to the ID dialog.
				if (database.LibraryObjects.Contains(library.ObjectId))
				{
					if (showUI)
					{
						LibraryMergeOptionDialog dialog = new LibraryMergeOptionDialog(LibraryMergeAction.Import, true);
						// Cancelling here returns false before any library or template in the
						// database has been changed.
						if (dialog.ShowDialog() != DialogResult.OK)
							return false;

						switch (dialog.Option)
						{
							case LibraryMergeOption.ReplaceExisting:
								database.RemoveLibraryById(library.ObjectId);
								database.AddLibrary(library);
								break;
							case LibraryMergeOption.CreateNew:
								// The clone is added in place of the loaded library, and the
								// templates below are listed in the clone.
								library = LibraryMergeHandler.CloneLibrary(database, library);
								database.AddLibrary(library);
								break;
							case LibraryMergeOption.UseExisting:
								// The existing library keeps its current templates, and imported
								// ones it does not list yet are appended to it.
								library = database.GetLibrary(library.ObjectId);
								break;
							default:
								throw new Exception("Unhandled merge option");
						}
					}
					else
						library = database.GetLibrary(library.ObjectId);
				}
				else if (database.LibraryObjects.Contains(library.Name))
				{
					if (showUI)
					{
						LibraryNameMergeOptionDialog dialog = new LibraryNameMergeOptionDialog(LibraryMergeAction.Import);
						if (dialog.ShowDialog() != DialogResult.OK)
							return false;

						switch (dialog.Option)
						{
							case LibraryNameMergeOption.ReplaceExisting:
							{
								// The library found by name has a different ID from the imported
								// one, so it is removed by its own ID before the imported library
								// is added.
								Library existingLibrary = database.GetLibrary(library.Name);

								database.RemoveLibraryById(existingLibrary.ObjectId);
								database.AddLibrary(library);
								break;
							}
							case LibraryNameMergeOption.CreateNewName:
								LibraryMergeHandler.EnsureUniqueLibraryName(database, library);
								database.AddLibrary(library);
								break;
							case LibraryNameMergeOption.UseExisting:
								library = database.GetLibrary(library.Name);
								break;
							default:
								throw new Exception("Unhandled merge option");
						}
					}
					else
						library = database.GetLibrary(library.Name);
				}
				else
				{
					library.Templates.Clear();
					database.AddLibrary(library);
				}

				// The assembly cache is tied to the library file's location and is disposed when
				// the template loop ends.
				using (ImportAssemblyCache assemblyCache = new ImportAssemblyCache(database.LibraryFilename))
				{
					assemblyCache.UnpackImportAssemblies(serializationStorage, exportInfoFile);

					// The count is read only after unpacking, as the next value in ExportInfo.
					int count = infoReader.ReadInt32();
					// These hold an answer given with ApplyToAll and keep it across iterations: if
					// the first ID clash is answered Skip with ApplyToAll, every later ID clash is
					// skipped without a dialog.
					LibraryTemplateMergeOption templateMergeOption = LibraryTemplateMergeOption.AskUser;
					LibraryTemplateNameMergeOption templateNameMergeOption = LibraryTemplateNameMergeOption.AskUser;

					for (int index = 0; index < count; index++)
					{
						// The loaded template is completed and then cloned; the clone is what gets
						// compared, added and listed.
						Template template = serializationStorage.LoadObject(exportInfoFile.Stream) as Template;
						template.EnsureDeserializationComplete();
						template = template.SerializationClone() as Template;

						if (database.TemplateObjects.Contains(template.ObjectId))
						{
							if (showUI)
							{
								LibraryTemplateMergeOption mergeOption = templateMergeOption;
								if (mergeOption == LibraryTemplateMergeOption.AskUser)
								{
									LibraryTemplateMergeOptionDialog dialog = new LibraryTemplateMergeOptionDialog(template.Name);
									// Cancelling is turned off, and the answer is taken from
									// dialog.Option without checking the dialog result.
									dialog.AllowCancel = false;
									dialog.ShowDialog();

									mergeOption = dialog.Option;
									if (dialog.ApplyToAll == true)
										templateMergeOption = mergeOption;
								}

								switch (mergeOption)
								{
									case LibraryTemplateMergeOption.Skip:
										break;
									case LibraryTemplateMergeOption.ReplaceExisting:
										database.RemoveTemplateById(template.ObjectId);
										database.AddTemplate(template);

										if (library.Templates.Contains(template.ObjectId) == false)
											library.Templates.Add(template.ObjectId);
										break;
									case LibraryTemplateMergeOption.CreateNew:
									{
										// Only the clone is added, and its ID is listed; the
										// imported template itself is not added.
										Template newTemplate = LibraryMergeHandler.CloneTemplate(database, template);
										database.AddTemplate(newTemplate);

										library.Templates.Add(newTemplate.ObjectId);
										break;
									}
									case LibraryTemplateMergeOption.UseExisting:
										if (library.Templates.Contains(template.ObjectId) == false)
											library.Templates.Add(template.ObjectId);
										break;
								}
								// Each answer has listed what it keeps; Skip lists nothing.
								continue;
							}
							else
							{
								// Without UI the imported template replaces the existing one.
								database.RemoveTemplateById(template.ObjectId);
								database.AddTemplate(template);
							}
						}
						else if (database.TemplateObjects.Contains(template.Name))
						{
							if (showUI)
							{
								LibraryTemplateNameMergeOption nameMergeOption = templateNameMergeOption;
								if (nameMergeOption == LibraryTemplateNameMergeOption.AskUser)
								{
									LibraryTemplateNameMergeOptionDialog dialog = new LibraryTemplateNameMergeOptionDialog(template.Name);
									dialog.AllowCancel = false;
									dialog.ShowDialog();

									nameMergeOption = dialog.Option;
									if (dialog.ApplyToAll == true)
										templateNameMergeOption = nameMergeOption;
								}

								switch (nameMergeOption)
								{
									case LibraryTemplateNameMergeOption.Skip:
										break;
									case LibraryTemplateNameMergeOption.ReplaceExisting:
									{
										// The existing template is found by name, since its ID
										// differs from the imported one.
										Template existingTemplate = database.GetTemplate(template.Name);

										database.RemoveTemplateById(existingTemplate.ObjectId);
										database.AddTemplate(template);

										library.Templates.Add(template.ObjectId);
										break;
									}
									case LibraryTemplateNameMergeOption.CreateNewName:
										LibraryMergeHandler.EnsureUniqueTemplateName(database, template);
										database.AddTemplate(template);

										library.Templates.Add(template.ObjectId);
										break;
									case LibraryTemplateNameMergeOption.UseExisting:
									{
										Template existing = database.GetTemplate(template.Name);
										if (library.Templates.Contains(existing.ObjectId) == false)
											library.Templates.Add(existing.ObjectId);
										break;
									}
								}
								continue;
							}
							else
							{
								// Without UI the existing template of that name is used, as the existing
								// library is for a library clash; it is listed below like an imported one.
								template = database.GetTemplate(template.Name);
							}
						}
						else
							database.AddTemplate(template);

						// Reached only by the paths that did not continue: a new template, an ID
						// clash without UI, or a name clash without UI; an ID already listed is
						// not added again.
						if (library.Templates.Contains(template.ObjectId) == false)
							library.Templates.Add(template.ObjectId);
					}
				}
			}
			finally
			{
				if (exportInfoFile != null)
					exportInfoFile.Close();

				if (serializationStorage != null && serializationStorage.ServiceProvider != null)
					((IDisposable) serializationStorage.ServiceProvider).Dispose();

				if (serializationStorage != null && serializationStorage.RootFolder != null)
					serializationStorage.RootFolder.Close();

				if (documentStorage != null)
					documentStorage.Close();

				// Leftover files matching deleteMe_* beside the library file are removed on exit;
				// a file that cannot be deleted is left in place, and the error is ignored.
				string[] deleteMeFiles = Directory.GetFiles(Path.GetDirectoryName(database.LibraryFilename), "deleteMe_*");
				foreach (string file in deleteMeFiles)
				{
					try
					{
						File.Delete(file);
					}
					catch { }
				}
			}

			return true;
		}

		#endregion
	}
}
