using IxdaLio.Serialization;
using System;
using System.Linq;
using System.ComponentModel;
namespace IxdaLio.DrariRix.Library
{
    /// <summary>
    /// Library class.
    /// </summary>
    [Description("Library class.")]
    public class Library : IReferenceSerialization, ICloneable, IDisposable
    {

        #region private members

        /// <summary>
        /// The deserializing flag for deserialization.
        /// </summary>
        [Description("The deserializing flag for deserialization.")]
        private bool deserializing;

        /// <summary>
        /// The library info for discovery.
        /// </summary>
        [Description("The library info for discovery.")]
        private LibraryInfo libraryInfo;

        /// <summary>
        /// The unique object ID for this object.
        /// </summary>
        [Description("The unique object ID for this object.")]
        private Guid objectId;

        /// <summary>
        /// The unique name of the library.
        /// </summary>
        [Description("The unique name of the library.")]
        private string objectName;

        /// <summary>
        /// The unique name of the library.
        /// </summary>
        [Description("The unique name of the library.")]
        private string pendingName;

        /// <summary>
        /// The collection of templates in the library.
        /// </summary>
        [Description("The collection of templates in the library.")]
        private LibraryTemplateCollection templates;

        /// <summary>
        /// The timestamp for the last change to the library.
        /// </summary>
        [Description("The timestamp for the last change to the library.")]
        private DateTime timeStamp;

        #endregion

        #region public events

