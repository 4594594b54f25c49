using System;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Searching
{
	/// <summary>
	/// Summary description for SearchForName.
	/// </summary>
	public class SearchForName : SearchExpression, ICloneable
	{

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public SearchForName()
		{
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="archive"><see cref="IxdaLio.Serialization.StructuredDeserializationArchive"/> containing the serialization stream from which the object will be deserialized.</param>
		[Description("Constructor.")]
		protected SearchForName(StructuredDeserializationArchive archive) : base(archive)
		{
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="pattern">Name of the <see cref="IxdaLio.DrariRix.BaseObject"/> you wish to find.</param>
		public SearchForName(string pattern)
		{
			// Name matches default to the short name and ignore case.
			Pattern = pattern;
			MatchAgainstFullyQualifiedName = false;
			IgnoreCase = true;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="pattern">Name of the <see cref="IxdaLio.DrariRix.BaseObject"/> you wish to find.</param>
		/// <param name="matchAgainstFullyQualifiedName"><b>true</b> to match against the base object's fully qualified name or <b>false</b> to match against the object's name.</param>
		public SearchForName(string pattern, bool matchAgainstFullyQualifiedName)
		{
			Pattern = pattern;
			MatchAgainstFullyQualifiedName = matchAgainstFullyQualifiedName;
			IgnoreCase = true;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="pattern">Name of the <see cref="IxdaLio.DrariRix.BaseObject"/> you wish to find.</param>
		/// <param name="matchAgainstFullyQualifiedName"><b>true</b> to match against the base object's fully qualified name or <b>false</b> to match against the object's name.</param>
		/// <param name="ignoreCase">Sensitivity in compare matching.</param>
		public SearchForName(string pattern, bool matchAgainstFullyQualifiedName, bool ignoreCase)
		{
			Pattern = pattern;
			MatchAgainstFullyQualifiedName = matchAgainstFullyQualifiedName;
			IgnoreCase = ignoreCase;
		}
		#endregion

		#region Methods
		/// <summary>
		/// Checks whether or not the specified <see cref="System.Type"/> is a valid type for searching.
		/// </summary>
		/// <param name="type">Type to check.</param>
		/// <returns><b>true</b> if valid, or <b>false</b> if not.</returns>
		public override bool CanApplyToType(Type type)
		{
			return true;
		}

		/// <summary>
		/// Clones the object.
		/// </summary>
		/// <returns>A copy of this object.</returns>
		public override object Clone()
		{
			// Copies only the three settings, through the public setters.
			return new SearchForName(Pattern, MatchAgainstFullyQualifiedName, IgnoreCase);
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		/// <param name="archive"><see cref="IxdaLio.Serialization.StructuredDeserializationArchive"/> containing the serialization stream from which the object will be deserialized.</param>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize (archive);
			int version = archive.ReadVersion(1, 0, 0, 1);
			this.pattern = archive.ReadString();
			this.matchAgainstFullyQualifiedName = archive.ReadBoolean();
			if(version >= DottedVersion.BuildVersion(1, 0, 0, 1))
			{
				this.ignoreCase = archive.ReadBoolean();
			}
			else
			{
				// Older archives fall back to true, the same default as the pattern-only
				// constructors.
				ignoreCase = true;
			}
		}

		/// <summary>
		/// Checks to see if the specified object matches.
		/// </summary>
		/// <param name="obj">Object to match against.</param>
		public override bool Match(BaseObject obj)
		{
			if(obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			// The fully qualified name and the short name are different strings, so a pattern
			// written for one never matches the other.
			string objectName = (MatchAgainstFullyQualifiedName) ? obj.FullyQualifiedName : obj.Name;
			return MatchPattern(objectName);
		}

		/// <summary>
		/// Matches the pattern against a string.
		/// </summary>
		/// <param name="text">Text to test against.</param>
		/// <returns><b>true</b> if text matches the pattern, <b>false</b> if not.</returns>
		protected virtual bool MatchPattern(string text)
		{
			// Whole-string comparison with no wildcards. string.Compare treats two nulls as equal
			// and a null as less than any string, so a null Pattern matches only a null name.
			bool isMatch = (string.Compare(Pattern, text, IgnoreCase)==0);
			return isMatch;
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		/// <param name="archive"><see cref="IxdaLio.Serialization.StructuredSerializationArchive"/> containing the serialization stream to which the object will be serialized.</param>
		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize (archive);
			// Bump this version and add a matching branch in Deserialize whenever a field is
			// added; the write order is the read order.
			archive.WriteVersion(1, 0, 0, 1);
			archive.Write(pattern);
			archive.Write(matchAgainstFullyQualifiedName);
			archive.Write(ignoreCase);
		}
		#endregion
		
		#region Fields
		/// <summary>
		/// With the parameterless constructor this stays false, so matching is then case sensitive,
		/// unlike the other constructors.
		/// </summary>
		private bool ignoreCase;
		private	bool matchAgainstFullyQualifiedName;
		private string pattern;
		#endregion
		
		#region Properties
		/// <summary>
		/// Flag indicating whether or not to ignore case in matching.
		/// </summary>
		public virtual bool IgnoreCase
		{
			get
			{
				return ignoreCase;
			}
			set
			{
				ignoreCase = value;
			}
		}

		/// <summary>
		/// Flag indicating whether to match against the object's name or its fully qualified name.
		/// </summary>
		public virtual bool MatchAgainstFullyQualifiedName
		{
			get
			{
				return matchAgainstFullyQualifiedName;
			}
			set
			{
				matchAgainstFullyQualifiedName = value;
			}
		}
		
		/// <summary>
		/// Name pattern to search for.
		/// </summary>
		public virtual string Pattern
		{
			get
			{
				return pattern;
			}
			set
			{
				pattern = value;
			}
		}
		#endregion
	}
}
