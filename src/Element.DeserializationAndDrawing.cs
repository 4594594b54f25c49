/*
 * Handles an element's side of container notifications, snapping a point onto the element outline,
 * copying cached geometry, deserialization and drawing. Container notifications arrive through
 * internal methods that drop cached geometry when no deserialization is in progress, then forward
 * to protected virtual hooks. The outline search first narrows a padding radius around the point,
 * then steps outward one pixel at a time, nearest candidate first, until a candidate lies on the
 * outline. Deserialize loads the data part on demand from a separate Data file, and
 * DeserializeObjectInfo reads version-gated fields before hooking events. Draw calls DrawShape,
 * DrawText and DrawPoints, and DrawPoints filters each kind of element point by selection state,
 * application settings and a selection-count threshold.
 */
namespace IxdaLio.DrariRix {
    using IxdaLio.DrariRix.Geometry2D;
    using IxdaLio.DrariRix.Measurement;
    using IxdaLio.Serialization;
    using System;
    using System.Collections;
    using System.ComponentModel;

    public abstract partial class Element : BaseObject, ITraversableHierarchicalObject, ICloneable {
        /// <summary>
        /// Cached geometry depends on where the element sits in its container chain, so these
        /// derived entries are dropped when the chain changes. Nothing is dropped while this
        /// element is deserializing or before FinalizedForContainer is set. The hook still runs in
        /// every case.
        /// </summary>
        internal void ContainerChainChanged() {
            if (!Deserializing && FinalizedForContainer) {
                IElementContainer topContainer = GetTopContainer();
                // With no top container there is no enclosing load to wait for, so the cache is
                // cleared. If the top container is still deserializing, the entries are left in
                // place.
                if (topContainer == null || !topContainer.Object.Deserializing) {
                    Cache.Remove("TransformMatrix", true);
                    Cache.Remove("FrameRectangle", false);
                    Cache.Remove("FrameRectangleBounds", true);
                    Cache.Remove("Bounds", false);
                    Cache.Remove("ElementGeometry", true);
                    Cache.Remove("ElementPointsBounds", true);
                    Cache.Remove("HitTestArea", true);
                    Cache.Remove("RenderArea", true);
                }
            }
            OnContainerChainChanged();
        }

        /// <summary>
        /// This and the other parameter-only container notifications below do nothing but forward
        /// to the matching protected virtual hook. They are internal, so only code inside the
        /// library can raise them, and subclasses react by overriding the hooks.
        /// </summary>
        internal void ContainerLayoutDirectionChanged(IElementContainer container) {
            OnContainerLayoutDirectionChanged(container);
        }

        internal void ContainerLayoutDirectionChanging(IElementContainer container) {
            OnContainerLayoutDirectionChanging(container);
        }

        internal void ContainerLayoutEngineChanged(IElementContainer container) {
            OnContainerLayoutEngineChanged(container);
        }

        internal void ContainerLayoutEngineChanging(IElementContainer container) {
            OnContainerLayoutEngineChanging(container);
        }

        internal void ContainerLayoutEnginePropertyChanged(IElementContainer container, PropertyChangedEventArgs e) {
            OnContainerLayoutEnginePropertyChanged(container, e);
        }

        internal void ContainerLayoutEnginePropertyChanging(IElementContainer container, PropertyChangedEventArgs e) {
            OnContainerLayoutEnginePropertyChanging(container, e);
        }

        internal void ContainerRoutingEngineChanged(IElementContainer container) {
            OnContainerRoutingEngineChanged(container);
        }

        internal void ContainerRoutingEngineChanging(IElementContainer container) {
            OnContainerRoutingEngineChanging(container);
        }

        internal void ContainerRoutingEnginePropertyChanged(IElementContainer container, PropertyChangedEventArgs e) {
            OnContainerRoutingEnginePropertyChanged(container, e);
        }

        internal void ContainerRoutingEnginePropertyChanging(IElementContainer container, PropertyChangedEventArgs e) {
            OnContainerRoutingEnginePropertyChanging(container, e);
        }

