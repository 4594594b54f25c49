namespace IxdaLio.DrariRix.Actions
{
	using IxdaLio.DrariRix;
	using IxdaLio.DrariRix.Clipboard;
	using IxdaLio.DrariRix.Library;
	using IxdaLio.Serialization;
	using IxdaLio.ToolBox;
	using IxdaLio.Utility;

	/// <summary>
	/// This class provides and implements the Document Clipboard Operation Functionality.
	/// </summary>
	public class ClipboardDocumentFunctionality
	{
		#region Construction
		/// <summary>
		/// This function prevents public construction of the object.
		/// </summary>
		private ClipboardDocumentFunctionality()
		{
		}
		#endregion

		#region Public interface functionality
		/// <summary>
		/// This function determines if the specified Document can execute the given clipboard operation.
		/// </summary>
		/// <param name="document">The Document to inquire</param>
		/// <param name="operation">The operation to modify the Document with this operation</param>
		/// <returns>True if the Document can execute the ClipboardOperation, false if it cannot execute the ClipboardOperation</returns>
		public static bool CanExecute(Document document, ClipboardOperation operation)
		{
			switch (operation)
			{
				case ClipboardOperation.Cut:
					// documents do not cut 
					return false;

				case ClipboardOperation.Copy:
					// documents do not copy
					return false;

				case ClipboardOperation.Paste:
					System.Type resultType;
					// Only Paste can succeed for a document, and only when a page clipping is on
					// the clipboard.
					return CanExecutePaste(document, out resultType);

				case ClipboardOperation.Delete:
					// documents do not delete
					return false;

				default:
					// illegal operation
					return false;
			}
		}

		/// <summary>
		/// This function determines if the document can execute the paste clipboard operation.
		/// </summary>
		/// <param name="document">The Document to inquire.</param>
		/// <param name="resultType">The result type of the paste operation.</param>
		/// <returns>True if the Document can execute the Paste operation, false if it cannot execute the Paste operation.</returns>
		[System.ComponentModel.Description("Determines if the document can execute the paste clipboard operation.")]
		public static bool CanExecutePaste(Document document, out System.Type resultType)
		{
			resultType = null;
			System.Windows.Forms.IDataObject dataObject = null;

			// A clipboard that cannot be read is treated as nothing to paste.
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

			if (PageClippingDataObject.IsPageClipping(dataObject))
			{
				resultType = typeof(Page);
				return true;
			}

			// cannot paste in the clipboard data
			return false;
		}

		/// <summary>
		/// This function executes the clipboard operation given for the Document.
		/// </summary>
		/// <param name="topLevelControl">The control to use as the parent for message dialogs.</param>
		/// <param name="document">The Document to execute the operation on.</param>
		/// <param name="operation">The operation to execute on the Document.</param>
		public static void Execute(System.Windows.Forms.Control topLevelControl, Document document, ClipboardOperation operation)
		{
			switch (operation)
			{
				case ClipboardOperation.Cut:
					// documents do not cut 
					throw new System.InvalidOperationException("Document cannot execute the clipboard operation");

				case ClipboardOperation.Copy:
					// documents do not copy
					throw new System.InvalidOperationException("Document cannot execute the clipboard operation");

				case ClipboardOperation.Paste:
					System.Windows.Forms.IDataObject dataObject = null;

					try
					{
						// get the clipboard data
						dataObject = System.Windows.Forms.Clipboard.GetDataObject();

						if (dataObject != null)
						{
							if (PageClippingDataObject.IsPageClipping(dataObject))
							{
								// get the clipboard page
								PageClipping page = PageClippingDataObject.GetClipboardPageClipping();

								// A clipping that cannot be retrieved and one that the document
								// rejects lead to the same message.
								if ((page != null) && page.CanPasteToDocument(document))
								{
									// paste the operation with the page
									ClipboardFunctionality.PastePageClipping(document, page);
								}
								else
								{
									// Message boxes are shown only in interactive sessions;
									// otherwise failures pass silently.
									if (System.Environment.UserInteractive)
									{
										System.Windows.Forms.MessageBox.Show("Failed to retrieve the page clipping from the clipboard", TitleStripper.GetStrippedTitle(topLevelControl), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
									}
								}
							}
							else
							{
								// documents do not paste elements
								throw new System.InvalidOperationException("Document cannot execute the clipboard operation");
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
					break;

				case ClipboardOperation.Delete:
					// documents do not delete
					throw new System.InvalidOperationException("Document cannot execute the clipboard operation");

				default:
					// illegal operation
					throw new System.InvalidOperationException("Document cannot execute the clipboard operation");
			}
		}
		#endregion
	}
}
