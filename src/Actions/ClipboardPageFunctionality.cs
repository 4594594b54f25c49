/*
 * Routes clipboard commands for a single page: CanExecute reports whether cut, copy, paste or
 * delete is available, and the Execute overloads carry them out. Cut, copy and delete wrap the
 * page in a one-item collection and hand it to DocumentFunctionality. Paste reads the system
 * clipboard itself and picks a handler by testing formats in a fixed order: element clipping,
 * layer clipping, template package, text, then bitmap. CanExecutePaste tests the same formats in
 * the same order, so the result type it reports matches the branch Execute later takes. Paste
 * failures appear in a message box titled from the top-level control, and only when the process
 * runs interactively.
 */
using System;
using System.Windows.Forms;

using IxdaLio.DrariRix.Clipboard;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Library;
using IxdaLio.Utility;


namespace IxdaLio.DrariRix.Actions
{
	#region Class ClipboardPageFunctionality
	/// <summary>
	/// This class is a helper class for the page clipboard operation.
	/// It handles the cut, copy and paste when a page is activated.
	/// </summary>
	public class ClipboardPageFunctionality
	{
		#region Constructor
		
		/// <summary>
		/// Private so the class cannot be instantiated; all its methods are static.
		/// </summary>
		private	ClipboardPageFunctionality()
		{
		}
		
		#endregion Constructor


		#region Internal operation methods

		/// <summary>
		/// Determines if a page can execute a clipboard operation.
		/// </summary>
		public static bool CanExecute(Page page, ClipboardOperation operation)
		{
			// Cut, copy and delete defer to PageClipping's checks for the page, while paste
			// depends only on what the clipboard holds. An unrecognized operation yields false
			// here, whereas Execute throws for it.
			switch (operation)
			{
				case ClipboardOperation.Cut:

					return PageClipping.CanCutPage(page);

				case ClipboardOperation.Copy:

					return PageClipping.CanCopyPage(page);

				case ClipboardOperation.Paste:

					Type resultType;
					// Only the presence of a pasteable format matters here, so the reported type
					// is discarded.
					return CanExecutePaste(page,out resultType);

				case ClipboardOperation.Delete:

					return PageClipping.CanDeletePage(page);

				default:

					return false;
			}
		}


		/// <summary>
		/// Determines if the page can execute the paste clipboard operation.
		/// </summary>
		public static bool CanExecutePaste(Page page, out Type resultType)
		{
			// Drops the source type for callers that only need the kind of object a paste would
			// create.
			Type sourceType;
			return CanExecutePaste(page, out resultType, out sourceType);
		}

		/// <summary>
		/// Determines if the page can execute the paste clipboard operation.
		/// </summary>
		public static bool CanExecutePaste(Page page, out Type resultType, out Type sourceType)
		{
			// Both outputs are cleared first, so every false return leaves them null.
			resultType = null;
			sourceType = null;

			IDataObject dataObject = null;

			// Clipboard.GetDataObject can throw, for example when another process holds the
			// clipboard or the thread is not STA. Any such failure is reported as nothing to paste
			// rather than as an exception.
			try
			{
				dataObject = System.Windows.Forms.Clipboard.GetDataObject();

				if (dataObject == null)
					return false;
			}
			catch
			{
				return false;
			}

			// element clipping ?
			if (ElementClippingDataObject.IsElementClipping(dataObject))
			{
				resultType = typeof(Element);
				sourceType = typeof(ElementClipping);
				return true;
			}

			// layer clipping ?
			if (LayerClippingDataObject.IsLayerClipping(dataObject))
			{
				// Layer clippings are the only format that produces a Layer rather than an
				// Element.
				resultType = typeof(Layer);
				sourceType = typeof(LayerClipping);
				return true;
			}

			// template package ?
			if (TemplatePackageDataObject.IsTemplatePackage(dataObject))
			{
				// A template package also yields an Element but reports Template as its source, so
				// callers can tell it apart from an element clipping.
				resultType = typeof(Element);
				sourceType = typeof(Template);
				return true;
			}

			// string ?
			if (dataObject.GetDataPresent(typeof(string)))
			{
				resultType = typeof(Element);
				sourceType = typeof(string);
				return true;
			}

			// bitmap ?
			if (dataObject.GetDataPresent(DataFormats.Bitmap))
			{
				// Reached only when no earlier format matched. A clipboard offering both text and
				// a bitmap therefore reports Element with sourceType string.
				resultType = typeof(Element);
				sourceType = typeof(System.Drawing.Bitmap);
				return true;
			}

			// No supported format was found, so both outputs stay null.
			return false;
		}

