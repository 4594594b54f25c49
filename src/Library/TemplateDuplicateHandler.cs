/*
 * Duplicates an existing template into a library after checking that both the library and the
 * template are registered in the database.
 */
using System;
using System.ComponentModel;
using IxdaLio.Serialization ;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Handles template duplicate operations.
	/// </summary>
	[Description("Template Duplicate Handler class.")]
	internal class TemplateDuplicateHandler
	{
		#region Constructors/Destructors
		/// <summary>
		/// Creates a <see cref="TemplateDuplicateHandler"/>.
		/// </summary>
		[Description("Constructor.")]
		private TemplateDuplicateHandler()
		{
		}
		#endregion

		#region Handler Functions
		/// <summary>
		/// Duplicates the given template to the given library.
		/// </summary>
		[Description("Duplicates the given template to the given library.")]
		internal static bool DuplicateTemplate(LibraryDatabase database, Library library, Template template)
		{
			// A null library or one whose ObjectId is not in database.LibraryObjects is rejected
			// with a Failure-severity exception.
			if((library == null) || (!database.LibraryObjects.Contains(library.ObjectId)))
			{
				throw new TemplateDuplicateException(TemplateDuplicateSeverityType.Failure, "Invalid library object");
			}
			// The template gets the same check against database.TemplateObjects.
			if((template == null) || (!database.TemplateObjects.Contains(template.ObjectId)))
			{
				throw new TemplateDuplicateException(TemplateDuplicateSeverityType.Failure, "Invalid template object");
			}

			// Returns whatever the shared duplicate routine returns, marked as a Duplicate action
			// rather than a Drop.
			return TemplateMergeHandler.CopyTemplateToLibraryAsDuplicate(database, library, template, TemplateMergeAction.Duplicate);
		}
		#endregion
	}

}
