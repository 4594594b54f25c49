/*
 * Holds an image as encoded bytes, as a decoded Image, or as a link to another descriptor whose
 * content it reads, and decodes bytes into an Image lazily on first access. Linked descriptors
 * form a two-way relation: the holder of the link forwards Image and Source reads to its target,
 * and the target records it in its shareholders table and passes its property events on to it.
 * Loading by file name goes through a static table keyed by that name, so a second load of the
 * same name links to the first instead of reading the file again. Each mutating member first drops
 * the cache entry and the link, then raises Changing before and Changed after the update. Content
 * is persisted either through ISerializable or through the archive-based Serialize and
 * Deserialize, each writing the link or else the bytes or the image.
 */
namespace IxdaLio.DrariRix.Geometry2D
{
    using IxdaLio.DrariRix.Design;
    using IxdaLio.ToolBox;
    using IxdaLio.ToolBox.Design;
    using IxdaLio.Serialization;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Drawing.Design;
    using System.Globalization;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Security;
    using System.Security.Permissions;

    /// <summary>
    /// A linked descriptor keeps its own source and image fields null and reads through
    /// sharedDescriptor. An unlinked one holds bytes, an Image, or both once the bytes have been
    /// decoded.
    /// </summary>
    [Editor(typeof(ImageDescriptorTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [TypeConverter(typeof(ImageDescriptorConverter))]
    [ImmutableObject(true)]
    [Description("Image Descriptor class.")]
    public class ImageDescriptor :
        MarshalByRefObject, ISerializable, ICloneable, IDisposable,
        IInlineSerialization, IReferenceSerialization
    {
        /// <summary>
        /// Empty content with a fresh id. CreateShare starts from this constructor and then sets
        /// the link.
        /// </summary>
        [Description("Constructor.")]
        public ImageDescriptor()
        {
            objectId = System.Guid.Empty;
            objectId = System.Guid.NewGuid();
        }

        /// <summary>
        /// The caller's array is stored by reference, not copied, and is only decoded when Image is
        /// first read.
        /// </summary>
        [Description("Constructor.")]
        public ImageDescriptor(byte[] source)
        {
            objectId = System.Guid.Empty;

            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            objectId = System.Guid.NewGuid();
            this.source = source;
        }

        /// <summary>
        /// Sets nothing from the archive, so id and content stay empty until Deserialize fills
        /// them.
        /// </summary>
        [Description("Constructor.")]
        private ImageDescriptor(
            StructuredDeserializationArchive archive)
        {
            objectId = System.Guid.Empty;
        }

        /// <summary>
        /// The descriptor takes over the Image: Dispose disposes it. A null image gives a
        /// descriptor with no content.
        /// </summary>
        [Description("Constructor.")]
        public ImageDescriptor(Image image)
        {
            objectId = System.Guid.Empty;
            objectId = System.Guid.NewGuid();
            source = null;
            this.image = image;
        }

        /// <summary>
        /// Reads the whole file into source, or links to the descriptor that already read a file
        /// under the same name.
        /// </summary>
        [Description("Constructor.")]
        public ImageDescriptor(string filename)
        {
            objectId = System.Guid.Empty;

            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            objectId = System.Guid.NewGuid();

            // loadedImages is static and shared by all instances, so every access to it takes this
            // lock.
            lock (loadedImages)
            {
                // Cache hit: this descriptor becomes a shareholder of the earlier one and never
                // opens the file. The key is the name exactly as passed, so two different
                // spellings of one path load separately.
                if (loadedImages.Contains(filename))
                {
                    sharedDescriptor =
                        loadedImages[filename] as ImageDescriptor;

                    if (sharedDescriptor.shareholders == null)
                    {
                        sharedDescriptor.shareholders = new Hashtable();
                    }

                    sharedDescriptor.shareholders[this] = true;
                }
            }

            // The lock is not held while the file is read. Two concurrent loads of the same name
            // can therefore both read it, and the later one replaces the cache entry.
            if (sharedDescriptor == null)
            {
                FileStream fileStream = File.OpenRead(filename);
                // The array length is an int, so any file longer than int.MaxValue bytes is
                // rejected before allocating.
                if (fileStream.Length > 2147483647)
                {
                    throw new Exception("Invalid image file, must be < 2GB in size");
                }

                // The buffer is sized to the whole file; the Read call below fills it in one call.
                source = new byte[(int)fileStream.Length];

                bool succeeded = true;
                try
                {
                    fileStream.Read(source, 0, (int)fileStream.Length);
                }
                catch
                {
                    succeeded = false;
                    throw;
                }
                finally
                {
                    fileStream.Close();

                    // Only a completed read registers this descriptor under the name. On failure
                    // the exception is rethrown and the cache is left unchanged.
                    if (succeeded)
                    {
                        lock (loadedImages)
                        {
                            loadedImages[filename] = this;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans the entries written by GetObjectData and stops at the first Source or
        /// SharedDescriptor entry. An Image entry does not stop the scan, so a later Source entry
        /// would replace it. A SharedDescriptor entry that is not an ImageDescriptor breaks out,
        /// leaving all content null.
        /// </summary>
        [Description("Constructor.")]
        internal ImageDescriptor(
            SerializationInfo info,
            StreamingContext context)
        {
            objectId = System.Guid.Empty;

            SerializationInfoEnumerator sie = info.GetEnumerator();
            if (sie != null)
            {
                while (sie.MoveNext())
                {
                    if (string.Compare(sie.Name, "Source", true, CultureInfo.InvariantCulture) == 0)
                    {
                        this.source = sie.Value as byte[];
                        this.image = null;
                        return;
                    }
                    else if (string.Compare(sie.Name, "Image", true, CultureInfo.InvariantCulture) == 0)
                    {
                        this.source = null;
                        this.image = sie.Value as Image;
                    }
                    else if (string.Compare(sie.Name, "SharedDescriptor", true, CultureInfo.InvariantCulture) == 0)
                    {
                        this.source = null;
                        this.image = null;
                        this.sharedDescriptor = sie.Value as ImageDescriptor;

                        if (this.sharedDescriptor == null)
                        {
                            break;
                        }

                        // Re-registers the reverse link so the restored target sends its property
                        // events to this instance.
                        if (this.sharedDescriptor.shareholders == null)
                        {
                            this.sharedDescriptor.shareholders = new Hashtable();
                        }

                        this.sharedDescriptor.shareholders[this] = true;

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// While true, OnPropertyChanged and OnPropertyChanging raise nothing and do not forward to
        /// shareholders.
        /// </summary>
        [Description("The deserializing flag for deserialization.")]
        private bool deserializing = false;

        /// <summary>
        /// disposed is set once Dispose has run. disposing is true only while Dispose runs and
        /// blocks re-entry; CancelShare also reads it on both sides of a link.
        /// </summary>
        private bool disposed = false;
        private bool disposing = false;

        [Description("The image for the image descriptor.")]
        private Image image = null;

        [Description("The unique object ID for the object.")]
        private Guid objectId = System.Guid.Empty;

        /// <summary>
        /// Outgoing link; when set, Image and Source read through it.
        /// </summary>
        private ImageDescriptor sharedDescriptor = null;
        /// <summary>
        /// Reverse links: keys are the descriptors sharing this one, values are always true.
        /// Created on first use.
        /// </summary>
        private Hashtable shareholders;

        [Description("The source byte array for the image descriptor.")]
        private byte[] source = null;

        /// <summary>
        /// Maps each file name to the descriptor that read that file. The entry is removed when
        /// that descriptor is disposed or its content changes.
        /// </summary>
        private static Hashtable loadedImages = new Hashtable();

        [Description("The PropertyChanged event, raised after any object property value has been changed.")]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        [Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanging;

        /// <summary>
        /// Breaks this descriptor's outgoing link. With copySharedValues it clones the target's own
        /// bytes and image, so it keeps showing the same content independently. The clone reads the
        /// target's fields, not its properties.
        /// </summary>
        protected void CancelShare(bool copySharedValues)
        {
            if (sharedDescriptor != null)
            {
                ImageDescriptor sd = sharedDescriptor;

                // A target that is disposing is iterating a copy of its keys and then drops the
                // whole table, so the removal is skipped.
                if (!sharedDescriptor.Disposing)
                {
                    sharedDescriptor.shareholders.Remove(this);
                }

                sharedDescriptor = null;

                // A descriptor that is itself being disposed needs no copy of content it is about
                // to drop.
                if ((copySharedValues) && (!Disposing))
                {
                    source = (sd.source == null) ? null : sd.source.Clone() as byte[];
                    image = (sd.image == null) ? null : sd.image.Clone() as Image;
                }
            }
        }

        /// <summary>
        /// Returns a new linked descriptor with its own id, not a deep copy of the bytes or image.
        /// </summary>
        [Description("Clones the image descriptor.")]
        public object Clone()
        {
            return this.CreateShare();
        }

        /// <summary>
        /// Follows links to their end, so the copy links to the root. Example: A links to B;
        /// A.CreateShare() returns C linked to B, and B's shareholders gain C.
        /// </summary>
        public ImageDescriptor CreateShare()
        {
            if (sharedDescriptor != null)
            {
                return sharedDescriptor.CreateShare();
            }

            ImageDescriptor idCopy = new ImageDescriptor();
            idCopy.sharedDescriptor = this;

            if (shareholders == null)
            {
                shareholders = new Hashtable();
            }

            shareholders[idCopy] = true;

            return idCopy;
        }

        [Description("Deserializes the object using the given archive.")]
        public virtual void Deserialize(
            StructuredDeserializationArchive archive)
        {
            // Reads the stored version, which must be within the given bounds; the value decides
            // the branches below.
            int version = archive.ReadVersion(1, 0, 0, 1);

            // In reference mode the stored id is restored. Otherwise the object gets a new id,
            // matching what Serialize wrote.
            if (archive.Context.SerializationMethod == SerializationMethod.Reference)
            {
                objectId = archive.ReadGuid();
            }
            else
            {
                objectId = System.Guid.NewGuid();
            }

            if (version >= DottedVersion.BuildVersion(1, 0, 0, 1))
            {
                this.sharedDescriptor =
                    archive.ReadObject() as ImageDescriptor;

                if (sharedDescriptor != null)
                {
                    if (this.sharedDescriptor.shareholders == null)
                    {
                        this.sharedDescriptor.shareholders = new Hashtable();
                    }

                    this.sharedDescriptor.shareholders[this] = true;
                }
            }

            // Content follows only when no link was read: a flag, then either a length and that
            // many bytes, or an image.
            if (this.sharedDescriptor == null)
            {
                bool hasSource = archive.ReadBoolean();
                if (hasSource)
                {
                    int size = archive.ReadInt32();
                    source = archive.ReadBytes(size);

                    image = null;
                }
                else
                {
                    source = null;
                    image = archive.ReadImage();
                }
            }
        }

        [Description("Disposes of the object.")]
        public virtual void Dispose()
        {
            // The body runs once. A call made while disposing, for example from an event handler,
            // skips it.
            if ((!disposed) && (!disposing))
            {
                disposing = true;

                // Removed first so a later load by the same name reads the file again instead of
                // linking to a disposed descriptor.
                RemoveFromLoadedImages();

                // Break the sharing relationship with the shared descriptor.
                CancelShare(false);

                // Break the sharing relationship with the shareholders.
                if (shareholders != null)
                {
                    // Shareholders get their own clones before the image is disposed and source is
                    // cleared below. The copy reflects this order.
                    ImageDescriptor[] ids = new ImageDescriptor[shareholders.Count];
                    shareholders.Keys.CopyTo(ids, 0);
                    foreach (ImageDescriptor id in ids)
                    {
                        id.CancelShare(true);
                    }

                    shareholders = null;
                }

                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }

                source = null;

                disposing = false;
            }

            // Set even when the body was skipped.
            disposed = true;
        }

        /// <summary>
        /// Compares through the Image and Source properties, which follow links and may decode
        /// bytes as a side effect. Example: D2 is loaded by the same name as D1. D1 has no link, so
        /// the first test fails. Source returns D1's array for both, and Image returns D1's cached
        /// image for both, so they compare equal.
        /// </summary>
        [Description("Tests whether the specified object is ImageDescriptor and is equivalent to this ImageDescriptor object.")]
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is ImageDescriptor))
            {
                return false;
            }

            // Two descriptors linked to the same target are equal without comparing content.
            if ((sharedDescriptor != null) &&
                (object.ReferenceEquals(sharedDescriptor, ((ImageDescriptor)obj).sharedDescriptor)))
            {
                return true;
            }

            // The byte arrays are compared by reference with !=, so when either is null both must
            // be null.
            if ((Source == null) || (((ImageDescriptor)obj).Source == null))
            {
                if (Source != ((ImageDescriptor)obj).Source)
                {
                    return false;
                }

                if (Image != null)
                {
                    return Image.Equals(((ImageDescriptor)obj).Image);
                }

                return ((ImageDescriptor)obj).Image == null;
            }

            if ((Image == null) || (((ImageDescriptor)obj).Image == null))
            {
                if (!object.ReferenceEquals(Image, ((ImageDescriptor)obj).Image))
                {
                    return false;
                }

                // Array Equals is reference equality, so identical bytes in two separate arrays do
                // not match.
                return (Source.Equals(((ImageDescriptor)obj).Source));
            }

            return ((Source.Equals(((ImageDescriptor)obj).Source)) &&
                    (Image.Equals(((ImageDescriptor)obj).Image)));
        }

        /// <summary>
        /// The hash comes from the base class per instance and does not depend on the content
        /// Equals compares.
        /// </summary>
        [Description("Returns the hash code for this instance.")]
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Changed goes to shareholders first, in reverse key order, and then to this object's
        /// handlers. Keys are copied to a list, so handlers that relink descriptors do not disturb
        /// the loop. Forwarding recurses through shareholders of shareholders.
        /// </summary>
        protected virtual void OnPropertyChanged(
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!Deserializing)
            {
                if (shareholders != null)
                {
                    ArrayList al = new ArrayList(shareholders.Keys);

                    for (int i = al.Count - 1; i >= 0; i--)
                    {
                        (al[i] as ImageDescriptor).OnPropertyChanged(e);
                    }
                }

                if (PropertyChanged != null)
                {
                    PropertyChanged(this, e);
                }
            }
        }

        /// <summary>
        /// Mirrors OnPropertyChanged: own handlers first, then shareholders in forward order. So
        /// shareholders see Changing after this object and Changed before it.
        /// </summary>
        protected virtual void OnPropertyChanging(
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!Deserializing)
            {
                if (PropertyChanging != null)
                {
                    PropertyChanging(this, e);
                }

                if (shareholders != null)
                {
                    ArrayList al = new ArrayList(shareholders.Keys);

                    for (int i = 0; i < al.Count; i++)
                    {
                        (al[i] as ImageDescriptor).OnPropertyChanging(e);
                    }
                }
            }
        }

        /// <summary>
        /// Both helpers build PropertyChangedEventArgs; the Changing path uses the same args type.
        /// </summary>
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventArgs e =
                new System.ComponentModel.PropertyChangedEventArgs(propertyName);

            OnPropertyChanged(e);
        }

        protected void RaisePropertyChangingEvent(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventArgs e =
                new System.ComponentModel.PropertyChangedEventArgs(propertyName);

            OnPropertyChanging(e);
        }

        /// <summary>
        /// The table is keyed by file name, which the descriptor does not keep. So it scans for
        /// this instance as a value and removes at most one entry.
        /// </summary>
        protected void RemoveFromLoadedImages()
        {
            lock (loadedImages)
            {
                object key = null;
                foreach (DictionaryEntry de in loadedImages)
                {
                    if (de.Value == this)
                    {
                        key = de.Key;
                        break;
                    }
                }

                if (key != null)
                {
                    loadedImages.Remove(key);
                }
            }
        }

        /// <summary>
        /// The cache entry is dropped so later loads of the file do not share rotated pixels.
        /// Clearing the link copies the target's content, so only this descriptor's own copy is
        /// rotated.
        /// </summary>
        public void RotateFlip(RotateFlipType rotateFlipType)
        {
            RemoveFromLoadedImages();

            // Throw away the shared descriptor (if any).
            this.SharedDescriptor = null;

            RaisePropertyChangingEvent("Image");
            this.Image.RotateFlip(rotateFlipType);
            // The bytes no longer match the rotated image, so only the Image is kept; Serialize
            // will then write the image.
            this.source = null;
            RaisePropertyChangedEvent("Image");
        }

        /// <summary>
        /// Same unlinking and cache removal as RotateFlip, but source is kept. Returns the value
        /// from Image.SelectActiveFrame.
        /// </summary>
        public int SelectActiveFrame(FrameDimension dimension, int frameIndex)
        {
            RemoveFromLoadedImages();

            // Throw away the shared descriptor (if any).
            this.SharedDescriptor = null;

            RaisePropertyChangingEvent("Image");

            int returnVal = this.Image.SelectActiveFrame(dimension, frameIndex);

            RaisePropertyChangedEvent("Image");

            return returnVal;
        }

        [Description("Serializes the object using the given archive.")]
        public virtual void Serialize(
            StructuredSerializationArchive archive)
        {
            // The layout written here is what Deserialize reads: optional id, link object, then
            // the content branch.
            archive.WriteVersion(1, 0, 0, 1);

            if (archive.Context.SerializationMethod == SerializationMethod.Reference)
            {
                archive.Write(this.objectId);
            }

            // A null link is written with Undefined method, which Deserialize reads back through
            // ReadObject as no link.
            archive.WriteObject(
                this.sharedDescriptor,
                this.sharedDescriptor == null ? SerializationMethod.Undefined : SerializationMethod.Reference);

            if (sharedDescriptor == null)
            {
                archive.Write(source != null);

                if (source != null)
                {
                    archive.Write(this.source.Length);
                    archive.Write(this.source);
                }
                else
                {
                    // An Image is written only when there are no bytes, so after a lazy decode the
                    // original bytes are saved, not the decoded image.
                    archive.Write(image);
                }
            }
        }

        [Description("Gets the object info for .NET serialization.")]
        [SecurityPermission(SecurityAction.LinkDemand,
          Flags = SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes exactly one of SharedDescriptor, Source or Image, the names the
            // SerializationInfo constructor looks for.
            if (SharedDescriptor != null)
            {
                info.AddValue("SharedDescriptor", sharedDescriptor);
            }
            else
            {
                if (Source != null)
                {
                    info.AddValue("Source", source);
                }
                else
                {
                    info.AddValue("Image", image);
                }
            }
        }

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

        [Browsable(false)]
        public bool Disposed
        {
            get
            {
                return this.disposed;
            }
        }

        [Browsable(false)]
        protected bool Disposing
        {
            get
            {
                return this.disposing;
            }
        }

        [Description("The image for the image descriptor.")]
        public Image Image
        {
            get
            {
                if (sharedDescriptor != null)
                {
                    return sharedDescriptor.Image;
                }

                // Decodes once and caches the result. source is kept, so later saves still write
                // the encoded bytes.
                if ((image == null) && (source != null))
                {
                    this.image = Image.FromStream(new MemoryStream(source), true);
                }

                return image;
            }

            set
            {
                // Unlinking comes first and raises SharedDescriptor events. After it, this.Image
                // is this descriptor's own copy.
                this.SharedDescriptor = null;

                if (!object.ReferenceEquals(value, this.Image))
                {
                    // Null is rejected only when it differs from the current image. Setting null
                    // while the image is already null does nothing.
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    RemoveFromLoadedImages();
                    // Changing is raised for Source then Image, and Changed in reverse, so
                    // handlers see the two updates nested.
                    RaisePropertyChangingEvent("Source");
                    RaisePropertyChangingEvent("Image");
                    this.source = null;
                    this.image = value;
                    RaisePropertyChangedEvent("Image");
                    RaisePropertyChangedEvent("Source");
                }
            }
        }

        [Browsable(false)]
        [Description("The unique object ID for the object.")]
        public Guid ObjectId
        {
            get
            {
                return this.objectId;
            }
        }

        [Browsable(false)]
        [Hookable(false)]
        [Recordable(true)]
        [Description("Reference to the ImageDescriptor shared by this object with other objects.")]
        public ImageDescriptor SharedDescriptor
        {
            get
            {
                return sharedDescriptor;
            }

            // Assigning null detaches and keeps copies of the content. Assigning a descriptor
            // detaches from the old target without copying and registers with the new one. Unlike
            // CreateShare, it does not follow the new target's own link, so reads may pass through
            // several descriptors.
            set
            {
                if (!object.ReferenceEquals(sharedDescriptor, value))
                {
                    RaisePropertyChangingEvent("SharedDescriptor");

                    if (value == null)
                    {
                        CancelShare(true);
                    }
                    else
                    {
                        CancelShare(false);
                        sharedDescriptor = value;
                        if (value.shareholders == null)
                        {
                            value.shareholders = new Hashtable();
                        }
                        value.shareholders[this] = true;
                    }

                    RaisePropertyChangedEvent("SharedDescriptor");
                }
            }
        }

        [Description("The source byte array for the image descriptor.")]
        public byte[] Source
        {
            get
            {
                if (sharedDescriptor != null)
                {
                    return sharedDescriptor.Source;
                }

                return source;
            }

            set
            {
                // Unlinking copies the shared bytes, so the comparison below is against this
                // descriptor's own clone.
                this.SharedDescriptor = null;

                // Compared by reference: a different array with the same bytes still counts as a
                // change.
                if (value != this.Source)
                {
                    if (value == null)
                    {
                        throw new ArgumentNullException("value");
                    }

                    RemoveFromLoadedImages();
                    this.RaisePropertyChangingEvent("Source");
                    this.RaisePropertyChangingEvent("Image");
                    // The cached image is cleared so the next Image read decodes the new bytes.
                    this.image = null;
                    this.source = value;
                    this.RaisePropertyChangedEvent("Image");
                    this.RaisePropertyChangedEvent("Source");
                }
            }
        }
    }
}
