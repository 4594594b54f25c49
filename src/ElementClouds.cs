/*
 * Draws an element as a chain of small cloud arcs along a list of points, and keeps one control
 * point for each interior point. DrawShape walks each pair of neighbouring points, DrawArcsOnLine
 * cuts each segment into short chords, and DrawAnArc strokes one arc for each chord. Changes to
 * the Lines collection reach OnInternalGeometryCollectionChanging and
 * OnInternalGeometryCollectionChanged, which add, drop or rebuild LinesControlPoint entries and
 * clear the cached transformed points. CompleteContextMenu hit-tests the click and stores the
 * point or line found in fields, and the menu handlers later read those fields. The static
 * BuildRoundedPolyline replaces right-angle joints of a Lines chain with circular arcs.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;
using System.Windows.Forms;


namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Represents an element that draws a cloud outline along connected <see cref="Lines"/>.
    /// </summary>
    [Description("Polyline")]
    public class ElementClouds : ElementLines
    {
        /// <summary>
        /// Snapped break-point location saved by CompleteContextMenu for the "Add point" handler.
        /// It is in container coordinates after GetInvertedPoint has been applied.
        /// </summary>
        private Point2D contextMenuBreakPointLocation;
        /// <summary>
        /// Control point hit by the last context-menu request. The "Delete point" handler reads its
        /// connection index, so CompleteContextMenu must have set it before that item is clicked.
        /// </summary>
        private LinesControlPoint contextMenuControlPoint;
        /// <summary>
        /// Index of the line hit by the last context-menu request, used by the add, delete and
        /// convert handlers. It is -1 until a line has been hit.
        /// </summary>
        private int contextMenuLineIndex;
        /// <summary>
        /// Point list backing InternalLines, drawing and serialization. It holds N points, which
        /// make N-1 segments.
        /// </summary>
        private Lines lines;

        /// <summary>
        /// Point count recorded when a bulk Refresh starts. OnInternalGeometryCollectionChanged
        /// rebuilds the control points only if the count differs when the refresh ends.
        /// </summary>
        private int pointsCountBeforeRefresh;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ElementClouds()
        {
            // -1 marks that no line has been hit yet, which is the same value HitTestSection
            // returns on a miss.
            contextMenuLineIndex = -1;
            contextMenuBreakPointLocation = Point2D.Empty;
            lines = new Lines();
            // The new list is not base.InternalLines here, so its change events are subscribed on
            // this element.
            HookInternalGeometryEvents();
        }

        /// <summary>
        /// Initializes with the specified lines.
        /// </summary>
        /// <param name="lines">Lines to be used as geometry element defining lines.</param>
        public ElementClouds(Lines lines)
        {
            contextMenuLineIndex = -1;
            contextMenuBreakPointLocation = Point2D.Empty;
            this.lines = lines;
            // Hands the same Lines object to the base class, so HookInternalGeometryEvents below
            // finds them equal and does not subscribe a second time.
            base.InternalLines = lines;
            // Creates one LinesControlPoint for each interior point of the given lines before
            // change events are hooked.
            UpdateLinesControlPoints();
            HookInternalGeometryEvents();
        }

        /// <summary>Constructor.</summary>
        [Description("Constructor.")]
        protected ElementClouds(
            StructuredDeserializationArchive archive)
            : base(archive)
        {
            // Lines, control points and event hooks are set up later in DeserializeData, once the
            // archive has been read.
            contextMenuLineIndex = -1;
            contextMenuBreakPointLocation = Point2D.Empty;
        }

        /// <include file='DrariRix.xml' path='doc/method[@name="BuildBehavior"]/*' />
        protected override ElementBehavior BuildBehavior()
        {
            ElementBehavior behavior = base.BuildBehavior();

            // Shows all element attributes while the element is selected, whatever the base
            // behaviour set.
            behavior.ShowInSelectedState = ShowElementAttributes.All;

            return behavior;
        }

        /// <summary>
        /// Gets a <see cref="Polyspline"/> built from the given <see cref="Lines"/>, rounding the joints between lines perpendicular one with each other.
        /// </summary>
        /// <param name="polyline">Lines used for creating rounded lines.</param>
        /// <param name="rounding">Radius of the rounding between lines perpendicular one with each other.</param>
        /// <returns>Returns polyline with rounded angles.</returns>
        public static Polyspline BuildRoundedPolyline(Lines polyline, IMeasurementUnit rounding)
        {
            // An empty input returns this empty Polyspline unchanged.
            Polyspline cloud_polyline = new Polyspline();
            if (!polyline.IsEmpty)
            {
                // A single line has no joint to round, so it is returned as is.
                if (polyline.LineCount == 1)
                {
                    cloud_polyline.AddToTail(polyline.GetLine(0));
                    return cloud_polyline;
                }


                // Each line is copied, possibly trimmed at one or both ends, and followed by a
                // corner arc when its end meets a perpendicular line.
                for (int li = 0; li < polyline.LineCount; li++)
                {
                    Line line = polyline.GetLine(li);
                    Angle lineAngle = line.Angle;

                    // Only lines whose rounded angle is a multiple of 90 degrees (horizontal or
                    // vertical) are rounded. A line at 30 degrees, for example, is added
                    // untouched.
                    if (System.Math.Round(lineAngle.Degree) % 90 != 0)
                    {
                        cloud_polyline.AddToTail(line);
                        continue;
                    }

                    // line settings.
                    Point2D oldStartPoint = line.StartPoint;
                    Point2D oldEndPoint = line.EndPoint;
                    CircularArc sideRevolver;

                    // shorten the start of the line when the previous line is perpendicular to it.
                    if (li > 0)
                    {
                        // The start is trimmed only when the previous line is also axis-aligned
                        // and has a different rounded angle, so that the previous iteration drew
                        // an arc into this joint.
                        Line previousLine = polyline.GetLine(li - 1);
                        Angle previousAngle = previousLine.Angle;
                        if ((int)System.Math.Round(previousAngle.Degree) % 90 == 0 &&
                            System.Math.Round(previousAngle.Degree) != System.Math.Round(lineAngle.Degree))
                        {
                            // The offset is limited to half of each of the two lines, so two
                            // corners on one line cannot overlap. For rounding 10 on lines of
                            // length 12 and 40, the offset is 6.
                            MeasurementUnit startOffset = new MeasurementUnit(rounding.Value, rounding.UnitType);
                            if (startOffset > previousLine.Length / 2d)
                            {
                                startOffset = previousLine.Length / 2d;
                            }
                            if (startOffset > line.Length / 2d)
                            {
                                startOffset = line.Length / 2d;
                            }
                            // Moves the start forward along the line's own direction by the
                            // offset, to where the previous corner arc ends.
                            oldStartPoint.X += startOffset * System.Math.Cos(lineAngle.Radian);
                            oldStartPoint.Y += startOffset * System.Math.Sin(lineAngle.Radian);
                        }
                    }

                    // shorten the end of the line and build the corner arc when the next line is perpendicular to it.
                    sideRevolver = null;
                    // The last line has no following joint, so it gets no end trim and no arc.
                    if (li < polyline.LineCount - 1)
                    {
                        Line nextLine = polyline.GetLine(li + 1);
                        Angle nextAngle = nextLine.Angle;
                        if ((int)System.Math.Round(nextAngle.Degree) % 90 == 0 &&
                            System.Math.Round(nextAngle.Degree) != System.Math.Round(lineAngle.Degree))
                        {
                            MeasurementUnit radius = new MeasurementUnit(rounding.Value, rounding.UnitType);
                            if (radius > nextLine.Length / 2d)
                            {
                                radius = nextLine.Length / 2d;
                            }
                            if (radius > line.Length / 2d)
                            {
                                radius = line.Length / 2d;
                            }
                            // Corners of 2 pixels or less get no arc and no end trim, and the line
                            // is kept at full length.
                            if (UnitPixel.ToPixel(radius).Value > 2d)
                            {
                                // Pulls the end back along the line by the radius. A line from
                                // (0,0) to (100,0) with radius 10 then ends at (90,0).
                                oldEndPoint.X -= radius * System.Math.Cos(lineAngle.Radian);
                                oldEndPoint.Y -= radius * System.Math.Sin(lineAngle.Radian);
                                // Start of the next line moved forward by the radius, which is
                                // where the arc ends. A next line from (100,0) to (100,50) gives
                                // (100,10).
                                Point2D nextStartPoint = nextLine.StartPoint;
                                nextStartPoint.X += radius * System.Math.Cos(nextAngle.Radian);
                                nextStartPoint.Y += radius * System.Math.Sin(nextAngle.Radian);
                                // Bounds reach one more radius beyond each trimmed point. With the
                                // numbers above this gives left 80, top 0, right 100, bottom 20
                                // after normalizing.
                                Rectangle2D arcBounds = Rectangle2D.NormalizeRectangle(Rectangle2D.FromLTRB(
                                    oldEndPoint.X - radius * System.Math.Cos(lineAngle.Radian),
                                    oldEndPoint.Y - radius * System.Math.Sin(lineAngle.Radian),
                                    nextStartPoint.X + radius * System.Math.Cos(nextAngle.Radian),
                                    nextStartPoint.Y + radius * System.Math.Sin(nextAngle.Radian)));

                                // Rounding the cosine and sine reduces each axis-aligned direction
                                // to -1, 0 or 1, so the four turn cases below can be compared
                                // exactly.
                                double lineCos = System.Math.Round(System.Math.Cos(lineAngle.Radian));
                                double lineSin = System.Math.Round(System.Math.Sin(lineAngle.Radian));
                                double nextCos = System.Math.Round(System.Math.Cos(nextAngle.Radian));
                                double nextSin = System.Math.Round(System.Math.Sin(nextAngle.Radian));

                                // Picks the angle on the bounds where the arc's middle point lies,
                                // from the pair of directions. The example above (lineCos 1,
                                // nextSin 1) selects 315 degrees. A pair matching no case keeps 0
                                // degrees.
                                Angle arcMiddleAngle = Angle.Degree0;
                                if (lineSin == -1d && nextCos == 1d || lineCos == -1d && nextSin == 1d)
                                {
                                    arcMiddleAngle = Angle.Degree225;
                                }
                                else if (lineCos == 1d && nextSin == 1d || lineSin == -1d && nextCos == -1d)
                                {
                                    arcMiddleAngle = Angle.Degree315;
                                }
                                else if (lineSin == 1d && nextCos == -1d || lineCos == 1d && nextSin == -1d)
                                {
                                    arcMiddleAngle = Angle.Degree45;
                                }
                                else if (lineCos == -1d && nextSin == -1d || lineSin == 1d && nextCos == 1d)
                                {
                                    arcMiddleAngle = Angle.Degree135;
                                }

                                // The arc passes through the trimmed end, the chosen middle point
                                // and the next line's moved start.
                                sideRevolver = new CircularArc(oldEndPoint, nextStartPoint,
                                    Arc.CalculatePoint(arcMiddleAngle, arcBounds, line.GetUnitType()));
                            }
                        }
                    }

                    // The trimmed line is added first and its corner arc after it, so the pieces
                    // stay in path order.
                    cloud_polyline.AddToTail(new Line(oldStartPoint, oldEndPoint));
                    if (sideRevolver != null)
                        cloud_polyline.AddToTail(sideRevolver);
                }
            }
            return cloud_polyline;
        }




        /// <include file='DrariRix.xml' path='doc/method[@name="CanConvertToClosedFigure"]/*' />
        public override Boolean CanConvertToClosedFigure()
        {
            // Conversion first needs the base check to pass.
            if (!CanBeConverted())
            {
                return false;
            }
            // A closed figure needs at least two lines. ConvertToClosedFigure applies the same
            // limit.
            return InternalLines.LineCount > 1;
        }

        /// <include file='DrariRix.xml' path='doc/method[@name="CanConvertToOpenFigure"]/*' />
        /// <returns>Always returns <b>false</b>.</returns>
        public override Boolean CanConvertToOpenFigure()
        {
            // The element is already an open figure.
            return false;
        }

        /// <include file='DrariRix.xml' path='doc/method[@name="CompleteContextMenu"]/*' />
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context,
            Point2D interactiveLogicalLocation, ContextMenu menu)
        {
            // Base items are added first. The items below are inserted at the top of the menu,
            // ahead of them.
            base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

            if (context == ContextMenuContext.Element)
            {
                // Records whether the base added items, so a separator can be placed between its
                // items and the ones added here.
                Boolean isPopulated = menu.MenuItems.Count > 0;

                // Insert position for the next item, and at the end the count of items added here.
                Int32 menuItemIndex = 0;
                // Point and line editing is offered only when the menu was opened for exactly one
                // object.
                if (ContextMenuObjects.Count == 1)
                {
                    // add controll point items
                    Point2D containerPoint = CoordinateConverter.WorldToPage(this, interactiveLogicalLocation);
                    // Hit-tests control points in page coordinates. A hit point takes precedence
                    // over the line-editing items.
                    LinesControlPoint hitControlPoint =
                        HitTestElementPoint(typeof(LinesControlPoint), containerPoint, true) as LinesControlPoint;
                    if (hitControlPoint != null)
                    {
                        // Deleting a point is allowed when the element can be converted or has
                        // more than three points.
                        if (CanBeConverted() || InternalLines.Count > 3)
                        {
                            contextMenuControlPoint = hitControlPoint;
         
                            MenuItem delete = new MenuItem("Delete point",
                                new EventHandler(OnContextMenuDeleteControlPointItemClicked));
                            menu.MenuItems.Add(menuItemIndex, delete);
                            menuItemIndex++;
                        }
                    }
                    else
                    {
                        // Snaps the click to the nearest place on the outline in container
                        // coordinates, removes the element transform, then maps the transformed
                        // point back to page space to find which line it lies on.
                        Point2D breakPointLocation = CoordinateConverter.WorldToContainer(this, interactiveLogicalLocation);
                        ConvertToClosestLocationOnGeometryOutline(ref breakPointLocation, GetDefaultHitTestPadSize());
                        breakPointLocation = GetInvertedPoint(breakPointLocation);
                        containerPoint = CoordinateConverter.ContainerToPage(this, GetTransformedPoint(breakPointLocation));
                        // Returns the index of the first line within the default pad of the
                        // snapped point, or -1.
                        Int32 lineIndex = HitTestSection(containerPoint, GetDefaultHitTestPadSize());
                        if (lineIndex != -1)
                        {
                            // Saved for the click handlers, because they run after this method has
                            // returned.
                            contextMenuLineIndex = lineIndex;
                            contextMenuBreakPointLocation = breakPointLocation;


                        
                            MenuItem addBreakPoint = new MenuItem("Add point",
                                new EventHandler(OnContextMenuAddBreakPointItemClicked));
                            menu.MenuItems.Add(menuItemIndex, addBreakPoint);
                            menuItemIndex++;
                            // The convert and delete-line items need the element to be
                            // convertible. Otherwise only "Add point" is offered.
                            if (CanBeConverted())
                            {
                                // The last remaining line cannot be deleted.
                                if (InternalLines.LineCount > 1)
                                {
                                    addBreakPoint = new MenuItem("Delete line",
                                        new EventHandler(OnContextMenuDeleteLineItemClicked));
                                    menu.MenuItems.Add(menuItemIndex, addBreakPoint);
                                    menuItemIndex++;
                                }
                                // A separator sets the conversion items apart from the point and
                                // line items.
                                menu.MenuItems.Add(menuItemIndex, new MenuItem("-"));
                                menuItemIndex++;
                                addBreakPoint = new MenuItem("Line to cardinal curve",
                                    new EventHandler(OnContextMenuLineToCardinalCurveItemClicked));
                                menu.MenuItems.Add(menuItemIndex, addBreakPoint);
                                menuItemIndex++;
                                addBreakPoint = new MenuItem("Line to Bezier curve",
                                    new EventHandler(OnContextMenuLineToBezierCurveItemClicked));
                                menu.MenuItems.Add(menuItemIndex, addBreakPoint);
                                menuItemIndex++;
                                addBreakPoint = new MenuItem("Line to arc",
                                    new EventHandler(OnContextMenuLineToArcItemClicked));
                                menu.MenuItems.Add(menuItemIndex, addBreakPoint);
                                menuItemIndex++;
                            }
                        }

                    }
                    
                }

                // The separator is added only when both the base and this method added items, so
                // the menu never ends or starts with a bare separator.
                if (isPopulated && menuItemIndex > 0)
                {
                    menu.MenuItems.Add(menuItemIndex, new MenuItem("-"));
                }
            }
        }

        /// <include file='DrariRix.xml' path='doc/method[@name="ConvertToClosedFigure"]/*' />
        public override Element ConvertToClosedFigure()
        {
            // Matches CanConvertToClosedFigure. A single line cannot become a polygon.
            if (InternalLines.LineCount < 2)
            {
                throw new NotSupportedException("Conversion to closed figure is not supported");
            }
            Element element = new ElementPolygon(InternalLines.ToPolygon());
            // Keeps the polygon's own selected-state setting and puts it back after
            // CopyInternalData, so the copied data does not replace it.
            ShowElementAttributes showInMode = element.Behavior.ShowInSelectedState;
            CopyInternalData(this, element);
            element.Behavior.ShowInSelectedState = showInMode;
            return element;
        }

        /// <include file='DrariRix.xml' path='doc/method[@name="ConvertToOpenFigure"]/*' />
        /// <exception cref="NotSupportedException">Conversion to open figure is not supported.</exception>
        public override Element ConvertToOpenFigure()
        {
            throw new NotSupportedException("Conversion to open figure is not supported - element already represents open figure");
        }

        /// <include file='DrariRix.xml' path='doc/method[@name="DeserializeData_StructuredDeserializationArchive"]/*' />
        [Description("Deserializes the data part for the element.")]
        protected override void DeserializeData(StructuredDeserializationArchive archive)
        {
            // Base data comes first. SerializeData writes in the same order, and the two must stay
            // in step.
            base.DeserializeData(archive);

            archive.ReadVersion(1, 0, 0, 0);
            // The cast gives null if the stored object is not a Lines.
            lines = archive.ReadObject() as Lines;
            // Control points are built here, because the collection handlers skip that work while
            // Deserializing is set.
            UpdateLinesControlPoints();
            HookInternalGeometryEvents();
        }

        /// <include file='Internal.xml' path='doc/method[@name="DrawShape_IRenderEngine"]/*' />
        protected internal override void DrawShape(IRenderEngine engine)
        {
            // Draw the cloud arcs along each segment.
            for (int li = 0; li < lines.Count - 1; li++)
            {
                // Each pair of neighbouring points forms one segment. With fewer than two points
                // nothing is drawn.
                DrawArcsOnLine(engine, lines[li], lines[li + 1]);
            }
        }

        /// <summary>
        /// Draws the cloud arcs along a segment.
        /// </summary>
        /// <param name="engine">Engine.</param>
        /// <param name="startPt">Start pt.</param>
        /// <param name="endPt">End pt.</param>
        private void DrawArcsOnLine(IRenderEngine engine, Point2D startPt, Point2D endPt)
        {
            Line line = new Line(startPt, endPt);
            MeasurementUnit length = line.Length;
            // One arc for every 0.5 units of length, rounded. A segment of length 3 gives 6 arcs.
            // Length 0.2 rounds to 0, and no arc is drawn.
            int numberOfDashes = (int)System.Math.Round(length.Value / 0.5);

            for (int i = 0; i < numberOfDashes; i++)
            {
                // The delta runs from start to end reversed, so the sub-points below are computed
                // as start minus a fraction of it.
                double diffX = startPt.X.Value - endPt.X.Value;
                double diffY = startPt.Y.Value - endPt.Y.Value;

                // A zero delta would put the corner point in DrawAnArc on top of an end point,
                // leaving three collinear points with no centre. The small nudge keeps the three
                // points apart.
                if (diffX == 0)
                    diffX = 0.001;
                if (diffY == 0)
                    diffY = 0.001;

                // Sub-chord i runs from fraction i/n to (i+1)/n of the segment. From (0,0) to
                // (2,0) with n = 4, the first chord ends at (0.5, -0.00025).
                MeasurementUnit newStartX = new MeasurementUnit(startPt.X.Value - (i * diffX / numberOfDashes), length.UnitType);
                MeasurementUnit newStartY = new MeasurementUnit(startPt.Y.Value - (i * diffY / numberOfDashes), length.UnitType);


                MeasurementUnit newEndX = new MeasurementUnit(startPt.X.Value - ((i + 1) * diffX / numberOfDashes), length.UnitType);
                MeasurementUnit newEndY = new MeasurementUnit(startPt.Y.Value - ((i + 1) * diffY / numberOfDashes), length.UnitType);


                Point2D newStartDash = new Point2D(newStartX, newStartY);
                Point2D newEndDash = new Point2D(newEndX, newEndY);

                // Each sub-chord gets its own arc, which makes the scalloped cloud edge.
                DrawAnArc(engine, newStartDash, newEndDash);
            }
        }

        /// <summary>
        /// Draws an arc.
        /// </summary>
        /// <param name="engine">Engine.</param>
        /// <param name="startPoint">Start point.</param>
        /// <param name="endPoint">End point.</param>
        private void DrawAnArc(IRenderEngine engine, Point2D startPoint, Point2D endPoint)
        {
            try
            {
                // The corner (end.X, start.Y) makes a right angle with the two chord ends, so the
                // circle through the three points has the chord as its diameter.
                Point2D midPoint = new Point2D();
                midPoint.X = endPoint.X;
                midPoint.Y = startPoint.Y;

                // Find Center Point
                Point2D centerPoint = GenericGeometry2D.CalculateCenterPoint(startPoint, endPoint, midPoint);

                // Twice the centre-to-start distance gives the circle's diameter, used as the side
                // of the bounding square.
                MeasurementUnit sidelength = new Line(centerPoint, startPoint).Length * 2;
                // depth is used only for the empty check below. An empty result jumps to the
                // catch, and this arc is skipped.
                MeasurementUnit depth = new Line(startPoint, endPoint).Length / sidelength;

                if (true == depth.IsEmpty)
                {
                    throw new Exception();
                }

                // The square centred on the circle's centre is the ellipse box passed to the angle
                // and draw calls.
                Rectangle2D rect = Rectangle2D.FromCenter(centerPoint, new Size2D(sidelength, sidelength));

                // Angles of the chord ends on the bounding square, used to derive the start and
                // sweep.
                float start_angle = (float)Arc.CalculateAngle(startPoint, rect).Degree;
                float end_angle = (float)Arc.CalculateAngle(endPoint, rect).Degree;
                float middle_angle = (float)Arc.CalculateAngle(midPoint, rect).Degree;

                // When the start angle exceeds the end angle, 360 is added to the end so the sweep
                // is positive. For start 300 and end 60, the end becomes 420 and the sweep 120.
                if (start_angle > end_angle)
                {
                    if(middle_angle <= end_angle)
                    {
                        middle_angle += 360;
                    }
                    end_angle += 360;
                }

                float arcStart = start_angle;
                // The sweep lies in [0, 360), so subtracting 360 gives a negative sweep that draws
                // the opposite half-circle. A sweep of 180 is drawn as -180.
                float arcSweep = (end_angle - start_angle);
                // Any exception from the geometry or the drawing lands in the empty catch, so only
                // that arc is missed and the remaining arcs still draw.
                Rendering.DrawArc(engine, rect, arcStart, arcSweep - 360);
            }
            catch
            {
            }
        }

        /// <include file='DrariRix.xml' path='doc/method[@name="ExecuteDispose_Boolean"]/*' />
        protected override void ExecuteDispose()
        {
            // Handlers are removed while the lines reference is still set, because the unhook
            // method does nothing once it is null.
            UnhookInternalGeometryEvents();
            if (lines != null)
            {
                lines.Dispose();
                lines = null;
            }
            // Drops the context-menu control point reference, because the control point depends on
            // the lines that were just disposed.
            contextMenuControlPoint = null;
            base.ExecuteDispose();
        }




        /// <include file='DrariRix.xml' path='doc/method[@name="HitTestSection_Point2D"]/*' />
        public Int32 HitTestSection(Point2D point)
        {
            // With an empty pad width, a hit needs the point to lie on the line itself.
            return HitTestSection(point, MeasurementUnit.Empty);
        }

        /// <include file='DrariRix.xml' path='doc/method[@name="HitTestSection_Point2D_IMeasurementUnit"]/*' />
        public virtual Int32 HitTestSection(Point2D point, IMeasurementUnit padWidth)
        {
            if (!InternalLines.IsEmpty)
            {
                // A whole-element hit test runs first, so the per-line checks happen only near the
                // element.
                if (HitTest(point, padWidth))
                {
                    // Lines are checked in order, and the first hit wins where lines overlap.
                    for (int i = 0; i < InternalLines.LineCount; i++)
                    {
                        Line line = InternalLines.GetLine(i);
                        IGeometryPrimitive transformedLine =
                            GetTransformedGeometryPrimitive(line);
                        if (HitTestGeometryPrimitive(transformedLine, point, padWidth))
                        {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Subscribes the changing and changed handlers to the lines field, which keep control
        /// points and cached data in step with the point list.
        /// </summary>
        private void HookInternalGeometryEvents()
        {
            // Lines shared with the base ElementLines are already hooked there; hooking them again
            // would run each change twice (two control points per added point).
            if (lines != null && lines != base.InternalLines)
            {
                lines.CollectionChanging += new CollectionChangeEventHandler(OnInternalGeometryCollectionChanging);
                lines.CollectionChanged += new CollectionChangeEventHandler(OnInternalGeometryCollectionChanged);
            }
        }




        /// <include file='DrariRix.xml' path='doc/method[@name="InitializeCoordinates"]/*' />
        protected override void InitializeCoordinates()
        {
            // Starts with a single horizontal line whose length is the default element width.
            Size2D defaultSize = GetDefaultElementSizeToInitializeCoordinates();
            Lines initialLines = new Lines();
            // The first point is at the origin and the second at (width, 0).
            initialLines.Add(Point2D.Empty);
            initialLines.Add(new Point2D(defaultSize.Width, MeasurementUnit.Empty));
            // Goes through the setter, so control points, event hooks and change notifications are
            // all set up.
            InternalLines = initialLines;
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu Add control point item.
        /// </summary>
        /// <param name="sender">MenuItem sending event.</param>
        /// <param name="e">Event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [Description("Handles the MenuItem Click event for the context menu Add control point item.")]
        private void OnContextMenuAddBreakPointItemClicked(Object sender, EventArgs e)
        {
            // Uses the line index and location saved by CompleteContextMenu. The final true is
            // passed on unchanged.
            PrimitiveElementFunctionality.BreakLine(this, contextMenuLineIndex, contextMenuBreakPointLocation, true);
        }

        /// <summary> 
        /// Handles the MenuItem Click event for the context menu Delete control point item.
        ///</summary>
        ///<param name="sender">MenuItem sending event.</param>
        ///<param name="e">Event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [Description("Handles the MenuItem Click event for the context menu Delete control point item.")]
        private void OnContextMenuDeleteControlPointItemClicked(Object sender, EventArgs e)
        {
            // Deletes the point at the connection index of the control point saved by
            // CompleteContextMenu.
            PrimitiveElementFunctionality.DeletePoint(this, contextMenuControlPoint.LinesConnectionPointIndex, true);
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu Delete line item.
        /// </summary>
        /// <param name="sender">MenuItem sending event.</param>
        /// <param name="e">Event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [Description("Handles the MenuItem Click event for the context menu Delete line item.")]
        private void OnContextMenuDeleteLineItemClicked(Object sender, EventArgs e)
        {
            // Deletes the line saved by CompleteContextMenu. That method offers this item only
            // when more than one line exists.
            PrimitiveElementFunctionality.DeleteLine(this, contextMenuLineIndex, true);
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'Line to arc' item.
        /// </summary>
        /// <param name="sender">MenuItem sending event.</param>
        /// <param name="e">Event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [Description("Handles the MenuItem Click event for the context menu 'Line to arc' item.")]
        private void OnContextMenuLineToArcItemClicked(Object sender, EventArgs e)
        {
            // Converts the saved line to a circular arc. The cardinal and Bezier handlers below
            // work the same way on the same saved index.
            PrimitiveElementFunctionality.ConvertToCircularArc((ElementLines)this, contextMenuLineIndex, true);
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'Line to Bezier curve' item.
        /// </summary>
        /// <param name="sender">MenuItem sending event.</param>
        /// <param name="e">Event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [Description("Handles the MenuItem Click event for the context menu 'Line to Bezier curve' item.")]
        private void OnContextMenuLineToBezierCurveItemClicked(Object sender, EventArgs e)
        {
            PrimitiveElementFunctionality.ConvertToBezierCurve((ElementLines)this, contextMenuLineIndex, true);
        }

        /// <summary>
        /// Handles the MenuItem Click event for the context menu 'Line to cardinal curve' item.
        /// </summary>
        /// <param name="sender">MenuItem sending event.</param>
        /// <param name="e">Event data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [Description("Handles the MenuItem Click event for the context menu 'Line to cardinal curve' item.")]
        private void OnContextMenuLineToCardinalCurveItemClicked(Object sender, EventArgs e)
        {
            PrimitiveElementFunctionality.ConvertToCardinalCurve((ElementLines)this, contextMenuLineIndex, true);
        }

        /// <include file='DrariRix.xml' path='doc/method[@name="OnInternalGeometryCollectionChanged_Object_CollectionChangeEventArgs"]/*' />
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        protected virtual void OnInternalGeometryCollectionChanged(Object sender, CollectionChangeEventArgs e)
        {
            // During deserialization control point upkeep is skipped, since DeserializeData
            // rebuilds the control points after reading.
            if (!Deserializing)
            {
                switch (e.Action)
                {
                    case CollectionChangeAction.Add:
                        // a new point added
                        if (InternalLines.Count > 2)
                        {
                            // The point that was last before this add (index Count-2) is now
                            // interior and gets a control point. Going from 2 to 3 points adds a
                            // control point for index 1.
                            ControlPoints.Add(new LinesControlPoint(InternalLines, InternalLines.Count - 2));
                        }


                        break;
                    case CollectionChangeAction.Remove:
                        // delete last point
                        // Find the LinesControlPoint with the LinesConnectionPointIndex equal to the last connection point
                        for (int i = ControlPoints.Count - 1; i >= 0; i--)
                        {
                            if (ControlPoints[i] is LinesControlPoint)
                            {
                                LinesControlPoint linesControlPoint =
                                    (LinesControlPoint)ControlPoints[i];
                                // After a removal, the point at Count-1 is the new end point and
                                // is no longer interior. Going from 4 to 3 points removes the
                                // control point for index 2.
                                if (linesControlPoint.LinesConnectionPointIndex == InternalLines.Count - 1)
                                {
                                    ControlPoints.Remove(linesControlPoint);
                                    break;
                                }
                            }
                        }

                        break;

                    case CollectionChangeAction.Refresh:
                        // a lot of points changed
                        if (e.Element == null && pointsCountBeforeRefresh != InternalLines.Count)
                        {
                            UpdateLinesControlPoints();
                        }

                        break;
                    default:
                        throw new NotSupportedException(
                            string.Format("Support for CollectionChangeAction.{0} is not implemented", e.Action));
                }
                // Moved points make the cached transformed points stale.
                Cache.Remove("LinesTransformedPoints");
            }
            // Change notifications are raised even during deserialization, and in the reverse
            // order of the changing notifications.
            RaiseSizePositionChangedEvent();
            RaisePropertyChangedEvent("InternalLines");
            RaisePropertyChangedEvent("InternalGeometry");
        }



        /// <include file='DrariRix.xml' path='doc/method[@name="OnInternalGeometryCollectionChanging_Object_CollectionChangeEventArgs"]/*' />
        protected virtual void OnInternalGeometryCollectionChanging(Object sender, CollectionChangeEventArgs e)
        {
            // Changing notifications go out before the collection changes, pairing with the
            // changed notifications in OnInternalGeometryCollectionChanged.
            RaisePropertyChangingEvent("InternalGeometry");
            RaisePropertyChangingEvent("InternalLines");

            if (!Deserializing)
            {
                if (e.Action == CollectionChangeAction.Refresh && e.Element == null)
                {
                    // Saves the count before a bulk refresh so the changed handler can tell
                    // whether points were added or removed.
                    pointsCountBeforeRefresh = InternalLines.Count;
                }
            }
            RaiseSizePositionChangingEvent();
        }

        /// <include file='DrariRix.xml' path='doc/method[@name="SerializeData_StructuredSerializationArchive"]/*' />
        [Description("Serializes the data part for the element.")]
        protected override void SerializeData(StructuredSerializationArchive archive)
        {
            base.SerializeData(archive);

            // Version and the lines object are written after the base data. DeserializeData reads
            // them back in this order.
            archive.WriteVersion(1, 0, 0, 0);
            archive.WriteObject(lines);
        }

        /// <summary>
        /// Removes the same handlers that HookInternalGeometryEvents adds. Removing one that was
        /// never added has no effect.
        /// </summary>
        private void UnhookInternalGeometryEvents()
        {
            if (lines != null)
            {
                lines.CollectionChanging -= new CollectionChangeEventHandler(OnInternalGeometryCollectionChanging);
                lines.CollectionChanged -= new CollectionChangeEventHandler(OnInternalGeometryCollectionChanged);
            }
        }

        /// <include file='DrariRix.xml' path='doc/method[@name="UpdateLinesControlPoints"]/*' />
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        protected virtual void UpdateLinesControlPoints()
        {
            // Control point events are unhooked during the rebuild and hooked again in the finally
            // block, even if an exception is thrown.
            UnhookControlPointsEvents();
            Boolean isCollectionChanged = false;

            try
            {
                // Delete controll points ("trailing" controll points) that refere lines that no longer exists
                Int32 lastLineRefered = 0;
                // Walks backwards so that RemoveAt does not shift entries not yet visited.
                for (Int32 i = ControlPoints.Count - 1; i >= 0; i--)
                {
                    if (ControlPoints[i] is LinesControlPoint)
                    {
                        LinesControlPoint linesControlPoint = (LinesControlPoint)ControlPoints[i];
                        // Only interior points, indices below Count-1, keep a control point. All
                        // are removed when there are no lines. Going from 5 points to 3 removes
                        // indices 2 and 3.
                        if (InternalLines == null || linesControlPoint.LinesConnectionPointIndex >= InternalLines.Count - 1)
                        {
                            if (!isCollectionChanged)
                            {
                                // Delayed change notification is switched on at the first
                                // modification, and switched off in the finally block only if a
                                // change was made.
                                ControlPoints.DelayCollectionChangedEvent(true, true);
                                isCollectionChanged = true;
                            }
                            ControlPoints.RemoveAt(i);
                        }
                        else
                        {
                            // if the geometry changed - say just one point moved - assign new info anyway
                            if (linesControlPoint.Geometry != InternalLines)
                            {
                                if (!isCollectionChanged)
                                {
                                    ControlPoints.DelayCollectionChangedEvent(true, true);
                                    isCollectionChanged = true;
                                }
                                // Rebinds a kept control point to the current Lines object when
                                // the collection object was replaced.
                                linesControlPoint.Geometry = InternalLines;
                            }
                            // Tracks the highest interior index that still has a control point, so
                            // that only indices after it are added below.
                            if (lastLineRefered < linesControlPoint.LinesConnectionPointIndex)
                            {
                                lastLineRefered = linesControlPoint.LinesConnectionPointIndex;
                            }
                        }
                    }
                }

                if (InternalLines != null)
                {
                    // Starts at 1 when no control point remains, so the first point (index 0) and
                    // the last (Count-1) get none. With 5 points and control points 1 and 2 kept,
                    // only 3 is added.
                    for (Int32 i = lastLineRefered + 1; i < InternalLines.Count - 1; i++)
                    {
                        if (!isCollectionChanged)
                        {
                            ControlPoints.DelayCollectionChangedEvent(true, true);
                            isCollectionChanged = true;
                        }

                        ControlPoints.Add(new LinesControlPoint(InternalLines, i));
                    }
                }
            }
            finally
            {
                // Ends the delayed notification started above, only when the loop actually changed
                // the collection.
                if (isCollectionChanged)
                {
                    ControlPoints.DelayCollectionChangedEvent(false, true);
                }
                HookControlPointsEvents();
            }
        }

        /// <include file='DrariRix.xml' path='doc/property[@name="FriendlyTypeName"]/*' />
        [Browsable(false)]
        public override String FriendlyTypeName
        {
            get
            {
                String name = "Polyline";
                String friendlyTypeName = base.FriendlyTypeName;
                // A base name different from the runtime type name takes precedence. Otherwise
                // "Polyline" is returned.
                if (friendlyTypeName != GetType().Name)
                {
                    name = friendlyTypeName;
                }

                return name;
            }
        }

        /// <include file='Internal.xml' path='doc/property[@name="InternalGeometry"]/*' />
        [Browsable(false), Recordable(false), Hookable(false)]
        protected internal override IGeometryPrimitive InternalGeometry
        {
            get
            {
                return InternalLines;
            }
            set
            {
                // A value that is not a Lines becomes null, which the InternalLines setter rejects
                // while lines is set.
                InternalLines = value as Lines;
            }
        }

        /// <include file='Internal.xml' path='doc/property[@name="InternalLines"]/*' />
        /// <exception cref="ArgumentNullException">Argument of method being set is null.</exception>
        [Description("Collection of connected geometry lines."),
        Category("Size and location"), MergableProperty(false),
        RecordingCollapsible(true), Hookable(true), Recordable(true)]
        protected internal Lines InternalLines
        {
            get
            {
                return lines;
            }
            set
            {
                // Assigning the same instance does nothing, and no events are raised.
                if (lines != value)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    RaisePropertyChangingEvent("InternalGeometry");
                    RaisePropertyChangingEvent("InternalLines");
                    RaiseSizePositionChangingEvent();
                    // Clears the cached transformed points before the swap, so nothing reads stale
                    // positions computed from the old list.
                    Cache.Remove("LinesTransformedPoints");
                    // The old list is unhooked before the field changes, because the unhook method
                    // works on the current field.
                    UnhookInternalGeometryEvents();
                    Lines temp = lines;
                    lines = value;
                    // Control points are rebound or rebuilt against the new list before its events
                    // are hooked.
                    UpdateLinesControlPoints();
                    HookInternalGeometryEvents();
                    if (temp != null)
                    {
                        // The old list is handed to DisposableObjects rather than disposed here.
                        // It is registered under Root when there is no ProxyOwner, otherwise under
                        // this element.
                        DisposableObjects.AddDisposableObject(ProxyOwner == null ? Root : this, temp, false);
                    }
                    // Clears the saved geometry used for scaling, since it belonged to the
                    // replaced list.
                    SavedGeometryForScaling = null;
                    RaiseSizePositionChangedEvent();
                    RaisePropertyChangedEvent("InternalLines");
                    RaisePropertyChangedEvent("InternalGeometry");
                }
            }
        }



        /// <include file='DrariRix.xml' path='doc/property[@name="ShapeType"]/*' />
        [Browsable(false)]
        public override ElementShapeType ShapeType
        {
            get
            {
                // The element is a line-like shape, not an area.
                return ElementShapeType.OneDimensional;
            }
        }
    }
}
