/*
 * Xunit tests that pin the expected behavior of element styles, geometry, layers, groups, combined
 * shapes, extended properties and event bags. Most tests build a fresh document with one page
 * through NewPage and add millimeter rectangles through AddBox. They then change one thing and
 * read values back through the public API. Lengths are compared in millimeters to three decimal
 * places through AssertNear. One test also reads the static style bag register of StyleBagManager
 * by reflection.
 */
using System.ComponentModel;
using System.Drawing;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using Xunit;

namespace IxdaLio.DrariRix.Tests
{
    public class StyleElementTests
    {
        /// <summary>
        /// Unit for all lengths the tests build, so every expected number reads directly as
        /// millimeters.
        /// </summary>
        const MeasurementUnitType Mm = MeasurementUnitType.Millimeter;

        /// <summary>
        /// The page is put into a new document's Pages; the tests then reach the document, its
        /// Styles and its DefaultStyle through page.Document.
        /// </summary>
        static Page NewPage()
        {
            var document = new Document();
            var page = new Page();
            document.Pages.Add(page);
            return page;
        }

        /// <summary>
        /// The rectangle is given as x, y, width and height in millimeters; AddBox(page, 10, 10,
        /// 40, 20) spans x 10 to 50 and y 10 to 30.
        /// </summary>
        static ElementRectangle AddBox(Page page, double x, double y, double width, double height)
        {
            var box = new ElementRectangle(new Rectangle2D(x, y, width, height, Mm));
            page.Elements.Add(box);
            return box;
        }

        /// <summary>
        /// Both sides are compared in millimeters, and precision 3 rounds to three decimal places,
        /// so a reading of 50.0004 passes against 50 while 50.01 fails.
        /// </summary>
        static void AssertNear(double expected, MeasurementUnit actual)
        {
            Assert.Equal(expected, MeasurementUnit.ConvertValue(actual, Mm), 3);
        }

        [Fact]
        public void DocumentStyleIsInheritedAndOverriddenLocally()
        {
            var page = NewPage();
            var document = page.Document;
            var first = AddBox(page, 10, 10, 40, 20);
            var second = AddBox(page, 60, 10, 40, 20);

            // Both boxes report red, so an element style reads any value it does not set from the
            // document default.
            document.DefaultStyle.FillProperties.Color = Color.Red;
            Assert.Equal(Color.Red, first.Style.FillProperties.Color);
            Assert.Equal(Color.Red, second.Style.FillProperties.Color);

            // A local value turns the element's share into its own style, based where the shared one is.
            first.Style.FillProperties.Color = Color.Blue;
            // The test expects the local write to leave first with no shared style.
            Assert.Null(first.Style.SharedStyle);
            Assert.Equal(Color.Blue, first.Style.FillProperties.Color);
            Assert.Equal(Color.Red, second.Style.FillProperties.Color);
            // The default stays red, so the write on first did not go through to the shared style.
            Assert.Equal(Color.Red, document.DefaultStyle.FillProperties.Color);

            // Both boxes turn green, including first after it left its share, while first keeps
            // its local blue fill because a local value hides the base.
            document.Styles["Normal"].OutlineProperties.Color = Color.Green;
            Assert.Equal(Color.Green, first.Style.OutlineProperties.Color);
            Assert.Equal(Color.Green, second.Style.OutlineProperties.Color);
            Assert.Equal(Color.Blue, first.Style.FillProperties.Color);
        }

        [Fact]
        public void NamedStyleChangeReachesTheElementsBasedOnIt()
        {
            var page = NewPage();
            var document = page.Document;
            // Warning is based on Normal and registered under its name, so it inherits whatever
            // Normal sets.
            var warning = new Style("Warning", document.Styles["Normal"]);
            document.Styles["Warning"] = warning;
            var first = AddBox(page, 10, 10, 40, 20);
            var second = AddBox(page, 60, 10, 40, 20);
            // Both element styles get the same base, so a later change on warning reaches both
            // without touching them.
            first.Style.BaseStyle = warning;
            second.Style.BaseStyle = warning;

            warning.TextProperties.Color = Color.Orange;
            Assert.Equal(Color.Orange, first.Style.TextProperties.Color);
            Assert.Equal(Color.Orange, second.Style.TextProperties.Color);

            // Values the named style does not set come from its own base style.
            document.Styles["Normal"].OutlineProperties.Color = Color.Purple;
            Assert.Equal(Color.Purple, first.Style.OutlineProperties.Color);
        }

