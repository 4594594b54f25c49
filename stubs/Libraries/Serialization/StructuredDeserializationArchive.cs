// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Text;

	/// <summary>
	/// Reads what a StructuredSerializationArchive wrote, in the same order, re-creating objects
	/// through the constructor their class declares taking this archive (or a parameterless one).
	/// </summary>
	public class StructuredDeserializationArchive
	{
		private readonly Stream stream;
		private readonly BinaryReader reader;
		private readonly SerializationArchiveContext context;
		private readonly List<Type> typeTable = new List<Type>();
		private readonly List<string> hashedStrings = new List<string>();

		/// <summary>Creates an archive reading from the stream's current position.</summary>
		public StructuredDeserializationArchive(Stream stream, SerializationArchiveContext context)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			this.stream = stream;
			this.reader = new BinaryReader(stream, Encoding.UTF8);
			this.context = context ?? new SerializationArchiveContext(null, null, SerializationMethod.Undefined);
		}

		/// <summary>What the archive knows about the object being read.</summary>
		public SerializationArchiveContext Context
		{
			get { return context; }
		}

		/// <summary>The stream read from (seekable for storage files).</summary>
		public Stream Stream
		{
			get { return stream; }
		}

		/// <summary>
		/// Reads a format version written by WriteVersion and returns it packed (DottedVersion).
		/// A version newer than <paramref name="major"/>.<paramref name="minor"/>.<paramref name="build"/>.<paramref name="revision"/>,
		/// the newest this reader knows, is refused.
		/// </summary>
		public int ReadVersion(byte major, byte minor, byte build, byte revision)
		{
			int stored = reader.ReadInt32();
			int known = DottedVersion.BuildVersion(major, minor, build, revision);
			if ((uint)stored > (uint)known)
				throw new SerializationException("The stored data has version " + DottedVersion.ToString(stored) + ", newer than the supported " + DottedVersion.ToString(known));
			return stored;
		}

		public bool ReadBoolean() { return reader.ReadBoolean(); }
		public byte ReadByte() { return reader.ReadByte(); }
		public short ReadInt16() { return reader.ReadInt16(); }
		public int ReadInt32() { return reader.ReadInt32(); }
		public long ReadInt64() { return reader.ReadInt64(); }
		public float ReadSingle() { return reader.ReadSingle(); }
		public double ReadDouble() { return reader.ReadDouble(); }

		/// <summary>Reads exactly <paramref name="count"/> raw bytes.</summary>
		public byte[] ReadBytes(int count)
		{
			byte[] bytes = reader.ReadBytes(count);
			if (bytes.Length != count)
				throw new EndOfStreamException();
			return bytes;
		}

		/// <summary>Reads raw bytes into a buffer; returns the number read.</summary>
		public int Read(byte[] buffer, int offset, int count)
		{
			return DocumentStream.ReadFully(stream, buffer, offset, count);
		}

		/// <summary>Reads a string written by Write(string).</summary>
		public string ReadString()
		{
			int length = reader.ReadInt32();
			if (length < 0)
				return null;
			return Encoding.UTF8.GetString(ReadBytes(length));
		}

		/// <summary>Reads a Guid.</summary>
		public Guid ReadGuid()
		{
			return new Guid(ReadBytes(16));
		}

		/// <summary>Reads a color written by Write(Color).</summary>
		public Color ReadColor()
		{
			switch ((ColorKind)reader.ReadByte())
			{
				case ColorKind.Empty:
					return Color.Empty;
				case ColorKind.Known:
					return Color.FromKnownColor((KnownColor)reader.ReadInt32());
				case ColorKind.Named:
				{
					string name = ReadString();
					int argb = reader.ReadInt32();
					Color named = Color.FromName(name);
					return named.IsKnownColor || named.IsNamedColor && named.ToArgb() == argb ? named : Color.FromArgb(argb);
				}
				case ColorKind.Argb:
					return Color.FromArgb(reader.ReadInt32());
				default:
					throw new SerializationException("Invalid color record");
			}
		}

		/// <summary>Reads an image (or null).</summary>
		public Image ReadImage()
		{
			int length = reader.ReadInt32();
			if (length < 0)
				return null;
			// The memory stream stays with the image: GDI+ reads from it for the image's lifetime.
			return Image.FromStream(new MemoryStream(ReadBytes(length)));
		}

		/// <summary>Reads a type (or null); a type that cannot be found reads as null.</summary>
		public Type ReadType()
		{
			if (!reader.ReadBoolean())
				return null;
			string assemblyName = ReadString();
			string typeName = ReadString();
			return TypeResolver.Resolve(context.SerializationStorage, assemblyName, typeName, null, false);
		}

		/// <summary>Reads a Size.</summary>
		public Size ReadSize()
		{
			int width = reader.ReadInt32();
			int height = reader.ReadInt32();
			return new Size(width, height);
		}

		/// <summary>Reads a PointF.</summary>
		public PointF ReadPointF()
		{
			float x = reader.ReadSingle();
			float y = reader.ReadSingle();
			return new PointF(x, y);
		}

		/// <summary>Reads a string written by WriteHashedString.</summary>
		public string ReadHashedString()
		{
			int index = reader.ReadInt32();
			if (index < 0)
				return null;
			if (index < hashedStrings.Count)
				return hashedStrings[index];
			if (index != hashedStrings.Count)
				throw new SerializationException("Invalid string table index " + index);
			string value = ReadString();
			hashedStrings.Add(value);
			return value;
		}

		/// <summary>Reads an object written by WriteObject (null, a value or a shared instance).</summary>
		public object ReadObject()
		{
			return ReadObject(null);
		}

		/// <summary>
		/// Reads an object; a structured or inline object is read into <paramref name="existing"/>
		/// when that is given.
		/// </summary>
		internal object ReadObject(object existing)
		{
			ArchiveTag tag = (ArchiveTag)reader.ReadByte();
			switch (tag)
			{
				case ArchiveTag.Null:
					return null;

				case ArchiveTag.Primitive:
					return ReadPrimitive((TypeCode)reader.ReadByte());

				case ArchiveTag.Enum:
				{
					Type type = ReadTypeRecord();
					long value = reader.ReadInt64();
					return type != null && type.IsEnum ? Enum.ToObject(type, value) : null;
				}

				case ArchiveTag.InlineBackReference:
				{
					int sharedId = reader.ReadInt32();
					RequireStorage();
					// Null when the first occurrence was in data skipped on reading (an unknown type).
					return context.SerializationStorage.GetInlineReadObject(sharedId);
				}

				case ArchiveTag.Inline:
				case ArchiveTag.InlineShared:
				{
					int sharedId = tag == ArchiveTag.InlineShared ? reader.ReadInt32() : -1;
					SerializationMethod method = (SerializationMethod)reader.ReadByte();
					Type type = ReadTypeRecord();
					int length = reader.ReadInt32();
					long end = stream.Position + length;
					if (type == null && existing == null)
					{
						stream.Position = end;
						return null;
					}
					SerializationMethod outer = context.SerializationMethod;
					context.SerializationMethod = method;
					try
					{
						object instance = existing ?? CreateInstance(type);
						if (sharedId >= 0 && context.SerializationStorage != null)
							context.SerializationStorage.SetInlineReadObject(sharedId, instance);
						DeserializeInline(instance);
						return instance;
					}
					finally
					{
						context.SerializationMethod = outer;
						stream.Position = end;
					}
				}

				case ArchiveTag.Reference:
				{
					Guid id = ReadGuid();
					RequireStorage();
					return context.SerializationStorage.ReadReferenceObject(id, context);
				}

				case ArchiveTag.Structured:
				{
					Guid id = ReadGuid();
					RequireStorage();
					return context.SerializationStorage.ReadStructuredObject(id, existing as IStructuredSerialization);
				}

				case ArchiveTag.Formatter:
				case ArchiveTag.FormatterTolerant:
				{
					int length = reader.ReadInt32();
					byte[] blob = ReadBytes(length);
					try
					{
						BinaryFormatter formatter = new BinaryFormatter();
						formatter.Binder = new StorageBinder(context.SerializationStorage);
						return formatter.Deserialize(new MemoryStream(blob));
					}
					catch (Exception) when (tag == ArchiveTag.FormatterTolerant)
					{
						return null;
					}
				}

				case ArchiveTag.ValueFields:
				{
					Type type = ReadTypeRecord();
					int count = reader.ReadInt32();
					object instance = type != null ? Activator.CreateInstance(type) : null;
					for (int i = 0; i < count; i++)
					{
						string name = ReadHashedString();
						object fieldValue = ReadObject();
						if (instance == null)
							continue;
						FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
						if (field != null && (fieldValue == null ? !field.FieldType.IsValueType : field.FieldType.IsInstanceOfType(fieldValue)))
							field.SetValue(instance, fieldValue);
					}
					return instance;
				}

				case ArchiveTag.Regex:
				{
					string pattern = ReadString();
					System.Text.RegularExpressions.RegexOptions options = (System.Text.RegularExpressions.RegexOptions)reader.ReadInt32();
					return new System.Text.RegularExpressions.Regex(pattern, options);
				}

				default:
					throw new SerializationException("Invalid object record " + (int)tag + " at position " + (stream.Position - 1));
			}
		}

		/// <summary>Fills an inline object, with its Deserializing flag set meanwhile.</summary>
		internal void DeserializeInline(object instance)
		{
			IInlineSerialization inline = instance as IInlineSerialization;
			IReferenceSerialization reference = instance as IReferenceSerialization;
			if (inline != null)
			{
				inline.Deserializing = true;
				try { inline.Deserialize(this); }
				finally { inline.Deserializing = false; }
			}
			else if (reference != null)
			{
				reference.Deserializing = true;
				try { reference.Deserialize(this); }
				finally { reference.Deserializing = false; }
			}
			else
				throw new SerializationException("The type " + instance.GetType().FullName + " cannot be read from a structured archive");
		}

		private object ReadPrimitive(TypeCode code)
		{
			switch (code)
			{
				case TypeCode.Boolean: return reader.ReadBoolean();
				case TypeCode.Char: return (char)reader.ReadUInt16();
				case TypeCode.SByte: return reader.ReadSByte();
				case TypeCode.Byte: return reader.ReadByte();
				case TypeCode.Int16: return reader.ReadInt16();
				case TypeCode.UInt16: return reader.ReadUInt16();
				case TypeCode.Int32: return reader.ReadInt32();
				case TypeCode.UInt32: return reader.ReadUInt32();
				case TypeCode.Int64: return reader.ReadInt64();
				case TypeCode.UInt64: return reader.ReadUInt64();
				case TypeCode.Single: return reader.ReadSingle();
				case TypeCode.Double: return reader.ReadDouble();
				case TypeCode.Decimal: return reader.ReadDecimal();
				case TypeCode.DateTime: return DateTime.FromBinary(reader.ReadInt64());
				case TypeCode.String: return ReadString();
				default: throw new SerializationException("Invalid primitive record " + (int)code);
			}
		}

		/// <summary>
		/// Reads a type written by WriteTypeRecord. A type that cannot be bound gives the storage's
		/// last-chance handler a try; null when nothing can stand in for it.
		/// </summary>
		internal Type ReadTypeRecord()
		{
			int index = reader.ReadInt32();
			if (index >= 0 && index < typeTable.Count)
				return typeTable[index];
			if (index != typeTable.Count)
				throw new SerializationException("Invalid type table index " + index);
			string assemblyName = ReadString();
			string typeName = ReadString();
			int baseCount = reader.ReadInt32();
			string[] baseNames = new string[baseCount];
			for (int i = 0; i < baseCount; i++)
				baseNames[i] = ReadString();
			Type type = TypeResolver.Resolve(context.SerializationStorage, assemblyName, typeName, baseNames, true);
			typeTable.Add(type);
			return type;
		}

		/// <summary>
		/// Creates an instance to be filled: through the constructor the type declares taking a
		/// StructuredDeserializationArchive, else a parameterless one, else without a constructor.
		/// </summary>
		internal object CreateInstance(Type type)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			ConstructorInfo archiveConstructor = type.GetConstructor(flags, null, new Type[] { typeof(StructuredDeserializationArchive) }, null);
			try
			{
				if (archiveConstructor != null)
					return archiveConstructor.Invoke(new object[] { this });
				if (type.IsValueType)
					return Activator.CreateInstance(type);
				ConstructorInfo defaultConstructor = type.GetConstructor(flags, null, Type.EmptyTypes, null);
				if (defaultConstructor != null)
					return defaultConstructor.Invoke(new object[0]);
			}
			catch (TargetInvocationException e)
			{
				throw new SerializationException("Failed to create an instance of " + type.FullName + ": " + e.InnerException.Message, e.InnerException);
			}
			if (type.IsAbstract)
				throw new SerializationException("Cannot create an instance of the abstract type " + type.FullName);
			return FormatterServices.GetUninitializedObject(type);
		}

		private void RequireStorage()
		{
			if (context.SerializationStorage == null)
				throw new SerializationException("The archive needs a serialization storage to read shared objects");
		}

		/// <summary>Binds the .NET formatter's type names through the storage's resolution.</summary>
		private sealed class StorageBinder : SerializationBinder
		{
			private readonly SerializationStorage storage;

			public StorageBinder(SerializationStorage storage)
			{
				this.storage = storage;
			}

			public override Type BindToType(string assemblyName, string typeName)
			{
				return TypeResolver.Resolve(storage, assemblyName, typeName, null, false);
			}
		}
	}
}
