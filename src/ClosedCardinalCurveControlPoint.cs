using System;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Shape-aware control points for ClosedCardinalCurve geometry.
	/// </summary>
	/// <remarks>This class extends the control point functionality defined in <see cref="GeometryControlPoint"/> by providing 
	/// access to the geometry so it can be reshaped and identifying on-screen control points of the rectangle geometry so that 
	/// they are moveable at runtime.</remarks>
	public sealed class ClosedCardinalCurveControlPoint : GeometryControlPoint, ICloneable
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="geometry">The cardinal curve geometry control point owner (geometry).</param>
		/// <param name="curvePointIndex">Geometry cardinal curve point index.</param>
		public ClosedCardinalCurveControlPoint(ClosedCardinalCurve geometry, int curvePointIndex)
			: base(geometry)
		{
			// On a closed curve every point, from 0 to Count-1, has a handle, because there are no
			// end points to leave out.
			if (curvePointIndex < 0 || curvePointIndex > geometry.Count - 1)
				throw new ArgumentException("Specified geometry cardinal curve point index must be greater or equal than 0 and " +
					"less than the number of curve points in the owner element", "curvePointIndex");
			this.curvePointIndex = curvePointIndex;
		}

		protected override void ApplyOffset(IGeometryPrimitive geometry, Size2D offset)
		{
			// The offset is inverted through the owner so the point is moved in local coordinates.
			Size2D desiredOffset = offset;
			if (Owner != null)
				// Position is relative to zero point, so will not be affected by a move
				desiredOffset = Owner.GetInvertedVector(desiredOffset);
			// The point is changed on a copy, so it has to be written back through the indexer.
			Point2D aPoint = ((ClosedCardinalCurve)geometry)[curvePointIndex];
			aPoint.Offset((Point2D)desiredOffset);
			((ClosedCardinalCurve)geometry)[curvePointIndex] = aPoint;
		}

		/// <summary>
		/// Clone the object.
		/// </summary>
		public override object Clone()
		{
			// The clone shares the geometry object with the original handle.
			return new ClosedCardinalCurveControlPoint(Geometry, CardinalCurvePointIndex)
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
			// The local point is mapped through the owner's transform to get where the handle is
			// drawn.
			Point2D aPoint = Geometry[CardinalCurvePointIndex];
			if (Owner != null)
				// Position is relative to zero point, so will not be affected by a move
				aPoint = Owner.GetTransformedPoint(aPoint);
			return aPoint;
		}

		[Hookable(false)]
		[Recordable(false)]
		[System.ComponentModel.Browsable(false)]
		internal new ClosedCardinalCurve Geometry
		{
			get
			{
				return base.Geometry as ClosedCardinalCurve;
			}
			set
			{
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
				return string.Format("Closed cardinal curve point {0}", CardinalCurvePointIndex);
			}
		}
	}
}
