using System;
using System.ComponentModel;
using System.Windows.Forms;
using IxdaLio.Serialization;
using IxdaLio.ToolBox;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	///		Defines a control point that may be used to modify a polygon point of an element.
	/// </summary>
	public sealed class PolygonControlPoint : GeometryControlPoint, ICloneable
	{
		#region Fields
		/// <summary>
		///		Index of the polygon point represented by this control point.
		/// </summary>
		private int polygonPointIndex;
		#endregion

		#region Constructors
		/// <summary>
		///		Constructor for a custom element point.
		/// </summary>
		/// <param name="geometry">Geometry on which this point is located.</param>
		/// <param name="polygonPointIndex">Index of the polygon point represented by this control point.</param>
		public PolygonControlPoint(Polygon geometry, int polygonPointIndex) : base(geometry)
		{
			// The valid range is 0 to Count - 1. An empty polygon always throws here.
			if (polygonPointIndex < 0 || polygonPointIndex > geometry.Count - 1)
			{
				throw new ArgumentException("Specified geometry polygon point index must be greater or equal than 0 and less than the number of polygon points in the owner element", "polygonPointIndex");
			}
			this.polygonPointIndex = polygonPointIndex;
		}
		#endregion

		#region Methods

		/// <summary>
		///		Updates element geometry based on the given offset.
		/// </summary>
		/// <param name="geometry">Geometry to affect by the specified offset.</param>
		/// <param name="offset">Tool's offset.</param>
		protected override void ApplyOffset(IGeometryPrimitive geometry, Size2D offset)
		{
			Size2D containerOffset = offset;
			if (Owner != null)
			{
				// The drag offset comes in transformed coordinates. It is inverted into the
				// polygon's own space before the vertex moves, which keeps the vertex under the
				// cursor for rotated or scaled owners.
				containerOffset = Owner.GetInvertedVector(containerOffset);
			}
			Point2D controlPointPos = (geometry as Polygon)[PolygonPointIndex];
			controlPointPos.Offset(containerOffset);
			(geometry as Polygon)[PolygonPointIndex] = controlPointPos;
		}

		/// <summary>
		///		Returns a copy of the object from which it is called.
		/// </summary>
		/// <returns>A copy of the object.</returns>
		public override object Clone()
		{
			PolygonControlPoint p = new PolygonControlPoint(Geometry, PolygonPointIndex);
			p.FillColor = FillColor;
			p.OutlineColor = OutlineColor;
			p.ShapeSize = ShapeSize;
			p.ShapeType = ShapeType;
			p.Locked = Locked;
			p.rarelyModifiedPropertiesNeedSerialization = rarelyModifiedPropertiesNeedSerialization;
			
			return p;
		}

		/// <summary>
		///		Gets the custom location of the ElementPoint when ElementPointPositionType is set to Custom.
		/// </summary>
		/// <returns>Location of ElementPoint when Type is set to Custom.</returns>
		protected override Point2D GetCustomElementPointLocation()
		{
			Point2D pos = Geometry[PolygonPointIndex];
			if (Owner != null)
			{
				// This is the reverse of ApplyOffset: the raw vertex is mapped through the owner's
				// transform to get the displayed position.
				pos = Owner.GetTransformedPoint(pos);
			}
			return pos;
		}

		#endregion

		#region Properties

		/// <summary>
		///		Gets an object with custom content that may be displayed to the end user in the user interface.
		/// </summary>
		[Browsable(false)]
		public override string Description
		{
			get
			{
				return string.Format("Polygon point {0}", PolygonPointIndex);
			}
		}

		/// <summary>
		///		Gets or sets an object representing geometry that is abstracted by this class.
		/// </summary>
		[Recordable(false), Hookable(false), Browsable(false)]
		internal new Polygon Geometry
		{
			get
			{
				return base.Geometry as Polygon;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("Geometry");
				}
				base.Geometry = value;
			}
		}

		/// <summary>
		///		Index of the polygon point to be controlled by this element.
		/// </summary>
		[Browsable(false)]
		public int PolygonPointIndex
		{
			get
			{
				return polygonPointIndex;
			}
		}

		#endregion
	}
}
