using System;
using IxdaLio.DrariRix;

namespace IxdaLio.Serialization
{
	/// <summary>
	/// The diagram's services for reading one folder of a serialization storage: shared objects
	/// are read from that folder, and stored type names the storage cannot bind are looked up
	/// the way the diagram's .NET deserialization binds them (DiagramDeserializationBinder).
	/// Reading keeps the method stored.
	/// </summary>
	public class DomDeserializationServiceProvider : DomServiceProviderBase
	{
		private DiagramDeserializationBinder binder = new DiagramDeserializationBinder();

		/// <summary>Creates the provider for a folder of the storage.</summary>
		public DomDeserializationServiceProvider(SerializationStorage storage, DocumentFolder folder)
			: base(storage, folder)
		{
		}

		/// <summary>Binds a stored name through the diagram's deserialization binder.</summary>
		public override Type ResolveType(string assemblyName, string typeName)
		{
			if (binder == null)
				return null;
			return binder.BindToType(assemblyName, typeName);
		}

		/// <summary>Ends the provider's use.</summary>
		public override void Dispose()
		{
			base.Dispose();
			binder = null;
		}
	}
}
