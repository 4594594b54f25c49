using System;
using System.ComponentModel;

namespace IxdaLio.DrariRix 
{
    /// <summary>
    /// Allows to set if a change to a <see cref="IxdaLio.DrariRix.DocumentElement"/> property should mark
    /// the containing document as about to change (dirty).
    /// </summary>
    /// <seealso cref="IxdaLio.DrariRix.DocumentElement"/>
    [AttributeUsage(AttributeTargets.Property), Description("Mark Document Dirty Attribute class.")]
    public sealed class MarkDocumentDirtyAttribute : Attribute
    {
        /// <summary>
        /// The mark document dirty flag.
        /// </summary>
        [Description("The mark document dirty flag.")]
        private bool markDocumentDirty;

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public MarkDocumentDirtyAttribute(bool markDocumentDirty)
        {
            // The flag is fixed at construction, and the attribute has no setter.
            this.markDocumentDirty = markDocumentDirty;
        }

        /// <summary>
        /// The mark document dirty flag for this attribute.
        /// </summary>
        [Description("The mark document dirty flag for this attribute.")]
        public bool MarkDocumentDirty
        {
            get
            {
                return this.markDocumentDirty;
            }
        }
    }
}
