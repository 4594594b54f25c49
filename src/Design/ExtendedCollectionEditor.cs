#region Using directives

using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using IxdaLio.Utility;
using System.Reflection;
using System.Drawing;

#endregion

namespace IxdaLio.DrariRix.Design
{
 /// <summary>
 /// Collection editor that reports start, OK and cancel to the edited value, and can lock item
 /// order.
 /// </summary>
 public class ExtendedCollectionEditor : CollectionEditor
 {
  public ExtendedCollectionEditor(Type type)
   : base(type)
  {
  }

  protected override string GetDisplayText(object value)
  {
   return base.GetDisplayText(value);
  }

  /// <summary>
  /// Raises the EditingStarted and EditingFinishedOk or EditingFinishedCancel event on the
  /// BaseSite associated with the collection. This lets the BaseSite display messages to the
  /// user depending on what the user was doing with the collection.
  /// </summary>
  /// <param name="status">Indicates whether the the editor just started or finished editing the collection</param>
  protected void ChangeCollectionEditingStatus(CollectionEditingStatus status)
  {
   // Looked up by reflection so any collection type can opt in by declaring this method with a
   // CollectionEditingStatus parameter; types without it are skipped.
   MethodInfo methodToInvoke = EditedValue.GetType().GetMethod("SetCollectionEditingStatus", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] {typeof(CollectionEditingStatus) }, null);
   if (methodToInvoke != null)
   {
    methodToInvoke.Invoke(EditedValue, new object[] { status });
   }
  }

  /// <summary>
  /// Collects all the buttons that are placed on the editor form so we don't hard code
  /// the buttons and so we can also allow any number of custom buttons to appear on the
  /// collection editor.
  /// </summary>
  protected void CollectButtons(Control.ControlCollection controls, ref ArrayList buttons)
  {
   // Recurses through nested containers because the base form places its buttons inside panels.
   foreach (Control control in controls)
   {
    if (control is Button)
     buttons.Add(control);
    if (control.Controls.Count > 0)
     CollectButtons(control.Controls, ref buttons);
   }
  }

  public override void PaintValue(PaintValueEventArgs e)
  {
   base.PaintValue(e);
  }

  //Show our parent's form with the CollectionForm
  protected override CollectionForm CreateCollectionForm()
  {
   // The form is kept so subclasses can reach it through CollectionEditorForm.
   this.collectionForm = base.CreateCollectionForm();
   this.collectionForm.Font = new Font("Segoe UI", 8.25f);
   //Customize the form to meet our needs
   PropertyGrid grid = GetPropertyGrid(this.collectionForm.Controls);
   // GetPropertyGrid returns null if the base form has no grid, and this line would then throw.
   grid.HelpVisible = true;
   grid.CommandsVisibleIfAvailable = true;
   this.itemListBox = GetListBox(this.collectionForm.Controls);

   ArrayList buttons = new ArrayList();
   CollectButtons(this.collectionForm.Controls, ref buttons);

   foreach (Button button in buttons)
   {
    // Buttons are told apart by dialog result and caption. The up and down arrows are the ones
    // with empty text.
    if (button.DialogResult == DialogResult.OK)
     button.Click += new EventHandler(OnOkClicked);
    else if (button.Text.EndsWith("Remove"))
     button.Click += new EventHandler(OnRemoveClicked);
    else if (button.Text.Length == 0)
    {
     // Normally, we want to leave the button caption and behavior as is. However, in
     // certain cases we need to turn off the default behavior of up and down buttons so as not to
     // allow the user to move the items.
     //
     if (CanChangeItemsOrder == false)
     {
      button.Enabled = false;
      // The base editor re-enables these buttons as the selection changes, so this handler turns
      // them off again each time.
      button.EnabledChanged += OnUpDownButtonEnabledChanged;
     }

    }
   }

   return this.collectionForm;
  }

  protected override Type CreateCollectionItemType()
  {
   // For arrays the item type is the element type, such as Style for Style[].
   if (CollectionType.IsArray == true)
    return CollectionType.GetElementType();
   else
    return base.CreateCollectionItemType();
  }

