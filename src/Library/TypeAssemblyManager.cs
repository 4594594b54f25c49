/*
 * Registry component that keeps the system's element type assemblies in a dictionary keyed by
 * assembly name. It persists them as TypeAssembly child nodes of an XML node. LoadFromNode
 * rebuilds the dictionary from XML, and SaveToNode writes it back after emptying the node.
 * GetCustomElementTypes and GetTemplateInstanceTypes build a fresh collection on each call by
 * letting every assembly add its types. Owner and RegistryFolder are plain settable values, and
 * listeners learn of changes through DirtyNotification, which RaiseDirtyNotificationEvent
 * triggers.
 */
namespace IxdaLio.DrariRix.Library
{
	using System;
	using System.Xml;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Collections;
	using IxdaLio.Registrar;
	using IxdaLio.Utility;

	/// <summary>
	/// Type Assembly Manager class.
	/// </summary>
	[Description("Type Assembly Manager class.")]
	public class TypeAssemblyManager : IRegistryComponent
	{
		#region Constructors, destructor, and Load

		[Description("Constructor.")]
		public TypeAssemblyManager()
		{
			// The dictionary is created once and receives this manager. LoadFromNode clears it
			// rather than replacing it, so a reference taken from TypeAssemblies stays current.
			this.typeAssemblies = new ElementTypeAssemblyDictionary(this);
		}

		#endregion

		#region Public methods and properties

		[Description("Gets the custom element types for the entire system.")]
		public CustomElementTypeCollection GetCustomElementTypes()
		{
			// Each ElementTypeAssembly appends its own types to this collection. Dictionary values
			// that are not ElementTypeAssembly instances fail the as-cast and are skipped.
			CustomElementTypeCollection customElementTypes = new CustomElementTypeCollection();
			
			foreach (DictionaryEntry tmpEntry in typeAssemblies)
			{
				ElementTypeAssembly tmpAssembly = tmpEntry.Value as ElementTypeAssembly;

				if (tmpAssembly != null)
					tmpAssembly.AddCustomElementTypes(customElementTypes);
			}

			return customElementTypes;
		}

		[Description("Gets the template instance types for the entire system.")]
		public TemplateInstanceTypeCollection GetTemplateInstanceTypes()
		{
			// Built the same way as GetCustomElementTypes: a new collection filled by each
			// assembly in turn.
			TemplateInstanceTypeCollection templateInstanceTypes = new TemplateInstanceTypeCollection();
			
			foreach (DictionaryEntry tmpEntry in typeAssemblies)
			{
				ElementTypeAssembly tmpAssembly = tmpEntry.Value as ElementTypeAssembly;

				if (tmpAssembly != null)
					tmpAssembly.AddTemplateInstanceTypes(templateInstanceTypes);
			}

			return templateInstanceTypes;
		}

		[Description("Loads the registry component from the given XML node.")]
		public void LoadFromNode(XmlNode node)
		{
			// Clearing first makes loading a full replacement, and child nodes with any name other
			// than TypeAssembly are ignored.
			typeAssemblies.Clear();
			
			foreach (XmlNode tmpAssemblyNode in node.ChildNodes)
			{
				if (tmpAssemblyNode.Name == "TypeAssembly")
				{
					ElementTypeAssembly tmpAssembly = new ElementTypeAssembly();
					tmpAssembly.LoadFromNode(tmpAssemblyNode);
					// The key is AssemblyName, which is known only after the assembly has loaded
					// its node.
					typeAssemblies.Add(tmpAssembly.AssemblyName, tmpAssembly);
				}
			}
		}

		[Description("Saves the registry component to the given XML node.")]
		public void SaveToNode(XmlNode node)
		{
			// RemoveAll also clears the node's attributes, not just its children, so afterwards
			// the node holds only what this loop writes.
			node.RemoveAll();

			foreach (DictionaryEntry tmpEntry in typeAssemblies)
			{
				// The node must belong to a document, because new elements are created through its
				// OwnerDocument.
				XmlNode tmpAssemblyNode = node.OwnerDocument.CreateElement("TypeAssembly");
				(tmpEntry.Value as ElementTypeAssembly).SaveToNode(tmpAssemblyNode);
				node.AppendChild(tmpAssemblyNode);
			}
		}

		#endregion

		#region IRegistryComponent implementation

		[Description("The name for this registry component.")]
		public string Name
		{
			// A fixed name, the same for every instance.
			get {return "TypeAssemblyManager";}
		}

		[Description("The registry folder for the registry component.")]
		public string RegistryFolder
		{
			get {return registryFolder;}
			set {registryFolder = value;}
		}

		[Description("The RegistrationManager owner for this registry component.")]
		public RegistrationManager Owner
		{
			get {return owner;}
			set {owner = value;}
		}

		#endregion

		#region Public properties
		
		[Description("The ElementTypeAssemblyDictionary for this type manager.")]
		public ElementTypeAssemblyDictionary TypeAssemblies
		{
			get {return typeAssemblies;}
		}

		#endregion

		#region DirtyNotification Event, Raise, and Handling

		[Description("The DirtyNotification event for the component.")]
		public event EventHandler DirtyNotification;

		[Description("Raises the DirtyNotification event for the component.")]
		public void RaiseDirtyNotificationEvent()
		{
			OnDirtyNotification(EventArgs.Empty);
		}

		[Description("Internal handling for the DirtyNotification event.")]
		protected virtual void OnDirtyNotification(EventArgs e)
		{
			// Checked for null because invoking an event with no subscribers would throw.
			if (DirtyNotification != null) 
				DirtyNotification(this, e);
		}

		#endregion

		#region Private members
		
		[Description("The registry folder for the registry component.")]
		private string registryFolder;
		[Description("The registration manager that owns this registry component.")]
		private RegistrationManager owner;

		/// <summary>
		/// Keyed by assembly name and filled by LoadFromNode.
		/// </summary>
		[Description("The type assemblies in the system.")]
		private ElementTypeAssemblyDictionary typeAssemblies;
		
		#endregion
	}
}
