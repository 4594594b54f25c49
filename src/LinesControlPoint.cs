using System;
using System.Drawing;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Provides behaviors for a geometry control point that its geometry is defined by a <see cref="IxdaLio.DrariRix.Geometry2D.Lines"/>.
    /// </summary>
    /// <seealso cref="IxdaLio.DrariRix.Geometry2D.Lines"/>
    public sealed class LinesControlPoint : GeometryControlPoint, ICloneable
    {
        private int linesConnectionPointIndex;

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        /// <param name="geometry">The lines geometry object.</param>
        /// <param name="linesConnectionPointIndex">Ceratin index in the points collection in the polyline geometry.</param>
        /// <exception cref="ArgumentException">Specified <paramref name="linesConnectionPointIndex"/> is not in the valid rage.</exception>
        public LinesControlPoint(Lines geometry, int linesConnectionPointIndex) : base(geometry)
        {
            // Only interior points can be moved. Index 0 and the last index are the line's start
            // and end, so a polyline with fewer than 3 points has no valid index.
            if (linesConnectionPointIndex < 1 || linesConnectionPointIndex > geometry.Count - 2) 
                throw new ArgumentException("Specified geometry lines connection point index must be greater or equal than 1 and less than the number of lines connection points in the owner element minus 1 (to exclude the start and end points)", "linesConnectionPointIndex");
            this.linesConnectionPointIndex = linesConnectionPointIndex;
        }

        /// <summary>
        /// Offsets the geometry.
        /// </summary>
        /// <param name="geometry">The geometry to offset.</param>
        /// <param name="offset">The offset size.</param>
        protected override void ApplyOffset(IGeometryPrimitive geometry, Size2D offset)
        {
            Size2D transformedOffset = offset;
            if (this.Owner != null)
            {
                // The offset arrives in document space and is mapped back into the owner's local
                // space before the geometry point is moved.
                transformedOffset = this.Owner.GetInvertedVector(transformedOffset);
            }

            // Point2D is copied by value here, so the offset point must be written back to the
            // geometry for the move to take effect.
            Point2D lineConnectionPoint = (geometry as Lines)[this.LinesConnectionPointIndex];
            lineConnectionPoint.Offset((Point2D) transformedOffset);
            (geometry as Lines)[this.LinesConnectionPointIndex] = lineConnectionPoint;
        }

        #region ICloneable Members

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A lightweight copy of this instance.</returns>
        public override object Clone()
        {
            // The clone points at the same Lines geometry, not a copy of it, so moving either
            // control point changes the shared polyline.
            return new LinesControlPoint(this.Geometry, this.LinesConnectionPointIndex)
            {
                FillColor = this.FillColor,
                OutlineColor = this.OutlineColor,
                ShapeSize = this.ShapeSize,
                ShapeType = this.ShapeType,
                Locked = this.Locked,
                rarelyModifiedPropertiesNeedSerialization = this.rarelyModifiedPropertiesNeedSerialization
            };
        }

        #endregion

        /// <summary>
        /// Gets the location of the anchor point is defined for the <see cref="Point"/> objects for the element that owns
        /// the current <see cref="ElementPoint"/> instance.
        /// </summary>
        /// <value>The location of the anchor point relative to the drawing document layout.</value>
        protected override Point2D GetCustomElementPointLocation()
        {
            Point2D point = this.Geometry[this.LinesConnectionPointIndex];
            if (this.Owner != null)
            {
                // Geometry points are stored in the owner's local space and are transformed into
                // document space for display.
                point = this.Owner.GetTransformedPoint(point);
            }

            return point;
        }

        /// <summary>
        /// Gets the string that represent this instance.
        /// </summary>
        [Browsable(false)]
        public override string Description
        {
            get
            {
                return String.Format("Polyline connection point {0}", this.LinesConnectionPointIndex);
            }
        }

        /// <summary>
        /// Gets or sets the geometry.
        /// </summary>
        /// <exception cref="ArgumentNullException">Value must not be a null reference (Nothing in Visual Basic).</exception>
        [Browsable(false)]
        [Recordable(false), Hookable(false)]
        internal new Lines Geometry
        {
            get
            {
                return base.Geometry as Lines;

            }
            set
            {
                if (value == null) 
                    throw new ArgumentNullException(nameof(Geometry));
                base.Geometry = value;
            }
        }
        /// <summary>
        /// Gets a value that represents a polyline connection point index.
        /// </summary>
        [Browsable(false)]
        public int LinesConnectionPointIndex
        {
            get
            {
                return this.linesConnectionPointIndex;
            }
        }
    }

}
