/*
 * Carries a LibraryPasteSeverityType along with the usual message and inner exception. The
 * constructors without a severity argument set Error, and the others store the value they are
 * given. The severity cannot change after construction.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Clipboard;

namespace IxdaLio.DrariRix.Library
{
	[Description("Library Paste Exception class.")]
	public class LibraryPasteException : Exception
	{
        [Description("The severity for the exception.")]
        private LibraryPasteSeverityType severity;

		[Description("Constructor.")]
		public LibraryPasteException(string message) : 
			base(message)
		{
			this.severity = LibraryPasteSeverityType.Error;
		}

		[Description("Constructor.")]
		public LibraryPasteException(LibraryPasteSeverityType severity, string message) : 
			base(message)
		{
			this.severity = LibraryPasteSeverityType.Error;
			this.severity = severity;
		}

		[Description("Constructor.")]
		public LibraryPasteException(string message, Exception inner) : 
			base(message, inner)
		{
			// The inner exception is passed to the base class and becomes available as
			// InnerException.
			this.severity = LibraryPasteSeverityType.Error;
		}

		[Description("Constructor.")]
		public LibraryPasteException(LibraryPasteSeverityType severity, string message, Exception inner) : 
			base(message, inner)
		{
			this.severity = LibraryPasteSeverityType.Error;
			this.severity = severity;
		}

		/// <summary>
		/// This value is fixed at construction; no setter exists.
		/// </summary>
		[Description("The severity for the exception.")]
		public LibraryPasteSeverityType Severity
		{
			get
			{
				return this.severity;
			}
		}
	}
}
