/*
 * Holds a copied set of diagram elements as clipping data and pastes them back onto a page or
 * container, along with which plug points were glued to which connection points among the copied
 * elements. Copy, cut and delete entry points first run their matching Can check and throw
 * InvalidOperationException if it fails. Copy and cut store one ElementClippingData per element,
 * in selection order, and build the glue table with CollectGlueData before anything is deleted.
 * Paste methods paste the data items in that same order and then call ApplyGlueData, which relies
 * on clippingData[i] and pastedElements[i] describing the same element. A per-page offset table
 * shifts repeated pastes onto a page, and Serialize and Deserialize must handle the offsets,
 * elements and glue pairs in the same order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Xml.Serialization;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Actions;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Clipboard
{
    /// <summary>
    /// Element Clipping class.
    /// </summary>
    [Description("Element Clipping class.")]
    public class ElementClipping : DocumentClipping, ICloneable
    {
        /// <summary>
        /// The element clipping data collection of elements for this clipping.
        /// </summary>
        [Description("The element clipping data collection of elements for this clipping.")]
        private ElementClippingDataCollection elements;
        /// <summary>
        /// The table that cross references glued element points.
        /// </summary>
        [Description("The table that cross references glued element points.")]
        private Hashtable glueData;
        /// <summary>
        /// The element clipping page offset dictionary.
        /// </summary>
        [Description("The element clipping page offset dictionary.")]
        private ElementClippingPageOffsetDictionary pageOffsetDictionary;
        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public ElementClipping()
			: base(DocumentClippingType.Element)
		{
			// New clippings start with an empty offset table. The copy and cut methods clear it
			// and record the source page with Point2D.Empty, which PasteToPage takes to mean that
			// no paste onto that page has been shifted yet.
			this.pageOffsetDictionary = new ElementClippingPageOffsetDictionary();
		}
		/// <summary>
        /// Constructor.
		/// </summary>
        [Description("Constructor.")]
        protected ElementClipping(StructuredDeserializationArchive archive)
            : base(archive)
        {
        }
        /// <summary>
        /// Glues element points for the pasted elements according to the specified glue data.
        /// </summary>
        [Description("Glues element points for the pasted elements according to the specified glue data.")]
        public static void ApplyGlueData(Hashtable glueData, ElementClippingDataCollection clippingData, SimpleElementCollection pastedElements)
        {
            // Each key is a plug point on an element held in clippingData, or nested inside one,
            // and its value is the connection point it was glued to. Both owners are located in
            // clippingData, and the pasted counterpart is taken from the same index i, so
            // pastedElements must be in clippingData order.
            foreach (PlugPoint originalPlugPoint in glueData.Keys)
            {
                ConnectionPoint originalConnectionPoint = glueData[originalPlugPoint] as ConnectionPoint;
                // The C2 variables receive elements from clippingData and the C1 variables receive
                // the matching pasted elements. The plug point is later found by index and the
                // connection point by name on the pasted owners.
                Element originalElementFromC1 = null;
                Element originalElementFromC2 = null;
                Element glueElementFromC1 = null;
                Element glueElementFromC2 = null;
				// The scan over top-level items stops as soon as the pasted owners of both the
				// plug point and the connection point are known. Top-level matches compare owners
				// by reference with the clipping-data elements.
				for (int i = 0; i < clippingData.Count; i++)
				{
					if (originalPlugPoint.Owner == clippingData[i].Element)
					{
						originalElementFromC2 = clippingData[i].Element;
						originalElementFromC1 = pastedElements[i];
					}
					if (originalConnectionPoint.Owner == clippingData[i].Element)
					{
						glueElementFromC2 = clippingData[i].Element;
						glueElementFromC1 = pastedElements[i];
					}
					// When an owner is not itself a top-level item, the search descends into
					// container items. Nested children are paired by name between the
					// clipping-data container and the pasted container at the same index.
					if (originalElementFromC1 == null || glueElementFromC1 == null)
					{
						if (clippingData[i].Element is IElementContainer)
						{
							ExtractGlueDataFromContainer(originalPlugPoint, originalConnectionPoint, clippingData[i].Element as IElementContainer, pastedElements[i]
								as IElementContainer, ref originalElementFromC2, ref originalElementFromC1, ref glueElementFromC2, ref glueElementFromC1);
						}
					}
					if (originalElementFromC1 != null && glueElementFromC1 != null)
						break;
				}
                // The pasted owner of the connection point calls Glue. For example, if the key is
                // the third plug point of the clipping element at index 0 and the value is point
                // "Right" on the element at index 2, pastedElements[2] glues
                // pastedElements[0].PlugPoints[2] to its own ConnectionPoints["Right"].
                glueElementFromC1.Glue(originalElementFromC1.PlugPoints[originalElementFromC2.PlugPoints.IndexOf(originalPlugPoint)], glueElementFromC1.ConnectionPoints[originalConnectionPoint.Name]);
            }
            // Rerouting runs only after every glue pair has been applied, and it reaches routing
            // lines nested in containers as well.
            foreach (Element element in pastedElements)
                ForceRerouting(element);
        }
        /// <summary>
        /// Checks whether copying the element is allowed.
        /// </summary>
        [Description("Checks whether copying the element is allowed.")]
        public static bool CanCopyElement(Element element)
        {
            // Only null is rejected, so any other element may be copied.
            if (element == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks whether copying the elements is allowed.
        /// </summary>
        [Description("Checks whether copying the elements is allowed.")]
        public static bool CanCopyElements(SimpleElementCollection elements)
        {
            if (elements == null)
                return false;
            // An empty collection is rejected the same way as null, so the loop below and
            // elements[0] always have an item.
            if (elements.Count == 0)
                return false;
            // Every element must share the first element's page; a single element on another page
            // rejects the whole copy. If every Page is null, the comparisons still match and the
            // check passes.
            Page page = elements[0].Page;
            foreach (Element element in elements)
            {
                if (element.Page != page)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Checks whether copying the selections or active portions from the document is allowed.
        /// </summary>
        [Description("Checks whether copying the selections or active portions from the document is allowed.")]
        public override bool CanCopyFromDocument(Document document)
        {
            if (document == null)
            {
                return false;
            }
            if (document.ActivePage == null)
            {
                return false;
            }
            // An active page with nothing selected gives nothing to copy.
            if (document.ActivePage.SelectedElements.Count == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Checks whether cutting the element is allowed.
        /// </summary>
        [Description("Checks whether cutting the element is allowed.")]
        public static bool CanCutElement(Element element)
        {
            if (element == null)
                return false;
            // Whether an element may be cut is decided entirely by its own CanRemove.
            return element.CanRemove();
        }
        /// <summary>
        /// Checks whether cutting the elements is allowed.
        /// </summary>
        [Description("Checks whether cutting the elements is allowed.")]
        public static bool CanCutElements(SimpleElementCollection elements)
        {
            if (elements == null)
                return false;
            if (elements.Count == 0)
                return false;
            Page page = elements[0].Page;
            foreach (Element element in elements)
            {
                // Each element must be removable and on the same page as the first one; the first
                // failure rejects the whole set.
                if (!element.CanRemove())
                    return false;
                if (element.Page != page)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Checks whether cutting the selections or active portions from the document is allowed.
        /// </summary>
        [Description("Checks whether cutting the selections or active portions from the document is allowed.")]
        public override bool CanCutFromDocument(Document document)
        {
            if (document == null)
                return false;
            if (document.ActivePage == null)
                return false;
            if (document.ActivePage.SelectedElements.Count == 0)
                return false;
            // No same-page test is needed here because all candidates come from
            // ActivePage.SelectedElements; only removability is checked.
            foreach (Element element in document.ActivePage.SelectedElements)
            {
                if (!element.CanRemove())
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Checks whether deleting the element is allowed.
        /// </summary>
        [Description("Checks whether deleting the element is allowed.")]
        public static bool CanDeleteElement(Element element)
        {
            if (element == null)
                return false;
            // Deleting uses the same rule as cutting: the element's own CanRemove.
            return element.CanRemove();
        }
        /// <summary>
        /// Checks whether deleting the elements is allowed.
        /// </summary>
        [Description("Checks whether deleting the elements is allowed.")]
        public static bool CanDeleteElements(SimpleElementCollection elements)
        {
            if (elements == null)
                return false;
            if (elements.Count == 0)
                return false;
            Page page = elements[0].Page;
            foreach (Element element in elements)
            {
                // Same rules as CanCutElements: every element removable and all on the first
                // element's page.
                if (!element.CanRemove())
                    return false;
                if (element.Page != page)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Checks whether the selections or active portions can be deleted from the document.
        /// </summary>
        [Description("Checks whether the selections or active portions can be deleted from the document.")]
        public override bool CanDeleteFromDocument(Document document)
        {
            if (document == null)
                return false;
            if (document.ActivePage == null)
                return false;
            if (document.ActivePage.SelectedElements.Count == 0)
                return false;
            // Mirrors CanCutFromDocument; one non-removable selected element blocks the delete.
            foreach (Element element in document.ActivePage.SelectedElements)
            {
                if (!element.CanRemove())
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Checks whether the clipping can be pasted to the container.
        /// </summary>
        [Description("Checks whether the clipping can be pasted to the container.")]
        public virtual bool CanPasteToContainer(ElementContainer container)
        {
            if (container == null)
                return false;
            // elements is null until a copy, a cut or a deserialized element set fills it, and any
            // of the delete methods sets it back to null.
            if (this.elements == null)
                return false;
            return true;
        }
        /// <summary>
        /// Checks whether the clipping can be pasted to the document.
        /// </summary>
        [Description("Checks whether the clipping can be pasted to the document.")]
        public override bool CanPasteToDocument(Document document)
        {
            if (document == null)
                return false;
            // ActivePage may be null, which CanPasteToPage turns into false.
            return this.CanPasteToPage(document.ActivePage);
        }
        /// <summary>
        /// Checks whether the clipping can be pasted to the page.
        /// </summary>
        [Description("Checks whether the clipping can be pasted to the page.")]
        public virtual bool CanPasteToPage(Page page)
        {
            if (page == null)
                return false;
            // The page must belong to a document as well as being non-null.
            if (page.Document == null)
                return false;
            if (this.elements == null)
                return false;
            return true;
        }
        /// <summary>
        /// Implements ICloneable.Clone to allow cloning of element clippings.
        /// </summary>
        [Description("Implements ICloneable.Clone to allow cloning of element clippings.")]
        public override object Clone()
        {
            // This is a deep copy. Each data item is cloned, and the glue table is rebuilt so that
            // it points at the cloned elements and not the originals.
            ElementClipping elementClipping = new ElementClipping();
            // A clipping with no elements clones to an empty clipping, and its page offsets are
            // not carried over.
            if (this.elements == null)
                return elementClipping;
            elementClipping.elements = new ElementClippingDataCollection();
            foreach (ElementClippingData elementClippingData in this.elements)
            {
                // Each data item is cloned separately and in order, so index i in the clone
                // matches index i here, which CloneGlueData depends on.
                elementClipping.elements.Add(elementClippingData.Clone() as ElementClippingData);
            }
            if (this.glueData != null)
            {
                // The glue keys and values here refer to points on this clipping's elements.
                // CloneGlueData maps each pair onto the corresponding points on the cloned
                // elements.
                elementClipping.glueData = CloneGlueData(this.glueData, this.elements, elementClipping.elements);
            }
            foreach (DictionaryEntry entry in this.pageOffsetDictionary)
            {
                // The clone gets its own dictionary, so offsets that later pastes write into it do
                // not touch this clipping's table.
                elementClipping.pageOffsetDictionary.Add(entry.Key as string, (Point2D) entry.Value);
            }
            return elementClipping;
        }
        /// <summary>
        /// Builds the table that cross references element points that were glued together in original elements.
        /// </summary>
        [Description("Builds the table that cross references element points that were glued together in original elements.")]
        static Hashtable CloneGlueData(Hashtable glueData, ElementClippingDataCollection originalClippingData, ElementClippingDataCollection clonedClippingData)
        {
            // The table is created lazily, so an empty glue table clones to null.
            Hashtable result = null;
            foreach (PlugPoint originalPlugPoint in glueData.Keys)
            {
                ConnectionPoint originalConnectionPoint = glueData[originalPlugPoint] as ConnectionPoint;
                Element originalElementFromC1 = null;
                Element originalElementFromC2 = null;
                Element glueElementFromC1 = null;
                Element glueElementFromC2 = null;
                // Uses the same index pairing as ApplyGlueData, but here the C1 variables hold
                // elements of originalClippingData and the C2 variables hold their clones.
                for (int i = 0; i < originalClippingData.Count; i++)
                {
                    if (originalPlugPoint.Owner == originalClippingData[i].Element)
                    {
                        originalElementFromC1 = originalClippingData[i].Element;
                        originalElementFromC2 = clonedClippingData[i].Element;
                    }
                    if (originalConnectionPoint.Owner == originalClippingData[i].Element)
                    {
                        glueElementFromC1 = originalClippingData[i].Element;
                        glueElementFromC2 = clonedClippingData[i].Element;
                    }
                    // The container search runs for every container item at every index. Inside
                    // it, a nested owner is filled in only while its cloned slot is still null.
                    if (originalClippingData[i].Element is IElementContainer)
                    {
                        ExtractGlueDataFromContainer(originalPlugPoint, originalConnectionPoint,
                            originalClippingData[i].Element as IElementContainer, clonedClippingData[i].Element as
                            IElementContainer, ref originalElementFromC1, ref originalElementFromC2, ref glueElementFromC1, 
                            ref glueElementFromC2);
                    }
                    if (originalElementFromC2 != null && glueElementFromC2 != null)
                        break;
                }
                // The cloned plug point has the same index as the original in its owner's
                // PlugPoints, and the cloned connection point is looked up by name.
                PlugPoint clonedPlugPoint = originalElementFromC2.PlugPoints[originalElementFromC1.PlugPoints.IndexOf(originalPlugPoint)];
                ConnectionPoint clonedConnectionPoint = glueElementFromC2.ConnectionPoints[originalConnectionPoint.Name];
                if (result == null)
                {
                    result = new Hashtable();
                }
                // The cloned owner and both cloned points are flagged the same way CollectGlueData
                // flags them, so the clone's glue table carries the same markings as the original.
                originalElementFromC2.plugPointsNeedSerialization = true;
                clonedPlugPoint.UsedInGlueData = true;
                clonedConnectionPoint.UsedInGlueData = true;
                // The table is keyed by plug point, so a plug point maps to at most one connection
                // point, and a repeated key overwrites the earlier pair.
                result[clonedPlugPoint] = clonedConnectionPoint;
            }
            return result;
        }
        /// <summary>
        /// Builds the table that cross references element points in clipping data that were glued together in original elements.
        /// </summary>
        [Description("Builds the table that cross references element points in clipping data that were glued together in original elements.")]
        public static Hashtable CollectGlueData(SimpleElementCollection originalElements, ElementClippingDataCollection clippingData)
        {
            // Stays null until a glued pair or a container is found; a table that ends up empty is
            // turned back into null at the end.
            Hashtable result = null;
            for (int i = 0; i < originalElements.Count; i++)
            {
                // Look for connected plug points in original elements
                Element originalElement = originalElements[i];
                foreach (PlugPoint plugPoint in originalElement.PlugPoints)
                {
                    // Plug points that are not connected contribute nothing.
                    if (plugPoint.ConnectedTo != null)
                    {
                        // Connected to element
                        bool isConnectedToElementInSelection = false;
                        // Walks up from the connection point's owner until it reaches an element
                        // that is in the selection, prepending each name it passes. If the owner
                        // is D inside C inside selected G, parentNames becomes [C, D] and element
                        // stops at G.
                        Element element = plugPoint.ConnectedTo.Owner;
						StringCollection parentNames = new StringCollection();
                        while (element != null)
                        {
                            if (originalElements.Contains(element))
                            {
                                isConnectedToElementInSelection = true;
                                break;
                            }
                            parentNames.Insert(0, element.Name);
                            // When a container is not an Element, the walk ends with element null,
                            // and the connection is treated as leading outside the selection and
                            // is not recorded.
                            element = element.Container as Element;
                        }
                        if (isConnectedToElementInSelection)
                        {
                            // clippingData[i] belongs to originalElements[i] because the copy and
                            // cut methods add clipping data in the same order they pass the
                            // elements here.
                            ElementClippingData originalElementClippingData = clippingData[i];
                            ElementClippingData connectedToElementClippingData = clippingData[originalElements.IndexOf(element)];
                            // The plug point on the clone is taken at the same index the original
                            // plug point has in the original element's PlugPoints.
                            PlugPoint clonedPlugPoint = originalElementClippingData.Element.PlugPoints[originalElement.PlugPoints.IndexOf(plugPoint)];
                            originalElementClippingData.Element.plugPointsNeedSerialization = true;
                            Element clonedConnectedToElement = connectedToElementClippingData.Element;
                            for (int j = 0; j < parentNames.Count; j++)
                            {
                                string parentName = parentNames[j];
                                // Descends from the clone of the selected ancestor by the recorded
                                // names. With parentNames [C, D], it goes from the clone of G to
                                // Elements["C"] and then to Elements["D"].
                                clonedConnectedToElement = (clonedConnectedToElement as IElementContainer).Elements[parentName];
                            }
                            ConnectionPoint clonedConnectionPoint = clonedConnectedToElement.ConnectionPoints[plugPoint.ConnectedTo.Name];
                            // If the clone has no connection point with that name, the pair is
                            // skipped and no flags are set.
                            if (clonedConnectionPoint != null)
                            {
                                clonedPlugPoint.UsedInGlueData = true;
                                clonedConnectionPoint.UsedInGlueData = true;
                                if (result == null)
                                {
                                    result = new Hashtable();
                                }
                                result[clonedPlugPoint] = clonedConnectionPoint;
                            }
                        }
                    }
                }
                // Children of a copied container can hold glue too, so they are scanned
                // recursively into the same table.
                if (originalElement is IElementContainer)
                {
                    if (result == null)
                        result = new Hashtable();
                    CollectGlueDataForElementContainer(originalElements, clippingData, originalElement as IElementContainer, result);
                }
            }
            // Returning null rather than an empty table lets the paste methods skip ApplyGlueData
            // altogether.
            if (result == null || result.Count == 0)
                return null;
            return result;
        }
        /// <summary>
        /// Builds the table that cross references element points in clipping data that were glued together in original elements.
        /// </summary>
        [Description("Builds the table that cross references element points in clipping data that were glued together in original elements.")]
        static void CollectGlueDataForElementContainer(SimpleElementCollection originalElements, ElementClippingDataCollection clippingData, IElementContainer container, Hashtable glueData)
        {
            // Recurses through nested containers, so plug points at any depth under a copied
            // container are checked.
            foreach (Element element in container.Elements)
            {
                foreach (PlugPoint plugPoint in element.PlugPoints)
                {
                    if (plugPoint.ConnectedTo != null)
                    {
                        // The first walk starts at the plug point's owner itself, so its path
                        // includes that owner's name. If P sits in selected group G,
                        // parentNamesAlpha becomes [P] and elementAlpha stops at G.
                        Element elementAlpha = element;
						StringCollection parentNamesAlpha = new StringCollection();
                        while (elementAlpha != null)
                        {
                            if (originalElements.Contains(elementAlpha))
                            {
                                break;
                            }
                            parentNamesAlpha.Insert(0, elementAlpha.Name);
                            elementAlpha = elementAlpha.Container as Element;
                        }
                        bool isConnectedToElementInSelection = false;
                        // The second walk finds the selected ancestor of the connection point's
                        // owner and its name path, as in CollectGlueData.
                        Element element2 = plugPoint.ConnectedTo.Owner;
						StringCollection parentNames = new StringCollection();
                        while (element2 != null)
                        {
                            if (originalElements.Contains(element2))
                            {
                                isConnectedToElementInSelection = true;
                                break;
                            }
                            parentNames.Insert(0, element2.Name);
                            element2 = element2.Container as Element;
                        }
                        if (isConnectedToElementInSelection)
                        {
                            // Starts from the clone of the plug owner's selected ancestor and
                            // follows the name path down to the clone of element itself.
                            Element clonedElement = clippingData[originalElements.IndexOf(elementAlpha)].Element;
                            for (int i = 0; i < parentNamesAlpha.Count; i++)
                            {
                                string parentName = parentNamesAlpha[i];
                                clonedElement = (clonedElement as IElementContainer).Elements[parentName];
                            }
                            // The plug point is matched by its index in the owning element's
                            // PlugPoints, the same way as at top level.
                            PlugPoint clonedPlugPoint = clonedElement.PlugPoints[element.PlugPoints.IndexOf(plugPoint)];
                            clonedElement.plugPointsNeedSerialization = true;
                            Element clonedConnectionPointElement = clippingData[originalElements.IndexOf(element2)].Element;
                            for (int i = 0; i < parentNames.Count; i++)
                            {
                                string parentName = parentNames[i];
                                clonedConnectionPointElement = (clonedConnectionPointElement as IElementContainer).Elements[parentName];
                            }
                            // The connection point is looked up by name on the cloned owner; a
                            // missing name drops the pair.
                            ConnectionPoint clonedConnectionPoint = clonedConnectionPointElement.ConnectionPoints[plugPoint.ConnectedTo.Name];
                            if (clonedConnectionPoint != null)
                            {
                                clonedPlugPoint.UsedInGlueData = true;
                                clonedConnectionPoint.UsedInGlueData = true;
                                glueData[clonedPlugPoint] = clonedConnectionPoint;
                            }
                        }
                    }
                }
                if (element is IElementContainer)
                {
                    // Nested containers are searched with the same original selection and the same
                    // shared table.
                    CollectGlueDataForElementContainer(originalElements, clippingData, element as IElementContainer, glueData);
                }
            }
        }
        /// <summary>
        /// Copies the given element from the document.
        /// </summary>
        [Description("Copies the given element from the document.")]
        public virtual void CopyElement(Element element)
        {
            // The guard only rejects null; the element does not need to be on a page.
            if (!CanCopyElement(element))
                throw new InvalidOperationException("Cannot copy element clipping using element");
            // Each copy replaces whatever the clipping held before.
            this.elements = new ElementClippingDataCollection();
            // Glue data is cleared here and not collected for a single copied element.
            this.glueData = null;
            this.elements.Add(element.GetClippingData());
            // The offset table is reset only when the element is on a page; otherwise the previous
            // offsets are kept.
            if (element.Page != null)
            {
                this.pageOffsetDictionary.Clear();
                this.pageOffsetDictionary.Add(element.Page.Name, Point2D.Empty);
            }
        }
        /// <summary>
        /// Copies the elements.
        /// </summary>
        [Description("Copies the elements.")]
        public virtual void CopyElements(SimpleElementCollection elements)
        {
            if (!CanCopyElements(elements))
                throw new InvalidOperationException("Cannot copy element clipping using elements");
            // Clipping data is added in the same order as elements, which is the index pairing
            // that CollectGlueData expects.
            this.elements = new ElementClippingDataCollection();
            foreach (Element element in elements)
            {
                this.elements.Add(element.GetClippingData());
            }
            // Glue collection reads the new clipping data by index, so it has to run after every
            // item has been added.
            this.glueData = CollectGlueData(elements, this.elements);
            // Any item's page would do here, since CanCopyElements required them all to match the
            // first.
            if (elements[0].Page != null)
            {
                this.pageOffsetDictionary.Clear();
                this.pageOffsetDictionary.Add(elements[0].Page.Name, Point2D.Empty);
            }
        }
        /// <summary>
        /// Copies the selections or active portions from the document.
        /// </summary>
        [Description("Copies the selections or active portions from the document.")]
        public override void CopyFromDocument(Document document)
        {
            if (!CanCopyFromDocument(document))
                throw new InvalidOperationException("Cannot copy element clipping from document");
            this.elements = new ElementClippingDataCollection();
            SimpleElementCollection selectedElements = new SimpleElementCollection();
            // The selected elements and their clipping data are gathered in parallel, so index i
            // refers to the same element in both collections.
            foreach (Element element in document.ActivePage.SelectedElements)
            {
                elements.Add(element.GetClippingData());
                selectedElements.Add(element);
            }
            this.glueData = CollectGlueData(selectedElements, this.elements);
            this.pageOffsetDictionary.Clear();
            // The active page is recorded with Point2D.Empty, so the next PasteToPage onto it
            // shifts the pasted elements by 1/40 of the page size.
            this.pageOffsetDictionary.Add(document.ActivePage.Name, Point2D.Empty);
        }
        /// <summary>
        /// Cuts the given element from the document.
        /// </summary>
        [Description("Cuts the given element from the document.")]
        public virtual void CutElement(Element element)
        {
            if (!CanCutElement(element))
                throw new InvalidOperationException("Cannot cut element clipping using element");
            // The page is captured before the delete call so that its name can still be recorded
            // afterwards.
            Page originalPage = element.Page;
            this.elements = new ElementClippingDataCollection();
            this.glueData = null;
            SimpleElementCollection selectedElements = new SimpleElementCollection();
            // Clipping data is taken before the element is deleted, while the element is still
            // intact.
            this.elements.Add(element.GetClippingData());
            selectedElements.Add(element);
            // Deletion goes through PageFunctionality.DeleteElements, not through this class's own
            // DeleteElements.
            PageFunctionality.DeleteElements(selectedElements);
            if (originalPage != null)
            {
                this.pageOffsetDictionary.Clear();
                this.pageOffsetDictionary.Add(originalPage.Name, Point2D.Empty);
            }
        }
        /// <summary>
        /// Cuts the elements.
        /// </summary>
        [Description("Cuts the elements.")]
        public virtual void CutElements(SimpleElementCollection elements)
        {
            if (!CanCutElements(elements))
                throw new InvalidOperationException("Cannot cut element clipping using elements");
            Page originalPage = elements[0].Page;
            this.elements = new ElementClippingDataCollection();
            foreach (Element element in elements)
            {
                this.elements.Add(element.GetClippingData());
            }
            // Glue data is read from the originals' live connections and containment, so it must
            // be collected before they are deleted.
            this.glueData = CollectGlueData(elements, this.elements);
            PageFunctionality.DeleteElements(elements);
            if (originalPage != null)
            {
                this.pageOffsetDictionary.Clear();
                this.pageOffsetDictionary.Add(originalPage.Name, Point2D.Empty);
            }
        }
        /// <summary>
        /// Cuts the selections or active portions from the document.
        /// </summary>
        [Description("Cuts the selections or active portions from the document.")]
        public override void CutFromDocument(Document document)
        {
            if (!CanCutFromDocument(document))
                throw new InvalidOperationException("Cannot cut element clipping from document");
            this.elements = new ElementClippingDataCollection();
            SimpleElementCollection selectedElements = new SimpleElementCollection();
            foreach (Element element in document.ActivePage.SelectedElements)
            {
                this.elements.Add(element.GetClippingData());
                selectedElements.Add(element);
            }
            // Collected before deletion for the same reason as in CutElements.
            this.glueData = CollectGlueData(selectedElements, this.elements);
            PageFunctionality.DeleteElements(selectedElements);
            this.pageOffsetDictionary.Clear();
            // Recorded after the delete; ActivePage is read again at this point.
            this.pageOffsetDictionary.Add(document.ActivePage.Name, Point2D.Empty);
        }
        /// <summary>
        /// Deletes the given element from the document.
        /// </summary>
        [Description("Deletes the given element from the document.")]
        public virtual void DeleteElement(Element element)
        {
            if (!CanDeleteElement(element))
                throw new InvalidOperationException("Cannot delete element clipping using element");
            // The clipping's own contents are discarded, so the CanPaste checks return false until
            // the next copy or cut.
            this.elements = null;
            // The element is detached by setting Container, first to its own page and then to
            // null.
            element.Container = element.Page;
            element.Container = null;
        }
        /// <summary>
        /// Deletes the elements.
        /// </summary>
        [Description("Deletes the elements.")]
        public virtual void DeleteElements(SimpleElementCollection elements)
        {
            if (!CanDeleteElements(elements))
                throw new InvalidOperationException("Cannot delete element clipping using elements");
            Page originalPage = elements[0].Page;
            // Used as a set, keyed and valued by the same container, so each nested container gets
            // only one BeginUpdate.
            Hashtable containersToEndUpdate = new Hashtable();
            // Updates are batched only for multiple elements; a single element is detached with no
            // Begin or End calls.
            if (elements.Count > 1)
            {
                originalPage.BeginUpdate(true, false, true);
                foreach (Element element in elements)
                {
                    IElementContainer container = element.Container;
                    // The page gets its own BeginUpdate above, so only containers other than the
                    // page are collected.
                    if (container != originalPage)
                    {
                        if (!containersToEndUpdate.Contains(container))
                        {
                            container.BeginUpdate(true, false, true);
                            containersToEndUpdate[container] = container;
                        }
                    }
                }
            }
            this.elements = null;
            // Every element is detached the same way as in DeleteElement.
            foreach (Element element in elements)
            {
                element.Container = element.Page;
                element.Container = null;
            }
            if (elements.Count > 1)
            {
                // Nested containers are ended before the page, the reverse of the order in which
                // they were begun.
                foreach (IElementContainer container in containersToEndUpdate.Keys)
                {
                    container.EndUpdate(true, false, true);
                }
                originalPage.EndUpdate(true, false, true);
            }
            // The table is filled only when more than one element was deleted, so a single
            // deletion never dissolves its container.
            foreach (IElementContainer container in containersToEndUpdate.Keys)
            {
                if (container != null && container.DissolveWhenEmpty && !container.AllowEmpty)
                {
                    // A container is dissolved if it is now empty, or if it is a Group left with a
                    // single element.
                    if (container.Elements.Count == 0 || ((container is Group) && container.Elements.Count == 1))
                    {
                        // Dissolving is skipped while the container is in a bulk update or has
                        // delayed collection-changed events.
                        if (!container.BulkUpdate && !container.Elements.IsCollectionChangedEventDelayed)
                        {                            
                            container.Dissolve();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Deletes the selections or active portions from the document.
        /// </summary>
        [Description("Deletes the selections or active portions from the document.")]
        public override void DeleteFromDocument(Document document)
        {
            if (!CanDeleteFromDocument(document))
                throw new InvalidOperationException("Cannot delete element clipping from the given document");
            this.elements = null;
            // A new collection built from the selection is passed, rather than
            // ActivePage.SelectedElements itself.
            PageFunctionality.DeleteElements(new SimpleElementCollection(document.ActivePage.SelectedElements));
        }
        /// <summary>
        /// Deserializes the object using the given archive.
        /// </summary>
        [Description("Deserializes the object using the given archive.")]
        public override void Deserialize(StructuredDeserializationArchive archive)
        {
            base.Deserialize(archive);
            // The version passed here matches what Serialize writes; the returned value is the
            // version found in the archive.
            int version = archive.ReadVersion((byte) 1, (byte) 0, (byte) 0, (byte) 1);
            int pageOffsetCount = archive.ReadInt32();
			// The archive constructor does not assign this table, so it is created here before the
			// stored entries are added.
			this.pageOffsetDictionary = new ElementClippingPageOffsetDictionary();
			for (int i = 0; i < pageOffsetCount; i++)
			{
				// Each entry is read as a page name followed by a Point2D, matching the pairs
				// Serialize writes.
				pageOffsetDictionary.Add(archive.ReadString(), DomSerializationHelper.ReadPoint2D(archive));
			}
            // This flag mirrors archive.Write(this.elements != null); when it is false, elements
            // keeps whatever it held before.
            if (archive.ReadBoolean())
            {
                int elementCount = archive.ReadInt32();
                this.elements = new ElementClippingDataCollection();
                for (int i = 0; i < elementCount; i++)
                {
                    this.elements.Add(archive.ReadObject() as ElementClippingData);
                }
            }
            // Older archives have no glue section, so nothing more is read for them.
            if (version < DottedVersion.BuildVersion((byte) 1, (byte) 0, (byte) 0, (byte) 1))
            {
                this.glueData = null;
            }
            else
            {
                if (archive.ReadBoolean())
                {
                    // The count is followed by plug point and connection point pairs, in the same
                    // order Serialize writes them.
                    int glueDataCount = archive.ReadInt32();
                    this.glueData = new Hashtable();
                    for (int i = 0; i < glueDataCount; i++)
                    {
                        PlugPoint plugPoint = archive.ReadObject() as PlugPoint;
                        ConnectionPoint connectionPoint = archive.ReadObject() as ConnectionPoint;
                        // Restored points are flagged the same way CollectGlueData flags them.
                        plugPoint.UsedInGlueData = true;
                        connectionPoint.UsedInGlueData = true;
                        this.glueData[plugPoint] = connectionPoint;
                    }
                }
            }
        }
        /// <summary>
        /// Extracts element point glue data from element containers.
        /// </summary>
        static void ExtractGlueDataFromContainer(PlugPoint plugPoint, ConnectionPoint connectionPoint, IElementContainer containerFromClippingData, IElementContainer containerFromPastedElements,
			ref Element elementForPlugPointFromClippingData, ref Element elementForPlugPointFromPastedElements, ref Element elementForConnectionPointFromClippingData, ref Element elementForConnectionPointFromPastedElements)
        {
            // Searches one container level; matches are by reference against the clipping-data
            // children, and counterparts are taken by name from the other container.
            foreach (Element element in containerFromClippingData.Elements)
            {
                // A slot already filled is not overwritten, so the first match wins.
                if (elementForPlugPointFromPastedElements == null && plugPoint.Owner == element)
                {
                    elementForPlugPointFromClippingData = element;
                    elementForPlugPointFromPastedElements = containerFromPastedElements.Elements[element.Name];
                }
                if (elementForConnectionPointFromPastedElements == null && connectionPoint.Owner == element)
                {
                    elementForConnectionPointFromClippingData = element;
                    elementForConnectionPointFromPastedElements = containerFromPastedElements.Elements[element.Name];
                }
                // Deeper levels are searched only while one of the pasted-side slots is still
                // empty.
                if (elementForPlugPointFromPastedElements == null || elementForConnectionPointFromPastedElements == null)
                {
                    if (element is IElementContainer)
                    {
                        // The other side's nested container is found under the same child name, so
                        // both trees must use identical names.
                        ExtractGlueDataFromContainer(plugPoint, connectionPoint, element as IElementContainer, 
                            containerFromPastedElements.Elements[element.Name] as IElementContainer, ref elementForPlugPointFromClippingData, 
                            ref elementForPlugPointFromPastedElements, ref elementForConnectionPointFromClippingData, ref elementForConnectionPointFromPastedElements);
                    }
                }
                // Returns as soon as both sides are found, which also ends the search in the
                // calling frames.
                if (elementForPlugPointFromPastedElements != null && elementForConnectionPointFromPastedElements != null)
                    return;
            }
        }
        /// <summary>
        /// Forces rerouting to element routing lines.
        /// </summary>
        static void ForceRerouting(Element element)
        {
            // Routing lines are rerouted directly and are not searched for children.
            if (element is ElementRoutingLine)
            {
                (element as ElementRoutingLine).Reroute(false);
                return;
            }
            else if (element is IElementContainer)
            {
                // Containers are searched recursively; an element that is neither a routing line
                // nor a container is left alone.
                foreach (Element childElement in (element as IElementContainer).Elements)
                    ForceRerouting(childElement);
            }
        }
        /// <summary>
        /// Pastes the clipping to the container.
        /// </summary>
        [Description("Pastes the clipping to the container.")]
        public virtual ArrayList PasteToContainer(ElementContainer container, ref int index)
        {
            // An empty override means pasted elements keep the names their clipping data gives
            // them.
            return PasteToContainer(container, String.Empty, ref index);
        }
        /// <summary>
        /// Pastes the clipping to the container.
        /// </summary>
        [Description("Pastes the clipping to the container.")]
		public virtual ArrayList PasteToContainer(ElementContainer container, string nameOverride, ref int index)
        {
            if (!CanPasteToContainer(container))
                throw new InvalidOperationException("Cannot paste element clipping to container");
            // All items are pasted inside one update block, and the finally clause ends it even if
            // a paste throws.
            container.BeginUpdate(true, false, true);
            ArrayList pastedElements = new ArrayList();
            try
            {
                foreach (ElementClippingData elementClippingData in elements)
                {
                    // index is passed by reference to each item's paste, so each item can see any
                    // change made by the one before it.
                    Element pastedElement = elementClippingData.PasteToContainer(container, ref index);
					// The new name is made unique among the elements of the container the pasted
					// element ended up in.
					if (nameOverride.Length > 0)
						pastedElement.Name = ObjectNameGenerator.CreateUniqueObjectName(pastedElement, pastedElement.Container.Elements, nameOverride);
                    pastedElements.Add(pastedElement);
                }
            }
            finally
            {
                container.EndUpdate(true, false, true);
            }
            // Gluing waits until every item is pasted, because ApplyGlueData may pair any clipping
            // item with any pasted one; this is also the only path that reroutes lines.
            if (this.glueData != null)
            {
                container.BeginUpdate(true, false, true);
                try
                {
                    ApplyGlueData(this.glueData, this.elements, new SimpleElementCollection(pastedElements));
                }
                finally
                {
                    container.EndUpdate(true, false, true);
                }
            }
            // The list is in clipping order, which is the order ApplyGlueData was given.
            return pastedElements;
        }
        /// <summary>
        /// Pastes the clipping to the document.
        /// </summary>
        [Description("Pastes the clipping to the document.")]
        public override ArrayList PasteToDocument(Document document)
        {
            if (!CanPasteToDocument(document))
                throw new InvalidOperationException("Cannot paste element clipping to document");
            // A paste into the document starts at index 0 on the active page and uses the page's
            // stored offset.
            int index = 0;
            return PasteToPage(document.ActivePage, ref index);
        }
        /// <summary>
        /// Pastes the clipping to the document, centered on a given location.
        /// </summary>
        [Description("Pastes the clipping to the document, centered on a given location.")]
        public virtual ArrayList PasteToDocument(Document document, Point2D location)
        {
            if (!CanPasteToDocument(document))
                throw new InvalidOperationException("Cannot paste element clipping to document");
            int index = 0;
            // This overload centres the pasted set on location and leaves the page offset table
            // untouched.
            return PasteToPage(document.ActivePage, ref index, location);
        }
        /// <summary>
        /// Pastes the clipping to the page.
        /// </summary>
        [Description("Pastes the clipping to the page.")]
        public virtual ArrayList PasteToPage(Page page, ref int index)
        {
            return PasteToPage(page, String.Empty, ref index);
        }
        /// <summary>
        /// Pastes the clipping to the page.
        /// </summary>
        [Description("Pastes the clipping to the page.")]
		public virtual ArrayList PasteToPage(Page page, string nameOverride, ref int index)
        {
            if (!CanPasteToPage(page))
                throw new InvalidOperationException("Cannot paste element clipping to page");
            Point2D pastedElementOffset = Point2D.Empty;
            // Repeated pastes onto a recorded page move further each time. On an 800 by 1000 page,
            // the first shift is (20, 25), the next is (40, 50), and so on.
            if (this.pageOffsetDictionary.Contains(page.Name))
            {
                pastedElementOffset = this.pageOffsetDictionary[page.Name];
                // Point2D.Empty marks a page that has been recorded but not yet shifted, so the
                // first step starts from a fresh point.
                if (pastedElementOffset == Point2D.Empty)
                {
                    pastedElementOffset = new Point2D();
                    pastedElementOffset.X = page.PageSize.LogicalSize.Width / 40;
                    pastedElementOffset.Y = page.PageSize.LogicalSize.Height / 40;
                }
                else
                {
                    pastedElementOffset.X = pastedElementOffset.X + page.PageSize.LogicalSize.Width / 40;
                    pastedElementOffset.Y = pastedElementOffset.Y + page.PageSize.LogicalSize.Height / 40;
                }
                // The advanced offset is stored so the next paste onto this page moves one step
                // further.
                this.pageOffsetDictionary[page.Name] = pastedElementOffset;
            }
            else
            {
                // A page that is not recorded is pasted onto without a shift the first time; later
                // pastes onto it are shifted.
                this.pageOffsetDictionary.Add(page.Name, Point2D.Empty);
            }
            page.BeginUpdate(true, false, true);
            ArrayList pastedElements = new ArrayList();
            try
            {
                foreach (ElementClippingData elementClippingData in elements)
                {
                    Element pastedElement = null;
                    // With no offset, the plain Paste is used instead of PasteWithOffset.
                    if (pastedElementOffset != Point2D.Empty)
                    {
                        pastedElement = elementClippingData.PasteWithOffset(page, ref index, pastedElementOffset);
                    }
                    else
                    {
                        pastedElement = elementClippingData.Paste(page, ref index);
                    }
					// As in PasteToContainer, uniqueness is checked against the pasted element's
					// actual container.
					if (nameOverride.Length > 0)
						pastedElement.Name = ObjectNameGenerator.CreateUniqueObjectName(pastedElement, pastedElement.Container.Elements, nameOverride);
                    pastedElements.Add(pastedElement);
                }
            }
            finally
            {
                page.EndUpdate(true, false, true);
            }
            // Glue is applied in a second update block, after all items exist on the page.
            if (this.glueData != null)
            {
                page.BeginUpdate(true, false, true);
                try
                {
                    ApplyGlueData(this.glueData, this.elements, new SimpleElementCollection(pastedElements));
                }
                finally
                {
                    page.EndUpdate(true, false, true);
                }
            }
            return pastedElements;
        }
        /// <summary>
        /// Pastes the clipping to the document.
        /// </summary>
        [Description("Pastes the clipping to the document.")]
        public virtual ArrayList PasteToPage(Page page, ref int index, Point2D location)
        {
            return PasteToPage(page, String.Empty, ref index, location);
        }
        /// <summary>
        /// Pastes the clipping to the document.
        /// </summary>
        [Description("Pastes the clipping to the document.")]
        public virtual ArrayList PasteToPage(Page page, string nameOverride, ref int index, Point2D location)
        {
            if (!CanPasteToPage(page))
                throw new InvalidOperationException("Cannot paste element clipping to page");
            // Union is applied over every item's bounds, giving one box around the whole clipping.
            Rectangle2D bounds = Rectangle2D.Empty;
            foreach (ElementClippingData elementClippingData in elements)
            {
                Rectangle2D elementBounds = elementClippingData.Element.Bounds;
                bounds.Union(elementBounds);
            }
            // Moves the centre of that box onto location. With bounds X 100, Y 50, W 200, H 100
            // and location (300, 300), the offset is (100, 200), so the centre (200, 100) lands on
            // (300, 300).
            Point2D pastedElementOffset = location;
            pastedElementOffset.X -= bounds.X;
            pastedElementOffset.Y -= bounds.Y;
            pastedElementOffset.X -= bounds.Width / 2;
            pastedElementOffset.Y -= bounds.Height / 2;
            page.BeginUpdate(true, false, true);
            ArrayList pastedElements = new ArrayList();
            try
            {
                foreach (ElementClippingData elementClippingData in elements)
                {
                    Element pastedElement = null;
                    // If the computed offset happens to equal Point2D.Empty, the plain Paste is
                    // used.
                    if (pastedElementOffset != Point2D.Empty)
                    {
                        pastedElement = elementClippingData.PasteWithOffset(page, ref index, pastedElementOffset);
                    }
                    else
                    {
                        pastedElement = elementClippingData.Paste(page, ref index);
                    }
					// Here uniqueness is checked against page.Elements rather than the element's
					// own container.
					if (nameOverride.Length > 0)
						pastedElement.Name = ObjectNameGenerator.CreateUniqueObjectName(pastedElement, page.Elements, nameOverride);
                    pastedElements.Add(pastedElement);
                }
            }
            finally
            {
                page.EndUpdate(true, false, true);
            }
            // Glue is applied the same way as in the other paste overloads.
            if (this.glueData != null)
            {
                page.BeginUpdate(true, false, true);
                try
                {
                    ApplyGlueData(this.glueData, this.elements, new SimpleElementCollection(pastedElements));
                }
                finally
                {
                    page.EndUpdate(true, false, true);
                }
            }
            return pastedElements;
        }
        /// <summary>
        /// Serializes the object using the given archive.
        /// </summary>
        [Description("Serializes the object using the given archive.")]
        public override void Serialize(StructuredSerializationArchive archive)
        {
            base.Serialize(archive);
            // Deserialize reads the sections in this order: offsets, then elements, then glue.
            archive.WriteVersion((byte) 1, (byte) 0, (byte) 0, (byte) 1);
            archive.Write(this.pageOffsetDictionary.Count);
            foreach (DictionaryEntry entry in this.pageOffsetDictionary)
            {
                archive.Write(entry.Key as string);
                DomSerializationHelper.WritePoint2D(archive, (Point2D) entry.Value);
            }
            // A flag comes before the elements, so a clipping with no elements still round-trips.
            archive.Write(this.elements != null);
            if (this.elements != null)
            {
                archive.Write(this.elements.Count);
                foreach (ElementClippingData elementClippingData in this.elements)
                {
                    archive.WriteObject(elementClippingData);
                }
            }
            // Each glue pair is written key first and value second, which is the order Deserialize
            // reads it back.
            archive.Write(this.glueData != null);
            if (this.glueData != null)
            {
                archive.Write(this.glueData.Count);
                foreach (object plugPoint in this.glueData.Keys)
                {
                    archive.WriteObject(plugPoint);
                    archive.WriteObject(this.glueData[plugPoint]);
                }
            }
        }
        #region Public Properties
        /// <summary>
        /// The ElementClippingDataCollection of elements for this clipping.
        /// </summary>
        [MergableProperty(false)]
        [Description("The ElementClippingDataCollection of elements for this clipping.")]
        public ElementClippingDataCollection Elements
        {
            get
            {
                // Null until a copy or cut, or deserialization of stored elements, and null again
                // after any delete call.
                return this.elements;
            }
        }
        /// <summary>
        /// The ElementClippingPageOffsetDictionary for this clipping.
        /// </summary>
        [XmlIgnore]
        [Description("The ElementClippingPageOffsetDictionary for this clipping.")]
        public ElementClippingPageOffsetDictionary PageOffsetDictionary
        {
            get 
            {
                // Marked XmlIgnore, so XML serialization leaves it out; Serialize writes its
                // entries to the archive instead.
                return this.pageOffsetDictionary;
            }
        }
        #endregion
    }
}
