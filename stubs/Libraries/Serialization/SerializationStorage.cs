// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Runtime.Serialization;

	/// <summary>
	/// Saves and loads object graphs in a DocumentStorage.
	/// Structured objects get a folder named by their id (under ObjectFolder, or the root) whose
	/// "Info" file starts with the object's type; reference objects get a file named by their id
	/// (in the service provider's folder, else ObjectFolder or the root) starting with their type.
	/// Each is written once per folder and read once per folder, so shared and cyclic references
	/// come back as the same instances.
	/// </summary>
	public class SerializationStorage
	{
		private const string InfoFileName = "Info";

		private readonly DocumentStorage documentStorage;
		private DocumentFolder objectFolder;
		private bool forceSerialization;
		private ISerializationLastChance lastChanceHandler;
		private ISerializationServiceProvider serviceProvider;
		private readonly StringCollection privateAssemblyLocations = new StringCollection();

		// Per folder path: the ids written during this storage's life, and the objects read.
		private readonly Dictionary<string, HashSet<Guid>> writtenObjects = new Dictionary<string, HashSet<Guid>>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, Dictionary<Guid, object>> loadedObjects = new Dictionary<string, Dictionary<Guid, object>>(StringComparer.OrdinalIgnoreCase);
		// The folder each structured object was read from, for loading its other parts later.
		private readonly ConditionalWeakTable<object, DocumentFolder> objectFolders = new ConditionalWeakTable<object, DocumentFolder>();
		// Inline objects shared within one top-level save or load, per folder of shared objects.
		private int operationDepth;
		private readonly Dictionary<string, Dictionary<object, int>> inlineWritten = new Dictionary<string, Dictionary<object, int>>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, Dictionary<int, object>> inlineRead = new Dictionary<string, Dictionary<int, object>>(StringComparer.OrdinalIgnoreCase);
		// When set, every type written is reported here (used to list an object graph's types).
		private HashSet<Type> typeSink;

		/// <summary>Creates a serialization storage over an open document storage.</summary>
		public SerializationStorage(DocumentStorage documentStorage)
		{
			if (documentStorage == null)
				throw new ArgumentNullException("documentStorage");
			this.documentStorage = documentStorage;
		}

		/// <summary>Raised by RaiseDocumentLoaded when a loaded document is complete.</summary>
		public event EventHandler DocumentLoaded;

		/// <summary>The storage's root folder.</summary>
		public DocumentFolder RootFolder
		{
			get { return documentStorage.RootFolder; }
		}

		/// <summary>The folder structured objects are placed in (null: the root folder).</summary>
		public DocumentFolder ObjectFolder
		{
			get { return objectFolder; }
			set { objectFolder = value; }
		}

		/// <summary>Asks objects to write all their parts, dirty or not.</summary>
		public bool ForceSerialization
		{
			get { return forceSerialization; }
			set { forceSerialization = value; }
		}

		/// <summary>Gives substitutes for stored types that cannot be found.</summary>
		public ISerializationLastChance LastChanceHandler
		{
			get { return lastChanceHandler; }
			set { lastChanceHandler = value; }
		}

		/// <summary>The object model's services for the folder being written or read.</summary>
		public ISerializationServiceProvider ServiceProvider
		{
			get { return serviceProvider; }
			set { serviceProvider = value; }
		}

		/// <summary>Folders searched for the assemblies of stored types.</summary>
		public StringCollection PrivateAssemblyLocations
		{
			get { return privateAssemblyLocations; }
		}

		/// <summary>Writes an object (any kind WriteObject accepts) at the stream's position.</summary>
		public void SaveObject(Stream stream, object value)
		{
			BeginOperation();
			try
			{
				StructuredSerializationArchive archive = new StructuredSerializationArchive(stream, new SerializationArchiveContext(this, null, SerializationMethod.Undefined));
				archive.WriteObject(value);
				archive.Flush();
			}
			finally
			{
				EndOperation();
			}
		}

		/// <summary>Reads an object written by SaveObject.</summary>
		public object LoadObject(Stream stream)
		{
			return LoadObject(null, stream);
		}

		/// <summary>
		/// Reads an object written by SaveObject; when <paramref name="existing"/> is given, the
		/// stored object is read into it instead of a new instance.
		/// </summary>
		public object LoadObject(object existing, Stream stream)
		{
			BeginOperation();
			try
			{
				StructuredDeserializationArchive archive = new StructuredDeserializationArchive(stream, new SerializationArchiveContext(this, null, SerializationMethod.Undefined));
				return archive.ReadObject(existing);
			}
			finally
			{
				EndOperation();
			}
		}

		/// <summary>Reads more parts of a structured object read from this storage.</summary>
		public void LoadObjectParts(IStructuredSerialization value, int parts)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			DocumentFolder folder;
			if (!objectFolders.TryGetValue(value, out folder))
				folder = StructuredParent.OpenFolder(value.ObjectId.ToString());
			DocumentFile info = folder.OpenFile(InfoFileName);
			BeginOperation();
			try
			{
				StructuredDeserializationArchive archive = new StructuredDeserializationArchive(info.Stream, new SerializationArchiveContext(this, info, SerializationMethod.Structured));
				archive.ReadTypeRecord();
				bool deserializing = value.Deserializing;
				value.Deserializing = true;
				try
				{
					value.Deserialize(archive, parts);
				}
				finally
				{
					value.Deserializing = deserializing;
				}
			}
			finally
			{
				EndOperation();
				info.Close();
			}
		}

		/// <summary>
		/// Reads the object stored under an id: a reference object's file or a structured
		/// object's folder. Null when there is none.
		/// </summary>
		public object GetObject(Guid id, SerializationMethod method)
		{
			BeginOperation();
			try
			{
				return GetStoredObject(id, method);
			}
			finally
			{
				EndOperation();
			}
		}

		private object GetStoredObject(Guid id, SerializationMethod method)
		{
			switch (method)
			{
				case SerializationMethod.Structured:
					if (!StructuredParent.ContainsFolder(id.ToString()))
						return null;
					return ReadStructuredObject(id, null);
				case SerializationMethod.Reference:
				case SerializationMethod.UsingReferenceDictionary:
					if (!ReferenceFolder.ContainsFile(id.ToString()))
						return null;
					return ReadReferenceObject(id, new SerializationArchiveContext(this, null, SerializationMethod.Undefined));
				default:
					throw new ArgumentException("Objects are stored by id only with the Reference or Structured method", "method");
			}
		}

		/// <summary>Writes (again) a reference object into its file.</summary>
		public void SaveReferenceObject(IReferenceSerialization value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			BeginOperation();
			try
			{
				WriteReferenceObject(value, SerializationMethod.Reference, new SerializationArchiveContext(this, null, SerializationMethod.Undefined), true);
			}
			finally
			{
				EndOperation();
			}
		}

		/// <summary>Writes (again) a structured object's dirty parts into its folder.</summary>
		public void SaveStructuredObject(IStructuredSerialization value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			BeginOperation();
			try
			{
				WriteStructuredObject(value, true);
			}
			finally
			{
				EndOperation();
			}
		}

		/// <summary>
		/// Forgets which objects were written to and read from a folder, so they are written or
		/// read again.
		/// </summary>
		public void ClearReferenceObjectTable(string folderPath)
		{
			if (folderPath == null)
				throw new ArgumentNullException("folderPath");
			writtenObjects.Remove(folderPath);
			loadedObjects.Remove(folderPath);
		}

		/// <summary>Raises DocumentLoaded for a loaded document.</summary>
		public void RaiseDocumentLoaded(object document)
		{
			EventHandler handler = DocumentLoaded;
			if (handler != null)
				handler(document, EventArgs.Empty);
		}

		private DocumentFolder StructuredParent
		{
			get { return objectFolder ?? RootFolder; }
		}

		private DocumentFolder ReferenceFolder
		{
			get
			{
				if (serviceProvider != null && serviceProvider.Folder != null)
					return serviceProvider.Folder;
				return objectFolder ?? RootFolder;
			}
		}

		private bool MarkWritten(DocumentFolder folder, Guid id)
		{
			HashSet<Guid> written;
			if (!writtenObjects.TryGetValue(folder.Path, out written))
				writtenObjects[folder.Path] = written = new HashSet<Guid>();
			return written.Add(id);
		}

		private Dictionary<Guid, object> LoadedTable(DocumentFolder folder)
		{
			Dictionary<Guid, object> loaded;
			if (!loadedObjects.TryGetValue(folder.Path, out loaded))
				loadedObjects[folder.Path] = loaded = new Dictionary<Guid, object>();
			return loaded;
		}

		/// <summary>Writes a structured object into its folder, once per folder unless explicit.</summary>
		internal void WriteStructuredObject(IStructuredSerialization value, bool explicitSave)
		{
			DocumentFolder parent = StructuredParent;
			Guid id = value.ObjectId;
			if (!MarkWritten(parent, id) && !explicitSave)
				return;
			string name = id.ToString();
			DocumentFolder folder = parent.ContainsFolder(name) ? parent.OpenFolder(name) : parent.CreateFolder(name);
			DocumentFile info = folder.ContainsFile(InfoFileName) ? folder.OpenFile(InfoFileName) : folder.CreateFile(InfoFileName);
			try
			{
				StructuredSerializationArchive archive = new StructuredSerializationArchive(info.Stream, new SerializationArchiveContext(this, info, SerializationMethod.Structured));
				archive.WriteTypeRecord(value.GetType());
				value.Serialize(archive);
				archive.Flush();
			}
			finally
			{
				info.Close();
			}
		}

		/// <summary>Reads a structured object from its folder, once per folder.</summary>
		internal object ReadStructuredObject(Guid id, IStructuredSerialization existing)
		{
			DocumentFolder parent = StructuredParent;
			Dictionary<Guid, object> loaded = LoadedTable(parent);
			object known;
			if (loaded.TryGetValue(id, out known) && (existing == null || known == existing))
				return known;

			DocumentFolder folder = parent.OpenFolder(id.ToString());
			DocumentFile info = folder.OpenFile(InfoFileName);
			try
			{
				StructuredDeserializationArchive archive = new StructuredDeserializationArchive(info.Stream, new SerializationArchiveContext(this, info, SerializationMethod.Structured));
				Type type = archive.ReadTypeRecord();
				IStructuredSerialization value = existing;
				if (value == null)
				{
					if (type == null)
						return null;
					value = archive.CreateInstance(type) as IStructuredSerialization;
					if (value == null)
						throw new SerializationException("The stored type " + type.FullName + " is not a structured object");
				}
				loaded[id] = value;
				objectFolders.Remove(value);
				objectFolders.Add(value, folder);
				value.Deserializing = true;
				try
				{
					value.Deserialize(archive, value.PartsToLoad);
				}
				finally
				{
					value.Deserializing = false;
				}
				return value;
			}
			finally
			{
				info.Close();
			}
		}

		/// <summary>Writes a reference object into its file, once per folder unless explicit.</summary>
		internal void WriteReferenceObject(IReferenceSerialization value, SerializationMethod method, SerializationArchiveContext outer, bool explicitSave)
		{
			DocumentFolder folder = ReferenceFolder;
			Guid id = value.ObjectId;
			if (!MarkWritten(folder, id) && !explicitSave)
				return;
			DocumentFile file = folder.CreateFile(id.ToString());
			try
			{
				StructuredSerializationArchive archive = new StructuredSerializationArchive(file.Stream, new SerializationArchiveContext(this, outer != null ? outer.ObjectInfoFile : null, method));
				archive.WriteTypeRecord(value.GetType());
				archive.Write((byte)method);
				value.Serialize(archive);
				archive.Flush();
			}
			finally
			{
				file.Close();
			}
		}

		/// <summary>Reads a reference object from its file, once per folder.</summary>
		internal object ReadReferenceObject(Guid id, SerializationArchiveContext outer)
		{
			DocumentFolder folder = ReferenceFolder;
			Dictionary<Guid, object> loaded = LoadedTable(folder);
			object known;
			if (loaded.TryGetValue(id, out known))
				return known;

			DocumentFile file = folder.OpenFile(id.ToString());
			try
			{
				SerializationArchiveContext context = new SerializationArchiveContext(this, outer != null ? outer.ObjectInfoFile : null, SerializationMethod.Reference);
				StructuredDeserializationArchive archive = new StructuredDeserializationArchive(file.Stream, context);
				Type type = archive.ReadTypeRecord();
				context.SerializationMethod = (SerializationMethod)archive.ReadByte();
				if (type == null)
				{
					loaded[id] = null;
					return null;
				}
				object value = archive.CreateInstance(type);
				loaded[id] = value;
				archive.DeserializeInline(value);
				return value;
			}
			finally
			{
				file.Close();
			}
		}

		private void BeginOperation()
		{
			operationDepth++;
		}

		private void EndOperation()
		{
			if (--operationDepth == 0)
			{
				inlineWritten.Clear();
				inlineRead.Clear();
			}
		}

		/// <summary>
		/// The id of an inline object within the current save operation; <paramref name="known"/>
		/// tells whether it was already written. -1 outside an operation (no sharing).
		/// </summary>
		internal int GetInlineWriteId(object value, out bool known)
		{
			known = false;
			if (operationDepth == 0)
				return -1;
			string key = ReferenceFolder.Path;
			Dictionary<object, int> table;
			if (!inlineWritten.TryGetValue(key, out table))
				inlineWritten[key] = table = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
			int id;
			if (table.TryGetValue(value, out id))
			{
				known = true;
				return id;
			}
			id = table.Count;
			table.Add(value, id);
			return id;
		}

		internal void SetInlineReadObject(int id, object value)
		{
			string key = ReferenceFolder.Path;
			Dictionary<int, object> table;
			if (!inlineRead.TryGetValue(key, out table))
				inlineRead[key] = table = new Dictionary<int, object>();
			table[id] = value;
		}

		internal object GetInlineReadObject(int id)
		{
			Dictionary<int, object> table;
			object value;
			if (inlineRead.TryGetValue(ReferenceFolder.Path, out table) && table.TryGetValue(id, out value))
				return value;
			return null;
		}

		/// <summary>Compares objects by identity.</summary>
		private sealed class ReferenceEqualityComparer : IEqualityComparer<object>
		{
			public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();

			public new bool Equals(object x, object y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(object obj)
			{
				return RuntimeHelpers.GetHashCode(obj);
			}
		}

		internal void NoteType(Type type)
		{
			if (typeSink != null)
				typeSink.Add(type);
		}

		/// <summary>
		/// The types an object graph stores: the graph is written to a scratch storage in memory
		/// and every type recorded on the way is returned.
		/// </summary>
		internal static ICollection<Type> CollectStoredTypes(object graph)
		{
			using (MemoryStream scratch = new MemoryStream())
			{
				DocumentStorage storage = new DocumentStorage();
				storage.CreateStorage(scratch, 512, 128);
				SerializationStorage serialization = new SerializationStorage(storage);
				serialization.typeSink = new HashSet<Type>();
				serialization.ForceSerialization = true;
				DocumentFile file = serialization.RootFolder.CreateFile("Graph");
				try
				{
					serialization.SaveObject(file.Stream, graph);
				}
				finally
				{
					file.Close();
				}
				serialization.typeSink.Add(graph.GetType());
				return serialization.typeSink;
			}
		}
	}
}
