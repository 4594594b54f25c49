using System;
using System.Drawing;
using System.Collections;

using IxdaLio.DrariRix.Clipboard;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Design;

namespace IxdaLio.DrariRix.Actions
{
	/// <summary>
	/// Provides diagram system page functionality.
	/// </summary>
	/// <remarks>
	/// This class provides static methods to manipulate the diagram system page.
	/// </remarks>
	public sealed class PageFunctionality
	{
		#region Constructors and Destructor
		/// <summary>
		/// Page Functionality constructor
		/// </summary>
		/// <remarks>
		/// This constructor is made private to prevent instantiation.
		/// </remarks>
		private PageFunctionality()
		{
		}
		#endregion


		#region Static Methods
		/// <summary>
		/// Adds a new element to the page
		/// </summary>
		/// <param name="page">The page to which the new element must be added</param>
		/// <param name="element">The new element to add</param>
		/// <remarks>
		/// The finalize parameter is true
		/// </remarks>
		public static void AddElementToPage(Page page, Element element)
		{
			ElementFunctionality.AddElementToContainer(page, element);
		}

		/// <summary>
		/// Adds a new element to the page and allows the element to be finalized
		/// </summary>
		/// <param name="page">The page to which the new element must be added</param>
		/// <param name="element">The new element to add</param>
		/// <param name="finalize">True to allow the element to be finalized before the add operation.</param>
		public static void AddElementToPage(Page page, Element element, bool finalize)
		{
			ElementFunctionality.AddElementToContainer(page, element, finalize);
		}

		/// <summary>
		/// Adds a new element to the page at a specific index
		/// </summary>
		/// <param name="page">The page to which the new element must be added</param>
		/// <param name="element">The new element to add</param>
		/// <param name="index">The 0-based index where the new element is to be inserted. -1 to add the element to the end of the list.</param>
		/// <remarks>
		/// The finalize parameter is true
		/// </remarks>
		public static void AddElementToPage(Page page, Element element, int index)
		{
			ElementFunctionality.AddElementToContainer(page, element, index);
		}

		/// <summary>
		/// Adds a new element to the page at a specific index and allows the element to be finalized
		/// </summary>
		/// <param name="page">The page to which the new element must be added</param>
		/// <param name="element">The new element to add</param>
		/// <param name="index">The 0-based index where the new element is to be inserted. -1 to add the element to the end of the list.</param>
		/// <param name="finalize">True to allow the element to be finalized before the add operation.</param>
		public static void AddElementToPage(Page page, Element element, int index, bool finalize)
		{
			ElementFunctionality.AddElementToContainer(page, element, index, finalize);
		}

		/// <summary>
		/// Adds a new layer to the page
		/// </summary>
		/// <param name="page">Page for which the action is be be performed</param>
		/// <param name="activeByDefault">true to add the layer as active, false to add the layer as inactive.</param>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static void AddLayer(Page page, bool activeByDefault)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			Layer layer = new Layer();

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Add Layer", "Add a new layer into the page");

			// The layer is added to Layers before ActiveLayers, so it already belongs to the page
			// when it is made active. Both happen inside one atomic action.
			page.Layers.Add(layer);
			if (activeByDefault)
				page.ActiveLayers.Add(layer);

