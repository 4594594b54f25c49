using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Xml;
using System.Windows.Forms;
using System.Security.Permissions;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Library;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
    public abstract partial class Element : BaseObject, ITraversableHierarchicalObject, ICloneable
    {
        #region Overrides

        /// <summary>
        /// Builds the outline for hit testing and bounds. Open or degenerate primitives contribute
        /// only their pen-widened stroke; closed primitives with area contribute both their fill
        /// and their widened stroke. The returned path is owned by the caller.
        /// </summary>
        protected virtual GraphicsPath CalculateOutlineArea(MeasurementUnitType unitType, System.Drawing.Pen pen, bool flatten)
        {
            // Winding fill so that overlapping figures from different primitives stay filled
            // rather than cancelling out, as they would under alternate fill.
            GraphicsPath path = new GraphicsPath(FillMode.Winding);

            // The argument true is passed to GetGeometry; the loop treats each returned item as a
            // piece of the outline.
            IGeometryPrimitive[] outline = GetGeometry(true);

            bool first = true;

            // The pen width expressed in the requested unit type.
            MeasurementUnit unit = new MeasurementUnit(pen.Width, unitType);

            foreach (IGeometryPrimitive geomPrim in outline)
            {
                IGeometryPrimitive geometryPrimitive = geomPrim;

                // Text and complex closed paths are replaced by a bounding rectangle, so their
                // outline is a plain box rather than glyph or self-intersecting detail.
                if (geomPrim is ParagraphText)
                    geometryPrimitive = ((ParagraphText)geomPrim).MinBoundingRectangle;
                else if (geomPrim is TextBlock)
                    geometryPrimitive = ((TextBlock)geomPrim).BoundingRectangle;
                else if (geomPrim is Path && ((Path)geomPrim).Closed && ((Path)geomPrim).IsComplex)
                    geometryPrimitive = ((Path)geomPrim).Bounds;

                // These bounds are taken before any transform, so a primitive that is flat in its
                // own space is still caught when rotation gives it a non-zero transformed size.
                Rectangle2D geomPrimBounds = geometryPrimitive.Bounds;

                // The element's own transforms are applied first and the page conversion second.
                // Swapping the two would place the outline wrong for rotated or nested elements.
                IGeometryPrimitive gp1 = GetTransformedGeometryPrimitive(geometryPrimitive);
                IGeometryPrimitive gp = CoordinateConverter.ContainerToPage(this, gp1);

                Rectangle2D convBounds = gp.Bounds;

                // This branch covers primitives with no fillable area: open 1D primitives, or any
                // primitive whose width or height is empty before or after conversion. Only their
                // widened stroke can be hit.
                if ((gp is IGeometry1DPrimitive &&
                    !((IGeometry1DPrimitive)gp).Closed) ||
                    convBounds.Width.IsEmpty ||
                    convBounds.Height.IsEmpty ||
                    geomPrimBounds.Width.IsEmpty ||
                    geomPrimBounds.Height.IsEmpty)
                {
                    // For the first primitive the path is still empty, so the stroke is added and
                    // widened in place. Widening later would also widen every figure added before
                    // it.
                    if (first)
                    {
                        gp.AddToGraphicsPath(path, unitType, flatten);

                        GenericGeometry2D.WidenGraphicsPath(path, pen);
                    }
                    else
                    {
                        // Later primitives are widened in a scratch path and then appended, so
                        // figures already collected are not widened a second time.
                        using (GraphicsPath paint = new GraphicsPath(path.FillMode))
                        {
                            gp.AddToGraphicsPath(paint, unitType, flatten);

                            // Widening an empty path is skipped, and so is appending a path that
                            // widening emptied; for example, a zero-length line yields no points.
                            if (paint.PointCount > 0)
                            {
                                GenericGeometry2D.WidenGraphicsPath(paint, pen);

                                if (paint.PointCount > 0)
                                {
                                    path.AddPath(paint, false);

                                    path.CloseFigure();

                                    // Markers separate this primitive's figures from the next so
                                    // they can be told apart as subpaths.
                                    path.SetMarkers();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The closed primitive's own area goes in first, so its interior counts as
                    // part of the outline.
                    gp.AddToGraphicsPath(path, unitType, flatten);

                    path.CloseFigure();

                    // The same primitive is added a second time to a scratch path and widened, so
                    // the outline also includes half the pen width beyond the fill edge.
                    using (GraphicsPath paint = new GraphicsPath(path.FillMode))
                    {
                        gp.AddToGraphicsPath(paint, unitType, flatten);

                        if (paint.PointCount > 0)
                        {
                            GenericGeometry2D.WidenGraphicsPath(paint, pen);

                            if (paint.PointCount > 0)
                            {
                                path.AddPath(paint, false);
                            }
                        }
                    }

                    path.CloseFigure();

                    path.SetMarkers();
                }

                // Only the first primitive may be widened in place. Every later one goes through a
                // scratch path, whichever branch handled the first.
                first = false;

                // Intermediate primitives created by the transform or conversion are disposed.
                // Those returned unchanged are not, because the geometry list still holds them.
                if (gp1 is IDisposable &&
                    gp1 != geometryPrimitive)
                    ((IDisposable)gp1).Dispose();

                // The converted primitive is disposed only when it differs from both the input and
                // the transformed primitive, so no object is disposed twice.
                if (gp is IDisposable &&
                    gp != gp1 &&
                    gp != geometryPrimitive)
                    ((IDisposable)gp).Dispose();
            }

            return path;
        }

        /// <summary>Determines whether this element can be added to a group.</summary>
        /// <returns>A <see langword="bool" /> indicating whether this element can be added to a group.</returns>
        public virtual bool CanAddToGroup()
        {
            // The pattern here matches the other Can* checks: the capability is required in full
            // (partialOK false), and protection is then consulted with true as its second
            // argument.
            if (!CheckCapabilities(ElementCapabilities.CanGroup, false))
                return false;

            if (Behavior.CheckProtection(Protection.FromGroup, true))
                return false;

            return true;
        }

        /// <summary>Determines whether this element can be combined with any other element.</summary>
        /// <returns>An <see langword="bool" /> value indicating whether this element can be combined with any other element.</returns>
        public virtual bool CanBeCombined()
        {
            // Combining removes the source element, so the element must also pass CanRemove.
            if (!CheckCapabilities(ElementCapabilities.CanCombine, false))
                return false;

            if (Behavior.CheckProtection(Protection.FromCombination, true))
                return false;

            if (!CanRemove())
                return false;

            return true;
        }

        /// <summary>Determines whether this object can be converted to another type of object.</summary>
        /// <returns>
        /// A <see langword="bool" /> indicating whether this object can be converted to
        /// another type of object.
        /// </returns>
        public virtual bool CanBeConverted()
        {
            if (!CheckCapabilities(ElementCapabilities.CanConvert, false))
                return false;

            if (Behavior.CheckProtection(Protection.FromConversion, true))
                return false;

            // This also requires the feature named "Convert" to be enabled, on top of the
            // capability and protection checks.
            if (!FeatureEnabled("Convert"))
                return false;

            return true;
        }

        /// <summary>Determines whether the specified event can be broadcast from this element.</summary>
        /// <param name="eventName">The name of the event.</param>
        /// <param name="e">Event arguments.</param>
        /// <returns>A <see langword="bool" /> indicating whether the event can be broadcast.</returns>
        protected virtual bool CanBroadcastEvent(string eventName, System.EventArgs e)
        {
            // The default lets every event through; overrides may filter.
            return true;
        }

        /// <summary>Determines whether the specified event can be broacast from this element.</summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="connectionPoint">The connection point of the event.</param>
        /// <param name="eventName">The event name.</param>
        /// <param name="e">The event arguments.</param>
        protected virtual bool CanBroadcastEvent(Element source, ConnectionPoint connectionPoint, string eventName, System.EventArgs e)
        {
            // Both arguments are required, and the connection point must belong to this element.
            // Misuse throws instead of returning false, so callers cannot mistake a bad argument
            // for a refusal.
            if (source == null)
                throw new ArgumentNullException("source");

            if (connectionPoint == null)
                throw new ArgumentNullException("connectionPoint");

            if (connectionPoint.Owner != (Element)this)
                throw new ArgumentException("Specified connection point must belong to this element", "connectionPoint");

            // Check with the source
            if (!source.CanBroadcastEvent(eventName, e))
                return false;

            // Connection point must be an output to be able to broadcast an event
            return (connectionPoint.Type & ConnectionPointType.Output) == ConnectionPointType.Output;
        }

        /// <summary>Determines whether the aspect ratio of this element can be changed.</summary>
        /// <returns>
        /// A <see langword="bool" /> indicating whether the aspect ratio of this element can be changed.
        /// </returns>
        public virtual bool CanChangeAspectRatio()
        {
            // BypassScaleCheck skips only the protection check here; the capability requirement
            // still applies.
            if (!CheckCapabilities(ElementCapabilities.CanChangeAspectRatio, false))
                return false;

            if (!BypassScaleCheck && Behavior.CheckProtection(Protection.AspectRatio, true))
                return false;

            return true;
        }

        /// <summary>
        /// Determines whether the text of this element can be edited
        /// </summary>
        /// <returns>A <see langword="bool" /> indicating whether the text of the element is editable.</returns>
        public virtual bool CanEditText()
        {
            if (!CheckCapabilities(ElementCapabilities.CanEditText, false))
                return false;

            if (Behavior.CheckProtection(Protection.FromEditingText, true))
                return false;

            return true;
        }

        /// <summary>
        /// Determines whether the object can be flipped on the X axis.
        /// </summary>
        /// <returns>A <see langword="bool" /> indicating whether the object can be flipped on the X axis.</returns>
        public virtual bool CanFlipX()
        {
            if (!CheckCapabilities(ElementCapabilities.CanFlipX, false))
                return false;

            if (Behavior.CheckProtection(Protection.FromFlippingX, true))
                return false;

            return true;
        }

        /// <summary>
        /// Determines whether the object can be flipped on the X axis.
        /// </summary>
        /// <param name="point">The point around which the object may be flipped.</param>
        /// <returns>A <see langword="bool" /> indicating whether the object can be flipped on the X axis.</returns>
        public virtual bool CanFlipX(Point2D point)
        {
            // The point is ignored in this base implementation; only the axis permission counts.
            // The same holds for the other point overloads below.
            return CanFlipX();
        }

        /// <summary>
        /// Determines whether the object can be flipped on the X-Y plane.
        /// </summary>
        /// <returns>A <see langword="bool" /> indicating whether the object can be flipped on the X-Y plane.</returns>
        public virtual bool CanFlipXY()
        {
            if (!CheckCapabilities(ElementCapabilities.CanFlipXY, false))
                return false;

            if (Behavior.CheckProtection(Protection.FromFlippingXY, true))
                return false;

            return true;
        }

        /// <summary>
        /// Determines whether the object can be flipped on the X-Y asix.
        /// </summary>
        /// <param name="point">The point around which the object may be flipped.</param>
        /// <returns>A <see langword="bool" /> indicating whether the object can be flipped on the X-Y plane.</returns>
        public virtual bool CanFlipXY(Point2D point)
        {
            return CanFlipXY();
        }

        /// <summary>
        /// Determines whether the object can be flipped on the Y axis.
        /// </summary>
        /// <returns>A <see langword="bool" /> indicating whether the object can be flipped on the Y axis.</returns>
        public virtual bool CanFlipY()
        {
            if (!CheckCapabilities(ElementCapabilities.CanFlipY, false))
                return false;

            if (Behavior.CheckProtection(Protection.FromFlippingY, true))
                return false;

            return true;
        }

        /// <summary>
        /// Determines whether the object can be flipped on the Y axis.
        /// </summary>
        /// <param name="point">The point around which the object may be flipped.</param>
        /// <returns>A <see langword="bool" /> indicating whether the object can be flipped on the Y axis.</returns>
        public virtual bool CanFlipY(Point2D point)
        {
            return CanFlipY();
        }

        /// <summary>
        /// Determines if other elements can glue to this element.
        /// </summary>
        /// <returns>A <see langword="bool" /> indicating whether this element can glue to another element.</returns>
        public virtual bool CanGlue()
        {
            // Not allowed to glue?
            if (!Behavior.CanGlue)
                return false;

            // Check layers
            if (LayerCount > 0)
            {
                // A master layer overrides the element's own layers entirely: its CanGlue is
                // checked without checking the individual layers. With no master layer, every
                // layer must allow gluing.
                if (MasterLayer != null)
                {
                    if (!MasterLayer.CanGlue)
                        return false;
                }
                else
                    foreach (Layer layer in Layers)
                        if (!layer.CanGlue)
                            return false;
            }

            // Check container lock
            if (Container != null)
            {
                // A locked container blocks gluing for all of its elements.
                if (Container.Locked)
                    return false;
            }

            return true;
        }

        /// <summary>Determines whether this element can connect to the specified connection point.</summary>
        /// <param name="connectionPoint">The connection point to where a plug point would glue.</param>
        /// <returns>A <see langword="bool" /> indicating whether this element can connect to the specified connection point.</returns>
        public virtual bool CanGlue(ElementPoint connectionPoint)
        {
            // A null point throws, but a point owned by another element returns false.
            if (connectionPoint == null)
                throw new ArgumentNullException("connectionPoint");

            // Verify that the specified connection point is owned by this element
            if (connectionPoint.Owner != (Element)this)
                return false;

            // Verify that this element can connect to another element
            if (!CanGlue())
                return false;

            // The point needs to be a connection point
            if (!(connectionPoint is ConnectionPoint))
                return false;

            MaxLimit maxLimit = ((ConnectionPoint)connectionPoint).ConnectionsLimit;
            int connectionCount = ((ConnectionPoint)connectionPoint).ConnectionsCount;

            // The point is full when its count has reached the limit. For example, with a limit of
            // 2 and 2 existing connections, a third is refused. The cast compares the count in
            // MaxLimit terms.
            if (maxLimit <= (MaxLimit)connectionCount)
                return false;

            return true;
        }

        /// <summary>Determines whether one element point can connect to another element point.</summary>
        /// <param name="plugPoint">The point of the object that's being glued.</param>
        /// <param name="connectionPoint">The point of the object to which the other point is being glued.</param>
        /// <returns>A <see langword="bool" /> indicating whether the specified points are compatible.</returns>
        public virtual bool CanGlue(ElementPoint plugPoint, ElementPoint connectionPoint)
        {
            // The checks are ordered so the cheap structural ones run before the capacity and type
            // checks.
            if (plugPoint == null)
                throw new ArgumentNullException("plugPoint");

            if (connectionPoint == null)
                throw new ArgumentNullException("connectionPoint");

            // The plug point must have an owner
            if (plugPoint.Owner == null)
                return false;

            // Do not connect to yourself
            if (plugPoint.Owner == (Element)this)
                return false;

            // Both the plug and the connection points need to be connection points
            if (((plugPoint is PlugPoint) && (connectionPoint is ConnectionPoint)) == false)
                return false;

            // Verify that the specified connection point is compatible
            if (((PlugPoint)plugPoint).ConnectedTo != (ConnectionPoint)connectionPoint)
            {
                // Verify that this element can connect to the specified connection point
                if (!CanGlue(connectionPoint))
                    return false;

                // Get the type flags
                PlugPointType plugType = ((PlugPoint)plugPoint).Type;
                ConnectionPointType connectionType = ((ConnectionPoint)connectionPoint).Type;

                // Type check
                if (!PlugPoint.CheckConnectionPointTypeCompatibility(plugType, connectionType))
                    return false;

                // Check whether we can glue our connection point to the plug point
                if (this.IsConnector && !plugPoint.Owner.IsConnector)
                    return false;
            }

            return true;
        }

        /// <summary>Determines whether any new connection points can be created dynamically on this element when a link gets attached to it.</summary>
        /// <returns>A <see langword="bool" /> indicating whether dynamic connection points can be created on this element.</returns>
        public virtual bool CanGlueDynamically()
        {
            if (!CanGlue())
                return false;

            // Dynamic points are created only on connectors whose connection point collection is
            // not locked.
            return this.IsConnector && !this.ConnectionPoints.Locked;
        }

        /// <summary>Determines whether any new connection points can be created dynamically on this element when a link gets attached to it.</summary>
        /// <param name="plugPoint">The point of the link.</param>
        /// <returns>A <see langword="bool" /> indicating whether dynamic connection points can be created on this element.</returns>
        public virtual bool CanGlueDynamically(ElementPoint plugPoint)
        {
            if (plugPoint == null)
                throw new ArgumentNullException("plugPoint");

            if (!CanGlueDynamically())
                return false;

            // The plug must come from a different connector, never from this element itself.
            return (plugPoint is PlugPoint) &&
                   plugPoint.Owner != null &&
                   plugPoint.Owner.IsConnector &&
                   (plugPoint.Owner != (Element)this);
        }

        /// <summary>Determines if this element can be merged with another.</summary>
        /// <returns>A <see langword="bool" /> indicating whether this element can be merged with another element.</returns>
        public virtual bool CanMerge()
        {
            // Default is false
            return false;
        }

        /// <summary>Determines if this element can be merged with another.</summary>
        /// <param name="element">The element to merge with.</param>
        /// <returns>A <see langword="bool" /> indicating whether this element can be merged with the specified other element.</returns>
        public virtual bool CanMerge(Element element)
        {
            return CanMerge();
        }

        /// <summary>Determines whether the origin of the element can be changed.</summary>
        /// <param name="offsetX">The offset in measurement to be applied to the element's origin on the X axis.</param>
        /// <param name="offsetY">The offset in measurement to be applied to the element's origin on the Y axis.</param>
        /// <returns>A <see langword="bool" /> indicating whether the element's origin can be moved by the specified amount on each axis.</returns>
        public virtual bool CanMove(IMeasurementUnit offsetX, IMeasurementUnit offsetY)
        {
            // Each axis that actually changes must be allowed to move. If both change, moving in
            // both directions must also be allowed. For example, offsets of (5, 0) need only
            // CanMoveX, while (5, 3) needs CanMoveX, CanMoveY and CanMoveXY. Offsets of (0, 0)
            // still require both single-axis checks.
            if ((offsetX.Value != 0 || CanMoveY()) &&
                (offsetY.Value != 0 || CanMoveX()) &&
                (offsetX.Value == 0 || offsetY.Value == 0 || CanMoveXY()))
                return true;

            return false;
        }

        /// <summary>
        /// Determines whether the location of an element point can be adjusted.
        /// </summary>
        /// <param name="elementPoint">The element point.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="allowAdjustingOffset">
        /// <see langword="true" /> if the offset can be changed to accomodate for the movement of this connection point; 
        /// otherwise, <see langword="false" />.
        /// </param>
        /// <returns>
        /// A <see langword="bool" /> indicating whether the location of an element point can be adjusted.
        /// </returns>
        public virtual bool CanMoveElementPointCallback(ElementPoint elementPoint, ref Size2D offset, bool allowAdjustingOffset)
        {
            // The default accepts any move of an element point and leaves the offset unchanged.
            return true;
        }

        /// <summary>Determines whether the X origin of the element can be changed.</summary>
        /// <returns>A <see langword="bool" /> indicating whether the X coordinate of the element's origin can be changed.</returns>
        public virtual bool CanMoveX()
        {
            if (!CheckCapabilities(ElementCapabilities.CanChangeLocationX, false))
                return false;

            // BypassMoveCheck skips only the protection check, not the capability. The same
            // applies to the other move checks.
            if (!BypassMoveCheck && Behavior.CheckProtection(Protection.LocationX, true))
                return false;

            return true;
        }

        /// <summary>Determines whether the origin of the element can be changed.</summary>
        /// <returns>A <see langword="bool" /> indicating whether the origin of the element can be changed.</returns>
        public virtual bool CanMoveXY()
        {
            if (!CheckCapabilities(ElementCapabilities.CanChangeLocation, false))
                return false;

            if (!BypassMoveCheck && Behavior.CheckProtection(Protection.Location, true))
                return false;

            return true;
        }

        /// <summary>Determines whether the Y origin of the element can be changed.</summary>
        /// <returns>A <see langword="bool" /> indicating whether the Y coordinate of the element's origin can be changed.</returns>
        public virtual bool CanMoveY()
        {
            if (!CheckCapabilities(ElementCapabilities.CanChangeLocationY, false))
                return false;

            if (!BypassMoveCheck && Behavior.CheckProtection(Protection.LocationY, true))
                return false;

            return true;
        }

        /// <summary>Returns a <see langword="bool" /> indicating whether events may be raised from this object.</summary>
        /// <returns>A <see langword="bool" /> indicating whether events may be raised from this object.</returns>
        protected override bool CanRaiseEvents()
        {
            // Elements acting as proxies never raise events themselves.
            if (ProxyOwner != null)
                return false;

            return base.CanRaiseEvents();
        }

        protected virtual bool CanRebroadcastEvent(Element source, string eventName, System.EventArgs e)
        {
            // By default only connectors pass events on from other elements.
            return IsConnector;
        }

        protected virtual bool CanRebroadcastEvent(Element source, ConnectionPoint connectionPoint, string eventName, System.EventArgs e)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            if (connectionPoint == null)
                throw new ArgumentNullException("connectionPoint");

            if (connectionPoint.Owner != (Element)this)
                throw new ArgumentException("Specified connection point must belong to this element", "connectionPoint");

            // As with broadcasting, only output connection points rebroadcast.
            return (connectionPoint.Type & ConnectionPointType.Output) == ConnectionPointType.Output;
        }

        /// <summary>
        /// Determines if element can be removed.
        /// </summary>
        /// <returns>A <see langword="bool" /> indicating whether the element can be removed from it's container.</returns>
        public virtual bool CanRemove()
        {
            // Protection, container lock and group membership each block removal on their own.
            if (Behavior.CheckProtection(Protection.FromDeletion, true))
                return false;

            if ((Container != null) && Container.Locked)
                return false;

            // don't allow delete if parent is a group and CanRemoveFromGroup is false
            if ((Container is Group) && !CanRemoveFromGroup())
                return false;

            return true;
        }

        /// <summary>
        /// Determines if element can be removed from the group.
        /// </summary>
        /// <returns>A <see langword="bool" /> indicating whether the element can be removed from a group.</returns>
        public virtual bool CanRemoveFromGroup()
        {
            if (Behavior.CheckProtection(Protection.FromUngroup, true))
                return false;

            // An element outside a group has nothing to ungroup from, so the answer is false.
            if (!(Container is Group))
                return false;

            if (Container.Locked)
                return false;

            // if parent will dissolve when it has no elements, test CanUngroup also
            if (Container.DissolveWhenEmpty &&
                (Container.Elements.Count == 1) &&
                !Container.AllowEmpty &&
                !((Group)Container).CanUngroup())
                return false;

            return true;
        }

        /// <summary>Determines whether the element can be rotated arbitrarily.</summary>
        /// <returns>A <see langword="bool" /> indicating whether the element may be rotated at an arbitrary angle.</returns>
        public virtual bool CanRotate()
        {
            if (!CheckCapabilities(ElementCapabilities.CanRotate, false))
                return false;

            if (Behavior.CheckProtection(Protection.FromRotation, true))
                return false;

            return true;
        }

        /// <summary>Determines whether the element can be rotated arbitrarily.</summary>
        /// <param name="angle">The angle of rotation.</param>
        /// <param name="rotateAt">The point to rotate at.</param>
        /// <returns>A <see langword="bool" /> indicating whether the element may be rotated with the specified parameters.</returns>
        public virtual bool CanRotate(Angle angle, Point2D rotateAt)
        {
            return CanRotate();
        }

        /// <summary>Determines whether this element can be routed through in the horizontal direction.</summary>
        /// <returns>A <see langword="bool" /> indicating whether this element can be routed through in the horizontal direction.</returns>
        public virtual bool CanRouteThroughHorizontally()
        {
            // A value not listed here (for example, routing around the element) blocks both
            // directions. DontCare permits both.
            switch (Behavior.ConnectorRouting)
            {
                case ConnectorRouting.RouteThrough:
                case ConnectorRouting.RouteThroughOnlyHorizontally:
                case ConnectorRouting.DontCare:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>Determines whether this element can be routed through in the vertical direction.</summary>
        /// <returns>A <see langword="bool" /> indicating whether this element can be routed through in the vertical direction.</returns>
        public virtual bool CanRouteThroughVertically()
        {
            switch (Behavior.ConnectorRouting)
            {
                case ConnectorRouting.RouteThrough:
                case ConnectorRouting.RouteThroughOnlyVertically:
                case ConnectorRouting.DontCare:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Determines if the element can be scaled.
        /// </summary>
        /// <param name="scaleX">The scale on the X axis.</param>
        /// <param name="scaleY">The scale on the Y axis.</param>
        /// <param name="point">The point at which the scaling takes place.</param>
        /// <returns>A <see langword="bool" /> indicating whether the element can be scaled with the specified parameters.</returns>
        public virtual bool CanScale(float scaleX, float scaleY, Point2D point)
        {
            // Each factor is wrapped as a Scale with denominator 1, so it can be compared against
            // Scale.NoScale.
            Scale scaleXObj = new Scale(scaleX, 1);
            Scale scaleYObj = new Scale(scaleY, 1);

            Scale none = IxdaLio.DrariRix.Scale.NoScale;

            // Check if scaling at all
            if (((scaleXObj == none) && !CanScaleY()) ||
                ((scaleYObj == none) && !CanScaleX()) ||
                ((scaleXObj != none) && (scaleYObj != none) && !CanScaleXY()))
                return false;

            // Bypass other checks?
            if (BypassScaleCheck)
                return true;

            // Check if XY aspect ratio stays same?
            if (scaleXObj != scaleYObj)
                if (!CanChangeAspectRatio())
                    return false;

            // Scaling at a point other than the origin also moves the element
            Point2D origin = GetTransformedPoint(FrameRectangle.Location);

            // Check if scaling and moving on the X axis?
            if ((scaleXObj != none) && (origin.X != point.X))
                if (!CanMoveX())
                    return false;

            // Check if scaling and moving on the Y axis?
            if ((scaleYObj != none) && (origin.Y != point.Y))
                if (!CanMoveY())
                    return false;

            return true;
        }

        /// <summary>Determines whether the width of the element can be scaled.</summary>
        /// <returns>A <see langword="bool" /> indicating whether the element's width can be scaled.</returns>
        public virtual bool CanScaleX()
        {
            if (!CheckCapabilities(ElementCapabilities.CanChangeWidth, false))
                return false;

            if (!BypassScaleCheck && Behavior.CheckProtection(Protection.Width, true))
                return false;

            return true;
        }

        /// <summary>Determines whether the width and the height of the element can be scaled.</summary>
        /// <returns>A <see langword="bool" /> indicating whether width and height of the element can be scaled.</returns>
        public virtual bool CanScaleXY()
        {
            if (!CheckCapabilities(ElementCapabilities.CanChangeSize, false))
                return false;

            if (!BypassScaleCheck && Behavior.CheckProtection(Protection.Size, true))
                return false;

            return true;
        }

        /// <summary>
        /// Determines whether the height of the element can be scaled.
        /// </summary>
        /// <returns>A <see langword="bool" /> indicating whether the element's height can be scaled.</returns>
        public virtual bool CanScaleY()
        {
            if (!CheckCapabilities(ElementCapabilities.CanChangeHeight, false))
                return false;

            if (!BypassScaleCheck && Behavior.CheckProtection(Protection.Height, true))
                return false;

            return true;
        }

        /// <summary>Determines whether this element can be selected.</summary>
        /// <returns>A <see langword="bool" /> indicating whether this element can be selected.</returns>
        /// <remarks>
        /// This method should only be called if the property <see cref="P:IxdaLio.DrariRix.Element.Selectable" />
        /// returns <see langword="true" /> first.  Once this check does not fail, then this method should be
        /// called to check if the element is protected.  This allows certain elements (such as 
        /// control points) to be selectable.
        /// </remarks>
        public virtual bool CanSelect()
        {
            if (!CheckCapabilities(ElementCapabilities.CanSelect, false))
                return false;

            if (Behavior.CheckProtection(Protection.FromSelection, true))
                return false;

            // Selection also requires every ancestor element to be selectable, checked recursively
            // up the container chain.
            if (Container != null && Container.Locked)
                return false;

            if ((Container is Element) && !((Element)Container).CanSelect())
                return false;

            return true;
        }

        /// <summary>
        /// Determines whether a context menu can be shown on this element.
        /// </summary>
        /// <returns>A <see langword="bool" /> indicating whether a context menu can be shown on this element.</returns>
        public virtual bool CanShowContextMenu()
        {
            if (!CheckCapabilities(ElementCapabilities.CanShowContextMenu, false))
                return false;

            if (Behavior.CheckProtection(Protection.FromShowingContextMenu, true))
                return false;

            return true;
        }

        public virtual bool CanSnap()
        {
            if (!Behavior.CanSnap)
                return false;

            // A master layer decides alone. Otherwise every layer must allow snapping.
            if (LayerCount > 0)
            {
                if (MasterLayer != null)
                {
                    if (!MasterLayer.CanSnap)
                        return false;
                }
                else
                    foreach (Layer layer in Layers)
                        if (!layer.CanSnap)
                            return false;
            }

            return true;
        }
        #endregion

        #region Internals

        /// <summary>
        /// Validates the template's shape before asking the subclass. The message is always
        /// assigned, whether the result is true or false.
        /// </summary>
        protected internal bool CheckCanAssignToTemplate(Template template, out string message)
        {
            if (template == null)
            {
                message = "Cannot assign to null template";
                return false;
            }

            if (template.DocumentClipping == null)
            {
                message = "Template has no document clipping";
                return false;
            }

            if ((template.DocumentClipping is IxdaLio.DrariRix.Clipboard.ElementClipping) == false)
            {
                message = "Template document clipping is not an element clipping";
                return false;
            }

            // Subclasses add their own checks only after the template is known to hold an element
            // clipping.
            return OnCheckCanAssignToTemplate(template, out message);

        }
        #endregion

        /// <summary>
        /// Checks to make sure that this element has a specified collection of capabilities.
        /// </summary>
        /// <param name="capabilities">Capabilities to check.</param>
        /// <param name="partialOK">Determines whether this method returns <see langword="true" /> if just some of the capabilities are found or not.</param>
        /// <returns>A <see langword="bool" /> indicating whether this element has the required capabilities.</returns>
        public bool CheckCapabilities(ElementCapabilities capabilities, bool partialOK)
        {
            // With partialOK, any one matching flag is enough. Without it, every requested flag
            // must be present. For example, requesting A|B when only A is set gives true and false
            // respectively.
            if (partialOK)
            {
                return (Capabilities & capabilities) != 0;
            }
            else
            {
                return (Capabilities & capabilities) == capabilities;
            }
        }

        /// <summary>Clears possibly page-specific data associated with this element and allows the element to become shareable.</summary>
        protected internal virtual void ClearPageData()
        {
            // Layers
            if (((layers != null) && (layers.Count > 0)) && ((this.Application == null) || ((this.Application.CurrentInteractiveOperation != InteractiveOperation.Undo) && (this.Application.CurrentInteractiveOperation != InteractiveOperation.Redo))))
            {
                // Save list of layers that are locked for later
                ArrayList locked = new ArrayList();

                // Locked layers are unlocked first so the removals below are not blocked by the
                // lock. Their lock state is put back at the end.
                foreach (Layer layer in layers)
                {
                    if (layer.Locked)
                    {
                        locked.Add(layer);
                        layer.Locked = false;
                    }
                }

                // remove inactive layers
                for (int i = layers.Count - 1; i >= 0; i--)
                {
                    if (!layers[i].Active)
                        layers.RemoveAt(i);
                }

                // remove remaining layers
                layers.Clear();

                // restore locked state of layers
                foreach (Layer layer in locked)
                    layer.Locked = true;
            }

            // Connection points
            if (connectionPoints != null)
            {
                // Connections are cleared on both sides, so the element is no longer tied to other
                // elements on the page.
                for (int i = connectionPoints.Count - 1; i >= 0; i--)
                {
                    ConnectionPoint connectionPoint = connectionPoints[i];

                    if (connectionPoint.ConnectionsCount > 0)
                        connectionPoint.Connections.Clear();
                }
            }

            // Plug points
            if (plugPoints != null)
            {
                for (int i = plugPoints.Count - 1; i >= 0; i--)
                    plugPoints[i].ConnectedTo = null;
            }

            // Remove selection
            if (Page != null)
                Page.SelectedElements.Remove(this);
        }

        /// <summary>Clears the transformation queue.</summary>
        /// <remarks>
        /// This method clears the transformation queue and resets the element's
        /// <see cref="F:IxdaLio.DrariRix.Element.angle" />.
        /// </remarks>
        public virtual void ClearTransforms()
        {
            // The angle is reset along with the queue, because the angle comes from the queued
            // transforms.
            if (!IsTransformQueueEmpty)
            {
                angle = Angle.Empty;

                transformQueue.Clear();
            }
        }

        /// <summary>Fills in the cloned object with the data from this object.</summary>
        /// <param name="shallowCopy">Object that was already cloned using shallow copy (no sub-objects are copied to the new object).</param>
        /// <param name="resetNontransferableData">A <see langword="bool" /> value indicating whether to reset non-transferable data as part of the cloning.</param>
        /// <remarks>
        /// A child class will override this method and perform its own cloning into the 
        /// <paramref name="shallowCopy" /> object by calling its base implementation first.
        /// </remarks>
        protected override void CloneInternals(BaseObject shallowCopy, bool resetNontransferableData)
        {
            // Base data is copied first, as subclass overrides are expected to do as well.
            base.CloneInternals(shallowCopy, resetNontransferableData);

            if (shallowCopy is Element)
            {
                Element cloned = (Element)shallowCopy;

                cloned.initializedCoordinates = this.initializedCoordinates;

                if (style != null)
                {
                    // Only a non-proxy clone that owned its style gets its own share. Proxies and
                    // non-owners reference the same style object.
                    if ((cloned.ProxyOwner == null) && ownsStyle)
                    {
                        Style styleShare = style.CreateShare();

                        cloned.Style = styleShare;

                        cloned.ownsStyle = true;
                    }
                    else
                        cloned.Style = style;
                }
                else
                    cloned.Style = null;

                // Proxies never carry the temporary-style flag.
                cloned.usingTemporaryStyle = (cloned.ProxyOwner == null) ? usingTemporaryStyle : false;

                cloned.Text = text;
                cloned.Tooltip = tooltip;

                if (behavior != null)
                    cloned.Behavior = (ElementBehavior)behavior.Clone();
                else
                {
                    // When clearing a member, each block follows the same order: raise changing,
                    // unhook events, hand the old value to the disposal list, assign, raise
                    // changed. Keep that order so listeners never see a detached value while still
                    // hooked.
                    cloned.RaisePropertyChangingEvent("Behavior");
                    cloned.UnhookBehaviorEvents();
                    if (cloned.behavior != null)
                        DisposableObjects.AddDisposableObject(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.behavior, false);
                    cloned.behavior = null;
                    cloned.RaisePropertyChangedEvent("Behavior");
                }
                cloned.behaviorNeedsSerialization = this.behaviorNeedsSerialization;

                // Special handling of visible flag
                if (cloned.visible != visible)
                {
                    // Property events fire only when the effective Visible value changes, which
                    // can differ from the raw field.
                    bool raiser = (cloned.Visible != this.Visible);

                    if (raiser)
                    {
                        cloned.RaisePropertyChangingEvent("Visible");

                        // call ElementVisibilityChanging on the container
                        if ((cloned.ProxyOwner == null) && (cloned.Container != null) && (cloned.FinalizedForContainer))
                            cloned.Container.ElementVisibilityChanging(cloned);
                    }

                    cloned.visible = visible;

                    if (raiser)
                    {
                        // call ElementVisibilityChanged on the container
                        if ((cloned.ProxyOwner == null) && (cloned.Container != null) && (cloned.FinalizedForContainer))
                            cloned.Container.ElementVisibilityChanged(cloned);

                        cloned.RaisePropertyChangedEvent("Visible");
                    }
                }

                if (transformQueue != null)
                {
                    cloned.RaisePropertyChangingEvent("TransformQueue");
                    cloned.UnhookTransformQueueEvents();
                    if (cloned.transformQueue != null)
                        DisposableObjects.AddDisposableObject(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.transformQueue, false);
                    cloned.transformQueue = (TransformOperationQueue)this.transformQueue.Clone();
                    cloned.HookTransformQueueEvents();
                    cloned.RaisePropertyChangedEvent("TransformQueue");
                }
                else
                {
                    cloned.RaisePropertyChangingEvent("TransformQueue");
                    cloned.UnhookTransformQueueEvents();
                    if (cloned.transformQueue != null)
                        DisposableObjects.AddDisposableObject(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.transformQueue, false);
                    cloned.transformQueue = null;
                    cloned.RaisePropertyChangedEvent("TransformQueue");
                }

                cloned.angle = this.angle;

                // The previous-container data is copied, including a fresh clone of its
                // transforms, so the two elements never share one queue.
                cloned.prevContainer = this.prevContainer;
                cloned.prevLocationInContainer = this.prevLocationInContainer;
                // The clone's old queue is disposed at once here rather than queued for later
                // disposal.
                if (cloned.prevContainerTransforms != null)
                    cloned.prevContainerTransforms.Dispose();
                cloned.prevContainerTransforms = (this.prevContainerTransforms == null) ? null : this.prevContainerTransforms.Clone() as TransformOperationQueue;
                cloned.prevContainerAngle = this.prevContainerAngle;

                cloned.WidthUnitType = this.WidthUnitType;
                cloned.HeightUnitType = this.HeightUnitType;
                cloned.LocationXUnitType = this.LocationXUnitType;
                cloned.LocationYUnitType = this.LocationYUnitType;

                if (this.pinPoint != null)
                {
                    cloned.PinPoint = (ElementPinPoint)this.pinPoint.Clone();
                    // The cloned pin point is pointed back at the new element instead of the
                    // source.
                    cloned.PinPoint.Owner = cloned;
                    cloned.pinPointNeedsSerialization = this.pinPointNeedsSerialization;
                }
                else
                {
                    cloned.RaisePropertyChangingEvent("PinPoint");
                    cloned.UnhookPinPointEvents();
                    if (cloned.pinPoint != null)
                        DisposableObjects.AddDisposableObject(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.pinPoint, false);
                    cloned.pinPoint = null;
                    cloned.RaisePropertyChangedEvent("PinPoint");
                }

                // Clone connection points
                if (this.connectionPoints != null)
                {
                    cloned.RaisePropertyChangingEvent("ConnectionPoints");
                    cloned.UnhookConnectionPointsEvents();
                    if (cloned.connectionPoints != null)
                    {
                        // Both the points in the collection and the collection itself are queued
                        // for disposal.
                        DisposableObjects.AddDisposableObjects(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.connectionPoints, false);
                        DisposableObjects.AddDisposableObject(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.connectionPoints, false);
                    }
                    cloned.connectionPoints = (ConnectionPointCollection)this.connectionPoints.Clone();
                    // The owner is set before pruning so the collection belongs to the clone.
                    cloned.connectionPoints.Owner = cloned;

                    // Do not clone any dynamic connection points
                    for (int i = cloned.connectionPoints.Count - 1; i >= 0; i--)
                        if (cloned.connectionPoints[i] is DynamicConnectionPoint)
                            cloned.connectionPoints.RemoveAt(i);

                    cloned.HookConnectionPointsEvents();
                    cloned.connectionPointsNeedSerialization = this.connectionPointsNeedSerialization;
                    cloned.RaisePropertyChangedEvent("ConnectionPoints");
                }

                cloned.Opacity = this.Opacity;

                // Everything below ties an element to a particular placement, so it is dropped
                // when the caller asks for a detached copy.
                if (resetNontransferableData)
                {
                    // Clone plug points
                    cloned.RaisePropertyChangingEvent("PlugPoints");
                    cloned.UnhookPlugPointsEvents();
                    if (cloned.plugPoints != null)
                    {
                        DisposableObjects.AddDisposableObjects(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.plugPoints, false);
                        DisposableObjects.AddDisposableObject(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.plugPoints, false);
                    }
                    cloned.plugPoints = null;
                    cloned.plugPointsNeedSerialization = false;
                    cloned.RaisePropertyChangedEvent("PlugPoints");

                    cloned.RaisePropertyChangingEvent("ResizeHandles");
                    cloned.UnhookResizeHandlesEvents();
                    if (cloned.resizeHandles != null)
                    {
                        DisposableObjects.AddDisposableObjects(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.resizeHandles, false);
                        DisposableObjects.AddDisposableObject(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.resizeHandles, false);
                    }
                    cloned.resizeHandles = null;
                    cloned.RaisePropertyChangedEvent("ResizeHandles");

                    cloned.RaisePropertyChangingEvent("RotationPoints");
                    cloned.UnhookRotationPointsEvents();
                    if (cloned.rotationPoints != null)
                    {
                        DisposableObjects.AddDisposableObjects(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.rotationPoints, false);
                        DisposableObjects.AddDisposableObject(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.rotationPoints, false);
                    }
                    cloned.rotationPoints = null;
                    cloned.RaisePropertyChangedEvent("RotationPoints");

                    cloned.RaisePropertyChangingEvent("ControlPoints");
                    cloned.UnhookControlPointsEvents();
                    if (cloned.controlPoints != null)
                    {
                        DisposableObjects.AddDisposableObjects(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.controlPoints, false);
                        DisposableObjects.AddDisposableObject(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.controlPoints, false);
                    }
                    cloned.controlPoints = null;
                    cloned.RaisePropertyChangedEvent("ControlPoints");

                    // Container is not copied
                    cloned.container = null;

                    cloned.RaisePropertyChangingEvent("Layers");
                    cloned.UnhookLayersEvents();
                    // Clone layers (disposables)
                    if (cloned.layers != null)
                        DisposableObjects.AddDisposableObject(cloned.ProxyOwner == null ? cloned.Root : cloned, cloned.layers, false);
                    cloned.layers = null;
                    cloned.RaisePropertyChangedEvent("Layers");

                    // Do not copy the proxy owner
                    cloned.MasterLayer = null;
                    cloned.ProxyOwner = null;
                }
            }
        }

        /// <summary>
        /// Compares the order of this object to another on the same top-level container.
        /// </summary>
        /// <param name="element">The other element.</param>
        /// <returns>An integer indicating the results of the comparison: 1 if this object appears before the specified object; 
        /// -1 if this object appears after the specified object.</returns>
        public virtual int CompareZOrder(Element element)
        {
            // Both elements must be on the same page, or this throws.
            if (element == null)
                throw new ArgumentNullException("element");

            if (Page == null)
                throw new Exception("This object must be on a page to get its Z-order");

            if (element.Page == null)
                throw new ArgumentException("Element must be on a page to get its Z-order", "element");

            if (Page != element.Page)
                throw new ArgumentException("Elements must be on the same page", "element");


            // A later index means drawn on top, which gives -1. An equal index, the same element,
            // also gives -1.
            if (this.Container == element.Container)
            {
                if (Container.Elements.IndexOf(this) >= Container.Elements.IndexOf(element))
                    return -1;

                return 1;
            }

            Element element1 = this;
            // Builds the chain of indexes from the top-level container down to this element, for
            // example [2, 0, 3]. The element must have a container at every level.
            ArrayList list1 = new ArrayList();
            while (true)
            {
                IElementContainer container = element1.Container;
                list1.Insert(0, container.Elements.IndexOf(element1));
                if (!(container is Element))
                {
                    break;
                }
                element1 = (container as Element);
            }


            Element sibling = element;

            ArrayList siblingList = new ArrayList();

            while (true)
            {
                IElementContainer container = sibling.Container;
                siblingList.Insert(0, container.Elements.IndexOf(sibling));
                if (!(container is Element))
                {
                    break;
                }
                sibling = (container as Element);
            }

            // Compares the two chains level by level. The first level where they differ decides
            // the order.
            int intCount = Math.Min(list1.Count, siblingList.Count);

            for (int i = 0; i < intCount; ++i)
            {
                if ((int)list1[i] < (int)siblingList[i])
                    return 1;

                if ((int)list1[i] > (int)siblingList[i])
                    return -1;
            }

            // Equal-length chains that match at every level would mean the same element, which is
            // not handled.
            if (list1.Count == siblingList.Count)
                throw new Exception("Error in CompareZOrder algorithm, should not have reached this point");

            // A longer chain that matches the other's full prefix lies inside the other element.
            // It is treated as above it and returns -1.
            if (list1.Count > intCount)
                return -1;

            return 1;
        }

        #region IContextMenu Members

        /// <summary>Completes an object-specific context menu for a given context.</summary>
        /// <param name="activeObjects">The objects being displayed with the context menu.</param>
        /// <param name="context">The context for which the menu is being created.</param>
        /// <param name="interactiveLogicalLocation">The logical location of the interaction.</param>
        /// <param name="menu">A Windows ContextMenu object.</param>
        /// <remarks>
        /// The default implementation calls <see cref="M:IxdaLio.DrariRix.Element.RaiseContextMenuFilter(System.Object,System.Collections.IList,IxdaLio.DrariRix.ContextMenuContext,IxdaLio.DrariRix.Geometry2D.Point2D,System.Windows.Forms.ContextMenu)" />
        /// which will call the <see cref="E:IxdaLio.DrariRix.Element.ContextMenuFilter" /> event for clients.
        /// </remarks>
        [Description("Completes an object-specific context menu for a given context.")]
        public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
        {
            // The base items are added first, so filter handlers see and can change the complete
            // menu.
            base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);

            RaiseContextMenuFilter(this, activeObjects, context, interactiveLogicalLocation, menu);
        }

        #endregion

        #region Glueing

        /// <summary>
        /// Called when a connection point is connected to a plug point
        /// </summary>
        /// <param name="connectionPoint">Connection point that has been connected.</param>
        /// <param name="plugPoint">Plug point that has been connected.</param>
        /// <remarks>This method gets called when this object is connecting to (or being connected by) another element.  This volunteers this element
        /// and the specified connection point to execute any code when the connection point is connected to the plug point.</remarks>
        internal void ConnectedToPlugPoint(ConnectionPoint connectionPoint, PlugPoint plugPoint)
        {
            // The arguments are checked in order: the connection point must be this element's own,
            // and the plug point must belong to another element.
            if (connectionPoint == null)
                throw new ArgumentNullException("connectionPoint");

            if (connectionPoint.Owner != (Element)this)
                throw new ArgumentException("Specified connection point must be owned by this element", "connectionPoint");

            if (plugPoint == null)
                throw new ArgumentNullException("plugPoint");

            if (plugPoint.Owner == (Element)this)
                throw new ArgumentException("Specified plug point cannot be owned by this element", "plugPoint");

            // Runs after the connection is made. ConnectingToPlugPoint is the counterpart that
            // runs while the connection is being made.
            OnConnectedToPlugPoint(connectionPoint, plugPoint);
        }

        /// <summary>
        /// Called when a connection point is being connected to a plug point
        /// </summary>
        /// <param name="connectionPoint">Connection point that is being connected.</param>
        /// <param name="plugPoint">Plug point being connected.</param>
        /// <remarks>This method gets called when this object is connecting to (or being connected by) another element.  This volunteers this element
        /// and the specified connection point to execute any code when the connection point is being connected to the plug point.</remarks>
        internal void ConnectingToPlugPoint(ConnectionPoint connectionPoint, PlugPoint plugPoint)
        {
            if (connectionPoint == null)
                throw new ArgumentNullException("connectionPoint");

            if (connectionPoint.Owner != (Element)this)
                throw new ArgumentException("Specified connection point must be owned by this element", "connectionPoint");

            if (plugPoint == null)
                throw new ArgumentNullException("plugPoint");

            if (plugPoint.Owner == (Element)this)
                throw new ArgumentException("Specified plug point cannot be owned by this element", "plugPoint");

            OnConnectingToPlugPoint(connectionPoint, plugPoint);
        }


        #endregion
    }
}
