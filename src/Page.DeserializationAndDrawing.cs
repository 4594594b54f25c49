/*
 * Part of Page that rebuilds a page's settings from a versioned archive and draws its layers:
 * background and border, elements, grid lines, guides and rulers. DeserializeObjectInfo reads
 * fields in a fixed order, fills defaults for data an older archive lacks, marks in
 * needsSerialization which parts came from the archive, then hooks change events on the restored
 * objects. Each Draw method locks SyncObject and raises a before/complete event pair around its
 * drawing, except DrawRulers and DrawContents, which raise none. EndUpdate closes a bulk update.
 * ExecuteDispose unhooks and releases every owned part, and FindClonedElement and FixupReferences
 * copy layer and connection links onto a clone of the page by matching index positions.
 */
namespace IxdaLio.DrariRix
{
    public partial class Page : BaseObject, IElementContainer, ITraversableHierarchicalObject, IHierarchicalObject, System.ICloneable
    {
        [System.ComponentModel.Description("Deserializes the object info part for the page.")]
        protected override void DeserializeObjectInfo(Serialization.StructuredDeserializationArchive archive)
        {
            // The base part comes first in the stream, so it must be read before any page field.
            base.DeserializeObjectInfo(archive);

            // The stored version, compared below against BuildVersion values to choose which
            // fields exist and whether presence flags precede them.
            System.Int32 version = archive.ReadVersion(1, 0, 0, 9);

            document = archive.ReadObject() as Document;
            // The coordinate system and unit type are stored as Int32 and cast back to their enums
            // with no range check.
            coordinateSystem = (Geometry2D.CoordinateSystem2D) archive.ReadInt32();

            if (version >= Serialization.DottedVersion.BuildVersion(1, 0, 0, 9))
            {
                System.Boolean __hasPageSize = archive.ReadBoolean();
                if (__hasPageSize)
                {
                    pageSize = archive.ReadObject() as PageSize;
                    // Flagging the entry records that this part came from the archive.
                    needsSerialization["PageSize"] = true;
                }
                else
                {
                    // Without a stored page size, the page falls back to a Letter display size
                    // with no scale.
                    pageSize = new PageSize(new PageDisplaySize(PageDisplaySizeType.Letter), Scale.NoScale);
                }
            }
            else
            {
                pageSize = archive.ReadObject() as PageSize;
                needsSerialization["PageSize"] = true;
            }

            pageView = archive.ReadObject() as PageView;
            // The unit type must be read before the rulers and grids, because their default
            // constructors below take pageUnitType.
            pageUnitType = (Measurement.MeasurementUnitType) archive.ReadInt32();

            if (version >= Serialization.DottedVersion.BuildVersion(1, 0, 0, 9))
            {
                System.Boolean __hasBackground = archive.ReadBoolean();
                if (__hasBackground)
                {
                    background = archive.ReadObject() as Background;
                    needsSerialization["Background"] = true;
                }
                else
                {
                    // Here the background object already on the page is changed in place rather
                    // than replaced: solid white fill with a half-transparent gray shadow, since
                    // 128 of 255 is about 50 percent alpha.
                    background.Fill.Type = FillType.Solid;
                    background.Fill.Color = System.Drawing.Color.White;
                    background.Fill.ShadowColor = System.Drawing.Color.FromArgb(128, System.Drawing.Color.Gray);
                }
            }
            else
            {
                background = archive.ReadObject() as Background;
                needsSerialization["Background"] = true;
            }
           
            if (version >= Serialization.DottedVersion.BuildVersion(1, 0, 0, 9))
            {
                System.Boolean __hasBorder = archive.ReadBoolean();
                if (__hasBorder)
                {
                    border = archive.ReadObject() as Border;
                    needsSerialization["Border"] = true;
                }
                else
                {
                    // The existing border object is likewise set in place to a solid black line
                    // shown on the "Screen" device.
                    border.Type = BorderType.Solid;
                    border.Color = System.Drawing.Color.Black;
                    border.RenderVisibility["Screen"] = true;
                }
            }
            else
            {
                border = archive.ReadObject() as Border;
                needsSerialization["Border"] = true;
            }

            // The shadow offset is always stored, in every version, through the helper rather than
            // as an object.
            shadowOffset = DomSerializationHelper.ReadSize2D(archive);

            if (version >= Serialization.DottedVersion.BuildVersion(1, 0, 0, 9))
            {
                System.Boolean __hasHorzRuler = archive.ReadBoolean();
                if (__hasHorzRuler)
                {
                    horzRuler = archive.ReadObject() as Ruler;
                    needsSerialization["HorizontalRuler"] = true;
                }
                else
                {
                    // Default horizontal ruler: labels aligned to the bottom and only the bottom
                    // edge drawn, solid black, so the line sits against the page.
                    horzRuler = new Ruler(pageUnitType);
                    horzRuler.RenderVisibility["Screen"] = true;
                    horzRuler.LabelTextProperties.VerticalAlignment = VerticalAlignment.Bottom;
                    horzRuler.Border.Type = BorderType.CustomIndividual;
                    horzRuler.Border.Left.Color = System.Drawing.Color.Empty;
                    horzRuler.Border.Top.Color = System.Drawing.Color.Empty;
                    horzRuler.Border.Right.Color = System.Drawing.Color.Empty;
                    horzRuler.Border.Bottom.Color = System.Drawing.Color.Black;
                    horzRuler.Border.Bottom.DashStyle = LineDashStyle.Solid;
                    horzRuler.Border.Bottom.JoinStyle = LineJoinStyle.Square;
                }
            }
            else
            {
                horzRuler = archive.ReadObject() as Ruler;
                needsSerialization["HorizontalRuler"] = true;
            }

            if (version >= Serialization.DottedVersion.BuildVersion(1, 0, 0, 9))
            {
                System.Boolean __hasVertRuler = archive.ReadBoolean();
                if (__hasVertRuler)
                {
                    vertRuler = archive.ReadObject() as Ruler;
                    needsSerialization["VerticalRuler"] = true;
                }
                else
                {
                    vertRuler = new Ruler(pageUnitType);
                    vertRuler.RenderVisibility["Screen"] = true;
                    // The vertical ruler default mirrors the horizontal one, with top-aligned
                    // labels and only its right edge drawn.
                    vertRuler.LabelTextProperties.VerticalAlignment = VerticalAlignment.Top;
                    vertRuler.Border.Type = BorderType.CustomIndividual;
                    vertRuler.Border.Left.Color = System.Drawing.Color.Empty;
                    vertRuler.Border.Top.Color = System.Drawing.Color.Empty;
                    vertRuler.Border.Bottom.Color = System.Drawing.Color.Empty;
                    vertRuler.Border.Right.Color = System.Drawing.Color.Black;
                    vertRuler.Border.Right.DashStyle = LineDashStyle.Solid;
                    vertRuler.Border.Right.JoinStyle = LineJoinStyle.Square;
                }
            }
            else
            {
                vertRuler = archive.ReadObject() as Ruler;
                needsSerialization["VerticalRuler"] = true;
            }

            if (version >= Serialization.DottedVersion.BuildVersion(1, 0, 0, 9))
            {
                System.Boolean __hasHorzGrid = archive.ReadBoolean();
                if (__hasHorzGrid)
                {
                    horzGrid = archive.ReadObject() as Grid;
                    needsSerialization["HorizontalGrid"] = true;
                }
                else
                {
                    // Default grids use the page unit type and are shown on the "Screen" device.
                    horzGrid = new Grid(pageUnitType);
                    horzGrid.RenderVisibility["Screen"] = true;
                }
            }
            else
            {
                horzGrid = archive.ReadObject() as Grid;
                needsSerialization["HorizontalGrid"] = true;
            }

            if (version >= Serialization.DottedVersion.BuildVersion(1, 0, 0, 9))
            {
                System.Boolean __hasVertGrid = archive.ReadBoolean();
                if (__hasVertGrid)
                {
                    vertGrid = archive.ReadObject() as Grid;
                    needsSerialization["VerticalGrid"] = true;
                }
                else
                {
                    vertGrid = new Grid(pageUnitType);
                    vertGrid.RenderVisibility["Screen"] = true;
                }
            }
            else
            {
                vertGrid = archive.ReadObject() as Grid;
                needsSerialization["VerticalGrid"] = true;
            }
            if (version < Serialization.DottedVersion.BuildVersion(1, 0, 0, 1))
            {
                snapTo = SnappingOptions.ConnectionPoint | SnappingOptions.DynamicGuide | SnappingOptions.Grid | SnappingOptions.Guide | SnappingOptions.Ruler;
            }
            else
            {
                snapTo = (SnappingOptions) archive.ReadInt32();
            }

            if (version < Serialization.DottedVersion.BuildVersion(1, 0, 0, 2))
            {
                guideOutlineProperties.Localize(false);
                guideOutlineProperties.DashStyle = LineDashStyle.Dash;
                guideOutlineProperties.JoinStyle = LineJoinStyle.Square;
                // Alpha 192 of 255 makes the guide line about 75 percent opaque.
                guideOutlineProperties.Color = System.Drawing.Color.FromArgb(192, System.Drawing.Color.DarkRed);
                guideOutlineProperties.EnableAntialiasing = true;
                horzGuides = new GuideCollection();
                vertGuides = new GuideCollection();
            }
            else
            {
                if (version >= Serialization.DottedVersion.BuildVersion(1, 0, 0, 9))
                {
                    System.Boolean __hasHorzGuides = archive.ReadBoolean();
                    if (__hasHorzGuides)
                    {
                        horzGuides = archive.ReadObject() as GuideCollection;
                        needsSerialization["HorizontalGuides"] = true;
                    }
                    else
                    {
                        horzGuides = new GuideCollection();
                    }
                }
                else
                {
                    horzGuides = archive.ReadObject() as GuideCollection;
                    needsSerialization["HorizontalGuides"] = true;
                }

                if (version >= Serialization.DottedVersion.BuildVersion(1, 0, 0, 9))
                {
                    System.Boolean __hasVertGuides = archive.ReadBoolean();
                    if (__hasVertGuides)
                    {
                        vertGuides = archive.ReadObject() as GuideCollection;
                        needsSerialization["VerticalGuides"] = true;
                    }
                    else
                    {
                        vertGuides = new GuideCollection();
                    }
                }
                else
                {
                    vertGuides = archive.ReadObject() as GuideCollection;
                    needsSerialization["VerticalGuides"] = true;
                }

                if (version >= Serialization.DottedVersion.BuildVersion(1, 0, 0, 9))
                {
                    System.Boolean __hasGuideOutlineProperties = archive.ReadBoolean();
                    if (__hasGuideOutlineProperties)
                    {
                        guideOutlineProperties = archive.ReadObject() as OutlineProperties;
                        needsSerialization["GuideOutlineProperties"] = true;
                    }
                    else
                    {
                        guideOutlineProperties.Localize(false);
                        guideOutlineProperties.DashStyle = LineDashStyle.Dash;
                        guideOutlineProperties.JoinStyle = LineJoinStyle.Square;
                        guideOutlineProperties.Color = System.Drawing.Color.FromArgb(192, System.Drawing.Color.DarkRed);
                        guideOutlineProperties.EnableAntialiasing = true;
                    }
                }
                else
                {
                    guideOutlineProperties = archive.ReadObject() as OutlineProperties;
                    needsSerialization["GuideOutlineProperties"] = true;
                }
            }

            if (version < Serialization.DottedVersion.BuildVersion(1, 0, 0, 3))
            {
                snappingStrength = new SnappingStrength();
            }
            else
            {
                if (version >= Serialization.DottedVersion.BuildVersion(1, 0, 0, 9))
                {
                    System.Boolean __hasSnappingStrength = archive.ReadBoolean();
                    if (__hasSnappingStrength)
                    {
                        snappingStrength = archive.ReadObject() as SnappingStrength;
                        needsSerialization["SnappingStrength"] = true;
                    }
                }
                else
                {
                    snappingStrength = archive.ReadObject() as SnappingStrength;
                    needsSerialization["SnappingStrength"] = true;
                }
            }

            if (version < Serialization.DottedVersion.BuildVersion(1, 0, 0, 3))
            {
                snappingPoints = new SnappingPoints();
            }
            else
            {
                if (version >= Serialization.DottedVersion.BuildVersion(1, 0, 0, 9))
                {
                    System.Boolean __hasSnappingPoints = archive.ReadBoolean();
                    if (__hasSnappingPoints)
                    {
                        snappingPoints = archive.ReadObject() as SnappingPoints;
                        needsSerialization["SnappingPoints"] = true;
                    }
                }
                else
                {
                    snappingPoints = archive.ReadObject() as SnappingPoints;
                    needsSerialization["SnappingPoints"] = true;
                }
            }

            if (version < Serialization.DottedVersion.BuildVersion(1, 0, 0, 4))
            {
                layoutDirection = LayoutDirection.TopToBottom;
            }
            else
            {
                layoutDirection = (LayoutDirection) archive.ReadInt32();
            }
            if (version < Serialization.DottedVersion.BuildVersion(1, 0, 0, 5))
            {
                spacing = new Spacing(this);
            }
            else
            {
                if (version >= Serialization.DottedVersion.BuildVersion(1, 0, 0, 9))
                {
                    System.Boolean __hasSpacing = archive.ReadBoolean();
                    if (__hasSpacing)
                    {
                        // A direct cast, so an object of another type throws InvalidCastException
                        // rather than yielding null as the as casts above do.
                        spacing = (Spacing) archive.ReadObject();
                        needsSerialization["Spacing"] = true;
                    }
                    else
                    {
                        spacing = new Spacing(this);
                    }
                }
                else
                {
                    spacing = (Spacing) archive.ReadObject();
                    needsSerialization["Spacing"] = true;
                }
            }
            if (version == Serialization.DottedVersion.BuildVersion(1, 0, 0, 7))
            {
                ConnectorStyle __connectorStyle = (ConnectorStyle) archive.ReadInt32();
                routingEngine = (__connectorStyle == ConnectorStyle.Straight) ? null : new MinimalBendingRoutingEngine(this);
            }
            // Dynamic guides are never stored; each load starts with empty collections.
            horzDynamicGuides = new GuideCollection();
            vertDynamicGuides = new GuideCollection();
            if (version < Serialization.DottedVersion.BuildVersion(1, 0, 0, 7))
            {
                allowMultipleElementSelections = true;
            }
            else
            {
                allowMultipleElementSelections = archive.ReadBoolean();
            }
            // Hooks run after every field is assigned, so handlers attach to the objects just read
            // or built rather than to replaced ones.
            HookPageSizeEvents();
            HookPageViewEvents();
            HookBackgroundEvents();
            HookBorderEvents();
            HookSpacingEvents();
            HookGuideOutlinePropertiesEvents();
            HookHorizontalRulerEvents();
            HookVerticalRulerEvents();
            HookHorizontalGridEvents();
            HookVerticalGridEvents();
            HookHorizontalGuidesEvents();
            HookVerticalGuidesEvents();
            HookSelectedElementsEvents();
            HookSnappingEvents();
        }

