// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	/// <summary>
	/// A compound store of folders and files kept inside one stream, from the position the
	/// stream had when the storage was created or opened. The tree is held in memory and written
	/// back as a whole when the root folder is flushed or closed, or the storage is closed.
	/// </summary>
	public class DocumentStorage
	{
		private static readonly byte[] Signature = { (byte)'I', (byte)'X', (byte)'S', (byte)'T' };
		private const int StorageFormat = 1;
		private const int FixedHeaderSize = 4 + 4 + 4 + 4 + 4 + 8 + 4;

		private Stream stream;
		private long basePosition;
		private long writtenEnd;
		private int sectorSize = 512;
		private int directorySize = 128;
		private int generation;
		private bool dirty;
		private FolderNode root;
		private DocumentFolder rootFolder;

		/// <summary>
		/// Starts a new empty storage at the stream's current position. The sizes are the
		/// storage's sector size and directory entry size; they are recorded in its header.
		/// </summary>
		public void CreateStorage(Stream stream, int sectorSize, int directorySize)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			if (!stream.CanSeek || !stream.CanWrite)
				throw new ArgumentException("A document storage needs a seekable, writable stream", "stream");
			if (sectorSize <= 0 || directorySize <= 0)
				throw new ArgumentOutOfRangeException(sectorSize <= 0 ? "sectorSize" : "directorySize");

			this.stream = stream;
			this.sectorSize = sectorSize;
			this.directorySize = directorySize;
			basePosition = stream.Position;
			writtenEnd = basePosition;
			generation = 0;
			root = new FolderNode(string.Empty, null);
			rootFolder = new DocumentFolder(this, root);
			dirty = true;
			Flush();
		}

		/// <summary>
		/// Opens the storage that starts at the stream's current position; the stream is left at
		/// the end of the storage. Throws if the stream holds no storage there or it is damaged.
		/// </summary>
		public void OpenStorage(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			if (!stream.CanSeek)
				throw new ArgumentException("A document storage needs a seekable stream", "stream");

			this.stream = stream;
			basePosition = stream.Position;
			root = ReadTree(out generation);
			rootFolder = new DocumentFolder(this, root);
			writtenEnd = stream.Position;
			dirty = false;
		}

		/// <summary>Writes any changes and ends the use of the stream (which stays open).</summary>
		public void Close()
		{
			if (stream == null)
				return;
			if (dirty && stream.CanWrite)
				Flush();
			stream.Position = writtenEnd;
			stream = null;
		}

		/// <summary>The root folder.</summary>
		internal DocumentFolder RootFolder
		{
			get
			{
				if (rootFolder == null)
					throw new InvalidOperationException("The document storage is not open");
				return rootFolder;
			}
		}

		internal bool IsOpen { get { return stream != null; } }

		internal void MarkDirty()
		{
			dirty = true;
		}

		/// <summary>Writes the whole tree back to the stream when it changed.</summary>
		internal void Flush()
		{
			if (stream == null || !dirty)
				return;
			if (!stream.CanWrite)
				throw new InvalidOperationException("The document storage was opened on a read-only stream");

			MemoryStream payload = new MemoryStream();
			BinaryWriter payloadWriter = new BinaryWriter(payload, Encoding.UTF8);
			WriteFolder(payloadWriter, root);
			payloadWriter.Flush();
			byte[] bytes = payload.GetBuffer();
			int length = (int)payload.Length;

			generation++;
			stream.Position = basePosition;
			BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8);
			writer.Write(Signature);
			writer.Write(StorageFormat);
			writer.Write(sectorSize);
			writer.Write(directorySize);
			writer.Write(generation);
			writer.Write((long)length);
			writer.Write(Crc32.Compute(bytes, 0, length));
			writer.Write(bytes, 0, length);
			writer.Flush();

			long end = stream.Position;
			// The tail after a shrunken storage is cut off when the storage owned the stream's end.
			if (end < writtenEnd && stream.Length == writtenEnd)
				stream.SetLength(end);
			writtenEnd = end;
			stream.Flush();
			dirty = false;
		}

		/// <summary>
		/// Re-reads the directory when the stream was changed by someone else since it was last
		/// read or written; open files and folders keep their identity.
		/// </summary>
		internal void Refresh()
		{
			if (stream == null || dirty || !stream.CanRead)
				return;
			long keep = stream.Position;
			try
			{
				stream.Position = basePosition + 4 + 4 + 4 + 4;
				int storedGeneration = new BinaryReader(stream).ReadInt32();
				if (storedGeneration == generation)
					return;
				stream.Position = basePosition;
				int newGeneration;
				FolderNode fresh = ReadTree(out newGeneration);
				generation = newGeneration;
				writtenEnd = stream.Position;
				root.MergeFrom(fresh);
			}
			finally
			{
				stream.Position = keep;
			}
		}

		private FolderNode ReadTree(out int storedGeneration)
		{
			BinaryReader reader = new BinaryReader(stream, Encoding.UTF8);
			byte[] signature = new byte[Signature.Length];
			if (DocumentStream.ReadFully(stream, signature, 0, signature.Length) != signature.Length)
				throw new InvalidDataException("The stream holds no document storage");
			for (int i = 0; i < signature.Length; i++)
				if (signature[i] != Signature[i])
					throw new InvalidDataException("The stream holds no document storage");
			try
			{
				int format = reader.ReadInt32();
				if (format != StorageFormat)
					throw new InvalidDataException("Unsupported document storage format " + format);
				sectorSize = reader.ReadInt32();
				directorySize = reader.ReadInt32();
				storedGeneration = reader.ReadInt32();
				long length = reader.ReadInt64();
				uint crc = reader.ReadUInt32();
				if (length < 0 || length > stream.Length - stream.Position)
					throw new InvalidDataException("The document storage is damaged");
				byte[] bytes = reader.ReadBytes((int)length);
				if (bytes.Length != length || Crc32.Compute(bytes, 0, bytes.Length) != crc)
					throw new InvalidDataException("The document storage is damaged");
				BinaryReader payloadReader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8);
				FolderNode tree = new FolderNode(string.Empty, null);
				ReadFolder(payloadReader, tree);
				return tree;
			}
			catch (EndOfStreamException)
			{
				throw new InvalidDataException("The document storage is damaged");
			}
		}

		private static void WriteFolder(BinaryWriter writer, FolderNode folder)
		{
			writer.Write(folder.Files.Count);
			foreach (FileNode file in folder.Files)
			{
				writer.Write(file.Name);
				writer.Write(file.Length);
				writer.Write(file.Data, 0, file.Length);
			}
			writer.Write(folder.Folders.Count);
			foreach (FolderNode child in folder.Folders)
			{
				writer.Write(child.Name);
				WriteFolder(writer, child);
			}
		}

		private static void ReadFolder(BinaryReader reader, FolderNode folder)
		{
			int fileCount = reader.ReadInt32();
			for (int i = 0; i < fileCount; i++)
			{
				string name = reader.ReadString();
				int length = reader.ReadInt32();
				byte[] data = reader.ReadBytes(length);
				if (data.Length != length)
					throw new EndOfStreamException();
				FileNode file = new FileNode(name, folder);
				file.Data = data;
				file.Length = length;
				folder.Files.Add(file);
			}
			int folderCount = reader.ReadInt32();
			for (int i = 0; i < folderCount; i++)
			{
				FolderNode child = new FolderNode(reader.ReadString(), folder);
				ReadFolder(reader, child);
				folder.Folders.Add(child);
			}
		}
	}

	/// <summary>Ordered, name-indexed (case-insensitive) list of nodes.</summary>
	internal sealed class NodeList<T> : IEnumerable<T> where T : class, INamedNode
	{
		private readonly List<T> items = new List<T>();
		private readonly Dictionary<string, T> index = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);

		public int Count { get { return items.Count; } }

		public T Find(string name)
		{
			T item;
			return index.TryGetValue(name, out item) ? item : null;
		}

		public void Add(T item)
		{
			Remove(item.Name);
			items.Add(item);
			index[item.Name] = item;
		}

		public bool Remove(string name)
		{
			T item = Find(name);
			if (item == null)
				return false;
			items.Remove(item);
			index.Remove(name);
			return true;
		}

		public string[] GetNames()
		{
			string[] names = new string[items.Count];
			for (int i = 0; i < names.Length; i++)
				names[i] = items[i].Name;
			return names;
		}

		public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
	}

	internal interface INamedNode
	{
		string Name { get; }
	}

	/// <summary>A folder of the in-memory tree.</summary>
	internal sealed class FolderNode : INamedNode
	{
		public readonly NodeList<FileNode> Files = new NodeList<FileNode>();
		public readonly NodeList<FolderNode> Folders = new NodeList<FolderNode>();
		private readonly string name;
		public FolderNode Parent;

		public FolderNode(string name, FolderNode parent)
		{
			this.name = name;
			Parent = parent;
		}

		public string Name { get { return name; } }

		public string Path
		{
			get { return Parent == null ? "/" : (Parent.Parent == null ? "/" + name : Parent.Path + "/" + name); }
		}

		/// <summary>Takes the content of a freshly read tree, keeping the nodes that still exist.</summary>
		public void MergeFrom(FolderNode fresh)
		{
			foreach (string fileName in Files.GetNames())
				if (fresh.Files.Find(fileName) == null)
					Files.Remove(fileName);
			foreach (FileNode freshFile in fresh.Files)
			{
				FileNode file = Files.Find(freshFile.Name);
				if (file == null)
				{
					freshFile.Parent = this;
					Files.Add(freshFile);
				}
				else
				{
					file.Data = freshFile.Data;
					file.Length = freshFile.Length;
				}
			}
			foreach (string folderName in Folders.GetNames())
				if (fresh.Folders.Find(folderName) == null)
					Folders.Remove(folderName);
			foreach (FolderNode freshFolder in fresh.Folders)
			{
				FolderNode folder = Folders.Find(freshFolder.Name);
				if (folder == null)
				{
					freshFolder.Parent = this;
					Folders.Add(freshFolder);
				}
				else
					folder.MergeFrom(freshFolder);
			}
		}
	}

	/// <summary>A file of the in-memory tree.</summary>
	internal sealed class FileNode : INamedNode
	{
		private readonly string name;
		public FolderNode Parent;
		public byte[] Data = new byte[0];
		public int Length;

		public FileNode(string name, FolderNode parent)
		{
			this.name = name;
			Parent = parent;
		}

		public string Name { get { return name; } }
	}
}
