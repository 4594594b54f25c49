using System;
using IxdaLio.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Collections;
using System.ComponentModel;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// <see cref="DocumentInfo"/> contains identification details about a <see cref="Document"/> object.
	/// </summary>
	[DefaultProperty("Author")]
	public class DocumentInfo : PropertyBag, ICloneable
	{
		#region Public Section

		#region DocumentInfo Properties

		//Properties

		[Description("The name of the person that authored the document.")]
		[Recordable(true)]
		public string Author
		{
			get
			{
				return this[AuthorPropertyHashCode] as string;
			}
			set
			{
				this[AuthorPropertyHashCode] = value;
			}
		}

		[Description("The name of the company that authored the document.")]
		[Recordable(true)]
		public string Company
		{
			get
			{
				return this[CompanyPropertyHashCode] as string;
			}
			set
			{
				this[CompanyPropertyHashCode] = value;
			}
		}

		[Description("Describes the purpose and intent of the document.")]
		[Recordable(true)]
		[Editor(typeof(IxdaLio.DrariRix.Design.MultilineTextEditor), typeof(UITypeEditor))]
		public string Description
		{
			get
			{
				return this[DescriptionPropertyHashCode] as string;
			}
			set
			{
				this[DescriptionPropertyHashCode] = value;
			}
		}

		[Description("A collection of keywords that describes the document's purpose and contents.")]
		[Hookable(true)]
		[Recordable(true)]
		[MergableProperty(false)]
		public KeywordCollection Keywords
		{
			get
			{
				return this[KeywordsPropertyHashCode] as KeywordCollection;
			}
			set
			{
				this[KeywordsPropertyHashCode] = value;
			}
		}

		[Description("Specifies the source for the document's thumbnail.")]
		[Recordable(true)]
		[Hookable(true)]
		public ThumbnailProperties ThumbnailImage
		{
			get
			{
				return this[ThumbnailPropertiesPropertyHashCode] as ThumbnailProperties;
			}
			set
			{
				this[ThumbnailPropertiesPropertyHashCode] = value;
			}
		}

		[Description("Title of the document.")]
		[Recordable(true)]
		public string Title
		{
			get
			{
				return this[TitlePropertyHashCode] as string;
			}
			set
			{
				this[TitlePropertyHashCode] = value;
			}
		}

		#endregion

		#region DocumentInfo Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentInfo"/> class.
		/// </summary>
		public DocumentInfo() : base(true)
		{
			// A new document starts with a 192 by 136 thumbnail setting, and the AutoGenerate flag
			// set just below depends on this object already being in the bag.
			this[ThumbnailPropertiesPropertyHashCode] = new ThumbnailProperties(new Size(192, 136));
			
			// by default, we want to auto generate thumbnail
			ThumbnailImage.AutoGenerate = true;

			// Each new instance gets its own empty keyword list, so Keywords is never null unless
			// it is later set to null.
			this[KeywordsPropertyHashCode] = new KeywordCollection();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentInfo"/> class from a
		/// <see cref="StructuredDeserializationArchive"/>.
		/// </summary>
		[Description("Constructor.")]
		protected DocumentInfo(StructuredDeserializationArchive archive) : base(archive)
		{
		}

		/// <summary>
		/// Attempts to map a hash code from an old value to a new value for fixed size property bags. This function maybe called
		/// when a document is loaded from storage and some property is missing, allowing the class to handle missing properties and providing
		/// forward and/or backward compatibility.
		/// </summary>
		[Description("Attempts to map a hash code from an old value to a new value for fixed size property bags.")]
		protected override int MapFixedSizeHashCode(int hashCode)
		{
			// The mapping table is static and shared by all instances, so it is read under the
			// same lock that guards its filling.
			lock(propertyHashMapping)
			{
				// A hash code that is found here came from a file saved under the old type name.
				// Any other code falls through to the base mapping.
				if(propertyHashMapping.ContainsKey(hashCode))
					return (int)propertyHashMapping[hashCode];
			}

			return base.MapFixedSizeHashCode(hashCode);
		}

		#endregion

		#endregion
		#region Private Section

		//Properties
		static readonly int AuthorPropertyHashCode;
		static readonly int CompanyPropertyHashCode;
		static readonly int DescriptionPropertyHashCode;
		static readonly int KeywordsPropertyHashCode;
		static readonly int ThumbnailPropertiesPropertyHashCode;
		static readonly int TitlePropertyHashCode;

		/// <summary>
		/// This maps property hash codes made from the old type name to those made from the current
		/// type. It is filled once, in the static constructor.
		/// </summary>
		static Hashtable propertyHashMapping = new Hashtable();

		[Description("Constructor.")]
		static DocumentInfo()
		{
			//Properties
			AuthorPropertyHashCode = RegisterProperty(typeof(DocumentInfo), "Author", typeof(string), false, true);
			// Each property is registered once per type, and the hash code it returns is the key
			// used by the matching getter and setter.
			CompanyPropertyHashCode = RegisterProperty(typeof(DocumentInfo), "Company", typeof(string), false, true);
			DescriptionPropertyHashCode = RegisterProperty(typeof(DocumentInfo), "Description", typeof(string), false, true);
			KeywordsPropertyHashCode = RegisterProperty(typeof(DocumentInfo), "Keywords", typeof(KeywordCollection), false, true);
			ThumbnailPropertiesPropertyHashCode = RegisterProperty(typeof(DocumentInfo), "ThumbnailImage", typeof(ThumbnailProperties), false, true);
			TitlePropertyHashCode = RegisterProperty(typeof(DocumentInfo), "Title", typeof(string), false, true);


			// we want to establish mapping between old hash codes and the new hash codes.
			// for backward compatibility as we type forwarded DocumentInfo class.

			// When we changing property behaviour, due to some new hierarchy or collection
			// class, we should unclude the cases to map change of collection type in
			// mapping table.
			string[] pn = new string[] {"Author", "Company", "Title", "Description", "Keywords", "ThumbnailImage" };
			// The names listed here must match the registered property names exactly. If they
			// differ, old saved files lose that property on load.
			lock (propertyHashMapping)
			{
				foreach (string n in pn)
				{
					// Hashtable.Add throws on a duplicate key, so each name may appear only once
					// in the list.
					propertyHashMapping.Add(GeneratePropertyHashCode("IxdaLio.DocumentInfo", n), GeneratePropertyHashCode(typeof(DocumentInfo), n));
				}
			}

		}
		#endregion
	}
}
