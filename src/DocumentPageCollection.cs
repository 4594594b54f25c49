using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Represents a collection of Page objects.
	/// </summary>
	[IxdaLio.DrariRix.Design.PropertyGridFriendlyTypeName("(Collection)")]
	public sealed class DocumentPageCollection : BaseObjectCollection, ITraversableHierarchicalObject, ICloneable, IList
	{
		#region Public Section

		#region DocumentPageCollection Properties

		/// <summary>
		/// Gets the friendly type name of this class.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("Pages")]
		public override string FriendlyTypeName
		{
			get
			{
				return "Pages";
			}
		}

		/// <summary>
		/// Gets or sets the page at the specified index.
		/// </summary>
		public Page this[int index]
		{
			get
			{
				return List[index] as Page;
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Gets the page with the specified name from the collection.
		/// </summary>
		public Page this[string name]
		{
			get
			{
				return base[name] as Page;
			}
		}

		#region ITraversableHierarchicalObject Members

		/// <summary>
		/// Gets <see cref="Document"/> owning this object.
		/// </summary>
		[Browsable(false)]
		[Hookable(false)]
		[Recordable(false)]
		public Document Owner
		{
			get
			{
				return document;
			}
			set
			{
				if(document != value)
				{
					RaisePropertyChangingEvent("Owner");
					RaiseHierarchyChangingEvent();
					// The name has to be unique within the new document, so it is regenerated
					// before the owner changes.
					if(value != null && !value.IsUniqueChildObjectName(this, Name))
						Name = ObjectNameGenerator.CreateUniqueObjectName(this, value);

					// The owner is set before the pages are updated, so each page receives the new
					// document.
					document = value;
					
					//
					// Set the new owner document for children.
					foreach(Page page in this)
					{
						page.Document = document;
					}

					RaiseHierarchyChangedEvent();
					RaisePropertyChangedEvent("Owner");
				}
			}
		}

		/// <summary>
		/// Gets the object that owns this object.
		/// </summary>
		[Browsable(false)]
		[Hookable(false)]
		public override BaseObject Parent
		{
			get
			{
				return Owner;
			}
		}

		#endregion

		#endregion

		#region DocumentPageCollection Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentPageCollection"/> class.
		/// </summary>
		public DocumentPageCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentPageCollection"/> class.
		/// </summary>
		public DocumentPageCollection(Document document)
		{
			// The name is generated against the given document before the field is set, so it is
			// unique among that document's objects.
			this.Name = ObjectNameGenerator.CreateUniqueObjectName(this, document);
			this.document = document;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentPageCollection"/> class from a
		/// <see cref="StructuredDeserializationArchive"/>.
		/// </summary>
		[Description("Constructor.")]
		private DocumentPageCollection(StructuredDeserializationArchive archive) : base(archive)
		{
		}

		/// <summary>
		/// Adds a page to the collection.
		/// </summary>
		public int Add(Page page)
		{
			return List.Add(page);
		}

		/// <summary>
		/// Determines whether a page is in the collection.
		/// </summary>
		public bool Contains(Page page)
		{
			return List.Contains(page);
		}

		/// <summary>
		/// Copies the entire collection to a compatible one-dimensional <see cref="System.Array"/>, starting at the specified
		/// index of the target array.
		/// </summary>
		public void CopyTo(Page[] array, int index)
		{
			List.CopyTo(array, index);
		}

		/// <summary>
		/// Deserializes the object info part for the collection.
		/// </summary>
		[Description("Deserializes the object info part for the collection.")]
		protected override void DeserializeObjectInfo(StructuredDeserializationArchive archive)
		{
			base.DeserializeObjectInfo(archive);

			//
			// store the version.
			archive.ReadVersion(1,0,0,0);

			// The read order must match SerializeObjectInfo: the version, the owning document, the
			// count, then each page.
			document = archive.ReadObject() as Document;

			//
			// read the contents of the collection.
			int size = archive.ReadInt32();
			// The existing contents are cleared first, so loading replaces the pages and does not
			// add to them.
			Clear();
			for(int i=0; i<size; i++)
			{
				// Inserting at Count keeps the pages in their saved order.
				List.Insert(Count, archive.ReadObject() as Page);
			}
		}

		/// <summary>
		/// Releases the resources used by the object.
		/// </summary>
		protected override void ExecuteDispose()
		{
			if(InnerList != null)
			{
				// The pages are copied out first, because Clear empties the list that is needed to
				// dispose them.
				Page[] pages = new Page[Count];
				CopyTo(pages, 0);

				//
				// This will cause lots of events.
				Clear();

				//
				// Cleanup directly, so objects can be disposed and decrement
				// the reference count.
				foreach(Page page in pages)
				{
					page.Dispose();
				}
			}

			
			// The owning document is only released here and never disposed, because it does not
			// belong to this collection.
			document = null; // One shouldn't Dispose of this...

			base.ExecuteDispose();
		}

		/// <summary>
		/// Gets the type of object (<see cref="Type"/>) that can be added
		/// to the immediate hierarchical objects of this namespace element with the specified index.
		/// </summary>
		public override Type GetSupportedChildType(int index)
		{
			// Pages are the only supported child type, so index 0 is the only valid value.
			if(index != 0)
				throw new ArgumentOutOfRangeException("index", index, "Only one child type is supported - Page. 'index' must be 0");

			return typeof(Page);
		}

		/// <summary>
		/// Determines the index of a specific item in the collection.
		/// </summary>
		public int IndexOf(Page page)
		{
			return List.IndexOf(page);
		}

		/// <summary>
		/// Inserts a page into the collection at the specified index.
		/// </summary>
		public void Insert(int index, Page page)
		{
			List.Insert(index, page);
		}

        /// <summary>
        /// Moves the specific page to a specified index in the object.
        /// </summary>
		/// <param name="page">The page to move.</param>
		/// <param name="newIndex">The new index of the page after the move.</param>
        public void Move(Page page, int newIndex)
        {
			base.Move(page, newIndex);
        }

        /// <summary>
        /// Moves the specific page one index closer to the zero index within the parent
        /// object.
        /// </summary>
        /// <param name="page">The page to move.</param>
		public void MoveBack(Page page)
		{
			base.MoveBack(page);
		}

        /// <summary>
        /// Moves the specific page one index closer to <see cref="BaseObjectCollection.Count"/> within the parent
        /// object.
        /// </summary>
		/// <param name="page">The page to move.</param>
		public void MoveForward(Page page)
		{
			base.MoveForward(page);
		}

        /// <summary>
        /// Moves the specific page to the end of the children collection.
        /// </summary>
        /// <param name="page">The page to move.</param>
		public void MoveToBottom(Page page)
		{
			base.MoveToBottom(page);
		}

		/// <summary>
		/// Moves the specific page to the beginning of the children collection.
		/// </summary>
		/// <param name="page">The page to move.</param>
		public void MoveToTop(Page page)
		{
			base.MoveToTop(page);
		}

		/// <summary>
		/// Occurs when Clear() is called,
		/// <see cref="BaseClass.SyncObject"/> is locked when this method is called.
		/// Processes BeforeRemove events for each member of the collection.
		/// </summary>
		protected override void OnClear()
		{
			base.OnClear();
			
			// This is an "Out Of Band" Clearing of the children, when this happens, we should
			// at least set the Document.ActivePage to null, if the calling code doesn't do so.
			if ((document != null) && (document.ActivePage != null) && (Contains(document.ActivePage)))
				document.ActivePage = null;
		}

		/// <summary>
		/// Adds the page to the owner document.
		/// </summary>
		/// <param name="index">Index to insert the page into.</param>
		/// <param name="item">Page.</param>
		protected override void OnInsert(int index, BaseObject item)
		{
			base.OnInsert(index, item);

			// A page without an owner is only held in the list. It is attached to a document only
			// when the collection has an owner.
			if(Owner != null)
				(item as Page).AddToDocument(Owner);
		}

		/// <summary>
		/// Completes adding the page to the owner document when a page is inserted into
		/// the collection.
		/// </summary>
		/// <param name="index">Index to insert the entity into.</param>
		/// <param name="item">Page.</param>
		protected override void OnInsertComplete(int index, BaseObject item)
		{
			if(Owner != null)
				(item as Page).AddToDocumentComplete(Owner);

			base.OnInsertComplete(index, item);
		}

		/// <summary>
		/// Removes the page from the owner document.
		/// </summary>
		/// <param name="index">Index to remove the page from.</param>
		/// <param name="item">Page.</param>
		protected override void OnRemove(int index, BaseObject item)
		{
			base.OnRemove(index, item);	

			if(Owner != null)
				(item as Page).RemoveFromDocument(Owner);
		}

		/// <summary>
		/// Completes removing the page from the owner document and selects another
		/// active page when the removed page was active.
		/// </summary>
		/// <param name="index">Index that was removed from.</param>
		/// <param name="item">Page.</param>
		protected override void OnRemoveComplete(int index, BaseObject item)
		{
			Page removedPage = item as Page;
			if(Owner != null)
				removedPage.RemoveFromDocumentComplete(Owner);
			// Another active page is chosen only after the base completion has run, so PageCount
			// already leaves out the removed page.
			base.OnRemoveComplete(index, item);

			if(Owner != null)
			{
				Page activePage = Owner.ActivePage;
				
				//
				// Select a neighbouring page.
				if(removedPage == activePage)
				{
					int activePageIndex = index;
					
					// The neighbour takes the removed page's index, or the one before it if the
					// last page was removed. For example, removing index 2 from 3 pages leaves
					// PageCount at 2, so page 1 becomes active. When the only page is removed, the
					// result is -1.
					if(index == Owner.PageCount)
						--activePageIndex;

					Owner.ActivePageIndex = activePageIndex;
				}
			}
		}

		/// <summary>
		/// Makes page replacement in the owner document. 
		/// </summary>
		/// <param name="index">Index of the page being replaced.</param>
		/// <param name="oldItem">Old page item.</param>
		/// <param name="newItem">New page item.</param>
		protected override void OnSet(int index, BaseObject oldItem, BaseObject newItem)
		{
			base.OnSet(index, oldItem, newItem);

			// The old page is detached before the new page is attached, and the Complete calls
			// below keep the same order.
			if(Owner != null)
			{
				(oldItem as Page).RemoveFromDocument(Owner);
				(newItem as Page).AddToDocument(Owner);
			}
		}

		/// <summary>
		/// Completes page replacement in the owner document.
		/// </summary>
		/// <param name="index">Index of the page that is changed.</param>
		/// <param name="oldItem">Old page item.</param>
		/// <param name="newItem">New page item.</param>
		protected override void OnSetComplete(int index, BaseObject oldItem, BaseObject newItem)
		{
			if(Owner != null)
			{
				(oldItem as Page).RemoveFromDocumentComplete(Owner);
				(newItem as Page).AddToDocumentComplete(Owner);
			}

			base.OnSetComplete(index, oldItem, newItem);
		}

		protected override void OnValidate(BaseObject obj)
		{
			base.OnValidate(obj);

			// A null object is let through here, and only non-Page objects are rejected.
			if(obj != null && !(obj is Page))
				throw new ArgumentException("Object added to the DocumentPageCollection must be derived from Page type", "obj");
		}

		/// <summary>
		/// Removes a specified page from the collection.
		/// </summary>
		public void Remove(Page page)
		{
			// Removing a page that is not in the collection does nothing and raises no remove
			// events.
			if(Contains(page))
				List.Remove(page);
		}

		/// <summary>
		/// Renders this objects using the given render engine.
		/// This method must be called within the range defined by <see cref="IRenderEngine.OnStartRendering"/> and
		/// <see cref="IRenderEngine.OnFinishRendering"/> calls.
		/// </summary>
		/// <param name="engine">Render engine to use for rendering.</param>
		public override void Render(IRenderEngine engine)
		{
			lock(SyncObject)
			{
				engine.OnStartRendering(this);

				// Only the active page is drawn; the other pages are not rendered.
				if(Owner != null && Owner.ActivePage != null)
					Owner.ActivePage.Render(engine);
			
				engine.OnFinishRendering(this);
			}
		}

		/// <summary>
		/// Serializes the object info part for the collection.
		/// </summary>
		[Description("Serializes the object info part for the collection.")]
		protected override void SerializeObjectInfo(StructuredSerializationArchive archive)
		{
			base.SerializeObjectInfo(archive);

			//
			// store the version.
			archive.WriteVersion(1,0,0,0);;

			// The owner is written as an object reference, ahead of the count and the pages, to
			// match the read order.
			archive.WriteObject(document);

			//
			// write the contents of the collection.
			archive.Write(Count);
			foreach(Page page in this)
			{
				archive.WriteObject(page);
			}
		}
		#endregion

		/// <summary>
		/// Visits the children hierarchical objects.
		/// </summary>
		/// <param name="visitor">Visitor object.</param>
		public override void VisitChildObjects(BaseVisitor visitor)
		{
			for(int index=0; index<Count; index++)
			{
				Page page = this[index];
				visitor.VisitGraph(page);
			}
		}

		#endregion
		#region Private Section
				
		//Fields
		Document document;
		#endregion
	}
}
