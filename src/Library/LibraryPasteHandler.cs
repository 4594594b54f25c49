/*
 * Merges library package data taken from the clipboard into a database. Data that is not a library
 * package is rejected with a Failure-severity LibraryPasteException. Otherwise one of two
 * LibraryMergeHandler copy routines is chosen and its result is returned. The constructor is
 * private, so callers use the static method directly.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Clipboard;

namespace IxdaLio.DrariRix.Library
{
    [Description("Library Paste Handler class.")]
    internal class LibraryPasteHandler {
        [Description("Constructor.")]
        private LibraryPasteHandler() {
        }

        [Description("Handles a library package paste.")]
        internal static bool HandleLibraryPackagePaste(LibraryDatabase database, IDataObject dataObject) {
            if (!LibraryPackageDataObject.IsLibraryPackage(dataObject)) {
                throw new LibraryPasteException(LibraryPasteSeverityType.Failure, "Invalid data object");
            }
            // A duplicate copy is made only when the package comes from this same library file
            // (compared ignoring case with ToLower) and its action is Copy; any other action, or a
            // file from elsewhere, takes the normal copy path. A null filename on either side
            // throws here.
            if (LibraryPackageDataObject.GetLibraryPackageLibraryFilename(dataObject).ToLower() == database.LibraryFilename.ToLower() &&
                LibraryPackageDataObject.GetLibraryPackageAction(dataObject) == LibraryPackageAction.Copy) {
                return LibraryMergeHandler.CopyLibraryToDatabaseAsDuplicate(database, dataObject, LibraryMergeAction.Paste);
            }
            else {
                return LibraryMergeHandler.CopyLibraryToDatabase(database, dataObject, LibraryMergeAction.Paste);
            }
        }
	}
}
