using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// This class defines the rectangular partitioning (grid) 
	/// </summary>
	public sealed class GridCell
	{
		#region Fields
		private float bottom;
		private int column;
		private SimpleElementCollection elements;
		private RoutingGrid grid;
		private SortedList horzGrid;
		private float left;
		private float right;
		private ArrayList routingCells;
		private int row;
		private float top;
		private SortedList vertGrid;
		#endregion // Fields

		#region Constructors
		/// <summary>
		/// Leaves elements and grid null; only the public constructor creates the element
		/// collection.
		/// </summary>
		private GridCell()
		{
			this.horzGrid = new SortedList();
			this.vertGrid = new SortedList();
			this.routingCells = new ArrayList();

			this.grid = null;
			this.row = 0;
			this.column = 0;
			this.left = this.top = this.right = this.bottom = 0;
		}

		/// <summary>
		///     Public constructor 
		/// </summary>
		public GridCell(
			RoutingGrid grid,
			int row, int column,
			float left, float top, float right, float bottom)
		{
			this.horzGrid = new SortedList();
			this.vertGrid = new SortedList();
			this.routingCells = new ArrayList();

			// Equal borders are allowed. Such a zero-width or zero-height cell gets no routing
			// cells from BuildRoutingCells.
			if (left > right)
			{
				throw new ArgumentException("Left border coordinate must be smaller than right border coordinate", "left");
			}

			if (top > bottom)
			{
				throw new ArgumentException("Top border coordinate must be smaller than bottom border coordinate", "top");
			}

			this.grid = grid;
			this.row = row;
			this.column = column;
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
			this.elements = new SimpleElementCollection();
		}
		#endregion // Constructors

		#region Methods

		#region internal methods
		/// <summary>
		///  	Creates connection points within the GridCell
		///  </summary>
		internal void BuildRoutingCells()
		{
			// Rebuilds from scratch on every call, discarding earlier routing cells.
			this.vertGrid.Clear();
			this.horzGrid.Clear();
			this.routingCells.Clear();

			// A degenerate cell keeps all lists empty. GetRow and GetColumn then return -1, and
			// GetRoutingCellFromPoint returns null.
			if (this.Left != this.Right && this.Top != this.Bottom)
			{
				this.horzGrid.Add(this.Left, this.Left);
				this.horzGrid.Add(this.Right, this.Right);
				this.vertGrid.Add(this.Top, this.Top);
				this.vertGrid.Add(this.Bottom, this.Bottom);

				foreach (Element element in this.Elements)
				{
					RectangleF r = this.Grid.GetElementBounds(element);
					float l = r.Left;
					float rg = r.Right;
					float t = r.Top;
					float b = r.Bottom;

					// Only edges strictly past the near border are added. ContainsKey prevents
					// duplicates, since SortedList.Add throws on an existing key. Each key and its
					// value are the same coordinate.
					if (l > this.Left && !this.horzGrid.ContainsKey(l))
					{
						this.horzGrid.Add(l, l);
					}

					if (rg < this.Right && !this.horzGrid.ContainsKey(rg))
					{
						this.horzGrid.Add(rg, rg);
					}

					if (t > this.Top && !this.vertGrid.ContainsKey(t))
					{
						this.vertGrid.Add(t, t);
					}

					if (b < this.Bottom && !this.vertGrid.ContainsKey(b))
					{
						this.vertGrid.Add(b, b);
					}
				}

				if (this.horzGrid.Count > 0 && this.vertGrid.Count > 0)
				{
					// There is one routing cell per pair of adjacent X keys and adjacent Y keys.
					// Example: X keys 0, 30, 60, 100 and Y keys 0, 20, 50 give 3 columns by 2
					// rows, which is 6 cells.
					int numRouteCells = (this.horzGrid.Count - 1) * (this.vertGrid.Count - 1);
					this.routingCells.Capacity = numRouteCells;

					// The ArrayList indexer cannot set past Count, so slots are filled with null
					// first and assigned by index below.
					for (int i = 0; i < numRouteCells; ++i)
					{
						this.routingCells.Add(null);
					}

					float yFrom = (float)this.vertGrid.GetByIndex(0);
					float xFrom = (float)this.horzGrid.GetByIndex(0);
					float yTo = 0;
					float xTo = 0;

					for (int row = 0; row < this.vertGrid.Count - 1; ++row)
					{
						yTo = (float)this.vertGrid.GetByIndex(row + 1);
						// Each row restarts at the first X key, while yFrom advances one row at a
						// time.
						xFrom = (float)this.horzGrid.GetByIndex(0);

						for (int col = 0; col < this.horzGrid.Count - 1; ++col)
						{
							xTo = (float)this.horzGrid.GetByIndex(col + 1);
							RoutingCell route = new RoutingCell(this, row, col, xFrom, yFrom, xTo, yTo);
							int index = GetRoutingCellIndex(route.Row, route.Column);
							this.routingCells[index] = route;
							xFrom = xTo;
						}

						yFrom = yTo;
					}
				}

				foreach (Element element in this.Elements)
				{
					ConnectorRouting connectorRouting = this.Grid.GetElementRoutingConstraint(element);
					RectangleF elementBounds = this.Grid.GetElementBounds(element);

					// Elements with both width and height zero are skipped entirely.
					if (elementBounds.Width != 0 || elementBounds.Height != 0)
					{
						// Column k spans X keys k and k+1, so the last column an element covers is
						// the index of its right edge minus 1. Edges outside the cell clamp to the
						// first or last column. With keys 0, 30, 60, 100, an element from 30 to 60
						// covers column 1 only.
						int left = elementBounds.Left < this.Left ? 0 : this.horzGrid.IndexOfKey(elementBounds.Left);
						int right = elementBounds.Right > this.Right ? this.horzGrid.Count - 2 : this.horzGrid.IndexOfKey(elementBounds.Right) - 1;
						int top = elementBounds.Top < this.Top ? 0 : this.vertGrid.IndexOfKey(elementBounds.Top);
						int bottom = elementBounds.Bottom > this.Bottom ? this.vertGrid.Count - 2 : this.vertGrid.IndexOfKey(elementBounds.Bottom) - 1;

						// A zero-width element yields right = left - 1. The pair is swapped and
						// clamped so the columns on both sides of its line are marked
						// RouteThroughOnlyHorizontally. With its X at key index 1, columns 0 and 1
						// are marked. An element already limited to RouteThroughOnlyVertically
						// marks nothing.
						if (elementBounds.Width == 0)
						{
							if (connectorRouting == ConnectorRouting.RouteThroughOnlyVertically)
							{
								continue;
							}

							connectorRouting = ConnectorRouting.RouteThroughOnlyHorizontally;
							int tmp = left;
							left = (right < 0) ? 0 : right;
							right = (tmp > this.horzGrid.Count - 2) ? this.horzGrid.Count - 2 : tmp;
						}
						else if (elementBounds.Height == 0)
						{
							if (connectorRouting == ConnectorRouting.RouteThroughOnlyHorizontally)
							{
								continue;
							}

							connectorRouting = ConnectorRouting.RouteThroughOnlyVertically;
							int tmp = top;
							top = (bottom < 0) ? 0 : bottom;
							bottom = (tmp > this.vertGrid.Count - 2) ? this.vertGrid.Count - 2 : tmp;
						}

						for (int row = top; row <= bottom; ++row)
						{
							for (int col = left; col <= right; ++col)
							{
								int index = GetRoutingCellIndex(row, col);
								RoutingCell rcell = (RoutingCell)this.routingCells[index];

								// The first element in Elements that covers a routing cell sets
								// its constraint. Later overlapping elements leave it unchanged,
								// so element order matters.
								if (rcell.Element == null)
								{
									rcell.SetRoutingConstraint(connectorRouting, element);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		///		Determines grid column index for the given X document coordinate
		/// </summary>
		/// <param name="xCoord">X coordinate</param>
		internal int GetColumn(float xCoord)
		{
			if (this.horzGrid.Count == 0)
			{
				return -1;
			}

			// Coordinates at or beyond the outer keys clamp to the first or last column.
			if (xCoord <= (float)this.horzGrid.GetByIndex(0))
			{
				return 0;
			}

			if (xCoord >= (float)this.horzGrid.GetByIndex(this.horzGrid.Count - 1))
			{
				return this.horzGrid.Count - 2;
			}

			// On a miss, BinarySearch returns the complement of the next larger key's index, and
			// after the decrement the result is the column whose left key lies below x. An exact
			// hit on an inner key gives the column to the left of that key. With keys 0, 30, 60,
			// 100, x 45 gives column 1 and x 30 gives column 0.
			int index = new ArrayList(this.horzGrid.Keys).BinarySearch(xCoord);

			if (index < 0)
			{
				index = ~index;
			}

			--index;

			return index;
		}

		/// <summary>
		///		Determines grid cell that contains the given point
		/// </summary>
		/// <param name="point">Point</param>
		internal RoutingCell GetRoutingCellFromPoint(PointF point)
		{
			if (this.vertGrid.Count == 0 || this.horzGrid.Count == 0)
			{
				return null;
			}

			int row = this.GetRow(point.Y);
			int column = this.GetColumn(point.X);
			int currentCellIndex = this.GetRoutingCellIndex(row, column);
			RoutingCell currentCell = this.routingCells[currentCellIndex] as RoutingCell;

			// A blocked cell whose element is not ignored may be swapped for the neighbour across
			// a border the point lies on. Borders are tried left, right, top, bottom. The first
			// neighbour is taken if it is passable, its element is ignored, or its element's
			// facing edge lies exactly on the point.
			if (currentCell.RoutingConstraint != ConnectorRouting.RouteThrough &&
				!this.Grid.IgnoredElements.Contains(currentCell.Element))
			{
				bool replaced = false;
				RoutingCell tryCell = null;

				if (currentCell.IsOnLeftBorder(point.X))
				{
					tryCell = this.Grid.GetNeighbourRoutingCell(currentCell, RoutingGrid.RoutingDirection.Left, point);
					replaced = tryCell != null && 
						(	tryCell.RoutingConstraint == ConnectorRouting.RouteThrough || 
						this.Grid.IgnoredElements.Contains(tryCell.Element) || 
						this.Grid.GetElementBounds(tryCell.Element).Right == point.X);
				}

				if (!replaced && currentCell.IsOnRightBorder(point.X))
				{
					tryCell = this.Grid.GetNeighbourRoutingCell(currentCell, RoutingGrid.RoutingDirection.Right, point);
					replaced = tryCell != null && 
						(	tryCell.RoutingConstraint == ConnectorRouting.RouteThrough || 
						this.Grid.IgnoredElements.Contains(tryCell.Element) || 
						this.Grid.GetElementBounds(tryCell.Element).Left == point.X);
				}

				if (!replaced && currentCell.IsOnTopBorder(point.Y))
				{
					tryCell = this.Grid.GetNeighbourRoutingCell(currentCell, RoutingGrid.RoutingDirection.Top, point);
					replaced = tryCell != null && 
						(	tryCell.RoutingConstraint == ConnectorRouting.RouteThrough || 
						this.Grid.IgnoredElements.Contains(tryCell.Element) || 
						this.Grid.GetElementBounds(tryCell.Element).Bottom == point.Y);
				}

				if (!replaced && currentCell.IsOnBottomBorder(point.Y))
				{
					tryCell = this.Grid.GetNeighbourRoutingCell(currentCell, RoutingGrid.RoutingDirection.Bottom, point);
					replaced = tryCell != null && 
						(	tryCell.RoutingConstraint == ConnectorRouting.RouteThrough || 
						this.Grid.IgnoredElements.Contains(tryCell.Element) || 
						this.Grid.GetElementBounds(tryCell.Element).Top == point.Y);
				}

				if (replaced)
				{
					currentCell = tryCell;
				}
			}

			return currentCell;
		}

		/// <summary>
		///  	Creates the index to the routing cell in the routingCells ArrayList
		///  	It is like a reversed mapping function of the components of a matrix
		///  </summary>
		internal int GetRoutingCellIndex(int row, int column)
		{
			// Row-major layout with horzGrid.Count - 1 columns per row; with 3 columns, row 1
			// column 2 is index 5.
			return row * (this.horzGrid.Count - 1) + column;
		}

		/// <summary>
		///		Determines grid row index for the given Y document coordinate
		/// </summary>
		/// <param name="yCoord">Y coordinate</param>
		internal int GetRow(float yCoord)
		{
			// Mirrors GetColumn along Y. Outer values clamp, and a point exactly on an inner key
			// belongs to the row above it.
			if (this.vertGrid.Count == 0)
			{
				return -1;
			}

			if (yCoord <= (float)this.vertGrid.GetByIndex(0))
			{
				return 0;
			}

			if (yCoord >= (float)this.vertGrid.GetByIndex(this.vertGrid.Count - 1))
			{
				return this.vertGrid.Count - 2;
			}

			int index = new ArrayList(this.vertGrid.Keys).BinarySearch(yCoord);

			if (index < 0)
			{
				index = ~index;
			}

			--index;

			return index;
		}
		#endregion // internal methods

		#endregion // Methods

		#region Properties

		/// <summary>
		///		This is the Y coordinate of the bottom edge of the cell
		/// </summary>
		public float Bottom
		{
			get { return this.bottom; }
		}

		/// <summary>
		///		Designates the cell's column index
		/// </summary>
		public int Column
		{
			get { return this.column; }
		}

		/// <summary>
		///		Linked list of elements inside the cell
		/// </summary>
		public SimpleElementCollection Elements
		{
			get { return this.elements; }
		}

		/// <summary>
		///		Defines the grid that contains this cell 
		/// </summary>
		public RoutingGrid Grid
		{
			get { return this.grid; }
		}

		/// <summary>
		///		A sorted list of X coordinates.
		///		Each 2 neghbours in the list, plus this.Left and this.Right define borders between the routing cells
		/// </summary>
		internal SortedList HorizontalGrid
		{
			// Once BuildRoutingCells has run on a non-degenerate cell, the keys already include
			// Left and Right.
			get { return this.horzGrid; }
		}

		/// <summary>
		///		This is the X coordinate of the left edge of the cell
		/// </summary>
		public float Left
		{
			get { return this.left; }
		}

		/// <summary>
		///		This is the X coordinate of the right edge of the cell
		/// </summary>
		public float Right
		{
			get { return this.right; }
		}

		/// <summary>
		///		An array of cells that are the result of subdividing this grid cell
		/// </summary>
		internal ArrayList RoutingCells
		{
			get { return this.routingCells; }
		}

		/// <summary>
		///		Designates the cell's row index
		/// </summary>
		public int Row
		{
			get { return this.row; }
		}

		/// <summary>
		///		This is the Y coordinate of the top edge of the cell
		/// </summary>
		public float Top
		{
			get { return this.top; }
		}

		/// <summary>
		///		A sorted list of Y coordinates.
		///		Each 2 neghbours in the list, plus this.Top and this.Bottom define borders between the routing cells
		/// </summary>
		internal SortedList VerticalGrid
		{
			get { return this.vertGrid; }
		}
		#endregion // Properties
	}
}
