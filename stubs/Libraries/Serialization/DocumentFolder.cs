// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	using System;
	using System.IO;

	/// <summary>
	/// A folder of a DocumentStorage: named files and sub-folders.
	/// </summary>
	public class DocumentFolder
	{
		private readonly DocumentStorage storage;
		private readonly FolderNode node;

		internal DocumentFolder(DocumentStorage storage, FolderNode node)
		{
			this.storage = storage;
			this.node = node;
		}

		internal DocumentStorage Storage { get { return storage; } }

		/// <summary>The folder's name ("" for the root).</summary>
		public string Name { get { return node.Name; } }

		/// <summary>The folder's path from the root, e.g. "/" or "/a/b".</summary>
		public string Path { get { return node.Path; } }

		/// <summary>The parent folder, or null for the root.</summary>
		public DocumentFolder Parent
		{
			get { return node.Parent == null ? null : new DocumentFolder(storage, node.Parent); }
		}

		/// <summary>Creates an empty file, replacing any file of that name.</summary>
		public DocumentFile CreateFile(string name)
		{
			CheckName(name);
			FileNode file = new FileNode(name, node);
			node.Files.Add(file);
			storage.MarkDirty();
			return new DocumentFile(this, file);
		}

		/// <summary>Opens an existing file, positioned at its start.</summary>
		public DocumentFile OpenFile(string name)
		{
			CheckName(name);
			FileNode file = node.Files.Find(name);
			if (file == null)
				throw new FileNotFoundException("The storage folder " + Path + " has no file " + name, name);
			return new DocumentFile(this, file);
		}

		/// <summary>True when the folder has a file of that name.</summary>
		public bool ContainsFile(string name)
		{
			return name != null && node.Files.Find(name) != null;
		}

		/// <summary>Removes a file; a missing one is an error.</summary>
		public void RemoveFile(string name)
		{
			CheckName(name);
			if (!node.Files.Remove(name))
				throw new FileNotFoundException("The storage folder " + Path + " has no file " + name, name);
			storage.MarkDirty();
		}

		/// <summary>Creates an empty folder, replacing any folder of that name.</summary>
		public DocumentFolder CreateFolder(string name)
		{
			CheckName(name);
			FolderNode folder = new FolderNode(name, node);
			node.Folders.Add(folder);
			storage.MarkDirty();
			return new DocumentFolder(storage, folder);
		}

		/// <summary>Opens an existing folder.</summary>
		public DocumentFolder OpenFolder(string name)
		{
			CheckName(name);
			FolderNode folder = node.Folders.Find(name);
			if (folder == null)
				throw new DirectoryNotFoundException("The storage folder " + Path + " has no folder " + name);
			return new DocumentFolder(storage, folder);
		}

		/// <summary>True when the folder has a sub-folder of that name.</summary>
		public bool ContainsFolder(string name)
		{
			return name != null && node.Folders.Find(name) != null;
		}

		/// <summary>Removes a sub-folder and everything in it; a missing one is an error.</summary>
		public void RemoveFolder(string name)
		{
			CheckName(name);
			if (!node.Folders.Remove(name))
				throw new DirectoryNotFoundException("The storage folder " + Path + " has no folder " + name);
			storage.MarkDirty();
		}

		/// <summary>The names of the folder's files, in creation order.</summary>
		public string[] GetFiles()
		{
			return node.Files.GetNames();
		}

		/// <summary>The names of the folder's sub-folders, in creation order.</summary>
		public string[] GetFolders()
		{
			return node.Folders.GetNames();
		}

		/// <summary>Writes the storage's changes to its stream.</summary>
		public void Flush()
		{
			storage.Flush();
		}

		/// <summary>Re-reads the storage directory if the stream was changed by another writer.</summary>
		public void Refresh()
		{
			storage.Refresh();
		}

		/// <summary>Ends the use of the folder; closing the root writes the storage's changes.</summary>
		public void Close()
		{
			if (node.Parent == null && storage.IsOpen)
				storage.Flush();
		}

		/// <summary>True when both wrap the same folder.</summary>
		public override bool Equals(object obj)
		{
			DocumentFolder other = obj as DocumentFolder;
			return other != null && other.node == node;
		}

		/// <summary>Hash of the wrapped folder.</summary>
		public override int GetHashCode()
		{
			return node.GetHashCode();
		}

		internal FolderNode Node { get { return node; } }

		private static void CheckName(string name)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentException("A storage name cannot be empty", "name");
			if (name.IndexOf('/') >= 0)
				throw new ArgumentException("A storage name cannot contain '/'", "name");
		}
	}
}
