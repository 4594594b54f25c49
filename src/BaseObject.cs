/*
 * Forms the base of every node in a diagram object tree. Each object reaches its parent through
 * the abstract Parent and lists its children by type, and on top of that it offers name lookup,
 * search, cloning, disposal, named timers and part-based serialization. Property, hierarchy and
 * extended-property notices travel upward two ways: the On... methods fire the object's own
 * handlers and then call the same method on the parent, while BubbleEvent hands a BubbledEventArgs
 * to each ancestor's OnBubbled. The event bag, cache, timer table and extended-property bag are
 * made on first use and dropped on disposal. CanRaiseEvents silences events while the object or
 * its root is deserializing, or when the root document has RaiseEvents off. The object-info part,
 * bit 1 of Parts, is written and read in a versioned layout that SerializeObjectInfo and
 * DeserializeObjectInfo must keep in step.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Timers;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using IxdaLio.DrariRix.Searching;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Design;
using IxdaLio.Serialization;
using IxdaLio.Utility;
using Timer = System.Timers.Timer;


namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Derived types supply Parent, child enumeration by type, Render and FunctionalSubUnitName;
	/// everything else here is built on those members.
	/// </summary>
	[DefaultEvent("PropertyChanged")]
	[DefaultProperty("Name")]
	[TypeConverter( typeof( BaseObjectConverter) )]	
	public abstract class BaseObject : ITraversableHierarchicalObject, IHierarchicalObject, ICloneable, IDisposable, IStructuredSerialization
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		protected BaseObject()
		{
			objectName = "";
			objectId = Guid.Empty;
			objectId = Guid.NewGuid();
			// A new object has all of its Parts marked as already deserialized, so Deserialize
			// will not read stored data over it.
			dirtyParts = Parts;
			deserializedParts = Parts;
			HookExtendedPropertiesEvents();
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		protected BaseObject( StructuredDeserializationArchive archive )
		{
			// Deserialization constructor: both part masks start at zero so Deserialize reads the
			// object-info part. Extended-property events are hooked by Deserialize once the bag
			// has been read.
			objectName = "";
			objectId = Guid.Empty;
			dirtyParts = 0;
			deserializedParts = 0;
		}
		/// <summary>
		/// Sets partOfDiagram before calling OnAddToDiagram, so overrides already see the object as
		/// attached to the document.
		/// </summary>
		internal void AddToDiagram( Document document )
		{
			partOfDiagram = true;
			OnAddToDiagram( document );
		}
		/// <summary>
		/// Walks up from this object: each ancestor of source gets OnBubbled with the original
		/// event name and args, and a true return stops the walk there. The source itself is
		/// skipped, and forwarding halts at any object whose CanRaiseEvents is false. Example: an
		/// element in a layer on a page raises PropertyChanged; the layer's OnBubbled runs, then
		/// the page's, then the document's, unless one returns true.
		/// </summary>
		protected void BubbleEvent( BaseObject source, string eventName, EventArgs e )
		{
			if ( source != this )
			{
				BubbledEventArgs bubbledEventArgs = new BubbledEventArgs( source, eventName, e );
				if ( OnBubbled( bubbledEventArgs ) )
					return;
			}
			if ( Parent != null && CanRaiseEvents() )
				Parent.BubbleEvent( source, eventName, e );
		}
		/// <summary>
		/// Events are suppressed when the object is disposed, when it or its root is deserializing,
		/// when no event bag exists (after disposal starts), and when the root is a Document with
		/// RaiseEvents off.
		/// </summary>
		protected virtual bool CanRaiseEvents()
		{
			if ( Disposed )
				return false;
			if ( Deserializing)
				return false;
			if ( Events == null )
				return false;
			BaseObject baseObject = Root;
			if ( baseObject.Deserializing )
				return false;
			if ( baseObject is Document && !((Document)baseObject).RaiseEvents )
				return false;
			return true;
		}
		protected internal void ClearCache()
		{
			if ( cache != null )
				cache.Clear();
		}
		[Category( "General" )]
		[Description("The Bubbled event will be raised when a diagram object, which is lower in the diagram object hierarchy than the given object, chooses to bubble any of its events.\nThe event handler receives an argument of type BubbledEventArgs containing data related to this event. The 'Source' property references the object that initiated the bubbling of the original event, which name is contained in 'EventName' property.\n'EventArgs' property specifies the event arguments for the original event.")]
		public event BubbledEventHandler Bubbled
		{
			add
			{
				Events.AddHandler( "Bubbled", value );
			}
			remove
			{
				Events.RemoveHandler( "Bubbled", value );
			}
		}
		/// <summary>
		/// The copy is made by InstantiateShallowCopy and filled by CloneInternals with the event
		/// bag and cache reset; the isCloned flag lets derived code tell a copy apart through
		/// IsCloned.
		/// </summary>
		public virtual object Clone()
		{
			BaseObject shallowCopy = InstantiateShallowCopy();
			CloneInternals( shallowCopy, true );
			shallowCopy.isCloned = true;
			return shallowCopy;
		}
		/// <summary>
		/// Moves this object's state onto shallowCopy. If the copy already has a parent
		/// (proxy-owned elements aside) and the name clashes with a sibling, ObjectNameGenerator
		/// makes a unique name. Pass resetNontransferableData false to leave the copy's event bag
		/// and cache as they are.
		/// </summary>
		protected virtual void CloneInternals( BaseObject shallowCopy, bool resetNontransferableData )
		{
			string objectName = this.objectName;
			if ( shallowCopy.Parent != null && !(shallowCopy is Element && (shallowCopy as Element).ProxyOwner != null ) )
				if ( !shallowCopy.Parent.IsUniqueChildObjectName( shallowCopy, objectName ) )
					objectName = ObjectNameGenerator.CreateUniqueObjectName( shallowCopy, shallowCopy.Parent, objectName );
			if ( shallowCopy.objectName != objectName )
			{
				// The rename raises ordinary Name change events, but action recording on the root
				// document is switched off around it and switched back on in the finally block, so
				// the rename is not recorded.
				bool recordingActions = false;
				if ( Root is Document )
				{
					(Root as Document).RecordingActions = false;
					recordingActions = true;
				}
				try
				{
					shallowCopy.RaisePropertyChangingEvent( "Name" );
					shallowCopy.objectName = objectName;
					shallowCopy.RaisePropertyChangedEvent( "Name" );
				}
				finally
				{
					if ( recordingActions )
						(Root as Document).RecordingActions = true;
				}
			}
			// The copy gets its own clone of the bag. Its old bag is unhooked and handed to
			// DisposableObjects, and the new bag is hooked, so changes to the copy raise the
			// copy's events and not the original's.
			if ( extendedProperties != null )
			{
				shallowCopy.UnhookExtendedPropertiesEvents();
				if ( shallowCopy.extendedProperties != null )
					DisposableObjects.AddDisposableObject( shallowCopy, shallowCopy.extendedProperties, false );
				shallowCopy.extendedProperties = (PropertyBag)extendedProperties.Clone();
				shallowCopy.extendedPropertiesNeedSerialization = extendedPropertiesNeedSerialization;
				shallowCopy.HookExtendedPropertiesEvents();
			}
			// Timers are recreated, not shared. The copy drops its own timers and gets a new timer
			// for each name, with the same interval, auto-reset and enabled state, all firing into
			// the copy's OnInternalTimerElapsed.
			if ( timers != null ) 
			{
				shallowCopy.RemoveAllTimers();
				foreach ( string timerName in timers.Keys )
				{
					Timer timer = GetTimer( timerName );
					shallowCopy.SetTimer( timerName, timer.Interval, timer.AutoReset, timer.Enabled );
				}
			}
			shallowCopy.isDeserialized = isDeserialized;
			// The copy starts without handlers or cache; Events and Cache recreate empty ones on
			// demand.
			if ( resetNontransferableData )
			{
				shallowCopy.events = null;
				shallowCopy.cache = null;
			}
		}
		/// <summary>
		/// Lets routing and layout engines add menu items. The walk starts at the only selected
		/// object when it is an element container, otherwise at the active page. It climbs through
		/// each ElementContainer's Container and adds nothing when the root is not a Document or no
		/// page is active.
		/// </summary>
		public virtual void CompleteContextMenu( IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu )
		{
			ContextMenuObjects = activeObjects;
			Document document = Root as Document;
			if ( document != null && document.ActivePage != null )
			{
				IElementContainer container = null;
				if ( activeObjects.Count == 1 && activeObjects[ 0 ] is IElementContainer ) 
					container = activeObjects[ 0 ] as IElementContainer;
				else
					container = document.ActivePage;
				while ( container != null )
				{
					if ( container.RoutingEngine != null )
						container.RoutingEngine.CompleteContextMenu( activeObjects, context, interactiveLogicalLocation, menu );
					if ( container.LayoutEngine != null )
						container.LayoutEngine.CompleteContextMenu( activeObjects, context, interactiveLogicalLocation, menu );
					// A container that is not an ElementContainer, such as a page, ends the walk
					// after its own engines have run.
					container = container is ElementContainer ? (container as ElementContainer).Container : null;
				}
			}
		}
		/// <summary>
		/// index runs from 0 to GetChildCount(type) - 1; Find, FindSingleObject, GetChild by name
		/// and IsUniqueChildObjectName all enumerate children this way.
		/// </summary>
		public abstract BaseObject GetChild( int index, Type type );
        ITraversableHierarchicalObject ITraversableHierarchicalObject.GetChild( int index, Type type )
        {
            return GetChild( index, type );
        }
        public abstract int GetChildCount( Type type );
		public abstract void Render( IRenderEngine engine );
		[Category( "General" )]
		[Description("The ExtendedPropertyChanged event will be raised when there is a property change happen in ExtendedProperties for the given diagram object.\nThe PropertyChangedEventArgs contains a property 'PropertyName' which describes the extended property of the element that changed.")]
		public event PropertyChangedEventHandler ExtendedPropertyChanged
		{
			add
			{
				Events.AddHandler( "ExtendedPropertyChanged", value );
			}
			remove
			{
				Events.RemoveHandler( "ExtendedPropertyChanged", value );
			}
		}
		[Category( "General" )]
		[Description("The ExtendedPropertyChanging event will be raised when there is a property change about to happen in ExtendedProperties for the given diagram object.\nThe PropertyChangedEventArgs contains a property 'PropertyName' which describes the extended property of the element that changed.")]
		public event PropertyChangedEventHandler ExtendedPropertyChanging
		{
			add
			{
				Events.AddHandler( "ExtendedPropertyChanging", value );
			}
			remove
			{
				Events.RemoveHandler( "ExtendedPropertyChanging", value );
			}
		}
		/// <summary>
		/// Timers are rebound to the new host first, then derived types are notified.
		/// </summary>
		internal void DiagramHostChanged()
		{
			UpdateSynchronizingObjectForInternalTimers();
			OnDiagramHostChanged();
		}
		/// <summary>
		/// Runs teardown once, under SyncObject, which timer ticks also lock, so no tick handler
		/// runs at the same time. The disposing flag keeps a nested Dispose from repeating the
		/// work. Timers are removed before ExecuteDispose so none fires during teardown.
		/// </summary>
		public void Dispose()
		{
			lock ( SyncObject )
			{
				if ( !disposed && !disposing )
				{
					disposing = true;
					RemoveAllTimers();
					ExecuteDispose();
					disposing = false;
				}
				disposed = true;
			}
		}
		/// <summary>
		/// Overrides release derived resources and call the base, which drops the bag, cache,
		/// events, timers and storage reference. Afterwards the getters of Events, Cache, Timers
		/// and ExtendedProperties return null instead of recreating these objects.
		/// </summary>
		protected virtual void ExecuteDispose()
		{
			UnhookExtendedPropertiesEvents();
			ClearCache();
			if ( GetSupportedChildTypeCount() > 0 )
				ObjectNameGenerator.ReleaseObjectDescriptor( this );
			if ( extendedProperties != null )
			{
				extendedProperties.Dispose();
				extendedProperties = null;
			}
			cache = null;
			events = null;
			timers = null;
			sourceStorage = null;
			DisposableObjects.DisposeObjects( this );
		}
		public virtual bool FeatureEnabled( string featureName )
		{
			return FeatureEnabled( "Diagram", FunctionalSubUnitName, featureName );
		}
		/// <summary>
		/// Any feature counts as enabled when there is no host or the host has no functionality
		/// object; otherwise the host decides. GetProperties uses the Edit feature to choose
		/// editable or read-only descriptors.
		/// </summary>
		public virtual bool FeatureEnabled( string unitName, string subUnitName, string featureName )
		{
			return Application == null 
				|| Application.ApplicationFunctionality == null 
				|| Application.ApplicationFunctionality.FeatureEnabled( unitName, subUnitName, featureName );
		}
		[Category( "Data" )]
		[Description("Collection of extended properties. New properties can be added to the collection using its collection editor, while existing properties can be modified by expanding this item.")]
		[MergableProperty( false )]
		[RefreshProperties( RefreshProperties.All)]
		[Hookable( true )]
		[Editor( typeof( IxdaLio.DrariRix.Design.ExtendedPropertiesEditor ), typeof( System.Drawing.Design.UITypeEditor ) )]
		public virtual PropertyBag ExtendedProperties
		{
			// Creates the bag on first access and hooks its change events, so editing it raises
			// this object's events; during or after disposal it returns null.
			get
			{
				if ( extendedProperties == null && !Disposed && !Disposing )
				{
					extendedProperties = new PropertyBag();
					HookExtendedPropertiesEvents();
				}
				return extendedProperties;
			}
		}
		/// <summary>
		/// Depth-first, pre-order search: each child is tested before its own descendants, taking
		/// child types in GetSupportedChildType order. A type rejected by CanApplyToType is skipped
		/// together with the subtrees of its children, and the object itself is never tested.
		/// Example: a page with layers L1 and L2, where L1 holds element E, yields L1, E, L2 if all
		/// match.
		/// </summary>
		public ArrayList Find( SearchExpression searchExpression )
		{
			if ( searchExpression == null )
				throw new ArgumentNullException( "searchExpression" );
			ArrayList matches = new ArrayList();
			int typeCount = GetSupportedChildTypeCount();
			for ( int typeI = 0; typeI < typeCount; typeI++ )
			{
				Type childType = GetSupportedChildType( typeI );
				if ( !searchExpression.CanApplyToType( childType ) )
					continue;
				int childCount = GetChildCount( childType );
				for ( int childI = 0; childI < childCount; childI++ )
				{
					BaseObject child = GetChild( childI, childType );
					if ( searchExpression.Match( child ) )
						matches.Add( child );
					ArrayList matchingSubObjects = child.Find( searchExpression );
					matches.AddRange( matchingSubObjects );
				}
			}
			return matches;
		}
		/// <summary>
		/// Same order as Find but stops at the first match, returning what Find would list first,
		/// or null.
		/// </summary>
		public BaseObject FindSingleObject( SearchExpression searchExpression )
		{
			if ( searchExpression == null )
				throw new ArgumentNullException( "searchExpression" );
			int typeCount = GetSupportedChildTypeCount();
			for ( int typeI = 0; typeI < typeCount; typeI++ )
			{
				Type childType = GetSupportedChildType( typeI );
				if ( !searchExpression.CanApplyToType( childType ) )
					continue;
				int childCount = GetChildCount( childType );
				for ( int childI = 0; childI < childCount; childI++ )
				{
					BaseObject child = GetChild( childI, childType );
					if ( searchExpression.Match( child ) )
						return child;
					BaseObject targetObject = child.FindSingleObject( searchExpression );
					if ( targetObject != null )
						return targetObject;
				}
			}
			return null;
		}
		[Category( "Rendering" ), Description("The Invalidated event will be raised when the given diagram object is invalidated to be redrawn.")]
		[Browsable( false )]
		public event EventHandler Invalidated
		{
			add
			{
				Events.AddHandler( "Invalidated", value );
			}
			remove
			{
				Events.RemoveHandler( "Invalidated", value );
			}
		}
		[Category( "General" )]
		[Description("The PropertyChanged event will be raised when there is a completed property change for the given diagram object.\nThe PropertyChangedEventArgs contains a property 'PropertyName' which describes the property of the element that changed.")]
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				Events.AddHandler( "PropertyChanged", value );
			}
			remove
			{
				Events.RemoveHandler( "PropertyChanged", value );
			}
		}
		[Category( "General" )]
		[Description("The PropertyChanging event will be raised when there is a property change about to happen for the given diagram object.\nThe PropertyChangedEventArgs contains a property 'PropertyName' which describes the property of the element that changed.")]
		public event PropertyChangedEventHandler PropertyChanging
		{
			add
			{
				Events.AddHandler( "PropertyChanging", value );
			}
			remove
			{
				Events.RemoveHandler( "PropertyChanging", value );
			}
		}
		/// <summary>
		/// Linear scan over children of the given type. The comparison ignores case, so "box1"
		/// finds "Box1"; the method returns null when no child matches.
		/// </summary>
		public virtual BaseObject GetChild( string name, Type type )
		{
			if ( type == null )
				throw new ArgumentNullException( "type" );
			int childCount = GetChildCount( type );
			for ( int childI = 0; childI < childCount; childI++ )
			{
				BaseObject child = GetChild( childI, type );
				if ( string.Compare( name, child.Name, true ) == 0 )
					return child;
			}
			return null;
		}
		[Category( "General" )]
		[Description("The GenerateUniqueObjectName event will be raised when the given diagram object is getting added to a diagram document and its unique name has been automatically generated by the internal engine.\nHandlers for this event can modify the generated name by accessing 'Name' property, which is defined in GenerateUniqueObjectNameEventArgs. This class also has references to the given object in 'Target' property and it parent object in 'Parent' property.")]
		[Browsable( false )]
		public event GenerateUniqueObjectNameEventHandler GenerateUniqueObjectName
		{
			add
			{
				Events.AddHandler( "GenerateUniqueObjectName", value );
			}
			remove
			{
				Events.RemoveHandler( "GenerateUniqueObjectName", value );
			}
		}
		[Browsable( false )]
		public virtual string FriendlyTypeName
		{
			get
			{
				return GetType().Name;
			}
		}
		[Category( "Identification" )]
		[Description("Object name that is guaranteed to be unique within the scope of the diagram document. This is read-only, and is created by concatenating the names of all objects in the DOM from which this object descends.")]
		[MergableProperty( false )]
		public virtual string FullyQualifiedName
		{
			// Joins names from the root down with dots; for Box in Layer1 on Page1 of document Doc
			// the result is "Doc.Page1.Layer1.Box".
			get
			{
				if ( Parent == null )
					return Name;
				return Parent.FullyQualifiedName + "." + Name;
			}
		}
		[ Hookable( false ), Browsable( false ), Recordable( false ), Description( "The diagram host instance ID for this base object." ), ReadOnly( true ) ]
		public Guid DiagramHostInstanceId
		{
			// Returns the host's InstanceId for a document or any object under one. Returns
			// Guid.Empty when the tree has no Document root or the document has no host.
			get
			{
				if ( this is Document && (this as Document).Application != null )
					return (this as Document).Application.InstanceId;
				BaseObject root = Root;
				if ( root != null && root is Document && (root as Document).Application != null )
					return (root as Document).Application.InstanceId;
				return Guid.Empty;
			}
		}
		[ Hookable( false ) ]
		protected internal Cache Cache
		{
			// Created on first use and null during or after disposal; SerializeObjectInfo saves it
			// only when it holds entries.
			get
			{
				if ( cache == null && !Disposed && !Disposing )
					cache = new Cache();
				return cache;
			}
		}
		protected IList ContextMenuObjects
		{
			get
			{
				return contextMenuObjects;
			}
			set
			{
				contextMenuObjects = value;
			}
		}
		[Hookable( false ), Browsable( false )]
		public BaseObject Root
		{
			// Follows Parent up recursively; an object with no parent is its own root.
			get
			{
				if ( Parent == null )
					return this;
				return Parent.Root;
			}
		}

		[Category( "General" )]
		[Description("The HierarchyChanged event will be raised when the given diagram object has been removed, added or moved in the hierarchy\nFor instance, this will happen when an object is added to or removed from a diagram document.")]
		[Browsable( false )]
		public event EventHandler HierarchyChanged
		{
			add
			{
				Events.AddHandler( "HierarchyChanged", value );
			}
			remove
			{
				Events.RemoveHandler( "HierarchyChanged", value );
			}
		}
		[Category( "General" )]
		[Description("The HierarchyChanging event will be raised when the given diagram object is about to be removed, added or moved in the hierarchy.\nFor instance, this will happen when an object is added to or removed from a diagram document.")]
		[Browsable( false )]
		public event EventHandler HierarchyChanging
		{
			add
			{
				Events.AddHandler( "HierarchyChanging", value );
			}
			remove
			{
				Events.RemoveHandler( "HierarchyChanging", value );
			}
		}
		/// <summary>
		/// Reports whether a type derived from the listed library types declares its own
		/// On&lt;eventName&gt;. The walk goes from the runtime type toward object and returns false
		/// on reaching a listed type, so their methods do not count. Example: for Shape : Element
		/// declaring OnPropertyChanged, the answer for "PropertyChanged" is true; for a plain
		/// Element it is false.
		/// </summary>
		public bool HasInternalEventHandler( string eventName )
		{
			for ( Type currentType = GetType(); currentType != null; currentType = currentType.BaseType )
			{
				if ( currentType == typeof( Document ) ||
					currentType == typeof( DocumentPageCollection ) ||
					currentType == typeof( Page ) ||
					currentType == typeof( PageLayerCollection ) ||
					currentType == typeof( ContainerElementCollection ) ||
					currentType == typeof( Layer ) ||
					currentType == typeof( Element ) ||
					currentType == typeof( ElementContainer ) )
					return false;
				if ( currentType.GetMethod( "On" + eventName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly ) != null )
					return true;
			}
			return false;
		}
		/// <summary>
		/// False once disposed, since Events then returns null.
		/// </summary>
		public bool HasEventHandler( string eventName )
		{
			EventBag bag = Events;
			return bag != null && bag.HasEventHandler( eventName );
		}
		
		/// <summary>
		/// Checks the table without creating a timer, unlike GetTimer.
		/// </summary>
		public bool HasTimer( string timerName )
		{
			return Timers.ContainsKey( timerName );
		}

		/// <summary>
		/// Subscribes to the current bag only; unhook before replacing the bag, or the old bag
		/// keeps calling into this object.
		/// </summary>
		protected void HookExtendedPropertiesEvents()
		{
			if ( extendedProperties != null )
			{
				extendedProperties.PropertyChanging += new PropertyChangedEventHandler( OnExtendedPropertiesChanging );
				extendedProperties.PropertyChanged += new PropertyChangedEventHandler( OnExtendedPropertiesChanged );
			}
		}

		/// <summary>
		/// Activator needs a public parameterless constructor on the runtime type; types without
		/// one must override this.
		/// </summary>
		protected virtual BaseObject InstantiateShallowCopy()
		{
			return Activator.CreateInstance( GetType() ) as BaseObject; 
		}

		public virtual void Invalidate()
		{
			RaiseInvalidatedEvent();
		}
		
		/// <summary>
		/// Climbs from descendant's parent until it meets parent (true) or runs out of ancestors
		/// (false). descendant must not be null, and an object is not its own descendant. Example:
		/// for Doc &gt; Page &gt; Layer, IsDescendantObject(Doc, Layer) checks Page, then Doc, and
		/// returns true.
		/// </summary>
		public static bool IsDescendantObject( BaseObject parent, BaseObject descendant ) 
		{
			BaseObject p = descendant.Parent;
			if ( parent == p )
				return true;
			if ( p == null )
				return false;
			return IsDescendantObject( parent, p );
		}

		[ Hookable( false ), Browsable( false ), Recordable( false ), XmlIgnore ]
		public virtual IDiagramHost Application
		{
			// Resolved through the root, so only a tree rooted in a Document has a host.
			get
			{
				BaseObject root = Root;
				if ( root is Document ) 
					return ( root as Document ).Application;
				return null;
			}
			set
			{
				throw new Exception( "Invalid attempt to set the application for a non-document object" );
			}
		}

		[Browsable( false )]
		[ReadOnly( true )]
		public abstract string FunctionalSubUnitName
		{
			get;
		}

		public abstract Type GetSupportedChildType( int index );
		public abstract int GetSupportedChildTypeCount();
		
		/// <summary>
		/// Checks name against every child of every supported type, ignoring case and skipping obj,
		/// so renaming an object to another casing of its own name passes. An empty name is never
		/// unique; name must not be null.
		/// </summary>
		public virtual bool IsUniqueChildObjectName( BaseObject obj, string name )
		{
			if ( obj == null )
				throw new ArgumentNullException( "obj" );
			if ( name.Length == 0 )
				return false;
			int typeCount = GetSupportedChildTypeCount();
			for ( int typeI = 0; typeI < typeCount; typeI++ )
			{
				Type childType = GetSupportedChildType( typeI );
				int childCount = GetChildCount( childType );
				for ( int childI = 0; childI < childCount; childI++ )
				{
					BaseObject child = GetChild( childI, childType );
					if ( child != null && string.Compare( name, child.Name, true ) == 0 && child != obj )
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Copies the filtered descriptors into a fresh collection; context is not used here.
		/// </summary>
		protected internal virtual EventDescriptorCollection GetEvents( ITypeDescriptorContext context, Attribute[] filter )
		{
			EventDescriptorCollection collection = TypeDescriptor.GetEvents( this, filter );
			int count = collection.Count;
			EventDescriptor[] properties = new EventDescriptor[ count ];
			for ( int i = 0; i < count; i++ )
				properties[ i ] = collection[ i ];
			return new EventDescriptorCollection( properties );
		}

		/// <summary>
		/// Builds a dotted path relative to scope, leaving out scope's own name. Example: Box in
		/// Layer1 on Page1 with scope Page1 gives "Layer1.Box". If scope is not an ancestor, the
		/// walk reaches the root and the result equals FullyQualifiedName.
		/// </summary>
		internal string GetObjectName( BaseObject scope )
		{
			if ( scope == null )
				throw new ArgumentNullException( "scope" );
			string myName = Name;
			StringBuilder objectNameBuilder = new StringBuilder( myName );
			BaseObject parent = Parent;
			while ( parent != null && parent != scope )
			{
				objectNameBuilder.Insert( 0, "." );
				objectNameBuilder.Insert( 0, parent.Name );
				parent = parent.Parent;
			}
			return objectNameBuilder.ToString();
		}

		protected internal virtual PropertyDescriptorCollection GetProperties( ITypeDescriptorContext context, Attribute[] filter  )
		{
			PropertyDescriptorCollection collection = TypeDescriptor.GetProperties( this, filter );
			int count = collection.Count;
			PropertyDescriptor[] properties = new PropertyDescriptor[ count ];
			collection.CopyTo( properties, 0 );
			
			// An element uses its container and a page uses itself. Properties marked
			// BrowseInCartesianCoordinates are then wrapped in
			// ValueInCartesianCoordinatesPropertyDescriptor with that container, and other objects
			// keep their descriptors unchanged.
			IElementContainer container = null;
			if ( this is Element )
				container = (this as Element).Container;
			else if ( this is Page )
				container = this as IElementContainer;
			if ( container != null )
				for ( int i = 0; i < count; i++ )
				{
					PropertyDescriptor property = properties[ i ];
					BrowseInCartesianCoordinatesAttribute att = property.Attributes[ typeof( BrowseInCartesianCoordinatesAttribute ) ] as BrowseInCartesianCoordinatesAttribute;
					if ( att != null && att.BrowseInCartesianCoordinates )
						properties[ i ] = new ValueInCartesianCoordinatesPropertyDescriptor( container, property );
				}
			// The descriptors stay editable only when Edit is enabled and the request does not
			// come through a ReadOnlyPropertyDescriptor; otherwise all of them are converted to
			// read-only.
			if ( FeatureEnabled( "Edit" ) && !( context is ReadOnlyPropertyDescriptor ) )
				return new PropertyDescriptorCollection( properties );
			return ReadOnlyPropertyDescriptor.ConvertToReadOnly( properties );
		}

		/// <summary>
		/// Lists browsable events only, sorted by BaseObjectEventComparer with sortByCategoryFirst.
		/// </summary>
		public virtual EventDescriptorCollection GetScriptableEventDescriptions( bool sortByCategoryFirst )
		{
			EventDescriptorCollection descriptors = GetEvents( null, new Attribute[] { new BrowsableAttribute( true ) } );
			if ( descriptors != null && descriptors.Count > 0 )
			{
				descriptors = descriptors.Sort( new BaseObjectEventComparer( sortByCategoryFirst ) );
			}
			return descriptors;
		}
		/// <summary>
		/// Returns the named timer, creating and registering it if it is missing, so callers that
		/// only want to query should use HasTimer first. A new timer is bound to the host when the
		/// host implements ISynchronizeInvoke, so Elapsed runs through it; otherwise it fires on a
		/// thread-pool thread. It starts disabled.
		/// </summary>
		protected Timer GetTimer( string timerName )
		{
			if ( !Timers.ContainsKey( timerName ) )
			{
				Timer newTimer = new Timer();
				Timers[ timerName ] = newTimer;
				newTimer.SynchronizingObject = Application as ISynchronizeInvoke;
				newTimer.Elapsed += new ElapsedEventHandler( OnInternalTimerElapsed );
				return newTimer;
			}
			Timer timer = (Timer)Timers[ timerName ];
			return timer;
		}
		/// <summary>
		/// Reads each requested part not yet loaded; bit 1 is object info. Example: parts = 1 with
		/// DeserializedParts = 0 reads object info and sets DeserializedParts to 1; a second call
		/// reads nothing. SourceStorage is kept for LoadParts.
		/// </summary>
		public virtual void Deserialize( StructuredDeserializationArchive archive, int parts )
		{
			partOfDiagram = false;
			SourceStorage = archive.Context.SerializationStorage;
			if ( ( parts & 1 ) == 1 && ( DeserializedParts & 1 ) != 1 )
			{
				DeserializeObjectInfo( archive );
				// DeserializeObjectInfo just replaced the bag, so its change events are hooked
				// here.
				HookExtendedPropertiesEvents();
				DeserializedParts |= 1;
				DirtyParts &= ~1;
			}
		}
		[Description("Deserializes the object info part for the document.")]
		protected virtual void DeserializeObjectInfo( StructuredDeserializationArchive archive )
		{
			// Field order must mirror SerializeObjectInfo exactly; revision selects the older or
			// the current layout.
			int revision = archive.ReadVersion( 1, 0, 0, 2 );
			objectId = archive.ReadGuid();
			objectName = archive.ReadString();
			archive.ReadBoolean(); // Legacy
			if ( revision < DottedVersion.BuildVersion( 1, 0, 0, 2 ) )
			{
				extendedProperties = archive.ReadObject() as PropertyBag;
				extendedPropertiesNeedSerialization = extendedProperties != null && ((ICollection)extendedProperties).Count > 0;
				cache = archive.ReadObject() as Cache;
			}
			else
			{
				extendedPropertiesNeedSerialization = archive.ReadBoolean();
				if ( extendedPropertiesNeedSerialization )
					extendedProperties = archive.ReadObject() as PropertyBag;
				if ( archive.ReadBoolean() )
					cache = archive.ReadObject() as Cache;
			}
			if ( revision < DottedVersion.BuildVersion( 1, 0, 0, 1 ) ) // Legacy.
				TimerInterval = archive.ReadDouble();
			else
			{
				bool timerExists = archive.ReadBoolean();
				if ( timerExists )
				{
					bool timerEnabled = archive.ReadBoolean();
					double timerInterval = archive.ReadDouble();
					SetTimer( "Default", timerInterval, true, timerEnabled );
				}
			}
		}
		[Category( "Identification" )]
		[Description("Object's name, used for identification purposes. It must be unique within the scope of related objects.")]
		[MergableProperty( false )]
		[Hookable( false )]
		[Recordable( true )]
		public string Name
		{
			get
			{
				return objectName;
			}
			// Rejects invalid names, then names already used by a sibling (ignoring case). The
			// sibling check is skipped during host Undo/Redo and for proxy-owned elements.
			// Changing and changed events surround the assignment, and an unchanged value raises
			// nothing.
			set
			{
				if ( objectName != value )
				{
					if ( !ObjectNameGenerator.IsValidObjectName( value ) )
						throw new ArgumentException( "Object name is invalid."
							+ "\r\n\r\nObject name must observe the following rules:"
							+ "\r\n - It must begin with an alphabetic character or an underscore (_)."
							+ "\r\n - It must only contain alphabetic characters, decimal digits, and underscores."
							+ "\r\n - It must contain at least one alphabetic character or decimal digit if it begins with an underscore.\r\n", "value" );
					if ( Application == null || ( Application.CurrentInteractiveOperation != InteractiveOperation.Undo && Application.CurrentInteractiveOperation != InteractiveOperation.Redo ) )
						if ( Parent != null && !( this is Element && (this as Element).ProxyOwner != null ) && !Parent.IsUniqueChildObjectName( this, value ) )
							throw new ArgumentOutOfRangeException( "value", value, "Object name must be unique within the scope of its parent." ); 
					RaisePropertyChangingEvent( "Name" );
					objectName = value;
					RaisePropertyChangedEvent( "Name" );
				}
			}
		}
		[Description("The unique object ID for the object.")]
		[ReadOnly( true ), Browsable( false )]
		public Guid ObjectId
		{
			get
			{
				return objectId;
			}
			// Accepts any Guid without checks, including Guid.Empty or a duplicate.
			set
			{
				objectId = value;
			}
		}
		[Browsable( false )]
		[Hookable( false )]
		public abstract BaseObject Parent
		{
			get;
		}
		[Category( "Timer" )]
		[Description("Flag that determines if the object should raise the Timer event. If TimerInterval was zero at the moment the timer is enabled then TimerInterval will be automatically reset to 1 second (1000 milliseconds).")]
		[RefreshProperties( RefreshProperties.Repaint )]
		[Recordable( true )]
		[DefaultValue( false )]
		public bool TimerEnabled
		{
			// Reflects the Default timer only; false when there is none or disposal has begun.
			get
			{
				if ( Disposed || Disposing )
					return false;
				if ( HasTimer( "Default" ) ) 
				{
					Timer timer = GetTimer( "Default" );
					return timer.Enabled;
				}
				return false;
			}
			// Enabling with no Default timer creates one at 1000 ms with auto-reset. Enabling a
			// timer whose interval is not positive first resets it to 1000 ms. Disabling never
			// creates a timer.
			set
			{
				if ( TimerEnabled != value ) 
				{
					RaisePropertyChangingEvent( "TimerEnabled" );
					if ( HasTimer( "Default" ) ) 
					{
						Timer timer = GetTimer( "Default" );
						if ( value && timer.Interval <= 0 ) 
							timer.Interval = 1000;
						timer.Enabled = value;
					}
					else if ( value )
						SetTimer( "Default", 1000, true, true );
					RaisePropertyChangedEvent( "TimerEnabled" );
				}
			}
		}
		[Category( "General" )]
		[Description("The Timer event will be raised when a named timer for the given diagram object is enabled and its interval has elapsed.\nThe event handler receives an argument of type TimerEventArgs containing data related to this event. The 'TimerName' property specifies the name of the timer which interval elapsed. The specific time when it happened stored in 'SignalTime' property.")]
		public event TimerEventHandler Timer
		{
			add
			{
				Events.AddHandler( "Timer", value );
			}
			remove
			{
				Events.RemoveHandler( "Timer", value );
			}
		}
		[Category("Timer")]
		[Description("The time in milliseconds between the raising of the Timer event. A value of zero will automatically stop the timer; any positive value will automatically start the timer.")]
		[DefaultValue( 0 )]
		[RefreshProperties( RefreshProperties.Repaint )]
		[Recordable( true )]
		public double TimerInterval
		{
			// Reports the interval only while the Default timer is enabled, so a stopped timer
			// reads 0 even though it keeps its interval.
			get
			{
				if ( !Disposed && !Disposing && HasTimer( "Default" ) ) 
				{
					Timer timer = GetTimer( "Default" );
					if ( timer.Enabled ) 
						return timer.Interval;
				}
				return 0.0;
			}
			// Zero stops the timer, values above 0 and below 100 ms throw, and 100 ms or more sets
			// the interval and starts the timer. Example: 250 starts it and 50 throws. 0 disables
			// it through TimerEnabled, whose events are raised instead. Because a stopped timer
			// reads 0, assigning its old interval again restarts it.
			set
			{
				if ( value < 0 )
					throw new ArgumentException( "Timer interval value must be non-negative.", "value" );
				if ( TimerInterval != value )
				{
					if ( value == 0 )
					{
						TimerEnabled = false;
						return;
					}
					if ( value < 100 )
						throw new ArgumentOutOfRangeException( "value", value.ToString() + " miliseconds", "Timer interval value must be no less than 100 miliseconds." );
					RaisePropertyChangingEvent( "TimerInterval" );
					SetTimer( "Default", value );
					RaisePropertyChangedEvent( "TimerInterval" );
				}
			}
		}
		[Hookable( false )]
		protected Hashtable Timers
		{
			// Table of timers by name, made on first use; null once disposal has begun.
			get
			{
				if ( timers == null && !Disposed && !Disposing )
					timers = new Hashtable();
				return timers;
			}
		}
		[Description("Loads parts of the object using the source storage.")]
		protected virtual void LoadParts( int parts )
		{
			if ( SourceStorage == null )
				throw new Exception( "Unable to load parts without a source serialization storage" );
			SourceStorage.LoadObjectParts( this, parts );
		}
		public int MatchCount( SearchExpression searchExpression )
		{
			return Find( searchExpression ).Count;
		}
		protected virtual void OnAddToDiagram( Document document )
		{
		}
		/// <summary>
		/// Fires this object's Bubbled handlers when events are allowed. The base returns false so
		/// bubbling continues; an override returning true stops it at this object.
		/// </summary>
		protected virtual bool OnBubbled( BubbledEventArgs e )
		{
			if ( CanRaiseEvents() )
			{
				BubbledEventHandler handler = Events[ "Bubbled" ] as BubbledEventHandler;
				if ( handler != null )
					handler( this, e );
			}
			return false;
		}
		/// <summary>
		/// Fires no handler here; each ancestor's override gets the change in turn.
		/// </summary>
		protected virtual void OnCollectionChanged( BaseObject source, CollectionChangeEventArgs e )
		{
			if ( Parent != null )
				Parent.OnCollectionChanged( source, e );
		}
		protected virtual void OnCollectionChanging( BaseObject source, CollectionChangeEventArgs e )
		{
			if ( Parent != null )
				Parent.OnCollectionChanging( source, e );
		}
		protected virtual void OnCollectionEditingStatusChanged( BaseObject source, CollectionEditingStatusChangedEventArgs e )
		{
			if ( Parent != null )
				Parent.OnCollectionEditingStatusChanged( source, e );
		}
		protected virtual void OnDiagramHostChanged()
		{
		}
		/// <summary>
		/// Bag changes made outside deserialization flag the bag for saving. The specific
		/// ExtendedPropertyChanged comes before the general ExtendedProperties change; the Changing
		/// handler uses the reverse order, so the general notice encloses the specific one.
		/// </summary>
		protected virtual void OnExtendedPropertiesChanged( object sender, PropertyChangedEventArgs e )
		{
			if ( !Deserializing )
				extendedPropertiesNeedSerialization = true;
			RaiseExtendedPropertyChangedEvent( e.PropertyName );
			RaisePropertyChangedEvent( "ExtendedProperties" );
		}
		protected virtual void OnExtendedPropertiesChanging( object sender, PropertyChangedEventArgs e )
		{
			RaisePropertyChangingEvent( "ExtendedProperties" );
			RaiseExtendedPropertyChangingEvent( e.PropertyName );
		}
		/// <summary>
		/// Handlers fire only on the source object. The call then climbs through each ancestor's
		/// override, stopping at a proxy-owned element.
		/// </summary>
		protected virtual void OnExtendedPropertyChanged( BaseObject source, PropertyChangedEventArgs e )
		{
			if ( source == this && CanRaiseEvents() )
			{
				PropertyChangedEventHandler handler = Events[ "ExtendedPropertyChanged" ] as PropertyChangedEventHandler;
				if ( handler != null )
					handler( this, e );
			}
			if ( Parent != null && !(this is Element && (this as Element).ProxyOwner != null ) )
				Parent.OnExtendedPropertyChanged( source, e );
		}
		protected virtual void OnExtendedPropertyChanging( BaseObject source, PropertyChangedEventArgs e )
		{
			if ( source == this && CanRaiseEvents() )
			{
				PropertyChangedEventHandler handler = Events[ "ExtendedPropertyChanging" ] as PropertyChangedEventHandler;
				if ( handler != null )
					handler( this, e );
			}
			if ( Parent != null && !(this is Element && (this as Element).ProxyOwner != null ) )
				Parent.OnExtendedPropertyChanging( source, e );
		}
		/// <summary>
		/// Handlers may replace e.Name; the value left after all ancestors have run is returned to
		/// the caller.
		/// </summary>
		protected virtual void OnGenerateUniqueObjectName( BaseObject source, GenerateUniqueObjectNameEventArgs e )
		{
			if ( source == this && CanRaiseEvents() )
			{
				GenerateUniqueObjectNameEventHandler handler = Events[ "GenerateUniqueObjectName" ] as GenerateUniqueObjectNameEventHandler;
				if ( handler != null )
					handler( this, e );
			}
			if ( Parent != null && !(this is Element && (this as Element).ProxyOwner != null ) )
				Parent.OnGenerateUniqueObjectName( source, e );
		}
		protected virtual void OnHierarchyChanged( BaseObject source, EventArgs e )
		{
			if ( source == this && CanRaiseEvents() )
			{
				EventHandler handler = Events[ "HierarchyChanged" ] as EventHandler;
				if ( handler != null )
					handler( this, e );
			}
			if ( Parent != null && !(this is Element && (this as Element).ProxyOwner != null ) )
				Parent.OnHierarchyChanged( source, e );
		}
		protected virtual void OnHierarchyChanging( BaseObject source, EventArgs e )
		{
			if ( source == this && CanRaiseEvents() )
			{
				EventHandler handler = Events[ "HierarchyChanging" ] as EventHandler;
				if ( handler != null )
					handler( this, e );
			}
			if ( Parent != null && !(this is Element && (this as Element).ProxyOwner != null ) )
				Parent.OnHierarchyChanging( source, e );
		}
		/// <summary>
		/// The Elapsed handler shared by all timers runs under SyncObject. It drops ticks that
		/// arrive during disposal or deserialization of this object or its root, and ticks from
		/// timers no longer in the table.
		/// </summary>
		private void OnInternalTimerElapsed( object sender, ElapsedEventArgs e )
		{
			lock ( SyncObject )
			{
				Timer timer = (Timer)sender;
				DateTime elapsedTime = e.SignalTime;
				// Drops a tick whose signal time lies too far behind now, as when it waited on the
				// synchronizing object.
				if ( ( DateTime.Now - elapsedTime ).TotalMilliseconds > timer.Interval )
					return;
				if ( Disposed || Disposing )
					return;
				if ( Root.Disposing )
					return;
				if ( Deserializing || Root.Deserializing )
					return;
				if ( !Timers.ContainsValue( timer ) )
					return;
				// A late tick from a stopped auto-reset timer is dropped. A one-shot timer, which
				// System.Timers disables after it fires, still raises its event.
				if ( timer.Enabled || !timer.AutoReset )
				{
					// The name is found by reverse lookup, since the callback receives only the
					// Timer.
					string timerName = String.Empty;
					foreach ( DictionaryEntry entry in Timers )
						if ( entry.Value == timer )
							timerName = ( string )entry.Key;
					RaiseTimerEvent( timerName, elapsedTime );
				}
			}
		}
		protected virtual void OnInvalidated( EventArgs e )
		{
			if ( CanRaiseEvents() )
			{
				EventHandler handler = Events[ "Invalidated" ] as EventHandler;
				if ( handler != null )
					handler( this, e );
			}
		}
		/// <summary>
		/// Derives partOfDiagram from whether the loaded tree is rooted in a Document, then binds
		/// timers to the host.
		/// </summary>
		protected internal virtual void OnPostDeserialization( PostDeserializationVisitor visitor )
		{
			isDeserialized = true;
			partOfDiagram = Root is Document;
			UpdateSynchronizingObjectForInternalTimers();
		}
		/// <summary>
		/// Rebinds timers only when the host implements ISynchronizeInvoke; otherwise they keep
		/// their current synchronizing object.
		/// </summary>
		internal void UpdateSynchronizingObjectForInternalTimers()
		{
			ISynchronizeInvoke iSynchronizeInvoke = Application as ISynchronizeInvoke;
			if ( iSynchronizeInvoke != null ) 
				foreach ( Timer timer in Timers.Values ) 
					timer.SynchronizingObject = iSynchronizeInvoke;
		}
		/// <summary>
		/// Handlers fire only on the source object. The call then climbs so any ancestor's override
		/// sees each descendant's changes; a proxy-owned element does not pass changes to its
		/// parent.
		/// </summary>
		protected virtual void OnPropertyChanged( BaseObject source, PropertyChangedEventArgs e )
		{
			if ( source == this && CanRaiseEvents() )
			{
				PropertyChangedEventHandler handler = Events[ "PropertyChanged" ] as PropertyChangedEventHandler;
				if ( handler != null )
					handler( this, e );
			}
			if ( Parent != null && !(this is Element && (this as Element).ProxyOwner != null ) )
				Parent.OnPropertyChanged( source, e );
		}
		protected virtual void OnPropertyChanging( BaseObject source, PropertyChangedEventArgs e )
		{
			if ( source == this && CanRaiseEvents() )
			{
				PropertyChangedEventHandler handler = Events[ "PropertyChanging" ] as PropertyChangedEventHandler;
				if ( handler != null )
					handler( this, e );
			}
			if ( Parent != null && !(this is Element && (this as Element).ProxyOwner != null ) )
				Parent.OnPropertyChanging( source, e );
		}
		protected virtual void OnRemoveFromDiagram()
		{
		}
		protected virtual void OnTimer( TimerEventArgs e )
		{
			if ( CanRaiseEvents() )
			{
				TimerEventHandler handler = Events[ "Timer" ] as TimerEventHandler;
				if ( handler != null )
					handler( this, e );
			}
		}
		/// <summary>
		/// A property dirties the document unless it is found and all of its MarkDocumentDirty
		/// attributes say false. Unknown names and properties without the attribute count as
		/// dirtying.
		/// </summary>
		public virtual bool PropertyMarksDocumentDirty( string propertyName )
		{
			PropertyInfo pi = GetType().GetProperty( propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );
			if ( pi == null ) 
				return true;
			object[] atts = pi.GetCustomAttributes( typeof( MarkDocumentDirtyAttribute ), true );
			if ( atts == null || atts.Length == 0 )
				return true;
			foreach ( object obj in atts ) 
				if ( ((MarkDocumentDirtyAttribute)obj).MarkDocumentDirty )
					return true;
			return false;
		}
		protected void RaiseExtendedPropertyChangedEvent( string propertyName )
		{
			RaiseExtendedPropertyChangedEvent( propertyName, true );
		}
		/// <summary>
		/// Two paths: OnExtendedPropertyChanged climbs through ancestors' overrides, then
		/// BubbleEvent gives the same args to their Bubbled handlers; bubbleEvent false skips the
		/// second path.
		/// </summary>
		protected void RaiseExtendedPropertyChangedEvent( string propertyName, bool bubbleEvent )
		{
			PropertyChangedEventArgs e = new PropertyChangedEventArgs( propertyName );
			OnExtendedPropertyChanged( this, e );
			if ( bubbleEvent && CanRaiseEvents() )
				BubbleEvent( this, "ExtendedPropertyChanged", e );
		}
		protected void RaiseExtendedPropertyChangingEvent( string propertyName )
		{
			RaiseExtendedPropertyChangingEvent( propertyName, true );
		}
		protected void RaiseExtendedPropertyChangingEvent( string propertyName, bool bubbleEvent )
		{
			PropertyChangedEventArgs e = new PropertyChangedEventArgs( propertyName );
			OnExtendedPropertyChanging( this, e );
			if ( bubbleEvent && CanRaiseEvents() )
				BubbleEvent( this, "ExtendedPropertyChanging", e );
		}
		protected internal void RaiseGenerateUniqueObjectNameEvent( ref string name, BaseObject parent )
		{
			GenerateUniqueObjectNameEventArgs e = new GenerateUniqueObjectNameEventArgs( name, this, parent );
			OnGenerateUniqueObjectName( this, e );
			name = e.Name;
		}
		protected void RaiseHierarchyChangedEvent()
		{
			RaiseHierarchyChangedEvent( true );
		}
		/// <summary>
		/// After notifying, brings partOfDiagram in line with the new position: moving under a
		/// Document runs AddToDiagramVisitor over this subtree, and leaving one runs
		/// RemoveFromDiagramVisitor. This is skipped during deserialization and for elements that
		/// preserve page data; timers are then rebound to the host.
		/// </summary>
		protected void RaiseHierarchyChangedEvent( bool bubbleEvent )
		{
			OnHierarchyChanged( this, EventArgs.Empty );
			if ( bubbleEvent && CanRaiseEvents() )
				BubbleEvent( this, "HierarchyChanged", EventArgs.Empty );
			if ( !Deserializing && !( this is Element && (this as Element).PreservePageDataOnContainerChange ) )
			{
				if ( !partOfDiagram && Root is Document )
				{
					AddToDiagramVisitor visitor = new AddToDiagramVisitor();
					visitor.VisitGraph( this );
					partOfDiagram = true;
				}
				if ( partOfDiagram && !( Root is Document ) )
				{
					RemoveFromDiagramVisitor visitor = new RemoveFromDiagramVisitor();
					visitor.VisitGraph( this );
					partOfDiagram = false;
				}
				UpdateSynchronizingObjectForInternalTimers();
			}
		}
		protected void RaiseHierarchyChangingEvent()
		{
			RaiseHierarchyChangingEvent( true );
		}
		protected void RaiseHierarchyChangingEvent( bool bubbleEvent )
		{
			OnHierarchyChanging( this, EventArgs.Empty );
			if ( bubbleEvent && CanRaiseEvents() )
				BubbleEvent( this, "HierarchyChanging", EventArgs.Empty );
		}
		/// <summary>
		/// Fires local handlers, bubbles to ancestors and notifies the host. Deserializing objects
		/// and proxy-owned elements do not notify the host.
		/// </summary>
		protected void RaiseInvalidatedEvent()
		{
			OnInvalidated( EventArgs.Empty );
			if ( CanRaiseEvents() )
				BubbleEvent( this, "Invalidated", EventArgs.Empty );
			if ( !Deserializing && Application != null && !( this is Element && (this as Element).ProxyOwner != null ) )
				Application.OnDiagramObjectInvalidated( this );
		}
		protected internal void RaisePropertyChangedEvent( string propertyName )
		{
			RaisePropertyChangedEvent( propertyName, true );
		}
		/// <summary>
		/// After both notification paths, invalidates the object when the property's
		/// InvalidateOnChanged attributes require it; the answer is cached per type and property.
		/// </summary>
		protected internal void RaisePropertyChangedEvent( string propertyName, bool bubbleEvent )
		{
			PropertyChangedEventArgs e = new PropertyChangedEventArgs( propertyName );
			OnPropertyChanged( this, e );
			if ( bubbleEvent && CanRaiseEvents() )
				BubbleEvent( this, "PropertyChanged", e );
			if ( !Deserializing && BaseObject.InvalidateOnPropertyChangeInfo.GetPropertyInfo( GetType(), propertyName).InvalidateOnChanged )
				Invalidate();
		}
		protected internal void RaisePropertyChangingEvent( string propertyName )
		{
			RaisePropertyChangingEvent( propertyName, true );
		}
		/// <summary>
		/// Mirrors the changed path but uses InvalidateOnChanging, so invalidating before and after
		/// a change are chosen independently.
		/// </summary>
		protected internal void RaisePropertyChangingEvent( string propertyName, bool bubbleEvent )
		{
			PropertyChangedEventArgs e = new PropertyChangedEventArgs( propertyName );
			OnPropertyChanging( this, e );
			if ( bubbleEvent && CanRaiseEvents() )
				BubbleEvent( this, "PropertyChanging", e );
			if ( !Deserializing && BaseObject.InvalidateOnPropertyChangeInfo.GetPropertyInfo( GetType(), propertyName).InvalidateOnChanging )
				Invalidate();
		}
		/// <summary>
		/// Recording on the root document is turned off while handlers run and turned back on in
		/// finally, but only if it was on before, so timer-driven changes are not recorded.
		/// </summary>
		protected void RaiseTimerEvent( string timerName, DateTime signalTime )
		{
			Document document = Root as Document;
			bool recordingActions = false;
			if ( document != null && document.RecordingActions ) 
			{
				recordingActions = true;
				document.RecordingActions = false;
			}
			try 
			{
				TimerEventArgs e = new TimerEventArgs( timerName, signalTime );
				OnTimer( e );
			}
			finally 
			{
				if ( recordingActions )
					document.RecordingActions = true;
			}
		}
		/// <summary>
		/// Unsubscribes, stops and disposes each timer, then empties the table; a table never
		/// created is left alone.
		/// </summary>
		public void RemoveAllTimers()
		{
			if ( timers != null ) 
			{
				foreach ( Timer timer in Timers.Values ) 
				{
					// A fresh delegate for the same method on the same instance removes the
					// earlier subscription, because delegates compare by target and method.
					timer.Elapsed -= new ElapsedEventHandler( OnInternalTimerElapsed );
					timer.Stop();
					timer.Dispose();
				}
				Timers.Clear();
			}
		}
		internal void RemoveFromDiagram()
		{
			partOfDiagram = false;
			OnRemoveFromDiagram();
		}
		/// <summary>
		/// Unknown names throw; the HasTimer check keeps GetTimer from creating the timer it would
		/// then remove.
		/// </summary>
		public void RemoveTimer( string timerName )
		{
			if ( !HasTimer( timerName ) ) 
				throw new ArgumentException( "Timer under the specified name does not exist", "timerName" );
			Timer timer = GetTimer( timerName );
			timer.Elapsed -= new ElapsedEventHandler( OnInternalTimerElapsed );
			timer.Stop();
			timer.Dispose();
			Timers.Remove( timerName );
		}
		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;
		[Description("The deserializing flag for the object.")]
		[Browsable( false )]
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
		[Description("The source serialization storage for deserialization.")]
		private SerializationStorage sourceStorage = null;
		[Description("The source serialization storage for deserialization.")]
		protected SerializationStorage SourceStorage
		{
			get
			{
				return sourceStorage;
			}
			set
			{
				sourceStorage = value;
			}
		}
		[Description("The parts that have been deserialized.")]
		private int deserializedParts = 0;
		[Description("The parts that have been deserialized.")]
		[Browsable(false)]
		[ReadOnly(true)]
		protected int DeserializedParts
		{
			get
			{
				return deserializedParts;
			}
			set
			{
				deserializedParts = value;
			}
		}

		[Description("Serializes the object's dirty parts using the given archive.")]
		public virtual void Serialize(StructuredSerializationArchive archive)
		{
			if ((DirtyParts & 1) == 1 || archive.Context.SerializationStorage.ForceSerialization)
			{
				SerializeObjectInfo(archive);
				DirtyParts = DirtyParts & ~1;
			}
		}
		[Description("Serializes the object info part for the object.")]
		protected virtual void SerializeObjectInfo( StructuredSerializationArchive archive )
		{
			archive.WriteVersion(1, 0, 0, 2);
			archive.Write(objectId);
			archive.Write(objectName);
			archive.Write(false); // Legacy.
			bool hasExtendedProperties = extendedPropertiesNeedSerialization && extendedProperties != null && ((ICollection)extendedProperties).Count > 0;
			archive.Write(hasExtendedProperties);
			if (hasExtendedProperties)
				archive.WriteObject(extendedProperties);
			bool hasCache = cache != null && cache.Count > 0;
			archive.Write(hasCache);
			if (hasCache)
				archive.WriteObject(cache);
			if (HasTimer("Default"))
			{
				Timer timer = GetTimer("Default");
				archive.Write(true);
				archive.Write(timer.Enabled);
				archive.Write(timer.Interval);
			}
			else
				archive.Write(false);
		}
		/// <summary>
		/// Auto-reset and enabled exactly when interval is positive; System.Timers.Timer throws on
		/// an interval of zero or less, so interval must be positive.
		/// </summary>
		public void SetTimer( string timerName, double interval )
		{
			SetTimer( timerName, interval, true, interval > 0 );
		}
		public void SetTimer( string timerName, double interval, bool autoReset )
		{
			SetTimer( timerName, interval, autoReset, interval > 0 );
		}
		/// <summary>
		/// Creates the timer if the name is new, otherwise reconfigures it; the interval is set
		/// before enabling so the timer starts with the new period.
		/// </summary>
		public void SetTimer( string timerName, double interval, bool autoReset, bool enabled )
		{
			Timer timer = GetTimer( timerName );
			timer.Interval = interval;
			timer.AutoReset = autoReset;
			timer.Enabled = enabled;
		}

		public void StartAllTimers()
		{
			if ( timers != null ) 
				foreach ( Timer timer in Timers.Values ) 
					timer.Start();
		}
		/// <summary>
		/// Unknown names throw; the HasTimer check keeps GetTimer from creating a timer here.
		/// </summary>
		public void StartTimer( string timerName )
		{
			if ( !HasTimer( timerName ) ) 
				throw new ArgumentException( "Timer under the specified name does not exist", "timerName" );
			GetTimer( timerName ).Start();
		}
		public void StopAllTimers()
		{
			if ( timers != null ) 
				foreach ( Timer timer in Timers.Values ) 
					timer.Stop();
		}
		public void StopTimer( string timerName )
		{
			if ( !HasTimer( timerName ) ) 
				throw new ArgumentException( "Timer under the specified name does not exist", "timerName" );
			GetTimer( timerName ).Stop();
		}
		protected void UnhookExtendedPropertiesEvents()
		{
			if ( extendedProperties != null )
			{
				extendedProperties.PropertyChanging -= new PropertyChangedEventHandler( OnExtendedPropertiesChanging );
				extendedProperties.PropertyChanged -= new PropertyChangedEventHandler( OnExtendedPropertiesChanged );
			}
		}
		public virtual void VisitChildObjects( BaseVisitor visitor )
		{
		}
		/// <summary>
		/// Dispose and timer ticks lock on this; by default it is the object itself.
		/// </summary>
		[Hookable( false ), Recordable( false )]
		[Browsable(false)]
		public virtual object SyncObject
		{
			get
			{
				return this;
			}
		}
		protected bool IsDeserialized
		{
			get
			{
				return isDeserialized;
			}
		}
		protected bool IsCloned
		{
			get
			{
				return isCloned;
			}
		}
		[Description("The dirty parts for serialization.")]
		[Browsable(false)]
		[ReadOnly( true )]
		protected int DirtyParts
		{
			get
			{
				return Parts;
			}
			set
			{
				dirtyParts = value;
			}
		}
		[Description("The bitmap of parts to load for this object when the initial load occurs.")]
		[Browsable(false)]
		public int PartsToLoad
		{
			get
			{
				return Parts;
			}
		}
		/// <summary>
		/// A base object has one part, bit 1 for object info; overrides can add bits for further
		/// parts.
		/// </summary>
		[Description("The bitmask of parts for this object.")]
		[Browsable(false)]
		[ReadOnly( true )]
		public virtual int Parts
		{
			get
			{
				return 1;
			}
		}

		private bool isDeserialized;
		private bool isCloned;
		private bool disposed;
		private bool disposing;
		[CMXmlFieldCondAtt( "extendedPropertiesNeedSerialization" )]
		private PropertyBag extendedProperties;
		/// <summary>
		/// Set when the bag changes outside deserialization or when it is read from an archive;
		/// SerializeObjectInfo writes the bag only while this is true.
		/// </summary>
		private bool extendedPropertiesNeedSerialization;
		[Description("The dirty parts for serialization.")]
		private int dirtyParts;
		private EventBag events;
		private IList contextMenuObjects;
		[CMXmlFieldAtt]
		private Cache cache;
		[Description("The unique object ID for the object.")]
		[CMXmlFieldAtt]
		private Guid objectId;
		[CMXmlFieldAtt]
		private string objectName;
		/// <summary>
		/// True while the object sits in a tree rooted in a Document. AddToDiagram,
		/// RemoveFromDiagram, RaiseHierarchyChangedEvent and OnPostDeserialization keep it in step.
		/// </summary>
		internal bool partOfDiagram;
		private Hashtable timers;

		[ Browsable( false ) ]
		public bool Disposed
		{
			get
			{
				return disposed;
			}
		}
		
		[ Browsable( false ) ]
		public bool Disposing
		{
			get
			{
				return !Disposed && disposing;
			}
		}
		
		/// <summary>
		/// Created on first use to hold handlers by event name; null after disposal, which
		/// CanRaiseEvents takes as a reason to suppress events.
		/// </summary>
		[ Hookable( false ), Recordable( false ) ]
		protected virtual EventBag Events
		{
			get
			{
				if ( events == null && !Disposed && !Disposing )
					events = new EventBag();
				return events;
			}
		}

		IHierarchicalObject IHierarchicalObject.Parent
		{
			get
			{
				return Parent;
			}
		}

		/// <summary>
		/// Caches, per type and property, whether a change should invalidate the object; the answer
		/// is worked out from attributes on first request.
		/// </summary>
		private sealed class InvalidateOnPropertyChangeInfo
		{
			private bool isInvalidateOnChangedDetermined;
			private bool isInvalidateOnChangingDetermined;
			private bool invalidateOnChanged;
			private bool invalidateOnChanging;
			private PropertyInfo property;
			private Type type;

			/// <summary>
			/// An unknown property name leaves property null, which makes both answers false.
			/// </summary>
			public InvalidateOnPropertyChangeInfo( Type type, string propertyName ) 
			{
				this.type = type;
				property = type.GetProperty( propertyName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );
			}

			/// <summary>
			/// A two-level table, first by type and then by property name, shared by all instances
			/// and guarded by a lock on the outer table; entries are never removed.
			/// </summary>
			public static InvalidateOnPropertyChangeInfo GetPropertyInfo( Type type, string propertyName )
			{
				lock ( TypePropertiesInvalidationAttributes ) 
				{
					Hashtable cache = (Hashtable)TypePropertiesInvalidationAttributes[ type ];
					if ( cache == null ) 
					{
						cache = new Hashtable();
						TypePropertiesInvalidationAttributes[ type ] = cache;
					}
					InvalidateOnPropertyChangeInfo propertyInfo = (InvalidateOnPropertyChangeInfo)cache[ propertyName ];
					if ( propertyInfo == null ) 
					{
						propertyInfo = new InvalidateOnPropertyChangeInfo( type, propertyName );
						cache[ propertyName ] = propertyInfo;
					}
					return propertyInfo;
				}
			}

			/// <summary>
			/// True only when the property has at least one InvalidateOnChanged attribute and every
			/// one has Invalidate set; the first false ends the loop. Example: (true, true) gives
			/// true, (true, false) gives false, and no attribute gives false.
			/// </summary>
			public bool InvalidateOnChanged
			{
				get
				{
					if ( !isInvalidateOnChangedDetermined ) 
					{
						isInvalidateOnChangedDetermined = true;
						invalidateOnChanged = false;
						if ( property != null ) 
						{
							object[] atts = property.GetCustomAttributes( typeof ( InvalidateOnChangedAttribute ), true );
							invalidateOnChanged = atts.Length != 0;
							foreach ( object att in atts ) 
							{
								InvalidateOnChangedAttribute ioca = att as InvalidateOnChangedAttribute;
								if ( ioca != null ) 
								{
									invalidateOnChanged &= ioca.Invalidate;
									if ( !invalidateOnChanged ) 
										break;
								}
							}
						}
					}
					return invalidateOnChanged;
				}
			}

			/// <summary>
			/// Applies the same rule to InvalidateOnChanging attributes.
			/// </summary>
			public bool InvalidateOnChanging
			{
				get
				{
					if ( !isInvalidateOnChangingDetermined ) 
					{
						isInvalidateOnChangingDetermined = true;
						invalidateOnChanging = false;
						if ( property != null ) 
						{
							object[] atts = property.GetCustomAttributes( typeof ( InvalidateOnChangingAttribute ), true );
							invalidateOnChanging = atts.Length != 0;
							foreach ( object att in atts ) 
							{
								InvalidateOnChangingAttribute ioca = att as InvalidateOnChangingAttribute;
								if ( ioca != null ) 
								{
									invalidateOnChanging &= ioca.Invalidate;
									if ( !invalidateOnChanging ) 
										break;
								}
							}
						}
					}
					return invalidateOnChanging;
				}
			}

			private static Hashtable TypePropertiesInvalidationAttributes = new Hashtable();
		}
	}
}
