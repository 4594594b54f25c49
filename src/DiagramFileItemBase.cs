using System;
using System.Drawing;
using System.IO;
using System.Collections.Specialized;
using System.ComponentModel;
using IxdaLio.ToolboxCore;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Defines a diagram file item for placement within a thumbnail list view.
	/// </summary>
	public abstract class DiagramFileItemBase : ThumbnailListViewItem
	{
        /// <summary>
        /// Constructor.
        /// </summary>
        protected DiagramFileItemBase(string filename) : base()
		{
            this.filename = filename;
            // Slots 0 to 2 stay null, so those views always fall back to the default images; only
            // slot 3 can come from the file.
            this.fileImages = new Image[4];
            this.fileImages[0] = null;
            this.fileImages[1] = null;
            this.fileImages[2] = null;
            // Without properties the description and info text stay null.
            StringDictionary dictionary = Document.LoadDocumentProperties(filename);
            if (dictionary != null)
            {
                if (dictionary.ContainsKey("Thumbnail"))
                {
                    // The thumbnail is stored as Base64 text in the document properties.
                    using (MemoryStream imageStream = new MemoryStream(Convert.FromBase64String(dictionary["Thumbnail"])))
                    {
                        using (Bitmap loadedImage = new Bitmap(imageStream))
                            this.fileImages[3] = new Bitmap(loadedImage);
                    }
                }
                else
                    this.fileImages[3] = null;

                // Build some tooltip text dynamically
                this.description = this.filename;
                if (dictionary.ContainsKey("Title"))
                {
                    if (this.description.Length != 0)
                        this.description += "\r\n";
                    this.description += dictionary["Title"];
                }
                if (dictionary.ContainsKey("Description"))
                {
                        // The description goes to the info text, not the tooltip.
                        this.infoText = dictionary["Description"];
                    
                }
                if (dictionary.ContainsKey("Author"))
                {
                    if (this.description.Length != 0)
                        this.description += "\r\n";
                    this.description += dictionary["Author"];
                }
                if (dictionary.ContainsKey("Company"))
                {
                    if (this.description.Length != 0)
                        this.description += "\r\n";
                    this.description += dictionary["Company"];
                }
            }
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Only the item's own images are disposed; the defaults come from GetDefaultImage
                // and are not held here.
                if (disposing)
                {
                    if (this.fileImages != null)
                    {
                        for (int i = 0; i < this.fileImages.Length; i++)
                        {
                            Image image = this.fileImages[i];
                            
                            if (image != null)
                                image.Dispose();
                        }
                        this.fileImages = null;
                    }
                }
            }
            finally
            {
                base.Dispose (disposing);
            }
        }

        /// <summary>
        /// The filename for the diagram file.
        /// </summary>
        public string Filename { get { return this.filename; } }
        
        /// <summary>
        /// Gets the default image for the given image index for the diagram file item.
        /// </summary>
        protected abstract Image GetDefaultImage(int index);

        /// <summary>
        /// the text for the new back stage tb info bit on the right
        /// </summary>
        string infoText;


        /// <summary>
        /// The description used for the tooltip.
        /// </summary>
        private string description;

        /// <summary>
        /// The images from the file.
        /// </summary>
        private Image[] fileImages;

        /// <summary>
        /// The filename of the diagram file.
        /// </summary>
        private string filename;

        /// <summary>
        /// The image for the diagram file item.
        /// </summary>
        public override Image Image
        {
            get
            {
                // Each view type maps to one slot; a null slot falls back to the default for the
                // same index, and unknown views give null.
                switch (this.Owner.ViewType)
                {
                    case ThumbnailViewType.LargeIcon:
                    case ThumbnailViewType.SmallIcon:
                        return (this.fileImages[0] == null) ? this.GetDefaultImage(0) : this.fileImages[0];
                    case ThumbnailViewType.Tile:
                        return (this.fileImages[1] == null) ? this.GetDefaultImage(1) : this.fileImages[1];
                    case ThumbnailViewType.List:
                    case ThumbnailViewType.Details:
                        return (this.fileImages[2] == null) ? this.GetDefaultImage(2) : this.fileImages[2];
                    case ThumbnailViewType.Thumbnail:
                    case ThumbnailViewType.ThumbnailReadOnly:
                        return (this.fileImages[3] == null) ? this.GetDefaultImage(3) : this.fileImages[3];
                }
                return null;
            }
        }
        
        /// <summary>
        /// The tooltip text for the diagram file item.
        /// </summary>
        public override string ItemTip { get { return this.description; } }

        /// <summary>
        /// The info Text.
        /// </summary>
        public string InfoText { get { return this.infoText; } }

        /// <summary>
        /// The text for the diagram file item.
        /// </summary>
        public override string Text { get { return Path.GetFileNameWithoutExtension(this.filename); } }
	}
}
