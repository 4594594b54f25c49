using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Class Layer.
	/// It is used for:
	///		a) Control rendering, so that we can organize diagram data in groups;
	///		b) Attention focus - all new elements created in a diagram are assigned        to the active layer (assuming the active layer flag is set)
	/// </summary>
	[PropertyGridFriendlyTypeName("Layer")]
	public class Layer : BaseObject, ITraversableHierarchicalObject
    {
		/// <summary>
		/// ContextMenuFilter event
		/// </summary>
		[Description("The ContextMenuFilter event.")]
		public static event ContextMenuFilterHandler ContextMenuFilter;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Layer ()
        {
			// Defaults for a new layer: a fresh filter and visibility, snapping and gluing
			// allowed, not locked.
			filter = new LayerFilter();
			visibility = new RenderVisibility(true);
			canSnap = true;
			canGlue = true;
			elements = new LayerElementCollection(this);
			// Hooks are attached only after all the fields they use have been created.
			HookElementsEvents();
			HookRenderVisibilityEvents();
			HookFilterEvents();
        }

		/// <summary>
		/// Constructor.
		/// </summary>
		public Layer (Page page)
		{
			filter = new LayerFilter();
			visibility = new RenderVisibility(true);
			canSnap = true;
			canGlue = true;
			// Page is assigned before elements is created, so any code run while joining the page
			// sees a null Elements collection.
			Page = page;
			elements = new LayerElementCollection(this);
			HookElementsEvents();
			HookRenderVisibilityEvents();
			HookFilterEvents();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected Layer (StructuredDeserializationArchive archive) : base(archive)
		{
			// Only the defaults are set here. DeserializeObjectInfo reads page, elements and the
			// real values, and attaches the event hooks.
			filter = new LayerFilter();
			visibility = new RenderVisibility(true);
			canSnap = true;
			canGlue = true;
		}

		#region Public properties

		/// <summary>
		/// Gets the supported functional sub-unit name for the object used for registry
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		[DefaultValue("Layer")]
		public override string FunctionalSubUnitName
		{
			get
			{
				return "Layer";
			}
		}

		/// <summary>
		/// Overrides Parent property
		/// </summary>
		[Browsable(false)]
		[Hookable(false)]
		[Recordable(false)]
		public override BaseObject Parent
		{
			get
			{
				if (Page == null)
					return null;
				// The parent in the hierarchy is the page's Layers collection, not the page
				// itself.
				return Page.Layers;
			}
		}

		/// <summary>
		/// Property Page
		/// </summary>
		[Recordable(false)]
		[Browsable(false)]
		[Hookable(false)]
		public Page Page
		{
			get
			{
				return page;
			}
			set
			{
				// pageBeingChanged blocks re-entry during the move. AddToPage, AddToPageComplete,
				// RemoveFromPage and RemoveFromPageComplete check it and skip their own Page and
				// hierarchy events, so one move raises them only once, from here.
				if (!pageBeingChanged && page != value)
				{
					pageBeingChanged = true;
					if (page != null)
						page.Layers.DelayCollectionChangedEvent(true, false);
					try
					{
						RaisePropertyChangingEvent("Page");
					}
					finally
					{
						if (page != null)
							page.Layers.DelayCollectionChangedEvent(false, false);
					}
					RaiseHierarchyChangingEvent();
					Page saveValue = page;
					// The lock is lifted for the move so it does not block removal and re-adding.
					// The saved value is restored in the finally, whether the move succeeds or
					// fails.
					bool saveLockedValue = Locked;
					try
					{
						// Temporaryly set to false
						Locked = false;
						if (page != null)
							page.Layers.Remove(this);
						page = value;
						// The Contains check keeps the layer from being added twice to the new
						// page's collection.
						if (page != null && !page.Layers.Contains(this))
							page.Layers.Add(this);
					}
					catch
					{
						// On failure the layer goes back to its previous page, if it is not
						// already listed there, and the exception is rethrown.
						page = saveValue;
						if (page != null && !page.Layers.Contains(this))
							page.Layers.Add(this);
						throw;
					}
					finally
					{
						Locked = saveLockedValue;
						// Runs in the finally, so the changed events fire even after a failed
						// move.
						RaiseHierarchyChangedEvent();
						if (page != null)
							page.Layers.DelayCollectionChangedEvent(true, false);
						try
						{
							RaisePropertyChangedEvent("Page");
						}
						finally
						{
							if (page != null)
								page.Layers.DelayCollectionChangedEvent(false, false);
						}
						// Cleared last, so re-entry stays blocked until every event above has been
						// raised.
						pageBeingChanged = false;
					}
				}
			}
		}

		/// <summary>
		/// Property Active
		/// </summary>
		[Recordable(false)]
		[Category("Behavior")]
		[Description("Specifies whether the layer acts as an active layer. When a layer "+
			"is marked as active then all new elements added to the page will be automatically "+
			"referenced by that layer.")]
		public bool Active
		{
			get
			{
				// Active is not stored. It is true only while the page's ActiveLayers contains
				// this layer, so it is false for a layer with no page.
				return Page != null && Page.ActiveLayers != null && Page.ActiveLayers.Contains(this);
			}
			set
			{
				if (Active != value)
				{
					// Reading Active without a page returns false, but setting it without a page
					// throws.
					if (Page == null)
						throw new Exception("Cannot set Active flag for a layer which is not assigned to a Page");
					if (value)
						Page.ActiveLayers.Add(this);
					else
						Page.ActiveLayers.Remove(this);
				}
			}
		}

		/// <summary>
		/// Property RenderVisibility
		/// </summary>
		[Category("Appearance")]
		[Hookable (true)]
		[InvalidateOnChanged (true)]
		[Description("Settings for layer's visibility on various rendering devices.")]
		public RenderVisibility RenderVisibility
		{
			get
			{
				// There is no setter. Changes happen inside the RenderVisibility object and reach
				// the layer and its elements through the hooked handlers.
				return visibility;
			}
		}

		/// <summary>
		/// Collection of diagram elements referenced by the layer
		/// </summary>
		[Category("Data")]
		[Hookable(true)]
		[MergableProperty(false)]
		[Description("Collection of diagram elements referenced by the layer.")]
		public LayerElementCollection Elements
		{
			get
			{
				return elements;
			}
		}

		/// <summary>
		/// Property Locked
		/// </summary>
		[Recordable(true)]
		[Category("Behavior")]
		[Description("Specifies whether a layer is in a locked state. When a layer is"+
			" locked existing diagram elements cannot be removed from the layer or new ones added to it.")]
		public bool Locked
		{
			get
			{
				return locked;
			}
			set
			{
				if (locked != value)
				{
					RaisePropertyChangingEvent("Locked");
					locked = value;
					RaisePropertyChangedEvent("Locked");
				}
			}
		}

		/// <summary>
		/// Property CanSnap
		/// </summary>
		[Recordable(true)]
		[Category("Behavior")]
		[Description("Specifies whether the elements of the layer can snap to grid, "+
			"ruler guides or other elements when they are moved interactively.")]
		public bool CanSnap
		{
			get
			{
				return canSnap;
			}
			set
			{
				if (canSnap != value)
				{
					RaisePropertyChangingEvent("CanSnap");
					canSnap = value;
					RaisePropertyChangedEvent("CanSnap");
				}
			}
		}

		/// <summary>
		/// Property CanGlue
		/// </summary>
		[Recordable(true)]
		[Category("Behavior")]
		[Description("Specifies whether other elements can glue to the elements referenced "+
			"by this layer. An element on a non-glue layer can still glue to other elements "+
			"on different layer, but other elements cannot glue to it.")]
		public bool CanGlue
		{
			get
			{
				return canGlue;
			}
			set
			{
				if (canGlue != value)
				{
					RaisePropertyChangingEvent("CanGlue");
					canGlue = value;
					RaisePropertyChangedEvent("CanGlue");
				}
			}
		}

		/// <summary>
		/// Property Filter
		/// </summary>
		[Recordable(true)]
		[Hookable(true)]
		[Category("Appearance")]
		[InvalidateOnChanged(true)]
		[Description("Layer's presentation filter. This filter is applied to all "+
			"elements belonging to the layer.")]
		public LayerFilter Filter
		{
			get
			{
				return filter;
			}
			set
			{
				if (filter != value)
				{
					// A null filter is rejected, so the setter never stores null.
					if (value == null)
						throw new ArgumentNullException("value");
					RaisePropertyChangingEvent("Filter");
					// The old filter is unhooked before it is replaced, so it no longer forwards
					// its events to this layer.
					UnhookFilterEvents();
					filter = value;
					HookFilterEvents();
					RaisePropertyChangedEvent("Filter");
				}
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Method AddToPage
		/// </summary>
		/// <param name="page"></param>
		internal void AddToPage(Page page)
		{
			// Does nothing when the layer already belongs to the given page.
			if (this.page != page)
			{
				if (!pageBeingChanged)
				{
					RaisePropertyChangingEvent("Page");
					RaiseHierarchyChangingEvent();
				}
				OnAddToPage(page);
			}
		}

		/// <summary>
		/// Method AddToPageComplete
		/// </summary>
		/// <param name="page"></param>
		internal void AddToPageComplete(Page page)
		{
			if (this.page != page)
			{
				// When called from the Page setter, the field has already been assigned there;
				// only outside that path is it set here.
				if (!pageBeingChanged)
					this.page = page;
				OnAddToPageComplete(page);
				if (!pageBeingChanged)
				{
					RaiseHierarchyChangedEvent();
					RaisePropertyChangedEvent("Page");
				}
			}
		}

		/// <summary>
		/// Clones the contents of the given layer into this layer
		/// </summary>
		public virtual void CloneContentsToLayer(Layer sourceLayer)
		{
		}

		/// <summary>
		/// Method CloneInternals
		/// </summary>
		/// <param name="shallowCopy"></param>
		/// <param name="resetNontransferableData"></param>
		protected override void CloneInternals(BaseObject shallowCopy, bool resetNontransferableData)
		{
			base.CloneInternals(shallowCopy, resetNontransferableData);
			if (shallowCopy is Layer)
			{
				Layer clone = (Layer) shallowCopy;
				// Filter and visibility are cloned, so the clone does not share them with the
				// source.
				if (filter != null)
					clone.Filter = (LayerFilter) filter.Clone();
				if (visibility != null)
				{
					// visibility has no setter, so the field is swapped directly and the change
					// events are raised by hand around the swap.
					clone.RaisePropertyChangingEvent("RenderVisibility");
					clone.UnhookRenderVisibilityEvents();
					clone.visibility = (RenderVisibility) visibility.Clone();
					clone.HookRenderVisibilityEvents();
					clone.RaisePropertyChangedEvent("RenderVisibility");
				}
				clone.Locked = Locked;
				clone.CanGlue = CanGlue;
				clone.CanSnap = CanSnap;
				// When resetting, the clone gets a new empty element collection and is detached
				// from any page. The collection it held before goes to DisposableObjects rather
				// than being disposed here.
				if (resetNontransferableData)
				{
					clone.RaisePropertyChangingEvent("Elements");
					clone.UnhookElementsEvents();
					if (clone.elements != null)
						DisposableObjects.AddDisposableObject(clone.Root, clone.elements, false);
					clone.elements = new LayerElementCollection(clone);
					clone.HookElementsEvents();
					clone.RaisePropertyChangedEvent("Elements");
					clone.Page = null;
				}
			}
		}

        /// <summary>
        /// Completes an object-specific context menu for a given context
        /// </summary>
        [Description("Completes an object-specific context menu for a given context.")]
        public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
        {
            base.CompleteContextMenu(activeObjects, context, interactiveLogicalLocation, menu);
            RaiseContextMenuFilter(this, activeObjects, context, interactiveLogicalLocation, menu);
        }

		/// <summary>
		/// Method CopyInternalData
		/// </summary>
		/// <param name="layerFrom"></param>
		/// <param name="layerTo"></param>
		protected internal static void CopyInternalData(Layer layerFrom, Layer layerTo)
		{
			if (layerFrom == null)
				throw new ArgumentNullException("layerFrom");
			if (layerTo == null)
				throw new ArgumentNullException("layerTo");
			// Passes false, so layerTo keeps its own elements and page. Only the base data,
			// filter, visibility and flags are copied.
			layerFrom.CloneInternals(layerTo, false);
		}

		/// <summary>
		/// Deserializes the object info part for the layer
		/// </summary>
		[Description("Deserializes the object info part for the layer.")]
		protected override void DeserializeObjectInfo(StructuredDeserializationArchive archive)
		{
			base.DeserializeObjectInfo (archive);
			// Always read version first
			archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)0);
			// The read order must match SerializeObjectInfo. Fields are set directly, so no events
			// are raised, and an object of an unexpected type becomes null.
			page = archive.ReadObject() as Page;
			elements = archive.ReadObject() as LayerElementCollection;
			filter = archive.ReadObject() as LayerFilter;
			visibility = archive.ReadObject() as RenderVisibility;
			locked = archive.ReadBoolean();
			canSnap = archive.ReadBoolean();
			canGlue = archive.ReadBoolean();
			// The hooks are attached here because the archive constructor does not attach them.
			HookElementsEvents();
			HookRenderVisibilityEvents();
			HookFilterEvents();
		}

		/// <summary>
		/// Helper method dispose function.
		/// </summary>
		protected override void ExecuteDispose()
		{
			UnhookElementsEvents();
			UnhookRenderVisibilityEvents();
			UnhookFilterEvents();
			if (page != null)
			{
				// When the page itself is being disposed, the layer is not removed from its Layers
				// collection.
				if (!page.Disposing)
					page.Layers.Remove(this);
				page = null;
			}
			if (elements != null)
			{
				elements.Dispose();
				elements = null;
			}
			filter = null;
			visibility = null;
			base.ExecuteDispose();
		}

		/// <summary>
		/// Returns the child object at the given index and of the given type
		/// </summary>
		[Description("Returns the child object at the given index of the given type.")]
		public override BaseObject GetChild(int index, Type type)
		{
			// A layer has no children: the child accessors throw, while GetSupportedChildTypeCount
			// reports 0.
			throw new NotSupportedException("No children");
		}

		/// <summary>
		/// Returns the number of child objects of the given type
		/// </summary>
		[Description("Returns the number of child objects of the given type.")]
		public override int GetChildCount(Type type)
		{
			throw new NotSupportedException("No children");
		}

		/// <summary>
		/// Returns the clipping data for this layer
		/// </summary>
		/// <returns></returns>
		public virtual LayerClippingData GetClippingData()
		{
			// The clipping data stores a clone of this layer, not the layer itself.
			return new LayerClippingData(this);
		}

		/// <summary>
		/// Returns the supported child object type at the given index
		/// </summary>
		[Description("Returns the supported child object type at the given index.")]
		public override Type GetSupportedChildType(int index)
		{
			throw new NotSupportedException("No children");
		}

		/// <summary>
		/// Returns the number of supported child types
		/// </summary>
		[Description("Returns the number of supported child types.")]
		public override int GetSupportedChildTypeCount()
		{
			return 0;
		}
		
		/// <summary>
		/// Method HookElementsEvents
		/// </summary>
		protected void HookElementsEvents()
		{
			if (elements != null)
			{
				elements.CollectionChanging += new CollectionChangeEventHandler(OnElementsCollectionChanging);
				elements.CollectionChanged += new CollectionChangeEventHandler(OnElementsCollectionChanged);
			}
		}

		/// <summary>
		/// Method HookFilterEvents
		/// </summary>
		protected void HookFilterEvents()
		{
			if (filter != null)
			{
				filter.PropertyChanging += new PropertyChangedEventHandler(OnFilterPropertyChanging);
				filter.PropertyChanged += new PropertyChangedEventHandler(OnFilterPropertyChanged);
			}
		}

		/// <summary>
		/// Method HookRenderVisibilityEvents
		/// </summary>
		protected void HookRenderVisibilityEvents()
		{
			if (visibility != null)
			{
				visibility.PropertyChanging += new PropertyChangedEventHandler(OnRenderVisibilityPropertyChanging);
				visibility.PropertyChanged += new PropertyChangedEventHandler(OnRenderVisibilityPropertyChanged);
				visibility.CollectionChanging += new CollectionChangeEventHandler(OnRenderVisibilityCollectionChanging);
				visibility.CollectionChanged += new CollectionChangeEventHandler(OnRenderVisibilityCollectionChanged);
			}
		}

		/// <summary>
		/// Method OnAddToPage
		/// </summary>
		/// <param name="page"></param>
		protected virtual void OnAddToPage(Page page)
		{
		}

		/// <summary>
		/// Method OnAddToPageComplete
		/// </summary>
		/// <param name="page"></param>
		protected virtual void OnAddToPageComplete(Page page)
		{
		}

		/// <summary>
		/// Method OnElementsCollectionChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnElementsCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangedEvent("Elements");
		}

		/// <summary>
		/// Method OnElementsCollectionChanging
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnElementsCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("Elements");
		}

		/// <summary>
		/// Method OnFilterPropertyChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangedEvent("Filter");
		}

		/// <summary>
		/// Method OnFilterPropertyChanging
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnFilterPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangingEvent("Filter");
		}

		/// <summary>
		/// Method OnRemoveFromPage
		/// </summary>
		/// <param name="page"></param>
		protected virtual void OnRemoveFromPage(Page page)
		{
			// While the page is deserializing, active-layer membership and the elements are left
			// untouched.
			if (!page.Deserializing)
			{
				page.ActiveLayers.Remove(this);
				if (elements != null)
					elements.Clear();
			}
		}

		/// <summary>
		/// Method OnRemoveFromPageComplete
		/// </summary>
		/// <param name="page"></param>
		protected virtual void OnRemoveFromPageComplete(Page page)
		{
		}

		/// <summary>
		/// Method OnRenderVisibilityCollectionChange
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnRenderVisibilityCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			// Elements are told of the change before the layer raises its own Changed event. The
			// Changing handlers run in the reverse order: the layer first, then the elements.
			foreach (Element element in Elements)
				element.LayerVisibilityChanged(this);
			RaisePropertyChangedEvent("RenderVisibility");
		}

		/// <summary>
		/// Method OnRenderVisibilityCollectionChanging
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnRenderVisibilityCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("RenderVisibility");
			foreach (Element element in Elements)
				element.LayerVisibilityChanging(this);
		}

		/// <summary>
		/// Method OnRenderVisibilityPropertyChanged
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnRenderVisibilityPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			foreach (Element element in Elements)
				element.LayerVisibilityChanged(this);
			RaisePropertyChangedEvent("RenderVisibility");
		}

		/// <summary>
		/// Method OnRenderVisibilityPropertyChanging
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnRenderVisibilityPropertyChanging(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChangingEvent("RenderVisibility");
			foreach (Element element in Elements)
				element.LayerVisibilityChanging(this);
		}

        /// <summary>
        /// Raises the ContextMenuFilter event for all page context menus
        /// </summary>
        [Description("Raises the ContextMenuFilter event for all page context menus.")]
        static void RaiseContextMenuFilter(Layer menuOwner, IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
        {
            if (Layer.ContextMenuFilter != null)
                Layer.ContextMenuFilter(menuOwner, new ContextMenuFilterArgs(menuOwner.DiagramHostInstanceId, activeObjects, context, interactiveLogicalLocation, menu));
        }

		/// <summary>
		/// Method RemoveFromPage
		/// </summary>
		/// <param name="page"></param>
		internal void RemoveFromPage(Page page)
		{
			if (!pageBeingChanged)
			{
				RaisePropertyChangingEvent("Page");
				RaiseHierarchyChangingEvent();
			}
			OnRemoveFromPage(page);
			if (!pageBeingChanged)
				this.page = null;
		}

		/// <summary>
		/// Method RemoveFromPageComplete
		/// </summary>
		/// <param name="page"></param>
		internal void RemoveFromPageComplete(Page page)
		{
			OnRemoveFromPageComplete(page);
			if (!pageBeingChanged)
			{
				RaiseHierarchyChangedEvent();
				RaisePropertyChangedEvent("Page");
			}
		}

		/// <summary>
		/// Method Render
		/// </summary>
		/// <param name="engine"></param>
		public override void Render(IRenderEngine engine)
		{
			// The whole pass runs under SyncObject, from the start callback to the finish
			// callback.
			lock (SyncObject)
			{
				// Call-back invocation
				engine.OnStartRendering(this);

				// Obtain the sorted elementes
				SimpleElementCollection sortedElements = new SimpleElementCollection(Elements);

				// Filter out the elements that are not visible
				// when rendering selection attributes on screen graphics
				for (int i = sortedElements.Count - 1; i >= 0; i--)
				{
					// Walking from the end lets RemoveAt drop items without shifting the ones not
					// yet checked.
					Element element = sortedElements[i];
					// When the engine renders selection attributes, elements that do not need them
					// are dropped. Otherwise only invisible elements are dropped.
					if (!engine.RenderSelectionAttributes || element.NeedRenderSelectionAttributes(engine))
					{
						// Check if visible
						if (!element.IsVisible(engine))
							sortedElements.RemoveAt(i);
					}
					else
						sortedElements.RemoveAt(i);
				}

				// Sort the elements by Z-order, if need be
				sortedElements = PageFunctionality.SortElementsByZOrder(Page, sortedElements);

				// Rendering elements
				ElementFunctionality.DrawElements(engine, sortedElements);

				// Call-back invocation
				engine.OnFinishRendering(this);
			}
		}

		/// <summary>
		/// Serializes the object info part for the layer
		/// </summary>
		[Description("Serializes the object info part for the layer.")]
		protected override void SerializeObjectInfo(StructuredSerializationArchive archive)
		{
			base.SerializeObjectInfo (archive);
			// Always write version first
			archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);
			// The write order (page, elements, filter, visibility, locked, canSnap, canGlue) must
			// match DeserializeObjectInfo.
			archive.WriteObject(page);
			archive.WriteObject(elements);
			archive.WriteObject(filter);
			archive.WriteObject(visibility);
			archive.Write(locked);
			archive.Write(canSnap);
			archive.Write(canGlue);
		}
				
		/// <summary>
		/// Method UnhookElementsEvents
		/// </summary>
		protected void UnhookElementsEvents()
		{
			if (elements != null)
			{
				elements.CollectionChanging -= new CollectionChangeEventHandler(OnElementsCollectionChanging);
				elements.CollectionChanged -= new CollectionChangeEventHandler(OnElementsCollectionChanged);
			}
		}

		/// <summary>
		/// Method UnhookFilterEvents
		/// </summary>
		protected void UnhookFilterEvents()
		{
			if (filter != null)
			{
				filter.PropertyChanging -= new PropertyChangedEventHandler(OnFilterPropertyChanging);
				filter.PropertyChanged -= new PropertyChangedEventHandler(OnFilterPropertyChanged);
			}
		}

		/// <summary>
		/// Method UnhookRenderVisibilityEvents
		/// </summary>
		protected void UnhookRenderVisibilityEvents()
		{
			if (visibility != null)
			{
				visibility.PropertyChanging -= new PropertyChangedEventHandler(OnRenderVisibilityPropertyChanging);
				visibility.PropertyChanged -= new PropertyChangedEventHandler(OnRenderVisibilityPropertyChanged);
				visibility.CollectionChanging -= new CollectionChangeEventHandler(OnRenderVisibilityCollectionChanging);
				visibility.CollectionChanged -= new CollectionChangeEventHandler(OnRenderVisibilityCollectionChanged);
			}
		}
		#endregion

		#region Private fields

		LayerElementCollection elements;

		LayerFilter filter;

		bool locked;

		Page page;
		bool pageBeingChanged;

		RenderVisibility visibility;

		bool canSnap;

		bool canGlue;
		#endregion
    }

	/// <summary>
	/// Layer Clipping Data class
	/// </summary>
	[Description("Layer Clipping Data class.")]
	public class LayerClippingData : ICloneable, IReferenceSerialization
	{
		/// <summary>
		/// Constructor
		/// </summary>
		[Description("Constructor.")]
		public LayerClippingData()
		{
			objectId = Guid.Empty;
			// Every clipping created through a constructor gets a fresh id.
			objectId = Guid.NewGuid();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		[Description("Constructor.")]
		public LayerClippingData(Layer layer)
		{
			objectId = Guid.Empty;
			objectId = Guid.NewGuid();
			// A clone is stored, so later edits to the source layer do not change the clipping.
			this.layer = layer.Clone() as Layer;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		[Description("Constructor.")]
		public LayerClippingData(StructuredDeserializationArchive archive)
		{
			// The id stays empty until Deserialize reads it from the archive.
			objectId = Guid.Empty;
		}

		#region ICloneable member
		/// <summary>
		/// Implements ICloneable.Clone to allow cloning of this object
		/// </summary>
		[Description("Implements ICloneable.Clone to allow cloning of this object.")]
		public object Clone()
		{
			// The copy gets its own new ObjectId and its own clone of the layer.
			return new LayerClippingData()
			{
				layer = layer.Clone() as Layer
			};
		}
		#endregion

		#region Public members

		/// <summary>
		/// Deserializes the object using the given archive
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			// Always read version first
			archive.ReadVersion((byte)1, (byte)0, (byte)0, (byte)0);

			// Read object properties
			objectId = archive.ReadGuid();
			layer = archive.ReadObject() as Layer;
		}

		/// <summary>
		/// The deserializing flag for the object
		/// </summary>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
			get
			{
				return deserializing;
			}
			set
			{
				deserializing = value;
			}
		}

		/// <summary>
		/// Pastes the layer clipping to the given page
		/// </summary>
		[Description("Pastes the layer clipping to the given page.")]
		public virtual Layer Paste(Page page, ref int index)
		{
			Layer newLayer = Layer.Clone() as Layer;
			// Each paste inserts a new clone, so pasting one clipping twice yields two separate
			// layers. The index moves past the insert: pasting at 2 inserts at 2 and leaves index
			// at 3 for the next paste.
			page.Layers.Insert(index++, newLayer);
			return newLayer;
		}

		/// <summary>
		/// Serializes the object using the given archive
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			// Always write version first
			archive.WriteVersion((byte)1, (byte)0, (byte)0, (byte)0);

			// Write object properties
			archive.Write(objectId);
			// The order (id, then layer) must match Deserialize.
			archive.WriteObject(layer);
		}
		#endregion

		#region Public properties

		/// <summary>
		/// The Layer for this layer data
		/// </summary>
		[Hookable(false)]
		[Description("The Layer for this layer data.")]
		public Layer Layer
		{
			get
			{
				return layer;
			}
		}

		/// <summary>
		/// The unique object ID for the object
		/// </summary>
		[Browsable(false)]
		[Description("The unique object ID for the object.")]
		public Guid ObjectId
		{
			get
			{
				return objectId;
			}
		}
		#endregion

		#region Private members

		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;

		[Description("The unique object ID for this object.")]
		private Guid objectId;

		/// <summary>
		/// The layer for this clipping
		/// </summary>
		[Description("The layer for this clipping.")]
		private Layer layer;
		#endregion
	}
}
