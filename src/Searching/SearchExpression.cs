using System;
using System.ComponentModel;
using IxdaLio.Serialization;

namespace IxdaLio.DrariRix.Searching
{
	/// <summary>Base class for search expressions that live in the XMLForms DOM.</summary>
	public abstract class SearchExpression : ICloneable, IReferenceSerialization
	{
		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;

		/// <summary>The unique object ID for the object.</summary>
		[Description("The unique object ID for the object.")]
		private Guid objectId;

		/// <summary>Determines whether the search expression can be applied to the specified object type.</summary>
		/// <param name="type">Object type.</param>
		/// <returns><b>true</b> if the search expression can be applied to the specified object type, otherwise <b>false</b>.</returns>
		public abstract bool CanApplyToType(Type type);

		/// <summary>Creates a new object that is a copy of the current instance.</summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public abstract object Clone();

		/// <summary>Doing the search.</summary>
		/// <param name="obj"><see cref="BaseObject">base object</see> to be search with.</param>
		/// <returns><b>true</b> if matching input object, otherwise <b>false</b></returns>
		public abstract bool Match( BaseObject obj );

		#region Constructors
		/// <summary>Initializes the <see cref="SearchExpression"/> object by assigning a random objectId.</summary>
		protected SearchExpression()
		{
			// Each new expression gets a fresh id. Deserialized ones start empty and take theirs
			// from the archive.
			objectId = Guid.Empty;
			// Get id for this for the first time
			objectId = Guid.NewGuid();
		}

		/// <summary>Constructor.</summary>
		[Description("Constructor.")]
		protected SearchExpression(Serialization.StructuredDeserializationArchive archive)
		{
			// The id stays empty until Deserialize reads the stored Guid.
			objectId = Guid.Empty;
		}
		#endregion


		/// <summary>Combines this expression with the specified operand using a logical AND.</summary>
		/// <param name="searchOperand">The second operand.</param>
		/// <returns>AND term seen as a parent, within the XML scope</returns>
		public virtual SearchExpression And(SearchExpression searchOperand)
		{
			// Null operands are rejected by the CompositeSearchExpression constructor.
			return new CompositeSearchExpression(this, searchOperand, LogicalOperator.And);
		}

		/// <summary>Deserializes the object using the given archive.</summary>
		/// <param name="archive">The <see cref="Serialization.StructuredDeserializationArchive"/>.</br>
		/// <para>
		///		<see cref="Serialization.StructuredDeserializationArchive"/> contains the serialized data, and together with
		///		<see cref="Serialization.StructuredSerializationArchive"/> form an archive from store the object 
		///		into (in serialization), to retrieve the object from as (in deserialization).
		/// </para>
		/// <para>
		///		To be used with caution as it stores the object in a structured way.
		///		This currently means that only the storage format of the archive is the only thing that can be changed.
		///		All other changes must be done for all archives but we assure backward compability for all released
		///		versions of the objects.
		/// </para>
		/// </param>
		/// <seealso cref="Serialization.StructuredSerializationArchive"/>
		[Description("Deserializes the object using the given context.")]
		public virtual void Deserialize(Serialization.StructuredDeserializationArchive archive)
		{
			// Every subclass calls this first, so the base version and id always come before the
			// subclass data in the archive.
			archive.ReadVersion(1, 0, 0, 0);

			this.objectId = archive.ReadGuid();
		}

		/// <summary>Negates this expression using a logical NOT.</summary>
		/// <returns>Binary NOT term seen as a next child, within the Xml scope</returns>
		public virtual SearchExpression Not()
		{
			return new CompositeSearchExpression(this, LogicalOperator.Not);
		}

		/// <summary>Combines this expression with the specified operand using a logical OR.</summary>
		/// <param name="searchOperand">The second operand.</param>
		/// <returns>OR term next child, within the Xml scope</returns>
		public virtual SearchExpression Or(SearchExpression searchOperand)
		{
			return new CompositeSearchExpression(this, searchOperand, LogicalOperator.Or);
		}

		/// <summary>Serializes the object using the given archive.</summary>
		/// <param name="archive">The <see cref="Serialization.StructuredSerializationArchive"/>.</br>
		/// <para>
		///		<see cref="Serialization.StructuredDeserializationArchive"/> contains the serialized data, and together with
		///		<see cref="Serialization.StructuredSerializationArchive"/> form an archive from store the object 
		///		into (in serialization), to retrieve the object from as (in deserialization).
		/// </para>
		/// <para>
		///		To be used with caution as it stores the object in a structured way.
		///		This currently means that only the storage format of the archive is the only thing that can be changed.
		///		All other changes must be done for all archives but we assure backward compability for all released
		///		versions of the objects.
		/// </para>
		/// </param>
		/// <seealso cref="Serialization.StructuredDeserializationArchive"/>
		[Description("Serializes the object using the given context.")]
		public virtual void Serialize(Serialization.StructuredSerializationArchive archive)
		{
			archive.WriteVersion(1, 0, 0, 0);
			// The id is written so that references between objects survive a round trip.
			// Deserialize must read it back at the same position.
			archive.Write(this.objectId);
		}

		/// <summary>Combines this expression with the specified operand using a logical XOR.</summary>
		/// <param name="searchOperand">The second operand.</param>
		/// <returns>XOR term, true if one and only one of the operands are true</returns>
		public virtual SearchExpression Xor(SearchExpression searchOperand)
		{
			return new CompositeSearchExpression(this, searchOperand, LogicalOperator.Xor);
		}

		#region Properties

		/// <summary>The deserializing flag for the object.</summary>
		/// <value>True if in deserialialization</value>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
			get
			{
				return deserializing;
			}
			set
			{
				this.deserializing = value;
			}
		}

		/// <summary>The unique object ID for the object.</summary>
		[Description("The unique object ID for the object.")]
		[Browsable(false)]
		public Guid ObjectId
		{
			get
			{
				return this.objectId;
			}
		}

		#endregion // Properties
	}
}
