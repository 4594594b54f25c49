/*
 * Carries a severity along with the usual message and inner exception for errors raised while
 * importing a library export.
 */
using System;
using System.ComponentModel;

using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Library Import Exception class.
	/// </summary>
	[Description("Library Import Exception class.")]
	public class LibraryImportException : Exception
	{
		[Description("The severity for the exception.")]
		private LibraryImportSeverityType severity;

		[Description("Constructor.")]
		public LibraryImportException(string message) : base(message)
		{
			// Constructors without a severity argument report Error.
			this.severity = LibraryImportSeverityType.Error;
		}

		[Description("Constructor.")]
		public LibraryImportException(LibraryImportSeverityType severity, string message) : base(message)
		{
			this.severity = LibraryImportSeverityType.Error;
			this.severity = severity;
		}

		[Description("Constructor.")]
		public LibraryImportException(string message, Exception inner) : base(message, inner)
		{
			this.severity = LibraryImportSeverityType.Error;
		}

		[Description("Constructor.")]
		public LibraryImportException(LibraryImportSeverityType severity, string message, Exception inner) : base(message, inner)
		{
			this.severity = LibraryImportSeverityType.Error;
			this.severity = severity;
		}

		/// <summary>
		/// Read-only; set only by the constructors.
		/// </summary>
		[Description("The severity for the exception.")]
		public LibraryImportSeverityType Severity
		{
			get { return this.severity; }
		}
	}
}
