// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	/// <summary>The kind byte that starts every object written by WriteObject.</summary>
	internal enum ArchiveTag : byte
	{
		Null = 0,
		Primitive = 1,
		Enum = 2,
		Inline = 3,
		Reference = 4,
		Structured = 5,
		Formatter = 6,
		FormatterTolerant = 7,
		Regex = 8,
		ValueFields = 9,
		InlineShared = 10,
		InlineBackReference = 11
	}

	/// <summary>How a Color is stored.</summary>
	internal enum ColorKind : byte
	{
		Empty = 0,
		Known = 1,
		Named = 2,
		Argb = 3
	}
}