        /// <summary>
        /// The PropertyChanged event, raised after any object property value has been changed.
        /// </summary>
        [Description("The PropertyChanged event, raised after any object property value has been changed.")]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The PropertyChanging event, raised when any object property value is about to be changed.
        /// </summary>
        [Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
        public event PropertyChangedEventHandler PropertyChanging;

        #endregion

        #region public constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public Library()
        {
            this.objectName = "";
            this.pendingName = "";
            this.libraryInfo = new LibraryInfo();
            this.timeStamp = DateTime.MinValue;
            this.objectId = Guid.Empty;
            // Each new library gets a fresh ObjectId. Clone and SerializationClone overwrite it,
            // so a copy keeps the source's identity.
            this.objectId = Guid.NewGuid();
            // A new library counts as changed now. Deserialize later replaces this with the
            // archived stamp or MinValue.
            this.timeStamp = DateTime.Now;
            this.templates = new LibraryTemplateCollection();
            // Both the collection and the info must exist before hooking, because
            // HookTemplatesEvents does not check for null.
            this.HookTemplatesEvents();
            this.HookLibraryInfoEvents();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public Library(StructuredDeserializationArchive archive)
        {
            // This constructor takes an archive but reads nothing from it. It leaves templates
            // null and hooks no events, so Deserialize must run before the library is used.
            this.objectName = "";
            this.pendingName = "";
            this.libraryInfo = new LibraryInfo();
            this.timeStamp = DateTime.MinValue;
            this.objectId = Guid.Empty;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Clones this library.
        /// </summary>
        [Description("Clones this library.")]
        public object Clone()
        {
            Library library = new Library();
            library.objectId = this.objectId;
            library.objectName = this.objectName;
            library.libraryInfo = this.libraryInfo.Clone() as LibraryInfo;
            library.templates = new LibraryTemplateCollection();
            foreach (Guid templateId in this.templates)
            {
                library.templates.Add(templateId);
            }
            library.HookTemplatesEvents();
            library.HookLibraryInfoEvents();
            return library;
        }

        /// <summary>
        /// Deserializes the object using the given archive.
        /// </summary>
        [Description("Deserializes the object using the given archive.")]
        public void Deserialize(StructuredDeserializationArchive archive)
        {
            // The current format is 1.0.0.1. Older archives are accepted and identified by the
            // returned version.
            int version = archive.ReadVersion(1, 0, 0, 1);
            // Fields are read in exactly the order Serialize writes them. Changing either method
            // alone breaks every existing archive.
            this.objectId = archive.ReadGuid();
            this.objectName = archive.ReadString();
            this.libraryInfo = archive.ReadObject() as LibraryInfo;
            // The count comes before the IDs so the loop knows how many GUIDs follow. A count of
            // zero yields an empty collection.
            int numTemplates = archive.ReadInt32();
            this.templates = new LibraryTemplateCollection();
            for (int t = 0; t < numTemplates; t++)
            {
                this.templates.Add(archive.ReadGuid());
            }
            if (version >= DottedVersion.BuildVersion(1, 0, 0, 1))
            {
                // Only Ticks is stored, so the value comes back with DateTimeKind.Unspecified.
                // DateTime comparisons use ticks alone, so ordering is unaffected.
                this.timeStamp = new DateTime(archive.ReadInt64());
            }
            // Timestamp did not exist. Set to minimum for comparison purposes.
            else
            {
                this.timeStamp = DateTime.MinValue;
            }


            // The collection and info were replaced above, so the new instances carry no handlers.
            // Without hooking them, later edits would not update TimeStamp or raise events.
            this.HookTemplatesEvents();
            this.HookLibraryInfoEvents();
        }

        /// <summary>
        /// Disposes of the library database cleanly.
        /// </summary>
        [Description("Disposes of the library database cleanly.")]
        public virtual void Dispose()
        {
            // Unhooking must come before the fields are nulled, because the unhook methods reach
            // the objects through these fields.
            this.UnhookTemplatesEvents();
            this.UnhookLibraryInfoEvents();
            if (this.libraryInfo != null)
            {
                this.libraryInfo.Dispose();
                this.libraryInfo = null;
            }
            this.templates = null;
        }

        /// <summary>
        /// Hook the library info property changed event.
        /// </summary>
        [Description("Hook the library info property changed event.")]
        private void HookLibraryInfoEvents()
        {
            if (this.libraryInfo != null)
            {
                // PropertyChanging and PropertyChanged are forwarded so that listeners on the
                // library also see changes made inside LibraryInfo.
                this.libraryInfo.PropertyChanging += new PropertyChangedEventHandler(this.libraryInfo_PropertyChanging);
                this.libraryInfo.PropertyChanged += new PropertyChangedEventHandler(this.libraryInfo_PropertyChanged);
            }
        }

        /// <summary>
        /// Hook the template collection's events.
        /// </summary>
        [Description("Hook the template collection's events.")]
        private void HookTemplatesEvents()
        {
            this.templates.CollectionChanging += new CollectionChangeEventHandler(this.templates_CollectionChanging);
            this.templates.CollectionChanged += new CollectionChangeEventHandler(this.templates_CollectionChanged);
        }

        /// <summary>
        /// Handles the LibraryInfo's PropertyChanged event.
        /// </summary>
        [Description("Handles the LibraryInfo's PropertyChanged event.")]
        protected virtual void libraryInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // TimeStamp is set through its property, so its own Changing/Changed pair fires before
            // the forwarded property's Changed event.
            this.TimeStamp = DateTime.Now;
            // The forwarded name is LibraryInfo's own property name, such as Title, not
            // "LibraryInfo".
            this.RaisePropertyChangedEvent(e.PropertyName);
        }

        /// <summary>
        /// Handles the LibraryInfo's PropertyChanging event.
        /// </summary>
        [Description("Handles the LibraryInfo's PropertyChanging event.")]
        protected virtual void libraryInfo_PropertyChanging(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChangingEvent(e.PropertyName);
        }

        /// <summary>
        /// Raise the OnPropertyChanged event. Derived classes should override this method to add
        /// actions to be taken when the event is raised.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The event is null when nothing is subscribed, so it is raised only when a handler
            // exists.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Raise the OnPropertyChanging event. Derived classes should override this method to add
        /// actions to be taken when the event is raised.
        /// </summary>
        protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanging != null)
            {
                this.PropertyChanging(this, e);
            }
        }

