using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Generic;
using IxdaLio.ToolboxCore;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// This class represents a collection of resize handles that can be used
	/// by an Element to resize itself.
	/// </summary>
	[ContentsHookable(false), Editor(typeof(ExtendedCollectionEditor), typeof(UITypeEditor))]
	public sealed class ResizeHandleCollection: ExtendedCollectionBase, ICloneable
    {
		// The owner element of the resize handle list.
		private Element owner;
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">The owner element.</param>
		public ResizeHandleCollection(Element owner): base(false)
        {
            // An owner is required here, but the parameterless and deserialization constructors
            // leave it null until Owner is set.
            if (owner == null)
            {
                throw (new ArgumentNullException("owner"));
            }
            this.owner = owner;
        }
		/// <summary>
		/// Empty Constructor.
		/// </summary>
		public ResizeHandleCollection(): base(false)
        {
        }
		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		private ResizeHandleCollection(StructuredDeserializationArchive archive): base(archive)
        {
            RaiseRefreshOnItemPropertyChanged = false;
        }
		/// <summary>
		/// Adds a resize handle to the list.
		/// </summary>
		/// <param name="resizeHandle">The handle to add.</param>
		/// <returns>The index position of the element.</returns>
		public int Add(ResizeHandle resizeHandle)
        {
            return (List.Add(resizeHandle));
        }
		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public object Clone()
        {
            // The clone shares the same owner. Adding the copied handles calls InitializeItem,
            // which sets that owner on each of them.
            ResizeHandleCollection clone = new ResizeHandleCollection();
            clone.owner = owner;

            foreach (ResizeHandle resizeHandle in this)
            {
                ResizeHandle resizeHandleClone = (ResizeHandle)resizeHandle.Clone();
                clone.Add(resizeHandleClone);
            }
            return (clone);
        }
		/// <summary>
		/// Whether the list contains a resize handle.
		/// </summary>
		/// <param name="resizeHandle">The handle to check.</param>
		/// <returns>Boolean indicating whether the handle is present in the list.</returns>
		public bool Contains(ResizeHandle resizeHandle)
        {
            return (List.Contains(resizeHandle));
        }
		/// <summary>
		/// Copies the resize handle list into an array.
		/// </summary>
		/// <param name="array">The array to copy into.</param>
		/// <param name="index">The position to copy the list at.</param>
		public void CopyTo(ResizeHandle[] array, int index)
        {
            List.CopyTo(array, index);
        }

		/// <summary>
		/// Deserializes extra data for the collection.
		/// </summary>
		[Description("Serializes extra data for the collection.")]
		protected override void DeserializeExtraData(StructuredDeserializationArchive archive)
        {
            base.DeserializeExtraData(archive);
            archive.ReadVersion(1, 0, 0, 0);
            // The owner is read after the base data, in the same order that SerializeExtraData
            // writes it.
            owner = (archive.ReadObject() as Element);
        }
		/// <summary>
		/// Disposes the object.
		/// </summary>
		public override void Dispose()
        {
            try
            {
                if (!Disposed)
                {
                    owner = null;
                }
            }
            finally
            {
                base.Dispose();
            }
        }
		/// <summary>
		/// Gets the index of a resize handle in the list.
		/// </summary>
		/// <param name="resizeHandle">The resize handle to look-up.</param>
		/// <returns>The index of the list.</returns>
		public int IndexOf(ResizeHandle resizeHandle)
        {
            return (List.IndexOf(resizeHandle));
        }
		/// <summary>
		/// Called by the framework to initialize an item after it is added to the list.
		/// </summary>
		/// <param name="item">The item initialized.</param>
		protected override void InitializeItem(object item)
        {
            base.InitializeItem(item);
            // Each added handle is tied to this collection's owner, which may be null.
            if (item is ResizeHandle)
            {
                (item as ResizeHandle).SetOwner(Owner);
            }
        }
		/// <summary>
		/// Inserts a resize handle in the list.
		/// </summary>
		/// <param name="index">The position to insert at.</param>
		/// <param name="resizeHandle">The resize handle to insert.</param>
		public void Insert(int index, ResizeHandle resizeHandle)
        {
            List.Insert(index, resizeHandle);
        }
		/// <summary>
		/// Called by the framework to validate items.
		/// </summary>
		/// <param name="value">The item to validate.</param>
        protected override void OnValidate(object value)
        {
            base.OnValidate(value);

            if (!(value is ResizeHandle))
            {
                throw (new Exception("This collection only handles items of ResizeHandle type"));
            }
        }
		/// <summary>
		/// Removes a resize handle from the collection.
		/// </summary>
		/// <param name="resizeHandle">The resize handle to remove.</param>
        public void Remove(ResizeHandle resizeHandle)
        {
            // Handles that are not in the list are ignored, so removing one twice does nothing.
            if (Contains(resizeHandle))
            {
                List.Remove(resizeHandle);
            }
        }
		/// <summary>
		/// Called by the framework to reset an item in the collection.
		/// </summary>
		/// <param name="item">The item to reset.</param>
		protected override void ResetItem(object item)
        {
            if (item is ResizeHandle)
            {
                ResizeHandle rs = (item as ResizeHandle);
                // The owner is cleared only if the handle still belongs to this collection's
                // owner, so a handle that has already moved to another element is left alone.
                if (ReferenceEquals(rs.Owner, Owner))
                {
                    rs.SetOwner(null);
                }
            }
            base.ResetItem(item);
        }
		/// <summary>
		/// Serializes extra data for the collection.
		/// </summary>
		[Description("Serializes extra data for the collection.")]
		protected override void SerializeExtraData(StructuredSerializationArchive archive)
        {
            base.SerializeExtraData(archive);
            archive.WriteVersion(1, 0, 0, 0);
            archive.WriteObject(owner);
        }

		#region Properties
		/// <summary>
		/// Gets the owner of the object.
		/// </summary>
		/// <value>The object owner.</value>
		protected override BaseObject BaseObjectOwner
        {
            get
            {
                return (Owner);
            }
        }
		/// <summary>
		/// Gets a specific resize handle in the collection.
		/// </summary>
		/// <value>The resize handle.</value>
        public ResizeHandle this[int index]
        {
            get
            {
                return (List[index] as ResizeHandle);
            }
            set
            {
                List[index] = value;
            }
        }
		/// <summary>
		/// Gets the owner of the collection.
		/// </summary>
		/// <value>The element owner.</value>
		[Hookable(false), Recordable(false), Browsable(false)]
        public Element Owner
        {
            get
            {
                return (owner);
            }
            set
            {
                if (!ReferenceEquals(owner, value))
                {
                    owner = value;
                    // Setting each handle's Owner moves it into the new owner's ResizeHandles and
                    // out of the old one's, so this collection can change while the handles are
                    // visited; a copy of the list is enumerated instead.
                    ResizeHandle[] handles = new ResizeHandle[List.Count];
                    CopyTo(handles, 0);
                    foreach (ResizeHandle p in handles)
                    {
                        p.Owner = owner;
                    }
                }
            }
        }
        #endregion
    }
}
