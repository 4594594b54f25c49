using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// A style property that holds a single value of a basic type (colour, enum, font, ...).
	/// </summary>
	public interface IBasicTypeStyleProperty : IStyleProperty
	{
		/// <summary>
		/// Returns a copy of the current value.
		/// </summary>
		object CloneCurrentValue();

		/// <summary>
		/// Gets the value in effect: the local value, or else the external source's value.
		/// </summary>
		object Current { get; }

		/// <summary>
		/// Gets the value a local value is reset to.
		/// </summary>
		object DefaultLocalValue { get; }

		/// <summary>
		/// Gets the external source's current value.
		/// </summary>
		object External { get; }

		/// <summary>
		/// Gets whether the property holds a local value.
		/// </summary>
		bool IsLocal { get; }

		/// <summary>
		/// Gets or sets the local value.
		/// </summary>
		object Local { get; set; }
	}
}
