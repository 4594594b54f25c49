/*
 * Defines the exception raised when a library export cannot go ahead. Besides the message and
 * optional inner exception, it carries a LibraryExportSeverityType that is set at construction and
 * exposed read-only, so a caller can tell a warning from a hard failure.
 */
namespace IxdaLio.DrariRix.Library
{
    using System;
    using System.Design;

    using IxdaLio.Serialization;

    [System.ComponentModel.Description("Library Export Exception class.")]
    public class LibraryExportException : Exception
    {
        [System.ComponentModel.Description("The severity for the exception.")]
        LibraryExportSeverityType severity;

        /// <summary>
        /// Overloads without a severity argument record Error, and the overloads that take one keep
        /// the value passed in.
        /// </summary>
        [System.ComponentModel.Description("Constructor.")]
        public LibraryExportException(string message)
            : base(message)
        {
            this.severity = LibraryExportSeverityType.Error;
        }

        [System.ComponentModel.Description("Constructor.")]
        public LibraryExportException(LibraryExportSeverityType severity, string message)
            : base(message)
        {
            this.severity = LibraryExportSeverityType.Error;
            this.severity = severity;
        }

        [System.ComponentModel.Description("Constructor.")]
        public LibraryExportException(string message, Exception inner)
            : base(message, inner)
        {
            this.severity = LibraryExportSeverityType.Error;
        }

        [System.ComponentModel.Description("Constructor.")]
        public LibraryExportException(LibraryExportSeverityType severity, string message, Exception inner)
            : base(message, inner)
        {
            this.severity = LibraryExportSeverityType.Error;
            this.severity = severity;
        }

        /// <summary>
        /// Read-only. LibraryExportHandler uses Warning when there is nothing to export and Error
        /// when the template selection comes back empty.
        /// </summary>
        [System.ComponentModel.Description("The severity for the exception.")]
        public LibraryExportSeverityType Severity
        {
            get
            {
                return severity;
            }
        }
    }
}
