using System;
using System.Drawing;
using System.IO;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using Path = System.IO.Path;
using IxdaLio.DrariRix.Host;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Searching;

namespace IxdaLio.DrariRix.Example
{
    /// <summary>
    /// The library's short example, run as a user of the library would: it builds a document, lays its
    /// page out, saves and loads it, renders the loaded page to a PNG file and searches it.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string outputFolder = args.Length > 0 ? args[0] : "out";
            Directory.CreateDirectory(outputFolder);

            // A document with a page, a style and a few elements of different kinds.
            Document document = new Document();
            Page page = new Page(MeasurementUnitType.Millimeter);
            document.Pages.Add(page);
            Style highlight = new Style("Highlight", document.Styles["Normal"]);
            highlight.FillProperties.Color = Color.LightSkyBlue;
            document.Styles["Highlight"] = highlight;

            Element root = AddElement(page, new ElementRectangle(new Rectangle2D(60, 10, 40, 20, MeasurementUnitType.Millimeter)), "Root");
            root.Style = highlight;
            Element left = AddElement(page, new ElementEllipse(new Rectangle2D(15, 15, 30, 20, MeasurementUnitType.Millimeter)), "Left");
            Element right = AddElement(page, new ElementRectangle(new Rectangle2D(20, 20, 30, 20, MeasurementUnitType.Millimeter)), "Right");
            Console.WriteLine("Created a document with {0} elements on page '{1}'", page.Elements.Count, page.Name);

            // Routing connectors from the root to its two children.
            Connect(page, root, left);
            Connect(page, root, right);
            Console.WriteLine("Connected the elements: {0} elements on the page", page.Elements.Count);

            // Automatic tree layout.
            page.LayoutStyle = "Tree";
            page.LayoutEngine.LayoutElements();
            Console.WriteLine("Laid out as a tree: Root at {0}, Left at {1}, Right at {2}",
                root.Location, left.Location, right.Location);

            // Save and load back.
            string documentFile = Path.Combine(outputFolder, "example.diagram");
            document.SaveDocument(documentFile);
            Document loaded = Document.LoadDocument(documentFile);
            Page loadedPage = loaded.Pages[0];
            Console.WriteLine("Saved {0} ({1} bytes) and loaded it back: {2} elements", documentFile,
                new FileInfo(documentFile).Length, loadedPage.Elements.Count);

            // Render the loaded page through the image render device.
            string pngFile = Path.Combine(outputFolder, "example.png");
            PageImageRenderer.RenderToPng(loadedPage, pngFile);
            Console.WriteLine("Rendered the loaded page to {0}", pngFile);

            // Search the loaded document by name.
            int found = loaded.MatchCount(new SearchForName("Right"));
            Console.WriteLine("Searched the loaded document for 'Right': {0} found", found);
            return found == 1 ? 0 : 1;
        }

        private static Element AddElement(Page page, Element element, string name)
        {
            element.Name = name;
            element.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.InputOutput, ElementPointPositionType.MiddleCenter));
            page.Elements.Add(element);
            return element;
        }

        private static void Connect(Page page, Element from, Element to)
        {
            RoutingConnector connector = new RoutingConnector();
            page.Elements.Add(connector);
            if (!ElementFunctionality.ConnectElements(connector, from, to))
                throw new InvalidOperationException("Could not connect " + from.Name + " to " + to.Name);
        }
    }
}
