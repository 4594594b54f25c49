/*
 * Event data carrying the render engine passed at construction; the private constructor leaves it
 * null.
 */
namespace IxdaLio.DrariRix 
{
	using System;

	public class RenderEventArgs : EventArgs
	{
		public readonly IRenderEngine Engine;

		private RenderEventArgs()
		{
			Engine = null;
		}

		public RenderEventArgs(IRenderEngine engine)
		{
			Engine = engine;
		}
	}
}
