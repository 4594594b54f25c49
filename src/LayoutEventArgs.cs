using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Data for the StartLayout and FinishLayout events of an element: the layout engine at work.
	/// </summary>
	public class LayoutEventArgs : EventArgs
	{
		private ILayoutEngine layoutEngine;

		public LayoutEventArgs(ILayoutEngine layoutEngine)
		{
			this.layoutEngine = layoutEngine;
		}

		/// <summary>
		/// Gets the layout engine that lays out the element.
		/// </summary>
		public ILayoutEngine LayoutEngine
		{
			get { return layoutEngine; }
		}
	}

	/// <summary>
	/// Handles the StartLayout and FinishLayout events of an element.
	/// </summary>
	public delegate void LayoutEventHandler(object sender, LayoutEventArgs e);
}
