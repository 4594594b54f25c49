// A small working replacement of the maker's IxdaLio.ToolBox library, written from its callers.
namespace IxdaLio.ToolBox.Utility
{
	/// <summary>
	/// The kind of a line of result output.
	/// </summary>
	public enum ResultOutputType
	{
		/// <summary>Plain information.</summary>
		Information,
		/// <summary>A step that succeeded.</summary>
		Success,
		/// <summary>A warning.</summary>
		Warning,
		/// <summary>An error.</summary>
		Error
	}

	/// <summary>
	/// A sink for the progress lines of a long operation (for example type registration).
	/// </summary>
	public interface IResultOutput
	{
		/// <summary>Writes one line of output.</summary>
		void OutputResult(ResultOutputType type, string text);

		/// <summary>Indents the lines that follow by one level.</summary>
		void Indent();

		/// <summary>Undoes one <see cref="Indent"/>.</summary>
		void Unindent();
	}
}