        [Fact]
        public void ClearingALocalValueFallsBackToTheBaseStyle()
        {
            var page = NewPage();
            var box = AddBox(page, 10, 10, 40, 20);
            var normal = page.Document.Styles["Normal"];
            normal.FillProperties.Color = Color.Red;
            box.Style.FillProperties.Color = Color.Blue;
            box.Style.OutlineProperties.Color = Color.Blue;

            // Clearing the fill's local value lets the fill read red from Normal again, while the
            // outline's local blue stays.
            box.Style.FillProperties.ClearLocalValue();
            Assert.Equal(Color.Red, box.Style.FillProperties.Color);
            Assert.Equal(Color.Blue, box.Style.OutlineProperties.Color);

            // ResetStyle drops every local value, so the outline then matches whatever Normal
            // gives.
            box.ResetStyle();
            Assert.False(box.Style.HasLocalValue);
            Assert.Equal(normal.OutlineProperties.Color, box.Style.OutlineProperties.Color);
        }

        [Fact]
        public void SavedElementKeepsItsLocalValuesAndNamedBaseStyle()
        {
            var page = NewPage();
            var warning = new Style("Warning", page.Document.Styles["Normal"]);
            warning.TextProperties.Color = Color.Orange;
            page.Document.Styles["Warning"] = warning;
            var box = AddBox(page, 10, 10, 40, 20);
            box.Style.BaseStyle = warning;
            box.Style.FillProperties.Color = Color.Blue;

            // Position is set back to 0 after saving, so the load reads from the first byte
            // written.
            var stream = new System.IO.MemoryStream();
            page.Document.SaveDocument(stream);
            stream.Position = 0;
            var loaded = Document.LoadDocument(stream);
            var style = loaded.Pages[0].Elements[0].Style;
            Assert.Equal(Color.Blue, style.FillProperties.Color);
            Assert.Equal(Color.Orange, style.TextProperties.Color);
            // The orange text is not stored as a local value; the change on the loaded Warning
            // reaching the element shows that the link to the named base style is rebuilt on load.
            Assert.False(style.TextProperties.HasLocalValue);

            loaded.Styles["Warning"].TextProperties.Color = Color.Teal;
            Assert.Equal(Color.Teal, style.TextProperties.Color);
        }

