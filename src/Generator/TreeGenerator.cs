using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Drawing.Design;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Library;

namespace IxdaLio.DrariRix.Generator
{
	/// <summary>
	/// TreeGenerator is object that can transform the data found in the hierarchical 
	/// data source into series of diagramming elements.
	/// </summary>
	[Description("Generator for building tree-like diagrams based on hierarchical data.")]
	public class TreeGenerator : DiagramGeneratorBase
	{
		#region Fields
		/// <summary>
		/// Empty type names leave the type choice to ResolveElementTypeName; the fallback shapes
		/// are in GenerateNodeElement and GenerateEdgeElement.
		/// </summary>
		string edgeElementType = string.Empty;
		/// <summary>
		/// Maps each generated connector element to its TreeEdge, for GetEdgeFromGeneratedElement.
		/// ResetDataBind clears it.
		/// </summary>
		Hashtable generatedEdgeElements = new Hashtable();
		/// <summary>
		/// Maps each generated node element to its TreeNode, for GetNodeFromGeneratedElement.
		/// ResetDataBind clears it.
		/// </summary>
		Hashtable generatedNodeElements = new Hashtable();
		string memberID = string.Empty;
		string memberParentID = string.Empty;
		string nodeElementType = string.Empty;
		string textFormat = string.Empty;
		#endregion

		#region Constructor
		/// <summary>
		/// Default constructor
		/// </summary>
		public TreeGenerator()
		{
		}
		#endregion

		#region Events
		/// <summary>
		/// The Continue event, raised before commencing the generation of 
		/// diagramming elements for a subtree.
		/// </summary>
		[Description("The Continue event, raised before commencing the generation of diagramming elements for a subtree.")]
		public event TreeGeneratorContinueEventHandler Continue;
		/// <summary>
		/// The EdgeCreated event, raised after a diagramming element is created to 
		/// represent a tree edge on a diagram.
		/// </summary>
		[Description("The EdgeCreating event, raised after a diagramming element is created to represent a tree edge on a diagram.")]
		public event TreeEdgeEventHandler EdgeCreated;
		/// <summary>
		/// The EdgeCreating event, raised before a diagramming element is created to 
		/// represent a tree edge on a diagram.
		/// </summary>
		[Description("The EdgeCreating event, raised before a diagramming element is created to represent a tree edge on a diagram.")]
		public event TreeEdgeEventHandler EdgeCreating;
		/// <summary>
		/// The NodeCreated event, raised after a diagramming element is created to 
		/// represent a tree node on a diagram.
		/// </summary>
		[Description("The NodeCreating event, raised after a diagramming element is created to represent a tree node on a diagram.")]
		public event TreeNodeEventHandler NodeCreated;
		/// <summary>
		/// The NodeCreating event, raised before a diagramming element is created to 
		/// represent a tree node on a diagram.
		/// </summary>
		[Description("The NodeCreating event, raised before a diagramming element is created to represent a tree node on a diagram.")]
		public event TreeNodeEventHandler NodeCreating;

		/// <summary>
		/// Raises the Continue event
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected virtual void OnContinue(TreeGeneratorContinueEventArgs e)
		{
			if(Continue != null)
				Continue(this, e);
		}
		/// <summary>
		/// Raises the EdgeCreated event
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected virtual void OnEdgeCreatedEvent(TreeEdgeEventArgs e)
		{
			if(EdgeCreated != null)
				EdgeCreated(this, e);
		}
		/// <summary>
		/// Raises the EdgeCreating event
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected virtual void OnEdgeCreatingEvent(TreeEdgeEventArgs e)
		{
			if(EdgeCreating != null)
				EdgeCreating(this, e);
		}
		/// <summary>
		/// Raises the NodeCreated event
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected virtual void OnNodeCreatedEvent(TreeNodeEventArgs e)
		{
			if(NodeCreated != null)
				NodeCreated(this, e);
		}
		/// <summary>
		/// Raises the NodeCreating event
		/// </summary>
		/// <param name="e">Event arguments</param>
		protected virtual void OnNodeCreatingEvent(TreeNodeEventArgs e)
		{
			if(NodeCreating != null)
				NodeCreating(this, e);
		}
		/// <summary>
		/// Raises the Continue event for the given node
		/// </summary>
		/// <param name="root">Node whose subtree is about to be generated</param>
		/// <param name="defaultContinueMode">Default Continue mode</param>
		/// <returns><b>true</b> if generation should continue, otherwise <b>false</b></returns>
		protected bool RaiseContinueEvent(TreeNode root, bool defaultContinueMode)
		{
			// Handlers start from the default value and may overwrite Continue; the value left
			// after all handlers have run decides.
			TreeGeneratorContinueEventArgs e = new TreeGeneratorContinueEventArgs(root, defaultContinueMode);
			OnContinue(e);
			return e.Continue;
		}
		/// <summary>
		/// Raises the EdgeCreated event for the given edge
		/// </summary>
		/// <param name="edge">Edge</param>
		protected void RaiseEdgeCreatedEvent(TreeEdge edge)
		{
			TreeEdgeEventArgs e = new TreeEdgeEventArgs(edge);
			OnEdgeCreatedEvent(e);
		}
		/// <summary>
		/// Raises the EdgeCreating event for the given edge
		/// </summary>
		/// <param name="edge">Edge</param>
		protected void RaiseEdgeCreatingEvent(TreeEdge edge)
		{
			TreeEdgeEventArgs e = new TreeEdgeEventArgs(edge);
			OnEdgeCreatingEvent(e);
		}
		/// <summary>
		/// Raises the NodeCreated event for the given node
		/// </summary>
		/// <param name="node">Node</param>
		protected void RaiseNodeCreatedEvent(TreeNode node)
		{
			TreeNodeEventArgs e = new TreeNodeEventArgs(node);
			OnNodeCreatedEvent(e);
		}
		/// <summary>
		/// Raises the NodeCreating event for the given node
		/// </summary>
		/// <param name="node">Node</param>
		protected void RaiseNodeCreatingEvent(TreeNode node)
		{
			TreeNodeEventArgs e = new TreeNodeEventArgs(node);
			OnNodeCreatingEvent(e);
		}
		#endregion

