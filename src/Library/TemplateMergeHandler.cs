using System;
using System.IO;
using System.Windows.Forms;
using IxdaLio.Utility;
using IxdaLio.DrariRix.Clipboard;

using XmlDocument = System.Xml.XmlDocument;
using IDataObject = System.Windows.Forms.IDataObject;
using IxdaLio.DrariRix.Library;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Static helpers that add a copied or pasted template to the database, resolving identity and
	/// name clashes.
	/// </summary>
	[System.ComponentModel.Description("Template Merge Handler class.")]
	internal class TemplateMergeHandler
	{
		[System.ComponentModel.Description("Constructor.")]
		private TemplateMergeHandler()
		{
		}

		[System.ComponentModel.Description("Clones a template to a new template using the duplication rules.")]
		internal static Template CloneTemplate(LibraryDatabase database, Template template)
		{
			// Only the name and title are made unique here. The clone's identity is whatever Clone
			// gives it.
			Template clone = template.Clone() as Template;

			EnsureUniqueTemplateName(database, clone);

			return clone;
		}

		[System.ComponentModel.Description("Copies the template in the given data object to the database.")]
		internal static bool CopyTemplateToLibrary(LibraryDatabase database, Library library, IDataObject dataObject, TemplateMergeAction action)
		{
			// Referenced assemblies are copied beside the library file first, so the template's
			// types can load from there.
			AssemblyMover.CopyAssembliesToLocation(TemplatePackageDataObject.GetTemplateReferencedAssemblyLocations(dataObject), Path.GetDirectoryName(database.LibraryFilename));

			Template template = TemplatePackageDataObject.GetTemplatePackageObject(dataObject);
			Template merge = null;

			// First check to see if the total template already exists in the database.
			if (database.TemplateObjects.Contains(template.ObjectId))
			{
				// If it does, prompt the user using a merge option dialog to determine what changes need to be made to the merge.
				TemplateMergeOptionDialog dialog = new TemplateMergeOptionDialog(action, !TemplatePackageDataObject.IsFromCurrentProcess(dataObject));
				// Cancelling the dialog returns false with nothing added, although the assemblies
				// above are already copied.
				if (dialog.ShowDialog() != DialogResult.OK)
				{
					return false;
				}

				// Apply the specific changes as needed.
				switch (dialog.Option)
				{
					case TemplateMergeOption.ReplaceExisting:
					{
						// The existing entry with this id is removed before the clone is added, so
						// the database never holds two entries for one id.
						merge = template.SerializationClone();

						// Remove the template from the database.
						database.RemoveTemplateById(template.ObjectId);
						database.AddTemplate(merge);
						break;
					}

					case TemplateMergeOption.CreateNew:
					{
						merge = TemplateMergeHandler.CloneTemplate(database, template);
						database.AddTemplate(merge);
						break;
					}

					case TemplateMergeOption.UseExisting:
					{
						// Adds nothing. The library entry below then points at the template
						// already stored.
						merge = database.GetTemplate(template.ObjectId);
						break;
					}

					default:
					{
						throw new Exception("Unhandled merge option");
					}
				}
			}
			else if (database.TemplateObjects.Contains(template.Name))
			{
				// If it does, prompt the user using a merge option dialog to determine what changes need to be made to the merge.
				TemplateNameMergeOptionDialog dialog = new TemplateNameMergeOptionDialog(action);
				if (dialog.ShowDialog() != DialogResult.OK)
				{
					return false;
				}

				switch (dialog.Option)
				{
					case TemplateNameMergeOption.ReplaceExisting:
					{
						// Don't worry about the element Ids as merge will just overwrite things by index.
						Template existing = database.GetTemplate(template.Name);
						merge = template.SerializationClone();

						// Remove the template from the database.
						database.RemoveTemplateById(existing.ObjectId);
						database.AddTemplate(merge);

						break;
					}

					case TemplateNameMergeOption.CreateNewName:
					{
						merge = template.SerializationClone();

						TemplateMergeHandler.EnsureUniqueTemplateName(database, merge);
						database.AddTemplate(merge);
						break;
					}

					case TemplateNameMergeOption.UseExisting:
					{
						merge = database.GetTemplate(template.Name);
						break;
					}

					default:
					{
						throw new Exception("Unhandled merge option");
					}
				}
			}
			else
			{
				merge = template.SerializationClone();

				// Just add the template.
				database.AddTemplate(merge);
			}

			// The library gains the id only once. A null library skips this step.
			if ((library != null) && (!library.Templates.Contains(merge.ObjectId)))
			{
				library.Templates.Add(merge.ObjectId);
			}

			return true;
		}

		[System.ComponentModel.Description("Copies the given template to the library as a duplicate.")]
		internal static bool CopyTemplateToLibraryAsDuplicate(LibraryDatabase database, Library library, Template existingTemplate, TemplateMergeAction action)
		{
			Template duplicate = TemplateMergeHandler.CloneTemplate(database, existingTemplate);
			database.AddTemplate(duplicate);

			if (library != null)
			{
				// No Contains check here; the duplicate is a fresh clone added just above.
				library.Templates.Add(duplicate.ObjectId);
			}
			return true;
		}

		[System.ComponentModel.Description("Copies the template in the given data object to the database as a duplicate.")]
		internal static bool CopyTemplateToLibraryAsDuplicate(LibraryDatabase database, Library library, IDataObject dataObject, TemplateMergeAction action)
		{
			AssemblyMover.CopyAssembliesToLocation(TemplatePackageDataObject.GetTemplateReferencedAssemblyLocations(dataObject), Path.GetDirectoryName(database.LibraryFilename));

			Template template = TemplatePackageDataObject.GetTemplatePackageObject(dataObject);
			Template duplicate = TemplateMergeHandler.CloneTemplate(database, template);

			// Add the template.
			database.AddTemplate(duplicate);

			if (library != null)
			{
				library.Templates.Add(duplicate.ObjectId);
			}
			return true;
		}

		// Internal methods
		[System.ComponentModel.Description("Ensures the template has a unique name in the template database.")]
		internal static void EnsureUniqueTemplateName(LibraryDatabase database, Template template)
		{
			// Build a unique name in the space.
			string name = template.Name;
			string title = template.Title;
			
			// Set the first suffix.
			template.Name = "CopyOf" + name;
			template.Title = "Copy of " + title;

			// Keep looking for a unique name until one is found.
			int index = 2;
			// Only the name is tested for uniqueness. The title follows the same index but may
			// still clash.
			while (database.TemplateObjects.Contains(template.Name))
			{
				template.Name = String.Format("Copy{0}Of{1}", index, name);
				template.Title = String.Format("Copy {0} of {1}", index++, title);
			}
		}
	}
}
