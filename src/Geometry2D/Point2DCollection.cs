/*
 * Holds an ordered list of Point2D values, rejects items of any other type, and runs
 * whole-collection edits over it: offsetting, scaling, unit changes and queued transforms. Batch
 * edits rewrite the points and sit between a DelayCollectionChangedEvent(true, ...) call and a
 * matching (false, ...) call, most of them inside try/finally. Scale finds the collection's common
 * unit with GetUnitType and puts one TransformScale into a TransformOperationQueue. It hands the
 * queue to Transform, which copies the points out, transforms the copy and writes it back.
 * Serialize and Deserialize use a version-tagged, count-prefixed list of points.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Geometry2D
{
    [TypeConverter(typeof(Point2DCollectionConverter))]
    [Editor(typeof(Point2DCollectionEditor), typeof(UITypeEditor))]
    [ContentsHookable(false)]
    public class Point2DCollection : ExtendedCollectionBase, ICollection, IEnumerable, ICloneable, IInlineSerialization
    {
        #region Constructors
        /// <summary>
        /// Lower bound on the point count for the editor. It is 0 here and 3 when a Polygon
        /// constructor passes it; only the protected constructors and the MinNumberOfPointsInEditor
        /// setter change it.
        /// </summary>
        private int minNumberOfPointsInEditor = 0;

        public Point2DCollection() : base(false)
        {
        }

        [Description("Constructor.")]
        protected Point2DCollection(StructuredDeserializationArchive archive) : base(archive)
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the base is set up with false before
        /// the minimum is stored.
        /// </summary>
        protected Point2DCollection(int minNumberOfPointsInEditor) : this()
        {
            this.minNumberOfPointsInEditor = minNumberOfPointsInEditor;
        }

        /// <summary>
        /// Adds every element of array in order through Add, so each point takes the same List path
        /// as a single Add call.
        /// </summary>
        public Point2DCollection(Point2D[] array, int index) : base(false)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            DelayCollectionChangedEvent(true, false);
            try
            {
                for (int i = 0; i < array.Length; i++)
                {
                    Point2D point = array[i];
                    this.Add(point);
                }
            }
            finally
            {
                // The finally block makes sure the opening DelayCollectionChangedEvent call above
                // always gets its matching closing call, even when an Add throws partway through
                // the array.
                DelayCollectionChangedEvent(false, false);
            }
        }

        /// <summary>
        /// The array constructor runs first and adds all points; only then is the editor minimum
        /// stored.
        /// </summary>
        protected Point2DCollection(Point2D[] array, int index, int minNumberOfPointsInEditor) :
          this(array, index)
        {
            this.minNumberOfPointsInEditor = minNumberOfPointsInEditor;
        }

        /// <summary>
        /// Each PointF becomes a Point2D tagged with the caller's unitType before it is added.
        /// </summary>
        public Point2DCollection(PointF[] array, MeasurementUnitType unitType, int index) : base(false)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            DelayCollectionChangedEvent(true, false);
            try
            {
                for (int i = 0; i < array.Length; i++)
                {
                    Point2D point = new Point2D(array[i], unitType);
                    this.Add(point);
                }
            }
            finally
            {
                DelayCollectionChangedEvent(false, false);
            }
        }

        protected Point2DCollection(PointF[] array, MeasurementUnitType unitType, int index, int minNumberOfPointsInEditor) :
          this(array, unitType, index)
        {
            this.minNumberOfPointsInEditor = minNumberOfPointsInEditor;
        }

        /// <summary>
        /// Each PointF goes through the dpiX/dpiY constructor of Point2D with
        /// MeasurementUnitType.Point, so the stored points carry the Point unit rather than one the
        /// caller picks.
        /// </summary>
        public Point2DCollection(PointF[] array, float dpiX, float dpiY, int index) : base(false)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            DelayCollectionChangedEvent(true, false);
            try
            {
                for (int i = 0; i < array.Length; i++)
                {
                    Point2D point = new Point2D(array[i], dpiX, dpiY, MeasurementUnitType.Point);
                    this.Add(point);
                }
            }
            finally
            {
                DelayCollectionChangedEvent(false, false);
            }
        }

        protected Point2DCollection(PointF[] array, float dpiX, float dpiY, int index, int minNumberOfPointsInEditor) :
          this(array, dpiX, dpiY, index)
        {
            this.minNumberOfPointsInEditor = minNumberOfPointsInEditor;
        }

        #endregion

        #region Methods

        public int Add(Point2D point)
        {
            return List.Add(point);
        }

        /// <summary>
        /// Returns a plain Point2DCollection even when called on a subclass, and the copy keeps the
        /// default editor minimum of 0. Points go straight into InnerList rather than through Add.
        /// </summary>
        public object Clone()
        {
            Point2DCollection cloned = new Point2DCollection();
            foreach (Point2D point in this.List)
            {
                cloned.InnerList.Add(point);
            }
            return cloned;
        }

        public void CopyFrom(Point2DCollection source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Without this reference check, copying a collection onto itself would Clear it and
            // then AddRange from the now-empty source, losing every point.
            if ((object)source != (object)this)
            {
                DelayCollectionChangedEvent(true, true);
                Clear();
                AddRange(source);
                DelayCollectionChangedEvent(false, true);
            }
        }

        /// <summary>
        /// index is the first slot of array to fill; array needs room for Count points from there.
        /// </summary>
        public virtual void CopyTo(Point2D[] array, int index)
        {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// Writes Count converted points starting at array[index]. An array too short from index
        /// throws at the first slot past its end, after the earlier slots have already been
        /// written.
        /// </summary>
        public virtual void CopyTo(PointF[] array, MeasurementUnitType unitType, int index)
        {
            foreach (Point2D point in List)
            {
                array[index] = point.ToPointF(unitType);
                index++;
            }
        }

        public virtual void CopyTo(PointF[] array, float dpiX, float dpiY, int index)
        {
            foreach (Point2D point in List)
            {
                array[index] = point.ToPointF(dpiX, dpiY);
                index++;
            }
        }

        /// <summary>
        /// Deserializes the object using the given <see cref="StructuredDeserializationArchive" />.
        /// </summary>
        [Description("Deserializes the object using the given archive.")]
        public override void Deserialize(StructuredDeserializationArchive archive)
        {
            // Reads the same version, count and point sequence that Serialize writes. Points are
            // appended to InnerList, so anything already in the list stays in front of them.
            archive.ReadVersion(1, 0, 0, 0);

            int count = archive.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                InnerList.Add(DomSerializationHelper.ReadPoint2D(archive));
            }
        }

        public MeasurementUnitType GetUnitType()
        {
            bool mixed;
            return GetUnitType(out mixed);
        }

        /// <summary>
        /// Returns the unit of the first non-empty point and sets mixed when units differ.
        /// zeroLength turns true once a non-empty point has set value, and empty points never set
        /// value or compete with it. A point that reports itself mixed ends the scan at once with
        /// mixed true; it returns that point's unit if no non-empty point came before, else the
        /// stored one. Example: Millimeter, Empty, Point takes Millimeter from the first point,
        /// skips the second, and on the third returns Millimeter with mixed true.
        /// </summary>
        public MeasurementUnitType GetUnitType(out bool mixed)
        {
            MeasurementUnitType value = MeasurementUnitType.Millimeter;
            bool zeroLength = false;

            for (int i = 0; i < List.Count; i++)
            {
                Point2D current = (Point2D)List[i];

                MeasurementUnitType currentValue = current.GetUnitType(out mixed);
                if (mixed)
                {
                    if (zeroLength == false)
                    {
                        return currentValue;
                    }
                    return value;
                }

                if (zeroLength != false && !current.IsEmpty)
                {
                    if (value != currentValue)
                    {
                        mixed = true;
                        return value;
                    }
                }

                if (zeroLength != true && !current.IsEmpty)
                {
                    value = currentValue;
                    zeroLength = true;
                }
            }

            // Reached only when no point reported mixed and all non-empty points shared one unit;
            // an empty or all-empty collection gets Millimeter here.
            mixed = false;
            return value;
        }

        public void Insert(int index, Point2D point)
        {
            List.Insert(index, point);
        }

        /// <summary>
        /// Works on a copy of the points. The copy is written back only when InvertPoints reports
        /// success through inverted, so a failed inversion leaves the collection unchanged. An
        /// empty queue returns before any copy is made.
        /// </summary>
        public void Invert(TransformOperationQueue transforms)
        {
            if (transforms == null)
            {
                throw new ArgumentNullException("transforms");
            }

            if (transforms.Count == 0)
            {
                return;
            }

            bool inverted;

            Point2D[] array = new Point2D[this.Count];
            this.CopyTo(array, 0);
            transforms.InvertPoints(array, out inverted);
            if (inverted)
            {
                DelayCollectionChangedEvent(true, true);
                try
                {
                    this.InnerList.Clear();
                    this.InnerList.AddRange(array);
                }
                finally
                {
                    DelayCollectionChangedEvent(false, true);
                }
            }
        }

        /// <summary>
        /// An empty offset or an empty collection returns before the delay pair, so neither case
        /// makes the DelayCollectionChangedEvent calls.
        /// </summary>
        public void Offset(Point2D point)
        {
            if (point.IsEmpty)
            {
                return;
            }

            if (this.Count == 0)
            {
                return;
            }

            DelayCollectionChangedEvent(true, true);
            try
            {
                for (int i = 0; i < this.Count; i++)
                {
                    // Each point is read out of InnerList, offset, and stored back into the same
                    // slot.
                    Point2D value = (Point2D)InnerList[i];
                    value.Offset(point);
                    InnerList[i] = value;
                }
            }
            finally
            {
                DelayCollectionChangedEvent(false, true);
            }
        }

        /// <summary>
        /// A hash built from the points in order, for subclasses whose Equals compares the points.
        /// </summary>
        protected int GetPointsHashCode()
        {
            // Seeding with Count and folding in each point with multiply-by-31 makes the order of
            // points matter, and unchecked lets the product wrap instead of throwing. Example: two
            // points hashing to 5 and 7 give 2*31+5 = 67, then 67*31+7 = 2084.
            int hash = this.Count;
            for (int i = 0; i < this.Count; i++)
            {
                hash = unchecked(hash * 31 + this[i].GetHashCode());
            }
            return hash;
        }

        /// <summary>
        /// After the base check, any item that is not a Point2D is rejected with a plain Exception.
        /// </summary>
        protected override void OnValidate(object value)
        {
            base.OnValidate(value);

            if (!(value is Point2D))
            {
                throw new Exception("This collection only handles items of Point2D type");
            }
        }

        public void Scale(float scaleX, float scaleY)
        {
            Scale(scaleX, scaleY, Point2D.Empty);
        }

        /// <summary>
        /// Returns early for an empty collection or for factors of exactly 1 and 1. Otherwise the
        /// queue is built in the unit GetUnitType picks for the points, and the using block
        /// disposes it once Transform has run.
        /// </summary>
        public void Scale(float scaleX, float scaleY, Point2D origin)
        {
            if (this.Count == 0)
            {
                return;
            }

            if (scaleX == 1f && scaleY == 1)
            {
                return;
            }

            TransformOperationQueue transforms = new TransformOperationQueue(this.GetUnitType());
            using (transforms)
            {
                TransformScale transformScale = new TransformScale(scaleX, scaleY, origin);
                transforms.Enqueue(transformScale);
                this.Transform(transforms);
            }
        }

        /// <summary>
        /// Serializes the object using the given <see cref="StructuredSerializationArchive" />.
        /// </summary>
        [Description("Serializes the object using the given archive.")]
        public override void Serialize(StructuredSerializationArchive archive)
        {
            // Writes the version, then the point count, then each point in enumeration order;
            // Deserialize reads back the same sequence.
            archive.WriteVersion(1, 0, 0, 0);

            archive.Write(this.Count);
            foreach (Point2D point in this)
            {
                DomSerializationHelper.WritePoint2D(archive, point);
            }
        }

        /// <summary>
        /// Writes back through List and passes false as the second DelayCollectionChangedEvent
        /// argument, as the constructors do, whereas Offset, Invert, Transform and CopyFrom pass
        /// true.
        /// </summary>
        public void SetUnitType(MeasurementUnitType unitType)
        {
            DelayCollectionChangedEvent(true, false);
            try
            {
                for (int i = 0; i < List.Count; i++)
                {
                    Point2D value = (Point2D)List[i];
                    value.SetUnitType(unitType);
                    List[i] = value;
                }
            }
            finally
            {
                DelayCollectionChangedEvent(false, false);
            }
        }

        public void Transform(TransformOperationQueue transforms)
        {
            if (transforms == null)
            {
                throw new ArgumentNullException("transforms");
            }

            if (transforms.Count == 0)
            {
                return;
            }

            // Points are copied out and TransformPoints works on the array. The array, as that
            // call leaves it, then replaces the list contents between the delay pair.
            Point2D[] array = new Point2D[this.Count];
            this.CopyTo(array, 0);
            transforms.TransformPoints(array);

            DelayCollectionChangedEvent(true, true);
            try
            {
                this.InnerList.Clear();
                this.InnerList.AddRange(array);
            }
            finally
            {
                DelayCollectionChangedEvent(false, true);
            }
        }

        #endregion

        #region Properties

        public Point2D this[int index]
        {
            get { return (Point2D)List[index]; }
            set { List[index] = value; }
        }

        [Browsable(false)]
        public int MinNumberOfPointsInEditor
        {
            get { return this.minNumberOfPointsInEditor; }
            set
            {
                // Setting the current value returns without any check. A different negative value
                // throws ArgumentException and leaves the field unchanged.
                if (this.minNumberOfPointsInEditor != value)
                {
                    if (value < 0)
                    {
                        throw new ArgumentException("Specified minimal number of points cannot be a negative number!", "value");
                    }
                    this.minNumberOfPointsInEditor = value;
                }
            }
        }

        #endregion

    }
}
