/*
 * Paints a preview swatch for HatchType values. The pattern uses the edited object's Color as
 * foreground and EndColor as background, both read by reflection. Black and white take their place
 * when they are missing, empty or transparent, and None draws nothing.
 */
#region === using directives ===

using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel;

using System.Reflection;

#endregion

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Class StyleHatchTypeEditor.
	/// </summary>
	public class StyleHatchTypeEditor : UITypeEditor
	{
		#region === types and constants declarations ===
	
		#endregion


		#region === static variable declarations ===

		#endregion


		#region === instance variable declarations ===

		#region === private ===

		#endregion

		#region === protected ===

		#endregion

		#region === public ===

		#endregion

		#endregion


		#region === static constructor declarations ===

		#endregion


		#region === constructor and destructor declarations ===
		#endregion


		#region === finalizer declarations ===

		#endregion


		#region === delegate and event declarations ===

		#endregion


		#region === static method declarations ===

		#endregion


		#region === instance method declarations ===

		#region === private or internal ===

		#endregion

		#region === protected ===

		#endregion

		#region === public ===

		/// <summary>
		/// Determines whether the editor should show a graphical value.
		/// </summary>
		public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
		{
			// Always true, so the property grid shows a swatch beside each value.
			return true;
		}

		/// <summary>
		/// Paints the graphical representation of a particular value.
		/// </summary>
		public override void PaintValue(PaintValueEventArgs e)
		{
			if(e.Value is HatchType)
			{
				Color fillColor = Color.Black;
				Color fillEndColor = Color.White;

				// Without a context or an instance, the black-on-white defaults stay.
				if(e.Context != null && e.Context.Instance != null)
				{
					PropertyInfo pi = e.Context.Instance.GetType().GetProperty("Color");
					if(pi != null)
					{
						fillColor = (Color)pi.GetValue(e.Context.Instance, null);
					}
					pi = e.Context.Instance.GetType().GetProperty("EndColor");
					if(pi != null)
					{
						fillEndColor = (Color)pi.GetValue(e.Context.Instance, null);
					}
				}

				// An empty or transparent color would make the pattern invisible, so it is
				// replaced.
				if(fillColor == Color.Empty || fillColor == Color.Transparent)
				{
					fillColor = Color.Black;
				}
				if(fillEndColor == Color.Empty || fillEndColor == Color.Transparent)
				{
					fillEndColor = Color.White;
				}

				// Equal colors would hide the pattern, so the background rotates the foreground's
				// channels: blue (0,0,255) becomes FromArgb(255,0,0), which is red.
				if(fillColor == fillEndColor)
				{
					fillEndColor = Color.FromArgb(fillColor.B, fillColor.R, fillColor.G);
				}

				if((HatchType)e.Value != HatchType.None)
				{
					// The HatchType value is cast straight to HatchStyle, so its numeric value
					// chooses the pattern that is drawn.
					Brush previewBrush = new HatchBrush((HatchStyle)e.Value,fillColor, fillEndColor);
					using(previewBrush)
					{
						e.Graphics.FillRectangle(previewBrush, e.Bounds);
					}
				}
			}
		}

		#endregion

		#endregion
	}
}
