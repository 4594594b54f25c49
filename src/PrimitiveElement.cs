using System;
using System.IO;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Drawing2D;

using IxdaLio.Serialization;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Measurement;
using Point2D = IxdaLio.DrariRix.Geometry2D.Point2D;
using Size2D = IxdaLio.DrariRix.Geometry2D.Size2D;
using Rectangle = System.Drawing.Rectangle;
using Rectangle2D = IxdaLio.DrariRix.Geometry2D.Rectangle2D;
using SizeF = System.Drawing.SizeF;

namespace IxdaLio.DrariRix
{   
	/// <summary>
	/// A PrimitiveElement provides the base defintion for any primitive element, for example
	/// <see cref="ElementBezierCurve"/>, <see cref="ElementBezierCurves"/>, <see cref="ElementClosedCardinalCurve"/>,
	/// <see cref="ElementCardinalCurve"/>, <see cref="ElementLine"/>, <see cref="ElementLines"/>,
	/// <see cref="ElementPolyspline"/>, and <see cref="ElementPolygon"/>.
	/// </summary>
	/// <remarks>
	/// All primitive elements share certain functionalities defined in this class, for example, <i>moving</i>, <i>scaling</i>,
	/// <i>merging</i> and <i>changing element type to open figure or closed figure</i>. It also keeps some memory of the element's spatial geometry
	/// for the fonctionality of scaling.
	/// </remarks>
	public abstract class PrimitiveElement : Element
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <devdoc>
		/// Default constructor.
		/// </devdoc>
		protected PrimitiveElement()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <devdoc>
		/// These constructor is called when the object is de-serialized.
		/// </devdoc>
		[Description("Constructor.")]
		protected PrimitiveElement(StructuredDeserializationArchive archive): base(archive)
		{
		}

		/// <summary>
		/// Determines whether this element can be merged, that is, whether its geometry is an open figure.
		/// </summary>
		public override bool CanMerge()
		{
			// Only one-dimensional figures that are not closed can take part in a merge.
			return InternalGeometry is IGeometry1DPrimitive && !((IGeometry1DPrimitive)InternalGeometry).Closed;
		}

		/// <summary>
		/// Determines whether the passed in element can be merged to this element.
		/// </summary>
		/// <param name="element">The element this method tries to determine it can be merged with this element.</param>
		/// <returns>True if the passed in element can be merged to this element, otherwise, returns false.</returns>
		/// <remarks>
		/// This method checks the spatial geometry of the passed in element and this element to see whether
		/// they can be merged. If the passed in element is also a primitive element, the two elements are transformed into the world
		/// coordinates first and then check whether their start- and end-points can be merged.
		/// </remarks>
		/// <exception cref="ArgumentNullException">Thrown when the parameter element is a null reference.</exception>
		public override bool CanMerge(Element element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			if (!CanMerge())
				return false;

			if (element is PrimitiveElement)
			{
				// Elements in different containers are not compared here and fall back to the base
				// rule. Merge converts coordinates for that case, but only after the base check
				// has allowed it.
				if (Container != element.Container)
					return base.CanMerge(element);

				IGeometryPrimitive transformedPrimitive1 = GetTransformedGeometryPrimitive(InternalGeometry);
				if (!(transformedPrimitive1 is IGeometry1DPrimitive) || ((IGeometry1DPrimitive)transformedPrimitive1).Closed)
				{
					// GetTransformedGeometryPrimitive may return InternalGeometry itself when
					// there is no transform. Only a new copy is disposed, and this check is
					// repeated on every exit so the element's own geometry is never disposed.
					if ((transformedPrimitive1 is IDisposable) && transformedPrimitive1 != InternalGeometry)
						(transformedPrimitive1 as IDisposable).Dispose();

					return base.CanMerge(element);
				}

				IGeometryPrimitive transformedPrimitive2 = element.GetTransformedGeometryPrimitive(((PrimitiveElement)element).InternalGeometry);
				if (!(transformedPrimitive2 is IGeometry1DPrimitive) || ((IGeometry1DPrimitive)transformedPrimitive2).Closed)
				{
					if ((transformedPrimitive1 is IDisposable) && transformedPrimitive1 != InternalGeometry)
						(transformedPrimitive1 as IDisposable).Dispose();

					if ((transformedPrimitive2 is IDisposable) && transformedPrimitive2 != ((PrimitiveElement)element).InternalGeometry)
						(transformedPrimitive2 as IDisposable).Dispose();

					return base.CanMerge(element);
				}

				Point2D startPoint1 = ((IGeometry1DPrimitive)transformedPrimitive1).StartPoint;
				Point2D endPoint1 = ((IGeometry1DPrimitive)transformedPrimitive1).EndPoint;
				Point2D startPoint2 = ((IGeometry1DPrimitive)transformedPrimitive2).StartPoint;
				Point2D endPoint2 = ((IGeometry1DPrimitive)transformedPrimitive2).EndPoint;

				// Two open figures can be merged when any end of one meets any end of the other.
				// Point2D equality is used, so the ends must meet exactly.
				if (startPoint1 == startPoint2 || startPoint1 == endPoint2 || endPoint1 == startPoint2 || endPoint1 == endPoint2)
				{
					// Two figures with equal geometry still share ends but are not merged, so a
					// shape cannot be joined to a copy of itself.
					bool canBeMerged = !transformedPrimitive2.Equals(transformedPrimitive1);
					if ((transformedPrimitive1 is IDisposable) && transformedPrimitive1 != InternalGeometry)
						(transformedPrimitive1 as IDisposable).Dispose();

					if ((transformedPrimitive2 is IDisposable) && transformedPrimitive2 != ((PrimitiveElement)element).InternalGeometry)
						(transformedPrimitive2 as IDisposable).Dispose();

					return canBeMerged;
				}

				if ((transformedPrimitive1 is IDisposable) && transformedPrimitive1 != InternalGeometry)
					(transformedPrimitive1 as IDisposable).Dispose();

				if ((transformedPrimitive2 is IDisposable) && transformedPrimitive2 != ((PrimitiveElement)element).InternalGeometry)
					(transformedPrimitive2 as IDisposable).Dispose();
			}

			return base.CanMerge(element);
		}

