using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Collection editor for element collections.
    /// </summary>
    public class ElementCollectionEditor : ExtendedCollectionEditor
    {
        /// <summary>
        /// Set on each EditValue call so CreateInstance can pass the collection being edited to the
        /// add dialog.
        /// </summary>
        private ContainerElementCollection editedCollection;

        /// <summary>
        /// Contains the list of primitive element types that allow
        /// AddPrimitiveElementsDialog to be used in creating instances
        /// of the type
        /// </summary>
        private static ArrayList PrimitiveElementTypes;

        /// <summary>
        /// Static constructor to initialize the list of primitive element types
        /// </summary>
        static ElementCollectionEditor()
        {
            // Types listed here are created through the add dialog rather than by default
            // construction, and they are also the only types offered for new items.
            PrimitiveElementTypes = new ArrayList();
            PrimitiveElementTypes.Add(typeof(ElementArc));
            PrimitiveElementTypes.Add(typeof(ElementCircularArc));
            PrimitiveElementTypes.Add(typeof(ElementArtisticText));
            PrimitiveElementTypes.Add(typeof(ElementBezierCurve));
            PrimitiveElementTypes.Add(typeof(ElementCardinalCurve));
            PrimitiveElementTypes.Add(typeof(ElementClosedCardinalCurve));
            PrimitiveElementTypes.Add(typeof(ElementCurve));
            PrimitiveElementTypes.Add(typeof(ElementEllipse));
            PrimitiveElementTypes.Add(typeof(ElementLine));
            PrimitiveElementTypes.Add(typeof(ElementLines));
            PrimitiveElementTypes.Add(typeof(ElementParagraphText));
            PrimitiveElementTypes.Add(typeof(ElementPie));
            PrimitiveElementTypes.Add(typeof(ElementPolygon));
            PrimitiveElementTypes.Add(typeof(ElementPicture));
            PrimitiveElementTypes.Add(typeof(ElementRectangle));
            PrimitiveElementTypes.Add(typeof(ConnectorLine));
            PrimitiveElementTypes.Add(typeof(ConnectorCardinalCurve));
            PrimitiveElementTypes.Add(typeof(RoutingConnector));
        }

        /// <summary>
        /// Constructor for collection editor to edit element collections
        /// </summary>
        /// <param name="type"></param>
        public ElementCollectionEditor(Type type) : base(type)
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
            // An element that refuses removal blocks the removal before the base editor is asked.
            if (value is Element && 
                !((Element)value).CanRemove()) return false;
            return base.CanRemoveInstance(value);
        }

        /// <summary>
        /// Creates a new instance of the specified collection item type. Primitive element
        /// types are created through the add primitive element dialog.
        /// </summary>
		/// <param name="itemType">The type of item to create.</param>
        /// <returns>The new instance, or null if the dialog was cancelled.</returns>
        protected override object CreateInstance(Type itemType)
        {
            // A type outside the primitive list falls back to plain construction.
            if (!PrimitiveElementTypes.Contains(itemType)) return base.CreateInstance(itemType);

            Element element = null;
            AddPrimitiveElementDialog dlg = AddPrimitiveElementDialog.CreateDialog(editedCollection, itemType);
            dlg.ShowDialog();
            // Returning null on cancel means no item is added.
            if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK) element = dlg.InstantiatedElement;
            
            return element;
        }

        /// <summary>
        /// Gets the data types that this collection can contain.
        /// </summary>
        /// <returns>An array of data types that this collection can contain.</returns>
        protected override Type[] CreateNewItemTypes()
        {
            Type[] types = new Type[PrimitiveElementTypes.Count];
            PrimitiveElementTypes.CopyTo(types, 0);
            return types;
        }

        /// <summary>
        /// Edits the value of the specified object using the editor style indicated by the 
        /// System.ComponentModel.Design.UITypeEditor.
        /// </summary>
        /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
        /// <param name="value">The object to edit.</param>
        /// <param name="provider">An IServiceProvider that this editor can use to obtain services.</param>
        /// <returns>The new value of the object. If the value of the object hasn't changed, this should return the same object it was passed.</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Reset first so a non-container value never leaves the previous collection in place
            // for the dialog.
            editedCollection = null;
            if (value != null && value is ContainerElementCollection)
                editedCollection = (ContainerElementCollection)value;
            return base.EditValue(context, provider, value);
        }
    }
}
