using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// An element that connects two other elements through its plug points.
	/// </summary>
	public interface IConnector
	{
		/// <summary>
		/// Gets the plug point of the given type (start, end, source, target ...).
		/// </summary>
		PlugPoint GetPlugPoint(PlugPointType type);

		/// <summary>
		/// Gets the connector as an element.
		/// </summary>
		Element Element { get; }
	}
}
