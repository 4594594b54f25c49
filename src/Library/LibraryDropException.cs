/*
 * Defines the exception raised when a library drop cannot proceed. Besides the usual message and
 * optional inner exception, it carries a LibraryDropSeverityType that is fixed at construction and
 * exposed read-only, so a caller can decide how to report the failure from the severity alone.
 */
namespace IxdaLio.DrariRix.Library
{
    using System;
    using System.Design;

    using IxdaLio.Serialization;
    using IxdaLio.DrariRix.Clipboard;

    [System.ComponentModel.Description("Library Drop Exception class.")]
    public class LibraryDropException : Exception
    {
        [System.ComponentModel.Description("The severity for the exception.")]
        LibraryDropSeverityType severity;

        /// <summary>
        /// Overloads without a severity argument record Error, and the overloads that take one keep
        /// the value passed in.
        /// </summary>
        [System.ComponentModel.Description("Constructor.")]
        public LibraryDropException(string message)
            : base(message)
        {
            this.severity = LibraryDropSeverityType.Error;
        }

        [System.ComponentModel.Description("Constructor.")]
        public LibraryDropException(LibraryDropSeverityType severity, string message)
            : base(message)
        {
            this.severity = LibraryDropSeverityType.Error;
            this.severity = severity;
        }

        [System.ComponentModel.Description("Constructor.")]
        public LibraryDropException(string message, Exception inner)
            : base(message, inner)
        {
            this.severity = LibraryDropSeverityType.Error;
        }

        [System.ComponentModel.Description("Constructor.")]
        public LibraryDropException(LibraryDropSeverityType severity, string message, Exception inner)
            : base(message, inner)
        {
            this.severity = LibraryDropSeverityType.Error;
            this.severity = severity;
        }

        /// <summary>
        /// Read-only. LibraryDropHandler throws with Failure when the dragged data object is not a
        /// library package.
        /// </summary>
        [System.ComponentModel.Description("The severity for the exception.")]
        public LibraryDropSeverityType Severity
        {
            get
            {
                return severity;
            }
        }
    }
}