        /// <summary>
        /// Raise the PropertyChanged event.
        /// </summary>
        [Description("Raise the PropertyChanged event.")]
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChangedEventArgs events = new PropertyChangedEventArgs(propertyName);
            this.OnPropertyChanged(events);
        }

        /// <summary>
        /// Raise the PropertyChanging event.
        /// </summary>
        [Description("Raise the PropertyChanging event.")]
        protected void RaisePropertyChangingEvent(string propertyName)
        {
            PropertyChangedEventArgs events = new PropertyChangedEventArgs(propertyName);
            this.OnPropertyChanging(events);
        }

        /// <summary>
        /// Creates a serialization clone of the library.
        /// </summary>
        [Description("Creates a serialization clone of the library.")]
        public Library SerializationClone()
        {
            // This copies the same fields as Clone and also carries over timeStamp, so the copy
            // keeps the original's last-change time.
            Library library = new Library();
            library.objectId = this.objectId;
            library.objectName = this.objectName;
            library.libraryInfo = this.libraryInfo.Clone() as LibraryInfo;
            library.templates = new LibraryTemplateCollection();
            library.timeStamp = this.timeStamp;
            foreach (Guid templateId in this.templates)
            {
                library.templates.Add(templateId);
            }
            library.HookTemplatesEvents();
            library.HookLibraryInfoEvents();
            return library;
        }

        /// <summary>
        /// Serializes the object using the given archive.
        /// </summary>
        [Description("Serializes the object using the given archive.")]
        public void Serialize(StructuredSerializationArchive archive)
        {
            archive.WriteVersion(1, 0, 0, 1);
            archive.Write(this.objectId);
            archive.Write(this.objectName);
            archive.WriteObject(this.libraryInfo);
            // The count is written first so Deserialize can read back exactly that many GUIDs.
            archive.Write(this.templates.Count);
            foreach (Guid templateId in this.templates)
            {
                archive.Write(templateId);
            }
            // Only Ticks is written, not the DateTimeKind.
            archive.Write(this.timeStamp.Ticks);
        }

