// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	/// <summary>
	/// What an archive knows about the object it is writing or reading: the storage, the "Info"
	/// file of the structured object being handled (its Parent is that object's folder), and the
	/// method the current object is stored with. Archives opened on sibling files share it.
	/// </summary>
	public class SerializationArchiveContext
	{
		private SerializationStorage serializationStorage;
		private DocumentFile objectInfoFile;
		private SerializationMethod serializationMethod;

		/// <summary>Creates a context.</summary>
		public SerializationArchiveContext(SerializationStorage serializationStorage, DocumentFile objectInfoFile, SerializationMethod serializationMethod)
		{
			this.serializationStorage = serializationStorage;
			this.objectInfoFile = objectInfoFile;
			this.serializationMethod = serializationMethod;
		}

		/// <summary>The storage the archive belongs to (null for a bare stream).</summary>
		public SerializationStorage SerializationStorage
		{
			get { return serializationStorage; }
		}

		/// <summary>The "Info" file of the structured object being handled, or null.</summary>
		public DocumentFile ObjectInfoFile
		{
			get { return objectInfoFile; }
		}

		/// <summary>The method the object currently handled is stored with.</summary>
		public SerializationMethod SerializationMethod
		{
			get { return serializationMethod; }
			set { serializationMethod = value; }
		}
	}
}
