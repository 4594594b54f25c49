/*
 * Overrides collection editing so that EditValue returns the value unchanged without opening the
 * base editor's dialog.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace IxdaLio.DrariRix.Design
{
    public sealed class NoEditor : CollectionEditor
    {
        public NoEditor(Type type) : base(type)
        {
        }

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return value;
		}
	}
}
