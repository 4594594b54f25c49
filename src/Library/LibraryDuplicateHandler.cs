/*
 * Duplicates an existing library inside its own database by passing it to LibraryMergeHandler with
 * the Duplicate merge action.
 */
namespace IxdaLio.DrariRix.Library
{
    using System;
    using System.Design;
    using System.Windows.Forms;

    using IxdaLio.Serialization;
    using IxdaLio.Utility;
    using IxdaLio.DrariRix.Clipboard;

    [System.ComponentModel.Description("Library Duplicate Handler class.")]
    internal class LibraryDuplicateHandler
    {
        [System.ComponentModel.Description("Constructor.")]
        private LibraryDuplicateHandler()
        {
        }

        [System.ComponentModel.Description("Duplicates the given library to the given database.")]
        internal static bool DuplicateLibrary(LibraryDatabase database, Library library)
        {
            // The library must be non-null and its ObjectId present in database.LibraryObjects.
            // Otherwise a Failure-severity LibraryDuplicateException is raised before any copy
            // starts.
            if (library == null || !database.LibraryObjects.Contains(library.ObjectId))
                throw new LibraryDuplicateException(LibraryDuplicateSeverityType.Failure, "Invalid library object");

            return LibraryMergeHandler.CopyLibraryToDatabaseAsDuplicate(database, library, LibraryMergeAction.Duplicate);
        }
    }
}
