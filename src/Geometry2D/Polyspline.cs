using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using IxdaLio.Serialization;
using IxdaLio.DrariRix.Design;
using IxdaLio.DrariRix.Measurement;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;

namespace IxdaLio.DrariRix.Geometry2D
{
	/// <summary>
	/// 	Represents a chain of geometry elements (lines, arcs, curves).
	/// </summary>
	[TypeConverter(typeof(PolysplineConverter))]
	public class Polyspline : IGeometry1DPrimitive, IGeometryPrimitive, ICloneable, IDisposable, IxdaLio.Serialization.IInlineSerialization 
	{
		#region Fields

		private bool			closed;
		[Description("The deserializing flag for deserialization.")]
		private bool			deserializing;
		private bool			disposed;

		#endregion

		#region Construction and initialization

		/// <summary>
		/// 	Initializes a new instance of the <see cref="Polyspline"/> class.
		/// </summary>
		/// <overloads>
		/// 	Initializes a new instance of the <see cref="Polyspline"/> class.
		/// </overloads>
		public Polyspline()
		{
			closed = false;
			points = new PolysplinePointCollection(this);
			elements = new PolysplineElementCollection(this);
			HookPointsEvents();
			HookElementsEvents();
		}

		/// <summary>
		/// 	Constructor.
		/// </summary>
		/// <param name="archive">
		/// 	Archive that contains the serialized form of the object. 
		/// </param>
		[Description("Constructor.")]
		private Polyspline(StructuredDeserializationArchive archive)
		{
		}

		#endregion

		#region Public methods

		/// <summary>	
		///	Calculates and appends a path of the polyspline to a GraphicsPath instance.
		/// </summary>
		/// <overloads> 	
		///	Calculates and appends a path of the polyspline to a GraphicsPath instance.
		/// </overloads>
		/// <param name="path">
		///	GraphicsPath instance the path is appended to. 
		/// </param>
		/// <param name="unitType">
		///	Measurement unit type that is used for calculation of the length of the path.
		/// </param>
		/// <remarks>
		///	This method appends the path of an instance to the GraphicsPath instance.
		///	The unit type is used for calculation of every element of the path.
		/// </remarks>
		/// <exception cref="ArgumentNullException">
		///	Thrown when <paramref name="path"/> parameter is <see langword="null"/>.
		/// </exception>
		public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType)
		{
			AddToGraphicsPath(path, unitType, false);
		}

