using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;

using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Design
{
    /// <summary>
    /// Type editor for page sizes.
    /// </summary>
    public class PageSizeTypeEditor: UITypeEditor
    {
		/// <summary>
		/// EditValue is called to edit the value of the object.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{       
			// Without a context, instance or provider no dialog is shown and the value comes back
			// untouched.
			if (context != null && context.Instance != null && provider != null)
			{
				IWindowsFormsEditorService edSvc =
					(IWindowsFormsEditorService) provider.GetService(typeof(IWindowsFormsEditorService));
                
				// The dialog only opens for a Page instance; other owners get no editor.
				if(edSvc != null && context.Instance is Page)
				{
                    PageSetupDialog1 setupDialog = new PageSetupDialog1((Page)context.Instance);
                    // The start and end events bracket the modal dialog so listeners can treat the
                    // whole dialog as one edit.
                    PropertyEditorUtility.RaiseStartPropertyEditEvent();
                    edSvc.ShowDialog(setupDialog);
                    PropertyEditorUtility.RaiseEndPropertyEditEvent();
                }
			}
			// We return value unchanged because it might be used to change values of multiple
			// pages. Actual assignment is done in dialog event handler.
			return value;
		}


		/// <summary>
		/// Gets the editor style used by the System.Drawing.Design.UITypeEditor.EditValue```2(System.ComponentModel.ITypeDescriptorContext,System.IServiceProvider,``1) method.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Modal makes the grid show an ellipsis button that calls EditValue.
			return UITypeEditorEditStyle.Modal;
		}
    }
}