			// Raise the end atomic action event
			Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);
		}
		
		/// <summary>
		/// Clear the cache for a collection of elements
		/// </summary>
		/// <param name="elements">Collection of elements to process</param>
		/// <param name="includeContainedElements">true to clear cache of contained elements, false otherwise.</param>
		/// <exception cref="ArgumentNullException"><paramref name="elements"/> is null</exception>
		/// <remarks>
		/// This method does not raise or involve the adjust-action event. This action does not result in any changes
		/// which affect the user.
		/// </remarks>
		/// <seealso cref="Element.ClearCache"/>
		public static void ClearCache(SimpleElementCollection elements, bool includeContainedElements)
		{
			if (elements == null)
				throw new ArgumentNullException("elements");

			foreach (Element element in elements)
			{
				element.ClearCache();

				// The recursion goes into containers only when requested. Each level wraps the
				// container's elements in a new collection.
				if (includeContainedElements && element is IElementContainer)
					ClearCache(new SimpleElementCollection((element as IElementContainer).Elements), includeContainedElements);
			}
		}

		/// <summary>
		/// Clear the selection on a page
		/// </summary>
		/// <param name="page">Page for which the action is be be performed</param>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method does not raise or involve the adjust-action event. This action does not result in any changes
		/// which affect the user.
		/// </remarks>
		public static void ClearElementSelections(Page page)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			// Clear is used for more than one selected item and RemoveAt for exactly one. An empty
			// selection is left untouched.
			if (page.SelectedElements.Count > 1)
				page.SelectedElements.Clear();
			else if (page.SelectedElements.Count == 1)
				page.SelectedElements.RemoveAt(0);
		}

		/// <summary>
		/// Copies a collection of elements to a new clipboard
		/// </summary>
		/// <param name="elements">The collection of elements to copy</param>
		/// <remarks>
		/// This method does not use the adjust-action event as the action leaves the page unchanged.
		/// </remarks>
		/// <exception cref="InvalidOperationException">Source elements could not be copied</exception>
		public static void CopyElements(SimpleElementCollection elements)
		{
			// Ensure we can copy the elements
			if (ElementClipping.CanCopyElements(elements) == false)
				throw new InvalidOperationException("Cannot copy elements");
			
			// Copied the selected elements to the clip board.
			ElementClipping clipping = new ElementClipping();
			// The collection must not be empty, because element 0 supplies the page. The elements
			// are copied from the lowest Z order first.
			clipping.CopyElements(SortElementsByZOrder(elements[0].Page, elements));

			// Put the clipping to the clipboard
			ElementClippingDataObject.SetClipboardElementClipping(clipping);
		}

		/// <summary>
		/// Copies a collection of layers to a new clipboard
		/// </summary>
		/// <param name="layers">The collection of layers to copy</param>
		/// <exception cref="InvalidOperationException">Source layers could not be copied</exception>
		public static void CopyLayers(SimpleLayerCollection layers)
		{
			// Ensure we can copy the layers
			if (LayerClipping.CanCopyLayers(layers) == false)
				throw new InvalidOperationException("Cannot copy layers");

			// Copied the selected layers to the clip board.
			LayerClipping clipping = new LayerClipping();
			// The layers are copied in page layer order, with layer 0 supplying the page.
			clipping.CopyLayers(SortLayersByLayerOrder(layers[0].Page, layers));

			// Put the clipping to the clipboard
			LayerClippingDataObject.SetClipboardLayerClipping(clipping);
		}

		/// <summary>
		/// Cut a collection of elements to a new clipboard
		/// </summary>
		/// <param name="elements">The collection of elements to cut</param>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		/// <exception cref="InvalidOperationException">Source elements could not be cut</exception>
		public static void CutElements(SimpleElementCollection elements)
		{
			// Ensure we can copy the elements
			if (ElementClipping.CanCutElements(elements) == false)
				throw new InvalidOperationException("Cannot cut elements");

			// The page is read after the CanCut check. Element 0 supplies the page used for the
			// undo grouping.
			Page page = elements[0].Page;

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Cut the Element" + (elements.Count > 1 ? "s" : ""), "Cut the element" + (elements.Count > 1 ? "s" : "") + " from the page");

			// Unselect the elements being cut
			UnselectElements(elements);
			
			// Copied the selected elements to the clip board.
			ElementClipping clipping = new ElementClipping();
			// Elements are cut from the lowest Z order first, which is the order the clipping
			// keeps.
			clipping.CutElements(SortElementsByZOrder(page, elements));

			// Raise the end atomic action event
			Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);

			// Put the clipping to the clipboard
			ElementClippingDataObject.SetClipboardElementClipping(clipping);
		}

		/// <summary>
		/// Cut a collection of layers to a new clipboard
		/// </summary>
		/// <param name="layers">The collection of layers to cut</param>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		/// <exception cref="InvalidOperationException">Source layers could not be cut</exception>
		public static void CutLayers(SimpleLayerCollection layers)
		{
			// Ensure we can copy the layers
			if (LayerClipping.CanCutLayers(layers) == false)
				throw new InvalidOperationException("Cannot cut layers");

			Page page = layers[0].Page;

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Cut the Layer" + (layers.Count > 1 ? "s" : ""), "Cut the layer" + (layers.Count > 1 ? "s" : "") + " from the document");

			// Copied the selected layers to the clip board.
			LayerClipping clipping = new LayerClipping();
			// Layers are cut in page layer order.
			clipping.CutLayers(SortLayersByLayerOrder(page, layers));

			// Raise the end atomic action event
			Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);

			// Put the clipping to the clipboard
			LayerClippingDataObject.SetClipboardLayerClipping(clipping);
		}

		/// <summary>
		/// Delete a collection of elements
		/// </summary>
		/// <param name="elements">The collection of elements to delete</param>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		/// <exception cref="InvalidOperationException">Source elements could not be deleted</exception>
		public static void DeleteElements(SimpleElementCollection elements)
		{
			// Ensure we can copy the elements
			if (ElementClipping.CanDeleteElements(elements) == false)
				throw new InvalidOperationException("Cannot delete elements");

			Page page = elements[0].Page;

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Delete the Element" + (elements.Count > 1 ? "s" : ""), "Delete the element" + (elements.Count > 1 ? "s" : "") + " from the page");

			// Unselect the elements being deleted
			UnselectElements(elements);

			// Copied the selected elements to the clip board.
			ElementClipping clipping = new ElementClipping();
			// Delete passes the caller's order unchanged and never touches the clipboard.
			clipping.DeleteElements(elements);

			// Raise the end atomic action event
			Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);
		}

		/// <summary>
		/// Delete a collection of layers
		/// </summary>
		/// <param name="layers">The collection of layers to delete</param>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		/// <exception cref="InvalidOperationException">Source layers could not be deleted</exception>
		public static void DeleteLayers(SimpleLayerCollection layers)
		{
			// Ensure we can copy the layers
			if (LayerClipping.CanDeleteLayers(layers) == false)
				throw new InvalidOperationException("Cannot delete layers");

			Page page = layers[0].Page;

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Delete the Layer" + (layers.Count > 1 ? "s" : ""), "Delete the layer" + (layers.Count > 1 ? "s" : "") + " from the page");

			// Copied the selected layers to the clip board.
			LayerClipping clipping = new LayerClipping();
			// Layers are deleted in the order given, with no sorting.
			clipping.DeleteLayers(layers);

			// Raise the end atomic action event
			Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);
		}

		/// <summary>
		/// Ensures a collection of elements are visible
		/// </summary>
		/// <param name="elements">The elements to be included in the view</param>
		/// <param name="alignment">The alignment to use when placing the elements</param>
		/// <param name="partialOk">true to accept partial visibility, false to require full visibility</param>
		/// <returns>true if all elements are visible, false if some elements could not be made visible</returns>
		/// <exception cref="ArgumentNullException"><paramref name="elements"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> is empty</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on a page</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on the same page</exception>
		/// <remarks>
		/// If this method fails it does not raise any errors. It returns an unsuccessful status. Chances are that as elements
		/// become smaller that the view-rectangle becomes more likely that the operation will succeed. This method does
		/// allow elements to be been outside the page, that is no limitation is placed on the location of contained elements.
		/// 
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static bool EnsureVisible(SimpleElementCollection elements, System.Drawing.ContentAlignment alignment, bool partialOk)
		{
			if (elements == null)
				throw new ArgumentNullException("elements");
			if (elements.Count < 1)
				throw new ArgumentException("Specified collection is empty", "elements");
			Page page = elements[0].Page;
			if (page == null)
				throw new ArgumentException("All elements in the collection must be part of a page", "elements");
			foreach (Element element in elements)
			{
				if (element.Page != page)
					throw new ArgumentException("All elements in the collection must be part of the same page", "elements");
			}

			// Determine the total extent of the rulers
			Size2D Thickness = new Size2D(
				(page.Application != null && page.Application.ShowRulers && page.VerticalRuler.RenderVisibility[page.Application.PrimaryRenderDeviceName] ? page.VerticalRuler.Height : MeasurementUnit.Empty), 
				(page.Application != null && page.Application.ShowRulers && page.HorizontalRuler.RenderVisibility[page.Application.PrimaryRenderDeviceName] ? page.HorizontalRuler.Height : MeasurementUnit.Empty) 
				);

			// If the thickness is too large, then ensuring visible is not possible
			if (Thickness.Width >= page.PageView.RenderSize.Width ||
				Thickness.Height >= page.PageView.RenderSize.Height)
				return false;

			// Get the current view rectangle
			Rectangle2D ViewRectangle = page.PageView.ViewRectangle;

			// Get the bounding rectangle
			Rectangle2D BoundingRectangle = Rectangle2D.Empty;
			foreach (Element element in elements)
			{
				// Get the element's render rectangle and convert it to page coordinates
				Rectangle2D RenderRect = element.GetRenderArea(typeof(ElementPoint));
				// Each element's render area is converted to page coordinates before it is merged,
				// for the same reason as in ZoomToElements.
				RenderRect = CoordinateConverter.ContainerToPage(element, RenderRect).Bounds;

				// Accumulate bounding 
				BoundingRectangle.Union(RenderRect);

				// If required check to ensure the sizes are valid
				if (partialOk == false)
				{
					if (BoundingRectangle.Width > ViewRectangle.Width ||
						BoundingRectangle.Height > ViewRectangle.Height)
						return false;
				}
			}

			// If a thickness is defined, then inflate by the thickness of the ruler ominus the renderer pad
			if (!Thickness.IsEmpty)
			{
				// The bounds are extended on the left and top by the unzoomed ruler size, so
				// content does not end up hidden under the rulers.
				Thickness = page.ZoomLevel.ZoomedToOriginal(Thickness);
				BoundingRectangle = Rectangle2D.FromLTRB(
					BoundingRectangle.Left - Thickness.Width,
					BoundingRectangle.Top - Thickness.Height,
					BoundingRectangle.Right,
					BoundingRectangle.Bottom);
			}

			// When the bounds already lie inside the view, no atomic action is raised and the
			// method returns true.
			if (ViewRectangle.Contains(BoundingRectangle) == false)
			{
				// A single element that is already partly visible is good enough
				if (partialOk && elements.Count == 1 && ViewRectangle.IntersectsWith(BoundingRectangle))
					return true;

				// Re-center the view rectangle on the bounding rectangle
				Point2D ViewPoint = Point2D.Empty;
				
				// Use the alignment to determine what part of the bounding rectangle needs to be in the view
				switch (alignment)
				{
					case ContentAlignment.TopLeft:
						ViewPoint = BoundingRectangle.Location;
						break;
					case ContentAlignment.TopCenter:
						ViewPoint = new Point2D(BoundingRectangle.Center.X - (ViewRectangle.Width / 2D),
							BoundingRectangle.Top);
						break;
					case ContentAlignment.TopRight:
						ViewPoint = new Point2D(BoundingRectangle.Right - ViewRectangle.Width,
							BoundingRectangle.Top);
						break;
					case ContentAlignment.MiddleLeft:
						ViewPoint = new Point2D(BoundingRectangle.Left,
							BoundingRectangle.Center.Y - (ViewRectangle.Height / 2D));
						break;
					case ContentAlignment.MiddleCenter:
						ViewPoint = new Point2D(BoundingRectangle.Center.X - (ViewRectangle.Width / 2D),
							BoundingRectangle.Center.Y - (ViewRectangle.Height / 2D));
						break;
					case ContentAlignment.BottomCenter:
						ViewPoint = new Point2D(BoundingRectangle.Center.X - (ViewRectangle.Width / 2D),
							BoundingRectangle.Bottom - ViewRectangle.Height);
						break;
					case ContentAlignment.BottomRight:
						ViewPoint = new Point2D(BoundingRectangle.Right - ViewRectangle.Width,
							BoundingRectangle.Bottom - ViewRectangle.Height);
						break;
					case ContentAlignment.MiddleRight:
						ViewPoint = new Point2D(BoundingRectangle.Right - ViewRectangle.Width,
							BoundingRectangle.Center.Y - (ViewRectangle.Height / 2D));
						break;
					case ContentAlignment.BottomLeft:
						ViewPoint = new Point2D(BoundingRectangle.Left,
							BoundingRectangle.Bottom - ViewRectangle.Height);
						break;
				};

				// Ignore the view point if part of the bounding rectangle is visible. This allows us to make only a portion visible.
				if (partialOk && elements.Count == 1)
				{
					// Only change the X value if it is within range
					if ((ViewRectangle.Left < BoundingRectangle.Left && ViewRectangle.Right > BoundingRectangle.Left) ||
						(ViewRectangle.Left < BoundingRectangle.Right && ViewRectangle.Right > BoundingRectangle.Right))
						ViewPoint.X = ViewRectangle.X;

						// Only change the Y value if it is within range
					else if ((ViewRectangle.Top < BoundingRectangle.Top && ViewRectangle.Bottom > BoundingRectangle.Top) ||
						(ViewRectangle.Top < BoundingRectangle.Bottom && ViewRectangle.Bottom > BoundingRectangle.Bottom))
						ViewPoint.Y = ViewRectangle.Y;
				}
				else	// Changed to match rule, only change a point if nothing fits.
				{
					// Only change the X value if it is within range
					if (ViewRectangle.Left < BoundingRectangle.Left && ViewRectangle.Right > BoundingRectangle.Left &&
						ViewRectangle.Left < BoundingRectangle.Right && ViewRectangle.Right > BoundingRectangle.Right)
						ViewPoint.X = ViewRectangle.X;

					// Only change the Y value if it is within range
					else if (ViewRectangle.Top < BoundingRectangle.Top && ViewRectangle.Bottom > BoundingRectangle.Top &&
						ViewRectangle.Top < BoundingRectangle.Bottom && ViewRectangle.Bottom > BoundingRectangle.Bottom)
						ViewPoint.Y = ViewRectangle.Y;
				}

				// Raise the atomic action event
				Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Ensure Elements Visible", "Ensure the elements are all visible by zooming and scrolling");
				// The end event is raised in finally so the atomic action stays balanced if
				// SetViewRectangle throws.
				try
				{
					// Use the view rectangle, not the client rectangle because this adds padding and usually an extra scroll tick
					page.PageView.SetViewRectangle(new Rectangle2D(ViewPoint, ViewRectangle.Size), true);
				}
				finally
				{
					// Raise the end atomic action event
					Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);
				}
			}

			return true;
		}

		/// <summary>
		/// Fit the page size to the contents of the page
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <returns>true if successfull, false otherwise.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static bool FitPageSizeToContents(Page page)
		{
			return FitPageSizeToContents(page, true, Margins2DExtended.Empty);
		}

		/// <summary>
		/// Fit the page size to the contents of the page
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <param name="margins">The margins to adjust the view rectangle by</param>
		/// <returns>true if successfull, false otherwise.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static bool FitPageSizeToContents(Page page, Margins2D margins)
		{
			return FitPageSizeToContents(page, true, new Margins2DExtended(margins));
		}

		/// <summary>
		/// Fit the page size to the contents of the page
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <param name="margins">The margins to adjust the view rectangle by</param>
		/// <returns>true if successfull, false otherwise.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static bool FitPageSizeToContents(Page page, Margins2DExtended margins)
		{
			return FitPageSizeToContents(page, true, margins);
		}

		/// <summary>
		/// Fit the page size to the contents of the page
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <param name="onlyVisible">false to use only visible elements, true otherwise.</param>
		/// <returns>true if successfull, false otherwise.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static bool FitPageSizeToContents(Page page, bool onlyVisible)
		{
			return FitPageSizeToContents(page, onlyVisible, Margins2DExtended.Empty);
		}

		/// <summary>
		/// Fit the page size to the contents of the page
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <param name="onlyVisible">false to use only visible elements, true otherwise.</param>
		/// <param name="margins">The margins to adjust the view rectangle by</param>
		/// <returns>true if successfull, false otherwise.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static bool FitPageSizeToContents(Page page, bool onlyVisible, Margins2D margins)
		{
			return FitPageSizeToContents(page, onlyVisible, new Margins2DExtended(margins));
		}

		/// <summary>
		/// Fit the page size to the contents of the page
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <param name="onlyVisible">false to use only visible elements, true otherwise.</param>
		/// <param name="margins">The margins to adjust the view rectangle by</param>
		/// <returns>true if successfull, false otherwise.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static bool FitPageSizeToContents(Page page, bool onlyVisible, Margins2DExtended margins)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			// The current page is described as a rectangle at the origin with the logical size.
			// When the inflated content bounds equal it, nothing is changed.
			Rectangle2D OriginalPageBoundingRectangle = new Rectangle2D(Point2D.Empty, page.PageSize.LogicalSize);

			// Get the bounding rectangle around the visible elements
			Rectangle2D BoundingRectangle = Rectangle2D.Empty;

			// Track the contained elements
			SimpleElementCollection ContainedElements = new SimpleElementCollection();
			foreach (Element element in page.Elements)
			{
				// Only use visible elements if requested
				if (onlyVisible && !element.Visible)
					continue;

				// Get the element's render rectangle
				Rectangle2D RenderRect = element.GetRenderArea();
				BoundingRectangle.Union(RenderRect);

				// Track the contained element
				ContainedElements.Add(element);
			}

			// Inflate the bounds by applying the margins
			BoundingRectangle.Inflate(margins);

			// No change necessary?
			if (BoundingRectangle == OriginalPageBoundingRectangle)
				return true;

			// Offset the Rectangle by the page margins, the apply the new size elements
			Rectangle2D NewPageBoundingRectangle = new Rectangle2D(Point2D.Empty, BoundingRectangle.Size);
			// The new page rectangle always starts at the empty point, so the offset below moves
			// every counted element so that the content's top-left corner lands on the page
			// origin. For example, bounds at (30,20) give an offset of (-30,-20).
			NewPageBoundingRectangle.SetUnitType(page.PageUnitType);

			// Offset the elements
			Point2D Offset = NewPageBoundingRectangle.Location - BoundingRectangle.Location;

			// Dont change if empty
			if (NewPageBoundingRectangle.Size.Width.IsEmpty || NewPageBoundingRectangle.Size.Height.IsEmpty)
				return true;

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Fit page size to contents", "Change Page size to match the bounds of the contained elements");

			// The outer try makes sure the end atomic action event is raised even if moving the
			// elements or setting the page size throws.
			try
			{
				// Begin the update
				if (!Offset.IsEmpty)
					page.BeginUpdate(true, false, true);
				// The page size is applied in the finally block, so it is still set when
				// MoveElements throws. BeginUpdate and EndUpdate are paired only when the offset
				// is non-empty, matching the same test used for BeginUpdate.
				try
				{
					// Apply the unmodified cloned page setting (but with a change in the view rectangle)
					if (!Offset.IsEmpty)
						ElementFunctionality.MoveElements(ContainedElements, Offset, true);
				}
				finally
				{
					// Apply the new size to the clone object
					try
					{
						// Apply the new page setting
						PageSize NewPageSize = page.PageSize.Clone() as PageSize;
						// SetLogicalSize throws NotSupportedException when the size cannot be
						// represented. In that case the page falls back to
						// PageSize.MaxDisplaySize.
						NewPageSize.SetLogicalSize(NewPageBoundingRectangle.Size, false);
						page.PageSize = NewPageSize;
					}
						// If the page size is too big, fit to max size
					catch (System.NotSupportedException)
					{
						// Fallback path: the page is clamped to the maximum display size instead
						// of the size that was computed.
						PageSize NewPageSize = page.PageSize.Clone() as PageSize;
						NewPageSize.SetDisplaySize(new PageDisplaySize(PageSize.MaxDisplaySize), false);
						page.PageSize = NewPageSize;
					}

					// End the update
					if (!Offset.IsEmpty)
						page.EndUpdate(true, false, true);
				}
			}
			finally
			{
				// Raise the end atomic action event
				Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);
			}

			return true;
		}

		/// <summary>
		/// Fit the page size so there is no blank space around the page
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <returns>true if successfull, false otherwise.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static bool FitPageSizeToView(Page page)
		{
			return FitPageSizeToView(page, true);
		}

		/// <summary>
		/// Fit the page size so there is no blank space around the page
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <param name="onlyVisible">false to use only visible elements, true otherwise.</param>
		/// <returns>true if successfull, false otherwise.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static bool FitPageSizeToView(Page page, bool onlyVisible)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			Rectangle2D OriginalPageBoundingRectangle = new Rectangle2D(Point2D.Empty, page.PageSize.LogicalSize);

			// Get the bounding rectangle around the visible elements
			Rectangle2D BoundingRectangle = Rectangle2D.Empty;

			// Track the contained elements
			SimpleElementCollection ContainedElements = new SimpleElementCollection();
			foreach (Element element in page.Elements)
			{
				// Only use visible elements if requested
				if (onlyVisible && !element.Visible)
					continue;

				// Get the element's render rectangle and convert it to page coordinates
				Rectangle2D RenderRect = element.GetRenderArea();
				BoundingRectangle.Union(RenderRect);

				// Track the contained element
				ContainedElements.Add(element);
			}

			// Obtain the viewing rectangle in view coordinates and convert to page coordinates
			Rectangle2D ViewRectangle = page.PageView.ViewRectangle;
			// The view rectangle is converted with PageToWorld before it is compared with the
			// element bounds, which come straight from GetRenderArea.
			ViewRectangle = page.PageToWorld(ViewRectangle);

			// Get the total thickness of the rulers and convert it to page coordinates
			// Inclue the thickness in the view rectangle
			if (page.Application != null && page.Application.ShowRulers)
			{
				Size2D Thickness = new Size2D(
					(page.VerticalRuler.RenderVisibility[page.Application.PrimaryRenderDeviceName] ? page.VerticalRuler.Height : MeasurementUnit.Empty),
					(page.HorizontalRuler.RenderVisibility[page.Application.PrimaryRenderDeviceName] ? page.HorizontalRuler.Height : MeasurementUnit.Empty));

				if (!Thickness.IsEmpty)
				{
					// The ruler sizes are zoomed values. They are converted to unzoomed units and
					// then to world units before being cut off the left and top of the view.
					Thickness = page.ZoomLevel.ZoomedToOriginal(Thickness);
					Thickness = page.PageToWorld(Thickness);
					ViewRectangle = Rectangle2D.FromLTRB(
						ViewRectangle.Left + Thickness.Width,
						ViewRectangle.Top + Thickness.Height,
						ViewRectangle.Right,
						ViewRectangle.Bottom);
				}
			}

			// Determine the maximum bound rectangle
			Rectangle2D NewPageBounds = OriginalPageBoundingRectangle;
			// Each dimension takes the larger of the content bounds and the view, so the page
			// covers both the view and the content.
			NewPageBounds.Width = BoundingRectangle.Width > ViewRectangle.Width ? BoundingRectangle.Width : ViewRectangle.Width;
			NewPageBounds.Height = BoundingRectangle.Height > ViewRectangle.Height ? BoundingRectangle.Height : ViewRectangle.Height;

			// Compute the shift the elements must make in both directions
			Point2D Offset = new Point2D(
				(BoundingRectangle.Left < ViewRectangle.Left ? -BoundingRectangle.Left : -ViewRectangle.Left),
				(BoundingRectangle.Top < ViewRectangle.Top ? -BoundingRectangle.Top : -ViewRectangle.Top));

			// Dont change if empty
			if (NewPageBounds.Size.Width.IsEmpty || NewPageBounds.Size.Height.IsEmpty)
				return false;

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Change Page size", "Change Page size to match the current view");

			// Begin the update
			page.BeginUpdate(true, false, true);
			// EndUpdate and the end atomic event run in finally, so they are always paired with
			// the BeginUpdate and the start event even when a step throws.
			try
			{
				// Apply the unmodified cloned page setting (but with a change in the view rectangle)
				if (!Offset.IsEmpty)
					ElementFunctionality.MoveElements(ContainedElements, Offset, true);

				// Apply the new size to the clone object
				try
				{
					// Apply the new page setting
					PageSize NewPageProperties = page.PageSize.Clone() as PageSize;
					NewPageProperties.SetLogicalSize(NewPageBounds.Size, false);
					page.PageSize = NewPageProperties;
				}
					// If the page size is too big, fit to max size
				catch (System.NotSupportedException)
				{
					PageSize NewPageProperties = page.PageSize.Clone() as PageSize;
					NewPageProperties.SetDisplaySize(new PageDisplaySize(PageSize.MaxDisplaySize), false);
					page.PageSize = NewPageProperties;
				}

				// Normalize the view pad area
				page.PageView.NormalizePadArea();
			}
			finally
			{
				// End the update
				page.EndUpdate(true, false, true);

				// Raise the end atomic action event
				Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);
			}

			return true;
		}

		/// <summary>
		/// Scroll from the current position by the specified offset
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <param name="offset">The amount of the equivalent page coordinates to scroll</param>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		/// <seealso cref="PageFunctionality.ScrollFromOriginalByOffset" />
		public static void ScrollByOffset(Page page, Point2D offset)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Scroll page", "Scroll the page");

			try
			{
				// Get the current view location and offset it by the specified amount
				// Then simply reset the view rectangle
				Point2D ViewLocation = page.PageView.ViewRectangle.Location;
				ViewLocation.Offset(offset);
				// The current view size is kept, and only the location moves by the offset.
				page.PageView.SetViewRectangle(new Rectangle2D(ViewLocation, page.PageView.ViewRectangle.Size), true);
			}
			finally
			{
				// Raise the end atomic action event
				Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);
			}
		}

		/// <summary>
		/// Scroll from an original position by the specified offset
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <param name="original">The original location of the page to offset from</param>
		/// <param name="offset">The amount of the equivalent page coordinates to scroll</param>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		/// <seealso cref="PageFunctionality.ScrollByOffset" />
		public static void ScrollFromOriginalByOffset(Page page, Point2D original, Point2D offset)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Scroll page", "Scroll the page");

			try
			{
				// Get the current view location and offset it by the specified amount
				// Then simply reset the view rectangle
				Point2D ViewLocation = original;
				ViewLocation.Offset(offset);
				// Scrolling starts from the given original location rather than the current view,
				// and the current view size is kept.
				page.PageView.SetViewRectangle(new Rectangle2D(ViewLocation, page.PageView.ViewRectangle.Size), true);
			}
			finally
			{
				// Raise the end atomic action event
				Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);
			}
		}

		/// <summary>
		/// Scrolls to a specific point on the page
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <param name="origin">The origin of the point on the page to scroll to</param>
		/// <param name="originAlignment">The alignment of the point, which determine what part of the view's extent is fixed.</param>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static void ScrollToPoint(Page page, Point2D origin, System.Drawing.ContentAlignment originAlignment)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Scroll to Point", "Change to the scroll position");

			try
			{
				// Base the origin off of the view, not of the client rectangle. We want the rulers to scroll as well.
				Size2D ViewSize = page.PageView.ViewRectangle.Size;

				// Remove the effects of the rulers from the PageView Size
				if (page.Application != null && page.Application.ShowRulers)
				{
					// Get the total thickness of the rulers and convert it to page coordinates
					Size2D Thickness = new Size2D(
						(page.VerticalRuler.RenderVisibility[page.Application.PrimaryRenderDeviceName] ? page.VerticalRuler.Height : MeasurementUnit.Empty),
						(page.HorizontalRuler.RenderVisibility[page.Application.PrimaryRenderDeviceName] ? page.HorizontalRuler.Height : MeasurementUnit.Empty));

					if (!Thickness.IsEmpty)
					{
						Thickness = page.ZoomLevel.ZoomedToOriginal(Thickness);
						// When the rulers are at least as large as the view, the origin is used
						// directly as the top-left corner and the method returns early. The
						// finally block still raises the end atomic action event.
						if (Thickness.Width >= ViewSize.Width ||
							Thickness.Height >= ViewSize.Height)
						{
							// Raises the end atomic action event
							page.PageView.SetViewRectangle(new Rectangle2D(origin, page.PageView.ViewRectangle.Size), true);
							return;
						}

						// The ruler thickness is taken out of the usable view size and the origin
						// is moved back by it, so that alignment is measured inside the area the
						// rulers do not cover. For example, with a 100x80 view, 10x10 rulers and
						// MiddleCenter, the size becomes 90x70 and the origin moves by -10,-10
						// before half the size is subtracted.
						ViewSize.Width -= Thickness.Width;
						ViewSize.Height -= Thickness.Height;
						origin.Offset(-Thickness);
					}
				}

				// Use the alignment to determine what part of the bounding rectangle needs to be in the view
				Point2D ViewPoint = Point2D.Empty;
				// An alignment value that is not listed leaves ViewPoint at Point2D.Empty, so the
				// view scrolls to the empty point.
				switch (originAlignment)
				{
					case ContentAlignment.TopLeft:
						ViewPoint = origin;
						break;
					case ContentAlignment.TopCenter:
						ViewPoint = new Point2D(origin.X - (ViewSize.Width / 2D),
							origin.Y);
						break;
					case ContentAlignment.TopRight:
						ViewPoint = new Point2D(origin.X - ViewSize.Width,
							origin.Y);
						break;
					case ContentAlignment.MiddleLeft:
						ViewPoint = new Point2D(origin.X,
							origin.Y - (ViewSize.Height / 2D));
						break;
					case ContentAlignment.MiddleCenter:
						ViewPoint = new Point2D(origin.X - (ViewSize.Width / 2D),
							origin.Y - (ViewSize.Height / 2D));
						break;
					case ContentAlignment.BottomCenter:
						ViewPoint = new Point2D(origin.X - (ViewSize.Width / 2D),
							origin.Y - ViewSize.Height);
						break;
					case ContentAlignment.BottomRight:
						ViewPoint = new Point2D(origin.X - ViewSize.Width,
							origin.Y - ViewSize.Height);
						break;
					case ContentAlignment.MiddleRight:
						ViewPoint = new Point2D(origin.X - ViewSize.Width,
							origin.Y - (ViewSize.Height / 2D));
						break;
					case ContentAlignment.BottomLeft:
						ViewPoint = new Point2D(origin.X,
							origin.Y - ViewSize.Height);
						break;
				}

				// Set the new rectangle
				page.PageView.SetViewRectangle(new Rectangle2D(ViewPoint, page.PageView.ViewRectangle.Size), true);
			}
			finally
			{
				// Raise the end atomic action event
				Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);
			}
		}

		/// <summary>
		/// Select all the elements on a page
		/// </summary>
		/// <param name="page">Page for which the action is be be performed</param>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event. It only selects elements which are visible
		/// and are not locked. They layer visibility and lock states of the elements and their parent containers are not
		/// used.
		/// </remarks>
		public static void SelectAllElements(Page page)
		{
			SelectAllElements(page, false);
		}
		/// <summary>
		/// Select all the elements on a page
		/// </summary>
		/// <param name="page">Page for which the action is be be performed</param>
		/// <param name="includeInvisibleElements">true to include invisible elements in the selection</param>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static void SelectAllElements(Page page, bool includeInvisibleElements)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Select all elements", "Select all elements on the page");

			// Remove any selected element which is not at the page
			SimpleElementCollection ElementsToBeRemoved = new SimpleElementCollection();
			foreach (Element element in page.SelectedElements)
			{
				if (element.Container != page)
					ElementsToBeRemoved.Add(element);
			}

			// Determine if changes to the selection are necessary. Either more that one element is to be removed,
			// or the selected collection is not equal to all the elements on the page
			bool IsSelectionChanging = (ElementsToBeRemoved.Count > 1 || (page.SelectedElements.Count - ElementsToBeRemoved.Count) != page.Elements.Count);

			// If the selection change, delay the selection event, but not the application selection, just in case.
			if (IsSelectionChanging)
				page.SelectedElements.DelayCollectionChangedEvent(true, true);

			bool Success = true;
			try
			{
				// Remove the elements first
				foreach (Element element in ElementsToBeRemoved)
					page.SelectedElements.Remove(element);

				// Add all elements which are visible
				foreach (Element element in page.Elements)
				{
					// Only elements that are not yet selected and that pass CanSelect are added.
					// Invisible ones are added only when includeInvisibleElements is set.
					if (!element.Selected && element.CanSelect())
					{
						if (includeInvisibleElements || element.Visible)
							page.SelectedElements.Add(element);
					}
				}
			}
			catch
			{
				// The failure flag is passed to the end atomic action so that a failed selection
				// is reported as such. The exception is still rethrown.
				Success = false;
				throw;
			}
			finally
			{
				// Don't resume selection changes if they were not delayed
				if (IsSelectionChanging)
					page.SelectedElements.DelayCollectionChangedEvent(false, true);

				// Raise the end atomic action event
				Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, !Success);
			}
		}

		/// <summary>
		/// Select a collection of elements
		/// </summary>
		/// <param name="elements">Collection of elements to be selected</param>
		/// <exception cref="ArgumentNullException"><paramref name="elements"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> is invalid collection</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on a page</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on the same page</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static void SelectElements(SimpleElementCollection elements)
		{
			// Select the elements
			if (elements == null)
				throw new ArgumentNullException("elements");
			if (elements.Count < 1)
				throw new ArgumentException("Invalid collection of elements to be selected", "elements");

			SimpleElementCollection elementsToSelect = new SimpleElementCollection();

			Page page = elements[0].Page;
			if (page == null)
				throw new ArgumentException("Collection of elements must be on a page", "elements");

			// Verify all the elements are tied to the care page
			foreach (Element element in elements)
			{
				if (element.Page != page)
					throw new ArgumentException("Collection of elements must be on the same page", "elements");

				// Accumulate the elements which can be selected
				if (element.CanSelect())
					elementsToSelect.Add(element);
			}


			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Select elements", "Select set of elements");

			// Determine if changes to the selection are necessary. Either more that one element is to be removed,
			// or the selected element is not in the collection provided
			bool IsSelectionChanging = (page.SelectedElements.Count > 0 || elementsToSelect.Count > 1);

			// If the selection change, delay the selection event, but not the application selection, just in case.
			if (IsSelectionChanging)
				page.SelectedElements.DelayCollectionChangedEvent(true, true);

			// Track the error state
			bool Success = true;
			try
			{
				// The whole existing selection is replaced, not added to.
				page.SelectedElements.Clear();
				page.SelectedElements.AddRange(elementsToSelect);
			}
			catch
			{
				Success = false;
				throw;
			}
			finally
			{
				// Don't resume selection changes if they were not delayed
				if (IsSelectionChanging)
					page.SelectedElements.DelayCollectionChangedEvent(false, true);

				// Raise the end atomic action event
				Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, !Success);
			}
		}

		/// <summary>
		/// Show or hide display of grid lines
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <param name="show">True to show the grid lines, false to hide it.</param>
		public static void ShowGrid(Page page, bool show)
		{
			// Set the visibility of the grids
			page.HorizontalGrid.RenderVisibility.DefaultVisibility = show;
			// ResetDefault applies the new default visibility to the grid.
			page.HorizontalGrid.RenderVisibility.ResetDefault();

			page.VerticalGrid.RenderVisibility.DefaultVisibility = show;
			page.VerticalGrid.RenderVisibility.ResetDefault();
		}

		/// <summary>
		/// Show a standard page setup dialog
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static void ShowPageSetup(Page page)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			
			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Change Page", "Change a page's settings");

			// Do not use the Using since the action would be rasied prior to the disposal
			new PageSetupDialog1(page).ShowDialog();

			// Raise the end atomic action event
			Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);
		}

		/// <summary>
		/// Show or hide the rulers
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <param name="show">True to show the rulers, false to hide it.</param>
		public static void ShowRulers(Page page, bool show)
		{
			// Set the visibility of the rulers
			page.HorizontalRuler.RenderVisibility.DefaultVisibility = show;
			// The same default-then-reset order is used for both rulers.
			page.HorizontalRuler.RenderVisibility.ResetDefault();
			page.VerticalRuler.RenderVisibility.DefaultVisibility = show;
			page.VerticalRuler.RenderVisibility.ResetDefault();
		}

		/// <summary>
		/// Sorts a collection of elements so that the element with the higher Z order is first
		/// </summary>
		/// <param name="page">The page containing the elements</param>
		/// <param name="elements">The element collection to sort</param>
		/// <returns>The sorted collection of elements</returns>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <exception cref="ArgumentNullException"><paramref name="elements"/> is null</exception>
		public static SimpleElementCollection SortElementsByReverseZOrder(Page page, SimpleElementCollection elements)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			if (elements == null)
				throw new ArgumentNullException("elements");
			// An empty input returns a new empty collection. The layer sorts throw on empty input
			// instead.
			if (elements.Count == 0)
				return new SimpleElementCollection();

			// Sort the elements by ZOrder
			Element[] ElementList = new Element[elements.Count];
			elements.CopyTo(ElementList, 0);
			// The comparer sorts a copy of the elements. The input collection is left in its
			// original order.
			Array.Sort(ElementList, new ElementZOrderComparer(true));

			// Convert the collection, since Array.Sort seems to ignore the assignment to the collection
			return new SimpleElementCollection(ElementList);
		}

		/// <summary>
		/// Sorts a collection of elements so that the element with the lower Z order is first
		/// </summary>
		/// <param name="page">The page containing the elements</param>
		/// <param name="elements">The element collection to sort</param>
		/// <returns>The sorted collection of elements</returns>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <exception cref="ArgumentNullException"><paramref name="elements"/> is null</exception>
		public static SimpleElementCollection SortElementsByZOrder(Page page, SimpleElementCollection elements)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			if (elements == null)
				throw new ArgumentNullException("elements");
			if (elements.Count == 0)
				return new SimpleElementCollection();

			// Sort the elements by ZOrder
			Element[] ElementList = new Element[elements.Count];
			elements.CopyTo(ElementList, 0);
			// The input is copied and the sorted copy is returned.
			Array.Sort(ElementList, new ElementZOrderComparer(false));

			// Convert the collection, since Array.Sort seems to ignore the assignment to the collection
			return new SimpleElementCollection(ElementList);
		}

		/// <summary>
		/// Sorts a collection of layers so that the layer is sorted by name
		/// </summary>
		/// <param name="layers">The layer collection to sort</param>
		/// <returns>The sorted collection of layers</returns>
		/// <exception cref="ArgumentNullException"><paramref name="layers"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="layers"/> is invalid collection</exception>
		public static SimpleLayerCollection SortLayersByLayerName(SimpleLayerCollection layers)
		{
			if (layers == null)
				throw new ArgumentNullException("layers");
			if (layers.Count == 0)
				throw new ArgumentException("Invalid collection of layers", "layers");

			// Sort the elements by ZOrder
			Layer[] LayerList = new Layer[layers.Count];
			layers.CopyTo(LayerList, 0);
			// Layers are sorted by String.Compare on Name, which is culture-sensitive.
			Array.Sort(LayerList, new LayerNameComparer());

			// Convert the collection, since Array.Sort seems to ignore the assignment to the collection
			return new SimpleLayerCollection(LayerList);
		}

		/// <summary>
		/// Sorts a collection of layers so that the layer is sorted by the sort order on the page
		/// </summary>
		/// <param name="page">The page containing the layers</param>
		/// <param name="layers">The layer collection to sort</param>
		/// <returns>The sorted collection of layers</returns>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <exception cref="ArgumentNullException"><paramref name="layers"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="layers"/> is invalid collection</exception>
		public static SimpleLayerCollection SortLayersByLayerOrder(Page page, SimpleLayerCollection layers)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			if (layers == null)
				throw new ArgumentNullException("layers");
			if (layers.Count == 0)
				throw new ArgumentException("Invalid collection of layers", "layers");

			// Sort the elements by ZOrder
			Layer[] LayerList = new Layer[layers.Count];
			layers.CopyTo(LayerList, 0);
			// Layers are ordered by their index in page.Layers. A layer that is not on the page
			// has an IndexOf of -1 and sorts first.
			Array.Sort(LayerList, new LayerOrderComparer(page, false));

			// Convert the collection, since Array.Sort seems to ignore the assignment to the collection
			return new SimpleLayerCollection(LayerList);
		}

		/// <summary>
		/// Unselect a collection of elements, even if they are not selected
		/// </summary>
		/// <param name="elements">Collection of elements to be selected</param>
		/// <exception cref="ArgumentNullException"><paramref name="elements"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> is invalid collection</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on a page</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on the same page</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static void UnselectElements(SimpleElementCollection elements)
		{
			// Unselect the elements
			if (elements == null)
				throw new ArgumentNullException("elements");
			if (elements.Count < 1)
				throw new ArgumentException("Invalid collection of elements to be selected", "elements");

			Page page = elements[0].Page;
			if (page == null)
				throw new ArgumentException("Collection of elements must be on a page", "elements");

			// Verify all the elements are tied to the same page
			foreach (Element element in elements)
			{
				if (element.Page != page)
					throw new System.ArgumentException("Collection of elements must be on the same page", "elements");
			}

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Unselect elements", "Unselect set of elements");

			// Determine if changes to the selection are necessary. Either more that one element is to be removed,
			// or the selected element is not in the collection provided
			bool IsSelectionChanging = (elements.Count > 1);

			// If the selection change, delay the selection event, but not the application selection, just in case.
			if (IsSelectionChanging)
				page.SelectedElements.DelayCollectionChangedEvent(true, true);

			// Track the error state
			bool Success = true;
			try
			{
				// Simply set all the selected values to false. This bypasses the check in the
				// Remove method of the Page.selectedElements collection to allow us to unselect
				// elements which are still selected but also not visible or locked. Inwhich case they
				// were implicitly selected.
				foreach (Element element in elements)
				{
					// Setting Selected directly on each element bypasses the collection's own
					// Remove check.
					if (element.Selected)
						element.Selected = false;
				}
			}
			catch
			{
				Success = false;
				throw;
			}
			finally
			{
				// Don't resume selection changes if they were not delayed
				if (IsSelectionChanging)
					page.SelectedElements.DelayCollectionChangedEvent(false, true);

				// Raise the end atomic action event
				Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, !Success);
			}
		}

		/// <summary>
		/// Zooms so that the specified bounds are visible
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <param name="bounds">The bounding rectangle on the page to zoom to</param>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="bounds"/>'s size is empty</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static void ZoomToBounds(Page page, Rectangle2D bounds)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			// An empty width or height is rejected before any atomic action starts.
			if (bounds.Width.IsEmpty || bounds.Height.IsEmpty)
				throw new ArgumentException("Specified bounds must have non-zero width and height", "bounds");

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Change Zoom", "Change to the zoom factor");
			try
			{
				// Catch the overflow exception
				try
				{
					// The first SetViewRectangle may be normalized by the view so the resulting
					// origin differs from the requested bounds. The second call is made only when
					// both Left and Top differ after the first one, and an OverflowException from
					// either call is swallowed so the atomic action still ends.
					page.PageView.SetViewRectangle(bounds, true);

					// In some cases, the page immediately normalized itself and adjusted back up,
					// throwing the centering off. So, run the function again to determine if that
					// happened. If it did, run the function again.
					if (bounds.Left != page.PageView.ViewRectangle.Left &&
						bounds.Top != page.PageView.ViewRectangle.Top)
					{
						page.PageView.SetViewRectangle(bounds, true);
					}
				}
				catch (System.OverflowException)
				{
				}
			}
			finally
			{
				// Raise the end atomic action event
				Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);
			}
		}

		/// <summary>
		/// Zooms so that the contents of a collection of elements are visible
		/// </summary>
		/// <param name="elements">The elements to be included in the view</param>
		/// <exception cref="ArgumentNullException"><paramref name="elements"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> is empty</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on a page</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on the same page</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static void ZoomToElements(SimpleElementCollection elements)
		{
			ZoomToElements(elements, true, Margins2DExtended.Empty);
		}

		/// <summary>
		/// Zooms so that the contents of a collection of elements are visible
		/// </summary>
		/// <param name="elements">The elements to be included in the view</param>
		/// <param name="margins">The margins around the elements to be included in the view</param>
		/// <exception cref="ArgumentNullException"><paramref name="elements"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> is empty</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on a page</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on the same page</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static void ZoomToElements(SimpleElementCollection elements, Margins2DExtended margins)
		{
			ZoomToElements(elements, true, margins);
		}

		/// <summary>
		/// Zooms so that the contents of a collection of elements are visible
		/// </summary>
		/// <param name="elements">The elements to be included in the view</param>
		/// <param name="onlyVisible">true to only use visible elements, false otherwise.</param>
		/// <exception cref="ArgumentNullException"><paramref name="elements"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> is empty</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on a page</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on the same page</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static void ZoomToElements(SimpleElementCollection elements, bool onlyVisible)
		{
			ZoomToElements(elements, onlyVisible, Margins2DExtended.Empty);
		}

		/// <summary>
		/// Zooms so that the contents of a collection of elements are visible
		/// </summary>
		/// <param name="elements">The elements to be included in the view</param>
		/// <param name="onlyVisible">true to only use visible elements, false otherwise.</param>
		/// <param name="margins">The margins around the elements to be included in the view</param>
		/// <exception cref="ArgumentNullException"><paramref name="elements"/> is null</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> is empty</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on a page</exception>
		/// <exception cref="ArgumentException"><paramref name="elements"/> contains an element not on the same page</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static void ZoomToElements(SimpleElementCollection elements, bool onlyVisible, Margins2DExtended margins)
		{
			if (elements == null)
				throw new ArgumentNullException("elements");
			if (elements.Count < 1)
				throw new ArgumentException("Specified collection is empty", "elements");
			Page page = elements[0].Page;
			if (page == null)
				throw new ArgumentException("All elements in the collection must be part of a page", "elements");
			foreach (Element element in elements)
			{
				if (element.Page != page)
					throw new ArgumentException("All elements in the collection must be part of the same page", "elements");
			}

			// Get the bounding rectangle
			Rectangle2D BoundingRectangle = Rectangle2D.Empty;
			foreach (Element element in elements)
			{
				// Only use visible elements if requested
				if (onlyVisible && !element.Visible)
					continue;

				// Get the element's render rectangle and convert it to page coordinates
				Rectangle2D RenderRect = element.GetRenderArea(typeof(ElementPoint));
				// Render areas are converted from container coordinates to page coordinates, so
				// that nested elements are compared on the same basis.
				RenderRect = CoordinateConverter.ContainerToPage(element, RenderRect).Bounds;

				// Accumulate bounding 
				BoundingRectangle.Union(RenderRect);
			}

			// If there are available elements, zoom to the bounds
			if (!BoundingRectangle.Size.IsEmpty)
			{
				// Determine the margins
				BoundingRectangle.Inflate(margins);

				// Perform the zoom
				ZoomToBounds(page, BoundingRectangle);
			}
		}

		/// <summary>
		/// Zooms to a specific page zoom level, given a point on the page and an alignment of the view in the viewing coordinates.
		/// </summary>
		/// <param name="page">Page for which the action is to be performed</param>
		/// <param name="zoomLevel">The zoom level to use</param>
		/// <param name="origin">The origin of the point on the page to scroll to before the zoom</param>
		/// <param name="originAlignment">The alignment of the point, which determine what part of the view's extent is fixed.</param>
		/// <exception cref="ArgumentNullException"><paramref name="page"/> is null</exception>
		/// <remarks>
		/// This method raises an atomic-action via the AtomicOperationEvent event
		/// </remarks>
		public static void ZoomToPoint(Page page, ZoomLevel zoomLevel, Point2D origin, System.Drawing.ContentAlignment originAlignment)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			// Raise the start atomic action event
			Actions.ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Change Zoom", "Change to the zoom factor");

			// An OverflowException from the zoom or the scroll is swallowed, so the zoom may be
			// left applied without the scroll. The end atomic action event is always raised.
			try
			{
				// Zoom in, which causes recalculation of the width and height
				page.PageView.SetZoomLevel(zoomLevel, true);

				// Do the scroll now
				ScrollToPoint(page, origin, originAlignment);
			}
			catch (System.OverflowException)
			{
			}
			finally
			{
				// Raise the end atomic action event
				Actions.ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);
			}
		}
		#endregion


		#region Private Classes
		/// <summary>
		/// This class is used by PageFunctionality.SortElementsByReverseZOrder and
		/// PageFunctionality.SortElementsByZOrder to sort elements by their ZOrder value.
		/// </summary>
		[System.ComponentModel.Description("Element Z Order Comparer class.")]
		private class ElementZOrderComparer: IComparer
		{
			#region Class Data
			/// <summary>The reverse order flag</summary>
			[System.ComponentModel.Description("The reverse order flag.")]
			private bool reverseOrder;
			#endregion


			#region Constructors
			/// <summary>
			/// Constructor
			/// </summary>
			[System.ComponentModel.Description("Constructor.")]
			public ElementZOrderComparer(bool reverseOrder)
			{
				this.reverseOrder = reverseOrder;
			}
			#endregion


			#region Methods
			/// <summary>
			/// Implements IComparer.Compare
			/// </summary>
			[System.ComponentModel.Description("Compares two object to determine sorting order.")]
			public int Compare(Object x, Object y)
			{
				if (!(x is Element))
					throw new ArgumentException("x must be Element object");
				if (!(y is Element))
					throw new ArgumentException("y must be Element object");

				// When both arguments are the same reference the result is 0 without calling
				// CompareZOrder.
				if (x == y)
					return 0;
				// The reverse flag swaps the arguments to CompareZOrder.
				// SortElementsByReverseZOrder passes true and SortElementsByZOrder passes false.
				if (reverseOrder)
					return (x as Element).CompareZOrder(y as Element);
				else
					return (y as Element).CompareZOrder(x as Element);
			}
			#endregion
		}

		/// <summary>
		/// This class is used by PageFunctionality.SortLayersByLayerName to sort
		/// layers by their name value.
		/// </summary>
		[System.ComponentModel.Description("Layer Name Comparer class.")]
		private class LayerNameComparer: IComparer
		{
			#region Methods
			/// <summary>
			/// Implements IComparer.Compare
			/// </summary>
			[System.ComponentModel.Description("Compares two object to determine sorting order.")]
			public int Compare(Object x, Object y)
			{
				if (!(x is Layer))
					throw new ArgumentException("x must be Layer object");
				if (!(y is Layer))
					throw new ArgumentException("y must be Layer object");

				// Compare the names
				if (x == y)
					return 0;
				return String.Compare((x as Layer).Name, (y as Layer).Name);
			}
			#endregion
		}

		/// <summary>
		/// This class is used by PageFunctionality.SortLayersByLayerOrder to sort
		/// layers by their layer order.
		/// </summary>
		[System.ComponentModel.Description("Layer Order Comparer class.")]
		private class LayerOrderComparer: IComparer
		{
			#region Class Data
			/// <summary>The page to use as the comparer reference</summary>
			[System.ComponentModel.Description("The page to use as the comparer reference.")]
			private Page page;

			/// <summary>The reverse order flag</summary>
			[System.ComponentModel.Description("The reverse order flag.")]
			private bool reverseOrder;
			#endregion


			#region Constructors
			/// <summary>
			/// Constructor
			/// </summary>
			[System.ComponentModel.Description("Constructor.")]
			public LayerOrderComparer(Page page, bool reverseOrder)
			{
				this.page = page;
				this.reverseOrder = reverseOrder;
			}
			#endregion


			#region Methods
			/// <summary>
			/// Implements IComparer.Compare
			/// </summary>
			[System.ComponentModel.Description("Compares two object to determine sorting order.")]
			public int Compare(Object x, Object y)
			{
				if (!(x is Layer))
					throw new ArgumentException("x must be Layer object");
				if (!(y is Layer))
					throw new ArgumentException("y must be Layer object");

				if (x == y)
					return 0;
				// The result is the difference of the two positions in page.Layers. For example,
				// indexes 2 and 5 give -3, so the layer at index 2 sorts first.
				if (reverseOrder)
					return page.Layers.IndexOf((y as Layer)) - page.Layers.IndexOf((x as Layer));
				else
					return page.Layers.IndexOf((x as Layer)) - page.Layers.IndexOf((y as Layer));
			}
			#endregion
		}
		#endregion
	}
}
