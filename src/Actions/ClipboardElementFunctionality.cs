namespace IxdaLio.DrariRix.Actions
{
	using System.Drawing;
	using System.Data;
	using IxdaLio.DrariRix;
	using IxdaLio.DrariRix.Clipboard;
	using IxdaLio.DrariRix.Library;
	using IxdaLio.Serialization;
	using IxdaLio.ToolBox;
	using IxdaLio.Utility;

	/// <summary>
	/// This class provides and implements the Element Clipboard Operation Functionality.
	/// </summary>
	public class ClipboardElementFunctionality
	{
		#region Construction
		/// <summary>
		/// This function prevents public construction of the object.
		/// </summary>
		private ClipboardElementFunctionality()
		{
		}
		#endregion

		#region Public interface functionality
		/// <summary>
		/// This function determines if the specified Element can execute the given clipboard operation.
		/// </summary>
		/// <param name="element">The Element to inquire.</param>
		/// <param name="operation">The operation to modify the Element with this operation.</param>
		/// <returns>True if the Element can execute the ClipboardOperation, false if it cannot execute the ClipboardOperation.</returns>
		public static bool CanExecute(Element element, ClipboardOperation operation)
		{
			switch (operation)
			{
				case ClipboardOperation.Cut:
					// check to see if we can cut the element
					return ElementClipping.CanCutElement(element);

				case ClipboardOperation.Copy:
					// check to see if we can copy the element
					return ElementClipping.CanCopyElement(element);

				case ClipboardOperation.Paste:
					// check to see if we can paste the element
					System.Type resultType;
					return CanExecutePaste(element, out resultType);

				case ClipboardOperation.Delete:
					// check to see if we can delete the element
					return ElementClipping.CanDeleteElement(element);

				default:
					// illegal operation
					return false;
			}
		}

		/// <summary>
		/// This function determines if the element can execute the paste clipboard operation.
		/// </summary>
		/// <param name="element">The Element to inquire.</param>
		/// <param name="resultType">The result type of the paste operation.</param>
		/// <returns>True if the Element can execute the Paste operation, false if it cannot execute the Paste operation.</returns>
		[System.ComponentModel.Description("Determines if the element can execute the paste clipboard operation.")]
		public static bool CanExecutePaste(Element element, out System.Type resultType)
		{
			System.Type sourceType;
			return ClipboardElementFunctionality.CanExecutePaste(element, out resultType, out sourceType);
		}
		
		/// <summary>
		/// This function determines if the element can execute the paste clipboard operation.
		/// </summary>
		/// <param name="element">The Element to inquire.</param>
		/// <param name="resultType">The result type of the paste operation.</param>
		/// <param name="sourceType">The source type of the paste operation.</param>
		/// <returns>True if the Element can execute the Paste operation, false if it cannot execute the Paste operation.</returns>
		[System.ComponentModel.Description("Determines if the element can execute the paste clipboard operation.")]
		public static bool CanExecutePaste(Element element, out System.Type resultType, out System.Type sourceType)
		{
			resultType = null;
			sourceType = null;

			// Only element containers can receive a paste; any other element always answers false.
			if ((element as ElementContainer) != null)
			{
				if ((element as ElementContainer).Locked)
				{
					// cannot paste to a "locked" container
					return false;
				}

				System.Windows.Forms.IDataObject dataObject = null;

				try
				{
					// get the clipboard data
					dataObject = System.Windows.Forms.Clipboard.GetDataObject();

					if (dataObject == null)
					{
						return false;
					}
				}
				catch
				{
					return false;
				}

				// The order of checks sets priority: element clipping, then template package, then
				// text, then bitmap. A data object offering several formats is pasted as the first
				// match, and Execute must keep the same order.
				if (ElementClippingDataObject.IsElementClipping(dataObject))
				{
					// can paste an element clipping
					resultType = typeof(Element);
					sourceType = typeof(ElementClipping);
					return true;
				}
				else if (TemplatePackageDataObject.IsTemplatePackage(dataObject))
				{
					// can paste a template package
					resultType = typeof(Element);
					sourceType = typeof(Template);
					return true;
				}
				else if (dataObject.GetDataPresent(typeof(string)))
				{
					// can paste a string data object
					resultType = typeof(Element);
					sourceType = typeof(string);
					return true;
				}
				else if (dataObject.GetDataPresent(System.Windows.Forms.DataFormats.Bitmap))
				{
					// can paste a bitmap image data object
					resultType = typeof(Element);
					sourceType = typeof(Bitmap);
					return true;
				}
			}

			// cannot paste in the clipboard data
			return false;
		}
		
		/// <summary>
		/// This function executes the clipboard operation given for the Element.
		/// </summary>
		/// <param name="topLevelControl">The control to use as the parent for message dialogs.</param>
		/// <param name="element">The Element to execute the operation on.</param>
		/// <param name="operation">The operation to execute on the Element.</param>
		public static void Execute(System.Windows.Forms.Control topLevelControl, Element element, ClipboardOperation operation)
		{
			// The single element is wrapped in a collection so cut, copy and delete reuse the
			// page-level routines.
			SimpleElementCollection collection = new SimpleElementCollection(element);

			switch (operation)
			{
				case ClipboardOperation.Cut:
					// cut the element
					PageFunctionality.CutElements(collection);
					return;

				case ClipboardOperation.Copy:
					// copy the element
					PageFunctionality.CopyElements(collection);
					return;

				case ClipboardOperation.Paste:
					if ((element as ElementContainer) != null)
					{
						if ((element as ElementContainer).Locked)
						{
							// cannot paste to a "locked" container
							if (System.Environment.UserInteractive)
							{
								System.Windows.Forms.MessageBox.Show("The container is locked", TitleStripper.GetStrippedTitle(topLevelControl), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
							}

							return;
						}

						System.Windows.Forms.IDataObject dataObject = null;

						try
						{
							// get the clipboard data
							dataObject = System.Windows.Forms.Clipboard.GetDataObject();

							if (dataObject != null)
							{
								// Checks follow the same order as CanExecutePaste so that the type
								// it reported matches what is pasted here.
								if (ElementClippingDataObject.IsElementClipping(dataObject))
								{
									// get the clipboard element
									ElementClipping clipping = ElementClippingDataObject.GetClipboardElementClipping();

									if ((clipping != null) && clipping.CanPasteToContainer(element as ElementContainer))
									{
										// paste the operation with the element
										ClipboardFunctionality.PasteElementClipping(element as ElementContainer, clipping);
									}
									else
									{
										if (System.Environment.UserInteractive)
										{
											System.Windows.Forms.MessageBox.Show("Failed to retrieve the element clipping from the clipboard", TitleStripper.GetStrippedTitle(topLevelControl), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
										}
									}
								}
								else if (TemplatePackageDataObject.IsTemplatePackage(dataObject))
								{
									// get the clipboard template
									Template template = TemplatePackageDataObject.GetTemplatePackageObject(dataObject);

									if (template != null)
									{
										// paste the template into the container
										template.PasteToContainer(element as ElementContainer);
									}
									else
									{
										if (System.Environment.UserInteractive)
										{
											// A template that fails to load shows the same message
											// as a failed element clipping.
											System.Windows.Forms.MessageBox.Show("Failed to retrieve the element clipping from the clipboard", TitleStripper.GetStrippedTitle(topLevelControl), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
										}
									}
								}
								else if (dataObject.GetDataPresent(typeof(string)))
								{
									// get the clipboard text
									string text = dataObject.GetData(typeof(string)) as string;

									if (text != null)
									{
										// paste the operation with the element
										ClipboardFunctionality.PasteStringElement(element as ElementContainer, text);
									}
									else
									{
										if (System.Environment.UserInteractive)
										{
											System.Windows.Forms.MessageBox.Show("Failed to retrieve the text from the clipboard", TitleStripper.GetStrippedTitle(topLevelControl), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
										}
									}
								}
								else if (dataObject.GetDataPresent(System.Windows.Forms.DataFormats.Bitmap))
								{
									// can paste a bitmap image data object
									Image image = dataObject.GetData(System.Windows.Forms.DataFormats.Bitmap) as Image;

									if (image != null)
									{
										// paste the operation with the element
										ClipboardFunctionality.PasteImageElement(element as ElementContainer, image);
									}
									else
									{
										if (System.Environment.UserInteractive)
										{
											System.Windows.Forms.MessageBox.Show("Failed to retrieve the image from the clipboard", TitleStripper.GetStrippedTitle(topLevelControl), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
										}
									}
								}
								else
								{
									// elements cannot paste other stuff
									throw new System.InvalidOperationException("Element cannot execute the clipboard operation");
								}
							}
							else
							{
								if (System.Environment.UserInteractive)
								{
									System.Windows.Forms.MessageBox.Show("Failed to retrieve the clipboard data", TitleStripper.GetStrippedTitle(topLevelControl), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
								}
							}
						}
						catch
						{
							if (System.Environment.UserInteractive)
							{
								System.Windows.Forms.MessageBox.Show("Failed to retrieve the clipboard data", TitleStripper.GetStrippedTitle(topLevelControl), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
							}
						}
					}
					else
					{
						// cannot paste to this type of element
						throw new System.InvalidOperationException("Element cannot execute the clipboard operation");
					}
					break;

				case ClipboardOperation.Delete:
					// delete the element
					PageFunctionality.DeleteElements(collection);
					return;

				default:
					// illegal operation
					throw new System.InvalidOperationException("Element cannot execute the clipboard operation");
			}
		}
		#endregion
	}
}
