// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	/// <summary>
	/// Packs a four-part dotted version a.b.c.d into one int that orders like the version.
	/// </summary>
	public static class DottedVersion
	{
		/// <summary>Returns a&lt;&lt;24 | b&lt;&lt;16 | c&lt;&lt;8 | d.</summary>
		public static int BuildVersion(byte major, byte minor, byte build, byte revision)
		{
			return (major << 24) | (minor << 16) | (build << 8) | revision;
		}

		/// <summary>Formats a packed version as "a.b.c.d".</summary>
		public static string ToString(int version)
		{
			return string.Format("{0}.{1}.{2}.{3}", (version >> 24) & 0xFF, (version >> 16) & 0xFF, (version >> 8) & 0xFF, version & 0xFF);
		}
	}
}
