using System;
using System.Collections;
using System.Windows.Forms;

using IxdaLio.DrariRix.Clipboard;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Library;
using IxdaLio.DrariRix.Measurement;

using System.ComponentModel;

namespace IxdaLio.DrariRix.Actions
{
	/// <summary>
	/// The Element Functionality is a static class designed to provide the general functionality for manipulating elements
	/// (i.e. grouping, ungrouping, bring forwards / backwards, etc...)
	/// </summary>
	public sealed class ElementFunctionality
	{
		#region Scripting
		/// <summary>
		/// DrawElements calls this before any element is drawn, under the page's SyncObject lock,
		/// passing the engine, the page and the collection to draw. Null means no filter. As a
		/// static field, it applies to every page.
		/// </summary>
		[Description("The filter for element rendering.")]
		public static FilterElementRenderingHandler FilterElementRendering = null; 
		#endregion
		

		#region Constructor & Destructor
		/// <summary>
		/// Private constructor gurantees that an instance of this class cannot be created outside of it
		/// </summary>
		private ElementFunctionality()
		{ }
		#endregion


		#region Element Adding & Organization
		/// <summary>
		/// Adds the element to the container
		/// </summary>
		/// <param name="container">Element container to add the element to</param>
		/// <param name="element">Element to add</param>
		public static void AddElementToContainer(IElementContainer container, Element element)
		{
			// Appends by passing the current child count, and finalizes.
			AddElementToContainer(container, element, container.Elements.Count, true);
		}

		/// <summary>
		/// Adds the element to the container and optionally finalizes the process
		/// </summary>
		/// <param name="container">Element container to add the element to</param>
		/// <param name="element">Element to add</param>
		/// <param name="finalize">Whether on on finalize</param>
		public static void AddElementToContainer(IElementContainer container, Element element, bool finalize)
		{
			AddElementToContainer(container, element, container.Elements.Count, finalize);
		}

		/// <summary>
		/// Adds the element at the specified index to the container
		/// </summary>
		/// <param name="container">Element container to add the element to</param>
		/// <param name="element">Element to add</param>
		/// <param name="index">Zero-based index for where to place the element</param>
		public static void AddElementToContainer(IElementContainer container, Element element, int index)
		{
			AddElementToContainer(container, element, index, true);
		}

        /// <summary>
        /// Adds the element at the specified index to the container and optionally finalizes the process
        /// </summary>
        /// <param name="container">Element container to add the element to</param>
        /// <param name="element">Element to add</param>
        /// <param name="index">Zero-based index for where to place the element</param>
        /// <param name="finalize">Whether on on finalize</param>
        public static void AddElementToContainer(IElementContainer container, Element element, int index, bool finalize)
        {
            if (container == null)
            { throw new ArgumentNullException("container"); }
            if (element == null)
            { throw new ArgumentNullException("element"); }

            // Nothing happens when the element already belongs to the target container, even if
            // index differs from its current position. Reordering inside one container goes
            // through Elements.Move instead, as the z-order methods below do.
            if (element.Container != container)
            {
                IElementContainer oldContainer = element.Container;
                bool preserveData = false;
                // PreservePageDataOnContainerChange is raised only for a move that stays on the
                // element's page, and only when it was clear beforehand. preserveData records that
                // this call raised it, so the finally block clears only a flag set here and leaves
                // a caller's own setting in place.
                if (!element.PreservePageDataOnContainerChange && element.Page != null && container != null)
                {
                    // && binds tighter than ||, so this reads as "the target is that very page" or
                    // "the target is an element on that page".
                    if (container is Page && container == element.Page || container is Element && ((Element)container).Page == element.Page)
                    {
                        element.PreservePageDataOnContainerChange = true;

                        preserveData = true;
                    }
                }

                try
                {
                    // The element leaves its old container before it is inserted, and the old
                    // container's dissolve check runs only after the insertion. The element
                    // therefore already sits in its new container whenever the old one dissolves.
                    if (oldContainer != null)
                    { oldContainer.Elements.Remove(element); }
                    // index applies to the target list as it is at this point. The overloads
                    // without an index pass Elements.Count read before the call, which appends. -1
                    // appends as well.
                    container.Elements.InsertInternal(index == -1 ? container.Elements.Count : index, element); // -1 appends

                    if (finalize)
                    { element.FinalizeForContainer(container); }

                    // The old container dissolves when it is empty, or when it is a Group left
                    // with one child. This only happens if DissolveWhenEmpty is set and AllowEmpty
                    // is not. No dissolve happens here while the old container is in BulkUpdate or
                    // its collection-changed event is delayed, and this method does not come back
                    // to it later.
                    if (oldContainer != null && oldContainer.DissolveWhenEmpty && !oldContainer.AllowEmpty)
                    {
                        if (oldContainer.Elements.Count == 0 || oldContainer is Group && oldContainer.Elements.Count == 1)
                        {
                            if (!oldContainer.BulkUpdate && !oldContainer.Elements.IsCollectionChangedEventDelayed)
                            { oldContainer.Dissolve(); }
                        }
                    }
                }
                finally
                {
                    // Runs even when insertion, finalizing or dissolving throws, so the flag
                    // raised above never outlives this call.
                    if (preserveData)
                    { element.PreservePageDataOnContainerChange = false; }
                }
            }
        }

		/// <summary>
		/// Adds an element to a group
		/// </summary>
		/// <param name="group">Group element to add element to</param>
		/// <param name="element">Element to add to the group</param>
		public static void AddElementToGroup(Group group, Element element)
		{
			// Check pre-conditions
			if (!CanAddElementToGroup(group, element))
			{ throw new Exception("Cannot add element to group"); }

			// Initialize atomic recording action of an undoable event
			ActionUtility.RaiseStartAtomicActionEvent(group.DiagramHostInstanceId,
				"Add Element to Group",
				"Add the element to the group element");

			// Clear element selections in the page
			PageFunctionality.ClearElementSelections(group.Page);

			// Add the element to the group element
			if (group.CompareZOrder(element) > 0)
			{ AddElementToContainer(group, element); }
			else
			{ AddElementToContainer(group, element, 0); }

			// Select the group
			PageFunctionality.SelectElements(new SimpleElementCollection(group));

			// Finalize a recording atomic action of an undoable event
			ActionUtility.RaiseEndAtomicActionEvent(group.DiagramHostInstanceId, false);
		}
		#endregion

		#region Element Alignment
		/// <summary>
		/// Aligns a collection of elements relative to the given "active" element
		/// </summary>
		/// <param name="activeElement">"Active" element to align all the elements to</param>
		/// <param name="elements">Collection of elements to align to the "active" element</param>
		/// <param name="alignment">The alignment operation to perform on the element</param>
		public static void AlignElements(Element activeElement, SimpleElementCollection elements, ElementAlignment alignment)
		{
			// Check pre-conditions
			if (activeElement == null)
			{ throw new ArgumentNullException("activeElement"); }

			// Only the single-axis modes are checked with CanMoveElements. EqualHorizontal and
			// EqualVertical pass unchecked, so for them elements must already be non-null and
			// non-empty before elements[0] is read below.
			switch (alignment)
			{
				case ElementAlignment.Left:
				case ElementAlignment.Center:
				case ElementAlignment.Right:
				case ElementAlignment.HorizontalPinpoint:
					if (!CanMoveElements(elements, ElementMove.MoveX))
					{ throw new Exception("Cannot move the elements"); }
					break;
				case ElementAlignment.Top:
				case ElementAlignment.Middle:
				case ElementAlignment.Bottom:
				case ElementAlignment.VerticalPinpoint:
					if (!CanMoveElements(elements, ElementMove.MoveY))
					{ throw new Exception("Cannot move the elements"); }
					break;
			}

			// Get the diagram page to which the elements belong
			Page page = elements[0].Page;
			// With no page the elements are still aligned, but no undoable action is opened or
			// closed.
			if (page != null)
			{
				// Prepare the name extension for the alignment
				string alignmentName = " Unknown";
				// An alignment without a case keeps " Unknown". The same suffix is lowercased for
				// the description.
				switch (alignment)
				{
					case ElementAlignment.Left:
						alignmentName = " Left";
						break;
					case ElementAlignment.Center:
						alignmentName = " Center";
						break;
					case ElementAlignment.Right:
						alignmentName = " Right";
						break;
					case ElementAlignment.Top:
						alignmentName = " Top";
						break;
					case ElementAlignment.Middle:
						alignmentName = " Middle";
						break;
					case ElementAlignment.Bottom:
						alignmentName = " Bottom";
						break;
					case ElementAlignment.HorizontalPinpoint:
						alignmentName = " Horizontally to Pinpoint";
						break;
					case ElementAlignment.VerticalPinpoint:
						alignmentName = " Vertically to Pinpoint";
						break;
					case ElementAlignment.EqualHorizontal:
						alignmentName = " Equal Horizontally";
						break;
					case ElementAlignment.EqualVertical:
						alignmentName = " Equal Vertically";
						break;
				}

				// Initialize atomic recording action of an undoable event
				ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
					"Align Elements" + alignmentName,
					"Align the elements" + alignmentName.ToLower() +" on the page");
			}

			// Collect all the containers that need to be updated
			Hashtable updatedContainers = new Hashtable();

			// Start updating the page
			if (page != null)
			{ page.BeginUpdate(true, false, true); }

			// Start updating the containers
			foreach (Element element in elements)
			{
				// Each container other than the page gets exactly one BeginUpdate, and the
				// Hashtable works as a set so the EndUpdate loop below matches them one for one.
				// The page is begun before the containers and ended after them.
				IElementContainer container = element.Container;
				if (container != page && !updatedContainers.Contains(container))
				{
					container.BeginUpdate(true, false, true);
					updatedContainers[container] = container;
				}
			}

			// Calculate the pinpoint location and bounds in the world space
			Point2D activeLocation = activeElement.PinPoint.Location;
			// Pinpoint and bounds are brought into world space because the elements may sit in
			// different containers. Offsets are computed in world space and converted back for
			// each element.
			activeLocation = CoordinateConverter.ContainerToWorld(activeElement, activeLocation);
			Rectangle2D activeBounds = activeElement.Bounds;
			activeBounds = CoordinateConverter.ContainerToWorld(activeElement, activeBounds).Bounds;

			// Align the elements
			foreach (Element elementToMove in elements)
			{
				// Calculate the pinpoint location and bounds in the world space
				Point2D elementToMoveLocation = elementToMove.PinPoint.Location;
				elementToMoveLocation = CoordinateConverter.ContainerToWorld(elementToMove, elementToMoveLocation);
				Rectangle2D elementToMoveBounds = elementToMove.Bounds;
				elementToMoveBounds = CoordinateConverter.ContainerToWorld(elementToMove, elementToMoveBounds).Bounds;

				// Move the element
				Size2D offset = Size2D.Empty;
				// Each offset is the world-space gap to the active element along one axis.
				// Example: active Left 50 and element Left 80 give Width -30. The equal-spacing
				// modes match no case here, so each element gets a zero move and the spacing is
				// done afterwards.
				switch (alignment)
				{
					case ElementAlignment.Left :
						if (elementToMoveBounds.Left != activeBounds.Left)
						{ offset.Width = activeBounds.Left - elementToMoveBounds.Left; }
						break;
					case ElementAlignment.Center :
						if (elementToMoveBounds.Center.X != activeBounds.Center.X)
						{ offset.Width = activeBounds.Center.X - elementToMoveBounds.Center.X; }
						break;
					case ElementAlignment.Right :
						if (elementToMoveBounds.Right != activeBounds.Right)
						{ offset.Width = activeBounds.Right - elementToMoveBounds.Right; }
						break;
					case ElementAlignment.Top :
						if (elementToMoveBounds.Top != activeBounds.Top)
						{ offset.Height = activeBounds.Top - elementToMoveBounds.Top; }
						break;
					case ElementAlignment.Middle :
						if (elementToMoveBounds.Center.Y != activeBounds.Center.Y)
						{ offset.Height = activeBounds.Center.Y - elementToMoveBounds.Center.Y; }
						break;
					case ElementAlignment.Bottom :
						if (elementToMoveBounds.Bottom != activeBounds.Bottom)
						{ offset.Height = activeBounds.Bottom - elementToMoveBounds.Bottom; }
						break;
					case ElementAlignment.HorizontalPinpoint :
						if (elementToMoveLocation.X != activeLocation.X)
						{ offset.Width = activeLocation.X - elementToMoveLocation.X; }
						break;
					case ElementAlignment.VerticalPinpoint :
						if (elementToMoveLocation.Y != activeLocation.Y)
						{ offset.Height = activeLocation.Y - elementToMoveLocation.Y; }
						break;
				}
				// Move works in the element's own container space, so the world-space offset is
				// converted first.
				offset = CoordinateConverter.WorldToContainer(elementToMove, offset);
				elementToMove.Move(offset.Width, offset.Height);
			}

			// Align all the elements vertically
			if (alignment == ElementAlignment.EqualVertical)
			{ AlignElementsVertically(activeElement, elements, alignment); }
			// Align all the elements horizontally
			else if (alignment == ElementAlignment.EqualHorizontal)
			{ AlignElementsHorizontally(activeElement, elements, alignment); }

			// Finish updating the containers 
			foreach (IElementContainer container in updatedContainers.Keys)
			{ container.EndUpdate(true, false, true); }

			// Finish updating the page
			if (page != null)
			{ page.EndUpdate(true, false, true); }

