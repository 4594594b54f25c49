/*
 * Provides a drag handle for one shared point of a BezierCurves chain, which is a joint between
 * two curves. Its location comes from SharedPoints at the stored index, mapped through the owner's
 * transform. ApplyOffset maps the drag offset back through the owner's inverted vector and moves
 * that shared point. Clone builds a new handle for the same geometry and index and copies its
 * appearance.
 */
using System;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Shared point control point.
	/// </summary>
	public sealed class BezierCurvesSharedControlPoint : GeometryControlPoint, ICloneable
	{
		#region Fields
		/// <summary>
		/// Shared point index.
		/// </summary>
		private int sharedPointIndex;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes new instance of the <c>BezierCurvesSharedControlPoint</c> class.
		/// </summary>
		/// <param name="geometry">2D geometry object to create control point for.</param>
		/// <param name="sharedPointIndex">Index of shared point.</param>
		public BezierCurvesSharedControlPoint(BezierCurves geometry, int sharedPointIndex)
			: base(geometry)
		{
			if (geometry == null)
			{
				throw new ArgumentNullException("geometry");
			}

			// Indices from 1 to Count-1 are accepted. With 4 shared points, 1, 2 and 3 pass, while
			// 0 and 4 throw.
			if (sharedPointIndex < 1 || sharedPointIndex > geometry.SharedPoints.Count - 1)
			{
				throw new ArgumentException("Specified shared point index must be greater or equal than 1 and less than the number of curves in the owner element (to exclude the start and end points of the BezierCurves object)", "sharedPointIndex");
			}

			this.sharedPointIndex = sharedPointIndex;
		}
		#endregion


		protected override void ApplyOffset(IGeometryPrimitive geometry, Size2D offset)
		{
			Size2D offsetLi = offset;
			
			if (Owner != null)
			{
				offsetLi = Owner.GetInvertedVector(offsetLi);
			}

			// The location is read, offset and written back, so the move reaches the geometry
			// through the Location setter.
			Point2D point = (geometry as BezierCurves).SharedPoints[BezierCurvesSharedPointIndex].Location;
			point.Offset(offsetLi);
			(geometry as BezierCurves).SharedPoints[BezierCurvesSharedPointIndex].Location = point;
		}

		/// <summary>
		/// Goes through the constructor again, so the index must still be in range for the current
		/// geometry.
		/// </summary>
		public override object Clone()
		{
			return new BezierCurvesSharedControlPoint(Geometry, BezierCurvesSharedPointIndex)
				{
					FillColor = this.FillColor,
					OutlineColor = this.OutlineColor,
					ShapeSize = this.ShapeSize,
					ShapeType = this.ShapeType,
					Locked = this.Locked,
					rarelyModifiedPropertiesNeedSerialization = this.rarelyModifiedPropertiesNeedSerialization
				};
		}

		protected override Point2D GetCustomElementPointLocation()
		{			
			// Without an owner, the untransformed location is returned.
			Point2D point = Geometry.SharedPoints[BezierCurvesSharedPointIndex].Location;

			if (Owner != null)
			{
				point = Owner.GetTransformedPoint(point);
			}

			return point;
		}

		#region Properties
		[Browsable(false)]
		public int BezierCurvesSharedPointIndex
		{
			get
			{
				return sharedPointIndex;
			}
		}

		[Browsable(false)]
		public override string Description
		{
			get
			{
				return String.Format("Bezier curves shared point {0}", BezierCurvesSharedPointIndex);
			}
		}

		[Hookable(false), Recordable(false)]
		[Browsable(false)]
		internal BezierCurves Geometry
		{
			get
			{
				return base.Geometry as BezierCurves;
			}
			set
			{
				// A null geometry is rejected before it reaches the base.
				if (value == null)
				{
					throw new ArgumentNullException("Geometry");
				}

				base.Geometry = value;
			}
		}
		#endregion
	}
}
