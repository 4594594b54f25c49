using System;
using System.ComponentModel;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// Collection editor of an element's connection points. Locked points cannot be removed, and a
	/// locked collection can be neither added to nor removed from.
	/// </summary>
	[Description("Connection Point Collection Editor class.")]
	public class ConnectionPointCollectionEditor : ExtendedCollectionEditor
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ConnectionPointCollectionEditor(Type type)
			: base(type)
		{
		}

		/// <summary>
		/// The items are connection points.
		/// </summary>
		protected override Type CreateCollectionItemType()
		{
			return typeof(ConnectionPoint);
		}

		/// <summary>
		/// Locked points, and any point of a locked collection, stay.
		/// </summary>
		protected override bool CanRemoveInstance(object value)
		{
			ConnectionPointCollection collection = this.EditedValue as ConnectionPointCollection;
			if (collection != null && collection.Locked)
				return false;
			if (value is ConnectionPoint && ((ConnectionPoint)value).Locked)
				return false;
			return base.CanRemoveInstance(value);
		}

		/// <summary>
		/// A locked collection gets no new points.
		/// </summary>
		protected override object CreateInstance(Type itemType)
		{
			ConnectionPointCollection collection = this.EditedValue as ConnectionPointCollection;
			if (collection != null && collection.Locked)
				return null;
			return base.CreateInstance(itemType);
		}

		/// <summary>
		/// Shows the point's name.
		/// </summary>
		protected override string GetDisplayText(object value)
		{
			ConnectionPoint point = value as ConnectionPoint;
			if (point != null && !string.IsNullOrEmpty(point.Name))
				return point.Name;
			return base.GetDisplayText(value);
		}
	}
}
