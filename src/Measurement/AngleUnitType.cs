namespace IxdaLio.DrariRix.Measurement
{
	/// <summary>
	/// Specifies the unit type of an angle value.
	/// </summary>
	public enum AngleUnitType
	{
		/// <summary>Degrees, 360 for a full turn.</summary>
		Degree = 0,
		/// <summary>Radians, 2 * PI for a full turn.</summary>
		Radian = 1
	}
}
