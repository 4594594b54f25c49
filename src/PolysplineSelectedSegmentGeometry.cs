/*
 * Presents the control points of an ElementPolyspline that belong to its currently selected
 * segment as an editable list of points. Matching points are collected lazily and cached, and the
 * cache is dropped when the element raises PropertyChanged for SelectedSegment, so the next access
 * collects them again. Reading returns each control point's Location, and writing moves that
 * control point by the difference. Adding, inserting, removing or clearing points throws
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.ComponentModel;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Allows selection and resizing polyspline segments.
	/// </summary>
	internal sealed class PolysplineSelectedSegmentGeometry : IExposeGeometryPoints
	{
		#region Construction

		internal PolysplineSelectedSegmentGeometry(ElementPolyspline element)
		{
			if (element == null)
				throw new System.ArgumentNullException("element");

			this.element = element;

			HookElementEvents();
		}

		#endregion

		#region Private methods

		private void HookElementEvents()
		{
			if (element != null)
				element.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnElementPropertyChanged);
		}

		/// <summary>
		/// Only a SelectedSegment change clears the cache; other property changes leave the cached
		/// list in place.
		/// </summary>
		private void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "SelectedSegment")
				geometryControlPoints = null;
		}

		/// <summary>
		/// Walks every control point of the element and keeps those implementing
		/// IGeometryControlPoint whose Geometry equals the selected segment. With no selected
		/// segment the list stays empty, so PointsCount is 0.
		/// </summary>
		private ArrayList CollectSegmentControlPoints()
		{
			ArrayList controlPoints = new ArrayList();

			IGeometry1DPrimitive selectedSegment = element.SelectedSegment;

			if (selectedSegment != null)
				for (int i = 0; i < element.ControlPoints.Count; i++)
				{
					ControlPoint point = element.ControlPoints[i];

					// The interface is looked up by full name on the runtime type, so any control
					// point class implementing IGeometryControlPoint qualifies.
					if (point.GetType().GetInterface(typeof(IGeometryControlPoint).FullName) != null &&
						((IGeometryControlPoint) point).Geometry == selectedSegment)
                        controlPoints.Add(point);
				}

			return controlPoints;
		}

		#endregion

		#region Private properties

		[Recordable(false), Hookable(false)]
		private ArrayList GeometryControlPoints
		{
			get
			{
				if (geometryControlPoints == null)
					geometryControlPoints = CollectSegmentControlPoints();

				return geometryControlPoints;
			}
		}

		#endregion

		#region Private fields

		private ElementPolyspline element = null;

		// to improve performance because determining shared control points affected 
		// by the selected element is a time-consuming procedure 
		private ArrayList geometryControlPoints = null;

		#endregion

		#region IExposeGeometryPoints Members

		int IExposeGeometryPoints.AddPoint(Point2D point)
		{
			throw new NotSupportedException("Adding or removing geometry points for polyspline segment is not supported");
		}

		void IExposeGeometryPoints.ClearPoints()
		{
			throw new NotSupportedException("Adding or removing geometry points for polyspline segment is not supported");
		}

		void IExposeGeometryPoints.CopyPointsTo(Point2D[] array, int index)
		{
			// The array must have room for PointsCount entries starting at index. Point i lands at
			// index + i.
			for (int i = 0; i < GeometryControlPoints.Count; i++)
				array[i + index] = ((IExposeGeometryPoints) this).GetPoint(i);
		}

		Point2D IExposeGeometryPoints.GetPoint(int index)
		{
			return ((ControlPoint) GeometryControlPoints[index]).Location;
		}

		System.Collections.IEnumerator IExposeGeometryPoints.GetPointsEnumerator()
		{
			// The enumerator walks a snapshot array, so control points moved later are not
			// reflected in it.
			Point2D[] pointArray = new Point2D[GeometryControlPoints.Count];
			((IExposeGeometryPoints) this).CopyPointsTo(pointArray, 0);

			Point2DCollection points = new Point2DCollection(pointArray, 0);
			return points.GetEnumerator();
		}

		void IExposeGeometryPoints.InsertPoint(int index, Point2D point)
		{
			throw new NotSupportedException("Adding or removing geometry points for polyspline segment is not supported");
		}

		void IExposeGeometryPoints.RemovePoint(int index)
		{
			throw new NotSupportedException("Adding or removing geometry points for polyspline segment is not supported");
		}

		void IExposeGeometryPoints.SetPoint(int index, Point2D point)
		{
			// Example: old location (10,5) and requested (12,5) give offset (2,0), which the
			// control point applies through its own Move.
			Point2D oldPoint = ((ControlPoint) GeometryControlPoints[index]).Location;
			Size2D offset = new Size2D(point.X - oldPoint.X, point.Y - oldPoint.Y);
			((ControlPoint) GeometryControlPoints[index]).Move(offset);
		}

		int IExposeGeometryPoints.MinNumberOfPointsInEditor
		{
			// No minimum point count is enforced for the editor.
			get {return 0;}
		}

		int IExposeGeometryPoints.PointsCount
		{
			get {return GeometryControlPoints.Count;}
		}

		bool IExposeGeometryPoints.PointsSynchronized
		{
			// Both synchronization properties pass through the values of the cached ArrayList.
			get {return GeometryControlPoints.IsSynchronized;}
		}

		object IExposeGeometryPoints.PointsSyncRoot
		{
			get {return GeometryControlPoints.SyncRoot;}
		}

		#endregion
	}
}
