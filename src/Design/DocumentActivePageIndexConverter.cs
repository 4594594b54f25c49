using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Type converter of <see cref="Document.ActivePageIndex"/>: offers -1 (no active page) and the
	/// index of every page of the document, shown with the page name.
	/// </summary>
	[Description("Document Active Page Index Converter class.")]
	public class DocumentActivePageIndexConverter : IndexWithNoneConverter
	{
		/// <summary>
		/// Gets the number of pages of the document being edited.
		/// </summary>
		protected override IList GetItems(ITypeDescriptorContext context)
		{
			Document document = context == null ? null : context.Instance as Document;
			return document == null ? null : document.Pages;
		}
	}
}
