namespace IxdaLio.DrariRix
{
	using System;
	using System.Collections;
	using System.ComponentModel;

	/// <summary>
	/// The elements selected on a page. Adding an element to the collection selects it and
	/// removing it deselects it (<see cref="Element.Selected"/>); the elements are told of the
	/// change through their SelectedStateChanging/SelectedStateChanged events. Disposing the
	/// collection leaves the elements' selected state as it is.
	/// </summary>
	[ContentsHookable(false)]
	[Editor(typeof(Design.SelectedElementCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public sealed class SelectedElementCollection : OwnedCollectionBase<Page, Element>, IList, ICollection, IEnumerable
	{
		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Page that owns the selection.</param>
		public SelectedElementCollection(Page owner)
			: base(owner)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Selects an element. When the page allows a single selection only, the elements selected
		/// before are deselected. An element already selected is left in place.
		/// </summary>
		/// <param name="element">Element to select.</param>
		public override void Add(Element element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (Owner != null && !Owner.AllowMultipleElementSelections)
			{
				for (int i = Count - 1; i >= 0; i--)
				{
					if (InnerList[i] != element)
						List.RemoveAt(i);
				}
			}

			base.Add(element);
		}

		/// <summary>
		/// Tells the element its selected state is changing, then inserts it.
		/// </summary>
		protected override void OnInsert(int index, object item)
		{
			if (!Deserializing && InnerList.Contains(item))
				throw new Exception("Specified element is already selected. Duplicates are not allowed");
			(item as Element).RaiseSelectedStateChangingEvent();
			base.OnInsert(index, item);
		}

		/// <summary>
		/// Marks an inserted element as selected.
		/// </summary>
		protected override void InitializeItem(object item)
		{
			base.InitializeItem(item);
			Element element = item as Element;
			if (element != null)
			{
				element.selected = true;
				element.RaiseSelectedStateChangedEvent();
			}
		}

		/// <summary>
		/// Tells the element its selected state is changing, then removes it.
		/// </summary>
		protected override void OnRemove(int index, object item)
		{
			(item as Element).RaiseSelectedStateChangingEvent();
			base.OnRemove(index, item);
		}

		/// <summary>
		/// Tells every element its selected state is changing, then clears the collection.
		/// </summary>
		protected override void OnClear()
		{
			foreach (Element element in InnerList)
				element.RaiseSelectedStateChangingEvent();
			base.OnClear();
		}

		/// <summary>
		/// Marks a removed element as not selected.
		/// </summary>
		protected override void ResetItem(object item)
		{
			Element element = item as Element;
			if (element != null)
			{
				element.selected = false;
				element.RaiseSelectedStateChangedEvent();
			}
			base.ResetItem(item);
		}

		#endregion
	}
}
