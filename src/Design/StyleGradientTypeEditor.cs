/*
 * Paints a preview swatch for GradientType values. PaintValue reads Color and EndColor from the
 * edited object by reflection and falls back to black and white when they are missing, empty or
 * transparent. It then builds a path or linear gradient brush for the chosen type, and that brush
 * fills the whole preview bounds.
 */
#region === using directives ===

using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Reflection;

#endregion

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Class StyleGradientTypeEditor.
	/// </summary>
	public class StyleGradientTypeEditor : UITypeEditor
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
			return true;
		}

		/// <summary>
		/// Paints the graphical representation of a particular value.
		/// </summary>
		public override void PaintValue(PaintValueEventArgs e)
		{
			if(!(e.Value is GradientType))
			{
				return;
			}

			// These defaults stay when there is no context, or when the edited object has no Color
			// or EndColor property.
			Color fillColor = Color.Black;
			Color fillEndColor = Color.White;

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

			// An empty or transparent color would show nothing in the swatch, so it is replaced.
			if(fillColor == Color.Empty || fillColor == Color.Transparent)
			{
				fillColor = Color.Black;
			}
			if(fillEndColor == Color.Empty || fillEndColor == Color.Transparent)
			{
				fillEndColor = Color.White;
			}

			// Equal ends would give a flat swatch, so the end color rotates the start color's
			// channels: red (255,0,0) becomes FromArgb(0,255,0), which is green and fully opaque.
			if(fillColor == fillEndColor)
			{
				fillEndColor = Color.FromArgb(fillColor.B, fillColor.R, fillColor.G);
			}


			// None paints nothing and leaves the preview box blank.
			if((GradientType)e.Value == GradientType.None)
			{
				return;
			}

			Brush previewBrush = null;
			// Rectangle is a struct, so resizing this copy for the centered types changes only the
			// span of the brush's gradient. The fill below still covers all of e.Bounds.
			Rectangle rectangle = e.Bounds;
			if((GradientType)e.Value == GradientType.Center)
			{
				// Center fades from the start color in the middle to the end color at the
				// rectangle's edge.
				GraphicsPath graphicsPath = new GraphicsPath();
				using(graphicsPath)
				{
					graphicsPath.AddRectangle(rectangle);
					previewBrush = new PathGradientBrush(graphicsPath);
					((PathGradientBrush)previewBrush).CenterColor = fillColor;
					Color[] colors = new Color[]{ fillEndColor };
					((PathGradientBrush)previewBrush).SurroundColors = colors;
				}
			}
			else
			{
				float angle = 0.0f;
				WrapMode wrapMode = WrapMode.Clamp;
				switch((GradientType)e.Value)
				{
					case GradientType.LeftRight:
						angle = 0.0f;
						break;
					case GradientType.TopBottom:
						angle = 90.0f;
						break;
					case GradientType.DiagonalLeft:
						// The angle follows the diagonal of the bounds: for 20 by 10 bounds,
						// atan(2) gives about 63.4 degrees.
						angle = (float)(Math.Atan((double)((double)rectangle.Width/(double)rectangle.Height)) * (180/Math.PI));
						break;
					case GradientType.DiagonalRight:
						// This mirrors DiagonalLeft: 20 by 10 bounds give 180 minus 63.4, about
						// 116.6 degrees.
						angle = 180.0f - (float)(Math.Atan((double)((double)rectangle.Width/(double)rectangle.Height)) * (180/Math.PI));
						break;
					case GradientType.HorizontalCenter:
						angle = 0;
						// With the width halved and the tiles flipped, the gradient runs from
						// start to end over the left half, then from end back to start over the
						// right half.
						wrapMode = WrapMode.TileFlipX;
						rectangle.Width /= 2;
						break;
					case GradientType.VerticalCenter:
						angle = 90;
						wrapMode = WrapMode.TileFlipX;
						// The height is halved so the brush's gradient spans half the bounds and
						// repeats under the wrap mode that is set.
						rectangle.Height /= 2;
						break;
					default:
						// Any gradient type not listed above throws.
						throw new NotSupportedException(string.Format("Support for GradientType.{0} not implemented", (GradientType)e.Value));
				}

				previewBrush = new LinearGradientBrush(rectangle, fillColor, fillEndColor, angle);
				if(wrapMode != WrapMode.Clamp)
				{
					((LinearGradientBrush)previewBrush).WrapMode = wrapMode;
				}
			}

			// The brush is disposed after the fill, whichever branch created it.
			using(previewBrush)
			{
				e.Graphics.FillRectangle(previewBrush, e.Bounds);
			}
		}

		#endregion

		#endregion
	}
}
