using System; using System.Drawing; using IxdaLio.DrariRix.Geometry2D; using IxdaLio.DrariRix.Measurement; using Xunit; using Xunit.Abstractions;
namespace IxdaLio.DrariRix.Tests { public class ElementActionTestsProbe { readonly ITestOutputHelper o; public ElementActionTestsProbe(ITestOutputHelper o){this.o=o;}
[Fact] public void P1(){ var image = new Bitmap(8, 8); using (Graphics g = Graphics.FromImage(image)) g.Clear(Color.Black);
 var bmp = new Bitmap(300,300); bmp.SetResolution(96,96);
 using (var gr = new IxdaLio.DrariRix.Host.ImageRenderGraphics(bmp, MeasurementUnitType.Millimeter)) { gr.Graphics.Clear(Color.White);
 gr.DrawImage(image, new RectangleF(10,10,40,20), true, 1f); }
 o.WriteLine("c " + bmp.GetPixel(100,60));
 var bmp2 = new Bitmap(300,300); using (var g2 = Graphics.FromImage(bmp2)) { g2.Clear(Color.White); g2.ScaleTransform(3.78f,3.78f);
  g2.DrawImage(image, new PointF[]{new PointF(10,10), new PointF(50,10), new PointF(10,30)}, new RectangleF(0,0,8,8), GraphicsUnit.Pixel); }
 o.WriteLine("c2 " + bmp2.GetPixel(100,60));
 var bmp3 = new Bitmap(300,300); using (var g2 = Graphics.FromImage(bmp3)) { g2.Clear(Color.White); g2.ScaleTransform(3.78f,3.78f);
  g2.DrawImage(image, new RectangleF(10,10,40,20), new RectangleF(0,0,8,8), GraphicsUnit.Pixel); }
 o.WriteLine("c3 " + bmp3.GetPixel(100,60));
}}}
