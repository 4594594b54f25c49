using System;
using System.Collections ;
using System.ComponentModel ;
using System.Drawing;
using System.Drawing.Design ;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Contains all information about the template.
	/// </summary>
	[DefaultPropertyAttribute("Author")]
	public class TemplateInfo : PropertyBag, ICloneable
	{
		#region Properties
		/// <summary>
		/// The name of the person that authored the template.
		/// </summary>
		[Description("The name of the person that authored the template.")]
		public string Author
		{
			get{return this[TemplateInfo.AuthorPropertyHashCode] as string ;}
			set{this[TemplateInfo.AuthorPropertyHashCode] = value ;}
		}

		/// <summary>
		/// The name of the company that authored the template.
		/// </summary>
		[Description("The name of the company that authored the template.")]
		public string Company
		{
			get{return this[TemplateInfo.CompanyPropertyHashCode] as string ;}
			set{this[TemplateInfo.CompanyPropertyHashCode] = value ;}
		}

		/// <summary>
		/// Describes the template purpose and intent.
		/// </summary>
		[
		Description("Describes the purpose and intent of the template."),
		Editor(typeof(IxdaLio.DrariRix.Design.MultilineTextEditor), typeof(UITypeEditor))
		]
		public string Description
		{
			get{return this[TemplateInfo.DescriptionPropertyHashCode] as string ;}
			set{this[TemplateInfo.DescriptionPropertyHashCode] = value ;}
		}

		/// <summary>
		/// Specifies the source to use for the icon.
		/// </summary>
		[Description("Specifies the source for the template's icon.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public ThumbnailProperties IconImage
		{
			get{return this[TemplateInfo.IconImagePropertiesPropertyHashCode] as ThumbnailProperties ;}
			set
			{
				// Assigning the same instance does nothing; a new value has handlers moved over so
				// an old image never raises events through this bag.
				if((object)value != this[TemplateInfo.IconImagePropertiesPropertyHashCode])
				{
					UnhookIconImageEvents() ;
					this[TemplateInfo.IconImagePropertiesPropertyHashCode] = value ;
					HookIconImageEvents() ;
				}
			}
		}

		/// <summary>
		/// A collection of keywords describing the content of the template.
		/// </summary>
		[
		MergableProperty(false),
		Description("A collection of keywords that describes the template's purpose and contents.")
		]
		public KeywordCollection Keywords
		{
			get{return this[TemplateInfo.KeywordsPropertyHashCode] as KeywordCollection ;}
			set{this[TemplateInfo.KeywordsPropertyHashCode] = value ;}
		}

		/// <summary>
		/// Specifies the source to use for the list image.
		/// </summary>
		[Description("Specifies the source for the template's list image.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public ThumbnailProperties ListImage
		{
			get{return this[TemplateInfo.ListImagePropertiesPropertyHashCode] as ThumbnailProperties ;}
			set
			{
				// Handlers come off the old list image before the new one is stored and hooked, so
				// each image has at most one handler.
				if((object)value != this[TemplateInfo.ListImagePropertiesPropertyHashCode])
				{
					UnhookListImageEvents() ;
					this[TemplateInfo.ListImagePropertiesPropertyHashCode] = value ;
					HookListImageEvents() ;
				}
			}
		}

		/// <summary>
		/// Specifies the source to use for the thumbnail.
		/// </summary>
		[Description("Specifies the source for the template's thumbnail.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public ThumbnailProperties ThumbnailImage
		{
			get{return this[TemplateInfo.ThumbnailImagePropertiesPropertyHashCode] as ThumbnailProperties ;}
			set
			{
				// Unhook, store, hook in this order; hooking before storing would attach the
				// handler to the old image.
				if((object)value != this[TemplateInfo.ThumbnailImagePropertiesPropertyHashCode])
				{
					UnhookThumbnailImageEvents() ;
					this[TemplateInfo.ThumbnailImagePropertiesPropertyHashCode] = value ;
					HookThumbnailImageEvents() ;
				}
			}
		}

		/// <summary>
		/// Title of the template.
		/// </summary>
		[Browsable(false)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Description("Title of the template.")]
		public string Title
		{
			get{return this[TemplateInfo.TitlePropertyHashCode] as string ;}
			set{this[TemplateInfo.TitlePropertyHashCode] = value ;}
		}
		#endregion

		#region Constructors/Destructors
		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		static TemplateInfo()
		{
			//this is static because we need to register the properties and to do this we need
			//to call a static RegisterProperty function.
			TemplateInfo.AuthorPropertyHashCode  = RegisterProperty(typeof(TemplateInfo), "Author",  typeof(string), false, true) ;
			TemplateInfo.CompanyPropertyHashCode = RegisterProperty(typeof(TemplateInfo), "Company", typeof(string), false, true) ;
			TemplateInfo.DescriptionPropertyHashCode = RegisterProperty(typeof(TemplateInfo), "Description", typeof(string), false, true) ;
			TemplateInfo.IconImagePropertiesPropertyHashCode  = RegisterProperty(typeof(TemplateInfo), "IconImage", typeof(ThumbnailProperties) , false, true) ;
			TemplateInfo.KeywordsPropertyHashCode  = RegisterProperty(typeof(TemplateInfo), "Keywords", typeof(KeywordCollection) , false, true) ;
			TemplateInfo.ListImagePropertiesPropertyHashCode  = RegisterProperty(typeof(TemplateInfo), "ListImage", typeof(ThumbnailProperties) , false, true) ;
			TemplateInfo.ThumbnailImagePropertiesPropertyHashCode  = RegisterProperty(typeof(TemplateInfo), "ThumbnailImage", typeof(ThumbnailProperties) , false, true) ;
			// Title is the only property registered with the last flag false; all the others pass
			// true.
			TemplateInfo.TitlePropertyHashCode = RegisterProperty(typeof(TemplateInfo), "Title", typeof(string), false, false) ;

			// The order of these names only decides the order of the mapping entries.
			string[] propertyNames =
				{"Author", 
				 "Company",
				 "Title",
				 "Description",
				 "Keywords",
				 "ListImage", 
				 "IconImage", 
				 "ThumbnailImage"};

			//lock in the mapper...
			lock(TemplateInfo.propertyHashMapping) 
			{
				foreach(string propertyName in propertyNames)
				{
					// Each entry maps a hash from the "Dundas.Diagramming.Library.TemplateInfo"
					// type name to the hash for the current type, so properties saved under that
					// name still load.
					TemplateInfo.propertyHashMapping.Add(
						PropertyBag.GeneratePropertyHashCode("Dundas.Diagramming.Library.TemplateInfo", propertyName), 
						PropertyBag.GeneratePropertyHashCode(typeof(TemplateInfo), propertyName));
				}
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public TemplateInfo() : base(true)
		{
			//set default images...
			this[TemplateInfo.ListImagePropertiesPropertyHashCode] = new ThumbnailProperties(new Size(16, 16));
			// Default images are 16, 32 and 128 pixels square and generated automatically until
			// the user sets a source.
			this.ListImage.AutoGenerate = true ;

			this[TemplateInfo.IconImagePropertiesPropertyHashCode] = new ThumbnailProperties(new Size(32, 32));
			this.IconImage.AutoGenerate = true ;

			this[TemplateInfo.ThumbnailImagePropertiesPropertyHashCode] = new ThumbnailProperties(new Size(128, 128));
			this.ThumbnailImage.AutoGenerate = true ;

			// A new bag always starts with an empty keyword collection; the archive constructor
			// sets none of these defaults.
			this[TemplateInfo.KeywordsPropertyHashCode] = new KeywordCollection() ;

			//hook up the image events...
			HookImageEvents() ;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected TemplateInfo(StructuredDeserializationArchive archive) : base(archive)
		{
		}
		#endregion

		#region Cloning and Serialization
		/// <summary>
		/// Deserializes the cutout info from an xml archive.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize (archive);

			// Image events are hooked only after the base has read the images; the archive
			// constructor does not hook them.
			HookImageEvents() ;
		}
		#endregion

		#region Dispose Methods
		/// <summary>
		/// Disposes of the instance.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				// Handlers are removed only once, and base.Dispose still runs if unhooking throws.
				if(!Disposed)
				{
					UnhookImageEvents() ;
				}
			}
			finally
			{
				base.Dispose ();
			}
		}
		#endregion

		#region Event Handling
		/// <summary>
		/// Handles when the list image property has changed.
		/// </summary>
		protected virtual void ListImage_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The image's property name gets a prefix, for example AutoGenerate becomes
			// "ListAutoGenerate", so listeners can tell the three images apart.
			RaisePropertyChangedEvent("List" + e.PropertyName) ;
		}

		/// <summary>
		/// Handles when the icon image property has changed.
		/// </summary>
		protected virtual void IconImage_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangedEvent("Icon" + e.PropertyName) ;
		}

		/// <summary>
		/// Handles when the thumbnail image property has changed.
		/// </summary>
		protected virtual void ThumbnailImage_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangedEvent("Thumbnail" + e.PropertyName) ;
		}

		/// <summary>
		/// Hooks all the image events.
		/// </summary>
		private void HookImageEvents()
		{
			HookListImageEvents() ;
			HookIconImageEvents() ;
			HookThumbnailImageEvents() ;
		}

		/// <summary>
		/// Unhooks all the image events.
		/// </summary>
		private void UnhookImageEvents()
		{
			UnhookListImageEvents() ;
			UnhookIconImageEvents() ;
			UnhookThumbnailImageEvents() ;
		}

		/// <summary>
		/// Unhooks the list image events.
		/// </summary>
		private void UnhookListImageEvents()
		{
			if(this.ListImage != null)
			{
				this.ListImage.PropertyChanged -= new PropertyChangedEventHandler(ListImage_PropertyChanged) ;
			}
		}
		
		/// <summary>
		/// Hooks up the list image events.
		/// </summary>
		private void HookListImageEvents()
		{
			if(this.ListImage != null)
			{
				this.ListImage.PropertyChanged += new PropertyChangedEventHandler(ListImage_PropertyChanged) ;
			}
		}
		
		/// <summary>
		/// Unhooks the icon image events.
		/// </summary>
		private void UnhookIconImageEvents()
		{
			if(this.IconImage != null)
			{
				this.IconImage.PropertyChanged -= new PropertyChangedEventHandler(IconImage_PropertyChanged) ;
			}
		}
		
		/// <summary>
		/// Hooks up the icon image events.
		/// </summary>
		private void HookIconImageEvents()
		{
			if(this.IconImage != null)
			{
				this.IconImage.PropertyChanged += new PropertyChangedEventHandler(IconImage_PropertyChanged) ;
			}
		}

		/// <summary>
		/// Unhooks the thumbnail image events.
		/// </summary>
		private void UnhookThumbnailImageEvents()
		{
			if(this.ThumbnailImage != null)
			{
				this.ThumbnailImage.PropertyChanged -= new PropertyChangedEventHandler(ThumbnailImage_PropertyChanged) ;
			}
		}
		
		/// <summary>
		/// Hooks up the thumbnail image events.
		/// </summary>
		private void HookThumbnailImageEvents()
		{
			if(this.ThumbnailImage != null)
			{
				this.ThumbnailImage.PropertyChanged += new PropertyChangedEventHandler(ThumbnailImage_PropertyChanged) ;
			}
		}
		#endregion

		#region Hash Code Mapping Functions
		/// <summary>
		/// Maps a fixed size hash code from one value to another value.
		/// </summary>
		[Description("Attempts to map a hash code from an old value to a new value for fixed size property bags.")]
		protected override int MapFixedSizeHashCode(int hashCode)
		{
			//do we have an entry for the property in our hash code mapping ?
			lock(TemplateInfo.propertyHashMapping) 
			{ 
				// A mapped hash wins; hashes with no entry go to the base mapping.
				if(TemplateInfo.propertyHashMapping.ContainsKey(hashCode))
				{
					//we have a mapping, return it...
					return (int)TemplateInfo.propertyHashMapping[hashCode] ;
				}
			}

			//call the base to handle the default case...
			return base.MapFixedSizeHashCode(hashCode);
		}
		#endregion

		#region Members
		/// <summary>
		/// Contains the hash code for the author property.
		/// </summary>
		private static readonly int AuthorPropertyHashCode = 0 ;
		
		/// <summary>
		/// Contains the hash code for the company property.
		/// </summary>
		private static readonly int CompanyPropertyHashCode = 0 ;
		
		/// <summary>
		/// Contains the hash code for the description property.
		/// </summary>
		private static readonly int DescriptionPropertyHashCode = 0 ;
		
		/// <summary>
		/// Contains the hash code for the icon image property.
		/// </summary>
		private static readonly int IconImagePropertiesPropertyHashCode = 0 ;
		
		/// <summary>
		/// Contains the hash code for the keywords property.
		/// </summary>
		private static readonly int KeywordsPropertyHashCode = 0 ;
	
		/// <summary>
		/// Contains the hash code for the list image property.
		/// </summary>
		private static readonly int ListImagePropertiesPropertyHashCode = 0 ;
	
		/// <summary>
		/// Contains the hash code for the thumbnail image property.
		/// </summary>
		private static readonly int ThumbnailImagePropertiesPropertyHashCode = 0 ;
		
		/// <summary>
		/// Contains the hash code for the title property.
		/// </summary>
		private static readonly int TitlePropertyHashCode = 0 ;

		/// <summary>
		/// Contains a mapping from old property hash codes to new property hash codes.
		/// </summary>
		private static Hashtable propertyHashMapping = new Hashtable();
		#endregion
	}

}
