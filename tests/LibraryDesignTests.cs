using System;
using System.Collections.Generic;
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
    public class LibraryDesignTests
    {
        static string NewLibraryFile()
        {
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lib" + Guid.NewGuid().ToString("N") + ".lib");
        }

        static Page NewPage()
        {
            var document = new Document();
            var page = new Page();
            document.Pages.Add(page);
            return page;
        }

        static Timer answering;

        // Answers the next modal dialogs in turn, as a user would, from a timer on the UI thread.
        static void Answer(params Action<Form>[] steps)
        {
            var answers = new Queue<Action<Form>>(steps);
            var answered = new HashSet<Form>();
            answering?.Dispose();
            answering = new Timer { Interval = 30 };
            answering.Tick += (s, e) =>
            {
                foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
                {
                    if (form.Visible && form.Modal && answers.Count > 0 && answered.Add(form))
                        answers.Dequeue()(form);
                }
            };
            answering.Start();
        }

        static T Field<T>(Form form, string name)
        {
            var field = form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(field != null, form.GetType().Name + " has no " + name);
            return (T)field.GetValue(form);
        }

        static Action<Form> Choose(string radioButton)
        {
            return form =>
            {
                Field<RadioButton>(form, radioButton).Checked = true;
                Field<Button>(form, "okButton").PerformClick();
            };
        }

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
                clipping.CopyElement(ellipse);
                var template = new Template(clipping);
                template.Name = name + "Item";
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
                Assert.ThrowsAny<Exception>(() => other.Name = "Basic");
                db.RemoveLibrary(other);
            }
            using (var db = new LibraryDatabase(file, false))
            {
                Assert.Equal(1, db.LibraryObjects.Count);
                var library = db.GetLibrary("Basic");
                Assert.Equal(1, library.Templates.Count);
                var template = db.GetTemplate(library.Templates[0]);
                Assert.Equal("Box", template.Name);
                var target = NewPage();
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
                Answer(form => { Field<TextBox>(form, "friendlyNameTextBox").Text = "My Shapes"; Field<Button>(form, "okButton").PerformClick(); });
                Assert.True(db.CreateLibrary());
                Assert.Equal("My Shapes", db.GetLibrary("MyShapes").Title);
                Assert.True(db.CreateLibrary("My Shapes"));
                Assert.NotNull(db.GetLibrary("MyShapes_0"));
                Assert.Throws<LibraryCreationException>(() => db.CreateLibrary("MyShapes", "Again"));

                var flow = db.GetLibrary("Flow");
                Answer(Choose("createDuplicateRadioButton"));
                Assert.True(db.DuplicateLibrary(flow));
                var copy = db.GetLibrary("CopyOfFlow");
                Assert.Equal("CopyOfFlowItem", db.GetTemplate(copy.Templates[0]).Name);
                Assert.NotEqual(flow.Templates[0], copy.Templates[0]);

                Assert.True(db.DuplicateTemplate(flow, db.GetTemplate("FlowItem")));
                Assert.Equal(2, flow.Templates.Count);
                Assert.Equal("Copy2OfFlowItem", db.GetTemplate(flow.Templates[1]).Name);
            }
        }

        [Fact]
        public void ExportedLibraryImportsIntoAnotherDatabaseAndMergesOnAClash()
        {
            string export = NewLibraryFile() + "export";
            using (var source = NewDatabase(out string sourceFile, "Flow"))
                Assert.True(source.ExportLibrary(source.GetLibrary("Flow"), export, false));
            using (var db = NewDatabase(out string file, "Other"))
            {
                Assert.True(db.ImportLibrary(export, false));
                Assert.Equal("FlowItem", db.GetTemplate(db.GetLibrary("Flow").Templates[0]).Name);
                Answer(Choose("createNewRadioButton"), Choose("createNewRadioButton"));
                Assert.True(db.ImportLibrary(export, true));
                Assert.Equal(3, db.LibraryObjects.Count);
                Assert.Equal("CopyOfFlowItem", db.GetTemplate(db.GetLibrary("CopyOfFlow").Templates[0]).Name);
            }
        }

        [Fact]
        public void DroppedAndPastedPackagesAreMergedAndSaved()
        {
            string file;
            using (var source = NewDatabase(out string sourceFile, "Flow", "Misc"))
            using (var db = NewDatabase(out file, "Flow"))
            {
                var flow = source.GetLibrary("Flow");
                var drop = LibraryPackageDataObject.BuildDragDropLibraryPackage(source.GetLibrary("Misc"), source);
                Assert.Equal(DragDropEffects.Copy, db.GetLibraryPackageDragEffect(drop, DragKeyStates.NoModifier, DragDropEffects.All));
                Assert.True(db.HandleLibraryPackageDrop(drop, DragDropEffects.Copy));

                Answer(Choose("useExistingRadioButton"), Choose("createNewNameRadioButton"));
                LibraryPackageDataObject.SetClipboardLibraryPackage(flow, source, LibraryPackageAction.Copy);
                Assert.True(db.HandleLibraryPackagePaste(System.Windows.Forms.Clipboard.GetDataObject()));

                var target = db.GetLibrary("Flow");
                var templateDrop = TemplatePackageDataObject.BuildDragDropTemplatePackage(source.GetTemplate("MiscItem"), source.GetLibrary("Misc"), source);
                Answer(Choose("createNewRadioButton"));
                Assert.True(db.HandleTemplatePackageDrop(target, templateDrop, DragDropEffects.Copy));
            }
            using (var db = new LibraryDatabase(file, false))
            {
                Assert.Equal(new[] { "FlowItem", "CopyOfFlowItem", "CopyOfMiscItem" }, ToNames(db, db.GetLibrary("Flow")));
                Assert.Equal(new[] { "MiscItem" }, ToNames(db, db.GetLibrary("Misc")));
            }
        }

        static List<string> ToNames(LibraryDatabase db, Library.Library library)
        {
            var names = new List<string>();
            foreach (Guid id in library.Templates)
                names.Add(db.GetTemplate(id).Name);
            return names;
        }
    }
}
