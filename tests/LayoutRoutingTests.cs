/*
 * Tests that the page layout engines, the routing connector and the tree generator place elements
 * as expected. The helpers build a page inside a new document and add 20 x 10 mm boxes, each with
 * one middle connection point. They join boxes with connectors and measure bounds in millimetres.
 * Most tests pick an engine by setting the page's LayoutStyle, or build one directly, then call
 * LayoutElements. They then check where children sit relative to their parents and that no two
 * boxes overlap. Each test builds its own page, so no state is shared between tests.
 */
using System.Collections.Generic;
using System.Data;
using IxdaLio.DrariRix.Generator;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using Xunit;

namespace IxdaLio.DrariRix.Tests
{
	public class LayoutRoutingTests
	{
		/// <summary>
		/// Returns a page that already belongs to a new document, so each caller starts from an
		/// empty diagram of its own.
		/// </summary>
		static Page NewPage()
		{
			var document = new Document();
			var page = new Page();
			document.Pages.Add(page);
			return page;
		}

		/// <summary>
		/// Width and height default to 20 x 10 mm. The single InputOutput point at the middle
		/// centre is the connection point Connect uses as index 0. The box is added to the page
		/// before it is returned.
		/// </summary>
		static ElementRectangle Box(Page page, double x, double y, double width = 20, double height = 10)
		{
			var box = new ElementRectangle(new Rectangle2D(x, y, width, height, MeasurementUnitType.Millimeter));
			box.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.InputOutput, ElementPointPositionType.MiddleCenter));
			page.Elements.Add(box);
			return box;
		}

		/// <summary>
		/// Without a given connector, a straight ConnectorLine between the two centres is made. It
		/// is added to the page first, then plug 0 goes to from's first connection point and plug 1
		/// to to's, so every edge runs from -&gt; to.
		/// </summary>
		static Element Connect(Page page, Element from, Element to, Element connector = null)
		{
			connector = connector ?? new ConnectorLine(from.Bounds.Center, to.Bounds.Center);
			page.Elements.Add(connector);
			connector.PlugPoints[0].ConnectedTo = from.ConnectionPoints[0];
			connector.PlugPoints[1].ConnectedTo = to.ConnectionPoints[0];
			return connector;
		}

		/// <summary>
		/// Converts any unit value to millimetres, so comparisons hold whatever unit a bound is
		/// stored in.
		/// </summary>
		static double Mm(IMeasurementUnit unit) => new MeasurementUnit(unit).Millimeter;

		/// <summary>
		/// Counts only a true interior overlap, with 0.01 mm of slack on each side. For example,
		/// a.Right = 30 and b.Left = 29.995 gives 29.995 &lt; 29.99, which is false, so rectangles
		/// that touch or barely graze count as apart.
		/// </summary>
		static bool Overlap(Rectangle2D a, Rectangle2D b) =>
			Mm(a.Left) < Mm(b.Right) - 0.01 && Mm(b.Left) < Mm(a.Right) - 0.01 &&
			Mm(a.Top) < Mm(b.Bottom) - 0.01 && Mm(b.Top) < Mm(a.Bottom) - 0.01;

		/// <summary>
		/// Checks each unordered pair once, because j starts after i. The message names the two
		/// indices in argument order.
		/// </summary>
		static void AssertNoOverlap(params Element[] elements)
		{
			for (int i = 0; i < elements.Length; i++)
				for (int j = i + 1; j < elements.Length; j++)
					Assert.False(Overlap(elements[i].Bounds, elements[j].Bounds), "elements " + i + " and " + j + " overlap");
		}

		/// <summary>
		/// Straight-line distance between the two bounds' centres, in millimetres.
		/// </summary>
		static double Distance(Element a, Element b)
		{
			Point2D p = a.Bounds.Center, q = b.Bounds.Center;
			double dx = Mm(p.X) - Mm(q.X), dy = Mm(p.Y) - Mm(q.Y);
			return System.Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// All six engines must spread the pile without overlaps, which LayOutPile checks. Only the
		/// three layered engines must also put each child wholly below its parent when laying out
		/// top to bottom.
		/// </summary>
		[Theory]
		[InlineData("Tree", true)]
		[InlineData("Hierarchical", true)]
		[InlineData("Flowchart", true)]
		[InlineData("Radial", false)]
		[InlineData("Spring", false)]
		[InlineData("Barycenter", false)]
		public void EngineSpreadsAPileOfConnectedElements(string style, bool childrenBelowParent)
		{
			var edges = LayOutPile(style, LayoutDirection.TopToBottom);
			if (childrenBelowParent)
				foreach (var edge in edges)
					Assert.True(Mm(edge[1].Bounds.Top) > Mm(edge[0].Bounds.Bottom), style + ": child not below its parent");
		}

		// root -> a, b, c and a -> d, all piled up on one spot, laid out by the named engine
		static Element[][] LayOutPile(string style, LayoutDirection direction)
		{
			// The page direction is set before the boxes are added and before the engine is
			// chosen.
			var page = NewPage();
			page.LayoutDirection = direction;
			var root = Box(page, 5, 5);
			var a = Box(page, 5, 5);
			var b = Box(page, 10, 8);
			var c = Box(page, 12, 9);
			var d = Box(page, 14, 10);
			// Each pair is parent then child. LayOutPile returns them so callers can check the
			// direction of every edge.
			var edges = new[] { new Element[] { root, a }, new Element[] { root, b }, new Element[] { root, c }, new Element[] { a, d } };
			foreach (var edge in edges)
				Connect(page, edge[0], edge[1]);

			page.LayoutStyle = style;
			// Setting LayoutStyle must select the engine whose Name equals the style string.
			Assert.Equal(style, page.LayoutEngine.Name);
			page.LayoutEngine.LayoutElements();

			// Every engine must pass this overlap check before any direction check runs.
			AssertNoOverlap(root, a, b, c, d);
			return edges;
		}

		[Theory]
		[InlineData("Tree", LayoutDirection.LeftToRight)]
		[InlineData("Tree", LayoutDirection.BottomToTop)]
		[InlineData("Hierarchical", LayoutDirection.LeftToRight)]
		[InlineData("Flowchart", LayoutDirection.RightToLeft)]
		public void LayeredEnginesPlaceChildrenAlongTheLayoutDirection(string style, LayoutDirection direction)
		{
			foreach (var edge in LayOutPile(style, direction))
			{
				Rectangle2D parent = edge[0].Bounds, child = edge[1].Bounds;
				// Any direction other than LeftToRight or RightToLeft is treated as bottom to top,
				// the only other direction in the data. For example, a parent Top of 50 and a
				// child Bottom of 40 counts as ahead.
				bool ahead =
					direction == LayoutDirection.LeftToRight ? Mm(child.Left) > Mm(parent.Right) :
					direction == LayoutDirection.RightToLeft ? Mm(child.Right) < Mm(parent.Left) :
					Mm(child.Bottom) < Mm(parent.Top);
				Assert.True(ahead, style + " " + direction + ": child not ahead of its parent");
			}
		}

		/// <summary>
		/// Edges a-&gt;b, b-&gt;c and c-&gt;a form a cycle. The asserts expect a on top with b then
		/// c below it, so the closing edge c-&gt;a does not make c a parent of a.
		/// </summary>
		[Theory]
		[InlineData("Tree")]
		[InlineData("Swimlane")]
		public void TreeEnginesBreakACycleIntoAChain(string style)
		{
			var page = NewPage();
			var a = Box(page, 5, 5);
			var b = Box(page, 6, 6);
			var c = Box(page, 7, 7);
			Connect(page, a, b);
			Connect(page, b, c);
			Connect(page, c, a);
			page.LayoutStyle = style;
			page.LayoutEngine.LayoutElements();

			Assert.True(Mm(b.Bounds.Top) > Mm(a.Bounds.Bottom));
			Assert.True(Mm(c.Bounds.Top) > Mm(b.Bounds.Bottom));
		}

		[Fact]
		public void LayoutAskedForDuringAnUpdateRunsWhenTheUpdateEnds()
		{
			var page = NewPage();
			var root = Box(page, 5, 5);
			var child = Box(page, 5, 5);
			Connect(page, root, child);
			page.LayoutStyle = "Tree";

			// Between BeginUpdate and EndUpdate with the same arguments, the layout call leaves
			// the piled boxes overlapping. Only EndUpdate moves the child below the root.
			page.BeginUpdate(false, true, false);
			page.LayoutEngine.LayoutElements();
			Assert.True(Overlap(root.Bounds, child.Bounds));
			page.EndUpdate(false, true, false);

			Assert.True(Mm(child.Bounds.Top) > Mm(root.Bounds.Bottom));
		}

		[Theory]
		[InlineData("Tree")]
		[InlineData("Hierarchical")]
		public void EngineStillSeesNewElementsAfterAHandlerThrewDuringALayout(string style)
		{
			var page = NewPage();
			var root = Box(page, 5, 5);
			var child = Box(page, 5, 5);
			Connect(page, root, child);
			page.LayoutStyle = style;
			bool fail = true;
			// The flag is cleared before the throw, so only the first call fails and later layouts
			// run through.
			System.Action once = () => { if (fail) { fail = false; throw new System.InvalidOperationException("handler"); } };
			// Tree engines are hooked through Continue, and the others (here Hierarchical) through
			// FinalizeLayout on GraphLayoutEngineBase.
			if (page.LayoutEngine is TreeLayoutEngineBase tree)
				tree.Continue += (s, e) => once();
			else
				((GraphLayoutEngineBase)page.LayoutEngine).FinalizeLayout += (s, e) => once();
			Assert.Throws<System.InvalidOperationException>(() => page.LayoutEngine.LayoutElements());

			// The late box starts far away at 150, 150. The next layout must still treat it as
			// root's second child, on the same row as child.
			var late = Box(page, 150, 150);
			Connect(page, root, late);
			page.LayoutEngine.LayoutElements();
			Assert.Equal(Mm(child.Bounds.Top), Mm(late.Bounds.Top), 3);
			AssertNoOverlap(root, child, late);
		}

		/// <summary>
		/// A root has three children and one grandchild under a. Each child must sit the same
		/// distance from the root's centre, and the grandchild twice that distance.
		/// </summary>
		[Fact]
		public void RadialEnginePutsEachGenerationOnItsOwnRing()
		{
			var page = NewPage();
			var root = Box(page, 50, 50);
			var a = Box(page, 60, 50);
			var b = Box(page, 70, 50);
			var c = Box(page, 80, 50);
			var d = Box(page, 90, 50);
			Connect(page, root, a);
			Connect(page, root, b);
			Connect(page, root, c);
			Connect(page, a, d);
			page.LayoutStyle = "Radial";
			page.LayoutEngine.LayoutElements();

			double ring = Distance(root, a);
			// A ring over 10 mm shows the engine moved the children out of their starting line.
			Assert.True(ring > 10);
			Assert.Equal(ring, Distance(root, b), 3);
			Assert.Equal(ring, Distance(root, c), 3);
			Assert.Equal(2 * ring, Distance(root, d), 3);
		}

		/// <summary>
		/// The five nodes form a chain, and only the first and last carry elements. LayoutGraph is
		/// called directly, so it has to cope with nodes 1 to 3 having no element.
		/// </summary>
		[Fact]
		public void BarycenterEngineLaysOutAGraphWithFewerElementsThanFixedElements()
		{
			var page = NewPage();
			var first = Box(page, 5, 5);
			var last = Box(page, 5, 5);
			var graph = new Graph();
			var nodes = new GraphNode[5];
			for (int i = 0; i < nodes.Length; i++)
			{
				nodes[i] = new GraphNode(i);
				graph.Add(nodes[i]);
				if (i > 0)
					graph.AddEdge(nodes[i - 1], nodes[i]);
			}
			nodes[0].Element = first;
			nodes[4].Element = last;

			new BarycenterLayoutEngine(page).LayoutGraph(graph);

			AssertNoOverlap(first, last);
		}

		/// <summary>
		/// In a six-box chain, the first four share a left edge, each below the one before. The
		/// fifth starts a new column right of the first, level with its top, and the sixth sits
		/// below the fifth.
		/// </summary>
		[Fact]
		public void SwimlaneEngineFillsLanesOfFourThenStartsTheNextLane()
		{
			var page = NewPage();
			var chain = new List<Element>();
			for (int i = 0; i < 6; i++)
				chain.Add(Box(page, 10 + i, 10 + i));
			for (int i = 1; i < 6; i++)
				Connect(page, chain[i - 1], chain[i]);
			page.LayoutStyle = "Swimlane";
			page.LayoutEngine.LayoutElements();

			AssertNoOverlap(chain.ToArray());
			for (int i = 1; i < 4; i++)
			{
				Assert.Equal(Mm(chain[0].Bounds.Left), Mm(chain[i].Bounds.Left), 3);
				Assert.True(Mm(chain[i].Bounds.Top) > Mm(chain[i - 1].Bounds.Bottom));
			}
			Assert.True(Mm(chain[4].Bounds.Left) > Mm(chain[0].Bounds.Right));
			Assert.Equal(Mm(chain[0].Bounds.Top), Mm(chain[4].Bounds.Top), 3);
			Assert.Equal(Mm(chain[4].Bounds.Left), Mm(chain[5].Bounds.Left), 3);
			Assert.True(Mm(chain[5].Bounds.Top) > Mm(chain[4].Bounds.Bottom));
		}

		/// <summary>
		/// Three loose boxes and one connected pair. The pair starts 30 mm apart in x and 20 mm in
		/// y (41 - 11, 30 - 10), and those offsets must survive the layout.
		/// </summary>
		[Fact]
		public void EquallyDistributedEngineGridsSeparateGraphsKeepingEachGraphsShape()
		{
			var page = NewPage();
			var single1 = Box(page, 10, 10);
			var single2 = Box(page, 12, 11);
			var single3 = Box(page, 14, 12);
			var from = Box(page, 11, 10);
			var to = Box(page, 41, 30);
			Connect(page, from, to);
			page.LayoutStyle = "Equally Distributed";
			page.LayoutEngine.LayoutElements();

			AssertNoOverlap(single1, single2, single3, from, to);
			Assert.Equal(30, Mm(to.Bounds.Left) - Mm(from.Bounds.Left), 3);
			Assert.Equal(20, Mm(to.Bounds.Top) - Mm(from.Bounds.Top), 3);
			// Five boxes plus one connector, so the engine adds and removes no elements.
			Assert.Equal(6, page.Elements.Count);
			// two cells per row: the first two singles share a row, the third starts the next one
			Assert.Equal(Mm(single1.Bounds.Top), Mm(single2.Bounds.Top), 3);
			Assert.True(Mm(single3.Bounds.Top) > Mm(single1.Bounds.Bottom));
		}

		/// <summary>
		/// Builds the polyline from start, routing points and end. Each segment's millimetre
		/// bounding box must miss the wall; a horizontal or vertical segment gives a box of zero
		/// width or height.
		/// </summary>
		static void AssertRouteAvoids(ElementRoutingLine line, Rectangle2D wall)
		{
			var points = new List<Point2D> { line.StartPoint };
			points.AddRange(line.GetRoutingPoints());
			points.Add(line.EndPoint);
			for (int i = 1; i < points.Count; i++)
			{
				var segment = Rectangle2D.FromLTRB(
					System.Math.Min(Mm(points[i - 1].X), Mm(points[i].X)), System.Math.Min(Mm(points[i - 1].Y), Mm(points[i].Y)),
					System.Math.Max(Mm(points[i - 1].X), Mm(points[i].X)), System.Math.Max(Mm(points[i - 1].Y), Mm(points[i].Y)),
					MeasurementUnitType.Millimeter);
				Assert.False(Overlap(segment, wall), "segment " + i + " crosses the obstacle");
			}
		}

		/// <summary>
		/// The 10 x 50 mm wall spans x 60 to 70 and y 30 to 80. It stands across the line between
		/// the box centres at (20, 55) and (120, 55), so the route needs bends.
		/// </summary>
		[Theory]
		[InlineData("Minimal Bending")]
		[InlineData("Shortest Path")]
		public void RoutingConnectorGoesAroundAnObstacleAndFollowsAMovedElement(string style)
		{
			var page = NewPage();
			page.RoutingStyle = style;
			var from = Box(page, 10, 50);
			var to = Box(page, 110, 50);
			var wall = new ElementRectangle(new Rectangle2D(60, 30, 10, 50, MeasurementUnitType.Millimeter));
			page.Elements.Add(wall);
			var line = (RoutingConnector)Connect(page, from, to, new RoutingConnector(from.Bounds.Center, to.Bounds.Center));

			Assert.NotEmpty(line.GetRoutingPoints());
			AssertRouteAvoids(line, wall.Bounds);

			// The connector's end follows the moved box without another call, and the new route
			// must still avoid the wall.
			to.Location = new Point2D(120, 100, MeasurementUnitType.Millimeter);
			Assert.Equal(120, Mm(line.EndPoint.X), 3);
			Assert.Equal(100, Mm(line.EndPoint.Y), 3);
			AssertRouteAvoids(line, wall.Bounds);
		}

		/// <summary>
		/// The engine-wide Stiffness and Repulsion are set to 0. Per-element ExtendedProperties
		/// give 1.0 to each box's Repulsion and each connector's Stiffness, and the layout must
		/// still separate the boxes.
		/// </summary>
		[Fact]
		public void SpringEngineWithZeroEngineForcesLaysOutWithTheElementForces()
		{
			var page = NewPage();
			var boxes = new Element[] { Box(page, 5, 5), Box(page, 6, 6), Box(page, 7, 5), Box(page, 8, 7) };
			var connectors = new[] { Connect(page, boxes[0], boxes[1]), Connect(page, boxes[0], boxes[2]), Connect(page, boxes[2], boxes[3]) };
			page.LayoutStyle = "Spring";
			var engine = (SpringLayoutEngine)page.LayoutEngine;
			engine.Stiffness = 0;
			engine.Repulsion = 0;
			foreach (var box in boxes)
				box.ExtendedProperties["Repulsion"] = 1.0;
			foreach (var connector in connectors)
				connector.ExtendedProperties["Stiffness"] = 1.0;

			engine.LayoutElements();

			AssertNoOverlap(boxes);
		}

		/// <summary>
		/// The root is 60 mm wide, the parent 50 mm, and the rest 10 x 10 mm. With Far alignment
		/// and Row arrangement, each parent's right edge must equal the rightmost right edge among
		/// its children.
		/// </summary>
		[Fact]
		public void TreeEngineAlignsEachParentWithTheFarEdgeOfItsChildren()
		{
			var page = NewPage();
			var root = Box(page, 5, 5, 60);
			var parent = Box(page, 5, 5, 50);
			var sibling = Box(page, 10, 8, 10, 10);
			var first = Box(page, 12, 9, 10, 10);
			var second = Box(page, 14, 10, 10, 10);
			var leaf = Box(page, 14, 10, 10, 10);
			Connect(page, root, parent);
			Connect(page, root, sibling);
			Connect(page, parent, first);
			Connect(page, parent, second);
			Connect(page, sibling, leaf);
			page.LayoutStyle = "Tree";
			var engine = (TreeLayoutEngine)page.LayoutEngine;
			engine.ParentAlignment = ParentAlignment.Far;
			engine.ChildrenArrangement = ChildrenArrangementType.Row;

			engine.LayoutElements();

			Assert.Equal(Mm(parent.Bounds.Right), System.Math.Max(Mm(first.Bounds.Right), Mm(second.Bounds.Right)), 3);
			Assert.Equal(Mm(root.Bounds.Right), System.Math.Max(Mm(parent.Bounds.Right), Mm(sibling.Bounds.Right)), 3);
			AssertNoOverlap(root, parent, sibling, first, second, leaf);
		}

		/// <summary>
		/// Boss's ParentID of 0 matches no row, and the asserts expect Boss as the root. TextFormat
		/// "{Name}" makes each element's text its Name column.
		/// </summary>
		[Fact]
		public void TreeGeneratorBuildsAndLaysOutAnOrgChartFromATable()
		{
			var table = new DataTable();
			table.Columns.Add("ID", typeof(int));
			table.Columns.Add("ParentID", typeof(int));
			table.Columns.Add("Name", typeof(string));
			table.Rows.Add(1, 0, "Boss");
			table.Rows.Add(2, 1, "Ann");
			table.Rows.Add(3, 1, "Bob");
			table.Rows.Add(4, 2, "Cid");
			var generator = new TreeGenerator { DataSource = table, TextFormat = "{Name}" };

			Document document = generator.GenerateAndLayout("Tree");

			var byText = new Dictionary<string, Element>();
			int connectors = 0;
			// Connectors are counted and checked for both plugs. Every other element is indexed by
			// its text: three links for four rows.
			foreach (Element element in document.Pages[0].Elements)
				if (element is RoutingConnector)
				{
					connectors++;
					Assert.NotNull(element.PlugPoints[0].ConnectedTo);
					Assert.NotNull(element.PlugPoints[1].ConnectedTo);
				}
				else
					byText[element.Text] = element;
			Assert.Equal(3, connectors);
			Assert.Equal(new[] { "Ann", "Bob", "Boss", "Cid" }, new SortedSet<string>(byText.Keys));
			Assert.True(Mm(byText["Ann"].Bounds.Top) > Mm(byText["Boss"].Bounds.Bottom));
			Assert.Equal(Mm(byText["Ann"].Bounds.Top), Mm(byText["Bob"].Bounds.Top), 3);
			Assert.True(Mm(byText["Cid"].Bounds.Top) > Mm(byText["Ann"].Bounds.Bottom));
			// The generator keeps its nodes after generating, so node 2's parent leads back to the
			// Boss element on the page.
			Assert.Same(byText["Boss"], generator.GetNodeFromId(2).Parent.Element);
			AssertNoOverlap(new List<Element>(byText.Values).ToArray());
		}

		[Fact]
		public void TreeGeneratorTakesChildRowsBeforeTheirParentAndRefusesDuplicateIds()
		{
			var table = new DataTable();
			table.Columns.Add("ID", typeof(int));
			table.Columns.Add("ParentID", typeof(int));
			// The child row with ID 2 comes before its parent row 1.
			table.Rows.Add(2, 1);
			table.Rows.Add(1, 0);
			table.Rows.Add(3, 1);
			Document document = new TreeGenerator { DataSource = table }.GenerateAndLayout("Hierarchical");
			// Three boxes plus two connectors make five elements.
			Assert.Equal(5, document.Pages[0].Elements.Count);

			// Adding a second row with ID 3 makes GenerateAndLayout return null rather than throw.
			table.Rows.Add(3, 2);
			Assert.Null(new TreeGenerator { DataSource = table }.GenerateAndLayout("Tree"));
		}

		[Fact]
		public void EquallyDistributedEngineLeavesAPageOfHiddenElementsAlone()
		{
			// With every element hidden, the engine must leave both boxes at their starting left
			// edges, 10 and 50 mm.
			var page = NewPage();
			var first = Box(page, 10, 10);
			var second = Box(page, 50, 30);
			first.Visible = false;
			second.Visible = false;
			page.LayoutStyle = "Equally Distributed";
			page.LayoutEngine.LayoutElements();

			Assert.Equal(10, Mm(first.Bounds.Left), 3);
			Assert.Equal(50, Mm(second.Bounds.Left), 3);
		}

		public class Person
		{
			public int ID { get; set; }
			/// <summary>
			/// Nullable, so the root record can carry a null parent.
			/// </summary>
			public int? ParentID { get; set; }
			public string Name { get; set; }
		}

		[Fact]
		public void TreeGeneratorTakesARecordWithANullParentAsTheRoot()
		{
			var people = new List<Person>
			{
				new Person { ID = 1, ParentID = null, Name = "Boss" },
				new Person { ID = 2, ParentID = 1, Name = "Ann" },
				new Person { ID = 3, ParentID = 1, Name = "Bob" },
			};
			// For plain objects, MemberID and MemberParentID name the properties that hold the
			// identifier and the parent link.
			var generator = new TreeGenerator { DataSource = people, MemberID = "ID", MemberParentID = "ParentID", TextFormat = "{Name}" };

			Document document = generator.GenerateAndLayout("Tree");

			Assert.NotNull(document);
			// Three boxes and two connectors, with the null-parent record as root.
			Assert.Equal(5, document.Pages[0].Elements.Count);
			Assert.Equal("Boss", generator.GetNodeFromId(2).Parent.Element.Text);
		}
	}
}
