// Small working replacement of the maker's IxdaLio.Serialization library, written from its callers in src.
namespace IxdaLio.Serialization
{
	/// <summary>
	/// Handed to the .NET formatters in their StreamingContext: the format used and whether
	/// parts of the graph may be loaded later, on demand.
	/// </summary>
	public class SerializationContext
	{
		private readonly SerializationFormat format;
		private readonly bool employDelayLoad;

		/// <summary>Creates a context.</summary>
		public SerializationContext(SerializationFormat format, bool employDelayLoad)
		{
			this.format = format;
			this.employDelayLoad = employDelayLoad;
		}

		/// <summary>The formatter's format.</summary>
		public SerializationFormat Format { get { return format; } }

		/// <summary>True when parts may be loaded on demand.</summary>
		public bool EmployDelayLoad { get { return employDelayLoad; } }
	}
}
