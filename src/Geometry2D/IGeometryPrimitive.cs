using System;
using System.Drawing.Drawing2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix.Geometry2D
{
	/// <summary>
	/// Defines a geometric primitive: a shape in two dimensional space whose coordinates carry units of measurement.
	/// </summary>
	public interface IGeometryPrimitive : ICloneable
	{
		/// <summary>
		/// Gets the smallest rectangle that holds the primitive.
		/// </summary>
		Rectangle2D Bounds { get; }

		/// <summary>
		/// Gets whether the primitive is empty.
		/// </summary>
		bool IsEmpty { get; }

		/// <summary>
		/// Adds the primitive to a graphics path, in the given unit type.
		/// </summary>
		void AddToGraphicsPath(GraphicsPath graphicsPath, MeasurementUnitType unitType);

		/// <summary>
		/// Adds the primitive to a graphics path, in the given unit type, optionally flattened to line segments.
		/// </summary>
		void AddToGraphicsPath(GraphicsPath graphicsPath, MeasurementUnitType unitType, bool flatten);

		/// <summary>
		/// Gets whether the point lies inside the primitive.
		/// </summary>
		bool Contains(Point2D point);

		/// <summary>
		/// Gets whether the point lies inside the primitive widened by the given outline width.
		/// </summary>
		bool Contains(Point2D point, IMeasurementUnit outlineWidth);

		/// <summary>
		/// Gets whether the point lies on the outline of the primitive.
		/// </summary>
		bool ContainsOnOutline(Point2D point);

		/// <summary>
		/// Gets whether the point lies on the outline of the primitive drawn with the given width.
		/// </summary>
		bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWidth);

		/// <summary>
		/// Copies the state of another primitive of the same kind into this one.
		/// </summary>
		void CopyFrom(IGeometryPrimitive primitive);

		/// <summary>
		/// Gets the unit type of the primitive's coordinates.
		/// </summary>
		MeasurementUnitType GetUnitType();

		/// <summary>
		/// Gets the unit type of the primitive's coordinates and whether they use more than one unit type.
		/// </summary>
		MeasurementUnitType GetUnitType(out bool mixedUnitTypes);

		/// <summary>
		/// Sets the unit type of all the primitive's coordinates.
		/// </summary>
		void SetUnitType(MeasurementUnitType unitType);

		/// <summary>
		/// Returns the primitive with the transformations of the queue undone.
		/// </summary>
		IGeometryPrimitive Invert(TransformOperationQueue transforms);

		/// <summary>
		/// Returns the primitive with the transformations of the queue applied.
		/// </summary>
		IGeometryPrimitive Transform(TransformOperationQueue transforms);

		/// <summary>
		/// Moves the primitive by the given offset.
		/// </summary>
		void Offset(Point2D offset);

		/// <summary>
		/// Scales the primitive about the origin.
		/// </summary>
		void Scale(float scaleX, float scaleY);

		/// <summary>
		/// Scales the primitive about the given point.
		/// </summary>
		void Scale(float scaleX, float scaleY, Point2D origin);

		/// <summary>
		/// Fills the primitive's interior on the render graphics.
		/// </summary>
		void RenderFill(IRenderGraphics graphics);

		/// <summary>
		/// Draws the primitive's outline on the render graphics.
		/// </summary>
		void RenderOutline(IRenderGraphics graphics);

		/// <summary>
		/// Creates a diagram element that shows the primitive.
		/// </summary>
		Element ToElement();

		/// <summary>
		/// Converts the primitive to a polyspline.
		/// </summary>
		Polyspline ToPolyspline();
	}

	/// <summary>
	/// Defines a one dimensional primitive: a line or curve running from a start point to an end point.
	/// </summary>
	public interface IGeometry1DPrimitive : IGeometryPrimitive
	{
		/// <summary>
		/// Gets or sets the start point.
		/// </summary>
		Point2D StartPoint { get; set; }

		/// <summary>
		/// Gets or sets the end point.
		/// </summary>
		Point2D EndPoint { get; set; }

		/// <summary>
		/// Gets whether the end point meets the start point.
		/// </summary>
		bool Closed { get; }

		/// <summary>
		/// Returns the primitive running the other way, from the end point to the start point.
		/// </summary>
		IGeometry1DPrimitive ReverseStartAndEndPoints();
	}

	/// <summary>
	/// Defines a two dimensional primitive: a shape with a width and a height.
	/// </summary>
	public interface IGeometry2DPrimitive : IGeometryPrimitive
	{
		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		IMeasurementUnit Width { get; set; }

		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		IMeasurementUnit Height { get; set; }
	}

	/// <summary>
	/// Defines one affine transformation that a <see cref="TransformOperationQueue"/> applies.
	/// </summary>
	public interface ITransformOperation : ICloneable
	{
		/// <summary>
		/// Occurs when a property of the operation has changed.
		/// </summary>
		event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Occurs when a property of the operation is about to change.
		/// </summary>
		event System.ComponentModel.PropertyChangedEventHandler PropertyChanging;

		/// <summary>
		/// Gets whether the operation changes nothing.
		/// </summary>
		bool IsEmpty { get; }

		/// <summary>
		/// Appends the operation to a matrix whose coordinates are in the given unit type.
		/// </summary>
		void Apply(Matrix matrix, MeasurementUnitType unitType);

		/// <summary>
		/// Gets whether the other operation can be merged into this one.
		/// </summary>
		bool CanMerge(ITransformOperation operation);

		/// <summary>
		/// Merges the other operation into this one.
		/// </summary>
		void Merge(ITransformOperation operation);

		/// <summary>
		/// Returns the operation that undoes this one.
		/// </summary>
		ITransformOperation Invert();
	}
}
