namespace IxdaLio.DrariRix.Geometry2D
{
	#region Using directives.
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Globalization;
	using Design;
	using Measurement;
	using Serialization;
	using ToolBox;
	#endregion

	/// <summary>
	///  BezierCurve record.
	/// </summary>
	[DefaultEvent("PropertyChanged")]
	[TypeConverter(typeof(BezierCurveConverter))]
	public class BezierCurve : IGeometry1DPrimitive, IGeometryPrimitive, ICloneable, IInlineSerialization
	{
		#region Private fields.

		/// <summary>
		///  ControlPoint1 of the curve.
		/// </summary>
		private Point2D controlPoint1;

		/// <summary>
		///  ControlPoint2 of the curve.
		/// </summary>
		private Point2D controlPoint2;

		/// <summary>
		///  Deserializing flag for deserialization.
		/// </summary>
		[Description("The deserializing flag for deserialization.")]
		private bool deserializing;

		/// <summary>
		///  EndPoint of the curve.
		/// </summary>
		private Point2D endPoint;

		/// <summary>
		///  StartPoint of the curve.
		/// </summary>
		private Point2D startPoint;

		#endregion Private fields.

		#region Public events.

		/// <summary>
		///  Raised after any object property value has been changed.
		/// </summary>
		[Description("The PropertyChanged event, raised after any object property value has been changed.")]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		///  Raised when any object property value is about to be changed.
		/// </summary>
		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event PropertyChangedEventHandler PropertyChanging;

		#endregion Public events.

		#region Construction.

		/// <summary>
		///  Explicit constructor for Empty.
		/// </summary>
		public BezierCurve()
		{
			// Initialize points.
			startPoint = Point2D.Empty;
			endPoint = Point2D.Empty;
			controlPoint1 = Point2D.Empty;
			controlPoint2 = Point2D.Empty;
		}

		/// <summary>
		///  Constructor.
		/// </summary>
		[Description("Constructor.")]
		private BezierCurve(StructuredDeserializationArchive archive)
		{
		}

		/// <summary>
		///  Constructor for points.
		/// </summary>
		/// <param name="startPoint"></param>
		/// <param name="endPoint"></param>
		/// <param name="controlPoint1"></param>
		/// <param name="controlPoint2"></param>
		public BezierCurve(
			Point2D startPoint,
			Point2D endPoint,
			Point2D controlPoint1,
			Point2D controlPoint2)
		{
			// The argument order is start, end, control 1, control 2, which differs from the
			// drawing order start, control 1, control 2, end used by AddBezier and DrawBezier.
			// Invert, Transform and Clone rely on this constructor order.
			this.startPoint = startPoint;
			this.endPoint = endPoint;
			this.controlPoint1 = controlPoint1;
			this.controlPoint2 = controlPoint2;
		}

		#endregion Construction.

		#region Public instance methods.

		/// <summary>
		/// Appends a Bezier curve to the current figure in the path.
		/// </summary>
		/// <param name="path">The path to add to.</param>
		/// <param name="unitType">Unit type of the page.</param>
		public void AddToGraphicsPath(
			System.Drawing.Drawing2D.GraphicsPath path,
			MeasurementUnitType unitType)
		{
			// By default a true curve is added, not a flattened one.
			AddToGraphicsPath(
				path,
				unitType,
				false);
		}

		/// <summary>
		/// Appends a Bezier curve to the current figure in the path.
		/// </summary>
		/// <param name="path">The path to add to.</param>
		/// <param name="unitType">Unit type of the page.</param>
		/// <param name="flatten">Flatten the curve in the path or use a true curve.</param>
		public void AddToGraphicsPath(
			System.Drawing.Drawing2D.GraphicsPath path,
			MeasurementUnitType unitType,
			bool flatten)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			// An empty curve adds nothing, and the path is left as it was.
			if (!IsEmpty)
			{
				if (flatten)
				{
					GenericGeometry2D.AddToGraphicsPathAndFlatten(
						this,
						path,
						unitType);
				}
				else
				{
					// Add markers.
					path.AddBezier(
						startPoint.ToPointF(unitType),
						controlPoint1.ToPointF(unitType),
						controlPoint2.ToPointF(unitType),
						endPoint.ToPointF(unitType));
					// This marks the end of the curve in the path, so an iterator over markers can
					// separate it from figures added before or after it.
					path.SetMarkers();
				}
			}
		}

