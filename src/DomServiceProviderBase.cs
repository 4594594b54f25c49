using System;

namespace IxdaLio.Serialization
{
	/// <summary>
	/// The diagram's services for one folder of a serialization storage, shared by writing
	/// (<see cref="DomSerializationServiceProvider"/>) and reading
	/// (<see cref="DomDeserializationServiceProvider"/>): shared objects go to or come from that
	/// folder. By default the requested method is kept and no stored name is bound.
	/// </summary>
	public abstract class DomServiceProviderBase : ISerializationServiceProvider
	{
		private SerializationStorage storage;
		private DocumentFolder folder;

		/// <summary>Creates the provider for a folder of the storage.</summary>
		protected DomServiceProviderBase(SerializationStorage storage, DocumentFolder folder)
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

		/// <summary>The folder shared objects are written to or read from (null once disposed).</summary>
		public DocumentFolder Folder
		{
			get { return folder; }
		}

		/// <summary>Keeps the requested method.</summary>
		public virtual SerializationMethod SelectSerializationMethod(object value, SerializationMethod requested)
		{
			return requested;
		}

		/// <summary>Binds no stored names.</summary>
		public virtual Type ResolveType(string assemblyName, string typeName)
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

		/// <summary>Ends the provider's use.</summary>
		public virtual void Dispose()
		{
			folder = null;
			storage = null;
		}
	}
}
