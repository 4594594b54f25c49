namespace IxdaLio.DrariRix
{
	using System;
	using System.Collections;
	using System.ComponentModel;

	/// <summary>
	/// The elements selected on a page. Adding an element to the collection selects it and
	/// removing it deselects it (<see cref="Element.Selected"/>); the elements are told of the
	/// change through their SelectedStateChanging/SelectedStateChanged events.
	/// </summary>
	[ContentsHookable(false)]
	[Editor(typeof(Design.SelectedElementCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public sealed class SelectedElementCollection : ExtendedCollectionBase, IList, ICollection, IEnumerable
	{
		#region Fields

		private Page owner; // Page owning the selection

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Page that owns the selection.</param>
		public SelectedElementCollection(Page owner)
			: base(false)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			this.owner = owner;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Selects an element. When the page allows a single selection only, the elements selected
		/// before are deselected. An element already selected is left in place.
		/// </summary>
		/// <param name="element">Element to select.</param>
		public void Add(Element element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (owner != null && !owner.AllowMultipleElementSelections)
			{
				for (int i = Count - 1; i >= 0; i--)
				{
					if (InnerList[i] != element)
						List.RemoveAt(i);
				}
			}

			if (!InnerList.Contains(element))
				List.Add(element);
		}

		/// <summary>
		/// Tests whether the specified element is selected.
		/// </summary>
		public bool Contains(Element element)
		{
			return InnerList.Contains(element);
		}

		/// <summary>
		/// Returns the position of an element in the selection, or -1.
		/// </summary>
		public int IndexOf(Element element)
		{
			return InnerList.IndexOf(element);
		}

		/// <summary>
		/// Deselects an element; an element that is not selected is ignored.
		/// </summary>
		public void Remove(Element element)
		{
			if (InnerList.Contains(element))
				List.Remove(element);
		}

		/// <summary>
		/// Copies the selected elements to an array.
		/// </summary>
		public void CopyTo(Element[] array, int index)
		{
			InnerList.CopyTo(array, index);
		}

		/// <summary>
		/// Disposes the collection; the elements keep their selected state.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				if (!Disposed)
					owner = null;
			}
			finally
			{
				base.Dispose();
			}
		}

		/// <summary>
		/// Only elements can be selected.
		/// </summary>
		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			if (!(value is Element))
				throw new Exception("This collection only handles items of Element type");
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

		#region Properties

		/// <summary>
		/// Gets the base object owner of this collection.
		/// </summary>
		protected override BaseObject BaseObjectOwner
		{
			get { return owner; }
		}

		/// <summary>
		/// Gets the selected element at the given position (read-only).
		/// </summary>
		public Element this[int index]
		{
			get { return List[index] as Element; }
		}

		/// <summary>
		/// Gets the page that owns the selection.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		[Hookable(false)]
		public Page Owner
		{
			get { return owner; }
		}

		#endregion
	}
}
