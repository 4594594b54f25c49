/*
 * Keeps a group's bounding rectangle fitted to its child elements and passes style changes on to
 * the children. Add, remove, size or position, and visibility notifications call
 * NormalizeBoundingRectangle(false) when NormalizeAutomatically is on, the group is not
 * deserializing and the Elements collection's change events are not delayed. A whole-collection
 * refresh does the same without the delay check. During undo or redo, the size, visibility and
 * refresh handlers skip normalization, while add and remove re-normalize every enclosing group
 * instead. Style reaches children through the Style setter or, for one changed local sub-property,
 * by setting the same value through reflection, and the normalization flag is cloned and
 * serialized behind a version check.
 */
using IxdaLio.DrariRix.Geometry2D;
using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Actions;
using IxdaLio.Utility;
using IxdaLio.ToolboxCore;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix;
using System.Data;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// GroupElement is an element that contains other elements, whose bounding rectangle is automatically computed
    /// as a collective bounding rectangle for all contained elements.
    /// </summary>
    public class Group : ElementContainer, ITraversableHierarchicalObject, IHierarchicalObject, ICloneable
    {
        #region Private members...

        private bool normalizeAutomatically;

        #endregion

        #region Public constructors...

        /// <summary>
        /// Constructor.
        /// </summary>
        public Group() : base()
        {
            normalizeAutomatically = true;
        }

        /// <summary>
        /// Create a Group with the bounding rectangle specified.
        /// </summary>
        /// <param name="boundingRect">bounding rectangle</param>
        public Group(Rectangle2D boundingRect) : base(boundingRect)
        {
            normalizeAutomatically = true;
        }

        #endregion

        #region Constructors and destructor...

        [Description("Constructor.")]
        protected Group(IxdaLio.Serialization.StructuredDeserializationArchive archive)
            : base(archive)
        {
            normalizeAutomatically = true;
        }

        #endregion Constructors and destructor...

        #region Members and property accessors handling group membership...

        /// <summary>
        /// A group can be ungrouped only when it is not Locked and CanRemove allows removing it;
        /// failing either check returns false.
        /// </summary>
        public virtual bool CanUngroup()
        {
            if (Locked) return false;
            if (!CanRemove()) return false;
            return true;
        }

        #endregion Members and property accessors handling group membership...

        #region Members and property accessors handling behavioral aspect of group...

        /// <summary>
        /// Writes the flag straight into the clone's field, so the setter does not run and the copy
        /// gets no property events or immediate normalization.
        /// </summary>
        protected override void CloneInternals(BaseObject shallowCopy, bool resetNontransferableData)
        {
            base.CloneInternals(shallowCopy, resetNontransferableData);

            if (shallowCopy is Group)
                (shallowCopy as Group).normalizeAutomatically = NormalizeAutomatically;
        }

        [Description("Deserializes the object info part for the element.")]
        protected override void DeserializeObjectInfo(IxdaLio.Serialization.StructuredDeserializationArchive archive)
        {
            base.DeserializeObjectInfo(archive);

            if (archive.ReadVersion(1, 0, 0, 1) > DottedVersion.BuildVersion(1, 0, 0, 0))
                normalizeAutomatically = archive.ReadBoolean();
            else
                normalizeAutomatically = false;
        }

        /// <summary>
        /// An empty group is only detached by clearing Container. Otherwise the page's selection is
        /// copied, the group is ungrouped, and the copy is reapplied without any element that is no
        /// longer on the same page; if nothing remains, the page selection is cleared.
        /// </summary>
        public override void Dissolve()
        {
            if (Elements.Count == 0)
                Container = null;
            else
            {
                Page page = Page;
                // The copy keeps the selection as it stood before UngroupElement runs; with no
                // page, no selection is restored afterwards.
                SimpleElementCollection selectedElements = page != null ? new SimpleElementCollection(Page.SelectedElements) : null;
                ElementFunctionality.UngroupElement(this);

                if (selectedElements != null)
                {
                    // Walks backwards so that RemoveAt does not shift entries that are still to be
                    // checked.
                    for (int candidateIndex = selectedElements.Count - 1; candidateIndex >= 0; candidateIndex--)
                        if (selectedElements[candidateIndex].Page != page)
                            selectedElements.RemoveAt(candidateIndex);

                    if (selectedElements.Count > 0)
                        PageFunctionality.SelectElements(selectedElements);
                    else
                        PageFunctionality.ClearElementSelections(page);
                }
            }
        }

        /// <summary>
        /// Throws ArgumentNullException for a null element before the base handler runs.
        /// </summary>
        protected override void OnAddElement(Element element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            base.OnAddElement(element);

            // Nothing is adjusted while deserializing, with normalization off, or while collection
            // events are delayed.
            if (!Deserializing && NormalizeAutomatically && !Elements.IsCollectionChangedEventDelayed)
            {
                Document document = Document;
                // Action recording is switched off so the bounds adjustment is not recorded as an
                // action of its own; the finally block switches it back on even if normalization
                // throws.
                if (document != null)
                    document.RecordingActions = false;

                try
                {
                    NormalizeBoundingRectangle(false);
                }
                finally
                {
                    if (document != null)
                        document.RecordingActions = true;
                }

                if (Application != null)
                {
                    // During undo or redo, the size, position and visibility handlers skip
                    // normalization. So here each enclosing Group with the flag on is normalized
                    // explicitly, moving outward through Container until the container is not a
                    // Group.
                    if (Application.CurrentInteractiveOperation == InteractiveOperation.Undo || Application.CurrentInteractiveOperation == InteractiveOperation.Redo)
                    {
                        for (Group group = (Container as Group); group != null; group = (group.Container as Group))
                        {
                            if (group.NormalizeAutomatically)
                                group.NormalizeBoundingRectangle(false);
                        }
                    }
                }
            }
        }

        protected override void OnCollectionChanged(BaseObject source, CollectionChangeEventArgs e)
        {
            // A Refresh with no element refers to the whole Elements collection, and the bounds
            // are recomputed once for it unless an undo or redo is running. Unlike the other
            // handlers, this path does not check for delayed events.
            if (!Deserializing && source == Elements && e.Action == CollectionChangeAction.Refresh && e.Element == null && NormalizeAutomatically)
            {
                if (Application == null || (Application.CurrentInteractiveOperation != InteractiveOperation.Undo && Application.CurrentInteractiveOperation != InteractiveOperation.Redo))
                    NormalizeBoundingRectangle(false);
            }

            base.OnCollectionChanged(source, e);
        }

        protected override void OnElementSizePositionChanged(Element element)
        {
            base.OnElementSizePositionChanged(element);

            // Only direct children count; a notification for an element whose Container is some
            // other object is ignored.
            if (!Deserializing && element.Container == this && NormalizeAutomatically && !Elements.IsCollectionChangedEventDelayed)
            {
                if (Application == null || (Application.CurrentInteractiveOperation != InteractiveOperation.Undo && Application.CurrentInteractiveOperation != InteractiveOperation.Redo))
                    NormalizeBoundingRectangle(false);
            }
        }

        protected override void OnElementVisibilityChanged(Element element)
        {
            // Uses the same conditions as size and position changes, because showing or hiding a
            // child can change the collective bounds.
            if (!Deserializing && element.Container == this && NormalizeAutomatically && !Elements.IsCollectionChangedEventDelayed)
            {
                if (Application == null || (Application.CurrentInteractiveOperation != InteractiveOperation.Undo && Application.CurrentInteractiveOperation != InteractiveOperation.Redo))
                    NormalizeBoundingRectangle(false);
            }
        }

        /// <summary>
        /// Mirrors OnAddElement after the element has been removed: null check, recording suspended
        /// during normalization, and the outward walk through enclosing groups during undo or redo.
        /// </summary>
        protected override void OnRemoveElement(Element element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            base.OnRemoveElement(element);

            if (!Deserializing && NormalizeAutomatically && !Elements.IsCollectionChangedEventDelayed)
            {
                Document document = Document;
                if (document != null)
                    document.RecordingActions = false;

                try
                {
                    NormalizeBoundingRectangle(false);
                }
                finally
                {
                    if (document != null)
                        document.RecordingActions = true;
                }

                if (Application != null)
                {
                    if (Application.CurrentInteractiveOperation == InteractiveOperation.Undo || Application.CurrentInteractiveOperation == InteractiveOperation.Redo)
                    {
                        for (Group group = (Container as Group); group != null; group = (group.Container as Group))
                        {
                            if (group.NormalizeAutomatically)
                                group.NormalizeBoundingRectangle(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a change to one local basic-type property inside this group's Style by setting
        /// the same value on each child's style, found along the same property path. The change is
        /// skipped while deserializing or during undo and redo.
        /// </summary>
        protected override void OnStyleChanged(object sender, StylePropertyValueChangedEventArgs e)
        {
            if (!Deserializing)
            {
                if (Application == null || (Application.CurrentInteractiveOperation != InteractiveOperation.Undo && Application.CurrentInteractiveOperation != InteractiveOperation.Redo))
                {
                    BaseStyleProperty subProperty = e.Source;

                    if ((subProperty is IBasicTypeStyleProperty) && (subProperty as IBasicTypeStyleProperty).IsLocal)
                    {
                        if (BaseStyleProperty.IsDescendantStyleProperty(Style, subProperty))
                        {
                            object newValue = (subProperty as IBasicTypeStyleProperty).Current;
                            ArrayList hierarchy = new ArrayList();
                            // Collects property names from the changed property up toward the
                            // root, leaving out the root itself. For a change at Style.Fill.Color,
                            // the list is Color, Fill.
                            for (BaseStyleProperty parent = subProperty; parent.Parent != null; parent = parent.Parent)
                                hierarchy.Add(parent.Name);

                            foreach (Element child in Elements)
                            {
                                BaseStyleProperty childStyle = child.Style;
                                // Walks the path from the root end. With Color, Fill, it first
                                // reads Fill from the child's style by reflection, then sets Color
                                // on that object; if any child's style lacks a property on the
                                // path, a plain Exception is thrown.
                                for (int hierarchyIndex = hierarchy.Count - 1; hierarchyIndex >= 0; hierarchyIndex--)
                                {
                                    string subName = (string)hierarchy[hierarchyIndex];
                                    System.Reflection.PropertyInfo pInfo = childStyle.GetType().GetProperty(subName);
                                    if (pInfo == null)
                                        throw new Exception("Failed to find style property " + subName);
                                    if (hierarchyIndex > 0)
                                        childStyle = (BaseStyleProperty)pInfo.GetValue(childStyle, null);
                                    else
                                        pInfo.SetValue(childStyle, newValue, null);
                                }
                            }
                        }
                    }
                }
            }

            // The base handler runs after the children are updated, and it also runs in the cases
            // where propagation is skipped.
            base.OnStyleChanged(sender, e);
        }

        [Description("Serializes the object info part for the element.")]
        protected override void SerializeObjectInfo(IxdaLio.Serialization.StructuredSerializationArchive archive)
        {
            base.SerializeObjectInfo(archive);

            archive.WriteVersion(1, 0, 0, 1);

            archive.Write(normalizeAutomatically);
        }

        #endregion Members and property accessors handling behavioral aspect of group...

        #region Public properties...

        /// <summary>
        /// Setting the current value does nothing. Turning the flag on normalizes at once unless
        /// collection events are delayed, while turning it off leaves the current bounds as they
        /// are; changing and changed events surround the update.
        /// </summary>
        [Category("Behavior")]
        [Recordable(true)]
        [Description("Flag that specifies whether the bounding rectangle will be automatically normalized each time there is an event that could result in change to the overall size of the contained elements.")]
        [DefaultValue(true)]
        public bool NormalizeAutomatically
        {
            get { return normalizeAutomatically; }
            set
            {
                if (normalizeAutomatically != value)
                {
                    RaisePropertyChangingEvent("NormalizeAutomatically");

                    normalizeAutomatically = value;

                    if (normalizeAutomatically && !Elements.IsCollectionChangedEventDelayed)
                        NormalizeBoundingRectangle(false);

                    RaisePropertyChangedEvent("NormalizeAutomatically");
                }
            }
        }

        /// <summary>
        /// Reports true in every case and is hidden and read-only in property grids.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public override bool DissolveWhenEmpty
        {
            get { return true; }
        }

        [InvalidateOnChanged(true)]
        [InvalidateOnChanging(true)]
        public override Style Style
        {
            get
            {
                return base.Style;
            }
            set
            {
                // Read before assigning, so the choice below uses the state from before the new
                // style was set.
                bool useTemporaryStyle = UsingTemporaryStyle;

                base.Style = value;

                if (!InitializingStyle && !Deserializing)
                {
                    // Each child's style is handed to Style.CopyValue. When the group was on a
                    // temporary style, only children that are also on one take part, and nothing
                    // is passed on while the style is initializing or the group is deserializing.
                    foreach (Element child in Elements)
                    {
                        if (!useTemporaryStyle || child.UsingTemporaryStyle)
                            Style.CopyValue(child.Style);
                    }
                }
            }
        }
        #endregion
    }
}
