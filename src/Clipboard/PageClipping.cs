namespace IxdaLio.DrariRix.Clipboard
{
    using System;
    using System.ComponentModel;
    
    /// <summary>
    /// Page Clipping class.
    /// </summary>
    [Description("Page Clipping class.")]
    public class PageClipping : DocumentClipping, ICloneable
    {
        
        /// <summary>
        /// The page clipping data collection of pages for this clipping.
        /// </summary>
        [Description("The page clipping data collection of pages for this clipping.")]
        private PageClippingDataCollection pages;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public PageClipping() : 
                base(DocumentClippingType.Page)
        {
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        protected PageClipping(Serialization.StructuredDeserializationArchive archive) : 
                base(archive)
        {
        }
        
        /// <summary>
        /// Checks whether copying the selections or active portions from the document is allowed.
        /// </summary>
        [Description("Checks whether copying the selections or active portions from the document is allowed.")]
        public override bool CanCopyFromDocument(Document document)
        {
            if ((document == null))
            {
                return false;
            }
            // Only the active page counts; a document with no active page cannot be copied from.
            return PageClipping.CanCopyPage(document.ActivePage);
        }
        
        /// <summary>
        /// Checks whether copying the page is allowed.
        /// </summary>
        [Description("Checks whether copying the page is allowed.")]
        public static bool CanCopyPage(Page page)
        {
            if ((page == null))
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Checks whether copying the pages is allowed.
        /// </summary>
        [Description("Checks whether copying the pages is allowed.")]
        public static bool CanCopyPages(SimplePageCollection pages)
        {
            if ((pages == null))
            {
                return false;
            }
            // An empty collection is rejected, so a copy never leaves an empty page list.
            if ((pages.Count == 0))
            {
                return false;
            }
            // All pages must pass; one failing page rejects the whole set.
            foreach (Page pg in pages)
            {
                if ((PageClipping.CanCopyPage(pg) == false))
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Checks whether cutting the selections or active portions from the document is allowed.
        /// </summary>
        [Description("Checks whether cutting the selections or active portions from the document is allowed.")]
        public override bool CanCutFromDocument(Document document)
        {
            if ((document == null))
            {
                return false;
            }
            return PageClipping.CanCutPage(document.ActivePage);
        }
        
        /// <summary>
        /// Checks whether cutting the page is allowed.
        /// </summary>
        [Description("Checks whether cutting the page is allowed.")]
        public static bool CanCutPage(Page page)
        {
            if ((page == null))
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Checks whether cutting the pages is allowed.
        /// </summary>
        [Description("Checks whether cutting the pages is allowed.")]
        public static bool CanCutPages(SimplePageCollection pages)
        {
            if ((pages == null))
            {
                return false;
            }
            // An empty collection is rejected, as for copying.
            if ((pages.Count == 0))
            {
                return false;
            }
            foreach (Page pg in pages)
            {
                if ((PageClipping.CanCutPage(pg) == false))
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Checks whether the selections or active portions can be deleted from the document.
        /// </summary>
        [Description("Checks whether the selections or active portions can be deleted from the document.")]
        public override bool CanDeleteFromDocument(Document document)
        {
            if ((document == null))
            {
                return false;
            }
            return PageClipping.CanDeletePage(document.ActivePage);
        }
        
        /// <summary>
        /// Checks whether deleting the page is allowed.
        /// </summary>
        [Description("Checks whether deleting the page is allowed.")]
        public static bool CanDeletePage(Page page)
        {
            if ((page == null))
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Checks whether deleting the pages is allowed.
        /// </summary>
        [Description("Checks whether deleting the pages is allowed.")]
        public static bool CanDeletePages(SimplePageCollection pages)
        {
            if ((pages == null))
            {
                return false;
            }
            // An empty collection is rejected, as for copying.
            if ((pages.Count == 0))
            {
                return false;
            }
            foreach (Page pg in pages)
            {
                if ((PageClipping.CanDeletePage(pg) == false))
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Checks whether the clipping can be pasted to the document.
        /// </summary>
        [Description("Checks whether the clipping can be pasted to the document.")]
        public override bool CanPasteToDocument(Document document)
        {
            if ((document == null))
            {
                return false;
            }
            // A clipping that has never been filled, or was cleared by a delete, cannot be pasted.
            if ((this.pages == null))
            {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Implements ICloneable.Clone to allow cloning of document clippings.
        /// </summary>
        [Description("Implements ICloneable.Clone to allow cloning of document clippings.")]
        public override object Clone()
        {
            PageClipping clipping = new PageClipping();
            if ((this.pages == null))
            {
                return clipping;
            }
            // Deep copy: each page's data is cloned, so changes to the clone do not touch this
            // clipping.
            clipping.pages = new PageClippingDataCollection();
            foreach (PageClippingData pd in this.pages)
            {
                clipping.pages.Add(pd.Clone() as PageClippingData);
            }
            return clipping;
        }
        
        /// <summary>
        /// Copies the selections or active portions from the document.
        /// </summary>
        [Description("Copies the selections or active portions from the document.")]
        public override void CopyFromDocument(Document document)
        {
            if ((this.CanCopyFromDocument(document) == false))
            {
                throw new System.InvalidOperationException("Cannot copy page clipping from document");
            }
            this.CopyPage(document.ActivePage);
        }
        
        /// <summary>
        /// Copies the given page from the document.
        /// </summary>
        [Description("Copies the given page from the document.")]
        public virtual void CopyPage(Page page)
        {
            if ((PageClipping.CanCopyPage(page) == false))
            {
                throw new System.InvalidOperationException("Cannot copy page clipping using page");
            }
            // Each copy replaces any page data held before rather than adding to it.
            this.pages = new PageClippingDataCollection();
            this.pages.Add(page.GetClippingData());
        }
        
        /// <summary>
        /// Copies the pages.
        /// </summary>
        [Description("Copies the pages.")]
        public virtual void CopyPages(SimplePageCollection pages)
        {
            if ((PageClipping.CanCopyPages(pages) == false))
            {
                throw new System.InvalidOperationException("Cannot copy page clipping using pages");
            }
            // The previous page list is replaced, not extended.
            this.pages = new PageClippingDataCollection();
            foreach (Page ps in pages)
            {
                this.pages.Add(ps.GetClippingData());
            }
        }
        
        /// <summary>
        /// Cuts the selections or active portions from the document.
        /// </summary>
        [Description("Cuts the selections or active portions from the document.")]
        public override void CutFromDocument(Document document)
        {
            if ((this.CanCutFromDocument(document) == false))
            {
                throw new System.InvalidOperationException("Cannot cut page clipping from document");
            }
            this.CutPage(document.ActivePage);
        }
        
        /// <summary>
        /// Cuts the given page from the document.
        /// </summary>
        [Description("Cuts the given page from the document.")]
        public virtual void CutPage(Page page)
        {
            if ((PageClipping.CanCutPage(page) == false))
            {
                throw new System.InvalidOperationException("Cannot cut page clipping using page");
            }
            this.pages = new PageClippingDataCollection();
            SimplePageCollection pc = new SimplePageCollection();
            // The clipping data is taken before the page is deleted, so it still reflects the page
            // while it is in the document.
            this.pages.Add(page.GetClippingData());
            pc.Add(page);
            IxdaLio.DrariRix.Actions.DocumentFunctionality.DeletePages(pc);
        }
        
        /// <summary>
        /// Cuts the pages.
        /// </summary>
        [Description("Cuts the pages.")]
        public virtual void CutPages(SimplePageCollection pages)
        {
            if ((PageClipping.CanCutPages(pages) == false))
            {
                throw new System.InvalidOperationException("Cannot cut page clipping using pages");
            }
            this.pages = new PageClippingDataCollection();
            foreach (Page ps in pages)
            {
                this.pages.Add(ps.GetClippingData());
            }
            // Deletion comes last so every page's data is captured while the pages still belong to
            // the document.
            IxdaLio.DrariRix.Actions.DocumentFunctionality.DeletePages(pages);
        }
        
        /// <summary>
        /// Deletes the selections or active portions from the document.
        /// </summary>
        [Description("Deletes the selections or active portions from the document.")]
        public override void DeleteFromDocument(Document document)
        {
            if ((this.CanDeleteFromDocument(document) == false))
            {
                throw new System.InvalidOperationException("Cannot delete page clipping from document");
            }
            this.DeletePage(document.ActivePage);
        }
        
        /// <summary>
        /// Deletes the given page from the document.
        /// </summary>
        [Description("Deletes the given page from the document.")]
        public virtual void DeletePage(Page page)
        {
            if ((PageClipping.CanDeletePage(page) == false))
            {
                throw new System.InvalidOperationException("Cannot delete page clipping using page");
            }
            // Deleting clears any held page data; CanPasteToDocument then returns false until
            // something is copied or cut again.
            this.pages = null;
            // A page is taken out of its document by clearing its Document reference.
            page.Document = null;
        }
        
        /// <summary>
        /// Deletes the pages.
        /// </summary>
        [Description("Deletes the pages.")]
        public virtual void DeletePages(SimplePageCollection pages)
        {
            if ((PageClipping.CanDeletePages(pages) == false))
            {
                throw new System.InvalidOperationException("Cannot delete page clipping using pages");
            }
            this.pages = null;
            foreach (Page ps in pages)
            {
                ps.Document = null;
            }
        }
        
        /// <summary>
        /// Deserializes the object using the given archive.
        /// </summary>
        [Description("Deserializes the object using the given archive.")]
        public override void Deserialize(Serialization.StructuredDeserializationArchive archive)
        {
            base.Deserialize(archive);
            // The version must match the one Serialize writes; the two methods have to change
            // together.
            archive.ReadVersion(1, 0, 0, 0);
            // The flag tells whether a page list was written; when it is false, pages keeps its
            // initial value of null.
            if ((archive.ReadBoolean() == true))
            {
                int count = archive.ReadInt32();
                this.pages = new PageClippingDataCollection();
                for (int i = 0; (i < count); i = (i + 1))
                {
                    // An entry that is not PageClippingData is added as null.
                    this.pages.Add(archive.ReadObject() as PageClippingData);
                }
            }
        }
        
        /// <summary>
        /// Pastes the clipping to the document.
        /// </summary>
        [Description("Pastes the clipping to the document.")]
        public override System.Collections.ArrayList PasteToDocument(Document document)
        {
            if ((this.CanPasteToDocument(document) == false))
            {
                throw new System.InvalidOperationException("Cannot paste page clipping to document");
            }
            // Collection-changed events are held back while pages are inserted, so listeners see
            // one change for the whole paste rather than one per page.
            document.Pages.DelayCollectionChangedEvent(true, true);
            // Pasted pages are appended: the insert position starts past the last page, e.g. 5 for
            // a five-page document.
            int index = document.Pages.Count;
            System.Collections.ArrayList results = new System.Collections.ArrayList();
            try
            {
                foreach (PageClippingData pd in this.pages)
                {
                    // Each paste may advance index by ref, so the next page lands after the ones
                    // already inserted and source order is kept.
                    results.Add(pd.Paste(document, ref index));
                }
            }
            finally
            {
                // Runs even if a page fails, so events are never left suspended; pages pasted
                // before the failure stay in the document.
                document.Pages.DelayCollectionChangedEvent(false, true);
            }
            return results;
        }
        
        /// <summary>
        /// Serializes the object using the given archive.
        /// </summary>
        [Description("Serializes the object using the given archive.")]
        public override void Serialize(Serialization.StructuredSerializationArchive archive)
        {
            base.Serialize(archive);
            archive.WriteVersion(1, 0, 0, 0);
            // The flag written here lets Deserialize tell a null page list from an empty one.
            archive.Write((this.pages != null));
            if ((this.pages != null))
            {
                archive.Write(this.pages.Count);
                foreach (PageClippingData pcd in this.pages)
                {
                    archive.WriteObject(pcd);
                }
            }
        }
        
        /// <summary>
        /// The PageClippingDataCollection of pages for this clipping.
        /// </summary>
        [Description("The PageClippingDataCollection of pages for this clipping.")]
        [MergableProperty(false)]
        public PageClippingDataCollection Pages
        {
            get
            {
                return this.pages;
            }
        }
    }
    
    /// <summary>
    /// Page Clipping Data Collection class
    /// </summary>
    [Description("Page Clipping Data Collection class")]
    public class PageClippingDataCollection : System.Collections.CollectionBase
    {
        
        /// <summary>
        /// Add a page clipping data
        /// </summary>
        [Description("Add a page clipping data")]
        public int Add(PageClippingData pageClippingData)
        {
            return this.List.Add(pageClippingData);
        }
        
        /// <summary>
        /// Check for a page clipping data
        /// </summary>
        [Description("Check for a page clipping data")]
        public bool Contains(PageClippingData pageClippingData)
        {
            return this.List.Contains(pageClippingData);
        }
        
        /// <summary>
        /// Return index of a page clipping data
        /// </summary>
        [Description("Return index of a page clipping data")]
        public int IndexOf(PageClippingData pageClippingData)
        {
            return this.List.IndexOf(pageClippingData);
        }
        
        /// <summary>
        /// Insert a page clipping data
        /// </summary>
        [Description("Insert a page clipping data")]
        public void Insert(int index, PageClippingData pageClippingData)
        {
            this.List.Insert(index, pageClippingData);
        }
        
        /// <summary>
        /// Converts a simple page collection into a page clipping data collection.
        /// </summary>
        [Description("Converts a simple page collection into a page clipping data collection.")]
        public static explicit operator PageClippingDataCollection(SimplePageCollection pages)
        {
            PageClippingDataCollection pcd = new PageClippingDataCollection();
            foreach (Page pg in pages)
            {
                // Wraps each page in new clipping data; a null collection makes the foreach throw.
                pcd.Add(new PageClippingData(pg));
            }
            return pcd;
        }
        
        /// <summary>
        /// Remove a page clipping data
        /// </summary>
        [Description("Remove a page clipping data")]
        public void Remove(PageClippingData pageClippingData)
        {
            this.List.Remove(pageClippingData);
        }
        
        /// <summary>
        /// The PageClippingData at a specified index
        /// </summary>
        [Description("The PageClippingData at a specified index")]
        public PageClippingData this[int index]
        {
            get
            {
                // An element of another type comes back as null.
                return (this.List[index] as PageClippingData);
            }
            set
            {
                this.List[index] = value;
            }
        }
    }
    
    /// <summary>
    /// Page Clipping Data Object class.
    /// </summary>
    [Description("Page Clipping Data Object class.")]
    public class PageClippingDataObject : System.Windows.Forms.IDataObject
    {
        
        /// <summary>
        /// The page clipping for this object.
        /// </summary>
        [Description("The page clipping for this object.")]
        private PageClipping clipping;
        
        /// <summary>
        /// The format string for the clipping object stream.
        /// </summary>
        [Description("The format string for the clipping object stream.")]
        public const string ClippingObjectStreamFormat = "IxdaLio.PageClipping-ClippingObjectStream";
        
        /// <summary>
        /// The format string for the data object ID.
        /// </summary>
        [Description("The format string for the data object ID.")]
        public const string DataObjectIdFormat = "IxdaLio.PageClipping-DataObjectId";
        
        /// <summary>
        /// The cached object stream for the page clipping.
        /// </summary>
        [Description("The cached object stream for the page clipping.")]
        private byte[] objectStream;
        
        /// <summary>
        /// The format string for the source process ID.
        /// </summary>
        [Description("The format string for the source process ID.")]
        public const string ProcessIdFormat = "IxdaLio.PageClipping-ProcessId";
        
        /// <summary>
        /// The object ID for this object.
        /// </summary>
        [Description("The object ID for this object.")]
        private long objectId = -1;
        
        /// <summary>
        /// The source process ID used to determine format requirements.
        /// </summary>
        [Description("The source process ID used to determine format requirements.")]
        private int sourceProcessId = -1;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public PageClippingDataObject(PageClipping clipping)
        {
            // The owning process ID is taken at construction; readers compare it with their own ID
            // to choose the by-reference or the serialized path.
            this.sourceProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
            // The object is registered before the clipping is assigned, so the table holds it from
            // construction on; same-process readers look it up by this ID.
            this.objectId = ClipboardObjectTable.AddClipping(this, true);
            this.clipping = clipping;
        }
        
        /// <summary>
        /// Determines if there is an page clipping on the clipboard.
        /// </summary>
        [Description("Determines if there is an page clipping on the clipboard.")]
        public static bool ClipboardContainsPageClipping()
        {
            // Clipboard access can throw, for example when another process holds the clipboard;
            // that case is reported as no clipping.
            try
            {
                return PageClippingDataObject.IsPageClipping(System.Windows.Forms.Clipboard.GetDataObject());
            }
            catch
            {
            }
            return false;
        }
        
        /// <summary>
        /// Gets the page clipping from the clipboard.
        /// </summary>
        [Description("Gets the page clipping from the clipboard.")]
        public static PageClipping GetClipboardPageClipping()
        {
            PageClipping result = null;
            try
            {
                System.Windows.Forms.IDataObject dataObject = System.Windows.Forms.Clipboard.GetDataObject();
                if ((dataObject == null))
                {
                    return null;
                }
                if ((dataObject.GetDataPresent(PageClippingDataObject.ProcessIdFormat) == false))
                {
                    return null;
                }
                // A matching process ID means the clipping came from this process, so it is
                // fetched by reference from the object table instead of being deserialized from
                // the stream.
                if (((int)(dataObject.GetData(PageClippingDataObject.ProcessIdFormat))) == System.Diagnostics.Process.GetCurrentProcess().Id)
                {
                    return PageClippingDataObject.GetPageClipping(((long)(dataObject.GetData(PageClippingDataObject.DataObjectIdFormat))));
                }
                // Reached only for clippings from another process: the page data is rebuilt from
                // the serialized stream, so the result is a separate copy, not the source's
                // objects.
                result = PageClippingDataObject.GetPageClipping(((byte[])(dataObject.GetData(PageClippingDataObject.ClippingObjectStreamFormat))));
            }
            catch
            {
            }
            return result;
        }
        
        /// <summary>
        /// Gets the data for the given format of data requested.
        /// </summary>
        [Description("Gets the data for the given format of data requested.")]
        public object GetData(string format)
        {
            return this.GetData(format, true);
        }
        
        /// <summary>
        /// Gets the data for the given type of data requested.
        /// </summary>
        [Description("Gets the data for the given type of data requested.")]
        public object GetData(Type format)
        {
            return null;
        }
        
        /// <summary>
        /// Gets the data for the given format of data requested.
        /// </summary>
        [Description("Gets the data for the given format of data requested.")]
        public object GetData(string format, bool autoConvert)
        {
            if ((format == PageClippingDataObject.ProcessIdFormat))
            {
                return this.sourceProcessId;
            }
            if ((format == PageClippingDataObject.DataObjectIdFormat))
            {
                // After SetProcessDead the by-reference path is closed and only the serialized
                // stream stays usable.
                if ((this.sourceProcessId == -1))
                {
                    return null;
                }
                return this.objectId;
            }
            if ((format != PageClippingDataObject.ClippingObjectStreamFormat))
            {
                return null;
            }
            // The stream is built once on the first request and cached, so later changes to the
            // clipping are not reflected in it.
            if ((this.objectStream == null))
            {
                System.IO.MemoryStream storageStream = null;
                IxdaLio.Serialization.DocumentStorage storage = null;
                IxdaLio.Serialization.SerializationStorage serialization = null;
                IxdaLio.Serialization.DocumentFile folder = null;
                try
                {
                    storageStream = new System.IO.MemoryStream();
                    storage = new IxdaLio.Serialization.DocumentStorage();
                    // The archive is written into memory only; nothing here touches the file
                    // system.
                    storage.CreateStorage(storageStream, 128, 128);
                    serialization = new IxdaLio.Serialization.SerializationStorage(storage);
                    serialization.LastChanceHandler = new IxdaLio.Serialization.DomSerializationLastChance();
                    serialization.ServiceProvider = new IxdaLio.Serialization.DomSerializationServiceProvider(serialization, serialization.RootFolder);
                    // The entry name "ClippingDocument" must match the name
                    // GetPageClipping(byte[]) opens.
                    folder = serialization.RootFolder.CreateFile("ClippingDocument");
                    serialization.SaveObject(folder.Stream, this.clipping);
                }
                finally
                {
                    // Parts are closed in reverse order of creation: file, service provider, root
                    // folder, storage, then the memory stream.
                    if ((folder != null))
                    {
                        folder.Close();
                    }
                    if (((serialization != null) 
                                && (serialization.ServiceProvider != null)))
                    {
                        ((System.IDisposable)serialization.ServiceProvider).Dispose();
                    }
                    if (((serialization != null) 
                                && (serialization.RootFolder != null)))
                    {
                        serialization.RootFolder.Close();
                    }
                    if ((storage != null))
                    {
                        storage.Close();
                    }
                    if ((storageStream != null))
                    {
                        storageStream.Close();
                    }
                }
                // Assigned only after the finally block, so a failed save leaves the cache empty
                // and the next request retries.
                this.objectStream = storageStream.GetBuffer();
            }
            return this.objectStream;
        }
        
        /// <summary>
        /// Determines whether or not the given format of data is present.
        /// </summary>
        [Description("Determines whether or not the given format of data is present.")]
        public bool GetDataPresent(string format)
        {
            return this.GetDataPresent(format, true);
        }
        
        /// <summary>
        /// Determines whether or not the given type of data is present.
        /// </summary>
        [Description("Determines whether or not the given type of data is present.")]
        public bool GetDataPresent(Type format)
        {
            return false;
        }
        
        /// <summary>
        /// Determines whether or not the given format of data is present.
        /// </summary>
        [Description("Determines whether or not the given format of data is present.")]
        public bool GetDataPresent(string format, bool autoConvert)
        {
            if ((format == PageClippingDataObject.ProcessIdFormat))
            {
                return true;
            }
            if ((format == PageClippingDataObject.DataObjectIdFormat))
            {
                // Mirrors GetFormats: the ID format is present only while the source process is
                // marked alive.
                return (this.sourceProcessId != -1);
            }
            return (format == PageClippingDataObject.ClippingObjectStreamFormat);
        }
        
        /// <summary>
        /// Gets a string array of supported formats for the data.
        /// </summary>
        [Description("Gets a string array of supported formats for the data.")]
        public string[] GetFormats()
        {
            return this.GetFormats(true);
        }
        
        /// <summary>
        /// Gets a string array of supported formats for the data.
        /// </summary>
        [Description("Gets a string array of supported formats for the data.")]
        public string[] GetFormats(bool autoConvert)
        {
            // Without a live source process the object ID is left out, so readers fall back to the
            // serialized stream.
            if ((this.sourceProcessId == -1))
            {
                return new string[] {
                        PageClippingDataObject.ProcessIdFormat,
                        PageClippingDataObject.ClippingObjectStreamFormat};
            }
            return new string[] {
                    PageClippingDataObject.ProcessIdFormat,
                    PageClippingDataObject.DataObjectIdFormat,
                    PageClippingDataObject.ClippingObjectStreamFormat};
        }
        
        /// <summary>
        /// Gets the page clipping object.
        /// </summary>
        [Description("Gets the page clipping object.")]
        private static PageClipping GetPageClipping(byte[] objectStream)
        {
            System.IO.MemoryStream storageStream = null;
            IxdaLio.Serialization.DocumentStorage storage = null;
            IxdaLio.Serialization.SerializationStorage serialization = null;
            IxdaLio.Serialization.DocumentFile folder = null;
            PageClipping result = null;
            try
            {
                storageStream = new System.IO.MemoryStream(objectStream);
                storage = new IxdaLio.Serialization.DocumentStorage();
                storage.OpenStorage(storageStream);
                serialization = new IxdaLio.Serialization.SerializationStorage(storage);
                serialization.LastChanceHandler = new IxdaLio.Serialization.DomSerializationLastChance();
                serialization.ServiceProvider = new IxdaLio.Serialization.DomDeserializationServiceProvider(serialization, serialization.RootFolder);
                // Opens the entry that GetData wrote under the same name.
                folder = serialization.RootFolder.OpenFile("ClippingDocument");
                // A stream holding some other root object yields null here instead of an
                // exception.
                result = (serialization.LoadObject(folder.Stream) as PageClipping);
            }
            finally
            {
                if ((folder != null))
                {
                    folder.Close();
                }
                if (((serialization != null) 
                            && (serialization.ServiceProvider != null)))
                {
                    ((System.IDisposable)serialization.ServiceProvider).Dispose();
                }
                if (((serialization != null) 
                            && (serialization.RootFolder != null)))
                {
                    serialization.RootFolder.Close();
                }
                if ((storage != null))
                {
                    storage.Close();
                }
                if ((storageStream != null))
                {
                    storageStream.Close();
                }
            }
            return result;
        }
        
        /// <summary>
        /// Gets the page clipping object.
        /// </summary>
        [Description("Gets the page clipping object.")]
        private static PageClipping GetPageClipping(long objectId)
        {
            // Returns null when the ID is no longer in the table, for example after the owning
            // data object was removed.
            PageClippingDataObject dataObject = (ClipboardObjectTable.GetClippingById(objectId) as PageClippingDataObject);
            if ((dataObject == null))
            {
                return null;
            }
            return dataObject.Clipping;
        }
        
        /// <summary>
        /// Determines if the given data object is an page clipping or not.
        /// </summary>
        [Description("Determines if the given data object is an page clipping or not.")]
        public static bool IsPageClipping(System.Windows.Forms.IDataObject dataObject)
        {
            bool result = false;
            try
            {
                if ((dataObject.GetDataPresent(PageClippingDataObject.ProcessIdFormat) == false))
                {
                    return false;
                }
                // The same-process test is done here as in GetClipboardPageClipping, so a clipping
                // counts as present only when the format that branch will read is offered.
                if (((int)(dataObject.GetData(PageClippingDataObject.ProcessIdFormat))) == System.Diagnostics.Process.GetCurrentProcess().Id)
                {
                    // Once SetProcessDead has run, the ID format is no longer offered, so a
                    // same-process clipping whose table entry is gone is reported as absent.
                    return dataObject.GetDataPresent(PageClippingDataObject.DataObjectIdFormat);
                }
                result = dataObject.GetDataPresent(PageClippingDataObject.ClippingObjectStreamFormat);
            }
            catch
            {
            }
            return result;
        }
        
        /// <summary>
        /// Sets the page clipping to the clipboard.
        /// </summary>
        [Description("Sets the page clipping to the clipboard.")]
        public static bool SetClipboardPageClipping(PageClipping clipping)
        {
            try
            {
                // The false argument keeps the data from staying on the clipboard after this
                // application exits, so other processes read it through this live object.
                System.Windows.Forms.Clipboard.SetDataObject(new PageClippingDataObject(clipping), false);
                return true;
            }
            catch
            {
                // Failure is reported as false rather than an exception, so callers must check the
                // result.
                return false;
            }
        }
        
        /// <summary>
        /// Sets the internal data for this object.
        /// </summary>
        [Description("Sets the internal data for this object.")]
        public void SetData(object data)
        {
            throw new System.Exception("SetData is not implemented");
        }
        
        /// <summary>
        /// Sets the internal data for this object for the given format of data.
        /// </summary>
        [Description("Sets the internal data for this object for the given format of data.")]
        public void SetData(string format, object data)
        {
            throw new System.Exception("SetData is not implemented");
        }
        
        /// <summary>
        /// Sets the internal data for this object for the given type of data.
        /// </summary>
        [Description("Sets the internal data for this object for the given type of data.")]
        public void SetData(Type format, object data)
        {
            throw new System.Exception("SetData is not implemented");
        }
        
        /// <summary>
        /// Sets the internal data for this object for the given format of data.
        /// </summary>
        [Description("Sets the internal data for this object for the given format of data.")]
        public void SetData(string format, bool autoConvert, object data)
        {
            throw new System.Exception("SetData is not implemented");
        }
        
        /// <summary>
        /// Sets the source process as dead.
        /// </summary>
        [Description("Sets the source process as dead.")]
        public void SetProcessDead()
        {
            // Called when the owning process is treated as gone; from then on only the process ID
            // and stream formats are offered.
            this.sourceProcessId = -1;
        }
        
        /// <summary>
        /// The page clipping for this object.
        /// </summary>
        [Description("The page clipping for this object.")]
        public PageClipping Clipping
        {
            get
            {
                return this.clipping;
            }
        }
    }
}
