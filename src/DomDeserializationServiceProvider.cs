using System;
using IxdaLio.DrariRix;

namespace IxdaLio.Serialization
{
	/// <summary>
	/// The diagram's services for reading one folder of a serialization storage: shared objects
	/// are read from that folder, and stored type names the storage cannot bind are looked up
	/// the way the diagram's .NET deserialization binds them (DiagramDeserializationBinder).
	/// </summary>
	public class DomDeserializationServiceProvider : ISerializationServiceProvider
	{
		private SerializationStorage storage;
		private DocumentFolder folder;
		private DiagramDeserializationBinder binder = new DiagramDeserializationBinder();

		/// <summary>Creates the provider for a folder of the storage.</summary>
		public DomDeserializationServiceProvider(SerializationStorage storage, DocumentFolder folder)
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

		/// <summary>The folder shared objects are read from (null once disposed).</summary>
		public DocumentFolder Folder
		{
			get { return folder; }
		}

		/// <summary>Reading keeps the method stored.</summary>
		public SerializationMethod SelectSerializationMethod(object value, SerializationMethod requested)
		{
			return requested;
		}

		/// <summary>Binds a stored name through the diagram's deserialization binder.</summary>
		public Type ResolveType(string assemblyName, string typeName)
		{
			if (binder == null)
				return null;
			return binder.BindToType(assemblyName, typeName);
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

		/// <summary>Ends the provider's use.</summary>
		public void Dispose()
		{
			folder = null;
			storage = null;
			binder = null;
		}
	}
}
