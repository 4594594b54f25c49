using System;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Library
{
	[Description("Library Object Descriptor class.")]
	public class LibraryObjectDescriptor : IInlineSerialization
	{
        [Description("The deserializing flag for deserialization.")]
        private bool deserializing = false;

        [Description("The object name for the object.")]
        private string name;

        [Description("The object ID for the library object.")]
        private Guid objectId;
        
		[Description("The time stamp for the object.")]
        private DateTime timeStamp;

		[Description("The object title for the object.")]
        private string title;

        [Description("The type of library object this represents.")]
        private LibraryObjectType type;

		[Description("Constructor.")]
		public LibraryObjectDescriptor(Library library)
		{
			// These defaults are overwritten straight away by SetLibraryObject, which dereferences
			// the library, so a null argument throws NullReferenceException there.
			this.objectId = Guid.Empty;
			this.timeStamp = DateTime.MinValue;
			SetLibraryObject(library);
		}

		[Description("Constructor.")]
		public LibraryObjectDescriptor(Template template)
		{
			this.objectId = Guid.Empty;
			this.timeStamp = DateTime.MinValue;
			SetTemplateObject(template);
		}

		[Description("Constructor.")]
		protected LibraryObjectDescriptor(StructuredDeserializationArchive archive)
		{
			this.objectId = Guid.Empty;
			this.timeStamp = DateTime.MinValue;
		}
		
		[Description("Deserializes the object using the given archive.")]
        public virtual void Deserialize(StructuredDeserializationArchive archive)
		{
			// The reads below must keep the exact order Serialize writes: type byte, Guid, name,
			// title, then ticks.
			int version = archive.ReadVersion(1, 0, 0, 1);
			// Casting a byte to the enum does not validate it, so an unknown byte gives an
			// undefined LibraryObjectType value, not an error.
			this.type = (LibraryObjectType) archive.ReadByte();
			this.objectId = archive.ReadGuid();
			this.name = archive.ReadString();
			this.title = archive.ReadString();
            if (version >= DottedVersion.BuildVersion(1, 0, 0, 1))
            {
                // A DateTime built from ticks has Kind Unspecified, so a Local or Utc kind from
                // before saving is not restored.
                this.timeStamp = new DateTime(archive.ReadInt64());
            }
            else
            {
				this.timeStamp = DateTime.MinValue;
            }
		}
		
		[Description("Serializes the object using the given archive.")]
        public virtual void Serialize(StructuredSerializationArchive archive)
		{
			// When a field is added, raise this version and gate its read in Deserialize the same
			// way the timestamp is gated.
			archive.WriteVersion(1, 0, 0, 1);
			archive.Write((byte) this.type);
			archive.Write(this.objectId);
			archive.Write(this.name);
			archive.Write(this.title);
			archive.Write(this.timeStamp.Ticks);
		}

		[Description("Resets the descriptor for the given library.")]
		public void SetLibraryObject(Library library)
		{
			this.type = LibraryObjectType.Library;
			this.objectId = library.ObjectId;
			this.name = library.Name;
			this.title = library.Title;
			// A null title becomes "", so Title is never null after this call; Name is copied as
			// is and may be null.
			if (this.title == null)
			{
				this.title = "";
			}
			this.timeStamp = library.TimeStamp;
		}

		[Description("Resets the descriptor for the given template.")]
		public void SetTemplateObject(Template template)
		{
			// This mirrors SetLibraryObject, except that the type is Template.
			this.type = LibraryObjectType.Template;
			this.objectId = template.ObjectId;
			this.name = template.Name;
			this.title = template.Title;
			if (this.title == null)
			{
				this.title = "";
			}
			this.timeStamp = template.TimeStamp;
		}

		[Browsable(false), Description("The deserializing flag for the object.")]
        public bool Deserializing
		{
			set
			{
				this.deserializing = value;
			}
			get
			{
				return this.deserializing;
			}
		}

		[Description("The object name for the object.")]
        public string Name
		{
			get
			{
				return this.name;
			}
		}

		[Description("The object ID for the library object.")]
        public Guid ObjectId
		{
			get
			{
				return this.objectId;
			}
		}
        
		[Description("The timestamp for the object.")]
        public DateTime TimeStamp
		{
			get
			{
				return this.timeStamp;
			}
		}

		[Description("The object title for the object.")]
        public string Title
		{
			get
			{
				return this.title;
			}
		}
        
		[Description("The type of library object this represents.")]
        public LibraryObjectType Type
		{
			get
			{
				return this.type;
			}
		}
	}
}