		/// <summary>
		///  Creates and returns an exact copy of this element.
		/// </summary>
		/// <returns>The new Element.</returns>
		public object Clone()
		{
			return new BezierCurve(
				startPoint,
				endPoint,
				controlPoint1,
				controlPoint2);
		}

		/// <summary>
		///  Returns true if the given point is contained in this element.
		/// </summary>
		/// <param name="point">The point to test.</param>
		public bool Contains(
			Point2D point)
		{
			// An empty curve never contains a point, and the generic test is not called.
			if (IsEmpty)
			{
				return false;
			}
			return GenericGeometry2D.Contains(
				this,
				point);
		}

		/// <summary>
		///  Returns true if the given point is contained in this element.
		/// </summary>
		/// <param name="point">The point to test.</param>
		/// <param name="outlineWeight">The outlne weight used when point is on the element outline.</param>
		public bool Contains(
			Point2D point,
			IMeasurementUnit outlineWeight)
		{
			if (IsEmpty)
			{
				return false;
			}
			return GenericGeometry2D.Contains(
				this,
				point,
				outlineWeight);
		}

		/// <summary>
		///  Returns true if the given point is contained on the outline of this element.
		/// </summary>
		/// <param name="point">The point to test.</param>
		public bool ContainsOnOutline(
			Point2D point)
		{
			// An empty curve has no outline, so no point lies on it.
			if (IsEmpty)
			{
				return false;
			}
			return GenericGeometry2D.ContainsOnOutline(
				this,
				point);
		}

		/// <summary>
		///  Returns true if the given point is contained on the outline of this element.
		/// </summary>
		/// <param name="point">The point to test.</param>
		/// <param name="outlineWeight">The outlne weight used when point is on the element outline.</param>
		public bool ContainsOnOutline(
			Point2D point,
			IMeasurementUnit outlineWeight)
		{
			if (IsEmpty)
			{
				return false;
			}
			return GenericGeometry2D.ContainsOnOutline(
				this,
				point,
				outlineWeight);
		}

		/// <summary>
		///  Copies from another Element.
		/// </summary>
		/// <param name="source">Source Element for copy.</param>
		public void CopyFrom(
			BezierCurve source)
		{
			// Check preconditions
			if (source == null)
			{
				// This is also reached from the IGeometryPrimitive overload when the primitive is
				// not a BezierCurve, because the as cast gives null there.
				throw new ArgumentNullException("source");
			}
			// Copy only when not the same objects.
			if (source != this)
			{
				// The overloaded != compares values, so a source equal to this curve is skipped as
				// well as this curve itself. Each setter raises events only for a point that
				// differs.
				StartPoint = source.StartPoint;
				EndPoint = source.EndPoint;
				ControlPoint1 = source.ControlPoint1;
				ControlPoint2 = source.ControlPoint2;
			}
		}

		/// <summary>
		///  Copies from another Element.
		/// </summary>
		void IGeometryPrimitive.CopyFrom(
			IGeometryPrimitive primitive)
		{
			// Copy.
			CopyFrom(primitive as BezierCurve);
		}

		/// <summary>
		///  Deserializes the object using the given archive.
		/// </summary>
		[Description("Deserializes the object using the given archive.")]
		public virtual void Deserialize(StructuredDeserializationArchive archive)
		{
			// Check precondidtions.
			archive.ReadVersion(1, 0, 0, 0);
			// Deserialize.
			startPoint = DomSerializationHelper.ReadPoint2D(archive);
			// Read in the same order Serialize writes them: start, end, control 1, control 2.
			// These fields are set directly, so no change events are raised. The Deserializing
			// flag is not set here.
			endPoint = DomSerializationHelper.ReadPoint2D(archive);
			controlPoint1 = DomSerializationHelper.ReadPoint2D(archive);
			controlPoint2 = DomSerializationHelper.ReadPoint2D(archive);
		}

