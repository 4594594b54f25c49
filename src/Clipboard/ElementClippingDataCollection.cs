using System;
using System.Collections;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Clipboard
{
	/// <summary>
	/// Summary description for ElementClippingDataCollection.
	/// </summary>
	[Description("Element Clipping Data Collection class.")]
	public class ElementClippingDataCollection : CollectionBase
	{
		/// <summary>
		/// Add a element clipping data.
		/// </summary>
		[Description("Add a element clipping data.")]
		public int Add(ElementClippingData elementClippingData)
		{
			// Null entries are accepted here, but ContainsElement reads Element on every entry and
			// would throw on one.
			return List.Add(elementClippingData);
		}
		/// <summary>
		/// Check for a element clipping data.
		/// </summary>
		[Description("Check for a element clipping data.")]
		public bool Contains(ElementClippingData elementClippingData)
		{
			return List.Contains(elementClippingData);
		}
		/// <summary>
		/// Determine if the element clipping data collection contains an element with the given name.
		/// </summary>
		[Description("Determine if the element clipping data collection contains an element with the given name.")]
		public bool ContainsElement(string elementName)
		{
			// The match is by name only, so two distinct elements that share a name count as
			// present.
			foreach (ElementClippingData elementClippingData in List)
			{
				if (elementClippingData.Element.Name == elementName)
					return true;

				// Only the container's direct Elements indexer is consulted; deeper nesting is
				// searched only as far as that indexer itself searches.
				if (elementClippingData.Element is ElementContainer &&
					(elementClippingData.Element as ElementContainer).Elements[elementName] != null)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Return index of a element clipping data.
		/// </summary>
		[Description("Return index of a element clipping data.")]
		public int IndexOf(ElementClippingData elementClippingData)
		{
			return List.IndexOf(elementClippingData);
		}
		/// <summary>
		/// Insert a element clipping data.
		/// </summary>
		[Description("Insert a element clipping data.")]
		public void Insert(int index, ElementClippingData elementClippingData)
		{
			List.Insert(index, elementClippingData);
		}
		/// <summary>
		/// Converts a simple element collection into a element clipping data collection.
		/// </summary>
		[Description("Converts a simple element collection into a element clipping data collection.")]
		public static explicit operator ElementClippingDataCollection(SimpleElementCollection elements)
		{
			ElementClippingDataCollection elementClippings = new ElementClippingDataCollection();

			// Each element gets its own new ElementClippingData in source order; an empty
			// collection gives an empty result, never null.
			foreach (Element element in elements)
				elementClippings.Add(new ElementClippingData(element));

			return elementClippings;
		}
		/// <summary>
		/// Remove a element clipping data.
		/// </summary>
		[Description("Remove a element clipping data.")]
		public void Remove(ElementClippingData elementClippingData)
		{
			List.Remove(elementClippingData);
		}
		/// <summary>
		/// The ElementClippingData at a specified index.
		/// </summary>
		[Description("The ElementClippingData at a specified index.")]
		public ElementClippingData this[int index]
		{
			get
			{
				// The as cast yields null for an entry of another type instead of throwing.
				return List[index] as ElementClippingData;
			}

			set
			{
				List[index] = value;
			}
		}
	};
}
