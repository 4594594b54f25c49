/*
 * Wraps a GDI+ GraphicsPath together with the measurement unit its coordinates are in and a closed
 * flag, and exposes it as a 1D geometry primitive. Hit tests and bounds go to GenericGeometry2D,
 * while transforms, scaling, unit conversion and rendering work directly on the wrapped path. When
 * a caller uses a different unit, coordinates are multiplied by the Scale ratio between one unit
 * of each type. Changes made through Add, CopyFrom, Offset, Closed and the GraphicsPath setter are
 * bracketed by PropertyChanging and PropertyChanged, and both events are held back while
 * Deserializing is true. A path counts as empty when the wrapped path is null or has no points,
 * and most members return early or return false in that case.
 */
using IxdaLio.Serialization;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using IxdaLio.DrariRix.Measurement;
using System.Xml.Serialization;

namespace IxdaLio.DrariRix.Geometry2D
{

    /// <summary>
    /// Represents a freeform path composed of lines and curves.
    /// </summary>
    [DefaultEvent("PropertyChanged"), DefaultProperty("GraphicsPath")]
    public class Path : IGeometry1DPrimitive, IGeometryPrimitive, ICloneable, IDisposable, IInlineSerialization
    {

        #region Fields

        // Indicates that the path is closed.
        private bool closed;

        // The deserializing flag for deserialization.
        [Description("The deserializing flag for deserialization.")]
        private bool deserializing;

        // Indicates that the object has been disposed.
        private bool disposed;

        // The GraphicsPath object.
        private GraphicsPath graphicsPath;

        // The unitType of coordinates used in the graphicsPath.
        private MeasurementUnitType unitType;

        #endregion

        #region Events

        /// <summary>
        /// The PropertyChanged event, raised after any object property value has been changed.
        /// </summary>
        [Description("The PropertyChanged event, raised after any object property value has been changed.")]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The PropertyChanging event, raised when any object property value is about to be changed.
        /// </summary>
        [Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
        public event PropertyChangedEventHandler PropertyChanging;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public Path()
        {
            // Leaves the wrapped path null, so the new instance reports IsEmpty until a path is
            // assigned; the static Empty property returns instances built here.
            graphicsPath = null;
            unitType = MeasurementUnitType.Millimeter;
            closed = false;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        private Path(StructuredDeserializationArchive archive)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Path(MeasurementUnitType unitType, bool closed)
        {
            // Starts with a real but pointless Winding-mode path, so the instance is empty but
            // still non-null, which lets Add append to it.
            graphicsPath = new GraphicsPath(FillMode.Winding);
            this.unitType = unitType;
            this.closed = closed;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Path(GraphicsPath graphicsPath, MeasurementUnitType unitType, bool closed)
        {
            // A null path is rejected here; Clone reaches this check too, because it passes the
            // current wrapped path through this constructor.
            if (graphicsPath == null)
            {
                throw new ArgumentNullException("graphicsPath");
            }
            // Stores a copy, so the caller keeps ownership of the argument and later in-place
            // transforms on this instance never alter it.
            this.graphicsPath = graphicsPath.Clone() as GraphicsPath;
            this.unitType = unitType;
            this.closed = closed;
        }


        #endregion

        #region Methods

        /// <summary>
        /// Adds the path of the primitive id the current path.
        /// </summary>
        public void Add(IGeometryPrimitive primitive)
        {

            // The primitive writes into this instance's own GraphicsPath, so a null primitive is
            // rejected before any event is raised.
            if (primitive == null)
            {
                throw new ArgumentNullException("primitive");
            }

            // Changing is raised before the primitive appends its figures, so listeners still see
            // the old geometry.
            RaisePropertyChangingEvent("GraphicsPath");

            // The primitive is appended in this path's unit type and is not flattened, so curves
            // stay curves.
            primitive.AddToGraphicsPath(GraphicsPath, unitType, false);
            // Closing the figure makes the next appended primitive start a new figure instead of
            // continuing this one; each Add therefore adds at least one more subpath, which
            // IsComplex counts.
            GraphicsPath.CloseFigure();

            RaisePropertyChangedEvent("GraphicsPath");

        }

        /// <summary>
        /// Appends this path to the specified graphics path.
        /// </summary>
        public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType)
        {
            // Convenience overload: appends without flattening.
            AddToGraphicsPath(path, unitType, false);
        }

        /// <summary>
        /// Appends this path to the specified graphics path.
        /// </summary>
        public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType, bool flatten)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // An empty path appends nothing, and the target is left without a new marker.
            if (IsEmpty)
            {
                return;
            }

            if (flatten)
            {
                // Flattening is delegated in full to GenericGeometry2D, which takes care of the
                // unit conversion itself, so the code below is skipped.
                GenericGeometry2D.AddToGraphicsPathAndFlatten(this, path, unitType);
                return;
            }

            if (this.GraphicsPath.PointCount <= 0)
            {
                return;
            }

            // When the target unit differs, a clone is converted, so this instance's coordinates
            // and unit stay as they are.
            if (unitType != this.unitType)
            {
                Path flattened = (Path)this.Clone();
                // The clone is disposed once its points have been appended to the target.
                using (flattened)
                {
                    flattened.SetUnitType(unitType);
                    // connect is false, so the appended figure is not joined to whatever figure
                    // the target ended with.
                    path.AddPath(flattened.GraphicsPath, false);
                }
            }
            else
            {
                // Same unit: the points are appended as they are, with no scaling.
                path.AddPath(this.GraphicsPath, false);
            }

            // Puts a marker at the end of the appended data, so the target's contributions can be
            // told apart with a GraphicsPathIterator.
            path.SetMarkers();

        }

