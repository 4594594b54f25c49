using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;

namespace IxdaLio.DrariRix.Library
{
	/// <summary>
	/// This class is used to manage element types that are provided by
	/// custom assemblies.  The CustomElementTypes attached to the library
	/// will supply the custom element types to the element type editor.
	/// </summary>
	public class CustomElementType
	{
		#region Variables
		/// <summary>
		/// The element type name.
		/// </summary>
		[System.ComponentModel.Description("The element type name.")]
		private string elementType = "";

		/// <summary>
		/// The friendly name for the element type.
		/// </summary>
		[System.ComponentModel.Description("The friendly name for the element type.")]
		private string friendlyName = "unknown";

		/// <summary>
		/// The element type assembly that owns this custom element type.
		/// </summary>
		[System.ComponentModel.Description("The element type assembly that owns this custom element type.")]
		private ElementTypeAssembly owner = null;

		/// <summary>
		/// The type name for the element type.
		/// </summary>
		[System.ComponentModel.Description("The type name for the element type.")]
		private string typeName = "unknown";
		#endregion

		#region Internal Methods
		/// <summary>
		/// Gets the friendly name for the type from the custom attributes.
		/// </summary>
		/// <param name="type">The type to query.</param>
		/// <returns>The friendly name for the type.</returns>
		[System.ComponentModel.Description("Gets the friendly name for the type from the custom attributes.")]
		private static string GetTypeFriendlyName(Type type)
		{
			// inherit is false here: the attribute must sit on the type itself, not on a base
			// class.
			object [] attributes = type.GetCustomAttributes(typeof(CustomElementTypeAttribute), false);
			if (attributes.Length == 0)
			{
				// Without the attribute, the full type name stands in as the friendly name.
				return type.FullName;
			}
			// The attribute's FriendlyName is returned as is, even when it is an empty string.
			return ((CustomElementTypeAttribute)attributes[0]).FriendlyName;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Gets the 'IsElementType' flag from the custom attributes.
		/// </summary>
		/// <param name="type">The type to query.</param>
		/// <returns>The 'IsElementType' flag for the type.</returns>
		[System.ComponentModel.Description("Gets the 'IsElementType' flag from the custom attributes.")]
		private static bool IsCustomElementType(Type type)
		{
			object [] attributes = type.GetCustomAttributes(typeof(CustomElementTypeAttribute), false);
			if (attributes.Length == 0)
			{
				// A type without the attribute is never treated as a custom element type.
				return false;
			}
			return ((CustomElementTypeAttribute)attributes[0]).IsElementType;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Loads an element type from an XML node.
		/// </summary>
		/// <param name="node">The node from which to load the element type.</param>
		[System.ComponentModel.Description("Loads an element type from an XML node.")]
		public void LoadFromNode(XmlNode node)
		{
			// All three attributes must be present; a missing one makes the indexer return null,
			// and reading Value then throws.
			typeName = node.Attributes["Name"].Value;
			friendlyName = node.Attributes["FriendlyName"].Value;
			elementType = node.Attributes["Type"].Value;
		}

		/// <summary>
		/// Loads the type information from the custom element type.
		/// </summary>
		/// <param name="type">The type from which to extract type information.</param>
		[System.ComponentModel.Description("Loads the type information from the custom element type.")]
		public void LoadFromType(Type type)
		{
			// A type is accepted only when its own CustomElementTypeAttribute has IsElementType
			// set to true.
			if (!IsCustomElementType(type))
			{
				throw new Exception("This type is not a custom element type");
			}
			// TypeName holds the short name and ElementType holds the full name; the editor relies
			// on the full name to load the type.
			typeName = type.Name;
			friendlyName = GetTypeFriendlyName(type);
			elementType = type.FullName;
		}

		/// <summary>
		/// Saves an element type to an XML node.
		/// </summary>
		/// <param name="node">The node to which to save the element type.</param>
		[System.ComponentModel.Description("Saves an element type to an XML node.")]
		public void SaveToNode(XmlNode node)
		{
			// RemoveAll clears existing attributes and child nodes first, so saving twice to the
			// same node leaves no stale values behind.
			node.RemoveAll();

			// The attribute names must match the ones LoadFromNode reads.
			XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute("Name");
			nameAttribute.Value = typeName;
			node.Attributes.Append(nameAttribute);

			XmlAttribute friendlyAttribute = node.OwnerDocument.CreateAttribute("FriendlyName");
			friendlyAttribute.Value = friendlyName;
			node.Attributes.Append(friendlyAttribute);

			XmlAttribute typeAttribute = node.OwnerDocument.CreateAttribute("Type");
			typeAttribute.Value = elementType;
			node.Attributes.Append(typeAttribute);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The type name for this type element.
		/// </summary>
		[System.ComponentModel.Description("The type name for this type element.")]
		public string ElementType
		{
			// This returns the full type name, despite the property name.
			get { return elementType; }
		}

		/// <summary>
		/// The friendly name for this type element.
		/// </summary>
		[System.ComponentModel.Description("The friendly name for this type element.")]
		public string FriendlyName
		{
			get { return friendlyName; }
		}

		/// <summary>
		/// The ElementTypeAssembly that owns this element type.
		/// </summary>
		[System.ComponentModel.Description("The ElementTypeAssembly that owns this element type.")]
		public ElementTypeAssembly Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		/// <summary>
		/// The type name for this type element.
		/// </summary>
		[System.ComponentModel.Description("The type name for this type element.")]
		public string TypeName
		{
			get { return typeName; }
		}
		#endregion
	}

	/// <summary>
	/// This class is used to mark derived element classes as custom element types.
	/// </summary>
	[System.ComponentModel.Description("This class is used to mark derived element classes as custom element types.")]
	[AttributeUsage(AttributeTargets.Class)]
	public class CustomElementTypeAttribute : System.Attribute
	{
		#region Variables
		/// <summary>
		/// The author for the instance type.
		/// </summary>
		[System.ComponentModel.Description("The author for the instance type.")]
		private string author;

		/// <summary>
		/// The company for the instance type.
		/// </summary>
		[System.ComponentModel.Description("The company for the instance type.")]
		private string company;

		/// <summary>
		/// The friendly name for the instance type.
		/// </summary>
		[System.ComponentModel.Description("The friendly name for the instance type.")]
		private string friendlyName;

		/// <summary>
		/// The 'is element type' flag.
		/// </summary>
		[System.ComponentModel.Description("The 'is element type' flag.")]
		private bool isElementType;
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		[System.ComponentModel.Description("Constructor.")]
		public CustomElementTypeAttribute()
		{
			friendlyName = "";
			author = "";
			company = "";
			// An attribute applied with no arguments marks its class as an element type, with
			// empty strings for the other values.
			isElementType = true;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[System.ComponentModel.Description("Constructor.")]
		public CustomElementTypeAttribute(bool isElementType)
		{
			friendlyName = "";
			author = "";
			company = "";
			this.isElementType = isElementType;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[System.ComponentModel.Description("Constructor.")]
		public CustomElementTypeAttribute(string friendlyName)
		{
			// Every constructor sets all four fields, so fields a constructor does not take keep
			// empty strings rather than null.
			this.friendlyName = "";
			author = "";
			company = "";
			this.isElementType = true;
			this.friendlyName = friendlyName;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[System.ComponentModel.Description("Constructor.")]
		public CustomElementTypeAttribute(bool isElementType, string friendlyName)
		{
			this.friendlyName = "";
			author = "";
			company = "";
			this.isElementType = isElementType;
			this.friendlyName = friendlyName;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[System.ComponentModel.Description("Constructor.")]
		public CustomElementTypeAttribute(string friendlyName, string author)
		{
			this.friendlyName = "";
			this.author = "";
			company = "";
			this.isElementType = true;
			this.friendlyName = friendlyName;
			this.author = author;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[System.ComponentModel.Description("Constructor.")]
		public CustomElementTypeAttribute(bool isElementType, string friendlyName, string author)
		{
			this.friendlyName = "";
			this.author = "";
			company = "";
			this.isElementType = isElementType;
			this.friendlyName = friendlyName;
			this.author = author;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[System.ComponentModel.Description("Constructor.")]
		public CustomElementTypeAttribute(string friendlyName, string author, string company)
		{
			this.friendlyName = "";
			this.author = "";
			this.company = "";
			this.isElementType = true;
			this.friendlyName = friendlyName;
			this.author = author;
			this.company = company;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[System.ComponentModel.Description("Constructor.")]
		public CustomElementTypeAttribute(bool isElementType, string friendlyName, string author, string company)
		{
			this.friendlyName = "";
			this.author = "";
			this.company = "";
			this.isElementType = isElementType;
			this.friendlyName = friendlyName;
			this.author = author;
			this.company = company;
		}

		/// <summary>
		/// The author for the instance type.
		/// </summary>
		[System.ComponentModel.Description("The author for the instance type.")]
		public string Author
		{
			get { return author; }
		}

		/// <summary>
		/// The company for the instance type.
		/// </summary>
		[System.ComponentModel.Description("The company for the instance type.")]
		public string Company
		{
			get { return company; }
		}

		/// <summary>
		/// The friendly name for the instance type.
		/// </summary>
		[System.ComponentModel.Description("The friendly name for the instance type.")]
		public string FriendlyName
		{
			get { return friendlyName; }
		}

		/// <summary>
		/// The 'is element type' flag for this attribute.
		/// </summary>
		[System.ComponentModel.Description("The 'is element type' flag for this attribute.")]
		public bool IsElementType
		{
			get { return isElementType; }
		}
	}

	/// <summary>
	/// Custom Element Type Collection class
	/// </summary>
	[System.ComponentModel.Description("Custom Element Type Collection class")]
	public sealed class CustomElementTypeCollection : CollectionBase
	{
		#region Methods
		/// <summary>
		/// Add a element type
		/// </summary>
		/// <param name="elementType">Element type to add to the list</param>
		/// <returns>Index in the list you can use to get it later.</returns>
		[System.ComponentModel.Description("Add a element type")]
		public int Add(CustomElementType elementType)
		{
			return List.Add(elementType);
		}

		/// <summary>
		/// Check for a element type
		/// </summary>
		/// <param name="elementType">Element type to check for.</param>
		/// <returns>True if exists, otherwise false.</returns>
		[System.ComponentModel.Description("Check for a element type")]
		public bool Contains(CustomElementType elementType)
		{
			return List.Contains(elementType);
		}

		/// <summary>
		/// Return index of a element type
		/// </summary>
		/// <param name="elementType">Element type to search for.</param>
		/// <returns>Index.</returns>
		[System.ComponentModel.Description("Return index of a element type")]
		public int IndexOf(CustomElementType elementType)
		{
			return List.IndexOf(elementType);
		}

		/// <summary>
		/// Insert a element type
		/// </summary>
		/// <param name="index">Index to insert at.</param>
		/// <param name="elementType">Element type to add.</param>
		[System.ComponentModel.Description("Insert a element type")]
		public void Insert(int index, CustomElementType elementType)
		{
			List.Insert(index, elementType);
		}

		/// <summary>
		/// Remove a element type
		/// </summary>
		/// <param name="elementType">Element type to remove from the list.</param>
		[System.ComponentModel.Description("Remove a element type")]
		public void Remove(CustomElementType elementType)
		{
			List.Remove(elementType);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The CustomElementType at a specified index
		/// </summary>
		[System.ComponentModel.Description("The CustomElementType at a specified index")]
		public CustomElementType this[int index]
		{
			get
			{
				return List[index] as CustomElementType;
			}
			set
			{
				List[index] = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Custom Element Type Descriptor class.
	/// </summary>
	[System.ComponentModel.Description("Custom Element Type Descriptor class.")]
	public class CustomElementTypeDescriptor : IxdaLio.Serialization.IInlineSerialization
	{
		#region Variables
		/// <summary>
		/// The name of the assembly.
		/// </summary>
		[System.ComponentModel.Description("The name of the assembly.")]
		private string assemblyName;

		/// <summary>
		/// The deserializing flag for deserialization.
		/// </summary>
		[System.ComponentModel.Description("The deserializing flag for deserialization.")]
		private bool deserializing;

		/// <summary>
		/// The name of the element.
		/// </summary>
		[System.ComponentModel.Description("The name of the element.")]
		private string elementName;
		
		/// <summary>
		/// The template that owns this type descriptor.
		/// </summary>
		[System.ComponentModel.Description("The template that owns this type descriptor.")]
		private Template owner = null;

		/// <summary>
		/// The name of the type.
		/// </summary>
		[System.ComponentModel.Description("The name of the type.")]
		private string typeName;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		[System.ComponentModel.Description("Constructor.")]
		protected CustomElementTypeDescriptor(IxdaLio.Serialization.StructuredDeserializationArchive archive)
		{
			// Deserialization constructor
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		[System.ComponentModel.Description("Constructor.")]
		public CustomElementTypeDescriptor(string assemblyName, string typeName, string elementName)
		{
			this.assemblyName = assemblyName;
			this.typeName = typeName;
			this.elementName = elementName;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Builds an object from the descriptor.
		/// </summary>
		/// <returns>The constructed object.</returns>
		[System.ComponentModel.Description("Builds an object from the descriptor.")]
		public object BuildObject()
		{
			// The built type needs a public parameterless constructor. Otherwise GetConstructor
			// returns null and the Invoke call throws.
			return BuildType().GetConstructor(Type.EmptyTypes).Invoke(new object[0]);
		}

		/// <summary>
		/// Builds the type from the descriptor.
		/// </summary>
		/// <returns>The constructed type.</returns>
		[System.ComponentModel.Description("Builds the type from the descriptor.")]
		public Type BuildType()
		{
			// Prepare assembly loader to find dependent assembiles
			if (owner != null)
			{
				// The owning template gets a chance to adjust the assembly loader so that
				// dependent assemblies resolve. This is skipped when there is no owner.
				owner.PrepareAssemblyLoader();
			}

			// Attempt to load the assembly
			Assembly a = null;
			try
			{
				// This loads through the framework's AssemblyLoader by the stored assembly name;
				// load failures propagate to the caller.
				a = Utility.AssemblyLoader.Load(AssemblyName);
			}
			finally
			{
				if (owner != null)
				{
					// Restoring in the finally block undoes the preparation even when Load throws.
					owner.RestoreAssemblyLoader();
				}
			}

			// throwOnError is true, so a type name that is not found raises an exception instead
			// of returning null.
			return a.GetType(TypeName, true);
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		/// <param name="archive">The archive to use to deserialize the object.</param>
		[System.ComponentModel.Description("Deserializes the object using the given archive.")]
		public virtual void Deserialize(IxdaLio.Serialization.StructuredDeserializationArchive archive)
		{
			int inlineVersion = archive.ReadVersion(1, 0, 0, 2);
			if (inlineVersion < IxdaLio.Serialization.DottedVersion.BuildVersion(1, 0, 0, 2))
			{
				// Assembly and type names read from the archive pass through TypeMappingHelper in
				// both branches.
				assemblyName = IxdaLio.Serialization.TypeMappingHelper.MapAssemblyFromDundasToBravotor(archive.ReadString());
				typeName = IxdaLio.Serialization.TypeMappingHelper.MapTypeFromDundasToBravotor(archive.ReadString());
				if (inlineVersion < IxdaLio.Serialization.DottedVersion.BuildVersion(1, 0, 0, 1))
				{
					// Older versions use the type name as the element name
					elementName = typeName;
				}
				else
				{
					elementName = archive.ReadString();
				}
			}
			else
			{
				// This branch must read in the same order that Serialize writes: assembly, type,
				// then element name.
				assemblyName = IxdaLio.Serialization.TypeMappingHelper.MapAssemblyFromDundasToBravotor(archive.ReadHashedString());
				typeName = IxdaLio.Serialization.TypeMappingHelper.MapTypeFromDundasToBravotor(archive.ReadHashedString());
				elementName = archive.ReadHashedString();
			}
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		/// <param name="archive">The archive to use to serialize the object.</param>
		[System.ComponentModel.Description("Serializes the object using the given archive.")]
		public virtual void Serialize(IxdaLio.Serialization.StructuredSerializationArchive archive)
		{
			// Serialize always writes the newest version, so newly written data always takes the
			// hashed branch of Deserialize.
			archive.WriteVersion(1, 0, 0, 2);

			archive.WriteHashedString(assemblyName);
			archive.WriteHashedString(typeName);
			archive.WriteHashedString(elementName);
		}

		/// <summary>
		/// Converts the object instance to a human-readable string.
		/// </summary>
		/// <returns>The object instance converted to a string.</returns>
		[System.ComponentModel.Description("Converts the object instance to a human-readable string.")]
		public override string ToString()
		{
			try
			{
				// Building the type runs the full assembly load, so ToString can be slow and touch
				// the loader.
				return BuildType().FullName;
			}
			catch
			{
				// Any load failure is turned into a marker string, so ToString never throws.
				return "**ERROR**";
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// The assembly name for the type descriptor.
		/// </summary>
		[System.ComponentModel.Description("The assembly name for the type descriptor.")]
		public string AssemblyName
		{
			get { return assemblyName; }
		}

		/// <summary>
		/// The deserializing flag for the object.
		/// </summary>
		[
		System.ComponentModel.Description("The deserializing flag for the object."),
		System.ComponentModel.Browsable(false)
		]
		public bool Deserializing
		{
			get { return deserializing; }
			set { deserializing = value; }
		}

		/// <summary>
		/// The element name for the type descriptor.
		/// </summary>
		[System.ComponentModel.Description("The element name for the type descriptor.")]
		public string ElementName
		{
			get { return elementName; }
		}

		/// <summary>
		/// The template that owns this type descriptor.
		/// </summary>
		[System.ComponentModel.Description("The template that owns this type descriptor.")]
		public Template Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		/// <summary>
		/// The type name for the type descriptor.
		/// </summary>
		[System.ComponentModel.Description("The type name for the type descriptor.")]
		public string TypeName
		{
			get { return typeName; }
		}
		#endregion
	}

	/// <summary>
	/// Custom Element Type Dictionary class
	/// </summary>
	[System.ComponentModel.Description("Custom Element Type Dictionary class")]
	public sealed class CustomElementTypeDictionary : DictionaryBase
	{
		#region Variables
		/// <summary>
		/// The element type assembly that owns this dictionary.
		/// </summary>
		[System.ComponentModel.Description("The element type assembly that owns this dictionary.")]
		private ElementTypeAssembly owner;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="owner">The element type assembly that owns this element type.</param>
		[System.ComponentModel.Description("Constructor")]
		public CustomElementTypeDictionary(ElementTypeAssembly owner)
		{
			this.owner = owner;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Add a element type
		/// </summary>
		/// <param name="name">Name under which to store the element type.</param>
		/// <param name="elementType">Element type to add to the list</param>
		[System.ComponentModel.Description("Add a element type")]
		public void Add(string name, CustomElementType elementType)
		{
			Dictionary.Add(name, elementType);
		}

		/// <summary>
		/// Check for a element type
		/// </summary>
		/// <param name="name">Name of the element type to check for.</param>
		/// <returns>True if exists, otherwise false.</returns>
		[System.ComponentModel.Description("Check for a element type")]
		public bool Contains(string name)
		{
			return Dictionary.Contains(name);
		}

		/// <summary>
		/// Handle the clear event
		/// </summary>
		[System.ComponentModel.Description("Handle the clear event")]
		protected override void OnClear()
		{
			// Owner links are cleared while the entries still exist; after base.OnClear runs, the
			// dictionary is empty and the items can no longer be reached.
			foreach (DictionaryEntry entry in Dictionary)
			{
				CustomElementType type = entry.Value as CustomElementType;
				if (type != null)
				{
					type.Owner = null;
				}
			}
			base.OnClear();
		}

		/// <summary>
		/// Handle the clear complete event
		/// </summary>
		[System.ComponentModel.Description("Handle the clear complete event")]
		protected override void OnClearComplete()
		{
			base.OnClearComplete();

			// Notify the library of change
			if (owner.Owner != null)
			{
				owner.Owner.RaiseDirtyNotificationEvent();
			}
		}

		/// <summary>
		/// Handle the insert event
		/// </summary>
		[System.ComponentModel.Description("Handle the insert event")]
		protected override void OnInsert(object key, object item)
		{
			// Ownership is assigned only to CustomElementType items. Entries of other types are
			// stored without an owner.
			base.OnInsert(key, item);

			// Initialize item
			CustomElementType type = item as CustomElementType;
			if (type != null)
			{
				type.Owner = owner;
			}
		}

		/// <summary>
		/// Handle the insert complete event
		/// </summary>
		[System.ComponentModel.Description("Handle the insert complete event")]
		protected override void OnInsertComplete(object key, object item)
		{
			// Dirty notifications are raised only after the change completes and only when the
			// assembly belongs to a library.
			base.OnInsertComplete(key, item);

			// Notify the library of change
			if (owner.Owner != null)
			{
				owner.Owner.RaiseDirtyNotificationEvent();
			}
		}

		/// <summary>
		/// Handle the remove event
		/// </summary>
		[System.ComponentModel.Description("Handle the remove event")]
		protected override void OnRemove(object key, object item)
		{
			// Remove owner from item
			CustomElementType type = item as CustomElementType;
			if (type != null)
			{
				type.Owner = null;
			}

			base.OnRemove(key, item);
		}

		/// <summary>
		/// Handle the remove complete event
		/// </summary>
		[System.ComponentModel.Description("Handle the remove complete event")]
		protected override void OnRemoveComplete(object key, object item)
		{
			base.OnRemoveComplete(key, item);

			// Notify the library of change
			if (owner.Owner != null)
			{
				owner.Owner.RaiseDirtyNotificationEvent();
			}
		}

		/// <summary>
		/// Handle the set event
		/// </summary>
		[System.ComponentModel.Description("Handle the set event")]
		protected override void OnSet(object key, object oldItem, object newItem)
		{
			// Remove owner from item
			CustomElementType type = oldItem as CustomElementType;
			// The replaced item loses its owner before the new one gains it, so an item set over
			// itself ends up owned.
			if (type != null)
			{
				type.Owner = null;
			}

			base.OnSet(key, oldItem, newItem);

			// Add owner to new item
			type = newItem as CustomElementType;
			if (type != null)
			{
				type.Owner = owner;
			}
		}

		/// <summary>
		/// Handle the set complete event
		/// </summary>
		[System.ComponentModel.Description("Handle the set complete event")]
		protected override void OnSetComplete(object key, object oldItem, object newItem)
		{
			base.OnSetComplete(key, oldItem, newItem);
			
			// Notify the library of change
			if (owner.Owner != null)
			{
				owner.Owner.RaiseDirtyNotificationEvent();
			}
		}

		/// <summary>
		/// Remove a element type
		/// </summary>
		/// <param name="name">Name of the element type to remove from the list</param>
		[System.ComponentModel.Description("Remove a element type")]
		public void Remove(string name)
		{
			// Removing a name that is not present does nothing and raises no error.
			Dictionary.Remove(name);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The CustomElementType at a specified name
		/// </summary>
		[System.ComponentModel.Description("The CustomElementType at a specified name")]
		public CustomElementType this[string name]
		{
			get
			{
				return Dictionary[name] as CustomElementType;
			}
			set
			{
				Dictionary[name] = value;
			}
		}
		#endregion
	}
	
	/// <summary>
	/// Custom Element Type Editor class.
	/// </summary>
	[System.ComponentModel.Description("Custom Element Type Editor class.")]
	public class CustomElementTypeEditor : System.Windows.Forms.Form
	{
		#region Variables
		/// <summary>
		/// The Cancel button for the dialog.
		/// </summary>
		[System.ComponentModel.Description("The Cancel button for the dialog.")]
		private System.Windows.Forms.Button cancelButton;

		/// <summary>
		/// Required system component.
		/// </summary>
		[System.ComponentModel.Description("Required system component.")]
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The library database for the custom element.
		/// </summary>
		[System.ComponentModel.Description("The library database for the custom element.")]
		private LibraryDatabase database;

		/// <summary>
		/// The element type tree view.
		/// </summary>
		[System.ComponentModel.Description("The element type tree view.")]
		private System.Windows.Forms.TreeView elementTreeView;

		/// <summary>
		/// The element type label for the dialog.
		/// </summary>
		[System.ComponentModel.Description("The element type label for the dialog.")]
		private System.Windows.Forms.Label elementTypeLabel;

		/// <summary>
		/// The image list for the element type list.
		/// </summary>
		[System.ComponentModel.Description("The image list for the element type list.")]
		private System.Windows.Forms.ImageList imageList;

		/// <summary>
		/// The OK button for the dialog.
		/// </summary>
		[System.ComponentModel.Description("The OK button for the dialog.")]
		private System.Windows.Forms.Button okButton;
		#endregion

		public CustomElementTypeEditor(LibraryDatabase database)
		{
			// Initialize the form components
			InitializeComponent();

			// Record the field values
			this.database = database;

			// Set the images
			this.imageList.Images.Add(new Bitmap(typeof(CustomElementTypeEditor), "Images.Company.png"));
			// Index 0 is the company folder image, matching the ImageIndex used for company nodes.
			// Indices 2 and 3 share the same picture.
			this.imageList.Images.Add(new Bitmap(typeof(CustomElementTypeEditor), "Images.None.png"));
			this.imageList.Images.Add(new Bitmap(typeof(CustomElementTypeEditor), "Images.CustomElementType.png"));
			this.imageList.Images.Add(new Bitmap(typeof(CustomElementTypeEditor), "Images.CustomElementType.png"));
		}

		/// <summary>
		/// Handle the Form's Load event to initialize the dialog.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		[System.ComponentModel.Description("Handle the Form's Load event to initialize the dialog.")]
		private void CustomElementTypeEditor_Load(object sender, System.EventArgs e)
		{
			// Determine if the Type Assembly Manager is present
			TypeAssemblyManager manager = Registrar.RegistrationManager.GetRegistryComponents(System.IO.Path.GetDirectoryName(database.LibraryFilename))["TypeAssemblyManager"] as TypeAssemblyManager;
			// The manager is looked up per library folder and created and registered the first
			// time it is missing.
			if (manager == null)
			{
				// Create a new manager and add it to the registry
				manager = new TypeAssemblyManager();
				Registrar.RegistrationManager.AddRegistryComponent(System.IO.Path.GetDirectoryName(database.LibraryFilename), manager);
			}

			// Get element types
			CustomElementTypeCollection elements = manager.GetCustomElementTypes();

			// Elements should be in this hashtable
			Hashtable companies = new Hashtable();

			// Load attributes
			foreach (CustomElementType type in elements)
			{
				// The argument order maps ElementType (the full name) to the descriptor's type
				// name and TypeName to its element name. type.Owner must be set, or reading
				// AssemblyName throws.
				CustomElementTypeDescriptor descriptor = new CustomElementTypeDescriptor(type.Owner.AssemblyName, type.ElementType, type.TypeName);
				try
				{
					// Get the type
					Type elementType = descriptor.BuildType();
					// inherit is true here, unlike LoadFromType. A type that yields more than one
					// attribute, or none, is rejected.
					object [] attributes = elementType.GetCustomAttributes(typeof(CustomElementTypeAttribute), true);
					if (attributes == null || attributes.Length != 1)
					{
						throw new Exception("Missing custom element type attribute");
					}
					CustomElementTypeAttribute attribute = attributes[0] as CustomElementTypeAttribute;

					// Get the company
					string company = attribute.Company;
					TreeNode parentNode = null;
					// Types are grouped under one top-level node per Company string. Types without
					// a company all share a node with empty text.
					if (companies.ContainsKey(company))
					{
						parentNode = companies[company] as TreeNode;
					}
					else
					{
						parentNode = new TreeNode(company);
						parentNode.ImageIndex = 0;
						parentNode.SelectedImageIndex = 0;
						elementTreeView.Nodes.Add(parentNode);
						companies.Add(company, parentNode);
					}

					// Add the custom element type based to the company node
					ElementTypeNode node = new ElementTypeNode(type);
					parentNode.Nodes.Add(node);
				}
				catch ( System.IO.FileNotFoundException ex )
				{
					// A missing dependent assembly gets a message naming the file, then the loop
					// moves on to the next type.
					MessageBox.Show(
						"Could not build the custom element type " + type.FriendlyName + "\n\n" +
						ex.Message + "\n\n" + 
						"The " + ex.FileName + " assembly must be in the application's folder",
						"Error loading custom element type",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error
						);
				}
				catch (Exception ex)
				{
					// Any other failure shows a message for this type only; the remaining types
					// still load.
					MessageBox.Show(
						"Could not build the custom element type " + type.FriendlyName + "\n\n" +
						 ex.Message,
						"Error loading custom element type",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error
						);
				}
				finally
				{
					// The tree is re-sorted after every type, including ones that failed.
					elementTreeView.Sort();
				}
			}

			// Enable OK
			okButton.Enabled = (elementTreeView.SelectedNode is ElementTypeNode);
		}

		/// <summary>
		/// Handle the AfterSelect event for the element type list.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="e">Event arguments.</param>
		[System.ComponentModel.Description("Handle the AfterSelect event for the element type list.")]
		private void elementTreeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Company nodes cannot be accepted; only element type nodes enable OK.
			okButton.Enabled = (elementTreeView.SelectedNode is ElementTypeNode);
		}

		/// <summary>
		/// The CustomElementType for the selected element type node.
		/// </summary>
		[System.ComponentModel.Description("The CustomElementType for the selected element type node.")]
		public CustomElementType SelectedElementType
		{
			get 
			{ 
				if (!(elementTreeView.SelectedNode is ElementTypeNode))
				{
					// Returns null when the selection is empty or is a company node.
					return null;
				}
				return (elementTreeView.SelectedNode as ElementTypeNode).ElementType;
			}
		}

		#region Windows Forms Support
		/// <summary>
		/// Disposes of the resources (other than memory) used by the CustomElementTypeDialog.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				// Release the components used by this dialog
				if (disposing && components != null)
				{
					components.Dispose();
					components = null;
				}
			}
			finally
			{
				// Allow the base class to clean up
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Required method for Designer support - Supports the Windows Forms designer by
		/// initializing the elements of this dialog.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.elementTypeLabel = new System.Windows.Forms.Label();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.elementTreeView = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.okButton.Location = new System.Drawing.Point(290, 8);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 26);
			this.okButton.TabIndex = 2;
			this.okButton.Text = "&OK";
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancelButton.Location = new System.Drawing.Point(290, 40);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 26);
			this.cancelButton.TabIndex = 3;
			this.cancelButton.Text = "&Cancel";
			// 
			// elementTypeLabel
			// 
			this.elementTypeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.elementTypeLabel.Location = new System.Drawing.Point(8, 8);
			this.elementTypeLabel.Name = "elementTypeLabel";
			this.elementTypeLabel.Size = new System.Drawing.Size(272, 16);
			this.elementTypeLabel.TabIndex = 0;
			this.elementTypeLabel.Text = "&Select an element type for this template:";
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// elementTreeView
			// 
			this.elementTreeView.ImageIndex = 0;
			this.elementTreeView.ImageList = this.imageList;
			this.elementTreeView.Location = new System.Drawing.Point(12, 27);
			this.elementTreeView.Name = "elementTreeView";
			this.elementTreeView.SelectedImageIndex = 0;
			this.elementTreeView.Size = new System.Drawing.Size(272, 217);
			this.elementTreeView.TabIndex = 4;
			this.elementTreeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.elementTreeView_AfterSelect);
			// 
			// CustomElementTypeDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(378, 256);
			this.ControlBox = false;
			this.Controls.Add(this.elementTreeView);
			this.Controls.Add(this.elementTypeLabel);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomElementTypeEditor";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Custom Element Type";
			this.Load += new System.EventHandler(this.CustomElementTypeEditor_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
