using System;
using System.Collections;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Represents rectangular routing cell.
	/// </summary>
	public sealed class RoutingCell
	{
		private float bottom;
		private int column;
		private Hashtable determinedMovementCosts = null;
		private Element element;
		private GridCell gridCell = null;
		private Hashtable guessedMovementCosts = null;
		private float left;
		private Hashtable previousCells = null;
		private float right;
		private ConnectorRouting routingConstraint;
		private int row;
		private float top;

		/// <summary>
		/// Leaves the cell as a routable cell with zero size at row 0, column 0.
		/// </summary>
		private RoutingCell()
		{
			// constructor was made private to avoid creating too many cells repeatedly
			this.routingConstraint = ConnectorRouting.RouteThrough;
			this.gridCell = null;
			this.row = 0;
			this.column = 0;
			this.left = 0;
			this.top = 0;
			this.right = 0;
			this.bottom = 0;
		}

		/// <summary>
		/// Initializes a new instance of the RoutingCell class.
		/// </summary>
		/// <param name="gridCell">The GridCell beased on which the current cell has been created or null for vacant area.</param>
		/// <param name="row">The row in grid.</param>
		/// <param name="column">The column in grid.</param>
		/// <param name="left">The left border of the cell.</param>
		/// <param name="top">The top border of the cell.</param>
		/// <param name="right">The right border of the cell.</param>
		/// <param name="bottom">The bottom border of the cell.</param>
		public RoutingCell(GridCell gridCell, int row, int column, float left, float top, float right, float bottom)
		{
			this.routingConstraint = ConnectorRouting.RouteThrough;

			// Equal borders are allowed, which gives a zero-width or zero-height cell.
			if (left > right)
			{
				throw new ArgumentException("Left border coordinate must be smaller than right border coordinate", "left");
			}

			if (top > bottom)
			{
				throw new ArgumentException("Top border coordinate must be smaller than bottom border coordinate", "top");
			}

			this.gridCell = gridCell;
			this.row = row;
			this.column = column;
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		/// <summary>
		/// Costs and previous cells are stored per target cell and created lazily. Asking about the
		/// cell itself always succeeds and returns empty, while any other unassigned cell throws.
		/// </summary>
		public MovementCost GetDeterminedMovementCost(RoutingCell cell)
		{
			if (cell == null)
			{
				throw new ArgumentNullException("cell");
			}

			if (cell == this)
			{
				return MovementCost.Empty;
			}

			if (this.determinedMovementCosts == null || !this.determinedMovementCosts.Contains(cell))
			{
				throw new Exception("Determined movement cost has not been assigned yet.");
			}

			return (MovementCost)this.determinedMovementCosts[cell];
		}

		public MovementCost GetGuessedMovementCost(RoutingCell cell)
		{
			if (cell == null)
			{
				throw new ArgumentNullException("cell");
			}

			if (cell == this)
			{
				return MovementCost.Empty;
			}

			if (this.guessedMovementCosts == null || !this.guessedMovementCosts.Contains(cell))
			{
				throw new Exception("Guessed movement cost has not been assigned yet.");
			}

			return (MovementCost)this.guessedMovementCosts[cell];
		}

		/// <summary>
		/// Returns the previous cell in a path from this cell to targetCell.
		/// </summary>
		/// <param name="targetCell">The target cell of the path.</param>
		/// <returns>The previous cell in the path to targetCell, null if targetCell == this cell.</returns>
		public RoutingCell GetPreviousCell(RoutingCell targetCell)
		{
			if (targetCell == null)
			{
				throw new ArgumentNullException("targetCell");
			}

			if (targetCell == this)
			{
				return null;
			}

			if (this.previousCells == null || !this.previousCells.Contains(targetCell))
			{
				throw new Exception("Previous cell has not been assigned yet.");
			}

			return (RoutingCell)this.previousCells[targetCell];
		}
        
		/// <summary>
		/// Always true for the cell itself, matching the getters, which never throw for it.
		/// </summary>
		public bool HasDeterminedMovementCost(RoutingCell cell)
		{
			if (cell == null)
			{
				throw new ArgumentNullException("cell");
			}

			return cell == this || (this.determinedMovementCosts != null && this.determinedMovementCosts.Contains(cell));
		}

		public bool HasGuessedMovementCost(RoutingCell cell)
		{
			if (cell == null)
			{
				throw new ArgumentNullException("cell");
			}

			return cell == this || (this.guessedMovementCosts != null && this.guessedMovementCosts.Contains(cell));
		}

		/// <summary>
		/// Retrieves whether this cell is connected (via its path) with the specified cell.
		/// </summary>
		/// <remarks>
		/// Retrurns always true if cell == this, even if path to itself hasn't ever been assigned.
		/// </remarks>
		public bool HasPath(RoutingCell cell)
		{
			if (cell == null)
			{
				throw new ArgumentNullException("cell");
			}

			return cell == this || (this.previousCells != null && this.previousCells.Contains(cell));
		}

		/// <summary>
		/// Determines if the specified coordinate belongs to the bottom border of this cell.
		/// </summary>
		/// <param name="coord">The floating-point border coordinate.</param>
		/// <returns>
		/// True if the cell has the specified bottom border coordinate or equivalent bottom border coordinate;
		/// otherwise, false.
		/// </returns>
		public bool IsOnBottomBorder(float coord)
		{
			if (coord == this.bottom)
			{
				// quick test in case that both coordinates are equal.
				return true;
			}
			else
			{
				// Near matches count only when the cell is at least 0.00002 tall and the
				// coordinate is within 0.00001, which is half that height. This keeps a near match
				// from fitting both the top and bottom border. For example, with top 0, bottom 1
				// and coord 1.000005, the result is true.
				if (this.bottom - this.top < 0.00002f
					|| Math.Abs(coord - this.bottom) > 0.00001f)
				{
					// test equivalence of the bottom border coordinates.
					return false;
				}
				else
				{
					// cells have equivalent coordinates.
					return true;
				}
			}
		}

		/// <summary>
		/// Determines if the specified coordinate belongs to the left border of this cell.
		/// </summary>
		/// <param name="coord">The floating-point border coordinate.</param>
		/// <returns>
		/// True if the cell has the specified left border coordinate or equivalent left border coordinate;
		/// otherwise, false.
		/// </returns>
		public bool IsOnLeftBorder(float coord)
		{
			if (coord == this.left)
			{
				// quick test in case that both coordinates are equal.
				return true;
			}
			else
			{
				if (this.right - this.left < 0.00002f
					|| Math.Abs(coord - this.left) > 0.00001f)
				{
					// test equivalence of the left border coordinates.
					return false;
				}
				else
				{
					// cells have equivalent coordinates.
					return true;
				}
			}
		}

		/// <summary>
		/// Determines if the specified coordinate belongs to the right border of this cell.
		/// </summary>
		/// <param name="coord">The floating-point border coordinate.</param>
		/// <returns>
		/// True if the cell has the specified right border coordinate or equivalent right border coordinate;
		/// otherwise, false.
		/// </returns>
		public bool IsOnRightBorder(float coord)
		{
			if (coord == this.right)
			{
				// quick test in case that both coordinates are equal.
				return true;
			}
			else
			{
				if (this.right - this.left < 0.00002f
					|| Math.Abs(coord - this.right) > 0.00001f)
				{
					// test equivalence of the right border coordinates.
					return false;
				}
				else
				{
					// cells have equivalent coordinates.
					return true;
				}
			}
		}

		/// <summary>
		/// Determines if the specified coordinate belongs to the top border of this cell.
		/// </summary>
		/// <param name="coord">The floating-point border coordinate.</param>
		/// <returns>
		/// True if the cell has the specified top border coordinate or equivalent top border coordinate;
		/// otherwise, false.
		/// </returns>
		public bool IsOnTopBorder(float coord)
		{
			if (coord == this.top)
			{
				// quick test in case that both coordinates are equal.
				return true;
			}
			else
			{
				if (this.bottom - this.top < 0.00002f
					|| Math.Abs(coord - this.top) > 0.00001f)
				{
					// test equivalence of the top border coordinates.
					return false;
				}
				else
				{
					// cells have equivalent coordinates.
					return true;
				}
			}
		}

		/// <summary>
		/// Clears path data without dropping the tables, so the cell can be reused for another
		/// routing run.
		/// </summary>
		public void ResetRoutingPathData()
		{
			if (this.determinedMovementCosts != null)
			{
				this.determinedMovementCosts.Clear();
			}

			if (this.guessedMovementCosts != null)
			{
				this.guessedMovementCosts.Clear();
			}

			if (this.previousCells != null)
			{
				this.previousCells.Clear();
			}
		}

		/// <summary>
		/// Setting a value for the cell itself throws, keeping it consistent with the getters'
		/// built-in empty result for self.
		/// </summary>
		public void SetDeterminedMovementCost(RoutingCell cell, MovementCost movementCost)
		{
			if (cell == null)
			{
				throw new ArgumentNullException("cell");
			}

			if (cell == this)
			{
				throw new ArgumentException("Movement cost cannot be set - specified cell represents this object.", "cell");
			}

			if (this.determinedMovementCosts == null)
			{
				this.determinedMovementCosts = new Hashtable();
			}

			this.determinedMovementCosts[cell] = movementCost;
		}

		public void SetGuessedMovementCost(RoutingCell cell, MovementCost movementCost)
		{
			if (cell == null)
			{
				throw new ArgumentNullException("cell");
			}

			if (cell == this)
			{
				throw new ArgumentException("Movement cost cannot be set - specified cell represents this object.", "cell");
			}

			if (this.guessedMovementCosts == null)
			{
				this.guessedMovementCosts = new Hashtable();
			}

			this.guessedMovementCosts[cell] = movementCost;
		}

		/// <summary>
		/// Stores the previous cell on the path to targetCell. Both cells must be other cells,
		/// because the path to the cell itself is defined as none.
		/// </summary>
		public void SetPreviousCell(RoutingCell previousCell, RoutingCell targetCell)
		{
			if (previousCell == null)
			{
				throw new ArgumentNullException("previousCell");
			}

			if (previousCell == this)
			{
				throw new ArgumentException("Previous cell cannot be set - specified cell represents this object.", "previousCell");
			}

			if (targetCell == null)
			{
				throw new ArgumentNullException("targetCell");
			}

			if (targetCell == this)
			{
				throw new ArgumentException("Previous cell cannot be set - specified target cell represents this object.", "targetCell");
			}

			if (this.previousCells == null)
			{
				this.previousCells = new Hashtable();
			}

			this.previousCells[targetCell] = previousCell;
		}

		/// <summary>
		/// DontCare is rejected because every cell needs a concrete constraint. The new cell starts
		/// as RouteThrough.
		/// </summary>
		public void SetRoutingConstraint(ConnectorRouting routingConstraint, Element element)
		{
			if (routingConstraint == ConnectorRouting.DontCare)
			{
				throw new ArgumentException("Invalid value. ConnectorRouting.DontCare cannot be used.", "routingConstraint");
			}

			this.routingConstraint = routingConstraint;
			this.element = element;
		}

		public float Bottom
		{
			get
			{
				return this.bottom;
			}
		}

		public int Column
		{
			get
			{
				return this.column;
			}
		}

		public Element Element
		{
			get
			{
				return this.element;
			}
		}

		public GridCell GridCell
		{
			get
			{
				return this.gridCell;
			}
		}

		public float Height
		{
			get
			{
				return this.bottom - this.top;
			}
		}

		public float Left
		{
			get
			{
				return this.left;
			}
		}

		public float Right
		{
			get
			{
				return this.right;
			}
		}

		public ConnectorRouting RoutingConstraint
		{
			get
			{
				return this.routingConstraint;
			}
		}

		public int Row
		{
			get
			{
				return this.row;
			}
		}

		public float Top
		{
			get
			{
				return this.top;
			}
		}

		public float Width
		{
			get
			{
				return this.right - this.left;
			}
		}
	}
}