		#region Data Binding Members/Methods
		TreeCollection dataBoundTrees;
		object dataSource;
		
		/// <summary>
		/// Bind to the data source
		/// </summary>
		/// <returns><b>true</b> if a databind occurs; otherwise <b>false</b>.</returns>
		public override bool DataBind()
		{
			// Known wrappers are unwrapped step by step. An adapter becomes its select command, a
			// DataSet or DataViewManager becomes a view of its first table, and a DataTable
			// becomes a new DataView.
			object adaptedDataSource = DataSource;
			if(adaptedDataSource == null)
			{
				ResetDataBind();
				return false;
			}

			// Apply some intelligence to guess actual data source for known common cases:
			bool nowDataBound = false;
			// This check runs before the others so the adapter's SelectCommand falls into the
			// IDbCommand branch below.
			if(adaptedDataSource is IDbDataAdapter)
				adaptedDataSource = (adaptedDataSource as IDbDataAdapter).SelectCommand;

			// A DataSet with no tables is not unwrapped and falls through to the IEnumerable cast
			// at the end.
			if(adaptedDataSource is DataSet && (adaptedDataSource as DataSet).Tables.Count > 0)
				adaptedDataSource = (adaptedDataSource as DataSet).DefaultViewManager.CreateDataView((adaptedDataSource as DataSet).Tables[0]);
			else if(adaptedDataSource is DataViewManager && (adaptedDataSource as DataViewManager).DataSet.Tables.Count > 0)
				adaptedDataSource = (adaptedDataSource as DataViewManager).CreateDataView((adaptedDataSource as DataViewManager).DataSet.Tables[0]);
			else if(adaptedDataSource is DataTable)
				adaptedDataSource = new DataView((DataTable)adaptedDataSource);
			else if(adaptedDataSource is IDbCommand)
			{
				IDbCommand cmd = adaptedDataSource as IDbCommand;
				// A command without a connection cannot run, so binding is refused without
				// touching the current bound state.
				if(cmd.Connection == null)
					return false;

				// The connection is opened here and closed below after the reader is read, so the
				// binding code sees live rows only during this call.
				cmd.Connection.Open();
				IDataReader dataReader = null;
				// Only OleDb and Sql commands produce a reader; any other IDbCommand leaves
				// dataReader null, and the result is false.
				if(cmd is OleDbCommand)
					dataReader = (cmd as OleDbCommand).ExecuteReader();
				else if(cmd is SqlCommand)
					dataReader = (cmd as SqlCommand).ExecuteReader();
				if(dataReader != null)
				{
					// The reader is read once, forward only, inside this call; the trees keep the
					// row objects it yields.
					nowDataBound = DataBind(dataReader as IEnumerable);
					if(nowDataBound)
						BoundToDataSource = true;
				}

				if(dataReader != null)
					dataReader.Close();

				cmd.Connection.Close();

				return nowDataBound;
			}

			// Attempt to bind to the resulting data source:
			nowDataBound = DataBind(adaptedDataSource as IEnumerable);
			// BoundToDataSource is set only on success, so Generate and SortTreeNodes retry
			// DataBind after a failure.
			if(nowDataBound)
				BoundToDataSource = true;

			return nowDataBound;
		}
		/// <summary>
		/// Bind to the data source
		/// </summary>
		/// <param name="dataSource">The data source</param>
		/// <returns><b>true</b> if a databind occurs; otherwise <b>false</b>.</returns>
		protected virtual bool DataBind(IEnumerable dataSource)
		{
			//Clean up previously existing data bind hierarcy:
			ResetDataBind();

			if(dataSource == null)
				return false;

			// Local copies let guessed column names apply to this bind only; the MemberID and
			// MemberParentID properties stay unchanged.
			string localMemberID = MemberID;
			string localMemberParentID = MemberParentID;

			// Guess id and parent id names if not specified:
			if(localMemberID == null || localMemberID.Length == 0 || localMemberParentID == null || localMemberParentID.Length == 0)
			{
				// Guessing needs column metadata; when no suitable candidate is found, binding
				// fails.
				ArrayList dataSourceMembers = DiagramGeneratorBase.GetDataSourceMembers(dataSource);
				DataColumn memberIDProxy = null;
				if(localMemberID == null || localMemberID.Length == 0)
				{
					memberIDProxy = GuessMemberID(dataSourceMembers);
					if(memberIDProxy != null)
						localMemberID = memberIDProxy.ColumnName;

					// Binding fails when the ID member is neither set nor guessable.
					if(localMemberID == null || localMemberID.Length == 0)
						return false; // cannot guess member name and it is undefined
				}

				if(localMemberParentID == null || localMemberParentID.Length == 0)
				{
					// When MemberID was set explicitly, its column is looked up so it can be
					// excluded from the parent-ID guess.
					if(memberIDProxy == null)
						memberIDProxy = DiagramGeneratorBase.FindMember(dataSourceMembers, localMemberID, false, null);

					// Removing the ID column keeps the parent-ID guess from choosing the same
					// column as the ID.
					if(memberIDProxy != null)
						dataSourceMembers.Remove(memberIDProxy);

					DataColumn memberParentIDProxy = GuessMemberParentID(dataSourceMembers, memberIDProxy);
					if(memberParentIDProxy != null)
						localMemberParentID = memberParentIDProxy.ColumnName;

					if(localMemberParentID == null || localMemberParentID.Length == 0)
						return false; // cannot guess member name and it is undefined
				}
			}
						
			// entries maps id to record. children maps a parent id to the list of child ids, in
			// data source order.
			Hashtable entries = new Hashtable();
			Hashtable children = new Hashtable();
			IEnumerator dataSourceEnumerator = dataSource.GetEnumerator();
			// A DbEnumerator does not support Reset, so it is used from its current position;
			// other enumerators are rewound first.
			if(dataSourceEnumerator.GetType() != typeof(System.Data.Common.DbEnumerator))
				dataSourceEnumerator.Reset();

			while(dataSourceEnumerator.MoveNext())
			{
				object entry = dataSourceEnumerator.Current;
				// Null records are skipped, not treated as failures.
				if(entry == null)
					continue;

				// Iterating through data source and building a Hashtable, where id is the hash key:
				// If id is not unique - the data bind operation fails.
				object id = GetDataSourceMemberValue(entry, localMemberID);
				// A record without an ID cannot become a node, so the whole bind fails rather than
				// dropping that record.
				if(id == null)
					return false;

				// Duplicate IDs fail the bind, because entries and the tree lookup both key nodes
				// by ID.
				if(entries.Contains(id))
					return false; // TreeNode IDs must be unique across the given Tree

				object parentId = GetDataSourceMemberValue(entry, localMemberParentID);
				// A null parent is keyed as DBNull.Value, which is never a record, so the record is a root.
				if(parentId == null)
					parentId = DBNull.Value;
				// Parent IDs are recorded before every record has been seen, so a parent may
				// appear after its children in the data.
				entries[id] = entry;
				ArrayList childrenIds = children[parentId] as ArrayList;
				if(childrenIds == null)
				{
					childrenIds = new ArrayList();
					children[parentId] = childrenIds;
				}
				childrenIds.Add(id);
			}

			// Determining root entries in the given data source:
			Hashtable rootIds = new Hashtable();
			// An entry is deemed a root if its parent is not found in the given data source
			foreach(DictionaryEntry linkEntry in children)
				if(!entries.Contains(linkEntry.Key))
					foreach(object linkId in children[linkEntry.Key] as ArrayList)
						rootIds[linkId] = true;

			// Building list of data bound trees:
			dataBoundTrees = new TreeCollection();
			// Root detection example: for records (1, parent 0), (2, parent 1), (3, parent 1), the
			// id 0 is not a record, so 1 becomes the root and 2 and 3 hang under it. Records whose
			// parent chain never reaches a missing parent, such as a loop, are never roots and end
			// up in no tree.
			foreach(object rootId in rootIds.Keys)
			{
				// Hashtable key order is not data source order, so the order of the trees in
				// DataBoundTrees is not defined by the input.
				TreeNode rootNode = GenerateTreeNode(rootId, entries, children);
				if(rootNode == null)
				{
					// A failure discards trees already built, so a caller sees either every tree
					// or none.
					dataBoundTrees = null;
					return false;
				}
				Tree tree = new Tree(rootNode);
				dataBoundTrees.Add(tree);
			}

			return true;
		}
		/// <summary>
		/// Builds a TreeNode, including all of its descendants, for the data source entry with the given id
		/// </summary>
		/// <param name="id">ID of the data source entry</param>
		/// <param name="entries">Data source entries by their ID</param>
		/// <param name="children">Lists of child IDs by their parent ID</param>
		/// <returns>Generated node, or <b>null</b> if the entry or any of its descendants could not be found</returns>
		protected virtual TreeNode GenerateTreeNode(object id, Hashtable entries, Hashtable children)
		{
			// A child id that has no record yields null, which fails every ancestor up to the
			// root.
			object entry = entries[id];
			if(entry == null)
				return null;

			TreeNode node = new TreeNode(id);
			node.Data = entry;
			node.ElementType = NodeElementType;
			// Text is computed once at bind time. TextFormat therefore calls ResetDataBind when it
			// changes, so the new format takes effect.
			string nodeText = GetFormattedText(entry, TextFormat);
			node.Text = nodeText;
			ArrayList childrenIds = children[id] as ArrayList;
			if(childrenIds != null)
			{
				foreach(object childId in childrenIds)
				{
					TreeNode childNode = GenerateTreeNode(childId, entries, children);
					if(childNode == null)
						return null;

					// Setting Parent adds the child to this node's Children; there is no separate
					// add call.
					childNode.Parent = node;
				}
			}

			return node;
		}
		/// <summary>
		/// The collection of the top-level tree objects generated as the result of the data source binding.
		/// </summary>
		[Browsable(false), Category("Data"), Description("Collection of Tree objects that were generated from the data source.")]
		public TreeCollection DataBoundTrees
		{
			get { return dataBoundTrees; }
		}
		/// <summary>
		/// The data source used to populate tree or collection of trees. MemberID and
		/// MemberParentID properties must be also set.
		/// </summary>
		[AttributeProvider(typeof(IListSource))]
		[Category("Data"), Bindable(true), DefaultValue(null), Description("The data source used to populate tree or collection of trees. MemberID and MemberParentID properties must be also set.")]
		public virtual object DataSource
		{
			get { return dataSource; }
			set
			{
				if(dataSource != value)
				{
					// Strings are accepted without validation even though IsValidDataSource is not
					// asked about them.
					if( value != null && 
						!(value is string) && 
						IsValidDataSource(value) == false)
						throw new ArgumentException("Given object does not represent a valid data source", "value");

					RaisePropertyChangingEvent("DataSource");
					dataSource = value;
					// In the designer, old member names likely do not fit a new source, so they
					// are cleared so the guess can run again.
					if(DesignMode)
					{
						MemberID = String.Empty;
						MemberParentID = String.Empty;
					}
					// Any change of source discards the trees bound from the old one.
					ResetDataBind();
					RaisePropertyChangedEvent("DataSource");
				}
			}
		}
		/// <summary>
		/// The name of data source member which is used to uniquely identify 
		/// each record in the data source. Must be set in order to bind to the data 
		/// source
		/// </summary>
		[TypeConverter(typeof(TreeGeneratorDataSourceMemberConverter)), Category("Data"), Description("The name of data source member which is used to uniquely identify each record in the data source. Must be set in order to bind to the data source"), DefaultValue("")]
		public string MemberID
		{
			get { return memberID; }
			set
			{
				if(memberID != value)
				{
					RaisePropertyChangingEvent("MemberID");
					memberID = value;
					// A new member name changes which column keys the nodes, so the existing trees
					// are discarded.
					ResetDataBind();
					RaisePropertyChangedEvent("MemberID");
				}
			}
		}
		/// <summary>
		/// The name of data source member which is used to establish parent - child 
		/// relationship between each records in the data source. Must be set in 
		/// order to bind to the data source.
		/// </summary>
		[TypeConverter(typeof(TreeGeneratorDataSourceMemberConverter)), Category("Data"), Description("The name of data source member which is used to establish parent - child relationship between each records in the data source. Must be set in order to bind to the data source."), DefaultValue("")]
		public string MemberParentID
		{
			get { return memberParentID; }
			set
			{
				if(memberParentID != value)
				{
					RaisePropertyChangingEvent("MemberParentID");
					memberParentID = value;
					ResetDataBind();
					RaisePropertyChangedEvent("MemberParentID");
				}
			}
		}
		/// <summary>
		/// Resets the state of this object to a state before data binding
		/// </summary>
		public override void ResetDataBind()
		{
			// Trees are disposed before the list is dropped, so node property bags are released.
			base.ResetDataBind();
			
			if(dataBoundTrees != null)
			{
				foreach(Tree tree in dataBoundTrees)
					tree.Dispose();

				dataBoundTrees.Clear();
				dataBoundTrees = null;
			}
			// The element maps are cleared as well, so lookups never return nodes from a discarded
			// bind.
			generatedEdgeElements.Clear();
			generatedNodeElements.Clear();
		}
		#endregion