        /// <summary>
        /// Creates and returns a clone of the object.
        /// </summary>
        public Object Clone()
        {
            // Goes through the copying constructor, so the clone gets its own GraphicsPath and
            // keeps the unit type and closed flag.
            return new Path(GraphicsPath, unitType, closed);
        }

        /// <summary>
        /// Determines whether the specified point is inside this geometry primitive.
        /// </summary>
        public bool Contains(Point2D point)
        {
            // An empty path contains no point; otherwise the test is done by GenericGeometry2D.
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.Contains(this, point);
        }

        /// <summary>
        /// Determines whether the specified point is inside this geometry primitive.
        /// </summary>
        public bool Contains(Point2D point, IMeasurementUnit outlineWeight)
        {
            // Same as the overload above, but the outline weight is passed on so the test can
            // account for stroke width.
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.Contains(this, point, outlineWeight);
        }

        /// <summary>
        /// Determines whether the specified point is on the outline of this geometry primitive.
        /// </summary>
        public bool ContainsOnOutline(Point2D point)
        {
            // An empty path has no outline, so every point is reported as off it.
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.ContainsOnOutline(this, point);
        }

        /// <summary>
        /// Determines whether the specified point is on the outline of this geometry primitive.
        /// </summary>
        public bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
        {
            // Same as the overload above, with the outline weight passed on to GenericGeometry2D.
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
        }

        /// <summary>
        /// Copies the state of the specified source object to the current object.
        /// </summary>
        public void CopyFrom(Path source)
        {
            // Rejecting null here also covers the interface overload, which passes null for any
            // primitive that is not a Path.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Copying from itself is skipped, so no events fire and the path is not swapped for a
            // clone of itself.
            if (source != this)
            {

                RaisePropertyChangingEvent("GraphicsPath");

                if (this.graphicsPath != null)
                {
                    // The replaced path is handed to DisposableObjects with this instance as owner
                    // instead of being disposed here.
                    DisposableObjects.AddDisposableObject(this, this.graphicsPath, false);
                }
                // A clone is stored, so source and target never share one GraphicsPath.
                this.graphicsPath = source.GraphicsPath.Clone() as GraphicsPath;

                // closed and unitType are copied straight into the fields, so only the
                // GraphicsPath notifications are raised for the whole copy.
                this.closed = source.closed;

                this.unitType = source.unitType;

                RaisePropertyChangedEvent("GraphicsPath");

            }
        }

        void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
        {
            // A primitive of any other type becomes null through as, which makes CopyFrom throw
            // ArgumentNullException for source.
            this.CopyFrom(primitive as Path);
        }

