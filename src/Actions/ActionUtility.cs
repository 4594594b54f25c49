namespace IxdaLio.DrariRix.Actions
{
	using System;
	using IxdaLio.DrariRix;
	using IxdaLio.DrariRix.Library;
	using IxdaLio.Serialization;

	/// <summary>
	/// This class provides the utility object for the Actions subsystem.
	/// </summary>
	public sealed class ActionUtility
	{
		#region Action subsystem events
		/// <summary>
		/// This event is triggered when the internal Action subsystem needs to enable it's threads for progress monitoring.
		/// </summary>
		public static event AllowAtomicProgressEventHandler AllowAtomicProgress;

		/// <summary>
		/// This event is triggered when the internal Action subsystem needs to cancel a progress monitoring thread.
		/// </summary>
		public static event CancelProgressThreadEventHandler CancelProgressThread;

		/// <summary>
		/// This event is triggered when the internal Action subsystem needs to end an atomic Action.
		/// </summary>
		public static event EndAtomicActionEventHandler EndAtomicAction;

		/// <summary>
		/// This event is triggered when the internal Action subsystem needs to end an internal Action.
		/// </summary>
		public static event EndInternalActionEventHandler EndInternalAction;

		/// <summary>
		/// This event is triggered when the internal Action subsystem needs to restart Action recording.
		/// </summary>
		public static event ChangeRecordingEventHandler RestartRecordingAction;

		/// <summary>
		/// This event is triggered when the internal Action subsystem needs to start an atomic Action.
		/// </summary>
		public static event StartAtomicActionEventHandler StartAtomicAction;

		/// <summary>
		/// This event is triggered when the internal Action subsystem needs to start an internal Action.
		/// </summary>
		public static event StartInternalActionEventHandler StartInternalAction;

		/// <summary>
		/// This event is triggered when the internal Action subsystem needs to stop Action recording.
		/// </summary>
		public static event ChangeRecordingEventHandler StopRecordingAction;
		#endregion

		#region Construction
		/// <summary>
		/// This constructor is private to prevent multiple creation of the action utility.
		/// </summary>
		private ActionUtility()
		{
			// Does nothing but prevent multiple construction
		}
		#endregion

		#region Internal event raising functions
		/// <summary>
		/// This function is used internally to raise the AllowAtomicProgressEvent from the internal Action subsystem IDE.
		/// </summary>
		/// <param name="instanceId">The transaction ID this event is being raised for.</param>
		/// <param name="title">The title of the Action we need to allow threads to monitor progress of.</param>
		public static void RaiseAllowAtomicProgressEvent(System.Guid instanceId, string title)
		{
			// Handlers are static, so a null check guards the case where nobody subscribed; each
			// event is raised with a null sender.
			if (AllowAtomicProgress != null)
			{
				AllowAtomicProgressEventArgs args = new AllowAtomicProgressEventArgs(instanceId, title);
				AllowAtomicProgress(null, args);
			}
		}

		/// <summary>
		/// This function is used internally to raise the CancelProgressThreadEvent from the internal Action subsystem IDE.
		/// </summary>
		/// <param name="instanceId">The transaction ID this event is being raised for.</param>
		public static void RaiseCancelProgressThreadEvent(System.Guid instanceId)
		{
			if (CancelProgressThread != null)
			{
				CancelProgressThreadEventArgs args = new CancelProgressThreadEventArgs(instanceId);
				CancelProgressThread(null, args);
			}
		}

		/// <summary>
		/// This function is used internally to raise the EndAtomicActionEvent from the internal Action subsystem IDE.
		/// </summary>
		/// <param name="instanceId">The transaction ID this event is being raised for.</param>
		/// <param name="cancelled">True if the Action was cancelled, false if it was not.</param>
		public static void RaiseEndAtomicActionEvent(System.Guid instanceId, bool cancelled)
		{
			if (EndAtomicAction != null)
			{
				EndAtomicActionEventArgs args = new EndAtomicActionEventArgs(instanceId, cancelled);
				EndAtomicAction(null, args);
			}
		}

		/// <summary>
		/// This function is used internally to raise the EndAtomicActionEvent from the internal Action subsystem IDE.
		/// </summary>
		/// <param name="instanceId">The transaction ID this event is being raised for.</param>
		/// <param name="name">The name of the Action being finalized.</param>
		/// <param name="description">The description of the Action being finalized.</param>
		public static void RaiseEndAtomicActionEvent(System.Guid instanceId, string name, string description)
		{
			if (EndAtomicAction != null)
			{
				EndAtomicActionEventArgs args = new EndAtomicActionEventArgs(instanceId, name, description);
				EndAtomicAction(null, args);
			}
		}

		/// <summary>
		/// This function is used internally to raise the EndInternalActionEvent from the internal Action subsystem IDE.
		/// </summary>
		/// <param name="instanceId">The transaction ID this event is being raised for.</param>
		/// <param name="cancelled">True if the Action was cancelled, false if it was not.</param>
		/// <param name="action">The IInternalAction that's being ended.</param>
		public static void RaiseEndInternalActionEvent(System.Guid instanceId, bool cancelled, IInternalAction action)
		{
			if (EndInternalAction != null)
			{
				EndInternalActionEventArgs args = new EndInternalActionEventArgs(instanceId, cancelled, action);
				EndInternalAction(null, args);
			}
		}

		/// <summary>
		/// This function is used internally to raise the RestartRecordingActionEvent from the internal Action subsystem IDE.
		/// </summary>
		/// <param name="instanceId">The transaction ID this event is being raised for.</param>
		public static void RaiseRestartRecordingActionEvent(System.Guid instanceId)
		{
			if (RestartRecordingAction != null)
			{
				ChangeRecordingEventArgs args = new ChangeRecordingEventArgs(instanceId);
				RestartRecordingAction(null, args);
			}
		}

		/// <summary>
		/// This function is used internally to raise the StartAtomicActionEvent from the internal Action subsystem IDE.
		/// </summary>
		/// <param name="instanceId">The transaction ID this event is being raised for.</param>
		/// <param name="name">The name of the Action to come.</param>
		/// <param name="description">The description of the Action to come.</param>
		public static void RaiseStartAtomicActionEvent(System.Guid instanceId, string name, string description)
		{
			if (StartAtomicAction != null)
			{
				// This overload always allows progress to be shown; use the four-argument form to
				// turn it off.
				StartAtomicActionEventArgs args = new StartAtomicActionEventArgs(instanceId, name, description, true);
				StartAtomicAction(null, args);
			}
		}

		/// <summary>
		/// This function is used internally to raise the StartAtomicActionEvent from the internal Action subsystem IDE.
		/// </summary>
		/// <param name="instanceId">The transaction ID this event is being raised for.</param>
		/// <param name="name">The name of the Action to come.</param>
		/// <param name="description">The description of the Action to come.</param>
		/// <param name="canShowProgress">Determines whether the Action subsystem should allow progress to be shown or not.</param>
		public static void RaiseStartAtomicActionEvent(System.Guid instanceId, string name, string description, bool canShowProgress)
		{
			if (StartAtomicAction != null)
			{
				StartAtomicActionEventArgs args = new StartAtomicActionEventArgs(instanceId, name, description, canShowProgress);
				StartAtomicAction(null, args);
			}
		}

		/// <summary>
		/// This function is used internally to raise the StartInternalActionEvent from the internal Action subsystem IDE.
		/// </summary>
		/// <param name="instanceId">The transaction ID this event is being raised for.</param>
		public static void RaiseStartInternalActionEvent(System.Guid instanceId)
		{
			if (StartInternalAction != null)
			{
				StartInternalActionEventArgs args = new StartInternalActionEventArgs(instanceId);
				StartInternalAction(null, args);
			}
		}

		/// <summary>
		/// This function is used internally to raise the StopRecordingActionEvent from the internal Action subsystem IDE.
		/// </summary>
		/// <param name="instanceId">The transaction ID this event is being raised for.</param>
		public static void RaiseStopRecordingActionEvent(System.Guid instanceId)
		{
			if (StopRecordingAction != null)
			{
				ChangeRecordingEventArgs args = new ChangeRecordingEventArgs(instanceId);
				StopRecordingAction(null, args);
			}
		}
		#endregion
	}
}
