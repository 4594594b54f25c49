/*
 * Wraps a WinForms mouse event with its matching point in diagram space, copying button, clicks,
 * position and wheel delta.
 */
using IxdaLio.DrariRix.Geometry2D;
using System.Windows.Forms;

namespace IxdaLio.DrariRix
{
	public class DiagramMouseEventArgs : MouseEventArgs
	{
		public readonly Point2D DiagramPoint;

		public DiagramMouseEventArgs(MouseEventArgs e, Point2D diagramPoint)
			: base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{
			DiagramPoint = diagramPoint;
		}
	}
}