        /// <summary>
        /// Draws the page background and then the border over the display rectangle, each only if
        /// visible on the engine's device name.
        /// </summary>
        public virtual void DrawBackground(IRenderEngine engine)
        {
            lock (SyncObject)
            {
                RaiseDrawingBackgroundEvent(engine);

                IRenderGraphics g = engine.Graphics;
                Geometry2D.Rectangle2D displayRectangle = DisplayRectangle;

                // With a non-empty shadow offset on the graphics, background and border are drawn
                // once in shadow mode and then again normally, so the page sits on top of its
                // shadow.
                if (!g.ShadowOffset.IsEmpty)
                {
                    g.RenderShadow = true;

                    if (background.RenderVisibility[engine.DeviceName])
                    {
                        background.Render(engine, displayRectangle);
                    }
                    if (border.RenderVisibility[engine.DeviceName])
                    {
                        border.Render(engine, displayRectangle);
                    }

                    // Shadow mode is switched off before the normal pass; leaving it on would draw
                    // the page itself as a shadow.
                    g.RenderShadow = false;
                }

                if (background.RenderVisibility[engine.DeviceName])
                {
                    background.Render(engine, displayRectangle);
                }
                if (border.RenderVisibility[engine.DeviceName])
                {
                    border.Render(engine, displayRectangle);
                }

                RaiseDrawBackgroundCompleteEvent(engine);
            }
        }

