using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using IxdaLio.DrariRix.Actions;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;
using Xunit;
using Xunit.Abstractions;

namespace IxdaLio.DrariRix.Tests
{
	public class ElementActionTests
	{
		const MeasurementUnitType Mm = MeasurementUnitType.Millimeter;
		readonly ITestOutputHelper output;
		public ElementActionTests(ITestOutputHelper output) { this.output = output; }

		static Point2D P(double x, double y) { return new Point2D(x, y, Mm); }

		static Page NewPage(out Document document)
		{
			document = new Document();
			var page = new Page();
			document.Pages.Add(page);
			return page;
		}
		void Try(string name, Func<string> f)
		{
			try { output.WriteLine(name + ": " + f()); }
			catch (Exception e) { output.WriteLine(name + ": EXC " + e.ToString().Substring(0, Math.Min(1500, e.ToString().Length))); }
		}
		static string Names(Page page) { var s = ""; foreach (Element e in page.Elements) s += e.GetType().Name + " "; return s; }

		[Fact]
		public void Probe()
		{
			var kinds = new List<Func<Element>> {
				() => new ElementRectangle(new Rectangle2D(10, 10, 40, 20, Mm)),
				() => new ElementEllipse(new Rectangle2D(10, 10, 40, 20, Mm)),
				() => new ElementLine(P(10, 10), P(50, 30)),
				() => new ElementCurve(P(10, 10), P(50, 30), P(30, 0)),
				() => new ElementBezierCurve(P(10, 10), P(50, 30), P(20, 0), P(40, 40)),
				() => new ElementCircularArc(P(10, 10), P(50, 10), P(30, 20)),
				() => new ElementArc(new Rectangle2D(10, 10, 40, 20, Mm), 0, 90),
				() => new ElementPie(new Rectangle2D(10, 10, 40, 20, Mm), 0, 90),
				() => new ConnectorLine(P(10, 10), P(50, 30)),
				() => new ElementBezierCurves(new BezierCurve(P(10, 10), P(50, 30), P(20, 0), P(40, 40))),
				() => { var c = new CardinalCurve(); c.Add(P(10, 10)); c.Add(P(30, 0)); c.Add(P(50, 30)); return new ElementCardinalCurve(c); },
				() => { var c = new ClosedCardinalCurve(); c.Add(P(10, 10)); c.Add(P(30, 0)); c.Add(P(50, 30)); return new ElementClosedCardinalCurve(c); },
				() => { var c = new Lines(); c.Add(P(10, 10)); c.Add(P(30, 0)); c.Add(P(50, 30)); return new ElementLines(c); },
				() => { var c = new Lines(); c.Add(P(10, 10)); c.Add(P(30, 0)); c.Add(P(50, 30)); return new ElementClouds(c); },
				() => { var c = new Lines(); c.Add(P(10, 10)); c.Add(P(30, 0)); c.Add(P(50, 30)); return new ElementFreeline(c); },
				() => { var c = new Polygon(); c.Add(P(10, 10)); c.Add(P(30, 0)); c.Add(P(50, 30)); return new ElementPolygon(c); },
				() => { var c = new Polyspline(); c.AddToTail(new Line(P(10, 10), P(30, 0))); c.AddToTail(new Line(P(30, 0), P(50, 30))); return new ElementPolyspline(c); },
				() => new ElementArtisticText("Text", new Rectangle2D(10, 10, 40, 20, Mm)),
				() => new ElementParagraphText("Text", new Rectangle2D(10, 10, 40, 20, Mm)),
				() => new ElementPicture(new System.Drawing.Bitmap(8, 8), new Rectangle2D(10, 10, 40, 20, Mm)),
			};
			foreach (var make in kinds)
			{
				string name = make().GetType().Name;
				Try(name, () => {
					var page = NewPage(out var doc);
					var el = make();
					page.Elements.Add(el);
					string s;
					using (var generator = new ElementGeometryGenerator())
						s = "geo " + generator.GetGeometry(el, true).Length + " bounds " + el.Bounds;
					using (var bmp = IxdaLio.DrariRix.Host.PageImageRenderer.Render(page, 96, 100)) {
						int dark = 0;
						for (int x = 0; x < bmp.Width; x++) for (int y = 0; y < bmp.Height; y++) if (bmp.GetPixel(x, y).GetBrightness() < 0.9) dark++;
						s += " dark " + dark;
					}
					var menu = new ContextMenu();
					el.CompleteContextMenu(new ArrayList { el }, ContextMenuContext.Element, el.StartPoint, menu);
					var texts = new List<string>();
					foreach (MenuItem m in menu.MenuItems) if (m.Text != "-") texts.Add(m.Text);
					s += "\n   menu: " + string.Join("|", texts);
					foreach (var t in texts)
					{
						try {
							var pg = NewPage(out var d2);
							var e2 = make();
							pg.Elements.Add(e2);
							var m2 = new ContextMenu();
							e2.CompleteContextMenu(new ArrayList { e2 }, ContextMenuContext.Element, e2.StartPoint, m2);
							foreach (MenuItem m in m2.MenuItems) if (m.Text == t) m.PerformClick();
							s += "\n   " + t + " => " + Names(pg);
						} catch (Exception ex) { s += "\n   " + t + " EXC " + ex.GetType().Name + " " + ex.Message + " " + ex.StackTrace.Split('\n')[0]; }
					}
					return s;
				});
			}
			Try("resize drag", () => {
				var page = NewPage(out var doc);
				var a = new ElementRectangle(new Rectangle2D(10, 10, 40, 20, Mm));
				page.Elements.Add(a);
				a.Selected = true;
				ResizeHandle br = null;
				foreach (ResizeHandle h in a.ResizeHandles) if (h.PositionType == ElementPointPositionType.BottomRight) br = h;
				var hit = br.HitTest(P(50, 30));
				var off = new Size2D(10, 5, Mm);
				br.StartInteractiveMove();
				var can = br.CanMove(ref off, true);
				br.Move(off);
				br.EndInteractiveMove();
				return hit + " " + can + " " + a.Location + " " + a.Size;
			});
			Try("rotate drag", () => {
				var page = NewPage(out var doc);
				var a = new ElementRectangle(new Rectangle2D(10, 10, 40, 20, Mm));
				page.Elements.Add(a);
				a.Selected = true;
				var s = a.RotationPoints.Count + " ";
				var rp = a.RotationPoints[0];
				s += rp.PositionType + "@" + rp.Location + " pin " + a.PinPoint.Location + " ";
				rp.StartInteractiveMove();
				// move so that the angle about pin (30,20) is 90deg
				var loc = rp.Location;
				var off = new Size2D(0, 0, Mm);
				rp.Move(new Size2D(-10, 10, Mm));
				rp.EndInteractiveMove();
				return s + a.Angle + " " + a.Location;
			});
			Try("control drag", () => {
				var page = NewPage(out var doc);
				var a = new ElementBezierCurve(P(10, 10), P(50, 10), P(20, 0), P(40, 0));
				page.Elements.Add(a);
				var s = a.ControlPoints.Count + " ";
				var cp = a.ControlPoints[0];
				s += cp.GetType().Name + "@" + cp.Location + " ";
				cp.StartInteractiveMove();
				var off = new Size2D(0, -10, Mm);
				s += cp.CanMove(ref off, true);
				cp.Move(off);
				cp.EndInteractiveMove();
				return s + " " + cp.Location + " " + a.ControlPoints[1].Location;
			});
			Try("plug drag", () => {
				var page = NewPage(out var doc);
				var a = new ElementRectangle(new Rectangle2D(10, 10, 40, 20, Mm));
				var cpt = new ConnectionPoint(ConnectionPointType.InputOutput, ElementPointPositionType.MiddleRight);
				a.ConnectionPoints.Add(cpt);
				var con = new ConnectorLine(P(80, 40), P(100, 60));
				page.Elements.Add(a); page.Elements.Add(con);
				var plug = ((IConnector)con).GetPlugPoint(PlugPointType.Start);
				var s = cpt.Location + " plug " + plug.Location + " ";
				plug.StartInteractiveMove();
				var off = (Size2D)(cpt.Location - plug.Location);
				plug.Move(off);
				plug.EndInteractiveMove();
				var glued = a.Glue(plug, cpt);
				s += glued + " " + con.StartPoint + " " + (plug.ConnectedTo == cpt);
				a.Location = P(40, 40);
				return s + " moved " + con.StartPoint + " " + cpt.Location;
			});
			Try("connect", () => {
				var page = NewPage(out var doc);
				var a = new ElementRectangle(new Rectangle2D(10, 10, 40, 20, Mm));
				var b = new ElementRectangle(new Rectangle2D(80, 50, 20, 20, Mm));
				a.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.Output, ElementPointPositionType.MiddleRight));
				a.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.Output, ElementPointPositionType.MiddleLeft));
				b.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.Input, ElementPointPositionType.MiddleLeft));
				b.ConnectionPoints.Add(new ConnectionPoint(ConnectionPointType.Input, ElementPointPositionType.MiddleRight));
				var con = new ConnectorLine(P(0, 0), P(5, 5));
				page.Elements.Add(a); page.Elements.Add(b); page.Elements.Add(con);
				var ok = ElementFunctionality.ConnectElements(con, a, b);
				return ok + " " + con.StartPoint + con.EndPoint + " " + ElementFunctionality.GetConnectorsBetweenTwoElements(a, b).Count;
			});
			Try("atomic conversions", () => {
				var page = NewPage(out var doc);
				var host = new IxdaLio.DrariRix.Host.DiagramHost();
				doc.Application = host;
				var log = new List<string>();
				StartAtomicActionEventHandler sa = (s, e) => log.Add("SA " + e.Name + (e.InstanceId == host.InstanceId));
				EndAtomicActionEventHandler ea = (s, e) => log.Add("EA" + e.Cancelled);
				ActionUtility.StartAtomicAction += sa; ActionUtility.EndAtomicAction += ea;
				try {
					var rect = new ElementRectangle(new Rectangle2D(10, 10, 40, 20, Mm));
					page.Elements.Add(rect);
					PrimitiveElementFunctionality.ConvertToPolygon(rect, true);
					return string.Join(",", log);
				} finally { ActionUtility.StartAtomicAction -= sa; ActionUtility.EndAtomicAction -= ea; }
			});
			Try("page mouse", () => {
				var page = NewPage(out var doc);
				int n = 0;
				page.MouseDown += (s, e) => n++;
				page.RaiseMouseDownEvent(new DiagramMouseEventArgs(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0), P(5, 5)));
				return n + "";
			});
		}
	}
}