        [Fact]
        public void DisposedDocumentLeavesTheStyleBagRegister()
        {
            var document = new Document();
            var bag = document.Styles;
            // Reads the non-public static StyleBags list of StyleBagManager by reflection, since
            // the test has no public way to list the registered bags.
            var register = (System.Collections.ArrayList)typeof(StyleBagManager).GetField("StyleBags", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            // GetStyleBag maps a style back to the bag that holds it, which shows the bag is
            // registered before Dispose.
            Assert.Same(bag, StyleBagManager.GetStyleBag(bag["Normal"]));
            document.Dispose();
            // The static list is locked while ToArray takes a snapshot for the check.
            lock (register)
                Assert.DoesNotContain(bag, register.ToArray());
        }

        [Fact]
        public void StyleChangeEventBubblesUpToTheStyle()
        {
            var style = new Style("Plain");
            string changed = null;
            // The test expects e.Source.Name to be "Color", the leaf property changed inside
            // OutlineProperties, with the event raised on the style itself.
            style.ValueChanged += (sender, e) => changed = e.Source.Name;
            style.OutlineProperties.Color = Color.Red;
            Assert.Equal("Color", changed);

            // The clone compares equal at first and differs after its outline changes, so it holds
            // its own values rather than the original's.
            var copy = (Style)style.Clone();
            Assert.True(copy.CompareValue(style));
            copy.OutlineProperties.Color = Color.Black;
            Assert.False(copy.CompareValue(style));
        }

        [Fact]
        public void StyleCannotBeBasedOnItselfOrADescendant()
        {
            var root = new Style("Root");
            var child = new Style("Child", root);
            // A share created from child also counts as a descendant of root; each of the three
            // assignments must throw and leave root without a base.
            var share = child.CreateShare("Share");
            Assert.Throws<System.ArgumentException>(() => root.BaseStyle = root);
            Assert.Throws<System.ArgumentException>(() => root.BaseStyle = child);
            Assert.Throws<System.ArgumentException>(() => root.BaseStyle = share);
            Assert.Null(root.BaseStyle);
        }

        [Fact]
        public void GeometryIsSetAndReadBack()
        {
            var page = NewPage();
            var box = AddBox(page, 10, 10, 40, 20);

            box.Location = new Point2D(50, 60, Mm);
            AssertNear(50, box.Location.X);
            AssertNear(60, box.Location.Y);

            box.Size = new Size2D(30, 10, Mm);
            AssertNear(30, box.Width);
            AssertNear(10, box.Height);

            // The angle is set and read back in degrees.
            box.Angle = new Angle(90, AngleUnitType.Degree);
            Assert.Equal(90, Angle.ConvertValue(box.Angle, AngleUnitType.Degree), 3);
            // Turned by a quarter, the box is 10 wide and 30 high around its pin point.
            AssertNear(10, box.Bounds.Width);
            AssertNear(30, box.Bounds.Height);
            // Location.X stays at 50 after the turn, so rotation does not move the location.
            AssertNear(50, box.Location.X);

            box.Visible = false;
            Assert.False(box.Visible);
            // Hiding the box does not take it off the page; its Container is still the page.
            Assert.Same(page, box.Container);
        }

        [Fact]
        public void ElementLayersAndLayerElementsStayInStep()
        {
            var page = NewPage();
            var box = AddBox(page, 10, 10, 40, 20);
            var layer = new Layer();
            page.Layers.Add(layer);

            // Adding the layer on the element side makes the layer list the element as well.
            box.Layers.Add(layer);
            Assert.True(layer.Elements.Contains(box));

            // Turning off the layer's "Screen" visibility hides the box, and removing the layer
            // shows it again, so Visible follows the box's layers.
            layer.RenderVisibility["Screen"] = false;
            Assert.False(box.Visible);

            box.Layers.Remove(layer);
            Assert.False(layer.Elements.Contains(box));
            Assert.True(box.Visible);
        }

        [Fact]
        public void ElementSetAtAnIndexIsFoundByItsNameInsteadOfTheOldOne()
        {
            var page = NewPage();
            var box = AddBox(page, 10, 10, 40, 20);
            box.Name = "Old";
            var ellipse = new ElementEllipse(new Rectangle2D(80, 10, 30, 30, Mm));
            ellipse.Name = "New";

            // After replacing by index, a lookup by the new name finds the ellipse and a lookup by
            // the old name returns null rather than throwing.
            page.Elements[0] = ellipse;

            Assert.Same(ellipse, page.Elements["New"]);
            Assert.Null(page.Elements["Old"]);
        }

        [Fact]
        public void LockedLayerRefusesTheElementOnBothSides()
        {
            var page = NewPage();
            var box = AddBox(page, 10, 10, 40, 20);
            var layer = new Layer();
            page.Layers.Add(layer);
            layer.Locked = true;

            // Adding a locked layer throws, and neither side lists the other afterwards, so the
            // two lists stay in step on failure.
            Assert.ThrowsAny<System.Exception>(() => box.Layers.Add(layer));
            Assert.False(box.Layers.Contains(layer));
            Assert.False(layer.Elements.Contains(box));
        }

        [Fact]
        public void MoveFallsBackToTheAxisTheProtectionAllows()
        {
            var page = NewPage();
            var box = AddBox(page, 10, 10, 40, 20);
            var start = box.Location;
            // LocationY protection blocks vertical moves, so a move of 5 mm on both axes ends at
            // start.X + 5 with Y still at start.Y.
            box.Behavior.Protection = Protection.LocationY;

            box.Location = new Point2D(start.X + new MeasurementUnit(5, Mm), start.Y + new MeasurementUnit(5, Mm));
            AssertNear(MeasurementUnit.ConvertValue(start.X, Mm) + 5, box.Location.X);
            AssertNear(MeasurementUnit.ConvertValue(start.Y, Mm), box.Location.Y);
        }

        [Fact]
        public void GroupMovesAndResizesItsChildren()
        {
            var page = NewPage();
            var first = AddBox(page, 10, 10, 20, 20);
            var second = AddBox(page, 50, 30, 20, 20);
            // The boxes span x 10 to 70 and y 10 to 50, so the group is 60 by 40.
            var group = ElementFunctionality.GroupElements(new SimpleElementCollection(new Element[] { first, second }));

            Assert.Equal(2, group.Elements.Count);
            Assert.Same(group, first.Container);
            AssertNear(60, group.Size.Width);
            AssertNear(40, group.Size.Height);

            group.Move(new MeasurementUnit(5, Mm), new MeasurementUnit(10, Mm));
            // Child bounds are relative to the container, so ContainerToWorld gives page
            // coordinates; after the move by (5, 10), second sits at world 55, 40.
            var world = CoordinateConverter.ContainerToWorld(second, second.Bounds).Bounds;
            AssertNear(55, world.X);
            AssertNear(40, world.Y);

            // Resizing to 120 by 80 doubles both axes, so second's 20 by 20 becomes 40 by 40.
            group.Size = new Size2D(120, 80, Mm);
            world = CoordinateConverter.ContainerToWorld(second, second.Bounds).Bounds;
            AssertNear(40, world.Width);
            AssertNear(40, world.Height);
        }

        [Fact]
        public void GroupBoundsFollowItsMembersAndTwoMembersDissolve()
        {
            var page = NewPage();
            var first = AddBox(page, 10, 10, 20, 20);
            var second = AddBox(page, 40, 10, 20, 20);
            var third = AddBox(page, 80, 30, 20, 20);
            // The boxes span x 10 to 100, so the group is 90 wide.
            var group = ElementFunctionality.GroupElements(new SimpleElementCollection(new Element[] { first, second, third }));
            AssertNear(90, group.Size.Width);

            // Removing third leaves x 10 to 60 and y 10 to 30, so the group shrinks to 50 by 20
            // and third returns to the page.
            ElementFunctionality.RemoveElementFromGroup(third);
            Assert.Equal(2, group.Elements.Count);
            Assert.Same(page, third.Container);
            AssertNear(50, group.Size.Width);
            AssertNear(20, group.Size.Height);

            // Taking one of two members out dissolves the group.
            ElementFunctionality.RemoveElementFromGroup(second);
            // Once second leaves, the group has no container and first returns to the page at its
            // unchanged world X of 10.
            Assert.Null(group.Container);
            Assert.Same(page, first.Container);
            AssertNear(10, CoordinateConverter.ContainerToWorld(first, first.Bounds).Bounds.X);
        }

        [Fact]
        public void ShapeHoldsCombinedPrimitivesAndScalesThem()
        {
            var page = NewPage();
            var first = AddBox(page, 10, 10, 20, 20);
            var second = AddBox(page, 50, 10, 20, 20);
            // The two boxes become two primitives spanning x 10 to 70, 60 wide; stretching to 120
            // doubles each primitive, so the second's 20 becomes 40.
            var shape = ElementFunctionality.CombineElements(new SimpleElementCollection(new Element[] { first, second }));

            Assert.Equal(2, shape.Primitives.Count);
            AssertNear(60, shape.Size.Width);
            shape.Size = new Size2D(120, 20, Mm);
            AssertNear(120, shape.Bounds.Width);
            AssertNear(40, shape.Primitives[1].Geometry.Bounds.Width);
        }

        [Fact]
        public void ExtendedPropertiesAreStoredAndCopiedWithTheElement()
        {
            var page = NewPage();
            var box = AddBox(page, 10, 10, 40, 20);
            string changed = null;
            // The event reports the key of the extended property that changed.
            box.ExtendedPropertyChanged += (sender, e) => changed = e.PropertyName;

            box.ExtendedProperties["Owner"] = "Ann";
            Assert.Equal("Owner", changed);
            Assert.Equal("Ann", box.ExtendedProperties["Owner"]);

            // The clone gets the extended properties; removing the key from the original leaves
            // the copy's value, and a missing key reads as null.
            var copy = (Element)box.Clone();
            Assert.Equal("Ann", copy.ExtendedProperties["Owner"]);

            box.ExtendedProperties.Remove("Owner");
            Assert.Null(box.ExtendedProperties["Owner"]);
            Assert.Equal("Ann", copy.ExtendedProperties["Owner"]);
        }

        [Fact]
        public void EventHandlersAreAddedAndRemovedThroughTheEventBag()
        {
            var page = NewPage();
            var box = AddBox(page, 10, 10, 40, 20);
            int calls = 0;
            // Only "Text" changes are counted; after the handler is removed, the second assignment
            // must not count, so calls ends at 1.
            PropertyChangedEventHandler handler = (sender, e) => { if (e.PropertyName == "Text") calls++; };
            box.PropertyChanged += handler;
            box.Text = "one";
            box.PropertyChanged -= handler;
            box.Text = "two";
            Assert.Equal(1, calls);
        }

        [Fact]
        public void EventBagChainsHandlersAndDropsTheEmptyName()
        {
            var bag = new EventBag();
            int calls = 0;
            // Both handlers are chained under "Click", so one call adds 1 and 10 for a total of
            // 11; removing one keeps the name, and removing the last drops it so the indexer
            // returns null.
            System.EventHandler one = (s, e) => calls += 1, ten = (s, e) => calls += 10;
            bag.AddHandler("Click", one);
            bag.AddHandler("Click", ten);
            ((System.EventHandler)bag["Click"])(null, System.EventArgs.Empty);
            Assert.Equal(11, calls);
            bag.RemoveHandler("Click", one);
            Assert.True(bag.HasEventHandler("Click"));
            bag.RemoveHandler("Click", ten);
            Assert.False(bag.HasEventHandler("Click"));
            Assert.Null(bag["Click"]);
        }

        [Fact]
        public void MergeWithoutParentKeepsTheSourceOfTheInheritingProperty()
        {
            // first inherits Dot from source; merging it with a property built from a name only
            // and a null parent still yields Dot, so the source link survives the merge.
            var source = new StyleLineDashStyle("DashStyle", LineDashStyle.Dot);
            var first = new StyleLineDashStyle("DashStyle", source);
            var merged = first.Merge(new StyleLineDashStyle("DashStyle"), null);
            Assert.Equal(LineDashStyle.Dot, merged.Current);
        }
    }
}
