namespace IxdaLio.DrariRix.Actions
{
	using IxdaLio.DrariRix.Logging;

	/// <summary>
	/// An internal action recorded for undo and redo, and optionally for logging and playback.
	/// </summary>
	public interface IInternalAction
	{
		/// <summary>
		/// A description of the action.
		/// </summary>
		string ActionDescription { get; }

		/// <summary>
		/// The name of the action.
		/// </summary>
		string ActionName { get; }

		/// <summary>
		/// Logs the action to the provided log system.
		/// </summary>
		/// <param name="logSystem">Log system to log this action into.</param>
		void LogAction(ILogSystem logSystem);

		/// <summary>
		/// Replays an action recorded to a journal.
		/// </summary>
		void PlaybackAction();

		/// <summary>
		/// Redoes the action recorded as an undoable event.
		/// </summary>
		void Redo();

		/// <summary>
		/// Undoes the action recorded as an undoable event.
		/// </summary>
		void Undo();
	}
}
