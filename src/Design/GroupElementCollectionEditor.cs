using System;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Design;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
    ///------------------------------------------------------------------------------
    /// <summary>
    ///   This is an group element collection editor class.</summary>
    ///------------------------------------------------------------------------------
    public class GroupElementCollectionEditor : ElementCollectionEditor
    {
        ///------------------------------------------------------------------------------
        /// <summary>
        ///   Initializes a new instance of the GroupElementCollectionEditor class.</summary>
        ///
        /// <param name="type">
        ///   This is the type of collection class.</param>
        ///------------------------------------------------------------------------------
        public GroupElementCollectionEditor(System.Type type)
            : base(type)
        {
        }

        ///------------------------------------------------------------------------------
        /// <summary>
        ///   This determines if the given value can be removed from the collection.</summary>
        ///
        /// <param name="value">
        ///   This is the element to check if it can be removed.</param>
        ///
        /// <returns>
        ///   This returns true if the element can be removed, else false.</returns>
        ///------------------------------------------------------------------------------
        protected override bool CanRemoveInstance(object value)
        {
            if (value is Element)
            {
                Element element = value as Element;
                // The group check applies only to elements held directly by a Group; all others
                // use the base rule.
                if (element.Container is Group)
                {
                    // ElementFunctionality can refuse the removal, for example to keep a group's
                    // membership valid.
                    if (ElementFunctionality.CanRemoveElementFromGroup(element) == false)
                    {
                        return false;
                    }
                }
            }
            return base.CanRemoveInstance(value);
        }

        ///------------------------------------------------------------------------------
        /// <summary>
        ///   This is called on completion of editng the collection.</summary>
        ///
        /// <param name="context">
        ///   This is the descriptor context.</param>
        /// <param name="value">
        ///   This is the collection being edited.</param>
        /// <param name="discardChanges">
        ///   This is a flag indicating whether we should discard changes or not.</param>
        ///
        /// <returns>
        ///   This returns the resulting collection.</returns>
        ///------------------------------------------------------------------------------
        protected override object OnAfterFinishEditing(ITypeDescriptorContext context, object value, bool discardChanges) 
        {
            // The base result is ignored; the collection passed in is always returned.
            base.OnAfterFinishEditing(context, value, discardChanges);
            // Once the edit is committed and the group is left empty, the group is detached from
            // its container so that no empty group stays behind.
            if (discardChanges == false && value is ContainerElementCollection && 
              (value as ContainerElementCollection).Count == 0 && 
              (value as ContainerElementCollection).Owner is Group)
            {
                ((value as ContainerElementCollection).Owner as Group).Container = null;
            }
            return value;
        }
    }
}
