using System;
using System.ComponentModel;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Actions;
using System.Drawing;
using System.Collections;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Implements the <see cref="IxdaLio.DrariRix.Element"/> representing a two-dimensional rectangle.
    /// </summary>
    [Description("Rectangle")]
    public class ElementRectangle : PrimitiveElement, ITraversableHierarchicalObject
    {
        #region Private fields
        #region Other fields
        /// <summary>
        /// Stores a rectangle.
        /// </summary>
        private Rectangle2D rectangle;
        #endregion Other fields
        #endregion Private fields

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public ElementRectangle()
        {
            rectangle = Rectangle2D.Empty;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rectangle">A <see cref="Rectangle2D"/> as the underlying rectangle the new element is initialized with.</param>
        public ElementRectangle(Rectangle2D rectangle)
        {
            this.rectangle = rectangle;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        protected ElementRectangle(StructuredDeserializationArchive archive) : base(archive)
        {
        }
        #endregion Constructors

        #region Methods
        #region Protected methods
        /// <summary>
        /// Builds a polyspline representing this element's rounded rectangle.
        /// </summary>
        /// <param name="roundingSettings">Rectangle rounding settings.</param>
        /// <returns>>The <see cref="Polyspline"/> object.</returns>
        protected Polyspline BuildRoundedRectangle(MeasurementUnitExtended roundingSettings)
        {
            // The cache key built below combines the rectangle and the resolved radius, so a
            // change of either produces a new entry instead of reusing a stale shape.
            Rectangle2D position = InternalRectangle;
            IMeasurementUnit rounding = MeasurementUnit.Empty;
            // Absolute rounding is converted from page units to world units when the element sits
            // on a page; off a page the value is used unconverted.
            if (roundingSettings.IsAbsoluteValue)
            {
                rounding = roundingSettings.AbsoluteValue;
                if (Page != null)
                {
                    rounding = Page.PageToWorld(rounding);
                }
            }
            else
            {
                // Relative rounding is a percentage of the smaller side.
                if (position.Width > position.Height)
                {
                    // For a 200 x 50 rectangle at 20 percent the radius is 50 * 0.2 = 10, so the
                    // corner never depends on the longer side.
                    rounding = position.Height * (roundingSettings.RelativeValue.Value / 100.0);
                }
                else
                {
                    rounding = position.Width * (roundingSettings.RelativeValue.Value / 100.0);
                }
            }

            // Every key starts with "RoundedRectangle", which lets OnSizePositionChanged drop all
            // of them at once by prefix.
            string id = "RoundedRectangle_" + InternalRectangle.ToString() + "-" + rounding.ToString();
            // A cached polyspline is returned as the shared instance, so callers that store or
            // change it must clone it first.
            if (Cache.Contains(id))
            {
                return (Polyspline)Cache[id];
            }
            Polyspline roundedRectangle = BuildRoundedRectangle(position, rounding);
            // The built shape takes this element's unit type before it is cached, so later hits
            // return it in that unit.
            roundedRectangle.SetUnitType(UnitType);
            Cache.Add(id, roundedRectangle, false);
            return roundedRectangle;
        }

        /// <summary>
        /// Builds a polyspline representing a rounded rectangle.
        /// </summary>
        /// <param name="rect">The <see cref="Rectangle2D"/>.</param>
        /// <param name="rounding">The radii.</param>
        /// <returns>>The <see cref="Polyspline"/> object.</returns>
        public static Polyspline BuildRoundedRectangle(Rectangle2D rect, IMeasurementUnit rounding)
        {
            return BuildRoundedRectangle(rect, rounding, rounding, rounding, rounding);
        }

        /// <summary>
        /// Builds a polyspline representing a rounded rectangle.
        /// </summary>
        /// <param name="rect">The <see cref="Rectangle2D"/>.</param>
        /// <param name="roundingTopLeft">The top-left radius</param>
        /// <param name="roundingTopRight">The top-right radius</param>
        /// <param name="roundingBottomRight">The bot.-right radius</param>
        /// <param name="roundingBottomLeft">The bot.-left radius</param>
        /// <returns>>The <see cref="Polyspline"/> object.</returns>
        public static Polyspline BuildRoundedRectangle(Rectangle2D rect, IMeasurementUnit roundingTopLeft, IMeasurementUnit roundingTopRight, IMeasurementUnit roundingBottomRight, IMeasurementUnit roundingBottomLeft)
        {
            // Segments are appended clockwise from the top-left corner: TL arc, top, TR arc,
            // right, BR arc, bottom, BL arc, left. CloseFigure must receive the last segment, so
            // reordering the steps breaks the closed outline.
            Polyspline roundedRect = new Polyspline();

            // A zero width or height gives a degenerate shape: a single line from the location to
            // the opposite corner, with no arcs.
            if (rect.Width.IsEmpty || rect.Height.IsEmpty)
            {
                roundedRect.AddToTail(new Line(rect.Location, new Point2D(rect.Right, rect.Bottom)));
                return roundedRect;
            }

            // Top-left
            Size2D tl = new Size2D(roundingTopLeft, roundingTopLeft);
            // Each radius is clamped to half the side so that two opposite corners never overlap;
            // for a 100 x 40 rectangle with radius 30 the corner becomes 30 wide and 20 high.
            if (tl.Width > rect.Width / 2) tl.Width = rect.Width / 2;
            if (tl.Height > rect.Height / 2) tl.Height = rect.Height / 2;
            // The arc's bounding box is twice the clamped radius in each direction, since the arc
            // is a quarter of that ellipse.
            Size2D arcSizeTL = new Size2D(tl.Width*2, tl.Height*2);

            // Top-right
            Size2D tr = new Size2D(roundingTopRight, roundingTopRight);
            if (tr.Width > rect.Width / 2) tr.Width = rect.Width / 2;
            if (tr.Height > rect.Height / 2) tr.Height = rect.Height / 2;
            Size2D arcSizeTR = new Size2D(tr.Width*2, tr.Height*2);

            // Bottom-right
            Size2D br = new Size2D(roundingBottomRight, roundingBottomRight);
            if (br.Width > rect.Width / 2) br.Width = rect.Width / 2;
            if (br.Height > rect.Height / 2) br.Height = rect.Height / 2;
            Size2D arcSizeBR = new Size2D(br.Width*2, br.Height*2);

            // Bottom-left
            Size2D bl = new Size2D(roundingBottomLeft, roundingBottomLeft);
            if (bl.Width > rect.Width / 2) bl.Width = rect.Width / 2;
            if (bl.Height > rect.Height / 2) bl.Height = rect.Height / 2;
            Size2D arcSizeBL = new Size2D(bl.Width*2, bl.Height*2);

            // TL arc
            Rectangle2D rectTL = new Rectangle2D(rect.Location, arcSizeTL);
            if (!rectTL.Width.IsEmpty && !rectTL.Height.IsEmpty)
            {
                // The third point is taken at 225 degrees on the corner box, the middle of the
                // quarter arc, which fixes which side of the chord the arc bulges.
                roundedRect.AddToTail(new CircularArc(new Point2D(rect.Left, rect.Top + tl.Height), new Point2D(rect.Left + tl.Width, rect.Top), Arc.CalculatePoint(Angle.Degree225, rectTL, rectTL.GetUnitType())));
            }

            // Top side
            if (rect.Width != tl.Width + tr.Width)
            {
                roundedRect.AddToTail(new Line(new Point2D(rect.Left + tl.Width, rect.Top), new Point2D(rect.Right - tr.Width, rect.Top)));
            }

            // TR arc
            Rectangle2D rectTR = new Rectangle2D(new Point2D(rect.Right - tr.Width * 2, rect.Top), arcSizeTR);
            if (!rectTR.Width.IsEmpty && !rectTR.Height.IsEmpty)
            {
                // 315 degrees gives the midpoint of the top-right quarter arc.
                roundedRect.AddToTail(new CircularArc(new Point2D(rect.Right - tr.Width, rect.Top), new Point2D(rect.Right, rect.Top + tr.Height), Arc.CalculatePoint(Angle.Degree315, rectTR, rectTR.GetUnitType())));
            }

            // Right side
            if (rect.Height != tr.Height + br.Height)
            {
                roundedRect.AddToTail(new Line(new Point2D(rect.Right, rect.Top + tr.Height), new Point2D(rect.Right, rect.Bottom - br.Height)));
            }

            // BR arc
            Rectangle2D rectBR = new Rectangle2D(new Point2D(rect.Right - br.Width * 2, rect.Bottom - br.Height * 2), arcSizeBR);
            if (!rectBR.Width.IsEmpty && !rectBR.Height.IsEmpty)
            {
                // 45 degrees gives the midpoint of the bottom-right quarter arc.
                roundedRect.AddToTail(new CircularArc(new Point2D(rect.Right, rect.Bottom - br.Height), new Point2D(rect.Right - br.Width, rect.Bottom), Arc.CalculatePoint(Angle.Degree45, rectBR, rectBR.GetUnitType())));
            }

            // Bottom side
            if (rect.Width != br.Width + bl.Width)
            {
                roundedRect.AddToTail(new Line(new Point2D(rect.Right - br.Width, rect.Bottom), new Point2D(rect.Left + bl.Width, rect.Bottom)));
            }

            // BL arc
            Rectangle2D rectBL = new Rectangle2D(new Point2D(rect.Left, rect.Bottom - bl.Height * 2), arcSizeBL);
            // When the left radii use the whole height there is no left side, so the BL arc itself
            // has to close the figure in the else branch.
            if (rect.Height != bl.Height + tl.Height)
            {
                if (!rectBL.Width.IsEmpty && !rectBL.Height.IsEmpty)
                {
                    // 135 degrees gives the midpoint of the bottom-left quarter arc.
                    roundedRect.AddToTail(new CircularArc(new Point2D(rect.Left + bl.Width, rect.Bottom), new Point2D(rect.Left, rect.Bottom - bl.Height), Arc.CalculatePoint(Angle.Degree135, rectBL, rectBL.GetUnitType())));
                }
                // Left side
                roundedRect.CloseFigure(new Line(new Point2D(rect.Left, rect.Bottom - bl.Height), new Point2D(rect.Left, rect.Top + tl.Height)));
            }
            else
            {
                // Closing with the arc is required because the figure would otherwise stay open
                // without a left line; this branch does not check for an empty arc box.
                roundedRect.CloseFigure(new CircularArc(new Point2D(rect.Left + bl.Width, rect.Bottom), new Point2D(rect.Left, rect.Bottom - bl.Height), Arc.CalculatePoint(Angle.Degree135, rectBL, rectBL.GetUnitType())));
            }

            return roundedRect;
        }
        #endregion Protected methods

        #region Public methods 
        /// <summary>
        /// Determines whether this <see cref="Element">Element</see> instance can be converted to closed figure type of Element.
        /// </summary>
        /// <returns>
        /// Returns <see langword="true">true</see> if <see langword="this">this</see> <see cref="Element">Element</see> instance
        /// can be converted to closed figure type of Element; otherwise returns <see langword="false">false</see>.
        /// </returns>
        public override bool CanConvertToClosedFigure()
        {
            return false;
        }

        /// <summary>
        /// Determines whether this <see cref="Element">Element</see> instance can be converted to open figure type of Element.
        /// </summary>
        /// <returns>
        /// Returns <see langword="true">true</see> if <see langword="this">this</see> <see cref="Element">Element</see> instance
        /// can be converted to open figure type of Element; otherwise returns <see langword="false">false</see>.
        /// </returns>
        public override bool CanConvertToOpenFigure()
        {
            return false;
        }

        /// <summary>
        /// Extends <see cref="Element.CompleteContextMenu">Driver.CompleteContextMenu</see> method.
        /// </summary>
        /// <param name="activeObjects">A collection of active objects as an <see cref="System.Collections.IList">IList</see>.</param>
        /// <param name="context">One of the <see cref="IxdaLio.DrariRix.ContextMenuContext">ContextMenuContext</see> values.</param>
        /// <param name="interactiveLogicalLocation">An interactive location as a <see cref="Point2D"/> structure.</param>
        /// <param name="menu">A <see cref="System.Windows.Forms.ContextMenu">ContextMenu</see> to complete.</param>
        public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, System.Windows.Forms.ContextMenu menu)
        {
            base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);
            if (context == ContextMenuContext.Element)
            {
                // With a multi-selection the item appears only if every selected object is a
                // rectangle and at least one of them can be converted; any other element type
                // hides it.
                bool done = CanBeConverted();
                if (ContextMenuObjects.Count > 1)
                {
                    foreach (object elem in ContextMenuObjects)
                    {
                        ElementRectangle rect = elem as ElementRectangle;
                        if (rect == null)
                        {
                            done = false;
                            break;
                        }
                        else if (!done)
                        {
                            if (rect.CanBeConverted())
                            {
                                done = true;
                            }
                        }
                    }
                }
                if (done)
                {
                    System.Windows.Forms.MenuItem item = null;
                    bool separ = menu.MenuItems.Count > 0;
                    // The menu text follows this element's rounding only; other selected
                    // rectangles may differ, and the polyspline handler handles both kinds.
                    if (Style.OutlineProperties.Rounding.IsEmpty)
                    {
                        item = new System.Windows.Forms.MenuItem("To polygon", new EventHandler(OnContextMenuToPolygonClicked));
                        // The item is inserted at the top, and a separator is placed after it only
                        // when the menu already had items.
                        menu.MenuItems.Add(0, item);
                    }
                    else
                    {
                        item = new System.Windows.Forms.MenuItem("To polyspline", new EventHandler(OnContextMenuToPolysplineClicked));
                        menu.MenuItems.Add(0, item);
                    }
                    if (separ)
                    {
                        menu.MenuItems.Add(1, new System.Windows.Forms.MenuItem("-"));
                    }
                }
            }
        }

        /// <summary>
        /// Converts an open figure Element instance to a closed figure type of Element instance.
        /// </summary>
        /// <returns>
        /// Returns a closed figure type of <see cref="Element">Element</see> instance.
        /// </returns>
        /// <exception cref="NotSupportedException"><see langword="this">this</see> Element instance cannot be converted.</exception>
        public override Element ConvertToClosedFigure()
        {
            throw new NotSupportedException("Conversion to closed figure is not supported - element already represents closed figure");
        }

        /// <summary>
        /// Converts a closed figure Element instance to an open figure type of Element instance.
        /// </summary>
        /// <returns>
        /// Returns an open figure type of <see cref="Element">Element</see> instance.
        /// </returns>
        /// <exception cref="NotSupportedException"><see langword="this">this</see> Element instance cannot be converted.</exception>
        public override Element ConvertToOpenFigure()
        {
            throw new NotSupportedException("Conversion to open figure is not supported");
        }
        #endregion Public methods
        #endregion Methods

        #region Overriden methods
        #region Protected methods
        /// <summary>
        /// Deserializes the data part for the element.
        /// </summary>
        /// <param name="archive">A <see cref="StructuredDeserializationArchive"/> as the serialization archive.</param>
        [Description("Deserializes the data part for the element.")]
        protected override void DeserializeData(StructuredDeserializationArchive archive)
        {
            base.DeserializeData(archive);
            if (archive.ReadVersion(1, 0, 0, 1) < DottedVersion.BuildVersion(1, 0, 0, 1))
            {
                rectangle = (Rectangle2D)(object)archive.ReadObject();
            }
            else
            {
                rectangle = DomSerializationHelper.ReadRectangle2D(archive);
            }
        }

        /// <summary>
        /// See <see cref="IxdaLio.DrariRix.Element.DrawShape">Element.DrawShape</see>.
        /// </summary>
        /// <param name="engine">
        /// An <see cref="IxdaLio.DrariRix.IRenderEngine">IRenderEngine</see> to render this element.
        /// </param>
        protected internal override void DrawShape(IRenderEngine engine)
        {
            Rectangle2D position = InternalRectangle;

            IRenderGraphics g = engine.Graphics;
            // Rounding is read from the render graphics, not from the style, so a null outline set
            // draws square corners.
            MeasurementUnitExtended roundingSettings = g.OutlineProperties == null ? MeasurementUnitExtended.Empty : g.OutlineProperties.Rounding;
            if (roundingSettings.IsEmpty)
            {
                // Draw without rounded corners
                Rendering.FillGeometryPrimitive(engine, position);
                Rendering.DrawGeometryPrimitive(engine, position);
            }
            else
            {
                // Draw rectangle with rounded corners
                Polyspline roundedShape = BuildRoundedRectangle(roundingSettings);

                // Fill the shape
                Rendering.FillGeometryPrimitive(engine, roundedShape);

                // Paint the outline
                LineJoinStyle outlineLineJoinStyle = g.OutlineProperties.JoinStyle;
                // Rounded outlines are stroked with round joins and the caller's join style is
                // restored afterwards. A geometry generator is left untouched so that the
                // generated geometry reflects the real style.
                if (outlineLineJoinStyle != LineJoinStyle.Round)
                {
                    if (!(engine is ElementGeometryGenerator))
                        g.OutlineProperties.JoinStyle = LineJoinStyle.Round;
                }
                Rendering.DrawGeometryPrimitive(engine, roundedShape);
                if (outlineLineJoinStyle != LineJoinStyle.Round)
                {
                    if (!(engine is ElementGeometryGenerator))
                        g.OutlineProperties.JoinStyle = outlineLineJoinStyle;
                }
            }
        }

        /// <summary>
        /// Gets this element's default geometry as collection of <see cref="Geometry2D.IGeometryPrimitive">IGeometryPrimitive</see>s, possibly without counting in the Element's text.
        /// </summary>
        /// <param name="includeElementText">If <see langword="true"/> then element's text is included in the geometry.
        /// Otherwise the text shape is excluded.</param>
        /// <returns>This element's default geometry.</returns>
        protected internal override IGeometryPrimitive[] GetGeometry(bool includeElementText)
        {
            // Without rounding the base geometry, the plain rectangle, is enough; only rounded
            // shapes need the polyspline and the cache below.
            if (Style.OutlineProperties.Rounding.IsEmpty)
            {
                return base.GetGeometry(includeElementText);
            }
            else
            {
                // The geometry is cached separately with and without text, and the
                // "ElementGeometry" prefix is what OnStyleChanged removes.
                string key = "ElementGeometry" + (includeElementText ? "_WithText" : "");
                if (Cache.Contains(key))
                {
                    // The cached array is cloned on every return so callers cannot replace entries
                    // in the cache; the clone is shallow, so the primitives themselves are shared.
                    return (Cache[key] as IGeometryPrimitive[]).Clone() as IGeometryPrimitive[];
                }
                else
                {
                    Polyspline roundedShape = this.BuildRoundedRectangle(Style.OutlineProperties.Rounding);
                    // The cached polyspline from BuildRoundedRectangle is cloned so that the
                    // geometry array does not share it with the rounded-shape cache.
                    IGeometryPrimitive[] geom = new IGeometryPrimitive[] { roundedShape.Clone() as IGeometryPrimitive };
                    if (!includeElementText || Text.Length == 0)
                    {
                        Cache.Add(key, geom, false);
                        return geom.Clone() as IGeometryPrimitive[];
                    }
                    else
                    {
                        ArrayList l = new ArrayList(geom);
                        // The temporary text element is disposed at the end of the block, so
                        // disposable primitives it returned are cloned first so they outlive it.
                        using (ElementParagraphText text = new ElementParagraphText(Text, InternalRectangle))
                        {
                            text.ProxyOwner = this;
                            text.Style = Style;

                            IGeometryPrimitive[] textShape = text.GetGeometry(true);
                            for (int i = 0; i < textShape.Length; i++)
                            {
                                IGeometryPrimitive ip = textShape[i];
                                if (ip is IDisposable)
                                {
                                    textShape[i] = ip.Clone() as IGeometryPrimitive;
                                }
                            }
                            // Text primitives are placed before the outline in the result.
                            l.InsertRange(0, textShape);
                        }
                        IGeometryPrimitive[] result = new IGeometryPrimitive[l.Count];
                        if (l.Count > 0)
                        {
                            l.CopyTo(result, 0);
                        }
                        Cache.Add(key, result, false);
                        return result.Clone() as IGeometryPrimitive[];
                    }
                }
            }
        }

        /// <summary>
        /// Moves the element with the given offset.
        /// </summary>
        /// <param name="offsetX">The moving offset in X-direction.</param>
        /// <param name="offsetY">The moving offset in Y-direction.</param>
        /// <returns>
        /// Returns <see langword="true"/> if the element is moved successfully. Otherwise returns <see langword="false"/> (for example,
        /// if the container forbids content changes).
        /// </returns>
        public override bool Move(IMeasurementUnit offsetX, IMeasurementUnit offsetY)
        {
            // A zero offset returns true without calling CanMove or raising change events.
            if (offsetX.Value != 0 || offsetY.Value != 0)
            {
                if (!CanMove(offsetX, offsetY))
                {
                    return false;
                }
                // The offset is mapped through the element's inverse transform because
                // InternalRectangle is kept in untransformed coordinates.
                Point2D v = GetInvertedVector(new Point2D(offsetX, offsetY));
                Rectangle2D newBounds = InternalRectangle;
                newBounds.Offset(v);
                // This flag is set only around the assignment so the cached geometry survives a
                // pure translation, and the finally block makes sure it is always reset, even on
                // exceptions.
                KeepCachedGeometryOnMove = true;
                try
                {
                    InternalRectangle = newBounds;
                }
                finally
                {
                    KeepCachedGeometryOnMove = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'To polygon' item.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
        [Description("Handles the MenuItem Click event for the context menu 'To polygon' item.")]
        private void OnContextMenuToPolygonClicked(object sender, EventArgs e)
        {
            // An action for undo is generated per set, but not per element.
            Guid actionId = Guid.Empty;
            bool manyElements = false;
            IElementContainer container = Container;
            Page page = Page;
            // For a multi-selection all conversions are wrapped in one atomic action so a single
            // undo reverts the whole set.
            if (ContextMenuObjects.Count > 1)
            {
                actionId = DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(actionId, "Convert to polygons", "Convert a set of rectangle elements to polygon elements");
                // Large batches suspend container updates and selection-change events. For
                // example, 12 selected out of 20 elements counts as large, and so does anything
                // over 30 items.
                manyElements = (ContextMenuObjects.Count > 30 ||
                    (ContextMenuObjects.Count > container.Elements.Count / 2 && ContextMenuObjects.Count > 10));
                if (manyElements)
                {
                    container.BeginUpdate(true, false, true);
                    page.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }
            // Every context-menu object is cast to ElementRectangle; the menu item is only offered
            // when all of them are rectangles.
            foreach (ElementRectangle rect in ContextMenuObjects)
            {
                if (rect.CanBeConverted())
                {
                    PrimitiveElementFunctionality.ConvertToPolygon(rect, true);
                }
            }
            if (ContextMenuObjects.Count > 1)
            {
                // This must mirror the Begin/Delay calls above in reverse order so that updates
                // and selection events resume.
                if (manyElements)
                {
                    page.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }
                ActionUtility.RaiseEndAtomicActionEvent(actionId, false);
            }
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'To polyspline' item.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The <see cref="EventArgs">EventArgs</see> that contains the event data.</param>
        [Description("Handles the MenuItem Click event for the context menu 'To polyspline' item.")]
        private void OnContextMenuToPolysplineClicked(object sender, EventArgs e)
        {
            // An action for undo is generated per set, but not per element.
            Guid actionId = Guid.Empty;
            bool manyElements = false;
            IElementContainer container = Container;
            Page page = Page;
            if (ContextMenuObjects.Count > 1)
            {
                actionId = DiagramHostInstanceId;
                ActionUtility.RaiseStartAtomicActionEvent(actionId, "Convert to polysplines", "Convert a set of rectangle elements to polyspline elements");
                manyElements = (ContextMenuObjects.Count > 30 ||
                    (ContextMenuObjects.Count > container.Elements.Count / 2 && ContextMenuObjects.Count > 10));
                if (manyElements)
                {
                    container.BeginUpdate(true, false, true);
                    page.SelectedElements.DelayCollectionChangedEvent(true, true);
                }
            }
            foreach (ElementRectangle rect in ContextMenuObjects)
            {
                if (rect.CanBeConverted())
                {
                    // Square rectangles use the generic conversion, while rounded ones are
                    // converted here using the rounded outline.
                    if (rect.Style.OutlineProperties.Rounding.IsEmpty)
                    {
                        PrimitiveElementFunctionality.ConvertToPolyspline(rect, true);
                    }
                    else
                    {
                        // Each rounded element gets its own atomic action, nested inside the batch
                        // action when there are several elements, so a failure is rolled back per
                        // element.
                        if (ContextMenuObjects.Count > 1)
                        {
                            ActionUtility.RaiseStartAtomicActionEvent(actionId, "Convert to polysplines", "Convert a set of rectangle elements to polyspline elements");
                        }
                        else
                        {
                            actionId = rect.DiagramHostInstanceId;
                            ActionUtility.RaiseStartAtomicActionEvent(actionId, "Convert to polyspline", "Convert the element to polyspline");
                        }
                        ElementPolyspline newPolyspline = new ElementPolyspline();
                        bool succeeded = false;
                        try
                        {
                            CopyInternalData(rect, newPolyspline);
                            newPolyspline.InternalPolyspline = rect.BuildRoundedRectangle(rect.Style.OutlineProperties.Rounding).Clone() as Polyspline;
                            // The built outline is normally closed; if it is not, line-style
                            // display defaults are applied instead of area-style ones.
                            if (newPolyspline.InternalPolyspline.Closed)
                            {
                                newPolyspline.Behavior.ShowInSelectedState = DefaultAttributesFor2DElementInSelectedState;
                                newPolyspline.Behavior.ShowInNormalState = DefaultAttributesFor2DElementInNormalState;
                            }
                            else
                            {
                                newPolyspline.Behavior.ShowInSelectedState = DefaultAttributesFor1DElementInSelectedState;
                                newPolyspline.Behavior.ShowInNormalState = DefaultAttributesFor1DElementInNormalState;
                            }
                            // The element is only swapped into the diagram when it belongs to a
                            // page; off a page the new polyspline is built and then dropped.
                            if (rect.Page != null)
                            {
                                ElementFunctionality.ReplaceElement(rect, newPolyspline);
                            }
                            succeeded = true;
                        }
                        finally
                        {
                            // The action is ended in every case and is cancelled if any step
                            // threw, so the undo stack stays balanced.
                            ActionUtility.RaiseEndAtomicActionEvent(actionId, !succeeded);
                        }
                    }
                }
            }
            if (ContextMenuObjects.Count > 1)
            {
                if (manyElements)
                {
                    page.SelectedElements.DelayCollectionChangedEvent(false, true);
                    container.EndUpdate(true, false, true);
                }
                ActionUtility.RaiseEndAtomicActionEvent(actionId, false);
            }
        }

        /// <summary>
        /// Raises the <see cref="SizePositionChanged">SizePositionChanged</see> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs">EventArgs</see> with event data.</param>
        protected override void OnSizePositionChanged(EventArgs e)
        {
            // During deserialization the cache is left alone, because load-time geometry changes
            // would otherwise clear entries mid-load.
            if (!Deserializing)
            {
                // The prefix removal drops every cached rounded shape, because the keys embed the
                // old rectangle.
                Cache.Remove("RoundedRectangle", true);
            }    
            base.OnSizePositionChanged(e);
        }

        /// <summary>
        /// Handles the redefined <see cref="Element.StylePropertyValueChanged">StylePropertyValueChanged</see> event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">A <see cref="IxdaLio.DrariRix.StylePropertyValueChangedEventArgs">StylePropertyValueChangedEventArgs</see> that contains the event data.</param>
        protected override void OnStyleChanged(object sender, StylePropertyValueChangedEventArgs e)
        {
            if (!Deserializing)
            {
                // Only a change to rounding affects the outline; the bounds, the geometry and the
                // render area all depend on the rounded shape.
                if (e.Source.Name == "Rounding")
                {
                    Cache.Remove("Bounds", false);
                    Cache.Remove("ElementGeometry", true);
                    Cache.Remove("RenderArea", true);
                }
            }
            base.OnStyleChanged(sender, e);
        }

        /// <summary>
        /// Scales the element with the given factors.
        /// </summary>
        /// <param name="scaleX">The scale factor in X-direction.</param>
        /// <param name="scaleY">The scale factor in Y-direction.</param>
        /// <param name="point">The scaling center point.</param>
        public override bool Scale(float scaleX, float scaleY, Point2D point)
        {
            // A factor of 1 on both axes returns true without checking CanScale or raising events.
            if (scaleX != 1.0f || scaleY != 1.0f)
            {
                if (!CanScale(scaleX, scaleY, point))
                {
                    return false;
                }
                // The center is mapped into untransformed coordinates, matching the space in which
                // InternalRectangle is stored.
                point = GetInvertedPoint(point);
                Rectangle2D newBounds = InternalRectangle;
                newBounds.Scale(scaleX, scaleY, point);
                InternalRectangle = newBounds;
            }
            return true;
        }

        /// <summary>
        /// Serializes the data part for the element.
        /// </summary>
        /// <param name="archive">A <see cref="StructuredSerializationArchive"/> as the serialization archive.</param>
        [Description("Serializes the data part for the element.")]
        protected override void SerializeData(StructuredSerializationArchive archive)
        {
            base.SerializeData(archive);
            // The version written here has to match the branch in DeserializeData that reads the
            // dedicated rectangle format.
            archive.WriteVersion(1, 0, 0, 1);
            DomSerializationHelper.WriteRectangle2D(archive, rectangle);
        }
        #endregion Protected methods
        #endregion Overriden methods

        #region Properties
        #region Public properties
        /// <summary>
        /// Gets the designer friendly type name for the element.
        /// </summary>
        /// <value>Returns designer friendly type information as a <see cref="String">String</see>.</value>
        [Browsable(false)]
        public override string FriendlyTypeName
        {
            get
            {
                string c = "Rectangle";
                string s = base.FriendlyTypeName;
                // A subclass keeps the name from the base class when that name differs from its
                // type name; otherwise "Rectangle" is shown.
                if (s != this.GetType().Name)
                {
                    c = s;
                }
                return c;
            }
        }

        /// <summary>
        /// Gets or sets this element's geometry as a collection of pure <see cref="IGeometryPrimitive">IGeometryPrimitive</see>s, not rendered into 2D elements.
        /// </summary>
        [Browsable(false)]
        [Hookable(false)]
        [Recordable(false)]
        protected internal override IGeometryPrimitive InternalGeometry
        {
            get
            {
                return InternalRectangle;
            }
            set
            {
                // The value must be a Rectangle2D; any other primitive throws an
                // InvalidCastException.
                InternalRectangle = (Rectangle2D)(object)value;
            }
        }

        /// <summary>
        /// Gets or sets the rectangle geometry of this element.
        /// </summary>
        /// <value>A <see cref="Rectangle2D">Rectangle2D</see> value defining the rectangle geometry of this element.</value>
        [Browsable(false)]
        [Recordable(true)]
        [RecordingCollapsible(true)]
        [Description("Geometry rectangle.")]
        [Category("Size and location")]
        [MergableProperty(false)]
        protected internal Rectangle2D InternalRectangle
        {
            get
            {
                return rectangle;
            }
            set
            {
                // Setting an equal rectangle raises no events; otherwise the changing events come
                // before the assignment and the changed events after it, in reverse order.
                if (rectangle != value)
                {
                    RaisePropertyChangingEvent("InternalGeometry");
                    RaisePropertyChangingEvent("InternalRectangle");
                    RaiseSizePositionChangingEvent();
                    rectangle = value;
                    RaiseSizePositionChangedEvent();
                    RaisePropertyChangedEvent("InternalRectangle");
                    RaisePropertyChangedEvent("InternalGeometry");
                }
            }
        }

        /// <summary>
        /// Gets the shape type of the element.
        /// </summary>
        /// <value>The shape type of the element.</value>
        /// <remarks>This property should return one of the <see cref="ElementShapeType">ElementShapeType</see> enumeration fields.</remarks>
        [Browsable(false)]
        public override ElementShapeType ShapeType
        {
            get
            {
                return ElementShapeType.TwoDimensional;
            }
        }

        /// <summary>
        /// Gets or sets the element size.
        /// </summary>
        /// <value>The element size as a <see cref="IxdaLio.DrariRix.Geometry2D.Size2D">Size2D</see> structure.</value>
        public override Size2D Size
        {
            get
            {
                return base.Size;
            }

            set
            {
                // Negative sizes are rejected before any event is raised.
                if (value.Width < MeasurementUnit.Empty || value.Height < MeasurementUnit.Empty)
                {
                    throw new ArgumentException("Element width and height must be non-negative.", "value");
                }
                RaisePropertyChangingEvent("Size");
                bool succeeded = true;
                if (Size != value)
                {
                    // The scale is new/old per axis; for example 100 to 150 gives 1.5. Both sides
                    // empty gives 1, and empty to non-empty or the reverse gives 0 because no
                    // ratio exists.
                    float widthScale = (!value.Width.IsEmpty && !this.Width.IsEmpty ?
                        (float)new Scale(value.Width, this.Width).Value : (value.Width.IsEmpty && this.Width.IsEmpty ? 1.0f : 0.0f));
                    float heightScale = (!value.Height.IsEmpty && !this.Height.IsEmpty ?
                        (float)new Scale(value.Height, this.Height).Value : (value.Height.IsEmpty && this.Height.IsEmpty ? 1.0f : 0.0f));
                    Point2D center = GetTransformedPoint(InternalRectangle.Center);
                    bool canScale = false;
                    // If a uniform resize is refused, the width alone is tried first and then the
                    // height alone, keeping the other side unchanged.
                    if (CanScale(widthScale, heightScale, center))
                    {
                        canScale = true;
                    }
                    else
                    {
                        if (CanScale(widthScale, 1.0f, center))
                        {
                            value.Height = Size.Height;
                            heightScale = 1.0f;
                            canScale = true;
                        }
                        else
                        {
                            if (CanScale(1.0f, heightScale, center))
                            {
                                value.Width = Size.Width;
                                widthScale = 1.0f;
                                canScale = true;
                            }
                        }
                    }
                    if (canScale)
                    {
                        if (InternalRectangle.IsEmpty)
                        {
                            // An empty rectangle grows from the origin; otherwise the resize keeps
                            // the current center.
                            InternalRectangle = new Rectangle2D(Point2D.Empty, value);
                        }
                        else
                        {
                            InternalRectangle = Rectangle2D.FromCenter(InternalRectangle.Center, value);
                        }
                    }
                    else
                    {
                        succeeded = false;
                    }
                    // A refused resize still raises Size changed so the earlier changing event
                    // stays paired.
                    if (!succeeded)
                    {
                        RaisePropertyChangedEvent("Size");
                    }
                }
                if (succeeded)
                {
                    // Unit types are recorded only for non-empty sides, because an empty side
                    // carries no meaningful unit.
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

        /// <summary>
        /// Gets or sets the measurement unit type for this element.
        /// </summary>
        /// <value>The element measurement unit type.</value>
        public override MeasurementUnitType UnitType
        {
            get
            {
                return rectangle.GetUnitType();
            }
            set
            {
                RaisePropertyChangingEvent("UnitType");
                base.UnitType = value;
                // The rectangle is converted to the new unit as well, since the getter reports the
                // unit from the rectangle, not from the base.
                rectangle.SetUnitType(value);
                RaisePropertyChangedEvent("UnitType");
            }
        }
        #endregion Public properties
        #endregion Properties
    }
}