        /// <summary>
        /// Draws the visible elements and returns the list that was actually passed to
        /// DrawElements.
        /// </summary>
        public virtual SimpleElementCollection DrawContents(IRenderEngine engine)
        {
            lock (SyncObject)
            {
                IRenderGraphics g = engine.Graphics;
    
                SimpleElementCollection elements = null;
                // With a hit-testing grid, only elements the grid reports for the current render
                // area are taken; otherwise a new collection of all page elements is built,
                // leaving Elements itself untouched.
                if (HitTestingGrid != null)
                {
                    Geometry2D.Rectangle2D viewArea = new Geometry2D.Rectangle2D(engine.Graphics.RenderArea, engine.Graphics.UnitType);
                    elements = HitTestingGrid.GetElementsForHitTesting(viewArea);
                }
                else
                {
                    elements = new SimpleElementCollection(Elements);
                }
                // The loop runs backward so RemoveAt does not shift the indices still to visit.
                // For example, with 3 items where index 1 is removed, index 0 is still at its
                // place next.
                for (System.Int32 i = elements.Count - 1; i >= 0; --i)
                {
                    Element element = elements[i];

                    // An element is dropped when it is not visible on this engine, or when the
                    // engine draws selection attributes and the element needs none.
                    if ((engine.RenderSelectionAttributes && !element.NeedRenderSelectionAttributes(engine)) || !element.IsVisible(engine))
                    {
                        elements.RemoveAt(i);
                    }
                }

                Actions.ElementFunctionality.DrawElements(engine, elements);

                // The watermark is drawn over the display rectangle except on a template editor
                // page and on the "Overview" device.
                if (!(this is Library.TemplateEditorPage) && engine.DeviceName != "Overview")
                {
                    Rendering.DrawWatermark(engine, DisplayRectangle);
                }
                return elements;
            }
        }

