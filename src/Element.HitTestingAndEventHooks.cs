/*
 * Decides whether a page-space point lands on an element's shape, on one of its element points, or
 * on a geometry primitive, and keeps the element in step with its sub-objects, layers, transform
 * queue and container. The shape tests build GDI+ paths in points. Any path whose larger side
 * exceeds GenericGeometry2D.MaxPathLengthForHitTesting is shrunk, and the test point is moved by
 * the same scale before GDI+ checks containment. The hook methods subscribe the element's own
 * handlers to its behavior, style, pin point and point, layer and transform collections. Layer
 * visibility notifications raise Visible property events while action recording is paused on the
 * document, and moving into a new container rebuilds the transform queue under the
 * modifyingTransformQueue flag. OffsetCachedGeometry shifts cached bounds, geometry and hit-test
 * paths by a move offset instead of recomputing them.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix
{
    public abstract partial class Element : BaseObject, ITraversableHierarchicalObject, IHierarchicalObject, ICloneable
    {

        /// <summary>
        /// Convenience overload that passes MeasurementUnit.Empty as the pad, so the virtual
        /// overload widens the hit area only by the outline weight.
        /// </summary>
        public bool HitTest(Point2D point)
        {
            return this.HitTest(point, (IMeasurementUnit)MeasurementUnit.Empty);
        }

        /// <summary>
        /// Builds the element's hit-test area in points, widened by twice the pad plus the outline
        /// weight, and reports whether the point falls inside it. For example, a pad of 3 with an
        /// outline weight of 1 gives an inner pad width of 2 × 3 + 1 = 7 for GetHitTestArea. An
        /// element whose Visible flag is off never hits, whatever its geometry.
        /// </summary>
        public virtual bool HitTest(Point2D point, IMeasurementUnit padWidth)
        {
            if (!this.Visible)
            {
                return false;
            }
            MeasurementUnit innerPadWidth = 2.0 * (MeasurementUnit)padWidth;
            MeasurementUnit outlineWeight = this.GetOutlineWeight();
            innerPadWidth += outlineWeight;
            MeasurementUnitType unit = MeasurementUnitType.Point;
            // This path is transformed in place when it is large, so the method scales it back by
            // the inverse factor before returning.
            GraphicsPath gp = this.GetHitTestArea(unit, innerPadWidth, true);
            RectangleF bounds = gp.GetBounds();
            float biggestDimension = Math.Max(bounds.Width, bounds.Height);
            float scalingMultiplier = 1f;
            // Very large paths are shrunk before testing. The test point is put through the same
            // Scale, so its position relative to the path does not change, and scale.Value becomes
            // the multiplier applied to the path.
            if (biggestDimension > GenericGeometry2D.MaxPathLengthForHitTesting)
            {
                Scale scale = new Scale(GenericGeometry2D.MaxPathLengthForHitTesting, biggestDimension);
                scalingMultiplier = (float)scale.Value;
                point = scale.OriginalToScaled(point);
                // The matrix is disposed in the finally block even if Transform or GetBounds
                // throws.
                Matrix transformMatrix = new Matrix();
                try
                {
                    transformMatrix.Scale(scalingMultiplier, scalingMultiplier);
                    gp.Transform(transformMatrix);
                    // Bounds are recomputed after scaling because the containment check below
                    // compares them with the scaled point.
                    bounds = gp.GetBounds();
                }
                finally
                {
                    if (transformMatrix != null)
                    {
                        transformMatrix.Dispose();
                    }
                }
            }
            PointF pointF = point.ToPointF(unit);
            bool result = false;
            // The bounding rectangle is a cheap reject, and only points inside it reach the more
            // costly IsVisible tests.
            if (bounds.Contains(pointF))
            {
                GraphicsPathIterator gpi = new GraphicsPathIterator(gp);
                using (gpi)
                {
                    // With several subpaths, each marker-delimited subpath is tested on its own. A
                    // point counts as a hit when it lies inside any one of them, regardless of how
                    // overlapping subpaths would combine under a single fill rule.
                    if (gpi.SubpathCount > 1)
                    {
                        GraphicsPath subPath = new GraphicsPath();
                        using (subPath)
                        {
                            while (gpi.NextMarker(subPath) > 0)
                            {
                                // Alternate fill leaves regions that are enclosed an even number
                                // of times empty. Retrying with Winding fills those too, so a
                                // point inside a self-overlapping area still hits.
                                subPath.FillMode = FillMode.Alternate;
                                result = subPath.IsVisible(pointF);
                                if (!result)
                                {
                                    subPath.FillMode = FillMode.Winding;
                                    result = subPath.IsVisible(pointF);
                                }
                                if (result)
                                {
                                    // The first subpath that contains the point ends the search,
                                    // and result stays true.
                                    break;
                                }
                                // Reset clears the subpath before NextMarker copies the next
                                // marker segment into it.
                                subPath.Reset();
                            }
                        }
                    }
                    else
                    {
                        gp.FillMode = FillMode.Alternate;
                        result = gp.IsVisible(pointF);
                        if (!result)
                        {
                            gp.FillMode = FillMode.Winding;
                            result = gp.IsVisible(pointF);
                        }
                    }
                }
            }
            // Undoes the shrink so the path returns to its size before the call; multiplying by 1
            // / scalingMultiplier restores it up to float rounding.
            if (scalingMultiplier != 1)
            {
                Matrix transformMatrix = new Matrix();
                try
                {
                    transformMatrix.Scale(1 / scalingMultiplier, 1 / scalingMultiplier);
                    gp.Transform(transformMatrix);
                }
                finally
                {
                    if (transformMatrix != null)
                    {
                        transformMatrix.Dispose();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Overload with an empty pad, so an element point is hit only when its page-space bounds
        /// meet the point itself.
        /// </summary>
        public ElementPoint HitTestElementPoint(Type type, Point2D point, bool onlyVisible)
        {
            return this.HitTestElementPoint(type, point, (IMeasurementUnit)MeasurementUnit.Empty, onlyVisible);
        }

        /// <summary>
        /// Returns the first element point of elementPointType, or of a subclass, whose page-space
        /// bounds meet the point or the pad square around it; otherwise it returns null. The kinds
        /// are tried in a fixed order: control points, plug points, the pin point, rotation points,
        /// resize handles, then connection points. Where points of different kinds overlap, the
        /// earlier kind wins.
        /// </summary>
        public ElementPoint HitTestElementPoint(Type elementPointType, Point2D point, IMeasurementUnit padWidth, bool onlyVisible)
        {
            if (elementPointType == null)
            {
                throw new ArgumentNullException("elementPointType");
            }
            // The whole search is skipped only when the plain ElementPoint type is requested with
            // onlyVisible set and the element reports no visible element points.
            if (elementPointType != typeof(ElementPoint) || !onlyVisible || this.HasVisibleElementPoints(elementPointType))
            {
                // When the element is selected on a page that uses the selected-element threshold,
                // and more than Page.SelectedElementThreshold elements are selected, visible-only
                // searches skip control points, the pin point, rotation points and resize handles.
                // Plug points and connection points are still tested.
                bool usingSelectedElementThreshold = false;
                if (this.Selected && this.Page != null && this.Page.UseSelectedElementThreshold && this.Page.SelectedElements.Count > Page.SelectedElementThreshold)
                {
                    usingSelectedElementThreshold = true;
                }
                // Quick reject: the union of the requested points' bounds is converted to page
                // coordinates. Without a pad it must contain the point; with a positive pad it
                // must intersect a square of side 2 × padWidth centred on the point.
                IGeometryPrimitive unionBounds = this.GetElementPointsBounds(elementPointType, onlyVisible);
                unionBounds = CoordinateConverter.ContainerToPage(this, unionBounds);
                if (padWidth.Value > 0)
                {
                    Rectangle2D padRect = Rectangle2D.FromCenter(point, new Size2D(padWidth.MultiplyValue(2), padWidth.MultiplyValue(2)));
                    Rectangle2D unionBoundsRect = unionBounds.Bounds;
                    if (!unionBoundsRect.IntersectsWith(padRect))
                    {
                        return null;
                    }
                }
                else
                {
                    if (!unionBounds.Contains(point))
                    {
                        return null;
                    }
                }
                // Accepts the exact ControlPoint type, a base type of it such as ElementPoint, or
                // any subclass of it. The same three-way type test gates each of the kinds below.
                if ((elementPointType == typeof(ControlPoint) || typeof(ControlPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(ControlPoint))) &&
                    (!onlyVisible || (!usingSelectedElementThreshold && this.HasVisibleElementPoints(typeof(ControlPoint)))))
                {
                    // custom and geometry record which control point families the Behavior shows
                    // in the current selected or normal state. Without onlyVisible both stay true
                    // and every control point is a candidate.
                    bool custom = true;
                    bool geometry = true;
                    if (onlyVisible)
                    {
                        if (this.Selected)
                        {
                            custom = (this.Behavior.ShowInSelectedState & ShowElementAttributes.CustomControlPoints) != 0;
                            geometry = (this.Behavior.ShowInSelectedState & ShowElementAttributes.GeometryControlPoints) != 0;
                        }
                        else
                        {
                            custom = (this.Behavior.ShowInNormalState & ShowElementAttributes.CustomControlPoints) != 0;
                            geometry = (this.Behavior.ShowInNormalState & ShowElementAttributes.GeometryControlPoints) != 0;
                        }
                    }

                    foreach (ControlPoint cp in this.ControlPoints)
                    {
                        bool include = true;
                        if (onlyVisible)
                        {
                            // A control point implementing IGeometryControlPoint belongs to the
                            // geometry family, and any other belongs to the custom family. It is
                            // included only if its family is shown and the point itself is
                            // Visible.
                            bool isGeomCp = cp is IGeometryControlPoint;
                            if ((geometry && isGeomCp) || (custom && !isGeomCp))
                            {
                                include = cp.Visible;
                            }
                            else
                            {
                                include = false;
                            }
                        }
                        if (include)
                        {
                            // Matches on the runtime type: the point must be exactly the requested
                            // type or derive from it, so asking for a base type matches every
                            // subclass instance.
                            if (elementPointType == cp.GetType() || cp.GetType().IsSubclassOf(elementPointType))
                            {
                                if (this.HitTestElementPointBounds(cp, point, padWidth))
                                {
                                    return cp;
                                }
                            }
                        }
                    }
                }
                if ((elementPointType == typeof(PlugPoint) || typeof(PlugPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(PlugPoint))) && 
                    (!onlyVisible || this.HasVisibleElementPoints(typeof(PlugPoint))))
                {
                    foreach (PlugPoint plugPoint in this.PlugPoints)
                    {
                        // Without onlyVisible, hidden plug points are tested as well.
                        if (!onlyVisible || plugPoint.Visible)
                        {
                            if (elementPointType == plugPoint.GetType() || plugPoint.GetType().IsSubclassOf(elementPointType))
                            {
                                if (this.HitTestElementPointBounds(plugPoint, point, padWidth))
                                {
                                    return plugPoint;
                                }
                            }
                        }
                    }
                }
                if ((elementPointType == typeof(ElementPinPoint) || typeof(ElementPinPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(ElementPinPoint))) &&
                    (!onlyVisible || (!usingSelectedElementThreshold && this.HasVisibleElementPoints(typeof(ElementPinPoint)))))
                {
                    // The element has a single pin point, so it is tested directly rather than in
                    // a loop.
                    if (elementPointType == this.PinPoint.GetType() || this.PinPoint.GetType().IsSubclassOf(elementPointType))
                    {
                        if (!onlyVisible || this.PinPoint.Visible)
                        {
                            if (this.HitTestElementPointBounds(this.PinPoint, point, padWidth))
                            {
                                return this.PinPoint;
                            }
                        }
                    }
                }
                if ((elementPointType == typeof(RotationPoint) || typeof(RotationPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(RotationPoint))) &&
                    (!onlyVisible || (!usingSelectedElementThreshold && this.HasVisibleElementPoints(typeof(RotationPoint)))))
                {
                    // Rotation points are tested in collection order, and the first one whose
                    // bounds meet the pad square is returned.
                    foreach (RotationPoint rp in this.RotationPoints)
                    {
                        if (!onlyVisible || rp.Visible)
                        {
                            if (elementPointType == rp.GetType() || rp.GetType().IsSubclassOf(elementPointType))
                            {
                                if (this.HitTestElementPointBounds(rp, point, padWidth))
                                {
                                    this.HitTestElementPointBounds(rp, point, padWidth);
                                    return rp;
                                }
                            }
                        }
                    }
                }
                if ((elementPointType == typeof(ResizeHandle) || typeof(ResizeHandle).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(ResizeHandle))) &&
                    (!onlyVisible || (!usingSelectedElementThreshold && this.HasVisibleElementPoints(typeof(ResizeHandle)))))
                {
                    foreach (ResizeHandle rh in this.ResizeHandles)
                    {
                        if (!onlyVisible || rh.Visible)
                        {
                            if (elementPointType == rh.GetType() || rh.GetType().IsSubclassOf(elementPointType))
                            {
                                if (this.HitTestElementPointBounds(rh, point, padWidth))
                                {
                                    return rh;
                                }
                            }
                        }
                    }
                }
                if ((elementPointType == typeof(ConnectionPoint) || typeof(ConnectionPoint).IsSubclassOf(elementPointType) || elementPointType.IsSubclassOf(typeof(ConnectionPoint))) &&
                    (!onlyVisible || this.HasVisibleElementPoints(typeof(ConnectionPoint))))
                {
                    // Connection points are the last kind tried, so they are returned only when no
                    // earlier kind matched.
                    foreach (ConnectionPoint cp in this.ConnectionPoints)
                    {
                        if (!onlyVisible || cp.Visible)
                        {
                            if (elementPointType == cp.GetType() || cp.GetType().IsSubclassOf(elementPointType))
                            {
                                if (this.HitTestElementPointBounds(cp, point, padWidth))
                                {
                                    return cp;
                                }
                            }
                        }
                    }
                }
            }
            // Also reached when the initial visible-points check skips the search.
            return null;
        }

        /// <summary>
        /// Converts the element point's bounds from container to page coordinates and checks
        /// whether they intersect a square of side 2 × padWidth centred on the test point. For
        /// example, a padWidth of 3 gives a 6 × 6 square, so a handle whose bounds come within 3
        /// units of the point on both axes counts as hit.
        /// </summary>
        protected bool HitTestElementPointBounds(ElementPoint elementPoint, Point2D point, IMeasurementUnit padWidth)
        {
            if (elementPoint == null)
            {
                throw new ArgumentNullException("elementPoint");
            }
            Rectangle2D bounds = elementPoint.Bounds;
            bounds = CoordinateConverter.ContainerToPage(this, bounds).Bounds;
            Rectangle2D pad = Rectangle2D.FromCenter(point, new Size2D(padWidth.MultiplyValue(2), padWidth.MultiplyValue(2)));
            bool result = bounds.IntersectsWith(pad);
            return result;
        }

        /// <summary>
        /// Tests whether the point lies on a primitive given in container coordinates, after
        /// converting the primitive to page coordinates. Primitives thinner than the pad in either
        /// direction are tested by rectangle intersection alone. The rest are drawn into a Winding
        /// path in points and passed to GenericGeometry2D.HitTestGraphicsPath with a tolerance
        /// derived from the pad.
        /// </summary>
        protected internal bool HitTestGeometryPrimitive(IGeometryPrimitive primitive, Point2D point, IMeasurementUnit padWidth)
        {
            if (primitive == null)
            {
                throw new ArgumentNullException("primitive");
            }
            bool result = false;
            // The original reference is kept so the converted copy can be told apart from it and
            // disposed at the end without touching the caller's primitive.
            IGeometryPrimitive originalPrimitive = primitive;
            primitive = CoordinateConverter.ContainerToPage(this, primitive);

            Rectangle2D bounds = primitive.Bounds;
            // For example, bounds 4 wide with a pad of 3 give 4 / 2 = 2, which is less than 3, so
            // only the pad-square intersection decides the result.
            if (bounds.Width / 2 < padWidth || bounds.Height / 2 < padWidth)
            {
                Rectangle2D pad = Rectangle2D.FromCenter(point, new Size2D(padWidth.MultiplyValue(2), padWidth.MultiplyValue(2)));
                result = bounds.IntersectsWith(pad);
            }
            else
            {
                GraphicsPath gp = new GraphicsPath(FillMode.Winding);
                using (gp)
                {
                    MeasurementUnitType unit = MeasurementUnitType.Point;
                    primitive.AddToGraphicsPath(gp, unit, false);
                    // autodetect primitive bounds
                    RectangleF gpBounds = gp.GetBounds();
                    float biggestDimension = Math.Max(gpBounds.Width, gpBounds.Height);
                    // The point and the pad width are both scaled here, because the pad becomes
                    // the tolerance in the path's own units. The path is not scaled back, since it
                    // is disposed when the using block ends.
                    if (biggestDimension > GenericGeometry2D.MaxPathLengthForHitTesting)
                    {
                        // scale down the primitive in order to avoid out of memory exception if the primitive is too big
                        Scale scale = new Scale(GenericGeometry2D.MaxPathLengthForHitTesting, biggestDimension);
                        point = scale.OriginalToScaled(point);
                        padWidth = scale.OriginalToScaled(padWidth);
                        Matrix transformMatrix = new Matrix();
                        using (transformMatrix)
                        {
                            transformMatrix.Scale((float)scale.Value, (float)scale.Value);
                            gp.Transform(transformMatrix);
                            gpBounds = gp.GetBounds();
                        }
                    }
                    // The tolerance is twice the pad converted to points, so a pad of 1.5 points
                    // gives 3. A zero pad falls back to 2 points, so a hairline primitive can
                    // still be hit.
                    float halfPad = 2f * (float)MeasurementUnit.ConvertValue(padWidth, unit);
                    if (halfPad == 0)
                    {
                        halfPad = 2f;
                    }
                    // Inflating the path bounds by the tolerance stops points just outside the
                    // path's extent, but within reach of its stroke, from being rejected before
                    // the precise test.
                    gpBounds.Inflate(halfPad, halfPad);
                    PointF pointF = point.ToPointF(unit);
                    if (gpBounds.Contains(pointF))
                    {
                        // pathIsOpen is true only for primitives that are neither
                        // IGeometry2DPrimitive nor a closed IGeometry1DPrimitive. An unclosed
                        // one-dimensional primitive gives true, and a closed one or any
                        // two-dimensional primitive gives false.
                        bool pathIsOpen = !(primitive is IGeometry2DPrimitive) && (!(primitive is IGeometry1DPrimitive) || !((IGeometry1DPrimitive)primitive).Closed);
                        result = GenericGeometry2D.HitTestGraphicsPath(gp, pointF, halfPad, pathIsOpen);
                    }
                }
            }
            // Only a separate page-space copy produced by ContainerToPage is disposed. When the
            // conversion returned the same object, the caller's primitive is left alone.
            if (primitive is IDisposable && primitive != originalPrimitive)
            {
                (primitive as IDisposable).Dispose();
            }
            return result;
        }

        /// <summary>
        /// Subscribes the element to both the changing and changed notifications of its behavior
        /// and does nothing if no behavior is set. As with any C# event, each call adds another
        /// subscription.
        /// </summary>
        protected virtual void HookBehaviorEvents()
        {
            if (this.behavior != null)
            {
                this.behavior.PropertyChanging += new PropertyChangedEventHandler(this.OnBehaviorPropertyChanging);
                this.behavior.PropertyChanged += new PropertyChangedEventHandler(this.OnBehaviorPropertyChanged);
            }
        }

        /// <summary>
        /// Connection points need four subscriptions: collection membership changes and property
        /// changes relayed by the collection, each in a changing and a changed form.
        /// </summary>
        protected virtual void HookConnectionPointsEvents()
        {
            if (this.connectionPoints != null)
            {
                this.connectionPoints.CollectionChanging += new CollectionChangeEventHandler(this.OnConnectionPointsCollectionChanging);
                this.connectionPoints.CollectionChanged += new CollectionChangeEventHandler(this.OnConnectionPointsCollectionChanged);
                this.connectionPoints.PropertyChanging += new PropertyChangedEventHandler(this.OnConnectionPointsPropertyChanging);
                this.connectionPoints.PropertyChanged += new PropertyChangedEventHandler(this.OnConnectionPointsPropertyChanged);
            }
        }

        /// <summary>
        /// Subscribes to membership changes of the control points collection only; a null
        /// collection is skipped.
        /// </summary>
        protected virtual void HookControlPointsEvents()
        {
            if (this.controlPoints != null)
            {
                this.controlPoints.CollectionChanging += new CollectionChangeEventHandler(this.OnControlPointsCollectionChanging);
                this.controlPoints.CollectionChanged += new CollectionChangeEventHandler(this.OnControlPointsCollectionChanged);
            }
        }

        /// <summary>
        /// Subscribes to changes in the element's layer list, which IsVisible and
        /// LayerVisibilityChanged read; a null list is skipped.
        /// </summary>
        protected virtual void HookLayersEvents()
        {
            if (this.layers != null)
            {
                this.layers.CollectionChanging += new CollectionChangeEventHandler(this.OnLayersCollectionChanging);
                this.layers.CollectionChanged += new CollectionChangeEventHandler(this.OnLayersCollectionChanged);
            }
        }

        /// <summary>
        /// The pin point is a single object, so its property changes are hooked directly rather
        /// than through a collection.
        /// </summary>
        protected virtual void HookPinPointEvents()
        {
            if (this.pinPoint != null)
            {
                this.pinPoint.PropertyChanging += new PropertyChangedEventHandler(this.OnPinPointPropertyChanging);
                this.pinPoint.PropertyChanged += new PropertyChangedEventHandler(this.OnPinPointPropertyChanged);
            }
        }

        /// <summary>
        /// Subscribes to membership changes of the plug points collection; a null collection is
        /// skipped.
        /// </summary>
        protected virtual void HookPlugPointsEvents()
        {
            if (this.plugPoints != null)
            {
                this.plugPoints.CollectionChanging += new CollectionChangeEventHandler(this.OnPlugPointsCollectionChanging);
                this.plugPoints.CollectionChanged += new CollectionChangeEventHandler(this.OnPlugPointsCollectionChanged);
            }
        }

        /// <summary>
        /// Subscribes to membership changes of the resize handles collection; a null collection is
        /// skipped.
        /// </summary>
        protected virtual void HookResizeHandlesEvents()
        {
            if (this.resizeHandles != null)
            {
                this.resizeHandles.CollectionChanging += new CollectionChangeEventHandler(this.OnResizeHandlesCollectionChanging);
                this.resizeHandles.CollectionChanged += new CollectionChangeEventHandler(this.OnResizeHandlesCollectionChanged);
            }
        }

        /// <summary>
        /// Subscribes to membership changes of the rotation points collection; a null collection is
        /// skipped.
        /// </summary>
        protected virtual void HookRotationPointsEvents()
        {
            if (this.rotationPoints != null)
            {
                this.rotationPoints.CollectionChanging += new CollectionChangeEventHandler(this.OnRotationPointsCollectionChanging);
                this.rotationPoints.CollectionChanged += new CollectionChangeEventHandler(this.OnRotationPointsCollectionChanged);
            }
        }

        /// <summary>
        /// Style changes arrive through ValueChanging and ValueChanged with style-specific event
        /// arguments, rather than through property changed events.
        /// </summary>
        protected virtual void HookStyleEvents()
        {
            if (this.style != null)
            {
                this.style.ValueChanging += new StylePropertyValueChangedEventHandler(this.OnStyleChanging);
                this.style.ValueChanged += new StylePropertyValueChangedEventHandler(this.OnStyleChanged);
            }
        }

        /// <summary>
        /// Subscribes to the transform queue's collection events, which fire when Move or
        /// OnAddToContainer enqueue operations.
        /// </summary>
        protected virtual void HookTransformQueueEvents()
        {
            if (this.transformQueue != null)
            {
                this.transformQueue.CollectionChanging += new CollectionChangeEventHandler(this.OnTransformQueueCollectionChanging);
                this.transformQueue.CollectionChanged += new CollectionChangeEventHandler(this.OnTransformQueueCollectionChanged);
            }
        }

        /// <summary>
        /// Gives a new element its default size. A one-dimensional element gets an end point to the
        /// right of its start point at the default width, keeping the start point's Y; for example,
        /// start (10, 20) with a default width of 100 gives end (110, 20). Any other element has
        /// its Size set.
        /// </summary>
        protected virtual void InitializeCoordinates()
        {
            Size2D defSize = this.GetDefaultElementSizeToInitializeCoordinates();
            if (this.ShapeType == ElementShapeType.OneDimensional)
            {
                this.EndPoint = new Point2D(this.StartPoint.X + defSize.Width, this.StartPoint.Y);
            }
            else
            {
                this.Size = defSize;
            }
        }

        /// <summary>
        /// Raises Invalidated unless the container is deserializing or its element collection is
        /// holding back change events. An element with no container always raises it.
        /// </summary>
        public override void Invalidate()
        {
            if (this.Container == null || (!this.Container.Object.Deserializing && !this.Container.Elements.IsCollectionChangedEventDelayed))
            {
                this.RaiseInvalidatedEvent();
            }
        }

        /// <summary>
        /// An element is visible to a render engine when it is visible on the engine's device and,
        /// if it is on a page, its render area for ElementPoint, converted to page coordinates,
        /// overlaps the engine Graphics' visible region. Without a page, device visibility alone
        /// decides.
        /// </summary>
        public virtual bool IsVisible(IRenderEngine engine)
        {
            if (!this.IsVisible(engine.DeviceName))
            {
                return false;
            }
            if (this.Page != null)
            {
                Rectangle2D bounds = this.GetRenderArea(typeof(ElementPoint));
                bounds = CoordinateConverter.ContainerToPage(this, bounds).Bounds;
                return engine.Graphics.IsVisible(bounds.ToRectangleF(engine.Graphics.UnitType));
            }
            return true;
        }

        /// <summary>
        /// The element's own flag is checked first. A master layer then decides on its own;
        /// otherwise every layer must be visible for the device, so one hidden layer hides the
        /// element. An element with no master layer and no layers counts as visible.
        /// </summary>
        public bool IsVisible(string deviceName)
        {
            if (!this.visible)
            {
                return false;
            }
            if (this.MasterLayer != null)
            {
                if (!this.MasterLayer.RenderVisibility[deviceName])
                {
                    return false;
                }
            }
            else
            {
                foreach (Layer layer in this.Layers)
                {
                    if (!layer.RenderVisibility[deviceName])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Called after a layer's visibility changes. Only the master layer, or any layer when
        /// there is none, affects the Visible property. The container is told first, but only for
        /// an element that has no proxy owner and is finalized for the container. The Visible
        /// changed event is raised with action recording turned off, and OnLayerVisibilityChanged
        /// runs for every layer.
        /// </summary>
        internal void LayerVisibilityChanged(Layer layer)
        {
            if (this.MasterLayer == null || this.MasterLayer == layer)
            {
                if (this.ProxyOwner == null && this.Container != null && this.FinalizedForContainer)
                {
                    this.Container.ElementVisibilityChanged(this);
                }
                Document document = this.Document;
                bool wasRecordingActions = false;
                if (document != null && document.RecordingActions)
                {
                    wasRecordingActions = true;
                    document.RecordingActions = false;
                }
                this.RaisePropertyChangedEvent("Visible");
                // Recording is turned back on only if it was on before, so a document that was not
                // recording stays that way.
                if (wasRecordingActions)
                {
                    document.RecordingActions = true;
                }
            }
            this.OnLayerVisibilityChanged(layer);
        }

        /// <summary>
        /// Mirrors LayerVisibilityChanged in reverse order. The virtual hook runs first for every
        /// layer, then the Visible changing event is raised with recording paused, and the
        /// container is told last.
        /// </summary>
        internal void LayerVisibilityChanging(Layer layer)
        {
            this.OnLayerVisibilityChanging(layer);
            if (this.MasterLayer == null || this.MasterLayer == layer)
            {
                Document document = this.Document;
                bool wasRecordingActions = false;
                if (document != null && document.RecordingActions)
                {
                    wasRecordingActions = true;
                    document.RecordingActions = false;
                }
                this.RaisePropertyChangingEvent("Visible");
                if (wasRecordingActions)
                {
                    document.RecordingActions = true;
                }
                if (this.ProxyOwner == null && this.Container != null && this.FinalizedForContainer)
                {
                    this.Container.ElementVisibilityChanging(this);
                }
            }
        }

        /// <summary>
        /// Merging is refused by default; element types that support it override this method.
        /// </summary>
        public virtual Element Merge(Element element)
        {
            throw new NotSupportedException("Merging with this element is not supported");
        }

        /// <summary>
        /// A zero offset counts as success and changes nothing, and an offset refused by CanMove
        /// returns false. Otherwise a translation is enqueued while modifyingTransformQueue is set.
        /// The finally block clears the flag even when Enqueue throws, and the exception is passed
        /// on to the caller.
        /// </summary>
        public virtual bool Move(IMeasurementUnit offsetX, IMeasurementUnit offsetY)
        {
            if (offsetX.Value == 0 && offsetY.Value == 0)
            {
                return true;
            }
            else if (!this.CanMove(offsetX, offsetY))
            {
                return false;
            }
            bool result = true;
            this.modifyingTransformQueue = true;

            try
            {
                this.TransformQueue.Enqueue(new TransformTranslate(offsetX, offsetY));
            }
            catch (Exception)
            {
                result = false;
                throw;
            }
            finally
            {
                this.modifyingTransformQueue = false;
            }
            return result;
        }

        /// <summary>
        /// Always throws here; element types whose points use ElementPointPositionType.Custom must
        /// override it to move those points.
        /// </summary>
        public virtual void MoveElementPointCallback(ElementPoint elementPoint, Size2D offset)
        {
            throw new NotSupportedException("MoveElementPointCallback must be implemented in the type that exposes element points which position type is defined as ElementPointPositionType.Custom");
        }

        /// <summary>
        /// Coordinates are initialized only for a new element: not during or after deserialization,
        /// not once already done, and only while the frame rectangle's size is empty.
        /// </summary>
        protected virtual bool NeedInitializeCoordinates()
        {
            if (this.Deserializing)
            {
                return false;
            }
            else if (this.IsDeserialized)
            {
                return false;
            }
            else if (this.initializedCoordinates)
            {
                return false;
            }
            return this.FrameRectangle.Size.IsEmpty;
        }

        /// <summary>
        /// By default, selection attributes are rendered only for selected elements, whatever the
        /// engine.
        /// </summary>
        public virtual bool NeedRenderSelectionAttributes(IRenderEngine engine)
        {
            return this.Selected;
        }

        /// <summary>
        /// After the element moves, updates the plug points glued to its connection points and the
        /// connections of its own plug points. The updatingConnectedPlugPointsPosition flag,
        /// together with the same check on the other owner, stops two glued elements from updating
        /// each other in an endless loop. With onlyForConnectionsFromDifferentContainer set,
        /// partners in the same container are skipped.
        /// </summary>
        private void NotifyGluedElementPointsPositionChanged(bool onlyForConnectionsFromDifferentContainer)
        {
            // avoid infinite recursion
            if (this.updatingConnectedPlugPointsPosition)
                return;
            this.updatingConnectedPlugPointsPosition = true;

            if (this.connectionPoints != null)
            {
                foreach (ConnectionPoint cp in this.connectionPoints)
                {
                    if (cp.ConnectionsCount != 0)
                    {
                        foreach (PlugPoint plugPoint in cp.Connections)
                        {
                            Element plugPointOwner = plugPoint.Owner;
                            if (plugPointOwner != null)
                            {
                                // avoid infinite recursion
                                if (!plugPointOwner.UpdatingConnectedPlugPointsPosition)
                                {
                                    if (!onlyForConnectionsFromDifferentContainer || plugPointOwner.Container != this.Container)
                                    {
                                        // avoid updating plug points that their owner or owners of their owner are in the process of 
                                        // a bulk move operation
                                        bool partOfBulkMove = false;
                                        // Walks up through the owner's Element containers. If any
                                        // of them is part of a bulk move, this plug point is left
                                        // alone so that move can place it.
                                        while (plugPointOwner != null)
                                        {
                                            if (plugPointOwner.IsPartOfBulkMove)
                                            {
                                                partOfBulkMove = true;
                                                break;
                                            }
                                            plugPointOwner = plugPointOwner.Container as Element;
                                        }
                                        if (!partOfBulkMove)
                                        {
                                            plugPoint.UpdateConnectedPlugPointLocation();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (this.plugPoints != null)
            {
                foreach (PlugPoint plugPoint in this.plugPoints)
                {
                    // For this element's own plug points, the partner is the owner of the
                    // connection point the plug point is attached to, and
                    // UpdateConnectedPlugPointLocation is called on the plug point itself.
                    if (plugPoint.ConnectedTo != null)
                    {
                        Element connectionPointOwner = plugPoint.ConnectedTo.Owner;
                        if (connectionPointOwner != null)
                        {
                            if (!onlyForConnectionsFromDifferentContainer || connectionPointOwner.Container != this.Container)
                            {
                                // avoid updating plug points that their owner or owners of their owner are in the process of 
                                // a bulk move operation
                                bool partOfBulkMove = false;
                                while (connectionPointOwner != null)
                                {
                                    if (connectionPointOwner.IsPartOfBulkMove)
                                    {
                                        partOfBulkMove = true;
                                        break;
                                    }
                                    connectionPointOwner = connectionPointOwner.Container as Element;
                                }
                                if (!partOfBulkMove)
                                {
                                    plugPoint.UpdateConnectedPlugPointLocation();
                                }
                            }
                        }
                    }
                }
            }
            // The flag is cleared at the end, so a later move notifies partners again.
            this.updatingConnectedPlugPointsPosition = false;
        }

        /// <summary>
        /// Shifts cached geometry by a move offset instead of discarding it. FrameRectangle and
        /// ElementGeometry entries move by the vector from GetInvertedVector. Bounds,
        /// FrameRectangleBounds, ElementPointsBounds and RenderArea entries move by the offset
        /// itself, and HitTestArea paths are translated by the offset converted to page
        /// coordinates.
        /// </summary>
        protected virtual void OffsetCachedGeometry(Point2D offset)
        {
            Point2D invertedOffset = this.GetInvertedVector(offset);
            System.Collections.Specialized.StringCollection entries = this.Cache.GetAllEntries();
            // The keys are copied into an array so the loop walks a fixed list while entries are
            // added back to the cache.
            string[] cacheKeys = new string[entries.Count];
            entries.CopyTo(cacheKeys, 0);
            foreach (string key in cacheKeys)
            {
                if (key != null)
                {
                    switch (key)
                    {
                        case "FrameRectangle":
                            Rectangle2D frame = (Rectangle2D)this.Cache[key];
                            if (!frame.IsEmpty)
                            {
                                frame.Offset(invertedOffset);
                                // Each moved value is stored again under the same key with its
                                // existing serializable flag, and empty rectangles are left
                                // unchanged.
                                this.Cache.Add(key, frame, this.Cache.IsSerializable(key));
                            }
                            // continue skips the prefix checks below, which exact key matches do
                            // not need.
                            continue;
                        case "Bounds":
                            Rectangle2D bounds = (Rectangle2D)this.Cache[key];
                            if (!bounds.IsEmpty)
                            {
                                bounds.Offset(offset);
                                this.Cache.Add(key, bounds, this.Cache.IsSerializable(key));
                            }
                            continue;
                    }
                }
                if (key.StartsWith("FrameRectangleBounds"))
                {
                    Rectangle2D bounds = (Rectangle2D)this.Cache[key];
                    if (!bounds.IsEmpty)
                    {
                        bounds.Offset(offset);
                        this.Cache.Add(key, bounds, this.Cache.IsSerializable(key));
                    }
                }
                else if (key.StartsWith("ElementPointsBounds"))
                {
                    Rectangle2D bounds = (Rectangle2D)this.Cache[key];
                    if (!bounds.IsEmpty)
                    {
                        bounds.Offset(offset);
                        this.Cache.Add(key, bounds, this.Cache.IsSerializable(key));
                    }
                }
                else if (key.StartsWith("RenderArea"))
                {
                    Rectangle2D bounds = (Rectangle2D)this.Cache[key];
                    if (!bounds.IsEmpty)
                    {
                        bounds.Offset(offset);
                        this.Cache.Add(key, bounds, this.Cache.IsSerializable(key));
                    }
                }
                else if (key.StartsWith("ElementGeometry"))
                {
                    // Each non-empty primitive is offset and stored back into the array, and the
                    // whole array is then added back under its key.
                    IGeometryPrimitive[] cachedGeometry = (IGeometryPrimitive[])this.Cache[key];
                    for (int i = 0; i < cachedGeometry.Length; i++)
                    {
                        IGeometryPrimitive geometry = cachedGeometry[i];
                        if (!geometry.IsEmpty)
                        {
                            geometry.Offset(invertedOffset);
                            cachedGeometry[i] = geometry;
                        }
                    }
                    this.Cache.Add(key, cachedGeometry, this.Cache.IsSerializable(key));
                }
                else if (key.StartsWith("HitTestArea"))
                {
                    Point2D pageOffset = (Point2D)CoordinateConverter.ContainerToPage(this, (Size2D)offset);
                    GraphicsPath gpath = (GraphicsPath)this.Cache[key];
                    // The unit is read from the key: the text after "HitTestArea_" up to the next
                    // underscore is parsed case-insensitively as a MeasurementUnitType. For
                    // example, "HitTestArea_Point_x" gives Point, and the page offset is converted
                    // to that unit before the path is translated.
                    string measureUnit = key.Substring("HitTestArea_".Length);
                    measureUnit = measureUnit.Substring(0, measureUnit.IndexOf("_"));
                    MeasurementUnitType unit = (MeasurementUnitType)Enum.Parse(typeof(MeasurementUnitType), measureUnit, true);
                    PointF pageOffsetF = pageOffset.ToPointF(unit);
                    Matrix m = new Matrix();
                    using (m)
                    {
                        m.Translate(pageOffsetF.X, pageOffsetF.Y);
                        gpath.Transform(m);
                    }
                    this.Cache.Add(key, gpath, this.Cache.IsSerializable(key));
                }
            }
        }

        /// <summary>
        /// When the element moves into a different container outside deserialization, keeps its
        /// placement in the world. It walks up the new container's Element chain, enqueues each
        /// container's transforms inverted and in reverse order, and adds up their angles. It then
        /// replays the transforms saved from the old container and restores the saved world
        /// location, with action recording off throughout.
        /// </summary>
        protected virtual void OnAddToContainer(IElementContainer container)
        {
            if (!container.Object.Deserializing)
            {
                Document document = null;
                if (container is Page)
                {
                    document = (container as Page).Document;
                }
                else if (container is ElementContainer)
                {
                    document = (container as ElementContainer).Document;
                }
                if (document != null)
                {
                    document.RecordingActions = false;
                }
                this.modifyingTransformQueue = true;
                try
                {
                    // Runs only when a previous container was recorded and differs from the new
                    // one; a first add leaves the transform queue untouched.
                    if (this.prevContainer != container && this.prevContainer != null)
                    {
                        Element cur = container as Element;
                        Angle angleAccumulated = Angle.Degree0;
                        while (cur != null)
                        {
                            if (!cur.IsTransformQueueEmpty)
                            {
                                ITransformOperation[] ops = cur.TransformQueue.ToArray();
                                for (int i = ops.Length - 1;i >= 0;i--)
                                {
                                    ITransformOperation op = ops[i];
                                    this.TransformQueue.Enqueue(op.Invert());
                                }
                            }
                            angleAccumulated += cur.Angle;
                            cur = cur.Container as Element;
                        }
                        if (this.prevContainerTransforms != null)
                        {
                            foreach (ITransformOperation op in this.prevContainerTransforms)
                            {
                                // Replay stops at the first rotation or flip that the element
                                // cannot perform, and all saved operations after it are dropped as
                                // well.
                                if (op is TransformRotate)
                                {
                                    // don't enqueue the rotation if the new basic rotation is not allowed
                                    TransformRotate opRot = op as TransformRotate;
                                    if (!this.CanRotate(opRot.Angle, opRot.OriginPoint))
                                    {
                                        break;
                                    }
                                }
                                if (op is TransformFlip)
                                {
                                    // don't enqueue the flip X if the new basic flip X is not allowed
                                    TransformFlip opFlip = op as TransformFlip;
                                    if ((opFlip.Type == FlipType.FlipX || opFlip.Type == FlipType.FlipXY) && !this.CanFlipX(opFlip.OriginPoint))
                                    {
                                        break;
                                    }
                                    if (opFlip.Type == FlipType.FlipY || opFlip.Type == FlipType.FlipXY)
                                    {
                                        if (!this.CanFlipY(opFlip.OriginPoint))
                                        {
                                            break;
                                        }
                                    }
                                }
                                this.TransformQueue.Enqueue(op);
                            }
                        }
                        // The angle gains the old container's angle if the element can rotate,
                        // minus the angles of the new container chain. For example, with an old
                        // container at 30° and a new chain at 10° + 5°, the angle rises by 15°.
                        this.angle += (this.CanRotate() ? this.prevContainerAngle : Angle.Empty) - angleAccumulated;
                        // BypassMoveCheck lets the saved world location be restored without the
                        // usual move check, and the finally block clears it even if setting
                        // Location throws.
                        this.BypassMoveCheck = true;
                        try
                        {
                            this.Location = container.WorldToContainer(this.prevLocationInContainer);
                        }
                        finally
                        {
                            this.BypassMoveCheck = false;
                        }
                        // The saved container state is released so a later add does not replay it.
                        this.prevContainer = null;
                        if (this.prevContainerTransforms != null)
                        {
                            this.prevContainerTransforms.Dispose();
                            this.prevContainerTransforms = null;
                        }
                    }
                }
                finally
                {
                    // The flag and document recording are restored even if the body throws.
                    this.modifyingTransformQueue = false;
                    if (document != null)
                    {
                        document.RecordingActions = true;
                    }
                }
            }
        }

        /// <summary>
        /// Empty by default; a virtual hook that subclasses can override to act once the element
        /// has been added to a container.
        /// </summary>
        protected virtual void OnAddToContainerComplete(IElementContainer container)
        {
        }



    }

}
