    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using IxdaLio.Serialization;
    using IxdaLio.DrariRix.Design;
    using IxdaLio.DrariRix.Measurement;

#region BezierCurves

namespace IxdaLio.DrariRix.Geometry2D
{
    using System.Drawing;
    using System.Drawing.Drawing2D;

    ///<summary>Describes an instrumented Bezier Curves object.</summary>
    [TypeConverter(typeof(NoNameExpandableObjectConverter))]
    [DefaultProperty("Elements")]
    [DefaultEvent("PropertyChanged")]
    public class BezierCurves : IGeometry1DPrimitive, IGeometryPrimitive, ICloneable, IDisposable, IInlineSerialization
    {
        /// <summary>Constructor.</summary>
        public BezierCurves()
        {
            // The collections are created before handlers are hooked, because the hook methods
            // skip null collections.
            sharedPoints = new BezierCurvesSharedPointCollection(this);
            controlPoints = new BezierCurvesControlPointsCollection(this);

            HookSharedPointsEvents();
HookControlPointsEvents();
        }

        /// <summary>Constructor.</summary>
        public BezierCurves(BezierCurve bezierCurve)
        {
            controlPoints = new BezierCurvesControlPointsCollection(this);
            controlPoints.Add(new BezierCurvesControlPoints(bezierCurve.ControlPoint1, bezierCurve.ControlPoint2));

            sharedPoints = new BezierCurvesSharedPointCollection(this);
            // A single curve: its start and end become the two shared points, both Cubic, with one
            // control pair.
            sharedPoints.Add(new BezierCurvesSharedPoint(bezierCurve.StartPoint, BezierCurvesSharedPointType.Cubic));
            sharedPoints.Add(new BezierCurvesSharedPoint(bezierCurve.EndPoint, BezierCurvesSharedPointType.Cubic));
            
            HookSharedPointsEvents();
HookControlPointsEvents();
        }

        /// <summary>Constructor.</summary>
        [Description("Constructor.")]
        private BezierCurves(StructuredDeserializationArchive archive)
        {
        }

#region Public Constructors

        /// <summary>Constructor.</summary>
        public BezierCurves(Point2D[] array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
#region Initialization of class state data

            sharedPoints = new BezierCurvesSharedPointCollection(this);
            controlPoints = new BezierCurvesControlPointsCollection(this);

#endregion Initialization of class state data

            int i = index;
            bool createFirstCurve = true;

            // The first pass takes four points (start, two control points, end). Each later pass
            // takes three (two control points and the next end), which is the same 3n + 1 layout
            // CopyTo writes. Seven points from index 0 yield 2 curves. An index at or past the
            // array length leaves the object empty.
            while (i < array.Length)
            {
                if (createFirstCurve)
                {
                    Point2D point0 = (Point2D)array.GetValue(i++);
                    // When the array runs out, each missing point repeats the one before it, so a
                    // short final group still yields a whole curve. With 5 points, the second
                    // curve gets the fifth point as both control points and as its end.
                    Point2D point1 = i < array.Length ? (Point2D)array.GetValue(i++) : point0;
                    Point2D point2 = i < array.Length ? (Point2D)array.GetValue(i++) : point1;
                    Point2D point3 = i < array.Length ? (Point2D)array.GetValue(i++) : point2;

                    // Instantiate control points.
                    controlPoints.Add(new BezierCurvesControlPoints(point1, point2));

                    // Instantiate shared points.
                    sharedPoints.Add(new BezierCurvesSharedPoint(point0, BezierCurvesSharedPointType.Cubic));
                    sharedPoints.Add(new BezierCurvesSharedPoint(point3, BezierCurvesSharedPointType.Cubic));

                    createFirstCurve = false;
                }
                else
                {
                    Point2D point0 = (Point2D)array.GetValue(i++);
                    Point2D point1 = i < array.Length ? (Point2D)array.GetValue(i++) : point0;
                    Point2D point2 = i < array.Length ? (Point2D)array.GetValue(i++) : point1;

                    // Add in tail, ControlPoint1 = point0, ControlPoint2 = point1, pointType = Cubic, SharedPoint = point2.
                    AddToTail(point2, point0, point1, BezierCurvesSharedPointType.Cubic);
                }
            }

            // Handlers are attached only after the build, so the collection changes above raise no
            // PropertyChanging or PropertyChanged from this object.
            HookSharedPointsEvents();
HookControlPointsEvents();
        }

                                public BezierCurves(PointF[] array, MeasurementUnitType unitType, int index)
        {

            
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
#region Initialization of class state data

            sharedPoints = new BezierCurvesSharedPointCollection(this);
            controlPoints = new BezierCurvesControlPointsCollection(this);

#endregion Initialization of class state data

            int i = index;
            bool createFirstCurve = true;

            while (i < array.Length)
            {
                if (createFirstCurve)
                {
                    // Each PointF is wrapped with the given unit type. Grouping and padding follow
                    // the Point2D[] constructor.
                    Point2D point0 = new Point2D(array[i++],unitType);
                    Point2D point1 = i < array.Length ? new Point2D(array[i++],unitType) : point0;
                    Point2D point2 = i < array.Length ? new Point2D(array[i++],unitType) : point1;
                    Point2D point3 = i < array.Length ? new Point2D(array[i++],unitType) : point2;

                    // Instantiate control points.
                    controlPoints.Add(new BezierCurvesControlPoints(point1, point2));

                    // Instantiate shared points.
                    sharedPoints.Add(new BezierCurvesSharedPoint(point0, BezierCurvesSharedPointType.Cubic));
                    sharedPoints.Add(new BezierCurvesSharedPoint(point3, BezierCurvesSharedPointType.Cubic));

                    createFirstCurve = false;
                }
                else
                {
                    Point2D point0 = new Point2D(array[i++],unitType);
                    Point2D point1 = i < array.Length ? new Point2D(array[i++],unitType) : point0;
                    Point2D point2 = i < array.Length ? new Point2D(array[i++],unitType) : point1;

                    // Add in tail, ControlPoint1 = point0, ControlPoint2 = point1, pointType = Cubic, SharedPoint = point2.
                    AddToTail(point2, point0, point1, BezierCurvesSharedPointType.Cubic);
                }
            }

            HookSharedPointsEvents();
            HookControlPointsEvents();
        }



