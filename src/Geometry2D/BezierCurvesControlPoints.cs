namespace IxdaLio.DrariRix.Geometry2D
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms.Design;
	using IxdaLio.DrariRix.Measurement;
	using IxdaLio.DrariRix.Design;
	using IxdaLio.ToolboxCore;
	using IxdaLio.ToolBox;

	/// <summary>
	/// Represents the control points for a bezier curve.
	/// </summary>
	[DefaultEvent("PropertyChanged")]
	[TypeConverter(typeof(StaticNameExpandableObjectConverter))]
	[PropertyGridFriendlyTypeName("Control points")]
	public sealed class BezierCurvesControlPoints: ICloneable
	{
		/// <summary>
		/// Entry i of a BezierCurvesControlPointsCollection belongs to the curve between the
		/// owner's shared points i and i+1. Its ControlPoint1 is the handle next to shared point i,
		/// and its ControlPoint2 is the one next to shared point i+1.
		/// </summary>
		private Point2D controlPoint1;
		private Point2D controlPoint2;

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

        private BezierCurvesControlPoints()
        {
			this.controlPoint1 = Point2D.Empty;
			this.controlPoint2 = Point2D.Empty;
        }

		/// <summary>
		/// Initialises a new instance of the BezierCurvesControlPoints type.
		/// </summary>
		/// <param name="controlPoint1">The current control point's first control point.</param>
		/// <param name="controlPoint2">The current control point's second control point.</param>
		public BezierCurvesControlPoints(Point2D controlPoint1, Point2D controlPoint2)
		{
			this.controlPoint1 = controlPoint1;
			this.controlPoint2 = controlPoint2;
		}

		#endregion

		/// <summary>
		/// Initialises a new instance of this Type that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A copy of the current instance.
		/// </returns>
		public object Clone()
		{
			// The copy holds the same two points but has no event subscribers.
			return new BezierCurvesControlPoints(this.controlPoint1, this.controlPoint2);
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
			// An empty point does not take part in the comparison. With ControlPoint1 empty and
			// ControlPoint2 in inches, the result is inches and mixed stays false. When
			// ControlPoint2 is empty, ControlPoint1's unit is returned. If ControlPoint1 alone
			// reports mixed, its unit is returned as it is.
			MeasurementUnitType current = this.controlPoint1.GetUnitType(out mixed);
			if (!mixed)
			{
				MeasurementUnitType types = this.controlPoint2.GetUnitType(out mixed);
				if (mixed)
				{
					return current;
				}
				else if (this.controlPoint1.IsEmpty)
				{
					return types;
				}
				else if ((!this.controlPoint2.IsEmpty) && (types != current))
				{
					mixed = true;
					return current;
				}
			}
			return current;
		}

		/// <summary>
		/// Nothing happens when no handler is attached.
		/// </summary>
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
			// Works on the fields rather than the property setters, so a unit change raises
			// neither PropertyChanging nor PropertyChanged.
			controlPoint1.SetUnitType(unitType);
			controlPoint2.SetUnitType(unitType);
		}

		/// <summary>
		/// Gets or sets point associated with the current bezier's first control point.
		/// </summary>
		[Recordable(true)]
		[RecordingCollapsible(true)]
		[Description("First control point.")]
		public Point2D ControlPoint1
		{
			get { return this.controlPoint1; }
			set
			{
				// Writing the same value raises no events, so a mirrored update that lands on the
				// value a handle already has stops there.
				if (this.controlPoint1 != value)
				{
					// PropertyChanging fires before the field is written, so its listeners still
					// see the old point.
					this.RaisePropertyChangingEvent("ControlPoint1");
					this.controlPoint1 = value;
					this.RaisePropertyChangedEvent("ControlPoint1");
				}
			}
		}

		/// <summary>
		/// Gets or sets point associated with the current bezier's second control point.
		/// </summary>
		[Recordable(true)]
		[RecordingCollapsible(true)]
		[Description("Second control point.")]
		public Point2D ControlPoint2
		{
			get { return this.controlPoint2; }
			set
			{
				if (this.controlPoint2 != value)
				{
					this.RaisePropertyChangingEvent("ControlPoint2");
					this.controlPoint2 = value;
					this.RaisePropertyChangedEvent("ControlPoint2");
				}
			}
		}

	}
}
