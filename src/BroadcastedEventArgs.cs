using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Event arguments for broadcasted events.
	/// </summary>
	/// <remarks>This class is instantiated in the <see cref='BaseObject.OnBroadcast'/> method to pass specific broadcast data to event handlers.</remarks>
	public class BroadcastedEventArgs : EventArgs
	{
		/// <summary>
		/// The parameterless constructor is private, so every instance carries a non-null source
		/// and receiving point.
		/// </summary>
		private BroadcastedEventArgs()
		{
			Source = null;
			ReceivingPoint = null;
			EventName = string.Empty;
			EventArgs = null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public BroadcastedEventArgs(Element source, ElementPoint receivingPoint, string eventName, EventArgs e)
		{
			// Only source and receiving point are checked; eventName and e may be null.
			if (source == null)
				throw new ArgumentNullException("source");
			if (receivingPoint == null)
				throw new ArgumentNullException("receivingPoint");
			Source = source;
			ReceivingPoint = receivingPoint;
			EventName = eventName;
			EventArgs = e;
		}

		/// <summary>
		/// Stores the broadcasting element.
		/// </summary>
		public readonly Element Source;

		/// <summary>
		/// Stores the receiving point.
		/// </summary>
		public readonly ElementPoint ReceivingPoint;

		/// <summary>
		/// Stores the name of the broadcasted event.
		/// </summary>
		public readonly string EventName;

		/// <summary>
		/// Stores the event arguments.
		/// </summary>
		public readonly EventArgs EventArgs;
	}
}
