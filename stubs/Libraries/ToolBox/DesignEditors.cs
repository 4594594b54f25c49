// A small working replacement of the maker's IxdaLio.ToolBox library, written from its callers.
namespace IxdaLio.ToolBox.Design
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Reflection;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	/// <summary>
	/// An object that can give a preview image of itself for design tools.
	/// </summary>
	public interface IPreviewImageProvider
	{
		/// <summary>The preview image.</summary>
		Image PreviewImage { get; }
	}

	/// <summary>
	/// Drop-down editor for an opacity value from 0.0 (transparent) to 1.0 (opaque), edited as a percentage on a track bar.
	/// </summary>
	public class OpacityEditor : UITypeEditor
	{
		/// <summary>The editor shows a drop-down.</summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>Shows the track bar and returns the chosen opacity, in the type of the edited value.</summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (service == null)
				return value;

			double current = value == null ? 1.0 : Convert.ToDouble(value);
			current = Math.Max(0.0, Math.Min(1.0, current));

			Panel panel = new Panel();
			panel.Size = new Size(200, 48);
			TrackBar trackBar = new TrackBar();
			trackBar.Minimum = 0;
			trackBar.Maximum = 100;
			trackBar.TickFrequency = 10;
			trackBar.SmallChange = 1;
			trackBar.LargeChange = 10;
			trackBar.Value = (int)Math.Round(current * 100.0);
			trackBar.Dock = DockStyle.Top;
			Label label = new Label();
			label.Dock = DockStyle.Bottom;
			label.TextAlign = ContentAlignment.MiddleCenter;
			label.Text = trackBar.Value + " %";
			trackBar.ValueChanged += delegate { label.Text = trackBar.Value + " %"; };
			panel.Controls.Add(trackBar);
			panel.Controls.Add(label);
			try
			{
				service.DropDownControl(panel);
				double result = trackBar.Value / 100.0;
				Type type = value != null ? value.GetType() : (context != null && context.PropertyDescriptor != null ? context.PropertyDescriptor.PropertyType : typeof(float));
				return Convert.ChangeType(result, type);
			}
			finally
			{
				panel.Dispose();
			}
		}

		/// <summary>The editor paints a swatch of the value.</summary>
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>Paints a black swatch with the value's opacity over a checker board.</summary>
		public override void PaintValue(PaintValueEventArgs e)
		{
			double opacity = e.Value == null ? 1.0 : Math.Max(0.0, Math.Min(1.0, Convert.ToDouble(e.Value)));
			Rectangle r = e.Bounds;
			int half = Math.Max(1, r.Height / 2);
			for (int x = r.Left; x < r.Right; x += half)
				for (int y = r.Top; y < r.Bottom; y += half)
					if ((((x - r.Left) / half) + ((y - r.Top) / half)) % 2 == 0)
						e.Graphics.FillRectangle(Brushes.LightGray, x, y, Math.Min(half, r.Right - x), Math.Min(half, r.Bottom - y));
			using (Brush brush = new SolidBrush(Color.FromArgb((int)Math.Round(opacity * 255), Color.Black)))
				e.Graphics.FillRectangle(brush, r);
		}
	}

	/// <summary>
	/// Colour editor: the standard colour drop-down, or the full system colour dialog when Shift is
	/// held (the edited value is kept when the dialog is cancelled).
	/// </summary>
	public class ExtendedColorEditor : ColorEditor
	{
		/// <summary>Edits the colour; holding Shift opens the system colour dialog instead of the drop-down.</summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
			{
				using (ColorDialog dialog = new ColorDialog())
				{
					dialog.FullOpen = true;
					dialog.AnyColor = true;
					if (value is Color)
						dialog.Color = (Color)value;
					if (dialog.ShowDialog() == DialogResult.OK)
						return dialog.Color;
				}
				return value;
			}
			return base.EditValue(context, provider, value);
		}
	}

	/// <summary>
	/// Image editor that fits the chosen image to the size the edited object asks for
	/// (an <c>ImageSize</c> property of type <see cref="Size"/> on the instance), keeping the aspect ratio.
	/// </summary>
	public class ExtendedImageEditor : ImageEditor
	{
		/// <summary>Lets the user pick an image file and fits it to the wanted size.</summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			object result = base.EditValue(context, provider, value);
			Image image = result as Image;
			if (image == null || result == value || context == null || context.Instance == null)
				return result;

			PropertyInfo sizeProperty = context.Instance.GetType().GetProperty("ImageSize", typeof(Size));
			if (sizeProperty == null || !sizeProperty.CanRead)
				return result;
			Size wanted = (Size)sizeProperty.GetValue(context.Instance, null);
			if (wanted.Width <= 0 || wanted.Height <= 0 || image.Size == wanted)
				return result;

			Bitmap fitted = new Bitmap(wanted.Width, wanted.Height);
			using (Graphics g = Graphics.FromImage(fitted))
			{
				g.Clear(Color.Transparent);
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				float scale = Math.Min((float)wanted.Width / image.Width, (float)wanted.Height / image.Height);
				int w = Math.Max(1, (int)(image.Width * scale));
				int h = Math.Max(1, (int)(image.Height * scale));
				g.DrawImage(image, (wanted.Width - w) / 2, (wanted.Height - h) / 2, w, h);
			}
			image.Dispose();
			return fitted;
		}
	}
}
