/*
 * Describes one cell of a hit-testing grid: its row, column and bounds, and the elements assigned
 * to it. VisibleElements is built lazily as a copy of Elements without hidden elements, and it is
 * kept until ResetVisibleElements clears it. Changes to Elements or to an element's visibility do
 * not refresh that copy by themselves.
 */
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Actions;
using IxdaLio.Utility;
using IxdaLio.ToolboxCore;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// HitTestingCell is a grid cell holding the elements that can be hit tested within its bounds.
	/// </summary>
	public sealed class HitTestingCell
	{
        #region Private variable...

        private Rectangle2D bounds;
        private int column;
        private SimpleElementCollection elements;
        private int row;
        private SimpleElementCollection visibleElements; 

        #endregion Private variable...
		#region Private constructors...

		/// <summary>
		/// Leaves elements null, so VisibleElements on such a cell returns null.
		/// </summary>
		private HitTestingCell()
		{
			row = 0;
			column = 0;
			bounds = Rectangle2D.Empty;
		}

		#endregion Private constructors...
		#region Public constructors...

		/// <summary>
		/// Starts with an empty element list and no cached visible list.
		/// </summary>
		public HitTestingCell(int row, int column, Rectangle2D bounds)
		{
			this.row = row;
			this.column = column;
			this.bounds = bounds;
			elements = new SimpleElementCollection();
		}

		#endregion Public constructors...

        #region Members and property accessores handling the visible elements collection

        /// <summary>
        /// Call this after Elements or any element's Visible value changes; the next read of
        /// VisibleElements rebuilds the list.
        /// </summary>
        public void ResetVisibleElements()
        {
            visibleElements = null;
        }

        #endregion Members and property accessores handling the visible elements collection

        #region Public properties...

        public Rectangle2D Bounds
        {
            get { return bounds; }
        }
		
        public int Column
		{
			get { return column; }
		}

		public SimpleElementCollection Elements
		{
			get { return elements; }
		}
		
		public int Row
		{
			get { return row; }
		}

        public SimpleElementCollection VisibleElements
        {
            get
            {
                if (visibleElements == null)
                {
                    if (elements != null)
                    {
                        visibleElements = new SimpleElementCollection(elements);
                        // Copies all elements, then removes hidden ones walking backwards, so that
                        // RemoveAt does not shift entries not yet checked.
                        for (int elementIndex = visibleElements.Count - 1; elementIndex >= 0; elementIndex--)
                        {
                            if (!visibleElements[elementIndex].Visible)
                                visibleElements.RemoveAt(elementIndex);
                        }
                    }
                }

                return visibleElements;
            }
        }

		#endregion Public properties...
	}
}
