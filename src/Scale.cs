namespace IxdaLio.DrariRix
{
	using System;
	using System.ComponentModel;
	using IxdaLio.DrariRix.Design;
	using IxdaLio.DrariRix.Geometry2D;
	using IxdaLio.DrariRix.Measurement;
	using IxdaLio.Serialization;

	/// <summary>
	/// Defines a scale: the ratio of a scaled length to the original length it stands for,
	/// such as 1 in : 1 ft on a drawing of a building.
	/// </summary>
	/// <remarks>
	/// <see cref="Value"/> is scaled / original, both taken in one unit type. <see cref="OriginalToScaled(MeasurementUnit)"/>
	/// multiplies by it and <see cref="ScaledToOriginal(MeasurementUnit)"/> divides by it; both keep the unit type of the value passed in.
	/// </remarks>
	[TypeConverter(typeof(ExpandableScaleConverter))]
	public class Scale : ICloneable, IInlineSerialization
	{
		/// <summary>
		/// The scale 1 : 1, which changes nothing.
		/// </summary>
		public static readonly Scale NoScale = new Scale(1, 1);

		/// <summary>
		/// The scaled side of the ratio.
		/// </summary>
		private MeasurementUnit scaledUnit;

		/// <summary>
		/// The original side of the ratio.
		/// </summary>
		private MeasurementUnit originalUnit;

		/// <summary>
		/// The deserializing flag.
		/// </summary>
		private bool deserializing;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Scale"/> class from a scaled and an original length.
		/// </summary>
		/// <param name="scaledUnit">The scaled length.</param>
		/// <param name="originalUnit">The original length that the scaled length stands for.</param>
		/// <exception cref="ArgumentNullException">Either length is null.</exception>
		public Scale(IMeasurementUnit scaledUnit, IMeasurementUnit originalUnit)
		{
			if (scaledUnit == null)
				throw new ArgumentNullException("scaledUnit");
			if (originalUnit == null)
				throw new ArgumentNullException("originalUnit");
			this.scaledUnit = new MeasurementUnit(scaledUnit);
			this.originalUnit = new MeasurementUnit(originalUnit);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Scale"/> class from a plain ratio of two numbers.
		/// </summary>
		/// <param name="scaledValue">The scaled side of the ratio.</param>
		/// <param name="originalValue">The original side of the ratio.</param>
		public Scale(double scaledValue, double originalValue)
		{
			// A plain ratio has no unit: both sides get the same unit type, so only the numbers count.
			this.scaledUnit = new MeasurementUnit(scaledValue, MeasurementUnitType.Millimeter);
			this.originalUnit = new MeasurementUnit(originalValue, MeasurementUnitType.Millimeter);
		}

		/// <summary>
		/// Constructor used by deserialization.
		/// </summary>
		/// <param name="archive">Reference to the archive holding serialization data.</param>
		[Description("Constructor.")]
		private Scale(StructuredDeserializationArchive archive)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the scaled side of the ratio.
		/// </summary>
		[Description("Scaled length")]
		public IMeasurementUnit ScaledUnit
		{
			get { return scaledUnit; }
		}

		/// <summary>
		/// Gets the original side of the ratio.
		/// </summary>
		[Description("Original length")]
		public IMeasurementUnit OriginalUnit
		{
			get { return originalUnit; }
		}

		/// <summary>
		/// Gets the ratio scaled / original, with both sides in one unit type.
		/// </summary>
		[Browsable(false)]
		public double Value
		{
			get
			{
				if (scaledUnit.UnitType == originalUnit.UnitType)
					return scaledUnit.Value / originalUnit.Value;
				return MeasurementUnit.ConvertValue(scaledUnit, originalUnit.UnitType) / originalUnit.Value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns the inverse scale, original : scaled.
		/// </summary>
		public Scale Invert()
		{
			return new Scale(originalUnit, scaledUnit);
		}

		/// <summary>
		/// Creates a copy of the scale.
		/// </summary>
		public object Clone()
		{
			return new Scale(scaledUnit, originalUnit);
		}

		/// <summary>
		/// Converts an original length to its scaled length, in the same unit type.
		/// </summary>
		public MeasurementUnit OriginalToScaled(MeasurementUnit unit)
		{
			return new MeasurementUnit(unit.Value * Value, unit.UnitType);
		}

		/// <summary>
		/// Converts an original length to its scaled length, in the same unit type.
		/// </summary>
		public IMeasurementUnit OriginalToScaled(IMeasurementUnit unit)
		{
			return OriginalToScaled(new MeasurementUnit(unit));
		}

		/// <summary>
		/// Converts an original point to its scaled point.
		/// </summary>
		public Point2D OriginalToScaled(Point2D point)
		{
			return new Point2D(OriginalToScaled(point.X), OriginalToScaled(point.Y));
		}

		/// <summary>
		/// Converts an original size to its scaled size.
		/// </summary>
		public Size2D OriginalToScaled(Size2D size)
		{
			return new Size2D(OriginalToScaled(size.Width), OriginalToScaled(size.Height));
		}

		/// <summary>
		/// Converts an original rectangle to its scaled rectangle: location and size are both scaled.
		/// </summary>
		public Rectangle2D OriginalToScaled(Rectangle2D rect)
		{
			return new Rectangle2D(OriginalToScaled(rect.X), OriginalToScaled(rect.Y), OriginalToScaled(rect.Width), OriginalToScaled(rect.Height));
		}

		/// <summary>
		/// Converts a scaled length back to the original length, in the same unit type.
		/// </summary>
		public MeasurementUnit ScaledToOriginal(MeasurementUnit unit)
		{
			return new MeasurementUnit(unit.Value / Value, unit.UnitType);
		}

		/// <summary>
		/// Converts a scaled length back to the original length, in the same unit type.
		/// </summary>
		public IMeasurementUnit ScaledToOriginal(IMeasurementUnit unit)
		{
			return ScaledToOriginal(new MeasurementUnit(unit));
		}

		/// <summary>
		/// Converts a scaled point back to the original point.
		/// </summary>
		public Point2D ScaledToOriginal(Point2D point)
		{
			return new Point2D(ScaledToOriginal(point.X), ScaledToOriginal(point.Y));
		}

		/// <summary>
		/// Converts a scaled size back to the original size.
		/// </summary>
		public Size2D ScaledToOriginal(Size2D size)
		{
			return new Size2D(ScaledToOriginal(size.Width), ScaledToOriginal(size.Height));
		}

		/// <summary>
		/// Converts a scaled rectangle back to the original rectangle.
		/// </summary>
		public Rectangle2D ScaledToOriginal(Rectangle2D rect)
		{
			return new Rectangle2D(ScaledToOriginal(rect.X), ScaledToOriginal(rect.Y), ScaledToOriginal(rect.Width), ScaledToOriginal(rect.Height));
		}

		/// <summary>
		/// Tests whether the object is a scale of the same ratio.
		/// </summary>
		public override bool Equals(object obj)
		{
			Scale other = obj as Scale;
			if ((object)other == null)
				return false;
			return this.Value == other.Value;
		}

		/// <summary>
		/// Gets the hash code of the ratio.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Value.GetHashCode();
		}

		/// <summary>
		/// Converts the scale to a string such as "1 : 12", through the type converter of the class.
		/// </summary>
		public override string ToString()
		{
			return TypeDescriptor.GetConverter(typeof(Scale)).ConvertToString(this);
		}

		#endregion

		#region Operators

		/// <summary>
		/// Tests whether two scales have the same ratio.
		/// </summary>
		public static bool operator ==(Scale scale1, Scale scale2)
		{
			if ((object)scale1 == null)
				return (object)scale2 == null;
			return scale1.Equals(scale2);
		}

		/// <summary>
		/// Tests whether two scales have different ratios.
		/// </summary>
		public static bool operator !=(Scale scale1, Scale scale2)
		{
			return !(scale1 == scale2);
		}

		/// <summary>
		/// Tests whether the first scale enlarges less than the second.
		/// </summary>
		public static bool operator <(Scale scale1, Scale scale2)
		{
			return scale1.Value < scale2.Value;
		}

		/// <summary>
		/// Tests whether the first scale enlarges more than the second.
		/// </summary>
		public static bool operator >(Scale scale1, Scale scale2)
		{
			return scale1.Value > scale2.Value;
		}

		#endregion

		#region IInlineSerialization Members

		/// <summary>
		/// The deserializing flag for the object.
		/// </summary>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
			get { return deserializing; }
			set { deserializing = value; }
		}

		/// <summary>
		/// Serializes the object using the given archive.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public void Serialize(StructuredSerializationArchive archive)
		{
			archive.WriteVersion(1, 0, 0, 0);
			DomSerializationHelper.WriteMeasurementUnit(archive, scaledUnit);
			DomSerializationHelper.WriteMeasurementUnit(archive, originalUnit);
		}

		/// <summary>
		/// Deserializes the object using the given archive.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public void Deserialize(StructuredDeserializationArchive archive)
		{
			archive.ReadVersion(1, 0, 0, 0);
			scaledUnit = DomSerializationHelper.ReadMeasurementUnit(archive);
			originalUnit = DomSerializationHelper.ReadMeasurementUnit(archive);
		}

		#endregion
	}
}
