/*
 * Keeps a spatial index over the elements of one container so that hit tests only examine elements
 * near a point or rectangle. BuildGrid splits the union of all elements' hit-testing bounds into
 * columns and rows. The boundary coordinates go into horzGrid and vertGrid, the cells go column by
 * column into hitTestingCells, and each cell lists every element whose bounds overlap it. Change
 * notifications either mark the grid for a lazy rebuild with UpdateGrid(false) or, for a Page or
 * an automatically normalizing Group, patch the cells through AddElementToGrid and
 * RemoveElementFromGrid. Queries rebuild first whenever needUpdateGrid is set, and all bounds are
 * held relative to the container's page location.
 */
using System;
using System.Collections;
using IxdaLio.DrariRix.Geometry2D;
using System.ComponentModel;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix {
	public sealed class HitTestingGrid: IDisposable {

		private Rectangle2D bounds = Rectangle2D.Empty;
		private IElementContainer container;
		private Point2D containerBoundsLocation = Point2D.Empty; // This is used when the grid is not for the Page, but for a Group (the point have to be relative to the group). It contains the location of the group's bounds
		private Size2D defaultCellSize = Size2D.Empty;
		private bool disposed = false;
		/// <summary>
		/// Re-entrancy guards: an element listed in either table is skipped by AddElementToGrid and
		/// RemoveElementFromGrid until the running add or remove finishes.
		/// </summary>
		private Hashtable elementsBeingAddedToGrid = new Hashtable();
		/// <summary>
		/// Elements whose addition waits for HierarchyChanged because they were not yet finalized
		/// for the container; each key stands for a subscription to OnNewElementFinalized that has
		/// to be removed again.
		/// </summary>
		private Hashtable elementsBeingFinalized = new Hashtable();
		private Hashtable elementsBeingRemovedFromGrid = new Hashtable();
		/// <summary>
		/// Cache of container-relative hit-testing bounds per element; removal from the cells uses
		/// the cached rectangle, because the element's current render area may already differ.
		/// </summary>
		private Hashtable elementsBounds = new Hashtable();
		private Hashtable elementsInGrid = new Hashtable();
		private Hashtable elementsWithVisibleElementPoints = new Hashtable();
		/// <summary>
		/// Cells in column-major order: the cell in column c and row r sits at c * (vertGrid.Count
		/// - 1) + r.
		/// </summary>
		private ArrayList hitTestingCells = new ArrayList();
		/// <summary>
		/// Sorted x coordinates of the column boundaries, stored as both key and value; n columns
		/// need n + 1 entries, and vertGrid does the same for rows.
		/// </summary>
		private SortedList horzGrid = new SortedList();
		/// <summary>
		/// Starts true so the first query or private grid property builds the grid.
		/// </summary>
		private bool needUpdateGrid = true;
		private SortedList vertGrid = new SortedList();

		private HitTestingGrid() {
		}

		public HitTestingGrid(IElementContainer container) {
			this.container = container;
		}

		public HitTestingGrid(IElementContainer container, Size2D defaultCellSize) {
			this.container = container;
			this.defaultCellSize = defaultCellSize;
		}

		/// <summary>
		/// Nothing happens while a rebuild is already pending or the collection's change events are
		/// delayed. Cells are edited directly only for a Page or an automatically normalizing
		/// Group; any other container just gets the grid marked for rebuild.
		/// </summary>
		internal void AddElement(Element element) {
			if (this.NeedUpdateGrid == false && this.Container.Elements.IsCollectionChangedEventDelayed == false) {
				bool updateGrid = true;
				if (this.Container is Page || (this.Container is Group && ((Group)this.Container).NormalizeAutomatically))
					updateGrid = false;

				if (updateGrid)
					this.UpdateGrid(false);
				else
					this.AddElementToGrid(element);
			}
		}

		/// <summary>
		/// Inserts one element into the existing cells and grows the grid outward when the element
		/// reaches past it. An element not yet finalized is parked and added later from
		/// OnNewElementFinalized, which calls back here and passes through the first branch below.
		/// </summary>
		private void AddElementToGrid(Element element) {
			// With no cells there is no grid to extend, so a full rebuild is marked instead.
			if (this.hitTestingCells.Count == 0) {
				this.UpdateGrid(false);
				return;
			}

			// Skips elements already placed and any element whose add or remove is still running
			// further up the call stack.
			if (this.elementsInGrid.Contains(element) == false && this.elementsBeingAddedToGrid.Contains(element) == false && this.elementsBeingRemovedFromGrid.Contains(element) == false) {
				// Second pass after finalization: the one-shot subscription is dropped and the add
				// continues.
				if (this.elementsBeingFinalized.Contains(element)) {
					element.HierarchyChanged -= new EventHandler(this.OnNewElementFinalized);
					this.elementsBeingFinalized.Remove(element);
				}
				else if (element.FinalizedForContainer == false) {
					element.HierarchyChanged += new EventHandler(this.OnNewElementFinalized);
					this.elementsBeingFinalized[element] = true;
					return;
				}

				this.elementsBeingAddedToGrid[element] = true;
				int elementZOrderIndex = element.GetZOrder(this.Container);

				Rectangle2D elementHitTestingBounds = this.GetElementHitTestingBounds(element);
				if (elementHitTestingBounds.IsEmpty == false) {
					// Only the sides the element crosses get a new boundary line, lying exactly on
					// the element's edge, so the grid gains at most one column on the left and
					// right and one row on top and bottom.
					if (this.Bounds.Contains(elementHitTestingBounds) == false) {
						bool addTop = elementHitTestingBounds.Top < this.Bounds.Top;
						bool addBottom = elementHitTestingBounds.Bottom > this.Bounds.Bottom;
						bool addLeft = elementHitTestingBounds.Left < this.Bounds.Left;
						bool addRight = elementHitTestingBounds.Right > this.Bounds.Right;

						// Row count before any line is added, needed to map new cell positions
						// back to indexes in the old list.
						int oldVertGridCount = this.vertGrid.Count - 1;

						if (addTop) {
							this.bounds.Height += this.bounds.Top - elementHitTestingBounds.Top;
							this.bounds.Top = elementHitTestingBounds.Top;
							this.vertGrid.Add(elementHitTestingBounds.Top, elementHitTestingBounds.Top);
						}
						if (addBottom) {
							this.bounds.Bottom = elementHitTestingBounds.Bottom;
							this.vertGrid.Add(elementHitTestingBounds.Bottom, elementHitTestingBounds.Bottom);
						}
						if (addLeft) {
							this.bounds.Width += this.bounds.Left - elementHitTestingBounds.Left;
							this.bounds.Left = elementHitTestingBounds.Left;
							this.horzGrid.Add(elementHitTestingBounds.Left, elementHitTestingBounds.Left);
						}
						if (addRight) {
							this.bounds.Right = elementHitTestingBounds.Right;
							this.horzGrid.Add(elementHitTestingBounds.Right, elementHitTestingBounds.Right);
						}

						// The cell list is rebuilt from a copy: cells in a newly added outer
						// column or row are created empty, and every other cell keeps its bounds
						// and elements from the old list.
						ArrayList hitTestingCellsCopy = new ArrayList(this.hitTestingCells);
						this.hitTestingCells.Clear();
						for (int horzIndex = 0; horzIndex < this.horzGrid.Count - 1; horzIndex++)
							for (int vertIndex = 0; vertIndex < this.vertGrid.Count - 1; vertIndex++) {
								HitTestingCell hitTestingCell;

								if ((addLeft && horzIndex == 0) || (addRight && horzIndex == this.horzGrid.Count - 2) || (addTop && vertIndex == 0) || (addBottom && vertIndex == this.vertGrid.Count - 2)) {
									MeasurementUnit left = (MeasurementUnit)this.horzGrid.GetByIndex(horzIndex);
									MeasurementUnit right = (MeasurementUnit)this.horzGrid.GetByIndex(horzIndex + 1);
									MeasurementUnit top = (MeasurementUnit)this.vertGrid.GetByIndex(vertIndex);
									MeasurementUnit bottom = (MeasurementUnit)this.vertGrid.GetByIndex(vertIndex + 1);

									Rectangle2D hitCellBounds = Rectangle2D.FromLTRB(left, top, right, bottom);
									hitTestingCell = new HitTestingCell(vertIndex, horzIndex, hitCellBounds);
								}
								else {
									// Example: an old grid of 3 columns by 2 rows
									// (oldVertGridCount 2) gains a column on the left and a row on
									// top; the new cell at column 2, row 1 maps to old column 1,
									// row 0, old index 1 * 2 + 0 = 2.
									int oldHorzIndex = horzIndex - (addLeft ? 1 : 0);
									int oldVertIndex = vertIndex - (addTop ? 1 : 0);
									int oldIndex = oldHorzIndex * oldVertGridCount + oldVertIndex;
									HitTestingCell hitCell = hitTestingCellsCopy[oldIndex] as HitTestingCell;
									hitTestingCell = new HitTestingCell(vertIndex, horzIndex, hitCell.Bounds);
									hitTestingCell.Elements.AddRange(hitCell.Elements);
								}
								this.hitTestingCells.Add(hitTestingCell);
							}
					}
				}

				if (element.Visible && element.HasVisibleElementPoints())
					this.elementsWithVisibleElementPoints[element] = true;

				if (elementHitTestingBounds.IsEmpty == false) {
					foreach (HitTestingCell hitTestingCell in this.GetHitTestingCellsFromRectangle(elementHitTestingBounds)) {
						// Inserting at this index keeps each cell's list in ascending z order,
						// which FindInsertIndex relies on for the next insert.
						int index = this.FindInsertIndex(hitTestingCell, elementZOrderIndex);
						hitTestingCell.Elements.Insert(index, element);
						if (element.Visible)
							hitTestingCell.ResetVisibleElements();
					}
				}

				// The guard entry is dropped only after the cells are updated, so nested calls for
				// the same element during the add are ignored.
				this.elementsBeingAddedToGrid.Remove(element);
				this.elementsInGrid[element] = true;
			}
		}

		/// <summary>
		/// The flag is cleared first because the helpers called below check NeedUpdateGrid and
		/// would otherwise call back into BuildGrid. The cached bounds are cleared as well, so
		/// every element's bounds are recomputed against the current container location.
		/// </summary>
		private void BuildGrid() {
			this.needUpdateGrid = false;
			this.vertGrid.Clear();
			this.horzGrid.Clear();
			this.hitTestingCells.Clear();
			this.elementsBounds.Clear();
			this.elementsInGrid.Clear();
			this.elementsWithVisibleElementPoints.Clear();

			if (this.Container is Element)
				this.containerBoundsLocation = CoordinateConverter.ContainerToPage((Element)this.Container, ((Element)this.Container).Bounds).Bounds.Location;

			this.bounds = Rectangle2D.Empty;
			foreach (Element element in this.Container.Elements) {
				Rectangle2D elementHitTestingBounds = this.GetElementHitTestingBounds(element);
				if (this.bounds.IsEmpty)
					this.bounds = elementHitTestingBounds;
				else
					this.bounds.Union(elementHitTestingBounds);

				if (element.Visible && element.HasVisibleElementPoints())
					this.elementsWithVisibleElementPoints[element] = true;
			}

			// A zero width or height leaves the grid without lines or cells, and queries return
			// nothing until the next rebuild.
			if (this.bounds.Width.IsEmpty == false && this.bounds.Height.IsEmpty == false) {
				int horzCellCount = 0;
				MeasurementUnit cellWidth = this.DefaultCellSize.Width;
				if (cellWidth.IsEmpty) {
					// Without a default size the grid gets about one cell per 4 inches, at least 1
					// and at most 50, all of equal width. Example: 10 inches gives floor(2.5) + 1
					// = 3 cells of about 3.33 inches; 250 inches gives 63, capped to 50.
					horzCellCount = Math.Min(50, (int)Math.Floor(this.bounds.Width.Inch / 4) + 1);
					cellWidth = this.bounds.Width / horzCellCount;
				}
				else
					horzCellCount = Math.Max(1, (int)Math.Floor(this.bounds.Width.Inch / cellWidth.Inch));

				int vertCellCount = 0;
				MeasurementUnit cellHeight = this.DefaultCellSize.Height;
				if (cellHeight.IsEmpty) {
					vertCellCount = Math.Min(50, (int)Math.Floor(this.bounds.Height.Inch / 4) + 1);
					cellHeight = this.bounds.Height / vertCellCount;
				}
				else
					vertCellCount = Math.Max(1, (int)Math.Floor(this.bounds.Height.Inch / cellHeight.Inch));

				// With an explicit cell size, the counts fit whole cells of that size into the
				// bounds; the last cell also takes the remainder.
				for (int horzIndex = 0; horzIndex < horzCellCount; horzIndex++) {
					MeasurementUnit left = this.bounds.Left + cellWidth * horzIndex;
					MeasurementUnit right = (horzIndex == horzCellCount - 1 ? this.bounds.Right : left + cellWidth);

					// Each column adds its right line and the first column also its left, so n
					// columns yield n + 1 entries; row lines are added only during the first
					// column's pass.
					if (horzIndex == 0)
						this.horzGrid.Add(left, left);
					this.horzGrid.Add(right, right);

						for (int vertIndex = 0; vertIndex < vertCellCount; vertIndex++) {
							MeasurementUnit top = (this.bounds.Top + cellHeight * vertIndex);
							MeasurementUnit bottom = (vertIndex == vertCellCount - 1 ? this.bounds.Bottom : top + cellHeight);

							if (horzIndex == 0) {
								if (vertIndex == 0)
									this.vertGrid.Add(top, top);
								this.vertGrid.Add(bottom, bottom);
							}

							Rectangle2D bounds = Rectangle2D.FromLTRB(left, top, right, bottom);
							HitTestingCell hitTestingCell = new HitTestingCell(vertIndex, horzIndex, bounds);
							// Cells are appended column by column, which is the order
							// GetHitTestingCellIndex assumes.
							this.hitTestingCells.Add(hitTestingCell);
						}
				}

				// Elements are appended in the container's collection order, without the z-order
				// insertion that AddElementToGrid uses.
				foreach (Element element in this.Container.Elements) {
					Rectangle2D elementHitTestingBounds = this.GetElementHitTestingBounds(element);
					if (elementHitTestingBounds.IsEmpty == false) {
						foreach (HitTestingCell hitTestingCell in this.GetHitTestingCellsFromRectangle(elementHitTestingBounds))
							hitTestingCell.Elements.Add(element);
						this.elementsInGrid[element] = true;
					}
				}
			}
		}

		/// <summary>
		/// Takes the element's render area for ElementPoint with the flag false. When the behavior
		/// shows the element differently in selected and normal state, the area from the call with
		/// true is merged in, so one rectangle serves both states. The result is converted to page
		/// coordinates and shifted by containerBoundsLocation.
		/// </summary>
		private Rectangle2D CalculateElementHitTestingBounds(Element element) {
			Rectangle2D bounds = element.GetRenderArea(typeof(ElementPoint), false);
			if (element.Behavior.ShowInSelectedState != element.Behavior.ShowInNormalState)
				bounds.Union(element.GetRenderArea(typeof(ElementPoint), true));

			bounds = CoordinateConverter.ContainerToPage(element, bounds).Bounds;
			bounds.Offset(-this.containerBoundsLocation);
			return bounds;
		}

		/// <summary>
		/// Only the container's page location is refreshed; cached element bounds and cells stay as
		/// they are. While a rebuild is pending nothing is done, because BuildGrid recomputes the
		/// location.
		/// </summary>
		internal void ContainerSizePositionChanged() {
			if (this.NeedUpdateGrid == false && this.Container is Element)
				this.containerBoundsLocation = CoordinateConverter.ContainerToPage((Element)this.Container, ((Element)this.Container).Bounds).Bounds.Location;
		}

		/// <summary>
		/// Unsubscribes OnNewElementFinalized from every parked element before the tables are
		/// released, so the event no longer holds this grid.
		/// </summary>
		public void Dispose() {
			if (!this.disposed) {
				this.vertGrid.Clear();
				this.horzGrid.Clear();
				this.hitTestingCells.Clear();
				this.elementsBounds.Clear();
				this.elementsInGrid.Clear();
				this.elementsBeingAddedToGrid.Clear();
				this.elementsBeingRemovedFromGrid.Clear();

				foreach (Element element in this.elementsBeingFinalized.Keys)
					element.HierarchyChanged -= new EventHandler(this.OnNewElementFinalized);

				this.elementsBeingFinalized.Clear();

				this.vertGrid = null;
				this.horzGrid = null;
				this.hitTestingCells = null;
				this.elementsBounds = null;
				this.elementsInGrid = null;
				this.elementsBeingAddedToGrid = null;
				this.elementsBeingRemovedFromGrid = null;
				this.elementsBeingFinalized = null;
			}
			this.disposed = true;
		}

		/// <summary>
		/// The cache still holds the old bounds, so RemoveElementFromGrid has to run before the new
		/// rectangle is stored: it finds the cells by the cached rectangle and then drops that
		/// entry. AddElementToGrid then reads the new rectangle from the cache.
		/// </summary>
		internal void ElementRenderAreaChanged(Element element) {
			if (this.NeedUpdateGrid == false && this.Container.Elements.IsCollectionChangedEventDelayed == false) {
				Rectangle2D oldBounds = this.GetElementHitTestingBounds(element);
				Rectangle2D newBounds = this.CalculateElementHitTestingBounds(element);
				if (oldBounds != newBounds) {
					bool updateGrid = true;
					if (this.Container is Page || (this.Container is Group && ((Group)this.Container).NormalizeAutomatically))
						updateGrid = false;

					if (updateGrid)
						this.UpdateGrid(false);
					else {
						this.RemoveElementFromGrid(element);
						this.elementsBounds[element] = newBounds;
						this.AddElementToGrid(element);
					}
				}
			}
		}

		internal void ElementRenderAreaChanging(Element element) {
		}

		internal void ElementVisibilityChanged(Element element) {
			if (this.NeedUpdateGrid == false && this.Container.Elements.IsCollectionChangedEventDelayed == false) {
				Rectangle2D bounds = this.GetElementHitTestingBounds(element);
				if (bounds.IsEmpty == false) {
					ArrayList hitCells = this.GetHitTestingCellsFromRectangle(bounds);
					// A newly visible element only resets the visible lists of its cells; a hidden
					// one is taken out of them directly.
					if (element.Visible) {
						foreach (HitTestingCell hitTestingCell in hitCells)
							hitTestingCell.ResetVisibleElements();
						if (element.HasVisibleElementPoints())
							this.elementsWithVisibleElementPoints[element] = true;
					}
					else {
						foreach (HitTestingCell hitTestingCell in hitCells)
							hitTestingCell.VisibleElements.Remove(element);
						this.elementsWithVisibleElementPoints.Remove(element);
					}
				}
			}
		}

		/// <summary>
		/// Returns the position that keeps the cell's elements in ascending z order.
		/// ArrayList.BinarySearch returns the complement of the insertion point when no match is
		/// found. Example: for cell z orders 1, 4 and 7 and a new z order of 5, the search returns
		/// ~2, so the element goes in at index 2.
		/// </summary>
		private int FindInsertIndex(HitTestingCell cell, int zOrderIndex) {
			if (cell.Elements.Count == 0 || zOrderIndex == 0)
				return 0;

			int index = new ArrayList(cell.Elements).BinarySearch(zOrderIndex, new ElementZOrderComparer());
			index = ~index; //now contains the index where the element must be inserted to keep the sort
			return index;
		}

		private int GetColumn(MeasurementUnit xCoord) {
			int index = new ArrayList(this.horzGrid.Keys).BinarySearch(xCoord);
			if (index < 0) {
				index = ~index; //now contains the index of the first horizonatl-grid-entry after xCoord
				index--;
			}
			else if (index == this.horzGrid.Count - 1)
				index--;

			if (index == -1)
				index++;
			if (index == this.horzGrid.Count - 1)
				index--;

			return index;
		}

		/// <summary>
		/// Reads the cache first; only a miss calls CalculateElementHitTestingBounds and stores the
		/// result.
		/// </summary>
		private Rectangle2D GetElementHitTestingBounds(Element element) {
			if (this.elementsBounds.Contains(element))
				return (Rectangle2D)this.elementsBounds[element];

			Rectangle2D bounds = this.CalculateElementHitTestingBounds(element);
			this.elementsBounds[element] = bounds;
			return bounds;
		}

		public SimpleElementCollection GetElementsForHitTesting(Point2D point) {
			return this.GetElementsForHitTesting(point, true);
		}

		public SimpleElementCollection GetElementsForHitTesting(Rectangle2D rect) {
			return this.GetElementsForHitTesting(rect, true);
		}

		public SimpleElementCollection GetElementsForHitTesting(Point2D point, IMeasurementUnit padWidth) {
			return this.GetElementsForHitTesting(point, padWidth, true);
		}

		/// <summary>
		/// The point is shifted into container-relative coordinates like all stored bounds. A point
		/// outside the grid bounds yields an empty collection; otherwise the whole list of one cell
		/// is copied, so it may include elements that do not contain the point.
		/// </summary>
		public SimpleElementCollection GetElementsForHitTesting (Point2D point, bool onlyVisible) {
			if (this.NeedUpdateGrid)
				this.UpdateGrid(true);

			point.Offset(-this.containerBoundsLocation);

			HitTestingCell hitTestingCell = this.GetHitTestingCellFromPoint(point);
			SimpleElementCollection list = new SimpleElementCollection();
			if (hitTestingCell != null) {
				if (onlyVisible)
					list.AddRange(hitTestingCell.VisibleElements);
				else
					list.AddRange(hitTestingCell.Elements);
			}
			return list;
		}

		public SimpleElementCollection GetElementsForHitTesting(Rectangle2D rect, bool ensureZOrder) {
			return this.GetElementsForHitTesting(rect, ensureZOrder, true);
		}

		/// <summary>
		/// A positive pad turns the point into a square of side 2 × padWidth centered on it (a pad
		/// of 3 gives 6 by 6), queried with z order ensured. A zero or negative pad falls back to
		/// the single-cell point query.
		/// </summary>
		public SimpleElementCollection GetElementsForHitTesting(Point2D point, IMeasurementUnit padWidth, bool onlyVisible) {
			if (padWidth.Value > 0) {
				Rectangle2D rect = Rectangle2D.FromCenter(point, new Size2D(padWidth.MultiplyValue(2), padWidth.MultiplyValue(2)));
				return this.GetElementsForHitTesting(rect, true, onlyVisible);
			}
			else
				return this.GetElementsForHitTesting(point, onlyVisible);
		}

		/// <summary>
		/// Merges the touched cells by the cheapest route. No cells gives an empty result, one cell
		/// is copied as is, and touching every cell returns all container elements. Otherwise the
		/// ensureZOrder path sorts by each element's index in Elements, and the last path keeps
		/// first-seen order, removing duplicates with Contains.
		/// </summary>
		public SimpleElementCollection GetElementsForHitTesting (Rectangle2D rect, bool ensureZOrder, bool onlyVisible) {
			if (this.NeedUpdateGrid)
				this.UpdateGrid(true);

			rect.Offset(-this.containerBoundsLocation);

			ArrayList hitCells = this.GetHitTestingCellsFromRectangle(rect);
			if (hitCells.Count == 0)
				return new SimpleElementCollection();
			else if (hitCells.Count == 1) {
				if (onlyVisible)
					return new SimpleElementCollection(((HitTestingCell)hitCells[0]).VisibleElements);
				else
					return new SimpleElementCollection(((HitTestingCell)hitCells[0]).Elements);
			}
			else if (hitCells.Count == this.hitTestingCells.Count) {
				SimpleElementCollection list = new SimpleElementCollection(this.Container.Elements);
				if (onlyVisible)
					for(int i = list.Count - 1; i >= 0; i--)
						if (list[i].Visible == false)
							list.RemoveAt(i);
				return list;
			}
			else if (ensureZOrder) {
				// Keyed by collection index, so an element seen in several cells is stored once
				// and the values come out in ascending index order.
				SortedList elements = new SortedList();
				bool first = true;
				foreach (HitTestingCell hitTestingCell in hitCells) {
					foreach (Element element in onlyVisible ? hitTestingCell.VisibleElements : hitTestingCell.Elements) {
						int zOrder = this.Container.Elements.IndexOf(element);
						// The first cell's elements are added without a lookup; after that,
						// elements already taken from an earlier cell are skipped.
						if (first || elements.ContainsKey(zOrder) == false)
							elements.Add(zOrder, element);				
					}
					first = false;
				}
				return new SimpleElementCollection(elements.Values);
			}
			else {
				SimpleElementCollection list = new SimpleElementCollection();
				foreach (HitTestingCell hitTestingCell in hitCells) {
					SimpleElementCollection cellElements = onlyVisible ? hitTestingCell.VisibleElements : hitTestingCell.Elements;
					if (list.Count == 0)
						list.AddRange(cellElements);
					else
						foreach (Element element in cellElements)
							if (list.Contains(element) == false)
								list.Add(element);
				}					
				return list;
			}
		}

		/// <summary>
		/// Returns null when there are no grid lines or the point lies outside the grid bounds;
		/// otherwise GetRow and GetColumn clamp the point into range.
		/// </summary>
		private HitTestingCell GetHitTestingCellFromPoint (Point2D point) {
			if (this.NeedUpdateGrid)
				this.UpdateGrid(true);
			if (this.vertGrid.Count == 0 || this.horzGrid.Count == 0)
				return null;

			if (this.bounds.Contains(point) == false)
				return null;

			int row = this.GetRow(point.Y);
			int column = this.GetColumn(point.X);

			int index = this.GetHitTestingCellIndex(row, column);

			return (HitTestingCell)this.hitTestingCells[index];
		}

		/// <summary>
		/// Column-major index: with 3 rows (vertGrid holding 4 lines), column 2, row 1 is 2 * 3 + 1
		/// = 7.
		/// </summary>
		private int GetHitTestingCellIndex(int row, int column) {
			if (this.NeedUpdateGrid)
				this.UpdateGrid(true);
			return column * (this.vertGrid.Count - 1) + row;
		}

		/// <summary>
		/// Returns the cells a container-relative rectangle touches, in column-major order. A
		/// rectangle covering the whole grid returns every cell. Otherwise parts beyond the grid
		/// clamp to the outer cells, and an edge lying exactly on an inner line also pulls in the
		/// cell beyond that line.
		/// </summary>
		private ArrayList GetHitTestingCellsFromRectangle(Rectangle2D rect) {
			ArrayList list = new ArrayList();
			if (this.NeedUpdateGrid)
				this.UpdateGrid(true);

			if (this.vertGrid.Count != 0 && this.horzGrid.Count != 0 && this.bounds.IntersectsWith(rect) == true) {
				if (rect.Contains(this.bounds)) {
					list.AddRange(this.hitTestingCells);
					return list;
				}

				int firstRow = this.GetRow(rect.Top);
				int lastRow = this.GetRow(rect.Bottom);

				int firstColumn = this.GetColumn(rect.Left);
				int lastColumn = this.GetColumn(rect.Right);

				for (int columnIndex = firstColumn; columnIndex <= lastColumn; columnIndex++)
					for (int rowIndex = firstRow; rowIndex <= lastRow; rowIndex++) {
						int hitTestingCellIndex = this.GetHitTestingCellIndex(rowIndex, columnIndex);
						HitTestingCell cell = this.hitTestingCells[hitTestingCellIndex] as HitTestingCell;
						list.Add(cell);
					}
			}
			return list;
		}

		/// <summary>
		/// Same lookup as GetColumn, applied to the row lines in vertGrid and returning 0 to
		/// vertGrid.Count - 2.
		/// </summary>
		private int GetRow (MeasurementUnit yCoord) {
			int index = new ArrayList(this.vertGrid.Keys).BinarySearch(yCoord);
			if (index < 0) {
				index = ~index; //now contains the index of the first vertical-grid-entry after yCoord
				index--;
			}
			else if (index == this.vertGrid.Count - 1)
				index--;

			if (index == -1)
				index++;
			if (index == this.vertGrid.Count - 1)
				index--;

			return index;
		}

		/// <summary>
		/// If the parked element still belongs to this container and the grid is built,
		/// AddElementToGrid finishes the add and removes this subscription itself; otherwise the
		/// subscription and the pending entry are dropped here.
		/// </summary>
		private void OnNewElementFinalized(object sender, EventArgs e) {
			Element element = (Element)sender;
			if (element.Container == this.Container && this.NeedUpdateGrid == false)
				this.AddElementToGrid(element);
			else {
				element.HierarchyChanged -= new EventHandler(this.OnNewElementFinalized);
				this.elementsBeingFinalized.Remove(element);
			}
		}

		/// <summary>
		/// The grid is marked for a full rebuild; if a rebuild is already pending there is nothing
		/// to add.
		/// </summary>
		internal void PageScaleChanged() {
			if (this.NeedUpdateGrid == false)
				this.UpdateGrid(false);
		}

		/// <summary>
		/// A rebuild is marked only when some element has visible element points or, failing that,
		/// the container has a selected element; otherwise the zoom change leaves the grid as it
		/// is.
		/// </summary>
		internal void PageZoomLevelChanged() {
			if (this.NeedUpdateGrid == false) {
				bool pageHasElementsWithVisiblePoints = this.elementsWithVisibleElementPoints.Count > 0;
				if (pageHasElementsWithVisiblePoints == false) {
					if (this.Container is Page)
						pageHasElementsWithVisiblePoints = ((Page)this.Container).SelectedElements.Count > 0;
					else if (this.Container is ElementContainer)
						pageHasElementsWithVisiblePoints = ((ElementContainer)this.Container).HasSelectedElement();
				}
				if (pageHasElementsWithVisiblePoints)
					this.UpdateGrid(false);
			}
		}

		/// <summary>
		/// Mirrors AddElement: only a Page or an automatically normalizing Group has its cells
		/// edited directly, and other containers get a lazy rebuild.
		/// </summary>
		internal void RemoveElement(Element element) {
			if (this.NeedUpdateGrid == false && this.Container.Elements.IsCollectionChangedEventDelayed == false) {
				bool updateGrid = true;
				if (this.Container is Page || (this.Container is Group && ((Group)this.Container).NormalizeAutomatically))
					updateGrid = false;

				if (updateGrid)
					this.UpdateGrid(false);
				else
					this.RemoveElementFromGrid(element);
			}
		}

		/// <summary>
		/// Removes the element from the cells found by its cached bounds and then drops the cache
		/// entry, so the cached rectangle must describe where the element was placed. A pending
		/// finalization is cancelled even if the element never reached the grid.
		/// </summary>
		private void RemoveElementFromGrid(Element element) {
			if (this.elementsBeingAddedToGrid.Contains(element) == false && this.elementsBeingRemovedFromGrid.Contains(element) == false) {
				if (this.elementsBeingFinalized.Contains(element)) {
					element.HierarchyChanged -= new EventHandler(this.OnNewElementFinalized);
					this.elementsBeingFinalized.Remove(element);
				}

				if (this.elementsInGrid.Contains(element)) {
					this.elementsBeingRemovedFromGrid[element] = true;
					Rectangle2D rect = this.GetElementHitTestingBounds(element);
					if (rect.IsEmpty == false) {
						foreach (HitTestingCell hitTestingCell in this.GetHitTestingCellsFromRectangle(rect)) {
							hitTestingCell.Elements.Remove(element);
							if (element.Visible)
								hitTestingCell.VisibleElements.Remove(element);
						}
					}

					this.elementsBounds.Remove(element);
					this.elementsBeingRemovedFromGrid.Remove(element);
					this.elementsInGrid.Remove(element);
					this.elementsWithVisibleElementPoints.Remove(element);
				}
			}
		}

		internal void UpdateElements() {
			this.UpdateGrid(false);
		}

		/// <summary>
		/// Passing false only sets the flag and leaves the rebuild to the next query or private
		/// grid property; true rebuilds at once.
		/// </summary>
		public void UpdateGrid(bool updateImmediately) {
			this.needUpdateGrid = true;
			if (updateImmediately)
				this.BuildGrid();
		}

		private Rectangle2D Bounds {
			get {
				if (this.NeedUpdateGrid)
					this.UpdateGrid(true);
				return this.bounds;
			}
		}


		public IElementContainer Container {
			get {return this.container;}
		}

		public Size2D DefaultCellSize {
			get {return this.defaultCellSize;}
			set {
				// Only an actual change marks the grid for rebuild.
				if (this.defaultCellSize != value) {
					this.defaultCellSize = value;
					this.UpdateGrid(false);
				}
			}
		}

		public bool Disposed {
			get {return this.disposed;}
		}

		private ArrayList HitTestingCells {
			get {
				if (this.NeedUpdateGrid) 
					this.UpdateGrid(true);
				return this.hitTestingCells;
			}
		}

		private SortedList HorizontalGrid {
			get {
				if (this.NeedUpdateGrid) 
					this.UpdateGrid(true);
				return this.horzGrid; //this is a sorted list of the form <xCoord, xCoord>
			}
		}

		internal bool NeedUpdateGrid {
			get {return this.needUpdateGrid;}
		}

		private SortedList VerticalGrid {
			get {
				if (this.NeedUpdateGrid) 
					this.UpdateGrid(true);
				return this.vertGrid; //this is a sorted list of the form <yCoord, yCoord>
			}
		}

		/// <summary>
		/// Element Z Order Comparer class.
		/// </summary>
		[Description("Element Z Order Comparer class.")]
		private class ElementZOrderComparer: IComparer {

			/// <summary>
			/// Compares two object to determine sorting order.
			/// </summary>
			[Description("Compares two object to determine sorting order.")]
			public int Compare(object x, object y) {
				// ArrayList.BinarySearch calls Compare with the list item as x and the searched
				// value as y, which is why x must be an Element and y the Int32 z order.
				if (x is Element == false) throw new ArgumentException("x must be Element value");
				if (y is int == false) throw new ArgumentException("y must be Int32 object");
				int xZIndex = ((Element)x).GetZOrder(((Element)x).Container);
				int yZIndex = (int)y;
				if (xZIndex < yZIndex)
					return -1;
				else if (xZIndex == yZIndex)
					return 0;
				else
					return 1;
			}
		}
	}
}
