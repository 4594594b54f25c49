// A small working replacement of the maker's IxdaLio.Registrar library, written from its callers.
namespace IxdaLio.Registrar
{
	using System;
	using System.Collections;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using System.Xml;

	/// <summary>
	/// Keeps a registry of components per folder, stored in an XML file in that folder.
	/// Each component is written as
	/// <c>&lt;Component Name="..." Type="..."&gt;&lt;Name&gt;...&lt;/Name&gt;&lt;/Component&gt;</c>
	/// and the file is saved again whenever a component reports a change.
	/// </summary>
	public sealed class RegistrationManager
	{
		/// <summary>The name of the registry file kept in each folder.</summary>
		public const string RegistryFileName = "IxdaLio.Registry.xml";

		private const string RootElement = "Registry";
		private const string ComponentElement = "Component";

		/// <summary>The managers already loaded, keyed by full folder path.</summary>
		private static readonly Hashtable managers = new Hashtable(StringComparer.OrdinalIgnoreCase);
		private static readonly object syncRoot = new object();

		private readonly string folder;
		private readonly RegistryComponentCollection components = new RegistryComponentCollection();
		/// <summary>Component nodes whose type could not be found; kept so a save does not lose them.</summary>
		private readonly ArrayList unresolvedNodes = new ArrayList();
		private readonly EventHandler dirtyHandler;

		private RegistrationManager(string folder)
		{
			this.folder = folder;
			this.dirtyHandler = new EventHandler(OnComponentDirty);
			Load();
		}

		/// <summary>The folder this registry belongs to.</summary>
		public string Folder
		{
			get { return folder; }
		}

		/// <summary>The full path of the registry file.</summary>
		public string RegistryFile
		{
			get { return Path.Combine(folder, RegistryFileName); }
		}

		/// <summary>The components of this registry.</summary>
		public RegistryComponentCollection Components
		{
			get { return components; }
		}

		/// <summary>
		/// Gets the components registered for the given folder, loading the folder's registry file
		/// the first time. Index the result by component name; a missing name gives null.
		/// </summary>
		public static RegistryComponentCollection GetRegistryComponents(string folder)
		{
			return GetManager(folder).components;
		}

		/// <summary>
		/// Adds (or replaces, by name) a component in the registry of the given folder and saves the registry.
		/// </summary>
		public static void AddRegistryComponent(string folder, IRegistryComponent component)
		{
			if (component == null)
				throw new ArgumentNullException("component");
			RegistrationManager manager = GetManager(folder);
			lock (syncRoot)
			{
				IRegistryComponent previous = manager.components[component.Name];
				if (previous != null && previous != component)
					previous.DirtyNotification -= manager.dirtyHandler;
				component.RegistryFolder = manager.folder;
				component.Owner = manager;
				if (previous != component)
					component.DirtyNotification += manager.dirtyHandler;
				manager.components.Set(component);
				manager.Save();
			}
		}

		/// <summary>Gets the manager of the given folder.</summary>
		public static RegistrationManager GetManager(string folder)
		{
			if (folder == null)
				throw new ArgumentNullException("folder");
			string key = Path.GetFullPath(folder.Length == 0 ? "." : folder);
			lock (syncRoot)
			{
				RegistrationManager manager = managers[key] as RegistrationManager;
				if (manager == null)
				{
					manager = new RegistrationManager(key);
					managers[key] = manager;
				}
				return manager;
			}
		}

		/// <summary>Writes every component to the registry file.</summary>
		public void Save()
		{
			lock (syncRoot)
			{
				XmlDocument document = new XmlDocument();
				document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
				XmlElement root = document.CreateElement(RootElement);
				document.AppendChild(root);

				foreach (IRegistryComponent component in components)
				{
					XmlElement componentNode = document.CreateElement(ComponentElement);
					componentNode.SetAttribute("Name", component.Name);
					componentNode.SetAttribute("Type", component.GetType().AssemblyQualifiedName);
					XmlElement dataNode = document.CreateElement(XmlConvert.EncodeLocalName(component.Name));
					componentNode.AppendChild(dataNode);
					component.SaveToNode(dataNode);
					root.AppendChild(componentNode);
				}
				foreach (XmlNode unresolved in unresolvedNodes)
				{
					if (!components.Contains(((XmlElement)unresolved).GetAttribute("Name")))
						root.AppendChild(document.ImportNode(unresolved, true));
				}

				try
				{
					if (!Directory.Exists(folder))
						Directory.CreateDirectory(folder);
					string tempFile = RegistryFile + ".tmp";
					document.Save(tempFile);
					if (File.Exists(RegistryFile))
						File.Delete(RegistryFile);
					File.Move(tempFile, RegistryFile);
				}
				catch (IOException ex)
				{
					Trace.WriteLine("Registry not saved: " + ex.Message);
				}
				catch (UnauthorizedAccessException ex)
				{
					Trace.WriteLine("Registry not saved: " + ex.Message);
				}
			}
		}

		private void Load()
		{
			if (!File.Exists(RegistryFile))
				return;

			XmlDocument document = new XmlDocument();
			try
			{
				document.Load(RegistryFile);
			}
			catch (XmlException ex)
			{
				Trace.WriteLine("Registry not read: " + ex.Message);
				return;
			}
			if (document.DocumentElement == null || document.DocumentElement.Name != RootElement)
				return;

			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				XmlElement componentNode = node as XmlElement;
				if (componentNode == null || componentNode.Name != ComponentElement)
					continue;

				IRegistryComponent component = CreateComponent(componentNode.GetAttribute("Type"));
				XmlElement dataNode = null;
				foreach (XmlNode child in componentNode.ChildNodes)
				{
					if (child is XmlElement)
					{
						dataNode = (XmlElement)child;
						break;
					}
				}
				if (component == null || dataNode == null)
				{
					unresolvedNodes.Add(componentNode.CloneNode(true));
					continue;
				}

				component.RegistryFolder = folder;
				component.Owner = this;
				component.LoadFromNode(dataNode);
				// Hooked after loading, so the load itself does not rewrite the file.
				component.DirtyNotification += dirtyHandler;
				components.Set(component);
			}
		}

		private static IRegistryComponent CreateComponent(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
				return null;

			Type type = null;
			try
			{
				type = Type.GetType(typeName, false);
			}
			catch (Exception)
			{
				type = null;
			}
			if (type == null)
			{
				// Fall back to the assemblies already loaded, by full type name.
				string fullName = typeName.Split(',')[0].Trim();
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					type = assembly.GetType(fullName, false);
					if (type != null)
						break;
				}
			}
			if (type == null || !typeof(IRegistryComponent).IsAssignableFrom(type))
				return null;

			ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
			if (constructor == null)
				return null;
			return constructor.Invoke(new object[0]) as IRegistryComponent;
		}

		private void OnComponentDirty(object sender, EventArgs e)
		{
			Save();
		}
	}
}
