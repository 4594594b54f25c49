// A small working replacement of the maker's IxdaLio.ToolboxCore library, written from its callers.
namespace IxdaLio.ToolboxCore
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// An owner-drawn menu item that shows an image in front of its text.
	/// </summary>
	public class CoolMenuItem : MenuItem
	{
		private const int ImageColumnWidth = 22;
		private const int SeparatorHeight = 7;
		private Image imageMenuItem;

		/// <summary>Creates a menu item with the given text and click handler.</summary>
		public CoolMenuItem(string text, EventHandler onClick)
			: base(text, onClick)
		{
			this.OwnerDraw = true;
		}

		/// <summary>The image drawn in front of the text (may be null).</summary>
		public Image ImageMenuItem
		{
			get { return imageMenuItem; }
			set { imageMenuItem = value; }
		}

		/// <summary>Measures the item: image column, text and shortcut.</summary>
		protected override void OnMeasureItem(MeasureItemEventArgs e)
		{
			base.OnMeasureItem(e);
			if (this.Text == "-")
			{
				e.ItemHeight = SeparatorHeight;
				e.ItemWidth = ImageColumnWidth;
				return;
			}
			Font font = SystemInformation.MenuFont;
			Size textSize = TextRenderer.MeasureText(e.Graphics, this.Text.Replace("&", string.Empty), font);
			e.ItemHeight = Math.Max(SystemInformation.MenuHeight, Math.Max(textSize.Height + 4, imageMenuItem != null ? imageMenuItem.Height + 4 : 0));
			e.ItemWidth = ImageColumnWidth + textSize.Width + 16;
		}

		/// <summary>Draws the item.</summary>
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			base.OnDrawItem(e);
			Graphics g = e.Graphics;
			Rectangle bounds = e.Bounds;
			bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
			bool enabled = this.Enabled;

			using (Brush back = new SolidBrush(selected && enabled ? SystemColors.Highlight : SystemColors.Menu))
				g.FillRectangle(back, bounds);

			if (this.Text == "-")
			{
				int y = bounds.Top + bounds.Height / 2;
				g.DrawLine(SystemPens.ControlDark, bounds.Left + ImageColumnWidth, y, bounds.Right - 2, y);
				return;
			}

			if (imageMenuItem != null)
			{
				int x = bounds.Left + (ImageColumnWidth - imageMenuItem.Width) / 2;
				int y = bounds.Top + (bounds.Height - imageMenuItem.Height) / 2;
				if (enabled)
					g.DrawImage(imageMenuItem, x, y, imageMenuItem.Width, imageMenuItem.Height);
				else
					ControlPaint.DrawImageDisabled(g, imageMenuItem, x, y, SystemColors.Menu);
			}
			else if (this.Checked)
			{
				ControlPaint.DrawMenuGlyph(g, new Rectangle(bounds.Left + 3, bounds.Top + (bounds.Height - 16) / 2, 16, 16), MenuGlyph.Checkmark);
			}

			Color textColor = !enabled ? SystemColors.GrayText : (selected ? SystemColors.HighlightText : SystemColors.MenuText);
			Rectangle textBounds = new Rectangle(bounds.Left + ImageColumnWidth, bounds.Top, bounds.Width - ImageColumnWidth, bounds.Height);
			TextRenderer.DrawText(g, this.Text, SystemInformation.MenuFont, textBounds, textColor,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
		}
	}

	/// <summary>
	/// Helpers for classic menus.
	/// </summary>
	public sealed class MenuHelper
	{
		private MenuHelper()
		{
		}

		/// <summary>
		/// Tidies the separators of a menu: removes leading and trailing separators and collapses runs
		/// of separators into one, on every level.
		/// </summary>
		public static void CleanMenu(Menu menu)
		{
			if (menu == null)
				return;

			bool previousWasSeparator = true;
			for (int i = 0; i < menu.MenuItems.Count; i++)
			{
				MenuItem item = menu.MenuItems[i];
				bool isSeparator = item.Text == "-";
				if (isSeparator && previousWasSeparator)
				{
					menu.MenuItems.RemoveAt(i);
					i--;
					continue;
				}
				if (!isSeparator && item.MenuItems.Count > 0)
					CleanMenu(item);
				previousWasSeparator = isSeparator;
			}
			while (menu.MenuItems.Count > 0 && menu.MenuItems[menu.MenuItems.Count - 1].Text == "-")
				menu.MenuItems.RemoveAt(menu.MenuItems.Count - 1);
		}
	}
}
