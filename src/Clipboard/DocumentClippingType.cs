namespace IxdaLio.DrariRix.Clipboard
{
	/// <summary>
	/// The kind of content a document clipping holds.
	/// </summary>
	public enum DocumentClippingType
	{
		/// <summary>Elements (ElementClipping).</summary>
		Element,
		/// <summary>Layers (LayerClipping).</summary>
		Layer,
		/// <summary>Pages (PageClipping).</summary>
		Page
	}
}
