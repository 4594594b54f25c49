/*
 * Lays out elements in layers. AssignLayers turns the user's Layers collection into graph layers
 * when that yields any nodes, and otherwise lets the graph compute layers under
 * ElementsPerLayerLimit. OptimizeGraphLayering then converts the graph into a proper layered graph
 * and, when OptimizeConnectorCrossings is on, reduces edge crossings. The engine listens to its
 * own Layers collection, rejecting layers from another page and flagging revalidation on changes.
 * It also listens to the page's layer collection and drops layers the page removes. Handlers are
 * attached by the public constructors and by Deserialize and detached in Dispose, while cloning
 * and serialization carry the limit, the flag and the layers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.Serialization;
using System.Drawing.Design;
using IxdaLio.DrariRix.Generator;
using IxdaLio.Utility;
using IxdaLio.DrariRix.Design;
using IxdaLio.ToolboxCore;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// HierarchicalLayoutEngine implements algorithm for disposing elements using topological layers (hierarchies)
	/// representing levels in the connection graph.
	/// </summary>
	public class HierarchicalLayoutEngine : LayeredGraphLayoutEngine, ILayoutEngine
	{
        #region Private variables...

        /// <summary>
        /// NoLimit by default; any finite value must be positive.
        /// </summary>
        private MaxLimit elementsPerLayerLimit;
        /// <summary>
        /// Layers chosen by the user; their order here is the layer order AssignLayers builds.
        /// </summary>
        private SimpleLayerCollection layers;
        private bool optimizeConnectorCrossings;
        #endregion
		
        #region Public constructors...

		/// <summary>
		/// Constructor.
		/// </summary>
		public HierarchicalLayoutEngine() : base()
		{
            elementsPerLayerLimit = MaxLimit.NoLimit;
            layers = new SimpleLayerCollection();
            optimizeConnectorCrossings = true;
            HookLayersEvents();
            HookPageEvents();
		}

		/// <summary>
		/// HierarchicalLayoutEngine constructor.
		/// </summary>
		/// <param name="container">container to arrange.</param>
		public HierarchicalLayoutEngine(IElementContainer container)
			: base(container)
		{
            elementsPerLayerLimit = MaxLimit.NoLimit;
            layers = new SimpleLayerCollection();
            optimizeConnectorCrossings = true;
            HookLayersEvents();
            HookPageEvents();
		}

		#endregion Public constructors...

		#region Constructors and destructor...

		/// <summary>
		/// Unlike the public constructors, this attaches no handlers. Deserialize attaches them
		/// after the layers are read, so loading the layers raises no property events and skips the
		/// page check.
		/// </summary>
		[Description("Constructor.")]
		protected HierarchicalLayoutEngine(StructuredDeserializationArchive archive)
			: base(archive)
		{
            elementsPerLayerLimit = MaxLimit.NoLimit;
            layers = new SimpleLayerCollection();
            optimizeConnectorCrossings = true;
		}

		#endregion Constructors and destructor...

		#region Members and property accessors handling layout process...

		protected override GraphLayerCollection AssignLayers(Graph graph)
		{
			// This local shadows the field; the field is reached through the Layers property.
			GraphLayerCollection layers = null;
			if (Layers.Count > 0)
			{
                layers = new GraphLayerCollection();
                // Records nodes already placed, so an element listed on several layers stays only
                // on the first of them.
                Hashtable nodesProcessed = new Hashtable();
				
                for (int collectionIndex = 0; collectionIndex < Layers.Count; collectionIndex++)
                {
                    Layer currentLayer = Layers[collectionIndex];
                    GraphLayer graphLayer = new GraphLayer();
                    foreach (Element element in currentLayer.Elements)
                    {
                        // Elements with no node, or whose node is not in this graph, are skipped;
                        // the node is then fetched from the graph by ID so that the graph's own
                        // instance is placed.
                        GraphNode elementNode = GetNodeFromElement(element);
                        if (elementNode != null && graph.ContainsNodeID(elementNode.ID))
                        {
                            elementNode = graph[elementNode.ID];
                            if (!nodesProcessed.Contains(elementNode))
                            {
                                graphLayer.Add(elementNode);
                                nodesProcessed[elementNode] = graphLayer;
                            }
                        }
                    }
					
                    // Layers that contribute no nodes are dropped, so there can be fewer graph
                    // layers than entries in Layers.
                    if (graphLayer.Count > 0)
                        layers.Add(graphLayer);
                }
				
                if (layers.Count > 0)
                {
                    // The assembled layers go through ValidateAndFixLayers with true before use;
                    // if none were built, the method falls back to automatic layering below.
                    graph.ValidateAndFixLayers(layers, true);
                }
                else
                {
                    layers = null;
                }
			}
			
			if (layers == null)
				layers = graph.AssignLayers(ElementsPerLayerLimit, AllowConnectedElementsOnSameLayer);
			return layers;
		}

    #endregion Members and property accessors handling layout process...

    #region Members and property accessors handling the behaviors...

    /// <summary>
    /// Copies the limit and the flag through their setters, then rebuilds the copy's layer list.
    /// </summary>
    protected override void CloneInternals(ILayoutEngine shallowCopy)
	{
	    base.CloneInternals(shallowCopy);

	    if (shallowCopy is HierarchicalLayoutEngine)
	    {
	        HierarchicalLayoutEngine copy = shallowCopy as HierarchicalLayoutEngine;
	        copy.ElementsPerLayerLimit = ElementsPerLayerLimit;
	        copy.OptimizeConnectorCrossings = OptimizeConnectorCrossings;
	        copy.layers.Clear();
	        // With the same container, the copy refers to the same Layer objects. Otherwise each
	        // layer is looked up by name on the copy's page, and names that page lacks are
	        // dropped.
	        if (copy.Container == Container)
	        {
	            for (int elementIndex = 0; elementIndex < layers.Count; elementIndex++)
	                copy.layers.Add(layers[elementIndex]);
	        }
	        else
	        {
	            /// Cycle through all layer names and try to locate given layer based on name in the new destination page where layoutorientation is being cloned...
	            /// If layer is found add it as a destination layer...otherwise ignore (we may end up loosing some layers, especially if the destination name
	            /// does not contain layer with the same name).
	            Page sourcePage = Page;
	            Page destinationPage = copy.Page;
	            for (int layerIndex = 0; layerIndex < layers.Count; layerIndex++)
	            {
	                string name = layers[layerIndex].Name;
	                Layer destLayer = destinationPage.Layers[name];
	                if (destLayer != null)
	                    copy.layers.Add(destLayer);
	            }
	        }
	    }
	}

    [Description("Deserializes the object using the given archive.")]
    public override void Deserialize(StructuredDeserializationArchive archive)
    {
        base.Deserialize(archive);

        int version = archive.ReadVersion(1, 0, 0, 1);
        elementsPerLayerLimit = DomSerializationHelper.ReadMaxLimit(archive);
        // The layers follow as a count and then one object each, matching Serialize.
        int layerCount = archive.ReadInt32();
        for (int layerIndex = 0; layerIndex < layerCount; layerIndex++)
            layers.Add(archive.ReadObject() as Layer);
        
        if (version > DottedVersion.BuildVersion(1, 0, 0, 0))
            optimizeConnectorCrossings = archive.ReadBoolean();

        HookLayersEvents();
        HookPageEvents();
    }

    public override void Dispose()
    {
        try
        {
            if (!Disposed)
            {
                // Handlers are detached before base disposal, so the collections stop calling into
                // this engine.
                UnhookLayersEvents();
                UnhookPageEvents();
            }
        }
        finally
        {
            base.Dispose();
        }
    }
		
    protected void HookLayersEvents()
    {
        if (layers != null)
        {
            layers.CollectionChanging += new CollectionChangeEventHandler(OnLayersCollectionChanging);
            layers.CollectionChanged += new CollectionChangeEventHandler(OnLayersCollectionChanged);
        }
    }

    protected void HookPageEvents()
    {
        // Attaches only when a page with a layer collection exists at the time of the call;
        // without one, the engine receives no page layer notifications.
        if (Page != null && Page.Layers != null)
            Page.Layers.CollectionChanged += new CollectionChangeEventHandler(OnPageLayersCollectionChanged); 
    }

    protected virtual void OnLayersCollectionChanged(object sender, CollectionChangeEventArgs e)
    {
        // Any change to the chosen layers marks connections for revalidation and is reported as a
        // change to the Layers property.
        NeedToValidateConnections = true;
        RaisePropertyChangedEvent("Layers");
    }

    protected virtual void OnLayersCollectionChanging(object sender, CollectionChangeEventArgs e)
    {
        // Only adds are checked: a layer whose Page differs from this engine's Page throws before
        // the changing event is raised.
        if (e.Action == CollectionChangeAction.Add && (e.Element as Layer).Page != Page)
            throw new Exception("Adding a layer from different page is not supported!");

        RaisePropertyChangingEvent("Layers");
    }

    protected virtual void OnPageLayersCollectionChanged(object sender, CollectionChangeEventArgs e)
    {
        // Ignores notifications whose sender is a Page that is disposing.
        if (sender is Page && (sender as Page).Disposing)
            return;

        // A layer removed from the page is also removed from Layers, which runs this engine's own
        // layer handlers.
        if (e.Action == CollectionChangeAction.Remove)
        {
            Layer layer = e.Element as Layer;
            if (layer != null && Layers.Contains(layer))
                Layers.Remove(layer);
        }
        else if (e.Action == CollectionChangeAction.Refresh)
        {
            if (e.Element == null && Page != null)
            {
                // A whole refresh prunes chosen layers that are no longer on the page, walking
                // backwards so that RemoveAt does not skip entries.
                for (int layerIndex = Layers.Count - 1; layerIndex >= 0; layerIndex--)
                {
                    Layer layer = Layers[layerIndex];
                    if (!Page.Layers.Contains(layer))
                        Layers.RemoveAt(layerIndex);
                }
            }
            
            // Revalidation is flagged for a whole refresh, or when the refreshed layer is one of
            // the chosen ones.
            if (e.Element == null || Layers.Contains(e.Element as Layer))
                NeedToValidateConnections = true;
        }
    }

    protected override GraphNodeCollection OptimizeGraphLayering(Graph graph, GraphLayerCollection layers, out GraphEdgeCollection replacedEdges)
    {
        // The conversion returns the nodes it adds and reports replaced edges through the out
        // parameter; crossing reduction then runs on the converted layers.
        GraphNodeCollection newNodes = graph.ConvertToProperLayeredGraph(layers, out replacedEdges);
        if (OptimizeConnectorCrossings)
            graph.ReduceEdgeCrossings(layers);
        return newNodes;
    }

    /// <summary>
    /// Goes through the setter, so events fire and revalidation is flagged.
    /// </summary>
    public void ResetElementsPerLayerLimit()
    {
        ElementsPerLayerLimit = MaxLimit.NoLimit;
    }

    [Description("Serializes the object using the given archive.")]
    public override void Serialize(StructuredSerializationArchive archive)
    {
        base.Serialize(archive);

        // Write order is version, limit, layer count, each layer, then the crossing flag;
        // Deserialize reads them in the same order.
        archive.WriteVersion(1, 0, 0, 1);

        DomSerializationHelper.WriteMaxLimit(archive, elementsPerLayerLimit);
        int layerCount = layers.Count;
        archive.Write(layerCount);
        for (int layerIndex = 0; layerIndex < layerCount; layerIndex++)
            archive.WriteObject(layers[layerIndex]);

        archive.Write(optimizeConnectorCrossings);
    }

    protected void UnhookLayersEvents()
    {
        if (layers != null)
        {
            // Removing a newly built delegate works because delegates with the same target and
            // method compare equal.
            layers.CollectionChanging -= new CollectionChangeEventHandler(OnLayersCollectionChanging);
            layers.CollectionChanged -= new CollectionChangeEventHandler(OnLayersCollectionChanged);
        }
    }

    protected void UnhookPageEvents()
    {
        if (Page != null && Page.Layers != null)
            Page.Layers.CollectionChanged -= new CollectionChangeEventHandler(OnPageLayersCollectionChanged);
    }

    #endregion Members and property accessors handling the behaviors...

    #region Members and property accessors handling description...
    #region Abstract properties...

		/// <summary>
		/// Description of this layout engine.
		/// </summary>
        [Browsable(false)]
		public override string Description
		{
			get { return "Hierarchical layout engine"; }
		}

		/// <summary>
		/// Name of this layout engine.
		/// </summary>
        [Browsable(false)]
		public override string Name
		{
			get { return "Hierarchical"; }
		}

        #endregion Abstract properties...
        #endregion Members and property accessors handling description...
    #region Members and property accessors for exposed properties...

    /// <summary>
    /// Number of elements per layer.
    /// </summary>
    [Category("Behavior")]
    [Recordable(true)]
    [Description("The maximum number of elements that will be placed on single layer during the layout. This number affects the width and height of the area that bounds the elements after the layout. Use NoLimit value to let the engine choose the appropriate number of elements per layer that allow for compact drawing of the laid out elements.")]
    public MaxLimit ElementsPerLayerLimit
	{
        get { return elementsPerLayerLimit; }
        set
        {
            if (elementsPerLayerLimit != value)
            {
                // NoLimit passes. A finite value of 0 or -2 throws ArgumentException, while 3 is
                // stored and flags revalidation.
                if (!value.IsInfinite && value.Value <= 0)
                    throw new ArgumentException("Iterations limit cannot be set to zero or negative value.", "value");

                RaisePropertyChangingEvent("ElementsPerLayerLimit");
                elementsPerLayerLimit = value;
                NeedToValidateConnections = true;
                RaisePropertyChangedEvent("ElementsPerLayerLimit");
            }
        }
	}

    [Description("The collection of layers which determines the hierarchal layering of the diagramming elements.")]
    [Editor(typeof (HierarchyLayersCollectionEditor), typeof (UITypeEditor))]
    [Hookable(true)]
    public SimpleLayerCollection Layers
    {
        // Read-only reference; callers change the layers through the collection itself, which runs
        // the hooked handlers.
        get { return layers; }
    }

    [Description("Determines whether to run the optimization that tries to rearrange elements in a layer to reduce the number of connector crossings between elements on two adjacent layers.")]
    [Category("Behavior")]
    [Recordable(true)]
    [DefaultValue(true)]
    public bool OptimizeConnectorCrossings
    {
        get { return optimizeConnectorCrossings; }
        set
        {
            // Changing the flag also flags revalidation, since OptimizeGraphLayering reads it on
            // the next layout.
            if (optimizeConnectorCrossings != value)
            {
                RaisePropertyChangingEvent("OptimizeConnectorCrossings");
                optimizeConnectorCrossings = value;
                NeedToValidateConnections = true;
                RaisePropertyChangedEvent("OptimizeConnectorCrossings");
            }
        }
    }

    #endregion Members and property accessors for exposed properties...
	}
}
