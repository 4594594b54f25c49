using System;
using System.ComponentModel;
using System.Collections;
using IxdaLio.Serialization;
using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Generator;
using System.Windows.Forms;
using IxdaLio.DrariRix.Actions;
using IxdaLio.ToolboxCore;


namespace IxdaLio.DrariRix
{
	/// <summary>
	/// A layout engine that uses a force-directed algorithm to position the elements.
	/// </summary>
	public abstract class ForceDirectedLayoutEngineBase : GraphLayoutEngineBase, ILayoutEngine
	{
		private IList							contextMenuActiveObjects = null;
		private SimpleElementCollection			fixedElements;

		/// <summary>
		/// Initializes a new instance of the ForceDirectedLayoutEngineBase class.
		/// </summary>
		protected ForceDirectedLayoutEngineBase() : base()
		{
			fixedElements = new SimpleElementCollection();
			HookFixedElementsEvents();
		}
		/// <summary>
		/// Initializes a new instance of the ForceDirectedLayoutEngineBase class.
		/// </summary>
		/// <param name="container">The container that supports layout through this layout engine.</param>
		protected ForceDirectedLayoutEngineBase(IElementContainer container) : base(container)
		{
			fixedElements = new SimpleElementCollection();
			HookFixedElementsEvents();
		}
		/// <summary>
		/// Initializes a new instance of the ForceDirectedLayoutEngineBase class.
		/// </summary>
		/// <param name="archive">The archive containing serialization information for the layout engine.</param>
		[Description("Constructor.")]
		protected ForceDirectedLayoutEngineBase(StructuredDeserializationArchive archive) : base(archive)
		{
			// Events are not hooked here; Deserialize hooks them after filling the collection, so
			// loading the saved elements raises no change events.
			fixedElements = new SimpleElementCollection();
		}

		/// <summary>
		/// See base class.
		/// </summary>
		protected override void CloneInternals(ILayoutEngine shallowCopy)
		{
			base.CloneInternals(shallowCopy);
			//
			if (shallowCopy is ForceDirectedLayoutEngineBase)
			{
				ForceDirectedLayoutEngineBase target = shallowCopy as ForceDirectedLayoutEngineBase;
				// FixedElements
				target.fixedElements.Clear();
				// Within the same container the element references are shared; in another
				// container each fixed element is looked up by name, and names with no match there
				// are skipped.
				if (target.Container == Container)
				{
					target.fixedElements.AddRange(this.fixedElements);
				}
				else
				{
					for (int index = 0; index < this.fixedElements.Count; index++)
					{
						string elementName = this.fixedElements[index].Name;
						Element other = target.Container.Elements[elementName];
						if (other != null) target.fixedElements.Add(other);
					}
				}
			}
		}

		/// <summary>
		/// See base class.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize(archive);
			archive.ReadVersion(1, 0, 0, 0);
			// The count read first was written by Serialize, followed by that many element objects
			// in the same order.
			for (int index = archive.ReadInt32(), elementIndex = 0; elementIndex < index; elementIndex++)
			{
				fixedElements.Add(archive.ReadObject() as Element);
			}
			HookFixedElementsEvents();
		}

		/// <summary>
		/// See base class.
		/// </summary>
		public override void Dispose()
		{
			try
			{
				// Unhooks only once; a second Dispose call leaves the handlers alone and still
				// reaches base.Dispose.
				if (!this.Disposed) this.UnhookFixedElementsEvents();
			}
			finally
			{
				base.Dispose();
			}
		}

		/// <summary>
		/// Makes sure that events from the collections are hooked.
		/// </summary>
		protected void HookFixedElementsEvents()
		{
			if (fixedElements != null)
			{
				fixedElements.CollectionChanging += new CollectionChangeEventHandler(OnFixedElementsCollectionChanging);
				fixedElements.CollectionChanged += new CollectionChangeEventHandler(OnFixedElementsCollectionChanged);
			}
		}

		/// <summary>
		/// Specifies whether a given element is a fixed element in the layout area.
		/// </summary>
		/// <param name="element">Object to check.</param>
		/// <returns>True if the element is a fixed element; otherwise false.</returns>
		public bool IsFixedElement(Element element) { return FixedElements.Contains(element); }

