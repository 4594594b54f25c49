using System;
using System.Collections;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// StyleBagManager keeps track of styles and their StyleBags.
	/// </summary>
	public sealed class StyleBagManager
	{
		/// <summary>
		/// Holds strong references, so a registered bag stays alive until it is unregistered.
		/// </summary>
		private static ArrayList StyleBags = new ArrayList();

		private StyleBagManager()
		{
		}

		/// <summary>
		/// Gets a StyleBag given a Style.
		/// </summary>
		/// <param name="style">The Style in a StyleBag.</param>
		/// <returns>The StyleBag to which this style belongs.</returns>
		public static StyleBag GetStyleBag(Style style)
		{
			// Linear over every bag and entry, compared by reference; returns the first bag found
			// that holds the style.
			lock (StyleBags)
			{
				// Go through each style bag and
				// find a style bag that contains
				// the provided style
				foreach (StyleBag styleBag in StyleBags)
				{
					foreach (DictionaryEntry entry in styleBag)
					{
						if (entry.Value == style)
						{
							return styleBag;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Registers a style bag with the manager.
		/// </summary>
		/// <param name="styleBag">The style bag to register.</param>
		internal static void Register(
			StyleBag styleBag
			)
		{
			lock (StyleBags)
			{
				// Register is called both from the constructor and from Deserialize, so duplicates
				// are skipped.
				if (!StyleBags.Contains(styleBag))
				{
					StyleBags.Add(styleBag);
				}
			}
		}

		/// <summary>
		/// Unregisters a style bag from the manager.
		/// </summary>
		/// <param name="styleBag">The style bag to unregister.</param>
		internal static void Unregister(
			StyleBag styleBag
			)
		{
			lock (StyleBags)
			{
				if (StyleBags.Contains(styleBag))
				{
					StyleBags.Remove(styleBag);
				}
			}
		}
	}
}
