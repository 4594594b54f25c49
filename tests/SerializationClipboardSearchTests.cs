/*
 * Tests the structured archives and document storage, loading of damaged or foreign data,
 * clipboard copy and paste of elements, layers and pages, and element search. The storage tests
 * write into a MemoryStream, close the storage, then reopen a copy of the bytes with a new
 * storage, so reading never sees writer state. The clipboard tests run their bodies on an STA
 * thread through OnSta and share the process clipboard, hence the collection that turns off
 * parallel runs. The search tests build one page of four named elements and compare the names
 * found with expected strings.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Clipboard;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Library;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.DrariRix.Searching;
using IxdaLio.Serialization;
using Xunit;

namespace IxdaLio.DrariRix.Tests
{
    // An element whose type is renamed in a saved file, as if its assembly had lost it.
    public class GoneBox : ElementRectangle
    {
        /// <summary>
        /// Lets tests place the element directly on a page.
        /// </summary>
        public GoneBox(Rectangle2D bounds) : base(bounds) { }
        /// <summary>
        /// Passes the archive to ElementRectangle, so the stored rectangle state is read by the
        /// base class.
        /// </summary>
        protected GoneBox(StructuredDeserializationArchive archive) : base(archive) { }
    }

    // A settings object a user saves with XmlSerializer, holding a RenderVisibility among other values.
    public class VisibilitySettings
    {
        /// <summary>
        /// A public field, so XmlSerializer writes it; declared before Name, it is written ahead of
        /// Name. The test checks that Name still reads back after it.
        /// </summary>
        public RenderVisibility Visibility;
        public string Name;
    }

    /// <summary>
    /// Test classes in this collection never run in parallel with other tests, which keeps
    /// clipboard contents from being overwritten mid-test.
    /// </summary>
    [CollectionDefinition("Clipboard", DisableParallelization = true)]
    public class ClipboardCollection { }

    // One class, kept apart from the other test classes: its clipboard is the process's.
    [Collection("Clipboard")]
    public class SerializationClipboardSearchTests
    {
        /// <summary>
        /// Shorthand for a millimetre rectangle.
        /// </summary>
        static Rectangle2D R(double x, double y, double w, double h) { return new Rectangle2D(x, y, w, h, MeasurementUnitType.Millimeter); }

        /// <summary>
        /// An empty stream gets a new storage with 512 and 128 passed to CreateStorage; a stream
        /// with data is opened as an existing storage. The DocumentStorage goes back to the caller,
        /// who closes it once writing is done.
        /// </summary>
        static SerializationStorage NewStorage(MemoryStream stream, out DocumentStorage documentStorage)
        {
            documentStorage = new DocumentStorage();
            if (stream.Length == 0)
                documentStorage.CreateStorage(stream, 512, 128);
            else
                documentStorage.OpenStorage(stream);
            return new SerializationStorage(documentStorage);
        }

        /// <summary>
        /// Writes one value of each kind, then reads them back in the same order from a reopened
        /// copy.
        /// </summary>
        [Fact]
        public void ValuesAndObjectsComeBackThroughTheArchivesAndTheStorage()
        {
            var stream = new MemoryStream();
            var storage = NewStorage(stream, out var documentStorage);
            var id = Guid.NewGuid();
            var file = storage.RootFolder.CreateFile("Values");
            var writer = new StructuredSerializationArchive(file.Stream, new SerializationArchiveContext(storage, null, SerializationMethod.Undefined));
            writer.WriteVersion(1, 2, 0, 3);
            writer.Write(true); writer.Write(42); writer.Write(1L << 40); writer.Write(2.5); writer.Write("héllo"); writer.Write((string)null);
            // The same hashed string is written twice, and both reads must give the full text.
            writer.WriteHashedString("same"); writer.WriteHashedString("same");
            writer.Write(id); writer.Write(Color.Red); writer.Write(Color.FromArgb(10, 20, 30, 40)); writer.Write(typeof(Page));
            writer.WriteObject(null); writer.WriteObject(7); writer.WriteObject(DayOfWeek.Friday);
            writer.WriteObject(new PageSize(new Size2D(100, 50, MeasurementUnitType.Millimeter), new Scale(1, 2)));
            file.Close();
            documentStorage.Close();

            // ToArray copies the written bytes, so the reader works on a fresh stream.
            stream = new MemoryStream(stream.ToArray());
            storage = NewStorage(stream, out documentStorage);
            var reader = new StructuredDeserializationArchive(storage.RootFolder.OpenFile("Values").Stream, new SerializationArchiveContext(storage, null, SerializationMethod.Undefined));
            // ReadVersion, given the same four numbers, returns the stored version.
            Assert.Equal(DottedVersion.BuildVersion(1, 2, 0, 3), reader.ReadVersion(1, 2, 0, 3));
            Assert.True(reader.ReadBoolean());
            Assert.Equal(42, reader.ReadInt32());
            Assert.Equal(1L << 40, reader.ReadInt64());
            Assert.Equal(2.5, reader.ReadDouble());
            Assert.Equal("héllo", reader.ReadString());
            // A null string comes back as null, not as an empty string.
            Assert.Null(reader.ReadString());
            Assert.Equal("same", reader.ReadHashedString());
            Assert.Equal("same", reader.ReadHashedString());
            Assert.Equal(id, reader.ReadGuid());
            Assert.Equal(Color.Red, reader.ReadColor());
            // Compared through ToArgb, so only the four channel values count, not Color's name or
            // state.
            Assert.Equal(Color.FromArgb(10, 20, 30, 40).ToArgb(), reader.ReadColor().ToArgb());
            Assert.Equal(typeof(Page), reader.ReadType());
            Assert.Null(reader.ReadObject());
            Assert.Equal(7, reader.ReadObject());
            Assert.Equal(DayOfWeek.Friday, reader.ReadObject());
            var size = Assert.IsType<PageSize>(reader.ReadObject());
            Assert.Equal(100, size.LogicalSize.Width.Millimeter, 3);
            Assert.Equal(new Scale(1, 2), size.Scale);
        }

        /// <summary>
        /// The bitmap is 20 wide and 10 tall. After a 90 degree rotation and a save and load, the
        /// image must be 10 x 20, so the stored data holds the rotated image.
        /// </summary>
        [Fact]
        public void RotatedImageIsSavedRotated()
        {
            var bytes = new MemoryStream();
            using (var bitmap = new Bitmap(20, 10))
                bitmap.Save(bytes, System.Drawing.Imaging.ImageFormat.Png);
            var descriptor = new ImageDescriptor(bytes.ToArray());
            descriptor.RotateFlip(RotateFlipType.Rotate90FlipNone);

            var stream = new MemoryStream();
            var storage = NewStorage(stream, out var documentStorage);
            var file = storage.RootFolder.CreateFile("Image");
            new StructuredSerializationArchive(file.Stream, new SerializationArchiveContext(storage, null, SerializationMethod.Undefined)).WriteObject(descriptor);
            file.Close();
            documentStorage.Close();

            storage = NewStorage(new MemoryStream(stream.ToArray()), out documentStorage);
            var reader = new StructuredDeserializationArchive(storage.RootFolder.OpenFile("Image").Stream, new SerializationArchiveContext(storage, null, SerializationMethod.Undefined));
            var loaded = Assert.IsType<ImageDescriptor>(reader.ReadObject());
            Assert.Equal(new Size(10, 20), loaded.Image.Size);
        }

        /// <summary>
        /// Saving one object into two files stores its data once, in a root file named by its
        /// ObjectId. Loading both files returns one instance.
        /// </summary>
        [Fact]
        public void ReferenceObjectIsStoredOnceAndLoadedAsOneInstance()
        {
            var stream = new MemoryStream();
            var storage = NewStorage(stream, out var documentStorage);
            var name = new SearchForName("Box");
            foreach (string file in new[] { "A", "B" })
            {
                var documentFile = storage.RootFolder.CreateFile(file);
                storage.SaveObject(documentFile.Stream, name);
                documentFile.Close();
            }
            Assert.Equal(new[] { "A", "B", name.ObjectId.ToString() }.OrderBy(n => n), storage.RootFolder.GetFiles().OrderBy(n => n));
            documentStorage.Close();

            storage = NewStorage(new MemoryStream(stream.ToArray()), out documentStorage);
            var first = storage.LoadObject(storage.RootFolder.OpenFile("A").Stream) as SearchForName;
            var second = storage.LoadObject(storage.RootFolder.OpenFile("B").Stream);
            Assert.Same(first, second);
            Assert.Equal("Box", first.Pattern);
            Assert.Equal(name.ObjectId, first.ObjectId);
        }

        [Fact]
        public void StructuredTemplateLoadsItsClippingPartOnlyWhenAsked()
        {
            var clipping = new ElementClipping();
            var box = new ElementRectangle(R(10, 10, 40, 20));
            box.Name = "Box";
            clipping.CopyElement(box);
            var template = new Template(clipping);
            template.Name = "Item";
            var stream = new MemoryStream();
            var storage = NewStorage(stream, out var documentStorage);
            var file = storage.RootFolder.CreateFile("Template");
            storage.SaveObject(file.Stream, template);
            file.Close();
            documentStorage.Close();

            // The first pass reads the clipping normally. The second deletes the clipping's file,
            // in the folder named by the template's ObjectId, before first touching
            // DocumentClipping.
            foreach (bool keepOpen in new[] { true, false })
            {
                storage = NewStorage(new MemoryStream(stream.ToArray()), out documentStorage);
                var loaded = (Template)storage.LoadObject(storage.RootFolder.OpenFile("Template").Stream);
                Assert.Equal("Item", loaded.Name);
                if (!keepOpen)
                {
                    // Part 2 was not read with part 1: once its file is gone it cannot be read any more.
                    storage.RootFolder.OpenFolder(loaded.ObjectId.ToString()).RemoveFile("Clipping");
                    Assert.ThrowsAny<Exception>(() => { var part = loaded.DocumentClipping; });
                    continue;
                }
                var element = Assert.Single(((ElementClipping)loaded.DocumentClipping).Elements.Cast<ElementClippingData>()).Element;
                Assert.Equal("Box", element.Name);
                Assert.Equal(R(10, 10, 40, 20), element.Bounds);
            }
        }

        /// <summary>
        /// Searches depth first: the files of a folder first, then its subfolders. It returns the
        /// first file whose bytes contain text, still open, for the caller to close; files that
        /// don't match are closed.
        /// </summary>
        static DocumentFile FindFileContaining(DocumentFolder folder, byte[] text)
        {
            foreach (string name in folder.GetFiles())
            {
                var file = folder.OpenFile(name);
                var bytes = new byte[file.Stream.Length];
                file.Stream.Read(bytes, 0, bytes.Length);
                if (IndexOf(bytes, text) >= 0)
                    return file;
                file.Close();
            }
            foreach (string name in folder.GetFolders())
            {
                var found = FindFileContaining(folder.OpenFolder(name), text);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Plain byte search returning the first start index, or -1. For example, text {2, 3} in
        /// {1, 2, 3} returns 1, and an empty text returns 0.
        /// </summary>
        static int IndexOf(byte[] bytes, byte[] text)
        {
            for (int i = 0, j = 0; i + text.Length <= bytes.Length; i++)
            {
                for (j = 0; j < text.Length && bytes[i + j] == text[j]; j++) { }
                if (j == text.Length)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// When the stored clipping holds only a version record, DocumentClipping is rebuilt from
        /// ElementType. The result is one ElementRectangle named "Rebuilt", the name given to the
        /// descriptor.
        /// </summary>
        [Fact]
        public void CustomTemplateWhoseStoredClippingIsDamagedIsRebuiltFromItsElementType()
        {
            var clipping = new ElementClipping();
            clipping.CopyElement(new ElementRectangle(R(10, 10, 40, 20)));
            var template = new Template(clipping);
            template.Name = "Item";
            template.ElementType = new CustomElementTypeDescriptor(typeof(ElementRectangle).Assembly.FullName, typeof(ElementRectangle).FullName, "Rebuilt");
            var stream = new MemoryStream();
            var storage = NewStorage(stream, out var documentStorage);
            var file = storage.RootFolder.CreateFile("Template");
            storage.SaveObject(file.Stream, template);
            file.Close();
            // Damage the stored clipping: only its version record is left.
            var folder = storage.RootFolder.OpenFolder(template.ObjectId.ToString());
            folder.RemoveFile("Clipping");
            file = folder.CreateFile("Clipping");
            new StructuredSerializationArchive(file.Stream, new SerializationArchiveContext(storage, null, SerializationMethod.Undefined)).WriteVersion(1, 0, 0, 0);
            file.Close();
            documentStorage.Close();

            storage = NewStorage(new MemoryStream(stream.ToArray()), out documentStorage);
            var loaded = (Template)storage.LoadObject(storage.RootFolder.OpenFile("Template").Stream);
            var element = Assert.Single(((ElementClipping)loaded.DocumentClipping).Elements.Cast<ElementClippingData>()).Element;
            Assert.IsType<ElementRectangle>(element);
            Assert.Equal("Rebuilt", element.Name);
        }

        /// <summary>
        /// A document with a GoneBox and an ellipse is saved. The stored GoneBox type name is then
        /// edited before the document is loaded again.
        /// </summary>
        [Fact]
        public void ElementOfAMissingTypeLoadsAsABrokenElementPlaceholder()
        {
            var document = new Document();
            var page = new Page();
            document.Pages.Add(page);
            page.Elements.Add(new GoneBox(R(20, 30, 40, 10)));
            page.Elements.Add(new ElementEllipse(R(80, 10, 30, 30)));
            var stream = new MemoryStream();
            document.SaveDocument(stream);

            // Rename the stored type inside the saved storage, through the storage itself.
            stream.Position = 0;
            // The document header is read first, and the storage is opened on the same stream
            // without rewinding.
            new DocumentStream().OpenDocumentForReading(stream);
            var documentStorage = new DocumentStorage();
            documentStorage.OpenStorage(stream);
            var storage = new SerializationStorage(documentStorage);
            // "Gone" and "Lost" have the same length, so overwriting the name keeps the file's
            // size and every later byte in place.
            byte[] oldName = Encoding.UTF8.GetBytes(typeof(GoneBox).FullName), newName = Encoding.UTF8.GetBytes(typeof(GoneBox).FullName.Replace("Gone", "Lost"));
            var file = FindFileContaining(storage.RootFolder, oldName);
            var bytes = new byte[file.Stream.Length];
            file.Stream.Position = 0;
            file.Stream.Read(bytes, 0, bytes.Length);
            // Only the first occurrence of the name is overwritten.
            Array.Copy(newName, 0, bytes, IndexOf(bytes, oldName), newName.Length);
            file.Stream.Position = 0;
            file.Stream.Write(bytes, 0, bytes.Length);
            file.Close();
            documentStorage.Close();

            stream.Position = 0;
            var loaded = Document.LoadDocument(stream).Pages[0];
            Assert.Equal(2, loaded.Elements.Count);
            // The unknown type loads as a BrokenElementPlaceholder that keeps its bounds, and the
            // ellipse after it still loads as itself.
            Assert.Equal("BrokenElementPlaceholder", loaded.Elements[0].GetType().Name);
            Assert.Equal(R(20, 30, 40, 10), loaded.Elements[0].Bounds);
            Assert.IsType<ElementEllipse>(loaded.Elements[1]);
        }

        [Fact]
        public void DamagedOrForeignStreamsAreRefused()
        {
            var stream = new MemoryStream();
            var storage = NewStorage(stream, out var documentStorage);
            storage.RootFolder.CreateFile("Data").Close();
            documentStorage.Close();
            var damaged = stream.ToArray();
            // Flips bit 0x40 of the third byte from the end of a valid storage.
            damaged[damaged.Length - 3] ^= 0x40;
            var header = new MemoryStream();
            new DocumentStream().OpenDocumentForWriting(header, "Some.File", DocumentDataSchema.Structured, DottedVersion.BuildVersion(1, 0, 0, 0), new StringDictionary());
            var damagedHeader = header.ToArray();
            damagedHeader[10] ^= 0x40;

            // Each failure gives its own message: a damaged storage differs from 64 zero bytes
            // with no storage at all.
            Assert.Equal("The document storage is damaged", Assert.Throws<InvalidDataException>(() => new DocumentStorage().OpenStorage(new MemoryStream(damaged))).Message);
            Assert.Equal("The stream holds no document storage", Assert.Throws<InvalidDataException>(() => new DocumentStorage().OpenStorage(new MemoryStream(new byte[64]))).Message);
            // A header with one flipped bit is refused.
            Assert.Throws<InvalidDataException>(() => new DocumentStream().OpenDocumentForReading(new MemoryStream(damagedHeader)));
            var raw = new DocumentStream();
            // Five arbitrary bytes are not refused; they are read as a raw file.
            raw.OpenDocumentForReading(new MemoryStream(new byte[] { 1, 2, 3, 4, 5 }));
            Assert.True(raw.IsRawFile);
        }

        [Theory]
        [InlineData(SerializationFormat.Binary)]
        [InlineData(SerializationFormat.Xml)]
        public void DiagramSerializationServicesRoundTripADocument(SerializationFormat format)
        {
            var document = new Document();
            var page = new Page();
            document.Pages.Add(page);
            var box = new ElementRectangle(R(10, 10, 40, 20));
            box.Name = "Box";
            box.Text = "Hello";
            page.Elements.Add(box);
            var stream = new MemoryStream();
            DiagramSerializationServices.Serialize(document, stream, format, false);
            stream.Position = 0;
            var loaded = Assert.IsType<Document>(DiagramSerializationServices.Deserialize(stream, format, false));
            var element = Assert.Single(loaded.Pages[0].Elements.Cast<Element>());
            Assert.Equal("Hello", element.Text);
            Assert.Equal(R(10, 10, 40, 20), element.Bounds);
        }

        // The Windows Forms clipboard wants a single-threaded apartment.
        static void OnSta(Action action)
        {
            // The exception is caught on the worker thread and rethrown on the test thread with
            // its original stack trace. Otherwise it would stay unhandled on the worker thread,
            // where .NET ends the process.
            Exception error = null;
            var thread = new Thread(() => { try { action(); } catch (Exception e) { error = e; } });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        static Page NewPage(string name)
        {
            // The page is added to its document and made the active page before it is named.
            var page = new Page();
            var document = new Document();
            document.Pages.Add(page);
            document.ActivePage = page;
            page.Name = name;
            return page;
        }

        // A source box (on a named style, with a local fill) joined to a target box by a connector.
        static Page Diagram()
        {
            var page = NewPage("Diagram");
            // Warning is based on Normal and sets orange text. Source gets Warning as its base
            // style plus a local blue fill, so pasted copies must show both the inherited and the
            // local value.
            var warning = new Style("Warning", page.Document.Styles["Normal"]);
            warning.TextProperties.Color = Color.Orange;
            page.Document.Styles["Warning"] = warning;
            var source = new ElementRectangle(R(10, 10, 40, 20));
            var target = new ElementRectangle(R(80, 50, 20, 20));
            var connector = new ConnectorLine(new Point2D(0, 0, MeasurementUnitType.Millimeter), new Point2D(5, 5, MeasurementUnitType.Millimeter));
            source.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.Output, ElementPointPositionType.MiddleRight));
            target.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.Input, ElementPointPositionType.MiddleLeft));
            page.Elements.Add(source);
            page.Elements.Add(target);
            page.Elements.Add(connector);
            source.Style.BaseStyle = warning;
            source.Style.FillProperties.Color = Color.Blue;
            // Plug 0 joins source's output on its middle right, and plug 1 joins target's input on
            // its middle left. AssertPasted checks these links on every copy.
            Assert.True(ElementFunctionality.ConnectElements(connector, source, target));
            return page;
        }

        // The three elements pasted from index 'first' on: moved by dx, dy mm, styled and joined as the originals, and selected.
        static void AssertPasted(Page page, int first, double dx, double dy, bool selected = true)
        {
            // The pasted order must match the originals: source, target, connector. Source started
            // at (10, 10) and target at x 80.
            Element source = page.Elements[first], target = page.Elements[first + 1], connector = page.Elements[first + 2];
            Assert.Equal(10 + dx, source.Bounds.X.Millimeter, 3);
            Assert.Equal(10 + dy, source.Bounds.Y.Millimeter, 3);
            Assert.Equal(80 + dx, target.Bounds.X.Millimeter, 3);
            Assert.Equal(Color.Orange, source.Style.TextProperties.Color);
            Assert.Equal(Color.Blue, source.Style.FillProperties.Color);
            Assert.Same(source, connector.PlugPoints[0].ConnectedTo.Owner);
            Assert.Same(target, connector.PlugPoints[1].ConnectedTo.Owner);
            Assert.Equal(selected ? 3 : 0, page.SelectedElements.Count);
            Assert.Equal(selected, connector.Selected);
        }

        /// <summary>
        /// The constructor sets the default visibility to true, and the "Printer" entry overrides
        /// it with false.
        /// </summary>
        [Fact]
        public void RenderVisibilityWithADeviceEntryRoundTripsThroughXmlBeforeOtherValues()
        {
            var settings = new VisibilitySettings { Visibility = new RenderVisibility(true), Name = "Plan" };
            settings.Visibility["Printer"] = false;
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(VisibilitySettings));
            var writer = new StringWriter();
            serializer.Serialize(writer, settings);

            var loaded = (VisibilitySettings)serializer.Deserialize(new StringReader(writer.ToString()));

            Assert.True(loaded.Visibility.DefaultVisibility);
            Assert.False(loaded.Visibility["Printer"]);
            Assert.Equal("Plan", loaded.Name);
        }

        [Fact]
        public void CopiedElementsArePastedOnTheirPageOffsetEachTime()
        {
            OnSta(() =>
            {
                var page = Diagram();
                PageFunctionality.CopyElements(new SimpleElementCollection(page.Elements));
                // The clipboard reports an ElementClipping as the paste source.
                Assert.True(ClipboardPageFunctionality.CanExecutePaste(page, out Type result, out Type source));
                Assert.Equal(typeof(ElementClipping), source);
                // Each paste moves 1/40 of the page width and height further. For example, on a
                // 200 mm wide page, dx is 5 mm, so the second paste lands 10 mm right of the
                // originals.
                double dx = page.PageSize.LogicalSize.Width.Millimeter / 40, dy = page.PageSize.LogicalSize.Height.Millimeter / 40;
                for (int n = 1; n <= 2; n++)
                {
                    ClipboardPageFunctionality.Execute(null, page, ClipboardOperation.Paste);
                    Assert.Equal(3 + 3 * n, page.Elements.Count);
                    AssertPasted(page, 3 * n, n * dx, n * dy);
                }
                // The pasted source follows a later change to the shared Warning style, so it is
                // still based on the document's style.
                page.Document.Styles["Warning"].TextProperties.Color = Color.Teal;
                Assert.Equal(Color.Teal, page.Elements[6].Style.TextProperties.Color);
            });
        }

        [Fact]
        public void CutElementsLeaveThePageAndPasteInPlaceIntoAnotherDocument()
        {
            OnSta(() =>
            {
                var page = Diagram();
                // Cut leaves the page empty, and the paste into another document keeps the
                // original positions.
                PageFunctionality.CutElements(new SimpleElementCollection(page.Elements));
                Assert.Equal(0, page.Elements.Count);
                var other = NewPage("Other");
                ClipboardPageFunctionality.Execute(null, other, ClipboardOperation.Paste);
                Assert.Equal(3, other.Elements.Count);
                AssertPasted(other, 0, 0, 0);
            });
        }

        [Fact]
        public void SingleElementCopiedAfterGluedElementsPastesAlone()
        {
            var page = Diagram();
            var clipping = new ElementClipping();
            // The second copy replaces the first, so the clipping holds only the target. It pastes
            // as one element with no connections, making four on the page.
            clipping.CopyElements(new SimpleElementCollection(page.Elements));
            clipping.CopyElement(page.Elements[1]);
            var pasted = Assert.Single(clipping.PasteToDocument(page.Document).Cast<Element>());
            Assert.Equal(4, page.Elements.Count);
            Assert.Equal(0, pasted.ConnectionPoints[0].ConnectionsCount);
        }

        [Fact]
        public void ClippingOfAnotherProcessIsReadFromItsSerializedStream()
        {
            OnSta(() =>
            {
                var clipping = new ElementClipping();
                clipping.CopyElements(new SimpleElementCollection(Diagram().Elements));
                var data = new ElementClippingDataObject(clipping);
                // Marks the data object as coming from a process that is gone, so paste has to
                // read the serialized clipping stream. The result must match an in-place paste.
                data.SetProcessDead();
                System.Windows.Forms.Clipboard.SetDataObject(data, false);
                var other = NewPage("Other");
                ClipboardPageFunctionality.Execute(null, other, ClipboardOperation.Paste);
                Assert.Equal(3, other.Elements.Count);
                AssertPasted(other, 0, 0, 0);
            });
        }

        [Fact]
        public void LayerAndPageArePastedIntoAnotherDocument()
        {
            OnSta(() =>
            {
                var page = Diagram();
                var layer = new Layer();
                layer.Name = "Notes";
                page.Layers.Add(layer);
                layer.Elements.Add(page.Elements[0]);
                var other = NewPage("Other");

                // Copying the layer and pasting onto another page creates one layer named Notes
                // there.
                PageFunctionality.CopyLayers(new SimpleLayerCollection(layer));
                ClipboardPageFunctionality.Execute(null, other, ClipboardOperation.Paste);
                Assert.Equal("Notes", Assert.Single(other.Layers.Cast<Layer>()).Name);

                DocumentFunctionality.CopyPages(new SimplePageCollection(page));
                // A pasted page arrives with its three elements unselected. Its first element sits
                // on the pasted Notes layer, not the original.
                ClipboardDocumentFunctionality.Execute(null, other.Document, ClipboardOperation.Paste);
                Assert.Equal(2, other.Document.Pages.Count);
                var pasted = other.Document.Pages[1];
                Assert.Equal(3, pasted.Elements.Count);
                AssertPasted(pasted, 0, 0, 0, false);
                Assert.Same(pasted.Layers[0], pasted.Elements[0].Layers[0]);
                Assert.Equal("Notes", pasted.Layers[0].Name);
            });
        }

        [Fact]
        public void TextAndImagesArePastedAsNewElementsInTheMiddleOfThePage()
        {
            OnSta(() =>
            {
                var page = NewPage("Page");
                // With the clipboard cleared, nothing can be pasted.
                System.Windows.Forms.Clipboard.Clear();
                Assert.False(ClipboardPageFunctionality.CanExecutePaste(page, out Type nothing));
                double cx = page.PageSize.LogicalSize.Width.Millimeter / 2, cy = page.PageSize.LogicalSize.Height.Millimeter / 2;

                System.Windows.Forms.Clipboard.SetText("Hello");
                ClipboardPageFunctionality.Execute(null, page, ClipboardOperation.Paste);
                // Pasted text becomes an ElementParagraphText centred on the page.
                var text = Assert.IsType<ElementParagraphText>(Assert.Single(page.Elements.Cast<Element>()));
                Assert.Equal("Hello", text.Text);
                Assert.Equal(cx, text.Bounds.Center.X.Millimeter, 3);
                Assert.Equal(cy, text.Bounds.Center.Y.Millimeter, 3);

                var bitmap = new Bitmap(96, 48);
                bitmap.SetResolution(96, 96);
                // Mono's X11 clipboard offers no bitmaps: the image goes the way the clipboard code hands it on.
                ClipboardFunctionality.PasteImageElement(page, bitmap);
                var picture = Assert.IsType<ElementPicture>(page.Elements[1]);
                // 96 x 48 pixels at 96 dpi is 1 x 0.5 inch, which is 25.4 x 12.7 mm.
                Assert.Equal(25.4, picture.Bounds.Width.Millimeter, 3);
                Assert.Equal(12.7, picture.Bounds.Height.Millimeter, 3);
                Assert.Equal(cx, picture.Bounds.Center.X.Millimeter, 3);
                // The new picture is selected and the earlier text is not.
                Assert.True(picture.Selected);
                Assert.False(text.Selected);
            });
        }

        static SearchExpression Expression(string name)
        {
            // Maps each case name to an expression. Any other name, such as "nothing", gives a
            // name search that matches none of the elements. The combined cases reuse the
            // regex-name and regex-text cases.
            switch (name)
            {
                case "name": return new SearchForName("box1");
                case "regex name": return new RegexSearchForName("^Box");
                case "regex text": return new RegexSearchForElementText("^alpha", true);
                case "exact type": return new SearchForType(typeof(ElementRectangle));
                case "derived type": return new SearchForType(typeof(ElementRectangle), true);
                case "property": return new SearchForPropertyValue("Text", typeof(string), "Beta");
                case "extended property": return new SearchForExtendedPropertyValue("Owner", typeof(string), "Bob");
                case "and": return Expression("regex name").And(Expression("regex text"));
                case "or": return new SearchForName("Box2").Or(new SearchForType(typeof(ElementEllipse)));
                case "xor": return Expression("regex name").Xor(Expression("regex text"));
                case "not": return Expression("exact type").Not();
                default: return new SearchForName("Nobody");
            }
        }

        /// <summary>
        /// Expected names appear in page order. Going by the data, "box1" and "^alpha" with true
        /// ignore case. Xor of {Box1, Box2} and {Box1, Round} gives Box2 Round. An exact type
        /// search leaves out Square, whose GoneBox derives from ElementRectangle, while the derived
        /// search includes it.
        /// </summary>
        [Theory]
        [InlineData("name", "Box1")]
        [InlineData("regex name", "Box1 Box2")]
        [InlineData("regex text", "Box1 Round")]
        [InlineData("exact type", "Box1 Box2")]
        [InlineData("derived type", "Box1 Box2 Square")]
        [InlineData("property", "Box2")]
        [InlineData("extended property", "Round")]
        [InlineData("and", "Box1")]
        [InlineData("or", "Box2 Round")]
        [InlineData("xor", "Box2 Round")]
        [InlineData("not", "Round Square")]
        [InlineData("nothing", "")]
        public void SearchExpressionFindsExactlyTheMatchingElements(string expression, string expected)
        {
            var document = new Document();
            var page = new Page();
            document.Pages.Add(page);
            foreach (var (element, name, text, owner) in new (Element, string, string, string)[] {
                (new ElementRectangle(new Rectangle2D(0, 0, 10, 10, MeasurementUnitType.Millimeter)), "Box1", "Alpha 1", "Ann"),
                (new ElementRectangle(new Rectangle2D(20, 0, 10, 10, MeasurementUnitType.Millimeter)), "Box2", "Beta", null),
                (new ElementEllipse(new Rectangle2D(40, 0, 10, 10, MeasurementUnitType.Millimeter)), "Round", "alpha 2", "Bob"),
                (new GoneBox(new Rectangle2D(60, 0, 10, 10, MeasurementUnitType.Millimeter)), "Square", "", null) })
            {
                page.Elements.Add(element);
                element.Name = name;
                element.Text = text;
                if (owner != null)
                    element.ExtendedProperties["Owner"] = owner;
            }

            var found = SearchDom.FindElements(document, Expression(expression));
            Assert.Equal(expected, string.Join(" ", found.Cast<Element>().Select(e => e.Name)));
            // A clone must find the same elements.
            var clone = (SearchExpression)Expression(expression).Clone();
            Assert.Equal(expected, string.Join(" ", SearchDom.FindElements(document, clone).Cast<Element>().Select(e => e.Name)));
            // Anding with a search for any element keeps the same matches. The page's MatchCount
            // and the document's Find must agree on the count.
            var elements = new SearchForType(typeof(Element), true).And(Expression(expression));
            Assert.Equal(found.Count, page.MatchCount(elements));
            Assert.Equal(found.Count, document.Find(elements).Count);
        }

        [Fact]
        public void IndexedDocumentFindsObjectsByXPathAndByType()
        {
            var document = new Document();
            var page = new Page();
            document.Pages.Add(page);
            var shapes = new Element[] { new ElementRectangle(R(0, 0, 10, 10)), new ElementEllipse(R(20, 0, 10, 10)), new ElementRectangle(R(40, 0, 10, 10)), new GoneBox(R(60, 0, 10, 10)) };
            var names = new[] { "Box1", "Round", "Box2", "Square" };
            for (int i = 0; i < shapes.Length; i++)
            {
                page.Elements.Add(shapes[i]);
                shapes[i].Name = names[i];
            }
            // Box2 and Square are grouped, so the index tree has Document/Page/Group above them.
            var group = ElementFunctionality.GroupElements(new SimpleElementCollection(new[] { shapes[2], shapes[3] }));
            Func<System.Collections.ArrayList, string> Names = found => string.Join(" ", found.Cast<BaseObject>().Select(o => o.Name).OrderBy(n => n));

            var index = new IndexedDocument();
            index.Load(document);
            Assert.Same(shapes[0], Assert.Single(index.Find("//ElementRectangle[@Name='Box1']")));
            Assert.Same(shapes[1], index.FindSingleObject("/Document/Page/ElementEllipse"));
            Assert.Equal("Box2 Square", Names(index.Find("/Document/Page/Group/*")));
            // The third argument decides whether derived types count; only with true does Square
            // (a GoneBox) match.
            Assert.Equal("Box1 Box2", Names(index.Find("//*", typeof(ElementRectangle), false)));
            Assert.Equal("Box1 Box2 Square", Names(index.Find("//*", typeof(ElementRectangle), true)));
            // One ellipse and one group.
            Assert.Equal(2, index.Count("//*", new[] { typeof(ElementEllipse), typeof(Group) }, false));
            Assert.Throws<System.Xml.XPath.XPathException>(() => index.Find("//["));

            // Loading another document replaces the index, so the earlier ellipse is no longer
            // found.
            index.Load(new Document());
            Assert.False(index.HasObject("//ElementEllipse"));
        }
    }
}
