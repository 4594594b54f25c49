namespace IxdaLio.DrariRix.Measurement
{
	/// <summary>
	/// Defines a length value together with its unit of measurement.
	/// </summary>
	public interface IMeasurementUnit
	{
		/// <summary>
		/// Gets the unit type of the value.
		/// </summary>
		MeasurementUnitType UnitType { get; }

		/// <summary>
		/// Gets the value in its own unit type.
		/// </summary>
		double Value { get; }

		/// <summary>
		/// Gets the value converted to millimeters.
		/// </summary>
		double Millimeter { get; }

		/// <summary>
		/// Gets the value converted to inches.
		/// </summary>
		double Inch { get; }

		/// <summary>
		/// Gets whether the value is zero.
		/// </summary>
		bool IsEmpty { get; }

		/// <summary>
		/// Gets the value in pixels for the given resolution.
		/// </summary>
		/// <param name="dpi">The resolution as dots per inch.</param>
		/// <returns>The number of pixels.</returns>
		double GetPixel(float dpi);

		/// <summary>
		/// Returns the sum of this value and <paramref name="unit"/>, in the unit type of this value.
		/// </summary>
		IMeasurementUnit AddValue(IMeasurementUnit unit);

		/// <summary>
		/// Returns this value less <paramref name="unit"/>, in the unit type of this value.
		/// </summary>
		IMeasurementUnit SubtractValue(IMeasurementUnit unit);

		/// <summary>
		/// Returns this value divided by <paramref name="denominator"/>.
		/// </summary>
		IMeasurementUnit DivideValue(double denominator);

		/// <summary>
		/// Returns this value multiplied by <paramref name="multiplexor"/>.
		/// </summary>
		IMeasurementUnit MultiplyValue(double multiplexor);
	}
}
