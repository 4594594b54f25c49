// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	using System;
	using System.Collections.Specialized;
	using System.IO;
	using System.Text;

	/// <summary>
	/// The header of a document stream: what the file is, the schema of the data that follows,
	/// and a set of string properties readable without loading the data.
	/// </summary>
	public class DocumentStreamHeader
	{
		private string fileType;
		private DocumentDataSchema dataSchema;
		private int schemaVersion;
		private StringDictionary globalProperties;

		/// <summary>Creates a header.</summary>
		public DocumentStreamHeader(string fileType, DocumentDataSchema dataSchema, int schemaVersion, StringDictionary globalProperties)
		{
			this.fileType = fileType;
			this.dataSchema = dataSchema;
			this.schemaVersion = schemaVersion;
			this.globalProperties = globalProperties ?? new StringDictionary();
		}

		/// <summary>The file type tag, e.g. "Diagramming.Document".</summary>
		public string FileType { get { return fileType; } }

		/// <summary>The schema of the data after the header.</summary>
		public DocumentDataSchema DataSchema { get { return dataSchema; } }

		/// <summary>The packed version (DottedVersion) of the data schema.</summary>
		public int SchemaVersion { get { return schemaVersion; } }

		/// <summary>The header's string properties.</summary>
		public StringDictionary GlobalProperties { get { return globalProperties; } }
	}

	/// <summary>
	/// Writes and reads the header at the start of a document file. The data (usually a
	/// DocumentStorage) follows the header in the same stream. A stream that does not start with
	/// a header is reported as a raw file; a header that is cut short or altered is refused.
	/// </summary>
	public class DocumentStream
	{
		private static readonly byte[] Signature = { (byte)'I', (byte)'X', (byte)'D', (byte)'H' };
		private const int HeaderFormat = 1;

		private Stream stream;
		private bool writing;
		private bool isRawFile;
		private DocumentStreamHeader header;

		/// <summary>True when the stream read has no document header.</summary>
		public bool IsRawFile { get { return isRawFile; } }

		/// <summary>The header written or read.</summary>
		public DocumentStreamHeader Header { get { return header; } }

		/// <summary>
		/// Writes a header at the stream's current position; the stream is left just after it.
		/// </summary>
		public void OpenDocumentForWriting(Stream stream, string fileType, DocumentDataSchema dataSchema, int schemaVersion, StringDictionary globalProperties)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			if (fileType == null)
				throw new ArgumentNullException("fileType");

			header = new DocumentStreamHeader(fileType, dataSchema, schemaVersion, globalProperties);

			MemoryStream body = new MemoryStream();
			BinaryWriter bodyWriter = new BinaryWriter(body, Encoding.UTF8);
			bodyWriter.Write(fileType);
			bodyWriter.Write((int)dataSchema);
			bodyWriter.Write(schemaVersion);
			StringDictionary properties = header.GlobalProperties;
			bodyWriter.Write(properties.Count);
			foreach (string key in properties.Keys)
			{
				bodyWriter.Write(key);
				string value = properties[key];
				bodyWriter.Write(value != null);
				if (value != null)
					bodyWriter.Write(value);
			}
			bodyWriter.Flush();
			byte[] bytes = body.ToArray();

			BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
			writer.Write(Signature);
			writer.Write(HeaderFormat);
			writer.Write(bytes.Length);
			writer.Write(bytes);
			writer.Write(Crc32.Compute(bytes, 0, bytes.Length));
			writer.Flush();

			this.stream = stream;
			writing = true;
			isRawFile = false;
		}

		/// <summary>
		/// Reads the header at the stream's current position and leaves the stream just after it.
		/// A stream without a header is rewound and reported through IsRawFile.
		/// </summary>
		public void OpenDocumentForReading(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			this.stream = stream;
			writing = false;
			long start = stream.CanSeek ? stream.Position : -1;

			byte[] signature = new byte[Signature.Length];
			int read = ReadFully(stream, signature, 0, signature.Length);
			bool matches = read == signature.Length;
			for (int i = 0; matches && i < signature.Length; i++)
				matches = signature[i] == Signature[i];
			if (!matches)
			{
				if (start >= 0)
					stream.Position = start;
				isRawFile = true;
				header = new DocumentStreamHeader(string.Empty, DocumentDataSchema.NetBinary, 0, new StringDictionary());
				return;
			}

			try
			{
				BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
				int format = reader.ReadInt32();
				if (format != HeaderFormat)
					throw new InvalidDataException("Unsupported document header format " + format);
				int length = reader.ReadInt32();
				if (length < 0 || (stream.CanSeek && length > stream.Length - stream.Position))
					throw new InvalidDataException("The document header is damaged");
				byte[] bytes = reader.ReadBytes(length);
				if (bytes.Length != length || reader.ReadUInt32() != Crc32.Compute(bytes, 0, bytes.Length))
					throw new InvalidDataException("The document header is damaged");

				BinaryReader bodyReader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8);
				string fileType = bodyReader.ReadString();
				DocumentDataSchema dataSchema = (DocumentDataSchema)bodyReader.ReadInt32();
				int schemaVersion = bodyReader.ReadInt32();
				StringDictionary properties = new StringDictionary();
				int count = bodyReader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					string key = bodyReader.ReadString();
					string value = bodyReader.ReadBoolean() ? bodyReader.ReadString() : null;
					properties[key] = value;
				}
				header = new DocumentStreamHeader(fileType, dataSchema, schemaVersion, properties);
				isRawFile = false;
			}
			catch (EndOfStreamException)
			{
				throw new InvalidDataException("The document header is damaged");
			}
		}

		/// <summary>Ends the use of the stream (it is not closed: it belongs to the caller).</summary>
		public void CloseDocument()
		{
			if (stream != null && writing && stream.CanWrite)
				stream.Flush();
			stream = null;
		}

		internal static int ReadFully(Stream stream, byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (total < count)
			{
				int n = stream.Read(buffer, offset + total, count - total);
				if (n <= 0)
					break;
				total += n;
			}
			return total;
		}
	}

	/// <summary>CRC-32 (IEEE) used to detect damaged headers and storages.</summary>
	internal static class Crc32
	{
		private static readonly uint[] Table = BuildTable();

		private static uint[] BuildTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		public static uint Compute(byte[] data, int offset, int count)
		{
			uint crc = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++)
				crc = Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}
}