        public BezierCurves(PointF[] array, float dpiX, float dpiY, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
#region Initialization of class state data

            sharedPoints = new BezierCurvesSharedPointCollection(this);
            controlPoints = new BezierCurvesControlPointsCollection(this);

#endregion Initialization of class state data

            int i = index;
            bool createFirstCurve = true;

            while (i < array.Length)
            {
                if (createFirstCurve)
                {
                    // Each PointF is converted through dpiX and dpiY into a Point2D of type
                    // MeasurementUnitType.Point. Grouping and padding follow the Point2D[]
                    // constructor.
                    Point2D point0 = new Point2D(array[i++], dpiX, dpiY, MeasurementUnitType.Point);
                    Point2D point1 = i < array.Length ? new Point2D(array[i++], dpiX, dpiY, MeasurementUnitType.Point) : point0;
                    Point2D point2 = i < array.Length ? new Point2D(array[i++], dpiX, dpiY, MeasurementUnitType.Point) : point1;
                    Point2D point3 = i < array.Length ? new Point2D(array[i++], dpiX, dpiY, MeasurementUnitType.Point) : point2;

                    // Instantiate control points.
                    controlPoints.Add(new BezierCurvesControlPoints(point1, point2));

                    // Instantiate shared points.
                    sharedPoints.Add(new BezierCurvesSharedPoint(point0, BezierCurvesSharedPointType.Cubic));
                    sharedPoints.Add(new BezierCurvesSharedPoint(point3, BezierCurvesSharedPointType.Cubic));

                    createFirstCurve = false;
                }
                else
                {
                    Point2D point0 = new Point2D(array[i++], dpiX, dpiY, MeasurementUnitType.Point);
                    Point2D point1 = i < array.Length ? new Point2D(array[i++], dpiX, dpiY, MeasurementUnitType.Point) : point0;
                    Point2D point2 = i < array.Length ? new Point2D(array[i++], dpiX, dpiY, MeasurementUnitType.Point) : point1;

                    // Add in tail, ControlPoint1 = point0, ControlPoint2 = point1, pointType = Cubic, SharedPoint = point2.
                    AddToTail(point2, point0, point1, BezierCurvesSharedPointType.Cubic);
                }
            }

            HookSharedPointsEvents();
            HookControlPointsEvents();
        }

#endregion

#region Public Methods

        /// <summary>Adds graphics of this object to the specified graphics path.</summary>
        /// <param name="path">Specified GraphicsPath.</param>
        /// <param name="unitType">Measurement unit type of the specified graphics path.</param>
        public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType)
        {
            // Adds the curves without flattening.
            AddToGraphicsPath(path, unitType, false);
        }

