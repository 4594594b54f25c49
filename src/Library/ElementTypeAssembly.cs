/*
 * Describes one .NET assembly as two sets of types: custom element types and template instance
 * types. The sets are filled either by reflecting over the assembly's Element subclasses in
 * LoadFromAssembly or from XML in LoadFromNode. SaveToNode writes them back in the same layout
 * that LoadFromNode reads. Both sets are dictionaries keyed by each type's TypeName, and each is
 * given this object when it is constructed. ElementTypeAssemblyDictionary holds these objects by
 * name for a TypeAssemblyManager. Its insert, set, remove and clear hooks keep each stored item's
 * Owner pointing at that manager, and it raises the manager's dirty notification after each
 * completed change.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using IxdaLio.ToolBox;
using IxdaLio.ToolBox.Utility;
using IxdaLio.Serialization;
using IxdaLio.Utility;

namespace IxdaLio.DrariRix.Library
{
	[Description("Element Type Assembly class.")]
	public class ElementTypeAssembly
			: object
	{
		/// <summary>
		/// Keyed by CustomElementType.TypeName; it is filled by LoadFromAssembly or
		/// LoadElementTypes and copied out by AddCustomElementTypes.
		/// </summary>
		[Description("The dictionary of element types in this assembly.")]
		private CustomElementTypeDictionary elementTypes;
		[Description("The dictionary of instance types in this assembly.")]
		private TemplateInstanceTypeDictionary instanceTypes;
		[Description("The assembly name for the type assembly.")]
		private string assemblyName = "unknown";
		[Description("The assembly version.")]
		private string assemblyVersion = "0.0.0.0";
		[Description("The friendly name for the type assembly.")]
		private string friendlyName = "unknown";
		/// <summary>
		/// Not set by this class: ElementTypeAssemblyDictionary assigns it when this object is
		/// stored and resets it to null when it is removed, cleared or overwritten.
		/// </summary>
		[Description("The type assembly manager that owns this type assembly.")]
		private TypeAssemblyManager owner;

		[Description("Constructor.")]
		public ElementTypeAssembly()
			: base()
		{
			// Both dictionaries receive this object, so each one is tied to the assembly that
			// created it for its whole life.
			instanceTypes = new TemplateInstanceTypeDictionary(this);
			elementTypes = new CustomElementTypeDictionary(this);
		}

		[Description("Adds the element types in this assembly to the collection.")]
		public void AddCustomElementTypes( CustomElementTypeCollection elementTypes )
		{
			// The parameter shares the field's name, so "this." selects the source dictionary and
			// the bare name the caller's target collection; entries are appended to the target
			// without clearing it.
			foreach (DictionaryEntry de in this.elementTypes)
			{
				elementTypes.Add( (de.Value as CustomElementType) );
			}
		}

		[Description("Adds the instance types in this assembly to the collection.")]
		public void AddTemplateInstanceTypes(TemplateInstanceTypeCollection instanceTypes)
		{
			foreach (DictionaryEntry de in this.instanceTypes)
			{
				instanceTypes.Add((de.Value as TemplateInstanceType));
			}
		}

		[Description("Gets the assembly title for the given assembly.")]
		private static string GetAssemblyTitle( Assembly assembly )
		{
			// The lookup ignores inherited attributes. If the assembly has no
			// AssemblyTitleAttribute, the title falls back to the simple assembly name, so an
			// untitled assembly gets its file-style name as its friendly name.
			object[] attribs = assembly.GetCustomAttributes( typeof(AssemblyTitleAttribute), false );
			if (attribs.Length == 0)
			{
				return assembly.GetName().Name;
			}
			return (attribs[0] as AssemblyTitleAttribute).Title;
		}

		[Description("Gets the 'IsElementType' flag from the custom attributes.")]
		private static bool IsCustomElementType( Type type )
		{
			// With inherit false, only an attribute declared on the type itself counts. A subclass
			// of an attributed type is not picked up unless it carries its own attribute, and an
			// attribute whose flag is false opts the type out explicitly.
			object[] typeAttribs = type.GetCustomAttributes( typeof(CustomElementTypeAttribute), false );
			if (typeAttribs.Length == 0)
			{
				return false;
			}
			return (typeAttribs[0] as CustomElementTypeAttribute).IsElementType;
		}

		[Description("Gets the 'IsInstanceType' flag from the custom attributes.")]
		private static bool IsTemplateInstanceType( Type type )
		{
			object[] typeAttribs = type.GetCustomAttributes( typeof(TemplateInstanceTypeAttribute), false );
			if (typeAttribs.Length == 0)
			{
				return false;
			}
			return (typeAttribs[0] as TemplateInstanceTypeAttribute).IsInstanceType;
		}

		[Description("Loads all the element types.")]
		private void LoadElementTypes( XmlNode parentNode )
		{
			// The dictionary is emptied first, so after loading it holds only the ElementType
			// children of this node; children with any other name are skipped.
			elementTypes.Clear();

			foreach (XmlNode node in parentNode.ChildNodes)
			{
				if (node.Name == "ElementType")
				{
					CustomElementType elementType = new CustomElementType();
					elementType.LoadFromNode( node );
					elementTypes.Add( elementType.TypeName, elementType );
				}
			}
		}

		[Description("Loads the type assembly from an assembly object.")]
		public void LoadFromAssembly( Assembly assembly, IResultOutput resultOutput )
		{
			// The name, title and version are set before the types are scanned, so they stay
			// updated even when GetTypes fails below and no types are registered.
			AssemblyName assemblyName = assembly.GetName();
			this.assemblyName = assemblyName.Name;
			this.friendlyName = ElementTypeAssembly.GetAssemblyTitle(assembly);
			this.assemblyVersion = assemblyName.Version.ToString();

			Type[] types = null;
			try
			{
				// If any type fails to load, GetTypes throws and the method returns without
				// scanning. Neither dictionary is cleared in that case, so it keeps whatever it
				// held before.
				types = assembly.GetTypes();
			}
			catch
			{
				// Ignore exceptions caused by loading data types.
				return;
			}
			foreach (Type type in types)
			{
				// IsSubclassOf is true only for strict subclasses, so Element itself never
				// qualifies. This check is independent of the one below, so a type flagged both
				// ways is registered in both dictionaries.
				if (type.IsSubclassOf(typeof(Element)) && ElementTypeAssembly.IsTemplateInstanceType(type))
				{
					// GetConstructor(Type.EmptyTypes) finds only a public parameterless instance
					// constructor. A type that lacks one is reported as a warning (when
					// resultOutput is non-null) and is not registered.
					if (type.GetConstructor(Type.EmptyTypes) != null)
					{
						if (resultOutput != null)
						{
							resultOutput.OutputResult(ResultOutputType.Information, string.Format("Found TemplateInstanceType Element type: {0}", type.Name));
						}
						TemplateInstanceType instanceType = new TemplateInstanceType();
						instanceType.LoadFromType(type);
						// An entry with the same TypeName is removed and then added again, so a
						// rescan replaces it. Entries with other names from earlier loads remain,
						// because the dictionaries are not cleared here.
						if (this.instanceTypes.Contains( instanceType.TypeName))
						{
							this.instanceTypes.Remove( instanceType.TypeName );
						}
						this.instanceTypes.Add( instanceType.TypeName, instanceType );
					}
					else
					{
						if (resultOutput != null)
						{
							resultOutput.OutputResult(ResultOutputType.Warning, string.Format("Found TemplateInstanceType Element type: {0}, but there are no default constructors", type.Name));
						}
					}
				}
				if (type.IsSubclassOf(typeof(Element)) && ElementTypeAssembly.IsCustomElementType(type))
				{
					if (type.GetConstructor(Type.EmptyTypes) != null)
					{
						if (resultOutput != null)
						{
							resultOutput.OutputResult(ResultOutputType.Information, string.Format("Found CustomElementType Element type: {0}", type.Name));
						}
						CustomElementType elementType = new CustomElementType();
						elementType.LoadFromType(type);
						if (this.elementTypes.Contains( elementType.TypeName))
						{
							this.elementTypes.Remove(elementType.TypeName);
						}
						this.elementTypes.Add(elementType.TypeName, elementType);
					}
					else
					{
						if (resultOutput != null)
						{
							resultOutput.OutputResult(ResultOutputType.Warning, string.Format("Found CustomElementType Element type: {0}, but there are no default constructors", type.Name));
						}
					}
				}
			}
		}

		[Description("Loads the type assembly from an XML node.")]
		public void LoadFromNode( XmlNode node )
		{
			// The Name, FriendlyName and Version attributes must all be present; a missing one
			// makes the Attributes indexer return null, and reading .Value then throws.
			assemblyName = node.Attributes["Name"].Value;
			friendlyName = node.Attributes["FriendlyName"].Value;
			assemblyVersion = node.Attributes["Version"].Value;

			// Emptied up front, so a node without an InstanceTypes child leaves no instance types.
			// The InstanceTypes and ElementTypes children may appear in either order.
			instanceTypes.Clear();

			foreach (XmlNode cn in node.ChildNodes)
			{
				if (cn.Name == "InstanceTypes")
				{
					LoadInstanceTypes( cn );
				}
				else if (cn.Name == "ElementTypes")
				{
					LoadElementTypes( cn );
				}
			}
		}

		[Description("Loads all the instance types.")]
		private void LoadInstanceTypes( XmlNode parentNode)
		{
			instanceTypes.Clear();

			foreach (XmlNode node in parentNode.ChildNodes)
			{
				if (node.Name == "InstanceType")
				{
					TemplateInstanceType type = new TemplateInstanceType();
					type.LoadFromNode( node );
					instanceTypes.Add( type.TypeName, type );
				}
			}
		}

		[Description("Save all the element types.")]
		private void SaveElementTypes( XmlNode parentNode )
		{
			// RemoveAll drops every existing child and attribute, so saving into a reused node
			// replaces its content instead of adding to it.
			parentNode.RemoveAll();

			foreach (DictionaryEntry de in elementTypes)
			{
				XmlNode node = parentNode.OwnerDocument.CreateElement( "ElementType" );
				(de.Value as CustomElementType).SaveToNode(node);
				parentNode.AppendChild( node );
			}
		}

		[Description("Save all the instance types.")]
		private void SaveInstanceTypes( XmlNode parentNode )
		{
			parentNode.RemoveAll();

			foreach (DictionaryEntry de in instanceTypes)
			{
				XmlNode node = parentNode.OwnerDocument.CreateElement( "InstanceType" );
				(de.Value as TemplateInstanceType).SaveToNode(node);
				parentNode.AppendChild( node );
			}
		}

		[Description("Saves the type assembly to an XML node.")]
		public void SaveToNode( XmlNode node )
		{
			// RemoveAll clears the node first, so the output holds exactly the three attributes
			// followed by the InstanceTypes and ElementTypes children that LoadFromNode expects.
			node.RemoveAll();

			XmlAttribute attrib;
			attrib = node.OwnerDocument.CreateAttribute( "Name" );
			attrib.Value = assemblyName;
			node.Attributes.Append( attrib );

			attrib = node.OwnerDocument.CreateAttribute( "FriendlyName" );
			attrib.Value = friendlyName;
			node.Attributes.Append( attrib );

			attrib = node.OwnerDocument.CreateAttribute( "Version" );
			attrib.Value = assemblyVersion;
			node.Attributes.Append( attrib );

			// These locals are XmlNodes that share the field names; SaveInstanceTypes and
			// SaveElementTypes read the dictionary fields themselves.
			XmlNode instanceTypes = node.OwnerDocument.CreateElement("InstanceTypes");
			SaveInstanceTypes( instanceTypes );
			node.AppendChild( instanceTypes);

			XmlNode elementTypes = node.OwnerDocument.CreateElement("ElementTypes");
			SaveElementTypes( elementTypes );
			node.AppendChild( elementTypes);
		}

		[Description("The assembly name for the type assembly.")]
		public string AssemblyName
		{
			get	{ return assemblyName;	}
		}

		[Description("The assembly version.")]
		public string AssemblyVersion
		{
			get	{ return assemblyVersion;	}
		}

		[Description("The dictionary of element types in this assembly.")]
		public CustomElementTypeDictionary ElementTypes
		{
			// Returns the live dictionary, so changes made through this property change this
			// assembly's types directly.
			get	{ return elementTypes;	}
		}

		[Description("The friendly name for the type assembly.")]
		public string FriendlyName
		{
			get	{ return friendlyName;	}
		}

		[Description("The dictionary of instance types in this assembly.")]
		public TemplateInstanceTypeDictionary InstanceTypes
		{
			get	{ return instanceTypes;	}
		}

		[Description("The TypeAssemblyManager that owns this type assembly.")]
		public TypeAssemblyManager Owner
		{
			get	{ return owner;	}
			set	{ owner = value;	}
		}
	};

	[Description("Template Type Assembly Dictionary class.")]
	public sealed class ElementTypeAssemblyDictionary
			: DictionaryBase
	{
		/// <summary>
		/// RaiseDirtyNotificationEvent is called on this owner after every completed change, so it
		/// must be non-null before the first Add, set, Remove or Clear.
		/// </summary>
		[Description("The type assembly manager which owns this dictionary.")]
		private TypeAssemblyManager owner;

		[Description("Constructor.")]
		public ElementTypeAssemblyDictionary( TypeAssemblyManager owner )
		{
			this.owner = owner;
		}

		[Description("Add a type assembly.")]
		public void Add( string name, ElementTypeAssembly typeAssembly )
		{
			// DictionaryBase stores entries in a Hashtable, so adding a name that already exists
			// throws; use the indexer to replace an entry.
			this.Dictionary.Add( name, typeAssembly);
		}

		[Description("Check for a type assembly.")]
		public bool Contains( string name )
		{
			return this.Dictionary.Contains( name);
		}

		[Description("Handle the clear event.")]
		protected override void OnClear()
		{			
			// Clear on each item.
			foreach (DictionaryEntry de in Dictionary)
			{
				ElementTypeAssembly ta = de.Value as ElementTypeAssembly;
				if (ta != null)
				{
					// Remove the context property.
					ta.Owner = null;
				}
			}
			// Owners are detached while the entries are still present, because base.OnClear runs
			// before the entries are removed.
			base.OnClear();
		}

		[Description("Handle the clear complete event.")]
		protected override void OnClearComplete()
		{
			// A Clear raises one notification, not one per entry.
			base.OnClearComplete();
		
			// Notify parent if appropriate.
			owner.RaiseDirtyNotificationEvent();
		}

		[Description("Handle the insert event.")]
		protected override void OnInsert( object key, object item )
		{
			// OnInsert runs before the entry is stored, so the item already has its Owner set by
			// the time OnInsertComplete notifies the manager.
			base.OnInsert( key, item );

			// Set the context property.
			ElementTypeAssembly ta = item as ElementTypeAssembly;
			if (ta != null)
			{
				ta.Owner = owner;
			}
		}

		[Description("Handle the insert complete event.")]
		protected override void OnInsertComplete( object key, object item )
		{
			base.OnInsertComplete( key, item );
		
			// Notify parent if appropriate.
			owner.RaiseDirtyNotificationEvent();
		}

		[Description("Handle the remove event.")]
		protected override void OnRemove( object key, object item )
		{
			// Remove the context property.
			ElementTypeAssembly ta = item as ElementTypeAssembly;
			if (ta != null)
			{
				ta.Owner = null;
			}

			base.OnRemove( key, item );
		}

		[Description("Handle the remove complete event.")]
		protected override void OnRemoveComplete( object key, object item )
		{
			base.OnRemoveComplete( key, item );

			// Notify parent if appropriate.
			owner.RaiseDirtyNotificationEvent();
		}

		[Description("Handle the set event.")]
		protected override void OnSet( object key, object oldItem, object newItem )
		{
			// Remove the context property of the item being overwritten.
			ElementTypeAssembly ta = oldItem as ElementTypeAssembly;
			if (ta != null)
			{
				ta.Owner = null;
			}

			base.OnSet( key, oldItem, newItem );

			// Assign the context property for the new item (also need to set it again
			// in case the old type was identical to the new type).
			ta = newItem as ElementTypeAssembly;
			if (ta != null)
			{
				ta.Owner = owner;
			}
		}

		[Description("Handle the set complete event.")]
		protected override void OnSetComplete( object key, object oldItem, object newItem )
		{
			// A replacement through the indexer also raises one dirty notification.
			base.OnSetComplete( key, oldItem, newItem );

			// Notify parent if appropriate.
			owner.RaiseDirtyNotificationEvent();
		}

		[Description("Remove a type assembly.")]
		public void Remove(string name)
		{
			this.Dictionary.Remove( name );
		}

		[Description("Removes type assemblies by prefix.")]
		public void RemoveByPrefix(string prefix)
		{
			// Matching keys are collected first because removing entries while enumerating the
			// dictionary would throw an InvalidOperationException.
			ArrayList prefixedKeysToRemove = new ArrayList();

			foreach (DictionaryEntry de in this.Dictionary)
			{
				// The comparison is case- and culture-sensitive. For example, the prefix "Foo."
				// matches "Foo.A" and "Foo.B" but not "foo.C".
				if ((de.Key as string).StartsWith(prefix))
				{
					prefixedKeysToRemove.Add((de.Key as string));
				}
			}

			foreach (string key in prefixedKeysToRemove)
			{
				// Each removal goes through OnRemove and OnRemoveComplete, so every matching entry
				// has its Owner cleared and raises its own dirty notification.
				this.Dictionary.Remove( key );
			}
		}

		[Description("The ElementTypeAssembly at a specified name.")]
		public ElementTypeAssembly this[string name]
		{
			// An unknown name returns null rather than throwing. The setter either replaces an
			// existing entry through the set hooks or adds a new one.
			get	{ return this.Dictionary[name] as ElementTypeAssembly;	}
			set	{ this.Dictionary[name] = value;	}
		}
	};
}