			// Finalize a recording atomic action of an undoable event
			if (page != null)
			{ ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false); }
		}

		/// <summary>
		/// Aligns a collection of elements relative to the given "active" element in horizontal direction
		/// </summary>
		/// <param name="activeElement">"Active" element to align all the elements to</param>
		/// <param name="elements">Collection of elements to align to the "active" element</param>
		/// <param name="alignment">Element alignment mode</param>
		private static void AlignElementsHorizontally(Element activeElement, SimpleElementCollection elements, ElementAlignment alignment)
		{
			// We need to first sort the elements before placing them with equal 
			// offset between each other
			SimpleElementCollection sortedElements = new SimpleElementCollection();

			// An empty collection leaves everything unmoved. Otherwise the active element is put
			// into the list first and the others are sorted around it.
			if (elements.Count > 0)
			{
				// Smart sort algorithm (fastest for mostly sorted lists and small lists)
				int i = 0;
				bool inserted = false;
				sortedElements.Add(activeElement);

				// Insertion sort list from in the world coordinates
				for (i = 0; i < elements.Count; i++)
				{
					inserted = false;
					Point2D location = elements[i].PinPoint.Location;
					location = CoordinateConverter.ContainerToWorld(elements[i], location);

					// Start comparing with the previous item
					for (int j = 0; j < sortedElements.Count; j++)
					{
						Point2D currentLocation = sortedElements[j].PinPoint.Location;
						currentLocation = CoordinateConverter.ContainerToWorld(sortedElements[j], currentLocation);

						// This is the place to insert
						if (location.X > currentLocation.X)
						{
							// Insertion stops before the first entry with a smaller world X, so
							// the list runs from the largest X to the smallest. On equal X the
							// newer element goes after the existing ones.
							sortedElements.Insert(j, elements[i]);
							inserted = true;
							break;
						}
					}

					// Add the element at the end
					if (!inserted)
					{ sortedElements.Add(elements[i]); }
				}
				// Sorting algoritm finished!

				// Calculate the pinpoint distance and offset between consecutive elements  
				MeasurementUnit dif = new MeasurementUnit();
				// dif spans from the first pinpoint (largest X) to the last (smallest X), and
				// offset splits it into equal steps. Example: X values 100, 40 and 10 give dif 90
				// and offset 45, so the middle element is placed at 55.
				dif = sortedElements[0].PinPoint.Location.X -
					sortedElements[sortedElements.Count - 1].PinPoint.Location.X;
				MeasurementUnit offset = new MeasurementUnit();
				// sortedElements holds the active element plus at least one more here, so the
				// divisor is at least one.
				if (sortedElements.Count > 1)
				{ offset = dif / (sortedElements.Count - 1); }

				// Calculate NEW pinpoint locations to place the elements to
				Point2D currentPoint = sortedElements[0].PinPoint.Location;
				currentPoint = CoordinateConverter.ContainerToWorld(sortedElements[0], currentPoint);

				// Move elements by the offset computer for the element
				for (i = 1; i < sortedElements.Count; i++)
				{
					Element elementToMove = sortedElements[i];
					// The first entry stays where it is, and each following one is placed one
					// offset left of the previous target. Only Width is set, so nothing moves
					// vertically.
					currentPoint.X -= offset;
					Point2D elementLocation = elementToMove.PinPoint.Location;
					elementLocation = CoordinateConverter.ContainerToWorld(elementToMove, elementLocation);
					Size2D size = Size2D.Empty;
					if (elementLocation.X != currentPoint.X)
					{
						size.Width = currentPoint.X - elementLocation.X;
					}
					size = CoordinateConverter.WorldToContainer(elementToMove, size);
					elementToMove.Move(size.Width, size.Height);
				}
			}
		}

		/// <summary>
		/// Aligns a collection of elements relative to the given "active" element vertically
		/// </summary>
		/// <param name="activeElement">"Active" element to align all the elements to</param>
		/// <param name="elements">Collection of elements to align to the "active" element</param>
		/// <param name="alignment">Element alignment mode</param>
		private static void AlignElementsVertically(Element activeElement, SimpleElementCollection elements, ElementAlignment alignment)
		{
			// We need to first sort the elements before placing them with equal 
			// offset between each other
			SimpleElementCollection sortedElements = new SimpleElementCollection();

			if (elements.Count > 0)
			{
				// Smart sort algorithm (fastest for mostly sorted lists and small lists)
				int i = 0;
				bool inserted = false;
				sortedElements.Add(activeElement);

				// Insertion sort list from in the world coordinates
				for (i = 0; i < elements.Count; i++)
				{
					inserted = false;
					Point2D location = elements[i].PinPoint.Location;
					location = CoordinateConverter.ContainerToWorld(elements[i], location);

					// Start comparing with the previous item
					for (int j = 0; j < sortedElements.Count; j++)
					{
						Point2D currentLocation = sortedElements[j].PinPoint.Location;
						currentLocation = CoordinateConverter.ContainerToWorld(sortedElements[j], currentLocation);

						// This is the place to insert
						if (location.Y > currentLocation.Y)
						{
							// Same ordering as the horizontal pass, on world Y: largest Y first,
							// with ties placed after existing entries.
							sortedElements.Insert(j, elements[i]);
							inserted = true;
							break;
						}
					}

					// Add the element at the end
					if (!inserted)
					{ sortedElements.Add(elements[i]); }
				}
				// Sorting algorithm finished!

				// Calculate the pinpoint distance and offset between consecutive elements  
				MeasurementUnit dif = new MeasurementUnit();
				// Example: Y values 90, 70 and 0 give dif 90 and offset 45, so the middle element
				// is placed at 45.
				dif = sortedElements[0].PinPoint.Location.Y -
					sortedElements[sortedElements.Count - 1].PinPoint.Location.Y;
				MeasurementUnit offset = new MeasurementUnit();
				if (sortedElements.Count > 1)
				{ offset = dif / (sortedElements.Count - 1); }

				// Calculate NEW pinpoint locations to place the elements to
				Point2D currentPoint = sortedElements[0].PinPoint.Location;
				currentPoint = CoordinateConverter.ContainerToWorld(sortedElements[0], currentPoint);

				// Move elements by the offset computer for the element
				for (i = 1; i < sortedElements.Count; i++)
				{
					Element elementToMove = sortedElements[i];
					// Only Height is set, so nothing moves horizontally.
					currentPoint.Y -= offset;
					Point2D elementLocation = elementToMove.PinPoint.Location;
					elementLocation = CoordinateConverter.ContainerToWorld(elementToMove, elementLocation);
					Size2D size = Size2D.Empty;
					if (elementLocation.Y != currentPoint.Y)
					{
						size.Height = currentPoint.Y - elementLocation.Y;
					}
					size = CoordinateConverter.WorldToContainer(elementToMove, size);
					elementToMove.Move(size.Width, size.Height);
				}
			}
		}
		#endregion
		#region Element Management
		/// <summary>
		/// Brings a collection of consecutive elements closer to front
		/// </summary>
		/// <param name="elements">Consecutive collection of elements to bring alongthe z-order</param>
		public static void BringElementsForward(SimpleElementCollection elements)
		{
			// Check pre-conditions
			if (!CanChangeElementOrder(elements))
			{ throw new Exception("Cannot change element order"); }

			// Get the diagram page to which the elements belong
			Page page = elements[0].Page;

			// Initialize atomic recording action of an undoable event
			if (page != null)
			{
				ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
					"Bring Element(s) Forward",
					"Bring selected element(s) forward on the page");
			}

			// Move all the elements
			Hashtable containedElements = OrganizeByContainers(elements);
			// CanChangeElementOrder already requires a non-null page, so the page checks here
			// always pass. Each container's elements are reordered on their own.
			foreach (IElementContainer container in containedElements.Keys)
			{
				SimpleElementCollection sortedElements = PageFunctionality.SortElementsByZOrder(page, containedElements[container] as SimpleElementCollection);

				// Delay the event
				if (sortedElements.Count > 1)
				{ container.Elements.DelayCollectionChangedEvent(true, true); }

				// Move all the elements
				for (int i = sortedElements.Count - 1; i >= 0; i--)
				{
					Element element = sortedElements[i];
					// A step toward index 0 brings an element forward, the same direction
					// BringElementsToFront uses. No step is taken at the front edge or when the
					// neighbour in front is itself in the selection, so selected elements never
					// swap with each other.
					int index = container.Elements.IndexOf(element) - 1;
					if ((index >= 0) && (!sortedElements.Contains(container.Elements[index])))
					{ element.Container.Elements.Move(element, index); }
				}

				// Finish the event
				if (sortedElements.Count > 1)
				{ container.Elements.DelayCollectionChangedEvent(false, true); }
			}

			// Finalize a recording atomic action of an undoable event
			if (page != null)
			{ ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false); }
		}

		/// <summary>
		/// Brings a collection of consecutive elements along the z-order to the front
		/// </summary>
		/// <param name="elements">Consecutive collection of elements to bring along the z-order</param>
		public static void BringElementsToFront(SimpleElementCollection elements)
		{
			// Check pre-conditions
			if (!CanChangeElementOrder(elements))
			{ throw new Exception("Cannot change element order"); }

			// Get the diagram page to which the elements belong
			Page page = elements[0].Page;

			// Initialize atomic recording action of an undoable event
			if (page != null)
			{
				ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
					"Bring Element(s) To Front",
					"Bring selected element(s) to the front of the page");
			}

			// Move all the elements
			Hashtable containedElements = OrganizeByContainers(elements);
			foreach (IElementContainer container in containedElements.Keys)
			{
				SimpleElementCollection sortedElements = PageFunctionality.SortElementsByZOrder(page, containedElements[container] as SimpleElementCollection);

				// Move all the elements
				int index = 0;
				// index restarts at 0 for each container, so every container's selection ends up
				// as a block at its front, in sorted order.
				MoveElementsToContiguousBlock(sortedElements, ref index);
			}

			// Finalize a recording atomic action of an undoable event
			if (page != null)
			{ ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false); }
		}

		/// <summary>
		/// Indicates whether it is possible to add an element to a group
		/// </summary>
		/// <param name="group">The group to add the element to</param>
		/// <param name="element">The element to add to a group</param>
		/// <returns>True if the element can be added to a group, false otherwise</returns>
		public static bool CanAddElementToGroup(Group group, Element element)
		{
			// Check all the elements
			if (group == null)
			{ return false; }

			if (element == null)
			{ return false; }

			if (group.Page == null)
			{ return false; }

			if (element.Page == null)
			{ return false; }

			if (group.Page != element.Page)
			{ return false; }

			// Check individual element
			if (!element.CanAddToGroup())
			{ return false; }

			return true;
		}

		/// <summary>
		/// Indicates whether the z-order of the given collection of element can be chaned or not
		/// </summary>
		/// <param name="elements">Element collection to check for the z-order operation</param>
		/// <returns>True if the z-order can be changed, false otherwise</returns>
		public static bool CanChangeElementOrder(SimpleElementCollection elements)
		{
			// Check all the elements
			if (elements == null)
			{ return false; }

			// Null or empty collections, elements on no page, and elements on different pages are
			// all refused.
			if (elements.Count < 1)
			{ return false; }

			Page page = elements[0].Page;
			if (page == null)
			{ return false; }

			foreach (Element element in elements)
			{
				if (element.Page != page)
				{ return false; }
			}

			return true;
		}
		#endregion

		#region Element Combination

		/// <summary>
		/// Indicates whether the given collection of elements can be combined into a flat shape
		/// </summary>
		/// <param name="elements">Collection of elements to combine</param>
		/// <returns>True if the elements can be combined, false otherwise</returns>
		public static bool CanCombineElements(SimpleElementCollection elements)
		{
			// Check the incommig parameters
			if (elements == null)
			{ return false; }

			// Only a shared container and CanBeCombined are required here; no page is checked.
			if (elements.Count < 1)
			{ return false; }

			// Check all the elements element
			IElementContainer container = elements[0].Container;
			foreach (Element element in elements)
			{
				if (element.Container != container)
				{ return false; }

				if (!element.CanBeCombined())
				{ return false; }
			}

			return true;
		}
		#endregion

		#region Element Connection
		/// <summary>
		/// Indicates whether two connection points can be connected
		/// </summary>
		/// <param name="connectionPointOut">Conenction point of the source element</param>
		/// <param name="connectionPointIn">Connection point of the target element</param>
		/// <returns>True if the two points can be connected, false otherwise</returns>
		public static bool CanConnectElements(ConnectionPoint connectionPointOut, ConnectionPoint connectionPointIn)
		{
			// Check indoming geometry
			if (connectionPointOut == null)
			{ throw new ArgumentNullException("connectionPointOut"); }

			// Unlike the other Can methods, this one throws instead of returning false for null
			// points and for points without an owner.
			if (connectionPointOut.Owner == null)
			{ throw new ArgumentException("Connection point owner must represent valid diagram element", "connectionPointOut"); }

			if (connectionPointIn == null)
			{ throw new ArgumentNullException("connectionPointIn"); }

			if (connectionPointIn.Owner == null)
			{ throw new ArgumentException("Connection point owner must represent valid diagram element", "connectionPointIn"); }

			// Connections may only occure on the element belonging to the same page
			if (connectionPointOut.Owner.Page != connectionPointIn.Owner.Page)
			{ return false; }

			// Prevent looping elements back onto themselves
			if (connectionPointIn == connectionPointOut)
			{ return false; }

			// For the source point any overlap with Output is enough, and for the target point any
			// overlap with Input.
			if ((connectionPointOut.Type & ConnectionPointType.Output) == 0)
			{ return false; }

			if ((connectionPointIn.Type & ConnectionPointType.Input) == 0)
			{ return false; }

			// Check containers
			if (!connectionPointOut.Owner.CanGlue(connectionPointOut))
			{ return false; }

			if (!connectionPointIn.Owner.CanGlue(connectionPointIn))
			{ return false; }

			return true;
		}

		/// <summary>
		/// Indicates whether two elements can be connected
		/// </summary>
		/// <param name="elementOut">Source element</param>
		/// <param name="elementIn">Target element</param>
		/// <returns>True if the two points can be connected, false otherwise</returns>
		public static bool CanConnectElements(Element elementOut, Element elementIn)
		{
			// Check indoming geometry
			if (elementOut == null)
			{ throw new ArgumentNullException("elementOut"); }

			if (elementIn == null)
			{ throw new ArgumentNullException("elementIn"); }

			// Connections may only occure on the element belonging to the same page
			if (elementOut.Page == elementIn.Page)
			{
				// Check out connection points
				ArrayList connectionPointsOut = new ArrayList();
				// Dynamic connection points are left out, and a point qualifies only if its Type
				// holds every Output bit. The method returns true at the first pair the point
				// overload accepts.
				foreach (ConnectionPoint connectionPoint in elementOut.ConnectionPoints)
				{ if (!(connectionPoint is DynamicConnectionPoint) && ((connectionPoint.Type & ConnectionPointType.Output) == ConnectionPointType.Output)) { connectionPointsOut.Add(connectionPoint); } }

				if (connectionPointsOut.Count == 0)
				{ return false; }

				// Check in connection points
				ArrayList connectionPointsIn = new ArrayList();
				foreach (ConnectionPoint connectionPoint in elementIn.ConnectionPoints)
				{ if (!(connectionPoint is DynamicConnectionPoint) && ((connectionPoint.Type & ConnectionPointType.Input) == ConnectionPointType.Input)) { connectionPointsIn.Add(connectionPoint); } }

				if (connectionPointsIn.Count == 0)
				{ return false; }

				// Check pairs of connection points to prevent indelible connectors 
				for (int i = 0; i < connectionPointsOut.Count; i++)
				{
					for (int j = 0; j < connectionPointsIn.Count; j++)
					{
						if (CanConnectElements(connectionPointsOut[i] as ConnectionPoint, connectionPointsIn[j] as ConnectionPoint))
						{ return true; }
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Indicates whether a routung connector can be connected to two connection points
		/// </summary>
		/// <param name="connector">Routing connector</param>
		/// <param name="connectionPointOut">Conenction point of the source element</param>
		/// <param name="connectionPointIn">Connection point of the target element</param>
		/// <returns>True if two connection points and a routing coonector can be connected, false otherwise</returns>
		public static bool CanConnectElements(IConnector connector, ConnectionPoint connectionPointOut, ConnectionPoint connectionPointIn)
		{
			// Check indoming geometry
			if (connector == null)
			{ throw new ArgumentNullException("connector"); }

			// If the connector belongs to a page, it can only connect to the elements that belong to the same page
			Element connectorEl = connector.Element;
			// A connector on no page passes this check. Only the target point's page is compared
			// here; the source page is compared in the four-argument overload.
			if (connectorEl.Page != null && connectorEl.Page != connectionPointIn.Owner.Page)
			{ return false; }

			// Obtain plug points
			PlugPoint startPlugPoint = connector.GetPlugPoint(PlugPointType.Start);
			// The start plug point is matched with the source point, and the end plug point with
			// the target point.
			PlugPoint endPlugPoint = connector.GetPlugPoint(PlugPointType.End);

			// Check for the permission to connect
			if (!CanConnectElements(connectionPointOut, startPlugPoint, connectionPointIn, endPlugPoint))
			{ return false; }

			return true;
		}

		/// <summary>
		/// Indicates whether a routung connector can be connected to two elements
		/// </summary>
		/// <param name="connector">Routing connector</param>
		/// <param name="elementOut">Source connector</param>
		/// <param name="elementIn">Target connector</param>
		/// <returns>True if two elements and a routing coonector can be connected, false otherwise</returns>
		public static bool CanConnectElements(IConnector connector, Element elementOut, Element elementIn)
		{
			// Check indoming geometry
			if (connector == null)
			{ throw new ArgumentNullException("connector"); }

			if (elementOut == null)
			{ throw new ArgumentNullException("elementOut"); }

			if (elementIn == null)
			{ throw new ArgumentNullException("elementIn"); }

			// Connections may only occure on the element belonging to the same page
			if (elementOut.Page == elementIn.Page)
			{
				// If the connector belongs to a page, it can only connect to the elements that belong to the same page
				Element connectorEl = connector.Element;
				if (connectorEl.Page != null && connectorEl.Page != elementIn.Page)
				{ return false; }

				// Check out connection points
				ArrayList connectionPointsOut = new ArrayList();
				foreach (ConnectionPoint connectionPoint in elementOut.ConnectionPoints)
				{ if (!(connectionPoint is DynamicConnectionPoint) && ((connectionPoint.Type & ConnectionPointType.Output) == ConnectionPointType.Output)) { connectionPointsOut.Add(connectionPoint); } }

				if (connectionPointsOut.Count == 0)
				{ return false; }

				// Check in connection points
				ArrayList connectionPointsIn = new ArrayList();
				foreach (ConnectionPoint connectionPoint in elementIn.ConnectionPoints)
				{ if (!(connectionPoint is DynamicConnectionPoint) && ((connectionPoint.Type & ConnectionPointType.Input) == ConnectionPointType.Input)) { connectionPointsIn.Add(connectionPoint); } }

				if (connectionPointsIn.Count == 0)
				{ return false; }

				// Check pairs of connection points to prevent indelible connectors 
				for (int i = 0; i < connectionPointsOut.Count; i++)
				{
					for (int j = 0; j < connectionPointsIn.Count; j++)
					{
						// Each pair is judged together with the connector, so its plug points and
						// its page are taken into account.
						if (CanConnectElements(connector, connectionPointsOut[i] as ConnectionPoint, connectionPointsIn[j] as ConnectionPoint))
						{ return true; }
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Indicates whether a routung connector can be connected to two connection points
		/// </summary>
		/// <param name="connectionPointOut">Conenction point of the source element</param>
		/// <param name="connectionPointIn">Connection point of the target element</param>
		/// <param name="plugPointOut">Output plug point of the routing connection</param>
		/// <param name="plugPointIn">Input plug point of the routing connection</param>
		/// <returns>True if two plug points of the routing connector can be attached to the two connection points, false otherwise</returns>
		public static bool CanConnectElements(ConnectionPoint connectionPointOut, PlugPoint plugPointOut, ConnectionPoint connectionPointIn, PlugPoint plugPointIn)
		{
			// Check indoming geometry
			if (connectionPointOut == null)
			{ throw new ArgumentNullException("connectionPointOut"); }

			if (connectionPointOut.Owner == null)
			{ throw new ArgumentException("Connection point owner must represent valid diagram element", "connectionPointOut"); }

			if (plugPointOut == null)
			{ throw new ArgumentNullException("plugPointOut"); }

			if (plugPointOut.Owner == null)
			{ throw new ArgumentException("Plug point owner must represent valid diagram element", "plugPointOut"); }

			if (connectionPointIn == null)
			{ throw new ArgumentNullException("connectionPointIn"); }

			if (connectionPointIn.Owner == null)
			{ throw new ArgumentException("Connection point owner must represent valid diagram element", "connectionPointIn"); }

			if (plugPointIn == null)
			{ throw new ArgumentNullException("plugPointIn"); }

			if (plugPointIn.Owner == null)
			{ throw new ArgumentException("Plug point owner must represent valid diagram element", "plugPointIn"); }

			// Connections may only occure on the element belonging to the same page
			if (connectionPointOut.Owner.Page != connectionPointIn.Owner.Page)
			{ return false; }

			// Prevent looping elements connectors back onto themselves
			if (connectionPointIn == connectionPointOut)
			{ return false; }

			// The two plug points must differ, as must the two connection points.
			if (plugPointIn == plugPointOut)
			{ return false; }

			if ((connectionPointOut.Type & ConnectionPointType.Output) == 0)
			{ return false; }

			if ((connectionPointIn.Type & ConnectionPointType.Input) == 0)
			{ return false; }

			// Check containers
			if (!connectionPointOut.Owner.CanGlue(plugPointOut, connectionPointOut))
			{ return false; }

			// Gluing is judged for the specific plug point on each side.
			if (!connectionPointIn.Owner.CanGlue(plugPointIn, connectionPointIn))
			{ return false; }

			return true;
		}
		#endregion
		#region Element Conversion
		/// <summary>
		/// Indicates whether it is possible to decompose a shape into individual primitive elements
		/// </summary>
		/// <param name="shape">Shape to decompose</param>
		/// <returns>True if the decomposition is possible, false otherwise</returns>
		public static bool CanDecomposeElement(Shape shape)
		{
			// Check pre-conditions
			if (shape == null)
			{ return false; }

			if (shape.Page == null)
			{ return false; }

			if (!shape.CanDecompose())
			{ return false; }

			return true;
		}
		#endregion

		#region Element Management
		/// <summary>
		/// Indicates whether it is possible to flip the given collection of elements
		/// </summary>
		/// <param name="elements">Element collection to check for the flipping the elements</param>
		/// <param name="flip">Element flip type</param>
		/// <returns>True if the elements can be flipped, false otherwise</returns>
		public static bool CanFlipElements(SimpleElementCollection elements, ElementFlip flip)
		{
			// Check all the elements
			if (elements == null)
			{ return false; }

			if (elements.Count < 1)
			{ return false; }

			Page page = elements[0].Page;
			if (page == null)
			{ return false; }

			// Check all the elements element
			foreach (Element element in elements)
			{
				if (element.Page != page)
				{ return false; }

				switch (flip)
				{
					case ElementFlip.FlipX:
						if (!element.CanFlipX()) { return false; }
						break;
					case ElementFlip.FlipY:
						if (!element.CanFlipY()) { return false; }
						break;
					case ElementFlip.FlipXY:
						if (!element.CanFlipXY()) { return false; }
						break;
				}
			}

			return true;
		}
		#endregion

		#region Element Grouping & Nesting

		/// <summary>
		/// Indicates whether it is possible to group the group of the provided elements within one group
		/// </summary>
		/// <param name="elements">Collection of elements to group into the group</param>
		/// <returns>True if the elements can be grouped, false otherwise</returns>
		public static bool CanGroupElements(SimpleElementCollection elements)
		{
			// Check all the elements
			if (elements == null)
			{ return false; }

			if (elements.Count < 1)
			{ return false; }

			Page page = elements[0].Page;
			if (page == null)
			{ return false; }

			IElementContainer container = elements[0].Container;

			// Check all the elements element
			foreach (Element element in elements)
			{
				if (element.Page != page)
				{ return false; }

				if (element.Container != container)
				{ return false; }

				// Every element must share the first element's page and container.
				if (!element.CanAddToGroup())
				{ return false; }
			}

			return true;
		}

		/// <summary>
		/// Indicates whether it is possible to move the given collection of elements
		/// </summary>
		/// <param name="elements">Element collection to check for the moving the elements</param>
		/// <param name="move">Element move type</param>
		/// <returns>True if the elements can be moved, false otherwise</returns>
		public static bool CanMoveElements(SimpleElementCollection elements, ElementMove move)
		{
			// Check all the elements
			if (elements == null)
			{ return false; }

			if (elements.Count < 1)
			{ return false; }

			Page page = elements[0].Page;
			if (page == null)
			{ return false; }

			// Check all the elements element
			foreach (Element element in elements)
			{
				if (element.Page != page)
				{ return false; }

				switch (move)
				{
					case ElementMove.MoveX :
						if (!element.CanMoveX()) { return false; }
						break;
					case ElementMove.MoveY :
						if (!element.CanMoveY()) { return false; }
						break;
					case ElementMove.MoveXY :
						if (!element.CanMoveXY()) { return false; }
						break;
				}
			}

			return true;
		}
		#endregion

		#region Element Normalization
		/// <summary>
		/// Indicates whether it is possble to Normalize the given collection of elements
		/// </summary>
		/// <param name="elements">Collection of elements to normalize</param>
		/// <returns>True if elements can be normalized, false otherwise</returns>
		public static bool CanNormalizeElements(SimpleElementCollection elements)
		{
			// Check the incommig parameters
			if (elements == null)
			{ return false; }

			// Each element is tested alone as a one-element collection, so the elements may sit in
			// different containers.
			if (elements.Count < 1)
			{ return false; }

			// Check all the elements element
			foreach (Element element in elements)
			{
				// Combine element before testing for normalization to make sure that all elements
				// that consist of more than one element can be derived
				if (!CanCombineElements(new SimpleElementCollection(element)))
				{ return false; }
			}

			return true;
		}
		#endregion

		#region Element Grouping & Nesting
		/// <summary>
		/// Indicates whether it is possible to remove an element from the group
		/// </summary>
		/// <param name="element">The element to remove from the group.</param>
		/// <returns>True if the element can be removed from a group, false otherwise</returns>
		public static bool CanRemoveElementFromGroup(Element element)
		{
			// Check all the elements
			if (element == null)
			{ return false; }

			if (element.Page == null)
			{ return false; }

			// Only a direct Group container counts.
			if (!(element.Container is Group))
			{ return false; }

			// Check individual element
			if (!element.CanRemoveFromGroup())
			{ return false; }

			return true;
		}
		#endregion

		#region Element Resizing
		/// <summary>
		/// Indicates whether it is possible to resizing the given collection of elements
		/// </summary>
		/// <param name="elements">Element collection to check for the resizing the elements</param>
		/// <param name="size">Element size type</param>
		/// <returns>True if the elements can be resized, false otherwise</returns>
		public static bool CanResizeElements(SimpleElementCollection elements, ElementSize size)
		{
			// Check all the elements
			if (elements == null)
			{ return false; }

			if (elements.Count < 1)
			{ return false; }

			Page page = elements[0].Page;
			if (page == null)
			{ return false; }

			// Check all the elements element
			foreach (Element element in elements)
			{
				if (element.Page != page)
				{ return false; }

				// CanChangeAspectRatio is required for every size mode, including the single-axis
				// ones.
				if (!element.CanChangeAspectRatio())
				{ return false; }

				switch (size)
				{
					case ElementSize.SizeX :
						if (!element.CanScaleX()) { return false; }
						break;
					case ElementSize.SizeY :
						if (!element.CanScaleY()) { return false; }
						break;
					case ElementSize.SizeXY :
						if (!element.CanScaleXY()) { return false; }
						break;
				}
			}

			return true;
		}
		#endregion

		#region Element Rotation
		/// <summary>
		/// Indicates whether it is possible to rotate the given collection of elements
		/// </summary>
		/// <param name="elements">Element collection to check for the rotating the elements</param>
		/// <returns>True if the elements can be rotated, false otherwise</returns>
		public static bool CanRotateElements(SimpleElementCollection elements)
		{
			// Check all the elements
			if (elements == null)
			{ return false; }

			if (elements.Count < 1)
			{ return false; }

			Page page = elements[0].Page;
			if (page == null)
			{ return false; }

			// Check all the elements element
			foreach (Element element in elements)
			{
				if (element.Page != page)
				{ return false; }

				if (!element.CanRotate())
				{ return false; }
			}

			return true;
		}
		#endregion

		#region Elemeny Ungroup
		/// <summary>
		/// Indicates whether it is possible to ungroup a the group element
		/// </summary>
		/// <param name="group">Group element to ungroup</param>
		/// <returns>True if the element can be ungrouped, false otherwise</returns>
		public static bool CanUngroupElement(Group group)
		{
			// Check all the elements
			if (group == null)
			{ return false; }

			if (group.Page == null)
			{ return false; }

			// Check individual element
			if (!group.CanUngroup())
			{ return false; }

			return true;
		}
		#endregion

		#region Element Combination
		/// <summary>
		/// Combines the given collection of elements into a flat shape
		/// </summary>
		/// <param name="elements">Collection of elements to combine</param>
		public static Shape CombineElements(SimpleElementCollection elements)
		{
			// Check pre-conditions
			if (!CanCombineElements(elements))
			{ throw new Exception("Cannot combine the elements"); }

			// Get the diagram page to which the elements belong
			Page page = elements[0].Page;
			// CanCombineElements checks no page, but page.DiagramHostInstanceId is read below, so
			// the elements must be on a page.
			IElementContainer container = elements[0].Container;

			// Create the combination shape
			Shape shape = new Shape();

			// Initialize atomic recording action of an undoable event
			ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
				"Combine Elements",
				"Combine the selected elements in to a combine element");

			bool success = true;
			try
			{
				// Clear element selections in the page
				PageFunctionality.ClearElementSelections(page);

				// Sort elements in the Z-order that they go
				elements = PageFunctionality.SortElementsByZOrder(page, elements);

				// Remove the final element from the group
				bool containerAllowsEmpty = container.AllowEmpty;
				// AllowEmpty is raised so the container does not dissolve while all its children
				// are moved to the page. The dissolve checks in this class act only when
				// AllowEmpty is false. The earlier value is put back once the shape is in place.
				container.AllowEmpty = true;

				// Temporarily reparent all the elements to the page to make sure that they all get properly rendered 
				// when building a new shape.
				foreach (Element element in elements)
				{ element.Container = page; }

				// Combine the elements in to a new shape object
				shape.Combine(elements, true);

				// Add the element to the group
				PageFunctionality.AddElementToPage(page, shape, 0);

				// Place a new element into a group at the appropriate Z-order
				shape.Container = container;

				// Readd the group to the document if necessary
				container.AllowEmpty = containerAllowsEmpty;
				// With AllowEmpty restored, a Group left holding only the new shape is dissolved.
				// This is the same rule AddElementToContainer applies, with the same exceptions
				// for bulk updates and delayed events.
				if (container.DissolveWhenEmpty && !container.AllowEmpty &&
					container is Group && container.Elements.Count == 1 &&
					!container.BulkUpdate && !container.Elements.IsCollectionChangedEventDelayed)
				{ container.Dissolve(); }

				// Select the combination shape
				PageFunctionality.SelectElements(new SimpleElementCollection(shape));
			}
			catch
			{
				// The flag lets the finally block report failure before the exception propagates.
				success = false;
				throw;
			}
			finally
			{
				// Finalize a recording atomic action of an undoable event
				ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, !success);
			}

			return shape;
		}
		#endregion

		#region Element Connection
		/// <summary>
		/// Connects the two connection points using a connector
		/// </summary>
		/// <param name="connector">Connector element</param>
		/// <param name="connectionPointOut">Outgoing connection point from the source element</param>
		/// <param name="connectionPointIn">Incomming connection point from the target element</param>
		/// <returns>True if the connection path has been established, false otherwise</returns>
		public static bool ConnectElements(IConnector connector, ConnectionPoint connectionPointOut, ConnectionPoint connectionPointIn)
		{
			// Check pre-conditions
			if (!CanConnectElements(connector, connectionPointOut, connectionPointIn))
			{ return false; }

			// Obtain page on which to place the elements
			Page page = connectionPointIn.Owner.Page;

			// Initialize atomic recording action of an undoable event
			ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId, "Establish connection",
				"Establish connection between two connection points");

			// Detect whether the error has occured
			bool success = true;

			// Try to make a connection
			try
			{
				// Make the element to be placed on the page if it is on any
				bool elementPlacedOnPage = false;
				Element connectionElement = connector.Element;
				// A connector that is on no page is put on the target's page for the connection.
				// elementPlacedOnPage records that this call placed it, so only then is it taken
				// off again after a failure.
				if (connectionElement.Page == null && connectionPointIn.Owner.Page != null)
				{
					connectionElement.Container = connectionPointIn.Owner.Page;
					elementPlacedOnPage = connectionElement.Page != null;

					// If setting Container did not put the connector on the target's page, nothing
					// is glued and the method returns false.
					success = connectionElement.Page == connectionPointIn.Owner.Page;
				}

				// Establish connection in case everything is proper
				if (success)
				{
					// Gluing runs between SizePositionChanging and SizePositionChanged, with
					// UpdatingConnectedPlugPointsPosition set. The finally block below raises the
					// changed event and clears the flag on every path.
					connectionElement.UpdatingConnectedPlugPointsPosition = true;
					connectionElement.RaiseSizePositionChangingEvent();

					// Obtain plug points
					PlugPoint startPlugPoint = connector.GetPlugPoint(PlugPointType.Start);
					PlugPoint endPlugPoint = connector.GetPlugPoint(PlugPointType.End);

					// Obtain connection points 
					ConnectionPoint connectedPointOut = startPlugPoint.ConnectedTo;
					// The current connections are kept so that a failed or throwing attempt can
					// put them back.
					ConnectionPoint connectedPointIn = endPlugPoint.ConnectedTo;

					// Complete the connection
					try
					{
						// Establish association
						if (connectedPointOut != connectionPointOut)
						{ startPlugPoint.ConnectedTo = null; }
						// A plug point already attached to the requested point keeps its
						// connection. One attached elsewhere is released before gluing.
						if (connectedPointIn != connectionPointIn)
						{ endPlugPoint.ConnectedTo = null; }

						// The target side is glued only after the source side has succeeded.
						if (!connectionPointOut.Owner.Glue(startPlugPoint, connectionPointOut))
						{ success = false; }
						else if (!connectionPointIn.Owner.Glue(endPlugPoint, connectionPointIn))
						{ success = false; }
					}
					catch
					{
						success = false;
						throw;
					}
					finally
					{
						// Restore the original data in worst case scenario
						if (!success)
						{
							// Both plug points are restored, even if the source side had been
							// glued successfully.
							startPlugPoint.ConnectedTo = connectedPointOut;
							endPlugPoint.ConnectedTo = connectedPointIn;
						}

						connectionElement.RaiseSizePositionChangedEvent();
						connectionElement.UpdatingConnectedPlugPointsPosition = false;
					}
				}
				if (!success & elementPlacedOnPage)
				{ connectionElement.Container = null; }
			}
			catch
			{
				// Setting the flag before rethrowing makes the finally block report failure to
				// RaiseEndAtomicActionEvent.
				success = false;
				throw;
			}
			finally
			{
				// Finalize a recording atomic action of an undoable event
				ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, !success);
			}

			return success;
		}

		/// <summary>
		/// Connects the two element operation using a connector
		/// </summary>
		/// <param name="connector">Connector element</param>
		/// <param name="elementOut">Source element</param>
		/// <param name="elementIn">Target element</param>
		/// <returns>True if the connection has been established, false otherwise</returns>
		public static bool ConnectElements(IConnector connector, Element elementOut, Element elementIn)
		{
			// Check incomming data
			if (connector == null)
			{ throw new ArgumentNullException("connector"); }

			if (elementOut == null)
			{ throw new ArgumentNullException("elementOut"); }

			if (elementIn == null)
			{ throw new ArgumentNullException("elementIn"); }

			// Connections may only occure on the element belonging to the same page
			if (elementOut.Page != elementIn.Page)
			{ throw new NotSupportedException("Connection between the elements that belong to different pages cannot be established"); }

			// If the connector belongs to a page, it can only connect to the elements that belong to the same page
			Element connectorEl = connector.Element;
			// Unlike CanConnectElements, mismatched pages throw NotSupportedException here. A
			// connector on no page is accepted.
			if (connectorEl.Page != null && connectorEl.Page != elementIn.Page)
			{ throw new NotSupportedException("Connector and elements that are getting connected must reside on the same page"); }

			// To be only filled when connection is found
			ConnectionPoint cpOut = null;
			ConnectionPoint cpIn = null;

			// Obtain plug points
			PlugPoint startPlugPoint = connector.GetPlugPoint(PlugPointType.Start);
			// The plug points are passed so that only connection points able to take them are
			// considered. False is returned when no pair qualifies.
			PlugPoint endPlugPoint = connector.GetPlugPoint(PlugPointType.End);

			// Loop through all connection points to find the one with minum 
			// distance between out point and one of the in points.
			GetClosestConnectionPoints(elementOut, elementIn, startPlugPoint, endPlugPoint, out cpOut, out cpIn);

			// Check whether the points found 
			if (cpOut != null && cpIn != null)
			{ return ConnectElements(connector, cpOut, cpIn); }

			// Return error result
			return false;
		}
		#endregion
		#region Element Conversion
		/// <summary>
		/// Converts an element into a shape
		/// </summary>
		/// <param name="element">Source element to convert to a shape(s)</param>
		/// <param name="replaceOriginalElement">Whether the source element needs to be replaced with a new shape</param>
		public static Shape ConvertToShape(Element element, bool replaceOriginalElement)
		{
			// Check pre-conditions
			if (element == null)
			{ throw new ArgumentNullException("element"); }

			// Get the diagram page to which the elements belong
			Page page = element.Page;

			// The element must have a container, and with replaceOriginalElement also a page,
			// since both are dereferenced without a check.
			IElementContainer container = element.Container;

			// Save allow empty state
			bool containerAllowsEmpty = container.AllowEmpty;

			// Decompose the elements
			if (replaceOriginalElement)
			{
				// Initialize atomic recording action of an undoable event
				ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
					"Convert to shape",
					"Convert element to shape");

				// With replaceOriginalElement, AllowEmpty stays raised until ReplaceElement is
				// done. This keeps the container out of the dissolve rules in this class during
				// the swap.
				container.AllowEmpty = true;
			}

			Shape shape = null;
			bool miscRecording = false;
			// Recording is off for the temporary attach, the transform clearing and the Combine
			// below. It is turned back on before CopyInternalData and ReplaceElement, so the
			// replacement itself is recorded. miscRecording ensures recording is re-enabled
			// exactly once, either here or in the finally block.
			if (page != null && page.Document != null)
			{
				page.Document.RecordingActions = false;
				miscRecording = true;
			}

			try
			{
				// Create a new shape element that contains the current geometric data
				shape = new Shape();
				// The shape is attached to the element's container only while Combine runs, and is
				// detached right after it.
				shape.Container = container;

				// Save the current transformation matrix queue
				ITransformOperation[] operations = new ITransformOperation[element.TransformQueue.Count];
				// The transform queue is copied, cleared and re-enqueued in the same order.
				// Combine therefore reads the element's geometry without its transforms, and the
				// element ends up with its queue as before.
				element.TransformQueue.CopyTo(operations, 0);
				element.ClearTransforms();

				// Combine element geometry into a shape while preserving z-order
				shape.Combine(new SimpleElementCollection(element), false);

				// Restore the matrix queue
				foreach (ITransformOperation operation in operations)
				{ element.TransformQueue.Enqueue(operation); }

				// Return shape there
				shape.Container = null;

				if (miscRecording)
				{
					page.Document.RecordingActions = true;
					miscRecording = false;
				}

				// Preserve element's original settings
				Element.CopyInternalData(element, shape);

				// Zero accumulated text if need to
				if (element is ElementArtisticText || element is ElementParagraphText)
				{ shape.Text = string.Empty; }

				// Finalize the operation
				if (replaceOriginalElement && page != null)
				{
					// Add the shape to the page using the same index as the original element
					ReplaceElement(element, shape);

					// Restore container setting
					container.AllowEmpty = containerAllowsEmpty;
				}
			}
			catch
			{
				// Clearing shape makes the finally block report failure.
				shape = null;
				throw;
			}
			finally
			{
				if (miscRecording)
				{
					page.Document.RecordingActions = true;
					miscRecording = false;
				}

				// The atomic action is opened only with replaceOriginalElement, so it is closed
				// under the same condition. A null shape reports failure.
				if (replaceOriginalElement)
				{
					// Finalize a recording atomic action of an undoable event
					ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, shape == null);
				}
			}

			// Return the sole shape
			return shape;
		}

		/// <summary>
		/// Converts an element into a new template instance type
		/// </summary>
		/// <param name="elements">Element to convert to a template instance type</param>
		/// <param name="replaceOriginalElements">Indicates whether the the original elements need to be removed from the page</param>
		/// <returns></returns>
		public static Element ConvertToTemplateInstanceType(SimpleElementCollection elements, bool replaceOriginalElements)
		{
			// Check preconditions
			if (elements == null)
			{ throw new ArgumentNullException("elements"); }

			if (elements.Count == 0)
			{ throw new ArgumentException("Specified collection of elements must have at least one item", "elements"); }

			// Bail out if this is not an interactive session (would do as much as possible but not actually bring up a dialog box)
			if (!Environment.UserInteractive)
			{ return null; }

			// Get the application interface
			IDiagramHost application = elements[0].Application;
			// This check and the ones around it return null before any undoable action is opened,
			// so nothing needs closing.
			if (application == null)
			{ return null; }

			// Get to the library database for the application
			LibraryDatabase libraryDatabase = application.LibraryDatabase;
			if (libraryDatabase == null)
			{ return null; }

			// Get the diagram page to which the elements belong
			Page page = elements[0].Page;

			// Calculate the insertion point, find out whether the elements are on a page and or within a common parent
			IElementContainer elementContainer = null;
			// elementContainer becomes the first element's container, and falls back to the page
			// as soon as one element sits elsewhere; once it is the page it stays so. Example: two
			// elements in one group keep that group, while elements in two groups give the page.
			// The world-space union of their bounds gives the paste point at its center.
			Rectangle2D accumulatedSelectionRectangleWC = Rectangle2D.Empty;

			// Figure out the system rectangle of all the elements
			foreach (Element element in elements)
			{
				// Verify that the elements are all on the same page
				if (page != element.Page)
				{ throw new Exception("All source elements must be on the same page"); }

				// Convert to world coords
				accumulatedSelectionRectangleWC.Union(CoordinateConverter.ContainerToWorld(element, element.Bounds).Bounds);

				// Check for element containment
				if (elementContainer != page)
				{
					// Save the properties of the first element
					if (elementContainer == null)
					{ elementContainer = element.Container; }
					// Determine whether the elements are in the same parent
					else if (elementContainer != element.Container)
					{ elementContainer = page; }
				}
			}

			// Initialize atomic recording action of an undoable event
			ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
				"Convert to new type",
				"Convert element selection to template instance type");

			// Create the template instance
			Element newInstance = null;
			try
			{
				// Copy the elements into a template object
				ElementClipping elementClipping = new ElementClipping();
				elementClipping.CopyElements(elements);
				Template selectionTemplate = new Template(elementClipping);

				// Launch a template instance editor
				TemplateInstanceTypeEditor editor = new TemplateInstanceTypeEditor(libraryDatabase, selectionTemplate, true);
				// Cancelling disposes the template, and the method returns null, which closes the
				// atomic action as failed.
				if (editor.ShowDialog() == DialogResult.OK)
				{
					// Apply the selected instance type
					TemplateInstanceType instanceType = editor.SelectedInstanceType;
					// When the editor returns no type, the template keeps the InstanceType it
					// already has.
					if (instanceType != null)
					{ selectionTemplate.InstanceType = new TemplateInstanceTypeDescriptor(instanceType.Owner.AssemblyName, instanceType.InstanceType, instanceType.TypeName); }

					// Disable undo recording while inserting the new element type
					bool documentRecording = false;
					if (page != null && page.Document != null)
					{
						// Recording is off while the template is pasted and the pasted instance is
						// taken off the page again, so only the replacement is recorded.
						page.Document.RecordingActions = false;
						documentRecording = true;
					}

					try
					{
						ArrayList pasteResult = selectionTemplate.PasteToPage(page, accumulatedSelectionRectangleWC.Center);
						// Only the first pasted item is used as the new instance.
						if (pasteResult != null)
						{
							// Take the pasted element as the new instance
							newInstance = pasteResult[0] as Element;

							// Remove the instance from the page
							newInstance.Container = null;

							// Reenable document recording
							if (documentRecording)
							{
								// The early return below still runs both finally blocks. The
								// template is disposed, and the action closes as successful
								// because newInstance is set.
								page.Document.RecordingActions = true;
								documentRecording = false;
							}

							// Replace the instances, only if necessary
							if (!replaceOriginalElements)
							{ return newInstance; }

							// Check for the number of elements to merge
							if (elements.Count == 1)
							{ ReplaceElement(elements[0], newInstance); }
							else
							{ ReplaceElements(elements, newInstance, elementContainer); }
						}
					}
					catch (Exception e)
					{
						// Report the error
						if (Environment.UserInteractive)
						{ MessageBox.Show("Unable to convert to new type:\n" + e.Message, "DorneNor Diagram.NET", MessageBoxButtons.OK, MessageBoxIcon.Error); }

						// The exception is swallowed after the message. Clearing newInstance makes
						// the method return null and closes the atomic action as failed.
						newInstance = null;
					}
					finally
					{
						// Clean up
						selectionTemplate.Dispose();

						// Reenable document recording
						if (documentRecording)
						{ page.Document.RecordingActions = true; }
					}
				}
				else
				{ selectionTemplate.Dispose(); }
			}
			finally
			{
				// Finalize a recording atomic action of an undoable event
				ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, newInstance == null);
			}

			return newInstance;
		}

		/// <summary>
		/// Converts an element into a new template instance type
		/// </summary>
		/// <param name="elements">Element to convert to a template instance type</param>
		/// <param name="instanceTypeDescriptor">Descriptor of the template instance</param>
		/// <param name="replaceOriginalElements">Indicates whether the the original elements need to be removed from the page</param>
		/// <returns></returns>
		public static Element ConvertToTemplateInstanceType(SimpleElementCollection elements, TemplateInstanceTypeDescriptor instanceTypeDescriptor, bool replaceOriginalElements)
		{
			// Check preconditions
			if (elements == null)
			{ throw new ArgumentNullException("elements"); }

			if (elements.Count == 0)
			{ throw new ArgumentException("Specified collection of elements must have at least one item", "elements"); }

			if (instanceTypeDescriptor == null)
			{ throw new ArgumentNullException("instanceTypeDescriptor"); }

			// Get the diagram page to which the elements belong
			Page page = elements[0].Page;

			// Calculate the insertion point, find out whether the elements are on a page and or within a common parent
			IElementContainer elementContainer = null;
			Rectangle2D accumulatedSelectionRectangleWC = Rectangle2D.Empty;

			// Figure out the system rectangle of all the elements
			foreach (Element element in elements)
			{
				// Verify that the elements are all on the same page
				if (page != element.Page)
				{ throw new Exception("All source elements must be on the same page"); }

				// Convert to world coords
				accumulatedSelectionRectangleWC.Union(CoordinateConverter.ContainerToWorld(element, element.Bounds).Bounds);

				// Check for element containment
				if (elementContainer != page)
				{
					// Save the properties of the first element
					if (elementContainer == null)
					{ elementContainer = element.Container; }
					// Determine whether the elements are in the same parent
					else if (elementContainer != element.Container)
					{ elementContainer = page; }
				}
			}

			// Initialize atomic recording action of an undoable event
			ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
				"Convert to new type",
				"Convert element selection to template instance type");

			// Create the template instance
			Element newInstance = null;
			try
			{
				// Copy the elements into a template object
				ElementClipping elementClipping = new ElementClipping();
				elementClipping.CopyElements(elements);
				Template selectionTemplate = new Template(elementClipping);
				// The descriptor is set directly, so this overload never opens a dialog. A message
				// box is shown only in an interactive session.
				selectionTemplate.InstanceType = instanceTypeDescriptor;

				// Disable undo recording while inserting the new element type
				bool documentRecording = false;
				if (page != null && page.Document != null)
				{
					page.Document.RecordingActions = false;
					documentRecording = true;
				}

				try
				{
					ArrayList pasteResult = selectionTemplate.PasteToPage(page, accumulatedSelectionRectangleWC.Center);
					if (pasteResult != null)
					{
						// Take the pasted element as the new instance
						newInstance = pasteResult[0] as Element;

						// Remove the instance from the page
						newInstance.Container = null;

						// Reenable document recording
						if (documentRecording)
						{
							page.Document.RecordingActions = true;
							documentRecording = false;
						}

						// Replace the instances, only if necessary
						if (!replaceOriginalElements)
						{ return newInstance; }

						// Check for the number of elements to merge
						if (elements.Count == 1)
						{ ReplaceElement(elements[0], newInstance); }
						else
						{ ReplaceElements(elements, newInstance, elementContainer); }
					}
				}
				catch (Exception e)
				{
					// Report the error
					if (Environment.UserInteractive)
					{ MessageBox.Show("Unable to convert to new type:\n" + e.Message, "DorneNor", MessageBoxButtons.OK, MessageBoxIcon.Error); }

					// As in the dialog overload, the error is swallowed and the action closes as
					// failed.
					newInstance = null;
				}
				finally
				{
					// Clean up
					selectionTemplate.Dispose();

					// Reenable document recording
					if (documentRecording)
					{ page.Document.RecordingActions = true; }
				}
			}
			finally
			{
				// Finalize a recording atomic action of an undoable event
				ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, newInstance == null);
			}

			return newInstance;
		}

		/// <summary>
		/// Converts an element into a new template instance type
		/// </summary>
		///<param name="elements">Element to convert to a template instance type</param>
		///<param name="templateInstanceType">Template instance type</param>
		///<param name="replaceOriginalElements">Indicates whether the the original elements need to be removed from the page</param>
		public static Element ConvertToTemplateInstanceType(SimpleElementCollection elements, Type templateInstanceType, bool replaceOriginalElements)
		{
			// Check preconditions
			if (templateInstanceType == null)
			{ throw new ArgumentNullException("templateInstanceType"); }

			// The descriptor is built from the assembly's simple name, the full type name and the
			// short type name, in the order the dialog overload uses. A null collection is
			// reported by the overload called next.
			TemplateInstanceTypeDescriptor instatceTypeDescriptor = new TemplateInstanceTypeDescriptor(templateInstanceType.Assembly.GetName().Name, templateInstanceType.FullName, templateInstanceType.Name);
			return ConvertToTemplateInstanceType(elements, instatceTypeDescriptor, replaceOriginalElements);
		}
		#endregion

		#region Element Conversion
		/// <summary>
		/// Decomposes a shape into the original individual primitive elements
		/// </summary>
		/// <param name="shape">Shape to decompose</param>
		public static SimpleElementCollection DecomposeElement(Shape shape)
		{
			// Check pre-conditions
			if (!CanDecomposeElement(shape))
			{ throw new Exception("Cannot decompose shape"); }

			// Get the diagram page to which the elements belong
			Page page = shape.Page;

			// Initialize atomic recording action of an undoable event
			ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
				"Decompose Element",
				"Decompose the selected element into primitive elements");

			// Create a collection to hold the info
			SimpleElementCollection elements = null;

			IElementContainer container = shape.Container;
			// The container stays in an update across Decompose and is released in the finally
			// block even if it throws. The decomposed elements are selected only on success.
			container.BeginUpdate(true, false, true);

			bool success = true;
			try
			{
				// Clear element selections in the page
				PageFunctionality.ClearElementSelections(page);

				// Decompose the shape elements
				elements = shape.Decompose(true);
			}
			catch
			{
				success = false;
				throw;
			}
			finally
			{
				// End updating the page
				container.EndUpdate(true, false, true);

				// Ensure the decomposed elements are selected
				if (success)
				{ PageFunctionality.SelectElements(elements); }

				// Finalize a recording atomic action of an undoable event
				ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, !success);
			}

			return elements;
		}
		#endregion

		#region Element Rendering
		/// <summary>
		/// Draws the elements using the provided rendering engine
		/// </summary>
		/// <param name="engine">Rendering engine providing necessary graphics primitives</param>
		/// <param name="elements">Elements to draw</param>
		public static void DrawElements(IRenderEngine engine, SimpleElementCollection elements)
		{
			// Check preconditions
			if (elements == null)
			{ throw new ArgumentNullException("elements"); }

			// An empty collection returns before the page is read, so no lock is taken.
			if (elements.Count == 0)
			{ return; }

			// Get the page of the first element in the collection
			Page page = elements[0].Page;
			if (page == null)
			{ throw new Exception("DrawElements method cannot be called on elements that are not on a diagramming page."); }

            // The filter and every Render call run under page.SyncObject.
            lock (page.SyncObject)
            {
                // Obtain graphics
                IRenderGraphics modifiedGraphics = engine.Graphics;

                // Filter Rendering
                if (FilterElementRendering != null)
                { FilterElementRendering(engine, page, elements); }

                // Allow elements to render their background effects
                for (int i = elements.Count - 1; i >= 0; i--)
                {
                    // Elements are drawn from the last index to the first, so index 0, the front
                    // of the z-order, is painted last and ends on top. Count is read after
                    // FilterElementRendering has run, so the collection is drawn as the filter
                    // leaves it.
                    IxdaLio.DrariRix.Element element = elements[i];

                    // If the full rendering is requested.
                    if (!engine.RenderSelectionAttributes)
                    {
                        // Check if the element need a shadow to be rendered and perform rendering
                        if (!modifiedGraphics.ShadowOffset.IsEmpty && element.NeedRenderShadow)
                        {
                            // A shadow costs a second full Render: the first pass runs with
                            // RenderShadow set, then the normal pass is drawn over it. Selection
                            // rendering never draws shadows.
                            modifiedGraphics.RenderShadow = true;
                            element.Render(engine);
                            modifiedGraphics.RenderShadow = false;
                            element.Render(engine);
                        }
                        else
                        { element.Render(engine); }
                    }
                    // Otherwise, for selection rendering, just render the element
                    else
                    { element.Render(engine); }
                }
            }
		}
		#endregion

		#region Element Organization
		/// <summary>
		/// Flips the given collection of elements
		/// </summary>
		/// <param name="elements">Consecutive collection of elements to flip</param>
		/// <param name="flip">Element flip type</param>
		public static void FlipElements(SimpleElementCollection elements, ElementFlip flip)
		{
			// Check pre-conditions
			if (!CanFlipElements(elements, flip))
			{ throw new Exception("Cannot flip the elements"); }

			// Get the diagram page to which the elements belong
			Page page = elements[0].Page;
			if (page != null)
			{
				// Prepare the name extension for the flip
				string flipName = " Unknown";
				switch (flip)
				{
					case ElementFlip.FlipX:
						flipName = " Horizontally";
						break;
					case ElementFlip.FlipY:
						flipName = " Vertically";
						break;
					case ElementFlip.FlipXY:
						flipName = " Both";
						break;
				}

				// Initialize atomic recording action of an undoable event
				ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
					"Flip Element" + (elements.Count > 1 ? "s" : "") + flipName,
					"Flip the element" + (elements.Count > 1 ? "s" : "") + flipName.ToLower() + " on the page");
			}

			// Move all the elements
			foreach (Element element in elements)
			{
				switch (flip)
				{
					case ElementFlip.FlipX :
						element.FlipX();
						break;
					case ElementFlip.FlipY :
						element.FlipY();
						break;
					case ElementFlip.FlipXY :
						element.FlipXY();
						break;
				}
			}

			// Finalize a recording atomic action of an undoable event
			if (page != null)
			{ ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false); }
		}
		#endregion

		#region Connection Point  Management

		/// <summary>
		/// Retrieves the closest internal connection point
		/// </summary>
		/// <param name="element">Element to retrieve connection point from</param>
		/// <param name="connectionPointType">Type of the connection point to retrieve</param>
		/// <param name="positionType">Position segment to retrieve the point from</param>
		/// <returns>Closest connection point</returns>
		public static ConnectionPoint GetClosestConnectionPoint(Element element, ConnectionPointType connectionPointType, ElementPointPositionType positionType)
		{ return GetClosestConnectionPoint(element, connectionPointType, positionType, null); }

		/// <summary>
		/// Retrieves the closest internal connection point
		/// </summary>
		/// <param name="element">Element to retrieve connection point from</param>
		/// <param name="connectionPointType">Type of the connection point to retrieve</param>
		/// <param name="location">Location for the closest connection point to be established at</param>
		/// <returns>Closest connection point</returns>
		public static ConnectionPoint GetClosestConnectionPoint(Element element, ConnectionPointType connectionPointType, Point2D location)
		{ return GetClosestConnectionPoint(element, connectionPointType, location, null); }

		/// <summary>
		/// Retrieves the closest internal connection point for the plug point
		/// </summary>
		/// <param name="element">Element to retrieve connection point from</param>
		/// <param name="connectionPointType">Type of the connection point to retrieve</param>
		/// <param name="positionType">Position segment to retrieve the point from</param>
		/// <param name="plugPoint">Plug point to find compatible connection point for</param>
		/// <returns>Closest connection point</returns>
		public static ConnectionPoint GetClosestConnectionPoint(Element element, ConnectionPointType connectionPointType, ElementPointPositionType positionType, PlugPoint plugPoint)
		{
			// Check incomming parameters
			if (element == null)
			{ throw new ArgumentNullException("element"); }

			// Calculate position on the element
			Point2D location = ElementPoint.CalculateLocationBasedOnPosition(element, positionType);

			// Return the result
			return GetClosestConnectionPoint(element, connectionPointType, location, plugPoint);
		}

		/// <summary>
		/// Retrieves the closest internal connection point for the plug point
		/// </summary>
		/// <param name="element">Element to retrieve connection point from</param>
		/// <param name="connectionPointType">Type of the connection point to retrieve</param>
		/// <param name="location">Location for the closest connection point to be established at</param>
		/// <param name="plugPoint">Plug point to find compatible connection point for</param>
		/// <returns>Closest connection point</returns>
		public static ConnectionPoint GetClosestConnectionPoint(Element element, ConnectionPointType connectionPointType, Point2D location, PlugPoint plugPoint)
		{
			// Check incomming parameters
			if (element == null)
			{ throw new ArgumentNullException("element"); }

			// Dynamic points are skipped, and Type matches on any shared bit. Without a plug point
			// only CanGlue(point) is asked; with one, only CanGlue(plugPoint, point). The first
			// candidate is always taken and is replaced only by a strictly shorter distance, so
			// ties keep the earlier point. Null is returned when no point qualifies.
			MeasurementUnit dif = MeasurementUnit.MaxValue;
			ConnectionPoint closestConnectionPoint = null;
			foreach (ConnectionPoint connectionPoint in element.ConnectionPoints)
			{
				if (connectionPoint is DynamicConnectionPoint) { continue; }

				if ((connectionPoint.Type & connectionPointType) != 0)
				{
					// Check for the ability to glue both points
					if ((plugPoint != null) || (element.CanGlue(connectionPoint)))
					{
						if ((plugPoint == null) || (element.CanGlue(plugPoint, connectionPoint)))
						{
							// Calculate the distance
							MeasurementUnit locDif = new Line(location, connectionPoint.Location).Length;
							if ((closestConnectionPoint == null) || (locDif < dif))
							{
								closestConnectionPoint = connectionPoint;
								dif = locDif;
							}
						}
					}
				}
			}
			return closestConnectionPoint;
		}
		#endregion

		#region Element Connection
		/// <summary>
		/// Retrieves the closest connection points of the two elements when trying to connect them
		/// </summary>
		/// <param name="elementOut">Source element</param>
		/// <param name="elementIn">Target element</param>
		/// <param name="connectionPointOut">Resulting closest connection point on the source element</param>
		/// <param name="connectionPointIn">Resulting closest connection point on the target element</param>
		public static void GetClosestConnectionPoints(Element elementOut, Element elementIn,
			out ConnectionPoint connectionPointOut, out ConnectionPoint connectionPointIn)
		{ GetClosestConnectionPoints(elementOut, elementIn, null, null, out connectionPointOut, out connectionPointIn); }

		/// <summary>
		/// Retrieves the closest connection points of the two elements when trying to connect them
		/// </summary>
		/// <param name="elementOut">Source element</param>
		/// <param name="elementIn">Target element</param>
		/// <param name="plugPointOut">Outgoing plug point to glue at the closest location</param>
		/// <param name="plugPointIn">Incomming plug point to glue at the closest location</param>
		/// <param name="connectionPointOut">Resulting closest connection point on the source element</param>
		/// <param name="connectionPointIn">Resulting closest connection point on the target element</param>
		public static void GetClosestConnectionPoints(Element elementOut, Element elementIn, PlugPoint plugPointOut, PlugPoint plugPointIn, out ConnectionPoint connectionPointOut, out ConnectionPoint connectionPointIn)
		{
			// Check incomming geometry
			if (elementOut == null)
			{ throw new ArgumentNullException("elementOut"); }

			if (elementIn == null)
			{ throw new ArgumentNullException("connectionPointIn"); }

			// Connections may only occure on the element belonging to the same page
			if (elementOut.Page != elementIn.Page)
			{ throw new NotSupportedException("Connection between the elements that belong to different pages cannot be established"); }

			// Initialize out parameters
			connectionPointOut = null;
			// The out parameters start as null. The early returns below leave them null when
			// either side has no usable point.
			connectionPointIn = null;

			// Match all possible connection points
			ArrayList connectionPointsOut = new ArrayList();
			foreach (ConnectionPoint connectionPoint in elementOut.ConnectionPoints)
			{
				if (connectionPoint is DynamicConnectionPoint) { continue; }

				// Here Type must contain every Output bit, unlike the any-bit test in
				// GetClosestConnectionPoint.
				if ((connectionPoint.Type & ConnectionPointType.Output) == ConnectionPointType.Output)
				{
					// Check for the ability to glue both points
					if ((plugPointOut != null) || (elementOut.CanGlue(connectionPoint)))
					{
						if ((plugPointOut == null) || (elementOut.CanGlue(plugPointOut, connectionPoint)))
						{ connectionPointsOut.Add(connectionPoint); }
					}
				}
			}

			if (connectionPointsOut.Count == 0) { return; }

			ArrayList connectionPointsIn = new ArrayList();
			foreach (ConnectionPoint connectionPoint in elementIn.ConnectionPoints)
			{
				if (connectionPoint is DynamicConnectionPoint) { continue; }

				if ((connectionPoint.Type & ConnectionPointType.Input) == ConnectionPointType.Input)
				{
					// Check for the ability to glue both points
					if ((plugPointIn != null) || (elementIn.CanGlue(connectionPoint)))
					{
						if ((plugPointIn == null) || (elementIn.CanGlue(plugPointIn, connectionPoint)))
						{ connectionPointsIn.Add(connectionPoint); }
					}
				}
			}

			if (connectionPointsIn.Count == 0) { return; }

			// Loop through all matching connection points to find the one
			// with minum distance between out point and one of the in points.
			MeasurementUnit dif = MeasurementUnit.Empty;
			for (int i = 0; i < connectionPointsOut.Count; i++)
			{
				ConnectionPoint temp1 = connectionPointsOut[i] as ConnectionPoint;
				// Both ends are brought into page coordinates, so points on elements in different
				// containers can be compared.
				Point2D point1 = CoordinateConverter.ContainerToPage(elementOut, temp1.Location);
				for (int j = 0; j < connectionPointsIn.Count; j++)
				{
					ConnectionPoint temp2 = connectionPointsIn[j] as ConnectionPoint;
					Point2D point2 = CoordinateConverter.ContainerToPage(elementIn, temp2.Location);
					MeasurementUnit locDif = new Line(point1, point2).Length;
					// While no pair has been accepted yet, every pair is tried regardless of
					// distance. Afterwards a pair must be strictly closer and have a non-empty
					// distance. A pair only counts once CanConnectElements accepts it, so a closer
					// pair that cannot be connected does not displace a farther one that can.
					if (((connectionPointOut == null) && (connectionPointIn == null))
						|| ((dif.IsEmpty || (dif > locDif)) && (!locDif.IsEmpty)))
					{
						// Apply some intelligent checks before proceeding
						bool canConnect = false;
						// The four-argument check is used only when both plug points are given.
						// With one or none, the plug points play no part in this check.
						if (plugPointOut != null && plugPointIn != null)
						{ canConnect = CanConnectElements(temp1, plugPointOut, temp2, plugPointIn); }
						else
						{ canConnect = CanConnectElements(temp1, temp2); }

						if (canConnect)
						{
							dif = locDif;
							connectionPointOut = temp1;
							connectionPointIn = temp2;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the collection of all connectors that connect the specific element to the specified connecton point
		/// </summary>
		/// <remarks>This method uses outgoing connection points of the element and assumes that the connector will always
		/// start at from some output and end to some input of the adjacent element.</remarks>
		/// <param name="connectionPoint">Connection point on the specific connector (may not be null or a dynamic connection point)</param>
		/// <param name="endElement">Element to which all of the collection's connectors are connected to</param>
		/// <returns>A collection of all the connectors that connect the two described elements</returns>
		public static SimpleElementCollection GetConnectorsBetweenTwoElements(ConnectionPoint connectionPoint, Element endElement)
		{
			SimpleElementCollection elements = new SimpleElementCollection();

			// Loop though all attached plug points
			foreach (PlugPoint connection in connectionPoint.Connections)
			{
				// Any connector kind (IConnector) may be plugged in
				Element connector = connection.Owner;

				foreach (PlugPoint plug in connector.PlugPoints)
				{
					// A connector is added once for each of its other plug points attached to
					// endElement, so it can appear several times. The plug point plugged into
					// connectionPoint itself is skipped.
					if (plug != connection && plug.ConnectedTo != null && plug.ConnectedTo.Owner == endElement) { elements.Add(connector); }
				}
			}
			return elements;
		}

		/// <summary>
		/// Returns the collection of all connectors that connect the two specified elements
		/// </summary>
		/// <remarks>This method uses outgoing connection points of the elements and assumes that the connector will always
		/// start at from some output and end to some input of the second element.</remarks>
		/// <param name="startElement">Original element from which all of the connectors are connected</param>
		/// <param name="endElement">Element to which all of the collection's connectors are connected to</param>
		/// <returns>A collection of all the connectors that connect the two described elements</returns>
		public static SimpleElementCollection GetConnectorsBetweenTwoElements(Element startElement, Element endElement)
		{
			// Every connection point of startElement is scanned, whatever its Type. Results are
			// concatenated without removing duplicates.
			SimpleElementCollection elements = new SimpleElementCollection();

			// Loop though all connection points on the start element
			foreach (ConnectionPoint cp in startElement.ConnectionPoints)
			{
				// Loop though all attached plug points
				foreach (Element element in GetConnectorsBetweenTwoElements(cp, endElement))
				{ elements.Add(element); }
			}

			return elements;
		}
		#endregion

		#region Geometry Primitives
		/// <summary>
		/// Returns core geometry for the element
		/// </summary>
		/// <param name="element">Element to query geometry for</param>
		/// <param name="includeElementText">Whether element text geometry should also be included in the core geometry of the element</param>
		/// <returns>Geometry for the element (in the page coordinate space)</returns>
		public static IGeometryPrimitive[] GetElementGeometry(Element element, bool includeElementText)
		{
			// Check precoditions
			if (element == null)
			{ throw new ArgumentNullException("element"); }

			// Obtain geometry from the element
			IGeometryPrimitive[] geometry = element.GetGeometry(includeElementText);

			// Transform geometry from element space to the Page coordinate space
			for (int i = 0; i < geometry.Length; i++)
			{
				// The array from GetGeometry is overwritten in place with page-space primitives.
				// An intermediate primitive is disposed only when it is neither the source nor the
				// returned one, since either of those may be the same object.
				IGeometryPrimitive elementSpaceGeometry = geometry[i];
				IGeometryPrimitive transformedGeometry = element.GetTransformedGeometryPrimitive(elementSpaceGeometry);
				IGeometryPrimitive pageSpaceGeometry = CoordinateConverter.ContainerToPage(element, transformedGeometry);
				geometry[i] = pageSpaceGeometry;

				// Dispose the intermediate transformed geometry
				if ((transformedGeometry is IDisposable) && (transformedGeometry != pageSpaceGeometry)
					&& (transformedGeometry != elementSpaceGeometry))
				{ (transformedGeometry as IDisposable).Dispose(); }
			}

			return geometry;
		}
		#endregion

		#region Element Grouping & Nesting
		/// <summary>
		/// Groups the group of the provided elements within one group
		/// </summary>
		/// <param name="elements">Collection of elements to group into the group</param>
		/// <returns>Group that was used to group the elements into</returns>
		public static Group GroupElements(SimpleElementCollection elements)
		{
			// Check pre-conditions
			if (!CanGroupElements(elements))
			{ throw new Exception("Elements cannot be grouped"); }

			// Check whether all the elements are selected
			bool allSelected = true;

			// Total bounds rectangle of all the elements relative to their common container
			Rectangle2D totalBounds;

			// The new group is selected at the end only if every element was selected.
			foreach (Element selectedElement in elements)
			{ allSelected &= selectedElement.Selected; }

			// Check the containment of the elements on the page
			Page page = elements[0].Page;
			IElementContainer container = elements[0].Container;
			// CanGroupElements already requires one shared container, so this loop keeps
			// elements[0].Container.
			foreach (Element element in elements)
			{
				if (!(container is Page) && container != element.Container)
				{
					container = page;
					break;
				}
			}

			// Calculate the total bounds
			totalBounds = Rectangle2D.Empty;
			// The union of all element bounds in world space sizes the new group.
			foreach (Element element in elements)
			{
				IGeometryPrimitive transformedBounds = CoordinateConverter.ContainerToWorld(element, element.Bounds);
				totalBounds.Union(transformedBounds.Bounds);
			}

			// New group to insert
			Group newGroup = new Group(totalBounds);

			// Initialize atomic recording action of an undoable event
			ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
				"Group Elements",
				"Group the elements in to a group element");

			// Clear all page selections
			page.BeginUpdate(false, false, false);
			PageFunctionality.ClearElementSelections(page);
			page.EndUpdate(false, false, false);

			// Sort elements in the Z-order that they go
			SimpleElementCollection sortedElements = PageFunctionality.SortElementsByZOrder(page, elements);

			// Calculate the Z-order for the group, taking into account that it will
			// only contains a few of the siblings in the order
			int Ind = sortedElements[0].GetZOrder(container);

			// Compute the pinpoint location for the new group and plplace the group into correct location
			if (container != page)
			{
				// The group's location is converted from world space into the container's space
				// when the container is not the page. BypassMoveCheck is set only for this
				// assignment and cleared in the finally block.
				newGroup.BypassMoveCheck = true;
				try
				{ newGroup.Location = container.WorldToContainer(newGroup.Location); }
				finally
				{ newGroup.BypassMoveCheck = false; }
			}

			// Place a new element into a group at the appropriate Z-order
			AddElementToContainer(container, newGroup, Ind);
			// The group was inserted at Ind, the z-order of the first sorted element, before any
			// child leaves the container, so the group takes that place in the stacking order.
			// Routing and layout engines are copied from the container by name, or cleared when it
			// has none. The update calls that follow are ended in the reverse order of their
			// beginning, and must stay paired.
			if (container.RoutingEngine != null)
			{ newGroup.RoutingStyle = container.RoutingEngine.Name; }
			else
			{ newGroup.RoutingEngine = null; }
			if (container.LayoutEngine != null)
			{ newGroup.LayoutStyle = container.LayoutEngine.Name; }
			else
			{ newGroup.LayoutEngine = null; }

			// Delay update
			container.BeginUpdate(true, false, false);

			// Start updatinf the group
			newGroup.BeginUpdate(true, false, true);

			// Start updating the container
			container.BeginUpdate(false, false, true);

			// Add all elements to the group
			foreach (Element element in sortedElements)
			{ AddElementToContainer(newGroup, element); }

			// Finish updating the container
			container.EndUpdate(false, false, true);

			// Finish updating the group
			newGroup.EndUpdate(true, false, true);

			// Finish delaying the event
			container.EndUpdate(true, false, false);

			// Update the selection list
			SimpleElementCollection selection = new SimpleElementCollection(newGroup);
			if (allSelected)
			{ PageFunctionality.SelectElements(selection); }

			// Finalize a recording atomic action of an undoable event
			ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);

			// Return the group instance
			return newGroup;
		}
		#endregion


		#region Element Management

		/// <summary>
		/// Moves the collection of elements by the specified offset
		/// </summary>
		/// <param name="elements">Collection of elements to move</param>
		/// <param name="offset">Offset to move element's bounding rectangle by</param>
		/// <param name="bypassMoveCheck">Indicates whether to bypass move check for the elements</param>
		public static void MoveElements(SimpleElementCollection elements, Size2D offset, bool bypassMoveCheck)
		{
			// Check preconditions
			if (elements == null)
			{ throw new ArgumentNullException("elements"); }

			// An empty collection returns before any action is raised.
			if (elements.Count == 0)
			{ return; }

			// Create an action object
			Guid diagramHostInstanceId = elements[0].DiagramHostInstanceId;
			// The action is built with the same offset as the move. Undo replays it with -offset
			// and Redo with offset. RaiseEndInternalActionEvent receives the failure flag, which
			// stays set if ExecuteMove throws.
			BulkMoveAction moveAction = new BulkMoveAction(elements, offset, bypassMoveCheck);
			ActionUtility.RaiseStartInternalActionEvent(diagramHostInstanceId);

			bool success = false;
			try
			{
				// Move the elements
				BulkMoveAction.ExecuteMove(elements, offset, bypassMoveCheck);
				success = true;
			}
			finally
			{ ActionUtility.RaiseEndInternalActionEvent(diagramHostInstanceId, !success, moveAction); }
		}

		/// <summary>
		/// Moves the given collection of elements into contiguous Z-order block
		/// </summary>
		/// <param name="elements">Collection of elements to move close together</param>
		/// <param name="index">Current index of the elements, which will be modified to the next value to be usedd for the next collection of elements to move</param>
		private static void MoveElementsToContiguousBlock(SimpleElementCollection elements, ref int index)
		{
			// Check pre-conditions
			if (elements.Count == 0)
			{ return; }

			// Delay event firing unless the number of elements to move is large, 
			// in which case the event is most likely delayed already at the higher level
			IElementContainer container = elements[0].Container;
			// Events are delayed whenever more than one element moves, and released after the
			// loop. All elements are moved within elements[0].Container, so the collection must
			// come from a single container, as the OrganizeByContainers buckets do.
			if (elements.Count > 1)
			{ container.Elements.DelayCollectionChangedEvent(true, true); }

			// Move all the elements
			foreach (Element element in elements)
			{
				container.Elements.Move(element, index);
				// index is re-read from the element's actual position instead of being
				// incremented, so the block stays contiguous even when the target is the end of
				// the list. Example: five children and two selected, as SendElementsToBack passes
				// them. index starts at 5 and the first element moves to the end (index 4). index
				// becomes 5 again and the second element lands after it, so the two finish at 3
				// and 4 in sorted order.
				index = container.Elements.IndexOf(element) + 1;
			}

			// Restore event firing
			if (elements.Count > 1)
			{ container.Elements.DelayCollectionChangedEvent(false, true); }
		}
		#endregion

		#region Element Normalization

		/// <summary>
		/// Normalizes the given collection of elements by combining all the elements
		/// and then decomposing them in a normalized copy
		/// </summary>
		/// <param name="elements">Collection of elements to normalize</param>
		/// <returns>Collection of normalized elements</returns>
		public static SimpleElementCollection NormalizeElements(SimpleElementCollection elements)
		{
			// Check preconditions
			if (!CanNormalizeElements(elements))
			{ throw new Exception("Cannot normalize the elements"); }

			// Get the diagram page to which the elements belong
			Page page = elements[0].Page;

			// Initialize atomic recording action of an undoable event
			if (page != null)
			{
				ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
					"Normalize Elements",
					"Normalize the selected elements by applying all transform operations to the internal geometry");
			}

			// Obtain normalized elements
			SimpleElementCollection normalizedElements = new SimpleElementCollection();
			// Each element is combined alone into a shape and decomposed again, and each of these
			// steps opens its own atomic action inside this one. The using block disposes the
			// intermediate shape after decomposition.
			foreach (Element element in elements)
			{
				// Combine element
				using (Shape shapeElement = CombineElements(new SimpleElementCollection(element)))
				{
					// Decompose element
					foreach (Element normalizedElement in DecomposeElement(shapeElement))
					{ normalizedElements.Add(normalizedElement); }
				}
			}

			// Finalize a recording atomic action of an undoable event
			if (page != null)
			{ ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false); }

			// Return result
			return normalizedElements;
		}
		#endregion

		#region General Tasks

		/// <summary>
		/// Organizes the elements by containers
		/// </summary>
		/// <param name="elements">Element collection to organize</param>
		/// <returns>Element collections based on their respective containers</returns>
		private static Hashtable OrganizeByContainers(SimpleElementCollection elements)
		{
			// Elements are bucketed by container in their original order. A Hashtable enumerates
			// its keys in no defined order, so callers must not depend on which container is
			// handled first.
			Hashtable containedElements = new Hashtable();

			// Organize the current elements by containers
			foreach (Element element in elements)
			{
				IElementContainer container = element.Container;
				SimpleElementCollection tempElements = null;
				if (containedElements.Contains(container))
				{
					tempElements = containedElements[container] as SimpleElementCollection;
					tempElements.Add(element);
				}
				else
				{
					tempElements = new SimpleElementCollection(element);
					containedElements[container] = tempElements;
				}
			}

			return containedElements;
		}
		#endregion

		#region Element Ungrouping
		/// <summary>
		/// Removes the element from the group container
		/// </summary>
		/// <remarks>The element is moved into the container of its group; the group is dissolved
		/// when it would otherwise be left with a single element.</remarks>
		/// <param name="element">Element to remove from the group</param>
		public static void RemoveElementFromGroup(Element element)
		{
			// Check pre-conditions
			if (!CanRemoveElementFromGroup(element))
			{ throw new Exception("Element cannot be removed from the group"); }

			// Produce a new collection
			Group group = element.Container as Group;
			Guid diagramHostInstanceId = group.DiagramHostInstanceId;

			// Initialize atomic recording action of an undoable event
			ActionUtility.RaiseStartAtomicActionEvent(diagramHostInstanceId,
				"Remove Element from Group",
				"Remove the element from the group element");

			// Clear element selections in the page
			PageFunctionality.ClearElementSelections(element.Page);

			// Define a temporary collection containing the element
			SimpleElementCollection selectedElement = new SimpleElementCollection(element);

			// Check whether the group is to be dissolved
			if (group.DissolveWhenEmpty && !group.AllowEmpty && !group.BulkUpdate
				&& group.Elements.Count <= 2)
			{ group.Dissolve(); }

			// Remove the element from the group and insert it in place of the group
			// If the group was the root element, then the element parent will be automatically the page
			else if (group.Container != null)
			{
				// Inserting at the group's own index puts the element directly in front of the
				// group in that container. In the branch above, a group with at most two children
				// is dissolved instead, and this method makes no separate move of the element.
				int index = group.Container.Elements.IndexOf(group);
				AddElementToContainer(group.Container, element, index);
			}
			// Simply change the parent of the element
			else
			{ element.Container = element.Page; }

			// Select all the ungrouped elements after the state has been restored
			PageFunctionality.SelectElements(selectedElement);

			// Finalize a recording atomic action of an undoable event
			ActionUtility.RaiseEndAtomicActionEvent(diagramHostInstanceId, false);
		}

		/// <summary>
		/// Replaces original element with a new one
		/// </summary>
		/// <param name="oldElement">Original element</param>
		/// <param name="newElement">Replacement element</param>
		internal static void ReplaceElement(Element oldElement, Element newElement)
		{
			// Extract element container
			IElementContainer elementContainer = oldElement.Container;
			ConnectionPoint outPoint = null;
			ConnectionPoint inPoint = null;
			// Connector endpoints are read before the old element is detached. Afterwards they are
			// attached to the new connector's start and end plug points.
			if((oldElement is IConnector) && (newElement is IConnector))
			{
				// Save connections
				outPoint = (oldElement as IConnector).GetPlugPoint(PlugPointType.Start).ConnectedTo;
				inPoint = (oldElement as IConnector).GetPlugPoint(PlugPointType.End).ConnectedTo;
			}
			// Save state of the generic element and replace the element
			ElementSavedState stateInfo = ElementSavedState.SaveElementState(oldElement);
			// Selected is cleared before insertion and restored only if the new element ended up
			// in a container.
			newElement.Selected = false;
			// The saved index belongs to the old element. Inserting there puts the new element
			// just in front of it, and detaching the old one then leaves the new element in its
			// slot.
			AddElementToContainer(elementContainer, newElement, stateInfo.ElementIndex);
			oldElement.Container = null;

			// Reestablish conections for the connector
			if ((oldElement is IConnector) && (newElement is IConnector))
			{
				if (outPoint != null)
				{ outPoint.Connections.Add((newElement as IConnector).GetPlugPoint(PlugPointType.Start)); }

				if (inPoint != null)
				{ inPoint.Connections.Add((newElement as IConnector).GetPlugPoint(PlugPointType.End)); }
			}

			// Restore selection state of the element if it is on the page
			if ((newElement.Container != null))
			{ newElement.Selected = stateInfo.Selected; }

			// Preserve the name of the element
			newElement.Name = oldElement.Name;
		}

		/// <summary>
		/// Replaces original element with a new collection of elements
		/// </summary>
		/// <param name="oldElement">Original element</param>
		/// <param name="newElements">Replacement elements</param>
		internal static void ReplaceElement(Element oldElement, SimpleElementCollection newElements)
		{
			// Extract element container
			IElementContainer elementContainer = oldElement.Container;

			// Save state of the generic element and replace the element
			ElementSavedState stateInfo = ElementSavedState.SaveElementState(oldElement);
			int indexOffset = 0;
			foreach (Element newElement in newElements)
			{
				// Insert the clone and heal the path that was cut in the middle
				newElement.Selected = false;
				// New elements take consecutive indices from the old element's index, keeping
				// their order. Example: old element at 3 with three new ones gives 3, 4 and 5; the
				// old element, pushed to 6, is then detached.
				AddElementToContainer(elementContainer, newElement, stateInfo.ElementIndex + indexOffset);
				indexOffset++;
				if (newElement.Container != null)
				{ newElement.Selected = stateInfo.Selected; }
			}
			oldElement.Container = null;
		}

		/// <summary>
		/// Replaces original elements with a new element
		/// </summary>
		/// <param name="elements">Original elements</param>
		/// <param name="newElement">Replacement element</param>
		/// <param name="newElementContainer">Desired container for the new element</param>
		internal static void ReplaceElements(SimpleElementCollection elements, Element newElement, IElementContainer newElementContainer)
		{
			// An empty collection throws before any index is read.
			if (elements.Count == 0)
			{ throw new Exception("Empty elements collection during merge replacement"); }

			Page page = elements[0].Page;
			// The insertion index defaults to the end of the target container and drops to the
			// smallest index of any original already in it. Example: originals at 2 and 5 place
			// the new element at 2. The new element is selected if any such original was selected.
			int replacementIndex = newElementContainer.Elements.Count;
			bool select = false;

			// Locate the new element index within the common parent
			foreach (Element oldElement in elements)
			{
				// Verify that the elements are all on the same page
				if (page != oldElement.Page)
				{ throw new Exception("All source elements must be on the same page"); }

				// Check for a common parent
				if (newElementContainer == oldElement.Container)
				{
					ElementSavedState stateInfo = ElementSavedState.SaveElementState(oldElement);
					if (stateInfo.ElementIndex < replacementIndex)
					{ replacementIndex = stateInfo.ElementIndex; }
					select |= stateInfo.Selected;
				}
			}

			// Suspend notificationsd
			newElementContainer.Elements.DelayCollectionChangedEvent(true, true);

			// The target's collection-changed events stay delayed across the insertion and all
			// removals, and are released in the finally block.
			try
			{
				// Insert the new element and remove the originals in the process
				newElement.Selected = false;
				AddElementToContainer(newElementContainer, newElement, replacementIndex);
				if ((newElement.Container != null))
				{ newElement.Selected = select; }

				// Remove the elements from the page
				foreach (Element originalElement in elements)
				{ originalElement.Container = null; }
			}
			finally
			{
				// Restore notifications
				newElementContainer.Elements.DelayCollectionChangedEvent(false, true);
			}
		}

		/// <summary>
		/// Replaces original elements with a new element
		/// </summary>
		/// <param name="element1">First element in the original selection</param>
		/// <param name="element2">Second element in the original selection</param>
		/// <param name="newElement">Replacement element</param>
		/// <param name="newElementContainer">Desired container for the new element</param>
		internal static void ReplaceElements(Element element1, Element element2, Element newElement, IElementContainer newElementContainer)
		{
			// Check preconditions
			if (element1.Page != element2.Page)
			{ throw new Exception("Both source elements must be on the same page"); }

			// Locate the new element index within the common parent
			int replacementIndex = newElementContainer.Elements.Count;
			bool select = false;

			ElementSavedState stateInfo1 = ElementSavedState.SaveElementState(element1);
			ElementSavedState stateInfo2 = ElementSavedState.SaveElementState(element2);

			// Only elements already in newElementContainer count toward the index and the
			// selection. When neither is in it, the new element is appended unselected.
			if (newElementContainer == element1.Container && newElementContainer == element2.Container)
			{
				replacementIndex = stateInfo1.ElementIndex < stateInfo2.ElementIndex ?
					stateInfo1.ElementIndex : stateInfo2.ElementIndex;
				select = stateInfo1.Selected || stateInfo2.Selected;
			}
			else if (newElementContainer == element1.Container)
			{
				replacementIndex = stateInfo1.ElementIndex;
				select = stateInfo1.Selected;
			}
			else if (newElementContainer == element2.Container)
			{
				replacementIndex = stateInfo2.ElementIndex;
				select = stateInfo2.Selected;
			}

			// Suspend notificationsd
			newElementContainer.Elements.DelayCollectionChangedEvent(true, true);

			try
			{
				// Insert the new element and remove the originals in the process
				newElement.Selected = false;
				AddElementToContainer(newElementContainer, newElement, replacementIndex);
				if ((newElement.Container != null))
				{ newElement.Selected = select; }

				// Remove the elements from the page
				element1.Container = null;
				element2.Container = null;
			}
			finally
			{
				// Restore notifications
				newElementContainer.Elements.DelayCollectionChangedEvent(false, true);
			}
		}
		#endregion

		#region Element Organization
		/// <summary>
		/// Resizes a collection of elements relative to the given "active" element
		/// </summary>
		/// <param name="activeElement">"Active" element to align all the elements to</param>
		/// <param name="elements">Collection of elements to align to the "active" element</param>
		/// <param name="size">Size type to keep the same for all the elements</param>
		public static void ResizeElements(Element activeElement, SimpleElementCollection elements, ElementSize size)
		{
			// Check pre-conditions
			if (activeElement == null)
			{ throw new ArgumentNullException("activeElement"); }
			if (!CanResizeElements(elements, size))
			{ throw new Exception("Cannot resize the elements"); }

			// Get the diagram page to which the elements belong
			Page page = elements[0].Page;
			if (page != null)
			{
				// Prepare the name extension for the alignment
				string sizeName = " Unknown";
				switch (size)
				{
					case ElementSize.SizeX:
						sizeName = " Horizontally";
						break;
					case ElementSize.SizeY:
						sizeName = " Vertically";
						break;
					case ElementSize.SizeXY:
						sizeName = " Diagonally";
						break;
				}

				// Initialize atomic recording action of an undoable event
				ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
					"Resize Elements" + sizeName,
					"Resize the elements" + sizeName.ToLower() +" on the page");
			}

			// Collect all the containers that need to be updated
			Hashtable updatedContainers = new Hashtable();

			// Start updating the page
			if (page != null)
			{ page.BeginUpdate(true, false, true); }

			// Start updating the containers
			foreach (Element element in elements)
			{
				IElementContainer container = element.Container;
				if (container != page && !updatedContainers.Contains(container))
				{
					container.BeginUpdate(true, false, true);
					updatedContainers[container] = container;
				}
			}

			// Move all the elements
			foreach (Element element in elements)
			{
				// Sizes are read from activeElement as each element is set. If the collection
				// contains activeElement, it is set to its own size.
				switch (size)
				{
					case ElementSize.SizeX :
						element.Width = activeElement.Width;
						break;
					case ElementSize.SizeY :
						element.Height = activeElement.Height;
						break;
					case ElementSize.SizeXY :
						element.Size = activeElement.Size;
						break;
				}
			}

			// Finish updating the containers 
			foreach (IElementContainer container in updatedContainers.Keys)
			{ container.EndUpdate(true, false, true); }

			// Finish updating the page
			if (page != null)
			{ page.EndUpdate(true, false, true); }

			// Finalize a recording atomic action of an undoable event
			if (page != null)
			{ ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false); }
		}
		#endregion

		#region Element Rotation
		/// <summary>
		/// Rotates the given collection of elements
		/// </summary>
		/// <param name="elements">Consecutive collection of elements to rotate</param>
		/// <param name="rotation">Angle of rotation</param>
		public static void RotateElements(SimpleElementCollection elements, Angle rotation)
		{
			// Check pre-conditions
			if (!CanRotateElements(elements))
			{ throw new Exception("Cannot rotate the elements"); }

			// Get the diagram page to which the elements belong
			Page page = elements[0].Page;
			if (page != null)
			{
				// Prepare the name extension for the rotation
				string rotationName = " " + rotation.Degree.ToString("G") + " degrees";
				// The named angles replace the numeric text formatted with "G"; all other angles
				// keep it.
				if (rotation == Angle.Degree90)
				{ rotationName = " Right"; }
				else if (rotation == Angle.Degree180)
				{ rotationName = " 180 degrees"; }
				else if (rotation == Angle.Degree270)
				{ rotationName = " Left"; }
				// Initialize atomic recording action of an undoable event
				ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
					"Rotate Element" + (elements.Count > 1 ? "s" : "") + rotationName,
					"Rotate the element" + (elements.Count > 1 ? "s" : "") + rotationName.ToLower() +" on the page");
			}

			// Collect all the containers that need to be updated
			Hashtable updatedContainers = new Hashtable();

			// Start updating the page
			if (page != null)
			{ page.BeginUpdate(true, false, true); }

			// Start updating the containers
			foreach (Element element in elements)
			{
				IElementContainer container = element.Container;
				if (container != page && !updatedContainers.Contains(container))
				{
					container.BeginUpdate(true, false, true);
					updatedContainers[container] = container;
				}
			}

			// Move all the elements
			foreach (Element element in elements)
			{ element.Rotate(rotation); }

			// Finish updating the containers 
			foreach (IElementContainer container in updatedContainers.Keys)
			{ container.EndUpdate(true, false, true); }

			// Finish updating the page
			if (page != null)
			{ page.EndUpdate(true, false, true); }

			// Finalize a recording atomic action of an undoable event
			if (page != null)
			{ ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false); }
		}
		#endregion

		#region Element Organization
		/// <summary>
		/// Sends a collection of consecutive elements along the z-order backwards
		/// </summary>
		/// <param name="elements">Consecutive collection of elements to send along the z-order</param>
		public static void SendElementsBackward(SimpleElementCollection elements)
		{
			// Check pre-conditions
			if (!CanChangeElementOrder(elements))
			{ throw new Exception("Cannot change element order"); }

			// Get the diagram page to which the elements belong
			Page page = elements[0].Page;

			// Initialize atomic recording action of an undoable event
			if (page != null)
			{
				ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
					"Send Element(s) Backward",
					"Send selected element(s) backward on the page");
			}

			// Move all the elements
			Hashtable containedElements = OrganizeByContainers(elements);
			foreach (IElementContainer container in containedElements.Keys)
			{
				SimpleElementCollection sortedElements = PageFunctionality.SortElementsByZOrder(page, containedElements[container] as SimpleElementCollection);

				// Delay the event
				if (sortedElements.Count > 1)
				{ container.Elements.DelayCollectionChangedEvent(true, true); }

				// Move all the elements
				for (int i = 0; i < sortedElements.Count; i++)
				{
					Element element = sortedElements[i];
					// A step toward higher indices sends an element back. No step is taken at the
					// end of the list or when the neighbour behind is also selected.
					int index = container.Elements.IndexOf(element) + 1;
					if ((index < container.Elements.Count) && (!sortedElements.Contains(container.Elements[index])))
					{ element.Container.Elements.Move(element, index); }
				}

				// Finish the event
				if (sortedElements.Count > 1)
				{ container.Elements.DelayCollectionChangedEvent(false, true); }
			}

			// Finalize a recording atomic action of an undoable event
			if (page != null)
			{ ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false); }
		}

		/// <summary>
		/// Sends a collection of consecutive elements along the z-order to the back
		/// </summary>
		/// <param name="elements">Consecutive collection of elements to send along the z-order</param>
		public static void SendElementsToBack(SimpleElementCollection elements)
		{
			// Check pre-conditions
			if (!CanChangeElementOrder(elements))
			{ throw new Exception("Cannot change element order"); }

			// Get the diagram page to which the elements belong
			Page page = elements[0].Page;

			// Initialize atomic recording action of an undoable event
			if (page != null)
			{
				ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
					"Send Element(s) To Back",
					"Send selected element(s) to the back of the page");
			}

			// Move all the elements
			Hashtable containedElements = OrganizeByContainers(elements);
			foreach (IElementContainer container in containedElements.Keys)
			{
				SimpleElementCollection sortedElements = PageFunctionality.SortElementsByZOrder(page, containedElements[container] as SimpleElementCollection);

				// Move all the elements
				int index = container.Elements.Count;
				// index starts at Count, so every container's selection ends up as a block at its
				// back, in sorted order.
				MoveElementsToContiguousBlock(sortedElements, ref index);
			}

			// Finalize a recording atomic action of an undoable event
			if (page != null)
			{ ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false); }
		}
		#endregion
		#region Element Ungrouping
		/// <summary>
		/// Ungroups a the group element
		/// </summary>
		/// <param name="group">Group element to ungroup</param>
		public static void UngroupElement(Group group)
		{
			// Check pre-conditions
			if (!CanUngroupElement(group))
			{ throw new Exception("Group cannot be ungrouped"); }

			// Obtain selection state
			bool allSelected = group.Selected;

			// Obtain all the elements
			Page page = group.Page;
			// The group's container is used without a check, so it must be non-null. Children are
			// copied into their own collection before the loop, because AddElementToContainer
			// removes each one from group.Elements as it goes. They are inserted from the group's
			// index onward, so they keep their order in front of the group, which is then removed.
			IElementContainer container = group.Container;

			// Initialize atomic recording action of an undoable event
			if (page != null)
			{
				ActionUtility.RaiseStartAtomicActionEvent(page.DiagramHostInstanceId,
					"Ungroup Element",
					"Ungroup the element into individual elements");
			}

			// Clear element selections in the page
			if (page != null)
			{ PageFunctionality.ClearElementSelections(page); }

			// Move elements from the group to the parent
			SimpleElementCollection elements = new SimpleElementCollection(group.Elements) as SimpleElementCollection;

			// Start updating the element
			container.BeginUpdate(true, false, false);

			// Start updating the container
			container.BeginUpdate(false, false, true);

			// Delay update
			group.BeginUpdate(true, false, true);

			// Get the group location
			int index = container.Elements.IndexOf(group);

			// Add all the elements to the container
			foreach (Element element in elements)
			{ AddElementToContainer(container, element, index++); }

			// End delayed operation
			group.EndUpdate(true, false, true);

			// Remove the element
			container.Elements.Remove(group);

			// Finish updating the container
			container.EndUpdate(false, false, true);

			// Finish updating the element
			container.EndUpdate(true, false, false);

			// Update the selection list
			if (page != null)
			{
				if (allSelected)
				{
					// The children are selected only if the group itself was selected.
					page.BeginUpdate(false, false, false);
					PageFunctionality.SelectElements(elements);
					page.EndUpdate(false, false, false);
				}

				// Finalize a recording atomic action of an undoable event
				ActionUtility.RaiseEndAtomicActionEvent(page.DiagramHostInstanceId, false);
			}
		}
		#endregion

		#region Internal Classes

		/// <summary>
		/// A transform operation action class to handle undo/redo
		/// </summary>
		private sealed class BulkMoveAction : IInternalAction
		{
			private bool bypassMoveCheck;
			private SimpleElementCollection elements;
			private Size2D offset;

			/// <summary>
			/// Creates an instance of this class
			/// </summary>
			/// <param name="elements">Collection of elements to move</param>
			/// <param name="offset">Offset to move element's bounding rectangle by</param>
			/// <param name="bypassMoveCheck">Indicates whether to bypass move check for the elements</param>
			public BulkMoveAction(SimpleElementCollection elements, Size2D offset, bool bypassMoveCheck)
			{
				this.elements = elements;
				this.offset = offset;
				this.bypassMoveCheck = bypassMoveCheck;
			}

			/// <summary>
			/// Moves the collection of elements by the specified offset
			/// </summary>
			/// <param name="elements">Collection of elements to move</param>
			/// <param name="offset">Offset to move element's bounding rectangle by</param>
			/// <param name="bypassMoveCheck">Indicates whether to bypass move check for the elements</param>
			public static void ExecuteMove(SimpleElementCollection elements, Size2D offset, bool bypassMoveCheck)
			{
				// Get the common container of all the elements
				Page page = elements[0].Page;
				IElementContainer container = elements[0].Container;
				foreach (Element element in elements)
				{
					// The elements count as sharing a container only if every one has the same
					// container; otherwise the page is used for the update bracket.
					if (container != element.Container)
					{
						container = page;
						break;
					}
				}

				// Suspend regeneration & notifications unless a small number of elements need to be moved
				bool oldState = false;
				if (container != null)
				{
					// The third BeginUpdate argument is set for large moves: more than 30
					// elements, or more than half of the container's children when more than 10
					// move. Examples: 25 of 40 gives true (25 > 20 and > 10). 8 of 12 gives false
					// (8 > 6 but not > 10). 31 always gives true. The same value is passed to
					// EndUpdate, so the two calls match.
					oldState = (elements.Count > 30) || (elements.Count > (container.Elements.Count / 2) && elements.Count > 10);
					container.BeginUpdate(true, false, oldState);
				}

				// Flag the elements as moving for the duration of the operation
				foreach (Element element in elements)
				{ element.IsPartOfBulkMove = true; }

				try
				{
					// Update all the elements
					foreach (Element element in elements)
					{
						// offset is in world space and is converted separately for each element,
						// since the elements may sit in different containers.
						Size2D offsetInContainer = CoordinateConverter.WorldToContainer(element, offset);
						if (bypassMoveCheck)
						{
							// BypassMoveCheck is cleared in the finally block even if Move throws.
							// The IsPartOfBulkMove flags are likewise cleared for all elements.
							element.BypassMoveCheck = true;
							try
							{ element.Move(offsetInContainer.Width, offsetInContainer.Height); }
							finally
							{ element.BypassMoveCheck = false; }
						}
						else
						{ element.Move(offsetInContainer.Width, offsetInContainer.Height); }
					}
				}
				finally
				{
					// Restore clear flag
					foreach (Element element in elements)
					{ element.IsPartOfBulkMove = false; }

					// Restore the saved state
					if (container != null)
					{ container.EndUpdate(true, false, oldState); }
				}
			}

			#region IInternalAction Members
			/// <summary>
			/// Logs the action to the provided log system
			/// </summary>
			/// <param name="logSystem">Log system to log this action into</param>
			[Description("Logs the action to the provided log system.")]
			public void LogAction(IxdaLio.DrariRix.Logging.ILogSystem logSystem)
			{
				// Cannot be logged
			}

			/// <summary>
			/// This is called to replay an action recorded to a journal
			/// </summary>
			[Description("This is called to replay an action recorded to a journal.")]
			public void PlaybackAction()
			{
				// Cannot be played back
			}

			/// <summary>
			/// This is called to redo an action recorded as an undoable event
			/// </summary>
			[Description("This is called to redo an action recorded as an undoable event.")]
			public void Redo()
			{
				ExecuteMove(elements, offset, bypassMoveCheck);
			}

			/// <summary>
			/// This is called to undo an action recorded as an undoable event
			/// </summary>
			[Description("This is called to undo an action recorded as an undoable event.")]
			public void Undo()
			{
				// Undo applies the negated offset to the same stored collection, with the same
				// bypass flag.
				ExecuteMove(elements, -offset, bypassMoveCheck);
			}

			/// <summary>
			/// The action description for the action
			/// </summary>
			[Description("The action description for the action.")]
			public string ActionDescription
			{
				get { return "Bulk move operation"; }
			}

			/// <summary>
			/// The action name for the action
			/// </summary>
			[Description("The action name for the action.")]
			public string ActionName
			{
				get { return "Move elements"; }
			}
			#endregion
		}
		#endregion
	}
}
