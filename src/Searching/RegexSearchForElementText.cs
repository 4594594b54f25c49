using System;
using System.ComponentModel;

using System.Text.RegularExpressions;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Searching
{
	/// <summary>Check matching on element text using regular expressions.</summary>
	/// <remarks><see cref="Regex"/> contains the definition of regular expressions.</remarks>
	/// <see cref="Element.Text"/>
	/// <seealso cref="Regex"/>
	public class RegexSearchForElementText : SearchExpression, ICloneable
	{
		private bool ignoreCase;
		private string pattern;

		private Regex regex;

		#region Construction

		/// <summary>Constructor.</summary>
		[Description("Constructor.")]
		protected RegexSearchForElementText(IxdaLio.Serialization.StructuredDeserializationArchive archive) : base(archive)
		{
			// The archive constructor sets no pattern or regex; Deserialize fills them in
			// afterwards.
			ignoreCase = true;
		}

		/// <summary>Creates a new instance of the <see cref="RegexSearchForElementText"/> using the specified search pattern.</summary>
		/// <param name="pattern">The regular expression pattern to be used when perfoming search.</param>
		public RegexSearchForElementText(string pattern)
		{
			ignoreCase = true;
			// The setter builds the regex straight away, so an invalid pattern throws
			// ArgumentException from the constructor.
			this.Pattern = pattern;
		}

		/// <summary>Creates a new instance of the <see cref="RegexSearchForElementText"/> class.</summary>
		public RegexSearchForElementText()
		{
			ignoreCase = true;
		}

		/// <summary>Creates a new instance of the <see cref="RegexSearchForElementText"/> using the specified search pattern and search behavior.</summary>
		/// <param name="pattern">The regular expression pattern to be used when perfoming search.</param>
		/// <param name="ignoreCase"><b>true</b> to ignore casing.</param>
		public RegexSearchForElementText(string pattern, bool ignoreCase)
		{
			// The field starts as true so the IgnoreCase setter below sees a change only when
			// false is passed. In that case the regex is rebuilt with the right options; otherwise
			// the one built by Pattern is kept.
			this.ignoreCase = true;
			this.Pattern = pattern;
			this.IgnoreCase = ignoreCase;
		}

		#endregion

		/// <summary>Creates a compiled <see cref="Regex"/> instance from the pattern and search options supported by this search expression.</summary>
		/// <returns>A compiled <see cref="Regex"/> instance.</returns>
		protected virtual Regex BuildRegex()
		{
			if (this.IgnoreCase)
			{
				// Singleline lets '.' match newlines, so patterns can span multi-line element
				// text.
				return new Regex(this.Pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			}
			else
			{
				return new Regex(this.Pattern, RegexOptions.Singleline);
			}
		}

		/// <summary>Determines whether the search expression can be applied to the specified object type.</summary>
		/// <param name="type">Object type.</param>
		/// <returns><b>true</b> if the search expression can be applied to the specified type, otherwise <b>false</b>.</returns>
		public override bool CanApplyToType(Type type)
		{
			// Object type don't affect behavior.
			return true;
		}

		/// <summary>Creates a new object that is a copy of the current instance.</summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public override object Clone()
		{
			// The regex is rebuilt from the pattern and flag, not shared with this instance.
			return new RegexSearchForElementText(this.Pattern, this.IgnoreCase);
		}

		/// <summary>Deserializes the object using the given archive.</summary>
		/// <param name="archive">The <see cref="StructuredDeserializationArchive"/>.</br>
		/// <para><see cref="StructuredDeserializationArchive"/> contains the serialized data, and together with
		///	<see cref="StructuredSerializationArchive"/> form an archive from store the object into (in serialization), to retrieve the object from as (in deserialization).</para>
		/// <para>To be used with caution as it stores the object in a structured way. This currently means that only the storage format of the archive is the only thing that can be changed. All other changes must be done for all archives but we assure backward compability for all released versions of the objects.</para>
		/// </param>
		/// <seealso cref="StructuredSerializationArchive"/>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(IxdaLio.Serialization.StructuredDeserializationArchive archive)
		{
			base.Deserialize(archive);

			archive.ReadVersion(1, 0, 0, 0);

			this.pattern = archive.ReadString();
			this.ignoreCase = archive.ReadBoolean();
			// The regex comes from the archive as an object, not rebuilt from the pattern, so it
			// must have been written by Serialize.
			this.regex = archive.ReadObject() as Regex;
		}

		/// <summary>Checks if the input object matches search expression.</summary>
		/// <param name="obj">The <see cref="BaseObject"/> to be checked.</param>
		/// <returns><b>true</b> if the input object matches search condition, otherwise <b>false</b>.</returns>
		/// <exception cref="ArgumentNullException">If the input object is null.</exception>
		public override bool Match(BaseObject obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			else if (!(obj is Element))
			{
				// Objects that are not Element never match and do not throw.
				return false;
			}
			else
			{
				// Match the text property
				string text = (obj as Element).Text;
				// The parameterless constructor leaves the regex null, so Match throws until a
				// Pattern has been set.
				return this.Regex.Match(text).Success;
			}
		}

		/// <summary>Serializes the object using the given archive.</summary>
		/// <param name="archive">The <see cref="StructuredSerializationArchive"/>.</br>
		/// <para><see cref="StructuredDeserializationArchive"/> contains the serialized data, and together with
		///	<see cref="StructuredSerializationArchive"/> form an archive from store the object into (in serialization),
		///	to retrieve the object from as (in deserialization).</para>
		/// <para>To be used with caution as it stores the object in a structured way.
		///	This currently means that only the storage format of the archive is the only thing that can be changed.
		///	All other changes must be done for all archives but we assure backward compability for all released
		///	versions of the objects.</para>
		/// </param>
		/// <seealso cref="StructuredDeserializationArchive"/>
		[Description("Serializes the object using the given archive.")]
		public override void Serialize(IxdaLio.Serialization.StructuredSerializationArchive archive)
		{
			base.Serialize(archive);

			archive.WriteVersion(1, 0, 0, 0);

			archive.Write(this.pattern);
			archive.Write(this.ignoreCase);
			// The field order must stay pattern, ignoreCase, regex to match Deserialize.
			archive.WriteObject(this.regex, /* storeInSibling */ true);
		}

		#region Properties

		/// <summary>Determines if search is case insensitive.</summary>
		/// <remarks>
		///		<p>
		///			The default setting is <see langword="true"/> i.e. casing is <b>ignored</b>.
		///		</p>
		/// </remarks>
		/// <value>
		///		<see langword="True"/> if case is to be ignored, <see langword="false"/>
		///		if the search criteria is case sensitive.
		///	</value>
		public bool IgnoreCase
		{
			get
			{
				return this.ignoreCase;
			}
			set
			{
				// The regex is rebuilt only on a real change. That is why the two-argument
				// constructor depends on the field already holding true.
				if (this.ignoreCase != value)
				{
					this.ignoreCase = value;
					this.Regex = this.BuildRegex();
				}
			}
		}

		/// <summary>Gets or set the Regex search pattern to use.</summary>
		/// <value>A search pattern.</value>
		public string Pattern
		{
			get
			{
				return this.pattern;
			}
			set
			{
				// Setting the same pattern again keeps the current regex and does not rebuild it.
				if (this.pattern != value)
				{
					this.pattern = value;
					this.Regex = this.BuildRegex();
				}
			}
		}

		/// <summary>The compiled <see cref="Regex"/> search expression.</summary>
		protected Regex Regex
		{
			get
			{
				return this.regex;
			}
			set
			{
				this.regex = value;
			}
		}

		#endregion // Properties
	}
}
