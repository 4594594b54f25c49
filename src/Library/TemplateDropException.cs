using System;
using System.ComponentModel;
using IxdaLio.Serialization ;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Exception class used when a template drop would result in an exception.
	/// </summary>
	[Description("Template Drop Exception class.")]
	public class TemplateDropException : Exception
	{
		#region Constructors/Destructors
		/// <summary>
		/// Creates a <see cref="TemplateDropException"/> with the given message.
		/// </summary>
		[Description("Constructor.")]
		public TemplateDropException(string message) : base(message)
		{
			
			// Constructors without a severity argument always store Error, so a caller that
			// catches this can tell them from explicit Failure throws.
			this.severity = TemplateDropSeverityType.Error;
		}


		/// <summary>
		/// Creates a <see cref="TemplateDropException"/> with the given severity and message.
		/// </summary>
		[Description("Constructor.")]
		public TemplateDropException(TemplateDropSeverityType severity, string message) : base(message)
		{
			// Error is stored first and then overwritten by the caller's value, so the stored
			// severity always equals the argument.
			this.severity = TemplateDropSeverityType.Error;
			this.severity = severity;
		}


		/// <summary>
		/// Creates a <see cref="TemplateDropException"/> with the given messge and inner exception.
		/// </summary>
		[Description("Constructor.")]
		public TemplateDropException(string message, Exception inner) : base(message, inner)
		{
			
			this.severity = TemplateDropSeverityType.Error;
		}


		/// <summary>
		/// Creates a <see cref="TemplateDropException"/> with the given severity, message, and inner exception.
		/// </summary>
		[Description("Constructor.")]
		public TemplateDropException(TemplateDropSeverityType severity, string message, Exception inner) : base(message, inner)
		{
			// The first assignment is always overwritten by the second; the severity passed in is
			// what Severity returns.
			this.severity = TemplateDropSeverityType.Error;
			this.severity = severity;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the severity level of the exception.
		/// </summary>
		[Description("The severity for the exception.")]
		public TemplateDropSeverityType Severity
		{
			get{return severity;}
		}
		#endregion

		#region Members
		/// <summary>
		/// Contains the severity for the exception.
		/// </summary>
		[Description("The severity for the exception.")]
		private TemplateDropSeverityType severity;
		#endregion
	}

}
