using System;
using System.Collections;

using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// A list of the points of an element geometry, read and written through the element's
	/// <see cref="IExposeGeometryPoints"/>, so that the property grid and the collection
	/// editors can show and edit them.
	/// </summary>
	public sealed class ElementGeometryPoints : IList, ICollection, IEnumerable
	{
		private readonly IExposeGeometryPoints owner;
		private readonly bool fixedSize;

		/// <summary>
		/// Creates a list over the points of <paramref name="owner"/>; points can be added and removed.
		/// </summary>
		public ElementGeometryPoints(IExposeGeometryPoints owner) : this(owner, false)
		{
		}

		/// <summary>
		/// Creates a list over the points of <paramref name="owner"/>. When <paramref name="fixedSize"/>
		/// is true, points can be changed but not added or removed.
		/// </summary>
		public ElementGeometryPoints(IExposeGeometryPoints owner, bool fixedSize)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			this.owner = owner;
			this.fixedSize = fixedSize;
		}

		/// <summary>
		/// Gets or sets the point at <paramref name="index"/>.
		/// </summary>
		public Point2D this[int index]
		{
			get
			{
				CheckIndex(index);
				return owner.GetPoint(index);
			}
			set
			{
				CheckIndex(index);
				owner.SetPoint(index, value);
			}
		}

		/// <summary>
		/// The number of points.
		/// </summary>
		public int Count
		{
			get { return owner.PointsCount; }
		}

		/// <summary>
		/// The fewest points an editor may leave.
		/// </summary>
		public int MinNumberOfPointsInEditor
		{
			get { return owner.MinNumberOfPointsInEditor; }
		}

		/// <summary>
		/// Whether points cannot be added or removed.
		/// </summary>
		public bool IsFixedSize
		{
			get { return fixedSize; }
		}

		/// <summary>
		/// Always false: the points can be changed.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Whether access to the points is synchronized.
		/// </summary>
		public bool IsSynchronized
		{
			get { return owner.PointsSynchronized; }
		}

		/// <summary>
		/// The object to lock on to synchronize access to the points.
		/// </summary>
		public object SyncRoot
		{
			get { return owner.PointsSyncRoot; }
		}

		/// <summary>
		/// Appends a point and returns its index.
		/// </summary>
		public int Add(Point2D point)
		{
			CheckResizable();
			return owner.AddPoint(point);
		}

		/// <summary>
		/// Inserts a point at <paramref name="index"/>.
		/// </summary>
		public void Insert(int index, Point2D point)
		{
			CheckResizable();
			if (index < 0 || index > Count)
				throw new ArgumentOutOfRangeException("index");
			owner.InsertPoint(index, point);
		}

		/// <summary>
		/// Removes the point at <paramref name="index"/>.
		/// </summary>
		public void RemoveAt(int index)
		{
			CheckResizable();
			CheckIndex(index);
			owner.RemovePoint(index);
		}

		/// <summary>
		/// Removes the first point equal to <paramref name="point"/>.
		/// </summary>
		public void Remove(Point2D point)
		{
			int index = IndexOf(point);
			if (index >= 0)
				RemoveAt(index);
		}

		/// <summary>
		/// Removes every point.
		/// </summary>
		public void Clear()
		{
			CheckResizable();
			owner.ClearPoints();
		}

		/// <summary>
		/// Whether a point equal to <paramref name="point"/> is in the list.
		/// </summary>
		public bool Contains(Point2D point)
		{
			return IndexOf(point) >= 0;
		}

		/// <summary>
		/// The index of the first point equal to <paramref name="point"/>, or -1.
		/// </summary>
		public int IndexOf(Point2D point)
		{
			int count = Count;
			for (int i = 0; i < count; i++)
			{
				if (owner.GetPoint(i).Equals(point))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Copies the points to <paramref name="array"/> starting at <paramref name="index"/>.
		/// </summary>
		public void CopyTo(Point2D[] array, int index)
		{
			if (array == null)
				throw new ArgumentNullException("array");
			if (index < 0 || index + Count > array.Length)
				throw new ArgumentOutOfRangeException("index");
			owner.CopyPointsTo(array, index);
		}

		/// <summary>
		/// The points as a new array.
		/// </summary>
		public Point2D[] ToArray()
		{
			Point2D[] array = new Point2D[Count];
			owner.CopyPointsTo(array, 0);
			return array;
		}

		/// <summary>
		/// Gets an enumerator over the points.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return owner.GetPointsEnumerator();
		}

		private void CheckIndex(int index)
		{
			if (index < 0 || index >= Count)
				throw new ArgumentOutOfRangeException("index");
		}

		private void CheckResizable()
		{
			if (fixedSize)
				throw new NotSupportedException("Points cannot be added to or removed from this collection.");
		}

		private static Point2D ToPoint(object value)
		{
			if (!(value is Point2D))
				throw new ArgumentException("The value must be a Point2D.", "value");
			return (Point2D) value;
		}

		#region IList, ICollection members

		object IList.this[int index]
		{
			get { return this[index]; }
			set { this[index] = ToPoint(value); }
		}

		int IList.Add(object value)
		{
			return Add(ToPoint(value));
		}

		bool IList.Contains(object value)
		{
			return (value is Point2D) && Contains((Point2D) value);
		}

		int IList.IndexOf(object value)
		{
			return (value is Point2D) ? IndexOf((Point2D) value) : -1;
		}

		void IList.Insert(int index, object value)
		{
			Insert(index, ToPoint(value));
		}

		void IList.Remove(object value)
		{
			if (value is Point2D)
				Remove((Point2D) value);
		}

		void ICollection.CopyTo(Array array, int index)
		{
			if (array == null)
				throw new ArgumentNullException("array");
			Point2D[] points = ToArray();
			Array.Copy(points, 0, array, index, points.Length);
		}

		#endregion
	}
}
