using System;
using System.ComponentModel;
using System.IO;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using Xunit;
namespace IxdaLio.DrariRix.Tests
{
    public class LibraryDesignProbe
    {
        [Fact]
        public void Probe()
        {
            var document = new Document(); var page = new Page(); document.Pages.Add(page);
            var rect = new ElementRectangle(new Rectangle2D(10, 10, 40, 20, MeasurementUnitType.Millimeter));
            var line = new ElementLine(new Point2D(0,0,MeasurementUnitType.Millimeter), new Point2D(10,10,MeasurementUnitType.Millimeter));
            page.Elements.Add(rect); page.Elements.Add(line);
            var w = new StringWriter();
            foreach (object o in new object[] { rect, line, page, document, rect.Style.OutlineProperties })
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(o))
            {
                string text;
                try { text = pd.Converter.ConvertToString(new Ctx(o, pd), pd.GetValue(o)); } catch (Exception e) { text = "!" + e.GetType().Name; }
                w.WriteLine(o.GetType().Name + "." + pd.Name + " : " + pd.PropertyType.Name + " : " + pd.Converter.GetType().Name + " : " + (pd.IsReadOnly ? "ro" : "rw") + " : " + text);
            }
            File.WriteAllText("/tmp/tools-probe/props.txt", w.ToString());
        }
        class Ctx : ITypeDescriptorContext
        {
            object o; PropertyDescriptor pd;
            public Ctx(object o, PropertyDescriptor pd) { this.o = o; this.pd = pd; }
            public IContainer Container => null; public object Instance => o; public PropertyDescriptor PropertyDescriptor => pd;
            public void OnComponentChanged() { } public bool OnComponentChanging() => true; public object GetService(Type t) => null;
        }
    }
}