        /// <summary>Adds graphics of this object to the specified graphics path.</summary>
        /// <param name="path">Specified GraphicsPath.</param>
        /// <param name="flatten">Specifies flatten this object into GraphicsPath.</param>
        /// <param name="unitType">Measurement unit type of the specified graphics path.</param>
        public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType, bool flatten)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            // An empty object adds nothing to the path, so no array is built for zero curves.
            if (IsEmpty)
            {
                return;
            }

            if (flatten)
            {
                GenericGeometry2D.AddToGraphicsPathAndFlatten(this, path, unitType);
            }
            else
            {
                // GraphicsPath.AddBeziers takes a start point followed by three points per curve,
                // so the array holds CurveCount * 3 + 1 entries. Two curves need 7 points.
                PointF[] cachedPointArray = new PointF[CurveCount * 3 + 1];
                
                CopyTo(cachedPointArray, unitType, 0);
                
                path.AddBeziers(cachedPointArray);
                // The marker sets this object's points apart from anything added to the path
                // afterwards.
                path.SetMarkers();
            }
        }

        /// <summary>Adds new shared point and two control points to beginning of this object.</summary>
        /// <param name="startPoint">Shared point which will be added to beginning of this object.</param>
        /// <param name="controlPoint1">Control point for new curve.</param>
        /// <param name="controlPoint2">Control point for the first curve.</param>
        /// <param name="sharedPointType">Shared point type of the added point and the control points of the first curve.</param>
        public void AddToHead(Point2D startPoint, Point2D controlPoint1, Point2D controlPoint2, BezierCurvesSharedPointType sharedPointType)
        {
            // Adjust control points of first curve.
            controlPoints.Insert(0, new BezierCurvesControlPoints(controlPoint1, controlPoint2));

            // Add new shared point in head.
            sharedPoints.Insert(0, new BezierCurvesSharedPoint(startPoint, BezierCurvesSharedPointType.Cubic));
            
            // Adjust shared point of the first curve.
            sharedPoints[1].Type = sharedPointType;
        }

        /// <summary>Adds new shared point and two control points to end of this object.</summary>
        /// <param name="endPoint">Shared point which will be added to end of this object.</param>
        /// <param name="controlPoint1">Control point for last curve.</param>
        /// <param name="controlPoint2">Control point for new curve.</param>
        /// <param name="sharedPointType">Shared point type of the added point and the control points of the last curve.</param>
        public void AddToTail(Point2D endPoint, Point2D controlPoint1, Point2D controlPoint2, BezierCurvesSharedPointType sharedPointType)
        {
            // Add new control points in tail.
            controlPoints.Add(new BezierCurvesControlPoints(controlPoint1, controlPoint2));

            // Add new shared point in tail.
            sharedPoints.Add(new BezierCurvesSharedPoint(endPoint, BezierCurvesSharedPointType.Cubic));

            // Adjust shared point of the last curve.
            sharedPoints[SharedPoints.Count - 2].Type = sharedPointType;
        }

        /// <summary>Breaks the specified Bezier curve.</summary>
        /// <param name="index">Index of specified BezierCurves.</param>
        /// <param name="breakPoint">Location of the breakpoint.</param>
        /// <param name="curve1ControlPoint2">ControlPoint2 of the first curve after breaking.</param>
        /// <param name="curve2ControlPoint1">ControlPoint1 of the second curve after breaking.</param>
        /// <param name="sharedPointType">Shared point type of the breakpoint.</param>
        public void BreakCurve(int index, Point2D breakPoint, Point2D curve1ControlPoint2, Point2D curve2ControlPoint1, BezierCurvesSharedPointType sharedPointType)
        {
            if (index < 0 || index >= CurveCount)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            // Collection change events are held back until both collections again hold one more
            // shared point than control pairs. The finally block releases the hold even if an
            // insert throws.
            SharedPoints.DelayCollectionChangedEvent(true, true);
            ControlPoints.DelayCollectionChangedEvent(true, true);

            try
            {
                // Insert the breakpoint in the shared point collection.
                SharedPoints.Insert(index + 1, new BezierCurvesSharedPoint(breakPoint, sharedPointType));

                // Reset control points of the first curve of the curve.
                BezierCurvesControlPoints firstCurveControlPoints = ControlPoints[index];
                // The old pair is read before removal because its outer control points carry over.
                // ControlPoint1 stays with the first half and ControlPoint2 moves to the second
                // half.
                ControlPoints.RemoveAt(index);
                ControlPoints.Insert(index, new BezierCurvesControlPoints(firstCurveControlPoints.ControlPoint1, curve1ControlPoint2));

                // Reset control points of the second curve of the curve.
                ControlPoints.Insert(index + 1, new BezierCurvesControlPoints(curve2ControlPoint1, firstCurveControlPoints.ControlPoint2));
            }
            finally
            {
                SharedPoints.DelayCollectionChangedEvent(false, true);
                ControlPoints.DelayCollectionChangedEvent(false, true);
            }
        }

        /// <summary>Creates a deep copy of this object.</summary>
        public object Clone()
        {
            BezierCurves clone = new BezierCurves();

            // The parameterless constructor already created and hooked empty collections. They are
            // unhooked and disposed so that, once replaced, they hold no handlers into the clone.
            clone.UnhookSharedPointsEvents();
clone.UnhookControlPointsEvents();

            if (clone.sharedPoints != null)
            {
                clone.sharedPoints.Dispose();
            }
            // The copied collection is created with the clone as its owner.
            clone.sharedPoints = ((BezierCurvesSharedPointCollection)sharedPoints.Clone(clone));

            if (clone.controlPoints != null)
            {
                clone.controlPoints.Dispose();
            }
            clone.controlPoints = ((BezierCurvesControlPointsCollection)controlPoints.Clone(clone));
            
            // Handlers are hooked last, so building the copies raises no events on the clone.
            clone.HookControlPointsEvents();
clone.HookSharedPointsEvents();
            

            return clone;
        }

        /// <summary>Collapses the specified curves.</summary>
        /// <param name="indexFirstCurve">Index of the first specified curve.</param>
        /// <param name="indexLastCurve">Index of the last specified curve.</param>
        public void CollapseCurves(int indexFirstCurve, int indexLastCurve)
        {
            // Equal indices return before the range checks, so an equal pair is a no-op even when
            // it is out of range.
            if (indexFirstCurve == indexLastCurve)
            {
                return;
            }
            if (indexFirstCurve < 0 || indexFirstCurve >= CurveCount)
            {
                throw new ArgumentOutOfRangeException("indexFirstCurve");
            }
            if (indexLastCurve < 0 || indexLastCurve >= CurveCount)
            {
                throw new ArgumentOutOfRangeException("indexLastCurve");
            }
            if (indexLastCurve < indexFirstCurve)
            {
                throw new ArgumentException("indexLastCurve must be larger than indexFirstCurve");
            }

            // Get ControlPoint1 of the first curve and ControlPoint2 of the last curve.
            Point2D startCurveControlPoint1 = this.ControlPoints[indexFirstCurve].ControlPoint1;
            Point2D endCurveControlPoint2 = this.ControlPoints[indexLastCurve].ControlPoint2;

            // Remove all specified shared points from collection.
            for (int i = indexLastCurve; i >= indexFirstCurve + 1; i--)
            {
                this.SharedPoints.RemoveAt(i);
            }

            // Remove all specified control points from collection.
            for (int i = indexLastCurve; i >= indexFirstCurve; i--)
            {
                this.ControlPoints.RemoveAt(i);
            }

            // Insert the new control points.
            this.ControlPoints.Insert(indexFirstCurve, new BezierCurvesControlPoints(startCurveControlPoint1, endCurveControlPoint2));
        }

        /// <summary>Determines if the specified point is contained within this object.</summary>
        /// <param name="point">Specified point.</param>
        public bool Contains(Point2D point)
        {
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.Contains(this, point);
        }

        /// <summary>Determines if the specified point is contained within this object.</summary>
        /// <param name="point">Specified point.</param>
        /// <param name="outlineWeight">Outline weight.</param>
        public bool Contains(Point2D point, IMeasurementUnit outlineWeight)
        {
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.Contains(this, point, outlineWeight);
        }

        /// <summary>Determines if the specified point lies on the outline of this object.</summary>
        /// <param name="point">Specified point.</param>
        public bool ContainsOnOutline(Point2D point)
        {
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.ContainsOnOutline(this, point);
        }

        /// <summary>Determines if the specified point lies on the outline of this object.</summary>
        /// <param name="point">Specified point.</param>
        /// <param name="outlineWeight">Outline weight.</param>
        public bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
        {
            if (IsEmpty)
            {
                return false;
            }
            return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
        }

        /// <summary>Copy from specified BezierCurves.</summary>
        /// <param name="source">Specified source object.</param>
        public void CopyFrom(BezierCurves source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Copying from itself changes nothing and raises no events.
            if (source != this)
            {
                // Changing is raised while the old collections are still in place, and Changed
                // only after the new ones are hooked, so listeners see the state before and after.
                RaisePropertyChangingEvent("SharedPoints");
                RaisePropertyChangingEvent("ControlPoints");

                UnhookSharedPointsEvents();
                UnhookControlPointsEvents();

                if (this.sharedPoints != null)
                {
                    // The replaced collection is registered with DisposableObjects instead of
                    // being disposed now, and is disposed along with this object in Dispose. It
                    // was unhooked above, so it no longer raises events here.
                    DisposableObjects.AddDisposableObject(this, sharedPoints, false);
                }
                this.sharedPoints = source.SharedPoints.Clone(this);
                
                if (this.controlPoints != null)
                {
                    DisposableObjects.AddDisposableObject(this, controlPoints, false);
                }
                this.controlPoints = source.ControlPoints.Clone(this);
                
                HookControlPointsEvents();
                HookSharedPointsEvents();

                RaisePropertyChangedEvent("ControlPoints");
                RaisePropertyChangedEvent("SharedPoints");
            }
        }

        /// <summary>Copies the coordinates of the points that comprise this object to the specified array.</summary>
        /// <param name="array">Specified array.</param>
        /// <param name="index">Specified start copy index.</param>
        public virtual void CopyTo(Point2D[] array, int index)
        {
            // The array must have room for CurveCount * 3 + 1 entries from index. The start point
            // is written even when there are no curves, as Point2D.Empty when there are no shared
            // points. For 2 curves the order is S0, C0.1, C0.2, S1, C1.1, C1.2, S2.
            array[index] = StartPoint;
            index++;
            for (int i = 0; i < CurveCount; i++)
            {
                array[index] = ControlPoints[i].ControlPoint1;
                index++;
                array[index] = ControlPoints[i].ControlPoint2;
                index++;
                // Curve i ends at shared point i + 1, which is also the start of curve i + 1.
                array[index] = (SharedPoints[i + 1]).Location;
                index++;
            }
        }

        /// <summary>Copies the coordinates of the points that comprise this object to the specified array.</summary>
        /// <param name="array">Specified array.</param>
        /// <param name="index">Specified start copy index.</param>
        /// <param name="unitType">Measurement unit type of the pointF array.</param>
        public virtual void CopyTo(PointF[] array, MeasurementUnitType unitType, int index)
        {
            // This uses the same layout as the Point2D overload, converted to the given unit.
            array[index] = StartPoint.ToPointF(unitType);
            index++;
            for (int i = 0; i < CurveCount; i++)
            {
                array[index] = ControlPoints[i].ControlPoint1.ToPointF(unitType);
                index++;
                array[index] = ControlPoints[i].ControlPoint2.ToPointF(unitType);
                index++;
                array[index] = (SharedPoints[i + 1]).Location.ToPointF(unitType);
                index++;
            }
        }

        /// <summary>Copies the coordinates of the points that comprise this object to the specified array.</summary>
        /// <param name="array">Specified array.</param>
        /// <param name="index">Specified start copy index.</param>
        /// <param name="dpiX">Specified dpiX</param>
        /// <param name="dpiY">Specified dpiY.</param>
        public virtual void CopyTo(PointF[] array, float dpiX, float dpiY, int index)
        {
            // This uses the same layout as the Point2D overload, converted through dpiX and dpiY.
            array[index] = StartPoint.ToPointF(dpiX, dpiY);
            index++;
            for (int i = 0; i < CurveCount; i++)
            {
                array[index] = ControlPoints[i].ControlPoint1.ToPointF(dpiX, dpiY);
                index++;
                array[index] = ControlPoints[i].ControlPoint2.ToPointF(dpiX, dpiY);
                index++;
                array[index] = (SharedPoints[i + 1]).Location.ToPointF(dpiX, dpiY);
                index++;
            }
        }

        /// <summary>Copies the state from another IGeometryPrimitive.</summary>
        /// <param name="primitive">Specified IGeometryPrimitive.</param>
        void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
        {
            // A primitive of another type becomes null through the cast, so CopyFrom throws
            // ArgumentNullException for it.
            CopyFrom(primitive as BezierCurves);
        }
		
		/// <summary>Deserializes the object using the given archive.</summary>
        [Description("Deserializes the object using the given archive.")]
        public virtual void Deserialize(StructuredDeserializationArchive archive)
        {
            // The read order must match Serialize: version, shared point count, each location and
            // type, control pair count, then each pair. Both counts are taken as stored.
            archive.ReadVersion(1, 0, 0, 0);
            int sharedPointsCount = archive.ReadInt32();
            sharedPoints = new BezierCurvesSharedPointCollection(this);
			
            for (int i = 0; i < sharedPointsCount; i++)
            {
                sharedPoints.Add(ReadBezierCurvesSharedPoint(archive));
            }
			
            int controlPointsCount = archive.ReadInt32();
            controlPoints = new BezierCurvesControlPointsCollection(this);
			
            for (int i = 0; i < controlPointsCount; i++)
            {
                controlPoints.Add(ReadBezierCurvesControlPoints(archive));
            }
			
            // Handlers are hooked after loading, so filling the collections raises no events.
            HookSharedPointsEvents();
            HookControlPointsEvents();
        }

        /// <summary>Disposes of the resources (other than memory) used by the <see cref="BezierCurves">BezierCurves</see></summary>
        public virtual void Dispose()
        {
            // Repeated calls do nothing. Handlers are removed before the collections are disposed
            // and cleared, and collections replaced by CopyFrom are disposed last.
            if (!disposed)
            {
                UnhookControlPointsEvents();
                UnhookSharedPointsEvents();

                if (this.controlPoints != null)
                {
                    controlPoints.Dispose();
                    controlPoints = null;
                }

                if (this.sharedPoints != null)
                {
                    sharedPoints.Dispose();
                    sharedPoints = null;
                }

                DisposableObjects.DisposeObjects(this);
            }
            disposed = true;
        }

        /// <summary>Determines whether the specified object is equal to the current object.</summary>
        /// <param name="obj">The object to compare with the current object.</param>
        override public bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is BezierCurves))
            {
                return false;
            }

            BezierCurves bezierCurves = (BezierCurves)obj;
            if (CurveCount != bezierCurves.CurveCount)
            {
                return false;
            }
            // Curves are compared by location through GetCurve, so shared point types take no
            // part. Two objects with no curves are equal.
            for (int i = 0; i < CurveCount; i++)
            {
                if (!GetCurve(i).Equals(bezierCurves.GetCurve(i)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>Gets the specified BezierCurve object.</summary>
        /// <param name="index">The index of the specified BezierCurve object.</param>
        public BezierCurve GetCurve(int index)
        {
            // Curve index spans shared points index and index + 1 and uses control pair index.
            // Valid values run from 0 to CurveCount - 1.
            return new BezierCurve(SharedPoints[index].Location, SharedPoints[index + 1].Location, ControlPoints[index].ControlPoint1, ControlPoints[index].ControlPoint2);
        }

        /// <summary>Serves as a hashing function for a particular type.</summary>
        override public int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>Gets the uniform measurement unit type of this object.</summary>
        public MeasurementUnitType GetUnitType()
        {
            bool mixed;
            return GetUnitType(out mixed);
        }

        /// <summary>Gets the uniform measurement unit type of this object.</summary>
        /// <param name="mixed">Indicates if this object has different measurement unit types.</param>
        public MeasurementUnitType GetUnitType(out bool mixed)
        {
            MeasurementUnitType controlPointsUnitType = controlPoints.GetUnitType(out mixed);

            // The result is uniform only when the control points are uniform and the shared points
            // share that same unit. In every other case mixed is set and the control points' unit
            // type is returned.
            if (!mixed)
            {
                MeasurementUnitType sharedPointsUnitType = sharedPoints.GetUnitType(out mixed);

                if (!mixed && sharedPointsUnitType == controlPointsUnitType)
                {
                    return controlPointsUnitType;
                }

                mixed = true;
            }
            
            return controlPointsUnitType;
        }

        /// <summary>Hook up all controlPoints events.</summary>
        private void HookControlPointsEvents()
        {
            if (controlPoints != null)
            {
                controlPoints.CollectionChanging += new CollectionChangeEventHandler(OnControlPointsCollectionChanging);
                controlPoints.CollectionChanged += new CollectionChangeEventHandler(OnControlPointsCollectionChanged);
            }
        }

        /// <summary>Hook up all sharedPoints events.</summary>
        private void HookSharedPointsEvents()
        {
           if (sharedPoints != null)
            {
                sharedPoints.CollectionChanging += new CollectionChangeEventHandler(OnSharedPointsCollectionChanging);
                sharedPoints.CollectionChanged += new CollectionChangeEventHandler(OnSharedPointsCollectionChanged);
            }
        }

       /// <summary>Invert this object using the given TransformationQueue.</summary>
        /// <param name="transforms">Specified TransformationQueue.</param>
        public IGeometryPrimitive Invert(TransformOperationQueue transforms)
        {
            if (transforms == null)
            {
                throw new ArgumentNullException("transforms");
            }

            bool transformable;
            // copy the shared point locations and control point locations into an
            // array of type Point2D.
            Point2D[] points = new Point2D[CurveCount * 3 + 1];
            CopyTo(points, 0);
            // invert the points.
            transforms.InvertPoints(points, out transformable);

            // Returns null when the queue reports that the points cannot be inverted.
            if (!transformable)
            {
                return null;
            }
            if (IsEmpty)
            {
                return new BezierCurves();
            }
            // The flat point array is rebuilt into curves. Indices 0 to 3 give the first curve as
            // start, ControlPoint1, ControlPoint2 and end. Each later triple k, k + 1, k + 2 gives
            // ControlPoint1, ControlPoint2 and end of the next curve. For 3 curves the array holds
            // 10 points and the loop visits k = 4 and k = 7.
            BezierCurves invertedCurves = new BezierCurves(new BezierCurve(points[0], points[3], points[1], points[2]));
            for (int curveArrayIndex = 4; curveArrayIndex < points.Length; curveArrayIndex += 3)
            {
                // Before each AddToTail the new object holds CurveCount curves, and AddToTail sets
                // the type of its shared point at that same index. Each join therefore keeps the
                // type of the matching join in this object, while the new start and end points
                // stay Cubic.
                invertedCurves.AddToTail(points[curveArrayIndex + 2], points[curveArrayIndex], points[curveArrayIndex + 1],
                                        SharedPoints[invertedCurves.CurveCount].Type);
            }
            return invertedCurves;
        }

        /// <summary>Offsets all the points with the given shift value.</summary>
        /// <param name="point">Shift value that the points should be offset by.</param>
        public void Offset(Point2D point)
        {
            // Nothing moves when there are no curves or the shift is empty.
            if (!IsEmpty && !point.IsEmpty)
            {
                ControlPoints.Offset(point);
                SharedPoints.Offset(point);
            }
        }

        /// <summary>Called after the controlPoints is added/removed, or set/cleared.</summary>
        /// <param name="sender">The object that initiated this event.</param>
        /// <param name="e">The <see cref="CollectionChangeEventArgs"/> that contains CollectionChanged event data.</param>
        protected virtual void OnControlPointsCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            RaisePropertyChangedEvent("ControlPoints");
        }

        /// <summary>Called when controlPoints collection changing.</summary>
        /// <param name="sender">The object that initiated this event.</param>
        /// <param name="e">The <see cref="CollectionChangeEventArgs"/> that contains OnControlPointsCollectionChanging event data.</param>
        protected virtual void OnControlPointsCollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            RaisePropertyChangingEvent("ControlPoints");
        }

        /// <summary>Raises the PropertyChanged event.</summary>
        /// <param name="e">A PropertyChangedEventArgs that contains the event data.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Notifications are suppressed while Deserializing is true.
            if (Deserializing == false)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged( this, e );
                }
            }
        }

        /// <summary>Raises the PropertyChanging event.</summary>
        /// <param name="e">A PropertyChangedEventArgs that contains the event data.</param>
        protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
        {
            if (Deserializing == false)
            {
                if (PropertyChanging != null)
                {
                    PropertyChanging( this, e );
                }
            }
        }

        /// <summary>Called after the sharedPoints is added/removed, or set/cleared.</summary>
        /// <param name="sender">The object that initiated this event.</param>
        /// <param name="e">The <see cref="CollectionChangeEventArgs"/> that contains CollectionChanged event data.</param>
        protected virtual void OnSharedPointsCollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            RaisePropertyChangedEvent("SharedPoints");
        }

        /// <summary>Called when sharedPoints collection changing.</summary>
        /// <param name="sender">The object that initiated this event.</param>
        /// <param name="e">The <see cref="CollectionChangeEventArgs"/> that contains OnSharedPointsCollectionChanging event data.</param>
        protected virtual void OnSharedPointsCollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            RaisePropertyChangingEvent("SharedPoints");
        }

