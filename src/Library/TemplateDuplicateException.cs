using System;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// Exception class used when a template duplicate would result in an exception.
	/// </summary>
	[Description("Template Duplicate Exception class.")]
	public class TemplateDuplicateException : Exception
	{
		#region Constructors/Destructors
		/// <summary>
		/// Creates a <see cref="TemplateDuplicateException"/> with the given message.
		/// </summary>
		[Description("Constructor.")]
		public TemplateDuplicateException(string message) : base(message)
		{
			
			// Constructors without a severity argument always store Error; only the severity
			// overloads can report Failure.
			this.severity = TemplateDuplicateSeverityType.Error;
		}


		/// <summary>
		/// Creates a <see cref="TemplateDuplicateException"/> with the given severity and message.
		/// </summary>
		[Description("Constructor.")]
		public TemplateDuplicateException(TemplateDuplicateSeverityType severity, string message) : base(message)
		{
			// Error is stored first and then overwritten by the caller's value, so the stored
			// severity always equals the argument.
			this.severity = TemplateDuplicateSeverityType.Error;
			this.severity = severity;
		}


		/// <summary>
		/// Creates a <see cref="TemplateDuplicateException"/> with the given messge and inner exception.
		/// </summary>
		[Description("Constructor.")]
		public TemplateDuplicateException(string message, Exception inner) : base(message, inner)
		{
			
			this.severity = TemplateDuplicateSeverityType.Error;
		}


		/// <summary>
		/// Creates a <see cref="TemplateDuplicateException"/> with the given severity, message, and inner exception.
		/// </summary>
		[Description("Constructor.")]
		public TemplateDuplicateException(TemplateDuplicateSeverityType severity, string message, Exception inner) : base(message, inner)
		{
			// The first assignment is always overwritten by the second; the severity passed in is
			// what Severity returns.
			this.severity = TemplateDuplicateSeverityType.Error;
			this.severity = severity;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the severity level of the exception.
		/// </summary>
		[Description("The severity for the exception.")]
		public TemplateDuplicateSeverityType Severity
		{
			get{return severity;}
		}
		#endregion

		#region Members
		/// <summary>
		/// Contains the severity for the exception.
		/// </summary>
		[Description("The severity for the exception.")]
		private TemplateDuplicateSeverityType severity;
		#endregion
	}

}