		/// <summary>
		/// Allows to complete the context menu when requested.
		/// </summary>
		/// <param name="activeObjects">The list of active objects over which the context menu is to be invoked.</param>
		/// <param name="context">Identifies the context of the request.</param>
		/// <param name="interactiveLogicalLocation">Position where the menu is to be displayed.</param>
		/// <param name="menu">Context menu being prepared.</param>
		protected override void OnCompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
		{
			base.OnCompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);
			//
			MenuItem addItem = null;
			int index = 0;
			// A separator is added only when the base class already put items in the menu, to set
			// the new items apart from them.
			bool addSeparator = menu.MenuItems.Count > 0;
			//
			if (activeObjects.Count == 1)
			{
				if (activeObjects[0] is Element)
				{
					Element element = activeObjects[0] as Element;
					// Neither the container itself nor connectors can be fixed, so no item is
					// offered for them.
					if (element != Container && !element.IsConnector)
					{
						addItem = new CoolMenuItem(IsFixedElement(element) ? "Set as f&ree for layout" : "Set as &fixed for layout", new EventHandler(OnContextMenuToggleFixed));
						menu.MenuItems.Add(index, addItem);
						++index;
					}
				}
			}
			else
			{
				bool nonConnectorsFound = false;
				bool allAreFixed = true;
				bool allAreFree = true;
				foreach (object item in activeObjects)
				{
					if (item is Element)
					{
						Element element = item as Element;
						if (!element.IsConnector)
						{
							nonConnectorsFound = true;
							if (IsFixedElement(element)) allAreFree = false; else allAreFixed = false;
						}
					}
				}
				if (nonConnectorsFound)
				{
					// When the selection is all fixed or all free, one toggle item does; a mixed
					// selection gets separate fixed and free items.
					if (allAreFixed | allAreFree)
					{
						addItem = new CoolMenuItem((allAreFixed ? "Set all as f&ree for layout" : "Set all as &fixed for layout"), new EventHandler(OnContextMenuToggleFixed));
						menu.MenuItems.Add(index, addItem);
						++index;
					}
					else
					{
						addItem = new CoolMenuItem("Set all as &fixed for layout", new EventHandler(OnContextMenuSetFixed));
						menu.MenuItems.Add(index, addItem);
						++index;
						//
						addItem = new CoolMenuItem("Set all as f&ree for layout", new EventHandler(OnContextMenuSetFree));
						menu.MenuItems.Add(index, addItem);
						++index;
					}
				}
			}
			//
			if (index > 0)
			{
				// Kept for the menu handlers, which act on this list after the menu closes; it is
				// set only when an item was added.
				contextMenuActiveObjects = activeObjects;
				if (addSeparator)
				{
					menu.MenuItems.Add(index, new MenuItem("-"));
				}
			}
		}

		/// <summary>
		/// See base class.
		/// </summary>
		protected override void OnContainerSpacingChanged()
		{
			base.OnContainerSpacingChanged();
			NeedToValidateConnections = true;
		}

		/// <summary>
		/// Handles context menu option to set as fixed.
		/// </summary>
		protected virtual void OnContextMenuSetFixed(object sender, EventArgs e)
		{
			BaseObject host = null;
			// The atomic action event needs a host id, which only Page or ElementContainer
			// provide; with any other container the change runs without grouping.
			if (Container is Page) host = Container as Page;
			else if (Container is ElementContainer) host = Container as ElementContainer;
			//
			if (host != null) ActionUtility.RaiseStartAtomicActionEvent(host.DiagramHostInstanceId, "Change FixedElements collection", "Set all selected elements as fixed for " + Name + " layout");
			//
			try
			{
				foreach (object item in contextMenuActiveObjects)
				{
					if (item is Element)
					{
						Element element = item as Element;
						if (!element.IsConnector && IsFixedElement(element) == false)
						{
							FixedElements.Add(element);
						}
					}
				}
			}
			finally
			{
				// Ends the atomic action even if a change throws, so the start and end events
				// always pair up.
				if (host != null) ActionUtility.RaiseEndAtomicActionEvent(host.DiagramHostInstanceId, false);
			}
		}

		/// <summary>
		/// Handles context menu option to set as free.
		/// </summary>
		protected virtual void OnContextMenuSetFree(object sender, EventArgs e)
		{
			BaseObject host = null;
			if (Container is Page) host = Container as Page;
			else if (Container is ElementContainer) host = Container as ElementContainer;
			//
			if (host != null) ActionUtility.RaiseStartAtomicActionEvent(host.DiagramHostInstanceId, "Change FixedElements collection", "Set all selected elements as free for " + Name + " layout");
			//
			try
			{
				foreach (object item in contextMenuActiveObjects)
				{
					if (item is Element)
					{
						Element element = item as Element;
						if (!element.IsConnector && IsFixedElement(element))
						{
							FixedElements.Remove(element);
						}
					}
				}
			}
			finally
			{
				if (host != null) ActionUtility.RaiseEndAtomicActionEvent(host.DiagramHostInstanceId, false);
			}
		}

		/// <summary>
		/// Handles context menu option to toggle fixed status.
		/// </summary>
		protected virtual void OnContextMenuToggleFixed(object sender, EventArgs e)
		{
			BaseObject host = null;
			if (Container is Page) host = Container as Page;
			else if (Container is ElementContainer) host = Container as ElementContainer;
			//
			if (host != null) ActionUtility.RaiseStartAtomicActionEvent(host.DiagramHostInstanceId, "Change FixedElements collection", "Toggle the fixed status for all selected elements for " + Name + " layout");
			//
			try
			{
				foreach (object item in contextMenuActiveObjects)
				{
					if (item is Element)
					{
						Element element = item as Element;
						if (!element.IsConnector)
						{
							if (IsFixedElement(element))
							{
								FixedElements.Remove(element);
							}
							else
							{
								FixedElements.Add(element);
							}
						}
					}
				}
			}
			finally
			{
				if (host != null) ActionUtility.RaiseEndAtomicActionEvent(host.DiagramHostInstanceId, false);
			}
		}

		/// <summary>
		/// See base class.
		/// </summary>
		protected override void OnElementSizePositionChanged(Element element)
		{
			base.OnElementSizePositionChanged(element);
			//
			if (!LayingOutGraph)
			{
				// Only elements that are part of the graph mark connections for checking; moves
				// caused by the layout itself are ignored.
				if (GetNodeFromElement(element) != null) NeedToValidateConnections = true;
			}
		}

		/// <summary>
		/// Raised when the collection of fixed elements is changed.
		/// </summary>
		protected virtual void OnFixedElementsCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			NeedToValidateConnections = true;
			RaisePropertyChangedEvent("FixedElements");
		}

		/// <summary>
		/// Raised when the collection of fixed elements is going to be changed.
		/// </summary>
		protected virtual void OnFixedElementsCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("FixedElements");
		}

		/// <summary>
		/// See base class.
		/// </summary>
		protected override void OnRemoveElement(IElementContainer container, Element element)
		{
			base.OnRemoveElement(container, element);
			// Removals caused by the layout or by connection repair leave the fixed list as it is.
			if (!LayingOutGraph && !ValidatingConnection)
			{
				if (FixedElements.Contains(element)) FixedElements.Remove(element);
			}
		}

		/// <summary>
		/// See base class.
		/// </summary>
		protected override void OnUpdateElements(IElementContainer container)
		{
			base.OnUpdateElements(container);
			if (!LayingOutGraph && !ValidatingConnection)
			{
				// Remove from the fixed elements all that are no longer in the container (when copying from on container to another, etc.)
				for (int index = FixedElements.Count - 1; index >= 0; index--)
				{
					Element element = FixedElements[index];
					// Walks backwards because Remove shifts later entries.
					if (!container.Elements.Contains(element)) FixedElements.Remove(element);
				}
			}
		}

		/// <summary>
		/// See base class.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize(archive);
			archive.WriteVersion(1, 0, 0, 0);
			// Count is written first so Deserialize knows how many objects to read back.
			int fixedCount = fixedElements.Count;
			archive.Write(fixedCount);
			for (int index = 0; index < fixedCount; index++)
			{
				archive.WriteObject(fixedElements[index]);
			}
		}

		/// <summary>
		/// Makes sure that events from the collections are unhooked.
		/// </summary>
		protected void UnhookFixedElementsEvents()
		{
			if (fixedElements != null)
			{
				fixedElements.CollectionChanging -= new CollectionChangeEventHandler(OnFixedElementsCollectionChanging);
				fixedElements.CollectionChanged -= new CollectionChangeEventHandler(OnFixedElementsCollectionChanged);
			}
		}

		/// <summary>
		/// Makes the connection consistent by removing any old active points that are no longer valid for the connection positions.
		/// </summary>
		protected virtual void ValidateAndFixConnection(GraphNode source, GraphNode sink)
		{
			IConnector connector = source.Graph.GetEdge(source, sink).Element as IConnector;
			if (connector != null)
			{
				Element startElement = source.Element;
				PlugPoint startPoint = connector.GetPlugPoint(PlugPointType.Start);
				// If a plug is already attached, the element it is attached to is used instead of
				// the graph node's element.
				if (startPoint.ConnectedTo != null) startElement = startPoint.ConnectedTo.Owner;
				//
				Element endElement = sink.Element;
				PlugPoint endPoint = connector.GetPlugPoint(PlugPointType.End);
				if (endPoint.ConnectedTo != null) endElement = endPoint.ConnectedTo.Owner;
				//
				ConnectionPoint sourcePoint, sinkPoint;
				ElementFunctionality.GetClosestConnectionPoints(startElement, endElement, startPoint, endPoint, out sourcePoint, out sinkPoint);
				//
				ValidatingConnection = true;
				startPoint.ConnectedTo = sourcePoint;
				endPoint.ConnectedTo = sinkPoint;
				if (connector is ElementRoutingLine) (connector as ElementRoutingLine).RerouteAutomatically = true;
				ValidatingConnection = false;
			}
		}

		// --- Properties ---
		/// <summary>
		/// The collection of elements with fixed position on the external face of the layout area.
		/// </summary>
		[Description("The collection of elements with fixed position on the external face of the layout area.")]
		[Editor("IxdaLio.DrariRix.Design.ForceDirectedFixedElementsCollectionEditor, IxdaLio.DrariRix", typeof(System.Drawing.Design.UITypeEditor))]
		[Hookable(true)]
		public SimpleElementCollection FixedElements { get { return fixedElements; } }
	}
}
