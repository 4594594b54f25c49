using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// The place and selection state of an element, saved before the element is replaced
	/// so that its replacement can take the same place.
	/// </summary>
	public sealed class ElementSavedState
	{
		private readonly int elementIndex;
		private readonly bool selected;

		private ElementSavedState(int elementIndex, bool selected)
		{
			this.elementIndex = elementIndex;
			this.selected = selected;
		}

		/// <summary>
		/// Saves the state of <paramref name="element"/>.
		/// </summary>
		public static ElementSavedState SaveElementState(Element element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			IElementContainer container = element.Container;
			int index = (container != null) ? container.Elements.IndexOf(element) : -1;
			return new ElementSavedState(index, element.Selected);
		}

		/// <summary>
		/// The index of the element in its container's elements, or -1 when it had no container.
		/// </summary>
		public int ElementIndex
		{
			get { return elementIndex; }
		}

		/// <summary>
		/// Whether the element was selected.
		/// </summary>
		public bool Selected
		{
			get { return selected; }
		}
	}
}
