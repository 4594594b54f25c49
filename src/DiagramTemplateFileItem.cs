/*
 * Gives diagram template file items four embedded default images, loaded once into a static array
 * shared by all instances and returned by index when a default image is requested.
 */
using System.ComponentModel;
using System.Drawing;

namespace IxdaLio.DrariRix
{
	[Description("Diagram Template File Item class.")]
	public class DiagramTemplateFileItem : DiagramFileItemBase
	{
		[Description("The default images for diagram template file items.")]
		protected static Image[] defaultImages;

		[Description("Constructor.")]
		static DiagramTemplateFileItem()
		{
			// Load the default diagram template file item images.
			lock (typeof(DiagramTemplateFileItem))
			{
				// Array order sets the index: 0 icon, 1 tile, 2 list, 3 thumbnail; each resource
				// name is resolved within DiagramFileItem's namespace.
				defaultImages = new Image[]
				{
					new Bitmap(typeof(DiagramFileItem),
						"Templates.Images.DiagramTemplate_Icon.png"),
					new Bitmap(typeof(DiagramFileItem),
						"Templates.Images.DiagramTemplate_Tile.png"),
					new Bitmap(typeof(DiagramFileItem),
						"Templates.Images.DiagramTemplate_List.png"),
					new Bitmap(typeof(DiagramFileItem),
						"Templates.Images.DiagramTemplate_Thumbnail.png")
				};
			}
		}

		[Description("Constructor.")]
		public DiagramTemplateFileItem(string filename)
			: base(filename)
		{
		}

		[Description("Gets the default image for the given image index for the " +
			"diagram file item.")]
		protected override Image GetDefaultImage(int index)
		{
			// An index outside 0 to 3 throws IndexOutOfRangeException.
			return defaultImages[index];
		}
	}
}
