/*
 * Exception for template paste problems that carries a TemplatePasteSeverityType alongside the
 * usual message and inner exception. Constructors without a severity argument default it to Error,
 * and the others store the severity they are given. Severity cannot change after construction.
 */
namespace IxdaLio.DrariRix.Library
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// Template Paste Exception class.
	/// </summary>
	[Description("Template Paste Exception class.")]
	public class TemplatePasteException : System.Exception
	{
		#region Private members

		/// <summary>
		/// Written only by the constructors and exposed through the read-only Severity property.
		/// </summary>
		[Description("The severity for the exception.")]
		private TemplatePasteSeverityType severity;

		#endregion

		#region Constructors, destructor, and Load

		[Description("Constructor.")]
		public TemplatePasteException (string message) : base (message)
		{
			this.severity = TemplatePasteSeverityType.Error;
		}
    
		[Description("Constructor.")]
		public TemplatePasteException (TemplatePasteSeverityType severity, string message) : base (message)
		{
			// The Error assignment is overwritten straight away by the next line, so Severity
			// returns the value the caller passed.
			this.severity = TemplatePasteSeverityType.Error;
			this.severity = severity;
		}

		[Description("Constructor.")]
		public TemplatePasteException (string message, Exception inner) : base (message, inner)
		{
			this.severity = TemplatePasteSeverityType.Error;
		}

		[Description("Constructor.")]
		public TemplatePasteException (TemplatePasteSeverityType severity, string message, Exception inner) : base (message, inner)
		{
			// As in the two-argument form, the passed severity replaces the Error default.
			this.severity = TemplatePasteSeverityType.Error;
			this.severity = severity;
		}

		#endregion

		#region Public properties

		[Description("The severity for the exception.")]
		public TemplatePasteSeverityType Severity
		{
			get 
			{ 
				return this.severity; 
			}
		}

		#endregion
	}
}
