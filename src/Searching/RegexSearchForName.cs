using System.ComponentModel;
using System.Text.RegularExpressions;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Searching
{
	/// <summary>Regular expression searching.</summary>
	/// <remarks>
	/// <see cref="SearchForName"/> performs search on the pattern which is defined by regular expressions.
	/// <see cref="Regex"/> contains the definition of regular expressions.
	/// </remarks>
	/// <see cref="Regex"/>
	/// <seealso cref="SearchForName"/>
	public class RegexSearchForName : SearchForName
	{
		private Regex regex;

		#region Construction

		/// <summary>Constructor.</summary>
		[Description("Constructor.")]
		protected RegexSearchForName(StructuredDeserializationArchive archive) : base(archive)
		{
		}

		/// <summary>Creates a new instance of <see cref="RegexSearchForName"/>class.</summary>
		public RegexSearchForName()
		{
		}

		/// <summary>Creates a new instance of <see cref="RegexSearchForName"/>class using the specified search pattern.</summary>
		/// <param name="pattern">The regular expression pattern to be used when performing search.</param>
		public RegexSearchForName(string pattern) : base (pattern)
		{
		}

		/// <summary>Creates a new instance of <see cref="RegexSearchForName"/>class using the specified search pattern and search option.</summary>
		/// <param name="pattern">The regular expression pattern to be used when performing search.</param>
		/// <param name="matchAgainstFullyQualifiedName">
		/// <b>true</b> if search should be done against the fully qualified name, <b>false</b> if the search is to be done against simple name.
		/// </param>
		public RegexSearchForName(string pattern, bool matchAgainstFullyQualifiedName) : base (pattern, matchAgainstFullyQualifiedName)
		{
		}

		/// <summary>Creates a new instance of <see cref="RegexSearchForName"/>class using the specified search pattern and search options.</summary>
		/// <param name="pattern">The regular expression pattern to be used when performing search.</param>
		/// <param name="matchAgainstFullyQualifiedName">
		/// <b>true</b> if search should be done against the fully qualified name, <b>false</b> if the search is to be done against simple name.
		/// </param>
		/// <param name="ignoreCase"><b>true</b> to ignore casing.</param>
		public RegexSearchForName(string pattern, bool matchAgainstFullyQualifiedName, bool ignoreCase) : base(pattern, matchAgainstFullyQualifiedName, ignoreCase)
		{
		}

		#endregion

		/// <summary>Creates a compiled <see cref="Regex"/> instance from the pattern and search options supported by this search expression.</summary>
		/// <returns>A compiled <see cref="Regex"/> instance.</returns>
		protected virtual Regex BuildRegex()
		{
			if (this.IgnoreCase)
			{
				return new Regex(this.Pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			}
			else
			{
				return new Regex(this.Pattern, RegexOptions.Singleline);
			}
		}

		/// <summary>Creates a new object that is a copy of the current instance.</summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public override object Clone()
		{
			return new RegexSearchForName(this.Pattern, this.MatchAgainstFullyQualifiedName, this.IgnoreCase);
		}

		/// <summary>Deserializes the object using the given archive.</summary>
		/// <param name="archive">The <see cref="StructuredDeserializationArchive"/>.</br>
		/// <para><see cref="StructuredDeserializationArchive"/> contains the serialized data, and 
		///		together with <see cref="StructuredSerializationArchive"/> form an archive from store the
		///		object into (in serialization), to retrieve the object from as (in deserialization).</para>
		/// <para>To be used with caution as it stores the object in a structured way.
		///		This currently means that only the storage format of the archive is the only thing that can be changed.
		///		All other changes must be done for all archives but we assure backward compability for all released
		///		versions of the objects.</para></param>
		/// <seealso cref="StructuredSerializationArchive"/>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize(archive);

			archive.ReadVersion(1, 0, 0, 0);
		
			// The base class restores the pattern and flags; the regex itself is read back, not
			// rebuilt.
			this.regex = archive.ReadObject() as Regex;
		}

		/// <summary>Determines if the input text matches search expression using regular expression search.</summary>
		/// <param name="text">Text to match against search expression.</param>
		/// <returns><b>true</b> if the text matches search expression using regular expression search, else <b>false</b>.</returns>
		/// <seealso cref="BaseObject"/>
		protected override bool MatchPattern(string text)
		{
		    // Throws while the regex is null, for example after the parameterless constructor with
		    // no pattern set.
		    return Regex.Match(text).Success;
		}

		/// <summary>Serializes the object using the given archive.</summary>
		/// <param name="archive">The <see cref="StructuredSerializationArchive"/>.</br>
		/// <para><see cref="StructuredDeserializationArchive"/> contains the serialized data, and
		///		together with <see cref="StructuredSerializationArchive"/> form an archive from store 
		///		the object into (in serialization), to retrieve the object from as (in deserialization).</para>
		///		<para>To be used with caution as it stores the object in a structured way.
		///		This currently means that only the storage format of the archive is the only thing that can be changed.
		///		All other changes must be done for all archives but we assure backward compability for all released
		///		versions of the objects.</para></param>
		/// <seealso cref="StructuredDeserializationArchive"/>
		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize(archive);

			archive.WriteVersion(1, 0, 0, 0);

			archive.WriteObject(this.regex, /* storeInSibling */ true);
		}

		#region Properties

		/// <summary>Just set this variable using <see cref="IgnoreCase"/>, if case sensitive should be included in the <see cref="Regex"/> search. </summary>
		/// <remarks>
		/// <see cref="IgnoreCase"/> defines whether the search should be case sensitive.
		/// <para>The default setting is <see langword="true"/> i.e. casing is <b>ignored</b>.</para>
		/// </remarks>
		/// <value><see langword="True"/> if case is to be ignored, <see langword="false"/> if the search criteria is case sensitive.</value>
		public override bool IgnoreCase
		{
			get
			{
				return base.IgnoreCase;
			}
			set
			{
				// Compares through the property, so the rebuild happens only when the base value
				// really changes.
				if (this.IgnoreCase != value)
				{
					base.IgnoreCase = value;
					this.Regex = this.BuildRegex();
				}
			}
		}

		/// <summary>Sets and gets the search pattern to be used.</summary>
		/// <value>The search pattern.</value>
		public override string Pattern
		{
			get
			{
				return base.Pattern;
			}
			set
			{
				if (this.Pattern != value)
				{
					// The base value is stored first because BuildRegex reads Pattern and
					// IgnoreCase back through the properties.
					base.Pattern = value;
					this.Regex = this.BuildRegex();
				}
			}
		}

		/// <summary>Get or set the regular expression.</summary>
		/// <value>
		/// Initiates the search pattern in a compiled template. This is more efficient if the 
		/// pattern is going to be used frequently or if the program has time contraints. 
		/// </value>
		protected virtual Regex Regex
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
