using System;


namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Provides parameters for FrameData.GenerateUniqueObjectName event.
	/// </summary>
	public class GenerateUniqueObjectNameEventArgs : EventArgs
	{
		/// <summary>
		/// Specifies the current name of the object where empty string is specified when no name has been provided.
		/// Handlers may replace it with the name to use.
		/// </summary>
		public string Name;
		/// <summary>
		/// Identifies the parent of the <see cref="Target"/> object that provides the current naming scope.
		/// </summary>
		public readonly BaseObject Parent;
		/// <summary>
		/// Identifies the object for which name has to be created or regenerated.
		/// </summary>
		public readonly BaseObject Target;

		/// <summary>
		/// Initializes a new instance of the GenerateUniqueObjectNameEventArgs class.
		/// </summary>
        private GenerateUniqueObjectNameEventArgs() {}
		/// <summary>
		/// Initializes a new instance of the GenerateUniqueObjectNameEventArgs class.
		/// </summary>
		/// <param name="name">Current name of the object.</param>
		/// <param name="target">The object to name.</param>
		/// <param name="parent">The object acting as naming scope provider for <paramref name="target"/>.</param>
        public GenerateUniqueObjectNameEventArgs(string name, BaseObject target, BaseObject parent)
		{
			this.Name = name;
			this.Target = target;
			this.Parent = parent;
		}
	}
}
