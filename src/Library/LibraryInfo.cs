/*
 * Holds a library's descriptive properties (author, company, title, description, keywords and
 * three images) in a property bag keyed by registered hash codes. The static constructor registers
 * each property and builds a table that maps hash codes made from a string type name to those made
 * from the current type. MapFixedSizeHashCode consults that table before deferring to the base.
 * Each image's PropertyChanged is forwarded as a renamed event, so the hooks must follow the
 * current image objects: setters unhook the old value and hook the new one, Deserialize hooks
 * after loading, and Dispose unhooks.
 */
using System;
using System.Media;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Windows.Forms;

using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Specifies informational properties for libraries including items such as
	/// title, description, images, and authorship information.
	/// </summary>
	[DefaultProperty("Author")]
	public class LibraryInfo : PropertyBag, ICloneable
	{
        #region Static Fields
        /// <summary>
        /// Keys returned by RegisterProperty; each accessor reads and writes the bag through one of
        /// these.
        /// </summary>
        private static readonly int AuthorPropertyHashCode;

        private static readonly int CompanyPropertyHashCode;

        private static readonly int DescriptionPropertyHashCode;

        private static readonly int IconImagePropertiesPropertyHashCode;

        private static readonly int KeywordsPropertyHashCode;

        private static readonly int ListImagePropertiesPropertyHashCode;

        /// <summary>
        /// Maps old hash codes to new hash codes.
        /// </summary>
        private static System.Collections.Hashtable propertyHashMapping;

        private static readonly int ThumbnailImagePropertiesPropertyHashCode;

        private static readonly int TitlePropertyHashCode;
        #endregion

        #region Construction

        [Description("Constructor.")]
        static LibraryInfo()
		{
            AuthorPropertyHashCode = RegisterProperty(typeof(LibraryInfo), "Author", typeof(string), false, true);
            CompanyPropertyHashCode = RegisterProperty(typeof(LibraryInfo), "Company", typeof(string), false, true);
            DescriptionPropertyHashCode = RegisterProperty(typeof(LibraryInfo), "Description", typeof(string), false, true);
            IconImagePropertiesPropertyHashCode = RegisterProperty(typeof(LibraryInfo), "IconImage", typeof(ThumbnailProperties), false, true);
            KeywordsPropertyHashCode = RegisterProperty(typeof(LibraryInfo), "Keywords", typeof(KeywordCollection), false, true);
            ListImagePropertiesPropertyHashCode = RegisterProperty(typeof(LibraryInfo), "ListImage", typeof(ThumbnailProperties), false, true);
            // The table is created here, before the mapping loop below fills it.
            LibraryInfo.propertyHashMapping = new System.Collections.Hashtable();
            ThumbnailImagePropertiesPropertyHashCode = RegisterProperty(typeof(LibraryInfo), "ThumbnailImage", typeof(ThumbnailProperties), false, true);
            TitlePropertyHashCode = RegisterProperty(typeof(LibraryInfo), "Title", typeof(string), false, false);
            // The list names all eight registered properties, so each one gets an entry in the
            // table.
            string[] names = new string[] {
                "Author",
                "Company",
                "Title",
                "Description",
                "Keywords",
                "ListImage",
                "IconImage",
                "ThumbnailImage",
            };
            lock (propertyHashMapping)
            {
                foreach (string name in names)
                {
                    // The key is the hash generated from the string type name, and the value is
                    // the hash generated from typeof(LibraryInfo); e.g. for Author, a value stored
                    // under the string-name hash resolves to the typed hash.
                    propertyHashMapping.Add(GeneratePropertyHashCode("Dundas.Diagramming.Library.LibraryInfo", name), GeneratePropertyHashCode(typeof(LibraryInfo), name));
                }
            }
		}

		public LibraryInfo() : base(true)
		{
			// Default sizes are 16 by 16 for the list image, 32 by 32 for the icon and 128 by 128
			// for the thumbnail.
			this[ListImagePropertiesPropertyHashCode] = new ThumbnailProperties(new Size(16, 16));
			this[IconImagePropertiesPropertyHashCode] = new ThumbnailProperties(new Size(32, 32));
			this[ThumbnailImagePropertiesPropertyHashCode] = new ThumbnailProperties(new Size(128, 128));

			this[KeywordsPropertyHashCode] = new KeywordCollection();

			// Hooking comes after the images are stored, because each hook reads the current
			// property and does nothing for null.
			HookImageEvents();
		}

		#endregion

		#region Finalization

		/// <summary>
		/// Unhooks only while not yet disposed, and base.Dispose runs even if unhooking throws.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if (this.Disposed == false)
				{
					UnhookImageEvents();
				}
			} 
			finally
			{
				base.Dispose ();
			}
		}

		#endregion

	    #region Public Properties
		/// <summary>
		/// Specifies the name of the person that authored the library.
		/// </summary>
		[Description("The name of the person that authored the library.")]
		public string Author
		{
			get { return this[AuthorPropertyHashCode] as string; }
			set { this[AuthorPropertyHashCode] = value; }
		}

		[Description("The name of the company that authored the library.")]
		public string Company
		{
			get { return this[CompanyPropertyHashCode] as string; }
			set { this[CompanyPropertyHashCode] = value; }
		}

		[Description("Describes the purpose and intent of the library.")]
		[Editor(typeof(MultilineTextEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string Description
		{
			get { return this[DescriptionPropertyHashCode] as string; }
			set { this[DescriptionPropertyHashCode] = value; }
		}

		[Description("Specifies the source for the library's icon.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public ThumbnailProperties IconImage
		{
			get { return this[IconImagePropertiesPropertyHashCode] as ThumbnailProperties; }
			set 
			{
				// Compares references, so assigning the same instance does nothing; otherwise the
				// old image is unhooked before storing and the new one hooked after, so events
				// come only from the current image.
				if (value != this[IconImagePropertiesPropertyHashCode])
				{
					UnhookIconImageEvents();
					this[IconImagePropertiesPropertyHashCode] = value;
					HookIconImageEvents();
				}
			}
		}

		[Description("A collection of keywords that describes the library's purpose and contents.")]
		[MergableProperty(false)]
		public KeywordCollection Keywords
		{
			get { return this[KeywordsPropertyHashCode] as KeywordCollection; }

			// Unlike the images, Keywords has no change hooks; replacing it only stores the new
			// collection.
			set { this[KeywordsPropertyHashCode] = value; }
		}

		[Description("Specifies the source for the library's list image.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public ThumbnailProperties ListImage
		{
			get { return this[ListImagePropertiesPropertyHashCode] as ThumbnailProperties; }
			
			set 
			{
				if (value != this[ListImagePropertiesPropertyHashCode])
				{
					UnhookListImageEvents();
					this[ListImagePropertiesPropertyHashCode] = value;
					HookListImageEvents();
				}
			}
		}

		[Description("Specifies the source for the library's thumbnail.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public ThumbnailProperties ThumbnailImage
		{
			get { return this[ThumbnailImagePropertiesPropertyHashCode] as ThumbnailProperties; }
			
			set 
			{
				if (value != this[ThumbnailImagePropertiesPropertyHashCode])
				{
					UnhookThumbnailImageEvents();
					this[ThumbnailImagePropertiesPropertyHashCode] = value;
						HookThumbnailImageEvents();
				}
			}
		}

		/// <summary>
		/// Registered with its last flag false, unlike the other seven, and hidden from property
		/// grids by Browsable(false).
		/// </summary>
		[Description("Title of the library.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Browsable(false)]
		public string Title
		{
			get { return this[TitlePropertyHashCode] as string; }
			
			set { this[TitlePropertyHashCode] = value; }
		}
        #endregion
        
        #region Other Methods

		/// <summary>
		/// Each hook and unhook reads the property's current value, so it must run while the
		/// intended image is stored; a null image is skipped.
		/// </summary>
		private void HookIconImageEvents()
		{
			if (this.IconImage != null)
				this.IconImage.PropertyChanged += new PropertyChangedEventHandler(IconImage_PropertyChanged);
		}

		private void HookImageEvents()
		{
			HookListImageEvents();
			HookIconImageEvents();
			HookThumbnailImageEvents();
		}

		private void HookListImageEvents()
		{
			if (this.ListImage != null)
				this.ListImage.PropertyChanged += new PropertyChangedEventHandler(ListImage_PropertyChanged);
		}

		private void HookThumbnailImageEvents()
		{
			if (this.ThumbnailImage != null)
				this.ThumbnailImage.PropertyChanged += new PropertyChangedEventHandler(ThumbnailImage_PropertyChanged);
		}

		/// <summary>
		/// Translates the child's names: AutoGenerate becomes IconAutoGenerate and Image becomes
		/// IconImage, and other changes are not forwarded; the list and thumbnail handlers follow
		/// the same pattern with their own prefixes.
		/// </summary>
		protected virtual void IconImage_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "AutoGenerate")
				RaisePropertyChangedEvent("IconAutoGenerate");
			else if (e.PropertyName == "Image")
				RaisePropertyChangedEvent("IconImage");
		}

		protected virtual void ListImage_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "AutoGenerate")
				RaisePropertyChangedEvent("ListAutoGenerate");
			else if (e.PropertyName == "Image")
				RaisePropertyChangedEvent("ListImage");
		}

		/// <summary>
		/// Attempts to map a hash code from an old value to a new value for fixed size property bags.
		/// </summary>
		[Description("Attempts to map a hash code from an old value to a new value for fixed size property bags.")]
		protected override int MapFixedSizeHashCode(int hashCode)
		{
            // A hash found in the table is returned mapped, and any other hash goes to the base
            // mapping.
            lock (LibraryInfo.propertyHashMapping)
            {
                if (LibraryInfo.propertyHashMapping.ContainsKey(hashCode))
                    return (int)LibraryInfo.propertyHashMapping[hashCode];
            }
            return base.MapFixedSizeHashCode(hashCode);
		}

		protected virtual void ThumbnailImage_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "AutoGenerate")
				RaisePropertyChangedEvent("ThumbnailAutoGenerate");
			else if (e.PropertyName == "Image")
				RaisePropertyChangedEvent("ThumbnailImage");
		}

		private void UnhookIconImageEvents()
		{
			if (this.IconImage != null)
				this.IconImage.PropertyChanged -= new PropertyChangedEventHandler(IconImage_PropertyChanged);
		}

		private void UnhookImageEvents()
		{
			UnhookListImageEvents();
			UnhookIconImageEvents();
			UnhookThumbnailImageEvents();
		}

		private void UnhookListImageEvents()
		{
			if (this.ListImage != null)
				this.ListImage.PropertyChanged -= new PropertyChangedEventHandler(ListImage_PropertyChanged);
		}

		private void UnhookThumbnailImageEvents()
		{
			if (this.ThumbnailImage != null)
				this.ThumbnailImage.PropertyChanged -= new PropertyChangedEventHandler(ThumbnailImage_PropertyChanged);
		}
        #endregion

        #region Serialization

        /// <summary>
        /// This constructor hooks no events; Deserialize does so once the properties are loaded.
        /// </summary>
        [Description("Constructor.")]
        protected LibraryInfo(StructuredDeserializationArchive archive) : base(archive)
		{
		}

		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			// Loading can replace the image objects, so the hooks are made after the base has
			// restored them.
			base.Deserialize(archive);

			//force image events to be connected
			HookImageEvents();
		}
        #endregion
    }
}
