/*
 * Defines the exception raised when a library cannot be duplicated. Besides the message and
 * optional inner exception, it carries a LibraryDuplicateSeverityType that is set at construction
 * and exposed read-only, so a caller can choose how to report the failure from the severity alone.
 */
namespace IxdaLio.DrariRix.Library
{
    using System;
    using System.Design;

    using IxdaLio.Serialization;

    [System.ComponentModel.Description("Library Duplicate Exception class.")]
    public class LibraryDuplicateException : Exception
    {
        [System.ComponentModel.Description("The severity for the exception.")]
        LibraryDuplicateSeverityType severity;

        /// <summary>
        /// Overloads without a severity argument record Error, and the overloads that take one keep
        /// the value passed in.
        /// </summary>
        [System.ComponentModel.Description("Constructor.")]
        public LibraryDuplicateException(string message)
            : base(message)
        {
            this.severity = LibraryDuplicateSeverityType.Error;
        }

        [System.ComponentModel.Description("Constructor.")]
        public LibraryDuplicateException(LibraryDuplicateSeverityType severity, string message)
            : base(message)
        {
            this.severity = LibraryDuplicateSeverityType.Error;
            this.severity = severity;
        }

        [System.ComponentModel.Description("Constructor.")]
        public LibraryDuplicateException(string message, Exception inner)
            : base(message, inner)
        {
            this.severity = LibraryDuplicateSeverityType.Error;
        }

        [System.ComponentModel.Description("Constructor.")]
        public LibraryDuplicateException(LibraryDuplicateSeverityType severity, string message, Exception inner)
            : base(message, inner)
        {
            this.severity = LibraryDuplicateSeverityType.Error;
            this.severity = severity;
        }

        /// <summary>
        /// Read-only. LibraryDuplicateHandler throws with Failure when the library is null or
        /// missing from the database.
        /// </summary>
        [System.ComponentModel.Description("The severity for the exception.")]
        public LibraryDuplicateSeverityType Severity
        {
            get
            {
                return severity;
            }
        }
    }
}