		/// <summary>
		///  Override Object.Equals(
		/// </summary>
		/// <returns>True if the objects are equal.</returns>
		public override bool Equals(
			object obj)
		{
			// Handle null case.
			if (obj == null)
			{
				return false;
			}
			// Check embedded type.
			if (!(obj is BezierCurve))
			{
				return false;
			}
			// Cast.
			BezierCurve point = (BezierCurve)obj;
			// Compare.
			return startPoint.Equals(point.startPoint) &&
				endPoint.Equals(point.endPoint) &&
				controlPoint1.Equals(point.controlPoint1) &&
				controlPoint2.Equals(point.controlPoint2) &&
				this.Closed == point.Closed;
		}

		/// <summary>
		///  Override Object.GetHashCode(
		/// </summary>
		/// <returns>A hash code of the Point.</returns>
		public override int GetHashCode()
		{
			// Calculate.
			return
				startPoint.GetHashCode() ^
				endPoint.GetHashCode() ^
				controlPoint1.GetHashCode() ^
				controlPoint2.GetHashCode();
		}

		/// <summary>
		/// Gets the unit type of the primitive.
		/// </summary>
		public MeasurementUnitType GetUnitType()
		{
			// The mixed flag is discarded. When units are mixed, the result is the unit found
			// before the mix was detected.
			bool mixed;
			return GetUnitType(
				out mixed);
		}

		/// <summary>
		/// Gets the unit type of the primitive.
		/// </summary>
		/// <param name="mixed">Flag true if mixed unit types are used.</param>
		public MeasurementUnitType GetUnitType(
			out bool mixed)
		{
			// Get unit for start point.
			MeasurementUnitType unitType = startPoint.GetUnitType(out mixed);
			// If start point is not mixed.
			if (mixed == false)
			{
				// Get unit for end point.
				MeasurementUnitType unitType2 = endPoint.GetUnitType(out mixed);
				// Check for mixed.
				if (mixed)
				{
					// Exit, mixed units are used.
					return unitType;
				}
				// Check the following.
				// When start point is empty and end point is set.
				// When start point is set and end point is empty.
				// Etc.
				// But always both points are not empty.
				if (startPoint.IsEmpty)
				{
					// Use unit of end point.
					unitType = unitType2;
				}
				else if (endPoint.IsEmpty == false)
				{
					// Check whether units are unequal.
					if (unitType2 != unitType)
					{
						// Mixed, set result.
						mixed = true;
						// Exit, mixed units are used.
						return unitType;
					}
				}
				// Get unit for first control point.
				unitType2 = controlPoint1.GetUnitType(out mixed);
				// Check for mixed.
				if (mixed)
				{
					// Exit, mixed units are used.
					return unitType;
				}
				if (endPoint.IsEmpty)
				{
					// Use unit of first control point.
					unitType = unitType2;
				}
				else if (controlPoint1.IsEmpty == false)
				{
					// Check whether units are unequal.
					if (unitType2 != unitType)
					{
						// Mixed, set result.
						mixed = true;
						// Exit, mixed units are used.
						return unitType;
					}
				}
				// Get unit for second control point.
				unitType2 = controlPoint2.GetUnitType(out mixed);
				// Check for mixed.
				if (mixed)
				{
					// Exit, mixed units are used.
					return unitType;
				}
				if (controlPoint1.IsEmpty)
				{
					// Use unit of second control point.
					unitType = unitType2;
				}
				else if (controlPoint2.IsEmpty == false)
				{
					// Check whether units are unequal.
					if (unitType2 != unitType)
					{
						// Mixed, set result.
						mixed = true;
						// Exit, mixed units are used.
						return unitType;
					}
				}
			}
			// Return the found unit type.
			return unitType;
		}

		/// <summary>
		///  Create an inverted primitive from the given primitive.
		/// </summary>
		/// <param name="transforms">Transform operations queue.</param>
		public IGeometryPrimitive Invert(
			TransformOperationQueue transforms)
		{
			if (transforms == null)
			{
				throw new ArgumentNullException("transforms");
			}
			bool available;
			// Indexes 0 to 3 follow the constructor order, so the points can be passed back
			// unchanged below.
			Point2D[] points = new Point2D[] { startPoint, endPoint, controlPoint1, controlPoint2 };
			transforms.InvertPoints(points, out available);
			// When the queue reports that no inverse is available, the result is null rather than
			// an exception, and callers must check it.
			if (available)
			{
				return new BezierCurve(points[0], points[1], points[2], points[3]);
			}
			return null;
		}

