using System;
using System.ComponentModel;

using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix
{
	[TypeConverter(typeof(PropertyBagEntryDescriptorConverter))]
	public sealed class PropertyBagEntryDescriptor : ICloneable, IComparable, IInlineSerialization
	{
		public PropertyBagEntryDescriptor()
		{
		}

		[Description("Constructor.")]
		private PropertyBagEntryDescriptor(StructuredDeserializationArchive archive)
		{
		}

		/// <summary>
		/// Unlike the Value setter, this accepts a null value; a null name fails on Length.
		/// </summary>
		public PropertyBagEntryDescriptor(Type containerType, string name, Type type, bool isRemovable,
			bool isEditable, object value)
		{
			if (containerType == null)
				throw new ArgumentNullException("containerType");

			if (!containerType.Equals(typeof(PropertyBag)) && !containerType.IsSubclassOf(typeof(PropertyBag)))
				throw new ArgumentException("Specified container type must inherit from PropertyBag", "containerType");

			if (type == null)
				throw new ArgumentNullException("type");

			if (name.Length == 0)
				throw new ArgumentNullException("name");

			this.containerType = containerType;
			this.name = name;
			this.type = type;
			this.isRemovable = isRemovable;
			this.isEditable = isEditable;
			this.value = value;
		}

		/// <summary>
		/// Memberwise copy: the clone shares the same Value object and Type references.
		/// </summary>
		public object Clone()
		{
			object shallowCopy = MemberwiseClone();

			return shallowCopy;
		}

		/// <summary>
		/// Orders by Name using string.CompareTo, which is culture-sensitive; any object that is
		/// not a descriptor sorts after this one.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (this == obj)
				return 0;

			if (obj is PropertyBagEntryDescriptor)
				return Name.CompareTo(((PropertyBagEntryDescriptor)obj).Name);

			return -1;
		}

		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			// ReadVersion returns the archive's version, which decides how the name was written.
			int mostRecentVersion = archive.ReadVersion(1, 0, 0, 1);

			containerType = archive.ReadType();

			if (mostRecentVersion >= DottedVersion.BuildVersion(1, 0, 0, 1))
				name = archive.ReadHashedString();
			else
				name = archive.ReadString();
			
			type = archive.ReadType();

			isRemovable = archive.ReadBoolean();
			isEditable = archive.ReadBoolean();

			// Reads the value written by WriteObject in Serialize.
			value = archive.ReadObject();
		}

		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			// The write order must match the read order in Deserialize.
			archive.WriteVersion(1, 0, 0, 1);

			archive.Write(containerType);
			archive.WriteHashedString(name);
			
			archive.Write(type);

			archive.Write(isRemovable);
			archive.Write(isEditable);

			archive.WriteObject(value, true);
		}

		private Type containerType;
		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;
		private bool isEditable;
		private bool isRemovable;
		private string name;
		private Type type;
		private object value;

		[Browsable(false)]
		[ReadOnly(true)]
		[Description("The type of property bag that will contain the property represented by this descriptor.")]
		public Type ContainerType
		{
			get
			{
				return containerType;
			}

			// Accepts only PropertyBag or types derived from it, as the constructor does.
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				if (!value.Equals(typeof(PropertyBag)) && !value.IsSubclassOf(typeof(PropertyBag)))
					throw new ArgumentException("Specified container type must inherit from PropertyBag", "value");

				containerType = value;
			}
		}

		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
			get
			{
				return deserializing;
			}

			set
			{
				deserializing = value;
			}
		}

		[Browsable(false)]
		[Description("Flag that specifies whether the property entry can be displayed and edited when a property bag instance is displayed in PropertyGrid.")]
		public bool IsEditable
		{
			get
			{
				return isEditable;
			}

			set
			{
				isEditable = value;
			}
		}

		[Browsable(false)]
		[Description("Flag that specifies whether the property entry can be removed from the property bag.")]
		public bool IsRemovable
		{
			get
			{
				return isRemovable;
			}

			set
			{
				isRemovable = value;
			}
		}

		[Description("Property name")]
		[ReadOnly(true)]
		public string Name
		{
			get
			{
				return name;
			}

			// Rejects both null and empty names.
			set
			{
				if (value == null || value.Length == 0)
					throw new ArgumentNullException("value");

				name = value;
			}
		}

		[Description("Property type")]
		[ReadOnly(true)]
		public Type Type
		{
			get
			{
				return type;
			}

			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				type = value;
			}
		}

		[Description("Property value")]
		public object Value
		{
			get
			{
				return value;
			}
			// Rejects null, although the constructor and Deserialize can leave the value null.
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				this.value = value;
			}
		}
	}
}
