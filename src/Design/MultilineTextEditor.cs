/*
 * Provides a modal editor for string values. EditValue shows the dialog built by CreateEditorForm
 * and returns the edited text only when the dialog closes with OK; otherwise it returns the
 * original value.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

namespace IxdaLio.DrariRix.Design
{
	public class MultilineTextEditor : System.Drawing.Design.UITypeEditor
	{
		/// <summary>
		/// The type argument is accepted but not used.
		/// </summary>
		public MultilineTextEditor(System.Type type)
		{	
		}

		/// <summary>
		/// Non-string values get no form, which makes EditValue return them unchanged; subclasses
		/// can override this to supply a different form.
		/// </summary>
		protected virtual MultilineTextEditorForm CreateEditorForm(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (value != null && value is string)
			{
				return new MultilineTextEditorForm((string)value);
			}
			return null;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			MultilineTextEditorForm edit = CreateEditorForm(context, provider, value);
			if (edit != null && edit.ShowDialog() == DialogResult.OK)
			{
				return edit.EditedText;
			}
			return value;
		}

		/// <summary>
		/// Gets the editor style used by the EditValue method.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}
}
