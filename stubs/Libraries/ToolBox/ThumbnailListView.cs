// A small working replacement of the maker's IxdaLio.ToolboxCore library, written from its callers.
namespace IxdaLio.ToolboxCore
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// How a <see cref="ThumbnailListView"/> shows its items.
	/// </summary>
	public enum ThumbnailViewType
	{
		/// <summary>Medium image with the text beside it.</summary>
		Tile,
		/// <summary>Large thumbnails with the text below.</summary>
		Thumbnail,
		/// <summary>Large thumbnails; items cannot be renamed or rearranged.</summary>
		ThumbnailReadOnly,
		/// <summary>Small icons in rows.</summary>
		SmallIcon,
		/// <summary>Large icons with the text below.</summary>
		LargeIcon,
		/// <summary>A list of small icons and text.</summary>
		List,
		/// <summary>A list of small icons, text and tip.</summary>
		Details
	}

	/// <summary>
	/// How files are sorted.
	/// </summary>
	public enum FileSortType
	{
		/// <summary>By file name.</summary>
		Name,
		/// <summary>By file size.</summary>
		Size,
		/// <summary>By last write time.</summary>
		Date
	}

	/// <summary>
	/// An item of a <see cref="ThumbnailListView"/>: an image, a text and a tip.
	/// </summary>
	public class ThumbnailListViewItem : IDisposable
	{
		private ThumbnailListView owner;
		private object tag;

		/// <summary>Constructor.</summary>
		public ThumbnailListViewItem()
		{
		}

		/// <summary>The list view the item is in (null when not in one).</summary>
		public ThumbnailListView Owner
		{
			get { return owner; }
		}

		internal void SetOwner(ThumbnailListView owner)
		{
			this.owner = owner;
		}

		/// <summary>The image shown for the item.</summary>
		public virtual Image Image
		{
			get { return null; }
		}

		/// <summary>The tooltip text of the item.</summary>
		public virtual string ItemTip
		{
			get { return null; }
		}

		/// <summary>The text of the item.</summary>
		public virtual string Text
		{
			get { return string.Empty; }
		}

		/// <summary>User data.</summary>
		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		/// <summary>Whether the item is the selected item of its list view.</summary>
		public bool Selected
		{
			get { return owner != null && owner.SelectedItem == this; }
		}

		/// <summary>Releases the item's resources.</summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>Releases the item's resources.</summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing && owner != null)
				owner.Items.Remove(this);
		}
	}

	/// <summary>
	/// Compares two thumbnail list view items for sorting.
	/// </summary>
	public abstract class ThumbnailItemComparerBase : IComparer
	{
		/// <summary>Compares two items.</summary>
		protected abstract int CompareItems(ThumbnailListViewItem itemA, ThumbnailListViewItem itemB);

		/// <summary>Compares two items given as objects.</summary>
		public int Compare(object x, object y)
		{
			if (x == y)
				return 0;
			if (x == null)
				return -1;
			if (y == null)
				return 1;
			return CompareItems((ThumbnailListViewItem)x, (ThumbnailListViewItem)y);
		}
	}

	/// <summary>
	/// The items of a <see cref="ThumbnailListView"/>.
	/// </summary>
	public sealed class ThumbnailListViewItemCollection : CollectionBase
	{
		private readonly ThumbnailListView owner;

		internal ThumbnailListViewItemCollection(ThumbnailListView owner)
		{
			this.owner = owner;
		}

		/// <summary>Gets the item at the given index.</summary>
		public ThumbnailListViewItem this[int index]
		{
			get { return (ThumbnailListViewItem)List[index]; }
		}

		/// <summary>Adds an item.</summary>
		public int Add(ThumbnailListViewItem item)
		{
			return List.Add(item);
		}

		/// <summary>Removes an item.</summary>
		public void Remove(ThumbnailListViewItem item)
		{
			if (List.Contains(item))
				List.Remove(item);
		}

		/// <summary>Whether the item is in the collection.</summary>
		public bool Contains(ThumbnailListViewItem item)
		{
			return List.Contains(item);
		}

		/// <summary>The index of the item.</summary>
		public int IndexOf(ThumbnailListViewItem item)
		{
			return List.IndexOf(item);
		}

		internal void Sort(IComparer comparer)
		{
			InnerList.Sort(comparer);
			owner.ItemsChanged();
		}

		/// <summary>Checks the added value.</summary>
		protected override void OnValidate(object value)
		{
			if (!(value is ThumbnailListViewItem))
				throw new ArgumentException("Only thumbnail list view items can be added.");
		}

		/// <summary>Sets the owner of an added item.</summary>
		protected override void OnInsertComplete(int index, object value)
		{
			((ThumbnailListViewItem)value).SetOwner(owner);
			owner.ItemsChanged();
		}

		/// <summary>Clears the owner of a removed item.</summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			((ThumbnailListViewItem)value).SetOwner(null);
			owner.ItemRemoved((ThumbnailListViewItem)value);
		}

		/// <summary>Clears the owner of the items before a clear.</summary>
		protected override void OnClear()
		{
			foreach (ThumbnailListViewItem item in InnerList)
				item.SetOwner(null);
		}

		/// <summary>Updates the view after a clear.</summary>
		protected override void OnClearComplete()
		{
			owner.ItemRemoved(null);
		}
	}

	/// <summary>
	/// A scrolling control that shows items as thumbnails, icons, tiles or a list.
	/// </summary>
	public class ThumbnailListView : Control
	{
		private readonly ThumbnailListViewItemCollection items;
		private readonly VScrollBar scrollBar;
		private readonly ToolTip toolTip;
		private ThumbnailViewType viewType = ThumbnailViewType.Thumbnail;
		private ThumbnailItemComparerBase itemComparer;
		private ThumbnailListViewItem selectedItem;
		private ThumbnailListViewItem tipItem;

		/// <summary>Raised when the selected item changes.</summary>
		public event EventHandler SelectedItemChanged;

		/// <summary>Raised when an item is double-clicked or Enter is pressed on it.</summary>
		public event EventHandler ItemActivate;

		/// <summary>Constructor.</summary>
		public ThumbnailListView()
		{
			this.items = new ThumbnailListViewItemCollection(this);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
				| ControlStyles.UserPaint | ControlStyles.Selectable, true);
			this.BackColor = SystemColors.Window;
			this.scrollBar = new VScrollBar();
			this.scrollBar.Dock = DockStyle.Right;
			this.scrollBar.Visible = false;
			this.scrollBar.ValueChanged += new EventHandler(OnScrollValueChanged);
			this.Controls.Add(this.scrollBar);
			this.toolTip = new ToolTip();
		}

		/// <summary>The items.</summary>
		public ThumbnailListViewItemCollection Items
		{
			get { return items; }
		}

		/// <summary>How the items are shown.</summary>
		public ThumbnailViewType ViewType
		{
			get { return viewType; }
			set
			{
				if (viewType != value)
				{
					viewType = value;
					ItemsChanged();
				}
			}
		}

		/// <summary>The comparer used by <see cref="Sort"/> (null leaves the order as added).</summary>
		public ThumbnailItemComparerBase ItemComparer
		{
			get { return itemComparer; }
			set { itemComparer = value; }
		}

		/// <summary>The selected item (or null).</summary>
		public ThumbnailListViewItem SelectedItem
		{
			get { return selectedItem; }
			set
			{
				if (value != null && !items.Contains(value))
					throw new ArgumentException("The item is not in this list view.");
				if (selectedItem != value)
				{
					selectedItem = value;
					EnsureVisible(value);
					Invalidate();
					if (SelectedItemChanged != null)
						SelectedItemChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>Sorts the items with <see cref="ItemComparer"/>.</summary>
		public void Sort()
		{
			if (itemComparer != null)
				items.Sort(itemComparer);
		}

		/// <summary>Gets the item at the given client point, or null.</summary>
		public ThumbnailListViewItem GetItemAt(Point point)
		{
			for (int i = 0; i < items.Count; i++)
				if (GetItemBounds(i).Contains(point))
					return items[i];
			return null;
		}

		/// <summary>Gets the client bounds of the item at the given index.</summary>
		public Rectangle GetItemBounds(int index)
		{
			Size cell = CellSize;
			int columns = Columns;
			int row = index / columns;
			int column = index % columns;
			return new Rectangle(column * cell.Width, row * cell.Height - scrollBar.Value, cell.Width, cell.Height);
		}

		/// <summary>Scrolls so that the item is visible.</summary>
		public void EnsureVisible(ThumbnailListViewItem item)
		{
			if (item == null)
				return;
			Rectangle bounds = GetItemBounds(items.IndexOf(item));
			if (bounds.Top < 0)
				SetScroll(scrollBar.Value + bounds.Top);
			else if (bounds.Bottom > ClientSize.Height)
				SetScroll(scrollBar.Value + bounds.Bottom - ClientSize.Height);
		}

		internal void ItemsChanged()
		{
			UpdateScrollBar();
			Invalidate();
		}

		internal void ItemRemoved(ThumbnailListViewItem item)
		{
			if (selectedItem != null && (item == null || item == selectedItem))
				SelectedItem = null;
			ItemsChanged();
		}

		private Size ImageSize
		{
			get
			{
				switch (viewType)
				{
				case ThumbnailViewType.Thumbnail:
				case ThumbnailViewType.ThumbnailReadOnly:
					return new Size(128, 128);
				case ThumbnailViewType.Tile:
					return new Size(48, 48);
				case ThumbnailViewType.LargeIcon:
					return new Size(32, 32);
				default:
					return new Size(16, 16);
				}
			}
		}

		private bool TextBelow
		{
			get
			{
				return viewType == ThumbnailViewType.Thumbnail || viewType == ThumbnailViewType.ThumbnailReadOnly
					|| viewType == ThumbnailViewType.LargeIcon;
			}
		}

		private Size CellSize
		{
			get
			{
				Size image = ImageSize;
				int textHeight = Font.Height;
				switch (viewType)
				{
				case ThumbnailViewType.List:
				case ThumbnailViewType.Details:
					return new Size(Math.Max(1, ContentWidth), Math.Max(image.Height, textHeight) + 4);
				case ThumbnailViewType.SmallIcon:
					return new Size(160, Math.Max(image.Height, textHeight) + 4);
				case ThumbnailViewType.Tile:
					return new Size(240, Math.Max(image.Height, 3 * textHeight) + 8);
				default:
					return new Size(image.Width + 16, image.Height + 2 * textHeight + 12);
				}
			}
		}

		private int ContentWidth
		{
			get { return ClientSize.Width - (scrollBar.Visible ? scrollBar.Width : 0); }
		}

		private int Columns
		{
			get { return Math.Max(1, ContentWidth / Math.Max(1, CellSize.Width)); }
		}

		private void UpdateScrollBar()
		{
			int rows = (items.Count + Columns - 1) / Columns;
			int total = rows * CellSize.Height;
			bool needed = total > ClientSize.Height;
			scrollBar.Visible = needed;
			if (needed)
			{
				scrollBar.Minimum = 0;
				scrollBar.Maximum = total;
				scrollBar.LargeChange = Math.Max(1, ClientSize.Height);
				scrollBar.SmallChange = Math.Max(1, CellSize.Height / 2);
				SetScroll(scrollBar.Value);
			}
			else if (scrollBar.Value != 0)
				scrollBar.Value = 0;
		}

		private void SetScroll(int value)
		{
			int max = Math.Max(0, scrollBar.Maximum - scrollBar.LargeChange + 1);
			scrollBar.Value = Math.Max(0, Math.Min(max, value));
		}

		private void OnScrollValueChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		/// <summary>Recomputes the layout on resize.</summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateScrollBar();
		}

		/// <summary>Paints the visible items.</summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			Size imageSize = ImageSize;
			for (int i = 0; i < items.Count; i++)
			{
				Rectangle cell = GetItemBounds(i);
				if (!cell.IntersectsWith(e.ClipRectangle))
					continue;
				ThumbnailListViewItem item = items[i];
				bool selected = item == selectedItem;
				Rectangle inner = Rectangle.Inflate(cell, -2, -2);
				if (selected)
					using (Brush brush = new SolidBrush(Focused ? SystemColors.Highlight : SystemColors.ControlLight))
						g.FillRectangle(brush, inner);

				Rectangle imageBounds;
				Rectangle textBounds;
				if (TextBelow)
				{
					imageBounds = new Rectangle(inner.Left + (inner.Width - imageSize.Width) / 2, inner.Top + 4, imageSize.Width, imageSize.Height);
					textBounds = new Rectangle(inner.Left, imageBounds.Bottom + 2, inner.Width, inner.Bottom - imageBounds.Bottom - 2);
				}
				else
				{
					imageBounds = new Rectangle(inner.Left + 2, inner.Top + (inner.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);
					textBounds = new Rectangle(imageBounds.Right + 4, inner.Top, inner.Right - imageBounds.Right - 4, inner.Height);
				}

				Image image = item.Image;
				if (image != null)
				{
					// Keep the aspect ratio inside the image box.
					float scale = Math.Min((float)imageBounds.Width / Math.Max(1, image.Width), (float)imageBounds.Height / Math.Max(1, image.Height));
					scale = Math.Min(scale, 1f);
					int w = (int)(image.Width * scale);
					int h = (int)(image.Height * scale);
					g.DrawImage(image, imageBounds.Left + (imageBounds.Width - w) / 2, imageBounds.Top + (imageBounds.Height - h) / 2, w, h);
				}

				string text = item.Text;
				if (viewType == ThumbnailViewType.Details && !string.IsNullOrEmpty(item.ItemTip))
					text = text + "  " + item.ItemTip.Replace("\r\n", "  ");
				TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix
					| (TextBelow ? TextFormatFlags.HorizontalCenter | TextFormatFlags.WordBreak : TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
				if (viewType == ThumbnailViewType.Tile)
					flags |= TextFormatFlags.WordBreak;
				TextRenderer.DrawText(g, text, Font, textBounds, selected && Focused ? SystemColors.HighlightText : ForeColor, flags);
			}
		}

		/// <summary>Selects the item under the mouse.</summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			ThumbnailListViewItem item = GetItemAt(e.Location);
			if (item != null || e.Button == MouseButtons.Left)
				SelectedItem = item;
		}

		/// <summary>Activates the item under the mouse.</summary>
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (e.Button == MouseButtons.Left && GetItemAt(e.Location) != null && ItemActivate != null)
				ItemActivate(this, EventArgs.Empty);
		}

		/// <summary>Shows the tip of the item under the mouse.</summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			ThumbnailListViewItem item = GetItemAt(e.Location);
			if (item != tipItem)
			{
				tipItem = item;
				toolTip.SetToolTip(this, item != null ? item.ItemTip : null);
			}
		}

		/// <summary>Scrolls with the mouse wheel.</summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (scrollBar.Visible)
				SetScroll(scrollBar.Value - e.Delta / 120 * scrollBar.SmallChange);
		}

		/// <summary>Arrow keys move the selection.</summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
			case Keys.Up:
			case Keys.Down:
			case Keys.Left:
			case Keys.Right:
				return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>Moves the selection with the arrow keys; Enter activates.</summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (items.Count == 0)
				return;
			int index = selectedItem == null ? -1 : items.IndexOf(selectedItem);
			int columns = Columns;
			switch (e.KeyCode)
			{
			case Keys.Left: index = Math.Max(0, index - 1); break;
			case Keys.Right: index = Math.Min(items.Count - 1, index + 1); break;
			case Keys.Up: index = Math.Max(0, index - columns); break;
			case Keys.Down: index = Math.Min(items.Count - 1, index < 0 ? 0 : index + columns); break;
			case Keys.Home: index = 0; break;
			case Keys.End: index = items.Count - 1; break;
			case Keys.Enter:
				if (selectedItem != null && ItemActivate != null)
					ItemActivate(this, EventArgs.Empty);
				return;
			default:
				return;
			}
			SelectedItem = items[Math.Max(0, index)];
			e.Handled = true;
		}

		/// <summary>Repaints the selection in focus colours.</summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		/// <summary>Repaints the selection in unfocused colours.</summary>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		/// <summary>Disposes the tooltip.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				toolTip.Dispose();
			base.Dispose(disposing);
		}
	}
}