        /// <summary>
        /// A container move or resize changes the element's transform and hit area but not its own
        /// frame. Only those two cache entries are dropped, unless the top container is still
        /// deserializing.
        /// </summary>
        internal void ContainerSizePositionChanged(IElementContainer container) {
            IElementContainer topContainer = GetTopContainer();
            if (topContainer == null || !topContainer.Object.Deserializing) {
                Cache.Remove("TransformMatrix", true);
                Cache.Remove("HitTestArea", true);
            }
            OnContainerSizePositionChanged(container);
            // Glued points are told about the new position only if
            // PreservePageDataOnContainerChange is off and no undo or redo is in progress. When
            // Application is null, the operation counts as neither undo nor redo, so the
            // notification is sent.
            if (!PreservePageDataOnContainerChange && (Application == null || (Application.CurrentInteractiveOperation != InteractiveOperation.Undo && Application.CurrentInteractiveOperation != InteractiveOperation.Redo))) {
                NotifyGluedElementPointsPositionChanged(true);
            }
        }

        internal void ContainerSizePositionChanging(IElementContainer container) {
            OnContainerSizePositionChanging(container);
        }

        /// <summary>
        /// The hook runs first, then the transform cache is dropped, unless the container is
        /// deserializing. The size/position event is raised last, so its handlers read a freshly
        /// computed matrix.
        /// </summary>
        internal void ContainerTransformQueueChanged(IElementContainer container) {
            OnContainerTransformQueueChanged(container);
            if (!container.Object.Deserializing) {
                Cache.Remove("TransformMatrix", true);
            }
            RaiseSizePositionChangedEvent();
        }

        /// <summary>
        /// Mirrors ContainerTransformQueueChanged: the hook runs, then the changing event is
        /// raised. No cache work is done before the change.
        /// </summary>
        internal void ContainerTransformQueueChanging(IElementContainer container) {
            OnContainerTransformQueueChanging(container);
            RaiseSizePositionChangingEvent();
        }

