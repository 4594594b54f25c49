/*
 * Static entry point that decides how a pasted template package is merged into a library. It
 * checks that the data object holds a package, then chooses between duplicating the template and a
 * normal copy. Both paths go to TemplateMergeHandler with the Paste action.
 */
namespace IxdaLio.DrariRix.Library
{
	using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using IxdaLio.DrariRix.Clipboard;

	/// <summary>
	/// Template Paste Handler class.
	/// </summary>
	[Description("Template Paste Handler class.")]
	internal class TemplatePasteHandler
	{
		#region Constructors, destructor, and Load

		/// <summary>
		/// The private constructor prevents instances, so callers use only the static method.
		/// </summary>
		[Description("Constructor.")]
		private TemplatePasteHandler()
		{}

		#endregion

		#region Public methods and properties

		/// <summary>
		/// Throws TemplatePasteException with Failure severity when the data object holds no
		/// template package. Otherwise it returns whatever the chosen TemplateMergeHandler call
		/// returns.
		/// </summary>
		[Description("Handles a template package paste.")]
		internal static bool HandleTemplatePackagePaste(LibraryDatabase database, Library library, IDataObject dataObject)
		{
			//
			// Get stored package information
			//
			if (!TemplatePackageDataObject.IsTemplatePackage(dataObject))
				throw new TemplatePasteException(TemplatePasteSeverityType.Failure, "Invalid data object");

			// The duplicate path is considered only when the package came from the same library
			// file, compared without regard to case. Packages from any other file always take the
			// normal copy.
			if (TemplatePackageDataObject.GetTemplatePackageLibraryFilename(dataObject).ToLower() == database.LibraryFilename.ToLower())
			{
				// A Copy into the library the package came from (a matching ObjectId, or
				// Guid.Empty when library is null) becomes a duplicate. Any other action or source
				// library falls through to the normal copy below.
				Guid sourceLibraryId = TemplatePackageDataObject.GetTemplatePackageLibraryId(dataObject);

				//
				// Determine paste action
				//
				if (library != null)
				{
					// Making a duplicate of a template?
					if ((library.ObjectId == sourceLibraryId) && (TemplatePackageDataObject.GetTemplatePackageAction(dataObject) == TemplatePackageAction.Copy))
						return TemplateMergeHandler.CopyTemplateToLibraryAsDuplicate(database, library, dataObject, TemplateMergeAction.Paste);
				}
				else
				{
					// Copy as duplicate?
					if ((sourceLibraryId == Guid.Empty) && (TemplatePackageDataObject.GetTemplatePackageAction(dataObject) == TemplatePackageAction.Copy))
						return TemplateMergeHandler.CopyTemplateToLibraryAsDuplicate(database, library, dataObject, TemplateMergeAction.Paste);
				}
			}

			// Normal template copy
			return TemplateMergeHandler.CopyTemplateToLibrary(database, library, dataObject, TemplateMergeAction.Paste);
		}

		#endregion
	}
}
