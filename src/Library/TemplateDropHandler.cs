/*
 * Works out and carries out the drop of a template package onto a library. Both static methods
 * walk the same decision tree: is the package from the same library file as the database, and is
 * the target library null, the package's own library, or another one. GetTemplatePackageDragEffect
 * maps the held S, C and A flags and the allowed effects to one effect. HandleTemplatePackageDrop
 * then acts on the chosen effect through the TemplateMergeHandler copy methods, returning false
 * where the effect does not apply.
 */
using System;
using System.ComponentModel;
using IxdaLio.Serialization ;
using System.Windows.Forms ;

using IxdaLio.DrariRix.Clipboard;
using DragKeyStates = IxdaLio.Utility.DragKeyStates ;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Handles template drop operations.
	/// </summary>
	[Description("Template Drop Handler class.")]
	internal class TemplateDropHandler
	{
		#region Constructors/Destructors
		/// <summary>
		/// Creates a <see cref="TemplateDropHandler"/>.
		/// </summary>
		[Description("Constructor.")]
		private TemplateDropHandler()
		{
		}
		#endregion

		#region Handler Functions
		/// <summary>
		/// Gets the drag drop effect to use for a template package drop.
		/// </summary>
		[Description("Gets the drag effect for a library package drop with the given keys and allowed effects.")]
		internal static DragDropEffects GetTemplatePackageDragEffect(LibraryDatabase database, Library library, IDataObject dataObject, DragKeyStates keys, DragDropEffects allowedEffects)
		{
			// Both methods reject any non-package data object with a Failure-severity exception
			// instead of returning a result.
			if(!TemplatePackageDataObject.IsTemplatePackage(dataObject))
			{
				throw new TemplateDropException(TemplateDropSeverityType.Failure, "Invalid data object");
			}

			// The file names are compared case-insensitively, so "Lib.XML" and "lib.xml" count as
			// the same library.
			if(TemplatePackageDataObject.GetTemplatePackageLibraryFilename(dataObject).ToLower() == database.LibraryFilename.ToLower())
			{
				//This object is from the same library
				Guid objectId = TemplatePackageDataObject.GetTemplatePackageLibraryId(dataObject);

				// A null library is handled separately because library.ObjectId cannot be read in
				// that case.
				if(library == null)
				{
					if(objectId != Guid.Empty)
					{
						// Only the S, C and A bits are kept, so any other key-state bits are
						// ignored; with none of the three held, a Move is offered if the source
						// allows it.
						if((((int)keys & (int)(DragKeyStates.S | DragKeyStates.C | DragKeyStates.A) ) == 0) && ((allowedEffects & DragDropEffects.Move) == DragDropEffects.Move))
						{
							return DragDropEffects.Move;
						}
						// Holding C alone also gives Move; C together with S gives nothing here.
						if((((int)keys & (int)(DragKeyStates.S | DragKeyStates.C | DragKeyStates.A) ) == (int)DragKeyStates.C) && ((allowedEffects & DragDropEffects.Move) == DragDropEffects.Move))
						{
							return DragDropEffects.Move;
						}									
					}
					else
					{
						// A package with an empty library id only accepts a Copy, and only while S
						// alone is held.
						if((((int)keys & (int)(DragKeyStates.S | DragKeyStates.C | DragKeyStates.A) ) == (int)DragKeyStates.S) && ((allowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy))
						{
							return DragDropEffects.Copy;
						}			
					}
				}
				else if(objectId != library.ObjectId)
				{
					// When the drop target is a different library in the same file, no keys or S
					// alone give Copy, while C alone gives Move.
					if((((int)keys & (int)(DragKeyStates.S | DragKeyStates.C | DragKeyStates.A) ) == 0) && ((allowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy))
					{
						return DragDropEffects.Copy;
					}
					if((((int)keys & (int)(DragKeyStates.S | DragKeyStates.C | DragKeyStates.A) ) == (int)DragKeyStates.S) && ((allowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy))
					{
						return DragDropEffects.Copy;
					}
					if((((int)keys & (int)(DragKeyStates.S | DragKeyStates.C | DragKeyStates.A) ) == (int)DragKeyStates.C) && ((allowedEffects & DragDropEffects.Move) == DragDropEffects.Move))
					{
						return DragDropEffects.Move;
					}
				}
				else
				{
					// When the package is dropped back onto its own library, only S alone produces
					// an effect, which is Copy.
					if((((int)keys & (int)(DragKeyStates.S | DragKeyStates.C | DragKeyStates.A) ) == (int)DragKeyStates.S) && ((allowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy))
					{
						return DragDropEffects.Copy;
					}
				}
			}
			else
			{
				// Packages from another library file follow the same key mapping as a drop onto a
				// different library in the same file.
				if((((int)keys & (int)(DragKeyStates.S | DragKeyStates.C | DragKeyStates.A) ) == 0) && ((allowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy))
				{
					return DragDropEffects.Copy;
				}
				if((((int)keys & (int)(DragKeyStates.S | DragKeyStates.C | DragKeyStates.A) ) == (int)DragKeyStates.S) && ((allowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy))
				{
					return DragDropEffects.Copy;
				}
				if((((int)keys & (int)(DragKeyStates.S | DragKeyStates.C | DragKeyStates.A) ) == (int)DragKeyStates.C) && ((allowedEffects & DragDropEffects.Move) == DragDropEffects.Move))
				{
					return DragDropEffects.Move;
				}
			}
			// This is reached for any unlisted combination, for example S and C held together, or
			// a needed effect missing from allowedEffects.
			return DragDropEffects.None;
		}


		/// <summary>
		/// Handles a package drop.
		/// </summary>
		[Description("Handles a library package drop.")]
		internal static bool HandleTemplatePackageDrop(LibraryDatabase database, Library library, IDataObject dataObject, DragDropEffects dropEffect)
		{
			if(!TemplatePackageDataObject.IsTemplatePackage(dataObject))
			{
				throw new TemplateDropException(TemplateDropSeverityType.Failure, "Invalid data object");
			}

			// The same-file test must match GetTemplatePackageDragEffect, so that the effect
			// chosen during the drag leads to the matching action here.
			if(TemplatePackageDataObject.GetTemplatePackageLibraryFilename(dataObject).ToLower() == database.LibraryFilename.ToLower())
			{
				//This object is from the same library
				Guid objectId = TemplatePackageDataObject.GetTemplatePackageLibraryId(dataObject);

				if(library != null)
				{
					// A drop onto the template's own library can only be a Copy, which creates a
					// duplicate.
					if(objectId == library.ObjectId)
					{
						if(dropEffect == DragDropEffects.Copy)
						{
							return TemplateMergeHandler.CopyTemplateToLibraryAsDuplicate(database, library, dataObject, TemplateMergeAction.Drop);
						}
						return false;
					}
					else
					{
						//Move/Copy this template to the new library
						if((dropEffect == DragDropEffects.Copy) || (dropEffect == DragDropEffects.Move))
						{
							// Copy and Move both go through CopyTemplateToLibrary.
							return TemplateMergeHandler.CopyTemplateToLibrary(database, library, dataObject, TemplateMergeAction.Drop);
						}
						return false;
					}
				}
				else
				{
					//Library == null, No namespace selected
					if(objectId != Guid.Empty)
					{
						// With no library selected and a non-empty source id, only Move is acted
						// on.
						if(dropEffect == DragDropEffects.Move)
						{
							return TemplateMergeHandler.CopyTemplateToLibrary(database, library, dataObject, TemplateMergeAction.Drop);
						}
						return false;
					}
					else
					{
						// An empty source id with Copy is duplicated, matching the S-only Copy
						// case offered during the drag.
						if(dropEffect == DragDropEffects.Copy)
						{
							return TemplateMergeHandler.CopyTemplateToLibraryAsDuplicate(database, library, dataObject, TemplateMergeAction.Drop);
						}
						return false;
					}
				}
			}
			else
			{
				//All other cases (from one library to another) is handled the same way
				if((dropEffect == DragDropEffects.Copy) || (dropEffect == DragDropEffects.Move))
				{
					// Cross-file drops treat Copy and Move the same way.
					return TemplateMergeHandler.CopyTemplateToLibrary(database, library, dataObject, TemplateMergeAction.Drop);
				}
				return false;
			}
		}
		#endregion
	}

}