        /// <summary>
        /// Returns whether the operation performed successfully
        /// </summary>
        public virtual bool ConvertToClosestLocationOnGeometryOutline(ref Geometry2D.Point2D point, MeasurementUnit padWidth) {
            // A negative padWidth skips to the ArgumentException at the end. Zero is accepted.
            if (!(padWidth < MeasurementUnit.Empty)) {
                IGeometryPrimitive[] geometry = GetGeometry(false);
                // The point and each primitive are both converted world-to-page, so every
                // ContainsOnOutline test compares values in the same page space.
                Geometry2D.Point2D invertedPoint = GetInvertedPoint(point);
                invertedPoint = CoordinateConverter.WorldToPage(this, invertedPoint);
                bool noPrimitiveHit = true;
                // One screen pixel expressed in points. It is the smallest pad, the step used to
                // shrink the pad, and the offset between neighbouring candidates.
                MeasurementUnit onePixel = UnitPixel.FromPixel(1.0, MeasurementUnitType.Point);
                // First phase: find whether any primitive's outline lies within 2*padWidth of the
                // point, and shrink padWidth to the smallest tolerance that still reaches it.
                foreach (IGeometryPrimitive geometryPrimitive in geometry) {
                    // Once a hit has been found and the pad is already down to one pixel, the
                    // remaining primitives cannot shrink it further, so the loop stops.
                    if (!noPrimitiveHit && padWidth <= onePixel) {
                        break;
                    }
                    IGeometryPrimitive pagePrimitive = CoordinateConverter.WorldToPage(this, geometryPrimitive);
                    if (pagePrimitive.ContainsOnOutline(invertedPoint, 2.0 * padWidth)) {
                        MeasurementUnit halfPad;
                        // Halves the pad while the half is still above one pixel and still reaches
                        // the outline. Example: padWidth 8 px, hits at 4 px and at 2 px, then the
                        // half of 1 px is not above one pixel, so padWidth ends at 2 px.
                        while ((halfPad = padWidth / 2.0) > onePixel && pagePrimitive.ContainsOnOutline(invertedPoint, 2.0 * halfPad)) {
                            padWidth = halfPad;
                        }
                        noPrimitiveHit = false;
                    }
                    // Primitives created by the conversion are disposed. A primitive the converter
                    // returned unchanged still belongs to the geometry array and is kept.
                    if (pagePrimitive is IDisposable && pagePrimitive != geometryPrimitive) {
                        (pagePrimitive as IDisposable).Dispose();
                    }
                }
                // Second phase: a best-first search. The SortedList keeps candidates ordered by
                // key, so index 0 is always the candidate nearest the original point.
                if (!noPrimitiveHit) {
                    SortedList sortedList = new SortedList();
                    sortedList.Add(MeasurementUnit.Empty, new HitTestPoint(point, padWidth, HitTestDirection.All));
                    // Converts a one-pixel step in page space into container units, the units that
                    // Offset applies to candidate locations.
                    Size2D size2D = CoordinateConverter.PageToContainer(this, new Geometry2D.Size2D(onePixel, onePixel));
                    while (sortedList.Count > 0) {
                        HitTestPoint hitTestPoint = (HitTestPoint)sortedList.GetByIndex(0);
                        sortedList.RemoveAt(0);
                        Geometry2D.Point2D location = hitTestPoint.Location;
                        MeasurementUnit candidatePad = hitTestPoint.PadWidth;
                        bool outlineOutOfReach = true;
                        invertedPoint = GetInvertedPoint(location);
                        invertedPoint = CoordinateConverter.WorldToPage(this, invertedPoint);
                        foreach (IGeometryPrimitive geometryPrimitive in geometry) {
                            IGeometryPrimitive pagePrimitive = CoordinateConverter.WorldToPage(this, geometryPrimitive);
                            // A candidate exactly on any outline, with no tolerance, is the
                            // answer. It is written back through the ref parameter and the search
                            // stops.
                            if (pagePrimitive.ContainsOnOutline(invertedPoint)) {
                                if (pagePrimitive is IDisposable && pagePrimitive != geometryPrimitive) {
                                    (pagePrimitive as IDisposable).Dispose();
                                }
                                point = location;
                                return true;
                            }
                            // Records whether some outline still lies within the candidate's own
                            // pad. If none does, no neighbours are added for this candidate.
                            if (outlineOutOfReach && candidatePad > onePixel && pagePrimitive.ContainsOnOutline(invertedPoint, 2.0 * candidatePad)) {
                                outlineOutOfReach = false;
                            }
                            if (pagePrimitive is IDisposable && pagePrimitive != geometryPrimitive) {
                                (pagePrimitive as IDisposable).Dispose();
                            }
                        }
                        // Each step outward reduces the pad by one pixel, which bounds the search
                        // depth. The first candidate reached with a pad of one pixel or less that
                        // is not on an outline ends the whole search with false, even if other
                        // candidates are still queued.
                        if (candidatePad <= onePixel) {
                            return false;
                        }
                        if (!outlineOutOfReach) {
                            MeasurementUnit nextPad = candidatePad - onePixel;
                            // Straight directions only continue straight. Diagonal neighbours
                            // carry both adjacent straight directions plus the diagonal, so the
                            // search fans out in a quarter-plane without revisiting the way it
                            // came.
                            HitTestDirection nextAnalyzedLocations = hitTestPoint.NextAnalyzedLocations;
                            if ((nextAnalyzedLocations & HitTestDirection.Right) == HitTestDirection.Right) {
                                Geometry2D.Point2D neighbour = location;
                                neighbour.Offset(new Geometry2D.Point2D(size2D.Width, MeasurementUnit.Empty));
                                // The key is the distance in inches from the caller's original
                                // point, not from the current candidate. Candidates are therefore
                                // taken nearest to where the caller asked.
                                double distance = new Line(point, neighbour).Length.Inch;
                                // SortedList rejects duplicate keys, so an equal distance is
                                // nudged up by a thousandth of a pixel until it is unique. The
                                // ordering is barely affected.
                                while (sortedList.ContainsKey(distance)) {
                                    distance += onePixel.Inch / 1000.0;
                                }
                                sortedList.Add(distance, new HitTestPoint(neighbour, nextPad, HitTestDirection.Right));
                            }
                            if ((nextAnalyzedLocations & HitTestDirection.Left) == HitTestDirection.Left) {
                                Geometry2D.Point2D neighbour = location;
                                neighbour.Offset(new Geometry2D.Point2D(-size2D.Width, MeasurementUnit.Empty));
                                double distance = new Line(point, neighbour).Length.Inch;
                                while (sortedList.ContainsKey(distance)) {
                                    distance += onePixel.Inch / 1000.0;
                                }
                                sortedList.Add(distance, new HitTestPoint(neighbour, nextPad, HitTestDirection.Left));
                            }
                            if ((nextAnalyzedLocations & HitTestDirection.Bottom) == HitTestDirection.Bottom) {
                                Geometry2D.Point2D neighbour = location;
                                neighbour.Offset(new Geometry2D.Point2D(MeasurementUnit.Empty, size2D.Height));
                                double distance = new Line(point, neighbour).Length.Inch;
                                while (sortedList.ContainsKey(distance)) {
                                    distance += onePixel.Inch / 1000.0;
                                }
                                sortedList.Add(distance, new HitTestPoint(neighbour, nextPad, HitTestDirection.Bottom));
                            }
                            if ((nextAnalyzedLocations & HitTestDirection.Top) == HitTestDirection.Top) {
                                Geometry2D.Point2D neighbour = location;
                                neighbour.Offset(new Geometry2D.Point2D(MeasurementUnit.Empty, -size2D.Height));
                                double distance = new Line(point, neighbour).Length.Inch;
                                while (sortedList.ContainsKey(distance)) {
                                    distance += onePixel.Inch / 1000.0;
                                }
                                sortedList.Add(distance, new HitTestPoint(neighbour, nextPad, HitTestDirection.Top));
                            }
                            if ((nextAnalyzedLocations & HitTestDirection.BottomRight) == HitTestDirection.BottomRight) {
                                Geometry2D.Point2D neighbour = location;
                                neighbour.Offset(new Geometry2D.Point2D(size2D.Width, size2D.Height));
                                double distance = new Line(point, neighbour).Length.Inch;
                                while (sortedList.ContainsKey(distance)) {
                                    distance += onePixel.Inch / 1000.0;
                                }
                                // The BottomRight neighbour may later expand right, down and
                                // bottom-right. The other diagonal cases below follow the same
                                // pattern.
                                sortedList.Add(distance, new HitTestPoint(neighbour, nextPad, HitTestDirection.Right | HitTestDirection.Bottom | HitTestDirection.BottomRight));
                            }
                            if ((nextAnalyzedLocations & HitTestDirection.TopLeft) == HitTestDirection.TopLeft) {
                                Geometry2D.Point2D neighbour = location;
                                neighbour.Offset(new Geometry2D.Point2D(-size2D.Width, -size2D.Height));
                                double distance = new Line(point, neighbour).Length.Inch;
                                while (sortedList.ContainsKey(distance)) {
                                    distance += onePixel.Inch / 1000.0;
                                }
                                sortedList.Add(distance, new HitTestPoint(neighbour, nextPad, HitTestDirection.Left | HitTestDirection.Top | HitTestDirection.TopLeft));
                            }
                            if ((nextAnalyzedLocations & HitTestDirection.BottomLeft) == HitTestDirection.BottomLeft) {
                                Geometry2D.Point2D neighbour = location;
                                neighbour.Offset(new Geometry2D.Point2D(-size2D.Width, size2D.Height));
                                double distance = new Line(point, neighbour).Length.Inch;
                                while (sortedList.ContainsKey(distance)) {
                                    distance += onePixel.Inch / 1000.0;
                                }
                                sortedList.Add(distance, new HitTestPoint(neighbour, nextPad, HitTestDirection.Left | HitTestDirection.Bottom | HitTestDirection.BottomLeft));
                            }
                            if ((nextAnalyzedLocations & HitTestDirection.TopRight) == HitTestDirection.TopRight) {
                                Geometry2D.Point2D neighbour = location;
                                neighbour.Offset(new Geometry2D.Point2D(size2D.Width, -size2D.Height));
                                double distance = new Line(point, neighbour).Length.Inch;
                                while (sortedList.ContainsKey(distance)) {
                                    distance += onePixel.Inch / 1000.0;
                                }
                                sortedList.Add(distance, new HitTestPoint(neighbour, nextPad, HitTestDirection.Right | HitTestDirection.Top | HitTestDirection.TopRight));
                            }
                        }
                    }
                }
                // Reached when no outline lay within the padding at all, or when the queue ran
                // empty before an exact hit.
                return false;
            }
            throw new ArgumentException("Specified padding value must not be negative", "padWidth");
        }

