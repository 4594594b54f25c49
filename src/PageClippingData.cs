using System;
using System.ComponentModel;
using IxdaLio.DrariRix;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
	{
		/// <summary>
		/// Page Clipping Data class.
		/// </summary>
		[Description("Page Clipping Data class.")]
		public class PageClippingData : ICloneable, IReferenceSerialization
			{
			/// <summary>
			/// The deserializing flag for deserialization.
			/// </summary>
			[Description("The deserializing flag for deserialization.")]
			private bool			deserializing
										= false;

			/// <summary>
			/// The unique object ID for this object.
			/// </summary>
			[Description("The unique object ID for this object.")]
			private Guid			objectId				= Guid.Empty;

			/// <summary>
			/// The page for this clipping.
			/// </summary>
			[Description("The page for this clipping.")]
			private Page			page					= null;

			/// <summary>
			/// Constructor.
			/// </summary>
			[Description("Constructor.")]
			public PageClippingData() : base()
			{
				// Every instance gets a new id, including the clones made by Clone.
				this.objectId = Guid.NewGuid();
			}

			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="page">The page to clip.</param>
			[Description("Constructor.")]
			public PageClippingData(Page page) : base()
			{
				this.objectId = Guid.NewGuid();
				// A clone is stored, so later edits to the source page do not change the clipping.
				// The page must not be null.
				this.page = page.Clone() as Page;
			}

			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="archive">The archive to deserialize from.</param>
			[Description("Constructor.")]
			public PageClippingData(StructuredDeserializationArchive archive) : base()
			{
				// Created empty to support our serialization pattern
			}

			/// <summary>
			/// Implements ICloneable.Clone to allow cloning of this object.
			/// </summary>
			/// <returns>A clone of the document.</returns>
			[Description("Implements ICloneable.Clone to allow cloning of this object.")]
			public object Clone()
			{
				// The clone receives its own new id and its own copy of the page rather than
				// sharing the page instance.
				PageClippingData clone = new PageClippingData();

				clone.page = this.page.Clone() as Page;
				return clone;
			}

			/// <summary>
			/// Deserializes the object using the given archive.
			/// </summary>
			/// <param name="archive">The archive to deserialize from.</param>
			[Description("Deserializes the object using the given archive.")]
			public void Deserialize(StructuredDeserializationArchive archive)
			{
				// Fields are read in the same order Serialize writes them: version, id, then page.
				archive.ReadVersion(1, 0, 0, 0);
				this.objectId = archive.ReadGuid();
				// If the stored object is not a Page, the page becomes null.
				this.page = archive.ReadObject() as Page;
			}

			/// <summary>
			/// Pastes the page clipping to the given document.
			/// </summary>
			/// <param name="document">The document to paste the clipping to.</param>
			/// <param name="index">The index to paste the clipping at.</param>
			[Description("Pastes the page clipping to the given document.")]
			public virtual Page Paste(Document document, ref int index)
			{
				// The stored page is cloned again on every paste, so one clipping can be pasted
				// repeatedly without two pages sharing an instance.
				Page clonedPage = this.Page.Clone() as Page;

				// The index advances past the inserted page, so a caller pasting several clippings
				// with the same variable gets them in order.
				document.Pages.Insert(index++, clonedPage);
				return clonedPage;
			}

			/// <summary>
			/// Serializes the object using the given archive.
			/// </summary>
			/// <param name="archive">The archive to serialize to.</param>
			[Description("Serializes the object using the given archive.")]
			public void Serialize(StructuredSerializationArchive archive)
			{
				// The write order must match Deserialize.
				archive.WriteVersion(1, 0, 0, 0);
				archive.Write(this.objectId);
				archive.WriteObject(this.page);
			}

			/// <summary>
			/// The deserializing flag for the object.
			/// </summary>
			[Browsable(false)]
			[Description("The deserializing flag for the object.")]
			public bool Deserializing
			{
				get
				{
					return this.deserializing;
				}
				set
				{
					this.deserializing
						= value;
				}
			}

			/// <summary>
			/// The unique object ID for the object.
			/// </summary>
			[Browsable(false)]
			[Description("The unique object ID for the object.")]
			public Guid ObjectId
			{
				get
				{
					return this.objectId;
				}
			}

			/// <summary>
			/// The Page for this page data.
			/// </summary>
			[Hookable(false)]
			[Description("The Page for this page data.")]
			public Page Page
			{
				get
				{
					return this.page;
				}
			}
		}
	}