        /// <summary>
        /// Handles the LibraryTemplatesCollection CollectionChanged event.
        /// </summary>
        [Description("Handles the LibraryTemplatesCollection CollectionChanged event.")]
        protected virtual void templates_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            // Any add or remove in the template collection counts as a change to the library and
            // moves TimeStamp.
            this.TimeStamp = DateTime.Now;
            this.RaisePropertyChangedEvent("Templates");
        }

        /// <summary>
        /// Handles the LibraryTemplatesCollection CollectionChanging event.
        /// </summary>
        [Description("Handles the LibraryTemplatesCollection CollectionChanging event.")]
        protected virtual void templates_CollectionChanging(object sender, CollectionChangeEventArgs e)
        {
            this.RaisePropertyChangingEvent("Templates");
        }

        /// <summary>
        /// Unhook the library info property changed event.
        /// </summary>
        [Description("Unhook the library info property changed event.")]
        private void UnhookLibraryInfoEvents()
        {
            if (this.libraryInfo != null)
            {
                // Removing with a new delegate works because delegates compare equal by target and
                // method.
                this.libraryInfo.PropertyChanging -= new PropertyChangedEventHandler(this.libraryInfo_PropertyChanging);
                this.libraryInfo.PropertyChanged -= new PropertyChangedEventHandler(this.libraryInfo_PropertyChanged);
            }
        }

        /// <summary>
        /// Unhook the template collection's events.
        /// </summary>
        [Description("Hook the template collection's events.")]
        private void UnhookTemplatesEvents()
        {
            if (this.templates != null)
            {
                this.templates.CollectionChanging -= new CollectionChangeEventHandler(this.templates_CollectionChanging);
                this.templates.CollectionChanged -= new CollectionChangeEventHandler(this.templates_CollectionChanged);
            }
        }

        #endregion

        #region public properties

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
                this.deserializing = value;
            }
        }

        /// <summary>
        /// The library description. It provides authoring as well as discovery information.
        /// </summary>
        [Browsable(true)]
        [Category("Data")]
        [Description("The library description. It provides authoring as well as discovery information.")]
        public LibraryInfo LibraryInfo
        {
            get
            {
                return this.libraryInfo;
            }
            set
            {
                // Assigning the current instance does nothing. A different value must not be null,
                // and the check happens before any event is raised.
                if (!object.ReferenceEquals(value, this.LibraryInfo))
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }
                    this.RaisePropertyChangingEvent("LibraryInfo");
                    // The old info is unhooked so it can no longer update this library's TimeStamp
                    // or raise its events.
                    this.UnhookLibraryInfoEvents();
                    this.libraryInfo = value;
                    this.HookLibraryInfoEvents();
                    // The field is set directly here, so no TimeStamp events fire, unlike the
                    // changes that come through the handlers.
                    this.timeStamp = DateTime.Now;
                    this.RaisePropertyChangedEvent("LibraryInfo");
                }
            }
        }

        /// <summary>
        /// The unique name of the library.
        /// </summary>
        [Category("Data")]
        [Browsable(true)]
        [Description("The unique name of the library.")]
        public string Name
        {
            get
            {
                return this.objectName;
            }
            set
            {
                // Validation runs only when the name actually differs, so reassigning the current
                // name never throws.
                if (value != this.Name)
                {
                    if (!ObjectNameGenerator.IsValidObjectName(value))
                    {
                        // The exception is thrown before any event or field change, so a rejected
                        // name leaves the library untouched.
                        throw new ArgumentException("Object name is invalid", "value");
                    }
                    // PendingName is set before PropertyChanging fires, so handlers can read the
                    // incoming name while Name still returns the old one.
                    this.pendingName = value;
                    this.RaisePropertyChangingEvent("Name");
                    this.objectName = value;
                    this.timeStamp = DateTime.Now;
                    this.RaisePropertyChangedEvent("Name");
                }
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
        /// The pending name of the library.
        /// </summary>
        [Browsable(false)]
        [Description("The pending name of the library.")]
        public string PendingName
        {
            get
            {
                return this.pendingName;
            }
        }

        /// <summary>
        /// The LibraryTemplateCollection of templates.
        /// </summary>
        [Browsable(false)]
        [Description("The LibraryTemplateCollection of templates.")]
        public LibraryTemplateCollection Templates
        {
            get
            {
                return this.templates;
            }
        }

        /// <summary>
        /// The timestamp for the last change to the library.
        /// </summary>
        [Browsable(false)]
        [Description("The timestamp for the last change to the library.")]
        public DateTime TimeStamp
        {
            get
            {
                return this.timeStamp;
            }
            set
            {
                if (value != this.TimeStamp)
                {
                    this.RaisePropertyChangingEvent("TimeStamp");
                    this.timeStamp = value;
                    this.RaisePropertyChangedEvent("TimeStamp");
                }
            }
        }

        /// <summary>
        /// The library title. It is used to reference the library by name in such operation
        /// as 'Export Library'. It is also used extensively by Library Viewer.
        /// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
        [Browsable(true)]
        [Category("Data")]
        [Description("The library title. It is used to reference the library by name in such operation as" + " 'Export Library'. It is also used extensively by Library Viewer.")]
        public string Title
        {
            get
            {
                // Title is stored in LibraryInfo, so it fails if LibraryInfo is null.
                return this.LibraryInfo.Title;
            }
            set
            {
                // Any PropertyChanged that LibraryInfo raises for this reaches listeners through
                // libraryInfo_PropertyChanged.
                this.LibraryInfo.Title = value;
            }
        }

        #endregion
    }
}
