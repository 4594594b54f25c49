/*
 * Paints a small preview for FillType values in a property grid. GetPaintValueSupported turns on
 * value painting, and PaintValue loads an embedded bitmap named after the enum value, turns its
 * magenta pixels transparent and draws it unscaled at the preview box.
 */
#region === using directives ===

using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;

#endregion

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// The StyleFillTypeEditor class.
	/// </summary>
	public class StyleFillTypeEditor : UITypeEditor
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
		/// <summary>
		/// Gets an image for the specified fill type.
		/// </summary>
		private Image GetFillTypeImage(FillType fillType)
		{
			// The bitmap is looked up as a resource scoped by the namespace of Style, so a value
			// named X must be embedded as Style.Design.Images.FillType_X.bmp.
			Bitmap returnImage = new Bitmap(typeof(Style), "Style.Design.Images.FillType_"+fillType.ToString()+".bmp");
			if(returnImage != null)
			{
				// Magenta pixels in the bitmap become transparent so the grid background shows
				// through them.
				returnImage.MakeTransparent(Color.Magenta);
			}
			return returnImage;
		}
		#endregion

		#region === protected ===

		#endregion

		#region === public ===

		/// <summary>
		/// Determines whether the editor should show a graphical value.
		/// </summary>
		public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
		{
			// Returning true for every context makes the grid reserve a preview box beside each
			// value and call PaintValue for it.
			return true;
		}
		
		/// <summary>
		/// Paints the graphical representation of a particular value.
		/// </summary>
		public override void PaintValue(PaintValueEventArgs e)
		{
			// Values of any other type leave the preview box unpainted.
			if(e.Value is FillType)
			{
				Image fillTypeImage = GetFillTypeImage((FillType)e.Value);
				// The image is drawn at its own size from the top-left corner of the bounds, not
				// stretched to fit them.
				e.Graphics.DrawImageUnscaled(fillTypeImage, e.Bounds);
			}
		}

		#endregion

		#endregion
	}
}
