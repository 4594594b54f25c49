/*
 * Adds new libraries to a LibraryDatabase through three static routes. A name dialog passes its
 * FriendlyName to the title-only route, which derives an unused name from the title. An explicit
 * name-and-title route throws LibraryCreationException when the name is taken or invalid. Every
 * route that finishes sets the title, calls AddLibrary and returns true; only a dismissed dialog
 * returns false.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
namespace IxdaLio.DrariRix.Library
{
    /// <summary>
    /// Library Creation Handler class.
    /// </summary>
    [Description("Library Creation Handler class.")]
    internal class LibraryCreationHandler
    {

        #region private Construction

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        private LibraryCreationHandler()
        {
        }

        #endregion

        #region public Library creation methods

        /// <summary>
        /// Creates a new library
        /// </summary>
        [Description("Creates a new library")]
        internal static bool CreateLibrary(LibraryDatabase database)
        {
            LibraryNameEditor dialog = new LibraryNameEditor();
            // Any dialog result other than OK ends here without creating a library.
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            return CreateLibrary(database, dialog.FriendlyName);
        }

        /// <summary>
        /// Creates a new library with the given title.
        /// </summary>
        [Description("Creates a new library with the given title.")]
        internal static bool CreateLibrary(LibraryDatabase database,
            string title)
        {
            Library library = new Library();
            int count = 0;
            // Determine unique name.
            string baseName = title.Replace(" ", "").Replace("-", "");
            // Stripping spaces and hyphens turns a title like "My-New Lib" into "MyNewLib"; if
            // that is still not a valid object name, the fixed "NewLibrary" is used instead.
            if (!ObjectNameGenerator.IsValidObjectName(baseName))
            {
                baseName = "NewLibrary";
            }
            library.Name = baseName;
            // Probes suffixes until the name is free: if "MyNewLib" is taken, it tries
            // "MyNewLib_0", then "MyNewLib_1", because count is incremented after it is used.
            while (database.LibraryObjects.Contains(library.Name))
            {
                library.Name = baseName + "_" + count.ToString();
                count++;
            }
            // Set title.
            library.LibraryInfo.Title = title;
            database.AddLibrary(library);
            return true;
        }

        /// <summary>
        /// Creates a new library with the given name and title.
        /// </summary>
        [Description("Creates a new library with the given name and title.")]
        internal static bool CreateLibrary(LibraryDatabase database,
            string name,
            string title)
        {
            // The duplicate check runs before validation, so a name that is both taken and invalid
            // reports the duplicate.
            if (database.LibraryObjects.Contains(name))
            {
                throw new LibraryCreationException(
                    LibraryCreationSeverityType.Error,
                    "Library with that name already exists");
            }
            if (!ObjectNameGenerator.IsValidObjectName(name))
            {
                throw new LibraryCreationException(
                    LibraryCreationSeverityType.Error,
                    "Library name is not a valid identifier");
            }
            Library library = new Library();
            library.Name = name;
            library.LibraryInfo.Title = title;
            database.AddLibrary(library);
            return true;
        }

        #endregion
    }
}
