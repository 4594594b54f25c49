namespace IxdaLio.DrariRix
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using IxdaLio.DrariRix.Geometry2D;

	/// <summary>
	///     Describes the event args class sent to context menu filters.
	/// </summary>
	[Description( "Context Menu Filter Args class." )]
	public class ContextMenuFilterArgs : EventArgs
	{
		/// <summary>
		///     Constructor.
		/// </summary>
		/// <param name="instanceId">The diagram host instance ID.</param>
		/// <param name="activeObjects">The active objects.</param>
		/// <param name="context">The context menu context.</param>
		/// <param name="interactiveLogicalLocation">The interactive logical location.</param>
		/// <param name="menu">The menu instance being customized.</param>
		[Description( "Constructor." )]
		public ContextMenuFilterArgs(
			Guid instanceId,
			IList activeObjects,
			ContextMenuContext context,
			Point2D interactiveLogicalLocation,
			ContextMenu menu )
		{
			// Arguments are stored as given, without null checks, so any of them, including the
			// menu, may reach a filter as null.
			this.instanceId                = instanceId;
			this.activeObjects             = activeObjects;
			this.context                   = context;
			this.interactiveLogicalLocation = interactiveLogicalLocation;
			this.menu                      = menu;
		}

		/// <summary>
		///     Gets the active objects for the context menu.
		/// </summary>
		[Description( "The active objects for the context menu." )]
		public IList ActiveObjects
		{
			// The list returned is the caller's own instance, so a filter that edits it changes
			// the caller's list too.
			get { return activeObjects; }
		}

		/// <summary>
		///     Gets the context for the context menu.
		/// </summary>
		[Description( "The context for the context menu." )]
		public ContextMenuContext Context
		{
			get { return context; }
		}

		/// <summary>
		///     Gets the diagram host instance ID for the context menu.
		/// </summary>
		[Description( "The diagram host instance ID for the context menu." )]
		public Guid InstanceId
		{
			get { return instanceId; }
		}

		/// <summary>
		///     Gets the logical location for the menu if context is interactive.
		/// </summary>
		[Description( "The logical location for the menu if context is interactive." )]
		public Point2D InteractiveLogicalLocation
		{
			// This is only meaningful when the context is interactive; other contexts may leave it
			// at whatever location the caller passed.
			get { return interactiveLogicalLocation; }
		}

		/// <summary>
		///     Gets the context menu to be filtered.
		/// </summary>
		[Description( "The context menu to be filtered." )]
		public ContextMenu Menu
		{
			get { return menu; }
		}

		[Description( "The active objects for the context menu." )]
		private IList activeObjects;
		[Description( "The context for the context menu." )]
		private ContextMenuContext context;
		[Description( "The context menu to be filtered." )]
		private ContextMenu menu;
		[Description( "The diagram host instance ID for the context menu." )]
		private Guid instanceId = Guid.Empty;
		[Description( "The logical location for the menu if context is interactive." )]
		private Point2D interactiveLogicalLocation = Point2D.Empty;
	}
}
