using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;



namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Serves as the base class for an element that has a polyline geometry.
	/// </summary>
	public abstract class PolyPrimitiveElement : PrimitiveElement, IExposeGeometryPoints
	{
		#region Constructors

		protected PolyPrimitiveElement() : base() {}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected PolyPrimitiveElement(StructuredDeserializationArchive archive) : base(archive) {}

		#endregion

		#region Private fields

		private ElementGeometryPoints points = null;

		#endregion

		#region Public properties

		/// <summary>
		/// Collection of points that define the element geometry.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Size and location")]
		[Recordable(false)]
		[Hookable(false)]
		[TypeConverter( typeof(StaticNamePoint2DCollectionConverter) )]
		[MergableProperty(false)]
		[BrowseInCartesianCoordinates(true)]
		[Description("Collection of points that define the element geometry.")]
		public ElementGeometryPoints Points
		{
			get
			{
				// The point collection is created lazily and never while the element is disposing
				// or disposed, so the getter returns null in those states.
				if (points == null && !Disposed && !Disposing)
					points = CreateElementGeometryPoints();

				return points;
			}
		}

		#endregion

		#region Private properties

		[Recordable(false), Hookable(false)]
		private Point2DCollection InternalGeometryPoints
		{
			get {return InternalGeometry as Point2DCollection;}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Creates new ElementGeometryPoints object.
		/// </summary>
		/// <returns>Returns a new ElementGeometryPoints object.</returns>
		protected virtual ElementGeometryPoints CreateElementGeometryPoints()
		{
			return new ElementGeometryPoints(this);
		}

		protected override void ExecuteDispose()
		{
			// Dropping the cached wrapper lets a later access after disposal return null instead
			// of a wrapper over a torn-down element.
			points = null;
			base.ExecuteDispose();
		}

		#endregion

		#region IExposeGeometryPoints Members

		int IExposeGeometryPoints.AddPoint(Point2D point)
		{
			// Incoming points are in transformed (display) space; inverting them stores them in
			// the untransformed geometry space.
			return InternalGeometryPoints.Add(GetInvertedPoint(point));
		}

		void IExposeGeometryPoints.ClearPoints()
		{
			InternalGeometryPoints.Clear();
		}

		void IExposeGeometryPoints.CopyPointsTo(Point2D[] array, int index)
		{
			// Points are copied raw and then transformed in place, so everything from index to the
			// end of the array is rewritten, including slots beyond the copied range.
			InternalGeometryPoints.CopyTo(array, index);

			if (!IsTransformQueueEmpty)
				for (int i = index; i < array.Length; i++)
					array[i] = GetTransformedPoint(array[i]);
		}

		Point2D IExposeGeometryPoints.GetPoint(int index)
		{
			bool closed = IsClosedFigure;

			// On an open figure the first and last points are served through StartPoint and
			// EndPoint rather than the raw collection.
			if (!closed && index == 0)
				return StartPoint;

			if (!closed && index == InternalGeometryPoints.Count - 1)
				return EndPoint;

			Point2D point = InternalGeometryPoints[index];
			return GetTransformedPoint(point);
		}

		System.Collections.IEnumerator IExposeGeometryPoints.GetPointsEnumerator()
		{
			if (IsTransformQueueEmpty)
				return InternalGeometryPoints.GetEnumerator();

			// A clone is transformed so that enumerating never alters the stored untransformed
			// geometry.
			Point2DCollection points = (Point2DCollection) InternalGeometryPoints.Clone();

			for (int i = 0; i < points.Count; i++)
				points[i] = GetTransformedPoint(points[i]);

			return points.GetEnumerator();
		}

		void IExposeGeometryPoints.InsertPoint(int index, Point2D point)
		{
			InternalGeometryPoints.Insert(index, GetInvertedPoint(point));
		}

		void IExposeGeometryPoints.RemovePoint(int index)
		{
			InternalGeometryPoints.RemoveAt(index);
		}

		void IExposeGeometryPoints.SetPoint(int index, Point2D point)
		{
			bool closed = IsClosedFigure;

			// Open-figure end points go through the StartPoint and EndPoint setters, which take
			// the point as given instead of inverting it here.
			if (!closed && index == 0)
			{
				StartPoint = point;
				return;
			}

			if (!closed && index == InternalGeometryPoints.Count - 1)
			{
				EndPoint = point;
				return;
			}

			InternalGeometryPoints[index] = GetInvertedPoint(point);
		}

		int IExposeGeometryPoints.MinNumberOfPointsInEditor
		{
			get {return InternalGeometryPoints.MinNumberOfPointsInEditor;}
		}

		int IExposeGeometryPoints.PointsCount
		{
			get {return InternalGeometryPoints.Count;}
		}

		bool IExposeGeometryPoints.PointsSynchronized
		{
			// Reported as synchronized while PointsSyncRoot returns null, so callers get no lock
			// object from this element.
			get {return true;} // to make it possible to synchroize asynchronous operations on the enumerator in inplace editors
		}

		object IExposeGeometryPoints.PointsSyncRoot
		{
			get {return null;} // to make it possible to synchroize asynchronous operations on the enumerator in inplace editors
		}

		#endregion

		#region Transformation

		/// <summary>
		/// Moves the element by the specified offset.
		/// </summary>
		/// <param name="offsetX">Relative horizontal offset.</param>
		/// <param name="offsetY">Relative vertical offset.</param>
		/// <returns>Returns true if the element has been successfully moved; 
		/// otherwise returns false.</returns>
		public override bool Move(IMeasurementUnit offsetX, IMeasurementUnit offsetY)
		{
			// A zero offset on both axes skips CanMove entirely and still reports success.
			if (offsetX.Value != 0 || offsetY.Value != 0)
			{
				if (!CanMove(offsetX, offsetY))
					return false;

				Point2D vector = GetInvertedVector(new Point2D(offsetX, offsetY));

				// The flag is raised only for the offset call and is reset in finally, so an
				// exception cannot leave it set.
				KeepCachedGeometryOnMove = true;
				try
				{
					InternalGeometry.Offset(vector);
				}
				finally
				{
					KeepCachedGeometryOnMove = false;
				}

				// The saved scaling geometry is shifted by the same vector so that later scaling
				// still starts from the moved shape.
				if (SavedGeometryForScaling != null && !Width.IsEmpty && !Height.IsEmpty)
					SavedGeometryForScaling.Offset(vector);
			}

			return true;
		}

		/// <summary>
		/// Scales the element by the specified scale factors with respect to the specified point.
		/// </summary>
		/// <param name="scaleX">Horizontal scale factor.</param>
		/// <param name="scaleY">Vertical scale factor.</param>
		/// <param name="point">The point with respect to which the element should be scaled.</param>
		/// <returns>Returns true if the element has been successfully scaled; 
		/// otherwise returns false.</returns>
		public override bool Scale(float scaleX, float scaleY, Point2D point)
		{
			// Elements with fewer than 10 points use the base scaling; only larger ones scale the
			// stored geometry directly.
			if (Points.Count < 10)
				return base.Scale(scaleX, scaleY, point);

			if (scaleX != 1 || scaleY != 1)
			{
				if (!CanScale(scaleX, scaleY, point))
					return false;

				// The geometry is saved only on the first scale, so repeated scaling keeps the
				// original shape as the reference.
				if (SavedGeometryForScaling == null && !Width.IsEmpty && !Height.IsEmpty)
					SavedGeometryForScaling = InternalGeometry.Clone() as IGeometryPrimitive;

				point = GetInvertedPoint(point);

				InternalGeometry.Scale(scaleX, scaleY, point);
			}

			return true;
		}

		#endregion
	}
}