        /// <summary>
        /// Draws the vertical and horizontal grids clipped to the page inside its border. Unlike
        /// DrawGuides, the grid is also drawn when there is no Application.
        /// </summary>
        public virtual void DrawGridlines(IRenderEngine engine)
        {
            lock (SyncObject)
            {
                RaiseDrawingGridlinesEvent(engine);

                if (Application == null || Application.ShowGrid)
                {
                    IRenderGraphics g = engine.Graphics;

                    // The rectangle is shrunk by half of each border side, so the grid reaches the
                    // middle of the border line. For example, a left border of 2 units moves the
                    // left edge in by 1.
                    Geometry2D.Rectangle2D displayRectangle = DisplayRectangle;
                    Geometry2D.Margins2D borderSize = border.CalculateBorderSize();
                    displayRectangle = Geometry2D.Rectangle2D.FromLTRB(
                        displayRectangle.Left + (borderSize.Left / 2f),
                        displayRectangle.Top + (borderSize.Top / 2f),
                        displayRectangle.Right - (borderSize.Right / 2f),
                        displayRectangle.Bottom - (borderSize.Bottom / 2f));

                    // The current render area is grown by twice the normal line weight, then
                    // intersected with the page, so lines at the edge of the view are not cut off;
                    // an empty result skips both grids.
                    Geometry2D.Rectangle2D gridRenderArea = new Geometry2D.Rectangle2D(g.RenderArea, g.UnitType);
                    gridRenderArea.Inflate(new Geometry2D.Size2D(
                        2f * LineWeight.Normal.Weight, 2f * LineWeight.Normal.Weight));
                    gridRenderArea = Geometry2D.Rectangle2D.Intersect(gridRenderArea, displayRectangle, displayRectangle.GetUnitType());

                    if (!gridRenderArea.IsEmpty)
                    {
                        if (vertGrid.RenderVisibility[engine.DeviceName])
                        {
                            // For coordinate systems whose Y origin is at the maximum, the page
                            // height is passed as the fixed coordinate; otherwise the value stays
                            // Empty.
                            Measurement.MeasurementUnit gridFixedCoordinate = Measurement.MeasurementUnit.Empty;
                            if (CoordinateSystem == Geometry2D.CoordinateSystem2D.XMaxYMax ||
                                CoordinateSystem == Geometry2D.CoordinateSystem2D.XMinYMax)
                            {
                                gridFixedCoordinate = PageSize.DisplaySize.Size.Height;
                            }
                            vertGrid.Render(engine, gridRenderArea, gridFixedCoordinate, PageSize.Scale, System.Windows.Forms.Orientation.Vertical);
                        }

                        if (horzGrid.RenderVisibility[engine.DeviceName])
                        {
                            // The horizontal grid passes the page width for XMinYMax and XMinYMin
                            // and Empty for the others.
                            Measurement.MeasurementUnit gridFixedCoordinate = Measurement.MeasurementUnit.Empty;
                            if (CoordinateSystem == Geometry2D.CoordinateSystem2D.XMinYMax ||
                                CoordinateSystem == Geometry2D.CoordinateSystem2D.XMinYMin)
                            {
                                gridFixedCoordinate = PageSize.DisplaySize.Size.Width;
                            }
                            horzGrid.Render(engine, gridRenderArea, gridFixedCoordinate, PageSize.Scale, System.Windows.Forms.Orientation.Horizontal);
                        }
                    }
                }

                RaiseDrawGridlinesCompleteEvent(engine);
            }
        }

