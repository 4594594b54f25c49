/*
 * Brings a library into a LibraryDatabase, either from a package held in a clipboard or drag data
 * object or from a library already stored, and asks the user through dialogs how to settle
 * clashes. CopyLibraryToDatabase first settles the library itself, matching on object id and then
 * on name. It then walks the package's templates with the same id-then-name matching, so the
 * library's template id list is rebuilt from those choices. The duplicate methods always add a
 * renamed copy of the library and either share or copy its templates. CloneLibrary, CloneTemplate
 * and the two EnsureUnique methods supply the renaming rule for the paths that make copies.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using IxdaLio.DrariRix.Clipboard;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Library;

/// <summary>
/// Holds only static helpers; the dialogs they open decide which database changes happen.
/// </summary>
[Description("Library Merge Handler class.")]
internal class LibraryMergeHandler
{
    /// <summary>
    /// Private, so no instance can be created outside the class and its members are used
    /// statically.
    /// </summary>
    [Description("Constructor.")]
    private LibraryMergeHandler()
    {
    }

    [Description("Clones a library to a new library using the duplication rules.")]
    internal static Library CloneLibrary(LibraryDatabase database, Library library)
    {
        // Only the name and a clone of LibraryInfo are carried over; the template list is whatever
        // the Library constructor gives, and callers fill it afterwards.
        var newLibrary = new Library();
        
        newLibrary.Name = library.Name;
        newLibrary.LibraryInfo = library.LibraryInfo.Clone() as LibraryInfo;
        
        // The name always gets the copy prefix, even if the original name is free, so Shapes
        // becomes at least CopyOfShapes.
        EnsureUniqueLibraryName(database, newLibrary);
        
        return newLibrary;
    }

    [Description("Clones a template to a new template using the duplication rules.")]
    internal static Template CloneTemplate(LibraryDatabase database, Template template)
    {
        // The whole template is cloned and then renamed; the clone is not yet in the database, and
        // adding it is left to the caller.
        var newTemplate = template.Clone() as Template;
        
        EnsureUniqueTemplateName(database, newTemplate);
        
        return newTemplate;
    }

    [Description("Copies the library in the given data object to the database.")]
    internal static bool CopyLibraryToDatabase(LibraryDatabase database, IDataObject dataObject,
        LibraryMergeAction action)
    {
        // For data from another process, the referenced assemblies are copied into the folder of
        // the database file. This runs before any dialog, so a later cancel does not undo it.
        if (!LibraryPackageDataObject.IsFromCurrentProcess(dataObject))
            AssemblyMover.CopyAssembliesToLocation(
                LibraryPackageDataObject.GetLibraryReferencedAssemblyLocations(dataObject),
                Path.GetDirectoryName(database.LibraryFilename));

        // Both start as AskUser and change only when the user ticks ApplyToAll in a template
        // dialog, so that one choice then covers the remaining clashing templates of this call.
        LibraryTemplateMergeOption templateMergeOption = LibraryTemplateMergeOption.AskUser;
        LibraryTemplateNameMergeOption templateNameMergeOption = LibraryTemplateNameMergeOption.AskUser;

        var libraryPackage = LibraryPackageDataObject.GetLibraryPackageObject(dataObject);

        Library newLibrary;

        // An id match is tested before a name match, so a library with both the same id and the
        // same name takes this branch.
        if (database.LibraryObjects.Contains(libraryPackage.Library.ObjectId))
        {
            // Replacing is offered only when the data comes from another process, since
            // allowReplace is the negation of IsFromCurrentProcess.
            var mergeOptionDialog = new LibraryMergeOptionDialog(action,
                !LibraryPackageDataObject.IsFromCurrentProcess(dataObject));

            // Cancel returns false before the database is changed.
            if (mergeOptionDialog.ShowDialog() != DialogResult.OK) return false;

            switch (mergeOptionDialog.Option)
            {
                case LibraryMergeOption.ReplaceExisting:
                    // The stored library is removed before its clone is added, and the clone's
                    // template list is emptied so the template loop below rebuilds it.
                    database.RemoveLibraryById(libraryPackage.Library.ObjectId);
                    newLibrary = libraryPackage.Library.Clone() as Library;
                    newLibrary.Templates.Clear();
                    database.AddLibrary(newLibrary);
                    break;

                case LibraryMergeOption.CreateNew:
                    // CloneLibrary builds a fresh, renamed Library, so the stored one is left as
                    // it was.
                    newLibrary = CloneLibrary(database, libraryPackage.Library);
                    database.AddLibrary(newLibrary);
                    break;

                case LibraryMergeOption.UseExisting:
                    // The package's templates not listed yet are appended to the existing library's list.
                    newLibrary = database.GetLibrary(libraryPackage.Library.ObjectId);
                    break;

                default:
                    throw new Exception("Unhandled merge option");
            }
        }
        else if (database.LibraryObjects.Contains(libraryPackage.Library.Name))
        {
            // Reached when the package's id is new to the database but another library already has
            // its name.
            var nameMergeOptionDialog = new LibraryNameMergeOptionDialog(action);

            if (nameMergeOptionDialog.ShowDialog() != DialogResult.OK) return false;

            var mergeOption = nameMergeOptionDialog.Option;

            switch (mergeOption)
            {
                case LibraryNameMergeOption.ReplaceExisting:
                    // The existing library is found by name because its id differs from the
                    // package's.
                    var existingLibrary = database.GetLibrary(libraryPackage.Library.Name);
                    database.RemoveLibraryById(existingLibrary.ObjectId);
                    newLibrary = libraryPackage.Library.Clone() as Library;
                    newLibrary.Templates.Clear();
                    database.AddLibrary(newLibrary);
                    break;

                case LibraryNameMergeOption.CreateNewName:
                    newLibrary = libraryPackage.Library.Clone() as Library;
                    newLibrary.Templates.Clear();
                    // Unlike CreateNew in the id branch, this renames the package's own clone
                    // rather than building a fresh Library through CloneLibrary.
                    EnsureUniqueLibraryName(database, newLibrary);
                    database.AddLibrary(newLibrary);
                    break;

                case LibraryNameMergeOption.UseExisting:
                    // The stored library with that name is kept, and the template loop below adds
                    // to its list.
                    newLibrary = database.GetLibrary(libraryPackage.Library.Name);
                    break;

                default:
                    throw new Exception("Unhandled merge option");
            }
        }
        else
        {
            // With no clash on id or name, the clone is added with an empty template list that the
            // loop below fills.
            newLibrary = libraryPackage.Library.Clone() as Library;
            newLibrary.Templates.Clear();
            database.AddLibrary(newLibrary);
        }

        foreach (Template sourceTemplate in libraryPackage.Templates)
        {
            // Each template is serialization-cloned, so the database receives a copy rather than
            // the package's object.
            var template = sourceTemplate.SerializationClone();

            // Templates are matched the same way as the library: by id first, then by name.
            if (database.TemplateObjects.Contains(template.ObjectId))
            {
                var tempTemplateMergeOption = templateMergeOption;

                if (tempTemplateMergeOption == LibraryTemplateMergeOption.AskUser)
                {
                    // AllowCancel is false and the dialog result is ignored, so every clashing
                    // template ends up with one of the dialog's options.
                    var templateMergeOptionDialog = new LibraryTemplateMergeOptionDialog(template.Name)
                    {
                        AllowCancel = false
                    };

                    templateMergeOptionDialog.ShowDialog();

                    tempTemplateMergeOption = templateMergeOptionDialog.Option;

                    // Without ApplyToAll the choice holds only for this template, and the next
                    // clash asks again.
                    if (templateMergeOptionDialog.ApplyToAll) templateMergeOption = tempTemplateMergeOption;
                }

                switch (tempTemplateMergeOption)
                {
                    // Skip leaves the template out of the database and out of the library's list.
                    case LibraryTemplateMergeOption.Skip:
                        break;

                    case LibraryTemplateMergeOption.ReplaceExisting:
                        database.RemoveTemplateById(template.ObjectId);
                        database.AddTemplate(template);
                        // The Contains check avoids listing an id twice when the target library
                        // already holds this template.
                        if (!newLibrary.Templates.Contains(template.ObjectId)) newLibrary.Templates.Add(template.ObjectId);
                        break;

                    case LibraryTemplateMergeOption.CreateNew:
                        // CloneTemplate renames the copy, so the stored template stays beside it.
                        var newTemplate = CloneTemplate(database, template);
                        database.AddTemplate(newTemplate);
                        newLibrary.Templates.Add(newTemplate.ObjectId);
                        break;

                    case LibraryTemplateMergeOption.UseExisting:
                        if (!newLibrary.Templates.Contains(template.ObjectId)) newLibrary.Templates.Add(template.ObjectId);
                        break;
                }
            }
            else if (database.TemplateObjects.Contains(template.Name))
            {
                // Reached when the template's id is new but its name is taken by a stored template
                // with a different id.
                var tempTemplateNameMergeOption = templateNameMergeOption;

                if (tempTemplateNameMergeOption == LibraryTemplateNameMergeOption.AskUser)
                {
                    var templateNameMergeOptionDialog =
                        new LibraryTemplateNameMergeOptionDialog(template.Name)
                        {
                            AllowCancel = false
                        };

                    templateNameMergeOptionDialog.ShowDialog();

                    tempTemplateNameMergeOption = templateNameMergeOptionDialog.Option;

                    if (templateNameMergeOptionDialog.ApplyToAll) templateNameMergeOption = tempTemplateNameMergeOption;
                }

                switch (tempTemplateNameMergeOption)
                {
                    case LibraryTemplateNameMergeOption.Skip:
                        break;

                    case LibraryTemplateNameMergeOption.ReplaceExisting:
                        // The stored template with this name is removed and the incoming one takes
                        // its place under its own id.
                        var existingTemplate = database.GetTemplate(template.Name);
                        database.RemoveTemplateById(existingTemplate.ObjectId);
                        database.AddTemplate(template);
                        newLibrary.Templates.Add(template.ObjectId);
                        break;

                    case LibraryTemplateNameMergeOption.CreateNewName:
                        // The incoming template itself is renamed, because its id is not yet in
                        // the database.
                        EnsureUniqueTemplateName(database, template);
                        database.AddTemplate(template);
                        newLibrary.Templates.Add(template.ObjectId);
                        break;

                    case LibraryTemplateNameMergeOption.UseExisting:
                        // The stored template with this name is listed instead of the incoming
                        // one.
                        var existTemplate = database.GetTemplate(template.Name);
                        if (!newLibrary.Templates.Contains(existTemplate.ObjectId)) newLibrary.Templates.Add(existTemplate.ObjectId);
                        break;
                }
            }
            else
            {
                // With no clash, the clone is added and listed as it is.
                database.AddTemplate(template);
                newLibrary.Templates.Add(template.ObjectId);
            }
        }

        // Returns true even when every template was skipped.
        return true;
    }

    [Description("Copies the given library to the database as a duplicate.")]
    internal static bool CopyLibraryToDatabaseAsDuplicate(LibraryDatabase database, Library existingLibrary,
        LibraryMergeAction action)
    {
        // Templates are shared by default; the dialog appears only when there are templates to
        // decide about, so an empty library is copied without asking.
        var duplicateTemplates = false;

        if (existingLibrary.Templates.Count != 0)
        {
            var mergeOptionDialog = new LibraryDuplicateOptionDialog();

            if (mergeOptionDialog.ShowDialog() != DialogResult.OK) return false;

            switch (mergeOptionDialog.Option)
            {
                // With ReferenceExisting, both libraries list the same template ids.
                case LibraryDuplicateOption.ReferenceExisting:
                    duplicateTemplates = false;
                    break;

                case LibraryDuplicateOption.CreateDuplicate:
                    duplicateTemplates = true;
                    break;
            }
        }

        // The copy's name is made unique before any templates are attached.
        var newLibrary = CloneLibrary(database, existingLibrary);

        // With duplication on, each template is cloned and renamed, added to the database, and its
        // new id is listed; otherwise the same id is listed again.
        foreach (Guid templateId in existingLibrary.Templates)
        {
            var template = database.GetTemplate(templateId);

            if (duplicateTemplates)
            {
                var newTemplate = CloneTemplate(database, template);
                database.AddTemplate(newTemplate);
                newLibrary.Templates.Add(newTemplate.ObjectId);
            }
            else
            {
                newLibrary.Templates.Add(template.ObjectId);
            }
        }

        // The library is added last, once its template list is complete.
        database.AddLibrary(newLibrary);

        return true;
    }

    [Description("Copies the library in the given data object to the database as a duplicate.")]
    internal static bool CopyLibraryToDatabaseAsDuplicate(LibraryDatabase database, IDataObject dataObject,
        LibraryMergeAction action)
    {
        // Assemblies are copied here for the same reason as in CopyLibraryToDatabase, again before
        // the dialog can cancel.
        if (!LibraryPackageDataObject.IsFromCurrentProcess(dataObject))
            AssemblyMover.CopyAssembliesToLocation(
                LibraryPackageDataObject.GetLibraryReferencedAssemblyLocations(dataObject),
                Path.GetDirectoryName(database.LibraryFilename));

        var libraryPackage = LibraryPackageDataObject.GetLibraryPackageObject(dataObject);

        var duplicateTemplates = false;

        if (libraryPackage.Templates.Count != 0)
        {
            var mergeOptionDialog = new LibraryDuplicateOptionDialog();

            if (mergeOptionDialog.ShowDialog() != DialogResult.OK) return false;

            switch (mergeOptionDialog.Option)
            {
                case LibraryDuplicateOption.ReferenceExisting:
                    duplicateTemplates = false;
                    break;

                case LibraryDuplicateOption.CreateDuplicate:
                    duplicateTemplates = true;
                    break;
            }
        }

        var newLibrary = CloneLibrary(database, libraryPackage.Library);

        // Only templates whose id already exists follow the duplicate choice. A template that is
        // new to the database is added as a serialization clone and listed under its id either
        // way.
        foreach (Template template in libraryPackage.Templates)
            if (database.TemplateObjects.Contains(template.ObjectId))
            {
                if (duplicateTemplates)
                {
                    var newTemplate = CloneTemplate(database, template);
                    database.AddTemplate(newTemplate);
                    newLibrary.Templates.Add(newTemplate.ObjectId);
                }
                else
                {
                    newLibrary.Templates.Add(template.ObjectId);
                }
            }
            else
            {
                database.AddTemplate(template.SerializationClone());
                newLibrary.Templates.Add(template.ObjectId);
            }

        database.AddLibrary(newLibrary);

        return true;
    }

    [Description("Ensures the library has a unique name in the library database.")]
    internal static void EnsureUniqueLibraryName(LibraryDatabase database, Library library)
    {
        var oldName = library.Name;
        var oldTitle = library.Title;

        // The prefix is applied once before checking: Shapes becomes CopyOfShapes and its title
        // becomes Copy of Shapes. If that name is taken, the loop tries Copy2OfShapes, then
        // Copy3OfShapes, and so on.
        library.Name = "CopyOf" + oldName;
        library.Title = "Copy of " + oldTitle;

        var copyNumber = 2;

        // Only the name is tested for clashes; the title simply follows the same number.
        while (database.LibraryObjects.Contains(library.Name))
        {
            library.Name = string.Format("Copy{0}Of{1}", copyNumber, oldName);
            // The name format reads copyNumber before the title's post-increment does, so name and
            // title always carry the same number.
            library.Title = string.Format("Copy {0} of {1}", copyNumber++, oldTitle);
        }
    }

    [Description("Ensures the template has a unique name in the template database.")]
    internal static void EnsureUniqueTemplateName(LibraryDatabase database, Template template)
    {
        var oldName = template.Name;
        var oldTitle = template.Title;

        // Same prefix and numbering rule as for libraries, checked against the template objects.
        template.Name = "CopyOf" + oldName;
        template.Title = "Copy of " + oldTitle;

        var copyNumber = 2;

        while (database.TemplateObjects.Contains(template.Name))
        {
            template.Name = string.Format("Copy{0}Of{1}", copyNumber, oldName);
            template.Title = string.Format("Copy {0} of {1}", copyNumber++, oldTitle);
        }
    }
}
