// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	/// <summary>
	/// How an object is stored by StructuredSerializationArchive.WriteObject.
	/// </summary>
	public enum SerializationMethod
	{
		/// <summary>The archive chooses from the interfaces the object implements.</summary>
		Undefined = 0,
		/// <summary>Written by value, outside the reference and structured tables.</summary>
		Copy = 1,
		/// <summary>Written in full and kept in the storage's tables, so other references share it.</summary>
		FullDump = 2,
		/// <summary>Written once in its own file named by its id; elsewhere only the id.</summary>
		Reference = 3,
		/// <summary>Written in its own folder named by its id; elsewhere only the id.</summary>
		Structured = 4,
		/// <summary>Like Reference, for objects that are also inline: the object stores its own id with its data.</summary>
		UsingReferenceDictionary = 5,
		/// <summary>A template point that must keep its identity (connected or glued).</summary>
		HighPriorityTemplate = 6,
		/// <summary>A template point that needs no identity.</summary>
		LowPriorityTemplate = 7
	}

	/// <summary>
	/// The format of the data that follows a document stream header.
	/// </summary>
	public enum DocumentDataSchema
	{
		/// <summary>.NET runtime serialization (legacy).</summary>
		DotNetSerialization = 0,
		/// <summary>Plain binary data.</summary>
		NetBinary = 1,
		/// <summary>A DocumentStorage holding structured archives.</summary>
		Structured = 2,
		/// <summary>A DocumentStorage driven by SerializationStorage, first layout.</summary>
		SerializationStorage_1 = 3,
		/// <summary>The compact name of the structured schema (library exports): the same value as Structured.</summary>
		Compact = Structured
	}

	/// <summary>
	/// The .NET formatter used to wrap a structured save.
	/// </summary>
	public enum SerializationFormat
	{
		/// <summary>BinaryFormatter.</summary>
		Binary = 0,
		/// <summary>SoapFormatter (XML).</summary>
		Xml = 1
	}
}
