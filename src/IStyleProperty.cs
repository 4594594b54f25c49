using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// A style property: a value (basic) or a group of values (composite) that can hold a local
	/// value or inherit one from an external source, within a parent chain.
	/// </summary>
	public interface IStyleProperty : IHierarchicalObject, ICloneable
	{
		/// <summary>
		/// Removes the local value, so the property inherits from its external source again.
		/// </summary>
		void ClearLocalValue();

		/// <summary>
		/// Makes the current value local; an existing local value is replaced only when asked.
		/// </summary>
		void Localize(bool replaceCurrentLocalValue);

		/// <summary>
		/// Returns a new property that merges this one with another; this side wins where both are local.
		/// </summary>
		IStyleProperty Merge(IStyleProperty mergeWith, BaseStyleProperty parent);

		/// <summary>
		/// Sets the property this one inherits from.
		/// </summary>
		void SetExternalSource(IStyleProperty external, bool keepLocalValue);
	}
}
