using System;
using System.Collections;

using IxdaLio.DrariRix;
using IxdaLio.DrariRix.Geometry2D;


namespace IxdaLio.DrariRix.Actions
{
	/// <summary>
	/// Implements higher-level functionality for primitive 2D diagram elements (1D curves)
	/// </summary>
	/// <remarks>
	/// All elements passed as parameter to methods contained in this class that have parameter <c>replaceOriginalElement</c> are
	/// suceptible to be changed unless it is initally specified that changing should not occur.
	/// This class provides implementation of the functionality for <see cref="PrimitiveElement"/> class
	/// </remarks>
	public sealed class PrimitiveElementFunctionality
	{
		/// <summary>
		/// The constructor is private because every member is static, so the class is never
		/// instantiated.
		/// </summary>
		private PrimitiveElementFunctionality ()
		{
		}

		/// <summary>
		/// Breaks Bezier curve into two Bezier curves
		/// </summary>
		/// <param name="curve">Bezier curve element to break</param>
		/// <param name="breakPoint">Break point</param>
		/// <param name="curve1ControlPoint2">Second control point of first curve</param>
		/// <param name="curve2ControlPoint1">First control point of second curve</param>
		/// <param name="sharedPointType">Shared point type of new Bezier curves element</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementBezierCurves"/> element</returns>
		/// <exception cref="ArgumentNullException">curve is null</exception>
		public static ElementBezierCurves BreakCurve (ElementBezierCurve curve, Point2D breakPoint, Point2D curve1ControlPoint2, Point2D curve2ControlPoint1,
			BezierCurvesSharedPointType sharedPointType, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");

			// Start and end events are raised only when replacing, and each start has one matching
			// end below. This makes the replacement a single undoable step.
			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Break curve", "Break BezierCurve into two curves");

			// The single Bezier curve is wrapped in a one-curve BezierCurves, so the multi-curve
			// overload can break curve index 0. Cloning the geometry leaves the source curve
			// untouched.
			ElementBezierCurves element = new ElementBezierCurves ((BezierCurve)curve.InternalCurve.Clone ());
			// Nested calls pass false so they neither replace anything on the page nor open a
			// second atomic action inside this one.
			element = BreakCurve (element, 0, breakPoint, curve1ControlPoint2, curve2ControlPoint1, sharedPointType, false);

			// CopyInternalData also overwrites the behavior settings. Saving ShowInSelectedState
			// first and restoring it afterwards keeps the selected-state display of the new
			// element kind instead of the one copied from the source.
			ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData (curve, element);
			element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			if (replaceOriginalElement)
			{
				// A detached element, with no page, still gets its new element returned, but
				// nothing is replaced.
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Breaks Curve into two Bezier curves
		/// </summary>
		/// <param name="curve">Curve element to break</param>
		/// <param name="breakPoint">Break point</param>
		/// <param name="curve1ControlPoint2">Second control point of first curve</param>
		/// <param name="curve2ControlPoint1">First control point of second curve</param>
		/// <param name="sharedPointType">Shared point type of new BezierCurves element</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementBezierCurves"/> element</returns>
		/// <exception cref="ArgumentNullException">curve is null</exception>
		public static ElementBezierCurves BreakCurve (ElementCurve curve, Point2D breakPoint, Point2D curve1ControlPoint2, Point2D curve2ControlPoint1,
			BezierCurvesSharedPointType sharedPointType, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Break curve", "Break Curve into two curves");

			// The simple curve is first turned into a Bezier curve (without replacement), then
			// broken. The result's own data comes from that intermediate conversion.
			ElementBezierCurves element = BreakCurve (ConvertToBezierCurve(curve, false), breakPoint, curve1ControlPoint2, curve2ControlPoint1, sharedPointType, false);

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Breaks BezierCurves curve
		/// </summary>
		/// <param name="curve">Polyline to break</param>
		/// <param name="indexCurve">Index of BezierCurves' curve to break</param>
		/// <param name="breakPoint">Break point</param>
		/// <param name="curve1ControlPoint2">Second control point of first curve</param>
		/// <param name="curve2ControlPoint1">First control point of second curve</param>
		/// <param name="sharedPointType">Shared point type of new Bezier curves element</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementBezierCurves"/> element</returns>
		/// <exception cref="ArgumentNullException">curve is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexCurve is out of range</exception>
		public static ElementBezierCurves BreakCurve (ElementBezierCurves curve, int indexCurve, Point2D breakPoint, Point2D curve1ControlPoint2, Point2D curve2ControlPoint1,
			BezierCurvesSharedPointType sharedPointType, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			// Curve indices run from 0 to CurveCount - 1. For example, with 3 curves the valid
			// indices are 0, 1 and 2.
			if (indexCurve < 0 || indexCurve >= curve.InternalCurve.CurveCount)
				throw new ArgumentOutOfRangeException ("indexCurve", indexCurve, "Specified curve index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Break curve", "Break BezierCurves' curve into two curve");

			// Both the element and its geometry are cloned, and the break is applied to the
			// geometry clone. The original element keeps its geometry until ReplaceElement swaps
			// the elements.
			ElementBezierCurves element = (ElementBezierCurves)curve.Clone();
			BezierCurves bezierCurves = (BezierCurves)curve.InternalCurve.Clone();
			bezierCurves.BreakCurve (indexCurve, breakPoint, curve1ControlPoint2, curve2ControlPoint1, sharedPointType);
			// The broken geometry is assigned after the element clone is made, so the clone's
			// copied geometry is replaced instead of mutated.
			element.InternalCurve = bezierCurves;

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Breaks Bezier curve in the <see cref="Polyspline"/> element's curve
		/// </summary>
		/// <param name="polyspline">Polyspline element to break</param>
		/// <param name="polysplineElement">Element in the polyspline with curve to break</param>
		/// <param name="breakPoint">Break point</param>
		/// <param name="curve1ControlPoint2">Second control point of first curve</param>
		/// <param name="curve2ControlPoint1">First control point of second curve</param>
		/// <param name="sharedPointType">Shared point type of new Bezier curves element</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline BreakCurve (ElementPolyspline polyspline, BezierCurve polysplineElement, Point2D breakPoint, Point2D curve1ControlPoint2, Point2D curve2ControlPoint1,
			BezierCurvesSharedPointType sharedPointType, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Break curve", "Break the polyspline's Bezier curve into two Bezier curves");

			// polysplineElement must be an element of this polyspline. Its position is taken from
			// the original's list and then used on the clone, which has the same order.
			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			// The segment is broken as a standalone element, then its resulting curves are read
			// back as a temporary polyspline so they can be spliced in.
			Polyspline polysplineTemp = BreakCurve ((ElementBezierCurve)polysplineElement.ToElement(), breakPoint, curve1ControlPoint2, curve2ControlPoint1, sharedPointType, false).InternalCurve.ToPolyspline ();

			// The temporary polyspline exists only to supply segments. It is disposed when the
			// block exits, including on the return inside it.
			using (polysplineTemp)
			{
				// Prepare collection of geometry elements to be inserted
				IGeometry1DPrimitive[] geomElements = new IGeometry1DPrimitive[polysplineTemp.Elements.Count];
				polysplineTemp.Elements.CopyTo (geomElements, 0);

				// Replace geometry
				Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone ();
				// Replace puts the given segments in place of the single segment at indexElement.
				// Breaking one segment into two therefore grows the element count by one.
				polysplineNew.Replace (indexElement, geomElements);

				// Create element
				ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
				element.InternalPolyspline = polysplineNew;

				if (replaceOriginalElement)
				{
					if (polyspline.Page != null)
						ElementFunctionality.ReplaceElement (polyspline, element);
				}

				if (replaceOriginalElement)
					ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

				return element;
			}
		}

		/// <summary>
		/// Breaks the element representing curve in the <see cref="Polyspline"/> element
		/// </summary>
		/// <param name="polyspline">Polyspline element to break</param>
		/// <param name="polysplineElement">Element in the polyspline with curve to break</param>
		/// <param name="breakPoint">Break point</param>
		/// <param name="curve1ControlPoint2">Second control point of first curve</param>
		/// <param name="curve2ControlPoint1">First control point of second curve</param>
		/// <param name="sharedPointType">Shared point type of new Bezier curves element</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline BreakCurve (ElementPolyspline polyspline, Curve polysplineElement, Point2D breakPoint, Point2D curve1ControlPoint2, Point2D curve2ControlPoint1,
			BezierCurvesSharedPointType sharedPointType, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Break curve", "Break the polyspline's curve into two curves");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			// Works like the Bezier overload: the curve segment is broken on its own, and the
			// pieces are read back through a temporary polyspline.
			Polyspline polysplineTemp = BreakCurve ((ElementCurve)polysplineElement.ToElement(), breakPoint, curve1ControlPoint2, curve2ControlPoint1, sharedPointType, false).InternalCurve.ToPolyspline ();

			using (polysplineTemp)
			{
				// Prepare collection of geometry elements to be inserted
				IGeometry1DPrimitive[] geomElements = new IGeometry1DPrimitive[polysplineTemp.Elements.Count];
				polysplineTemp.Elements.CopyTo (geomElements, 0);

				// Replace geometry
				Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone ();
				polysplineNew.Replace (indexElement, geomElements);

				// Create element
				ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
				element.InternalPolyspline = polysplineNew;

				if (replaceOriginalElement)
				{
					if (polyspline.Page != null)
						ElementFunctionality.ReplaceElement (polyspline, element);
				}

				if (replaceOriginalElement)
					ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

				return element;
			}
		}

		/// <summary>
		/// Breaks line into two lines
		/// </summary>
		/// <param name="line">Polyline to break</param>
		/// <param name="breakPoint">Break point</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementLines"/> element</returns>
		/// <exception cref="ArgumentNullException">line is null</exception>
		public static ElementLines BreakLine (ElementLine line, Point2D breakPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (line == null) throw new ArgumentNullException("line");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (line.DiagramHostInstanceId, "Break line", "Break the line into two lines");

			// Create element
			ElementLines element = new ElementLines (new Lines {line.InternalLine.StartPoint, breakPoint, line.InternalLine.EndPoint});

			// See BreakCurve: the new ElementLines keeps its own selected-state attributes rather
			// than the line's.
			ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData (line, element);
			element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			if (replaceOriginalElement)
			{
				if (line.Page != null)
					ElementFunctionality.ReplaceElement (line, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Breaks polyline's line
		/// </summary>
		/// <param name="lines">Polyline to break</param>
		/// <param name="indexLine">Index of polyline' line to break</param>
		/// <param name="breakPoint">Break point</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementLines"/> element</returns>
		/// <exception cref="ArgumentNullException">curve is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexLine is out of range</exception>
		public static ElementLines BreakLine (ElementLines lines, int indexLine, Point2D breakPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (lines == null) throw new ArgumentNullException("lines");
			// Line indices run from 0 to LineCount - 1. Line i joins points i and i + 1.
			if (indexLine < 0 || indexLine >= lines.InternalLines.LineCount)
				throw new ArgumentOutOfRangeException ("indexLine", indexLine, "Specified line index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (lines.DiagramHostInstanceId, "Break line", "Break Polyline's line into two lines");

			ElementLines element = (ElementLines)lines.Clone();
			Lines lineElements = (Lines)lines.InternalLines.Clone();
			lineElements.BreakLine (indexLine, breakPoint);
			element.InternalLines = lineElements;

			if (replaceOriginalElement)
			{
				if (lines.Page != null)
					ElementFunctionality.ReplaceElement (lines, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Same as the ElementLines overload, for ElementClouds. The geometry is a Lines instance
		/// in both.
		/// </summary>
		public static ElementClouds BreakLine (ElementClouds lines, int indexLine, Point2D breakPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (lines == null) throw new ArgumentNullException("lines");
			if (indexLine < 0 || indexLine >= lines.InternalLines.LineCount)
				throw new ArgumentOutOfRangeException ("indexLine", indexLine, "Specified line index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (lines.DiagramHostInstanceId, "Break line", "Break Polyline's line into two lines");

			ElementClouds element = (ElementClouds)lines.Clone();
			Lines lineElements = (Lines)lines.InternalLines.Clone();
			lineElements.BreakLine (indexLine, breakPoint);
			element.InternalLines = lineElements;

			if (replaceOriginalElement)
			{
				if (lines.Page != null)
					ElementFunctionality.ReplaceElement (lines, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Breaks the line in the <see cref="Polyspline"/> element
		/// </summary>
		/// <param name="polyspline">Polyspline element to break</param>
		/// <param name="polysplineElement">Element in the polyspline with curve to break</param>
		/// <param name="breakPoint">Break point</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline BreakLine (ElementPolyspline polyspline, Line polysplineElement, Point2D breakPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Break line", "Break the polyspline's line into two lines");

			// polysplineElement must belong to the polyspline, because its index in the original
			// is reused on the clone.
			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone ();
			// The line is split into two lines that meet at breakPoint. The original start and end
			// points are kept.
			IGeometry1DPrimitive[] geomElements = new IGeometry1DPrimitive[] {new Line (polysplineElement.StartPoint, breakPoint), new Line (breakPoint, polysplineElement.EndPoint)};
			polysplineNew.Replace (indexElement, geomElements);

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
					ElementFunctionality.ReplaceElement (polyspline, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Breaks cardinal curve's section into two new sections
		/// </summary>
		/// <param name="curve">Cardinal curve to break</param>
		/// <param name="indexSection">Index of a section to break (section to break starts at index specified and ends</param>
		///							   at the next (successive) index of a point in <c>CardinalCurve</c> geometry)
		/// <param name="breakPoint">Break point (must lay on specified section)</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCardinalCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">Cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		public static ElementCardinalCurve BreakSection (ElementCardinalCurve curve, int indexSection, Point2D breakPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			// An open cardinal curve with Count points has Count - 1 sections. For example, 5
			// points give sections 0 to 3.
			if (indexSection < 0 || indexSection >= curve.InternalCurve.Count - 1)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Break section", "Break Cardinal curve's section into two sections");

			ElementCardinalCurve element = (ElementCardinalCurve)curve.Clone();
			CardinalCurve cardinalCurves = (CardinalCurve)curve.InternalCurve.Clone();
			// Inserting after the section's start point puts breakPoint between points
			// indexSection and indexSection + 1, which splits that section into two.
			cardinalCurves.Insert (indexSection + 1, breakPoint);
			element.InternalCurve = cardinalCurves;

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Breaks closed cardinal curve's section into two new sections
		/// </summary>
		/// <param name="curve">Closed cardinal curve to break</param>
		/// <param name="indexSection">Index of a section to break (section to break starts at index specified and ends</param>
		///							   at the next (successive) index of a point in <c>ClosedCardinalCurve</c> geometry)
		/// <param name="breakPoint">Break point (must lay on specified section)</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementClosedCardinalCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">Closed cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		public static ElementClosedCardinalCurve BreakSection (ElementClosedCardinalCurve curve, int indexSection, Point2D breakPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			// A closed curve also has a section from the last point back to the first, so it has
			// Count sections. For example, 5 points give sections 0 to 4.
			if (indexSection < 0 || indexSection >= curve.InternalCurve.Count)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Break section", "Break closed cardinal curve's section into two sections");

			ElementClosedCardinalCurve element = (ElementClosedCardinalCurve)curve.Clone();
			ClosedCardinalCurve closedCardinalCurve = (ClosedCardinalCurve)curve.InternalCurve.Clone();
			// For the last section, the insert position is Count, which appends the point after
			// the last point. It then lies on the closing section.
			closedCardinalCurve.Insert (indexSection + 1, breakPoint);
			element.InternalCurve = closedCardinalCurve;

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Breaks gradient curve's section into two new sections in the <see cref="Polyspline"/> element
		/// </summary>
		/// <param name="polyspline">Polyspline element to break</param>
		/// <param name="polysplineElement">Element in the polyspline with curve to break</param>
		/// <param name="indexSection">Index of a section to break (section to break starts at index specified and ends</param>
		///							   at the next (successive) index of a point in <c>CardinalCurve</c> geometry)
		/// <param name="breakPoint">Break point (must lay on specified section)</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		public static ElementPolyspline BreakSection (ElementPolyspline polyspline, CardinalCurve polysplineElement, int indexSection, Point2D breakPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");
			// The section index is checked against the cardinal curve segment's own point count,
			// not against the polyspline.
			if (indexSection < 0 || indexSection >= polysplineElement.Count - 1)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Break section", "Break polyspline's cardinal curve section into two sections");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			// The segment is broken as a standalone cardinal curve, and its geometry is spliced in
			// place of the original segment.
			IGeometryPrimitive[] geometry = BreakSection ((ElementCardinalCurve)polysplineElement.ToElement(), indexSection, breakPoint, false).GetGeometry (false);

			// Prepare collection of geometry elements to be inserted
			IGeometry1DPrimitive[] geomElements = new IGeometry1DPrimitive[geometry.Length];
			geometry.CopyTo (geomElements, 0);

			// Replace geometry
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone ();
			polysplineNew.Replace (indexElement, geomElements);

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					// The selection is set only after the replacement, and only when the element
					// was on a page. It points at the index of the segment that was broken.
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Breaks polygon's side into two sides
		/// </summary>
		/// <param name="polygon">Polygon element to break</param>
		/// <param name="indexSide">Index of polygon's side to break</param>
		/// <param name="breakPoint">Break point</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element
		///										 containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolygon"/> element</returns>
		/// <exception cref="ArgumentNullException">polygon is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexSide is out of range</exception>
		public static ElementPolygon BreakSide (ElementPolygon polygon, int indexSide, Point2D breakPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polygon == null) throw new ArgumentNullException("polygon");
			// A polygon has as many sides as points. Side i runs from point i to point i + 1, and
			// the last side wraps back to point 0.
			if (indexSide < 0 || indexSide >= polygon.InternalPolygon.Count)
				throw new ArgumentOutOfRangeException ("indexSide", indexSide, "Specified side index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polygon.DiagramHostInstanceId, "Break side", "Break Polygon's side into two sides");

			ElementPolygon element = (ElementPolygon)polygon.Clone();

			Polygon polygonElements = (Polygon)polygon.InternalPolygon.Clone();
			polygonElements.BreakSide (indexSide, breakPoint);
			element.InternalPolygon = polygonElements;

			if (replaceOriginalElement)
			{
				if (polygon.Page != null)
					ElementFunctionality.ReplaceElement (polygon, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts circular arc to arc
		/// </summary>
		/// <param name="arc">Circular arc element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementArc"/> element</returns>
		/// <exception cref="ArgumentNullException">Circular arc element is null</exception>
		public static ElementArc ConvertToArc (ElementCircularArc arc, bool replaceOriginalElement)
		{
			if (arc == null) throw new ArgumentNullException("arc");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (arc.DiagramHostInstanceId, "Convert to arc", "Convert the circular arc to regular arc");

			ElementArc element = new ElementArc (arc.InternalCircularArc.ToArc ());

			ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData (arc, element);
			element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			if (replaceOriginalElement)
			{
				if (arc.Page != null)
					ElementFunctionality.ReplaceElement (arc, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts curve to arc
		/// </summary>
		/// <param name="curve">Curve element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementArc"/> element</returns>
		/// <exception cref="ArgumentNullException">curve is null</exception>
		public static ElementArc ConvertToArc (ElementCurve curve, bool replaceOriginalElement)
		{
			if (curve == null) throw new ArgumentNullException("curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Convert to arc", "Convert the curve to arc");

			ElementArc element = new ElementArc (curve.InternalCurve.ToArc ());

			ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData (curve, element);
			element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts line to arc
		/// </summary>
		/// <param name="line">Line element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementArc"/> element</returns>
		/// <exception cref="ArgumentNullException">line is null</exception>
		public static ElementArc ConvertToArc (ElementLine line, bool replaceOriginalElement)
		{
			if (line == null) throw new ArgumentNullException("line");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (line.DiagramHostInstanceId, "Convert to arc", "Convert the line to arc");

			ElementArc element = new ElementArc (line.InternalLine.ToArc ());

			ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData (line, element);
			element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			if (replaceOriginalElement)
			{
				if (line.Page != null)
					ElementFunctionality.ReplaceElement (line, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts pie to arc
		/// </summary>
		/// <param name="pie">Pie element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementArc"/> element</returns>
		/// <exception cref="ArgumentNullException">pie is null</exception>
		public static ElementArc ConvertToArc (ElementPie pie, bool replaceOriginalElement)
		{
			if (pie == null) throw new ArgumentNullException("pie");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (pie.DiagramHostInstanceId, "Convert to arc", "Convert the pie to arc");

			ElementArc element = new ElementArc (pie.InternalPie.ToArc ());

			ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData (pie, element);
			element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			if (replaceOriginalElement)
			{
				if (pie.Page != null)
					ElementFunctionality.ReplaceElement (pie, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts BezierCurves' curve to arc
		/// </summary>
		/// <param name="curve">BezierCurves element</param>
		/// <param name="indexCurve">Index of the curve within a BezierCurves which is to be converted to arc</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementLines"/> element</returns>
		/// <exception cref="ArgumentNullException">curve is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexCurve is out of range</exception>
		public static Element ConvertToArc (ElementBezierCurves curve, int indexCurve, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexCurve < 0 || indexCurve >= curve.InternalCurve.CurveCount)
				throw new ArgumentOutOfRangeException ("indexCurve", indexCurve, "Specified curve index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Curve to arc", "Convert BezierCurves' curve to arc");

			Element element = null;

			// A single-curve BezierCurves converts directly into one arc. The delete-and-merge
			// path below needs at least one remaining curve, because DeleteCurve rejects a single
			// curve.
			if (curve.InternalCurve.CurveCount == 1)
			{
				element = new ElementArc (((Curve)curve.InternalCurve.GetCurve (0).ToCurve ()).ToArc ());

				ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
				Element.CopyInternalData (curve, element);
				element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;
			}
			else
			{
				ElementArc arc = new ElementArc (((Curve)curve.InternalCurve.GetCurve (indexCurve).ToCurve ()).ToArc ());

				ShowElementAttributes originalBehaviorShowInSelectedState = arc.Behavior.ShowInSelectedState;
				Element.CopyInternalData (curve, arc);
				arc.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

				// Deleting the target curve leaves one piece when it is at either end, and two
				// pieces otherwise. The arc is later inserted between or beside these pieces.
				SimpleElementCollection elements = DeleteCurve (curve, indexCurve, false);

				// The insert index follows the piece layout. It is 0 before the only piece when
				// the first curve was removed, and Count after it when the last was removed. It is
				// 1 between the leading and trailing pieces when a middle curve was removed.
				int indexElementToPad;
				if (indexCurve == 0)
				{
					indexElementToPad = 0;
					// The touching endpoints of the neighbours are moved onto the arc's ends, so
					// the merge sees connected geometry.
					elements[0].StartPoint = arc.EndPoint;
				}
				else if (indexCurve == curve.InternalCurve.CurveCount - 1)
				{
					indexElementToPad = elements.Count;
					elements[elements.Count - 1].EndPoint = arc.StartPoint;
				}
				else
				{
					indexElementToPad = 1;
					elements[indexElementToPad].StartPoint = arc.EndPoint;
					elements[indexElementToPad - 1].EndPoint = arc.StartPoint;
				}

				elements.Insert (indexElementToPad, arc);

				// The pieces are merged left to right. Each Merge returns a new element that
				// absorbs the next piece.
				element = elements[0];
				for (int i = 1; i < elements.Count; i++)
					element = Merge (element, elements[i], false);
			}

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts cardinal curve's section to arc
		/// </summary>
		/// <param name="curve">Cardinal curve element</param>
		/// <param name="indexSection">Index of a section to convert (section to convert starts at index specified and ends</param>
		///							   at the next (successive) index of a point in <c>CardinalCurve</c> geometry)
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementArc"/> element is returned if the resulting curve's geometry contains only one element or a new
		///															instance of <see cref="ElementLines"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		/// <exception cref="ArgumentException">Specified element's geometry is empty</exception>
		public static Element ConvertToArc (ElementCardinalCurve curve, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexSection < 0 || indexSection >= curve.InternalCurve.Count - 1)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");
			if (curve.InternalCurve.IsEmpty)
				throw new ArgumentException ("Specified cardinal curve element's geometry is not valid for the conversion - the curve is empty", "curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Curve section to arc", "Convert CardinalCurve section to arc");

			Element element = null;

			// With exactly 3 points the curve has two sections. Converting either one yields a
			// circular arc through all three points, instead of a split into a line part and an
			// arc part.
			if (curve.InternalCurve.Count == 3)
			{
				element = new ElementArc (new CircularArc(curve.InternalCurve.StartPoint, curve.InternalCurve.EndPoint, curve.InternalCurve[1]).ToArc());

				ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
				Element.CopyInternalData (curve, element);
				element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;
			}
			else
			{
				// The section becomes an arc built from the straight chord between its two points.
				// The curvature of the original section is not kept.
				ElementArc arc = new ElementArc (new Line(curve.InternalCurve[indexSection], curve.InternalCurve[indexSection + 1]).ToArc());

				ShowElementAttributes originalBehaviorShowInSelectedState = arc.Behavior.ShowInSelectedState;
				Element.CopyInternalData (curve, arc);
				arc.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

				SimpleElementCollection elements = DeleteSection (curve, indexSection, false);

				int indexElementToPad;
				if (indexSection == 0)
				{
					indexElementToPad = 0;
					elements[0].StartPoint = arc.EndPoint;
				}
				else if (indexSection == curve.InternalCurve.Count - 2)
				{
					indexElementToPad = elements.Count;
					elements[elements.Count - 1].EndPoint = arc.StartPoint;
				}
				else
				{
					indexElementToPad = 1;
					elements[indexElementToPad].StartPoint = arc.EndPoint;
					elements[indexElementToPad - 1].EndPoint = arc.StartPoint;
				}

				elements.Insert (indexElementToPad, arc);

				element = elements[0];
				for (int i = 1; i < elements.Count; i++)
					element = Merge (element, elements[i], false);
			}

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts closed cardinal curve's section to arc
		/// </summary>
		/// <param name="curve">Closed Cardinal curve element</param>
		/// <param name="indexSection">Index of a section to convert (section to convert starts at index specified and ends
		///							   at the next (successive) index of a point in <c>ClosedCardinalCurve</c> geometry)
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementArc"/> element is returned if the resulting curve's geometry contains only one element or a new
		///															instance of <see cref="ElementLines"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Closed cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		/// <exception cref="ArgumentException">Specified element's geometry is empty</exception>
		public static Element ConvertToArc (ElementClosedCardinalCurve curve, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexSection < 0 || indexSection >= curve.InternalCurve.Count)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");
			if (curve.InternalCurve.IsEmpty)
				throw new ArgumentException ("Specified closed cardinal curve element's geometry is not valid for the conversion - the curve is empty", "curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Curve section to arc", "Convert ClosedCardinalCurve section to arc");

			Element element = null;

			// A closed curve with 2 points gives a single arc. Index 1 is both the end point and
			// the middle point passed to CircularArc.
			if (curve.InternalCurve.Count == 2)
			{
				element = new ElementArc (new CircularArc(curve.InternalCurve.StartPoint, curve.InternalCurve.EndPoint, curve.InternalCurve[1]).ToArc());

				ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
				Element.CopyInternalData (curve, element);
				element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;
			}
			else
			{
				ElementArc arc = null;
				// The last section of a closed curve closes back to point 0, so its chord ends at
				// point 0 rather than at indexSection + 1.
				if (indexSection == curve.InternalCurve.Count - 1)
					arc = new ElementArc (new Line(curve.InternalCurve[indexSection], curve.InternalCurve[0]).ToArc());
				else
					arc = new ElementArc (new Line(curve.InternalCurve[indexSection], curve.InternalCurve[indexSection + 1]).ToArc());

				ShowElementAttributes originalBehaviorShowInSelectedState = arc.Behavior.ShowInSelectedState;
				Element.CopyInternalData (curve, arc);
				arc.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

				// Deleting a section of a closed curve returns one open curve. Its start and end
				// are the two ends of the removed section, and they are moved onto the arc's ends
				// before merging.
				element = DeleteSection (curve, indexSection, false);
				element.StartPoint = arc.EndPoint;
				element.EndPoint = arc.StartPoint;

				// Merging the open remainder with the arc puts the closing piece back.
				element = Merge (element, arc, false);
			}

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts polyline's line to arc
		/// </summary>
		/// <param name="lines">Polyline element</param>
		/// <param name="indexLine">Index of a line within a polyline to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementArc"/> element is returned if the resulting polyline's geometry contains only one element or a new
		///															instance of <see cref="ElementLines"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Polyline element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Line index is out of range</exception>
		public static Element ConvertToArc (ElementLines lines, int indexLine, bool replaceOriginalElement)
		{
			// Parameters validations
			if (lines == null) throw new ArgumentNullException("lines");
			if (indexLine < 0 || indexLine >= lines.InternalLines.LineCount)
				throw new ArgumentOutOfRangeException ("indexLine", indexLine, "Specified line index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (lines.DiagramHostInstanceId, "Line to arc", "Convert polyline's line to arc");

			Element element = null;

			// Check if arc is only line to frozen in the polyline
			if (lines.InternalLines.LineCount == 1)
			{
				element = new ElementArc (((Line)lines.InternalLines.GetLine (indexLine)).ToArc ());

				ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
				Element.CopyInternalData (lines, element);
				element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;
			}
			else
			{
				ElementArc arc = new ElementArc (((Line)lines.InternalLines.GetLine (indexLine)).ToArc ());

				ShowElementAttributes originalBehaviorShowInSelectedState = arc.Behavior.ShowInSelectedState;
				Element.CopyInternalData (lines, arc);
				arc.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

				// See the BezierCurves overload: one piece remains for an end line and two for a
				// middle line.
				SimpleElementCollection elements = DeleteLine (lines, indexLine, false);

				int indexElementToPad;
				if (indexLine == 0)
				{
					indexElementToPad = 0;
					elements[0].StartPoint = arc.EndPoint;
				}
				else if (indexLine == lines.InternalLines.LineCount - 1)
				{
					indexElementToPad = elements.Count;
					elements[elements.Count - 1].EndPoint = arc.StartPoint;
				}
				else
				{
					indexElementToPad = 1;
					elements[indexElementToPad].StartPoint = arc.EndPoint;
					elements[indexElementToPad - 1].EndPoint = arc.StartPoint;
				}

				elements.Insert (indexElementToPad, arc);

				element = elements[0];
				for (int i = 1; i < elements.Count; i++)
				{
					element = Merge (element, elements[i], false);

					// Select the segment just converted
					if (element is ElementPolyspline)
					{
						ElementPolyspline polyspline = (ElementPolyspline)element;
						for (int j = 0; j < polyspline.InternalPolyspline.Elements.Count; j++)
						{
							if (polyspline.InternalPolyspline.Elements[j] is Arc)
							{
								polyspline.SelectedSegmentIndex = j;
								break;
							}
						}
					}
				}
			}

			if (replaceOriginalElement)
			{
				if (lines.Page != null)
					ElementFunctionality.ReplaceElement (lines, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts polygon side to arc
		/// </summary>
		/// <param name="polygon">Polygon element</param>
		/// <param name="indexSide">Index of a side within a polygon to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementArc"/> element is returned if the resulting polygons's geometry contains only one element or a new
		///															instance of <see cref="ElementPolyspline"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Polygon element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Polygon side index is out of range</exception>
		public static Element ConvertToArc (ElementPolygon polygon, int indexSide, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polygon == null) throw new ArgumentNullException("polygon");
			if (indexSide < 0 || indexSide >= polygon.InternalPolygon.Count)
				throw new ArgumentOutOfRangeException ("indexSide", indexSide, "Specified side index does not represent valid value");
			// This emptiness check follows the index check. An index check against Count = 0
			// already throws for any index.
			if (polygon.InternalPolygon.IsEmpty)
				throw new ArgumentException ("Cannot do the conversion - polygon is empty", "polygon");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polygon.DiagramHostInstanceId, "Side to arc", "Convert polygon side to arc");

			// Create side as an arc
			ElementArc arc = new ElementArc (((Line)polygon.InternalPolygon.GetSide (indexSide)).ToArc());

			ShowElementAttributes originalBehaviorShowInSelectedState = arc.Behavior.ShowInSelectedState;
			Element.CopyInternalData (polygon, arc);
			arc.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			// Delete side and pad the polygon with curve
			Element element = DeleteSide (polygon, indexSide, false);
			element.StartPoint = arc.EndPoint;
			element.EndPoint = arc.StartPoint;
			element = Merge (element, arc, false);
			// The first Arc segment is selected. A side converted by this method is the only arc
			// unless the merge keeps others.
			if (element is ElementPolyspline)
			{
				ElementPolyspline polyspline = (ElementPolyspline)element;
				for (int j = 0; j < polyspline.InternalPolyspline.Elements.Count; j++)
				{
					if (polyspline.InternalPolyspline.Elements[j] is Arc)
					{
						polyspline.SelectedSegmentIndex = j;
						break;
					}
				}
			}

			if (replaceOriginalElement)
			{
				if (polygon.Page != null)
					ElementFunctionality.ReplaceElement (polygon, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing curve in the <see cref="Polyspline"/> element to arc
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with curve to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToArc (ElementPolyspline polyspline, Curve polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to arc", "Convert the polyspline curve element to arc");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			Arc arc = polysplineElement.ToArc ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			// The last segment of a closed polyspline ends at point 0, not at Points[Count], so
			// its end point is written to index 0.
			if ((indexElement == polyspline.InternalPolyspline.Elements.Count - 1) && polyspline.InternalPolyspline.Closed)
			{
				polysplineNew.Points[indexElement] = arc.StartPoint;
				polysplineNew.Points[0] = arc.EndPoint;
			}
			else
			{
				polysplineNew.Points[indexElement] = arc.StartPoint;
				polysplineNew.Points[indexElement + 1] = arc.EndPoint;
			}
			// Both the shared points and the segment are updated, so neighbouring segments stay
			// attached to the arc's ends.
			polysplineNew.Elements[indexElement] = arc;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing line in the <see cref="Polyspline"/> element to arc
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with line to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToArc (ElementPolyspline polyspline, Line polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to arc", "Convert the polyspline line element to arc");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			Arc arc = polysplineElement.ToArc ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			// Same wrap-around as the curve overload: the closing segment's end point is
			// Points[0].
			if ((indexElement == polyspline.InternalPolyspline.Elements.Count - 1) && polyspline.InternalPolyspline.Closed)
			{
				polysplineNew.Points[indexElement] = arc.StartPoint;
				polysplineNew.Points[0] = arc.EndPoint;
			}
			else
			{
				polysplineNew.Points[indexElement] = arc.StartPoint;
				polysplineNew.Points[indexElement + 1] = arc.EndPoint;
			}
			polysplineNew.Elements[indexElement] = arc;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing cardinal curve's section in the <see cref="Polyspline"/> element to arc
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with cardinal curve to convert</param>
		/// <param name="indexSection">Index of a section within a cardinal curve to convert (section to convert starts at index specified and ends</param>
		///							   at the next (successive) index of a point in <c>CardinalCurve</c> geometry)
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">Polyspline element is null</exception>
		/// <exception cref="ArgumentNullException">Polyspline's element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		/// <exception cref="ArgumentException">Specified element's geometry is empty</exception>
		public static Element ConvertToArc (ElementPolyspline polyspline, CardinalCurve polysplineElement, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");
			if (indexSection < 0 || indexSection >= polysplineElement.Count - 1)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");
			if (polysplineElement.IsEmpty)
				throw new ArgumentException ("Specified cardinal curve element's geometry is not valid for the conversion - the curve is empty", "polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Curve section to arc", "Convert Polyspline's cardinal curve section to arc");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);

			// Prepare collection of geometry elements to be inserted
			IGeometryPrimitive[] geometry = ConvertToArc ((ElementCardinalCurve)polysplineElement.ToElement(), indexSection, false).GetGeometry (false);
			IGeometry1DPrimitive[] geomElements = new IGeometry1DPrimitive[geometry.Length];
			geometry.CopyTo (geomElements, 0);

			// Replace geometry
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone ();
			polysplineNew.Replace (indexElement, geomElements);

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts artistic text to paragraph text
		/// </summary>
		/// <param name="paragraphText">Paragraph text element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementArtisticText"/> element</returns>
		/// <exception cref="ArgumentNullException">Paragraph text element is null</exception>
		public static ElementArtisticText ConvertToArtisticText (ElementParagraphText paragraphText, bool replaceOriginalElement)
		{
			// Parameters validations
			if (paragraphText == null) throw new ArgumentNullException("paragraphText");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (paragraphText.DiagramHostInstanceId, "Convert to artistic text", "Convert the paragraph text to artistic text");

			// The text and layout rectangle carry over. The summary states the reverse of the
			// conversion; the method builds artistic text from paragraph text.
			ElementArtisticText element = new ElementArtisticText (paragraphText.Text, paragraphText.InternalLayoutRectangle);
			Element.CopyInternalData (paragraphText, element);

			// The element != null test is always true here, since element comes straight from a
			// constructor.
			if (replaceOriginalElement && element != null)
			{
				if (paragraphText.Page != null)
					ElementFunctionality.ReplaceElement (paragraphText, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts arc to Bezier curve
		/// </summary>
		/// <param name="arc">Arc element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementBezierCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">Arc element is null</exception>
		public static ElementBezierCurve ConvertToBezierCurve (ElementArc arc, bool replaceOriginalElement)
		{
			if (arc == null) throw new ArgumentNullException("arc");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (arc.DiagramHostInstanceId, "Convert to Bezier curve", "Convert the arc to Bezier curve");

			ElementBezierCurve element = new ElementBezierCurve (arc.InternalArc.ToBezierCurve ());

			Element.CopyInternalData (arc, element);

			// Clears the ForResizing bit only when it is set. XOR alone would turn it on for
			// elements that lacked it.
			if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
				element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

			if (replaceOriginalElement)
			{
				if (arc.Page != null)
					ElementFunctionality.ReplaceElement (arc, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts circular arc to Bezier curve
		/// </summary>
		/// <param name="arc">Circular arc element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementBezierCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">Circular arc element is null</exception>
		public static ElementBezierCurve ConvertToBezierCurve (ElementCircularArc arc, bool replaceOriginalElement)
		{
			if (arc == null) throw new ArgumentNullException("arc");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (arc.DiagramHostInstanceId, "Convert to Bezier curve", "Convert the circular arc to Bezier curve");

			// Unlike the arc overload, the ForResizing bit copied from the source is kept here.
			ElementBezierCurve element = new ElementBezierCurve (arc.InternalCircularArc.ToBezierCurve ());
			Element.CopyInternalData (arc, element);

			if (replaceOriginalElement)
			{
				if (arc.Page != null)
					ElementFunctionality.ReplaceElement (arc, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts curve to Bezier curve
		/// </summary>
		/// <param name="curve">Curve element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementBezierCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">curve is null</exception>
		public static ElementBezierCurve ConvertToBezierCurve (ElementCurve curve, bool replaceOriginalElement)
		{
			if (curve == null) throw new ArgumentNullException("curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Convert to Bezier curve", "Convert the simple curve to Bezier curve");

			ElementBezierCurve element = new ElementBezierCurve (curve.InternalCurve.ToBezierCurve ());

			Element.CopyInternalData (curve, element);

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts line to Bezier curve
		/// </summary>
		/// <param name="line">Line element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementBezierCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">line is null</exception>
		public static ElementBezierCurve ConvertToBezierCurve (ElementLine line, bool replaceOriginalElement)
		{
			if (line == null) throw new ArgumentNullException("line");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (line.DiagramHostInstanceId, "Convert to Bezier curve", "Convert the line to Bezier curve");

			ElementBezierCurve element = new ElementBezierCurve (line.InternalLine.ToBezierCurve ());

			Element.CopyInternalData (line, element);

			if (replaceOriginalElement)
			{
				if (line.Page != null)
					ElementFunctionality.ReplaceElement (line, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts cardinal curve's section to Bezier curve
		/// </summary>
		/// <param name="curve">Cardinal curve element</param>
		/// <param name="indexSection">Index of a section to convert (section to convert starts at index specified and ends</param>
		///							   at the next (successive) index of a point in <c>CardinalCurve</c> geometry)
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementBezierCurve"/> element is returned if the resulting curve's geometry contains only one element or a new
		///															instance of <see cref="ElementBezierCurves"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		/// <exception cref="ArgumentException">Specified element's geometry is empty</exception>
		public static Element ConvertToBezierCurve (ElementCardinalCurve curve, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexSection < 0 || indexSection >= curve.InternalCurve.Count - 1)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");
			if (curve.InternalCurve.IsEmpty)
				throw new ArgumentException ("Specified cardinal curve element's geometry is not valid for the conversion - the curve is empty", "curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Curve section to Bezier curve", "Convert cardinal curve section to Bezier curve");

			Element element = null;

			// With 3 points, converting a section yields one Bezier curve spanning start to end.
			// The middle point is dropped.
			if (curve.InternalCurve.Count == 3)
			{
				element = new ElementBezierCurve (new Line(curve.InternalCurve.StartPoint, curve.InternalCurve.EndPoint).ToBezierCurve());

				Element.CopyInternalData (curve, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				// The section becomes a straight-chord Bezier curve between its two points.
				ElementBezierCurve bezier = new ElementBezierCurve (new Line(curve.InternalCurve[indexSection], curve.InternalCurve[indexSection + 1]).ToBezierCurve());

				Element.CopyInternalData (curve, bezier);
				if ((bezier.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					bezier.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

				SimpleElementCollection elements = DeleteSection(curve, indexSection, false);

				// Unlike ConvertToArc, the neighbouring pieces' endpoints are not adjusted. The
				// new Bezier already starts and ends on the section's original points.
				int indexElementToPad;
				if (indexSection == 0)
					indexElementToPad = 0;
				else if (indexSection == curve.InternalCurve.Count - 2)
					indexElementToPad = elements.Count;
				else
					indexElementToPad = 1;

				elements.Insert (indexElementToPad, bezier);

				element = elements[0];
				for (int i = 1; i < elements.Count; i++)
					element = Merge (element, elements[i], false);
			}

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts closed cardinal curve's section to Bezier curve
		/// </summary>
		/// <param name="curve">Closed Cardinal curve element</param>
		/// <param name="indexSection">Index of a section to convert (section to convert starts at index specified and ends
		///							   at the next (successive) index of a point in <c>ClosedCardinalCurve</c> geometry)
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementBezierCurve"/> element is returned if the resulting curve's geometry contains only one element or a new
		///															instance of <see cref="ElementBezierCurves"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Closed cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		/// <exception cref="ArgumentException">Specified element's geometry is empty</exception>
		public static Element ConvertToBezierCurve (ElementClosedCardinalCurve curve, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexSection < 0 || indexSection >= curve.InternalCurve.Count)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");
			if (curve.InternalCurve.IsEmpty)
				throw new ArgumentException ("Specified closed cardinal curve element's geometry is not valid for the conversion - the curve is empty", "curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Curve section to Bezier curve", "Convert ClosedCardinalCurve section to Bezier curve");

			Element element = null;

			// For a closed curve with 2 points, the result is one Bezier spanning the start and
			// end points.
			if (curve.InternalCurve.Count == 2)
			{
				element = new ElementBezierCurve (new Line(curve.InternalCurve.StartPoint, curve.InternalCurve.EndPoint).ToBezierCurve());

				Element.CopyInternalData (curve, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				ElementBezierCurve bezier = null;
				if (indexSection == curve.InternalCurve.Count - 1)
					bezier = new ElementBezierCurve (new Line(curve.InternalCurve[indexSection], curve.InternalCurve[0]).ToBezierCurve());
				else
					bezier = new ElementBezierCurve (new Line(curve.InternalCurve[indexSection], curve.InternalCurve[indexSection + 1]).ToBezierCurve());

				Element.CopyInternalData (curve, bezier);
				if ((bezier.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					bezier.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
				// The open remainder of the closed curve and the new Bezier are merged back into
				// one element.
				element = Merge (DeleteSection(curve, indexSection, false), bezier, false);
			}

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts polyline's line to Bezier curve
		/// </summary>
		/// <param name="lines">Polyline element</param>
		/// <param name="indexLine">Index of a line within a polyline to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementBezierCurve"/> element is returned if the resulting polyline's geometry contains only one element or a new
		///															instance of <see cref="ElementPolyspline"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Polyline element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Line index is out of range</exception>
		public static Element ConvertToBezierCurve (ElementLines lines, int indexLine, bool replaceOriginalElement)
		{
			// Parameters validations
			if (lines == null) throw new ArgumentNullException("lines");
			if (indexLine < 0 || indexLine >= lines.InternalLines.LineCount)
				throw new ArgumentOutOfRangeException ("indexLine", indexLine, "Specified line index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (lines.DiagramHostInstanceId, "Line to Bezier curve", "Convert polyline's line to cardinal curve");

			Element element = null;

			// Check if Bezier curve is only line to frozen in the polyline
			if (lines.InternalLines.LineCount == 1)
			{
				// With a single line, the whole polyline becomes one Bezier curve.
				element = new ElementBezierCurve (((Line)lines.InternalLines.GetLine (indexLine)).ToBezierCurve ());

				Element.CopyInternalData (lines, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				ElementBezierCurve bezier = new ElementBezierCurve (((Line)lines.InternalLines.GetLine (indexLine)).ToBezierCurve ());

				Element.CopyInternalData (lines, bezier);
				if ((bezier.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					bezier.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

				SimpleElementCollection elements = DeleteLine (lines, indexLine, false);

				int indexElementToPad;
				if (indexLine == 0)
					indexElementToPad = 0;
				else if (indexLine == lines.InternalLines.LineCount - 1)
					indexElementToPad = elements.Count;
				else
					indexElementToPad = 1;

				elements.Insert (indexElementToPad, bezier);

				element = elements[0];
				for (int i = 1; i < elements.Count; i++)
				{
					element = Merge (element, elements[i], false);

					// Select the segment just converted
					if (element is ElementPolyspline)
					{
						ElementPolyspline polyspline = (ElementPolyspline)element;
						for (int j = 0; j < polyspline.InternalPolyspline.Elements.Count; j++)
						{
							// After each merge, the first BezierCurve segment found is selected.
							if (polyspline.InternalPolyspline.Elements[j] is BezierCurve)
							{
								polyspline.SelectedSegmentIndex = j;
								break;
							}
						}
					}
				}
			}

			if (replaceOriginalElement)
			{
				if (lines.Page != null)
					ElementFunctionality.ReplaceElement (lines, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts polygon side to Bezier curve
		/// </summary>
		/// <param name="polygon">Polygon element</param>
		/// <param name="indexSide">Index of a side within a polygon to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementBezierCurve"/> element is returned if the resulting polygons's geometry contains only one element or a new
		///															instance of <see cref="ElementPolyspline"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Polygon element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Polygon side index is out of range</exception>
		public static Element ConvertToBezierCurve (ElementPolygon polygon, int indexSide, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polygon == null) throw new ArgumentNullException("polygon");
			if (indexSide < 0 || indexSide >= polygon.InternalPolygon.Count)
				throw new ArgumentOutOfRangeException ("indexSide", indexSide, "Specified side index does not represent valid value");
			if (polygon.InternalPolygon.IsEmpty)
				throw new ArgumentException ("Cannot do the conversion - polygon is empty", "polygon");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polygon.DiagramHostInstanceId, "Side to Bezier curve", "Convert polygon side to Bezier curve");

			// Create side as a Bezier curve
			ElementBezierCurve bezier = new ElementBezierCurve (((Line)polygon.InternalPolygon.GetSide (indexSide)).ToBezierCurve());

			Element.CopyInternalData (polygon, bezier);
			if ((bezier.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
				bezier.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

			// Delete side and pad the polygon with Bezier curve
			Element element = Merge (DeleteSide (polygon, indexSide, false), bezier, false);
			if (element is ElementPolyspline)
			{
				ElementPolyspline polyspline = (ElementPolyspline)element;
				for (int j = 0; j < polyspline.InternalPolyspline.Elements.Count; j++)
				{
					if (polyspline.InternalPolyspline.Elements[j] is BezierCurve)
					{
						polyspline.SelectedSegmentIndex = j;
						break;
					}
				}
			}

			if (replaceOriginalElement)
			{
				if (polygon.Page != null)
					ElementFunctionality.ReplaceElement (polygon, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing arc in the <see cref="Polyspline"/> element to Bezier curve
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with arc to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToBezierCurve (ElementPolyspline polyspline, Arc polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to Bezier curve", "Convert the polyspline arc element to Bezier curve");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			BezierCurve bezier = polysplineElement.ToBezierCurve ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			// Only the segment is replaced; the shared points are not touched. This assumes the
			// Bezier has the same end points as the arc.
			polysplineNew.Elements[indexElement] = bezier;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing circular arc in the <see cref="Polyspline"/> element to Bezier curve
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with circular arc to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToBezierCurve (ElementPolyspline polyspline, CircularArc polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to Bezier curve", "Convert the polyspline circular arc element to Bezier curve");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			BezierCurve bezier = polysplineElement.ToBezierCurve ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = bezier;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing simple curve in the <see cref="Polyspline"/> element to Bezier curve
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with simple curve to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToBezierCurve (ElementPolyspline polyspline, Curve polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to Bezier curve", "Convert the polyspline simple curve element to Bezier curve");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			BezierCurve bezier = polysplineElement.ToBezierCurve ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = bezier;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing line in the <see cref="Polyspline"/> element to Bezier curve
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with line to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToBezierCurve (ElementPolyspline polyspline, Line polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to Bezier curve", "Convert the polyspline line element to Bezier curve");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			BezierCurve bezier = polysplineElement.ToBezierCurve ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = bezier;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing cardinal curve's section in the <see cref="Polyspline"/> element to Bezier curve
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with cardinal curve to convert</param>
		/// <param name="indexSection">Index of a section within a cardinal curve to convert (section to convert starts at index specified and ends</param>
		///							   at the next (successive) index of a point in <c>CardinalCurve</c> geometry)
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">Polyspline element is null</exception>
		/// <exception cref="ArgumentNullException">Polyspline's element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		/// <exception cref="ArgumentException">Specified element's geometry is empty</exception>
		public static Element ConvertToBezierCurve (ElementPolyspline polyspline, CardinalCurve polysplineElement, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");
			if (indexSection < 0 || indexSection >= polysplineElement.Count - 1)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");
			if (polysplineElement.IsEmpty)
				throw new ArgumentException ("Specified cardinal curve element's geometry is not valid for the conversion - the curve is empty", "polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Curve section to Bezier curve", "Convert Polyspline's cardinal curve section to Bezier curve");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);

			// Prepare collection of geometry elements to be inserted
			IGeometryPrimitive[] geometry = ConvertToBezierCurve ((ElementCardinalCurve)polysplineElement.ToElement(), indexSection, false).GetGeometry (false);
			IGeometry1DPrimitive[] geomElements = new IGeometry1DPrimitive[geometry.Length];
			geometry.CopyTo (geomElements, 0);

			// Replace geometry
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone ();
			polysplineNew.Replace (indexElement, geomElements);

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts arc to cardinal curve
		/// </summary>
		/// <param name="arc">Arc element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCardinalCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">Arc element is null</exception>
		public static ElementCardinalCurve ConvertToCardinalCurve (ElementArc arc, bool replaceOriginalElement)
		{
			if (arc == null) throw new ArgumentNullException("arc");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (arc.DiagramHostInstanceId, "Convert to cardinal curve", "Convert the arc to cardinal curve");

			ElementCardinalCurve element = new ElementCardinalCurve (arc.InternalArc.ToCardinalCurve ());

			Element.CopyInternalData (arc, element);

			// Because ToCardinalCurve may produce a closed curve, the default 2D or 1D display
			// attributes are chosen from the result, not copied from the arc.
			if (element.InternalCurve.Closed)
			{
				element.Behavior.ShowInSelectedState = Element.DefaultAttributesFor2DElementInSelectedState;
				element.Behavior.ShowInNormalState = Element.DefaultAttributesFor2DElementInNormalState;
			}
			else
			{
				element.Behavior.ShowInSelectedState = Element.DefaultAttributesFor1DElementInSelectedState;
				element.Behavior.ShowInNormalState = Element.DefaultAttributesFor1DElementInNormalState;
			}

			if (replaceOriginalElement)
			{
				if (arc.Page != null)
					ElementFunctionality.ReplaceElement (arc, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts Bezier curve to cardinal curve
		/// </summary>
		/// <param name="curve">Bezier curve element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCardinalCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">curve is null</exception>
		public static ElementCardinalCurve ConvertToCardinalCurve (ElementBezierCurve curve, bool replaceOriginalElement)
		{
			if (curve == null) throw new ArgumentNullException("curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Convert to cardinal curve", "Convert the Bezier curve to cardinal curve");

			ElementCardinalCurve element = new ElementCardinalCurve (curve.InternalCurve.ToCardinalCurve ());

			Element.CopyInternalData (curve, element);

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts circular arc to cardinal curve
		/// </summary>
		/// <param name="arc">Circular arc element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCardinalCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">Circular arc element is null</exception>
		public static ElementCardinalCurve ConvertToCardinalCurve (ElementCircularArc arc, bool replaceOriginalElement)
		{
			if (arc == null) throw new ArgumentNullException("arc");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (arc.DiagramHostInstanceId, "Convert to cardinal curve", "Convert the circular arc to cardinal curve");

			ElementCardinalCurve element = new ElementCardinalCurve (arc.InternalCircularArc.ToCardinalCurve ());

			Element.CopyInternalData (arc, element);

			if (replaceOriginalElement)
			{
				if (arc.Page != null)
					ElementFunctionality.ReplaceElement (arc, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts curve to cardinal curve
		/// </summary>
		/// <param name="curve">Simcple curve element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCardinalCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">curve is null</exception>
		public static ElementCardinalCurve ConvertToCardinalCurve (ElementCurve curve, bool replaceOriginalElement)
		{
			if (curve == null) throw new ArgumentNullException("curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Convert to cardinal curve", "Convert the simple Bezier curve to cardinal curve");

			ElementCardinalCurve element = new ElementCardinalCurve (curve.InternalCurve.ToCardinalCurve ());

			Element.CopyInternalData (curve, element);

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts freeline to cardinal curve
		/// </summary>
		/// <param name="freeline">Freeline element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCardinalCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">Freeline element is null</exception>
		public static ElementCardinalCurve ConvertToCardinalCurve (ElementFreeline freeline, bool replaceOriginalElement)
		{
			if (freeline == null) throw new ArgumentNullException("freeline");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (freeline.DiagramHostInstanceId, "Convert to cardinal curve", "Convert the freeline to cardinal curve");

			// The freeline's point list becomes the cardinal curve's points.
			ElementCardinalCurve element = new ElementCardinalCurve (freeline.InternalLines.ToCardinalCurve ());

			ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData (freeline, element);
			element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			if (replaceOriginalElement)
			{
				if (freeline.Page != null)
					ElementFunctionality.ReplaceElement (freeline, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts line to cardinal curve
		/// </summary>
		/// <param name="line">Line element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCardinalCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">line is null</exception>
		public static ElementCardinalCurve ConvertToCardinalCurve (ElementLine line, bool replaceOriginalElement)
		{
			if (line == null) throw new ArgumentNullException("line");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (line.DiagramHostInstanceId, "Convert to cardinal curve", "Convert the line to cardinal curve");

			ElementCardinalCurve element = new ElementCardinalCurve (line.InternalLine.ToCardinalCurve ());

			Element.CopyInternalData (line, element);

			if (replaceOriginalElement)
			{
				if (line.Page != null)
					ElementFunctionality.ReplaceElement (line, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts polyline to cardinal curve
		/// </summary>
		/// <param name="lines">Polyline element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCardinalCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">lines is null</exception>
		public static ElementCardinalCurve ConvertToCardinalCurve (ElementLines lines, bool replaceOriginalElement)
		{
			if (lines == null) throw new ArgumentNullException("lines");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (lines.DiagramHostInstanceId, "Convert to cardinal curve", "Convert the polyline to cardinal curve");

			ElementCardinalCurve element = new ElementCardinalCurve (lines.InternalLines.ToCardinalCurve ());

			Element.CopyInternalData (lines, element);

			if (replaceOriginalElement)
			{
				if (lines.Page != null)
					ElementFunctionality.ReplaceElement (lines, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts BezierCurve' curve to cardinal curve
		/// </summary>
		/// <param name="curve">Polyline element</param>
		/// <param name="indexCurve">Index of the curve within a BezierCurves which is to be converted to cardinal curve</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCardinalCurve"/> element is returned if the resulting BezierCurves' geometry contains only one element or a new
		///															instance of <see cref="ElementLines"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">curve is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexCurve is out of range</exception>
		public static Element ConvertToCardinalCurve (ElementBezierCurves curve, int indexCurve, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexCurve < 0 || indexCurve >= curve.InternalCurve.CurveCount)
				throw new ArgumentOutOfRangeException ("indexCurve", indexCurve, "Specified curve index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Curve to cardinal curve", "Convert BezierCurves' curve to cardinal curve");

			Element element = null;

			// A single-curve BezierCurves converts in one step. DeleteCurve would reject it.
			if (curve.InternalCurve.CurveCount == 1)
			{
				element = new ElementCardinalCurve (((BezierCurve)curve.InternalCurve.GetCurve (0)).ToCardinalCurve ());

				ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
				Element.CopyInternalData (curve, element);
				element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;
			}
			else
			{
				ElementCardinalCurve cardinalcurve = new ElementCardinalCurve (((BezierCurve)curve.InternalCurve.GetCurve (indexCurve)).ToCardinalCurve ());

				ShowElementAttributes originalBehaviorShowInSelectedState = cardinalcurve.Behavior.ShowInSelectedState;
				Element.CopyInternalData (curve, cardinalcurve);
				cardinalcurve.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

				SimpleElementCollection elements = DeleteCurve (curve, indexCurve, false);

				int indexElementToPad;
				if (indexCurve == 0)
					indexElementToPad = 0;
				else if (indexCurve == curve.InternalCurve.CurveCount - 1)
					indexElementToPad = elements.Count;
				else
					indexElementToPad = 1;

				elements.Insert (indexElementToPad, cardinalcurve);

				element = elements[0];
				for (int i = 1; i < elements.Count; i++)
				{
					element = Merge (element, elements[i], false);

					// Select the segment just converted
					if (element is ElementPolyspline)
					{
						ElementPolyspline polyspline = (ElementPolyspline)element;
						for (int j = 0; j < polyspline.InternalPolyspline.Elements.Count; j++)
						{
							// The first CardinalCurve segment in the merged result is selected.
							if (polyspline.InternalPolyspline.Elements[j] is CardinalCurve)
							{
								polyspline.SelectedSegmentIndex = j;
								break;
							}
						}
					}
				}
			}

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts polyline's line to cardinal curve
		/// </summary>
		/// <param name="lines">Polyline element</param>
		/// <param name="indexLine">Index of a line within a polyline to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCardinalCurve"/> element is returned if the resulting polyline's geometry contains only one element or a new
		///															instance of <see cref="ElementPolyspline"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Polyline element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Line index is out of range</exception>
		public static Element ConvertToCardinalCurve (ElementLines lines, int indexLine, bool replaceOriginalElement)
		{
			// Parameters validations
			if (lines == null) throw new ArgumentNullException("lines");
			if (indexLine < 0 || indexLine >= lines.InternalLines.LineCount)
				throw new ArgumentOutOfRangeException ("indexLine", indexLine, "Specified line index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (lines.DiagramHostInstanceId, "Line to curve", "Convert polyline's line to cardinal curve");

			Element element = null;

			// Check if curve is only line to frozen in the polyline
			if (lines.InternalLines.LineCount == 1)
			{
				element = new ElementCardinalCurve (((Line)lines.InternalLines.GetLine (indexLine)).ToCardinalCurve ());

				ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
				Element.CopyInternalData (lines, element);
				element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;
			}
			else
			{
				ElementCardinalCurve curve = new ElementCardinalCurve (((Line)lines.InternalLines.GetLine (indexLine)).ToCardinalCurve());

				ShowElementAttributes originalBehaviorShowInSelectedState = curve.Behavior.ShowInSelectedState;
				Element.CopyInternalData (lines, curve);
				curve.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

				SimpleElementCollection elements = DeleteLine (lines, indexLine, false);

				int indexElementToPad;
				if (indexLine == 0)
					indexElementToPad = 0;
				else if (indexLine == lines.InternalLines.LineCount - 1)
					indexElementToPad = elements.Count;
				else
					indexElementToPad = 1;

				elements.Insert (indexElementToPad, curve);

				element = elements[0];
				for (int i = 1; i < elements.Count; i++)
				{
					element = Merge (element, elements[i], false);

					// Select the segment just converted
					if (element is ElementPolyspline)
					{
						ElementPolyspline polyspline = (ElementPolyspline)element;
						for (int j = 0; j < polyspline.InternalPolyspline.Elements.Count; j++)
						{
							if (polyspline.InternalPolyspline.Elements[j] is CardinalCurve)
							{
								polyspline.SelectedSegmentIndex = j;
								break;
							}
						}
					}
				}
			}

			if (replaceOriginalElement)
			{
				if (lines.Page != null)
					ElementFunctionality.ReplaceElement (lines, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts polygon side to cardinal curve
		/// </summary>
		/// <param name="polygon">Polygon element</param>
		/// <param name="indexSide">Index of a side within a polygon to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCardinalCurve"/> element is returned if the resulting polygons's geometry contains only one element or a new
		///															instance of <see cref="ElementPolyspline"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Polygon element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Polygon side index is out of range</exception>
		public static Element ConvertToCardinalCurve (ElementPolygon polygon, int indexSide, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polygon == null) throw new ArgumentNullException("polygon");
			if (indexSide < 0 || indexSide >= polygon.InternalPolygon.Count)
				throw new ArgumentOutOfRangeException ("indexSide", indexSide, "Specified side index does not represent valid value");
			if (polygon.InternalPolygon.IsEmpty)
				throw new ArgumentException ("Cannot do the conversion - polygon is empty", "polygon");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polygon.DiagramHostInstanceId, "Side to curve", "Convert polygon side to cardinal curve");

			// Make side a curve
			ElementCardinalCurve curve = new ElementCardinalCurve (((Line)polygon.InternalPolygon.GetSide (indexSide)).ToCardinalCurve());

			ShowElementAttributes originalBehaviorShowInSelectedState = curve.Behavior.ShowInSelectedState;
			Element.CopyInternalData (polygon, curve);
			curve.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			// Delete side and pad the polygon with curve
			Element element = Merge (DeleteSide (polygon, indexSide, false), curve, false);
			if (element is ElementPolyspline)
			{
				ElementPolyspline polyspline = (ElementPolyspline)element;
				for (int j = 0; j < polyspline.InternalPolyspline.Elements.Count; j++)
				{
					if (polyspline.InternalPolyspline.Elements[j] is CardinalCurve)
					{
						polyspline.SelectedSegmentIndex = j;
						break;
					}
				}
			}

			if (replaceOriginalElement)
			{
				if (polygon.Page != null)
					ElementFunctionality.ReplaceElement (polygon, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing arc in the <see cref="Polyspline"/> element to cardinal curve
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with arc to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToCardinalCurve (ElementPolyspline polyspline, Arc polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to cardinal curve", "Convert the polyspline arc element to cardinal curve");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			// Only the segment object is swapped; the polyspline's shared points are left as they
			// are.
			CardinalCurve curve = polysplineElement.ToCardinalCurve ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = curve;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing Bezier curve in the <see cref="Polyspline"/> element to cardinal curve
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with Bezier curve to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToCardinalCurve (ElementPolyspline polyspline, BezierCurve polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to cardinal curve", "Convert the polyspline Bezier curve element to cardinal curve");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			CardinalCurve curve = polysplineElement.ToCardinalCurve ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = curve;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing circular arc in the <see cref="Polyspline"/> element to cardinal curve
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with circular arc to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToCardinalCurve (ElementPolyspline polyspline, CircularArc polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to cardinal curve", "Convert the polyspline circular arc element to cardinal curve");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			CardinalCurve curve = polysplineElement.ToCardinalCurve ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = curve;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing simple curve in the <see cref="Polyspline"/> element to cardinal curve
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with simple curve to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToCardinalCurve (ElementPolyspline polyspline, Curve polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to cardinal curve", "Convert the polyspline curve element to cardinal curve");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			CardinalCurve curve = polysplineElement.ToCardinalCurve ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = curve;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing line in the <see cref="Polyspline"/> element to cardinal curve
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with line to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToCardinalCurve (ElementPolyspline polyspline, Line polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to cardinal curve", "Convert the polyspline line element to cardinal curve");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			CardinalCurve curve = polysplineElement.ToCardinalCurve ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = curve;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts arc to circular arc
		/// </summary>
		/// <param name="arc">Arc element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCircularArc"/> element</returns>
		/// <exception cref="ArgumentNullException">Arc element is null</exception>
		public static ElementCircularArc ConvertToCircularArc (ElementArc arc, bool replaceOriginalElement)
		{
			if (arc == null) throw new ArgumentNullException("arc");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (arc.DiagramHostInstanceId, "Convert to circular arc", "Convert the regular arc to circular arc");

			ElementCircularArc element = new ElementCircularArc (arc.InternalArc.ToCircularArc ());

			Element.CopyInternalData (arc, element);
			if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
				element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

			if (replaceOriginalElement)
			{
				if (arc.Page != null)
					ElementFunctionality.ReplaceElement (arc, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts curve to circular arc
		/// </summary>
		/// <param name="curve">Curve element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCircularArc"/> element</returns>
		/// <exception cref="ArgumentNullException">curve is null</exception>
		public static ElementCircularArc ConvertToCircularArc (ElementCurve curve, bool replaceOriginalElement)
		{
			if (curve == null) throw new ArgumentNullException("curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Convert to circular arc", "Convert the curve to circular arc");

			ElementCircularArc element = new ElementCircularArc (curve.InternalCurve.ToCircularArc ());

			Element.CopyInternalData (curve, element);
			if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
				element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts line to circular arc
		/// </summary>
		/// <param name="line">Line element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCircularArc"/> element</returns>
		/// <exception cref="ArgumentNullException">line is null</exception>
		public static ElementCircularArc ConvertToCircularArc (ElementLine line, bool replaceOriginalElement)
		{
			if (line == null) throw new ArgumentNullException("line");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (line.DiagramHostInstanceId, "Convert to circular arc", "Convert the line to circular arc");

			ElementCircularArc element = new ElementCircularArc (line.InternalLine.ToCircularArc ());

			Element.CopyInternalData (line, element);
			if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
				element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

			if (replaceOriginalElement)
			{
				if (line.Page != null)
					ElementFunctionality.ReplaceElement (line, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts BezierCurves' curve to circular arc
		/// </summary>
		/// <param name="curve">Bezier curves element</param>
		/// <param name="indexCurve">Index of the curve within a BezierCurves which is to be converted to circular arc</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCircularArc"/> element is returned if the resulting BezierCurves' geometry contains only one element or a new
		///															instance of <see cref="ElementBezierCurves"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">curve is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexCurve is out of range</exception>
		public static Element ConvertToCircularArc (ElementBezierCurves curve, int indexCurve, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexCurve < 0 || indexCurve >= curve.InternalCurve.CurveCount)
				throw new ArgumentOutOfRangeException ("indexCurve", indexCurve, "Specified curve index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Curve to circular arc", "Convert BezierCurves' curve to circular arc");

			Element element = null;

			if (curve.InternalCurve.CurveCount == 1)
			{
				element = new ElementCircularArc (((Curve)curve.InternalCurve.GetCurve (0).ToCurve ()).ToCircularArc ());

				Element.CopyInternalData (curve, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				ElementCircularArc arc = new ElementCircularArc (((Curve)curve.InternalCurve.GetCurve (indexCurve).ToCurve ()).ToCircularArc ());

				Element.CopyInternalData (curve, arc);
				if ((arc.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					arc.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

				SimpleElementCollection elements = DeleteCurve (curve, indexCurve, false);

				int indexElementToPad;
				if (indexCurve == 0)
					indexElementToPad = 0;
				else if (indexCurve == curve.InternalCurve.CurveCount - 1)
					indexElementToPad = elements.Count;
				else
					indexElementToPad = 1;

				elements.Insert (indexElementToPad, arc);

				element = elements[0];
				for (int i = 1; i < elements.Count; i++)
					element = Merge (element, elements[i], false);
			}

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts cardinal curve's section to circular arc
		/// </summary>
		/// <param name="curve">Cardinal curve element</param>
		/// <param name="indexSection">Index of a section to convert (section to convert starts at index specified and ends</param>
		///							   at the next (successive) index of a point in <c>CardinalCurve</c> geometry)
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCircularArc"/> element is returned if the resulting curve's geometry contains only one element or a new
		///															instance of <see cref="ElementBezierCurves"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		/// <exception cref="ArgumentException">Specified element's geometry is empty</exception>
		public static Element ConvertToCircularArc (ElementCardinalCurve curve, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexSection < 0 || indexSection >= curve.InternalCurve.Count - 1)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");
			if (curve.InternalCurve.IsEmpty)
				throw new ArgumentException ("Specified cardinal curve element's geometry is not valid for the conversion - the curve is empty", "curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Curve section to circular arc", "Convert cardinal curve section to circular arc");

			Element element = null;

			if (curve.InternalCurve.Count == 3)
			{
				// With 3 points, the circular arc passes through start, middle and end points
				// directly, without a chord conversion.
				element = new ElementCircularArc (new CircularArc(curve.InternalCurve.StartPoint, curve.InternalCurve.EndPoint, curve.InternalCurve[1]));

				Element.CopyInternalData (curve, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				ElementCircularArc circularArc = new ElementCircularArc (new Line(curve.InternalCurve[indexSection], curve.InternalCurve[indexSection + 1]).ToCircularArc());

				Element.CopyInternalData (curve, circularArc);
				if ((circularArc.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					circularArc.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

				SimpleElementCollection elements = DeleteSection(curve, indexSection, false);

				int indexElementToPad;
				if (indexSection == 0)
					indexElementToPad = 0;
				else if (indexSection == curve.InternalCurve.Count - 2)
					indexElementToPad = elements.Count;
				else
					indexElementToPad = 1;

				elements.Insert (indexElementToPad, circularArc);

				element = elements[0];
				for (int i = 1; i < elements.Count; i++)
					element = Merge (element, elements[i], false);
			}

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts closed cardinal curve's section to circular arc
		/// </summary>
		/// <param name="curve">Closed cardinal curve element</param>
		/// <param name="indexSection">Index of a section to convert (section to convert starts at index specified and ends</param>
		///							   at the next (successive) index of a point in <c>ClosedCardinalCurve</c> geometry)
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCircularArc"/> element is returned if the resulting curve's geometry contains only one element or a new
		///															instance of <see cref="ElementBezierCurves"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Closed cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		/// <exception cref="ArgumentException">Specified element's geometry is empty</exception>
		public static Element ConvertToCircularArc (ElementClosedCardinalCurve curve, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexSection < 0 || indexSection >= curve.InternalCurve.Count)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");
			if (curve.InternalCurve.IsEmpty)
				throw new ArgumentException ("Specified closed cardinal curve element's geometry is not valid for the conversion - the curve is empty", "curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Curve section to circular arc", "Convert ClosedCardinalCurve section to circular arc");

			Element element = null;

			if (curve.InternalCurve.Count == 2)
			{
				element = new ElementCircularArc (new CircularArc(curve.InternalCurve.StartPoint, curve.InternalCurve.EndPoint, curve.InternalCurve[1]));

				Element.CopyInternalData (curve, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				ElementCircularArc arc = null;
				if (indexSection == curve.InternalCurve.Count - 1)
					arc = new ElementCircularArc (new Line(curve.InternalCurve[indexSection], curve.InternalCurve[0]).ToCircularArc());
				else
					arc = new ElementCircularArc (new Line(curve.InternalCurve[indexSection], curve.InternalCurve[indexSection + 1]).ToCircularArc());

				Element.CopyInternalData (curve, arc);
				if ((arc.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					arc.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

				// The remainder of the closed curve is merged with the arc that replaces the
				// removed section.
				element = Merge (DeleteSection(curve, indexSection, false), arc, false);
			}

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts polyline's line to circular arc
		/// </summary>
		/// <param name="lines">Polyline element</param>
		/// <param name="indexLine">Index of a line within a polyline to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCircularArc"/> element is returned if the resulting polyline's geometry contains only one element or a new
		///															instance of <see cref="ElementPolyspline"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Polyline element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Line index is out of range</exception>
		public static Element ConvertToCircularArc (ElementLines lines, int indexLine, bool replaceOriginalElement)
		{
			// Parameters validations
			if (lines == null) throw new ArgumentNullException("lines");
			if (indexLine < 0 || indexLine >= lines.InternalLines.LineCount)
				throw new ArgumentOutOfRangeException ("indexLine", indexLine, "Specified line index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (lines.DiagramHostInstanceId, "Line to circular arc", "Convert polyline's line to circular arc");

			Element element = null;

			// Check if circular arc is only line to frozen in the polyline
			if (lines.InternalLines.LineCount == 1)
			{
				element = new ElementCircularArc (((Line)lines.InternalLines.GetLine (indexLine)).ToCircularArc ());

				Element.CopyInternalData (lines, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				ElementCircularArc circularArc = new ElementCircularArc (((Line)lines.InternalLines.GetLine (indexLine)).ToCircularArc ());

				Element.CopyInternalData (lines, circularArc);
				if ((circularArc.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					circularArc.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

				SimpleElementCollection elements = DeleteLine (lines, indexLine, false);

				int indexElementToPad;
				if (indexLine == 0)
					indexElementToPad = 0;
				else if (indexLine == lines.InternalLines.LineCount - 1)
					indexElementToPad = elements.Count;
				else
					indexElementToPad = 1;

				elements.Insert (indexElementToPad, circularArc);

				element = elements[0];
				for (int i = 1; i < elements.Count; i++)
				{
					element = Merge (element, elements[i], false);

					// Select the segment just converted
					if (element is ElementPolyspline)
					{
						ElementPolyspline polyspline = (ElementPolyspline)element;
						for (int j = 0; j < polyspline.InternalPolyspline.Elements.Count; j++)
						{
							// The first CircularArc segment of the merged result is selected.
							if (polyspline.InternalPolyspline.Elements[j] is CircularArc)
							{
								polyspline.SelectedSegmentIndex = j;
								break;
							}
						}
					}
				}
			}

			if (replaceOriginalElement)
			{
				if (lines.Page != null)
					ElementFunctionality.ReplaceElement (lines, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts polygon side to circular arc
		/// </summary>
		/// <param name="polygon">Polygon element</param>
		/// <param name="indexSide">Index of a side within a polygon to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCircularArc"/> element is returned if the resulting polygons's geometry contains only one element or a new
		///															instance of <see cref="ElementPolyspline"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Polygon element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Polygon side index is out of range</exception>
		public static Element ConvertToCircularArc (ElementPolygon polygon, int indexSide, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polygon == null) throw new ArgumentNullException("polygon");
			if (indexSide < 0 || indexSide >= polygon.InternalPolygon.Count)
				throw new ArgumentOutOfRangeException ("indexSide", indexSide, "Specified side index does not represent valid value");
			if (polygon.InternalPolygon.IsEmpty)
				throw new ArgumentException ("Cannot do the conversion - polygon is empty", "polygon");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polygon.DiagramHostInstanceId, "Side to circular arc", "Convert polygon side to circular arc");

			// Make side a curve
			ElementCircularArc curve = new ElementCircularArc (((Line)polygon.InternalPolygon.GetSide (indexSide)).ToCircularArc());

			Element.CopyInternalData (polygon, curve);
			if ((curve.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
				curve.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

			// Delete side and pad the polygon with curve
			Element element = Merge (DeleteSide (polygon, indexSide, false), curve, false);
			if (element is ElementPolyspline)
			{
				ElementPolyspline polyspline = (ElementPolyspline)element;
				for (int j = 0; j < polyspline.InternalPolyspline.Elements.Count; j++)
				{
					if (polyspline.InternalPolyspline.Elements[j] is CircularArc)
					{
						polyspline.SelectedSegmentIndex = j;
						break;
					}
				}
			}

			if (replaceOriginalElement)
			{
				if (polygon.Page != null)
					ElementFunctionality.ReplaceElement (polygon, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing curve in the <see cref="Polyspline"/> element to circular arc
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with curve to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToCircularArc (ElementPolyspline polyspline, Curve polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to circular arc", "Convert the polyspline curve element to circular arc");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			CircularArc curve = polysplineElement.ToCircularArc ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = curve;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing line in the <see cref="Polyspline"/> element to circular arc
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with line to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToCircularArc (ElementPolyspline polyspline, Line polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to circular arc", "Convert the polyspline line element to circular arc");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			CircularArc curve = polysplineElement.ToCircularArc ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = curve;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing cardinal curve's section in the <see cref="Polyspline"/> element to circular arc
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with cardinal curve to convert</param>
		/// <param name="indexSection">Index of a section within a cardinal curve to convert (section to convert starts at index specified and ends</param>
		///							   at the next (successive) index of a point in <c>CardinalCurve</c> geometry)
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">Polyspline element is null</exception>
		/// <exception cref="ArgumentNullException">Polyspline's element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		/// <exception cref="ArgumentException">Specified element's geometry is empty</exception>
		public static Element ConvertToCircularArc (ElementPolyspline polyspline, CardinalCurve polysplineElement, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");
			if (indexSection < 0 || indexSection >= polysplineElement.Count - 1)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");
			if (polysplineElement.IsEmpty)
				throw new ArgumentException ("Specified cardinal curve element's geometry is not valid for the conversion - the curve is empty", "polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Curve section to circular arc", "Convert Polyspline's cardinal curve section to circular arc");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);

			// Prepare collection of geometry elements to be inserted
			IGeometryPrimitive[] geometry = ConvertToCircularArc ((ElementCardinalCurve)polysplineElement.ToElement(), indexSection, false).GetGeometry (false);
			IGeometry1DPrimitive[] geomElements = new IGeometry1DPrimitive[geometry.Length];
			geometry.CopyTo (geomElements, 0);

			// Replace geometry
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone ();
			polysplineNew.Replace (indexElement, geomElements);

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts element to closed figure
		/// </summary>
		/// <param name="element">Element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New <see cref="Element"/> instance</returns>
		/// <exception cref="ArgumentNullException">element is null</exception>
		public static Element ConvertToClosedFigure (PrimitiveElement element, bool replaceOriginalElement)
		{
			if (element == null) throw new ArgumentNullException("element");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (element.DiagramHostInstanceId, "Convert to closed figure", "Convert the element to close its figure");

			// What the conversion produces, and whether it may be null, is decided by the
			// element's own ConvertToClosedFigure.
			Element convertedElement = element.ConvertToClosedFigure ();

			// The replacement is skipped when the conversion returns null; the action then ends
			// on the original element's host.
			if (replaceOriginalElement && convertedElement != null)
			{
				if (element.Page != null)
					ElementFunctionality.ReplaceElement (element, convertedElement);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent ((convertedElement != null ? convertedElement : element).DiagramHostInstanceId, false);

			return convertedElement;
		}

		/// <summary>
		/// Converts arc to curve
		/// </summary>
		/// <param name="arc">Arc element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">Arc element is null</exception>
		public static ElementCurve ConvertToCurve (ElementArc arc, bool replaceOriginalElement)
		{
			if (arc == null) throw new ArgumentNullException("arc");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (arc.DiagramHostInstanceId, "Convert to curve", "Convert the arc to curve");

			ElementCurve element = new ElementCurve (arc.InternalArc.ToCurve ());

			Element.CopyInternalData (arc, element);

			if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
				element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

			if (replaceOriginalElement)
			{
				if (arc.Page != null)
					ElementFunctionality.ReplaceElement (arc, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts Bezier curve to curve
		/// </summary>
		/// <param name="bezierCurve">Bezier curve element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">bezierCurve is null</exception>
		public static ElementCurve ConvertToCurve (ElementBezierCurve bezierCurve, bool replaceOriginalElement)
		{
			if (bezierCurve == null) throw new ArgumentNullException("bezierCurve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (bezierCurve.DiagramHostInstanceId, "Convert to curve", "Convert the Bezier curve to simple curve");

			ElementCurve element = new ElementCurve (bezierCurve.InternalCurve.ToCurve ());

			Element.CopyInternalData (bezierCurve, element);

			if (replaceOriginalElement)
			{
				if (bezierCurve.Page != null)
					ElementFunctionality.ReplaceElement (bezierCurve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts circular arc to curve
		/// </summary>
		/// <param name="arc">Circular arc element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">Circular arc element is null</exception>
		public static ElementCurve ConvertToCurve (ElementCircularArc arc, bool replaceOriginalElement)
		{
			if (arc == null) throw new ArgumentNullException("arc");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (arc.DiagramHostInstanceId, "Convert to curve", "Convert the circular arc to curve");

			ElementCurve element = new ElementCurve (arc.InternalCircularArc.ToCurve ());

			Element.CopyInternalData (arc, element);

			if (replaceOriginalElement)
			{
				if (arc.Page != null)
					ElementFunctionality.ReplaceElement (arc, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts line to curve
		/// </summary>
		/// <param name="line">Line element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementCurve"/> element</returns>
		/// <exception cref="ArgumentNullException">line is null</exception>
		public static ElementCurve ConvertToCurve (ElementLine line, bool replaceOriginalElement)
		{
			if (line == null) throw new ArgumentNullException("line");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (line.DiagramHostInstanceId, "Convert to curve", "Convert the line to curve");

			ElementCurve element = new ElementCurve (line.InternalLine.ToCurve ());

			Element.CopyInternalData (line, element);

			if (replaceOriginalElement)
			{
				if (line.Page != null)
					ElementFunctionality.ReplaceElement (line, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing Bezier curve in the <see cref="Polyspline"/> element to curve
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with Bezier curve to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToCurve (ElementPolyspline polyspline, BezierCurve polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to curve", "Convert the polyspline Bezier curve element to simple curve");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			Curve curve = polysplineElement.ToCurve ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = curve;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts element to line
		/// </summary>
		/// <param name="element">Element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementLine"/> element is returned if element conversion succeeds; null reference is returned if conversion
		///															does not succeed</returns>
		/// <exception cref="ArgumentNullException">element is null</exception>
		public static ElementLine ConvertToLine (PrimitiveElement element, bool replaceOriginalElement)
		{
			// Parameters validations
			if (element == null) throw new ArgumentNullException("element");

			// Check if element can be converted to line
			IGeometryPrimitive elementGeometry = element.InternalGeometry;
			// Only open 1D geometry can become a line. Anything else returns null before an atomic
			// action is started, so no start event is left without its end.
			if (!(elementGeometry is IGeometry1DPrimitive) || ((IGeometry1DPrimitive)elementGeometry).Closed)
			{
				return null;
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (element.DiagramHostInstanceId, "Convert to line", "Convert the element to line");

			ElementLine line;

			if (element is ElementLine)
			{	// No geometry conversion is necessary
				// An existing line is only cloned, so it keeps all its data and behavior.
				line = (ElementLine)element.Clone ();
			}
			else
			{
				// Create a line and copy aspects in the new element
				line = new ElementLine (new Line(element.GetInvertedPoint(element.StartPoint), element.GetInvertedPoint(element.EndPoint)));

				Element.CopyInternalData (element, line);
				if ((line.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					line.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}

			if (replaceOriginalElement)
			{
				if (element.Page != null)
					ElementFunctionality.ReplaceElement (element, line);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (line.DiagramHostInstanceId, false);

			return line;
		}

		/// <summary>
		/// Converts BezierCurves' curve to line
		/// </summary>
		/// <param name="curve">BezierCurves element</param>
		/// <param name="indexCurve">Index of the curve within a BezierCurves which is to be converted to cardinal curve</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementLine"/> element is returned if the resulting BezierCurves' geometry contains only one element or a new
		///															instance of <see cref="ElementBezierCurves"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">curve is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexCurve is out of range</exception>
		public static Element ConvertToLine (ElementBezierCurves curve, int indexCurve, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexCurve < 0 || indexCurve >= curve.InternalCurve.CurveCount)
				throw new ArgumentOutOfRangeException ("indexCurve", indexCurve, "Specified curve index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Curve to line", "Convert BezierCurves' curve to line");

			Element element = null;

			if (curve.InternalCurve.CurveCount == 1)
			{
				// A single Bezier curve becomes a line between its outer end points, and the
				// control points are discarded.
				element = new ElementLine (curve.InternalCurve.StartPoint, curve.InternalCurve.EndPoint);

				Element.CopyInternalData (curve, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				// The line joins the chosen curve's end points, so the neighbouring pieces stay
				// attached without any adjustment.
				BezierCurve bezier = curve.InternalCurve.GetCurve (indexCurve);
				ElementLine line = new ElementLine (bezier.StartPoint, bezier.EndPoint);

				Element.CopyInternalData (curve, line);
				if ((line.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					line.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

				SimpleElementCollection elements = DeleteCurve (curve, indexCurve, false);

				int indexElementToPad;
				if (indexCurve == 0)
					indexElementToPad = 0;
				else if (indexCurve == curve.InternalCurve.CurveCount - 1)
					indexElementToPad = elements.Count;
				else
					indexElementToPad = 1;

				elements.Insert (indexElementToPad, line);

				element = elements[0];
				for (int i = 1; i < elements.Count; i++)
					element = Merge (element, elements[i], false);
			}

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts cardinal curve's section to line
		/// </summary>
		/// <param name="curve">Cardinal curve element</param>
		/// <param name="indexSection">Index of a section to convert (section to convert starts at index specified and ends</param>
		///							   at the next (successive) index of a point in <c>CardinalCurve</c> geometry)
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementLine"/> element is returned if the resulting curve's geometry contains only one element or a new
		///															instance of <see cref="ElementBezierCurves"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		/// <exception cref="ArgumentException">Specified element's geometry is empty</exception>
		public static Element ConvertToLine (ElementCardinalCurve curve, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexSection < 0 || indexSection >= curve.InternalCurve.Count - 1)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");
			if (curve.InternalCurve.IsEmpty)
				throw new ArgumentException ("Specified cardinal curve element's geometry is not valid for the conversion - the curve is empty", "curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Curve section to line", "Convert CardinalCurve section to line");

			Element element = null;

			if (curve.InternalCurve.Count == 3)
			{
				element = new ElementLine (curve.InternalCurve.StartPoint, curve.InternalCurve.EndPoint);

				Element.CopyInternalData (curve, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				// The section's two points become a line. The neighbouring pieces from
				// DeleteSection already end on these points.
				ElementLine pie = new ElementLine (curve.InternalCurve[indexSection], curve.InternalCurve[indexSection + 1]);

				Element.CopyInternalData (curve, pie);
				if ((pie.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					pie.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

				SimpleElementCollection elements = DeleteSection(curve, indexSection, false);

				int indexElementToPad;
				if (indexSection == 0)
					indexElementToPad = 0;
				else if (indexSection == curve.InternalCurve.Count - 2)
					indexElementToPad = elements.Count;
				else
					indexElementToPad = 1;

				elements.Insert (indexElementToPad, pie);

				element = elements[0];
				for (int i = 1; i < elements.Count; i++)
					element = Merge (element, elements[i], false);
			}

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts closed cardinal curve's section to line
		/// </summary>
		/// <param name="curve">Closed cardinal curve element</param>
		/// <param name="indexSection">Index of a section to convert (section to convert starts at index specified and ends
		///							   at the next (successive) index of a point in <c>ClosedCardinalCurve</c> geometry)
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementLine"/> element is returned if the resulting curve's geometry contains only one element or a new
		///															instance of <see cref="ElementBezierCurves"/> element containing more than one
		///															element</returns>
		/// <exception cref="ArgumentNullException">Closed cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		/// <exception cref="ArgumentException">Specified element's geometry is empty</exception>
		public static Element ConvertToLine (ElementClosedCardinalCurve curve, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexSection < 0 || indexSection >= curve.InternalCurve.Count)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");
			if (curve.InternalCurve.IsEmpty)
				throw new ArgumentException ("Specified closed cardinal curve element's geometry is not valid for the conversion - the curve is empty", "curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Curve section to line", "Convert ClosedCardinalCurve section to line");

			Element element = null;

			if (curve.InternalCurve.Count == 2)
			{
				element = new ElementLine (curve.InternalCurve.StartPoint, curve.InternalCurve.EndPoint);

				Element.CopyInternalData (curve, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				ElementLine line = null;
				if (indexSection == curve.InternalCurve.Count - 1)
					line = new ElementLine (curve.InternalCurve[indexSection], curve.InternalCurve[0]);
				else
					line = new ElementLine (curve.InternalCurve[indexSection], curve.InternalCurve[indexSection + 1]);

				Element.CopyInternalData (curve, line);
				if ((line.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					line.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
				// The closing line joins the two ends of the open remainder, restoring a closed
				// outline after the merge.
				element = Merge (DeleteSection(curve, indexSection, false), line, false);
			}

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing arc in the <see cref="Polyspline"/> element to line
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with arc to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToLine (ElementPolyspline polyspline, Arc polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to line", "Convert the polyspline arc element to line");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			// The segment is swapped for its line; the shared points are unchanged.
			Line line = polysplineElement.ToLine ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = line;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing Bezier curve in the <see cref="Polyspline"/> element to line
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with Bezier curve to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToLine (ElementPolyspline polyspline, BezierCurve polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to line", "Convert the polyspline Bezier curve element to line");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			Line line = polysplineElement.ToLine ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = line;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing circular arc in the <see cref="Polyspline"/> element to line
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with circular arc to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToLine (ElementPolyspline polyspline, CircularArc polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to line", "Convert the polyspline circular arc element to line");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			Line line = polysplineElement.ToLine ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = line;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing simple curve in the <see cref="Polyspline"/> element to line
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with simple curve to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">polyspline is null</exception>
		/// <exception cref="ArgumentNullException">polysplineElement is null</exception>
		public static ElementPolyspline ConvertToLine (ElementPolyspline polyspline, Curve polysplineElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Convert to line", "Convert the polyspline curve element to line");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);
			Line line = polysplineElement.ToLine ();

			// Prepare collection of geometry elements to be inserted
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone();
			polysplineNew.Elements[indexElement] = line;

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts the element representing cardinal curve's section in the <see cref="Polyspline"/> element to line
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Element in the polyspline with cardinal curve to convert</param>
		/// <param name="indexSection">Index of a section within a cardinal curve to convert (section to convert starts at index specified and ends</param>
		///							   at the next (successive) index of a point in <c>CardinalCurve</c> geometry)
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element</returns>
		/// <exception cref="ArgumentNullException">Polyspline element is null</exception>
		/// <exception cref="ArgumentNullException">Polyspline's element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">Section index is out of range</exception>
		/// <exception cref="ArgumentException">Specified element's geometry is empty</exception>
		public static Element ConvertToLine (ElementPolyspline polyspline, CardinalCurve polysplineElement, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");
			if (indexSection < 0 || indexSection >= polysplineElement.Count - 1)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");
			if (polysplineElement.IsEmpty)
				throw new ArgumentException ("Specified cardinal curve element's geometry is not valid for the conversion - the curve is empty", "polysplineElement");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Curve section to line", "Convert Polyspline's cardinal curve section to line");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);

			// Prepare collection of geometry elements to be inserted
			IGeometryPrimitive[] geometry = ConvertToLine((ElementCardinalCurve)polysplineElement.ToElement(), indexSection, false).GetGeometry (false);
			IGeometry1DPrimitive[] geomElements = new IGeometry1DPrimitive[geometry.Length];
			geometry.CopyTo (geomElements, 0);

			// Replace geometry
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone ();
			polysplineNew.Replace (indexElement, geomElements);

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts cardinal curve to polyline
		/// </summary>
		/// <param name="curve">Cardinal curve element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementLines"/> element</returns>
		/// <exception cref="ArgumentNullException">Cardinal curve element is null</exception>
		public static ElementLines ConvertToLines (ElementCardinalCurve curve, bool replaceOriginalElement)
		{
			if (curve == null) throw new ArgumentNullException("curve");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Convert to polyline", "Convert the cardinal curve to polyline");

			ElementLines element;

			// The curve's sampled or defining points are turned into lines by ToLines on the
			// geometry.
			element = new ElementLines (curve.InternalCurve.ToLines());

			ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData (curve, element);
			element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			if (replaceOriginalElement)
			{
				if (curve.Page != null)
					ElementFunctionality.ReplaceElement (curve, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts freeline to polyline
		/// </summary>
		/// <param name="freeline">Freeline element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementLines"/> element</returns>
		/// <exception cref="ArgumentNullException">Freeline element is is null</exception>
		public static ElementLines ConvertToLines (ElementFreeline freeline, bool replaceOriginalElement)
		{
			if (freeline == null) throw new ArgumentNullException("freeline");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (freeline.DiagramHostInstanceId, "Convert to polyline", "Convert the freeline to polyline");

			// The freeline's point list is cloned, so the new polyline does not share it with the
			// freeline.
			ElementLines element = new ElementLines ((Lines)freeline.InternalLines.Clone ());

			ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData (freeline, element);
			element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			if (replaceOriginalElement)
			{
				if (freeline.Page != null)
					ElementFunctionality.ReplaceElement (freeline, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts element to open figure
		/// </summary>
		/// <param name="element">Element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New <see cref="Element"/> instance</returns>
		/// <exception cref="ArgumentNullException">element is null</exception>
		public static Element ConvertToOpenFigure (PrimitiveElement element, bool replaceOriginalElement)
		{
			if (element == null) throw new ArgumentNullException("element");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (element.DiagramHostInstanceId, "Convert to open figure", "Convert the element to open its figure");

			Element convertedElement = element.ConvertToOpenFigure ();

			if (replaceOriginalElement && convertedElement != null)
			{
				if (element.Page != null)
					ElementFunctionality.ReplaceElement (element, convertedElement);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent ((convertedElement != null ? convertedElement : element).DiagramHostInstanceId, false);

			return convertedElement;
		}

		/// <summary>
		/// Converts artistic to paragraph text
		/// </summary>
		/// <param name="artisticText">Artistic text element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementParagraphText"/> element</returns>
		/// <exception cref="ArgumentNullException">Artistic text element is null</exception>
		public static ElementParagraphText ConvertToParagraphText (ElementArtisticText artisticText, bool replaceOriginalElement)
		{
			// Parameters validations
			if (artisticText == null) throw new ArgumentNullException("artisticText");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (artisticText.DiagramHostInstanceId, "Convert to paragraph text", "Convert the artistic text to paragraph text");

			ElementParagraphText element = new ElementParagraphText (artisticText.Text, artisticText.InternalLayoutRectangle);
			Element.CopyInternalData (artisticText, element);

			if (replaceOriginalElement && element != null)
			{
				if (artisticText.Page != null)
					ElementFunctionality.ReplaceElement (artisticText, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts arc to pie
		/// </summary>
		/// <param name="arc">Arc element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPie"/> element</returns>
		/// <exception cref="ArgumentNullException">Arc element is null</exception>
		public static ElementPie ConvertToPie (ElementArc arc, bool replaceOriginalElement)
		{
			if (arc == null) throw new ArgumentNullException("arc");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (arc.DiagramHostInstanceId, "Convert to pie", "Convert the arc to pie");

			ElementPie element = new ElementPie (arc.InternalArc.ToPie ());

			ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData (arc, element);
			element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			if (replaceOriginalElement)
			{
				if (arc.Page != null)
					ElementFunctionality.ReplaceElement (arc, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts rectangle to polygon
		/// </summary>
		/// <param name="rect">Rectangle element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolygon"/> element</returns>
		/// <exception cref="ArgumentNullException">Rectangle element is null</exception>
		public static ElementPolygon ConvertToPolygon (ElementRectangle rect, bool replaceOriginalElement)
		{
			// Parameters validations
			if (rect == null) throw new ArgumentNullException("rect");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (rect.DiagramHostInstanceId, "Convert to polygon", "Convert the rectangle to polygon");

			// The rectangle's geometry is converted to a polygon, and the polygon keeps its own
			// selected-state attributes.
			ElementPolygon element = new ElementPolygon ((rect.InternalRectangle).ToPolygon ());

			ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData (rect, element);
			element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			if (replaceOriginalElement)
			{
				if (rect.Page != null)
					ElementFunctionality.ReplaceElement (rect, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Converts element to polyspline
		/// </summary>
		/// <param name="element">Element to convert</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New instance of <see cref="ElementPolyspline"/> element is returned if element conversion succeeds; null reference is returned if conversion
		///															does not succeed</returns>
		/// <exception cref="ArgumentNullException">element is null</exception>
		public static ElementPolyspline ConvertToPolyspline (PrimitiveElement element, bool replaceOriginalElement)
		{
			// Parameters validations
			if (element == null) throw new ArgumentNullException("element");
			IGeometryPrimitive elementGeometry = element.InternalGeometry;

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (element.DiagramHostInstanceId, "Convert to polyspline", "Convert the element to polyspline");

			ElementPolyspline polyspline = new ElementPolyspline ();
			bool convertOk = false;

			// The try/finally guarantees the atomic action is ended even if copying or conversion
			// throws. The exception still propagates to the caller.
			try
			{
				// The data is copied before the geometry is assigned. The display attributes are
				// then reset from the geometry's Closed flag, because the new kind is decided by
				// the result.
				Element.CopyInternalData (element, polyspline);
				polyspline.InternalPolyspline = elementGeometry.ToPolyspline ();

				if (polyspline.InternalPolyspline.Closed)
				{
					polyspline.Behavior.ShowInSelectedState = Element.DefaultAttributesFor2DElementInSelectedState;
					polyspline.Behavior.ShowInNormalState = Element.DefaultAttributesFor2DElementInNormalState;
				}
				else
				{
					polyspline.Behavior.ShowInSelectedState = Element.DefaultAttributesFor1DElementInSelectedState;
					polyspline.Behavior.ShowInNormalState = Element.DefaultAttributesFor1DElementInNormalState;
				}

				if (replaceOriginalElement)
				{
					if (element.Page != null)
					{
						ElementFunctionality.ReplaceElement (element, polyspline);
					}
				}

				// Reached only if nothing threw, so every earlier step is known to have succeeded.
				convertOk = true;
			}
			finally
			{
				if (!convertOk)
				{
					polyspline = null;
				}

				// !convertOk is passed as the end event's second argument. Every other method here
				// passes false.
				if (replaceOriginalElement)
					ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, !convertOk);
			}

			return polyspline;
		}

		/// <summary>
		/// Deletes curve in Bezier curves
		/// </summary>
		/// <param name="curve">Bezier curves element to delete its curve</param>
		/// <param name="indexCurve">Index of curve that is to be deleted (curve with starting index at <c>indexCurve</c> is to be deleted)</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element(s) containing new geometry</param>
		/// <returns>Collection of new <see cref="Element"/> instances</returns>
		/// <exception cref="ArgumentNullException">Bezier curves element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexCurve is out of range</exception>
		public static SimpleElementCollection DeleteCurve (ElementBezierCurves curve, int indexCurve, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexCurve < 0 || indexCurve >= curve.InternalCurve.CurveCount)
				throw new ArgumentOutOfRangeException ("indexCurve", indexCurve, "Specified line index does not represent valid value");
			// One curve cannot lose a curve and still be a BezierCurves, so this is rejected with
			// NotSupportedException.
			if (curve.InternalCurve.CurveCount == 1)
				throw new NotSupportedException("Curve deletion for the BezierCurves that contains only one curve is not supported");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Delete curve", "Delete curve in Bezier Curves element");

			SimpleElementCollection elements = new SimpleElementCollection();

			// Removing an end curve leaves one contiguous piece, while removing a middle curve
			// splits the element into two pieces.
			if (indexCurve == 0 || indexCurve == curve.InternalCurve.CurveCount - 1)
			{
				// With two curves, removing one leaves a single curve, which becomes an
				// ElementBezierCurve.
				if (curve.InternalCurve.CurveCount == 2)
				{
					BezierCurves curveElements = curve.InternalCurve;
					ElementBezierCurve remainingCurve = new ElementBezierCurve (curveElements.GetCurve ((indexCurve == 0) ? 1 : 0));

					Element.CopyInternalData (curve, remainingCurve);
					if ((remainingCurve.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						remainingCurve.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (remainingCurve);
				}
				else
				{
					// The clone's geometry is trimmed by RemoveFromHead or RemoveFromTail. This
					// relies on Clone not sharing InternalCurve with the original.
					ElementBezierCurves elementsToAdd = (ElementBezierCurves)curve.Clone();
					if (indexCurve == 0)
						elementsToAdd.InternalCurve.RemoveFromHead ();
					else
						elementsToAdd.InternalCurve.RemoveFromTail ();

					elements.Add (elementsToAdd);
				}
			}
			else
			{
				// Curve with indexCurve-1 index
				if (indexCurve == 1)
				{
					ElementBezierCurve pie = new ElementBezierCurve (curve.InternalCurve.GetCurve (0));

					Element.CopyInternalData (curve, pie);
					if ((pie.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						pie.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (pie);
				}
				else
				{
					ElementBezierCurves bezierCurves = (ElementBezierCurves)curve.Clone();

					// Remove curve specified
					BezierCurves newCurves = new BezierCurves (curve.InternalCurve.GetCurve (0));
					for (int i = 1; i < indexCurve; i++)
					{
						BezierCurve crv = curve.InternalCurve.GetCurve (i);
						newCurves.AddToTail (crv.EndPoint, crv.ControlPoint1, crv.ControlPoint2, curve.InternalCurve.SharedPoints[i].Type);
					}

					bezierCurves.InternalCurve = newCurves;
					elements.Add (bezierCurves);
				}

				// Curve with indexCurve+1 index
				if (indexCurve == curve.InternalCurve.CurveCount - 2)
				{
					ElementBezierCurve bezierCurve = new ElementBezierCurve (curve.InternalCurve.GetCurve (curve.InternalCurve.CurveCount - 1));

					Element.CopyInternalData (curve, bezierCurve);
					if ((bezierCurve.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						bezierCurve.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (bezierCurve);
				}
				else
				{
					ElementBezierCurves bezierCurves = (ElementBezierCurves)curve.Clone();

					// Remove curve specified
					BezierCurves newCurves = new BezierCurves (curve.InternalCurve.GetCurve (indexCurve + 1));
					for (int i = indexCurve + 2; i < curve.InternalCurve.CurveCount; i++)
					{
						BezierCurve crv = curve.InternalCurve.GetCurve (i);
						newCurves.AddToTail (crv.EndPoint, crv.ControlPoint1, crv.ControlPoint2, curve.InternalCurve.SharedPoints[i].Type);
					}

					bezierCurves.InternalCurve = newCurves;
					elements.Add (bezierCurves);
				}
			}

			// Replace the original element in the page
			Page page = curve.Page;
			if (replaceOriginalElement && page != null)
				ElementFunctionality.ReplaceElement (curve, elements);

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (curve.DiagramHostInstanceId, false);

			return elements;
		}

		/// <summary>
		/// Deletes line in Polyline
		/// </summary>
		/// <param name="lines">Polyline element to delete its line</param>
		/// <param name="indexLine">Index of line that is to be deleted (line with starting index at <c>indexLine</c> is to be deleted)</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element(s) containing new geometry</param>
		/// <returns>Collection of new <see cref="Element"/> instances</returns>
		/// <exception cref="ArgumentNullException">Polyline element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexLine is out of range</exception>
		public static SimpleElementCollection DeleteLine (ElementClouds lines, int indexLine, bool replaceOriginalElement)
		{
			// Parameters validations
			if (lines == null) throw new ArgumentNullException("lines");
			if (indexLine < 0 || indexLine >= lines.InternalLines.LineCount)
				throw new ArgumentOutOfRangeException ("indexLine", indexLine, "Specified line index does not represent valid value");
			// A polyline with one line cannot lose it, so this is rejected.
			if (lines.InternalLines.LineCount == 1)
				throw new NotSupportedException("Line deletion for the polyline that contains only one line is not supported");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (lines.DiagramHostInstanceId, "Delete line", "Delete line in polyline element");

			SimpleElementCollection elements = new SimpleElementCollection();

			if (indexLine == 0 || indexLine == lines.InternalLines.LineCount - 1)
			{
				if (lines.InternalLines.LineCount == 2)
				{
					Lines curveElements = lines.InternalLines;
					ElementLine remainingLine = new ElementLine (curveElements.GetLine ((indexLine == 0) ? 1 : 0));

					Element.CopyInternalData (lines, remainingLine);
					if ((remainingLine.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						remainingLine.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (remainingLine);
				}
				else
				{
					ElementClouds linesToAdd = (ElementClouds)lines.Clone();
					// RemoveLine at index 0 or LineCount - 1 trims one end of the cloned points.
					linesToAdd.InternalLines.RemoveLine (indexLine);
					elements.Add (linesToAdd);
				}
			}
			else
			{
				// Curve with indexLine-1 index
				if (indexLine == 1)
				{
					ElementLine pie = new ElementLine (lines.InternalLines.GetLine (0));

					Element.CopyInternalData (lines, pie);
					if ((pie.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						pie.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (pie);
				}
				else
				{
					ElementClouds line1 = new ElementClouds();
					Element.CopyInternalData (lines, line1);

					// Remove line specified
					Lines newLines = new Lines ();
					// The left piece takes points 0 to indexLine, which is indexLine lines. For
					// example, with 5 points and indexLine 2, it takes points 0, 1 and 2.
					for (int i = 0; i <= indexLine; i++)
						newLines.Add (lines.InternalLines[i]);

					line1.InternalLines = newLines;
					elements.Add (line1);
				}

				// Curve with indexLine+1 index
				if (indexLine == lines.InternalLines.LineCount - 2)
				{
					ElementLine bezierCurve = new ElementLine (lines.InternalLines.GetLine (lines.InternalLines.LineCount - 1));

					Element.CopyInternalData (lines, bezierCurve);
					if ((bezierCurve.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						bezierCurve.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (bezierCurve);
				}
				else
				{
					ElementClouds linesToAdd = new ElementClouds();
					Element.CopyInternalData (lines, linesToAdd);

					// Remove curve specified
					Lines newLines = new Lines ();
					// The right piece takes points indexLine + 1 to the end, skipping the deleted
					// line between points indexLine and indexLine + 1.
					for (int i = indexLine + 1; i < lines.InternalLines.Count; i++)
						newLines.Add (lines.InternalLines[i]);

					linesToAdd.InternalLines = newLines;
					elements.Add (linesToAdd);
				}
			}

			// Replace the original element in the page
			Page page = lines.Page;
			if (replaceOriginalElement && page != null)
				ElementFunctionality.ReplaceElement (lines, elements);

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (lines.DiagramHostInstanceId, false);

			return elements;
		}

		/// <summary>
		/// Deletes line in Polyline
		/// </summary>
		/// <param name="lines">Polyline element to delete its line</param>
		/// <param name="indexLine">Index of line that is to be deleted (line with starting index at <c>indexLine</c> is to be deleted)</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element(s) containing new geometry</param>
		/// <returns>Collection of new <see cref="Element"/> instances</returns>
		/// <exception cref="ArgumentNullException">Polyline element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexLine is out of range</exception>
		public static SimpleElementCollection DeleteLine (ElementLines lines, int indexLine, bool replaceOriginalElement)
		{
			// Parameters validations
			if (lines == null) throw new ArgumentNullException("lines");
			if (indexLine < 0 || indexLine >= lines.InternalLines.LineCount)
				throw new ArgumentOutOfRangeException ("indexLine", indexLine, "Specified line index does not represent valid value");
			// Same rule as the ElementClouds overload: a polyline of one line is rejected.
			if (lines.InternalLines.LineCount == 1)
				throw new NotSupportedException("Line deletion for the polyline that contains only one line is not supported");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (lines.DiagramHostInstanceId, "Delete line", "Delete line in polyline element");

			SimpleElementCollection elements = new SimpleElementCollection();

			if (indexLine == 0 || indexLine == lines.InternalLines.LineCount - 1)
			{
				if (lines.InternalLines.LineCount == 2)
				{
					Lines curveElements = lines.InternalLines;
					ElementLine remainingLine = new ElementLine (curveElements.GetLine ((indexLine == 0) ? 1 : 0));

					Element.CopyInternalData (lines, remainingLine);
					if ((remainingLine.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						remainingLine.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (remainingLine);
				}
				else
				{
					ElementLines linesToAdd = (ElementLines)lines.Clone();
					linesToAdd.InternalLines.RemoveLine (indexLine);
					elements.Add (linesToAdd);
				}
			}
			else
			{
				// Curve with indexLine-1 index
				if (indexLine == 1)
				{
					ElementLine pie = new ElementLine (lines.InternalLines.GetLine (0));

					Element.CopyInternalData (lines, pie);
					if ((pie.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						pie.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (pie);
				}
				else
				{
					ElementLines line1 = new ElementLines();
					Element.CopyInternalData (lines, line1);

					// Remove line specified
					Lines newLines = new Lines ();
					// Points 0 to indexLine make the left piece. The deleted line starts at the
					// last of these points.
					for (int i = 0; i <= indexLine; i++)
						newLines.Add (lines.InternalLines[i]);

					line1.InternalLines = newLines;
					elements.Add (line1);
				}

				// Curve with indexLine+1 index
				if (indexLine == lines.InternalLines.LineCount - 2)
				{
					ElementLine bezierCurve = new ElementLine (lines.InternalLines.GetLine (lines.InternalLines.LineCount - 1));

					Element.CopyInternalData (lines, bezierCurve);
					if ((bezierCurve.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						bezierCurve.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (bezierCurve);
				}
				else
				{
					ElementLines linesToAdd = new ElementLines();
					Element.CopyInternalData (lines, linesToAdd);

					// Remove curve specified
					Lines newLines = new Lines ();
					// The loop bound is Count, the point count, not LineCount, because the loop
					// copies points.
					for (int i = indexLine + 1; i < lines.InternalLines.Count; i++)
						newLines.Add (lines.InternalLines[i]);

					linesToAdd.InternalLines = newLines;
					elements.Add (linesToAdd);
				}
			}

			// Replace the original element in the page
			Page page = lines.Page;
			if (replaceOriginalElement && page != null)
				ElementFunctionality.ReplaceElement (lines, elements);

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (lines.DiagramHostInstanceId, false);

			return elements;
		}

		/// <summary>
		/// Deletes a point in the Bezier curves element
		/// </summary>
		/// <param name="curve">Bezier curves element containing a point that is to be deleted</param>
		/// <param name="indexPoint">Index of a point that is to be deleted</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New <see cref="Element"/> instance</returns>
		/// <exception cref="ArgumentNullException">Bezier curves element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexPoint is out of range</exception>
		public static Element DeletePoint (ElementBezierCurves curve, int indexPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			// A BezierCurves has CurveCount + 1 shared points. Point 0 is the start and point
			// CurveCount is the end.
			if (indexPoint < 0 || indexPoint >= curve.InternalCurve.SharedPoints.Count)
				throw new ArgumentOutOfRangeException ("indexPoint", indexPoint, "Specified point index does not represent valid value");
			if (curve.InternalCurve.CurveCount == 1)
				throw new NotSupportedException ("Point deletion for the BezierCurves that contains only one curve is not supported");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Delete point", "Delete point in BezierCurves element");

			Element element = null;
			BezierCurves newCurve = (BezierCurves)curve.InternalCurve.Clone();
			// Removing an end point drops the end curve. Removing an inner point collapses the two
			// curves that meet there into one.
			if (indexPoint == 0)
				newCurve.RemoveFromHead ();
			else if (indexPoint == newCurve.CurveCount)
				newCurve.RemoveFromTail ();
			else
				newCurve.CollapseCurves (indexPoint - 1, indexPoint);

			// If only one curve remains, the result becomes a plain ElementBezierCurve.
			if (newCurve.CurveCount == 1)
			{
				element = new ElementBezierCurve(newCurve.GetCurve(0));
				Element.CopyInternalData (curve, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				element = (ElementBezierCurves)curve.Clone();
				// CopyInternalData is applied again to the clone, and then the new geometry is
				// assigned.
				Element.CopyInternalData (curve, element);
				((ElementBezierCurves)element).InternalCurve = newCurve;
			}

			// Replace the original element in the page
			Page page = curve.Page;
			if (replaceOriginalElement && page != null)
				ElementFunctionality.ReplaceElement (curve, element);

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Deletes a point in the cardinal curve element
		/// </summary>
		/// <param name="curve">Cardinal curve element containing a point that is to be deleted</param>
		/// <param name="indexPoint">Index of a point that is to be deleted</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New <see cref="Element"/> instance</returns>
		/// <exception cref="ArgumentNullException">Cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexPoint is out of range</exception>
		public static Element DeletePoint (ElementCardinalCurve curve, int indexPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexPoint < 0 || indexPoint >= curve.InternalCurve.Count)
				throw new ArgumentOutOfRangeException ("indexPoint", indexPoint, "Specified point index does not represent valid value");
			// At least 3 points are required, so that removing one still leaves two points for a
			// line.
			if (curve.InternalCurve.Count < 3)
				throw new NotSupportedException ("Point deletion for the curve that contains only two points (start and end) is not supported");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Delete point", "Delete point in cardinal curve element");

			Element element;

			// With 3 points, the result is a line through the two points that are left, in their
			// original order.
			if (curve.InternalCurve.Count == 3)
			{
				element = new ElementLine(new Line(curve.InternalCurve[indexPoint == 0 ? 1 : 0], curve.InternalCurve[indexPoint == 2 ? 1 : 2]));
				Element.CopyInternalData (curve, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				CardinalCurve newCurve = (CardinalCurve)curve.InternalCurve.Clone();
				newCurve.RemoveAt (indexPoint);

				element = (ElementCardinalCurve)curve.Clone();
				// The clone keeps its own selected-state attributes around the data copy, as in
				// the other conversions.
				ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
				Element.CopyInternalData (curve, element);
				element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;
				((ElementCardinalCurve)element).InternalCurve = newCurve;
			}

			// Replace the original element in the page
			Page page = curve.Page;
			if (replaceOriginalElement && page != null)
				ElementFunctionality.ReplaceElement (curve, element);

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Deletes a point in the cardinal curve element
		/// </summary>
		/// <param name="curve">Cardinal curve element containing a point that is to be deleted</param>
		/// <param name="indexPoint">Index of a point that is to be deleted</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New <see cref="Element"/> instance</returns>
		/// <exception cref="ArgumentNullException">Cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexPoint is out of range</exception>
		public static Element DeletePoint (ElementClosedCardinalCurve curve, int indexPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexPoint < 0 || indexPoint >= curve.InternalCurve.Count)
				throw new ArgumentOutOfRangeException ("indexPoint", indexPoint, "Specified point index does not represent valid value");
			if (curve.InternalCurve.Count < 3)
				throw new NotSupportedException ("Point deletion for the curve that contains only two points (start and end) is not supported");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Delete point", "Delete point in closed cardinal curve element");

			Element element;

			// With 3 points, the deleted point is taken out of a copy of all three. The other two,
			// in their original order, form the line.
			if (curve.InternalCurve.Count == 3)
			{
				// Convert cardinal curve to line
				Point2D[] points = new Point2D[3];
				curve.InternalCurve.CopyTo (points, 0);

				ArrayList ar = new ArrayList(points);
				ar.RemoveAt (indexPoint);

				element = new ElementLine(new Line((Point2D)ar[0], (Point2D)ar[1]));

				Element.CopyInternalData (curve, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				ClosedCardinalCurve newCurve = (ClosedCardinalCurve)curve.InternalCurve.Clone();
				newCurve.RemoveAt (indexPoint);

				element = (ElementClosedCardinalCurve)curve.Clone();
				ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
				Element.CopyInternalData (curve, element);
				element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;
				((ElementClosedCardinalCurve)element).InternalCurve = newCurve;
			}

			// Replace the original element in the page
			Page page = curve.Page;
			if (replaceOriginalElement && page != null)
				ElementFunctionality.ReplaceElement (curve, element);

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Deletes a point in the line element
		/// </summary>
		/// <param name="lines">Line element containing a point that is to be deleted</param>
		/// <param name="indexPoint">Index of a point that is to be deleted</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New <see cref="Element"/> instance</returns>
		/// <exception cref="ArgumentNullException">Line element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexPoint is out of range</exception>
		public static Element DeletePoint (ElementLines lines, int indexPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (lines == null) throw new ArgumentNullException("lines");
			if (indexPoint < 0 || indexPoint >= lines.InternalLines.Count)
				throw new ArgumentOutOfRangeException ("indexPoint", indexPoint, "Specified point index does not represent valid value");
			// Deleting a point of a one-line polyline would leave a single point, so it is
			// rejected.
			if (lines.InternalLines.LineCount == 1)
				throw new NotSupportedException ("Point deletion for the polyline that contains only one line is not supported");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (lines.DiagramHostInstanceId, "Delete point", "Delete point in polyline element");

			Element element = null;
			Lines newLines = (Lines)lines.InternalLines.Clone();
			// Removing any point, including an end, lowers LineCount by one. For example, 4 points
			// (3 lines) become 3 points (2 lines).
			newLines.RemoveAt (indexPoint);

			// When a single line remains, the result is an ElementLine instead of a one-line
			// polyline.
			if (newLines.LineCount == 1)
			{
				element = new ElementLine(new Line(newLines.StartPoint, newLines.EndPoint));
				Element.CopyInternalData (lines, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				element = (ElementLines)lines.Clone();
				Element.CopyInternalData (lines, element);
				((ElementLines)element).InternalLines = newLines;
			}

			// Replace the original element in the page
			Page page = lines.Page;
			if (replaceOriginalElement && page != null)
				ElementFunctionality.ReplaceElement (lines, element);

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Deletes a point in the line element
		/// </summary>
		/// <param name="lines">Line element containing a point that is to be deleted</param>
		/// <param name="indexPoint">Index of a point that is to be deleted</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New <see cref="Element"/> instance</returns>
		/// <exception cref="ArgumentNullException">Line element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexPoint is out of range</exception>
		public static Element DeletePoint (ElementClouds lines, int indexPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (lines == null) throw new ArgumentNullException("lines");
			if (indexPoint < 0 || indexPoint >= lines.InternalLines.Count)
				throw new ArgumentOutOfRangeException ("indexPoint", indexPoint, "Specified point index does not represent valid value");
			if (lines.InternalLines.LineCount == 1)
				throw new NotSupportedException ("Point deletion for the polyline that contains only one line is not supported");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (lines.DiagramHostInstanceId, "Delete point", "Delete point in polyline element");

			Element element = null;
			Lines newLines = (Lines)lines.InternalLines.Clone();
			newLines.RemoveAt (indexPoint);

			if (newLines.LineCount == 1)
			{
				element = new ElementLine(new Line(newLines.StartPoint, newLines.EndPoint));
				Element.CopyInternalData (lines, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;
			}
			else
			{
				element = (ElementClouds)lines.Clone();
				Element.CopyInternalData (lines, element);
				((ElementClouds)element).InternalLines = newLines;
			}

			// Replace the original element in the page
			Page page = lines.Page;
			if (replaceOriginalElement && page != null)
				ElementFunctionality.ReplaceElement (lines, element);

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Deletes a point in the polygon element
		/// </summary>
		/// <param name="polygon">Polygon element containing a point that is to be deleted</param>
		/// <param name="indexPoint">Index of a point that is to be deleted</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New <see cref="ElementPolygon"/> instance</returns>
		/// <exception cref="ArgumentNullException">Polygon element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexPoint is out of range</exception>
		public static ElementPolygon DeletePoint (ElementPolygon polygon, int indexPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polygon == null) throw new ArgumentNullException("polygon");
			if (indexPoint < 0 || indexPoint >= polygon.InternalPolygon.Count)
				throw new ArgumentOutOfRangeException ("indexPoint", indexPoint, "Specified point index does not represent valid value");
			// At least 4 points are required, so that the polygon still has 3 points after the
			// deletion.
			if (polygon.InternalPolygon.Count < 4)
				throw new NotSupportedException ("Point deletion for the polygon that contains less than 4 sides is not supported");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polygon.DiagramHostInstanceId, "Delete point", "Delete point in polygon element");

			ElementPolygon element = (ElementPolygon)polygon.Clone();
			// The point is removed from the clone's geometry, which relies on Clone not sharing
			// InternalPolygon with the original.
			element.InternalPolygon.RemoveAt (indexPoint);

			if (replaceOriginalElement)
			{
				if (polygon.Page != null)
					ElementFunctionality.ReplaceElement (polygon, element);
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Deletes a point at the cardinal curve geometry element within a polyspline element
		/// </summary>
		/// <param name="polyspline">Polyspline element</param>
		/// <param name="polysplineElement">Polyspline element within polyspline element that contains a point that is to be deleted</param>
		/// <param name="indexPoint">Index of a point that is to be deleted</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New <see cref="ElementPolyspline"/> instance</returns>
		/// <exception cref="ArgumentNullException">Polyspline element is null</exception>
		/// <exception cref="ArgumentNullException">Cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexPoint is out of range</exception>
		public static Element DeletePoint (ElementPolyspline polyspline, CardinalCurve polysplineElement, int indexPoint, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (polysplineElement == null) throw new ArgumentNullException("polysplineElement");
			if (indexPoint < 0 || indexPoint >= polysplineElement.Count)
				throw new ArgumentOutOfRangeException ("indexPoint", indexPoint, "Specified point index does not represent valid value");
			if (polysplineElement.Count < 3)
				throw new NotSupportedException ("Point deletion for the curve that contains only two points (start and end) is not supported");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Delete point", "Delete point in polyspline's cardinal curve element");

			int indexElement = polyspline.InternalPolyspline.Elements.IndexOf (polysplineElement);

			// Prepare collection of geometry elements to be inserted
			IGeometryPrimitive[] geometry = DeletePoint ((ElementCardinalCurve)polysplineElement.ToElement(), indexPoint, false).GetGeometry (false);
			IGeometry1DPrimitive[] geomElements = new IGeometry1DPrimitive[geometry.Length];
			geometry.CopyTo (geomElements, 0);

			// Replace geometry
			Polyspline polysplineNew = (Polyspline)polyspline.InternalPolyspline.Clone ();
			polysplineNew.Replace (indexElement, geomElements);

			// Create element
			ElementPolyspline element = (ElementPolyspline)polyspline.Clone ();
			element.InternalPolyspline = polysplineNew;

			if (replaceOriginalElement)
			{
				if (polyspline.Page != null)
				{
					ElementFunctionality.ReplaceElement (polyspline, element);
					element.SelectedSegmentIndex = indexElement;
				}
			}

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Deletes a section of a cardinal curve element
		/// </summary>
		/// <param name="curve">Cardinal curve element containing a section that is to be deleted</param>
		/// <param name="indexSection">Index of a section to delete. Section is defined by point index <c>indexSection</c> pointing to the point
		///							   from which the section starts, and it spans up to the point with next point index in cardinal curve element</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>Collection of new <see cref="Element"/> instances</returns>
		/// <exception cref="ArgumentNullException">Cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexSection is out of range</exception>
		public static SimpleElementCollection DeleteSection (ElementCardinalCurve curve, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexSection < 0 || indexSection >= curve.InternalCurve.Count - 1)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Delete section", "Delete section of cardinal curve");

			SimpleElementCollection elements = new SimpleElementCollection();

			// Removing an end section leaves one piece, while removing an inner section leaves
			// two.
			if (indexSection == 0 || indexSection == curve.InternalCurve.Count - 2)
			{
				// With 3 points, only one section survives and it becomes a straight line between
				// its two points.
				if (curve.InternalCurve.Count == 3)
				{	// The remaining section becomes a line
					ElementLine line;
					if (indexSection == 0)
						line = new ElementLine (curve.InternalCurve[1], curve.InternalCurve[2]);
					else
						line = new ElementLine (curve.InternalCurve[0], curve.InternalCurve[1]);

					Element.CopyInternalData (curve, line);
					if ((line.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						line.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (line);
				}
				else
				{
					ElementCardinalCurve elementsToAdd = (ElementCardinalCurve)curve.Clone();
					// Dropping the first or last point removes the first or last section.
					if (indexSection == 0)
						elementsToAdd.InternalCurve.RemoveAt (0);
					else
						elementsToAdd.InternalCurve.RemoveAt (curve.InternalCurve.Count - 1);

					elements.Add (elementsToAdd);
				}
			}
			else
			{
				// Deleting section 1 leaves only section 0 on the left, so points 0 and 1 become a
				// line.
				if (indexSection == 1)
				{	// The remaining first section becomes a line
					ElementLine line = new ElementLine(curve.InternalCurve[0], curve.InternalCurve[1]);

					Element.CopyInternalData (curve, line);
					if ((line.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						line.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (line);
				}
				else
				{
					ElementCardinalCurve curveElement = new ElementCardinalCurve();
					Element.CopyInternalData (curve, curveElement);
					if ((curveElement.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						curveElement.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					// Remove section specified
					CardinalCurve newCurve = new CardinalCurve ();
					// The left curve keeps points 0 to indexSection, and the deleted section
					// starts at the last of them.
					for (int i = 0; i <= indexSection; i++)
						newCurve.Add (curve.InternalCurve[i]);

					curveElement.InternalCurve = newCurve;
					elements.Add (curveElement);
				}

				// With Count - 3 as the index, only the last section remains on the right. For
				// example, with 6 points, deleting section 3 leaves points 4 and 5.
				if (indexSection == curve.InternalCurve.Count - 3)
				{
					ElementLine line = new ElementLine(curve.InternalCurve[curve.InternalCurve.Count - 2], curve.InternalCurve[curve.InternalCurve.Count - 1]);

					Element.CopyInternalData (curve, line);
					if ((line.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						line.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (line);
				}
				else
				{
					ElementCardinalCurve curveElement = new ElementCardinalCurve();
					Element.CopyInternalData (curve, curveElement);
					if ((curveElement.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						curveElement.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					// Remove section specified
					CardinalCurve newCurve = new CardinalCurve ();
					// The right curve starts at the point after indexSection, so the deleted
					// section (indexSection to indexSection + 1) is left out.
					for (int i = indexSection + 1; i < curve.InternalCurve.Count; i++)
						newCurve.Add (curve.InternalCurve[i]);

					curveElement.InternalCurve = newCurve;
					elements.Add (curveElement);
				}
			}

			// Replace the original element in the page
			Page page = curve.Page;
			if (replaceOriginalElement && page != null)
				ElementFunctionality.ReplaceElement (curve, elements);

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (curve.DiagramHostInstanceId, false);

			return elements;
		}

		/// <summary>
		/// Deletes a section of a closed cardinal curve element
		/// </summary>
		/// <param name="curve">Closed cardinal curve element containing a section that is to be deleted</param>
		/// <param name="indexSection">Index of a section to delete. Section is defined by point index <c>indexSection</c> pointing to the point
		///							   from which the section starts, and it spans up to the point with next point index in cardinal curve element</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element containing new geometry</param>
		/// <returns>New <see cref="ElementCardinalCurve"/> instance</returns>
		/// <exception cref="ArgumentNullException">Closed cardinal curve element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexSection is out of range</exception>
		public static ElementCardinalCurve DeleteSection (ElementClosedCardinalCurve curve, int indexSection, bool replaceOriginalElement)
		{
			// Parameters validations
			if (curve == null) throw new ArgumentNullException("curve");
			if (indexSection < 0 || indexSection >= curve.InternalCurve.Count)
				throw new ArgumentOutOfRangeException ("indexSection", indexSection, "Specified section index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (curve.DiagramHostInstanceId, "Delete section", "Delete section of closed cardinal curve");

			// The tension of the closed curve carries over to the new open curve.
			CardinalCurve curveElement = new CardinalCurve(curve.InternalCurve.Tension);
			// Points are rotated so that the open curve starts just after the removed section and
			// ends at its start. For example, with 5 points and section 1, the order is 2, 3, 4,
			// 0, 1.
			for (int i = indexSection + 1; i < curve.InternalCurve.Count; i++)
				curveElement.Add (curve.InternalCurve[i]);

			for (int i = 0; i <= indexSection; i++)
				curveElement.Add (curve.InternalCurve[i]);

			ElementCardinalCurve element = new ElementCardinalCurve(curveElement);
			ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData (curve, element);
			element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			// Replace the original element in the page
			if (replaceOriginalElement && curve.Page != null)
				ElementFunctionality.ReplaceElement (curve, element);

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Deletes an element in a polyline element
		/// </summary>
		/// <param name="polyspline">Polyspline element containing an element that is to be deleted</param>
		/// <param name="indexElement">Index of an element to delete</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element(s) containing new geometry</param>
		/// <returns>Collection of new <see cref="Element"/> instances</returns>
		/// <exception cref="ArgumentNullException">Polyspline element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexElement is out of range</exception>
		public static SimpleElementCollection DeleteSection (ElementPolyspline polyspline, int indexElement, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polyspline == null) throw new ArgumentNullException("polyspline");
			if (indexElement < 0 || indexElement >= polyspline.InternalPolyspline.Elements.Count)
				throw new ArgumentOutOfRangeException ("indexElement", indexElement, "Specified polyspline element index does not represent valid value");
			// A polyspline with one segment cannot lose it, so this is rejected.
			if (polyspline.InternalPolyspline.Elements.Count == 1)
				throw new NotSupportedException ("Section deletion for the polyspline that contains only one element is not supported");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polyspline.DiagramHostInstanceId, "Delete section", "Delete section in polyspline");

			SimpleElementCollection elements = new SimpleElementCollection();

			// With two segments, the remaining one becomes its own element of the matching
			// primitive kind.
			if (polyspline.InternalPolyspline.Elements.Count == 2)
			{
				// Create an element from the remaining segment
				Element element = polyspline.InternalPolyspline.Elements[(indexElement == 0) ? 1 : 0].ToElement ();

				Element.CopyInternalData (polyspline, element);
				if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
					element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

				elements.Add (element);
			}
			else if (polyspline.InternalPolyspline.Closed)
			{	// Closed figure: the segments following the deleted one come first, then the segments preceding it
				ElementPolyspline polysplineTemp = (ElementPolyspline)polyspline.Clone();

				Polyspline pline = new Polyspline();
				// For a closed polyspline, the segments after the removed one come first, then
				// those before it. The result is one open chain.
				for (int i = indexElement + 1; i < polyspline.InternalPolyspline.Elements.Count; i++)
					pline.AddToTail (polyspline.InternalPolyspline.Elements[i]);

				for (int i = 0; i < indexElement; i++)
					pline.AddToTail (polyspline.InternalPolyspline.Elements[i]);

				polysplineTemp.InternalPolyspline = pline;
				elements.Add (polysplineTemp);
			}
			else if ((indexElement == 0) || (indexElement == polyspline.InternalPolyspline.Elements.Count - 1))
			{	// If elements count is 3 or more, and E1...En-1 are segments with points P1...Pn; if element with index 0 is to be deleted, new geometry is E2, E3...En-1 -> new element is created
				// If element with index n-1 is to be deleted, new geometry is E1, E2...En-2 -> new element is created
				ElementPolyspline polysplineTemp = (ElementPolyspline)polyspline.Clone();

				Polyspline pline = new Polyspline();
				// An end segment of an open polyspline is dropped, leaving a single contiguous
				// chain.
				for (int i = 0; i < polyspline.InternalPolyspline.Elements.Count; i++)
				{
					if (i != indexElement)
						pline.AddToTail (polyspline.InternalPolyspline.Elements[i]);
				}
				polysplineTemp.InternalPolyspline = pline;
				elements.Add (polysplineTemp);
			}
			else
			{
				if (indexElement == 1)
				{	// If the indexElement is equal to 1, a new element with the geometry of the first segment is created
					Element element = polyspline.InternalPolyspline.Elements[indexElement - 1].ToElement ();

					Element.CopyInternalData (polyspline, element);
					if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (element);
				}
				else
				{	// If the indexElement is greater than 1, the segments preceding it form a new polyspline
					ElementPolyspline polysplineTemp = (ElementPolyspline)polyspline.Clone();

					Polyspline pline = new Polyspline();
					for (int i = 0; i < indexElement; i++)
						pline.AddToTail (polyspline.InternalPolyspline.Elements[i]);

					polysplineTemp.InternalPolyspline = pline;
					elements.Add (polysplineTemp);
				}

				// Segments following the deleted one
				if (indexElement == polyspline.InternalPolyspline.Elements.Count - 2)
				{	// Create an element from the remaining last segment
					Element element = polyspline.InternalPolyspline.Elements[indexElement + 1].ToElement ();

					Element.CopyInternalData (polyspline, element);
					if ((element.Behavior.ShowInSelectedState & ShowElementAttributes.ForResizing) != 0)
						element.Behavior.ShowInSelectedState ^= ShowElementAttributes.ForResizing;

					elements.Add (element);
				}
				else
				{
					ElementPolyspline polysplineTemp = (ElementPolyspline)polyspline.Clone();

					Polyspline pline = new Polyspline();
					for (int i = indexElement + 1; i < polyspline.InternalPolyspline.Elements.Count; i++)
						pline.AddToTail (polyspline.InternalPolyspline.Elements[i]);

					polysplineTemp.InternalPolyspline = pline;
					elements.Add (polysplineTemp);
				}
			}

			// Replace the original element in the page
			Page page = polyspline.Page;
			if (replaceOriginalElement && page != null)
				ElementFunctionality.ReplaceElement (polyspline, elements);

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (polyspline.DiagramHostInstanceId, false);

			return elements;
		}

		/// <summary>
		/// Deletes a side of polygon
		/// </summary>
		/// <param name="polygon">Polygon element containing a side that is to be deleted</param>
		/// <param name="indexSide">Index of a side to delete</param>
		/// <param name="replaceOriginalElement">Indicates whether the original element is to be replaced by the new element(s) containing new geometry</param>
		/// <returns>New <see cref="ElementLines"/> instance</returns>
		/// <exception cref="ArgumentNullException">Polygon element is null</exception>
		/// <exception cref="ArgumentOutOfRangeException">indexSide is out of range</exception>
		public static ElementLines DeleteSide (ElementPolygon polygon, int indexSide, bool replaceOriginalElement)
		{
			// Parameters validations
			if (polygon == null) throw new ArgumentNullException("polygon");
			if (indexSide < 0 || indexSide >= polygon.InternalPolygon.Count)
				throw new ArgumentOutOfRangeException ("indexSide", indexSide, "Specified side index does not represent valid value");

			if (replaceOriginalElement)
				ActionUtility.RaiseStartAtomicActionEvent (polygon.DiagramHostInstanceId, "Delete side", "Delete side in polygon element");

			Lines lineElements = new Lines();
			// Starting at indexSide + 1 and wrapping with modulo gives an open polyline whose
			// start and end are the removed side's ends. For example, with 4 points and side 1
			// (points 1 to 2), the order is 2, 3, 0, 1.
			for (int i = 0; i < polygon.InternalPolygon.Count; i++)
				lineElements.Add (polygon.InternalPolygon[(i + indexSide + 1) % polygon.InternalPolygon.Count]);

			ElementLines element = new ElementLines (lineElements);
			ShowElementAttributes originalBehaviorShowInSelectedState = element.Behavior.ShowInSelectedState;
			Element.CopyInternalData (polygon, element);
			element.Behavior.ShowInSelectedState = originalBehaviorShowInSelectedState;

			// Replace the original element in the page
			Page page = polygon.Page;
			if (replaceOriginalElement && page != null)
				ElementFunctionality.ReplaceElement (polygon, element);

			if (replaceOriginalElement)
				ActionUtility.RaiseEndAtomicActionEvent (element.DiagramHostInstanceId, false);

			return element;
		}

		/// <summary>
		/// Merges two or more elements
		/// </summary>
		/// <param name="elements">Collection of elements to merge (at least two elements)</param>
		/// <param name="replaceOriginalElements">Indicates whether the original elements are to be replaced by the new element containing new geometry</param>
		/// <returns>New <see cref="Element"/> instance</returns>
		/// <remarks>
		/// Order in which elements are merged depends on order of intermediate merges as specified in the input collection
		/// </remarks>
		/// <exception cref="ArgumentNullException">Collection of elements is null</exception>
		/// <exception cref="ArgumentException">Collection of elements contains less than two elements</exception>
		/// <exception cref="ArgumentException">Elements are not on the same page</exception>
		public static Element Merge (SimpleElementCollection elements, bool replaceOriginalElements)
		{
			if (elements == null) throw new ArgumentNullException("elements");
			if (elements.Count < 2)
				throw new ArgumentException ("Collection must have at least two elements to proceed with merging operation", "elements");

			Page page = elements[0].Page;

			// Page checks are needed only for replacement. A detached collection can still be
			// merged and returned.
			if (replaceOriginalElements)
			{
				if (page == null)
					throw new ArgumentException ("Collection of elements must be on a page", "elements");

				// All the elements must be on the same page
				foreach (Element element in elements)
				{
					if (element.Page != page)
						throw new ArgumentException ("Collection of elements must be on the same page", "elements");
				}
			}

			// page is non-null here, because the replacement branch above throws otherwise.
			if (replaceOriginalElements)
				ActionUtility.RaiseStartAtomicActionEvent (page.DiagramHostInstanceId, "Merge elements", "Merge a collection of elements into one element");

			// Consecutively merge all elements in the collection
			Element element1 = elements[0];
			// The merged element is placed into the first element's container.
			IElementContainer container1 = elements[0].Container;
			// Elements are folded left: ((e0 + e1) + e2) and so on, so the input order decides the
			// shape of the result.
			for (int i = 1; i < elements.Count; i++)
				element1 = Merge (element1, elements[i], false);

			if (replaceOriginalElements)
			{
				if (page != null)
				{
					// All the source elements are swapped for the single result in one
					// replacement.
					ElementFunctionality.ReplaceElements (elements, element1, container1);
				}
			}

			if (replaceOriginalElements)
				ActionUtility.RaiseEndAtomicActionEvent (page.DiagramHostInstanceId, false);

			return element1;
		}

		/// <summary>
		/// Merges two elements
		/// </summary>
		/// <param name="element1">One of elements to merge</param>
		/// <param name="element2">One of elements to merge</param>
		/// <param name="replaceOriginalElements">Indicates whether the original elements are to be replaced by the new element containing new geometry</param>
		/// <returns>New <see cref="Element"/> instance</returns>
		/// <exception cref="ArgumentNullException">element1 is null</exception>
		/// <exception cref="ArgumentNullException">element2 is null</exception>
		/// <exception cref="Exception">Elements are not on the same page</exception>
		/// <exception cref="Exception">Elements cannot be merged using neither element1.Merge(element2) nor element2.Merge(element1)</exception>
		public static Element Merge (Element element1, Element element2, bool replaceOriginalElements)
		{
			if (element1 == null) throw new ArgumentNullException("element1");
			if (element2 == null) throw new ArgumentNullException("element2");

			Page page = element1.Page;
			
			if (replaceOriginalElements)
			{
				if (page == null)
					throw new Exception ("Elements must be on a page");
				if (element2.Page != page)
					throw new Exception ("Elements must be on the same page");
			}

			if (replaceOriginalElements)
				ActionUtility.RaiseStartAtomicActionEvent (page.DiagramHostInstanceId, "Merge elements", "Merge two elements into one element");

			Element element = null;
			IElementContainer container = null;
			// element1 is tried first as the receiver, then element2. The receiver's container
			// holds the result.
			if (element1.CanMerge (element2))
			{
				element = element1.Merge (element2);
				container = element1.Container;
			}
			else if (element2.CanMerge (element1))
			{
				element = element2.Merge (element1);
				container = element2.Container;
			}
			else
			{
				// Neither element accepts the other, so the merge is refused.
				throw new Exception ("Cannot merge specified elements");
			}

			if (replaceOriginalElements)
			{
				if (page != null)
				{
					ElementFunctionality.ReplaceElements (element1, element2, element, container);
				}
			}

			if (replaceOriginalElements)
				ActionUtility.RaiseEndAtomicActionEvent (page.DiagramHostInstanceId, false);

			return element;
		}
	}
}