  protected override void DestroyInstance(object instance)
  {
   //Check our instance for IComponent
   IComponent comp = instance as IComponent;
   // Only components need explicit teardown; other items are dropped.
   if (comp != null)
   {
    //Get the designer
    IDesignerHost desHost = (IDesignerHost)GetService(typeof(IDesignerHost));
    if (desHost != null)
    {
     //use designer host to properly destroy component
     desHost.DestroyComponent(comp);
    }
    else
    {
     //No designer host, destroy manually
     comp.Dispose();
    }
   }

  }

  /// <summary>
  /// Displays an error message to the user. The message box uses the error message
  /// stored in the Message property of the Exception class.
  /// </summary>
  /// <param name="e">The exception thrown.</param>
  protected virtual void DisplayError(Exception e)
  {
   IUIService uiService = (IUIService)GetService(typeof(IUIService));
   if (uiService != null)
   {
    uiService.ShowError(e);
   }
   else
   {
    string message = e.Message;
    if (message == null || message.Length == 0)
     message = e.ToString();
    // Skips the message box when not interactive, so a non-interactive session does not block on a
    // dialog.
    if (Environment.UserInteractive)
     MessageBox.Show(message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
   }
  }

  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
  {
   // A null value skips the start notification, so the edited value is not set.
   if (value != null)
    value = OnBeforeStartEditing(context, value);

   //Triggers start custom property edit event
   PropertyEditorUtility.RaiseStartPropertyEditEvent();

   value = base.EditValue(context, provider, value);

   //Triggers end custom property edit event
   PropertyEditorUtility.RaiseEndPropertyEditEvent();

   if (value != null)
   {
    // Cancel is inferred from OK not being clicked, which also covers closing the form.
    value = OnAfterFinishEditing(context, value, clickedOk == false);
   }
   return value;
  }



  protected override object[] GetItems(object editValue)
  {
   if (editValue == null)
   {
    return base.GetItems(editValue);
   }
   
   //Check for the existance of GetItems(), if so call it and return the result
   MethodInfo methodToInvoke = editValue.GetType().GetMethod("GetItems", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[0], null);
   // A type's own parameterless GetItems takes precedence over array or base handling, and its
   // result must be an object[].
   if (methodToInvoke != null)
   {
    return (object[])methodToInvoke.Invoke(editValue, null);
   }
   else
   {
    //Check for array
    if (editValue is Array)
    {
     Array array = (Array)editValue;
     object[] items = new object[array.Length];
     // Copies the items so the array itself is changed only through SetItems.
     Array.Copy(array, items, items.Length);
     return items;
    }
   }

   return base.GetItems(editValue);
  }

  protected ListBox GetListBox(Control.ControlCollection controls)
  {
   foreach (Control control in controls)
   {
    if (control is ListBox)
     return (ListBox)control;
    else if (control.Controls.Count > 0)
    {
     ListBox listBox = GetListBox(control.Controls);
     if (listBox != null)
      return listBox;
    }
   }
   return null;
  }

  protected override System.Collections.IList GetObjectsFromInstance(object instance)
  {
   if (instance == null)
   {
    // An empty list, not null, lets the base editor work with a missing instance.
    return new ArrayList();
   }

   return base.GetObjectsFromInstance(instance);
  }

  protected PropertyGrid GetPropertyGrid(Control.ControlCollection controls)
  {
   foreach (Control control in controls)
   {
    if (control is PropertyGrid)
     return (PropertyGrid)control;
    else if (control.Controls.Count > 0)
    {
     PropertyGrid grid = GetPropertyGrid(control.Controls);
     if (grid != null)
      return grid;
    }
   }
   return null;
  }

  /// <summary>
  /// Called when the collection editor finished editing the collection. At this point, the
  /// Ok or Cancel button was clicked. Users of the ExtendedCollectionEditor can override
  /// this method to make any changes they need to the collections value at the end of the
  /// edit operation.
  /// </summary>
  /// <param name="context">References the design context for the editor</param>
  /// <param name="discardChanges">
  /// Indicates whether the changes on the edit operation should be discared.
  /// </param>
  protected virtual object OnAfterFinishEditing(ITypeDescriptorContext context, object value, bool discardChanges)
  {
   if (discardChanges)
   {
    ChangeCollectionEditingStatus(CollectionEditingStatus.EditingFinishedCancel);
    return value;
   }
   else
   {
    ChangeCollectionEditingStatus(CollectionEditingStatus.EditingFinishedOk);
    return value;
   }
  }

  /// <summary>
  /// Called when the collection editor form begins editing started to be editted. Users of the 
  /// ExtendedCollectionEditor can override this method to make any initial modifications
  /// on subclasses of the editor before editing starts.
  /// </summary>
  /// <param name="context">References the design context for the editor</param>
  /// <param name="value">The collection value begin editted by the editor.</param>
  /// <returns></returns>
  protected virtual object OnBeforeStartEditing(ITypeDescriptorContext context, object value)
  {
   // Stored before the status change because ChangeCollectionEditingStatus reflects on
   // EditedValue.
   this.EditedValue = value;
   ChangeCollectionEditingStatus(CollectionEditingStatus.EditingStarted);
   // Reset for each session so an earlier OK does not leak into this one.
   clickedOk = false;
   return value;
  }

  /// <summary>
  /// Called when the user clicks the Ok button on the collection editor form.
  /// </summary>
  /// <param name="sender">sender of the event</param>
  /// <param name="e">event arguments</param>
  protected virtual void OnOkClicked(object sender, EventArgs e)
  {
   clickedOk = true;
  }

  /// <summary>
  /// Called when the user clicks the Remove button on the collection editor form.
  /// </summary>
  /// <param name="sender">sender of the event</param>
  /// <param name="e">event arguments</param>
  protected virtual void OnRemoveClicked(object sender, EventArgs e)
  {
  }


  /// <summary>
  /// Called when the Enabled property of an up down button has changed. 
  /// </summary>
  protected virtual void OnUpDownButtonEnabledChanged(object sender, EventArgs e)
  {
   if (CanChangeItemsOrder == false)
   {
    ((Control)sender).Enabled = false;
   }
  }


  protected override object SetItems(object editValue, object[] value)
  {
   if (editValue == null)
   {
    return base.SetItems(editValue, value);
   }

   //Check for the existance of SetItems(), if so call it and return the result
   MethodInfo methodToInvoke = editValue.GetType().GetMethod("SetItems", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] {value.GetType()}, null);
   if (methodToInvoke != null)
   {
    methodToInvoke.Invoke(editValue, new object[] {value });
    return editValue;
   }
   else
   {
    if (editValue is Array)
    {
     //Create an array of the appropriate size
     Array array = Array.CreateInstance(CollectionItemType, value.Length);
     //Set the items
     Array.Copy(value, array, value.Length);
     return array;
    }
   }

   return base.SetItems(editValue, value);
  }

  /// <summary>
  /// Subclasses return false to disable the up and down buttons.
  /// </summary>
  protected virtual bool CanChangeItemsOrder
  {
   get
   {
    return true;
   }
  }

  private bool clickedOk = false;
  private CollectionForm collectionForm = null; // This is the form shown to the user when editing the collection
  private object editedValue = null;
  private ListBox itemListBox = null;

  //just makes a few of our protected properties accessible to our subclasses
  protected bool ClickedOk
  {
   get
   {
    return this.clickedOk;
   }
  }

  protected CollectionForm CollectionEditorForm
  {
   get
   {
    return this.collectionForm;
   }
  }

  protected virtual object EditedValue
  {
   get
   {
    return editedValue;
   }
   set
   {
    editedValue = value;
   }
  }

  protected ListBox ItemListBox
  {
   get
   {
    return this.itemListBox;
   }
  }


 } // public class ExtendedCollectionEditor : CollectionEditor
}
