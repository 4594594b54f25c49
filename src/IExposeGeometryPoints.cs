using System;
using System.Collections;

using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Exposes the points of an element geometry as an editable list, so that
	/// <see cref="ElementGeometryPoints"/> can show them in a property grid.
	/// </summary>
	public interface IExposeGeometryPoints
	{
		/// <summary>Appends a point and returns its index.</summary>
		int AddPoint(Point2D point);

		/// <summary>Removes every point.</summary>
		void ClearPoints();

		/// <summary>Copies the points to <paramref name="array"/> starting at <paramref name="index"/>.</summary>
		void CopyPointsTo(Point2D[] array, int index);

		/// <summary>Gets the point at <paramref name="index"/>.</summary>
		Point2D GetPoint(int index);

		/// <summary>Gets an enumerator over the points.</summary>
		IEnumerator GetPointsEnumerator();

		/// <summary>Inserts a point at <paramref name="index"/>.</summary>
		void InsertPoint(int index, Point2D point);

		/// <summary>Removes the point at <paramref name="index"/>.</summary>
		void RemovePoint(int index);

		/// <summary>Replaces the point at <paramref name="index"/>.</summary>
		void SetPoint(int index, Point2D point);

		/// <summary>The fewest points an editor may leave.</summary>
		int MinNumberOfPointsInEditor { get; }

		/// <summary>The number of points.</summary>
		int PointsCount { get; }

		/// <summary>Whether access to the points is synchronized.</summary>
		bool PointsSynchronized { get; }

		/// <summary>The object to lock on to synchronize access to the points.</summary>
		object PointsSyncRoot { get; }
	}
}