		protected override void CloneInternals(BaseObject shallowCopy, bool resetNontransferableData)
		{
			base.CloneInternals(shallowCopy, resetNontransferableData);
			if (shallowCopy is PrimitiveElement)
			{
				PrimitiveElement clonedElement = (PrimitiveElement)shallowCopy;
				// Geometry is deep-cloned only when the copy is the same type or a subtype, so the
				// two elements do not share mutable geometry.
				if (this.GetType().Equals(clonedElement.GetType()) || clonedElement.GetType().IsSubclassOf(this.GetType()))
				{
					if (this.InternalGeometry is ICloneable)
						clonedElement.InternalGeometry = (IGeometryPrimitive)((ICloneable)this.InternalGeometry).Clone();

					if (this.SavedGeometryForScaling is ICloneable)
						clonedElement.SavedGeometryForScaling = (IGeometryPrimitive)((ICloneable)this.SavedGeometryForScaling).Clone();
				}
				else
				{
					// A copy of another element type gets this geometry as a polyspline when it is
					// an ElementPolyspline. If the conversion returns null, the copy's geometry is
					// left unchanged.
					if (clonedElement.GetType().Equals(typeof(ElementPolyspline)) || clonedElement.GetType().IsSubclassOf(typeof(ElementPolyspline)))
					{
						Polyspline polyspline = InternalGeometry.ToPolyspline();
						if (polyspline != null)
							clonedElement.InternalGeometry = polyspline;
					}

					// The saved outline belongs to the source's geometry type, so the copy of
					// another type starts without one.
					clonedElement.SavedGeometryForScaling = null;
				}
			}
		}

		/// <summary>
		/// Completes the context menu.
		/// </summary>
		/// <param name="context">The context in which the context menu is actived.</param>
		/// <param name="activeObjects">The element objects on which the context menu is actived.</param>
		/// <param name="interactiveLogicalLocation">The logical location in which the context menu is actived.</param>
		/// <param name="menu">The context menu to be completed.</param>
		public override void CompleteContextMenu(IList activeObjects, ContextMenuContext context, Point2D interactiveLogicalLocation, ContextMenu menu)
		{
			base.CompleteContextMenu (activeObjects, context, interactiveLogicalLocation, menu);

			if (context == ContextMenuContext.Element)
			{
				// A separator is needed only when the base class has already added entries below
				// the new item.
				bool shouldSplit = (menu.MenuItems.Count > 0);

				bool shouldOr = false;
				bool canBeConverted = CanBeConverted();
				bool canOpenFigure = CanConvertToOpenFigure();
				bool canClosedFigure = CanConvertToClosedFigure();
				// With several elements selected, an entry is shown only when every object is a
				// primitive and each convertible one allows the conversion. Any object that is not
				// a primitive hides both entries.
				if (ContextMenuObjects.Count > 1)
				{
					foreach(object o in ContextMenuObjects)
					{
						if (!(o is PrimitiveElement))
						{
							canBeConverted = false;
							canOpenFigure = false;
							canClosedFigure = false;
							break;
						}
						if ((o as PrimitiveElement).CanBeConverted())
						{
							canBeConverted = true;
							canOpenFigure = canOpenFigure && (o as PrimitiveElement).CanConvertToOpenFigure();
							canClosedFigure = canClosedFigure && (o as PrimitiveElement).CanConvertToClosedFigure();
						}
					}
				}

				if (canBeConverted)
				{
					// The closed figure entry wins when both conversions are allowed. Only one
					// entry is ever added, always at the top.
					if (canClosedFigure)
					{
						MenuItem item = new MenuItem("To closed figure", new EventHandler(OnContextMenuToClosedFigureItemClicked));
						menu.MenuItems.Add(0, item);
						shouldOr = true;
					}
					else if (canOpenFigure)
					{
						MenuItem item = new MenuItem("To open figure", new EventHandler(OnContextMenuToOpenFigureItemClicked));
						menu.MenuItems.Add(0, item);
						shouldOr = true;
					}
				}

				if (shouldSplit && shouldOr)
					menu.MenuItems.Add(1, new MenuItem("-"));
			}
		}

		/// <summary>
		/// Deserializes the data part for this element.
		/// </summary>
		/// <param name="archive">The archive where the data is kept.</param>
		/// <devdoc>
		/// This method deserializes the data part of the element. </br>
		/// This method is convenient when it is overridden to preserve other data for the user class.
		/// </devdoc>
		[Description("Deserializes the data part for the element.")]
		protected override void DeserializeData(StructuredDeserializationArchive archive)
		{
			base.DeserializeData(archive);

			int version = DottedVersion.BuildVersion(0, 0, 0, 0);

			//TypeSignature here may be equal to 0 or a serialized value
			int signature = archive.ReadInt32();
			if (signature != TypeSignature)
			{
				//We need to seek back for 4 bytes because there is no TypeSignature as well as any version
				//number serialized in an earlier version of this type.
				archive.Stream.Seek(-4, SeekOrigin.Current); 
			}
			else
				version = archive.ReadVersion(1, 0, 0, 0);

			if (version < DottedVersion.BuildVersion(1, 0, 0, 0))
			{
				this.savedGeometryForScaling = null;
			}
			else
			{
				this.savedGeometryForScaling = archive.ReadObject() as IGeometryPrimitive;
			}
		}

		protected override void ExecuteDispose()
		{
			// Unlike the property setter, this disposes the saved outline at once, because the
			// element itself is going away.
			if(savedGeometryForScaling!=null)
			{
				if(savedGeometryForScaling is IDisposable)
				{
					(savedGeometryForScaling as IDisposable).Dispose();
				}
				savedGeometryForScaling = null;
			}
			base.ExecuteDispose();
		}

