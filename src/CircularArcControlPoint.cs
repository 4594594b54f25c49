using System;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Shape-aware control points for a CircularArc geometry.
	/// </summary>
	/// <remarks>This class extends the control point functionality defined in <see cref="GeometryControlPoint"/> by providing 
	/// access to the geometry so it can be reshaped and identifying on-screen control points of the rectangle geometry so that 
	/// they are moveable at runtime.</remarks>
	public sealed class CircularArcControlPoint : GeometryControlPoint, ICloneable
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="geometry">Geometry control point owner (geometry).</param>
		public CircularArcControlPoint(CircularArc geometry) : base(geometry) { }

		protected override void ApplyOffset(IGeometryPrimitive geometry, Size2D offset)
		{
			// The offset is converted to geometry space before it moves the arc's control point.
			Size2D desiredOffset = offset;
			if (Owner != null)
				// Position is relative to zero point, so will not be affected by a move
				desiredOffset = Owner.GetInvertedVector(desiredOffset);
			// As with the other handles, the point is changed on a copy and then assigned back to
			// ControlPoint.
			Point2D aPoint = (geometry as CircularArc).ControlPoint;
			aPoint.Offset((Point2D)desiredOffset);
			(geometry as CircularArc).ControlPoint = aPoint;
		}

		/// <summary>
		/// Clone the object.
		/// </summary>
		public override object Clone()
		{
			// The clone points at the same arc geometry object.
			return new CircularArcControlPoint(Geometry)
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
			// The arc's control point is in local space, and the owner's transform places it on
			// screen.
			Point2D aPoint = Geometry.ControlPoint;
			if (Owner != null)
				// Position is relative to zero point, so will not be affected by a move
				aPoint = Owner.GetTransformedPoint(aPoint);
			return aPoint;
		}

		[Hookable(false)]
		[Recordable(false)]
		[System.ComponentModel.Browsable(false)]
		internal new CircularArc Geometry
		{
			get
			{
				return base.Geometry as CircularArc;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("Geometry");
				base.Geometry = value;
			}
		}

		[System.ComponentModel.Browsable(false)]
		public override string Description
		{
			get
			{
				return "Circular arc control point";
			}
		}
	}
}
