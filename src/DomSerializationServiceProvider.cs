using System;
using IxdaLio.DrariRix;

namespace IxdaLio.Serialization
{
	/// <summary>
	/// The diagram's services for writing one folder of a serialization storage: shared objects
	/// are stored in that folder, and element points (connection, plug and control points) are
	/// stored through the reference dictionary so that every connector glued to a point finds
	/// the same point again, with its id. Disposing ends the provider's use (the storage writes
	/// the folder when it is flushed or closed).
	/// </summary>
	public class DomSerializationServiceProvider : DomServiceProviderBase
	{
		/// <summary>Creates the provider for a folder of the storage.</summary>
		public DomSerializationServiceProvider(SerializationStorage storage, DocumentFolder folder)
			: base(storage, folder)
		{
		}

		/// <summary>
		/// Element points go through the reference dictionary unless the caller asked for a copy
		/// or a plain reference; everything else keeps the requested method.
		/// </summary>
		public override SerializationMethod SelectSerializationMethod(object value, SerializationMethod requested)
		{
			if (value is ElementPoint && requested != SerializationMethod.Copy && requested != SerializationMethod.Reference)
				return SerializationMethod.UsingReferenceDictionary;
			return requested;
		}
	}
}