		/// <summary>
		/// Merges this element with the passed in element.
		/// </summary>
		/// <param name="element">The element to be merged with this element.</param>
		/// <returns>The resulting new element for this merge operation.</returns>
		/// <exception cref="System.NotSupportedException">Thrown when the elements cannot be merged.</exception>
		public override Element Merge(Element element)
		{
			if (!CanMerge(element))
				throw new NotSupportedException("Merging with this element is not supported");

			if (!(element is PrimitiveElement))
				throw new NotSupportedException("Merging with this element is not supported");

			IGeometryPrimitive transformedPrimitive1 = GetTransformedGeometryPrimitive(InternalGeometry);
			if (!(transformedPrimitive1 is IGeometry1DPrimitive) || ((IGeometry1DPrimitive)transformedPrimitive1).Closed)
				throw new NotSupportedException("Merging with this element is not supported");

			IGeometryPrimitive transformedPrimitive2 = element.GetTransformedGeometryPrimitive(((PrimitiveElement)element).InternalGeometry);
			if (!(transformedPrimitive2 is IGeometry1DPrimitive) || ((IGeometry1DPrimitive)transformedPrimitive2).Closed)
				throw new NotSupportedException("Merging with this element is not supported");

			if (transformedPrimitive2.Equals(transformedPrimitive1))
				throw new NotSupportedException("Merging with this element is not supported");

			if (this.Container != element.Container)
			{
				transformedPrimitive2 = CoordinateConverter.ContainerToWorld(element, transformedPrimitive2);
				transformedPrimitive2 = CoordinateConverter.WorldToContainer(this, transformedPrimitive2);
			}

			IGeometry1DPrimitive geometry1, geometry2;
			geometry1 = (IGeometry1DPrimitive)transformedPrimitive1;
			geometry2 = (IGeometry1DPrimitive)transformedPrimitive2;
			// When exactly the second figure is a Polyspline it becomes the primary, so the result
			// starts from the polyspline's segments.
			if (!(transformedPrimitive1 is Polyspline) && transformedPrimitive2 is Polyspline)
			{
				geometry1 = (IGeometry1DPrimitive)transformedPrimitive2;
				geometry2 = (IGeometry1DPrimitive)transformedPrimitive1;
			}
			if (geometry1.StartPoint != geometry2.StartPoint && geometry1.StartPoint != geometry2.EndPoint && geometry1.EndPoint != geometry2.StartPoint && geometry1.EndPoint != geometry2.EndPoint)
				return base.Merge(element);

			bool closed = false;
			// Both pairs of ends meeting means the two pieces form a loop. For example, lines A-B
			// and B-A close into a polygon.
			if ((geometry1.StartPoint == geometry2.StartPoint && geometry1.EndPoint == geometry2.EndPoint) ||
				(geometry1.StartPoint == geometry2.EndPoint && geometry1.EndPoint == geometry2.StartPoint))
				closed = true;

			// After this step the secondary always meets the primary head to tail: its end point
			// touches the primary's start point, or its start point touches the primary's end
			// point. Every MergeAs method depends on this and tests only StartPoint == secondary
			// EndPoint.
			if (geometry1.StartPoint == geometry2.StartPoint || geometry1.EndPoint == geometry2.EndPoint)
				geometry2 = geometry2.ReverseStartAndEndPoints();

			// The points here are in this element's container coordinates. Each MergeAs method
			// clears the new element's transforms, because its geometry already carries them.
			return MergeGeometry(geometry1, geometry2, closed);
		}
		
		protected Element MergeAsBezierCurves(IGeometry1DPrimitive geometryPrimary, IGeometry1DPrimitive geometrySecondary)
		{
			BezierCurves bezierCurves = null;
			if (geometryPrimary is BezierCurves)
				bezierCurves = (BezierCurves)geometryPrimary.Clone();
			else if (geometryPrimary is BezierCurve)
				bezierCurves = new BezierCurves((BezierCurve)geometryPrimary);
			else
				bezierCurves = new BezierCurves(((Curve)geometryPrimary).ToBezierCurve());

			// True puts the secondary in front of the primary's head. False adds it after the
			// tail, where its start point equals the primary's end point.
			bool mergePoint = geometryPrimary.StartPoint == geometrySecondary.EndPoint;

			if (geometrySecondary is BezierCurve)
			{
				BezierCurve bezierCurve = (BezierCurve)geometrySecondary;
				if (mergePoint)
					bezierCurves.AddToHead(bezierCurve.StartPoint, bezierCurve.ControlPoint1, bezierCurve.ControlPoint2, BezierCurvesSharedPointType.Cubic);
				else
					bezierCurves.AddToTail(bezierCurve.EndPoint, bezierCurve.ControlPoint1, bezierCurve.ControlPoint2, BezierCurvesSharedPointType.Cubic);
			}
			else if (geometrySecondary is Curve)
			{
				Curve curve = (Curve)geometrySecondary;
				if (mergePoint)
					bezierCurves.AddToHead(curve.StartPoint, curve.ControlPoint, curve.ControlPoint, BezierCurvesSharedPointType.Cubic);
				else
					bezierCurves.AddToTail(curve.EndPoint, curve.ControlPoint, curve.ControlPoint, BezierCurvesSharedPointType.Cubic);
			}
			else
			{
				BezierCurves curves = (BezierCurves)geometrySecondary;
				if (mergePoint)
				{
					// At the head, curves are added from the last one to the first, so each is
					// added in front of the one after it. The shared point types are taken from
					// the secondary at the same index.
					BezierCurve curve0 = curves.GetCurve(curves.CurveCount - 1);
					bezierCurves.AddToHead(curve0.StartPoint, curve0.ControlPoint1, curve0.ControlPoint2, BezierCurvesSharedPointType.Cubic);
					for (int i = curves.CurveCount - 2; i >= 0; i--)
					{
						BezierCurve curve = curves.GetCurve(i);
						bezierCurves.AddToHead(curve.StartPoint, curve.ControlPoint1, curve.ControlPoint2, curves.SharedPoints[i].Type);
					}
				}
				else
				{
					BezierCurve curve0 = curves.GetCurve(0);
					bezierCurves.AddToTail(curve0.EndPoint, curve0.ControlPoint1, curve0.ControlPoint2, BezierCurvesSharedPointType.Cubic);
					for (int i = 1; i < curves.CurveCount; i++)
					{
						BezierCurve curve = curves.GetCurve(i);
						bezierCurves.AddToTail(curve.EndPoint, curve.ControlPoint1, curve.ControlPoint2, curves.SharedPoints[i].Type);
					}
				}
			}

			// The element is built from the first curve and then gets the whole merged chain, so
			// its state matches the full geometry and not only that first curve.
			ElementBezierCurves bezierCurvesElement = new ElementBezierCurves(bezierCurves.GetCurve(0));
			Element.CopyInternalData(this, bezierCurvesElement);
			bezierCurvesElement.ClearTransforms();
			bezierCurvesElement.Behavior.ShowInSelectedState = ShowElementAttributes.All;
			bezierCurvesElement.InternalCurve = bezierCurves;

			return bezierCurvesElement;
		}

