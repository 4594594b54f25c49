using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace IxdaLio.DrariRix.Design
{
    ///--------------------------------------------------------------------------------
    /// <summary>
    ///   This is an editor for flagged enumertion properties.</summary>
    ///--------------------------------------------------------------------------------
    public class FlaggedEnumTypeEditor : UITypeEditor
    {
        ///--------------------------------------------------------------------------------
        /// <summary>
        ///   This is a check list box for the enumeration.</summary>
        ///--------------------------------------------------------------------------------
        private CheckedListBox listBox;

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///   This is the edited value for the enumeration.</summary>
        ///--------------------------------------------------------------------------------
        private object          editedValue;

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///   This is the enumeration type.</summary>
        ///--------------------------------------------------------------------------------
        private Type            enumType;

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///   This indicates whether or not the callback handler is currently checking
        ///   list boxe items or not.</summary>
        ///--------------------------------------------------------------------------------
        private bool            isInListBoxItemCheckHandler;

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///   Initializes a new instance of the FlaggedEnumTypeEditor class.</summary>
        ///--------------------------------------------------------------------------------
        public FlaggedEnumTypeEditor()
            : base()
        {
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///   This edits a flagged enumeration value.</summary>
        ///
        /// <param name="context">
        ///   This is the descriptor context to use for editing the value.</param>
        /// <param name="provider">
        ///   This is the service provider to use for editing the value.</param>
        /// <param name="value">
        ///   This is the flagged enumeration value.</param>
        ///
        /// <returns>
        ///   This returns the edited value.</returns>
        ///--------------------------------------------------------------------------------
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Editing happens only when the property type and a service provider are known;
            // otherwise the incoming value is returned as it was.
            if (context != null && context.PropertyDescriptor != null && provider != null)
            {
                Type type = context.PropertyDescriptor.PropertyType;
                // Only enum-typed properties get the checked list, though the [Flags] attribute
                // itself is never checked.
                if (type.IsEnum == true)
                {
                    IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                    if (service != null)
                    {
                        // Set up the enumeration type, list box, etc...
                        this.enumType   = type;
                        // A fresh list box is built for each edit and disposed afterwards, so no
                        // check state carries over from an earlier edit.
                        this.listBox    = new CheckedListBox();
                        this.listBox.CheckOnClick = true;
                        // The items must be added before SetEditedValue, which sets check states
                        // by item index.
                        this.PopulateListBox();
                        // The initial check states are set before the ItemCheck handler is
                        // attached, so they are not taken as user clicks.
                        this.SetEditedValue(value);
                        // Register the list box, show the editor modal, and unregister list box.
                        this.listBox.ItemCheck += new ItemCheckEventHandler(this.OnListBoxItemCheck);
                        // DropDownControl blocks until the drop-down closes; editedValue holds
                        // whatever the clicks built up by then.
                        service.DropDownControl(this.listBox);
                        value   = this.editedValue;
                        // Unsubscribing with a new delegate instance works because delegate
                        // equality compares target and method.
                        this.listBox.ItemCheck -= new ItemCheckEventHandler(this.OnListBoxItemCheck);
                        // Get rid of the list box and null out editing values.
                        this.listBox.Dispose();
                        this.enumType   = null;
                        this.editedValue   = null;
                    }
                }
            }
            // When any precondition fails, this is the original value, unchanged.
            return value;   // Return the resulting value.
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///   This gets the edit style for this type editor.</summary>
        ///
        /// <param name="context">
        ///   This is the context to get the edit style for.</param>
        ///
        /// <returns>
        ///   This returns the UI type editor edit style.</returns>
        ///--------------------------------------------------------------------------------
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context != null && context.PropertyDescriptor != null)
            {
                // The drop-down style is reported for any property with a descriptor, including
                // non-enum ones, which EditValue then passes through unchanged.
                return UITypeEditorEditStyle.DropDown;
            }
            return base.GetEditStyle(context);
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///   This is a ItemCheck callback handler for the list box.</summary>
        ///
        /// <param name="sender">
        ///   This is the object sending the ItemCheck event.</param>
        /// <param name="e">
        ///   This are the arguments for the ItemCheck event.</param>
        ///--------------------------------------------------------------------------------
        private void OnListBoxItemCheck(object sender, ItemCheckEventArgs e)
        {
            // SetEditedValue below calls SetItemCheckState, which raises ItemCheck again; this
            // flag stops that from recursing and re-applying the change.
            if (this.isInListBoxItemCheckHandler == false)
            {
                this.isInListBoxItemCheckHandler = true;
                // Get the item name and see if the current value has changed or not.
                string name = this.listBox.GetItemText(this.listBox.Items[e.Index]);
                // The cast to int means the enum's underlying type must unbox as int; an enum over
                // long or byte would throw here.
                int value   = (int)(Enum.Parse(this.enumType, name));
                int editedValue = (this.editedValue == null ? 0 : (int)(this.editedValue));

                // If the current check value is indeteminate then set the new value to checked.
                if (e.CurrentValue == CheckState.Indeterminate)
                {
                    // A partly set composite item (shown as indeterminate) becomes fully checked
                    // on click, adding all of its bits.
                    e.NewValue = CheckState.Checked;
                }
                // Check the new value.
                if (e.NewValue == CheckState.Checked)
                {
                    // Process the value for the item being checked.
                    if (value == 0)                 // None.
                    {
                        // Checking the zero-valued member clears every flag, e.g. 0b0110 becomes
                        // 0.
                        editedValue = 0;
                    }
                    else                            // Not none.
                    {
                        // For example, checking 0b0100 while the value is 0b0010 gives 0b0110.
                        editedValue |= value;
                    }
                }
                else if (e.NewValue == CheckState.Unchecked && value != 0)
                {
                    // XOR clears only bits that are already set, since a checked or indeterminate
                    // item shares bits with the value; unchecking the zero member does nothing.
                    editedValue ^= value;
                }
                // Re-deriving every item's state from the new value updates composite items and
                // the zero member along with the clicked one.
                this.SetEditedValue(Enum.ToObject(this.enumType, editedValue));
                this.isInListBoxItemCheckHandler = false;
            }
        }

        ///--------------------------------------------------------------------------------
        /// <summary>
        ///   This populates the list box for the enumeration values.</summary>
        ///--------------------------------------------------------------------------------
        private void PopulateListBox()
        {
            if (this.listBox == null)
            {
                throw new Exception("this.listBox is null");
            }
            if (this.enumType == null)
            {
                throw new Exception("this.enumType is null");
            }
            // The items are names in Enum.GetNames order; handlers map each back to its value with
            // Enum.Parse.
            this.listBox.Items.Clear();
            foreach (string name in Enum.GetNames(this.enumType))
            {
                this.listBox.Items.Add(name, false);
            }
        }
    
        ///--------------------------------------------------------------------------------
        /// <summary>
        ///   This sets the edited value based on the given value.</summary>
        ///
        /// <param name="value">
        ///   This is the value to set the edited value based on.</param>
        ///--------------------------------------------------------------------------------
        private void SetEditedValue(object value)
        {
            if (this.listBox == null)
            {
                throw new Exception("this.listBox is null");
            }
            if (this.enumType == null)
            {
                throw new Exception("this.enumType is null");
            }
            // Null is allowed and means no flags; any other value must be exactly the enum type,
            // not its underlying integer.
            if (value != null && value.GetType().Equals(this.enumType) == false)
            {
                throw new ArgumentException("Value type is incompatible with this.enumType", "value");
            }
            this.editedValue = value;
            // Here null counts as 0, the same as the handler uses.
            int editedValue     = (value == null ? 0 : (int)(value));
            for (int i = 0; i < this.listBox.Items.Count; ++i)
            {
                CheckState state = CheckState.Unchecked;
                if (value != null)
                {
                    // Get the item name and see if the current value has changed or not.
                    string name = this.listBox.GetItemText(this.listBox.Items[i]);
                    int checkValue   = (int)(Enum.Parse(this.enumType, name));

                    // See if the current value has this type in it ect.
                    if ((editedValue & checkValue) != 0)
                    {
                        // For example, value 0b0010 and item 0b0110 share some bits but not all,
                        // so the item shows as indeterminate.
                        if ((editedValue & checkValue) == checkValue)
                        {
                            state = CheckState.Checked;
                        }
                        else
                        {
                            state = CheckState.Indeterminate;
                        }
                    }
                    // The zero member is checked only when no flag is set, because ANDing with 0
                    // never matches.
                    if (checkValue == 0 && editedValue == 0)
                    {
                        state = CheckState.Checked;
                    }                            
                }
                this.listBox.SetItemCheckState(i, state);
            }
        }
    }
}
