using System;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Collection editor for editing collections of elements, which belong to the same diagram as the collection itself.
    /// </summary>
    public class SelectedElementCollectionEditor : CrossReferenceElementCollectionEditor
    {
        /// <summary>
        /// The element type is passed through unchanged. The base editor decides which elements can
        /// be offered.
        /// </summary>
        public SelectedElementCollectionEditor(Type type) : base(type) { }

        /// <summary>
	    /// Edits the value of an element collection in its entirety.
	    /// Circularity warning: <b>value</b> may be invalid if a user moves up/down many elements.
	    /// Avoid calling this awkward API to edit a local list: use CollectionBase.List to make changes, 
	    /// as PopulateSourceCollection caches and initializes the checked list boxes when the collection editor is shown.
        /// This call assumes existence of a design time container or else your code will fail.
        /// </summary>
        /// <param name="context">Can be queried for ancillary services such as IUIService or ITypeDescriptorContext.Instance.</param>
        /// <param name="provider">Queried for a IWindowsFormsEditorService to host Forms, and IServiceProvider for more services. May be null.</param>
        /// <param name="value">The collection to edit. Cannot be null. A new collection is decribed here.</param>
        /// <returns>
        /// The new value of the object. If the value of the object has not changed, this should return the same object it was passed.
        /// If no user interface is indicated, or this.EditStyle returns NONE, the original value is returned unchanged.
        /// If the user elected to edit the value, but then cancels, null is returned.
        /// </returns>
	    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	    {
            // Grab existing collection if any
            if(value != null && value is SelectedElementCollection)
            {
                // Only a SelectedElementCollection exposes an Owner. Other values skip population
                // and go straight to the base editor.
                SelectedElementCollection collection = (SelectedElementCollection)value;
                // The candidate list is filled from the owner before the dialog opens. A
                // collection without an owner is edited with whatever source list the base editor
                // already holds.
                if(collection.Owner != null)
                    this.PopulateSourceCollection(context, provider, collection.Owner, true);
            }

			// The base call shows the editor. Its return value, including null on cancel, is
			// passed back unchanged.
			return base.EditValue(context, provider, value);
	    }
    }
}
