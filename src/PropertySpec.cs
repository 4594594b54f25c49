namespace IxdaLio.DrariRix
{
	using System;
	using System.ComponentModel;

	/// <summary>
	/// Describes one custom property of a <see cref="PropertyTable"/>: its name, type, category,
	/// description, editor, converter and attributes. It is saved through
	/// <see cref="DomSerializationHelper.WritePropertySpec"/> and read back through
	/// <see cref="DomSerializationHelper.ReadPropertySpec"/>.
	/// </summary>
	public class PropertySpec
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">The name of the property.</param>
		/// <param name="typeName">The fully qualified name of the type of the property.</param>
		public PropertySpec(string name, string typeName)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			this.name = name;
			this.typeName = typeName;
			this.guido = Guid.NewGuid();
		}

		/// <summary>
		/// Gets or sets the name of the property.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Gets or sets the fully qualified name of the type of the property.
		/// </summary>
		public string TypeName
		{
			get { return typeName; }
			set { typeName = value; }
		}

		/// <summary>
		/// Gets or sets the category the property is shown in.
		/// </summary>
		public string Category
		{
			get { return category; }
			set { category = value; }
		}

		/// <summary>
		/// Gets or sets the description of the property.
		/// </summary>
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>
		/// Gets or sets the fully qualified name of the UI type editor of the property.
		/// </summary>
		public string EditorTypeName
		{
			get { return editorTypeName; }
			set { editorTypeName = value; }
		}

		/// <summary>
		/// Gets or sets the fully qualified name of the type converter of the property.
		/// </summary>
		public string ConverterTypeName
		{
			get { return converterTypeName; }
			set { converterTypeName = value; }
		}

		/// <summary>
		/// Gets or sets the attributes of the property, or null.
		/// </summary>
		public Attribute[] Attributes
		{
			get { return attributes; }
			set { attributes = value; }
		}

		/// <summary>
		/// Gets or sets the unique id of the property.
		/// </summary>
		public Guid Guido
		{
			get { return guido; }
			set { guido = value; }
		}

		/// <summary>
		/// Gets or sets the object owning the property (not saved).
		/// </summary>
		[Browsable(false)]
		public BaseObject Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		private string name;
		private string typeName;
		private string category;
		private string description;
		private string editorTypeName;
		private string converterTypeName;
		private Attribute[] attributes;
		private Guid guido;
		private BaseObject owner;
	}
}
