using System;
using System.ComponentModel;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Broken Elements Deserialized Args class.
	/// </summary>
	[Description("Broken Elements Deserialized Args class.")]
	public class BrokenElementsDeserializedArgs : EventArgs
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		[Description("Constructor.")]
		public BrokenElementsDeserializedArgs(SimpleElementCollection brokenElements)
		{
			// The collection is stored as given and may be null.
			this.brokenElements = brokenElements;
		}

		/// <summary>
        /// The collection of broken elements deserialized.
		/// </summary>
		[Description("The collection of broken elements deserialized.")]
		public SimpleElementCollection BrokenElements
		{
			get
            {
                return brokenElements;
            }
		}

		/// <summary>
		/// The collection of broken elements deserialized.
		/// </summary>
		[Description("The collection of broken elements deserialized.")]
		private SimpleElementCollection brokenElements;
	}
}
