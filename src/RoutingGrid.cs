namespace IxdaLio.DrariRix
{
    using System;
    using System.Collections;
    using System.Drawing;
    using IxdaLio.DrariRix.Geometry2D;
    using IxdaLio.DrariRix.Measurement;

    /// <summary>
    /// Implements the functionality required for routing a straight line around obstacles. 
    /// </summary>
    public sealed class RoutingGrid
    {
        #region Nested Types

        /// <summary>
        /// Defines known routing grid directions.
        /// </summary>
        public enum RoutingDirection
        {
            /// <summary>
            /// Routes along bottom side.
            /// </summary>
            Bottom = 8,

            /// <summary>
            /// Routes along the left side.
            /// </summary>
            Left = 1,

            /// <summary>
            /// Routes along right side.
            /// </summary>
            Right = 4,

            /// <summary>
            /// Routes along the upper side.
            /// </summary>
            Top = 2
        }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Constructor.
        /// </summary>
        private RoutingGrid()
        {
            this.horzGrid = new SortedList();
            this.vertGrid = new SortedList();
            this.gridCells = new ArrayList();
            this.bounds = RectangleF.Empty;
            this.needUpdate = true;
            this.openRoutingCells = new SortedList();
            this.closedRoutingCells = new Hashtable();
            this.pendingRoutingCells = new Hashtable();
            this.ignoredElements = new SimpleElementCollection();
            this.elementsToRouteAround = new Hashtable();
            this.elementsBounds = new Hashtable();
            this.elementsInZOrder = new SimpleElementCollection();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="engine">Routing engine.</param>
        /// <exception cref="ArgumentNullException">The Container parameter cannot be a null reference.</exception>
        public RoutingGrid(RoutingEngineBase engine)
        {
            this.horzGrid = new SortedList();
            this.vertGrid = new SortedList();
            this.gridCells = new ArrayList();
            this.bounds = RectangleF.Empty;
            this.needUpdate = true;
            this.openRoutingCells = new SortedList();
            this.closedRoutingCells = new Hashtable();
            this.pendingRoutingCells = new Hashtable();
            this.ignoredElements = new SimpleElementCollection();
            this.elementsToRouteAround = new Hashtable();
            this.elementsBounds = new Hashtable();
            this.elementsInZOrder = new SimpleElementCollection();

            // The engine must be non-null and have a container, because the unit type and every
            // coordinate conversion come from that container.
            if (engine == null)
            {
                throw new ArgumentNullException("engine");
            }

            if (engine.Container == null)
            {
                throw new ArgumentException("Given routing engine must must have target element container assigned to it", "engine");
            }

            this.engine = engine;
            // The unit type is fixed here, so later changes to the container's units need a new
            // grid.
            this.unitType = engine.Container is Page ? (engine.Container as Page).PageUnitType :
                                                       (engine.Container as Element).UnitType;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adjusts the elbow distance from elements route in the given array of routing points.
        /// </summary>
        /// <param name="routingElement">The element that is being routed.</param>
        /// <param name="routeStartPoint">The starting point of the route for the given element.</param>
        /// <param name="routeEndPoint">The ending point of the route for the given element.</param>
        /// <param name="points">The collection of routing points with setting that will be checked/updated.</param>
        /// <returns>Returns the value indicates whether routing points have been changed or not.</returns>
        private bool AdjustElbowDistanceFromConstraints(Element routingElement, PointF routeStartPoint,
                                                        PointF routeEndPoint, ArrayList points)
        {
            bool changed = false;

            // Each consecutive pair forms one segment. A segment is vertical when X is equal, even
            // though the variable is named horizontal.
            if (points.Count > 1)
            {
                for (int i = 1; i < points.Count; i++)
                {
                    PointF firstPoint = (PointF) points[i - 1];
                    PointF secondPoint = (PointF) points[i];
                    bool horizontal = firstPoint.X == secondPoint.X;
                    RoutingDirection direction = horizontal ? firstPoint.Y < secondPoint.Y ? RoutingDirection.Bottom : RoutingDirection.Top : firstPoint.X < secondPoint.X ? RoutingDirection.Right : RoutingDirection.Left;

                    // adjustment will affect elements to route around only (white cells and cells with "route-through" constraint will be ignored
                    float maxRoutingAroundConstraintOffset = horizontal ? this.MaxRoutingAroundConstraintOffset.Height :
                                                                          this.MaxRoutingAroundConstraintOffset.Width;
                    RoutingCell startCell = this.GetRoutingCellFromPoint(firstPoint);

                    // Only segments that start on a pass-through or ignored cell are adjusted.
                    // Segments in free space are left alone.
                    if (startCell.RoutingConstraint == ConnectorRouting.RouteThrough ||
                        this.IgnoredElements.Contains(startCell.Element))
                    {
                        ArrayList elementCells = new ArrayList();
                        RoutingCell prevCell = startCell;
                        PointF startCellIntersection = firstPoint;

                        // route along the entire element. Check all cells on the way and find out where the constraint is on whole element
                        while (prevCell != null)
                        {
                            if (!elementCells.Contains(prevCell))
                            {
                                elementCells.Add(prevCell);
                            }

                            // get where top or bottom constraint ends
                            bool turnAround = false;

                            switch (direction)
                            {
                                case RoutingDirection.Left:
                                {
                                    startCellIntersection.X = prevCell.Left;
                                    if (startCellIntersection.X <= secondPoint.X)
                                    {
                                        turnAround = true;
                                    }
                                    else if (startCellIntersection.X <= this.Bounds.Left)
                                    {
                                        secondPoint.X = this.Bounds.Left;
                                        turnAround = true;
                                    }
                                    break;
                                }
                                case RoutingDirection.Top:
                                {
                                    startCellIntersection.Y = prevCell.Top;
                                    if (startCellIntersection.Y <= secondPoint.Y)
                                    {
                                        turnAround = true;
                                    }
                                    else if (startCellIntersection.Y <= this.Bounds.Top)
                                    {
                                        secondPoint.Y = this.Bounds.Top;
                                        turnAround = true;
                                    }
                                    break;
                                }
                                case RoutingDirection.Right:
                                {
                                    startCellIntersection.X = prevCell.Right;
                                    if (startCellIntersection.X >= secondPoint.X)
                                    {
                                        turnAround = true;
                                    }
                                    else if (startCellIntersection.X >= this.Bounds.Right)
                                    {
                                        secondPoint.X = this.Bounds.Right;
                                        turnAround = true;
                                    }
                                    break;
                                }
                                case RoutingDirection.Bottom:
                                {
                                    startCellIntersection.Y = prevCell.Bottom;
                                    if (startCellIntersection.Y >= secondPoint.Y)
                                    {
                                        turnAround = true;
                                    }
                                    else if (startCellIntersection.Y >= this.Bounds.Bottom)
                                    {
                                        secondPoint.Y = this.Bounds.Bottom;
                                        turnAround = true;
                                    }
                                    break;
                                }
                            }

                            if (turnAround)
                            {
                                break;
                            }

                            RoutingCell cell = prevCell;

                            // If no neighbour contains the current point, the same lookup is
                            // repeated once before the walk ends on null.
                            prevCell = this.GetNeighbourRoutingCell(prevCell, direction, startCellIntersection);
                            if (prevCell == null)
                            {
                                prevCell = this.GetNeighbourRoutingCell(cell, direction, startCellIntersection);
                            }
                        }

                        RoutingCell endCell = (RoutingCell) elementCells[elementCells.Count - 1];

                        // endCell can be from the previous element
                        if (endCell.RoutingConstraint == ConnectorRouting.RouteThrough ||
                            this.IgnoredElements.Contains(endCell.Element))
                        {
                            // look for neighbours that might be important when finding out the length between element and elbow condition
                            RoutingCell neighbourCell1 = this.GetNeighbourRoutingCell(startCell,
                                                                                      this.GetOppositeRoutingDirection(direction),
                                                                                      firstPoint);
                            // The cells just before and after the run are added, because their
                            // constraints limit how far the segment may move.
                            if (neighbourCell1 != null && !elementCells.Contains(neighbourCell1))
                            {
                                elementCells.Insert(0, neighbourCell1);
                            }

                            RoutingCell neighbourCell2 = this.GetNeighbourRoutingCell(endCell, direction, secondPoint);
                            if (neighbourCell2 != null && !elementCells.Contains(neighbourCell2))
                            {
                                elementCells.Add(neighbourCell2);
                            }

                            if (horizontal)
                            {
                                // Each side starts at twice the spacing, the largest gap that
                                // counts as enough room. A cell that blocks without touching the
                                // segment sets that side to 0.
                                float leftSegmentWayToEdge = 2 * maxRoutingAroundConstraintOffset;
                                float rightSegmentWayToEdge = 2 * maxRoutingAroundConstraintOffset;

                                // get the width of the way between from left wall and elbow, the same between the other elbow and right wall
                                foreach (RoutingCell cell in elementCells)
                                {
                                    // calculate how long cells overlap
                                    float cellTopLocation = cell.Top;

                                    if (direction == RoutingDirection.Bottom && cellTopLocation < firstPoint.Y)
                                    {
                                        cellTopLocation = firstPoint.Y;
                                    }
                                    else if (direction == RoutingDirection.Top && cellTopLocation < secondPoint.Y)
                                    {
                                        cellTopLocation = secondPoint.Y;
                                    }

                                    float cellBottomLocation = cell.Bottom;

                                    if (direction == RoutingDirection.Top && cellBottomLocation > firstPoint.Y)
                                    {
                                        cellBottomLocation = firstPoint.Y;
                                    }
                                    else if (direction == RoutingDirection.Bottom && cellBottomLocation > secondPoint.Y)
                                    {
                                        cellBottomLocation = secondPoint.Y;
                                    }

                                    // calculate left segment width
                                    if (leftSegmentWayToEdge > 0)
                                    {
                                        if (cell.RoutingConstraint != ConnectorRouting.RouteThrough &&
                                            !this.IgnoredElements.Contains(cell.Element) && cell.Left != firstPoint.X)
                                        {
                                            // either it is free cell and in this case we don't expect any constraint or
                                            // cell doesn't touche the border of the element to exclude the space between border and route
                                            leftSegmentWayToEdge = 0;
                                        }
                                        else
                                        {
                                            float widthToLeftWall = firstPoint.X - cell.Left;

                                            if (widthToLeftWall < leftSegmentWayToEdge)
                                            {
                                                float leftWidth = widthToLeftWall;
                                                // A shorter gap found beyond the cell in that
                                                // direction replaces the current side width.
                                                if (this.FindClosestRoutingCellWithConstraint(cell, RoutingDirection.Left,
                                                                                              cellTopLocation, cellBottomLocation,
                                                                                              leftSegmentWayToEdge, ref leftWidth) != null)
                                                {
                                                    if (leftWidth < leftSegmentWayToEdge)
                                                    {
                                                        leftSegmentWayToEdge = leftWidth;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // calculate right segment width
                                    if (rightSegmentWayToEdge > 0)
                                    {
                                        if (cell.RoutingConstraint != ConnectorRouting.RouteThrough &&
                                            !this.IgnoredElements.Contains(cell.Element) && cell.Right != firstPoint.X)
                                        {
                                            // either it is free cell and in this case we don't expect any constraint or
                                            // cell doesn't touche the border of the element to exclude the space between border and route
                                            rightSegmentWayToEdge = 0;
                                        }
                                        else
                                        {
                                            float widthToRightWall = cell.Right - firstPoint.X;

                                            if (widthToRightWall < rightSegmentWayToEdge)
                                            {
                                                float rightWidth = widthToRightWall;
                                                if (this.FindClosestRoutingCellWithConstraint(cell, RoutingDirection.Right,
                                                                                              cellTopLocation, cellBottomLocation,
                                                                                              rightSegmentWayToEdge, ref rightWidth) != null)
                                                {
                                                    if (rightWidth < rightSegmentWayToEdge)
                                                    {
                                                        rightSegmentWayToEdge = rightWidth;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                float horzWidthChange = 0;

                                // shift elbow only if there is enough space
                                if (leftSegmentWayToEdge < maxRoutingAroundConstraintOffset ||
                                    rightSegmentWayToEdge < maxRoutingAroundConstraintOffset)
                                {
                                    // If there is room for the full spacing on both sides, the
                                    // segment moves just enough to give the tight side its
                                    // spacing. Otherwise it is centred. For example, with spacing
                                    // 4: left 1 and right 9 gives a shift of 3, while left 1 and
                                    // right 3 gives a shift of (3-1)/2 = 1.
                                    if (leftSegmentWayToEdge + rightSegmentWayToEdge >= 2 * maxRoutingAroundConstraintOffset)
                                    {
                                        if (leftSegmentWayToEdge < maxRoutingAroundConstraintOffset)
                                        {
                                            horzWidthChange = maxRoutingAroundConstraintOffset - leftSegmentWayToEdge;
                                        }
                                        else
                                        {
                                            horzWidthChange = rightSegmentWayToEdge - maxRoutingAroundConstraintOffset;
                                        }
                                    }
                                    else
                                    {
                                        horzWidthChange = (rightSegmentWayToEdge - leftSegmentWayToEdge) / 2;
                                    }

                                    // Both ends of the segment move by the same amount, so it
                                    // stays straight.
                                    if (horzWidthChange != 0)
                                    {
                                        PointF pointFirst = (PointF) points[i - 1];
                                        PointF pointSecond = (PointF) points[i];

                                        firstPoint = pointFirst;
                                        firstPoint.X = firstPoint.X + horzWidthChange;
                                        secondPoint = pointSecond;
                                        secondPoint.X = secondPoint.X + horzWidthChange;

                                        if (pointFirst.X != firstPoint.X || pointFirst.Y != firstPoint.Y)
                                        {
                                            points[i - 1] = firstPoint;
                                            changed = true;
                                        }

                                        if (pointSecond.X != secondPoint.X || pointSecond.Y != secondPoint.Y)
                                        {
                                            points[i] = secondPoint;
                                            changed = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                float topSegmentWayToEdge = 2 * maxRoutingAroundConstraintOffset;
                                float bottomSegmentWayToEdge = 2 * maxRoutingAroundConstraintOffset;

                                // get the height of the way between from top wall and elbow, the same between the other elbow and bottom wall
                                foreach (RoutingCell cell in elementCells)
                                {
                                    // calculate how long cells overlap
                                    float cellLeftLocation = cell.Left;

                                    if (direction == RoutingDirection.Right && cellLeftLocation < firstPoint.X)
                                    {
                                        cellLeftLocation = firstPoint.X;
                                    }
                                    else if (direction == RoutingDirection.Left && cellLeftLocation < secondPoint.X)
                                    {
                                        cellLeftLocation = secondPoint.X;
                                    }

                                    float cellRightLocation = cell.Right;

                                    if (direction == RoutingDirection.Left && cellRightLocation > firstPoint.X)
                                    {
                                        cellRightLocation = firstPoint.X;
                                    }
                                    else if (direction == RoutingDirection.Right && cellRightLocation > secondPoint.X)
                                    {
                                        cellRightLocation = secondPoint.X;
                                    }

                                    // calculate top segment height
                                    if (topSegmentWayToEdge > 0)
                                    {
                                        if (cell.RoutingConstraint != ConnectorRouting.RouteThrough &&
                                            !this.IgnoredElements.Contains(cell.Element) && cell.Top != firstPoint.Y)
                                        {
                                            // either it is free cell and in this case we don't expect any constraint or
                                            // cell doesn't touche the border of the element to exclude the space between border and route
                                            topSegmentWayToEdge = 0;
                                        }
                                        else
                                        {
                                            float widthToTopWall = firstPoint.Y - cell.Top;

                                            if (widthToTopWall < topSegmentWayToEdge)
                                            {
                                                float topHeight = widthToTopWall;
                                                if (this.FindClosestRoutingCellWithConstraint(cell, RoutingDirection.Top,
                                                                                              cellLeftLocation, cellRightLocation,
                                                                                              topSegmentWayToEdge, ref topHeight) != null)
                                                {
                                                    if (topHeight < topSegmentWayToEdge)
                                                    {
                                                        topSegmentWayToEdge = topHeight;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // calculate bottom segment height
                                    if (bottomSegmentWayToEdge > 0)
                                    {
                                        if (cell.RoutingConstraint != ConnectorRouting.RouteThrough &&
                                            !this.IgnoredElements.Contains(cell.Element) && cell.Bottom != firstPoint.Y)
                                        {
                                            // either it is free cell and in this case we don't expect any constraint or
                                            // cell doesn't touche the border of the element to exclude the space between border and route
                                            bottomSegmentWayToEdge = 0;
                                        }
                                        else
                                        {
                                            float widthTobottomWall = cell.Bottom - firstPoint.Y;

                                            if (widthTobottomWall < bottomSegmentWayToEdge)
                                            {
                                                float bottomHeight = widthTobottomWall;

                                                if (this.FindClosestRoutingCellWithConstraint(cell, RoutingDirection.Bottom,
                                                                                              cellLeftLocation, cellRightLocation,
                                                                                              bottomSegmentWayToEdge, ref bottomHeight) != null)
                                                {
                                                    if (bottomHeight < bottomSegmentWayToEdge)
                                                    {
                                                        bottomSegmentWayToEdge = bottomHeight;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                // shift elbow only if there is enough space
                                float vertHeightChange = 0;

                                if (topSegmentWayToEdge < maxRoutingAroundConstraintOffset ||
                                    bottomSegmentWayToEdge < maxRoutingAroundConstraintOffset)
                                {
                                    if (topSegmentWayToEdge + bottomSegmentWayToEdge >= 2 * maxRoutingAroundConstraintOffset)
                                    {
                                        if (topSegmentWayToEdge < maxRoutingAroundConstraintOffset)
                                        {
                                            vertHeightChange = maxRoutingAroundConstraintOffset - topSegmentWayToEdge;
                                        }
                                        else
                                        {
                                            vertHeightChange = bottomSegmentWayToEdge - maxRoutingAroundConstraintOffset;
                                        }
                                    }
                                    else
                                    {
                                        vertHeightChange = (bottomSegmentWayToEdge - topSegmentWayToEdge) / 2;
                                    }

                                    if (vertHeightChange != 0)
                                    {
                                        PointF pointFirst = (PointF) points[i - 1];
                                        PointF pointSecond = (PointF) points[i];

                                        firstPoint = pointFirst;
                                        firstPoint.Y = firstPoint.Y + vertHeightChange;
                                        secondPoint = pointSecond;
                                        secondPoint.Y = secondPoint.Y + vertHeightChange;

                                        if (pointFirst.X != firstPoint.X || pointFirst.Y != firstPoint.Y)
                                        {
                                            points[i - 1] = firstPoint;
                                            changed = true;
                                        }

                                        if (pointSecond.X != secondPoint.X || pointSecond.Y != secondPoint.Y)
                                        {
                                            points[i] = secondPoint;
                                            changed = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// Adjusts the ending length of the last elbow if it is farther than MaxRoutingAroundConstraintOffset.
        /// </summary>
        /// <param name="routingElement">The element that is being routed.</param>
        /// <param name="routeStartPoint">The starting point of the route for the given element.</param>
        /// <param name="routeEndPoint">The ending point of the route for the given element.</param>
        /// <param name="points">The collection of routing points which elbows will be moved if needed.</param>
        /// <returns>Returns the value indicates whether routing points have been changed or not.</returns>
        private bool AdjustLastElbowLength(Element routingElement, PointF routeStartPoint, PointF routeEndPoint,
                                           ArrayList points)
        {
            // With fewer than two points there is no pair of elbow points to move.
            bool changed = false;

            // route consists of minimum two lines
            if (points.Count < 2)
            {
                return changed;
            }

            PointF lastPoint = routeEndPoint;
            PointF elbowPoint = (PointF) points[points.Count - 1];
            PointF anotherElbowPoint = (PointF) points[points.Count - 2];
            PointF previousPoint = points.Count == 2 ? routeStartPoint : (PointF) points[points.Count - 3];
            // The last segment is vertical when the end and the elbow share X, and the spacing is
            // then taken along Y.
            bool horizontalRoute = lastPoint.X == elbowPoint.X;
            float maxRoutingAroundConstraintOffset = horizontalRoute ? this.MaxRoutingAroundConstraintOffset.Height :
                                                                       this.MaxRoutingAroundConstraintOffset.Width;

            // A zero spacing means no length is enforced.
            if (maxRoutingAroundConstraintOffset == 0)
            {
                return changed;
            }

            // scan all positions between route end point and elbow
            float distance = horizontalRoute ? Math.Abs(lastPoint.Y - elbowPoint.Y) : Math.Abs(lastPoint.X - elbowPoint.X);

            if (distance <= maxRoutingAroundConstraintOffset)
            {
                return changed;
            }

            // distance by which the last elbow is moved towards the route end point
            float minDistAdjustment = distance - maxRoutingAroundConstraintOffset;
            PointF oldElbowPoint = elbowPoint;
            PointF oldAnotherElbowPoint = anotherElbowPoint;

            if (horizontalRoute)
            {
                if (lastPoint.Y < elbowPoint.Y)
                {
                    elbowPoint.Y = elbowPoint.Y - minDistAdjustment;
                    anotherElbowPoint.Y = anotherElbowPoint.Y - minDistAdjustment;
                }
                else
                {
                    elbowPoint.Y = elbowPoint.Y + minDistAdjustment;
                    anotherElbowPoint.Y = anotherElbowPoint.Y + minDistAdjustment;
                }
            }
            else
            {
                if (lastPoint.X < elbowPoint.X)
                {
                    elbowPoint.X = elbowPoint.X - minDistAdjustment;
                    anotherElbowPoint.X = anotherElbowPoint.X - minDistAdjustment;
                }
                else
                {
                    elbowPoint.X = elbowPoint.X + minDistAdjustment;
                    anotherElbowPoint.X = anotherElbowPoint.X + minDistAdjustment;
                }
            }

            bool elbowOk = false;

            // If the moved elbow stays between the previous point and the end, the path the old
            // point used is also checked. Otherwise only the new connecting leg is checked.
            if (((horizontalRoute && elbowPoint.Y < lastPoint.Y && elbowPoint.Y > previousPoint.Y) ||
                 (elbowPoint.Y > lastPoint.Y && elbowPoint.Y < previousPoint.Y)) ||
                ((!horizontalRoute && elbowPoint.X < lastPoint.X && elbowPoint.X > previousPoint.X) ||
                 (elbowPoint.X > lastPoint.X && elbowPoint.X < previousPoint.X)))
            {
                elbowOk = this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, elbowPoint, anotherElbowPoint);
                elbowOk = elbowOk && this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, oldAnotherElbowPoint, anotherElbowPoint);
            }
            else
            {
                elbowOk = this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, elbowPoint, anotherElbowPoint);
            }

            // corresponding ending length of the last elbow must be adjusted
            if (elbowOk)
            {
                if (oldElbowPoint.X != elbowPoint.X || oldElbowPoint.Y != elbowPoint.Y)
                {
                    points[points.Count - 1] = elbowPoint;
                    changed = true;
                }

                if (oldAnotherElbowPoint.X != anotherElbowPoint.X || oldAnotherElbowPoint.Y != anotherElbowPoint.Y)
                {
                    points[points.Count - 2] = anotherElbowPoint;
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// Builds the routing grid.
        /// </summary>
        private void BuildGrid()
        {
            // prepare to build the grid
            this.needUpdate = false;

            // clear exist grid
            this.vertGrid.Clear();
            this.horzGrid.Clear();
            this.gridCells.Clear();
            this.bounds = RectangleF.Empty;
            this.elementsToRouteAround.Clear();
            this.elementsInZOrder.Clear();
            this.elementsBounds.Clear();

            // get elements to route around
            this.GetRouteAroundElements(this.Container);

            // get total bounds of the interesting area
            foreach (Element elementToRouteAround in this.elementsInZOrder)
            {
                RectangleF elementBounds = this.GetElementBounds(elementToRouteAround);

                // RectangleF.Union with an empty rectangle would pull the origin toward (0,0), so
                // the first element's bounds are taken as they are.
                if (this.bounds.IsEmpty)
                {
                    this.bounds = elementBounds;
                }
                else
                {
                    this.bounds = RectangleF.Union(this.bounds, elementBounds);
                }
            }

            // there is nothing to route, don't bother waisting any CPU cycles
            if (this.bounds.Width == 0 || this.bounds.Height == 0)
            {
                return;
            }

            // inflate window to route around
            this.bounds.Inflate(2 * this.MaxRoutingAroundConstraintOffset.Width, 2 * this.MaxRoutingAroundConstraintOffset.Height);

            // how many cells can be deployed in horiz and vertical directions
            Size2D gridSize3 = new Size2D(this.bounds.Size, this.UnitType);
            Page page = this.Container is Page ? this.Container as Page : (this.Container as Element).Page;

            if (page != null)
            {
                // The cell count is based on the scaled page size, so zooming the page scale
                // changes how many grid cells are built.
                gridSize3 = page.PageSize.Scale.OriginalToScaled(gridSize3);
            }

            // Roughly one column is made for every 3 inches of scaled width, and at least one. For
            // example, a window 10 inches wide gives floor(10/3)+1 = 4 columns, each 2.5 inches
            // wide.
            int colCount = (int)Math.Floor(gridSize3.Width.Inch / 3d) + 1;
            float cellWidth = this.bounds.Width / colCount;
            // Rows follow the same rule: a window 2 inches tall gives floor(2/3)+1 = 1 row
            // covering the whole height.
            int rowCount = (int)Math.Floor(gridSize3.Height.Inch / 3d) + 1;
            float cellHeight = this.bounds.Height / rowCount;

            // create cells
            float left = this.bounds.Left;
            float right = 0;
            float top = this.bounds.Top;
            float bottom = 0;

            for (int col = 0; col < colCount; col++)
            {
                // The last column ends exactly on bounds.Right instead of on the summed cell
                // widths. This keeps float rounding from leaving a gap at the edge.
                right = (col == colCount - 1) ? this.bounds.Right : left + cellWidth;

                if (col == 0)
                {
                    // horzGrid holds column edges, with each coordinate stored as both key and
                    // value, so n columns give n+1 entries. The first edge is added only once, in
                    // column 0.
                    this.horzGrid.Add(left, left);
                }

                this.horzGrid.Add(right, right);
                top = this.bounds.Top;

                for (int row = 0; row < rowCount; row++)
                {
                    // The last row snaps to bounds.Bottom for the same rounding reason as the last
                    // column.
                    bottom = (row == rowCount - 1) ? this.bounds.Bottom : top + cellHeight;

                    // Row edges are the same for every column, so vertGrid is filled only while
                    // the first column is built.
                    if (col == 0)
                    {
                        if (row == 0)
                        {
                            this.vertGrid.Add(top, top);
                        }

                        this.vertGrid.Add(bottom, bottom);
                    }

                    // Cells are added column by column, top to bottom. GetGridCellIndex relies on
                    // this column-major order.
                    GridCell newCell = new GridCell(this, row, col, left, top, right, bottom);

                    this.gridCells.Add(newCell);

                    top = bottom;
                }

                left = right;
            }

            // distribute elements across cells
            foreach (Element elementToRouteAround in this.elementsInZOrder)
            {
                RectangleF elementBounds = this.GetElementBounds(elementToRouteAround);

                // An element is registered in every grid cell its bounds touch. Each cell then
                // splits itself into routing cells around those elements.
                foreach (object gridCell in this.GetGridCellsFromRectangle(elementBounds))
                {
                    ((GridCell) gridCell).Elements.Add(elementToRouteAround);
                }
            }

            // build routing cells
            foreach (object gridCell in this.gridCells)
            {
                ((GridCell) gridCell).BuildRoutingCells();
            }
        }

        /// <summary>
        /// Converts the route from a List of routing points (paired by lines) to Point2DCollection.
        /// </summary>
        /// <param name="routingElement">The element that is being routed.</param>
        /// <param name="startPoint">The route starting point.</param>
        /// <param name="endPoint">The route end point.</param>
        /// <param name="startCell">Routing cell at the position of route starting point.</param>
        /// <param name="endCell">Routing cell at the position of route ending point.</param>
        /// <returns>The collection of route points (in paired way).</returns>
        private Point2DCollection BuildRoute(Element routingElement, PointF startPoint, PointF endPoint, RoutingCell startCell,
                                             RoutingCell endCell)
        {
            ArrayList points = this.ExtractRoutingPoints(routingElement, startPoint, endPoint, startCell, endCell);
            PointF pointToStart = points.Count > 0 ? (PointF) points[0] : endPoint;
            PointF pointToEnd = points.Count > 0 ? (PointF) points[points.Count - 1] : startPoint;
            PointF elementStartPoint = this.GetElementStartPoint(routingElement);

            // The search may have started from a point moved off the element. The element's real
            // start is put back, with a corner added if needed so every leg stays axis-aligned.
            if (startPoint != elementStartPoint)
            {
                PointF prevStartPoint = startPoint;
                startPoint = elementStartPoint;
                points.Insert(0, prevStartPoint);

                // make sure we have horz/vert line from second point
                if (prevStartPoint.X != startPoint.X && prevStartPoint.Y != startPoint.Y)
                {
                    // The extra corner is chosen to continue the axis of the first route point, so
                    // no diagonal is created.
                    if (prevStartPoint.Y == pointToStart.Y)
                    {
                        points.Insert(0, new PointF(prevStartPoint.X, startPoint.Y));
                    }
                    else
                    {
                        points.Insert(0, new PointF(startPoint.X, prevStartPoint.Y));
                    }
                }
            }

            PointF elementEndPoint = this.GetElementEndPoint(routingElement);

            // The end is treated like the start: the real end point is restored, with a corner if
            // needed.
            if (endPoint != elementEndPoint)
            {
                PointF prevEndPoint = endPoint;
                endPoint = elementEndPoint;
                points.Add(prevEndPoint);

                // make sure we have horz/vert line from the last point
                if (prevEndPoint.X != endPoint.X && prevEndPoint.Y != endPoint.Y)
                {
                    if (prevEndPoint.Y == pointToEnd.Y)
                    {
                        points.Add(new PointF(prevEndPoint.X, endPoint.Y));
                    }
                    else
                    {
                        points.Add(new PointF(endPoint.X, prevEndPoint.Y));
                    }
                }
            }

            // somehow route got both: two start points and two end points (second one has the same location as non-element ends).
            // The extra start point and end point should be removed as well as links between those two points and element start/end
            this.NormalizeRoutingPoints(routingElement, startPoint, endPoint, points);

            // The points are returned without the start and end points, which stay with the
            // element itself.
            return new Point2DCollection((PointF[]) points.ToArray(typeof (PointF)), this.UnitType, 0);
        }

        // Determines if it is possible to route from start to end. Sees no point more complex then template grid

        /// <summary>
        /// Determines if it is possible to route according to template grid from one point to another (routing data is not in use).
        /// </summary>
        /// <param name="routingElement">The element that is being routed.</param>
        /// <param name="startPoint">The route starting point.</param>
        /// <param name="endPoint">The route end point.</param>
        /// <param name="routeStartPoint">The route starting point.</param>
        /// <param name="routeEndPoint">The route end point.</param>
        /// <returns>Returns the decision on direct routing possibility.</returns>
        private bool CanRouteDirectly(Element routingElement, PointF routeStartPoint, PointF routeEndPoint, PointF startPoint,
                                      PointF endPoint)
        {
            // Only straight horizontal or vertical segments are checked. A diagonal is rejected at
            // once.
            if (startPoint.X != endPoint.X && startPoint.Y != endPoint.Y)
            {
                // route is not horizontal or vertical, something went wrong and we are done
                return false;
            }

            // Segment ends other than the route's own ends must not sit on a constraint. The route
            // ends may lie on the element they connect to.
            if (startPoint != routeStartPoint && startPoint != routeEndPoint && this.HasRoutingConstraint(startPoint) ||
                endPoint != routeEndPoint && endPoint != routeStartPoint && this.HasRoutingConstraint(endPoint))
            {
                return false;
            }

            // expand some coordinates if needed because we can't access cells that start after the edge
            // small rounding mistakes are expected
            if (startPoint.X < this.Bounds.Left)
            {
                startPoint.X = this.Bounds.Left;
            }
            else if (startPoint.X > this.Bounds.Right)
            {
                startPoint.X = this.Bounds.Right;
            }

            if (startPoint.Y < this.Bounds.Top)
            {
                startPoint.Y = this.Bounds.Top;
            }
            else if (startPoint.Y > this.Bounds.Bottom)
            {
                startPoint.Y = this.Bounds.Bottom;
            }

            if (endPoint.X < this.Bounds.Left)
            {
                endPoint.X = this.Bounds.Left;
            }
            else if (endPoint.X > this.Bounds.Right)
            {
                endPoint.X = this.Bounds.Right;
            }

            if (endPoint.Y < this.Bounds.Top)
            {
                endPoint.Y = this.Bounds.Top;
            }
            else if (endPoint.Y > this.Bounds.Bottom)
            {
                endPoint.Y = this.Bounds.Bottom;
            }

            // start and end points might be the same but still different reference points within the same cell
            if (startPoint != endPoint)
            {
                RoutingCell startCell = this.GetRoutingCellFromPoint(startPoint);
                // calculate direction from start to end points
                RoutingDirection direction = this.GetRoutingDirection(startPoint, endPoint);
                RoutingCell workCell = startCell;
                PointF firstPoint = startPoint;

                while (workCell != null)
                {
                    PointF secondPoint = firstPoint;
                    bool inCell = false;
                    RoutingCell prevCell;

                    switch (direction)
                    {
                        case RoutingDirection.Left:
                        {
                            secondPoint.X = workCell.Left;
                            if (secondPoint.X <= endPoint.X)
                            {
                                inCell = true;
                            }

                            break;
                        }
                        case RoutingDirection.Top:
                        {
                            secondPoint.Y = workCell.Top;
                            if (secondPoint.Y <= endPoint.Y)
                            {
                                inCell = true;
                            }

                            break;
                        }
                        case RoutingDirection.Right:
                        {
                            secondPoint.X = workCell.Right;
                            if (secondPoint.X >= endPoint.X)
                            {
                                inCell = true;
                            }

                            break;
                        }
                        case RoutingDirection.Bottom:
                        {
                            secondPoint.Y = workCell.Bottom;
                            if (secondPoint.Y >= endPoint.Y)
                            {
                                inCell = true;
                            }

                            break;
                        }
                    }

                    if (inCell)
                    {
                        secondPoint = endPoint;
                    }

                    if (secondPoint != firstPoint)
                    {
                        // check for potential constraint obstacles not more complex than one level under. 
                        // The rest (if any) will be considered during processing at the next step (this one).
                        switch (direction)
                        {
                            case RoutingDirection.Left:
                            case RoutingDirection.Right:
                            {
                                bool topBorder = workCell.IsOnTopBorder(firstPoint.Y);
                                bool bottomBorder = workCell.IsOnBottomBorder(firstPoint.Y);

                                // A segment running along a cell border is checked against the
                                // cell across that border, because the line touches it too.
                                if (topBorder || bottomBorder)
                                {
                                    float rangeFrom = direction == RoutingDirection.Left ? secondPoint.X : firstPoint.X;
                                    float rangeTo = direction == RoutingDirection.Left ? firstPoint.X : secondPoint.X;

                                    if (this.HasNeighbourWithRoutingConstraint(workCell, topBorder ? RoutingDirection.Top :
                                                                                                     RoutingDirection.Bottom,
                                                                               rangeFrom, rangeTo))
                                    {
                                        return false;
                                    }
                                }

                                break;
                            }
                            case RoutingDirection.Top:
                            case RoutingDirection.Bottom:
                            {
                                bool leftBorder = workCell.IsOnLeftBorder(firstPoint.X);
                                bool rightBorder = workCell.IsOnRightBorder(firstPoint.X);

                                if (leftBorder || rightBorder)
                                {
                                    float rangeFrom = direction == RoutingDirection.Top ? secondPoint.Y : firstPoint.Y;
                                    float rangeTo = direction == RoutingDirection.Top ? firstPoint.Y : secondPoint.Y;

                                    if (this.HasNeighbourWithRoutingConstraint(workCell, leftBorder ? RoutingDirection.Left :
                                                                                                      RoutingDirection.Right,
                                                                               rangeFrom, rangeTo))
                                    {
                                        return false;
                                    }
                                }

                                break;
                            }
                        }

                        // The segment ends inside this cell, and the border check passed.
                        if (inCell)
                        {
                            return true;
                        }

                        // A constraint exactly on the border between cells blocks the segment.
                        if (this.HasRoutingConstraint(secondPoint))
                        {
                            return false;
                        }

                        firstPoint = secondPoint;
                    }

                    prevCell = workCell;
                    // The walk steps to the cell across the exit border, at the current point.
                    workCell = this.GetNeighbourRoutingCell(workCell, direction, firstPoint);

                    // route can go through the border of next cell accidentally, avoid catching the same one again
                    if (workCell == null)
                    {
                        // The same lookup is repeated from the previous cell when the first one
                        // returns null, before the loop ends on null.
                        workCell = this.GetNeighbourRoutingCell(prevCell, direction, firstPoint);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Determines the movement cost for the route from starting point.
        /// </summary>
        /// <param name="startPoint">The route starting point.</param>
        /// <param name="startCell">Starting cell for the route.</param>
        /// <param name="toCell">The cell the route is going to.</param>
        /// <returns>Movement cost to the point from start.</returns>
        private MovementCost DetermineMovementCostFromStartPoint(PointF startPoint, RoutingCell startCell,
                                                                 RoutingCell toCell)
        {
            if (startCell == null)
            {
                throw new ArgumentNullException("startCell");
            }

            if (toCell == null)
            {
                throw new ArgumentNullException("toCell");
            }

            if (toCell == startCell)
            {
                throw new Exception("startCell and toCell objects must represent two different routing cells for this method to execute.");
            }

            // A start point on a corner of the target cell is already on its border, so leaving
            // costs nothing.
            if ((toCell.IsOnLeftBorder(startPoint.X) || toCell.IsOnRightBorder(startPoint.X)) &&
                (toCell.IsOnTopBorder(startPoint.Y) || toCell.IsOnBottomBorder(startPoint.Y)))
            {
                // start point is on a corner of the target cell
                return MovementCost.Empty;
            }

            // actual movement is starting from cell border and not from startPoint
            RoutingDirection direction = this.GetRoutingDirection(startCell, toCell);
            PointF movementStartPoint = startPoint;

            // The move out of the start cell is measured from the border it leaves through, not
            // from the point inside.
            switch (direction)
            {
                case RoutingDirection.Left:
                    movementStartPoint.X = startCell.Left;
                    break;
                case RoutingDirection.Top:
                    movementStartPoint.Y = startCell.Top;
                    break;
                case RoutingDirection.Right:
                    movementStartPoint.X = startCell.Right;
                    break;
                case RoutingDirection.Bottom:
                    movementStartPoint.Y = startCell.Bottom;
                    break;
            }

            // there is no reason to increase cost of movement from startPoint by making extra turn
            // make turn only if start point is in the middle of route
            bool hasNeighbourWithRoutingConstraint = true;
            ArrayList neighbourCells = null;

            // still might need shift from startPoint (if it is close to element and have no constraint)
            bool topBorder = false, bottomBorder = false, rightBorder = false, leftBorder = false;

            if (direction == RoutingDirection.Left || direction == RoutingDirection.Right)
            {
                if (startCell.IsOnTopBorder(startPoint.Y))
                {
                    topBorder = true;
                    neighbourCells = this.GetNeighbourRoutingCells(startCell, RoutingDirection.Top,
                                                                   direction == RoutingDirection.Left ? startCell.Left :
                                                                                                        startPoint.X,
                                                                   direction == RoutingDirection.Left ? startPoint.X :
                                                                                                        startCell.Right);
                }
                else if (startCell.IsOnBottomBorder(startPoint.Y))
                {
                    bottomBorder = true;
                    neighbourCells = this.GetNeighbourRoutingCells(startCell, RoutingDirection.Bottom,
                                                                   direction == RoutingDirection.Left ? startCell.Left :
                                                                                                        startPoint.X,
                                                                   direction == RoutingDirection.Left ? startPoint.X :
                                                                                                        startCell.Right);
                }
            }
            else
            {
                if (startCell.IsOnLeftBorder(startPoint.X))
                {
                    leftBorder = true;
                    neighbourCells = this.GetNeighbourRoutingCells(startCell, RoutingDirection.Left,
                                                                   direction == RoutingDirection.Top ? startCell.Top : startPoint.Y,
                                                                   direction == RoutingDirection.Top ? startPoint.Y :
                                                                                                       startCell.Bottom);
                }
                else if (startCell.IsOnRightBorder(startPoint.X))
                {
                    rightBorder = true;
                    neighbourCells = this.GetNeighbourRoutingCells(startCell, RoutingDirection.Right,
                                                                   direction == RoutingDirection.Top ? startCell.Top : startPoint.Y,
                                                                   direction == RoutingDirection.Top ? startPoint.Y :
                                                                                                       startCell.Bottom);
                }
            }

            if (neighbourCells != null)
            {
                foreach (RoutingCell neighbourCell in neighbourCells)
                {
                    // A constrained cell beside the start border pushes the measured start one
                    // offset away from it. The extra turn is then counted as 1.
                    if (neighbourCell.RoutingConstraint != ConnectorRouting.RouteThrough &&
                        !this.IgnoredElements.Contains(neighbourCell.Element))
                    {
                        // provide extra shift from start point only if it is in the middle of route and it is simple to shift
                        // i.e. have free cell right after or before it
                        hasNeighbourWithRoutingConstraint = false;

                        SizeF maxRoutingAroundConstraintOffset = this.GetRoutingAroundConstraintOffset(startCell);

                        if (direction == RoutingDirection.Left || direction == RoutingDirection.Right)
                        {
                            if (topBorder)
                            {
                                movementStartPoint.Y += maxRoutingAroundConstraintOffset.Height;
                            }
                            else
                            {
                                movementStartPoint.Y -= maxRoutingAroundConstraintOffset.Height;
                            }
                        }
                        else
                        {
                            if (leftBorder)
                            {
                                movementStartPoint.X += maxRoutingAroundConstraintOffset.Width;
                            }
                            else
                            {
                                movementStartPoint.X -= maxRoutingAroundConstraintOffset.Width;
                            }
                        }

                        break;
                    }
                }
            }

            // target cell might not cover the movement start point, pick a value roughly in the middle of the overlap
            if (direction == RoutingDirection.Left || direction == RoutingDirection.Right)
            {
                if (toCell.Top > movementStartPoint.Y || toCell.Bottom < movementStartPoint.Y)
                {
                    // For example, cells spanning 0..10 and 4..20 overlap on 4..10, which gives 7.
                    movementStartPoint.Y = toCell.Top < toCell.Bottom ? (Math.Max(toCell.Top, startCell.Top) + Math.Min(toCell.Bottom, startCell.Bottom)) / 2 :
                                                                        (Math.Min(toCell.Top, startCell.Top) + Math.Max(toCell.Bottom, startCell.Bottom)) / 2;
                    hasNeighbourWithRoutingConstraint = false;
                }
            }
            else
            {
                if (toCell.Left > movementStartPoint.X || toCell.Right < movementStartPoint.X)
                {
                    movementStartPoint.X = toCell.Left < toCell.Right ? (Math.Max(toCell.Left, startCell.Left) + Math.Min(toCell.Right, startCell.Right)) / 2 :
                                                                        (Math.Min(toCell.Left, startCell.Left) + Math.Max(toCell.Right, startCell.Right)) / 2;
                    hasNeighbourWithRoutingConstraint = false;
                }
            }

            // The turn count is 0 only when no shift was applied. A shifted start implies one
            // extra bend.
            return new MovementCost(new SizeF(Math.Abs(movementStartPoint.X - startPoint.X), Math.Abs(movementStartPoint.Y - startPoint.Y)),
                                    hasNeighbourWithRoutingConstraint ? 0 : 1);
        }

        /// <summary>
        /// Determines the movement cost from one routing cell to another.
        /// </summary>
        /// <param name="prevCell">Routing cell that route went before it stepped at fromCell.</param>
        /// <param name="fromCell">Routing cell that we are going to change routing direction.</param>
        /// <param name="toCell">Routing cell that provides new routing direction.</param>
        /// <param name="currentRoutingDirection">The routing direction that we are changing from.</param>
        /// <returns>Movement cost to next routing cell.</returns>
        private MovementCost DetermineMovementCostToNeighbourCell(RoutingCell prevCell, RoutingCell fromCell, RoutingCell toCell,
                                                                  RoutingDirection currentRoutingDirection)
        {
            if (fromCell == null)
            {
                throw new ArgumentNullException("fromCell");
            }

            if (toCell == null)
            {
                throw new ArgumentNullException("toCell");
            }

            if (toCell == prevCell)
            {
                throw new Exception("From and prev cells must represent two different routing cells for this method to execute.");
            }

            if (toCell == fromCell)
            {
                throw new Exception("From and to cells must represent two different routing cells for this method to execute.");
            }

            PointF startPoint = PointF.Empty;

            // calculate first point
            if (currentRoutingDirection == RoutingDirection.Left || currentRoutingDirection == RoutingDirection.Right)
            {
                // The entry point lies on the border the route came through, at the middle of the
                // overlap with the previous cell.
                startPoint.X = currentRoutingDirection == RoutingDirection.Left ? fromCell.Right : fromCell.Left;
                startPoint.Y = fromCell.Top < fromCell.Bottom ? (Math.Max(fromCell.Top, prevCell.Top) + Math.Min(fromCell.Bottom, prevCell.Bottom)) / 2 :
                                                                (Math.Min(fromCell.Top, prevCell.Top) + Math.Max(fromCell.Bottom, prevCell.Bottom)) / 2;
            }
            else
            {
                startPoint.Y = currentRoutingDirection == RoutingDirection.Top ? fromCell.Bottom : fromCell.Top;
                startPoint.X = fromCell.Left < fromCell.Right ? (Math.Max(fromCell.Left, prevCell.Left) + Math.Min(fromCell.Right, prevCell.Right)) / 2 :
                                                                (Math.Min(fromCell.Left, prevCell.Left) + Math.Max(fromCell.Right, prevCell.Right)) / 2;
            }

            RoutingDirection nextDirection = this.GetRoutingDirection(fromCell, toCell);

            // calculate second point
            PointF endPoint = PointF.Empty;

            if (nextDirection == RoutingDirection.Left || nextDirection == RoutingDirection.Right)
            {
                endPoint.X = nextDirection == RoutingDirection.Left ? toCell.Right : toCell.Left;
                endPoint.Y = toCell.Top < toCell.Bottom ? (Math.Max(toCell.Top, fromCell.Top) + Math.Min(toCell.Bottom, fromCell.Bottom)) / 2 :
                                                          (Math.Min(toCell.Top, fromCell.Top) + Math.Max(toCell.Bottom, fromCell.Bottom)) / 2;
            }
            else
            {
                // This branch uses the incoming direction, so the exit border chosen for a
                // vertical step depends on how the route arrived.
                endPoint.Y = currentRoutingDirection == RoutingDirection.Top ? toCell.Bottom : toCell.Top;
                endPoint.X = toCell.Left < toCell.Right ? (Math.Max(toCell.Left, fromCell.Left) + Math.Min(toCell.Right, fromCell.Right)) / 2 :
                                                          (Math.Min(toCell.Left, fromCell.Left) + Math.Max(toCell.Right, fromCell.Right)) / 2;
            }

            SizeF effectiveDistance = new SizeF(Math.Abs(endPoint.X - startPoint.X), Math.Abs(endPoint.Y - startPoint.Y));

            // Moving off both axes at once needs a bend, so the step counts one turn. A straight
            // step counts none.
            return new MovementCost(effectiveDistance,
                                    effectiveDistance.Width == 0 || effectiveDistance.Height == 0 ? 0 : 1);
        }

        /// <summary>
        /// Extracts point where route goes from one cell to another.
        /// </summary>
        /// <param name="cell">The cell that route is leaving.</param>
        /// <param name="nextCell">The cell that route is entering.</param>
        /// <param name="startPoint">The route starting point.</param>
        /// <param name="direction">The direction at which route is entering next cell.</param>
        /// <returns>Point where route goes from one cell to another.</returns>
        private PointF ExtractEndPoint(RoutingCell cell, RoutingCell nextCell, PointF startPoint, RoutingDirection direction)
        {
            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }

            PointF endPoint = startPoint;

            switch (direction)
            {
                case RoutingDirection.Left:
                    endPoint.X = cell.Left;
                    break;
                case RoutingDirection.Top:
                    endPoint.Y = cell.Top;
                    break;
                case RoutingDirection.Right:
                    endPoint.X = cell.Right;
                    break;
                case RoutingDirection.Bottom:
                    endPoint.Y = cell.Bottom;
                    break;
            }

            // The exit point is clamped to the next cell's span on the shared border, so it lies
            // on the common edge of both cells.
            if (direction == RoutingDirection.Left || direction == RoutingDirection.Right)
            {
                if (endPoint.Y < nextCell.Top)
                {
                    endPoint.Y = nextCell.Top;
                }
                else if (endPoint.Y > nextCell.Bottom)
                {
                    endPoint.Y = nextCell.Bottom;
                }
            }
            else
            {
                if (endPoint.X < nextCell.Left)
                {
                    endPoint.X = nextCell.Left;
                }
                else if (endPoint.X > nextCell.Right)
                {
                    endPoint.X = nextCell.Right;
                }
            }

            if (startPoint != endPoint)
            {
                SizeF shift = this.GetRoutingAroundConstraintOffset(cell);
                ArrayList surroundingCells;

                if (direction == RoutingDirection.Left || direction == RoutingDirection.Right)
                {
                    bool topBorder = cell.IsOnTopBorder(endPoint.Y);
                    bool bottomBorder = cell.IsOnBottomBorder(endPoint.Y);

                    // If the exit runs along a top or bottom border next to a constrained cell,
                    // the exit point is moved inward by the offset to keep its distance.
                    if (topBorder || bottomBorder)
                    {
                        surroundingCells = this.GetNeighbourRoutingCells(cell, topBorder ? RoutingDirection.Top :
                                                                                           RoutingDirection.Bottom,
                                                                         direction == RoutingDirection.Left ? endPoint.X :
                                                                                                              startPoint.X,
                                                                         direction == RoutingDirection.Left ? startPoint.X :
                                                                                                              endPoint.X);

                        // The cell beyond the exit and its diagonal neighbour are checked too, so
                        // the obstacle that the route would brush just after crossing is also
                        // caught.
                        RoutingCell neighbour = this.GetNeighbourRoutingCell(cell, direction, endPoint);

                        if (neighbour != null)
                        {
                            surroundingCells.Add(neighbour);

                            RoutingCell neighbour2 = this.GetNeighbourRoutingCell(neighbour,
                                                                                  topBorder ? RoutingDirection.Top : RoutingDirection.Bottom,
                                                                                  endPoint);

                            if (neighbour2 != null)
                            {
                                surroundingCells.Add(neighbour2);
                            }
                        }

                        foreach (RoutingCell surroundingCell in surroundingCells)
                        {
                            if (surroundingCell.RoutingConstraint != ConnectorRouting.RouteThrough &&
                                !this.ignoredElements.Contains(surroundingCell.Element))
                            {
                                if (topBorder)
                                {
                                    endPoint.Y += shift.Height;
                                    return endPoint;
                                }

                                endPoint.Y -= shift.Height;
                                return endPoint;
                            }
                        }
                    }

                    return endPoint;
                }

                bool leftBorder = cell.IsOnLeftBorder(endPoint.X);
                bool rightBorder = cell.IsOnRightBorder(endPoint.X);

                if (!leftBorder && !rightBorder)
                {
                    return endPoint;
                }

                surroundingCells = this.GetNeighbourRoutingCells(cell, leftBorder ? RoutingDirection.Left : RoutingDirection.Right,
                                                                 direction == RoutingDirection.Top ? endPoint.Y : startPoint.Y,
                                                                 direction == RoutingDirection.Top ? startPoint.Y : endPoint.Y);

                RoutingCell surroundingNeighbour = this.GetNeighbourRoutingCell(cell, direction, endPoint);

                if (surroundingNeighbour != null)
                {
                    surroundingCells.Add(surroundingNeighbour);

                    RoutingCell surroundingNeighbour2 = this.GetNeighbourRoutingCell(surroundingNeighbour,
                                                                                     leftBorder ? RoutingDirection.Left :
                                                                                                  RoutingDirection.Right, endPoint);

                    if (surroundingNeighbour2 != null)
                    {
                        surroundingCells.Add(surroundingNeighbour2);
                    }
                }

                foreach (RoutingCell surroundingCell in surroundingCells)
                {
                    if (surroundingCell.RoutingConstraint != ConnectorRouting.RouteThrough &&
                        !this.ignoredElements.Contains(surroundingCell.Element))
                    {
                        if (leftBorder)
                        {
                            endPoint.X += shift.Width;
                            return endPoint;
                        }

                        endPoint.X -= shift.Width;
                        return endPoint;
                    }
                }
            }

            return endPoint;
        }

        /// <summary>
        /// Extracts routing points for route between two points going through provided cells.
        /// </summary>
        /// <param name="routingElement">The element that is being routed.</param>
        /// <param name="routeStartPoint">The route starting point.</param>
        /// <param name="routeEndPoint">The route end point.</param>
        /// <param name="startCell">Routing cell at the position of route starting point.</param>
        /// <param name="endCell">Routing cell at the position of route ending point.</param>
        /// <returns>Collection of routing points.</returns>
        private ArrayList ExtractRoutingPoints(Element routingElement, PointF routeStartPoint, PointF routeEndPoint, RoutingCell startCell,
                                               RoutingCell endCell)
        {
            if (routingElement == null)
            {
                throw new ArgumentNullException("routingElement");
            }

            if (startCell == null)
            {
                throw new ArgumentNullException("startCell");
            }

            if (endCell == null)
            {
                throw new ArgumentNullException("endCell");
            }

            PointF currentPoint;
            ArrayList pathCells;
            ArrayList points;

            // process the mirror loop (equal start and end) 
            if (startCell == endCell)
            {
                // Start and end in one cell need no cell walk. The points are linked inside that
                // cell with opposite directions for the two ends.
                RoutingDirection direction = this.GetRoutingDirection(routeStartPoint, routeEndPoint);

                return this.ExtractRoutingPoints(startCell, routeStartPoint, routeEndPoint, direction,
                                                 this.GetOppositeRoutingDirection(direction));
            }

            // we started from end or fragment, process from start
            bool direct = true;

            if (direct)
            {
                currentPoint = routeStartPoint;
            }
            else
            {
                currentPoint = routeEndPoint;
            }

            // collect all points up to beginning
            points = new ArrayList();
            pathCells = new ArrayList();

            RoutingCell cell = endCell;

            // Following the back links set during the search gives the cell path from end to
            // start. Inserting at index 0 puts it back in start-to-end order.
            while (cell != startCell)
            {
                pathCells.Insert(0, cell);
                cell = cell.GetPreviousCell(startCell);
            }

            pathCells.Insert(0, startCell);

            PointF prevPoint = PointF.Empty;
            RoutingDirection prevDirection = RoutingDirection.Left;
            RoutingDirection reversedDirection = RoutingDirection.Right;
            ArrayList extractedPoints = null;
            int cellIndex = direct ? 0 : pathCells.Count - 1;
            RoutingCell pathCell = null;

            while (true)
            {
                cell = (RoutingCell) pathCells[cellIndex];
                pathCell = direct ? pathCells[cellIndex + 1] as RoutingCell :
                                    pathCells[cellIndex - 1] as RoutingCell;

                prevDirection = this.GetRoutingDirection(cell, pathCell);
                prevPoint = this.ExtractEndPoint(cell, pathCell, currentPoint, prevDirection);

                // A zero-length step adds no points. currentPoint still moves on to the next
                // border.
                if (prevPoint != currentPoint)
                {
                    reversedDirection = this.GetReversedRoutingDirection(prevDirection, cell, currentPoint, prevPoint);
                    extractedPoints = this.ExtractRoutingPoints(cell, currentPoint, prevPoint, prevDirection, reversedDirection);

                    if (prevPoint != currentPoint)
                    {
                        extractedPoints.Add(prevPoint);
                    }

                    // make sure we have vert/horz lines to elbow points from previoue elbow point
                    for (int i = 0; i < extractedPoints.Count; i++)
                    {
                        PointF jointPoint = (PointF) extractedPoints[i];
                        PointF joinTargetPoint = points.Count == 0 ? direct ? routeStartPoint : routeEndPoint :
                                                 direct ? (PointF) points[points.Count - 1] : (PointF) points[0];

                        // make sure we have vert/horz lines 
                        if (joinTargetPoint.X != jointPoint.X && joinTargetPoint.Y != jointPoint.Y)
                        {
                            // A joint that is off both axes of the previous point is snapped onto
                            // the axis with the smaller difference. For example, from (0,0) to
                            // (3,10) X snaps, giving (0,10).
                            if (Math.Abs(joinTargetPoint.X - jointPoint.X) < Math.Abs(joinTargetPoint.Y - jointPoint.Y))
                            {
                                jointPoint.X = joinTargetPoint.X;
                            }
                            else
                            {
                                jointPoint.Y = joinTargetPoint.Y;
                            }
                        }

                        if (direct)
                        {
                            points.Add(jointPoint);
                        }
                        else
                        {
                            points.Insert(0, jointPoint);
                        }
                    }
                }

                // Each exit point becomes the entry point for the next cell on the path.
                currentPoint = prevPoint;

                if (direct)
                {
                    cellIndex++;
                    // The loop stops one cell before the end, because the last cell is linked to
                    // the route end point separately below.
                    if (cellIndex == pathCells.Count - 1)
                    {
                        break;
                    }
                }
                else
                {
                    cellIndex--;
                    if (cellIndex == 0)
                    {
                        break;
                    }
                }
            }

            // The last cell is extracted from the end point backward. Iterating the result in
            // reverse puts it in start-to-end order.
            prevPoint = currentPoint;
            currentPoint = direct ? routeEndPoint : routeStartPoint;
            reversedDirection = prevDirection;
            prevDirection = this.GetRoutingDirection(pathCell, cell);
            extractedPoints = this.ExtractRoutingPoints(pathCell, currentPoint, prevPoint, prevDirection,
                                                        reversedDirection);

            // make sure we have vert/horz lines to elbow points from previoue elbow point
            for (int i = extractedPoints.Count - 1; i >= 0; i--)
            {
                PointF jointPoint = (PointF) extractedPoints[i];
                PointF joinTargetPoint = points.Count == 0 ? direct ? routeStartPoint : routeEndPoint :
                                         direct ? (PointF) points[points.Count - 1] : (PointF) points[0];

                // make sure we have vert/horz lines 
                if (joinTargetPoint.X != jointPoint.X && joinTargetPoint.Y != jointPoint.Y)
                {
                    if (Math.Abs(joinTargetPoint.X - jointPoint.X) < Math.Abs(joinTargetPoint.Y - jointPoint.Y))
                    {
                        jointPoint.X = joinTargetPoint.X;
                    }
                    else
                    {
                        jointPoint.Y = joinTargetPoint.Y;
                    }
                }

                if (direct)
                {
                    points.Add(jointPoint);
                }
                else
                {
                    points.Insert(0, jointPoint);
                }
            }

            return points;
        }

        /// <summary>
        /// Extracts routing points for route within one cell going between provided points.
        /// </summary>
        /// <param name="cell">Cell in which to extract.</param>
        /// <param name="startPoint">Start point.</param>
        /// <param name="endPoint">End point.</param>
        /// <param name="direction">The direction of the route within the cell.</param>
        /// <param name="reversedDirection">The direction in which route exited cell.</param>
        /// <returns>Collection of routing points.</returns>
        private ArrayList ExtractRoutingPoints(RoutingCell cell, PointF startPoint, PointF endPoint, RoutingDirection direction,
                                               RoutingDirection reversedDirection)
        {
            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }

            ArrayList extractedPoints = new ArrayList();

            // Equal points produce an empty list, so callers can always concatenate the result.
            if (startPoint != endPoint)
            {
                bool extractInReverse = false;
                SizeF shift = this.GetRoutingAroundConstraintOffset(cell);
                bool startPointLeftBorder = cell.IsOnLeftBorder(startPoint.X);
                bool startPointRightBorder = cell.IsOnRightBorder(startPoint.X);
                bool startPointTopBorder = cell.IsOnTopBorder(startPoint.Y);
                bool startPointBottomBorder = cell.IsOnBottomBorder(startPoint.Y);
                bool endPointLeftBorder = cell.IsOnLeftBorder(endPoint.X);
                bool endPointRightBorder = cell.IsOnRightBorder(endPoint.X);
                bool endPointTopBorder = cell.IsOnTopBorder(endPoint.Y);
                bool endPointBottomBorder = cell.IsOnBottomBorder(endPoint.Y);

                // process start and end points which belong to the internal part of cell
                if (!startPointLeftBorder && !startPointRightBorder && !startPointTopBorder && !startPointBottomBorder)
                {
                    // do we have a decent link (x, y lines) between two points or route outside borders?
                    if (!endPointLeftBorder && !endPointRightBorder && !endPointTopBorder && !endPointBottomBorder)
                    {
                        // bascic inner link. Establish links from one point to another
                        if (startPoint.X != endPoint.X && startPoint.Y != endPoint.Y)
                        {
                            // should connection be made vertically or horizontally (vertically is a default)
                            if (direction == RoutingDirection.Left || direction == RoutingDirection.Right)
                            {
                                extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                            }
                            else
                            {
                                extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                            }
                        }

                        // do nothing if start == end or only single link was added
                        return extractedPoints;
                    }

                    // exit cell on vertical border (where end point is), going horizontally (facing neighbour cells)
                    if (!endPointTopBorder && !endPointBottomBorder)
                    {
                        // need to connect points with single link, making sure horizontal and vertical lines are used
                        if (startPoint.Y != endPoint.Y)
                        {
                            if (direction == RoutingDirection.Left || direction == RoutingDirection.Right)
                            {
                                extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                            }
                            else
                            {
                                float minY = startPoint.Y < endPoint.Y ? startPoint.Y : endPoint.Y;
                                float maxY = startPoint.Y < endPoint.Y ? endPoint.Y : startPoint.Y;

                                // For an exit on a vertical border, the horizontal leg is taken
                                // first only when the cell beyond that border is free along the
                                // span.
                                if (!this.HasNeighbourWithRoutingConstraint(cell, endPointLeftBorder ? RoutingDirection.Left :
                                                                                                       RoutingDirection.Right,
                                                                            minY, maxY))
                                {
                                    extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                                }
                                else
                                {
                                    extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                                }
                            }
                        }

                        return extractedPoints;
                    }

                    // exit cell at horizontal border (where end point is) 
                    if (!endPointLeftBorder && !endPointRightBorder)
                    {
                        // while going horizontal, no matter how the link it created
                        if (startPoint.X != endPoint.X)
                        {
                            if (direction == RoutingDirection.Top || direction == RoutingDirection.Bottom)
                            {
                                extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                            }
                            else
                            {
                                float minX = startPoint.X < endPoint.X ? startPoint.X : endPoint.X;
                                float maxX = startPoint.X < endPoint.X ? endPoint.X : startPoint.X;

                                if (!this.HasNeighbourWithRoutingConstraint(cell, endPointTopBorder ? RoutingDirection.Top :
                                                                                                       RoutingDirection.Bottom,
                                                                            minX, maxX))
                                {
                                    extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                                }
                                else
                                {
                                    extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                                }
                            }
                        }

                        return extractedPoints;
                    }

                    // end point is on a corner, need to establish connection which goes around the cell
                    {
                        float horzMin = startPoint.Y < endPoint.Y ? startPoint.Y : endPoint.Y;
                        float horzMax = startPoint.Y < endPoint.Y ? endPoint.Y : startPoint.Y;
                        bool hasHorzNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, endPointLeftBorder ?
                                                                                                                  RoutingDirection.Left :
                                                                                                                  RoutingDirection.Right,
                                                                                                            horzMin, horzMax);
                        float vertMin = startPoint.X < endPoint.X ? startPoint.X : endPoint.X;
                        float vertMax = startPoint.X < endPoint.X ? endPoint.X : startPoint.X;
                        bool hasVertNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, endPointTopBorder ?
                                                                                                                 RoutingDirection.Top :
                                                                                                                 RoutingDirection.Bottom,
                                                                                                           vertMin, vertMax);

                        // When neither side is blocked the travel direction decides. Otherwise the
                        // first leg runs along the free side, and when both are blocked the travel
                        // direction wins.
                        if (!hasHorzNeighbourWithRoutingConstraint && !hasVertNeighbourWithRoutingConstraint)
                        {
                            // basic link
                            if (direction == RoutingDirection.Left || direction == RoutingDirection.Right)
                            {
                                extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                            }
                            else
                            {
                                extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                            }
                        }
                        else if (!hasHorzNeighbourWithRoutingConstraint)
                        {
                            // no horizontal constraint
                            extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                        }
                        else if (!hasVertNeighbourWithRoutingConstraint)
                        {
                            // no vertical constraint
                            extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                        }
                        else if (direction == RoutingDirection.Left || direction == RoutingDirection.Right)
                        {
                            // neighbour constraint against desired direction, make excpetion
                            extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                        }
                        else
                        {
                            // neighbour constraint against desired direction, make excpetion
                            extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                        }
                    }

                    return extractedPoints;
                }

                // start point is on vertical border only
                if (!startPointTopBorder && !startPointBottomBorder)
                {
                    // process end points which belong to the internal part of cell
                    if (!endPointLeftBorder && !endPointRightBorder && !endPointTopBorder && !endPointBottomBorder)
                    {
                        // Several combinations are solved by swapping the ends and reusing the
                        // mirrored case. The result is then reversed at the end of the method.
                        extractInReverse = true;
                    }
                    // end point is on vertical border only
                    else if (!endPointTopBorder && !endPointBottomBorder)
                    {
                        // need to return extra shift only if free space is accessable
                        if (startPointLeftBorder && endPointLeftBorder || startPointRightBorder && endPointRightBorder)
                        {
                            float minY = startPoint.Y < endPoint.Y ? startPoint.Y : endPoint.Y;
                            float maxY = startPoint.Y < endPoint.Y ? endPoint.Y : startPoint.Y;

                            if (this.HasNeighbourWithRoutingConstraint(cell, startPointLeftBorder ? RoutingDirection.Left :
                                                                                                    RoutingDirection.Right, minY, maxY))
                            {
                                // return extra shift
                                if (endPointLeftBorder)
                                {
                                    extractedPoints.Add(new PointF(startPoint.X + shift.Width, startPoint.Y));
                                    extractedPoints.Add(new PointF(endPoint.X + shift.Width, endPoint.Y));
                                }
                                else
                                {
                                    extractedPoints.Add(new PointF(startPoint.X - shift.Width, startPoint.Y));
                                    extractedPoints.Add(new PointF(endPoint.X - shift.Width, endPoint.Y));
                                }
                            }
                        }
                        else if (startPoint.Y != endPoint.Y)
                        {
                            float widthMin = startPoint.Y < endPoint.Y ? startPoint.Y : endPoint.Y;
                            float widthMax = startPoint.Y < endPoint.Y ? endPoint.Y : startPoint.Y;
                            bool horzLeftNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, RoutingDirection.Left,
                                                                                                                 widthMin, widthMax);
                            bool horzRightNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, RoutingDirection.Right,
                                                                                                                  widthMin, widthMax);

                            // should we connect diagonal from start point to end closing with Z (Horz - Vert - Hor)?
                            if (!horzLeftNeighbourWithRoutingConstraint && !horzRightNeighbourWithRoutingConstraint)
                            {
                                // no reason, use basic connection in the proper order
                                if (direction == RoutingDirection.Left || direction == RoutingDirection.Right)
                                {
                                    extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                                }
                                else
                                {
                                    extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                                }
                            }
                            // is there constraint on one side only?
                            else if (!horzLeftNeighbourWithRoutingConstraint || !horzRightNeighbourWithRoutingConstraint)
                            {
                                if (endPointRightBorder)
                                {
                                    if (!horzRightNeighbourWithRoutingConstraint)
                                    {
                                        extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                                    }
                                    else
                                    {
                                        extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                                    }
                                }
                                else
                                {
                                    if (!horzLeftNeighbourWithRoutingConstraint)
                                    {
                                        extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                                    }
                                    else
                                    {
                                        extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                                    }
                                }
                            }
                            else
                            {
                                // Both sides are blocked, so the vertical leg runs one offset
                                // inside the end border and keeps clear of both obstacles.
                                if (startPointLeftBorder)
                                {
                                    extractedPoints.Add(new PointF(endPoint.X - shift.Width, startPoint.Y));
                                    extractedPoints.Add(new PointF(endPoint.X - shift.Width, endPoint.Y));
                                }
                                else
                                {
                                    extractedPoints.Add(new PointF(endPoint.X + shift.Width, startPoint.Y));
                                    extractedPoints.Add(new PointF(endPoint.X + shift.Width, endPoint.Y));
                                }
                            }
                        }
                    }
                    // end point is on horizontal border only
                    else if (!endPointLeftBorder && !endPointRightBorder)
                    {
                        // while going vertical, nevermind LAYING direction
                        if (direction == RoutingDirection.Top || direction == RoutingDirection.Bottom)
                        {
                            extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                        }
                        else
                        {
                            float widthMin = startPoint.Y < endPoint.Y ? startPoint.Y : endPoint.Y;
                            float widthMax = startPoint.Y < endPoint.Y ? endPoint.Y : startPoint.Y;
                            bool horzLeftNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, startPointLeftBorder ?
                                                                                                                      RoutingDirection.Left :
                                                                                                                      RoutingDirection.Right,
                                                                                                                widthMin, widthMax);
                            float heightMin = startPoint.X < endPoint.X ? startPoint.X : endPoint.X;
                            float heightMax = startPoint.X < endPoint.X ? endPoint.X : startPoint.X;
                            bool vertNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, endPointTopBorder ?
                                                                                                                     RoutingDirection.Top :
                                                                                                                     RoutingDirection.Bottom,
                                                                                                             heightMin, heightMax);

                            // no reason, use basic connection in the proper order
                            if (!horzLeftNeighbourWithRoutingConstraint && !vertNeighbourWithRoutingConstraint)
                            {
                                extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                            }
                            else
                            {
                                extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                            }
                        }
                    }
                    // end point is on a corner on the same vertical border
                    else if (startPointLeftBorder && endPointLeftBorder || startPointRightBorder && endPointRightBorder)
                    {
                        float minY = startPoint.Y < endPoint.Y ? startPoint.Y : endPoint.Y;
                        float maxY = startPoint.Y < endPoint.Y ? endPoint.Y : startPoint.Y;

                        if (this.HasNeighbourWithRoutingConstraint(cell, startPointLeftBorder ? RoutingDirection.Left :
                                                                                                RoutingDirection.Right, minY, maxY))
                        {
                            // return extra shift
                            if (endPointLeftBorder)
                            {
                                extractedPoints.Add(new PointF(startPoint.X + shift.Width, startPoint.Y));
                                extractedPoints.Add(new PointF(endPoint.X + shift.Width, endPoint.Y));
                            }
                            else
                            {
                                extractedPoints.Add(new PointF(startPoint.X - shift.Width, startPoint.Y));
                                extractedPoints.Add(new PointF(endPoint.X - shift.Width, endPoint.Y));
                            }
                        }
                    }
                    // end point is on a corner on the opposite vertical border
                    else
                    {
                        float widthMin = startPoint.Y < endPoint.Y ? startPoint.Y : endPoint.Y;
                        float widthMax = startPoint.Y < endPoint.Y ? endPoint.Y : startPoint.Y;
                        bool horzLeftNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, RoutingDirection.Left,
                                                                                                             widthMin, widthMax);
                        bool horzRightNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, RoutingDirection.Right,
                                                                                                              widthMin, widthMax);
                        bool vertNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, endPointTopBorder ?
                                                                                                                 RoutingDirection.Top :
                                                                                                                 RoutingDirection.Bottom);

                        if (startPointLeftBorder && endPointRightBorder)
                        {
                            if (endPointBottomBorder)
                            {
                                if (direction == RoutingDirection.Bottom && !horzRightNeighbourWithRoutingConstraint)
                                {
                                    extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                                }
                                else if (!horzLeftNeighbourWithRoutingConstraint && !vertNeighbourWithRoutingConstraint)
                                {
                                    extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                                }
                                else if (!vertNeighbourWithRoutingConstraint)
                                {
                                    extractedPoints.Add(new PointF(endPoint.X - shift.Width, startPoint.Y));
                                    extractedPoints.Add(new PointF(endPoint.X - shift.Width, endPoint.Y));
                                }
                                else
                                {
                                    extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                                }
                            }
                            else if (direction == RoutingDirection.Top && !horzRightNeighbourWithRoutingConstraint)
                            {
                                extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                            }
                            else if (!horzLeftNeighbourWithRoutingConstraint && !vertNeighbourWithRoutingConstraint)
                            {
                                extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                            }
                            else if (!vertNeighbourWithRoutingConstraint)
                            {
                                extractedPoints.Add(new PointF(endPoint.X - shift.Width, startPoint.Y));
                                extractedPoints.Add(new PointF(endPoint.X - shift.Width, endPoint.Y));
                            }
                            else
                            {
                                extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                            }
                        }
                        else if (endPointBottomBorder)
                        {
                            if (direction == RoutingDirection.Bottom && !horzLeftNeighbourWithRoutingConstraint)
                            {
                                extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                            }
                            else if (!horzRightNeighbourWithRoutingConstraint && !vertNeighbourWithRoutingConstraint)
                            {
                                extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                            }
                            else if (!vertNeighbourWithRoutingConstraint)
                            {
                                extractedPoints.Add(new PointF(endPoint.X + shift.Width, startPoint.Y));
                                extractedPoints.Add(new PointF(endPoint.X + shift.Width, endPoint.Y));
                            }
                            else
                            {
                                extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                            }
                        }
                        else if (direction == RoutingDirection.Top && !horzLeftNeighbourWithRoutingConstraint)
                        {
                            extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                        }
                        else if (!horzRightNeighbourWithRoutingConstraint && !vertNeighbourWithRoutingConstraint)
                        {
                            extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                        }
                        else if (!vertNeighbourWithRoutingConstraint)
                        {
                            extractedPoints.Add(new PointF(endPoint.X + shift.Width, startPoint.Y));
                            extractedPoints.Add(new PointF(endPoint.X + shift.Width, endPoint.Y));
                        }
                        else
                        {
                            extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                        }
                    }
                }
                // start point is on horizontal border only
                else if (!startPointLeftBorder && !startPointRightBorder)
                {
                    // process end points which belong to the internal part of cell
                    if (!endPointLeftBorder && !endPointRightBorder && !endPointTopBorder && !endPointBottomBorder)
                    {
                        extractInReverse = true;
                    }
                    // end point is on vertical border only
                    else if (!endPointTopBorder && !endPointBottomBorder)
                    {
                        // there is no problem with vert border routes
                        extractInReverse = true;
                    }
                    // end point is on horizontal border only
                    else if (!endPointLeftBorder && !endPointRightBorder)
                    {
                        // need to return extra shift only if free space is accessable
                        if (startPointTopBorder && endPointTopBorder || startPointBottomBorder && endPointBottomBorder)
                        {
                            float minX = startPoint.X < endPoint.X ? startPoint.X : endPoint.X;
                            float maxX = startPoint.X < endPoint.X ? endPoint.X : startPoint.X;

                            if (this.HasNeighbourWithRoutingConstraint(cell, startPointTopBorder ? RoutingDirection.Top :
                                                                                                   RoutingDirection.Bottom, minX, maxX))
                            {
                                // return extra shift
                                if (endPointTopBorder)
                                {
                                    extractedPoints.Add(new PointF(startPoint.X, startPoint.Y + shift.Height));
                                    extractedPoints.Add(new PointF(endPoint.X, endPoint.Y + shift.Height));
                                }
                                else
                                {
                                    extractedPoints.Add(new PointF(startPoint.X, startPoint.Y - shift.Height));
                                    extractedPoints.Add(new PointF(endPoint.X, endPoint.Y - shift.Height));
                                }
                            }
                        }
                        else if (startPoint.X != endPoint.X)
                        {
                            float widthMin = startPoint.X < endPoint.X ? startPoint.X : endPoint.X;
                            float widthMax = startPoint.X < endPoint.X ? endPoint.X : startPoint.X;
                            bool vertTopNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, RoutingDirection.Top,
                                                                                                                 widthMin, widthMax);
                            bool vertBottomNeighbourWithRoutingConstraint =
                                this.HasNeighbourWithRoutingConstraint(cell, RoutingDirection.Bottom, widthMin,
                                                                                widthMax);

                            // should we connect diagonal from start point to end closing with Z (Vert - Horz - Vert)?
                            if (!vertTopNeighbourWithRoutingConstraint && !vertBottomNeighbourWithRoutingConstraint)
                            {
                                // no reason, use basic connection in the proper order
                                if (direction == RoutingDirection.Left || direction == RoutingDirection.Right)
                                {
                                    extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                                }
                                else
                                {
                                    extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                                }
                            }
                            // is there constraint on one side only?
                            else if (!vertTopNeighbourWithRoutingConstraint || !vertBottomNeighbourWithRoutingConstraint)
                            {
                                if (startPointTopBorder)
                                {
                                    if (!vertBottomNeighbourWithRoutingConstraint)
                                    {
                                        extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                                    }
                                    else
                                    {
                                        extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                                    }
                                }
                                else
                                {
                                    if (!vertTopNeighbourWithRoutingConstraint)
                                    {
                                        extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                                    }
                                    else
                                    {
                                        extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                                    }
                                }
                            }
                            else
                            {
                                if (startPointTopBorder)
                                {
                                    extractedPoints.Add(new PointF(startPoint.X, endPoint.Y - shift.Height));
                                    extractedPoints.Add(new PointF(endPoint.X, endPoint.Y - shift.Height));
                                }
                                else
                                {
                                    extractedPoints.Add(new PointF(startPoint.X, endPoint.Y + shift.Height));
                                    extractedPoints.Add(new PointF(endPoint.X, endPoint.Y + shift.Height));
                                }
                            }
                        }
                    }
                    // end point is on a corner on the same horizontal border
                    else if (startPointTopBorder && endPointTopBorder || startPointBottomBorder && endPointBottomBorder)
                    {
                        float minX = startPoint.X < endPoint.X ? startPoint.X : endPoint.X;
                        float maxX = startPoint.X < endPoint.X ? endPoint.X : startPoint.X;

                        if (this.HasNeighbourWithRoutingConstraint(cell, startPointTopBorder ? RoutingDirection.Top :
                                                                                               RoutingDirection.Bottom, minX, maxX))
                        {
                            // return extra shift
                            if (endPointTopBorder)
                            {
                                extractedPoints.Add(new PointF(startPoint.X, startPoint.Y + shift.Height));
                                extractedPoints.Add(new PointF(endPoint.X, endPoint.Y + shift.Height));
                            }
                            else
                            {
                                extractedPoints.Add(new PointF(startPoint.X, startPoint.Y - shift.Height));
                                extractedPoints.Add(new PointF(endPoint.X, endPoint.Y - shift.Height));
                            }
                        }
                    }
                    // end point is on a corner on the opposite horizontal border
                    else
                    {
                        float widthMin = startPoint.X < endPoint.X ? startPoint.X : endPoint.X;
                        float widthMax = startPoint.X < endPoint.X ? endPoint.X : startPoint.X;
                        bool vertTopNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, RoutingDirection.Top,
                                                                                                             widthMin, widthMax);
                        bool vertBottomNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, RoutingDirection.Bottom,
                                                                                                                widthMin, widthMax);
                        bool horzNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, endPointLeftBorder ?
                                                                                                                 RoutingDirection.Left :
                                                                                                                 RoutingDirection.Right);

                        if (startPointTopBorder && endPointBottomBorder)
                        {
                            if (endPointRightBorder)
                            {
                                if (direction == RoutingDirection.Right && !vertBottomNeighbourWithRoutingConstraint)
                                {
                                    extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                                }
                                else if (!vertTopNeighbourWithRoutingConstraint && !horzNeighbourWithRoutingConstraint)
                                {
                                    extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                                }
                                else if (!horzNeighbourWithRoutingConstraint)
                                {
                                    extractedPoints.Add(new PointF(startPoint.X, endPoint.Y - shift.Height));
                                    extractedPoints.Add(new PointF(endPoint.X, endPoint.Y - shift.Height));
                                }
                                else
                                {
                                    extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                                }
                            }
                            else if (direction == RoutingDirection.Left && !vertBottomNeighbourWithRoutingConstraint)
                            {
                                extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                            }
                            else if (!vertTopNeighbourWithRoutingConstraint && !horzNeighbourWithRoutingConstraint)
                            {
                                extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                            }
                            else if (!horzNeighbourWithRoutingConstraint)
                            {
                                extractedPoints.Add(new PointF(startPoint.X, endPoint.Y - shift.Height));
                                extractedPoints.Add(new PointF(endPoint.X, endPoint.Y - shift.Height));
                            }
                            else
                            {
                                extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                            }
                        }
                        else if (endPointRightBorder)
                        {
                            if (direction == RoutingDirection.Right && !vertTopNeighbourWithRoutingConstraint)
                            {
                                extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                            }
                            else if (!vertBottomNeighbourWithRoutingConstraint && !horzNeighbourWithRoutingConstraint)
                            {
                                extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                            }
                            else if (!horzNeighbourWithRoutingConstraint)
                            {
                                extractedPoints.Add(new PointF(startPoint.X, endPoint.Y + shift.Height));
                                extractedPoints.Add(new PointF(endPoint.X, endPoint.Y + shift.Height));
                            }
                            else
                            {
                                extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                            }
                        }
                        else if (direction == RoutingDirection.Left && !vertTopNeighbourWithRoutingConstraint)
                        {
                            extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                        }
                        else if (!vertBottomNeighbourWithRoutingConstraint && !horzNeighbourWithRoutingConstraint)
                        {
                            extractedPoints.Add(new PointF(endPoint.X, startPoint.Y));
                        }
                        else if (!horzNeighbourWithRoutingConstraint)
                        {
                            extractedPoints.Add(new PointF(startPoint.X, endPoint.Y + shift.Height));
                            extractedPoints.Add(new PointF(endPoint.X, endPoint.Y + shift.Height));
                        }
                        else
                        {
                            extractedPoints.Add(new PointF(startPoint.X, endPoint.Y));
                        }
                    }
                }
                // start point is on a corner, end point belongs to the internal part of cell
                else if (!endPointLeftBorder && !endPointRightBorder && !endPointTopBorder && !endPointBottomBorder)
                {
                    // process all on extra direct route without any corrections
                    extractInReverse = true;
                }
                // end point is on vertical border only
                else if (!endPointTopBorder && !endPointBottomBorder)
                {
                    // process all on extra direct route without any corrections
                    extractInReverse = true;
                }
                // end point is on horizontal border only
                else if (!endPointLeftBorder && !endPointRightBorder)
                {
                    // process all in reverse and make correction with different routing direction
                    extractInReverse = true;
                }
                // both points are on corners sharing a horizontal border
                else if (startPointTopBorder && endPointTopBorder || startPointBottomBorder && endPointBottomBorder)
                {
                    if (this.HasNeighbourWithRoutingConstraint(cell, startPointTopBorder ? RoutingDirection.Top :
                                                                                           RoutingDirection.Bottom))
                    {
                        // return extra shift
                        if (endPointTopBorder)
                        {
                            extractedPoints.Add(new PointF(startPoint.X, startPoint.Y + shift.Height));
                            extractedPoints.Add(new PointF(endPoint.X, endPoint.Y + shift.Height));
                        }
                        else
                        {
                            extractedPoints.Add(new PointF(startPoint.X, startPoint.Y - shift.Height));
                            extractedPoints.Add(new PointF(endPoint.X, endPoint.Y - shift.Height));
                        }
                    }
                }
                // both points are on corners sharing a vertical border
                else if (startPointLeftBorder && endPointLeftBorder || startPointRightBorder && endPointRightBorder)
                {
                    if (this.HasNeighbourWithRoutingConstraint(cell, startPointLeftBorder ? RoutingDirection.Left :
                                                                                            RoutingDirection.Right))
                    {
                        // return extra shift
                        if (endPointLeftBorder)
                        {
                            extractedPoints.Add(new PointF(startPoint.X + shift.Width, startPoint.Y));
                            extractedPoints.Add(new PointF(endPoint.X + shift.Width, endPoint.Y));
                        }
                        else
                        {
                            extractedPoints.Add(new PointF(startPoint.X - shift.Width, startPoint.Y));
                            extractedPoints.Add(new PointF(endPoint.X - shift.Width, endPoint.Y));
                        }
                    }
                }
                // points are on opposite corners
                else
                {
                    bool vertTopNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, RoutingDirection.Top);
                    bool vertBottomNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell,
                                                                                                           RoutingDirection.Bottom);
                    bool horzLeftNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, RoutingDirection.Left);
                    bool horzRighttNeighbourWithRoutingConstraint = this.HasNeighbourWithRoutingConstraint(cell, RoutingDirection.Right);
                    // For opposite corners, the choice of which leg comes first prefers a
                    // direction whose two flanking sides are free.
                    bool horzFirst = false;

                    if ((direction == RoutingDirection.Top || direction == RoutingDirection.Bottom) && !horzLeftNeighbourWithRoutingConstraint &&
                        !horzRighttNeighbourWithRoutingConstraint)
                    {
                        horzFirst = true;
                    }
                    else if ((direction == RoutingDirection.Left || direction == RoutingDirection.Right) &&
                             !vertTopNeighbourWithRoutingConstraint && !vertBottomNeighbourWithRoutingConstraint)
                    {
                        horzFirst = false;
                    }
                    else if (!horzLeftNeighbourWithRoutingConstraint && !horzRighttNeighbourWithRoutingConstraint)
                    {
                        horzFirst = true;
                    }
                    else if (!vertTopNeighbourWithRoutingConstraint && !vertBottomNeighbourWithRoutingConstraint)
                    {
                        horzFirst = false;
                    }
                    else if (!horzLeftNeighbourWithRoutingConstraint || !horzRighttNeighbourWithRoutingConstraint)
                    {
                        horzFirst = true;
                    }
                    else
                    {
                        horzFirst = false;
                    }

                    // connect route points with Z shape
                    if (horzFirst)
                    {
                        if (startPointTopBorder && endPointBottomBorder)
                        {
                            extractedPoints.Add(new PointF(startPoint.X, endPoint.Y - shift.Height));
                            extractedPoints.Add(new PointF(endPoint.X, endPoint.Y - shift.Height));
                        }
                        else
                        {
                            extractedPoints.Add(new PointF(startPoint.X, endPoint.Y + shift.Height));
                            extractedPoints.Add(new PointF(endPoint.X, endPoint.Y + shift.Height));
                        }
                    }
                    else
                    {
                        if (startPointLeftBorder && endPointRightBorder)
                        {
                            extractedPoints.Add(new PointF(endPoint.X - shift.Width, startPoint.Y));
                            extractedPoints.Add(new PointF(endPoint.X - shift.Width, endPoint.Y));
                        }
                        else
                        {
                            extractedPoints.Add(new PointF(endPoint.X + shift.Width, startPoint.Y));
                            extractedPoints.Add(new PointF(endPoint.X + shift.Width, endPoint.Y));
                        }
                    }
                }

                // process reversed route if it was found
                if (extractInReverse)
                {
                    // The mirrored case is solved with the roles swapped. Inserting each point at
                    // index 0 puts its points back in start-to-end order.
                    ArrayList reversedPoints = this.ExtractRoutingPoints(cell, endPoint, startPoint, reversedDirection, direction);

                    foreach (PointF point in reversedPoints)
                    {
                        extractedPoints.Insert(0, point);
                    }
                }
            }

            return extractedPoints;
        }

        // find the closest cell where routing constraint exists

        /// <summary>
        /// Finds the closest cell where routing constraint exists.
        /// </summary>
        /// <param name="cell">Routing cell to start from.</param>
        /// <param name="direction">Direction to search.</param>
        /// <param name="rangeFrom">Minimum desirable coordinate.</param>
        /// <param name="rangeTo">Maximum desirable coordinate.</param>
        /// <param name="maxDistance">Maximum distance before cells with constraints might be found.</param>
        /// <param name="distance">Max free distance to travel in direction parameter, before obstacle.</param>
        /// <returns>Routing cell which has constraint that stops routing in a given direction.</returns>
        private RoutingCell FindClosestRoutingCellWithConstraint(RoutingCell cell, RoutingDirection direction, float rangeFrom, float rangeTo,
                                                                 float maxDistance, ref float distance)
        {
            ArrayList neighbourCells = this.GetNeighbourRoutingCells(cell, direction, rangeFrom, rangeTo);

            if (neighbourCells.Count == 0)
            {
                return null;
            }

            RoutingCell firstNeighbour = (RoutingCell) neighbourCells[0];
            RoutingCell lastNeighbour = (RoutingCell) neighbourCells[neighbourCells.Count - 1];

            if (direction == RoutingDirection.Top || direction == RoutingDirection.Bottom)
            {
                // there could be one more cell by direction preferred by layout
                if (firstNeighbour.IsOnLeftBorder(rangeFrom))
                {
                    RoutingCell neigbour = this.GetNeighbourRoutingCell(firstNeighbour, RoutingDirection.Left,
                                                                        new PointF(rangeFrom, (direction == RoutingDirection.Top) ?
                                                                                                  firstNeighbour.Bottom :
                                                                                                  firstNeighbour.Top));

                    if (neigbour != null)
                    {
                        neighbourCells.Insert(0, neigbour);
                    }
                }

                if (lastNeighbour.IsOnRightBorder(rangeTo))
                {
                    RoutingCell neighbour = this.GetNeighbourRoutingCell(lastNeighbour, RoutingDirection.Right,
                                                                         new PointF(rangeTo, (direction == RoutingDirection.Top) ?
                                                                                                 lastNeighbour.Bottom : lastNeighbour.Top));

                    if (neighbour != null)
                    {
                        neighbourCells.Add(neighbour);
                    }
                }
            }
            else
            {
                if (firstNeighbour.IsOnTopBorder(rangeFrom))
                {
                    RoutingCell neigbour = this.GetNeighbourRoutingCell(firstNeighbour, RoutingDirection.Top,
                                                                        new PointF((direction == RoutingDirection.Left) ?
                                                                                       firstNeighbour.Right : firstNeighbour.Left,
                                                                                   rangeFrom));

                    if (neigbour != null)
                    {
                        neighbourCells.Insert(0, neigbour);
                    }
                }

                if (lastNeighbour.IsOnBottomBorder(rangeTo))
                {
                    RoutingCell neighbour = this.GetNeighbourRoutingCell(lastNeighbour, RoutingDirection.Bottom,
                                                                         new PointF((direction == RoutingDirection.Left) ?
                                                                                        lastNeighbour.Right : lastNeighbour.Left,
                                                                                    rangeTo));

                    if (neighbour != null)
                    {
                        neighbourCells.Add(neighbour);
                    }
                }
            }

            RoutingCell foundCell = null;
            // minWidhtCross starts at the search limit and shrinks whenever a closer blocking cell
            // is found. That prunes deeper searches that could only be farther away.
            float minWidhtCross = maxDistance;

            foreach (RoutingCell neighbourCell in neighbourCells)
            {
                // found first cell with the constraint
                if (neighbourCell.RoutingConstraint != ConnectorRouting.RouteThrough &&
                    !this.IgnoredElements.Contains(neighbourCell.Element))
                {
                    // The blocking cell is adjacent, so the distance found is the distance already
                    // travelled when this call began.
                    minWidhtCross = distance;
                    foundCell = neighbourCell;
                    break;
                }

                // go deeper in next attempt until width or height of found cell path is under original shift distance
                // or is less then already found minimum and check when we get deeper
                float neighbourCellDim = direction == RoutingDirection.Left || direction == RoutingDirection.Right ? neighbourCell.Width :
                                                                                                                     neighbourCell.Height;

                // The search goes deeper through a free cell only while the total would stay under
                // both the limit and the best distance found so far.
                if ((neighbourCellDim + distance < maxDistance) && (neighbourCellDim + distance < minWidhtCross))
                {
                    float prevDim = distance;
                    // distance is passed by ref, so its value is saved and restored around the
                    // recursion. This keeps one branch's depth from leaking into the next
                    // neighbour.
                    distance += neighbourCellDim;

                    RoutingCell foundCell1 = this.FindClosestRoutingCellWithConstraint(neighbourCell, direction, rangeFrom,
                                                                                       rangeTo, maxDistance < minWidhtCross ? maxDistance : minWidhtCross, ref distance);

                    if (foundCell1 != null)
                    {
                        minWidhtCross = distance;
                        foundCell = foundCell1;
                    }

                    distance = prevDim;
                }
            }

            if (foundCell != null)
            {
                // On success, the ref value reports the shortest free distance found. On failure
                // it is left as the caller passed it.
                distance = minWidhtCross;
            }

            return foundCell;
        }

        // Finds cell free of constraints and move point to the edge of found cell

        /// <summary>
        /// Finds the closest cell that does not contain constraints.
        /// </summary>
        /// <param name="cell">Routing cell to start from.</param>
        /// <param name="element">The element to search around.</param>
        /// <param name="elementNoCrossingOver">The element that is not able to be crossed over.</param>
        /// <param name="point">Point to alter to proper free cell edge.</param>
        /// <returns>Routing cell that does not has any routing constraints.</returns>
        private RoutingCell FindClosestRoutingCellWithoutConstraint(RoutingCell cell, Element element, Element elementNoCrossingOver,
                                                                    ref PointF point)
        {
            RectangleF bounds = this.GetElementBounds(element);
            float deltaWith = point.X - bounds.Left;
            float deltaHeight = point.Y - bounds.Top;
            float deltaWidthRight = bounds.Right - point.X;
            float deltaHeightBottom = bounds.Bottom - point.Y;
            LayoutDirection elementLayoutDirection = this.Container == null ? LayoutDirection.TopToBottom :
                                                                              this.Container.LayoutDirection;

            switch (elementLayoutDirection)
            {
                case LayoutDirection.LeftToRight:
                    // The layout direction scales two of the four distances before the shortest
                    // side is picked. For example, in left-to-right layout the right distance is
                    // cut to 75% and the left to 90%, so an exit on the right wins when the sides
                    // are nearly equal.
                    deltaWidthRight *= 0.75f;
                    deltaWith *= 0.9f;
                    break;
                case LayoutDirection.TopToBottom:
                    deltaHeightBottom *= 0.75f;
                    deltaHeight *= 0.9f;
                    break;
                case LayoutDirection.RightToLeft:
                    deltaWith *= 0.75f;
                    deltaWidthRight *= 0.9f;
                    break;
                case LayoutDirection.BottomToTop:
                    deltaHeight *= 0.75f;
                    deltaHeightBottom *= 0.9f;
                    break;
            }

            RoutingDirection direction = RoutingDirection.Left;

            // An element that can only be crossed horizontally makes the point leave left or
            // right, whichever is nearer. This is skipped when the point lies on its top or bottom
            // edge.
            if (cell.RoutingConstraint == ConnectorRouting.RouteThroughOnlyHorizontally && deltaHeight != 0 && deltaHeightBottom != 0)
            {
                // take whatever distance is shorter: to the left or to the right
                if (deltaWith < deltaWidthRight)
                {
                    direction = RoutingDirection.Left;
                }
                else
                {
                    direction = RoutingDirection.Right;
                }
            }
            else if (cell.RoutingConstraint == ConnectorRouting.RouteThroughOnlyVertically && deltaWith != 0 && deltaWidthRight != 0)
            {
                if (deltaHeight < deltaHeightBottom)
                {
                    direction = RoutingDirection.Top;
                }
                else
                {
                    direction = RoutingDirection.Bottom;
                }
            }
            else
            {
                // look shortest distance to the outline border around element
                if (deltaWith < deltaHeight && deltaWith < deltaWidthRight && deltaWith < deltaHeightBottom)
                {
                    direction = RoutingDirection.Left;
                }
                else if (deltaHeight < deltaWith && deltaHeight < deltaWidthRight && deltaHeight < deltaHeightBottom)
                {
                    direction = RoutingDirection.Top;
                }
                else if (deltaWidthRight < deltaHeight && deltaWidthRight < deltaWith && deltaWidthRight < deltaHeightBottom)
                {
                    direction = RoutingDirection.Right;
                }
                else
                {
                    direction = RoutingDirection.Bottom;
                }
            }

            // try to find connection point on the element and use it as an overwrite for direction if not constraint route is present
            foreach (ConnectionPoint connectionPoint in element.ConnectionPoints)
            {
                MeasurementUnitType connectionPointPosType = connectionPoint.Location.GetUnitType();
                float c_unitsConvFactor = 2.54f;

                if (connectionPointPosType == MeasurementUnitType.Inch)
                {
                    c_unitsConvFactor = 2.54f;
                }

                PointF connectionPointPos = new PointF((float) connectionPoint.Location.X.Value * c_unitsConvFactor,
                                                       (float) connectionPoint.Location.Y.Value * c_unitsConvFactor);

                // A connection point at the route end overrides the distance-based direction, so
                // the route leaves the shape on the side where the point sits. The tolerance
                // allows for float rounding after the conversion.
                if (Math.Abs(connectionPointPos.X - point.X) < 0.0001 && Math.Abs(connectionPointPos.Y - point.Y) < 0.0001)
                {
                    // found attached connection point, route around it and not around whatever routing constraint there is
                    if (connectionPoint.PositionType == ElementPointPositionType.TopCenter ||
                        connectionPoint.PositionType == ElementPointPositionType.Auto ||
                        connectionPoint.PositionType == ElementPointPositionType.TopRight)
                    {
                        direction = RoutingDirection.Top;
                        break;
                    }

                    if (connectionPoint.PositionType == ElementPointPositionType.BottomCenter ||
                        connectionPoint.PositionType == ElementPointPositionType.BottomLeft ||
                        connectionPoint.PositionType == ElementPointPositionType.BottomRight)
                    {
                        direction = RoutingDirection.Bottom;
                        break;
                    }

                    if (connectionPoint.PositionType == ElementPointPositionType.MiddleLeft)
                    {
                        direction = RoutingDirection.Left;
                        break;
                    }

                    if (connectionPoint.PositionType == ElementPointPositionType.MiddleRight)
                    {
                        direction = RoutingDirection.Right;
                        break;
                    }
                }
            }

            // reroute until we find cell without constraint or we encounted nothing new
            RectangleF encounteredBounds = RectangleF.Empty;

            while (true)
            {
                // set at border of found element
                switch (direction)
                {
                    case RoutingDirection.Left:
                        point.X = bounds.Left;
                        break;
                    case RoutingDirection.Top:
                        point.Y = bounds.Top;
                        break;
                    case RoutingDirection.Right:
                        point.X = bounds.Right;
                        break;
                    case RoutingDirection.Bottom:
                        point.Y = bounds.Bottom;
                        break;
                }

                // identify cell where next search starts
                cell = this.GetRoutingCellFromPoint(point);

                // A point moved onto a cell border still belongs to the inner cell, so the search
                // steps across into the neighbour outside.
                if ((direction == RoutingDirection.Left && cell.IsOnLeftBorder(point.X)) ||
                    (direction == RoutingDirection.Top && cell.IsOnTopBorder(point.Y))
                    || (direction == RoutingDirection.Right && cell.IsOnRightBorder(point.X)) ||
                    (direction == RoutingDirection.Bottom && cell.IsOnBottomBorder(point.Y)))
                {
                    cell = this.GetNeighbourRoutingCell(cell, direction, point);
                }

                // The search stops at the first free, pass-through or ignored cell. Otherwise it
                // jumps to the edge of the element found there.
                if (cell.RoutingConstraint == ConnectorRouting.RouteThrough || cell.Element == null ||
                    this.IgnoredElements.Contains(cell.Element))
                {
                    break;
                }

                // ok still something is there
                bounds = this.GetElementBounds(cell.Element);

                // Meeting the same element bounds twice in a row stops the loop, so it cannot
                // cycle forever on one element.
                if (encounteredBounds == bounds)
                {
                    break;
                }
                else
                {
                    encounteredBounds = bounds;
                }
            }

            // shift route away from the element
            SizeF routingAroundOffset = this.GetRoutingAroundConstraintOffset(cell);

            // The point is pushed one spacing offset past the edge, limited by the cell size, so
            // the route does not run along the element outline.
            switch (direction)
            {
                case RoutingDirection.Left:
                    point.X -= routingAroundOffset.Width;
                    break;
                case RoutingDirection.Top:
                    point.Y -= routingAroundOffset.Height;
                    break;
                case RoutingDirection.Right:
                    point.X += routingAroundOffset.Width;
                    break;
                case RoutingDirection.Bottom:
                    point.Y += routingAroundOffset.Height;
                    break;
            }

            return cell;
        }

        /// <summary>
        /// Grabs the bounds of the given element in pixels, converted for grid cells. 
        /// </summary>
        /// <param name="element">Element for which to get bounds.</param>
        /// <returns>RectangleF which holds bounds of the given element, in pixels and without fractions.</returns>
        internal RectangleF GetElementBounds(Element element)
        {
            // Bounds are cached by element. The cache is cleared only in BuildGrid, so moved
            // elements need Update before their new bounds are seen.
            if (this.elementsBounds.Contains(element))
            {
                return (RectangleF) this.elementsBounds[element];
            }

            Rectangle2D bounds = element.Bounds;

            // An element in a nested container is converted to world space and then into this
            // grid's container, so all bounds share one coordinate space.
            if (element.Container != this.Container)
            {
                IGeometryPrimitive worldBounds = element.Container == null ? (IGeometryPrimitive) bounds :
                                                                            element.Container.ContainerToWorld((IGeometryPrimitive) bounds);
                bounds = this.Container.WorldToContainer(worldBounds).Bounds;
            }

            RectangleF convertedBounds = bounds.ToRectangleF(this.UnitType);

            this.elementsBounds[element] = convertedBounds;

            return convertedBounds;
        }

        /// <summary>
        /// Grabs the points where route ends when goes to this element. Returned point is in the coordinate space of target container. 
        /// </summary>
        /// <param name="element">Element to grab end point from..</param>
        /// <returns>End point.</returns>
        internal PointF GetElementEndPoint(Element element)
        {
            Point2D endPoint = element.EndPoint;

            if (element.Container != this.Container)
            {
                Point2D worldEndPoint = element.Container == null ? endPoint : element.Container.ContainerToWorld(endPoint);

                endPoint = this.Container.WorldToContainer(worldEndPoint);
            }

            return endPoint.ToPointF(this.UnitType);
        }

        /// <summary>
        /// Identifies the element's routing constraint that is in a hashtable of element's routing constraints created in GetRouteAroundElements.
        /// </summary>
        /// <param name="element">Element being identified.</param>
        /// <returns>Elements' routing constraint.</returns>
        internal ConnectorRouting GetElementRoutingConstraint(Element element)
        {
            if (this.elementsToRouteAround.Contains(element))
            {
                return (ConnectorRouting) this.elementsToRouteAround[element];
            }

            // Elements not collected for routing around are treated as full obstacles by default.
            return ConnectorRouting.RouteAround;
        }

        /// <summary>
        /// Grabs the point where route starts from this element. Returned point is in the coordinate space of target container.
        /// </summary>
        /// <param name="element">Element to check.</param>
        /// <returns>Returns element StartPoint property in the coordinate space of target container, represented by PointF value.</returns>
        internal PointF GetElementStartPoint(Element element)
        {
            Point2D startPoint = element.StartPoint;

            if (element.Container != this.Container)
            {
                Point2D worldStartPoint = element.Container == null ? startPoint : element.Container.ContainerToWorld(startPoint);

                startPoint = this.Container.WorldToContainer(worldStartPoint);
            }

            return startPoint.ToPointF(this.UnitType);
        }

        /// <summary>
        /// Finds appropriate grid cell which holds the given point.
        /// </summary>
        /// <param name="point">Point to check.</param>
        /// <returns>Grid cell GridCell which holds the given point.</returns>
        private GridCell GetGridCellFromPoint(PointF point)
        {
            // Without a grid there is no cell to return, and callers must handle null.
            if (this.vertGrid.Count == 0 || this.horzGrid.Count == 0)
            {
                return null;
            }

            int prevRow = this.GetGridRow(point.Y);
            int prevCol = this.GetGridColumn(point.X);
            int index = this.GetGridCellIndex(prevRow, prevCol);

            return this.gridCells[index] as GridCell;
        }

        /// <summary>
        /// Identifies a gridCell in an array located by row and column indexes. Gets an index in a grid cell collection of a desired row and column cell.
        /// </summary>
        /// <param name="row">Row, where to get a cell index.</param>
        /// <param name="column">Column, where to get a cell index.</param>
        /// <returns>Index of a grid cell.</returns>
        private int GetGridCellIndex(int row, int column)
        {
            // each column of grid has count-1 = rows in first column
            return (column * (this.vertGrid.Count - 1) + row);
        }

        /// <summary>
        /// Gets collection of grid cells from a given rectangle
        /// </summary>
        /// <param name="rect">RectangleF to check.</param>
        /// <returns>Grid cell collection ArrayList from a given rectangle.</returns>
        private ArrayList GetGridCellsFromRectangle(RectangleF rect)
        {
            ArrayList result = new ArrayList();
            if (this.vertGrid.Count == 0 || this.horzGrid.Count == 0)
            {
                return result;
            }

            // Rectangle corners on a shared edge are assigned to the cell after it, so an element
            // touching a grid line is also registered in the neighbouring cell.
            int top = GetGridRow(rect.Top);
            int bottom = GetGridRow(rect.Bottom);
            int left = GetGridColumn(rect.Left);
            int right = GetGridColumn(rect.Right);

            for (int col = left; col <= right; col++)
            {
                for (int row = top; row <= bottom; row++)
                {
                    int index = GetGridCellIndex(row, col);
                    GridCell gridCell = this.gridCells[index] as GridCell;
                    result.Add(gridCell);
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the index of cell in horizontal grid collection applying value of Cartesian coordinate x.
        /// </summary>
        /// <param name="xCoord">Cartesian coordinate x.</param>
        /// <returns>An index in horizontal grid collection of cells.</returns>
        private int GetGridColumn(float xCoord)
        {
            if (this.horzGrid.Count == 0)
            {
                return -1;
            }
            // A coordinate on or before the first edge maps to column 0, so points left of the
            // grid still get a column.
            if (xCoord <= (float)this.horzGrid.GetByIndex(0))
            {
                return 0;
            }
            // With Count edges there are Count - 1 columns, so the last column index is Count - 2.
            // A point on or past that column's left edge maps to it, including points beyond the
            // right edge.
            if (xCoord >= (float)this.horzGrid.GetByIndex(this.horzGrid.Count - 2))
            {
                return this.horzGrid.Count - 2;
            }

            // For a missing key, BinarySearch returns the complement of the insertion index. Minus
            // one gives the edge to the left. For example, with edges 0, 10, 20, 30 and x = 15,
            // the result ~2 becomes 2 and then 1, the column from 10 to 20.
            int res = new ArrayList(this.horzGrid.Keys).BinarySearch(xCoord);
            if (res < 0)
            {
                res = ~res;
                res--;
            }

            // These two corrections keep the result inside 0..Count-2 even if the earlier checks
            // let an edge case through.
            if (res == -1)
            {
                res++;
            }

            if (res == this.horzGrid.Count - 1)
            {
                res--;
            }

            return res;
        }

        /// <summary>
        /// Identifies a cell index in an array of grid cells, applying value of Cartesian coordinate y.
        /// </summary>
        /// <param name="yCoord">Cartesian coordinate y.</param>
        /// <returns>An index cell in the grid cell collection.</returns>
        private int GetGridRow(float yCoord)
        {
            if (this.vertGrid.Count == 0)
            {
                return -1;
            }
            if (yCoord <= (float)this.vertGrid.GetByIndex(0))
            {
                return 0;
            }
            if (yCoord >= (float)this.vertGrid.GetByIndex(this.vertGrid.Count - 2))
            {
                return this.vertGrid.Count - 2;
            }

            // Rows are found the same way as columns, using the vertical edge list.
            int res = new ArrayList(this.vertGrid.Keys).BinarySearch(yCoord);
            if (res < 0)
            {
                res = ~res;
                res--;
            }

            if (res == -1)
            {
                res++;
            }

            if (res == this.vertGrid.Count - 1)
            {
                res--;
            }

            return res;
        }

        /// <summary>
        /// Identifies a neighbour for routing cell which fits shared point on the cell border.
        /// </summary>
        /// <param name="cell">Starting cell to check.</param>
        /// <param name="direction">Direction in which to get neighbour cell.</param>
        /// <param name="sharedPoint">A point laying on the border between routing cells.</param>
        /// <returns>Neighbour cell.</returns>
        internal RoutingCell GetNeighbourRoutingCell(RoutingCell cell, RoutingDirection direction, PointF sharedPoint)
        {
            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }

            ArrayList neighbourCells = this.GetNeighbourRoutingCells(cell, direction);

            if (neighbourCells.Count != 0)
            {
                foreach (RoutingCell neighbourCell in neighbourCells)
                {
                    switch (direction)
                    {
                        case RoutingDirection.Left:
                            // Several neighbours may share the border. The one returned is the
                            // cell whose span along the border contains the shared point, with its
                            // end borders included.
                            if (neighbourCell.IsOnRightBorder(sharedPoint.X))
                            {
                                // traveling along straight horizontal line - we have to find a cell which touches the line
                                if (neighbourCell.IsOnTopBorder(sharedPoint.Y) || sharedPoint.Y > neighbourCell.Top)
                                {
                                    if (neighbourCell.IsOnBottomBorder(sharedPoint.Y) || sharedPoint.Y < neighbourCell.Bottom)
                                    {
                                        return neighbourCell;
                                    }
                                }
                            }
                            break;
                        case RoutingDirection.Top:
                            if (neighbourCell.IsOnBottomBorder(sharedPoint.Y))
                            {
                                // traveling along straight vertical line - we have to find a cell which touches the line
                                if (neighbourCell.IsOnLeftBorder(sharedPoint.X) || sharedPoint.X > neighbourCell.Left)
                                {
                                    if (neighbourCell.IsOnRightBorder(sharedPoint.X) || sharedPoint.X < neighbourCell.Right)
                                    {
                                        return neighbourCell;
                                    }
                                }
                            }
                            break;
                        case RoutingDirection.Right:
                            if (neighbourCell.IsOnLeftBorder(sharedPoint.X))
                            {
                                // traveling along straight horizontal line - we have to find a cell which touches the line
                                if (neighbourCell.IsOnTopBorder(sharedPoint.Y) || sharedPoint.Y > neighbourCell.Top)
                                {
                                    if (neighbourCell.IsOnBottomBorder(sharedPoint.Y) || sharedPoint.Y < neighbourCell.Bottom)
                                    {
                                        return neighbourCell;
                                    }
                                }
                            }
                            break;
                        case RoutingDirection.Bottom:
                            if (neighbourCell.IsOnTopBorder(sharedPoint.Y))
                            {
                                // traveling along straight vertical line - we have to find a cell which touches the line
                                if (neighbourCell.IsOnLeftBorder(sharedPoint.X) || sharedPoint.X > neighbourCell.Left)
                                {
                                    if (neighbourCell.IsOnRightBorder(sharedPoint.X) || sharedPoint.X < neighbourCell.Right)
                                    {
                                        return neighbourCell;
                                    }
                                }
                            }
                            break;
                    }
                }
            }

            return null;
        }

        // Returns array of RoutingCell which are neighbours of cell

        /// <summary>
        /// Grabs the neighbour cells for a given routing cell.
        /// </summary>
        /// <param name="cell">Routing cell to check.</param>
        /// <param name="direction">Direction to check.</param>
        /// <returns>A collection of routing cells.</returns>
        private ArrayList GetNeighbourRoutingCells(RoutingCell cell, RoutingDirection direction)
        {
            switch (direction)
            {
                case RoutingDirection.Left:
                case RoutingDirection.Right:
                    // A horizontal step checks the cell's whole vertical extent, and a vertical
                    // step checks its whole horizontal extent.
                    return this.GetNeighbourRoutingCells(cell, direction, cell.Top, cell.Bottom);
                default:
                    return this.GetNeighbourRoutingCells(cell, direction, cell.Left, cell.Right);
            }
        }

        // Returns array of RoutingCell which are neighbours of cell and one of its sides covers range specified in arguments

        /// <summary>
        /// Grabs the neighbour cells for a given routing cell that satisfy the portions of the routing cell`s given sides.
        /// </summary>
        /// <param name="cell">Routing cell to check.</param>
        /// <param name="direction">Direction to check.</param>
        /// <param name="rangeFrom">Minimum desirable coordinate.</param>
        /// <param name="rangeTo">Max desirable coordinate.</param>
        /// <returns>A collection of routing cells.</returns>
        private ArrayList GetNeighbourRoutingCells(RoutingCell cell, RoutingDirection direction, float rangeFrom, float rangeTo)
        {
            if (cell == null)
            {
                throw new ArgumentNullException("cell");
            }

            // Callers may pass the range in either order, so it is normalised to from <= to.
            if (rangeFrom > rangeTo)
            {
                float temp = rangeFrom;
                rangeFrom = rangeTo;
                rangeTo = temp;
            }

            ArrayList neighbourCells = new ArrayList();
            GridCell gridCell = cell.GridCell;
            int rowIndex = cell.Row;
            int colIndex = cell.Column;

            // fix indexes
            switch (direction)
            {
                case RoutingDirection.Left:
                    colIndex--;
                    break;
                case RoutingDirection.Top:
                    rowIndex--;
                    break;
                case RoutingDirection.Right:
                    colIndex++;
                    break;
                case RoutingDirection.Bottom:
                    rowIndex++;
                    break;
            }

            // try to find routing cells inside local grid
            if (rowIndex >= 0 && rowIndex <= gridCell.VerticalGrid.Count - 2 &&
                colIndex >= 0 && colIndex <= gridCell.HorizontalGrid.Count - 2)
            {
                int neighbourCellIndex = gridCell.GetRoutingCellIndex(rowIndex, colIndex);
                RoutingCell neigbourCell = (RoutingCell) gridCell.RoutingCells[neighbourCellIndex];

                neighbourCells.Add(neigbourCell);

                // Inside one sub-grid, rows and columns line up, so exactly one neighbour exists.
                return neighbourCells;
            }

            // try to find routing cells in global grid
            rowIndex = gridCell.Row;
            colIndex = gridCell.Column;

            switch (direction)
            {
                case RoutingDirection.Left:
                    colIndex--;
                    break;
                case RoutingDirection.Top:
                    rowIndex--;
                    break;
                case RoutingDirection.Right:
                    colIndex++;
                    break;
                case RoutingDirection.Bottom:
                    rowIndex++;
                    break;
            }

            // no row boundaries violation
            if ((rowIndex >= 0) && (rowIndex <= this.vertGrid.Count - 2) && (colIndex >= 0) && (colIndex <= this.horzGrid.Count - 2))
            {
                int gridCellIndex = this.GetGridCellIndex(rowIndex, colIndex);
                GridCell neighbourGridCell = (GridCell) this.gridCells[gridCellIndex];

                // get neigbour routing cells
                if (direction == RoutingDirection.Left || direction == RoutingDirection.Right)
                {
                    // Going left gives the last routing column of the neighbouring grid cell, and
                    // going right gives its first column.
                    colIndex = direction == RoutingDirection.Left ? neighbourGridCell.HorizontalGrid.Count - 2 : 0;

                    // Sub-grids of different grid cells do not line up, so every row of the
                    // neighbour that covers the range is collected.
                    int fromIndex = neighbourGridCell.GetRow(rangeFrom);
                    int toIndex = neighbourGridCell.GetRow(rangeTo);

                    for (rowIndex = fromIndex; rowIndex <= toIndex; rowIndex++)
                    {
                        int neighbourCellIndex2 = neighbourGridCell.GetRoutingCellIndex(rowIndex, colIndex);
                        RoutingCell neigbourCell = (RoutingCell) neighbourGridCell.RoutingCells[neighbourCellIndex2];

                        // A nearly zero-height cell could have a border equal to both range ends.
                        // Here only exact edge equality excludes a neighbour, instead of the
                        // tolerant border tests used below.
                        if (cell.Bottom - cell.Top < 0.00002) // simple small cells
                        {
                            if (!(neigbourCell.Bottom == rangeFrom || neigbourCell.Top == rangeTo))
                            {
                                neighbourCells.Add(neigbourCell);
                            }
                        }
                        else if (!neigbourCell.IsOnBottomBorder(rangeFrom) && !neigbourCell.IsOnTopBorder(rangeTo))
                        {
                            // touching the border doesn't qualify
                            neighbourCells.Add(neigbourCell);
                        }
                    }

                    return neighbourCells;
                }

                rowIndex = direction == RoutingDirection.Top ? neighbourGridCell.VerticalGrid.Count - 2 : 0;

                int fromCol = neighbourGridCell.GetColumn(rangeFrom);
                int toCol = neighbourGridCell.GetColumn(rangeTo);

                for (colIndex = fromCol; colIndex <= toCol; colIndex++)
                {
                    int neighbourCellIndex3 = neighbourGridCell.GetRoutingCellIndex(rowIndex, colIndex);
                    RoutingCell neigbourCell = (RoutingCell) neighbourGridCell.RoutingCells[neighbourCellIndex3];

                    if (cell.Right - cell.Left < 0.00002) // simple small cells
                    {
                        if (!(neigbourCell.Right == rangeFrom || neigbourCell.Left == rangeTo))
                        {
                            neighbourCells.Add(neigbourCell);
                        }
                    }
                    else if (!neigbourCell.IsOnRightBorder(rangeFrom) && !neigbourCell.IsOnLeftBorder(rangeTo))
                    {
                        // touching the border doesn't qualify
                        neighbourCells.Add(neigbourCell);
                    }
                }
            }

            return neighbourCells;
        }

        /// <summary>
        /// Finds routing cells to continue investigation from the given investigated cell, start and end cells.
        /// </summary>
        /// <param name="routingElement">Element to route.</param>
        /// <param name="startCell">Starting point cell for the route.</param>
        /// <param name="endCell">Ending point cell for the route.</param>
        /// <param name="routeStartPoint">Starting point for routing.</param>
        /// <param name="routeEndPoint">Ending point for routing.</param>
        /// <param name="prevCell">Cell that route went before it stepped into this cell.</param>
        /// <param name="investigatedCell">Cell that we are investigating now.</param>
        /// <returns>Returns routing cell suggested by this function.</returns>
        private ArrayList GetNextRoutingCells(Element routingElement, RoutingCell startCell, RoutingCell endCell, PointF routeStartPoint,
                                              PointF routeEndPoint, RoutingCell prevCell, RoutingCell investigatedCell)
        {
            // it might be counterintuitive to compare a cell with the point but
            // to give more visual options for going closer to the end we gave
            // the closest cell the better chance of getting chosen first
            if (routingElement == null)
            {
                throw new ArgumentNullException("routingElement");
            }

            if (startCell == null)
            {
                throw new ArgumentNullException("startCell");
            }

            if (endCell == null)
            {
                throw new ArgumentNullException("endCell");
            }

            if (investigatedCell == null)
            {
                throw new ArgumentNullException("investigatedCell");
            }

            if (investigatedCell == endCell)
            {
                throw new Exception("Investigated and end cell must represent two different routing cells for this method to execute.");
            }

            // A missing container defaults to top-to-bottom layout for the direction preferences.
            LayoutDirection elementLayoutDirection = this.Container == null ? LayoutDirection.TopToBottom :
                                                                              this.Container.LayoutDirection;
            // The cell centre is compared with the end point to rank the directions.
            PointF checkPoint = new PointF((investigatedCell.Left + investigatedCell.Right) / 2,
                                           (investigatedCell.Top + investigatedCell.Bottom) / 2);
            ArrayList directions = new ArrayList();
            PointF centerShift = new PointF(checkPoint.X - routeEndPoint.X, checkPoint.Y - routeEndPoint.Y);

            // Directions toward the end point come first, in the order favoured by the layout, and
            // the directions away from it come after. The main axis of the layout is tried first
            // when the end point is off both axes.
            if (centerShift.X < 0 && centerShift.Y < 0)
            {
                // the end point is below and to the right
                if (elementLayoutDirection == LayoutDirection.TopToBottom ||
                    elementLayoutDirection == LayoutDirection.BottomToTop)
                {
                    directions.Add(RoutingDirection.Bottom);
                    directions.Add(RoutingDirection.Right);
                }
                else
                {
                    directions.Add(RoutingDirection.Right);
                    directions.Add(RoutingDirection.Bottom);
                }

                directions.Add(RoutingDirection.Left);
                directions.Add(RoutingDirection.Top);
            }
            else if (centerShift.X < 0 && centerShift.Y > 0)
            {
                // the end point is above and to the right
                if (elementLayoutDirection == LayoutDirection.TopToBottom ||
                    elementLayoutDirection == LayoutDirection.BottomToTop)
                {
                    directions.Add(RoutingDirection.Top);
                    directions.Add(RoutingDirection.Right);
                }
                else
                {
                    directions.Add(RoutingDirection.Right);
                    directions.Add(RoutingDirection.Top);
                }

                directions.Add(RoutingDirection.Left);
                directions.Add(RoutingDirection.Bottom);
            }
            else if (centerShift.X < 0 && centerShift.Y == 0)
            {
                directions.Add(RoutingDirection.Right);
                directions.Add(RoutingDirection.Left);

                if (elementLayoutDirection == LayoutDirection.BottomToTop)
                {
                    directions.Add(RoutingDirection.Top);
                    directions.Add(RoutingDirection.Bottom);
                }
                else
                {
                    directions.Add(RoutingDirection.Bottom);
                    directions.Add(RoutingDirection.Top);
                }
            }
            else if (centerShift.X > 0 && centerShift.Y > 0)
            {
                // the end point is above and to the left
                if (elementLayoutDirection == LayoutDirection.TopToBottom ||
                    elementLayoutDirection == LayoutDirection.BottomToTop)
                {
                    directions.Add(RoutingDirection.Top);
                    directions.Add(RoutingDirection.Left);
                }
                else
                {
                    directions.Add(RoutingDirection.Left);
                    directions.Add(RoutingDirection.Top);
                }

                directions.Add(RoutingDirection.Right);
                directions.Add(RoutingDirection.Bottom);
            }
            else if (centerShift.X > 0 && centerShift.Y < 0)
            {
                // the end point is below and to the left
                if (elementLayoutDirection == LayoutDirection.TopToBottom ||
                    elementLayoutDirection == LayoutDirection.BottomToTop)
                {
                    directions.Add(RoutingDirection.Bottom);
                    directions.Add(RoutingDirection.Left);
                }
                else
                {
                    directions.Add(RoutingDirection.Left);
                    directions.Add(RoutingDirection.Bottom);
                }

                directions.Add(RoutingDirection.Right);
                directions.Add(RoutingDirection.Top);
            }
            else if (centerShift.X > 0 && centerShift.Y == 0)
            {
                directions.Add(RoutingDirection.Left);
                directions.Add(RoutingDirection.Right);

                if (elementLayoutDirection == LayoutDirection.BottomToTop)
                {
                    directions.Add(RoutingDirection.Top);
                    directions.Add(RoutingDirection.Bottom);
                }
                else
                {
                    directions.Add(RoutingDirection.Bottom);
                    directions.Add(RoutingDirection.Top);
                }
            }
            else if (centerShift.X == 0 && centerShift.Y > 0)
            {
                directions.Add(RoutingDirection.Top);
                directions.Add(RoutingDirection.Bottom);

                if (elementLayoutDirection == LayoutDirection.RightToLeft)
                {
                    directions.Add(RoutingDirection.Left);
                    directions.Add(RoutingDirection.Right);
                }
                else
                {
                    directions.Add(RoutingDirection.Right);
                    directions.Add(RoutingDirection.Left);
                }
            }
            else if (centerShift.X == 0 && centerShift.Y < 0)
            {
                directions.Add(RoutingDirection.Bottom);
                directions.Add(RoutingDirection.Top);

                if (elementLayoutDirection == LayoutDirection.RightToLeft)
                {
                    directions.Add(RoutingDirection.Left);
                    directions.Add(RoutingDirection.Right);
                }
                else
                {
                    directions.Add(RoutingDirection.Right);
                    directions.Add(RoutingDirection.Left);
                }
            }

            ArrayList result = new ArrayList();

            // look at point in the order specified in the directions
            foreach (RoutingDirection direction in directions)
            {
                ArrayList neighbours = this.GetNeighbourRoutingCells(investigatedCell, direction);

                if (neighbours.Count != 0)
                {
                    foreach (RoutingCell neighbourCell in neighbours)
                    {
                        // there is no need to use cell where we came from
                        if (neighbourCell != prevCell)
                        {
                            // cells of ignored elements and free cells are always accepted
                            if (!this.ignoredElements.Contains(neighbourCell.Element) &&
                                neighbourCell.RoutingConstraint != ConnectorRouting.RouteThrough)
                            {
                                // skip cells which must be routed around and ones which are going other way
                                if (neighbourCell.RoutingConstraint == ConnectorRouting.RouteAround)
                                {
                                    continue;
                                }

                                if (neighbourCell.RoutingConstraint == ConnectorRouting.RouteThroughOnlyVertically &&
                                    (direction == RoutingDirection.Left || direction == RoutingDirection.Right))
                                {
                                    continue;
                                }

                                if (neighbourCell.RoutingConstraint == ConnectorRouting.RouteThroughOnlyHorizontally &&
                                    (direction == RoutingDirection.Top || direction == RoutingDirection.Bottom))
                                {
                                    continue;
                                }
                            }

                            result.Add(neighbourCell);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets RoutingDirection opposite to given direction.
        /// </summary>
        /// <param name="routingDirection">RoutingDirection to convert to opposite direction.</param>
        /// <returns>RoutingDirection opposite to given direction.</returns>
        private RoutingDirection GetOppositeRoutingDirection(RoutingDirection routingDirection)
        {
            switch (routingDirection)
            {
                case RoutingDirection.Left:
                    return RoutingDirection.Right;
                case RoutingDirection.Top:
                    return RoutingDirection.Bottom;
                case RoutingDirection.Right:
                    return RoutingDirection.Left;
                case RoutingDirection.Bottom:
                    return RoutingDirection.Top;
                default:
                    throw new NotImplementedException(string.Format("Support for RoutingDirection.{0} is not implemented",
                                                                     routingDirection));
            }
        }

        /// <summary>
        /// Gets turn around RoutingDirection in the routing direction defined by startPoint and endPoint in given cell.
        /// </summary>
        /// <param name="direction">The direction of the route.</param>
        /// <param name="cell">Routing cell, in which to define turn around direction.</param>
        /// <param name="startPoint">Starting point to define direction.</param>
        /// <param name="endPoint">End point to define direction.</param>
        /// <returns>Turn around RoutingDirection in the routing direction defined by startPoint and endPoint in given cell.</returns>
        private RoutingDirection GetReversedRoutingDirection(RoutingDirection direction, RoutingCell cell, PointF startPoint, PointF endPoint)
        {
            switch (direction)
            {
                case RoutingDirection.Left:
                {
                    if (startPoint.Y != endPoint.Y)
                    {
                        if (startPoint.Y < endPoint.Y)
                        {
                            return RoutingDirection.Top;
                        }

                        return RoutingDirection.Bottom;
                    }

                    return RoutingDirection.Right;
                }
                case RoutingDirection.Top:
                {
                    if (startPoint.X != endPoint.X)
                    {
                        if (startPoint.X < endPoint.X)
                        {
                            return RoutingDirection.Left;
                        }

                        return RoutingDirection.Right;
                    }

                    return RoutingDirection.Bottom;
                }
                case RoutingDirection.Right:
                {
                    if (startPoint.Y != endPoint.Y)
                    {
                        if (startPoint.Y < endPoint.Y)
                        {
                            return RoutingDirection.Top;
                        }

                        return RoutingDirection.Bottom;
                    }

                    return RoutingDirection.Left;
                }
                case RoutingDirection.Bottom:
                {
                    if (startPoint.X != endPoint.X)
                    {
                        if (startPoint.X < endPoint.X)
                        {
                            return RoutingDirection.Left;
                        }

                        return RoutingDirection.Right;
                    }

                    return RoutingDirection.Top;
                }
                default:
                {
                    throw new NotImplementedException(string.Format("Support for RoutingDirection.{0} is not implemented",
                                                                     direction));
                }
            }
        }

        /// <summary>
        /// Gets route points.
        /// </summary>
        /// <param name="maxRoutingPointsCount">Maximum number of allowed turns.</param>
        /// <param name="routingElement">Element which is being routed around other elements.</param>
        /// <returns>Collection of route points.</returns>
        /// <exception cref="ArgumentNullException">The routingElement parameter cannot be a null reference.</exception>
        public Point2DCollection GetRoute(Element routingElement, MaxLimit maxRoutingPointsCount)
        {
            if (routingElement == null)
            {
                throw new ArgumentNullException("routingElement");
            }

            if (this.NeedUpdate)
            {
                this.Update(true);
            }

            // return simple route while there is no grid
            if (this.vertGrid.Count == 0 || this.horzGrid.Count == 0)
            {
                return GetRouteWithoutConstraints(routingElement);
            }

            // get default points (search doesn't work with points)
            PointF startPoint = this.GetElementStartPoint(routingElement);
            PointF endPoint = this.GetElementEndPoint(routingElement);

            // get element to which planned element connect and which it should go around
            Element gluedToStart = null;
            Element gluedToEnd = null;
            // Plug points belong to the proxy owner when there is one, so glue lookups use that
            // element instead of the routed one.
            Element proxyOwner = routingElement.ProxyOwner == null ? routingElement : routingElement.ProxyOwner;

            if (proxyOwner is IConnector)
            {
                PlugPoint plugPointStart = (proxyOwner as IConnector).GetPlugPoint(PlugPointType.Start);

                if (plugPointStart != null && plugPointStart.ConnectedTo != null && plugPointStart.ConnectedTo.Owner != null)
                {
                    Element ownerElementStart = plugPointStart.ConnectedTo.Owner;

                    // The routed shape may be glued to a nested child. The loop walks up the
                    // containers until it reaches an element that lives in this container or one
                    // that is already routed around.
                    while (ownerElementStart != null && ownerElementStart.Container != this.Container &&
                           !this.elementsToRouteAround.Contains(ownerElementStart))
                    {
                        ownerElementStart = ownerElementStart.Container as Element;
                    }

                    if (ownerElementStart != null)
                    {
                        gluedToStart = ownerElementStart;
                    }
                }

                PlugPoint plugPointEnd = (proxyOwner as IConnector).GetPlugPoint(PlugPointType.End);

                if (plugPointEnd != null && plugPointEnd.ConnectedTo != null && plugPointEnd.ConnectedTo.Owner != null)
                {
                    Element ownerElementEnd = plugPointEnd.ConnectedTo.Owner;

                    while (ownerElementEnd != null && ownerElementEnd.Container != this.Container &&
                           !this.elementsToRouteAround.Contains(ownerElementEnd))
                    {
                        ownerElementEnd = ownerElementEnd.Container as Element;
                    }

                    if (ownerElementEnd != null)
                    {
                        gluedToEnd = ownerElementEnd;
                    }
                }
            }

            // added because if the route was not defined yet, both gluedTo properties will be NULL, 
            // and the connected element will be escaped
            this.ignoredElements.Clear();
            this.PopulateIgnoredElements(this.Container, routingElement, gluedToStart, gluedToEnd);

            // make sure positions of start and end of routed element are inside of the window to route inside of
            RectangleF windowBounds = this.Bounds;

            // aply start which is located outside of the grid
            if (startPoint.X < windowBounds.Left || startPoint.X > windowBounds.Right || startPoint.Y < windowBounds.Top ||
                startPoint.Y > windowBounds.Bottom)
            {
                float offsetX1 = startPoint.X - windowBounds.Left;
                float offsetY1 = startPoint.Y - windowBounds.Top;
                float offsetX2 = windowBounds.Right - startPoint.X;
                float offsetY2 = windowBounds.Bottom - startPoint.Y;

                // If the start point lies left of the window it moves to the left edge, and if it
                // lies right it moves to the right edge. A point inside the horizontal range keeps
                // its X. For example, with a window from 0 to 100, X = -5 becomes 0 and X = 120
                // becomes 100.
                if (offsetX1 < 0 && offsetX2 > 0)
                {
                    startPoint.X = windowBounds.Left;
                }
                else if (offsetX1 > 0 && offsetX2 < 0)
                {
                    startPoint.X = windowBounds.Right;
                }

                if (offsetY1 < 0 && offsetY2 > 0)
                {
                    startPoint.Y = windowBounds.Top;
                }
                else if (offsetY1 > 0 && offsetY2 < 0)
                {
                    startPoint.Y = windowBounds.Bottom;
                }
            }

            // apply end point which is located outside of the grid
            if (endPoint.X < windowBounds.Left || endPoint.X > windowBounds.Right || endPoint.Y < windowBounds.Top ||
                endPoint.Y > windowBounds.Bottom)
            {
                float offsetX1 = endPoint.X - windowBounds.Left;
                float offsetY1 = endPoint.Y - windowBounds.Top;
                float offsetX2 = windowBounds.Right - endPoint.X;
                float offsetY2 = windowBounds.Bottom - endPoint.Y;

                // The end point is pulled onto the nearest window edge by the same rule as the
                // start point. GetRoutingCellFromPoint then always finds a cell.
                if (offsetX1 < 0 && offsetX2 > 0)
                {
                    endPoint.X = windowBounds.Left;
                }
                else if (offsetX1 > 0 && offsetX2 < 0)
                {
                    endPoint.X = windowBounds.Right;
                }

                if (offsetY1 < 0 && offsetY2 > 0)
                {
                    endPoint.Y = windowBounds.Top;
                }
                else if (offsetY1 > 0 && offsetY2 < 0)
                {
                    endPoint.Y = windowBounds.Bottom;
                }
            }

            // find routing cells where route starts and ends
            RoutingCell startCell = this.GetRoutingCellFromPoint(startPoint);
            RoutingCell endCell = this.GetRoutingCellFromPoint(endPoint);

            // When start and end fall in the same routing cell, the search is skipped entirely and
            // BuildRoute links the two points inside that one cell.
            if (startCell != endCell)
            {
                if (startCell.RoutingConstraint != ConnectorRouting.RouteThrough && startCell.Element != null &&
                    !this.IgnoredElements.Contains(startCell.Element))
                {
                    // The start point sits on a cell owned by a non-ignored obstacle. It is moved
                    // to that obstacle's edge, plus the spacing offset, so the search starts from
                    // free space.
                    startCell = this.FindClosestRoutingCellWithoutConstraint(startCell, startCell.Element,
                                                                             gluedToStart, ref startPoint);

                    // Ignored elements are collected again after the start point moves. The new
                    // start position may fall inside other elements that must not be routed
                    // around.
                    this.PopulateIgnoredElements(this.Container, routingElement, gluedToStart, gluedToEnd);
                }

                if (endCell.RoutingConstraint != ConnectorRouting.RouteThrough && endCell.Element != null &&
                    !this.IgnoredElements.Contains(endCell.Element))
                {
                    endCell = this.FindClosestRoutingCellWithoutConstraint(endCell, endCell.Element, gluedToEnd, ref endPoint);
                }

                // route around elements and find the shortest path
                this.openRoutingCells.Clear();
                this.pendingRoutingCells.Clear();
                this.closedRoutingCells.Clear();

                double minCost = double.MaxValue;

                // The start cell enters the open list with key 0, so it is always the first cell
                // taken out.
                this.openRoutingCells.Add(0d, startCell);
                // This is the inverse record (cell to key) that lets the search tell whether a
                // cell is still waiting in the open list.
                this.pendingRoutingCells.Add(startCell, 0d); // make the inverse record available at search time

                bool endFound = false;

                while (this.openRoutingCells.Count > 0)
                {
                    // Index 0 of the SortedList holds the lowest estimated total cost, so this is
                    // the best-first pick of the search.
                    RoutingCell routingCell = (RoutingCell) this.openRoutingCells.GetByIndex(0);
                    RoutingCell cellBeforeRoutingCell = routingCell.GetPreviousCell(startCell);

                    this.openRoutingCells.RemoveAt(0);
                    this.pendingRoutingCells.Remove(routingCell);
                    // A cell is marked as visited before its neighbours are expanded. It can still
                    // be reopened later if a cheaper path to it turns up.
                    this.closedRoutingCells.Add(routingCell, true);

                    // after finding end, break the loop
                    if (routingCell == endCell)
                    {
                        // The search stops when the end cell is taken out of the open list, not
                        // when it is first reached. That gives cheaper paths found in the meantime
                        // a chance to replace it.
                        endFound = true;
                        break;
                    }

                    MovementCost routingCellCurrentMovementCost = routingCell.GetDeterminedMovementCost(startCell);
                    ArrayList nextRoutingCells = this.GetNextRoutingCells(routingElement, startCell, endCell, startPoint,
                                                                          endPoint, cellBeforeRoutingCell, routingCell);

                    foreach (RoutingCell nextRoutingCell in nextRoutingCells)
                    {
                        // either start or current cell stays with previous data.
                        MovementCost movementCost = MovementCost.Empty;

                        if (routingCell == startCell)
                        {
                            movementCost = this.DetermineMovementCostFromStartPoint(startPoint, startCell, nextRoutingCell);
                        }
                        else
                        {
                            // The direction of the step into the current cell tells
                            // DetermineMovementCostToNeighbourCell which border the route entered
                            // through.
                            RoutingDirection direction = this.GetRoutingDirection(cellBeforeRoutingCell, routingCell);
                            movementCost = this.DetermineMovementCostToNeighbourCell(cellBeforeRoutingCell, routingCell,
                                                                                     nextRoutingCell, direction);
                        }

                        // Distances and turns add up separately along the path. Only
                        // RoutingEngine.GetMovementCostValue turns them into the single number
                        // used for ordering.
                        MovementCost sumMovementCost = new MovementCost(
                            new SizeF(routingCellCurrentMovementCost.Distance.Width + movementCost.Distance.Width,
                                      routingCellCurrentMovementCost.Distance.Height + movementCost.Distance.Height),
                            routingCellCurrentMovementCost.Turns + movementCost.Turns);
                        double sumMovementCostValue = RoutingEngine.GetMovementCostValue(sumMovementCost, startPoint, endPoint);

                        // check if we already visited this cell
                        bool needToUpdateData = false;

                        // A cell seen before is only updated when the new path is strictly
                        // cheaper. Equal costs keep the first path found.
                        if (this.closedRoutingCells.Contains(nextRoutingCell) || this.pendingRoutingCells.Contains(nextRoutingCell))
                        {
                            MovementCost storedNeighbourMovementCost = nextRoutingCell.GetDeterminedMovementCost(startCell);
                            double storedMovementCostValue = RoutingEngine.GetMovementCostValue(storedNeighbourMovementCost, startPoint,
                                                                                                endPoint);

                            if (sumMovementCostValue < storedMovementCostValue)
                            {
                                needToUpdateData = true;

                                // remove this neighbor cell from old position in another list
                                if (this.closedRoutingCells.Contains(nextRoutingCell))
                                {
                                    // The cell leaves the closed set so it can be expanded again
                                    // with the cheaper cost.
                                    this.closedRoutingCells.Remove(nextRoutingCell);
                                }

                                if (this.pendingRoutingCells.Contains(nextRoutingCell))
                                {
                                    double storedDistance = (double) this.pendingRoutingCells[nextRoutingCell];
                                    // openRoutingCells is keyed by estimated cost, not by cell, so
                                    // the cell's exact stored key must be looked up in
                                    // pendingRoutingCells before the entry can be removed. The two
                                    // collections must always be updated together.
                                    this.openRoutingCells.Remove(storedDistance);
                                    this.pendingRoutingCells.Remove(nextRoutingCell);
                                }

                                // prevent blocking by max move cost (remove what could be seen as a potential obstacle)
                                if (nextRoutingCell == endCell)
                                {
                                    // The end cell was reached earlier at a higher cost and that
                                    // cost capped minCost. The cap is reset so the cheaper route
                                    // is not rejected by the old bound.
                                    minCost = double.MaxValue;
                                }
                            }
                        }
                        else
                        {
                            // This is a first visit, so any path data left on the cell from an
                            // earlier search is cleared before new costs are written.
                            nextRoutingCell.ResetRoutingPathData();
                            needToUpdateData = true;
                        }

                        // replace the data if cell is new or discovered movement cost is less then stored one
                        if (needToUpdateData)
                        {
                            // The cost is stored for each start cell, so data from a search with a
                            // different start cell does not mix with this one.
                            nextRoutingCell.SetDeterminedMovementCost(startCell, sumMovementCost);

                            // select the best possible cost value for remaining distance
                            MovementCost remainingMovementCost = MovementCost.Empty;

                            if (nextRoutingCell == endCell)
                            {
                                // For the end cell, the remaining cost is measured from the actual
                                // end point, using the same rule as for leaving the start point.
                                remainingMovementCost = this.DetermineMovementCostFromStartPoint(endPoint, endCell, routingCell);
                            }
                            else
                            {
                                remainingMovementCost = this.GuessMovementCost(nextRoutingCell, endCell, endPoint,
                                                                               this.GetRoutingDirection(routingCell, nextRoutingCell));
                            }

                            // A candidate is dropped when its known turns plus its estimated
                            // remaining turns exceed the allowed number of routing points.
                            if (maxRoutingPointsCount >= new MaxLimit(sumMovementCost.Turns + remainingMovementCost.Turns))
                            {
                                double remainingMovementCostValue = RoutingEngine.GetMovementCostValue(remainingMovementCost, startPoint,
                                                                                                       endPoint);
                                double estimatedMinCost = sumMovementCostValue + remainingMovementCostValue;

                                // Candidates whose estimate is not below the best known cost to
                                // the end cell are never queued.
                                if (estimatedMinCost < minCost)
                                {
                                    // The back link is set only when the cell is queued.
                                    // ExtractRoutingPoints later follows these links from the end
                                    // cell back to the start cell.
                                    nextRoutingCell.SetPreviousCell(routingCell, startCell);

                                    // A SortedList throws on a duplicate key, so an equal estimate
                                    // is nudged up by a random amount below 0.001 until it is
                                    // unique. Ties are therefore broken at random, and the stored
                                    // key can be slightly above the real estimate.
                                    while (this.openRoutingCells.ContainsKey(estimatedMinCost))
                                    {
                                        // to avoid crash due to doubling of the key
                                        estimatedMinCost = estimatedMinCost + (RandomIncrement.NextDouble() / 1000);
                                    }

                                    this.openRoutingCells.Add(estimatedMinCost, nextRoutingCell);
                                    this.pendingRoutingCells.Add(nextRoutingCell, estimatedMinCost);

                                    // Only a cheaper arrival at the end cell tightens minCost,
                                    // which then prunes every later candidate with a higher
                                    // estimate.
                                    if (nextRoutingCell == endCell && minCost > estimatedMinCost)
                                    {
                                        minCost = estimatedMinCost;
                                    }
                                }
                            }
                        }
                    }

                    if (endFound)
                    {
                        break;
                    }
                }

                // if loop is broke without finding solution then something went really bad (no space to route, plus controlled by maxRoutingPointsCount)
                if (!endFound)
                {
                    // The open list ran out before the end cell was taken out. This can happen
                    // because every way is blocked or because the turn limit rejected all
                    // candidates. The caller gets null instead of a route.
                    return null;
                }
            }

            return this.BuildRoute(routingElement, startPoint, endPoint, startCell, endCell);
        }

        /// <summary>
        /// Collects elements from container which are going to participate in the obstacle route.
        /// </summary>
        /// <param name="container">Element container, where to extract elements.</param>
        private void GetRouteAroundElements(IElementContainer container)
        {
            if (container.Elements != null)
            {
                foreach (Element element in container.Elements)
                {
                    // skip all undesireable elemens
                    if (!element.Visible)
                    {
                        continue;
                    }

                    // A container marked this way is not an obstacle itself. Its children are
                    // collected instead, at any depth.
                    if (element is IElementContainer &&
                        element.Behavior.ConnectorRouting == ConnectorRouting.RouteAroundContainedElements)
                    {
                        this.GetRouteAroundElements(element as IElementContainer);
                        continue;
                    }

                    bool needRouteAroundVertically = RoutingEngine.NeedRouteAroundVertically(element);
                    bool needRouteAroundHorizontally = RoutingEngine.NeedRouteAroundHorizontally(element);

                    if (needRouteAroundVertically || needRouteAroundHorizontally)
                    {
                        // decide what will be route around behaviour for the element (depending on the route around combination)
                        ConnectorRouting elementRoutingDirection = ConnectorRouting.RouteThrough;

                        // An element blocked in both directions must be routed around. One blocked
                        // in only one direction may be crossed along the other axis.
                        if ((needRouteAroundVertically) && needRouteAroundHorizontally)
                        {
                            elementRoutingDirection = ConnectorRouting.RouteAround;
                        }
                        else if (needRouteAroundVertically)
                        {
                            elementRoutingDirection = ConnectorRouting.RouteThroughOnlyHorizontally;
                        }
                        else if (needRouteAroundHorizontally)
                        {
                            elementRoutingDirection = ConnectorRouting.RouteThroughOnlyVertically;
                        }

                        // Elements are stored in container order, and BuildGrid distributes them
                        // into cells in this same order.
                        this.elementsInZOrder.Add(element);
                        this.elementsToRouteAround[element] = elementRoutingDirection;
                    }
                }
            }
        }

        /// <summary>
        /// Returns simple route without any extra route around elements, in case when there is no routing cells in the grid.
        /// </summary>
        /// <param name="routingElement">Element, which is being routed.</param>
        /// <returns>Collection of route points.</returns>
        public Point2DCollection GetRouteWithoutConstraints(Element routingElement)
        {
            if (routingElement == null)
            {
                throw new ArgumentNullException("routingElement");
            }

            Point2DCollection route = new Point2DCollection();
            Point2D startPoint = routingElement.StartPoint;
            Point2D endPoint = routingElement.EndPoint;

            // only the elbow is added, the route ends come from the element itself
            if (startPoint.X != endPoint.X && startPoint.Y != endPoint.Y)
            {
                route.Add(new Point2D(startPoint.X, endPoint.Y));
            }

            return route;
        }

        /// <summary>
        /// Gets value indicating the passable distance for the given point direction.
        /// </summary>
        /// <param name="cell">Current routing cell.</param>
        /// <returns>Size indicating how much passable distance each direction has from given point.</returns>
        private SizeF GetRoutingAroundConstraintOffset(RoutingCell cell)
        {
            // the biggest value which is option between spacingBetweenElementAndConnector and grid cell parameters
            SizeF maxShift = this.MaxRoutingAroundConstraintOffset;
            SizeF currentShift = maxShift;

            // cell is too small to exploit with from spacing
            if (cell.Height / 2 < maxShift.Height)
            {
                currentShift.Height = cell.Height / 2;
            }

            if (cell.Width / 2 < maxShift.Width)
            {
                currentShift.Width = cell.Width / 2;
            }

            return currentShift;
        }

        /// <summary>
        /// Gets a routing cell from a given point.
        /// </summary>
        /// <param name="point">Point to check.</param>
        /// <returns>Routing cell RoutingCell from a given point.</returns>
        private RoutingCell GetRoutingCellFromPoint(PointF point)
        {
            if (this.vertGrid.Count == 0 || this.horzGrid.Count == 0)
            {
                return null;
            }

            return this.GetGridCellFromPoint(point).GetRoutingCellFromPoint(point);
        }

        /// <summary>
        /// Gets the grid direction between two grid cells.
        /// </summary>
        /// <param name="fromCell">From cell.</param>
        /// <param name="toCell">To cell.</param>
        /// <returns>Grid direction for connection of cells.</returns>
        private RoutingDirection GetRoutingDirection(RoutingCell fromCell, RoutingCell toCell)
        {
            if (fromCell == null)
            {
                throw new ArgumentNullException("fromCell");
            }

            if (toCell == null)
            {
                throw new ArgumentNullException("toCell");
            }

            if (toCell == fromCell)
            {
                throw new Exception("From and to cells must represent two different routing cells for this method to execute.");
            }

            // Vertical separation is checked first. Cells that overlap in neither axis therefore
            // count as above or below, and anything not above, below or to the right is treated as
            // to the left.
            if (fromCell.Bottom <= toCell.Top)
            {
                return RoutingDirection.Bottom;
            }

            if (fromCell.Top >= toCell.Bottom)
            {
                return RoutingDirection.Top;
            }

            if (fromCell.Right <= toCell.Left)
            {
                return RoutingDirection.Right;
            }

            return RoutingDirection.Left;
        }

        /// <summary>
        /// Gets the grid direction between two provided points.
        /// </summary>
        /// <param name="fromPoint">From point to go from.</param>
        /// <param name="toPoint">To point to route to.</param>
        /// <returns>Grid direction of routing between two provided points.</returns>
        private RoutingDirection GetRoutingDirection(PointF fromPoint, PointF toPoint)
        {
            // A pure vertical move is detected first. Any change in X, even with a change in Y, is
            // treated as horizontal.
            if (fromPoint.X == toPoint.X)
            {
                return fromPoint.Y < toPoint.Y ? RoutingDirection.Bottom : RoutingDirection.Top;
            }

            return fromPoint.X < toPoint.X ? RoutingDirection.Right : RoutingDirection.Left;
        }

        /// <summary>
        /// Calculates movement cost data from approximate start point assumption to the end point with given cell on the way.
        /// </summary>
        /// <param name="fromCell">Cell from which the routing goes.</param>
        /// <param name="endCell">Ending cell.</param>
        /// <param name="endPoint">Ending point within cell.</param>
        /// <param name="currentRoutingDirection">Direction from which the routing comes.</param>
        /// <returns>Estimated movement cost.</returns>
        private MovementCost GuessMovementCost(RoutingCell fromCell, RoutingCell endCell, PointF endPoint,
                                               RoutingDirection currentRoutingDirection)
        {
            if (fromCell == null)
            {
                throw new ArgumentNullException("fromCell");
            }

            if (endCell == null)
            {
                throw new ArgumentNullException("endCell");
            }

            if (endCell == fromCell)
            {
                throw new Exception("From and end cells must represent two different routing cells for this method to execute.");
            }

            // calculate first point with assumption that the link enters the cell at the border it came from
            PointF startPoint = PointF.Empty;

            // The estimate assumes the route entered through the border opposite its direction of
            // travel, at the middle of that border.
            switch (currentRoutingDirection)
            {
                case RoutingDirection.Left:
                    startPoint.X = fromCell.Right;
                    startPoint.Y = (fromCell.Top + fromCell.Bottom) / 2;
                    break;
                case RoutingDirection.Top:
                    startPoint.X = (fromCell.Left + fromCell.Right) / 2;
                    startPoint.Y = fromCell.Bottom;
                    break;
                case RoutingDirection.Right:
                    startPoint.X = fromCell.Left;
                    startPoint.Y = (fromCell.Top + fromCell.Bottom) / 2;
                    break;
                case RoutingDirection.Bottom:
                    startPoint.X = (fromCell.Left + fromCell.Right) / 2;
                    startPoint.Y = fromCell.Top;
                    break;
            }

            // calculate length
            SizeF effectiveDistance = new SizeF((startPoint.X > endPoint.X) ? startPoint.X - endPoint.X : endPoint.X - startPoint.X,
                                                (startPoint.Y > endPoint.Y) ? startPoint.Y - endPoint.Y : endPoint.Y - startPoint.Y);

            // calculate turns, directions are not worked out precisely for the estimate
            int turnsCount = 0;

            // The estimate counts at most one turn. It counts one when the target lies off the
            // current axis, or when the target is straight across the direction of travel. For
            // example, moving right toward a point directly above gives Width 0 and one turn.
            if (effectiveDistance.Height == 0)
            {
                if (currentRoutingDirection == RoutingDirection.Top || currentRoutingDirection == RoutingDirection.Bottom)
                {
                    turnsCount = turnsCount + 1;
                }
            }
            else if (effectiveDistance.Width == 0)
            {
                if (currentRoutingDirection == RoutingDirection.Left || currentRoutingDirection == RoutingDirection.Right)
                {
                    turnsCount = turnsCount + 1;
                }
            }
            else
            {
                turnsCount = turnsCount + 1;
            }

            return new MovementCost(effectiveDistance, turnsCount);
        }

        /// <summary>
        /// Checks if given cell has any neighbour with routing constraints.
        /// </summary>
        /// <param name="cell">Cell to check.</param>
        /// <param name="direction">Direction in which to check neighbour.</param>
        /// <returns>Decision where there is a neighbour with routing constraint.</returns>
        private bool HasNeighbourWithRoutingConstraint(RoutingCell cell, RoutingDirection direction)
        {
            foreach (RoutingCell neighbourCell in this.GetNeighbourRoutingCells(cell, direction))
            {
                if (neighbourCell.RoutingConstraint != ConnectorRouting.RouteThrough && !this.ignoredElements.Contains(neighbourCell.Element))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if given cell has any neighbour with routing constraints within provided value range.
        /// </summary>
        /// <param name="cell">Cell to check.</param>
        /// <param name="direction">Direction in which to check neighbour.</param>
        /// <param name="rangeFrom">Minimum desirable coordinate.</param>
        /// <param name="rangeTo">Maximum desirable coordinate.</param>
        /// <returns>Decision whether there is a neighbour with routing constraint.</returns>
        private bool HasNeighbourWithRoutingConstraint(RoutingCell cell, RoutingDirection direction, float rangeFrom, float rangeTo)
        {
            foreach (RoutingCell neighbourCell in this.GetNeighbourRoutingCells(cell, direction, rangeFrom, rangeTo))
            {
                if (neighbourCell.RoutingConstraint != ConnectorRouting.RouteThrough && !this.ignoredElements.Contains(neighbourCell.Element))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks out if given point is located on routing cell with routing constraint.
        /// </summary>
        /// <param name="point">Point to check out.</param>
        /// <returns>Returns true if given point is located on routing cell with routing constraint, otherwise returns false.</returns>
        private bool HasRoutingConstraint(PointF point)
        {
            // get the grid cell to which the given point belongs
            RoutingCell routingCell = this.GetRoutingCellFromPoint(point);

            if (routingCell != null)
            {
                // Points outside the grid window are treated as free.
                if (point.X < this.Bounds.Left || point.X > this.Bounds.Right || point.Y < this.Bounds.Top || point.Y > this.Bounds.Bottom)
                {
                    return false;
                }

                ArrayList cells = new ArrayList();

                cells.Add(routingCell);

                // four distinct cases might be fired: point is on vertical or horizontal border and on corners (both directions)
                bool leftBorder = routingCell.IsOnLeftBorder(point.X);
                bool rightBorder = routingCell.IsOnRightBorder(point.X);
                bool topBorder = routingCell.IsOnTopBorder(point.Y);
                bool bottomBorder = routingCell.IsOnBottomBorder(point.Y);

                // A point on a corner touches up to four cells: its own, the side and top/bottom
                // neighbours, and the diagonal cell. All of them are checked.
                if ((leftBorder || rightBorder) && (topBorder || bottomBorder))
                {
                    // point identifies the corner of cell
                    // consider peer call on the second border and fix point for next search
                    RoutingCell neighbourCell = this.GetNeighbourRoutingCell(routingCell,
                                                                             leftBorder ? RoutingDirection.Left : RoutingDirection.Right, point);

                    if (neighbourCell != null)
                    {
                        cells.Add(neighbourCell);
                    }

                    // look for cell diagonal cell
                    RoutingCell diagonalCell = this.GetNeighbourRoutingCell(routingCell,
                                                                            topBorder ? RoutingDirection.Top : RoutingDirection.Bottom, point);

                    if (diagonalCell != null)
                    {
                        cells.Add(diagonalCell);
                    }

                    // add the cell located diagonally through the first neighbour
                    if (neighbourCell != null)
                    {
                        RoutingCell diagonalCell2 = this.GetNeighbourRoutingCell(neighbourCell,
                                                                                 topBorder ? RoutingDirection.Top : RoutingDirection.Bottom,
                                                                                 point);

                        if (diagonalCell2 != null)
                        {
                            cells.Add(diagonalCell2);
                        }
                    }
                }
                else if (leftBorder || rightBorder)
                {
                    RoutingCell neighbourCell = this.GetNeighbourRoutingCell(routingCell,
                                                                             leftBorder ? RoutingDirection.Left : RoutingDirection.Right, point);

                    if (neighbourCell != null)
                    {
                        cells.Add(neighbourCell);
                    }
                }
                else if (topBorder || bottomBorder)
                {
                    RoutingCell neighbourCell = this.GetNeighbourRoutingCell(routingCell,
                                                                             topBorder ? RoutingDirection.Top : RoutingDirection.Bottom, point);

                    if (neighbourCell != null)
                    {
                        cells.Add(neighbourCell);
                    }
                }

                // check if cells have the constraint or not
                foreach (RoutingCell cell in cells)
                {
                    // A cell counts as blocking only if it is not pass-through and its element is
                    // not ignored.
                    if (cell.RoutingConstraint != ConnectorRouting.RouteThrough && !this.IgnoredElements.Contains(cell.Element))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Normalizes route points.
        /// </summary>
        /// <param name="routingElement">Element which is being routed.</param>
        /// <param name="routeStartPoint">Actual route staring point.</param>
        /// <param name="routeEndPoint">Actual route end point.</param>
        /// <param name="points">Suggested route points.</param>
        private void NormalizeRoutingPoints(Element routingElement, PointF routeStartPoint, PointF routeEndPoint, ArrayList points)
        {
            // Collinear points are removed once before the loop, so each step afterwards sees real
            // bends only.
            this.StreamlineRoutingPointsOnSameLine(routingElement, routeStartPoint, routeEndPoint, points);

            bool firstPass = true;
            bool stepsStreamlined = false;
            bool horseshoesStreamlined = false;
            bool lastElbowLengthAdjusted = false;
            bool elbowDistanceAdjusted = false;

            // The clean-up steps repeat until neither horseshoes nor elbow distances change. Each
            // step runs again only when an earlier step changed the points, because one change can
            // open a chance for another.
            do
            {
                if (firstPass || horseshoesStreamlined || lastElbowLengthAdjusted || elbowDistanceAdjusted)
                {
                    stepsStreamlined = this.StreamlineStepsInRoutingPoints(routingElement, routeStartPoint, routeEndPoint,
                                                                           points);
                }
                else
                {
                    stepsStreamlined = false;
                }

                if (firstPass || stepsStreamlined || lastElbowLengthAdjusted || elbowDistanceAdjusted)
                {
                    horseshoesStreamlined = this.StreamlineHorseshoesInRoutingPoints(routingElement, routeStartPoint,
                                                                                     routeEndPoint, points);
                }
                else
                {
                    horseshoesStreamlined = false;
                }

                // make sure we keep minimum defined distance between route and element
                if (firstPass || stepsStreamlined || horseshoesStreamlined)
                {
                    lastElbowLengthAdjusted = this.AdjustLastElbowLength(routingElement, routeStartPoint, routeEndPoint, points);
                }
                else
                {
                    lastElbowLengthAdjusted = false;
                }

                if (firstPass || stepsStreamlined || horseshoesStreamlined || lastElbowLengthAdjusted)
                {
                    elbowDistanceAdjusted = this.AdjustElbowDistanceFromConstraints(routingElement, routeStartPoint, routeEndPoint, points);
                }
                else
                {
                    elbowDistanceAdjusted = false;
                }

                // Steps and last-elbow changes alone do not repeat the loop. They only trigger the
                // later steps in the same pass.
                firstPass = false;
            } while (horseshoesStreamlined || elbowDistanceAdjusted);
        }

        /// <summary>
        /// Populates the ignored elements based on the given container, routing element and the elements to which the routing element is to be glued to.
        /// </summary>
        /// <param name="container">Container for routing element (root container for the pass, updated at each nested call if need).</param>
        /// <param name="routingElement">Element which is being routed.</param>
        /// <param name="gluedToStart">The routing element which is routed to the starting point.</param>
        /// <param name="gluedToEnd">The routing element which is routed to the ending point.</param>
        private void PopulateIgnoredElements(IElementContainer container, Element routingElement, Element gluedToStart, Element gluedToEnd)
        {
            // The routed element itself is ignored, or it would block its own route.
            if (this.RoutingEngine.NeedRouteAroundHorizontally(routingElement) || this.RoutingEngine.NeedRouteAroundVertically(routingElement))
            {
                this.ignoredElements.Add(routingElement);
            }

            Point2D startPoint = routingElement.StartPoint;
            Point2D endPoint = routingElement.EndPoint;
            Point2D routingElementStartPoint = CoordinateConverter.ContainerToPage(routingElement, startPoint);
            Point2D routingElementEndPoint = CoordinateConverter.ContainerToPage(routingElement, endPoint);

            if (routingElement.Container != container)
            {
                startPoint = CoordinateConverter.ContainerToWorld(routingElement, startPoint);

                startPoint = container.WorldToContainer(startPoint);

                endPoint = CoordinateConverter.ContainerToWorld(routingElement, endPoint);

                endPoint = container.WorldToContainer(endPoint);
            }

            // A hit-testing grid, when present, limits the check to elements at the two ends.
            // Without it every child element is scanned.
            HitTestingGrid hitTestingGrid = container is Page ? (container as Page).HitTestingGrid :
                                                                container is ElementContainer ? (container as ElementContainer).HitTestingGrid :
                                                                                                null;

            if (hitTestingGrid != null)
            {
                SimpleElementCollection elementsStart = hitTestingGrid.GetElementsForHitTesting(routingElementStartPoint);
                SimpleElementCollection elementsEnd = hitTestingGrid.GetElementsForHitTesting(routingElementEndPoint);

                // first consider start points of element
                foreach (Element element in elementsStart)
                {
                    if (element is IElementContainer && element.Behavior.ConnectorRouting == ConnectorRouting.RouteAroundContainedElements)
                    {
                        this.PopulateIgnoredElements(element as IElementContainer, routingElement, gluedToStart, gluedToEnd);
                    }
                    else
                    {
                        // A shape that holds a route end inside it is ignored, unless the end sits
                        // on its outline. Glued shapes and the element itself are skipped here.
                        if (element != gluedToStart && element != gluedToEnd && element != routingElement &&
                            element.Behavior.ConnectorRouting == ConnectorRouting.RouteAround)
                        {
                            // element which contains the route end must not be routed around
                            Rectangle2D elementBounds = element.GetFrameRectangleBounds();

                            if (elementBounds.Contains(startPoint) &&
                                !elementBounds.ContainsOnOutline(startPoint, element.GetOutlineWeight()) &&
                                !this.ignoredElements.Contains(element))
                            {
                                this.ignoredElements.Add(element);
                            }
                        }
                    }
                }

                // then again for end points of element
                foreach (Element element in elementsEnd)
                {
                    if (element is IElementContainer && element.Behavior.ConnectorRouting == ConnectorRouting.RouteAroundContainedElements)
                    {
                        this.PopulateIgnoredElements(element as IElementContainer, routingElement, gluedToStart, gluedToEnd);
                    }
                    else
                    {
                        if (element != gluedToStart && element != gluedToEnd && element != routingElement &&
                            element.Behavior.ConnectorRouting == ConnectorRouting.RouteAround)
                        {
                            // element which contains the route end must not be routed around
                            Rectangle2D elementBounds = element.GetFrameRectangleBounds();

                            if (elementBounds.Contains(endPoint) && !elementBounds.ContainsOnOutline(endPoint, element.GetOutlineWeight()) &&
                                !this.ignoredElements.Contains(element))
                            {
                                this.ignoredElements.Add(element);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (Element element in container.Elements)
                {
                    if (element is IElementContainer && element.Behavior.ConnectorRouting == ConnectorRouting.RouteAroundContainedElements)
                    {
                        this.PopulateIgnoredElements(element as IElementContainer, routingElement, gluedToStart, gluedToEnd);
                    }
                    else
                    {
                        if (element != gluedToStart && element != gluedToEnd && element != routingElement &&
                            element.Behavior.ConnectorRouting == ConnectorRouting.RouteAround)
                        {
                            Rectangle2D elementBounds = element.GetFrameRectangleBounds();

                            if (elementBounds.Contains(startPoint) &&
                                !elementBounds.ContainsOnOutline(startPoint, element.GetOutlineWeight()) &&
                                !this.ignoredElements.Contains(element))
                            {
                                this.ignoredElements.Add(element);
                            }

                            // route startPoint or endPoint might be inside the element
                            // in any case we should not go around either end
                            if (elementBounds.Contains(endPoint) && !elementBounds.ContainsOnOutline(endPoint, element.GetOutlineWeight()) &&
                                !this.ignoredElements.Contains(element))
                            {
                                this.ignoredElements.Add(element);
                            }
                        }
                    }
                }
            }
        }

        // finds horse shoes in routing points and makes them start and end connected to each other

        /// <summary>
        /// Streamlines the horseshoes in routing points and makes them start and connect to each other.
        /// </summary>
        /// <param name="routingElement">The element that is being routed.</param>
        /// <param name="routeStartPoint">The starting point of the route for the given element.</param>
        /// <param name="routeEndPoint">The ending point of the route for the given element.</param>
        /// <param name="points">The collection of points with routes and where the streamlined points of route will be updated.</param>
        /// <returns>Returns the value indicates whether the route was simplified.</returns>
        private bool StreamlineHorseshoesInRoutingPoints(Element routingElement, PointF routeStartPoint, PointF routeEndPoint,
                                                         ArrayList points)
        {
            // The count is kept so the method can report success only when points were removed. A
            // move that keeps the count returns false.
            int pointsCount = points.Count;
            bool decreased;

            do
            {
                int index = 0;

                decreased = false;

                // Each pattern needs two inner points, while the first and fourth points may be
                // the route ends.
                while (points.Count - index > 1)
                {
                    bool found = false;
                    PointF firstPoint = index == 0 ? routeStartPoint : (PointF) points[index - 1];
                    PointF secondPoint = (PointF) points[index];
                    PointF thirdPoint = (PointF) points[index + 1];
                    PointF fourthPoint = index == points.Count - 2 ? routeEndPoint : (PointF) points[index + 2];

                    // horizontal connection - (1) vertical connection (2) horizontal
                    if (secondPoint.Y != thirdPoint.Y && firstPoint.X < secondPoint.X && thirdPoint.X > fourthPoint.X ||
                        firstPoint.X > secondPoint.X && thirdPoint.X < fourthPoint.X)
                    {
                        // vertical elbow is closer to the second point and should meet it
                        if (Math.Abs(secondPoint.X - firstPoint.X) < Math.Abs(thirdPoint.X - fourthPoint.X))
                        {
                            // second point will not go nowhere but stay for a line between new status of fixed start and end elbows
                            PointF newSecondPoint = new PointF(firstPoint.X, thirdPoint.Y);
                            bool canMove = this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, firstPoint, newSecondPoint);

                            if (canMove)
                            {
                                found = true;
                                points[index] = newSecondPoint;
                                points.RemoveAt(index + 1);

                                // fourth point is no longer necessary because third one will meet first one
                                // make sure that removing extra point will not distort straight vertical line
                                if (index == 1)
                                {
                                    // If the moved point now lines up with the point two back, the
                                    // one between is collinear and is removed.
                                    if (newSecondPoint.X == ((PointF) routeStartPoint).X)
                                    {
                                        points.RemoveAt(index - 1);
                                    }
                                }
                                else if (index > 1)
                                {
                                    if (newSecondPoint.X == ((PointF) points[index - 2]).X)
                                    {
                                        points.RemoveAt(index - 1);
                                    }
                                }
                            }
                        }

                        // try against normal range
                        if (!found)
                        {
                            // horizontal elbow is closer to the fourth point and should meet it
                            if (Math.Abs(secondPoint.X - firstPoint.X) > Math.Abs(thirdPoint.X - fourthPoint.X))
                            {
                                // second point will not go nowhere but stay for a line between new status of fixed start and end elbows
                                PointF newSecondPoint = new PointF(fourthPoint.X, secondPoint.Y);
                                bool canMove = this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, fourthPoint,
                                                                     newSecondPoint);

                                if (canMove)
                                {
                                    found = true;
                                    points[index] = newSecondPoint;
                                    points.RemoveAt(index + 1);

                                    // third point is no longer necessary because fourth one will meet second one
                                    // make sure that removing extra point will not distort straight vertical line
                                    if (index != points.Count - 1)
                                    {
                                        PointF fifthPoint = index == points.Count - 2 ? routeEndPoint : (PointF) points[index + 2];

                                        if (newSecondPoint.X == fifthPoint.X)
                                        {
                                            points.RemoveAt(index + 1);
                                        }
                                    }
                                }
                            }
                        }

                        // do we have momentum with basic offset - the same offset for miss match second and third points - 
                        // also eliminate the point where vertical shift is occured
                        if (!found && Math.Abs(secondPoint.X - firstPoint.X) == Math.Abs(thirdPoint.X - fourthPoint.X))
                        {
                            bool canMove = this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, firstPoint, fourthPoint);

                            if (canMove)
                            {
                                found = true;
                                points.RemoveAt(index);
                                points.RemoveAt(index);

                                if (index < points.Count)
                                {
                                    points.RemoveAt(index);
                                }

                                if (index > 0)
                                {
                                    points.RemoveAt(index - 1);
                                }
                            }
                        }
                    }
                    // vertical connection - (1) horizontal connection (2) vertical
                    else if (secondPoint.X != thirdPoint.X && firstPoint.Y < secondPoint.Y && thirdPoint.Y > fourthPoint.Y ||
                             firstPoint.Y > secondPoint.Y && thirdPoint.Y < fourthPoint.Y)
                    {
                        // horizontal elbow is closer to the second point and should meet it
                        if (Math.Abs(secondPoint.Y - firstPoint.Y) < Math.Abs(thirdPoint.Y - fourthPoint.Y))
                        {
                            PointF newSecondPoint = new PointF(thirdPoint.X, firstPoint.Y);
                            bool canMove = this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, firstPoint, newSecondPoint);

                            if (canMove)
                            {
                                found = true;
                                points[index] = newSecondPoint;
                                points.RemoveAt(index + 1);

                                // fourth point is no longer necessary because fourth one will meet first one
                                // make sure that removing extra point will not distort straight vertical line
                                if (index == 1)
                                {
                                    if (newSecondPoint.Y == ((PointF) routeStartPoint).Y)
                                    {
                                        points.RemoveAt(index - 1);
                                    }
                                }
                                else if (index > 1)
                                {
                                    if (newSecondPoint.Y == ((PointF) points[index - 2]).Y)
                                    {
                                        points.RemoveAt(index - 1);
                                    }
                                }
                            }
                        }

                        // try against normal range
                        if (!found)
                        {
                            // horizontal elbow is closer to the fourth point and should meet it
                            if (Math.Abs(secondPoint.Y - firstPoint.Y) > Math.Abs(thirdPoint.Y - fourthPoint.Y))
                            {
                                // second point will not go nowhere but stay for a line between new status of fixed start and end elbows
                                PointF newSecondPoint = new PointF(secondPoint.X, fourthPoint.Y);
                                bool canMove = this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, fourthPoint,
                                                                     newSecondPoint);

                                if (canMove)
                                {
                                    found = true;
                                    points[index] = newSecondPoint;
                                    points.RemoveAt(index + 1);

                                    // third point is no longer necessary because fourth one will meet second one
                                    // make sure that removing extra point will not distort straight vertical line
                                    if (index != points.Count - 1)
                                    {
                                        PointF fifthPoint = index == points.Count - 2 ? routeEndPoint : (PointF) points[index + 2];

                                        if (newSecondPoint.Y == fifthPoint.Y)
                                        {
                                            points.RemoveAt(index + 1);
                                        }
                                    }
                                }
                            }
                        }

                        // do we have momentum with basic offset - the same offset for miss match second and third points - 
                        // also eliminate the point where vertical shift is occured
                        if (!found && Math.Abs(secondPoint.Y - firstPoint.Y) == Math.Abs(thirdPoint.Y - fourthPoint.Y))
                        {
                            bool canMove = this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, firstPoint, fourthPoint);

                            if (canMove)
                            {
                                found = true;
                                points.RemoveAt(index);
                                points.RemoveAt(index);

                                if (index < points.Count)
                                {
                                    points.RemoveAt(index);
                                }

                                if (index > 0)
                                {
                                    points.RemoveAt(index - 1);
                                }
                            }
                        }
                    }

                    // The index stays put after a change, so the new neighbourhood of the same
                    // position is checked again.
                    if (!found)
                    {
                        index++;
                    }
                    else
                    {
                        decreased = true;
                    }
                }
            } while (decreased);

            return pointsCount > points.Count;
        }

        /// <summary>
        /// Streamlines the routing points that are on the same line.
        /// </summary>
        /// <param name="routingElement">The element that is being routed.</param>
        /// <param name="routeStartPoint">The starting point of the route for the given element.</param>
        /// <param name="routeEndPoint">The ending point of the route for the given element.</param>
        /// <param name="points">The collection of points with routes and where the streamlined points of route will be updated.</param>
        /// <returns>Returns the value indicates whether any point was removed.</returns>
        private bool StreamlineRoutingPointsOnSameLine(Element routingElement, PointF routeStartPoint, PointF routeEndPoint,
                                                       ArrayList points)
        {
            bool decresed = false;
            int index = 0;

            while (points.Count > 0)
            {
                PointF firstPoint = index == 0 ? routeStartPoint : (PointF) points[index - 1];
                PointF secondPoint = (PointF) points[index];
                PointF thirdPoint = index == points.Count - 1 ? routeEndPoint : (PointF) points[index + 1];

                // The middle point is removed when all three points share X or all three share Y.
                // For example, (0,0), (0,5), (0,9) keeps only the two ends.
                if (firstPoint.X == secondPoint.X && firstPoint.X == thirdPoint.X || firstPoint.Y == secondPoint.Y && firstPoint.Y == thirdPoint.Y)
                {
                    // middle point is useless and should go
                    points.RemoveAt(index);
                    decresed = true;
                }
                else
                {
                    index++;
                }

                // The route end point is used as the last neighbour, so the loop ends once every
                // inner point has been checked.
                if (index >= points.Count)
                {
                    return decresed;
                }
            }

            return decresed;
        }

        // Traverse sequence of routing points and shift steps until they are moved away from the element with 
        // MaxRoutingAroundConstraintOffset. Loop is used to push up points far ahead along big lines

        /// <summary>
        /// Traverses sequence of routing points and shift step they are moved away from the element with MaxRoutingAroundConstraintOffset.
        /// </summary>
        /// <param name="routingElement">The element that is being routed.</param>
        /// <param name="routeStartPoint">The starting point of the route for the given element.</param>
        /// <param name="routeEndPoint">The ending point of the route for the given element.</param>
        /// <param name="points">The collection of points with routes and where the streamlined points of route will be updated.</param>
        /// <returns>Returns the value indicates whether the route was simplified.</returns>
        private bool StreamlineStepsInRoutingPoints(Element routingElement, PointF routeStartPoint, PointF routeEndPoint,
                                                    ArrayList points)
        {
            int pointsCount = points.Count;
            bool decreased;

            do
            {
                int index = 0;

                decreased = false;

                while (points.Count - index > 1)
                {
                    bool found = false;
                    PointF firstPoint = index == 0 ? routeStartPoint : (PointF) points[index - 1];
                    PointF secondPoint = (PointF) points[index];
                    PointF thirdPoint = (PointF) points[index + 1];
                    PointF fourthPoint = index == points.Count - 2 ? routeEndPoint : (PointF) points[index + 2];

                    // horizontal connection - (1) vertical connection (2) horizontal
                    if (secondPoint.Y != thirdPoint.Y && firstPoint.X < secondPoint.X && thirdPoint.X < fourthPoint.X ||
                        firstPoint.X > secondPoint.X && thirdPoint.X > fourthPoint.X)
                    {
                        // second point should keep away and not conflict with beginning element
                        bool canMoveFromStart = index == 0;

                        if (!canMoveFromStart)
                        {
                            PointF beforeFirstPoint = index == 1 ? routeStartPoint : (PointF) points[index - 2];

                            canMoveFromStart = secondPoint.Y < thirdPoint.Y && firstPoint.Y >= beforeFirstPoint.Y ||
                                               secondPoint.Y > thirdPoint.Y && firstPoint.Y <= beforeFirstPoint.Y;
                        }

                        if (canMoveFromStart)
                        {
                            PointF newSecondPoint = new PointF(firstPoint.X, thirdPoint.Y);

                            // Both new legs must be free of constraints before the points are
                            // changed.
                            if (this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, firstPoint, newSecondPoint) &&
                                this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, newSecondPoint, thirdPoint))
                            {
                                found = true;
                                points[index] = newSecondPoint;
                                points.RemoveAt(index + 1);

                                // third point is no longer necessary because third one will meet first one
                                // make sure that removing extra point will not distort straight vertical line
                                if (index == 1)
                                {
                                    // extra most left first point
                                    if (newSecondPoint.X == ((PointF) routeStartPoint).X)
                                    {
                                        points.RemoveAt(index - 1);
                                    }
                                }
                                else if (index > 1)
                                {
                                    if (newSecondPoint.X == ((PointF) points[index - 2]).X)
                                    {
                                        points.RemoveAt(index - 1);
                                    }
                                }
                            }
                        }

                        // try against normal range
                        if (!found)
                        {
                            // second point should keep away and not conflict with ending element
                            bool canMoveFromEnd = index == points.Count - 2;

                            // Sliding toward the end is allowed at the last bend, or when the
                            // segment after continues the same way.
                            if (!canMoveFromEnd)
                            {
                                PointF afterFourthPoint = index == points.Count - 3 ? routeEndPoint : (PointF) points[index + 3];

                                canMoveFromEnd = secondPoint.Y < thirdPoint.Y && fourthPoint.Y <= afterFourthPoint.Y ||
                                                 secondPoint.Y > thirdPoint.Y && fourthPoint.Y >= afterFourthPoint.Y;
                            }

                            if (canMoveFromEnd)
                            {
                                // horizontal elbow (second and third points) will not go nowhere but stay for a line between new status of fixed start and end elbows
                                PointF newSecondPoint = new PointF(fourthPoint.X, secondPoint.Y);

                                if (this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, fourthPoint, newSecondPoint) &&
                                    this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, newSecondPoint, secondPoint))
                                {
                                    found = true;
                                    points[index] = newSecondPoint;
                                    points.RemoveAt(index + 1);

                                    // third point is no longer necessary because fourth one will meet second one
                                    // make sure that removing extra point will not distort straight vertical line
                                    if (index != points.Count - 1)
                                    {
                                        PointF fifthPoint = index == points.Count - 2 ? routeEndPoint : (PointF) points[index + 2];

                                        if (newSecondPoint.X == fifthPoint.X)
                                        {
                                            points.RemoveAt(index + 1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // vertical connection - (1) horizontal connection (2) vertical
                    else if (secondPoint.X != thirdPoint.X && firstPoint.Y < secondPoint.Y && thirdPoint.Y < fourthPoint.Y ||
                             firstPoint.Y > secondPoint.Y && thirdPoint.Y > fourthPoint.Y)
                    {
                        // second point should keep away and not conflict with beginning element
                        bool canMoveFromStart = index == 0;

                        if (!canMoveFromStart)
                        {
                            PointF beforeFirstPoint = index == 1 ? routeStartPoint : (PointF) points[index - 2];

                            canMoveFromStart = secondPoint.X < thirdPoint.X && firstPoint.X >= beforeFirstPoint.X ||
                                               secondPoint.X > thirdPoint.X && firstPoint.X <= beforeFirstPoint.X;
                        }

                        if (canMoveFromStart)
                        {
                            PointF newSecondPoint = new PointF(thirdPoint.X, firstPoint.Y);

                            if (this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, firstPoint, newSecondPoint) &&
                                this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, newSecondPoint, thirdPoint))
                            {
                                found = true;
                                points[index] = newSecondPoint;
                                points.RemoveAt(index + 1);

                                // third point is no longer necessary because fourth one will meet first one
                                // make sure that removing extra point will not distort straight vertical line
                                if (index == 1)
                                {
                                    if (newSecondPoint.Y == ((PointF) routeStartPoint).Y)
                                    {
                                        points.RemoveAt(index - 1);
                                    }
                                }
                                else if (index > 1)
                                {
                                    if (newSecondPoint.Y == ((PointF) points[index - 2]).Y)
                                    {
                                        points.RemoveAt(index - 1);
                                    }
                                }
                            }
                        }

                        // try against normal range
                        if (!found)
                        {
                            // second point should keep away and not conflict with ending element
                            bool canMoveFromEnd = index == points.Count - 2;

                            if (!canMoveFromEnd)
                            {
                                PointF afterFourthPoint = index == points.Count - 3 ? routeEndPoint : (PointF) points[index + 3];

                                canMoveFromEnd = secondPoint.X < thirdPoint.X && fourthPoint.X <= afterFourthPoint.X ||
                                                 secondPoint.X > thirdPoint.X && fourthPoint.X >= afterFourthPoint.X;
                            }

                            if (canMoveFromEnd)
                            {
                                // vertical elbow (second and third points) will not go nowhere but stay for a line between new status of fixed start and end elbows
                                PointF newSecondPoint = new PointF(secondPoint.X, fourthPoint.Y);

                                if (this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, fourthPoint, newSecondPoint) &&
                                    this.CanRouteDirectly(routingElement, routeStartPoint, routeEndPoint, newSecondPoint, secondPoint))
                                {
                                    found = true;
                                    points[index] = newSecondPoint;
                                    points.RemoveAt(index + 1);

                                    // third point is no longer necessary because fourth one will meet second one
                                    // make sure that removing extra point will not distort straight vertical line
                                    if (index != points.Count - 1)
                                    {
                                        PointF fifthPoint = index == points.Count - 2 ? routeEndPoint : (PointF) points[index + 2];

                                        if (newSecondPoint.Y == fifthPoint.Y)
                                        {
                                            points.RemoveAt(index + 1);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (!found)
                    {
                        index++;
                    }
                    else
                    {
                        decreased = true;
                    }
                }
            } while (decreased);

            // True only when points were removed.
            return pointsCount > points.Count;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Update (rebuilds) routing grid to reflect changes in routed elements. 
        /// </summary>
        /// <param name="updateImmediately">
        /// Specifies whether grid should be rebuild immediately or delayed until first routing attempt. 
        /// </param>
        /// <remarks>
        /// Subsequent calls with updateImmediately=false just schedule update for a later point in time.
        /// </remarks>
        public void Update(bool updateImmediately)
        {
            // Setting the flag without an immediate rebuild delays the work until GetRoute or a
            // grid property is next read.
            this.needUpdate = true;

            if (updateImmediately)
            {
                this.BuildGrid();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the bounds of the area covered by the routing grid.
        /// </summary>
        /// <value>
        /// RectangleF which holds the bounds of all elements to route around, inflated by the routing offset.
        /// </value>
        public RectangleF Bounds
        {
            get
            {
                return this.bounds;
            }
        }

        /// <summary>
        /// Gets the element container.
        /// </summary>
        /// <value>
        /// IElementContainer which is ElementContainer. Gets an element container from routing engine.
        /// </value>
        public IElementContainer Container
        {
            get
            {
                return this.RoutingEngine.Container;
            }
        }

        /// <summary>
        /// Gets the grid cells as ArrayList.
        /// </summary>
        /// <value>
        /// ArrayList of the grid cells.
        /// </value>
        private ArrayList GridCells
        {
            get
            {
                if (this.NeedUpdate)
                {
                    this.Update(true);
                }

                return this.gridCells;
            }
        }

        /// <summary>
        /// Gets the left coordinates of each grid cell in the route (horizontal grid list).
        /// </summary>
        /// <value>
        /// SortedList of left coordinates of grid cells in the route, also used for locating the horizontal positions of cells. Horizontal sorted grid list.
        /// </value>
        internal SortedList HorizontalGrid
        {
            get
            {
                if (this.NeedUpdate)
                {
                    this.Update(true);
                }

                return this.horzGrid;
            }
        }

        /// <summary>
        /// Gets the elements that are ignored for routing.
        /// </summary>
        /// <value>
        /// SimpleElementCollection of elements that do not need routing.
        /// </value>
        internal SimpleElementCollection IgnoredElements
        {
            get
            {
                return this.ignoredElements;
            }
        }

        /// <summary>
        /// Gets the max distance between the element and the added elbow.
        /// </summary>
        /// <value>
        /// SizeF which is a maximum avoidance spacing.
        /// </value>
        internal SizeF MaxRoutingAroundConstraintOffset
        {
            get
            {
                // The spacing is read from the container each time, so changes show up without
                // rebuilding the grid.
                return this.Container.Spacing.BetweenElementAndConnector.ToSizeF(this.UnitType);
            }
        }

        /// <summary>
        /// Gets the value indicating whether routing grid needs to be updated.
        /// </summary>
        /// <value>
        /// Returns the true value if routing grid needs to be updated, otherwise false value is returned.
        /// </value>
        internal bool NeedUpdate
        {
            get
            {
                return this.needUpdate;
            }
        }

        /// <summary>
        /// Gets the routing engine.
        /// </summary>
        /// <value>
        /// RoutingEngineBase, which is a routing engine.
        /// </value>
        public RoutingEngineBase RoutingEngine
        {
            get
            {
                return this.engine;
            }
        }

        /// <summary>
        /// Gets the value of unit type.
        /// </summary>
        /// <value>
        /// MeasurementUnitType which is a unit type for grid cells, defined by the engine.
        /// </value>
        public MeasurementUnitType UnitType
        {
            get
            {
                return this.unitType;
            }
        }

        /// <summary>
        /// Gets the values of top coordinates of each grid cell in the route and distance between top and bottom cell borders (vertical grid list).
        /// </summary>
        /// <value>
        /// SortedList of top coordinates of grid cells in the route, also used for locating the vertical positions of cells. Vertical sorted grid list.
        /// </value>
        internal SortedList VerticalGrid
        {
            get
            {
                if (this.NeedUpdate)
                {
                    this.Update(true);
                }

                return this.vertGrid;
            }
        }

        #endregion

        #region Fields

        private RectangleF bounds;
        private Hashtable closedRoutingCells;			    // Cells from which traveling is already done in their four directions
        private Hashtable elementsBounds;

        // elements which should be routed around, in z-order
        private SimpleElementCollection elementsInZOrder;

        private Hashtable elementsToRouteAround;		        // elements to route around paired with their permitted directions

        private RoutingEngineBase engine;                           // engine to which belong this grid (need to check for obstacles)

        private ArrayList gridCells;					    // Collection of all grid cells

        private SortedList horzGrid;				        // Defines horizontal coordinates of cells

        private SimpleElementCollection ignoredElements;	        // elements which connection shouldn't route around

        private bool needUpdate;						    // Specifies whether grid should be rebuilt before next routing attempt

        private SortedList openRoutingCells;			        // cells where further travel is necessary (priority is governed by key value)
        private Hashtable pendingRoutingCells;			        // reverse indexing of openRoutingCells: keeps route cells awaiting traveling
        /// <summary>
        /// The random source is static and shared by all grids, and is used only to break ties
        /// between equal keys.
        /// </summary>
        private static Random RandomIncrement = new Random(); // Modifies movement cost estimate for routing cell to avoid duplicate keys
        private MeasurementUnitType unitType;			    // unit scale for grid cells defined by the engine
        private SortedList vertGrid;							// Defines vertical coordinates of cells

        #endregion
    }
}
