using System.ComponentModel;
using System.Collections;
using IxdaLio.DrariRix;

namespace IxdaLio.DrariRix.Design
{
	/// <summary>
	/// The RoutingStyleConverter provides a converter for displaying the
	/// available connector routing styles in a System.Windows.Forms.PropertyGrid
	/// control.	
	/// </summary>
	public class RoutingStyleConverter :TypeConverter
	{

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// Without an instance no list is built and the base result is returned.
			if (context != null && context.Instance != null)
			{
				ArrayList list = new ArrayList();
				// "None" always comes first, ahead of the registered routing engine names.
				list.Add("None");			
				string[] names = RoutingEngines.GetRegisteredNames();
				list.AddRange(names);
				return new TypeConverter.StandardValuesCollection(list);
			}

			return base.GetStandardValues(context);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// Always true so the grid shows a drop-down of the styles.
			return true;
		}
	}

}
