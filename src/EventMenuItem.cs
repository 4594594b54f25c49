using System;
using System.Drawing;
using System.ComponentModel;
using IxdaLio.ToolboxCore;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// The event menu item class.
	/// </summary>
	[Description("Event Menu Item class.")]
	public class EventMenuItem : CoolMenuItem
	{
		/// <summary>
		/// The base object.
		/// </summary>
		private BaseObject baseObject;

		/// <summary>
		/// The event name.
		/// </summary>
		private string eventName;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="baseObject">The base object.</param>
		/// <param name="eventName">The name of the event the menu item is connected to.</param>
		/// <param name="onClick">The delegate.</param>
		public EventMenuItem(BaseObject baseObject, string eventName, EventHandler onClick):base(eventName, onClick) 
		{
			// Two overloads use eventName as the visible text as well; the others take separate
			// text.
			this.baseObject = baseObject;
			this.eventName = eventName;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="baseObject">The base object.</param>
		/// <param name="eventName">The name of the event the menu item is connected to.</param>
		/// <param name="onClick">The delegate.</param>
		/// <param name="imageIncoming">The image of the menu item.</param>
		public EventMenuItem(BaseObject baseObject, string eventName, Image imageIncoming, EventHandler onClick):base(eventName, onClick) 
		{
			this.baseObject = baseObject;
			this.eventName = eventName;
			// The image is set after the base constructor has run, so it is not yet in place while
			// the base constructor runs.
			this.ImageMenuItem = imageIncoming;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="baseObject">The base object.</param>
		/// <param name="eventName">The name of the event the menu item is connected to.</param>
		/// <param name="text">The text.</param>
		/// <param name="onClick">The event handler.</param>
		public EventMenuItem(BaseObject baseObject, string eventName, string text, EventHandler onClick):base(text, onClick) 
		{
			this.baseObject = baseObject;
			this.eventName = eventName;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="baseObject">The base object.</param>
		/// <param name="eventName">The name of the event the menu item is connected to.</param>
		/// <param name="text">The text.</param>
		/// <param name="imageIncoming">The image of the menu item.</param>
		/// <param name="onClick">The event handler.</param>
		public EventMenuItem(BaseObject baseObject, string eventName, string text, Image imageIncoming, EventHandler onClick):base(text, onClick) 
		{
			this.baseObject = baseObject;
			this.eventName = eventName;
			this.ImageMenuItem = imageIncoming;
		}

		/// <summary>
		/// The base object for the event menu item.
		/// </summary>
		public BaseObject BaseObject
		{
			get { return baseObject; }
		}

		/// <summary>
		/// The event name for the event menu item.
		/// </summary>
		public string EventName
		{
			get { return eventName; }
		}

	}
}