		protected Element MergeAsCardinalCurve(IGeometry1DPrimitive geometryPrimary, IGeometry1DPrimitive geometrySecondary)
		{
			CardinalCurve cardinalCurve = null;
			cardinalCurve = (CardinalCurve)geometryPrimary.Clone();
			CardinalCurve cc2 = (CardinalCurve)geometrySecondary;

			bool mergePoint = geometryPrimary.StartPoint == geometrySecondary.EndPoint;

			if (mergePoint)
			{
				// The secondary's last point is the primary's first point, so it is skipped. With
				// secondary points P0,P1,P2, P1 and then P0 are added in front, keeping the order.
				for (int i = cc2.Count - 2; i >= 0; i--)
					cardinalCurve.Insert(0, cc2[i]);
			}
			else
			{
				// The secondary's first point equals the primary's last point, so it is skipped.
				for (int i = 1; i < cc2.Count; i++)
					cardinalCurve.Add(cc2[i]);
			}
			
			ElementCardinalCurve cardinalCurveElement = new ElementCardinalCurve();
			Element.CopyInternalData(this, cardinalCurveElement);
			cardinalCurveElement.ClearTransforms();
			cardinalCurveElement.Behavior.ShowInSelectedState = ShowElementAttributes.All;
			cardinalCurveElement.InternalCurve = cardinalCurve;

			return cardinalCurveElement;
		}

		protected Element MergeAsClosedCardinalCurve(IGeometry1DPrimitive geometryPrimary, IGeometry1DPrimitive geometrySecondary)
		{
			ClosedCardinalCurve cardinalCurve = null;
			CardinalCurve cc = (CardinalCurve)geometryPrimary;
			// The closed curve keeps the primary's tension. MergeGeometry chooses this method only
			// when both tensions are equal.
			cardinalCurve = new ClosedCardinalCurve(cc.Tension);
			for (int i = 0; i < cc.Count; i++)
				cardinalCurve.Add(cc[i]);
			cc = (CardinalCurve)geometrySecondary;

			bool mergePoint = geometryPrimary.StartPoint == geometrySecondary.EndPoint;

			if (mergePoint)
			{
				// For a loop both ends of the secondary are already ends of the primary, so only
				// its inner points are added, as in MergeAsPolygon. This keeps each shared point
				// once.
				for (int i = cc.Count - 2; i > 0; i--)
					cardinalCurve.Insert(0, cc[i]);
			}
			else
			{
				for (int i = 1; i < cc.Count - 1; i++)
					cardinalCurve.Add(cc[i]);
			}
			
			ElementClosedCardinalCurve cardinalCurveElement = new ElementClosedCardinalCurve();
			Element.CopyInternalData(this, cardinalCurveElement);
			cardinalCurveElement.ClearTransforms();
			cardinalCurveElement.Behavior.ShowInSelectedState = Element.DefaultAttributesFor2DElementInSelectedState;
			cardinalCurveElement.InternalCurve = cardinalCurve;

			return cardinalCurveElement;
		}

		protected virtual Element MergeAsClosedPolyspline(IGeometry1DPrimitive geometryPrimary, IGeometry1DPrimitive geometrySecondary)
		{
			Polyspline polyspline = geometryPrimary.ToPolyspline();

			bool mergePoint = geometryPrimary.StartPoint == geometrySecondary.EndPoint;

			Polyspline src = geometrySecondary.ToPolyspline();
			int i = -1;
			if (mergePoint)
			{
				// One element of the secondary is left out of the copy. That element, at index 0
				// or at Count-1, is then passed to CloseFigure to join the ends.
				for (i = src.Elements.Count - 1; i > 0; i--)
				{
					polyspline.AddToHead(src.Elements[i]);
				}
			}
			else
			{
				for (i = 0; i < src.Elements.Count - 1; i++)
				{
					polyspline.AddToTail(src.Elements[i]);
				}
			}
			polyspline.CloseFigure(src.Elements[i]);

			ElementPolyspline polysplineElement = new ElementPolyspline();
			Element.CopyInternalData(this, polysplineElement);
			polysplineElement.ClearTransforms();
			polysplineElement.Behavior.ShowInSelectedState = ShowElementAttributes.All;
			polysplineElement.InternalPolyspline = polyspline;

			return polysplineElement;
		}

		protected Element MergeAsLines(IGeometry1DPrimitive geometryPrimary, IGeometry1DPrimitive geometrySecondary)
		{
			Lines lines = null;
			if (geometryPrimary is Lines)
				lines = (Lines)geometryPrimary.Clone();
			else
			{
				lines = new Lines();
				lines.Add(geometryPrimary.StartPoint);
				lines.Add(geometryPrimary.EndPoint);
			}

			bool mergePoint = geometryPrimary.StartPoint == geometrySecondary.EndPoint;

			if (geometrySecondary is Line)
			{
				if (mergePoint)
					lines.Insert(0, geometrySecondary.StartPoint);
				else
					lines.Add(geometrySecondary.EndPoint);
			}
			else
			{
				Lines ls = (Lines)geometrySecondary;
				if (mergePoint)
				{
					// The shared end is skipped. For example, secondary A,B,C placed before a
					// primary that starts at C gives A,B,C followed by the rest of the primary.
					for (int i = ls.Count - 2; i >= 0; i--)
					{
						lines.Insert(0, ls[i]);
					}
				}
				else
				{
					for (int i = 1; i < ls.Count; i++)
					{
						lines.Add(ls[i]);
					}
				}
			}

			ElementLines linesElement = new ElementLines();
			Element.CopyInternalData(this, linesElement);
			linesElement.ClearTransforms();
			linesElement.Behavior.ShowInSelectedState = ShowElementAttributes.All;
			linesElement.InternalLines = lines;

			return linesElement;
		}

