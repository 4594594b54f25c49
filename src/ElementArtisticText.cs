/*
 * Holds a block of artistic text positioned by a layout rectangle, and rebuilds its drawable
 * ArtisticText geometry only when needed. The geometry is built lazily from Text, the style font
 * and the layout rectangle whenever a dirty flag is set. Text edits, font style changes, layout
 * rectangle changes and deserialization set that flag. Raising the flag clears the cached bounds,
 * geometry and render area and raises render-area events. Move, Scale and Size all work by
 * replacing the layout rectangle through one setter, which raises the change events. A context
 * menu entry converts one or many selected elements to paragraph text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
using IxdaLio.Utility;


namespace IxdaLio.DrariRix
{
    [Description("Artistic text")]
    public class ElementArtisticText : PrimitiveElement, ITraversableHierarchicalObject, ICloneable
    {
        /// <summary>
        /// Cached geometry returned by InternalGeometry; it is null until the first read and is
        /// cleared again by ExecuteDispose.
        /// </summary>
        private ArtisticText internalGeometry;
        private Rectangle2D layoutRect;
        /// <summary>
        /// Dirty flag for internalGeometry. Constructors assign this field directly rather than the
        /// property, so no render-area events or cache removals happen during construction.
        /// </summary>
        private bool needUpdateInternalGeometry;
        public ElementArtisticText()
        {
            needUpdateInternalGeometry = true;
            layoutRect = Rectangle2D.Empty;
        }
        /// <summary>
        /// Only the bounding rectangle and text are copied; the passed geometry object is not kept,
        /// and the font used on rebuild comes from Style.TextProperties.Font.
        /// </summary>
        public ElementArtisticText(ArtisticText artisticText)
        {
            needUpdateInternalGeometry = true;
            layoutRect = artisticText.BoundingRectangle;
            Text = artisticText.Text;
        }
        /// <summary>
        /// The layout rectangle is left to DeserializeData; the flag forces a geometry rebuild on
        /// first access.
        /// </summary>
        [Description("Constructor.")]
        protected ElementArtisticText(StructuredDeserializationArchive archive)
            : base(archive)
        {
            needUpdateInternalGeometry = true;
        }
        public ElementArtisticText(string text)
        {
            needUpdateInternalGeometry = true;
            layoutRect = Rectangle2D.Empty;
            Text = text;
        }
        public ElementArtisticText(string text, Rectangle2D layoutRect)
        {
            needUpdateInternalGeometry = true;
            this.layoutRect = layoutRect;
            Text = text;
        }
        /// <summary>
        /// Both conversions report false, matching ConvertToClosedFigure and ConvertToOpenFigure,
        /// which throw NotSupportedException.
        /// </summary>
        public override bool CanConvertToClosedFigure()
        {
            return false;
        }
        public override bool CanConvertToOpenFigure()
        {
            return false;
        }
        public override void CompleteContextMenu(IList activeObjects,
            ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
        {
            base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation,
                menu);

            if (context == ContextMenuContext.Element)
            {
                // Enabled starts from this element alone. With several context objects, any object
                // that is not artistic text disables the item and stops the loop; otherwise the
                // item turns on if any object can be converted. Example: three artistic texts
                // where only the third is convertible gives true.
                bool enabled = CanBeConverted();
                if (ContextMenuObjects.Count > 1)
                {
                    foreach (object ctxobj in ContextMenuObjects)
                    {
                        if (!(ctxobj is ElementArtisticText))
                        {
                            enabled = false;
                            break;
                        }
                        if (!enabled && (ctxobj as ElementArtisticText).CanBeConverted())
                        {
                            enabled = true;
                        }
                    }
                }

                if (enabled)
                {
                    // The separator is inserted only when older items exist, and it goes at index
                    // 1 so that it sits between the new item at index 0 and those items.
                    bool hadItems = (menu.MenuItems.Count > 0);
                    MenuItem toplp = new MenuItem("To paragraph text",
                        new EventHandler(OnContextMenuToParagraphTextClicked));
                    menu.MenuItems.Add(0, toplp);
                    if (hadItems)
                    {
                        menu.MenuItems.Add(1, new MenuItem("-"));
                    }
                }
            }
        }

        public override Element ConvertToClosedFigure()
        {
            throw new NotSupportedException(
                "Conversion to closed figure is not supported - element already represents closed figure");
        }

        public override Element ConvertToOpenFigure()
        {
            throw new NotSupportedException("Conversion to open figure is not supported");
        }
        [Description("Deserializes the data part for the element.")]
        protected override void DeserializeData(StructuredDeserializationArchive archive)
        {
            base.DeserializeData(archive);
            if (archive.ReadVersion(1, 0, 0, 1) < DottedVersion.BuildVersion(1, 0, 0, 1))
            {
                layoutRect = (Rectangle2D)archive.ReadObject();
            }
            else
            {
                layoutRect = DomSerializationHelper.ReadRectangle2D(archive);
            }
            // Forces the next InternalGeometry read to rebuild from the loaded rectangle, text and
            // font.
            NeedUpdateInternalGeometry = true;
        }
        protected internal override void DrawShape(IRenderEngine engine)
        {
            // DrawText below draws nothing, so the text appears only through this geometry.
            Rendering.DrawGeometryPrimitive(engine, InternalGeometry as ArtisticText);
        }
        protected internal override void DrawText(IRenderEngine engine)
        {
        }
        protected override void ExecuteDispose()
        {
            internalGeometry = null;
            base.ExecuteDispose();
        }

        protected internal override IGeometryPrimitive[] GetGeometry(bool includeElementText)
        {
            // This key is the same one that NeedUpdateInternalGeometry removes, so setting the
            // dirty flag discards the stored array.
            const string cacheKey = "ElementGeometry";
            IGeometryPrimitive[] primitives;
            if (Cache.Contains(cacheKey))
            {
                // Array.Clone is shallow. Callers may replace entries without touching the cached
                // array, but they share the primitive object stored inside it.
                return ((primitives = Cache[cacheKey] as IGeometryPrimitive[]).Clone() as IGeometryPrimitive[]);
            }
            // The cache stores a clone of InternalGeometry, so a later rebuild of internalGeometry
            // does not alter the cached entry.
            primitives = (IGeometryPrimitive[])new IGeometryPrimitive[] { InternalGeometry.Clone() as IGeometryPrimitive };
            Cache.Add(cacheKey, primitives, false);
            return (IGeometryPrimitive[])(primitives.Clone() as IGeometryPrimitive[]);
        }

        public override bool Move(IMeasurementUnit offsetX, IMeasurementUnit offsetY)
        {
            // A zero offset skips the CanMove check and reports success without touching the
            // rectangle.
            if (offsetX.Value != 0.0 || offsetY.Value != 0.0)
            {
                if (!CanMove(offsetX, offsetY))
                {
                    return false;
                }

                // The offset is passed through GetInvertedVector before it is applied to the
                // layout rectangle.
                Point2D offset = GetInvertedVector(new Point2D(offsetX, offsetY));
                Rectangle2D bounds = InternalLayoutRectangle;
                bounds.Offset(offset);

                // The flag is set only for the duration of the setter and is reset in finally,
                // even if a change event handler throws.
                KeepCachedGeometryOnMove = true;
                try
                {
                    InternalLayoutRectangle = bounds;
                }
                finally
                {
                    KeepCachedGeometryOnMove = false;
                }
            }
            return true;
        }

    [Description("Handles the MenuItem Click event for the context menu 'To paragraph text' item.")]
        private void OnContextMenuToParagraphTextClicked(object sender, EventArgs e)
        {
            // With a single object no atomic action is started and sessionId stays empty. With
            // several objects, all conversions are wrapped in one atomic action.
            Guid sessionId = Guid.Empty;
            bool delayCollectionChanges = false;
            IElementContainer container = Container;
            Page page = Page;
            if (ContextMenuObjects.Count > 1)
            {
                sessionId = DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(
                    sessionId, "Convert to paragraph text",
                    "Convert a set of artistic text elements to paragraph text elements");
                // Batching of collection notifications applies when more than 30 objects are
                // selected, or when more than 10 are selected and they exceed half the container.
                // Example: 12 of 20 elements gives 12 > 10 and 12 > 10, so updates are delayed; 12
                // of 40 gives 12 > 20, which is false, so they are not. The half uses integer
                // division, so 21 elements gives 10.
                delayCollectionChanges = ((ContextMenuObjects.Count > 30) ||
                    ((ContextMenuObjects.Count >
                    (container.Elements.Count / 2)) && (ContextMenuObjects.Count > 10)));
                if (delayCollectionChanges)
                {
                    // This pairs with the calls after the loop, which release in reverse order:
                    // selection events first, then EndUpdate.
                    container.BeginUpdate(true, false, true);
                    page.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }
            // foreach casts every context object, so a non-ElementArtisticText entry would throw
            // InvalidCastException. Entries that cannot be converted are skipped.
            foreach (ElementArtisticText el in ContextMenuObjects)
            {
                if (el.CanBeConverted())
                {
                    PrimitiveElementFunctionality.ConvertToParagraphText(el, true);
                }
            }
            if (ContextMenuObjects.Count > 1)
            {
                if (delayCollectionChanges)
                {
                    page.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }
                ActionUtility.RaiseEndAtomicActionEvent(sessionId, false);
            }
        }

        protected override void OnPropertyChanged(BaseObject source, PropertyChangedEventArgs e)
        {
            // Changes during deserialization are ignored here; DeserializeData sets the flag
            // itself once loading is done.
            if (!Deserializing)
            {
                // Only this element's own Text property invalidates the geometry; changes
                // forwarded from other sources do not.
                if ((source == this) && (e.PropertyName == "Text"))
                {
                    NeedUpdateInternalGeometry = true;
                }
            }
            base.OnPropertyChanged(source, e);
        }
        protected override void OnStyleChanged(object sender, StylePropertyValueChangedEventArgs e)
        {
            if (!Deserializing)
            {
                BaseStyleProperty source = e.Source;
                // Of all style changes, only the Font of a TextProperties parent affects the
                // geometry.
                if ((source.Parent is TextProperties) && (source.Name == "Font"))
                {
                    NeedUpdateInternalGeometry = true;
                }
            }
            base.OnStyleChanged(sender, e);
        }
        public override bool Scale(float scaleX, float scaleY, Point2D point)
        {
            // Identity scaling returns true without calling CanScale. Otherwise the fixed point is
            // mapped through GetInvertedPoint and the rectangle is scaled about it.
            if ((scaleX != 1f) || (scaleY != 1f))
            {
                if (!CanScale(scaleX, scaleY, point))
                {
                    return false;
                }
                point = GetInvertedPoint(point);
                Rectangle2D bounds = InternalLayoutRectangle;
                bounds.Scale(scaleX, scaleY, point);
                InternalLayoutRectangle = bounds;
            }
            return true;
        }
        [Description("Serializes the data part for the element.")]
        protected override void SerializeData(StructuredSerializationArchive archive)
        {
            base.SerializeData(archive);
            // This is always the current format; DeserializeData's else branch reads it.
            archive.WriteVersion(1, 0, 0, 1);
            DomSerializationHelper.WriteRectangle2D(archive, layoutRect);
        }
        [Recordable(false), Browsable(false)]
        public override string FriendlyTypeName
        {
            get
            {
                string displayName = "ArtisticText";
                string friendlyTypeName = base.FriendlyTypeName;
                // The built-in name "ArtisticText" is used only when the base returns the bare
                // type name; any other base name is kept.
                if (!(friendlyTypeName != GetType().Name))
                {
                    return displayName;
                }
                return friendlyTypeName;
            }
        }
        [Browsable(false), Hookable(false), Recordable(false)]
        protected internal override IGeometryPrimitive InternalGeometry
        {
            get
            {
                // The flag is cleared before the rebuild. Setting it to false raises no events and
                // removes no cache entries.
                if ((internalGeometry == null) || NeedUpdateInternalGeometry)
                {
                    NeedUpdateInternalGeometry = false;
                    internalGeometry = new ArtisticText(Text, Style.TextProperties.Font, InternalLayoutRectangle);
                }
                return internalGeometry;
            }
            set
            {
                // The value must be an ArtisticText; any other type leaves artisticText null and
                // throws NullReferenceException on the next line. Only its rectangle and text are
                // taken.
                ArtisticText artisticText = value as ArtisticText;
                InternalLayoutRectangle = artisticText.BoundingRectangle;
                Text = artisticText.Text;
            }
        }
        [Description("Text layout rectangle."), RecordingCollapsible(true), Browsable(false),
        Category("Size and location"), MergableProperty(false), Recordable(true)]
        protected internal Rectangle2D InternalLayoutRectangle
        {
            get
            {
                return layoutRect;
            }
            set
            {
                // Assigning an equal rectangle raises nothing. Changing events fire before the
                // assignment and changed events fire after it, in mirrored order.
                if (layoutRect != value)
                {
                    RaisePropertyChangingEvent("InternalGeometry");
                    RaisePropertyChangingEvent("InternalLayoutRectangle");
                    RaiseSizePositionChangingEvent();
                    layoutRect = value;
                    NeedUpdateInternalGeometry = true;
                    RaiseSizePositionChangedEvent();
                    RaisePropertyChangedEvent("InternalLayoutRectangle");
                    RaisePropertyChangedEvent("InternalGeometry");
                }
            }
        }
        [Recordable(false)]
        protected bool NeedUpdateInternalGeometry
        {
            get
            {
                return needUpdateInternalGeometry;
            }
            set
            {
                // Only a transition to true does work: the Bounds, ElementGeometry and RenderArea
                // cache entries are removed between the RenderAreaChanging and RenderAreaChanged
                // events.
                if (needUpdateInternalGeometry != value)
                {
                    if (value)
                    {
                        RaiseRenderAreaChangingEvent();
                        Cache.Remove("Bounds", false);
                        Cache.Remove("ElementGeometry", true);
                        Cache.Remove("RenderArea", true);
                    }
                    needUpdateInternalGeometry = value;
                    if (value)
                    {
                        RaiseRenderAreaChangedEvent();
                    }
                }
            }
        }
        [Recordable(false), Browsable(false)]
        public override ElementShapeType ShapeType
        {
            get
            {
                return ElementShapeType.TwoDimensional;
            }
        }
        public override Size2D Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                // Negative sizes are rejected before any event is raised.
                if ((value.Width < MeasurementUnit.Empty) || (value.Height < MeasurementUnit.Empty))
                {
                    throw new ArgumentException("Element width and height must be non-negative.", "value");
                }
                RaisePropertyChangingEvent("Size");
                bool nonchanged = true;
                if (Size != value)
                {
                    // When both widths are non-empty the factor comes from Scale; when only one is
                    // empty it is 0; when both are empty it is 1, meaning no scaling. Height
                    // follows the same rule.
                    float scaleX = (!value.Width.IsEmpty && !Width.IsEmpty) ? ((float)new Scale(value.Width, Width).Value) :
                        ((!value.Width.IsEmpty || !Width.IsEmpty) ? 0f : 1f);
                    float scaleY = (!value.Height.IsEmpty && !Height.IsEmpty) ? ((float)new Scale(value.Height, Height).Value) :
                        ((!value.Height.IsEmpty || !Height.IsEmpty) ? 0f : 1f);
                    // Scaling is tested about the transformed center of the layout rectangle.
                    Point2D fixedPoint = GetTransformedPoint(InternalLayoutRectangle.Center);
                    bool canScale = false;
                    // Falls back step by step: both axes, then width only (height reverts to the
                    // current value), then height only. If none is allowed, the rectangle is left
                    // unchanged.
                    if (CanScale(scaleX, scaleY, fixedPoint))
                    {
                        canScale = true;
                    }
                    else if (CanScale(scaleX, 1f, fixedPoint))
                    {
                        value.Height = Size.Height;
                        scaleY = 1f;
                        canScale = true;
                    }
                    else if (CanScale(1f, scaleY, fixedPoint))
                    {
                        value.Width = Size.Width;
                        scaleX = 1f;
                        canScale = true;
                    }
                    if (canScale)
                    {
                        // An empty rectangle is placed at the origin with the new size; otherwise
                        // the new size is centered on the old center.
                        if (InternalLayoutRectangle.IsEmpty)
                        {
                            InternalLayoutRectangle = new Rectangle2D(Point2D.Empty, value);
                        }
                        else
                        {
                            InternalLayoutRectangle = Rectangle2D.FromCenter(InternalLayoutRectangle.Center, value);
                        }
                    }
                    else
                    {
                        // When scaling is refused, Size-changed is raised here and unit types are
                        // not updated. When Size is unchanged or scaling succeeded, the block
                        // below copies the non-empty unit types and raises the event.
                        nonchanged = false;
                    }
                    if (!nonchanged)
                    {
                        RaisePropertyChangedEvent("Size");
                    }
                }
                if (nonchanged)
                {
                    if (!value.Width.IsEmpty)
                    {
                        WidthUnitType = (int)value.Width.UnitType;
                    }
                    if (!value.Height.IsEmpty)
                    {
                        HeightUnitType = (int)value.Height.UnitType;
                    }
                    RaisePropertyChangedEvent("Size");
                }
            }
        }
        public override MeasurementUnitType UnitType
        {
            get
            {
                // The unit type is read from the layout rectangle rather than from the base.
                return layoutRect.GetUnitType();
            }
            set
            {
                RaisePropertyChangingEvent("UnitType");
                base.UnitType = value;
                // The rectangle is updated directly, bypassing InternalLayoutRectangle, so neither
                // the dirty flag nor the size or position events are raised here.
                layoutRect.SetUnitType(value);
                RaisePropertyChangedEvent("UnitType");
            }
        }
    }
}
