namespace IxdaLio.DrariRix.Measurement
{
	/// <summary>
	/// Specifies the unit type of a measurement value.
	/// </summary>
	/// <remarks>
	/// The numbers are stored in files as integers, so the order of the members must not change.
	/// </remarks>
	public enum MeasurementUnitType
	{
		/// <summary>Millimeter, 1/25.4 inch.</summary>
		Millimeter = 0,
		/// <summary>Centimeter, 10 millimeters.</summary>
		Centimeter = 1,
		/// <summary>Meter, 1000 millimeters.</summary>
		Meter = 2,
		/// <summary>Kilometer, 1000 meters.</summary>
		Kilometer = 3,
		/// <summary>Inch.</summary>
		Inch = 4,
		/// <summary>Foot, 12 inches.</summary>
		Foot = 5,
		/// <summary>Mile, 5280 feet.</summary>
		Mile = 6,
		/// <summary>Pica, 1/6 inch.</summary>
		Pica = 7,
		/// <summary>Point, 1/72 inch.</summary>
		Point = 8,
		/// <summary>Display unit, 1/75 inch.</summary>
		Display = 9,
		/// <summary>Document unit, 1/300 inch.</summary>
		Document = 10,
		/// <summary>Twip, 1/1440 inch.</summary>
		Twip = 11,
		/// <summary>Micron, 1/1000 millimeter.</summary>
		Micron = 12,
		/// <summary>Hundredth of a millimeter.</summary>
		Millimeter100 = 13,
		/// <summary>Thousandth of a millimeter.</summary>
		MillimeterThousandth = 14,
		/// <summary>World unit: the unit of the world coordinate space, taken as one millimeter.</summary>
		World = 15
	}
}
