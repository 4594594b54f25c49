using System;
using System.ComponentModel;
using IxdaLio;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Searching
{
	/// <summary>
	/// Summary description for SearchForType.
	/// </summary>
	public class SearchForType : SearchExpression, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public SearchForType()
		{
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="archive"><see cref="IxdaLio.Serialization.StructuredDeserializationArchive"/> containing the serialization stream from which the object will be deserialized.</param>
		[Description("Constructor.")]
		protected SearchForType(StructuredDeserializationArchive archive) : base(archive)
		{
		}
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">Type of the <see cref="IxdaLio.DrariRix.BaseObject"/> you wish to find.</param>
		public SearchForType(Type type)
		{
			Type = type;
			// The single-argument form matches the exact type only.
			this.IncludeDerivedType = false;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="type">Type of the <see cref="IxdaLio.DrariRix.BaseObject"/> you wish to find.</param>
		/// <param name="includeDerivedType"><b>true</b> to inlucde derive types in the search or <b>false</b> to not				include derived types.</param>
		public SearchForType(Type type, bool includeDerivedType)
		{
			Type = type;
			this.IncludeDerivedType = includeDerivedType;
		}
		#endregion

		/// <summary>
		/// Checks to see if the given type is valid for this search.
		/// </summary>
		/// <param name="type">Type to test against this search.</param>
		/// <returns><b>true</b> or <b>false</b>.</returns>
		public override bool CanApplyToType(Type type)
		{
			return true;
		}

		/// <summary>
		/// Makes a copy of this object.
		/// </summary>
		/// <returns>A copy of this object.</returns>
		public override object Clone()
		{
			// The copy gets the same type and flag; the Type setter rejects null, so cloning an
			// instance without a type throws.
			return new SearchForType(Type, IncludeDerivedType);
		}
		
		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		/// <param name="archive"><see cref="IxdaLio.Serialization.StructuredDeserializationArchive"/> containing the serialization stream from which the object will be deserialized.</param>
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(StructuredDeserializationArchive archive)
		{
			base.Deserialize (archive);
			int version = archive.ReadVersion(1, 0, 0, 0);
			// Read order mirrors Serialize: type, then the flag. The field is set directly, so the
			// setter's null check does not run here.
			type = archive.ReadType();
			this.includeDerivedType = archive.ReadBoolean();
		}

		/// <summary>
		/// Compares the type of the specifed <see cref="IxdaLio.DrariRix.BaseObject"/> against this search.
		/// </summary>
		/// <param name="obj">Object to test this search against.</param>
		/// <returns><b>true</b> or <b>false</b>.</returns>
		public override bool Match(BaseObject obj)
		{
			if(obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			Type objType = obj.GetType();
			// Without IncludeDerivedType only the exact runtime type matches. With it,
			// IsAssignableFrom also accepts subclasses and, when Type is an interface, any
			// implementing class.
			return ( this.Type.Equals( objType )
				||( this.IncludeDerivedType && this.Type.IsAssignableFrom( objType ) ) );
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		/// <param name="archive"><see cref="IxdaLio.Serialization.StructuredSerializationArchive"/> containing the serialization stream to which the object will be serialized.</param>
		[Description("Serializes the object using the given archive.")]
		public override void Serialize(StructuredSerializationArchive archive)
		{
			base.Serialize (archive);
			// Changing what is written requires a new version and a matching branch in
			// Deserialize.
			archive.WriteVersion(1, 0, 0, 0);
			archive.Write(type);
			archive.Write(includeDerivedType);
		}
		
		#region Fields
		private bool includeDerivedType;
		private Type type;
		#endregion
		
		#region Properties
		/// <summary>
		/// <b>true</b> to inlucde derive types in the search or <b>false</b> to not include derived types.
		/// </summary>
		public virtual bool IncludeDerivedType
		{
			get
			{
				return includeDerivedType;
			}
			set
			{
				includeDerivedType = value;
			}
		}

		/// <summary>
		/// Type to search for.
		/// </summary>
		public virtual Type Type
		{
			get
			{
				return type;
			}
			set
			{
				// Match dereferences Type, so null is refused here.
				if( value == null )
				{
					throw new ArgumentNullException("value");
				}
				type = value;
			}
		}
		#endregion
	}
}
