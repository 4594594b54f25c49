using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace IxdaLio.DrariRix.Design
{
    ///----------------------------------------------------------------------------------
    /// <summary>
    ///   This is a ForceDirectedFixedElementsCollection editor.</summary>
    ///----------------------------------------------------------------------------------
    public class ForceDirectedFixedElementsCollectionEditor : CrossReferenceElementCollectionEditor
    {
        ///----------------------------------------------------------------------------------
        /// <summary>
        ///   This constructs a ForceDirectedFixedElementsCollectionEditor.</summary>
        ///
        /// <param name="type">
        ///   This is the class type for the editor.</param>
        ///----------------------------------------------------------------------------------
        public ForceDirectedFixedElementsCollectionEditor(Type type)
            : base(type)
        {
        }

        ///----------------------------------------------------------------------------------
        /// <summary>
        ///   This edits the value of a ForceDirectedFixedElementsCollection.</summary>
        ///
        /// <param name="context">
        ///   This is the context to use for editing the value.</param>
        /// <param name="provider">
        ///   This is the service provider to use for editing the value.</param>
        /// <param name="value">
        ///   This is the ElementCollection or FormattedElementCollection.</param>
        ///
        /// <returns>
        ///   This returns the collection edited.</returns>
        ///----------------------------------------------------------------------------------
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            if (value != null && value is SimpleElementCollection)
            {
                ForceDirectedLayoutEngineBase forceEngine = null;

                // Get the current force engine.
                object item = context.Instance;
                // When the instance is not a layout engine, the search walks up the grid items and
                // skips those with null values until it finds an engine or reaches the root.
                System.Windows.Forms.GridItem newContext = context as System.Windows.Forms.GridItem;
                while (item != null)
                {
                    if (item is ForceDirectedLayoutEngineBase)
                    {
                        forceEngine = item as ForceDirectedLayoutEngineBase;
                        break;
                    }
                    else if (newContext != null)
                    {
                        // item is reset so that the loop ends if no parent with a value is found.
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

                // With no engine found, or an engine with no container, the base editor runs with
                // whatever source it already holds.
                if (forceEngine != null && forceEngine.Container != null)
                {
                    // Populate the source collection.
                    this.PopulateSourceCollection(context, provider, forceEngine.Container, false);
                    // The list is walked backwards so that RemoveAt does not shift the items not
                    // yet visited.
                    if (this.SourceCollection is System.Collections.IList)
                    {
                        for (int i = this.SourceCollection.Count - 1; i >= 0; i--)
                        {
                            // Connectors are dropped; only non-connector elements can be fixed. A
                            // non-Element entry would throw a NullReferenceException here.
                            if ((((this.SourceCollection as System.Collections.IList)[i]) as Element).IsConnector == true)
                            {
                                (this.SourceCollection as System.Collections.IList).RemoveAt(i);
                            }
                        }
                    }
                }
            }
            return base.EditValue(context, provider, value);
        }
    }
}
