using System;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Searching
{
	/// <summary>Performs composite operation on return "true" or "false" value of specified operands.</summary>
	/// <remarks>The following logical operators are currently supported by <see cref="CompositeSearchExpression"/>, i.e. and, or, xor, not. <see cref="LogicalOperator"/>.</remarks>
	/// <seealso cref="LogicalOperator"/>
	/// <seealso cref="SearchExpression"/>
	public sealed class CompositeSearchExpression : SearchExpression, ICloneable
	{
		/// <summary>
		/// Not uses only operand1 and leaves operand2 null. Every member branches on the operator
		/// before touching operand2.
		/// </summary>
		private LogicalOperator logicalOperator;
		private SearchExpression operand1;
		private SearchExpression operand2;

		/// <summary>Creates a new instance of <see cref="CompositeSearchExpression"/> class.</summary>
		public CompositeSearchExpression()
		{
		}

		#region Construction
		/// <summary>Constructor.</summary>
		[Description("Constructor.")]
		private CompositeSearchExpression(Serialization.StructuredDeserializationArchive archive) : base(archive)
		{
		}

		/// <summary>Creates a new instance of <see cref="CompositeSearchExpression"/> class using specified operand and unary logical operator.</summary>
		/// <param name="operand"><see cref="SearchExpression"/> to be applied to.</param>
		/// <param name="unaryOperator"><see cref="LogicalOperator"/> enumeration.</param>
		public CompositeSearchExpression(SearchExpression operand, LogicalOperator unaryOperator)
		{
			if (operand == null)
			{
				throw new ArgumentNullException("operand");
			}
			else if (unaryOperator != LogicalOperator.Not)
			{
				// A null operand is rejected before the operator is checked, so a null with a
				// wrong operator reports ArgumentNullException.
				throw new NotSupportedException("Unknown unary logical operator. Only 'Not' operator is supported");
			}
			this.operand1 = operand;
			this.logicalOperator = unaryOperator;
		}

		/// <summary>Creates a new instance of <see cref="CompositeSearchExpression"/> class using specified operands and binary logical operator.</summary>
		/// <param name="operand1">First of two operands.</param>
		/// <param name="operand2">Second of two operands.</param>
		/// <param name="binaryOperator"><see cref="LogicalOperator"/> enumeration.</param>
		/// <exception cref="ArgumentNullException">
		///		If <b>operand1</b> is <b>null</b>. </br>
		///		If <b>operand2</b> is <b>null</b>. 
		/// </exception>
		public CompositeSearchExpression(SearchExpression operand1, SearchExpression operand2, LogicalOperator binaryOperator)
		{
			// The operator is validated before the operands, so Not with null operands raises
			// ArgumentException, not ArgumentNullException.
			if (binaryOperator == LogicalOperator.Not)
			{
				throw new ArgumentException("Specified LogicalOperator.Not operator is unary logical operator, binary operator is required");
			}
			else if (operand1 == null)
			{
				throw new ArgumentNullException("operand1");
			}
			else if (operand2 == null)
			{
				throw new ArgumentNullException("operand2");
			}
			this.operand1 = operand1;
			this.operand2 = operand2;
			this.logicalOperator = binaryOperator;
		}
		#endregion

		/// <summary>Determines whether the search expression can be applied to the specified object type.</summary>
		/// <param name="type">Object type.</param>
		/// <returns><b>true</b> if the search expression can be applied, otherwise <b>false</b>.</returns>
		public override bool CanApplyToType(Type type)
		{
			if (logicalOperator == LogicalOperator.Not)
			{
				// For Not, operand2 is null, so it must not be consulted here.
				return operand1.CanApplyToType(type);
			}
			else
			{
				return (operand1.CanApplyToType(type) && operand2.CanApplyToType(type));
			}
		}

		/// <summary>Creates a new object that is a copy of the current instance.</summary>
		/// <returns>A new object that is a copy of this instance.</returns>
		public override object Clone()
		{
			if (logicalOperator == LogicalOperator.Not)
			{
				// The operands are cloned deeply, so changing a clone's operand does not affect
				// the original tree.
				return new CompositeSearchExpression((SearchExpression)operand1.Clone(), this.logicalOperator);
			}
			else
			{
				return new CompositeSearchExpression((SearchExpression)operand1.Clone(), (SearchExpression)operand2.Clone(), this.logicalOperator);
			}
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
		[Description("Deserializes the object using the given archive.")]
		public override void Deserialize(Serialization.StructuredDeserializationArchive archive)
		{
			base.Deserialize(archive);

			// The base class has already read its own version and id, so the field order here must
			// match Serialize exactly.
			archive.ReadVersion(1, 0, 0, 0);
		
			this.logicalOperator = (LogicalOperator)archive.ReadInt32();
			operand1 = archive.ReadObject() as SearchExpression;
			// For a Not expression this reads back the null that Serialize wrote for operand2.
			operand2 = archive.ReadObject() as SearchExpression;
		}

		/// <summary>Check if the input object matches the search expression.</summary>
		/// <param name="obj"><see cref="BaseObject"/> to be checked.</param>
		/// <returns><b>true</b> if the input object matches search expression, otherwise <b>false</b></returns>
		public override bool Match(BaseObject obj)
		{
			switch (logicalOperator)
			{
				case LogicalOperator.Not:
				{
					return !operand1.Match(obj);
				}
				case LogicalOperator.And:
				{
					// This short-circuits: operand2 is not evaluated when operand1 fails, so its
					// side effects or exceptions are skipped.
					if (!operand1.Match(obj))
					{
						return false;
					}
					return operand2.Match(obj);
				}
				case LogicalOperator.Or:
				{
					return (operand1.Match(obj) || operand2.Match(obj));
				}
				case LogicalOperator.Xor:
				{
					// Both operands are always evaluated, because XOR needs both results.
					return (operand1.Match(obj) ^ operand2.Match(obj));
				}
				default:
				{
					// Reached when the deserialized integer matches no known LogicalOperator
					// value.
					throw new ArgumentException("Unknown logical operator");
				}
			}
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
		[Description("Serializes the object using the given archive.")]
		public override void Serialize(Serialization.StructuredSerializationArchive archive)
		{
			base.Serialize(archive);

			archive.WriteVersion(1, 0, 0, 0);

			// The operator is stored as its integer value, so renumbering LogicalOperator breaks
			// archives that already exist.
			archive.Write((int)this.logicalOperator);
			archive.WriteObject(this.operand1);
			archive.WriteObject(this.operand2);
		}
	}
}