        Polyspline IGeometryPrimitive.ToPolyspline()
        {
            return null;
        }

        
        [Description("Deserializes the object using the given archive.")]
        public virtual void Deserialize(StructuredDeserializationArchive archive)
        {

            // The stored version decides below whether a closed flag follows the unit type. Fields
            // are read in the order Serialize writes them: has-path flag, point count, points,
            // type count, type bytes, fill mode, unit type, closed.
            int deserializedVersion = archive.ReadVersion(1, 0, 0, 1);

            if (archive.ReadBoolean())
            {
                // A stored count of zero means Serialize wrote neither points nor types, so
                // nothing more is read before the fill mode.
                int pointCount = archive.ReadInt32();
                PointF[] points = null;
                byte[] types = null;
                if (pointCount != 0)
                {
                    points = new PointF[pointCount];
                    for (int i = 0; i < pointCount; i++)
                    {
                        points[i] = archive.ReadPointF();
                    }
                    // Serialize writes PathTypes.Length, which matches the point count, so the two
                    // arrays line up for the GraphicsPath constructor below.
                    int typeCount = archive.ReadInt32();
                    if (typeCount != 0)
                    {
                        types = new Byte[typeCount];
                        archive.Read(types, 0, typeCount);
                    }
                }
                FillMode fillMode = (FillMode)archive.ReadInt32();
                // Both arrays are needed to rebuild the figures; if either is missing, an empty
                // path with the stored fill mode is created.
                if (points != null && types != null)
                {
                    this.graphicsPath = new GraphicsPath(points, types, (FillMode)fillMode);
                }
                else
                {
                    this.graphicsPath = new GraphicsPath((FillMode)fillMode);
                }
            }
            else
            {
                // Even when no path was stored, an empty Winding path is created, so a
                // deserialized instance never has a null wrapped path.
                this.graphicsPath = new GraphicsPath(FillMode.Winding);
            }

            // Fields are assigned directly, so Deserialize raises no property events whatever the
            // Deserializing flag is.
            this.unitType = (MeasurementUnitType)archive.ReadInt32();

            // Read custom data for versions >= 1.0.0.1
            if (deserializedVersion >= DottedVersion.BuildVersion(1, 0, 0, 1))
            {
                // Older archives without this flag load as open paths.
                this.closed = archive.ReadBoolean();
            }
            else
            {
                this.closed = false;
            }

        }

        /// <summary>
        /// Releases all resources used by the object.
        /// </summary>
        public virtual void Dispose()
        {
            // The guard makes a second call do nothing.
            if (!disposed)
            {
                if (this.graphicsPath != null)
                {
                    this.graphicsPath.Dispose();
                    // Setting the field to null makes IsEmpty true afterwards, so the empty checks
                    // in other members short-circuit on a disposed instance.
                    this.graphicsPath = null;
                }
            }
            disposed = true;
        }

        /// <summary>  
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        public override bool Equals(object obj)
        {

            // Equality is by content: unit type, fill mode, then every point and every point type.
            if (obj == null)
            {
                return false;
            }

            if (!(obj is Path))
            {
                return false;
            }

            Path other = (Path)obj;

            // The unit is compared first, so the same shape stored in millimetres and in another
            // unit is not equal.
            if (this.unitType != other.unitType)
            {
                return false;
            }

            // Two null wrapped paths skip the block and count as equal.
            if (this.GraphicsPath != null || other.GraphicsPath != null)
            {

                if (this.GraphicsPath == null && other.GraphicsPath != null ||
                    this.GraphicsPath != null && other.GraphicsPath == null)
                {
                    return false;
                }

                if (this.GraphicsPath.FillMode != other.GraphicsPath.FillMode)
                {
                    return false;
                }

                // Equal point counts guarantee that the point and type arrays below have the same
                // length, so indexing the other arrays cannot overrun.
                if (this.GraphicsPath.PointCount != other.GraphicsPath.PointCount)
                {
                    return false;
                }

                if (this.GraphicsPath.PointCount != 0)
                {
                    PointF[] thisPoints = this.GraphicsPath.PathPoints;
                    PointF[] otherPoints = other.GraphicsPath.PathPoints;
                    for (int i = 0; i < thisPoints.Length; i++)
                    {
                        // Points are compared exactly as floats with no tolerance, so a path
                        // scaled and then scaled back can compare unequal.
                        if (thisPoints[i] != otherPoints[i])
                        {
                            return false;
                        }
                    }
                    byte[] thisTypes = this.GraphicsPath.PathTypes;
                    byte[] otherTypes = other.GraphicsPath.PathTypes;
                    for (int i = 0; i < thisTypes.Length; i++)
                    {
                        if (thisTypes[i] != otherTypes[i])
                        {
                            return false;
                        }
                    }
                }

            }

            return true;

        }