/// <summary>Defines equality for two BezierCurves objects.</summary>
        /// <param name="bezierCurves1">The first BezierCurves.</param>
        /// <param name="bezierCurves2">The second BezierCurves.</param>
        public static bool operator ==(BezierCurves bezierCurves1, BezierCurves bezierCurves2)
        {
            // Casting to object compares references and avoids calling this operator again.
            return (object) bezierCurves1 == null && (object) bezierCurves2 == null
                || (object) bezierCurves1 != null && (object) bezierCurves2 != null && bezierCurves1.Equals(bezierCurves2);
        }

        /// <summary>Defines Non-equality for two BezierCurves objects.</summary>
        /// <param name="bezierCurves1">The first BezierCurves.</param>
        /// <param name="bezierCurves2">The second BezierCurves.</param>
        public static bool operator !=(BezierCurves bezierCurves1, BezierCurves bezierCurves2)
        {
            // Two null references are equal. Otherwise a single null means not equal.
            if ((object) bezierCurves1 == null && (object) bezierCurves2 == null)
            {
                return false;
            }
            return (object) bezierCurves1 == null || (object) bezierCurves2 == null || !bezierCurves1.Equals(bezierCurves2);
        }

        /// <summary>Raises the PropertyChangedEvent after any object property value has been changed.</summary>
        /// <param name="propertyName">The name of the property which has changed its value.</param>
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanged(eventArgs);
        }

        /// <summary>Raises the PropertyChangingEvent after any object property value is about to be changed.</summary>
        /// <param name="propertyName">The name of the property which is about to change its value.</param>
        protected void RaisePropertyChangingEvent(string propertyName)
        {
            PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs(propertyName);
            OnPropertyChanging(eventArgs);
        }

        /// <summary>Reads a BezierCurvesControlPoints to the given archive.</summary>
        [Description("Reads a BezierCurvesControlPoints to the given archive.")]
        static public BezierCurvesControlPoints ReadBezierCurvesControlPoints(StructuredDeserializationArchive archive)
        {
            return new BezierCurvesControlPoints(DomSerializationHelper.ReadPoint2D(archive),
                                            DomSerializationHelper.ReadPoint2D(archive));
        }

        /// <summary>Reads a BezierCurvesSharedPoint to the given archive.</summary>
        [Description("Reads a BezierCurvesSharedPoint to the given archive.")]
        static public BezierCurvesSharedPoint ReadBezierCurvesSharedPoint(StructuredDeserializationArchive archive)
        {
            return new BezierCurvesSharedPoint(DomSerializationHelper.ReadPoint2D(archive),
                                            (BezierCurvesSharedPointType)archive.ReadInt32());
        }

        /// <summary>Removes the first curve and the shared point at the beginning.</summary>
        public void RemoveFromHead()
        {
            // At least one curve must remain.
            if (CurveCount == 1)
            {
                throw new Exception("Cannot remove last Bezier curve, this object must have at least one Bezier curve inside");
            }

            // Change events are held back until both the start point and the first control pair
            // are gone. The hold is released in finally even on failure.
            SharedPoints.DelayCollectionChangedEvent(true, true);
            ControlPoints.DelayCollectionChangedEvent(true, true);

            try
            {
                // Remove first control point.
                ControlPoints.RemoveAt(0);

                // Remove the start point.
                SharedPoints.RemoveAt(0);
            }
            finally
            {
                ControlPoints.DelayCollectionChangedEvent(false, true);
                SharedPoints.DelayCollectionChangedEvent(false, true);
            }
        }

        /// <summary>Removes the last curve and the shared point at the end.</summary>
        public void RemoveFromTail()
        {
            if (CurveCount == 1)
            {
                throw new Exception("Cannot remove last Bezier curve, this object must have at least one Bezier curve inside");
            }

            // Change events are held back until both the end point and the last control pair are
            // gone. The hold is released in finally even on failure.
            SharedPoints.DelayCollectionChangedEvent(true, true);
            ControlPoints.DelayCollectionChangedEvent(true, true);

            try
            {
                // Remove last control point.
                ControlPoints.RemoveAt(ControlPoints.Count - 1);

                // Remove the end point.
                SharedPoints.RemoveAt(SharedPoints.Count - 1);
            }
            finally
            {
                ControlPoints.DelayCollectionChangedEvent(false, true);
                SharedPoints.DelayCollectionChangedEvent(false, true);
            }
        }

        /// <summary>Renders the object's fill style.</summary>
        /// <param name="graphics">Specified IRenderGraphics.</param>
        public void RenderFill(IRenderGraphics graphics)
        {
            if (!IsEmpty)
            {
                // Winding fill mode. The path is disposed once it has been filled.
                GraphicsPath path = new GraphicsPath(FillMode.Winding);
                using (path)
                {
                    AddToGraphicsPath(path, graphics.UnitType);
                    graphics.FillPath(path);
                }
            }
        }

        /// <summary>Renders the object's outline style.</summary>
        /// <param name="graphics">Specified IRenderGraphics.</param>
        public void RenderOutline(IRenderGraphics graphics)
        {
            if (!IsEmpty)
            {
                // Uses the same start-then-triples layout as AddToGraphicsPath, drawn directly
                // without a GraphicsPath.
                PointF[] points = new PointF[CurveCount * 3 + 1];
                CopyTo(points, graphics.UnitType, 0);
                graphics.DrawBeziers(points);
            }
        }

        /// <summary>Create a new object with reversed start and end points from this object.</summary>
        public IGeometry1DPrimitive ReverseStartAndEndPoints()
        {
            // The result is a new object with the control pairs and shared points in reverse
            // order. This object is left unchanged.
            BezierCurves curve = new BezierCurves();

            //Add reverse control Points
            for (int controlPointsIndex = ControlPoints.Count - 1; controlPointsIndex >= 0; controlPointsIndex--)
            {
                BezierCurvesControlPoints controlPoints = (BezierCurvesControlPoints)ControlPoints[controlPointsIndex].Clone();
                curve.ControlPoints.Add(new BezierCurvesControlPoints(controlPoints.ControlPoint2, controlPoints.ControlPoint1));
            }

            //Add reverse SharedPoints
            for (int sharedPointsIndex = SharedPoints.Count - 1; sharedPointsIndex >= 0; sharedPointsIndex--)
            {
                BezierCurvesSharedPoint sharedPoints = (BezierCurvesSharedPoint)SharedPoints[sharedPointsIndex].Clone();
                curve.SharedPoints.Add(sharedPoints);
            }

            return curve;
        }

        /// <summary>Scales object's size - specified x and y - relative to the origin.</summary>
        /// <param name="scaleX">Specified value to scale on the x-axis.</param>
        /// <param name="scaleY">Specified value to scale on the y-axis.</param>
        public void Scale(float scaleX, float scaleY)
        {
            // Scales about Point2D.Empty as the origin.
            Scale(scaleX, scaleY, Point2D.Empty);
        }

        /// <summary>Scales object's size - specified x and y - relative to the given point.</summary>
        /// <param name="scaleX">Specified value to scale on the x-axis.</param>
        /// <param name="scaleY">Specified value to scale on the y-axis.</param>
        /// <param name="origin">Specified point from which to base the scaling.</param>
        public void Scale(float scaleX, float scaleY, Point2D origin)
        {
            // Skipped when there are no curves or when both factors are 1.
            if (!IsEmpty && (scaleX != 1 || scaleY != 1))
            {
                ControlPoints.Scale(scaleX, scaleY, origin);
                SharedPoints.Scale(scaleX, scaleY, origin);
            }
        }
        /// <summary>Serializes the object using the given archive.</summary>
        [Description("Serializes the object using the given archive.")]
        public virtual void Serialize(StructuredSerializationArchive archive)
        {
            // The write order must match Deserialize, and the point type is stored as its int
            // value.
            archive.WriteVersion(1, 0, 0, 0);
            archive.Write(sharedPoints.Count);
            foreach (BezierCurvesSharedPoint point in sharedPoints)
            {
                WriteBezierCurvesSharedPoint(archive, point);    
            }
            archive.Write(controlPoints.Count);
            foreach (BezierCurvesControlPoints points in controlPoints)
            {
                WriteBezierCurvesControlPoints(archive, points);
            }
        }

        /// <summary>Sets the measurement unit type of this object.</summary>
        /// <param name="unitType">Measurement unit type.</param>
        public void SetUnitType(MeasurementUnitType unitType)
        {
            // Both collections are set, so afterwards they report the same unit type.
            controlPoints.SetUnitType(unitType);
            sharedPoints.SetUnitType(unitType);
        }

        /// <summary>Creates an element from this object.</summary>
        public Element ToElement()
        {
            return new ElementBezierCurves(this);
        }

        
        /// <summary>Creates a path out of this object.</summary>
        public Path ToPath(bool closeFigure)
        {
            return GenericGeometry2D.ConvertToPath(this, closeFigure);
        }

        /// <summary>Creates a polyspline out of this object.</summary>
        public Polyspline ToPolyspline()
        {
            Polyspline polyspline = new Polyspline();

            // Each curve is passed to the polyspline in order through GetCurve.
            for (int i = 0; i < CurveCount; i++)
            {
                BezierCurve bezierCurve = GetCurve(i);
                polyspline.AddToTail(bezierCurve);
            }

            return polyspline;
        }

        /// <summary>Transform this object using the given TransformationQueue.</summary>
        /// <param name="transforms">Specified TransformationQueue.</param>
        public IGeometryPrimitive Transform(TransformOperationQueue transforms)
        {
            if (transforms == null)
            {
                throw new ArgumentNullException("transforms");
            }
            
            // copy the shared point locations and control point locations into an
            // array of type Point2D.
            Point2D[] points = new Point2D[CurveCount * 3 + 1];
            CopyTo(points, 0);
            // transform the points.
            transforms.TransformPoints(points);
            if (IsEmpty)
            {
                return new BezierCurves();
            }
            
            // This is rebuilt the same way as in Invert, and relies on the start-then-triples
            // layout written by CopyTo.
            BezierCurves transformedCurves = new BezierCurves(new BezierCurve(points[0], points[3], points[1], points[2]));
            for (int curveArrayIndex = 4; curveArrayIndex < points.Length; curveArrayIndex += 3)
            {
                // Join types are carried over from this object exactly as in Invert.
                transformedCurves.AddToTail(points[curveArrayIndex + 2], points[curveArrayIndex], points[curveArrayIndex + 1],
                                        SharedPoints[transformedCurves.CurveCount].Type);
            }
            return transformedCurves;
        }

        /// <summary>Unhook all the controlPoints events.</summary>
        private void UnhookControlPointsEvents()
        {
             if (controlPoints != null)
            {
                // A new delegate for the same method and target compares equal, so -= removes the
                // handler added when hooking.
                controlPoints.CollectionChanging -= new CollectionChangeEventHandler(OnControlPointsCollectionChanging);
                controlPoints.CollectionChanged -= new CollectionChangeEventHandler(OnControlPointsCollectionChanged);
            }
        }

        /// <summary>Unhook all the sharedPoints events.</summary>
        private void UnhookSharedPointsEvents()
        {
         if (sharedPoints != null)
            {
                sharedPoints.CollectionChanging -= new CollectionChangeEventHandler(OnSharedPointsCollectionChanging);
                sharedPoints.CollectionChanged -= new CollectionChangeEventHandler(OnSharedPointsCollectionChanged);
            }
        }

        /// <summary>Writes a BezierCurvesControlPoints to the given archive.</summary>
        [Description("Writes a BezierCurvesControlPoints to the given archive.")]
        static public void WriteBezierCurvesControlPoints(StructuredSerializationArchive archive, BezierCurvesControlPoints pointsValue)
        {
            DomSerializationHelper.WritePoint2D(archive, pointsValue.ControlPoint1);
            DomSerializationHelper.WritePoint2D(archive, pointsValue.ControlPoint2);
        }

        /// <summary>Writes a BezierCurvesSharedPoint to the given archive.</summary>
        [Description("Writes a BezierCurvesSharedPoint to the given archive.")]
        static public void WriteBezierCurvesSharedPoint(StructuredSerializationArchive archive, BezierCurvesSharedPoint pointValue)
        {
            DomSerializationHelper.WritePoint2D(archive, pointValue.Location);
            archive.Write((int)pointValue.Type);
        }

        /// <summary>Gets the bounding rectangle for this object.</summary>
        [System.ComponentModel.Browsable(false)]
        [Recordable(false)]
        public Rectangle2D Bounds
        {
            get
            {
                return GenericGeometry2D.GetBounds(this, true);
            }
        }

        /// <summary>Gets if this object is closed or not..</summary>
        [System.ComponentModel.Browsable(false)]
        public bool Closed
        {
            get
            {
                // The chain is open and never joins its end back to its start.
                return false;
            }
        }

        /// <summary>Collection of control points for the contained Bezier curves.</summary>
        [Description("Collection of control points for the contained Bezier curves.")]
        [MergableProperty(false)]
        [Hookable(true)]
        public BezierCurvesControlPointsCollection ControlPoints
        {
            get
            {
                return controlPoints;
            }
        }

        /// <summary>Gets the total number of contained Bezier curves.</summary>
        [Browsable(false)]
        public int CurveCount
        {
            get
            {
                // A single shared point gives no curve, and n + 1 shared points give n curves.
                if (SharedPoints.Count >= 2)
                {
                    return SharedPoints.Count - 1;
                }

                return 0;
            }
        }

        /// <summary>The deserializing flag for the object.</summary>
        [Browsable(false)]
        [Description("The deserializing flag for the object.")]
        public bool Deserializing
        {
            // Set around loading to mute PropertyChanging and PropertyChanged.
            get { return deserializing; }
            set { deserializing = value; }
        }

        /// <summary>Gets a value indicating if this object has been Disposed.</summary>
        [Browsable(false)]
        public bool Disposed
        {
            get
            {
                return disposed;
            }
        }

        /// <summary>Gets an empty BezierCurve object.</summary>
        public static BezierCurves Empty
        {
            get
            {
                // A new instance is returned on each call, so changing it cannot affect other
                // callers.
                return new BezierCurves();
            }
        }

        /// <summary>Gets or Sets the end location of this object.</summary>
        [Recordable(false)]
        [Browsable(false)]
        [Hookable(false)]
        public Point2D EndPoint
        {
            get
            {
                if (SharedPoints.Count == 0)
                {
                    return Point2D.Empty;
                }
                return SharedPoints[SharedPoints.Count - 1].Location;
            }
            set
            {
                if (SharedPoints.Count == 0)
                {
                    SharedPoints.Add(new BezierCurvesSharedPoint(value, BezierCurvesSharedPointType.Cubic));

                    // Adjust the control points of the new curve.
                    ControlPoints.Add(new BezierCurvesControlPoints(value, value));
                    SharedPoints.Add(new BezierCurvesSharedPoint(value, BezierCurvesSharedPointType.Cubic));
                }
                else
                {
                    // Only the last shared point moves. The last curve's control points stay where
                    // they were.
                    SharedPoints[SharedPoints.Count - 1].Location = value;
                }

            }
        }

        /// <summary>Gets a value indicating whether the curve object is empty.</summary>
        [Browsable(false)]
        public bool IsEmpty
        {
            get
            {
                // True whenever there are fewer than two shared points.
                return CurveCount <= 0;
            }
        }

        /// <summary>Collection of points that represents the connection points between the Bezier curves.</summary>
        [Description("Collection of points that represents the connection points between the Bezier curves.")]
        [MergableProperty(false)]
        [Hookable(true)]
        public BezierCurvesSharedPointCollection SharedPoints
        {
            get
            {
                return sharedPoints;
            }
        }

        /// <summary>Gets or Sets the start location of this object.</summary>
        [Hookable(false)]
        [Recordable(false)]
        [Browsable(false)]
        public Point2D StartPoint
        {
            get
            {
                if (SharedPoints.Count == 0)
                {
                    return Point2D.Empty;
                }
                return SharedPoints[0].Location;
            }
            set
            {
                if (SharedPoints.Count == 0)
                {
                    SharedPoints.Add(new BezierCurvesSharedPoint(value, BezierCurvesSharedPointType.Cubic));

                    // Adjust the control points of the new curve.
                    ControlPoints.Add(new BezierCurvesControlPoints(value, value));
                    SharedPoints.Add(new BezierCurvesSharedPoint(value, BezierCurvesSharedPointType.Cubic));
                }
                else
                {
                    // Only the first shared point moves. The first curve's control points stay
                    // where they were.
                    SharedPoints[0].Location = value;
                }
            }
        }

#endregion Public Instance Properties

#region Private Constants, Instance and Shared State Variables

        /// <summary>
        /// When the object is not empty, this holds one pair per curve, which is one fewer than the
        /// number of shared points.
        /// </summary>
        private BezierCurvesControlPointsCollection controlPoints;

        private bool disposed;

        /// <summary>The deserializing flag for deserialization.</summary>
        [Description("The deserializing flag for deserialization.")]
        private bool deserializing;

        private BezierCurvesSharedPointCollection sharedPoints;

#endregion Private Constants, Instance and Shared State Variables



#region PropertyChanged related

        /// <summary>The PropertyChanged event, raised after any object property value has been changed.</summary>
        [Description("The PropertyChanged event, raised after any object property value has been changed.")]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The PropertyChanging event, raised when any object property value is about to be changed.</summary>
        [Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
        public event PropertyChangedEventHandler PropertyChanging;

#endregion PropertyChanged related


    }
}

#endregion
