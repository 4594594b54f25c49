/*
 * A control point tied by index to one vertex of a Polyspline geometry. Its location is that
 * vertex mapped through the owner's transform, and a drag offset is mapped back through the
 * owner's inverse before it is added to the stored vertex. The constructor checks the index
 * against the geometry's element count, using a stricter lower bound for open figures.
 */
using System;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	public sealed class PolysplineControlPoint : GeometryControlPoint, ICloneable
	{
		#region Construction

		public PolysplineControlPoint(Polyspline geometry, int polysplinePointIndex) : base(geometry)
		{
			// Closed figure: any index from 0 to Elements.Count - 1 is accepted, so with 4
			// elements the valid indexes are 0 to 3.
			if (geometry.Closed)
				if (polysplinePointIndex < 0 || polysplinePointIndex > geometry.Elements.Count - 1)
					throw new ArgumentException("Specified polyspline point index must be greater or equal than 0 and less or equal than the number of polyspline points in the owner element",
						"polysplinePointIndex");

			// Open figure: the lower bound rises to 1, so with 4 elements only 1 to 3 pass and
			// index 0 throws.
			if (!geometry.Closed)
				if (polysplinePointIndex < 1 || polysplinePointIndex > geometry.Elements.Count - 1)
					throw new ArgumentException("Specified polyspline point index must be greater or equal than 1 and less than the number of polyspline points in the owner element (to exclude the start and end points of the ElementPolyspline object)",
						"polysplinePointIndex");

			this.polysplinePointIndex = polysplinePointIndex;
		}

		#endregion

		#region Properties and Attributes

        [System.ComponentModel.Browsable(false)]
		public override string Description {
            get { return string.Format("Polyspline shared point {0}", PolysplinePointIndex); }
        }

        [Hookable(false)]
        [System.ComponentModel.Browsable(false)]
        [Recordable(false)]
		internal new Polyspline Geometry {
            get { return base.Geometry as Polyspline; }

            // A null geometry throws here, before the base setter is reached.
            set {
                if (value == null)
                    throw new ArgumentNullException("Geometry");

                base.Geometry = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public int PolysplinePointIndex {get {return polysplinePointIndex;}}

		#endregion

		#region Private methods

		/// <summary>
		/// The geometry holds untransformed coordinates. When there is an owner, its transform
		/// turns the stored vertex into the displayed location.
		/// </summary>
		protected override Point2D GetCustomElementPointLocation()
		{
			Point2D point = Geometry.Points[PolysplinePointIndex];

			if (Owner != null)
                point = Owner.GetTransformedPoint(point);

			return point;
		}

		/// <summary>
		/// This reverses the mapping in GetCustomElementPointLocation. The offset is converted by
		/// the owner's inverse so the vertex moves by the intended amount under a transformed
		/// owner.
		/// </summary>
		protected override void ApplyOffset(IGeometryPrimitive geometry, Size2D offset)
		{
			Size2D vector = offset;

			if (Owner != null)
                vector = Owner.GetInvertedVector(vector);

			// The vertex is read, offset, then assigned back through the indexer so the moved
			// value ends up in the geometry's point collection.
			Point2D point = (geometry as Polyspline).Points[PolysplinePointIndex];
			point.Offset((Point2D) vector);
			(geometry as Polyspline).Points[PolysplinePointIndex] = point;
		}

		#endregion

		#region Methods

        /// <summary>
        /// The copy shares the same Geometry object and index and carries over the display settings
        /// and the serialization flag. Its constructor checks the index again against the current
        /// geometry.
        /// </summary>
        public override object Clone()
		{
            return new PolysplineControlPoint(Geometry, PolysplinePointIndex) { FillColor = FillColor, OutlineColor =  OutlineColor, ShapeSize = ShapeSize, ShapeType = ShapeType, Locked = Locked, rarelyModifiedPropertiesNeedSerialization = rarelyModifiedPropertiesNeedSerialization };
		}

		#endregion

		#region Private fields

		private int polysplinePointIndex = 0;

		#endregion
	}
}