        /// <summary>
        /// Returns a flattened clone of this path.
        /// </summary>
        public Path Flatten()
        {
            // The temporary path receives the flattened figures and is cloned by the Path
            // constructor, so it can be disposed when the using block ends.
            GraphicsPath flattened = new GraphicsPath(FillMode.Winding);
            using (flattened)
            {
                // The result keeps this path's unit, so no unit conversion happens while
                // flattening.
                MeasurementUnitType flattenedUnitType = GetUnitType();
                AddToGraphicsPath(flattened, flattenedUnitType, true);
                return new Path(flattened, flattenedUnitType, this.Closed);
            }
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        public override int GetHashCode() // Note: Added to remove compiler warning.
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Gets the unit type of the coordinates used in the path.
        /// </summary>
        public MeasurementUnitType GetUnitType()
        {
            return unitType;
        }

        /// <summary>
        /// Gets the unit type of the coordinates used in the path.
        /// </summary>
        public MeasurementUnitType GetUnitType(out bool mixed)
        {
            // A Path holds a single unit type, so mixed is always false.
            mixed = false;
            return unitType;
        }

        /// <summary>
        /// Returns an inverted version of the geometry.
        /// </summary>
        public IGeometryPrimitive Invert(TransformOperationQueue transforms)
        {
            if (transforms == null)
            {
                throw new ArgumentNullException("transforms");
            }
            // The composite matrix is built for this path's unit and cloned, so inverting it
            // leaves the queue's own matrix unchanged.
            Matrix matrix = transforms.GetCompositeMatrix(unitType).Clone();
            using (matrix)
            {
                // A matrix that cannot be inverted, such as one that scales an axis by 0, yields
                // null instead of a path.
                if (!matrix.IsInvertible)
                {
                    return null;
                }
                matrix.Invert();
                // The inverse is applied to a clone, so this instance is unchanged.
                Path path = (Path)this.Clone();
                path.GraphicsPath.Transform(matrix);
                return path;
            }
        }

        /// <summary>
        /// Moves the path by translating it by using an offset.
        /// </summary>
        public void Offset(Point2D point)
        {
            // A zero offset or an empty path changes nothing and raises no events.
            if (!point.IsEmpty && !this.IsEmpty)
            {
                RaisePropertyChangingEvent("GraphicsPath");
                // The offset is converted to this path's unit before it becomes a translation.
                PointF pointF = point.ToPointF(unitType);
                Matrix matrix = new Matrix();
                using (matrix)
                {
                    matrix.Translate(pointF.X, pointF.Y);
                    // Translates in place through the getter, so the wrapped GraphicsPath instance
                    // stays the same and only the events around it are raised.
                    this.GraphicsPath.Transform(matrix);
                }
                RaisePropertyChangedEvent("GraphicsPath");
            }
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Listeners get nothing while Deserializing is true.
            if (this.Deserializing == false && PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the PropertyChanging event.
        /// </summary>
        protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
        {
            // Same suppression rule as OnPropertyChanged.
            if (this.Deserializing == false && PropertyChanging != null)
            {
                PropertyChanging(this, e);
            }
        }

        /// <summary>
        /// Equals operator.
        /// </summary>
        public static bool operator ==(Path path1, Path path2)
        {

            // The casts to object compare references, so these checks do not call back into this
            // operator.
            if ((object)path1 == null && (object)path2 == null)
            {
                return true;
            }

            if ((object)path1 != null && (object)path2 != null)
            {
                // Both present: the content comparison in Equals decides.
                return (path1.Equals(path2));
            }

            return false;

        }

        /// <summary>
        /// Not Equals operator.
        /// </summary>
        public static bool operator !=(Path path1, Path path2)
        {

            // Mirrors operator ==: two nulls are equal, exactly one null is unequal, otherwise the
            // result of Equals is negated.
            if ((object)path1 == null && (object)path2 == null)
            {
                return false;
            }

            if ((object)path1 == null || (object)path2 == null)
            {
                return true;
            }

            return (!path1.Equals(path2));

        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            // The property name passed in travels in the event arguments, so listeners can filter
            // on it.
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanged(e);
        }

        /// <summary>
        /// Raises the PropertyChanging event.
        /// </summary>
        protected void RaisePropertyChangingEvent(string propertyName)
        {
            PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanging(e);
        }

        /// <summary>
        /// Renders the path as a "solid area". 
        /// </summary>
        /// <param name="graphics">The interface to render the path on.</param>
        public void RenderFill(IRenderGraphics graphics)
        {
            // Nothing is drawn for an empty path.
            if (!IsEmpty)
            {
                Matrix renderMatrix = null;
                // When the target uses another unit, the path is scaled in place by the ratio of
                // one unit of this type to one unit of the target's type, drawn, and then scaled
                // back. With a ratio of 4, a point at (1, 2) is drawn at (4, 8) and then returned
                // to (1, 2).
                if (graphics.UnitType != GetUnitType())
                {
                    Scale scale = new Scale(new MeasurementUnit(1, GetUnitType()), new MeasurementUnit(1, graphics.UnitType));
                    renderMatrix = new Matrix();
                    renderMatrix.Scale((float)scale.Value, (float)scale.Value);
                    // The transform goes through the getter, so no property events announce this
                    // temporary change.
                    GraphicsPath.Transform(renderMatrix);
                }
                graphics.FillPath(GraphicsPath);
                if (renderMatrix != null)
                {
                    // Applying the inverse after drawing restores the stored coordinates; leaving
                    // this out would keep the path in the render unit while unitType still names
                    // the old unit.
                    renderMatrix.Invert();
                    GraphicsPath.Transform(renderMatrix);
                    renderMatrix.Dispose();
                }
            }
        }

        /// <summary>
        /// Renders the path as a "line work". 
        /// </summary>
        /// <param name="graphics">The interface to render the path on.</param>
        public void RenderOutline(IRenderGraphics graphics)
        {
            // Same scale, draw and scale-back sequence as RenderFill, but the path is drawn as
            // lines instead of being filled.
            if (!IsEmpty)
            {
                Matrix renderMatrix = null;
                if (graphics.UnitType != GetUnitType())
                {
                    Scale scale = new Scale(new MeasurementUnit(1, GetUnitType()), new MeasurementUnit(1, graphics.UnitType));
                    renderMatrix = new Matrix();
                    renderMatrix.Scale((float)scale.Value, (float)scale.Value);
                    GraphicsPath.Transform(renderMatrix);
                }
                graphics.DrawPath(GraphicsPath);
                if (renderMatrix != null)
                {
                    renderMatrix.Invert();
                    GraphicsPath.Transform(renderMatrix);
                    renderMatrix.Dispose();
                }
            }
        }

        /// <summary>
        /// Reverses the start and end points of the geometry.
        /// </summary>
        public IGeometry1DPrimitive ReverseStartAndEndPoints()
        {
            // An empty path gets a fresh empty path in the same unit instead of a clone, so Clone
            // is never reached with a null wrapped path.
            Path reversed = IsEmpty ? new Path(unitType, closed) : (Path)this.Clone();
            if (!reversed.IsEmpty)
            {
                // Reverse flips the point order, so the old EndPoint becomes the StartPoint.
                reversed.GraphicsPath.Reverse();
            }
            reversed.closed = this.closed;
            return reversed;
        }

        /// <summary>
        /// Scales the path.
        /// </summary>
        public void Scale(float scaleX, float scaleY)
        {
            // Scales about Point2D.Empty as the origin.
            Scale(scaleX, scaleY, Point2D.Empty);
        }

        /// <summary>
        /// Scales the path.
        /// </summary>
        public void Scale(float scaleX, float scaleY, Point2D origin)
        {
            // A factor of 1 on both axes, or an empty path, leaves everything untouched and raises
            // no events.
            if (scaleX != 1.0f || scaleY != 1.0f)
            {
                if (!IsEmpty)
                {
                    // A one-step queue in this path's unit produces the scale matrix about the
                    // origin.
                    TransformOperationQueue transforms = new TransformOperationQueue(unitType);
                    using (transforms)
                    {
                        TransformScale scale = new TransformScale(scaleX, scaleY, origin);
                        transforms.Enqueue(scale);
                        Matrix matrix = transforms.GetCompositeMatrix(unitType).Clone();
                        using (matrix)
                        {
                            // A scaled copy is assigned through the GraphicsPath setter, so events
                            // are raised and the old path goes to DisposableObjects.
                            GraphicsPath transformedPath = (GraphicsPath)this.GraphicsPath.Clone();
                            transformedPath.Transform(matrix);
                            this.GraphicsPath = transformedPath;
                        }
                    }
                }
            }
        }

        [Description("Serializes the object using the given archive.")]
        public virtual void Serialize(StructuredSerializationArchive archive)
        {
            // The layout written here is the one Deserialize reads: version, has-path flag, point
            // count, points and types when there are any, fill mode, unit type, closed.
            archive.WriteVersion(1, 0, 0, 1);
            // The flag lets Deserialize tell a null wrapped path apart from an empty one.
            archive.Write(this.graphicsPath != null);
            if (this.graphicsPath != null)
            {
                archive.Write(this.graphicsPath.PointCount);
                // With zero points only the count is written, and Deserialize then reads no type
                // count.
                if (this.graphicsPath.PointCount > 0)
                {
                    foreach (PointF point in this.graphicsPath.PathPoints)
                    {
                        archive.Write(point);
                    }
                    archive.Write(this.graphicsPath.PathTypes.Length);
                    archive.Write(this.graphicsPath.PathTypes, 0, this.graphicsPath.PathTypes.Length);
                }
                archive.Write((int)this.graphicsPath.FillMode);
            }
            archive.Write((int)this.unitType);
            // Write custom data for versions >= 1.0.0.1
            archive.Write(this.closed);
        }

        /// <summary>
        /// Sets the unit type of coordinates used in the path.
        /// </summary>
        public void SetUnitType(MeasurementUnitType unitType)
        {
            // Converting to the current unit does nothing.
            if (this.unitType != unitType)
            {
                // The factor is the size of one unit of the old type expressed in the new type;
                // with a factor s, a point (2, 3) becomes (2s, 3s).
                Scale scale = new Scale(new MeasurementUnit(1, this.unitType), new MeasurementUnit(1, unitType));
                Matrix matrix = new Matrix();
                using (matrix)
                {
                    matrix.Scale((float)scale.Value, (float)scale.Value);
                    // Transforms in place without raising property events.
                    this.GraphicsPath.Transform(matrix);
                }
                // The unit is updated only after the coordinates are converted, so the two stay
                // consistent.
                this.unitType = unitType;
            }
        }

        /// <summary>
        /// Converts the object to an <see cref="Element"/>.
        /// </summary>
        public Element ToElement()
        {
            // The shape's primitive is stored relative to its own top-left corner, and the shape
            // itself carries the position.
            Shape shape = new Shape();
            Rectangle2D bounds = Bounds;
            Path path = (Path)this.Clone();
            // With bounds at (10, 5), the clone is shifted by (-10, -5) so its bounds start at the
            // origin.
            path.Offset(new Point2D(-bounds.X, -bounds.Y));
            shape.Primitives.Add(new ShapePrimitive(shape, path));
            // Moving the shape by (10, 5) puts the result back where the path was.
            shape.Move(bounds.X, bounds.Y);
            return shape;
        }

        /// <summary>
        /// Returns a transformed version of the geometry.
        /// </summary>
        public IGeometryPrimitive Transform(TransformOperationQueue transforms)
        {
            // Returns a transformed clone and leaves this instance unchanged.
            if (transforms == null)
            {
                throw new ArgumentNullException("transforms");
            }
            Path path = (Path)this.Clone();
            // The matrix is built for the clone's unit, so translations in the queue are read in
            // the same unit as the coordinates.
            Matrix matrix = transforms.GetCompositeMatrix(path.unitType).Clone();
            using (matrix)
            {
                path.GraphicsPath.Transform(matrix);
            }
            return path;
        }

        #endregion

        /////////////////////////////////////////////////////////////////////////////////////////
        //                                                                                     //
        //  I N T E R F A C E    P R O P E R T I E S                                           //
        //                                                                                     //
        /////////////////////////////////////////////////////////////////////////////////////////
        #region Interface Properties

        /// <summary>
        /// Gets the bounds of the path.
        /// </summary>
        [Recordable(false)]
        [Browsable(false)]
        public Rectangle2D Bounds
        {
            get
            {
                // Bounds are recomputed by GenericGeometry2D on every read; Width, Height and
                // ToElement all read them.
                return GenericGeometry2D.GetBounds(this, true);
            }
        }

        /// <summary>
        /// Gets or sets a value determining if the path is closed or open.
        /// </summary>
        [Recordable(false)]
        [Browsable(false)]
        public bool Closed
        {
            get { return this.closed; }
            set
            {
                // Setting the current value raises no events.
                if (this.closed != value)
                {
                    RaisePropertyChangingEvent("Closed");
                    this.closed = value;
                    RaisePropertyChangedEvent("Closed");
                }
            }
        }

        /// <summary>
        /// Gets or sets the terminal point of a path object.
        /// </summary>
        [Recordable(false)]
        [Hookable(false)]
        [Browsable(false)]
        Point2D IGeometry1DPrimitive.EndPoint
        {
            get
            {
                // An empty path has no end point, so Point2D.Empty is returned.
                if (IsEmpty)
                {
                    return Point2D.Empty;
                }
                // The last stored point, tagged with this path's unit.
                return new Point2D(graphicsPath.PathPoints[graphicsPath.PointCount - 1], unitType);
            }
            set
            {
                // Setting the end point of an empty path throws, because there is no point to
                // replace.
                if (IsEmpty)
                {
                    throw new Exception("Setting EndPoint coordinates for empty Path object is not supported");
                }
                // PathPoints returns an array, and changing it does not change the path, so a new
                // GraphicsPath is built from the edited array with the old types and fill mode.
                PointF[] points = graphicsPath.PathPoints;
                points[points.Length - 1] = value.ToPointF(unitType);
                // Assigning through the setter raises events and hands the old path to
                // DisposableObjects.
                GraphicsPath = new GraphicsPath(points, graphicsPath.PathTypes, graphicsPath.FillMode);
            }
        }

        /// <summary>
        /// Gets or sets the initial point of a path object.
        /// </summary>
        [Recordable(false)]
        [Hookable(false)]
        [Browsable(false)]
        Point2D IGeometry1DPrimitive.StartPoint
        {
            get
            {
                // An empty path has no start point, so Point2D.Empty is returned.
                if (IsEmpty)
                {
                    return Point2D.Empty;
                }
                // The first stored point, tagged with this path's unit.
                return new Point2D(graphicsPath.PathPoints[0], unitType);
            }
            set
            {
                if (IsEmpty)
                {
                    // Setting the start point of an empty path throws, because there is no point
                    // to replace.
                    throw new Exception("Setting StartPoint coordinates for empty Path object is not supported");
                }
                // Same rebuild as the EndPoint setter, but index 0 is replaced.
                PointF[] points = graphicsPath.PathPoints;
                points[0] = value.ToPointF(unitType);
                GraphicsPath = new GraphicsPath(points, graphicsPath.PathTypes, graphicsPath.FillMode);
            }
        }

        #endregion

        /////////////////////////////////////////////////////////////////////////////////////////
        //                                                                                     //
        //  P U B L I C    P R O P E R T I E S                                                 //
        //                                                                                     //
        /////////////////////////////////////////////////////////////////////////////////////////
        #region Public Properties

        /// <summary>
        /// Gets the deserializing flag for the object.
        /// </summary>
        [Description("The deserializing flag for the object.")]
        [Browsable(false)]
        public bool Deserializing
        {
            // While this flag is true, OnPropertyChanged and OnPropertyChanging raise nothing.
            get { return this.deserializing; }
            set { this.deserializing = value; }
        }

        /// <summary>
        /// Gets the disposed flag for the object.
        /// </summary>
        [Browsable(false)]
        public bool Disposed
        {
            get { return this.disposed; }
        }

        /// <summary>
        /// Gets empty instance of this class.
        /// </summary>
        public static Path Empty
        {
            // Each read builds a new instance with a null wrapped path.
            get { return new Path(); }
        }

        /// <summary>
        /// Gets or sets the GraphicsPath object.
        /// </summary>
        [Recordable(true)]
        [Hookable(false)]
        protected GraphicsPath GraphicsPath
        {
            get { return this.graphicsPath; }
            set
            {
                // Assigning the same instance does nothing, so no events fire and the current path
                // is not queued for disposal.
                if (this.graphicsPath != value)
                {
                    RaisePropertyChangingEvent("GraphicsPath");
                    if (this.graphicsPath != null)
                    {
                        // The outgoing path is registered with DisposableObjects for this owner
                        // rather than disposed immediately. The incoming path is stored as it is,
                        // without cloning, so callers pass paths they no longer use.
                        DisposableObjects.AddDisposableObject(this, this.graphicsPath, false);
                    }
                    this.graphicsPath = value;
                    RaisePropertyChangedEvent("GraphicsPath");
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of a path object.
        /// </summary>
        [Recordable(false)]
        [Hookable(false)]
        [XmlIgnore]
        public IMeasurementUnit Height
        {
            // Height comes from the current bounds, in their unit.
            get
            {
                return Bounds.Height;
            }
            set
            {
                // The setter skips values equal to the current height, and a zero target or zero
                // current height, since either would give a degenerate or undefined scale factor.
                if (((IGeometry2DPrimitive)this).Height != value && value.Value != 0 && ((IGeometry2DPrimitive)this).Height.Value != 0)
                {
                    // The Y factor comes from Scale of the requested height against the current
                    // height.
                    float scaleValue = (float)new Scale(value, ((IGeometry2DPrimitive)this).Height).Value;
                    // Scaling about the bounds centre keeps the centre in place while the top and
                    // bottom move.
                    Point2D origin = Bounds.Center;
                    TransformOperationQueue transforms = new TransformOperationQueue(GetUnitType());
                    using (transforms)
                    {
                        // Only Y is scaled, so the width is unchanged.
                        transforms.Enqueue(new TransformScale(1.0f, scaleValue, origin));
                        // Transform returns a clone; its path is copied into this instance, and
                        // the clone is disposed at the end of the using block.
                        using (Path path = (Path)this.Transform(transforms))
                        {
                            this.GraphicsPath = (GraphicsPath)path.GraphicsPath.Clone();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value determining if the path has multiple subpaths.
        /// </summary>
        [Recordable(false)]
        [Hookable(false)]
        internal bool IsComplex
        {
            get
            {
                // Counts the figures in the path; for example, two Add calls that each append one
                // figure give two subpaths, so the path counts as complex.
                GraphicsPathIterator iterator = new GraphicsPathIterator(this.GraphicsPath);
                using (iterator)
                {
                    return iterator.SubpathCount > 1;
                }
            }
        }

        /// <summary>
        /// Indicates if the object is empty.
        /// </summary>
        [Browsable(false)]
        public bool IsEmpty
        {
            // A null wrapped path and a path with no points are both treated as empty.
            get { return this.graphicsPath == null || this.graphicsPath.PointCount == 0; }
        }

        /// <summary>
        /// Gets or sets the width of a path object.
        /// </summary>
        [Recordable(false)]
        [Hookable(false)]
        [XmlIgnore]
        public IMeasurementUnit Width
        {
            get
            {
                // Width comes from the current bounds, in their unit.
                return Bounds.Width;
            }
            set
            {
                // Same guards as the Height setter: no change, a zero target or a zero current
                // width leaves the path as it is.
                if (((IGeometry2DPrimitive)this).Width != value && value.Value != 0 && ((IGeometry2DPrimitive)this).Width.Value != 0)
                {
                    // The X factor comes from Scale of the requested width against the current
                    // width.
                    float scaleValue = (float)new Scale(value, ((IGeometry2DPrimitive)this).Width).Value;
                    Point2D origin = Bounds.Center;
                    TransformOperationQueue transforms = new TransformOperationQueue(GetUnitType());
                    using (transforms)
                    {
                        // Only X is scaled about the bounds centre, so the height and the centre
                        // stay the same.
                        transforms.Enqueue(new TransformScale(scaleValue, 1.0f, origin));
                        using (Path path = (Path)this.Transform(transforms))
                        {
                            // The transformed clone's path is copied into this instance through
                            // the setter, which raises the events, and the clone is disposed
                            // afterwards.
                            this.GraphicsPath = (GraphicsPath)path.GraphicsPath.Clone();
                        }
                    }
                }
            }
        }

        #endregion

    }

}
