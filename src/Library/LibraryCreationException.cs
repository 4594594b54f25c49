/*
 * An exception that carries a LibraryCreationSeverityType along with its message and optional
 * inner exception, readable through the get-only Severity property. Constructors without a
 * severity argument set it to Error, while those with one store the caller's value, and nothing in
 * the class changes it afterward.
 */
using System;
using System.ComponentModel;
namespace IxdaLio.DrariRix.Library
{
    /// <summary>
    /// Library Creation Exception class.
    /// </summary>
    [Description("Library Creation Exception class.")]
    public class LibraryCreationException : Exception
    {

        #region private members

        /// <summary>
        /// The severity for the exception.
        /// </summary>
        [Description("The severity for the exception.")]
        private LibraryCreationSeverityType severity;

        #endregion

        #region public constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public LibraryCreationException(string message)
            : base(message)
        {
            // With no severity given, the exception is treated as an Error.
            this.severity = LibraryCreationSeverityType.Error;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public LibraryCreationException(LibraryCreationSeverityType severity, string message)
            : base(message)
        {
            // Error is set first and then replaced by the argument, so Severity returns the
            // caller's value.
            this.severity = LibraryCreationSeverityType.Error;
            this.severity = severity;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public LibraryCreationException(string message, Exception inner)
            : base(message, inner)
        {
            // Wrapping an inner exception without a severity also defaults to Error.
            this.severity = LibraryCreationSeverityType.Error;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public LibraryCreationException(LibraryCreationSeverityType severity, string message, Exception inner)
            : base(message, inner)
        {
            // As in the two-argument overload, the given severity overrides the Error default.
            this.severity = LibraryCreationSeverityType.Error;
            this.severity = severity;
        }

        #endregion

        #region public properties

        /// <summary>
        /// The severity for the exception.
        /// </summary>
        [Description("The severity for the exception.")]
        public LibraryCreationSeverityType Severity
        {
            get
            {
                return this.severity;
            }
        }

        #endregion
    }
}
