using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Event arguments for bubbled events.
	/// </summary>
	/// <remarks>
	/// This class is instantiated in the <see cref='BaseObject.OnBubbleEvent'/> method to pass specific bubble data to event handlers.
	/// </remarks>
	public class BubbledEventArgs : EventArgs
	{
		/// <summary>
		/// The private constructor forces use of the public one.
		/// </summary>
		private BubbledEventArgs()
		{
			Source = null;
			EventName = string.Empty;
			EventArgs = null;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public BubbledEventArgs(BaseObject source, string eventName, EventArgs e)
		{
			// Source, name and arguments are stored exactly as passed and cannot be changed
			// afterwards.
			Source = source;
			EventName = eventName;
			EventArgs = e;
		}

		/// <summary>
		/// Stores the bubbling object.
		/// </summary>
		public readonly BaseObject Source;

		/// <summary>
		/// Stores the name of the bubbled event.
		/// </summary>
		public readonly string EventName;

		/// <summary>
		/// Stores the event arguments.
		/// </summary>
		public readonly EventArgs EventArgs;
	}
}