        /// <summary>
        /// Draws guides marked AlwaysVisible as full-length lines across the render area, only when
        /// an Application exists and shows guides.
        /// </summary>
        public void DrawGuides(IRenderEngine engine)
        {
            lock (SyncObject)
            {
                RaiseDrawingGuidesEvent(engine);

                if (Application != null && Application.ShowGuides)
                {
                    IRenderGraphics g = engine.Graphics;

                    Geometry2D.Rectangle2D renderArea = new Geometry2D.Rectangle2D(g.RenderArea, g.UnitType);
                    if (!renderArea.IsEmpty)
                    {
                        if (horzGuides.Count > 0 || vertGuides.Count > 0)
                        {
                            // Graphics state is saved because the outline properties and color are
                            // changed per guide; RestoreState at the end puts them back.
                            IRenderGraphicsState state = g.SaveState();

                            g.OutlineProperties = guideOutlineProperties;

                            // A horizontal guide's location is tested against the left and right
                            // of the render area and drawn as a line from top to bottom at that
                            // position.
                            foreach (Guide horzGuide in horzGuides)
                            {
                                if (horzGuide.AlwaysVisible)
                                {
                                    // The guide location is converted with WorldToPage before it
                                    // is compared with the render area.
                                    Measurement.MeasurementUnit guide = WorldToPage(horzGuide.Location);
                                    if (guide >= renderArea.Left && guide <= renderArea.Right)
                                    {
                                        // A guide with its own color uses it; a guide with
                                        // Color.Empty resets to the outline color, so one guide's
                                        // color does not carry over to the next.
                                        if (horzGuide.Color != System.Drawing.Color.Empty)
                                        {
                                            g.OutlineProperties.Color = horzGuide.Color;
                                        }
                                        else
                                        {
                                            g.OutlineProperties.ResetColor();
                                        }

                                        Geometry2D.Point2D lineStart = new Geometry2D.Point2D(guide, renderArea.Top);
                                        Geometry2D.Point2D lineEnd = new Geometry2D.Point2D(guide, renderArea.Bottom);

                                        Geometry2D.Line line = new Geometry2D.Line(lineStart, lineEnd);
                                        line.RenderOutline(g);
                                    }
                                }
                            }

                            // Vertical guides are tested against top and bottom and drawn as lines
                            // from left to right.
                            foreach (Guide vertGuide in vertGuides)
                            {
                                if (vertGuide.AlwaysVisible)
                                {
                                    Measurement.MeasurementUnit guide = WorldToPage(vertGuide.Location);
                                    if (guide >= renderArea.Top && guide <= renderArea.Bottom)
                                    {
                                        if (vertGuide.Color != System.Drawing.Color.Empty)
                                        {
                                            g.OutlineProperties.Color = vertGuide.Color;
                                        }
                                        else
                                        {
                                            g.OutlineProperties.ResetColor();
                                        }

                                        Geometry2D.Point2D lineStart = new Geometry2D.Point2D(renderArea.Left, guide);
                                        Geometry2D.Point2D lineEnd = new Geometry2D.Point2D(renderArea.Right, guide);

                                        Geometry2D.Line line = new Geometry2D.Line(lineStart, lineEnd);
                                        line.RenderOutline(g);
                                    }
                                }
                            }

                            g.RestoreState(state);
                        }
                    }
                }

                RaiseDrawGuidesCompleteEvent(engine);
            }
        }

        /// <summary>
        /// Draws the horizontal ruler in rect. For XMinYMax and XMinYMin it runs far to near and
        /// uses the page width as the fixed coordinate; otherwise near to far with an Empty
        /// coordinate.
        /// </summary>
        public virtual void DrawHorizontalRuler(IRenderEngine engine, Geometry2D.Rectangle2D rect, System.Boolean drawRulerHints)
        {
            lock (SyncObject)
            {
                RaiseDrawingHorizontalRulerEvent(engine);

                RulerDirection rulerDirection = RulerDirection.NearToFar;
                Measurement.MeasurementUnit rulerFixedCoordinate = Measurement.MeasurementUnit.Empty;
                if (CoordinateSystem == Geometry2D.CoordinateSystem2D.XMinYMax ||
                    CoordinateSystem == Geometry2D.CoordinateSystem2D.XMinYMin)
                {
                    rulerDirection = RulerDirection.FarToNear;
                    rulerFixedCoordinate = PageSize.DisplaySize.Size.Width;
                }
                
                horzRuler.Render(engine, rect, rulerFixedCoordinate,
                    PageSize.Scale, System.Windows.Forms.Orientation.Horizontal, rulerDirection, drawRulerHints);

                RaiseDrawHorizontalRulerCompleteEvent(engine);
            }
        }

