using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Event arguments for the <b>ElementCollection.EditingStatusChanged</b> event.
	/// </summary>
	/// <remarks>This class is instantiated in the <see cref='ElementCollection.OnEditingStatusChanged'/> method to pass element 
	/// collection's editing status and other possible data to event handlers.</remarks>
	public class CollectionEditingStatusChangedEventArgs : EventArgs
	{
		/// <summary>
		/// The private default would be EditingStarted, but it cannot be reached, so the status
		/// always comes from the caller.
		/// </summary>
		private CollectionEditingStatusChangedEventArgs()
		{
			Status = CollectionEditingStatus.EditingStarted;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public CollectionEditingStatusChangedEventArgs(CollectionEditingStatus status)
		{
			// The status is fixed at construction and is read only.
			Status = status;
		}

		/// <summary>
		/// Stores the collection editing status.
		/// </summary>
		public readonly CollectionEditingStatus Status;
	}
}
