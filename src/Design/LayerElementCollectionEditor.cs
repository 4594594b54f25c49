using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace IxdaLio.DrariRix.Design
{
    ///----------------------------------------------------------------------------------
    /// <summary>
    ///   This is a layer element collection editor.</summary>
    ///----------------------------------------------------------------------------------
    public class LayerElementCollectionEditor : CrossReferenceElementCollectionEditor
    {
        ///----------------------------------------------------------------------------------
        /// <summary>
        ///   This constructs a LayerElementCollectionEditor.</summary>
        ///
        /// <param name="type">
        ///   This is the class type for the editor.</param>
        ///----------------------------------------------------------------------------------
        public LayerElementCollectionEditor(Type type)
            : base(type)
        {
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        ///   This edits the value of a LayerElementCollection.</summary>
        ///
        /// <param name="context">
        ///   This is the context to use for editing the value.</param>
        /// <param name="provider">
        ///   This is the service provider to use for editing the value.</param>
        /// <param name="value">
        ///   This is the LayerElementCollection.</param>
        ///
        /// <returns>
        ///   This returns the collection edited.</returns>
        ///----------------------------------------------------------------------------------
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) 
        {
            if (value != null && value is LayerElementCollection)
            {
                // Populate the source collection.
                LayerElementCollection  collection  = (LayerElementCollection)value;
                // With no owner or no page, the source list is not populated and the base editor
                // runs with its existing source.
                if (collection.Owner != null && collection.Owner.Page != null)
                {
                    // The source is the elements of the owner's page; the final flag's meaning is
                    // defined by PopulateSourceCollection.
                    this.PopulateSourceCollection(context, provider, collection.Owner.Page, true);
                }
            }
            return base.EditValue(context, provider, value);
        }
    }
}