        /// <summary>
        /// Computes the three ruler areas and draws each one that is not empty, only when there is
        /// no Application or it shows rulers. Unlike the single-ruler methods, it raises no events
        /// itself.
        /// </summary>
        public virtual void DrawRulers(IRenderEngine engine)
        {
            lock (SyncObject)
            {
                if (Application == null || Application.ShowRulers)
                {
                    IRenderGraphics g = engine.Graphics;

                    Geometry2D.Rectangle2D verticalRulerArea = CalculateVerticalRulerArea(engine);
                    Geometry2D.Rectangle2D horizontalRulerArea = CalculateHorizontalRulerArea(engine);
                    Geometry2D.Rectangle2D rulersCrossbarBoxArea = CalculateRulersCrossbarBoxArea(engine);

                    if (!verticalRulerArea.IsEmpty)
                    {
                        DrawVerticalRuler(engine, verticalRulerArea, true);
                    }

                    if (!horizontalRulerArea.IsEmpty)
                    {
                        DrawHorizontalRuler(engine, horizontalRulerArea, true);
                    }

                    if (!rulersCrossbarBoxArea.IsEmpty)
                    {
                        DrawRulersCrossbarBox(engine, rulersCrossbarBoxArea);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the box where the two rulers meet: the horizontal ruler's background, a border in
        /// the page border color, and the short name of the page unit type.
        /// </summary>
        public virtual void DrawRulersCrossbarBox(IRenderEngine engine, Geometry2D.Rectangle2D rect)
        {
            lock (SyncObject)
            {
                RaiseDrawingRulersCrossbarBoxEvent(engine);

                IRenderGraphics g = engine.Graphics;

                // State is saved because the zoom, fill mode and text properties are changed
                // below; RestoreState puts them back.
                IRenderGraphicsState state = g.SaveState();

                Geometry2D.Point2D unitOrigin = new Geometry2D.Point2D(g.Origin, g.UnitType);
                ZoomLevel gZoomLevel = new ZoomLevel(g.ZoomLevel);

                // The old zoom level is kept first, then drawing runs at 100 while rect is mapped
                // through the old zoom around the graphics origin.
                g.ZoomLevel = 100;
                Geometry2D.Rectangle2D zoomedRect = gZoomLevel.OriginalToZoomed(rect, unitOrigin);

                Ruler horzRulerForBrushInfo = HorizontalRuler;

                g.FillMode = System.Drawing.Drawing2D.FillMode.Alternate;
                horzRulerForBrushInfo.Background.Render(engine, zoomedRect);

                // The left, right and bottom edges of the box border all take the page border
                // color; the top edge keeps its own.
                OutlineProperties rightOutline = RulersCrossbarBoxBorder.Right;
                OutlineProperties leftOutline = RulersCrossbarBoxBorder.Left;
                RulersCrossbarBoxBorder.Right.Color = RulersCrossbarBoxBorder.Bottom.Color =
                    leftOutline.Color = rightOutline.Color = border.Color;
                RulersCrossbarBoxBorder.Render(engine, zoomedRect);

                TextProperties textProperties = RulersCrossbarBoxTextProperties;
                // The box text properties take the horizontal ruler's label text properties as an
                // external source, so the unit name matches the ruler labels.
                textProperties.SetExternalSource(horzRulerForBrushInfo.LabelTextProperties, true);
                g.TextProperties = textProperties;

                g.DrawString(Measurement.MeasurementUnit.UnitTypeShortName(PageUnitType), zoomedRect.ToRectangleF(g.UnitType));

                g.RestoreState(state);

                RaiseDrawRulersCrossbarBoxCompleteEvent(engine);
            }
        }

        /// <summary>
        /// Draws the vertical ruler. For XMaxYMax and XMinYMax it runs far to near and uses the
        /// page height as the fixed coordinate; otherwise near to far with an Empty coordinate.
        /// </summary>
        public virtual void DrawVerticalRuler(IRenderEngine engine, Geometry2D.Rectangle2D rect, System.Boolean drawRulerHints)
        {
            lock (SyncObject)
            {
                RaiseDrawingVerticalRulerEvent(engine);

                RulerDirection rulerDirection = RulerDirection.NearToFar;
                Measurement.MeasurementUnit rulerFixedCoordinate = Measurement.MeasurementUnit.Empty;
                if (CoordinateSystem == Geometry2D.CoordinateSystem2D.XMaxYMax ||
                    CoordinateSystem == Geometry2D.CoordinateSystem2D.XMinYMax)
                {
                    rulerDirection = RulerDirection.FarToNear;
                    rulerFixedCoordinate = PageSize.DisplaySize.Size.Height;
                }
                vertRuler.Render(engine, rect, rulerFixedCoordinate,
                    PageSize.Scale, System.Windows.Forms.Orientation.Vertical, rulerDirection, drawRulerHints);

                RaiseDrawVerticalRulerCompleteEvent(engine);
            }
        }

        /// <summary>
        /// Ends an update with all three resume options on.
        /// </summary>
        public void EndUpdate()
        {
            EndUpdate(true, true, true);
        }
        /// <summary>
        /// Ends one level of a nested bulk update. Each call lowers updateCount by one; the work
        /// tied to the outermost level runs only when the count is 1 on entry.
        /// </summary>
        public void EndUpdate(System.Boolean resumeRoutingEngine, System.Boolean resumeLayoutEngine, System.Boolean resumeContentsUpdateEvents)
        {
            // For example, two nested begins leave updateCount at 2: the first EndUpdate sees 2
            // and only decrements to 1; the second sees 1 and also finishes the bulk update.
            System.Boolean bulkUpdateIsFinished = (updateCount == 1);

            if (bulkUpdateIsFinished)
            {
                if (resumeRoutingEngine)
                {
                    // The hit-testing grid is rebuilt only when the outermost update ends and both
                    // routing and content events are resumed, before any engine resumes.
                    if (resumeContentsUpdateEvents && hitTestingGrid != null)
                    {
                        hitTestingGrid.UpdateGrid(true);
                    }
                }
            }

            // The layout and routing engines are resumed on every call whose flag is set and whose
            // engine is paused, not only at the outermost level.
            if (resumeLayoutEngine && LayoutEngine != null && LayoutEngine.IsPaused)
            {
                LayoutEngine.Resume();
            }
            if (resumeRoutingEngine && RoutingEngine != null && RoutingEngine.IsPaused)
            {
                RoutingEngine.Resume();
            }

            // The changing event is raised before the decrement and the changed event after it, so
            // handlers see updateCount both before and after the bulk update ends.
            if (bulkUpdateIsFinished)
            {
                RaisePropertyChangingEvent("BulkUpdate");
            }

            updateCount--;

            if (bulkUpdateIsFinished)
            {
                RaisePropertyChangedEvent("BulkUpdate");
            }

            // Resumes the delayed collection-changed events of Elements when requested.
            if (resumeContentsUpdateEvents)
            {
                Elements.DelayCollectionChangedEvent(false, true);
            }

            // Work deferred during the update runs once BulkUpdate is false. Each flag is cleared
            // before its work, so the step runs at most once per deferral.
            if (!BulkUpdate)
            {
                if (needUpdatePageBoundingRectangleAfterBulkUpdate)
                {
                    needUpdatePageBoundingRectangleAfterBulkUpdate = false;
                    UpdatePageBoundingRectangle(CalculatePageBoundingRectangle(), System.Drawing.Drawing2D.CombineMode.Replace);
                }

                if (needNormalizePadAreaAfterBulkUpdate)
                {
                    needNormalizePadAreaAfterBulkUpdate = false;
                    PageView.NormalizePadArea();
                }
            }
        }

        /// <summary>
        /// Releases the page: first unhooks every event, then leaves the document, disposes each
        /// owned part and drops references, and calls the base dispose last.
        /// </summary>
        protected override void ExecuteDispose()
        {
            // Handlers are unhooked before the parts are disposed below, so changes made while
            // those parts are torn down no longer reach this page's handlers.
            UnhookElementsEvents();
            UnhookLayersEvents();
            UnhookPageSizeEvents();
            UnhookPageViewEvents();
            UnhookBackgroundEvents();
            UnhookBorderEvents();
            UnhookSpacingEvents();
            UnhookGuideOutlinePropertiesEvents();
            UnhookHorizontalRulerEvents();
            UnhookVerticalRulerEvents();
            UnhookHorizontalGridEvents();
            UnhookVerticalGridEvents();
            UnhookHorizontalGuidesEvents();
            UnhookVerticalGuidesEvents();
            UnhookActiveLayersEvents();
            UnhookSelectedElementsEvents();
            UnhookLayoutEngineEvents();
            UnhookRoutingEngineEvents();
            UnhookSnappingEvents();

            // The page removes itself from the document's pages only while the document is not
            // itself disposing.
            if (document != null)
            {
                if (!document.Disposing)
                {
                    document.Pages.Remove(this);
                }
                document = null;
            }

            if (layers != null)
            {
                layers.Dispose();
                layers = null;
            }
            if (activeLayers != null)
            {
                activeLayers.Dispose();
                activeLayers = null;
            }
            if (selectedElements != null)
            {
                selectedElements.Dispose();
                selectedElements = null;
            }
            // Last selected elements, page size, snapping strength and snapping points are only
            // set to null, not disposed.
            lastSelectedElements = null;
            if (elements != null)
            {
                elements.Dispose();
                elements = null;
            }

            pageSize = null;
            lastUsedPageSize = null;
            if (pageView != null)
            {
                pageView.Dispose();
                pageView = null;
            }
            if (background != null)
            {
                background.Dispose();
                background = null;
            }
            if (border != null)
            {
                border.Dispose();
                border = null;
            }
            if (guideOutlineProperties != null)
            {
                guideOutlineProperties.Dispose();
                guideOutlineProperties = null;
            }
            if (horzRuler != null)
            {
                horzRuler.Dispose();
                horzRuler = null;
            }
            if (vertRuler != null)
            {
                vertRuler.Dispose();
                vertRuler = null;
            }
            if (horzGrid != null)
            {
                horzGrid.Dispose();
                horzGrid = null;
            }
            if (vertGrid != null)
            {
                vertGrid.Dispose();
                vertGrid = null;
            }
            if (horzGuides != null)
            {
                horzGuides.Dispose();
                horzGuides = null;
            }
            if (vertGuides != null)
            {
                vertGuides.Dispose();
                vertGuides = null;
            }
            if (horzDynamicGuides != null)
            {
                horzDynamicGuides.Dispose();
                horzDynamicGuides = null;
            }
            if (vertDynamicGuides != null)
            {
                vertDynamicGuides.Dispose();
                vertDynamicGuides = null;
            }

            if (spacing != null)
            {
                spacing.Dispose();
                spacing = null;
            }
            snappingStrength = null;
            snappingPoints = null;

            // The routing and layout engines are disposed only when they implement IDisposable;
            // they are set to null either way.
            if (routingEngine != null)
            {
                if (routingEngine is System.IDisposable)
                {
                    (routingEngine as System.IDisposable).Dispose();
                }
                routingEngine = null;
            }

            if (layoutEngine != null)
            {
                if (layoutEngine is System.IDisposable)
                {
                    (layoutEngine as System.IDisposable).Dispose();
                }
                layoutEngine = null;
            }

            if (hitTestingGrid != null)
            {
                hitTestingGrid.Dispose();
                hitTestingGrid = null;
            }

            // needsSerialization is set to null, so later reads or writes of it on this page would
            // throw.
            needsSerialization = null;
            base.ExecuteDispose();
        }
        /// <summary>
        /// Finds the element in pageClone at the same position as element on its own page, matching
        /// index paths level by level. It assumes the clone has the same tree shape and element
        /// order as the source.
        /// </summary>
        protected Element FindClonedElement(Element element, Page pageClone)
        {
            if (element == null)
                throw new System.ArgumentNullException("element");
            if (element.Page == null)
                throw new System.ArgumentException("Specified element must be on a page", "element");
            if (pageClone == null)
                throw new System.ArgumentNullException("pageClone");

            IElementContainer __container;

            Page page = element.Page;
            // Collects the chain of Element containers above element, from its direct parent
            // upward, and stops at the first container that is not an Element.
            System.Collections.ArrayList __hierarchyNodeIndices = new System.Collections.ArrayList();

            __container = element.Container;
            while (__container != null)
            {
                if (!(__container is Element))
                    break;

                __hierarchyNodeIndices.Add(__container);
                __container = (__container as Element).Container;
            }
            // Walks down from the top: at each level the ancestor's index in its source container
            // picks the matching child in the clone.
            IElementContainer __containerClone = pageClone;
            __container = page;

            // For example, an element at index 2 inside a group at index 5 of the page gives the
            // list [group]; the loop picks pageClone.Elements[5], and the return picks index 2 in
            // that clone group.
            for (System.Int32 i = __hierarchyNodeIndices.Count - 1; i >= 0; i--)
            {
                __containerClone = (__containerClone.Elements[__container.Elements.IndexOf(__hierarchyNodeIndices[i] as Element)] as IElementContainer);
                __container = __hierarchyNodeIndices[i] as IElementContainer;
            }

            // The last step uses the element's index within its own container.
            return __containerClone.Elements[element.Container.Elements.IndexOf(element)];
        }

        /// <summary>
        /// Copies layer memberships and connections from the elements of container onto the
        /// matching elements of containerClone, pairing them by index and recursing into nested
        /// containers.
        /// </summary>
        protected virtual void FixupReferences(IElementContainer container, IElementContainer containerClone)
        {
            if (container == null)
                throw new System.ArgumentNullException("container");
            if (containerClone == null)
                throw new System.ArgumentNullException("containerClone");

            // The source and clone pages are taken from the containers themselves or from the
            // element's page, because layers and connection targets are looked up page-wide.
            Page __page = null;
            if (container is Page)
                __page = container as Page;
            else if (container is Element)
                __page = (container as Element).Page;

            Page __pageClone = null;
            if (containerClone is Page)
                __pageClone = containerClone as Page;
            else if (containerClone is Element)
                __pageClone = (containerClone as Element).Page;

            // Each element's clone is the element at the same index in containerClone, so both
            // containers must hold their elements in the same order.
            foreach (Element element in container.Elements)
            {
                Element __elementClone = containerClone.Elements[container.Elements.IndexOf(element)];

                // Layer membership is copied by position: a source layer at index k on the page
                // maps to layer k on the cloned page.
                if (element.LayerCount > 0)
                {
                    foreach (Layer layer in element.Layers)
                    {
                        __elementClone.Layers.Add(__pageClone.Layers[__page.Layers.IndexOf(layer)]);
                    }
                }

                // For every connection, the plug point's owner can be anywhere on the page, so its
                // clone is found through FindClonedElement, and the plug point at the same index
                // is added to the cloned connection point at the same index.
                if (element.ConnectionPoints != null)
                {
                    foreach (ConnectionPoint cp in element.ConnectionPoints)
                    {
                        if (cp.ConnectionsCount != 0)
                        {
                            foreach (PlugPoint pp in cp.Connections)
                            {
                                Element ppOwnerClone = FindClonedElement(pp.Owner, __pageClone);
                                __elementClone.ConnectionPoints[element.ConnectionPoints.IndexOf(cp)].Connections.Add(
                                    ppOwnerClone.PlugPoints[pp.Owner.PlugPoints.IndexOf(pp)]);
                            }
                        }
                    }
                }

                // Child elements of a container element are fixed up the same way, so connections
                // at any depth are copied.
                if (element is IElementContainer)
                {
                    FixupReferences(element as IElementContainer, __elementClone as IElementContainer);
                }
            }
        }
    }
}
