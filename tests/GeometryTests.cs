/*
 * Checks the measurement and geometry layers beneath the drawing elements: parsing, converting and
 * comparing lengths and angles, scales, points and sizes, hit tests and bounds of primitives,
 * transform queues, and conversion to polysplines and paths. Later tests cover the ruler, grid and
 * guide helpers that give tick intervals, gridlines and snap locations. Mm and Pt build millimetre
 * geometry. Near allows an absolute error of 0.001 for computed values, and exact Assert.Equal is
 * kept where a conversion is expected to be exact. Parsing uses the invariant culture so that a
 * decimal point reads the same on any machine.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Host;
using IxdaLio.DrariRix.Measurement;
using Xunit;

namespace IxdaLio.DrariRix.Tests
{
	public class GeometryTests
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		static Rectangle2D Mm(double x, double y, double w, double h)
		{
			return new Rectangle2D(x, y, w, h, MeasurementUnitType.Millimeter);
		}

		static Point2D Pt(double x, double y)
		{
			return new Point2D(x, y, MeasurementUnitType.Millimeter);
		}

		/// <summary>
		/// Uses an absolute tolerance of 0.001, not the two-decimal rounding used by the element
		/// tests.
		/// </summary>
		static void Near(double expected, double actual)
		{
			Assert.InRange(actual, expected - 0.001, expected + 0.001);
		}

		// --- measurement units and angles ---

		[Fact]
		public void UnitsParseConvertAndFormatBack()
		{
			// 25.4 mm is exactly one inch, so the converted Value must equal 1.0 and format as "1
			// in".
			MeasurementUnit length = MeasurementUnit.Parse("25.4 mm", Inv);
			Assert.Equal(MeasurementUnitType.Millimeter, length.UnitType);
			MeasurementUnit inches = MeasurementUnit.Convert(length, MeasurementUnitType.Inch);
			Assert.Equal(1.0, inches.Value);
			Assert.Equal("1 in", inches.ToString(Inv));

			// 50.8 mm goes through MeasurementUnit to UnitInch and becomes 2 in, and half an inch
			// reads back as 12.7 mm.
			UnitInch inch = (MeasurementUnit)new UnitMillimeter(50.8);
			Assert.Equal(2.0, inch.Value);
			Assert.Equal(12.7, new UnitInch(0.5).Millimeter);

			Angle angle = Angle.Parse("90 deg", Inv);
			Near(Math.PI / 2, angle.Radian);
			Angle back = Angle.Parse("3.14159265358979 rad", Inv);
			Near(180, back.Degree);
			// A negative angle is stored as its positive equivalent, so -30 degrees becomes 330.
			Assert.Equal(330.0, new Angle(-30, AngleUnitType.Degree).Value);
		}

		[Fact]
		public void AnglesJustShortOfAWholeTurnFoldIntoOneTurn()
		{
			// 719.6 minus 360 gives 359.6, and -359.7 plus 360 gives 0.3, so both values land in a
			// single turn.
			Near(359.6, new Angle(719.6, AngleUnitType.Degree).Degree);
			Near(0.3, new Angle(-359.7, AngleUnitType.Degree).Degree);
		}

		[Theory]
		[InlineData(1, MeasurementUnitType.Foot, MeasurementUnitType.Millimeter, 304.8)]
		[InlineData(0.5, MeasurementUnitType.Inch, MeasurementUnitType.Twip, 720)]
		[InlineData(36, MeasurementUnitType.Point, MeasurementUnitType.Pica, 3)]
		[InlineData(1, MeasurementUnitType.Mile, MeasurementUnitType.Foot, 5280)]
		[InlineData(2.54, MeasurementUnitType.Centimeter, MeasurementUnitType.Inch, 1)]
		[InlineData(1500, MeasurementUnitType.Millimeter100, MeasurementUnitType.Centimeter, 1.5)]
		public void UnitConversionIsExact(double value, MeasurementUnitType from, MeasurementUnitType to, double expected)
		{
			Assert.Equal(expected, MeasurementUnit.ConvertValue(value, from, to));
			Assert.Equal(new MeasurementUnit(value, from), new MeasurementUnit(expected, to));
		}

		[Fact]
		public void MixedUnitArithmeticKeepsTheLeftUnit()
		{
			// 10 mm plus 1 in is 10 + 25.4 = 35.4 mm, keeping the left operand's unit. Comparison
			// also works across units: 1 cm is less than 0.5 in, which is 12.7 mm.
			MeasurementUnit sum = new MeasurementUnit(10, MeasurementUnitType.Millimeter) + new MeasurementUnit(1, MeasurementUnitType.Inch);
			Assert.Equal(MeasurementUnitType.Millimeter, sum.UnitType);
			Assert.Equal(35.4, sum.Value);
			Assert.True(new MeasurementUnit(1, MeasurementUnitType.Centimeter) < new MeasurementUnit(0.5, MeasurementUnitType.Inch));
			MeasurementUnit px = new MeasurementUnit(0, MeasurementUnitType.Inch);
			// 150 pixels at 96 per inch is 150 / 96 = 1.5625 in, and GetPixel at the same
			// resolution gives back 150.
			px.SetPixel(150, 96);
			Assert.Equal(1.5625, px.Value);
			Assert.Equal(150.0, px.GetPixel(96));
		}

		[Theory]
		[InlineData("12.5cm", 12.5, MeasurementUnitType.Centimeter)]
		[InlineData("3 inch", 3, MeasurementUnitType.Inch)]
		[InlineData("7", 7, MeasurementUnitType.Point)]
		public void ParseReadsNumberAndUnit(string text, double value, MeasurementUnitType type)
		{
			// Text with no unit, such as "7", takes the Point default that is passed in.
			MeasurementUnit unit = MeasurementUnit.Parse(text, MeasurementUnitType.Point, Inv);
			Assert.Equal(value, unit.Value);
			Assert.Equal(type, unit.UnitType);
		}

		[Theory]
		[InlineData("5 zz")]
		[InlineData("5 mm x")]
		public void ParseRejectsBadUnitText(string text)
		{
			// Both an unknown unit name and extra text after a valid unit must be rejected.
			Assert.Throws<ArgumentException>(() => MeasurementUnit.Parse(text, Inv));
		}

		[Fact]
		public void BadArgumentsAreRejected()
		{
			Assert.Throws<ArgumentException>(() => Angle.Parse("10 gon", Inv));
			// A resolution of zero cannot be used to work out pixels, so GetPixel rejects it.
			Assert.Throws<ArgumentException>(() => new MeasurementUnit(1, MeasurementUnitType.Inch).GetPixel(0));
		}

		[Fact]
		public void ScaleAndSizePointRoundTrip()
		{
			// 1 in to 1 ft is a factor of 1/12. 24 ft therefore scales to a value of 2 and back to
			// 24, and inverting the scale gives 12.
			Scale scale = new Scale(new MeasurementUnit(1, MeasurementUnitType.Inch), new MeasurementUnit(1, MeasurementUnitType.Foot));
			Near(1.0 / 12, scale.Value);
			MeasurementUnit scaled = scale.OriginalToScaled(new MeasurementUnit(24, MeasurementUnitType.Foot));
			Near(2, scaled.Value);
			Near(24, scale.ScaledToOriginal(scaled).Value);
			Near(12, scale.Invert().Value);

			Size2D size = new Size2D(30, 40, MeasurementUnitType.Millimeter);
			// A size converts implicitly to the point with the same coordinates.
			Point2D point = size;
			Assert.Equal(Pt(30, 40), point);
			// (50, 50) minus (10, 20) is (40, 30), and subtracting the size (30, 40) leaves (10,
			// -10).
			Size2D diff = (Size2D)(Pt(50, 50) - Pt(10, 20)) - size;
			Assert.Equal(new Size2D(10, -10, MeasurementUnitType.Millimeter), diff);
		}

		// --- geometry primitives ---

		[Fact]
		public void PrimitivesReportBoundsAndHitTests()
		{
			// The rectangle spans x 10 to 50 and y 20 to 50. (10, 35) lies on its left edge, while
			// (30, 35) is inside but not on the outline.
			Rectangle2D rect = Mm(10, 20, 40, 30);
			Assert.True(rect.Contains(Pt(30, 30)));
			Assert.False(rect.Contains(Pt(60, 30)));
			Assert.True(rect.ContainsOnOutline(Pt(10, 35)));
			Assert.False(rect.ContainsOnOutline(Pt(30, 35)));

			// The ellipse is centred on (30, 35) with radii of 20 and 15. (11, 21) sits near the
			// box corner and outside the curve, and (50, 35) is its rightmost point.
			Ellipse ellipse = new Ellipse(rect);
			Assert.Equal(rect, ((IGeometryPrimitive)ellipse).Bounds);
			Assert.True(ellipse.Contains(Pt(30, 35)));
			Assert.False(ellipse.Contains(Pt(11, 21)));
			Assert.True(ellipse.ContainsOnOutline(Pt(50, 35)));

			// (30, 30) lies beyond the hypotenuse x + y = 40. The area is 40 × 40 / 2 = 800.
			Polygon triangle = new Polygon();
			triangle.Add(Pt(0, 0));
			triangle.Add(Pt(40, 0));
			triangle.Add(Pt(0, 40));
			Assert.Equal(Mm(0, 0, 40, 40), triangle.Bounds);
			Assert.True(triangle.Contains(Pt(10, 10)));
			Assert.False(triangle.Contains(Pt(30, 30)));
			Near(800, triangle.GetArea(MeasurementUnitType.Millimeter));

			// The line lies on y = x, so (10, 10) is on it and (10, 15) is not.
			Line line = new Line(Pt(0, 0), Pt(20, 20));
			Assert.True(line.ContainsOnOutline(Pt(10, 10)));
			Assert.False(line.ContainsOnOutline(Pt(10, 15)));
		}

		[Fact]
		public void TransformsMoveRotateScaleSkewAndFlip()
		{
			Rectangle2D rect = Mm(0, 0, 20, 10);

			TransformOperationQueue move = new TransformOperationQueue();
			move.Enqueue(new TransformTranslate(Pt(5, 7)));
			// Translating by (5, 7) moves the origin without changing the size.
			Assert.Equal(Mm(5, 7, 20, 10), (Rectangle2D)rect.Transform(move));

			TransformOperationQueue scale = new TransformOperationQueue();
			scale.Enqueue(new TransformScale(2, 3, Pt(0, 0)));
			// Scaling by 2 and 3 about the origin turns 20 by 10 into 40 by 30.
			Assert.Equal(Mm(0, 0, 40, 30), (Rectangle2D)rect.Transform(scale));

			TransformOperationQueue rotate = new TransformOperationQueue();
			rotate.Enqueue(new TransformRotate(Angle.Degree90, Pt(0, 0)));
			// A quarter turn about the origin yields a Polygon rather than a rectangle. The corner
			// (20, 0) goes to (0, 20) and (0, 10) goes to (-10, 0), which gives bounds at (-10, 0)
			// of size 10 by 20.
			Polygon rotated = (Polygon)rect.Transform(rotate);
			Assert.Equal(Mm(-10, 0, 10, 20), rotated.Bounds);

			TransformOperationQueue flip = new TransformOperationQueue();
			flip.Enqueue(new TransformFlip(FlipType.FlipX, Pt(30, 0)));
			// Flipping x about 30 maps 0 to 60 and 20 to 40, so the rectangle spans 40 to 60.
			Assert.Equal(Mm(40, 0, 20, 10), (Rectangle2D)rect.Transform(flip));

			TransformOperationQueue skew = new TransformOperationQueue();
			skew.Enqueue(new TransformSkew(1, 0, Pt(0, 0)));
			// A skew factor of 1 in x adds y to x, taking (0, 10) to (10, 10). Appending the
			// inverse skew to the same queue undoes it.
			Point2D skewed = skew.TransformPoint(Pt(0, 10));
			Assert.Equal(Pt(10, 10), skewed);
			skew.Enqueue(new TransformSkew(1, 0, Pt(0, 0)).Invert());
			Assert.Equal(Pt(0, 10), skew.TransformPoint(Pt(0, 10)));

			Point2D back = move.InvertPoint(Pt(5, 7), out bool invertible);
			Assert.True(invertible);
			Assert.Equal(Pt(0, 0), back);
		}

		[Fact]
		public void ScaleMadeWithoutFactorsLeavesPointsWhereTheyAre()
		{
			TransformOperationQueue scale = new TransformOperationQueue();
			scale.Enqueue(new TransformScale());
			// A scale built without arguments must map (3, 4) to itself, and inverting it must
			// also give (3, 4).
			Assert.Equal(Pt(3, 4), scale.TransformPoint(Pt(3, 4)));
			Assert.Equal(Pt(3, 4), scale.InvertPoint(Pt(3, 4), out bool invertible));
		}

		[Fact]
		public void PrimitivesConvertToPolysplineAndPath()
		{
			Rectangle2D rect = Mm(10, 10, 30, 20);
			Polyspline spline = rect.ToPolyspline();
			Assert.Equal(rect, spline.Bounds);
			Assert.True(spline.Contains(Pt(20, 20)));

			// The ellipse path keeps the rectangle as its bounds but excludes the corner point
			// (11, 11).
			Path path = new Ellipse(rect).ToPath();
			Assert.Equal(rect, path.Bounds);
			Assert.True(path.Contains(Pt(25, 20)));
			Assert.False(path.Contains(Pt(11, 11)));
		}

		[Fact]
		public void ReversedBezierCurvesTraceTheSameShapeBackwards()
		{
			BezierCurve curve = new BezierCurve(Pt(0, 0), Pt(30, 0), Pt(10, 20), Pt(20, -20));
			BezierCurves curves = new BezierCurves(curve);
			BezierCurves reversed = (BezierCurves)curves.ReverseStartAndEndPoints();
			// Reversing a one-curve set must equal the set built from the reversed single curve.
			Assert.Equal(new BezierCurves((BezierCurve)curve.ReverseStartAndEndPoints()), reversed);
		}

		[Fact]
		public void CollapsingSidesAcrossTheStartKeepsTheOtherPoints()
		{
			// The six points alternate between y = 0 and y = 10 at x = 0, 10, 20, 30, 40 and 50.
			// After the collapse, the points at indices 5, 0 and 1 are gone, and 2, 3 and 4 stay
			// in order.
			Polygon hexagon = new Polygon();
			for (int i = 0; i < 6; i++)
				hexagon.Add(Pt(i * 10, i % 2 * 10));
			hexagon.CollapseSides(4, 1);
			Assert.Equal(new[] { Pt(20, 0), Pt(30, 10), Pt(40, 0) }, hexagon.Cast<Point2D>());
		}

		[Fact]
		public void PathCopiedFromAnotherUnitKeepsItsShape()
		{
			// The source is in inches and the copy in millimetres. After copying, their bounds
			// must compare equal.
			Path source = new Ellipse(new Rectangle2D(1, 1, 2, 1, MeasurementUnitType.Inch)).ToPath();
			Path copy = new Ellipse(Mm(0, 0, 10, 10)).ToPath();
			copy.CopyFrom(source);
			Assert.Equal(source.Bounds, copy.Bounds);
		}

		[Fact]
		public void PointParsedWithADefaultUnitLeavesLaterParsesAlone()
		{
			Point2D before = Point2D.Parse("3, 4", Inv);
			// This call's Inch default must not change what the later call without a unit returns.
			Point2D.Parse("1, 2", MeasurementUnitType.Inch, Inv);
			Assert.Equal(before, Point2D.Parse("3, 4", Inv));
		}

		[Fact]
		public void InchAndMillimeterParsedWithTheirUnitLeaveLaterParsesAlone()
		{
			UnitInch inch = UnitInch.Parse("3", Inv);
			// The calls without a culture sit between two identical parses, which must still
			// agree.
			UnitInch.Parse("2");
			Assert.Equal(inch, UnitInch.Parse("3", Inv));
			UnitMillimeter millimeter = UnitMillimeter.Parse("3", Inv);
			UnitMillimeter.Parse("2");
			Assert.Equal(millimeter, UnitMillimeter.Parse("3", Inv));
		}

		[Fact]
		public void PointsOfAnElementWithoutAPageStayAsTheyAre()
		{
			Point2D[] points = { Pt(1, 2), Pt(3, 4) };
			// An element that is not on a page must get back points equal to the ones passed in.
			Assert.Equal(points, CoordinateConverter.WorldToPage(new ElementRectangle(Mm(0, 0, 5, 5)), points));
		}

		[Fact]
		public void ClonedGraphicsStateRestoresAndReleasesOnItsOwn()
		{
			using (Bitmap bitmap = new Bitmap(10, 10))
			using (ImageRenderGraphics graphics = new ImageRenderGraphics(bitmap, MeasurementUnitType.Millimeter))
			{
				IRenderGraphicsState state = graphics.SaveState();
				// The clone is taken before the original state is restored. After a 2x transform
				// is set, restoring the clone must still bring back the identity transform.
				IRenderGraphicsState clone = (IRenderGraphicsState)((ICloneable)state).Clone();
				graphics.RestoreState(state);
				graphics.Transform = new System.Drawing.Drawing2D.Matrix(2, 0, 0, 2, 0, 0);
				graphics.RestoreState(clone);
				Assert.True(graphics.Transform.IsIdentity);
			}
		}

		// --- generator, ruler, grid, guides ---

		[Fact]
		public void GeometryGeneratorRecordsWhatAnElementDraws()
		{
			Document document = new Document();
			Page page = new Page();
			document.Pages.Add(page);
			ElementEllipse ellipse = new ElementEllipse(Mm(10, 20, 40, 30));
			page.Elements.Add(ellipse);

			using (ElementGeometryGenerator generator = new ElementGeometryGenerator())
			{
				// The first primitive the ellipse draws must have the element's rectangle as its
				// bounds and contain the centre (30, 35).
				IGeometryPrimitive[] geometry = generator.GetGeometry(ellipse, false);
				Assert.NotEmpty(geometry);
				Rectangle2D bounds = geometry[0].Bounds;
				Assert.Equal(Mm(10, 20, 40, 30), bounds);
				Assert.True(geometry[0].Contains(Pt(30, 35)));
			}
			Assert.Throws<ArgumentNullException>(() => new ElementGeometryGenerator().GetGeometry(null, false));
		}

		[Theory]
		[InlineData(MeasurementUnitType.Centimeter, 100, RulerSubdivisionStyle.Fine, 1, 0.1)]
		[InlineData(MeasurementUnitType.Centimeter, 100, RulerSubdivisionStyle.Sparse, 1, 0.5)]
		[InlineData(MeasurementUnitType.Centimeter, 400, RulerSubdivisionStyle.Fine, 1, 0.05)]
		[InlineData(MeasurementUnitType.Inch, 100, RulerSubdivisionStyle.Normal, 1, 0.125)]
		[InlineData(MeasurementUnitType.Inch, 25, RulerSubdivisionStyle.Fine, 5, 0.25)]
		public void RulerComputesTickIntervals(MeasurementUnitType unit, double zoom, RulerSubdivisionStyle style, double major, double minor)
		{
			Ruler ruler = new Ruler(unit);
			ruler.SubdivisionStyle = style;
			Near(major, MeasurementUnit.ConvertValue(ruler.GetMajorTickInterval(new ZoomLevel(zoom), Scale.NoScale), unit));
			Near(minor, MeasurementUnit.ConvertValue(ruler.GetMinorTickInterval(new ZoomLevel(zoom), Scale.NoScale), unit));
		}

		[Fact]
		public void RulerCloneKeepsSubdivisionStyleAndHeight()
		{
			Ruler ruler = new Ruler(MeasurementUnitType.Centimeter);
			ruler.SubdivisionStyle = RulerSubdivisionStyle.Fine;
			ruler.Height = new MeasurementUnit(10, MeasurementUnitType.Point);
			Ruler clone = (Ruler)ruler.Clone();
			Assert.Equal(RulerSubdivisionStyle.Fine, clone.SubdivisionStyle);
			Assert.Equal(ruler.Height, clone.Height);
		}

		[Fact]
		public void RulerCloneReportsChangesToItsHints()
		{
			Ruler clone = (Ruler)new Ruler(MeasurementUnitType.Centimeter).Clone();
			string changed = null;
			clone.PropertyChanged += (sender, e) => changed = e.PropertyName;
			clone.RulerHints.Add(new RulerHint(new MeasurementUnit(2, MeasurementUnitType.Centimeter)));
			// Adding a hint to a cloned ruler must raise PropertyChanged with the name RulerHints
			// on the clone itself.
			Assert.Equal("RulerHints", changed);
		}

		[Fact]
		public void SavedRulerStylingLoadsBack()
		{
			Document document = new Document();
			document.Pages.Add(new Page());
			document.Pages[0].HorizontalRuler.MajorTickOutlineProperties.Color = Color.Red;
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			document.SaveDocument(stream);
			stream.Position = 0;
			Ruler loaded = Document.LoadDocument(stream).Pages[0].HorizontalRuler;
			// Colors are compared with ToArgb, because Color.Equals also compares whether a color
			// is named, and a loaded ARGB red would not equal Color.Red.
			Assert.Equal(Color.Red.ToArgb(), loaded.MajorTickOutlineProperties.Color.ToArgb());
			Assert.Equal(BorderType.CustomIndividual, loaded.Border.Type);
		}

		[Fact]
		public void GridDrawsLinesAtItsInterval()
		{
			Grid grid = new Grid();
			grid.UnitType = MeasurementUnitType.Centimeter;
			grid.SpacingStyle = GridSpacingStyle.Normal;
			grid.GridlineOutlineProperties.Color = Color.Black;
			// A centimetre grid at zoom 100 has 2 mm between lines.
			Near(2, grid.GetGridLineInterval(new ZoomLevel(100), Scale.NoScale).Millimeter);

			using (Bitmap bitmap = new Bitmap(200, 20))
			using (ImageRenderGraphics graphics = new ImageRenderGraphics(bitmap, MeasurementUnitType.Millimeter))
			{
				graphics.Graphics.Clear(Color.White);
				grid.Render(new ImageRenderEngine(graphics), Mm(0, 0, 10, 2), MeasurementUnit.Empty, Scale.NoScale, Orientation.Horizontal);
				int dark = 0;
				bool wasDark = false;
				// Counts each change from light to dark along pixel row 3, so a line several
				// pixels wide counts once. A 10 mm span with lines every 2 mm has lines at 0, 2,
				// 4, 6, 8 and 10, which makes six.
				for (int x = 0; x < bitmap.Width; x++)
				{
					bool isDark = bitmap.GetPixel(x, 3).GetBrightness() < 0.9f;
					if (isDark && !wasDark)
						dark++;
					wasDark = isDark;
				}
				Assert.Equal(6, dark);
			}
		}

		[Fact]
		public void GuidesSnapToTheNextLocation()
		{
			GuideCollection guides = new GuideCollection();
			foreach (double at in new[] { 30.0, 10.0, 20.0 })
				guides.Add(new Guide(new MeasurementUnit(at, MeasurementUnitType.Millimeter)));
			// 25 mm is equally far from 20 and 30, and 30 is expected. 0.5 cm is 5 mm, which snaps
			// to 10, and 35 snaps to 30.
			Assert.Equal(30.0, guides.GetClosest(new MeasurementUnit(25, MeasurementUnitType.Millimeter)).Location.Millimeter);
			Assert.Equal(10.0, guides.GetClosest(new MeasurementUnit(0.5, MeasurementUnitType.Centimeter)).Location.Millimeter);
			Assert.Equal(30.0, guides.GetClosest(new MeasurementUnit(35, MeasurementUnitType.Millimeter)).Location.Millimeter);
			// 1 cm matches the guide added at 10 mm even though it is given in another unit.
			Assert.Equal(1, guides.IndexOf(new MeasurementUnit(1, MeasurementUnitType.Centimeter)));

			SnappingStrength strength = new SnappingStrength();
			strength[SnappingOptions.Grid] = 3;
			strength[SnappingOptions.Guide] = 7;
			// Over the combined grid and guide flags, the largest strength set is 7 and the
			// smallest is 3.
			Assert.Equal(7, strength.GetMaxStrength(SnappingOptions.Grid | SnappingOptions.Guide));
			Assert.Equal(3, strength.GetMinStrength(SnappingOptions.Grid | SnappingOptions.Guide));
		}

		/// <summary>
		/// Casts every guide to DynamicGuide and joins, in collection order, the millimetre
		/// locations of those defined for the element, separated by spaces.
		/// </summary>
		static string GuidesOf(GuideCollection guides, Element element)
		{
			string at = "";
			foreach (Guide guide in guides)
				if (((DynamicGuide)guide).DefinedForElement(element))
					at += guide.Location.Millimeter.ToString(Inv) + " ";
			return at.Trim();
		}

		[Fact]
		public void DynamicGuidesFollowAMovedElementAndLeaveWithIt()
		{
			Document document = new Document();
			Page page = new Page();
			document.Pages.Add(page);
			// The box's TopLeft point is at (100, 40) and its MiddleCenter at (115, 50). The
			// horizontal collection must hold the x values 100 and 115, and the vertical one the y
			// values 40 and 50.
			ElementRectangle box = new ElementRectangle(Mm(100, 40, 30, 20));
			box.Behavior.DynamicGuides = true;
			box.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.InputOutput, ElementPointPositionType.TopLeft));
			box.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.InputOutput, ElementPointPositionType.MiddleCenter));
			page.Elements.Add(box);
			Assert.Equal("100 115", GuidesOf(page.HorizontalDynamicGuides, box));
			Assert.Equal("40 50", GuidesOf(page.VerticalDynamicGuides, box));

			// Moving by (10, 5) must shift the guides to 110 and 125 in x and 45 and 55 in y.
			box.Move(new MeasurementUnit(10, MeasurementUnitType.Millimeter), new MeasurementUnit(5, MeasurementUnitType.Millimeter));
			Assert.Equal("110 125", GuidesOf(page.HorizontalDynamicGuides, box));
			Assert.Equal("45 55", GuidesOf(page.VerticalDynamicGuides, box));

			// Removing the element must also remove all its dynamic guides, leaving both
			// collections empty.
			page.Elements.Remove(box);
			Assert.Equal(0, page.HorizontalDynamicGuides.Count + page.VerticalDynamicGuides.Count);
		}
	}
}
