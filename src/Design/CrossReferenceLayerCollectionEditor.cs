namespace IxdaLio.DrariRix.Design
{
	using System;
	using System.Collections;
	using System.ComponentModel;

	/// <summary>
	/// Base of the editors of collections that refer to layers of a page (an element's layers, the
	/// layers of a hierarchical layout). Add offers the page's layers that are not in the edited
	/// collection yet; Remove only drops the reference, the layer itself is kept.
	/// </summary>
	[Description("Cross Reference Layer Collection Editor class.")]
	public class CrossReferenceLayerCollectionEditor : CrossReferenceCollectionEditor
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public CrossReferenceLayerCollectionEditor(Type type)
			: base(type, "layers")
		{
		}

		/// <summary>
		/// The layers that may be referred to, filled by <see cref="PopulateSourceCollection"/>.
		/// </summary>
		[Description("The layers that may be referred to.")]
		protected ArrayList InnerList
		{
			get { return this.Sources; }
		}

		/// <summary>
		/// Fills the source list with the layers of the given page.
		/// </summary>
		[Description("Fills the source list with the layers of the given page.")]
		protected virtual void PopulateSourceCollection(ITypeDescriptorContext context, IServiceProvider provider, Page page)
		{
			this.Sources.Clear();
			if (page != null)
				foreach (Layer layer in page.Layers)
					this.Sources.Add(layer);
		}
	}
}
