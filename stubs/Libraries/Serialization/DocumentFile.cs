// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	using System;
	using System.IO;

	/// <summary>
	/// A file of a DocumentStorage, read and written through a seekable stream.
	/// </summary>
	public class DocumentFile
	{
		private readonly DocumentFolder parent;
		private readonly FileNode node;
		private FileNodeStream stream;

		internal DocumentFile(DocumentFolder parent, FileNode node)
		{
			this.parent = parent;
			this.node = node;
			stream = new FileNodeStream(parent.Storage, node);
		}

		/// <summary>The file's name.</summary>
		public string Name { get { return node.Name; } }

		/// <summary>The folder holding the file.</summary>
		public DocumentFolder Parent { get { return parent; } }

		/// <summary>The file's content: random access, writable, starting at position 0.</summary>
		public Stream Stream
		{
			get
			{
				if (stream == null)
					throw new ObjectDisposedException("DocumentFile", "The storage file " + node.Name + " is closed");
				return stream;
			}
		}

		/// <summary>
		/// Makes the written content part of the storage; it reaches the storage's stream when the
		/// folder is flushed.
		/// </summary>
		public void Flush()
		{
			if (stream != null)
				stream.Flush();
		}

		/// <summary>Ends the use of the file.</summary>
		public void Close()
		{
			if (stream != null)
			{
				stream.Flush();
				stream = null;
			}
		}
	}

	/// <summary>A stream over a file node's bytes.</summary>
	internal sealed class FileNodeStream : Stream
	{
		private readonly DocumentStorage storage;
		private readonly FileNode node;
		private long position;

		public FileNodeStream(DocumentStorage storage, FileNode node)
		{
			this.storage = storage;
			this.node = node;
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return true; } }
		public override bool CanWrite { get { return true; } }
		public override long Length { get { return node.Length; } }

		public override long Position
		{
			get { return position; }
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("value");
				position = value;
			}
		}

		public override void Flush()
		{
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if (offset < 0 || count < 0 || offset + count > buffer.Length)
				throw new ArgumentOutOfRangeException("count");
			if (position >= node.Length)
				return 0;
			int n = (int)Math.Min(count, node.Length - position);
			Buffer.BlockCopy(node.Data, (int)position, buffer, offset, n);
			position += n;
			return n;
		}

		public override int ReadByte()
		{
			if (position >= node.Length)
				return -1;
			return node.Data[position++];
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			long target;
			switch (origin)
			{
				case SeekOrigin.Begin: target = offset; break;
				case SeekOrigin.Current: target = position + offset; break;
				default: target = node.Length + offset; break;
			}
			if (target < 0)
				throw new IOException("Seek before the start of the storage file");
			position = target;
			return position;
		}

		public override void SetLength(long value)
		{
			if (value < 0 || value > int.MaxValue)
				throw new ArgumentOutOfRangeException("value");
			EnsureCapacity((int)value);
			if (value > node.Length)
				Array.Clear(node.Data, node.Length, (int)value - node.Length);
			node.Length = (int)value;
			if (position > value)
				position = value;
			storage.MarkDirty();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if (offset < 0 || count < 0 || offset + count > buffer.Length)
				throw new ArgumentOutOfRangeException("count");
			long end = position + count;
			if (end > int.MaxValue)
				throw new IOException("Storage file too large");
			EnsureCapacity((int)end);
			if (position > node.Length)
				Array.Clear(node.Data, node.Length, (int)position - node.Length);
			Buffer.BlockCopy(buffer, offset, node.Data, (int)position, count);
			position = end;
			if (end > node.Length)
				node.Length = (int)end;
			storage.MarkDirty();
		}

		public override void WriteByte(byte value)
		{
			Write(new byte[] { value }, 0, 1);
		}

		private void EnsureCapacity(int size)
		{
			if (size <= node.Data.Length)
				return;
			int capacity = Math.Max(size, Math.Max(256, node.Data.Length * 2));
			byte[] data = new byte[capacity];
			Buffer.BlockCopy(node.Data, 0, data, 0, node.Length);
			node.Data = data;
		}
	}
}
