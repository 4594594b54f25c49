using System;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Collection editor for the layers an element belongs to.
	/// </summary>
	public class ElementLayerCollectionEditor : CrossReferenceLayerCollectionEditor
	{
        /// <summary>
        /// Constructor for collection editor
        /// </summary>
        /// <param name="type"></param>
        public ElementLayerCollectionEditor(Type type) : base(type)
        {
        }

        /// <summary>
        /// Returns true if the instance can be removed from the collection, otherwise
        /// returns false.
        /// </summary>
        /// <param name="value">The object representing the instance, which should 
        /// actually be a System.Type object that represents the type of the instance.</param>
        /// <returns>whether instance can be removed or not.</returns>
        protected override bool CanRemoveInstance(object value)
        {
            // Locked layers cannot be removed from the element's layer list.
            if (value is Layer && ((Layer)value).Locked) return false;
            return base.CanRemoveInstance(value);
        }

        /// <summary>
        /// Edits the value of the specified object using the editor style indicated by the 
        /// System.ComponentModel.Design.UITypeEditor.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
        /// <param name="provider">An IServiceProvider that this editor can use to obtain services.</param>
        /// <param name="value">The object to edit.</param>
        /// <returns>The new value of the object. If the value of the object hasn't changed, this should return the same object it was passed.</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (value != null && value is ElementLayerCollection)
            {
                ElementLayerCollection layers = (ElementLayerCollection) value;
                // The source list is filled only when the collection has an owner on a page;
                // otherwise the editor opens with its existing source list.
                if (layers.Owner != null && layers.Owner.Page != null)
                {
                    this.PopulateSourceCollection(context, provider, layers.Owner.Page);
                }
            }
            return base.EditValue(context, provider, value);
        }
		
		/// <summary>
        /// Populates the source collection of available layers.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
        /// <param name="provider">An IServiceProvider that this editor can use to obtain services.</param>
        /// <param name="page">The page whose unlocked layers are offered.</param>
        protected override void PopulateSourceCollection(ITypeDescriptorContext context, IServiceProvider provider, Page page)
        {
            // Cleared first so layers from a previous page or edit never carry over; locked layers
            // are never offered.
            this.InnerList.Clear();
			if (page != null)
			{
				foreach (Layer l in page.Layers)
					if (!l.Locked) this.InnerList.Add(l);
			}
        }
    }
}