		/// <summary>	
		///	Calculates and appends a path of the polyspline to a GraphicsPath instance.
		/// </summary>
		/// <overloads> 	
		///	Calculates and appends a path of the polyspline to a GraphicsPath instance.
		/// </overloads>
		/// <param name="path">
		///	GraphicsPath instance the path is appended to. 
		/// </param>
		/// <param name="unitType">
		///
		///	Measurement unit type that is used for calculation of the length of the path.
		/// </param>
		/// <param name="flatten">
		///	Specifies whether the path of the polyspline will be flattened into simple line segments
		///	or a polyspline will be directly added to the GraphicsPatch instance.
		/// </param>
		/// <remarks>
		///	This method appends the path of an instance to the GraphicsPath instance.
		///	The unit type is used for calculation of every element of the path.
		/// </remarks>
		/// <exception cref="ArgumentNullException">
		///	Thrown when <paramref name="path"/> parameter is <see langword="null"/>.
		/// </exception>
		public void AddToGraphicsPath(GraphicsPath path, MeasurementUnitType unitType, bool flatten)
		{
			if (path == null)
				throw new ArgumentNullException("path");

			if (IsEmpty)
				return;

			// Without flattening, each element adds its own curve data in the requested unit. The
			// flattening branches below instead add elements in points, except when the figure is
			// closed.
			if (!flatten)
			{
				for (int i = 0; i < elements.Count; i++)
					Elements[i].AddToGraphicsPath(path, unitType, flatten);
			}
			else
			{
				// Flatness is a quarter pixel expressed in the caller's unit, so curves keep
				// sub-pixel accuracy at any scale. For example, if one unit of unitType is 4
				// pixels, flatness is 0.25 / 4 = 0.0625 units.
				float flatness = (float)(0.25m /
					(decimal)UnitPixel.ToPixel(new MeasurementUnit(1, unitType)).Value);
				using (Matrix matrix = new Matrix())
				{
					if (Closed)
					{
						// Closed figures are built in a separate path so that only this figure is
						// flattened. It is then appended as a single polygon, which closes the
						// outline without adding an extra element.
						using (GraphicsPath tempPath = new GraphicsPath(path.FillMode))
						{
							for (int i = 0; i < elements.Count; i++)
								Elements[i].AddToGraphicsPath(tempPath, unitType, false);

							RectangleF bounds = tempPath.GetBounds();
							// A zero-size bound would produce a zero cap, so the cap is applied
							// only when the figure has extent.
							if (!bounds.Size.IsEmpty)
							{
								// Small figures need a finer tolerance than the pixel-based value.
								// For example, bounds of 100 x 50 give a cap of 150 / 500 = 0.3.
								float maxFlatness = (bounds.Width + bounds.Height)/500;
								if (flatness > maxFlatness)
									flatness = maxFlatness;
							}

							tempPath.Flatten(matrix, flatness);
							path.AddPolygon(tempPath.PathPoints);
							// The marker separates this figure from later content added to the
							// same path.
							path.SetMarkers();
						}
					}
					else if (path.PointCount == 0)
					{
						for (int i = 0; i < elements.Count; i++)
							Elements[i].AddToGraphicsPath(path, MeasurementUnitType.Point, false);

						RectangleF bounds = path.GetBounds();
						if (!bounds.Size.IsEmpty)
						{
							float maxFlatness = (bounds.Width + bounds.Height)/500;
							if (flatness > maxFlatness)
								flatness = maxFlatness;
						}

						path.Flatten(matrix, flatness);
					}
					else
					{
						// The caller's path already holds figures, so this one is flattened
						// separately and appended unconnected. Flattening the caller's path would
						// also flatten what it already contains.
						using (GraphicsPath tempPath = new GraphicsPath(path.FillMode))
						{
							for (int i = 0; i < elements.Count; i++)
								Elements[i].AddToGraphicsPath(tempPath, MeasurementUnitType.Point, false);

							if (tempPath.PointCount > 0)
							{
								RectangleF bounds = tempPath.GetBounds();
								if (!bounds.Size.IsEmpty)
								{
									// The net effect caps flatness at (width + height) / 200. When
									// the ratio is above 1000, flatness is already below (width +
									// height) / 1000, so that branch never lowers it. For example,
									// a sum of 100 with flatness 1 gives a ratio of 100, which is
									// below 200, so flatness drops to 0.5.
									float maxFlatness = flatness;
									if ((bounds.Width + bounds.Height)/flatness > 1000)
										maxFlatness = (bounds.Width + bounds.Height)/1000;
									else if ((bounds.Width + bounds.Height)/flatness < 200)
										maxFlatness = (bounds.Width + bounds.Height)/200;

									if (flatness > maxFlatness)
										flatness = maxFlatness;
								}

								tempPath.Flatten(matrix, flatness);
								// Only non-empty results are appended, so no stray marker is set
								// for an empty figure.
								if (tempPath.PointCount > 0)
								{
									path.AddPath(tempPath, false);
									path.SetMarkers();
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 	Adds a geometry element at the beginning of the polyspline.
		/// </summary>
		/// <param name="element">
		/// 	Element to add.
		/// </param>
		/// <remarks>
		/// <para>	
		///	This methods adds the specified element at the beginning of the polyspline.
		///	The first and beginning points of the polyspline are adjusted accordingly.
		/// </para>
		/// <para>
		///	The <see cref="Polyspline"/> instance must not be a closed figure otherwise
		///	an exception will be thrown.
		/// </para>
		/// <para>
		///	If the end point of the element does not correspond to the start point
		///	of the polyspline, a connecting line is inserted between them.
		/// </para>
		/// </remarks>
		/// <exception cref="NotSupportedException">
		/// 	Thrown when the <see cref="Closed"/> property equals to <see langword="true"/>.
		/// </exception>
		public void AddToHead(IGeometry1DPrimitive element)
		{
			// Closed chains reject new elements because the closing element must stay last.
			if (Closed)
				throw new NotSupportedException("Adding new elements to closed polyspline is not supported");

			elements.Insert(0, element);
			// The first element supplies both points. After that, an open polyspline keeps
			// points.Count equal to elements.Count + 1.
			if (elements.Count == 1)
			{
				points.Add(element.StartPoint);
				points.Add(element.EndPoint);
				return;
			}

			// When the ends meet, only the new start point is needed. Otherwise a connecting line
			// is placed at index 1, between the new element and the old start, and both of the
			// element's ends become points.
			if (element.EndPoint == this.StartPoint)
				points.Insert(0, element.StartPoint);
			else
			{
				elements.Insert(1, new Line(element.EndPoint, this.StartPoint));
				points.Insert(0, element.StartPoint);
				points.Insert(1, element.EndPoint);
			}
		}

		/// <summary>
		/// 	Adds a geometry element at the end of the polyspline.
		/// </summary>
		/// <param name="element">
		/// 	Element to add.
		/// </param>
		/// <remarks>
		/// <para>	
		///	This methods adds the specified element at the end of the polyspline.
		///	The last and end points of the polyspline are adjusted accordingly.
		/// </para>
		/// <para>
		///	The <see cref="Polyspline"/> instance must not be a closed figure otherwise
		///	an exception will be thrown.
		/// </para>
		/// <para>
		///	If the start point of the element does not correspond to the end point
		///	of the polyspline, a connecting line is inserted between them.
		/// </para>
		/// </remarks>
		/// <exception cref="NotSupportedException">
		/// 	Thrown when the <see cref="Closed"/> property equals to <see langword="true"/>.
		/// </exception>
		public void AddToTail(IGeometry1DPrimitive element)
		{
			if (Closed)
				throw new NotSupportedException("Adding new elements to closed polyspline is not supported");

			elements.Add(element);
			if (elements.Count == 1)
			{
				points.Add(element.StartPoint);
				points.Add(element.EndPoint);
				return;
			}

			// When the ends meet, only the new end point is added. Otherwise the connecting line
			// goes just before the new element, and both of its ends become points.
			if (element.StartPoint == this.EndPoint)
				points.Add(element.EndPoint);
			else
			{
				// Count - 1 is the index of the element just added, so the line is inserted ahead
				// of it.
				elements.Insert(elements.Count - 1, new Line(this.EndPoint, element.StartPoint));
				points.Add(element.StartPoint);
				points.Add(element.EndPoint);
			}
		}
		
		/// <summary>
		/// 	Creates an exact copy of this <see cref="Polyspline"/>.
		/// </summary>
		/// <returns>
		/// 	The <see cref="Polyspline"/> this method creates, cast as an object.
		/// </returns>
		public object Clone()
		{
			Polyspline polyspline = new Polyspline();
			// The constructor's collections are unhooked and disposed before they are replaced, so
			// the clone only listens to the cloned collections.
			polyspline.UnhookPointsEvents();
			polyspline.UnhookElementsEvents();
			if (polyspline.points != null)
				polyspline.points.Dispose();
			polyspline.points = points.Clone(polyspline);
			if (polyspline.elements != null)
				polyspline.elements.Dispose();
			polyspline.elements = elements.Clone(polyspline);
			// The field is set directly, so no Closed change events are raised on the clone.
			polyspline.closed = Closed;
			polyspline.HookPointsEvents();
			polyspline.HookElementsEvents();
			return polyspline;
		}

		/// <summary>
		/// 	Merges the start and end points of the polyspline to make it a closed figure.
		/// </summary>
		/// <exception cref="NotSupportedException">
		/// 	Thrown when the <see cref="IsEmpty"/> property is <see langword="true"/>.
		/// </exception>
		public void CloseFigure()
		{
			if (!Closed)
			{
				if (IsEmpty)
					throw new NotSupportedException("Converting empty polyspline to the closed figure is not supported");

				RaisePropertyChangingEvent("Closed");
				// A new closing line is needed when the ends differ. It is also needed for a
				// single element, which has no other way to close. Otherwise the duplicate last
				// point is dropped and the last element already ends at the start.
				if (!EndPoint.Equals(StartPoint) || elements.Count == 1)
					elements.Add(new Line(this.EndPoint, this.StartPoint));
				else
					Points.RemoveAt(Points.Count - 1);
				// After closing, points.Count equals elements.Count in both branches.
				closed = true;
				RaisePropertyChangedEvent("Closed");
			}
		}

		/// <summary>
		/// 	Merges the end points of the specified polyspline element to make polyspline
		/// 	a closed figure.
		/// </summary>
		/// <param name="primitive">
		/// 	Element which end points are to be merged with the end points of the polyspline 
		/// 	to make the polyspline a closed figure.
		/// </param>
		/// <exception cref="NotSupportedException">
		/// 	Thrown when the <see cref="IsEmpty"/> property is <see langword="true"/>.
		/// </exception>
		public void CloseFigure(IGeometry1DPrimitive primitive)
		{
			if (!Closed)
			{
				if (IsEmpty)
					throw new NotSupportedException("Converting empty polyspline to the closed figure is not supported");

				RaisePropertyChangingEvent("Closed");
				// Connecting lines are added only for ends that do not already touch. The
				// primitive itself is always added as the last element.
				if (primitive.StartPoint != EndPoint)
				{
					elements.Add(new Line(this.EndPoint, primitive.StartPoint));
					points.Add(primitive.StartPoint);
				}

				if (primitive.EndPoint != StartPoint)
				{
					elements.Insert(0, new Line(primitive.EndPoint, StartPoint));
					// The primitive's end point becomes the new first point, because the chain now
					// starts where the primitive ends.
					points.Insert(0, primitive.EndPoint);
				}

				elements.Add(primitive);
				closed = true;
				RaisePropertyChangedEvent("Closed");
			}
		}

		/// <summary>
		/// 	Determines whether the polyspline contains a specified <see cref="Point2D"/>.
		/// </summary>
		/// <param name="point">
		/// 	The <see cref="Point2D"/> to test.
		/// </param>
		/// <returns>
		/// 	<b>true</b> if point is contained within polyspline; otherwise, <b>false</b>.
		/// </returns>
		public bool Contains(Point2D point)
		{
			if (IsEmpty)
				return false;

			return GenericGeometry2D.Contains(this, point);
		}

		/// <summary>
		/// 	Determines whether the polyspline contains a specified <see cref="Point2D"/> and
		/// 	the outline weight.
		/// </summary>
		/// <param name="point">
		/// 	The <see cref="Point2D"/> to test.
		/// </param>
		/// <param name="outlineWeight">
		/// 	<see cref="IMeasurementUnit"/> that defines weight of the polyspline outline.
		/// </param>
		/// <returns>
		/// 	<b>true</b> if point is contained within polyspline; otherwise, <b>false</b>.
		/// </returns>
		public bool Contains(Point2D point, IMeasurementUnit outlineWeight)
		{
			if (IsEmpty)
				return false;

			return GenericGeometry2D.Contains(this, point, outlineWeight);
		}

		/// <summary>
		/// 	Determines whether the outline of the polyspline contains a specified <see cref="Point2D"/>.
		/// </summary>
		/// <param name="point">
		/// 	The point to test for.
		/// </param>
		/// <returns>
		/// 	<b>true</b> if point is contained within the polyspline outline; otherwise, <b>false</b>.
		/// </returns>
		public bool ContainsOnOutline(Point2D point)
		{
			if (IsEmpty)
				return false;

			return GenericGeometry2D.ContainsOnOutline(this, point);
		}

		/// <summary>
		/// 	Determines whether the polyspline outline contains a specified <see cref="Point2D"/>
		/// 	and the outline weight.
		/// </summary>
		/// <param name="point">
		/// 	The <see cref="Point2D"/> to test.
		/// </param>
		/// <param name="outlineWeight">
		/// 	<see cref="IMeasurementUnit"/> that defines weight of the polyspline outline.
		/// </param>
		/// <returns>
		/// 	<b>true</b> if point is contained within the polyspline outline; otherwise, <b>false</b>.
		/// </returns>
		public bool ContainsOnOutline(Point2D point, IMeasurementUnit outlineWeight)
		{
			if (IsEmpty)
				return false;

			return GenericGeometry2D.ContainsOnOutline(this, point, outlineWeight);
		}
			
		/// <summary>
		/// 	Copies initial data from the specified object.
		/// </summary>
		/// <param name="source">
		/// 	The <see cref="Polyspline"/> to copy from.
		/// </param>
		public void CopyFrom(Polyspline source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			// Copying from itself is skipped, because the old collections would be discarded
			// before they were cloned.
			if (source != this)
			{
				RaisePropertyChangingEvent("Elements");
				RaisePropertyChangingEvent("Points");
				// Handlers are removed from the old collections before the swap and attached to
				// the new ones afterwards, so old collections no longer raise events on this
				// instance.
				UnhookPointsEvents();
				UnhookElementsEvents();

				// The old collections are handed to DisposableObjects and not disposed here.
				if (elements != null)
					DisposableObjects.AddDisposableObject(this, elements, false);
				elements = source.Elements.Clone(this);

				if (points != null)
					DisposableObjects.AddDisposableObject(this, points, false);
				points = source.Points.Clone(this);

				closed = source.Closed;
				HookElementsEvents();
				HookPointsEvents();
				RaisePropertyChangedEvent("Points");
				RaisePropertyChangedEvent("Elements");
			}				
		}

		void IGeometryPrimitive.CopyFrom(IGeometryPrimitive primitive)
		{
			// A non-Polyspline argument becomes null here and so throws ArgumentNullException.
			CopyFrom(primitive as Polyspline);
		}

		Polyspline IGeometryPrimitive.ToPolyspline()
		{
			return (Polyspline)Clone();
		}

		/// <summary>
		/// 	Decomposes <see cref="IGeometryPrimitive"/> to an array 
		/// 	of <see cref="IGeometry1DPrimitive"/>, if the specified <see cref="IGeometryPrimitive"/> 
		/// 	supports it.
		/// </summary>
		/// <param name="primitive">
		/// 	The <see cref="IGeometryPrimitive"/> to decompose.
		/// </param>
		/// <returns>
		/// 	An array of <see cref="IGeometry1DPrimitive"/> if the <see cref="IGeometryPrimitive"/>
		/// 	supports the operation, <see langword="null"/> otherwise.
		/// </returns>
		public IGeometry1DPrimitive[] DecomposePrimitive(IGeometryPrimitive primitive)
		{
			// For a Polyspline argument this returns a clone, so the returned elements are copies
			// of its elements.
			Polyspline polyspline = primitive.ToPolyspline();
			if (polyspline == null)
				return null;
			
			IGeometry1DPrimitive[] elements = new IGeometry1DPrimitive[polyspline.Elements.Count];
			polyspline.Elements.CopyTo(elements, 0);
			return elements;
		}

		/// <summary>
		/// 	Deserializes the object using the given archive.
		/// </summary>
		/// <param name="archive">
		/// 	Archive that contains the serialized form of the object. 
		/// </param>
		[Description("Deserializes the object using the given archive.")]
		public virtual void Deserialize(StructuredDeserializationArchive archive)
		{
			// The read order must match Serialize: version, points, elements, then closed.
			archive.ReadVersion(1, 0, 0, 0);

			points = new PolysplinePointCollection(this);
			points.Deserialize(archive);

			elements = new PolysplineElementCollection(this);
			elements.Deserialize(archive);

			closed = archive.ReadBoolean();
			// Handlers are attached only after loading, so filling the collections raises no
			// change events.
			HookPointsEvents();
			HookElementsEvents();
		}

		/// <summary>
		/// 	Releases all references to objects this object owns.
		/// </summary>
		public virtual void Dispose()
		{
			// A repeated call does nothing. Events are unhooked before the collections are
			// disposed and set to null.
			if (!disposed)
			{
				UnhookPointsEvents();
				UnhookElementsEvents();
				
				if (points != null)
				{
					points.Dispose();
					points = null;
				}

				if (elements != null)
				{
					elements.Dispose();
					elements = null;
				}
			}

			disposed = true;
		}

		/// <summary>
		/// 	Determines whether the specified <see cref="Object"/> is equal to the current polyspline.
		/// </summary>
		/// <param name="obj">
		/// 	The <see cref="Object"/> to compare with the current <see cref="Polyspline"/>.
		/// </param>
		/// <returns>
		/// 	<b>true</b> if the specified <see cref="Object"/> is equal to the current <see cref="Polyspline"/>; 
		/// 	otherwise, <b>false</b>.
		/// </returns>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (!(obj is Polyspline))
				return false;

			Polyspline polyspline = (Polyspline)obj;
			// Only the elements are compared, pairwise and in order. Closed and Points are not
			// part of equality.
			if (Elements.Count != polyspline.Elements.Count)
				return false;
			
			for (int i = 0; i < Elements.Count; i++)
				if (!Elements[i].Equals(polyspline.Elements[i]))
					return false;

			return true;
		}

		/// <summary>
		/// 	Converts the polyspline geometry to a gemoetry primitive consisting of simple line segments
		/// 	if this geometry is open figure, or to a <see cref="Polygon"/> if the polyspline
		/// 	geometry is closed.
		/// </summary>
		/// <param name="unitType">
		/// 	Measurement unit to use for calculations.
		/// </param>	
		/// <remarks>
		/// 	This method is effective when converting elliptic arcs, cardinal spline curves,
		/// 	bezier curves and B-spline curves to a simple representation.
		/// </remarks>
		public IGeometryPrimitive Flatten(MeasurementUnitType unitType)
		{
			// Returns null for an empty chain, not an empty shape.
			if (elements.Count == 0)
				return null;

			using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
			{
				// The path is always built in points and then converted, so the flattening
				// tolerance is computed in a single unit.
				MeasurementUnitType tempUnitType = MeasurementUnitType.Point;
				AddToGraphicsPath(path, tempUnitType, true);
				// A closed chain becomes a Polygon, and an open one becomes Lines built from the
				// same flattened points.
				if (Closed)
				{
					Polygon polygon = new Polygon();
					for (int i = 0; i < path.PointCount; i++)
					{
						Point2D point = new Point2D(path.PathPoints[i], tempUnitType);
						if (tempUnitType != unitType)
							point = new Point2D(point.ToPointF(unitType), unitType);
						polygon.Add(point);
					}

					return polygon;
				}

				Lines lines = new Lines();
				for (int i = 0; i < path.PointCount; i++)
				{
					Point2D point = new Point2D(path.PathPoints[i], tempUnitType);
					if (tempUnitType != unitType)
						point = new Point2D(point.ToPointF(unitType), unitType);
					lines.Add(point);
				}

				return lines;
			}
		}

		/// <summary>
		/// 	Returns hash code for the <see cref="Polyspline"/> instance.
		/// </summary>
		/// <returns>
		/// 	A hashcode for the <see cref="Polyspline"/> that is suitable
		/// 	for use in hashing algorithms and data structures like a hash table. 
		/// </returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// 	Returns unit type of the geometry.
		/// </summary>
		/// <returns>
		/// 	<see cref="MeasurementUnitType"/> of the geometry.
		/// </returns>
		public MeasurementUnitType GetUnitType()
		{
			bool mixed;
			return GetUnitType(out mixed);
		}

		/// <summary>
		/// 	Returns unit type of the geometry, and determines if different unit types were used for
		/// 	two or more points of the geometry (for instance LineString.Begin uses centimeters, 
		/// 	and LineString.End uses inches).
		/// </summary>
		/// <param name="mixed">
		/// 	<see langword="out"/>-parameter, specifies whether different unit types were used for two or
		/// 	more points.
		/// </param>
		/// <returns>
		/// 	<see cref="MeasurementUnitType"/> of the geometry.
		/// </returns>
		public MeasurementUnitType GetUnitType(out bool mixed)
		{
			// mixed is true when the points or the elements use more than one unit, or when the
			// two collections disagree. The points' unit type is returned in every case.
			MeasurementUnitType xUnitType = points.GetUnitType(out mixed);
			if (!mixed)
			{
				MeasurementUnitType yUnitType = elements.GetUnitType(out mixed);
				if (!mixed && yUnitType == xUnitType)
					return xUnitType;
				// Points and elements each use a single unit, but they differ from each other.
				mixed = true;
			}

			return xUnitType;
		}

		/// <summary>
		/// 	Inverts the specified geometry and returns the result.
		/// </summary>	
		/// <param name="transforms">
		/// 	Used for inverting instances of <see cref="ArcEllipticAbsolute"/> or <see cref="ArcEllipticRelative"/>.
		/// </param>
		/// <returns>	
		/// 	A new <see cref="IGeometryPrimitive"/> which is an inverted copy of the specified geometry.
		/// </returns>
		public IGeometryPrimitive Invert(TransformOperationQueue transforms)
		{
			if (transforms == null)
				throw new ArgumentNullException("transforms");

			// The result is built element by element, so it is a new open or closed chain and this
			// instance is not modified.
			Polyspline polyspline = new Polyspline();
			if (!IsEmpty)
			{
				for (int i = 0; i < elements.Count; i++)
				{
					IGeometry1DPrimitive element = Elements[i];
					element = (IGeometry1DPrimitive)element.Invert(transforms);

					if (Closed && i == elements.Count - 1)
					{
						// The last element of a closed figure must meet the chain at both ends. An
						// arc keeps its inverted shape and the chain's point moves to it instead;
						// any other element is snapped onto the chain's point.
						if (polyspline.EndPoint != element.StartPoint)
						{
							if (element is Arc)
								polyspline.EndPoint = element.StartPoint;
							else
								element.StartPoint = polyspline.EndPoint;
						}
						if (polyspline.StartPoint != element.EndPoint)
						{
							if (element is Arc)
								polyspline.StartPoint = element.EndPoint;
							else
								element.EndPoint = polyspline.StartPoint;
						}

						// CloseFigure adds connecting lines only where the endpoints still differ,
						// which cannot happen after the snapping above.
						polyspline.CloseFigure(element);
					}
					else
					{
						// The first element has nothing to connect to. Each later one is joined to
						// the chain's current end so that AddToTail inserts no connecting line.
						if (polyspline.Elements.Count > 0 && polyspline.EndPoint != element.StartPoint)
						{
							if (element is Arc)
								polyspline.EndPoint = element.StartPoint;
							else
								element.StartPoint = polyspline.EndPoint;
						}
						
						polyspline.AddToTail(element);
					}
				}
			}

			return polyspline;
		}
		
		/// <summary>
		/// 	Moves geometry horizontally and vertically.
		/// </summary>
		/// <param name="point">
		/// 	Geometry is moved by the X and Y coordinates specified in PointF.X and PointF.Y.
		/// 	Both PointF.X and PointF.Y must have the same unit type as the geometry does.
		/// </param>	
		public void Offset(Point2D point)
		{
			// An empty offset or an empty chain returns before any notification is raised.
			if (point.IsEmpty || Elements.Count == 0)
				return;

			// Change notifications are held back during both loops and released in finally, in
			// reverse order of suspension.
			Elements.DelayCollectionChangedEvent(true, true);
			Points.DelayCollectionChangedEvent(true, true);
			try
			{
				for (int i = 0; i < Elements.Count; i++)
					Elements[i].Offset(point);

				for (int i = 0; i < Points.Count; i++)
				{
					Point2D _point = Points[i];
					_point.Offset(point);
					// The offset point is written back through the indexer so that the collection
					// holds the moved value.
					Points[i] = _point;
				}
			}
			finally
			{
				Points.DelayCollectionChangedEvent(false, true);
				Elements.DelayCollectionChangedEvent(false, true);
			}
		}

		/// <summary>
		/// 	Handles a change of the elements collection.
		/// </summary>
		/// <param name="sender">
		/// 	The event source.
		/// </param>
		/// <param name="e">
		/// 	A <see cref="CollectionChangeEventArgs"/> that contains event data.
		/// </param>
		protected virtual void OnElementsCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangedEvent("Elements");
		}

		/// <summary>
		/// 	Handles a pending change of the elements collection.
		/// </summary>
		/// <param name="sender">
		/// 	The event source.
		/// </param>
		/// <param name="e">
		/// 	A <see cref="CollectionChangeEventArgs"/> that contains event data.
		/// </param>
		protected virtual void OnElementsCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("Elements");
		}

		/// <summary>
		/// 	Handles a change of the points collection.
		/// </summary>
		/// <param name="sender">
		/// 	The event source.
		/// </param>
		/// <param name="e">
		/// 	A <see cref="CollectionChangeEventArgs"/> that contains event data.
		/// </param>
		protected virtual void OnPointsCollectionChanged(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangedEvent("Points");
		}

		/// <summary>
		/// 	Handles a pending change of the points collection.
		/// </summary>
		/// <param name="sender">
		/// 	The event source.
		/// </param>
		/// <param name="e">
		/// 	A <see cref="CollectionChangeEventArgs"/> that contains event data.
		/// </param>
		protected virtual void OnPointsCollectionChanging(object sender, CollectionChangeEventArgs e)
		{
			RaisePropertyChangingEvent("Points");
		}

		/// <summary>
		/// 	Raises the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="e">
		/// 	A <see cref="PropertyChangedEventArgs"/> that contains event data.
		/// </param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// Property events are suppressed while Deserializing is set.
			if (!Deserializing)
			{
				if (PropertyChanged != null)
					PropertyChanged(this, e);
			}
		}

		/// <summary>
		/// 	Raises the <see cref="PropertyChanging"/> event.
		/// </summary>
		/// <param name="e">
		/// 	A <see cref="PropertyChangedEventArgs"/> that contains event data.
		/// </param>
		protected virtual void OnPropertyChanging(PropertyChangedEventArgs e)
		{
			if (!Deserializing)
			{
				if (PropertyChanging != null)
					PropertyChanging(this, e);
			}
		}

		/// <summary>
		/// 	Determines whether two <see cref="Polyspline"/> instances are equal.
		/// </summary>
		/// <param name="polyspline1">
		///	The first instance of <see cref="Polyspline"/> to compare. 
		/// </param>
		/// <param name="polyspline2">
		///	The second instance of <see cref="Polyspline"/> to compare. 
		/// </param>
		/// <returns>
		/// 	<see langword="true"/> if <paramref name="polyspline1"/> is equal to <paramref name="polyspline2"/>;
		/// 	otherwise, <see langword="false"/>.
		/// </returns>
		public static bool operator ==(Polyspline polyspline1, Polyspline polyspline2)
		{
			// Two null references are equal. A null and a non-null reference are never equal.
			return ((object)polyspline1 == null && (object)polyspline2 == null) || 
				((object)polyspline1 != null && (object)polyspline2 != null && polyspline1.Equals(polyspline2));
		}

		/// <summary>
		/// 	Determines whether two <see cref="Polyspline"/> instances are not equal.
		/// </summary>
		/// <param name="polyspline1">
		///	The first instance of <see cref="Polyspline"/> to compare. 
		/// </param>
		/// <param name="polyspline2">
		///	The second instance of <see cref="Polyspline"/> to compare. 
		/// </param>
		/// <returns>
		/// 	<see langword="true"/> if <paramref name="polyspline1"/> is not equal to <paramref name="polyspline2"/>;
		/// 	otherwise, <see langword="false"/>.
		/// </returns>
		public static bool operator !=(Polyspline polyspline1, Polyspline polyspline2)
		{
			// Kept as the exact negation of ==, including the case where both sides are null.
			if ((object)polyspline1 == null && (object)polyspline2 == null)
				return false;

			return ((object)polyspline1 == null || (object)polyspline2 == null || !polyspline1.Equals(polyspline2));
		}

		/// <summary>
		/// 	Opens a closed polyspline geometry to make the polyspline an open figure.
		/// </summary>
		public void OpenFigure()
		{
			if (Closed)
			{
				RaisePropertyChangingEvent("Closed");
				closed = false;
				// Removes the last element, which is the one added by CloseFigure, and keeps every
				// point. In the branch that added a closing line, this restores points.Count to
				// elements.Count + 1.
				elements.RemoveAt(elements.Count - 1);
				RaisePropertyChangedEvent("Closed");
			}
		}

		/// <summary>
		/// 	Raises the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="propertyName">
		/// 	Name of the property which value has changed.
		/// </param>
		protected void RaisePropertyChangedEvent(string propertyName)
		{
			PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
			OnPropertyChanged(args);
		}

		/// <summary>
		/// 	Raises the <see cref="PropertyChanging"/> event.
		/// </summary>
		/// <param name="propertyName">
		/// 	Name of the property which value is about to be changed.
		/// </param>
		protected void RaisePropertyChangingEvent(string propertyName)
		{
			PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
			OnPropertyChanging(args);
		}

		/// <summary>
		/// 	Removes all elements from the geometry.
		/// </summary>
		/// <exception cref="NotSupportedException">
		/// 	Throws when the <see cref="Closed"/> property is <see langword="true"/>.
		/// </exception>
		public void RemoveAll()
		{
			if (Closed)
				throw new NotSupportedException("Removing elements from closed polyspline is not supported");

			// Elements are cleared before points.
			elements.Clear();
			points.Clear();
		}

		/// <summary>
		/// 	Removes the first geometry element.
		/// </summary>
		/// <exception cref="NotSupportedException">
		/// 	Throws when the <see cref="Closed"/> property is <see langword="true"/>.
		/// </exception>
		public void RemoveFromHead()
		{
			if (Closed)
				throw new NotSupportedException("Removing elements from closed polyspline is not supported");

			// Removing the only element also drops both of its end points. Otherwise only the
			// first point goes.
			elements.RemoveAt(0);
			if (elements.Count == 0)
				points.Clear();
			else
				points.RemoveAt(0);
		}

		/// <summary>
		/// 	Removes the last geometry element.
		/// </summary>
		/// <exception cref="NotSupportedException">
		/// 	Throws when the <see cref="Closed"/> property is <see langword="true"/>.
		/// </exception>
		public void RemoveFromTail()
		{
			if (Closed)
				throw new NotSupportedException("Removing elements from closed polyspline is not supported");

			// Removing the only element clears both points. Otherwise only the last point is
			// removed.
			elements.RemoveAt(elements.Count - 1);
			if (elements.Count == 0)
				points.Clear();
			else
				points.RemoveAt(points.Count - 1);
		}

		/// <summary>
		/// 	Renders solid fill of the polyspline.
		/// </summary>
		/// <param name="graphics">
		/// 	Renderer of the polyspline.
		/// </param>
		public void RenderFill(IRenderGraphics graphics)
		{
			if (!IsEmpty)
			{
				using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
				{
					// Curves are flattened only for closed figures. Open ones are drawn from the
					// raw element paths.
					AddToGraphicsPath(path, graphics.UnitType, Closed);
					graphics.FillPath(path);
				}
			}
		}

		/// <summary>
		/// 	Renders the outline of the polyspline.
		/// </summary>
		/// <param name="graphics">
		/// 	Renderer of the polyspline's outline.
		/// </param>
		public void RenderOutline(IRenderGraphics graphics)
		{
			if (!IsEmpty)
			{
				using (GraphicsPath path = new GraphicsPath(FillMode.Winding))
				{
					// Uses the same flattening rule as RenderFill, so outline and fill line up.
					AddToGraphicsPath(path, graphics.UnitType, Closed);
					graphics.DrawPath(path);
				}
			}
		}

		/// <summary>
		/// 	Replaces an element at the given position with another geometry element
		/// 	or a polyspline.
		/// </summary>
		/// <param name="indexElement">
		/// 	Element index that is replaced with the new primitive.
		/// </param>
		/// <param name="primitive">
		/// 	Primitive which replaces the element.
		/// </param>	
		/// <remarks>
		/// <para>
		///	Specified geometry should start and end at points which coordinates match the
		///	start and end points coordinates of the geometry being replaced.
		/// </para>
		/// <para>
		///	If the specified geometry is a polyspline, it can have several elements. For example,
		///	if the arc being replaced has been previously converted to a line-directed polyspline,
		///	it is possible to create an arc again by calling this method with appropriate geometry.
		/// </para>
		/// </remarks>
		public void Replace(int indexElement, IGeometry1DPrimitive primitive)
		{
			IGeometry1DPrimitive[] elements = DecomposePrimitive(primitive);
			// Only a primitive that decomposes into several elements is spliced in. A single
			// element, or one that cannot decompose, replaces the slot directly.
			if (elements != null && elements.Length > 1)
				Replace(indexElement, elements);
			else
				Elements[indexElement] = primitive;
		}

		/// <summary>
		/// 	Replaces an element at the given position with another geometry elements.
		/// </summary>
		/// <param name="indexElement">
		/// 	Element index that is replaced with a new primitive array.
		/// </param>
		/// <param name="primitives">
		/// 	Primitive array which replaces the element.
		/// </param>
		/// <remarks>
		/// <para>
		///	If an element, which is to be replaced, is either the first or last element,
		///	the start or end point of the specified primitive array must match the
		///	start or end point of the polyspline respectively.
		/// </para>
		/// <para>
		///	Specified geometry array should start and end at points which coordinate matches the
		///	start and end points coordinates of the geometry being replaced.
		/// </para>
		/// </remarks>
		public void Replace(int indexElement, IGeometry1DPrimitive[] primitives)
		{
			if (primitives == null)
				throw new ArgumentNullException("primitives");

			if (primitives.Length == 0)
				throw new ArgumentException("Specified array of primitives must have at least one element", "primitives");

			// The replacement must span exactly the same two endpoints, so the neighbouring
			// elements and points stay valid.
			if (Elements[indexElement].StartPoint != primitives[0].StartPoint ||
				Elements[indexElement].EndPoint != primitives[primitives.Length - 1].EndPoint)
				throw new ArgumentException("Start point coordinates of the first item in 'primitives' " +
					"and end point coordinates of the last item in 'primitives' must match the " +
					"start and end points coordinates of the geometry that is being replaced", "primitives");

			// A single primitive goes back through the element overload, which may split it again
			// if it decomposes.
			if (primitives.Length == 1)
				Replace(indexElement, primitives[0]);
			else
			{
				Elements.DelayCollectionChangedEvent(true, true);
				Points.DelayCollectionChangedEvent(true, true);
				// closed is cleared while elements are removed and inserted, and it is restored in
				// finally even when an insert throws.
				bool oldClosed = closed;
				closed = false;
				try
				{
					Elements.RemoveAt(indexElement);
					for (int i = 0; i < primitives.Length; i++)
					{
						IGeometry1DPrimitive primitive = primitives[i];
						// The start of every primitive after the first becomes a new connection
						// point. For example, replacing element 2 with three primitives inserts
						// points at indices 3 and 4.
						if (i > 0)
							Points.Insert(indexElement + i, primitive.StartPoint);
						Elements.Insert(indexElement + i, primitive);
					}
				}
				finally
				{
					closed = oldClosed;
					Points.DelayCollectionChangedEvent(false, true);
					Elements.DelayCollectionChangedEvent(false, true);
				}
			}
		}
		
		/// <summary>
		/// 	Inverts the polyspline and returns an inverted copy.
		/// </summary>
		/// <returns>
		/// 	A new <see cref="IGeometry1DPrimitive"/> which is a geometry with the same
		/// 	initial data and  exchanged start and end points.
		/// </returns>
		public IGeometry1DPrimitive ReverseStartAndEndPoints()
		{
			Polyspline polyspline = new Polyspline(); 
			for (int i = Elements.Count - 1; i >= 0; i--)
			{
				// Elements are taken in reverse order and each is reversed, so the chain runs
				// backwards from its old end.
				IGeometry1DPrimitive element = Elements[i].ReverseStartAndEndPoints();
				polyspline.AddToTail(element);
			}
			// The field is copied directly after building, so the reversed chain is only marked
			// closed and no closing element is added.
			if (closed)
				polyspline.points.RemoveAt(polyspline.points.Count - 1);
			polyspline.closed = closed;
			return polyspline;
		}

		/// <summary>
		/// 	Scales the geometry to the specified scale factor.
		/// </summary>
		/// <param name="scaleX">
		/// 	Scale factor in the X-direction.
		/// </param>
		/// <param name="scaleY">
		/// 	Scale factor in the Y-direction.
		/// </param>
		public void Scale(float scaleX, float scaleY)
		{
			Scale(scaleX, scaleY, Point2D.Empty);
		}

		/// <summary>	
		/// 	Scales the geometry to the specified scale factors using the specified scaling origins
		/// 	in X and Y-directions.
		/// </summary>
		/// <param name="scaleX">
		/// 	Scale factor in the X-direction.
		/// </param>
		/// <param name="scaleY">
		/// 	Scale factor in the Y-direction.
		/// </param>
		/// <param name="origin">
		/// 	Scaling origins for scaling in the X-direction with Point2D.X coordinate,
		/// 	and in the Y-direction with Point2D.Y coordinate.
		/// </param>
		public void Scale(float scaleX, float scaleY, Point2D origin)
		{
			// A factor of exactly 1 on both axes is a no-op, and it skips all change
			// notifications.
			if (scaleX == 1 && scaleY == 1)
				return;

			if (!IsEmpty)
			{
				Elements.DelayCollectionChangedEvent(true, true);
				Points.DelayCollectionChangedEvent(true, true);
				// Same rule as in Replace: closed is cleared during the rebuild and restored in
				// finally.
				bool oldClosed = closed;
				closed = false;
				try
				{
					// Elements and connection points are scaled separately, so both stay aligned
					// around the same origin.
					for (int i = 0; i < Elements.Count; i++)
						Elements[i].Scale(scaleX, scaleY, origin);

					using (TransformOperationQueue transforms = new TransformOperationQueue(GetUnitType()))
					{
						TransformScale scale = new TransformScale(scaleX, scaleY, origin);
						transforms.Enqueue(scale);
						Point2D[] points = new Point2D[Points.Count];
						Points.CopyTo(points, 0);
						transforms.TransformPoints(points);
						// The point collection is rebuilt from the scaled copy instead of being
						// updated point by point.
						Points.Clear();
						Points.AddRange(points);
					}
				}
				finally
				{
					closed = oldClosed;
					Points.DelayCollectionChangedEvent(false, true);
					Elements.DelayCollectionChangedEvent(false, true);
				}
			}
		}
		
		/// <summary>
		/// 	Serializes the object using the given archive.
		/// </summary>
		/// <param name="archive">
		/// 	Archive that serializes the object. 
		/// </param>
		[Description("Serializes the object using the given archive.")]
		public virtual void Serialize(StructuredSerializationArchive archive)
		{
			// Write order must match Deserialize.
			archive.WriteVersion(1, 0, 0, 0);

			points.Serialize(archive);
			elements.Serialize(archive);
			archive.Write(closed);
		}

		/// <summary>
		/// 	Sets the specified unit type for the geometry.
		/// </summary>
		/// <param name="unitType">
		/// 	<see cref="MeasurementUnitType"/> being set.
		/// </param>
		public void SetUnitType(MeasurementUnitType unitType)
		{
			points.SetUnitType(unitType);
			elements.SetUnitType(unitType);
		}

		/// <summary>
		/// 	Converts the polyspline to a DrariRix element.
		/// </summary>
		/// <returns>
		/// 	An <see cref="Element"/> that derives from the polyspline.
		/// </returns>
		public Element ToElement()
		{
			return new ElementPolyspline(this);
		}

		/// <summary>
		/// 	Converts the polyspline geometry to a <see cref="Lines"/> instance by keeping only the first 
		/// 	and end points of every geometry element.
		/// </summary>		
		public Lines ToLines()
		{
			Lines lines = new Lines();
			for (int i = 0; i < elements.Count; i++)
			{
				// On a closed polyspline, points.Count equals elements.Count, so i never reaches
				// points.Count inside this loop.
				if (Closed && i == points.Count)
					continue;

				IGeometry1DPrimitive element = Elements[i];

				if (i == 0)
					lines.Add(element.StartPoint);

				// Element types that expose a ToLines method taking a Lines argument contribute
				// their intermediate points. All other types contribute only their end point.
				MethodInfo method = element.GetType().GetMethod("ToLines",
					BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public,
					null, new Type [] {typeof(Lines)}, null);

				if (method != null)
				{
					Lines subLines = new Lines();
					object result = method.Invoke(element, new object[] {subLines});
					if (result is Lines)
						subLines = (Lines)result;
					// The loop starts at 1 because index 0 repeats the previous element's end
					// point, which is already in the list.
					for (int j = 1; j < subLines.Count; j++)
						lines.Add(subLines[j]);
				}
				else
					lines.Add(element.EndPoint);
			}

			return lines;
		}

		/// <summary>
		/// 	Converts the polyspline to a <see cref="Path"/>.
		/// </summary>
		/// <param name="closeFigure">
		/// 	<b>true</b> to close the path after converting the polyspline.
		/// </param>
		/// <returns>
		/// 	A <see cref="Path"/> converted from the polyspline.
		/// </returns>
		public Path ToPath(bool closeFigure)
		{
			return GenericGeometry2D.ConvertToPath(this, closeFigure);
		}

		/// <summary>
		/// 	Converts the polyspline to an instance of <see cref="Polygon"/> if possible.
		/// 	Elements that provide their own conversion to lines are converted to polylines.
		/// </summary>		
		public Polygon ToPolygon()
		{
			Polygon polygon = new Polygon();
			for (int i = 0; i < elements.Count; i++)
			{
				IGeometry1DPrimitive element = Elements[i];

				if (i == 0)
					polygon.Add(element.StartPoint);

				// On a closed figure the last element ends at the first point, which the polygon
				// already holds. That duplicate end point is dropped.
				bool isLast = (Closed && i == elements.Count - 1);

				MethodInfo method = element.GetType().GetMethod("ToLines",
					BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public,
					null, new Type [] {typeof(Lines)}, null);

				if (method != null)
				{
					Lines subLines = new Lines();
					object result = method.Invoke(element, new object[] {subLines});
					if (result is Lines)
						subLines = (Lines)result;
					for (int j = 1; j < subLines.Count; j++)
					{
						// Only the final sub-point of the closing element is skipped; its
						// intermediate points are kept.
						if (!isLast || j != subLines.Count - 1)
							polygon.Add(subLines[j]);
					}
				}
				else if (!isLast)
					polygon.Add(element.EndPoint);
			}

			return polygon;
		}

		/// <summary>
		/// 	Transforms the geometry using the specified transformation queue.
		/// </summary>
		/// <param name="transforms">
		/// 	<see cref="TransformOperationQueue"/> object.
		/// </param>
		public IGeometryPrimitive Transform(TransformOperationQueue transforms)
		{
			if (transforms == null)
				throw new ArgumentNullException("transforms");
			
			// The result is always a new Polyspline, and this instance is left unchanged. An empty
			// source yields an empty result.
			Polyspline polyspline = new Polyspline();
			if (!IsEmpty)
			{
				for (int i = 0; i < elements.Count; i++)
				{
					IGeometry1DPrimitive element = Elements[i];
					element = (IGeometry1DPrimitive)element.Transform(transforms);

					if (Closed && i == elements.Count - 1)
					{
						// Same joining rule as in Invert: arcs move the chain's point, and other
						// elements move their own endpoint.
						if (polyspline.EndPoint != element.StartPoint)
						{
							if (element is Arc)
								polyspline.EndPoint = element.StartPoint;
							else
								element.StartPoint = polyspline.EndPoint;
						}
						if (polyspline.StartPoint != element.EndPoint)
						{
							if (element is Arc)
								polyspline.StartPoint = element.EndPoint;
							else
								element.EndPoint = polyspline.StartPoint;
						}

						polyspline.CloseFigure(element);
					}
					else
					{
						// Joining the element here keeps AddToTail from inserting a connecting
						// line after the transform.
						if (polyspline.Elements.Count > 0 && polyspline.EndPoint != element.StartPoint)
						{
							if (element is Arc)
								polyspline.EndPoint = element.StartPoint;
							else
								element.StartPoint = polyspline.EndPoint;
						}
						
						polyspline.AddToTail(element);
					}
				}
			}

			return polyspline;
		}		
		
		#endregion

		#region Public Properties

		/// <summary>	
		///	Gets the bounding box for the polyspline.
		/// </summary>		
		[Recordable(false)]
		[Browsable(false)]
		public Rectangle2D Bounds
		{
			get {return GenericGeometry2D.GetBounds(this, true);}
		}

		/// <summary>
		/// 	Gets a value indicating whether the polyspline is a closed figure.	
		/// </summary>
		[Recordable(false)]
		[Browsable(false)]
		public bool Closed
		{
			get {return closed;}
		}
		
		/// <summary>
		/// 	Gets or sets a value indicating whether the object is being deserialized.
		/// </summary>
		[Browsable(false)]
		[Description("The deserializing flag for the object.")]
		public bool Deserializing
		{		
			get {return deserializing;}
			set {deserializing = value;}
		}

		/// <summary>
		/// 	Gets a value indicating whether the object has been disposed.
		/// </summary>
		[Browsable(false)]
		public bool Disposed
		{
			get {return disposed;}
		}

		/// <summary>
		/// 	Gets a collection of polyspline elements.
		/// </summary>
		[Description("Collection of polyspline elements.")]
		[Hookable(true)]
		[Browsable(false)]
		[MergableProperty(false)]
		public PolysplineElementCollection Elements
		{
			get {return elements;}
		}

		/// <summary>
		/// 	Gets or sets the end point of the polyspline.
		/// </summary>
		[Hookable(false)]
		[Recordable(false)]
		[Browsable(false)]
		public Point2D EndPoint
		{
			// Reads and writes go straight to the point collection. The adjacent element is not
			// changed here.
			get {return points.EndPoint;}
			set {points.EndPoint = value;}
		}

		/// <summary>
		/// 	Gets a value indicating whether the polyspline is empty.	
		/// </summary>
		[Browsable(false)]
		public bool IsEmpty
		{
			// Emptiness depends only on elements, so a chain whose points remain but whose
			// elements are gone still reports empty.
			get {return (Elements.Count < 1);}
		}

		/// <summary>
		/// 	Gets a collection of points that connect the polyspline elements.
		/// </summary>
		[MergableProperty(false)]
		[Browsable(false)]
		[Hookable(true)]
		[Description("Collection of polyspline points that represents the connection points between the polyspline elements.")]
		public PolysplinePointCollection Points
		{
			get {return points;}
		}

		/// <summary>
		/// 	Gets or sets the start point of the polyspline.
		/// </summary>
		[Browsable(false)]
		[Hookable(false)]
		[Recordable(false)]
		public Point2D StartPoint
		{
			get {return points.StartPoint;}
			set {points.StartPoint = value;}
		}
		
		#endregion

		#region Events

		/// <summary>
		/// 	Raised after any object property value has been changed.
		/// </summary>
		[Description("The PropertyChanged event, raised after any object property value has been changed.")]
		public event PropertyChangedEventHandler PropertyChanged = null;

		/// <summary>
		/// 	Raised when any object property value is about to be changed.
		/// </summary>
		[Description("The PropertyChanging event, raised when any object property value is about to be changed.")]
		public event PropertyChangedEventHandler PropertyChanging = null;

		#endregion //Events

		#region Private methods

		private void HookElementsEvents()
		{
			if (elements != null)
			{
				elements.CollectionChanging += new CollectionChangeEventHandler(OnElementsCollectionChanging);
				elements.CollectionChanged += new CollectionChangeEventHandler(OnElementsCollectionChanged);
			}
		}

		private void HookPointsEvents()
		{
			if (points != null)
			{
				points.CollectionChanging += new CollectionChangeEventHandler(OnPointsCollectionChanging);
				points.CollectionChanged += new CollectionChangeEventHandler(OnPointsCollectionChanged);
			}
		}

		private void UnhookElementsEvents()
		{
			if (elements != null)
			{
				elements.CollectionChanging -= new CollectionChangeEventHandler(OnElementsCollectionChanging);
				elements.CollectionChanged -= new CollectionChangeEventHandler(OnElementsCollectionChanged);
			}
		}

		private void UnhookPointsEvents()
		{
			if (points != null)
			{
				points.CollectionChanging -= new CollectionChangeEventHandler(OnPointsCollectionChanging);
				points.CollectionChanged -= new CollectionChangeEventHandler(OnPointsCollectionChanged);
			}
		}

		#endregion

		#region Private fields

		private PolysplineElementCollection		elements;
		private PolysplinePointCollection		points;

		#endregion
	}
}
