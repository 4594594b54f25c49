using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using IxdaLio.Serialization;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// A straight connector: a line whose start and end plug points glue to connection points.
	/// </summary>
	[Description("Line connector")]
	public class ConnectorLine : ElementLine, IConnector
	{
		// Set while the base class builds its context menu, so that its conversion items (which
		// are for plain lines) are not offered for a connector.
		private bool buildingMenuInBaseClass;

		/// <summary>
		/// Constructs a line connector with default coordinates.
		/// </summary>
		public ConnectorLine()
		{
		}

		/// <summary>
		/// Constructs a line connector over the given line geometry.
		/// </summary>
		public ConnectorLine(Line line) : base(line)
		{
		}

		/// <summary>
		/// Constructs a line connector from <paramref name="startPoint"/> to <paramref name="endPoint"/>.
		/// </summary>
		public ConnectorLine(Point2D startPoint, Point2D endPoint) : base(startPoint, endPoint)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected ConnectorLine(StructuredDeserializationArchive archive) : base(archive)
		{
		}

		/// <summary>
		/// The default behavior of a line connector: no rotation attributes, and routed through
		/// other elements.
		/// </summary>
		protected override ElementBehavior BuildBehavior()
		{
			ElementBehavior behavior = base.BuildBehavior();
			behavior.ShowInSelectedState = Element.DefaultAttributesFor1DElementInSelectedState ^ ShowElementAttributes.ForRotation;
			behavior.ConnectorRouting = ConnectorRouting.RouteThrough;
			return behavior;
		}

		/// <summary>
		/// A line connector does not glue dynamically.
		/// </summary>
		public override bool CanGlueDynamically()
		{
			return false;
		}

		/// <summary>
		/// Completes the context menu with the connector conversions.
		/// </summary>
		public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
		{
			foreach (object activeObj in activeObjects)
			{
				if (activeObj is ConnectorLine)
					((ConnectorLine)activeObj).buildingMenuInBaseClass = true;
			}
			try
			{
				base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);
			}
			finally
			{
				foreach (object activeObj in activeObjects)
				{
					if (activeObj is ConnectorLine)
						((ConnectorLine)activeObj).buildingMenuInBaseClass = false;
				}
			}

			if (context == ContextMenuContext.Element)
			{
				bool itemsInMenu = menu.MenuItems.Count > 0;
				bool okToCreate = CanBeConverted();
				if (ContextMenuObjects.Count > 1)
				{
					foreach (object obj in ContextMenuObjects)
					{
						if (!(obj is ConnectorLine))
						{
							okToCreate = false;
							break;
						}
						if (!okToCreate && ((ConnectorLine)obj).CanBeConverted())
							okToCreate = true;
					}
				}

				if (okToCreate)
				{
					int pos = 0;
					menu.MenuItems.Add(pos++, new MenuItem("To routing connector", new EventHandler(OnContextMenuToRoutingConnectorClicked)));
					menu.MenuItems.Add(pos++, new MenuItem("To cardinal curve connector", new EventHandler(OnContextMenuToCardinalCurveConnectorClicked)));
					menu.MenuItems.Add(pos++, new MenuItem("-"));
					menu.MenuItems.Add(pos++, new MenuItem("To line", new EventHandler(OnContextMenuToLineClicked)));
					if (itemsInMenu)
						menu.MenuItems.Add(pos, new MenuItem("-"));
				}
			}
		}

		/// <summary>
		/// Gets the plug point of the given type.
		/// </summary>
		public PlugPoint GetPlugPoint(PlugPointType type)
		{
			// Element.BuildPlugPoints adds the start plug point first and the end plug point second.
			switch (type)
			{
				case PlugPointType.Start:
					return PlugPoints[0];
				case PlugPointType.End:
					return PlugPoints[1];
				default:
					throw new NotImplementedException(string.Format("Support for PlugPointType.{0} is not implemented", type));
			}
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To routing connector' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'To routing connector' item.")]
		private void OnContextMenuToRoutingConnectorClicked(object sender, EventArgs e)
		{
			ConvertContextMenuObjects("Convert to routing connectors", "Convert a set of line connectors to routing connectors", element => ConnectorFunctionality.ConvertToRoutingConnector(element, true));
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To cardinal curve connector' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'To cardinal curve connector' item.")]
		private void OnContextMenuToCardinalCurveConnectorClicked(object sender, EventArgs e)
		{
			ConvertContextMenuObjects("Convert to cardinal curve connectors", "Convert a set of line connectors to cardinal curve connectors", element => ConnectorFunctionality.ConvertToCardinalCurveConnector(element, true));
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To line' item.
		/// </summary>
		[Description("Handles the MenuItem Click event for the context menu 'To line' item.")]
		private void OnContextMenuToLineClicked(object sender, EventArgs e)
		{
			ConvertContextMenuObjects("Convert to lines", "Convert a set of line connectors to line elements", element => ConnectorFunctionality.ConvertToLine(element, true));
		}

		/// <summary>
		/// Converts the context menu objects that can be converted, as one undoable action when there
		/// are several of them.
		/// </summary>
		/// <param name="actionName">The name of the action over several objects.</param>
		/// <param name="actionDescription">The description of the action over several objects.</param>
		/// <param name="convert">Converts one element.</param>
		private void ConvertContextMenuObjects(string actionName, string actionDescription, Action<ConnectorLine> convert)
		{
			Guid instanceId = Guid.Empty;
			bool containerUpdateStarted = false;
			IElementContainer container = Container;
			Page page = Page;

			if (ContextMenuObjects.Count > 1)
			{
				instanceId = DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent(instanceId, actionName, actionDescription);

				containerUpdateStarted = ContextMenuObjects.Count > 30 || (ContextMenuObjects.Count > container.Elements.Count / 2 && ContextMenuObjects.Count > 10);
				if (containerUpdateStarted)
				{
					container.BeginUpdate(true, false, true);
					page.SelectedElements.DelayCollectionChangedEvent(true, true);
				}
			}

			// The items are offered only when every context object is a line connector.
			foreach (ConnectorLine element in ContextMenuObjects)
			{
				if (element.CanBeConverted())
					convert(element);
			}

			if (ContextMenuObjects.Count > 1)
			{
				if (containerUpdateStarted)
				{
					page.SelectedElements.DelayCollectionChangedEvent(false, true);
					container.EndUpdate(true, false, true);
				}

				ActionUtility.RaiseEndAtomicActionEvent(instanceId, false);
			}
		}

		/// <summary>
		/// Flipping is removed; conversion is hidden while the base class builds its menu.
		/// </summary>
		public override ElementCapabilities Capabilities
		{
			get
			{
				ElementCapabilities capabilities = base.Capabilities;
				if (buildingMenuInBaseClass && (capabilities & ElementCapabilities.CanConvert) == ElementCapabilities.CanConvert)
					capabilities ^= ElementCapabilities.CanConvert;
				if ((capabilities & ElementCapabilities.CanFlipXY) == ElementCapabilities.CanFlipXY)
					capabilities ^= ElementCapabilities.CanFlipXY;
				return capabilities;
			}
		}

		[Hookable(false)]
		Element IConnector.Element { get { return this; } }

		/// <summary>
		/// Gets a user-friendly name for the class of element.
		/// </summary>
		[Browsable(false)]
		public override string FriendlyTypeName
		{
			get
			{
				string text = "LineConnector";
				string baseName = base.FriendlyTypeName;
				if (baseName != "Line")
					text = baseName;
				return text;
			}
		}
	}
}
