using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Helper methods shared by the element related type converters.
	/// </summary>
	internal class ElementConverterHelper
	{
        /// <summary>
        /// Gets the page object parent of the element found in ITypeDescriptorContext
        /// </summary>
        /// <param name="context">Context to get information from</param>
        /// <returns>Page object that contains the element of the context. Null if not found.</returns>
        internal static Page GetPageFromContext(ITypeDescriptorContext context)
        {
            if (context == null) return null;

            Page page = null;
            object o = context.Instance;
            // When the context is a grid item, parent items are walked until one has a value the
            // page can be found from.
            GridItem gridItem = context as GridItem;
            while (o != null)
            {
                if (o is Page) return (Page) o;
                if (o is Element) return ((Element)o).Page;
                if (o is Array)
                {
                    foreach (object e in (Array) o)
                    {
                        if (e is Element)
                        {
                            // An array yields a page only if every item is an Element on the same
                            // non-null page; any other item, or a second page, gives null.
                            if (page == null) 
                            {
                                page = ((Element)e).Page;
                                if (page != null) continue;
                            }
                            else if (page == ((Element)e).Page) continue;
                        }
                        return null;
                    }
                    return page;
                }
                if (gridItem != null)
                {
                    o = null;
                    while (o == null && gridItem != null)
                    {
                        gridItem = gridItem.Parent;
                        if (gridItem != null) o = gridItem.Value;
                    }
                }
                else o = null;
            }
            return page;
        }

        /// <summary>
        /// Checks if the element is contained in the context object
        /// </summary>
        /// <param name="context">Context to get information from</param>
        /// <param name="element">The element to check if it's included in the context object</param>
        /// <returns>True is the context object contains the element (or itself if single element context), otherwise false if not included</returns>
        internal static bool IsInContext(ITypeDescriptorContext context, Element element)
        {
            if (element != null)
            {
                // Context is not null-checked here; the caller must pass a context.
                if (element == context.Instance) return true;
                if (context.Instance is Array)
                {
                    foreach (object o in (Array)context.Instance)
                        if (element == o) return true;
                }
            }
            return false;
        }
    }
}
