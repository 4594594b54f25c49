// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	using System;

	/// <summary>
	/// An object written by value into the archive each time it is stored.
	/// The archive re-creates it through its (StructuredDeserializationArchive) constructor,
	/// or a parameterless one, and then calls Deserialize.
	/// </summary>
	public interface IInlineSerialization
	{
		/// <summary>Writes the object's state.</summary>
		void Serialize(StructuredSerializationArchive archive);

		/// <summary>Reads the object's state, in the order Serialize wrote it.</summary>
		void Deserialize(StructuredDeserializationArchive archive);

		/// <summary>True while the archive is filling the object.</summary>
		bool Deserializing { get; set; }
	}

	/// <summary>
	/// An object stored once per storage folder, in its own file named by its id; every other
	/// place that writes it stores only the id, so it comes back as one shared instance.
	/// </summary>
	public interface IReferenceSerialization
	{
		/// <summary>Writes the object's state.</summary>
		void Serialize(StructuredSerializationArchive archive);

		/// <summary>Reads the object's state, in the order Serialize wrote it.</summary>
		void Deserialize(StructuredDeserializationArchive archive);

		/// <summary>True while the archive is filling the object.</summary>
		bool Deserializing { get; set; }

		/// <summary>The id the object is stored under.</summary>
		Guid ObjectId { get; }
	}

	/// <summary>
	/// An object stored in its own folder (named by its id) of the storage. Part 1 goes to the
	/// folder's "Info" file; the object writes its other parts into sibling files itself, and
	/// parts can be loaded later through SerializationStorage.LoadObjectParts.
	/// </summary>
	public interface IStructuredSerialization
	{
		/// <summary>Writes the object's dirty parts.</summary>
		void Serialize(StructuredSerializationArchive archive);

		/// <summary>Reads the requested parts.</summary>
		void Deserialize(StructuredDeserializationArchive archive, int parts);

		/// <summary>True while the archive is filling the object.</summary>
		bool Deserializing { get; set; }

		/// <summary>Bit mask of all the parts of the object.</summary>
		int Parts { get; }

		/// <summary>Bit mask of the parts read when the object is first loaded.</summary>
		int PartsToLoad { get; }

		/// <summary>The id the object's folder is named after.</summary>
		Guid ObjectId { get; }
	}

	/// <summary>
	/// Services a serialization storage asks of the object model that uses it while one
	/// folder is written or read. It is disposed by its user when that work is done.
	/// </summary>
	public interface ISerializationServiceProvider : IServiceProvider, IDisposable
	{
		/// <summary>The storage the provider serves.</summary>
		SerializationStorage Storage { get; }

		/// <summary>The folder the provider is rooted at.</summary>
		DocumentFolder Folder { get; }

		/// <summary>
		/// Chooses how a value is stored when the caller asked for <paramref name="requested"/>;
		/// returns <paramref name="requested"/> to keep the archive's own choice.
		/// </summary>
		SerializationMethod SelectSerializationMethod(object value, SerializationMethod requested);

		/// <summary>Resolves a stored type name the archive could not bind; null if unknown.</summary>
		Type ResolveType(string assemblyName, string typeName);
	}

	/// <summary>
	/// Called when a stored type cannot be bound to any loaded or loadable type: it may give a
	/// substitute type that can read the stored data (or its leading, shared part).
	/// </summary>
	public interface ISerializationLastChance
	{
		/// <summary>
		/// Returns a type to create in place of the unresolved one, or null to give up.
		/// <paramref name="baseTypeNames"/> holds the full names of the stored type's base classes, nearest first.
		/// </summary>
		Type GetSubstituteType(string assemblyName, string typeName, string[] baseTypeNames);
	}
}
