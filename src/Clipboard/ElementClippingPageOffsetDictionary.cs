using System;
using System.Collections;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Clipboard
{
	/// <summary>
	/// Summary description for ElementClippingPageOffsetDictionary.
	/// </summary>
	[Description("Element Clipping Page Offset Dictionary class.")]
	public sealed class ElementClippingPageOffsetDictionary : DictionaryBase
	{
		/// <summary>
		/// Adds a offset to the dictionary.
		/// </summary>
		[Description("Adds a offset to the dictionary.")]
		public void Add(string page, Geometry2D.Point2D offset)
		{
			// Each page may have only one offset, because Dictionary.Add throws on a duplicate
			// page key; use the indexer to replace an offset.
			Dictionary.Add(page, offset);
		}
		/// <summary>
		/// Determines if a offset is in the dictionary.
		/// </summary>
		[Description("Determines if a offset is in the dictionary.")]
		public bool Contains(string page)
		{
			return Dictionary.Contains(page);
		}
		/// <summary>
		/// Removes a offset from the dictionary.
		/// </summary>
		[Description("Removes a offset from the dictionary.")]
		public void Remove(string page)
		{
			Dictionary.Remove(page);
		}
		/// <summary>
		/// The Point2D at a specified name.
		/// </summary>
		[Description("The Point2D at a specified name.")]
		public Geometry2D.Point2D this[string page]
		{
			get
			{
				// The unboxing cast throws on a missing page, because the lookup then returns
				// null, so check Contains first.
				return (Geometry2D.Point2D)Dictionary[page];
			}

			set
			{
				Dictionary[page] = value;
			}
		}
	}
}
