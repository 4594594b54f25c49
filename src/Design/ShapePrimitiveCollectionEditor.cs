using System;
using System.Windows.Forms;
using IxdaLio.DrariRix;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// A collection editor for shape primitives.
	/// </summary>
	public class ShapePrimitiveCollectionEditor : ExtendedCollectionEditor
	{
        /// <summary>Initializes a new instance of the ShapePrimitiveCollectionEditor class using the specified collection type.</summary>
        /// <param name="type">A System.Type indicating the type of the collection.</param>
        public ShapePrimitiveCollectionEditor(Type type) : base(type) { }

        /// <summary>
        /// Customizes the collection editor to not allow new primitives to be added to a shape instance.
        /// </summary>
        /// <param name="itemType">The data type of the collection member.</param>
        /// <returns>A new collection member instance of the data type passed in as an argument.</returns>
        protected override object CreateInstance(Type itemType)
        {
            // Item types other than ShapePrimitive, including subclasses, are still created by the
            // base editor.
            if (itemType != typeof(ShapePrimitive))
                return base.CreateInstance(itemType);
            else
            {
                // Add-primitive operation disallowed - show a message and return null
                if (Environment.UserInteractive)
                    MessageBox.Show("Adding new primitives to a shape is not supported.", TitleStripper.GetStrippedTitle(this.CollectionEditorForm.TopLevelControl), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // Returning null instead of an instance means no primitive is added. The message
                // box is shown only in interactive sessions, so a non-interactive host does not
                // block on it.
                return null;
            }
        }

        /// <summary>Sets the specified array of objects as the current collection. Called when the user presses the "OK" button.</summary>
        /// <param name="editValue">The original object being edited.</param>
        /// <param name="value">The new array of objects for the collection.</param>
		/// <returns>The edited object.</returns>
		protected override object SetItems(object editValue, object[] value)
		{
			// The base call applies the new items first. Owner.Trim then runs on the updated
			// collection.
			editValue = base.SetItems(editValue, value);
			// Trim is called only for a ShapePrimitiveCollection. It assumes Owner is non-null.
			if (editValue is ShapePrimitiveCollection)
				(editValue as ShapePrimitiveCollection).Owner.Trim(false); // should clean up any weird bounds after primitive reordering
			return editValue;
		}
    }
}
