namespace IxdaLio.DrariRix.Design
{
	using System;
	using System.Collections;
	using System.ComponentModel;

	/// <summary>
	/// Base of the editors of collections that refer to elements held elsewhere (selection, layer
	/// members, fixed elements). Add offers the elements of the source collection that are not in
	/// the edited collection yet; Remove only drops the reference, the element itself is kept.
	/// </summary>
	[Description("Cross Reference Element Collection Editor class.")]
	public class CrossReferenceElementCollectionEditor : CrossReferenceCollectionEditor
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public CrossReferenceElementCollectionEditor(Type type)
			: base(type, "elements")
		{
		}

		/// <summary>
		/// The elements that may be referred to, filled by <see cref="PopulateSourceCollection"/>.
		/// </summary>
		[Description("The elements that may be referred to.")]
		protected IList SourceCollection
		{
			get { return this.Sources; }
		}

		/// <summary>
		/// Fills the source collection with the elements of the given container, and with the
		/// elements of nested containers too when <paramref name="includeNested"/> is set.
		/// </summary>
		[Description("Fills the source collection with the elements of the given container.")]
		protected virtual void PopulateSourceCollection(ITypeDescriptorContext context, IServiceProvider provider, IElementContainer container, bool includeNested)
		{
			this.Sources.Clear();
			if (container != null)
				AppendElements(container, includeNested);
		}

		private void AppendElements(IElementContainer container, bool includeNested)
		{
			foreach (Element element in container.Elements)
			{
				this.Sources.Add(element);
				if (includeNested && element is IElementContainer)
					AppendElements((IElementContainer)element, true);
			}
		}

		/// <summary>
		/// Only elements of the item type asked for are offered.
		/// </summary>
		private protected override bool IsOffered(object candidate, Type itemType)
		{
			return itemType == null || itemType.IsInstanceOfType(candidate);
		}
	}
}
