using System;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Attribute to indicate to ElementTypeDescriptor whether int value should be converted to show up in Cartesian coordinates property grid by default.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
	public class BrowseInCartesianCoordinatesAttribute : Attribute
	{
		/// <summary>
		/// When the private constructor is used, the default is false.
		/// </summary>
		private bool browseInCartesianCoordinates;

		private BrowseInCartesianCoordinatesAttribute()
		{
			browseInCartesianCoordinates = false;
		}

		public BrowseInCartesianCoordinatesAttribute(bool browseInCartesianCoordinates)
		{
			this.browseInCartesianCoordinates = browseInCartesianCoordinates;
		}

		/// <summary>
		/// The setter lets the value change after construction, even though attributes are normally
		/// read only.
		/// </summary>
		public bool BrowseInCartesianCoordinates
		{
			get { return browseInCartesianCoordinates; }
			set { browseInCartesianCoordinates = value; }
		}
	}
}
