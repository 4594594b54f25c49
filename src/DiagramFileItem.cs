using System.Drawing;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Defines a diagram file item for placement within a thumbnail list view.
    /// </summary>
    public class DiagramFileItem : DiagramFileItemBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        static DiagramFileItem()
        {
            // Defaults are built once and shared by every item, indexed like the item's own slots.
            defaultImages = new Image[]{
                new Bitmap(typeof(DiagramFileItem), "Templates.Images.Diagram_Icon.png"),
                new Bitmap(typeof(DiagramFileItem), "Templates.Images.Diagram_Tile.png"),
                new Bitmap(typeof(DiagramFileItem), "Templates.Images.Diagram_List.png"), 
                new Bitmap(typeof(DiagramFileItem), "Templates.Images.Diagram_Thumbnail.png")};
            lock (defaultImages) { }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DiagramFileItem(string filename) : base(filename) { }

        /// <summary>
        /// Gets the default image for the given image index for the diagram file item.
        /// </summary>
        protected override Image GetDefaultImage(int index)
        {
            return defaultImages[index];
        }

        /// <summary>
        /// The default images for diagram file items.
        /// </summary>
        protected static Image[] defaultImages;
    }
}
