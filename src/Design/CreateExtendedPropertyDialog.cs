namespace IxdaLio.DrariRix.Design
{
	using System;
	using System.ComponentModel;
	using System.Drawing;

	/// <summary>
	/// Dialog of the <see cref="PropertyBagEditor"/> that creates a new extended property (name and type) for a property bag.
	/// </summary>
	[Description("Create Extended Property Dialog class.")]
	public class CreateExtendedPropertyDialog : CreateNamedItemDialog
	{
		/// <summary>The value types an extended property can have.</summary>
		private static readonly Type[] valueTypes = new Type[]
		{
			typeof(string), typeof(int), typeof(long), typeof(float), typeof(double), typeof(decimal),
			typeof(bool), typeof(DateTime), typeof(Color), typeof(Font)
		};

		[Description("The property bag the property is created for.")]
		private PropertyBag propertyBag;
		[Description("The descriptor of the property created.")]
		private PropertyBagEntryDescriptor instantiatedExtendedProperty;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="propertyBag">The property bag the property is created for.</param>
		public CreateExtendedPropertyDialog(PropertyBag propertyBag)
			: base("property", "&Type:", "Create Extended Property")
		{
			this.propertyBag = propertyBag;
			foreach (Type type in valueTypes)
				this.ChoiceComboBox.Items.Add(new TypeEntry(type));
			this.ChoiceComboBox.SelectedIndex = 0;

			ProposeName("Property");
		}

		/// <summary>
		/// The descriptor of the property created (null until OK is clicked).
		/// </summary>
		[Description("The descriptor of the property created.")]
		public PropertyBagEntryDescriptor InstantiatedExtendedProperty
		{
			get { return this.instantiatedExtendedProperty; }
		}

		private protected override bool IsNameUsed(string name)
		{
			if (this.propertyBag == null)
				return false;
			if (this.propertyBag.GetType().GetProperty(name) != null)
				return true;
			foreach (string usedName in this.propertyBag.GetPropertyNames())
				if (string.Compare(usedName, name, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			return false;
		}

		private static bool IsValidName(string name)
		{
			if (name.Length == 0 || !(char.IsLetter(name[0]) || name[0] == '_'))
				return false;
			foreach (char c in name)
				if (!char.IsLetterOrDigit(c) && c != '_')
					return false;
			return true;
		}

		private protected override string CheckName(string name)
		{
			if (!IsValidName(name))
				return "The name must start with a letter and hold only letters, digits and underscores.";
			return null;
		}

		private protected override void CreateItem(string name)
		{
			Type type = ((TypeEntry)this.ChoiceComboBox.SelectedItem).Type;
			object value = null;
			if (type == typeof(string))
				value = string.Empty;
			else if (type.IsValueType)
				value = Activator.CreateInstance(type);

			Type containerType = this.propertyBag == null ? typeof(PropertyBag) : this.propertyBag.GetType();
			this.instantiatedExtendedProperty = new PropertyBagEntryDescriptor(containerType, name, type, true, true, value);
		}

		/// <summary>
		/// A type in the type list.
		/// </summary>
		private sealed class TypeEntry
		{
			public readonly Type Type;

			public TypeEntry(Type type)
			{
				this.Type = type;
			}

			public override string ToString()
			{
				return this.Type.Name;
			}
		}
	}
}
