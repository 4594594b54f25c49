using System;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Shape-aware control points for CardinalCurve geometry.
	/// </summary>
	/// <remarks>This class extends the control point functionality defined in <see cref="GeometryControlPoint"/> by providing 
	/// access to the geometry so it can be reshaped and identifying on-screen control points of the CardinalCurve geometry 
	/// so that they are moveable at runtime.</remarks>
	public sealed class CardinalCurveControlPoint : GeometryControlPoint, ICloneable
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="geometry">The cardinal curve geometry control point owner (geometry).</param>
		/// <param name="curvePointIndex">Geometry cardinal curve's point index.</param>
		public CardinalCurveControlPoint(CardinalCurve geometry, int curvePointIndex)
			: base(geometry)
		{
			// Valid indexes are 1 to Count-2; the start and end points have no handle. For
			// example, with 5 points the valid indexes are 1, 2 and 3.
			if (curvePointIndex < 1 || curvePointIndex > geometry.Count - 2)
				throw new ArgumentException("Specified geometry cardinal curve point index must be greater or equal than 1 and " +
					"less than the number of curve points in the owner element minus 1 (to exclude the start and end points)", "curvePointIndex");
			this.curvePointIndex = curvePointIndex;
		}

		protected override void ApplyOffset(IGeometryPrimitive geometry, Size2D offset)
		{
			// The screen offset is inverted into geometry space when there is an owner, so the
			// stored point stays local.
			Size2D desiredOffset = offset;
			if (Owner != null)
				// Position is relative to zero point, so will not be affected by a move
				desiredOffset = Owner.GetInvertedVector(desiredOffset);
			// The point is read, offset and written back as a whole, because the indexer returns a
			// value that has to be reassigned.
			Point2D aPoint = ((CardinalCurve)geometry)[curvePointIndex];
			aPoint.Offset((Point2D)desiredOffset);
			((CardinalCurve)geometry)[curvePointIndex] = aPoint;
		}

		/// <summary>
		/// Clone the object.
		/// </summary>
		public override object Clone()
		{
			// The clone shares the same geometry object, so moving one handle reshapes the curve
			// of both.
			return new CardinalCurveControlPoint(Geometry, CardinalCurvePointIndex)
			{
				FillColor = FillColor,
				OutlineColor = OutlineColor,
				ShapeSize = ShapeSize,
				ShapeType = ShapeType,
				Locked = Locked,
				rarelyModifiedPropertiesNeedSerialization = rarelyModifiedPropertiesNeedSerialization
			};
		}

		protected override Point2D GetCustomElementPointLocation()
		{
			// The stored point is local; it is mapped through the owner's transform to get its
			// screen position.
			Point2D aPoint = Geometry[CardinalCurvePointIndex];
			if (Owner != null)
				// Position is relative to zero point, so will not be affected by a move
				aPoint = Owner.GetTransformedPoint(aPoint);
			return aPoint;
		}

		[Hookable(false)]
		[Recordable(false)]
		[System.ComponentModel.Browsable(false)]
		internal new CardinalCurve Geometry
		{
			get
			{
				return base.Geometry as CardinalCurve;
			}
			set
			{
				// Null is rejected; a geometry of another type would make the getter return null.
				if (value == null)
					throw new ArgumentNullException("Geometry");
				base.Geometry = value;
			}
		}
		
		[System.ComponentModel.Browsable(false)]
		public int CardinalCurvePointIndex
		{
			get
			{
				return curvePointIndex;
			}
		}
		private int curvePointIndex;

		[System.ComponentModel.Browsable(false)]
		public override string Description
		{
			get
			{
				return string.Format("Cardinal curve point {0}", CardinalCurvePointIndex);
			}
		}

	}
}