        /// <summary>
        /// Copies only the rectangle-valued geometry entries: FrameRectangle and Bounds by exact
        /// key, and FrameRectangleBounds, ElementPointsBounds and RenderArea by key prefix, which
        /// also covers any suffixed variants. Each copied entry keeps the serializable flag it had
        /// in the source cache.
        /// </summary>
        protected void CopyCachedGeometry(Element elementTo) {
            if (elementTo == null) {
                throw new ArgumentNullException("elementTo");
            }
            // The key list is copied to an array first, so the loop runs over a fixed snapshot of
            // the keys.
            System.Collections.Specialized.StringCollection entries = this.Cache.GetAllEntries();
            string[] allEntries = new string[entries.Count];
            entries.CopyTo(allEntries, 0);
            foreach (string text in allEntries) {
                if (text == "FrameRectangle") {
                    Geometry2D.Rectangle2D value = (Geometry2D.Rectangle2D)Cache[text];
                    elementTo.Cache.Add(text, value, Cache.IsSerializable(text));
                } else if (text == "Bounds") {
                    Geometry2D.Rectangle2D value = (Geometry2D.Rectangle2D)Cache[text];
                    elementTo.Cache.Add(text, value, Cache.IsSerializable(text));
                } else if (text.StartsWith("FrameRectangleBounds")) {
                    Rectangle2D value = (Rectangle2D)Cache[text];
                    elementTo.Cache.Add(text, value, Cache.IsSerializable(text));
                } else if (text.StartsWith("ElementPointsBounds")) {
                    Rectangle2D value = (Rectangle2D)Cache[text];
                    elementTo.Cache.Add(text, value, Cache.IsSerializable(text));
                } else if (text.StartsWith("RenderArea")) {
                    Rectangle2D value = (Rectangle2D)Cache[text];
                    elementTo.Cache.Add(text, value, Cache.IsSerializable(text));
                }
            }
        }
        /// <summary>
        /// Order matters here. CloneInternals copies state first, then ClearCache empties whatever
        /// cache the target holds. Only the geometry rectangles from the source are then restored,
        /// so every other cached value is recomputed for the target.
        /// </summary>
        protected internal static void CopyInternalData(Element elementFrom, Element elementTo) {
            if (elementFrom == null) {
                throw new ArgumentNullException("elementFrom");
            }
            if (elementTo == null) {
                throw new ArgumentNullException("elementTo");
            }
            elementFrom.CloneInternals(elementTo, false);
            elementTo.ClearCache();
            elementFrom.CopyCachedGeometry(elementTo);
        }
        /// <summary>
        /// Create a new dynamic connection point for the specified host point that lies on the element outline
        /// </summary>
        protected virtual ConnectionPoint CreateDynamicConnectionPoint(Geometry2D.Point2D point) {
            // The point is expressed as an offset from the frame centre in percent of the frame
            // size. Example: frame 40 mm wide, point 10 mm right of centre, 10/40 = 0.25, times
            // 100 = 25 along X.
            Geometry2D.Point2D invertedPoint = GetInvertedPoint(point);
            Geometry2D.Rectangle2D frameRectangle = FrameRectangle;
            Geometry2D.Point2D center = frameRectangle.Center;
            MeasurementUnit offsetX = invertedPoint.X - center.X;
            MeasurementUnit offsetY = invertedPoint.Y - center.Y;
            // The resulting point is an input/output connection point anchored at the middle
            // centre, so it keeps the same relative position when the element is resized.
            return new DynamicConnectionPoint(ConnectionPointType.InputOutput, ElementPointPositionType.MiddleCenter, new Geometry2D.Point2DExtended(new MeasurementUnitExtended(new UnitPercentage(offsetX.Millimeter / frameRectangle.Width.Millimeter) * 100.0), new MeasurementUnitExtended(new UnitPercentage(offsetY.Millimeter / frameRectangle.Height.Millimeter) * 100.0)), true);
        }
        [Description("Deserializes the requested parts.")]
        public override void Deserialize(StructuredDeserializationArchive archive, int parts) {
            base.Deserialize(archive, parts);
            DocumentFile documentFile = null;
            try {
                // Bit 2 marks the data part. It is loaded only if the caller asked for it and it
                // has not been loaded yet, so repeated calls do not read it twice. Once read, it
                // is flagged as deserialized and no longer dirty.
                if ((parts & 2) == 2 && (DeserializedParts & 2) != 2) {
                    // The data part lives in a separate Data file next to the object info file. It
                    // is read through a new archive that shares the same context.
                    documentFile = archive.Context.ObjectInfoFile.Parent.OpenFile("Data");
                    StructuredDeserializationArchive dataArchive = new StructuredDeserializationArchive(documentFile.Stream, archive.Context);
                    DeserializeData(dataArchive);
                    DeserializedParts |= 2;
                    DirtyParts &= ~2;
                }
            } finally {
                // The data file is closed even if DeserializeData throws. It is null when the data
                // part was skipped.
                documentFile?.Close();
            }
        }
        [Description("Deserializes the data part for the element.")]
        protected virtual void DeserializeData(StructuredDeserializationArchive archive) {
        }
        [Description("Deserializes the object info part for the element.")]
        protected override void DeserializeObjectInfo(StructuredDeserializationArchive archive) {
            base.DeserializeObjectInfo(archive);
            // Every read below must match the order in which the fields were written for the
            // stored version. Version checks add or skip fields, and moving any read shifts all
            // the fields after it.
            int version = archive.ReadVersion(1, 0, 0, 9);
            container = (archive.ReadObject() as IElementContainer);
            if (version >= DottedVersion.BuildVersion(1, 0, 0, 7)) {
                if (archive.ReadBoolean()) {
                    string name;
                    if (version >= DottedVersion.BuildVersion(1, 0, 0, 8)) {
                        name = archive.ReadHashedString();
                    } else {
                        name = archive.ReadString();
                    }
                    style = (archive.ReadObject() as Style).CreateShare(name);
                } else {
                    style = archive.ReadObject() as Style;
                }
            } else {
                style = archive.ReadObject() as Style;
            }
            ownsStyle = true;
            if (version >= DottedVersion.BuildVersion(1, 0, 0, 4)) {
                ownsStyle = archive.ReadBoolean();
                if (version == DottedVersion.BuildVersion(1, 0, 0, 4)) {
                    ownsStyle = true;
                }
            }
            if (version < DottedVersion.BuildVersion(1, 0, 0, 9)) {
                behaviorNeedsSerialization = true;
                behavior = (archive.ReadObject() as ElementBehavior);
            } else {
                behaviorNeedsSerialization = archive.ReadBoolean();
                if (behaviorNeedsSerialization) {
                    behavior = (archive.ReadObject() as ElementBehavior);
                } else {
                    behavior = BuildBehavior();
                }
            }
            text = archive.ReadString();
            tooltip = archive.ReadString();
            if (version < DottedVersion.BuildVersion(1, 0, 0, 9)) {
                angle = DomSerializationHelper.ReadAngle(archive);
            } else if (!archive.ReadBoolean()) {
                angle = DomSerializationHelper.ReadAngle(archive);
            }
            if (version < DottedVersion.BuildVersion(1, 0, 0, 9)) {
                transformQueue = (archive.ReadObject() as TransformOperationQueue);
            } else if (!archive.ReadBoolean()) {
                transformQueue = (archive.ReadObject() as TransformOperationQueue);
            }
            if (version < DottedVersion.BuildVersion(1, 0, 0, 1)) {
                archive.ReadObject();
            }
            if (version < DottedVersion.BuildVersion(1, 0, 0, 9)) {
                layers = (archive.ReadObject() as ElementLayerCollection);
            } else if (!archive.ReadBoolean()) {
                layers = (archive.ReadObject() as ElementLayerCollection);
            }
            masterLayer = (archive.ReadObject() as Layer);
            visible = archive.ReadBoolean();
            if (version < DottedVersion.BuildVersion(1, 0, 0, 2)) {
                archive.ReadBoolean();
                archive.ReadBoolean();
            }
            pinPointNeedsSerialization = archive.ReadBoolean();
            if (pinPointNeedsSerialization) {
                pinPoint = (archive.ReadObject() as ElementPinPoint);
            }
            connectionPointsNeedSerialization = archive.ReadBoolean();
            if (connectionPointsNeedSerialization) {
                connectionPoints = (archive.ReadObject() as ConnectionPointCollection);
            }
            plugPointsNeedSerialization = archive.ReadBoolean();
            if (plugPointsNeedSerialization) {
                plugPoints = (archive.ReadObject() as PlugPointCollection);
            }
            widthUnitType = archive.ReadInt32();
            heightUnitType = archive.ReadInt32();
            locationXUnitType = archive.ReadInt32();
            locationYUnitType = archive.ReadInt32();
            if (version < DottedVersion.BuildVersion(1, 0, 0, 3)) {
                usingTemporaryStyle = false;
            } else {
                usingTemporaryStyle = archive.ReadBoolean();
            }
            if (version >= DottedVersion.BuildVersion(1, 0, 0, 5)) {
                opacity = archive.ReadSingle();
            }
            if (version <= DottedVersion.BuildVersion(1, 0, 0, 5)) {
                Cache.Remove("Bounds", false);
                Cache.Remove("RenderArea", true);
            }
            if (version < DottedVersion.BuildVersion(1, 0, 0, 9) && Cache.Contains("HasVisibleElementPoints")) {
                bool value = (bool)Cache["HasVisibleElementPoints"];
                Cache.Remove("HasVisibleElementPoints");
                string item = "HasVisibleElementPoints_" + typeof(ElementPoint).Name + "_Normal";
                Cache.Add(item, value, true);
            }
            // Events are hooked only after every field has been read, so handlers attach to the
            // deserialized objects rather than to earlier defaults.
            HookStyleEvents();
            HookBehaviorEvents();
            HookTransformQueueEvents();
            HookPinPointEvents();
            HookConnectionPointsEvents();
            HookResizeHandlesEvents();
            HookRotationPointsEvents();
            HookControlPointsEvents();
            HookPlugPointsEvents();
            HookLayersEvents();
        }
        /// <summary>
        /// Requires a connection point owned by this element and a non-null plug point owned by a
        /// different element. Only then is the hook called.
        /// </summary>
        internal void DisconnectedFromPlugPoint(ConnectionPoint connectionPoint, PlugPoint plugPoint) {
            if (connectionPoint == null) {
                throw new ArgumentNullException("connectionPoint");
            }
            if (connectionPoint.Owner != this) {
                throw new ArgumentException("Specified connection point must be owned by this element", "connectionPoint");
            }
            if (plugPoint == null) {
                throw new ArgumentNullException("plugPoint");
            }
            if (plugPoint.Owner == this) {
                throw new ArgumentException("Specified plug point cannot be owned by this element", "plugPoint");
            }
            OnDisconnectedFromPlugPoint(connectionPoint, plugPoint);
        }
        /// <summary>
        /// Runs the same ownership checks as DisconnectedFromPlugPoint before the disconnection
        /// takes place.
        /// </summary>
        internal void DisconnectingFromPlugPoint(ConnectionPoint connectionPoint, PlugPoint plugPoint) {
            if (connectionPoint == null) {
                throw new ArgumentNullException("connectionPoint");
            }
            if (connectionPoint.Owner != this) {
                throw new ArgumentException("Specified connection point must be owned by this element", "connectionPoint");
            }
            if (plugPoint == null) {
                throw new ArgumentNullException("plugPoint");
            }
            if (plugPoint.Owner == this) {
                throw new ArgumentException("Specified plug point cannot be owned by this element", "plugPoint");
            }
            OnDisconnectingFromPlugPoint(connectionPoint, plugPoint);
        }
        virtual protected void Draw(IRenderEngine engine) {
            RaiseDrawingEvent(engine);
            // During a selection-attributes pass, only points and frames are drawn, so the shape
            // and text are skipped.
            if (!engine.RenderSelectionAttributes) {
                DrawShape(engine);
                DrawText(engine);
            }
            // Points are drawn only when an application exists and shows some attributes. Devices
            // named Overview, Printer or Image, compared without regard to case, never get them.
            if (Application != null && Application.ShowElementAttributes != 0 && string.Compare(engine.DeviceName, "Overview", true) != 0 && string.Compare(engine.DeviceName, "Printer", true) != 0 && string.Compare(engine.DeviceName, "Image", true) != 0) {
                DrawPoints(engine);
            }
            RaiseDrawCompleteEvent(engine);
        }
        virtual protected void DrawFrame(IRenderEngine engine) {
            IRenderGraphics graphics = engine.Graphics;
            // Frames are not drawn in the shadow pass.
            if (!graphics.RenderShadow) {
                graphics.OutlineProperties = FrameOutlineProperties;
                // The element at the last index of the page's selection is the most recently
                // selected and gets its own frame colour.
                if (Selected && Page.SelectedElements.IndexOf(this) == Page.SelectedElements.Count - 1) {
                    graphics.OutlineProperties.Color = FrameLastSelectedColor;
                } else {
                    graphics.OutlineProperties.Color = FrameNormalColor;
                }
                Geometry2D.Rectangle2D frameRectangle = FrameRectangle;
                ZoomLevel zoomLevel = (ZoomLevel)graphics.ZoomLevel;
                // Above 100% zoom, the outline weight is converted with ZoomedToOriginal. At 100%
                // or below it stays unchanged.
                if (zoomLevel.Value > 100.0) {
                    graphics.OutlineProperties.Weight = new LineWeight(zoomLevel.ZoomedToOriginal(graphics.OutlineProperties.Weight.Weight));
                }
                Rendering.DrawRectangle(engine, frameRectangle);
            }
        }
        virtual protected void DrawPoints(IRenderEngine engine) {
            IRenderGraphics graphics = engine.Graphics;
            // Outside the shadow pass, the condition holds exactly when RenderSelectionAttributes
            // equals Selected. Selected elements get their points in the selection-attributes
            // pass, and unselected ones in the normal pass.
            if (!graphics.RenderShadow && ((!engine.RenderSelectionAttributes || Selected) && (!(!engine.RenderSelectionAttributes & Selected)))) {
                float opacity = graphics.Opacity;
                // Points are drawn fully opaque whatever the element's opacity. The saved value is
                // restored at the end.
                graphics.Opacity = 1f;
                // Without an application, every attribute kind is allowed here. This differs from
                // Draw, which skips DrawPoints when Application is null.
                ShowElementAttributes showElementAttributes = (Application == null) ? ShowElementAttributes.All : Application.ShowElementAttributes;
                if (HasVisibleFrame() && (showElementAttributes & ShowElementAttributes.Frame) != 0) {
                    DrawFrame(engine);
                }
                if (HasVisibleElementPoints() && (showElementAttributes & ShowElementAttributes.AllPoints) != 0) {
                    bool overThreshold = false;
                    // When a selected element is part of a selection larger than the page
                    // threshold, handles, rotation points, the pin point and control points are
                    // skipped. Connection and plug points are still drawn.
                    if (Selected && Page != null && Page.UseSelectedElementThreshold && Page.SelectedElements.Count > Page.SelectedElementThreshold) {
                        overThreshold = true;
                    }
                    if (HasVisibleElementPoints(typeof(ConnectionPoint)) && (showElementAttributes & ShowElementAttributes.ConnectionPoints) != 0) {
                        foreach (ConnectionPoint connectionPoint in ConnectionPoints) {
                            if (connectionPoint.Visible) {
                                connectionPoint.Render(engine);
                            }
                        }
                    }
                    if (!overThreshold && HasVisibleElementPoints(typeof(ResizeHandle)) && (showElementAttributes & ShowElementAttributes.ResizeHandles) != 0) {
                        foreach (ResizeHandle resizeHandle in ResizeHandles) {
                            if (resizeHandle.Visible) {
                                resizeHandle.Render(engine);
                            }
                        }
                    }
                    if (!overThreshold && HasVisibleElementPoints(typeof(RotationPoint)) && (showElementAttributes & ShowElementAttributes.RotationPoints) != 0) {
                        foreach (RotationPoint rotationPoint in RotationPoints) {
                            if (rotationPoint.Visible) {
                                rotationPoint.Render(engine);
                            }
                        }
                    }
                    if (!overThreshold && HasVisibleElementPoints(typeof(ElementPinPoint)) && (showElementAttributes & ShowElementAttributes.PinPoint) != 0 && PinPoint.Visible) {
                        PinPoint.Render(engine);
                    }
                    if (HasVisibleElementPoints(typeof(PlugPoint)) && (showElementAttributes & ShowElementAttributes.PlugPoints) != 0) {
                        foreach (PlugPoint plugPoint in PlugPoints) {
                            if (plugPoint.Visible) {
                                plugPoint.Render(engine);
                            }
                        }
                    }
                    if (!overThreshold && HasVisibleElementPoints(typeof(ControlPoint)) && (showElementAttributes & ShowElementAttributes.AllControlPoints) != 0) {
                        // A control point kind is shown only if both the behavior's mask for the
                        // current state (selected or normal) and the application's mask include
                        // it. Geometry control points are those implementing
                        // IGeometryControlPoint, and all others count as custom.
                        bool showCustom = (((Selected ? Behavior.ShowInSelectedState : Behavior.ShowInNormalState) & ShowElementAttributes.CustomControlPoints) != 0) && (showElementAttributes & ShowElementAttributes.CustomControlPoints) != 0;
                        bool showGeometry = (((Selected ? Behavior.ShowInSelectedState : Behavior.ShowInNormalState) & ShowElementAttributes.GeometryControlPoints) != 0) && (showElementAttributes & ShowElementAttributes.GeometryControlPoints) != 0;
                        foreach (ControlPoint controlPoint in ControlPoints) {
                            bool isGeometryPoint = controlPoint is IGeometryControlPoint;
                            if (((showGeometry && isGeometryPoint) || (showCustom && !isGeometryPoint)) && controlPoint.Visible) {
                                controlPoint.Render(engine);
                            }
                        }
                    }
                }
                graphics.Opacity = opacity;
            }
        }
        virtual protected internal void DrawShape(IRenderEngine engine) {
        }
    }
}
