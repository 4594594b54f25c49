using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Event data for timer events.
	/// </summary>
	public class TimerEventArgs : EventArgs
	{
		/// <summary>
		/// The name of the timer which has generated the timer event.
		/// </summary>
		public readonly string TimerName;
		/// <summary>
		/// The time of the occurrence of the timering event.
		/// </summary>
		public readonly DateTime SignalTime;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		private TimerEventArgs()
		{
			this.TimerName = "";
			this.SignalTime = DateTime.Now;
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="timerName">The timer name.</param>
		/// <param name="signalTime">The signal emitting time.</param>
		public TimerEventArgs(
			string timerName,
			DateTime signalTime
		)
		{
			// Both values are stored as given. The name is not checked, and signalTime keeps
			// whatever DateTimeKind the caller used.
			this.TimerName = timerName;
			this.SignalTime = signalTime;
		}
	}
}
