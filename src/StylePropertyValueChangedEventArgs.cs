/*
 * Event data carrying the style property where a value change originated, forwarded unchanged
 * along inheritance chains.
 */
using System;

namespace IxdaLio.DrariRix
{
	public class StylePropertyValueChangedEventArgs : System.EventArgs 
	{
		private StylePropertyValueChangedEventArgs(){}
		public StylePropertyValueChangedEventArgs(BaseStyleProperty source)
		{
			Source = source;
		}

		public readonly BaseStyleProperty Source;
	}
}
