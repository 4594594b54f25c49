/*
 * Carries a build status to event handlers: either a DocumentBuildStatus value with no text, or a
 * progress message whose status is fixed to BuildProgressing. Both values are set only by the
 * constructors and are read-only afterwards.
 */
namespace IxdaLio.DrariRix.Helpers
{
	using System.ComponentModel;

	/// <summary>
	/// Document Build Status Event Args class. 
	/// </summary>
	[Description("Document Build Status Event Args class.")]
	public class DocumentBuildStatusEventArgs
	{
		#region Constructors, destructor, and Load

		[Description("Constructor.")]
		public DocumentBuildStatusEventArgs(DocumentBuildStatus status)
		{
			this.status = status;
			// StatusString stays null for status-only events, so a handler can test it for null to
			// tell the two kinds of event apart.
			this.statusString = null;
		}
    
		[Description("Constructor.")]
		public DocumentBuildStatusEventArgs(string statusString)
		{
			// A text message always means the build is still running, so the status is forced to
			// BuildProgressing.
			this.status = DocumentBuildStatus.BuildProgressing;
			this.statusString = statusString;
		}

		#endregion

		#region Public properties

		[Description("The current status of the build.")]
		public DocumentBuildStatus Status
		{
			get {return this.status;}
		}

		[Description("The current status string of the build during progress.")]
		public string StatusString
		{
			get {return this.statusString;}
		}

		#endregion

		#region Private members

		[Description("The current status of the build.")]
		private DocumentBuildStatus status;
		[Description("The status string for the build progress.")]
		private string statusString;

		#endregion
	}
}
