namespace IxdaLio.DrariRix
{
	using System;

	/// <summary>
	/// Event arguments for the events that stop and restart the recording of actions
	/// of one diagram host.
	/// </summary>
	public class ChangeRecordingEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="instanceId">Instance id of the diagram host the change applies to.</param>
		public ChangeRecordingEventArgs(Guid instanceId)
		{
			this.instanceId = instanceId;
		}

		/// <summary>
		/// Gets the instance id of the diagram host the change applies to.
		/// </summary>
		public Guid InstanceId
		{
			get { return instanceId; }
		}

		private readonly Guid instanceId;
	}
}
