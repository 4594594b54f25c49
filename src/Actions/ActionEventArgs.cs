namespace IxdaLio.DrariRix.Actions
{
	using System;

	/// <summary>Handles the start of an atomic action.</summary>
	public delegate void StartAtomicActionEventHandler(object sender, StartAtomicActionEventArgs e);

	/// <summary>Handles the end of an atomic action.</summary>
	public delegate void EndAtomicActionEventHandler(object sender, EndAtomicActionEventArgs e);

	/// <summary>Handles the start of an internal action.</summary>
	public delegate void StartInternalActionEventHandler(object sender, StartInternalActionEventArgs e);

	/// <summary>Handles the end of an internal action.</summary>
	public delegate void EndInternalActionEventHandler(object sender, EndInternalActionEventArgs e);

	/// <summary>Handles the request to let an atomic action show its progress.</summary>
	public delegate void AllowAtomicProgressEventHandler(object sender, AllowAtomicProgressEventArgs e);

	/// <summary>Handles the request to cancel the progress thread.</summary>
	public delegate void CancelProgressThreadEventHandler(object sender, CancelProgressThreadEventArgs e);

	/// <summary>
	/// Base of the action event arguments: the id of the diagram host instance the action belongs to.
	/// </summary>
	public abstract class ActionEventArgs : EventArgs
	{
		private readonly Guid instanceId;

		/// <summary>Constructor.</summary>
		protected ActionEventArgs(Guid instanceId)
		{
			this.instanceId = instanceId;
		}

		/// <summary>The id of the diagram host instance the action belongs to.</summary>
		public Guid InstanceId
		{
			get { return this.instanceId; }
		}
	}

	/// <summary>Arguments of the start of an atomic action.</summary>
	public sealed class StartAtomicActionEventArgs : ActionEventArgs
	{
		private readonly string name;
		private readonly string description;
		private readonly bool canShowProgress;

		/// <summary>Constructor.</summary>
		public StartAtomicActionEventArgs(Guid instanceId, string name, string description, bool canShowProgress)
			: base(instanceId)
		{
			this.name = name;
			this.description = description;
			this.canShowProgress = canShowProgress;
		}

		/// <summary>The action name.</summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>The action description.</summary>
		public string Description
		{
			get { return this.description; }
		}

		/// <summary>Whether the action may show its progress.</summary>
		public bool CanShowProgress
		{
			get { return this.canShowProgress; }
		}
	}

	/// <summary>
	/// Arguments of the end of an atomic action: either a cancelled flag, or the final name
	/// and description of the action.
	/// </summary>
	public sealed class EndAtomicActionEventArgs : ActionEventArgs
	{
		private readonly bool cancelled;
		private readonly string name;
		private readonly string description;

		/// <summary>Constructor.</summary>
		public EndAtomicActionEventArgs(Guid instanceId, bool cancelled)
			: base(instanceId)
		{
			this.cancelled = cancelled;
		}

		/// <summary>Constructor that renames the action as it ends.</summary>
		public EndAtomicActionEventArgs(Guid instanceId, string name, string description)
			: base(instanceId)
		{
			this.name = name;
			this.description = description;
		}

		/// <summary>Whether the action was cancelled and its changes must be rolled back.</summary>
		public bool Cancelled
		{
			get { return this.cancelled; }
		}

		/// <summary>The final action name, or null to keep the one given at start.</summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>The final action description, or null to keep the one given at start.</summary>
		public string Description
		{
			get { return this.description; }
		}
	}

	/// <summary>Arguments of the start of an internal action.</summary>
	public sealed class StartInternalActionEventArgs : ActionEventArgs
	{
		/// <summary>Constructor.</summary>
		public StartInternalActionEventArgs(Guid instanceId)
			: base(instanceId)
		{
		}
	}

	/// <summary>Arguments of the end of an internal action.</summary>
	public sealed class EndInternalActionEventArgs : ActionEventArgs
	{
		private readonly bool cancelled;
		private readonly IInternalAction action;

		/// <summary>Constructor.</summary>
		public EndInternalActionEventArgs(Guid instanceId, bool cancelled, IInternalAction action)
			: base(instanceId)
		{
			this.cancelled = cancelled;
			this.action = action;
		}

		/// <summary>Whether the action was cancelled.</summary>
		public bool Cancelled
		{
			get { return this.cancelled; }
		}

		/// <summary>The action that can undo and redo what was done.</summary>
		public IInternalAction Action
		{
			get { return this.action; }
		}
	}

	/// <summary>Arguments of the request to let an atomic action show its progress.</summary>
	public sealed class AllowAtomicProgressEventArgs : ActionEventArgs
	{
		private readonly string title;

		/// <summary>Constructor.</summary>
		public AllowAtomicProgressEventArgs(Guid instanceId, string title)
			: base(instanceId)
		{
			this.title = title;
		}

		/// <summary>The title of the progress display.</summary>
		public string Title
		{
			get { return this.title; }
		}
	}

	/// <summary>Arguments of the request to cancel the progress thread.</summary>
	public sealed class CancelProgressThreadEventArgs : ActionEventArgs
	{
		/// <summary>Constructor.</summary>
		public CancelProgressThreadEventArgs(Guid instanceId)
			: base(instanceId)
		{
		}
	}
}
