/*
 * Performs document-level page commands: adding or inserting a new page after a page setup dialog,
 * and copying, cutting or deleting a set of pages through PageClipping. Changes to the document
 * are wrapped in start and end atomic-action events on the document's host id, raised only once
 * the command is going ahead. Copy and cut first put the pages in document order with
 * SortPagesByPageOrder, which uses the private index comparer, and then place the clipping on the
 * system clipboard.
 */
using System;
using System.Collections;

using IxdaLio.DrariRix.Clipboard;
using IxdaLio.DrariRix.Design;


namespace IxdaLio.DrariRix.Actions
{
	#region Class DocumentFunctionality
	/// <summary>
	/// This class implements the general functionalities
	/// for a document object.
	/// </summary>
	public sealed class DocumentFunctionality
	{
		#region Constructor

		private	DocumentFunctionality()
		{
		}
		
		#endregion Constructor
		

		#region Static operation methods

		/// <summary>
		/// Adds a new page into the document.
		/// </summary>
		public static void AddPage(Document document)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			Page page = new Page();
			// The name is generated against the document's existing pages before the page is
			// added.
			page.Name = ObjectNameGenerator.CreateUniqueObjectName(page, document.Pages);
			PageSetupDialog1 dialog = new PageSetupDialog1(page, false);

			// A cancelled dialog adds nothing and raises no action events; the new page object is
			// simply dropped.
			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				ActionUtility.RaiseStartAtomicActionEvent(document.DiagramHostInstanceId, "Add Page", "Add a new page into the document");

				document.Pages.Add(page);
				// The new page becomes active inside the same atomic action as its addition.
				document.ActivePage = page;

				ActionUtility.RaiseEndAtomicActionEvent(document.DiagramHostInstanceId, false);
			}
		}

		/// <summary>
		/// Copies pages to the clipboard.
		/// </summary>
		public static void CopyPages(SimplePageCollection pages)
		{
			if (PageClipping.CanCopyPages(pages) == false)
				throw new InvalidOperationException("Cannot copy pages");

			PageClipping pageClipping = new PageClipping();
			// Order is taken from the first page's document. For example, pages selected as
			// indexes 3 then 1 are copied as 1 then 3.
			pageClipping.CopyPages(SortPagesByPageOrder(pages[0].Document, pages));
			PageClippingDataObject.SetClipboardPageClipping(pageClipping);
		}

		/// <summary>
		/// Cuts pages to the clipboard.
		/// </summary>
		public static void CutPages(SimplePageCollection pages)
		{
			if (PageClipping.CanCutPages(pages) == false)
				throw new InvalidOperationException("Cannot cut pages");

            Document document = pages[0].Document;
            // The labels become plural when more than one page is cut, for example "Cut the
            // Pages".
            ActionUtility.RaiseStartAtomicActionEvent(document.DiagramHostInstanceId, "Cut the Page" + (pages.Count > 1 ? "s" : ""),
                "Cut the page" + (pages.Count > 1 ? "s" : "") + " from the document");

            PageClipping pageClipping = new PageClipping();
			pageClipping.CutPages(SortPagesByPageOrder(document, pages));

            ActionUtility.RaiseEndAtomicActionEvent(document.DiagramHostInstanceId, false);

            // The clipboard is set after the end event, outside the atomic action.
            PageClippingDataObject.SetClipboardPageClipping(pageClipping);
        }

		/// <summary>
		/// Deletes pages from the document.
		/// </summary>
		public static void DeletePages(SimplePageCollection pages)
		{
			if (PageClipping.CanDeletePages(pages) == false)
				throw new InvalidOperationException("Cannot delete pages");

            Document document = pages[0].Document;
            ActionUtility.RaiseStartAtomicActionEvent(document.DiagramHostInstanceId, "Delete the Page" + (pages.Count > 1 ? "s" : ""),
                "Delete the page" + (pages.Count > 1 ? "s" : "") + " from the document");

            PageClipping pageClipping = new PageClipping();
			// Deletion uses the pages in the order given, unlike copy and cut, which sort them
			// first.
			pageClipping.DeletePages(pages);

            ActionUtility.RaiseEndAtomicActionEvent(document.DiagramHostInstanceId, false);
        }

        /// <summary>
        /// Inserts a new page at specified index.
        /// </summary>
        public static void InsertPage(Document document, int index)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			// index may equal PageCount, which inserts after the last page; with 3 pages the valid
			// range is 0 to 3.
			if (index < 0 || index > document.PageCount)
				throw new ArgumentOutOfRangeException("index");

			Page page = new Page();
			page.Name = ObjectNameGenerator.CreateUniqueObjectName(page, document.Pages);
			PageSetupDialog1 dialog = new PageSetupDialog1(page, false);

			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				ActionUtility.RaiseStartAtomicActionEvent(document.DiagramHostInstanceId, "Add Page", "Add a new page into the document");

				document.Pages.Insert(index, page);
				document.ActivePage = page;

				ActionUtility.RaiseEndAtomicActionEvent(document.DiagramHostInstanceId, false);
			}
		}

		/// <summary>
		/// Sorts a collection of pages using their page order within the document.
		/// </summary>
		public static SimplePageCollection SortPagesByPageOrder(Document document, SimplePageCollection pages)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			if (pages == null)
				throw new ArgumentNullException("pages");
			// An empty collection is rejected rather than returning an empty result.
			if (pages.Count == 0)
				throw new ArgumentException("Invalid collection of pages", "pages");

			// Sorting a copied array leaves the caller's collection in its original order.
			Page[] pagesArray = new Page[pages.Count];
			pages.CopyTo(pagesArray, 0);
            Array.Sort(pagesArray, new PageOrderComparer(document, false));

            return new SimplePageCollection(pagesArray);
		}

		#endregion Static operation methods


		#region Internal classes

		/// <summary>
		/// Page Order Comparer class.
		/// </summary>
		private class PageOrderComparer : IComparer
		{
			/// <summary>
			/// The document to use as the comparer reference.
			/// </summary>
			private Document document;
			/// <summary>
			/// The reverse order flag.
			/// </summary>
			private bool reverseOrder;

			/// <summary>
			/// Constructor.
			/// </summary>
			public PageOrderComparer(Document document, bool reverseOrder)
			{
				this.document = document;
				this.reverseOrder = reverseOrder;
			}

			/// <summary>
			/// Compares two object to determine sorting order.
			/// </summary>
			public int Compare(object x, object y)
			{
                if (!(x is Page))
                    throw new ArgumentException("x must be Page object");
                if (!(y is Page))
                    throw new ArgumentException("y must be Page object");

                // The same instance compares equal without looking up any indexes.
                if (x == y)
                    return 0;

				// The result is the difference of the two pages' positions in document.Pages.
				// Pages at indexes 4 and 1 give 3, placing x after y; reverseOrder swaps the
				// operands to give -3.
				if (reverseOrder)
                    return document.Pages.IndexOf(y as Page) - document.Pages.IndexOf(x as Page);

                return document.Pages.IndexOf(x as Page) - document.Pages.IndexOf(y as Page);
			}
		}

		#endregion
	}
	#endregion Class DocumentFunctionality
}
