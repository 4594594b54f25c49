/*
 * Exercises drawing elements end to end through shared helpers. Make builds a named kind of
 * element at fixed millimetre coordinates, NewPage puts elements on a page of a new document that
 * has a DiagramHost, and Set wraps elements in the collection the editing functions take. The
 * tests then drive context menu conversions, break, merge, align, z-order, grouping, combining,
 * flipping, rotating, resizing, connecting and simulated drags, and compare positions in
 * millimetres with Near. Tests that listen to the static ActionUtility events remove their
 * handlers in finally blocks, so a failing assertion cannot leave a handler attached for later
 * tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Host;
using IxdaLio.DrariRix.Measurement;
using Xunit;

namespace IxdaLio.DrariRix.Tests
{
	/// <summary>Drawing elements, their interactive points and the editing functions of src/Actions.</summary>
	public class ElementActionTests
	{
		/// <summary>
		/// Every helper below builds geometry in this unit, so the expected numbers in the tests
		/// read directly as millimetres.
		/// </summary>
		const MeasurementUnitType Mm = MeasurementUnitType.Millimeter;

		static Point2D P(double x, double y) { return new Point2D(x, y, Mm); }
		static Rectangle2D R(double x, double y, double w, double h) { return new Rectangle2D(x, y, w, h, Mm); }
		static Size2D S(double w, double h) { return new Size2D(w, h, Mm); }

		/// <summary>
		/// Compares the millimetre value rounded to two decimals, so 25.004 passes against 25 while
		/// 25.01 fails.
		/// </summary>
		static void Near(double expected, MeasurementUnit actual) { Assert.Equal(expected, actual.Millimeter, 2); }
		/// <summary>
		/// Checks X and Y separately after reading both from the expected point in millimetres, so
		/// an expected point in another unit still compares correctly.
		/// </summary>
		static void Near(Point2D expected, Point2D actual) { Near(expected.X.Millimeter, actual.X); Near(expected.Y.Millimeter, actual.Y); }

		/// <summary>
		/// The document gets its Application before the page is added, because
		/// EditingActionsAreRecordedAndUndone reads the host's InstanceId through page.Document.
		/// Elements are added in argument order, and the z-order and conversion tests rely on the
		/// first argument being at index 0.
		/// </summary>
		static Page NewPage(params Element[] elements)
		{
			var document = new Document();
			document.Application = new DiagramHost();
			var page = new Page();
			document.Pages.Add(page);
			foreach (Element element in elements)
				page.Elements.Add(element);
			return page;
		}

		static SimpleElementCollection Set(params Element[] elements)
		{
			var set = new SimpleElementCollection();
			foreach (Element element in elements)
				set.Add(element);
			return set;
		}

		/// <summary>
		/// Most kinds span roughly (10, 10) to (50, 30), so the save and conversion checks compare
		/// similar extents. An unknown name throws ArgumentException with the name as its message.
		/// </summary>
		static Element Make(string kind)
		{
			switch (kind)
			{
				case "Rectangle": return new ElementRectangle(R(10, 10, 40, 20));
				case "RoundedRectangle":
					var rounded = new ElementRectangle(R(10, 10, 40, 20));
					// A 5 mm rounding turns the plain rectangle into the rounded case that the
					// conversion theory expects to become a polyspline.
					rounded.Style.OutlineProperties.Rounding = new MeasurementUnitExtended(new MeasurementUnit(5, Mm));
					return rounded;
				case "Ellipse": return new ElementEllipse(R(10, 10, 40, 20));
				case "Line": return new ElementLine(P(10, 10), P(50, 30));
				case "Curve": return new ElementCurve(P(10, 10), P(50, 30), P(30, 0));
				case "BezierCurve": return new ElementBezierCurve(P(10, 10), P(50, 30), P(20, 0), P(40, 40));
				case "BezierCurves": return new ElementBezierCurves(new BezierCurve(P(10, 10), P(50, 30), P(20, 0), P(40, 40)));
				case "CircularArc": return new ElementCircularArc(P(10, 10), P(50, 10), P(30, 20));
				case "Arc": return new ElementArc(R(10, 10, 40, 20), 0, 90);
				case "Pie": return new ElementPie(R(10, 10, 40, 20), 0, 90);
				case "ConnectorLine": return new ConnectorLine(P(10, 10), P(50, 30));
				case "CardinalCurve": { var c = new CardinalCurve(); c.Add(P(10, 10)); c.Add(P(30, 0)); c.Add(P(50, 30)); return new ElementCardinalCurve(c); }
				case "ClosedCardinalCurve": { var c = new ClosedCardinalCurve(); c.Add(P(10, 10)); c.Add(P(30, 0)); c.Add(P(50, 30)); return new ElementClosedCardinalCurve(c); }
				case "Lines": { var c = new Lines(); c.Add(P(10, 10)); c.Add(P(30, 0)); c.Add(P(50, 30)); return new ElementLines(c); }
				case "Clouds": { var c = new Lines(); c.Add(P(10, 10)); c.Add(P(30, 0)); c.Add(P(50, 30)); return new ElementClouds(c); }
				case "Freeline": { var c = new Lines(); c.Add(P(10, 10)); c.Add(P(30, 0)); c.Add(P(50, 30)); return new ElementFreeline(c); }
				case "Polygon": { var c = new Polygon(); c.Add(P(10, 10)); c.Add(P(30, 0)); c.Add(P(50, 30)); return new ElementPolygon(c); }
				case "Polyspline": { var c = new Polyspline(); c.AddToTail(new Line(P(10, 10), P(30, 0))); c.AddToTail(new Line(P(30, 0), P(50, 30))); return new ElementPolyspline(c); }
				case "ArtisticText": return new ElementArtisticText("Text", R(10, 10, 40, 20));
				case "ParagraphText": return new ElementParagraphText("Text", R(10, 10, 40, 20));
				case "Picture":
					// The bitmap is cleared to black so that a rendered picture adds dark pixels
					// to the check in EveryKindIsDrawnSavedAndLoaded.
					var image = new Bitmap(8, 8);
					using (Graphics g = Graphics.FromImage(image)) g.Clear(Color.Black);
					return new ElementPicture(image, R(10, 10, 40, 20));
			}
			throw new ArgumentException(kind);
		}

		/// <summary>
		/// Yields each of the 20 names as a one-argument row for MemberData. RoundedRectangle is
		/// not in this list, so only the conversion theory builds it.
		/// </summary>
		public static IEnumerable<object[]> Kinds()
		{
			foreach (string kind in new[] { "Rectangle", "Ellipse", "Line", "Curve", "BezierCurve", "BezierCurves", "CircularArc", "Arc", "Pie", "ConnectorLine",
				"CardinalCurve", "ClosedCardinalCurve", "Lines", "Clouds", "Freeline", "Polygon", "Polyspline", "ArtisticText", "ParagraphText", "Picture" })
				yield return new object[] { kind };
		}

		/// <summary>
		/// Reads every pixel of the rendered page with GetPixel and counts those with brightness
		/// below 0.5. Callers only need the count to be above zero.
		/// </summary>
		static int DarkPixels(Page page)
		{
			int dark = 0;
			using (Bitmap bitmap = PageImageRenderer.Render(page, 96, 100))
				for (int x = 0; x < bitmap.Width; x++)
					for (int y = 0; y < bitmap.Height; y++)
						if (bitmap.GetPixel(x, y).GetBrightness() < 0.5) dark++;
			return dark;
		}

		[Theory]
		[MemberData(nameof(Kinds))]
		public void EveryKindIsDrawnSavedAndLoaded(string kind)
		{
			Element element = Make(kind);
			Page page = NewPage(element);
			// Bounds are captured before saving so that the loaded copy can be compared with the
			// element as it was drawn.
			Rectangle2D bounds = element.Bounds;

			using (var generator = new ElementGeometryGenerator())
				Assert.NotEmpty(generator.GetGeometry(element, true));
			Assert.True(DarkPixels(page) > 0);

			var stream = new MemoryStream();
			page.Document.SaveDocument(stream);
			// The stream is rewound after saving, because loading reads from the current position,
			// which would otherwise be the end.
			stream.Position = 0;
			Element loaded = Document.LoadDocument(stream).Pages[0].Elements[0];
			// IsType requires the exact runtime type, so loading as a base or sibling class fails
			// here.
			Assert.IsType(element.GetType(), loaded);
			Near(bounds.Location, loaded.Bounds.Location);
			Near(bounds.Width.Millimeter, loaded.Bounds.Width);
			Near(bounds.Height.Millimeter, loaded.Bounds.Height);
		}

		/// <summary>
		/// Passes the element as the only selected item and its StartPoint as the click location,
		/// so the menu holds the single-element items.
		/// </summary>
		static ContextMenu Menu(Element element)
		{
			var menu = new ContextMenu();
			element.CompleteContextMenu(new ArrayList { element }, ContextMenuContext.Element, element.StartPoint, menu);
			return menu;
		}

		[Theory]
		[InlineData("Line", "To Bezier curve", typeof(ElementBezierCurve), true)]
		[InlineData("Line", "To connector", typeof(ConnectorLine), true)]
		[InlineData("Curve", "To arc", typeof(ElementArc), true)]
		[InlineData("BezierCurve", "To line", typeof(ElementLine), true)]
		[InlineData("Arc", "To pie", typeof(ElementPie), false)]
		[InlineData("Pie", "To polyspline", typeof(ElementPolyspline), false)]
		[InlineData("Rectangle", "To polygon", typeof(ElementPolygon), false)]
		[InlineData("RoundedRectangle", "To polyspline", typeof(ElementPolyspline), false)]
		[InlineData("Lines", "To closed figure", typeof(ElementPolygon), false)]
		[InlineData("Polygon", "To open figure", typeof(ElementLines), false)]
		[InlineData("Freeline", "To polyline", typeof(ElementLines), true)]
		[InlineData("ClosedCardinalCurve", "To open figure", typeof(ElementCardinalCurve), false)]
		[InlineData("ConnectorLine", "To cardinal curve connector", typeof(ConnectorCardinalCurve), true)]
		[InlineData("ArtisticText", "To paragraph text", typeof(ElementParagraphText), false)]
		public void ContextMenuConversionReplacesTheElement(string kind, string item, Type expected, bool sameEnds)
		{
			// The ellipse goes in first at index 0. It must still be there afterwards, and the
			// converted element must appear at index 1, so the replacement takes the original's
			// slot instead of being appended.
			var front = new ElementEllipse(R(100, 100, 10, 10));
			Element element = Make(kind);
			element.Name = "Converted";
			Page page = NewPage(front, element);
			// The ends are captured before the click. They are compared only for rows marked
			// sameEnds, so arcs, pies, closed figures and text are checked for type, name and
			// position in the list only.
			Point2D start = element.StartPoint, end = element.EndPoint;

			// Single throws when the menu has no item with this text or has more than one, so a
			// missing conversion fails here.
			Menu(element).MenuItems.Cast<MenuItem>().Single(menuItem => menuItem.Text == item).PerformClick();

			Assert.Equal(2, page.Elements.Count);
			Assert.Same(front, page.Elements[0]);
			Element converted = page.Elements[1];
			Assert.IsType(expected, converted);
			Assert.Equal("Converted", converted.Name);
			// A null Container shows that the original element was taken off the page, not just
			// hidden behind the new one.
			Assert.Null(element.Container);
			if (sameEnds)
			{
				Near(start, converted.StartPoint);
				Near(end, converted.EndPoint);
			}
		}

		[Fact]
		public void MenuConversionOfASelectionConvertsEachElementInOneAction()
		{
			var first = new ElementLine(P(10, 10), P(50, 30));
			var second = new ElementLine(P(10, 40), P(50, 60));
			Page page = NewPage(first, second);
			int started = 0;
			// Counts only the atomic actions with this name. The test expects exactly one for a
			// selection of two lines, so both conversions share one action.
			StartAtomicActionEventHandler count = (s, e) => { if (e.Name == "Convert to Bezier curves") started++; };
			var menu = new ContextMenu();
			second.CompleteContextMenu(new ArrayList { first, second }, ContextMenuContext.Element, P(30, 50), menu);
			// With two elements selected, the single-point item must not be offered.
			Assert.DoesNotContain(menu.MenuItems.Cast<MenuItem>(), item => item.Text == "Add point");
			ActionUtility.StartAtomicAction += count;
			try { menu.MenuItems.Cast<MenuItem>().Single(item => item.Text == "To Bezier curve").PerformClick(); }
			finally { ActionUtility.StartAtomicAction -= count; }
			Assert.Equal(1, started);
			Assert.All(page.Elements.Cast<Element>(), element => Assert.IsType<ElementBezierCurve>(element));
			// The element at index 1 still starts at (10, 40), so the second line was converted in
			// place and the order was kept.
			Near(P(10, 40), page.Elements[1].StartPoint);
		}

		[Fact]
		public void CloudsAddOneControlPointAndOneMenuItemPerPointLikeLines()
		{
			Element clouds = Make("Clouds"), lines = Make("Lines");
			NewPage(clouds, lines);
			foreach (Element element in new[] { clouds, lines })
			{
				element.Selected = true;
				((IList)((PolyPrimitiveElement)element).Points).Add(P(70, 10));
				Assert.Equal(2, element.ControlPoints.Count);
				var menu = new ContextMenu();
				element.CompleteContextMenu(new ArrayList { element }, ContextMenuContext.Element, P(30, 0), menu);
				// Clicking at (30, 0), which is one of the vertices, must give exactly one delete
				// item.
				Assert.Single(menu.MenuItems.Cast<MenuItem>(), item => item.Text == "Delete point");
			}
		}

		[Fact]
		public void BreakAndMergeRebuildThePolyline()
		{
			var line = new ElementLine(P(10, 10), P(50, 30));
			Page page = NewPage(line);
			// (30, 20) is the midpoint of (10, 10) and (50, 30). The resulting polyline has three
			// points with that midpoint in the middle, and it takes the line's place at index 0.
			ElementLines broken = PrimitiveElementFunctionality.BreakLine(line, P(30, 20), true);
			Assert.Same(broken, page.Elements[0]);
			Assert.Equal(3, broken.Points.Count);
			Near(P(30, 20), broken.Points[1]);

			var first = new ElementLine(P(10, 10), P(30, 20));
			var second = new ElementLine(P(30, 20), P(50, 10));
			page = NewPage(first, second);
			// The two lines share (30, 20). Merging them must leave one polyline on the page
			// running from the free end of the first line, (10, 10), to the free end of the
			// second, (50, 10).
			Element merged = PrimitiveElementFunctionality.Merge(first, second, true);
			Assert.IsType<ElementLines>(merged);
			Assert.Same(merged, Assert.Single(page.Elements));
			Near(P(10, 10), merged.StartPoint);
			Near(P(50, 10), merged.EndPoint);
		}

		[Fact]
		public void MergingTwoCardinalCurvesIntoALoopKeepsEachJointOnce()
		{
			// The second curve starts where the first ends and ends where the first starts. Six
			// points minus the two shared joints leaves the four the loop must hold.
			var there = new CardinalCurve(); there.Add(P(10, 10)); there.Add(P(30, 0)); there.Add(P(50, 30));
			var back = new CardinalCurve(); back.Add(P(50, 30)); back.Add(P(30, 50)); back.Add(P(10, 10));
			var first = new ElementCardinalCurve(there);
			var second = new ElementCardinalCurve(back);
			NewPage(first, second);
			var loop = Assert.IsType<ElementClosedCardinalCurve>(PrimitiveElementFunctionality.Merge(first, second, true));
			Assert.Equal(4, loop.Points.Count);
		}

		[Theory]
		[InlineData(0, 30, 0, 50, 30)]
		[InlineData(2, 10, 10, 30, 0)]
		public void DeletingAPointOfAThreePointCardinalCurveKeepsTheOtherTwo(int index, double x1, double y1, double x2, double y2)
		{
			var curve = (ElementCardinalCurve)Make("CardinalCurve");
			NewPage(curve);
			Element line = PrimitiveElementFunctionality.DeletePoint(curve, index, true);
			Assert.IsType<ElementLine>(line);
			Near(P(x1, y1), line.StartPoint);
			Near(P(x2, y2), line.EndPoint);
		}

		/// <summary>
		/// The active box spans x 10 to 50 and y 10 to 30, and the other box is 20 by 20. Left puts
		/// the other's left edge at 10. Center puts its middle at 30, so its left edge is at 20.
		/// Bottom puts its bottom at 30, so its top is at 10. The axis that is not aligned keeps
		/// its old value.
		/// </summary>
		[Theory]
		[InlineData(ElementAlignment.Left, 10, 50)]
		[InlineData(ElementAlignment.Center, 20, 50)]
		[InlineData(ElementAlignment.Bottom, 70, 10)]
		public void AlignMovesTheOthersToTheActiveElement(ElementAlignment alignment, double left, double top)
		{
			var active = new ElementRectangle(R(10, 10, 40, 20));
			var other = new ElementRectangle(R(70, 50, 20, 20));
			NewPage(active, other);
			ElementFunctionality.AlignElements(active, Set(active, other), alignment);
			Near(P(10, 10), active.Bounds.Location);
			Near(P(left, top), other.Bounds.Location);
		}

		[Fact]
		public void ZOrderGroupAndCombineReorganiseThePage()
		{
			var a = new ElementRectangle(R(10, 10, 40, 20));
			var b = new ElementEllipse(R(60, 10, 20, 20));
			var c = new ElementRectangle(R(10, 50, 20, 20));
			Page page = NewPage(a, b, c);

			// The page order starts as a, b, c. Sending a to the back moves it to the last index,
			// giving b, c, a. Bringing c to the front then makes it index 0, so a lower index here
			// means nearer the front.
			ElementFunctionality.SendElementsToBack(Set(a));
			Assert.Equal(2, page.Elements.IndexOf(a));
			ElementFunctionality.BringElementsToFront(Set(c));
			Assert.Equal(0, page.Elements.IndexOf(c));
			var last = new ElementEllipse(R(0, 0, 5, 5));
			// An index of -1 appends the element, which puts it at the back at index 3.
			PageFunctionality.AddElementToPage(page, last, -1);
			Assert.Equal(3, page.Elements.IndexOf(last));
			PageFunctionality.DeleteElements(Set(last));

			// Grouping replaces a and b with one group, leaving c and the group. The group spans x
			// 10 to 80, so its width is 70.
			Group group = ElementFunctionality.GroupElements(Set(a, b));
			Assert.Equal(2, page.Elements.Count);
			Assert.Equal(2, group.Elements.Count);
			Near(P(10, 10), group.Bounds.Location);
			Near(70, group.Bounds.Width);
			ElementFunctionality.UngroupElement(group);
			Assert.Equal(3, page.Elements.Count);
			Near(P(60, 10), b.Bounds.Location);

			Shape shape = ElementFunctionality.CombineElements(Set(a, b));
			Assert.Equal(2, page.Elements.Count);
			Assert.True(page.Elements.Contains(shape));
			// Decomposing must return both parts and put them back on the page, so the count goes
			// from 2 to 3.
			SimpleElementCollection parts = ElementFunctionality.DecomposeElement(shape);
			Assert.Equal(2, parts.Count);
			Assert.Equal(3, page.Elements.Count);
		}

		[Fact]
		public void ARefusedCombineLeavesThePageRaisingCollectionEvents()
		{
			var a = new ElementRectangle(R(10, 10, 40, 20));
			var b = new ElementRectangle(R(60, 10, 20, 20));
			// Protecting b from combination makes Combine throw. The page's collection-changed
			// events must then be back to immediate delivery and not left delayed by the failed
			// attempt.
			b.Behavior.Protection = Protection.FromCombination;
			Page page = NewPage(a, b);
			Assert.ThrowsAny<Exception>(() => new Shape().Combine(Set(a, b), true));
			Assert.False(page.Elements.IsCollectionChangedEventDelayed);
		}

		[Fact]
		public void FlipRotateResizeAndDeleteChangeTheElements()
		{
			var curve = new ElementBezierCurve(P(10, 10), P(50, 10), P(20, 0), P(30, 0));
			var box = new ElementRectangle(R(60, 10, 40, 20));
			var small = new ElementRectangle(R(60, 50, 10, 10));
			Page page = NewPage(curve, box, small);

			// The curve spans x 10 to 50. Mirroring it about x = 30, the middle of that span,
			// swaps its start and end positions.
			ElementFunctionality.FlipElements(Set(curve), ElementFlip.FlipX);
			Near(P(50, 10), curve.StartPoint);
			Near(P(10, 10), curve.EndPoint);

			ElementFunctionality.RotateElements(Set(box), new Angle(90, AngleUnitType.Degree));
			Assert.Equal(90, box.Angle.Degree, 3);
			// A 40 by 20 box turned a quarter turn has axis-aligned bounds of 20 by 40.
			Near(20, box.Bounds.Width);
			Near(40, box.Bounds.Height);

			// The curve is the reference, so small takes the curve's width. Its height stays 10
			// because only the width is sized.
			ElementFunctionality.ResizeElements(curve, Set(curve, small), ElementSize.SizeX);
			Near(curve.Size.Width.Millimeter, small.Size.Width);
			Near(10, small.Size.Height);

			PageFunctionality.DeleteElements(Set(curve, small));
			Assert.Same(box, Assert.Single(page.Elements));
		}

		static ConnectionPoint AddPoint(Element element, ConnectionPointType type, ElementPointPositionType position)
		{
			var point = new ConnectionPoint(type, position);
			element.ConnectionPoints.Add(point);
			return point;
		}

		[Fact]
		public void ConnectGluesTheConnectorToTheClosestPoints()
		{
			// Source has output points at (10, 20) and (50, 20), and target has input points at
			// (80, 60) and (100, 60). The closest pair is (50, 20) and (80, 60), so the
			// connector's ends are expected there.
			var source = new ElementRectangle(R(10, 10, 40, 20));
			var target = new ElementRectangle(R(80, 50, 20, 20));
			AddPoint(source, ConnectionPointType.Output, ElementPointPositionType.MiddleLeft);
			ConnectionPoint outPoint = AddPoint(source, ConnectionPointType.Output, ElementPointPositionType.MiddleRight);
			ConnectionPoint inPoint = AddPoint(target, ConnectionPointType.Input, ElementPointPositionType.MiddleLeft);
			AddPoint(target, ConnectionPointType.Input, ElementPointPositionType.MiddleRight);
			var connector = new ConnectorLine(P(0, 0), P(5, 5));
			NewPage(source, target, connector);

			Assert.True(ElementFunctionality.ConnectElements(connector, source, target));
			Assert.Same(outPoint, connector.GetPlugPoint(PlugPointType.Start).ConnectedTo);
			Assert.Same(inPoint, connector.GetPlugPoint(PlugPointType.End).ConnectedTo);
			Near(P(50, 20), connector.StartPoint);
			Near(P(80, 60), connector.EndPoint);
			Assert.Same(connector, Assert.Single(ElementFunctionality.GetConnectorsBetweenTwoElements(source, target)));
			// The other way round the point types do not match: no connection.
			Assert.False(ElementFunctionality.ConnectElements(new ConnectorLine(P(0, 0), P(5, 5)), target, source));
		}

		// What a host view does on a drag: hit test, the point's mouse events, then move the point.
		static void Drag(ElementPoint point, Point2D from, Size2D offset)
		{
			// The coordinates in the Windows Forms arguments are left at zero, because the diagram
			// location is passed separately as from.
			var mouse = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
			// Asserting the hit test first makes a wrong starting location fail here instead of
			// moving some other point.
			Assert.True(point.HitTest(from));
			point.RaiseMouseDownEvent(new DiagramMouseEventArgs(mouse, from));
			point.StartInteractiveMove();
			// The offset is passed by ref, so Move receives whatever value CanMove leaves in it.
			Assert.True(point.CanMove(ref offset, true));
			point.Move(offset);
			point.EndInteractiveMove();
			point.RaiseMouseUpEvent(new DiagramMouseEventArgs(mouse, from));
		}

		/// <summary>
		/// The foreach casts each item to T and throws if an item is another kind of point. The
		/// method returns null when no point has the position.
		/// </summary>
		static T PointAt<T>(IEnumerable points, ElementPointPositionType position) where T : ElementPoint
		{
			foreach (T point in points)
				if (point.PositionType == position) return point;
			return null;
		}

		[Fact]
		public void DraggingResizeHandleAndRotationPointEditsTheElement()
		{
			var box = new ElementRectangle(R(10, 10, 40, 20));
			NewPage(box);
			box.Selected = true;

			// Dragging the bottom-right handle from (50, 30) by (10, 5) keeps the top-left corner
			// and grows the box from 40 by 20 to 50 by 25.
			Drag(PointAt<ResizeHandle>(box.ResizeHandles, ElementPointPositionType.BottomRight), P(50, 30), S(10, 5));
			Near(P(10, 10), box.Bounds.Location);
			Near(50, box.Size.Width);
			Near(25, box.Size.Height);

			RotationPoint rotation = box.RotationPoints[0];
			Point2D pin = box.PinPoint.Location;
			Point2D handle = rotation.Location;
			// Move the handle a quarter turn about the pin.
			Point2D turned = P(pin.X.Millimeter, pin.Y.Millimeter + (handle.X - pin.X).Millimeter);
			Drag(rotation, handle, (Size2D)(turned - handle));
			Assert.Equal(90, box.Angle.Degree, 1);
		}

		[Fact]
		public void DraggingControlAndPlugPointsReshapesAndConnects()
		{
			var curve = new ElementBezierCurve(P(10, 10), P(50, 10), P(20, 0), P(40, 0));
			var box = new ElementRectangle(R(10, 40, 40, 20));
			ConnectionPoint connectionPoint = AddPoint(box, ConnectionPointType.Input, ElementPointPositionType.MiddleRight);
			var connector = new ConnectorLine(P(80, 40), P(100, 60));
			NewPage(curve, box, connector);

			ControlPoint control = curve.ControlPoints[0];
			// The first control point starts at (20, 0) and moves up by 10 to (20, -10), while the
			// curve's start point must stay at (10, 10).
			Drag(control, control.Location, S(0, -10));
			Near(P(20, -10), curve.ControlPoints[0].Location);
			Near(P(10, 10), curve.StartPoint);

			PlugPoint plug = connector.GetPlugPoint(PlugPointType.End);
			// The offset takes the plug from (100, 60) to the box's middle-right point at (50,
			// 50), which is the point Glue then attaches it to.
			Drag(plug, P(100, 60), (Size2D)(connectionPoint.Location - plug.Location));
			Near(P(50, 50), connector.EndPoint);
			Assert.True(box.Glue(plug, connectionPoint));
			Assert.Same(connectionPoint, plug.ConnectedTo);
			// The expected end (60, 80) lies 20 mm to the right of the new Location, half the box
			// width, with no vertical offset. Only the end is glued, so the start stays at (80,
			// 40).
			box.Location = P(40, 80);
			Near(P(60, 80), connector.EndPoint);
			Near(P(80, 40), connector.StartPoint);
		}

		[Theory]
		[InlineData(Protection.Width, ElementPointPositionType.MiddleRight, false)]
		[InlineData(Protection.Width, ElementPointPositionType.BottomCenter, true)]
		[InlineData(Protection.Height, ElementPointPositionType.BottomRight, false)]
		public void ProtectionDisablesTheMatchingResizeHandles(Protection protection, ElementPointPositionType position, bool movable)
		{
			var box = new ElementRectangle(R(10, 10, 40, 20));
			NewPage(box);
			box.Behavior.Protection = protection;
			Size2D offset = S(5, 5);
			Assert.Equal(movable, PointAt<ResizeHandle>(box.ResizeHandles, position).CanMove(ref offset, true));
		}

		[Fact]
		public void EditingActionsAreRecordedAndUndone()
		{
			var a = new ElementRectangle(R(10, 10, 40, 20));
			var b = new ElementRectangle(R(60, 10, 20, 20));
			Page page = NewPage(a, b);
			Guid host = page.Document.Application.InstanceId;
			var log = new List<string>();
			var recorded = new List<IInternalAction>();
			// The ActionUtility events are static and fire for every host, so each handler keeps
			// only the events whose InstanceId matches this document's host.
			StartAtomicActionEventHandler startAtomic = (s, e) => { if (e.InstanceId == host) log.Add("start " + e.Name); };
			EndAtomicActionEventHandler endAtomic = (s, e) => { if (e.InstanceId == host) log.Add("end " + e.Cancelled); };
			EndInternalActionEventHandler endInternal = (s, e) => { if (e.InstanceId == host) recorded.Add(e.Action); };
			ActionUtility.StartAtomicAction += startAtomic;
			ActionUtility.EndAtomicAction += endAtomic;
			ActionUtility.EndInternalAction += endInternal;
			try
			{
				PrimitiveElementFunctionality.ConvertToPolygon(b, true);
				// The conversion must produce exactly one start and one end entry for the atomic
				// action, and the end must not be cancelled.
				Assert.Equal(new[] { "start Convert to polygon", "end False" }, log);
				// Internal actions from the conversion are cleared so that only what the move
				// records remains.
				recorded.Clear();
				// The move passes false, and the final log count of 2 shows that it starts no
				// atomic action, although it still records one internal action.
				ElementFunctionality.MoveElements(Set(a), S(5, 15), false);
				// An element that cannot become a line is left alone and records nothing.
				Assert.Null(PrimitiveElementFunctionality.ConvertToLine((PrimitiveElement)page.Elements[1], true));
			}
			finally
			{
				ActionUtility.StartAtomicAction -= startAtomic;
				ActionUtility.EndAtomicAction -= endAtomic;
				ActionUtility.EndInternalAction -= endInternal;
			}
			// The log holds only the conversion's two entries, so neither the move nor the refused
			// conversion added an atomic action.
			Assert.Equal(2, log.Count);
			IInternalAction move = Assert.Single(recorded);
			// The box moved from (10, 10) by (5, 15) to (15, 25). Undo must restore (10, 10), and
			// Redo must move it back to (15, 25).
			Near(P(15, 25), a.Bounds.Location);
			move.Undo();
			Near(P(10, 10), a.Bounds.Location);
			move.Redo();
			Near(P(15, 25), a.Bounds.Location);
		}

		[Fact]
		public void RemovingTheLastCurveOfATwoCurveBezierCurvesElementDropsItsHandles()
		{
			var curves = new BezierCurves(new BezierCurve(P(10, 10), P(50, 30), P(20, 0), P(40, 40)));
			// Appending a second curve gives the element a shared joint. Removing that curve must
			// leave only the two handles of the first curve and no shared control point.
			curves.AddToTail(P(90, 10), P(60, 20), P(80, 0), BezierCurvesSharedPointType.Cubic);
			var element = new ElementBezierCurves(curves);
			NewPage(element);

			curves.RemoveFromTail();

			Assert.Equal(2, element.ControlPoints.OfType<BezierCurvesElementControlPoint>().Count());
			Assert.Empty(element.ControlPoints.OfType<BezierCurvesSharedControlPoint>());
		}
	}
}