		/// <summary>
		///  Offset points.
		/// </summary>
		public void Offset(
			Point2D point)
		{
			// An empty offset changes nothing and raises no events.
			if (point.IsEmpty == false)
			{
				Point2D auxiliary;
				// Set start point.
				auxiliary = startPoint;
				// The point is offset in a local and assigned back through the property, not the
				// field, so each moved point raises PropertyChanging and PropertyChanged.
				auxiliary.Offset(point);
				StartPoint = auxiliary;
				// Set end point.
				auxiliary = endPoint;
				auxiliary.Offset(point);
				EndPoint = auxiliary;
				// Set first control point.
				auxiliary = controlPoint1;
				auxiliary.Offset(point);
				ControlPoint1 = auxiliary;
				// Set second control point.
				auxiliary = controlPoint2;
				auxiliary.Offset(point);
				ControlPoint2 = auxiliary;
			}
		}

		/// <summary>
		///  Raises the PropertyChanged event.
		/// </summary>
		protected virtual void OnPropertyChanged(
			System.ComponentModel.PropertyChangedEventArgs e)
		{
			// While Deserializing is true, both PropertyChanging and PropertyChanged are
			// suppressed. The flag is only changed from outside this class.
			if (Deserializing == false)
			{
				if (PropertyChanged != null)
				{
					this.PropertyChanged(this, e);
				}
			}
		}

		/// <summary>
		///  Raises the PropertyChanging event.
		/// </summary>
		protected virtual void OnPropertyChanging(
			System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (Deserializing == false)
			{
				if (this.PropertyChanging != null)
				{
					this.PropertyChanging(this, e);
				}
			}
		}

		/// <summary>
		///  Test for equality.
		/// </summary>
		/// <param name="bezierCurve1">First operand.</param>
		/// <param name="bezierCurve2">Second operand.</param>
		/// <return>true, if the operands are equal, i.e. have the same public value.</return>
		public static bool operator ==(
			BezierCurve bezierCurve1,
			BezierCurve bezierCurve2)
		{
			// Check for null references firat.
			// If the same references they are surely equal.
			if ((Object)bezierCurve1 == null && (Object)bezierCurve2 == null)
			{
				// Object equality. Same references.
				return true;
			}
			// Check whether only one of them is null.
			// In this case they are surely unequal.
			if (((Object)bezierCurve1 == null) || ((Object)bezierCurve2 == null))
			{
				return false;
			}
			// With both operands non-null, this is value equality on the four points, not
			// reference equality.
			return bezierCurve1.Equals(bezierCurve2);
		}

		/// <summary>
		///  Test for inequality.
		/// </summary>
		/// <param name="bezierCurve1">First operand.</param>
		/// <param name="bezierCurve2">Second operand.</param>
		/// <return>true, if the operands are unequal.</return>
		public static bool operator !=(
			BezierCurve bezierCurve1,
			BezierCurve bezierCurve2)
		{
			// Check for null references firat.
			// If the same references they are surely equal.
			if ((Object)bezierCurve1 == null && (Object)bezierCurve2 == null)
			{
				// Object equality. Same references.
				return false;
			}
			// Check whether only one of them is null.
			// In this case they are surely unequal.
			if (((Object)bezierCurve1 == null) || ((Object)bezierCurve2 == null))
			{
				return true;
			}
			return bezierCurve1.Equals(bezierCurve2) == false;
		}

		/// <summary>
		///  Raise the PropertyChanged event.
		/// </summary>
		protected void RaisePropertyChangedEvent(string propertyName)
		{
			System.ComponentModel.PropertyChangedEventArgs e = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
			OnPropertyChanged(e);
		}