		/// <summary>
		/// Executes a clipboard operation.
		/// </summary>
		public static void Execute(Control topLevelControl, Page page, ClipboardOperation operation)
		{
			// The DocumentFunctionality methods take collections, so the single page is wrapped in
			// one.
			SimplePageCollection pages = new SimplePageCollection();
			pages.Add(page);

			switch (operation)
			{
				case ClipboardOperation.Cut:

					// DocumentFunctionality throws InvalidOperationException when PageClipping
					// rejects the collection, and this method does not catch it.
					DocumentFunctionality.CutPages(pages);
					break;

				case ClipboardOperation.Copy:

					DocumentFunctionality.CopyPages(pages);
					break;

				case ClipboardOperation.Paste:
				{
					IDataObject dataObject = null;

					try
					{
						// The clipboard is read again here rather than reusing a CanExecutePaste
						// result, so the branch reflects the content at the moment of pasting.
						dataObject = System.Windows.Forms.Clipboard.GetDataObject();

						if (dataObject != null)
						{
							// element clipping ?
							if (ElementClippingDataObject.IsElementClipping(dataObject))
							{
								// The clipping comes from a static accessor, not from dataObject.
								// A null result, or one that cannot be pasted into this page's
								// document, shows an error and pastes nothing.
								ElementClipping clipping = ElementClippingDataObject.GetClipboardElementClipping();
								if (clipping != null && clipping.CanPasteToDocument(page.Document))
									ClipboardFunctionality.PasteElementClipping(page, clipping);
								else
								{
									if (Environment.UserInteractive)
									{
										MessageBox.Show("Failed to retrieve the element clipping from the clipboard",
											TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
								}
							}
							// layer clipping ?
							else if (LayerClippingDataObject.IsLayerClipping(dataObject))
							{
								// Same rule as for element clippings: a null clipping, or one
								// incompatible with page.Document, shows an error and pastes
								// nothing.
								LayerClipping clipping = LayerClippingDataObject.GetClipboardLayerClipping();
								if (clipping != null && clipping.CanPasteToDocument(page.Document))
									ClipboardFunctionality.PasteLayerClipping(page, clipping);
								else
								{
									if (Environment.UserInteractive)
									{
										MessageBox.Show("Failed to retrieve the layer clipping from the clipboard",
											TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
								}
							}
							// template package ?
							else if (TemplatePackageDataObject.IsTemplatePackage(dataObject))
							{
								// Assemblies the template references are copied into the
								// application's assembly path before the template object is read.
								// The copy happens even when the object then turns out to be null.
								System.Collections.Specialized.StringCollection packageAssemblies = TemplatePackageDataObject.GetTemplateReferencedAssemblyLocations(dataObject);
								AssemblyMover.CopyAssembliesToLocation(packageAssemblies, AssemblyLocationHelper.GetAssemblyPath());

								Template packageObject = TemplatePackageDataObject.GetTemplatePackageObject(dataObject);
								if (packageObject != null)
									packageObject.PasteToPage(page);
								else
								{
									if (Environment.UserInteractive)
									{
										MessageBox.Show("Failed to retrieve the element clipping from the clipboard",
											TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
								}
							}
							// string ?
							else if (dataObject.GetDataPresent(typeof(string)))
							{
								// Text that is present but does not come back as a string gives
								// null and the text error message.
								string text = dataObject.GetData(typeof(string)) as string;
								if (text != null)
									ClipboardFunctionality.PasteStringElement(page, text);
								else
								{
									if (Environment.UserInteractive)
									{
										MessageBox.Show("Failed to retrieve the text from the clipboard",
											TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
								}
							}
							// bitmap ?
							else if (dataObject.GetDataPresent(DataFormats.Bitmap))
							{
								// Bitmap data is requested in DataFormats.Bitmap and cast to
								// Image; a failed cast gives null and the image error message.
								System.Drawing.Image image = dataObject.GetData(DataFormats.Bitmap) as System.Drawing.Image;
								if (image != null)
									ClipboardFunctionality.PasteImageElement(page, image);
								else
								{
									if (Environment.UserInteractive)
									{
										MessageBox.Show("Failed to retrieve the image from the clipboard",
											TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
								}
							}
							else
								throw new InvalidOperationException("Page cannot execute the clipboard operation");
						}
						else
						{
							// A null data object is reported with a message and does not throw.
							if (Environment.UserInteractive)
							{
								MessageBox.Show("Failed to retrieve the clipboard data",
									TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
						}
					}
					catch
					{
						// Every exception in the paste path lands here, including the
						// InvalidOperationException thrown when no supported format is found.
						// Paste failures therefore stop in this method and are all reported with
						// this one message.
						if (Environment.UserInteractive)
						{
							MessageBox.Show("Failed to retrieve the clipboard data",
								TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
						}

					}
					break;
				}

				case ClipboardOperation.Delete:

					// Deletion goes through DocumentFunctionality, which wraps it in an atomic
					// action.
					DocumentFunctionality.DeletePages(pages);
					break;

				default:

					// Unlike CanExecute, which returns false for an unknown operation, this method
					// treats one as an error.
					throw new InvalidOperationException("Page cannot execute the clipboard operation");
			}

		}

		/// <summary>
		/// Executes a clipboard operation.
		/// </summary>
		public static void Execute(Control topLevelControl, Page page, Point2D location, ClipboardOperation operation)
		{
			SimplePageCollection pages = new SimplePageCollection();
			pages.Add(page);

			switch (operation)
			{
				// Only paste is supported with a location; any other operation throws below.
				case ClipboardOperation.Paste:
				{
					IDataObject dataObject = null;

					try
					{
						dataObject = System.Windows.Forms.Clipboard.GetDataObject();

						if (dataObject != null)
						{
							// element clipping ?
							if (ElementClippingDataObject.IsElementClipping(dataObject))
							{
								// Element clippings, templates, text and images are placed at
								// location, following the same format order as the overload
								// without a location.
								ElementClipping clipping = ElementClippingDataObject.GetClipboardElementClipping();
								if (clipping != null && clipping.CanPasteToDocument(page.Document))
									ClipboardFunctionality.PasteElementClipping(page,location, clipping);
								else
								{
									if (Environment.UserInteractive)
									{
										MessageBox.Show("Failed to retrieve the element clipping from the clipboard",
											TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
								}
							}
							// layer clipping ?
							else if (LayerClippingDataObject.IsLayerClipping(dataObject))
							{
								// Layer clippings are pasted without the location, exactly as in
								// the overload that takes none.
								LayerClipping clipping = LayerClippingDataObject.GetClipboardLayerClipping();
								if (clipping != null && clipping.CanPasteToDocument(page.Document))
									ClipboardFunctionality.PasteLayerClipping(page, clipping);
								else
								{
									if (Environment.UserInteractive)
									{
										MessageBox.Show("Failed to retrieve the layer clipping from the clipboard",
											TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
								}
							}
							// template package ?
							else if (TemplatePackageDataObject.IsTemplatePackage(dataObject))
							{
								System.Collections.Specialized.StringCollection packageAssemblies = TemplatePackageDataObject.GetTemplateReferencedAssemblyLocations(dataObject);
								AssemblyMover.CopyAssembliesToLocation(packageAssemblies, AssemblyLocationHelper.GetAssemblyPath());

								Template packageObject = TemplatePackageDataObject.GetTemplatePackageObject(dataObject);
								// The template is pasted at the given location, after its
								// referenced assemblies have been copied.
								if (packageObject != null)
									packageObject.PasteToPage(page, location);
								else
								{
									if (Environment.UserInteractive)
									{
										MessageBox.Show("Failed to retrieve the element clipping from the clipboard",
											TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
								}
							}
							// string ?
							else if (dataObject.GetDataPresent(typeof(string)))
							{
								string text = dataObject.GetData(typeof(string)) as string;
								if (text != null)
									ClipboardFunctionality.PasteStringElement(page, location, text);
								else
								{
									if (Environment.UserInteractive)
									{
										MessageBox.Show("Failed to retrieve the text from the clipboard",
											TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
								}
							}
							// bitmap ?
							else if (dataObject.GetDataPresent(DataFormats.Bitmap))
							{
								System.Drawing.Image image = dataObject.GetData(DataFormats.Bitmap) as System.Drawing.Image;
								if (image != null)
									ClipboardFunctionality.PasteImageElement(page, location, image);
								else
								{
									if (Environment.UserInteractive)
									{
										MessageBox.Show("Failed to retrieve the image from the clipboard",
											TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
									}
								}
							}
							else
								throw new InvalidOperationException("Page cannot execute the clipboard operation");
						}
						else
						{
							if (Environment.UserInteractive)
							{
								MessageBox.Show("Failed to retrieve the clipboard data",
									TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
						}
					}
					catch
					{
						// As in the overload without a location, this catch absorbs every
						// exception from reading or pasting, including the unsupported-format
						// throw above.
						if (Environment.UserInteractive)
						{
							MessageBox.Show("Failed to retrieve the clipboard data",
								TitleStripper.GetStrippedTitle(topLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Error);
						}

					}
					break;
				}

				default:

					// Cut, copy and delete are not available through this overload.
					throw new InvalidOperationException("Page cannot execute the clipboard operation");
			}
		}

		#endregion Internal operation methods
	}
	#endregion Class ClipboardPageFunctionality
}
