using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace IxdaLio.DrariRix.Design
{
    ///----------------------------------------------------------------------------------
    /// <summary>
    ///   This is a HierarchyLayer collection editor.</summary>
    ///----------------------------------------------------------------------------------
    public class HierarchyLayersCollectionEditor : CrossReferenceLayerCollectionEditor
    {
        ///----------------------------------------------------------------------------------
        /// <summary>
        ///   This constructs a HierarchyLayersCollectionEditor.</summary>
        ///
        /// <param name="type">
        ///   This is the class type for the editor.</param>
        ///----------------------------------------------------------------------------------
        public HierarchyLayersCollectionEditor(Type type)
            : base(type)
        {
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        ///   This edits the value of a HierarchyLayerCollection.</summary>
        ///
        /// <param name="context">
        ///   This is the context to use for editing the value.</param>
        /// <param name="provider">
        ///   This is the service provider to use for editing the value.</param>
        /// <param name="value">
        ///   This is the layer collection.</param>
        ///
        /// <returns>
        ///   This returns the collection edited.</returns>
        ///----------------------------------------------------------------------------------
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) 
        {
            if (value != null && value is SimpleLayerCollection)
            {
                HierarchicalLayoutEngine    engine   = null;

                // Get the current hierarchy engine.
                object                      item        = context.Instance;
                // The search walks up the grid items until it finds a hierarchical engine,
                // skipping items with null values.
                System.Windows.Forms.GridItem  newContext  = context as System.Windows.Forms.GridItem;
                while (item != null)
                {
                    if (item is HierarchicalLayoutEngine)
                    {
                        engine   = item as HierarchicalLayoutEngine;
                        break;
                    }
                    else if (newContext != null)
                    {
                        // item is cleared so that the walk stops when the root is reached without
                        // finding an engine.
                        item = null;
                        do
                        {
                            newContext = newContext.Parent;
                            if (newContext == null)
                            {
                                break;
                            }
                            item = newContext.Value;
                        }
                        while (item == null);
                    }
                    else
                    {
                        item = null;
                    }
                }

                if (engine != null)
                {
                    // Get the page being used or the page of the element.
                    Page page = engine.Container is Page ? engine.Container as Page :
                                                           (engine.Container as Element).Page;
                    // Layers are offered only from the page that owns the engine; with no page,
                    // the base editor's source is left as it was.
                    if (page != null)
                    {
                        // Populate the source collection.
                        this.PopulateSourceCollection(context, provider, page);
                    }
                }
            }
            return base.EditValue(context, provider, value);
        }
    }
}
