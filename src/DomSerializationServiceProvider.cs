using System;
using IxdaLio.DrariRix;

namespace IxdaLio.Serialization
{
	/// <summary>
	/// The diagram's services for writing one folder of a serialization storage: shared objects
	/// are stored in that folder, and element points (connection, plug and control points) are
	/// stored through the reference dictionary so that every connector glued to a point finds
	/// the same point again, with its id.
	/// </summary>
	public class DomSerializationServiceProvider : ISerializationServiceProvider
	{
		private SerializationStorage storage;
		private DocumentFolder folder;

		/// <summary>Creates the provider for a folder of the storage.</summary>
		public DomSerializationServiceProvider(SerializationStorage storage, DocumentFolder folder)
		{
			if (storage == null)
				throw new ArgumentNullException("storage");
			if (folder == null)
				throw new ArgumentNullException("folder");
			this.storage = storage;
			this.folder = folder;
		}

		/// <summary>The storage served (null once disposed).</summary>
		public SerializationStorage Storage
		{
			get { return storage; }
		}

		/// <summary>The folder shared objects are written to (null once disposed).</summary>
		public DocumentFolder Folder
		{
			get { return folder; }
		}

		/// <summary>
		/// Element points go through the reference dictionary unless the caller asked for a copy
		/// or a plain reference; everything else keeps the requested method.
		/// </summary>
		public SerializationMethod SelectSerializationMethod(object value, SerializationMethod requested)
		{
			if (value is ElementPoint && requested != SerializationMethod.Copy && requested != SerializationMethod.Reference)
				return SerializationMethod.UsingReferenceDictionary;
			return requested;
		}

		/// <summary>Writing binds no stored names.</summary>
		public Type ResolveType(string assemblyName, string typeName)
		{
			return null;
		}

		/// <summary>Gives the storage, the folder or the provider itself.</summary>
		public object GetService(Type serviceType)
		{
			if (serviceType == null)
				return null;
			if (serviceType.IsInstanceOfType(this))
				return this;
			if (serviceType == typeof(SerializationStorage))
				return storage;
			if (serviceType == typeof(DocumentFolder))
				return folder;
			return null;
		}

		/// <summary>Ends the provider's use (the storage writes the folder when it is flushed or closed).</summary>
		public void Dispose()
		{
			folder = null;
			storage = null;
		}
	}
}
