using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// A style property made of other style properties, each kept in a field named after its
	/// property with the first letter lower-cased (see <see cref="StylePropertyHelper"/>).
	/// </summary>
	public interface ICompositeTypeStyleProperty : IStyleProperty
	{
		/// <summary>
		/// Gets whether any contained property holds a local value.
		/// </summary>
		bool HasLocalValue { get; }
	}
}
