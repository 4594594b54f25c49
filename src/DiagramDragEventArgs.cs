using System.Windows.Forms;
using IxdaLio.DrariRix.Geometry2D;

namespace IxdaLio.DrariRix
{
    /// <summary>
    /// Defines the event arguments for drag and drop events on a diagram.
    /// </summary>
    public class DiagramDragEventArgs : DragEventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DiagramDragEventArgs(DragEventArgs e, Point2D diagramPoint) : base(e.Data, e.KeyState, e.X, e.Y, e.AllowedEffect, e.Effect)
        {
            // The original drag data, keys, position and effects are copied through the base
            // constructor; only the diagram point is added.
            this.DiagramPoint = diagramPoint;
        }

        /// <summary>
        /// The point at which the drag event occurred in diagram coordinates.
        /// </summary>
        public readonly Point2D DiagramPoint;
    }
}
