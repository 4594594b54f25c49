using System;
using System.Collections;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Clipboard
{
	/// <summary>
	/// Layer Clipping Data Collection class
	/// </summary>
	[Description("Layer Clipping Data Collection class")]
	public class LayerClippingDataCollection : CollectionBase
	{
		/// <summary>
		/// Add a layer clipping data
		/// </summary>
		[Description("Add a layer clipping data")]
		public int Add(LayerClippingData layerClippingData)
		{
			return List.Add(layerClippingData);
		}
		/// <summary>
		/// Check for a layer clipping data
		/// </summary>
		[Description("Check for a layer clipping data")]
		public bool Contains(LayerClippingData layerClippingData)
		{
			return List.Contains(layerClippingData);
		}
		/// <summary>
		/// Return index of a layer clipping data
		/// </summary>
		[Description("Return index of a layer clipping data")]
		public int IndexOf(LayerClippingData layerClippingData)
		{
			return List.IndexOf(layerClippingData);
		}
		/// <summary>
		/// Insert a layer clipping data
		/// </summary>
		[Description("Insert a layer clipping data")]
		public void Insert(int index, LayerClippingData layerClippingData)
		{
			List.Insert(index, layerClippingData);
		}
		/// <summary>
		/// Converts a simple layer collection into a layer clipping data collection.
		/// </summary>
		[Description("Converts a simple layer collection into a layer clipping data collection.")]
		public static explicit operator LayerClippingDataCollection(SimpleLayerCollection layers)
		{
 			// Each layer gets its own new LayerClippingData in source order; an empty input gives
 			// an empty collection.
 			LayerClippingDataCollection layerClippings = new LayerClippingDataCollection();

			foreach (Layer layer in layers)
				layerClippings.Add(new LayerClippingData(layer));

			return layerClippings;
		}
		/// <summary>
		/// Remove a layer clipping data
		/// </summary>
		[Description("Remove a layer clipping data")]
		public void Remove(LayerClippingData layerClippingData)
		{
			List.Remove(layerClippingData);
		}

		/// <summary>
		/// The LayerClippingData at a specified index
		/// </summary>
		[Description("The LayerClippingData at a specified index")]
		public LayerClippingData this[int index]
		{
			get
			{
				// The as cast yields null for an entry of another type instead of throwing.
				return List[index] as LayerClippingData;
			}
			set
			{
				List[index] = value;
			}
		}
	}
}
