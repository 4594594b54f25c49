using System;
using System.Globalization;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Searching;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Provides a type converter to convert element container objects to and from other representations.
    /// </summary>
    public class ElementContainerConverter : TypeConverter
    {
        /// <summary>
        /// Gets a value indicating whether this converter can convert an object to the given destination type using the context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a format context. </param>
		/// <param name="sourceType">A Type that represents the type of value to convert.</param>
        /// <returns>true if this object can perform the conversion; otheriwse, false.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(string) || base.CanConvertFrom(context, sourceType));
        }

        /// <summary>
        /// Returns whether this converter can convert the object to the specified type, using the specified context.
        /// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <param name="destinationType">A Type that represents the type you want to convert to.</param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(string) || base.CanConvertTo(context, destinationType));
        }

        /// <summary>
        /// Converts the given object to ElementContainer object.
        /// </summary>
        /// <param name="context">A formatter context.</param>
        /// <param name="culture">Culture to be used in conversion.</param>
        /// <param name="value">The value to convert.</param>
        /// <returns>An Object that represents the converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Only strings are parsed; any other value goes to the base converter.
            if (!(value is string)) return base.ConvertFrom(context, culture, value);
            string s = (string) value;
            if (context != null && context.Instance != null)
            {
                Page page = ElementConverterHelper.GetPageFromContext(context);
                if (page != null)
                {
                    // "Page" in any letter case names the page itself and takes priority over any
                    // element named the same.
                    if (String.Compare(s, "Page", true) == 0) return page;

                    // Display names use dots between levels; the stored object path puts
                    // ".Elements." between them, for example "G1.Box" becomes "G1.Elements.Box".
                    // ConvertTo does the reverse.
                    s = System.Text.RegularExpressions.Regex.Escape(page.Elements.FullyQualifiedName + "." + s.Replace(".", ".Elements."));
                    // The pattern starts with the path of the page's elements and "^" and "$" anchor
                    // it at both ends, so a name that is only part of a longer one does not match.
                    Element e = page.FindSingleObject(new RegexSearchForName("^" + s  + "$", true)) as Element;
                    if (e != null) return e;
                }
            }

            // An unresolved name throws ArithmeticException; callers that catch failures must
            // expect this type.
            throw new ArithmeticException("Unknown element container object name!");
        }

        /// <summary>
        /// Converts the given object to string.
        /// </summary>
        /// <param name="context">A formatter context.</param>
        /// <param name="culture">Culture to be used in conversion.</param>
        /// <param name="value">The value to convert.</param>
        /// <param name="destinationType">The Type to convert the value parameter to.</param>
        /// <returns>An Object that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is IElementContainer)
            {
                Page page = ElementConverterHelper.GetPageFromContext(context);
                if (page != null)
                {
                    if (value == page) return "Page";
                    // A container that is neither the page nor an Element falls through to the
                    // base converter.
                    if (value is Element) return ((Element)value).GetObjectName(page.Elements).Replace(".Elements.", ".");
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Gets the available containers among the page's whole elements tree.
        /// </summary>
        /// <param name="container">Current element container</param>
        /// <param name="onlyTopLevel">If true, only container objects that are
        /// contained directly by the current page are retreived; otherwise, the
        /// whole element tree is done in search of element containers. </param>
        /// <returns>SimpleElementCollection of container objects.</returns>
        private SimpleElementCollection GetElementContainers(IElementContainer container, bool onlyTopLevel)
        {
            SimpleElementCollection containers = new SimpleElementCollection();
            // Depth-first, each container comes just before the containers it holds; the
            // onlyTopLevel flag is passed down unchanged.
            for (int i = 0; i < container.Elements.Count; i++)
            {
                Element e = container.Elements[i];
                if (e is IElementContainer)
                {
                    containers.Add(e);
                    if (!onlyTopLevel)
                    {
                        foreach (Element c in GetElementContainers(e as IElementContainer, onlyTopLevel))
                            containers.Add(c);
                    }
                }
            }
            return containers;
        }

        /// <summary>
        /// Returns a collection of standard values returned from System.ComponentModel.TypeConverter.GetStandardValues().
        /// </summary>
		/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
		/// <returns>A System.ComponentModel.TypeConverter.StandardValuesCollection that holds a standard set of valid values, or null if the data type does not support a standard set of values.</returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Without an instance there is no page to search, so the base values are returned.
            if (context == null || context.Instance == null) return base.GetStandardValues (context);

            ArrayList elementList = new ArrayList();
            Page page = ElementConverterHelper.GetPageFromContext(context);
            SimpleElementCollection containers = page != null ? GetElementContainers(page, false) : new SimpleElementCollection();
            if (context.Instance is Element)
            {
                Element e = context.Instance as Element;
                // An element may change parent only if it can leave its current group, or join one
                // when it is not in a group; otherwise only its current container is offered.
                if ((e.Container is Group && e.CanRemoveFromGroup()) ||
                    !(e.Container is Group) && e.CanAddToGroup())
                {
                    foreach (Element c in containers)
                    {
                        // The current container is always listed, even when locked, so the present
                        // value stays selectable.
                        if (c == e.Container)
                        {
                            elementList.Add(c);
                            continue;
                        }

                        // Locked containers and the element being edited itself are never offered.
                        if ((c as IElementContainer).Locked || 
                            ElementConverterHelper.IsInContext(context, c)) continue;

                        // Check circular parenting
                        bool isCircular = false;
                        if (e is IElementContainer)
                        {
                            // Walks up from the candidate; if the edited element appears among its
                            // ancestors, moving it there would make the element contain itself.
                            for (Element ce = c; ce != null && ce.Container != null; ce = ce.Container as Element)
                                if (ce.Container == e) isCircular = true;
                            if (isCircular) continue;
                        }

                        elementList.Add(c);
                    }

                    // The page goes first as the top-level choice.
                    if (page != null) elementList.Insert(0, page);
                }
                else if (e.Container != null) elementList.Add(e.Container);
                
            }
            else if (context.Instance is Array)
            {
                // Works on a clone so the loops below do not walk the grid's own selection array.
                Array elements = (context.Instance as Array).Clone() as Array;
                if (page != null) elementList.Insert(0, page);
               
                elementList.AddRange(containers);
                foreach (Element e in elements)
                {
                    // Stop early once no container suits every selected element.
                    if (elementList.Count == 0) break;

                    // Iterates over a snapshot because matching containers are removed from
                    // elementList during the loop.
                    foreach (IElementContainer c in elementList.ToArray(typeof(IElementContainer)) as IElementContainer[])
                    {
                        if ((e.Container is Group && e.CanRemoveFromGroup()) ||
                            !(e.Container is Group) && e.CanAddToGroup())
                        {
                            // An element's current container is never removed for that element.
                            if (e.Container == c) continue;
                            bool isCircular = false;

                            // Check locked
                            isCircular = (c.Locked || c is Element && ElementConverterHelper.IsInContext(context, c as Element));
                            // Check circular parenting
                            if (!isCircular && c is Element && e is IElementContainer)
                            {
                                for (Element ce = c as Element; ce != null && ce.Container != null; ce = ce.Container as Element)
                                    if (ce.Container == e) { isCircular = true; break; }
                            }
                            if (isCircular) elementList.Remove(c);
                        }
                        else
                        {
                            // An element that cannot move keeps only its current container, so for
                            // the whole selection only a shared container can remain.
                            if (c != e.Container) elementList.Remove(c);
                        }
                    }
                }
            }
            return new StandardValuesCollection(elementList);
        }
		
		/// <summary>
        /// Returns whether this object supports a standard set of values that can be picked from a list, using the specified context.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that provides a formatting context.</param>
        /// <returns>true if System.ComponentModel.TypeConverter.GetStandardValues() should be called to find a common set of values the object supports; otherwise, false. The default implementation for System.ComponentModel.TypeConverter.GetStandardValuesSupported() will return false. If you want to implement a standard values picker for your object, you need only override your type converter's System.ComponentModel.TypeConverter.GetStandardValues() and System.ComponentModel.TypeConverter.GetStandardValuesSupported() method and have it return true.</returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
