namespace IxdaLio.DrariRix.Searching
{
	/// <summary>
	/// The logical operators a CompositeSearchExpression combines its operands with.
	/// The values are stored in files: keep them.
	/// </summary>
	public enum LogicalOperator
	{
		/// <summary>Both operands match.</summary>
		And = 0,
		/// <summary>Either operand matches.</summary>
		Or = 1,
		/// <summary>Exactly one operand matches.</summary>
		Xor = 2,
		/// <summary>The (single) operand does not match.</summary>
		Not = 3
	}
}