		protected virtual Element MergeAsOpenPolyspline(IGeometry1DPrimitive geometryPrimary, IGeometry1DPrimitive geometrySecondary)
		{
			Polyspline polyspline = geometryPrimary.ToPolyspline();

			bool mergePoint = geometryPrimary.StartPoint == geometrySecondary.EndPoint;

			Polyspline src = geometrySecondary.ToPolyspline();
			if (mergePoint)
			{
				// All secondary elements are copied. Joining repeated end points is left to the
				// Polyspline AddToHead and AddToTail methods.
				for (int i = src.Elements.Count - 1; i >= 0; i--)
					polyspline.AddToHead(src.Elements[i]);
			}
			else
			{
				for (int i = 0; i < src.Elements.Count; i++)
					polyspline.AddToTail(src.Elements[i]);
			}

			ElementPolyspline polysplineElement = new ElementPolyspline();
			Element.CopyInternalData(this, polysplineElement);
			polysplineElement.ClearTransforms();
			polysplineElement.Behavior.ShowInSelectedState = ShowElementAttributes.All;
			polysplineElement.InternalPolyspline = polyspline;

			return polysplineElement;
		}

		protected Element MergeAsPolygon(IGeometry1DPrimitive geometryPrimary, IGeometry1DPrimitive geometrySecondary)
		{
			Polygon polygon = null;
			if (geometryPrimary is Lines)
			{
				Lines lines = (Lines)geometryPrimary;
				polygon = new Polygon();
				for (int i = 0; i < lines.Count; i++)
					polygon.Add(lines[i]);
			}
			else
			{
				polygon = new Polygon();
				polygon.Add(geometryPrimary.StartPoint);
				polygon.Add(geometryPrimary.EndPoint);
			}

			bool mergePoint = geometryPrimary.StartPoint == geometrySecondary.EndPoint;

			// A Line secondary adds nothing, because both of its points are already ends of the
			// primary, so the loop closes by itself.
			if (!(geometrySecondary is Line))
			{
				Lines ls = (Lines)geometrySecondary;
				if (mergePoint)
				{
					// For a loop both ends of the secondary are already in the polygon, so only
					// its inner points are added. For example, secondary A,B,C,D adds only B and
					// C.
					for (int i = ls.Count - 2; i > 0; i--)
					{
						polygon.Insert(0, ls[i]);
					}
				}
				else
				{
					for (int i = 1; i < ls.Count - 1; i++)
					{
						polygon.Add(ls[i]);
					}
				}
			}

			ElementPolygon polygonElement = new ElementPolygon();
			Element.CopyInternalData(this, polygonElement);
			polygonElement.ClearTransforms();
			polygonElement.Behavior.ShowInSelectedState = Element.DefaultAttributesFor2DElementInSelectedState;
			polygonElement.InternalPolygon = polygon;

			return polygonElement;
		}

		protected virtual Element MergeGeometry(IGeometry1DPrimitive geometryPrimary, IGeometry1DPrimitive geometrySecondary, bool closed)
		{
			if (closed)
			{
				// Closed merges try polygon first, then a closed cardinal curve when both tensions
				// are equal. Any other pair falls back to a closed polyspline.
				if (geometryPrimary is Line || geometryPrimary is Lines)
				{
					if (geometrySecondary is Line || geometrySecondary is Lines)
						return MergeAsPolygon(geometryPrimary, geometrySecondary);
				}

				if (geometryPrimary is CardinalCurve && geometrySecondary is CardinalCurve && ((CardinalCurve)geometryPrimary).Tension ==  ((CardinalCurve)geometrySecondary).Tension)
					return MergeAsClosedCardinalCurve(geometryPrimary, geometrySecondary);

				return MergeAsClosedPolyspline(geometryPrimary, geometrySecondary);
			}

			// Open merges try Bezier curves, then lines, then a cardinal curve with equal
			// tensions. Mixed kinds become an open polyspline.
			if (geometryPrimary is BezierCurve || geometryPrimary is Curve || geometryPrimary is BezierCurves)
			{
				if (geometrySecondary is BezierCurve || geometrySecondary is Curve || geometrySecondary is BezierCurves)
					return MergeAsBezierCurves(geometryPrimary, geometrySecondary);
			}

			if (geometryPrimary is Line || geometryPrimary is Lines)
			{
				if (geometrySecondary is Line || geometrySecondary is Lines)
					return MergeAsLines(geometryPrimary, geometrySecondary);
			}

			if (geometryPrimary is CardinalCurve && geometrySecondary is CardinalCurve && ((CardinalCurve)geometryPrimary).Tension ==  ((CardinalCurve)geometrySecondary).Tension)
				return MergeAsCardinalCurve(geometryPrimary, geometrySecondary);

			return MergeAsOpenPolyspline(geometryPrimary, geometrySecondary);
		}

