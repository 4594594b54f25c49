// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Reflection;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Text;

	/// <summary>
	/// Writes values and object graphs to a stream. Plain values are written as by a
	/// BinaryWriter (little-endian, fixed sizes); strings, colors, images, types and objects have
	/// their own encodings, read back by StructuredDeserializationArchive.
	/// </summary>
	public class StructuredSerializationArchive
	{
		private readonly Stream stream;
		private readonly BinaryWriter writer;
		private readonly SerializationArchiveContext context;
		private readonly Dictionary<Type, int> typeTable = new Dictionary<Type, int>();
		private readonly Dictionary<string, int> hashedStrings = new Dictionary<string, int>(StringComparer.Ordinal);

		/// <summary>Creates an archive writing at the stream's current position.</summary>
		public StructuredSerializationArchive(Stream stream, SerializationArchiveContext context)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			this.stream = stream;
			this.writer = new BinaryWriter(stream, Encoding.UTF8);
			this.context = context ?? new SerializationArchiveContext(null, null, SerializationMethod.Undefined);
		}

		/// <summary>What the archive knows about the object being written.</summary>
		public SerializationArchiveContext Context
		{
			get { return context; }
		}

		/// <summary>The stream written to.</summary>
		public Stream Stream
		{
			get { return stream; }
		}

		/// <summary>Writes a format version (read back by ReadVersion).</summary>
		public void WriteVersion(byte major, byte minor, byte build, byte revision)
		{
			writer.Write(DottedVersion.BuildVersion(major, minor, build, revision));
		}

		public void Write(bool value) { writer.Write(value); }
		public void Write(byte value) { writer.Write(value); }
		public void Write(short value) { writer.Write(value); }
		public void Write(int value) { writer.Write(value); }
		public void Write(long value) { writer.Write(value); }
		public void Write(float value) { writer.Write(value); }
		public void Write(double value) { writer.Write(value); }

		/// <summary>Writes raw bytes (no length: the reader asks for a count).</summary>
		public void Write(byte[] value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			writer.Write(value);
		}

		/// <summary>Writes part of a byte array as raw bytes.</summary>
		public void Write(byte[] value, int offset, int count)
		{
			writer.Write(value, offset, count);
		}

		/// <summary>Writes a string; null is kept apart from "".</summary>
		public void Write(string value)
		{
			if (value == null)
			{
				writer.Write(-1);
				return;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			writer.Write(bytes.Length);
			writer.Write(bytes);
		}

		/// <summary>Writes a Guid as its 16 bytes.</summary>
		public void Write(Guid value)
		{
			writer.Write(value.ToByteArray());
		}

		/// <summary>Writes a color, keeping Empty, known and named colors as such.</summary>
		public void Write(Color value)
		{
			if (value.IsEmpty)
				writer.Write((byte)ColorKind.Empty);
			else if (value.IsKnownColor)
			{
				writer.Write((byte)ColorKind.Known);
				writer.Write((int)value.ToKnownColor());
			}
			else if (value.IsNamedColor)
			{
				writer.Write((byte)ColorKind.Named);
				Write(value.Name);
				writer.Write(value.ToArgb());
			}
			else
			{
				writer.Write((byte)ColorKind.Argb);
				writer.Write(value.ToArgb());
			}
		}

		/// <summary>Writes an image (or null) as encoded image bytes.</summary>
		public void Write(Image value)
		{
			if (value == null)
			{
				writer.Write(-1);
				return;
			}
			byte[] bytes = EncodeImage(value);
			writer.Write(bytes.Length);
			writer.Write(bytes);
		}

		/// <summary>Writes a type (or null) by its assembly and full name.</summary>
		public void Write(Type value)
		{
			writer.Write(value != null);
			if (value != null)
			{
				Write(value.Assembly.FullName);
				Write(value.FullName);
			}
		}

		/// <summary>Writes a Size as width, height.</summary>
		public void Write(Size value)
		{
			writer.Write(value.Width);
			writer.Write(value.Height);
		}

		/// <summary>Writes a PointF as x, y.</summary>
		public void Write(PointF value)
		{
			writer.Write(value.X);
			writer.Write(value.Y);
		}

		/// <summary>
		/// Writes a string through the archive's string table: the text is written the first time
		/// only, later occurrences cost an index.
		/// </summary>
		public void WriteHashedString(string value)
		{
			if (value == null)
			{
				writer.Write(-1);
				return;
			}
			int index;
			if (hashedStrings.TryGetValue(value, out index))
			{
				writer.Write(index);
				return;
			}
			index = hashedStrings.Count;
			hashedStrings.Add(value, index);
			writer.Write(index);
			Write(value);
		}

		/// <summary>Writes an object (or null), the archive choosing how from its interfaces.</summary>
		public void WriteObject(object value)
		{
			WriteObject(value, SerializationMethod.Undefined, false);
		}

		/// <summary>
		/// Writes an object; with <paramref name="storeInSibling"/> a value that needs the .NET
		/// formatter is stored as a self-contained block that a reader skips (reading null) when its
		/// type can no longer be loaded.
		/// </summary>
		public void WriteObject(object value, bool storeInSibling)
		{
			WriteObject(value, SerializationMethod.Undefined, storeInSibling);
		}

		/// <summary>Writes an object with the given method.</summary>
		public void WriteObject(object value, SerializationMethod method)
		{
			WriteObject(value, method, false);
		}

		private void WriteObject(object value, SerializationMethod method, bool storeInSibling)
		{
			if (value == null)
			{
				writer.Write((byte)ArchiveTag.Null);
				return;
			}

			SerializationStorage storage = context.SerializationStorage;
			if (storage != null && storage.ServiceProvider != null)
				method = storage.ServiceProvider.SelectSerializationMethod(value, method);

			Type type = value.GetType();
			IStructuredSerialization structured = value as IStructuredSerialization;
			IReferenceSerialization reference = value as IReferenceSerialization;
			IInlineSerialization inline = value as IInlineSerialization;

			if (structured != null && method != SerializationMethod.Copy)
			{
				RequireStorage(type);
				writer.Write((byte)ArchiveTag.Structured);
				Write(structured.ObjectId);
				storage.WriteStructuredObject(structured, false);
				return;
			}

			if (reference != null && method != SerializationMethod.Copy && (inline == null || method != SerializationMethod.Undefined))
			{
				RequireStorage(type);
				SerializationMethod stored = (inline != null && method != SerializationMethod.Reference)
					? SerializationMethod.UsingReferenceDictionary
					: SerializationMethod.Reference;
				writer.Write((byte)ArchiveTag.Reference);
				Write(reference.ObjectId);
				storage.WriteReferenceObject(reference, stored, context, false);
				return;
			}

			if (inline != null || reference != null)
			{
				// Within one save operation an inline object (not a structure, not a copy) is
				// written once; its other occurrences refer back to it.
				int sharedId = -1;
				if (storage != null && method != SerializationMethod.Copy && !type.IsValueType)
				{
					bool known;
					sharedId = storage.GetInlineWriteId(value, out known);
					if (known)
					{
						writer.Write((byte)ArchiveTag.InlineBackReference);
						writer.Write(sharedId);
						return;
					}
				}
				if (sharedId >= 0)
				{
					writer.Write((byte)ArchiveTag.InlineShared);
					writer.Write(sharedId);
				}
				else
					writer.Write((byte)ArchiveTag.Inline);
				writer.Write((byte)method);
				WriteTypeRecord(type);
				long lengthPosition = stream.Position;
				writer.Write(0);
				SerializationMethod outer = context.SerializationMethod;
				context.SerializationMethod = method;
				try
				{
					if (inline != null)
						inline.Serialize(this);
					else
						reference.Serialize(this);
				}
				finally
				{
					context.SerializationMethod = outer;
				}
				writer.Flush();
				long end = stream.Position;
				stream.Position = lengthPosition;
				writer.Write((int)(end - lengthPosition - 4));
				writer.Flush();
				stream.Position = end;
				return;
			}

			if (type.IsEnum)
			{
				writer.Write((byte)ArchiveTag.Enum);
				WriteTypeRecord(type);
				writer.Write(Convert.ToInt64(value, System.Globalization.CultureInfo.InvariantCulture));
				return;
			}

			TypeCode code = Type.GetTypeCode(type);
			if (code != TypeCode.Object && code != TypeCode.Empty && code != TypeCode.DBNull)
			{
				writer.Write((byte)ArchiveTag.Primitive);
				writer.Write((byte)code);
				WritePrimitive(code, value);
				return;
			}

			// A regular expression is kept as its pattern and options (not every runtime can
			// serialize the Regex class itself).
			System.Text.RegularExpressions.Regex regex = value as System.Text.RegularExpressions.Regex;
			if (regex != null && type == typeof(System.Text.RegularExpressions.Regex))
			{
				writer.Write((byte)ArchiveTag.Regex);
				Write(regex.ToString());
				writer.Write((int)regex.Options);
				return;
			}

			// A structure that has no archive interface and is not marked serializable is stored
			// field by field, each field by name, so it reads back even when fields are added.
			if (type.IsValueType && !type.IsSerializable && !typeof(ISerializable).IsAssignableFrom(type))
			{
				writer.Write((byte)ArchiveTag.ValueFields);
				WriteTypeRecord(type);
				FieldInfo[] fields = GetValueFields(type);
				writer.Write(fields.Length);
				foreach (FieldInfo field in fields)
				{
					WriteHashedString(field.Name);
					WriteObject(field.GetValue(value), SerializationMethod.Undefined, storeInSibling);
				}
				return;
			}

			// Anything else goes through the .NET formatter, which refuses types that are not serializable.
			MemoryStream blob = new MemoryStream();
			BinaryFormatter formatter = new BinaryFormatter();
			try
			{
				formatter.Serialize(blob, value);
			}
			catch (SerializationException e)
			{
				throw new SerializationException("A value of type " + type.FullName + " cannot be written to a structured archive: " + e.Message, e);
			}
			writer.Write((byte)(storeInSibling ? ArchiveTag.FormatterTolerant : ArchiveTag.Formatter));
			writer.Write((int)blob.Length);
			writer.Write(blob.GetBuffer(), 0, (int)blob.Length);
		}

		private void WritePrimitive(TypeCode code, object value)
		{
			switch (code)
			{
				case TypeCode.Boolean: writer.Write((bool)value); break;
				case TypeCode.Char: writer.Write((ushort)(char)value); break;
				case TypeCode.SByte: writer.Write((sbyte)value); break;
				case TypeCode.Byte: writer.Write((byte)value); break;
				case TypeCode.Int16: writer.Write((short)value); break;
				case TypeCode.UInt16: writer.Write((ushort)value); break;
				case TypeCode.Int32: writer.Write((int)value); break;
				case TypeCode.UInt32: writer.Write((uint)value); break;
				case TypeCode.Int64: writer.Write((long)value); break;
				case TypeCode.UInt64: writer.Write((ulong)value); break;
				case TypeCode.Single: writer.Write((float)value); break;
				case TypeCode.Double: writer.Write((double)value); break;
				case TypeCode.Decimal: writer.Write((decimal)value); break;
				case TypeCode.DateTime: writer.Write(((DateTime)value).ToBinary()); break;
				case TypeCode.String: Write((string)value); break;
				default: throw new SerializationException("Unsupported primitive " + code);
			}
		}

		/// <summary>
		/// Writes a type through the archive's type table: the first time with its assembly, full
		/// name and the full names of its base classes (so a reader missing the type can still pick
		/// a substitute), later only its index.
		/// </summary>
		internal void WriteTypeRecord(Type type)
		{
			int index;
			if (typeTable.TryGetValue(type, out index))
			{
				writer.Write(index);
				return;
			}
			index = typeTable.Count;
			typeTable.Add(type, index);
			if (context.SerializationStorage != null)
				context.SerializationStorage.NoteType(type);
			writer.Write(index);
			Write(type.Assembly.FullName);
			Write(type.FullName);
			List<string> bases = new List<string>();
			for (Type b = type.BaseType; b != null && b != typeof(object); b = b.BaseType)
				bases.Add(b.FullName);
			writer.Write(bases.Count);
			foreach (string name in bases)
				Write(name);
		}

		/// <summary>The instance fields of a structure, in a stable (name) order.</summary>
		internal static FieldInfo[] GetValueFields(Type type)
		{
			FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Array.Sort(fields, delegate(FieldInfo a, FieldInfo b) { return string.CompareOrdinal(a.Name, b.Name); });
			return fields;
		}

		internal void Flush()
		{
			writer.Flush();
		}

		private void RequireStorage(Type type)
		{
			if (context.SerializationStorage == null)
				throw new SerializationException("The object of type " + type.FullName + " needs a serialization storage to be written");
		}

		internal static byte[] EncodeImage(Image image)
		{
			MemoryStream stream = new MemoryStream();
			ImageFormat format = image.RawFormat;
			bool saved = false;
			if (format != null && !format.Equals(ImageFormat.MemoryBmp) && HasEncoder(format))
			{
				try
				{
					image.Save(stream, format);
					saved = true;
				}
				catch (Exception)
				{
					stream.SetLength(0);
				}
			}
			if (!saved)
				image.Save(stream, ImageFormat.Png);
			return stream.ToArray();
		}

		private static bool HasEncoder(ImageFormat format)
		{
			foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders())
				if (codec.FormatID == format.Guid)
					return true;
			return false;
		}
	}
}
