using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using IxdaLio.DrariRix.Clipboard;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Actions
{
	/// <summary>
	/// Pastes clipboard content into pages, containers and documents: clippings of elements,
	/// layers and pages, and foreign text and images, which become new elements.
	/// </summary>
	/// <remarks>
	/// Each paste is one atomic action. Pasted elements end up on top of the z-order and become
	/// the page's selection.
	/// </remarks>
	public sealed class ClipboardFunctionality
	{
		/// <summary>
		/// The constructor is private to prevent instantiation.
		/// </summary>
		private ClipboardFunctionality()
		{
		}

		/// <summary>
		/// Pastes the pages of a page clipping at the end of the document.
		/// </summary>
		public static ArrayList PastePageClipping(Document document, PageClipping clipping)
		{
			if (document == null)
				throw new ArgumentNullException("document");
			if (clipping == null)
				throw new ArgumentNullException("clipping");

			Guid hostId = document.ActivePage != null ? document.ActivePage.DiagramHostInstanceId : Guid.Empty;
			ActionUtility.RaiseStartAtomicActionEvent(hostId, "Paste Page" + (clipping.Pages.Count > 1 ? "s" : ""), "Paste the page" + (clipping.Pages.Count > 1 ? "s" : "") + " into the document");
			bool completed = false;
			try
			{
				ArrayList pages = clipping.PasteToDocument(document);
				completed = true;
				return pages;
			}
			finally
			{
				ActionUtility.RaiseEndAtomicActionEvent(hostId, !completed);
			}
		}

		/// <summary>
		/// Pastes the elements of an element clipping on top of the page (offset from the
		/// originals when pasted again on the same page) and selects them.
		/// </summary>
		public static ArrayList PasteElementClipping(Page page, ElementClipping clipping)
		{
			CheckArguments(page, clipping);
			int index = page.Elements.Count;
			return PasteElements(page, "Paste Elements", delegate { return clipping.PasteToPage(page, ref index); });
		}

		/// <summary>
		/// Pastes the elements of an element clipping on top of the page, centered on the given
		/// location, and selects them.
		/// </summary>
		public static ArrayList PasteElementClipping(Page page, Point2D location, ElementClipping clipping)
		{
			CheckArguments(page, clipping);
			int index = page.Elements.Count;
			return PasteElements(page, "Paste Elements", delegate { return clipping.PasteToPage(page, ref index, location); });
		}

		/// <summary>
		/// Pastes the elements of an element clipping on top of the container's elements and
		/// selects them.
		/// </summary>
		public static ArrayList PasteElementClipping(ElementContainer container, ElementClipping clipping)
		{
			if (container == null)
				throw new ArgumentNullException("container");
			if (clipping == null)
				throw new ArgumentNullException("clipping");
			int index = container.Elements.Count;
			return PasteElements(container.Page, "Paste Elements", delegate { return clipping.PasteToContainer(container, ref index); });
		}

		/// <summary>
		/// Pastes the layers of a layer clipping after the page's layers.
		/// </summary>
		public static ArrayList PasteLayerClipping(Page page, LayerClipping clipping)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			if (clipping == null)
				throw new ArgumentNullException("clipping");

			ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Paste Layers", "Paste the layers into the page");
			bool completed = false;
			try
			{
				int index = page.Layers.Count;
				ArrayList layers = clipping.PasteToPage(page, ref index);
				completed = true;
				return layers;
			}
			finally
			{
				ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, !completed);
			}
		}

		/// <summary>
		/// Pastes text as a new paragraph text element in the middle of the page.
		/// </summary>
		public static Element PasteStringElement(Page page, string text)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			return PasteStringElement(page, PageCenter(page), text);
		}

		/// <summary>
		/// Pastes text as a new paragraph text element centered on the given location.
		/// </summary>
		public static Element PasteStringElement(Page page, Point2D location, string text)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			if (text == null)
				throw new ArgumentNullException("text");
			Element element = new ElementParagraphText(text, CenteredRectangle(location, TextSize(text)));
			return PasteNewElement(page, null, element, "Paste Text");
		}

		/// <summary>
		/// Pastes text as a new paragraph text element in the middle of the container.
		/// </summary>
		public static Element PasteStringElement(ElementContainer container, string text)
		{
			if (container == null)
				throw new ArgumentNullException("container");
			if (text == null)
				throw new ArgumentNullException("text");
			Element element = new ElementParagraphText(text, CenteredRectangle(container.Bounds.Center, TextSize(text)));
			return PasteNewElement(container.Page, container, element, "Paste Text");
		}

		/// <summary>
		/// Pastes an image as a new picture element, at its own size, in the middle of the page.
		/// </summary>
		public static Element PasteImageElement(Page page, Image image)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			return PasteImageElement(page, PageCenter(page), image);
		}

		/// <summary>
		/// Pastes an image as a new picture element, at its own size, centered on the location.
		/// </summary>
		public static Element PasteImageElement(Page page, Point2D location, Image image)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			if (image == null)
				throw new ArgumentNullException("image");
			Element element = new ElementPicture(image, CenteredRectangle(location, ImageSize(image)));
			return PasteNewElement(page, null, element, "Paste Image");
		}

		/// <summary>
		/// Pastes an image as a new picture element, at its own size, in the middle of the container.
		/// </summary>
		public static Element PasteImageElement(ElementContainer container, Image image)
		{
			if (container == null)
				throw new ArgumentNullException("container");
			if (image == null)
				throw new ArgumentNullException("image");
			Element element = new ElementPicture(image, CenteredRectangle(container.Bounds.Center, ImageSize(image)));
			return PasteNewElement(container.Page, container, element, "Paste Image");
		}

		#region Private helpers

		private delegate ArrayList PasteOperation();

		private static void CheckArguments(Page page, ElementClipping clipping)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			if (clipping == null)
				throw new ArgumentNullException("clipping");
		}

		/// <summary>
		/// Runs a paste of elements as one atomic action and selects what it pasted.
		/// </summary>
		private static ArrayList PasteElements(Page page, string actionName, PasteOperation paste)
		{
			Guid hostId = page != null ? page.DiagramHostInstanceId : Guid.Empty;
			ActionUtility.RaiseStartAtomicActionEvent(hostId, actionName, "Paste the clipboard elements");
			bool completed = false;
			ArrayList pasted;
			try
			{
				pasted = paste();
				if (page != null && pasted != null && pasted.Count > 0)
				{
					PageFunctionality.ClearElementSelections(page);
					PageFunctionality.SelectElements(new SimpleElementCollection(pasted));
				}
				completed = true;
			}
			finally
			{
				ActionUtility.RaiseEndAtomicActionEvent(hostId, !completed);
			}
			return pasted;
		}

		/// <summary>
		/// Adds a new element (built in world coordinates) on top of the page or container and
		/// selects it, as one atomic action.
		/// </summary>
		private static Element PasteNewElement(Page page, ElementContainer container, Element element, string actionName)
		{
			Guid hostId = page != null ? page.DiagramHostInstanceId : Guid.Empty;
			ActionUtility.RaiseStartAtomicActionEvent(hostId, actionName, "Paste the clipboard data as a new element");
			bool completed = false;
			try
			{
				if (container != null)
				{
					element.Location = ((IElementContainer)container).WorldToContainer(element.Location);
					ElementFunctionality.AddElementToContainer(container, element, container.Elements.Count);
				}
				else
					PageFunctionality.AddElementToPage(page, element, page.Elements.Count);

				if (page != null)
				{
					PageFunctionality.ClearElementSelections(page);
					SimpleElementCollection selection = new SimpleElementCollection();
					selection.Add(element);
					PageFunctionality.SelectElements(selection);
				}
				completed = true;
			}
			finally
			{
				ActionUtility.RaiseEndAtomicActionEvent(hostId, !completed);
			}
			return element;
		}

		private static Point2D PageCenter(Page page)
		{
			Size2D size = page.PageSize.LogicalSize;
			return new Point2D(size.Width.Millimeter / 2, size.Height.Millimeter / 2, MeasurementUnitType.Millimeter);
		}

		/// <summary>A rectangle of the given size (in millimeters) centered on the point.</summary>
		private static Rectangle2D CenteredRectangle(Point2D center, SizeF sizeInMillimeters)
		{
			return new Rectangle2D(center.X.Millimeter - sizeInMillimeters.Width / 2, center.Y.Millimeter - sizeInMillimeters.Height / 2,
				sizeInMillimeters.Width, sizeInMillimeters.Height, MeasurementUnitType.Millimeter);
		}

		/// <summary>The size of the text in the default font, in millimeters, with a small margin.</summary>
		private static SizeF TextSize(string text)
		{
			Size pixels = TextRenderer.MeasureText(text.Length > 0 ? text : " ", Control.DefaultFont);
			const float dpi = 96f;
			return new SizeF((pixels.Width + 8) * 25.4f / dpi, (pixels.Height + 8) * 25.4f / dpi);
		}

		/// <summary>The image's own size in millimeters, from its resolution.</summary>
		private static SizeF ImageSize(Image image)
		{
			float dpiX = image.HorizontalResolution > 0 ? image.HorizontalResolution : 96f;
			float dpiY = image.VerticalResolution > 0 ? image.VerticalResolution : 96f;
			return new SizeF(image.Width * 25.4f / dpiX, image.Height * 25.4f / dpiY);
		}

		#endregion
	}
}
