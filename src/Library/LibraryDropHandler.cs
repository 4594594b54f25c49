/*
 * Decides and carries out what happens when a library package is dragged onto a library database.
 * Both methods first reject any data object that is not a library package. They then compare the
 * package's source library file name with the database's, ignoring case, to tell a drop into its
 * own library from a drop into another. GetLibraryPackageDragEffect picks the effect during the
 * drag, and HandleLibraryPackageDrop acts on the chosen effect through LibraryMergeHandler.
 */
namespace IxdaLio.DrariRix.Library
{
    using System;
    using System.Drawing.Imaging;
    using System.Runtime.Serialization.Formatters.Soap;
    using System.Windows.Forms;

    using IxdaLio.Serialization;
    using IxdaLio.Utility;
    using IxdaLio.DrariRix.Clipboard;

    [System.ComponentModel.Description("Library Drop Handler class.")]
    internal class LibraryDropHandler
    {
        [System.ComponentModel.Description("Constructor.")]
        private LibraryDropHandler()
        {
        }

        [System.ComponentModel.Description("Gets the drag effect for a library package drop with the given keys and allowed effects.")]
        internal static DragDropEffects GetLibraryPackageDragEffect(LibraryDatabase database, IDataObject dataObject, DragKeyStates keys, DragDropEffects allowedEffects)
        {
            if (!LibraryPackageDataObject.IsLibraryPackage(dataObject))
                throw new LibraryDropException(LibraryDropSeverityType.Failure, "Invalid data object");

            // Same source library: only a Control drag gives Copy, and every other key combination
            // gives None. For example, Shift with Copy|Move allowed gives None here but Move for
            // another library.
            if (LibraryPackageDataObject.GetLibraryPackageLibraryFilename(dataObject).ToLower() == database.LibraryFilename.ToLower())
            {
	            if ((keys & DragKeyStates.ModifierMask) == DragKeyStates.ControlModifier &&
					(allowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy)
	                return DragDropEffects.Copy;
            }
            else
            {
	            // ModifierMask strips the other key bits, so only the modifier combination is
	            // compared. With no modifier or with Control the result is Copy if allowed, and
	            // with Shift it is Move if allowed.
	            if ((keys & DragKeyStates.ModifierMask) == DragKeyStates.NoModifier &&
					(allowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy)
	                return DragDropEffects.Copy;
                else if ((keys & DragKeyStates.ModifierMask) == DragKeyStates.ControlModifier &&
					(allowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy)
	                return DragDropEffects.Copy;
                else if ((keys & DragKeyStates.ModifierMask) == DragKeyStates.ShiftModifier &&
					(allowedEffects & DragDropEffects.Move) == DragDropEffects.Move)
	                return DragDropEffects.Move;
            }

            return DragDropEffects.None;
        }

        [System.ComponentModel.Description("Handles a library package drop.")]
        internal static bool HandleLibraryPackageDrop(LibraryDatabase database, IDataObject dataObject, 
            DragDropEffects dropEffect)
        {
            if (!LibraryPackageDataObject.IsLibraryPackage(dataObject))
                throw new LibraryDropException(LibraryDropSeverityType.Failure, "Invalid data object");

            // A Copy into the source library itself becomes a duplicate, and any other effect
            // there returns false without changes.
            if (LibraryPackageDataObject.GetLibraryPackageLibraryFilename(dataObject).ToLower() == database.LibraryFilename.ToLower())
            {
                if (dropEffect == DragDropEffects.Copy)
                    return LibraryMergeHandler.CopyLibraryToDatabaseAsDuplicate(database, dataObject, LibraryMergeAction.Drop);
                else
                    return false;
            }
            else
            {
                // From another library, Copy and Move both go through the same
                // CopyLibraryToDatabase call.
                if (dropEffect == DragDropEffects.Copy || dropEffect == DragDropEffects.Move)
                    return LibraryMergeHandler.CopyLibraryToDatabase(database, dataObject, LibraryMergeAction.Drop);
                else
                    return false;
            }
        }
    }
}