		/// <summary>
		/// Moves this element for the specified width and height.
		/// </summary>
		/// <param name="offsetX">The offset for moving in X direction.</param>
		/// <param name="offsetY">The offset for moving in Y direction.</param>
		/// <returns>True if this element is moved successfully for the specified width and height, otherwise false.</returns>
		public override bool Move(IMeasurementUnit offsetX, IMeasurementUnit offsetY)
		{
			if (offsetX.Value != 0 || offsetY.Value != 0)
			{
				if (!CanMove(offsetX, offsetY))
					return false;

				// The offset is turned back into geometry space in the same way as the scale
				// point, so a rotated or flipped element still moves in the given direction.
				Point2D inv = GetInvertedVector(new Point2D(offsetX, offsetY));
				IGeometryPrimitive geometry = (InternalGeometry.Clone() as IGeometryPrimitive);
				geometry.Offset(inv);

				// A collapsed element keeps its saved outline through the assignment, and the
				// outline is then moved by the same offset so that restoring it later puts the
				// shape in the right place.
				if (Width.IsEmpty || Height.IsEmpty)
					this.keepSavedGeometryForScaling = true;

				// KeepCachedGeometryOnMove is set only around the assignment, and the finally
				// block clears it even when the setter throws.
				KeepCachedGeometryOnMove = true;
				try
				{
					InternalGeometry = geometry;
				}
				finally
				{
					KeepCachedGeometryOnMove = false;
				}

				if (keepSavedGeometryForScaling)
				{
					keepSavedGeometryForScaling = false;
					if (this.SavedGeometryForScaling != null)
						this.savedGeometryForScaling.Offset(inv);
				}
			}
			return true;
		}

		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To closed figure' item.
		/// </summary>
		/// <param name="sender">The event source object.</param>
		/// <param name="e">The event data.</param>
		[Description("Handles the MenuItem Click event for the context menu 'To closed figure' item.")]
		protected virtual void OnContextMenuToClosedFigureItemClicked(object sender, EventArgs e)
		{
			Guid actionGroupId = Guid.Empty;
			bool blockUpdate = false;
			IElementContainer container = Container;
			Page page = Page;

			if (ContextMenuObjects.Count > 1)
			{
				actionGroupId = this.DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent(actionGroupId, "Convert to closed figure", "Convert the elements to close their figures");

				// Container updates and selection events are put on hold only for large batches:
				// more than 30 objects, or more than 10 that also make up over half of the
				// container's elements.
				blockUpdate = (ContextMenuObjects.Count > 30 || (ContextMenuObjects.Count > container.Elements.Count/2 && ContextMenuObjects.Count > 10));
				if (blockUpdate)
				{
					container.BeginUpdate(true, false, true);
					page.SelectedElements.DelayCollectionChangedEvent(true, true);
				}
			}

			// Each object is cast to PrimitiveElement, so the menu is assumed to list only
			// primitives; a conversion is applied only to elements that allow it.
			foreach(PrimitiveElement element in ContextMenuObjects)
				if (element.CanBeConverted() && element.CanConvertToClosedFigure())
					PrimitiveElementFunctionality.ConvertToClosedFigure(element, true);

			// The batch is closed only under the same count test that opened it. The steps run in
			// reverse order, with no finally block, so an exception leaves updates suspended.
			if (ContextMenuObjects.Count > 1)
			{
				if (blockUpdate)
				{
					page.SelectedElements.DelayCollectionChangedEvent(false, true);
					container.EndUpdate(true, false, true);
				}
				ActionUtility.RaiseEndAtomicActionEvent(actionGroupId, false);
			}
		}


		/// <summary>
		/// Handles the MenuItem Click event for the context menu 'To open figure' item.
		/// </summary>
		/// <param name="sender">The event source object.</param>
		/// <param name="e">The event data.</param>
		[Description("Handles the MenuItem Click event for the context menu 'To open figure' item.")]
		protected virtual void OnContextMenuToOpenFigureItemClicked(object sender, EventArgs e)
		{
			Guid actionGroupId = Guid.Empty;
			bool blockUpdate = false;
			IElementContainer container = Container;
			Page page = Page;

			if (ContextMenuObjects.Count > 1)
			{
				actionGroupId = this.DiagramHostInstanceId;
				ActionUtility.RaiseStartAtomicActionEvent(actionGroupId, "Convert to open figure", "Convert the elements to open their figures");
				
				// This uses the same batching rule as the closed figure handler.
				blockUpdate = (ContextMenuObjects.Count > 30 || (ContextMenuObjects.Count > container.Elements.Count/2 && ContextMenuObjects.Count > 10));
				if (blockUpdate)
				{
					container.BeginUpdate(true, false, true);
					page.SelectedElements.DelayCollectionChangedEvent(true, true);
				}
			}

			foreach(PrimitiveElement element in ContextMenuObjects)
				if (element.CanBeConverted() && element.CanConvertToOpenFigure())
					PrimitiveElementFunctionality.ConvertToOpenFigure(element, true);

			if (ContextMenuObjects.Count > 1)
			{
				if (blockUpdate)
				{
					page.SelectedElements.DelayCollectionChangedEvent(false, true);
					container.EndUpdate(true, false, true);
				}
				ActionUtility.RaiseEndAtomicActionEvent(actionGroupId, false);
			}
		}


		/// <summary>
		/// Scales this element for the specified ratio on X, Y direction and at the specified point.
		/// </summary>
		/// <param name="scaleX">The scaling factor on X direction.</param>
		/// <param name="scaleY">The scaling factor on Y direction.</param>
		/// <param name="point">The coordinates of the point at which the passed in scaling element is scaled. </param>
		/// <returns>True if this element is scaled successfully for the specified ratio and at the specified point, otherwise false.</returns>
		public override bool Scale(float scaleX, float scaleY, Point2D point)
		{
			if (scaleX != 1 || scaleY != 1)
			{
				if (!CanScale(scaleX, scaleY, point))
					return false;

				// The outline is saved only once, before the first scale of an element that still
				// has both a width and a height. Later scales keep that first outline so a later
				// Size change can restore the exact shape.
				if (this.SavedGeometryForScaling == null)
				{
					if (!Width.IsEmpty)
					{
						if (!Height.IsEmpty)
							this.SavedGeometryForScaling = (this.InternalGeometry.Clone() as IGeometryPrimitive);
					}
				}

				// The scale point is given in the element's transformed coordinates and is turned
				// back into geometry coordinates, because the geometry is stored without the
				// element's transforms.
				point = GetInvertedPoint(point);
				// The geometry is scaled on a clone and then assigned, so the InternalGeometry
				// setter of the derived class sees a new value and runs its change handling.
				IGeometryPrimitive geometry = (InternalGeometry.Clone() as IGeometryPrimitive);
				geometry.Scale(scaleX, scaleY, point);

				// A zero factor or an empty width or height flattens the shape. The flag makes the
				// SavedGeometryForScaling setter ignore any reset while InternalGeometry is
				// replaced, so the outline from before the collapse survives.
				if (scaleX == 0 || scaleY == 0 || Width.IsEmpty || Height.IsEmpty)
					this.keepSavedGeometryForScaling = true;
				
				this.InternalGeometry = geometry;
				// The flag is cleared right after the assignment so that later setter calls can
				// again replace or clear the saved outline.
				this.keepSavedGeometryForScaling = false;
			}
			return true;
		}

