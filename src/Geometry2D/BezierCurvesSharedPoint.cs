namespace IxdaLio.DrariRix.Geometry2D
{
	using System;
	using System.Globalization;
	using System.ComponentModel;
	using IxdaLio.ToolboxCore;
	using IxdaLio.DrariRix.Measurement;
	using IxdaLio.DrariRix.Design;

	/// <summary>
	/// Represents a path point for a bezier curve.
	/// </summary>
	[DefaultProperty("Type")]
	[DefaultEvent("PropertyChanged")]
	[TypeConverter(typeof(StaticNameExpandableObjectConverter))]
	[PropertyGridFriendlyTypeName("Shared points")]
	public sealed class BezierCurvesSharedPoint: ICloneable
	{
		private Point2D location;
		private BezierCurvesSharedPointType type;

		/// <summary>
		/// The PropertyChanged event, raised after any object property value has been changed.
		/// </summary>
		[Description("The PropertyChanged event, raised after any object property value has been changed.")]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The PropertyChanging event, raised when any object property value is about to be changed.
		/// </summary>
		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event PropertyChangedEventHandler PropertyChanging;


		#region Constructors

		#region Private

        private BezierCurvesSharedPoint()
        {
			this.location = Point2D.Empty;
			// Cubic by default, so the neighbouring handles stay independent.
			this.type = BezierCurvesSharedPointType.Cubic;
        }

		#endregion

		#region Public

		/// <summary>
		/// Initialises a new instance of the BezierCurvesSharedPoint type.
		/// </summary>
		/// <param name="location">The new shared path point's location.</param>
		/// <param name="type">The new shared point's type.</param>
		public BezierCurvesSharedPoint(Point2D location, BezierCurvesSharedPointType type)
		{
			this.location = location;
			this.type = type;
		}

		#endregion

		#endregion

		/// <summary>
		/// Calculates an asymmetric location.
		/// </summary>
		/// <param name="current">The current location point.</param>
		/// <param name="source">The locations point source (center point, i.e. the shared point).</param>
		/// <param name="mirror">The location to mirror.</param>
		/// <returns>An asymmetric location</returns>
		public static Point2D CalculateAsymmetricLocation(Point2D current, Point2D source, Point2D mirror)
		{
			// Returns a point on the line from source through mirror, beyond mirror, at the
			// distance current has from mirror; current's direction is not used. Example: current
			// (5,15), source (2,1), mirror (5,5) give distance 10, direction (0.6,0.8) and result
			// (11,13). When source equals mirror there is no direction, so mirror is returned,
			// which also keeps the divisions below off a zero length.
			if (source == mirror)
			{
				return mirror;
			}
			MeasurementUnit line = new Line(current, mirror).Length;
			MeasurementUnit hlDiff = source.X - mirror.X;
			// The ratios are taken in millimetres, so they do not depend on the points' own units.
			double hlFactor = (double)((decimal)hlDiff.Millimeter / (decimal)new Line(source, mirror).Length.Millimeter);
			MeasurementUnit vlDiff = source.Y - mirror.Y;
			double vlFactor = (double)((decimal)vlDiff.Millimeter / (decimal)new Line(source, mirror).Length.Millimeter);
			// Negated so the result lies away from source.
			Point2D offset = new Point2D((line * -hlFactor), (line * -vlFactor));
			Point2D location = mirror;
			location.Offset(offset);
			return location;
		}

		/// <summary>
		/// Calculates a symmetric location
		/// </summary>
		/// <param name="source">The source location to use as the start of a line.</param>
		/// <param name="mirror">The mirror location which forms the end of a line.</param>
		/// <returns>The symmetric location</returns>
		public static Point2D CalculateSymmetricLocation(Point2D source, Point2D mirror)
		{
			// Reflects source through mirror, giving 2·mirror − source. Example: source (2,1) and
			// mirror (5,5) give offset (3,4) and result (8,9).
			Point2D offset = new Point2D(mirror.X - source.X, mirror.Y - source.Y);
			Point2D location = mirror;
			location.Offset(offset);
			return location;
		}

		/// <summary>
		/// Initialises a new instance of this Type that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A copy of the current instance.
		/// </returns>
		public object Clone()
		{
			// Same location and type; no event subscribers are carried over.
			return new BezierCurvesSharedPoint(this.location, this.type);
		}

		/// <summary>
		/// Gets the measurement unit type of this object.
		/// </summary>
		/// <returns>The unit type.</returns>
		/// <remarks>If no specific unit type is available, Millimeter is returned.</remarks>
		public MeasurementUnitType GetUnitType()
		{
			bool mixed;
			return this.GetUnitType(out mixed);
		}

		/// <summary>
		/// Gets the measurement unit type of this object.
		/// </summary>
		/// <param name="mixed">Indicates if there is a mix of two or more unit types.</param>
		/// <returns>The unit. If no unit type is specifically set then the current, default, unit type is returned.</returns>
		public MeasurementUnitType GetUnitType(out bool mixed)
		{
			// Only the location carries a unit; Type has none.
			return this.location.GetUnitType(out mixed);
		}

		private void RaisePropertyChangedEvent(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
				this.PropertyChanged(this, args);
			}
		}

		private void RaisePropertyChangingEvent(string propertyName)
		{
			if (this.PropertyChanging != null)
			{
				PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
				this.PropertyChanging(this, args);
			}
		}

		/// <summary>
		/// Sets the unit type of this object
		/// </summary>
		/// <param name="unitType">The unit to set.</param>
		/// <exception cref="UnsupportedMeasurementUnitException">The exception that is thrown when the unit type is not supported.</exception>
		public void SetUnitType(MeasurementUnitType unitType)
		{
			// Bypasses the Location setter, so no change events are raised.
			this.location.SetUnitType(unitType);
		}

		/// <summary>
		/// Returns the string representation of this object for the current culture.
		/// </summary>
		/// <returns>A String that represents the current Object.</returns>
		public override string ToString()
		{
			// The text comes from the TypeConverter registered on this type by its attribute.
			return TypeDescriptor.GetConverter(typeof(BezierCurvesSharedPoint)).ConvertToString(this);
		}

		/// <summary>
		/// Returns the string representation of this object for the specified culture.
		/// </summary>
		/// <param name="culture">The requesting culture.</param>
		/// <returns>A String that represents the current Object.</returns>
		public string ToString(CultureInfo culture)
		{
			return TypeDescriptor.GetConverter(typeof(BezierCurvesSharedPoint)).ConvertToString(null, culture, this);
		}

		/// <summary>
		/// Gets or sets the location of this shared point.
		/// </summary>
		[Recordable(true)]
		[RecordingCollapsible(true)]
		[Description("Location of this object")]
		public Point2D Location
		{
			get { return this.location; }
			set
			{
				// Writing the same value raises nothing. Inside a
				// BezierCurvesSharedPointCollection, a PropertyChanged from here realigns the
				// following curve's ControlPoint1.
				if (this.location != value)
				{
					RaisePropertyChangingEvent("Location");
					this.location = value;
					RaisePropertyChangedEvent("Location");
				}
			}
		}

		/// <summary>
		/// Gets or sets the type of this point
		/// </summary>
		[Description("Type of the shared point")]
		[Recordable(true)]
		[RecordingCollapsible(true)]
		public BezierCurvesSharedPointType Type
		{
			get { return this.type; }
			set
			{
				// A type change also realigns. Switching an interior point to Symmetric or
				// Asymmetric snaps the following curve's ControlPoint1 at once.
				if (this.type != value)
				{
					RaisePropertyChangingEvent("Type");
					this.type = value;
					RaisePropertyChangedEvent("Type");
				}
			}
		}
	}
}