		/// <summary>
		///  Raise the PropertyChanging event.
		/// </summary>
		protected void RaisePropertyChangingEvent(string propertyName)
		{
			System.ComponentModel.PropertyChangedEventArgs e = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
			OnPropertyChanging(e);
		}

		/// <summary>
		/// Renders the fill of this geometry primitive.
		/// </summary>
		/// <param name="graphics">Interface to graphics object for rendering.</param>
		public void RenderFill(
			IRenderGraphics graphics)
		{
			// Check.
			if (IsEmpty == false)
			{
				// Allocate graphics path.
				using (System.Drawing.Drawing2D.GraphicsPath graphicsPath =
					new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding))
				{
					// The curve is added as a true curve, not flattened, in the unit type of the
					// target graphics.
					AddToGraphicsPath(
						graphicsPath,
						graphics.UnitType);
					// Render.
					graphics.FillPath(graphicsPath);
				}
			}
		}

		/// <summary>
		/// Renders the outline of this geometry primitive.
		/// </summary>
		/// <param name="graphics">Interface to graphics object for rendering.</param>
		public void RenderOutline(
			IRenderGraphics graphics)
		{
			// Check.
			if (IsEmpty == false)
			{
				// Get unit type.
				MeasurementUnitType unitType = graphics.UnitType;
				// Render.
				graphics.DrawBezier(
					startPoint.ToPointF(unitType),
					controlPoint1.ToPointF(unitType),
					controlPoint2.ToPointF(unitType),
					endPoint.ToPointF(unitType));
			}
		}

		/// <summary>
		/// Revert order of the primitive. The new primitive only has reversed start
		/// and end point. The figure remains unchanged.
		/// </summary>
		/// <returns>A primitive with reversed order of start and end points.</returns>
		public IGeometry1DPrimitive ReverseStartAndEndPoints()
		{
			// Return a new object with start and end point switched.
			return new BezierCurve(
				endPoint,
				startPoint,
				controlPoint2,
				controlPoint1);
		}

		/// <summary>
		///  Scale element.
		/// </summary>
		/// <param name="scaleX">Scale on X axis.</param>
		/// <param name="scaleY">Scale on Y axis.</param>
		public void Scale(
			float scaleX,
			float scaleY)
		{
			// Call.
			this.Scale(
				scaleX,
				scaleY,
				Point2D.Empty);
		}

		/// <summary>
		///  Scale element.
		/// </summary>
		/// <param name="scaleX">Scale on X axis.</param>
		/// <param name="scaleY">Scale on Y axis.</param>
		/// <param name="origin">The origin to apply the scale factors.</param>
		public void Scale(
			float scaleX,
			float scaleY,
			Point2D origin)
		{
			// Check.
			if (scaleX != 1f || scaleY != 1f)
			{
				// Check.
				if (IsEmpty == false)
				{
					// The scaled copy is used only as a source of points. This instance keeps its
					// identity and its event subscribers.
					BezierCurve curve;
					// Allocate.
					curve = (BezierCurve)GenericGeometry2D.Scale(this, scaleX, scaleY, origin);
					// Set resulting points.
					this.StartPoint = curve.StartPoint;
					// Each point is set through its property, so only the points that actually
					// moved raise change events. A scale of 1 on both axes or an empty curve skips
					// all of this.
					this.EndPoint = curve.EndPoint;
					this.ControlPoint1 = curve.ControlPoint1;
					this.ControlPoint2 = curve.ControlPoint2;
				}
			}
		}

		/// <summary>
		///  Serializes the object using the given archive.
		/// </summary>
		[Description("Serializes the object using the given archive.")]
		public virtual void Serialize(StructuredSerializationArchive archive)
		{
			// Write version.
			archive.WriteVersion(1, 0, 0, 0);
			// Serialize.
			DomSerializationHelper.WritePoint2D(archive, startPoint);
			// The write order must match the read order in Deserialize, and the version written
			// must be one Deserialize asks for.
			DomSerializationHelper.WritePoint2D(archive, endPoint);
			DomSerializationHelper.WritePoint2D(archive, controlPoint1);
			DomSerializationHelper.WritePoint2D(archive, controlPoint2);
		}

		/// <summary>
		/// Transforms all points to the specified unit.
		/// </summary>
		/// <param name="unitType">Unit for converting points.</param>
		public void SetUnitType(
			MeasurementUnitType unitType)
		{
			// Convert the points.
			startPoint.SetUnitType(unitType);
			// Converting writes the fields directly, so no change events are raised for a unit
			// change.
			endPoint.SetUnitType(unitType);
			controlPoint1.SetUnitType(unitType);
			controlPoint2.SetUnitType(unitType);
		}

		/// <summary>
		///  Converts this BezierCurve to a CardinalCurve.
		/// </summary>
		/// <returns>A new curve.</returns>
		public CardinalCurve ToCardinalCurve()
		{
			// Allocate.
			CardinalCurve cardinal = new CardinalCurve();
			// Add points.
			cardinal.Add(startPoint);
			// The points are added in drawing order start, control 1, control 2, end, not in
			// constructor order.
			cardinal.Add(controlPoint1);
			cardinal.Add(controlPoint2);
			cardinal.Add(endPoint);
			// Return result.
			return cardinal;
		}

		/// <summary>
		///  Converts this BezierCurve to a curve.
		/// </summary>
		/// <returns>A new curve.</returns>
		public Curve ToCurve()
		{
			// Allocate.
			Curve curve = new Curve(
				startPoint,
				endPoint,
				ControlPoint1);
			// Return result.
			return curve;
		}

		/// <summary>
		///  Converts this BezierCurve to an element.
		/// </summary>
		/// <returns>A new element.</returns>
		public Element ToElement()
		{
			// Allocate.
			ElementBezierCurve element = new ElementBezierCurve(this);
			// Return result.
			return element;
		}

		/// <summary>
		///  Converts this BezierCurve to a line.
		/// </summary>
		/// <returns>A new line.</returns>
		public Line ToLine()
		{
			// Allocate.
			Line line = new Line(
				startPoint,
				endPoint);
			// Return result.
			return line;
		}

		/// <summary>
		///  Converts this BezierCurve to a path.
		/// </summary>
		/// <param name="closeFigure">Flag true to close the figure.</param>
		/// <returns>A new path.</returns>
		public Path ToPath(
			bool closeFigure)
		{
			// Allocate.
			return GenericGeometry2D.ConvertToPath(
				this,
				closeFigure);
		}
		
		/// <summary>
		///  Converts this BezierCurve to a polyspline.
		/// </summary>
		/// <returns>A new Polyspline.</returns>
		public Polyspline ToPolyspline()
		{
			// Allocate.
			return GenericGeometry2D.ConvertToPolyspline(
				this);
		}

		/// <summary>
		///  Return a string that represents the current object.
		/// </summary>
		/// <returns>String value that represents the current object.</returns>
		public override string ToString()
		{
			// Allocate a type converter for this type.
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(BezierCurve));
			// The text comes from the type converter registered on this class through its
			// TypeConverter attribute.
			return converter.ConvertToString(this);
		}

		/// <summary>
		///  Return a string that represents the current object using a specific culture.
		/// </summary>
		/// <returns>String value that represents the current object.</returns>
		public string ToString(
			CultureInfo culture)
		{
			// Allocate a type converter for this type.
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(BezierCurve));
			// A null context is passed, so only the culture affects formatting.
			return converter.ConvertToString(null, culture, this);
		}

		/// <summary>
		///  Transform the primitive.
		/// </summary>
		/// <param name="transforms">Transform operations queue.</param>
		public IGeometryPrimitive Transform(
			TransformOperationQueue transforms)
		{
			if (transforms == null)
			{
				throw new ArgumentNullException("transforms");
			}
			// Indexes 0 to 3 follow the constructor order. Only the array copy is transformed, and
			// this curve is left unchanged.
			Point2D[] points = new Point2D[] { startPoint, endPoint, controlPoint1, controlPoint2 };
			transforms.TransformPoints(points);
			return new BezierCurve(points[0], points[1], points[2], points[3]);
		}

		#endregion Public instance methods.

		#region Public instance properties.

		/// <summary>
		/// Gets the bounding rectangle.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		public Rectangle2D Bounds
		{
			get
			{
				return GenericGeometry2D.GetBounds(this, true);
			}
		}

		/// <summary>
		/// Gets a value that indicates that the figure associated with this
		/// geometry primitive is 'open' if value is false and 'closed' if
		/// value is true.
		/// </summary>
		[Description("A flag that specifies whether the figure that corresponds to this geometry primitive is 'open' or 'closed'")]
		[Browsable(false)]
		public bool Closed
		{
			get
			{
				// A Bezier curve always reports an open figure. Because Equals compares Closed,
				// two curves compare equal exactly when their four points do.
				return false;
			}
		}

		/// <summary>
		///  Gets the first control point for this Bezier curve.
		/// </summary>
		[Description("First control point of the Bezier curve.")]
		[Recordable(true)]
		[RecordingCollapsible(true)]
		public Point2D ControlPoint1
		{
			get
			{
				return controlPoint1;
			}
			set
			{
				// Raise event.
				if (controlPoint1 != value)
				{
					// PropertyChanging is raised before the assignment, so handlers still see the
					// old value. Assigning an equal value raises neither event.
					RaisePropertyChangingEvent("ControlPoint1");
					controlPoint1 = value;
					RaisePropertyChangedEvent("ControlPoint1");
				}
			}
		}

		/// <summary>
		///  Gets the second control point for this Bezier curve.
		/// </summary>
		[Description("Second control point of the Bezier curve.")]
		[Recordable(true)]
		[RecordingCollapsible(true)]
		public Point2D ControlPoint2
		{
			get
			{
				return controlPoint2;
			}
			set
			{
				// Raise event.
				if (controlPoint2 != value)
				{
					// PropertyChanging is raised before the assignment, so handlers still see the
					// old value. Assigning an equal value raises neither event.
					RaisePropertyChangingEvent("ControlPoint2");
					controlPoint2 = value;
					RaisePropertyChangedEvent("ControlPoint2");
				}
			}
		}

		/// <summary>
		///  Object deserializing flag.
		/// </summary>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{
			get
			{
				return deserializing;
			}
			// Changing this flag raises no events itself.
			set
			{
				// Set value.
				deserializing = value;
			}
		}

		/// <summary>
		///  Gets an empty bezier curve.
		/// </summary>
		public static BezierCurve Empty
		{
			get
			{
				// A new instance is returned on each call, so changing the result never affects
				// another caller.
				return new BezierCurve();
			}
		}

		/// <summary>
		///  Gets the end point for this Bezier curve.
		/// </summary>
		[Description("End point of the Bezier curve.")]
		[Recordable(true)]
		[RecordingCollapsible(true)]
		public Point2D EndPoint
		{
			get
			{
				return endPoint;
			}
			set
			{
				// Raise event.
				if (endPoint != value)
				{
					// PropertyChanging is raised before the assignment, so handlers still see the
					// old value. Assigning an equal value raises neither event.
					RaisePropertyChangingEvent("EndPoint");
					endPoint = value;
					RaisePropertyChangedEvent("EndPoint");
				}
			}
		}

		/// <summary>
		///  Tests whether all geometry primitives are empty.
		/// </summary>
		[Browsable(false)]
		public bool IsEmpty
		{
			get
			{
				// The curve is empty only when all four points are empty. A curve with just one
				// point set is still drawn, hit-tested and scaled.
				return
					startPoint.IsEmpty &&
					endPoint.IsEmpty &&
					controlPoint1.IsEmpty &&
					controlPoint2.IsEmpty;
			}
		}

		/// <summary>
		///  Gets the starting point for this Bezier curve.
		/// </summary>
		[Description("Starting point of the Bezier curve.")]
		[Recordable(true)]
		[RecordingCollapsible(true)]
		public Point2D StartPoint
		{
			get
			{
				return startPoint;
			}
			set
			{
				// Raise event.
				if (startPoint != value)
				{
					// PropertyChanging is raised before the assignment, so handlers still see the
					// old value. Assigning an equal value raises neither event.
					RaisePropertyChangingEvent("StartPoint");
					startPoint = value;
					RaisePropertyChangedEvent("StartPoint");
				}
			}
		}

		#endregion Public instance properties.
	}
}