		/// <summary>
		/// Serializes the data part of this element.
		/// </summary>
		/// <param name="archive">The archive to keep the serialized data.</param>
		/// <devdoc>
		/// This method serializes the data part of this element. </br>
		/// This method is convenient when it is overriden to preserve other data for the user class.
		/// </devdoc>
		[Description("Serializes the data part for the element.")]
		protected override void SerializeData(StructuredSerializationArchive archive)
		{
			base.SerializeData(archive);

			// The signature and version must be written before the saved outline, in this order,
			// because DeserializeData reads them in the same order to decide whether the outline
			// follows.
			archive.Write(TypeSignature);
			archive.WriteVersion(1, 0, 0, 0);

			archive.WriteObject(this.savedGeometryForScaling);
		}

		protected virtual IGeometryPrimitive TransformInternalGeometryPrimitive(ITransformOperation operation)
		{
			// An empty operation returns the element's own geometry and not a copy, so callers
			// must not dispose it.
			if (operation.IsEmpty)
				return (IGeometryPrimitive)this.InternalGeometry;

			bool isRawData;
			IGeometryPrimitive oldGeometry = (IGeometryPrimitive)this.InternalGeometry;
			// The queue is disposed when the block ends; Transform returns its result before that,
			// so the result must not depend on the queue.
			using (TransformOperationQueue tq = new TransformOperationQueue(oldGeometry.GetUnitType(out isRawData)))
			{
				tq.Enqueue(operation);
				return oldGeometry.Transform(tq);
			}
		}

		/// <summary>
		/// Gets the read-only set of flags that define built-in capabilities of this element.
		/// </summary>
		[Description("The read-only set of flags that define built-in capabilities of this element.")]
		[Category("Behavior")]
		[ReadOnly(true)]
		[Recordable(false)]
		public override ElementCapabilities Capabilities
		{
			get
			{
				return ElementCapabilities.CanDoAll;
			}
		}

		/// <summary>
		/// Gets or sets the coordinates of the element's end point. 
		/// </summary>
		/// <devdoc>The value is kept in the internal geometry data.</devdoc>
		[Description("The coordinates of the element's end point.")]
		[Recordable(false)]
		[Hookable(false)]
		[Browsable(false)]
		public override Point2D EndPoint
		{
			get
			{
				if(InternalGeometry is IGeometry1DPrimitive)
				{
					return GetTransformedPoint(((IGeometry1DPrimitive)InternalGeometry).EndPoint);
				}
				else
				{
					return base.EndPoint;
				}
			}
			set
			{
				if(InternalGeometry is IGeometry1DPrimitive)
				{
					// Change events are raised only when the transformed point really moves. The
					// value is stored back in geometry space.
					bool raiseEvents=EndPoint!=value;
					if(raiseEvents)
					{
						RaiseSizePositionChangingEvent();
					}
					((IGeometry1DPrimitive)InternalGeometry).EndPoint = GetInvertedPoint(value);
					if(raiseEvents)
					{
						RaiseSizePositionChangedEvent();
					}
				}
				else
				{
					base.EndPoint=value;
				}
			}
		}

		/// <summary>
		/// Gets a value that is the FrameRectangle in logical units for the element.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		protected internal override Rectangle2D FrameRectangle
		{
			get
			{
				// A disposed element reports an empty frame, because its geometry may already be
				// released.
				if(!this.Disposed && !this.Disposing)
				{
					return this.InternalGeometry.Bounds;
				}
				else
				{
					return Rectangle2D.Empty;
				}
			}
		}

		/// <summary>
		/// Determines whether the element is a closed figure.
		/// </summary>
		[Browsable(false)]
		[Recordable(false)]
		public virtual bool IsClosedFigure
		{
			get
			{
				// Geometry that is not one-dimensional counts as closed.
				return !(InternalGeometry is IGeometry1DPrimitive) || ((IGeometry1DPrimitive)InternalGeometry).Closed;
			}
		}

		/// <summary>
		/// Gets or sets the stored geometry for the scaling purpose. 
		/// </summary>
		/// <devdoc>
		/// This value is kept when primitive type element is scaled to save the original strokes that defines its exact geometry spatial range. 
		/// </devdoc>
		[Recordable(true)]
		[Hookable(false)]
		protected IGeometryPrimitive SavedGeometryForScaling
		{
			get
			{
				return this.savedGeometryForScaling;
			}
			set
			{
				// While keepSavedGeometryForScaling is set, every assignment, null included, is
				// ignored. Move and Scale depend on this.
				if (this.savedGeometryForScaling != value && !this.keepSavedGeometryForScaling)
				{
					RaisePropertyChangingEvent("SavedGeometryForScaling");
					if (this.savedGeometryForScaling != null && this.savedGeometryForScaling is IDisposable)
					{
						// The old outline is not disposed here. It is handed to DisposableObjects
						// with the root, or with this element when ProxyOwner is set, because an
						// undo record may still hold it after the property change event.
						DisposableObjects.AddDisposableObject(this.ProxyOwner == null ? this.Root : this, this.savedGeometryForScaling as IDisposable, false);
					}
					this.savedGeometryForScaling = value;
					RaisePropertyChangedEvent("SavedGeometryForScaling");
				}
			}
		}

