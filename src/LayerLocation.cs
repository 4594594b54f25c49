using System.ComponentModel;

namespace IxdaLio.DrariRix
{
	#region Last Location

	/// <summary>
	/// Last Location Condition class
	/// </summary>
	[Description("Last Location Condition class.")]
	class LastLocationCondition : FavoritesLocationConditionBase
	{
		#region Public members
		/// <summary>
		/// Gets whether or not the system meets the conditions for this favorites location
		/// </summary>
		[Description("Gets whether or not the system meets the conditions for this favorites location.")]
		public override bool MeetsConditions(DiagramFilePicker picker)
		{
			// The last-location favourite is offered only once the picker has a last location;
			// null means there is none yet.
			return picker.LastLocation != null;
		}
		#endregion
	}

	/// <summary>
	/// Last Location Locator class
	/// </summary>
	[Description("Last Location Locator class.")]
	class LastLocationLocator : FavoritesLocationLocatorBase
	{
		#region Public members

		/// <summary>
		/// The locator type for this favorites location locator.
		/// </summary>
		[Description("The locator type for this favorites location locator.")]
		public override FavoritesLocationLocatorType LocatorType
		{
			get
			{
				return FavoritesLocationLocatorType.LastLocation;
			}
		}

		/// <summary>
		/// Gets the location for this favorites location
		/// </summary>
		[Description("Gets the location for this favorites location.")]
		public override string GetLocation(DiagramFilePicker picker)
		{
			// Read from the picker on every call rather than stored, so the value follows later
			// changes to LastLocation.
			return picker.LastLocation;
		}
		#endregion
	}
	#endregion
}
