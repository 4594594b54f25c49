/*
 * Exercises the library database and the design-time editors through their public calls and by
 * driving their modal dialogs. Most tests build a temporary database with NewDatabase, which gives
 * each named library one template named after it plus "Item". They then create, duplicate, export,
 * import, drop or paste libraries and compare the resulting template names and ids. Dialogs are
 * answered by Answer, which must be armed before the call that opens them; Choose and Field reach
 * the forms' private controls by reflection. The remaining tests round-trip text through type
 * converters using GridContext, open UI type editors through EditorHost, and load and sort diagram
 * file items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using IxdaLio.DrariRix.Clipboard;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Library;
using IxdaLio.DrariRix.Measurement;
using IxdaLio.Utility;
using Xunit;

namespace IxdaLio.DrariRix.Tests
{
    /// <summary>
    /// Every test shares the static answering timer; each Answer call disposes the previous one, so
    /// only the latest script is live.
    /// </summary>
    public class LibraryDesignTests
    {
        /// <summary>
        /// Returns a unique path in the temp folder. The "N" format writes the GUID as 32 hex
        /// digits with no hyphens or braces. The file is not created here.
        /// </summary>
        static string NewLibraryFile()
        {
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lib" + Guid.NewGuid().ToString("N") + ".lib");
        }

        /// <summary>
        /// Gives a page that is already in a new Document's Pages, so elements added to it sit on a
        /// page of a document.
        /// </summary>
        static Page NewPage()
        {
            var document = new Document();
            var page = new Page();
            document.Pages.Add(page);
            return page;
        }

        /// <summary>
        /// Kept static so that a later Answer call can dispose this timer instead of leaving two
        /// timers feeding steps to the same forms.
        /// </summary>
        static Timer answering;

        // Answers the next modal dialogs in turn, as a user would, from a timer on the UI thread.
        static void Answer(params Action<Form>[] steps)
        {
            // Steps are used in the order given: the first new modal form gets the first step, the
            // next new form gets the second, and so on. Once the queue is empty, any further
            // dialogs are left open.
            var answers = new Queue<Action<Form>>(steps);
            // Records forms already answered, so a dialog that is still visible on the next tick
            // does not use up another step.
            var answered = new HashSet<Form>();
            answering?.Dispose();
            // A Windows Forms Timer raises Tick on the UI thread's message loop, which a modal
            // ShowDialog keeps pumping. The step therefore runs while the test is blocked inside
            // the call that opened the dialog. The 30 ms interval is only the polling rate.
            answering = new Timer { Interval = 30 };
            answering.Tick += (s, e) =>
            {
                // OpenForms is copied into a list first, because a step may close a form and
                // change the collection during enumeration.
                foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
                {
                    // The queue count is tested before answered.Add, so forms that appear after
                    // the script runs out are not recorded. Add returns false for a form already
                    // seen, so one call both checks and records it.
                    if (form.Visible && form.Modal && answers.Count > 0 && answered.Add(form))
                        answers.Dequeue()(form);
                }
            };
            // Nothing here stops the timer; it keeps polling until the next Answer call disposes
            // it.
            answering.Start();
        }

        /// <summary>
        /// GetField with NonPublic does not return private fields declared on base classes, so the
        /// lookup walks from the runtime type up through each base type. It stops at the first type
        /// that declares the name. If no type in the chain declares it, the test fails with the
        /// form's type name.
        /// </summary>
        static T Field<T>(Form form, string name)
        {
            FieldInfo field = null;
            for (Type type = form.GetType(); field == null && type != null; type = type.BaseType)
                field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(field != null, form.GetType().Name + " has no " + name);
            return (T)field.GetValue(form);
        }

        /// <summary>
        /// Builds a step that checks the named radio button and then presses okButton. The radio is
        /// set first, so the choice is in place when the click is handled.
        /// </summary>
        static Action<Form> Choose(string radioButton)
        {
            return form =>
            {
                Field<RadioButton>(form, radioButton).Checked = true;
                Field<Button>(form, "okButton").PerformClick();
            };
        }

        /// <summary>
        /// Creates a database at a new temp path, then one library per name, each holding one
        /// template named name + "Item"; for "Flow" that gives "FlowItem". The path is returned
        /// through file so callers can reopen the database. The file is not deleted here.
        /// </summary>
        static LibraryDatabase NewDatabase(out string file, params string[] libraries)
        {
            file = NewLibraryFile();
            var db = new LibraryDatabase(file, true);
            foreach (string name in libraries)
            {
                var library = new Library.Library();
                library.Name = name;
                db.AddLibrary(library);
                var page = NewPage();
                var clipping = new ElementClipping();
                var ellipse = new ElementEllipse(new Rectangle2D(0, 0, 20, 10, MeasurementUnitType.Millimeter));
                page.Elements.Add(ellipse);
                // As in the other tests that build a clipping, the ellipse is copied only after it
                // has been placed on a page of a document.
                clipping.CopyElement(ellipse);
                var template = new Template(clipping);
                template.Name = name + "Item";
                // The template is added to the database before its ObjectId is listed in the
                // library. The library holds only ids, which GetTemplate resolves later.
                db.AddTemplate(template);
                library.Templates.Add(template.ObjectId);
            }
            return db;
        }

        [Fact]
        public void LibraryDatabaseKeepsLibrariesAndTemplatesAcrossReopen()
        {
            string file = NewLibraryFile();
            var source = NewPage();
            var box = new ElementRectangle(new Rectangle2D(10, 10, 40, 20, MeasurementUnitType.Millimeter));
            source.Elements.Add(box);
            using (var db = new LibraryDatabase(file, true))
            {
                var library = new Library.Library();
                library.Name = "Shapes";
                db.AddLibrary(library);
                var other = new Library.Library();
                other.Name = "Shapes";
                // A library cannot be added under a name another library already uses.
                Assert.ThrowsAny<Exception>(() => db.AddLibrary(other));
                other.Name = "Spare";
                db.AddLibrary(other);
                var clipping = new ElementClipping();
                clipping.CopyElement(box);
                var template = new Template(clipping);
                template.Name = "Box";
                db.AddTemplate(template);
                library.Templates.Add(template.ObjectId);
                library.Name = "Basic";
                // Renames are checked as well: once library is renamed "Basic", setting the same
                // name on other throws even though no AddLibrary call is involved.
                Assert.ThrowsAny<Exception>(() => other.Name = "Basic");
                db.RemoveLibrary(other);
            }
            // Reopening reads the saved file. Only "Basic" remains because "Spare" was removed,
            // and its one template id still resolves.
            using (var db = new LibraryDatabase(file, false))
            {
                Assert.Equal(1, db.LibraryObjects.Count);
                var library = db.GetLibrary("Basic");
                Assert.Equal(1, library.Templates.Count);
                var template = db.GetTemplate(library.Templates[0]);
                Assert.Equal("Box", template.Name);
                var target = NewPage();
                // Pasting the stored clipping onto a fresh page recreates one rectangle with the
                // original 40 mm width, compared to 3 decimal places.
                template.PasteToPage(target);
                Assert.Equal(1, target.Elements.Count);
                Assert.IsType<ElementRectangle>(target.Elements[0]);
                Assert.Equal(40, target.Elements[0].Bounds.Width.Millimeter, 3);
            }
            File.Delete(file);
        }

        [Fact]
        public void CreateAndDuplicateLibrariesAndTemplatesThroughTheirDialogs()
        {
            using (var db = NewDatabase(out string file, "Flow"))
            {
                // The create dialog is given the friendly name "My Shapes". The library is then
                // found under "MyShapes", the text without its space, while Title keeps the text
                // as typed.
                Answer(form => { Field<TextBox>(form, "friendlyNameTextBox").Text = "My Shapes"; Field<Button>(form, "okButton").PerformClick(); });
                Assert.True(db.CreateLibrary());
                Assert.Equal("My Shapes", db.GetLibrary("MyShapes").Title);
                // A second library made from the same title gets the name "MyShapes_0", because
                // "MyShapes" is already taken.
                Assert.True(db.CreateLibrary("My Shapes"));
                Assert.NotNull(db.GetLibrary("MyShapes_0"));
                // When both a name and a title are passed, a taken name throws
                // LibraryCreationException instead of being made unique.
                Assert.Throws<LibraryCreationException>(() => db.CreateLibrary("MyShapes", "Again"));

                var flow = db.GetLibrary("Flow");
                // With the createDuplicate choice the copy is named "CopyOfFlow". Its template
                // copy is renamed "CopyOfFlowItem" and listed under a new id, not the id of Flow's
                // template.
                Answer(Choose("createDuplicateRadioButton"));
                Assert.True(db.DuplicateLibrary(flow));
                var copy = db.GetLibrary("CopyOfFlow");
                Assert.Equal("CopyOfFlowItem", db.GetTemplate(copy.Templates[0]).Name);
                Assert.NotEqual(flow.Templates[0], copy.Templates[0]);

                // Duplicating FlowItem inside Flow appends a second entry named "Copy2OfFlowItem".
                // The name "CopyOfFlowItem" is already held by the copied library's template, so
                // template names are checked across the whole database.
                Assert.True(db.DuplicateTemplate(flow, db.GetTemplate("FlowItem")));
                Assert.Equal(2, flow.Templates.Count);
                Assert.Equal("Copy2OfFlowItem", db.GetTemplate(flow.Templates[1]).Name);
            }
        }

        [Fact]
        public void ExportedLibraryImportsIntoAnotherDatabaseAndMergesOnAClash()
        {
            // Appending "export" to a fresh .lib path gives an export file name that no database
            // uses.
            string export = NewLibraryFile() + "export";
            using (var source = NewDatabase(out string sourceFile, "Flow"))
                Assert.True(source.ExportLibrary(source.GetLibrary("Flow"), export, false));
            using (var db = NewDatabase(out string file, "Other"))
            {
                Assert.True(db.ImportLibrary(export, false));
                Assert.Equal("FlowItem", db.GetTemplate(db.GetLibrary("Flow").Templates[0]).Name);
                // Importing the same export a second time without dialogs merges into the existing
                // Flow, which still lists its template only once.
                Assert.True(db.ImportLibrary(export, false));
                Assert.Equal(new[] { "FlowItem" }, ToNames(db, db.GetLibrary("Flow")));
                // Both prompts are answered createNew, the first for the library clash and the
                // second for the template clash. This gives a third library, "CopyOfFlow", whose
                // only template is "CopyOfFlowItem".
                Answer(Choose("createNewRadioButton"), Choose("createNewRadioButton"));
                Assert.True(db.ImportLibrary(export, true));
                Assert.Equal(3, db.LibraryObjects.Count);
                Assert.Equal(new[] { "CopyOfFlowItem" }, ToNames(db, db.GetLibrary("CopyOfFlow")));
            }
        }

        [Fact]
        public void ImportWithoutDialogsListsTheExistingTemplateOfAClashingName()
        {
            string export = NewLibraryFile() + "export";
            using (var source = NewDatabase(out string sourceFile, "Flow"))
                Assert.True(source.ExportLibrary(source.GetLibrary("Flow"), export, false));
            using (var db = NewDatabase(out string file, "Flow"))
            {
                // The local Flow is renamed "Old", so the imported library takes the free name
                // "Flow" while its "FlowItem" clashes by name with the template already listed in
                // Old.
                Guid existing = db.GetLibrary("Flow").Templates[0];
                db.GetLibrary("Flow").Name = "Old";
                Assert.True(db.ImportLibrary(export, false));
                Assert.True(db.ImportLibrary(export, false));
                // Both libraries list only the existing id: the import reuses the existing
                // template instead of adding a copy, and the repeated import changes nothing.
                Assert.Equal(new[] { existing }, db.GetLibrary("Flow").Templates.Cast<Guid>());
                Assert.Equal(new[] { existing }, db.GetLibrary("Old").Templates.Cast<Guid>());
            }
        }

        [Fact]
        public void ImportAndDropIntoTheExistingLibraryListEachTemplateOnce()
        {
            string export = NewLibraryFile() + "export";
            using (var source = NewDatabase(out string sourceFile, "Flow"))
            using (var db = NewDatabase(out string file))
            using (var named = NewDatabase(out string namedFile, "Flow"))
            {
                // db starts with no libraries and receives Flow with the same ids as in source.
                // named has its own Flow, with the same names but different ids.
                Assert.True(source.ExportLibrary(source.GetLibrary("Flow"), export, false));
                Assert.True(db.ImportLibrary(export, false));
                // The same id in db, the same name in named; the library and the template are merged into the existing ones.
                foreach (var merge in new[] { (db, "replaceExistingRadioButton"), (db, "useExistingRadioButton"), (named, "useExistingRadioButton") })
                {
                    // The first step answers the library prompt with useExisting, and the second
                    // answers the template prompt with this case's choice. The script is armed
                    // again before the drop because each Answer call starts a fresh queue.
                    Answer(Choose("useExistingRadioButton"), Choose(merge.Item2));
                    Assert.True(merge.Item1.ImportLibrary(export, true));
                    Answer(Choose("useExistingRadioButton"), Choose(merge.Item2));
                    Assert.True(merge.Item1.HandleLibraryPackageDrop(LibraryPackageDataObject.BuildDragDropLibraryPackage(source.GetLibrary("Flow"), source), DragDropEffects.Copy));
                    // Whichever route and choice is used, Flow ends up listing FlowItem exactly
                    // once.
                    Assert.Equal(new[] { "FlowItem" }, ToNames(merge.Item1, merge.Item1.GetLibrary("Flow")));
                }
            }
        }

        // A box type of this test assembly, so that a template holding one depends on an assembly.
        public class TestBox : ElementRectangle
        {
        }

        [Fact]
        public void ExportPacksTheAssembliesTheTemplatesNeedWithAndWithoutTheSelector()
        {
            // Works in its own folder so the export and both database files sit together and are
            // deleted together at the end.
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "libdeps" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string export = System.IO.Path.Combine(folder, "custom.libexport");
            using (var db = new LibraryDatabase(System.IO.Path.Combine(folder, "source.lib"), true))
            {
                var library = new Library.Library();
                library.Name = "Custom";
                db.AddLibrary(library);
                var box = new TestBox();
                NewPage().Elements.Add(box);
                var clipping = new ElementClipping();
                clipping.CopyElement(box);
                var template = new Template(clipping);
                template.Name = "CustomBox";
                db.AddTemplate(template);
                library.Templates.Add(template.ObjectId);

                bool okWithNoneChecked = true;
                // The first dialog opened by the export call with true is accepted as shown. The
                // second is the assembly selector: its first listed assembly is unchecked, the
                // state of OK is recorded, and the dialog is cancelled.
                Answer(form => Field<Button>(form, "okButton").PerformClick(), form =>
                {
                    Field<ListView>(form, "assemblyList").Items[0].Checked = false;
                    okWithNoneChecked = Field<Button>(form, "okButton").Enabled;
                    Field<Button>(form, "cancelButton").PerformClick();
                });
                // After the selector is cancelled, ExportLibrary returns false, and OK was
                // disabled while no assembly was checked.
                Assert.False(db.ExportLibrary(library, export, true));
                Assert.False(okWithNoneChecked);
                // Without the selector the export succeeds and still packs the assembly the
                // template needs.
                Assert.True(db.ExportLibrary(library, export, false));
            }
            using (var db = new LibraryDatabase(System.IO.Path.Combine(folder, "target.lib"), true))
            {
                // In a new database the imported element comes back as a TestBox, not a plain
                // ElementRectangle, so its type was carried by the export.
                Assert.True(db.ImportLibrary(export, false));
                var clipping = (ElementClipping)db.GetTemplate("CustomBox").DocumentClipping;
                Assert.IsType<TestBox>(clipping.Elements[0].Element);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DroppedAndPastedPackagesAreMergedAndSaved()
        {
            string file;
            using (var source = NewDatabase(out string sourceFile, "Flow", "Misc"))
            using (var db = NewDatabase(out file, "Flow"))
            {
                var flow = source.GetLibrary("Flow");
                // Misc does not exist in db, so the drop reports Copy as its effect and adds the
                // library without any prompt.
                var drop = LibraryPackageDataObject.BuildDragDropLibraryPackage(source.GetLibrary("Misc"), source);
                Assert.Equal(DragDropEffects.Copy, db.GetLibraryPackageDragEffect(drop, DragKeyStates.NoModifier, DragDropEffects.All));
                Assert.True(db.HandleLibraryPackageDrop(drop, DragDropEffects.Copy));

                // Pasting Flow from the clipboard clashes with db's own Flow. The library prompt
                // merges into it and the template prompt picks a new name, which adds
                // "CopyOfFlowItem" to db's Flow.
                Answer(Choose("useExistingRadioButton"), Choose("createNewNameRadioButton"));
                LibraryPackageDataObject.SetClipboardLibraryPackage(flow, source, LibraryPackageAction.Copy);
                Assert.True(db.HandleLibraryPackagePaste(System.Windows.Forms.Clipboard.GetDataObject()));

                var target = db.GetLibrary("Flow");
                // Dropping MiscItem into Flow with createNew adds it as "CopyOfMiscItem", since
                // "MiscItem" already exists in db after the Misc drop.
                var templateDrop = TemplatePackageDataObject.BuildDragDropTemplatePackage(source.GetTemplate("MiscItem"), source.GetLibrary("Misc"), source);
                Answer(Choose("createNewRadioButton"));
                Assert.True(db.HandleTemplatePackageDrop(target, templateDrop, DragDropEffects.Copy));
            }
            // Reopening the file shows that all three changes were saved, with templates listed in
            // the order they were added.
            using (var db = new LibraryDatabase(file, false))
            {
                Assert.Equal(new[] { "FlowItem", "CopyOfFlowItem", "CopyOfMiscItem" }, ToNames(db, db.GetLibrary("Flow")));
                Assert.Equal(new[] { "MiscItem" }, ToNames(db, db.GetLibrary("Misc")));
            }
        }

        [Theory]
        [InlineData("Width", "25mm", "25 mm")]
        [InlineData("Width", "1.5 in", "1.5 in")]
        [InlineData("Location", "20 mm, 30 mm", "20 mm, 30 mm")]
        [InlineData("Size", "30 millimeters, 15 mm", "30 mm, 15 mm")]
        [InlineData("Angle", "45", "45 deg")]
        [InlineData("Style.OutlineProperties.StartCap", "Large Arrow", "Large Arrow Filled")]
        [InlineData("Style.OutlineProperties.Weight", "Thick", "Thick")]
        [InlineData("Style.OutlineProperties.Weight", "2", "2 mm")]
        [InlineData("Page.ShadowOffset", "0.1 in, 0.2 in", "0.1 in, 0.2 in")]
        [InlineData("Page.ZoomLevel", "150%", "150%")]
        public void PropertyConvertersReadTextAndWriteItBack(string path, string text, string expected)
        {
            // Walks a dotted path with TypeDescriptor. Each name after the first is looked up on
            // the value of the previous property, so "Style.OutlineProperties.Weight" ends on
            // Weight of the OutlineProperties object. The text is converted, set, read back and
            // converted to a string, all with the invariant culture.
            var page = NewPage();
            object owner = new ElementRectangle(new Rectangle2D(10, 10, 40, 20, MeasurementUnitType.Millimeter));
            page.Elements.Add((Element)owner);
            string[] names = path.Split('.');
            PropertyDescriptor property = null;
            for (int i = 0; i < names.Length; i++)
            {
                // owner is advanced before each lookup, so after the loop it is the object that
                // holds the last property, which SetValue and GetValue need.
                if (property != null)
                    owner = property.GetValue(owner);
                property = TypeDescriptor.GetProperties(owner)[names[i]];
            }
            var context = new GridContext(owner, property);
            // Units are written back in short form: "25mm" gives "25 mm", "30 millimeters" gives
            // "30 mm", and "2" for Weight gives "2 mm".
            property.SetValue(owner, property.Converter.ConvertFrom(context, CultureInfo.InvariantCulture, text));
            Assert.Equal(expected, property.Converter.ConvertTo(context, CultureInfo.InvariantCulture, property.GetValue(owner), typeof(string)));
        }

        [Theory]
        [InlineData(typeof(Rectangle2D), "1 cm, 2 cm, 3 cm, 4 cm", "1 cm, 2 cm, 3 cm, 4 cm")]
        [InlineData(typeof(Margins2D), "1 mm, 2 mm, 3 mm, 4 mm", "1 mm, 2 mm, 3 mm, 4 mm")]
        [InlineData(typeof(Point2D), "5 in, 6 in", "5 in, 6 in")]
        [InlineData(typeof(MeasurementUnit), "12.5 pt", "12.5 pt")]
        public void TypeConvertersReadTextAndWriteItBack(Type type, string text, string expected)
        {
            // No context is passed; parsing and printing these values works without one.
            var converter = TypeDescriptor.GetConverter(type);
            object value = converter.ConvertFromString(null, CultureInfo.InvariantCulture, text);
            Assert.IsType(type, value);
            Assert.Equal(expected, converter.ConvertToString(null, CultureInfo.InvariantCulture, value));
        }

        [Theory]
        [InlineData(typeof(Curve), "StartPoint, EndPoint, ControlPoint")]
        [InlineData(typeof(BezierCurve), "StartPoint, EndPoint, ControlPoint1, ControlPoint2")]
        [InlineData(typeof(CircularArc), "StartPoint, EndPoint, ControlPoint")]
        public void CurveConvertersListThePointsWhenAskedWithoutAContext(Type type, string expected)
        {
            // The converter is asked for properties with only a new instance and no context. Only
            // the first names.Length properties are compared, so properties listed after the
            // points do not fail the test.
            var properties = TypeDescriptor.GetConverter(type).GetProperties(Activator.CreateInstance(type));
            string[] names = expected.Split(new[] { ", " }, StringSplitOptions.None);
            Assert.Equal(names, properties.Cast<PropertyDescriptor>().Take(names.Length).Select(p => p.Name));
        }

        [Fact]
        public void ContainerNameTypedInTheGridPicksThatContainer()
        {
            // Five rectangles are placed 30 mm apart. The first two are grouped as "SideBox", the
            // next two as "Box", and boxes[4] stays ungrouped.
            var page = NewPage();
            var boxes = new Element[5];
            for (int i = 0; i < boxes.Length; i++)
                page.Elements.Add(boxes[i] = new ElementRectangle(new Rectangle2D(10 + 30 * i, 10, 20, 20, MeasurementUnitType.Millimeter)));
            var sideBox = Actions.ElementFunctionality.GroupElements(new SimpleElementCollection(new[] { boxes[0], boxes[1] }));
            sideBox.Name = "SideBox";
            var box = Actions.ElementFunctionality.GroupElements(new SimpleElementCollection(new[] { boxes[2], boxes[3] }));
            box.Name = "Box";
            var property = TypeDescriptor.GetProperties(boxes[4])["Container"];
            var context = new GridContext(boxes[4], property);
            // Text typed for the Container property of boxes[4] resolves "Box" and "SideBox" to
            // their own groups, so one name that starts another does not pick the wrong group.
            Assert.Same(box, property.Converter.ConvertFrom(context, CultureInfo.InvariantCulture, "Box"));
            Assert.Same(sideBox, property.Converter.ConvertFrom(context, CultureInfo.InvariantCulture, "SideBox"));
            // A dotted "SideBox.<member name>" reaches the member inside that group rather than
            // the group.
            Assert.Same(boxes[1], property.Converter.ConvertFrom(context, CultureInfo.InvariantCulture, "SideBox." + boxes[1].Name));
        }

        /// <summary>
        /// Carries the instance and property a converter or editor works on. It has no container or
        /// services and approves every change.
        /// </summary>
        sealed class GridContext : ITypeDescriptorContext
        {
            public GridContext(object instance, PropertyDescriptor property) { Instance = instance; PropertyDescriptor = property; }
            public IContainer Container => null;
            public object Instance { get; }
            public PropertyDescriptor PropertyDescriptor { get; }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() => true;
            public object GetService(Type serviceType) => null;
        }

        // A property-grid stand-in: shows an editor's modal form as the grid would.
        sealed class EditorHost : IServiceProvider, System.Windows.Forms.Design.IWindowsFormsEditorService
        {
            /// <summary>
            /// Defaults to a real ShowDialog; a test can replace it to run code while the editor
            /// takes its form to be open.
            /// </summary>
            public Func<Form, DialogResult> Show = form => form.ShowDialog();
            /// <summary>
            /// Returns itself only for IWindowsFormsEditorService, the service a UITypeEditor uses
            /// to show its forms.
            /// </summary>
            public object GetService(Type serviceType) => serviceType == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService) ? this : null;
            public void CloseDropDown() { }
            public void DropDownControl(Control control) { }
            public DialogResult ShowDialog(Form dialog) => Show(dialog);
        }

        // The "Add" button of the element collection editor, pressed while the editor is open.
        sealed class ElementAdder : Design.ElementCollectionEditor
        {
            /// <summary>
            /// Targets ContainerElementCollection. Add exposes the protected CreateInstance, which
            /// the test calls from inside Show while the editor is open.
            /// </summary>
            public ElementAdder() : base(typeof(ContainerElementCollection)) { }
            public object Add(Type type) => CreateInstance(type);
        }

        [Fact]
        public void PageSetupDialogFromThePageSizeEditorSetsThePageSize()
        {
            var page = NewPage();
            var property = TypeDescriptor.GetProperties(page)["PageSize"];
            // The PageSize editor opens a page setup dialog through EditorHost and writes the
            // result back to the page.
            var editor = (System.Drawing.Design.UITypeEditor)property.GetEditor(typeof(System.Drawing.Design.UITypeEditor));
            Answer(form =>
            {
                var sizes = Field<ComboBox>(form, "comboBoxDisplaySize");
                // The combo holds display strings, so the item is found by the ToString of an A4
                // size.
                sizes.SelectedIndex = sizes.Items.IndexOf(new PageDisplaySize(PageDisplaySizeType.A4).ToString());
                Field<RadioButton>(form, "radioButtonOrientationLandscape").Checked = true;
                Field<Button>(form, "buttonOk").PerformClick();
            });
            // Choosing A4 in landscape yields the A4Rotated size type, and, as the last assert
            // shows, the page unit also becomes centimeters.
            editor.EditValue(new GridContext(page, property), new EditorHost(), page.PageSize);
            Assert.Equal(PageDisplaySizeType.A4Rotated, page.PageSize.DisplaySize.DisplaySizeType);
            Assert.Equal(PageOrientation.Landscape, page.PageSize.Orientation);
            Assert.Equal(MeasurementUnitType.Centimeter, page.PageUnitType);
        }

        [Fact]
        public void AddElementDialogsBuildTheElementsSetInTheirGrid()
        {
            var page = NewPage();
            var group = new Group();
            page.Elements.Add(group);
            var adder = new ElementAdder();
            var added = new List<object>();
            var host = new EditorHost();
            // Runs in place of showing the collection editor's form. Inside it each Add opens an
            // add-element dialog, which the armed step answers by setting Width to 12 mm on the
            // grid's SelectedObject and pressing OK. Returning Cancel then closes the editor; only
            // the created objects are checked.
            host.Show = form =>
            {
                foreach (Type type in new[] { typeof(ElementRectangle), typeof(ElementEllipse) })
                {
                    Answer(dialog =>
                    {
                        object values = Field<PropertyGrid>(dialog, "propertyGrid").SelectedObject;
                        // The width is set through the descriptors the object's converter returns,
                        // the same path an edit in the grid takes.
                        TypeDescriptor.GetConverter(values).GetProperties(new GridContext(values, null), values)["Width"].SetValue(values, new MeasurementUnit(12, MeasurementUnitType.Millimeter));
                        Field<Button>(dialog, "buttonOk").PerformClick();
                    });
                    added.Add(adder.Add(type));
                }
                return DialogResult.Cancel;
            };
            var property = TypeDescriptor.GetProperties(group)["Elements"];
            adder.EditValue(new GridContext(group, property), host, group.Elements);
            Assert.IsType<ElementRectangle>(added[0]);
            Assert.IsType<ElementEllipse>(added[1]);
            Assert.Equal(12, ((Element)added[0]).Bounds.Width.Millimeter, 3);
            Assert.Equal(12, ((Element)added[1]).Bounds.Width.Millimeter, 3);
        }

        [Fact]
        public void TemplatePropertiesDialogShowsAndReturnsTheDocumentInfo()
        {
            var document = new Document();
            document.DocumentInfo.Title = "Flow chart";
            document.DocumentInfo.Author = "Ann";
            // The dialog is built from the document's info. The step changes only the company; the
            // asserts check that title and author come back as given and that a thumbnail is
            // produced.
            var dialog = new DiagramTemplateProperties(document);
            Answer(form =>
            {
                Field<TextBox>(form, "companyTextBox").Text = "Acme";
                Field<Button>(form, "okButton").PerformClick();
            });
            Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            Assert.Equal("Flow chart", dialog.Title);
            Assert.Equal("Ann", dialog.Author);
            Assert.Equal("Acme", dialog.Company);
            Assert.NotNull(dialog.Thumbnail);
        }

        [Fact]
        public void DiagramFileItemsReadTheHeaderAndSortByNameDateAndSize()
        {
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "items" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var large = new Document();
            large.Pages.Add(new Page());
            // Twenty rectangles make alpha the larger file.
            for (int i = 0; i < 20; i++)
                large.Pages[0].Elements.Add(new ElementRectangle(new Rectangle2D(i, i, 10, 10, MeasurementUnitType.Millimeter)));
            // AutoGenerate is turned off and a red pixel is set at (1, 1), so the test can tell
            // alpha's stored thumbnail from beta's.
            large.DocumentInfo.ThumbnailImage.AutoGenerate = false;
            var size = large.DocumentInfo.ThumbnailImage.ImageSize;
            var thumbnail = new System.Drawing.Bitmap(size.Width, size.Height);
            thumbnail.SetPixel(1, 1, System.Drawing.Color.Red);
            large.DocumentInfo.ThumbnailImage.Image = thumbnail;
            string alpha = System.IO.Path.Combine(folder, "alpha.diagram"), beta = System.IO.Path.Combine(folder, "Beta.diagram");
            var properties = new System.Collections.Specialized.StringDictionary { { "Title", "Big chart" }, { "Author", "Bob" } };
            large.SaveDocument(alpha, properties, true);
            new Document().SaveDocument(beta, new System.Collections.Specialized.StringDictionary(), true);
            // alpha is dated one day back so that it comes first when sorted by date.
            File.SetLastWriteTime(alpha, DateTime.Now.AddDays(-1));

            var list = new ToolboxCore.ThumbnailListView { ViewType = ToolboxCore.ThumbnailViewType.Thumbnail };
            var first = new DiagramFileItem(alpha);
            var second = new DiagramFileItem(beta);
            // beta is added first, so each sort has to reorder the items to pass.
            list.Items.Add(second);
            list.Items.Add(first);
            Assert.Contains("Big chart", first.ItemTip);
            Assert.Contains("Bob", first.ItemTip);
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), ((System.Drawing.Bitmap)first.Image).GetPixel(1, 1).ToArgb());
            Assert.NotEqual(System.Drawing.Color.Red.ToArgb(), ((System.Drawing.Bitmap)second.Image).GetPixel(1, 1).ToArgb());

            var comparer = new DiagramFileItemComparer { SortOrder = SortOrder.Ascending };
            list.ItemComparer = comparer;
            // Ascending by name, "alpha" precedes "Beta", so the comparison ignores case; ordinal
            // order would put "B" (66) before "a" (97). By date the older alpha comes first, and
            // by size the smaller beta does.
            foreach (var sort in new[] { (ToolboxCore.FileSortType.Name, first), (ToolboxCore.FileSortType.Date, first), (ToolboxCore.FileSortType.Size, second) })
            {
                comparer.SortType = sort.Item1;
                list.Sort();
                Assert.Same(sort.Item2, list.Items[0]);
            }
            // SortType is still Size from the last loop pass, so Descending puts the larger alpha
            // first.
            comparer.SortOrder = SortOrder.Descending;
            list.Sort();
            Assert.Same(first, list.Items[0]);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DiagramFileItemsShowTheDefaultPictureOfEachView()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "item" + Guid.NewGuid().ToString("N") + ".diagram");
            new Document().SaveDocument(file, new System.Collections.Specialized.StringDictionary(), true);
            var list = new ToolboxCore.ThumbnailListView();
            var items = new DiagramFileItemBase[] { new DiagramFileItem(file), new DiagramTemplateFileItem(file) };
            foreach (var item in items)
                list.Items.Add(item);
            // The default picture's width follows the list's view type for both item kinds: 32 for
            // LargeIcon, 48 for Tile, and 16 for List and Details.
            foreach (var view in new[] { (ToolboxCore.ThumbnailViewType.LargeIcon, 32), (ToolboxCore.ThumbnailViewType.Tile, 48), (ToolboxCore.ThumbnailViewType.List, 16), (ToolboxCore.ThumbnailViewType.Details, 16) })
            {
                list.ViewType = view.Item1;
                foreach (var item in items)
                    Assert.Equal(view.Item2, item.Image.Width);
            }
            File.Delete(file);
        }

        [Fact]
        public void ReadOnlyLibraryRefusesChangesButItsLibrariesCanBeDroppedElsewhere()
        {
            string sourceFile;
            // The database is created and closed at once so the same file can be reopened
            // read-only.
            using (NewDatabase(out sourceFile, "Stock")) { }
            using (var source = new LibraryDatabase(sourceFile, false, LibraryAccess.ReadOnly))
            using (var db = NewDatabase(out string file))
            {
                Assert.Equal(sourceFile, source.LibraryFilename);
                // The read-only database refuses CreateLibrary and offers no drop effect for its
                // own package. Another database still accepts that package with Copy and receives
                // the library together with its template.
                Assert.ThrowsAny<Exception>(() => source.CreateLibrary("Extra"));
                var drop = LibraryPackageDataObject.BuildDragDropLibraryPackage(source.GetLibrary("Stock"), source);
                Assert.Equal(DragDropEffects.None, source.GetLibraryPackageDragEffect(drop, DragKeyStates.NoModifier, DragDropEffects.All));
                Assert.Equal(DragDropEffects.Copy, db.GetLibraryPackageDragEffect(drop, DragKeyStates.NoModifier, DragDropEffects.All));
                Assert.True(db.HandleLibraryPackageDrop(drop, DragDropEffects.Copy));
                Assert.Equal("StockItem", db.GetTemplate(db.GetLibrary("Stock").Templates[0]).Name);
            }
        }

        /// <summary>
        /// Resolves each id listed in the library to its template's name, keeping the library's
        /// order, so asserts can compare names instead of Guids.
        /// </summary>
        static List<string> ToNames(LibraryDatabase db, Library.Library library)
        {
            var names = new List<string>();
            foreach (Guid id in library.Templates)
                names.Add(db.GetTemplate(id).Name);
            return names;
        }
    }
}