		#region Generation members
		/// <summary>
		/// Analyzes the given data source to determine if it 
		/// appropriate for this generator
		/// </summary>
		/// <param name="dataSource">Data source to analyze</param>
		/// <returns><b>true</b> if the given data source saisfies the requirements, otherwise <b>false</b></returns>
		public virtual bool IsValidDataSource(object dataSource)
		{
			if(dataSource == null)
				return false;

			// IDataSource is matched by interface name only, so any interface with that simple
			// name qualifies.
			if( !(dataSource is IEnumerable) && 
				!(dataSource is DataSet) &&
				!(dataSource is DataView) &&
				!(dataSource is DataViewManager) &&
				!(dataSource is DataTable) &&
				!(dataSource is OleDbCommand) &&
				!(dataSource is SqlCommand) &&
				!(dataSource is OleDbDataAdapter) &&
				!(dataSource is SqlDataAdapter) && 
				dataSource.GetType().GetInterface("IDataSource") == null)
				return false;

			return true;
		}
		/// <summary>
		/// Generates diagramming elements for all data-bound hierarchies
		/// </summary>
		/// <param name="container">Container to add generated elements to</param>
		/// <returns><b>true</b> if generation completes successfully, otherwise <b>false</b></returns>
		public override bool Generate(IElementContainer container)
		{
			// Binds lazily: a failed or impossible bind makes Generate return false without adding
			// anything.
			if(!BoundToDataSource)
				if(!DataBind())
					return false;

			if(DataBoundTrees == null)
				return false;

			foreach(Tree tree in DataBoundTrees)
			{
				// The z-order cursor restarts for each tree, so every tree places its node
				// elements from index 0 upward.
				edgeElementHighestZOrder = 0;
				TreeNode root = tree.Root;
				// The raised counter tells GenerateSubtree it was called from here, so it keeps
				// the cursor instead of resetting it.
				generateSubtreeCalledInternally++;
				GenerateSubtree(root, container);
				generateSubtreeCalledInternally--;
				edgeElementHighestZOrder = 0;
			}

			return true;
		}
		/// <summary>
		/// Performs layout of the generated elements, passing copies of the data-bound trees to tree layout engines
		/// </summary>
		/// <param name="layoutEngine">Layout engine to use</param>
		protected override void Layout(ILayoutEngine layoutEngine)
		{
			// Tree layout engines get clones, so layout can rearrange its copies without changing
			// DataBoundTrees or the element maps.
			TreeLayoutEngineBase treeLayoutEngine = layoutEngine as TreeLayoutEngineBase;
			if(treeLayoutEngine != null)
			{
				TreeCollection trees = new TreeCollection();
				foreach(Tree tree in DataBoundTrees)
					trees.Add(tree.Clone() as Tree);

				treeLayoutEngine.SetInternalData(trees);
			}

			base.Layout(layoutEngine);
		}
		/// <summary>
		/// Generates element for a TreeEdge
		/// </summary>
		/// <param name="edge">TreeEdge to generate</param>
		/// <param name="container">The IElementContainer associated with the edge</param>
		/// <returns>Generated element</returns>
		protected virtual Element GenerateEdgeElement(TreeEdge edge, IElementContainer container)
		{
			object entityType = ResolveElementTypeName(edge.ElementType, container);
			Element element = null;
			// A template pastes its elements into the container, and the first pasted element is
			// used; that element is already a member of the container.
			if(entityType is IxdaLio.DrariRix.Library.Template)
			{
				if(container is Page)
					element = (entityType as Template).PasteToPage(container as Page)[0] as Element;
				else
					element = (entityType as Template).PasteToContainer(container as ElementContainer)[0] as Element;					
			}
			else
				element = entityType as Element;

			// A non-connector result is detached from the container and replaced by a
			// RoutingConnector, so an edge is always drawn by an IConnector.
			if(element == null || !(element is IConnector))
			{
				if(element != null)
					element.Container = null;

				element = new RoutingConnector();
			}

			element.Text = edge.Text;
			element.Container = container;
			// The connector goes at the cursor index, which sits above every node element placed
			// so far.
			container.Elements.Move(element, edgeElementHighestZOrder);					

			return element;
		}
		/// <summary>
		/// Generates element for a TreeNode
		/// </summary>
		/// <param name="node">TreeNode to generate</param>
		/// <param name="container">The IElementContainer associated with the node</param>
		/// <returns>Generated element</returns>
		protected virtual Element GenerateNodeElement(TreeNode node, IElementContainer container)
		{
			object entityType = ResolveElementTypeName(node.ElementType, container);
			Element element = null;
			if(entityType is IxdaLio.DrariRix.Library.Template)
			{
				if(container is Page)
					element = (entityType as Template).PasteToPage(container as Page)[0] as Element;
				else
					element = (entityType as Template).PasteToContainer(container as ElementContainer)[0] as Element;					
			}
			else
				element = entityType as Element;

			// With no resolvable type, a rectangle is used.
			if(element == null)
				element = new ElementRectangle();

			// An empty size is replaced with the element's default, so layout never works with
			// zero-size nodes.
			if(element.Size.IsEmpty)
				element.Size = element.GetDefaultElementSizeToInitializeCoordinates();

			// Four connection points, one per side, are added only when the element has none, so
			// template-defined points are kept.
			if(element.ConnectionPoints.Count == 0)
			{
				element.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.InputOutput, ElementPointPositionType.TopCenter, "Top"));
				element.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.InputOutput, ElementPointPositionType.MiddleRight, "Right"));
				element.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.InputOutput, ElementPointPositionType.BottomCenter, "Bottom"));
				element.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.InputOutput, ElementPointPositionType.MiddleLeft, "Left"));
			}

			element.Text = node.Text;
			element.Container = container;
			// IndexOf after joining the container gives the element's current z position before
			// any move.
			int elementZOrder = container.Elements.IndexOf(element);
			// Move element to the next available ZOrder that is lower than that of the edge element
			// This will cause element to be visible below the edge elements, so that they could connect.
			if(edgeElementHighestZOrder < elementZOrder)
				container.Elements.Move(element, edgeElementHighestZOrder);					

			// Each node advances the cursor by one. Example: after three nodes the cursor is 3, so
			// the next edge goes to index 3, above them.
			edgeElementHighestZOrder++;

			return element;
		}
		/// <summary>
		/// Next z-order index for generated elements: nodes are kept below it and edges are
		/// inserted at it.
		/// </summary>
		int edgeElementHighestZOrder;
		/// <summary>
		/// Depth of calls made by this class; zero means a caller outside the class invoked
		/// GenerateSubtree directly.
		/// </summary>
		int generateSubtreeCalledInternally;
		/// <summary>
		/// Generates the elements for each entry in data source, connects them according to the links 
		/// established between each record. Top-level elements are placed to the top of the layout canvas.
		/// </summary>
		/// <param name="root">Root TreeNode</param>
		/// <param name="container">Container to which generated diagramming elements will be assigned</param>
		/// <returns><b>true</b> if the generation succeeds and all the elements are generated, otherwise <b>false</b></returns>
		public virtual bool GenerateSubtree(TreeNode root, IElementContainer container)
		{
			// Only an outside call resets the cursor; recursive calls and calls from Generate keep
			// the ordering built so far.
			if(generateSubtreeCalledInternally == 0)
				edgeElementHighestZOrder = 0;

			// Nodes that already have an element are not generated again, so a repeated call only
			// fills in missing parts.
			if(root.Element == null)
			{
				RaiseNodeCreatingEvent(root);

				Element nodeElement = GenerateNodeElement(root, container);
				if(nodeElement == null)
					return false;

				root.Element = nodeElement;
				
				RaiseNodeCreatedEvent(root);

				// The element is registered after NodeCreated, so a handler that replaces
				// root.Element has its replacement mapped.
				generatedNodeElements[root.Element] = root; // Storing association between a generated Diagram element and a node

				int elementZOrder = container.Elements.IndexOf(root.Element);
				// Keeps the cursor above this node even when a template or handler placed it
				// higher than expected.
				if(edgeElementHighestZOrder <= elementZOrder)
					edgeElementHighestZOrder = elementZOrder + 1;	
			}

			// If the node has children - 
			if(root.Children.Count > 0)
			{
				// Returning true here is a success: the node keeps its element, but its children
				// and edges are skipped.
				if(!RaiseContinueEvent(root, true))
					return true;

				foreach(TreeNode child in root.Children)
				{
					// Recursively generate children tree node elements:
					generateSubtreeCalledInternally++;
					// A child is generated before its edge, so both end elements exist when the
					// connector is attached.
					bool generateSubtreeResult = GenerateSubtree(child, container);
					generateSubtreeCalledInternally--;
					if(!generateSubtreeResult)
						return false;

					// Set graph node edge child-parent element type
					TreeEdge edge = root.Tree.GetEdge(root, child);
					// The edge type is reassigned on every generation, overriding any type set on
					// the edge earlier.
					edge.ElementType = EdgeElementType;

					RaiseEdgeCreatingEvent(edge);

					// Generate graph node edge elements:
					Element edgeElement = GenerateEdgeElement(edge, container);
					edge.Element = edgeElement;

					// Connectors are attached here unless a tree layout engine is used
					if (edgeElement is IConnector && (LayoutEngine is TreeLayoutEngineBase) == false)
						ElementFunctionality.ConnectElements(edgeElement as IConnector, root.Element, child.Element);

					RaiseEdgeCreatedEvent(edge);

					generatedEdgeElements[edge.Element] = edge; // Storing association between a generated Diagram element and an edge
				}
			}

			return true;
		}
		/// <summary>
		/// Determines whether the specified data source contains any members
		/// that seem to be a suitable candidates to be used as MemberID
		/// </summary>
		/// <param name="dataSourceMembers">Collection of members</param>
		/// <returns>A suitable MemberID candidate</returns>
		protected virtual DataColumn GuessMemberID(ArrayList dataSourceMembers)
		{
			// Preference order: a column named ID in any case, then an auto-increment column, then
			// the first numeric column.
			foreach(DataColumn memberProxy in dataSourceMembers)
				if(String.Compare(memberProxy.ColumnName, "ID", true) == 0)
					return memberProxy;

			foreach(DataColumn memberProxy in dataSourceMembers)
			{
				if(memberProxy.AutoIncrement == true)
					return memberProxy;
			}

			// First number type member
			foreach(DataColumn memberProxy in dataSourceMembers)
			{
				Type memberType = memberProxy.DataType;
				// Only these numeric types count; decimal and unsigned types never qualify.
				if(memberType == typeof(double) || memberType == typeof(System.Int32) || memberType == typeof(System.Int64) || memberType == typeof(System.Int16) || memberType == typeof(Single))
					return memberProxy;
			}

			return null;
		}
		/// <summary>
		/// Determines whether the specified data source contains any members
		/// that seem to be a suitable candidates to be used as MemberParentID
		/// </summary>
		/// <param name="dataSourceMembers">Collection of members</param>
		/// <param name="memberID">Already selected member ID - preferred to be excluded from the candidate list</param>
		/// <returns>A suitable MemberParentID candidate</returns>
		protected virtual DataColumn GuessMemberParentID(ArrayList dataSourceMembers, DataColumn memberID)
		{
			foreach(DataColumn memberProxy in dataSourceMembers)
			{
				// A name beginning with "parent" in any case wins, for example ParentID or
				// parent_key.
				if(memberProxy.ColumnName.ToUpper().StartsWith("Parent".ToUpper()) == true)
					return memberProxy;
			}
			
			// Attempt matching to memberID data type, to avoid conversion exceptions:
			if(memberID != null)
				foreach(DataColumn memberProxy in dataSourceMembers)
					if (memberProxy.DataType == memberID.DataType)
						return memberProxy;

			// First number type member
			foreach(DataColumn memberProxy in dataSourceMembers)
			{
				Type memberType = memberProxy.DataType;
				if(memberType == typeof(double) || memberType == typeof(System.Int32) || memberType == typeof(System.Int64) || memberType == typeof(System.Int16) || memberType == typeof(Single))
					return memberProxy;
			}

			return null;
		}
		/// <summary>
		/// Gets a data-bound TreeNode by the specified id
		/// </summary>
		/// <param name="id">Data-bound node ID</param>
		/// <returns>Node by the given ID</returns>
		public TreeNode GetNodeFromId(object id)
		{
			if(dataBoundTrees != null)
				foreach(Tree tree in dataBoundTrees)
				{
					// Searches the trees in order and returns the first match.
					TreeNode node = tree[id];
					if(node != null)
						return node;
				}

			return null;
		}
		/// <summary>
		/// Gets a TreeEdge corresponding to the given generated Element object
		/// </summary>
		/// <param name="element">Generated element</param>
		/// <returns>TreeEdge object of the given generated Element object</returns>
		public TreeEdge GetEdgeFromGeneratedElement(Element element)
		{
			return generatedEdgeElements[element] as TreeEdge;
		}
		/// <summary>
		/// Gets a TreeNode correspoding to the given generated Element object
		/// </summary>
		/// <param name="element">Generated element</param>
		/// <returns>TreeNode object of the given generated Element object</returns>
		public TreeNode GetNodeFromGeneratedElement(Element element)
		{
			return generatedNodeElements[element] as TreeNode;
		}
		/// <summary>
		/// The type of element that will be instantiated to represent a tree node on a
		/// diagram. It can be either a Type or Template name.
		/// </summary>
		[Category("Generation"), Description("The type of element that will be instantiated to represent a tree node on a diagram. It can be either a Type or Template name.")]
		public string NodeElementType
		{
			get { return nodeElementType; }
			set { nodeElementType = value; }
		}
		/// <summary>
		/// The type of element that will be instantiated to represent a tree edge on a
		/// diagram. It can be either a Type or Template name.
		/// </summary>
		[Category("Generation"), Description("The type of element that will be instantiated to represent a tree edge on a diagram. It can be either a Type or Template name.")]
		public string EdgeElementType
		{
			get { return edgeElementType; }
			set { edgeElementType = value; }
		}
		/// <summary>
		/// The format string which determines the text that will be set for 
		/// diagramming elements generated for each entry in the data source. Format string
		/// can feature member names that must be wrapped with '{}' symbols.
		/// </summary>
		[Category("Generation"), Description("The format string which determines the text that will be set for diagramming elements generated for each entry in the data source. Format string can feature member names that must be wrapped with '{}' symbols."), DefaultValue(""), Editor(typeof(MultilineTextEditor), typeof(UITypeEditor))]
		public string TextFormat
		{
			get { return textFormat; }
			set
			{
				if(textFormat != value)
				{
					RaisePropertyChangingEvent("TextFormat");
					textFormat = value;
					ResetDataBind();
					RaisePropertyChangedEvent("TextFormat");
				}
			}
		}
		/// <summary>
		/// Sorts an entire hierarchy
		/// </summary>
		/// <param name="comparer">IComparer object that determines behavior of comparison</param>
		public void SortTreeNodes(IComparer comparer)
		{
			// Sorting binds lazily; if binding fails, nothing is sorted.
			if(!BoundToDataSource)
				DataBind();
			if(DataBoundTrees != null)
				foreach(Tree tree in DataBoundTrees)
					SortTreeNodes(tree.Root, comparer, true);
		}
		/// <summary>
		/// Sorts an entire hierarchy based on the specified data source member
		/// </summary>
		/// <param name="dataMember">Data source member based on which sorting will occur</param>
		public void SortTreeNodes(string dataMember)
		{
			if(!BoundToDataSource)
				DataBind();
			if(DataBoundTrees != null)
				foreach(Tree tree in DataBoundTrees)
					SortTreeNodes(tree.Root, dataMember, true);
		}
		/// <summary>
		/// Sorts a hierarchy based on the specified parent node
		/// </summary>
		/// <param name="parentNode">Parent node based on whos children sorting will occur</param>
		/// <param name="comparer">IComparer object that determines behavior of comparison</param>
		/// <param name="recursive">Determines if sorting operation will apply recursively to all descendants</param>
		public void SortTreeNodes(TreeNode parentNode, IComparer comparer, bool recursive)
		{
			if(parentNode == null)
				throw new ArgumentNullException("parentNode");

			parentNode.SortChildren(comparer, recursive);
		}
		/// <summary>
		/// Sorts a hierarchy based on the specified parent node and data source member
		/// </summary>
		/// <param name="parentNode">Parent node based on whos children sorting will occur</param>
		/// <param name="dataMember">Data source member based on which sorting will occur</param>
		/// <param name="recursive">Determines if sorting operation will apply recursively to all descendants</param>
		public void SortTreeNodes(TreeNode parentNode, string dataMember, bool recursive)
		{
			// The comparer reads the member from each node's data record, so nodes built outside a
			// bind may not have comparable data.
			SortTreeNodes(parentNode, new DataBoundTreeNodeComparer(this, dataMember), recursive);
		}

		/// <summary>
		/// Data-bound TreeNode Comparer class.
		/// </summary>
		[Description("Data-bound TreeNode Comparer class.")]
		sealed class DataBoundTreeNodeComparer : IComparer
		{
			TreeGenerator generator;
			string dataMember = string.Empty;
			/// <summary>
			/// Constructor.
			/// </summary>
			[Description("Constructor.")]
			public DataBoundTreeNodeComparer(TreeGenerator generator, string dataMember)
			{
				if(generator == null)
					throw new ArgumentNullException("generator");

				if(dataMember == null)
					throw new ArgumentNullException("dataMember");

				if(dataMember.Length == 0)
					throw new ArgumentException("Field name cannot be an empty string", "dataMember");

				this.generator = generator;
				this.dataMember = dataMember;
			}
			/// <summary>
			/// Compares two object to determine sorting order.
			/// </summary>
			[Description("Compares two object to determine sorting order.")]
			public int Compare(object x, object y)
			{
				if(!(x is TreeNode))
					throw new ArgumentException("x must be TreeNode object");
				if(!(y is TreeNode))
					throw new ArgumentException("y must be TreeNode object");

				object value1 = generator.GetDataSourceMemberValue((x as TreeNode).Data, dataMember);
				object value2 = generator.GetDataSourceMemberValue((y as TreeNode).Data, dataMember);
				// Null values sort before all others; two nulls are equal.
				if(value1 == null && value2 == null)
					return 0;
				else if(value1 == null)
					return -1;
				else if(value2 == null)
					return 1;
				else
					return System.Collections.Comparer.Default.Compare(value1, value2);
			}
		}
		#endregion
	}
}
