namespace IxdaLio.DrariRix.Design
{
	using System;
	using System.Collections;
	using System.ComponentModel;

	/// <summary>
	/// Dialog of the <see cref="StyleBagEditor"/> that creates a new named style, optionally based on an existing one.
	/// </summary>
	[Description("Create Style Dialog class.")]
	public class CreateStyleDialog : CreateNamedItemDialog
	{
		private const string NoBaseStyle = "(none)";

		[Description("The styles already present, mapped to their names.")]
		private Hashtable namedStyles;
		[Description("The style created.")]
		private Style instantiatedStyle;
		[Description("The name of the style created.")]
		private string instantiatedStyleName;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="namedStyles">The styles already present (keys) with their names (values).</param>
		public CreateStyleDialog(Hashtable namedStyles)
			: base("style", "&Based on:", "Create Style")
		{
			this.namedStyles = namedStyles == null ? new Hashtable() : namedStyles;

			this.ChoiceComboBox.Items.Add(NoBaseStyle);
			ArrayList names = new ArrayList();
			foreach (DictionaryEntry entry in this.namedStyles)
				if (entry.Key is Style && entry.Value is string)
					names.Add(new StyleEntry((Style)entry.Key, (string)entry.Value));
			names.Sort();
			foreach (StyleEntry entry in names)
				this.ChoiceComboBox.Items.Add(entry);
			this.ChoiceComboBox.SelectedIndex = 0;

			ProposeName("Style");
		}

		/// <summary>
		/// The style created (null until OK is clicked).
		/// </summary>
		[Description("The style created.")]
		public Style InstantiatedStyle
		{
			get { return this.instantiatedStyle; }
		}

		/// <summary>
		/// The name of the style created.
		/// </summary>
		[Description("The name of the style created.")]
		public string InstantiatedStyleName
		{
			get { return this.instantiatedStyleName; }
		}

		private protected override bool IsNameUsed(string name)
		{
			foreach (object usedName in this.namedStyles.Values)
				if (usedName is string && string.Compare((string)usedName, name, StringComparison.CurrentCultureIgnoreCase) == 0)
					return true;
			return false;
		}

		private protected override string CheckName(string name)
		{
			if (name.Length == 0)
				return "Please enter a name for the style.";
			return null;
		}

		private protected override void CreateItem(string name)
		{
			StyleEntry baseEntry = this.ChoiceComboBox.SelectedItem as StyleEntry;
			this.instantiatedStyle = baseEntry == null ? new Style(name) : new Style(name, baseEntry.Style);
			this.instantiatedStyleName = name;
		}

		/// <summary>
		/// A style in the base style list.
		/// </summary>
		private sealed class StyleEntry : IComparable
		{
			public readonly Style Style;
			private readonly string name;

			public StyleEntry(Style style, string name)
			{
				this.Style = style;
				this.name = name;
			}

			public int CompareTo(object obj)
			{
				return string.Compare(this.name, ((StyleEntry)obj).name, StringComparison.CurrentCultureIgnoreCase);
			}

			public override string ToString()
			{
				return this.name;
			}
		}
	}
}