		public override Size2D Size
		{
			get
			{
				return base.Size; 
			}
			set
			{
				bool resetSavedGeometry = false;
				if (this.Size != value)
				{
					if (SavedGeometryForScaling != null)
					{
						// Giving a collapsed element a new size first puts back the outline saved
						// before it collapsed, so the base class resizes the real shape and not a
						// flat line.
						if (Width.IsEmpty || Height.IsEmpty)
							InternalGeometry.CopyFrom(SavedGeometryForScaling);
					}
					// The saved outline is dropped only when the new size has both dimensions and
					// the element really has them after the resize. A resize to an empty width or
					// height keeps the outline for a later restore.
					resetSavedGeometry = (!value.Width.IsEmpty && !value.Height.IsEmpty);
				}
				base.Size = value;
				if (resetSavedGeometry)
				{
					if (!Width.IsEmpty && !Height.IsEmpty)
						SavedGeometryForScaling = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the coordinates of the element's start point.
		/// </summary>
		/// <devdoc>
		/// The value is kept in the internal geometry data.
		/// </devdoc>
		[Description("The coordinates of the element's start point.")]
		[Recordable(false)]
		[Hookable(false)]
		[Browsable(false)]
		public override Point2D StartPoint
		{
			get
			{
				if(InternalGeometry is IGeometry1DPrimitive)
				{
					return GetTransformedPoint(((IGeometry1DPrimitive)InternalGeometry).StartPoint);
				}
				else
				{
					return base.StartPoint;
				}
			}
			set
			{
				if(InternalGeometry is IGeometry1DPrimitive)
				{
					// This mirrors the EndPoint setter: events are raised only on a real change.
					bool raiseEvents=StartPoint!=value;
					if(raiseEvents)
					{
						RaiseSizePositionChangingEvent();
					}
					((IGeometry1DPrimitive)InternalGeometry).StartPoint = GetInvertedPoint(value);
					if(raiseEvents)
					{
						RaiseSizePositionChangedEvent();
					}
				}
				else
				{
					base.StartPoint=value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the measurement unit type used for this element.
		/// </summary>
		public override MeasurementUnitType UnitType
		{
			get
			{
				// While the element is being disposed the unit comes from the base class and not
				// from the geometry.
				if(!this.Disposed && !Disposing)
				{
					bool isRawData;			
					return InternalGeometry.GetUnitType(out isRawData);
				}
				else
				{
					return base.UnitType;
				}
			}
			set
			{
				RaisePropertyChangingEvent("UnitType");
				base.UnitType = value;
				// The base unit is set before the geometry unit, and both changes happen between
				// one pair of property change events.
				InternalGeometry.SetUnitType(value);
				RaisePropertyChangedEvent("UnitType");
			}
		}

		/// <summary>
		/// Converts this element to the closed figure element.
		/// </summary>
		/// <returns>The resulting element for this conversion.</returns>
		/// <remarks>
		/// In most cases, a primitive element can only be converted either to
		/// a <i>closed figure</i> element, or to an <i>open figure</i> element by calling the method
		/// <see cref="IxdaLio.DrariRix.PrimitiveElement.ConvertToClosedFigure"/> or
		/// <see cref="IxdaLio.DrariRix.PrimitiveElement.ConvertToOpenFigure"/>, respectively.
		/// A <i>close figure</i> element is that its start point and end point are connected:
		/// when any other type of primitives become a <i>close figure</i>, the <i>end point</i> of the
		/// primitive overlays its <i>start point</i>; otherwise, this conversion is not valid.
		/// </remarks>
		public abstract Element ConvertToClosedFigure();

		/// <summary>
		/// Converts this element to the open figure element.
		/// </summary>
		/// <returns>The resulting element for this conversion.</returns>
		/// <remarks>
		/// In most cases, a primitive element can only be converted either to
		/// a <i>closed figure</i> element, or to an <i>open figure</i> element by calling the method
		/// <see cref="IxdaLio.DrariRix.PrimitiveElement.ConvertToClosedFigure"/> or
		/// <see cref="IxdaLio.DrariRix.PrimitiveElement.ConvertToOpenFigure"/>, respectively. 
		/// An <i>open figure</i> element is any primitives but <see cref="PointF"/> that has the start point
		/// and end point located at different positions: this conversion succeeds when only multiple points
		/// that define the stroke are kept in the primitive.
		/// </remarks>
		public abstract Element ConvertToOpenFigure();

		public abstract bool CanConvertToClosedFigure();
		
		public abstract bool CanConvertToOpenFigure();

		/// <summary>
		/// Gets or sets the internal geometry of this element.
		/// </summary>
		/// <remarks>
		/// Notice that all derived primitive element classes provide a public property with their respective curve geometry
		/// type, and you can use the respective property for public use, in which you can use creating methods and perform
		/// all additional operations that are not in the definition of curve but are applicable to the actual type of element
		/// that owns the curve, for example, <see cref="ElementLines.CreateLineToHead(Point2D, bool)"/>,
		/// <see cref="ElementBezierCurves.CreateBezierCurveToTail(BezierCurveType, Point2D, Point2D, Point2D ,BezierCurvesSharedPointType, bool)"/>, or
		/// <see cref="ElementCardinalCurve.CreateCardinalCurveToTail(Point2D, bool)"/>. The use of the property
		/// <see cref="PrimitiveElement.InternalGeometry"/> is only for special cases and is therefore restricted to access only by
		/// the internal use of DrariRix, and by users who derive from DrariRix classes.
		/// </remarks>
		[Browsable(false)]
		protected internal abstract IGeometryPrimitive InternalGeometry
		{
			get;
			set;
		}

		/// <summary>
		/// A authentication signature for checking serialized objects. Should be unique among all elements.
		/// </summary>
		private static readonly int TypeSignature = 73053916;

		/// <summary>
		/// Keeps the geometry for scaling operation.
		/// </summary>
		private bool keepSavedGeometryForScaling = false;

		/// <summary>
		/// Stores the geometry for scaling operation.
		/// </summary>
		private IGeometryPrimitive savedGeometryForScaling;
	}
}
