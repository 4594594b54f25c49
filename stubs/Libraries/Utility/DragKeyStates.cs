// Small working replacement of the maker's IxdaLio.Utility library, written from its callers in src.
namespace IxdaLio.Utility
{
	using System;

	/// <summary>
	/// The modifier-key bits of a drag event's KeyState.
	/// </summary>
	[Flags]
	public enum DragKeyStates
	{
		/// <summary>No modifier key.</summary>
		NoModifier = 0,
		/// <summary>SHIFT key bit.</summary>
		S = 4,
		/// <summary>CTRL key bit.</summary>
		C = 8,
		/// <summary>ALT key bit.</summary>
		A = 32,
		/// <summary>Only SHIFT held.</summary>
		ShiftModifier = S,
		/// <summary>Only CTRL held.</summary>
		ControlModifier = C,
		/// <summary>The bits of all modifier keys.</summary>
		ModifierMask = S | C | A
	}
}
