using System.Collections.Specialized;
using System.Resources;
using IxdaLio.DrariRix.Geometry2D;
using IxdaLio.DrariRix.Measurement;

namespace IxdaLio.DrariRix
{
	/// <summary>
	/// Provides access to a device types for rendering.
	/// </summary>
	public class RenderingDevices
	{
		#region Private Fields

		private static StringCollection devices;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialize class <see cref="IxdaLio.DrariRix.RenderingDevices"/>.
		/// </summary>
		static RenderingDevices()
		{
			// The fixed set of device names is created once when the type is first used.
			devices = new StringCollection();
			devices.Add("Screen");
			devices.Add("Printer");
			devices.Add("Thumbnail");
			devices.Add("Image");
			devices.Add("Overview");
		}

		/// <summary>
		/// Initializes a new instance of <see cref="IxdaLio.DrariRix.RenderingDevices"/>.
		/// </summary>
		private RenderingDevices()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a supported device names.
		/// </summary>
		public static StringCollection Devices
		{
			// The shared collection itself is returned, so any change made through it affects
			// every caller.
			get
			{
				return RenderingDevices.devices;
			}
		}

		#endregion
	}

}
